/*
 * Drives two party menus: the tactics screen, which pairs one row per party member plus a
 * 'Configure All' row with a scrolling strategy list, and the equipment screen with its per-slot
 * item picker and 'Optimize' dialog. Each screen is a set of ctrl, draw and ret delegates pushed
 * with add_menu and popped with kill_menu. The methods share state only through fields on app,
 * such as selSys, selGrp, selEqu, selAsk, selOdr, show_chr, itemIdx, itemIdxSta, genCnt and
 * mnuFlg. Character data lives in app.scr_hensu, where the block at 0x10d maps a party slot to a
 * character id that then offsets other blocks, such as the tactic at 0x3f5 and the stat and
 * equipment blocks. menu_soubi_init must run before the equipment delegates, because it loads
 * images 0x22 and 8, which the draw method cuts icons from and menu_soubi_ret deletes.
 */
using System;

public partial class gameSystem
{
    private void menu_tactics_draw(GameLib app)
    {
        int num7;
        int num2;
        // Three strings per tactic: name, one-line description and action-rate line, so tactic t
        // has its name at t*3; the English table keeps the same layout so both are indexed alike.
        string[] item_nam_tbl = new string[] {
            "全力で戦え！",
            "スキル・マジックを多用する",
            "攻撃:○ スキル:◎ マジック:◎ アイテム:×",
            "バランス重視で！",
            "攻守バランス良く戦う",
            "攻撃:○ スキル:○ マジック:○ アイテム:×",
            "殴りに専念しろ！",
            "通常攻撃のみで戦う",
            "攻撃:◎ スキル:× マジック:× アイテム:×",
            "体力に気をつけろ！",
            "ＨＰを良くみて戦う",
            "攻撃:△ スキル:△ マジック:○ アイテム:×",
            "防御に徹せよ！",
            "防御・サポートに徹する",
            "攻撃:× スキル:× マジック:○ アイテム:×",
            "ＭＰを使うな！",
            "ＭＰを使わず戦う。アイテムを使う",
            "攻撃:◎ スキル×: マジック:× アイテム:△",
            "全力で戦え！２",
            "スキル・マジックを多用、アイテムを使う",
            "攻撃:○ スキル:◎ マジック:◎ アイテム:○",
            "バランス重視で！２",
            "攻守バランス良く戦い、アイテムを使う",
            "攻撃:○ スキル:○ マジック:○ アイテム:○",
            "殴りに専念しろ！２",
            "主に通常攻撃で戦い、アイテムを使う",
            "攻撃:◎ スキル:△ マジック:△ アイテム:△",
            "体力に気をつけろ！２",
            "ＨＰを良くみて、戦い、アイテムを使う",
            "攻撃:△ スキル:△ マジック:○ アイテム:△",
            "防御に徹せよ！２",
            "防御・サポートに徹し、アイテムを使う",
            "攻撃:× スキル:× マジック:○ アイテム:△" };
        string[] e_item_nam_tbl = new string[] {
            "Full Blown Attack!",
            "Use skills and magic liberally",
            "Attack:○ Skill:◎ Magic:◎ Item:×",
            "Balance Focus!",
            "Focus on both offense and defense",
            "Attack:○ Skill:○ Magic:○ Item:×",
            "Brawl!",
            "Fight with only normal attacks",
            "Attack:◎ Skill:× Magic:× Item:×",
            "Safety First!",
            "Fight and keep an eye on health",
            "Attack:△ Skill:△ Magic:○ Item:×",
            "Defensive Measures!",
            "Focus on defense & support",
            "Attack:× Skill:× Magic:○ Item:×",
            "MP Conservative!",
            "Fight without using MP but with items",
            "Attack:◎ Skill×: Magic:× Item:△",
            "Full Blown Attack! II",
            "Use skills and magic liberally/use items",
            "Attack:○ Skill:◎ Magic:◎ Item:○",
            "Balance Focus! II",
            "Focus on both offense and defense/use items",
            "Attack:○ Skill:○ Magic:○ Item:○",
            "Brawl! II",
            "Fight mainly with normal attacks and items",
            "Attack:◎ Skill:△ Magic:△ Item:△",
            "Safety First! II",
            "Fight and keep an eye on health with items",
            "Attack:△ Skill:△ Magic:○ Item:△",
            "Defensive Measures! II",
            "Focus on defense & support with items",
            "Attack:× Skill:× Magic:○ Item:△" };
        // Row 0 is 'Configure All' and rows 1..player_max are party members, so the loop runs
        // player_max+1 times; rows are 0x54 (84) px apart from y 0x72, e.g. row 2 sits at y 282.
        for (int i = 0; i < (app.player_max + 1); i++)
        {
            int num4 = 0x20;
            this.__setColor(app, 0xffffff);
            this.setHutiColor(app, 0);
            // The row under selSys gets cursor style 0x4040 while the character column has focus
            // (selGrp 0) and the dimmer 0x40 once focus is in the strategy list, so the chosen
            // member stays marked.
            if (i == app.selSys)
            {
                num4 = 0x4040;
                this.__setColor(app, 0xffff00);
                if (app.selGrp != 0)
                {
                    num4 = 0x40;
                }
            }
            // The last argument 0xc+i gives each row its own touch-key id.
            this.draw_win_cur_area(app, 10, 0x72 + (i * 0x54), 0x108, 80, num4, (long)(0xcL + i));
            this.setFont(0, 0x16);
            if (i == 0)
            {
                if (japan)
                {
                    this.drawString_sub(app, "一括設定", 0x12, 120 + (i * 0x54), 4);
                }
                else
                {
                    this.drawString_sub(app, "Configure All", 0x12, 120 + (i * 0x54), 4);
                }
            }
            else
            {
                // Party slot i-1 becomes a character id through the 0x10d block, and that id
                // indexes the stored tactic at 0x3f5+id.
                num7 = app.scr_hensu[0x10d + (i - 1)];
                this.__setColor(app, 0xffff00);
                this.drawString_sub(app, get_chr_name(app, num7), 0x12, 120 + (i * 0x54), 4);
                this.__setColor(app, 0xffffff);
                // num2 is the table stride; tactic 4, for example, reads entry 12, 'Defensive
                // Measures!'.
                num2 = 3;
                if (japan)
                {
                    this._drawString(item_nam_tbl[app.scr_hensu[0x3f5 + num7] * num2], 0x1b, 0x98 + (i * 0x54));
                }
                else
                {
                    this._drawString(e_item_nam_tbl[app.scr_hensu[0x3f5 + num7] * num2], 0x1b, 0x98 + (i * 0x54));
                }
            }
        }
        this.__setColor(app, 0xffffff);
        if (japan)
        {
            this.drawString_sub(app, "行動率　高い ◎-〇-△ 低い　×しない", 0x208, 5, 4);
        }
        else
        {
            this.drawString_sub(app, "Actions　High ◎-〇-△ Low　× None", 0x208, 5, 4);
        }
        // The drag region uses the same x (0x15c), width 0x20c, row height 0x62 and 5 visible rows
        // that item_list_draw receives below.
        this.drag_area_set(0, 0x15c, 0x40, 0x20c, 610, 0, 50, 5, 1, 0x20c, 0x62, 0, 0x66);
        // num7 is reused as a mode argument for item_list_draw: -2 while the character column has
        // focus, -1 while the list has it.
        num7 = -1;
        if (app.selGrp == 0)
        {
            num7 = -2;
        }
        if (japan)
        {
            this.item_list_draw(app, 0x15c, 0x72, 0x20c, 0x62, 0, 0x66, app.have_item_list, item_nam_tbl, ref app.itemIdxSta, 5, app.have_item_list_max, 1, app.itemIdx, num7, 0, -1);
        }
        else
        {
            this.item_list_draw(app, 0x15c, 0x72, 0x20c, 0x62, 0, 0x66, app.have_item_list, e_item_nam_tbl, ref app.itemIdxSta, 5, app.have_item_list_max, 1, app.itemIdx, num7, 0, -1);
        }
        // The bar's range is the largest start index, have_item_list_max-4 clamped at 0, times the
        // 0x62 row height; with 11 entries that is 7*98 = 686, and the thumb sits at
        // itemIdxSta*98.
        num7 = app.have_item_list_max - 4;
        if (num7 < 0)
        {
            num7 = 0;
        }
        this.draw_item_bar_analog(app, 0x386, 0xab, 0x193, num7 * 0x62, 0x62, app.itemIdxSta * 0x62);
        // While a member is still being chosen, the list is covered with half-transparent black
        // (alpha 0x7f) so it reads as inactive.
        if (app.selGrp == 0)
        {
            this.fillRectRGB(0x15c, 110, 0x264, 0x206, 0x7f000000, 0, 1);
            this.__setColor(app, 0xffffff);
            if (japan)
            {
                this.drawString_sub(app, "設定したいキャラクターを選択してください", 250, 50, 4);
            }
            else
            {
                this.drawString_sub(app, "Select the character you wish to configure", 250, 50, 4);
            }
            this._drawString(string.Empty, 0x10c, 0x21);
        }
        else
        {
            this.__setColor(app, 0xffffff);
            if (japan)
            {
                this.drawString_sub(app, "作戦を選択してください", 250, 50, 4);
            }
            else
            {
                this.drawString_sub(app, "Select a strategy", 250, 50, 4);
            }
        }
    }

    /// <summary>
    /// Back action for the tactics screen, working in two steps.
    /// </summary>
    private void menu_tactics_ret(GameLib app)
    {
        // From the strategy list, focus returns to the character column, whose selector is
        // re-initialised over player_max+1 rows with the cursor kept on selSys.
        if (app.selGrp != 0)
        {
            app.selGrp = 0;
            this.sel_ctrl_sub_init(app, 0, app.selSys, app.player_max + 1, 1, 1);
        }
        else
        {
            // From the character column the screen closes, with selSys set to 1, the first
            // party-member row rather than 'Configure All'.
            app.selSys = 1;
            app.sftKeyChg2 = 0;
            app.sub_cock_draw_cancel_flg = 0;
            app.menu_title = "STRATEGY";
            kill_menu();
        }
    }

    /// <summary>
    /// Puts the strategy cursor on the tactic the selected row already uses and scrolls the 5-row
    /// window to show it.
    /// </summary>
    private void tactics_cur_init(GameLib app)
    {
        // Row 0 ('Configure All') has no single stored tactic, so the cursor starts at entry 0.
        if (app.selSys == 0)
        {
            app.itemIdx = 0;
        }
        else
        {
            app.itemIdx = app.scr_hensu[0x3f5 + app.scr_hensu[0x10d + (app.selSys - 1)]];
        }
        // Keeps itemIdx inside itemIdxSta..itemIdxSta+4: itemIdx 7 with itemIdxSta 0 moves the
        // start to 3, showing 3..7; an itemIdx above the window's start is left alone, one below
        // it becomes the first visible row.
        if (app.itemIdx >= (app.itemIdxSta + 5))
        {
            app.itemIdxSta = (app.itemIdx - 5) + 1;
        }
        else if (app.itemIdx < app.itemIdxSta)
        {
            app.itemIdxSta = app.itemIdx;
        }
        // The drag control gets the same 0x20c x 0x62 rows, 5 visible, and the corrected start, so
        // dragging begins from what is drawn.
        this.drag_button_init(0, 1, 0x20c, 0x62, app.have_item_list_max, 5, 1, app.itemIdxSta);
    }

    /// <summary>
    /// Works in two calls: with show_chr_sel 0 it only switches to choosing a party member; once
    /// show_chr_sel is set, the next call opens the equipment screen for show_chr.
    /// </summary>
    private void menu_soubi_init(GameLib app)
    {
        if (app.show_chr_sel == 0)
        {
            app.sftKeyChg = 3;
            app.sftKeyChg2 = 0;
            app.show_chr_sel = 1;
            // -17 is ~0x10, so only bit 0x10 of mnuFlg is cleared.
            app.mnuFlg &= -17;
            // The member selector spans player_max entries, with no 'all' row as on the tactics
            // screen.
            this.sel_ctrl_sub_init(app, 1, app.show_chr, app.player_max, 1, 1);
        }
        else
        {
            app.show_equ_sel = 0;
            app.selEqu = 0;
            app.selAsk = 0;
            app.genCnt = 0;
            // The cursor covers four entries: slots 0..2 and the 'Optimize' button as 3.
            this.sel_ctrl_init(app, 0, app.selEqu, 4);
            int btype = app.scr_hensu[0x10d + app.show_chr];
            app.sub_cock_draw_cancel_flg = 1;
            // btype is the shown member's character id; menu_soubi_draw shows 'Now Loading' in
            // place of the portrait while menu_stat_img_set_flg is nonzero.
            this.menu_stat_img_set(app, btype);
            // Images 0x22 and 8 are the two icon sheets menu_soubi_draw cuts 72x72 icons from;
            // menu_soubi_ret deletes them.
            this.image_ptn_set_name_png(app, "set", 0x22, null, -1, 8, 120);
            this.image_ptn_set_name_png(app, "set", 8, null, -1, 15, 120);
            app.menu_title = "EQUIPMENT";
            add_menu(new gameSystem.Delegate(this.menu_soubi_ctrl), new gameSystem.Delegate(this.menu_soubi_draw), new gameSystem.Delegate(this.menu_soubi_ret));
        }
    }

    private void menu_soubi_ctrl(GameLib app)
    {
        int num2;
        // genCnt climbs by 20 per call, reaching 100 from 0 in five calls; switching member resets
        // it to 0.
        if (app.genCnt < 100)
        {
            app.genCnt += 20;
        }
        // Bit 0x80000 of mnuFlg marks the 'Optimize' dialog as open; without it, input goes to the
        // slots and member switching.
        if ((app.mnuFlg & 0x80000) == 0)
        {
            // num2 turns touch input into key actions: 1 confirm, 2 previous member, 3 next
            // member.
            num2 = 0;
            // Touch keys are read only when none of the bits in mask 1225 are held in joyCnt.
            if ((app.joyCnt & 1225L) == 0L)
            {
                if ((app.joyTrg & 0xf000L) != 0L)
                {
                    int idx = get_sc_key_idx(app.joyTrg & 0xf000L);
                    // Tapping another slot moves the cursor, tapping 'Optimize' (3) confirms at
                    // once, and tapping the slot already under the cursor confirms it.
                    if (app.selEqu != idx)
                    {
                        app.selEqu = idx;
                        this.sel_ctrl_init(app, 0, app.selEqu, 4);
                        if (app.selEqu == 3)
                        {
                            num2 = 1;
                        }
                        else
                        {
                            this.snd_req_sub(app, 13, 1);
                        }
                    }
                    else
                    {
                        num2 = 1;
                    }
                }
                else if ((app.joyTrg & _KEY_DIR_SC_UP) != 0L)
                {
                    num2 = 2;
                }
                else if ((app.joyTrg & _KEY_DIR_SC_DN) != 0L)
                {
                    num2 = 3;
                }
            }
            // On confirm, slots 0..2 open the item picker, while 'Optimize' opens the dialog at
            // its first question with 'All members' (selOdr 1) preselected.
            if (((app.joyTrg & 0x400L) != 0L) || (num2 == 1))
            {
                this.snd_req_sub(app, 14, 1);
                if (app.selEqu < 3)
                {
                    this.menu_soubi_sub_init(app);
                }
                else
                {
                    app.selAsk = 1;
                    app.selOdr = 1;
                    app.mnuFlg |= 0x80000;
                }
            }
            else if (((app.joyCnt & 0xc0L) != 0L) || (num2 >= 2))
            {
                if (app.player_max > 1)
                {
                    this.snd_req_sub(app, 13, 1);
                    if (((app.joyCnt & 0x80L) != 0L) || (num2 == 2))
                    {
                        app.show_chr--;
                        if (app.show_chr < 0)
                        {
                            app.show_chr = (sbyte)(app.player_max - 1);
                        }
                    }
                    else
                    {
                        app.show_chr++;
                        if (app.show_chr >= app.player_max)
                        {
                            app.show_chr = 0;
                        }
                    }
                    // The new member's portrait is requested and genCnt restarts so the panel
                    // fades in again.
                    this.menu_stat_img_set(app, app.scr_hensu[0x10d + app.show_chr]);
                    app.genCnt = 0;
                }
            }
            else
            {
                // With no other input, sel_ctrl moves the cursor over the four entries set by
                // sel_ctrl_init.
                app.selEqu = this.sel_ctrl(app);
            }
        }
        else
        {
            // Dialog mode: selAsk 1 asks whose gear to optimize, and selAsk 2 shows the result.
            num2 = 0;
            if ((app.joyCnt & 1225L) == 0L)
            {
                if (app.selAsk == 1)
                {
                    if ((app.joyTrg & 0x180000L) != 0L)
                    {
                        // Subtracting 7 from the key index gives the choice number compared with
                        // selOdr.
                        int num3 = get_sc_key_idx(app.joyTrg & 0x180000L) - 7;
                        if (app.selOdr != num3)
                        {
                            app.selOdr = num3;
                            // In touch mode, a first tap on a choice both selects and confirms it;
                            // otherwise it only moves the cursor with sound 13.
                            if (this.touch_mode == 0)
                            {
                                this.snd_req_sub(app, 13, 1);
                            }
                            else
                            {
                                num2 = 1;
                            }
                        }
                        else
                        {
                            num2 = 1;
                        }
                    }
                }
                else if ((app.joyTrg & 0x200000L) != 0L)
                {
                    num2 = 1;
                }
            }
            // Mask 0x500 covers confirm (0x400) and cancel (0x100); confirm is tested first, so it
            // wins if both arrive together.
            if (((app.joyTrg & 0x500L) != 0L) || (num2 != 0))
            {
                if (((app.joyTrg & 0x400L) != 0L) || (num2 != 0))
                {
                    this.snd_req_sub(app, 14, 1);
                    if (app.selAsk == 1)
                    {
                        // selOdr 1 runs saikyou_soubi_set for every member from slot 0 to
                        // player_num_get-1, and selOdr 0 runs it for the shown member only; either
                        // way the dialog moves on to the result message.
                        if (app.selOdr != 0)
                        {
                            for (int j = 0; j < player_num_get(app); j++)
                            {
                                int btype = app.scr_hensu[0x10d + j];
                                saikyou_soubi_set(app, btype, 0);
                            }
                        }
                        else
                        {
                            int btype = app.scr_hensu[0x10d + app.show_chr];
                            saikyou_soubi_set(app, btype, 0);
                        }
                        app.selAsk = 2;
                    }
                    else if (app.selAsk == 2)
                    {
                        // Confirming the result message closes the dialog (-524289 is ~0x80000)
                        // and resets the dialog and list indices.
                        app.mnuFlg &= -524289;
                        app.selAsk = 0;
                        app.selOdr = 0;
                        app.sftKeyChg2 = 0x15;
                        app.itemIdx = 0;
                        app.itemIdxSta = 0;
                        app.item_use_mode = 0;
                    }
                }
                else if ((app.joyTrg & 0x100L) != 0L)
                {
                    this.snd_req_sub(app, 15, 1);
                    // Cancel only clears the dialog flag; selAsk and selOdr are set afresh when
                    // the dialog is reopened.
                    app.mnuFlg &= -524289;
                }
                app.cptDrw |= 2;
            }
            else if (((app.joyCnt & 9L) != 0L) && (app.selAsk == 1))
            {
                this.snd_req_sub(app, 13, 1);
                app.selOdr = (app.selOdr + 1) & 1;
            }
        }
    }

    private void menu_soubi_draw(GameLib app)
    {
        // Portrait pattern per character id; num3 indexes it directly, so the lookup covers ids
        // 0..6.
        int[] numArray = new int[] { 609, 0x27f, 0x2c7, 0x2e5, 0x303, 0x321, 0x35b };
        int[] numArray2 = new int[] { 200, 0xc9, 0xca, 0xcb };
        // Each row holds three scr_hensu block bases that are summed per character for one stat;
        // rows 0 and 1 use the same bases as the attack and defense totals below.
        int[][] numArray3 = new int[][] {
            new int[] { 474, 562, 928 },
            new int[] { 490, 570, 936 },
            new int[] { 498, 586, 952 },
            new int[] { 506, 578, 944 } };
        int num17;
        int num2 = app.scr_hensu[0x10d + app.show_chr];
        int num3 = num2;
        if (menu_stat_img_set_flg != 0)
        {
            this.__setColor(app, 0xffffff);
            this.setHutiColor(app, 0);
            this.drawString_sub(app, "Now Loading", 0xbc, 300, 5);
        }
        else
        {
            // The portrait is bottom-aligned at y = 640 minus its height.
            this.menu_bup_draw(app, 0, 640 - this.get_ptn_height(app, numArray[num3]), num3, 100);
        }
        // Dark backing for the stat panel, with 20 px gradients fading in at its left edge and out
        // at its right.
        this.fillRectRGB(0x7d, 0x1d2, 0x1fe, 90, -1090519040, 0, 1);
        this.fillRectGradationRGB(0x69, 0x1d2, 20, 90, 0, 0, 0, 0x4b, 1);
        this.fillRectGradationRGB(0x27b, 0x1d2, 20, 90, 0, 0, 0x4b, 0, 1);
        int num4 = 0x20;
        for (num17 = 0; num17 < 2; num17++)
        {
            for (int j = 0; j < 3; j++)
            {
                this.draw_ptn_sub(app, 0xbc, 150 + (j * 170), 0x1f0 + (num17 * 50), num4, 100, 0);
            }
        }
        // Four stats, two per column: column num5/2 gives x 150 or 320 and row num5%2 gives a y
        // offset of 0 or 50, so num5 3 lands at x 320, y 0x1d7+50.
        int num5 = 0;
        while (num5 < 4)
        {
            this.draw_ptn(app, 0x8b + num5, 150 + (num5 / 2) * 170, 0x1d7 + ((num5 % 2) * 50));
            int num6 = (app.scr_hensu[numArray3[num5][0] + num2] + app.scr_hensu[numArray3[num5][1] + num2]) + app.scr_hensu[numArray3[num5][2] + num2];
            // Each stat total is clamped to 9999 before drawing.
            if (num6 > 0x270f)
            {
                num6 = 0x270f;
            }
            this.draw_kazu(app, num6, 1, 0x11c + ((num5 / 2) * 170), 0x1dd + ((num5 % 2) * 50));
            num5++;
        }
        this.draw_ptn(app, 0x90, 490, 0x1d7);
        // Attack is stat row 0's sum plus the weapon's strength; weapon ids start at 50, so
        // wep_str_tbl is read at id-50, and an id below 50 adds nothing. Unlike the four stats,
        // this total is not clamped.
        int num7 = (app.scr_hensu[0x1da + num2] + app.scr_hensu[0x232 + num2]) + app.scr_hensu[0x3a0 + num2];
        if (app.scr_hensu[0x202 + num2] >= 50)
        {
            num7 += this.wep_str_tbl[app.scr_hensu[0x202 + num2] - 50];
        }
        this.draw_kazu(app, num7, 1, 0x270, 0x1dd);
        this.draw_ptn(app, 0x91, 490, 0x209);
        num7 = (app.scr_hensu[490 + num2] + app.scr_hensu[570 + num2]) + app.scr_hensu[0x3a8 + num2];
        // Defense likewise adds amr_def_tbl[id-150] when the armor id is 150 or more.
        if (app.scr_hensu[0x20a + num2] >= 150)
        {
            num7 += this.amr_def_tbl[app.scr_hensu[0x20a + num2] - 150];
        }
        this.draw_kazu(app, num7, 1, 0x270, 0x20f);
        this.fillRectRGB(-this.screen_ofx, 560, this.screen_width, 80, -1090519040, 0, 1);
        // The bottom bar explains the slot under the cursor, or the 'Optimize' button when selEqu
        // is 3.
        if (app.selEqu < 3)
        {
            // soubi_idx_tbl gives each slot's scr_hensu base; an id below 50 means the slot is
            // empty.
            int idx = app.scr_hensu[this.soubi_idx_tbl[app.selEqu] + num2];
            if (idx >= 50)
            {
                this.__setColor(app, 0xfffe00);
                if (japan)
                {
                    this.drawStringCenter(item_nam_tbl[idx], 480, 560);
                }
                else
                {
                    this.drawStringCenter(e_item_nam_tbl[idx], 480, 560);
                }
                this.__setColor(app, 0xffffff);
                // Descriptions exist only for ids below 0x127, two lines each at idx*2 and
                // idx*2+1; id 60, for example, reads entries 120 and 121.
                if (idx < 0x127)
                {
                    if (japan)
                    {
                        this._code_drawString2(app, item_setumei_tbl[idx << 1], 480, 0x24a, 0, 1);
                        this._code_drawString2(app, item_setumei_tbl[(idx << 1) + 1], 480, 610, 0, 1);
                    }
                    else
                    {
                        this._code_drawString2(app, e_item_setumei_tbl[idx << 1], 480, 0x24a, 0, 1);
                        this._code_drawString2(app, e_item_setumei_tbl[(idx << 1) + 1], 480, 610, 0, 1);
                    }
                    this.__setColor(app, 0xffffff);
                    // Only slot 0 shows ATK and slot 1 DEF, while slot 2 gets text only; {0,3}
                    // pads the value to three characters, e.g. 'ATK 45'.
                    if (app.selEqu == 0)
                    {
                        string sStr = string.Format("ATK{0,3}", this.wep_str_tbl[idx - 50]);
                        this.drawStringCenter(sStr, 0x38e + this.disp_size_ofs, 0x234);
                    }
                    else if (app.selEqu == 1)
                    {
                        string str2 = string.Format("DEF{0,3}", this.amr_def_tbl[idx - 150]);
                        this.drawStringCenter(str2, 0x38e + this.disp_size_ofs, 0x234);
                    }
                }
            }
            else
            {
                this.__setColor(app, 0xffffff);
                if (japan)
                {
                    this.drawStringCenter("何も装備されていません。", 480, 0x250);
                }
                else
                {
                    this.drawStringCenter("Nothing equipped.", 480, 0x250);
                }
            }
        }
        else
        {
            this.__setColor(app, 0xffffff);
            if (japan)
            {
                this.drawStringCenter("装備を最強にします。", 480, 0x250);
            }
            else
            {
                this.drawStringCenter("Optimizes gear", 480, 0x250);
            }
        }
        // btype here is just the slot boxes' x position, 0x179.
        int btype = 0x179;
        this.__setColor(app, 0xffffff);
        for (int i = 0; i < 3; i++)
        {
            // Slot boxes stack 120 px apart from y 0x76: 118, 238, 358.
            int num15 = 0x76 + (i * 120);
            num4 = 0x20;
            this.__setColor(app, 0xffffff);
            this.setHutiColor(app, 0);
            if (i == app.selEqu)
            {
                num4 = 0x4040;
            }
            // Key ids 0xc..0xe for the slots and 15 for 'Optimize' correspond to joyTrg bits
            // 12..15, the 0xf000 mask menu_soubi_ctrl reads; while the dialog is open, the slots
            // register 0 instead.
            this.draw_win_cur_area(app, btype, num15, 470, 100, num4, (app.mnuFlg & 0x80000) == 0 ? ((long)(0xcL + i)) : ((long)0L));
            this.draw_ptn(app, numArray2[i], btype, num15);
            num17 = app.scr_hensu[this.soubi_idx_tbl[i] + num2];
            if (num17 >= 50)
            {
                // Icons below 0xc4 (196) come from sheet 0x22, the rest from sheet 8 after
                // subtracting 196; both sheets are 14 cells wide at 73 px pitch with 72 px icons,
                // so icon 30 is cut from column 2, row 2 at (146,146).
                int idx = this.item_icon_tbl[num17];
                if (idx < 0xc4)
                {
                    this.SprReqSub(this.shared_data.all_img[0x22], btype + 60, num15 + 15, (idx % 14) * 0x49, (idx / 14) * 0x49, 0x48, 0x48, 0, 0, 100, 100, 0, -1, 0, 100, 100);
                }
                else
                {
                    idx -= 0xc4;
                    this.SprReqSub(this.shared_data.all_img[8], btype + 60, num15 + 15, (idx % 14) * 0x49, (idx / 14) * 0x49, 0x48, 0x48, 0, 0, 100, 100, 0, -1, 0, 100, 100);
                }
                if (japan)
                {
                    this.drawString_sub(app, item_nam_tbl[num17], btype + 140, num15 + 0x22, 4);
                }
                else
                {
                    this.drawString_sub(app, e_item_nam_tbl[num17], btype + 140, num15 + 0x22, 4);
                }
            }
            else if (japan)
            {
                this.drawString_sub(app, "未装備", btype + 140, num15 + 0x22, 4);
            }
            else
            {
                this.drawString_sub(app, "Not equipped", btype + 140, num15 + 0x22, 4);
            }
        }
        int num11 = 3;
        int num18 = 0x76 + (num11 * 120);
        num4 = 0x20;
        this.__setColor(app, 0xffffff);
        this.setHutiColor(app, 0);
        // The 'Optimize' box keeps a dim cursor (0x40) while its dialog is open.
        if (app.selEqu == 3)
        {
            if ((app.mnuFlg & 0x80000) == 0)
            {
                num4 = 0x4040;
            }
            else
            {
                num4 = 0x40;
            }
        }
        this.draw_win_cur_area(app, 0x2a5, num18, 170, 70, num4, 15L);
        if (japan)
        {
            this.drawString_sub(app, "最強", 0x2fa, num18 + 0x22 - 15, 5);
        }
        else
        {
            this.drawString_sub(app, "Optimize", 0x2fa, num18 + 0x22 - 15, 5);
        }
        // Member-switch arrows appear only with more than one member, matching the check in
        // menu_soubi_ctrl; key ids 0x2c and 0x2d sit over the arrow images.
        if (app.player_max > 1)
        {
            int num13 = this.get_ptn_width(app, 0xbd);
            int num14 = this.get_ptn_height(app, 0xbd);
            this.draw_ptn(app, 0xbd, -this.disp_size_ofs, 0xd5);
            sys_key_req(0x2c, -this.disp_size_ofs, 0xd5, num13, num14, 1, 2);
            this.draw_ptn(app, 190, 0x36a + this.disp_size_ofs, 0xd5);
            sys_key_req(0x2d, 0x36a + this.disp_size_ofs, 0xd5, num13, num14, 1, 2);
        }
        // The dialog overlay is drawn last, so it covers the slot boxes.
        if ((app.mnuFlg & 0x80000) != 0)
        {
            this.window_draw3(app, 80, 160, 800, 320, 8);
            this.__setColor(app, 0xffffff);
            if (app.selAsk == 1)
            {
                if (japan)
                {
                    this.drawStringCenter("誰の装備を最強にしますか?", 480, 180);
                }
                else
                {
                    this.drawStringCenter("Optimize whose gear?", 480, 180);
                }
                for (int k = 0; k < 2; k++)
                {
                    num18 = 220 + (k * 120);
                    num4 = 0x20;
                    this.__setColor(app, 0xffffff);
                    int mode = 1;
                    // The choice under selOdr is highlighted only when sys_save[0x1f] is nonzero;
                    // key ids 0x13 and 0x14 correspond to joyTrg bits 19 and 20, the 0x180000 mask
                    // read for these choices.
                    if ((k == app.selOdr) && (app.sys_save[0x1f] != 0))
                    {
                        num4 = 0x4040;
                        this.__setColor(app, 0xffff00);
                        this.setHutiColor(app, 0);
                        mode |= 4;
                    }
                    this.draw_win_cur_area(app, 0xd7, num18, 0x212, 100, num4, (long)(0x13 + k));
                    if (k == 0)
                    {
                        this.drawString_sub(app, get_chr_name(app, app.scr_hensu[0x10d + app.show_chr]), 480, num18 + 0x24, mode);
                    }
                    else if (japan)
                    {
                        this.drawString_sub(app, "全　員", 480, num18 + 0x24, mode);
                    }
                    else
                    {
                        this.drawString_sub(app, "All members", 480, num18 + 0x24, mode);
                    }
                }
            }
            else if (app.selAsk == 2)
            {
                if (japan)
                {
                    if (app.selOdr == 1)
                    {
                        this.drawStringCenter("全員の装備を最強にしました", 480, 0x134);
                    }
                    else
                    {
                        this.drawStringCenter("装備を最強にしました", 480, 0x134);
                    }
                }
                else if (app.selOdr == 1)
                {
                    this.drawStringCenter("All members' gear has been optimized", 480, 0x134);
                }
                else
                {
                    this.drawStringCenter("Optimized gear", 480, 0x134);
                }
                // The prompt icon bobs 0..4 px as sysTim/4 cycles modulo 5.
                this.draw_ptn(app, 0xc4, 790, 0x198 + ((app.sysTim / 4) % 5));
                // Key id 0x15 covers the whole screen and corresponds to bit 21 (0x200000), which
                // menu_soubi_ctrl treats as confirming the message.
                sys_key_req(0x15, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
            }
            app.clrDrw |= 0x80000;
        }
    }

    private void menu_soubi_ret(GameLib app)
    {
        // With the dialog open, back only closes it.
        if ((app.mnuFlg & 0x80000) != 0)
        {
            app.mnuFlg &= -524289;
        }
        else
        {
            // Otherwise it returns to member selection with the cursor on show_chr, frees this
            // screen's images, including both icon sheets from menu_soubi_init, and pops the menu.
            app.sftKeyChg2 = 0;
            app.show_chr_sel = 1;
            app.genCnt = 0;
            this.sel_ctrl_sub_init(app, 1, app.show_chr, app.player_max, 1, 1);
            this.image_delete(app, 4);
            this.image_delete(app, 0x22);
            this.image_delete(app, 8);
            app.sub_cock_draw_cancel_flg = 0;
            app.menu_title = "MENU";
            kill_menu();
        }
    }

    /// <summary>
    /// Opens the item picker for slot selEqu of the shown member; soubi_list_set fills the list for
    /// that character and slot, and the list starts at the top.
    /// </summary>
    private void menu_soubi_sub_init(GameLib app)
    {
        app.joy_wait = 5L;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.genCnt = 0;
        app.show_equ_sel = 1;
        this.soubi_list_set(app, app.scr_hensu[0x10d + app.show_chr], app.selEqu);
        add_menu(new gameSystem.Delegate(this.menu_soubi_sub_ctrl), new gameSystem.Delegate(this.menu_soubi_sub_draw), new gameSystem.Delegate(this.menu_soubi_sub_ret));
    }

    private void menu_soubi_sub_ctrl(GameLib app)
    {
        int num2;
        // num3 is 0 for no touch action, 1 for confirm, and 2 when touch moved the cursor this
        // call, which also keeps item_csr_ctrl2 from running below.
        int num3 = 0;
        if ((app.joyCnt & 1225L) == 0L)
        {
            // Touch rows and paging are read only while genCnt is 0; otherwise only key bit 0x1000
            // confirms.
            if (app.genCnt == 0)
            {
                if ((app.joyTrg & 0x1fffff000L) != 0L)
                {
                    // The key index is added to itemIdxSta to turn a visible row into a list
                    // index.
                    int num4 = app.itemIdxSta + get_sc_key_idx(app.joyTrg & 0x1fffff000L);
                    // A first tap moves the cursor, and a second tap on the same row confirms, but
                    // only when the list has entries.
                    if (app.itemIdx != num4)
                    {
                        this.snd_req_sub(app, 13, 1);
                        app.itemIdx = num4;
                        num3 = 2;
                    }
                    else if (app.have_item_list_max > 0)
                    {
                        num3 = 1;
                    }
                }
                else if ((app.joyTrg & _KEY_DIR_SC_UP) != 0L)
                {
                    this.snd_req_sub(app, 13, 1);
                    // Page moves use a page of 0x15 (21) rows.
                    menu_page_up(ref app.itemIdxSta, ref app.itemIdx, app.have_item_list_max, 0x15);
                }
                else if ((app.joyTrg & _KEY_DIR_SC_DN) != 0L)
                {
                    this.snd_req_sub(app, 13, 1);
                    menu_page_down(ref app.itemIdxSta, ref app.itemIdx, app.have_item_list_max, 0x15, 7);
                }
            }
            else if ((app.joyTrg & 0x1000L) != 0L)
            {
                num3 = 1;
            }
        }
        if (((app.joyTrg & 0x400L) != 0L) || (num3 == 1))
        {
            // Equipping needs a non-empty list and either an entry equal to 9999 or selEqu below
            // 4; when entered from menu_soubi_ctrl, selEqu is at most 2.
            if ((app.have_item_list_max > 0) && ((app.have_item_list[app.itemIdx] == 0x270f) || (app.selEqu < 4)))
            {
                this.snd_req_sub(app, 14, 1);
                num2 = 1;
                app.ret_sel_flg = 0;
                if (num2 != 0)
                {
                    // item_soubi puts the chosen entry into slot selEqu of the shown character;
                    // the list is then rebuilt and the picker pops back to the equipment screen.
                    item_soubi(app, app.selEqu, app.have_item_list[app.itemIdx], app.scr_hensu[0x10d + app.show_chr], -1, 0);
                    this.soubi_list_set(app, app.scr_hensu[0x10d + app.show_chr], app.selEqu);
                    app.itemIdx = 0;
                    app.itemIdxSta = 0;
                    app.joy_wait = 5L;
                    app.show_equ_sel = 0;
                    kill_menu();
                }
            }
        }
        else if ((num3 == 0) && (app.genCnt == 0))
        {
            // Without a touch action, item_csr_ctrl2 moves the cursor over have_item_list_max
            // entries.
            this.item_csr_ctrl2(app, 3, app.have_item_list_max, 7);
        }
    }
}
