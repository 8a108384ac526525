/*
 * Advances the game by one step per call of paint_sub. Before the main switch it handles states
 * that take the whole call: first-time blanking, a blank-redraw counter, game-center control, a
 * modal dialog that can also reopen item or skill target selection, and a table-driven
 * resource-loading walk with its gauge. Otherwise it counts frames and dispatches on app.gamPha to
 * the boot, notice, analytics question, external data download and MD5 check, logo, title,
 * difficulty, prologue, map, battle setup, battle loop, game over and menu phases. Phases hand
 * over by assigning gamPha, often with goto case so a phase's setup and first frame run in one
 * call. State is shared through the GameLib instance and gameSystem fields: coroutine_make_flg is
 * set here to request background work, and data_download_end_flg and coroutine_pha are read back
 * as results. After the phase, any requested soft-key labels are applied once.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Runs one step per call. The early returns (first init, blank-redraw counter, game-center
    /// control, open dialog, resource loading) end the call before sysTim advances, so in those
    /// calls no phase handler runs and the frame counters used by the phases stay still. Everything
    /// else falls through to the switch on app.gamPha, and the soft-key label update after it runs
    /// only on calls that reach the switch.
    /// </summary>
    private void paint_sub(gameSystem.GameLib app)
    {
        // Scratch text reused throughout the method for file names built with string.Format,
        // formatted progress and balance messages, the movie path, the effect tag names and the
        // analytics version suffix.
        string @string;
        // The first call after init_flg is cleared only blanks the 960x640 screen and marks init
        // done; input is not read and no phase runs until the next call.
        if (app.init_flg == 0)
        {
            app.init_flg = 1;
            __setColor(app, 0);
            _fillRect(0, 0, 960, 640);
            return;
        }
        // While back_draw_cnt is positive each call blanks the screen, spends one count and
        // returns, so a count of 3 gives three blank calls. The counter is checked again after the
        // phase switch, so a handler that raises it also has its own frame overpainted black.
        if (back_draw_cnt > 0)
        {
            __setColor(app, 0);
            _fillRect(0, 0, 960, 640);
            back_draw_cnt--;
            return;
        }
        // A nonzero result from game_center_ctrl means that control owns this call, so neither
        // input handling nor any phase handler runs.
        if (game_center_ctrl(app) != 0)
        {
            return;
        }
        // The font is reset and key_proc runs before anything else, since every handler below
        // tests app.joy, joyTrg or joyCnt.
        setFont(0, KEY_DIR_10);
        key_proc(app);

        // While keep_data_chk_start is set, chr_soubi_keep runs before the frame and
        // ijyou_soubi_chk runs after the soft-key update at the end, bracketing whatever phase
        // handler runs in between.
        if (app.keep_data_chk_start != 0)
        {
            chr_soubi_keep(app);
        }
        zoom_normal_flg = 0;
        // An open dialog is modal: it is redrawn and the call always returns before sysTim
        // advances or any gamPha handler runs, whether or not the dialog was closed on this call.
        if (app.dialogFlg != 0)
        {
            dialog(app, "rewrite");
            // Only a button in mask 9216 dismisses the dialog; without such a press nothing else
            // happens on this call.
            if ((app.joyTrg & 9216L) != 0)
            {
                // When a dialog closes over phase KEY_DIR_1 or phase 10, not_flip_cnt is set to 2
                // for that phase.
                if (app.gamPha == KEY_DIR_1 || app.gamPha == 10)
                {
                    app.not_flip_cnt = 2;
                }
                // The dialog's sub text is emptied; only the first two entries of dia_sub_str are
                // cleared, and the sub text colour index returns to 0.
                app.diaSubStr = string.Empty;
                int str_idx = 0;
                while (str_idx < 2)
                {
                    app.dia_sub_str[str_idx] = string.Empty;
                    str_idx++;
                }
                app.dia_sub_str_col_num = 0;
                // Closing forces a map redraw and sets joy_wait to 5 so the closing press is not
                // read again by the handler that resumes.
                app.map_rewrite_flg = 1;
                app.dialogFlg = 0;
                app.dialog_disp_flg = 0;
                app.joy_wait = 5;
                // With mnuFlg bit 524288 set, the left label is re-requested by moving its current
                // number into sftKeyChg and zeroing sftKeyNum. If sftKeyNum was 3, sftKeyChg
                // becomes 3, and the end-of-call update sees 0 != 3 and writes label 3 again. The
                // right label is set to entry KEY_DIR_9, the selection reopens over player_max
                // entries and the call ends.
                if ((app.mnuFlg & 524288) != 0)
                {
                    app.sftKeyChg = app.sftKeyNum;
                    app.sftKeyNum = 0;
                    app.sftKeyChg2 = KEY_DIR_9;
                    app.sftKeyNum2 = KEY_DIR_9;
                    sel_ctrl_init(app, 2, app.selUse, app.player_max);
                    return;
                }
                // Otherwise both labels are re-requested by the same swap, so each is rewritten at
                // the end of the call even when its entry has not changed.
                app.sftKeyChg = app.sftKeyNum;
                app.sftKeyNum = 0;
                app.sftKeyChg2 = app.sftKeyNum2;
                app.sftKeyNum2 = 0;
                // A nonzero item_use_mode means the dialog appeared during an item or skill use.
                // After it closes, the target selection reopens if the item or skill can still be
                // used; otherwise the whole use is cancelled below.
                if (app.item_use_mode != 0)
                {
                    snd_req_sub(app, 14, 1);
                    int use_ok = 0;
                    // Modes 1, 2 and 7 need at least one of use_item_num in stock. Modes 2 and 6
                    // reopen target selection with a single entry, while the other modes let the
                    // cursor range over player_max entries.
                    if (app.item_use_mode == 1 ||
                            app.item_use_mode == 2 ||
                            app.item_use_mode == 7)
                    {
                        if (get_have_item_num(app, app.use_item_num, 0) != 0)
                        {
                            use_ok = 1;
                            if (app.item_use_mode == 2)
                            {
                                sel_ctrl_init(app, 1, app.selUse, 1);
                            }
                            else
                            {
                                sel_ctrl_init(app, 1, app.selUse, app.player_max);
                            }
                        }
                    }
                    else if (app.item_use_mode == 5 ||
                    app.item_use_mode == 6)
                    {
                        // Modes 5 and 6 compare the user's current SP, kept at scr_hensu[410 +
                        // character] as the battle setup also reads it, against the cost
                        // ace_shouhi_sp_get computes for the skill's table entry; SP equal to the
                        // cost still allows the use.
                        if (app.scr_hensu[410 + app.use_item_chr] >=
                                ace_shouhi_sp_get(app, btl_narabi_idx_get(app, app.use_item_chr), skill_data_tbl[(int)app.use_item_num][0], app.use_item_num))
                        {
                            use_ok = 1;
                            if (app.item_use_mode == 6)
                            {
                                sel_ctrl_init(app, 1, app.selUse, 1);
                            }
                            else
                            {
                                sel_ctrl_init(app, 1, app.selUse, app.player_max);
                            }
                        }
                    }
                    // When neither check passed, mnuFlg bits 0x2080 are cleared and the item
                    // number and user return to -1, so no half-finished use remains.
                    if (use_ok == 0)
                    {
                        app.mnuFlg &= ~0x2080;
                        app.use_item_num = -1;
                        app.use_item_chr = -1;
                        app.item_use_mode = 0;
                    }
                }
            }
            return;
        }
        else if (app.get_res_mode != 0)
        {
            // sys_window_flg is overwritten with KEY_DIR_20 on every loading call; bit 0x20 is
            // cleared again when the walk completes.
            shared_data.sys_window_flg = KEY_DIR_20;

            switch (get_res_mode_tbl[app.get_res_mode - 1][(int)app.get_res_mode_idx])
            {
                case 5:
                    break;

                case 6:
                    break;

                // Step 1 starts the gauge at 0 and copies sysTim into curTim, so from here curTim
                // counts loading calls onward from the frozen sysTim.
                case 1:
                    app.curTim = app.sysTim;
                    app.draw_gage_len = 0;
                    break;

                // Steps 2, 3, 7 and 9 raise draw_gage_len in steps of 90: 90, 180, 270 and 360.
                case 2:
                    app.draw_gage_len = 90;
                    break;

                case 3:
                    // If check_free_size fails for 409600, err_code 2 is set and the call returns
                    // before the index advances, so the same step is tried again on the next call.
                    if (check_free_size(app, 409600) == 0)
                    {
                        shared_data.err_code = 2;
                        return;
                    }
                    // Font sets 1 and 2 are prepared and datIni is set here, before the gauge
                    // moves to 180.
                    char_font_set(app, 1);
                    char_font_set(app, 2);
                    app.datIni = 1;
                    app.draw_gage_len = 180;
                    break;

                case 7:
                    app.draw_gage_len = 270;
                    break;

                case 9:
                    app.draw_gage_len = 360;
                    break;

                case 8:
                    // Step 8 waits for the coroutine: while coroutine_pha is 1 the index is
                    // decremented here and incremented again just below, so the same step repeats
                    // on every call until the coroutine moves on.
                    if (coroutine_pha == 1)
                    {
                        app.get_res_mode_idx -= 1;
                    }
                    break;

                case 10:
                    break;
            }
            // Every step except code 4 advances the index by one, so each step takes exactly one
            // call and code 4 holds the walk at its end.
            if (get_res_mode_tbl[app.get_res_mode - 1][(int)app.get_res_mode_idx] != 4)
            {
                app.get_res_mode_idx++;
            }
            // Mode 1 loads behind a plain black screen. Other modes clear to white when
            // scr_flg[101] is 2 and black otherwise, then draw patterns 98 and 99 near the
            // bottom-right corner, 338 and 396 pixels from the right edge.
            if (app.get_res_mode == 1)
            {
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
            }
            else
            {
                if (app.scr_flg[101] == 2)
                {
                    __setColor(app, 0xFFFFFF);
                }
                else
                {
                    __setColor(app, 0);
                }
                _fillRect(0, 0, 960, 640);
                // Pattern 98's colour argument comes from icade_col_par_get_sub(1, curTim), and
                // pattern 99's last argument cycles through eight values from curTim % 8 times
                // KEY_DIR_SC_DN, so both animate with the loading count.
                draw_ptn_sub2(app, 98, (960) - 338, 640 - 80 + screen_ofy, 100, 100, 0, icade_col_par_get_sub(1, app.curTim), 100, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 99, (960) - 396, 640 - 80 + screen_ofy, 100, 100, 0, 100, 100, 0, 0,
                        0, 0, (app.curTim % 8 * KEY_DIR_SC_DN), 0);
            }
            // At code 4 the walk ends only when sysTim % 8 equals curTim % 8, letting pattern 99
            // finish its cycle. sysTim is frozen during loading while curTim rises by one per
            // call, so the wait is at most seven calls: sysTim % 8 = 3 with curTim % 8 = 6 needs
            // five more calls.
            if (get_res_mode_tbl[app.get_res_mode - 1][(int)app.get_res_mode_idx] == 4)
            {
                if (app.sysTim % 8 == app.curTim % 8)
                {
                    app.get_res_mode = 0;
                    app.get_res_mode_idx = 0;
                    shared_data.sys_window_flg &= ~0x20;
                }
            }
            // curTim advances on every loading call, including the calls spent waiting at code 4
            // for the animation to line up.
            app.curTim++;
            return;
        }
        // sysTim counts calls that reach the phase switch. curTim cycles 0, 1, 2 changing every
        // two calls and curTim2 every four: sysTim 7 gives curTim (7 / 2) % 3 = 0 and curTim2 (7 /
        // 4) % 3 = 1.
        app.sysTim++;
        app.curTim = (app.sysTim / 2) % 3;
        app.curTim2 = (app.sysTim / 4) % 3;
        app.key_pad_chg_draw = 0;
        // While pad_chg_wait counts down, touch positions and the player's next move target are
        // cleared on every call.
        if (app.pad_chg_wait != 0)
        {
            touch_pos_clr();
            ply_next_pos_init(app);
            app.pad_chg_wait--;
        }
        // Phase dispatch. Handlers change phase by assigning app.gamPha; most changes take effect
        // on the next call, while cases joined by goto case run the setup and the first frame of
        // the next phase in the same call.
        switch (app.gamPha)
        {
            // Boot phase: both soft labels are cleared and the screen blanked, then gamMod drives
            // a small state machine: 0 checks free storage, 20 opens the record store, 3 loads the
            // system save, 1 marks the save as initialised, and 2 starts resource loading and
            // picks the first visible phase.
            case 0:
                {
                    _setSoftLabel(app, 0, string.Empty);
                    app.sftKeyChg = -1;
                    app.sftKeyNum = 0;
                    _setSoftLabel(app, 1, string.Empty);
                    app.sftKeyChg2 = -1;
                    app.sftKeyNum2 = 0;
                    __setColor(app, 0);
                    _fillRect(0, 0, 960, 640);
                    __setColor(app, 0xFFFFFF);
                    switch (app.gamMod)
                    {
                        case 0:
                            // err_code 1 is raised only when no earlier error is pending and
                            // file_free_size reports zero; the state then stays at 0.
                            shared_data.sys_window_flg = 2;
                            // Not enough free storage
                            if (shared_data.err_code == 0 && file_free_size(app) == 0)
                            {
                                shared_data.err_code = 1;
                                return;
                            }
                            app.gamMod = KEY_DIR_8;
                            break;

                        // A nonzero err_code after _initRecordStore keeps the state unchanged, so
                        // the store is not used until the error is gone.
                        case 20:
                            _initRecordStore(app);
                            if (shared_data.err_code != 0)
                            {
                                return;
                            }
                            app.gamMod = 3;
                            break;

                        case 3:
                            // The save is first read into any_buff only to test its first byte. A
                            // 0 there, or gamIniFlg set, starts a fresh state with the first 2000
                            // entries of scr_flg and scr_hensu, 3 * 89 entries of tmp_hensu and
                            // all of kakin_hensu zeroed, and goes to state 1.
                            data_idx_load(app, app.any_buff, 0, app.sys_save.Length);
                            if (app.gamIniFlg || app.any_buff[0] == 0)
                            {
                                app.gamIniFlg = false;

                                System.Array.Clear(app.scr_flg, 0, 2000);
                                System.Array.Clear(app.scr_hensu, 0, 2000);
                                System.Array.Clear(app.tmp_hensu, 0, 3 * 89);
                                System.Array.Clear(app.kakin_hensu, 0, app.kakin_hensu.Length);

                                app.gamMod = 1;
                                snd_vol_chg(app);
                            }
                            else
                            {
                                // An existing save is read into sys_save and drives the sound
                                // volume, a re-sign-in check when entry KEY_DIR_ANA_ALL is 1, and
                                // the key positions.
                                data_idx_load(app, app.sys_save, 0, app.sys_save.Length);
                                snd_vol_chg(app);
                                if (app.sys_save[KEY_DIR_ANA_ALL] == 1)
                                {
                                    gc_resign_in_chk(app);
                                }
                                // Two 16-bit key positions are rebuilt little-endian from byte
                                // pairs 200/201 and 202/203: 0x34 at 200 and 0x12 at 201 give
                                // 0x1234.
                                key_pos_chg(((app.sys_save[201] & 0xFF) << 8) | (app.sys_save[200] & 0xFF),
                                    ((app.sys_save[203] & 0xFF) << 8) | (app.sys_save[202] & 0xFF));
                                // sys_save[0] of 0 sends the boot through state 1, which writes 1
                                // there and saves, so state 1 runs only once per fresh save.
                                if (app.sys_save[0] == 0)
                                {
                                    app.gamMod = 1;
                                }
                                else
                                {
                                    app.gamMod = 2;
                                }
                            }
                            app.gage_disp_flg = 1;
                            break;

                        case 1:
                            if (app.sys_save[0] != 1)
                            {
                                app.sys_save[0] = 1;
                                data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                            }
                            app.gamMod = 2;
                            break;

                        // State 2 starts loading sequence 1 and picks the first phase: 78, the
                        // notice followed by the analytics question, until sys_save[KEY_DIR_MOVE]
                        // is set by answering that question; later boots go straight to 60.
                        case 2:
                            app.get_res_mode = 1;
                            app.get_res_mode_idx = 0;
                            app.draw_gage_len = 0;
                            if (app.sys_save[KEY_DIR_MOVE] == 0)
                            {
                                app.gamPha = 78;
                            }
                            else
                            {
                                app.gamPha = 60;
                            }
                            app.gage_disp_flg = 0;
                            app.fade_cnt = -1;
                            shared_data.key_spr_not_draw = 1;
                            analytics_setting(app);
                            // Controller button data is initialised when icade_btn_data_init_chk
                            // asks for it, and sys_save[101] decides whether the controller starts
                            // active.
                            if (icade_btn_data_init_chk())
                            {
                                icade_btn_data_init();
                            }
                            icade_joy_data_work_set();
                            if (app.sys_save[101] != 0)
                            {
                                icade_active = true;
                            }
                            else
                            {
                                icade_active = false;
                            }
                            icade_key_csr_init();
                            break;
                    }
                    break;
                }

            // Notice setup: records Time.time for the three-second wait and clears genCnt, which
            // then serves as the fade-out counter of phase 79.
            case 78:
                _setSoftLabel(app, 0, string.Empty);
                app.sftKeyChg = -1;
                app.sftKeyNum = 0;
                app.time_f = Time.time;
                app.gamPha = 79;
                app.genCnt = 0;
                app.gamIniFlg2 = false;
                goto case 79;

            // Notice screen: a red-to-black-to-red gradient behind a framed window, the first
            // message line in yellow and the rest in white, with lines from index 10 on in red.
            // Line i is centred at y = 154 + i * KEY_DIR_24, and the Japanese or English table is
            // chosen by japan.
            case 79:
                {
                    int shokai_window_x;
                    int shokai_window_y;
                    int shokai_window_w;
                    int shokai_window_h;

                    // The window starts at x KEY_DIR_ANA_ALL and is 860 wide; the two gradient
                    // halves are 160 high each, and the frame height is then raised to 320 so it
                    // covers both.
                    shokai_window_x = KEY_DIR_ANA_ALL;
                    shokai_window_y = 160;
                    shokai_window_w = (960 - (100));
                    shokai_window_h = 160;
                    fillRectGradationRGB(shokai_window_x, shokai_window_y, shokai_window_w, shokai_window_h, 0x00FF0000, 0x00000000, 100, 100, 0);
                    fillRectGradationRGB(shokai_window_x, shokai_window_y + shokai_window_h, shokai_window_w, shokai_window_h, 0x00000000, 0x00FF0000, 100, 100, 0);
                    shokai_window_h = 320;
                    window_draw3(app, shokai_window_x, shokai_window_y, shokai_window_w, shokai_window_h, 8);
                    __setColor(app, 0xFFFF00);
                    setHutiColor(app, 0);
                    if (japan)
                    {
                        drawString_sub(app, shokai_msg_str[0], (960 / 2), 154 + 32, 5);
                    }
                    else
                    {
                        drawString_sub(app, e_shokai_msg_str[0], (960 / 2), 154 + 32, 5);
                    }
                    int max;
                    if (japan)
                    {
                        max = shokai_msg_str.Length;
                    }
                    else
                    {
                        max = e_shokai_msg_str.Length;
                    }
                    for (int i = 1; i < max; i++)
                    {
                        __setColor(app, 0xFFFFFF);
                        if (i >= 10)
                        {
                            __setColor(app, 0xFF0000);
                        }
                        if (japan)
                        {
                            drawStringCenter(shokai_msg_str[i], (960 / 2), 154 + i * KEY_DIR_24);
                        }
                        else
                        {
                            drawStringCenter(e_shokai_msg_str[i], (960 / 2), 154 + i * KEY_DIR_24);
                        }
                    }
                    // Input is ignored for the first three seconds of Time.time since the phase
                    // began. After that a bobbing arrow, pattern 196 moving 0 to 4 pixels every
                    // four calls, waits for a press in mask 5120 that starts the fade.
                    if ((Time.time - app.time_f) >= 3)
                    {
                        if (app.genCnt == 0)
                        {
                            sys_key_req(KEY_DIR_0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0 + 1, 0 + 2);
                            draw_ptn(app, 196, 960 - 90, 400 + ((app.sysTim / 4) % 5));
                            if ((app.joyTrg & 5120L) != 0)
                            {
                                app.genCnt = 5;
                            }
                        }
                        else
                        {
                            // Fade-out over five calls: alpha is 255 * (5 - genCnt) / 5, shifted
                            // by KEY_DIR_12 into a black overlay, so genCnt 5, 4, 3, 2, 1 gives 0,
                            // 51, 102, 153, 204, and after the fifth call the phase moves to 110.
                            fillRectRGB(0, 0, 960, 640, 0x00000000 | ((((255 * (5 - app.genCnt)) / 5) & 0xFF) << KEY_DIR_12), 0, 1);
                            app.genCnt--;
                            if (app.genCnt == 0)
                            {
                                app.gamPha = 110;
                            }
                        }
                    }
                    break;
                }

            // Analytics question setup: genFlg 1 starts a fade-in, genCnt 5 is its length, and the
            // selection holds two entries with the first preselected.
            case 110:
                _setSoftLabel(app, 0, string.Empty);
                app.sftKeyChg = -1;
                app.sftKeyNum = 0;
                app.gamPha = 111;
                app.genFlg = 1;
                app.genCnt = 5;
                app.selAsk = 0;
                sel_ctrl_init(app, 0, app.selAsk, 2);
                goto case 111;

            // Analytics question. genFlg drives it: 1 fades in, 2 waits for the first choice, 0 is
            // normal selection, and 3 or more flashes the chosen button until it reaches KEY_DIR_4
            // and drops to 0. The nonzero genCnt set on selection then runs the fade-out to phase
            // 60 in the final else.
            case 111:
                {
                    bool sel_flg = false;
                    long cursor_z = 0;
                    int analytics_qes_window_x;
                    int analytics_qes_window_y;
                    int analytics_qes_window_w;
                    int analytics_qes_window_h;

                    // The backdrop spans the full screen width from -screen_ofx, with the gradient
                    // split into two 320-high halves meeting at the vertical centre.
                    analytics_qes_window_x = -screen_ofx;
                    analytics_qes_window_y = 0;
                    analytics_qes_window_w = screen_width;
                    analytics_qes_window_h = 640;
                    fillRectGradationRGB(analytics_qes_window_x, analytics_qes_window_y, analytics_qes_window_w, analytics_qes_window_h / 2, 0x00FF0000, 0x00000000, 100, 100, 0);
                    fillRectGradationRGB(analytics_qes_window_x, analytics_qes_window_y + analytics_qes_window_h / 2, analytics_qes_window_w, analytics_qes_window_h / 2, 0x00000000, 0x00FF0000, 100, 100, 0);
                    window_draw3(app, analytics_qes_window_x, analytics_qes_window_y, analytics_qes_window_w, analytics_qes_window_h, 8);
                    __setColor(app, 0xFFFFFF);
                    int i;
                    int max;
                    int draw_y;
                    int str_hutoi = KEY_DIR_24;
                    if (japan)
                    {
                        max = analytics_qes_msg_str.Length;
                    }
                    else
                    {
                        max = e_analytics_qes_msg_str.Length;
                    }

                    for (i = 0; i < max; i++)
                    {
                        if (japan)
                        {
                            drawStringCenter(analytics_qes_msg_str[i], (960 / 2), KEY_DIR_ANA_ALL + i * str_hutoi);
                        }
                        else
                        {
                            drawStringCenter(e_analytics_qes_msg_str[i], (960 / 2), KEY_DIR_ANA_ALL + i * str_hutoi);
                        }
                    }
                    // The privacy link sits on message row 5, at y = KEY_DIR_ANA_ALL + 5 *
                    // str_hutoi, below the message lines drawn above.
                    draw_y = (KEY_DIR_ANA_ALL + 5 * str_hutoi);
                    int url_string_add_x = 10;
                    int url_string_add_y = 4;
                    int url_window_x;
                    int url_window_y;
                    int url_window_w;
                    int url_window_h;
                    String url_label;
                    if (japan)
                    {
                        url_label = analytics_privacy_url;
                    }
                    else
                    {
                        url_label = e_analytics_privacy_url;
                    }
                    // The link's touch area is the label width plus 10 pixels on each side,
                    // centred, and starts 4 pixels above the text: a label 300 wide gives a
                    // 320-wide area at x = (960 - 320) / 2 = 320.
                    int url_string_width = get_str_width(url_label);
                    url_window_w = url_string_width + (url_string_add_x * 2);
                    url_window_h = str_hutoi;
                    url_window_x = (960 - url_window_w) / 2;
                    url_window_y = draw_y - url_string_add_y;

                    sys_key_req(KEY_DIR_10, url_window_x, url_window_y, url_window_w, url_window_h, 0 + 1, 0 + 2);
                    __setColor(app, 0x00FFFF);
                    if (japan)
                    {
                        drawStringCenter(analytics_privacy_url, (960 / 2), draw_y);
                    }
                    else
                    {
                        drawStringCenter(e_analytics_privacy_url, (960 / 2), draw_y);
                    }
                    // A 2-pixel underline exactly the label's width is drawn 4 pixels below the
                    // text height, in the same cyan as the link.
                    url_window_w = url_string_width;
                    url_window_h = 2;
                    url_string_add_y = 4;
                    url_window_x = (960 - url_window_w) / 2;
                    url_window_y = draw_y + str_getHeight() + url_string_add_y;
                    _fillRect(url_window_x, url_window_y, url_window_w, url_window_h);
                    // Each option button is 684 wide and 60 high at x = 138, stacked from y 460
                    // with KEY_DIR_8 gaps. The selected one is highlighted only in genFlg 0 or 3
                    // and above, and in the flash state it also gets bit 0x100000.
                    for (i = 0; i < app.selMax; i++)
                    {
                        int draw_col = KEY_DIR_20;
                        int draw_col2 = 1;
                        int str_col = 0xFFFFFF;
                        __setColor(app, str_col);
                        if (i == app.selAsk)
                        {
                            if (app.genFlg == 0 || app.genFlg >= 3)
                            {
                                draw_col = 0x4020;
                                if (app.genFlg >= 3)
                                {
                                    draw_col |= 0x100000;
                                }
                                str_col = 0xFFFF00;
                                __setColor(app, str_col);
                                setHutiColor(app, 0);
                                draw_col2 |= 0x00000004;
                            }
                        }
                        // cursor_z gives each button its key id only when no fade is running;
                        // during a fade it stays 0.
                        if (app.genCnt == 0)
                        {
                            cursor_z = KEY_DIR_0 + i;
                        }
                        // Button to select in terms of analytics (Yes/No)
                        draw_y = (960 - (684)) / 2;
                        int yy = 460 + i * (60 + KEY_DIR_8);
                        draw_win_cur_area(app, draw_y, yy, 684, 60, draw_col, cursor_z);
                        if (japan)
                        {
                            drawString_sub(app, analytics_qes_str[i], draw_y + 342, yy + (60 / 2) - 10, draw_col2);
                        }
                        else
                        {
                            drawString_sub(app, e_analytics_qes_str[i], draw_y + 342, yy + (60 / 2) - 10, draw_col2);
                        }
                    }
                    // Input is taken only when genCnt is 0, that is with no fade in progress.
                    if (app.genCnt == 0)
                    {
                        // Direct picks: when no bit of 1225 is held in joyCnt and a bit of 12288
                        // was just pressed, get_sc_key_idx turns it into an option index. Picking
                        // the option already selected confirms it; picking the other moves the
                        // cursor with a sound, and in waiting state 2 that first pick also
                        // confirms.
                        if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 12288L) != 0)
                        {
                            i = app.selAsk;
                            app.selAsk = get_sc_key_idx(app.joyTrg & 12288L);
                            if (i == app.selAsk)
                            {
                                sel_flg = true;
                            }
                            else
                            {
                                snd_req_sub(app, KEY_DIR_1, 1);
                                sel_ctrl_init(app, 0, app.selAsk, app.selMax);
                                if (app.genFlg == 2)
                                {
                                    sel_flg = true;
                                }
                            }
                        }
                        // The select key confirms only in the normal state genFlg 0.
                        if ((app.joyTrg & _KEY_DIR_SELECT) != 0 && app.genFlg == 0)
                        {
                            sel_flg = true;
                        }
                        if (sel_flg)
                        {
                            snd_req_sub(app, 14, 1);
                            // The answer goes to sys_save[KEY_DIR_SHARP]: 0 for the first option,
                            // 1 for the second. sys_save[KEY_DIR_MOVE] = 1 makes later boots skip
                            // the notice and this question. The save is written before
                            // analytics_setting runs, then genFlg 3 starts the flash and genCnt 5
                            // queues the fade-out.
                            if (app.selAsk == 0)
                            { // if YES is selected
                                app.sys_save[KEY_DIR_SHARP] = 0;
                            }
                            else
                            {
                                app.sys_save[KEY_DIR_SHARP] = 1;
                            }
                            app.sys_save[KEY_DIR_MOVE] = 1;
                            data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                            app.genCnt = 5;
                            analytics_setting(app);
                            app.genFlg = 3;
                        }
                        else if ((app.joyTrg & 4194304L) != 0)
                        {
                            // A press in mask 4194304 opens the privacy page in the current
                            // language; the screen and selection stay as they are.
                            if (japan)
                            {
                                Application.OpenURL(analytics_privacy_url);
                            }
                            else
                            {
                                Application.OpenURL(e_analytics_privacy_url);
                            }
                        }
                        else if (app.genFlg == 2)
                        {
                            // In waiting state 2, input bit 1 picks the first option and bit 8 the
                            // second, and either enters the normal state with the cursor reset
                            // there.
                            if ((app.joyTrg & 1L) != 0)
                            {
                                app.selAsk = 0;
                                app.genFlg = 0;
                            }
                            else if ((app.joyTrg & 8L) != 0)
                            {
                                app.selAsk = 1;
                                app.genFlg = 0;
                            }
                            if (app.genFlg == 0)
                            {
                                snd_req_sub(app, KEY_DIR_1, 1);
                                sel_ctrl_init(app, 0, app.selAsk, 2);
                            }
                        }
                        else if (app.genFlg == 0)
                        {
                            app.selAsk = sel_ctrl(app);
                        }
                    }
                    else if (app.genFlg == 1)
                    {
                        // Fade-in: alpha 255 * genCnt / 5 falls 255, 204, 153, 102, 51 over five
                        // calls, then genFlg 2 starts the waiting state.
                        fillRectRGB(0, 0, 960, 640, 0x00000000 | ((((255 * (app.genCnt)) / 5) & 0xFF) << KEY_DIR_12), 0, 1);
                        app.genCnt--;
                        if (app.genCnt == 0)
                        {
                            app.genFlg = 2;
                        }
                    }
                    else if (app.genFlg >= 3)
                    {
                        app.genFlg++;
                        if (app.genFlg >= KEY_DIR_4)
                        {
                            app.genFlg = 0;
                        }
                    }
                    else
                    {
                        // Fade-out after an answer, the mirror of the fade-in; when genCnt reaches
                        // 0 the external data phase 60 begins.
                        fillRectRGB(0, 0, 960, 640, 0x00000000 | ((((255 * (5 - app.genCnt)) / 5) & 0xFF) << KEY_DIR_12), 0, 1);
                        app.genCnt--;
                        if (app.genCnt == 0)
                        {
                            app.gamPha = 60;
                        }
                    }
                    break;

                }

            // External data setup: state KEY_DIR_10 of phase 61, the file name stem "data", and
            // 130 as the figure shown in the download prompt's MB message. coroutine_make_flg_req
            // -1 means no coroutine start is pending for the next fade.
            case 60:
                {
                    app.gamMod = KEY_DIR_10;
                    app.gamPha = 61;
                    Binding.exe_plugin_init();

                    dl_fname = "data";
                    dl_all_size = 130;

                    app.fade_cnt = 0;
                    coroutine_make_flg_req = -1;
                    goto case 61;
                }

            // External data gate. gamMod selects the step: 33 fades and then adopts gamModNext, 22
            // resets counters, 23 looks for existing files, 24 resolves copies in both places, 32
            // shows version-check progress, 25 verifies files by MD5, 26 and 27 ask to download,
            // 28 shows download progress, 29 and 30 end the app, and 31 reports completion. The
            // screen is blanked on every call.
            case 61:
                {
                    // When call_super_func is set, the start screen is drawn after the step and a
                    // black overlay at alpha 255 * fade_cnt / 5 is laid over it when fade_cnt is
                    // positive.
                    int call_super_func = 0;
                    int rs = 0;
                    int zz;
                    int repeatCounter;
                    String storagePath;
                    String monstorLvPath;
                    __setColor(app, 0);
                    _fillRect(0, 0, 960, 640);
                    switch (app.gamMod)
                    {
                        // Fade step: fade_cnt climbs to 5 over five calls. Then either phase 2
                        // starts (gamModNext KEY_DIR_22) or gamMod becomes gamModNext and a
                        // pending coroutine request is committed and cleared. fade_cnt is left at
                        // 5, which step 25 reads to skip a second fade.
                        case 33:
                            call_super_func = 1;
                            app.fade_cnt++;
                            if (app.fade_cnt >= 5)
                            {
                                if (app.gamModNext == KEY_DIR_22)
                                {
                                    app.gamPha = 2;
                                }
                                else
                                {
                                    app.gamMod = app.gamModNext;
                                    if (coroutine_make_flg_req >= 0)
                                    {
                                        coroutine_make_flg = coroutine_make_flg_req;
                                        coroutine_make_flg_req = -1;
                                    }
                                }
                                call_super_func = 0;
                            }
                            break;

                        // Clears every download counter and the per-file queue before the file
                        // scan.
                        case 22:
                            call_super_func = 1;
                            data_download_idx = 0;
                            data_download_max = 0;
                            data_download_retry_cnt = 0;
                            data_download_progress = 0;
                            data_download_progress_add = 0;
                            for (zz = 0; zz < sub_download_file_tbl.Length; zz++)
                            {
                                data_download_tbl[zz] = 0;
                            }
                            app.gamMod = KEY_DIR_11;
                            break;

                        // Scan for already downloaded data. found_bits gets bit 1 for a file on
                        // external storage, checked only when sdcard_path is set, and bit 2 for
                        // one in mem_path. The bits are not reset per file, so they add up across
                        // files and the scan stops once both are seen.
                        case 23:
                            call_super_func = 1;
                            {
                                int found_bits = 0;
                                for (zz = 0; zz < sub_download_file_tbl.Length; zz++)
                                {
                                    // Names are "data" plus a two-digit index and the file's
                                    // extension: file 3 with extension bin is data03.bin, with the
                                    // companion data03_hs.bin.
                                    @string = string.Format("{0}{1, 2:d2}.{2}", "data", zz, download_file_ext_tbl[zz]);
                                    monstorLvPath = string.Format("{0}{1, 2:d2}_hs.bin", "data", zz);

                                    if (sdcard_path != null)
                                    {
                                        if (File.Exists(sdcard_path + @string) || File.Exists(sdcard_path + monstorLvPath))
                                        {
                                            found_bits |= 1;
                                        }
                                    }
                                    if (File.Exists(mem_path + @string) || File.Exists(mem_path + monstorLvPath))
                                    {
                                        found_bits |= 2;
                                    }
                                    // Files split into several pieces are also looked for piece by
                                    // piece, named X plus a two-digit piece number before the file
                                    // name: piece 1 of file 3 is X01data03.bin. This extra search
                                    // is skipped once both bits are already set.
                                    if (sub_download_file_tbl[zz] > 1 && found_bits != 3)
                                    {
                                        for (repeatCounter = 0; repeatCounter < sub_download_file_tbl[zz]; repeatCounter++)
                                        {
                                            @string = string.Format("X{0, 2:d2}{1}{2, 2:d2}.bin", repeatCounter, "data", zz);
                                            monstorLvPath = string.Format("X{0, 2:d2}{1}{2, 2:d2}_hs.bin", repeatCounter, "data", zz);
                                            if (sdcard_path != null)
                                            {
                                                if (File.Exists(sdcard_path + @string) || File.Exists(sdcard_path + monstorLvPath))
                                                {
                                                    found_bits |= 1;
                                                }
                                            }
                                            if (File.Exists(mem_path + @string) || File.Exists(mem_path + monstorLvPath))
                                            {
                                                found_bits |= 2;
                                            }
                                        }
                                    }
                                    if (found_bits == 3)
                                    {
                                        break;
                                    }
                                }

                                // Three outcomes: nothing found asks where to download, one
                                // location found selects it and moves on to checking, both found
                                // asks which copy to delete.
                                if (found_bits != 3)
                                {
                                    if (found_bits == 0)
                                    {
                                        // Nothing downloaded yet
                                        app.gamModNext = KEY_DIR_14;
                                        // Nothing found: after the fade the download prompt
                                        // KEY_DIR_14 opens with three options when external
                                        // storage can be read, filling sdcard_path if still
                                        // unknown, or with two options otherwise.
                                        app.gamMod = KEY_DIR_21;
                                        app.selAsk = 0;
                                        int sel_max = 3;
                                        if ((!Binding.sdcard_read_chk()))
                                        {
                                            sel_max = 2;
                                        }
                                        else
                                        {
                                            if (sdcard_path == null)
                                            {
                                                sdcard_path = Binding.sdcard_path;
                                            }
                                        }
                                        sel_ctrl_init(app, 0, app.selAsk, sel_max);
                                    }
                                    else
                                    {
                                        // Downloaded to external storage
                                        if ((found_bits & 1) != 0)
                                        {
                                            // Bit 1 set means external storage holds data, so
                                            // storage_mode 1 selects sdcard_path; otherwise
                                            // storage_mode 0 uses the device path.
                                            storage_mode = 1;
                                        }
                                        else
                                        {
                                            storage_mode = 0;
                                        }
                                        // The four bytes at sys_save KEY_DIR_21 hold the recorded
                                        // data version. If they differ from KEY_DIR_16, the fade
                                        // leads to version checking KEY_DIR_20 with coroutine
                                        // request 0x04; if they match, checking goes straight to
                                        // KEY_DIR_13.
                                        if ((bdat_get(app, app.sys_save, KEY_DIR_21, 4) != KEY_DIR_16))
                                        {
                                            app.gamModNext = KEY_DIR_20;
                                            app.gamMod = KEY_DIR_21;
                                            coroutine_make_flg_req = 0x04;
                                        }
                                        else
                                        {
                                            app.gamMod = KEY_DIR_13;
                                        }
                                    }
                                }
                                else
                                {
                                    // Data exists on both device and external storage
                                    app.gamModNext = KEY_DIR_12;
                                    // Both locations hold data: the fade leads to the three-option
                                    // delete prompt KEY_DIR_12.
                                    app.gamMod = KEY_DIR_21;
                                    app.selAsk = 0;
                                    sel_ctrl_init(app, 0, app.selAsk, 3);
                                }
                            }
                            break;

                        // Delete prompt. Option 0 keeps external storage and deletes the device
                        // copies, option 1 keeps the device and deletes the external copies, and
                        // the last option deletes nothing and uses the device copy.
                        case 24:
                            __setColor(app, 0xFFFFFF);
                            if (japan)
                            {
                                drawStringCenter("外部データが本体と外部ストレージの両方に存在します。", 480, 100);
                                drawStringCenter("容量削減のために、片方を削除することをおすすめします。", 480, 128);
                                drawStringCenter("データが削除されるまで、時間がかかる場合があります。", 480, 156);
                                drawStringCenter("キャンセル時は本体のデータを使用します。", 480, 184);
                            }
                            else
                            {
                                drawStringCenter("There is external data on both device and external storage.", 480, 100);
                                drawStringCenter("We recommend you delete redundant data to save space on storage.", 480, 128);
                                drawStringCenter("It may take some time before data is deleted.", 480, 156);
                                drawStringCenter("Data on device is used when cancelling.", 480, 184);
                            }
                            for (zz = 0; zz < app.selMax; zz++)
                            {
                                int draw_col = KEY_DIR_20;
                                int draw_col2 = 1;
                                __setColor(app, 0xFFFFFF);
                                if (zz == app.selAsk)
                                {
                                    draw_col = 0x4040;
                                    __setColor(app, 0xFFFF00);
                                    setHutiColor(app, 0);
                                    draw_col2 |= 0x00000004;
                                }
                                // Each option is a 684 by 80 box at x 138, stacked
                                // KEY_ALL_WORK_IDX apart from y 238, and its key id is KEY_DIR_0
                                // plus its index.
                                draw_win_cur_area(app, 138, 238 + zz * KEY_ALL_WORK_IDX, 684, 80, draw_col, KEY_DIR_0 + zz);
                                if (japan)
                                {
                                    drawString_sub(app, res_del_str[zz], 480, 266 + zz * KEY_ALL_WORK_IDX, draw_col2);
                                }
                                else
                                {
                                    drawString_sub(app, e_res_del_str[zz], 480, 266 + zz * KEY_ALL_WORK_IDX, draw_col2);
                                }
                            }
                            // Direct pick with the three-key mask 28672: touching the option
                            // already selected confirms it, touching another only moves the cursor
                            // with a sound.
                            if ((app.joyCnt & 1225L) == 0 &&
                                    ((((app.joyTrg & 28672L) != 0))))
                            {
                                zz = app.selAsk;
                                app.selAsk = get_sc_key_idx(app.joyTrg & 28672);
                                if (zz == app.selAsk)
                                {
                                    rs = 1;
                                }
                                else
                                {
                                    snd_req_sub(app, KEY_DIR_1, 1);
                                    sel_ctrl_init(app, 0, app.selAsk, app.selMax);
                                }
                            }
                            if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || rs != 0)
                            {
                                // Deleting removes the main file, its _hs companion and, for split
                                // files, every piece and piece companion from the location not
                                // kept. Each delete has its own empty catch, so a missing or
                                // locked file is passed over and the loop continues.
                                if (app.selAsk == app.selMax - 1)
                                {
                                    storage_mode = 0;
                                }
                                else
                                {
                                    if (app.selAsk == 0)
                                    {
                                        storage_mode = 1;
                                        storagePath = mem_path;
                                    }
                                    else
                                    {
                                        storage_mode = 0;
                                        storagePath = sdcard_path;
                                    }
                                    for (zz = 0; zz < sub_download_file_tbl.Length; zz++)
                                    {
                                        @string = string.Format("{0}{1, 2:d2}.{2}", "data", zz, download_file_ext_tbl[zz]);
                                        monstorLvPath = string.Format("{0}{1, 2:d2}_hs.bin", "data", zz);
                                        try
                                        {
                                            File.Delete(storagePath + @string);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        try
                                        {
                                            File.Delete(storagePath + monstorLvPath);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        if (sub_download_file_tbl[zz] > 1)
                                        {
                                            for (repeatCounter = 0; repeatCounter < sub_download_file_tbl[zz]; repeatCounter++)
                                            {
                                                @string = string.Format("X{0, 2:d2}{1}{2, 2:d2}.bin", repeatCounter, "data", zz);
                                                monstorLvPath = string.Format("X{0, 2:d2}{1}{2, 2:d2}_hs.bin", repeatCounter, "data", zz);
                                                try
                                                {
                                                    File.Delete(storagePath + @string);
                                                }
                                                catch (Exception)
                                                {
                                                }
                                                try
                                                {
                                                    File.Delete(storagePath + monstorLvPath);
                                                }
                                                catch (Exception)
                                                {
                                                }
                                            }
                                        }
                                    }
                                }
                                // After the choice the same version test as in the scan picks
                                // version checking, started at once with coroutine flag 0x04, or
                                // the checking step KEY_DIR_13.
                                if ((bdat_get(app, app.sys_save, KEY_DIR_21, 4) != KEY_DIR_16))
                                {
                                    app.gamMod = KEY_DIR_20;
                                    coroutine_make_flg = 0x04;
                                }
                                else
                                {
                                    app.gamMod = KEY_DIR_13;
                                }
                            }
                            else
                            {
                                app.selAsk = sel_ctrl(app);
                            }
                            break;

                        // Version check progress. The fraction done is 16.16 fixed point:
                        // (progress + progress_add) * 65536 / (files * 100). With three files and
                        // progress 150 that is 32768, and bar_w = 32768 * 560 / 65536 = 280
                        // pixels; the rest of the 560-pixel gradient is painted black.
                        case 32:
                            __setColor(app, 0xFFFFFF);

                            if (japan)
                            {
                                @string = string.Format("外部データのバージョンをチェックしています。({0}/{1})", data_download_idx + 1, sub_download_file_tbl.Length);
                            }
                            else
                            {
                                @string = string.Format("Checking version of external data.({0}/{1})", data_download_idx + 1, sub_download_file_tbl.Length);
                            }
                            drawStringCenter(@string, 480, 240);
                            {
                                int progress = (data_download_progress + data_download_progress_add) * 65536 / (sub_download_file_tbl.Length * 100);
                                int bar_w;

                                fillRectGradationRGB(200, 300, 560, KEY_DIR_ANA_ALL, 0x1C55, 0x54FE, 100, 100, 1);
                                bar_w = progress * 560 / 65536;
                                if (bar_w < 560)
                                {
                                    __setColor(app, 0);
                                    _fillRect(200 + bar_w, 300, 560 - bar_w, KEY_DIR_ANA_ALL);
                                }
                                window_draw3(app, 195, 295, 570, 60, 0x800);
                            }
                            // data_download_end_flg 1 means the current file's check finished. The
                            // next file's check starts with flag 0x04; after the last one the
                            // version KEY_DIR_16 is written and saved and the gate moves to
                            // KEY_DIR_13.
                            if (data_download_end_flg != 0)
                            {
                                data_download_progress_add = 0;
                                if (data_download_end_flg == 1)
                                {
                                    data_download_progress += 100;
                                    data_download_idx++;
                                    data_download_retry_cnt = 0;
                                    if (data_download_idx >= sub_download_file_tbl.Length)
                                    {
                                        app.gamMod = KEY_DIR_13;
                                        bdat_set(app, app.sys_save, KEY_DIR_21, KEY_DIR_16, 4);
                                        data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                                    }
                                    else
                                    {
                                        coroutine_make_flg = 0x04;
                                    }
                                    data_download_end_flg = 0;
                                }
                                else
                                {
                                    // Any other nonzero result sleeps the calling thread for three
                                    // seconds, then retries. retry_cnt exceeds 3 on the fourth
                                    // failure in a row, which opens the error screen KEY_DIR_18;
                                    // each success resets the count.
                                    Thread.Sleep(3000);
                                    data_download_retry_cnt++;
                                    if (data_download_retry_cnt > 3)
                                    {
                                        app.gamMod = KEY_DIR_18;
                                    }
                                    else
                                    {
                                        coroutine_make_flg = 0x04;
                                        data_download_end_flg = 0;
                                    }
                                }
                            }
                            break;

                        // MD5 check of every file in the chosen location. Failing files are queued
                        // in data_download_tbl, and for split files the failing pieces go into
                        // data_download_sub_tbl. Files that pass have any leftover pieces removed.
                        case 25:
                            if (storage_mode == 1)
                            {
                                storagePath = sdcard_path;
                            }
                            else
                            {
                                storagePath = mem_path;
                            }

                            data_download_idx = 0;
                            data_download_max = 0;
                            data_download_retry_cnt = 0;
                            data_download_progress = 0;
                            data_download_progress_add = 0;
                            for (zz = 0; zz < sub_download_file_tbl.Length; zz++)
                            {
                                data_download_tbl[zz] = 0;
                                data_download_sub_idx[zz] = 0;
                                @string = string.Format("{0}{1}{2, 2:d2}.{3}", storagePath, "data", zz, download_file_ext_tbl[zz]);
                                monstorLvPath = string.Format("{0}{1}{2, 2:d2}_hs.bin", storagePath, "data", zz);
                                // chk_md5 gets the file and its _hs companion; a false result
                                // means the file has to be fetched again.
                                if (!chk_md5(@string, monstorLvPath))
                                {
                                    data_download_tbl[(int)data_download_max] = (short)zz;
                                    data_download_sub_max[zz] = 0;
                                    if (sub_download_file_tbl[zz] > 1)
                                    {
                                        for (repeatCounter = 0; repeatCounter < sub_download_file_tbl[zz]; repeatCounter++)
                                        {
                                            data_download_sub_tbl[zz, repeatCounter] = 0;
                                            @string = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", storagePath, repeatCounter, "data", zz);
                                            monstorLvPath = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin", storagePath, repeatCounter, "data", zz);
                                            // Each piece that fails its own check is queued by
                                            // piece number, and data_download_sub_max counts them
                                            // for this file.
                                            if (!chk_md5(@string, monstorLvPath))
                                            {
                                                data_download_sub_tbl[zz, (int)data_download_sub_max[zz]++] = (short)repeatCounter;
                                            }
                                        }
                                        // When every piece passed but the whole file did not: if
                                        // the whole file exists, piece 0 is queued; if not, the
                                        // pieces are joined with sub_download_file_make. A failed
                                        // join opens the error screen with end flag 3 and returns.
                                        if (data_download_sub_max[zz] == 0)
                                        {
                                            @string = string.Format("{0}{1}{2, 2:d2}.{3}", storagePath, "data", zz, download_file_ext_tbl[zz]);
                                            if (File.Exists(@string))
                                            {
                                                data_download_sub_tbl[zz, (int)data_download_sub_max[zz]++] = 0;
                                            }
                                            else
                                            {
                                                if (sub_download_file_make(storagePath, zz) != 0)
                                                {
                                                    app.gamMod = KEY_DIR_18;
                                                    data_download_end_flg = 3;
                                                    return;
                                                }
                                                // After a successful join the queue count is taken
                                                // back, the increment below restores it, and zz is
                                                // stepped back so the loop checks the same file
                                                // again, now whole. File 2 failing with all three
                                                // pieces passing is joined into data02 and then
                                                // found valid, and its pieces deleted.
                                                data_download_max--;
                                                zz--;
                                            }
                                        }
                                    }
                                    data_download_max++;
                                }
                                else if (sub_download_file_tbl[zz] > 1)
                                {
                                    // A verified split file has its piece files and their
                                    // companions deleted if still present.
                                    for (repeatCounter = 0; repeatCounter < sub_download_file_tbl[zz]; repeatCounter++)
                                    {
                                        @string = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", storagePath, repeatCounter, "data", zz);
                                        monstorLvPath = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin", storagePath, repeatCounter, "data", zz);
                                        if (File.Exists(@string))
                                        {
                                            try
                                            {
                                                File.Delete(@string);
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                        if (File.Exists(monstorLvPath))
                                        {
                                            try
                                            {
                                                File.Delete(monstorLvPath);
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                            // Nothing to fetch: the plugin ends and phase 9 begins; fade_cnt is
                            // reset to 0 only when the previous fade had completed.
                            if (data_download_max == 0)
                            {
                                if (app.fade_cnt >= 5)
                                {
                                    app.gamPha = 9;
                                    app.fade_cnt = 0;
                                    call_super_func = 1;
                                }
                                else
                                {
                                    app.gamPha = 9;
                                    call_super_func = 1;
                                }
                                Binding.exe_plugin_end();
                            }
                            else
                            {
                                // Otherwise the download prompt KEY_DIR_15 opens with two options,
                                // directly when a fade has already run and through another fade
                                // when not.
                                if (app.fade_cnt >= 5)
                                {
                                    app.gamMod = KEY_DIR_15;
                                }
                                else
                                {
                                    app.gamModNext = KEY_DIR_15;
                                    app.gamMod = KEY_DIR_21;
                                    call_super_func = 1;
                                }
                                app.selAsk = 0;
                                sel_ctrl_init(app, 0, app.selAsk, 2);
                            }
                            break;

                        // Download prompt. po is 1 when only two options exist; it moves the text
                        // and buttons 60 pixels down and skips the first entry of res_down_str, so
                        // two options show entries 1 and 2 while three show 0, 1 and 2.
                        case 26:
                            __setColor(app, 0xFFFFFF);
                            {
                                int po;
                                po = 0;
                                if (app.selMax == 2)
                                {
                                    po = 1;
                                }
                                if (japan)
                                {
                                    drawStringCenter("アプリに必要なデータをダウンロードします。", 480, 100 - 60 * (1 - po));
                                    @string = string.Format("大量のデータ（約{0}MB）がダウンロードされますので、", dl_all_size);
                                    drawStringCenter(@string, 480, 128 - 60 * (1 - po));
                                    drawStringCenter("容量を十分に確保し、通信状況のよい環境で実行するようお願いします。", 480, 156 - 60 * (1 - po));
                                    drawStringCenter("通信環境によって、ダウンロード完了までしばらく時間がかかります。", 480, 200 - 60 * (1 - po));
                                    drawStringCenter("外部ストレージが何らかの理由で利用できない際、", 480, 200 + 28 - 60 * (1 - po));
                                    drawStringCenter("データが端末本体に保存される場合があります。", 480, SYS_KEY_BUTTON_ON - 60 * (1 - po));
                                }
                                else
                                {
                                    // English text uses a font four smaller than the value
                                    // setFont(0, -2) returns, and the font is set back afterwards.
                                    int sdf = setFont(0, -2);
                                    setFont(0, sdf - 4);
                                    drawStringCenter("Downloading required data for this app.", 480, 100 - 60 * (1 - po));
                                    @string = string.Format("The app will download a large amount of data (about {0}MB).", dl_all_size);
                                    drawStringCenter(@string, 480, 128 - 60 * (1 - po));
                                    drawStringCenter("Be sure there is enough available space and a  proper network environment.", 480, 156 - 60 * (1 - po));
                                    drawStringCenter("It may take sometime before the download is complete depending on your network environment.", 480, 200 - 60 * (1 - po));
                                    drawStringCenter("If for some reason external storage data cannot be accessed,", 480, 200 + 28 - 60 * (1 - po));
                                    drawStringCenter("data may be saved on the device.", 480, SYS_KEY_BUTTON_ON - 60 * (1 - po));
                                    setFont(0, -1);
                                }
                                int add_pos;
                                add_pos = 0;
                                for (zz = 0; zz < app.selMax; zz++)
                                {
                                    int draw_col = KEY_DIR_20;
                                    int draw_col2 = 1;
                                    __setColor(app, 0xFFFFFF);
                                    if (zz == app.selAsk)
                                    {
                                        draw_col = 0x4040;
                                        __setColor(app, 0xFFFF00);
                                        setHutiColor(app, 0);
                                        draw_col2 |= 0x00000004;
                                    }
                                    draw_win_cur_area(app, 138, 238 + po * 60 + zz * KEY_ALL_WORK_IDX + add_pos, 684, 80, draw_col, KEY_DIR_0 + zz);
                                    if (japan)
                                    {
                                        drawString_sub(app, res_down_str[po + zz], 480, 238 + po * 60 + KEY_DIR_16 + zz * KEY_ALL_WORK_IDX + add_pos, draw_col2);
                                    }
                                    else
                                    {
                                        drawString_sub(app, e_res_down_str[po + zz], 480, 238 + po * 60 + KEY_DIR_16 + zz * KEY_ALL_WORK_IDX + add_pos, draw_col2);
                                    }
                                }
                            }
                            if ((app.joyCnt & 1225L) == 0 &&
                                    ((((app.joyTrg & 28672L) != 0))))
                            {
                                zz = app.selAsk;
                                app.selAsk = get_sc_key_idx(app.joyTrg & 28672);
                                if (zz == app.selAsk)
                                {
                                    rs = 1;
                                }
                                else
                                {
                                    snd_req_sub(app, KEY_DIR_1, 1);
                                    sel_ctrl_init(app, 0, app.selAsk, app.selMax);
                                }
                            }
                            // Confirming appends every file and every piece to the queue, so
                            // everything is downloaded regardless of any earlier check. The last
                            // option cancels to KEY_DIR_17.
                            if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || rs != 0)
                            {
                                app.gamMod = KEY_DIR_16;
                                for (zz = 0; zz < sub_download_file_tbl.Length; zz++)
                                {
                                    data_download_tbl[(int)data_download_max] = (short)zz;
                                    data_download_sub_max[zz] = 0;
                                    if (sub_download_file_tbl[zz] > 1)
                                    {
                                        for (repeatCounter = 0; repeatCounter < sub_download_file_tbl[zz]; repeatCounter++)
                                        {
                                            data_download_sub_tbl[zz, (int)data_download_sub_max[zz]++] = (short)repeatCounter;
                                        }
                                    }
                                    data_download_max++;
                                }
                                if (app.selAsk == app.selMax - 1)
                                {
                                    app.gamMod = KEY_DIR_17;
                                }
                                else
                                {
                                    // The first option stores to external storage (mode 1) only
                                    // when three options are shown; with two options, and for the
                                    // middle option, the device is used. Coroutine flag 0x03 then
                                    // starts the downloads.
                                    if (app.selAsk == 0)
                                    {
                                        if (app.selMax == 2)
                                        {
                                            storage_mode = 0;
                                        }
                                        else
                                        {
                                            storage_mode = 1;
                                        }
                                    }
                                    else
                                    {
                                        storage_mode = 0;
                                    }
                                    coroutine_make_flg = 0x03;
                                    data_download_end_flg = 0;
                                    data_download_progress_add = 0;
                                }
                            }
                            else
                            {
                                app.selAsk = sel_ctrl(app);
                            }
                            break;

                        // Redownload prompt with two fixed options: the second cancels, the first
                        // starts downloading the queue built by the MD5 check into the
                        // storage_mode chosen earlier.
                        case 27:
                            __setColor(app, 0xFFFFFF);
                            if (japan)
                            {
                                drawStringCenter("データが破損しているか、見つからない。", 480, 128);
                                drawStringCenter("又は古いデータが存在します。", 480, 156);
                                drawStringCenter("データの再ダウンロードを行う必要があります。", 480, 184);
                            }
                            else
                            {
                                drawStringCenter("Data is damaged or missing.", 480, 128);
                                drawStringCenter("Old data may exist.", 480, 156);
                                drawStringCenter("Data must be redownloaded.", 480, 184);
                            }
                            {
                                int add_pos;
                                add_pos = 0;
                                for (zz = 0; zz < 2; zz++)
                                {
                                    int draw_col = KEY_DIR_20;
                                    int draw_col2 = 1;
                                    __setColor(app, 0xFFFFFF);
                                    if (zz == app.selAsk)
                                    {
                                        draw_col = 0x4040;
                                        __setColor(app, 0xFFFF00);
                                        setHutiColor(app, 0);
                                        draw_col2 |= 0x00000004;
                                    }
                                    draw_win_cur_area(app, 138, 238 + 32 + zz * KEY_ALL_WORK_IDX + add_pos, 684, 80, draw_col, KEY_DIR_0 + zz);
                                    if (japan)
                                    {
                                        drawString_sub(app, res_redown_str[zz], 480, 298 + zz * KEY_ALL_WORK_IDX + add_pos, draw_col2);
                                    }
                                    else
                                    {
                                        drawString_sub(app, e_res_redown_str[zz], 480, 298 + zz * KEY_ALL_WORK_IDX + add_pos, draw_col2);
                                    }
                                }
                            }
                            if ((app.joyCnt & 1225L) == 0 &&
                                    ((((app.joyTrg & 12288L) != 0))))
                            {
                                zz = app.selAsk;
                                app.selAsk = get_sc_key_idx(app.joyTrg & 12288L);
                                if (zz == app.selAsk)
                                {
                                    rs = 1;
                                }
                                else
                                {
                                    snd_req_sub(app, KEY_DIR_1, 1);
                                    sel_ctrl_init(app, 0, app.selAsk, app.selMax);
                                }
                            }
                            if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || rs != 0)
                            {
                                if (app.selAsk == 1)
                                {
                                    app.gamMod = KEY_DIR_17;
                                }
                                else
                                {
                                    app.gamMod = KEY_DIR_16;
                                    coroutine_make_flg = 0x03;
                                    data_download_end_flg = 0;
                                    data_download_progress_add = 0;
                                }
                            }
                            else
                            {
                                app.selAsk = sel_ctrl(app);
                            }
                            break;

                        // Download progress. dl_now and dl_max come from helpers counting queued
                        // items, and the bar uses the same 16.16 fraction as the version check
                        // with 100 progress units per item.
                        case 28:
                            {
                                int dl_max = get_all_data_download_max();
                                int dl_now = get_all_data_download_idx(1) + 1;
                                int progress;
                                int bar_w;
                                String apFile;
                                if (japan)
                                {
                                    @string = string.Format("ファイルをダウンロードしています。({0}/{1})", dl_now, dl_max);
                                }
                                else
                                {
                                    @string = string.Format("Downloading files...({0}/{1})", dl_now, dl_max);
                                }
                                __setColor(app, 0xFFFFFF);
                                drawStringCenter(@string, 480, 240);
                                progress = (data_download_progress + data_download_progress_add) * 65536 / (dl_max * 100);

                                fillRectGradationRGB(200, 300, 560, KEY_DIR_ANA_ALL, 0x1C55, 0x54FE, 100, 100, 1);
                                bar_w = progress * 560 / 65536;
                                if (bar_w < 560)
                                {
                                    __setColor(app, 0);
                                    _fillRect(200 + bar_w, 300, 560 - bar_w, KEY_DIR_ANA_ALL);
                                }
                                window_draw3(app, 195, 295, 570, 60, 0x800);
                                // When a transfer ends, the expected path is built from the chosen
                                // storage: the current piece of a split file while pieces remain,
                                // otherwise the whole file.
                                if (data_download_end_flg != 0)
                                {
                                    data_download_progress_add = 0;
                                    if (storage_mode == 1)
                                    {
                                        storagePath = sdcard_path;
                                    }
                                    else
                                    {
                                        storagePath = mem_path;
                                    }
                                    if (sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1 &&
                                            data_download_sub_idx[data_download_tbl[data_download_idx]] < data_download_sub_max[data_download_tbl[data_download_idx]])
                                    {
                                        @string = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", storagePath, data_download_sub_tbl[data_download_tbl[data_download_idx], (int)data_download_sub_idx[data_download_tbl[data_download_idx]]], "data", data_download_tbl[data_download_idx]);
                                        apFile = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin", storagePath, data_download_sub_tbl[data_download_tbl[data_download_idx], (int)data_download_sub_idx[data_download_tbl[data_download_idx]]], "data", data_download_tbl[data_download_idx]);
                                    }
                                    else
                                    {
                                        @string = string.Format("{0}{1}{2, 2:d2}.{3}", storagePath, "data", data_download_tbl[data_download_idx], download_file_ext_tbl[data_download_tbl[data_download_idx]]);
                                        apFile = string.Format("{0}{1}{2, 2:d2}_hs.bin", storagePath, "data", data_download_tbl[data_download_idx]);
                                    }
                                    // A transfer counts only when the coroutine reported 1 and the
                                    // file passes chk_md5; anything else is handled as a failure
                                    // below.
                                    if (data_download_end_flg == 1 && chk_md5(@string, apFile))
                                    {
                                        data_download_retry_cnt = 0;
                                        // A verified piece adds 100 progress and moves on. After
                                        // the last piece the pieces are joined and the step is
                                        // left without clearing end_flg, so the next call checks
                                        // the joined file as a whole file.
                                        if (sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1 &&
                                                data_download_sub_idx[data_download_tbl[data_download_idx]] < data_download_sub_max[data_download_tbl[data_download_idx]])
                                        {
                                            data_download_progress += 100;
                                            data_download_sub_idx[data_download_tbl[data_download_idx]]++;
                                            if (data_download_sub_idx[data_download_tbl[data_download_idx]] >= data_download_sub_max[data_download_tbl[data_download_idx]])
                                            {
                                                if (sub_download_file_make(storagePath, data_download_tbl[data_download_idx]) != 0)
                                                {
                                                    app.gamMod = KEY_DIR_18;
                                                    data_download_end_flg = 3;
                                                }
                                                break;
                                            }
                                            dl_now = get_all_data_download_idx(0);
                                        }
                                        else
                                        {
                                            // For a whole file, a nonzero piece index means it was
                                            // built from pieces: the piece files are deleted and
                                            // the index stepped back instead of adding progress. A
                                            // plain download adds its 100. Then the next queued
                                            // file starts, with its piece index reset when it is
                                            // split.
                                            if (data_download_sub_idx[data_download_tbl[data_download_idx]] != 0)
                                            {
                                                for (zz = 0; zz < sub_download_file_tbl[data_download_tbl[data_download_idx]]; zz++)
                                                {
                                                    @string = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", storagePath, zz, "data", data_download_tbl[data_download_idx]);
                                                    apFile = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin", storagePath, zz, "data", data_download_tbl[data_download_idx]);
                                                    if (File.Exists(@string))
                                                    {
                                                        try
                                                        {
                                                            File.Delete(@string);
                                                        }
                                                        catch (Exception)
                                                        {
                                                        }
                                                    }
                                                    if (File.Exists(apFile))
                                                    {
                                                        try
                                                        {
                                                            File.Delete(apFile);
                                                        }
                                                        catch (Exception)
                                                        {
                                                        }
                                                    }
                                                }
                                                data_download_sub_idx[data_download_tbl[data_download_idx]]--;
                                            }
                                            else
                                            {
                                                data_download_progress += 100;
                                            }
                                            data_download_idx++;
                                            dl_now = get_all_data_download_idx(0);
                                            if (dl_now < dl_max && sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1)
                                            {
                                                data_download_sub_idx[data_download_tbl[data_download_idx]] = 0;
                                            }
                                        }
                                        // When every item is done the version is written and saved
                                        // and the completion screen KEY_DIR_19 opens; otherwise
                                        // the next transfer starts with coroutine flag 0x03.
                                        if (dl_now >= dl_max)
                                        {
                                            app.gamMod = KEY_DIR_19;
                                            bdat_set(app, app.sys_save, KEY_DIR_21, KEY_DIR_16, 4);
                                            data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                                        }
                                        else
                                        {
                                            coroutine_make_flg = 0x03;
                                        }
                                        data_download_end_flg = 0;
                                    }
                                    else
                                    {
                                        // A joined file that fails its check sets retry_cnt to 3,
                                        // so after the pause it exceeds 3 at once and opens the
                                        // error screen. Other failures pause three seconds and
                                        // retry up to three times.
                                        if (sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1 &&
                                                data_download_sub_idx[data_download_tbl[data_download_idx]] >= data_download_sub_max[data_download_tbl[data_download_idx]])
                                        {
                                            data_download_retry_cnt = 3;
                                        }
                                        Thread.Sleep(3000);
                                        data_download_retry_cnt++;
                                        if (data_download_retry_cnt > 3)
                                        {
                                            app.gamMod = KEY_DIR_18;
                                        }
                                        else
                                        {
                                            coroutine_make_flg = 0x03;
                                            data_download_end_flg = 0;
                                        }
                                    }
                                }
                            }
                            break;

                        // States 29 and 30 share one screen: the error text when gamMod is
                        // KEY_DIR_18, the cancel text otherwise. A press in mask 5120 ends the
                        // plugin and quits the application.
                        case 29:
                            goto case 30;

                        case 30:
                            __setColor(app, 0xFFFFFF);
                            if (app.gamMod == KEY_DIR_18)
                            {
                                if (japan)
                                {
                                    drawStringCenter("エラーが発生しました。", 480, 100);
                                    drawStringCenter("外部ストレージもしくは本体に充分な空き容量があるか、", 480, 128);
                                    drawStringCenter("また通信状態が良好であるかご確認ください。", 480, 156);
                                }
                                else
                                {
                                    drawStringCenter("An error occurred.", 480, 100);
                                    drawStringCenter("Make sure there is enough space on external or device storage,", 480, 128);
                                    drawStringCenter("and check there is a working network environment.", 480, 156);
                                }
                            }
                            else
                            {
                                if (japan)
                                {
                                    drawStringCenter("キャンセルしました。アプリを終了します。", 480, 240);
                                }
                                else
                                {
                                    drawStringCenter("Cancelled. Closing app...", 480, 240);
                                }
                            }
                            __setColor(app, 0xFFFF00);
                            setHutiColor(app, 0);
                            draw_win_cur_area(app, 138, 380, 684, 80, 0x4040, 12);
                            if (japan)
                            {
                                drawString_sub(app, "終了", 342 + 138, 380 + 28, 5);
                            }
                            else
                            {
                                drawString_sub(app, "Close", 342 + 138, 380 + 28, 5);
                            }

                            if (((app.joyTrg & 5120L) != 0))
                            {
                                Binding.exe_plugin_end();
                                Application.Quit();
                            }
                            break;

                        // Completion screen: a press in mask 5120 ends the plugin and starts phase
                        // 9 with fade_cnt -1.
                        case 31:
                            __setColor(app, 0xFFFFFF);
                            if (japan)
                            {
                                drawStringCenter("データのダウンロードが終了しました。", 480, 240);
                            }
                            else
                            {
                                drawStringCenter("Data download complete.", 480, 240);
                            }
                            __setColor(app, 0xFFFF00);
                            setHutiColor(app, 0);
                            draw_win_cur_area(app, 138, 380, 684, 80, 0x4040, 12);
                            if (japan)
                            {
                                drawString_sub(app, "ゲームを始める", 342 + 138, 380 + 28, 5);
                            }
                            else
                            {
                                drawString_sub(app, "Start Game", 342 + 138, 380 + 28, 5);
                            }

                            if (((app.joyTrg & 5120L) != 0))
                            {
                                app.gamPha = 9;
                                app.fade_cnt = -1;
                                Binding.exe_plugin_end();
                            }
                            break;
                    }
                    if (call_super_func != 0)
                    {
                        init_start_draw();
                        if (app.fade_cnt > 0)
                        {
                            fillRectRGB(0, 0, 960, 640, 0x00000000 | ((((255 * app.fade_cnt) / 5) & 0xFF) << KEY_DIR_12), 0, 1);
                        }
                    }
                    break;
                }

            // Fade into the logo over five calls. Font set 128 is loaded on the call where
            // fade_cnt is 0; entering with -1 adds one call, as -1 becomes 0 first and the font
            // loads on the next call. At 5 the phase becomes 2 and nothing is drawn.
            case 9:
                {
                    int draw_flg = 1;
                    if (app.fade_cnt == 0)
                    {
                        char_font_set(app, 128);
                    }
                    app.fade_cnt++;
                    if (app.fade_cnt >= 5)
                    {
                        app.gamPha = 2;
                        draw_flg = 0;
                    }
                    if (draw_flg != 0)
                    {
                        init_start_draw();
                        if (app.fade_cnt > 0)
                        {
                            fillRectRGB(0, 0, 960, 640, 0x00000000 | ((((255 * app.fade_cnt) / 5) & 0xFF) << KEY_DIR_12), 0, 1);
                        }
                    }
                    break;
                }

            // Logo setup: clears the quick-save marker, stores the version text from the plugin
            // and goes straight into loading the first logo image.
            case 2:
                game_q_save_data = -1;
                _setSoftLabel(app, 0, string.Empty);
                app.sftKeyChg = -1;
                app.sftKeyNum = 0;
                app.logo_idx = 0;
                app.fade_cnt = 0;
                ver_str = "Ver:" + Binding.ver_str_get();
                init_start_end();

                goto case 3;
            // logo_ptn holds one entry, so logo_idx has to be 0 here. The image goes to slot 1,
            // logo_cnt takes its display time from logo_cnt_tim, and fade_cnt 5 starts fully
            // covered.
            case 3:
                {
                    int[] logo_ptn = new int[] { 1 };
                    image_ptn_set_name_png(app, "set", 1, null, -1, logo_ptn[app.logo_idx], KEY_ALL_WORK_IDX);
                    app.logo_cnt = logo_cnt_tim[app.logo_idx];
                    app.fade_cnt = 5;
                    app.gamPha = 4;
                    break;
                }

            // Logo display. The image is stretched 88 pixels past each side with clipping off,
            // then a black overlay at 255 * fade_cnt / 5 covers it. logo_cnt counts down: while it
            // is 5 or more the overlay thins to 0, below 5 it thickens again, so each logo fades
            // in, holds and fades out.
            case 4:
                {
                    __setColor(app, 0xFFFFFF);
                    _fillRect(0, 0, 960, 640);
                    clip_enable_flg = false;
                    SprReqSubF(shared_data.all_img[1], -88, 0, -1, -1, -1, -1, 0, 0, (960f + 88 * 2) / Iget_image_width(1), 640f / Iget_image_height(1), 0, -1, 0, 100, 100);
                    clip_enable_flg = true;
                    fillRectRGB(0, 0, 960, 640, 0x00000000 | ((((255 * app.fade_cnt) / 5) & 0xFF) << KEY_DIR_12), 0, 1);
                    i3d_flush(app);
                    if (app.logo_cnt == 0)
                    {
                        // When the count reaches 0, logo_pha_chg gives the next phase; only a next
                        // phase of 5 runs the title preparations below.
                        app.gamPha = logo_pha_chg[app.logo_idx];
                        app.logo_idx++;

                        if (app.gamPha == 5)
                        {
                            // sys_save[KEY_DIR_25] counts boots for the social page button, which
                            // the title shows only at value 2: 0 becomes 2, 2 becomes 1, 1 becomes
                            // 0, so the button appears every third boot. Values above 2, such as
                            // 0x63 stored after a visit, are never changed here.
                            if (app.sys_save[KEY_DIR_25] <= 2)
                            {
                                if (app.sys_save[KEY_DIR_25] == 0)
                                {
                                    app.sys_save[KEY_DIR_25] = 2;
                                }
                                else
                                {
                                    app.sys_save[KEY_DIR_25]--;
                                }
                                data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                            }
                            __setColor(app, 0);
                            _fillRect(0, 0, 960, 640);
                            // A model name containing the substring tested here sets mv_nexus_flg.
                            // One exact model name goes straight to the title phase 5; all others
                            // go to phase KEY_DIR_ANA_ALL4.
                            if (model_name.IndexOf("nexus", StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                Glb.Wk.mv_nexus_flg = 1;
                            }
                            if (model_name == "URBANO PROGRESSO")
                            {
                                app.gamPha = 5;
                            }
                            else
                            {
                                app.gamPha = KEY_DIR_ANA_ALL4;
                            }
                            app.genCnt = 0;
                            // The version text is sent to analytics with an 'a' appended when
                            // shared_data.crack_flg is set.
                            @string = string.Empty;
                            if (shared_data.crack_flg != 0)
                            {
                                @string += 'a';
                            }
                            analytics_send(app, "lphalcia_version", "send_versionName", ver_str + @string, 1);
                        }
                    }
                    else
                    {
                        btl_chr_material_load();
                        // On the first logo call, while logo_cnt still equals its full time,
                        // sys_save[KEY_DIR_31] party models are read, each with a shadow object
                        // parented under it when shadow_use_flg is false. def_chr_obj_num records
                        // the count for the adjustment in phase 32.
                        if (app.logo_cnt == logo_cnt_tim[app.logo_idx])
                        {
                            app.def_chr_obj_num = app.sys_save[KEY_DIR_31];
                            for (int chr_idx = 0; chr_idx < app.sys_save[KEY_DIR_31]; chr_idx++)
                            {
                                GSYS.fbx_data_read(0 + chr_idx, "cha/cha0" + chr_idx);
                                btl_chr_material_set(0 + chr_idx);
                                if (app.shadow_use_flg == false)
                                {
                                    if (GSYS.cobj_data_obj[0 + chr_idx] != null)
                                    {
                                        GSYS.fbx_data_read(KEY_DIR_24 + chr_idx, "cha/S");
                                        GSYS.obj_parent_set(0 + chr_idx, KEY_DIR_24 + chr_idx, "shadow");
                                    }
                                }
                            }
                        }
                        sys_key_req(KEY_DIR_0, -screen_ofx, -screen_ofy, screen_width, screen_height,
                            0 + 1, 0 + 2);
                        // A press in mask 5120 while the logo is fully shown cuts it short by
                        // setting logo_cnt to 5, which starts the fade-out.
                        if (app.fade_cnt == 0 && (app.joyTrg & 5120L) != 0)
                        {
                            app.logo_cnt = 5;
                        }
                        app.logo_cnt--;
                        if (app.logo_cnt < 5)
                        {
                            app.fade_cnt++;
                        }
                        else
                        if (app.fade_cnt != 0)
                        {
                            app.fade_cnt--;
                        }
                    }
                    break;
                }

            // Movie phase: on the fourth call the movie file data20.bin is played from the chosen
            // storage; after the eighth call the title phase 5 starts.
            case 53:
                app.genCnt++;
                if (app.genCnt == 4)
                {
                    if (storage_mode == 1)
                    {
                        @string = sdcard_path;
                    }
                    else
                    {
                        @string = mem_path;
                    }
                    play_movie("file://" + @string + "data20.bin");
                }
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                if (app.genCnt > 8)
                {
                    app.gamPha = 5;
                    app.genCnt = 0;
                }
                break;

            // Social page screen setup: releases the news window, sets both soft labels and loads
            // the screen's background into slot 2.
            case 100:
                news_window_release();
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
                app.selNum = 0;
                image_ptn_set_name_png(app, "sinbg", 2, null, -1, 0, KEY_ALL_WORK_IDX);
                app.gamPha = 101;
                goto case 101;
            case 101:
                {
                    String txt_1 = "　Facebookページにアクセス!";
                    String txt_2 = " ";
                    String txt_3 = "ケムコのゲームを探す";
                    String txt_4 = "Access our Facebook page! ";
                    String txt_5 = "";
                    String txt_6 = "Explore PRIRITEC games";
                    int aw;
                    int bg;
                    int draw_x;
                    int draw_y;
                    int win_y;
                    clip_enable_flg = false;
                    SprReqSubF(shared_data.all_img[2], -88, -64, -1, -1, -1, -1, 0, 0, (960f + 88 * 2) / Iget_image_width(2), (640f + 64 * 2) / Iget_image_height(2), 0, -1, 0, 100, 100);
                    clip_enable_flg = true;
                    // A 700 by 250 panel centred at x 130, ending KEY_DIR_4 above the bottom edge,
                    // with three nested one-pixel borders in dark, light and mid tones.
                    aw = 700;
                    bg = 200 + 50;
                    draw_x = (960 - aw) / 2;
                    win_y = 640 - bg - KEY_DIR_4;
                    fillRectRGB(draw_x, win_y, aw, bg, unchecked((int)0x80046FBC), 0, 1);
                    __setColor(app, 0x252525);
                    _drawRect(draw_x, win_y, aw, bg);
                    __setColor(app, 0xCFCDDD);
                    _drawRect(draw_x + 1, win_y + 1, aw - 2, bg - 2);
                    __setColor(app, 0x777491);
                    _drawRect(draw_x + 2, win_y + 2, aw - 4, bg - 4);
                    draw_y = win_y + KEY_DIR_4;
                    int str_hutoi = KEY_DIR_18;
                    __setColor(app, 0xFFFFFF);
                    setHutiColor(app, 0);
                    if (japan)
                    {
                        drawString_sub(app, "KEMCOのFacebookページを「いいね！」して", 480, draw_y, 5);
                        drawString_sub(app, "最新情報やセール情報をゲット！", 480, draw_y + str_hutoi, 5);
                    }
                    else
                    {
                        drawString_sub(app, "Like PRIRITEC's Facebook page and get the latest", 480, draw_y, 5);
                        drawString_sub(app, "information about releases and sales!", 480, draw_y + str_hutoi, 5);
                    }
                    // A 660 by 80 button 100 pixels below the panel top with key id 10, its label
                    // centred and pattern 300 drawn at its left.
                    aw = 660;
                    int bh = 80;
                    draw_x = (960 - aw) / 2;
                    draw_y = win_y + 100;
                    int str_col = 0x4040;
                    draw_win_cur_area(app, draw_x, draw_y, aw, bh, str_col, 10);
                    str_col = 5;
                    __setColor(app, 0xFFFF00);
                    setHutiColor(app, 0);
                    if (japan)
                    {
                        drawString_sub(app, txt_1 + txt_2, 480, draw_y + (bh - KEY_DIR_10) / 2, str_col);
                    }
                    else
                    {
                        drawString_sub(app, txt_4 + txt_5, 480, draw_y + (bh - KEY_DIR_10) / 2, str_col);
                    }
                    draw_ptn(app, 300, draw_x + KEY_DIR_12, draw_y + (bh - KEY_DIR_ASTER) / 2);
                    shared_data.key_spr_not_draw = 1;
                    cock_waku_draw(app, 0);
                    int ret = 0;
                    // The soft key returns to the title; the select key visits the page.
                    if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                    {
                        ret = 1;
                        app.selNum = 3;
                    }
                    else if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
                    {
                        ret = 1;
                        app.selNum = 2;
                    }
                    if (ret != 0)
                    {
                        snd_req_sub(app, 14, 1);
                        // Visiting stores 0x63 in sys_save[KEY_DIR_25], above the range the boot
                        // countdown changes, so the title no longer shows the button.
                        if (app.selNum == 2)
                        { //クリックして見る
                            app.sys_save[KEY_DIR_25] = 0x63;
                            data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                            app.gamPha = 102;
                            analytics_send_idx(app, KEY_DIR_11, 1);
                        }
                        else
                        { //次回から表示しない
                            app.gamPha = 5;
                        }
                    }
                }
                break;

            // The title is set as the next phase before opening the page, which is given an app
            // link and a web fallback for the current language.
            case 102:
                app.gamPha = 5;
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                if (japan)
                {
                    String index1;
                    index1 = "fb://profile/175931119134833";
                    String index2;
                    index2 = "http://www.facebook.com/priritec.japan";
                    jump_web_page2(index1, index2);
                }
                else
                {
                    String index1;
                    index1 = "fb://profile/146054502129871";
                    String index2;
                    index2 = "http://www.facebook.com/priritec.global";
                    jump_web_page2(index1, index2);
                }
                break;

            // Contact request: phase 7 resumes the title, and otoiawase_wait 8 hides the contact
            // box and discards input for eight title calls.
            case 106:
                news_window_release();
                app.gamPha = 107;
                goto case 107;

            case 107:
                app.gamPha = 7;
                otoiawase_wait = 8;
                otoiawase_req();
                goto case 7;
            // Title setup: loads the kakin_hensu values, stops sound, frees game images and resets
            // play timers. A failed free-space check for 307200 sets err_code 2 and returns with
            // the phase still 5, so the setup runs again.
            case 5:
                game_q_save_data = -1;
                data_idx_load_short(app, app.kakin_hensu, 6, app.kakin_hensu.Length * 2);
                shared_data.sys_window_flg = 4;
                app.joy_wait = 6;
                app.joyTrg = 0;
                app.selOpt = 0;
                app.selOptSta = 0;
                snd_stop(app, 0);
                snd_stop(app, 1);
                voi_stop(app);
                ctl_img_free(app);
                btl_chr_img_init(app);
                map_chr_img_free(app);
                btl_voi_all_release();
                GSYS.game_btl_flg = false;
                app.fldNum = -1;
                app.plaNum = -1;
                app.startGameTime = app.suspendTime = 0;
                app.cur_col = 0;
                app.clr_save_flg = 0;
                if (icade_btn_data_init_chk())
                {
                    icade_btn_data_init();
                }
                icade_joy_data_work_set();
                if (check_free_size(app, 307200) == 0)
                {
                    shared_data.err_code = 2;
                    return;
                }
                app.keep_data_chk_start = 0;
                // Title images go to slots 1 to 3. fade_cnt 5 makes the title fade in, logo_cnt 0
                // keeps the menu hidden until the first select press, and zoom layers 1 to 4
                // return to 1.0.
                image_ptn_set_name_png(app, "set", 1, title_new_ptn, 0 + 345, 0, KEY_ALL_WORK_IDX);
                image_ptn_set_name_png(app, "set", 2, null, -1, 0 + 3, KEY_ALL_WORK_IDX);
                image_ptn_set_name_png(app, "set", 3, null, -1, 10, KEY_ALL_WORK_IDX);
                app.title_bg_cnt = 0;
                app.title_bg_add = 32767;
                app.title_bg_add_hugo = 1;
                app.logo_cnt = 0;
                app.fade_cnt = 5;
                for (int zoom_idx = 1; zoom_idx < 5; zoom_idx++)
                {
                    layer_zoom[zoom_idx] = 1.0f;
                }
                app.bk_layer_zoom = 0.0f;
                app.game_load_flg = 0;
                back_enable_flg = 1;
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                goto case 6;
            // Title state reset shared by a new title and a return from a sub-menu. ttlDsp marks
            // whether any of the three save slots holds data; with a save the cursor starts on
            // LOAD GAME, and with a quick save on CONTINUE (selNum 6).
            case 6:
                {
                    int sel_start = 0;
                    int save_exist = 0;
                    game_q_save_flg = 1;
                    game_q_save_data = -1;
                    app.ttlDsp = 0;
                    app.worpWalk = 0;
                    app.mini_map_wait = 0;
                    app.mini_map_pos = 255;
                    save_item_make(app);
                    for (int save_idx = 0; save_idx < 3; save_idx++)
                    {
                        if (app.sav_tmp_dat[save_idx][0] != 0)
                        {
                            save_exist = 1;
                            break;
                        }
                    }
                    if (save_exist != 0)
                    {
                        app.ttlDsp = 1;
                        sel_start = 1;
                    }
                    sel_ctrl_init(app, 0, sel_start, 4);
                    if (quick_save_chk(app) != 0)
                    {
                        app.selNum = 6;
                    }
                    if (app.sys_save[101] != 0)
                    {
                        icade_active = true;
                    }
                    else
                    {
                        icade_active = false;
                    }
                    icade_key_csr_init();
                    app.endFlg = 0;
                    app.genFlg = 0;
                    app.genCnt = 0;
                    app.sftKeyChg = 0;
                    app.sftKeyChg2 = 0;
                    app.taiken_save_flg = 0;
                    app.efe_wait_pha = 0;
                    app.efe_wait_worp_x = -1;
                    app.debComIdx = 0;
                    app.bk_bgm = 8;
                    app.bk_gamPha = 6;
                    app.gamPha = 7;
                    app.keep_data_chk_start = 0;
                    shared_data.sys_window_flg = KEY_DIR_4;
                    shared_data.key_spr_not_draw = 1;
                    app.menu_act_time = 0;
                    gctrl_game_init(app);
                    app.review_flg = 0;
                    movie_loop_cnt = Time.realtimeSinceStartup;
                    app.mnuFlg = 0;
                    goto case 7;
                }
            // Title loop. game_q_save_data -1 asks for one quick-save check, which decides whether
            // CONTINUE is shown.
            case 7:
                {
                    bool key_done = false;
                    if (game_q_save_data == -1)
                    {
                        game_q_save_data = 0;
                        if (quick_save_chk(app) != 0)
                        {
                            game_q_save_data = 1;
                        }
                    }
                    shared_data.enable_vol = 1;
                    // Title demo movie after a while without input
                    if (model_name != "URBANO PROGRESSO")
                    {
                        // After 96 seconds of real time since the title began, the demo starts in
                        // two steps: fade_cnt 0 becomes -5 and fades out to 9999, and the call
                        // that sees 9999 frees the title images and goes to phase
                        // KEY_DIR_ANA_ALL4. The check is skipped for one model name.
                        if ((Time.realtimeSinceStartup - movie_loop_cnt) > 96)
                        {
                            if (app.fade_cnt == 9999)
                            {
                                app.gamPha = KEY_DIR_ANA_ALL4;
                                app.genCnt = 0;
                                app.logo_cnt = 0;
                                bgm_stop(app);
                                image_delete(app, 1);
                                image_delete(app, 2);
                                image_delete(app, 3);
                                break;
                            }
                            else if (app.fade_cnt == 0)
                            {
                                app.fade_cnt = -5;
                                news_window_release();
                            }
                        }
                    }
                    app.btl_jump = app.title_jump = 0;
                    app.kakin_jump_flg = 0;
                    app.sync_time = 90;
                    bgm_req(app, 8);
                    app.selNum = icade_key_csr_get(app.selNum);
                    __setColor(app, 0xC0037);
                    draw_title(app);
                    i3d_flush(app);
                    __setColor(app, 0xFFFF00);
                    setHutiColor(app, 0);
                    // logo_cnt -1 shows the menu; until then only a full-screen key area waits for
                    // the select press that reveals it. With crack_flg clear three lower buttons
                    // are shown, otherwise two, and with a quick save there are three upper
                    // buttons.
                    if (app.logo_cnt == -1)
                    {
                        if (shared_data.crack_flg == 0)
                        {
                            draw_ptn_key(app, "HELP", KEY_DIR_27, 514, KEY_DIR_1, 3, app.selNum);
                            draw_ptn_key(app, "OPTION", 359, 514, KEY_DIR_3, 2, app.selNum);
                            draw_ptn_key(app, "REVIEW", 679, 514, KEY_DIR_5, 9, app.selNum);
                        }
                        else
                        {
                            draw_ptn_key(app, "HELP", 207, 515, KEY_DIR_1, 3, app.selNum);
                            draw_ptn_key(app, "OPTION", 527, 515, KEY_DIR_3, 2, app.selNum);
                        }
                        if (game_q_save_data == 1)
                        {
                            draw_ptn_key(app, "CONTINUE", KEY_DIR_27, 395, KEY_DIR_12, 6, app.selNum);
                            draw_ptn_key(app, "NEW GAME", 359, 395, KEY_DIR_0, 0, app.selNum);
                            draw_ptn_key2(app, "LOAD GAME", 679, 395, 14, 1, app.selNum, app.ttlDsp != 0 ? 0 : 1);
                        }
                        else
                        {
                            draw_ptn_key(app, "NEW GAME", 207, 395, KEY_DIR_0, 0, app.selNum);
                            draw_ptn_key2(app, "LOAD GAME", 527, 395, 14, 1, app.selNum, app.ttlDsp != 0 ? 0 : 1);
                        }
                        if (app.fade_cnt == 0)
                        {
                            news_window_ctrl();
                        }
                        int box_w;
                        int box_h;
                        int box_x;
                        int box_y;
                        int box_col;
                        // The contact box appears only when otoiawase_wait is 0; while it counts
                        // down, all input of the call is dropped.
                        if (otoiawase_wait == 0)
                        {
                            box_w = 180;
                            box_h = KEY_DIR_SC_UP;
                            box_x = screen_ofx + (960 - (box_w + 4));
                            box_y = 2 - screen_ofy;
                            box_col = KEY_DIR_20;
                            if (app.selNum == 7 && app.sys_save[KEY_DIR_19] != 0)
                            {
                                box_col = 0x4040;
                            }
                            sys_key_req_num_tag(7, 1);
                            draw_win_cur_area(app, box_x, box_y, box_w, box_h, box_col, KEY_LADDER);
                            __setColor(app, 0xFFFFFF);
                            setHutiColor(app, 0);
                            if (japan)
                            {
                                drawString_sub(app, "お問い合わせ", box_x + box_w / 2, box_y + (box_h - font_size) / 2, 5);
                            }
                            else
                            {
                                drawString_sub(app, "Contact", box_x + box_w / 2, box_y + (box_h - font_size) / 2, 5);
                            }
                        }
                        else
                        {
                            otoiawase_wait--;
                            app.joyTrg = 0;
                        }
                        // The social page box appears only while sys_save[KEY_DIR_25] is 2, as
                        // left by the boot countdown.
                        if (app.sys_save[KEY_DIR_25] == 2)
                        {
                            box_w = 180;
                            box_h = KEY_DIR_SC_UP;
                            box_x = 4 - screen_ofx;
                            box_y = 2 - screen_ofy;
                            box_col = KEY_DIR_20;
                            if (app.selNum == 8 && app.sys_save[KEY_DIR_19] != 0)
                            {
                                box_col = 0x4040;
                            }
                            sys_key_req_num_tag(8, 1);
                            draw_win_cur_area(app, box_x, box_y, box_w, box_h, box_col, KEY_MANUVA);
                            __setColor(app, 0xFFFFFF);
                            setHutiColor(app, 0);
                            drawString_sub(app, "Facebook", box_x + box_w / 2, box_y + (box_h - font_size) / 2, 5);
                        }
                    }
                    else
                    {
                        sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height,
                            0 + 1, 0 + 2);
                        if (((app.joyTrg & _KEY_DIR_SELECT) != 0))
                        {
                            app.logo_cnt = -1;
                        }
                    }
                    // Menu input is taken only with no menu animation running and either endFlg
                    // set or a menu key pressed with no fade. Each key names a selNum: KEY_DIR_0
                    // new game 0, KEY_DIR_1 help 3, KEY_DIR_2 load 1, KEY_DIR_3 option 2,
                    // KEY_DIR_5 is 9, bit 16777216 continue 6.
                    if (app.menu_act_time == 0 && (app.endFlg != 0 || ((app.joyTrg & 17035264L) != 0 && app.fade_cnt == 0)))
                    {
                        int key_res = 0;
                        key_done = true;
                        if ((app.joyTrg & _KEY_DIR_0) != 0)
                        {
                            if (app.selNum != 0)
                            {
                                app.selNum = shared_data._selNum = 0;
                                key_res = 1;
                            }
                        }
                        else if ((app.joyTrg & _KEY_DIR_1) != 0)
                        {
                            if (app.selNum != 3)
                            {
                                app.selNum = shared_data._selNum = 3;
                                key_res = 1;
                            }
                        }
                        else if ((app.joyTrg & _KEY_DIR_2) != 0)
                        {
                            if (app.selNum != 1)
                            {
                                app.selNum = shared_data._selNum = 1;
                                key_res = 1;
                            }
                            // LOAD GAME with no save gives key_res 2, which neither branch below
                            // handles, so the press has no effect.
                            if (app.ttlDsp == 0)
                            {
                                key_res = 2;
                            }
                        }
                        else if ((app.joyTrg & _KEY_DIR_3) != 0)
                        {
                            if (app.selNum != 2)
                            {
                                app.selNum = shared_data._selNum = 2;
                                key_res = 1;
                            }
                        }
                        else if ((app.joyTrg & _KEY_DIR_5) != 0)
                        {
                            if (app.selNum != 9)
                            {
                                app.selNum = shared_data._selNum = 9;
                                key_res = 1;
                            }
                        }
                        else if ((app.joyTrg & 16777216L) != 0)
                        {
                            if (app.selNum != 6)
                            {
                                app.selNum = shared_data._selNum = 6;
                                key_res = 1;
                            }
                        }
                        // key_res 1 means the key only moved the cursor; in touch mode a move acts
                        // at once. A key naming the button already selected leaves key_res 0 and
                        // acts on it.
                        if (touch_mode != 0 && key_res == 1)
                        {
                            key_res = 0;
                        }
                        // Acting clears both soft labels, sets joy_wait 2 and resets the continue
                        // and warp flags before choosing a phase from selNum.
                        if (key_res == 0)
                        {
                            news_window_release();
                            _setSoftLabel(app, 1, "");
                            app.sftKeyChg2 = -1;
                            app.sftKeyNum2 = 0;
                            _setSoftLabel(app, 0, "");
                            app.sftKeyChg = -1;
                            app.sftKeyNum = 0;
                            app.joy_wait = 2;
                            snd_req_sub(app, 14, 1);
                            app.continue_flg = 0;
                            app.con_mst_flg = 0;
                            app.worpFlg = 0;
                            app.efe_draw_flg = 0;
                            // Continue stops music, frees the title images and loads the quick
                            // save at once, then ends the call.
                            if (app.selNum == 6)
                            {
                                bgm_stop(app);
                                snd_stop(app, 0);
                                image_delete(app, 1);
                                image_delete(app, 2);
                                image_delete(app, 3);
                                game_load(app, 3);
                                app.not_flip_cnt = 2;
                                return;
                            }
                            if (app.selNum == 2)
                            {
                                app.sftKeyChg = 0;
                                app.selOpt = 0;
                                app.selOptSta = 0;
                                app.gamPha = KEY_DIR_5;
                                app.selMnu = 9;
                                app.title_jump = 1;
                                app.selGrp = app.selSys = 4;
                            }
                            else if (app.selNum == 3)
                            {
                                app.help_idx = app.help_sub_idx = 0;
                                app.help_idx_sta = 0;
                                app.sftKeyChg = 0;
                                app.selMnu = 9;
                                app.gamPha = 14;
                                app.title_jump = 1;
                                app.selGrp = app.selSys = 3;
                            }
                            else if (app.selNum == 1)
                            {
                                app.gamPha = KEY_DIR_8;
                                app.selMnu = 9;
                                app.title_jump = 1;
                                app.selGrp = app.selSys = 1;
                            }
                            else if (app.selNum == 9)
                            {
                                app.gamPha = 80;
                                app.title_jump = 1;
                                analytics_send_idx(app, KEY_DIR_6, 1);
                            }
                            else
                            {
                                // selNum 0, the new game, goes to difficulty selection with two
                                // options and the cursor on the first.
                                app.gamPha = 57;
                                app.sftKeyChg = 3;
                                icade_key_csr_init();
                                sel_ctrl_init(app, 1, 0, 2);
                            }
                        }
                        else if (key_res == 1)
                        {
                            snd_req_sub(app, KEY_DIR_1, 1);
                        }
                    }
                    // With no menu action, a settled title also accepts the contact key (mask
                    // 4194304) and, while the social box shows, its key (mask 8388608).
                    if (!key_done)
                    {
                        if (app.fade_cnt == 0)
                        {
                            if (app.gamPha == 7)
                            {
                                if ((app.joyTrg & 4194304L) != 0)
                                {
                                    snd_req_sub(app, 14, 1);
                                    app.gamPha = 106;
                                }
                                else if ((app.joyTrg & 8388608L) != 0 && app.sys_save[KEY_DIR_25] == 2)
                                {
                                    snd_req_sub(app, 14, 1);
                                    app.gamPha = 100;
                                    analytics_send_idx(app, KEY_DIR_10, 1);
                                }
                            }
                            snd_on_off_chk(app);
                        }
                        // Positive fade_cnt fades the title in at alpha 255 * fade_cnt / 5, from
                        // 255 down to 51. Negative fade_cnt fades out at 255 * (5 + fade_cnt) / 5,
                        // rising 0, 51 to 204, and on reaching 0 it is set to 9999 so the demo
                        // check sees a finished fade rather than a title at rest.
                        if (app.fade_cnt != 0)
                        {
                            if (app.fade_cnt > 0)
                            {
                                str_canvas_flush();
                                fillRectRGB(0, 0, 960, 640, 0x00000000 | ((((255 * app.fade_cnt) / 5) & 0xFF) << KEY_DIR_12), 0, 1);
                                i3d_flush(app);
                                app.fade_cnt--;
                            }
                            else
                            {
                                str_canvas_flush();
                                fillRectRGB(0, 0, 960, 640, 0x00000000 | ((((255 * (5 + app.fade_cnt)) / 5) & 0xFF) << KEY_DIR_12), 0, 1);
                                i3d_flush(app);
                                app.fade_cnt++;

                                if (app.fade_cnt == 0)
                                {
                                    app.fade_cnt = 9999;
                                }
                            }
                        }
                    }
                    if (app.menu_act_time != 0)
                    {
                        title_menu_back(app);
                        title_menu_back_end(app);
                    }
                    break;
                }

            // Difficulty choice: EASY is selNum 1, NORMAL 0. Key KEY_DIR_0 moves to EASY and
            // KEY_DIR_1 to NORMAL, a repeat or a touch confirms, and the soft key returns to the
            // title.
            case 57:
                {
                    bgm_req(app, 8);
                    app.selNum = icade_key_csr_get(app.selNum);
                    __setColor(app, 0xC0037);
                    draw_title(app);
                    draw_ptn_key(app, "EASY", 207, 395, KEY_DIR_0, 1, app.selNum);
                    draw_ptn_key(app, "NORMAL", 527, 395, KEY_DIR_1, 0, app.selNum);
                    fillRectRGB(0 - screen_ofx, 490 + screen_ofy, screen_width, 150, unchecked((int)0xCC000000), -1, 1);
                    __setColor(app, 0xFFF726);
                    if (japan)
                    {
                        drawStringCenter("難易度を選択してください。", 480, 495 + screen_ofy);
                        __setColor(app, 0xFFFFFF);
                        drawStringCenter("NORMAL: バランス良く楽しめるモードです。", 480, 525 + screen_ofy);
                        drawStringCenter("EASY: RPG初心者向けです。", 480, 555 + screen_ofy);
                        drawStringCenter("NORMALより敵が弱く、冒険中に体力が回復できる回復の陣が設けられています。", 480, 585 + screen_ofy);
                    }
                    else
                    {
                        drawStringCenter("Select a difficulty level.", 480, 485 + screen_ofy);
                        __setColor(app, 0xFFFFFF);
                        drawStringCenter("NORMAL: For balanced gameplay.", 480, 515 + screen_ofy);
                        drawStringCenter("EASY: For RPG beginners.", 480, 545 + screen_ofy);
                        drawStringCenter("Enemies are weaker than in NORMAL mode, and healing circles", 480, 575 + screen_ofy);
                        drawStringCenter("that can restore health are scattered throughout the map.  ", 480, 605 + screen_ofy);
                    }

                    if (((app.joyTrg & 12288L) != 0))
                    {
                        int key_res = 0;
                        if ((app.joyTrg & _KEY_DIR_0) != 0)
                        {
                            if (app.selNum != 1)
                            {
                                app.selNum = shared_data._selNum = 1;
                                key_res = 1;
                            }
                        }
                        else if ((app.joyTrg & _KEY_DIR_1) != 0)
                        {
                            if (app.selNum != 0)
                            {
                                app.selNum = shared_data._selNum = 0;
                                key_res = 1;
                            }
                        }
                        if (touch_mode != 0 && key_res == 1)
                        {
                            key_res = 0;
                        }
                        // Confirming starts a new game: game data is initialised, the choice goes
                        // to scr_flg[140] and sys_save[KEY_DIR_13], and phase 11 loads the map.
                        // scr_flg[140] later indexes the monster tables, so EASY (1) gives enemies
                        // 80 percent of their values.
                        if (key_res == 0)
                        {
                            snd_req_sub(app, 14, 1);
                            snd_stop(app, 0);
                            image_delete(app, 1);
                            app.sync_time = KEY_DIR_ALL;
                            image_delete(app, 2);
                            image_delete(app, 3);
                            __setColor(app, 0);
                            _fillRect(0, 0, 960, 640);
                            game_data_init(app);

                            app.scr_flg[140] = (sbyte)app.selNum;
                            app.sys_save[KEY_DIR_13] = app.scr_flg[140];
                            data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                            analytics_gameLV_change(app, app.selNum, 0);
                            app.map_name_idx = app.scr_hensu[260];
                            app.map_name_cancel = 0;
                            app.battle_flg = false;
                            app.jskl_set_flg = false;
                            app.sftKeyChg = 0;
                            app.gamPha = 11;
                            app.genCnt = 0;
                            app.genFlg = 0;
                            app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
                            app.startGameTime = currentTimeMillis();
                            app.suspendTime = 0;
                        }
                        else if (key_res == 1)
                        {
                            snd_req_sub(app, KEY_DIR_1, 1);
                        }
                    }
                    else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_3, 1);
                        app.gamPha = 6;
                        app.sftKeyChg = 0;
                    }
                    cock_waku_draw(app, 0);
                    break;
                }

            // Prologue entry: phase KEY_DIR_31 with proPha 1, running its first frame in this
            // call.
            case 42:
                app.gamPha = KEY_DIR_31;
                app.proPha = 1;
                goto case 43;
            // Prologue. draw_pos_bai_flg is 0 while drawing and restored at the end. genCnt
            // advances by 8 while the select key is held and by 1 otherwise, so holding it
            // fast-forwards the text.
            case 43:
                {
                    int bak_pos_bai_flg;

                    bak_pos_bai_flg = draw_pos_bai_flg;
                    draw_pos_bai_flg = 0;
                    snd_on_off_chk(app);
                    __setColor(app, 0x0C063A);
                    _fillRect(0, 0, 960, 640);
                    sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height,
                        0 + 1, 0 + 2);
                    if ((app.joy & _KEY_DIR_SELECT) != 0)
                    {
                        app.genCnt += 8;
                    }
                    else
                    {
                        app.genCnt++;
                    }
                    switch (app.proPha)
                    {
                        // Step 0 starts music and opening effect KEY_DIR_1; step 5 waits for the
                        // effect's end bit 128, then starts the text with pro_str_idx -9 so the
                        // first lines enter from the bottom.
                        case 0:
                            bgm_req(app, 8);
                            app.proPha = 5;
                            app.pro_fill_ht = KEY_DIR_28;
                            efe_set(app, KEY_DIR_1, 10, 0, 0, 0);
                            goto case 5;
                        case 5:
                            SprReqSubF(shared_data.all_img[1], -88, -64, -1, -1, -1, -1, 0, 0, (960f + 88 * 2) / Iget_image_width(1), 768f / Iget_image_height(1), 0, -1, 0, 100, 100);
                            disp_efe_ctrl(app);
                            if ((app.efe_draw_flg & 128) != 0)
                            {
                                app.genCnt = 0;
                                app.pro_str_idx = -10 + 1;
                                app.proPha = 6;
                            }
                            else
                            {
                                efe_draw(app);
                            }
                            break;
                        // Scrolling text inside a clip from y 115 to 544. Every KEY_DIR_14 counts
                        // of genCnt, pro_str_idx moves on one line, and nine lines are drawn at
                        // (USER_KEY_BUTTON_MAX + line * KEY_DIR_14 - genCnt % KEY_DIR_14) * 2,
                        // which moves them up smoothly between steps. Indices outside the table
                        // are skipped.
                        case 6:
                            {
                                int line;
                                int col_idx;
                                SprReqSubF(shared_data.all_img[1], -88, -64, -1, -1, -1, -1, 0, 0, (960f + 88 * 2) / Iget_image_width(1), 768f / Iget_image_height(1), 0, -1, 0, 100, 100);
                                setClipPush();
                                setClip(0, 115, 960, 429);
                                if (app.genCnt >= (app.pro_str_idx + 10) * KEY_DIR_14)
                                {
                                    app.pro_str_idx++;
                                }
                                if (japan)
                                {
                                    for (line = 0; line < 9; line++)
                                    {
                                        if (line + app.pro_str_idx < 0 || line + app.pro_str_idx >= prologue2_str.Length)
                                        {
                                            continue;
                                        }
                                        // Each prologue row holds a colour index as text in its
                                        // first field, parsed to pick from col_tbl, and the line
                                        // itself in its second.
                                        col_idx = int.Parse(prologue2_str[line + app.pro_str_idx][0]);
                                        __setColor(app, col_tbl[col_idx]);
                                        drawString_sub(app, prologue2_str[line + app.pro_str_idx][1], 480, (USER_KEY_BUTTON_MAX + line * KEY_DIR_14 - app.genCnt % KEY_DIR_14) * 2, 1);
                                    }
                                    setClipPop();
                                    // The text ends once genCnt passes (rows + 8) * KEY_DIR_14 +
                                    // KEY_DIR_18, giving the last rows time to scroll away;
                                    // closing effect 14 then starts.
                                    if (app.genCnt > (prologue2_str.Length + 8) * KEY_DIR_14 + KEY_DIR_18)
                                    {
                                        app.proPha = 7;
                                        efe_set(app, 14, 10, 0, 0, 0);
                                    }
                                }
                                else
                                {
                                    for (line = 0; line < 9; line++)
                                    {
                                        if (line + app.pro_str_idx < 0 || line + app.pro_str_idx >= e_prologue2_str.Length)
                                        {
                                            continue;
                                        }
                                        col_idx = int.Parse(e_prologue2_str[line + app.pro_str_idx][0]);
                                        __setColor(app, col_tbl[col_idx]);
                                        drawString_sub(app, e_prologue2_str[line + app.pro_str_idx][1], 480, (USER_KEY_BUTTON_MAX + line * KEY_DIR_14 - app.genCnt % KEY_DIR_14) * 2, 1);
                                    }
                                    setClipPop();
                                    if (app.genCnt > (e_prologue2_str.Length + 8) * KEY_DIR_14 + KEY_DIR_18)
                                    {
                                        app.proPha = 7;
                                        efe_set(app, 14, 10, 0, 0, 0);
                                    }
                                }
                                break;
                            }
                        // When the closing effect ends: scr_hensu[90] of 0 goes to phase
                        // KEY_DIR_SC_UP, else scr_flg[141] of 0 to the title, else phase 11 with
                        // scr_flg[60] set.
                        case 7:
                            SprReqSubF(shared_data.all_img[1], -88, -64, -1, -1, -1, -1, 0, 0, (960f + 88 * 2) / Iget_image_width(1), 768f / Iget_image_height(1), 0, -1, 0, 100, 100);
                            disp_efe_ctrl(app);
                            if ((app.efe_draw_flg & 128) != 0)
                            {
                                __setColor(app, 0);
                                _fillRect(0, 0, 960, 640);
                                image_delete(app, 1);
                                if (app.scr_hensu[90] == 0)
                                {
                                    app.gamPha = KEY_DIR_SC_UP;
                                }
                                else if (app.scr_flg[141] == 0)
                                {
                                    app.gamPha = 5;
                                }
                                else
                                {
                                    app.gamPha = 11;
                                    app.scr_flg[60] = 1;
                                }
                                app.efe_draw_flg = 0;
                                snd_stop(app, 0);
                                app.sftKeyChg = 0;
                            }
                            else
                            {
                                efe_draw(app);
                            }
                            break;
                        case 8:
                            __setColor(app, 0);
                            _fillRect(0, 0, 960, 640);
                            image_delete(app, 1);
                            app.gamPha = 11;
                            app.efe_draw_flg = 0;
                            snd_stop(app, 0);
                            app.sftKeyChg = 0;
                            break;
                    }
                    draw_pos_bai_flg = bak_pos_bai_flg;
                    break;
                }

            // Clear-data notice: the select key opens the save screen in clear-save mode, builds
            // the clear data and records sys_save[KEY_DIR_7] before saving.
            case 44:
                {
                    __setColor(app, 0);
                    _fillRect(0, 0, 960, 640);
                    msg_window_draw(app, 0 - screen_ofx, 451 + screen_ofy, 0);
                    setFont(0, KEY_DIR_22);
                    __setColor(app, 0xFFFFFF);
                    if (japan)
                    {
                        drawStringCenter("クリアデータをセーブすると「◆」マークがつきます。", 480, 451 + screen_ofy - KEY_DIR_SHARP + 60);
                        drawStringCenter("このセーブデータをロードして、マイグレック戦に挑むと", 480, 451 + screen_ofy - KEY_DIR_SHARP + 60 + KEY_DIR_SHARP);
                        drawStringCenter("新たなお話の展開があるかもしれません。", 480, 451 + screen_ofy - KEY_DIR_SHARP + 60 + 96);
                    }
                    else
                    {
                        drawStringCenter("When you save completed data, a [◆] mark will be shown.", 480, 451 + screen_ofy - KEY_DIR_SHARP + 60);
                        drawStringCenter("Load this save data and fight MacGregor.", 480, 451 + screen_ofy - KEY_DIR_SHARP + 60 + KEY_DIR_SHARP);
                        drawStringCenter("The story may develop with a twist.", 480, 451 + screen_ofy - KEY_DIR_SHARP + 60 + 96);
                    }
                    setFont(0, KEY_DIR_10);
                    draw_ptn(app, 196, 916 + screen_ofx + disp_size_ofs, 451 + screen_ofy - KEY_DIR_9 + 160 - 2 - KEY_DIR_0 + (app.sysTim / 4) % 5);
                    sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height,
                        0 + 1, 0 + 2);
                    if (((app.joyTrg & _KEY_DIR_SELECT) != 0))
                    {
                        snd_req_sub(app, 14, 1);
                        app.gamPha = KEY_DIR_12;
                        app.clr_save_flg = 1;
                        app.title_jump = 1;
                        clear_save_make(app);
                        app.sys_save[KEY_DIR_7] = 1;
                        data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                        app.sftKeyChg = 9;
                    }
                    break;
                }

            // Load menu from the title: the control step runs first and may change the phase, so
            // the menu is drawn only while gamPha still equals KEY_DIR_9, and only while animating
            // or not yet ended.
            case 20:
                menu_load_init(app);
                goto case 21;
            case 21:
                draw_title(app);
                menu_load_ctrl(app);
                if (app.gamPha == KEY_DIR_9)
                {
                    title_menu_back(app);
                    if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
                    {
                        menu_load_draw(app);
                    }
                    title_menu_back_end(app);
                    if (app.title_jump != 0)
                    {
                        cock_waku_draw(app, 0);
                    }
                }
                break;

            case 24:
                menu_save_init(app);
                goto case 25;
            // Save menu with the same control-then-draw order; the frame is drawn when opened from
            // the title, for a clear save or with taiken_save_flg.
            case 25:
                {
                    __setColor(app, 0);
                    _fillRect(0, 0, 960, 640);
                    menu_save_ctrl(app);
                    if (app.gamPha == KEY_DIR_13)
                    {
                        title_menu_back(app);
                        if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
                        {
                            menu_save_draw(app);
                        }
                        title_menu_back_end(app);
                        if (app.title_jump != 0 || app.clr_save_flg != 0 || app.taiken_save_flg != 0)
                        {
                            cock_waku_draw(app, 0);
                        }
                    }
                    break;
                }

            // Map load preparation: frees battle and map resources, starts loading sequence 2 with
            // its animation, and requests a resource unload and coroutine 1. GC.Collect runs
            // before and after WaitForPendingFinalizers so objects released by finalizers are
            // collected as well.
            case 11:
                ctl_img_free(app);
                btl_chr_img_init(app);
                btl_voi_all_release();
                map_chr_img_free(app);
                image_delete(app, KEY_DIR_ANA_ALL);
                image_delete(app, KEY_DIR_ANA_ALL2);
                image_delete(app, 11);
                image_delete(app, KEY_DIR_MOVE);
                // A continue without scr_flg[60] cancels walking and sets efe_wait_pha 2.
                if (app.continue_flg != 0 && app.scr_flg[60] == 0)
                {
                    app.worpWalk = 0;
                    app.efe_wait_pha = 2;
                }
                app.get_res_mode = 2;
                app.get_res_mode_idx = 0;
                app.draw_gage_len = 0;
                app.gamPha = KEY_DIR_0;
                app.sftKeyChg = 0;
                app.bk_sftKeyChg = app.bk_sftKeyChg2 = -1;
                app.niku_reset_cancel_flg = 0;
                shared_data.key_spr_not_draw = 0;
                app.sub_cock_draw_cancel_flg = 0;
                app.game_load_flg = 0;
                layer_zoom[1] = 1.0f;
                GSYS.res_unload_req_flg = 1;
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
                key_buf_clear();
                if (app.scr_flg[101] == 2)
                {
                    __setColor(app, 0xFFFFFF);
                }
                else
                {
                    __setColor(app, 0);
                }
                _fillRect(0, 0, 960, 640);
                coroutine_make_flg = 1;
                break;

            // Waits for the coroutine: once coroutine_pha is 0 the route is reset and phase
            // KEY_DIR_1 begins. The loading patterns are drawn in the meantime.
            case 12:
                layer_zoom[1] = 1.0f;
                if (coroutine_pha == 0)
                {
                    GSYS.route_ctrl_init(1);
                    zoom_ty = zoom_tx = -1;
                    app.gamPha = KEY_DIR_1;
                    app.scr_flg[KEY_DIR_16] = KEY_DIR_4;
                }
                if (app.scr_flg[101] == 2)
                {
                    __setColor(app, 0xFFFFFF);
                }
                else
                {
                    __setColor(app, 0);
                }
                _fillRect(0, 0, 960, 640);
                draw_ptn_sub2(app, 98, (960) - 338, 640 - 80 + screen_ofy, 100, 100, 0, icade_col_par_get(), 100, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 99, (960) - 396, 640 - 80 + screen_ofy, 100, 100, 0, 100, 100, 0, 0,
                      0, 0, (app.sysTim % 8 * KEY_DIR_SC_DN), 0);
                shared_data.sys_window_flg = KEY_DIR_4;
                break;

            // Battle transition cleanup: resets routing and frees map and menu images. A layer
            // zoom other than 1 is saved in bk_layer_zoom and put back by phase 71.
            case 32:
                {
                    int i;
                    GSYS.route_ctrl_init(1);
                    zoom_ty = zoom_tx = -1;
                    ply_next_pos_init(app);
                    shared_data.sys_window_flg |= KEY_DIR_20;
                    shared_data.key_spr_not_draw = 1;
                    app.kp_big_emy_flg = false;
                    btl_retry_data_init(app);
                    ctl_img_free(app);
                    map_chr_img_free(app);
                    menu_bup_img_delete(app);
                    keep_read_tex_name_reset();
                    image_delete(app, 11);
                    image_delete(app, KEY_DIR_MOVE);
                    image_delete(app, KEY_DIR_27);
                    menu_bup_sub_img_del(app);
                    app_image_delate(app);
                    app.map_op_del_flg = true;
                    GSYS.res_unload_req_flg = 1;
                    if (layer_zoom[1] != 1.0f)
                    {
                        app.bk_layer_zoom = layer_zoom[1];
                        layer_zoom[1] = 1.0f;
                    }
                    draw_ptn_sub2(app, 98, (960) - 338, 640 - 80 + screen_ofy, 100, 100, 0, icade_col_par_get(), 100, 0, 0, 0, 0, 0, 0);
                    draw_ptn_sub2(app, 99, (960) - 396, 640 - 80 + screen_ofy, 100, 100, 0, 100, 100, 0, 0,
                          0, 0, (app.sysTim % 8 * KEY_DIR_SC_DN), 0);
                    app.gamPha = KEY_DIR_MOVE;
                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();
                    System.GC.Collect();
                    // Party models are matched to sys_save[KEY_DIR_31]: extra objects are deleted
                    // with their shadows, missing ones read and given materials. With
                    // def_chr_obj_num 3 and a target of 5, models 3 and 4 are read.
                    if (app.def_chr_obj_num > app.sys_save[KEY_DIR_31])
                    {
                        i = app.sys_save[KEY_DIR_31];
                        for (; i < app.def_chr_obj_num; i++)
                        {
                            deleteGameObjectRec(0 + i);
                            if (app.shadow_use_flg == false)
                            {
                                deleteGameObjectRec(KEY_DIR_24 + i);
                            }
                        }
                    }
                    else if (app.def_chr_obj_num < app.sys_save[KEY_DIR_31])
                    {
                        i = app.def_chr_obj_num;
                        for (; i < app.sys_save[KEY_DIR_31]; i++)
                        {
                            GSYS.fbx_data_read(0 + i, "cha/cha0" + i);
                            btl_chr_material_set(0 + i);
                            if (app.shadow_use_flg == false)
                            {
                                GSYS.fbx_data_read(KEY_DIR_24 + i, "cha/S");
                                GSYS.obj_parent_set(0 + i, KEY_DIR_24 + i, "shadow");
                            }
                        }
                    }
                    app.def_chr_obj_num = app.sys_save[KEY_DIR_31];
                    break;
                }

            // Battle preparation: scr_hensu[261] of 0 becomes 2, which phase 71 turns back into 0
            // with an effect. Battle images, voices and menu images are freed unless this is a
            // retry.
            case 49:
                {
                    int i;
                    int j;
                    if (app.scr_hensu[261] == 0)
                    {
                        app.scr_hensu[261] = 2;
                    }
                    app.scr_flg[59] = 0;
                    app.snow_btl_map_flg = false;
                    app.btl_pause_flg = 0;
                    app.gamPha = KEY_DIR_21;
                    app.sftKeyChg = 0;
                    app.ply_stat_draw_flg = 1;
                    if (app.btl_retry_flg == 0)
                    {
                        btl_chr_img_init(app);
                        btl_voi_all_release();
                        menu_bup_img_delete(app);
                    }
                    draw_ptn_sub2(app, 98, (960) - 338, 640 - 80 + screen_ofy, 100, 100, 0, icade_col_par_get(), 100, 0, 0, 0, 0, 0, 0);
                    draw_ptn_sub2(app, 99, (960) - 396, 640 - 80 + screen_ofy, 100, 100, 0, 100, 100, 0, 0,
                          0, 0, (app.sysTim % 8 * KEY_DIR_SC_DN), 0);
                    // Each party model below sys_save[KEY_DIR_31] has every listed animation
                    // stopped, its rotation replaced, a 3D delete request and renderer-based
                    // culling.
                    for (i = 0; i < 6; i++)
                    {
                        if (i < app.sys_save[KEY_DIR_31])
                        {
                            for (j = 0; j < anime_name_tbl.Length; j++)
                            {
                                GSYS.cobj_data_obj[0 + i].animation.Stop(anime_name_tbl[j]);
                            }
                            GSYS.cobj_data_obj[0 + i].transform.rotation = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
                            Vector3 v = GSYS.cobj_data_obj[0 + i].transform.position;
                            v.Set(0.0f, 0.0f, 0.0f);
                            g3d_del_req(GSYS.cobj_data_obj[0 + i]);
                            GSYS.cobj_data_obj[0 + i].animation.cullingType = AnimationCullingType.BasedOnRenderers;
                        }
                    }
                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();
                    System.GC.Collect();
                    break;
                }

            // Chooses the battle field. A pending scr_btl_field is used once and reset to -1. On
            // base map 0 the tile under the player decides; tile coordinates are pixel positions
            // divided by 60, so x 250 is tile 4.
            case 33:
                {
                    int btl_field;
                    int map_x;
                    int map_y;
                    int map_chip;
                    app.sftKeyChg2 = 0;
                    if (app.btl_retry_flg != 0)
                    {
                        app.sftKeyChg2 = 0;
                    }
                    btl_field = 1;
                    if (app.scr_btl_field < 0)
                    {
                        if (app.scr_hensu[299] == 0)
                        {
                            map_x = app.gchr_x[app.plyIdx] / 60;
                            map_y = app.gchr_y[app.plyIdx] / 60;
                            map_chip = app.map_data_put[map_x][map_y] & 0xFFFF;
                            // scr_flg[KEY_DIR_25] of 1 forces field 7. Otherwise the low 16 bits
                            // of the tile decide: up to KEY_DIR_8 gives 2, 77 to 84 gives 1,
                            // KEY_DIR_MAX to 69 gives 6, anything else 1.
                            if (app.scr_flg[KEY_DIR_25] == 1)
                            {
                                btl_field = 7;
                            }
                            else if (map_chip <= KEY_DIR_8)
                            {
                                btl_field = 2;
                            }
                            else if (map_chip >= 77 && map_chip <= 84)
                            {
                                btl_field = 1;
                            }
                            else if (map_chip >= KEY_DIR_MAX && map_chip <= 69)
                            {
                                btl_field = 6;
                            }
                            else
                            {
                                btl_field = 1;
                            }
                        }
                        else
                        {
                            btl_field = btl_map_num_set(app, app.scr_hensu[299] - 1);
                        }
                    }
                    else
                    {
                        btl_field = 0 + app.scr_btl_field;
                        app.scr_btl_field = -1;
                    }
                    // keep_btl_field also indexes the ambient light table in phase 34. Field
                    // images load only on a fresh battle; a retry keeps the loaded ones.
                    app.keep_btl_field = (short)btl_field;
                    if (app.btl_retry_flg == 0)
                    {
                        btl_chr_img_init(app);
                        btl_voi_all_release();
                        btl_map_png_set(app, btl_field);
                    }
                    app.gamPha = KEY_DIR_ANA_ALL3;
                    draw_ptn_sub2(app, 98, (960) - 338, 640 - 80 + screen_ofy, 100, 100, 0, icade_col_par_get(), 100, 0, 0, 0, 0, 0, 0);
                    draw_ptn_sub2(app, 99, (960) - 396, 640 - 80 + screen_ofy, 100, 100, 0, 100, 100, 0, 0,
                          0, 0, (app.sysTim % 8 * KEY_DIR_SC_DN), 0);
                    break;
                }

            // Battle setup: clears effect requests and menu state, counts the party and runs
            // btl_init. Escape is allowed when scr_hensu[276] is 0 or scr_hensu[277] is neither 0
            // nor 2.
            case 52:
                {
                    int i;
                    int j;
                    bgm_stop(app);
                    req_efe_idx = 0;
                    req_efe_speed = 1.0f;
                    req_efe_delay = 0.0f;
                    req_efe_size = 1.0f;
                    app.now_def_cam_type = 0;
                    app.mnuFlg = 0;
                    app.selMnu = 0;
                    app.selBtl = 0;
                    app.map_rewrite_flg = 1;
                    app.gamPha = KEY_DIR_22;
                    app.btl_pha = 0;
                    app.joy_wait = 2;
                    app.btl_mst_max = 0;
                    app.efe_draw_flg = 0;
                    app.worpWalk = 0;
                    app.player_max = (sbyte)player_num_get(app);
                    app.btl_jinkei_type = -1;
                    btl_init(app);
                    app.btl_esc_flg = false;
                    if (app.scr_hensu[276] == 0 || (app.scr_hensu[277] != 0 && app.scr_hensu[277] != 2))
                    {
                        app.btl_esc_flg = true;
                    }
                    // Each member takes six position values from btl_chr_pos_dat_sub row
                    // player_max - 1, chosen by party size.
                    for (i = 0; i < app.player_max; i++)
                    {
                        for (j = 0; j < 6; j++)
                        {
                            app.btl_chr_pos_dat[i, j] = btl_chr_pos_dat_sub[app.player_max - 1][i][j];
                        }
                    }
                    app.gamPha = 75;
                    app.ply_fbx_load_idx = 0;
                    draw_ptn_sub2(app, 98, (960) - 338, 640 - 80 + screen_ofy, 100, 100, 0, icade_col_par_get(), 100, 0, 0, 0, 0, 0, 0);
                    draw_ptn_sub2(app, 99, (960) - 396, 640 - 80 + screen_ofy, 100, 100, 0, 100, 100, 0, 0,
                          0, 0, (app.sysTim % 8 * KEY_DIR_SC_DN), 0);
                    break;
                }

            // Waits six calls with the loading animation before building the battle in phase 76.
            case 75:
                char_font_set(app, KEY_DIR_4);
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                draw_ptn_sub2(app, 98, (960) - 338, 640 - 80 + screen_ofy, 100, 100, 0, icade_col_par_get(), 100, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 99, (960) - 396, 640 - 80 + screen_ofy, 100, 100, 0, 100, 100, 0, 0,
                      0, 0, (app.sysTim % 8 * KEY_DIR_SC_DN), 0);
                app.ply_fbx_load_idx++;
                if (app.ply_fbx_load_idx >= 6)
                {
                    app.gamPha = 76;
                    app.ply_fbx_load_idx = 0;
                }
                break;

            // Builds the battle. Party first: each member's attack, magic, defence and speed are
            // sums of several scr_hensu blocks indexed by character number, plus weapon and armour
            // bonuses.
            case 76:
                {
                    int plyIdx;
                    int chr_no;
                    int atk_total;
                    int atk_base;
                    int def_total;
                    int def_base;
                    int mag_total;
                    int mag_base;
                    int spd;
                    int hp_max;
                    int hp_now;
                    int sp_max;
                    int sp_now;
                    int enemy_group;
                    int placed_num;
                    int emy_num;
                    int grp_idx;
                    int emy_idx;
                    int pos_idx;
                    int roll_line;
                    bool size_roll_done = false;

                    nor_3d_init(app, 0);
                    narabi_chk(app);
                    app.battle_flg = false;
                    for (plyIdx = 0; plyIdx < 5; plyIdx++)
                    {
                        if (plyIdx == app.player_max)
                        {
                            break;
                        }
                        chr_no = app.scr_hensu[269 + plyIdx];
                        atk_total = atk_base = app.scr_hensu[474 + chr_no] + app.scr_hensu[562 + chr_no] + app.scr_hensu[928 + chr_no] + app.scr_hensu[968 + chr_no];
                        mag_total = mag_base = app.scr_hensu[498 + chr_no] + app.scr_hensu[586 + chr_no] + app.scr_hensu[952 + chr_no];
                        def_total = def_base = app.scr_hensu[490 + chr_no] + app.scr_hensu[570 + chr_no] + app.scr_hensu[936 + chr_no] + app.scr_hensu[976 + chr_no];
                        spd = app.scr_hensu[506 + chr_no] + app.scr_hensu[578 + chr_no] + app.scr_hensu[944 + chr_no];
                        // Weapon ids from KEY_DIR_ANA_ALL up index wep_str_tbl from 0, and armour
                        // ids from 150 index amr_def_tbl, so armour 153 adds amr_def_tbl[3].
                        // Attack, defence and magic are capped at 9999; speed is not.
                        if (app.scr_hensu[514 + chr_no] >= KEY_DIR_ANA_ALL)
                        {
                            atk_total += wep_str_tbl[app.scr_hensu[514 + chr_no] - KEY_DIR_ANA_ALL];
                        }
                        if (app.scr_hensu[522 + chr_no] >= 150)
                        {
                            def_total += amr_def_tbl[app.scr_hensu[522 + chr_no] - 150];
                        }
                        if (def_total > 9999)
                        {
                            def_total = 9999;
                        }
                        if (atk_total > 9999)
                        {
                            atk_total = 9999;
                        }
                        if (mag_total > 9999)
                        {
                            mag_total = 9999;
                        }
                        // HP and SP maxima are three-part sums; current values come from
                        // scr_hensu[394 + n] and [410 + n].
                        hp_max = app.scr_hensu[402 + chr_no] + app.scr_hensu[546 + chr_no] + app.scr_hensu[722 + chr_no];
                        hp_now = app.scr_hensu[394 + chr_no];
                        sp_max = app.scr_hensu[418 + chr_no] + app.scr_hensu[554 + chr_no] + app.scr_hensu[730 + chr_no];
                        sp_now = app.scr_hensu[410 + chr_no];
                        btl_chr_make(app, 0, hp_max, hp_now, sp_max, sp_now, atk_total, atk_base, def_total, def_base, mag_total, mag_base, spd, -(1 + chr_no), btl_ptn_start[chr_no], app.scr_hensu[864 + chr_no], 1, plyIdx, app.scr_hensu[738 + chr_no], 0);
                        jskill_chk(app, plyIdx);
                        // Accessory 221 raises all parameters by KEY_DIR_ANA_ALL, or 220 by
                        // KEY_DIR_13 when 221 is absent; 226 sets character flag 0x2000000. Party
                        // models use 0.7 scale, copied into the kept scale.
                        if (ace_soubi_chk(app, plyIdx, 221) != 0)
                        {
                            para_all_up_set(app, plyIdx, KEY_DIR_ANA_ALL, 0);
                        }
                        else if (ace_soubi_chk(app, plyIdx, 220) != 0)
                        {
                            para_all_up_set(app, plyIdx, KEY_DIR_13, 0);
                        }
                        if (ace_soubi_chk(app, plyIdx, 226) != 0)
                        {
                            app.btl_chr_flg[plyIdx] |= 0x2000000;
                        }
                        app.btl_chr_scale_kp[plyIdx, 0] = app.btl_chr_scale[plyIdx, 0] = 0.7f;
                        app.btl_chr_scale_kp[plyIdx, 1] = app.btl_chr_scale[plyIdx, 1] = 0.7f;
                        app.btl_chr_scale_kp[plyIdx, 2] = app.btl_chr_scale[plyIdx, 2] = 0.7f;
                    }
                    btl_brain_set(app);
                    app.battle_flg = true;
                    // Enemies: scr_hensu[317] is the enemy group. A fresh battle picks its
                    // monsters with now_monster_set; a retry keeps the previous ones.
                    enemy_group = app.scr_hensu[317];
                    if (app.btl_retry_flg == 0)
                    {
                        now_monster_set(app, enemy_group);
                    }
                    monster_set(app, enemy_group);
                    btl_mon_name_get(app, enemy_group);
                    area_data_del(app, -1);
                    placed_num = 0;
                    emy_num = 0;
                    app.wlong_emy_num = 0;
                    // emy_num counts groups in use and wlong_emy_num those whose monster type,
                    // field 1, is 4.
                    for (grp_idx = 0; grp_idx < 6; grp_idx++)
                    {
                        if (app.now_monster_group_tbl[grp_idx] != -1)
                        {
                            if (app.monster_dat_tbl[emy_num][1] == 4)
                            {
                                app.wlong_emy_num++;
                            }
                            emy_num++;
                        }
                    }
                    app.middle_emy_flg = false;
                    for (grp_idx = 0; grp_idx < 6; grp_idx++)
                    {
                        // Placement. Groups below 80 on a fresh battle go to areas 4 to 9: types 4
                        // and 2 need 4 or 6 with the area three above also free, type 1 a free 4
                        // or 6, the first other enemy 4 or 6, later ones any area but 5 and 8,
                        // where (pos - 4) % 3 is 1. Retries reuse mon_set_area_tbl; groups 80 and
                        // above use 4 + group index.
                        if (app.now_monster_group_tbl[grp_idx] >= 0)
                        {
                            emy_idx = placed_num;
                            if (app.scr_hensu[317] < 80)
                            {
                                if (app.btl_retry_flg == 0)
                                {
                                    // When area_free_chk reports no room the group is skipped and
                                    // placed_num does not advance.
                                    if (area_free_chk(app, app.monster_dat_tbl[emy_idx][1], emy_num) == 0)
                                    {
                                        continue;
                                    }
                                    if (app.monster_dat_tbl[emy_idx][1] == 4 || app.monster_dat_tbl[emy_idx][1] == 2)
                                    {
                                        do
                                        {
                                            pos_idx = 4 + srnd(app) % 2 * 2;
                                        } while (area_chr_chk(app, pos_idx, 1) != 0 || area_chr_chk(app, pos_idx + 3, 1) != 0);
                                    }
                                    else if (app.monster_dat_tbl[emy_idx][1] == 1)
                                    {
                                        do
                                        {
                                            pos_idx = 4 + srnd(app) % 2 * 2;
                                        } while (area_chr_chk(app, pos_idx, 1) != 0);
                                    }
                                    else if (placed_num == 0)
                                    {
                                        pos_idx = 4 + srnd(app) % 2 * 2;
                                    }
                                    else
                                    {
                                        do
                                        {
                                            pos_idx = 4 + srnd(app) % 6;
                                        } while (((pos_idx - 4) % 3) == 1 || area_chr_chk(app, pos_idx, 1) != 0);
                                    }
                                }
                                else if (app.mon_set_area_tbl[grp_idx] >= 0)
                                {
                                    pos_idx = app.mon_set_area_tbl[grp_idx];
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                pos_idx = 4 + grp_idx;
                            }
                            // An enemy in an area below 7 that is type 1 or more, or has flag
                            // 4096, marks the battle as having a middle-sized enemy.
                            if (pos_idx < 7)
                            {
                                if (app.monster_dat_tbl[emy_idx][1] >= 1 || ((app.monster_dat_tbl[emy_idx][KEY_DIR_5] & 4096) != 0))
                                {
                                    app.middle_emy_flg = true;
                                }
                            }
                            app.big_emy_flg = app.big_emy_flg2 = false;
                            app.mon_set_area_tbl[grp_idx] = (short)pos_idx;
                            // Base scale is field 2 * 0.8 / 100 on each axis: a value of 125 gives
                            // 1.0.
                            app.btl_chr_scale[emy_idx + app.btl_ply_max, 0] = app.monster_dat_tbl[emy_idx][2] * 0.8f / 100.0f;
                            app.btl_chr_scale[emy_idx + app.btl_ply_max, 1] = app.monster_dat_tbl[emy_idx][2] * 0.8f / 100.0f;
                            app.btl_chr_scale[emy_idx + app.btl_ply_max, 2] = app.monster_dat_tbl[emy_idx][2] * 0.8f / 100.0f;
                            area_emy_idx_set(app, pos_idx, emy_idx + app.btl_ply_max, app.monster_dat_tbl[emy_idx][1]);
                            if (app.btl_retry_flg == 0)
                            {
                                app.kp_small_emy_flg[emy_idx] = false;
                            }
                            // Size roll: first group only, escapable battle, five or more party
                            // members, at most once per build. Monsters with flag
                            // SYS_KEY_BUTTON_ON are excluded. roll_line 0 means srnd % KEY_DIR_3
                            // must be 0. A retry repeats the earlier giant or small result instead
                            // of rolling.
                            if (size_roll_done == false && app.btl_esc_flg == true && grp_idx == 0 && player_num_get(app) >= 5)
                            {
                                roll_line = 0;
                                if ((app.monster_dat_tbl[emy_idx][KEY_DIR_5] & SYS_KEY_BUTTON_ON) != 0)
                                {
                                    roll_line = -1;
                                }
                                if (roll_line != -1)
                                {
                                    if (((srnd(app) % KEY_DIR_3) <= roll_line && app.btl_retry_flg == 0) || (app.btl_retry_flg != 0 && (app.kp_big_emy_flg || app.kp_small_emy_flg[emy_idx])))
                                    {
                                        size_roll_done = true;
                                        // 70 percent giant unless this monster was small before; a
                                        // giant is forced when kp_big_emy_flg is set.
                                        if (((srnd(app) % 100) < 70 && app.kp_small_emy_flg[emy_idx] == false) || app.kp_big_emy_flg == true)
                                        {
                                            // Giant enemy
                                            app.btl_chr_flg2[emy_idx + app.btl_ply_max] |= 0x00400000;
                                            // Giant scale by type: 1 doubles, 4 doubles with 2.5
                                            // height, 2 multiplies by 1.43, others triple. Groups
                                            // 1 to 5 are removed and emy_num becomes 1, so it
                                            // fights alone.
                                            if (app.monster_dat_tbl[emy_idx][1] == 1)
                                            {
                                                app.btl_chr_scale[emy_idx + app.btl_ply_max, 0] *= 2.0f;
                                                app.btl_chr_scale[emy_idx + app.btl_ply_max, 1] *= 2.0f;
                                                app.btl_chr_scale[emy_idx + app.btl_ply_max, 2] *= 2.0f;
                                            }
                                            else if (app.monster_dat_tbl[emy_idx][1] == 4)
                                            {
                                                app.btl_chr_scale[emy_idx + app.btl_ply_max, 0] *= 2.0f;
                                                app.btl_chr_scale[emy_idx + app.btl_ply_max, 1] *= 2.5f;
                                                app.btl_chr_scale[emy_idx + app.btl_ply_max, 2] *= 2.0f;
                                            }
                                            else if (app.monster_dat_tbl[emy_idx][1] == 2)
                                            {
                                                app.btl_chr_scale[emy_idx + app.btl_ply_max, 0] *= 1.43f;
                                                app.btl_chr_scale[emy_idx + app.btl_ply_max, 1] *= 1.43f;
                                                app.btl_chr_scale[emy_idx + app.btl_ply_max, 2] *= 1.43f;
                                            }
                                            else
                                            {
                                                app.btl_chr_scale[emy_idx + app.btl_ply_max, 0] *= 3.0f;
                                                app.btl_chr_scale[emy_idx + app.btl_ply_max, 1] *= 3.0f;
                                                app.btl_chr_scale[emy_idx + app.btl_ply_max, 2] *= 3.0f;
                                            }
                                            for (int clr_idx = 1; clr_idx < 6; clr_idx++)
                                            {
                                                app.now_monster_group_tbl[clr_idx] = -1;
                                            }
                                            emy_num = 1;
                                            app.big_emy_flg = true;
                                            app.middle_emy_flg = false;
                                        }
                                        else
                                        {
                                            // Small enemy
                                            app.btl_chr_flg2[emy_idx + app.btl_ply_max] |= 0x01000000;
                                            // Small: tinted blue (0.4, 0.4, 1.0), half scale, and
                                            // remembered in kp_small_emy_flg for retries.
                                            app.btl_chr_col[emy_idx + app.btl_ply_max, 0] = 0.4f;
                                            app.btl_chr_col[emy_idx + app.btl_ply_max, 1] = 0.4f;
                                            app.btl_chr_col[emy_idx + app.btl_ply_max, 2] = 1.0f;
                                            app.btl_chr_scale[emy_idx + app.btl_ply_max, 0] *= 0.5f;
                                            app.btl_chr_scale[emy_idx + app.btl_ply_max, 1] *= 0.5f;
                                            app.btl_chr_scale[emy_idx + app.btl_ply_max, 2] *= 0.5f;
                                            app.kp_small_emy_flg[emy_idx] = true;
                                        }
                                    }
                                }
                            }
                            // The final scale is stored in btl_chr_scale_kp alongside the working
                            // scale.
                            app.btl_chr_scale_kp[emy_idx + app.btl_ply_max, 0] = app.btl_chr_scale[emy_idx + app.btl_ply_max, 0];
                            app.btl_chr_scale_kp[emy_idx + app.btl_ply_max, 1] = app.btl_chr_scale[emy_idx + app.btl_ply_max, 1];
                            app.btl_chr_scale_kp[emy_idx + app.btl_ply_max, 2] = app.btl_chr_scale[emy_idx + app.btl_ply_max, 2];
                            placed_num++;
                        }
                    }
                    app.takara_num = app.fast_emy_num = 0;
                    // Stats for each placed group. emy_idx = btl_chr_max - btl_ply_max is the next
                    // enemy slot, because the code treats btl_chr_max - 1 as the character
                    // btl_chr_make just added.
                    for (grp_idx = 0; grp_idx < 6; grp_idx++)
                    {
                        if (app.now_monster_group_tbl[grp_idx] >= 0 && app.mon_set_area_tbl[grp_idx] >= 0)
                        {
                            int hp_base;
                            int sp_base;
                            int agl_base;
                            int emy_ptn_type;
                            int hp_par;
                            int sp_par;
                            int atk_par;
                            int def_par;
                            int agl_par;
                            int skill_idx;
                            int thk_idx;
                            int thk_rate;
                            emy_idx = app.btl_chr_max - app.btl_ply_max;
                            hp_base = app.monster_dat_tbl[emy_idx][3];
                            sp_base = app.monster_dat_tbl[emy_idx][4];
                            agl_base = app.monster_dat_tbl[emy_idx][9];
                            pos_idx = app.mon_set_area_tbl[grp_idx];
                            // A lone enemy moves to a centred area: 10 by default, KEY_DIR_5 for
                            // types 6 and 4, KEY_DIR_12 for type 2, which also counts as big
                            // unless it is small.
                            if (emy_num <= 1)
                            {
                                pos_idx = 10;
                                if (app.monster_dat_tbl[emy_idx][1] == 6 || app.monster_dat_tbl[emy_idx][1] == 4)
                                {
                                    pos_idx = KEY_DIR_5;
                                }
                                else if (app.monster_dat_tbl[emy_idx][1] == 2)
                                {
                                    pos_idx = KEY_DIR_12;
                                    if ((app.btl_chr_flg2[emy_idx + app.btl_ply_max] & 0x1000000) == 0)
                                    {
                                        app.big_emy_flg = app.big_emy_flg2 = true;
                                        app.middle_emy_flg = false;
                                    }
                                }
                            }
                            // Groups with id below KEY_DIR_18 multiply HP and SP by 100, and flag
                            // bit 1 multiplies them by another 10.
                            if (app.now_monster_group_tbl[grp_idx] < KEY_DIR_18)
                            {
                                hp_base *= 100;
                                sp_base *= 100;
                            }
                            if ((app.monster_dat_tbl[emy_idx][KEY_DIR_5] & 1) != 0)
                            {
                                hp_base *= 10;
                                sp_base *= 10;
                            }
                            int base_par = 100;
                            atk_par = base_par;
                            def_par = base_par;
                            hp_par = base_par;
                            agl_par = base_par;
                            sp_par = base_par;
                            emy_ptn_type = app.monster_dat_tbl[emy_idx][1];
                            // Difficulty from scr_flg[140]: entry 1 gives 80 percent of HP, SP,
                            // attack, defence and agility. HP 50 stays 50 on NORMAL and becomes 50
                            // * 80 / 100 = 40 on EASY.
                            int[] monstor_hp_hosei_tbl3 = new int[] { 100, 80, 150, 200 };
                            int[] monstor_atk_hosei_tbl3 = new int[] { 100, 80, 135, 150 };
                            int[] monstor_tek_hosei_tbl3 = new int[] { 100, 80, KEY_ALL_WORK_IDX, 150 };
                            sp_par = sp_par * monstor_hp_hosei_tbl3[app.scr_flg[140]] / 100;
                            agl_par = agl_par * monstor_tek_hosei_tbl3[app.scr_flg[140]] / 100;
                            hp_par = hp_par * monstor_hp_hosei_tbl3[app.scr_flg[140]] / 100;
                            def_par = def_par * monstor_atk_hosei_tbl3[app.scr_flg[140]] / 100;
                            atk_par = atk_par * monstor_atk_hosei_tbl3[app.scr_flg[140]] / 100;
                            atk_par = atk_par * 100 / 100;
                            def_par = def_par * 100 / 100;
                            // Size flags override: giants get SP 150, agility 75, HP 400, defence
                            // 135, attack 200 percent and type 6; small enemies get defence 75 and
                            // agility 150.
                            if ((app.btl_chr_flg2[emy_idx + app.btl_ply_max] & (0x1400000)) != 0)
                            {
                                if ((app.btl_chr_flg2[emy_idx + app.btl_ply_max] & 0x00400000) != 0)
                                {
                                    sp_par = 150;
                                    agl_par = 75;
                                    hp_par = 400;
                                    def_par = 135;
                                    atk_par = 200;
                                    emy_ptn_type = 6;
                                }
                                else
                                {
                                    def_par = 75;
                                    agl_par = 150;
                                }
                            }
                            // A defence of -1 keeps 100 percent; battle 80 with
                            // scr_flg[KEY_DIR_17] set takes very large multipliers.
                            if (app.monster_dat_tbl[emy_idx][6] == -1)
                            {
                                def_par = 100;
                            }
                            if (app.scr_flg[KEY_DIR_17] != 0 && app.scr_hensu[317] == 80)
                            {
                                sp_par = 1000000;
                                agl_par = 1000000;
                                hp_par = 2000000;
                                def_par = 10000;
                                atk_par = 100000;
                            }
                            // Fields 7 and 8 are passed as the magic values, scaled by the SP
                            // percentage.
                            btl_chr_make(app, 1, hp_base * hp_par / 100, hp_base * hp_par / 100, sp_base * sp_par / 100, sp_base * sp_par / 100, app.monster_dat_tbl[emy_idx][5] * atk_par / 100, app.monster_dat_tbl[emy_idx][5] * atk_par / 100, app.monster_dat_tbl[emy_idx][6] * def_par / 100, 0, app.monster_dat_tbl[emy_idx][7] * sp_par / 100, app.monster_dat_tbl[emy_idx][8] * sp_par / 100, agl_base * agl_par / 100, app.monster_dat_tbl[emy_idx][0], 0,
                                0, emy_ptn_type, pos_idx, 0, app.monster_dat_tbl[emy_idx][KEY_DIR_5]);
                            area_emy_idx_set(app, pos_idx, app.btl_chr_max - 1, app.monster_dat_tbl[emy_idx][1]);
                            app.btl_emy_no[emy_idx] = app.now_monster_group_tbl[grp_idx];
                            skill_idx = app.monster_dat_tbl[emy_idx][KEY_DIR_4] - 1;
                            // A nonzero field KEY_DIR_4 names skill set field - 1 for this
                            // monster.
                            if (app.monster_dat_tbl[emy_idx][KEY_DIR_4] != 0)
                            {
                                monster_skill_tbl_set(app, emy_idx, skill_idx, 5);
                            }
                            // Flag SYS_KEY_BUTTON_ON: sprite width is cut to a third; ids below
                            // 999 get items from get_kibako_item_set, others load a model into
                            // slot KEY_DIR_1 with animation layers. Its agility moves to
                            // takara_spd and is zeroed.
                            if ((app.monster_dat_tbl[emy_idx][KEY_DIR_5] & SYS_KEY_BUTTON_ON) != 0)
                            {
                                app.btl_chr_width[app.btl_chr_max - 1] = (short)(app.btl_chr_width[app.btl_chr_max - 1] / 3);
                                app.all_ptn[app.btl_chr_ptn[app.btl_chr_max - 1] * 4 + 2] = app.btl_chr_width[app.btl_chr_max - 1];
                                if (app.btl_emy_no[emy_idx] < 999)
                                {
                                    get_kibako_item_set(app, emy_idx);
                                }
                                else
                                {
                                    btl_mon_fbx_road(app, KEY_DIR_6, app.btl_chr_col_no[app.btl_chr_max - 1], 5, -2);
                                    M_postTranslate2(KEY_DIR_1, emy_pos_get(app, app.btl_chr_max - 1, app.btl_chr_area[app.btl_chr_max - 1] - 4, 0), emy_pos_get(app, app.btl_chr_max - 1, app.btl_chr_area[app.btl_chr_max - 1] - 4, 1), emy_pos_get(app, app.btl_chr_max - 1, app.btl_chr_area[app.btl_chr_max - 1] - 4, 2));
                                    M_postRotate2(KEY_DIR_1, btl_mon_pos_dat[app.btl_chr_area[app.btl_chr_max - 1] - 4, 3], btl_mon_pos_dat[app.btl_chr_area[app.btl_chr_max - 1] - 4, 4], btl_mon_pos_dat[app.btl_chr_area[app.btl_chr_max - 1] - 4, 5]);
                                    g3d_col_set(KEY_DIR_1, new Color(1.0f, 1.0f, 1.0f, 1.0f));
                                    if (GSYS.cobj_data_obj[KEY_DIR_1] != null)
                                    {
                                        GSYS.cobj_data_obj[KEY_DIR_1].animation.playAutomatically = false;
                                        GSYS.cobj_data_obj[KEY_DIR_1].animation.Stop(anime_name_tbl[0]);
                                        for (int anim_idx = 0; anim_idx < 7; anim_idx++)
                                        {
                                            GSYS.cobj_data_obj[KEY_DIR_1].animation[emy_anime_name_tbl[anim_idx]].layer = emy_anime_layer_tbl[anim_idx];
                                        }
                                        GSYS.cobj_data_obj[KEY_DIR_1].animation["act00"].layer = 3;
                                        GSYS.cobj_data_obj[KEY_DIR_1].animation.Play(emy_anime_name_tbl[1]);
                                        GSYS.cobj_data_obj[KEY_DIR_1].animation.Stop(emy_anime_name_tbl[7]);
                                    }
                                    btl_emy_animation_req(app.btl_chr_max - 1 - app.btl_ply_max, 8, 0.0f, 0);
                                    if (GSYS.cobj_data_obj[8 + app.btl_chr_max - 1 - app.btl_ply_max] != null)
                                    {
                                        GSYS.cobj_data_obj[8 + app.btl_chr_max - 1 - app.btl_ply_max].animation["act00"].layer = 4;
                                        GSYS.cobj_data_obj[8 + app.btl_chr_max - 1 - app.btl_ply_max].animation["act01"].layer = 3;
                                    }
                                }
                                app.takara_spd = app.btl_chr_agl[app.btl_chr_max - 1];
                                app.btl_chr_agl[app.btl_chr_max - 1] = 0;
                                app.takara_num++;
                            }
                            // Target choice: a row of btl_mon_tag_thk_tbl holds (chance, value)
                            // pairs, tried in order with srnd % 100 < chance, and the first
                            // success gives the value. Row {30, a, 100, b} picks a 30 percent of
                            // the time and b otherwise. The loop ends only on a success.
                            app.btl_mst_thk[emy_idx] = (short)app.monster_dat_tbl[emy_idx][KEY_DIR_3];
                            thk_idx = 0;
                            while (true)
                            {
                                thk_rate = btl_mon_tag_thk_tbl[(int)btl_mon_thk_tbl[(int)app.btl_mst_thk[emy_idx]][0]][thk_idx];
                                if (srnd(app) % 100 < thk_rate)
                                {
                                    break;
                                }
                                thk_idx += 2;
                            }
                            app.btl_mst_tag_thk[emy_idx] = btl_mon_tag_thk_tbl[(int)btl_mon_thk_tbl[(int)app.btl_mst_thk[emy_idx]][0]][thk_idx + 1];
                            app.btl_mst_zoku[emy_idx] = (sbyte)app.monster_dat_tbl[emy_idx][10];
                            jskill_chk(app, emy_idx + app.btl_ply_max);
                            app.btl_mst_max++;
                            app.fast_emy_num++;
                        }
                    }
                    // Positions, sizes and camera alpha are set, then two srnd results are
                    // discarded and sensei_rnd is drawn in 0 to 99.
                    btl_chr_pos_set(app);
                    obj_size_set(app);
                    btl_cam_alpha_tra_reset(app, 0);
                    srnd(app);
                    srnd(app);
                    int sensei_rnd = srnd(app) % 100;
                    int sensei_line;
                    // Escapable fresh battles: under 10 is preemptive, 10 or 11 a surprise unless
                    // a giant is present. Accessory 229 sets the roll to 12 and, with a
                    // KEY_DIR_ANA_ALL percent chance, the line to 13: 12 < 13 is preemptive,
                    // otherwise no event. Other battles use line -200.
                    if (app.btl_esc_flg && app.btl_retry_flg == 0)
                    {
                        sensei_line = 10;
                        if (all_ace_soubi_chk(app, 229, 0) != 0)
                        {
                            sensei_rnd = sensei_line + 2;
                            if (srnd(app) % 100 < KEY_DIR_ANA_ALL)
                            {
                                sensei_line = sensei_rnd + 1;
                            }
                        }
                    }
                    else
                    {
                        sensei_line = -200;
                    }
                    // A retry repeats the last event: with line -200 a previous preemptive attack
                    // sets the roll to -201 and a previous surprise to -199.
                    if (app.btl_retry_flg != 0)
                    {
                        if (app.sensei_flg)
                        {
                            sensei_rnd = sensei_line - 1;
                        }
                        else if (app.fuiuchi_flg)
                        {
                            sensei_rnd = sensei_line + 1;
                        }
                    }
                    if (sensei_rnd < sensei_line)
                    {
                        btl_que_tbl_set(app, 1);
                        if (japan)
                        {
                            btl_msg_log_set(app, "", "先制攻撃！", KEY_DIR_8);
                        }
                        else
                        {
                            btl_msg_log_set(app, "", "Preemptive Attack!", KEY_DIR_8);
                        }
                        app.sensei_flg = true;
                    }
                    else if (sensei_rnd < sensei_line + 2 && app.big_emy_flg == false)
                    {
                        btl_que_tbl_set(app, 2);
                        if (japan)
                        {
                            btl_msg_log_set(app, "", "不意をつかれた！", KEY_DIR_8);
                        }
                        else
                        {
                            btl_msg_log_set(app, "", "Taken by Surprise!", KEY_DIR_8);
                        }
                        app.fuiuchi_flg = true;
                    }
                    else
                    {
                        btl_que_tbl_set(app, 0);
                    }
                    act_tbl_copy(app);
                    // With sys_save[KEY_DIR_9] 0 the party walks in from x = KEY_ALL_WORK_IDX + (2
                    // - position) * KEY_DIR_8.
                    if (app.sys_save[KEY_DIR_9] == 0)
                    {
                        for (plyIdx = 0; plyIdx < app.btl_ply_max; plyIdx++)
                        {
                            app.btl_chr_move_x[plyIdx] = (short)(KEY_ALL_WORK_IDX + (2 - app.btl_chr_pos[plyIdx]) * KEY_DIR_8);
                            chr_move_req(app, plyIdx, 0, 0, plyIdx + 1, 4, 0, 0);
                        }
                    }
                    app.result_start_flg = false;
                    app.btl_pha = 0;
                    app.sync_time = 80;
                    app.command_ini_wait_time = 3;
                    GSYS.res_unload_req_flg = 1;
                    app.gamPha = 77;
                    __setColor(app, 0);
                    _fillRect(0, 0, 960, 640);
                    draw_ptn_sub2(app, 98, (960) - 338, 640 - 80 + screen_ofy, 100, 100, 0, icade_col_par_get(), 100, 0, 0, 0, 0, 0, 0);
                    draw_ptn_sub2(app, 99, (960) - 396, 640 - 80 + screen_ofy, 100, 100, 0, 100, 100, 0, 0,
                          0, 0, (app.sysTim % 8 * KEY_DIR_SC_DN), 0);
                    break;
                }

            // Battle start camera. A lone enemy with id up to KEY_DIR_5 that is not big2 gets the
            // boss camera; groups 98 and 102 count as big. Normal and middle battles get an extra
            // camera move and a 75-call start movie, 100 * 3 / 4.
            case 77:
                {
                    int chr_idx;
                    app.gamPha = KEY_DIR_22;
                    app.btl_start_mov_wait = 0;
                    if (app.btl_retry_flg == 0)
                    {
                        btl_voi_data_set(app, app.scr_hensu[317]);
                    }
                    app.btl_in_voi_req_flg = false;
                    if (app.fuiuchi_flg == true)
                    {
                        app.btl_in_voi_req_flg = true;
                    }
                    if (app.big_emy_flg2 == false && app.fast_emy_num == 1 && app.btl_emy_no[0] <= KEY_DIR_5)
                    {
                        app.boss_cam_flg = true;
                    }
                    else if (app.scr_hensu[317] == 98 || app.scr_hensu[317] == 102)
                    {
                        app.big_emy_flg = true;
                    }
                    app.btl_gcam_type = -1;
                    app._up = new Vector3(0.0f, 1.0f, 0.0f);
                    if (app.boss_cam_flg == true)
                    {
                        set_3d_camera(app, KEY_DIR_13, 0, 0, 0);
                        set_3d_camera(app, KEY_DIR_14, 1, KEY_DIR_28, 1);
                    }
                    else if (app.big_emy_flg == false)
                    {
                        if (app.middle_emy_flg != true)
                        {
                            set_3d_camera(app, 5, 0, 0, 0);
                            set_3d_camera(app, 4, 1, 70, 5);
                        }
                        else
                        {
                            set_3d_camera(app, KEY_DIR_12, 0, 0, 0);
                            set_3d_camera(app, KEY_DIR_11, 1, 70, 5);
                        }
                        if (app.back_cnt == 0)
                        {
                            set_3d_camera(app, KEY_DIR_15, 1, KEY_DIR_18, 70);
                        }
                        else
                        {
                            set_3d_camera(app, 0, 1, KEY_DIR_18, 70);
                        }
                        app.btl_start_mov_time = 100 * 3 / 4;
                    }
                    else
                    {
                        set_3d_camera(app, KEY_DIR_1, 0, 0, 0);
                        set_3d_camera(app, KEY_DIR_0, 1, KEY_DIR_28, 5);
                    }
                    btl_default_cam_type_get(app, 0);
                    app.btl_start_mov = true;
                    app.gcam_angle = 4.0f;
                    app.gcam_angle_add = -0.01f;
                    app.chr_move_flg = false;
                    app.kp_ye_cam = new Vector3(0.0f, 0.0f, 0.0f);
                    GSYS.game_btl_flg = true;
                    player_move_flg = 0;
                    GSYS.btl_release_tex_flg2 = false;
                    btl_chr_icade_reset(app);
                    for (chr_idx = 0; chr_idx < app.btl_ply_max; chr_idx++)
                    {
                        if ((app.btl_chr_stat[chr_idx] & 0x3F00) != 0 || app.btl_chr_hp[chr_idx] < app.btl_chr_hp_max[chr_idx] / 5)
                        {
                            btl_animation_req(app.scr_hensu[269 + chr_idx], KEY_DIR_1, 0.0f, 2);
                            obj_ani_end_set(app, 1, 0 + app.scr_hensu[269 + chr_idx], 0);
                        }
                    }
                    // On a fresh battle a particle object named efe_tagN is made for each
                    // character, found by that name and switched off.
                    if (app.btl_retry_flg == 0)
                    {
                        int fo;
                        for (fo = 0; fo < (app.btl_chr_max); fo++)
                        {
                            @string = string.Format("efe_tag{0}", fo);
                            efe_particle_set(177, 0.0f, 0.0f, 0.0f, 0.0f, 1.0f, 1.0f, 0.0f, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), @string);
                            app.btl_efe_obj_id_tag[fo] = GameObject.Find(@string);
                            app.btl_efe_obj_id_tag[fo].active = false;
                        }
                    }
                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();
                    System.GC.Collect();
                    draw_ptn_sub2(app, 98, (960) - 338, 640 - 80 + screen_ofy, 100, 100, 0, icade_col_par_get(), 100, 0, 0, 0, 0, 0, 0);
                    draw_ptn_sub2(app, 99, (960) - 396, 640 - 80 + screen_ofy, 100, 100, 0, 100, 100, 0, 0,
                          0, 0, (app.sysTim % 8 * KEY_DIR_SC_DN), 0);
                    GSYS.res_unload_req_flg = 1;
                    app.bk_bgm2 = shared_data.bgm_no;
                    // Music: groups 98 and 102 play 3, groups in btl_bgm_bos_tbl play 2, others 1;
                    // keep_bgm_no records it and bk_bgm2 the music before.
                    if (app.scr_hensu[317] == 98 || app.scr_hensu[317] == 102)
                    {
                        bgm_req(app, 2 + 1);
                        app.keep_bgm_no = 3;
                    }
                    else
                    {
                        int ap_bgm;
                        int bos_idx;
                        ap_bgm = btl_bgm_bos_tbl.Length;
                        bos_idx = 0;
                        for (; bos_idx < ap_bgm; bos_idx++)
                        {
                            if (btl_bgm_bos_tbl[bos_idx] == app.scr_hensu[317])
                            {
                                break;
                            }
                        }
                        if (bos_idx < ap_bgm)
                        {
                            bgm_req(app, 2);
                            app.keep_bgm_no = 2;
                        }
                        else
                        {
                            bgm_req(app, 1);
                            app.keep_bgm_no = 1;
                        }
                    }
                    break;
                }

            // Battle loop. The 3D pass runs unless a white flash is due (other_flg
            // SYS_KEY_BUTTON_OFF with no attack wait); then a white screen is drawn and bit 0x200
            // cleared.
            case 34:
                {
                    snd_on_off_chk(app);
                    app.cptDrw |= 2;
                    if (app.gamPha != KEY_DIR_ASTER)
                    {
                        if ((app.other_flg & SYS_KEY_BUTTON_OFF) == 0 || app.atk_btl_wait != 0)
                        {
                            draw3d_start(0, 0, 960, screen_height);
                            draw3d_camera2(_cam, _rot, app._up, field_of_view);
                        }
                    }
                    // btl_main runs when btl_moji_flg bit KEY_DIR_0 is clear or during a retry.
                    if ((app.btl_moji_flg & KEY_DIR_0) == 0 || app.btl_retry_flg != 0)
                    {
                        srnd(app);
                        btl_main(app);
                    }
                    // A game load during the call only clears game_load_flg and skips drawing.
                    if (app.game_load_flg != 0)
                    {
                        app.game_load_flg = 0;
                    }
                    else
                    {
                        if (app.gamPha != KEY_DIR_ASTER)
                        {
                            if ((app.other_flg & SYS_KEY_BUTTON_OFF) != 0 && app.atk_btl_wait == 0)
                            {
                                __setColor(app, 0xFFFFFF);
                                _fillRect(0 - screen_ofx, 0, screen_width, 640);
                                app.other_flg &= ~0x200;
                            }
                            else
                            {
                                gcam_rotate_ctrl(app);
                                app.kp_cam = draw3d_camera_pos_get();
                                app.kp_qua = draw3d_camera_rot_get();
                                app.chr_move_flg = false;
                                g3d_req(GSYS.cobj_data_obj[KEY_DIR_15]);
                                M_animate2(KEY_DIR_15);
                                cobj_ani_tim[KEY_DIR_15]++;
                            }
                            app.chr_move_flg = false;
                            btl_chr_color_req_chk(app);
                            btl_chr_alpha_req_chk(app);
                            btl_chr_trans_req_chk(app);
                            btl_chr_rotate_req_chk(app);
                            btl_chr_scale_req_chk(app);
                            obj_ani_end_set_chk(app);
                            btl_obj_animation_chk(app);
                            btl_char_disp(app);
                            efe_control();
                            dam_draw(app);
                            // The shown combo number catches up with the real one by at most two
                            // per call.
                            if (app.skl_combo_draw_num_sub > app.skl_combo_draw_num)
                            {
                                app.skl_combo_draw_num++;
                                if (app.skl_combo_draw_num_sub > app.skl_combo_draw_num)
                                {
                                    app.skl_combo_draw_num++;
                                }
                            }
                            if (app.btl_jump != 1)
                            {
                                btl_cock_draw(app);
                            }
                        }
                        if (app.btl_pha == KEY_DIR_16)
                        {
                            btl_moji_disp(app);
                        }
                        cock_disp(app);
                        cock_waku_draw(app, 1);
                        obj_ani_end_chk(app);
                        if (app.btl_pha != KEY_DIR_16 && app.btl_retry_flg == 0)
                        {
                            btl_moji_disp(app);
                        }
                        if (app.gamPha != KEY_DIR_ASTER)
                        {
                            rnd_mov_chk(app);
                            btl_chr_ptn_chg_chk(app);
                            chr_move_set(app);
                            snd_req_chk(app);
                            dam_sound_set(app);
                            snd_req_sound_set(app);
                            keep_act_tbl_chk(app, 1);
                        }
                        else if (app.gamPha == KEY_DIR_ASTER)
                        {
                            __setColor(app, 0x000000);
                            _fillRect(0, 0, 960, 640);
                            btl_eve_work_init(app);
                        }
                        // Ambient light during a skill effect: 1 - (10 - tim) * 0.07, from 1.0 at
                        // tim 10 down to 0.3 at tim 0. Afterwards it climbs by 0.3 + (10 - tim) *
                        // 0.07, 0.93 at tim 1, then the table colour.
                        if (app.skl_effect_on)
                        {
                            float alp;
                            alp = 1.0f - ((10 - app.ambient_light_chg_tim) * 0.07f);
                            g3d_col_set(KEY_DIR_15, new Color(btl_amb_light_col_tbl[(int)app.keep_btl_field][0] * alp, btl_amb_light_col_tbl[(int)app.keep_btl_field][1] * alp, btl_amb_light_col_tbl[(int)app.keep_btl_field][2] * alp, btl_amb_light_col_tbl[(int)app.keep_btl_field][3]));
                            if (app.ambient_light_chg_tim != 0)
                            {
                                app.ambient_light_chg_tim--;
                            }
                        }
                        else if (app.ambient_light_chg_tim != 0)
                        {
                            float alp;
                            alp = 0.3f + ((10 - app.ambient_light_chg_tim) * 0.07f);
                            g3d_col_set(KEY_DIR_15, new Color(btl_amb_light_col_tbl[(int)app.keep_btl_field][0] * alp, btl_amb_light_col_tbl[(int)app.keep_btl_field][1] * alp, btl_amb_light_col_tbl[(int)app.keep_btl_field][2] * alp, btl_amb_light_col_tbl[(int)app.keep_btl_field][3]));
                            app.ambient_light_chg_tim--;
                        }
                        else
                        {
                            g3d_col_set(KEY_DIR_15, new Color(btl_amb_light_col_tbl[(int)app.keep_btl_field][0], btl_amb_light_col_tbl[(int)app.keep_btl_field][1], btl_amb_light_col_tbl[(int)app.keep_btl_field][2], btl_amb_light_col_tbl[(int)app.keep_btl_field][3]));
                        }
                        game_end_chk(app);
                        app.btl_pause_flg = 0;
                        // The entry voice plays once per battle; phase 77 marks it done when the
                        // party was surprised.
                        if (app.btl_in_voi_req_flg == false)
                        {
                            voice_req(app.btl_in_voi_idx);
                            app.btl_in_voi_req_flg = true;
                        }
                    }
                    break;
                }

            // Battle event start: jumps to a pending label, sets scr_hensu[276] and runs the event
            // script until msg_game_ctrl returns 0.
            case 55:
                {
                    app.sftKeyChg = app.sftKeyChg2 = 0;
                    if (app.btl_eve_jmp_label != -1)
                    {
                        app.scr_msg_idx = chk_scr_msg(app, app.scr_msg_idx, app.btl_eve_jmp_label);
                        app.btl_eve_jmp_label = -1;
                    }
                    app.scr_hensu[276] = 1;
                    app.scr_msg_disp_up_flg = 0;
                    app.gamPha = KEY_DIR_MAX;
                    goto case 56;
                }

            case 56:
                {
                    int gamePhaChange;
                    gamePhaChange = 0;
                    snd_on_off_chk(app);
                    scr_go(app, 0);
                    btl_eve_ctrl(app);
                    i3d_flush(app);
                    btl_char_disp(app);
                    efe_control();
                    btl_cock_draw(app);
                    if ((app.cptDrw & 8) == 0 || app.scr_msg_disp_up_flg != 0)
                    {
                        app.cptDrw |= 2;
                    }
                    cock_disp(app);
                    if (msg_game_ctrl(app) == 0)
                    {
                        gamePhaChange = 1;
                    }
                    // On event end a defeated character's HP is zeroed, the battle resumes and
                    // saved soft labels are restored when present.
                    if (gamePhaChange != 0)
                    {
                        if (app.btl_dth_chr >= 0)
                        {
                            app.btl_chr_hp[(int)app.btl_dth_chr] = app.btl_chr_hp_write[(int)app.btl_dth_chr] = 0;
                            app.btl_dth_chr = -1;
                        }
                        btl_eve_reset(app);
                        app.gamPha = KEY_DIR_22;
                        app.sftKeyChg = 0;
                        app.sftKeyChg2 = 6;
                        if (app.bk_sftKeyChg != -1)
                        {
                            app.sftKeyChg = app.bk_sftKeyChg;
                            app.bk_sftKeyChg = -1;
                        }
                        if (app.bk_sftKeyChg2 != -1)
                        {
                            app.sftKeyChg2 = app.bk_sftKeyChg2;
                            app.bk_sftKeyChg2 = -1;
                        }
                    }
                    break;
                }

            // Map loop. Routing runs only with no script lock, message wait, running effect or
            // menu; otherwise the route and next move are cleared.
            case 13:
                {
                    player_move_flg = 0;
                    shared_data.sys_window_flg |= KEY_DIR_4;
                    snd_on_off_chk(app);
                    app.sync_time = KEY_DIR_ALL;
                    if (!Scr_lock_chk(app) && app.scr_msg_wait == 0 &&
                        (app.efe_draw_flg == 0 || ((app.efe_draw_flg & 128) != 0)) &&
                        app.mnuFlg == 0)
                    {
                        GSYS.route_ctrl_exec();
                        if (app.sys_save[KEY_DIR_19] == 0)
                        {
                            app.key_pad_chg_draw = 1;
                        }
                        if (app.heal_auto_pha != 0)
                        {
                            GSYS.route_ctrl_init(1);
                            zoom_ty = zoom_tx = -1;
                            ply_next_pos_init(app);
                        }
                    }
                    else
                    {
                        GSYS.route_ctrl_init(1);
                        ply_next_pos_init(app);
                    }
                    run_scr(app);
                    if (app.game_load_flg != 0)
                    {
                        app.game_load_flg = 0;
                    }
                    else
                    {
                        // sync_time is 90 with a menu or cptDrw bits 5128, 60 during script locks
                        // or message waits.
                        if (app.mnuFlg != 0 || (app.cptDrw & 5128) != 0)
                        {
                            app.sync_time = 90;
                        }
                        else if (Scr_lock_chk(app) || app.scr_msg_wait != 0)
                        {
                            app.sync_time = 60;
                        }
                        paint_scr(app);
                        game_end_chk(app);
                        // cock_half_wait counts idle calls up to KEY_DIR_28 and resets on any
                        // movement input or pending move target.
                        if (player_move_flg == 0 && shared_data.key_deg == -1 && icade_move_key_on() == false)
                        {
                            if (app.cock_half_wait < KEY_DIR_28)
                            {
                                app.cock_half_wait++;
                            }
                        }
                        else if (shared_data.key_deg != -1 || icade_move_key_on() || app.ply_next_pos_x >= 0 || app.ply_next_pos_y >= 0)
                        {
                            app.cock_half_wait = 0;
                        }
                    }
                    break;
                }

            case 47:
                {
                    app.gamPha = KEY_DIR_25;
                    __setColor(app, 0);
                    _fillRect(0, 0, 960, 640);
                    GSYS.game_btl_flg = false;
                    break;
                }

            // Battle end: destroys enemy effect objects, gives defeated party members 1 HP and
            // restores the formation from keep_chr_narabi. Phase 71 then waits five calls.
            case 37:
                {
                    int chr_idx;
                    app.sync_time = KEY_DIR_ALL;
                    snd_stop(app, 0 + 1);
                    app.result_start_flg = false;
                    app.snow_btl_map_flg = false;
                    // When scr_hensu[276] is 0 map music and soft labels return; otherwise 276 is
                    // set to 1 and music stops.
                    if (app.scr_hensu[276] == 0)
                    {
                        app.sftKeyChg = 2;
                        app.sftKeyChg2 = 0;
                        if (app.scr_flg[138] != 0)
                        {
                            app.sftKeyChg2 = 5;
                        }
                        map_bgm_req_set(app);
                        app.joy_wait = 6;
                    }
                    else
                    {
                        app.scr_hensu[276] = 1;
                        bgm_stop(app);
                    }
                    chr_idx = app.btl_ply_max;
                    for (; chr_idx < app.btl_chr_max; chr_idx++)
                    {
                        if (app.btl_efe_obj_id_emy[chr_idx - app.btl_ply_max] != null)
                        {
                            UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[chr_idx - app.btl_ply_max]);
                            app.btl_efe_obj_id_emy[chr_idx - app.btl_ply_max] = null;
                        }
                    }
                    chr_idx = 0;
                    for (; chr_idx < app.btl_ply_max; chr_idx++)
                    {
                        if (app.scr_hensu[394 + app.scr_hensu[269 + chr_idx]] <= 0)
                        {
                            app.scr_hensu[394 + app.scr_hensu[269 + chr_idx]] = 1;
                        }
                        app.scr_hensu[269 + chr_idx] = app.keep_chr_narabi[chr_idx];
                    }
                    GSYS.res_unload_req_flg = 1;
                    btl_chr_img_init(app);
                    btl_voi_all_release();
                    menu_bup_img_delete(app);
                    app.gamPha = 71;
                    app.genCnt = 5;
                    break;
                }

            // After the delay map images reload, with font set KEY_DIR_20 on base map 0 and
            // USER_KEY_BUTTON_MAX elsewhere after a map cleanup.
            case 71:
                if (app.genCnt > 0)
                {
                    app.genCnt--;
                }
                else
                {
                    map_chr_img_set(app, app.scr_hensu[299]);
                    if (app.map_op_del_flg == true)
                    {
                        if (app.scr_hensu[299] == 0)
                        {
                            char_font_set(app, KEY_DIR_20);
                        }
                        else
                        {
                            char_font_set(app, USER_KEY_BUTTON_MAX);
                        }
                        app.map_op_del_flg = false;
                    }
                    if (app.scr_hensu[261] == 2)
                    {
                        app.scr_hensu[261] = 0;
                        efe_set(app, KEY_DIR_1, 5, 0, 0, 0);
                    }
                    app.mnuFlg = 0;
                    app.selMnu = 0;
                    app.map_rewrite_flg = 1;
                    app.gamPha = KEY_DIR_1;
                    app.bk_gamPha = KEY_DIR_1;
                    shared_data.sys_window_flg &= ~0x20;
                    shared_data.key_spr_not_draw = 0;
                    __setColor(app, 0x000000);
                    _fillRect(0, 0, 960, 640);
                    // The saved layer zoom returns once and bk_layer_zoom is cleared.
                    if (app.bk_layer_zoom != 0.0f)
                    {
                        layer_zoom[1] = app.bk_layer_zoom;
                        app.bk_layer_zoom = 0.0f;
                    }
                    key_buf_clear();
                    // btl_shouhi_agp_num is added to kakin_hensu[0] and saved, then cleared.
                    if (app.btl_shouhi_agp_num != 0)
                    {
                        sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
                        data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                        app.btl_shouhi_agp_num = 0;
                    }
                }
                break;

            // Game over setup; the question becomes active after five calls.
            case 38:
                app.gamPha = KEY_DIR_27;
                app.genCnt = 0;
                app.sftKeyChg = 0;
                app.sftKeyChg2 = 0;
                app.q_active = 0;
                app.q_active2 = 0;
                goto case 39;
            case 39:
                {
                    int i;
                    shared_data.sys_window_flg = KEY_DIR_4;
                    snd_on_off_chk(app);
                    app.genCnt++;
                    if (app.q_active == 0 && app.genCnt > 5)
                    {
                        app.q_active = 1;
                        app.selAsk = 0;
                        app.q_selAsk = 1;
                    }
                    __setColor(app, 0x000000);
                    _fillRect(0, 0, 960, 640);
                    window_draw3(app, 80, 160, 800, 320, 8);
                    __setColor(app, 0xFFFFFF);
                    setFont(0, KEY_DIR_22);
                    if (app.q_active2 == 0)
                    {
                        _drawStringWidthCenter("Game Over", 480, 188 + app.fonty);
                    }
                    if (japan)
                    {
                        // The shown balance adds btl_shouhi_agp_num, the amount not yet applied.
                        _drawStringWidthCenter("現在の所持LCP：" + (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num), 480, 428 + app.fonty);
                    }
                    else
                    {
                        _drawStringWidthCenter("Current LCP: " + (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num), 480, 428 + app.fonty);
                    }
                    setFont(0, KEY_DIR_10);
                    if (app.q_active == 1)
                    {
                        if (app.q_active2 == 0 || app.efe_draw_flg != 0)
                        {
                            q_select(app);
                        }
                        if (app.q_active2 != 0)
                        {
                            // Button size percentages from 16.16 values with rounding: (131070 *
                            // 100 + 58982) / 65535 = 200 and (27524 * 100 + 58982) / 65535 = 42.
                            int butter_flag;
                            int ptn_w_fix;
                            int ptn_h_fix;
                            int ptn_w_par;
                            int ptn_h_par;
                            butter_flag = 0;
                            ptn_w_fix = 131070;
                            ptn_h_fix = 27524;
                            ptn_w_par = (ptn_w_fix * 100 + 58982) / 65535;
                            ptn_h_par = (ptn_h_fix * 100 + 58982) / 65535;
                            setFont(0, KEY_DIR_18);
                            if (japan)
                            {
                                _drawStringWidthCenter("100LCPを消費し、途中から戦闘を再開します。", 480, 188 + app.fonty);
                                _drawStringWidthCenter("よろしいですか？", 480, 250 + app.fonty);
                            }
                            else
                            {
                                _drawStringWidthCenter("Use 100 LCP to continue the battle.", 480, 188 + app.fonty);
                                _drawStringWidthCenter("Okay?", 480, 250 + app.fonty);
                            }
                            for (i = 0; i < 2; i++)
                            {
                                int draw_col = KEY_DIR_18;
                                int str_flg = 1;
                                __setColor(app, 0xFFFFFF);
                                if (i == app.q_selAsk)
                                {
                                    draw_col = icade_col_par_get();
                                    __setColor(app, 0xFFFF00);
                                    setHutiColor(app, 0);
                                    str_flg |= 4;
                                }
                                // sys_key_req_hosei_flg is 0 only while these areas are
                                // registered.
                                app.sys_key_req_hosei_flg = 0;
                                draw_ptn_sub2(app, 182, 82, 312 + i * 62 - 4, ptn_w_par - 1, ptn_h_par, 0, 100, draw_col, 0, 0, 0, 0, 0, 0);
                                sys_key_req(KEY_DIR_0 + i, 80, 312 + i * 62 - 6, 800, KEY_DIR_MENU, 0 + 1, 0 + 2);
                                app.sys_key_req_hosei_flg = 1;
                                if (japan)
                                {
                                    drawString_sub(app, ask_str[i], 480, 312 + i * 62, str_flg);
                                }
                                else
                                {
                                    drawString_sub(app, e_ask_str[i], 480, 312 + i * 62, str_flg);
                                }
                            }
                            setFont(0, KEY_DIR_10);
                            if ((app.joyCnt & 1225L) == 0 &&
                                    ((app.joyTrg & 12288L) != 0))
                            {
                                i = app.q_selAsk;
                                app.q_selAsk = (sbyte)get_sc_key_idx(app.joyTrg & 12288L);
                                if (i == app.q_selAsk)
                                {
                                    butter_flag = 1;
                                }
                                else
                                {
                                    snd_req_sub(app, KEY_DIR_1, 1);
                                    butter_flag = 2;
                                }
                            }
                            // butter_flag 2 means the call only moved the cursor. Yes (0) starts
                            // effect 14; No returns to q_select. Holding bits 9 flips the choice:
                            // (q + 1) & 1 turns 0 into 1 and 1 into 0.
                            if (butter_flag != 2)
                            {
                                if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || butter_flag != 0)
                                {
                                    snd_req_sub(app, 14, 1);
                                    if (app.q_selAsk == 0)
                                    {
                                        efe_set(app, 14, 5, 0, 0, 0);
                                    }
                                    else
                                    {
                                        app.q_active2 = 0;
                                    }
                                }
                                else if ((app.joyCnt & 9L) != 0)
                                {
                                    snd_req_sub(app, KEY_DIR_1, 1);
                                    app.q_selAsk = (sbyte)(app.q_selAsk + 1 & 1);
                                }
                            }
                        }
                    }
                    cock_waku_draw(app, 1);
                    // When the effect ends the screen is blacked; when q_select has left phase
                    // KEY_DIR_27 with no effect, it is blacked and scr_flg[59] cleared.
                    if (app.efe_draw_flg != 0)
                    {
                        disp_efe_ctrl(app);
                        if ((app.efe_draw_flg & 128) != 0)
                        {
                            __setColor(app, 0);
                            _fillRect(0, 0, 960, 640);
                        }
                        else
                        {
                            efe_draw(app);
                        }
                    }
                    else if (app.gamPha != KEY_DIR_27)
                    {
                        __setColor(app, 0);
                        _fillRect(0, 0, 960, 640);
                        app.scr_flg[59] = 0;
                    }
                    break;
                }

            // World map setup: counts the party and resets menu selections.
            case 40:
                app.gamPha = KEY_DIR_29;
                app.sftKeyChg2 = 0;
                app.sftKeyChg = 3;
                app.map_name_pha = 0;
                if (all_warp_use_chk(app) == 0)
                {
                    app.sftKeyChg2 = 0;
                }
                app.player_max = (sbyte)player_num_get(app);
                app.selCurPos = app.show_chr = 0;
                world_map_show_init(app);
                shared_data.key_spr_not_draw = 1;
                app.selEqu = app.genCnt = app.selOpt = app.selMnu = 0;
                break;

            case 41:
                {
                    app.sync_time = 90;
                    snd_on_off_chk(app);
                    world_map_show(app);
                    cock_waku_draw(app, 0);
                    // The soft key starts closing effect 14 with efe_end_next_pha set to
                    // bk_gamPha. A negative efe_end_next_pha runs the cleanup; -1 is reset to 0 at
                    // the end of the call.
                    if (app.efe_draw_flg == 0)
                    {
                        if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                        {
                            snd_req_sub(app, KEY_DIR_3, 1);
                            efe_set(app, 14, 5, 0, 0, 0);
                            app.efe_end_next_pha = (short)app.bk_gamPha;
                            app.sync_time = KEY_DIR_ALL;
                        }
                    }
                    else
                    {
                        disp_efe_ctrl(app);
                        if (app.efe_end_next_pha < 0)
                        {
                            image_delete(app, 1);
                            shared_data.key_spr_not_draw = 0;
                            app.sftKeyChg = 2;
                            app.sftKeyChg2 = 5;
                            app.selEqu = app.genCnt = app.selOpt = app.selMnu = app.selSys = app.selGrp = 0;
                        }
                        if ((app.efe_draw_flg & 128) != 0)
                        {
                            if ((app.efe_draw_flg & 127) == KEY_DIR_1)
                            {
                                app.efe_draw_flg = 0;
                            }
                        }
                        else
                        {
                            efe_draw(app);
                        }
                    }
                    break;
                }

            // Controller configuration, run with draw_pos_bai_flg 0 and restored after.
            case 58:
                icade_config_init(app);
                app.gamPha = 59;
                goto case 59;
            case 59:
                {
                    int lineChg75;
                    lineChg75 = draw_pos_bai_flg;
                    draw_pos_bai_flg = 0;
                    icade_config_ctrl(app);
                    draw_pos_bai_flg = lineChg75;
                    break;
                }

            // Help and option menus use the same control-then-draw order; options use the setting
            // control when sub_menu_flg is set.
            case 14:
                menu_help_init(app);
                goto case 18;
            case 18:
                draw_title(app);
                menu_help_ctrl(app);
                if (app.gamPha == KEY_DIR_6)
                {
                    title_menu_back(app);
                    if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
                    {
                        menu_help_draw(app);
                    }
                    title_menu_back_end(app);
                    if (app.title_jump != 0)
                    {
                        cock_waku_draw(app, 0);
                    }
                }
                break;

            case 17:
                menu_option_init(app);
                goto case 19;
            case 19:
                draw_title(app);
                if (app.sub_menu_flg == 0)
                {
                    menu_option_ctrl(app);
                }
                else
                {
                    menu_setting_ctrl(app);
                }
                if (app.gamPha == KEY_DIR_7)
                {
                    title_menu_back(app);
                    if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
                    {
                        if (app.sub_menu_flg == 0)
                        {
                            menu_option_draw(app);
                        }
                        else
                        {
                            menu_setting_draw(app);
                        }
                    }
                    title_menu_back_end(app);
                    if (app.title_jump != 0)
                    {
                        cock_waku_draw(app, 0);
                    }
                }
                break;

            // kakin check menu: control first, then drawn only while the phase stays 81.
            case 80:
                app.selGrp = 4;
                app.selSys = 1;
                app.sftKeyChg = 4;
                app.sftKeyChg2 = 0;
                app.gamPha = 81;
                goto case 81;
            case 81:
                draw_title(app);
                kakin_chk_ctrl(app);
                if (app.gamPha == 81)
                {
                    kakin_menu_draw(app, 0);
                    cock_waku_draw(app, 0);
                }
                break;

            // Credits setup: credit_timer -6, image indices cleared, music stopped.
            case 50:
                app.gamPha = KEY_DIR_SC_UP;
                app.sftKeyChg = KEY_DIR_6;
                app.sftKeyChg2 = 0;
                app.credit_timer = -6;
                app.credit_img_idx = app.credit_img_idx2 = 0;
                app.credit_idx = 0;
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                bgm_stop(app);
                break;
        }
        // After the phase: pad change check, then the black overpaint while back_draw_cnt is
        // positive.
        pad_chg_chk(app);
        if (back_draw_cnt > 0)
        {
            __setColor(app, 0);
            _fillRect(0, 0, 960, 640);
        }
        if (app.efe_end_next_pha == -1)
        {
            app.efe_end_next_pha = 0;
        }
        // soft_all_chg_chk forces both labels to entry 0.
        if (soft_all_chg_chk(app) != 0)
        {
            if (japan)
            {
                _setSoftLabel(app, 1, sftKeyTbl[0]);
                _setSoftLabel(app, 0, sftKeyTbl[0]);
            }
            else
            {
                _setSoftLabel(app, 1, e_sftKeyTbl[0]);
                _setSoftLabel(app, 0, e_sftKeyTbl[0]);
            }
        }
        // sftKeyChg -1 means no request. A request is written only when it differs from sftKeyNum,
        // and it is cleared either way.
        if (app.sftKeyChg != -1)
        {
            if (app.sftKeyNum != app.sftKeyChg)
            {
                if (japan)
                {
                    _setSoftLabel(app, 0, sftKeyTbl[app.sftKeyChg]);
                }
                else
                {
                    _setSoftLabel(app, 0, e_sftKeyTbl[app.sftKeyChg]);
                }
                app.sftKeyNum = app.sftKeyChg;
            }
            app.sftKeyChg = -1;
        }
        if (app.sftKeyChg2 != -1)
        {
            // During a tutorial a request for entry 6 on the right label becomes 0.
            if (app.btl_tut_flg != 0 && app.sftKeyChg2 == 6)
            {
                app.sftKeyChg2 = 0;
            }
            if (app.sftKeyNum2 != app.sftKeyChg2)
            {
                if (japan)
                {
                    _setSoftLabel(app, 1, sftKeyTbl[app.sftKeyChg2]);
                }
                else
                {
                    _setSoftLabel(app, 1, e_sftKeyTbl[app.sftKeyChg2]);
                }
                app.sftKeyNum2 = app.sftKeyChg2;
            }
            app.sftKeyChg2 = -1;
        }
        // ijyou_soubi_chk runs last, after the labels, while keep_data_chk_start is set.
        if (app.keep_data_chk_start != 0)
        {
            ijyou_soubi_chk(app);
        }
    }
}
