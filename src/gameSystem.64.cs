/*
 * Runs the options menu and its key-position sub-screen. menu_option_ctrl reads pad, touch and
 * analog input each frame and changes the selected row, the current page, the volume sliders and
 * the cycling choices, all held in app.sys_save, saving them with data_idx_save. menu_option_draw
 * renders the same paged layout from that state and registers the touch areas that feed back into
 * joyTrg and joy on later frames. menu_option_ret saves and resets the menu fields when the menu
 * is left. menu_setting_init and menu_setting_ctrl reuse app.selEqu and app.genCnt as a working
 * X/Y offset while the player drags the key image into place.
 */
using System;

public partial class gameSystem
{
    /// <summary>
    /// Per-frame input handler for the options menu. Rows are paged five at a time from
    /// app.selOptSta, and app.selOpt is the absolute row index. On a page, rows 0 to 2 are volume
    /// sliders and higher rows cycle through preset values. When app.title_jump is set, the final
    /// block also handles closing the menu back to the title phase.
    /// </summary>
    void menu_option_ctrl(GameLib app)
    {
        // click_num carries a touch action from cursor handling to the action code: 1 activates
        // the current choice, 2 goes to the previous page and 3 goes to the next page.
        int idx, click_num = 0;
        int j, k, f, g;
        int a;
        int oy = 0;

        // Analog bits for the three slider rows. A position in da is the slider index 0 to 2.
        long[] da = { _KEY_DIR_ANA_ALL2, _KEY_DIR_ANA_ALL3, _KEY_DIR_ANA_ALL4 };

        //set
        k = 5;
        // f becomes the first row of the last page. With 13 rows, 13/5*5 = 10, so the last page
        // starts at 10 and k = 13 % 5 = 3 rows are shown there. With 15 rows, f = 15 equals the
        // length, so f steps back to 10 and the last page keeps all five rows.
        f = opt_dat_idx.Length / 5 * 5;
        if (f == opt_dat_idx.Length)
        {
            f -= 5;
        }
        else if (app.selOptSta >= f)
        {
            k = opt_dat_idx.Length % 5;
        }
        // g is the page-wrap limit used by the up and down paging below. From the title, both g
        // and the row count of the last page drop by one, so the final row is left out there.
        g = KEY_DIR_1;
        if (app.title_jump == 1)
        {
            if (app.selOptSta >= f)
            {
                k--;
            }
            g--;
        }

        // Input is read only while no menu transition timer is running and the title close has not
        // started.
        if (app.menu_act_time == 0 && app.title_menu_end_flg == 0)
        {
            if (app.selGrp != 0 || app.title_jump != 0)
            {
                if (app.vib_time_cnt == 0)
                {

                    //cursor
                    if ((app.joyCnt & 1225) == 0)
                    {
                        // When touch_mode is 0, a first press on a different row or answer only
                        // moves the cursor with a sound, and pressing the same answer again
                        // confirms it. In the other mode a single tap both selects and activates.
                        if (touch_mode == 0)
                        {
                            if (app.selSubMnu == 0)
                            {//sys
                                if ((app.joyTrg & 520192) != 0)
                                {
                                    // The masked trigger bits are turned into a row offset on the
                                    // current page, so the selection stays within the visible five
                                    // rows.
                                    app.selOpt = app.selOptSta + get_sc_key_idx(app.joyTrg & 520192);
                                    snd_req_sub(app, 13, 1);
                                }
                                else if ((app.joyTrg & 4194304) != 0)
                                {
                                    click_num = 1;
                                }
                            }
                            else if (app.selSubMnu == 1)
                            {
                                if ((app.joyTrg & 12288) != 0)
                                {
                                    idx = get_sc_key_idx(app.joyTrg & 12288);
                                    if (idx != app.selAsk)
                                    {
                                        snd_req_sub(app, 13, 1);
                                        app.selAsk = idx;
                                    }
                                    else
                                    {
                                        click_num = 1;
                                    }
                                }
                            }
                            else if ((app.joyTrg & _KEY_DIR_6) != 0)
                            {
                                click_num = 1;
                            }
                        }
                        else
                        {

                            if (app.selSubMnu == 0)
                            {//sys
                                // A held analog slider area selects that slider row directly by
                                // its position in da. If no slider is held, the loop leaves idx
                                // equal to da.Length and the test below falls through to row taps
                                // and paging arrows.
                                for (idx = 0; idx < da.Length; idx++)
                                {
                                    if ((app.joy & da[idx]) != 0)
                                    {
                                        app.selOpt = idx;
                                        break;
                                    }
                                }
                                if (idx >= da.Length)
                                {
                                    if ((app.joyTrg & 520192) != 0)
                                    {
                                        app.selOpt = app.selOptSta + get_sc_key_idx(app.joyTrg & 520192);
                                        click_num = 1;
                                    }
                                    else if ((app.joyTrg & _KEY_DIR_SC_UP) != 0)
                                    {//up
                                        click_num = 2;
                                    }
                                    else if ((app.joyTrg & _KEY_DIR_SC_DN) != 0)
                                    {//down
                                        click_num = 3;
                                    }
                                }
                            }
                            else if (app.selSubMnu == 1)
                            {
                                if ((app.joyTrg & 12288) != 0)
                                {
                                    // In the yes/no dialog, a tap sets the answer and confirms it
                                    // in the same frame.
                                    app.selAsk = get_sc_key_idx(app.joyTrg & 12288);
                                    click_num = 1;
                                }
                            }
                            else if ((app.joyTrg & _KEY_DIR_6) != 0)
                            {
                                click_num = 1;
                            }
                        }
                    }

                    if (app.selSubMnu == 0)
                    {//sys
                        // Toggles app.selEqu between 0 and 1. The draw routine uses that value to
                        // switch the text shown in the bottom-left corner.
                        if ((app.joyTrg & 8388608) != 0)
                        {
                            snd_req_sub(app, 14, 1);
                            app.selEqu = (app.selEqu + 1) & 1;
                        }
                        else if ((app.joyCnt & 9) != 0)
                        {

                            // Moves the cursor over the k rows of this page and restarts the
                            // repeat counter, so slider steps begin small again.
                            opt_csr_ctrl(app, 5, k);
                            app.genCnt = 0;
                        }
                        else if (app.selOpt < 3 && (app.joyCnt & 192) != 0)
                        {//設定

                            idx = (int)opt_dat_idx[app.selOpt];
                            app.genCnt++;
                            if (app.genCnt >= KEY_DIR_8)
                            {
                                app.genCnt = KEY_DIR_8;
                            }
                            // Bit 128 lowers the value and the other bit raises it. Each end
                            // wraps: lowering 0 jumps to 100 and raising 100 jumps to 0. Otherwise
                            // the result is clamped, so 3 minus a step of 5 gives 0 rather than a
                            // negative value.
                            if ((app.joyCnt & 128) != 0)
                            {
                                if (app.sys_save[sys_sav_tbl[idx]] == 0)
                                {
                                    app.sys_save[sys_sav_tbl[idx]] = 100;
                                }
                                else
                                {
                                    app.sys_save[sys_sav_tbl[idx]] -= (sbyte)app.genCnt;
                                    if (app.sys_save[sys_sav_tbl[idx]] < 0)
                                    {
                                        app.sys_save[sys_sav_tbl[idx]] = 0;
                                    }
                                }
                            }
                            else
                            {
                                if (app.sys_save[sys_sav_tbl[idx]] == 100)
                                {
                                    app.sys_save[sys_sav_tbl[idx]] = 0;
                                }
                                else
                                {
                                    app.sys_save[sys_sav_tbl[idx]] += (sbyte)app.genCnt;
                                    if (app.sys_save[sys_sav_tbl[idx]] > 100)
                                    {
                                        app.sys_save[sys_sav_tbl[idx]] = 100;
                                    }
                                }
                            }
                            // Sends the new level to the sound channel straight away so the change
                            // is heard while adjusting.
                            snd_vol_chg_idx(idx, app.sys_save[sys_sav_tbl[idx]]);
                        }
                        else if ((app.joyTrg & 128) != 0 || click_num == 2)
                        {//up

                            snd_req_sub(app, 13, 1);
                            // Page up. Going below 0 wraps to the last page start f, and steps
                            // back one page if f reaches the limit g. The cursor moves to the
                            // first row of the new page.
                            app.selOptSta -= 5;
                            if (app.selOptSta < 0)
                            {
                                app.selOptSta = f;
                                if (app.selOptSta >= g)
                                {
                                    app.selOptSta -= 5;
                                }
                            }
                            app.selOpt = app.selOptSta;
                            app.genCnt = 0;
                        }
                        else if ((app.joyTrg & 64) != 0 || click_num == 3)
                        {//down

                            snd_req_sub(app, 13, 1);
                            // Page down. Reaching g wraps to the first page.
                            app.selOptSta += 5;
                            if (app.selOptSta >= g)
                            {
                                app.selOptSta = 0;
                            }
                            app.selOpt = app.selOptSta;
                            app.genCnt = 0;
                        }
                        else
                        {
                            // Once the slider keys are released, the acceleration counter is
                            // reset.
                            if (app.selOpt < 3 && (app.joy & 192) == 0)
                            {
                                app.genCnt = 0;
                            }
                            idx = 0;
                            // Only the first held slider is processed in a frame, because oy is
                            // set after one is handled.
                            for (; idx < 3; idx++)
                            {
                                if (oy == 0)
                                {
                                    if ((app.joy & da[idx]) != 0)
                                    {
                                        // The bar position is scaled to a 0 to 100 volume. A
                                        // position of 500 gives 500*65535/500*100/65535 = 100. A
                                        // position of 250 gives 32767*100/65535 = 49, because the
                                        // integer divisions truncate.
                                        f = get_analog_item_bar_cur_pos(app, 343, 500, 1, idx + 1);
                                        a = f * 65535 / 500 * 100 / 65535;
                                        f = app.sys_save[sys_sav_tbl[idx]];
                                        app.sys_save[sys_sav_tbl[idx]] = (sbyte)a;
                                        // The channel is updated and marked as changed only when
                                        // the stored value actually moves, which avoids repeated
                                        // sound calls while a drag holds still.
                                        if (f != app.sys_save[sys_sav_tbl[idx]])
                                        {
                                            snd_vol_chg_idx(idx, a);
                                            app.opt_sound_chg_flg[idx] = 1;
                                        }
                                        oy = 1;
                                    }
                                    else if (app.opt_sound_chg_flg[idx] != 0)
                                    {
                                        if (idx == 1)
                                        {
                                            snd_req_sub(app, 13, 1);
                                        }
                                        else if (idx == 2)
                                        {
                                            voice_req_trans("voi", 1);
                                        }
                                        app.opt_sound_chg_flg[idx] = 0;
                                    }
                                }
                            }
                            if (app.selOpt >= 3)
                            {
                                if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || click_num != 0)
                                {
                                    // The row whose index equals KEY_DIR_0 does nothing while
                                    // app.btl_jump is set. The draw routine shows that row in the
                                    // dimmed colour in this case.
                                    if (app.selOpt != KEY_DIR_0 || (app.btl_jump == 0))
                                    {
                                        snd_req_sub(app, 14, 1);
                                    }
                                    if (app.selOpt == 6)
                                    {
                                        // Opens the key-position screen. From the title it runs
                                        // inside this menu; otherwise it is pushed as a separate
                                        // menu.
                                        menu_setting_init(app);
                                    }
                                    else if (app.selOpt == 3 || app.selOpt == 9)
                                    {
                                        // Rows 3 and 9 open the yes/no reset dialog with the first
                                        // answer preselected.
                                        app.selSubMnu = 1;
                                        app.selAsk = 0;
                                    }
                                    else if (app.selOpt == 7)
                                    {
                                        // The pad button screen (phases 58/59) is a title phase
                                        // and returns to 17, so it opens from the title only.
                                        if (app.title_jump != 0)
                                        {
                                            app.gamPha = 58;
                                        }
                                    }
                                    else if (app.selOpt != KEY_DIR_0 || (app.btl_jump == 0))
                                    {
                                        f = opt_dat_idx[app.selOpt];
                                        if (app.selOpt == 99)
                                        {
                                            if ((app.sys_save[KEY_DIR_8] != 0))
                                            {
                                                app.sys_save[KEY_DIR_8] = 0;
                                                app.sys_save[sys_sav_tbl[f]] = 0;
                                                app.sys_save[1] = 1;
                                                this.shared_data._soundFlg = 1;
                                            }
                                        }
                                        a = app.sys_save[sys_sav_tbl[f]];
                                        // Cycling choice. The value goes up by one until
                                        // opt_idx_cnt[f] - 1 and then wraps to 0. With 3 choices,
                                        // a stored value of 2 becomes 0.
                                        if (a < (opt_idx_cnt[f] - 1))
                                        {
                                            a++;
                                            if (app.selOpt == 8)
                                            {
                                                // Row 8 stores its new value before calling
                                                // vib_time_set, passing 3 when stepping forward and
                                                // 99 when wrapping to 0.
                                                app.sys_save[sys_sav_tbl[f]] = (sbyte)a;
                                                vib_time_set(app, 3);

                                            }
                                        }
                                        else
                                        {
                                            a = 0;
                                            if (app.selOpt == 8)
                                            {
                                                app.sys_save[sys_sav_tbl[f]] = (sbyte)a;
                                                vib_time_set(app, 99);

                                            }
                                        }
                                        // Row 5 resets the player's next-position data.
                                        if (app.selOpt == 5)
                                        {
                                            ply_next_pos_init(app);

                                            // For value 2, the key image size is scaled by
                                            // KEY_ALL_WORK_IDX/100 and the saved key offset is
                                            // pulled back so the image stays within x 470 and y
                                            // 640. Each call passes 9999 for the other coordinate.
                                            // The result is then saved.
                                            if (a == 2)
                                            {
                                                idx = get_sys_image_size(2, 0) * KEY_ALL_WORK_IDX / 100;
                                                j = get_sys_image_size(2, 1) * KEY_ALL_WORK_IDX / 100;
                                                if ((14 + this.shared_data.key_disp_ofs[0].ofsX + idx) > 470)
                                                {
                                                    key_pos_chg(456 - idx, 9999);
                                                }
                                                if ((370 + this.shared_data.key_disp_ofs[0].ofsY + j) > 640)
                                                {
                                                    key_pos_chg(9999, 270 - j);
                                                }
                                                key_pos_save(app, this.shared_data.key_disp_ofs[0].ofsX, this.shared_data.key_disp_ofs[0].ofsY);
                                            }
                                            // KEY_DIR_30 holds the row-5 value minus one whenever
                                            // that value is above 0.
                                            if (a > 0)
                                            {
                                                app.sys_save[KEY_DIR_30] = (sbyte)(a - 1);
                                            }

                                        }
                                        else if (app.selOpt == 99)
                                        {
                                            app.selSubMnu = 2;
                                        }
                                        // The cycled value is written back and all of sys_save is
                                        // saved after every change.
                                        app.sys_save[sys_sav_tbl[f]] = (sbyte)a;
                                        data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                                    }
                                }
                            }
                        }
                    }
                    else if (app.selSubMnu == 1)
                    {
                        // Confirming the dialog always closes it. Only answer 0 resets anything.
                        if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || click_num != 0)
                        {
                            snd_req_sub(app, 14, 1);
                            app.selSubMnu = 0;
                            if (app.selAsk == 0)
                            {
                                // All three volumes return to their defaults, and each sound
                                // channel is updated to match.
                                app.sys_save[2] = (sbyte)(KEY_DIR_ANA_ALL);
                                app.sys_save[KEY_DIR_14] = KEY_DIR_ANA_ALL;
                                app.sys_save[KEY_DIR_15] = 75;
                                idx = 0;
                                for (; idx < 3; idx++)
                                {
                                    snd_vol_chg_idx(idx, app.sys_save[sys_sav_tbl[idx]]);
                                }
                                // Row 9 also resets a fixed set of flags and clears entries 200
                                // through 243, then moves the key position back to 0,0.
                                if (app.selOpt == 9)
                                {
                                    app.sys_save[3] = 1;

                                    app.sys_save[KEY_DIR_6] = 0;

                                    app.sys_save[KEY_DIR_16] = 0;

                                    app.sys_save[KEY_DIR_18] = 0;

                                    app.sys_save[KEY_DIR_19] = 0;

                                    app.sys_save[KEY_DIR_30] = 0;

                                    app.sys_save[KEY_DIR_17] = 1;
                                    idx = 200;
                                    for (; idx < 244; idx++)
                                    {
                                        app.sys_save[idx] = 0;
                                    }
                                    key_pos_chg(0, 0);
                                }
                                data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                            }
                        }
                        else if ((app.joyCnt & 192) != 0)
                        {

                            snd_req_sub(app, 13, 1);
                            app.selAsk = (app.selAsk + 1) & 1;
                        }
                    }
                    else
                    {
                        // Any other sub-menu value is a notice that closes on confirm or tap.
                        if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || click_num != 0)
                        {
                            snd_req_sub(app, 14, 1);
                            app.selSubMnu = 0;
                        }
                    }
                }
                else
                {//time
                    // While the vibration timer runs, input is skipped and only the system timer
                    // advances. curTim cycles through 0, 1 and 2.
                    app.sysTim--;
                    app.curTim = app.sysTim % 3;
                }
            }
        }
        if (app.title_jump != 0)
        {
            if (app.menu_act_time == 0)
            {
                // Closing to the title. When the close flag is set and no transition is running,
                // the saved phase and BGM are restored, the system menu cursor is rebuilt,
                // vibration, text speed and the stored level are applied, and the settings are
                // saved and reported. title_jump and the close flag are cleared last.
                if (app.title_menu_end_flg != 0)
                {
                    app.gamPha = app.bk_gamPha;
                    bgm_req(app, app.bk_bgm);
                    app.sftKeyChg = 3;

                    app.sftKeyChg2 = 0;
                    if (app.title_jump != 0)
                    {
                        app.sftKeyChg2 = 0;
                        app.sftKeyChg2 = 7;

                    }
                    sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
                    vib_time_set(app, 99);
                    txt_spd_chg(app);
                    app.scr_flg[140] = app.sys_save[KEY_DIR_13];

                    app.title_jump = 0;
                    data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                    analytics_setting(app);

                    app.title_menu_end_flg = 0;
                }
                else if (app.selSubMnu == 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0)
                {
                    snd_req_sub(app, 15, 1);
                    app.title_menu_end_flg = 1;
                    app.sftKeyChg = 0;
                }
                else if (app.selSubMnu != 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0)
                {
                    snd_req_sub(app, 15, 1);
                    app.selSubMnu = 0;
                }
            }
        }
    }
    /// <summary>
    /// Draws the current options page from the same state as menu_option_ctrl. It registers the tap
    /// and slider areas that the control routine reads, highlights the selected row, and draws the
    /// page counter, the volume gauges, any notice or dialog, and the version line.
    /// </summary>
    void menu_option_draw(gameSystem.GameLib app)
    {
        snd_on_off_chk(app);
        int i, idx, k, f, j, col, p, m, opf, g, h;
        int a, ud, v;
        string uw;
        v = setFont(0, -2);
        j = 5;
        h = KEY_DIR_1;
        // Repeats the page-size calculation of menu_option_ctrl, so both routines agree on how
        // many rows the last page has.
        g = this.opt_dat_idx.Length / 5 * 5;
        if (g == this.opt_dat_idx.Length)
        {
            g -= 5;
        }
        else if (app.selOptSta >= g)
        {
            j = this.opt_dat_idx.Length % 5;
        }
        if (app.title_jump == 1)
        {
            if (app.selOptSta >= g)
            {
                j--;
            }
            h--;
        }

        __setColor(app, 6950912);
        setHutiColor(app, 0);
        __setColor(app, 16777215);
        // The page counter divides h by five and rounds up. For h = 13, (13 + 4) / 5 = 3 pages.
        drawStringCenter(string.Concat("", ((app.selOptSta / 5) + 1).ToString(), "/", ((h + 5 - 1) / 5).ToString()), 900 + screen_ofx, 51);

        bgm_req(app, app.bk_bgm);
        // idx is the absolute row number used to index opt_dat_idx. i is its position on the page,
        // and rows are placed 85 pixels apart from i.
        for (i = 0; i < j; i++)
        {
            idx = app.selOptSta + i;
            opf = this.opt_dat_idx[idx];
            k = 3;
            if (app.selOpt == idx)
            {
                if (app.selGrp != 0 || app.title_jump != 0)
                {
                    k = 0;
                }
            }
            col = KEY_DIR_20;
            // When touch_mode is 0, each unselected row gets a full-width tap area so it can be
            // picked. The selected row gets a slider area or a narrower button area.
            if (touch_mode == 0)
            {
                if (app.selOpt != idx)
                {
                    if (app.selSubMnu == 0)
                    {
                        if (idx < 2)
                        {
                            sys_key_req(KEY_DIR_0 + i, -screen_ofx, 133 + i * 85, screen_width, USER_KEY_BUTTON_MAX, 1, 2);
                        }
                        else
                        {
                            sys_key_req(KEY_DIR_0 + i, -screen_ofx, 398 + (i - 3) * 85, screen_width, USER_KEY_BUTTON_MAX, 1, 2);
                        }
                    }
                }
                else
                {
                    if (app.selSubMnu == 0)
                    {
                        if (idx == 0)
                        {
                            sys_key_req(KEY_DIR_ANA_ALL2, 333, 144, 602, KEY_DIR_30, 1, 2);
                        }
                        else if (idx == 1)
                        {
                            sys_key_req(KEY_DIR_ANA_ALL3, 333, 229, 602, KEY_DIR_30, 1, 2);
                        }
                        else if (idx == 2)
                        {
                            sys_key_req(KEY_DIR_ANA_ALL4, 333, 314, 602, KEY_DIR_30, 1, 2);
                        }
                        else
                        {
                            col = 16448;
                            sys_key_req(KEY_DIR_10, 383, 398 + (i - 3) * 85, 504, USER_KEY_BUTTON_MAX, 1, 2);
                        }
                    }
                    a = 4 + 96;
                    if (app.sys_save[KEY_DIR_19] != 0)
                    {
                        a = icade_col_par_get();
                    }
                    if (idx <= 2)
                    {
                        // Highlight colour scaled by a percent. With a = 100 the value is
                        // 0x7F8080FF. With a = 50 the components become 127 and 64, giving
                        // 0x7F40407F. The top byte is fixed at 0x7F.
                        f = (255 * a / 100 & 255) | (128 * a / 100 & 255) << 8 | (128 * a / 100 & 255) << 16 | 0x7F000000;
                        fillRectRGB(0, 133 + i * 85, 960, USER_KEY_BUTTON_MAX, f, 0, 1);
                    }
                    else
                    {
                        f = (255 * a / 100 & 255) | (128 * a / 100 & 255) << 8 | (128 * a / 100 & 255) << 16 | 0x7F000000;
                        fillRectRGB(0, 398 + (i - 3) * 85, 960, USER_KEY_BUTTON_MAX, f, 0, 1);
                    }
                }
            }
            else
            {
                // In the other touch mode, the three slider rows always get analog areas, and
                // other rows get button areas at the same y positions that are used to draw them.
                if (app.selSubMnu == 0)
                {
                    if (idx == 0)
                    {
                        sys_key_req(KEY_DIR_ANA_ALL2, 293, 144, 602, KEY_DIR_30, 1, 2);
                    }
                    else if (idx == 1)
                    {
                        sys_key_req(KEY_DIR_ANA_ALL3, 293, 229, 602, KEY_DIR_30, 1, 2);
                    }
                    else if (idx == 2)
                    {
                        sys_key_req(KEY_DIR_ANA_ALL4, 293, 314, 602, KEY_DIR_30, 1, 2);
                    }
                    else if (idx <= 4)
                    {
                        sys_key_req(KEY_DIR_0 + i, 343, 398 + (i - 3) * 85, 504, USER_KEY_BUTTON_MAX, 1, 2);
                    }
                    else
                    {
                        sys_key_req(KEY_DIR_0 + i, 343, 143 + i * 85, 504, USER_KEY_BUTTON_MAX, 1, 2);
                    }

                }
                if (app.selOpt == idx)
                {
                    // That mode draws the highlight only when sys_save[KEY_DIR_19] is nonzero.
                    // Inside a sub-menu, a stays at 100.
                    if (app.sys_save[KEY_DIR_19] != 0)
                    {
                        col = 16448;
                        a = 100;
                        if (app.selSubMnu == 0)
                        {
                            a = icade_col_par_get();
                        }
                        else
                        {
                            col = USER_KEY_BUTTON_MAX;
                        }
                        if (idx <= 2)
                        {
                            f = (255 * a / 100 & 255) | (128 * a / 100 & 255) << 8 | (128 * a / 100 & 255) << 16 | 0x7F000000;
                            fillRectRGB(0, 133 + i * 85, 960, USER_KEY_BUTTON_MAX, f, 0, 1);
                        }
                        else if (idx <= 4)
                        {
                            f = (255 * a / 100 & 255) | (128 * a / 100 & 255) << 8 | (128 * a / 100 & 255) << 16 | 0x7F000000;
                            fillRectRGB(0, 398 + (i - 3) * 85, 960, USER_KEY_BUTTON_MAX, f, 0, 1);
                        }
                        else
                        {
                            f = (255 * a / 100 & 255) | (128 * a / 100 & 255) << 8 | (128 * a / 100 & 255) << 16 | 0x7F000000;
                            fillRectRGB(0, 143 + i * 85, 960, USER_KEY_BUTTON_MAX, f, 0, 1);
                        }
                    }
                }

            }
            __setColor(app, 16777215);
            setHutiColor(app, 0);
            a = 4;
            if (idx == 12)
            {
                if (app.btl_jump != 0)
                {
                    __setColor(app, 9737364);
                }
            }
            // Non-Japanese text is drawn two sizes smaller than the font size saved in v.
            if (!japan)
            {
                setFont(0, v - 2);
            }
            // Labels use three layouts: slider rows at y 150 + 85*i, rows 3 and 4 at 415 +
            // 85*(i-3) inside a window, and later rows at 160 + 85*i.
            if (idx <= 2)
            {
                if (japan)
                {
                    drawString_sub(app, opt_idx_str[opf], opt_pos_x[opf], 150 + 85 * i, a);
                }
                else
                {
                    drawString_sub(app, e_opt_idx_str[opf], opt_pos_x[opf] - KEY_DIR_26, 150 + 85 * i + 1, a);
                }
            }
            else if (idx <= 4)
            {
                window_draw3(app, 343, 398 + (i - 3) * 85, 504, USER_KEY_BUTTON_MAX, col);
                if (japan)
                {
                    drawString_sub(app, opt_idx_str[opf], opt_pos_x[opf], 415 + 85 * (i - 3), a);
                }
                else
                {
                    drawString_sub(app, e_opt_idx_str[opf], opt_pos_x[opf] - KEY_DIR_26, 415 + 85 * (i - 3) + 1, a);
                }
            }
            else
            {
                window_draw3(app, 343, 143 + i * 85, 504, USER_KEY_BUTTON_MAX, col);
                if (japan)
                {
                    drawString_sub(app, opt_idx_str[opf], opt_pos_x[opf], 160 + 85 * i, a);
                }
                else
                {
                    drawString_sub(app, e_opt_idx_str[opf], opt_pos_x[opf] - KEY_DIR_26, 160 + 85 * i + 1, a);
                }
            }
            a = 1;
            if (app.selOpt == idx)
            {
                if (app.selGrp != 0 || app.title_jump != 0)
                {
                    if (app.sys_save[KEY_DIR_19] != 0)
                    {
                        a |= 4;
                        __setColor(app, 16777215);
                        setHutiColor(app, 0xff0000);
                    }
                }
            }
            else
            {
                __setColor(app, 16777215);
            }
            if (idx == KEY_DIR_0)
            {
                if (app.btl_jump != 0)
                {
                    __setColor(app, 9737364);
                }
            }
            // The current choice text is looked up by the stored value. If sys_sav_tbl gives a
            // negative slot, choice 0 is shown.
            if (idx > 4)
            {
                p = opt_pos_x[opf] + 339 + 251 - 70 - KEY_DIR_28;
                m = 162 + 85 * i;
                f = 0;
                if (sys_sav_tbl[opf] >= 0)
                {
                    f = app.sys_save[sys_sav_tbl[opf]];
                }
                if (japan)
                {
                    drawString_sub(app, opt_dat_str[opf][f], p, m, a);
                }
                else
                {
                    drawString_sub(app, e_opt_dat_str[opf][f], p, m + 1, a);
                }
            }
            else if (opf > 2)
            {
                p = opt_pos_x[opf] + 339 + 251 - 70 - KEY_DIR_28;
                m = 417 + 85 * (i - 3);
                f = 0;
                if (sys_sav_tbl[opf] >= 0)
                {
                    f = app.sys_save[sys_sav_tbl[opf]];
                }
                if (japan)
                {
                    drawString_sub(app, opt_dat_str[opf][f], p, m, a);
                }
                else
                {
                    drawString_sub(app, e_opt_dat_str[opf][f], p, m + 1, a);
                }
            }

        }
        // The three volume gauges appear only on the first page, and the loading-time notice only
        // on the page starting at row 10.
        if (app.selOptSta == 0)
        {
            vol_gage_draw(app, app.sys_save[2], 100, 343, 144, 502);//bgm
            vol_gage_draw(app, app.sys_save[KEY_DIR_14], 100, 343, 229, 502);//se_
            vol_gage_draw(app, app.sys_save[KEY_DIR_15], 100, 343, 314, 502);//v
        }
        else if (app.selOptSta == 10)
        {
            p = 60;
            m = 390;
            fillRectRGB(p, m, 840, 211, -872415232, 0, 1);
            if (japan)
            {
                __setColor(app, 16777215);
                drawStringCenter("「戦闘ロード時間短縮」設定は、次の戦闘後（２戦目）から反映されます。", 480, m + 10);
                _drawString("安定重視：通常設定です。ロード時間は長めです。", p + 20, m + KEY_DIR_13 + KEY_DIR_18);
                __setColor(app, 0xff0000);
                _drawString("高速化  ：数字が大きいほどロード時間は短縮されます。ただし、ご利用端末や", p + 20, m + KEY_DIR_13 + 60);
                _drawString("          端末内環境により、アプリの中断からゲームを再開時、", p + 20, m + KEY_DIR_13 + 90);
                _drawString("          データの読み込みに時間がかかったり、再開しない場合があります。", p + 20, m + KEY_DIR_13 + KEY_ALL_WORK_IDX);
                _drawString("          設定変更を行う場合は、ご注意ください。", p + 20, m + KEY_DIR_13 + 150);
            }
            else
            {
                __setColor(app, 16777215);
                drawStringCenter("[Reduce Battle Loading Time] will take effect after the next (second) battle.", 480, m + 10);
                _drawString("Stability Priority: Default setting. Load times are longer.", p + 20, m + KEY_DIR_13 + KEY_DIR_18);
                __setColor(app, 0xff0000);
                _drawString("High Speed: The larger the number, the shorter the loading time will be.", p + 20, m + KEY_DIR_13 + 60);
                _drawString("However, it may take some time depending on your device", p + 20, m + KEY_DIR_13 + 90);
                _drawString("and device environment when you restart a game, or may not start.", p + 20, m + KEY_DIR_13 + KEY_ALL_WORK_IDX);
                _drawString("Take note if you wish to change settings.", p + 20, m + KEY_DIR_13 + 150);
            }
        }
        setFont(0, v - 1);
        __setColor(app, 16777215);
        setHutiColor(app, 0);

        uw = "";
        // A nonzero crack_flg appends a marker to the version string.
        if (shared_data.crack_flg != 0)
        {
            uw += "a";
        }
        // selEqu, toggled in menu_option_ctrl, chooses between the version line and the build
        // line. Each has its own tap-area width.
        if (app.selEqu == 0)
        {
            drawString_sub(app, string.Concat(ver_str, uw), 10 - disp_size_ofs, 600, 4);
            sys_key_req(KEY_DIR_11, 10 - disp_size_ofs - 10, 585, 150, 46, 1, 2);
        }
        else
        {
            drawString_sub(app, "Build:2014/09/04 14:26", 10 - disp_size_ofs, 600, 4);
            sys_key_req(KEY_DIR_11, 10 - disp_size_ofs - 10, 585, 306, 46, 1, 2);
        }
        a = get_ptn_width(app, 189);
        ud = get_ptn_height(app, 189);
        // The left and right arrow images register the page-up and page-down tap areas that
        // menu_option_ctrl reads as click_num 2 and 3.
        draw_ptn(app, 189, 0 - disp_size_ofs, 263);
        sys_key_req(KEY_DIR_SC_UP, 0 - disp_size_ofs, 263, a, ud, 1, 2);
        draw_ptn(app, 190, 874 + disp_size_ofs, 263);
        sys_key_req(KEY_DIR_SC_DN, 874 + disp_size_ofs, 263, a, ud, 1, 2);
        if (app.selSubMnu != 0)
        {
            if (app.selSubMnu == 1)
            {
                window_draw3(app, 80, 160, 800, 240, 8);
                setFont(0, 22);
                __setColor(app, 16777215);
                if (japan)
                {
                    if (app.selOpt == 3)
                    {
                        drawStringCenter("音量を初期値に戻しますか？", 480, 188);
                    }
                    else
                    {
                        drawStringCenter("全設定を初期値に戻しますか？", 480, 188);
                    }
                }
                else
                {
                    if (app.selOpt == 3)
                    {
                        drawStringCenter("Reset volume to default?", 480, 188);
                    }
                    else
                    {
                        drawStringCenter("Reset all settings?", 480, 188);
                    }
                }
                // The two answer buttons. The highlighted one uses the icade colour percent when
                // sys_save[KEY_DIR_19] is set.
                for (i = 0; i < 2; i++)
                {
                    a = 100;
                    if (i == app.selAsk && app.sys_save[KEY_DIR_19] != 0)
                    {
                        a = icade_col_par_get();
                    }
                    draw_menu_icon_button(app, 198 + i, 280 + i * 300, 260, 100, KEY_DIR_0 + i, 100, a, 0, 0, 0, 0);
                }
            }
            else
            {
                window_draw3(app, 80, 160, 800, 240, 8);
                // The notice registers a full-screen tap area, so a tap anywhere closes it.
                sys_key_req(KEY_DIR_6, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
                __setColor(app, 16777215);
                if (japan)
                {
                    drawStringCenter("言語設定の変更は、次回起動時に反映されます。", 480, 201);
                }
                else
                {
                    drawStringCenter("Cloese and launch the app again to reflect language changes.", 480, 201);
                }
            }

        }
        setFont(0, -1);
    }
    /// <summary>
    /// Leaving the options menu from the main list saves the settings, applies the vibration and
    /// text speed settings, and reports a change of sys_save[KEY_DIR_13] before storing it in
    /// scr_flg[140]. It then rebuilds the system menu cursor, clears the fields reused by this menu
    /// and pops it. From a sub-menu it only returns to the list.
    /// </summary>
    void menu_option_ret(GameLib app)
    {
        if (app.selSubMnu == 0)
        {
            data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
            analytics_setting(app);
            vib_time_set(app, 99);
            txt_spd_chg(app);
            if (app.scr_flg[140] != app.sys_save[KEY_DIR_13])
            {
                int scr = get_story_quest_num(app);
                analytics_gameLV_change(app, (byte)app.sys_save[KEY_DIR_13], scr);
            }
            app.scr_flg[140] = app.sys_save[KEY_DIR_13];

            app.chrMakChk = true;

            sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
            app.sub_cock_draw_cancel_flg = 0;
            app.menu_title = "SYSTEM";
            app.selGrp = 0;
            app.selOpt = 0;
            app.genCnt = 0;
            app.selEqu = 0;
            kill_menu();
        }
        else
        {
            app.selSubMnu = 0;
        }
    }

    /// <summary>
    /// Loads the saved key offset into selEqu and genCnt, which the setting screen uses as its
    /// working X and Y. From the title it runs as a flagged sub-screen; otherwise it is pushed with
    /// its own control, draw and return delegates.
    /// </summary>
    void menu_setting_init(GameLib app)
    {
        app.selAsk = 0;
        app.genFlg = 0;
        app.selEqu = this.shared_data.key_disp_ofs[0].ofsX;
        app.genCnt = this.shared_data.key_disp_ofs[0].ofsY;
        if (app.title_jump != 0)
        {
            app.sub_menu_flg = 1;
        }
        else
        {
            add_menu(new Delegate(menu_setting_ctrl), new Delegate(menu_setting_draw), new Delegate(menu_setting_ret));
        }
    }
    /// <summary>
    /// Key-position editor. Dragging moves the key image, answer 0 commits the position and answer
    /// 1 restores the default. ofx and ofy are the base position that the offsets are added to.
    /// </summary>
    void menu_setting_ctrl(GameLib app)
    {
        int a, b, c, pos_y = 0;
        int ofx = 14, ofy = 370;
        if (app.menu_act_time == 0 && app.title_menu_end_flg == 0)
        {
            if (app.selGrp != 0 || app.title_jump != 0)
            {
                // pos_y is used here as a confirm flag. In pad mode the first press on a different
                // answer only moves the cursor. In touch mode it confirms at once, and pressing
                // the same answer confirms in either mode.
                if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 12288) != 0)
                {
                    a = get_sc_key_idx(app.joyTrg & 12288);
                    if (a != app.selAsk)
                    {
                        app.selAsk = a;
                        if (touch_mode == 0)
                        {
                            snd_req_sub(app, 13, 1);
                        }
                        else
                        {
                            pos_y = 1;
                        }
                    }
                    else
                    {
                        pos_y = 1;
                    }
                }
                // While dragging, the image is centred on the touch point and clamped to x 0..470
                // and y 128..640. For example, with a width b of 100 and ofx 14, any selEqu that
                // pushes the right edge past 470 becomes 470 - 14 - 100 = 356.
                if ((app.joy & _KEY_DIR_ANA_ALL2) != 0)
                {
                    b = get_sys_image_size(2, 0);
                    c = get_sys_image_size(2, 1);
                    // The enlarged key setting scales the image size by KEY_ALL_WORK_IDX/100
                    // before it is centred and clamped.
                    if (app.sys_save[KEY_DIR_16] == 2 || app.sys_save[KEY_DIR_30] == 1)
                    {
                        b = b * KEY_ALL_WORK_IDX / 100;
                        c = c * KEY_ALL_WORK_IDX / 100;
                    }
                    app.selEqu = this.shared_data.analog_gage_x_w[1] - b / 2 - ofx - screen_ofx + disp_size_ofs;
                    app.genCnt = this.shared_data.analog_gage_y_w[1] - c / 2 - ofy;
                    if (ofx + app.selEqu < 0)
                    {
                        app.selEqu = 0 - ofx;
                    }
                    else if (ofx + app.selEqu + b > 470)
                    {
                        app.selEqu = 470 - ofx - b;
                    }
                    if (ofy + app.genCnt < 128)
                    {
                        app.genCnt = 128 - ofy;
                    }
                    else if (ofy + app.genCnt + c > 640)
                    {
                        app.genCnt = 640 - ofy - c;
                    }
                }
                else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || pos_y == 1)
                {
                    snd_req_sub(app, 14, 1);
                    // Committing from the title applies and saves the offset here. Otherwise
                    // menu_setting_ret handles it.
                    if (app.selAsk == 0)
                    {
                        app.genFlg = 1;
                        if (app.title_jump != 0)
                        {
                            app.genFlg = 0;
                            app.sub_menu_flg = 0;
                            key_pos_chg(app.selEqu, app.genCnt);
                            key_pos_save(app, app.selEqu, app.genCnt);
                        }
                        else
                        {
                            menu_setting_ret(app);
                        }
                    }
                    else
                    {
                        // Resetting puts the key back at 0,0. With the enlarged setting, Y is
                        // moved up so the bottom edge sits at 640.
                        app.selEqu = 0;
                        app.genCnt = 0;
                        if (app.sys_save[KEY_DIR_16] == 2 || app.sys_save[KEY_DIR_30] == 1)
                        {
                            app.genCnt = 640 - (370 + get_sys_image_size(2, 1) * KEY_ALL_WORK_IDX / 100);
                        }
                    }
                }
                else if ((app.joyCnt & 9) != 0)
                {
                    snd_req_sub(app, 13, 1);
                    app.selAsk = (app.selAsk + 1) & 1;
                }
            }
        }
        if (app.title_jump != 0)
        {
            if (app.menu_act_time == 0)
            {
                // When a title close is pending, the sub-screen state is cleared and
                // menu_option_ctrl runs. Its close block then returns to the title phase.
                if (app.title_menu_end_flg != 0)
                {
                    app.sub_menu_flg = 0;
                    app.genFlg = 0;
                    app.genCnt = 0;
                    menu_option_ctrl(app);
                }
                else
                {
                    if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                    {
                        if ((app.joyTrg & _KEY_DIR_SOFT1) == 0)
                        {
                            snd_req_sub(app, 15, 1);
                            app.title_menu_end_flg = 1;
                        }
                        else
                        {
                            // Soft key 1 leaves the sub-screen without saving and clears the
                            // working Y offset.
                            snd_req_sub(app, 15, 1);
                            app.genFlg = 0;
                            app.genCnt = 0;
                            app.sub_menu_flg = 0;
                        }
                    }
                }
            }
        }
    }
}
