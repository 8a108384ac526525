public partial class gameSystem
{
	private int gchr_think(gameSystem.GameLib app, int num, int flg)
	{
		int add;
		int skip;
		int viewIdx;
		short deg;
		int result;
		int moveIdx;
		// stepReady starts at 1, so an idle character goes straight to its route. The busy branch
		// clears it and sets it back only when the work finishes within this tick.
		int stepReady = 1;
		// A moveIdx of -1 skips all route handling below.
		moveIdx = this.move_chr_chk(app, num);
		app.gchr_bef_x[num] = app.gchr_x[num];
		app.gchr_bef_y[num] = app.gchr_y[num];
		result = 0;
		this.sub_dis_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
		// The character counts as busy while it is away from its target, or while a jump, pru
		// count, rotation, angle spin, alpha or blend fade, or z shift is pending. Only when none
		// of these is pending (stepReady) does the next entry of its move_* route get read.
		if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num] || app.gchr_old_z[num] != 0 || app.gchr_add_pru_cnt[num] != 0 || app.gchr_rot_add[num] != 0 || app.gchr_ang_idx[num] != 0 || this.move_char_exec_chk(app, moveIdx, num) != 0 || app.gchr_add_z[num] != 0)
		{
			stepReady = 0;
			// Steps one tick toward the target. The step counter is cleared because the character
			// moved rather than being blocked.
			result = this.gchr_move_add(app, num);
			app.gchr_stp_cnt[num] = 0;
			// A pushed character that reaches its target gets its final state set here. stepReady
			// lets the push-end handling below run in the same tick.
			if (app.pshChr == num && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num])
			{
				if (app.gchr_spc[num] == 5 || app.gchr_spc[num] == 6)
				{
					this.sai_change_set(app, num);
				}
				this.sp_chr_hensu_set(app, num);
				stepReady = 1;
			}
			// gchr_add_pru alternates between 3 and 0 each tick, and the count drops only on a
			// tick where it is 0. A count of N therefore gives N cycles of 3 then 0, ending with
			// both at 0.
			if (app.gchr_add_pru_cnt[num] != 0)
			{
				if (app.gchr_add_pru[num] == 0)
				{
					app.gchr_add_pru_cnt[num]--;
					if (app.gchr_add_pru_cnt[num] == 0)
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
			// Rotation steps gchr_muki by one quarter turn. A value of 1 turns down and other
			// values turn up; &3 wraps, so 3+1 becomes 0 and 0-1 becomes 3.
			if (app.gchr_rot_add[num] != 0)
			{
				add = 1;
				if (app.gchr_rot_add[num] == 1)
				{
					add = -1;
				}
				skip = 0;
				// With a frame count set, a turn happens only on ticks where the counter reaches
				// it, e.g. a count of 3 turns once every 3 ticks. The route code seeds the counter
				// at the frame count, so the first turn is immediate.
				if (app.gchr_rot_add_frame[num] != 0)
				{
					skip = 1;
					app.gchr_rot_add_frame_add[num] += 1;
					if (app.gchr_rot_add_frame_add[num] >= app.gchr_rot_add_frame[num])
					{
						skip = 0;
						app.gchr_rot_add_frame_add[num] = 0;
					}
				}
				if (skip == 0)
				{
					app.gchr_muki[num] += (sbyte)add;
				}
				app.gchr_muki[num] &= 3;
				if (app.gchr_talk_flg[num] != -1)
				{
					app.gchr_talk_flg[num] = app.gchr_muki[num];
				}
				// Rotation ends when the facing returns to gchr_rot_muki. The route sets that to
				// the facing at the start, so this is a full turn of four steps.
				if ((int)app.gchr_muki[num] == app.gchr_rot_muki[num])
				{
					app.gchr_rot_add[num] = 0;
					app.gchr_rot_add_frame[num] = 0;
				}
			}
			// gchr_ang_idx 1 steps the angle up and 2 steps it down. Each wrap to 0 uses one of
			// gchr_ang_cnt, so starting from 0 a count of 2 gives eight steps.
			if (app.gchr_ang_idx[num] != 0)
			{
				add = 1;
				if (app.gchr_ang_idx[num] != 1)
				{
					add = -1;
				}
				app.gchr_ang[num] += (sbyte)add;
				app.gchr_ang[num] &= 3;
				if (app.gchr_ang[num] == 0)
				{
					app.gchr_ang_cnt[num]--;
					if (app.gchr_ang_cnt[num] <= 0)
					{
						app.gchr_ang_idx[num] = 0;
					}
				}
			}
			// Advances an alpha or blend fade if one is running.
			this.move_char_exec(app, moveIdx, num);
			if (app.gchr_old_z[num] != 0)
			{
				// gchr_old_z packs the pyon_spd_tbl row in the tens and the bounce count in the
				// units, e.g. 23 means row 2 with 3 bounces.
				int jumpIdx = app.gchr_old_z[num] / 10;
				int jumpCnt = app.gchr_old_z[num] % 10;
				skip = 0;
				// skip is set when the counter was 0 before incrementing, so the jump advances
				// once every gchr_rot_add_frame ticks. A value of 1 means every tick.
				if (app.gchr_rot_add_frame_add[num] == 0)
				{
					skip = 1;
				}
				app.gchr_rot_add_frame_add[num]++;
				if (app.gchr_rot_add_frame_add[num] >= app.gchr_rot_add_frame[num])
				{
					app.gchr_rot_add_frame_add[num] = 0;
				}
				if (skip != 0)
				{
					// During a jump gchr_bef_z holds the spin direction: 1 turns down, other
					// nonzero values turn up.
					if (app.gchr_bef_z[num] != 0)
					{
						add = 1;
						if (app.gchr_bef_z[num] == 1)
						{
							add = -1;
						}
						app.gchr_muki[num] += (sbyte)add;
						app.gchr_muki[num] &= 3;
					}
					// gchr_object_z acts as vertical speed: it loses the row's second value each
					// step and is added to z. For example, a start of 12 and a drop of 3 give
					// heights 9, 15, 18, 18, 15, 9, 0.
					app.gchr_object_z[num] -= this.pyon_spd_tbl[jumpIdx][1];
					app.gchr_z[num] += app.gchr_object_z[num];
					// Landing clamps z to 0 and uses one bounce. Remaining bounces restart with
					// the original speed from gchr_make_z; the last bounce clears the jump and the
					// shared frame counter before the packed value is written back.
					if (app.gchr_z[num] <= 0)
					{
						app.gchr_z[num] = 0;
						jumpCnt--;
						if (jumpCnt > 0)
						{
							app.gchr_object_z[num] = app.gchr_make_z[num];
						}
						else
						{
							jumpIdx = jumpCnt = 0;
							app.gchr_rot_add_frame_add[num] = 0;
						}
						app.gchr_old_z[num] = jumpIdx * 10 + jumpCnt;
					}
				}
			}
			else if (app.gchr_add_z[num] != 0)
			{
				// gchr_add_z is the height still to move and gchr_add_zspd the per-tick step. When
				// a step would pass zero, only the remainder is applied, e.g. 10 at a step of 4
				// moves 4, 4, then 2.
				add = app.gchr_add_z[num] - app.gchr_add_zspd[num];
				skip = app.gchr_add_zspd[num];
				if (skip > 0 && add < 0)
				{
					skip = app.gchr_add_z[num];
					add = 0;
				}
				else if (skip < 0 && add > 0)
				{
					skip = app.gchr_add_z[num];
					add = 0;
				}
				app.gchr_z[num] += skip;
				app.gchr_add_z[num] = add;
				// Image 99 has its image_ptn set to 28 while off the ground and to 29 once back at
				// z 0.
				if (app.gchr_image_num[num] == 99)
				{
					if (app.gchr_z[num] != 0 && app.image_ptn[99] != 28)
					{
						app.image_ptn[(int)app.gchr_image_num[num]] = 28;
					}
					else if (app.gchr_z[num] == 0)
					{
						app.image_ptn[(int)app.gchr_image_num[num]] = 29;
					}
				}
			}
			else if (moveIdx != -1 && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0 && app.gchr_ang_idx[num] == 0)
			{
				int yukaIdx = this.mov_yuka_ctrl_idx_get(app, num);
				if (yukaIdx != -1 && (app.mov_yuka_x[yukaIdx] != 0 || app.mov_yuka_y[yukaIdx] != 0))
				{
					app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]] = app.gchr_object_x[num];
					app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]] = app.gchr_object_y[num];
				}
				if (this.move_char_exec_chk(app, moveIdx, num) == 0)
				{
					stepReady = 1;
				}
			}
			// encounter_chk runs only for the player on arriving at a target, and not while
			// mov_yuka_chk reports nonzero.
			if (num == app.plyIdx && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && this.mov_yuka_chk(app, app.plyIdx) == 0)
			{
				this.encounter_chk(app);
			}
		}
		// Flag bit 2 stops route and push-end handling.
		if (stepReady != 0 && (app.gchr_flg[num] & 2) == 0)
		{
			// Move types 10 to 13 take a new 60-unit step in gchr_move_muki at the current speed
			// each time the character is ready.
			if (app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= 13)
			{
				this.gctrl_gchr_move(app, num, app.gchr_move_muki[num], 60, 1, (int)app.gchr_spd[num], 60);
			}
			// Push end: facing 1 is reset to 0 and the push is released. Any character found at
			// the pushed one's target is started as an event, with context passed in scr_hensu 11
			// and 13.
			if (app.pshChr == num)
			{
				if ((int)app.gchr_muki[num] == 1)
				{
					app.gchr_muki[num] = 0;
				}
				app.pshChr = -1;
				int eventChrIdx = this.chr_idx_search(app, num, app.gchr_object_x[num], app.gchr_object_y[num], 0);
				if (eventChrIdx != -1)
				{
					app.scr_flg[10] = 2;
					if (app.gchr_spc[num] == 5 || app.gchr_spc[num] == 6)
					{
						// For spc 5 or 6, scr_hensu[13] is 5 plus the image number's offset from
						// 76, e.g. image 78 gives 7.
						int imageOfs = (int)(app.gchr_image_num[num] - 76);
						app.scr_hensu[13] = (short)(5 + imageOfs);
					}
					else
					{
						app.scr_hensu[13] = 3;
					}
					app.scr_hensu[11] = (short)num;
					if (this.Scr_event_go_chk(app, (short)eventChrIdx))
					{
						return 2;
					}
				}
			}
			// Clears bit 512 of gchr_flg, since -513 equals ~512.
			app.gchr_flg[num] &= -513;
			// Route handling is skipped while mov_yuka_chk reports nonzero. A pending wait counts
			// down one per tick before the next entry is read.
			if (moveIdx != -1 && this.mov_yuka_chk(app, num) == 0)
			{
				if (app.move_wait_time[moveIdx] > 0)
				{
					app.move_wait_time[moveIdx]--;
				}
				else if (app.move_pos_idx[moveIdx] < app.move_pos_cnt[moveIdx])
				{
					int changed = 0;
					int alpha;
					int frames;
					int effectPara;
					int paraIdx;
					// Each entry sets the new target; for the player it is also copied to
					// ply_old_x/y.
					app.gchr_object_x[num] = app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]];
					app.gchr_object_y[num] = app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]];
					if (num == app.plyIdx)
					{
						app.ply_old_x = app.gchr_object_x[num];
						app.ply_old_y = app.gchr_object_y[num];
					}
					// A nonzero move_jmp places the character on the point at once instead of
					// walking. If it is in a v2 view and lands outside that view's min/max bounds,
					// scr_flg[13] is cleared before char_view_change.
					if (app.move_jmp[moveIdx][app.move_pos_idx[moveIdx]] != 0)
					{
						app.gchr_x[num] = app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]];
						app.gchr_y[num] = app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]];
						this.gctrl_play_pos_set(app, num);
						if (num == app.plyIdx && app.scr_hensu[261] == 0)
						{
							app.q_save_flg = true;
						}
						viewIdx = this.v2_chr_view_chk(app, num);
						if (viewIdx != -1)
						{
							if (app.v2_scr_min_x[viewIdx] > app.gchr_x[num] || app.v2_scr_max_x[viewIdx] < app.gchr_x[num] || app.v2_scr_min_y[viewIdx] > app.gchr_y[num] || app.v2_scr_max_y[viewIdx] < app.gchr_y[num])
							{
								app.scr_flg[13] = 0;
							}
							this.char_view_change(app, num);
							changed = 1;
						}
					}
					// changed records whether the entry did more than set target, speed, angle and
					// wait; it feeds the end check below.
					app.gchr_spd[num] = app.move_spd[moveIdx][app.move_pos_idx[moveIdx]];
					app.gchr_ang[num] = app.move_ang[moveIdx][app.move_pos_idx[moveIdx]];
					// Facing from the route applies unless flag bit 128 is set without flg2 bit 8.
					// A value of 127 means face the new target.
					if ((app.gchr_flg[num] & 128) == 0 || (app.gchr_flg2[num] & 8) != 0)
					{
						if (app.move_muki[moveIdx][app.move_pos_idx[moveIdx]] == 127)
						{
							if (app.gchr_x[num] != app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]] || app.gchr_y[num] != app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]])
							{
								deg = this.sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_object_x[num], app.gchr_object_y[num]);
								// Adding 45 before dividing by 90 rounds to the nearest quarter,
								// e.g. 100 gives 145/90 = 1, and 350 gives 395/90 = 4, which &3
								// wraps to 0.
								app.gchr_muki[num] = (sbyte)((deg + 45) / 90 & 3);
								if (app.gchr_talk_flg[num] != -1)
								{
									app.gchr_talk_flg[num] = app.gchr_muki[num];
								}
								this.gctrl_play_muki_set(app, num);
								changed = 1;
							}
						}
						else
						{
							app.gchr_muki[num] = app.move_muki[moveIdx][app.move_pos_idx[moveIdx]];
							if (app.gchr_talk_flg[num] != -1)
							{
								app.gchr_talk_flg[num] = app.gchr_muki[num];
							}
							this.gctrl_play_muki_set(app, num);
							changed = 1;
						}
					}
					// The entry's wait is loaded now and counted down before the following entry
					// is read.
					app.move_wait_time[moveIdx] = app.move_wait[moveIdx][app.move_pos_idx[moveIdx]];
					if (app.move_flg_set[moveIdx][app.move_pos_idx[moveIdx]] != 0)
					{
						app.gchr_flg[num] |= app.move_flg_set[moveIdx][app.move_pos_idx[moveIdx]];
						if ((app.move_flg_set[moveIdx][app.move_pos_idx[moveIdx]] & 32) != 0)
						{
							this.set_hit_atr(app, app.gchr_old_x[num], app.gchr_old_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], false);
							changed = 1;
						}
					}
					if (app.move_flg_clr[moveIdx][app.move_pos_idx[moveIdx]] != 0)
					{
						app.gchr_flg[num] &= ~app.move_flg_clr[moveIdx][app.move_pos_idx[moveIdx]];
						changed = 1;
					}
					// A jump entry loads the packed row/bounce value and the initial speed, and
					// stores the spin direction in gchr_bef_z. The frame count defaults to 1, so
					// the jump advances every tick.
					if (app.move_pyon_cnt[moveIdx][app.move_pos_idx[moveIdx]] != 0)
					{
						app.gchr_old_z[num] = app.move_pyon_cnt[moveIdx][app.move_pos_idx[moveIdx]];
						int pyonIdx = app.gchr_old_z[num] / 10;
						app.gchr_object_z[num] = app.gchr_make_z[num] = this.pyon_spd_tbl[pyonIdx][0];
						app.gchr_bef_z[num] = app.move_pyon_rot[moveIdx][app.move_pos_idx[moveIdx]];
						app.gchr_rot_add_frame[num] = 1;
						app.gchr_rot_add_frame_add[num] = 0;
						if (app.move_pyon_rot_frame[moveIdx][app.move_pos_idx[moveIdx]] != 0)
						{
							app.gchr_rot_add_frame[num] = app.move_pyon_rot_frame[moveIdx][app.move_pos_idx[moveIdx]];
						}
						changed = 1;
					}
					else if (app.move_pyon_rot[moveIdx][app.move_pos_idx[moveIdx]] != 0)
					{
						app.gchr_rot_add[num] = app.move_pyon_rot[moveIdx][app.move_pos_idx[moveIdx]];
						app.gchr_rot_muki[num] = app.gchr_muki[num];
						app.gchr_rot_add_frame[num] = 0;
						if (app.move_pyon_rot_frame[moveIdx][app.move_pos_idx[moveIdx]] != 0)
						{
							app.gchr_rot_add_frame[num] = app.move_pyon_rot_frame[moveIdx][app.move_pos_idx[moveIdx]];
							app.gchr_rot_add_frame_add[num] = app.gchr_rot_add_frame[num];
						}
						changed = 1;
					}
					if (app.move_draw_ofx[moveIdx][app.move_pos_idx[moveIdx]] != 0)
					{
						app.gchr_ofs_x[num] += app.move_draw_ofx[moveIdx][app.move_pos_idx[moveIdx]];
						changed = 1;
					}
					if (app.move_draw_ofy[moveIdx][app.move_pos_idx[moveIdx]] != 0)
					{
						app.gchr_ofs_y[num] += app.move_draw_ofy[moveIdx][app.move_pos_idx[moveIdx]];
						changed = 1;
					}
					// Angle spin: move_ang 3 selects the downward direction and other values
					// upward, starting from angle 0.
					if (app.move_ang_cnt[moveIdx][app.move_pos_idx[moveIdx]] != 0)
					{
						app.gchr_ang_cnt[num] = app.move_ang_cnt[moveIdx][app.move_pos_idx[moveIdx]];
						app.gchr_ang_idx[num] = 1;
						if (app.move_ang[moveIdx][app.move_pos_idx[moveIdx]] == 3)
						{
							app.gchr_ang_idx[num] = 2;
						}
						app.gchr_ang[num] = 0;
						changed = 1;
					}
					if (app.move_pru_cnt[moveIdx][app.move_pos_idx[moveIdx]] != 0)
					{
						app.gchr_add_pru_cnt[num] = app.move_pru_cnt[moveIdx][app.move_pos_idx[moveIdx]];
						app.gchr_add_pru[num] = 3;
						changed = 1;
					}
					// Alpha and blend are tracked in fixed point shifted by 12 bits, so per-tick
					// steps keep a fraction; e.g. 0 to 16 over 4 frames gives a step of 16384,
					// i.e. 4 per tick. A time of 0 or less sets the value at once, and an equal
					// alpha starts no fade.
					if (app.move_alpha[moveIdx][app.move_pos_idx[moveIdx]] != -1)
					{
						alpha = (int)app.move_alpha[moveIdx][app.move_pos_idx[moveIdx]];
						frames = (int)app.move_alpha_time[moveIdx][app.move_pos_idx[moveIdx]];
						app.move_alpha_spd[moveIdx] = 0;
						if (frames <= 0)
						{
							app.gchr_alpha[num] = (sbyte)alpha;
						}
						else if ((int)app.gchr_alpha[num] != alpha)
						{
							app.move_alpha_obj[moveIdx] = alpha << 12;
							app.move_alpha_now[moveIdx] = (int)app.gchr_alpha[num] << 12;
							app.move_alpha_spd[moveIdx] = (app.move_alpha_obj[moveIdx] - app.move_alpha_now[moveIdx]) / frames;
							changed = 1;
						}
					}
					// The blend target count is stored shifted by 12. With a positive time, the
					// step is the distance from the current count divided by the frames, and
					// move_char_exec applies it.
					if (app.move_blend_add[moveIdx][app.move_pos_idx[moveIdx]] != -1)
					{
						app.move_blend_add_base[moveIdx] = app.move_blend_add[moveIdx][app.move_pos_idx[moveIdx]];
						frames = (int)app.move_blend_add_time[moveIdx][app.move_pos_idx[moveIdx]];
						app.move_blend_add_cnt_max[moveIdx] = (int)app.move_blend_add_cnt[moveIdx][app.move_pos_idx[moveIdx]] << 12;
						app.move_blend_add_cnt_now[moveIdx] = 0;
						app.move_blend_add_spd[moveIdx] = 0;
						if (frames <= 0)
						{
							app.gchr_blend_add_cnt[num] = app.move_blend_add_cnt[moveIdx][app.move_pos_idx[moveIdx]];
							app.gchr_blend_add_num[num] = app.move_blend_add[moveIdx][app.move_pos_idx[moveIdx]];
						}
						else
						{
							app.move_blend_add_cnt_now[moveIdx] = (int)app.gchr_blend_add_cnt[num] << 12;
							app.move_blend_add_spd[moveIdx] = (app.move_blend_add_cnt_max[moveIdx] - ((int)app.gchr_blend_add_cnt[num] << 12)) / frames;
							changed = 1;
						}
					}
					// A nonzero move_pos_z queues a height shift, handled by the gchr_add_z branch
					// above.
					if (app.move_pos_z[moveIdx][app.move_pos_idx[moveIdx]] != 0)
					{
						app.gchr_add_z[num] = app.move_pos_z[moveIdx][app.move_pos_idx[moveIdx]];
						app.gchr_add_zspd[num] = app.move_zspd[moveIdx][app.move_pos_idx[moveIdx]];
						changed = 1;
					}
					// Effects are skipped while scr_flg[136] is 2. For effect type 17, bytes 6, 5
					// and 3 are packed into one parameter (1, 2, 3 give 0x010203); other types
					// pass byte 3 alone.
					if (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][0] != 0 && app.scr_flg[136] != 2)
					{
						if ((app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][0] & 255) == 17)
						{
							effectPara = ((app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][6] & 255) << 16 | (app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][5] & 255) << 8 | (int)(app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][3] & 255));
						}
						else
						{
							effectPara = (int)(app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][3] & 255);
						}
						this.efe_set(app, (int)(app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][0] & 255), (int)(app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][1] & 255), (int)(app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][2] & 255), effectPara, (int)(app.move_efe_para[moveIdx][app.move_pos_idx[moveIdx]][4] & 255));
					}
					// A sound id of 99 means no sound.
					if (app.move_snd_para[moveIdx][app.move_pos_idx[moveIdx]][0] != 99)
					{
						this.scr_snd_req(app, (int)(app.move_snd_para[moveIdx][app.move_pos_idx[moveIdx]][0] & 255), (int)(app.move_snd_para[moveIdx][app.move_pos_idx[moveIdx]][1] & 255));
					}
					// Slot 0 of the flag-set and variable-set tables is applied; -1 in a slot's
					// first field leaves it unused.
					paraIdx = 0;
					while (paraIdx < 1)
					{
						if (app.move_fset_para[moveIdx][app.move_pos_idx[moveIdx]][paraIdx][0] != -1)
						{
							this.scr_flg_set(app, (int)app.move_fset_para[moveIdx][app.move_pos_idx[moveIdx]][paraIdx][0], (int)app.move_fset_para[moveIdx][app.move_pos_idx[moveIdx]][paraIdx][1]);
						}
						if (app.move_hset_para[moveIdx][app.move_pos_idx[moveIdx]][paraIdx][0] != -1)
						{
							this.scr_hensu_set(app, (int)app.move_hset_para[moveIdx][app.move_pos_idx[moveIdx]][paraIdx][0], (int)app.move_hset_para[moveIdx][app.move_pos_idx[moveIdx]][paraIdx][1]);
						}
						paraIdx++;
					}
					paraIdx = 0;
					while (paraIdx < 1)
					{
						short cmd = app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][paraIdx][0];
						// Command 86 calls vib_time_set with its argument; other commands are
						// ignored here.
						if (cmd == 86)
						{
							this.vib_time_set(app, (int)app.move_cmd_para[moveIdx][app.move_pos_idx[moveIdx]][paraIdx][1]);
						}
						paraIdx++;
					}
					app.move_pos_idx[moveIdx]++;
					// On the last entry of a non-looping route that changed nothing, has no wait
					// and leaves the character at its target, the route ends now rather than on a
					// later tick.
					if (changed == 0 && app.move_lop_flg[moveIdx] == 0 && app.move_wait_time[moveIdx] == 0 && app.move_pos_idx[moveIdx] >= app.move_pos_cnt[moveIdx] && app.gchr_object_x[num] == app.gchr_x[num] && app.gchr_object_y[num] == app.gchr_y[num])
					{
						this.move_chr_kill(app, num);
					}
				}
				else if (app.move_lop_flg[moveIdx] != 0)
				{
					app.move_pos_idx[moveIdx] = 0;
				}
				else
				{
					this.move_chr_kill(app, num);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Returns 1 while an alpha or blend fade runs for the route slot, which keeps gchr_think in
	/// its busy branch.
	/// </summary>
	private int move_char_exec_chk(gameSystem.GameLib app, int moveChrIdx, int num)
	{
		int result = 0;
		if (moveChrIdx != -1)
		{
			if (app.move_alpha_spd[moveChrIdx] != 0)
			{
				result = 1;
			}
			else if (app.move_blend_add_spd[moveChrIdx] != 0)
			{
				result = 1;
			}
		}
		return result;
	}

	/// <summary>
	/// Only one fade advances per tick, so blend waits until alpha is done. Each tick adds the
	/// step, clamps at the target once passed in the step's direction, and scales back by dividing
	/// by 4096.
	/// </summary>
	private void move_char_exec(gameSystem.GameLib app, int moveChrIdx, int num)
	{
		if (moveChrIdx != -1)
		{
			if (app.move_alpha_spd[moveChrIdx] != 0)
			{
				app.move_alpha_now[moveChrIdx] += app.move_alpha_spd[moveChrIdx];
				if ((app.move_alpha_spd[moveChrIdx] < 0 && app.move_alpha_now[moveChrIdx] <= app.move_alpha_obj[moveChrIdx]) || (app.move_alpha_spd[moveChrIdx] > 0 && app.move_alpha_now[moveChrIdx] >= app.move_alpha_obj[moveChrIdx]))
				{
					app.move_alpha_now[moveChrIdx] = app.move_alpha_obj[moveChrIdx];
					app.move_alpha_spd[moveChrIdx] = 0;
				}
				app.gchr_alpha[num] = (sbyte)((float)app.move_alpha_now[moveChrIdx] / 4096f);
			}
			else if (app.move_blend_add_spd[moveChrIdx] != 0)
			{
				app.move_blend_add_cnt_now[moveChrIdx] += app.move_blend_add_spd[moveChrIdx];
				if ((app.move_blend_add_spd[moveChrIdx] < 0 && app.move_blend_add_cnt_now[moveChrIdx] <= app.move_blend_add_cnt_max[moveChrIdx]) || (app.move_blend_add_spd[moveChrIdx] > 0 && app.move_blend_add_cnt_now[moveChrIdx] >= app.move_blend_add_cnt_max[moveChrIdx]))
				{
					app.move_blend_add_cnt_now[moveChrIdx] = app.move_blend_add_cnt_max[moveChrIdx];
					app.move_blend_add_spd[moveChrIdx] = 0;
				}
				app.gchr_blend_add_cnt[num] = (sbyte)((float)app.move_blend_add_cnt_now[moveChrIdx] / 4096f);
				app.gchr_blend_add_num[num] = app.move_blend_add_base[moveChrIdx];
			}
		}
	}

	/// <summary>
	/// Sets a character's next target from a direction code and tests whether it may go there. A
	/// negative code repeats gchr_old_move, and -2 also zeroes size and speed. Codes 0 to 3 move
	/// along one axis and 4 to 7 diagonally; bit 16 skips both the offset and all collision tests.
	/// </summary>
	private void gchr_move(gameSystem.GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz)
	{
		int hitAtr = 0;
		int mukiAtr = 0;
		short targetX;
		short targetY;
		if (code < 0)
		{
			if (code == -2)
			{
				movesize = 0;
				speed = 0;
			}
			code = app.gchr_old_move[num];
		}
		app.gchr_spd[num] = (short)speed;
		targetX = app.gchr_x[num];
		targetY = app.gchr_y[num];
		if ((code & 16) == 0)
		{
			switch (code & 15)
			{
			case 0:
				targetX += movesize;
				break;
			case 1:
				targetY -= movesize;
				break;
			case 2:
				targetX -= movesize;
				break;
			case 3:
				targetY += movesize;
				break;
			// Diagonals keep a horizontal facing: 4 and 7 become 0, and 5 and 6 become 2. For
			// example, code 5 with size 60 targets (x-60, y-60) and faces 2.
			case 4:
				targetX += movesize;
				targetY -= movesize;
				code = 0;
				break;
			case 5:
				targetX -= movesize;
				targetY -= movesize;
				code = 2;
				break;
			case 6:
				targetX -= movesize;
				targetY += movesize;
				code = 2;
				break;
			case 7:
				targetX += movesize;
				targetY += movesize;
				code = 0;
				break;
			}
		}
		app.gchr_move_muki[num] = (sbyte)(code & 15);
		// gchr_move_muki always records the direction, but the facing follows it only when flag
		// bit 128 is clear.
		if ((app.gchr_flg[num] & 128) == 0)
		{
			app.gchr_muki[num] = (sbyte)(code & 15);
		}
		if ((code & 16) == 0 && speed != 0)
		{
			code &= 15;
			// Map and character tests run only when chrSiz is 1 or less. Otherwise hitAtr and
			// mukiAtr stay 0 and the move is allowed.
			if (chrSiz <= 1)
			{
				hitAtr = this.hit_chk(app, targetX, targetY, 0, 0);
				mukiAtr = this.get_muki_atr(app, hitAtr, (int)app.gchr_move_muki[num]);
				// For the player, scr_flg[37] replaces the normal test. With 1, the move is
				// allowed only onto a hit_chk2 value of 47 to 50 where no character other than
				// types 2, 11 or 12 stands; any other nonzero setting blocks only a hit_chk2 value
				// of 60.
				if (num == app.plyIdx && app.scr_flg[37] != 0)
				{
					if (app.scr_flg[37] == 1)
					{
						int chrIdx = this.chr_idx_search(app, app.plyIdx, targetX, targetY, 0);
						if (chrIdx == -1 || app.gchr_char_type[chrIdx] == 2 || app.gchr_char_type[chrIdx] == 11 || app.gchr_char_type[chrIdx] == 12)
						{
							int mapAtr = this.hit_chk2(app, targetX, targetY, 0, 0);
							if (mapAtr >= 47 && mapAtr <= 50)
							{
								hitAtr = (mukiAtr = 0);
							}
							else
							{
								hitAtr = 85;
							}
						}
						else
						{
							hitAtr = 85;
						}
					}
					else
					{
						hitAtr = this.hit_chk2(app, targetX, targetY, 0, 0);
						if (hitAtr >= 60 && hitAtr <= 60)
						{
							hitAtr = 85;
						}
						else
						{
							hitAtr = (mukiAtr = 0);
						}
					}
				}
				// Type 1 movers are also blocked (170 bits added) by a target holding type 2 or
				// 12, or where chr_idx_search returns 256.
				if (app.gchr_char_type[num] == 1 && (hitAtr & 170) == 0)
				{
					int otherIdx = this.chr_idx_search(app, num, targetX, targetY, 0);
					if (otherIdx == 256 || (otherIdx != -1 && (app.gchr_char_type[otherIdx] == 2 || app.gchr_char_type[otherIdx] == 12)))
					{
						hitAtr |= 170;
					}
				}
			}
			// mukiAtr bits 10 block the move unless flg is 2 or the mover is type 2, 9, 10, 11 or
			// 12. Blocked movers with hp above 0 take the push branch.
			if ((mukiAtr & 10) == 0 || flg == 2 || app.gchr_char_type[num] == 2 || app.gchr_char_type[num] == 9 || app.gchr_char_type[num] == 10 || app.gchr_char_type[num] == 11 || app.gchr_char_type[num] == 12)
			{
				// hitAtr bits 85 block the move unless flag bit 262144 is set; a value of 256 ends
				// the call without moving.
				if ((hitAtr & 85) == 0 || (app.gchr_flg[num] & 262144) != 0)
				{
					if (hitAtr == 256)
					{
						return;
					}
					if (num == app.plyIdx)
					{
						app.player_walk_end_flg |= 2;
					}
					// An accepted move stores the code for repeats, sets the target, and takes the
					// first step at once.
					app.gchr_old_move[num] = code;
					app.gchr_object_x[num] = targetX;
					app.gchr_object_y[num] = targetY;
					if (app.gchr_char_type[num] != 2 && app.gchr_char_type[num] != 11 && app.gchr_char_type[num] != 12)
					{
						this.set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
					}
					this.gchr_move_add(app, num);
					if (num == app.plyIdx && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && this.mov_yuka_chk(app, app.plyIdx) == 0)
					{
						this.encounter_chk(app);
					}
				}
				else
				{
					// A blocked move raises gchr_stp_cnt up to 80. For the player, the key is
					// cleared and a nonzero worpWalk becomes 1 with walk end bit 4 set.
					if (app.gchr_stp_cnt[num] < 80)
					{
						app.gchr_stp_cnt[num] += 1;
					}
					if (num == app.plyIdx)
					{
						app.movKey = 0;
						if (app.worpWalk != 0)
						{
							app.worpWalk = 1;
							app.player_walk_end_flg |= 4;
						}
					}
				}
			}
			else if (app.gchr_hp[num] > 0)
			{
				if (app.gchr_stp_cnt[num] < 80)
				{
					app.gchr_stp_cnt[num] += 1;
				}
				if (num == app.plyIdx)
				{
					app.movKey = 0;
					// For a blocked player facing a talk target, a living type 1 ends the call. A
					// type 4 with nonzero facing within Manhattan distance 60 is pushed 60 units
					// in the move direction if its next cell tests free.
					int talkIdx = this.talk_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
					if (talkIdx != -1 && (app.gchr_flg[app.plyIdx] & 192) == 0)
					{
						if (app.gchr_char_type[talkIdx] == 1 && app.gchr_hp[talkIdx] > 0)
						{
							return;
						}
						if (app.gchr_char_type[talkIdx] == 4 && app.gchr_muki[talkIdx] != 0)
						{
							short disX = (short)(app.gchr_x[talkIdx] - app.gchr_x[app.plyIdx]);
							if (disX < 0)
							{
								disX *= -1;
							}
							short disY = (short)(app.gchr_y[talkIdx] - app.gchr_y[app.plyIdx]);
							if (disY < 0)
							{
								disY *= -1;
							}
							disX += disY;
							if ((int)disX <= 60)
							{
								short plyX = this.muki_pos_get(app, 0, app.gchr_x[app.plyIdx], code, 60);
								short plyY = this.muki_pos_get(app, 1, app.gchr_y[app.plyIdx], code, 60);
								targetX = this.muki_pos_get(app, 0, app.gchr_x[talkIdx], code, 60);
								targetY = this.muki_pos_get(app, 1, app.gchr_y[talkIdx], code, 60);
								hitAtr = this.hit_chk(app, targetX, targetY, 0, 0);
								if (hitAtr == 0)
								{
									app.player_walk_end_flg |= 2;
									app.gchr_old_move[num] = code;
									app.gchr_object_x[num] = plyX;
									app.gchr_object_y[num] = plyY;
									this.set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
									// Both characters get gchr_think_cnt 1, so gchr_move_add holds
									// the pushed one for one call before it moves at speed 15.
									app.gchr_think_cnt[num] = 1;
									app.pshChr = talkIdx;
									app.gchr_think_cnt[app.pshChr] = 1;
									app.gchr_spd[app.pshChr] = 15;
									app.gchr_ang[app.pshChr] = 0;
									app.gchr_old_move[app.pshChr] = code;
									app.gchr_object_x[app.pshChr] = targetX;
									app.gchr_object_y[app.pshChr] = targetY;
									this.set_hit_atr(app, app.gchr_object_x[app.pshChr], app.gchr_object_y[app.pshChr], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Moves one tick toward the target, each axis by the remaining distance clamped to gchr_spd
	/// with its sign kept. For example, x 70 toward 100 at speed 8 moves to 78, while toward 73 it
	/// moves 3. Returns 2 on arrival (setting the player's walk end bit 4), or 255 while still away
	/// or while a pushed character waits.
	/// </summary>
	private int gchr_move_add(gameSystem.GameLib app, int num)
	{
		int result = 2;
		if (app.pshChr == num && app.gchr_think_cnt[num] != 0)
		{
			app.gchr_think_cnt[num]--;
			return 255;
		}
		short diffX;
		short diffY;
		short stepX = diffX = (short)(app.gchr_object_x[num] - app.gchr_x[num]);
		short stepY = diffY = (short)(app.gchr_object_y[num] - app.gchr_y[num]);
		if (stepX < 0)
		{
			stepX *= -1;
		}
		if (stepY < 0)
		{
			stepY *= -1;
		}
		if ((int)stepX > (int)app.gchr_spd[num])
		{
			stepX = app.gchr_spd[num];
		}
		if ((int)stepY > (int)app.gchr_spd[num])
		{
			stepY = app.gchr_spd[num];
		}
		if (diffX < 0)
		{
			stepX *= -1;
		}
		if (diffY < 0)
		{
			stepY *= -1;
		}
		app.gchr_x[num] += stepX;
		app.gchr_y[num] += stepY;
		this.gctrl_play_pos_set(app, num);
		if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num])
		{
			result = 255;
		}
		if (result == 2)
		{
			if (num == app.plyIdx)
			{
				app.player_walk_end_flg |= 4;
			}
		}
		return result;
	}

	/// <summary>
	/// Picks four bits of hit for a facing. Facing 3 takes bits 0–3 and 1 takes bits 4–7. Facing 0
	/// moves bits 4–5 into 2–3 and keeps bits 0–1; 2 moves bits 6–7 into 2–3 and bits 2–3 into 0–1.
	/// Example: hit 54 with facing 0 gives 12|2 = 14. Other facings return 0.
	/// </summary>
	private int get_muki_atr(gameSystem.GameLib app, int hit, int muki)
	{
		int result = 0;
		switch (muki)
		{
		case 0:
			result = (hit >> 2 & 12 | (hit & 3));
			break;
		case 1:
			result = (hit >> 4 & 15);
			break;
		case 2:
			result = (hit >> 4 & 12 | (hit >> 2 & 3));
			break;
		case 3:
			result = (hit & 15);
			break;
		}
		return result;
	}

	private void set_hit_atr(gameSystem.GameLib app, short x, short y, int sizX, int sizY, bool flg)
	{
	}

	/// <summary>
	/// Converts pixel coordinates to map cells by map_cel_size, offsets them by chrDis in direction
	/// muki through muki_pos_get, and stores the cell's pixel origin in hitX/hitY. It returns 255
	/// outside map_size_x/y, else the low byte of map_data; e.g. with cell size 30, x 95 is cell 3
	/// and hitX 90.
	/// </summary>
	private int hit_chk2(gameSystem.GameLib app, short x, short y, sbyte muki, short chrDis)
	{
		x = this.muki_pos_get(app, 0, (short)((int)x / app.map_cel_size), muki, (short)((int)chrDis / app.map_cel_size));
		y = this.muki_pos_get(app, 1, (short)((int)y / app.map_cel_size), muki, (short)((int)chrDis / app.map_cel_size));
		app.hitX = (short)((int)x * app.map_cel_size);
		app.hitY = (short)((int)y * app.map_cel_size);
		if ((int)x < 0 || (int)x >= app.map_size_x || (int)y < 0 || (int)y >= app.map_size_y)
		{
			return 255;
		}
		return (int)((int)app.map_data[(int)x][(int)y] & 255);
	}
}
