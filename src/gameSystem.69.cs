/*
 * Draws and drives several game menu screens. The first is an equipment screen: it shows a
 * character's stat panel, previews the stat changes from the highlighted item, and lays out a 7×3
 * icon grid with touch key areas. The others are a three-button submenu, a story/quest list with
 * stepping and wrapped description text, and a counter list. Each screen is registered as a
 * ctrl/draw/ret delegate triple through add_menu and closed with kill_menu. The screens share
 * state on the GameLib object, mainly selSys, itemIdx, itemIdxSta, have_item_list,
 * have_item_list_max, genCnt and menu_title. The equipment preview equips the highlighted item
 * with item_soubi, reads the recomputed sums, then equips the saved item again.
 */
using System;

public partial class gameSystem
{
    /// <summary>
    /// Draws one frame of the equipment screen for the character stored at scr_hensu[269 +
    /// show_chr]. Before the preview, each stat is computed and saved into baseStat. It is computed
    /// again after the highlighted item is put on, and only stats that differ get a blinking marker
    /// and a before/after number.
    /// </summary>
    private void menu_soubi_sub_draw(gameSystem.GameLib app)
    {
        int i = 0;
        int value = 0;
        int equipped = 0;
        int keyH = 0;
        int keyW = 0;
        int colorPar = 0;
        int icon = 0;
        int iconY = 0;
        int iconX = 0;
        int itemNo = 0;
        int chr = 0;
        int scale = 0;
        int subNo = 0;
        int listIdx = 0;
        int stat = 0;
        string text = null;
        // Indexed by the character number chr. The chosen pattern's height places the portrait so
        // its bottom sits at y 640. There are seven entries, so chr must be 0 to 6 here.
        int[] bupPtnTbl = new int[]{
            609,
            639,
            711,
            741,
            771,
            801,
            859
        };
        // Each row lists three scr_hensu base offsets; the stat is the sum of the three values at
        // offset + chr. Row i is drawn in a 2×2 grid at column i/2 and row i%2. For example, i = 3
        // gives a number at x 400 + 240 = 640 and y 427 + 40 = 467.
        int[][] paraIdxTbl = new int[][]{
            new int[]{474, 562, 928},
            new int[]{490, 570, 936},
            new int[]{498, 586, 952},
            new int[]{506, 578, 944}
        };
        // Slots 0–3 hold the grid stats, 4 and 5 the sums that include a wep_str_tbl or
        // amr_def_tbl bonus, and 6 and 7 the two sums in the left column. All are taken before the
        // preview so they can be compared afterwards.
        int[] baseStat = new int[8];
        int chrNo = (int)app.scr_hensu[269 + (int)app.show_chr];
        chr = chrNo;
        // While menu_stat_img_set_flg is nonzero, a loading text is shown instead of the portrait.
        if (menu_stat_img_set_flg != 0)
        {
            this.__setColor(app, 16777215);
            this.setHutiColor(app, 0);
            this.drawString_sub(app, "Now Loading", 188, 300, 5);
        }
        else
        {
            this.menu_bup_draw(app, 0, 640 - this.get_ptn_height(app, bupPtnTbl[chr]), chr, 100);
        }
        this.fillRectRGB(30, 420, 720, 140, 2130706432, 0, 1);
        subNo = 32;
        // Six frames go in two rows of three, at x 32, 272 and 512 and y 450 and 490. Two more
        // frames follow at y 550 in columns 272 and 512 only.
        for (i = 0; i < 6; i++)
        {
            this.draw_ptn_sub(app, 188, 32 + i % 3 * 240, 450 + i / 3 * 40, subNo, 100, 0);
        }
        for (i = 0; i < 2; i++)
        {
            this.draw_ptn_sub(app, 188, 272 + i * 240, 550, subNo, 100, 0);
        }
        this.draw_ptn(app, 135, 33, 427);
        // Unlike the grid stats, this sum and the next one are drawn without the 9999 cap.
        i = (int)(app.scr_hensu[402 + chr] + app.scr_hensu[546 + chr] + app.scr_hensu[722 + chr]);
        baseStat[6] = i;
        this.draw_kazu(app, i, 1, 160, 430);
        this.draw_ptn(app, 136, 33, 467);
        i = (int)(app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr] + app.scr_hensu[730 + chr]);
        baseStat[7] = i;
        this.draw_kazu(app, i, 1, 160, 470);
        for (i = 0; i < 4; i++)
        {
            this.draw_ptn(app, 139 + i, 273 + i / 2 * 240, 427 + i % 2 * 40);
            value = (int)(app.scr_hensu[paraIdxTbl[i][0] + chr] + app.scr_hensu[paraIdxTbl[i][1] + chr] + app.scr_hensu[paraIdxTbl[i][2] + chr]);
            // Caps the displayed value at four digits; the capped value is also what goes into
            // baseStat for the later comparison.
            if (value > 9999)
            {
                value = 9999;
            }
            baseStat[i] = value;
            this.draw_kazu(app, value, 1, 400 + i / 2 * 240, 427 + i % 2 * 40);
        }
        this.draw_ptn(app, 144, 273, 530);
        // Adds a fourth offset (968) to the grid stat 0 offsets. When scr_hensu[514 + chr] is 50
        // or more, it also adds wep_str_tbl at that value minus 50. For example, a value of 53
        // adds wep_str_tbl[3]; values below 50 add nothing.
        stat = (int)(app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[928 + chr] + app.scr_hensu[968 + chr]);
        if (app.scr_hensu[514 + chr] >= 50)
        {
            stat += (int)this.wep_str_tbl[app.scr_hensu[514 + chr] - 50];
        }
        if (stat > 9999)
        {
            stat = 9999;
        }
        baseStat[4] = stat;
        this.draw_kazu(app, stat, 1, 400, 530);
        this.draw_ptn(app, 145, 513, 530);
        // Same pattern as the previous stat, using offset 976 and the slot at 522 + chr. The
        // threshold here is 150, and amr_def_tbl is indexed from 0 at that threshold.
        stat = (int)(app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[936 + chr] + app.scr_hensu[976 + chr]);
        if (app.scr_hensu[522 + chr] >= 150)
        {
            stat += (int)this.amr_def_tbl[app.scr_hensu[522 + chr] - 150];
        }
        if (stat > 9999)
        {
            stat = 9999;
        }
        baseStat[5] = stat;
        this.draw_kazu(app, stat, 1, 640, 530);
        // The bottom text band starts at -screen_ofx and spans screen_width, so it covers the full
        // visible width.
        this.fillRectRGB(-this.screen_ofx, 560, this.screen_width, 80, 2130706432, 0, 1);
        if (app.have_item_list_max > 0)
        {
            // Saves whatever is currently in the selected slot (soubi_idx_tbl[selEqu] + chr),
            // because the preview call below overwrites it.
            equipped = (int)app.scr_hensu[this.soubi_idx_tbl[(int)app.selEqu] + chr];
            // Equips the highlighted list entry so that every stat sum recomputed below reflects
            // it. The saved item is equipped again further down, after all the comparisons.
            item_soubi(app, (int)app.selEqu, (int)app.have_item_list[(int)app.itemIdx], (int)app.scr_hensu[269 + (int)app.show_chr], -1, 1);
            for (i = 0; i < 4; i++)
            {
                value = (int)(app.scr_hensu[paraIdxTbl[i][0] + chr] + app.scr_hensu[paraIdxTbl[i][1] + chr] + app.scr_hensu[paraIdxTbl[i][2] + chr]);
                if (value > 9999)
                {
                    value = 9999;
                }
                // Only changed stats are marked. The marker's x shifts by 5 px on a 4-tick cycle:
                // (sysTim / 4) & 1 is 0 for ticks 0–3 and 1 for ticks 4–7, so it alternates
                // between offsets 0 and 5.
                if (value != baseStat[i])
                {
                    this.draw_ptn(app, 195, 416 + i / 2 * 240 + ((int)(app.sysTim / 4L) & 1) * 5, 430 + i % 2 * 40);
                    para_num_draw(app, value, (int)baseStat[i], 480 + i / 2 * 240, 430 + i % 2 * 40);
                }
            }
            stat = (int)(app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[928 + chr] + app.scr_hensu[968 + chr]);
            if (app.scr_hensu[514 + chr] >= 50)
            {
                stat += (int)this.wep_str_tbl[app.scr_hensu[514 + chr] - 50];
            }
            if (stat > 9999)
            {
                stat = 9999;
            }
            if (stat != baseStat[4])
            {
                this.draw_ptn(app, 195, 416 + ((int)(app.sysTim / 4L) & 1) * 5, 530);
                para_num_draw(app, stat, (int)baseStat[4], 480, 530);
            }
            stat = (int)(app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[936 + chr] + app.scr_hensu[976 + chr]);
            if (app.scr_hensu[522 + chr] >= 150)
            {
                stat += (int)this.amr_def_tbl[app.scr_hensu[522 + chr] - 150];
            }
            if (stat > 9999)
            {
                stat = 9999;
            }
            if (stat != baseStat[5])
            {
                this.draw_ptn(app, 195, 656 + ((int)(app.sysTim / 4L) & 1) * 5, 530);
                para_num_draw(app, stat, (int)baseStat[5], 720, 530);
            }
            stat = (int)(app.scr_hensu[402 + chr] + app.scr_hensu[546 + chr] + app.scr_hensu[722 + chr]);
            if (stat != baseStat[6])
            {
                this.draw_ptn(app, 195, 176 + ((int)(app.sysTim / 4L) & 1) * 5, 430);
                para_num_draw(app, stat, (int)baseStat[6], 240, 430);
            }
            stat = (int)(app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr] + app.scr_hensu[730 + chr]);
            if (stat != baseStat[7])
            {
                this.draw_ptn(app, 195, 176 + ((int)(app.sysTim / 4L) & 1) * 5, 470);
                para_num_draw(app, stat, (int)baseStat[7], 240, 470);
            }
            // Puts the saved item back. A negative saved value is passed as 9999, the same number
            // the list uses for its remove-gear entry.
            if (equipped >= 0)
            {
                item_soubi(app, (int)app.selEqu, equipped, (int)app.scr_hensu[269 + (int)app.show_chr], -1, 1);
            }
            else
            {
                item_soubi(app, (int)app.selEqu, 9999, (int)app.scr_hensu[269 + (int)app.show_chr], -1, 1);
            }
            // Called after the saved item is back on, with the same character and slot that the
            // preview used.
            this.soubi_list_set(app, (int)app.scr_hensu[269 + (int)app.show_chr], (int)app.selEqu);
        }
        this.__setColor(app, 16777215);
        if (app.have_item_list_max == 0)
        {
            if (gameSystem.japan)
            {
                this.drawStringCenter("何も持っていません", 480, 240);
            }
            else
            {
                this.drawStringCenter("Have nothing", 480, 240);
            }
        }
        else
        {
            // An entry of 9999 shows only the remove-gear text. Other entries show a name and two
            // description lines only when their number is below 295. The description table holds
            // two lines per item, at 2n and 2n + 1; item 10, for example, uses entries 20 and 21.
            itemNo = (int)app.have_item_list[(int)app.itemIdx];
            if (itemNo != 9999)
            {
                if (itemNo < 295)
                {
                    this.__setColor(app, 16776704);
                    if (gameSystem.japan)
                    {
                        this.drawStringCenter(gameSystem.item_nam_tbl[itemNo], 480, 560);
                    }
                    else
                    {
                        this.drawStringCenter(gameSystem.e_item_nam_tbl[itemNo], 480, 560);
                    }
                    this.__setColor(app, 16777215);
                    if (gameSystem.japan)
                    {
                        this._code_drawString2(app, gameSystem.item_setumei_tbl[itemNo << 1], 480, 586, 0, 1);
                        this._code_drawString2(app, gameSystem.item_setumei_tbl[(itemNo << 1) + 1], 480, 610, 0, 1);
                    }
                    else
                    {
                        this._code_drawString2(app, gameSystem.e_item_setumei_tbl[itemNo << 1], 480, 586, 0, 1);
                        this._code_drawString2(app, gameSystem.e_item_setumei_tbl[(itemNo << 1) + 1], 480, 610, 0, 1);
                    }
                    this.__setColor(app, 16777215);
                    // For slot 0 the number comes from wep_str_tbl at itemNo − 50; for slot 1 it
                    // comes from amr_def_tbl at itemNo − 150. Other slots show no number. The
                    // format "{0,3}" right-aligns the value to width 3, so 7 becomes "ATK  7".
                    if (app.selEqu == 0)
                    {
                        text = string.Format("ATK{0,3}", (int)this.wep_str_tbl[itemNo - 50]);
                        this._drawString(text, 865 + this.disp_size_ofs, 560);
                    }
                    else if (app.selEqu == 1)
                    {
                        text = string.Format("DEF{0,3}", (int)this.amr_def_tbl[itemNo - 150]);
                        this._drawString(text, 865 + this.disp_size_ofs, 560);
                    }
                }
            }
            else if (gameSystem.japan)
            {
                this.drawStringCenter("装備を外します", 480, 592);
            }
            else
            {
                this.drawStringCenter("Remove gear", 480, 592);
            }
        }
        // Shows up to 21 entries starting at itemIdxSta, in 7 columns from x 113 and 3 rows from y
        // 103, with a 110 px pitch. The loop stops early once listIdx reaches have_item_list_max.
        // For example, i = 9 is column 2, row 1, at (333, 213).
        listIdx = (int)app.itemIdxSta;
        for (i = 0; i < 21; i++)
        {
            if (listIdx >= (int)app.have_item_list_max)
            {
                break;
            }
            int drawX;
            iconX = (drawX = 113 + i % 7 * 110);
            int drawY;
            iconY = (drawY = 103 + i / 7 * 110);
            // The 9999 entry has no entry in item_icon_tbl, so it uses fixed icon 391.
            if (app.have_item_list[listIdx] == 9999)
            {
                icon = 391;
            }
            else
            {
                icon = (int)this.item_icon_tbl[(int)app.have_item_list[listIdx]];
            }
            scale = 100;
            colorPar = 100;
            keyW = 72;
            keyH = 72;
            // The highlighted entry is drawn at 130 % and moved 11 px up and left, with a 94 px
            // key box. A 72 px icon at 130 % is about 94 px wide, and (94 − 72) / 2 = 11, so the
            // enlarged icon stays centred on its cell.
            if (listIdx == (int)app.itemIdx)
            {
                scale = 130;
                drawX -= 11;
                drawY -= 11;
                keyW = 94;
                keyH = 94;
                if (app.sys_save[31] != 0)
                {
                    colorPar = icade_col_par_get();
                }
            }
            // Icons below 196 come from image 34. Higher icons come from image 8 after subtracting
            // 196. Both sheets hold 14 cells per row at a 73 px pitch, with a 72 px cell. For
            // example, icon 30 is column 2, row 2, so the source is (146, 146).
            if (icon < 196)
            {
                this.SprReqSub(this.shared_data.all_img[34], drawX, drawY, icon % 14 * 73, icon / 14 * 73, 72, 72, 0, 0, scale, scale, 0, -1, 0, 100, colorPar);
            }
            else
            {
                icon -= 196;
                this.SprReqSub(this.shared_data.all_img[8], drawX, drawY, icon % 14 * 73, icon / 14 * 73, 72, 72, 0, 0, scale, scale, 0, -1, 0, 100, colorPar);
            }
            if (app.have_item_list[listIdx] != 9999)
            {
                // The count shown on each icon is read from scr_flg. Items below 264 use 660 +
                // item; the rest use 600 + (item − 264). For example, item 270 reads scr_flg[606].
                if (app.have_item_list[listIdx] < 264)
                {
                    this.draw_kazu(app, (int)app.scr_flg[660 + (int)app.have_item_list[listIdx]], 1, iconX + 56, iconY + 50);
                }
                else
                {
                    this.draw_kazu(app, (int)app.scr_flg[600 + (int)app.have_item_list[listIdx] - 264], 1, iconX + 56, iconY + 50);
                }
            }
            // Touch key ids 12 + i follow the grid cell order and are registered only while genCnt
            // is 0.
            if (app.genCnt == 0)
            {
                this.sys_key_req(12 + i, drawX, drawY, keyW, keyH, 1, 2);
            }
            listIdx++;
        }
        // The scroll arrows (patterns 189 and 190, keys 44 and 45) appear only when there are more
        // than the 21 visible entries. Both key boxes use pattern 189's size.
        if (app.have_item_list_max > 21)
        {
            i = this.get_ptn_width(app, 189);
            value = this.get_ptn_height(app, 189);
            this.draw_ptn(app, 189, 0 - (int)this.disp_size_ofs, 213);
            if (app.genCnt == 0)
            {
                this.sys_key_req(44, 0 - (int)this.disp_size_ofs, 213, i, value, 1, 2);
            }
            this.draw_ptn(app, 190, 874 + (int)this.disp_size_ofs, 213);
            if (app.genCnt == 0)
            {
                this.sys_key_req(45, 874 + (int)this.disp_size_ofs, 213, i, value, 1, 2);
            }
        }
    }
    /// <summary>
    /// Clears show_equ_sel before closing the equipment screen.
    /// </summary>
    private void menu_soubi_sub_ret(gameSystem.GameLib app)
    {
        app.show_equ_sel = 0;
        this.kill_menu();
    }
    /// <summary>
    /// The earlier zero in selSys is replaced by selMnu − 3, and menu_quest_init reads that value
    /// as the list type. For example, selMnu 4 gives selSys 1, which opens the list titled QUEST.
    /// </summary>
    private void menu_memo_init(gameSystem.GameLib app)
    {
        app.sftKeyChg = 3;
        app.selSys = 0;
        app.selSys = app.selMnu - 3;
        this.menu_quest_init(app);
    }
    /// <summary>
    /// When no bit of 1225 is held and a bit of 28672 is triggered, get_sc_key_idx maps the trigger
    /// to an index. A new index moves the selection and plays sound 13, except in touch mode, where
    /// it counts as a decision at once. Pressing the index that is already selected also counts as
    /// a decision.
    /// </summary>
    private void menu_memo_ctrl(gameSystem.GameLib app)
    {
        int decided = 0;
        if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 28672L) != 0L)
        {
            int keyIdx = this.get_sc_key_idx(app.joyTrg & 28672L);
            if (keyIdx != app.selSys)
            {
                app.selSys = keyIdx;
                this.sel_ctrl_sub_init(app, 1, app.selSys, 3, 1, 1);
                if (this.touch_mode == 0)
                {
                    this.snd_req_sub(app, 13, 1);
                }
                else
                {
                    decided++;
                }
            }
            else
            {
                decided++;
            }
        }
        // A decision, or the 1024 trigger bit, opens the screen for selSys: 0 and 1 both go to
        // menu_quest_init, which takes selSys as the list type, and 2 goes to menu_rireki_init.
        // Otherwise sel_ctrl updates selSys.
        if ((app.joyTrg & 1024L) != 0L || decided != 0)
        {
            gameSystem.Delegate[] initTbl = new gameSystem.Delegate[]{
                new gameSystem.Delegate(this.menu_quest_init),
                new gameSystem.Delegate(this.menu_quest_init),
                new gameSystem.Delegate(this.menu_rireki_init)
            };
            app.sub_cock_draw_cancel_flg = 1;
            initTbl[app.selSys](app);
        }
        else
        {
            app.selSys = this.sel_ctrl(app);
        }
    }
    /// <summary>
    /// Draws three buttons 180 px apart, at x 225, 405 and 585, with key ids 12–14. The selected
    /// button gets the icade_col_par_get colour only when sys_save[31] is nonzero.
    /// </summary>
    private void menu_memo_draw(gameSystem.GameLib app)
    {
        int[] iconTbl = new int[]{249, 250, 251};
        for (int i = 0; i < 3; i++)
        {
            int x = 225 + i * 180;
            int y = 206;
            int colorPar = 100;
            if (i == app.selSys && app.sys_save[31] != 0)
            {
                colorPar = icade_col_par_get();
            }
            this.draw_menu_icon_button(app, iconTbl[i], x, y, 100, 12 + i, 100, colorPar, 0, 0, 0, 0);
        }
    }
    /// <summary>
    /// Resets the selection control to selMnu with arguments 10 and 5, then restores the MENU title
    /// before closing.
    /// </summary>
    private void menu_memo_ret(gameSystem.GameLib app)
    {
        this.sel_ctrl_sub_init(app, 2, (int)app.selMnu, 10, 5, 1);
        app.menu_title = "MENU";
        this.kill_menu();
    }
    /// <summary>
    /// Copies selSys into show_quest as the list type and fills have_item_list through
    /// set_quest_list. It then starts itemIdx at get_top_quest_no, using 0 when that is negative.
    /// itemIdxSta is left at 0 when the start is 0. It is set to the last index when the start is
    /// at or past the last index of a list longer than one. Otherwise it matches itemIdx.
    /// </summary>
    private void menu_quest_init(gameSystem.GameLib app)
    {
        app.show_quest = (sbyte)app.selSys;
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.selCurPos = -1;
        this.set_quest_list(app, (int)app.selSys);
        app.itemIdxSta = 0;
        app.itemIdx = (sbyte)this.get_top_quest_no(app);
        if (app.itemIdx < 0)
        {
            app.itemIdx = 0;
        }
        else if (app.have_item_list_max > 1 && app.itemIdx >= app.have_item_list_max - 1)
        {
            app.itemIdxSta = app.have_item_list_max - 1;
        }
        else if (app.itemIdx >= 1)
        {
            app.itemIdxSta = app.itemIdx;
        }
        // genCnt is reused as a count. It stays 0 for the story list, and for the quest list it
        // becomes the number of entries whose scr_flg[400 + quest] equals 1.
        app.genCnt = 0;
        app.menu_title = "STORY";
        if (app.show_quest == 1)
        {
            for (int i = 0; i < (int)app.have_item_list_max; i++)
            {
                if (app.scr_flg[400 + (int)app.have_item_list[i]] == 1)
                {
                    app.genCnt++;
                }
            }
            app.menu_title = "QUEST";
        }
        app.sub_cock_draw_cancel_flg = 1;
        this.add_menu(new gameSystem.Delegate(this.menu_quest_ctrl), new gameSystem.Delegate(this.menu_quest_draw), new gameSystem.Delegate(this.menu_quest_ret));
    }
    /// <summary>
    /// With no bit of 1225 held, the 4096 trigger counts as a decision. Two high trigger bits are
    /// turned into the 128 and 64 bits so they step the list the same way below.
    /// </summary>
    private void menu_quest_ctrl(gameSystem.GameLib app)
    {
        int questType = (int)app.show_quest;
        int decided = 0;
        if ((app.joyCnt & 1225L) == 0L)
        {
            if ((app.joyTrg & 4096L) != 0L)
            {
                decided = 1;
            }
            else if ((app.joyTrg & 17592186044416L) != 0L)
            {
                app.joyTrg |= 128L;
            }
            else if ((app.joyTrg & 35184372088832L) != 0L)
            {
                app.joyTrg |= 64L;
            }
        }
        if ((app.joyTrg & 1024L) != 0L || decided != 0)
        {
            // A decision jumps only under these conditions. On the story list, the current entry
            // must not be the last. On the quest list, there must be at least two entries with
            // flag 1, or exactly one that is not the current entry. These are the same conditions
            // under which the draw routine shows its status button.
            if ((questType == 0 && (int)app.itemIdx != (int)(app.have_item_list_max - 1)) || (questType == 1 && (app.genCnt >= 2 || (app.genCnt == 1 && app.scr_flg[400 + (int)app.have_item_list[(int)app.itemIdx]] != 1))))
            {
                int quest_no_end_num = this.get_quest_no_end_num(app, 0, (int)app.itemIdx, 1);
                if (quest_no_end_num >= 0)
                {
                    this.snd_req_sub(app, 14, 1);
                    app.itemIdx = (sbyte)quest_no_end_num;
                    // Keeps itemIdxSta following the new index: it moves up to itemIdx when the
                    // index passes it. When the index drops below it, itemIdxSta becomes itemIdx,
                    // or 0 when itemIdx is below 1.
                    if (app.have_item_list_max > 1)
                    {
                        if ((int)app.itemIdx > (int)app.itemIdxSta)
                        {
                            app.itemIdxSta = app.itemIdx;
                        }
                        else if ((int)app.itemIdx < (int)app.itemIdxSta)
                        {
                            if ((int)app.itemIdx < 1)
                            {
                                app.itemIdxSta = 0;
                            }
                            else
                            {
                                app.itemIdxSta = app.itemIdx;
                            }
                        }
                    }
                }
            }
        }
        else if (app.have_item_list_max > 1)
        {
            if ((app.joyTrg & 128L) != 0L)
            {
                // Steps backward with wraparound, skipping entries whose scr_flg[400 + quest] is
                // 0. Because itemIdx is an sbyte, it is wrapped by adding the count: with 5
                // entries, stepping back from 0 gives −1 + 5 = 4. The loop ends only when some
                // listed entry has a nonzero flag.
                do
                {
                    app.itemIdx -= 1;
                    if (app.itemIdx < 0)
                    {
                        app.itemIdx += app.have_item_list_max;
                    }
                }
                while (app.scr_flg[400 + (int)app.have_item_list[(int)app.itemIdx]] == 0);
                this.snd_req_sub(app, 13, 1);
            }
            else if ((app.joyTrg & 64L) != 0L)
            {
                // Steps forward the same way, wrapping to 0 past the last entry and again skipping
                // entries with a zero flag.
                do
                {
                    app.itemIdx += 1;
                    if (app.itemIdx >= app.have_item_list_max)
                    {
                        app.itemIdx = 0;
                    }
                }
                while (app.scr_flg[400 + (int)app.have_item_list[(int)app.itemIdx]] == 0);
                this.snd_req_sub(app, 13, 1);
            }
        }
    }
    /// <summary>
    /// Draws the list window and the current entry. The name and description appear only when
    /// scr_flg[400 + quest] is nonzero. On the quest list, flag 2 and flag 3 each add a coloured
    /// status line. An empty list draws only a centred message.
    /// </summary>
    private void menu_quest_draw(gameSystem.GameLib app)
    {
        int questNo = 0;
        int defeatMax = 0;
        int defeatCnt = 0;
        int questType = (int)app.show_quest;
        this.window_draw3(app, 160, 100, 640, 500, 8);
        if (app.have_item_list_max > 0)
        {
            int idx = (int)app.itemIdx;
            questNo = (int)app.have_item_list[idx];
            this.setFont(0, 34);
            this.__setColor(app, 16777215);
            this.setHutiColor(app, 0);
            if (app.scr_flg[400 + questNo] != 0)
            {
                int fontSize = this.setFont(0, -2);
                if (gameSystem.japan)
                {
                    this.drawString_sub(app, this.get_pname_chg(app, this.quest_name_tbl[questNo]), 480, 140, 5);
                }
                else
                {
                    this.setFont(0, fontSize - 2);
                    this.drawString_sub(app, this.get_pname_chg(app, this.e_quest_name_tbl[questNo]), 480, 140, 5);
                    this.setFont(0, -1);
                }
                if (questType == 1)
                {
                    if (app.scr_flg[400 + questNo] == 2)
                    {
                        this.__setColor(app, 16711680);
                        this.setHutiColor(app, 16777215);
                        if (gameSystem.japan)
                        {
                            this.drawString_sub(app, "解決済み", 480, 540, 5);
                        }
                        else
                        {
                            this.drawString_sub(app, "Resolved", 480, 540, 5);
                        }
                        this.__setColor(app, 16777215);
                    }
                    else if (app.scr_flg[400 + questNo] == 3)
                    {
                        this.__setColor(app, 255);
                        this.setHutiColor(app, 16777215);
                        if (gameSystem.japan)
                        {
                            this.drawString_sub(app, "再受付可能", 480, 540, 5);
                        }
                        else
                        {
                            this.drawString_sub(app, "Available for redo", 480, 540, 5);
                        }
                        this.__setColor(app, 16777215);
                    }
                }
                if (gameSystem.japan)
                {
                    this.setFont(0, 22);
                }
                else
                {
                    this.setFont(0, 20);
                }
                if (questType == 0)
                {
                    int lineOfs = 0;
                    int lineNum;
                    if (gameSystem.japan)
                    {
                        lineNum = this.quest_setumei_tbl[questNo].Length;
                    }
                    else
                    {
                        lineNum = this.e_quest_setumei_tbl[questNo].Length;
                    }
                    for (int i = 0; i < lineNum; i++)
                    {
                        if (gameSystem.japan)
                        {
                            this._drawString(this.get_quest_setumei_chg(app, this.quest_setumei_tbl[questNo][i]), 264, 206 + i * 30);
                        }
                        else if (this.chk_return_code_draw(app, 0, this.e_quest_setumei_tbl[questNo][i], 264, lineOfs + 100 + 106 + i * 30) >= 0)
                        {
                            lineOfs += 30;
                            this.chk_return_code_draw(app, 1, this.e_quest_setumei_tbl[questNo][i], 264, lineOfs + 100 + 106 + i * 30);
                        }
                    }
                }
                else
                {
                    // Entries 0 and 1 are the client and place, at y 206 and 236. The last three
                    // entries are the clear conditions, starting at y 416. Entries 2 up to lineNum
                    // − 4 are the body, starting at y 296. The conditions loop runs first, so any
                    // lineOfs it builds up also moves the body lines drawn after it.
                    int lineOfs = 0;
                    int lineNum;
                    if (gameSystem.japan)
                    {
                        this.__setColor(app, 4713727);
                        this._drawString("■依頼主：" + this.quest_setumei_tbl[questNo][0], 264, 206);
                        this._drawString("■場所\u3000：" + this.quest_setumei_tbl[questNo][1], 264, 236);
                        this.__setColor(app, 16774950);
                        this._drawString("■クリア条件", 264, 386);
                        lineNum = this.quest_setumei_tbl[questNo].Length;
                    }
                    else
                    {
                        this.__setColor(app, 4713727);
                        this._drawString("■Client:" + this.e_quest_setumei_tbl[questNo][0], 264, 206);
                        this._drawString("■Place :" + this.e_quest_setumei_tbl[questNo][1], 264, 236);
                        this.__setColor(app, 16774950);
                        this._drawString("■Clear Condition", 264, 386);
                        lineNum = this.e_quest_setumei_tbl[questNo].Length;
                    }
                    for (int i = lineNum - 3; i < lineNum; i++)
                    {
                        if (gameSystem.japan)
                        {
                            this._drawString(this.get_quest_setumei_chg(app, this.quest_setumei_tbl[questNo][i]), 264, 416 + (i - (lineNum - 3)) * 30);
                        }
                        else if (this.chk_return_code_draw(app, 0, this.e_quest_setumei_tbl[questNo][i], 264, lineOfs + 100 + 106 + 210 + (i - (lineNum - 3)) * 30) >= 0)
                        {
                            lineOfs += 30;
                            this.chk_return_code_draw(app, 1, this.e_quest_setumei_tbl[questNo][i], 264, lineOfs + 100 + 106 + 210 + (i - (lineNum - 3)) * 30);
                        }
                    }
                    this.__setColor(app, 16777215);
                    for (int i = 2; i < lineNum - 3; i++)
                    {
                        if (gameSystem.japan)
                        {
                            this._drawString(this.get_quest_setumei_chg(app, this.quest_setumei_tbl[questNo][i]), 264, 296 + (i - 2) * 30);
                        }
                        else if (this.chk_return_code_draw(app, 0, this.e_quest_setumei_tbl[questNo][i], 264, lineOfs + 100 + 106 + 90 + (i - 2) * 30) >= 0)
                        {
                            lineOfs += 30;
                            this.chk_return_code_draw(app, 1, this.e_quest_setumei_tbl[questNo][i], 264, lineOfs + 100 + 106 + 90 + (i - 2) * 30);
                        }
                    }
                }
                // Each sub_quest_mon_cnt row holds a quest number, the scr_flg index that enables
                // the row, a target total, and the scr_flg index of the current count. The first
                // row that matches and is enabled shows total minus count; for example, 10 − 3
                // gives 7.
                for (int j = 0; j < this.sub_quest_mon_cnt.GetLength(0); j++)
                {
                    if (questNo == (int)this.sub_quest_mon_cnt[j, 0] && (int)app.scr_flg[(int)this.sub_quest_mon_cnt[j, 1]] > 0)
                    {
                        defeatMax = (int)this.sub_quest_mon_cnt[j, 2];
                        defeatCnt = (int)app.scr_flg[(int)this.sub_quest_mon_cnt[j, 3]];
                        if (gameSystem.japan)
                        {
                            this._drawString("残り討伐数: " + (defeatMax - defeatCnt), 264, 506);
                            break;
                        }
                        this._drawString("No. to Defeat: " + (defeatMax - defeatCnt), 264, 506);
                        break;
                    }
                }
            }
            // Arrows and their key areas are drawn only when there are two or more entries, and
            // this branch ends the method with the font set back to size 22.
            if (app.have_item_list_max > 1)
            {
                int ptnW = this.get_ptn_width(app, 189);
                int ptnH = this.get_ptn_height(app, 189);
                this.draw_ptn(app, 189, 0 - (int)this.disp_size_ofs, 213);
                this.sys_key_req(44, 0 - (int)this.disp_size_ofs, 213, ptnW, ptnH, 1, 2);
                this.draw_ptn(app, 190, 874 + (int)this.disp_size_ofs, 213);
                this.sys_key_req(45, 874 + (int)this.disp_size_ofs, 213, ptnW, ptnH, 1, 2);
                this.setFont(0, 34);
                this.__setColor(app, 16777215);
                this.setHutiColor(app, 0);
                // The status button with key id 12 appears under the same conditions the ctrl
                // routine uses to allow a jump.
                if (questType == 0 && app.itemIdx != app.have_item_list_max - 1)
                {
                    this.window_draw3(app, 818, 530, 130, 70, 16448);
                    if (gameSystem.japan)
                    {
                        this.drawString_sub(app, "進行中", 883, 547, 5);
                    }
                    else
                    {
                        // The English label is drawn 4 smaller than the size setFont returns for
                        // −2, and then setFont(0, −1) is called, the same sequence used for the
                        // English title.
                        int curSize = this.setFont(0, -2);
                        this.setFont(0, curSize - 4);
                        this.drawString_sub(app, "Current", 883, 549, 5);
                        this.setFont(0, -1);
                    }
                    this.sys_key_req(12, 818, 530, 130, 70, 1, 2);
                }
                else if (questType == 1 && (app.genCnt >= 2 || (app.genCnt == 1 && app.scr_flg[400 + questNo] != 1)))
                {
                    this.window_draw3(app, 818, 530, 130, 70, 16448);
                    if (gameSystem.japan)
                    {
                        this.drawString_sub(app, "未解決", 883, 547, 5);
                    }
                    else
                    {
                        this.drawString_sub(app, "Pending", 883, 547, 5);
                    }
                    this.sys_key_req(12, 818, 530, 130, 70, 1, 2);
                }
                this.setFont(0, 22);
                return;
            }
        }
        else
        {
            this.__setColor(app, 16777215);
            if (gameSystem.japan)
            {
                this.drawStringCenter("受注しているクエストがありません", 480, 326);
                return;
            }
            this.drawStringCenter("No quests accepted", 480, 326);
        }
    }
    /// <summary>
    /// Draws the segment of str after ret_cnt newlines, where 0 means the first segment. It returns
    /// the index of the newline that ends that segment, or −1 when the segment is the last one or
    /// does not exist. For "ab\ncd": ret_cnt 0 draws "ab" and returns 2; ret_cnt 1 draws "cd" and
    /// returns −1; ret_cnt 2 returns −1 without drawing. Callers check for a result of 0 or more to
    /// know whether a second segment follows.
    /// </summary>
    private int chk_return_code_draw(gameSystem.GameLib app, int ret_cnt, string str, int x, int y)
    {
        int pos = 0;
        int cnt = 0;
        string text;
        int start = 0;
        pos = str.IndexOf("\n", pos);
        while (cnt < ret_cnt)
        {
            if (pos == -1)
            {
                return -1;
            }
            cnt++;
            pos++;
            start = pos;
            pos = str.IndexOf("\n", pos);
        }
        int len;
        if (pos == -1)
        {
            len = str.Length - start;
        }
        else
        {
            len = pos - start;
        }
        text = str.Substring(start, len);
        this._drawString(this.get_quest_setumei_chg(app, text), x, y);
        return pos;
    }
    /// <summary>
    /// Undoes the key and title settings made by menu_quest_init before closing the list.
    /// </summary>
    private void menu_quest_ret(gameSystem.GameLib app)
    {
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.sub_cock_draw_cancel_flg = 0;
        app.menu_title = "MENU";
        this.kill_menu();
    }
    /// <summary>
    /// Sets the title and registers the screen first, then initialises gpg_key state for the ctrl
    /// and draw routines.
    /// </summary>
    private void menu_rireki_init(gameSystem.GameLib app)
    {
        app.menu_title = "TROPHY";
        app.sub_cock_draw_cancel_flg = 1;
        this.add_menu(new gameSystem.Delegate(this.menu_rireki_ctrl), new gameSystem.Delegate(this.menu_rireki_draw), new gameSystem.Delegate(this.menu_rireki_ret));
        this.gpg_key_init(app);
    }
    private void menu_rireki_ctrl(gameSystem.GameLib app)
    {
        this.gpg_key_ctrl(app);
    }
    private void menu_rireki_draw(gameSystem.GameLib app)
    {
        // Each row pairs a scr_hensu index with a read mode: 0 reads the value directly and 1
        // reads it through sint_get. Row i supplies the number beside text line i at y 140 + 36i,
        // so the text table must not have more than these 11 lines.
        int[][] hensuTbl = new int[][]
        {
            new int[]{1097, 1},
            new int[]{1099, 1},
            new int[]{1101, 1},
            new int[]{1085, 1},
            new int[]{1003, 1},
            new int[]{1103, 1},
            new int[]{1010, 1},
            new int[]{1012, 0},
            new int[]{1009, 0},
            new int[]{1005, 1},
            new int[]{1105, 0}
        };
        int lineNum;
        if (gameSystem.japan)
        {
            lineNum = this.rireki_str_tbl.Length;
        }
        else
        {
            lineNum = this.e_rireki_str_tbl.Length;
        }
        this.window_draw3(app, 60, 100, 840, 500, 8);
        this.__setColor(app, 16777215);
        for (int i = 0; i < lineNum; i++)
        {
            if (gameSystem.japan)
            {
                this._drawString(this.rireki_str_tbl[i], 170, 140 + i * 36);
            }
            else
            {
                this._drawString(this.e_rireki_str_tbl[i], 170, 140 + i * 36);
            }
            int value;
            if (hensuTbl[i][1] == 0)
            {
                value = (int)app.scr_hensu[hensuTbl[i][0]];
            }
            else
            {
                value = sint_get(app, app.scr_hensu, hensuTbl[i][0]);
            }
            this.draw_kazu_img(app, value, 1, 740, 140 + i * 36, 0, 1);
        }
        this.gpg_key_draw(app);
    }
    /// <summary>
    /// Clears the draw-cancel flag set by menu_rireki_init and sets the title to SYSTEM before
    /// closing.
    /// </summary>
    private void menu_rireki_ret(gameSystem.GameLib app)
    {
        app.sub_cock_draw_cancel_flg = 0;
        app.menu_title = "SYSTEM";
        this.kill_menu();
    }
    /// <summary>
    /// Picks the first party slot whose character number is 0 or 4 as show_chr, and leaves show_chr
    /// unchanged if no slot matches. It then builds the skill list for that character with
    /// arguments 4 and 3.
    /// </summary>
    private void menu_senjyutu_init(gameSystem.GameLib app)
    {
        app.selSys = app.selMnu;
        app.sftKeyChg2 = 0;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.sftKeyChg2 = 0;
        for (int i = 0; i < this.player_num_get(app); i++)
        {
            if (app.scr_hensu[269 + i] == 0 || app.scr_hensu[269 + i] == 4)
            {
                app.show_chr = (sbyte)i;
                break;
            }
        }
        this.use_skill_list_set(app, 4, (int)app.scr_hensu[269 + (int)app.show_chr], 3);
    }
    /// <summary>
    /// Works in two stages. On the first call, with show_chr_sel at 0, it opens character selection
    /// over player_max slots. On a later call it opens the MAGIC menu only if scr_hensu[394 + chr]
    /// is positive and scr_hensu[864 + chr] has none of the bits in 263168; otherwise it shows a
    /// dialog. The expression mnuFlg &amp;= −17 clears only bit value 16.
    /// </summary>
    private void menu_skill_init(gameSystem.GameLib app)
    {
        if (app.show_chr_sel == 0)
        {
            app.sftKeyChg = 3;
            app.sftKeyChg2 = 0;
            app.show_chr_sel = 1;
            app.mnuFlg &= -17;
            this.sel_ctrl_sub_init(app, 1, app.show_chr, app.player_max, 1, 1);
        }
        else if (app.scr_hensu[394 + (int)app.scr_hensu[269 + (int)app.show_chr]] > 0 && (app.scr_hensu[864 + (int)app.scr_hensu[269 + (int)app.show_chr]] & 263168) == 0)
        {
            int chrNo = (int)app.scr_hensu[269 + (int)app.show_chr];
            app.selPos = 0;
            app.selGrp = 0;
            app.selSys = 0;
            app.itemIdx = 0;
            app.itemIdxSta = 0;
            app.selSubMnu = 0;
            app.sftKeyChg2 = 0;
            this.use_zoku_set(app, chrNo, 0);
            // 1 << use_zoku_tbl[0] turns the first entry into a single-bit mask; for example, an
            // entry of 2 gives 4.
            this.use_skill_list_set(app, 1 << (int)app.use_zoku_tbl[0], chrNo, 0);
            this.image_ptn_set_name_png(app, "set", 34, null, -1, 9, 120);
            app.menu_title = "MAGIC";
            app.selSys = 0;
            // selSys starts at 1 when the 1024 trigger bit is not set and the list has entries;
            // otherwise it stays 0.
            if ((app.joyTrg & 1024L) == 0L && app.have_item_list_max > 0)
            {
                app.selSys = 1;
            }
            this.sel_ctrl_init(app, 1, (int)app.selGrp, (int)app.use_zoku_max);
            this.add_menu(new gameSystem.Delegate(this.menu_skill_ctrl), new gameSystem.Delegate(this.menu_skill_draw), new gameSystem.Delegate(this.menu_skill_ret));
        }
        else
        {
            app.mnuFlg &= -17;
            app.dialogFlg = 2;
            if (gameSystem.japan)
            {
                this.dialog(app, "使用できる状態ではありません！");
            }
            else
            {
                this.dialog(app, "Cannot use in current status!");
            }
        }
    }
}
