/***
	gameSystem.cs

	ゲームのメインクラス

*/
using UnityEngine;

//ゲームシステム全体用クラス
public partial class gameSystem 
{//元Hejtro.java
	/// <summary>
	/// Turns a touch, or a tap stored while zoomed, into a target snapped to the 60-pixel grid. It
	/// asks GSYS for the next step toward that target and records it with ply_next_pos_set. It may
	/// then replace the caller's mjoy, which is passed by ref, with the key returned by
	/// ply_next_pos_key_get.
	/// </summary>
	void touch_pos_chg_key(GameLib app, ref int mjoy, int spd)
	{
		int idx=-1, tx=-1, ty=-1, myprm;
		Pnt.Point2D posi=new Pnt.Point2D(0,0);

		// Only when the player stands exactly on a KEY_DIR_18 grid cell are its cell coordinates
		// handed to GSYS, before any route work.
		if( app.gchr_x[app.plyIdx]%KEY_DIR_18 == 0 && app.gchr_y[app.plyIdx]%KEY_DIR_18 == 0 ) GSYS.next_map_posi_set_old( app.gchr_x[app.plyIdx]/KEY_DIR_18, app.gchr_y[app.plyIdx]/KEY_DIR_18 );

		// Cleared on every call and set again at the end only if a next position is still pending.
		app.ply_next_pos_key = 0;
		// After a flick has ended with no current touch, the last touch position is reused, so a
		// released finger still produces a target.
		if( flick_end_flg != 0 && touch_pos_x[0] == -1 && last_touch_pos_x[0] != -1 ){
			touch_pos_x[0] = last_touch_pos_x[0];
			touch_pos_y[0] = last_touch_pos_y[0];
		}
	
		// Entered either for a zoom target saved earlier or for a fresh touch that is not the
		// start of a flick.
		if( (layer_zoom[1] == 1 && zoom_tx != -1) || (touch_pos_x[0] != -1 && flick_start_x[0] == -1) ){
			// A new touch discards any zoom target saved earlier.
			if( touch_pos_x[0] != -1 && flick_start_x[0] == -1 ){
				zoom_tx = zoom_ty = -1;
			}
			// A saved zoom target is used once, only after the zoom is back to 1. Both waits are
			// reset so the target applies at once. While still zoomed, tx and ty stay -1.
			if( zoom_tx != -1 && zoom_tx != 0 ){
				if( layer_zoom[1] == 1 ){
					tx = zoom_tx;
					ty = zoom_ty;
					zoom_tx = -1;
					zoom_ty = -1;
					app.ply_next_pos_set_wait = 0;
					GSYS.route_key_wait = 0;
				}
			}else{
				// Maps the touch back out of the zoomed layer around the centre point (480,320).
				// Example: x 600 at zoom 2 gives 120/2+480 = 540. With scr_x 0 it is then floored
				// to a multiple of 60, which stays 540.
				float tmpx = (float)touch_pos_x[0] - 480.0f;
				float tmpy = (float)touch_pos_y[0] - 320.0f;

				tmpx = (tmpx / layer_zoom[1]) + 480.0f;
				tmpy = (tmpy / layer_zoom[1]) + 320.0f;

				tx=((int)tmpx + app.scr_x) / 60 * 60;
				ty=((int)tmpy + app.scr_y) / 60 * 60;

				// While zoomed, the snapped target is kept in zoom_tx and zoom_ty so the branch
				// above can replay it once the zoom returns to 1.
				if( layer_zoom[1] != 1 ){
					zoom_tx = tx;
					zoom_ty = ty;
				}
			}
			myprm = map_hit_get(app, app.plyIdx, tx/60, ty/60);
			// With scr_flg[KEY_DIR_25] clear, idx holds the chr_hit_chk result. If nothing was hit
			// and the cell value is below atrWlk[1], a warp index is searched and offset by 1000
			// so it cannot be mistaken for a character index. With the flag set, only cells at or
			// above that threshold get 9999.
			if( app.scr_flg[KEY_DIR_25] == 0 ){
				idx = chr_hit_chk(app, app.plyIdx, (short)(tx/60*60), (short)(ty/60*60), 0);
				if( idx < 0 ){
					if( myprm >= app.atrWlk[1] ){
						idx = -1;
					}else{
						int tmpidx = gctrl_worp_idx_search(app, app.plyIdx, (short)(tx/60*60), (short)(ty/60*60));
						if( tmpidx >= 0 ){
							idx = 1000+tmpidx;
						}
					}
				}else if( app.scr_hensu[299] == 0 && idx == 1 ){
					if( myprm >= app.atrWlk[1] ){
						idx = -1;
					}else{
						idx = -1;
					}
				}
			}else if( myprm >= app.atrWlk[1] ){
				idx = 9999;
			}
			GSYS.next_map_old_set( app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx] );
			// A route is requested only while ply_next_pos_set_wait is not above zero. It is set
			// to 8 below once a route has been accepted.
			if( app.ply_next_pos_set_wait <= 0 ){
				Pnt.Point2D nearxy=new Pnt.Point2D(0,0);
				nearxy = GSYS.next_map_posi_get( app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], tx, ty, idx );
				if( nearxy.x != -1 && nearxy.y != -1 && app.ply_next_pos_wait == 0 ){
					// A negative point from next_map_posi_get is flipped to positive, for example
					// (-120,-180) becomes (120,180). The target is then set with its on-screen
					// marker cleared.
					if( nearxy.x < 0 ){
						nearxy.x *= -1;
						nearxy.y *= -1;
						ply_next_pos_set(app,  nearxy.x, nearxy.y, idx );
						app.ply_next_pos_disp_x = -1;
						app.ply_next_pos_disp_y = -1;
					}else{
						ply_next_pos_set(app,  nearxy.x, nearxy.y, idx );
					}
					tx = nearxy.x;
					ty = nearxy.y;
					// After the target is set, the next waypoint from the player's position, if
					// there is one, is set with talk id -2.
					posi = GSYS.next_map_posi_ctrl( app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx] );
					
					if( posi.x != -1 ){
						ply_next_pos_set(app,  posi.x, posi.y, -2 );
					}
					app.ply_next_pos_wait = 0;
					app.ply_next_pos_set_wait = 8;
				}else{
					// When there is no usable point or a wait is pending, every touch position is
					// cleared so the same touch is not retried on the next call.
					touch_pos_x[0] = touch_pos_y[0] = last_touch_pos_x[0] = last_touch_pos_y[0] = -1;
				}
			}
			// A pending ply_next_pos_wait resets the route and drops the touch.
			if( app.ply_next_pos_wait != 0 ){
				GSYS.route_ctrl_init(0);
				touch_pos_x[0] = -1;
				touch_pos_y[0] = -1;
			}
		}
		
		// Because && binds tighter than ||, this reads as: no target while standing on the grid,
		// or the target has been reached.
		if( (app.ply_next_pos_x == -1 || app.ply_next_pos_y == -1) && (app.gchr_x[app.plyIdx]%KEY_DIR_18 == 0 && app.gchr_y[app.plyIdx]%KEY_DIR_18 == 0) ||
			 app.ply_next_pos_x == app.gchr_x[app.plyIdx] && app.ply_next_pos_y == app.gchr_y[app.plyIdx] ){
			posi = GSYS.next_map_posi_ctrl( app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx] );	//キーで動いて、ルートが残っている場合はそれを使う
			if( posi.x != -1 ){
				// A waypoint equal to the player's snapped cell is skipped. When there is no
				// waypoint, -1 coordinates are passed with -3.
				if( posi.x != app.gchr_x[app.plyIdx]/KEY_DIR_18*KEY_DIR_18 || posi.y != app.gchr_y[app.plyIdx]/KEY_DIR_18*KEY_DIR_18 ){
					ply_next_pos_set(app,  posi.x, posi.y, -2 );
				}
			}else{
				ply_next_pos_set(app,  posi.x, posi.y, -3 );
			}
		}
		// mjoy is replaced only when the caller gave no key and nothing is waiting. Otherwise a
		// key input drops any touch target through ply_next_pos_init.
		if( mjoy == 0 && app.ply_next_pos_wait == 0 ){
			mjoy = ply_next_pos_key_get(app);
		}else if( app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1 ){
			ply_next_pos_init(app);
		}
		// With no target left, the marker and talk id are cleared. Otherwise the key chosen for
		// this step is recorded.
		if( app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 ){
			app.ply_next_pos_disp_x = -1;
			app.ply_next_pos_disp_y = -1;
			app.ply_next_talk_id = -1;
		}else{
			app.ply_next_pos_key = mjoy;
		}
	}
	
	
	/// <summary>
	/// A per-frame state machine for a menu. selSys selects the group list (0) or the inside of a
	/// group (1). selGrp picks the group, selItm the step inside it, and selAsk the two-way answer.
	/// joyTrg holds newly pressed bits and joyCnt the held ones.
	/// </summary>
	void kakin_chk_ctrl(GameLib app)
	{
		int idx, next_flg = 0;
		
		app.cptDrw |= 67108864;
		// Under these conditions the frame is handed to menu_ctrl and nothing below runs.
		if( app.kakin_shop_flg == 0 && app.mnuFlg != 0 && app.title_jump == 0 ){	//タイトル設定
			menu_ctrl(app);
			return;
		}
		
		// While bit 128 of efe_draw_flg is clear, the effect keeps drawing. Once it is set, the
		// low 7 bits are checked and the flag is cleared. If selEqu is 1, effect 10 starts and
		// kakin_shop_flg becomes 99.
		if( app.efe_draw_flg != 0 ){
			if( (app.efe_draw_flg & 128) == 0 ){
				disp_efe_ctrl(app);
			}else{
				if( (app.efe_draw_flg & 127) == KEY_DIR_1 ){
					app.sftKeyChg = 4;
				}
				app.efe_draw_flg = 0;
				if( app.selEqu == 1 ){
					efe_set(app, KEY_DIR_1, 10, 0, 0, 0);
					app.kakin_shop_flg = 99;
				}
			}
		}else if( app.selSys == 0 ){
			if( (app.joyTrg&0x100) != 0 ){
				snd_req_sub( app, KEY_DIR_3, 1 );
				if( app.kakin_shop_flg == 0 ){
					app.scr_hensu[276] = 1;
					app.scr_hensu[277] = 0;
				}else{
					//書を捲る音・・・も出そうと思ったけど、書が出た瞬間に鳴らしているので、そのままにしておく。
					efe_set(app, 14, 10, 0, 0, 0);
					app.selEqu = 1;//強制終了しても書が残っているときに書の準備をよろしく
					app.sftKeyChg = 0;
				}
				app.not_flip_cnt = 1;
			}else if( app.sys_save[KEY_DIR_ASTER] == 0 ){
				//初期ダイアログ表示
				if( (app.joyTrg&5120) != 0 ){
					snd_req_sub( app, 14, 1 );
					app.sys_save[KEY_DIR_ASTER] = 1;
					data_idx_save( app, app.sys_save, 0, 0, 0x100 );
				}
			}else{
				// With none of the 1225 bits held, pressing the key of a different group moves the
				// cursor, and pressing the current group's key confirms it. The same pattern
				// repeats in each two-answer prompt below.
				if( (app.joyCnt&1225) == 0 && (app.joyTrg&0xF000) != 0 ){
					idx = get_sc_key_idx(app.joyTrg&0xF000);
					if( app.selGrp != idx ){
						app.selGrp = idx;
						sel_ctrl_init(app, 0, app.selGrp, 4);
						snd_req_sub(app, KEY_DIR_1, 1);
					}else{
						next_flg = 1;
					}
				}
				if( (app.joyTrg&0x400) != 0 || next_flg != 0 ){
					// Group 1 can be entered only while the value read from kakin_hensu is below
					// 11400.
					if( app.selGrp != 1 || sint_get(app, app.kakin_hensu, 0) < 11400 ){
						snd_req_sub( app, 14, 1 );
						app.selSys = 1;
						app.selItm = 0;
						app.selAsk = 1;
						if( app.selGrp == 0 ){
							shop_menu_make(app, 9, 0);
						}
						if( app.selGrp == 3 ){
							int tmpw, tmph, tmpx, tmpy;

							tmpw = 900;
							tmph = 500;
							// The web view is centred horizontally. Example: a screen_width of
							// 1136 gives (1136-900)/2 = 118.
							tmpx = (screen_width-tmpw)/2;			//元 this.controlView.window.frame.width
							tmpy = 100;

							web_view_req("http://www.game-publisher.example/asct/asct.html", tmpx, tmpy, tmpw, tmph );
						}
					}
				}else{
					// Without a confirm, sel_ctrl moves the cursor and returns the new group.
					app.selGrp = (sbyte)sel_ctrl(app);
				}
			}
		}else if( app.selSys == 1 ){
			if( app.selGrp == 0 ){
				if( app.selItm == 0 ){
					if( (app.joyTrg&0x100) != 0 ){
						snd_req_sub( app, KEY_DIR_3, 1 );
						app.selSys = 0;
					}else if( (app.joyTrg&5120) != 0 ){
						snd_req_sub( app, 14, 1 );
						app.selItm = 1;
						app.selAsk = 0;
						// Entering the confirmation takes a snapshot of the kakin value and the
						// first 2000 scr_flg entries, so selItm 5 can restore them.
						app.keep_kakin_point = sint_get(app, app.kakin_hensu, 0);
						for( idx = 0; idx < 2000; idx++ ){
							app.mem_flg_btl[idx] = app.scr_flg[idx];
						}
					}
				}else if( app.selItm == 1 ){
					if( (app.joyTrg&0x100) != 0 ){
						next_flg = 2;
					}
					if( (app.joyCnt&1225) == 0 && next_flg == 0 && (app.joyTrg&0x3000) != 0 ){
						idx = get_sc_key_idx(app.joyTrg&0x3000);
						if( app.selAsk != idx ){
							app.selAsk = idx;
							snd_req_sub(app, KEY_DIR_1, 1);
						}else{
							next_flg = 1;
						}
					}
					if( (app.joyTrg&0x400) != 0 || next_flg != 0 ){
						// next_flg 2 comes from the 0x100 bit and forces answer 1.
						if( next_flg == 2 ){
							app.selAsk = 1;
							snd_req_sub(app, KEY_DIR_3, 1);
						}else{
							snd_req_sub(app, 14, 1);
						}
						if( app.selAsk == 0 ){
							app.selItm = 2;
							app.sftKeyChg = 3;
						}else{
							// If the kakin value changed since the snapshot, the selItm 5 prompt
							// follows. Otherwise the menu returns to the group list, freeing
							// images KEY_DIR_22 and 8.
							if( app.keep_kakin_point != sint_get(app, app.kakin_hensu, 0) ){
								app.selItm = 5;
								app.selAsk = 1;
								app.sftKeyChg = 3;
							}else{
								app.sftKeyChg = 4;
								app.selSys = 0;
								if( shared_data.all_img[KEY_DIR_22] != -1 ) image_delete(app, KEY_DIR_22);
								if( shared_data.all_img[8] != -1 ) image_delete(app, 8);
								sel_ctrl_init(app, 0, app.selGrp, 4);
							}
						}
					}else if( (app.joyTrg&9) != 0 ){
						snd_req_sub(app, KEY_DIR_1, 1);
						// A joyTrg&9 press flips selAsk between 0 and 1 using (x+1)&1.
						app.selAsk = (app.selAsk+1)&1;
					}
				}else if( app.selItm >= 2 && app.selItm <= 4 ){
					select_shop_item(app, 9);
				}else if( app.selItm == 5 ){
					if( (app.joyTrg&0x100) != 0 ){
						next_flg = 2;
					}
					if( (app.joyCnt&1225) == 0 && next_flg == 0 && (app.joyTrg&0x3000) != 0 ){
						idx = get_sc_key_idx(app.joyTrg&0x3000);
						if( app.selAsk != idx ){
							app.selAsk = idx;
							snd_req_sub(app, KEY_DIR_1, 1);
						}else{
							next_flg = 1;
						}
					}
					if( (app.joyTrg&0x400) != 0 || next_flg != 0 ){
						if( shared_data.all_img[KEY_DIR_22] != -1 ) image_delete(app, KEY_DIR_22);
						if( shared_data.all_img[8] != -1 ) image_delete(app, 8);
						if( next_flg == 2 ){
							app.selAsk = 1;
							snd_req_sub(app, KEY_DIR_3, 1);
						}else{
							snd_req_sub(app, 14, 1);
						}
						// Answer 0 calls kakin_menu_save_init with 3. Any other answer restores
						// the snapshot and rebuilds the item list before moving to selItm 6.
						if( app.selAsk == 0 ){
							kakin_menu_save_init(app, 3);
						}else{
							app.selItm = 6;
							sint_set(app, app.kakin_hensu, 0, app.keep_kakin_point);
							for( idx = 0; idx < 2000; idx++ ){
								app.scr_flg[idx] = app.mem_flg_btl[idx];
							}
							have_item_list_reset( app );	//課金ボタン開けて戻さないと持ち物不整合
						}
					}else if( (app.joyTrg&9) != 0 ){
						snd_req_sub(app, KEY_DIR_1, 1);
						app.selAsk = (app.selAsk+1)&1;
					}
				}else if( app.selItm == 6 ){
					// selItm 6 waits for any of the 0x1500 bits and then returns to the group
					// list.
					if( (app.joyTrg&0x1500) != 0 ){
						if( (app.joyTrg&0x100) != 0 ){
							snd_req_sub( app, KEY_DIR_3, 1 );
						}else{
							snd_req_sub( app, 14, 1 );
						}
						app.sftKeyChg = 4;
						app.selSys = 0;
						sel_ctrl_init(app, 0, app.selGrp, 4);
					}
				}
			}else if( app.selGrp == 1 ){	//ヘルプ
				if( (app.joyCnt&1225) == 0 && (app.joyTrg&0x3000) != 0 ){
					idx = get_sc_key_idx(app.joyTrg&0x3000);
					if( app.selAsk != idx ){
						app.selAsk = idx;
						snd_req_sub(app, KEY_DIR_1, 1);
					}else{
						next_flg = 1;
					}
				}
				if( (app.joyTrg&0x100) != 0 ){
					snd_req_sub( app, KEY_DIR_3, 1 );
					app.selSys = 0;
					app.sftKeyChg = 4;
				}else if( (app.joyTrg&0x400) != 0 || next_flg != 0 ){
					snd_req_sub(app, 14, 1);
					if( app.selAsk == 0 ){
						kakin_menu_save_init(app, 1);
					}else{
						app.selSys = 0;
						app.sftKeyChg = 4;
					}
				}else if( (app.joyTrg&9) != 0 ){
					snd_req_sub(app, KEY_DIR_1, 1);
					app.selAsk = (app.selAsk+1)&1;
				}
			}else if( app.selGrp == 2 ){	//お問い合わせ
				if( (app.joyCnt&1225) == 0 && (app.joyTrg&0x3000) != 0 ){
					idx = get_sc_key_idx(app.joyTrg&0x3000);
					if( app.selAsk != idx ){
						app.selAsk = idx;
						snd_req_sub(app, KEY_DIR_1, 1);
					}else{
						next_flg = 1;
					}
				}
				if( (app.joyTrg&0x100) != 0 ){
					snd_req_sub( app, KEY_DIR_3, 1 );
					app.selSys = 0;
					app.sftKeyChg = 4;
				}else if( (app.joyTrg&0x400) != 0 || next_flg != 0 ){
					snd_req_sub(app, 14, 1);
					if( app.selAsk == 0 ){
						kakin_menu_save_init(app, 2);
					}else{
						app.selSys = 0;
						app.sftKeyChg = 4;
					}
				}else if( (app.joyTrg&9) != 0 ){
					snd_req_sub(app, KEY_DIR_1, 1);
					app.selAsk = (app.selAsk+1)&1;
				}
			}else if( app.selGrp == 3 ){	//レビュー書く
				//もし戻るキーが押されたらselSys=0;
				if( web_view_ctrl(app) != 0 ){
					//戻る
					snd_req_sub( app, KEY_DIR_3, 1 );
					app.selSys = 0;
					app.sftKeyChg = 4;
				}
			}else if( app.selGrp == 4 ){	//レビュー見る
				if( (app.joyCnt&1225) == 0 && (app.joyTrg&0x3000) != 0 ){
					idx = get_sc_key_idx(app.joyTrg&0x3000);
					if( app.selAsk != idx ){
						app.selAsk = idx;
						snd_req_sub(app, KEY_DIR_1, 1);
					}else{
						next_flg = 1;
					}
				}
				if( (app.joyTrg&0x100) != 0 ){
					snd_req_sub( app, KEY_DIR_3, 1 );
					// When title_jump is set, leaving restores gamPha and the bgm from their bk_
					// copies and clears both soft-key states. Otherwise, if scr_hensu[277] is 9,
					// the exit writes scr_hensu 276 and 277 instead of returning to the group
					// list.
					if( app.title_jump == 0 ){
						if( app.scr_hensu[277] == 9 ){
							app.scr_hensu[276] = 1;
							app.scr_hensu[277] = 0;
						}else{
							app.selSys = 0;
							app.sftKeyChg = 4;
						}
					}else{
						app.title_jump = 0;
						app.gamPha = app.bk_gamPha;
						bgm_req(app, app.bk_bgm);
						app.selSys = 0;
						app.sftKeyChg = 0;
						app.sftKeyChg2 = 0;
					}
				}else if( (app.joyTrg&0x400) != 0 || next_flg != 0 ){
					snd_req_sub(app, 14, 1);
					if( app.selAsk == 0 ){
						if( app.title_jump == 0 ){
							kakin_menu_save_init(app, 0);
						}else{
							// review_jump_set runs before the saved phase is restored.
							review_jump_set(app);
							app.title_jump = 0;
							app.gamPha = app.bk_gamPha;
							bgm_req(app, app.bk_bgm);
							app.selSys = 0;
							app.sftKeyChg = 0;
							app.sftKeyChg2 = 0;
						}
					}else{
						if( app.title_jump == 0 ){
							if( app.scr_hensu[277] == 9 ){
								app.scr_hensu[276] = 1;
								app.scr_hensu[277] = 0;
							}else{
								app.selSys = 0;
								app.sftKeyChg = 4;
							}
						}else{
							app.title_jump = 0;
							app.gamPha = app.bk_gamPha;
							bgm_req(app, app.bk_bgm);
							app.selSys = 0;
							app.sftKeyChg = 0;
							app.sftKeyChg2 = 0;
						}
					}
				}else if( (app.joyTrg&9) != 0 ){
					snd_req_sub(app, KEY_DIR_1, 1);
					app.selAsk = (app.selAsk+1)&1;
				}
			}
		}
	}//kakin_chk_ctrl
}
