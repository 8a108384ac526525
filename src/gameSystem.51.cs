/*
 * Draws the tile map and its overlay layers for one or two scroll views, and a shrunk mini map, by
 * queuing tile draws and flushing them with SprReqSort and SprReqTrans. gctrl_v2_ctrl_draw drives
 * each frame: for each view it loads that view's scroll slot into the active scroll fields, draws
 * the base layer, characters and overlay layers in a fixed order, then stores the slot back. The
 * v2_* per-view arrays and the shared scr_* fields on GameLib are the shared state, so push and
 * pop must bracket every use of the scr_* fields. mini_map_write temporarily rewrites those same
 * fields, reuses gctrl_map_write through gctrl_scr_map_write with mode 999, and then restores
 * them. The init methods reset character and scroll state before a map starts.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Walks tile columns left to right and tiles top to bottom inside each column, using 60-pixel
    /// tiles. wx/wy is the screen start, sx/sy the map pixel start, and sizex/sizey the tile
    /// counts. put_mode 0 is the base layer, 1 and 2 are overlay halves read from map_ex_data, and
    /// 999 is the mini map. The first column and row may be partial: i/j is the pixel offset into
    /// the tile and u/v the width/height still to draw.
    /// </summary>
    void gctrl_map_write(GameLib app, int mode, int wx, int wy, int sx, int sy, int sizex, int sizey, int put_mode)
    {
        int i;
        int u, v, h, w, j, r, ww, t, x, y, drv, nako, ji;
        int wpat, nako_cnt, nako_spd;
        int sys_3gs_bak;
        int anime_no = 9999;
        int limit_x = sizex;
        int limit_y = sizey;
        int over_ptn;
        int over_on = 0xFFFF;

        // A map with zero width has nothing to draw, and the tile arrays would be indexed out of
        // range.
        if (app.map_size_x == 0)
        {
            return;
        }

        wx -= screen_ofx;
        wy -= screen_ofy;

        // Both x and sizex become the exclusive right edge in screen pixels. For example, wx=0 and
        // 12 tiles gives 720.
        x = sizex = wx + 60 * sizex;
        y = sizey = wy + 60 * sizey;
        u = v = 60;
        // This computes a non-negative remainder for negative positions too. For sx=-70:
        // -sx%60=10, so i=50 and u=10, because 50 pixels of tile -2 are already scrolled off. For
        // sx=-60 the second modulo turns 60 back into 0.
        if (sx < 0)
        {
            i = 60 - (-sx % 60);
            i %= 60;
        }
        else
        {
            i = sx % 60;
        }
        if (i != 0)
        {
            u = 60 - i;
        }
        if (sy < 0)
        {
            j = 60 - (-sy % 60);
            j %= 60;
        }
        else
        {
            j = sy % 60;
        }
        if (j != 0)
        {
            v = 60 - j;
        }
        w = v;
        if (sx < 0)
        {
            // This is floor division, since C# division truncates toward zero. (-70-59)/60 = -2
            // selects the tile that contains pixel -70.
            sx = (sx - (60 - 1)) / 60;
        }
        else
        {
            sx /= 60;
        }
        if (sy < 0)
        {
            sy = (sy - (60 - 1)) / 60;
        }
        else
        {
            sy /= 60;
        }
        // These are the top-of-column values that each column restores before walking down: screen
        // y, tile row, pixel offset and first-row height.
        h = wy;
        drv = sy;
        r = j;
        // This converts the scroll limits to tile indices. Tiles outside [add_x, add_w) or [add_y,
        // add_h) get no map lookup and use a fallback value instead.
        int add_x = app.scr_min_x / 60;
        int add_w = app.scr_max_x / 60;
        int add_y = app.scr_min_y / 60;
        int add_h = app.scr_max_y / 60;
        __setColor(app, 0);
        // In mini-map mode the loop advances by 60/mini_map_zoom per tile, so the end edges are
        // divided by the same zoom to stop after the shrunk extent.
        if (put_mode == 999)
        {
            /* 一回この時点でパーツ数確定でよい */
            sizex /= app.mini_map_zoom;
            sizey /= app.mini_map_zoom;
        }

        // The flag is saved here and restored at the end of the method. The mini map keeps it as a
        // 0/1 value, and every other mode draws with it cleared.
        sys_3gs_bak = shared_data.sys_flag_3gs;
        if (put_mode == 999)
        {
            if (sys_3gs_bak != 0)
            {
                shared_data.sys_flag_3gs = 1;
            }
            else
            {
                shared_data.sys_flag_3gs = 0;
            }
        }
        else
        {
            shared_data.sys_flag_3gs = 0;

            /* ループ高速化のための、アニメーションありなしで分ける処理 */
            ji = gctrl_map_png_idx_get(app);
            if (ji >= 0 && ji < map_ani_ofs_tbl.Length && map_ani_ofs_tbl[ji][put_mode][0][0] != -1)
            {
                anime_no = ji;
            }
        }

        // When zoomed, the view is widened by half the tile count on each side so the scaled image
        // has no empty border. For limit_x=11, ww=6, so drawing starts 360 pixels further left and
        // ends 360 pixels further right.
        if (layer_zoom[1] != 1.0f || this.zoom_normal_flg != 0)
        {
            ww = (limit_x + 1) / 2;
            wx -= ww * 60;
            sx -= ww;
            sizex += ww * 60;

            ww = (limit_y + 1) / 2;
            wy -= ww * 60;
            sy -= ww;
            sizey += ww * 60;

            h = wy;
            drv = sy;
        }

        // For the base layer, the stop-area pattern at the player's position picks the tile shown
        // outside the map bounds. The table row for scr_hensu[299] holds (pattern, tile) pairs. If
        // no pair matches, over_on stays 0xFFFF, which later becomes the null tile.
        if (put_mode == 0)
        {
            over_ptn = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
            for (ww = 0; ww < map_over_ptn_tbl[app.scr_hensu[299]].Length; ww += 2)
            {
                if (map_over_ptn_tbl[app.scr_hensu[299]][ww] == over_ptn)
                {
                    over_on = map_over_ptn_tbl[app.scr_hensu[299]][ww + 1];
                    break;
                }
            }
        }

        // The texture pixel offset is set only for the tile draws and reset to 0 right after the
        // loop.
        set_tex_pofs(0.5f);

        for (x = wx; x < sizex; )
        {
            // The row state is reset from the saved top values, because the inner loop consumed it
            // in the previous column.
            wy = h;
            sy = drv;
            j = r;
            v = w;
            for (y = wy; y < sizey; )
            {
                if (sy < add_y || sy >= add_h || sx < add_x || sx >= add_w)
                {
                    // Overlay layers draw nothing outside the bounds (-1). The base and mini-map
                    // layers show the out-of-area tile chosen above.
                    if (put_mode == 1 || put_mode == 2)
                    {
                        nako = -1;
                    }
                    else
                    {
                        nako = over_on;
                    }
                }
                else
                {
                    if (put_mode == 1 || put_mode == 2)
                    {
                        // Overlay cells keep only their low 8 bits as the tile number. -1 is kept
                        // intact as "no overlay".
                        nako = app.map_ex_data[sx][sy];
                        if (nako != -1)
                        {
                            nako &= 0xFF;
                        }
                    }
                    else
                    {
                        nako = app.map_data_put[sx][sy] & 0xFFFF;
                    }
                }

                // 0xFFFF marks an empty cell and is replaced by this map's null tile. If the table
                // also yields 0xFFFF, the draw call gets -1, and only modes 0 and 999 make that
                // call.
                if (nako == 0xFFFF)
                {
                    nako = map_null_parts_idx_tbl[app.null_parts_map_num];
                }

                if (nako == 0xFFFF)
                {
                    if (put_mode == 0)
                    {
                        drawImageMap(app, -1, x, y, i, j, u, v);
                    }
                    else if (put_mode == 999)
                    {
                        drawImageMapSml(app, -1, x, y, i, j, u, v);
                    }
                }
                else
                {
                    if (put_mode != 999 && anime_no != 9999)
                    {
                        for (ji = 0; ji < map_ani_ofs_tbl[anime_no][put_mode].Length; ji++)
                        {
                            // Each entry is laid out as [tile, ticks per frame, frame1, frame2,
                            // ...], so the cycle has Length-1 steps including the original tile.
                            // For {5, 8, 6, 7} at sysTim=20: 20/8=2, 2%3=2, giving element [3]=7.
                            nako_cnt = map_ani_ofs_tbl[anime_no][put_mode][ji].Length - 2 + 1;
                            wpat = map_ani_ofs_tbl[anime_no][put_mode][ji][0];
                            nako_spd = map_ani_ofs_tbl[anime_no][put_mode][ji][1];
                            if (wpat == nako)
                            {
                                ww = app.sysTim / nako_spd % nako_cnt;
                                // Step 0 keeps the original tile and does not break, so a later
                                // entry for the same tile can still replace it.
                                if (ww != 0)
                                {
                                    nako = map_ani_ofs_tbl[anime_no][put_mode][ji][2 + ww - 1];
                                    break;
                                }
                            }
                        }
                    }

                    if (put_mode == 0)
                    {
                        drawImageMap(app, nako, x, y, i, j, u, v);
                    }
                    else if (put_mode == 999)
                    {
                        drawImageMapSml(app, nako, x, y, i, j, u, v);
                    }
                    else if (sx >= 0 && sy >= 0 && nako != -1)
                    {
                        // The overlay is split at map_kabuse_start_tbl times KEY_DIR_5. Mode 1
                        // draws tiles at or above that index and mode 2 draws tiles below it, so
                        // each overlay tile appears in exactly one of the two passes. Negative
                        // tile coordinates are skipped in both passes.
                        if (put_mode == 1 && nako >= map_kabuse_start_tbl[app.null_parts_map_num] * KEY_DIR_5)
                        {
                            drawImageMapUP(app, nako, x, y, i, j, u, v);
                        }
                        else if (put_mode == 2 && nako < map_kabuse_start_tbl[app.null_parts_map_num] * KEY_DIR_5)
                        {
                            drawImageMapUP(app, nako, x, y, i, j, u, v);
                        }
                    }
                }

                // Only the first row of a column starts inside a tile. Every later row starts at
                // offset 0.
                j = 0;
                if (put_mode == 999)
                {
                    // Mini-map rows advance by the shrunk height. The last row's overrun t is
                    // measured in screen pixels and scaled back by the zoom, because v is in
                    // source pixels. With zoom 4, y=100 and sizey=110: t=5*4=20, so v=40.
                    y += v / app.mini_map_zoom;
                    v = 60;
                    if (y + (60 / app.mini_map_zoom) > sizey)
                    {
                        t = (y + (60 / app.mini_map_zoom)) - sizey;
                        t *= app.mini_map_zoom;
                        v -= t;
                    }
                }
                else
                {
                    y += v;
                    v = 60;
                    // The last row is trimmed to end at sizey. For y=500 and sizey=540, t=20 and
                    // v=40.
                    if (y + 60 > sizey)
                    {
                        t = (y + 60) - sizey;
                        v -= t;
                    }
                }
                sy++;
            }

            // The same stepping and trimming as for rows is applied across columns, using u and
            // sizex.
            i = 0;
            if (put_mode == 999)
            {
                x += u / app.mini_map_zoom;
                u = 60;
                if (x + (60 / app.mini_map_zoom) > sizex)
                {
                    t = (x + (60 / app.mini_map_zoom)) - sizex;
                    t *= app.mini_map_zoom;
                    u -= t;
                }
            }
            else
            {
                x += u;
                u = 60;
                if (x + 60 > sizex)
                {
                    t = (x + 60) - sizex;
                    u -= t;
                }
            }

            sx++;
        }

        set_tex_pofs(0f);

        // Only the base layer flushes its queued sprites here. The other modes leave them queued
        // for the caller's flush.
        if (put_mode == 0)
        {
            SprReqSort(0, shared_data.spr_req_cnt);
            SprReqTrans(0, shared_data.spr_req_cnt, 0);
        }

        // Restores the flag value saved before drawing.
        shared_data.sys_flag_3gs = sys_3gs_bak;
    }

    /// <summary>
    /// Draws a szx by szy tile mini map at screen position (x, y), centred on the view character,
    /// then a blinking player marker and an optional object marker. It is skipped in split view.
    /// Every scroll field it changes is saved first and restored at the end, so the main view's
    /// scrolling is unaffected.
    /// </summary>
    void mini_map_write(GameLib app, int x, int y, int szx, int szy)
    {
        int[] x_bak = new int[2];
        int[] y_bak = new int[2];
        int sxbk, sybk, nsibk, vxbk, vybk;
        int mxbk, mybk, mmxbk, mmybk, xbk, ybk, xbbk, scbk, ssbk;
        int xxbk, yybk, xwbk, sxdbk, sydbk;
        if (app.scr_hensu[290] != 0)
        {
            return;
        }

        sxbk = app.scr_put_size_x;
        sybk = app.scr_put_size_y;
        x_bak[0] = app.v2_scr_ofs_x[0];
        y_bak[0] = app.v2_scr_ofs_y[0];
        x_bak[1] = app.v2_scr_ofs_x[1];
        y_bak[1] = app.v2_scr_ofs_y[1];

        nsibk = app.next_sroll_init;
        vxbk = app.view_x;
        vybk = app.view_y;
        mxbk = app.scr_now_x;
        mybk = app.scr_now_y;
        sxdbk = app.scr_put_dot_size_x;
        sydbk = app.scr_put_dot_size_y;
        mmxbk = app.scr_max_x;
        mmybk = app.scr_max_y;
        xbk = app.scr_min_x;
        ybk = app.scr_min_y;
        xbbk = app.add_scr_x;
        scbk = app.add_scr_y;
        ssbk = app.add_scr_x_work;
        xxbk = app.add_scr_y_work;
        yybk = app.scr_x;
        xwbk = app.scr_y;

        // The put size is switched to the mini-map tile count. Scroll acceleration is cleared so
        // the scroll below snaps straight to the centred position.
        app.scr_put_size_x = szx;
        app.scr_put_size_y = szy;
        app.scr_put_dot_size_x = szx * 60;
        app.scr_put_dot_size_y = szy * 60;
        app.add_scr_x = app.add_scr_y = 0;
        app.add_scr_x_work = app.add_scr_y_work = 0;
        app.scr_now_x = app.gchr_x[app.v2_scr_chr] - (app.scr_put_dot_size_x / 2);
        app.scr_now_y = app.gchr_y[app.v2_scr_chr] - (app.scr_put_dot_size_y / 2);
        app.scr_x = app.scr_now_x;
        app.scr_y = app.scr_now_y;
        gctrl_scroll_base_pos_get(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr]);
        app.next_sroll_init = 1;
        // This recomputes the scroll position and limits for the mini-map extent. scr_x/scr_y then
        // take the result, because the marker positions below are measured from them.
        gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0, app.scr_put_size_x * 60, app.scr_put_size_y * 60, 1);
        app.scr_x = app.scr_now_x;
        app.scr_y = app.scr_now_y;

        // The 2D draw offset shifts the mode-999 tile draws to the mini map's screen position. It
        // is cleared again right after the call, before the flush.
        shared_data.sys_2d_ofs_x = x - 1;
        shared_data.sys_2d_ofs_y = y - 1;

        gctrl_scr_map_write(app, 0, 0, 999);

        shared_data.sys_2d_ofs_x = 0;
        shared_data.sys_2d_ofs_y = 0;

        SprReqSort(0, shared_data.spr_req_cnt);
        SprReqTrans(0, shared_data.spr_req_cnt, 1);

        int old_tex = shared_data.fill_tex_no;
        int ww, rr;
        // The marker is the character's offset from the view origin, shrunk by the zoom. With zoom
        // 4, a character 300 pixels right of scr_x is drawn at x+75.
        ww = x + (((app.gchr_x[app.v2_scr_chr] - app.scr_x) / app.mini_map_zoom));
        rr = y + (((app.gchr_y[app.v2_scr_chr] - app.scr_y) / app.mini_map_zoom));
        // (sysTim>>2)&1 flips every 4 ticks, so the marker alternates between magenta and black.
        if (((app.sysTim >> 2) & 0x1) != 0)
        {
            shared_data.fill_tex_no = -1;
            __setColor(app, 0xFF19E7);
        }
        else
        {
            __setColor(app, 0x000000);
            shared_data.fill_tex_no = -1;
        }
        _fillRect(ww, rr, (60 / app.mini_map_zoom), (60 / app.mini_map_zoom));
        __setColor(app, 0x000000);
        // Restores the fill texture that was replaced for the solid marker.
        shared_data.fill_tex_no = old_tex;

        // The object marker is drawn only on the map number stored in scr_hensu[1402], at tile
        // (scr_hensu[1403], scr_hensu[1404]). It is drawn only when its shrunk square overlaps the
        // mini-map area.
        if (app.mapNum == app.scr_hensu[1402])
        {
            ww = app.scr_hensu[1403] * 60;
            rr = app.scr_hensu[1404] * 60;
            int ofs_x = ww - app.scr_x;
            int ofs_y = rr - app.scr_y;
            if (ofs_x + (60 / app.mini_map_zoom) > 0 && ofs_x < (app.scr_put_dot_size_x)
                && ofs_y + (60 / app.mini_map_zoom) > 0 && ofs_y < (app.scr_put_dot_size_y))
            {
                ww = x + (ofs_x / app.mini_map_zoom);
                rr = y + (ofs_y / app.mini_map_zoom);
                mini_map_obj_pos_draw(app, ww, rr, (60 / app.mini_map_zoom));
            }
        }

        // Every saved field is restored so the next main-view draw sees its own scroll state.
        app.next_sroll_init = nsibk;
        app.view_x = vxbk;
        app.view_y = vybk;
        app.scr_now_x = mxbk;
        app.scr_now_y = mybk;
        app.scr_put_dot_size_x = sxdbk;
        app.scr_put_dot_size_y = sydbk;
        app.scr_max_x = mmxbk;
        app.scr_max_y = mmybk;
        app.scr_min_x = xbk;
        app.scr_min_y = ybk;
        app.add_scr_x = xbbk;
        app.add_scr_y = scbk;
        app.add_scr_x_work = ssbk;
        app.add_scr_y_work = xxbk;
        app.scr_x = yybk;
        app.scr_y = xwbk;
        app.v2_scr_ofs_x[0] = x_bak[0];
        app.v2_scr_ofs_y[0] = y_bak[0];
        app.v2_scr_ofs_x[1] = x_bak[1];
        app.v2_scr_ofs_y[1] = y_bak[1];
        app.scr_put_size_x = sxbk;
        app.scr_put_size_y = sybk;
    }

    /* キャラクター描画 */
    void gctrl_v2_ctrl_draw(GameLib app)
    {
        int i, x, y, nako;

        top_draw_chr_init(app);
        for (i = 0; i <= app.scr_hensu[290]; i++)
        {
            // The current view index and its character are published before push, because the
            // scroll and draw calls read them.
            app.v2_scr_idx = i;
            app.v2_scr_chr = app.scr_hensu[291 + i];
            v2_scr_push(app, i);

            // Clipping is off while zoomed so the widened tile range from gctrl_map_write is not
            // cut away. It is turned back on after this view.
            if (layer_zoom[1] != 1.0f || this.zoom_normal_flg != 0)
            {
                clip_enable_flg = false;
            }

            /* スクロールセット */
            if (app.scr_hensu[290] == 0)
            {
                // A single view uses the whole screen. In split view each view gets half the
                // screen width.
                gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0, this.screen_width, this.screen_height, 0);
            }
            else
            {
                gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], this.screen_width / 2, 0, this.screen_width / 2, this.screen_height, 0);
            }
            this.mini_map_posi_w = mini_map_posi;
            // Layer order is: base tiles, lower overlay (mode 2), cobwebs, characters, upper
            // overlay (mode 1), then everything else. Upper-overlay tiles therefore cover the
            // characters. The flush after mode 2 keeps it under the characters.
            if (app.scr_flg[59] == 0)
            {
                gctrl_scr_map_write(app, app.v2_scr_ofs_x[i], app.v2_scr_ofs_y[i], 0);

                gctrl_scr_map_write(app, app.v2_scr_ofs_x[i], app.v2_scr_ofs_y[i], 2);

                SprReqSort(0, this.shared_data.spr_req_cnt);
                SprReqTrans(0, this.shared_data.spr_req_cnt, 1);

                cobweb_draw(app);

                char_disp(app);

                gctrl_scr_map_write(app, app.v2_scr_ofs_x[i], app.v2_scr_ofs_y[i], 1);

                char_disp_sub(app);

                if (app.ply_next_pos_disp_x >= 0 && app.ply_next_pos_disp_y >= 0 && app.ply_next_talk_id != 9999)
                {
                    // The marker position is converted from map pixels to screen pixels using the
                    // same scroll and write offsets as the map. Its transparency cycles through
                    // mark_alpha_tbl every 4 ticks.
                    x = app.ply_next_pos_disp_x - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
                    y = app.ply_next_pos_disp_y - app.scr_y + app.map_write_ofy - screen_ofy;
                    draw_ptn_sub2(app, 219, x, y + KEY_DIR_20, 100, 100, 0, 100 - this.mark_alpha_tbl[(app.sysTim / 4) % 10], 100, 0, 0, 0, 0, 0, 0);

                }

                // When the flag is set, pending sprites are flushed with it cleared, and then the
                // flag is restored for the draws that follow.
                if (this.shared_data.sys_flag_3gs != 0)
                {
                    nako = this.shared_data.sys_flag_3gs;
                    this.shared_data.sys_flag_3gs = 0;
                    SprReqSort(0, this.shared_data.spr_req_cnt);
                    SprReqTrans(0, this.shared_data.spr_req_cnt, 1);
                    this.shared_data.sys_flag_3gs = nako;
                }

                fukidasi_draw(app);

                map_top_obj_chk(app);
                map_top_obj_draw(app);

                top_draw_chr_disp(app);

                SprReqSort(0, this.shared_data.spr_req_cnt);
                SprReqTrans(0, this.shared_data.spr_req_cnt, 1);
                // mini_map_posi is cleared each drawn frame after its value has been copied to
                // mini_map_posi_w above.
                mini_map_posi = -1;
            }
            else
            {
                // なにも描画しない背景画像
                __setColor(app, 0x000000);
                // With scr_flg[59] set, no map is drawn and only a 1x1 black fill is issued.
                _fillRect(0, 0, 1, 1);
            }

            if (layer_zoom[1] != 1.0f || this.zoom_normal_flg != 0)
            {
                clip_enable_flg = true;
            }

            // Writes the active scroll fields back to this view's slot, keeping whatever scrolling
            // happened during the frame.
            v2_scr_pop(app, i);

        }

        // In split view a 2-pixel white divider is drawn just left of the second view's x offset,
        // over that view's height.
        if (app.scr_hensu[290] != 0)
        {
            __setColor(app, 0xffffff);
            _fillRect(app.v2_scr_ofs_x[1] - 1, app.v2_scr_ofs_y[1], 2, app.v2_scr_put_dot_size_y[1]);
        }

        map_floor_num_sp_get(app);

        if (app.map_floor_num_flo != 0)
        {
            map_floor_num_draw(app);
        }

        // Queued requests are flushed, and the next batch is started at the current camera layer's
        // zoom before drawing the top-level objects.
        req_flush(1);
        g2d_req_init(this.layer_zoom[this.cam_layer]);

        map_top_obj_draw2(app);

        top_half_draw(app);

        if (!Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.encounter_init_flg == 0 && app.map_emy_flg != 0)
        {
            // The warning shows only when scr_hensu[1094] is 0 or the monster level check on the
            // player's enemy-data cell passes. The cell comes from the player position divided by
            // map_cel_size.
            if (app.scr_hensu[1094] == 0 || monster_lv_chk(app, app.map_emy_data[app.gchr_x[app.plyIdx] / app.map_cel_size][app.gchr_y[app.plyIdx] / app.map_cel_size]) != 0)
            {
                if (app.scr_hensu[1106] >= 0 && app.scr_flg[KEY_DIR_25] != 2 && app.scr_flg[KEY_DIR_25] != 3)
                {
                    // These are pulse percentages stepped every 4 ticks. The bar alpha is 80 times
                    // the step / 100, so it cycles between 80 and 56.
                    int[] ss = new int[] { 100, 90, 80, 70, 80, 90 };
                    int aa = 1;
                    int col;

                    x = app.gchr_x[app.plyIdx] / app.map_cel_size;
                    y = app.gchr_y[app.plyIdx] / app.map_cel_size;
                    // A negative enemy-data cell inside the 254x200 grid, together with these flag
                    // states, hides the bars.
                    if (x >= 0 && x < 254 && y >= 0 && y < 200 && app.map_emy_data[x][y] < 0 && app.scr_flg[KEY_DIR_25] == 0 && app.scr_flg[KEY_DIR_16] >= KEY_DIR_4)
                    {
                        // 移動不可なら表示しない
                        aa = 0;
                    }

                    col = 0;
                    // scr_hensu[1106] picks the colour band: red for the lowest values, then
                    // orange, then yellow. Within the orange and yellow bands, lower values
                    // subtract (n * KEY_DIR_30) from the green byte, because of the shift by 8.
                    if (app.scr_hensu[1106] <= KEY_DIR_8)
                    {
                        col = 0xFF0000;
                    }
                    else if (app.scr_hensu[1106] <= KEY_DIR_24)
                    {
                        col = 0xFF8000;
                        if (app.scr_hensu[1106] <= KEY_DIR_20)
                        {
                            col -= (8 - (app.scr_hensu[1106] / 4)) * KEY_DIR_30 << 8;
                        }
                    }
                    else if (app.scr_hensu[1106] <= KEY_DIR_MAX)
                    {
                        col = 0xFFFF00;
                        if (app.scr_hensu[1106] <= KEY_DIR_ANA_ALL3)
                        {
                            col -= (KEY_DIR_1 - (app.scr_hensu[1106] / 4)) * KEY_DIR_30 << 8;
                        }
                    }

                    if (col != 0 && aa != 0)
                    {
                        // Top and bottom bars are drawn with the same colour. Their two alpha
                        // arguments are swapped, so the bars mirror each other.
                        fillRectGradationRGB(-screen_ofx, -screen_ofy, screen_width, KEY_DIR_28, col, col, 80 * ss[(app.sysTim / 4) % 6] / 100, 0, 0);

                        fillRectGradationRGB(-screen_ofx, -screen_ofy + screen_height - KEY_DIR_28, screen_width, KEY_DIR_28, col, col, 0, 80 * ss[(app.sysTim / 4) % 6] / 100, 0);
                    }
                }
            }
        }
    }

    /* 画面を1つ進める */
    void gctrl_v2_scr_push(GameLib app, int idx)
    {
        app.add_scr_x = app.v2_add_scr_x[idx];
        app.add_scr_y = app.v2_add_scr_y[idx];
        app.scr_x = app.scr_y = -1;
        app.scr_now_x = app.v2_scr_x[idx];
        app.scr_now_y = app.v2_scr_y[idx];
        app.scr_x = app.v2_old_scr_x[idx];
        app.scr_y = app.v2_old_scr_y[idx];
        app.scr_min_x = app.v2_scr_min_x[idx];
        app.scr_min_y = app.v2_scr_min_y[idx];
        app.scr_max_x = app.v2_scr_max_x[idx];
        app.scr_max_y = app.v2_scr_max_y[idx];
        app.scr_put_size_x = app.v2_scr_put_size_x[idx];
        app.scr_put_size_y = app.v2_scr_put_size_y[idx];
        app.scr_put_dot_size_x = app.v2_scr_put_dot_size_x[idx];
        app.scr_put_dot_size_y = app.v2_scr_put_dot_size_y[idx];
        app.scr_ofs_x = app.v2_scr_ofs_x[idx];
        app.scr_ofs_y = app.v2_scr_ofs_y[idx];
    }

    /* 画面を1つ戻す */
    void gctrl_v2_scr_pop(GameLib app, int idx)
    {
        app.v2_old_scr_x[idx] = app.scr_x;
        app.v2_old_scr_y[idx] = app.scr_y;
        app.v2_scr_x[idx] = app.scr_now_x;
        app.v2_scr_y[idx] = app.scr_now_y;
        app.v2_add_scr_x[idx] = app.add_scr_x;
        app.v2_add_scr_y[idx] = app.add_scr_y;
        app.v2_scr_now_x[idx] = app.scr_now_x;
        app.v2_scr_now_y[idx] = app.scr_now_y;
        app.v2_scr_min_x[idx] = app.scr_min_x;
        app.v2_scr_min_y[idx] = app.scr_min_y;
        app.v2_scr_max_x[idx] = app.scr_max_x;
        app.v2_scr_max_y[idx] = app.scr_max_y;
        app.v2_scr_put_size_x[idx] = app.scr_put_size_x;
        app.v2_scr_put_size_y[idx] = app.scr_put_size_y;
        app.v2_scr_put_dot_size_x[idx] = app.scr_put_dot_size_x;
        app.v2_scr_put_dot_size_y[idx] = app.scr_put_dot_size_y;
        app.v2_scr_ofs_x[idx] = app.scr_ofs_x;
        app.v2_scr_ofs_y[idx] = app.scr_ofs_y;
    }

    /// <summary>
    /// Sets only the scroll limits of a slot. They take effect the next time that slot is pushed.
    /// </summary>
    void gctrl_v2_scr_stop_set(GameLib app, int idx, int min_x, int min_y, int max_x, int max_y)
    {
        app.v2_scr_min_x[idx] = min_x;
        app.v2_scr_min_y[idx] = min_y;
        app.v2_scr_max_x[idx] = max_x;
        app.v2_scr_max_y[idx] = max_y;
    }

    /// <summary>
    /// The character and the view size and offset are assigned only when map_continue_flg is set or
    /// bit 0x800 of scr_hensu[1394] is clear. The slot's scroll position is always moved to the
    /// character's position.
    /// </summary>
    void gctrl_v2_scr_data_set(GameLib app, int idx, int chr, int ofs_x, int ofs_y, int put_x, int put_y, int put_dot_x, int put_dot_y)
    {
        if (app.map_continue_flg != 0 || (app.scr_hensu[1394] & 0x800) == 0)
        {
            app.scr_hensu[291 + idx] = (short)chr;
            app.v2_scr_put_size_x[idx] = put_x;
            app.v2_scr_put_size_y[idx] = put_y;
            app.v2_scr_put_dot_size_x[idx] = put_dot_x;
            app.v2_scr_put_dot_size_y[idx] = put_dot_y;
            app.v2_scr_ofs_x[idx] = ofs_x;
            app.v2_scr_ofs_y[idx] = ofs_y;
        }
        app.v2_scr_x[idx] = app.gchr_x[chr];
        app.v2_scr_y[idx] = app.gchr_y[chr];
    }

    /* プレイヤー分割描画で、指定キャラのいるエリアを返す */
    int gctrl_v2_chr_view_idx_get(GameLib app, int chr)
    {
        if (app.scr_hensu[292] == chr && app.scr_hensu[291] != chr)
        {
            return 1;
        }
        return 0;
    }

    /* プレイヤー分割描画で、指定キャラのいるエリアを返す（同じエリアに居ても良い場合） */
    int gctrl_v2_chr_view_idx_area_get(GameLib app, int chr)
    {
        int i;
        int x = app.gchr_x[chr];
        int y = app.gchr_y[chr];
        int w = app.gchr_atr_size_x[chr];
        int h = app.gchr_atr_size_y[chr];

        for (i = 0; i <= app.scr_hensu[290]; i++)
        {
            if (x + w > (app.v2_scr_x[i] - 60) && x < (app.v2_scr_x[i] + app.v2_scr_put_dot_size_x[i])
                && y + h > (app.v2_scr_y[i] - 60) && y < (app.v2_scr_y[i] + app.v2_scr_put_dot_size_y[i]))
            {
                return i;
            }
        }

        return -1;
    }

    /* プレイヤー分割描画で、指定プレイヤーの描画エリアを切り替え */
    /* 切替時のみ使用する。移動でエリアを切り替えるのは禁止。 */
    /* 切り替えるとスクロール補正時の値が切り替わるため */
    void gctrl_char_view_change(GameLib app, int num)
    {
        int i;
        // The stop limits and base scroll position are recomputed for the character, then copied
        // into the view slot that follows it. In split view nothing is stored if neither slot
        // follows num.
        gctrl_map_stop_set(app, app.gchr_x[num], app.gchr_y[num]);
        if (app.scr_hensu[290] == 0)
        {
            gctrl_scroll_base_pos_get(app, app.gchr_x[num], app.gchr_y[num]);
            app.v2_scr_x[0] = app.scr_now_x;
            app.v2_scr_y[0] = app.scr_now_y;
            app.scr_hensu[291] = (short)num;
            gctrl_v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
        }
        else
        {
            for (i = 0; i < 2; i++)
            {
                if (app.scr_hensu[291 + i] == num)
                {
                    gctrl_scroll_base_pos_get(app, app.gchr_x[num], app.gchr_y[num]);
                    app.v2_scr_x[i] = app.scr_now_x;
                    app.v2_scr_y[i] = app.scr_now_y;
                    gctrl_v2_scr_stop_set(app, i, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
                    break;
                }
            }
        }
        // next_sroll_init is raised by 5 after the slot values change.
        app.next_sroll_init += 5;
    }

    /// <summary>
    /// Returns 0 if view 0 follows the character, 1 if split view is on and view 1 follows it, and
    /// -1 otherwise. View 0 is checked first, so a character followed by both views gets 0.
    /// </summary>
    int gctrl_v2_chr_view_chk(GameLib app, int chr)
    {
        if (app.scr_hensu[291] == chr)
        {
            return 0;
        }
        if (app.scr_hensu[290] == 1 && app.scr_hensu[292] == chr)
        {
            return 1;
        }
        return -1;
    }

    /* キャラクター制御初期化 */
    void gctrl_gchr_init(GameLib app)
    {
        app.move_masu_flg = 0;
        app.chr_disp_off_x = app.chr_disp_off_y = 0;

        app.omori_wit_old = app.omori_wit = -1;

        app.not_worp_dialog_flg = 0;

        int i;
        int x, y;
        for (i = 0; i < 8; i++)
        {
            app.itemDspCnt[i] = 0;
        }

        for (i = 0; i < 1; i++)
        {
            app.tama_flg[i] = 0;
        }

        ply_efe_draw_clr(app);

        app.movKey = app.magTrg = app.play_lock_cnt = app.lif_idx_max = app.sikake_idx_max = 0;

        app.mst_idx_sta = 0;
        app.mst_idx_max = -1;

        app.brk_idx_sta = 0;
        app.brk_idx_max = -1;

        app.flo_idx_max = 0;
        app.flo_ply_sub_flg = 0;

        app.scr_flg[KEY_DIR_3] = 0;

        app.iniMesFlg = 0;

        app.selSys = app.selMnu = app.selItm = app.selEqu = 0;
        app.mnuFlg = 0;

        app.plyDth = 0;

        app.magSelFlg = 0;

        app.squ_hit_cnt = 0;

        app.brkChrIdx = -1;
        app.item_chk_cnt = 1;

        for (i = 0; i < 2; i++)
        {
            app.ply_rep_pos_flg[i] = 0;
        }

        // Clears flags for 150 character entries.
        for (i = 0; i < 100 + 50; i++)
        {
            app.gchr_flg[i] = 0;
            app.gchr_flg2[i] = 0;
        }

        app.draw_chr_zoom = 100;
        // Rounds the screen height up to a whole number of 60-pixel tiles. For example, 540 stays
        // 540 and 541 becomes 600.
        app.draw_chr_line = (short)(((screen_height + 59) / 60) * 60);
        app.draw_fall_line = 0;
        app.draw_chr_line_fall[0] = app.draw_chr_line_fall[1] = (short)(((screen_height + 59) / 60) * 60);
        app.draw_chr_zoom_fall[0] = app.draw_chr_zoom_fall[1] = 100;
        app.draw_chr_zoom_idx = app.draw_chr_zoom_idx_sub = -1;
        app.draw_fall_line_fall[0] = app.draw_fall_line_fall[1] = 0;

        app.pshChr = app.pshCnt = -1;

        app.eveChrCnt = 0;

        app.tboxIdx = -1;

        app.mov_vec = app.mov_joy_old = 0;
        move_chr_init(app);
        // The walk-end flag is taken from its backup, and the backup is cleared so it applies only
        // once.
        app.player_walk_end_flg = app.player_walk_end_flg_bk;
        app.player_walk_end_flg_bk = 0;

        for (x = 0; x < app.map_size_x; x++)
        {
            for (y = 0; y < app.map_size_y; y++)
            {
                app.map_data[x][y] &= ~0x2000;
            }
        }

        // A scroll position of -9999 with no acceleration, together with next_sroll_init, marks
        // the scroll as not yet positioned.
        app.next_sroll_init = 2;
        app.scr_x = app.scr_y = -9999;
        app.add_scr_x = app.add_scr_y = 0;

        app.ply_sub_jmp_flg_wait = 0;
        app.ply_sub_num = app.ply_sub_jmp_flg = app.ply_sub_mov_flg = app.ply_sub_jmp_vec = app.ply_chg_flg = app.ply_ent_flg = app.ply_srp_flg = app.ply_sub_srp_flg = app.ply_buf_chk = 0;
        app.ply_act_flg = app.ply_act_num = -1;
        app.old_ply_act_num = -1;
        app.ply_efe_dis = 0;
        app.chr_eve_num = app.chr_eve_num_sub = -1;
        app.ply_jmp_cnt = 0;
        app.ply_hit_mst = 0;
        app.ply_srp_cnt = app.ply_sub_srp_cnt = app.ply_wit_cnt = 0;
        app.chr_eve_fal_siz = 0;

        // A player effect with number 5 keeps its state across this reset.
        if (app.ply_efe_num != 5)
        {
            app.ply_efe_num = app.ply_efe_cnt = -1;
            app.ply_efe_level = app.ply_efe_vec = 0;
        }

        app.mag_atk_cnt = 0;

        app.not_mag_cnt = 0;

        app.worp_chr_idx = -1;
        app.ship_chr_idx = -1;
        app.ship_ori_idx = -1;
        app.bomb_chr_idx = -1;
        app.bom_act_pha = 0;

        app.flo_start_idx = get_map_item_num2(app, app.scr_hensu[299], app.scr_hensu[300], 0);

        app.lif_thw_flg = 0;

        app.mst_eve_suc = 0;
        app.mst_eve_cnt = 0;
        for (i = 0; i < KEY_DIR_8; i++)
        {
            app.mst_eve_pat[i] = 0;
        }

        for (i = 0; i < 10; i++)
        {
            app.brk_hit_atr[i] = (sbyte)(app.brk_hit_cnt[i] = 0);
        }

        for (i = 0; i < 100; i++)
        {
            app.worp_flg[i] = 0;
        }

        app.scr_hensu[84] = -1;
        app.bk_talk_id = -1;

        app.now_hit_worp_idx = -1;
        app.now_hit_chr_num = -1;

        app.worpMukiSub = -1;
        app.worpPosXSub = app.worpPosYSub = -1;
        app.worpPosAddX = app.worpPosAddY = 0;

        ply_npc_init(app);

        app.worp_name_bk = -1;
        app.worp_bit_bk = -1;

        ply_next_pos_init(app);

        // A pending talk is cancelled by marking its flag -1 and clearing the talk id.
        if (app.gchr_talk_id != -1)
        {
            app.gchr_talk_flg[app.gchr_talk_id] = -1;
            app.gchr_talk_id = -1;
        }
    }

    void gctrl_game_init(GameLib app)
    {
        app.mst_lok_fall = 0;
        app.map_png_num = -1;
        app.worpMuki2 = 3;
        app.local_map_jmp = 0;
        app.chr_make_pos_typ = 0;
    }

    /* キャラ初期化 */
    void gctrl_play_make(GameLib app, int num)
    {
        int x = app.gchr_x[num];
        int y = app.gchr_y[num];
        if(app.chr_make_pos_typ == 1)
        {
            x = app.worpPosX;
            y = app.worpPosY;
        }
        // The warp placement mode applies to one call only.
        app.chr_make_pos_typ = 0;
        x = x / KEY_DIR_3 * KEY_DIR_3;
        y = y / KEY_DIR_3 * KEY_DIR_3;
        app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = app.gchr_make_x[num] = (short)x;
        app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = app.gchr_make_y[num] = (short)y;
        if (num == app.plyIdx)
        {
            app.ply_sub_num = 149;
        }
        // The fixed-point movement position uses 16 fractional bits, so pixel 100 is stored as
        // 6553600.
        app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
        app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
        app.ply_fmov_muki[num] = app.gchr_muki[num];

        // Packs the low 6 bits of scr_hensu[299] shifted left by 2 with scr_hensu[300]. For
        // example, 5 and 2 give 22.
        x = (app.scr_hensu[299] & 0x3F) << 2 | app.scr_hensu[300];
        app.scr_hensu[1424 + num] = (short)x;
        app.scr_hensu[1426 + num] = app.gchr_x[num];
        app.scr_hensu[1428 + num] = app.gchr_y[num];
    }

    /* プレイヤーを座標位置にセットする */
    void gctrl_play_pos_set(GameLib app, int num)
    {
        if (num < 2)
        {
            app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
            app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
            gchr_hig_get(app, num, app.gchr_x[num], app.gchr_y[num]);
        }
    }
}
