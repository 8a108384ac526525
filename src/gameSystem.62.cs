public partial class gameSystem
{
    private void mini_map_obj_pos_set(GameLib app, int mapNum, int mx, int my)
    {
        app.mini_map_obj_act = 0;
        if (mx == 0 && my == 0)
        {
            return;
        }
        // The marker is placed only while the ride value is nonzero; otherwise mini_map_obj_act
        // stays 0 from the reset above, so mini_map_pos_draw skips the marker.
        if (app.scr_flg[KEY_DIR_25] != 0)
        {
            // mini_map_png_data_tbl ends with a -1 map number, and the first row for mapNum wins;
            // if no row matches, no marker is placed.
            for (int i = 0; mini_map_png_data_tbl[i][0] != -1; i++)
            {
                if (mini_map_png_data_tbl[i][0] == mapNum)
                {
                    int pngIdx = mini_map_png_data_tbl[i][1];
                    int pngSize = mini_map_png_size_tbl[pngIdx];
                    int baseX = mini_map_png_data_tbl[i][2];
                    int baseY = mini_map_png_data_tbl[i][3];
                    // Positions are in units where one map cell spans 60, so a map of map_size_x
                    // cells is map_size_x * 60 wide.
                    int mapW = app.map_size_x * 60;
                    int mapH = app.map_size_y * 60;
                    // The multiplication comes before the division so integer rounding happens
                    // once: mx 10, pngSize 120 and a 20-cell map give 10*60*120/1200 = 60.
                    int ofsX = mx * 60 * pngSize / mapW;
                    int ofsY = my * 60 * pngSize / mapH;
                    app.mini_map_obj_px = (short)(baseX + ofsX);
                    app.mini_map_obj_py = (short)(baseY + ofsY);
                    app.mini_map_obj_act = 1;
                    break;
                }
            }
        }
    }

    private void mini_map_pos_draw(GameLib app, int wx, int wy)
    {
        // fill_tex_no is set to -1 for the fills below and restored afterwards, so later fills
        // keep their texture setting.
        int savedTexNo = this.shared_data.fill_tex_no;
        int mapW = app.map_size_x * 60;
        int mapH = app.map_size_y * 60;
        // The player's position is scaled to the mini map image: gchr_x 600 on a 1200-wide map
        // with a 120-pixel image gives offset 60.
        int ofsX = app.gchr_x[app.v2_scr_chr] * app.mini_map_png_siz / mapW;
        int ofsY = app.gchr_y[app.v2_scr_chr] * app.mini_map_png_siz / mapH;
        int px = wx + ofsX + app.mini_map_png_px;
        int py = wy + ofsY + app.mini_map_png_py;
        // Bit 2 of sysTim flips every 4 ticks, so the player marker alternates between the two
        // colours.
        if (((int)app.sysTim >> 2 & 1) != 0)
        {
            this.shared_data.fill_tex_no = -1;
            __setColor(app, 16718311);
        }
        else
        {
            __setColor(app, 0);
            this.shared_data.fill_tex_no = -1;
        }
        // size is one map cell scaled to the image. When it falls below 8 it is raised to 8 and
        // shifted back by half the growth so it stays centred: 6 gives pad 1 and size 8.
        int size = 60 * app.mini_map_png_siz / mapW;
        if (size < 8)
        {
            int pad = (8 - size) / 2;
            px -= pad;
            py -= pad;
            size = 8;
        }
        _fillRect(px, py, size, size);
        __setColor(app, 0);
        this.shared_data.fill_tex_no = savedTexNo;
        // The object marker is drawn after the player marker and with the same size, so it lies on
        // top.
        if (app.mini_map_obj_act != 0)
        {
            px = wx + app.mini_map_obj_px;
            py = wy + app.mini_map_obj_py;
            this.mini_map_obj_pos_draw(app, px, py, size);
        }
    }

    /// <summary>
    /// Draws three nested squares at wx, wy. Each square is inset by step on every side from the
    /// one before it, and the colours come from a row of colorTbl chosen by time.
    /// </summary>
    private void mini_map_obj_pos_draw(GameLib app, int wx, int wy, int ww)
    {
        int[][] colorTbl = new int[][]
        {
            new int[]
            {
                16711680,
                16777215,
                16744833
            },
            new int[]
            {
                16744833,
                16744833,
                16777215
            },
            new int[]
            {
                16777215,
                16711680,
                16744833
            },
            new int[]
            {
                16744833,
                16744833,
                16711680
            }
        };
        // The phase advances once every 4 ticks and cycles through the four rows, so the colours
        // of the three squares rotate.
        int phase = ((int)app.sysTim >> 2) % 4;
        // step is a sixth of the width and at least 1: ww 12 gives step 2 and squares of 12, 8 and
        // 4; ww 3 gives step 1 and squares of 3, 1 and 1.
        int step = ww / 3 / 2;
        if (step <= 0)
        {
            step = 1;
        }
        __setColor(app, colorTbl[phase][0]);
        _fillRect(wx, wy, ww, ww);
        for (int i = 0; i < 2; i++)
        {
            wx += step;
            wy += step;
            ww -= step * 2;
            // The width is clamped at 1 so a small marker still draws its inner squares.
            if (ww <= 0)
            {
                ww = 1;
            }
            __setColor(app, colorTbl[phase][i + 1]);
            _fillRect(wx, wy, ww, ww);
        }
    }

    /// <summary>
    /// Draws rings around the rectangle x, y, w, h, one ring per row of frameTbl until the -1 row.
    /// Each ring is drawn outside the previous one.
    /// </summary>
    private void mini_map_waku_draw(GameLib app, int x, int y, int w, int h)
    {
        int[][] frameTbl = new int[][]
        {
            new int[]
            {
                2,
                8421504
            },
            new int[]
            {
                2,
                16777215
            },
            new int[]
            {
                -1
            }
        };
        for (int i = 0; frameTbl[i][0] != -1; i++)
        {
            int thick = frameTbl[i][0];
            // Each ring first grows the rectangle outward by its own thickness. With x 10, w 100
            // and two rings of 2, the first ring spans x 8 to 112 and the second x 6 to 114.
            x -= thick;
            y -= thick;
            w += thick * 2;
            h += thick * 2;
            __setColor(app, frameTbl[i][1]);
            // The four bars are the top, left, bottom and right edges, each thick units wide, so
            // the ring leaves the inside untouched.
            _fillRect(x, y, w, thick);
            _fillRect(x, y, thick, h);
            _fillRect(x, y + h - thick, w, thick);
            _fillRect(x + w - thick, y, thick, h);
        }
    }

    private void scr_go_pause_init(GameLib app)
    {
        this.scr_go_pause_req(app, 0);
    }

    /// <summary>
    /// Mode 2 only raises the kill request and leaves the current mode as it is, so the running
    /// handler can shut itself down on its next call. Any other mode replaces the current mode and
    /// clears a pending kill.
    /// </summary>
    private void scr_go_pause_req(GameLib app, int mode)
    {
        if (mode == 2)
        {
            app.scr_go_pause_kill = 1;
            return;
        }
        app.scr_go_pause_mode = (short)mode;
        app.scr_go_pause_kill = 0;
    }

    private void scr_go_pause_ctrl(GameLib app)
    {
        // Only mode 1 has a handler; mode 0 and any other value do nothing each frame.
        if (app.scr_go_pause_mode == 1)
        {
            this.scr_go_pause_shop_exec(app);
            return;
        }
    }

    private void scr_go_pause_shop_exec(GameLib app)
    {
        // A pending kill clears the shop index in scr_hensu[303], returns to mode 0 and clears
        // both key-change flags before the shop runs again.
        if (app.scr_go_pause_kill != 0)
        {
            app.scr_hensu[303] = 0;
            this.scr_go_pause_init(app);
            app.chg_key_flg = (app.chg_key_flgw = 0L);
            return;
        }
        app.sftKeyChg = 3;
        // select_shop_item runs with the current shop index; once that index reads 0 after the
        // call, the pause returns to mode 0.
        this.select_shop_item(app, (int)app.scr_hensu[303]);
        if (app.scr_hensu[303] == 0)
        {
            this.scr_go_pause_init(app);
        }
    }

    private void map_floor_num_get(GameLib app, int mapNum)
    {
        // mapNum packs a floor column in its low 2 bits and a row index in bits 2 to 7. For
        // example 21 gives floorIdx 1 and mapIdx 5. Column 9 of that row holds the name index.
        int floorIdx = mapNum & 3;
        int mapIdx = mapNum >> 2 & 63;
        app.map_floor_num_flo = this.map_floor_num_tbl[mapIdx][floorIdx];
        app.map_floor_num_nam = this.map_floor_num_tbl[mapIdx][9];
        app.map_floor_num_typ = 0;
        app.map_floor_num_idx = 0;
        // The special table ends with -1 and is matched on the whole mapNum. The first match sets
        // the type and the data index used by map_floor_num_sp_get; without a match the type stays
        // 0.
        for (int i = 0; this.map_floor_num_sp_tbl[i][0] != -1; i++)
        {
            if ((int)this.map_floor_num_sp_tbl[i][0] == mapNum)
            {
                app.map_floor_num_typ = (short)this.map_floor_num_sp_tbl[i][1];
                app.map_floor_num_idx = (short)this.map_floor_num_sp_tbl[i][2];
                return;
            }
        }
    }

    /// <summary>
    /// Replaces the floor and name set by map_floor_num_get with a row of map_floor_num_sp_data,
    /// chosen from a runtime value, when the map has a special type.
    /// </summary>
    private void map_floor_num_sp_get(GameLib app)
    {
        int typ = app.map_floor_num_typ;
        int idx = app.map_floor_num_idx;
        int sel = -1;
        int count = 0;
        // Rows are counted up to the one whose floor entry is 99. With type 0 or a negative index,
        // count stays 0 and the range check below leaves the values unchanged.
        if (typ != 0 && idx >= 0)
        {
            count = 0;
            while ((int)this.map_floor_num_sp_data[idx][count][0] != 99)
            {
                count++;
            }
        }
        switch (typ)
        {
            case 1:
                sel = app.scr_stop_idx;
                break;
            case 2:
                // Type 2 picks the row from the player's gchr_height entry for the facing value
                // gchr_muki & 3.
                sel = (int)app.gchr_height[app.plyIdx][(int)(app.gchr_muki[(int)app.plyIdx] & 3)];
                break;
        }
        // A selector outside the counted rows, including -1 for an unknown type, keeps the floor
        // and name from map_floor_num_get.
        if (sel >= 0 && sel < count)
        {
            app.map_floor_num_flo = (short)this.map_floor_num_sp_data[idx][sel][0];
            app.map_floor_num_nam = (short)this.map_floor_num_sp_data[idx][sel][1];
        }
    }

    private void map_floor_num_draw(GameLib app)
    {
        int visible = 1;
        // Nothing is drawn for floor 0, for scr_msg_wait 3, while Scr_lock_chk reports true, or
        // while the KEY_DIR_3 flag is set.
        if (app.map_floor_num_flo == 0 || app.scr_msg_wait == 3 || this.Scr_lock_chk(app) || app.scr_flg[KEY_DIR_3] != 0)
        {
            visible = 0;
        }
        if (visible > 0)
        {
            int floor = app.map_floor_num_flo;
            int nameIdx = app.map_floor_num_nam;
            string text;
            // The name comes from map_str or e_map_str depending on the japan flag, so both tables
            // must hold the same name indexes.
            if (gameSystem.japan)
            {
                text = gameSystem.map_str[nameIdx];
            }
            else
            {
                text = gameSystem.e_map_str[nameIdx];
            }
            if (floor > 0)
            {
                text = text + " : " + floor + "F";
            }
            else
            {
                floor *= -1;
                text = text + " : B" + floor + "F";
            }
            this.shared_data.sys_2d_ofs_x = 0;
            this.shared_data.sys_2d_ofs_y = 0;
            // The box is the text width plus KEY_DIR_20, centred on the screen. Its top depends on
            // cock_draw_alpha, and its bottom edge is kept in map_name_pos_y.
            int boxW = this.get_str_width(text) + KEY_DIR_20;
            int boxH = KEY_DIR_28;
            int boxX = (this.screen_width - boxW) / 2;
            int boxY = this.cock_draw_alpha - 100;
            this.map_name_pos_y = boxY + boxH;
            this.fillRectRGB(boxX, boxY, boxW, boxH, -2145378272, -1, 1);
            int srcX = 0;
            int srcY = 0;
            int capW = 160;
            int capH = KEY_DIR_ANA_ALL;
            // Both end caps come from the same texture: the left one from source row 0, the right
            // one from source row capH. Each is centred on a side edge of the box by shifting it
            // half of its 160 width.
            this.SprReqSub(this.shared_data.sys_tex_font[2], boxX - capW / 2, boxY, srcX / 1, srcY / 1, capW / 1, capH / 1, 0, 0, 100, 100, 0, -1, 0, 100, 100);
            srcY = capH;
            this.SprReqSub(this.shared_data.sys_tex_font[2], boxX + boxW - capW / 2, boxY, srcX / 1, srcY / 1, capW / 1, capH / 1, 0, 0, 100, 100, 0, -1, 0, 100, 100);
            __setColor(app, 16777215);
            // The text is drawn centred on the box middle, 4 below its top.
            this.drawString_sub(app, text, boxX + boxW / 2, boxY + 4, 1);
        }
    }

    private void home_map_set(GameLib app, int mapNum)
    {
        // While scr_flg[1660] is set, the home map is not changed.
        if (app.scr_flg[1660] != 0)
        {
            return;
        }
        // Only maps listed in home_map_pos_tbl are stored as the home map; other map numbers leave
        // scr_hensu[1401] as it was.
        if (this.home_map_idx_get(app, mapNum) != -1)
        {
            app.scr_hensu[1401] = (short)mapNum;
        }
    }

    private int home_map_idx_get(GameLib app, int mapNum)
    {
        int result = -1;
        // Linear scan up to the -1 row. The first matching row index is returned, or -1 when the
        // map is not listed.
        for (int i = 0; this.home_map_pos_tbl[i][0] != -1; i++)
        {
            if ((int)this.home_map_pos_tbl[i][0] == mapNum)
            {
                result = i;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Creates the inner rows of the per-map and per-character arrays. It must run before any code
    /// indexes them, and the outer arrays must already exist with at least these lengths.
    /// </summary>
    private void gctrl_mem_init(GameLib app)
    {
        for (int i = 0; i < 150; i++)
        {
            app.gchr_height[i] = new sbyte[4];
        }
        for (int i = 0; i < 12; i++)
        {
            app.ply_pos_buf[i] = new short[2];
        }
        for (int i = 0; i < 254; i++)
        {
            app.map_data[i] = new int[200];
            app.map_data_put[i] = new int[200];
            app.map_atr_cnt[i] = new sbyte[200];
            app.map_dat_height[i] = new sbyte[200];
        }
        for (int i = 0; i < 8; i++)
        {
            this.spc_key_buff[i] = new long[6];
        }
        for (int i = 0; i < 2; i++)
        {
            app.hako_nose_chr[i] = new sbyte[9];
        }
    }

    /// <summary>
    /// Reads the file into the shared any_buff, up to 524288 bytes. On success it records the size
    /// in slot 0 and returns 0. A read of 0 bytes or less returns -1 and leaves the earlier cache
    /// values in place.
    /// </summary>
    private int file_cash_set(string fname)
    {
        sbyte[] any_buff = Glb.Wk.game_system.gameLibWork.any_buff;
        int size = this.file_read(fname, any_buff, 0, 524288);
        int result = -1;
        if (size > 0)
        {
            result = 0;
            // The cache refers to the shared buffer itself, so any later use of any_buff changes
            // what file_cash_buff_get returns.
            this.file_cash_buff = any_buff;
            this.file_cash_buff_size[result] = size;
        }
        return result;
    }

    private sbyte[] file_cash_buff_get(int fidx)
    {
        sbyte[] result = this.file_cash_buff;
        return result;
    }

    private int file_cash_size_get(int fidx)
    {
        return this.file_cash_buff_size[fidx];
    }

    /// <summary>
    /// Returns the map pattern at position x, y, in units of 60 per cell. Outside the scroll range
    /// it returns 0. When the current map has an animation table, the pattern is swapped for its
    /// current animation frame.
    /// </summary>
    private int map_ptn_no_get(GameLib app, int x, int y)
    {
        int aniIdx = 9999;
        int minX = app.scr_min_x / 60;
        int maxX = app.scr_max_x / 60;
        int minY = app.scr_min_y / 60;
        int maxY = app.scr_max_y / 60;
        int idx = this.gctrl_map_png_idx_get(app);
        // 9999 marks "no animation"; a table whose first entry is -1 also counts as having none.
        if (idx >= 0 && idx < this.map_ani_ofs_tbl.Length && (int)this.map_ani_ofs_tbl[idx][0][0][0] != -1)
        {
            aniIdx = idx;
        }
        int cx = x / 60;
        int cy = y / 60;
        int ptn;
        if (cy < minY || cy >= maxY || cx < minX || cx >= maxX)
        {
            ptn = 0;
        }
        else
        {
            // Only the low 16 bits of map_data_put are the pattern number, and the array is
            // indexed column first.
            ptn = ((int)app.map_data_put[cx][cy] & 65535);
        }
        if (9999 != aniIdx)
        {
            for (int i = 0; i < this.map_ani_ofs_tbl[aniIdx][0].Length; i++)
            {
                // Each entry holds the base pattern, a wait, and then the extra frames, so
                // frameCnt is the extras plus the base. An entry of length 4 gives 3 frames.
                int frameCnt = this.map_ani_ofs_tbl[aniIdx][0][i].Length - 2 + 1;
                int basePtn = (int)this.map_ani_ofs_tbl[aniIdx][0][i][0];
                int wait = (int)this.map_ani_ofs_tbl[aniIdx][0][i][1];
                if (basePtn == ptn)
                {
                    // The frame advances every wait ticks. With wait 10, sysTim 25 and 3 frames,
                    // idx is 2 and the pattern is the entry at position 3. Frame 0 keeps the base
                    // pattern and lets the scan go on.
                    idx = (int)(app.sysTim / wait % (long)frameCnt);
                    if (idx != 0)
                    {
                        ptn = (int)this.map_ani_ofs_tbl[aniIdx][0][i][2 + idx - 1];
                        break;
                    }
                }
            }
        }
        return ptn;
    }

    private int gctrl_map_png_idx_get(GameLib app)
    {
        int result = -1;
        for (int i = 0; i < this.map_png_name_tbl.Length; i++)
        {
            for (int j = 0; j < this.map_png_name_tbl[i].Length; j++)
            {
                // The current map's atr file name, taken from the map number in scr_hensu[299], is
                // matched against every name group. Setting i to Length together with break ends
                // both loops at the first match.
                if (this.map_atr_file_table[(int)app.scr_hensu[299]][1] == this.map_png_name_tbl[i][j])
                {
                    result = i;
                    i = this.map_png_name_tbl.Length;
                    break;
                }
            }
        }
        return result;
    }

    private void ship_btn_ctrl_init(GameLib app)
    {
        app.ship_btn_ctrl_typ = 0;
    }

    private void ship_btn_ctrl(GameLib app, int tid)
    {
        // The button type is only worked out on map 0; on any other map it is reset to 0.
        if (app.scr_hensu[299] == 0)
        {
            // The low 8 bits of the ride value select the case: 0 uses the tid argument (2 gives
            // type 2, 1 gives type 3), 1 gives type 1 only when ship_oriru_chk is nonzero, and 2
            // always gives type 1.
            int rideTyp = app.scr_flg[KEY_DIR_25] & 255;
            app.ship_btn_ctrl_typ = 0;
            if (rideTyp == 0)
            {
                if (tid == 2)
                {
                    app.ship_btn_ctrl_typ = 2;
                    return;
                }
                if (tid == 1)
                {
                    app.ship_btn_ctrl_typ = 3;
                    return;
                }
            }
            else if (rideTyp == 1)
            {
                if (this.ship_oriru_chk(app) != 0)
                {
                    app.ship_btn_ctrl_typ = 1;
                    return;
                }
            }
            else if (rideTyp == 2)
            {
                app.ship_btn_ctrl_typ = 1;
            }
            return;
        }
        if (app.ship_btn_ctrl_typ != 0)
        {
            app.ship_btn_ctrl_typ = 0;
        }
    }

    private int select_btn_typ_get(GameLib app)
    {
        // Later checks override earlier ones: base type 1 from the two sys_save flags, then 5 for
        // ride 2, 7 for ride 1 with control type 1, otherwise 2 or 6 from the control type.
        int typ = 0;
        if (app.sys_save[KEY_DIR_16] != 0 && app.sys_save[KEY_DIR_19] == 0)
        {
            typ = 1;
        }
        int rideTyp = app.scr_flg[KEY_DIR_25] & 255;
        if (rideTyp == 2)
        {
            typ = 5;
        }
        else if (rideTyp == 1)
        {
            if (app.ship_btn_ctrl_typ == 1)
            {
                typ = 7;
            }
        }
        else if (app.ship_btn_ctrl_typ == 2)
        {
            typ = 2;
        }
        else if (app.ship_btn_ctrl_typ == 3)
        {
            typ = 6;
        }
        return typ;
    }

    private void select_btn_draw(GameLib app, int btnTyp, int wx, int wy, int alpha)
    {
        int pushed = 0;
        // A press counts only when not_flip_cnt is 0 and joy bit 1024 is set; only type 1 changes
        // its image when pressed.
        if (app.not_flip_cnt == 0 && (app.joy & 1024L) != 0L)
        {
            pushed = 1;
        }
        if (btnTyp == 1)
        {
            int tex;
            if (pushed != 0)
            {
                tex = this.shared_data.sys_tex_font[1];
            }
            else
            {
                tex = this.shared_data.sys_tex_font[0];
            }
            this.SprReqSub(tex, wx, wy, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
            return;
        }
        if (btnTyp != 0)
        {
            int[] ptnTbl = new int[]
            {
                -1,
                -1,
                121,
                120,
                121,
                120,
                123,
                122
            };
            // btnTyp must be 0 to 7 or the lookup throws. Types 2 and 4 share pattern 121, 3 and 5
            // share 120, and 6 and 7 use 123 and 122.
            int ptn = ptnTbl[btnTyp];
            if (ptn != -1)
            {
                this.draw_ptn_sub2(app, ptn, wx, wy, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
            }
        }
    }

    public int map_hit_grp_chk(GameLib app, int hit)
    {
        // Values at or below atrWlk[22] never belong to a group. Above it, the group is the first
        // of 0 to 11 whose upper bound atrWlk[8+g] is not below hit and whose count is nonzero;
        // otherwise the result is -1.
        if (hit > (int)app.atrWlk[22])
        {
            // A group with count 0 is skipped even when hit is within its bound. With atrWlk[8] 10
            // of count 0 and atrWlk[9] 20 of count 3, hit 5 returns 1.
            if (hit <= (int)app.atrWlk[8] && app.atrWlkCnt[8] > 0)
            {
                return 0;
            }
            if (hit <= (int)app.atrWlk[9] && app.atrWlkCnt[9] > 0)
            {
                return 1;
            }
            if (hit <= (int)app.atrWlk[10] && app.atrWlkCnt[10] > 0)
            {
                return 2;
            }
            if (hit <= (int)app.atrWlk[11] && app.atrWlkCnt[11] > 0)
            {
                return 3;
            }
            if (hit <= (int)app.atrWlk[12] && app.atrWlkCnt[12] > 0)
            {
                return 4;
            }
            if (hit <= (int)app.atrWlk[13] && app.atrWlkCnt[13] > 0)
            {
                return 5;
            }
            if (hit <= (int)app.atrWlk[14] && app.atrWlkCnt[14] > 0)
            {
                return 6;
            }
            if (hit <= (int)app.atrWlk[15] && app.atrWlkCnt[15] > 0)
            {
                return 7;
            }
            if (hit <= (int)app.atrWlk[16] && app.atrWlkCnt[16] > 0)
            {
                return 8;
            }
            if (hit <= (int)app.atrWlk[17] && app.atrWlkCnt[17] > 0)
            {
                return 9;
            }
            if (hit <= (int)app.atrWlk[18] && app.atrWlkCnt[18] > 0)
            {
                return 10;
            }
            if (hit <= (int)app.atrWlk[19] && app.atrWlkCnt[19] > 0)
            {
                return 11;
            }
        }
        return -1;
    }

    public int map_num_get(GameLib app)
    {
        return (int)app.scr_hensu[299];
    }

    public int get_ride_num(GameLib app)
    {
        return app.scr_flg[KEY_DIR_25];
    }

    /// <summary>
    /// Shifts every stored route point when the map wraps around. Flag bit 1 or 4 picks the x shift
    /// and bit 2 or 8 the y shift, with bit 1 taking priority over 4 and bit 2 over 8.
    /// </summary>
    public void route_search_loop(GameLib app, int flg, int norisiro)
    {
        int loopX = 0;
        int loopY = 0;
        int ofsX = 0;
        int ofsY = 0;
        // The shift is twice norisiro plus one map size in the other direction. With flag 1,
        // norisiro 30 and scr_max_x 1200, x moves by -60 + 1200 = 1140.
        norisiro *= 2;
        if ((flg & 1) != 0)
        {
            ofsX = -norisiro;
            loopX = (int)app.scr_max_x;
        }
        else if ((flg & 4) != 0)
        {
            ofsX = norisiro;
            loopX = -app.scr_max_x;
        }
        if ((flg & 2) != 0)
        {
            ofsY = -norisiro;
            loopY = (int)app.scr_max_y;
        }
        else if ((flg & 8) != 0)
        {
            ofsY = norisiro;
            loopY = -app.scr_max_y;
        }
        // -1 marks an unset route; the optional points are shifted only when they themselves are
        // not -1, so the marker is kept.
        if ((int)app.ply_next_pos_x != -1)
        {
            app.ply_next_pos_x += (short)(ofsX + loopX);
            app.ply_next_pos_y += (short)(ofsY + loopY);
            app.ply_next_pos_start_x += (short)(ofsX + loopX);
            app.ply_next_pos_start_y += (short)(ofsY + loopY);
            if ((int)app.ply_next_pos_disp_x != -1)
            {
                app.ply_next_pos_disp_x += (short)(ofsX + loopX);
                app.ply_next_pos_disp_y += (short)(ofsY + loopY);
            }
            if ((int)app.ply_next_pos_old_x != -1)
            {
                app.ply_next_pos_old_x += (short)(ofsX + loopX);
                app.ply_next_pos_old_y += (short)(ofsY + loopY);
            }
            if ((int)app.ply_next_hosei_x != -1)
            {
                app.ply_next_hosei_x += (short)(ofsX + loopX);
                app.ply_next_hosei_y += (short)(ofsY + loopY);
            }
            Pnt.Point2D point2D = new Pnt.Point2D(0, 0);
            point2D = GSYS.next_map_posi_get((int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx], (int)app.ply_next_pos_disp_x, (int)app.ply_next_pos_disp_y, (int)app.ply_next_talk_id);
            // A negative x from next_map_posi_get carries a position with both signs inverted. It
            // is restored and set as a new target with mode -2, and the displayed point is
            // cleared.
            if (point2D.x < 0)
            {
                point2D.x *= -1;
                point2D.y *= -1;
                app.ply_next_pos_x = -1;
                app.ply_next_pos_y = -1;
                this.ply_next_pos_set(app, point2D.x, point2D.y, -2);
                app.ply_next_pos_disp_x = -1;
                app.ply_next_pos_disp_y = -1;
                return;
            }
            // Otherwise the next step is worked out again from the player's current position.
            point2D = GSYS.next_map_posi_ctrl((int)app.gchr_x[app.plyIdx], (int)app.gchr_y[app.plyIdx]);
            int nextX = point2D.x;
            int nextY = point2D.y;
            app.ply_next_pos_x = (short)nextX;
            app.ply_next_pos_y = (short)nextY;
        }
    }

    private void menu_init()
    {
        for (int i = 0; i < this.menu_func_tbl.Length; i++)
        {
            // Each menu slot holds three handlers: control, draw and return, in that order;
            // menu_exec picks one by that index.
            this.menu_func_tbl[i] = new Delegate[3];
        }
        this.delegate_idx = 0;
        this.menu_ret_snd_cancel_flg = 0;
    }

    private void menu_work_init()
    {
        for (int i = 0; i < this.menu_func_tbl.Length; i++)
        {
            this.menu_func_tbl[i][0] = null;
            this.menu_func_tbl[i][1] = null;
            this.menu_func_tbl[i][2] = null;
        }
        this.delegate_idx = 0;
        this.menu_ret_snd_cancel_flg = 0;
    }

    private void add_menu(Delegate func_ctrl, Delegate func_draw, Delegate func_ret)
    {
        // add_menu pushes onto a stack. When the stack is full or the slot is still occupied, the
        // call is ignored with no error.
        if (this.delegate_idx < this.menu_func_tbl.Length && this.menu_func_tbl[this.delegate_idx][0] == null)
        {
            this.menu_func_tbl[this.delegate_idx][0] = func_ctrl;
            this.menu_func_tbl[this.delegate_idx][1] = func_draw;
            this.menu_func_tbl[this.delegate_idx][2] = func_ret;
            this.delegate_idx++;
        }
    }

    private void kill_menu()
    {
        if (this.delegate_idx > 0)
        {
            this.menu_func_tbl[this.delegate_idx - 1][0] = null;
            this.menu_func_tbl[this.delegate_idx - 1][1] = null;
            this.menu_func_tbl[this.delegate_idx - 1][2] = null;
            this.delegate_idx--;
        }
    }

    private void menu_exec(GameLib app, int idx)
    {
        if (this.delegate_idx > 0)
        {
            // Only the top menu runs; idx selects its control, draw or return handler.
            this.menu_func_tbl[this.delegate_idx - 1][idx](app);
        }
    }

    private void kill_menu_all()
    {
        while (this.delegate_idx > 0)
        {
            this.kill_menu();
        }
    }

    private void kill_menu_ret_all(GameLib app)
    {
        // Each return handler must remove its own menu from the stack, otherwise this loop never
        // ends.
        while (this.delegate_idx > 0)
        {
            this.menu_func_tbl[this.delegate_idx - 1][2](app);
        }
        // -17 clears bit 16 of mnuFlg. The map is then marked for redraw and both soft-key modes
        // are reset.
        app.mnuFlg &= -17;
        app.map_rewrite_flg = 1;
        app.sftKeyChg = 0;
        app.sftKeyChg2 = 0;
    }

    private void para_num_draw(GameLib app, int num, int num2, int x, int y)
    {
        int color = 0;
        // Colour 1 when num is below num2, 3 when above, 0 when equal: 12 against 10 gives 3.
        if (num - num2 < 0)
        {
            color = 1;
        }
        else if (num - num2 > 0)
        {
            color = 3;
        }
        this.draw_kazu_img(app, num, 1, x, y, color, 0);
    }

    private void menu_bup_draw(GameLib app, int x, int y, int chr, int alpha)
    {
        int[] bupTbl = new int[]
        {
            609,
            639,
            711,
            741,
            771
        };
        int[,] faceTbl = new int[5, 2];
        int eyePtn = -1;
        int mouthPtn = -1;
        // chr must be 0 to 4. Nothing is drawn when the body image slot is -1.
        int imgIdx = (int)app.all_idx[bupTbl[chr]];
        if ((int)this.shared_data.all_img[imgIdx] == -1)
        {
            return;
        }
        this.draw_ptn_sub2(app, bupTbl[chr], x, y, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
        if (faceTbl[chr, 0] != 0)
        {
            // Eye patterns start 4 past the body pattern and mouth patterns 18 past, with 3
            // patterns per face value.
            eyePtn = bupTbl[chr] + 4 + (faceTbl[chr, 0] - 1) * 3;
        }
        if (faceTbl[chr, 1] != 0)
        {
            mouthPtn = bupTbl[chr] + 18 + (faceTbl[chr, 1] - 1) * 3;
        }
        if (eyePtn >= 0)
        {
            if (eyePtn >= 641 && eyePtn <= 654)
            {
                int part;
                int stride;
                int basePtn;
                // Eye patterns 641 to 654 are drawn as three parts spaced 47 and 92 apart. For 646
                // the part is 0, the stride 3 and the base 675 + 1*9 = 684, so 684, 687 and 690
                // are drawn.
                if (eyePtn >= 643)
                {
                    part = (eyePtn - 643) % 3;
                    stride = 3;
                    basePtn = 675 + (eyePtn - 643) / 3 * 9;
                }
                else
                {
                    part = eyePtn - 641;
                    stride = 2;
                    basePtn = 669;
                }
                this.draw_ptn_sub2(app, basePtn + part, x + (int)this.face_pos_tbl[chr][0], y + (int)this.face_pos_tbl[chr][1], 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
                this.draw_ptn_sub2(app, basePtn + stride + part, x + (int)this.face_pos_tbl[chr][0] + 47, y + (int)this.face_pos_tbl[chr][1], 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
                this.draw_ptn_sub2(app, basePtn + stride * 2 + part, x + (int)this.face_pos_tbl[chr][0] + 92, y + (int)this.face_pos_tbl[chr][1], 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
            }
            else
            {
                // Eye patterns 803 to 816 are drawn as two parts 24 apart: 808 gives base 835 +
                // 1*6 = 841 and draws 841 and 844.
                if (eyePtn >= 803 && eyePtn <= 816)
                {
                    int part;
                    int stride;
                    int basePtn;
                    if (eyePtn >= 805)
                    {
                        part = (eyePtn - 805) % 3;
                        stride = 3;
                        basePtn = 835 + (eyePtn - 805) / 3 * 6;
                    }
                    else
                    {
                        part = eyePtn - 803;
                        stride = 2;
                        basePtn = 831;
                    }
                    this.draw_ptn_sub2(app, basePtn + part, x + (int)this.face_pos_tbl[chr][0], y + (int)this.face_pos_tbl[chr][1], 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
                    this.draw_ptn_sub2(app, basePtn + stride + part, x + (int)this.face_pos_tbl[chr][0] + 24, y + (int)this.face_pos_tbl[chr][1], 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
                }
                else
                {
                    this.draw_ptn_sub2(app, eyePtn, x + (int)this.face_pos_tbl[chr][0], y + (int)this.face_pos_tbl[chr][1], 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
                }
            }
        }
        if (mouthPtn >= 0)
        {
            this.draw_ptn_sub2(app, mouthPtn, x + (int)this.face_pos_tbl[chr][2], y + (int)this.face_pos_tbl[chr][3], 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
        }
    }

    private void title_menu_back(GameLib app)
    {
        // The background is drawn while the menu is active or before the title menu has ended.
        if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
        {
            this.fillRectGradationRGB(-this.screen_ofx, 0, this.screen_width, 640, 127, 0, 70, 70, 0);
            this.menu_line_draw(app, 86, 100);
        }
    }

    private void title_menu_back_end(GameLib app)
    {
        this.setFont(0, KEY_DIR_22);
        __setColor(app, 16777215);
        if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
        {
            this.draw_ptn(app, 232, -this.screen_ofx, 0);
            // drawStringCenter centres on its x, so adding half the text width puts the title's
            // left edge 102 past the left screen edge.
            this.drawStringCenter(app.menu_title, -this.screen_ofx + 102 + this.get_str_width(app.menu_title) / 2, 5);
            this.setFont(0, KEY_DIR_10);
        }
        this.setFont(0, KEY_DIR_10);
    }

    private void menu_save_init(GameLib app)
    {
        app.sftKeyChg = 3;
        // The current selection state is copied to the bk_ fields before the save menu replaces
        // it.
        app.bk_selNum = app.selNum;
        app.bk_selVec = app.selVec;
        app.bk_selMax = app.selMax;
        app.bk_selXlen = app.selXlen;
        app.bk_selLoopMode = app.selLoopMode;
        app.menu_csr = (int)app.sys_save[4];
        app.menu_idx_start = 0;
        this.save_item_make(app);
        // In normal play the save handlers are pushed onto the menu stack. When coming from the
        // title, the game phase changes instead.
        if (app.title_jump == 0)
        {
            this.add_menu(new Delegate(this.menu_save_ctrl), new Delegate(this.menu_save_draw), new Delegate(this.menu_save_ret));
            app.sub_cock_draw_cancel_flg = 1;
        }
        else
        {
            app.sftKeyChg2 = 0;
            app.gamPha = KEY_DIR_13;
        }
        // Either save flag forces soft-key mode 9, whichever path was taken above.
        if (app.clr_save_flg != 0)
        {
            app.sftKeyChg = 9;
            app.sftKeyChg2 = 0;
        }
        if (app.taiken_save_flg != 0)
        {
            app.sftKeyChg = 9;
            app.sftKeyChg2 = 0;
        }
        app.genCnt = 0;
        app.genFlg = 0;
        app.selGrp = 1;
        app.menu_title = "SAVE";
        app.sys_menu_pha = KEY_DIR_13;
    }
}
