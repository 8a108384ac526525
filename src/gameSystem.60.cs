public partial class gameSystem
{
	private int player_main_sub(GameLib app, int num)
	{
		int ret = 0;
		return ret;
	}
	/// <summary>
	/// Returns 1 when scr_hensu-independent flag sys_save[9] is set, when boots_chk reports active
	/// boots, or when the current boss-war item has a positive value in column 2. The || operators
	/// short-circuit, so boots_chk (which rewrites app.boots_time) runs only when sys_save[9] is
	/// zero.
	/// </summary>
	private int speed_max_chk(GameLib app)
	{
		int ret = 0;

		if (app.sys_save[9] != 0 || boots_chk(app) || bos_war_item_spc_chk(app,2) > 0)
		{
			ret = 1;
		}
		return ret;
	}
	/// <summary>
	/// Counts down app.boots_time, which boots_chk also reads and writes. The pool at
	/// scr_hensu[1416 + chrNo] (capped by scr_hensu[1418 + chrNo] in bos_war_item_get) loses one
	/// point each time the timer runs out. Example: soubi_status_chk returns 5, so a reload gives
	/// 30; the next 30 calls count 30 down to 0, the last of them takes one point, and the call
	/// after that reloads 30.
	/// </summary>
	private void boots_ctrl(GameLib app)
	{
		int time;
		// scr_hensu[269 + slot] maps a party slot to a character number; the same mapping is used
		// by every per-character value below.
		int chrNo = (int)app.scr_hensu[269 + app.plyIdx];

		if ((int)app.scr_hensu[1416 + chrNo] > 0)
		{
			time = app.boots_time;
			if (time > 0)
			{
				// If the status check for 61440 drops to zero mid-count, the timer is cleared
				// without taking a point.
				if (soubi_status_chk(app, app.plyIdx, 61440) == 0)
				{
					time = 0;
				}
				else
				{
					time--;
					// An active boss-war item with a nonzero column 2 lets the timer expire
					// without cost.
					if (time <= 0 && bos_war_item_spc_chk(app,2) == 0)
					{
						app.scr_hensu[1416 + chrNo]--;
						if ((int)app.scr_hensu[1416 + chrNo] < 0)
						{
							app.scr_hensu[1416 + chrNo] = 0;
						}
					}
				}
			}
			else
			{
				// Reload happens only when the stored timer is zero or below, and it stores status
				// times 6.
				time = soubi_status_chk(app, app.plyIdx, 61440);
				time *= 6;
			}
			app.boots_time = time;
		}
	}
	/// <summary>
	/// Shares the reload rule of boots_ctrl but never decrements, so calling it does not spend time
	/// or points. With an empty pool it returns false without touching boots_time, even if
	/// chk_ply_spc(…, 8) would succeed.
	/// </summary>
	private bool boots_chk(GameLib app)
	{
		bool ret = false;
		int time;
		int chrNo = (int)app.scr_hensu[269 + app.plyIdx];

		if ((int)app.scr_hensu[1416 + chrNo] > 0)
		{
			time = app.boots_time;
			if (time > 0)
			{
				if (soubi_status_chk(app, app.plyIdx, 61440) == 0)
				{
					time = 0;
				}
			}
			else
			{
				time = soubi_status_chk(app, app.plyIdx, 61440);
				time *= 6;
			}
			app.boots_time = time;
			if (time > 0 || chk_ply_spc(app, app.plyIdx, 8) != 0)
			{
				ret = true;
			}
		}
		if (ret)
		{
			// The same two pause conditions as bos_war_item_ctrl_now veto the result after the
			// timer has already been updated.
			if (app.scr_msg_wait == 3 || Scr_lock_chk(app))
			{
				ret = false;
			}
		}
		return ret;
	}
	/// <summary>
	/// Starts a spike period by paying status × 5 from the pool at 1416 + chrNo, then uses that
	/// cost as the length of the period in calls. Example: status 2 and pool 25 gives cost 10, pool
	/// 15, spike_time 10, which is counted down to 9 in the same call, so it returns true. With
	/// pool 8 the cost is set to 0, nothing is deducted and spike_time stays 0.
	/// </summary>
	private bool spike_chk(GameLib app)
	{
		bool ret = false;
		int time;
		int chrNo = (int)app.scr_hensu[269 + app.plyIdx];

		if (app.spike_time == 0)
		{
			time = soubi_status_chk(app, app.plyIdx, 53248);
			if (time > 0)
			{
				time *= 5;
				if ((int)app.scr_hensu[1416 + chrNo] < time)
				{
					// Setting time to 0 turns the subtraction below into a no-op, so an
					// unaffordable spike costs nothing.
					time = 0;
				}
				app.scr_hensu[1416 + chrNo] -= (short)time;

				if ((int)app.scr_hensu[1416 + chrNo] < 0)
				{
					app.scr_hensu[1416 + chrNo] = 0;
				}
			}
			app.spike_time = time;
		}
		else
		{
			// A period already running counts as active even when the countdown below reaches zero
			// this call.
			ret = true;
		}
		time = app.spike_time;
		if (time > 0)
		{
			// Removing the equipment ends the period at once.
			if (soubi_status_chk(app, app.plyIdx, 53248) == 0)
			{
				app.spike_time = time = 0;
			}
			else
			{
				time--;
				app.spike_time = time;
			}
		}
		// chk_ply_spc(…, 6) can keep the result true with no timer running.
		if (time > 0 || chk_ply_spc(app, app.plyIdx, 6) != 0)
		{
			ret = true;
		}
		return ret;
	}
	/// <summary>
	/// Rebuilds a movement key from the current move direction when an earlier input is being
	/// carried over. It only acts while worpWalkOld is zero or below.
	/// </summary>
	private void srip_spc_key_set(GameLib app)
	{
		long key;

		app.not_srip_cnt = 0;
		if (app.worpWalkOld <= 0)
		{
			key = 0;
			// Codes 0 to 3 map to single bits 64, 1, 128 and 8. Codes 4 to 7 combine two of those
			// bits, the same pairings move_muki_get2 assigns to its diagonals: 4 is 0 with 1, 5 is
			// 2 with 1, 6 is 2 with 3, and 7 is 0 with 3. 0x7F and any other value leave key at 0.
			switch ((int)app.gchr_move_muki[app.plyIdx])
			{
			case 0x7F:
				break;
			case 0x00:
				key = 64L;
				break;
			case 0x01:
				key = 1L;
				break;
			case 0x02:
				key = 128L;
				break;
			case 0x03:
				key = 8L;
				break;
			case 0x04:
				key = 65L;
				break;
			case 0x05:
				key = 129L;
				break;
			case 0x06:
				key = 128L | 8L;
				break;
			case 0x07:
				key = 64L | 8L;
				break;
			}
			// A joy_memo of -1 disables the whole carry-over.
			if (app.joy_memo != -1)
			{
				// A remembered move input wins over everything else.
				if ((app.joy_memo & DEF_KEY_MOVE) != 0)
				{
					spc_key_set(app, app.joy_memo & DEF_KEY_MOVE, (sbyte)8, (sbyte)1);
					app.joySripKey = 0;
				}
				else if (key != 0)
				{
					// joySripKey is only tested here. When it or joy_chk holds a move bit, the
					// live joy_chk input is preferred, and otherwise the direction-derived key is
					// used. Either choice is also written into app.joy.
					if ((app.joy_chk & DEF_KEY_MOVE) != 0 || (app.joySripKey & DEF_KEY_MOVE) != 0)
					{
						if ((app.joy_chk & DEF_KEY_MOVE) != 0)
						{
							spc_key_set(app, app.joy_chk & DEF_KEY_MOVE, (sbyte)8, (sbyte)1);
							app.joy = app.joy_chk;
							app.joySripKey = 0;
						}
						else
						{
							spc_key_set(app, key & DEF_KEY_MOVE, (sbyte)8, (sbyte)1);
							app.joy = key;
							app.joySripKey = 0;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Snaps a character down to a multiple of spd, with spd capped at KEY_DIR_3; spd must not be
	/// zero. The remainder comes from gchr_x, but it is subtracted from gchr_object_x and the
	/// result is copied back to gchr_x. C# % keeps the sign, so x = -5 with spd 4 gives -1 and
	/// moves the position to -4.
	/// </summary>
	private void ply_pos_correct(GameLib app, int num, int spd)
	{
		if (spd > KEY_DIR_3)
		{
			spd = KEY_DIR_3;
		}
		int modX = (int)app.gchr_x[num] % spd;
		int modY = (int)app.gchr_y[num] % spd;
		if (modX != 0)
		{
			app.gchr_x[num] = (short)(app.gchr_object_x[num] -= (short)modX);
			// Rebuilds the 16.16 fixed-point copy so later sub-pixel motion starts from the
			// snapped position.
			app.ply_fmov_x[num] = (int)((long)((int)app.gchr_x[num] * 65536));
		}
		if (modY != 0)
		{
			app.gchr_y[num] = (short)(app.gchr_object_y[num] -= (short)modY);
			app.ply_fmov_y[num] = (int)((long)((int)app.gchr_y[num] * 65536));
		}
	}
	/// <summary>
	/// Tells which side of character num the center of chkNum lies on, using the same direction
	/// codes as move_muki_get: 0 is +x, 1 is -y, 2 is -x and 3 is +y. Returns -1 when the boxes
	/// overlap or num spans neither center line. num is measured with gchr_x/gchr_y, while chkNum
	/// is measured with gchr_object_x/gchr_object_y.
	/// </summary>
	private sbyte line_hit_chk(GameLib app, int num, int chkNum)
	{
		int sizeX = (int)app.gchr_atr_size_x[num] - 1;
		int sizeY = (int)app.gchr_atr_size_y[num] - 1;
		int centerX = (int)app.gchr_object_x[chkNum] + (int)app.gchr_atr_size_x[chkNum] / 2;
		int centerY = (int)app.gchr_object_y[chkNum] + (int)app.gchr_atr_size_y[chkNum] / 2;
		// The column test has priority. If num spans chkNum's center X, the row test is never
		// tried, even when neither vertical result applies.
		if ((int)app.gchr_x[num] <= centerX && (int)app.gchr_x[num] + sizeX >= centerX)
		{
			if ((int)app.gchr_y[num] >= (int)app.gchr_object_y[chkNum] + ((int)app.gchr_atr_size_y[chkNum] - 1))
			{
				return 1;
			}
			if ((int)app.gchr_y[num] + sizeY <= (int)app.gchr_object_y[chkNum])
			{
				return 3;
			}
		}
		else if ((int)app.gchr_y[num] <= centerY && (int)app.gchr_y[num] + sizeY >= centerY)
		{
			if ((int)app.gchr_x[num] >= (int)app.gchr_object_x[chkNum] + ((int)app.gchr_atr_size_x[chkNum] - 1))
			{
				return 2;
			}
			if ((int)app.gchr_x[num] + sizeX <= (int)app.gchr_object_x[chkNum])
			{
				return 0;
			}
		}
		return -1;
	}
	/// <summary>
	/// Picks the dominant axis of the offset from src to dst and returns 0, 1, 2 or 3. Ties,
	/// including a zero offset, go horizontal. Example: src (0,0) and dst (-5,3) gives 5 ≥ 3, and
	/// dstX &lt; srcX, so the result is 2.
	/// </summary>
	private sbyte move_muki_get(GameLib app, short srcX, short srcY, short dstX, short dstY)
	{
		short distX = (short)(dstX - srcX);
		short distY = (short)(dstY - srcY);
		if (distX < 0)
		{
			distX *= -1;
		}
		if (distY < 0)
		{
			distY *= -1;
		}
		sbyte muki;
		if (distX < distY)
		{
			if (dstY > srcY)
			{
				muki = 3;
			}
			else
			{
				muki = 1;
			}
		}
		else if (dstX < srcX)
		{
			muki = 2;
		}
		else
		{
			muki = 0;
		}
		return muki;
	}
	/// <summary>
	/// Returns a diagonal 4 to 7 whenever both offsets are nonzero, however small one is, so
	/// (100,1) already counts as diagonal. 4 is +x/-y, 5 is -x/-y, 6 is -x/+y and 7 is +x/+y. Pure
	/// axis offsets fall back to the move_muki_get rule.
	/// </summary>
	private sbyte move_muki_get2(GameLib app, short srcX, short srcY, short dstX, short dstY)
	{
		short distX = (short)(dstX - srcX);
		short distY = (short)(dstY - srcY);
		if (distX < 0)
		{
			distX *= -1;
		}
		if (distY < 0)
		{
			distY *= -1;
		}
		sbyte muki;
		if (distX != 0 && distY != 0)
		{
			if (dstY > srcY)
			{
				if (dstX < srcX)
				{
					muki = 6;
				}
				else
				{
					muki = 7;
				}
			}
			else if (dstX < srcX)
			{
				muki = 5;
			}
			else
			{
				muki = 4;
			}
		}
		else if (distX < distY)
		{
			if (dstY > srcY)
			{
				muki = 3;
			}
			else
			{
				muki = 1;
			}
		}
		else if (dstX < srcX)
		{
			muki = 2;
		}
		else
		{
			muki = 0;
		}
		return muki;
	}
	/// <summary>
	/// Runs when character num must be placed again, either from a matching entry in fall_area_tbl
	/// or by sending it back to its stored entry point. Party slots with no assigned character
	/// (negative mapping) are ignored.
	/// </summary>
	private void worp_pos_para_set(GameLib app, int num)
	{
		int idx;
		int areaIdx;
		int chipX;
		int chipY;
		int mapNo;
		int fallFlg = 0;
		int dmg;
		int subNum;
		int areaCnt = 0;
		if (num < 2 && (int)app.scr_hensu[269 + num] < 0)
		{
			return;
		}
		if (num == (int)app.old_ply_act_num)
		{
			app.old_ply_act_num = -1;
		}
		// Pixel positions are turned into 60-pixel cells for the table test.
		chipX = (int)app.gchr_x[num] / 60;
		chipY = (int)app.gchr_y[num] / 60;
		// The map key takes the low 6 bits of scr_hensu[299] shifted left by 2 and ORs in
		// scr_hensu[300].
		mapNo = ((int)app.scr_hensu[299] & 63) << 2 | (int)app.scr_hensu[300];

		// Counts table rows up to the -1 sentinel in column 0.
		for (; fall_area_tbl[areaCnt][0] != -1; areaCnt++) {
		}
		areaIdx = 0;
		// Takes the first row whose map matches, whose inclusive cell rectangle (columns 0 to 3)
		// contains the position and whose column 5 is zero. With no match, areaIdx equals areaCnt,
		// so fall_worp_tbl needs a row at that index too; its column 0 decides which branch runs.
		for (; areaIdx < areaCnt; areaIdx++)
		{
			if (mapNo == fall_area_tbl[areaIdx][4] && chipX >= fall_area_tbl[areaIdx][0] && chipY >= fall_area_tbl[areaIdx][1] && chipX <= fall_area_tbl[areaIdx][2] && chipY <= fall_area_tbl[areaIdx][3] && (int)fall_area_tbl[areaIdx][5] == 0)
			{
				break;
			}
		}
		app.makParCnt = fall_worp_tbl[areaIdx][0];
		// scr_hensu[1397] is a one-shot flag. It is consumed here, and it is also what sets
		// mst_lok_fall further down.
		if ((int)app.scr_hensu[1397] != 0)
		{
			app.scr_hensu[1397] = 0;
			if ((app.scr_hensu[1394] & USER_KEY_BUTTON_MAX) == 0)
			{
				app.scr_hensu[1394] &= ~2;
			}
			fallFlg = 1;
		}
		if (app.makParCnt > 0)
		{
			idx = 0;
			for (; idx < 3; idx++)
			{
				app.makParDat[idx] = fall_worp_tbl[areaIdx][idx + 1];
			}
			// A fourth parameter is unpacked as direction in bits 0–1 and position in bits 2–7.
			// Example: 183 gives direction 3 and position 45. The count then becomes 5 because one
			// value was split into two.
			if (app.makParCnt > 3)
			{
				int worpDat = (int)fall_worp_tbl[areaIdx][idx + 1];
				int worpPos;
				int worpDir;
				worpDir = worpDat & 3;
				worpPos = (worpDat >> 2) & 63;
				app.makParDat[idx] = worpPos;
				app.makParDat[idx + 1] = worpDir;
				app.makParCnt = 5;
			}
			if ((int)app.gchr_char_type[num] == 0)
			{
				if ((app.scr_hensu[1394] & 8) != 0)
				{
					app.gchr_flg[(int)app.ply_act_num] |= KEY_DIR_4;
					lift_chr_flg_set(app,(int)app.old_ply_act_num);
					app.old_ply_act_num = -1;
				}
				// Slots 11, 3 and 0 are the same script-request slots gctrl_Scr_event_go_chk_sub
				// fills when it starts an event.
				app.scr_hensu[11] = (short)num;
				app.scr_hensu[3] = KEY_DIR_MENU;
				app.scr_hensu[0] = 1;
				if (fallFlg != 0)
				{
					app.mst_lok_fall = 1;
				}
			}
			else
			{
				app.gchr_flg[num] |= KEY_DIR_4;
				lift_chr_flg_set(app, num);
			}
		}
		else
		{
			// With no table row, the character goes back to a stored position. The values passed
			// as chipx/chipy go straight into gchr_x/gchr_y, so they are in position units, not
			// the 60-pixel cells computed above.
			app.ply_ent_flg = 0;
			chipX = (int)app.gchr_make_x[num];
			chipY = (int)app.gchr_make_y[num];
			if ((int)app.gchr_char_type[num] == 0)
			{
				app.ply_ent_flg = 3;
				chipX = (int)app.scr_hensu[1426 + num];
				chipY = (int)app.scr_hensu[1428 + num];
				dmg = 0;
				int chrNo;
				int subChrNo;
				chrNo = (int)app.scr_hensu[269 + num];
				if (chrNo >= 0 && chrNo < 2)
				{
					// The penalty is 5% of the value at 1414 + chrNo, which bos_war_item_get uses
					// as maximum HP; 250 gives 12 by integer division. HP is floored at 1, so this
					// penalty never kills.
					dmg = (int)app.scr_hensu[1414 + chrNo] * 5 / 100;
				}
				app.gchr_hp[num] -= (short)dmg;
				if ((int)app.gchr_hp[num] <= 0)
				{
					app.gchr_hp[num] = 1;
				}
				if ((int)(app.scr_hensu[1394] & 128) != 0)
				{
					// (num + 1) & 1 selects the other party slot, 0 ↔ 1. It also takes the penalty
					// when bit 128 of scr_hensu[1394] is set.
					subNum = (int)(num + 1 & 1);
					subChrNo = (int)app.scr_hensu[269 + subNum];
					if (subChrNo >= 0 && subChrNo < 2)
					{
						dmg = (int)app.scr_hensu[1414 + subChrNo] * 5 / 100;
						app.gchr_hp[subNum] -= (short)dmg;
						if ((int)app.gchr_hp[subNum] <= 0)
						{
							app.gchr_hp[subNum] = 1;
						}
					}
				}
				app.cptDrw |= 2;
				if (num == app.plyIdx)
				{
					app.worpPosX = (short)chipX;
					app.worpPosY = (short)chipY;
					app.worpMuki = app.gchr_muki[num];
					app.worpMap = (short)app.scr_hensu[1424 + app.plyIdx];
					app.scr_hensu[6] = 6;
					app.local_map_jmp = -1;
				}
				else
				{
					gctrl_chara_worp(app, num, (short)chipX, (short)chipY, (short)app.gchr_muki[num]);
				}
			}
			else
			{
				gctrl_chara_worp(app, num, (short)chipX, (short)chipY, (short)app.gchr_muki[num]);
			}
			sp_chr_hensu_set(app, num);
		}
	}
	/// <summary>
	/// Moves character num to (chipx, chipy) facing muki and resets the scroll, motion and view
	/// state that depends on position. For the two party slots it also saves or restores entry
	/// points in scr_hensu[1426/1428 + slot], with the direction packed into scr_hensu[1613]: slot
	/// 0 uses the low byte and slot 1 the high byte.
	/// </summary>
	private void gctrl_chara_worp(GameLib app, int num, short chipx, short chipy, short muki)
	{
		if (num == app.plyIdx)
		{
			app.ms_lock_cnt = 0;
			fukidasi_ctrl(app, -1);
		}
		if (num < 2)
		{
			app.ply_dam[num] = 0;
			app.old_speed = (sbyte)-1;
			if (num == app.plyIdx)
			{
				app.first_suberi_flg = 0;
			}
			app.chr_ptn_lock_wait[num] = 0;
		}
		app.scr_hensu[1394] &= ~32;
		app.next_sroll_init = 2;
		// -9999 together with next_sroll_init = 2 makes the scroll position be rebuilt instead of
		// carried over.
		app.scr_x = app.scr_y = -9999;
		app.add_scr_x = app.add_scr_y = 0;
		muki &= (short)0xFF;
		if (num == app.plyIdx)
		{
			spc_key_init(app);
		}
		app.gchr_x[num] = app.gchr_object_x[num] = chipx;
		app.gchr_y[num] = app.gchr_object_y[num] = chipy;
		int idx;
		short subMuki;
		short subX;
		short subY;
		short entMuki;
		short entX;
		short entY;
		if (num < 2)
		{
			app.ply_fmov_x[num] = (int)((long)((int)app.gchr_x[num] * 65536));
			app.ply_fmov_y[num] = (int)((long)((int)app.gchr_y[num] * 65536));
			// Bit 2048 of scr_hensu[1394] chooses between saving this position as the entry point
			// (clear) and restoring the saved one (set).
			if ((int)(app.scr_hensu[1394] & 2048) == 0)
			{
				if (app.ply_ent_flg >= 2)
				{
					app.scr_hensu[1426 + num] = chipx;
					app.scr_hensu[1428 + num] = chipy;
					if (num == 0)
					{
						// Example: 1613 = 0x0302 and muki 1 for slot 1 gives 0x0102, leaving slot
						// 0's byte intact.
						app.scr_hensu[1613] = (short)((int)((int)app.scr_hensu[1613] & 65280) | muki & 255);
					}
					else
					{
						app.scr_hensu[1613] = (short)((short)((int)app.scr_hensu[1613] & 255) | (int)((uint)((muki & 255) << 8) & 0xFFFF));
					}
					// The partner's entry point is saved as well. The one-shot overrides
					// worpMukiSub/worpPosXSub are consumed and reset to -1. num is flipped to the
					// partner and flipped back, and later code relies on it naming the original
					// slot again.
					if (app.plyIdx == num && (app.scr_hensu[1394] & 2) == 0)
					{
						subMuki = muki;
						subX = chipx;
						subY = chipy;
						if (app.worpMukiSub != -1)
						{
							subMuki = app.worpMukiSub;
							app.worpMukiSub = -1;
						}
						if (app.worpPosXSub != -1)
						{
							subX = (short)app.worpPosXSub;
							subY = (short)app.worpPosYSub;
							app.worpPosXSub = app.worpPosYSub = -1;
						}
						num = num + 1 & 1;
						app.scr_hensu[1426 + num] = subX;
						app.scr_hensu[1428 + num] = subY;
						if (num == 0)
						{
							app.scr_hensu[1613] = (short)((int)((int)app.scr_hensu[1613] & 65280) | subMuki & 255);
						}
						else
						{
							app.scr_hensu[1613] = (short)((short)((int)app.scr_hensu[1613] & 255) | (int)((uint)((subMuki & 255) << 8) & 0xFFFF));
						}
						app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)subMuki;
						num = num + 1 & 1;
					}
				}
			}
			else if (num != app.ply_sub_num || (app.scr_hensu[1394] & 2) == 0)
			{
				// Restoring replaces the chipx/chipy/muki arguments. That matters below, because
				// chipx is reused to place a carried character.
				chipx = app.scr_hensu[1426 + num];
				app.gchr_x[num] = app.gchr_object_x[num] = chipx;
				chipy = app.scr_hensu[1428 + num];
				app.gchr_y[num] = app.gchr_object_y[num] = chipy;
				if (num == 0)
				{
					muki = (short)((int)app.scr_hensu[1613] & 255);
				}
				else
				{
					muki = (short)((int)app.scr_hensu[1613] >> 8 & 255);
				}
			}
		}
		// ply_ent_flg is consumed by this call and reset to 0 at the end of the block. Values 1–2
		// start a 4-step entry walk unless bit 2048 or 128 (2176) is set. Values below 2 also save
		// entry points and call ply_buf_chg.
		if (app.ply_ent_flg > 0)
		{
			if (num == app.plyIdx && app.ply_ent_flg <= 2)
			{
				if ((app.scr_hensu[1394] & 2176) == 0)
				{
					app.worpWalk = app.worpWalkOld = 4;
				}
			}
			if (app.ply_ent_flg < 2 && num == app.plyIdx)
			{
				if ((int)(app.scr_hensu[1394] & 2048) == 0)
				{
					app.scr_hensu[1426 + num] = chipx;
					app.scr_hensu[1428 + num] = chipy;
					if (num == 0)
					{
						app.scr_hensu[1613] = (short)((int)((int)app.scr_hensu[1613] & 65280) | muki & 255);
					}
					else
					{
						app.scr_hensu[1613] = (short)((short)((int)app.scr_hensu[1613] & 255) | (int)((uint)((muki & 255) << 8) & 0xFFFF));
					}
					if ((app.scr_hensu[1394] & 2) == 0)
					{
						entMuki = muki;
						entX = chipx;
						entY = chipy;
						if (app.worpMukiSub != -1)
						{
							entMuki = app.worpMukiSub;
							app.worpMukiSub = -1;
						}
						if (app.worpPosXSub != -1)
						{
							entX = (short)app.worpPosXSub;
							entY = (short)app.worpPosYSub;
							app.worpPosXSub = app.worpPosYSub = -1;
						}
						num = num + 1 & 1;
						app.scr_hensu[1426 + num] = entX;
						app.scr_hensu[1428 + num] = entY;
						if (num == 0)
						{
							app.scr_hensu[1613] = (short)((int)((int)app.scr_hensu[1613] & 65280) | entMuki & 255);
						}
						else
						{
							app.scr_hensu[1613] = (short)((short)((int)app.scr_hensu[1613] & 255) | (int)((uint)((entMuki & 255) << 8) & 0xFFFF));
						}
						app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)entMuki;
						num = num + 1 & 1;
					}
				}
				ply_buf_chg(app, chipx, chipy, 0);
			}
			app.ply_ent_flg = 0;
		}
		app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)muki;
		chr_height_set(app, num);
		// When num is the character named in scr_hensu[1395], the view is rebuilt. With
		// scr_hensu[290] set, the partner's view is built first, so num's view is the one left
		// active.
		if (num == (int)app.scr_hensu[1395])
		{
			if (app.scr_hensu[290] != 0)
			{
				app.scr_now_x = app.gchr_x[num + 1 & 1];
				app.scr_now_y = app.gchr_y[num + 1 & 1];
				gctrl_char_view_change(app, num + 1 & 1);
			}
			app.scr_now_x = app.gchr_x[num];
			app.scr_now_y = app.gchr_y[num];
			gctrl_char_view_change(app, num);
			app.player_walk_end_flg = app.player_walk_end_flg_bk;
			app.player_walk_end_flg_bk = 0;
			app.map_rewrite_flg = 1;
			app.view_char = -1;
			app.scr_flg[KEY_DIR_1] = 0;
			app.flo_ply_sub_flg = 0;
			app.ply_slw_cnt[0] = app.ply_slw_cnt[1] = 0;
			if (app.mag_atk_cnt > 0)
			{
				app.mag_atk_cnt = 0;
			}
			app.cptDrw |= 2;
			if (app.ply_efe_num == 5)
			{
				app.worpWalk = app.worpWalkOld = 0;
			}
			if (app.scr_flg[KEY_DIR_5] != 0)
			{
				app.scr_flg[KEY_DIR_5] = 0;
			}
			idx = app.eveChrCnt - 1;
			// Type-1 characters with flag bit 1 return to their spawn points unless
			// scr_flg[KEY_DIR_3] is set.
			for (; idx >= 0; idx--)
			{
				if (app.gchr_char_type[idx] == 1 && app.scr_flg[KEY_DIR_3] == 0 && ((int)app.gchr_flg[idx] & 1) != 0)
				{
					app.gchr_x[idx] = app.gchr_object_x[idx] = app.gchr_make_x[idx];
					app.gchr_y[idx] = app.gchr_object_y[idx] = app.gchr_make_y[idx];
					chr_height_set(app, idx);
				}
			}
			idx = 0;
			for (; idx < 1; idx++)
			{
				app.tama_flg[idx] = 0;
			}
		}
		if (num == 0)
		{
			if (app.scr_hensu[1395] == 0)
			{
				app.ply_efe_num = app.ply_efe_cnt = -1;
				app.gchr_flg[num] &= ~(int)(1 << 19);
			}
			// A pending old_ply_act_num is promoted back to ply_act_num, and bit 8 marks the
			// pairing active again.
			if (app.old_ply_act_num != -1)
			{
				app.scr_hensu[1394] |= 8;
				app.ply_act_num = app.old_ply_act_num;
				app.old_ply_act_num = -1;
			}
			if ((app.scr_hensu[1394] & KEY_DIR_0) != 0)
			{
				if (app.ply_act_num > 0)
				{
					// The carried character is placed so that its bottom sits 8 below the player's
					// top edge. Example: player y 300 and height 40 gives 300 + 8 − 39 = 269. Its
					// direction is forced to 3 unless it is slot 1.
					chipy = (short)((int)app.gchr_y[num] + 8 - ((int)app.gchr_atr_size_y[app.ply_act_num] - 1));
					app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = chipx;
					app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = chipy;
					if (app.ply_act_num != 1)
					{
						muki = 3;
					}
					app.gchr_muki[app.ply_act_num] = app.gchr_move_muki[app.ply_act_num] = (sbyte)muki;
					if (app.ply_act_num < 2)
					{
						app.ply_fmov_x[app.ply_act_num] = (int)((long)((int)app.gchr_x[app.ply_act_num] * 65536));
						app.ply_fmov_y[app.ply_act_num] = (int)((long)((int)app.gchr_y[app.ply_act_num] * 65536));
						app.ply_fmov_muki[app.ply_act_num] = (sbyte)app.gchr_muki[app.ply_act_num];
					}
				}
				else if (app.old_ply_act_num == -1)
				{
					// 1036 is 1024 | 8 | 4, so this clears the pairing bits when there is nothing
					// to carry.
					app.scr_hensu[1394] &= ~1036;
				}
				else
				{
					app.scr_hensu[1394] |= 8;
					app.ply_act_num = app.old_ply_act_num;
					app.old_ply_act_num = -1;
				}
			}
		}
		if (app.draw_fall_line != 0)
		{
			app.draw_fall_line = 0;
			app.draw_chr_zoom = 100;
			app.chr_eve_fal_siz = -1;
			app.chr_eve_num_sub = -1;
			app.chr_eve_num = -1;
			if (num < 2)
			{
				app.draw_fall_line_fall[num] = 0;
				app.draw_chr_zoom_fall[num] = 100;
			}
		}
		app.now_chr_worp_flg = 1;
		if (num == app.plyIdx)
		{
			map_top_obj_chk(app);
		}
	}
	/// <summary>
	/// Scans characters from the highest index down, skipping num, and returns the first one that
	/// is on screen, alive and without the KEY_DIR_20 flag, and lies closer to (x, y) than num's
	/// width minus KEY_DIR_4. Returns -1 when none qualify, because the loop runs out.
	/// </summary>
	private int chr_touch_chk(GameLib app, int num, short x, short y)
	{
		int idx = app.eveChrCnt - 1;
		for (; idx >= 0; idx--)
		{
			if (idx == num)
			{
				continue;
			}
			if (chk_scr_area(app, idx, (int)app.gchr_x[idx], (int)app.gchr_y[idx], 0, 0) && gchr_chk_life(app, idx) && ((int)app.gchr_flg[idx] & KEY_DIR_20) == 0)
			{
				int dis = sub_dis_get_light(app, x, y, app.gchr_x[idx], app.gchr_y[idx]);
				if (dis < (int)app.gchr_atr_size_x[num] - KEY_DIR_4)
				{
					break;
				}
			}
		}
		return idx;
	}
	/// <summary>
	/// Ends a route-following loop early by jumping its index to the count and syncing the target
	/// and fixed-point positions to where the character stands. It has no effect when num has no
	/// route slot.
	/// </summary>
	private void move_lop_end_set(GameLib app, int num)
	{
		int moveIdx = move_chr_chk(app, num);
		if (moveIdx >= 0)
		{
			app.move_pos_idx[moveIdx] = app.move_pos_cnt[moveIdx];
			app.gchr_object_x[num] = app.gchr_x[num];
			app.gchr_object_y[num] = app.gchr_y[num];
			app.move_lop_flg[moveIdx] = 0;
			app.move_lop_chr = -1;
			if (num < 2)
			{
				app.ply_fmov_x[num] = (int)((long)((int)app.gchr_x[num] * 65536));
				app.ply_fmov_y[num] = (int)((long)((int)app.gchr_y[num] * 65536));
			}
		}
	}
	private bool gctrl_Scr_event_go_chk(GameLib app, short ev_num)
	{
		return gctrl_Scr_event_go_chk_sub(app, ev_num, 0);
	}
	/// <summary>
	/// Tries to start the script attached to character ev_num. mode 0 starts it; any other mode
	/// only reports whether it could start. scr_move_flg and, once the guard passes, slots 2, 10
	/// and 1408/1410 are written even when it returns false or only probes.
	/// </summary>
	private bool gctrl_Scr_event_go_chk_sub(GameLib app, short ev_num, sbyte mode)
	{
		bool ret = false;
		app.scr_move_flg = 4;
		// The guard blocks characters with bit 29 set, type-1 characters, and any start while
		// another event is running (scr_flg[KEY_DIR_24] or scr_hensu[3] nonzero).
		if (((int)app.gchr_flg[(int)ev_num] & 536870912) == 0 && app.scr_flg[KEY_DIR_24] == 0 && app.scr_hensu[3] == 0 && (int)app.gchr_char_type[(int)ev_num] != 1)
		{
			app.scr_hensu[2] = (short)app.scr_hensu[KEY_DIR_3];
			app.scr_hensu[10] = (short)ev_num;
			app.scr_hensu[1408 + app.plyIdx] = (short)app.gchr_object_x[app.plyIdx];
			app.scr_hensu[1410 + app.plyIdx] = (short)app.gchr_object_y[app.plyIdx];
			int pos = scr_action_chk_sub(app, app.scr_label[(int)app.scr_hensu[KEY_DIR_3]], tbl_make_base[1], tbl_make_makFlg[1], mode);
			if (pos >= 0)
			{
				// The byte after the found label position is the event code; 0 means there is
				// nothing to run.
				int code = get_byte_code(app, pos + 1);
				if (code != 0)
				{
					int goFlg = 1;
					if (code == KEY_DIR_10 && !eve_msg_go_chk(app))
					{
						goFlg = 0;
					}
					if (goFlg == 1)
					{
						if (code == 4 && app.set_par_flg == 0)
						{
							app.makParCnt = 0;
						}
						if (mode == 0)
						{
							app.movKey = 0;
							app.eve_chr_num = ev_num;
							app.scr_hensu[3] = (short)code;
							app.scr_hensu[0] = 2;
							app.scr_flg[KEY_DIR_24] = 1;
							app.scr_hensu[1398] = (short)app.plyIdx;
							scr_eve_move_suikomi_init(app);
							app.scr_msg_next_cnt = 0;
						}
						ret = true;
					}
				}
			}
		}
		return ret;
	}
	/// <summary>
	/// Tests whether the point (x, y) plus KEY_DIR_0 lies inside the active player's box, edges
	/// included; num only indexes itemDspCnt. Bit 16384 marks a boss-war item whose number is in
	/// the low 12 bits. Other items are handed to item_chk or the item table.
	/// </summary>
	private void ply_getItem_chk(GameLib app, int num, int x, int y, int item)
	{
		x += KEY_DIR_0;
		y += KEY_DIR_0;
		if (x >= (int)app.gchr_x[app.plyIdx] && x <= (int)app.gchr_x[app.plyIdx] + (int)app.gchr_atr_size_x[app.plyIdx] && y >= (int)app.gchr_y[app.plyIdx] && y <= (int)app.gchr_y[app.plyIdx] + (int)app.gchr_atr_size_y[app.plyIdx])
		{
			if ((item & 16384) != 0)
			{
				item &= 4095;
				bos_war_item_get(app, item);
				snd_req_sub(app, 9, (sbyte)1);
				app.itemDspCnt[num] = 0;
				return;
			}
			int useVal;
			int itemAtr = item_dat_tbl[item][0];
			if ((int)(itemAtr & KEY_DIR_4) != 0)
			{
				useVal = item_dat_tbl[item][2];
				app.selUse = 0;
			}
			else
			{
				item_chk(app, item, 1);
				app.scr_hensu[3] = 59;
				app.scr_hensu[0] = 1;
			}
			snd_req_sub(app, 9, (sbyte)1);
			app.itemDspCnt[num] = 0;
		}
	}
	private void bos_war_item_init(GameLib app)
	{
		app.bosWarItemGetNum = -1;
		app.bosWarItemGetTim = 0;
		app.bosWarItemGetTimMax = 0;
	}
	/// <summary>
	/// Applies boss-war item `item`: column 9 is its duration in calls, column 7 heals HP and
	/// column 8 adjusts the pool at 1416 + chrNo, both as a percentage of the maximum. A duration
	/// of zero or less clears the active item instead.
	/// </summary>
	private void bos_war_item_get(GameLib app, int item)
	{
		int time = bos_war_item_stat_tbl[item][9];
		if (time > 0)
		{
			app.bosWarItemGetNum = (short)item;
			app.bosWarItemGetTim = app.bosWarItemGetTimMax = (short)time;
		}
		else
		{
			bos_war_item_init(app);
		}
		int val = bos_war_item_stat_tbl[item][7];
		if (val != 0)
		{
			if (val > 0)
			{
				int plyNum;
				int chrNo;
				int maxHp;
				int hp;
				int rate;
				int healFlg = 0;
				rate = val;
				plyNum = app.plyIdx;
				chrNo = (int)app.scr_hensu[269 + plyNum];
				if (chrNo >= 0 && chrNo < 2)
				{
					maxHp = (int)app.scr_hensu[1414 + chrNo];
					val = maxHp;
					if ((int)app.gchr_hp[plyNum] < maxHp)
					{
						// Example: max 200, hp 150 and rate 30 gives 60, which is trimmed to 50,
						// so hp becomes 200. Negative column 7 values are ignored, and HP is also
						// mirrored into scr_hensu[1412 + chrNo].
						val = val * rate / 100;
						hp = (int)app.gchr_hp[plyNum];
						if (hp + val > maxHp)
						{
							val = maxHp - hp;
						}
						hp += val;
						app.gchr_hp[plyNum] = (short)hp;
						app.scr_hensu[1412 + chrNo] = (short)app.gchr_hp[plyNum];
						healFlg = 1;
					}
				}
				if (healFlg != 0)
				{
					snd_req_sub(app, 14, (sbyte)1);
				}
			}
		}
		val = bos_war_item_stat_tbl[item][8];
		if (val != 0)
		{
			if (val > 0)
			{
				int plyNum;
				int chrNo;
				int maxMp;
				int mp;
				int rate;
				int healFlg = 0;
				rate = val;
				plyNum = app.plyIdx;
				chrNo = (int)app.scr_hensu[269 + plyNum];
				if (chrNo >= 0 && chrNo < 2)
				{
					maxMp = (int)app.scr_hensu[1418 + chrNo];
					val = maxMp;
					if ((int)app.scr_hensu[1416 + chrNo] < maxMp)
					{
						val = val * rate / 100;
						mp = (int)app.scr_hensu[1416 + chrNo];
						if (mp + val > maxMp)
						{
							val = maxMp - mp;
						}
						mp += val;
						app.scr_hensu[1416 + chrNo] = (short)mp;
						healFlg = 1;
					}
				}
				if (healFlg != 0)
				{
					snd_req_sub(app, 14, (sbyte)1);
				}
			}
			else
			{
				// A negative column 8 drains by that percentage of the maximum. Example: max 80
				// and −25 gives 20, so a pool of 15 clamps to 0. An empty pool is left alone and
				// plays no sound.
				int plyNum;
				int chrNo;
				int mp;
				int rate;
				int dmgFlg = 0;
				rate = val * -1;
				plyNum = app.plyIdx;
				chrNo = (int)app.scr_hensu[269 + plyNum];
				if (chrNo >= 0 && chrNo < 2 && (int)app.scr_hensu[1416 + chrNo] > 0)
				{
					val = (int)app.scr_hensu[1418 + chrNo];
					val = val * rate / 100;
					mp = (int)app.scr_hensu[1416 + chrNo];
					mp -= val;
					if (mp < 0)
					{
						mp = 0;
					}
					app.scr_hensu[1416 + chrNo] = (short)mp;
					dmgFlg = 1;
				}
				if (dmgFlg != 0)
				{
					snd_req_sub(app, 14, (sbyte)1);
				}
			}
		}
	}
	/// <summary>
	/// The item timer runs only while message wait state 3 and Scr_lock_chk are both inactive, so
	/// drawing and countdown pause together.
	/// </summary>
	private int bos_war_item_ctrl_now(GameLib app)
	{
		int ret = 0;
		if (app.bosWarItemGetTim > 0 && app.scr_msg_wait != 3 && !Scr_lock_chk(app))
		{
			ret = 1;
		}
		return ret;
	}
	private void bos_war_item_ctrl(GameLib app)
	{
		if (bos_war_item_ctrl_now(app) != 0)
		{
			// One tick per call. At zero the item is cleared through bos_war_item_init.
			app.bosWarItemGetTim -= 1;
			if (app.bosWarItemGetTim <= 0)
			{
				bos_war_item_init(app);
			}
		}
	}
	private void bos_war_item_ckpt_draw(GameLib app)
	{
		if (bos_war_item_ctrl_now(app) != 0)
		{
			int barX, barY, drawX, drawY, texX, texY, barW, barH, gaugeW, itemNo, fontIdx, texCols, tblVal, dstW, dstH;
			int scale = 75;
			dstW = 72 * scale / KEY_DIR_24;
			dstH = 72 * scale / KEY_DIR_24;
			int iconOfsX = KEY_DIR_24 * scale / 100 + 4;
			int iconOfsY = KEY_DIR_24 * scale / 100 - 8;
			barW = (int)USER_KEY_BUTTON_MAX;
			barH = 4;
			barX = (screen_width - barW + iconOfsX) / 2;
			barY = screen_height - KEY_DIR_12;
			gaugeW = (int)app.bosWarItemGetTim * (int)((int)SYS_KEY_BUTTON_ON);
			// Max × SYS_KEY_BUTTON_ON / barW is the number of scaled ticks per pixel, so this
			// division turns the scaled remaining time into a filled width of at most about barW.
			gaugeW /= (int)app.bosWarItemGetTimMax * (int)((int)SYS_KEY_BUTTON_ON) / barW;
			// A running timer always shows at least one pixel.
			if ((int)app.bosWarItemGetTim > 0 && gaugeW == 0)
			{
				gaugeW = 1;
			}
			__setColor(app, 0xFFFFFF);
			_fillRect(barX - 2, barY - 2, barW + 4, barH + 4);
			__setColor(app, 0x00FFFF);
			_fillRect(barX, barY, gaugeW, barH);
			__setColor(app, 0x000000);
			_fillRect(barX + gaugeW, barY, barW - gaugeW, barH);
			itemNo = (int)app.bosWarItemGetNum;
			fontIdx = 2;
			texCols = 7;
			tblVal = (int)bos_war_item_stat_tbl[itemNo][10];
			// Column 10 indexes a 7-column icon sheet of KEY_DIR_24-sized cells. Example: 9 gives
			// column 2, row 1.
			texX = tblVal % texCols * KEY_DIR_24;
			texY = tblVal / texCols * KEY_DIR_24;
			drawX = barX - iconOfsX;
			drawY = barY - iconOfsY + barH;
			SprReq(shared_data.sys_tex_font[fontIdx], drawX, drawY, texX, texY, KEY_DIR_24, KEY_DIR_24, 0, 0, dstW, dstH, 0, -1, 0);
			__setColor(app, 0xFFFFFF);
			tblVal = (int)bos_war_item_stat_tbl[itemNo][KEY_DIR_0];
			if (tblVal >= 0)
			{
				drawX = barX;
				drawY = barY - KEY_DIR_20;
				_drawString(bos_war_item_name_tbl[tblVal], drawX, drawY);
			}
		}
	}
	/// <summary>
	/// Returns column chk_item_work of the active boss-war item. It returns 0 when no item is held
	/// (number -1) or the number is 5 or more.
	/// </summary>
	private int bos_war_item_spc_chk(GameLib app, int chk_item_work)
	{
		int itemNo;
		int ret = 0;
		itemNo = (int)app.bosWarItemGetNum;
		if (itemNo >= 0 && itemNo < 5)
		{
			ret = bos_war_item_stat_tbl[itemNo][chk_item_work];
		}
		return ret;
	}
	/// <summary>
	/// Scales dmg by the item's percentage and never returns below 0. Example: 80 with 25 gives
	/// 100; with −150 it gives −40, which clamps to 0. A rate of 0 leaves dmg unchanged.
	/// </summary>
	private int bos_war_item_spc_calc(GameLib app, int dmg, int chk_item_work)
	{
		int rate = (int)bos_war_item_spc_chk(app, chk_item_work);
		if (rate != 0)
		{
			dmg += dmg * rate / 100;
			if (dmg < 0)
			{
				dmg = 0;
			}
		}
		return dmg;
	}
}
