/*
 * Runs the skill, formation, system and paid-shop screens of the menu stack, plus shared helpers
 * that draw and drive a scrolling list and draw an animated divider line. Each screen registers a
 * control, draw and back-key handler with add_menu and leaves through kill_menu or
 * kill_menu_ret_all. The control handlers run each frame, read triggered keys from joyTrg and held
 * keys from joyCnt, and share state through GameLib fields such as selSys, selGrp, itemIdx and
 * itemIdxSta. The formation code uses scr_hensu[269 + slot] as the party order, holding a
 * character index, and scr_hensu[538 + character] as that character's row, 0 or 1.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Per-frame input for the skill screen, which has two focus states: selSys 0 moves the
	/// category cursor (selGrp) and selSys 1 moves the skill cursor (itemIdx) in have_item_list. A
	/// category change always rebuilds the list with use_skill_list_set for the shown character and
	/// resets the scroll. Confirming a skill either opens target selection on the field or queues
	/// the skill and changes the battle phase.
	/// </summary>
	private  void menu_skill_ctrl (GameLib app) {
		int idx, backup_idx, up;
		int	push_flg = 0;
		int	sel_ctrl_flg = 0;
		
		// The shown character's index is kept so the skill list can be rebuilt for that character
		// when the category changes.
		backup_idx = app.scr_hensu[269 + app.show_chr];
		// Touch keys are only read while no key in the joyCnt mask is held.
		if ((app.joyCnt & 1225L) == 0) {
			if((app.joyTrg & 7696581394432L) != 0) {
				// The triggered key is turned into a category index by subtracting the first
				// category key id, KEY_DIR_16.
				app.selGrp = get_sc_key_idx (app.joyTrg & 7696581394432L) - gameSystem.KEY_DIR_16;
				app.itemIdx = app.itemIdxSta = 0;
				if (app.battle_flg == false){
					use_skill_list_set (app, 1 << app.use_zoku_tbl [app.selGrp], backup_idx, 0);
				}else{
					use_skill_list_set (app, 1 << app.use_zoku_tbl [app.selGrp], backup_idx, 1);
				}
				sel_ctrl_init (app, 1, app.selGrp, app.use_zoku_max);
				app.selSys = 0;
				// Focus only moves to the list when the new category has skills, so an empty
				// category keeps the category cursor.
				if (app.have_item_list_max > 0) {
					app.selSys = 1;
				}
				snd_req_sub (app, 14, 1);
				// push_flg stops the same frame from also treating this input as a list tap or a
				// confirm further down.
				push_flg = 1;
			}
			if (push_flg == 0) {
				if((app.joyTrg & 8589930496L) != 0) {
					// The tapped row is the scroll start plus the visible slot. Tapping a new row
					// moves the cursor. Tapping the row already under the cursor counts as a
					// confirm. While focus is on the categories, any row tap also confirms, which
					// moves focus into the list without a second sound.
					idx = app.itemIdxSta + get_sc_key_idx (app.joyTrg & 8589930496L);
					if (app.itemIdx != idx) {
						app.itemIdx = idx;
						snd_req_sub (app, gameSystem.KEY_DIR_1, 1);
						if (app.selSys == 0) {
							sel_ctrl_flg = 1;				
						}
					}else{
						sel_ctrl_flg = 1;
					}
				} else if((app.joyTrg & gameSystem._KEY_DIR_SC_UP) != 0){
					snd_req_sub (app, gameSystem.KEY_DIR_1, 1);
					// The page helpers change both the scroll start and the cursor through ref
					// parameters, bounded by have_item_list_max.
					menu_page_up (ref app.itemIdxSta, ref app.itemIdx, app.have_item_list_max, gameSystem.KEY_DIR_9);
				} else if((app.joyTrg & gameSystem._KEY_DIR_SC_DN) != 0){
					snd_req_sub (app, gameSystem.KEY_DIR_1, 1);
					menu_page_down (ref app.itemIdxSta, ref app.itemIdx, app.have_item_list_max, gameSystem.KEY_DIR_9, 7);
				}
			}
		}
		// Confirm and cursor movement are skipped while a dialog is open or when a category was
		// tapped this frame.
		if (app.dialogFlg == 0 && push_flg == 0) {
			if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0 || sel_ctrl_flg != 0) {
				// With an empty list, confirm falls through to the category cursor handling below.
				if (app.have_item_list_max > 0) {
					// The first confirm only moves focus from the categories into the list. Sound
					// 14 is skipped when a tap already played the move sound.
					if (app.selSys == 0) {					
						if(sel_ctrl_flg == 0) {
							snd_req_sub (app, 14, 1);
						}
						app.selSys = 1;
					} else if (app.battle_flg == false){
						// Field use checks the skill against the shown character and the value at
						// scr_hensu[410 + character]. Only a result of 0 goes on to target
						// selection.
						if (skill_use_chk (app, app.scr_hensu [269 + app.show_chr], app.have_item_list [app.itemIdx], app.scr_hensu [410 + app.scr_hensu [269 + app.show_chr]], 0) == 0) {
							snd_req_sub (app, 14, 1);
							app.joy_wait = 2;
							// A skill whose column 2 is 9 and column 3 is 0 gets use mode 5 with a
							// selector over player_max members. Every other skill gets mode 6 with
							// a single-entry selector.
							if (skill_data_tbl [app.have_item_list [app.itemIdx]] [2] == 9) {
								if (skill_data_tbl [app.have_item_list [app.itemIdx]] [3] == 0) {
									app.item_use_mode = 5;
									sel_ctrl_sub_init (app, 1, app.selUse, app.player_max, 1, 1);
								}else{
									app.item_use_mode = 6;
									sel_ctrl_init (app, 1, app.selUse, 1);
								}
							}else{
								app.item_use_mode = 6;
								sel_ctrl_init (app, 1, app.selUse, 1);
							}
							// The chosen skill and caster are stored for the use step, and mnuFlg
							// bit 8192 is raised.
							app.use_item_num = app.have_item_list [app.itemIdx];
							app.use_item_chr = app.scr_hensu [269 + app.show_chr];
							app.mnuFlg |= 8192;
							app.sftKeyChg2 = 0;
							app.show_chr_sel = 0;
							sel_ctrl_sub_init (app, 1, app.selUse, app.player_max, 1, 1);
							app.not_flip_cnt = 1;
						}
					}else{
						// By operator precedence, this blocks the skill only when column 8 equals
						// KEY_DIR_8 or 92 and living_chr_get(app, 0) also equals btl_ply_max.
						// Every other skill continues.
						if ((skill_data_tbl [app.have_item_list [app.itemIdx]] [8] != gameSystem.KEY_DIR_8) && (skill_data_tbl [app.have_item_list [app.itemIdx]] [8] != 92) || (living_chr_get (app, 0) != app.btl_ply_max)) {
							// The current phase is pushed onto ret_btl_pha before the check. A
							// failed check pops it back so the stack stays balanced.
							app.ret_btl_pha [app.ret_btl_pha_idx++] = app.btl_pha;
							app.selUse = 0;
							app.btl_com_dat = 2;
							// In battle, the caster is the character at the head of the action
							// queue and its battle SP is checked, not the shown character.
							backup_idx = app.scr_hensu [269 + app.btl_act_que_tbl [0]];
							app.skillIdxSta = app.have_item_list [app.itemIdx];
							if (skill_use_chk (app, backup_idx, app.skillIdxSta, app.btl_chr_sp [app.btl_act_que_tbl [0]], 1) == 0) {
								snd_req_sub (app, 14, 1);
								app.btl_chr_flg [app.btl_act_que_tbl [0]] |= 4;
								app.btl_chr_skill [app.btl_act_que_tbl [0]] = (short)app.skillIdxSta;
								app.not_flip_cnt = 1;
								app.sftKeyChg2 = 0;
								app.tag_set_flg = false;
								// Column 2 values 9 or 10 go to phase 6 with fast_tag_set(0).
								// Other skills go to phase 7 with area_check reset and
								// fast_tag_set(1).
								if (skill_data_tbl [app.skillIdxSta] [2] == 9 || skill_data_tbl [app.skillIdxSta] [2] == 10) {
									app.btl_pha = 6;
									fast_tag_set (app, 0);
								}else{
									app.btl_pha = 7;
									app.area_check = 0;
									fast_tag_set (app, 1);
								}
							}else{
								app.ret_btl_pha_idx--;
								app.btl_pha = app.ret_btl_pha [app.ret_btl_pha_idx];
							}
						}
					}
					// Returning here keeps the cursor code below from also acting on the confirm
					// frame.
					return;
				}
			}
			// Category focus: sel_ctrl gives the new category, and a change rebuilds the list
			// exactly as the tap path does.
			if (app.selSys == 0) {
				idx = sel_ctrl (app);
				if((idx != app.selGrp)) {
					app.selGrp = idx;
					app.itemIdx = app.itemIdxSta = 0;
					if (app.battle_flg == false){
						use_skill_list_set (app, 1 << app.use_zoku_tbl [app.selGrp], backup_idx, 0);
					}else{
						use_skill_list_set (app, 1 << app.use_zoku_tbl [app.selGrp], backup_idx, 1);
					}
				}
			}else{
				idx = app.itemIdxSta;
				item_csr_ctrl2 (app, 3, app.have_item_list_max, 7);
			}
		}
	}
	/// <summary>
	/// The skill screen is not drawn while mnuFlg bit 1048576 is set.
	/// </summary>
	private  void menu_skill_draw (GameLib app) {
		if((app.mnuFlg & 1048576) == 0) {
			chr_skill_draw (app, 0);
		}
	}
	/// <summary>
	/// Back from the list returns focus to the categories. Back from the categories, or any back
	/// while backKeyOnFlg is 0, restores the character selector, frees the image and closes the
	/// screen.
	/// </summary>
	private  void menu_skill_ret (GameLib app) {
		if (backKeyOnFlg == 0) {
			app.selSys = 0;
		}
		if (app.selSys == 0) {
			app.sftKeyChg2 = 0;
			app.show_chr_sel = 1;
			sel_ctrl_sub_init (app, 1, app.show_chr, app.player_max, 1, 1);
			image_delete (app, gameSystem.KEY_DIR_22);
			app.menu_title = "MENU";
			kill_menu ();
		}else{
			app.selSys = 0;
			sel_ctrl_init (app, 1, app.selGrp, app.use_zoku_max);
		}
	}
	private void menu_narabi_init (GameLib app) {
		// selCurPos -1 means no character has been picked yet. selSubPos starts on the row of the
		// character in slot 0.
		app.sftKeyChg = 3;
		app.selCurPos = -1;
		app.selPos = 0;
		narabi_chk (app);
		sel_ctrl_sub_init (app, 2, 0, app.player_max, 1, 0);
		app.selSubPos = app.scr_hensu [538 + app.scr_hensu [269 + app.selPos]];
		app.menu_title = "FORMATION";
		add_menu (menu_narabi_ctrl, menu_narabi_draw, menu_narabi_ret);
	}
	/// <summary>
	/// Two-step formation edit: the first confirm picks a slot (selCurPos and selCurSubPos), and
	/// the second picks a target slot and row, then swaps.
	/// </summary>
	private void menu_narabi_ctrl (GameLib app) {
		int i, up;
		int	push_flg = 0;
		if ((app.joyCnt & 1225L) == 0) {
			// Touch targets come in pairs per slot, with id offset = slot * 2 + row. For example,
			// offset 5 is slot 2, row 1. Before a pick, only the slot (offset / 2) matters.
			if ((app.joyTrg & 4190208L) != 0) {
				if (app.selCurPos < 0) {
					i = get_sc_key_idx (app.joyTrg & 4190208L);
					i /= 2;
					if (i == app.selPos) {
						push_flg = 1;
					} else {
						app.selPos = (short)i;
						app.selSubPos = app.scr_hensu [538 + app.scr_hensu [269 + app.selPos]];
						// In touch mode, tapping a different target confirms at once instead of
						// only moving the cursor.
						if (touch_mode == 0) {
							snd_req_sub (app, gameSystem.KEY_DIR_1, 1);
						}else{
							push_flg = 1;
						}
					}
				}else{
					i = get_sc_key_idx (app.joyTrg & 4190208L);
					int a = (app.selPos * 2 + app.selSubPos);
					if (i == a) {
						push_flg = 1;
					} else {
						app.selPos = (short)((i / 2));
						app.selSubPos = (short)((i & 1));
						if (touch_mode == 0) {
							snd_req_sub (app, gameSystem.KEY_DIR_1, 1);
						}else{
							push_flg = 1;
						}
					}
				}
			}
		}
		if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0 || push_flg != 0) {
			snd_req_sub (app, 14, 1);
			// The first confirm records the picked slot and the current row of its character.
			if (app.selCurPos < 0) {
				app.selCurPos = 	app.selPos;
				app.selCurSubPos = app.scr_hensu [538 + app.scr_hensu [269 + app.selCurPos]];
			} else {
				// If the target character already sits in the chosen row, the two characters swap
				// rows. Otherwise only the picked character moves to the chosen row. Rows are read
				// through the slot order, so they must change before the order swap below. Picking
				// a character and then its own slot with the other row leaves the order unchanged
				// and just moves it.
				if (app.scr_hensu [538 + app.scr_hensu [269 + app.selPos]] == app.selSubPos) {
					i = app.scr_hensu [538 + app.scr_hensu [269 + app.selCurPos]];
					app.scr_hensu [538 + app.scr_hensu [269 + app.selCurPos]] = app.scr_hensu [538 + app.scr_hensu [269 + app.selPos]];
					app.scr_hensu [538 + app.scr_hensu [269 + app.selPos]] = (short)i;
				} else {
					app.scr_hensu [538 + app.scr_hensu [269 + app.selCurPos]] = app.selSubPos;
				}
				// Swaps the two characters in the party order, then clears the pick.
				i = app.scr_hensu [269 + app.selCurPos];
				app.scr_hensu [269 + app.selCurPos] = app.scr_hensu [269 + app.selPos];
				app.scr_hensu [269 + app.selPos] = (short)i;
				app.selCurPos = -1;
			}
		} else if ((app.joyCnt & 128L) != 0) {
			// The slot cursor wraps around player_max. Before a pick, the row cursor follows the
			// slot's actual row.
			app.selPos--;
			if (app.selPos < 0) {
				app.selPos += app.player_max;
			}
			if (app.selCurPos < 0) {
				app.selSubPos = app.scr_hensu [538 + app.scr_hensu [269 + app.selPos]];
			}
			if(app.player_max > 1) {
				snd_req_sub (app, gameSystem.KEY_DIR_1, 1);
			}
		} else if ((app.joyCnt & 64L) != 0) {
			app.selPos++;
			if (app.selPos >= app.player_max) {
				app.selPos = 0;
			}
			if (app.selCurPos < 0) {
				app.selSubPos = app.scr_hensu [538 + app.scr_hensu [269 + app.selPos]];
			}
			if(app.player_max > 1) {
				snd_req_sub (app, gameSystem.KEY_DIR_1, 1);
			}
		} else if ((app.joyCnt & 9L) != 0 && app.selCurPos >= 0) {
			if ((app.joyCnt & 8L) != 0) {
				app.selSubPos++;
				if (app.selSubPos >= 2) {
					app.selSubPos = 0;
				}
			} else if ((app.joyCnt & 1L) != 0) {
				app.selSubPos--;
				if (app.selSubPos < 0) {
					app.selSubPos = 1;
				}
			}
			snd_req_sub (app, gameSystem.KEY_DIR_1, 1);
		}
	}
	private void menu_narabi_draw (GameLib app) {
		int	i, j, col, alpha;
		int	ofs = -185, idx, dep, max, up, search, maxsearch, x, v;
		int r;
		string[]	dat_alt = new string[]{"FRONT", "FRONT MEMBERの効果", "BACK", "BACK MEMBERの効果"};
		string[]	dat_eng = new string[]{"FRONT", "FRONT MEMBER EFFECT", "BACK", "BACK MEMBER EFFECT"};
		string[]	dat_effe_alt = new string[]{"与えるダメージが２０％アップ", "受けるダメージが２０％アップ", "与えるダメージが２０％ダウン", "受けるダメージが２０％ダウン"};
		string[]	dat_effe_eng = new string[]{"Inflict 20％ more damage", "Take 20％ more damage", "Inflict 20％ less damage", "Take 20％ less damage"};
		string touch_str;
		
		// The row panels and their effect texts are drawn first. The character cells are drawn
		// after them, on top.
		maxsearch = 2;
		if (app.player_max > 5) {
			maxsearch = 3;
			ofs = 0;
		}
		__setColor (app, 16777215);	//パーティ欄
		for (i = 0; i < 2; i++) {
			for (j = 0; j < 2; j++) {
				window_draw3 (app, gameSystem.KEY_DIR_3 + j * 475, 146 + i * 170, 462, gameSystem.KEY_DIR_23, gameSystem.SYS_KEY_BUTTON_ON);
				if (japan) {
					drawStringCenter (dat_alt [i * 2 + j], 249 + j * 475, 150 + i * 170);
				}else{
					drawStringCenter (dat_eng [i * 2 + j], 249 + j * 475, 150 + i * 170);
				}
			}
		}
		for (i = 0; i < 2; i++) {	//FRONT・BACK
			fillRectRGB (gameSystem.KEY_DIR_3, 185 + i * 170, 462, 128, -1308622848, 0, 1);
		}
		for (i = 0; i < 2; i++) {	//FRONT MEMBER・BACK MEMBER
			window_draw3 (app, 490, 185 + i * 170, 462, 128, 8);
			if (japan) {
				_drawString (dat_effe_alt [i << 1], 572, 221 + i * 170);
				_drawString (dat_effe_alt [(i << 1) + 1], 572, 255 + i * 170);
			} else {
				_drawString (dat_effe_eng [i << 1], 572, 221 + i * 170);
				_drawString (dat_effe_eng [(i << 1) + 1], 572, 255 + i * 170);
			}
		}
		setHutiColor (app, 0);
		__setColor (app, 16777215);
		if (app.selCurPos < 0) {
			if (japan) {
				drawString_sub(app, "移動したいキャラクターを選んでください", 280, 105, 4);
			} else {
				drawString_sub(app, "Select the character you wish to move", 280, 105, 4);
			}
		}else{
			if (japan) {
				drawString_sub(app, "移動したい場所を選んでください", 280, 105, 4);
			} else {
				drawString_sub(app, "Select the spot you wish to move to", 280, 105, 4);
			}
		}
		// Each slot has two cells, one per row, spaced 92 px across and 170 px down.
		maxsearch = app.player_max;
		for (search = 0; search < maxsearch; search ++) {		//戦闘メンバーの表示を正常に
			int s = app.scr_hensu [269 + search];
			int be = s;
			int bi = s;
			for (j = 0; j < 2; j++) {	//IV窓・ステータス窓の数
				col = 304;	//枠
				r = 100;
				// The cursor cell pulses with icade_col_par_get when sys_save[KEY_DIR_19] is set.
				// The picked cell uses frame 305 at full intensity.
				bool b_r = (search == app.selPos && j == app.selSubPos);
				if (b_r && app.sys_save [gameSystem.KEY_DIR_19] != 0) {
					col = 305;
					r = icade_col_par_get ();
				} else if (search == app.selCurPos && j == app.selCurSubPos) {
					col = 305;
				}
				v = 0;
				// Before a pick, only the cell in the character's current row gets a touch key.
				// After a pick, both cells do. The ids KEY_DIR_0 + slot * 2 + row match the
				// decoding in menu_narabi_ctrl.
				if (app.selCurPos < 0 && app.scr_hensu[538 + be] == j) {
					v = gameSystem.KEY_DIR_0 + search * 2 + j;
				} else if (app.selCurPos >= 0) {
					v = gameSystem.KEY_DIR_0 + search * 2 + j;
				}
				draw_ptn_sub2 (app, col, gameSystem.KEY_DIR_17 + search * 92, 218 + j * 170, 100, 100, 0, 100, r, 0,  0, 0, 0, 0, 0);
				if( v != 0 ){
					sys_key_req(v, gameSystem.KEY_DIR_17 + search * 92, 218 + j * 170, 72, 72, 1, 2);
				}
			}
			// The character sprite sits in the row stored for it at scr_hensu[538 + character].
			draw_chr (app, 0, gameSystem.KEY_DIR_23 + search * 92, 218 + app.scr_hensu [538 + be] * 170, chr_ptn_tbl [app.image_ptn [2 + bi]] [gameSystem.KEY_DIR_0], 0, 0);	//上
		}
	}
	private void menu_narabi_ret (GameLib app) {
		// Back cancels a pending pick and puts the cursor on the picked slot. With nothing picked,
		// it refreshes image_ptn[1] from the new leading character and closes the screen.
		if (app.selCurPos >= 0) {
			app.selPos = app.selCurPos;
			app.selSubPos = app.scr_hensu [538 + app.scr_hensu [269 + app.selPos]];
			app.selCurPos = -1;
		} else {
			app.image_ptn [1] = get_ply_ptn (app, app.scr_hensu [269]);
			app.menu_title = "STRATEGY";
			kill_menu ();
		}
	}
	private  void menu_sys_init (GameLib app) {
		app.sftKeyChg = 3;
		app.selSys		= 0;
		app.selGrp		= 0;
		// The current game phase and BGM number are saved before the system menu takes over.
		app.bk_gamPha   = app.gamPha;
		app.bk_bgm      = shared_data.bgm_no;
		app.selOpt = 0;	//v1_03
		app.genCnt = 0;
		// When scr_flg[KEY_DIR_3], scr_hensu[261] or btl_jump == 1 is set, the cursor starts on
		// entry 1 instead of entry 0 of the five.
		if (app.scr_flg [gameSystem.KEY_DIR_3] != 0 || app.scr_hensu [261] != 0 || app.btl_jump == 1) {
			app.selSys = 1;
		}
		sel_ctrl_sub_init (app, 1, app.selSys, 5, 1, 1);
		app.menu_title = "SYSTEM";
		add_menu (menu_sys_ctrl, menu_sys_draw, menu_sys_ret);
	}
	/// <summary>
	/// State machine for the system screen. genCnt 0 shows the five-entry list, genCnt 1 shows the
	/// return-to-title dialog with selAsk 0 or 1, and selOpt 1 means the shop button has focus. A
	/// nonzero efe_draw_flg means a screen effect is running. Input then waits until bit 0x80 marks
	/// its end, and selGrp or selEqu decides what follows.
	/// </summary>
	private  void menu_sys_ctrl (GameLib app) {
		int selSysSta, up, push_flg = 0;
		if (app.efe_draw_flg == 0) {
			if ((app.joyCnt & 1225L) == 0) {
				if (app.genCnt == 0) {
					// Tapping an entry selects it, and tapping the current entry or any tap in
					// touch mode confirms it.
					if ((app.joyTrg & 126976L) != 0) {
						selSysSta = get_sc_key_idx (app.joyTrg & 126976L);
						if (app.selSys != selSysSta) {
							app.selSys = selSysSta;
							sel_ctrl_sub_init (app, 1, app.selSys, 5, 1, 1);
							if (touch_mode == 0) {
								snd_req_sub (app, gameSystem.KEY_DIR_1, 1);
							}else{
								push_flg = 1;
							}
						}else{
							push_flg = 1;
						}
						if (app.selOpt != 0) {
							app.selOpt = 0;
							// If the shop button had focus, a non-touch tap on the current entry
							// only moves focus back to the list, without confirming.
							if (push_flg == 1 && touch_mode == 0) {
								push_flg = 0;
								snd_req_sub (app, gameSystem.KEY_DIR_1, 1);
							}
						}
					} else if (shared_data.crack_flg == 0 && (app.joyTrg & gameSystem._KEY_DIR_5) != 0) {	//v1_03
						app.selOpt = 1;
						if (touch_mode == 0) {
							snd_req_sub (app, gameSystem.KEY_DIR_1, 1);
						}else{
							push_flg = 1;
						}
					}
				}else{
					if ((app.joyTrg & 12288L) != 0) {
						selSysSta = get_sc_key_idx (app.joyTrg & 12288L);
						if (app.selAsk != selSysSta) {
							app.selAsk = selSysSta;
							if (touch_mode == 0) {
								snd_req_sub (app, gameSystem.KEY_DIR_1, 1);
							}else{
								push_flg = 1;
							}
						}else{
							push_flg = 1;
						}
					}
				}
			}
			if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0 || push_flg != 0) {
				snd_req_sub (app, 14, 1);
				if (app.genCnt == 0) {
					if (app.selOpt == 0) {
						// Entries 0 to 3 open their submenus through the delegate array indexed by
						// selSys. Entry 4 opens the return-to-title dialog with the cursor on
						// selAsk 0.
						if (app.selSys < 4) {
							app.not_flip_cnt = 1;
							((Delegate)(new Delegate[]{menu_save_init, menu_load_init, menu_option_init, menu_rireki_init}[app.selSys])) (app);
						}else{
							app.selAsk = 0;
							app.genCnt = 1;
						}
					}else{
						// Confirming the shop starts effect 14 with selGrp 1. When the effect
						// ends, the branch at the bottom opens the shop.
						efe_set (app, 14, 10, 0, 0, 0);
						app.selGrp = 1;
						app.selEqu = 0;	//菌皇イベント対応
						return;
					}
				}else{
					// Answer 0 starts effect 14 with selGrp 0, which leads to the return to title.
					// Answer 1 closes the dialog.
					if (app.selAsk == 0) {
						app.selEqu = 0;
						app.selGrp = 0;
						efe_set (app, 14, 10, 0, 0, 0);
					} else {
						app.genCnt = 0;
					}
				}
			}else{
				if (app.genCnt == 0) {
					if (app.selOpt == 0) {
						// Keys in joyCnt mask 9 switch focus to the shop button, but only outside
						// btl_jump and when crack_flg is 0. Otherwise the list cursor moves.
						if (app.btl_jump == 0 && shared_data.crack_flg == 0 && (app.joyCnt & 9L) != 0) {
							app.selOpt = (app.selOpt + 1) & 1;
							snd_req_sub (app, gameSystem.KEY_DIR_1, 1);
						}else{
							selSysSta = app.selSys;
							app.selSys = sel_ctrl (app);
							// When entry 0 is unavailable under the same flags used for drawing, a
							// cursor landing on it skips it. Coming from 1 it goes to 4, and
							// coming from 4 it goes to 1.
							if (app.selSys == 0) {
								if (app.scr_flg [gameSystem.KEY_DIR_3] != 0 || app.scr_hensu [261] != 0) {
									if (selSysSta == 1) {
										app.selSys = 4;
									}else if(selSysSta == 4) {
										app.selSys = 1;
									}
									sel_ctrl_sub_init (app, 1, app.selSys, 5, 1, 1);
								}
							}
						}
					}else{
						if ((app.joyCnt & 9L) != 0) {
							app.selOpt = (app.selOpt + 1) & 1;
							snd_req_sub (app, gameSystem.KEY_DIR_1, 1);
						}
					}
				}else{
					if ((app.joyCnt & 192L) != 0) {
						app.selAsk = (app.selAsk + 1) & 1;
						snd_req_sub (app, gameSystem.KEY_DIR_1, 1);
					}
				}
			}
		}else{
			disp_efe_ctrl (app);
			if ((app.efe_draw_flg & 0x80) != 0) {
				app.efe_draw_flg = 0;
				// At the effect's end, a set selEqu is only cleared. selGrp 1 opens the shop.
				// Otherwise, any pending btl_shouhi_agp_num is added to kakin_hensu and saved when
				// btl_jump is set, every menu is closed, and gamPha becomes 5.
				if (app.selEqu == 1) {	//菌皇イベント対応
					app.selEqu = 0;
				}else if (app.selGrp == 1) {
					efe_set (app, gameSystem.KEY_DIR_1, 10, 0, 0, 0);
					menu_kakin_init (app);
				}else{
					if (app.btl_jump != 0) {
						if (app.btl_shouhi_agp_num != 0) {
							sint_add (app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
							data_idx_save_short (app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
							app.btl_shouhi_agp_num = 0;
						}
					}
					kill_menu_ret_all (app);
					app.gamPha = 5;
				}
			}
		}
	}
	private  void menu_sys_draw (GameLib app) {
		int	i, j, k, v, r;
		int	[] sel_sys_list = new int[]{282, 283, 284, 251, 286};
		

		// The five buttons sit 180 px apart. r is the brightness, which pulses for the focused
		// entry or uses KEY_DIR_ANA_ALL while the dialog is open.
		for(i = 0; i < 5; i++) {	//5ボタンある
			v = gameSystem.KEY_DIR_MENU + i * 180;
			k = 160;
			r = 100;
			if (i == app.selSys) {
				if (app.genCnt == 0) {
					if (app.sys_save [gameSystem.KEY_DIR_19] != 0 && app.selOpt == 0) {
						r = (int)icade_col_par_get ();
					}
				}else {
					r = gameSystem.KEY_DIR_ANA_ALL;
				}
			}
			// Touch key id 0 disables tapping: entry 0 gets it when unavailable, and all five get
			// it while the dialog is open.
			if ((i == 0 && (app.scr_flg [gameSystem.KEY_DIR_3] != 0 || app.scr_hensu [261] != 0)) || app.genCnt != 0) {
				j = 0;
			}else{
				j = gameSystem.KEY_DIR_0 + i;
			}
			if ((i == 0 && (app.scr_flg [gameSystem.KEY_DIR_3] != 0 || app.scr_hensu [261] != 0))) {
				r = gameSystem.KEY_DIR_ANA_ALL;
			}
			draw_menu_icon_button (app, sel_sys_list [i], v, k, 100, j, 100, r, 0, 0, 0, 0);
		}
//課金ボタン追加
		do{
			// The shop button is drawn only when crack_flg is 0. It turns yellow when focused and
			// grey in btl_jump, and its touch key is KEY_DIR_5 only outside btl_jump.
			if (shared_data.crack_flg == 0) {
				r = gameSystem.KEY_DIR_20;
				v = 1;
				__setColor (app, 16777215);
				if (app.selOpt != 0 && app.sys_save [gameSystem.KEY_DIR_19] != 0) {
					r = 16448;
					__setColor (app, 16776960);
					setHutiColor (app, 0);
					v |= 4;
				}
				if (app.btl_jump != 0) {
					setHutiColor (app, 0);
					__setColor (app, 9737364);
					v |= 4;
				}
				draw_win_cur_area (app, 238, 340, 484, 80, r, (app.btl_jump == 0 ? gameSystem.KEY_DIR_5 : 0));
				if (japan) {
					drawString_sub(app, "レファルシアポイントショップ", 480, 368, v);
				} else {
					drawString_sub(app, "L'Phalcia Point Shop", 480, 368, v);
				}
			}
		}while (false);
		// The dialog's two buttons get touch ids KEY_DIR_0 and KEY_DIR_0 + 1, and the cursor pulse
		// stops while an effect runs.
		if (app.genCnt != 0) {	//リセット
			window_draw3 (app, 80, 160, 800, 240, 8);
			setFont (0, gameSystem.KEY_DIR_10);
			__setColor (app, 16777215);
			if (japan) {
				drawStringCenter ("タイトルへ戻りますか？", 480, 188);
				__setColor (app, 16711680);
				drawStringCenter ("ご利用端末や端末内環境によって、アプリの起動や中断からのゲーム再開時、", 480, 450);
				drawStringCenter ("データの読み込みに多少時間がかかる場合があります。", 480, 478);
			}else{
				drawStringCenter ("Return to Title Screen?", 480, 188);
				__setColor (app, 16711680);
				drawStringCenter ("When you launch the app or restart a game,", 480, 450);
				drawStringCenter ("it may take some time depending on your device and device environment.", 480, 478);
			}
			for(i = 0;i < 2;i++) {
				r = 100;	//カーソル
				//2つの横ボタン
				if (i == app.selAsk && app.sys_save [gameSystem.KEY_DIR_19] != 0 && app.efe_draw_flg == 0) {
					r = icade_col_par_get ();
				}
				draw_menu_icon_button (app, 198 + i, 280 + i * 300, 260, 100, gameSystem.KEY_DIR_0 + i, 100, r, 0, 0, 0, 0);
			}
		}
		if (app.efe_draw_flg != 0) {
			efe_draw (app);
		}
	}
	private  void menu_sys_ret (GameLib app) {
		// During an effect, back only raises menu_ret_snd_cancel_flg. With the dialog open, back
		// closes the dialog.
		if (app.efe_draw_flg == 0) {
			if (app.genCnt != 0) {
				app.genCnt = 0;
			} else {
				// A normal close restores the main menu selector. Leaving from btl_jump clears it
				// and restores the battle command selector and status drawing instead.
				if (app.btl_jump == 0) {
					app.sftKeyChg2 = 0;
					sel_ctrl_sub_init (app, 2, app.selMnu, 10, 5, 1);
				} else {
					app.btl_jump = 0;
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 6;
					sel_ctrl_init (app, 1, app.selBtlBk, 3);
					app.ply_stat_draw_flg = 1;
					app.sync_time = 80;
					app.ply_stat_draw_flg=2;
					shared_data.key_spr_not_draw=1;
					shared_data.sys_window_flg |= gameSystem.KEY_DIR_20;
					menu_bup_sub_img_del (app);
				}
				app.menu_title = "MENU";
				kill_menu ();
			}
		} else {
			menu_ret_snd_cancel_flg = 1;
		}
	}
	//課金
	void menu_kakin_init (GameLib app) {	//v1_03
		// The system cursor is saved in selOptSta so menu_kakin_ctrl can restore it on exit. The
		// command selector gets four entries when crack_flg is 0 and three otherwise.
		app.selOptSta = app.selSys;
		app.selGrp = 0;
		app.selSys = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.sftKeyChg = 0;
		app.sftKeyChg2 = 0;
		app.player_max	   = (sbyte)player_num_get (app);
		if (shared_data.crack_flg == 0) {
			sel_ctrl_init (app, 0, 0, 4);//メニューの状態を初期化（コマンドウィンドウのカーソルを可能に）
		} else {
			sel_ctrl_init (app, 0, 0, 3);
		}
		app.kakin_shop_flg = 1;
		app.cptDrw   |= (1 << 26);

		add_menu (menu_kakin_ctrl, menu_kakin_draw, menu_kakin_ret);
		analytics_send_idx (app, gameSystem.KEY_DIR_12, 1);
		app.selEqu = 0;//菌皇イベント対応
	}
	/// <summary>
	/// Per-frame shop input is handled by kakin_chk_ctrl. kakin_shop_flg 99 marks the end and
	/// returns focus to the shop button on the system list.
	/// </summary>
	void menu_kakin_ctrl (GameLib app) {
		kakin_chk_ctrl (app);
		if (app.kakin_shop_flg == 99) {	//終了
			app.selOpt = 1;
			app.kakin_shop_flg = 0;
			app.selSys = app.selOptSta;
			sel_ctrl_sub_init (app, 1, app.selSys, 5, 1, 1);
			kill_menu ();
		}
	}
	/// <summary>
	/// cptDrw bit 26 is set again on every draw frame, as menu_kakin_init also does.
	/// </summary>
	void menu_kakin_draw (GameLib app) {
		app.cptDrw |= (1 << 26);
	}
	/// <summary>
	/// Back-key handling goes through the same kakin_chk_ctrl as the per-frame control.
	/// </summary>
	void menu_kakin_ret (GameLib app) {
		kakin_chk_ctrl (app);
	}
	/// <summary>
	/// Draws up to draw_dip_max entries of list from draw_idx_sta as a grid with x_line columns,
	/// spaced xwh across and wht down. Entry k sits at column k % x_line and row k / x_line. For
	/// example, with x_line 2, k = 3 is column 1, row 1. Each visible cell gets touch id sys_key_st
	/// + k, which matches the slot index that item_list_ctrl adds to its start index.
	/// </summary>
	private 	void item_list_draw (GameLib app, int x, int y, int wh, int ht, int xwh, int wht, short[] list, string[] draw_str_tbl, ref int draw_idx_sta, int draw_dip_max, int list_max, int x_line, int now_sel, int stop_sel, int draw_type, int sys_key_st) {
		int	i, j, k, l, d, rgb, bsp;
		int	sr=0, sg=0, sb=0, er=0, eg=0, eb=0;
		int	idx, str, nowx, nowy, rtn, x1, x2, y1, y2, up;
		int	sel, up2, r;
		string s1, s2;
		bool clip_enable_flg_bak = clip_enable_flg;

		i = x;
		j = y;
		// drag_button_draw_ctrl may shift x, y and draw_idx_sta through refs. When it returns
		// nonzero, drawing is clipped to the visible rows, one extra row is drawn if more entries
		// follow, and the highlight is suppressed.
		rtn = drag_button_draw_ctrl (0, ref x, ref y, ref draw_idx_sta);
		if (rtn != 0) {
			k = xwh;
			if(xwh == 0) {
				k = wh;
			}
			setClipPush ();
			clip_enable_flg = true;
			// The clip height leaves out the gap below the last row: wht * rows minus (wht - ht).
			setClip(i, j, k * x_line, (wht * draw_dip_max / x_line) - (wht - ht));
			if(draw_idx_sta < list_max - draw_dip_max) {
				draw_dip_max += x_line;
			}
			sel = 0;
		}else{
			sel = 1;
		}
		idx = draw_idx_sta;
		for (k = 0; k < draw_dip_max; k++) {
			if (idx >= list_max) {
				break;
			}
			i = x + k % x_line * xwh;
			j = y + k / x_line * wht;
			rgb = gameSystem.SYS_KEY_BUTTON_MOVE_END;
			bsp = 0;
			d = 0;
			__setColor (app, 16777215);
			// Highlighting needs the entry to be now_sel, the highlight to be enabled, and
			// stop_sel not to be -2.
			if (idx == now_sel && sel != 0 && stop_sel != -2) {
				rgb = 16512;
				__setColor (app, 16776960);
				setHutiColor (app, 0);
				d |= 4;
			}
			if (draw_type == 0) {
				if (idx == now_sel && app.selGrp == 0) {
					rgb = 128;
				}
			}
			if (bsp == 0) {
				window_draw3 (app, i, j, wh, ht, rgb);
			} else {
				int rgb1 = (int)(sb & 0xff) | ((int)(sg & 0xff) << 8) | ((int)(sr & 0xff) << 16);
				int rgb2 = (int)(eb & 0xff) | ((int)(eg & 0xff) << 8) | ((int)(er & 0xff) << 16);
				fillRectGradationRGB (i, j, wh, ht, rgb1, rgb2, 100, 100, 0);
			}
			if (sys_key_st >= 0) {
				sys_key_req (sys_key_st + k, i, j, wh, ht, 1, 2);
			}
			if(draw_type == 0) {//スキル一覧・呪文一覧
				__setColor (app, 16744448);
				// draw_str_tbl holds three strings per list value. For example, value 4 uses
				// entries 12, 13 and 14.
				_drawString (draw_str_tbl [(list [idx] * 3)], i + 18, j + 7);	//名称
				__setColor (app, 16777215);
				_drawString (draw_str_tbl [(list [idx] * 3) + 1], i + 32, j + 36);	//効果
				_drawString (draw_str_tbl [(list [idx] * 3) + 2], i + 32, j + 36 + 24);	//屬性
			}
			idx++;
		}
		// The clip and clip_enable_flg are restored only when they were changed above.
		if (rtn != 0) {
			setClipPop ();
			clip_enable_flg = clip_enable_flg_bak;
		}
	}
	/// <summary>
	/// Returns the new selection. A drag or tap result from drag_button_ctrl has priority and is
	/// returned at once. Otherwise the selection syncs to app.itemIdx and the key_def_tbl masks
	/// from chk_key_str are checked in order, stopping at the first match.
	/// </summary>
	private	int item_list_ctrl (GameLib app, int now_sel, int sel_sta, int chk_key_str, int chk_key_max, int sel_mode) {
		int	i, j, k, l, up;
		
		j = drag_button_ctrl (0, ref app.itemIdxSta, ref app.itemIdx, false);
		if (j != -1) {	//アイテムカーソル更新
			l = sel_sta + j;
			// With sel_mode 0, a tap on a new entry moves the cursor and a tap on the current one
			// confirms. Any other mode confirms on every tap. A confirm is injected as SELECT into
			// joyTrg so later checks in the frame treat it as a key confirm.
			if (sel_mode == 0) {//キャンセル可
				if (now_sel != l) {
					snd_req_sub (app, gameSystem.KEY_DIR_1, 1);
					now_sel = l;
				}else{
					app.joyTrg |= gameSystem._KEY_DIR_SELECT;
				}
			}else{//キャンセル不可能　ポイントするだけ使用
				now_sel = l;
				app.joyTrg |= gameSystem._KEY_DIR_SELECT;
			}
			return now_sel;
		}
		if (now_sel != app.itemIdx) {
			now_sel = app.itemIdx;
		}
		for (i = 0; i < chk_key_max; i++) {
			if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & key_def_tbl [chk_key_str + i]) != 0) {
				j = get_sc_key_idx (app.joyTrg & key_def_tbl [chk_key_str + i]) - chk_key_str;
				if(now_sel != sel_sta + j) {
					snd_req_sub (app, gameSystem.KEY_DIR_1, 1);
					now_sel = sel_sta + j;
				}else{
					app.joyTrg |= gameSystem._KEY_DIR_SELECT;
				}
				break;
			}
		}
		return now_sel;
	}
	private void menu_line_draw (GameLib app, int y, int alpha) {
		int	i, screen_width_pix, plus_size, up;
		
		// Stretches pattern 311 across the screen. The percentage equals screen_width / 4 * 100
		// after fixed-point rounding. For example, screen_width 960 gives 15728400, then
		// 1572898982 / 65535 = 24000.
		screen_width_pix = (screen_width * 65535 / 4);
		plus_size = (((screen_width_pix * 100) + 58982) / 65535);
		draw_ptn_sub2 (app, 311, -screen_ofx, y, plus_size, 100, 0, alpha, 100, 0,  0, 0, 0, 0, 0);
		// Three animated pieces at x 0, 402 and 804 cycle through patterns 301 to 303, advancing
		// every 4 ticks of sysTim.
		for(i = 0; i < 3; i++) {
			draw_ptn_sub2 (app, 301 + app.sysTim / 4 % 3, 0 + i * 402, y - 6, 100, 100, 0, alpha, 100, 0,  0, 0, 0, 0 , 0);
		}
	}
}
