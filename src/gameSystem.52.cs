public partial class gameSystem {
    /// <summary>
    /// Copies the current facing of character num into ply_fmov_muki, but only for indices 0 and 1;
    /// any larger num is ignored. gctrl_gchr_disp later reads bit 4 and the low two bits of
    /// ply_fmov_muki to pick the image set and facing for those two characters.
    /// </summary>
    private void gctrl_play_muki_set(GameLib app, int num) {
        if (num < 2) {
            app.ply_fmov_muki[num] = app.gchr_muki[num];
        }
    }

    /// <summary>
    /// Sets chr_make_pos_typ to 1, initializes route control with mode 1, and then resets the
    /// next-position state, in that order.
    /// </summary>
    private void worp_char_make_set(GameLib app) {
        app.chr_make_pos_typ = 1;
        GSYS.route_ctrl_init(1);
        ply_next_pos_init(app);
    }

    /// <summary>
    /// Moves pos by size along one axis according to direction bits. When the low bit of muki
    /// equals cod, bit 1 of muki+1 picks the sign: with cod 0, muki 0 gives (0+1)&amp;2 = 0, so pos
    /// grows, and muki 2 gives 3&amp;2 = 2, so pos shrinks. Otherwise the move happens only if bit
    /// 4 of muki is set, and bit 2 then chooses subtract (clear) or add (set). Any other case
    /// returns pos unchanged. The short cast wraps results outside the short range.
    /// </summary>
    private short muki_pos_get2(GameLib app, int cod, short pos, sbyte muki, int size) {
        if ((muki & 1) == cod) {
            if (((muki + 1) & 2) == 0) {
                pos = (short)(pos + size);
            } else {
                pos = (short)(pos - size);
            }
        } else if ((muki & 4) != 0) {
            if ((muki & 2) == 0) {
                pos = (short)(pos - size);
            } else {
                pos = (short)(pos + size);
            }
        }
        return pos;
    }

    /// <summary>
    /// Returns the Manhattan distance. Both axis differences are made non-negative, so the argument
    /// order does not matter: (10,5) and (4,9) give 6 + 4 = 10.
    /// </summary>
    private int sub_dis_get2(GameLib app, int x1, int y1, int x2, int y2) {
        int distX = x1 - x2;
        if (distX < 0) distX *= -1;
        int distY = y2 - y1;
        if (distY < 0) distY *= -1;
        return distX + distY;
    }

    /// <summary>
    /// Splits a speed and an angle into per-axis speeds for character num, using the fixed-point
    /// multiply mulFX with the cos/sin tables. The y component is negated, so a positive sine
    /// yields a negative y speed. Both results are truncated to short.
    /// </summary>
    private void chr_spd_set(GameLib app, int num, short deg, int spd) {
        app.gchr_spd_x[num] = (short)mulFX(app, spd, (int)cos_get(deg));
        app.gchr_spd_y[num] = (short)(mulFX(app, spd, (int)sin_get(deg)) * -1);
    }

    /// <summary>
    /// Does the same for bullet num, but only the y speed is cast to short here; the x speed is
    /// stored without a cast.
    /// </summary>
    private void tama_spd_set(GameLib app, int num, short deg, int sped) {
        app.tama_spd_x[num] = mulFX(app, sped, (int)cos_get(deg));
        app.tama_spd_y[num] = (short)(mulFX(app, sped, (int)sin_get(deg)) * -1);
    }

    /// <summary>
    /// Claims a free bullet slot, meaning one whose tama_flg is 0. With a loop bound of 1, only
    /// slot 0 is examined. Every per-bullet field of the slot is reset, and tama_flg is set to 1 to
    /// mark it as in use. Returns the slot index, or -1 when no slot is free, so callers must check
    /// for -1 before indexing.
    /// </summary>
    private int tama_make(GameLib app) {
        int i;
        int idx = -1;
        for (i = 0; i < 1; i++) {
            if (app.tama_flg[i] == 0) {
                idx = i;
                break;
            }
        }
        // Fields set to -1 mean "none" (search degree, schedule, offset character, afterimage
        // patterns). An alpha and zoom of 100 mean full opacity and no scaling in
        // draw_chr_sub_sub, where a zoom below 100 shrinks the sprite.
        if (idx != -1) {
            app.tama_near_search_cnt[idx] = 0;
            app.tama_near_search_deg[idx] = -1;
            app.tama_lv[idx] = 0;
            app.tama_flg[idx] = 1;
            app.tama_next[idx] = 0;
            app.tama_tim[idx] = 0;
            app.tama_sch[idx] = -1;
            app.tama_ofs_chr[idx] = -1;
            app.tama_img[idx] = 60;
            app.tama_zan_pat[idx] = -1;
            app.tama_zan_pat2[idx] = -1;
            app.tama_zof_x[idx] = 0;
            app.tama_zof_y[idx] = 0;
            app.tama_deg_add[idx] = 0;
            app.tama_blink[idx] = 0;
            app.tama_height[idx] = 0;
            app.tama_map_not_hit_cnt[idx] = 1;
            app.tama_efe[idx] = 99;
            app.tama_img_pat_base[idx] = 0;
            app.tama_wait[idx] = 0;
            app.tama_life_cnt[idx] = 0;
            app.tama_make_chr[idx] = 0;
            app.tama_alpha[idx] = 100;
            app.tama_zoom[idx] = 100;
            app.tama_search_wait[idx] = 0;
            app.tama_search_dis[idx] = 0;
            app.tama_data[idx] = 0;
        }
        return idx;
    }

    /// <summary>
    /// Creates a stationary bullet with a timer at a map position. It gets a slot from tama_make,
    /// then fills in position, size, strength, timer and flags. If no slot is free, nothing is
    /// written and -1 is returned.
    /// </summary>
    private int time_tama_make(GameLib app, short posX, short posY, short sizX, short sizY, short str, short tim, int flg) {
        int idx = tama_make(app);
        if (idx != -1) {
            // Stored coordinates are the given position scaled by KEY_DIR_20, which differs from
            // the unscaled posX/posY used to index the height map below.
            app.tama_x[idx] = posX * KEY_DIR_20;
            app.tama_y[idx] = posY * KEY_DIR_20;
            app.tama_size_x[idx] = sizX;
            app.tama_size_y[idx] = sizY;
            app.tama_str[idx] = str;
            // posX/60 and posY/60 select the map cell, so posX 130 falls in column 2. The cell's
            // height is masked with KEY_DIR_3. Negative or out-of-map positions would index
            // outside map_dat_height.
            app.tama_height[idx] = (sbyte)(app.map_dat_height[posX / 60][posY / 60] & KEY_DIR_3);
            // The chained assignment zeroes the total speed and both axis speeds, so the bullet
            // does not move.
            app.tama_spd[idx] = app.tama_spd_x[idx] = app.tama_spd_y[idx] = 0;
            app.tama_tim[idx] = tim;
            // ORs the caller's flg and the fixed bits onto the 1 already set by tama_make, so the
            // in-use bit is kept.
            app.tama_flg[idx] |= flg | KEY_DIR_4 | 2 | KEY_DIR_20;
            // Replaces the search count of 0 set by tama_make with 1.
            app.tama_near_search_cnt[idx] = 1;
            app.tama_near_search_deg[idx] = -1;
        }
        return idx;
    }

    /// <summary>
    /// Draws pattern pat with alpha 100 and zoom 100, which means no shrinking.
    /// </summary>
    private void draw_chr(GameLib app, int idx, int x, int y, int pat, int pri) {
        draw_chr_sub(app, idx, x, y, pat, pri, 100, 100);
    }

    /// <summary>
    /// chr_ptn holds 4 bytes per pattern. Bytes 2 and 3 are doubled to give the drawn width and
    /// height, and half of each is subtracted so that (x, y) becomes the sprite's center. A width
    /// byte of 16 gives 32 pixels and moves x left by 16. The 0xFF mask reads the bytes as
    /// unsigned.
    /// </summary>
    private void draw_chr_center(GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoom) {
        int w, h;
        int ofs = pat * 4;
        w = chr_ptn[ofs + 2] & 0xFF;
        h = chr_ptn[ofs + 3] & 0xFF;
        w = w * 2;
        h = h * 2;
        x -= w / 2;
        y -= h / 2;
        draw_chr_sub_sub(app, idx, x, y, pat, pri, alpha, zoom, zoom, 0);
    }

    private void draw_chr_sub(GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoom) {
        draw_chr_sub_sub(app, idx, x, y, pat, pri, alpha, zoom, zoom, 0);
    }

    /// <summary>
    /// Core sprite request, used by the other draw helpers. In order, it remaps the priority, clips
    /// the pattern rectangle against the screen width and draw_chr_line, shifts by the screen
    /// offset, re-anchors shrunken sprites, and then queues the request with SprReqSub.
    /// chr_disp_off_x/y shift the source rectangle.
    /// </summary>
    private void draw_chr_sub_sub(GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoomX, int zoomY, int zoomFlg) {
        int w, h, cutX, cutY, lineY;
        int offX = app.chr_disp_off_x;
        int offY = app.chr_disp_off_y;
        lineY = app.draw_chr_line;
        // Priority rules: below -10000 becomes -1; 0 becomes y, for depth sorting; a positive
        // value gets 9216 added, so 5 becomes 9221. Values from -10000 to -1 pass through
        // unchanged.
        if (pri < -10000) {
            pri = -1;
        } else if (pri >= 0) {
            if (pri == 0) {
                pri = y;
            } else {
                pri = pri + 9216;
            }
        }
        pat = pat * 4;
        w = chr_ptn[pat + 2] * 2;
        cutX = 0;
        // Clipping runs only when zoomFlg is 0. An overhang on the right trims w, and a sprite
        // entirely off the left returns. An overhang on the left becomes cutX: x = -10 gives cutX
        // 10 and x 0.
        if (zoomFlg == 0) {
            if ((x + w) > app.scr_put_dot_size_x) {
                w = app.scr_put_dot_size_x - x;
                if (w <= 0) return;
            } else if ((x + w) <= 0) {
                return;
            }
            cutX = 0;
            if (x < 0) {
                cutX = 0 - x;
                x = 0;
            }
        }
        h = chr_ptn[pat + 3] * 2;
        cutY = 0;
        if (zoomFlg == 0) {
            // The bottom edge is draw_chr_line rather than the screen height, so gctrl_gchr_disp
            // can cut a sprite off at a fall line by lowering that value.
            if ((y + h) > lineY) {
                h = lineY - y;
                if (h <= 0) return;
            } else if ((y + h) <= 0) {
                return;
            }
            cutY = 0;
            if (y < 0) {
                cutY = 0 - y;
                y = 0;
            }
        }
        x = x + app.scr_ofs_x;
        y = y + app.scr_ofs_y;
        // When shrinking, the sprite stays anchored at its horizontal center and its bottom. With
        // w 40, cutX 0 and zoom 50, x gains 20 - 10 = 10; with h 40, y gains 40 - 20 = 20. A zoom
        // below 1 draws nothing, and a zoom of 100 or more leaves the position alone.
        if (zoomX < 100 || zoomY < 100) {
            if (zoomX < 1 || zoomY < 1) return;
            if (zoomFlg == 0) {
                x = x + (w / 2 - (w / 2 - cutX) * zoomX / 100);
                y = y + (h - (h - cutY) * zoomY / 100);
            }
        }
        // Drawing needs more than one visible pixel in each direction and a loaded image (idx not
        // -1 and all_img not -1). Source positions and sizes are halved, and zoom is doubled,
        // before they are passed to SprReqSub.
        if (cutX >= 0 && cutY >= 0 && (h - cutY) > 1 && (w - cutX) > 1) {
            if (idx != -1 && shared_data.all_img[idx] != -1) {
                SprReqSub(shared_data.all_img[idx], (short)x, (short)y, (chr_ptn[pat] * 2 + cutX + offX) / 2, (chr_ptn[pat + 1] * 2 + cutY + offY) / 2, (w - cutX) / 2, (h - cutY) / 2, 0, 0, zoomX * 2, zoomY * 2, 0, pri, 0, alpha, 100);
            }
        }
    }

    /// <summary>
    /// Like draw_chr_sub_sub, but the source rectangle (sx, sy, sizX, sizY) is given directly
    /// instead of being read from chr_ptn. The target is first shifted back by ofsx/ofsy, clipping
    /// always applies, one zoom serves both axes, and the request goes through SprReq with no
    /// alpha.
    /// </summary>
    private void draw_chr_cut(GameLib app, int idx, int x, int y, int sx, int sy, int sizX, int sizY, int ofsx, int ofsy, int pri, int alpha, int zoom) {
        x = x - ofsx;
        y = y - ofsy;
        int cutX, cutY;
        int lineY = app.draw_chr_line;
        // Here only -1 is kept as is. Any other negative value from -10000 upward gets 9216 added
        // (-100 becomes 9116), which differs from draw_chr_sub_sub.
        if (pri < -10000) {
            pri = -1;
        } else if (pri != -1) {
            if (pri == 0) {
                pri = y;
            } else {
                pri = pri + 9216;
            }
        }
        if ((x + sizX) > app.scr_put_dot_size_x) {
            sizX = app.scr_put_dot_size_x - x;
            if (sizX <= 0) return;
        } else if ((x + sizX) <= 0) {
            return;
        }
        cutX = 0;
        if (x < 0) {
            cutX = 0 - x;
            x = 0;
        }
        if ((y + sizY) > lineY) {
            sizY = lineY - y;
            if (sizY <= 0) return;
        } else if ((y + sizY) <= 0) {
            return;
        }
        cutY = 0;
        if (y < 0) {
            cutY = 0 - y;
            y = 0;
        }
        x = x + app.scr_ofs_x;
        y = y + app.scr_ofs_y;
        if (zoom < 100) {
            if (zoom < 1) return;
            x = x + (sizX / 2 - (sizX / 2 - cutX) * zoom / 100);
            y = y + (sizY - (sizY - cutY) * zoom / 100);
        }
        if (cutX >= 0 && cutY >= 0 && (sizY - cutY) > 1 && (sizX - cutX) > 1) {
            if (idx != -1 && shared_data.all_img[idx] != -1) {
                SprReq(shared_data.all_img[idx], (short)x, (short)y, (short)((sx + cutX) / 2), (short)((sy + cutY) / 2), (short)((sizX - cutX) / 2), (short)((sizY - cutY) / 2), 0, 0, zoom * 2, zoom * 2, 0, pri, 0);
            }
        }
    }

    /// <summary>
    /// Returns false to keep object num out of the main draw loop in two cases: num is the player's
    /// action target and ply_act_flg is neither 4 nor 11, or effect 3 or 4 is running (ply_efe_cnt
    /// &gt;= 0) and num is not 1. gctrl_char_disp draws the action target separately when the flag
    /// is 6 or 7.
    /// </summary>
    private bool obj_draw_chk(GameLib app, int num) {
        if ((num == app.ply_act_num && app.ply_act_flg != 4 && app.ply_act_flg != 11)
            || (app.ply_efe_cnt >= 0 && num != 1 && (app.ply_efe_num == 3 || app.ply_efe_num == 4))) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns 1 only when bit 1 of gchr_flg is set and the character type is 1, otherwise -1.
    /// </summary>
    private int ply_disp_chk(GameLib app, int num) {
        if ((app.gchr_flg[num] & 1) == 0 || app.gchr_char_type[num] != 1) return -1;
        return 1;
    }

    /// <summary>
    /// In mode 0, characters are queued in descending index order. The sprite queue is then sorted
    /// and transferred, then the action target, then block-hit effects, then item displays, with a
    /// sort and transfer after each group so every group is sent after the one before it. Mode 0
    /// also resets gchr_up_disp_cnt. A non-zero mode only flushes the queue, replays the entries
    /// queued by gchr_up_disp, and draws bos_war_item_ckpt_draw.
    /// </summary>
    private void gctrl_char_disp(GameLib app, int mode) {
        int idx;
        int i;
        int posX;
        int posY;
        int ptn;
        if (mode == 0) {
            app.gchr_up_disp_cnt = 0;
            idx = app.eveChrCnt - 1;
            for (; idx >= 0; idx--) {
                int hide = 0;
                // The player slot is hidden while ply_efe_num is 3 or more. The sub character and
                // the NPC companion are skipped at their own indices and queued just before the
                // player instead, so they sit next to it in the batch.
                if (idx == app.plyIdx && app.ply_efe_num >= 3) hide = 1;
                if (hide == 0 && idx != app.ply_sub_num) {
                    if (ply_npc_chk(app) == 0 || ply_npc_get(app) != idx) {
                        if (obj_draw_chk(app, idx)) {
                            if (idx == app.plyIdx && ply_npc_chk(app) != 0) gctrl_gchr_disp(app, ply_npc_get(app));
                            if (idx == app.plyIdx && gchr_chk_life(app, app.ply_sub_num)) gctrl_gchr_disp(app, app.ply_sub_num);
                            if (gchr_chk_life(app, idx)) gctrl_gchr_disp(app, idx);
                        }
                    }
                }
            }
            // Flushes the characters before the action target and the effects are queued, so those
            // are transferred afterwards.
            SprReqSort(0, shared_data.spr_req_cnt);
            SprReqTrans(0, shared_data.spr_req_cnt, 1);
            // During effect 3 or 4 this returns at once. That skips the action target, hit
            // effects, items and the final flush.
            if (app.ply_efe_cnt >= 0) {
                if (app.ply_efe_num == 3 || app.ply_efe_num == 4) return;
            }
            if (app.ply_act_num > 0) {
                if (app.ply_act_flg == 7 || app.ply_act_flg == 6 || (app.scr_hensu[1394] & KEY_DIR_0) != 0) {
                    gctrl_gchr_disp(app, app.ply_act_num);
                }
            }
            SprReqSort(0, shared_data.spr_req_cnt);
            SprReqTrans(0, shared_data.spr_req_cnt, 1);
            i = 0;
            for (; i < 10; i++) {
                // Each of the 10 hit slots with a positive count is drawn. Its pattern comes from
                // dam_ptn_tbl by attribute, and attribute 1 alternates between two patterns as the
                // count changes parity. Pattern 396 is centered with row 5 of dam_cen_tbl instead
                // of the attribute's row. The screen y is also used as the priority.
                if (app.brk_hit_cnt[i] > 0) {
                    int pat = dam_ptn_tbl[app.brk_hit_atr[i]];
                    if (app.brk_hit_atr[i] == 1) {
                        pat = pat + (app.brk_hit_cnt[i] & 1);
                    }
                    posX = app.brk_chr_x[i] + KEY_DIR_18 - app.scr_x;
                    posY = app.brk_chr_y[i] + KEY_DIR_18 - app.scr_y;
                    if (pat == 396) {
                        posX = posX - dam_cen_tbl[5][0];
                        posY = posY - dam_cen_tbl[5][1];
                    } else {
                        posX = posX - dam_cen_tbl[app.brk_hit_atr[i]][0];
                        posY = posY - dam_cen_tbl[app.brk_hit_atr[i]][1];
                    }
                    draw_chr(app, KEY_DIR_21, posX, posY, pat, posY);
                    // Counts go down only under these screen flags and while no menu or magic
                    // selection is open, so the effects stay frozen on screen while a menu is
                    // shown.
                    if (app.scr_flg[KEY_DIR_24] == 0 || app.scr_flg[1653] != 0) {
                        if (app.mnuFlg == 0 && app.magSelFlg == 0) app.brk_hit_cnt[i]--;
                    }
                }
            }
            SprReqSort(0, shared_data.spr_req_cnt);
            SprReqTrans(0, shared_data.spr_req_cnt, 1);
            i = 0;
            for (; i < 8; i++) {
                // An item is drawn every frame while its count is above KEY_DIR_28, then only on
                // even counts, so it blinks as the count runs out. Positions are divided by
                // KEY_DIR_4 before the scroll is subtracted.
                if (app.itemDspCnt[i] != 0) {
                    if (app.itemDspCnt[i] > KEY_DIR_28 || (app.itemDspCnt[i] & 1) == 0) {
                        ptn = app.itemDspEfe[i];
                        draw_chr(app, KEY_DIR_21, app.itemDspPosX[i] / KEY_DIR_4 - app.scr_x, app.itemDspPosY[i] / KEY_DIR_4 - app.scr_y, ptn, app.itemDspPosY[i] / KEY_DIR_4 - app.scr_y);
                    }
                }
            }
        }
        SprReqSort(0, shared_data.spr_req_cnt);
        SprReqTrans(0, shared_data.spr_req_cnt, 1);
        // Replays the entries queued by gchr_up_disp, up to gchr_up_disp_cnt.
        if (mode != 0) {
            idx = 0;
            for (; idx < app.gchr_up_disp_cnt; idx++) {
                draw_chr_sub(app, app.gchr_up_disp_img[idx], app.gchr_up_disp_x[idx], app.gchr_up_disp_y[idx], app.gchr_up_disp_pat[idx], app.gchr_up_disp_pri[idx], app.gchr_up_disp_alp[idx], app.gchr_up_disp_zom[idx]);
            }
            bos_war_item_ckpt_draw(app);
        }
    }

    /// <summary>
    /// Returns 0, meaning no shadow, when bit 2 of the monster's KEY_DIR_1 status is set, otherwise
    /// 1. Only the low 16 bits of gchr_stat_idx are used as the status index.
    /// </summary>
    private int monster_shadow_disp_chk(GameLib app, int num) {
        int disp = 1;
        int statIdx = app.gchr_stat_idx[num] & 0xFFFF;
        if ((monster_status_get(app, statIdx, KEY_DIR_1) & 2) != 0) {
            disp = 0;
        }
        return disp;
    }

    /// <summary>
    /// Returns true when the object's box overlaps any view rectangle from 0 to scr_hensu[290]
    /// inclusive. Each rectangle is widened by ofs on every side and by a further 60 on the left
    /// and top. With view x 100, width 320 and ofs 60, a 60-wide box passes when x &gt; -80 and x
    /// &lt; 480. mod 0 uses the character's size (60x60 when the width is 0 or less); any other mod
    /// uses the bullet's size.
    /// </summary>
    private bool chk_scr_area(GameLib app, int num, int x, int y, int ofs, int mod) {
        int sizeX;
        int sizeY;
        if (mod == 0) {
            // Because && binds tighter than ||, any of three cases returns true with no bounds
            // test: num < 2 with the scroll flag set, num being the action target, or gchr_flg bit
            // 8192 set.
            if (num < 2 && (app.scr_flg[KEY_DIR_3] != 0) || (app.ply_act_num == num || (app.gchr_flg[num] & 8192) != 0)) {
                return true;
            }
            sizeX = app.gchr_atr_size_x[num];
            sizeY = app.gchr_atr_size_y[num];
            if (sizeX <= 0) sizeX = sizeY = 60;
        } else {
            sizeX = app.tama_size_x[num];
            sizeY = app.tama_size_y[num];
        }
        for (int i = 0; i <= app.scr_hensu[290]; i++) {
            if (x + sizeX > app.v2_scr_x[i] - ofs - 60 && x < app.v2_scr_x[i] + ofs + app.v2_scr_put_dot_size_x[i]
                && y + sizeY > app.v2_scr_y[i] - ofs - 60 && y < app.v2_scr_y[i] + ofs + app.v2_scr_put_dot_size_y[i]) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Appends a draw request to an 8-entry queue that gctrl_char_disp replays in a non-zero mode.
    /// Once 8 entries are queued, further calls are dropped. All values are truncated to short.
    /// </summary>
    private void gchr_up_disp(GameLib app, int img, int x, int y, int pat, int pri, int alp, int zom) {
        int idx;
        idx = app.gchr_up_disp_cnt;
        if (idx >= 0 && idx < 8) {
            app.gchr_up_disp_img[idx] = (short)img;
            app.gchr_up_disp_pat[idx] = (short)pat;
            app.gchr_up_disp_x[idx] = (short)x;
            app.gchr_up_disp_y[idx] = (short)y;
            app.gchr_up_disp_pri[idx] = (short)pri;
            app.gchr_up_disp_alp[idx] = (short)alp;
            app.gchr_up_disp_zom[idx] = (short)zom;
            app.gchr_up_disp_cnt++;
        }
    }

    /// <summary>
    /// Draws one character. After the early exits, it picks the facing and zoom, tests visibility,
    /// and then takes one of two branches: the fixed-image branch (image number &gt;=
    /// KEY_SENSOR_INIT) or the character branch, which handles riding, move-type-0 image sets,
    /// pattern locks and blinking. Both branches restore draw_chr_line to the screen height
    /// afterwards.
    /// </summary>
    private void gctrl_gchr_disp(GameLib app, int num) {
        int dispX;
        int dispY;
        int ptn;
        int dir;
        int zoom;
        int drawMode = 2;
        int onScreen;
        int translucent;
        int margin;
        int fallLine;
        sbyte upDisp = 0;
        dispX = dispY = 0;
        // A position of (0,0) is treated as not placed. Indices 0 and 1 are hidden while
        // scr_hensu[269+num] is negative. The SYS_KEY_BUTTON_ON flag skips drawing on even sysTim,
        // which makes the sprite blink.
        if (app.gchr_x[num] == 0 && app.gchr_y[num] == 0) {
            return;
        }
        if (num < 2 && app.scr_hensu[269 + num] < 0) {
            return;
        }
        if ((app.gchr_flg[num] & SYS_KEY_BUTTON_ON) != 0 && (app.sysTim & 1) == 0) {
            return;
        }
        int zoomVal;
        int fallIdx;
        int imgNum;
        int imgIdx;
        int priOfs;
        int npcIdx;
        int rideImg;
        int rideIdx;
        int actBit;
        int evtZoom;
        int spcChk;
        int vect;
        int keyCode;
        int drawType;
        int alpha;
        int ctrlIdx;
        app.chr_disp_off_y = 0;
        app.chr_disp_off_x = 0;
        monster_shadow_disp_chk(app, num);
        onScreen = 0;
        translucent = 0;
        dir = app.gchr_muki[num];
        // Facing 127 is mapped to 3, because dir*4 indexes a row of chr_ptn_tbl.
        if (dir == 127) dir = 3;
        zoom = 100;
        margin = 0;
        if (num < 2) {
            // The pattern-lock wait counts down once per draw for indices 0 and 1.
            if (app.chr_ptn_lock_wait[num] > 0) app.chr_ptn_lock_wait[num]--;
            fallLine = app.draw_fall_line_fall[num];
        } else {
            fallLine = app.draw_fall_line;
        }
        // The action target gets a 60-pixel margin on the left, top and right edges, but not the
        // bottom.
        if (app.ply_act_num == num) margin = 60;
        // Zoom applies only while draw_chr_line is non-zero and num is a zoom target. Indices 0
        // and 1 use their own draw_chr_zoom_fall entry. This value is read before the fall code
        // below lowers the zoom, so each reduction shows on the next call.
        if (app.draw_chr_line != 0) {
            if (app.draw_chr_zoom_idx == num || app.draw_chr_zoom_idx_sub == num || (num < 2 && (app.scr_hensu[1394] & 4096) != 0)) {
                if (num < 2) {
                    zoom = app.draw_chr_zoom_fall[num];
                } else {
                    zoom = app.draw_chr_zoom;
                }
            }
        }
        if (app.gchr_talk_flg[num] != -1) dir = app.gchr_talk_flg[num];
        // onScreen decides whether the sprite is actually drawn. chk_scr_area, which is wider,
        // decides whether any of the drawing logic runs at all.
        if (app.gchr_x[num] >= app.scr_min_x - margin && app.gchr_x[num] < app.scr_max_x + margin && app.gchr_y[num] >= app.scr_min_y - margin && app.gchr_y[num] < app.scr_max_y) {
            onScreen = 1;
        }
        if (num < 2) {
            if (chk_ply_spc(app, app.plyIdx, 0) != 0) translucent = 1;
        }
        if ((app.gchr_flg[num] & KEY_DIR_20) == 0 && app.gchr_image_num[num] != 0 && chk_scr_area(app, num, app.gchr_x[num], app.gchr_y[num], 60, 0)) {
            dispX = app.gchr_x[num] - app.scr_x;
            dispY = app.gchr_y[num] - app.scr_y;
            // Height z lifts the sprite upward on screen after being divided by KEY_DIR_20.
            dispY = dispY - app.gchr_z[num] / KEY_DIR_20;
            if (app.gchr_add_pru_cnt[num] != 0) dispX = dispX + app.gchr_add_pru[num];
            if (gchr_shadow_disp(app, num, app.gchr_x[num], app.gchr_y[num]) > 0) drawMode = 1;
            if (app.gchr_image_num[num] >= KEY_SENSOR_INIT) {
                ptn = app.image_ptn[app.gchr_image_num[num]];
                if ((ptn & 32768) == 0) {
                    // With bit 15 clear, the value is a chr_ptn_tbl row indexed by dir*4 +
                    // ptn_cnt/6: dir 2 and count 13 give 8 + 2 = 10. With bit 15 set, the low 15
                    // bits are the pattern itself.
                    ptn = chr_ptn_tbl[ptn & 32767][dir * 4 + app.gchr_ptn_cnt[num] / 2 / 3];
                } else {
                    ptn = ptn & 32767;
                }
                // Fall effect: while this is the event character and a fall line exists,
                // draw_chr_line moves to fallLine - scr_y so the sprite is clipped there. The zoom
                // drops by 7 or 3 per call while it is above 10.
                if (num == app.chr_eve_num || num == app.chr_eve_num_sub) {
                    if (fallLine != 0) {
                        fallIdx = -1;
                        zoomVal = app.draw_chr_zoom;
                        if (num == app.chr_eve_num_sub) {
                            if (app.chr_eve_num == 0) {
                                fallIdx = app.chr_eve_num;
                                zoomVal = app.draw_chr_zoom_fall[fallIdx];
                            }
                            app.draw_chr_zoom_idx_sub = num;
                        } else {
                            app.draw_chr_zoom_idx = num;
                        }
                        app.draw_chr_line = fallLine - (app.scr_y + app.chr_eve_fal_siz);
                        app.gchr_dam_cnt[num] = 0;
                        if (fallIdx != -1) {
                            app.draw_chr_line = fallLine - app.scr_y;
                            if (zoomVal > 10) zoomVal -= 7;
                        } else {
                            app.draw_chr_line = fallLine - app.scr_y;
                            if (zoomVal > 10) zoomVal -= 3;
                        }
                        app.draw_chr_zoom = zoomVal;
                        drawMode = 1;
                    }
                }
                if (onScreen != 0) {
                    imgNum = app.gchr_image_num[num];
                    imgIdx = chr_ptn_idx_tbl[imgNum][1];
                    // A priority of -100 passes through draw_chr_sub_sub unchanged instead of
                    // being sorted by y.
                    draw_chr_sub(app, imgIdx, dispX, dispY, ptn, -100, 100, zoom);
                }
                // Restoring the full screen height keeps later sprites from being clipped at this
                // character's fall line.
                app.draw_chr_line = app.scr_put_dot_size_y;
            } else {
                npcIdx = ply_npc_get(app);
                priOfs = 0;
                // The sub character and the NPC companion get -2 added to their y-based priority.
                if (num == app.ply_sub_num || (npcIdx > 0 && npcIdx == num)) priOfs = -2;
                // Damaged characters are skipped on odd damage counts, which makes them flicker.
                // Character types 1, 3 and 8 and move type 9 are exempt.
                if (app.gchr_char_type[num] == 1 || app.gchr_move_type[num] == 9 || app.gchr_char_type[num] == 3 || app.gchr_char_type[num] == 8 || (app.gchr_dam_cnt[num] & 1) == 0) {
                    bool rideDrawn = false;
                    // While riding (scr_flg[KEY_DIR_25]), the player is drawn with image 98 from
                    // row KEY_DIR_23, shifted up and left by KEY_DIR_18. The other index below 2
                    // is then hidden unless bit 2 of scr_hensu[1394] is set.
                    if (num < 2 && (app.scr_flg[KEY_DIR_25] != 0)) {
                        if (num == app.plyIdx || (app.scr_hensu[1394] & 2) == 0) {
                            if (num == app.plyIdx) {
                                rideImg = 98;
                                ptn = chr_ptn_tbl[KEY_DIR_23][dir * 4 + app.gchr_ptn_cnt[num] / 2 / 3];
                                rideIdx = chr_ptn_idx_tbl[rideImg][1];
                                draw_chr_sub(app, rideIdx, dispX - KEY_DIR_18, dispY - KEY_DIR_18, ptn, dispY + priOfs, 100, zoom);
                            }
                            drawMode = 0;
                            rideDrawn = true;
                        }
                    }
                    if (!rideDrawn) {
                        // While riding, the NPC companion is also hidden when ply_npc_act_chk is
                        // non-zero.
                        if ((app.scr_flg[KEY_DIR_25] != 0) && npcIdx > 0 && npcIdx == num && ply_npc_act_chk(app) != 0) {
                            drawMode = 0;
                        } else if (app.gchr_move_type[num] == 0) {
                            app.image_ptn[1] = (short)(KEY_DIR_20 + num);
                            actBit = KEY_DIR_0;
                            if (num == 1) actBit = 4;
                            if ((app.scr_hensu[1394] & actBit) != 0) {
                                app.image_ptn[1] = (short)(KEY_DIR_22 + num);
                                if (num == app.ply_act_num) {
                                    // The action target copies the player's animation counter so
                                    // both animate in step, and it is forced to be drawn.
                                    app.gchr_ptn_cnt[num] = app.gchr_ptn_cnt[app.plyIdx];
                                    drawMode = 1;
                                }
                            } else if ((app.ply_fmov_muki[num] & 4) != 0) {
                                app.image_ptn[1] = (short)(KEY_DIR_24 + num);
                                dir = app.ply_fmov_muki[num] & 3;
                            }
                            // Same fall effect as in the fixed-image branch. Here the lowered zoom
                            // is saved per index for 0 and 1, and to draw_chr_zoom otherwise.
                            if (num == app.chr_eve_num || num == app.chr_eve_num_sub) {
                                if (fallLine != 0) {
                                    evtZoom = app.draw_chr_zoom;
                                    if (num < 2) evtZoom = app.draw_chr_zoom_fall[num];
                                    if (num == app.chr_eve_num_sub) {
                                        app.draw_chr_zoom_idx_sub = num;
                                    } else {
                                        app.draw_chr_zoom_idx = num;
                                    }
                                    app.gchr_dam_cnt[num] = 0;
                                    if (num < 2) {
                                        app.draw_chr_line = fallLine - app.scr_y;
                                        if (evtZoom > 10) evtZoom -= 7;
                                    } else {
                                        app.draw_chr_line = fallLine - app.scr_y;
                                        if (evtZoom > 10) evtZoom -= 3;
                                    }
                                    if (num < 2) {
                                        app.draw_chr_zoom_fall[num] = evtZoom;
                                    } else {
                                        app.draw_chr_zoom = evtZoom;
                                    }
                                    drawMode = 1;
                                }
                            }
                        }
                    }
                    if (drawMode > 0) {
                        spcChk = 0;
                        if (onScreen != 0) {
                            imgNum = app.gchr_image_num[num];
                            ptn = app.image_ptn[imgNum];
                            // A non-player with gchr_spc 9 uses row 1 while the NPC is active and
                            // ply_npc_muki bit 4 is set.
                            if (num >= 2 && imgNum < KEY_SENSOR_INIT && app.gchr_spc[num] == 9 && ply_npc_chk(app) != 0 && (app.ply_npc_muki & 4) != 0) {
                                ptn = 1;
                            }
                            if (spcChk != 0 && chk_ply_spc(app, app.plyIdx, 4) != 0) {
                                app.gchr_ptn_cnt[num] = 0;
                                dir = 3;
                            }
                            if (num < 2) {
                                // For indices 0 and 1, a slide key takes precedence over the
                                // pattern lock, and a lock of -1 with no slide key is ignored. The
                                // key's direction sets the image set and the facing. That facing
                                // is written back to gchr_muki, so it stays after this draw.
                                if (app.chr_ptn_lock[num] != 0 || app.suberi_key[num] != 0) {
                                    if (app.chr_ptn_lock[num] != -1 || app.suberi_key[num] != 0) {
                                        if (app.suberi_key[num] != 0) {
                                            keyCode = (int)app.suberi_key[num];
                                        } else {
                                            keyCode = (int)app.chr_ptn_lock[num];
                                        }
                                        vect = key_vect_get(keyCode);
                                        if (vect != -1) {
                                            if ((app.scr_hensu[1394] & KEY_DIR_0) != 0) {
                                                vect = vect & 3;
                                            } else if ((vect & 4) != 0) {
                                                app.image_ptn[1] = (short)(KEY_DIR_24 + num);
                                                vect = vect & 3;
                                            } else {
                                                app.image_ptn[1] = (short)(KEY_DIR_20 + num);
                                            }
                                            ptn = app.image_ptn[app.gchr_image_num[num]];
                                            dir = vect & KEY_DIR_3;
                                            app.gchr_muki[num] = (sbyte)dir;
                                        }
                                    }
                                }
                            }
                            if ((ptn & 32768) == 0) {
                                ptn = chr_ptn_tbl[ptn & 32767][dir * 4 + app.gchr_ptn_cnt[num] / 2 / 3];
                            } else {
                                ptn = ptn & 32767;
                            }
                            // A translucent player uses KEY_DIR_ANA_ALL. While gchr_mtk_cnt is
                            // positive, alpha drops to 75% whenever bit 1 of sysTim is set, so 100
                            // becomes 75 for two ticks out of every four.
                            alpha = 100;
                            if (translucent != 0) alpha = KEY_DIR_ANA_ALL;
                            if (app.gchr_mtk_cnt[num] > 0 && (app.sysTim >> 1 & 1) != 0) {
                                alpha = alpha * 75 / 100;
                            }
                            drawType = 1;
                            if (spcChk != 0 && chk_ply_spc(app, app.plyIdx, 4) > 0 && chk_ply_spc(app, app.plyIdx, 4) < 10 && (app.sysTim >> 1 & 1) != 0) {
                                dispY++;
                            }
                            if (drawType != 0) {
                                if (drawType == 2) {
                                    draw_chr_sub(app, -1, dispX, dispY, ptn, dispY + priOfs, 100, zoom);
                                } else {
                                    ctrlIdx = -1;
                                    // The player is drawn through gchr_ptn_ctrl_draw, at an anchor
                                    // offset by KEY_DIR_18 and 59, whenever a pattern-control
                                    // index exists.
                                    if (num == app.plyIdx) ctrlIdx = gchr_ptn_ctrl_idx_get(app, num);
                                    if (ctrlIdx != -1) {
                                        gchr_ptn_ctrl_draw(app, ctrlIdx, dispX + KEY_DIR_18, dispY + 59, dispY + priOfs, 100, zoom);
                                    } else {
                                        imgIdx = chr_ptn_idx_tbl[app.gchr_image_num[num]][1];
                                        // gchr_flg2 bit KEY_DIR_20 replaces the computed alpha
                                        // with the character's own gchr_alpha.
                                        if ((app.gchr_flg2[num] & KEY_DIR_20) != 0) {
                                            draw_chr_sub(app, imgIdx, dispX, dispY, ptn, dispY + priOfs, app.gchr_alpha[num], zoom);
                                        } else if (upDisp != 0) {
                                            gchr_up_disp(app, imgIdx, dispX, dispY, ptn, dispY + priOfs, alpha, zoom);
                                        } else {
                                            draw_chr_sub(app, imgIdx, dispX, dispY, ptn, dispY + priOfs, alpha, zoom);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Restores the clip line so the next character is not cut at this one's fall
                    // line.
                    app.draw_chr_line = app.scr_put_dot_size_y;
                }
            }
        }
        // Clears the source offsets so later draws read the pattern rectangle unshifted.
        app.chr_disp_off_x = 0;
        app.chr_disp_off_y = 0;
    }

    /// <summary>
    /// Resets ply_plt_cnt to 0.
    /// </summary>
    private void ply_efe_draw_clr(GameLib app) {
        app.ply_plt_cnt = 0;
    }

}
