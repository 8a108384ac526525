/*
 * Runs the loading, download and settings work around the map screen, all on state shared through
 * the partial gameSystem class and the GameLib argument. coroutine_map_res_read rebuilds the map
 * in frame-sized steps, first reloading map art and font when the cached field or palette no
 * longer matches scr_hensu[299] and scr_hensu[300], then reading scripts and setting up scrolling,
 * heights and warps. The download coroutines fetch a hash file, then the data body or one split
 * piece, and report the result through data_download_end_flg and data_download_progress_add.
 * Companion helpers merge pieces, compare hashes and count progress, while other methods load or
 * free map images, pack paid-event flags and drive the iCade options screen.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;
using System.Collections;

using System.IO;
using System.Security.Cryptography;
public partial class gameSystem {
	/// <summary>
	/// Appends one (mode, idx) pair at row eat_keep_max of eat_keep_data and advances the count;
	/// once every row is used, further pairs are dropped without any signal.
	/// </summary>
	void set_eat_data(gameSystem.GameLib app, int mode, int idx) {
	
		if(app.eat_keep_max < app.eat_keep_data.GetLength(0)) {
			app.eat_keep_data[app.eat_keep_max , 0] = mode;
			app.eat_keep_data[app.eat_keep_max , 1] = idx;
			app.eat_keep_max++;
		}
	}
	
	//--------------------------------------------------------------
	/**
	 *	マップ用リソース読み込みコルーチン
	 *	@brief	マップ用リソース読み込みコルーチン
	 */
	//--------------------------------------------------------------
	public IEnumerator coroutine_map_res_read(GameLib app) {
		/* マップロス対応 -ここから- */
		System.GC.Collect();
		// Collect, wait for finalizers, then collect again so objects released by finalizers are
		// reclaimed too, before Unity drops assets nothing references any more; the yield that
		// follows each such block hands one frame back to the engine. The same block recurs
		// between the heavy steps below.
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		
		/* マップロス対応 -ここまで- */
		// マップ番号が違うかパレットが違うならMapとPngファイルの読み込みをしなおす。
		if(coroutine_pha == 1) {
			// fldNum and plaNum cache the field and palette last loaded; a mismatch with
			// scr_hensu[299] or [300] forces the map art, enemy table and font to be rebuilt.
			if(app.fldNum != app.scr_hensu[299] || app.plaNum != app.scr_hensu[300]) {
				if(app.scr_hensu[299] == 0) {
					// Rounds up to whole 60-pixel cells: a 960-pixel width gives (960 + 59) / 60 =
					// 16 columns, and 1000 gives 17, so a partly visible cell is still drawn.
					app.map_put_size_x     = (short)((screen_width + 59) / 60);
					app.map_put_size_y     = (short)((screen_height + 59) / 60);
					app.map_cel_size       = 60;
					app.map_cel_line_x     = (short)((screen_width + 59) / 60);
					// Both branches set the same cell sizes; they differ only in the mini map size
					// chosen for field 0 versus any other field.
					app.mini_map_put_size_x = KEY_DIR_12;
					app.mini_map_put_size_y = KEY_DIR_12;
				} else {
					app.map_put_size_x     = (short)((screen_width + 59) / 60);
					app.map_put_size_y     = (short)((screen_height + 59) / 60);
					app.map_cel_size       = 60;
					app.map_cel_line_x     = (short)((screen_width + 59) / 60);
					app.mini_map_put_size_x = KEY_DIR_SHARP;
					app.mini_map_put_size_y = KEY_DIR_SHARP;
				}
				mov_yuka_chk_init(app);
				app.enco_chk_flg     = 0;
				gctrl_map_png_set(app, app.scr_hensu[299], app.scr_hensu[300]);
				/* マップロス対応 -ここから- */
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				System.GC.Collect();
				Resources.UnloadUnusedAssets();
				yield return 0;
				/* マップロス対応 -ここまで- */
				map_emy_tbl_get(app, app.scr_hensu[299], app.scr_hensu[300]);
				
				// The cache is updated only after the new art and enemy table are loaded, so a
				// mismatch is detected again if the coroutine is restarted before this point.
				app.fldNum = (sbyte)app.scr_hensu[299];
				app.plaNum = (sbyte)app.scr_hensu[300];
				/* マップロス対応 -ここから- */
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				System.GC.Collect();
				Resources.UnloadUnusedAssets();
				yield return 0;
				/* マップロス対応 -ここまで- */
				if(app.scr_hensu[299] == 0) {
					// Field 0 gets one font set and every other field another; the same choice is
					// repeated in map_img_set.
					char_font_set(app, KEY_DIR_20);
				} else {
					char_font_set(app, USER_KEY_BUTTON_MAX);
				}
				
				app.map_op_del_flg = false;
				
			} else { 
				// OPメモリ開放を行った。
				if(app.map_op_del_flg) {
					// Even when the map itself is unchanged, the font must be set again if
					// map_op_del_flg says it was released, and the flag is cleared so this happens
					// once.
					if(app.scr_hensu[299] == 0) {
						char_font_set(app, KEY_DIR_20);
					} else {
						char_font_set(app, USER_KEY_BUTTON_MAX);
					}
					app.map_op_del_flg = false;
				}
			}
			/* マップロス対応 -ここから- */
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;
			/* マップロス対応 -ここまで- */
			// 画像の読み只
			image_ptn_set_name_png(app, "set",  0,  null, -1, 2, KEY_ALL_WORK_IDX);
			/* マップロス対応 -ここから-	*/
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;
			/* マップロス対応 -ここまで- */
			image_ptn_set_name_png(app, "set1", KEY_DIR_0, null, -1, KEY_DIR_8, KEY_ALL_WORK_IDX);
			/* マップロス対応 -ここから- */
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;
			/* マップロス対応 -ここまで- */
			map_chr_img_set2(app, app.scr_hensu[299]);
			/* マップロス対応 -ここから- */
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;
			/* マップロス対応 -ここまで- */
		}
		// Phase 1 does the resource reload above; phase 2 marks that the rest is running, and the
		// final step sets phase 0.
		coroutine_pha = 2;
		// Packs field and palette into one number, field shifted left by two: field 1 and palette
		// 2 give (1 << 2) + 2 = 6. OldmapNum later takes this value.
		app.mapNum = (app.scr_hensu[299] << 2) + app.scr_hensu[300];
		gctrl_gchr_init(app);
		gchr_init(app);
		/* マップロス対応 -ここから- */
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		/* マップロス対応 -ここまで- */
		string buff = string.Format("{0}_{1:D3}", japan ? "mstr" : "emstr", 0);
		// Reads the shared script file with suffix 000 into scr_data from offset 0; the "emstr"
		// prefix is used when japan is false.
		int scr_size = file_read(buff, app.scr_data, 0, app.scr_data.Length);
		/* マップロス対応 -ここから- */
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		/* マップロス対応 -ここまで- */
		buff = string.Format("{0}_{1:D3}", japan ? "mstr" : "emstr", app.scr_hensu[299] + 1);
		// Appends the field's own script directly after the shared one: for field 1 the name is
		// mstr_002 ({1:D3} pads to three digits), written from offset scr_size, and scr_init
		// receives the combined length.
		scr_size += file_read(buff, app.scr_data, scr_size, app.scr_data.Length);
		scr_init(app, 0, scr_size);
		app.scr_hensu[0] = 3;
		effect_work_init();
		
		// 飛空挺の差し替え
		app.air_ship_ofy = 0;
		app.air_ship_addy = 0;
		// Airship handling applies only on field 0 with scr_flg[62] set; it clears that flag and
		// scr_flg[58], and stores the value from airship_typ_get in scr_flg[KEY_DIR_25].
		if(app.scr_flg[62] != 0 && app.scr_hensu[299] == 0) {
			app.air_ship_ofy = 96;
			app.scr_flg[62] = 0;
			app.scr_flg[KEY_DIR_25] = (sbyte)airship_typ_get(app);
			app.scr_flg[58] = 0;
			if(app.scr_flg[KEY_DIR_ANA_ALL4] == 3) {
				efe_set(app, 11, 4, 480, 320, 0);
				app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
			}
 		}
		
		// On a continued game, a stored airship type of 2 restores the 96 offset and image pattern
		// 99, and a nonzero scr_flg[60] sets map_name_cancel.
		if(app.continue_flg != 0) {
			if(app.scr_flg[KEY_DIR_25] == 2) {
				app.air_ship_ofy = 96;
				app.image_ptn[99] = KEY_DIR_16;
			}
			
			if(app.scr_flg[60] != 0) {
				app.map_name_cancel = 1;
			}
		}
		/* マップロス対応 -ここから- */
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		/* マップロス対応 -ここまで- */
		map_bgm_req_set(app);
		if(app.continue_flg == 0) {
			// A fresh entry zeroes scr_hensu[100] onward for KEY_DIR_8 entries; with
			// niku_reset_cancel_flg set, the first two entries keep their values.
			for(int i = 0; i < KEY_DIR_8; i++) {
				if(app.niku_reset_cancel_flg != 0 && i < 2) {
					continue;	// 肉はリセットしない。
				}
				app.scr_hensu[100 + i] = 0;
			}
			app.encounter_init_flg = 1;
			app.scr_hensu[763] = 0;
			sp_chr_init(app);
		} else {
			// エンカウント距離 
			if(app.scr_hensu[310] == 0 && app.scr_hensu[1094] == 0 &&
				app.scr_hensu[1106] >= 0 && app.scr_hensu[1106] + 1 < 5) {
				// Runs only when scr_hensu[310] and [1094] are both zero and scr_hensu[1106] is 0
				// to 3 (1106 + 1 < 5); srnd % 4 + 1 then gives 1 to 4 when srnd returns a
				// non-negative value.
				app.scr_hensu[310] = (short)(srnd(app) % 4 + 1);
			}
		}
		/* マップロス対応 -ここから- */
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		/* マップロス対応 -ここまで- */
		app.scr_hensu[261] = 0;
		app.mnuFlg     = 0;
		app.selMnu     = 0;
		app.map_rewrite_flg = 1;
		app.joy_wait   = 8;
		app.map_effect_mode = 0;
		app.null_parts_map_num = app.scr_hensu[299];
		// Only the low bits selected by KEY_DIR_3 of the palette number index the pattern, height,
		// stop and warp tables below.
		int     idx     = app.scr_hensu[300];
		app.OldmapNum  = app.mapNum;
		idx &= KEY_DIR_3;
		gctrl_map_ptn_tbl_get(app, app.scr_hensu[299], idx);
		map_ex_ptn_tbl_get(app, app.scr_hensu[299], idx);
		// マップマージン
		app.scr_min_x = app.scr_min_y = 0;
		// The scroll limits are the map size in 60-pixel cells converted to pixels, for example 40
		// columns give 2400.
		app.scr_max_x = app.map_size_x * 60;
		app.scr_max_y = app.map_size_y * 60;
		/* マップロス対応 -ここから- */
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		/* マップロス対応 -ここまで- */
		// カメラ初期化
		// スクロール設定
		if(app.scr_hensu[290] == 0) {
			// With scr_hensu[290] zero, a single view covers the whole screen in cell columns and
			// rows, with its start taken from scr_hensu[1395].
			gctrl_v2_scr_data_set( app, 0,  app.scr_hensu[1395],  0, 0,	(short)((screen_width + 59) / 60), (short)((screen_height + 59) / 60), screen_width, screen_height);
			gctrl_v2_scr_stop_set( app,	0,	app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
		} else {
			v2_scr_cnt_set(app, 1);
			// Otherwise two views split the screen left and right, each half the width, with the
			// column count rounded up: 16 columns give (16 + 1) / 2 = 8 per view. The second view
			// starts at screen_width / 2.
			gctrl_v2_scr_data_set( app, 0,  0,  0, 0,   ((short)((screen_width + 59) / 60) + 1) / 2,   (short)((screen_height + 59) / 60),   screen_width / 2, screen_height);
			gctrl_v2_scr_stop_set( app,	0,	app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
			gctrl_v2_scr_data_set( app, 1,	1,  screen_width/2, 0, ((short)((screen_width + 59) / 60) + 1) / 2,   (short)((screen_height + 59) / 60), screen_width/2, screen_height);
			gctrl_v2_scr_stop_set( app,	1,	app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
		}
		// The views are pushed only after their data and stop limits are set, and before the map
		// heights are fetched.
		gctrl_v2_scr_push(app, 0);
		gctrl_map_height_get(app, app.scr_hensu[299], idx);
		/* マップロス対応 -ここから- */
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		/* マップロス対応 -ここまで- */
		gctrl_map_stop_get(app, app.scr_hensu[299], idx);
		gctrl_map_worp_get(app, app.scr_hensu[299], idx);

		app.map_scroll_hosei_flg = 1;
		
		// Moves scr_flg[60] into scr_flg[59]: 0 stays 0, 1 becomes 1, any other value becomes 3,
		// and scr_flg[60] is then cleared.
		if(app.scr_flg[60] == 0) {
			app.scr_flg[59] = 0;
		} else {
			if(app.scr_flg[60] == 1) {
				app.scr_flg[59] = 1;
			} else {
				app.scr_flg[59] = 3;
			}
			app.scr_flg[60] = 0;
		}
		/* マップロス対応 -ここから- */
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		/* マップロス対応 -ここまで- */
		app.scr_btl_field = -1;
		map_name_chk(app, app.scr_hensu[260]);
		
		if(app.scr_flg[KEY_DIR_ANA_ALL4] >= 2) {
			efe_set(app, 11, 4, 480, 320, 0);
			app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
		}
		
		// scr_hensu[268] is cleared only when the first entry of this map's row in map_escape_tbl
		// is not 9999.
		if(map_escape_tbl[app.scr_hensu[260]][0] != 9999) {
			app.scr_hensu[268] = 0;
		}
		app.niku_reset_cancel_flg = 0;
		
		btl_wait_jyoken_reset(app);
		btl_eve_work_init(app);
		cock_half_wait_init(app);
		
		// マップ個別オブジェクトセット
		map_top_obj_init(app);
		
		// The phase returns to 0 before the last cleanup, and no frame is yielded after it, so the
		// coroutine ends in the same frame as the cleanup.
		coroutine_pha = 0;
		/* マップロス対応 -ここから- */
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		/* マップロス対応 -ここまで- */
		if(app.scr_hensu[1094] < 0) {
			// A negative scr_hensu[1094] is clamped to zero as the final step.
			app.scr_hensu[1094] = 0;
		}
	}

	//--------------------------------------------------------------
	/**
	 *	データダウンロード用コルーチン
	 *	@brief	データダウンロード用コルーチン
	 */
	//--------------------------------------------------------------
	public IEnumerator coroutine_data_download(GameLib app) {
		// Every download uses this base address; the local copy goes to sdcard_path when
		// storage_mode is 1 and to mem_path otherwise.
		string url = data_url + "apk_files/AD00760000/";
		string path;
		if(storage_mode == 1) {
			path = sdcard_path;
		} else {
			path = mem_path;
		}
		string fname;
		string local_fname;
		WWW www;
		// Entries with more than one piece in sub_download_file_tbl are fetched piece by piece;
		// before piece 0, the whole entry's hash file is fetched first.
		if(sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1) {
			if(data_download_sub_idx[data_download_tbl[data_download_idx]] == 0) {
				// "{1, 2:d2}" pads the entry number to two digits, so entry 7 gives dl_fname +
				// "07_hs.bin" remotely and "data07_hs.bin" locally.
				fname       = string.Format("{0}{1, 2:d2}_hs.bin", dl_fname, data_download_tbl[data_download_idx]);
				local_fname = string.Format("{0}{1, 2:d2}_hs.bin", "data", data_download_tbl[data_download_idx]);
				www = new WWW( url + fname);
				yield return www;
				if(www.error == null) {
					down_file_write(path + local_fname, www.bytes);
				} else {
					data_download_end_flg = 2;
				}
				www.Dispose();
				www = null;
				// down_file_write sets the flag to 1 only when the file was written; a network
				// error (2) or write error (3) ends the coroutine here so the caller sees that
				// code.
				if(data_download_end_flg == 1) {
					data_download_end_flg = 0;	// 引き続きダウンロードすることを設定
				} else {
					yield break;
				}
			}
			// Piece hash names put "X" and the piece number from data_download_sub_tbl in front:
			// piece value 3 of entry 7 gives "X03" + dl_fname + "07_hs.bin" and local
			// "X03data07_hs.bin".
			fname       = string.Format("X{0, 2:d2}{1}{2, 2:d2}_hs.bin", data_download_sub_tbl[data_download_tbl[data_download_idx], data_download_sub_idx[data_download_tbl[data_download_idx]]], dl_fname, data_download_tbl[data_download_idx]);
			local_fname = string.Format("X{0, 2:d2}{1}{2, 2:d2}_hs.bin", data_download_sub_tbl[data_download_tbl[data_download_idx], data_download_sub_idx[data_download_tbl[data_download_idx]]], "data", data_download_tbl[data_download_idx]);
		} else {
			fname       = string.Format("{0}{1, 2:d2}_hs.bin", dl_fname, data_download_tbl[data_download_idx]);
			local_fname = string.Format("{0}{1, 2:d2}_hs.bin", "data",   data_download_tbl[data_download_idx]);
		}
		
		// This request fetches the hash file of the piece or of the unsplit entry; the body is
		// fetched only after that hash file is saved.
		www = new WWW( url + fname);
		yield return www;
		if(www.error == null) {
			// データのダウンロードに成功したので、保存
			down_file_write(path + local_fname, www.bytes);
			// ダウンロードが完了したので、ダウンロードの本体を行う
			if(data_download_end_flg == 1) {
				// Cleared before the body request so that the final value reflects only the body
				// download.
				data_download_end_flg = 0;	// もう一度ここまで来る可能性があるので、しっかり、クリアしておく
				// The body name mirrors the hash name without "_hs": a piece ends in ".bin", and
				// an unsplit entry uses its extension from download_file_ext_tbl.
				if(sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1) {
					fname       = string.Format("X{0, 2:d2}{1}{2, 2:d2}.bin", data_download_sub_tbl[data_download_tbl[data_download_idx], data_download_sub_idx[data_download_tbl[data_download_idx]]], dl_fname, data_download_tbl[data_download_idx]);
					local_fname = string.Format("X{0, 2:d2}{1}{2, 2:d2}.bin", data_download_sub_tbl[data_download_tbl[data_download_idx], data_download_sub_idx[data_download_tbl[data_download_idx]]], "data", data_download_tbl[data_download_idx]);
				} else {
					fname       = string.Format("{0}{1, 2:d2}.{2}", dl_fname, data_download_tbl[data_download_idx], download_file_ext_tbl[data_download_tbl[data_download_idx]]);
					local_fname = string.Format("{0}{1, 2:d2}.{2}", "data",   data_download_tbl[data_download_idx], download_file_ext_tbl[data_download_tbl[data_download_idx]]);
				}
				www = new WWW( url + fname);
				// Polls once per frame and publishes progress as a percentage, 0.5 becoming 50,
				// while the request has not failed.
				while(!www.isDone) {
					if(www.error == null) {
						data_download_progress_add = (short)(www.progress * 100);
					}
					yield return 0;
				}
				if(www.error == null) {
					data_download_progress_add = (short)(www.progress * 100);
				}
				// Once the body is written, down_file_write sets the flag to 1 or 3. This
				// coroutine never advances data_download_idx or data_download_sub_idx, so moving
				// to the next file happens elsewhere.
				yield return www;
				if(www.error == null) {
					data_download_progress_add = 100;
					yield return 0;
					// データのダウンロードに成功したので、保存
					down_file_write(path + local_fname, www.bytes);
				} else {
					data_download_end_flg = 2;	// ダウンロードに失敗したことを設定
					data_download_progress_add = 0;
				}
			} else {
 				// Code 3 marks that the hash file arrived but could not be saved, unlike 2 for a
 				// network error.
 				data_download_end_flg = 3;	// ダウンロードに失敗したことを設定
				data_download_progress_add = 0;
			}
		} else {
			data_download_end_flg = 2;	// ダウンロードに失敗したことを設定
			data_download_progress_add = 0;
		}
		// Only the most recent request is disposed here; the early-exit path above disposes its
		// own request.
		www.Dispose();
		www = null;
	}

	//--------------------------------------------------------------
	/**
	 *	データダウンロード結果チェック用コルーチン
	 *	@brief	データダウンロード結果チェック用コルーチン
	 */
	//--------------------------------------------------------------
	public IEnumerator coroutine_data_chk(GameLib app) {
		string url = data_url + "apk_files/AD00760000/";
		// Unlike the download coroutine, the name uses data_download_idx directly instead of
		// looking it up in data_download_tbl.
		string fname       = string.Format("{0}{1, 2:d2}_hs.bin", dl_fname, data_download_idx);
		string local_fname = string.Format("{0}{1, 2:d2}_hs.bin", "data",   data_download_idx);
		WWW www = new WWW( url + fname);
		// Progress is reported with the same per-frame polling as the body download.
		while(!www.isDone) {
			if(www.error == null) {
				data_download_progress_add = (short)(www.progress * 100);
			}
			yield return 0;
		}
		if(www.error == null) {
			data_download_progress_add = (short)(www.progress * 100);
		}
		yield return www;
		if(www.error == null) {
			data_download_progress_add = 100;
			yield return 0;
			string path;
			if(storage_mode == 1) {
				path = sdcard_path;
			} else {
				path = mem_path;
			}
			// Only a reply of exactly KEY_DIR_4 bytes is accepted; any other length counts as a
			// failed download.
			if(www.bytes.Length == KEY_DIR_4) {
				ver_file_write(path + local_fname, www.bytes);
			} else {
				data_download_end_flg = 2;	// ダウンロードに失敗したことを設定
				data_download_progress_add = 0;
			}
		} else {
			data_download_end_flg = 2;	// ダウンロードに失敗したことを設定
			data_download_progress_add = 0;
		}
		www.Dispose();
		www = null;
	}
	
	//--------------------------------------------------------------
	/**
	 *	ダウンロードファイル書き込み処理
	 *	@brief	ダウンロードファイル書き込み処理
	 *	@param	path	ファイルパス
	 *	@param	data	ダウンロードデータ
	 */
	//--------------------------------------------------------------
	void down_file_write(string path, byte[] data) {
		// Reports through data_download_end_flg instead of a return value: 1 when the whole array
		// was written, 3 on any exception.
		try {
			System.IO.File.WriteAllBytes(path, data);
			data_download_end_flg = 1;	// ダウンロードの成功を設定
		} catch (System.Exception) {
			data_download_end_flg = 3;	// ダウンロードに失敗したことを設定
		}
	}

	//--------------------------------------------------------------
	/**
	 *	バージョンファイル書き込み処理
	 *	@brief	バージョンファイル書き込み処理
	 *	@param	path	ファイルパス
	 *	@param	data	ダウンロードデータ
	 */
	//--------------------------------------------------------------
	void ver_file_write(string path, byte[] data) {
		// Keeps the local version file in step with the downloaded one and reports 1 on success or
		// 3 on failure.
		byte[]     read_data = null;
		try {
			// ファイルが読み込めたら、比較する
			read_data = System.IO.File.ReadAllBytes(path);

			// ファイルを読み込んで比較する。
			int cnt;
			for(cnt = 0; cnt < read_data.Length; cnt++) {
				// The stored file counts as changed when a byte differs or it holds more than
				// KEY_DIR_4 bytes; setting cnt to 9999 marks this. Because callers pass exactly
				// KEY_DIR_4 bytes, data[cnt] is read only within range.
				if(cnt >= KEY_DIR_4 || read_data[cnt] != data[cnt]) {
					cnt = 9999;
					break;
				}
			}
			data_download_end_flg = 1;	// ダウンロードの成功を設定
			// The file is rewritten only when it changed; a stored file that equals a prefix of
			// the new data is left as it is.
			if(cnt == 9999) {
				// 変わったので、書き換えしておく
				System.IO.File.WriteAllBytes(path, data);
			}
		} catch (System.Exception) {
			try {
				// read_data is null only when the read itself threw, usually because no file
				// exists yet, so the new data is written; a failure after a successful read gives
				// 3.
				if(read_data == null) {
					// 読み込めていない
					System.IO.File.WriteAllBytes(path, data);
					data_download_end_flg = 1;	// ダウンロードの成功を設定
				} else {
					data_download_end_flg = 3;	// ダウンロードに失敗したことを設定
				}
			} catch (System.Exception) {
				data_download_end_flg = 3;	// ダウンロードに失敗したことを設定
			}
		}
	}
	
	//--------------------------------------------------------------
	/**
	 *	ファイルのMD5チェック
	 *	@brief	ファイルのMD5チェック
	 *	@param	fname		ファイル名
	 *	@param	fname_hs	MD5地ファイル名
	 *	@return	trueで成功
	 */
	//--------------------------------------------------------------
	bool chk_md5(string fname, string fname_hs) {
		bool	ret = false;
		// Returns false unless both files exist and the first bytes of the hash file equal the MD5
		// of the data file.
		if(System.IO.File.Exists(fname) && System.IO.File.Exists(fname_hs)) {
			try {
				byte[] read_data    = System.IO.File.ReadAllBytes(fname);
				byte[] read_data_hs = System.IO.File.ReadAllBytes(fname_hs);
				// MD5 yields 16 bytes, so only the first 16 bytes of the hash file are compared;
				// extra bytes are ignored, and a shorter file throws inside the try and gives
				// false.
				MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
				byte[] hash_byte  = md5.ComputeHash(read_data);
				int cnt;
				ret = true;
				for(cnt = 0; cnt < hash_byte.Length; cnt++) {
					if(read_data_hs[cnt] != hash_byte[cnt]) {
						ret = false;
						break;
					}
				}
			} catch (System.Exception) {
				ret = false;
			}
		}
		return ret;
	}
	
	//--------------------------------------------------------------
	/**
	 *	使用するデータファイルサイズ取得
	 */
	//--------------------------------------------------------------
	int get_all_data_download_max() {
		int cnt;
		// Counts each split entry as its sub_download_max pieces instead of one: 5 entries with
		// one split into 3 give 5 + 3 - 1 = 7 files.
		int   ret = data_download_max;
		for(cnt = 0; cnt < data_download_max; cnt++) {
			if(sub_download_file_tbl[data_download_tbl[cnt]] > 1) {
				ret += data_download_sub_max[data_download_tbl[cnt]];
				ret--;
			}
		}
		return ret;
	}
	
	//--------------------------------------------------------------
	/**
	 *	ダウンロードしたデータのindex値取得
	 */
	//--------------------------------------------------------------
	int get_all_data_download_idx(int mode) {
		int cnt;
		// Adds the piece index of every split entry to the entry index: index 2 with one split
		// entry at piece 3 gives 5.
		int ret = data_download_idx;
		
		for(cnt = 0; cnt < data_download_max; cnt++) {
			if(sub_download_file_tbl[data_download_tbl[cnt]] > 1) {
				ret += data_download_sub_idx[data_download_tbl[cnt]];
			}
		}
		// With mode nonzero and the current entry split and its piece index at or past its piece
		// count, one is subtracted, so 5 becomes 4 in the example above.
		if(mode != 0) {
			if(sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1) {
				if(data_download_sub_idx[data_download_tbl[data_download_idx]] >= data_download_sub_max[data_download_tbl[data_download_idx]]) {
					ret--;
				}
			}
		}
		return ret;
	}
	
	//--------------------------------------------------------------
	/**
	 *	DB等の分割ファイルを合成する
	 *	@param	str	ダウンロードしたファイルのパス
	 *	@parmm	idx	data00.binの連番
	 * ※ダウンロード終了時のみ使用可能能
	 */
	//--------------------------------------------------------------
	int sub_download_file_make(string str, int idx) {
		int		ret = 0;
		int		cnt;
		int		read_size;
		int		max;
		string	fname;		// 分割ファイルのフルパス
		string	fname_file;	// データ保存用ファイル
		FileStream fp = null;
		FileStream bin_fp = null;
		byte[]		buff = new byte[1024 * 1024];

		max         = sub_download_file_tbl[idx];
		// The merged output is str + "data" + two-digit entry + "." + its extension, for example
		// "data07.bin" with extension "bin".
		fname_file  = string.Format("{0}{1}{2, 2:d2}.{3}", str, "data", idx, download_file_ext_tbl[idx]);

		try {
			// FileMode.Create truncates any earlier output, so a retry starts from an empty file.
			fp  = new FileStream( fname_file, FileMode.Create , System.IO.FileAccess.Write);	// ファイルをクリアして、作る。
			for(cnt = 0; cnt < sub_download_file_tbl[idx]; cnt++) {
				// Pieces are read in order X00, X01 and so on up to the piece count, by plain loop
				// number rather than through data_download_sub_tbl.
				fname = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", str, cnt, "data", idx);
				bin_fp = System.IO.File.OpenRead(fname);
				// Copies in chunks of up to 1 MiB until Read returns 0 at the end of each piece.
				while((read_size = bin_fp.Read(buff, 0, buff.Length)) != 0) {
					fp.Write(buff, 0, read_size);
				}
				bin_fp.Close();
				bin_fp.Dispose();
				bin_fp = null;
			}
		} catch (System.Exception) {
			ret = -1;
		} finally {
			if(fp != null) {
				fp.Close();
				fp.Dispose();
			}
			if(bin_fp != null) {
				bin_fp.Close();
				bin_fp.Dispose();
			}
			// On any failure, including a missing piece, the method returns -1 and deletes the
			// partial merged file; an error while deleting is ignored.
			if(ret != 0) {
				// エラーが発生したので、途中までしか無いファイルを削除しておく
				if(System.IO.File.Exists(fname_file)) {
					try {
						System.IO.File.Delete(fname_file);
					} catch (System.Exception) {}
				}
			}
		}
		return ret;
	}
	
	
	//--------------------------------------------------------------
	/**
	 *	前環境のイベントフラグを、課金イベントフラグにコピーする
 	 *	@param	app	共有アプリケーションへのポインタ
	 *	@return	なし
	 *	@retval	なし
	 */
	//--------------------------------------------------------------
	void get_kakin_event_flg(gameSystem.GameLib app) {
		// Splits each of the eight values kakin_hensu[2..9] into two flags, high byte first,
		// filling scr_flg[201..216]: 0x1234 gives 0x12 then 0x34.
		for(int cnt = 0; cnt < 8; cnt++) {
			// The sbyte cast keeps the bit pattern in the default unchecked context, so a byte of
			// 0xFF becomes the flag value -1.
			sbyte work_0 = (sbyte)(app.kakin_hensu[2 + cnt] >> 8 & 0xff);
			sbyte work_1 = (sbyte)(app.kakin_hensu[2 + cnt]   & 0xff);
			if(cnt < 8) {
				app.scr_flg[201 + cnt * 2    ] = work_0;
				app.scr_flg[201 + cnt * 2 + 1] = work_1;
			} else {
				app.scr_flg[201 + cnt * 2    ] = work_0;
			}
		}
	}

	
	//--------------------------------------------------------------
	/**
	 *	課金イベントフラグを、systemに保存する
 	 *	@param	app	共有アプリケーションへのポインタ
	 *	@return	なし
	 *	@retval	なし
	 */
	//--------------------------------------------------------------
	void set_kakin_event_flg(gameSystem.GameLib app) {
		// Reverses get_kakin_event_flg: each pair of flags is packed back into one value, and the
		// whole kakin_hensu array is then saved.
		for(int cnt = 0; cnt < 8; cnt++) {
			short work;
			if(cnt < 8) {
				// "& 0xff" removes the sign extension of negative flags: flags -1 and 5 pack to
				// 0xFF05.
				work = (short)(((app.scr_flg[201 + cnt * 2    ] & 0xff) << 8) | (app.scr_flg[201 + cnt * 2 + 1] & 0xff));
			} else {
				work = (short)((app.scr_flg[201 + cnt * 2    ] & 0xff) << 8);
			}
			app.kakin_hensu[2 + cnt] = work;
		}
		data_idx_save_short(app, app.kakin_hensu, 6, 0, (int)(app.kakin_hensu.Length));		// システムセーブ
	}
	
	//------------------------------------------------------
	/**	マップ画面で使用する画像を削除する。
	 *	@brief	システム初期化
	 *//*-------------------------------- -------------------*/
	public void map_img_free(gameSystem.GameLib app)
	{
		// Images loaded by map_img_set are released here; the extra ones, including those for
		// app_image_delate, are released only when gamPha is KEY_DIR_1.
		image_delete(app, KEY_DIR_27);
		image_delete(app, KEY_DIR_ANA_ALL4);		// アナウンス
		image_delete(app, KEY_DIR_ANA_ALL3);		// アナウンス
		image_delete(app, KEY_SENSOR_INIT);
		if(app.gamPha == KEY_DIR_1) {
			app_image_delate(app);
		}
		image_delete(app, KEY_DIR_23);
		image_delete(app, KEY_DIR_24);
		image_delete(app, KEY_DIR_MENU);
		image_delete(app, KEY_DIR_ASTER);		// 星
		image_delete(app, KEY_DIR_MAX);		// MAX
		image_delete(app, 57);
		image_delete(app, 58);
		if(app.gamPha == KEY_DIR_1) {
			image_delete(app, 0);
			image_delete(app, KEY_DIR_0);
			image_delete(app, 11);
			image_delete(app, KEY_DIR_MOVE);
			image_delete(app, KEY_DIR_ANA_ALL2);
			image_delete(app, KEY_DIR_ANA_ALL);
		}
		
		// Unloads the font that map_img_set loads and clears its texture slot 199, so the font
		// step must run again before text is drawn.
		Resources.UnloadAsset(tex_font_res);
		tex_font_res = null;
		tex_tbl[199] = null;
		/* マップロス対応 -ここから- */
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		return;
		/* マップロス対応 -ここまで- */
	}
	
	//------------------------------------------------------------------------
	/** 
	 *	マップ画面用の画像の読み込み処理を行う。
	 *	@brief	マップ画像の設定
	 *	@param	app		マップ
	 *	@return	0で処理中
	 *	@retval	なし
	 *//*----------------------------------------------------------------------*/
	public int map_img_set(gameSystem.GameLib app)
	{
		// Loads one group per call, chosen by map_img_set_cnt, which this method never changes,
		// and returns 1 once a known step has run.
		int ret = 0;
		// The font step stores the font's material texture in slot 199, which map_img_free clears.
		if(map_img_set_cnt == Glb.Def.IMG_MAP_SET_FONT) {
			tex_font_res = Resources.Load("font/ume-tgc5") as Font;
			tex_tbl[199] = (Texture2D)tex_font_res.material.mainTexture;
			ret = 1;
		} else if(map_img_set_cnt == Glb.Def.IMG_MAP_SET_JYOU) {
			image_ptn_set_name_png(app, "set",  KEY_SENSOR_INIT, new_sys01_ptn, 0, 5, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set",  KEY_DIR_ANA_ALL3, new_sys00_ptn, 134, 6, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set",  KEY_DIR_ANA_ALL4, new_sys02_ptn, 230, 7, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set1",  KEY_DIR_27, null, -1, KEY_DIR_13, KEY_ALL_WORK_IDX);
			if(app.gamPha == KEY_DIR_1) {
				app_image_load();
			}
			menu_bup_img_set(app);
			ret = 1;
		} else if(map_img_set_cnt == Glb.Def.IMG_MAP_SET_HIJYOU) {
			if(app.gamPha == KEY_DIR_1) {
				map_chr_img_set(app, app.scr_hensu[299]);
				if(app.scr_hensu[299] == 0) {	// ユーム編マップ文字フォント設定
					char_font_set(app, KEY_DIR_20);
				} else {						// ガレージカヤ編マップ文字フォント設定
					char_font_set(app, USER_KEY_BUTTON_MAX);
				}
				gctrl_map_png_set(app, app.scr_hensu[299], app.scr_hensu[300]);
			}
			ret = 1;
		}
		/* マップロス対応 -ここから- */
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		// めもりblock 画像読み込み終了後にリソースを解放する
		Resources.UnloadUnusedAssets();
		
		// An unknown step returns 0, but after 10 calls in a row reset_cnt forces 1, so the caller
		// cannot wait forever; any handled step resets the count.
		if(ret == 0) {
			app.reset_cnt++;
			if(app.reset_cnt >= 10) {
				app.reset_cnt = 0;
				ret = 1;
			}
		} else {
			app.reset_cnt = 0;
		}
		return ret;
		/* マップロス対応 -ここまで- */
	}
	
	//------------------------------------------------------------------------
	/** 
	 *	Appleのメモリ関連互換関数-Android用
	 *	@brief	Appleメモリ管理関連処理
	 *	@param[task_work]	size	残量チェック容量
	 *	@param[out]			TASK_FILL			true:残量ありfalse:なし
	 *//*----------------------------------------------------------------------*/
	int check_free_size(gameSystem.GameLib app, int size)
	{
		// The memory and display hooks below do nothing: the size checks always report 1, and the
		// clip and error calls are empty.
		return 1;// プログラマブルヒープだから、1を戻しておく。
	}
	
	void clip_display(gameSystem.GameLib app, int x, int y, int wh, int ht) {
	}
	
	void reset_clip_display(gameSystem.GameLib app) {
	}
	
	int file_free_size(gameSystem.GameLib app) {
		return 1;
	}
	
	void _paint_err(gameSystem.GameLib app) {
	}
	
	
	//--------------------------------------------------------------
	/**
	 *	iCade設定
 	 *	@param	app	共有アプリケーションへのポインタ
	 *	@return	なし
	 */
	//--------------------------------------------------------------
	void icade_config_init(gameSystem.GameLib app) {
		// Prepares the iCade screen; setting _selNum to -1 makes the next icade_config_ctrl call
		// take the cursor from selOption and the saved values.
		app.sftKeyChg   = 3;
		app.sftKeyChg2  = 0;
		app.selOption   = 0;
		// 共通カーソル位置設定
		shared_data._selNum = -1;
		icade_active = true;
	}

	/// <summary>
	/// Runs once per frame: it handles cursor input, stores changes in sys_save and saves them,
	/// draws three option rows with their touch areas, and returns to gamPha KEY_DIR_5 on the soft
	/// key.
	/// </summary>
	void icade_config_ctrl(gameSystem.GameLib app) {
		shared_data.key_spr_not_draw = 0;
		__setColor(app, 0xffffff);
		
		if(japan) {
			drawString_sub(app, "iCade 設定", screen_width / 2, KEY_DIR_12, 1);
		} else {
			drawString_sub(app, "iCade Settings", screen_width / 2, KEY_DIR_12, 1);
		}
		int cnt, cnt2;
		int x, y, w, h, dh;
		x = 176;
		y =  80;
		w = 640 - 32;
		h = 240;
		window_draw3(app, x, y, w, h, 8);
		if(shared_data.menu_select_flg != 0) {
			shared_data.menu_select_flg = 0;
		}
		int reset = 0;
		// reset 1 marks the first frame after icade_config_init; reset 2 marks that the cursor
		// moved this frame.
		if(shared_data._selNum == -1) {
			shared_data._selNum = app.selOption;
			reset = 1;
			// 共通カーソル位置設定
			check_dem_key_csr_pos_set(shared_data._selNum, -1);
		}
		
		// 実処理
		if(reset == 0) {
			// icade_opt_chk updates _selNum from input; a different value from selOption plays the
			// cursor sound and saves the new choice below.
			icade_opt_chk(icade_opt_idx_cnt, icade_opt_syssave_idx, icade_opt_typ_tbl);
			if(app.selOption != shared_data._selNum) {
				reset = 2;
				snd_req_sub(app, KEY_DIR_1, 1);
			}
		}
		app.selOption = shared_data._selNum;	// ここが本体
		
		int iw = 101;

		// Turns the flat cursor number into a row (selOptIdx), its save slot relative to iw
		// (selOpt) and its column (selOptNum).
		selOpt_selOptNum_set(app, app.selOption, iw, icade_opt_idx_cnt, icade_opt_syssave_idx);
		
		if(reset != 0) {
			int opt_idx;
			opt_idx = icade_opt_typ_tbl[app.selOptIdx];
			// On the first frame an ON/OFF row moves the cursor to the column equal to its saved
			// value, 0 for OFF and 1 for ON, then the row data is worked out again.
			if(reset == 1) {
				switch(opt_idx) {
				case 0:
					app.selOption += app.sys_save[iw + app.selOpt];
					break;
				case 1:
					break;
				}
				shared_data._selNum = app.selOption;
				selOpt_selOptNum_set(app, app.selOption, iw, icade_opt_idx_cnt, icade_opt_syssave_idx);
			} else {
				// When the cursor moves on an ON/OFF row, the column becomes the saved value and
				// sys_save is written at once; rows of type 1 are not changed here.
				switch(opt_idx) {
				case 0:
					app.sys_save[iw + app.selOpt] = (sbyte)app.selOptNum;
					break;
				case 1:
					break;
				}
				data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			}
			// 共通カーソル位置設定
			check_dem_key_csr_pos_set(shared_data._selNum, -1);
		}
		
		int lx, ly, dw, cnt3, r;
		cnt3 = 0;
		r    = 0;
		lx   = 208;
		ly   = 112;
		dh   = 60;
		// Exactly three rows are drawn, each 60 pixels below the previous, with one touch area per
		// column numbered by r in drawing order.
		for(cnt = 0; cnt < 3; cnt++) {
			int idx = app.sys_save[icade_opt_syssave_idx[cnt]];
			__setColor(app, 0xfcff00);
			if(japan) {
				drawString(icade_opt_str[cnt], lx, ly, -1, 1);
			} else {
				drawString(e_icade_opt_str[cnt], lx, ly, -1, 1);
			}
			for(cnt2 = 0; cnt2 < icade_opt_idx_cnt[cnt]; cnt2++) {
				switch(icade_opt_typ_tbl[cnt]) {
				case 0:	// ON.OFF切り替え
					// ON/OFF columns are 100 pixels wide at a 128-pixel step from x = 508, so OFF
					// spans 508 to 608 and ON spans 636 to 736.
					x  = lx + 300 + 128 * cnt2;
					y  = ly - KEY_DIR_4;
					w  = 100;
					h  = 60;
					dw = x + w / 2;
					cnt3 = 11;
					__setColor(app, 0xffffff);
					// 共通カーソルの判別
					if(check_dim_key_csr_x == cnt2 && check_dim_key_csr_y == cnt) {
						icade_col_par_get();
						__setColor(app, icade_fnt_col_get());
					}
					// The setting not in effect is drawn grey: OFF when the saved value is
					// nonzero, ON when it is zero.
					if(cnt2 == 0) {				// OFF
						if(idx != 0) {
							__setColor(app, 0x808080);
						}
						drawString_sub(app, "OFF", dw, ly, 1);
					} else {							// ON
						if(idx == 0) {
							__setColor(app, 0x808080);
						}
						drawString_sub(app, "ON", dw, ly, 1);
					}
					break;
				case 1:	// ボタンキー設定
					x  = lx + 300;
					y  = ly - KEY_DIR_4;
					w  = 228;
					h  = 60;
					dw = x + w / 2;
					cnt3 = KEY_DIR_0;
					__setColor(app, 0xffffff);
					// 共通カーソルの判別
					if(check_dim_key_csr_x == cnt2 && check_dim_key_csr_y == cnt) {
						__setColor(app, icade_fnt_col_get());
					}
					// Button rows show a label only for saved values 4 to 11, mapped to entries 0
					// to 7 of the label tables; any other value leaves the box empty.
					if(idx >= 4 && idx <= 11) {
						if(japan) {
							drawString_sub(app, icade_opt_btn_str[idx - 4], dw, ly, 1);
						} else {
							drawString_sub(app, e_icade_opt_btn_str[idx - 4], dw, ly, 1);
						}
					}
					break;
				}
				// Each touch area gets the tag held in cnt3 for its row type before being
				// registered at the box drawn above.
				sys_key_req_num_tag(r, cnt3);
				sys_key_req(KEY_DIR_0 + r, x, y, w, h, 1, 1);
				r++;
			}
			ly += dh;
		}
		
		menu_ckpt_item_draw(app, 0, 8, KEY_DIR_6, 2, 0, 8);
		// The soft key clears the cursor and returns to gamPha KEY_DIR_5.
		if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
			snd_req_sub(app, KEY_DIR_3, 1);
			app.selOpt    = app.selOption = 0;
			app.gamPha    = KEY_DIR_5;
			// Back to the options: the field keys shown here would take the option rows' key numbers.
			shared_data.key_spr_not_draw = 1;
			// The first option, sys_save[iw], decides whether iCade input stays active after
			// leaving the screen.
			if(app.sys_save[iw] != 0) {
				icade_active = true;
			} else {
				icade_active = false;
			}
		}
	}

	/// <summary>
	/// Finds which group a flat selection falls in by summing idx_cnt_tbl: counts {2, 1, 1} and
	/// selection 2 give group 1, column 0. selOption must be below the total count, or the loop
	/// indexes past the table and throws.
	/// </summary>
	void selOpt_selOptNum_set(gameSystem.GameLib app, int selOption, int bseidx, sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl) {
		int idx = 0;
		int tmp_idx;
		int idx_cnt;
		
		// システム見出しかta選択idxを探して、選択している項目を調べる。
		tmp_idx = idx_cnt = 0;
		while(true) {
			idx_cnt = idx_cnt_tbl[idx];
			
			if(selOption < tmp_idx + idx_cnt) {
				break;
			}
			tmp_idx += idx_cnt;
			idx++;
		}
		int syssave_idx = syssave_idx_tbl[idx];
		app.selOptIdx       = idx;
		// selOpt is the save slot relative to bseidx, so callers read sys_save[bseidx + selOpt].
		app.selOpt          = syssave_idx - bseidx;
		app.selOptNum       = selOption - tmp_idx;
	}
	
	bool isCracked() {
		return false;
	}
}
