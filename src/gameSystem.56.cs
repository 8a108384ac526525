/*
 * Steps one character through a scripted action each call, with app.ply_act_flg choosing the kind:
 * a fixed-speed descent (4), a walk toward a target point (2, 3), a drop or thrown arc with an
 * optional bounce (6, 7, 9), and a sinking sequence (11 up to KEY_DIR_1). Every move writes both
 * gchr_x/y and gchr_object_x/y. For characters below index 2 it also mirrors them into the 16.16
 * fixed-point ply_fmov_x/y. When an action finishes, ply_act_end clears the action bits and
 * speeds, and ply_act_go may then test the landing spot for a script event or a talk hit.
 * ply_main_chg swaps the active and sub character, and the small helpers answer NPC, distance and
 * box-overlap questions.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Runs one frame of the current action for character num. It returns 1 when the frame is
	/// skipped and 2 when a landing starts a script event. Otherwise it returns 0, or 1 when bit 2
	/// of the key flags was set at completion. Internally, 99 marks a finished action whose landing
	/// still has to be checked in the block near the end.
	/// </summary>
	private int
	ply_act_go(
		gameSystem.GameLib app,
		int num
	)
	{
		int chk_x;
		int chk_y;
		int wk_chk_stp;
		int wk_key_flg;
		int set_bomb_flg;
		int ans;
		int wk_idx;
		
		int chk_hit_num;

		int wk_act_flg;

		int sta_num;

		wk_act_flg = 0;

		// sta_num picks the coordinate pair in ply_act_mov_pos and ply_act_mov_sub: num 0 uses
		// slots 2 and 3, num 1 uses slots 4 and 5, and every other num shares slots 0 and 1.
		if (num < 2)
		{
			sta_num = (num + 1) * 2;
		
			if (num == app.plyIdx && app.gchr_hp[num] == 0)
				return 1;
		}
		else
		{
			sta_num = 0;
		}

		set_bomb_flg = 0;

		// Each branch forces completion once this counter passes KEY_DIR_28 and resets it to 0, so
		// an action whose target is never reached still ends.
		app.ply_act_time_out ++;

		if (num > 2 && (app.scr_hensu[1394] & KEY_DIR_4) != 0 )
			return 1;

		if (((app.scr_hensu[1394] & 4096) != 0) && num != app.plyIdx)
			return 1;

		// Descends 10 per frame until y reaches the target y, then hands over to the walk action:
		// flag 2 for num 1, flag 3 otherwise.
		if (app.ply_act_flg == 4)
		{
			if (app.gchr_y[num] >= app.ply_act_mov_pos[sta_num + 1])
			{
				if (num == 1)
				{
					app.ply_act_flg = 2;
				}
				else
				{
					app.ply_act_flg = 3;
				}

				ply_act_init (app,num,app.ply_act_flg);
			}
			else
			{
				int add_y = 10;
				app.gchr_y[ num ] =
				app.gchr_object_y[ num ] += (short)add_y;
			}
		}
		else if (app.ply_act_flg == 2 || app.ply_act_flg == 3)
		{
			// The tested point is the bottom-centre of the character box, and the target window is
			// ±8 on each axis.
			chk_x = app.gchr_x[num] + app.gchr_atr_size_x[num]/2;
			chk_y = app.gchr_y[num] + app.gchr_atr_size_y[num]-1;

			if ((chk_x >= (app.ply_act_mov_pos[sta_num + 0] - 8)) &&
			    (chk_x <= (app.ply_act_mov_pos[sta_num + 0] + 8)) &&
			    (chk_y >= (app.ply_act_mov_pos[sta_num + 1] - 8)) &&
			    (chk_y <= (app.ply_act_mov_pos[sta_num + 1] + 8)))
			{
				// Snaps so the bottom-centre sits exactly on the target; e.g. size_x 16 and target
				// x 100 give gchr_x 92. The action ends by setting the flag to -1 without calling
				// ply_act_end.
				app.gchr_x[num] = app.gchr_object_x[num] =
				(short)(app.ply_act_mov_pos[sta_num + 0] - (app.gchr_atr_size_x[num] / 2));
				app.gchr_y[ num ] = app.gchr_object_y[ num ] =
				(short)( app.ply_act_mov_pos[ sta_num + 1 ] -
					(app.gchr_atr_size_y[num] - 1));
				if (num < 2)
				{
					app.ply_fmov_x[num] = app.gchr_x[num]*65536;
					app.ply_fmov_y[num] = app.gchr_y[num]*65536;
				}
				app.gchr_spd_x[num] = app.gchr_spd_y[num] = 0;
				app.ply_act_flg = -1;
			}
			else
			{
				// Each axis moves only while it is outside its window. The step is
				// speed/KEY_DIR_20, and when that integer division gives 0 the coordinate is set
				// straight to the target, because otherwise it would never arrive.
				if ((chk_x < (app.ply_act_mov_pos[sta_num + 0]-8))  ||
				    (chk_x > (app.ply_act_mov_pos[sta_num + 0]+8)))
				{
					app.gchr_x[ num ] =
					app.gchr_object_x[ num ] +=
					(short)(app.gchr_spd_x[ num ]/KEY_DIR_20);
					if (app.gchr_spd_x[ num ]/KEY_DIR_20 == 0)
					{
						app.gchr_x[ num ] =
						(short)(app.ply_act_mov_pos[sta_num + 0]
						-(app.gchr_atr_size_x[num] / 2));
					}
					if (num < 2)
						app.ply_fmov_x[num] = app.gchr_x[num]*65536;
				}
				if ((chk_y < (app.ply_act_mov_pos[sta_num + 1]-8))||
				    (chk_y > (app.ply_act_mov_pos[ sta_num + 1 ]+8)))
				{
					app.gchr_y[ num ] =
					app.gchr_object_y[ num ] +=
					(short)(app.gchr_spd_y[ num ]/KEY_DIR_20);
					if (app.gchr_spd_y[ num ]/KEY_DIR_20 == 0)
					{
						app.gchr_y[ num ] =
						(short)(app.ply_act_mov_pos[ sta_num + 1 ] -
							(app.gchr_atr_size_y[num] - 1));
					}
					if (num < 2)
						app.ply_fmov_y[num] = app.gchr_y[num]*65536;
				}
			}
		}
		else if (app.ply_act_flg == 6)
		{
			if ((num == app.ply_sub_num) &&
			    (app.scr_hensu[1394] & 4 ) != 0)
				return 1;

			// throw_ofs shrinks by the magnitude of the vertical speed each frame, whatever its
			// sign, and is clamped at 0.
			if (app.throw_ofs > 0)
			{
				if (app.gchr_spd_y[num] > 0)
					app.throw_ofs -= app.gchr_spd_y[num];
				else
					app.throw_ofs += app.gchr_spd_y[num];
			}
			if (app.throw_ofs < 0)
				app.throw_ofs = 0;

			app.gchr_y[ num ] =
			app.gchr_object_y[ num ] += (short)( app.gchr_spd_y[ num ] );

			// A nonzero ply_act_mov_sub y marks a pending bounce peak. The character moves toward
			// it, and on reaching it the value is cleared so later frames take the landing path
			// below.
			if (app.ply_act_mov_sub[ sta_num + 1 ] != 0)
			{
				// Horizontal drift toward the target x is capped at KEY_DIR_4 per frame in either
				// direction.
				chk_x = app.ply_act_mov_pos[ sta_num ] - app.gchr_x[ num ];
				if (chk_x < 0)
				{
					chk_x *= -1;
					if (chk_x > KEY_DIR_4)
						chk_x = KEY_DIR_4;
					app.gchr_x[ num ] -= (short)chk_x;
					app.gchr_object_x[ num ] = app.gchr_x[ num ];
					if (num < 2)
						app.ply_fmov_x[num] = app.gchr_x[num]*65536;
				}
				else if (chk_x > 0)
				{
					if (chk_x > KEY_DIR_4)
						chk_x = KEY_DIR_4;
					app.gchr_x[ num ] += (short)chk_x;
					app.gchr_object_x[ num ] = app.gchr_x[ num ];
					if (num < 2)
						app.ply_fmov_x[num] = app.gchr_x[num]*65536;
				}

				if ((app.ply_act_time_out > KEY_DIR_28 ||
					app.gchr_y[ num ] <= app.ply_act_mov_sub[ sta_num + 1 ]))
				{
					app.ply_act_time_out = 0;
					app.gchr_y[ num ] =
					app.gchr_object_y[ num ] = app.ply_act_mov_sub[ sta_num + 1 ];
					app.ply_act_mov_sub[ sta_num + 1 ] = 0;

					// Reverses the vertical speed. It halves when the player faces 1 and doubles
					// otherwise; e.g. speed -6 becomes 3 or 12.
					if (app.gchr_muki[app.plyIdx] == 1)
					{
						app.gchr_spd_y[ num ] =
						(short)( (int)app.gchr_spd_y[ num ] * -1/2);
					}
					else
					{
						app.gchr_spd_y[ num ] =
						(short)( (int)app.gchr_spd_y[ num ] * -1*2);
					}
				}
			}
			else
			{
				chk_x = app.ply_act_mov_pos[ sta_num ] - app.gchr_x[ num ];
				if (chk_x < 0)
				{
					chk_x *= -1;
					if (chk_x > KEY_DIR_4)
						chk_x = KEY_DIR_4;
					app.gchr_x[ num ] -= (short)chk_x;
					app.gchr_object_x[ num ] = app.gchr_x[ num ];
					if (num < 2)
						app.ply_fmov_x[num] = app.gchr_x[num]*65536;
				}
				else if (chk_x > 0)
				{
					if (chk_x > KEY_DIR_4)
						chk_x = KEY_DIR_4;
					app.gchr_x[ num ] += (short)chk_x;
					app.gchr_object_x[ num ] = app.gchr_x[ num ];
					if (num < 2)
						app.ply_fmov_x[num] = app.gchr_x[num]*65536;
				}
				if (app.ply_act_time_out > KEY_DIR_28 || app.gchr_y[ num ] >= app.ply_act_mov_pos[ sta_num + 1 ] )
				{
					app.ply_act_time_out = 0;

					// The key flags are captured before ply_act_end, because ply_act_end clears
					// several bits of scr_hensu[1394] that are tested afterwards.
					wk_key_flg = app.scr_hensu[1394];

					app.gchr_x[ num ] =
					app.gchr_object_x[ num ] = app.ply_act_mov_pos[ sta_num ];
					app.gchr_y[ num ] =
					app.gchr_object_y[ num ] = app.ply_act_mov_pos[ sta_num + 1 ];
					if (num < 2)
					{
						app.ply_fmov_x[num] = app.gchr_x[num]*65536;
						app.ply_fmov_y[num] = app.gchr_y[num]*65536;
					}

					wk_act_flg = 99;

					ply_act_end(app,num);

					// For type 0 with the KEY_DIR_4 bit clear, bit 2 is set and the characters
					// swap, and 99 is kept so the landing check runs. With the bit set, the result
					// becomes 0 or 1 and the landing check is skipped.
					if (app.gchr_char_type[num] == 0)
					{
						if ((wk_key_flg & KEY_DIR_4) == 0)
						{
							app.scr_hensu[1394] |= 2;
							ply_main_chg(app);
						}
						else
						{
							ply_buf_update(app);
							ply_buf_update(app);
							ply_buf_update(app);
							ply_trace(app);
							wk_act_flg = 0;
							if ((wk_key_flg & 2) != 0)
								wk_act_flg = 1;
						}
					}
					else if (app.gchr_char_type[num] == 1)
					{
						// A damage value of -1 on a type 1 character is restored to 0 when its
						// action ends.
						if (app.gchr_dmg[num] == -1)
							app.gchr_dmg[num] = 0;
					}
				}
			}
		}
		else if (app.ply_act_flg == 7)
		{
			if ((num == app.ply_sub_num) &&
			    (app.scr_hensu[1394] & 4 ) != 0)
				return 1;

			if (app.throw_ofs > 0)
			{
				if (app.gchr_spd_y[ num ] > 0)
					app.throw_ofs -= app.gchr_spd_y[ num ];
				else
					app.throw_ofs += app.gchr_spd_y[ num ];
			}
			if (app.throw_ofs < 0)
				app.throw_ofs = 0;

			wk_chk_stp = 0;

			// ply_act_ach_max selects the arc row: 5, 6 and 7 give rows 1 to 3, and any other
			// value gives row 0.
			switch(app.ply_act_ach_max)
			{
			case 5:
				wk_chk_stp = 1;
				break;
			case 6:
				wk_chk_stp = 2;
				break;
			case 7:
				wk_chk_stp = 3;
				break;
			}

			app.gchr_x[ num] =
			app.gchr_object_x[ num ] += (short)(app.gchr_spd_x[ num ]);
			app.gchr_y[ num] =
			app.gchr_object_y[ num ] += (short)(ply_act_ach_tbl[wk_chk_stp][app.ply_act_ach_cnt]);
			if (num < 2)
			{
				app.ply_fmov_x[num] = app.gchr_x[num]*65536;
				app.ply_fmov_y[num] = app.gchr_y[num]*65536;
			}

			app.ply_act_ach_cnt ++;

			if ((app.ply_act_time_out > KEY_DIR_28) ||
			     app.ply_act_ach_cnt > app.ply_act_ach_max)
			{
				app.ply_act_time_out = 0;

				wk_key_flg = app.scr_hensu[1394];

				app.gchr_x[ num ] =
				app.gchr_object_x[ num ] = app.ply_act_mov_pos[ sta_num + 0 ];
				app.gchr_y[ num ] =
				app.gchr_object_y[ num ] = app.ply_act_mov_pos[ sta_num + 1 ];
				if (num < 2)
				{
					app.ply_fmov_x[num] = app.gchr_x[num]*65536;
					app.ply_fmov_y[num] = app.gchr_y[num]*65536;
				}

				wk_act_flg = 99;

				ply_act_end(app,num);

				if (app.gchr_char_type[num] == 0)
				{
					if ((wk_key_flg & KEY_DIR_4) == 0)
					{
						app.scr_hensu[1394] |= 2;
						ply_main_chg(app);
					}
					else
					{
						wk_act_flg = 0;
						if ((wk_key_flg & 2) != 0)
							wk_act_flg = 1;
					}
				}
				else if (app.gchr_char_type[num] == 1)
				{
					if (app.gchr_dmg[num] == -1)
						app.gchr_dmg[num] = 0;
				}
			}
		}
		else if (app.ply_act_flg == 9)
		{
			// Drops by gchr_spd per frame, or by 5 when that is 0, until reaching the player's
			// object y.
			wk_chk_stp = app.gchr_spd[num];
			if (wk_chk_stp == 0)
				wk_chk_stp = 5;

			app.gchr_y[ num ] =
			app.gchr_object_y[ num ] += (short)wk_chk_stp;

			if ((app.ply_act_time_out > KEY_DIR_28 ||
				app.gchr_y[ num ] >= app.gchr_object_y[app.plyIdx]))
			{
				app.ply_act_time_out = 0;
				app.gchr_y[ num ] =
				app.gchr_object_y[ num ] = app.gchr_object_y[app.plyIdx];
				wk_act_flg = 99;

				// set_bomb_flg 9 stops the chr_lift_save call in the landing block from running
				// for this action.
				set_bomb_flg = 9;
				// wk_act_flg stays 99 only when the character is neither type 0 nor type 1 and its
				// move type is not KEY_DIR_6. In that case a lift save in mode 0 may run, and then
				// the landing check follows.
				if (app.gchr_char_type[num] == 0)
				{
					wk_act_flg = 0;
				}
				else if (app.gchr_char_type[num] == 1)
				{
					if (app.gchr_dmg[num] == -1)
						app.gchr_dmg[num] = 0;
					wk_act_flg = 0;
				}
				else
				if (app.gchr_move_type[num] == KEY_DIR_6)
				{
					bomb_mag_reset(app,num);
					wk_act_flg = 0;
				}
				if (wk_act_flg != 0)
				{
					if ((app.scr_hensu[1394] & 8) != 0)
					{
						chr_lift_save(app,
							app.scr_hensu[299],app.scr_hensu[300],
							num,0);
					}
				}
				ply_act_end(app,num);
			}
		}
		else if (app.ply_act_flg >= 11 && app.ply_act_flg <= KEY_DIR_1)
		{
			// The distance to the target is compared with inhala_dis, which holds the previous
			// frame's distance. The sequence completes when the distance is within KEY_DIR_4, has
			// stopped shrinking, the time has run out, or a fall line is active.
			wk_idx = sub_dis_get(
				app,
				app.gchr_x[ num ],
				app.gchr_y[ num ],
				app.ply_act_mov_pos[ sta_num + 0 ],
				app.ply_act_mov_pos[ sta_num + 1 ]);
			// Characters 0 and 1 each keep their own fall line, which is loaded into the shared
			// draw_fall_line here.
			if (num < 2)
				app.draw_fall_line = app.draw_fall_line_fall[num];

			if (((app.ply_act_time_out > KEY_DIR_28) ||
				((wk_idx <= KEY_DIR_4 || wk_idx >= app.inhala_dis)) ||
				app.draw_fall_line != 0))
			{
				// Completion is handled only for the acting character, or for num 0 and 1 under
				// bit 4096. Any other character stays still that frame.
				if ((app.ply_act_num == num) ||
					((num < 2) && ((app.scr_hensu[1394] & 4096) != 0))
					)
				{
					int	sub_num;
					int		po_tx = 0,po_ty = 0;

					sub_num = -1;
					// Num 0 can carry a companion: old_ply_act_num if set, else character 1. A
					// type 1 companion is dropped instead and has its damage reset.
					if (num == 0)
					{
						if (((app.scr_hensu[1394] & 4) != 0) ||
							((app.scr_hensu[1394] & 8) != 0 && app.old_ply_act_num != -1)
							)
						{
							if (app.old_ply_act_num != -1)
							{
								sub_num = app.old_ply_act_num;
								if (app.gchr_char_type[sub_num] == 1)
								{
									if (app.gchr_dmg[sub_num] == -1)
										app.gchr_dmg[sub_num] = 0;
									sub_num = -1;
									app.old_ply_act_num = -1;
								}
							}
							else
							{
								sub_num = 1;
							}

							if (sub_num != -1)
							{
								// The companion moves to the target x and keeps its vertical
								// offset from num; e.g. companion y 80, num y 100 and target y 200
								// put it at 180.
								po_tx = app.ply_act_mov_pos[ sta_num ];
								po_ty = app.gchr_y[ sub_num ] - app.gchr_y[ num ];
								po_ty += app.ply_act_mov_pos[ sta_num + 1 ];
								app.gchr_x[ sub_num ] =
								app.gchr_object_x[ sub_num ] = (short)po_tx;
								app.gchr_y[ sub_num ] =
								app.gchr_object_y[ sub_num ] = (short)po_ty;
							}
						}
					}
					app.ply_act_time_out = 0;
					app.gchr_x[ num ] =
					app.gchr_object_x[ num ] = app.ply_act_mov_pos[ sta_num + 0 ];
					app.gchr_y[ num ] =
					app.gchr_object_y[ num ] = app.ply_act_mov_pos[ sta_num + 1 ];
					if (num < 2)
					{
						app.ply_fmov_x[num] = app.gchr_x[num]*65536;
						app.ply_fmov_y[num] = app.gchr_y[num]*65536;
					}

					// Every completion frame re-snaps to the target and then lowers by
					// chr_eve_fal_siz, which grows by 1 each frame. The offset therefore runs 1,
					// 2, 3 and so on until it reaches 10 and the sequence ends.
					if (app.ply_act_flg != KEY_DIR_1)
					{
						app.chr_eve_num = num;
						app.draw_fall_line = app.gchr_y[num] + app.gchr_atr_size_y[num] + 2;
						app.chr_eve_fal_siz ++;

						app.gchr_y[ num ] =
						app.gchr_object_y[ num ] += app.chr_eve_fal_siz;

						if (sub_num != -1)
						{
							app.chr_eve_num_sub = sub_num;
							app.gchr_y[ sub_num ] =
							app.gchr_object_y[ sub_num ] += app.chr_eve_fal_siz;
						}

						if (num < 2)
							app.draw_fall_line_fall[num] = app.draw_fall_line;
					}

					if (app.draw_fall_line == 0 ||
						app.chr_eve_fal_siz >= 10)
					{
						if (sub_num != -1 && app.gchr_move_type[sub_num] == KEY_DIR_6)
						{
							bomb_mag_reset(app,sub_num);
							sub_num = -1;
							app.old_ply_act_num = -1;
						}

						ply_act_end(app,num);
						if (num == app.plyIdx)
						{
							app.separate_flg = 1;
						}
						// With bits 2 and 128 set, both characters' spawn points are restored from
						// the saved slots 1426/1428 and a map jump is requested. Otherwise only
						// num's warp parameters are set.
						if ((num < 2) && (app.scr_hensu[1394] & 2) != 0 && (app.scr_hensu[1394] & 128) != 0)
						{
							app.worpPosX = app.scr_hensu[1426 + app.plyIdx];
							app.worpPosY = app.scr_hensu[1428 + app.plyIdx];

							app.scr_hensu[1408 + app.plyIdx] =
							app.gchr_make_x[app.plyIdx] = (short)app.worpPosX;

							app.scr_hensu[1410 + app.plyIdx] =
							app.gchr_make_y[app.plyIdx] = (short)app.worpPosY;

							app.scr_hensu[1408 + app.ply_sub_num] =
							app.gchr_make_x[app.ply_sub_num] = app.scr_hensu[1426 + app.ply_sub_num];

							app.scr_hensu[1410 + app.ply_sub_num] =
							app.gchr_make_y[app.ply_sub_num] = app.scr_hensu[1428 + app.ply_sub_num];

							worp_pos_para_set(app,app.plyIdx);

							app.worpPosX = app.scr_hensu[1426 + app.plyIdx];
							app.worpPosY = app.scr_hensu[1428 + app.plyIdx];
							app.worpMuki = app.gchr_muki[app.plyIdx];
							app.worpMap = app.scr_hensu[1424 + app.plyIdx];

							app.scr_hensu[6] = 6;
							app.local_map_jmp = -1;
						}
						else
						{
							if (num == app.plyIdx)
								app.mapEV_clr_cansel = 2;
							worp_pos_para_set(app,num);
						}
					}
				}
			}
			else
			{
				// The target has not been reached yet, so the character steps by speed/KEY_DIR_20
				// on both axes.
				app.gchr_x[ num ] =
				app.gchr_object_x[ num ] +=
					(short)(app.gchr_spd_x[ num ]/KEY_DIR_20);
				app.gchr_y[ num ] =
				app.gchr_object_y[ num ] +=
					(short)(app.gchr_spd_y[ num ]/KEY_DIR_20);
				if (num < 2)
				{
					app.ply_fmov_x[num] = app.gchr_x[num]*65536;
					app.ply_fmov_y[num] = app.gchr_y[num]*65536;
				}
			}

			app.inhala_dis = wk_idx;
		}

		// With the KEY_DIR_0 bit set, the acting character rides on num: same x, and y equal to
		// num's y minus num's height plus 8. For example, height 32 and y 100 give 76.
		if (num != app.ply_act_num &&
			(app.scr_hensu[1394] & KEY_DIR_0) != 0 )
		{
			app.gchr_x[ app.ply_act_num ] =
			app.gchr_object_x[ app.ply_act_num ] = app.gchr_x[ num ];
			app.gchr_y[ app.ply_act_num ] =
			app.gchr_object_y[ app.ply_act_num ] = (short)(app.gchr_y[ num ] - app.gchr_atr_size_y[num] + 8);
			if (app.ply_act_num < 2)
			{
				app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num]*65536;
				app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num]*65536;
			}
		}

		if (wk_act_flg == 99)
		{
			wk_act_flg = ans = 0;

			// The landing check ignores the warp character, indexes below 2 (which includes -1 for
			// no hit) and move type 5.
			chk_hit_num = squ_hit_chk(app,
				num,
				app.gchr_object_x[num],
				app.gchr_object_y[num],
				2);
			if (chk_hit_num == app.worp_chr_idx)
				chk_hit_num = -1;

			if ((chk_hit_num < 2) ||
				(chk_hit_num != -1 && app.gchr_move_type[chk_hit_num] == 5))
			{
				chk_hit_num = -1;
			}

			// Starting an event also needs the floor check to return 0. scr_hensu[11] holds num
			// only while Scr_event_go_chk runs, and it is cleared again when no event starts.
			if (chk_hit_num != -1 &&
				(app.squ_hit_cnt > 1 ||
				app.gchr_muki[chk_hit_num] != (sbyte)0x7f ||
				chr_succes_chk(app,num,chk_hit_num,0) != 0
				))
			{
				if (map_floor_chk(app,num,
					app.gchr_object_x[num],
					app.gchr_object_y[num],
					app.gchr_muki[num],
					2
					) != 0)
				{
					chk_hit_num = -1;
				}
				else
				{
					if (app.gchr_char_type[num] == 1)
					{
						app.scr_hensu[13] = 4;
					}

					app.scr_hensu[11] = (short)num;

					if (Scr_event_go_chk(app,(short)chk_hit_num))
					{
						wk_act_flg = 2;
					}
					else
					{
						app.scr_hensu[11] = 0;
					}
				}
			}
			else
			{
				// Here chk_hit_num is either -1, which takes the sub character's facing, or 2 or
				// above, which takes the player's facing.
				if (chk_hit_num <= 1)
					wk_idx = app.ply_sub_num;
				else
					wk_idx = (sbyte)app.plyIdx;

				app.gchr_move_muki[ num ] = app.gchr_muki[ wk_idx ];

				app.lif_thw_flg = 1;
				ans = talk_chk(app, num,
					app.gchr_x[ num ],
					app.gchr_y[ num ],
					app.gchr_muki[ wk_idx ], 3);
				app.lif_thw_flg = 0;

				// A talk result between 0 and atrWlk[3] chains straight into action 11, except for
				// type 1 characters and move type KEY_DIR_6. ans then only controls the lift save
				// below, not the return value.
				if (ans >= 0 && ans <= app.atrWlk[3])
				{
					if (app.gchr_char_type[num] != 1 &&
						app.gchr_move_type[num] != KEY_DIR_6)
					{
						ply_act_init(app,num,11);

						if (num == 1)
						{
							ply_efe_draw_clr(app);
							app.map_name_pha = 0;
						}

						ans = 1;
					}
					else
					{
						ans = 0;
					}
				}
				else
				{
					ans = 0;
				}
			}

			if (set_bomb_flg != 9)
			{
				if (app.gchr_char_type[num] != 0 && ans == 0)
				{
					chr_lift_save(app,
						app.scr_hensu[299], app.scr_hensu[300],
						num,
						1);
				}
			}
		}

		return (wk_act_flg);
	}

	/// <summary>
	/// Clears an action after it finishes. Key-wait and joy_wait are read before bits of
	/// scr_hensu[1394] are cleared. The player and other characters clear different bit sets, and
	/// only non-players reset ply_act_num. In every case speeds, flag bit 64, the action flag and
	/// the warp-walk state are reset.
	/// </summary>
	private void
	ply_act_end(gameSystem.GameLib app,
		int num
	)
	{
		shared_data.syswindow_key_on_wait += 2;

		if (num == app.plyIdx)
		{
			if ((app.scr_hensu[1394] & KEY_DIR_4) != 0 )
				app.joy_wait = 3L;

			app.scr_hensu[1394] &= ~(16|32);
		}
		else
		{
			app.scr_hensu[1394] &= ~(4|8|1024);

			if (num == 1)
			{
				ply_buf_chg(app,
					app.gchr_object_x[app.plyIdx],
					app.gchr_object_y[app.plyIdx],
					0);
			}

			if (num > 2)
				app.scr_hensu[1394] &= ~(32);
			app.ply_act_num = -1;
		}
		app.gchr_spd_x[ num ] = app.gchr_spd_y[ num ] = 0;
		chr_height_set(app,num);

		app.gchr_flg[num] &= ~64;

		app.ply_act_flg = -1;
		app.worpWalk =
		app.worpWalkOld = 0;
	}

	/// <summary>
	/// Swaps the controlled character when scr_hensu[305] is 0. When the two characters' saved map
	/// codes differ and continue_flg is 0, it only sets the game phase and returns.
	/// </summary>
	private void ply_main_chg(gameSystem.GameLib app)
	{
		int wk_idx1, wk_idx2, wk_lif_num;
		int wk_muki;

		wk_lif_num = app.scr_hensu[269 + app.plyIdx];

		if (app.scr_hensu[305] == 0)
		{
			if ((app.continue_flg == 0) &&
				app.scr_hensu[1424] != app.scr_hensu[1425])
			{
					app.gamPha = KEY_DIR_0;
					app.continue_flg = 2;
					return;
			}

			// Packs the map code as ((scr_hensu[299] & 0x3f) << 2) | scr_hensu[300]; e.g. 5 and 2
			// give 22.
			app.scr_hensu[1424 + app.plyIdx] = (short)
				((((app.scr_hensu[299] & 0x003f)) << 2) | (app.scr_hensu[300]));

			if (wk_lif_num >= 0 && wk_lif_num < 2)
				app.scr_hensu[1412 + wk_lif_num] = app.gchr_hp[app.plyIdx];

			app.scr_hensu[1408 + app.plyIdx] = app.gchr_object_x[app.plyIdx];
			app.scr_hensu[1410 + app.plyIdx] = app.gchr_object_y[app.plyIdx];

			// This test runs again after the write above, so the player's new map code alone can
			// start a map change here.
			if (app.scr_hensu[1424] != app.scr_hensu[1425])
			{
				app.scr_hensu[6] = 6;
				app.worpMap = app.scr_hensu[1424 + app.ply_sub_num];
				app.continue_flg = 2;

				app.ply_chg_flg = 1;
				app.ply_sub_mov_flg=0;
			}

			// With bit 2 clear, characters 0 and 1 trade positions (current, object and old) and
			// the player and sub character trade facings. Only slot 0's fixed-point position is
			// refreshed.
			if ((app.scr_hensu[1394] & 2) == 0)
			{
				int wk_sx; int wk_sy;

				wk_sx = app.gchr_object_x[0];
				wk_sy = app.gchr_object_y[0];

				app.gchr_x[ 0 ] =
				app.gchr_object_x[ 0 ] =
				app.gchr_old_x[0] = app.gchr_object_x[ 1 ];

				app.gchr_y[ 0 ] =
				app.gchr_object_y[ 0 ] =
				app.gchr_old_y[0] = app.gchr_object_y[ 1 ];

				app.gchr_x[ 1 ] =
				app.gchr_object_x[ 1 ] =
				app.gchr_old_x[1] = (short)wk_sx;

				app.gchr_y[ 1 ] =
				app.gchr_object_y[ 1 ] =
				app.gchr_old_y[1] = (short)wk_sy;

				wk_muki = app.gchr_muki[app.plyIdx];

				app.gchr_muki[app.plyIdx] =
				app.gchr_move_muki[app.plyIdx] = app.gchr_muki[app.ply_sub_num];

				app.gchr_muki[app.ply_sub_num] =
				app.gchr_move_muki[app.ply_sub_num] = (sbyte)wk_muki;

				chr_height_set(app,app.ply_sub_num);

				app.ply_fmov_x[0] = app.gchr_x[0]*65536;
				app.ply_fmov_y[0] = app.gchr_y[0]*65536;
				app.ply_fmov_muki[0] = app.gchr_muki[0];
			}
			else
			{
				app.gchr_muki[app.plyIdx] = 3;
			}
			app.gchr_spd[app.ply_sub_num] = KEY_DIR_3;

			// The old index in scr_hensu[1395] becomes the sub character. The value then toggles
			// between 0 and 1 and becomes plyIdx; e.g. 0 makes the sub character 0 and the player
			// 1.
			app.ply_sub_num = (sbyte)app.scr_hensu[1395];
			app.scr_hensu[1395] =
			(short)((app.scr_hensu[1395] + 1) & 1);

			if (app.scr_hensu[290] == 0)
			{
				app.scr_hensu[291] = app.scr_hensu[1395];
			}
			else
			{
				// Looks through slots 291 and 292 for the old index. If a slot already holds the
				// new index, nothing is written. Otherwise the new index replaces the slot that
				// held the old one, or slot 0 when neither slot did.
				wk_idx1 = -1;

				for (wk_idx2 = 0; wk_idx2 < 2; wk_idx2 ++ )
				{
					if (app.scr_hensu[291+wk_idx2] == app.ply_sub_num)
					{
						wk_idx1 = wk_idx2;
					}
					else if (app.scr_hensu[291+wk_idx2] == app.scr_hensu[1395])
					{
						break;
					}
				}

				if (wk_idx2 == 2)
				{
					if (wk_idx1 == -1)
						wk_idx1 = 0;
					app.scr_hensu[291+wk_idx1] = app.scr_hensu[1395];
				}
			}

			gctrl_char_view_change(app,app.scr_hensu[1395]);
			app.cptDrw |= 2;
			app.plyIdx = (sbyte)app.scr_hensu[1395];
			app.mag_atk_cnt = 0;

			app.not_mag_cnt = 0;
			app.ply_hit_mst = 0;
			app.ply_jmp_cnt = 0;

			// If either character's saved position lies outside the scroll area, next_sroll_init
			// is set to 3.
			if (scroll_area_chk(app,
				app.scr_hensu[1408], app.scr_hensu[1410]) == 0 ||
				scroll_area_chk(app,
				app.scr_hensu[1409], app.scr_hensu[1411]) == 0)
			{
				app.next_sroll_init = 3;
			}
		}
	}

	/// <summary>
	/// Both ranges include the minimum and exclude the maximum; e.g. with min 0 and max 320, x 319
	/// is inside and 320 is not.
	/// </summary>
	private int
	scroll_area_chk(gameSystem.GameLib app,
		int x, int y
	)
	{
		if (x >= app.scr_min_x && x < app.scr_max_x &&
			y >= app.scr_min_y && y < app.scr_max_y)
		{
			return (1);
		}
		return (0);
	}
	
	private void ply_trace(gameSystem.GameLib app)
	{
	}

	/// <summary>
	/// Resets the NPC companion to none, with image 0 and facing 3.
	/// </summary>
	private void ply_npc_init(
		gameSystem.GameLib app
	)
	{
		app.ply_npc_num = 0;
		app.ply_npc_img = 0;
		app.ply_npc_muki = 3;
	}

	/// <summary>
	/// Returns ply_npc_num only when scr_hensu[1399] is positive and equals ply_npc_img and the
	/// number is positive; otherwise it returns 0. ply_npc_chk applies the same test and returns 1
	/// or 0.
	/// </summary>
	private int
	ply_npc_get(
		gameSystem.GameLib app
	)
	{
		int wk_num = 0;
		if (app.scr_hensu[1399] > 0 && app.ply_npc_num > 0
			&& app.scr_hensu[1399] == app.ply_npc_img)
		{
			wk_num = app.ply_npc_num;
		}
		return (wk_num);
	}

	private int
	ply_npc_chk(
		gameSystem.GameLib app
	)
	{
		int wk_num = 0;
		if (app.scr_hensu[1399] > 0 && app.ply_npc_num > 0
			&& app.scr_hensu[1399] == app.ply_npc_img)
		{
			wk_num = 1;
		}
		return (wk_num);
	}

	/// <summary>
	/// Returns 1 when an NPC companion is present and either bit 2 of the key flags is clear or the
	/// player is character 0.
	/// </summary>
	private int
	ply_npc_act_chk(
		gameSystem.GameLib app
	)
	{
		int ans = 0;
		int ply_npc_num;

		ply_npc_num = ply_npc_get(app);
		if (ply_npc_num > 0)
		{
			if ((app.scr_hensu[1394] & 2) == 0 || app.plyIdx == 0)
			{
				ans = 1;
			}
		}

		return (ans);
	}

	/// <summary>
	/// Measures between the two box centres, each taken as object position plus half the size with
	/// integer division. Mode 0 uses sub_dis_get and any other mode uses sub_dis_get_light.
	/// </summary>
	private int
	chr_dis_get(
		gameSystem.GameLib app,
		int num1, int num2,
		int mod
	)
	{
		int a;
		int b;
		int d;

		a = app.gchr_object_x[num1] + (app.gchr_atr_size_x[num1]/2);
		b = app.gchr_object_y[num1] + (app.gchr_atr_size_y[num1]/2);
		if (mod == 0)
		{
			d = sub_dis_get(app,
				a, b,
				app.gchr_object_x[num2] + (app.gchr_atr_size_x[num2]/2),
				app.gchr_object_y[num2] + (app.gchr_atr_size_y[num2]/2)
				);
		}
		else
		{
			d = sub_dis_get_light(app,
				a, b,
				app.gchr_object_x[num2] + (app.gchr_atr_size_x[num2]/2),
				app.gchr_object_y[num2] + (app.gchr_atr_size_y[num2]/2)
				);
		}
		return (d);
	}
	
	/// <summary>
	/// Widens num's inclusive box by siz on the side chosen by vec. 0 uses the max-x edge, 1 the
	/// min-y edge, 2 min-x, 3 max-y, 4 to 7 the four corner pairs, and any other value all four
	/// sides.
	/// </summary>
	private int
	chr_wid_range_chk(
		gameSystem.GameLib app,
		int num,
		int trg,
		int vec,
		int siz
	)
	{
		int sx;
		int sy;
		int dx;
		int dy;

		sx = app.gchr_x[num];
		sy = app.gchr_y[num];
		dx = app.gchr_x[num] + (app.gchr_atr_size_x[num]-1);
		dy = app.gchr_y[num] + (app.gchr_atr_size_y[num]-1);

		if (vec == 0)
		{
			dx += siz;
		}
		else if (vec == 1)
		{
			sy -= siz;
		}
		else if (vec == 2)
		{
			sx -= siz;
		}
		else if (vec == 3)
		{
			dy += siz;
		}
		else if (vec == 4)
		{
			dx += siz;
			sy -= siz;
		}
		else if (vec == 5)
		{
			sx -= siz;
			sy -= siz;
		}
		else if (vec == 6)
		{
			sx -= siz;
			dy += siz;
		}
		else if (vec == 7)
		{
			dx += siz;
			dy += siz;
		}
		else
		{
			sx -= siz;
			sy -= siz;
			dx += siz;
			dy += siz;
		}

		int tx1 = app.gchr_x[trg];
		int ty1 = app.gchr_y[trg];
		int tx2 = app.gchr_x[trg]+(app.gchr_atr_size_x[trg]-1);
		int ty2 = app.gchr_y[trg]+(app.gchr_atr_size_y[trg]-1);

		// The comparisons are strict, so boxes that share only an edge pixel do not overlap; e.g.
		// x 0..15 against x 15..30 returns 0.
		if (sx < tx2 && dx > tx1 && sy < ty2 && dy > ty1)
		{
			return (1);
		}

		return (0);
	}
}
