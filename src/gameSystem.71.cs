/*
 * Lays out item, skill and equipment icons in a grid, with per-cell dimming, enlargement and
 * counts, and runs the input layer behind those menus: keyboard or gamepad polling keyed by a
 * platform prefix, a table of touch rectangles in sys_button_key, and on/off key bits kept in two
 * alternating buffers. Screens register a rectangle per key slot each frame through sys_key_req,
 * and item_list_draw2 does so for each cell it draws. sys_key_button_on hit-tests a touch against
 * those rectangles and sets the slot's bit in the write buffer chosen by sys_key_buff_idx.
 * sys_key_ctrl then merges both buffers into the frame's key mask, and sys_key_ctrl_end must
 * follow it to drop keys that were pressed and released within one frame. sys_key_init resets all
 * of this state before the first request.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Draws up to draw_dip_max entries of list starting at draw_idx_sta, stopping early at
    /// list_max, and registers touch slot KEY_DIR_0 + k over each cell unless sys_key_st is
    /// negative or disp_off is set. draw_type picks the mode: 0 items, 1 and 2 skills, 7 equipment,
    /// and 8 entries whose number is packed in bits 6 to 12 of the list value. Any other value
    /// draws item icons with none of the type-specific dimming.
    /// </summary>
    void item_list_draw2(GameLib app, int xx, int yy, int xwh, int yht, short[] list, int draw_idx_sta, int draw_dip_max, int list_max, int x_line, int now_sel, int stop_sel, int draw_type, int option, int sys_key_st)
	{
		int x, y, xx2, yy2, h, k, no, r;
		int disp_off = 0;
		int tw = -1, tkort = -1;
		int icon_type = 0;
		int req_sz = KEY_DIR_22, req_ht = req_sz;

		// disp_off only suppresses touch registration, not drawing, while the listed mnuFlg bits,
		// a dialog or the matching selEqu state is active.
		if (draw_type == 0) {
			if ((app.mnuFlg & 0x102080) != 0 || app.dialogFlg != 0)
				disp_off = 1;
		} else if (draw_type == 2 || draw_type == 1) {
			if ((app.mnuFlg & 0x2080) != 0)
				disp_off = 1;
			icon_type = 1;
			// tw, read from scr_hensu[269 + show_chr], is the first argument to skill_use_chk, and
			// with option 0 it also picks the value passed from scr_hensu[410 + tw].
			tw = app.scr_hensu[269 + app.show_chr];
			tkort = app.show_chr;
		} else if (draw_type == 7) {
			if (app.selEqu == 11)
				disp_off = 1;
			icon_type = 2;
		} else if (draw_type == 8) {
			if (app.selEqu == 10)
				disp_off = 1;
			icon_type = 2;
		}

		for (h = draw_idx_sta, k = 0; k < draw_dip_max; k++, h++)
		{
			if (h >= list_max)
				break;

			// Cells run row-major: with x_line 4 and k 5 the cell is column 1, row 1, at (xx +
			// xwh, yy + yht). x and y keep the unscaled corner for the count and marker, while xx2
			// and yy2 move with enlargement or animation.
			xx2 = x = xx + k % x_line * xwh;
			yy2 = y = yy + k / x_line * yht;

			no = list[h];

			if (draw_type == 8) {
				// A list value of 453 gives (453 >> 6) & 0x7f = 7, so the entry maps to item 207.
				// Type 7 simply adds 200, so both equipment modes index item_dat_tbl from 200 up.
				no = ((no >> 6) & 0x7f) + 200;
			}else if (draw_type == 7) {
				no += 200;
			}

			//アイテムのアイコン情報を取得する
			int ici = get_icon_ptn(no, icon_type);

			int colr = 100;
			r = 100;
			int szx_mini = 72, szy_mini = 72;
			int pri = 100;
			int sa_is = KEY_DIR_10;
			// Only the selected cell grows, to 130 percent, shifted 11 pixels up and left, and its
			// touch box widens by KEY_DIR_10. Any stop_sel other than 0 or 2 leaves it at normal
			// size. With sys_save[31] set and stop_sel 0, the tint comes from icade_col_par_get.
			if (h == now_sel) //選択中だけ拡大する
			{
				if (stop_sel == 0 || stop_sel == 2) {
					r = 130;
					xx2 -= 11;
					yy2 -= 11;
					szx_mini += sa_is;
					szy_mini += sa_is;
					colr = 100;

					if (app.sys_save[31] != 0 && stop_sel == 0) {
						colr = icade_col_par_get();
					}
				}
			}
			
			// The checks below overwrite colr, so a dimmed state (KEY_DIR_ANA_ALL) replaces the
			// selection tint.
			if (draw_type == 0) {   // アイテム
				if ((app.mnuFlg & 0x100080) != 0)
					colr = 100;

				//未入手アイテムを暗くする
				if ((item_dat_tbl[no][0] & KEY_DIR_4) == 0 && app.selGrp == 0 && !app.battle_flg) {
					colr = KEY_DIR_ANA_ALL;
				}

				// In battle, items whose column 2 is KEY_DIR_13 or KEY_DIR_14 are dimmed when
				// living_chr_get(app, 0) equals btl_ply_max. Items flagged 2048 in
				// item_effect_no_tbl are dimmed when scr_hensu[317] is 97, 98 or 102.
				if (app.battle_flg) {
					if (item_dat_tbl[no][2] == KEY_DIR_13 || item_dat_tbl[no][2] == KEY_DIR_14) {
						if (living_chr_get(app, 0) == app.btl_ply_max) {
							colr = KEY_DIR_ANA_ALL;
						}
					}

					//敵専用アイテムだったら暗くする
					if ((item_effect_no_tbl[no][2] & 2048) != 0) {
						if (app.scr_hensu[317] == 97 || app.scr_hensu[317] == 102 || app.scr_hensu[317] == 98) {
							colr = KEY_DIR_ANA_ALL;
						}
					}
				}
			} else if (draw_type == 2 || draw_type == 1) {  // スキル
				if ((app.mnuFlg & 0x2000) != 0)
					colr = 100;

				int skill_chk = 0;

				// Option 1 passes the btl_chr_sp_write value of the first btl_act_que_tbl entry
				// instead. Any non-zero result from skill_use_chk dims the icon, and with other
				// option values skill_chk stays 0.
				if (option == 0) {
					skill_chk = skill_use_chk(app, tw, no, app.scr_hensu[361 + 49 + tw], 0);
				} else if (option == 1) {
					skill_chk = skill_use_chk(app, tw, no, app.btl_chr_sp_write[app.btl_act_que_tbl[0]], 1);
				}
				if (skill_chk != 0) {
					colr = KEY_DIR_ANA_ALL;
				}

				// Skills whose column 8 is KEY_DIR_8 or 92 get the same battle dimming as items of
				// types KEY_DIR_13 and KEY_DIR_14.
				if (app.battle_flg) {
					if (skill_data_tbl[no][8] == KEY_DIR_8 || skill_data_tbl[no][8] == 92) {
						if (living_chr_get(app, 0) == app.btl_ply_max) {
							colr = KEY_DIR_ANA_ALL;
						}
					}
				}
			} else if(draw_type == 7) {   // 装備
				// Opening animation for genFlg 8 to 10. At genFlg 9 the scale is 100 * (10 - 2) /
				// 10 = 80 percent, the icon moves 72 * 1 / 10 = 7 pixels right and down, and pri
				// drops by KEY_DIR_8. At 10 the icon is at full size.
				if (app.selEqu == 11 && app.genFlg >= 8) {
					pri -= (10 - app.genFlg) * KEY_DIR_8;
					r = r * (10 - (10 - app.genFlg) * 2) / 10;
					xx2 += 72 * (10 - app.genFlg) / 10;
					yy2 += 72 * (10 - app.genFlg) / 10;
				}
			} else if (draw_type == 8) {   // 解放
				// Closing counterpart: each genFlg step up to 2 shrinks the icon by 20 percent, so
				// genFlg 1 gives 80 percent and a 7-pixel shift. Above 2, pri is 0.
				if (app.selEqu == 10) {
					if (app.genFlg <= 2) {
						pri -= app.genFlg * KEY_DIR_8;
						r = r * (10 - app.genFlg * 2) / 10;
						xx2 += 72 * app.genFlg / 10;
						yy2 += 72 * app.genFlg / 10;
					} else {
						pri = 0;
					}
				}
			}

			// Item and skill icons come from a sheet of 14 by 14 cells on a 73-pixel stride, each
			// 72 pixels square, so icon 30 is read from (146, 146). Item icons from 196 on
			// continue on all_img[8] after subtracting 196.
			if (icon_type < 2) {
				req_ht = req_sz;
				if(icon_type == 0 && ici >= 196) {
					ici -= 196;
					req_ht = 8;
				}
				SprReqSub(shared_data.all_img[req_ht], xx2, yy2, ici % 14 * 73, ici / 14 * 73, 72, 72, 0, 0, r, r, 0, -1, 0, pri, colr);
			} else {
				// アイテム・スキル装備フレーム、スキルフレーム
				draw_ptn_sub2(app, 128, xx2, yy2, r, r, 0, pri, colr, 0, 0, 0, 0, 0, 0);

				// The gem pattern sits inside frame 128 at KEY_DIR_24 minus half its gem_type_tbl
				// width or height times KEY_DIR_9, all scaled by r percent. The gem_type_tbl row
				// comes from bits 8 to 15 of item_dat_tbl[no][3].
				draw_ptn_sub2(app, ici, xx2 + KEY_DIR_24 * r / 100 - gem_type_tbl[(item_dat_tbl[no][3] >> 8) & 255][0] * KEY_DIR_9 / 2 * r / 100,
											  yy2 + KEY_DIR_24 * r / 100 - gem_type_tbl[(item_dat_tbl[no][3] >> 8) & 255][1] * KEY_DIR_9 / 2 * r / 100,
											  KEY_DIR_21 * r / 100, KEY_DIR_21 * r / 100, 0, pri, colr, 0, 0, 0, 0, 0, 0);
			}

			// 数
			if (draw_type == 0) {
				// Counts live in scr_flg: items below 264 at 660 + no, the rest from 600 on, so
				// item 270 reads scr_flg[606]. Marker 225 depends on shop_price_list at list
				// position h, not at the item number.
				if (no < 264) {
					draw_kazu(app, app.scr_flg[660 + no], 1, x + KEY_DIR_MAX, y + KEY_DIR_ANA_ALL);
				} else {
					draw_kazu(app, app.scr_flg[600 + no - 264], 1, x + KEY_DIR_MAX, y + KEY_DIR_ANA_ALL);
				}
				if (app.shop_price_list[h] != 0) {
					draw_ptn(app, 225, x - KEY_DIR_11, y - 14);
				}
			} else if (draw_type == 7) {
				// Equipment counts are hidden while selEqu is 11, during the opening animation
				// mode.
				if (app.selEqu != 11) {
					draw_kazu(app, app.scr_flg[660 + no], 1, x + KEY_DIR_MAX, y + KEY_DIR_ANA_ALL);
				}
			}
			
			// キー配置
			if (sys_key_st >= 0 && disp_off == 0)
				sys_key_req(KEY_DIR_0 + k, xx2, yy2, szx_mini, szy_mini, 1, 2);
		}
	}

	//アイテム・スキル装備DXTEXのスプライト番号を返す
	int get_icon_ptn(int no, int icon_type)
	{
		// Returns 0 when an item or skill number is outside its table. The equipment branch needs
		// no to be a valid item_dat_tbl row and adds that row's low byte of column 3 to 314.
		int ptn = 0;

		// アイテム
		if (icon_type == 0) {
			if (no >= 0 && no < item_icon_tbl.Length) {
				ptn = item_icon_tbl[no];
			}
		// スキル
		} else if (icon_type == 1) {
			if (no >= 0 && no < skill_icon_tbl.Length) {
				ptn = skill_icon_tbl[no];
			}
		// 装備
		} else {
			ptn = 314 + (item_dat_tbl[no][3] & 255);	// 314～323
		}
		
		return ptn;
	}

    /*------------------------------------------------------------------*/
    // iphone ゲームコントローラコード
    /*------------------------------------------------------------------*/
    int iphone_game_controller_ctrl()
    {
        int key = -1;

        return key;
    }

	/// <summary>
	/// Returns the prefix used to build gamepad axis and button names, or null to make the Input_
	/// helpers poll the keyboard. Android and the Windows targets get a prefix, while the macOS
	/// editor and all other platforms get null. For those other platforms, the platform name is
	/// stored once in ama_key_str_back.
	/// </summary>
	string GetPlatformPrefix()
	{
		switch (Application.platform) {
			case RuntimePlatform.Android:
				return "Android";

			case RuntimePlatform.WindowsEditor:
			case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.WindowsWebPlayer:
				return "Windows";

			case RuntimePlatform.OSXEditor:
				return null;

			default:
				if (ama_key_str_back == null) {
					ama_key_str_back = string.Empty + Application.platform;
				}
				return null;
		}
	}

	/// <summary>
	/// Reports whether logical button no is held. 0 to 3 are up, down, right and left, and 4 to 12
	/// map to named buttons through ama_key. With no prefix the keys in the switch are read, and
	/// numbers outside 0 to 12 give false.
	/// </summary>
	bool Input_GetButton(int no)
	{
		// A null prefix stays null in ama_key_str, so keyboard platforms call GetPlatformPrefix on
		// every query.
		if (ama_key_str == null) {
			ama_key_str = GetPlatformPrefix();
		}
		
		if (ama_key_str == null) {
			switch (no) {
				case 0:
					if (Input.GetKey(KeyCode.UpArrow)) {
						return true;
					}
					return false;
				case 1:
					if (Input.GetKey(KeyCode.DownArrow)) {
						return true;
					}
					return false;
				case 2:
					if (Input.GetKey(KeyCode.RightArrow)) {
						return true;
					}
					return false;
				case 3:
					if (Input.GetKey(KeyCode.LeftArrow)) {
						return true;
					}
					return false;
				case 4:
					if (Input.GetKey(KeyCode.A)) {
						return true;
					}
					return false;
				case 5:
					if (Input.GetKey(KeyCode.B)) {
						return true;
					}
					return false;
				case 6:
					if (Input.GetKey(KeyCode.X)) {
						return true;
					}
					return false;
				case 7:
					if (Input.GetKey(KeyCode.Y)) {
						return true;
					}
					return false;
				case 8:
					if (Input.GetKey(KeyCode.R)) {
						return true;
					}
					return false;
				case 9:
					if (Input.GetKey(KeyCode.L)) {
						return true;
					}
					return false;
				case 10:
					if (Input.GetKey(KeyCode.P)) {
						return true;
					}
					return false;
				case 11:
					if (Input.GetKey(KeyCode.M)) {
						return true;
					}
					return false;
				case 12:
					if (Input.GetKey(KeyCode.H)) {
						return true;
					}
					return false;
			}
			return false;
		}

		// While sys_key_clr_time is positive, gamepad buttons read as not held. Keyboard reads
		// above ignore it.
		if (sys_key_clr_time > 0) {
			return false;
		}

		// Buttons 4 to 12, except 10 and 11, use named virtual buttons, and 11 always reads false
		// on a gamepad. Button 10 is an axis counted as held once its magnitude reaches 0.2: -0.35
		// becomes 35 after abs and scaling and passes the 20 test.
		if (no >= 4) {
			if (no != 11 && no != 10) {
				if (Input.GetButton(ama_key_str + ama_key[no])) {
					return true;
				}
			}else if (no == 10) {
				float val = Input.GetAxisRaw(ama_key_str + ama_key[no]);
				if (val < 0) {
					val *= -1;
				}
				val *= 100;
				if (val >= 20.0f) {
					return true;
				}
			}
			return false;
		}

		// Directions use only the sign of the DpadX and DpadY axes, with positive Y as up.
		float val_x = Input.GetAxisRaw(ama_key_str + "DpadX");
		float val_y = Input.GetAxisRaw(ama_key_str + "DpadY");
		
		switch (no) {
			case 0:
				if (val_y > 0) {
					return true;
				}
				return false;
			case 1:
				if (val_y < 0) {
					return true;
				}
				return false;
			case 2:
				if (val_x > 0) {
					return true;
				}
				return false;
			case 3:
				if (val_x < 0) {
					return true;
				}
				return false;
		}

		return false;
	}

	/// <summary>
	/// Same mapping as Input_GetButton, but the keyboard and named buttons report only the frame
	/// the press begins.
	/// </summary>
	bool Input_GetButtonDown(int no)
	{
		if (ama_key_str == null) {
			ama_key_str = GetPlatformPrefix();
		}
		
		if (ama_key_str == null) {
			switch (no) {
				case 0:
					if (Input.GetKeyDown(KeyCode.UpArrow)) {
						return true;
					}
					return false;
				case 1:
					if (Input.GetKeyDown(KeyCode.DownArrow)) {
						return true;
					}
					return false;
				case 2:
					if (Input.GetKeyDown(KeyCode.RightArrow)) {
						return true;
					}
					return false;
				case 3:
					if (Input.GetKeyDown(KeyCode.LeftArrow)) {
						return true;
					}
					return false;
				case 4:
					if (Input.GetKeyDown(KeyCode.A)) {
						return true;
					}
					return false;
				case 5:
					if (Input.GetKeyDown(KeyCode.B)) {
						return true;
					}
					return false;
				case 6:
					if (Input.GetKeyDown(KeyCode.X)) {
						return true;
					}
					return false;
				case 7:
					if (Input.GetKeyDown(KeyCode.Y)) {
						return true;
					}
					return false;
				case 8:
					if (Input.GetKeyDown(KeyCode.R)) {
						return true;
					}
					return false;
				case 9:
					if (Input.GetKeyDown(KeyCode.L)) {
						return true;
					}
					return false;
				case 10:
					if (Input.GetKeyDown(KeyCode.P)) {
						return true;
					}
					return false;
				case 11:
					if (Input.GetKeyDown(KeyCode.M)) {
						return true;
					}
					return false;
				case 12:
					if (Input.GetKeyDown(KeyCode.H)) {
						return true;
					}
					return false;
			}
			return false;
		}

		if (sys_key_clr_time > 0) {
			return false;
		}

		// Axis button 10 counts as pressed only while its bit in l2r2_flg is clear.
		// Input_GetButtonUp clears that bit when the axis drops below 0.2.
		if (no >= 4) {
			if (no != 11 && no != 10) {
				if (Input.GetButtonDown(ama_key_str + ama_key[no])) {
					return true;
				}
			}else if (no == 10) {
				float val = Input.GetAxisRaw(ama_key_str + ama_key[no]);
				if (val < 0) {
					val *= -1;
				}
				val *= 100;
				if (val >= 20.0f && (l2r2_flg & (1 << no)) == 0) {
					return true;
				}
			}
			return false;
		}

		// There is no edge test for gamepad directions, so they return true on every frame the
		// d-pad is held.
		float val_x = Input.GetAxisRaw(ama_key_str + "DpadX");
		float val_y = Input.GetAxisRaw(ama_key_str + "DpadY");
		
		switch (no) {
			case 0:
				if (val_y > 0) {
					return true;
				}
				return false;
			case 1:
				if (val_y < 0) {
					return true;
				}
				return false;
			case 2:
				if (val_x > 0) {
					return true;
				}
				return false;
			case 3:
				if (val_x < 0) {
					return true;
				}
				return false;
		}

		return false;
	}

	/// <summary>
	/// Release counterpart of Input_GetButtonDown, with the same button numbering.
	/// </summary>
	bool Input_GetButtonUp(int no)
	{
		if (ama_key_str == null) {
			ama_key_str = GetPlatformPrefix();
		}
		
		if (ama_key_str == null) {
			switch (no) {
				case 0:
					if (Input.GetKeyUp(KeyCode.UpArrow)) {
						return true;
					}
					return false;
				case 1:
					if (Input.GetKeyUp(KeyCode.DownArrow)) {
						return true;
					}
					return false;
				case 2:
					if (Input.GetKeyUp(KeyCode.RightArrow)) {
						return true;
					}
					return false;
				case 3:
					if (Input.GetKeyUp(KeyCode.LeftArrow)) {
						return true;
					}
					return false;
				case 4:
					if (Input.GetKeyUp(KeyCode.A)) {
						return true;
					}
					return false;
				case 5:
					if (Input.GetKeyUp(KeyCode.B)) {
						return true;
					}
					return false;
				case 6:
					if (Input.GetKeyUp(KeyCode.X)) {
						return true;
					}
					return false;
				case 7:
					if (Input.GetKeyUp(KeyCode.Y)) {
						return true;
					}
					return false;
				case 8:
					if (Input.GetKeyUp(KeyCode.R)) {
						return true;
					}
					return false;
				case 9:
					if (Input.GetKeyUp(KeyCode.L)) {
						return true;
					}
					return false;
				case 10:
					if (Input.GetKeyUp(KeyCode.P)) {
						return true;
					}
					return false;
				case 11:
					if (Input.GetKeyUp(KeyCode.M)) {
						return true;
					}
					return false;
				case 12:
					if (Input.GetKeyUp(KeyCode.H)) {
						return true;
					}
					return false;
			}
			return false;
		}

		// Unlike the held and pressed checks, an active sys_key_clr_time makes every gamepad
		// button and direction read as released.
		if (sys_key_clr_time > 0) {
			return true;
		}

		if (no >= 4) {
			if (no != 11 && no != 10) {
				if (Input.GetButtonUp(ama_key_str + ama_key[no])) {
					return true;
				}
			}else if (no == 10) {
				float val = Input.GetAxisRaw(ama_key_str + ama_key[no]);
				if (val < 0) {
					val *= -1;
				}
				val *= 100;
				// The axis release is reported once: it needs the l2r2_flg bit set and a magnitude
				// below 0.2, and it clears the bit as it reports. The & 0x1f keeps the shift
				// within an int.
				if (val < 20.0f && (l2r2_flg & (1 << no)) != 0) {
					l2r2_flg &= ~(1 << (no & 0x1f));
					return true;
				}
			}
			return false;
		}

		// As in the other two checks, gamepad directions report the held state here rather than a
		// release.
		float val_x = Input.GetAxisRaw(ama_key_str + "DpadX");
		float val_y = Input.GetAxisRaw(ama_key_str + "DpadY");
		
		switch (no) {
			case 0:
				if (val_y > 0) {
					return true;
				}
				return false;
			case 1:
				if (val_y < 0) {
					return true;
				}
				return false;
			case 2:
				if (val_x > 0) {
					return true;
				}
				return false;
			case 3:
				if (val_x < 0) {
					return true;
				}
				return false;
		}

		return false;
	}

	/// <summary>
	/// Raw left stick X on gamepad platforms, 0 when there is no prefix.
	/// </summary>
	float get_ana_key_x()
	{
		if (ama_key_str == null) {
			ama_key_str = GetPlatformPrefix();
		}

		if (ama_key_str == null) {
			return 0;
		}

		float val = Input.GetAxisRaw(ama_key_str + "LeftStickX");

		return val;
	}

	/// <summary>
	/// Raw left stick Y on gamepad platforms, 0 when there is no prefix.
	/// </summary>
	float get_ana_key_y()
	{
		if (ama_key_str == null) {
			ama_key_str = GetPlatformPrefix();
		}

		if (ama_key_str == null) {
			return 0;
		}

		float val = Input.GetAxisRaw(ama_key_str + "LeftStickY");

		return val;
	}

    /// <summary>
    /// Frees every touch slot by setting column 0 to -1, and resets the touch timer, the tap mask
    /// end_off_key and next_key_trg. It also clears the four flick trackers, then resets
    /// double-touch state.
    /// </summary>
    public void touch_ctrl_init()
    {
        int i;


        for (i = 0; i < TOUCH_CTRL_MAX; i++)
            touch_posi_work[i, 0] = -1;

        touch_time = 0;
        end_off_key = 0;


        gameLibWork.next_key_trg = 0;

        for (i = 0; i < 4; i++) {
            flick_start_x[i] = -1;
            flick_start_y[i] = -1;
            flick_time[i] = 0;
        }

        double_touch_init(false);
    }

    /// <summary>
    /// Returns the first key slot whose rectangle contains the point, edges included, so a box at x
    /// 10 with width 20 accepts x 10 to 30. Slots with x of -1 are skipped, and -1 is returned when
    /// none match.
    /// </summary>
    public int touch_posi_key_chk(int xw, int yw)
    {
        int i;

        for (i = 0; i < KEY_ALL_WORK_IDX; i++) {
            if (sys_button_key[i, 0] != -1 && sys_button_key[i, 0] <= xw && xw <= sys_button_key[i, 0] + sys_button_key[i, 2] && sys_button_key[i, 1] <= yw && yw <= sys_button_key[i, 1] + sys_button_key[i, 3]) {
                return i;
            }
        }

        return -1;
    }

    //      return  0 アナログ移動キー上
    //              1 それ以外
    public int touch_posi_idx_chk(int x, int y, int mode)
    {
        // The result doubles as the touch-slot index in sys_key_button_on: 0 for a touch on the
        // KEY_DIR_MOVE key and 1 for anything else.
        int key_ret = touch_posi_key_chk(x, y);
        if (key_ret == KEY_DIR_MOVE) {
			return 0;
		}
        return 1;
    }

    /// <summary>
    /// Frees touch slot idx by setting its five tracked values to -1. idx must be a valid row of
    /// touch_posi_work.
    /// </summary>
    public void touch_posi_idx_free(int idx)
    {
        touch_posi_work[idx, 0] = -1;
        touch_posi_work[idx, 1] = -1;
        touch_posi_work[idx, 2] = -1;
        touch_posi_work[idx, 3] = -1;
        touch_posi_work[idx, 4] = -1;
    }

    /// <summary>
    /// Returns 0 only when sys_key_old_cnt is 0 now and was also 0 at the previous call.
    /// sys_key_ctrl then clears the analog and on-key state. Each call also saves the count and
    /// advances touch_time.
    /// </summary>
    public int touch_posi_ctrl()
    {
        int ret;

        ret = 1;

        if (sys_key_old_cnt_w == 0 && sys_key_old_cnt == 0) {
            ret = 0;
        }

        sys_key_old_cnt_w = sys_key_old_cnt;
        touch_time++;
        return ret;
    }
    //------------------------------------------------------------------
    public int sys_key_buff_idx_chg()
    {
        // Returns the current index and flips sys_key_buff_idx, so successive calls give 0, 1, 0,
        // and so on.
        int kw;
        kw = (int)sys_key_buff_idx;
        sys_key_buff_idx += 1;
        sys_key_buff_idx &= 1;
        return kw;
    }

    /// <summary>
    /// Returns 1 while the KEY_DIR_MOVE slot has a registered rectangle.
    /// </summary>
    public int chk_key_req_ana()
    {
        if (sys_button_key[KEY_DIR_MOVE, 0] != -1) {
            return 1;
        }
        return 0;
    }
    //------------------------------------------------------------------
    public long sys_key_ctrl(int idx)
    {
        // Builds this frame's key mask from both on buffers. While sys_key_req_wait counts down it
        // returns -1, but the buffers are still updated first.
        int i;
        long ret;
        long off_key;


        if (touch_posi_ctrl() == 0) {
            shared_data.analog_key_dir_flg = 0;
            shared_data.analog_key_dir_flg_old = 0;
            shared_data.analog_key_dir_idx_old = 0;

            for (i = 0; i < 2; i++) {
                sys_on_key_buff[i] = 0;
            }
        }

        ret = 0;
        off_key = 0;
        for (i = 0; i < 2; i++) {
            ret |= sys_on_key_buff[i];
            off_key |= sys_off_key_buff[i];
        }

        //同じボタンをoff、onの確認して処理しない
        end_off_key = ret & off_key;
        // Example: with A set in the on and off buffers and B only in the off buffers, end_off_key
        // is A and off_key becomes B. The result keeps A and loses B, B is removed from the on
        // buffers, and the off buffers are emptied.
        off_key &= ~end_off_key;
        ret &= ~off_key;

        for (i = 0; i < 2; i++) {
            sys_on_key_buff[i] &= ~off_key;
            sys_off_key_buff[i] = 0;
        }

        if (shared_data.sys_key_req_wait > 0) {
            shared_data.sys_key_req_wait--;
            return -1;
        }
        return ret;
    }

    /// <summary>
    /// Call after the frame's mask has been used. It removes keys that were both pressed and
    /// released, so such a tap shows in one sys_key_ctrl result and is then gone.
    /// </summary>
    public void sys_key_ctrl_end()
    {
        int i;

        for (i = 0; i < 2; i++) {
            sys_on_key_buff[i] &= ~end_off_key;
        }
    }

    /// <summary>
    /// Resets both buffers so every key starts marked off, since -1 sets all bits. It clears the
    /// rectangle, analog, move and handler tables for every KEY_ALL_WORK_IDX slot, plus request
    /// number, tag and dim-key state. Columns 0 to 7 and 12 of sys_button_key are cleared, and the
    /// other columns keep their values until the next request.
    /// </summary>
    public void sys_key_work_init()
    {
        int i, j;

        touch_ctrl_init();
        sys_on_key_buff[0] = 0;
        sys_off_key_buff[0] = -1;
        sys_on_key_buff[1] = 0;
        sys_off_key_buff[1] = -1;
        last_sys_key_buff[0] = 0;
        last_sys_key_buff[1] = 0;
        sys_key_buff_idx = 0;

        for (i = 0; i < KEY_ALL_WORK_IDX; i++) {
            for (j = 0; j < 8; j++) {
                sys_button_key[i, j] = -1;
            }

            sys_key_ana[i, 0] = 0;
            sys_key_ana[i, 1] = 0;

            for (j = 0; j < 3; j++) {
                sys_button_set_move[i, j, 0] = -1;
                sys_button_set_move[i, j, 1] = -1;
            }

            sys_key_proc[i] = 0;
            sys_key_draw_proc[i] = 0;

            sys_button_set_idx[i] = -1;

            sys_button_key[i, 12] = -1;
        }

        sys_key_req_num_tag(-1, 0);
        check_dim_key_init();
        check_dim_key_csr_init();
    }

    /// <summary>
    /// Runs the dim-key and iCade setup, touch reset, screen size, key tables, drag area, key
    /// speeds and tilt thresholds, in that order. sys_key_work_init repeats the touch reset.
    /// </summary>
    public void sys_key_init(int sx, int sy)
    {
        dim_key_work_init();
        icade_init();          //iCadeの初期化

        touch_ctrl_init();

        SysScreenSizeX = sx;
        SysScreenSizeY = sy;

        sys_key_work_init();

        drag_area_init();

        sys_key_spd_x = sys_key_spd_y = 0;

        sys_katamuki_init(11, 9);   //斜め判断における横1縦1定義
    }

    public void sys_key_all_draw_proc()
    {
        int i;

        for (i = 0; i < KEY_ALL_WORK_IDX; i++) {
            switch (sys_key_draw_proc[i]) {
            case 0:
                break;

            case 1:
                break;

            case 2:
                break;
            }
        }
    }

    /// <summary>
    /// When sys_key_req_hosei_flg is set, positive sizes below USER_KEY_BUTTON_MAX grow to that
    /// size, centred on the original box. If the limit were 100, a 72-wide box at x 50 would become
    /// 100 wide at x 36. Sizes of 0 or -1 pass through unchanged.
    /// </summary>
    public void sys_key_req(int key_dir, int x, int y, int szx, int szy, int draw_prog, int proc_prog)
    {
        //iPad用768対応にて必要箇所修正（x,y座標補正ハコ枠が見切れる）
        if (gameLibWork.sys_key_req_hosei_flg != 0) {
            int tmp = USER_KEY_BUTTON_MAX; //マックスサイズとく

            if (szx > 0 && szx < tmp) {//iphone対応タッチの当たり判定部を大きくする
                x -= (tmp - szx) / 2;
                szx = tmp;
            }

            if (szy > 0 && szy < tmp) {
                y -= (tmp - szy) / 2;
                szy = tmp;
            }
        }
        sys_key_req_sub(key_dir, x, y, szx, szy, 0, 0, draw_prog, proc_prog);
    }

    /// <summary>
    /// Doubles all coordinates and sizes before registering.
    /// </summary>
    public void sys_key_reqS(int key_dir, int x, int y, int szx, int szy, int draw_prog, int proc_prog)
    {
        sys_key_req(key_dir, x * 2, y * 2, szx * 2, szy * 2, draw_prog, proc_prog);
    }

    /// <summary>
    /// Like sys_key_req, but stores an analog value pair and skips the size adjustment.
    /// </summary>
    public void sys_key_req_ana(int key_dir, int x, int y, int szx, int szy, int ana_x, int ana_y, int draw_prog, int proc_prog)
    {
        sys_key_req_sub(key_dir, x, y, szx, szy, ana_x, ana_y, draw_prog, proc_prog);
    }

    /// <summary>
    /// Records a rectangle, analog pair and handler numbers for one key slot, or works on all
    /// KEY_DIR_MAX slots when key_dir is negative. Passing -1 for position and size releases a
    /// slot.
    /// </summary>
    public void sys_key_req_sub(int key_dir, int x, int y, int szx, int szy, int ana_x, int ana_y, int draw_prog, int proc_prog)
    {
        int i, j;
        int x2, y2, szx2, szy2, ana_x2, ana_y2;
        int kw, kh;
        int ana_no;
        int z;

        //iPad用768対応にて必要箇所修正（x,y座標補正ハコ枠が見切れる）
        x2 = x;
        y2 = y;
        szx2 = szx;
        szy2 = szy;
        ana_x2 = ana_x;
        ana_y2 = ana_y;

        // -1 and -5 run the loop over every slot below KEY_DIR_MAX, with -5 posting no off bits.
        // -2 only flags each slot in sys_req_release_req, and -3 releases the flagged slots and
        // clears their flags. Other negative values also run the loop over every slot.
        if (key_dir < 0) {
            i = 0;
            j = KEY_DIR_MAX;
            switch (key_dir) {
            case -5:   //すべてを解除
            case -1:
                break;

            case -2:              //全部スリープさせる
                for (; i < j; i++) {
                    sys_req_release_req[i] = 1;
                }
                return;

            case -3:        //全部スリープを解除させる
                for (; i < j; i++) {
                    if (sys_req_release_req[i] != 0) {
                        sys_key_req(i, -1, -1, -1, -1, 0, 0);
                        sys_req_release_req[i] = 0;
                    }
                }
                return;
            }
        } else {
            // Draw offsets apply only to single-slot requests, before the clipping below.
            x += (int)draw_ofx;
            y += (int)draw_ofy;
            x2 = x;
            y2 = y;


            i = key_dir;
            j = key_dir + 1;
        }

        for (; i < j; i++) {
            kw = kh = 0;

            x = x2;
            y = y2;
            szx = szx2;
            szy = szy2;
            ana_x = ana_x2;
            ana_y = ana_y2;

            sys_req_release_req[i] = 0;

            z = 0;

            if (sys_button_key[i, 0] == -1) {
                z = 1;
            }

            // Clips a box that starts past the left or top edge at -screen_ofx or -screen_ofy.
            // With screen_ofx 10 and x -30, x becomes -10, the width shrinks by 20 and column 8
            // stores 20.
            if (x != -1 || y != -1 || szx != -1 || szy != -1) {
                if (x < -screen_ofx) {
                    szx += x - -screen_ofx;
                    kw = x - -screen_ofx;
                    x = -screen_ofx;
                }

                if (y < -screen_ofy) {
                    szy += y - -screen_ofy;
                    kh = y - -screen_ofy;
                    y = -screen_ofy;
                }
            } else {
                // A release clears the analog gauge values for KEY_DIR_ANA_ALL to
                // KEY_DIR_ANA_ALL4, or the move direction state for KEY_DIR_MOVE. Unless key_dir
                // is -5, it also sets the slot's bit in both off buffers and clears it from both
                // on buffers, so sys_key_ctrl reports it released.
                if ((int)i >= KEY_DIR_ANA_ALL && (int)i <= KEY_DIR_ANA_ALL4) {
                    ana_no = i - KEY_DIR_ANA_ALL;
                    gameWork.analog_gage_x = 0;
                    shared_data.analog_gage_y = 0;

                    shared_data.analog_gage_x_w[ana_no] = 0;
                    shared_data.analog_gage_y_w[ana_no] = 0;
                    sys_button_set_move[i, 2, 0] = -1;
                    sys_button_set_move[i, 2, 1] = -1;
                } else if ((int)i == KEY_DIR_MOVE) {
                    shared_data.analog_key_dir_flg = 0;
                    shared_data.analog_key_dir_flg_old = 0;
                    shared_data.analog_key_dir_idx_old = 0;
                }

                if (key_dir != -5) {
                    sys_off_key_buff[0] |= key_idx_flg_tbl[i];
                    sys_off_key_buff[1] |= key_idx_flg_tbl[i];

                    sys_on_key_buff[0] &= ~key_idx_flg_tbl[i];
                    sys_on_key_buff[1] &= ~key_idx_flg_tbl[i];
                }
            }

            //（初期位置記憶は）タッチの位置判断に使うので残しておく。
            sys_button_key[i, 4] = x;
            sys_button_key[i, 5] = y;
            sys_button_key[i, 6] = szx;
            sys_button_key[i, 7] = szy;

            // Columns 8 and 9 hold the clipped amount as a positive number, 0 when nothing was
            // clipped.
            sys_button_key[i, 8] = -kw;
            sys_button_key[i, 9] = -kh;

            sys_button_key[i, 0] = x;
            sys_button_key[i, 1] = y;

            sys_key_ana[i, 0] = ana_x;
            sys_key_ana[i, 1] = ana_y;

            sys_button_key[i, 2] = szx;

            sys_button_key[i, 3] = szy;

            // A slot that was free before this request also loses its ON mark in
            // sys_button_set_idx.
            if (z == 1) {
                sys_button_set_idx[i] = -1;
            }

            sys_key_proc[i] = proc_prog;
            sys_key_draw_proc[i] = draw_prog;

            sys_button_key[i, 11] = key_dir; //arr[n][11]に key_dirを入れてる
            sys_button_key[i, 12] = sys_key_req_num;
            sys_button_key[i, 13] = sys_key_req_tag;

            sys_button_key[i, 14] = 2;
        }

        sys_key_req_num_tag(-1, 0);
    }
    //------------------------------------------------------------------
    // ************ g_sys_button_key[xx][14]   0(off) 1(カーソル移動) 2(キー操作ON）
    //------------------------------------------------------------------
    public void sys_key_req_init()
    {
        // Sends the OFF event to the handler of every registered slot: type 1 menu, 2 plain, 3
        // analog. It then empties the on buffers, marks all keys off and ends any request wait,
        // while rectangles stay registered.
        int i;

        touch_ctrl_init();

        for (i = 0; i < KEY_ALL_WORK_IDX; i++) {
            if (sys_button_key[i, 0] != -1) {
                switch (sys_key_proc[i])
                {
                case 0:
                    break;

                case 1:
                    key_on_proc_menu(i, SYS_KEY_BUTTON_OFF);    //off時の処理
                    break;

                case 2:
                    key_on_proc(i, SYS_KEY_BUTTON_OFF);
                    break;

                case 3:
                    key_on_proc_ana(i, SYS_KEY_BUTTON_OFF);
                    break;

                }
            }
        }

        sys_on_key_buff[0] = 0;
        sys_off_key_buff[0] = -1;

        sys_on_key_buff[1] = 0;
        sys_off_key_buff[1] = -1;

        last_sys_key_buff[0] = 0;
        last_sys_key_buff[1] = 0;

        shared_data.sys_key_req_wait = 0;                //遅延用カウンタ
    }

    /// <summary>
    /// Clears columns 0 to 7, the move records and the handler type of one slot. Unlike a -1
    /// request, it posts no off bit and leaves the on buffers, draw handler and sys_button_set_idx
    /// as they are. An out-of-range key_dir is ignored.
    /// </summary>
    public void sys_key_release(int key_dir)
    {
        int i, j;

        i = key_dir;

        if (i >= 0 && i < KEY_ALL_WORK_IDX) {
            for (j = 0; j < 8; j++) {
                sys_button_key[i, j] = -1;
            }

            for (j = 0; j < 3; j++) {
                sys_button_set_move[i, j, 0] = -1;
                sys_button_set_move[i, j, 1] = -1;
            }

            sys_key_proc[i] = 0;
        }
    }

    /// <summary>
    /// Handles a touch at (x, y), ignoring it entirely while sys_key_req_wait is non-zero.
    /// </summary>
    public void sys_key_button_on(int x, int y, int mode)
    {
        int i, kw, kh;
        int idx;

        idx = touch_posi_idx_chk(x, y, mode);
        if (idx == -1) {
            return;
        }

        if (shared_data.sys_key_req_wait != 0) {
            return;
        }

        kw = x;
        kh = y;

        //タッチ位置がボタンと一致するか調べる
        if (idx != -1) {
            // A non-zero mode is a press: the touch origin is saved under touch slot idx with no
            // slot hit yet, and icade_btn_on_cnt is capped at 2.
            if (mode != 0) {
                sys_buton_old_posi[idx, 0] = kw;
                sys_buton_old_posi[idx, 1] = kh;
                sys_buton_old_posi[idx, 2] = -1;

                if (icade_btn_on_cnt > 2) {
                    icade_btn_on_cnt = 2;
                }
            }

            // The first slot hit takes the press. It records the start point, resets row 1, and
            // sets row 2 only if the slot was not already on. It then calls the slot's ON handler,
            // clears its off bits in both buffers and sets its on bit in the current buffer.
            for (i = 0; i < KEY_ALL_WORK_IDX; i++) {
                if (sys_button_key[i, 0] != -1 && sys_button_key[i, 0] <= kw && kw <= sys_button_key[i, 0] + sys_button_key[i, 2] && sys_button_key[i, 1] <= kh && kh <= sys_button_key[i, 1] + sys_button_key[i, 3]) {
                    if (mode != 0) {
                        sys_buton_old_posi[idx, 2] = i;

                        sys_button_set_move[i, 0, 0] = x;
                        sys_button_set_move[i, 0, 1] = y;

                        sys_button_set_move[i, 1, 0] = -1;
                        sys_button_set_move[i, 1, 1] = -1;

                        if (sys_button_set_idx[i] == -1) {
                            sys_button_set_move[i, 2, 0] = x;
                            sys_button_set_move[i, 2, 1] = y;
                        }

                        switch (sys_key_proc[i])
                        {
                        case 0:
                            break;

                        case 1:
                            key_on_proc_menu(i, SYS_KEY_BUTTON_ON);
                            break;

                        case 2:
                            key_on_proc(i, SYS_KEY_BUTTON_ON);
                            break;

                        case 3:
                            key_on_proc_ana(i, SYS_KEY_BUTTON_ON);
                            break;
                        }

                        sys_off_key_buff[(int)sys_key_buff_idx] &= ~key_idx_flg_tbl[i];
                        sys_off_key_buff[(int)((sys_key_buff_idx + 1) & 1)] &= ~key_idx_flg_tbl[i];
                        sys_on_key_buff[(int)sys_key_buff_idx] |= key_idx_flg_tbl[i];
                        last_sys_key_buff[idx] = key_idx_flg_tbl[i];
                        sys_button_set_idx[i] = SYS_KEY_BUTTON_ON;
                        return;
                    }

                    // With mode 0 no handler runs, and every slot containing the point is added to
                    // in_key_work instead.
                    in_key_work |= key_idx_flg_tbl[i];
                }
            }
        }
    }
}
