public partial class gameSystem {

	/// <summary>
	/// Picks a random value from 0 to rmax-1 with srnd and stores it in scr_flg (typ 0, as sbyte)
	/// or scr_hensu (any other typ, as short) at ridx. It draws again while the result equals rnot.
	/// An index outside 0 to 1999 leaves both arrays untouched.
	/// </summary>
	private void flg_hen_rnd_set(GameLib app, int typ, int ridx, int rmax, int rnot) {
		int ret;

		// Both branches accept the same index range, 0 to 1999.
		int LV_ERROR = 0;
		if (typ == 0) {
			if ((ridx < 0) || (ridx >= 2000)) {
				LV_ERROR = 1;
			}
		} else {
			if ((ridx < 0) || (ridx >= 2000)) {
				LV_ERROR = 1;
			}
		}
		if (LV_ERROR == 0) {
			// A zero or negative rmax becomes 1, so the modulo below never divides by zero.
			if (rmax <= 0) {
				rmax = 1;
			}
			// With rmax 1 the only result is 0, so excluding 0 would loop forever; -1 disables the
			// exclusion.
			if ((rmax == 1) && (rnot == 0)) {
				rnot = -1;
			}
			// rnot -2 means "anything but the current value". A flag is read as 0-255 and a
			// variable as 0-65535. For example, a flag holding -1 reads as 255 and so never blocks
			// a result when rmax is below 256.
			if (rnot == -2) {
				if (typ == 0) {
					rnot = app.scr_flg[ridx] & 255;
				} else {
					rnot = app.scr_hensu[ridx] & 65535;
				}
				// The same endless-loop guard is applied again, because the value read from the
				// array may be 0.
				if ((rmax == 1) && (rnot == 0)) {
					rnot = -1;
				}
			}
			// With rmax 3 and rnot 1, only 0 or 2 can leave this loop.
			do {
				ret = srnd(app) % rmax;
			} while (ret == rnot);
			if (typ == 0) {
				app.scr_flg[ridx] = ((sbyte)(ret));
			} else {
				app.scr_hensu[ridx] = ((short)(ret));
			}
		}
	}


	//msg_cmd_strのチェックしている
	private void msg_cmd_str_chk(GameLib app) {
		// Branches on the command name that msg_cmd_get stored, and reads its numeric arguments
		// from msg_num (msg_num_cnt of them). scr_hensu[269..274] act as a six-slot list of
		// character ids, and a negative entry marks an empty slot.
		int i, i1, i2, j, k, f;
		if ("yad" == app.msg_cmd_str) {
			// Runs only while scr_yad_flg is 0, then sets it to 1, so a repeated command does
			// nothing.
			if (app.scr_yad_flg == 0) {
				// With just one argument, every filled slot is processed; otherwise only the ids
				// listed in msg_num[1] onward are processed.
				if (app.msg_num_cnt == 1) {
					for (i = 0; i < 6; i++) {
						k = app.scr_hensu[(269 + i) / 1];
						if (k >= 0) {
							// Slot 394+id becomes the sum of 402+id, 546+id and 722+id; slot
							// 410+id is built the same way from 418, 554 and 730.
							app.scr_hensu[394 + k] = ((short)(app.scr_hensu[402 + k] + app.scr_hensu[546 + k] + app.scr_hensu[722 + k]));
							app.scr_hensu[410 + k] = ((short)(app.scr_hensu[418 + k] + app.scr_hensu[554 + k] + app.scr_hensu[730 + k]));
							// The 32768 mask keeps only the top bit of the short. For example,
							// 0x8005 becomes 0x8000.
							app.scr_hensu[864 + k] &= ((short)(f = 32768));
						}
					}
				} else {
					for (j = 1; j < app.msg_num_cnt; j++) {
						for (i = 0; i < 6; i++) {
							k = app.scr_hensu[(269 + i) / 1];
							if (k >= 0) {
								if (k == app.msg_num[j]) {
									app.scr_hensu[394 + k] = ((short)(app.scr_hensu[402 + k] + app.scr_hensu[546 + k] + app.scr_hensu[722 + k]));
									app.scr_hensu[410 + k] = ((short)(app.scr_hensu[418 + k] + app.scr_hensu[554 + k] + app.scr_hensu[730 + k]));
									app.scr_hensu[864 + k] &= ((short)(f = 32768));
								}
							}
						}
					}
				}
				app.scr_yad_flg = 1;
			}
		} else if ("cof" == app.msg_cmd_str) {
			// Finds msg_num[0] in the list; i stays 6 if it is absent.
			for (i = 0; i < 6; i++) {
				if (app.scr_hensu[(269 + i) / 1] == app.msg_num[0]) {
					break;
				}
			}
			if (i < 6) {
				// Shifts the later entries one slot left over the removed id, then marks the last
				// slot empty.
				for (; i < 5; i++) {
					app.scr_hensu[(269 + i) / 1] = app.scr_hensu[(269 + i + 1) / 1];
				}
				app.scr_hensu[(269 + i) / 1] = -1;
				j = 0;
				// Counts the leading filled slots whose 394+id value is 0 or less. If every filled
				// slot counts (i equals j), the first member's value is raised to 1. Example: list
				// 3,5 with both values 0 gives i=2, j=2, so scr_hensu[397] becomes 1.
				for (i = 0; i < 5; i++) {
					if (app.scr_hensu[(269 + i) / 1] < 0) {
						break;
					}
					if (app.scr_hensu[394 + app.scr_hensu[(269 + i) / 1]] <= 0) {
						j++;
					}
				}
				if (i == j) {
					app.scr_hensu[394 + app.scr_hensu[269]] = 1;
				}
			}
		} else if ("con" == app.msg_cmd_str) {
			// Stops at the first empty slot. If the id is already listed, i is forced to 6 so
			// nothing is added.
			for (i = 0; i < 6; i++) {
				if (app.scr_hensu[(269 + i) / 1] == app.msg_num[0]) {
					i = 6; break;
				}
				if (app.scr_hensu[(269 + i) / 1] < 0) {
					break;
				}
			}
			if (i < 6) {
				// Each id has an entry in three tables based at 514, 522 and 530. A nonnegative
				// entry whose held count, from get_have_item_num, exceeds 99 is passed to
				// item_chk.
				int[/*3*/] i_tbl = {(514), (522), (530)};
				app.scr_hensu[(269 + i) / 1] = ((short)(app.msg_num[0]));
				for (i = 0; i < 3; i++) {
					if (app.scr_hensu[(i_tbl[i] + app.msg_num[0]) / 1] >= 0) {
						if (get_have_item_num(app, app.scr_hensu[(i_tbl[i] + app.msg_num[0]) / 1], 0) > 99) {
							item_chk(app, app.scr_hensu[(i_tbl[i] + app.msg_num[0]) / 1], 0);
						}
					}
				}
			}
		} else if ("psav" == app.msg_cmd_str) {
			// Argument 0 saves the six list ids and each member's 538+id value into scr_flg from
			// KEY_DIR_29 and KEY_DIR_ASTER, plus slot 1000 into 1073. Argument 1 copies them back.
			// The saved values are narrowed to sbyte.
			if (app.msg_num[0] == 0) {
				for (i = 0; i < 6; i++) {
					app.scr_flg[KEY_DIR_29 + i] = ((sbyte)(app.scr_hensu[269 + i]));
					if (app.scr_hensu[(269 + i) / 1] >= 0) {
						app.scr_flg[KEY_DIR_ASTER + i] = ((sbyte)(app.scr_hensu[(538 + app.scr_hensu[(269 + i) / 1]) / 1]));
					}
				}
				app.scr_hensu[1073] = app.scr_hensu[1000];
			} else if (app.msg_num[0] == 1) {
				for (i = 0; i < 6; i++) {
					app.scr_hensu[(269 + i) / 1] = app.scr_flg[KEY_DIR_29 + i];
					if (app.scr_hensu[(269 + i) / 1] >= 0) {
						app.scr_hensu[(538 + app.scr_hensu[(269 + i) / 1]) / 1] = app.scr_flg[KEY_DIR_ASTER + i];
					}
				}
				app.scr_hensu[1000] = app.scr_hensu[1073];
			}
		} else if ("cset" == app.msg_cmd_str) {
			// Values below 8 are used directly as the character id; anything else uses the first
			// list slot.
			if (app.msg_num[0] < 8) {
				app.image_ptn[1] = get_ply_ptn(app, app.msg_num[0]);
			} else {
				app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
			}
		} else if ("vlock" == app.msg_cmd_str) {
			// Any argument that differs from the current flag toggles it. Switching on copies
			// scr_x and scr_y into both the view and view-target positions.
			if (app.scr_flg[KEY_DIR_1] != ((sbyte)(app.msg_num[0]))) {
				if (app.scr_flg[KEY_DIR_1] == 0) {
					app.scr_flg[KEY_DIR_1] = 1; app.view_x = app.view_object_x = app.scr_x; app.view_y = app.view_object_y = app.scr_y;
				} else {
					app.scr_flg[KEY_DIR_1] = 0;
				}
			}
		} else if ("vchar" == app.msg_cmd_str) {
			// msg_num[1] picks the view slot (default 0). Nothing happens if slot 291+i already
			// follows character msg_num[0].
			i = 0;
			if (app.msg_num_cnt >= 2) {
				i = app.msg_num[1];
			}
			if (app.scr_hensu[(291 + i) / 1] != ((short)(app.msg_num[0]))) {
				j = app.msg_num[0];
				// Positions the map on the character, then records the resulting scroll and
				// mini-map scroll values for this view slot before saving the id and setting the
				// stop bounds.
				gctrl_map_stop_set(app, app.gchr_x[j], app.gchr_y[j]); gctrl_scroll_base_pos_get(app, app.gchr_x[j], app.gchr_y[j]);
				app.v2_scr_x[i] = app.scr_x; app.v2_scr_y[i] = app.scr_y;
				app.v2_mini_scr_x[i] = app.mini_scr_x; app.v2_mini_scr_y[i] = app.mini_scr_y;
				app.scr_hensu[291 + i] = ((short)(j));
				v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
			}
		} else if ("lset" == app.msg_cmd_str) {
			// msg_num[0] is a character id below 8, msg_num[1] the mode and msg_num[2] the value.
			// Mode 0 takes the highest level (738+id) among the character and the list members.
			// Only if that is above the character's own level does it add the value, capped at 98.
			// Example: own 10, party best 15, value 2 gives 17. Mode 1 copies character
			// msg_num[2]'s level, and any other mode uses value-1. A result of -1 means no change.
			if (app.msg_num[0] < 8) {
				i1 = app.msg_num[2];
				if (app.msg_num[1] == 0) {
					k = app.scr_hensu[738 + app.msg_num[0] ];
					for (i=0;i<6;i++) {
						if (app.scr_hensu[269 + i] >= 0) {
							if (k < app.scr_hensu[738 + app.scr_hensu[269 + i] ]) {
								k = app.scr_hensu[738 + app.scr_hensu[269 + i] ];
							}
						}
					}
					if (k > app.scr_hensu[738 + app.msg_num[0]]) {//既存のレベルより高いかどうかのチェック
						k += i1;
						if (k <= app.scr_hensu[738 + app.msg_num[0]]) {
							k = -1;
						} else if (k >= 98) {
							k=98;
						}
						i1 = k;
					} else {
						i1 = -1;
					}
				} else if (app.msg_num[1] == 1) {
					i1 = app.scr_hensu[738 + i1];
					if (i1 < app.scr_hensu[738 + app.msg_num[0]]) {
						i1 = -1;
					}
				} else {
					i1--;
					if (i1 < app.scr_hensu[738 + app.msg_num[0]]) {
						i1 = -1;
					}
				}
				// A level is only ever raised or kept. The list slot found, or 6 when the
				// character is not listed, goes to magic_master_chk.
				if (i1 >= 0) {
					app.scr_hensu[738 + app.msg_num[0]] = ((short)(i1));
					lvup_dat_set(app, app.msg_num[0], 2);
					for (i = 0; i < 6; i++) {
						if (app.scr_hensu[(269 + i) / 1] == app.msg_num[0]) {
							break;
						}
					}
					magic_master_chk(app, i, 0);
				}
			}
		} else if ("ydplt" == app.msg_cmd_str) {
			app.yad_plate_flg = ((sbyte)(app.msg_num[0]));
		} else if ("mwin" == app.msg_cmd_str) {
			if (app.scr_msg_disp_up_flg != app.msg_num[0]) {
				app.scr_msg_disp_up_flg = ((sbyte)(app.msg_num[0]));
			}
		} else if ("mbit" == app.msg_cmd_str) {
			// Passes bit msg_num[0] of the three-word field at 312 to sint_bit_set with value 1.
			sint_bit_set(app, app.scr_hensu, 312, 3, 0 + app.msg_num[0], 1);
		} else if ("clrsav" == app.msg_cmd_str) {
			// Runs only while mes_clear_save_flg is 0 and sets it to 1, so a later clrsav or tksav
			// is skipped. Copies the first 2000 flags and variables into the mem arrays,
			// recomputes the 394/410 sums and the 864 mask for ids 0 to 4 in the copy, then
			// overwrites fixed slots.
			if (app.mes_clear_save_flg == 0) {
				for (i = 0; i < 0x7d0; i++) {
					app.mem_flg[i] = app.scr_flg[i];
				}
				for (i = 0; i < 0x7d0; i++) {
					app.mem_hensu[i] = app.scr_hensu[i];
				}
				for (i = 0; i < 5; i++) {
					app.mem_hensu[394 + i] = ((short)(app.mem_hensu[402 + i] + app.mem_hensu[546 + i] + app.mem_hensu[722 + i]));
					app.mem_hensu[410 + i] = ((short)(app.mem_hensu[418 + i] + app.mem_hensu[554 + i] + app.mem_hensu[730 + i]));
					app.mem_hensu[864 + i] &= ((short)(f = 32768));
				}
				app.mem_hensu[3] = 0;
				app.mem_hensu[0] = 0;
				app.mem_hensu[2] = 0;
				app.mem_flg[KEY_DIR_24] = 0;
				app.mem_hensu[10] = 200;
				app.mem_hensu[11] = 200;
				app.mem_hensu[7] = + ((1));
				app.mem_hensu[294] = + ((9420));
				app.mem_hensu[295] = + ((3480));
				app.mem_hensu[1110] = + ((1));
				app.mem_hensu[90] = + ((1));
				app.mes_clear_save_flg = + ((1));
			}
		} else if ("tksav" == app.msg_cmd_str) {
			// The same one-shot copy as clrsav, but without recomputing the sums and with
			// different fixed values.
			if (app.mes_clear_save_flg == 0) {
				for (i = 0; i < 0x7d0; i++) {
					app.mem_flg[i] = ((app.scr_flg[i]));
				}
				for (i = 0; i < 0x7d0; i++) {
					app.mem_hensu[i] = ((app.scr_hensu[i]));
				}
				app.mem_hensu[3] = + ((0));
				app.mem_hensu[0] = + ((0));
				app.mem_hensu[2] = + ((0));
				app.mem_flg[KEY_DIR_24] = + ((0));
				app.mem_hensu[10] = + ((200));
				app.mem_hensu[11] = + ((200));
				app.mem_hensu[7] = + ((1));
				app.mem_hensu[294] = + ((1620));
				app.mem_hensu[295] = + ((1380));
				app.mem_hensu[1110] = + ((0));
				app.mes_clear_save_flg = + ((1));
			}
		} else if ("sklset" == app.msg_cmd_str) {
			// Sets bit msg_num[1]+1 in the KEY_DIR_3-word block of character msg_num[0] at 602
			// onward, only when sint_bit_get reports it clear.
			if (sint_bit_get(app, app.scr_hensu, 602 + (app.msg_num[0] * KEY_DIR_3), KEY_DIR_3, app.msg_num[1] + 1) == 0) {
				sint_bit_set(app, app.scr_hensu, 602 + (app.msg_num[0] * KEY_DIR_3), KEY_DIR_3, app.msg_num[1] + 1, 1);
			}
		} else if ("equ_set" == app.msg_cmd_str) {
			i = app.msg_num[0];
			if (i < 8) {
				i2 = app.msg_num[2];
				// Argument 1 maps to equipment kind 0, argument 2 to kind 1, and anything else to
				// kind 2.
				if (app.msg_num[1] == 1) {
					j = 0;
				} else if (app.msg_num[1] == 2) {
					j = 1;
				} else {
					j = 2;
				}
				// 9999 is passed on as-is with item -1. Any other value becomes
				// item_base_tbl[msg_num[1]] plus msg_num[2].
				if (i2 != 9999) {
					i2 = item_base_tbl[app.msg_num[1]] + app.msg_num[2];
					item_soubi(app, j, -1, i, i2, 0);
				} else {
					item_soubi(app, j, i2, i, -1, 0);
				}
			}
		} else if ("msg_up" == app.msg_cmd_str) {
			app.scr_msg_up_flg = 1;
		} else if ("half" == app.msg_cmd_str) {
			// Updates when the flag differs, or when a nonzero flag's stored value at 262 differs
			// from msg_num[1] according to sint_cmp. The value is stored only while the flag is
			// nonzero.
			if ((app.scr_flg[KEY_DIR_MAX] != app.msg_num[0]) || ((app.msg_num[0] >= 1) && (sint_cmp(app, app.scr_hensu, 262, app.msg_num[1]) != 0))) {
			app.scr_flg[KEY_DIR_MAX] = ((sbyte)(app.msg_num[0]));
				if (app.scr_flg[KEY_DIR_MAX] != 0) {
					sint_set(app, app.scr_hensu, 262, app.msg_num[1]);
				}
			}
		} else if ("win_put" == app.msg_cmd_str) {
			if (app.scr_msg_win_put_flg != app.msg_num[0]) {
				app.scr_msg_win_put_flg = ((sbyte)(app.msg_num[0]));
			}
		} else if ("sh_msg" == app.msg_cmd_str) {
			// Switching on sets not_flip_cnt to 2. While the flag is on, every call sets
			// scr_msg_put_cnt to scr_msg_cnt_max.
			if (app.scr_msg_shop_msg_flg != ((sbyte)(app.msg_num[0]))) {
				app.scr_msg_shop_msg_flg = ((sbyte)(app.msg_num[0]));
				if (app.scr_msg_shop_msg_flg != 0) {
					app.not_flip_cnt = + ((2));
				}
			}
			if (app.scr_msg_shop_msg_flg != 0) {
				app.scr_msg_put_cnt = ((app.scr_msg_cnt_max));
			}

		} else if ("enc_lok" == app.msg_cmd_str) {
			if (app.scr_hensu[1088] != app.msg_num[0]) {
				app.scr_hensu[1088] = ((short)(app.msg_num[0]));
			}
		} else if ("tre_lok" == app.msg_cmd_str) {
			if (app.scr_hensu[1089] != app.msg_num[0]) {
				app.scr_hensu[1089] = ((short)(app.msg_num[0]));
			}
		} else if ("escnum" == app.msg_cmd_str) {
			if (app.scr_hensu[268] != app.msg_num[0]) {
				app.scr_hensu[268] = ((short)(app.msg_num[0]));
			}
		} else if ("b_off" == app.msg_cmd_str) {
			// Acts only while the KEY_DIR_25 flag is set. It stores the player's position in slots
			// 95 and 96 and rebuilds the player pattern from the first list slot.
			if (app.scr_flg[KEY_DIR_25] != 0) {
				app.scr_flg[KEY_DIR_25] = + ((0));
				app.scr_flg[65] = + ((1));
				app.scr_hensu[95] = app.gchr_x[app.plyIdx]; app.scr_hensu[96] = app.gchr_y[app.plyIdx];
				app.scr_flg[KEY_DIR_19] = + ((2));
				app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]); app.chrMakChk = ((true));
			}
		} else if ("fuki" == app.msg_cmd_str) {
			// mes_fuki_bit records which fuki commands in the current sequence have already run,
			// indexed by mes_fuki_cnt. A repeated one is skipped, but the test shifts by the full
			// count while the set masks the count with KEY_DIR_19. Target indices of 150 or more
			// are not written, yet they still advance the count.
			if ((app.mes_fuki_bit & (1 << app.mes_fuki_cnt)) == 0) {
				j = app.msg_num[0];
				if (j < 150) {
					app.gchr_fuk[j] = ((sbyte)(app.msg_num[1]));
					app.gchr_fuk_mode[j] = ((sbyte)(app.msg_num[2]));
					app.gchr_fuk_move_cnt[j] = + ((KEY_DIR_0));
				}
				app.mes_fuki_bit |= (1 << (app.mes_fuki_cnt & KEY_DIR_19));
				app.mes_fuki_cnt++;
			}
		} else if ("mckl" == app.msg_cmd_str) {
			// Acts only if moving characters exist and move_chr_chk finds this one. It stops the
			// character, snaps its target position to its current one and resets any height
			// offset.
			if ((app.move_chr_cnt > 0) && (move_chr_chk(app, app.msg_num[0]) != -1)) {
				if (app.move_aft_eve == app.msg_num[0]) {
					app.move_aft_eve = + ((-1));
				}
				move_chr_kill(app, app.msg_num[0]);
				if (app.gchr_object_x[app.msg_num[0]] != app.gchr_x[app.msg_num[0]]) {
					app.gchr_object_x[app.msg_num[0]] = ((app.gchr_x[app.msg_num[0]]));
				}
				if (app.gchr_object_y[app.msg_num[0]] != app.gchr_y[app.msg_num[0]]) {
					app.gchr_object_y[app.msg_num[0]] = ((app.gchr_y[app.msg_num[0]]));
				}
				if (app.gchr_old_z[app.msg_num[0]] != 0) {
					app.gchr_old_z[app.msg_num[0]] = 0; app.gchr_z[app.msg_num[0]] = 0;
					app.gchr_object_z[app.msg_num[0]] = ((app.gchr_make_z[app.msg_num[0]]));
				}
			}
		} else if ("mycs" == app.msg_cmd_str) {
			// Registers only when mov_yuka_ctrl_idx_get reports -1; mycc removes only when it
			// reports an index.
			if (mov_yuka_ctrl_idx_get(app, app.msg_num[0]) == -1) {
				mov_yuka_ctrl_chr_set(app, app.msg_num[0]);
			}
		} else if ("mycc" == app.msg_cmd_str) {
			if (mov_yuka_ctrl_idx_get(app, app.msg_num[0]) != -1) {
				mov_yuka_ctrl_chr_clr(app, app.msg_num[0]);
			}
		} else if ("msg_f_pos" == app.msg_cmd_str) {
			// An x above 240 cancels the speech-bubble position instead of storing it.
			if (app.msg_num[0] > 240) {
				app.scr_msg_fuki_cancel_flg = + ((1));
			} else {
				app.scr_msg_fuki_cancel_flg = + ((0));
				app.scr_msg_fuki_pos_x = ((short)(app.msg_num[0]));
			}
		} else if ("ptrst" == app.msg_cmd_str) {
			// Copies character msg_num[1]'s pattern counter to character msg_num[0].
			app.gchr_ptn_cnt[app.msg_num[0]] = ((app.gchr_ptn_cnt[app.msg_num[1]]));
		}
	}

	private void scr_snd_req(GameLib app, int track, int num) {
		// On track 0, number 99 stores the current bgm_no in bk_bgm and stops the music, and 98
		// requests that stored number again. Any other number is played, and in gamPha 10 it also
		// sets slot 259 to 99. Track 1 uses snd_req_sub mode 1; every other track uses mode 3.
		if (track == 0) {
			if (num == 99) {
				app.bk_bgm = ((shared_data.bgm_no));
				bgm_stop(app);
			} else if (num == 98) {
				bgm_req(app, app.bk_bgm);
			} else {
				bgm_req(app, num);
				if (app.gamPha == 10) {
					app.scr_hensu[259] = + ((99));
				}
			}
		} else if (track == 1) {
			snd_req_sub(app, num, 1);
		} else {
			snd_req_sub(app, num, 3);
		}
	}

	private void hen_calc_chk(GameLib app, int idx) {
		int i = idx;
		// Only index 289 is handled. A nonzero slot 257 acts as a one-shot request: slot 289
		// receives srnd modulo that value, and 257 is reset to 0.
		switch (i) {
			case 289:
				if (app.scr_hensu[257] != 0) {
					app.scr_hensu[289] = ((short)(srnd(app) % app.scr_hensu[257]));
					app.scr_hensu[257] = + ((0));
				}
				break;
		}
	}

	//メッセージコマンドをスクリプトから得る
	private void msg_cmd_get(GameLib app, string str, int idx, string end) {
		// Parses "name=n1,n2,...X" from idx. The text before '=' becomes msg_cmd_str, and each
		// number ends at a character in end. A ',' continues; any other end character stops.
		// Example: "fuki=3,1,0;" with end ",;" gives "fuki", msg_num 3,1,0, a count of 3,
		// str_end_cod ';' and str_num_idx just past the ';'.
		string wk_str;
		int i;
		int j = idx, i2, i3, krt, row, len;
		char  ch, ch2, flg = '\0';
		app.str_end_cod = '\0';
		app.msg_num_cnt = 0;
		len = str.Length;
		for (; idx < len; idx++) {
			ch = str[idx];
			// A second '=' ends parsing immediately.
			if (ch == '=') {
				if (flg == 0) {
					app.msg_cmd_str = str.Substring(j, idx - j);
					j = idx + 1;
					flg = '\u0001';
				} else {
					return;
				}
			}
			// end(,:; など次の文字でループ
			row = end.Length;
			for (i = 0; i < row; i++) {
				if (ch == end[i]) {
					wk_str = str.Substring(j, 2);
					if (wk_str == "0x") {
						// 16進数
						krt = 0;
						// The '0' and 'x' of the prefix are not hex digits here, so each adds 0.
						// For example, "0x1F" yields 31.
						for (i3 = j; i3 < idx; i3++) {
							ch2 = str[i3];
							i2 = 0;
							if ((ch2 >= '0') && (ch2 <= '9')) {
								i2 = ch2 - '0';
							} else if ((ch2 >= 'A') && (ch2 <= 'F')) {
								i2 = ch2 - 'A' + 10;
							} else if ((ch2 >= 'a') && (ch2 <= 'f')) {
								i2 = ch2 - 'a' + 10;
							}
							krt *= 16;
							krt += i2;
						}
					} else {
						// 通常
						try {
							// A field that does not parse as an integer, such as an empty one, is
							// stored as 0.
							krt = int.Parse(str.Substring(j, idx - j));
						} catch (System.Exception ignored) {
							krt = 0;
						}
					}
					// These are updated after every number, so the caller sees the position and
					// delimiter of the last one read.
					app.str_num_idx = idx + 1;
					app.str_end_cod = ch;
					app.msg_num[app.msg_num_cnt] = krt;
					app.msg_num_cnt++;
					if (ch == ',') {
						j = idx + 1;
					} else {
						return;
					}
				}
			}
		}
	}

	//数字を得る区切り文字あるまで
	private int str_num_get(GameLib app, string str, int idx, string end) {
		// Reads one number from idx up to any end character and returns it, or 0 with str_end_cod
		// '\0' if no delimiter follows. A leading '+' is skipped, and a leading apostrophe selects
		// hex. str_num_idx is left past the delimiter.
		string wk_str;
		int i, i2, krt, krt2, krt3, tkn1, tkn2, len, endLen;
		char tkn;
		string tkn0 = "";
		len = str.Length;
		endLen = end.Length;
		if (idx < len) {
			if (str[idx] == '+') {
				idx++;
			}
		}
		krt3 = idx;
		app.str_end_cod = '\0';
		tkn1 = 0;
		app.str_num_dec = 0;
		app.str_num_car = 10;
		if (idx < len) {
			if (str[idx] == '\'') {
				//十六進
				app.str_num_car = 16;
				idx++;
			}
		}
		tkn0 = str;
		for (; idx < len; idx++) {
			tkn = tkn0[idx];
			for (i = 0; i < endLen; i++) {
				// '.' always acts as a separator, whether or not end contains it.
				if ((tkn == end[i]) || (tkn == '.')) {
					wk_str = str.Substring(krt3, 2);
					// krt3 still points at any apostrophe, which is not a hex digit and so adds 0.
					if ((wk_str == "0x") || (app.str_num_car == 16)) {
						// 16進数
						app.str_num_car = 16;
						krt2 = 0;
						for (i2 = krt3; i2 < idx; i2++) {
							tkn2 = tkn0[i2];
							krt = 0;
							if ((tkn2 >= '0') && (tkn2 <= '9')) {
								krt = tkn2 - '0';
							} else if ((tkn2 >= 'A') && (tkn2 <= 'F')) {
								krt = tkn2 - 'A' + 10;
							} else if ((tkn2 >= 'a') && (tkn2 <= 'f')) {
								krt = tkn2 - 'a' + 10;
							}
							krt2 *= 16;
							krt2 += krt;
						}
					} else {
						// 通常
						try {
							krt2 = (int)int.Parse(str.Substring(krt3, idx - krt3));
						} catch (System.Exception ignored) {
							krt2 = 0;
						}
					}
					
					// At '.', the integer part is kept in tkn1, and parsing restarts after the dot
					// as the fraction.
					if (tkn == '.') {
						tkn1 = krt2;
						krt3 = idx + 1;
						app.str_num_dec = 1;
						break;
					}
					
					// Returns the integer part, puts the fraction digits in str_num_dec and sets
					// str_num_car to the base raised to the number of fraction digits. Example:
					// "1.25;" returns 1 with str_num_dec 25 and str_num_car 100, so the value is 1
					// + 25/100.
					if (app.str_num_dec != 0) {
						app.str_num_dec = krt2;
						krt2 = tkn1;
						krt = app.str_num_car;
						for (i2 = krt3 + 1; i2 < idx; i2++) {
							krt *= app.str_num_car;
						}
						app.str_num_car = krt;
					}
					app.str_num_idx = idx + 1;
					app.str_end_cod = tkn;
					return krt2;
				}
			}
		}
		return 0;
	}
	//スクリプトからテキスト描画
	private void code_string_draw(GameLib app, string str, int x, int y, int col, int cen, int bold) {
		// Nothing is drawn while scr_msg_wait is 4. During a voice request, colour 0 is drawn as
		// colour 15.
		if (app.scr_msg_wait == 4) {
			return;
		}
		if ((app.scr_voice_req_flg != 0) && (col == 0)) {
			col = 15;
		}
		__setColor(app, col_tbl[col]);
		// Colour 3 forces style 3 and colour 2 forces style 4, whatever bold was passed.
		if (col == 3) {
			bold = 3;
		} else if (col == 2) {
			bold = 4;
		}
		if (bold == 0) {
			if (cen != 0) {
				drawStringCenter(str, x, y);
			} else {
				_drawString(str, x, y);
			}
		} else if ((bold == 2) || (bold == 3) || (bold == 4)) {
			if (bold == 2) {
				__setColor(app, 16773542);
			}
			if (bold == 3) {
				setHutiColor(app, 0);
			} else if (bold == 4) {
				setHutiColor(app, 0);
			} else {
				setHutiColor(app, 16738052);
			}
			if (cen != 0) {
				drawString_sub(app, str, x, y, 5);
			} else {
				drawString_sub(app, str, x, y, 4);
			}
		} else {
			if (cen != 0) {
				drawString_sub(app, str, x, y, 3);
			} else {
				drawString_sub(app, str, x, y, 2);
			}
		}
	}
	//キャラクターを生成
	private void char_make_ctrl(GameLib app) {
		// makFlgIdx[n] is a byte-code offset describing event character n, and 0 means the
		// character should not exist.
		app.eveChrCnt = ((app.makFlgCnt));
		{
			int chkIdx;
			int i3 = 0;
			for (; i3 < app.eveChrCnt; i3++) {
				chkIdx = + ((app.makFlgIdx[i3]));
				short i = ((short)(i3));
				// An existing character whose offset is 0 is removed. Its flag and hit area are
				// cleared, the map is redrawn, and the mini-map is updated for type 12. Move type
				// 5 also frees its fixed floor.
				if ((app.gchr_flg[i] & 1) != 0) {
					if (chkIdx == 0) {
						app.gchr_flg[i] = + ((0));
						set_hit_atr(app, app.gchr_old_x[i], app.gchr_old_y[i], app.gchr_atr_size_x[i], app.gchr_atr_size_y[i], false);
						app.map_rewrite_flg = + ((1));
						if (app.gchr_char_type[i] == 12) {
							mini_map_point_set(app, app.gchr_x[i], app.gchr_y[i], app.gchr_atr_size_x[i], app.gchr_atr_size_y[i], 1);
						}
						if (app.gchr_move_type[i] == 5) {
							kotei_flo_free(app, i);
						}
					}
				} else if (chkIdx != 0) {
					// A missing character with an offset is built from bytes offset+1 to +15. Byte
					// 3 is split into its high and low nibbles, so 0x5A gives 5 and 10. Bytes 14
					// and 13 are passed in that order.
					sbyte xyy;
					xyy = ((sbyte)(get_byte_code(app, chkIdx + 3)));
					gchr_Chara(app, i3, (short)(get_byte_code(app, chkIdx + 4)), (short)(get_byte_code(app, chkIdx + 5)), (sbyte)(get_byte_code(app, chkIdx + 1)), (sbyte)(get_byte_code(app, chkIdx + 2)), (sbyte)((int)(((xyy & 255) >> 4)) & 15),
						(sbyte)(((xyy & 255) & 15)), (short)(get_byte_code(app, chkIdx + 6)), (short)(get_byte_code(app, chkIdx + 7)), (short)(get_byte_code(app, chkIdx + 8)), (short)(get_byte_code(app, chkIdx + 9)), (short)(get_byte_code(app, chkIdx + 10)), (sbyte)(get_byte_code(app, chkIdx + 11)), (sbyte)(get_byte_code(app, chkIdx + 12)),
						(sbyte)(get_byte_code(app, chkIdx + 14)), (short)(get_byte_code(app, chkIdx + 13)), (sbyte)(get_byte_code(app, chkIdx + 15)));
				}
			}
		}
		app.con_mst_flg = 0;

		// Warps and sub characters are rebuilt only when there are event characters.
		if (app.eveChrCnt > 0) {
			worp_make_ctrl(app);
			sub_mst_make_ctrl(app);
			sub_obj_make_ctrl(app);
		}
	}
	//ワープに生成
	private void worp_make_ctrl(GameLib app) {
		// Byte-code warps occupy slots 0 to makWorpCnt-1, and the map's own warps follow them.
		app.worp_chr_cnt = ((app.makWorpCnt));
		for (int i = 0; i < app.worp_chr_cnt; i++) {
			int chkIdx = + ((app.makWorpIdx[i]));
			if (app.worp_flg[i] != 0) {
				if (chkIdx == 0) {
					// ワープを消す
					app.worp_flg[i] = + ((0));
					mini_map_point_set(app, app.worp_x[i], app.worp_y[i], app.worp_atr_size_x[i], app.worp_atr_size_y[i], 1);
					if (app.worp_image_num[i] != 0) {
						app.map_rewrite_flg = + ((1));
					}
				}
			} else if (chkIdx != 0) {
				int i1 = (int)(get_byte_code(app, chkIdx + 4));
				int j1 = (int)(get_byte_code(app, chkIdx + 5));
				app.worp_flg[i] = + ((1));
				// Tile coordinates from the byte code are converted to pixels at 60 per tile.
				app.worp_x[i] = ((short)(i1 * 60));
				app.worp_y[i] = ((short)(j1 * 60));
				app.worp_image_num[i] = ((sbyte)(get_byte_code(app, chkIdx + 1)));
				app.worp_muki[i] = ((sbyte)(get_byte_code(app, chkIdx + 2)));
				// The warp height is the low 4 bits of the map height at its tile.
				app.worp_height[i] = ((sbyte)((int)(app.map_dat_height[i1][j1]) & 15));
				app.worp_atr_size_x[i] = ((short)((int)(get_byte_code(app, chkIdx + 6)) * 60));
				app.worp_atr_size_y[i] = ((short)((int)(get_byte_code(app, chkIdx + 7)) * 60));
				int k1 = 0;
				int l1 = 0;
				// Half of (size-1) tiles is added to the destination to centre it. For example, a
				// size of 3 gives 60. Sizes of 0 or 1 clamp to 0.
				k1 = (int)(( (get_byte_code(app, chkIdx + 12) ) - 1) * 60)/2;
				l1 = (int)(((get_byte_code(app, chkIdx + 13) ) - 1) * 60)/2;
				if(k1 < 0)
				{
					k1 = 0;
				}
				if(l1 < 0)
				{
					l1 = 0;
				}
				app.worp_para[i][0] = + ((int)(get_byte_code(app, chkIdx + 8) * 60)+k1);
				app.worp_para[i][1] = + ((int)(get_byte_code(app, chkIdx + 9) * 60)+l1);
				app.worp_para[i][2] = + ((sbyte)(get_byte_code(app, chkIdx + 10)));
				app.worp_para[i][3] = + ((sbyte)(get_byte_code(app, chkIdx + 11)));
				// Byte 11 equal to -49 gives the warp 3 parameters instead of 4.
				if (app.worp_para[i][3] == -49) {
					app.worp_para_cnt[i] = + ((3));
				} else {
					app.worp_para_cnt[i] = + ((4));
				}
				app.worp_map_name[i] = ((sbyte)(get_byte_code(app, chkIdx + 14)));
				app.worp_bit_num[i] = ((sbyte)(get_byte_code(app, chkIdx + 15)));
				if (app.worp_bit_num[i] != 0) {
					mini_map_point_set(app, app.worp_x[i], app.worp_y[i], app.worp_atr_size_x[i], app.worp_atr_size_y[i], 2);
				}
			}
		}
		// Map warps are written only while map_worp_make_flg is 0. Later calls keep their slots,
		// but the count below still adds them.
		if (app.map_worp_make_flg == 0) {
			/* ここでちょくせつパラメータを放り込む */
			int worpCounter = app.worp_chr_cnt;
			for (int i = 0; i < app.map_worp_cnt; i++) {
				app.worp_flg[worpCounter] = 8;
				// Masking with 255 reads the stored sbyte coordinates as 0-255 before scaling by
				// map_cel_size.
				app.worp_x[worpCounter] = ((short)((int)((int)(app.map_worp[i][0]) & 255) * app.map_cel_size));
				app.worp_y[worpCounter] = ((short)((int)((int)(app.map_worp[i][1]) & 255) * app.map_cel_size));
				app.worp_image_num[worpCounter] = + ((char)0);
				app.worp_muki[worpCounter] = app.map_worp[i][2];
				app.worp_height[worpCounter] = app.map_worp[i][5];
				app.worp_atr_size_x[worpCounter] = ((short)((int)app.map_worp[i][3] * 60));
				app.worp_atr_size_y[worpCounter] = ((short)((int)app.map_worp[i][4] * 60));
				int k1 = (int)(( app.map_worp[i][9] - 1) * 60)/2;
				int l1 = (int)(( app.map_worp[i][10] - 1) * 60)/2;
				if(k1 < 0)
				{
					k1 = 0;
				}
				if(l1 < 0)
				{
					l1 = 0;
				}
				app.worp_para[worpCounter][0] = + ((int)((int)(app.map_worp[i][6]) & 255) * app.map_cel_size)+k1;
				app.worp_para[worpCounter][1] = + ((int)((int)(app.map_worp[i][7]) & 255) * app.map_cel_size)+l1;
				app.worp_para[worpCounter][2] = app.map_worp[i][2];
				app.worp_para_cnt[worpCounter] = + ((3));
				app.worp_map_name[worpCounter] = + ((char)0);
				app.worp_bit_num[worpCounter] = + ((char)0);
				mini_map_point_set(app, app.worp_x[worpCounter], app.worp_y[worpCounter], app.worp_atr_size_x[worpCounter], app.worp_atr_size_y[worpCounter], 2);
				worpCounter++;
			}
			app.map_worp_make_flg = + ((1));
		}
		app.worp_chr_cnt += ((app.map_worp_cnt));
	}
	//敵サブキャラクターを生成
	//敵キャラについているサブキャラクター
	private void sub_mst_make_ctrl(GameLib app) {
		// Sub characters live at gchr slots from mst_chr_idx onward, and flg2 bit 2 marks one as
		// hidden.
		app.mst_chr_cnt = ((app.makMstCnt));
		for (int i = 0; i < app.mst_chr_cnt; i++) {
			int chkIdx = + ((app.makMstIdx[i]));
			int chkArry = + ((i + app.mst_chr_idx));
			// An active, non-hidden slot whose offset is 0 is marked hidden rather than freed, and
			// the map is redrawn.
			if (((app.gchr_flg[chkArry] & 1) != 0) && ((app.gchr_flg2[chkArry] & 2) == 0)) {
				if (chkIdx == 0) {
					app.gchr_flg[chkArry] = + ((KEY_DIR_5));
					app.gchr_flg2[chkArry] = + ((2));
					app.gchr_char_type[chkArry] = + ((2));
					app.map_rewrite_flg = 1;
				}
			} else if ((chkIdx != 0) && ((app.gchr_flg2[chkArry] & 2) != 0)) {
				app.gchr_flg[chkArry] = + ((0));
				app.gchr_flg2[chkArry] = + ((0));
				sbyte xyy;
				xyy = ((sbyte)(get_byte_code(app, chkIdx + 3)));
				gchr_Chara(app, chkArry, (short)(get_byte_code(app, chkIdx + 4)), (short)(get_byte_code(app, chkIdx + 5)), (sbyte)(get_byte_code(app, chkIdx + 1)), (sbyte)(get_byte_code(app, chkIdx + 2)), (sbyte)((int)(((xyy & 255) >> 4)) & 15),
					(sbyte)(((xyy & 255) & 15)), (short)(get_byte_code(app, chkIdx + 6)), (short)(get_byte_code(app, chkIdx + 7)), (short)(get_byte_code(app, chkIdx + 8)), (short)(get_byte_code(app, chkIdx + 9)), (short)(get_byte_code(app, chkIdx + 10)), (sbyte)(get_byte_code(app, chkIdx + 11)), (sbyte)(get_byte_code(app, chkIdx + 12)), 0, -1, 0);

			}
		}
	}
}
