/*
 * Applies and removes gem (jewel) effects on per-character script variables, and runs the status,
 * strategy and tactics menu screens. Each screen opens through an init method that passes its
 * control, draw and return delegates to add_menu. The control method reads joyCnt, joyTrg and
 * touch-key bits and updates selection fields on app. The draw method renders from those fields
 * and from scr_hensu, and the return method either steps back within the screen or calls
 * kill_menu. All screens share app.selSys, selGrp, itemIdx and itemIdxSta, so each init and return
 * resets the ones it depends on. Per-character data are found by taking the character index stored
 * at scr_hensu[269 + party slot] and adding it to a base offset.
 */
using UnityEngine;
using System;

public partial class gameSystem {

    /* ============================================================ */
    // 宝玉装備効果処理
    /* ------------------------------------------------------------ */
    void jewel_efe_set(
        GameLib app,
        int chr,
        int jewel_sel_no,
        int mode) {	// mode: 0=発動 1=解除
        /* mode=0の時は発動、そうでない時は解除 */
        int i;
        // Column 0 of a jewel_efe_tbl row holds the effect kind that the switch dispatches on, so
        // effect data start at column ps = 1.
        int p, ps = 1;
        // Indexed by target hero d (0 or 1). The flag slot for character chr is base + chr * 3, so
        // chr 2 with d 1 uses scr_hensu[880].
        int[] hero_name_okuri_flg_idx = {
            873, 874
            //ヒーローの名前が送られて判定が効いてる事が有るかのフラグ*ヒーローの名前が送られたと言う情報)
        };
        // The bond value slot is base + chr, so chr 2 with d 1 uses scr_hensu[460].
        int[] syougou_name_idx_tbl = {
            450, 458
            //ヒーローの称号（送られた物）
        };
        int c, d;
        int up2;
        // Row d holds the two jewel item numbers tied to hero d. On release they are checked from
        // the last column back, so the later item's value wins.
        int[,] huhen_1 = {{200, 201}, {203, 204}};
        // Kind 0 is a hero bond, 1 is a list of stat pairs, 2 has no effect and 3 raises all
        // stats; any other kind does nothing.
        switch (jewel_efe_tbl[jewel_sel_no][0])
        {
            case 0:
                //ヒーロー専用
                d = jewel_efe_tbl[jewel_sel_no][ps];  //対象のHERO
                c = jewel_efe_tbl[jewel_sel_no][ps + 1];  //効果（絆効果）
                // On equip, the first bond for this hero sets the flag slot to d and the value
                // slot to c. Later bonds only raise the value, so it holds the highest c among the
                // equipped jewels: with value 2, equipping c 3 gives 3, then c 1 leaves 3. Any
                // mode other than 0 takes the release path.
                if (mode == 0)
                    //装備の時
                    if (app.scr_hensu[hero_name_okuri_flg_idx[d] + chr * 3] == -1) {
                        //絆ボーナスがない場合
                        app.scr_hensu[hero_name_okuri_flg_idx[d] + chr * 3] = (short)d;
                        app.scr_hensu[syougou_name_idx_tbl[d] + chr] = (short)c;
                    } else {
                        //既に絆ボーナスが有る場合（絆が上位だったら更新）
                        if (app.scr_hensu[syougou_name_idx_tbl[d] + chr] < c)
                            app.scr_hensu[syougou_name_idx_tbl[d] + chr] = (short)c;
                    }
                else {
                    //解除の時
                    up2 = 0;
                    p = huhen_1.GetLength(1);
                    // Release rebuilds the bond from the jewels of hero d that chk_jewel_set still
                    // reports for chr. The first positive result, scanning from the back, supplies
                    // c from column 2 of that jewel's row (item number minus 200).
                    for (i = p - 1; i > -1; i--) {
                        up2 = chk_jewel_set(app, chr, huhen_1[d, i], 0);  //キャラが更にd番目のHEROの宝玉を装備しているかを確認
                        if (up2 > 0) {
                            c = jewel_efe_tbl[huhen_1[d, i] - 200][2];
                            break;
                        }
                    }
                    // With none left, the flag returns to -1, the "no bond" marker tested on
                    // equip, and the value returns to 0.
                    if (up2 == 0) {
                        app.scr_hensu[hero_name_okuri_flg_idx[d] + chr * 3] = -1;
                        app.scr_hensu[syougou_name_idx_tbl[d] + chr] = 0;
                    } else {
                        app.scr_hensu[syougou_name_idx_tbl[d] + chr] = (short)c;
                    }

                }
                break;

            case 1:
                //能力的な事言う宝玉
                for (; ps < jewel_efe_tbl[jewel_sel_no].Length; ps = ps + 2) {
                    d = jewel_efe_tbl[jewel_sel_no][ps + 1];
                    // Only mode 1 negates, so release subtracts exactly the amounts that equipping
                    // added.
                    if (mode == 1) {
                        d *= -1;
                    }
                    stat_add_set(app, chr, jewel_efe_tbl[jewel_sel_no][ps], d, 1);
                }
                break;

            case 2:
                break;

            case 3:
                // The same call is made for both modes; mode is not consulted for kind 3.
                all_stat_add(app, chr, 0);  //全パラメータ上昇
                break;
        }
    }
    /// <summary>
    /// Maps an item number, counted from 200, to its table row and returns -1 when para_idx is past
    /// the end of that row. For example, jewel 203 with para_idx 2 reads jewel_efe_tbl[3][2].
    /// </summary>
    int jewe_efe_data_get(GameLib app, int jewel_no, int para_idx) {
        int ret = -1;
        jewel_no -= 200;
        if (para_idx < jewel_efe_tbl[jewel_no].Length)
            ret = jewel_efe_tbl[jewel_no][para_idx];
        return ret;
    }
    /// <summary>
    /// Converts the item number to a row index, which is then passed to set_jewel and
    /// jewel_efe_set. It stores rotate 1-based and packs the slot word with pos in the low 6 bits,
    /// the row above them, and rotate shifted by KEY_DIR_1, then applies the effect with mode 0.
    /// For example, row 3 at pos 5 gives (3 &lt;&lt; 6) | 5 = 197 plus the rotate bits, truncated
    /// to short.
    /// </summary>
    void jewel_soubi(GameLib app, int chr, int jewel_no, int pos, int rotate) {
        jewel_no -= 200;
        rotate++;
        set_jewel(app, chr, pos, jewel_no);
        app.scr_hensu[gem_equ_idx_tbl[chr]] = (short)((rotate << KEY_DIR_1) | (jewel_no << 6 | pos));
        jewel_efe_set(app, chr, jewel_no, 0);
    }
    /// <summary>
    /// Works in two steps. The first call (show_chr_sel 0) opens a character picker over player_max
    /// and clears bit 4 of mnuFlg. A later call, once a character is chosen, loads the portrait and
    /// pushes the status delegates.
    /// </summary>
    void menu_stat_init(GameLib app) { //ステータス初期化
        if (app.show_chr_sel == 0) {
            app.sftKeyChg = 3;
            app.sftKeyChg2 = 0;
            app.show_chr_sel = 1;
            app.mnuFlg &= ~(1 << 4);
            sel_ctrl_sub_init(app, 1, app.show_chr, app.player_max, 1, 1);
        } else {
            // Character index for the shown party slot.
            int p = app.scr_hensu[269 + app.show_chr];

            app.selGrp = 0;
            app.genCnt = 0;
            app.sub_cock_draw_cancel_flg = 1;

            menu_stat_img_set(app, p);

            app.menu_title = "STATUS";
            add_menu(new Delegate(menu_stat_ctrl), new Delegate(menu_stat_draw), new Delegate(menu_stat_ret));
        }
    }
    void menu_stat_ctrl(GameLib app) { //ステータス制御
        int p;
        int tch_chk_flg = 0;
        int goto_info = 0;

        // All input is ignored while scr_hensu[305] is 1.
        if (app.scr_hensu[305] == 1)
            return;

        // genCnt climbs by KEY_DIR_8 until it reaches at least 100. It is reset to 0 on init and
        // on every character change.
        if (app.genCnt < 100)
            app.genCnt += KEY_DIR_8;

        if (app.show_skill_flg == 0) { //ステータス表示中らへん
            if ((app.joyCnt & (_KEY_DIR_SELECT | DEF_KEY_MOVE)) == 0) {
                // A touch on one of the two list buttons moves the highlight to it. In touch mode
                // the same touch also confirms; with touch_mode 0 it only plays a sound. Touching
                // the button that is already highlighted always confirms, through tch_chk_flg.
                if ((app.joyTrg & (1 << KEY_DIR_SC_UP | 1 << KEY_DIR_SC_DN)) != 0) {
                    p = get_sc_key_idx(app.joyTrg & (1 << KEY_DIR_SC_UP | 1 << KEY_DIR_SC_DN));
                    if (p != app.selSys) {
                        app.selSys = p;
                        if (touch_mode == 0)
                            snd_req_sub(app, KEY_DIR_1, 1);
                        else
                            tch_chk_flg = 1;
                    } else tch_chk_flg = 1;
                } else if ((app.joyTrg & _KEY_DIR_SC_UP) != 0) {
                    // The arrow buttons set goto_info 2 or 3, which takes the same path as the
                    // held keys below.
                    goto_info = 2;
                } else if ((app.joyTrg & _KEY_DIR_SC_DN) != 0) {
                    goto_info = 3;
                }
            }

            if (app.item_chg_flg == 0) {
                // While a move key is held, or an arrow is touched, this block returns before the
                // confirm check. joyCnt & 9 toggles selSys between 0 and 1; otherwise bits 128 and
                // 64 step show_chr backwards and forwards.
                if ((app.joyCnt & DEF_KEY_MOVE) != 0 ||
                    goto_info >= 2) {
                    if ((app.joyCnt & 9L) != 0) {
                        snd_req_sub(app, KEY_DIR_1, 1);
                        app.selSys = (app.selSys + 1) & 1;
                    } else if (player_num_get(app) > 1) {
                        snd_req_sub(app, KEY_DIR_1, 1);
                        if ((app.joyCnt & 128L) != 0 || goto_info == 2)
                        {
                            app.show_chr--;
                            // Wraps around the party: with 3 members, stepping back from slot 0
                            // gives -1 + 3 = 2.
                            if (app.show_chr < 0)
                                app.show_chr += (sbyte)player_num_get(app);
                        } else if ((app.joyCnt & 64L) != 0 || goto_info == 3)
                          {
                            app.show_chr++;
                            if (app.show_chr >= player_num_get(app))
                                app.show_chr -= (sbyte)player_num_get(app);
                        }
                        //ステータスの画像
                        menu_stat_img_set(app, app.scr_hensu[269 + app.show_chr]);

                        app.genCnt = 0;
                    }
                    // This return also happens with a single party member, so a held move never
                    // reaches the confirm code.
                    return;
                }
            }

            if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || tch_chk_flg == 1) {
                // show_skill_flg becomes 1 for Magic (selSys 0) or 2 for Skill (selSys 1). The
                // selection fields are reset because the list view reuses them.
                app.show_skill_flg = (sbyte)(1 + app.selSys);

                snd_req_sub(app, 14, 1);
                app.itemIdx = 0;
                app.itemIdxSta = 0;
                app.selGrp = 0;
                app.selSys = 0;	// 0に戻す
                app.have_item_list_max = 0;

                if (app.show_skill_flg == 1) {
                    app.menu_title = "MAGIC";
                    use_zoku_set(app, app.scr_hensu[269 + app.show_chr], 1);
                    use_skill_list_set(app, 1, app.scr_hensu[269 + app.show_chr], 2);
                    // When the list is opened by touch rather than by the select key and the magic
                    // list is not empty, focus goes straight to the list (selSys 1) instead of the
                    // group selector.
                    if ((app.joyTrg & _KEY_DIR_SELECT) == 0 && app.have_item_list_max > 0)
                        app.selSys = 1;
                    sel_ctrl_init(app, 1, app.selGrp, 3);
                } else {
                    app.menu_title = "SKILL";
                    // The magic list starts with group mask 1 and mode 2; the skill list uses mask
                    // 0x7 and mode 3.
                    use_skill_list_set(app, 0x7, app.scr_hensu[269 + app.show_chr], 3);
                }

                image_ptn_set_name_png(app, "set", KEY_DIR_22, null, -1, 9, KEY_ALL_WORK_IDX);

                return;
            }
        } else {
            if ((app.joyCnt & (_KEY_DIR_SELECT | DEF_KEY_MOVE)) == 0) {
                // Bits 0x70000000000 are the magic group tabs. selGrp is the touched index minus
                // KEY_DIR_16, the list is rebuilt with mask 1 << selGrp, and focus moves to the
                // list when it has entries. goto_info 1 skips the rest of the frame.
                if (app.show_skill_flg == 1 && (app.joyTrg & 0x70000000000L) != 0)
                  {
                    app.selGrp = get_sc_key_idx(app.joyTrg & 0x70000000000L) - KEY_DIR_16;
                    app.itemIdx = 0;
                    app.itemIdxSta = 0;
                    use_skill_list_set(app, (1 << app.selGrp), app.scr_hensu[269 + app.show_chr], 2);
                    sel_ctrl_init(app, 1, app.selGrp, 3);
                    app.selSys = 0;
                    if (app.have_item_list_max > 0)
                        app.selSys = 1;
                    snd_req_sub(app, 14, 1);
                    goto_info = 1;
                }

                if (goto_info == 0) {
                    if ((app.joyTrg & 0xFFFFFFF000L) != 0) {
                        // A row touch adds the visible row index to itemIdxSta: start 14 and third
                        // row (2) give itemIdx 16. If focus is still on the group selector,
                        // tch_chk_flg makes the block below move focus to the list.
                        p = app.itemIdxSta + get_sc_key_idx(app.joyTrg & 0xFFFFFFF000L);
                        if (app.itemIdx != p) {
                            app.itemIdx = p;
                            snd_req_sub(app, KEY_DIR_1, 1);
                        }
                        if (app.show_skill_flg == 1 && app.selSys == 0)
                            tch_chk_flg = 1;
                    } else if ((app.joyTrg & _KEY_DIR_SC_UP) != 0) {
                        snd_req_sub(app, KEY_DIR_1, 1);
                        menu_page_up(ref app.itemIdxSta, ref app.itemIdx, app.have_item_list_max, KEY_DIR_16);
                    } else if ((app.joyTrg & _KEY_DIR_SC_DN) != 0) {
                        snd_req_sub(app, KEY_DIR_1, 1);
                        menu_page_down(ref app.itemIdxSta, ref app.itemIdx, app.have_item_list_max, KEY_DIR_16, 7);
                    }
                }
            }

            if (goto_info == 0) {
                if (app.show_skill_flg == 1)
                  {
                    // In Magic, select or touch with a non-empty list only moves focus from the
                    // groups to the list and returns. With an empty list the code falls through.
                    if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || tch_chk_flg != 0)
                      {
                        if (app.have_item_list_max > 0) {
                            if (app.selSys == 0) {
                                snd_req_sub(app, 14, 1);
                                app.selSys = 1;
                            }
                            return;
                        }
                    }
                }

                // With focus on the groups, sel_ctrl returns the group; a change resets the cursor
                // and rebuilds the list. Otherwise item_csr_ctrl2 moves the list cursor.
                if (app.show_skill_flg == 1 && app.selSys == 0) {
                    p = app.selGrp;
                    app.selGrp = sel_ctrl(app);
                    if (p != app.selGrp) {
                        app.itemIdx = 0;
                        app.itemIdxSta = 0;
                        use_skill_list_set(app, (1 << app.selGrp), app.scr_hensu[269 + app.show_chr], 2);
                    }
                } else {
                    item_csr_ctrl2(app, 4, app.have_item_list_max, 7);
                }
            }
        }
    }

    void menu_stat_draw(GameLib app) { //ステータス画像のdraw
        int ofs, p, i, j, x, y, k, l, y2;
        // Strip size arguments are computed as width / 456 * 100, truncated: 93 gives 20 and 206
        // gives 45.
        int skill_line_y = 456;
        // Indexed by character index i to choose the portrait pattern.
        int[] sv_ptn = { 609, 639, 711, 741, 771, 801, 859 };
        // Each row gives three scr_hensu bases whose per-character values are summed. Row 0's
        // bases are repeated below for attack.
        int[][] sv_hensu = {
        new int[] {474, 562, 928},	//頭
        new int[] {490, 570, 936},	//体
        new int[] {498, 586, 952},	//足
        new int[] {506, 578, 944}	//ALL
    };
        int[][] levExpIdx = {	// levelとexpの配列添字
    new int[] {160, 896, 426},
    new int[] {161, 904, 434},
    new int[] {162, 912, 442}
};
        int[] equ_shoka_ptn = { 200, 201, 202, 203 };//各装備の文言ヘッダー
        string[] equ_shoka_nam = { "武　器", "防　具", "装　飾", "その他" };
        string[] equ_shoka_nam2 = { "Weapon", "Armor", "Acc.", "Other" };
        // Slot j is treated as equipped when limit_tbl[j] <= id < limit_tbl[j + 1]. For example,
        // armor covers 150 to 199 and accessories cover 200 to 263.
        int[] limit_tbl = {
        KEY_DIR_ANA_ALL,
        150,
        200,
        264,
    };
        string[] mnu_name_tbl = { "Magic", "Skill" };

        p = app.scr_hensu[269 + app.show_chr];

        menu_line_draw(app, 86, 100);
        if (app.show_skill_flg == 0) {
            //LEVEL
            i = p;
            // While menu_stat_img_set_flg is set, "Now Loading" replaces the portrait. The
            // portrait is bottom-aligned at y 640 by subtracting its height.
            if (menu_stat_img_set_flg != 0) {	// タッチで装備変更時のLoadingを抑止
                __setColor(app, 16777215);
                setHutiColor(app, 0);
                drawString_sub(app, "Now Loading", 188, 300, 5);
            }
            else {
                menu_bup_draw(app, 0, (640 - get_ptn_height(app, sv_ptn[i])), i, 100);
            }
            ofs = 326 + 0;
            y = 110;
            window_draw3(app, ofs, y, 546 - 0, 500, 8);
            draw_ptn_sub(app, 188, ofs + 4, y + 77, (int)(93.0f / (skill_line_y) * 100), 100, 0);
            draw_ptn(app, 134, ofs + 4, y + KEY_DIR_ANA_ALL3);//レベル表示帯
            // Level is stored zero-based and shown plus one.
            draw_kazu(app, app.scr_hensu[738 + i] + 1, 1, ofs + 79, y + 58);
            draw_ptn_sub(app, 188, ofs + 122, y + KEY_DIR_25, (int)(206.0f / (skill_line_y) * 100), 100, 0);
            __setColor(app, 16777215);
            setHutiColor(app, 0);
            setFont(0, KEY_DIR_22);
            drawString_sub(app, get_chr_name(app, i), ofs + 144, y + 5, 4);
            setFont(0, KEY_DIR_10);

            draw_ptn_sub(app, 188, ofs + 114, y + 77, (int)(203.0f / (skill_line_y) * 100), 100, 0);
            draw_ptn(app, 137, ofs + 114, y + KEY_DIR_ANA_ALL3);//HPバー
            // This value spans two slots, so it is read with sint_get at base + i * 2.
            draw_kazu(app, sint_get(app, app.scr_hensu, 808 + i * 2), 1, ofs + 301 - 2, y + 58);//最大HP表現
            draw_ptn_sub(app, 188, ofs + 337, y + 77, (int)(183.0f / (skill_line_y) * 100), 100, 0);
            draw_ptn(app, 138, ofs + 337, y + KEY_DIR_ANA_ALL3);
            // At a stored level of 98 or more, dashes replace the value at 746 + i * 2.
            if (app.scr_hensu[738 + i] < 98) {
                draw_kazu(app, sint_get(app, app.scr_hensu, 746 + i * 2), 1, ofs + 517 - 11, y + 58);
            }
            else {
                minus_draw(app, ofs + 517, y + 58, 6, 0, 0);
            }
            draw_ptn_sub(app, 188, ofs + KEY_DIR_8, y + 117, (int)(193.0f / (skill_line_y) * 100), 100, 0);
            draw_ptn(app, 135, ofs + KEY_DIR_8, y + 92);
            draw_kazu(app, app.scr_hensu[402 + i] + app.scr_hensu[546 + i] + app.scr_hensu[722 + i], 1, ofs + 197, y + 98);
            j = 0;
            // j becomes 1 when the three-source sum divided by 10 exceeds the value at 394 + i.
            // That flag changes how draw_kazu_img draws the second number. For example, a sum of
            // 250 against a stored 20 gives 25 > 20, so j is 1.
            if ((app.scr_hensu[402 + i] + app.scr_hensu[546 + i] + app.scr_hensu[722 + i]) / 10 > app.scr_hensu[394 + i]) j = 1;
            draw_ptn_sub(app, KEY_DIR_0, ofs + 197 - 60, y + 98, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
            draw_kazu_img(app, app.scr_hensu[394 + i], 1, ofs + 197 - 75, y + 98, j, 0);
            draw_ptn_sub(app, 188, ofs + KEY_DIR_8, y + 117 + KEY_DIR_28, (int)(193.0f / (skill_line_y) * 100), 100, 0);
            draw_ptn(app, 136, ofs + KEY_DIR_8, y + 92 + KEY_DIR_28);
            draw_kazu(app, app.scr_hensu[418 + i] + app.scr_hensu[554 + i] + app.scr_hensu[730 + i], 1, ofs + 197, y + 98 + KEY_DIR_28);
            j = 0;
            if ((app.scr_hensu[418 + i] + app.scr_hensu[554 + i] + app.scr_hensu[730 + i]) / 10 > app.scr_hensu[410 + i]) j = 1;
            draw_ptn_sub(app, KEY_DIR_0, ofs + 197 - 60, y + 98 + KEY_DIR_28, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
            draw_kazu_img(app, app.scr_hensu[410 + i], 1, ofs + 197 - 75, y + 98 + KEY_DIR_28, j, 0);
            for (j = 0; j < 4; ++j) {
                // Lays the four stats out in a 2 x 2 grid: j / 2 picks a column 160 px apart and j
                // % 2 picks the row. Each sum is capped at 9999.
                draw_ptn_sub(app, 188, ofs + 223 + (j / 2) * 160, y + 117 + (j % 2) * KEY_DIR_28, (int)(140.0f / (skill_line_y) * 100), 100, 0);
                draw_ptn(app, 139 + j, ofs + 223 + (j / 2) * 160, y + 92 + (j % 2) * KEY_DIR_28);
                p = app.scr_hensu[sv_hensu[j][0] + i] + app.scr_hensu[sv_hensu[j][1] + i] + app.scr_hensu[sv_hensu[j][2] + i];
                if (p > 9999) p = 9999;
                draw_kazu(app, p, 1, ofs + 357 - 11 + (j / 2) * 160, y + 98 + (j % 2) * KEY_DIR_28);
            }

            draw_ptn_sub(app, 188, ofs + 4, y + 207, (int)(116.0f / (skill_line_y) * 100), 100, 0);
            draw_ptn(app, 143, ofs + 4, y + 182);
            for (j = 0; j < 2; ++j)
            {
                x = ofs + 0 + 140;
                y2 = y + 173 + j * KEY_DIR_ANA_ALL;
                draw_ptn_sub(app, 188, x - 1, y2 + KEY_DIR_22, (int)(365.0f / (skill_line_y) * 100), 100, 0);
                draw_ptn(app, levExpIdx[j][0], x, y2);
                draw_ptn(app, 208, x + KEY_DIR_ASTER, y2 + 9);
                // Each row shows its stored level plus one. Below 98 it also shows
                // ply_next_skill_lv[level] and the current value; at 98 or more it shows dashes.
                draw_kazu(app, app.scr_hensu[levExpIdx[j][1] + i] + 1, 1, x + 177, y2 + KEY_DIR_3);
                if (app.scr_hensu[levExpIdx[j][1] + i] < 98) {
                    draw_kazu(app, ply_next_skill_lv[app.scr_hensu[levExpIdx[j][1] + i]], 1, x + 346, y2 + KEY_DIR_3);
                    draw_ptn_sub(app, KEY_DIR_0, x + 346 - 45, y2 + KEY_DIR_3, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
                    draw_kazu(app, app.scr_hensu[levExpIdx[j][2] + i], 1, x + 346 - 60, y2 + KEY_DIR_3);
                }
                else {
                    minus_draw(app, x + 346, y2 + KEY_DIR_3, 3, 0, 0);
                    draw_ptn_sub(app, KEY_DIR_0, x + 346 - 45, y2 + KEY_DIR_3, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
                    minus_draw(app, x + 346 - 60, y2 + KEY_DIR_3, 3, 0, 0);
                }
            }

            //atk
            draw_ptn_sub(app, 188, ofs + USER_KEY_BUTTON_MAX, y + 307, (int)(154.0f / (skill_line_y) * 100), 100, 0);
            draw_ptn(app, 144, ofs + USER_KEY_BUTTON_MAX, y + 282);
            // Attack adds wep_str_tbl when the weapon id at 514 + i is at least KEY_DIR_ANA_ALL,
            // indexing the table by the id minus that base.
            p = app.scr_hensu[474 + i] + app.scr_hensu[562 + i] + app.scr_hensu[928 + i];
            if (app.scr_hensu[514 + i] >= KEY_DIR_ANA_ALL) {
                p += wep_str_tbl[app.scr_hensu[514 + i] - KEY_DIR_ANA_ALL];
            }
            draw_kazu(app, p, 1, ofs + 198, y + 288);
            //def
            draw_ptn_sub(app, 188, ofs + USER_KEY_BUTTON_MAX + 180, y + 307, (int)(154.0f / (skill_line_y) * 100), 100, 0);
            draw_ptn(app, 145, ofs + USER_KEY_BUTTON_MAX + 180, y + 282);
            p = app.scr_hensu[490 + i] + app.scr_hensu[570 + i] + app.scr_hensu[936 + i];
            // Defense adds amr_def_tbl the same way, using ids counted from 150.
            if (app.scr_hensu[522 + i] >= 150)
                p += amr_def_tbl[app.scr_hensu[522 + i] - 150];
            draw_kazu(app, p, 1, ofs + 198 + 180, y + 288);

            __setColor(app, 16777215);
            setHutiColor(app, 0);
            for (j = 0; j < 3; ++j) {
                draw_ptn_sub(app, 188, ofs + KEY_DIR_7, y + 357 + j * KEY_DIR_ANA_ALL, (int)(400.0f / (skill_line_y) * 100), 100, 0);
                draw_ptn_sub(app, equ_shoka_ptn[j], ofs + KEY_DIR_7, y + 322 + j * KEY_DIR_ANA_ALL, 80, 80, 0);
                if (japan) {
                    drawString_sub(app, equ_shoka_nam[j], ofs + 70, y + 332 + j * KEY_DIR_ANA_ALL, 4);
                    //装備の名前
                    if (app.scr_hensu[soubi_idx_tbl[j] + i] >= limit_tbl[j] && app.scr_hensu[soubi_idx_tbl[j] + i] < limit_tbl[j + 1]) {
                        drawString_sub(app, item_nam_tbl[app.scr_hensu[soubi_idx_tbl[j] + i]], ofs + 170, y + 332 + j * KEY_DIR_ANA_ALL, 4);
                    }
                    else {
                        drawString_sub(app, "未装備", ofs + 170, y + 332 + j * KEY_DIR_ANA_ALL, 4);
                    }
                }
                else {
                    drawString_sub(app, equ_shoka_nam2[j], ofs + 70, y + 332 + j * KEY_DIR_ANA_ALL, 4);
                    //装備の名前
                    if (app.scr_hensu[soubi_idx_tbl[j] + i] >= limit_tbl[j] && app.scr_hensu[soubi_idx_tbl[j] + i] < limit_tbl[j + 1]) {
                        drawString_sub(app, e_item_nam_tbl[app.scr_hensu[soubi_idx_tbl[j] + i]], ofs + 170, y + 332 + j * KEY_DIR_ANA_ALL, 4);
                    }
                    else {
                        drawString_sub(app, "Not equipped", ofs + 170, y + 332 + j * KEY_DIR_ANA_ALL, 4);
                    }

                }

            }


            for (j = 0; j < 2; ++j) {
                k = 100;
                l = 5;
                __setColor(app, 16777215);
                setHutiColor(app, 0);
                // The selected button is tinted with icade_col_par_get only while
                // sys_save[KEY_DIR_19] is set. Both buttons are registered as touch keys KEY_DIR_0
                // + j.
                if (j == app.selSys && app.sys_save[KEY_DIR_19] != 0) {
                    k = icade_col_par_get();
                }
                draw_ptn_sub2(app, 310, ofs + KEY_DIR_ASTER + 387, y + 275 + j * KEY_ALL_WORK_IDX, 100, 100, 0, 100, k, 0, 0, 0, 0, 0, 0);
                sys_key_req(KEY_DIR_0 + j, ofs + KEY_DIR_ASTER + 387, y + 275 + j * KEY_ALL_WORK_IDX, get_ptn_width(app, 310), get_ptn_height(app, 310), 1, 2);
                drawString_sub(app, mnu_name_tbl[j], ofs + KEY_DIR_ASTER + 387 + KEY_DIR_ASTER, y + 275 + KEY_DIR_10 - 14 + j * KEY_ALL_WORK_IDX, l);
                drawString_sub(app, "List", ofs + KEY_DIR_ASTER + 387 + KEY_DIR_ASTER, y + 275 + KEY_DIR_10 + KEY_DIR_12 - 14 + j * KEY_ALL_WORK_IDX, l);
            }

            //左右ボタンの表示
            if (app.player_max > 1) {
                // x and y are reused for the arrow size. The arrows are registered as touch keys
                // at both screen edges, pushed outwards by disp_size_ofs.
                x = get_ptn_width(app, 189);
                y = get_ptn_height(app, 189);
                draw_ptn(app, 189, 0 - disp_size_ofs, 213);
                sys_key_req(KEY_DIR_SC_UP, 0 - disp_size_ofs, 213, x, y, 1, 2);
                draw_ptn(app, 190, 874 + disp_size_ofs, 213);
                sys_key_req(KEY_DIR_SC_DN, 874 + disp_size_ofs, 213, x, y, 1, 2);
            }

        }
        else
            chr_skill_draw(app, 4);
    }


    /// <summary>
    /// In the list view, a non-back return has backKeyOnFlg 0, which clears selSys so the list
    /// closes at once. The back key with focus on the list only moves focus back and stays.
    /// </summary>
    void menu_stat_ret(GameLib app) { //ステータス画像の戻るボタンを押したり、ボタンに触ったりすると反映される
        if (app.show_skill_flg > 0) {
            if (backKeyOnFlg == 0)
                app.selSys = 0;
            if (app.selSys != 0) { app.selSys = 0; return; }
            app.itemIdx = 0;
            app.itemIdxSta = 0;
            app.show_skill_flg = 0;
            app.menu_title = "STATUS";
            image_delete(app, 34);
        }
        else {
            app.sftKeyChg2 = 0;
            app.show_chr_sel = 1;
            app.genCnt = 0;
            sel_ctrl_sub_init(app, 1, app.show_chr, app.player_max, 1, 1);
            // From the status page, the return reopens the character picker and pops this screen
            // with kill_menu.
            image_delete(app, 4);
            app.sub_cock_draw_cancel_flg = 0;
            app.menu_title = "MENU";
            kill_menu();
            return;
        }
    }




    void menu_strategy_init(GameLib app) { //作戦画面初期化
        app.sftKeyChg = 3;
        app.selSys = 0;
        app.menu_title = "STRATEGY";
        add_menu(new Delegate(menu_strategy_ctrl), new Delegate(menu_strategy_draw), new Delegate(menu_strategy_ret));
    }
    void menu_strategy_ctrl(GameLib app) { //作戦画面コントロール
        int tch_chk_flg = 0;

        // Uses the same touch rule as the status page: touching a new button highlights it, and
        // touching the highlighted button confirms.
        if ((app.joyCnt & (_KEY_DIR_SELECT | DEF_KEY_MOVE)) == 0 &&
            (app.joyTrg & (1 << KEY_DIR_SC_UP | 1 << KEY_DIR_SC_DN)) != 0) {
            int p = get_sc_key_idx(app.joyTrg & (1 << KEY_DIR_SC_UP | 1 << KEY_DIR_SC_DN));
            if (p != app.selSys) {
                app.selSys = p;
                if (touch_mode == 0)
                    snd_req_sub(app, KEY_DIR_1, 1);
                else
                    tch_chk_flg = 1;
            }
            else
                tch_chk_flg = 1;
        }

        if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || tch_chk_flg != 0) {
            snd_req_sub(app, 14, 1);

            // selSys 0 opens menu_narabi_init and selSys 1 opens menu_tactics_init.
            Delegate[] ply_army = {
                new Delegate(menu_narabi_init),
                new Delegate(menu_tactics_init)};
            ply_army[app.selSys](app);
        }
        else if ((app.joyTrg & 192L) != 0) {
            snd_req_sub(app, KEY_DIR_1, 1);
            app.selSys = (app.selSys + 1) & 1;
        }
    }
    void menu_strategy_draw(GameLib app) { //作戦画面描写
        int i, j, ofs, y;

        int[] str_sv_ptn = {
            247,
            243,
        };

        for (i = 0; i < 2; ++i) {
            // Draws two buttons 220 px apart, at x 285 and 505.
            ofs = 285 + i * 220;
            y = 206;
            j = 100;
            if (i == app.selSys && app.sys_save[KEY_DIR_19] != 0) {
                j = icade_col_par_get();
            }
            draw_menu_icon_button(app, str_sv_ptn[i], ofs, y, 100, (KEY_DIR_0 + i), 100, j, 0, 0, 0, 0);
        }
    }
    void menu_strategy_ret(GameLib app) { //作戦画面の戻るボタン
        // Restores the main menu selector at selMnu before popping.
        sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
        app.menu_title = "MENU";
        kill_menu();
    }



    /// <summary>
    /// selSys 0 targets the whole party and 1 to player_max target a single slot, giving player_max
    /// + 1 entries. The option list holds the values 0 to 10.
    /// </summary>
    void menu_tactics_init(GameLib app) { //作戦編成画面初期化
        app.sftKeyChg = 3;
        app.selSys = 0;
        app.selEqu = 0;
        app.selGrp = 0;
        app.sub_cock_draw_cancel_flg = 1;
        sel_ctrl_sub_init(app, 0, app.selSys, app.player_max + 1, 1, 1);
        app.have_item_list_max = 0;
        for (int p = 0; p < 11; ++p) {
            app.have_item_list[app.have_item_list_max++] = (short)p;
        }
        app.menu_title = "TACTICS";
        add_menu(new Delegate(menu_tactics_ctrl), new Delegate(menu_tactics_draw), new Delegate(menu_tactics_ret));
    }
    void menu_tactics_ctrl(GameLib app) { //作戦編成画面のコントロール
        int p, i;
        int tch_chk_flg = 0;

        // Bits 0x3F000 pick a target by touch. A new target re-inits the selector and sets
        // tch_chk_flg 2; the current target sets 1, which confirms.
        if ((app.joyCnt & (_KEY_DIR_SELECT | DEF_KEY_MOVE)) == 0 &&
          (app.joyTrg & 0x3F000) != 0) {
            p = get_sc_key_idx(app.joyTrg & 0x3F000);
            if (app.selSys != p) {
                app.selSys = p;
                sel_ctrl_sub_init(app, 0, app.selSys, app.player_max + 1, 1, 1);
                snd_req_sub(app, KEY_DIR_1, 1);
                tch_chk_flg = 2;
            }
            else {
                tch_chk_flg = 1;
            }
        }

        if (tch_chk_flg == 2)
            tactics_cur_init(app);


        if (app.selGrp == 0) {
            // Flag 2 is excluded, so touching a new target only selects it and does not also open
            // the list.
            if (tch_chk_flg != 2 && ((app.joyTrg & _KEY_DIR_SELECT) != 0 || tch_chk_flg == 1)) {
                snd_req_sub(app, 14, 1);
                app.selGrp = 1;
                tactics_cur_init(app);
            }
            else {
                if (tch_chk_flg == 0) {
                    p = app.selSys;
                    app.selSys = sel_ctrl(app);
                    if (p != app.selSys)
                        tactics_cur_init(app);
                }
            }
            return;
        }


        if (tch_chk_flg == 0) {
            // Analog drag scrolling keeps the cursor's offset inside the window. For example,
            // itemIdx 7 with start 5 has offset 2; if the start moves to 3, itemIdx becomes 5.
            if ((app.joy & _KEY_DIR_ANA_ALL3) != 0 && drag_button_stat_chk(0) == 0) {
                p = app.itemIdx - app.itemIdxSta;
                analog_item_start_idx_move(app, 2, 141, 403, 98, 0, app.have_item_list_max, 5, 1, ref app.itemIdxSta);
                app.itemIdx = app.itemIdxSta + p;
                drag_button_idx_chk(0, app.itemIdxSta);
            } else {
                app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 0, 5, 0);
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
                    snd_req_sub(app, 14, 1);
                    // Writes the chosen option into 1013 + character index, for every party member
                    // when selSys is 0, or else for slot selSys - 1. For example, selSys 2 uses
                    // the character at scr_hensu[270].
                    if (app.selSys == 0) {
                        p = 0;
                        for (; p < app.player_max; ++p) {
                            i = app.scr_hensu[269 + p];
                            app.scr_hensu[1013 + i] = (short)app.itemIdx;
                        }
                    }
                    else {
                        i = app.scr_hensu[269 + app.selSys - 1];
                        app.scr_hensu[1013 + i] = (short)app.itemIdx;
                    }
                    // Returns to the target-selection phase.
                    app.selGrp = 0;
                }
                else {
                    // Without a confirm, the cursor is moved and the drag button is synced to the
                    // new start index.
                    item_csr_ctrl(app, 5, app.have_item_list_max, 1);
                    drag_button_idx_chk(0, app.itemIdxSta);
                }
            }
        }

    }
}
