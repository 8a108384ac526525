/*
 * Runs the save-slot and load-slot menus as per-frame control, draw and return handlers, and sets
 * up the option menu, all working on shared state in the GameLib object. A save moves from slot
 * choice (KEY_DIR_13) to a yes/no confirmation (KEY_DIR_14) and then to a failure message
 * (KEY_DIR_16) or a success message, and a key press on either message returns to slot choice. A
 * load moves from slot choice (KEY_DIR_9) to confirmation (KEY_DIR_10) and then calls game_load.
 * The draw methods only read the phase, cursor and focus fields that the control methods write.
 * The return handlers copy the bk_ selection fields back, so those fields must hold a saved
 * selection before a menu closes; menu_load_init fills them for the load menu.
 */
using UnityEngine;
using System;

public partial class gameSystem
{

	// ****************************************************
	// routine cut
	// ****************************************************
	private void menu_save_ctrl(gameSystem.GameLib app)
	{

		// i is a confirm flag: it is set when a touch lands on a button that already has focus, or
		// on any button in touch mode, and it then counts as a select press.
		int i = 0, tmp_idx;
		long tmp_time;
		long tst2;
		// fin_chk is set when the confirmation closes this frame, so the title-return check at the
		// end does not act on the same soft-key press.
		int fin_chk = 0;

		// Shop states 2 and 3 set bit 0x04000000 in cptDrw on every frame; menu_save_ret does the
		// same.
		if (app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3)
		{
			app.cptDrw |= 0x04000000;
		}

		// Input is handled only when menu_act_time is zero and no title exit is pending.
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0)
		{

			//SAVE|LOAD確認
			if (app.sys_menu_pha == KEY_DIR_13)
			{
				//セーブ場所選択
				if (app.genCnt == 0)
				{
					// A slot is picked through menu_proc only when selGrp is nonzero or the menu
					// was opened from the title; otherwise menu_sel stays -1, meaning no slot was
					// chosen.
					if (app.selGrp != 0 || app.title_jump != 0)
					{
						app.menu_sel = menu_proc(app, app.menu_one_page_data, 3, 3, -1, -1, 95, 0, -1, app.cur_col, -1, 64, 3);
					}
					else
					{
						app.menu_sel = -1;
					}
				}
				else
				{
					app.menu_sel = -1;
				}

				if (app.selGrp != 0 || app.title_jump != 0 || app.clr_save_flg != 0 || app.taiken_save_flg != 0 || app.genCnt != 0)
				{
					// A chosen slot opens the confirmation only if the joyTrg bits in 768 are
					// clear and no return dialog is showing; focus starts on button 0 and joy_wait
					// 3 keeps this frame's trigger from carrying over.
					if ((app.menu_sel != -1) && ((app.joyTrg & 768L) == 0) && (app.genCnt == 0))
					{
						app.selAsk = 0;
						sel_ctrl_init(app, 1, app.selAsk, 2);
						app.sys_menu_pha = KEY_DIR_14;
						app.sftKeyChg = 3;
						app.sftKeyChg2 = 0;
						app.joy_wait = 3;			//	joyTrgの持ち越し対策
					}
					else
					{
						//終了確認
						if (app.genCnt != 0)
						{
							// genCnt nonzero means the return-to-title dialog is up;
							// get_sc_key_idx minus 4 turns a touched button into index 0 or 1.
							if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 196608L) != 0)
							{
								tmp_idx = get_sc_key_idx(app.joyTrg & 196608L) - 4;
								if (app.genFlg != tmp_idx)
								{
									app.genFlg = (sbyte)tmp_idx;

									if (this.touch_mode == 0)
									{
										snd_req_sub(app, KEY_DIR_1, 1);
									}
									else
									{
										i = 1;
									}
								}
								else
								{
									i = 1;
								}
							}
							if ((app.joyTrg & 1280L) != 0 || i != 0)
							{
								// In the dialog, with genCnt 1, button 0 sends the game to title
								// phase 5; any other choice closes one dialog level by
								// decrementing genCnt, which is clamped at 0.
								if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || i != 0)
								{
									snd_req_sub(app, KEY_DIR_0 + 2, 1);
									//最初は戻る
									if (app.genCnt == 1 && app.genFlg == 0)
									{
										//Title
										app.gamPha = 5;
									}
									else
									{
										// sftKeyChg is 3 for a normal save and 9 when clr_save_flg
										// is set; the taiken_save_flg check comes second, so it
										// wins.
										if (app.clr_save_flg == 0)
										{
											app.sftKeyChg = 3;
										}
										else
										{
											app.sftKeyChg = 9;
											app.sftKeyChg2 = 0;
										}
										if (app.taiken_save_flg != 0)
										{
											app.sftKeyChg = 9;
											app.sftKeyChg2 = 0;
										}
										app.genCnt--;
										if (app.genCnt < 0)
										{
											app.genCnt = 0;
										}
									}
								}
								else
								{
									// A cancel press closes one dialog level in the same way,
									// without going to the title.
									snd_req_sub(app, KEY_DIR_3, 1);
									if (app.clr_save_flg == 0)
									{
										app.sftKeyChg = 3;
									}
									else
									{
										app.sftKeyChg = 9;
										app.sftKeyChg2 = 0;
									}
									if (app.taiken_save_flg != 0)
									{
										app.sftKeyChg = 9;
										app.sftKeyChg2 = 0;
									}

									app.genCnt--;
									if (app.genCnt < 0)
									{
										app.genCnt = 0;
									}
								}
							}
							else if ((app.joyCnt & 192L) != 0)
							{
								if (app.genCnt <= 2)
								{
									// Toggles focus between the two buttons: genFlg 1 gives (2 &
									// 1) = 0, and 0 gives 1.
									app.genFlg = (sbyte)((app.genFlg + 1) & 1);
									snd_req_sub(app, KEY_DIR_1, 1);
								}
							}
							// After the dialog has been handled, the frame ends here unless genCnt
							// is still 1, which skips the title-return check below.
							if (app.genCnt != 1)
							{
								return;
							}
						}
					}
				}
			}
			else if (app.sys_menu_pha == KEY_DIR_14)
			{
				// One timestamp is taken and passed to both game_save calls, so the slot record
				// and the menu record carry the same time.
				tmp_time = tst2 = now_get_game_time(app);

				if ((app.joyTrg & 196608L) != 0)
				{
					tmp_idx = get_sc_key_idx(app.joyTrg & 196608L) - 4;
					if (app.selAsk != tmp_idx)
					{
						app.selAsk = tmp_idx;
						sel_ctrl_init(app, 1, app.selAsk, 2);

						if (this.touch_mode == 0)
						{
							snd_req_sub(app, KEY_DIR_1, 1);
						}
						else
						{
							i = 1;
						}
					}
					else
					{
						i = 1;
					}
				}
				else
				{
					app.selAsk = sel_ctrl(app);
				}

				// The soft key cancels back to slot choice without saving.
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
				{
					snd_req_sub(app, KEY_DIR_3, 1);
					app.sys_menu_pha = KEY_DIR_13;
					fin_chk = 1;
					if (app.clr_save_flg != 0)
					{
						app.sftKeyChg = 9;
					}
					app.sftKeyChg2 = 0;
				}
				else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || i != 0)
				{
					app.sys_menu_pha = KEY_DIR_13;
					fin_chk = 1;
					app.joy_wait = 3;
					snd_req_sub(app, KEY_DIR_0 + 2, 1);
					if (app.clr_save_flg != 0 || app.taiken_save_flg != 0)
					{
						app.sftKeyChg = 9;
					}

					// selAsk 0 is the "yes" button.
					if (app.selAsk == 0)
					{
						//セーブする場合

						if (app.kakin_jump_flg != 0 || app.review_flg != 0)
						{
							// Outside the shop, the ad message fields are cleared before saving so
							// they are stored hidden; they are restored from keep_msg_game once
							// the save is done.
							if (app.kakin_shop_flg == 0)
							{
								//同時に保存されている広告用メッセージを非表示にする
								app.scr_hensu[7] = 1;
								app.scr_hensu[276] = 0;
								app.scr_hensu[277] = 0;
							}
						}

						app.startGameTime = currentTimeMillis();
						// Only this slot save's result chooses the next phase: a value above 0
						// gives the success message and anything else gives the failure message.
						int save_rslt = game_save(app, tst2, app.menu_sel);

                        //＋メニュー画面用記録領域に保存(オプションやスクショ等)
						//メニュー画面用記録領域もセーブしておく。game_save_wに分けても良いが、
						//game_save,game_loadでこの辺の情報の初期化をする場所は無いし、
						//とりあえずは処理の移動は不要
						game_save(app, tst2, 3);

						app.sftKeyChg = 0;

						//アイテムの表示データ作成
						save_item_make(app);

						if (save_rslt > 0)
						{
							app.sys_menu_pha = KEY_DIR_15;
							//アナリティクス送信(成功のみ)
							analytics_item_send(app);
						}
						else
						{
							app.sys_menu_pha = KEY_DIR_16;
						}

						if (app.kakin_jump_flg != 0 || app.review_flg != 0)
						{
							if (app.kakin_shop_flg == 0)
							{
								//一旦保存したら広告用メッセージを表示する為に情報を復元する
								app.scr_hensu[276] = app.keep_msg_game[0];
								app.scr_hensu[277] = app.keep_msg_game[1];
								app.scr_hensu[7] = app.keep_msg_game[2];
							}
							else
							{
								// In the shop path a finished save sets kakin_shop_flg to 3; the
								// failure handler below sets it back to 2.
								app.kakin_shop_flg = 3;
							}
						}

					}
				}
			}

			else if (app.sys_menu_pha == KEY_DIR_16)
			{
				//セーブ失敗確認
				if ((app.joyTrg & 5120L) != 0)
				{
					snd_req_sub(app, KEY_DIR_0 + 2, 1);
					if (app.clr_save_flg == 0)
					{
						app.sftKeyChg = 3;
					}
					else
					{
						app.sftKeyChg = 9;
					}
					if (app.taiken_save_flg != 0)
					{
						app.sftKeyChg = 9;
					}
					// Closing the failure message clears the dialog level and returns to slot
					// choice, with joy_wait guarding against trigger carry-over.
					app.genCnt = 0;
					app.sftKeyChg2 = 0;
					app.sys_menu_pha = KEY_DIR_13;
					app.joy_wait = 3;			//	joyTrgの持ち越し対策

					if (app.kakin_jump_flg != 0 || app.review_flg != 0)
					{
						if (app.kakin_shop_flg != 0)
						{
							//元の状態に戻す
							app.kakin_shop_flg = 2;
						}

					}

				}
			}
			else
			{
				//セーブ成功確認
				if ((app.joyTrg & 5120L) != 0)
				{
					snd_req_sub(app, KEY_DIR_0 + 2, 1);
					if (app.clr_save_flg == 0)
					{
						app.sftKeyChg = 3;
					}
					else
					{
						app.sftKeyChg = 9;
					}
					if (app.taiken_save_flg != 0)
					{
						app.sftKeyChg = 9;
					}
					app.genCnt = 0;
					app.sftKeyChg2 = 0;
					app.sys_menu_pha = KEY_DIR_13;
					app.joy_wait = 3;			//	joyTrgの持ち越し対策

					if (app.kakin_jump_flg != 0 || app.review_flg != 0)
					{
						// sys_menu_pha was set to KEY_DIR_13 just above, so menu_save_ret takes
						// its restore-and-close branch; calling it before that assignment would
						// only step back one phase.
						menu_save_ret(app);
						//図書系関連はレビュー後にした
						if (app.review_flg == 0 && app.kakin_jump_flg != 3)
						{
							// A purchase request is raised as kakin_jump_flg + 5 (for example 1
							// gives 6), except after a review prompt or when the flag is 3.
							this.kakin_req_flg = app.kakin_jump_flg + 5;
							this.back_draw_cnt = 3;
						}
						app.selSys = 0;
						app.selGrp = 0;
						app.kakin_jump_flg = 0;
						if (app.kakin_shop_flg == 0)
						{
							app.mnuFlg = 0;
							app.cptDrw &= ~0x00000020;
							app.scr_hensu[7] = 0;
						}
						else
						{
							app.kakin_shop_flg = 1;
						}
						app.sftKeyChg = 3;
						app.sftKeyChg2 = 0;

						// The review path opens the store page and records the completed review
						// prompt in kakin_hensu with data_idx_save_short.
						if (app.review_flg != 0)
						{
							///レビュー投稿誘導
							Application.OpenURL("market://details?id=priritec.bradezo.lphalcia");
							app.review_flg = 0;

							//レビュー誘導後に戻ってきちゃったら以降は設定しない
							back_draw_cnt = 3;
							//D73 レビュー投稿誘導完了を記録
							data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
							//レビュー広告表示フラグを解除
							if (app.scr_hensu[277] == 9)
							{
								// If message field 277 holds 9, the pair is changed to 276 = 1 and
								// 277 = 0, and the cptDrw bit set for the shop is cleared.
								app.scr_hensu[276] = 1;
								app.scr_hensu[277] = 0;
							}

							app.cptDrw &= ~0x04000000;

							//レビュー完了アナリティクス送信
							analytics_send_idx(app, KEY_DIR_9, 1);									// 「CONVERT-REVIEW」
						}

						// crack_flg chooses the last argument given to sel_ctrl_init: 4 when it is
						// zero, 3 otherwise.
						if (shared_data.crack_flg == 0)
						{
							sel_ctrl_init(app, 0, app.selGrp, 4);
						}
						else
						{
							sel_ctrl_init(app, 0, app.selGrp, 3);
						}
					}
				}
			}
		}

		// When opened from the title, a soft-key press on slot choice leaves the menu, but only if
		// the confirmation did not close this frame and no dialog is open.
		if (app.title_jump != 0 && app.menu_act_time == 0 && fin_chk == 0 && app.sys_menu_pha == KEY_DIR_13 && app.genCnt == 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0)
		{
			snd_req_sub(app, KEY_DIR_3, 1);
			if (app.clr_save_flg == 0 && app.taiken_save_flg == 0)
			{
				// A normal save restores the backed-up selection, game phase and BGM and returns
				// to the title.
				app.selNum = app.bk_selNum;
				app.selVec = app.bk_selVec;
				app.selMax = app.bk_selMax;
				app.selXlen = app.bk_selXlen;
				app.selLoopMode = app.bk_selLoopMode;
				app.gamPha = app.bk_gamPha;
				bgm_req(app, app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if (app.title_jump != 0)
				{
					app.sftKeyChg2 = KEY_DIR_7 + 1;
					// sync_time is 18 + 10 + 10 + 10 + 5 + 2 = 55; the menu load path uses the
					// same value.
					app.sync_time = 18 + 10 + 10 + 10 + 5 + 2;

					// Clears bits 0x30 of mnuFlg and asks for a map redraw before title_jump is
					// cleared.
					app.mnuFlg &= ~0x30;
					app.map_rewrite_flg = 1;
					app.scr_hensu[7] = 0;
				}
				sel_ctrl_sub_init(app, 1, app.selSys, 3 + 2, 1, 1);
				app.title_jump = 0;
			}
			else
			{
				// For clear or trial saves the soft key opens the return-to-title dialog instead,
				// with focus on button 1.
				app.genCnt = 1;
				app.genFlg = 1;
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
			}
		}
	}

	// ****************************************************
	// routine cut
	// ****************************************************
	private void menu_save_draw(gameSystem.GameLib app)
	{

		int i, bgcol, x, y;
		int chrY = 0;
		string str;

		// Draws the data of the slot under the cursor (menu_csr), the three save-item rows, and
		// then the window for the current phase.
		snd_on_off_chk(app);

		x = 877;
		y = 8;

		//現在のゴールド･プレイ時間
		if (app.sav_tmp_dat[app.menu_csr][0] != 0)
		{				// データ有り
			// Gold and play time are drawn only when element 0 of the cursor slot's record is
			// nonzero, which the code treats as "slot has data".
			setFont(0, KEY_DIR_7 + 3);
			__setColor(app, 0xffffff);
			// While a purchase or review jump is active, chrY = screen_ofy moves the gold line up
			// and the time line down by the same amount.
			if (app.kakin_jump_flg != 0 || app.review_flg != 0)
			{
				chrY = screen_ofy;
			}
			// Gold is rebuilt from two 16-bit halves, element 7 high and element 6 low: 7 = 1 and
			// 6 = 0x86A0 give 0x186A0 = 100000.
			_drawString("GOLD", x + KEY_DIR_7 + 1, y - chrY);
			//Android_ruby_修正 LONG型表示処理に変更
			draw_kazu_str(app, (app.sav_tmp_dat[app.menu_csr][7] & 0xffff) << 16 | (app.sav_tmp_dat[app.menu_csr][6] & 0xffff), 1, x, y - chrY);
			// Elements 2, 3 and 4 are formatted as hours:minutes:seconds with hours padded to
			// width 3, so 12, 5 and 9 give " 12:05:09".
			str = string.Format("{0,3:d}:{1,2:d2}:{2,2:d2}", app.sav_tmp_dat[app.menu_csr][2], app.sav_tmp_dat[app.menu_csr][3], app.sav_tmp_dat[app.menu_csr][4]);
			_drawString(str, x + KEY_DIR_MENU - 72, y + 390 + 14 * 4 + 32 + chrY);

			setFont(0, KEY_DIR_7 + 3);
		}

		// NO.menのパーティー情報表示
		for (i = 0; i < 3; i++)
		{
			// Draws three item rows, each KEY_ALL_WORK_IDX pixels below the previous one.
			save_item_draw(app, i, 28 + 12, 110 + KEY_ALL_WORK_IDX * i, app.menu_csr);
		}

		if (app.sys_menu_pha == KEY_DIR_13)
		{
			if (app.genCnt != 0)
			{
				// Only dialog level 1 draws the return-to-title window; other nonzero levels draw
				// nothing here.
				if (app.genCnt == 1)
				{

					window_draw3(app, 80, 160, 800, 240, 8);
					__setColor(app, 0xffffff);
					if (japan)
					{
						_drawStringWidthCenter("タイトルに戻りますか？", 480, 188 + app.fonty);
					}
					else
					{
						_drawStringWidthCenter("Return to Title Screen?", 480, 188 + app.fonty);
					}

					for (i = 0; i < 2; i++)
					{
						// Buttons use background 100, and the focused one uses icade_col_par_get()
						// when sys_save[31] is nonzero.
						bgcol = 100;
						if (i == app.genFlg)
						{
							if (app.sys_save[31] != 0)
							{
								bgcol = icade_col_par_get();
							}
						}
						// Two buttons using patterns 198 and 199 are placed at x 280 and x 580.
						draw_menu_icon_button(app, 198 + i, 280 + 300 * i, 260, 100, 16 + i, 100, bgcol, 0, 0, 0, 0);
					}
				}
			}
		}
		else if (app.sys_menu_pha == KEY_DIR_14)
		{
			window_draw3(app, 80, 160, 800, 240, 8);
			__setColor(app, 0xffffff);
			if (japan)
			{
				// The text depends on whether the slot under the cursor holds data; the overwrite
				// case adds a second line at y 218, and the slot number shown is menu_sel + 1.
				if (app.sav_tmp_dat[app.menu_csr][0] == 0)
				{
					str = string.Format("DATA.{0}へSAVEしますか？", app.menu_sel + 1);
				}
				else
				{
					str = string.Format("DATA.{0}にはデータがあります。", app.menu_sel + 1);
					_drawStringWidthCenter("上書きSAVEしますか？", 480, 218 + app.fonty);
				}

			}
			else
			{
				if (app.sav_tmp_dat[app.menu_csr][0] == 0)
				{
					str = string.Format("Save to DATA.{0}?", app.menu_sel + 1);
				}
				else
				{
					str = string.Format("Data in DATA.{0}.", app.menu_sel + 1);
					_drawStringWidthCenter("Overwrite?", 480, 218 + app.fonty);
				}

			}
			_drawStringWidthCenter(str, 480, 188 + app.fonty);

			for (i = 0; i < 2; i++)
			{
				bgcol = 100;
				if (i == app.selAsk)
				{
					if (app.sys_save[31] != 0)
					{
						bgcol = icade_col_par_get();
					}
				}
				draw_menu_icon_button(app, 198 + i, 280 + 300 * i, 260, 100, 16 + i, 100, bgcol, 0, 0, 0, 0);
			}

		}
		else if (app.sys_menu_pha == KEY_DIR_16)
		{
			window_draw3(app, 80, 160, 800, 240, 8);
			__setColor(app, 0xffffff);
			if (japan)
			{
				str = string.Format("Data.{0}にSAVEできませんでした｡", app.menu_sel + 1);
				_drawStringWidthCenter(str, 480, 253 + app.fonty);
				_drawStringWidthCenter("空き容量や設定等をご確認ください。", 480, 283 + app.fonty);
			}
			else
			{
				str = string.Format("Could not save to Data.{0}.", app.menu_sel + 1);
				_drawStringWidthCenter(str, 480, 253 + app.fonty);
				_drawStringWidthCenter("Check available space and settings.", 480, 283 + app.fonty);
			}
			// Animation frame is 328 + sysTim / 4 % 5: each of five frames shows for four ticks,
			// so sysTim 0–3 gives 328, 4–7 gives 329 and 20 gives 328 again.
			draw_ptn(app, 196, 395 * 2, 328 + app.sysTim / 4 % 5);

			//安心メッセージ「タッチして戻ってください」
			sys_key_req(KEY_DIR_0, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
		}
		else
		{
			window_draw3(app, 80, 160, 800, 240, 8);
			__setColor(app, 0xffffff);
			if (japan)
			{
				str = string.Format("Data.{0}にSAVEしました｡", app.menu_sel + 1);
			}
			else
			{
				str = string.Format("Saved to Data.{0}.", app.menu_sel + 1);
			}
			// The success message draws the same animation and key request as the failure message.
			_drawStringWidthCenter(str, 480, 268 + app.fonty);
			draw_ptn(app, 196, 395 * 2, 328 + app.sysTim / 4 % 5);

			//安心メッセージ「タッチして戻ってください」
			sys_key_req(KEY_DIR_0, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
		}

	}

	// ****************************************************
	// routine cut
	// ****************************************************
	private void menu_save_ret(gameSystem.GameLib app)
	{

		// Back handler: in slot choice it restores the selection and closes the menu; in
		// confirmation it only returns to slot choice; in other phases it does nothing.
		if (app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3)
		{
			app.cptDrw |= 0x04000000;
		}

		if (app.sys_menu_pha == KEY_DIR_13)
		{
			// Copies back the selection state from the bk_ fields so the system menu cursor is
			// where it was before the menu opened.
			app.selNum = app.bk_selNum;
			app.selVec = app.bk_selVec;
			app.selMax = app.bk_selMax;
			app.selXlen = app.bk_selXlen;
			app.selLoopMode = app.bk_selLoopMode;

			sel_ctrl_sub_init(app, 1, app.selSys, 3 + 2, 1, 1);

			app.sub_cock_draw_cancel_flg = 0;
			// The menu title goes back to SYSTEM unless scut_save_flg is set.
			if (app.scut_save_flg == 0)
			{
				app.menu_title = "SYSTEM";
			}

			// Leaving from shop state 2 returns the shop to state 1, clears the jump and review
			// flags, and restores selSys, selGrp and selAsk from selEqu, selUse and selSubMnu.
			if (app.kakin_shop_flg == 2)
			{
				app.kakin_shop_flg = 1;
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if (app.kakin_jump_flg == 3)
				{
					// A jump flag of 3 leaves sftKeyChg at 0 instead of 3.
					app.sftKeyChg = 0;
				}
				app.review_flg = 0;
				app.kakin_jump_flg = 0;
				app.map_rewrite_flg = 1;
				app.selSys = app.selEqu;
				app.selGrp = app.selUse;
				app.selAsk = app.selSubMnu;
				if (shared_data.crack_flg == 0)
				{
					sel_ctrl_init(app, 0, app.selGrp, 4);
				}
				else
				{
					sel_ctrl_init(app, 0, app.selGrp, 3);
				}

			}

			kill_menu();
		}
		else if (app.sys_menu_pha == KEY_DIR_14)
		{
			app.sys_menu_pha = KEY_DIR_13;
			if (app.clr_save_flg != 0)
			{
				app.sftKeyChg = 9;
			}
			app.sftKeyChg2 = 0;
		}
	}

	// ****************************************************
	// routine cut
	// ****************************************************
	private void menu_load_init(gameSystem.GameLib app)
	{

		// Backs up the current selection so that menu_load_ret and the title-exit path can restore
		// it.
		app.bk_selNum = app.selNum;
		app.bk_selVec = app.selVec;
		app.bk_selMax = app.selMax;
		app.bk_selXlen = app.selXlen;
		app.bk_selLoopMode = app.selLoopMode;

		// The cursor starts on the slot index stored in sys_save[4].
		app.menu_csr = app.sys_save[4];

		app.menu_idx_start = 0;

		//タイトル画面用にセーブ情報を作成する
		save_item_make(app);

		// Builds the save-item data (save_item_make) before the first draw, since the draw code
		// reads it.
		app.sftKeyChg = 3;
		app.genFlg = 0;
		app.selGrp = 1;
		// From the game the handlers are pushed with add_menu; from the title the game phase is
		// switched to KEY_DIR_8 + 1 instead.
		if (app.title_jump == 0)
		{
			add_menu(new gameSystem.Delegate(this.menu_load_ctrl), new gameSystem.Delegate(this.menu_load_draw), new gameSystem.Delegate(this.menu_load_ret));
			app.sub_cock_draw_cancel_flg = 1;
		}
		else
		{
			app.sftKeyChg2 = 0;
			app.gamPha = KEY_DIR_8 + 1;
			menu_bup_img_set(app);
		}
		app.menu_title = "LOAD";
		// The load menu starts on slot choice.
		app.sys_menu_pha = KEY_DIR_9;
	}

	// ****************************************************
	// routine cut
	// ****************************************************
	private void menu_load_ctrl(gameSystem.GameLib app)
	{

		int tmp_idx, fin_chk, idx_chg;

		// idx_chg works like i in menu_save_ctrl: a touch on the focused button, or any touch in
		// touch mode, confirms.
		tmp_idx = fin_chk = idx_chg = 0;

		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0)
		{
			//LOAD処理
			if (app.sys_menu_pha == KEY_DIR_9)
			{
				//入力チェック
				//入力可能状態なら
				if (app.genCnt == 0)
				{
					//ゲームパート選択中か、タイトル画面からだったら
					if (app.selGrp != 0 || app.title_jump != 0)
					{
						app.menu_sel = menu_proc(app, app.menu_one_page_data, 3, 3, -1, -1, 95, 0, -1, app.cur_col, -1, 64, 3);
					}
					else
					{
						app.menu_sel = -1;
					}
				}
				else
				{
					app.menu_sel = -1;
				}

				//どっかの枠内をタッチしたら
				if (app.selGrp != 0 || app.title_jump != 0)
				{
					// Only a slot whose record element 0 is nonzero opens the load confirmation;
					// empty slots ignore the touch.
					if ((app.menu_sel != -1) && ((app.joyTrg & 768L) == 0) && (app.sav_tmp_dat[app.menu_sel][0] != 0))
					{
						app.selAsk = 0;
						sel_ctrl_init(app, 1, app.selAsk, 2);
						app.sys_menu_pha = KEY_DIR_10;
						app.sftKeyChg2 = 0;
					}
				}

			}
			else if (app.sys_menu_pha == KEY_DIR_10)
			{
				//Yes,No
				if ((app.joyTrg & 196608L) != 0)
				{
					tmp_idx = get_sc_key_idx(app.joyTrg & 196608L) - 4;
					if (app.selAsk != tmp_idx)
					{
						app.selAsk = tmp_idx;
						sel_ctrl_init(app, 1, app.selAsk, 2);

						if (this.touch_mode == 0)
						{
							snd_req_sub(app, KEY_DIR_1, 1);
						}
						else
						{
							idx_chg = 1;
						}
					}
					else
					{
						idx_chg = 1;
					}
				}
				else
				{
					app.selAsk = sel_ctrl(app);
				}

				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
				{
					snd_req_sub(app, KEY_DIR_3, 1);
					app.sys_menu_pha = KEY_DIR_9;
					fin_chk = 1;
					app.sftKeyChg2 = 0;
				}
				else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || idx_chg != 0)
				{
					snd_req_sub(app, KEY_DIR_0 + 2, 1);
					fin_chk = 1;
					// selAsk 1 is "no" and returns to slot choice.
					if (app.selAsk == 1)
					{
						app.sys_menu_pha = KEY_DIR_9;
						app.sftKeyChg2 = 0;
					}
					else
					{
						app.sync_time = 18 + 10 + 10 + 10 + 5 + 2;		//必要になったら
						//ゲーム再開前にBGM、SE停止
						snd_stop(app, 0);

						// BGM and sound effects are stopped and image slots 1–3 are deleted before
						// the saved game replaces the current state.
						image_delete(app, 1);
						image_delete(app, 2);
						image_delete(app, 3);

						//BTL中に課金すると、すぐにスキル発動してしまう対策
						//メモリ収集前に前回のBTL中止でのスキル発動を処理して課金保留するのを防ぐ
						if (app.btl_jump != 0)
						{
							// If a battle was left with a pending btl_shouhi_agp_num, it is added
							// to kakin_hensu[0], written out and zeroed before loading, so the
							// load cannot drop it.
							if (app.btl_shouhi_agp_num != 0)
							{
								sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
								data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
								app.btl_shouhi_agp_num = 0;
							}
						}
						game_load(app, app.menu_sel);
						// After loading, all menus are closed unless the load was started from the
						// title.
						app.not_flip_cnt = 1;
						if (app.title_jump == 0)
						{
							kill_menu_all();
						}
					}
				}
			}

		}

		//title_jumpでのみ 戻るの判定をする
		if ((app.title_jump != 0) && (app.menu_act_time == 0))
		{
			//前に戻る
			if (app.title_menu_end_flg != 0)
			{
				// Title exit takes two frames: the soft key sets title_menu_end_flg, which also
				// blocks the phase handling above, and the next frame restores the backed-up state
				// here.
				app.selNum = app.bk_selNum;
				app.selVec = app.bk_selVec;
				app.selMax = app.bk_selMax;
				app.selXlen = app.bk_selXlen;
				app.selLoopMode = app.bk_selLoopMode;
				app.gamPha = app.bk_gamPha;
				bgm_req(app, app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if (app.title_jump != 0)
				{
					app.sftKeyChg2 = 0;
					// From the title, sftKeyChg2 ends as 7.
					app.sftKeyChg2 = 7 + 0;
				}
				sel_ctrl_sub_init(app, 1, app.selSys, 3 + 2, 1, 1);

				app.map_rewrite_flg = 1;
				app.title_jump = 0;
				app.title_menu_end_flg = 0;
			}
			else if (fin_chk == 0 && app.sys_menu_pha == KEY_DIR_9 && app.genCnt == 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0)
			{
				snd_req_sub(app, KEY_DIR_3, 1);
				app.title_menu_end_flg = 1;
				app.sftKeyChg = 0;
			}
		}
	}

	// ****************************************************
	// routine cut
	// ****************************************************
	private void menu_load_draw(gameSystem.GameLib app)
	{

		int i, bgcol, x, y;

		// Draws the same slot data as menu_save_draw, without the chrY offset, and adds the load
		// confirmation window.
		snd_on_off_chk(app);

		//ゲーム中の情報
		string str;

		//現在のゴールド･プレイ時間
		x = 877;
		y = 8;
		if (app.sav_tmp_dat[app.menu_csr][0] != 0)
		{				// データ有り
			setFont(0, KEY_DIR_7 + 3);
			__setColor(app, 0xffffff);
			_drawString("GOLD", x + KEY_DIR_7 + 1, y);
			//Android_ruby_修正 LONG型表示処理に変更
			draw_kazu_str(app, (app.sav_tmp_dat[app.menu_csr][7] & 0xffff) << 16 | (app.sav_tmp_dat[app.menu_csr][6] & 0xffff), 1, x, y);
			str = string.Format("{0,3:d}:{1,2:d2}:{2,2:d2}", app.sav_tmp_dat[app.menu_csr][2], app.sav_tmp_dat[app.menu_csr][3], app.sav_tmp_dat[app.menu_csr][4]);
			_drawString(str, x + KEY_DIR_MENU - 72, y + 390 + 14 * 4 + 32);

			setFont(0, KEY_DIR_7 + 3);
		}

		//item
		for (i = 0; i < 3; i++)
		{
			save_item_draw(app, i, 28 + 12, 110 + KEY_ALL_WORK_IDX * i, app.menu_csr);
		}

		//確認ウィンドウ
		if (app.sys_menu_pha == KEY_DIR_10)
		{
			window_draw3(app, 80, 160, 800, 240, 8);
			__setColor(app, 0xffffff);
			if (japan)
			{
				// The confirmation names slot menu_sel + 1; focus coloring follows the same rule
				// as in the save draw.
				str = string.Format("DATA.{0}をLOADしますか？", app.menu_sel + 1);
			}
			else
			{
				str = string.Format("Load DATA.{0}?", app.menu_sel + 1);
			}
			_drawStringWidthCenter(str, 480, 188 + app.fonty);

			for (i = 0; i < 2; i++)
			{
				bgcol = 100;
				if (i == app.selAsk)
				{
					if (app.sys_save[31] != 0)
					{
						bgcol = icade_col_par_get();
					}
				}
				draw_menu_icon_button(app, 198 + i, 280 + 300 * i, 260, 100, 16 + i, 100, bgcol, 0, 0, 0, 0);
			}

		}
	}

	// ****************************************************
	// routine cut
	// ****************************************************
	private void menu_load_ret(gameSystem.GameLib app)
	{

		// Back from slot choice restores the selection, clears title_jump and closes the menu;
		// back from confirmation only returns to slot choice.
		if (app.sys_menu_pha == KEY_DIR_9)
		{
			app.selNum = app.bk_selNum;
			app.selVec = app.bk_selVec;
			app.selMax = app.bk_selMax;
			app.selXlen = app.bk_selXlen;
			app.selLoopMode = app.bk_selLoopMode;

			sel_ctrl_sub_init(app, 1, app.selSys, 3 + 2, 1, 1);
			app.title_jump = 0;
			app.sub_cock_draw_cancel_flg = 0;
			app.menu_title = "SYSTEM";

			kill_menu();
		}
		else if (app.sys_menu_pha == KEY_DIR_10)
		{
			app.sys_menu_pha = KEY_DIR_9;
		}
	}

	// ****************************************************
	// OPTION画面初期化
	// ****************************************************
	private void menu_option_init(gameSystem.GameLib app)
	{
		int i;

		// Resets the option cursor and scroll, selGrp becomes 4, and the three sound-change flags
		// are cleared so the option menu starts with no pending changes.
		sel_ctrl_init(app, 0, 0, KEY_DIR_1);
		app.selOptSta = 0;
		app.selOpt = 0;

		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selGrp = 3 + 1;
		app.selSubMnu = 0;

		app.genCnt = 0;

		app.selEqu = 0;

		for (i = 0; i < 3; i++)
		{
			app.opt_sound_chg_flg[i] = 0;
		}

		// From the game the option handlers are pushed with add_menu; from the title the game
		// phase is set to KEY_DIR_7.
		if (app.title_jump == 0)
		{

			add_menu(new gameSystem.Delegate(this.menu_option_ctrl), new gameSystem.Delegate(this.menu_option_draw), new gameSystem.Delegate(this.menu_option_ret));
			app.sub_cock_draw_cancel_flg = 1;
		}
		else
		{
			app.sftKeyChg2 = 0;
			app.gamPha = KEY_DIR_7;
		}
		app.menu_title = "OPTION";
	}
}
