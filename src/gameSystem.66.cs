/*
 * Runs one frame of the gem-fitting menu for the shown character, as a state machine on
 * app.selEqu. State 0 browses owned gems, 1 places a new gem on the grid, 2 moves a fitted gem and
 * 3 browses fitted gems; 10 and 11 are timed moves into 0 and 3, counted by app.genFlg. Input
 * comes from app.joyTrg (new presses), app.joyCnt (held keys) and drag_ctrl touches. Each fitted
 * gem is one packed short: position in bits 0–5, gem number in bits 6–12, and rotation plus one in
 * bits 13–15. Entering state 2 lifts the gem off the grid with del_gem, and each way out either
 * sets it back or drops its entry.
 */
using UnityEngine;

public partial class gameSystem {
    private void menu_rune_ctrl(GameLib app){
        int i1, i2, i, j;
        int act_flg, id_act_flg;
        int o_no;
        int l, k, xp3, yp5, sx, sy;
        int px, py, pos;
        int l1, i3;
        id_act_flg = 0;
        act_flg = 0;
        // o_no is read from scr_hensu for the shown character. It is the owner index passed to
        // every gem call and to gem_equ_idx_tbl below.
        o_no = app.scr_hensu[269 + app.show_chr];
        // In the owned-gem list, app.itemIdx is the cursor into have_item_list and itemIdxSta is
        // the first visible row. app.selSys picks the focus: 0 is the list, 1 is the control below
        // it, which opens the fitted list.
        if(app.selEqu == 0)
        {
            // Mask 1225 is the sum of bits 1, 8, 64, 128 and 1024, which this method tests as up,
            // down, right, left and confirm. Shortcut keys and touch are read only while none of
            // these is held.
            if((app.joyCnt & 1225L) == 0L)
            {
                if((app.joyTrg & _KEY_DIR_NUM) != 0L)
                {
                    // A number key jumps to the slot it maps to within the visible page. Pressing
                    // the key of the slot already selected counts as confirm (id_act_flg 1), but
                    // only when the list has entries. Either way, focus returns to the list.
                    i2 = app.itemIdxSta + get_sc_key_idx(app.joyTrg & _KEY_DIR_NUM);
                    if(app.itemIdx != i2)
                    {
                        snd_req_sub(app, 13, 1);
                        app.itemIdx = i2;
                    } else
                    if(app.have_item_list_max > 0)
                        id_act_flg = 1;
                    app.selSys = 0;
                } else
                if((app.joyTrg & 16777216L) != 0L)
                    id_act_flg = 2;
                else
                if((app.joyTrg & 33554432L) != 0L)
                    id_act_flg = 3;
                else
                if((app.joyTrg & 17592186044416L) != 0L)
                {
                    snd_req_sub(app, 13, 1);
                    // Page stepping uses 9 rows per page; state 3 makes the same calls on
                    // menu_idx_start and menu_csr.
                    menu_page_up(ref app.itemIdxSta, ref app.itemIdx, (int)app.have_item_list_max, 9);
                } else
                if((app.joyTrg & 35184372088832L) != 0L)
                {
                    snd_req_sub(app, 13, 1);
                    menu_page_down(ref app.itemIdxSta, ref app.itemIdx, (int)app.have_item_list_max, 9, 3);
                } else
                {
                    // With no direction or confirm key held, a touch picks the fitted gem under
                    // it. The cell is sx / USER_KEY_BUTTON_MAX plus 5 times sy /
                    // USER_KEY_BUTTON_MAX.
                    l = drag_ctrl(1, out k, out xp3, out yp5, out sx, out sy, false);
                    if(l != 6 && sx != -1)
                    {
                        int j1 = sx / USER_KEY_BUTTON_MAX + (sy / USER_KEY_BUTTON_MAX) * 5;
                        // get_idx_equ_jewel turns the cell into an index into the fitted list, or
                        // a negative value when no gem covers that cell.
                        j1 = get_idx_equ_jewel(app, o_no, j1, 0);
                        if(j1 >= 0)
                        {
                            // Touching a fitted gem starts the state 11 transition, with genFlg
                            // counting down from 10. selOpt 1 makes state 11 end in state 2 with
                            // that gem lifted, rather than in the fitted list.
                            app.selEqu = 11;
                            app.genFlg = 10;
                            app.selSys = 0;
                            app.selOpt = 1;
                            app.menu_csr = j1;
                            app.menu_idx_start = 0;
                            drag_area_init();
                            snd_req_sub(app, 14, 1);
                        }
                    }
                }
            }
            // The state is checked again because the touch branch above may already have moved out
            // of state 0.
            if(app.selEqu == 0)
                if((app.joyTrg & 512L) != 0L && app.mnuMax > 0)
                {
                    snd_req_sub(app, 14, 1);
                    // This unpacks fitted entry menu_csr. For example, 8839 gives (8839 >> 6) &
                    // 127 = 10 as the gem, 8839 & 63 = 7 as the position, and (8839 >> 13 & 7) − 1
                    // = 0 as the rotation. Key 512, when any gems are fitted, previews that entry
                    // and restarts the state 10 transition, which ends back in state 0.
                    app.jewel_sel_no = (short)(app.shop_item_list[app.menu_csr] >> 6 & 127);
                    app.jewel_sel_pos = (short)(app.shop_item_list[app.menu_csr] & 63);
                    app.jewel_sel_rotate = (short)((app.shop_item_list[app.menu_csr] >> 13 & 7) - 1);
                    // jewel_type_area_set loads the shape for a gem and rotation. Everything below
                    // reads jewel_type_sizex/sizey, jewel_type_idx and jewel_type_area, so it must
                    // run before any fit or hit test.
                    jewel_type_area_set(app, app.jewel_sel_no, (app.shop_item_list[app.menu_csr] >> 13 & 7) - 1);
                    app.sftKeyChg2 = 0;
                    app.selEqu = 10;
                    app.genFlg = 0;
                    app.selSys = 0;
                } else
                if((app.joyTrg & 1024L) != 0L || id_act_flg != 0)
                {
                    snd_req_sub(app, 14, 1);
                    // Confirm with focus on the lower control (or key 16777216) switches to the
                    // fitted list through state 11. With nothing fitted, focus stays on that
                    // list's lower control. Key 33554432 sets id_act_flg 3, which neither test
                    // matches by value, so it confirms whatever selSys focuses.
                    if(id_act_flg == 2 || app.selSys == 1)
                    {
                        app.selEqu = 11;
                        app.genFlg = 10;
                        app.selSys = 0;
                        if(app.mnuMax <= 0)
                        {
                            app.selSys = 1;
                        }
                    } else
                    if(id_act_flg == 1 || app.selSys == 0)
                    {
                        if(app.have_item_list_max > 0)
                        {
                            // i2 is chk_jewel_set's result for this gem on this character. i1 is
                            // column 2 of the gem's item_dat_tbl row, and item ids are the gem
                            // number plus 200. When i1 is 3, i2 is replaced by chk_jewel_all's
                            // result instead.
                            i2 = chk_jewel_set(app, o_no, app.have_item_list[app.itemIdx] + 200, 1);
                            i1 = item_dat_tbl[app.have_item_list[app.itemIdx] + 200][2];
                            if(i1 == 3)
                                i2 = chk_jewel_all(app, app.have_item_list[app.itemIdx] + 200);
                            // Choosing is refused when the count is nonzero and i1 is nonzero and
                            // either i1 ≤ i2, or i1 is 3 and any count is found. For example, i1 2
                            // with i2 2 is refused, i1 2 with i2 1 is allowed, and i1 0 never
                            // refuses.
                            if(i2 != 0 && i1 != 0 && (i1 <= i2 || i1 == 3 && i2 >= 1))
                            {
                                // dialogFlg is set to 2 before each dialog. In the i1 == 3 case,
                                // diaSubStr carries a second line of text.
                                app.dialogFlg = 2;
                                if(japan)
                                {
                                    if(i1 != 3)
                                        dialog(app, "\u3053\u308C\u4EE5\u4E0A\u3001\u9078\u629E\u3057\u305F\u30B8\u30A7\u30E0\u306F\u88C5\u5099\u3067\u304D\u307E\u305B\u3093\uFF01");
                                    else
                                    {
                                        app.diaSubStr = "\u88C5\u5099\u3067\u304D\u307E\u305B\u3093\uFF01";
                                        dialog(app, "\u3053\u306E\u30B8\u30A7\u30E0\u306F\u30D1\u30FC\u30C6\u30A3\u306B\u4E00\u4EBA\u3057\u304B");
                                    }
                                } else
                                if(i1 != 3)
                                    dialog(app, "Cannot equip any more of the selected Gem!");
                                else
                                {
                                    app.diaSubStr = "Cannot attach!";
                                    dialog(app, "This Gem can only be attached to one person per party.");
                                }
                            } else
                            {
                                // The chosen gem enters placement (state 1) at grid cell 0,
                                // unrotated. Nothing is written to the fitted list until placement
                                // is confirmed.
                                app.selEqu = 1;
                                app.jewel_sel_no = app.have_item_list[app.itemIdx];
                                app.jewel_sel_pos = 0;
                                app.jewel_sel_rotate = 0;
                                jewel_type_area_set(app, app.jewel_sel_no, 0);
                            }
                        }
                    }
                } else
                if(app.selSys == 0)
                {
                    j = app.itemIdx;
                    // If jewel_csr_ctrl left the cursor where it was and down was newly pressed,
                    // focus drops to the control below the list.
                    jewel_csr_ctrl(app, 3, (int)app.have_item_list_max, 1);
                    if(j == app.itemIdx && (app.joyTrg & 8L) != 0L)
                    {
                        snd_req_sub(app, 13, 1);
                        app.selSys = 1;
                    }
                } else
                if(app.have_item_list_max > 0 && (app.joyTrg & 1L) != 0L)
                {
                    // Up from the lower control returns focus to the list only when the list has
                    // entries.
                    app.selSys = 0;
                    snd_req_sub(app, 13, 1);
                }
        } else
        if(app.selEqu == 1 || app.selEqu == 2)
        {
            // k3 and l3 are the shape's width and height minus one; j2 and j4 are the column and
            // row of its top-left cell (pos 7 gives column 2, row 1). The shape fits while j2+k3 <
            // hurts_size_x and j4+l3 < hurts_size_y.
            int k3 = app.jewel_type_sizex - 1;
            int l3 = app.jewel_type_sizey - 1;
            int j2 = app.jewel_sel_pos % 5;
            int j4 = app.jewel_sel_pos / 5;
            // While a touch is active (l not 6 and sx not -1), the gem is dragged or another
            // fitted gem is picked. The else branch handles release and key input.
            l = drag_ctrl(1, out k, out xp3, out yp5, out sx, out sy, false);
            if(l != 6 && sx != -1)
            {
                // i is the grid cell under the grabbed shape cell, because jewel_drag_pos_ofs
                // holds the grab point as row*5+column inside the shape.
                i = app.jewel_sel_pos + app.jewel_drag_pos_ofs;
                // The touch point is shifted by KEY_DIR_18 and clamped to 0–319 on both axes
                // before it becomes a cell. Touches outside the grid therefore map to an edge
                // cell, never to a negative index.
                px = sx - KEY_DIR_18;
                if(px < 0)
                    px = 0;
                else
                if(px >= 320)
                    px = 319;
                py = sy - KEY_DIR_18;
                if(py < 0)
                    py = 0;
                else
                if(py >= 320)
                    py = 319;
                pos = (py / USER_KEY_BUTTON_MAX) * 5 + px / USER_KEY_BUTTON_MAX;
                if(app.jewel_drag_flg != 0)
                {
                    int pos1x = pos % 5;
                    int pos1y = pos / 5;
                    int pos3x = i % 5;
                    int pos3y = i / 5;
                    // xp3 and yp5 are the column and row deltas from the grabbed cell to the
                    // touched cell. For example, grabbed cell 7 (column 2, row 1) and touched cell
                    // 13 (column 3, row 2) give 1 and 1.
                    xp3 = pos1x - pos3x;
                    yp5 = pos1y - pos3y;
                    l1 = 0;
                    i3 = 0;
                    // A delta that would push the shape past an edge is dropped entirely. For
                    // example, with j2 1, k3 1 and hurts_size_x 5, an xp3 of 3 gives 1+1+3 = 5 ≥
                    // 5, so xp3 becomes 0.
                    if(j2 + xp3 < 0 || j2 + k3 + xp3 >= app.hurts_size_x)
                    {
                        xp3 = 0;
                        l1 = 1;
                    }
                    if(j4 + yp5 < 0 || j4 + l3 + yp5 >= app.hurts_size_y)
                    {
                        yp5 = 0;
                        i3 = 1;
                    }
                    // This moves one row (±5) per pass and re-reads j4 after each pass. It stops
                    // when yp5 reaches zero or l1 is set, either at an edge here or by the column
                    // test above.
                    for(; l1 == 0 && yp5 != 0; j4 = app.jewel_sel_pos / 5)
                    {
                        if(yp5 < 0)
                        {
                            if(j4 > 0)
                                app.jewel_sel_pos -= 5;
                            else
                                l1 = 1;
                            yp5++;
                        } else
                        if(yp5 > 0)
                        {
                            if(j4 + l3 < app.hurts_size_y - 1)
                                app.jewel_sel_pos += 5;
                            else
                                l1 = 1;
                            yp5--;
                        }
                    }
                    // This moves one column per pass and re-reads j2 after each pass. It stops
                    // when xp3 reaches zero or i3 is set.
                    for(; i3 == 0 && xp3 != 0; j2 = app.jewel_sel_pos % 5)
                    {
                        if(xp3 < 0)
                        {
                            if(j2 > 0)
                                app.jewel_sel_pos--;
                            else
                                i3 = 1;
                            xp3++;
                        } else
                        if(xp3 > 0)
                        {
                            if(j2 + k3 < app.hurts_size_x - 1)
                                app.jewel_sel_pos++;
                            else
                                i3 = 1;
                            xp3--;
                        }
                    }

                    // When a move was cut short, the finger no longer sits over the same shape
                    // cell. The grab offset is re-found as the filled shape cell now under pos; if
                    // no filled cell is there, the old offset is kept.
                    if(l1 != 0 || i3 != 0)
                    {
                        l1 = 0;
                        while(l1 < app.jewel_type_sizey) 
                        {
                            i3 = 0;
                            while(i3 < app.jewel_type_sizex) 
                            {
                                if(app.jewel_sel_pos + l1 * 5 + i3 == pos && app.jewel_type_area[app.jewel_type_idx + l1 * 5 + i3] != 0)
                                {
                                    app.jewel_drag_pos_ofs = (short)(l1 * 5 + i3);
                                    l1 = app.jewel_type_sizey;
                                    break;
                                }
                                i3++;
                            }
                            l1++;
                        }
                    }
                } else
                if(l != 1)
                {
                    // When no drag is active and drag_ctrl did not return 1, the touch grabs the
                    // gem if it lands on a filled cell of its shape (jewel_type_area uses the same
                    // stride of 5 from jewel_type_idx). -1 marks a miss. Setting the row counter
                    // to the height and breaking leaves both loops.
                    app.jewel_drag_pos_ofs = -1;
                    int k1 = 0;
                    while(k1 < app.jewel_type_sizey) 
                    {
                        int k4 = 0;
                        while(k4 < app.jewel_type_sizex) 
                        {
                            if(app.jewel_sel_pos + k1 * 5 + k4 == pos && app.jewel_type_area[app.jewel_type_idx + k1 * 5 + k4] != 0)
                            {
                                app.jewel_drag_pos_ofs = (short)(k1 * 5 + k4);
                                k1 = app.jewel_type_sizey;
                                break;
                            }
                            k4++;
                        }
                        k1++;
                    }
                    // Grabbing the gem also returns focus from the button row to the grid.
                    if(app.jewel_drag_pos_ofs >= 0)
                    {
                        app.selGrp = 0;
                        app.jewel_drag_flg = 1;
                    } else
                    {
                        // A miss on the shape looks up a fitted gem under the touch in mode 1. In
                        // state 1 the unplaced gem is abandoned, and state 11 with selOpt 1 then
                        // lifts the touched gem into state 2.
                        int i4 = get_idx_equ_jewel(app, o_no, pos, 1);
                        if(i4 >= 0)
                        {
                            if(app.selEqu == 1)
                            {
                                app.selEqu = 11;
                                app.genFlg = 10;
                                app.selSys = 0;
                                app.selOpt = 1;
                                app.menu_csr = i4;
                                app.menu_idx_start = 0;
                            } else
                            {
                                // In state 2, the gem being moved is first set back at its stored
                                // position and rotation. menu_csr then switches to the touched
                                // entry, which is unpacked and lifted with del_gem, so only one
                                // gem is off the grid after the swap.
                                app.jewel_sel_no = (short)(app.shop_item_list[app.menu_csr] >> 6 & 127);
                                app.jewel_sel_pos = (short)(app.shop_item_list[app.menu_csr] & 63);
                                app.jewel_sel_rotate = (short)((app.shop_item_list[app.menu_csr] >> 13 & 7) - 1);
                                jewel_type_area_set(app, app.jewel_sel_no, (app.shop_item_list[app.menu_csr] >> 13 & 7) - 1);
                                set_jewel(app, app.scr_hensu[269 + app.show_chr], app.jewel_sel_pos, (int)app.jewel_sel_no);
                                app.menu_csr = i4;
                                app.menu_idx_start = 0;
                                app.jewel_sel_no = (short)(app.shop_item_list[app.menu_csr] >> 6 & 127);
                                app.jewel_sel_pos = (short)(app.shop_item_list[app.menu_csr] & 63);
                                app.jewel_sel_rotate = (short)((app.shop_item_list[app.menu_csr] >> 13 & 7) - 1);
                                jewel_type_area_set(app, app.jewel_sel_no, (app.shop_item_list[app.menu_csr] >> 13 & 7) - 1);
                                del_gem(app, o_no, app.jewel_sel_pos, (int)app.jewel_sel_no);
                                drag_area_init();
                            }
                            app.selGrp = 0;
                            snd_req_sub(app, 14, 1);
                        }
                    }
                }
            } else
            {
                // A release, or no touch at all, ends any drag.
                app.jewel_drag_flg = 0;
                // On release, the drop counts as a confirm only if the release cell is a filled
                // cell of the shape; otherwise l is cleared to 0.
                if(l == 6)
                {
                    px = sx - KEY_DIR_18;
                    if(px < 0)
                        px = 0;
                    else
                    if(px >= 320)
                        px = 319;
                    py = sy - KEY_DIR_18;
                    if(py < 0)
                        py = 0;
                    else
                    if(py >= 320)
                        py = 319;
                    pos = (py / USER_KEY_BUTTON_MAX) * 5 + px / USER_KEY_BUTTON_MAX;
                    id_act_flg = 0;
                    l1 = 0;
                    while(l1 < app.jewel_type_sizey) 
                    {
                        int j3 = 0;
                        while(j3 < app.jewel_type_sizex) 
                        {
                            if(app.jewel_sel_pos + l1 * 5 + j3 == pos && app.jewel_type_area[app.jewel_type_idx + l1 * 5 + j3] != 0)
                            {
                                id_act_flg = 1;
                                l1 = app.jewel_type_sizey;
                                break;
                            }
                            j3++;
                        }
                        l1++;
                    }
                    if(id_act_flg == 0)
                        l = 0;
                }
                act_flg = 0;
                // Confirm places the gem when focus is on the grid. With focus on a button, selGrp
                // is passed on as act_flg: 1 goes back, 2 rotates and 3 removes, handled by the
                // tests below.
                if((app.joyTrg & 1024L) != 0L || l == 6)
                {
                    if(l == 6 || app.selGrp == 0)
                    {
                        // If chk_jewel_set_area returns 0 for this spot, the confirm does nothing.
                        if(chk_jewel_set_area(app, o_no, app.jewel_sel_pos) != 0)
                            if(app.selEqu == 1)
                            {
                                snd_req_sub(app, 14, 1);
                                set_jewel(app, o_no, app.jewel_sel_pos, (int)app.jewel_sel_no);
                                // The new gem is appended at mnuMax. The packing uses
                                // jewel_type_rotate, which this method treats as rotation plus
                                // one, matching the −1 on unpacking and in the rotate step.
                                app.shop_item_list[app.mnuMax++] = (short)(app.jewel_type_rotate << 13 | app.jewel_sel_no << 6 | app.jewel_sel_pos);
                                // item_chk is called with 0 after a gem is fitted and with 1 when
                                // one is removed; jewel_list_reset follows both calls.
                                item_chk(app, app.jewel_sel_no + 200, 0);
                                jewel_list_reset(app);
                                app.selEqu = 0;
                                app.selSys = 0;
                                i = 0;
                                // scr_hensu holds 8 slots starting at gem_equ_idx_tbl[o_no]; slots
                                // at or past mnuMax get -1. For example, mnuMax 3 leaves slots 3–7
                                // at -1.
                                while(i < 8) 
                                {
                                    if(i < app.mnuMax)
                                        app.scr_hensu[gem_equ_idx_tbl[o_no] + i] = app.shop_item_list[i];
                                    else
                                        app.scr_hensu[gem_equ_idx_tbl[o_no] + i] = -1;
                                    i++;
                                }
                                // jewel_efe_set is called with 0 after fitting; the remove path
                                // calls it with 1.
                                jewel_efe_set(app, o_no, (int)app.jewel_sel_no, 0);
                            } else
                            if(app.selEqu == 2)
                            {
                                snd_req_sub(app, 14, 1);
                                set_jewel(app, o_no, app.jewel_sel_pos, (int)app.jewel_sel_no);
                                // A moved gem overwrites its own entry, so the list order and
                                // mnuMax stay the same. The menu then returns to the fitted list.
                                app.shop_item_list[app.menu_csr] = (short)(app.jewel_type_rotate << 13 | app.jewel_sel_no << 6 | app.jewel_sel_pos);
                                i = 0;
                                while(i < 8) 
                                {
                                    if(i < app.mnuMax)
                                        app.scr_hensu[gem_equ_idx_tbl[o_no] + i] = app.shop_item_list[i];
                                    else
                                        app.scr_hensu[gem_equ_idx_tbl[o_no] + i] = -1;
                                    i++;
                                }
                                app.selEqu = 3;
                            }
                    } else
                    if(app.selGrp >= 1)
                        act_flg = app.selGrp;
                } else
                if(app.selGrp == 0)
                {
                    // A held direction moves the shape one cell per frame. Up needs j4 > 0, left
                    // needs j2 > 0, and right and down need the far edge to still fit.
                    if((app.joyCnt & 1L) != 0L)
                    {
                        if(j4 > 0)
                        {
                            snd_req_sub(app, 13, 1);
                            app.jewel_sel_pos -= 5;
                        }
                    } else
                    if((app.joyCnt & 8L) != 0L)
                    {
                        snd_req_sub(app, 13, 1);
                        // Down at the bottom edge moves focus into the button row, choosing the
                        // button by column. In state 1, columns 0–2 give button 1 and the rest
                        // give 2. In state 2, column 0 gives 1, columns 1–3 give 2 and the rest
                        // give 3.
                        if(j4 + l3 < app.hurts_size_y - 1)
                            app.jewel_sel_pos += 5;
                        else
                        if(app.selEqu == 1)
                        {
                            if(j2 <= 2)
                                app.selGrp = 1;
                            else
                                app.selGrp = 2;
                        } else
                        if(j2 == 0)
                            app.selGrp = 1;
                        else
                        if(j2 <= 3)
                            app.selGrp = 2;
                        else
                            app.selGrp = 3;
                    } else
                    if((app.joyCnt & 128L) != 0L)
                    {
                        if(j2 > 0)
                        {
                            snd_req_sub(app, 13, 1);
                            app.jewel_sel_pos--;
                        }
                    } else
                    if((app.joyCnt & 64L) != 0L && j2 + k3 < app.hurts_size_x - 1)
                    {
                        snd_req_sub(app, 13, 1);
                        app.jewel_sel_pos++;
                    }
                } else
                if((app.joyCnt & 1L) != 0L)
                {
                    snd_req_sub(app, 13, 1);
                    app.selGrp = 0;
                } else
                if((app.joyCnt & 128L) != 0L)
                {
                    // In the button row, left and right move between buttons 1 and selEqu+1, which
                    // is two buttons in state 1 and three in state 2. Up returns focus to the
                    // grid.
                    if(app.selGrp > 1)
                    {
                        snd_req_sub(app, 13, 1);
                        app.selGrp--;
                    }
                } else
                if((app.joyCnt & 64L) != 0L && app.selGrp < app.selEqu + 1)
                {
                    snd_req_sub(app, 13, 1);
                    app.selGrp++;
                }
                // Back (key bit 137438953472 or button 1): state 1 drops the unplaced gem and
                // returns to the owned list. State 2 unpacks the lifted gem's stored entry, sets
                // it back where it was and returns to the fitted list.
                if((app.joyTrg & 137438953472L) != 0L || act_flg == 1)
                {
                    snd_req_sub(app, 14, 1);
                    if(app.selEqu == 1)
                    {
                        app.selEqu = 0;
                        app.selGrp = 0;
                        app.genCnt = 0;
                    } else
                    {
                        app.selEqu = 3;
                        app.selGrp = 0;
                        app.genCnt = 0;
                        app.jewel_sel_no = (short)(app.shop_item_list[app.menu_csr] >> 6 & 127);
                        app.jewel_sel_pos = (short)(app.shop_item_list[app.menu_csr] & 63);
                        app.jewel_sel_rotate = (short)((app.shop_item_list[app.menu_csr] >> 13 & 7) - 1);
                        jewel_type_area_set(app, app.jewel_sel_no, (app.shop_item_list[app.menu_csr] >> 13 & 7) - 1);
                        set_jewel(app, app.scr_hensu[269 + app.show_chr], app.jewel_sel_pos, (int)app.jewel_sel_no);
                    }
                } else
                if((app.joyTrg & 274877906944L) != 0L || act_flg == 2)
                {
                    // j2x is the current rotation (jewel_type_rotate minus one) plus one, wrapped
                    // to 0–3; for example, rotation 3 becomes 0. j2 and j4 still describe the
                    // unchanged position when the new sizes are checked.
                    int j2x = app.jewel_type_rotate - 1;
                    j2x = j2x + 1 & 3;
                    snd_req_sub(app, 14, 1);
                    app.jewel_sel_rotate = (short)j2x;
                    jewel_type_area_set(app, app.jewel_sel_no, j2x);
                    int k3x = app.jewel_type_sizex - 1;
                    int l3x = app.jewel_type_sizey - 1;
                    // A rotated shape that overruns the right edge is pulled left. For example,
                    // with hurts_size_x 5, pos 3 and a new width of 3, 3+2 ≥ 5 and (3+2+1) % 5 =
                    // 1, so pos becomes 2 and the shape covers columns 2–4.
                    if(j2 + k3x >= app.hurts_size_x)
                        app.jewel_sel_pos -= (short)((app.jewel_sel_pos + k3x + 1) % app.hurts_size_x);
                    // The bottom edge works the same way. For example, with hurts_size_y 4, pos 10
                    // (row 2) and a new height of 3, 2+2 ≥ 4 and (10+10)/5 + 1 − 4 = 1, so pos
                    // drops by 5 to row 1.
                    if(j4 + l3x >= app.hurts_size_y)
                        app.jewel_sel_pos -= (short)(((app.jewel_sel_pos + l3x * 5) / 5 + 1 - app.hurts_size_y) * 5);
                } else
                if(app.selEqu == 2)
                    if((app.joyTrg & 549755813888L) != 0L || act_flg == 3)
                    {
                        snd_req_sub(app, 14, 1);
                        app.selGrp = 0;
                        // Remove works only in state 2. The entry is cleared to -1 and
                        // jewel_soubi_list_set is called before the slot copy, so the copy
                        // reflects the list it leaves. The gem was lifted on entering state 2, so
                        // it is simply not set back.
                        app.shop_item_list[app.menu_csr] = -1;
                        jewel_soubi_list_set(app, o_no, 1);
                        i = 0;
                        while(i < 8) 
                        {
                            if(i < app.mnuMax)
                                app.scr_hensu[gem_equ_idx_tbl[o_no] + i] = app.shop_item_list[i];
                            else
                                app.scr_hensu[gem_equ_idx_tbl[o_no] + i] = -1;
                            i++;
                        }
                        // These calls use mode 1 and undo the effects and owned-list changes made
                        // when the gem was fitted.
                        jewel_efe_set(app, o_no, (int)app.jewel_sel_no, 1);
                        item_chk(app, app.jewel_sel_no + 200, 1);
                        jewel_list_reset(app);
                        // An empty fitted list leaves focus on its lower control; otherwise the
                        // entry now at menu_csr is unpacked for preview.
                        if(app.mnuMax <= 0)
                        {
                            app.selEqu = 3;
                            app.selSys = 1;
                        } else
                        {
                            app.jewel_sel_no = (short)(app.shop_item_list[app.menu_csr] >> 6 & 127);
                            app.jewel_sel_pos = (short)(app.shop_item_list[app.menu_csr] & 63);
                            app.jewel_sel_rotate = (short)((app.shop_item_list[app.menu_csr] >> 13 & 7) - 1);
                            jewel_type_area_set(app, app.jewel_sel_no, (app.shop_item_list[app.menu_csr] >> 13 & 7) - 1);
                            app.selEqu = 3;
                        }
                    }
            }
        } else
        if(app.selEqu == 3)
        {
            // State 3 mirrors state 0 over shop_item_list: menu_csr is the cursor, menu_idx_start
            // the first visible row and mnuMax the count.
            if((app.joyCnt & 1225L) == 0L)
            {
                if((app.joyTrg & _KEY_DIR_NUM) != 0L)
                {
                    i2 = app.menu_idx_start + get_sc_key_idx(app.joyTrg & _KEY_DIR_NUM);
                    if(app.menu_csr != i2)
                    {
                        snd_req_sub(app, 13, 1);
                        app.menu_csr = i2;
                    } else
                    if(app.mnuMax > 0)
                        id_act_flg = 1;
                    app.selSys = 0;
                } else
                if((app.joyTrg & 16777216L) != 0L)
                    id_act_flg = 2;
                else
                if((app.joyTrg & 33554432L) != 0L)
                    id_act_flg = 3;
                else
                if((app.joyTrg & 17592186044416L) != 0L)
                {
                    snd_req_sub(app, 13, 1);
                    menu_page_up(ref app.menu_idx_start, ref app.menu_csr, (int)app.mnuMax, 9);
                } else
                if((app.joyTrg & 35184372088832L) != 0L)
                {
                    snd_req_sub(app, 13, 1);
                    menu_page_down(ref app.menu_idx_start, ref app.menu_csr, (int)app.mnuMax, 9, 3);
                } else
                {
                    l = drag_ctrl(1, out k, out xp3, out yp5, out sx, out sy, false);
                    if(l != 6 && sx != -1)
                    {
                        // A touched fitted gem is both selected and confirmed in the same frame.
                        int k2 = sx / USER_KEY_BUTTON_MAX + (sy / USER_KEY_BUTTON_MAX) * 5;
                        k2 = get_idx_equ_jewel(app, o_no, k2, 0);
                        if(k2 >= 0)
                        {
                            id_act_flg = 1;
                            app.menu_csr = k2;
                            drag_area_init();
                        }
                    }
                }
            }
            if((app.joyTrg & 1024L) != 0L || id_act_flg != 0)
            {
                snd_req_sub(app, 14, 1);
                // The lower control opens the owned list through state 10 if any gems are owned;
                // otherwise it shows a dialog.
                if(id_act_flg == 2 || app.selSys == 1)
                {
                    if(app.have_item_list_max > 0)
                    {
                        app.selEqu = 10;
                        app.menu_csr = 0;
                        app.menu_idx_start = 0;
                        app.selSys = 0;
                        app.genFlg = 0;
                    } else
                    {
                        app.dialogFlg = 2;
                        if(japan)
                            dialog(app, "\u8A2D\u7F6E\u3067\u304D\u308B\u30B8\u30A7\u30E0\u3092\u6301\u3063\u3066\u3044\u307E\u305B\u3093\uFF01");
                        else
                            dialog(app, "No Gems can be attached!");
                    }
                } else
                if(id_act_flg == 1 || app.selSys == 0)
                {
                    // Picking a fitted gem lifts it with del_gem and enters state 2, keeping its
                    // stored position and rotation.
                    app.selEqu = 2;
                    app.jewel_sel_no = (short)(app.shop_item_list[app.menu_csr] >> 6 & 127);
                    app.jewel_sel_pos = (short)(app.shop_item_list[app.menu_csr] & 63);
                    app.jewel_sel_rotate = (short)((app.shop_item_list[app.menu_csr] >> 13 & 7) - 1);
                    jewel_type_area_set(app, app.jewel_sel_no, (app.shop_item_list[app.menu_csr] >> 13 & 7) - 1);
                    del_gem(app, o_no, app.jewel_sel_pos, (int)app.jewel_sel_no);
                }
            } else
            if(app.selSys == 0)
            {
                j = app.menu_csr;
                jewel_csr_ctrl(app, 3, (int)app.mnuMax, 0);
                // When the cursor moves, the new entry is unpacked so that its shape is shown.
                if(j != app.menu_csr)
                {
                    app.jewel_sel_no = (short)(app.shop_item_list[app.menu_csr] >> 6 & 127);
                    app.jewel_sel_pos = (short)(app.shop_item_list[app.menu_csr] & 63);
                    app.jewel_sel_rotate = (short)((app.shop_item_list[app.menu_csr] >> 13 & 7) - 1);
                    jewel_type_area_set(app, app.jewel_sel_no, (app.shop_item_list[app.menu_csr] >> 13 & 7) - 1);
                } else
                if((app.joyTrg & 8L) != 0L)
                {
                    snd_req_sub(app, 13, 1);
                    app.selSys = 1;
                }
            } else
            if(app.mnuMax > 0 && (app.joyTrg & 1L) != 0L)
            {
                app.selSys = 0;
                snd_req_sub(app, 13, 1);
            }
        } else
        if(app.selEqu == 10)
        {
            // In state 10, genFlg counts up from 0. At 10 it switches to state 0 and resets genFlg
            // to -1, which the increment turns into 0.
            if(app.genFlg >= 10)
            {
                app.selEqu = 0;
                app.genFlg = -1;
            }
            app.genFlg++;
        } else
        if(app.selEqu == 11)
        {
            // In state 11, genFlg counts down from 10. At 0 it lands in state 3 with genFlg 1,
            // which the decrement below turns into 0.
            if(app.genFlg <= 0)
            {
                app.selEqu = 3;
                app.genFlg = 1;
                if(app.mnuMax > 0)
                {
                    app.jewel_sel_no = (short)(app.shop_item_list[app.menu_csr] >> 6 & 127);
                    app.jewel_sel_pos = (short)(app.shop_item_list[app.menu_csr] & 63);
                    app.jewel_sel_rotate = (short)((app.shop_item_list[app.menu_csr] >> 13 & 7) - 1);
                    jewel_type_area_set(app, app.jewel_sel_no, (app.shop_item_list[app.menu_csr] >> 13 & 7) - 1);
                    // selOpt is set by a touch on a fitted gem. It skips the fitted list and lifts
                    // that gem straight into state 2, then clears itself.
                    if(app.selOpt != 0)
                    {
                        app.selEqu = 2;
                        del_gem(app, o_no, app.jewel_sel_pos, (int)app.jewel_sel_no);
                        app.selOpt = 0;
                    }
                }
            }
            app.genFlg--;
        }
    }
}
