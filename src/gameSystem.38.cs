/*
 * Moves script messages forward, resolves jumps to a message label or map, and builds the buy,
 * sell and paid-item shop menus, all through state held on the GameLib passed in. next_msg_set is
 * the per-message step. When the waiting message is done, it clears the message state, closes the
 * event UI if the script index is -1, and then calls mes_worp_chk and msg_jmp_chk in that order.
 * msg_jmp_chk either switches the script position on the current map or fills the worp fields for
 * a move to another map.
 */
using UnityEngine;

public partial class gameSystem {
	
	/// <summary>
	/// 最終のメッセージの処理によってはジャンプ先を決める
	/// </summary>
	void msg_jmp_chk(gameSystem.GameLib app) {
        int num2;
        // A pending branch result is copied into the jump fields only when it is 0 or 1, below
        // msg_if_jmp_cnt, and its label is positive. Any other value is dropped, but the branch
        // and input counters are still reset.
        if (app.msg_if_jyoken != -1)
        {
            if (app.msg_if_jyoken >= 0 && 
				app.msg_if_jyoken <= 1 && 
				app.msg_if_jyoken < app.msg_if_jmp_cnt && 
				app.msg_if_jmp_lavel[app.msg_if_jyoken] > 0)
            {

                // A nonzero address entry makes the label a direct script index (flag 3).
                // Otherwise flag 1 makes the label be searched from the current index.
                if (app.msg_if_jmp_lavel_adr[app.msg_if_jyoken] != 0)
                {
                    app.msg_jmp_flg = 3;
                }
                else
                {
                    app.msg_jmp_flg = 1;
                }
                app.msg_jmp_lavel = app.msg_if_jmp_lavel[app.msg_if_jyoken];
                app.msg_jmp_map = app.msg_if_jmp_map[app.msg_if_jyoken];
                app.msg_jmp_x = app.msg_if_jmp_x[app.msg_if_jyoken];
                app.msg_jmp_y = app.msg_if_jmp_y[app.msg_if_jyoken];
                app.msg_jmp_muki = app.msg_if_jmp_muki[app.msg_if_jyoken];
            }
            app.msg_if_jyoken = -1;
            app.uin_cnt_max = (app.sel_idx = (app.uin_cnt = (app.uin_sindo = 0)));
        }
        if (app.msg_jmp_flg != 0)
        {
            // Labels from 10000 to 10169 also record an event number. For example, label 10005
            // gives num2 = 5. The previous scr_hensu[275] value is passed to flg_eve_sys_set
            // before it is overwritten.
            num2 = app.msg_jmp_lavel - 10000;
            if (num2 >= 0 && num2 < 170)
            {
                flg_eve_sys_set(app, app.scr_hensu[275]);
                app.map_msg_eve = (app.scr_hensu[275] = (short)num2);
            }
            app.scr_hensu[293] = (short)app.msg_jmp_lavel;
            // The jump stays on this map only when the target map equals scr_hensu[299]. Then only
            // the script position changes and an optional warp runs.
            if (app.msg_jmp_map == (int)app.scr_hensu[299])
            {
                // An index of -1, set when the message run ended, is restored from scr_msg_idx_mem
                // so that chk_scr_msg has a start point.
                if (app.scr_msg_idx == -1)
                {
                    app.scr_msg_idx = app.scr_msg_idx_mem;
                }
                if (app.msg_jmp_flg == 3)
                {
                    app.scr_msg_idx = app.msg_jmp_lavel;
                }
                else if (app.msg_jmp_flg == 2)
                {
                    app.scr_msg_idx = chk_scr_msg(app, (int)app.scr_hensu[306], app.msg_jmp_lavel);
                }
                else
                {
                    app.scr_msg_idx = chk_scr_msg(app, app.scr_msg_idx, app.msg_jmp_lavel);
                }
                // The jump coordinates are multiplied by 60 before chara_worp. msg_jmp_x is then
                // set to -1 so the same warp is not applied again.
                if (app.msg_jmp_x >= 0)
                {
                    chara_worp(app, (short)(app.msg_jmp_x * 60), (short)(app.msg_jmp_y * 60), (sbyte)app.msg_jmp_muki);
                    app.msg_jmp_x = -1;
                }
                app.scr_hensu[293] = 9999;
            }
            else
            {
                // For a different map the target is only stored in the worp fields with worpFlg 2
                // and mes_worp_flg set. The map change happens elsewhere.
                app.scr_hensu[6] = 6;
                app.worpPosX = app.msg_jmp_x * 60;
                app.worpPosY = app.msg_jmp_y * 60;
                app.worpMuki = (sbyte)app.msg_jmp_muki;
                app.worpMap = app.msg_jmp_map;
                app.worpFlg = 2;
                app.mes_worp_flg = 1;
            }
            // The jump flag and input counters are cleared, so each jump is handled once.
            app.msg_jmp_flg = 0;
            app.uin_cnt_max = (app.sel_idx = (app.uin_cnt = (app.uin_sindo = 0)));
        }
	}
	
	/// <summary>
	/// num   1:買う  2:売る.
	/// </summary>
	void shop_menu_make(gameSystem.GameLib app, int num, int shop_no) {
		int up;
		// mnuMax is both the entry count and the next write slot in every parallel list (names,
		// item ids, prices, counts).
		app.mnuMax = 0;
		app.scr_hensu[301] = (short)num;
		if (num == 1)
		{
			up = 0;
			while (up < 264)
			{
				// Bit (shop_no & 31) of item_shop_tbl marks which shops stock the item. For
				// example, shop 33 tests bit 1. scr_hensu[303] then picks which type mask (176 or
				// 263) the item's first data byte must match.
				if ((this.item_shop_tbl[up] & 1 << (shop_no & 31)) != 0)
				{
					if (((int)app.scr_hensu[303] == 0 && (this.item_dat_tbl[up][0] & 176) != 0) || ((int)app.scr_hensu[303] == 1 && (this.item_dat_tbl[up][0] & 263) != 0))
					{
						if (japan)
						{
							app.menu_one_page_data[(int)app.mnuMax] = gameSystem.item_nam_tbl[up];
						}
						else
						{
							app.menu_one_page_data[(int)app.mnuMax] = gameSystem.e_item_nam_tbl[up];
						}
						app.shop_item_list[(int)app.mnuMax] = (short)up;
						app.shop_price_list[(int)app.mnuMax] = this.item_price_tbl[up];
						app.shop_buy_num_list[(int)app.mnuMax] = 0;
						app.mnuMax += 1;
					}
				}
				up++;
			}
			app.shop_mode = 0;
			app.shop_all_price = 0;
			app.selSubMnu = 0;
		}
		else if (num == 2)
		{
			up = 0;
			while (up < 264)
			{
				// Selling lists every item whose scr_flg[660 + id] is set, for ids 0 to 263.
				if (app.scr_flg[660 + up] != 0)
				{
					if (japan)
					{
						app.menu_one_page_data[(int)app.mnuMax] = gameSystem.item_nam_tbl[up];
					}
					else
					{
						app.menu_one_page_data[(int)app.mnuMax] = gameSystem.e_item_nam_tbl[up];
					}
					app.shop_item_list[(int)app.mnuMax] = (short)up;
					// Sell price is half the table price, rounded down by integer division, so 301
					// becomes 150. A negative table price becomes -1.
					if (this.item_price_tbl[up] >= 0)
					{
						app.shop_price_list[(int)app.mnuMax] = this.item_price_tbl[up] / 2;
					}
					else
					{
						app.shop_price_list[(int)app.mnuMax] = -1;
					}
					app.shop_buy_num_list[(int)app.mnuMax] = 0;
					app.mnuMax += 1;
				}
				up++;
			}
			up = 0;
			// A second pass adds item ids 264 to 294, read from scr_flg[600 + up], with the same
			// half-price rule.
			while (up < 31)
			{
				if (app.scr_flg[600 + up] != 0)
				{
					app.shop_item_list[(int)app.mnuMax] = (short)(up + 264);
					if (japan)
					{
						app.menu_one_page_data[(int)app.mnuMax] = gameSystem.item_nam_tbl[(int)app.shop_item_list[(int)app.mnuMax]];
					}
					else
					{
						app.menu_one_page_data[(int)app.mnuMax] = gameSystem.e_item_nam_tbl[(int)app.shop_item_list[(int)app.mnuMax]];
					}
					if (this.item_price_tbl[(int)app.shop_item_list[(int)app.mnuMax]] >= 0)
					{
						app.shop_price_list[(int)app.mnuMax] = this.item_price_tbl[(int)app.shop_item_list[(int)app.mnuMax]] / 2;
					}
					else
					{
						app.shop_price_list[(int)app.mnuMax] = -1;
					}
					app.shop_buy_num_list[(int)app.mnuMax] = 0;
					app.mnuMax += 1;
				}
				up++;
			}
			app.shop_mode = 1;
			app.shop_all_price = 0;
			app.sftKeyChg2 = 30;
		}
		else if (num == 9)
		{
			up = 0;
			// Mode 9 lists every row of kakin_item_para with no filter. Column 2 is the item id,
			// column 0 the price and column 4 the held count.
			while (up < (int)this.kakin_item_para.GetLength(0))
			{
				if (japan)
				{
					app.menu_one_page_data[(int)app.mnuMax] = gameSystem.item_nam_tbl[(int)this.kakin_item_para[up, 2]];
				}
				else
				{
					app.menu_one_page_data[(int)app.mnuMax] = gameSystem.e_item_nam_tbl[(int)this.kakin_item_para[up, 2]];
				}
				app.shop_item_list[(int)app.mnuMax] = (short)this.kakin_item_para[up, 2];
				app.shop_price_list[(int)app.mnuMax] = (int)this.kakin_item_para[up, 0];
				app.shop_buy_num_list[(int)app.mnuMax] = 0;
				app.have_item_list[(int)app.mnuMax] = (short)this.kakin_item_para[up, 4];
				app.mnuMax += 1;
				up++;
			}
			app.shop_mode = 8;
			app.shop_all_price = 0;
			app.selSubMnu = 0;
			// scr_hensu[301] was set to num at the top, but for mode 9 it is reset to 0.
			app.scr_hensu[301] = 0;
			this.analytics_item_init();
		}
		app.shop_sel_flg = 0;
		app.shop_sel_wait = 0;
		app.menu_csr = 0;
		app.menu_idx_start = 0;
		app.player_max = (sbyte)this.player_num_get(app);
		// An all_img value of -1 means the slot is not loaded. Images 34 and 8 are loaded here and
		// freed by next_msg_set when phase 13 ends.
		if (this.shared_data.all_img[34] == -1)
		{
			this.image_ptn_set_name_png(app, "set", 34, null, -1, 8, 120);
		}
		if (this.shared_data.all_img[8] == -1)
		{
			this.image_ptn_set_name_png(app, "set", 8, null, -1, 15, 120);
		}
	}
	
	/// <summary>
	/// snd_flg : 0:止めない 1: 音声を止める.
	/// </summary>
	void next_msg_set(gameSystem.GameLib app, int snd_flg) {
		app.scr_voice_req_flg = (app.scr_bgm_req_flg = (app.scr_snd_req_flg = 0));
		app.mes_vib_flg = 0;
		app.mes_gold_flg = 0;
		app.mes_medal_flg = 0;
		app.mes_clear_save_flg = 0;
		app.mes_kakin_point_flg = 0;
		// The voice is stopped only when the caller asks for it and no effect is drawing.
		if (app.efe_draw_flg == 0 && snd_flg != 0)
		{
			this.voi_stop(app);
		}
		if (!app.mov_next_flg)
		{
			app.efe_draw_flg = 0;
			app.efe_draw_key_wait = 0;
		}
		app.msg_null_flg = 1;
		// A nonzero scr_msg_wait means a message is waiting to be dismissed. Otherwise only a
		// positive scr_msg_spd is reset to 0.
		if (app.scr_msg_wait != 0)
		{
			if (app.gamPha == 13)
			{
				app.joy_wait = 2L;
			}
			else
			{
				app.not_flip_cnt = 2;
			}
			app.mes_fuki_bit = 0;
			app.mes_flg_bit = (app.mes_hen_bit = (app.mes_befe_bit = (app.item_set_flg = (app.item_clr_flg = (app.top_msg_set_flg = 
				 (app.tefe_set_flg = 0))))));
			app.mes_flg_hen_rnd_bit = (app.mes_flg_hen_rnd_cnt = 0);
			app.old_scr_msg_wait = 1;
			this.scr_msg_clr(app);
			// An index of -1 means the message run has ended, so the event UI is closed. This
			// clears capture bit 8, closes the name window and balloons, and turns the event
			// character back to its start direction.
			if (app.scr_msg_idx == -1)
			{
				app.cptDrw &= -9;
				if (app.scr_hensu[7] == 0)
				{
					app.map_rewrite_flg = 1;
				}
				app.name_win_cod = 99;
				this.bup_set(app, 0, 3);
				app.scr_hensu[286] = 0;
				app.yad_plate_flg = 0;
				app.scr_msg_disp_up_flg = 0;
				app.scr_msg_win_put_flg = 0;
				this.fukidasi_ctrl(app, 253);
				app.scr_hensu[84] = -1;
				app.scr_msg_fuki_cancel_flg = 0;
				app.scr_msg_fuki_pos_x = 0;
				if (app.eve_chr_num != (int)app.plyIdx && (app.gchr_flg[app.eve_chr_num] & 192) == 0 && app.gchr_image_num[app.eve_chr_num] >= 0 && (int)app.gchr_image_num[app.eve_chr_num] <= 35)
				{
					app.gchr_muki[app.eve_chr_num] = app.gchr_make_muki[app.eve_chr_num];
				}
				if (app.gamPha == 10)
				{
					app.not_flip_cnt = 3;
					this.image_delete(app, 4);
				}
				else if (app.gamPha == 13)
				{
					this.ctl_img_free(app);
					if (this.shared_data.all_img[34] != -1)
					{
						this.image_delete(app, 34);
					}
					if (this.shared_data.all_img[8] != -1)
					{
						this.image_delete(app, 8);
					}
				}
				// While characters are still moving, scr_msg_wait is set to 3 so the script keeps
				// waiting. This applies when there is no after-move event or more than one
				// character is moving.
				if (app.move_chr_cnt > 0 && (app.move_aft_eve == -1 || (int)app.move_chr_cnt > 1))
				{
					app.scr_msg_wait = 3;
				}
				else if (app.scr_flg[13] != 0)
				{
					app.scr_flg[13] = 0;
				}
				app.scr_unprotect_flg = 0;
				// Clears bit 32 of sys_window_flg.
				this.shared_data.sys_window_flg =  this.shared_data.sys_window_flg & -33;
				app.ply_next_pos_wait = 5;
				app.scr_hensu[318] = 0;
				// An automatic save runs only when sp_chr_save_chk returns nonzero and
				// scr_hensu[261] is 0.
				if (this.sp_chr_save_chk(app) != 0 && app.scr_hensu[261] == 0)
				{
					this.game_q_save_flg = 0L;
					this.game_save(app, this.now_get_game_time(app), 3);
				}
				app.player_walk_end_flg_bk = (app.player_walk_end_flg = 0);
				app.bk_talk_id = (short)this.talk_chk(app, (int)app.plyIdx, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx], app.gchr_move_muki[(int)app.plyIdx], 0);
			}
			this.mes_worp_chk(app);
			// msg_jmp_chk must run after the cleanup above. It may restore scr_msg_idx from -1 and
			// reset the input counters.
			this.msg_jmp_chk(app);
			app.scr_now_chk_msg = -1;
			app.scr_tbox_msg_flg = 0;
		}
		else
		{
			if ((int)app.scr_msg_spd > 0)
			{
				app.scr_msg_spd = 0;
			}
		}
	}
}
