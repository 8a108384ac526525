public partial class gameSystem
{
    /// <summary>
    /// Runs one frame of thinking for character num. Every early exit returns 1. Otherwise it
    /// returns d, which comes from ply_act_go, from gctrl_gchr_move_add, or is set to 0 or 1 by the
    /// player's key-change and stop branches. The move script index p from move_chr_chk decides
    /// whether the idle part at the end steps a script or runs the type-specific think.
    /// </summary>
    private int gctrl_gchr_think(gameSystem.GameLib app, int num, int flg)
    {
        // u nonzero means the character is treated as idle, so the flag reset, script stepping and
        // type think after the main branch run. It is cleared only in the branch that is still
        // moving toward the object position.
        int u = 1;
        // Only r == 1 is tested below, where it forces the skip exit; any other value lets the
        // frame continue.
        int r = 0;
        // Characters from index 2 up with char type 1, move type other than 9, and not the current
        // action partner are marked for skipping when scroll_area_chk returns 0 at their position.
        if ((num >= 2) && (app.gchr_move_type[num] != 9) && (app.gchr_char_type[num] == 1) && (app.ply_act_num != num))
        {
            if (scroll_area_chk(app, app.gchr_x[num], app.gchr_y[num]) == 0)
            {
                r = 1;
            }
        }
        // Off-screen characters are thinned out: they run only when game_think_cnt has the same
        // parity as num. For example, num 3 runs on odd counts only. This applies when move type
        // is not 9, flag bit 65536 is clear, atr type is not 1, and chk_scr_area is false.
        if ((app.gchr_move_type[num] != 9) && ((app.gchr_flg[num] & 65536) == 0) && (app.gchr_atr_type[num] != 1) && (!chk_scr_area(app, num, (int)app.gchr_x[num], (int)app.gchr_y[num], KEY_ALL_WORK_IDX, 0)))
        {
            if ((app.game_think_cnt & 1) == (num & 1))
            {
                r = 1;
            }
            else
            {
                // This -1 also replaces an r of 1 set by the scroll-area test, so on an off-parity
                // frame that character is not skipped by r.
                r = -1;
            }
        }
        // p is the move script driving this character, or -1 if it has none. It is used by the
        // skip test, the arrival check and the script stepping below.
        int p = move_chr_chk(app, num);
        // The character is skipped when it is marked, no longer alive, or is an off-screen
        // character with flag bit 8192 clear, no script and move type other than 5.
        if ((r == 1) || (!gchr_chk_life(app, num)) || (((app.gchr_flg[num] & 8192) == 0) && (p == -1) && (app.gchr_move_type[num] != 5) && (!chk_scr_area(app, num, (int)app.gchr_x[num], (int)app.gchr_y[num], KEY_ALL_WORK_IDX, 0))))
        {
            // A skipped character with a positive out count has that count dropped to 0. It also
            // gets KEY_DIR_4 set in its flags and its think counter loaded with KEY_ALL_WORK_IDX.
            if ((app.gchr_out_cnt[num] > 0))
            {
                app.gchr_flg[num] |= KEY_DIR_4;
                app.gchr_think_cnt[num] = KEY_ALL_WORK_IDX;
                app.gchr_out_cnt[num] = 0;
            }
            return 1;
        }
        // The position is saved before any movement this frame. Move type 5 keeps whatever was
        // saved earlier.
        if ((app.gchr_move_type[num] != 5))
        {
            app.gchr_bef_x[num] = app.gchr_x[num];
            app.gchr_bef_y[num] = app.gchr_y[num];
        }
        int d = 0;
        int f = 1;
        // f is passed as the last argument to gctrl_gchr_move. It is 2 for characters wider than
        // 60 whose image number is below KEY_SENSOR_INIT, and 1 for all others.
        if (((app.gchr_image_num[num] < KEY_SENSOR_INIT) && (app.gchr_atr_size_x[num] > 60)))
        {
            f = 2;
        }
        // While a player action is active, most characters return here unprocessed; only the
        // action's participants reach ply_act_go.
        if ((app.ply_act_flg > 0))
        {
            // Action 10 freezes every character from index 2 up except the action partner.
            if ((((app.ply_act_flg == 10) && (num >= 2)) && (app.ply_act_num != num)))
            {
                return 1;
            }
            // When scr_hensu[1394] has KEY_DIR_SHARP bits set (and this is not action 11 for
            // indices 0 or 1), only the action partner and the player continue.
            if ((((app.ply_act_flg != 11) || (num >= 2)) && ((app.scr_hensu[1394] & KEY_DIR_SHARP) != 0)))
            {
                if (((num != app.ply_act_num) && (num != app.plyIdx)))
                {
                    return 1;
                }
            }
            else
            {
                // In every other case only the action partner continues, except that action 11
                // with move_masu_flg 2 passes everyone. Indices 2 and up are then dropped, so for
                // that action characters 0 and 1 reach ply_act_go.
                if ((((app.ply_act_flg != 11) || (app.move_masu_flg != 2)) && (num != app.ply_act_num)))
                {
                    return 1;
                }
                if (((app.ply_act_flg == 11) && (num >= 2)))
                {
                    return 1;
                }
            }
            // The action routine's result becomes this method's return value.
            d = ply_act_go(app, num);
        }
        else
        {
            // While player effect 3 to 5 is running (counter not negative), only the player
            // continues. The player does nothing in this branch and goes straight to the idle
            // part.
            if ((((app.ply_efe_num >= 3) && (app.ply_efe_num <= 5)) && (app.ply_efe_cnt >= 0)))
            {
                if ((num != app.plyIdx))
                {
                    return 1;
                }
            }
            else if ((app.gchr_move_type[num] == 5))
            {
                // Move type 5 does nothing while plyDth is nonzero.
                if ((app.plyDth == 0))
                {
                    // A positive speed moves the character in gchr_move_muki each time the think
                    // counter is 0; otherwise the counter counts down, clamped at 0. Zero or
                    // negative speed calls mov_flor_flg_chk instead.
                    int g = (int)app.gchr_spd[num];
                    if ((g > 0))
                    {
                        if ((app.gchr_think_cnt[num] == 0))
                        {
                            gctrl_gchr_move(app, num, app.gchr_move_muki[num], (short)g, 3, app.gchr_spd[num], f);
                        }
                        else
                        {
                            app.gchr_think_cnt[num]--;
                            if ((app.gchr_think_cnt[num] < 0))
                            {
                                app.gchr_think_cnt[num] = 0;
                            }
                        }
                    }
                    else
                    {
                        mov_flor_flg_chk(app, num);
                    }
                }
            }
            else if (((num == app.plyIdx) && ((app.ply_fmov_x[num] != (app.gchr_object_x[num] * 65536)) || (app.ply_fmov_y[num] != (app.gchr_object_y[num] * 65536)))) || ((num != app.plyIdx) && ((app.gchr_x[num] != app.gchr_object_x[num]) || (app.gchr_y[num] != app.gchr_object_y[num]))) || (app.gchr_old_z[num] != 0) || (app.gchr_add_pru_cnt[num] != 0) || (app.gchr_rot_add[num] != 0))
            {
                // This branch is for a character that has not arrived. For the player, the scaled
                // ply_fmov values are compared with the object position times 65536; for others,
                // the plain position is compared. A pending bounce, pulse or rotation also counts
                // as not arrived.
                u = 0;
                // For the player, with sys_save[KEY_DIR_16] at 0, next-position key bits are
                // dropped for any axis already within one speed step of ply_next_pos. For example,
                // an x distance of 3 at speed 4 clears bits 64 and 128 (mask -193). A close y
                // distance clears bits 1 and 8 (mask -10).
                if ((((num == app.plyIdx) && (app.sys_save[KEY_DIR_16] == 0)) && (app.ply_next_pos_key != 0)))
                {
                    int w = (app.ply_next_pos_x - app.gchr_x[num]);
                    int x = (app.ply_next_pos_y - app.gchr_y[num]);
                    if ((w < 0))
                    {
                        w *= -1;
                    }
                    if ((x < 0))
                    {
                        x *= -1;
                    }
                    if ((w < app.gchr_spd[num]))
                    {
                        app.ply_next_pos_key &= (-193);
                    }
                    if ((x < app.gchr_spd[num]))
                    {
                        app.ply_next_pos_key &= (-10);
                    }
                }
                // Advances toward the object position; the result becomes the return value unless
                // the key-change handling below overrides it.
                d = gctrl_gchr_move_add(app, num, 1, p);
                app.gchr_stp_cnt[num] = 0;
                if ((num == app.plyIdx))
                {
                    // ply_trace is not called while scr_msg_wait is 3.
                    if ((app.scr_msg_wait != 3))
                    {
                        ply_trace(app);
                    }
                    // A chg_key_flgw of -1 ends with it set to 6, and d is forced to 0 on every
                    // path except a ply_main_chg guard failure.
                    if ((app.chg_key_flgw == -1))
                    {
                        // This path requires a chg_key_flg bit in the mask and both scr_hensu[269]
                        // and [270] at 0 or 1. Then the key flag is cleared and last_sepa_cnt set
                        // to 6. ply_main_chg runs only when none of bits 4, 8 or 64 of
                        // scr_hensu[1394] are set and scr_flg[1652] is 0.
                        if (((app.chg_key_flg & 137363456) != 0) && (app.scr_hensu[269] >= 0) && (app.scr_hensu[269] < 2) && (app.scr_hensu[270] >= 0) && (app.scr_hensu[270] < 2))
                        {
                            app.chg_key_flgw = 6;
                            app.chg_key_flg = 0;
                            app.last_sepa_cnt = 6;
                            if ((((app.scr_hensu[1394] & 76) == 0) && (app.scr_flg[1652] == 0)))
                            {
                                ply_main_chg(app);
                                if ((app.continue_flg != 2))
                                {
                                    // sp_chr_save is skipped when continue_flg is 2; in that case
                                    // last_sepa_cnt becomes KEY_DIR_8 instead.
                                    sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
                                }
                                else
                                {
                                    app.last_sepa_cnt = KEY_DIR_8;
                                }
                                // All joystick state is cleared so this frame's input is not read
                                // again after the change.
                                app.joyAddTrg = 0;
                                app.joyAdd = 0;
                                app.joy = 0;
                                app.joyTrg = 0;
                                snd_req_sub(app, 14, 1);
                                d = 0;
                            }
                        }
                        else
                        {
                            // When the condition fails, only joy and joyTrg are cleared, and
                            // joyAdd is kept.
                            app.chg_key_flgw = 6;
                            app.joyTrg = 0;
                            app.joy = 0;
                            d = 0;
                        }
                    }
                }
                app.gchr_stp_cnt[num] = 0;
                // A pulse alternates gchr_add_pru between 3 and 0, and the count drops each time
                // it was 0. Starting from count 2 with pru 3 (as set at the script step), the
                // sequence is: pru 0; count 1 with pru 3; pru 0; count 0 with pru 0. That is four
                // frames in total.
                if ((app.gchr_add_pru_cnt[num] != 0))
                {
                    if ((app.gchr_add_pru[num] == 0))
                    {
                        app.gchr_add_pru_cnt[num]--;
                        if ((app.gchr_add_pru_cnt[num] == 0))
                        {
                            app.gchr_add_pru[num] = 0;
                        }
                        else
                        {
                            app.gchr_add_pru[num] = 3;
                        }
                    }
                    else
                    {
                        app.gchr_add_pru[num] = 0;
                    }
                }
                // The rotation value's last digit is the number of frames to wait between quarter
                // turns. Values below KEY_DIR_8 turn with -1, others with +1. Facing wraps in
                // 0..3, and rotation stops when it returns to gchr_rot_muki. That was the facing
                // at the start, so the rotation is one full turn of four steps.
                if ((app.gchr_rot_add[num] != 0))
                {
                    int y = (app.gchr_rot_add[num] % 10);
                    int h = 1;
                    if ((app.gchr_rot_add[num] < KEY_DIR_8))
                    {
                        h = -1;
                    }
                    // Only the low byte of the counter is compared. With a wait of 0 the test
                    // passes at once, so the character turns every frame.
                    if (((app.gchr_rot_cnt[num] & 255) >= y))
                    {
                        app.gchr_muki[num] += (sbyte)h;
                        app.gchr_muki[num] &= 3;
                        if ((app.gchr_muki[num] == app.gchr_rot_muki[num]))
                        {
                            app.gchr_rot_add[num] = 0;
                        }
                        app.gchr_rot_cnt[num] = 0;
                    }
                    else
                    {
                        app.gchr_rot_cnt[num]++;
                    }
                }
                // A bounce uses gchr_object_z as vertical speed. The speed loses SYS_KEY_BUTTON_ON
                // each frame and is added to gchr_z. On landing, z is clamped to 0, one bounce is
                // used up, and the speed is reset to gchr_make_z for the next bounce.
                if ((app.gchr_old_z[num] != 0))
                {
                    // During a bounce, a nonzero gchr_bef_z turns the character every frame: a
                    // value of 1 steps facing down, any other value steps it up.
                    if ((app.gchr_bef_z[num] != 0))
                    {
                        int h = 1;
                        if ((app.gchr_bef_z[num] == 1))
                        {
                            h = -1;
                        }
                        app.gchr_muki[num] += (sbyte)h;
                        app.gchr_muki[num] &= 3;
                    }
                    app.gchr_object_z[num] -= SYS_KEY_BUTTON_ON;
                    app.gchr_z[num] += app.gchr_object_z[num];
                    if ((app.gchr_z[num] <= 0))
                    {
                        app.gchr_z[num] = 0;
                        app.gchr_old_z[num] -= 1;
                        if ((app.gchr_old_z[num] > 0))
                        {
                            app.gchr_object_z[num] = app.gchr_make_z[num];
                        }
                    }
                }
                else if ((p != -1) && (app.gchr_x[num] == app.gchr_object_x[num]) && (app.gchr_y[num] == app.gchr_object_y[num]) && (app.gchr_old_z[num] != 0) && (app.gchr_add_pru_cnt[num] == 0) && (app.gchr_rot_add[num] == 0))
                {
                    u = 1;
                }
            }
            else if (((app.ply_act_num == num) && (ply_status_chk(app, 0))))
            {
                // The action partner is pinned to the player. Partner index 1 also copies the
                // player's facing.
                if ((app.ply_act_num == 1))
                {
                    app.gchr_move_muki[num] = app.gchr_muki[num] = app.gchr_muki[app.plyIdx];
                }
                // The partner's y is placed so that it sits 8 below the player's y less its own
                // height minus 1. For example, player y 300 with partner height 60 gives 300 - 59
                // + 8 = 249.
                int b = (((int)app.gchr_y[app.plyIdx]) - (((int)app.gchr_atr_size_y[app.ply_act_num]) - 1)) + 8;
                // The object position is set along with the position, so the partner counts as
                // arrived next frame.
                app.gchr_object_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] = app.gchr_x[app.plyIdx];
                app.gchr_object_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] = (short)b;
                if ((app.ply_act_num < 2))
                {
                    app.ply_fmov_x[app.ply_act_num] = ((int)app.gchr_x[app.ply_act_num]) * 65536;
                    app.ply_fmov_y[app.ply_act_num] = ((int)app.gchr_y[app.ply_act_num]) * 65536;
                }
            }
        }
        // Idle handling runs only when flag bit 2 is clear. It starts by clearing bit 512.
        if (((u != 0) && ((app.gchr_flg[num] & 2) == 0)))
        {
            app.gchr_flg[num] &= (-513);
            // When move-end bits are set, bits 64 and 128 are set and the character is moved
            // KEY_DIR_3 opposite its facing. For example, facing 1 moves in direction 3.
            if ((((int)(app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END)) != 0))
            {
                int c = -1;
                app.gchr_flg[num] |= 192;
                sbyte a = ((sbyte)(((app.gchr_muki[num] + 2) & 3)));
                int e = KEY_DIR_3;
                gctrl_gchr_move(app, num, a, (short)e, 1, e, f);
                if ((num == app.plyIdx))
                {
                    // For the player, the facing direction is checked for a talk target. A result
                    // up to atrWlk[3] starts action 11; a result up to atrWlk[5] instead starts
                    // ply_srp with count 8.
                    c = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.gchr_muki[num], 3);
                    if ((((app.atrWlk[3] > 0) && (c >= 0)) && (c <= app.atrWlk[3])))
                    {
                        ply_act_init(app, num, 11);
                    }
                    else if ((((app.atrWlk[5] > 0) && (c >= 0)) && (c <= app.atrWlk[5])))
                    {
                        app.ply_srp_flg = 1;
                        app.ply_srp_cnt = 8;
                    }
                    d = 1;
                }
                // With no talk target and bit 1048576 set, clearing waits until gchr_stp_cnt is
                // positive. Otherwise bits 1048576, 1024, 128 and 64 are cleared at once (mask
                // -1049793). Non-players always have c of -1 here.
                if (((c < 0) && ((((int)(app.gchr_flg[num] & 1048576)) != 0))))
                {
                    if ((app.gchr_stp_cnt[num] > 0))
                    {
                        app.gchr_flg[num] &= (-1049793);
                    }
                }
                else
                {
                    app.gchr_flg[num] &= (-1049793);
                    if ((app.ply_srp_flg == 0))
                    {
                        // The move direction follows facing unless ply_srp_flg is set.
                        // gchr_dam_cnt is capped at 6.
                        app.gchr_move_muki[num] = app.gchr_muki[num];
                    }
                    if ((app.gchr_dam_cnt[num] > 6))
                    {
                        app.gchr_dam_cnt[num] = 6;
                    }
                }
            }
            else if ((app.gchr_out_cnt[num] != 0))
            {
                // Each time gchr_out_cnt is a multiple of 4, facing and move direction turn one
                // quarter step up.
                if ((((int)(app.gchr_out_cnt[num] & 3)) == 0))
                {
                    app.gchr_move_muki[num] = app.gchr_muki[num] = (sbyte)(((app.gchr_muki[num] + 1) & 3));
                }
            }
            // The script state lives in arrays indexed by p. move_pos_idx is the next step,
            // move_pos_cnt is the step count, and move_wait_time is the frames left before the
            // next step.
            if ((p != -1))
            {
                if ((app.move_wait_time[p] > 0))
                {
                    app.move_wait_time[p] -= 1;
                    // While waiting, character 0 with scr_flg[59] set and the _KEY_DIR_SELECT
                    // input held sets shared_data.frate_high to 200.
                    if ((((app.joy & _KEY_DIR_SELECT) != 0) && (app.scr_flg[59] != 0) && (num == 0)))
                    {
                        shared_data.frate_high = 200;
                    }
                }
                else if ((app.move_pos_idx[p] < app.move_pos_cnt[p]))
                {
                    // The next step is applied in one frame. jumped marks a step that placed the
                    // character directly instead of walking.
                    int z = 0;
                    int jumped = 0;
                    // The step's position becomes the object position, and the character walks
                    // there through the not-arrived branch on later frames.
                    app.gchr_object_x[num] = app.move_pos_x[p][app.move_pos_idx[p]];
                    app.gchr_object_y[num] = app.move_pos_y[p][app.move_pos_idx[p]];
                    // Jump type 2 places any character on the target at once. Indices below 2 also
                    // reset their scaled coordinates to match.
                    if ((app.move_jmp[p][app.move_pos_idx[p]] == 2))
                    {
                        app.gchr_x[num] = app.move_pos_x[p][app.move_pos_idx[p]];
                        app.gchr_y[num] = app.move_pos_y[p][app.move_pos_idx[p]];
                        if ((num < 2))
                        {
                            app.ply_fmov_x[num] = ((int)app.gchr_x[num]) * 65536;
                            app.ply_fmov_y[num] = ((int)app.gchr_y[num]) * 65536;
                        }
                    }
                    else if ((app.move_jmp[p][app.move_pos_idx[p]] != 0))
                    {
                        // For the player, other jump types do not move it directly. Instead they
                        // record the target, facing and current map in the worp fields and set
                        // local_map_jmp to 2 and scr_hensu[6] to 6. q_save_flg is set only when
                        // scr_hensu[261] is 0.
                        if ((app.plyIdx == num))
                        {
                            app.player_walk_end_flg_bk = app.player_walk_end_flg;
                            app.worpPosX = app.move_pos_x[p][app.move_pos_idx[p]];
                            app.worpPosY = app.move_pos_y[p][app.move_pos_idx[p]];
                            app.worpMuki = app.gchr_muki[num];
                            app.worpMap = app.mapNum;
                            app.local_map_jmp = 2;
                            app.scr_hensu[6] = 6;
                            if ((app.scr_hensu[261] == 0))
                            {
                                app.q_save_flg = true;
                            }
                        }
                        else
                        {
                            // Other characters are placed at once. gctrl_char_view_change runs
                            // when v2_chr_view_chk returns an index other than -1.
                            app.gchr_x[num] = app.move_pos_x[p][app.move_pos_idx[p]];
                            app.gchr_y[num] = app.move_pos_y[p][app.move_pos_idx[p]];
                            if ((num < 2))
                            {
                                app.ply_fmov_x[num] = ((int)app.gchr_x[num]) * 65536;
                                app.ply_fmov_y[num] = ((int)app.gchr_y[num]) * 65536;
                            }
                            int c = v2_chr_view_chk(app, num);
                            if ((c != -1))
                            {
                                gctrl_char_view_change(app, num);
                            }
                        }
                        if ((num == app.plyIdx))
                        {
                            // ply_buf_chg is called only when the player's position differs from
                            // the entry in ply_pos_buf[11].
                            if ((((app.gchr_x[app.plyIdx] != app.ply_pos_buf[11][0]) || (app.gchr_y[app.plyIdx] != app.ply_pos_buf[11][1]))))
                            {
                                ply_buf_chg(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0);
                            }
                        }
                        jumped = 1;
                    }
                    app.gchr_spd[num] = app.move_spd[p][app.move_pos_idx[p]];
                    // Step facing is applied unless flag bit 128 is set while gchr_flg2 bit 8 is
                    // clear.
                    if ((((app.gchr_flg[num] & 128) == 0) || (((int)(app.gchr_flg2[num] & 8)) != 0)))
                    {
                        // A facing of 127 means face toward the target. The angle from sub_deg_get
                        // is offset by KEY_DIR_SC_DN, divided by 90 and masked to 0..3. Nothing
                        // changes when the character already stands on the target.
                        if ((app.move_muki[p][app.move_pos_idx[p]] == 127))
                        {
                            if ((((app.gchr_x[num] != app.move_pos_x[p][app.move_pos_idx[p]]) || (app.gchr_y[num] != app.move_pos_y[p][app.move_pos_idx[p]]))))
                            {
                                short ap = sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_object_x[num], app.gchr_object_y[num]);
                                app.gchr_move_muki[num] = app.gchr_muki[num] = (sbyte)(((((int)ap) + KEY_DIR_SC_DN) / 90) & 3);
                                if ((num == app.plyIdx))
                                {
                                    app.worpMuki = app.gchr_move_muki[num];
                                }
                                app.gchr_talk_flg[num] = -1;
                                if ((num < 2))
                                {
                                    app.ply_fmov_muki[num] = app.gchr_move_muki[num];
                                }
                                z = 1;
                            }
                        }
                        else
                        {
                            // An explicit facing is copied to both facing fields. For the player,
                            // any pending talk target in gchr_talk_id is also released.
                            app.gchr_move_muki[num] = app.gchr_muki[num] = app.move_muki[p][app.move_pos_idx[p]];
                            if ((num == app.plyIdx))
                            {
                                app.worpMuki = app.gchr_move_muki[num];
                                if ((app.gchr_talk_id != -1))
                                {
                                    app.gchr_talk_flg[app.gchr_talk_id] = -1;
                                    app.gchr_talk_id = -1;
                                }
                            }
                            if ((num < 2))
                            {
                                app.ply_fmov_muki[num] = app.gchr_move_muki[num];
                            }
                            z = 1;
                        }
                    }
                    // The party member in ply_sub_num records its own warp position and facing
                    // when a step places it directly.
                    if ((((jumped != 0) && (num == app.ply_sub_num))))
                    {
                        app.worpMukiSub = app.gchr_move_muki[num];
                        app.worpPosXSub = app.gchr_x[num];
                        app.worpPosYSub = app.gchr_y[num];
                    }
                    int ag = ply_npc_get(app);
                    if (((ag > 0) && (ag == num)))
                    {
                        app.ply_npc_muki = app.gchr_muki[num];
                    }
                    // The step's wait is loaded and is counted down by the waiting branch before
                    // the next step starts.
                    app.move_wait_time[p] = app.move_wait[p][app.move_pos_idx[p]];
                    if ((app.move_flg_set[p][app.move_pos_idx[p]] != 0))
                    {
                        app.gchr_flg[num] |= app.move_flg_set[p][app.move_pos_idx[p]];
                        if ((((int)(app.move_flg_set[p][app.move_pos_idx[p]] & KEY_DIR_20)) != 0))
                        {
                            z = 1;
                        }
                    }
                    if ((app.move_flg_clr[p][app.move_pos_idx[p]] != 0))
                    {
                        app.gchr_flg[num] &= ~(app.move_flg_clr[p][app.move_pos_idx[p]]);
                        z = 1;
                    }
                    // A bounce count starts a bounce with speed 576, and move_pyon_rot becomes its
                    // per-frame turn direction. Without a bounce, a nonzero rot starts a full
                    // turn. Its low byte is used, and values under 10 are scaled by ten, so their
                    // wait is 0 and they turn every frame.
                    if ((app.move_pyon_cnt[p][app.move_pos_idx[p]] != 0))
                    {
                        app.gchr_old_z[num] = app.move_pyon_cnt[p][app.move_pos_idx[p]];
                        app.gchr_object_z[num] = app.gchr_make_z[num] = 576;
                        app.gchr_bef_z[num] = app.move_pyon_rot[p][app.move_pos_idx[p]];
                        z = 1;
                    }
                    else if ((app.move_pyon_rot[p][app.move_pos_idx[p]] != 0))
                    {
                        int bg;
                        bg = (app.move_pyon_rot[p][app.move_pos_idx[p]] & 255);
                        if ((bg < 10))
                        {
                            bg *= 10;
                        }
                        app.gchr_rot_add[num] = (sbyte)bg;
                        app.gchr_rot_cnt[num] = 0;
                        app.gchr_rot_muki[num] = app.gchr_muki[num];
                        z = 1;
                    }
                    if ((app.move_pru_cnt[p][app.move_pos_idx[p]] != 0))
                    {
                        app.gchr_add_pru_cnt[num] = app.move_pru_cnt[p][app.move_pos_idx[p]];
                        app.gchr_add_pru[num] = 3;
                        z = 1;
                    }
                    // Only slot 0 is read. The first parameter picks the command and the rest are
                    // its arguments; codes not listed do nothing.
                    for (int ah = 0; (ah < 1); ah++)
                    {
                        switch (app.move_cmd_para[p][app.move_pos_idx[p]][ah][0])
                        {
                            case 69:
                                efe_set(app, app.move_cmd_para[p][app.move_pos_idx[p]][ah][1], app.move_cmd_para[p][app.move_pos_idx[p]][ah][2], app.move_cmd_para[p][app.move_pos_idx[p]][ah][3], app.move_cmd_para[p][app.move_pos_idx[p]][ah][4], app.move_cmd_para[p][app.move_pos_idx[p]][ah][5]);
                                break;
                            case 77:
                                scr_snd_req(app, app.move_cmd_para[p][app.move_pos_idx[p]][ah][1], app.move_cmd_para[p][app.move_pos_idx[p]][ah][2]);
                                break;
                            case 68:
                            case 70:
                            case 85:
                                scr_flg_set(app, app.move_cmd_para[p][app.move_pos_idx[p]][ah][1], app.move_cmd_para[p][app.move_pos_idx[p]][ah][2]);
                                break;
                            case 72:
                                scr_hensu_set(app, app.move_cmd_para[p][app.move_pos_idx[p]][ah][1], app.move_cmd_para[p][app.move_pos_idx[p]][ah][2]);
                                break;
                            case 86:
                                vib_time_set(app, app.move_cmd_para[p][app.move_pos_idx[p]][ah][1]);
                                break;
                        }
                    }
                    // The index advances after the step is applied, so move_pos_idx always points
                    // to the next unread step.
                    app.move_pos_idx[p]++;
                    // A non-looping script is released in the same frame when all its steps are
                    // used, no wait is pending, the character is on target, and no bounce, pulse
                    // or rotation is left.
                    if ((app.move_lop_flg[p] == 0) && (app.move_wait_time[p] == 0) && (app.move_pos_idx[p] >= app.move_pos_cnt[p]) && (app.gchr_object_x[num] == app.gchr_x[num]) && (app.gchr_object_y[num] == app.gchr_y[num]) && (app.gchr_old_z[num] == 0) && (app.gchr_add_pru_cnt[num] == 0) && (app.gchr_rot_add[num] == 0))
                    {
                        move_chr_kill(app, num);
                    }
                }
                else if ((app.move_lop_flg[p] != 0))
                {
                    // Once all steps are used and the wait is over, a looping script restarts from
                    // step 0; otherwise the script is released.
                    app.move_pos_idx[p] = 0;
                }
                else
                {
                    move_chr_kill(app, num);
                }
            }
            else if ((tnk_act_chk(app, num) && muki_chg_chk(app, num)))
            {
                if ((app.gchr_move_type[num] == KEY_DIR_5))
                {
                    switch_on_chr_chk(app, num);
                }
                else if ((app.gchr_move_type[num] == KEY_DIR_6))
                {
                    bomb_chr_think(app, num);
                }
                else if ((app.gchr_move_type[num] == KEY_DIR_7))
                {
                    tbox_tmp_think(app, num);
                }
            }
        }
        return d;
    }

    /// <summary>
    /// Returns false and decrements gchr_muki_chg while it is nonzero. For example, a value of 3
    /// gives false on three calls and then true.
    /// </summary>
    private bool muki_chg_chk(gameSystem.GameLib app, int num)
    {
        if ((app.gchr_muki_chg[num] != 0))
        {
            app.gchr_muki_chg[num]--;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns one less than atrWlk[1], floored at 0: atrWlk[1] of 5 gives 4, and 0 gives 0.
    /// map_hit_get uses it to replace a hit value.
    /// </summary>
    private int move_ok_hit_get(gameSystem.GameLib app)
    {
        int a = app.atrWlk[1] - 1;
        if ((a < 0))
        {
            a = 0;
        }
        return a;
    }

    /// <summary>
    /// Looks up the hit value of map cell (mx, my). Out-of-range cells return atrWlk[1] and leave
    /// map_hit_umi unchanged.
    /// </summary>
    public int map_data_get(gameSystem.GameLib app, int mx, int my)
    {
        int a;
        if ((((mx < 0) || (my < 0)) || (mx >= app.map_size_x)) || (my >= app.map_size_y))
        {
            a = app.atrWlk[1];
            return a;
        }
        // Only the low 12 bits of the cell are used.
        a = ((int)(((long)(((int)app.map_data[mx][my])))) & 4095);
        app.map_hit_umi = 0;
        // map_hit_umi is left for the caller. It is 1 when atrWlkCnt[3] is positive and the value
        // lies above atrWlk[1] and up to atrWlk[3] inclusive. map_hit_get reads it after this
        // call.
        if ((((app.atrWlkCnt[3] > 0) && (a > app.atrWlk[1])) && (a <= app.atrWlk[3])))
        {
            app.map_hit_umi = 1;
        }
        if (((a < app.atrWlk[1]) || (app.map_hit_umi != 0)))
        {
            // A value below atrWlk[1], or a map_hit_umi value, at or above atrWlk[KEY_DIR_11] is
            // replaced by the low 12 bits of map_ex_data_hit. This happens only when the low byte
            // of map_ex_data is not 255.
            if ((((a >= app.atrWlk[KEY_DIR_11]) && (((int)(((long)(((int)app.map_ex_data[mx][my])))) & 255)) != 255)))
            {
                a = ((int)(((long)(((int)app.map_ex_data_hit[mx][my])))) & 4095);
            }
        }
        return a;
    }

    /// <summary>
    /// Non-players get the plain map value. For the player, the value is remapped by fixed floors,
    /// kakoi characters or the ship mode in scr_flg[KEY_DIR_25].
    /// </summary>
    public int map_hit_get(gameSystem.GameLib app, int num, int mx, int my)
    {
        int a = map_data_get(app, mx, my);
        if ((num == app.plyIdx))
        {
            // A nonzero kotei_flo_chk gives the move_ok value, but kakoi cells checked next can
            // override it.
            if ((kotei_flo_chk(app, mx, my) != 0))
            {
                a = move_ok_hit_get(app);
            }
            if ((app.scr_flg[KEY_DIR_25] == 0))
            {
                // Inside a registered kakoi character, the cell given 1 by kakoi_wlk_chk gets the
                // move_ok value and every other inside cell gets atrWlk[1]. Cells outside keep
                // their value.
                int b = kakoi_wlk_chk(app, mx, my);
                if ((b != -1))
                {
                    if ((b != 0))
                    {
                        a = move_ok_hit_get(app);
                    }
                    else
                    {
                        a = app.atrWlk[1];
                    }
                }
            }
            else if ((app.ship_chk_cancel == 0))
            {
                // Mode 2 gives the move_ok value for every cell. In other modes, values from
                // atrWlk[KEY_DIR_9] to atrWlk[3] get move_ok. Values below atrWlk[1], or above it
                // without map_hit_umi, get atrWlk[1].
                if ((app.scr_flg[KEY_DIR_25] == 2))
                {
                    a = move_ok_hit_get(app);
                }
                else if ((((a >= app.atrWlk[KEY_DIR_9]) && (a <= app.atrWlk[3]))))
                {
                    a = move_ok_hit_get(app);
                }
                else if ((((a < app.atrWlk[1]) || ((((a > app.atrWlk[1]) && (app.map_hit_umi == 0)))))))
                {
                    a = app.atrWlk[1];
                }
            }
        }
        return a;
    }

    /// <summary>
    /// Returns 1 when the cell 60 ahead of the player in its facing passes land_hit_chk and holds
    /// no character or only a char type 11 character. ship_chk_cancel is raised around the checks
    /// and lowered on both outcomes.
    /// </summary>
    private int ship_oriru_chk(gameSystem.GameLib app)
    {
        app.ship_chk_cancel = 1;
        int a = 0;
        int b = app.plyIdx;
        int c = muki_pos_get(app, 0, app.gchr_x[b], app.gchr_muki[b], 60);
        int d = muki_pos_get(app, 1, app.gchr_y[b], app.gchr_muki[b], 60);
        if ((land_hit_chk(app, b, c, d) != 0))
        {
            int e = chr_idx_search(app, b, ((short)(c)), ((short)(d)), 1);
            if ((((e < 0) || (app.gchr_char_type[e] == 11))))
            {
                a = 1;
            }
        }
        app.ship_chk_cancel = 0;
        return a;
    }

    /// <summary>
    /// Returns 1 when the player's cell passes land_hit_chk with ship mode cleared, has no
    /// character hit and no talk target, and both map layers match table ranges.
    /// </summary>
    private int airship_oriru_chk(gameSystem.GameLib app, int mode)
    {
        int a = 0;
        short b = app.gchr_x[app.plyIdx];
        short c = app.gchr_y[app.plyIdx];
        // Mode 2 snaps the player's centre to the 60 grid. For example, x 100 with width 60 gives
        // (100 + 30) / 60 * 60 = 120.
        if ((mode == 2))
        {
            b = (short)(((app.gchr_x[app.plyIdx] + (app.gchr_atr_size_x[app.plyIdx] / 2)) / 60) * 60);
            c = (short)(((app.gchr_y[app.plyIdx] + (app.gchr_atr_size_y[app.plyIdx] / 2)) / 60) * 60);
        }
        // Each row holds a layer selector (0 for the low byte of map_data_put, 1 for map_ex_data)
        // and an inclusive range.
        int[,] i = {{0, KEY_DIR_9, KEY_SENSOR_INIT}, {0, KEY_DIR_MAX, 68}, {0, 77, 78}, {0, 80, 80}, {0, 83, 83}, {0, 106, 113}, {1, KEY_DIR_7, KEY_DIR_16}, {1, 59, 66}, {1, 66, 76}};
        // Ship mode is set to 0 only for the land_hit_chk call and then restored.
        sbyte h = app.scr_flg[KEY_DIR_25];
        app.scr_flg[KEY_DIR_25] = 0;
        int d = land_hit_chk(app, app.plyIdx, b, c);
        app.scr_flg[KEY_DIR_25] = h;
        if ((d != 0) && (chr_hit_chk2(app, app.plyIdx, b, c) == -1) && (talk_chk(app, app.plyIdx, b, c, app.gchr_move_muki[app.plyIdx], 0) == -1))
        {
            int f = b / 60;
            int g = c / 60;
            d = ((int)(((long)(((int)app.map_data_put[f][g])))) & 255);
            int e = 0;
            // e is set to -1 as a found marker. A search with no match leaves e equal to the row
            // count.
            for (; (e < i.GetLength(0)); e++)
            {
                if (((i[e, 0] == 0) && (d >= i[e, 1]) && (d <= i[e, 2])))
                {
                    e = (-1);
                    break;
                }
            }
            if ((e == (-1)))
            {
                d = app.map_ex_data[f][g];
                e = 0;
                for (; (e < i.GetLength(0)); e++)
                {
                    if ((i[e, 0] == 1))
                    {
                        // For layer 1, a map_ex_data value of -1 also matches.
                        if (((d == -1) || ((d >= i[e, 1]) && (d <= i[e, 2]))))
                        {
                            e = (-1);
                            break;
                        }
                    }
                }
                if ((e == (-1)))
                {
                    a = 1;
                }
            }
        }
        return a;
    }

    /// <summary>
    /// Always returns 2, whatever the state.
    /// </summary>
    private int airship_typ_get(gameSystem.GameLib app)
    {
        int a = 2;
        return a;
    }

    private void kakoi_init(gameSystem.GameLib app)
    {
        app.kakoi_cnt = 0;
    }

    /// <summary>
    /// Appends num to the kakoi list with no duplicate check; kakoi_init empties the list.
    /// </summary>
    private void kakoi_req(gameSystem.GameLib app, int num)
    {
        int a = app.kakoi_cnt;
        app.kakoi_num[a] = num;
        app.kakoi_cnt += 1;
    }

    /// <summary>
    /// Returns the first listed kakoi character whose rectangle holds num's position, or -1 if none
    /// does. The rectangle excludes its right and bottom edges.
    /// </summary>
    private int kakoi_hit_chk(gameSystem.GameLib app, int num)
    {
        int a = -1;
        int d = app.gchr_x[num];
        int e = app.gchr_y[num];
        for (int b = 0; (b < app.kakoi_cnt); b++)
        {
            int c = app.kakoi_num[b];
            if ((((((((d >= app.gchr_x[c]) && ((d < (app.gchr_x[c] + app.gchr_atr_size_x[c]))))) && (e >= app.gchr_y[c]))) && ((e < (app.gchr_y[c] + app.gchr_atr_size_y[c]))))))
            {
                a = c;
                break;
            }
        }
        return a;
    }

    /// <summary>
    /// The same test in 60-unit cells. It returns -1 outside, 1 on the cell one right and two down
    /// from the top-left, and 0 elsewhere inside. For example, a kakoi at 120,180 sized 180x180
    /// gives 1 for cell (3,5), 0 for (2,3) and -1 for (5,3).
    /// </summary>
    private int kakoi_wlk_chk(gameSystem.GameLib app, int mx, int my)
    {
        int a = -1;
        for (int b = 0; (b < app.kakoi_cnt); b++)
        {
            int c = app.kakoi_num[b];
            int d = app.gchr_x[c] / 60;
            int e = app.gchr_y[c] / 60;
            int f = app.gchr_atr_size_x[c] / 60;
            int g = app.gchr_atr_size_y[c] / 60;
            if ((((((((mx >= d) && ((mx < (d + f))))) && (my >= e))) && ((my < (e + g))))))
            {
                a = 0;
                if ((((mx == (d + 1)) && (my == (e + 2)))))
                {
                    a = 1;
                }
                break;
            }
        }
        return a;
    }

    /// <summary>
    /// Stores the player's centre snapped to the 60 grid, computed the same way as mode 2 of
    /// airship_oriru_chk.
    /// </summary>
    private void airship_ori_pos_hosei(gameSystem.GameLib app)
    {
        app.air_ship_obj_x = (short)(((app.gchr_x[app.plyIdx] + (app.gchr_atr_size_x[app.plyIdx] / 2)) / 60) * 60);
        app.air_ship_obj_y = (short)(((app.gchr_y[app.plyIdx] + (app.gchr_atr_size_y[app.plyIdx] / 2)) / 60) * 60);
    }

    /// <summary>
    /// For the player, the result is true in ship mode 2 with air_ship_ofy of at least
    /// KEY_DIR_SHARP. For other characters, image 99 counts once gchr_z / 4096 reaches 48, that is
    /// once z is at least 196608.
    /// </summary>
    private bool airship_top_chk(gameSystem.GameLib app, int num)
    {
        bool a = false;
        if ((num == app.plyIdx))
        {
            if ((((app.scr_flg[KEY_DIR_25] == 2) && (app.air_ship_ofy >= KEY_DIR_SHARP))))
            {
                a = true;
            }
        }
        else if (((app.gchr_image_num[num] == 99) && ((app.gchr_z[num] / 4096f) >= 48f)))
        {
            a = true;
        }
        return a;
    }

    private void sai_change_set(gameSystem.GameLib app, int num)
    {
        // The row comes from gchr_spc minus 5 and the column from the image number minus 76. For
        // example, spc 6 with image 78 gives row 1, column 2. A column outside the row falls back
        // to 0.
        int a = app.gchr_spc[num] - 5;
        int b = app.gchr_image_num[num] - 76;
        if ((((b < 0) || (b >= saikoro_ptn_chg_tbl[a].Length))))
        {
            b = 0;
        }
        app.gchr_image_num[num] = saikoro_ptn_chg_tbl[a][b];
    }

    /// <summary>
    /// Returns 1 only for indices 0 and 1, when movflg is not 4, no message wait is pending, and
    /// both next-position coordinates are set (not -1).
    /// </summary>
    private int touch_mov_cel_chk(gameSystem.GameLib app, int num, int movflg)
    {
        int a = 0;
        if ((num < 2) && (movflg != 4) && (app.scr_msg_wait == 0) && (app.ply_next_pos_x != -1) && (app.ply_next_pos_y != -1))
        {
            a = 1;
        }
        return a;
    }
}
