public partial class gameSystem {
	/// <summary>
	/// Draws the item screen each frame: a description band for the focused item (lowered by
	/// screen_ofy in battle), the five category tabs outside battle, the 21-slot item list with
	/// paging arrows, and the warp world map while mnuFlg bit 0x100000 is set. menu_item_warp_init
	/// registers it as the warp menu's draw routine too.
	/// </summary>
	private void menu_item_draw(GameLib app) {
		int fat_mode;
		int window_y;
		int i;
		int idx;
		int kw;
		int kh;
		string[] name_tbl = new string[]{
			"ITEM",
			"WEAPON",
			"ARMOR",
			"ACCESSORY",
			"OTHER"
		};
		fat_mode = 0;
		if(app.battle_flg) {
			fat_mode = screen_ofy;
		}
		fillRectRGB(-screen_ofx, 435 + fat_mode, screen_width, 80, int.MinValue, 0, 1);
		// i stays -1 unless an item qualifies, so the band stays empty. Codes below 264 are gated
		// by scr_flg[660 + code] and codes from 264 up by scr_flg[600 + code - 264], so code 270
		// checks scr_flg[606]. With bit 0x80 set, or with an empty list, the item being used is
		// described instead.
		i = -1;
		if(app.have_item_list_max > 0) {
			if((app.have_item_list[app.itemIdx] < 264 && app.scr_flg[660 + app.have_item_list[app.itemIdx]] != 0) || (app.have_item_list[app.itemIdx] >= 264 && app.scr_flg[600 + app.have_item_list[app.itemIdx] - 264] != 0)) {
				if((app.mnuFlg & 0x80) == 0) {
					i = app.have_item_list[app.itemIdx];
				}
				else {
					i = app.use_item_num;
				}
			}
		}
		else {
			if(app.use_item_num >= 0) {
				i = app.use_item_num;
			}
		}
		if(i >= 0 && i < 0x127 && app.selSys != 0) {
			setFont(0, 22);
			__setColor(app, 0xfffe00);
			if(japan) {
				drawStringCenter(item_nam_tbl[i], 480, 438 + fat_mode);
			}
			else {
				drawStringCenter(e_item_nam_tbl[i], 480, 438 + fat_mode);
			}
			__setColor(app, 0xffffff);
			// Each item owns two description lines at indexes 2i and 2i+1. For i = 5 these are
			// entries 10 and 11, drawn at y 462 and 486 plus the battle offset.
			for(idx = 0; idx < 2; idx++) {
				if(japan) {
					_code_drawString2(app, item_setumei_tbl[i << 1 | idx], 480, 462 + idx * 24 + fat_mode, 0, 1);
				}
				else {
					_code_drawString2(app, e_item_setumei_tbl[i << 1 | idx], 480, 462 + idx * 24 + fat_mode, 0, 1);
				}
			}
		}
		if(!app.battle_flg) {
			// The tabs sit 117 px apart from x 338, with labels at +49. Only the tab equal to
			// selGrp takes its value from icade_col_par_get instead of 100.
			for(idx = 0; idx < 5; idx++) {
				window_y = 100;
				__setColor(app, 0xffffff);
				setHutiColor(app, 0);
				if(idx == app.selGrp) {
					window_y = icade_col_par_get();
				}
				draw_ptn_sub2(app, 310, 338 + idx * 117, 0, 100, 100, 0, 100, window_y, 0, 0, 0, 0, 0, 0);
				drawString_sub(app, name_tbl[idx], 338 + idx * 117 + 49, 20, 5);
				// Touch keys 33 to 37 are registered only while none of mnuFlg bits 0x102080 are
				// set and no dialog is open.
				if((app.mnuFlg & 0x102080) == 0 && app.dialogFlg == 0) {
					sys_key_req(33 + idx, 338 + idx * 117, 0, get_ptn_width(app, 310), get_ptn_height(app, 310), 1, 2);
				}
			}
		}
		setFont(0, 22);
		__setColor(app, 0xb77a00);
		item_list_draw2(app, 114, 130, 110, 110, app.have_item_list, app.itemIdxSta, 21, app.have_item_list_max, 7, app.itemIdx, ((app.selSys != 0) ? 0 : 1), 0, 0, 12);
		if(app.have_item_list_max == 0) {
			__setColor(app, 0xffffff);
			if(japan) {
				drawStringCenter("何も持っていません", 480, 240);
			}
			else {
				drawStringCenter("No items", 480, 240);
			}
		}
		else {
			// Arrows appear only when the list exceeds the 21 entries of one page, and they
			// register touch keys 44 and 45.
			if(app.have_item_list_max > 21) {
				kw = get_ptn_width(app, 189);
				kh = get_ptn_height(app, 189);
				draw_ptn(app, 189, 0 - disp_size_ofs, 246);
				draw_ptn(app, 190, 874 + disp_size_ofs, 246);
				if((app.mnuFlg & 0x102080) == 0) {
					sys_key_req(44, 0 - disp_size_ofs, 246, kw, kh, 1, 2);
					sys_key_req(45, 874 + disp_size_ofs, 246, kw, kh, 1, 2);
				}
			}
		}
		if((app.mnuFlg & 0x100000) != 0) {
			world_map_show(app);
			if(app.efe_draw_flg != 0) {
				efe_draw(app);
			}
		}
	}

	/// <summary>
	/// When backKeyOnFlg is 0, selSys is forced to 0, so the whole item menu closes. Otherwise back
	/// from the item list returns to the category tabs.
	/// </summary>
	private void menu_item_ret(GameLib app) {
		if(backKeyOnFlg == 0) {
			app.selSys = 0;
		}
		if(app.selSys == 0) {
			sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
			app.sftKeyChg2 = 0;
			app.menu_title = "MENU";
			// Frees images 34 and 8 and requests a resource unload before kill_menu removes this
			// menu.
			image_delete(app, 34);
			image_delete(app, 8);
			GSYS.res_unload_req_flg = 1;
			kill_menu();
			return;
		}
		app.selSys = 0;
		sel_ctrl_init(app, 1, app.selGrp, 5);
	}

	/// <summary>
	/// Collects reachable warp destinations into shop_item_list and installs the warp handlers,
	/// reusing menu_item_draw. genCnt = 3 makes menu_item_warp_ctrl skip input for its first three
	/// calls.
	/// </summary>
	private void menu_item_warp_init(GameLib app) {
		world_map_show_init(app);
		app.genCnt = 3;
		app.genFlg = 0;
		app.selOpt = 0;
		app.mnuMax = 0;
		int idx;
		for(idx = 0; idx < map_bit_tbl.Length; idx++) {
			for(int bit = 0; bit < 2; bit++) {
				// An entry is listed once if either of its two bit numbers is non-negative and bit
				// (number + 1) is set in the scr_hensu bitfield read from 312. The break keeps the
				// second bit from adding a duplicate.
				if(map_bit_tbl[idx][bit] >= 0 && sint_bit_get(app, app.scr_hensu, 312, 3, map_bit_tbl[idx][bit] + 1) != 0) {
					short[] list = app.shop_item_list;
					short cnt = app.mnuMax; app.mnuMax = unchecked((short)(app.mnuMax + 1));
					list[cnt] = (short)idx;
					break;
				}
			}
		}
		sel_ctrl_init(app, 1, app.selOpt, app.mnuMax);
		add_menu(new Delegate(menu_item_warp_ctrl), new Delegate(menu_item_draw), new Delegate(menu_item_warp_ret));
	}

	/// <summary>
	/// genFlg 0 picks a destination and genFlg 1 asks for confirmation, where selAsk 0 means yes. A
	/// yes starts effect 14, and the warp is applied on the call after disp_efe_ctrl reports bit
	/// 0x80.
	/// </summary>
	private void menu_item_warp_ctrl(GameLib app) {
		int idx;
		int i = 0;
		if(app.genCnt == 0) {
			if(app.efe_draw_flg == 0) {
				// Touch keys are read only while no joyCnt bits of mask 1225 are held.
				if((app.joyCnt & 1225L) == 0) {
					if(app.genFlg == 0) {
						long keys = app.joyTrg & 1099511623680L;
						if(keys != 0) {
							idx = get_sc_key_idx(keys);
							// Tapping the already selected entry, or any tap in touch mode, sets i
							// and counts as a confirm press.
							if(app.selOpt != idx) {
								app.selOpt = idx;
								sel_ctrl_init(app, 1, app.selOpt, app.mnuMax);
								if(touch_mode == 0) {
									snd_req_sub(app, 13, 1);
								}
								else {
									i = 1;
								}
							}
							else {
								i = 1;
							}
						}
					}
					else {
						long keys = app.joyTrg & 12288L;
						if(keys != 0) {
							idx = get_sc_key_idx(keys);
							if(app.selAsk != idx) {
								app.selAsk = idx;
								sel_ctrl_init(app, 1, app.selAsk, 2);
								if(touch_mode == 0) {
									snd_req_sub(app, 13, 1);
								}
								else {
									i = 1;
								}
							}
							else {
								i = 1;
							}
						}
					}
				}
				if((app.joyTrg & 1024L) != 0 || i != 0) {
					snd_req_sub(app, 14, 1);
					if(app.genFlg == 0) {
						app.genFlg = 1;
						app.selAsk = 0;
						sel_ctrl_init(app, 1, app.selAsk, 2);
					}
					else {
						app.genFlg = 0;
						if(app.selAsk == 0) {
							efe_set(app, 14, 10, 0, 0, 0);
							app.sftKeyChg = 0;
						}
						else {
							sel_ctrl_init(app, 1, app.selOpt, app.mnuMax);
						}
					}
				}
				else {
					if(i == 0) {
						if(app.genFlg == 0) {
							app.selOpt = sel_ctrl(app);
						}
						else {
							app.selAsk = sel_ctrl(app);
						}
					}
				}
			}
			else {
				disp_efe_ctrl(app);
				if((app.efe_draw_flg & 0x80) != 0) {
					app.efe_draw_flg = 0;
					// Consumes the used item and closes every menu before the warp fields are set.
					// Targets are tile coordinates times 60, so tile (10, 4) gives 600 and 240.
					item_chk(app, app.use_item_num, 0);
					kill_menu_ret_all(app);
					app.gamPha = 11;
					app.worpPosX = map_jump_pos_tbl[app.shop_item_list[app.selOpt]][0] * 60;
					app.worpPosY = map_jump_pos_tbl[app.shop_item_list[app.selOpt]][1] * 60;
					app.worpMuki = 3;
					app.scr_hensu[260] = 0;
					app.worpMap = 0;
					app.worpFlg = 2;
					app.scr_hensu[6] = 6;
					efe_set(app, 13, 10, 0, 0, 0);
					app.map_effect_mode = 2;
					// When the ship is boarded or flagged, the ship and the player are moved to
					// the ship table position. The airship block below does the same for its own
					// flags.
					if(app.scr_flg[54] != 0 || app.scr_flg[37] == 1) {
						app.scr_flg[39] = 3;
						app.scr_flg[54] = 1;
						app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[app.plyIdx] = (short)((int)ship_jump_pos_tbl[app.shop_item_list[app.selOpt]][0] * 60);
						app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[app.plyIdx] = (short)((int)ship_jump_pos_tbl[app.shop_item_list[app.selOpt]][1] * 60);
					}
					if(app.scr_flg[58] != 0 || app.scr_flg[37] == 2 || app.scr_flg[37] == 3 || app.scr_flg[37] == 4) {
						app.air_ship_addy = 0;
						app.air_ship_ofy = 0;
						app.scr_flg[40] = 3;
						app.scr_flg[58] = 1;
						app.scr_hensu[93] = app.gchr_x[2] = app.gchr_x[app.plyIdx] = (short)((int)air_ship_jump_pos_tbl[app.shop_item_list[app.selOpt]][0] * 60);
						app.scr_hensu[94] = app.gchr_y[2] = app.gchr_y[app.plyIdx] = (short)((int)air_ship_jump_pos_tbl[app.shop_item_list[app.selOpt]][1] * 60);
					}
					// Both flags are cleared after the vehicle checks, which read scr_flg[37].
					app.scr_flg[37] = 0;
					app.scr_flg[65] = 0;
					shared_data.key_spr_not_draw = 0;
				}
			}
		}
		else {
			app.genCnt--;
		}
	}

	/// <summary>
	/// On the destination list, this closes the warp menu, clears mnuFlg bit 0x100000 and resets
	/// use_item_num. In the confirm step it returns to the list.
	/// </summary>
	private void menu_item_warp_ret(GameLib app) {
		if(app.genFlg == 0) {
			image_delete(app, 1);
			app.mnuFlg = app.mnuFlg & -0x100001;
			app.use_item_num = -1;
			kill_menu();
			return;
		}
		app.genFlg = 0;
		sel_ctrl_init(app, 1, app.selOpt, app.mnuMax);
	}

	/// <summary>
	/// Runs in two passes. The first opens a character selection and returns. Once show_chr_sel is
	/// set, it builds the rune screen for the character's scr_hensu[269 + show_chr] value.
	/// </summary>
	private void menu_rune_init(GameLib app) {
		if(app.show_chr_sel == 0) {
			app.sftKeyChg = 3;
			app.sftKeyChg2 = 0;
			app.show_chr_sel = 1;
			app.mnuFlg &= -17;
			sel_ctrl_sub_init(app, 1, app.show_chr, app.player_max, 1, 1);
			return;
		}
		int sc_data = app.scr_hensu[269 + app.show_chr];
		app.selGrp = 0;
		app.selSys = 0;
		app.genCnt = 0;
		app.selEqu = 3;
		app.selOpt = 0;
		app.sub_cock_draw_cancel_flg = 1;
		menu_stat_img_set(app, sc_data);
		app.menu_title = "RUNEGEM";
		jewel_list_set(app, sc_data);
		set_rune_area_work(app);
		// With no gems, selSys 1 is set at once.
		if(app.mnuMax == 0) {
			app.selSys = 1;
		}
		else {
			// Each list entry packs the position in bits 0 to 5, the gem number in bits 6 to 12
			// and the rotation plus one in bits 13 to 15. For 0x4085 this gives position 5, gem 2
			// and rotation 1.
			app.jewel_sel_no = unchecked((short)(app.shop_item_list[app.menu_csr] >> 6 & 127));
			app.jewel_sel_pos = unchecked((short)(app.shop_item_list[app.menu_csr] & 63));
			app.jewel_sel_rotate = unchecked((short)((app.shop_item_list[app.menu_csr] >> 13 & 7) - 1));
			jewel_type_area_set(app, app.jewel_sel_no, (app.shop_item_list[app.menu_csr] >> 13 & 7) - 1);
			set_jewel(app, app.scr_hensu[269 + app.show_chr], app.jewel_sel_pos, app.jewel_sel_no);
		}
		app.jewel_drag_flg = 0;
		app.hurts_size_x = 5;
		app.hurts_size_y = 5;
		image_ptn_set_name_png(app, "set", 1, null, -1, 16 + sc_data, 120);
		image_ptn_set_name_png(app, "set", 2, item_gem00_ptn, 314, 21, 120);
		add_menu(new Delegate(menu_rune_ctrl), new Delegate(menu_rune_draw), new Delegate(menu_rune_ret));
	}
}
