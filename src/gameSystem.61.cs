public partial class gameSystem {

	//----- 戦闘 -----

	private int bos_war_item_parts_make(GameLib app, int x, int y, int item) {
		// Returns 1 when one of the 8 item display slots was free and is now filled, or 0 when
		// every slot is busy and the item is not shown.
		int i;
		int ret = 0;

		// A slot is free when its display counter is 0. The loop leaves i at 8 when none is free.
		for (i = 0; i < 8; i++) {
			if (app.itemDspCnt[i] == 0) {
				break;
			}
		}
		if (i < 8) {
			// The item number is offset by 16384 before it is stored, and the counter starts at
			// 127. The effect comes from column 11 of the item's stat row, and both the current
			// and the base position are the given coordinates scaled by KEY_DIR_4.
			app.itemDspIdx[i] = (short)(16384 + item);
			app.itemDspCnt[i] = 127;
			app.itemDspEfe[i] = bos_war_item_stat_tbl[item][11];
			app.itemDspPosX[i] = app.itemDspBseX[i] = x * KEY_DIR_4;
			app.itemDspPosY[i] = app.itemDspBseY[i] = y * KEY_DIR_4;
		
			ret = 1;
		}
		return ret;
	}

	private short hako_nose_chk(GameLib app) {
		int i, j;
		// Holds the target found for each entry, so the list can hold at most 9 entries.
		int[] chk_idx = new int[9];

		short ret;
		int dt;
		int idx;
		int hako_num;
		int chk;

		// Returns -1 for an empty list. It returns 0 when the scan stops early, 1 when every entry
		// reaches a distinct listed target with the same image, and 2 when every entry reaches a
		// target but at least one has a different image or shares its target.
		if (app.hako_nose_cnt > 0) {
			for (i = 0; i < 9; i++) {
				chk_idx[i] = 0;
			}
			ret = 0;
			chk = 0;
			for (i = 0; i < app.hako_nose_cnt; i++) {
				// Row 1 holds character numbers, masked to 0..255. Row 0 holds the values that are
				// compared with talk_chk results, cast to sbyte.
				hako_num = app.hako_nose_chr[1][i] & 0xff;
				dt = -1;
				// Only characters with flag bit 0 set, and not the one the player is acting on,
				// are tested. Any other character leaves dt at -1 and ends the scan.
				if ((app.gchr_flg[hako_num] & 1) != 0 && app.ply_act_num != hako_num) {
					dt = talk_chk(app, hako_num, app.gchr_x[hako_num], app.gchr_y[hako_num], app.gchr_move_muki[hako_num], 0);
				}
				if (dt < 0) {
					break;
				}
				for (j = 0; j < app.hako_nose_cnt; j++) {
					// The found target must itself appear in row 0 of the list, or the scan stops.
					if (app.hako_nose_chr[0][j] == (sbyte)dt) {
						break;
					}
				}
				if (j >= app.hako_nose_cnt) {
					break;
				}
				// An image mismatch marks the result but keeps scanning, and chk_idx for this
				// entry stays 0.
				if (app.gchr_image_num[app.hako_nose_chr[1][j]] != app.gchr_image_num[app.hako_nose_chr[1][i]]) {
					chk = 1;
					continue;
				}
				// A duplicate target among earlier entries marks the result without breaking the
				// outer loop, so i can still reach the count.
				idx = dt;
				chk_idx[i] = idx;
				for (j = 0; j < i; j++) {
					if (chk_idx[j] == idx) {
						chk = 1;
						break;
					}
				}
			}
			// i equals the count only when no break ended the loop.
			if (i == app.hako_nose_cnt) {
				if (chk != 0) {
					ret = 2;
				} else {
					ret = 1;
				}
			}
		} else {
			ret = -1;
		}
		return ret;
	}

	private void scr_eve_move_suikomi_init(GameLib app) {
		// A pending request is an event character paired with a character index. A value of -1 in
		// either one means no request.
		app.scr_eve_move_suikomi_eve = -1;
		app.scr_eve_move_suikomi_chr = -1;
	}

	private void scr_eve_move_suikomi_req(GameLib app, int eve, int idx) {
		app.scr_eve_move_suikomi_eve = (short)eve;
		app.scr_eve_move_suikomi_chr = (short)idx;
	}

	private void scr_eve_move_suikomi_clr(GameLib app, int idx) {
		// Clears the request only when it belongs to character idx.
		if (app.scr_eve_move_suikomi_eve != -1 && app.scr_eve_move_suikomi_chr != -1 && app.scr_eve_move_suikomi_chr == idx) {
			scr_eve_move_suikomi_init(app);
		}
	}

	private int scr_eve_move_suikomi_chk(GameLib app, int idx, int pcnt, int vec) {

		int ret = 0;
		int eve;

		// While a request is active for idx, each axis on which the event character's attribute
		// size is 60 snaps the pending move position at pcnt to that character's coordinate. The
		// request is then cleared, so the snap happens once. eve was read beforehand, so both axes
		// can snap in the same call.
		if (app.scr_eve_move_suikomi_eve != -1 && app.scr_eve_move_suikomi_chr != -1 && app.scr_eve_move_suikomi_chr == idx) {
			eve = app.scr_eve_move_suikomi_eve;
			if (app.gchr_atr_size_x[eve] == 60 && app.wk_move_pos_x[pcnt] != app.gchr_x[eve]) {
				app.wk_move_pos_x[pcnt] = app.gchr_x[eve];
				scr_eve_move_suikomi_init(app);
			}
			if (app.gchr_atr_size_y[eve] == 60 && app.wk_move_pos_y[pcnt] != app.gchr_y[eve]) {
				app.wk_move_pos_y[pcnt] = app.gchr_y[eve];
				scr_eve_move_suikomi_init(app);
			}
		}			
		return ret;
	}

	private short monster_status_get(GameLib app, int statIdx, int typ) {
		short ret = 0;
		return ret;
	}

	private void lift_chr_flg_set(GameLib app, int num) {
		int i;

		// Sets the script flag of the first of the 10 lift entries that holds character num. If no
		// entry matches, nothing changes.
		for (i = 0; i < 10; i++) {
			if (app.lift_chr_num[i] == num) {
				app.scr_flg[app.lift_chr_flg[i]] = 1;
				return;
			}
		}
	}

	private int soubi_status_chk(GameLib app, int pidx, int status) {
		int ret = 0;
		return ret;
	}

	private int chk_ply_spc(GameLib app, int pidx, int zokusei) {
		int i;

		// Only player types 0 and 1 are looked up. Other types return 0.
		int plyTyp = app.scr_hensu[269 + pidx];					//	プレイヤータイプ
		if (plyTyp >= 0 && plyTyp < 2) {
			// The two players alternate per attribute. For example, pidx 1 with zokusei 3 reads
			// variable 1621. The method returns the counter only while it is positive.
			i = 1614 + (pidx + zokusei * 2);
			if (app.scr_hensu[i] > 0) {
				return app.scr_hensu[i];
			}
		}
		return 0;
	}

	private void chk_ply_spc_ctrl(GameLib app) {
		int i, j;
		short idx;

		int plyTyp = app.scr_hensu[269 + app.plyIdx];

		// Runs on every 10th system tick, and only when none of key bits 1, 8, 64, 128 or 1024 is
		// held and no move key or warp walk is active.
		if ((app.sysTim % 10) == 0 && (app.joy & (1 | 8 | 64 | 128 | 1024)) == 0 && app.movKey == 0 && app.worpWalk == 0) {

			int rec = soubi_status_chk(app, app.plyIdx, 0x8000);				// 回復力アップ装備
			if (rec > 0) {
				// Maximum HP is kept in variable 1414+type and current HP in 1412+type.
				int mhp = app.scr_hensu[1414 + plyTyp];
				// Recovery is a percentage of maximum HP, rounded up. For example, mhp 250 and rec
				// 3 give (750+99)/100 = 8.
				int chg = (mhp * rec + 99) / 100;

				app.gchr_hp[app.plyIdx] += (short)chg;
				if (app.gchr_hp[app.plyIdx] > mhp) {
					app.gchr_hp[app.plyIdx] = (short)mhp;
				}
				// The clamped HP is written back so the script variable matches the character's
				// HP.
				app.scr_hensu[1412 + plyTyp] = app.gchr_hp[app.plyIdx];
			}
			rec = soubi_status_chk(app, app.plyIdx, 0xa000);					// MP回復力アップ装備
			if (rec > 0) {
				// Maximum MP is at 1418+type and current MP at 1416+type. The same round-up
				// percentage and clamp apply.
				int mp = app.scr_hensu[1418 + plyTyp];
				int chg = (mp * rec + 99) / 100;

				app.scr_hensu[1416 + plyTyp] += (short)chg;
				if (app.scr_hensu[1416 + plyTyp] > mp) {
					app.scr_hensu[1416 + plyTyp] = (short)mp;
				}
			}
		}
		// This loop runs on every call, not only on every 10th tick. For each of 9 attributes and
		// both players, it lowers the timed counter by one while that player type's HP variable is
		// positive, and sets it to zero otherwise. Player slots with a negative type are skipped.
		for (j = 0; j < 9; j++) {
			idx = (short)(1614 + j * 2);			//	使用時間減少へ
			for (i = 0; i < 2; i++) {
				plyTyp = app.scr_hensu[269 + i];					//	プレイヤータイプ
				if (plyTyp < 0) {
					continue;
				}

				if (app.scr_hensu[1412 + plyTyp] > 0) {
					if (app.scr_hensu[idx + i] > 0) {
						{
							int dtTyp = 1;
							int dtHp = j;
							if (dtTyp != 0) { //  毒属性
								app.scr_hensu[idx + i]--;
								if (app.scr_hensu[idx + i] == 0) {
								}
							}
						}
					}
				}
				else {
					app.scr_hensu[idx + i] = 0;
				}
			}
		}
	}

	private void spc_key_init(GameLib app) {
		// Setting both ring indices to 0 empties the key buffer. Speed, pattern lock and slide key
		// are then reset for both player slots.
		spc_key_st = spc_key_ed = 0;
		app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
		app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
		app.suberi_key[0] = app.suberi_key[1] = 0;
	}

	private long spc_key_chk(GameLib app) {
		int st, ed;
		long key = -1;

		// spc_key_buff is an 8-entry ring. Each row holds [0] key, [1] frames left, [2] repeat
		// count, [3] last direction and [4],[5] the accumulated vector. st is the read index, ed
		// the write index, and st == ed means empty.
		st = spc_key_st;
		ed = spc_key_ed;
		// Returns -1 when the buffer is empty or the head has no frames left. Otherwise each call
		// uses up one frame of the head entry.
		if (st != ed && spc_key_buff[st][1] > 0) {
			key = spc_key_buff[st][0];
			spc_key_buff[st][1]--;
			if (spc_key_buff[st][1] <= 0) {
				spc_key_buff[st][1] = 0;
				st++;
				if (st >= 8) {
					st = 0;
				}
				// When the last frame drains the final entry, -2 replaces the key, so the caller
				// can tell that this was the final frame.
				if (st == ed) {
					key = -2;
				}
			}
		}
		spc_key_st = st;
		return key;
	}

	private int spc_key_info(GameLib app) {
		int st, ed;
		long key = -1;

		st = spc_key_st;
		ed = spc_key_ed;
		// Reports 1 while the head entry has frames left. It reads only and consumes nothing.
		if (st != ed && spc_key_buff[st][1] > 0) {
			return 1;
		}
		return 0;
	}

	private void spc_key_set(GameLib app, long key, int cnt, int mode) {
		int i, sp;
		int clr = 0;
		int st, ed;
		long b;
		long[] _p_vect;

		st = spc_key_st;
		ed = spc_key_ed;

		// Mode 2, or a forced move of the player character, cancels all slide state and empties
		// the buffer.
		if ((mode == 2 || (app.chr_mov_flg != 0 && app.chr_mov_num == app.plyIdx))) { // 移動禁止
			app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
			app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
			app.suberi_key[0] = app.suberi_key[1] = 0;
			spc_key_st = spc_key_ed = 0;
			return;
		}
		if (mode == 4 && st == ed) {
			return;
		}
		// Mode 0 or an empty buffer always starts a fresh entry. Otherwise the head entry is
		// adjusted in place.
		if (mode == 0) {
			clr = 1;
		} else if (st == ed) {
			clr = 1;
		} else {
			if (mode == 4) { // 前進
				// Mode 4 caps the head count at 2 and then lowers it by one, keeping at least 1.
				if (spc_key_buff[st][1] > 2) {
					spc_key_buff[st][1] = 2;
				}
				spc_key_buff[st][1]--;
				if (spc_key_buff[st][1] <= 0) {
					spc_key_buff[st][1] = 1;
				}
			}
			// The base speed KEY_DIR_3 is doubled while variable 1611 is positive and halved while
			// the head count is below KEY_LADDER. The sub character gets the same speed only when
			// bits 2 and 0x80 of variable 1394 are both set.
			sp = KEY_DIR_3;
			if (app.scr_hensu[1611] > 0) {
				sp *= 2;
			}
			if (spc_key_buff[st][1] < KEY_LADDER) {
				sp /= 2;
			}
			app.ply_spd_chg[app.plyIdx] = (short)sp;
			if ((app.scr_hensu[1394] & 2) != 0 && (app.scr_hensu[1394] & 0x80) != 0) {
				app.ply_spd_chg[app.ply_sub_num] = (short)sp;
			}

			if ((key & DEF_KEY_MOVE) != 0) {			// 移動キー 方向キー
				b = spc_key_buff[st][0] & DEF_KEY_MOVE;
				key &= DEF_KEY_MOVE;
				// A new direction sets speed 7 and locks the pattern to the new key. In linked
				// two-character mode, this also costs the head entry 2 frames, keeping at least 1.
				if (key != b) {					// 違う方向
					app.chr_ptn_lock_wait[0] = app.chr_ptn_lock_wait[1] = -1;
					app.ply_spd_chg[app.plyIdx] = 7;
					app.chr_ptn_lock[app.plyIdx] = key;
					if ((app.scr_hensu[1394] & 4) != 0) {
						app.suberi_key[app.ply_sub_num] = key;
					}
					if ((app.scr_hensu[1394] & 2) != 0 && (app.scr_hensu[1394] & 0x80) != 0) {
						app.ply_spd_chg[app.ply_sub_num] = 7;
						app.gchr_spd[app.ply_sub_num] = 7;
						app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = key;
						spc_key_buff[st][1] -= 2;
						if (spc_key_buff[st][1] <= 0) {
							spc_key_buff[st][1] = 1;
						}
					}
					// Counts consecutive presses of the same new direction. When the count passes
					// 9, the entry is restarted with half the frame count, for example 20 becoming
					// 10.
					if (key == spc_key_buff[st][3]) {
						spc_key_buff[st][2]++;
					} else {
						spc_key_buff[st][2] = 0;
						spc_key_buff[st][3] = key;
					}
					if (spc_key_buff[st][2] > 9) {
						clr = 1;
						cnt /= 2;
					}
				} else {
					app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
					// Holding the same direction adds 4 frames per call. Past KEY_PAUSE the count
					// is clamped to 24, and sound 14 plays only when first_suberi_flg was 0.
					spc_key_buff[st][1] += 4;			// すべる 4フレームづつ増やす
					if (spc_key_buff[st][1] > KEY_PAUSE) {		// すべり静止 24
						if (app.first_suberi_flg == 0) {
							snd_req_sub(app, 14, 1);
						}
						app.first_suberi_flg = 4;
						spc_key_buff[st][1] = 24;			// すべり静止 24
					}
					spc_key_buff[st][2] = 0;
					spc_key_buff[st][3] = key;
					app.suberi_key[app.plyIdx] = key;
					if ((app.scr_hensu[1394] & 2) == 0) {		// すべり　二人
						app.suberi_key[app.ply_sub_num] = key;
					}
				}
				// An entry with no frames left is replaced by a fresh one.
				if (spc_key_buff[st][1] <= 0) {
					clr = 1;
				}
			}
		}
		// The restart always writes slot 0 and sets ed to 1, so the buffer then holds exactly this
		// one entry. If a direction was handled, the stored key has already been masked to
		// DEF_KEY_MOVE.
		if (clr != 0) { 
			app.chr_ptn_lock_wait[0] = app.chr_ptn_lock_wait[1] = -1;
			app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
			spc_key_st = spc_key_ed = 0;

			i = 0;
			{
				spc_key_buff[i][3] = spc_key_buff[i][0] = key;
				spc_key_buff[i][1] = cnt;
				spc_key_buff[i][2] = 0;

				// The vector starts from what slot 0 already held, and cnt steps of the key's
				// direction are added to it.
				_p_vect = new long[2];
				_p_vect[0] = spc_key_buff[i][4];
				_p_vect[1] = spc_key_buff[i][5];
				spc_key_vect_get(app, key, cnt, _p_vect);
				spc_key_buff[i][4] = _p_vect[0];
				spc_key_buff[i][5] = _p_vect[1];

				i++;
				if (i >= 8) {
					i = 0;
				}
			}
			spc_key_ed = i;
		}
	}

	private int key_vect_get(long key) {
		int vect = -1;

		// Combinations of two bits are tested before single bits, giving 8 direction numbers. For
		// example, 128|1 gives 5, 64 alone gives 0, and no bit gives -1.
		if ((key & 128) != 0 && (key & 1) != 0) {
			vect = 5;
		} else if ((key & 128) != 0 && (key & 8) != 0) {
			vect = 6;
		} else if ((key & 64) != 0 && (key & 1) != 0) {
			vect = 4;
		} else if ((key & 64) != 0 && (key & 8) != 0) {
			vect = 7;
		} else if ((key & 128) != 0) {
			vect = 2;
		} else if ((key & 64) != 0) {
			vect = 0;
		} else if ((key & 1) != 0) {
			vect = 1;
		} else if ((key & 8) != 0) {
			vect = 3;
		}
		return vect;
	}

	private void spc_key_vect_get(GameLib app, long key, int cnt, long[] _p_vect) {
		int i;
		int vect = key_vect_get(key);

		// A key with no direction bit leaves the vector unchanged. Otherwise each component grows
		// by cnt times the table step, in long arithmetic. For example, cnt 3 with a step of 2
		// adds 6.
		if (vect != -1) {
			for (i = 0; i < 2; i++) {
				long num = cnt;
				num *= vect_spd_tbl[vect][i];
				num += _p_vect[i];
				_p_vect[i] = num;
			}
		}
	}

	private COBWEB_CTRL pos_cobweb_ctrl_get(GameLib app, int x, int y) {
		int i;

		COBWEB_CTRL[] _p_work;
		if (cobweb_ctrl_cnt > 0) {
			_p_work = cobweb_ctrl_work;
			// Returns the first control area whose half-open rectangle holds the point, or null
			// when there is none.
			for (i = 0; i < cobweb_ctrl_cnt; i++) {
				if (x >= _p_work[i].posX && x < (_p_work[i].posX + _p_work[i].sizX) && y >= _p_work[i].posY && y < (_p_work[i].posY + _p_work[i].sizY)) {
					return _p_work[i];
				}
			}
		}
		return null;
	}

	private COBWEB_TCB pos_cobweb_tcb_get(GameLib app, int x, int y) {
		int i;

		COBWEB_CTRL[] _p_work;
		COBWEB_TCB ret = null;

		if (cobweb_ctrl_cnt > 0) {
			_p_work = cobweb_ctrl_work;
			for (i = 0; i < cobweb_ctrl_cnt; i++) {
				if (x >= _p_work[i].posX && x < (_p_work[i].posX + _p_work[i].sizX) && y >= _p_work[i].posY && y < (_p_work[i].posY + _p_work[i].sizY)) {
					// Pixel coordinates become map cells in 60-pixel units, so x 130 gives cell 2.
					// Only the first area that holds the point is consulted, and its tile may
					// still be null.
					short mapX = (short)(x / 60);
					short mapY = (short)(y / 60);
					ret = cobweb_tcb_get(app, _p_work[i], mapX, mapY);
					break;
				}
			}
		}
		return ret;
	}


	private COBWEB_TCB chr_cobweb_tcb_get(GameLib app, int x, int y) {
		// The position is shifted by KEY_DIR_18 horizontally and 59 vertically before the tile
		// lookup.
		x += KEY_DIR_18;
		y += (58 + 1);

		COBWEB_TCB ret = pos_cobweb_tcb_get(app, x, y);

		return ret;
	}
	
	private int cobweb_pos_chk(GameLib app, int x, int y) {
		int ret = -1;

		x += KEY_DIR_18;
		y += (58 + 1);

		COBWEB_TCB _p_tcb = pos_cobweb_tcb_get(app, x, y);
		// Returns 0 when that point lies on a tile with act 1 and a pattern set, and -1 otherwise.
		if (_p_tcb != null && _p_tcb.act == 1 && _p_tcb.ptn != -1) {
			ret = 0;
		}
		return ret;
	}

	private int cobweb_chr_chk(GameLib app, int x, int y) {
		x += KEY_DIR_18;
		y += (58 + 1);

		int ret = -1;

		// The lock is cleared first, so a miss leaves it null. A hit stores the tile for
		// cobweb_mag_chk to spare.
		cobweb_mag_lock = null;
		COBWEB_TCB _p_tcb = pos_cobweb_tcb_get(app, x, y);
		if (_p_tcb != null && _p_tcb.act == 1 && _p_tcb.ptn != -1) {
			cobweb_mag_lock = _p_tcb;
			ret = 0;
		}
		return ret;
	}

	private int cobweb_speed_down_chk(GameLib app, int x, int y) {
		x += KEY_DIR_18;
		y += (58 + 1);

		int ret = -1;

		cobweb_mag_lock = null;
		COBWEB_CTRL _p_wctrl = pos_cobweb_ctrl_get(app, x, y);
		// Only areas with ptntyp 1 count here.
		if (_p_wctrl != null && _p_wctrl.ptntyp == 1) {
			COBWEB_TCB _p_tcb = pos_cobweb_tcb_get(app, x, y);
			if (_p_tcb != null && _p_tcb.act == 1 && _p_tcb.ptn != -1) {
				cobweb_mag_lock = _p_tcb;
				ret = 0;
			}
		}
		return ret;
	}

	private int cobweb_mag_chk(GameLib app, int x, int y) {
		COBWEB_CTRL _p_wctrl;
		COBWEB_TCB _p_tcb;
		int ret = -1;

		_p_wctrl = pos_cobweb_ctrl_get(app, x, y);
		// The point is used unshifted. In areas whose typ is not 2, a tile with a pattern loses it
		// unless it is the tile held in cobweb_mag_lock, compared by reference. The result is 0
		// even when the locked tile is kept.
		if (_p_wctrl != null && _p_wctrl.typ != 2) {
			_p_tcb = pos_cobweb_tcb_get(app, x, y);
			if (_p_tcb != null && _p_tcb.ptn != -1) {
				if (cobweb_mag_lock == null || (object)cobweb_mag_lock != (object)_p_tcb) {
					_p_tcb.ptn = -1;
				}
				ret = 0;
			}
		}
		return ret;
	}

	private int cobweb_timer_chk(GameLib app, int x, int y) {
		COBWEB_CTRL _p_wctrl;
		COBWEB_TCB _p_tcb;

		int ret = -1;

		_p_wctrl = pos_cobweb_ctrl_get(app, x, y);
		// Areas of typ 2 are not cleared. Their tile's timer is set to 1 instead.
		if (_p_wctrl != null && _p_wctrl.typ == 2) {
			_p_tcb = pos_cobweb_tcb_get(app, x, y);
			if (_p_tcb != null && _p_tcb.ptn != -1) {
				_p_tcb.timer = 1;
				ret = 0;
			}
		}
		return ret;
	}

	private void cobweb_draw(GameLib app) {
		int i;
		COBWEB_TCB _p_tcb;
		COBWEB_CTRL[] _p_work_base;
		short posX, sizY, offsetX, offsetY, viewY, sizX, i_k, j_k, j_pos, j_ek, ptn;
		short x, y, work, work_x, work_y;

		if (cobweb_ctrl_cnt > 0) {

			_p_work_base = cobweb_ctrl_work;
			for (i = 0; i < cobweb_ctrl_cnt; i++) {
				work_x = (short)(_p_work_base[i].posX + _p_work_base[i].sizX);
				work_y = (short)(_p_work_base[i].posY + _p_work_base[i].sizY);
				// Only areas overlapping the scroll bounds are walked. Their cells are stepped
				// through in 60-pixel units, and only cells inside the 960×640 view with a pattern
				// set are drawn.
				if (_p_work_base[i].posX < app.scr_max_x && app.scr_min_x < work_x &&
					_p_work_base[i].posY < app.scr_max_y && app.scr_min_y < work_y) {

					offsetX = (short)(_p_work_base[i].posX - app.scr_x);
					offsetY = (short)(_p_work_base[i].posY - app.scr_y);

					sizX = 60;
					sizY = 60;

					viewY = offsetY;
					// viewY keeps the pixel row, while the 60-unit row index is what the draw
					// calls receive.
					offsetY /= 60;
					j_k = 0;
					j_pos = _p_work_base[i].mapY;
					while (j_k < _p_work_base[i].cntY) {
						if (viewY > -sizY && viewY < 640) {
							posX = offsetX;

							i_k = 0;
							j_ek = _p_work_base[i].mapX;
							while (i_k < _p_work_base[i].cntX) {
								if (posX > -sizX && posX < 960) {
									
									_p_tcb = cobweb_tcb_get(app, _p_work_base[i], j_ek, j_pos);
									if (_p_tcb != null && _p_tcb.ptn != -1) {
										work = 0;
										
										short viewX = work;
										short viewX_sub = work;

										short alfa = 100;
										// With act 2, par becomes the alpha and the cell is
										// shifted down and sideways as it fades. For example, par
										// 40 gives viewX 36 and viewX_sub 18. A timer of 4 or more
										// instead shakes the cell sideways, alternating each tick.
										if (_p_tcb.act == 2) {
											alfa = _p_tcb.par;
											viewX = (short)(sizX * (100 - alfa) / 100);
											viewX_sub = (short)(viewX / 2);
										} else if (_p_tcb.timer >= 4) {
											viewX_sub = cobweb_yure_tbl[app.sysTim & 1];
										}

										if (_p_work_base[i].ptntyp == 0) {
											// Pattern numbers from 3 up index a sheet 3 cells
											// wide. For example, ptn 7 gives index 4, which is x
											// 60 and y 60.
											ptn = (short)(_p_tcb.ptn - 3);
											x = (short)(ptn % 3 * 60);
											y = (short)(ptn / 3 * 60);
											alfa *= 1;
											SprReq(shared_data.all_img[KEY_DIR_20], posX + viewX_sub, viewY + viewX, x, y, sizX, sizY, 0, 0, alfa, alfa, 0, offsetY, 0);
										} else if (_p_work_base[i].ptntyp == 1) {
											work = 0;

											viewX = viewX_sub = work;

											draw_chr_sub(app, 7, posX + viewX_sub, viewY + viewX, 433, offsetY, 100, alfa);
										} else {
											// For other area types, ptntyp selects an image
											// pattern, and both offsets are halved.
											work = (short)_p_work_base[i].ptntyp;
											ptn = (short)(app.image_ptn[work] & 0x7fff);

											draw_chr_sub(app, chr_ptn_idx_tbl[work][1], posX + viewX_sub / 2, viewY + viewX / 2, ptn, offsetY, 100, alfa);
										}
									}
								}
								posX += 60;
								i_k++;
								j_ek++;
							}
						}
							
						viewY += 60;
						j_k++;
						j_pos++;

					}
				}
			}

		}
	}

	private short cobweb_ptn_make(GameLib app, COBWEB_CTRL _p_wctrl, short mx, short my, int step) {
		short ret = -1;
		COBWEB_TCB a, b, c, d;

		short gx = (short)(mx - _p_wctrl.mapX);
		short gy = (short)(my - _p_wctrl.mapY);
		// Returns -1 for cells outside the area or cells whose attribute does not qualify.
		if (gx >= 0 && gx < _p_wctrl.cntX && gy >= 0 && gy < _p_wctrl.cntY) {
			if (_p_wctrl.typ == 0) {
				short atr_wlk = (short)(app.map_data[mx][my] & 0xfff);
				short hgt = (short)(app.map_dat_height[mx][my] & gameSystem.KEY_DIR_3);
				// In typ 0, a walk attribute below atrWlk[1] with height bits equal to 1 gives
				// base pattern 7. A nonzero step refines it from the four neighbours, where a
				// missing neighbour or a ptn_mem of -1 counts as open.
				if (atr_wlk < app.atrWlk[1] && hgt == 1) {
					ret = 7;
					if (step != 0) {
						a = cobweb_tcb_get(app, _p_wctrl, (short)(mx - 1), my);
						b = cobweb_tcb_get(app, _p_wctrl, (short)(mx + 1), my);
						c = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my - 1));
						d = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my + 1));
						// Left is tested before right, so a cell open on both sides takes the left
						// result: 6, or 3 when the top is open, or 9 when only the bottom is open
						// on a KEY_DIR_30 attribute.
						if (a == null || a.ptn_mem == -1) {	//	左のパターンくっつき
							ret = 6;
							if (c == null || c.ptn_mem == -1) {		//	上のパターンくっつき 無し
								ret = 3;
							} else if (d == null || d.ptn_mem == -1) {		//	下のパターンくっつき 無し
								if (atr_wlk == gameSystem.KEY_DIR_30) {
									ret = 9;
								}
							}
						} else if (b == null || b.ptn_mem == -1) {			//	右のパターンくっつき
							ret = 8;
							if (c == null || c.ptn_mem == -1) {		//	上のパターンくっつき 無し
								ret = 5;							
							} else if (d == null || d.ptn_mem == -1) {		//	下のパターンくっつき 無し
								if (atr_wlk == gameSystem.KEY_DIR_30) {
									ret = 11;
								}
							}
						} else if (c == null || c.ptn_mem == -1) {			//	上のパターンくっつき 無し
							ret = 4;
						} else if (d == null || d.ptn_mem == -1) {		//	下のパターンくっつき 無し
							if (atr_wlk == gameSystem.KEY_DIR_30) {
								ret = 10;
							}
						}
						// Results 3..5 become 0..2 for attributes from KEY_DIR_31 through
						// KEY_DIR_SC_DN.
						if (ret >= 3 && ret <= 5 && atr_wlk >= gameSystem.KEY_DIR_31 && atr_wlk <= gameSystem.KEY_DIR_SC_DN) {
							ret = (short)(0 + (ret - 3));
						}
					}
				} else if (atr_wlk >= app.atrWlk[8] && atr_wlk < app.atrWlk[9]) {
					c = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my - 1));
					if (c != null && c.ptn_mem != -1) {		// 上のパターンくっつき
						ret = 10;
					}
				} else {
					ret = -1;
				}
			} else if (_p_wctrl.typ == 1 || _p_wctrl.typ == 2) {
				int atr_wlk = (short)(app.map_data[mx][my] & 0xfff);
				// Types 1 and 2 apply the same neighbour rules, but over atrWlk[21]..atrWlk[3]
				// inclusive and with no height test.
				if (atr_wlk >= app.atrWlk[21] && atr_wlk <= app.atrWlk[3]) {		// 通行属性
					ret = 7;
					if (step != 0) {
						a = cobweb_tcb_get(app, _p_wctrl, (short)(mx - 1), my);
						b = cobweb_tcb_get(app, _p_wctrl, (short)(mx + 1), my);
						c = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my - 1));
						d = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my + 1));
						if (a == null || a.ptn_mem == -1) {	//	左のパターンくっつき
							ret = 6;
							if (c == null || c.ptn_mem == -1) {		//	上のパターンくっつき 無し
								ret = 3;
							} else if (d == null || d.ptn_mem == -1) {		//	下のパターンくっつき 無し
								if (atr_wlk == gameSystem.KEY_DIR_30) {
									ret = 9;
								}
							}
						} else if (b == null || b.ptn_mem == -1) {			//	右のパターンくっつき
							ret = 8;
							if (c == null || c.ptn_mem == -1) {		//	上のパターンくっつき 無し
								ret = 5;							
							} else if (d == null || d.ptn_mem == -1) {		//	下のパターンくっつき 無し
								if (atr_wlk == gameSystem.KEY_DIR_30) {
									ret = 11;
								}
							}
						} else if (c == null || c.ptn_mem == -1) {			//	上のパターンくっつき 無し
							ret = 4;
						} else if (d == null || d.ptn_mem == -1) {		//	下のパターンくっつき 無し
							if (atr_wlk == gameSystem.KEY_DIR_30) {
								ret = 10;
							}
						}
						if (ret >= 3 && ret <= 5 && atr_wlk >= gameSystem.KEY_DIR_31 && atr_wlk <= gameSystem.KEY_DIR_SC_DN) {
							ret = (short)(0 + (ret - 3));
						}
					}
				} else if (atr_wlk >= app.atrWlk[8] && atr_wlk < app.atrWlk[9]) {
					c = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my - 1));
					if (c != null && c.ptn_mem != -1) {		// 上のパターンくっつき
						ret = 10;
					}
				} else {
					ret = -1;
				}
			}
		}
		return ret;
	}

	private COBWEB_TCB cobweb_tcb_get(GameLib app, COBWEB_CTRL _p_wctrl, short mx, short my) {
		COBWEB_TCB ret = null;

		if (_p_wctrl.tcb != null) {
			short gx = (short)(mx - _p_wctrl.mapX);
			short gy = (short)(my - _p_wctrl.mapY);
			// Cells are stored row-major in area-local coordinates. For example, in an area at
			// (10,5) with cntX 4, cell (12,7) maps to index 2*4+2 = 10.
			if (gx >= 0 && gx < _p_wctrl.cntX && gy >= 0 && gy < _p_wctrl.cntY) {
				ret = _p_wctrl.tcb[gy * _p_wctrl.cntX + gx];
			}
		}
		return ret;
	}

	private int gchr_ptn_ctrl_idx_get(GameLib app, int num) {
		int idx, i;
		GCHR_PTN_CTRL[] _p_work;
		int idx_k = 0;

		idx = -1;
		i = 0;
		_p_work = gchr_ptn_ctrl_work;
		// The loop checks only entry 0 and returns 0 when its num matches, or -1 otherwise.
		while (i < 1) {
			if (_p_work[idx_k].num == num) {
				return i;
			}
			i++;
			idx_k++;
		}
		return -1;
	}

	private int gchr_ptn_ctrl_tbl_set(GameLib app, int idx, int ptn_idx) {
		GCHR_PTN_CTRL _p_gchr = gchr_ptn_ctrl_work[idx];
		PTN_DRAW _p_drw = _p_gchr.tbl[ptn_idx];
		int ret;

		// A negative cnt marks the end of the table. It frees the entry by setting num to -1 and
		// returns -1.
		if (_p_drw.cnt >= 0) {
			_p_gchr.ptn_idx = (short)ptn_idx;
			_p_gchr.ptn_cnt = _p_drw.cnt;
			ret = 0;
		} else {
			_p_gchr.num = -1;	
			ret = -1;
		}
		return ret;
	}

	private void gchr_ptn_draw(GameLib app, int img, short[] _p_cut, int ptn, int x, int y, int pri, int alpha, int zoom) {
		short[] _p_cut_tmp = new short[6];
		// The cut table holds 6 values per pattern, so ptn 2 reads elements 12..17.
		_p_cut_tmp[0] = _p_cut[ptn * 6 + 0];
		_p_cut_tmp[1] = _p_cut[ptn * 6 + 1];
		_p_cut_tmp[2] = _p_cut[ptn * 6 + 2];
		_p_cut_tmp[3] = _p_cut[ptn * 6 + 3];
		_p_cut_tmp[4] = _p_cut[ptn * 6 + 4];
		_p_cut_tmp[5] = _p_cut[ptn * 6 + 5];
		draw_chr_cut(app, img, x, y, _p_cut_tmp[0], _p_cut_tmp[1], _p_cut_tmp[2], _p_cut_tmp[3], _p_cut_tmp[4], _p_cut_tmp[5], pri, alpha, zoom);
	}

	private void gchr_ptn_ctrl_draw(GameLib app, int idx, int x, int y, int pri, int alpha, int zoom) {
		int i;
		GCHR_PTN_CTRL _p_gchr = gchr_ptn_ctrl_work[idx];
		PTN_DRAW _p_drw = _p_gchr.tbl[_p_gchr.ptn_idx];
		int ptn;
		// Up to two layers of the current step are drawn, and -1 skips a layer.
		for (i = 0; i < 2; i++) {
			ptn = _p_drw.ptn[i];
			if (ptn != -1) {
				gchr_ptn_draw(app, _p_gchr.img, _p_gchr.cut, ptn, x, y, pri, alpha, zoom);
			}
		}
		// After drawing, the step's frame count is lowered. At zero the next step is loaded, or
		// the entry is freed at the end of the table.
		_p_gchr.ptn_cnt--;
		if (_p_gchr.ptn_cnt <= 0) {
			if (gchr_ptn_ctrl_tbl_set(app, idx, _p_gchr.ptn_idx + 1) == -1) {
			}
		}
	}

	private void mini_map_png_set(GameLib app, int mapNum)	{
		int i;
		int j;

		app.mini_map_png_act = 0;
		// Shows the image only while scr_flg[KEY_DIR_25] is set and the map appears in the table.
		// The table ends at a row whose column 0 is -1, and each row holds the map number, a size
		// index and the position.
		if (app.scr_flg[KEY_DIR_25] != 0) {
			i = 0;
			while (mini_map_png_data_tbl[i][0] != -1) {
				if (mini_map_png_data_tbl[i][0] == mapNum) {
					j = mini_map_png_data_tbl[i][1];
					app.mini_map_png_px = mini_map_png_data_tbl[i][2];
					app.mini_map_png_py = mini_map_png_data_tbl[i][3];
					app.mini_map_png_w = (short)(Iget_image_width(shared_data.all_img[1]) * 1);
					app.mini_map_png_h = (short)(Iget_image_height(shared_data.all_img[1]) * 1);
					app.mini_map_png_siz = mini_map_png_size_tbl[j];
					app.mini_map_png_act = 1;
					break;
				}
				i++;
			}
		}
	}

	private void mini_map_png_clr(GameLib app) {
		app.mini_map_png_act = 0;

		// Frees image slot 1, the slot whose size mini_map_png_set reads.
		Iimage_free(1);
	}

	private void mini_map_png_draw(GameLib app) {
		int x, y;
		// The image is centred on the screen. The position marker and then the frame are drawn
		// over it.
		x = (screen_width - app.mini_map_png_w) / 2;
		y = (screen_height - app.mini_map_png_h) / 2;

		SprReq(
			shared_data.all_img[1]
			, x
			, y
			, -1
			, -1
			, -1
			, -1
			, 0
			, 0
			, 100
			, 100
			, 0
			, -1
			, 0
			);
		mini_map_pos_draw(app, x, y);
		mini_map_waku_draw(app, x, y, app.mini_map_png_w, app.mini_map_png_h);
	}

	private void game_map_show_init(GameLib app) {
		int dt_x;
		int dt_y;
		int zoom;
		int put_w;

		mini_map_png_set(app, app.mapNum);
		mini_map_obj_pos_set(app, app.scr_hensu[1402], app.scr_hensu[1403], app.scr_hensu[1404]);
		// Without an image, the map extent is measured in 60-pixel cells. When either side exceeds
		// KEY_DIR_8, zoom and the shown width are both doubled, which keeps the pixel size
		// unchanged. Call this before game_map_show.
		if (app.mini_map_png_act == 0) {
			dt_x = (app.scr_max_x - app.scr_min_x) / 60;
			dt_y = (app.scr_max_y - app.scr_min_y) / 60;
			zoom = 3;
			put_w = KEY_DIR_8;
			if (dt_x > put_w || dt_y > put_w) {
				zoom *= 2;
				put_w *= 2;
			}
			app.mini_map_zoom = (short)zoom;
			app.mini_map_put_w = app.mini_map_put_h = (short)put_w;
		}
	}

	private void game_map_show(GameLib app) {
		int posX;
		int posY;
		int sizX;
		int sizY;
		int putW = app.mini_map_put_w;
		int putH = app.mini_map_put_h;
		shared_data.sys_2d_ofs_x = 0;
		shared_data.sys_2d_ofs_y = 0;
		if (app.mini_map_png_act != 0) {
			mini_map_png_draw(app);
		} else {
			// The pixel size is cells × 60 / zoom, centred on 960×640. For example, 16 cells at
			// zoom 3 give 320 pixels placed at x 320.
			sizX = (putW) * 60 / app.mini_map_zoom;
			sizY = (putH) * 60 / app.mini_map_zoom;
			posX = (960 - sizX) / 2;	
			posY = (640 - sizY) / 2;
			mini_map_write(app, posX, posY, putW, putH);		
			mini_map_waku_draw(app, posX, posY, sizX, sizY);
		}
	}
}
