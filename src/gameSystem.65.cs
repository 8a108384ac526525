public partial class gameSystem {
    /// <summary>
    /// Draws the key-position setting screen: a filled panel with a matching input region, a sprite
    /// placed at an offset held in selEqu (x) and genCnt (y), a two-line instruction in the current
    /// language, and OK and RESET buttons. menu_setting_ret later applies the same selEqu and
    /// genCnt pair, so the sprite shows the position that would be saved.
    /// </summary>
    private void menu_setting_draw(gameSystem.GameLib app) {
        int num1, num2, num3, num4, num5;
        string[] strArray1 = new[] {"Ｏ　Ｋ", "ＲＥＳＥＴ"};
        string[] strArray2 = new[] {"OK", "RESET"};
        fillRectRGB(0 - disp_size_ofs, 128, 470, SYS_KEY_BUTTON_OFF, -1291911168, 0, 1);
        // The sprite is shifted by disp_size_ofs just like the panel, so it keeps its place
        // relative to it; with selEqu 0 and disp_size_ofs 0 it sits at x 14, and with genCnt 0 at
        // y 370.
        num1 = 14 + app.selEqu - disp_size_ofs;
        num2 = 370 + app.genCnt;
        num3 = 100;
        // Scale is 100 unless either save flag matches, in which case it becomes KEY_ALL_WORK_IDX
        // percent of 100 by integer math; the same value is passed for both axes.
        if (app.sys_save[28] == 2 || app.sys_save[42] == 1) {
            num3 = num3 * KEY_ALL_WORK_IDX / 100;
        }
        SprReq(shared_data.sys_tex_font[2], num1, num2, -1, -1, -1, -1, 0, 0, num3, num3,
               0, -1, 0);
        // The input region uses exactly the rectangle just filled, so the drawn panel and the
        // registered area stay the same size; change both together.
        sys_key_req(KEY_DIR_ANA_ALL2, 0 - disp_size_ofs, 128, 470, SYS_KEY_BUTTON_OFF, 1, 2);
        __setColor(app, 16777215);
        if (japan) {
            _drawString("赤色のエリア内であれば", 493, 138);
            _drawString("キーの位置を自由に配置できます。", 493, 162);
        } else {
            _drawString("Position the D-Pad anywhere", 493, 138);
            _drawString("within the red area.", 493, 162);
        }

        // num3 is reused here as the button index, giving two rows at y 464 and 544 (464 + 80 *
        // index), each labelled from the same index of the Japanese or English array.
        for (num3 = 0; num3 < 2; ++num3) {
            num1 = 583;
            num2 = 464 + (num3 * 80);
            num5 = KEY_DIR_20;
            num4 = 1;
            __setColor(app, 16777215);

            // A button is highlighted only when its index equals selAsk and sys_save[31] is
            // nonzero; the highlight swaps the style value, text colour and outline and adds bit 4
            // to the text flags.
            if (num3 == app.selAsk && app.sys_save[31] != 0) {
                num5 = 16448;
                __setColor(app, 16776960);
                setHutiColor(app, 0);
                num4 |= 4;
            }
            // Each button gets its own area id, 12 for OK and 13 for RESET.
            draw_win_cur_area(app, num1, num2, 340, USER_KEY_BUTTON_MAX, num5, 12 + num3);

            if (japan) {
                drawString_sub(app, strArray1[num3], num1 + 170, num2 + 20, num4);
            } else {
                // English labels use a vertical offset of KEY_DIR_8 where Japanese labels use 20.
                drawString_sub(app, strArray2[num3], num1 + 170, num2 + KEY_DIR_8, num4);
            }
        }
    }

    /// <summary>
    /// Applies and saves the key position only when genFlg is set. Both calls read selEqu and
    /// genCnt, so they must run before those fields are cleared; the clearing matters because
    /// genCnt is also used by the help screen as its scroll step counter.
    /// </summary>
    private void menu_setting_ret(gameSystem.GameLib app) {
        if (app.genFlg != 0) {
            key_pos_chg(app.selEqu, app.genCnt);
            key_pos_save(app, app.selEqu, app.genCnt);
        }
        app.genFlg = 0;
        app.genCnt = 0;
        app.selEqu = 0;
        kill_menu();
    }

    /// <summary>
    /// Prepares the help screen with the topic list (phase 0) showing and topic 0 selected. Outside
    /// a title jump it pushes the help ctrl, draw and ret delegates as a menu and sets
    /// sub_cock_draw_cancel_flg, which menu_help_ret clears; from a title jump no menu is pushed
    /// and gamPha is set instead.
    /// </summary>
    private void menu_help_init(gameSystem.GameLib app) {
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.help_sub_idx = app.help_idx = 0;
        app.help_idx_sta = 0;
        app.selGrp = 3;
        GSYS.res_unload_req_flg = 1;

        if (app.title_jump == 0) {
            add_menu(new gameSystem.Delegate(menu_help_ctrl), new gameSystem.Delegate(menu_help_draw), new gameSystem.Delegate(menu_help_ret));
            app.sub_cock_draw_cancel_flg = 1;
        } else {
            app.sftKeyChg2 = 31;
            app.gamPha = KEY_DIR_6;
        }

        // The 8 and 2 passed here match the eight topics that menu_help_draw lays out in two
        // columns.
        sel_ctrl_sub_init(app, 2, (int) app.help_sub_idx, 8, 2, 1);
        app.sys_menu_pha = 0;
        // -1 marks that no analog drag is in progress; menu_help_ctrl records a drag anchor only
        // when it sees this value.
        app.help_idx_ana_y = -1;
        app.genCnt = 0;
        app.menu_title = "HELP";
    }

    /// <summary>
    /// Per-frame input for the help screen. Phase 0 picks a topic and opens it, loading image slot
    /// 40; phase 1 scrolls the text, keeping help_idx_sta, a pixel offset of 24 per text line,
    /// between 0 and lines * 24 - 360, the height of a 15-line window. After that, for a title
    /// jump, it handles leaving the screen and restoring the title state.
    /// </summary>
    private void menu_help_ctrl(gameSystem.GameLib app) {
        int num1;
        int num2 = 0;
        int num3 = 0;

        // Input is ignored while the menu is animating or a title-jump exit is pending, so the
        // restoration further down runs on the frame after the exit was requested.
        if (app.menu_act_time == 0 && 0 == app.title_menu_end_flg) {
            if (app.selGrp != 0 || 0 != app.title_jump) {
                if (app.sys_menu_pha == 0) {
                    // A direct pick counts only when joyCnt has no bit of mask 1225 and joyTrg has
                    // a bit in mask 4190208; get_sc_key_idx turns that bit into a topic index.
                    if ((app.joyCnt & 1225L) == 0L && ((app.joyTrg & 4190208L) != 0L)) {
                        num1 = get_sc_key_idx(app.joyTrg & 4190208L);
                        // Picking the already selected topic opens it. Picking another one with
                        // touch_mode 0 only moves the cursor with sound 13 and sets num2, so
                        // neither confirming nor sel_ctrl runs this frame; with touch_mode nonzero
                        // the new topic opens at once.
                        if (app.help_sub_idx == num1) {
                            num3 = 1;
                        } else {
                            if (touch_mode == 0) {
                                snd_req_sub(app, 13, 1);
                                num2 = 1;
                            } else {
                                num3 = 1;
                            }
                            app.help_sub_idx = (sbyte) num1;
                            sel_ctrl_sub_init(app, 2, (int) app.help_sub_idx, 8, 2, 1);
                        }
                    }

                    if (num2 == 0) {
                        // Opening a topic resets the scroll to the top and loads its picture into
                        // image slot 40: topics 0 and 2 share one pattern argument, 1 and 3 share
                        // another, 4 and 5 each have their own, and any other topic uses the
                        // default. Slot 40 is deleted again when the text view closes.
                        if ((app.joyTrg & 1024L) != 0L || num3 != 0) {
                            snd_req_sub(app, 14, 1);
                            app.sys_menu_pha = 1;

                            app.help_idx = 0;
                            app.help_idx_sta = 0;

                            if (app.help_sub_idx == 0 || app.help_sub_idx == 2) {
                                image_ptn_set_name_png(app, "set", 40, help03_ptn, 1039, 4, 120);
                            } else if (app.help_sub_idx == 1 || app.help_sub_idx == 3) {
                                image_ptn_set_name_png(app, "set", 40, help03_ptn, 1039, 12, 120);
                            } else {
                                switch (app.help_sub_idx) {
                                    case 4:
                                        image_ptn_set_name_png(app, "set", 40, help03_ptn, 1039, 13, 120);
                                        break;
                                    case 5:
                                        image_ptn_set_name_png(app, "set", 40, help03_ptn, 1039, 14, 120);
                                        break;
                                    default:
                                        image_ptn_set_name_png(app, "set", 40, help03_ptn, 1039, 22, 120);
                                        break;
                                }
                            }
                        } else {
                            // Without a confirm, sel_ctrl moves the cursor and its result becomes
                            // the selected topic.
                            app.help_sub_idx = (sbyte) sel_ctrl(app);
                        }
                    }
                } else {
                    // num3 is reused as a scroll request: 1 and 2 act like the page-up and
                    // page-down branches below, 3 and 4 like the step-up and step-down branches.
                    if ((app.joyCnt & 1225L) == 0L) {
                        if ((app.joyTrg & 65536L) != 0L) {
                            num3 = 1;
                        } else if ((app.joyTrg & 131072L) != 0L) {
                            num3 = 2;
                        } else if ((app.joyCnt & 17592186044416) != 0L) {
                            num3 = 3;
                        } else if ((app.joyCnt & 35184372088832L) != 0L) {
                            num3 = 4;
                        }
                    }
                    // Drag scrolling: the first frame stores analog_gage_y_w[1] as an anchor
                    // together with the current offset, and later frames set the offset to the
                    // stored offset plus how far that value fell below the anchor. For example,
                    // anchor 300, current 260 and stored offset 48 give 88.
                    if ((app.joy & 2251799813685248L) != 0L) {
                        if (app.help_idx_ana_y == -1) {
                            app.help_idx_ana_y = (short) shared_data.analog_gage_y_w[1];
                            app.help_idx_sta_bk = app.help_idx_sta;

                        } else {
                            int length;
                            if (japan) {
                                length = j_help[app.help_sub_idx].Length;
                            } else {
                                length = e_help[app.help_sub_idx].Length;
                            }

                            app.help_idx_sta = (short)(app.help_idx_sta_bk + (app.help_idx_ana_y - shared_data.analog_gage_y_w[1]));

                            // At either limit the offset is clamped and the anchor reset to the
                            // current value, so reversing direction responds at once instead of
                            // first working off the overshoot. The upper limit (length - 15) * 24
                            // equals length * 24 - 360; for 20 lines it is 120, and texts of 15
                            // lines or fewer clamp to 0.
                            if (app.help_idx_sta < 0) {
                                app.help_idx_sta = 0;
                                app.help_idx_sta_bk = app.help_idx_sta;
                                app.help_idx_ana_y = (short) shared_data.analog_gage_y_w[1];
                            } else if (app.help_idx_sta > (length - 15) * 24) {
                                app.help_idx_sta = (short)((length - 15) * 24);
                                if (app.help_idx_sta < 0) {
                                    app.help_idx_sta = 0;
                                }
                                app.help_idx_sta_bk = app.help_idx_sta;
                                app.help_idx_ana_y = (short) shared_data.analog_gage_y_w[1];
                            }
                        }
                    } else {
                        // Leaving drag mode clears the anchor so the next drag starts fresh.
                        app.help_idx_ana_y = -1;
                        if ((app.joy & 4503599627370496L) != 0L) {
                            // Scroll-bar jump: the position from get_analog_item_bar_cur_pos is
                            // scaled by 65535 / 317 and then applied to the maximum offset. With
                            // 20 lines and position 158: 158 * 65535 / 317 = 32664, then 120 *
                            // 32664 / 65535 = 59.
                            num1 = get_analog_item_bar_cur_pos(app, 226, 317, 0, 2);
                            int i = num1 * 65535 / 317;

                            if (japan) {
                                app.help_idx_sta = (short)(((j_help[app.help_sub_idx].Length - 15) * 24) * i / 65535);
                            } else {
                                app.help_idx_sta = (short)(((e_help[app.help_sub_idx].Length - 15) * 24) * i / 65535);
                            }

                        } else if ((app.joyCnt & 1L) != 0L || num3 == 3) {
                            // Stepping up accelerates: genCnt grows by 2 per frame up to 28, so
                            // the step goes 12, 24 and so on up to 168 pixels after 14 frames. At
                            // the top it wraps to the bottom limit, which is clamped to 0 for
                            // short texts.
                            app.genCnt += 2;
                            if (app.genCnt > 28) {
                                app.genCnt = 28;
                            }
                            if (app.help_idx_sta > 0) {
                                app.help_idx_sta -= (short)(6 * app.genCnt);
                                if (app.help_idx_sta < 0) {
                                    app.help_idx_sta = 0;
                                }
                            } else {
                                if (japan) {
                                    app.help_idx_sta = (short)((j_help[app.help_sub_idx].Length - 15) * 24);
                                } else {
                                    app.help_idx_sta = (short)((e_help[app.help_sub_idx].Length - 15) * 24);
                                }
                                if (app.help_idx_sta < 0) {
                                    app.help_idx_sta = 0;
                                }
                            }
                        } else if ((app.joyCnt & 8L) != 0L || num3 == 4) {
                            // Stepping down uses the same acceleration as stepping up.
                            app.genCnt += 2;
                            if (app.genCnt > 28) {
                                app.genCnt = 28;
                            }

                            if (japan) {
                                // Stepping down when already exactly at the bottom wraps to the
                                // top. Otherwise the step is clamped so the window's bottom edge
                                // (offset + 360) stops at the text end; a text shorter than
                                // the window stays at 0.
                                if ((app.help_idx_sta + 360) == j_help[app.help_sub_idx].Length * 24) {
                                    app.help_idx_sta = 0;
                                } else {
                                    app.help_idx_sta += (short)(6 * app.genCnt);
                                    if ((app.help_idx_sta + 360) > j_help[app.help_sub_idx].Length * 24) {
                                        app.help_idx_sta = (short)(j_help[app.help_sub_idx].Length * 24 - 360);
                                        if (app.help_idx_sta < 0) {
                                            app.help_idx_sta = 0;
                                        }
                                    }
                                }
                            } else {
                                if ((app.help_idx_sta + 360) == e_help[app.help_sub_idx].Length * 24) {
                                    app.help_idx_sta = 0;
                                } else {
                                    app.help_idx_sta += (short)(6 * app.genCnt);
                                    if ((app.help_idx_sta + 360) > e_help[app.help_sub_idx].Length * 24) {
                                        app.help_idx_sta = (short)(e_help[app.help_sub_idx].Length * 24 - 360);
                                        if (app.help_idx_sta < 0) {
                                            app.help_idx_sta = 0;
                                        }
                                    }
                                }
                            }
                        } else if ((app.joyCnt & 128L) != 0L || num3 == 1) {
                            // Page up moves 168 pixels, seven 24-pixel lines, the same as the
                            // largest accelerated step; from the top it wraps to the bottom limit.
                            if (app.help_idx_sta > 0) {
                                app.help_idx_sta -= 168;
                                if (app.help_idx_sta < 0) {
                                    app.help_idx_sta = 0;
                                }
                            } else {
                                if (japan) {
                                    app.help_idx_sta = (short)((j_help[app.help_sub_idx].Length - 15) * 24);
                                } else {
                                    app.help_idx_sta = (short)((e_help[app.help_sub_idx].Length - 15) * 24);
                                }
                                if (app.help_idx_sta < 0) {
                                    app.help_idx_sta = 0;
                                }
                            }
                        } else if ((app.joyCnt & 64L) != 0L || num3 == 2) {
                            // Page down mirrors page up, wrapping to the top only when the
                            // window's bottom edge is exactly at the text end.
                            if (japan) {
                                if ((app.help_idx_sta + 360) == j_help[app.help_sub_idx].Length * 24) {
                                    app.help_idx_sta = 0;
                                } else {
                                    app.help_idx_sta += 168;
                                    if ((app.help_idx_sta + 360) > j_help[app.help_sub_idx].Length * 24) {
                                        app.help_idx_sta = (short)(j_help[app.help_sub_idx].Length * 24 - 360);
                                        if (app.help_idx_sta < 0) {
                                            app.help_idx_sta = 0;
                                        }
                                    }
                                }
                            } else {
                                if ((app.help_idx_sta + 360) == e_help[app.help_sub_idx].Length * 24) {
                                    app.help_idx_sta = 0;
                                } else {
                                    app.help_idx_sta += 168;
                                    if ((app.help_idx_sta + 360) > e_help[app.help_sub_idx].Length * 24) {
                                        app.help_idx_sta = (short)(e_help[app.help_sub_idx].Length * 24 - 360);
                                        if (app.help_idx_sta < 0) {
                                            app.help_idx_sta = 0;
                                        }
                                    }
                                }
                            }
                        }
                        // The acceleration counter resets once joy has neither bit 1 nor bit 8
                        // set, so the next step run starts slow again.
                        if ((app.joy & 9L) == 0L) {
                            app.genCnt = 0;
                        }
                    }
                }
            }
        }

        // Exit handling runs only for help opened by a title jump, where menu_help_init pushed no
        // menu.
        if (0 != app.title_jump && app.menu_act_time == 0) {
            if (0 != app.title_menu_end_flg) {
                // Restores the saved game phase and music, re-initialises the title selection on
                // app.selSys, clears the jump and exit flags and requests a resource unload;
                // sftKeyChg2 ends as 7 on this path.
                app.gamPha = app.bk_gamPha;
                bgm_req(app, app.bk_bgm);
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
                app.not_flip_cnt = 1;
                if (app.title_jump != 0) {
                    app.sftKeyChg2 = 0;
                    app.sftKeyChg2 = 7;
                }
                sel_ctrl_sub_init(app, 1, (int) app.selSys, 5, 1, 1);
                app.title_jump = 0;
                app.sys_menu_pha = 0;
                app.title_menu_end_flg = 0;
                GSYS.res_unload_req_flg = 1;
                return;
            } else if ((app.joyTrg & 256L) != 0L) {
                // In the topic list the 256 trigger sets title_menu_end_flg, and the branch above
                // carries out the exit on a later frame; in the text view it only closes the text
                // and returns to the list.
                snd_req_sub(app, 15, 1);
                if (app.sys_menu_pha == 0 || (app.joyTrg & 256L) == 0L) {
                    app.title_menu_end_flg = 1;
                    app.sftKeyChg = 0;
                } else {
                    image_delete(app, 40);
                    app.sys_menu_pha = 0;
                }
            }
        }
    }

    /// <summary>
    /// Draws the help screen for the current phase: the eight-topic grid, or the scrolled text of
    /// the selected topic with edge masks, a scroll bar and the topic heading. Each text line may
    /// begin with markup that draws pictures, shifts x or picks a colour before the text itself.
    /// </summary>
    private void menu_help_draw(gameSystem.GameLib app) {
        int num1 = 467;
        int num2 = 144;
        int num3 = 0;
        int[] numArray = new int[] {16766976,
                                   14301983,
                                   6154921,
                                   4975871
                                  };
        snd_on_off_chk(app);
        // English text uses the value returned by the first setFont call minus 4; the font is set
        // back with -1 at the end.
        int num4 = setFont(0, -2);
        if (!japan) {
            setFont(0, num4 - 4);
        }
        if (app.sys_menu_pha == 0) {
            for (int i = 0; i < 8; ++i) {
                // Grid layout: x is 10 or 490 by column and y steps by 130 per row, so topic 5
                // sits at x 490, y 375. The label offset 230 is half the 460-wide box.
                num1 = 10 + (i % 2) * 480;
                num2 = 115 + (i / 2) * 130;
                int num5 = 32;
                int num6 = 1;
                __setColor(app, 16777215);

                // The selected topic is highlighted only while sys_save[31] is nonzero, the same
                // rule as the buttons in menu_setting_draw.
                if (i == app.help_sub_idx && app.sys_save[31] != 0) {
                    num5 = 16448;
                    __setColor(app, 16776960);
                    setHutiColor(app, 0);
                    num6 |= 4;
                }

                draw_win_cur_area(app, num1, num2, 460, 84, num5, 12 + i);

                if (japan) {
                    drawString_sub(app, help_head[i], num1 + 230, num2 + 28, num6);
                } else {
                    drawString_sub(app, e_help_head[i], num1 + 230, num2 + 28, num6);
                }
            }
        } else {
            // The scroll offset splits into num7, the index of the first text line drawn, and
            // num8, the remainder subtracted from every row's y so rows move between whole-line
            // steps.
            fillRectRGB(4, 114, 952, SYS_KEY_BUTTON_OFF, -1308622848, 0, 1);

            int num7 = app.help_idx_sta / KEY_DIR_12;
            int num8 = app.help_idx_sta % KEY_DIR_12;
            sys_key_req(KEY_DIR_ANA_ALL2, 4, 120, 863, 516, 1, 2);
            // One extra row is drawn when num8 is nonzero, so a row partly scrolled in at the
            // bottom still appears.
            int num9 = KEY_DIR_3;
            if (num8 != 0) {
                ++num9;
            }
            int num10 = num1;

            // Rows are 30 pixels apart starting at y 144; the loop also stops once i reaches the
            // topic's line count.
            for (int i = 0; i < num9; ++i) {
                if (japan) {
                    if (i >= j_help[app.help_sub_idx].Length) {
                        break;
                    }
                } else {
                    if (i >= e_help[app.help_sub_idx].Length) {
                        break;
                    }
                }

                int j = 0;
                // x is reset to the base 467 for each row because a $ directive shifts it for that
                // row only.
                num1 = num10;

                if (japan) {
                    // Empty lines draw nothing but still take up a row.
                    if (j_help[app.help_sub_idx][i + num3 + num7].Length > 0) {
                        __setColor(app, 16777215);

                        // Markup is read in a fixed order, each part optional: any number of '#'
                        // plus three digits, each drawing that help_ptn_tbl entry unless its first
                        // column is negative, with its third column added to the row y; then '$'
                        // number '$' adding pixels to x; then '@' plus one digit picking a colour;
                        // then '*' to centre the rest at x 479, or else the rest drawn at x.
                        while (j_help[app.help_sub_idx][i + num3 + num7][j] == 35) {
                            int num11 = int.Parse(j_help[app.help_sub_idx][i + num3 + num7].Substring(j + 1, 3));
                            if (help_ptn_tbl[num11][0] >= 0) {
                                draw_ptn(app, help_ptn_tbl[num11][0], help_ptn_tbl[num11][1], num2 + help_ptn_tbl[num11][2] - num8);
                            }
                            j += 4;
                        }

                        // For "$40$Hello" the scan stops at k 3, Substring(1, 2) gives 40, x
                        // becomes 507 and j moves to 4, the start of the text.
                        if (j_help[app.help_sub_idx][i + num3 + num7][j] == 36) {
                            int k = 1;
                            while (j_help[app.help_sub_idx][i + num3 + num7][j + k] != 36) {
                                ++k;
                                if (j + k >= j_help[app.help_sub_idx][i + num3 + num7].Length) {
                                    break;
                                }
                            }
                            int num11 = int.Parse(j_help[app.help_sub_idx][i + num3 + num7].Substring(j + 1, k - 1));
                            num1 += num11;
                            j += k + 1;
                        }

                        if (j_help[app.help_sub_idx][i + num3 + num7][j] == 64) {
                            // The digit indexes the four-entry numArray, so only 0 to 3 select a
                            // colour.
                            int num11 = int.Parse(j_help[app.help_sub_idx][i + num3 + num7].Substring(j + 1, 1));
                            __setColor(app, numArray[num11]);
                            j += 2;
                        }

                        if (j_help[app.help_sub_idx][i + num3 + num7][j] == 42) {
                            drawStringCenter(j_help[app.help_sub_idx][i + num3 + num7].Substring(j + 1), 479, num2 - num8);
                        } else {
                            _drawString(j_help[app.help_sub_idx][i + num3 + num7].Substring(j), num1, num2 - num8);
                        }
                    }

                } else if (e_help[app.help_sub_idx][i + num3 + num7].Length > 0) {
                    // The English branch parses the same markup from e_help.
                    __setColor(app, 16777215);

                    while (e_help[app.help_sub_idx][i + num3 + num7][j] == 35) {
                        int num11 = int.Parse(e_help[app.help_sub_idx][i + num3 + num7].Substring(j + 1, 3));
                        if (help_ptn_tbl[num11][0] >= 0) {
                            draw_ptn(app, help_ptn_tbl[num11][0], help_ptn_tbl[num11][1], num2 + help_ptn_tbl[num11][2] - num8);
                        }
                        j += 4;
                    }

                    if (e_help[app.help_sub_idx][i + num3 + num7][j] == 36) {
                        int k = 1;
                        while (e_help[app.help_sub_idx][i + num3 + num7][j + k] != 36) {
                            ++k;
                            if (j + k >= e_help[app.help_sub_idx][i + num3 + num7].Length) {
                                break;
                            }
                        }
                        int num11 = int.Parse(e_help[app.help_sub_idx][i + num3 + num7].Substring(j + 1, k - 1));
                        num1 += num11;
                        j += k + 1;
                    }

                    if (e_help[app.help_sub_idx][i + num3 + num7][j] == 64) {
                        int num11 = int.Parse(e_help[app.help_sub_idx][i + num3 + num7].Substring(j + 1, 1));
                        __setColor(app, numArray[num11]);
                        j += 2;
                    }

                    if (e_help[app.help_sub_idx][i + num3 + num7][j] == 42) {
                        drawStringCenter(e_help[app.help_sub_idx][i + num3 + num7].Substring(j + 1), 479, num2 - num8);
                    } else {
                        _drawString(e_help[app.help_sub_idx][i + num3 + num7].Substring(j), num1, num2 - num8);
                    }
                }

                num2 += 30;
            }

            // Colour-0 strips over y 114 to 144 and 597 to 627, plus gradient bands just inside
            // them, cover rows drawn past the window edges as they scroll.
            __setColor(app, 0);
            _fillRect(4, 114, 952, 30);
            _fillRect(4, 597, 952, 30);
            fillRectGradationRGB(4, 144, 952, 24, 0, 0, 100, 0, 0);
            fillRectGradationRGB(4, 573, 952, 24, 0, 0, 0, 100, 0);

            if (japan) {
                // The scroll bar uses the same units as menu_help_ctrl: line count * 24 against a
                // 360 window, at the current offset.
                draw_item_bar_analog(app, 914, 179, 382, j_help[app.help_sub_idx].Length * 24, 360, (int) app.help_idx_sta);
            } else {
                draw_item_bar_analog(app, 914, 179, 382, e_help[app.help_sub_idx].Length * 24, 360, (int) app.help_idx_sta);
            }

            __setColor(app, 16777215);
            setHutiColor(app, 0);

            if (japan) {
                drawString_sub(app, help_head[app.help_sub_idx], 480, 50, 5);
            } else {
                drawString_sub(app, e_help_head[app.help_sub_idx], 480, 50, 5);
            }
        }
        setFont(0, -1);
    }

    /// <summary>
    /// Back action: from the topic list it leaves the help menu, restoring the main menu selection
    /// and clearing the flag set by menu_help_init; from the text view it only deletes image slot
    /// 40 and returns to the list.
    /// </summary>
    private void menu_help_ret(gameSystem.GameLib app) {
        if (app.sys_menu_pha == 0) {
            sel_ctrl_sub_init(app, 2, (int) app.selMnu, 10, 5, 1);
            app.sub_cock_draw_cancel_flg = 0;
            app.genCnt = 0;
            app.menu_title = "MENU";
            kill_menu();
        } else {
            image_delete(app, 40);
            app.sys_menu_pha = 0;
        }
    }

    /// <summary>
    /// Opens the item screen on list group 4 with the group cursor at 3 and selSys copied from
    /// selMnu, sharing menu_item_ctrl, menu_item_draw and menu_item_ret with menu_item_init. Unlike
    /// that method it calls no sel_ctrl_init, sets no unload request and does not move focus to the
    /// list.
    /// </summary>
    private void menu_key_item_init(gameSystem.GameLib app) {
        app.sftKeyChg = 3;
        app.have_item_list_max = 0;
        app.show_item_sel = 0;
        app.selGrp = 3;
        app.selSys = app.selMnu;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        // player_max is cached here; menu_item_ctrl passes it to sel_ctrl_init when an item in
        // mode 1 needs a choice.
        app.player_max = (sbyte) player_num_get(app);

        item_list_make(app, 4);

        image_ptn_set_name_png(app, "set", 34, null, -1, 8, 120);
        image_ptn_set_name_png(app, "set", 8, null, -1, 15, 120);

        app.menu_title = "KEYITEM";
        add_menu(new gameSystem.Delegate(menu_item_ctrl), new gameSystem.Delegate(menu_item_draw), new gameSystem.Delegate(menu_item_ret));
    }

    /// <summary>
    /// Opens the item screen on group 0, builds its list and loads image sets 34 and 8 before
    /// pushing the shared item menu handlers.
    /// </summary>
    private void menu_item_init(gameSystem.GameLib app) {
        app.sftKeyChg = 3;
        app.have_item_list_max = 0;
        app.show_item_sel = 0;
        app.selGrp = 0;
        app.selSys = 0;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.player_max = (sbyte) player_num_get(app);

        item_list_make(app, 0);

        // Focus starts on the item list when the list is not empty, unless bit 1024 of joyTrg is
        // set this frame, in which case it stays on the group row.
        if ((app.joyTrg & 1024L) == 0L && app.have_item_list_max > 0) {
            app.selSys = 1;
        }

        // The 5 passed here matches the five entries of numArray in menu_item_ctrl.
        sel_ctrl_init(app, 1, app.selGrp, 5);

        image_ptn_set_name_png(app, "set", 34, null, -1, 8, 120);
        image_ptn_set_name_png(app, "set", 8, null, -1, 15, 120);

        GSYS.res_unload_req_flg = 1;
        app.menu_title = "ITEM";
        add_menu(new gameSystem.Delegate(menu_item_ctrl), new gameSystem.Delegate(menu_item_draw), new gameSystem.Delegate(menu_item_ret));
    }

    /// <summary>
    /// Per-frame input for the item screen. selSys 0 puts focus on the group row, driven by
    /// sel_ctrl; selSys 1 puts it on the item list, driven by item_csr_ctrl2. Confirming a usable
    /// item either queues a battle action or, outside battle, may set bit 128 of mnuFlg, and while
    /// that bit is set this method does nothing.
    /// </summary>
    private void menu_item_ctrl(gameSystem.GameLib app) {
        int num1, num2;
        int num3 = 0;
        int num4 = 0;
        int[] numArray = new int[] {0, 1, 2, 3, 4};

        if ((app.mnuFlg & 128) == 0) {
            // While the list has focus, the highlighted item's bit (item number + 1) is set
            // through byte_bit_set only when byte_bit_get returns 0, so each item is marked once.
            if (app.selSys != 0 && byte_bit_get(app, app.scr_flg, 1152, 58, (int)app.have_item_list[app.itemIdx] + 1) == 0) {
                byte_bit_set(app, app.scr_flg, 1152, 58, (int)app.have_item_list[app.itemIdx] + 1, 1);
            }

            // A nonzero item_chg_flg blocks all input handling.
            if (app.item_chg_flg == 0) {
                if ((app.joyCnt & 1225L) == 0L) {
                    // A group key maps to a group index by subtracting 21 from get_sc_key_idx; the
                    // list is rebuilt from its start and focus moves to it if it has items. num4
                    // then stops the rest of this frame's input.
                    if ((app.joyTrg & 266287972352L) != 0L) {
                        app.selGrp = get_sc_key_idx(app.joyTrg & 266287972352L) - 21;
                        app.itemIdx = 0;
                        app.itemIdxSta = 0;

                        // numArray maps each group index to itself, so the group number goes to
                        // item_list_make unchanged.
                        item_list_make(app, numArray[app.selGrp]);
                        sel_ctrl_init(app, 1, (int) app.selGrp, 5);
                        app.selSys = 0;
                        if (app.have_item_list_max > 0) {
                            app.selSys = 1;
                        }
                        snd_req_sub(app, 14, 1);
                        num4 = 1;
                    }
                    if (num4 == 0) {
                        if ((app.joyTrg & 8589930496L) != 0L) {
                            // A direct pick gives a visible slot index, offset by itemIdxSta to
                            // get the list index. Picking a new item only moves the cursor, and
                            // also moves focus to the list if it was on the groups; picking the
                            // highlighted item again in group 0 with a non-empty list uses it.
                            num1 = app.itemIdxSta + get_sc_key_idx(app.joyTrg & 8589930496L);
                            if (app.itemIdx != num1) {
                                snd_req_sub(app, 13, 1);
                                app.itemIdx = num1;
                                if (app.selSys == 0) {
                                    num3 = 1;
                                }
                            } else if (app.have_item_list_max > 0 && app.selGrp == 0) {
                                num3 = 1;
                            }
                        } else if ((app.joyTrg & 17592186044416L) != 0L) {
                            snd_req_sub(app, 13, 1);
                            // Page keys move itemIdxSta and itemIdx together through menu_page_up
                            // and menu_page_down, bounded by have_item_list_max.
                            menu_page_up(ref app.itemIdxSta, ref app.itemIdx, (int) app.have_item_list_max, 21);
                        } else if ((app.joyTrg & 35184372088832L) != 0L) {
                            snd_req_sub(app, 13, 1);
                            menu_page_down(ref app.itemIdxSta, ref app.itemIdx, (int) app.have_item_list_max, 21, 7);
                        }
                    }
                }

                if (num4 == 0) {
                    // Confirm, or a pick flagged in num3, does nothing on an empty list, moves
                    // focus from the groups to the list, and uses an item only when group 0 is
                    // selected.
                    if ((app.joyTrg & 1024L) != 0L || num3 != 0) {
                        if (app.have_item_list_max > 0) {
                            if (app.selSys == 0) {
                                snd_req_sub(app, 14, 1);
                                app.selSys = 1;

                            } else if (app.selGrp == 0) {
                                app.joy_wait = 2;
                                // In battle, items whose item_dat_tbl column 2 is 25 or 26 are
                                // refused while living_chr_get returns btl_ply_max, and items with
                                // bit 2048 in effect column 2 are refused while scr_hensu[317] is
                                // 97, 98 or 102. Otherwise the old btl_pha is pushed onto
                                // ret_btl_pha and the phase becomes 6, or 7 for column 2 value 27,
                                // which also takes skillIdxSta from effect column 4.
                                if (app.battle_flg) {
                                    if ((item_dat_tbl[(int) app.have_item_list[app.itemIdx]][2] != 25 &&
                                            item_dat_tbl[(int) app.have_item_list[app.itemIdx]][2] != 26) ||
                                            living_chr_get(app, 0) != (int) app.btl_ply_max) {
                                        if ((item_effect_no_tbl[(int) app.have_item_list[app.itemIdx]][2] & 2048) == 0 ||
                                                (app.scr_hensu[317] != 97 &&
                                                app.scr_hensu[317] != 102 &&
                                                app.scr_hensu[317] != 98)) {
                                            num1 = app.btl_pha;
                                            app.btl_pha = 6;
                                            app.btl_com_dat = 3;
                                            app.tag_set_flg = false;
                                            app.not_flip_cnt = 1;
                                            if (item_dat_tbl[(int) app.have_item_list[app.itemIdx]][2] == 27) {
                                                app.area_check = 0;
                                                app.btl_pha = 7;
                                                app.skillIdxSta = item_effect_no_tbl[(int) app.have_item_list[app.itemIdx]][4];
                                                fast_tag_set_sub(app, 1, 0, item_effect_no_tbl[(int) app.have_item_list[app.itemIdx]][1]);
                                            } else {
                                                fast_tag_set_sub(app, 0, 0, item_effect_no_tbl[(int) app.have_item_list[app.itemIdx]][1]);
                                            }
                                            snd_req_sub(app, 14, 1);
                                            app.ret_btl_pha[app.ret_btl_pha_idx++] = num1;
                                        }
                                    }
                                } else {
                                    // Outside battle the owned flag lives in scr_flg: item numbers
                                    // below 264 at 660 + number, the rest at 600 + number - 264,
                                    // so item 270 checks scr_flg[606]. The item also needs bit 16
                                    // in item_dat_tbl column 0.
                                    num2 = 660;
                                    int index1 = app.have_item_list[app.itemIdx];
                                    if ((int) app.have_item_list[app.itemIdx] >= 264) {
                                        num2 = 600;
                                        index1 = app.have_item_list[app.itemIdx] - 264;
                                    }
                                    if (app.scr_flg[num2 + index1] != 0 &&
                                            (item_dat_tbl[(int) app.have_item_list[app.itemIdx]][0] & 16) != 0) {
                                        snd_req_sub(app, 14, 1);
                                        // Column 2 values 6 to 8, 36, 38, 39, 52 and 53 use mode 2
                                        // with sel_ctrl_init given 1; 41 starts a warp through
                                        // menu_item_warp_init with mnuFlg bit 1048576 when
                                        // scr_hensu[256] and [299] are both 0, else shows a
                                        // dialog; any other value uses mode 1 with player_max
                                        // entries.
                                        if (item_dat_tbl[(int) app.have_item_list[app.itemIdx]][2] == 36 ||
                                                item_dat_tbl[(int) app.have_item_list[app.itemIdx]][2] == 38 ||
                                                item_dat_tbl[(int) app.have_item_list[app.itemIdx]][2] == 39 ||
                                                item_dat_tbl[(int) app.have_item_list[app.itemIdx]][2] >= 6 &&
                                                item_dat_tbl[(int) app.have_item_list[app.itemIdx]][2] <= 8 ||
                                                (item_dat_tbl[(int) app.have_item_list[app.itemIdx]][2] == 52 ||
                                                item_dat_tbl[(int) app.have_item_list[app.itemIdx]][2] == 53)) {
                                            app.item_use_mode = 2;
                                            sel_ctrl_init(app, 1, (int) app.selUse, 1);
                                            app.mnuFlg |= 128;
                                        } else if (item_dat_tbl[(int) app.have_item_list[app.itemIdx]][2] == 41) {
                                            if (app.scr_hensu[256] == 0 &&
                                                    app.scr_hensu[299] == 0) {
                                                app.mnuFlg |= 1048576;
                                                menu_item_warp_init(app);
                                            } else {
                                                app.sftKeyChg = 0;
                                                app.dialogFlg = 2;
                                                if (japan) {
                                                    dialog(app, "使用出来ませんでした｡");
                                                } else {
                                                    dialog(app, "Could not be used.");
                                                }
                                            }
                                        } else {
                                            app.item_use_mode = 1;
                                            sel_ctrl_init(app, 1, (int) app.selUse, (int) app.player_max);
                                            app.mnuFlg |= 128;
                                        }
                                        // These fields are recorded on every branch above,
                                        // including the warp and the refused warp.
                                        app.use_item_num = app.have_item_list[app.itemIdx];
                                        app.use_item_wait_cnt = 0;
                                        app.sftKeyChg2 = 0;
                                        app.last_cur_col = app.cur_col;
                                    }
                                }
                            }
                        }
                    } else if (app.selSys == 0) {
                        // On the group row, sel_ctrl moves the cursor and the list is rebuilt only
                        // when the group actually changes; focus stays on the group row.
                        num1 = sel_ctrl(app);
                        if (num1 != app.selGrp) {
                            app.selGrp = num1;
                            app.itemIdx = 0;
                            app.itemIdxSta = 0;
                            item_list_make(app, numArray[app.selGrp]);
                        }
                    } else {
                        num1 = app.itemIdxSta;
                        // On the list, item_csr_ctrl2 handles the cursor, given
                        // have_item_list_max.
                        item_csr_ctrl2(app, 3, (int) app.have_item_list_max, 7);
                    }
                }
            }
        }
    }
}
