/*
 * Moves one character one step and advances it toward its target. gctrl_gchr_move turns a
 * direction code, distance and speed into a destination and runs map and character hit checks.
 * When blocked it tries a slide, a push or a move-type reaction; otherwise it commits the
 * destination to gchr_object_x/y and calls gctrl_gchr_move_add once. gctrl_gchr_move_add moves
 * gchr_x/y toward that target by up to the speed stored in gchr_spd, in 16.16 fixed point
 * (ply_fmov_x/y) for the active player. On arrival it may carry the player on into the next cell
 * while the held direction stays the same. Both methods share the per-character arrays in app,
 * indexed by num, plus the push state pshChr/pshCnt and old_speed.
 */
using UnityEngine;

public partial class gameSystem
{
    //========================== キャラ移動 ================================
    int    gctrl_gchr_move(gameSystem.GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz)
    {
        // a is the returned value; b marks a grid-aligned destination; c requests grid snapping; d
        // holds the hit result; g holds the slide result; i and p are the destination; x keeps the
        // raw direction code after diagonals collapse code.
        int     a, b, c, d, e, f, g, h;
        short   i, p, r, u, v, w;
        sbyte   x = code;
        int     y;
        int     z;
        int     ah;
        int     aw = 0;
        int     @as;


        if (num == 0)
        {
            // Character 0 latches move_time_cnter into move_time_cnter_w at the start of its move.
            move_time_cnter_w = move_time_cnter;
        }

        c = 0;
        // Any bit of mask 1032 in the character's flags makes the direction switch below snap the
        // destination onto the KEY_DIR_3 grid.
        if ((app.gchr_flg[num] & 1032) != 0)
        {
            c = 1;
        }

        if (num < 2)
        {
            player_move_flg = 1;
        }

        @as = speed;

        ah = 0;
        // A player slot whose pattern lock wait is -1 gets 6 when it starts a move.
        if (num < 2 && app.chr_ptn_lock_wait[num] == -1)
        {
            app.chr_ptn_lock_wait[num] = 6;
        }

        y = 0;
        a = 0;

        // A negative code repeats the last committed direction from gchr_old_move. A code of -2
        // also zeroes distance and speed, so only the direction and facing fields are updated and
        // the hit-check block is skipped.
        if (code < 0)
        {
            if (code == -2)
            {
                movesize = 0;
                speed = 0;
            }
            code = app.gchr_old_move[num];
            x = code;
        }

        // gchr_spd takes the speed as passed in (or zeroed by -2), before the rounding below;
        // gctrl_gchr_move_add reads this value as its per-call step.
        app.gchr_spd[num] = (short)speed;
        app.gchr_move_muki[num] = (sbyte)(code & KEY_DIR_3);

        i = app.gchr_x[num];
        p = app.gchr_y[num];

        // In touch-cell movement the step becomes KEY_DIR_18 and the start point is floored to a
        // multiple of KEY_DIR_18 before the offset is added.
        if (touch_mov_cel_chk(app, num, 0) != 0)
        {
            movesize = KEY_DIR_18;
            i = (short)(i / KEY_DIR_18 * KEY_DIR_18);
            p = (short)(p / KEY_DIR_18 * KEY_DIR_18);
        }

        // z is the map attribute of the 60-unit cell holding the start point offset by KEY_DIR_18.
        // It later gates the slide and the recheck for fast movers.
        z = map_hit_get(app, num, (i + KEY_DIR_18) / 60, (p + KEY_DIR_18) / 60);

        app.now_worp_hit = 0;
        // now_worp_hit becomes 1 only for the active player, and only when gctrl_ex_worp_hit_chk
        // returns 0 for the start point.
        if (num == app.plyIdx && gctrl_ex_worp_hit_chk(app, num, i, p) == 0)
        {
            app.now_worp_hit = 1;
        }

        {
            int ey = (0);
            // r and u collect the signed displacement that the direction switch applies,
            // separately from the absolute destination i,p.
            u = r = (short)(ey);
        }

        // -1 marks "no slide position"; chr_nuru_move_chk fills these when a slide is possible.
        app.nuru_yw = app.nuru_xw = (short)(-1);
        g = 0;

        // If either speed or distance is zero, both are zeroed, so the whole movement block below
        // is skipped.
        if (speed == 0 || movesize == 0)
        {
            movesize = 0;
            speed = 0;
        }
        else if (ah == 0 && flg != 4 && movesize == speed)
        {
            // (v + KEY_DIR_3 - 1) / KEY_DIR_3 * KEY_DIR_3 rounds a non-negative v up to the next
            // multiple of KEY_DIR_3 and leaves exact multiples unchanged; here distance and speed
            // are rounded together when they were equal.
            speed = movesize = (short)((movesize + KEY_DIR_3 - 1) / KEY_DIR_3 * KEY_DIR_3);
        }


        // Outside grid-step mode, the distance becomes a whole grid step and the speed is adjusted
        // so that the step divides into an equal number of calls.
        if (app.move_masu_flg == 0 && flg != 4 && touch_mov_cel_chk(app, num, 0) == 0)
        {
            if (speed % KEY_DIR_3 != 0)
            {
                movesize = (short)((speed + KEY_DIR_3 - 1) / KEY_DIR_3 * KEY_DIR_3);
                // speed becomes the step count ceil(movesize / speed) and is then turned back into
                // a per-call speed; e.g. movesize 30 and speed 7 give (30+6)/7 = 5 steps, and 30/5
                // = 6 per call.
                speed = (movesize + speed - 1) / speed;
                speed = movesize / speed;
            }
            else
            {
                movesize = (short)speed;
            }
        }

        // The destination offset is applied only when the KEY_DIR_4 bit of code is clear;
        // otherwise i,p stay at the start point.
        if ((code & (KEY_DIR_4)) == 0)
        {
            if (0 > num || num >= 2)
            {
            }
            else
            {
                // Player slots 0 and 1 keep the raw code, diagonals included, in ply_fmov_muki for
                // gctrl_gchr_move_add and the slip checks.
                app.ply_fmov_muki[num] = code;
                // For the sub player, a nonzero ply_spd_chg overrides both distance and speed when
                // bits 2 and 128 of scr_hensu[1394] are both set.
                if (num == app.ply_sub_num && app.ply_spd_chg[num] != 0 && (app.scr_hensu[1394] & 2) != (0) && (app.scr_hensu[1394] & (128)) != (0))
                {
                    movesize = (short)app.ply_spd_chg[num];
                    speed = (short)app.ply_spd_chg[num];
                }
            }

            // Codes 0 to 3 move +x, -y, -x and +y. Codes 4 to 7 are diagonals that afterwards
            // collapse code to 0 or 2, so facing and gchr_old_move record a horizontal direction.
            switch (code)
            {
            case 0:
                i += movesize;
                r += movesize;
                // While snapping is active, the axis that grew rounds up to the grid and the other
                // axis rounds down, so the destination lands on the grid cell in the direction of
                // travel.
                if (c != 0 || (app.move_masu_flg == 2 && num < 2 || ah != 0 && num == app.plyIdx))
                {
                    i = (short)((i + KEY_DIR_3 - 1) / KEY_DIR_3 * KEY_DIR_3);
                    p = (short)(p / KEY_DIR_3 * KEY_DIR_3);
                }
                break;

            case 1:
                p -= movesize;
                u -= movesize;
                if (c != 0 || (app.move_masu_flg == 2 && num < 2 || ah != 0 && num == app.plyIdx))
                {
                    i = (short)(i / KEY_DIR_3 * KEY_DIR_3);
                    p = (short)(p / KEY_DIR_3 * KEY_DIR_3);
                }
                break;

            case 2:
                i -= movesize;
                r -= movesize;
                if (c != 0 || (app.move_masu_flg == 2 && num < 2 || ah != 0 && num == app.plyIdx))
                {
                    i = (short)(i / KEY_DIR_3 * KEY_DIR_3);
                    p = (short)(p / KEY_DIR_3 * KEY_DIR_3);
                }
                break;

            case 3:
                p += movesize;
                u += movesize;
                if (c != 0 || (app.move_masu_flg == 2 && num < 2 || ah != 0 && num == app.plyIdx))
                {
                    i = (short)(i / KEY_DIR_3 * KEY_DIR_3);
                    p = (short)((p + KEY_DIR_3 - 1) / KEY_DIR_3 * KEY_DIR_3);
                }
                break;

            case 4:
                i += movesize;
                p -= movesize;
                r += movesize;
                u -= movesize;
                // Diagonal +x/-y is recorded as direction 0.
                code = 0;
                if (c != 0 || (app.move_masu_flg == 2 && num < 2 || ah != 0 && num == app.plyIdx))
                {
                    i = (short)((i + KEY_DIR_3 - 1) / KEY_DIR_3 * KEY_DIR_3);
                    p = (short)(p / KEY_DIR_3 * KEY_DIR_3);
                }
                break;

            case 5:
                i -= movesize;
                p -= movesize;
                r -= movesize;
                u -= movesize;
                // Diagonal -x/-y is recorded as direction 2.
                code = 2;
                if (c != 0 || (app.move_masu_flg == 2 && num < 2 || ah != 0 && num == app.plyIdx))
                {
                    i = (short)(i / KEY_DIR_3 * KEY_DIR_3);
                    p = (short)(p / KEY_DIR_3 * KEY_DIR_3);
                }
                break;

            case 6:
                i -= movesize;
                p += movesize;
                r -= movesize;
                u += movesize;
                // Diagonal -x/+y is recorded as direction 2.
                code = 2;
                if (c != 0 || (app.move_masu_flg == 2 && num < 2 || ah != 0 && num == app.plyIdx))
                {
                    i = (short)(i / KEY_DIR_3 * KEY_DIR_3);
                    p = (short)((p + KEY_DIR_3 - 1) / KEY_DIR_3 * KEY_DIR_3);
                }
                break;

            case 7:
                i += movesize;
                p += movesize;
                r += movesize;
                u += movesize;
                if (c != 0 || (app.move_masu_flg == 2 && num < 2 || ah != 0 && num == app.plyIdx))
                {
                    i = (short)((i + KEY_DIR_3 - 1) / KEY_DIR_3 * KEY_DIR_3);
                    p = (short)((p + KEY_DIR_3 - 1) / KEY_DIR_3 * KEY_DIR_3);
                }
                // Diagonal +x/+y is recorded as direction 0, after snapping.
                code = 0;
                break;
            }
        }

        // Players with a speed change whose speed is off the grid have both destination
        // coordinates rounded up to the grid.
        if (num < 2 && app.ply_spd_chg[num] != 0 && speed % KEY_DIR_3 != 0)
        {
            i = (short)((i + KEY_DIR_3 - 1) / KEY_DIR_3 * KEY_DIR_3);
            p = (short)((p + KEY_DIR_3 - 1) / KEY_DIR_3 * KEY_DIR_3);
        }

        // When distance and speed differ, an off-grid distance is floored to the grid.
        if (movesize != speed && movesize % KEY_DIR_3 != 0)
        {
            movesize = (short)(movesize / KEY_DIR_3 * KEY_DIR_3);
        }

        b = 1;
        // b stays 1 only when both destination coordinates are on the KEY_DIR_3 grid; only then is
        // the hit test run.
        if (i % KEY_DIR_3 != 0 || p % KEY_DIR_3 != 0)
        {
            b = 0;
        }

        // Facing follows the new direction unless bit 128 of gchr_flg locks it.
        if ((app.gchr_flg[num] & 128) == 0)
        {
            app.gchr_muki[num] = (sbyte)(code & KEY_DIR_3);
        }


        // All collision, slide, push and reaction logic runs only for a moving step whose
        // KEY_DIR_4 code bit is clear.
        if ((code & KEY_DIR_4) == 0 && speed != 0)
        {
            if (b == 0)
            {
                // An off-grid destination is treated as free, with d 0 and no hit test.
                d = 0;
            }
            else
            {
                d = mov_hit_chk(app, num, i, p, x, 0);

                // A fast mover standing on an attribute above atrWlk[KEY_DIR_10] with a free
                // destination is rechecked from its grid-floored current position, offset by the
                // first nuru_chk_tbl entry for the raw direction x.
                if (speed > KEY_DIR_3 && z > app.atrWlk[KEY_DIR_10] && d < app.atrWlk[1])
                {
                    int	bg, by;
                    bg = ((app.gchr_x[num] + nuru_chk_tbl[(int)x][0][0]) / KEY_DIR_3 * KEY_DIR_3);
                    by = ((app.gchr_y[num] + nuru_chk_tbl[(int)x][0][1]) / KEY_DIR_3 * KEY_DIR_3);
                    d = mov_hit_chk(app, num, (short)bg, (short)by, x, 0);
                    if (d >= app.atrWlk[1])
                    {
                        // A blocked recheck turns into the 8192 flag, which makes the move count
                        // as stopped rather than as a plain wall.
                        d = 8192;
                    }
                }
            }

            // A hit of atrWlk[1] or more, or bit 8192, counts as blocked.
            if (d >= app.atrWlk[1] || (d & 8192) != (0))
            {
                if (num == app.plyIdx && app.ply_hit_mst != 0)
                {
                    // A pending ply_hit_mst for the active player absorbs this blocked step: it is
                    // cleared and no slide is tried.
                    app.ply_hit_mst = 0;
                }
                else if (ah != 2 || num >= 2)
                {
                    if (ah == 0 || num != app.plyIdx)
                    {
                        // A nonzero result from chr_nuru_move_chk means a sidestep is possible;
                        // nuru_xw/nuru_yw hold the slide destination and nuru_vec its direction.
                        if ((g = chr_nuru_move_chk(app, num, x, speed)) != 0)
                        {
                            // Sliding is allowed only when the start attribute z is at most
                            // atrWlk[3] or above atrWlk[5]; otherwise the step is flagged 8192.
                            if (z <= app.atrWlk[3] || z > app.atrWlk[5])
                            {
                                if ((app.scr_hensu[1394] & (KEY_DIR_0)) != (0))
                                {
                                    r = (short)(ply_mov_add_get(app, app.nuru_xw - app.gchr_x[num], speed));
                                    u = (short)(ply_mov_add_get(app, app.nuru_yw - app.gchr_y[num], speed));
                                }

                                // The slide position replaces the destination that was blocked.
                                i = app.nuru_xw;
                                p = app.nuru_yw;

                                if (speed > KEY_DIR_3 && num < 2 && d >= app.atrWlk[1])
                                {
                                    // aw 2 is passed as the mode to gctrl_gchr_move_add, which
                                    // then resyncs the fixed-point position to whole units on
                                    // arrival.
                                    aw = 2;
                                }
                                app.move_add_muki = (sbyte)(app.nuru_vec);
                                // Facing takes the slide direction unless any bit of mask 1160 is
                                // set.
                                if ((app.gchr_flg[num] & 1160) == 0)
                                {
                                    app.gchr_muki[num] = (sbyte)(app.nuru_vec & 3);
                                }

                                // d is set to 3 for the slide. A slide result of 2 flags it 8192
                                // instead.
                                d = 3;
                                if (g == 2)
                                {
                                    d = 8192;
                                }
                            }
                            else
                            {
                                d = 8192;
                            }
                        }
                    }
                }
            }

            // A type-1 character outside move type 14 is blocked by another character of type 2 or
            // 9 at the destination, or by a search result equal to SYS_KEY_BUTTON_ON.
            if (app.gchr_char_type[num] == 1 && app.gchr_move_type[num] != 14 && (d & 8192) == 0)
            {
                e = gctrl_chr_idx_search(app, num, i, p, 0);
                if (e == SYS_KEY_BUTTON_ON || e != -1 && (app.gchr_char_type[e] == 2 || app.gchr_char_type[e] == 9))
                {
                    d = app.atrWlk[1];
                }
            }

            // Steps not flagged 8192 go on, as do any step with flg 2 and characters of type 2 or
            // 9; flagged steps of other characters fall to the alive-only branch further down.
            if ((d & 8192) == 0 || flg == 2 || app.gchr_char_type[num] == 2 || app.gchr_char_type[num] == 9)
            {
                // The move is committed when the destination is free, when flag bit 262144 is set,
                // or when flg is 3.
                if (d < app.atrWlk[1] || (app.gchr_flg[num] & 262144) != 0 || flg == 3)
                {
                    if (app.gchr_move_type[num] == 0 && app.plyIdx == num)
                    {
                        // The active player in move type 0 records old and new positions; y makes
                        // ply_trace run once before the method returns.
                        app.ply_old_x = app.gchr_x[num];
                        app.ply_old_y = app.gchr_y[num];
                        app.ply_now_x = i;
                        app.ply_now_y = p;
                        y = 1;
                    }

                    if (app.gchr_move_type[num] == 5)
                    {
                        // Move type 5 runs the floor hit check at the old position before the
                        // commit and mov_flor_think at the new one after it.
                        mov_flor_hit_chk(app, num, app.gchr_x[num], app.gchr_y[num], 0);
                    }

                    // gchr_object_x/y is the target that gctrl_gchr_move_add walks toward;
                    // gchr_x/y is left unchanged here.
                    app.gchr_old_move[num] = code;
                    app.gchr_object_x[num] = i;
                    app.gchr_object_y[num] = p;

                    chr_height_set(app, num);

                    // One step is taken at once, with mode aw and eve -1.
                    gctrl_gchr_move_add(app, num, aw, -1);

                    if (app.gchr_move_type[num] == 5)
                    {
                        mov_flor_think(app, num, i, p);
                    }
                }
                else if (app.gchr_move_type[num] == 10)         //行って帰ってくるタマ
                {
                    // (m + 2) & 3 reverses a 0..3 direction; e.g. 1 becomes 3 and 3 becomes 1.
                    sbyte ch = (sbyte)(app.gchr_move_muki[num] + 2 & 3);
                    short cy = app.gchr_object_x[num];
                    short cw = app.gchr_object_y[num];
                    // The loop walks back one 60-unit cell at a time using hit_chk's hitX/hitY,
                    // and stops at the first cell whose hit value reaches atrWlk[2]; it ends only
                    // when such a cell is found.
                    for (;;)
                    {
                        if (hit_chk(app, cy, cw, ch, 60) >= app.atrWlk[2])
                        {
                            break;
                        }
                        cy = (app.hitX);
                        cw = (app.hitY);
                    }
                    {
                        // Position and target are set to the same cell, so the character jumps
                        // there with no interpolation.
                        short wl = cy;
                        app.gchr_object_x[num] = wl;
                        app.gchr_x[num] = wl;
                        wl = (cw);
                        app.gchr_object_y[num] = wl;
                        app.gchr_y[num] = wl;
                    }
                    {
                        int cx = gctrl_chr_idx_search(app, num, cy, cw, 1);
                        
                        // genCnt gets the index of the character found at the landing cell, or
                        // whatever gctrl_chr_idx_search returns when none is there.
                        app.genCnt = (cx);
                    }
                }
                else if (app.gchr_move_type[num] == 11)        //UターンするタマUチェン用
                {
                    // The blocked U-turn character reverses its move direction, using the same (m
                    // + 2) & 3 rule.
                    app.gchr_move_muki[num] = (sbyte)((app.gchr_move_muki[num] + 2) & 3);
                }
                else if (app.gchr_move_type[num] == KEY_DIR_0)
                {
                    // Blocked move type KEY_DIR_0 sets the KEY_DIR_4 flag bit and requests a map
                    // redraw.
                    app.gchr_flg[num] |= KEY_DIR_4;
                    app.map_rewrite_flg = 1;
                }
                else if (app.gchr_move_type[num] == KEY_DIR_1)
                {
                    // Blocked move type KEY_DIR_1 becomes type 1 with attribute type 2 and zero
                    // hp, and has flag mask 33554560 cleared.
                    app.gchr_atr_type[num] = 2;
                    app.gchr_move_type[num] = 1;
                    app.gchr_hp[num] = 0;
                    app.gchr_flg[num] &= ~33554560;
                }
                else
                {
                    // gchr_stp_cnt counts consecutive blocked steps and saturates at 80.
                    if (app.gchr_stp_cnt[num] < 80)
                    {
                        app.gchr_stp_cnt[num]++;
                    }
                    if (num == app.plyIdx)
                    {
                        app.movKey = 0;
                        // While worpWalk is active, a blocked step forces it and worpWalkOld to 1
                        // and sets walk-end bit 4.
                        if (app.worpWalk != 0)
                        {
                            app.worpWalkOld = (sbyte)(app.worpWalk = 1);
                            app.player_walk_end_flg |= 4;
                        }
                        else if ((app.scr_hensu[1394] & (KEY_DIR_4)) == (0))
                        {
                            // ply_jmp_cnt climbs on blocked calls here. Once it is above 1 it is
                            // reset to 0 and a jump in the current facing is tried.
                            if (app.ply_jmp_cnt > 1)		/* ジャンプ開始チェック */
                            {
                                int ds = (int)(app.gchr_muki[num] & 3);
                                app.ply_jmp_cnt = 0;
                                if (ply_jump_chk(app, i, p, (sbyte)(ds)) > 0)
                                {
                                    app.gchr_muki[num] = (sbyte)(ds);
                                    app.scr_hensu[1394] |= (KEY_DIR_4);
                                    // A jump that succeeds sets KEY_DIR_4 in scr_hensu[1394] and
                                    // USER_KEY_BUTTON_MAX in the flags. It records the jump
                                    // direction and then re-initialises player status and action
                                    // 10.
                                    app.gchr_flg[num] |= USER_KEY_BUTTON_MAX;
                                    if ((app.scr_hensu[1394] & 4) != (0))
                                    {
                                        // With bit 4 of scr_hensu[1394] set, the acting character
                                        // copies the jumper's facing into both its facing and its
                                        // move direction.
                                        app.gchr_move_muki[app.ply_act_num] =
                                            (sbyte)(app.gchr_muki[app.ply_act_num] = app.gchr_muki[num]);
                                    }
                                    app.ply_sub_jmp_vec = app.gchr_muki[num];
                                    ply_status_init(app);
                                    ply_act_init(app, app.plyIdx, 10);
                                }
                            }
                            else
                            {
                                app.ply_jmp_cnt++;
                            }
                        }
                    }
                    else if ((app.gchr_flg[num] & 16777216) != 0)
                    {
                        // A blocked non-player with bit 16777216 gets gchr_out_cnt KEY_DIR_4
                        // unless it is move type 9 or has bit 67108864. It then has mask 84410432
                        // cleared, its damage total reset and its move type reset.
                        if (app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & 67108864) == 0)
                        {
                            app.gchr_out_cnt[num] = KEY_DIR_4;
                        }
                        app.gchr_flg[num] &= ~84410432;
                        app.gchr_dam_acm[num] = 0;
                        app.mst_mov_typ[num] = 0;
                    }
                }
            }
            else if (app.gchr_hp[num] > 0)
            {
                if (app.gchr_stp_cnt[num] < 80)
                {
                    app.gchr_stp_cnt[num]++;
                }
                if (num == app.plyIdx)
                {
                    app.movKey = 0;
                    if ((d & 8192) != (0) && app.worpWalk > 0)
                    {
                        // A stop flagged 8192 during a warp walk sets worpWalk and worpWalkOld to
                        // 0.
                        app.worpWalkOld = (sbyte)(app.worpWalk = 0);
                    }
                    // The looked-at direction is the slide direction when the slide result was 2,
                    // and the move direction otherwise.
                    h = g == 2 ? app.nuru_vec : app.gchr_move_muki[num];
                    f = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], (sbyte)(h), 1);
                    // f is the character in front of the player; nothing happens while the player
                    // has any bit of mask 192.
                    if (f != -1 && (app.gchr_flg[app.plyIdx] & 192) == 0)             //ネコルCHK
                    {
                        if (app.gchr_char_type[f] == 1 && app.gchr_hp[f] > 0)
                        {
                            if (num == 0)
                            {
                                if ((app.scr_hensu[1394] & (KEY_DIR_0)) == (0) && char_atr_chk(app, num, h, f))
                                {
                                }
                                else if (app.gchr_stp_cnt[f] != 0 && app.gchr_out_cnt[f] == 0 &&
                                app.gchr_move_type[f] != 9)
                                {
                                    // A stopped, living type-1 character faced by player 0 turns
                                    // one quarter left or right of the player's facing, chosen by
                                    // the low bit of srnd, and has its stop count reset.
                                    app.gchr_muki[f] = (sbyte)(app.gchr_muki[app.plyIdx] + ((srnd(app) & 1) != 0 ? 1 : -1) & 3);
                                    app.gchr_flg[f] |= SYS_KEY_BUTTON_MOVE_END;
                                    app.gchr_stp_cnt[f] = 0;
                                }
                            }
                        }
                        else if (num == 0 && app.ply_efe_num < 0 && (app.scr_hensu[1394] & (KEY_DIR_0)) == (0) && 
                        app.gchr_move_muki[num] < 4 && app.gchr_char_type[f] == 4 && app.gchr_muki[f] != 0)
                        {
                            // Pushing works on a type-4 character with nonzero facing, for player
                            // 0 with no effect running and a straight direction. It continues only
                            // if no push is active or the same character is already being pushed.
                            if (app.pshChr == -1 || app.pshChr == f)
                            {
                                if (speed > KEY_DIR_3)
                                {
                                    // Pushing is capped at a speed of KEY_DIR_3.
                                    speed = KEY_DIR_3;
                                }
                                i = muki_pos_get(app, 0, app.gchr_x[f], code, speed);
                                p = muki_pos_get(app, 1, app.gchr_y[f], code, speed);
                                // i,p now hold the pushed character's next step, and that position
                                // is hit-tested for it.
                                d = mov_hit_chk(app, f, i, p, code, 0);
                                // A blocked step or a failed psh_chk ends any push in progress.
                                if (d >= app.atrWlk[1] || (d & 8192) != (0) || !psh_chk(app, f))
                                {
                                    if (app.pshChr >= 0)
                                    {
                                        app.pshChr = app.pshCnt = -1;
                                    }
                                }
                                else
                                {
                                    // dx,dy are the pushed character's target one 60-unit cell
                                    // ahead; cy,@do are the player's target; v,w are the player's
                                    // next step.
                                    short dx = muki_pos_get(app, 0, app.gchr_x[f], code, 60);
                                    short dy = muki_pos_get(app, 1, app.gchr_y[f], code, 60);
                                    short cy = muki_pos_get(app, 0, app.gchr_x[num], code, 60);
                                    short @do = muki_pos_get(app, 1, app.gchr_y[num], code, 60);
                                    v = muki_pos_get(app, 0, app.gchr_x[num], code, speed);
                                    w = muki_pos_get(app, 1, app.gchr_y[num], code, speed);
                                    // Even codes move horizontally, so the y values of player and
                                    // object are aligned to the pushed character's y; odd codes
                                    // align x instead.
                                    if ((code & 1) == 0)
                                    {
                                        short wl = (p);
                                        w = (wl);
                                        dy = (wl);
                                        @do = (wl);
                                    }
                                    else
                                    {
                                        short wr = (i);
                                        v = (wr);
                                        dx = (wr);
                                        cy = (wr);
                                    }

                                    ply_trace(app);

                                    if (app.pshChr == -1)
                                    {
                                        // The push sound plays only when a new push starts.
                                        snd_req_sub(app, KEY_DIR_18, 1);
                                    }

                                    app.player_walk_end_flg |= 2;
                                    app.gchr_old_move[num] = code;
                                    app.gchr_object_x[num] = cy;
                                    app.gchr_object_y[num] = @do;
                                    app.gchr_x[num] = v;
                                    app.gchr_y[num] = w;
                                    // Player fixed-point position is resynced to whole units times
                                    // 65536.
                                    app.ply_fmov_x[num] = v * (65536);
                                    app.ply_fmov_y[num] = w * (65536);
                                    // A think count of 1 makes gctrl_gchr_move_add return 255 for
                                    // the pushed character once, without moving it, on its next
                                    // call.
                                    app.gchr_think_cnt[num] = 1;
                                    app.gchr_spd[num] = (short)speed;

                                    // Player and pushed character each get one step applied, their
                                    // targets, direction and speed; pshChr remembers the pushed
                                    // character.
                                    app.pshChr = f;
                                    app.gchr_old_move[app.pshChr] = code;
                                    app.gchr_x[app.pshChr] = i;
                                    app.gchr_y[app.pshChr] = p;
                                    app.gchr_object_x[app.pshChr] = dx;
                                    app.gchr_object_y[app.pshChr] = dy;
                                    app.gchr_think_cnt[app.pshChr] = 1;
                                    app.gchr_spd[app.pshChr] = (short)speed;

                                    chr_height_set(app, num);
                                    chr_height_set(app, app.pshChr);
                                    if (app.pshCnt < 0)
                                    {
                                        if (speed > 0)
                                        {
                                            // pshCnt starts as the number of steps per 60-unit
                                            // cell, with a minimum of 1; e.g. speed 7 gives 60/7 =
                                            // 8.
                                            app.pshCnt =  (60 / speed);
                                        }
                                        if (app.pshCnt < 1)
                                        {
                                            app.pshCnt = 1;
                                        }
                                    }
                                }
                            }
                            else if (app.pshChr >= 0)
                            {
                                // Facing a character that is not the current push target ends the
                                // push.
                                app.pshChr = app.pshCnt = -1;
                            }
                        }
                    }
                }
                else if ((app.gchr_flg[num] & 16777216) != 0)
                {
                    // A blocked non-player with bit 16777216 gets the same reset as above, except
                    // that its damage total is kept.
                    if (app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & 67108864) == 0)
                    {
                        app.gchr_out_cnt[num] = KEY_DIR_4;
                    }
                    app.gchr_flg[num] &= ~84410432;
                    app.mst_mov_typ[num] = 0;
                }
                else if (app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= KEY_DIR_1)
                {
                    app.worp_on_flg = 1;
                    app.genCnt = gctrl_chr_idx_search(app, num, i, p, 1);
                    if (app.genCnt != -1)
                    {
                        if (app.gchr_char_type[app.genCnt] == 4)
                        {
                            // A type-4 character at the destination ends this character, with type
                            // 1, zero hp and mask 33554560 cleared.
                            app.gchr_move_type[num] = 1;
                            app.gchr_hp[num] = 0;
                            app.gchr_flg[num] &= ~33554560;
                        }

                        if (app.gchr_hp[app.genCnt] > 0)
                        {
                            // scr_hensu[11] receives the living character's index before the event
                            // check runs for num.
                            app.scr_hensu[11] = (short)app.genCnt;
                            Scr_event_go_chk(app, (short)num);
                        }
                    }

                    // Move type KEY_DIR_1 always ends after this contact, whether or not a
                    // character was found.
                    if (app.gchr_move_type[num] == KEY_DIR_1)
                    {
                        app.gchr_move_type[num] = 1;
                        app.gchr_hp[num] = 0;
                        app.gchr_flg[num] &= ~33554560;
                    }
                }
            }
        }

        if (y != 0)
            ply_trace(app);

        return (a);
    }


//---------------------------------------------------------
    int    gctrl_gchr_move_add(gameSystem.GameLib app, int num, int mode, int eve)
    {
        // a is the result: 2 when arrived, 255 while still moving, 0 when a carry-on move is
        // refused. i,p are the signed fixed-point step; r,u are the fixed-point positions reached;
        // x,y are the remaining fixed-point distance.
        int     a, b;
        short   c, d, e, f;
        int     g, h, i, p;

        int r = 0, u = 0;
        int v, w;
        int x = 0, y = 0;

        // eve -1 marks a normal walking step, as opposed to an event-driven one.
        if (eve == -1 && num == app.plyIdx)
        {
            player_old_mov =  2;
        }


        i = p = 0;
        // g, the per-call step, starts from gchr_spd.
        g = app.gchr_spd[num];

        if (eve == -1)
        {
            if (app.plyIdx == num) {
                // The active player remembers its step in old_speed.
                app.old_speed = g;
            }

            // When unlocked and idle, the sub player reuses old_speed, or 7 when old_speed is -1.
            // If the sub player is also the active player, g stays unchanged because old_speed was
            // just set from it.
            if (app.ply_sub_num == num && !Scr_lock_chk(app) && app.move_chr_cnt == 0 && (app.scr_hensu[1394] & 3) == (0))
            {
                if (app.old_speed != -1)
                    {
                    g = app.old_speed;
                }
                else
                    {
                    g = 7;
                }
            }
            if (num < 2 && app.ply_spd_chg[num] != 0)
            {
                // A nonzero ply_spd_chg has the last word for player slots.
                g = app.ply_spd_chg[num];
            }
        }

        a = 2;

        // The pushed character skips this call while its think count is nonzero, after
        // decrementing it, and reports 255.
        if (app.pshChr == num && app.gchr_think_cnt[num] != 0)
        {
            app.gchr_think_cnt[num] = (sbyte)(app.gchr_think_cnt[num] - 1);
            return (255);
        }

        // c,d are the signed distance to the target; e,f become its absolute values.
        e = c = (short)(app.gchr_object_x[num] - app.gchr_x[num]);
        f = d = (short)(app.gchr_object_y[num] - app.gchr_y[num]);

        if (e < 0){
            e *= (-1);
        }
        if (f < 0)
        {
            f *= (-1);
        }

        // The active player moves in 16.16 fixed point: a whole position v is v * 65536.
        if (num == app.plyIdx && eve == -1)
        {
            v = app.gchr_object_x[num] * (65536);
            w = app.gchr_object_y[num] * (65536);
            r = app.ply_fmov_x[num];
            u = app.ply_fmov_y[num];
            int z = x = v - app.ply_fmov_x[num];
            int ah = y = w - app.ply_fmov_y[num];

            if (app.ply_fmov_spd[num] != 0)
            {
                // h is the fixed-point step: ply_fmov_spd when set, or g * 65536, e.g. 7 becomes
                // 458752.
                h = (app.ply_fmov_spd[num]);
            }
            else
            {
                h = (g * (65536));
            }

            // A key change, or effects 3 to 5 running, keeps full speed even on diagonals.
            if (app.chg_key_flg != 0L ||
            ((app.ply_efe_num >= 3 && app.ply_efe_num <= 5) && app.ply_efe_cnt >= 0))
            {
            }
            else if (x != 0 && y != 0)
            {
                long @as;
                // A diagonal step is scaled by 49152 / _KEY_DIR_4 in 64-bit arithmetic and floored
                // at 49152, which is 0.75 of a unit in 16.16; this step also clears ply_buf_chk.
                int   aw = 49152;
                @as = (long) h;
                @as *= aw;
                @as /= _KEY_DIR_4;
                h = (int)@as;
                if (h < aw)
                {
                    h = (aw);
                }
                app.ply_buf_chk = 0;
            }
            if (x > 0)
            {
                i =  (h);
            }
            else if (x < 0)
            {
                i = (h * (-1));
            }
            if (y > 0)
            {
                p =  (h);
            }
            else if (y < 0)
            {
                p = (h * (-1));
            }
            // ply_fmov advances by the full step even past the target, while r,u below are
            // clamped. Any gap between them at arrival is the leftover used for carrying on.
            app.ply_fmov_x[num] += i;
            app.ply_fmov_y[num] += p;
            if (z < 0)
            {
                z *= (-1);
            }
            if (ah < 0)
            {
                ah *= (-1);
            }
            // The remaining distance is clamped to one step and its sign restored, so gchr_x/y
            // never overshoots the target.
            if (z > h)
            {
                z = (h);
            }
            if (ah > h)
            {
                ah = (h);
            }
            if (x < 0)
            {
                z *= (-1);
            }
            if (y < 0)
            {
                ah *= (-1);
            }
            r += z;
            u += ah;
            // Integer division truncates toward zero when converting back to whole units.
            app.gchr_x[num] = (short)(r / 65536);
            app.gchr_y[num] = (short)(u / 65536);

            // Not at the target yet: bit KEY_DIR_4 of sys_window_flg is set and the result is 255.
            if (r != v || u != w)
            {
                shared_data.sys_window_flg |= (KEY_DIR_4);
                a = 255;

                if (app.atrWlk[5] > 0)
                {
                    // Ground ahead with an attribute above atrWlk[3] and at most atrWlk[5] sets
                    // the slip key, unless spike_chk is true; this check runs only when atrWlk[5]
                    // is positive.
                    b = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.ply_fmov_muki[num], 3);
                    if (b > app.atrWlk[3] && b <= app.atrWlk[5] && !spike_chk(app))
                    {
                        srip_spc_key_set(app);
                    }
                }
            }
            else
            {
                if (mode == 2)
                {
                    // Mode 2, from a slide, drops the overshoot by resyncing the fixed-point
                    // position to whole units.
                    app.ply_fmov_x[num] = app.gchr_x[num] * (65536);
                    app.ply_fmov_y[num] = app.gchr_y[num] * (65536);
                }
                if (app.chg_key_flg != 0L)
                {
                    // Arriving during a key change sets chg_key_flgw to -1.
                    app.chg_key_flgw = -1L;
                }
            }
        }
        else
        {
            // Other characters step by up to g per axis; e.g. a target 10 units right with g 7
            // moves 7 and then 3.
            if (e > g)
            {
                e = (short)(g);
            }
            if (f > g)
            {
                f = (short)(g);
            }
            if (c < 0)
            {
                e *= (-1);
            }
            if (d < 0)
            {
                f *= (-1);
            }
            app.gchr_x[num] += e;
            app.gchr_y[num] += f;

            if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num])
            {
                if (num == app.ply_sub_num && eve == -1)
                {
                    // A sub player that has not yet arrived has old_speed cleared to -1 during a
                    // normal step.
                    app.old_speed = -1;
                }
                a = 255;
            }

            if (num < 2)
            {
                // Player slots keep the fixed-point position in step with the whole-unit position.
                app.ply_fmov_x[num] = app.gchr_x[num] * (65536);
                app.ply_fmov_y[num] = app.gchr_y[num] * (65536);
            }
        }

        if (eve != -1)
        {
            // Event-driven moves stop here and skip all arrival handling.
            return (a);
        }

        if (a == 2)
        {
            if (num == app.ply_sub_num && app.move_masu_flg == 2)
            {
                // In grid-step mode, arrival of the sub player runs player_main_sub.
                player_main_sub(app, app.ply_sub_num);
            }

            if (num == app.plyIdx)
            {
                app.player_walk_end_flg |= 4;
                // Leftover fixed-point motion past the target means the player arrived mid-step.
                // It may carry on into the next cell without pausing.
                if (r != app.ply_fmov_x[num] || u != app.ply_fmov_y[num])
                {
                    int bg;
                    if (app.sys_save[KEY_DIR_16] != 0 || (app.joy & DEF_KEY_MOVE) != (0))
                    {
                        // The held direction comes from the joystick when the save option at
                        // KEY_DIR_16 is set or a move key is down; a queued next position is then
                        // cleared. Otherwise the direction comes from the queued next-position
                        // key.
                        bg = (key_vect_get(app.joy));

                        if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
                        {
                            ply_next_pos_init(app);
                        }
                    }
                    else
                    {
                        bg = key_vect_get(ply_next_pos_key_get(app));
                    }

                    // Carrying on is tried only while the held direction still equals the last
                    // move direction.
                    if (bg == app.ply_fmov_muki[num])
                    {
                        int  by, cb, ch;
                        bool cw;
                        int cx, cy;
                        // by is the x position one step further on, used for probing; @do is the
                        // current x. Both are rounded toward the direction of travel, with a +14
                        // bias for positive motion and flooring for negative motion.
                        int @do = cx = (app.ply_fmov_x[num]);
                        if (i != 0)
                        {
                            cx += (i);
                            by = cx / 65536;
                        }
                        else
                        {
                            by = cx / 65536;
                        }
                        @do /= 65536;
                        if (x > 0)
                        {
                            by = (by + 14) / KEY_DIR_3 * KEY_DIR_3;
                            @do = (@do + 14) / KEY_DIR_3 * KEY_DIR_3;
                        }
                        else if (x < 0)
                        {
                            by = by / KEY_DIR_3 * KEY_DIR_3;
                            @do = @do / KEY_DIR_3 * KEY_DIR_3;
                        }

                        // The same rounding is applied on y: cb for the probe and dx for the
                        // current position.
                        int dx = cy = app.ply_fmov_y[num];
                        if (p != 0)
                        {
                            cy += (p);
                            cb = cy / 65536;
                        }
                        else
                        {
                            cb = cy / 65536;
                        }
                        dx /= 65536;
                        if (y > 0)
                        {
                            cb = (cb + 14) / KEY_DIR_3 * KEY_DIR_3;
                            dx = (dx + 14) / KEY_DIR_3 * KEY_DIR_3;
                        }
                        else if (y < 0)
                        {
                            cb = cb / KEY_DIR_3 * KEY_DIR_3;
                            dx = dx / KEY_DIR_3 * KEY_DIR_3;
                        }
                        cw = false;
                        // A character ahead blocks carrying on if it has move type KEY_DIR_4 or if
                        // Scr_event_go_chk_sub returns true for it.
                        ch = (talk_chk(app, num, (short)(by), (short)(cb), (sbyte)(bg), 0));
                        if (ch != -1)
                        {
                            if (app.gchr_move_type[ch] == KEY_DIR_4)
                            {
                                cw = true;
                            }
                            else
                            {
                                cw = (Scr_event_go_chk_sub(app, (short)ch, 1));
                            }
                        }
                        if (!cw)
                        {
                            // A fall from map_fal_chk, or an attribute from the mode-99 lookup
                            // that is at most a positive atrWlk[3], also blocks carrying on.
                            if (map_fal_chk(app, num) != 0)
                            {
                                cw = true;
                            }
                            else
                            {
                                ch = (talk_chk(app, num, (short)by, (short)cb, (sbyte)bg, 99));
                                if (ch >= 0 && app.atrWlk[3] > 0 && ch <= app.atrWlk[3])
                                {
                                    cw = true;
                                }
                            }
                        }
                        if (!cw)
                        {
                            // The probe cell must be below atrWlk[1] and free of bit 8192.
                            b = mov_hit_chk(app, num, (short)by, (short)cb, app.ply_fmov_muki[num], 0);
                            if (b < app.atrWlk[1] && (b & 8192) == (0))
                            {
                                // Carrying on additionally needs a script lock, or no skill
                                // button, no select-out and, for player 1, no trigger bits of mask
                                // 50331648.
                                if (Scr_lock_chk(app) || (app.ply_nor_skill_button == 0 && old_select_out_flg == 0 && (app.plyIdx != 1 || (app.joyTrg & 50331648L) == (0L))))
                                {
                                    // Position is taken from the fixed-point value and the target
                                    // is moved to the rounded current position, so walking
                                    // continues without the 2 result. Walk-end bit 4 is cleared
                                    // again.
                                    app.gchr_x[num] = (short)(app.ply_fmov_x[num] / 65536);
                                    app.gchr_y[num] = (short)(app.ply_fmov_y[num] / 65536);
                                    app.gchr_object_x[num] = (short)@do;
                                    app.gchr_object_y[num] = (short)dx;
                                    app.player_walk_end_flg &= ~4;
                                    shared_data.sys_window_flg |= (KEY_DIR_4);
                                    a = 255;
                                    if (app.atrWlk[5] > 0)
                                    {
                                        b = talk_chk(app, num, (short)by, (short)cb, app.ply_fmov_muki[num], 3);
                                        if (b > app.atrWlk[3] && b <= app.atrWlk[5] && !spike_chk(app))
                                        {
                                            srip_spc_key_set(app);
                                        }
                                    }
                                    boots_ctrl(app);
                                }
                            }
                        }
                        else
                        {
                            // A blocker ahead makes the result 0 instead of 2.
                            a = 0;
                        }
                    }
                }
                if (a != 255)
                {
                    // Whenever the player stopped, the fixed-point position is snapped back to
                    // whole units.
                    app.ply_fmov_x[num] = app.gchr_x[num] * (65536);
                    app.ply_fmov_y[num] = app.gchr_y[num] * (65536);
                    // Mode 1 runs the slip check and boots_ctrl on arrival.
                    if (mode == 1)
                    {
                        if (app.atrWlk[5] > 0)
                        {
                            b = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.ply_fmov_muki[num], 3);
                            if (b > app.atrWlk[3] && b <= app.atrWlk[5] && !spike_chk(app))
                            {
                                srip_spc_key_set(app);
                            }
                        }
                        boots_ctrl(app);
                    }
                }
            }
            else if (app.gchr_char_type[num] == 4 && (app.gchr_flg[num] & 33554432) != (0))
            {
                b = hit_chk(app, app.gchr_x[num], app.gchr_y[num], 0, 0);
                if (b >= app.atrWlk[5])
                {
                    app.gchr_move_type[num] = 1;
                    app.gchr_hp[num] = 0;
                    app.gchr_flg[num] &= ~33554560;
                }
            }
        }

        // While the player is moving and both bits 128 and 2 of scr_hensu[1394] are set, its speed
        // and direction are copied to chr_ind_spd and chr_ind_muki.
        if (a == 255 && num == app.plyIdx && (app.scr_hensu[1394] & ((4 << 5) | 2)) == ((4 << 5) | 2))
        {
            app.chr_ind_spd = g;
            app.chr_ind_muki = app.ply_fmov_muki[num];
        }

        if (app.gchr_move_type[num] == 0 && num == app.plyIdx)
        {
            // The active player in move type 0 updates its position buffer after every normal
            // step.
            ply_buf_update(app);
            app.ply_buf_chk = 0;
        }

        return (a);
    }
}
