using System;
using UnityEngine;


public partial class gameSystem
{
#pragma warning disable 0168 // warning: variable declared but not used
#pragma warning disable 0219 // warning: variable assigned but not used
#pragma warning disable 0414 // warning: private field assigned but not used

	/// <summary>
	/// Shifts the camera offset and every visible character model down by 60 on the y axis;
	/// btl_end_fbx_mov_reset repeats the same placement without the 60, so the two methods must be
	/// changed together.
	/// </summary>
	private void btl_end_fbx_mov(GameLib app){
		//カメラオフセット
		M_postTranslate2(KEY_DIR_15 ,0,-60,0);
	//敵と仲間
		for(int i = 0;i<app.btl_ply_max;i++){
			// Only party members with a nonzero alpha are moved, each into the model slot held in
			// their party entry scr_hensu[269+i], with half of btl_chr_pos[i] added to z.
			if(app.btl_chr_alpha[i]!=0){
				M_postTranslate2(app.scr_hensu[269+i], app.btl_chr_pos_dat[i,0],app.btl_chr_pos_dat[i,1]-60,app.btl_chr_pos_dat[i,2]+app.btl_chr_pos[i]*0.5f);
			}
		}
		// Enemy entries follow the party in the character arrays, so enemy number i-btl_ply_max
		// uses model slot 8 upward and the monster tables at that same offset.
		for(int i = app.btl_ply_max;i<app.btl_chr_max;i++){
			// Each axis is asked of emy_pos_get separately, using the enemy's area index minus 4.
			M_postTranslate2(8+i-app.btl_ply_max,
					emy_pos_get(app,i,app.btl_chr_area[i]-4,0),
					emy_pos_get(app,i,app.btl_chr_area[i]-4,1)-60,
					emy_pos_get(app,i,app.btl_chr_area[i]-4,2)+app.btl_chr_pos_ofsz[i]);
			// A second model in slot KEY_DIR_1 follows the enemy only when its data has that flag
			// bit set, its enemy number is at least 999 and takara_op_end is still false.
			if((app.monster_dat_tbl[i-app.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON)!=0 && app.btl_emy_no[i-app.btl_ply_max]>=999 && app.takara_op_end==false){
				M_postTranslate2(KEY_DIR_1,
							emy_pos_get(app,i,app.btl_chr_area[i]-4,0),
							emy_pos_get(app,i,app.btl_chr_area[i]-4,1)-60,
							emy_pos_get(app,i,app.btl_chr_area[i]-4,2)+app.btl_chr_pos_ofsz[i]);
			}
		}
	}
	
	/// <summary>
	/// Undoes btl_end_fbx_mov: the same loops and conditions, with the camera and all y values back
	/// at their unshifted positions.
	/// </summary>
	private void btl_end_fbx_mov_reset(GameLib app){
		//カメラオフセット
		M_postTranslate2(KEY_DIR_15 ,0,0,0);
		
		for(int i = 0;i<app.btl_ply_max;i++){
			if(app.btl_chr_alpha[i]!=0){
				M_postTranslate2(app.scr_hensu[269+i], app.btl_chr_pos_dat[i,0],app.btl_chr_pos_dat[i,1],app.btl_chr_pos_dat[i,2]+app.btl_chr_pos[i]*0.5f);
			}
		}
		for(int i = app.btl_ply_max;i<app.btl_chr_max;i++){
			M_postTranslate2(8+i-app.btl_ply_max,
					emy_pos_get(app,i,app.btl_chr_area[i]-4,0),
					emy_pos_get(app,i,app.btl_chr_area[i]-4,1),
					emy_pos_get(app,i,app.btl_chr_area[i]-4,2)+app.btl_chr_pos_ofsz[i]);
			if((app.monster_dat_tbl[i-app.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON)!=0 && app.btl_emy_no[i-app.btl_ply_max]>=999 && app.takara_op_end==false){
				M_postTranslate2(KEY_DIR_1,
							emy_pos_get(app,i,app.btl_chr_area[i]-4,0),
							emy_pos_get(app,i,app.btl_chr_area[i]-4,1),
							emy_pos_get(app,i,app.btl_chr_area[i]-4,2)+app.btl_chr_pos_ofsz[i]);
			}
		}
	}

	// 新規にゲームを始める処理
	private void load_set(GameLib app,bool qflg){
		// Field and place numbers go to -1 and the phase to 11 before play starts.
		app.fldNum = -1;
		app.plaNum = -1;
		app.continue_flg = 1;
		app.gamPha = 11;
		app.mini_map_pos = 255;
		app.mini_map_wait = 0;

		// Snapshots all 2000 flags and script variables into mem_flg and mem_hensu;
		// clear_save_make later copies this snapshot back before its own overrides.
		for (int i=0;i<2000;i++) {
			app.mem_flg[i] = app.scr_flg[i];
		}

		for (int i=0;i<2000;i++) {
			app.mem_hensu[i] = app.scr_hensu[i];
		}

		app.sftKeyChg = 0;
		app.title_jump = app.btl_jump = 0;
		// Picks the player pattern from the first party slot.
		app.image_ptn[1] = get_ply_ptn(app,app.scr_hensu[269]);
		

		// Play time restarts from now with no suspended time counted.
		app.startGameTime = currentTimeMillis();
		app.suspendTime = 0;

		app.map_name_idx = -1;
		app.map_name_cancel = 0;


		app.battle_flg = false;

		// Unless qflg is set, the current menu selection is stored in sys_save[4] and sys_save is
		// written out, and a saved previous phase of KEY_DIR_22 is turned into KEY_DIR_9.
		if(qflg == false){
			app.sys_save[4] = (sbyte)app.menu_sel;
			data_idx_save(app,app.sys_save,0,0,SYS_KEY_BUTTON_ON);
			if(app.bk_gamPha == KEY_DIR_22){
				app.bk_gamPha = KEY_DIR_9;
			}
		}
		
		// sys_save[KEY_DIR_13] mirrors scr_flg[140]; game_data_init keeps the same pairing.
		app.sys_save[KEY_DIR_13] = app.scr_flg[140];
		
		app.keep_data_chk_start = 1;
		
		app.debComIdx = 0;
	}
	
	// ソフトキー設定値チェック
	private int	soft_all_chg_chk(GameLib app){
		// Counts soft key slots whose requested value differs from the current one, where -1 means
		// no change requested.
		int ret = 0;
		if(app.sftKeyChg != -1 && app.sftKeyNum != app.sftKeyChg){
			ret++;
		}
		if(app.sftKeyChg2 != -1 && app.sftKeyNum2 != app.sftKeyChg2){
			ret++;
		}
		// Reports 1 only when both slots differ; if only one differs, ret is 1 and the result is
		// 0.
		if(ret > 1){
			return 1;
		}
		return 0;
	}

	// システムメッセージダイアログ表示
	private void dialog(GameLib app,String bstr){
		String str = "";
		int i;

		int x;
		int ofsx = 0;
		int wid;
		int wid2;
		int ofs_1;

		int[] st_tbl = { 260, 260, 260 };
		int ofs_2 = 0;
		int col = 0x00ffffff;

		// The first call of a dialog sets dialogFlg to 1 and raises now_not_flip_flg; later calls
		// keep whatever dialogFlg holds.
		if(app.dialogFlg==0){
			app.now_not_flip_flg = true;
			app.dialogFlg=1;
		}

		_setSoftLabel(app,1, "");
		_setSoftLabel(app,0, "");

		// Works in two steps: any other string is only stored in diaStr with a five-frame input
		// wait, and nothing is drawn until a later call passes "rewrite", which draws the stored
		// text.
		if(bstr == "rewrite"){
			str = app.diaStr;
			app.dialog_disp_flg = 1;
		}else{
			app.diaStr = bstr;
			app.joy_wait = 5;
			return;
		}
		
		// 表示位置調整
		ofs_1 = KEY_DIR_4;
		// A nonempty sub string raises ofs_1 and lifts all text 16 pixels to make room for the
		// second line.
		if(app.diaSubStr.Length>0){
			ofs_1 += KEY_DIR_4;
			ofs_2 = -16;
		}
		
		// In phase 0 the screen is cleared to black, the load gauge is redrawn if active, and x
		// centres the wider of the two strings; a width of 400 gives x = 280.
		if(app.gamPha==0){
			__setColor(app,0);
			_fillRect(0,0,960,640);
			if(app.draw_gage_flg!=0){
				draw_gage(app,app.draw_gage_len);
			}
			wid = get_str_width(str);
			if(ofs_1 != KEY_DIR_12){
				wid2 = get_str_width(app.diaSubStr);
				if(wid < wid2){
					wid = wid2;
				}
			}
			x=(960-wid)/2;
			__setColor(app,0x00ffffff);
		}else{
			if(app.gamPha==KEY_DIR_1){
				gctrl_v2_ctrl_draw(app);
			}
			if(app.mnuFlg!=0){
				app.cptDrw |= app.mnuFlg;
			}
			if(app.scr_hensu[301]!=0){
				select_shop_item(app,app.scr_hensu[301]);
			}
			cock_disp(app);
			str_canvas_flush();
			// dialogFlg 1 and 2 place text at x 480 with format argument 1, 2 also draws it red,
			// and any other value starts at x 70; flags 2 and up also register a full-screen key
			// area.
			if(app.dialogFlg==1){
				window_draw3(app,80,160,800,240,8);
				// The cursor pattern cycles through five frames from 328, each held for four
				// calls; diaTim 13 gives 13/4%5 = 3, pattern 331.
				draw_ptn(app,196,790,328+app.diaTim/4%5);

				x=480;
				ofsx = 1;
			}else if(app.dialogFlg==2){
				window_draw3(app,80,160,800,240,8);
				draw_ptn(app,196,790,328+app.diaTim/4%5);

				x=480;
				ofsx = 1;
				col = 0x00ff0000;
				sys_key_req(KEY_DIR_1, -screen_ofx,-screen_ofy,screen_width,screen_height, 1, 2);
			}else{
				window_draw3(app,80,160,800,240,8);
				draw_ptn(app,196,790,328+app.diaTim/4%5);

				x = 70;
				ofsx = 0;
				sys_key_req(KEY_DIR_1, -screen_ofx,-screen_ofy,screen_width,screen_height, 1, 2);
			}
			
			app.diaTim++;
		}

		// まずは文章表示
		
		setFont(0,KEY_DIR_22);
		__setColor(app,col);
		// st_tbl is indexed by dialogFlg-1, so dialogFlg must be 1 to 3 by this point.
		drawString_sub(app,str,x,st_tbl[app.dialogFlg-1]+ofs_2,ofsx);
		
		// 説明文表示
		if(ofs_1 != KEY_DIR_4){
			// The sub string sits one KEY_DIR_24 step below the main text.
			drawString_sub(app,app.diaSubStr,x,st_tbl[app.dialogFlg-1]+KEY_DIR_24+ofs_2,ofsx);
		}
		if(app.dia_sub_str_col_num==0){
			__setColor(app,0x00ffd622);
		}else{
			__setColor(app,0x00ffffff);
		}
		// Up to two extra lines follow at rows 2 and 3, coloured by dia_sub_str_col_num; empty
		// entries are skipped.
		for(i=0;i<2;i++){
			if(app.dia_sub_str[i].Length>0){
				drawString_sub(app,app.dia_sub_str[i],x,st_tbl[app.dialogFlg-1]+(i+2)*KEY_DIR_24+ofs_2,ofsx);
			}
		}
		// Restores the font size set before drawing.
		setFont(0,KEY_DIR_10);
	}
	
	// ゲームデータ初期化
	private void game_data_init(GameLib app){

		int i,j,k;
		// 基本値初期化
		app.plyIdx = 0;
		// Clears every flag and script variable before building the new game state.
		for(i = 0;i < (int)2000;i++){
			app.scr_flg[i] = 0;
		}
		for(i = 0;i < (int)2000;i++){
			app.scr_hensu[i] = 0;
		}

		sint_set(app,app.scr_hensu,308,(int)300);
		
		int[] set_tbl = {896,904,912};

		// キャラ初期値設定
		for(i = 0;i < (int)8;i++){
			// Sets up each of the 8 characters from the row ini_ply_data[i].
			app.scr_hensu[738+i] = ini_ply_data[i][0];
		// 初期装備無し
			app.scr_hensu[514+i]= -1;
			// Equipment slots start at -1 so the item_soubi calls below equip into empty slots.
			app.scr_hensu[522+i]= -1;
			app.scr_hensu[530+i]= -1;
			app.scr_hensu[466+i]= -1;

			// Three values per character are stored side by side, at 872+i*3 onward.
			app.scr_hensu[872 + i*3]=ini_ply_data[i][1];
			app.scr_hensu[872 + i*3+1]=ini_ply_data[i][2];
			app.scr_hensu[872 + i*3+2]=ini_ply_data[i][3];
			app.scr_hensu[538+i]= (short)0;
			app.scr_hensu[800+i] = 400;

			app.scr_hensu[984 + i] = (short)0;
			app.scr_hensu[992 + i] = (short)0;

			// Only the first five characters have gem slots, eight entries each.
			if(i<5) {
				for(j = 0; j < 8; j++) {
					app.scr_hensu[gem_equ_idx_tbl[i] + j] = -1;
				}
			}
			
			lvup_dat_set(app,i,2);
			
			// Columns 4 to 6 hold starting equipment, with negative meaning none; in column 6,
			// values of 0xeb and above go through item_soubi, smaller ones are jewels and only the
			// first five characters get them.
			if(ini_ply_data[i][4]>=0){
				item_soubi(app,0,-1,i,ini_ply_data[i][4],0);
			}
			if(ini_ply_data[i][5]>=0){
				item_soubi(app,1,-1,i,ini_ply_data[i][5],0);
			}
			if(ini_ply_data[i][6]>=0){
				if(ini_ply_data[i][6]>=0xeb){
					item_soubi(app,2,-1,i,ini_ply_data[i][6],0);
				}else{
					if(i<5){
						jewel_soubi(app,i,ini_ply_data[i][6],ini_ply_jewel_tbl[i,0],ini_ply_jewel_tbl[i,1]);
					}
				}
			}
			k = 0;
			// Each nonnegative value in columns 7 to KEY_DIR_1 sets bit value+1 in that
			// character's bit area at 602+i*KEY_DIR_3.
			for(j = 7; j <= KEY_DIR_1;  j++){
				if(ini_ply_data[i][j] >= 0){
					sint_bit_set(app,app.scr_hensu,602+i*KEY_DIR_3,KEY_DIR_3,ini_ply_data[i][j]+1,1);
				}
			}
			// Both totals are the sum of three component entries; save_item_make rebuilds the same
			// sums from save data.
			app.scr_hensu[394+i] = (short)(app.scr_hensu[402+i]+app.scr_hensu[546+i]+app.scr_hensu[722+i]);
			app.scr_hensu[410+i] = (short)(app.scr_hensu[418+i]+app.scr_hensu[554+i]+app.scr_hensu[730+i]);
			

			// Copies the first two attribute values into the areas at 896 and 904 and zeroes two
			// matching entries at 426.
			for(j = 0; j < 2; j++){
				app.scr_hensu[set_tbl[j]+i] = ini_zoku_data[i][j];
				app.scr_hensu[426+i+j*8] = 0;
			}
			
			app.scr_hensu[1013 + i] = (short)2;
			
		}
		
		app.scr_hensu[275] = 9999;
		app.scr_hensu[293] = 9999;
		app.scr_hensu[299] = KEY_DIR_10;
		
		app.scr_flg[140] = 0;
		// The flag 140 mirror is written to storage at once.
		app.sys_save[KEY_DIR_13] = app.scr_flg[140];
		data_idx_save(app,app.sys_save,0,0,SYS_KEY_BUTTON_ON);
		
		app.scr_hensu[260] = 1;
		// scr_hensu[1114] receives the same value as scr_hensu[260].
		app.scr_hensu[1114] = app.scr_hensu[260];
		
		sint_bit_set(app,app.scr_hensu,312,3,1,1);
		
		// All six party slots are emptied, then slot 0 takes character 0.
		for(i = 0; i < 6; i++){
			app.scr_hensu[269+i] = -1;
		}
		
		app.scr_hensu[269] = 0;

		app.encounter_init_flg = 1;

		app.scr_hensu[88] = 99;
		app.scr_hensu[258] = -1;
		app.scr_hensu[98] = -1;
		app.scr_hensu[393] = 0;

		app.scr_hensu[762] = 101;

		app.scr_hensu[1000] = 0;
		
		have_item_list_init(app);
		
		effect_work_init();
		
		app.scr_flg[60] = 1;
		app.scr_flg[101]=0;

		app.keep_data_chk_start = 1;
		
		app.ship_chk_cancel = 0;
		
		app.gchr_talk_id = -1;
		
		get_kakin_event_flg(app);
		
		// scr_flg[KEY_DIR_17] records whether shared_data.crack_flg is nonzero.
		if(shared_data.crack_flg == 0){
			app.scr_flg[KEY_DIR_17] = 0;
		}else{
			app.scr_flg[KEY_DIR_17] = 1;
		}

		app.scr_hensu[59] = 0;
	}

	// プリファレンスのセーブデータを全部作る（非同期対策）
	private void save_item_make(GameLib app){
		int i, j, n, u, c, h;
		String	str;
		sbyte[]	b = new sbyte[5];
		short[]	s;
		sbyte[]	barea = new sbyte[2000];
		short[] sarea = new short[2000];
		

		// Builds the summary for each of the three save slots, loaded from storage index 2+i.
		for(i = 0; i < 3; i++){
			app.menu_one_page_data[i] = string.Format("DATA.{0}",i+1);
			if(data_idx_load(app,app.any_buff,2+i,6000) > 0){
				// The first 2000 bytes are the flags and the next bytes are 2000 shorts of script
				// variables.
				data_move_byte2byte(barea,app.any_buff,0,0,2000);
				data_move_byte2short(sarea,app.any_buff,0,2000,2000);
				// Bit 0 marks a used slot and bits 1 and 2 carry the low two bits of variable 90;
				// a value of 1 gives 3, which save_item_draw shows as a diamond mark.
				app.sav_tmp_dat[i][0] = (short)(1 | (sarea[90] << 1 & 6));
				app.sav_tmp_dat[i][1] = (sbyte)(sarea[260]);
				app.sav_tmp_dat[i][2] = sarea[284];
				// Variable 285 is split into a quotient and remainder of 60; 125 becomes 2 and 5.
				app.sav_tmp_dat[i][3] = (short)(sarea[285] / 60);
				app.sav_tmp_dat[i][4] = (short)(sarea[285] % 60);
				app.sav_tmp_dat[i][5] = (short)0;
				app.sav_tmp_dat[i][6] = sarea[308];
				app.sav_tmp_dat[i][7] = sarea[309];
				app.sav_tmp_dat[i][USER_KEY_BUTTON_MAX] = barea[140];
				// For each of the six party slots the member number is kept, and stats are copied
				// only when it lies in 0 to 5.
				for(j = 0; j < 6; j++){
					n = app.sav_tmp_dat[i][8+j] = sarea[269+j];
					if(n>=0 && n<6){
						app.sav_tmp_dat[i][KEY_DIR_4+j] = sarea[738+n];
						app.sav_tmp_dat[i][KEY_DIR_12+j] = sarea[394+n];
						app.sav_tmp_dat[i][KEY_DIR_20+j] = sarea[410+n];
						app.sav_tmp_dat[i][KEY_DIR_28+j] = sarea[864+n];
						// Recomputes the same totals game_data_init builds, from the slot's own
						// data.
						app.sav_tmp_dat[i][KEY_DIR_SHARP+j] = (short)(sarea[402+n]+sarea[546+n]+sarea[722+n]);
						app.sav_tmp_dat[i][KEY_DIR_MAX+j] = (short)(sarea[418+n]+sarea[554+n]+sarea[730+n]);
					}
				}
			}else{
				// An empty slot shows map string KEY_DIR_26 and option index 1.
				app.sav_tmp_dat[i][0] = 0;
				app.sav_tmp_dat[i][1] = KEY_DIR_26;
				app.sav_tmp_dat[i][USER_KEY_BUTTON_MAX] = 1;
			}
		}
		

	}
	
	// 表示
	private void save_item_draw(GameLib app,int idx,int x,int y,int sel){
		int i,dx,dy,u,ux,uy,cs;
	
		// Kakin and review screens draw the portraits lower by screen_ofy.
		int ofs = 0;
		if(app.kakin_jump_flg!=0 || app.review_flg!=0){
			ofs = screen_ofy;
		}
	
		int cur_stat = KEY_DIR_20;
		// The selected slot's cursor becomes 16448 in the listed save or load phases with genCnt
		// at 0, and 64 otherwise; unselected slots keep KEY_DIR_20.
		if(idx==sel){
			if(app.selGrp!=0 || app.title_jump!=0){
				if((((app.gamPha==KEY_DIR_9
								|| app.gamPha==KEY_DIR_1
								|| app.gamPha==KEY_DIR_22) && app.sys_menu_pha==KEY_DIR_9)
						|| ((app.gamPha==KEY_DIR_13
								|| app.gamPha==KEY_DIR_1) && app.sys_menu_pha==KEY_DIR_13)
						|| app.gamPha==KEY_DIR_4)
						&& app.genCnt==0){
					cur_stat = 16448;
				}else{
					cur_stat = 64;
				}
			}
		}
	
		// In those same phases the cursor area gets touch id KEY_DIR_4+idx, otherwise id 0.
		if((((app.gamPha==KEY_DIR_9
					|| app.gamPha==KEY_DIR_1
					|| app.gamPha==KEY_DIR_22) && app.sys_menu_pha==KEY_DIR_9)
				|| ((app.gamPha==KEY_DIR_13
						|| app.gamPha==KEY_DIR_1) && app.sys_menu_pha==KEY_DIR_13)
				|| app.gamPha==KEY_DIR_4)
				&& app.genCnt==0){
			draw_win_cur_area(app,x,y,880,100,cur_stat,KEY_DIR_4+idx);
		}else{
			draw_win_cur_area(app,x,y,880,100,cur_stat,0);
		}

		__setColor(app,0x00ffffff);

		cs = 0;
				
		// Only the selected slot draws the five portrait frames along the bottom, at x 10+i*190,
		// so i 2 lands at x 390; used slots add each member's stats.
		if(idx==sel){
			if(app.sav_tmp_dat[sel][0]!=0){
				for(i=0;i<5;i++){
					dx = 10 + i*190;
					dy = 514 + ofs;
					u = app.sav_tmp_dat[idx][8+i];
					if(u>=0){
						draw_ptn(app, 65, dx, dy);
						app.save_item_chr_idx = (short)i;
						ply_stat_one_draw(app, dx, dy, u, 10, 0);
					}else{
						draw_ptn(app, 65, dx, dy);
					}
				}
			}else{
				for(i=0;i<5;i++){
					draw_ptn(app, 65, 10+i*190, SYS_KEY_BUTTON_OFF+ofs);
				}
			}
		
			// With a selection group or title jump active the highlight colour is yellow with
			// outline mode 4.
			if(app.selGrp!=0 || app.title_jump!=0){
				__setColor(app,0x00ffff00);
				setHutiColor(app,0);
				cs = 4;
			}else{
				__setColor(app,0x00ffffff);
			}


		}
		
		drawString_sub(app,app.menu_one_page_data[idx],x+KEY_DIR_3,y+8,cs);

		setFont(0,KEY_DIR_22);
		// A used slot shows map name, diamond mark and mode; an empty one shows its map string at
		// x+440 with format bit 1 added.
		if(app.sav_tmp_dat[idx][0]!=0){
			// MAP名
			if(japan){
				drawString_sub(app,map_str[app.sav_tmp_dat[idx][1]],x+125,y+KEY_DIR_20,cs);
			}else{
				drawString_sub(app,e_map_str[app.sav_tmp_dat[idx][1]],x+125,y+KEY_DIR_20,cs);
			}
			if((app.sav_tmp_dat[idx][0]&6)!=0){ 
				drawString_sub(app,"◆",x+125-KEY_DIR_24,y+KEY_DIR_20,cs);
			}

			
			i = opt_dat_idx[KEY_DIR_0];
	
			setFont(0,KEY_DIR_10);
			if(japan){
				// The mode name is right aligned so it ends at x+780, and " MODE" starts there.
				drawString_sub(app,opt_dat_str[i][app.sav_tmp_dat[idx][USER_KEY_BUTTON_MAX]],x+780-get_str_width(opt_dat_str[i][app.sav_tmp_dat[idx][USER_KEY_BUTTON_MAX]]),y+68,cs);
			}else{
				drawString_sub(app,e_opt_dat_str[i][app.sav_tmp_dat[idx][USER_KEY_BUTTON_MAX]],x+780-get_str_width(e_opt_dat_str[i][app.sav_tmp_dat[idx][USER_KEY_BUTTON_MAX]]),y+68,cs);
			}
			drawString_sub(app," MODE",x+780,y+68,cs);
		
		}else{	
			if(japan){
				drawString_sub(app,map_str[app.sav_tmp_dat[idx][1]],x+440,y+KEY_DIR_20,cs|1);
			}else{
				drawString_sub(app,e_map_str[app.sav_tmp_dat[idx][1]],x+440,y+KEY_DIR_20,cs|1);
			}
		}
		setFont(0,KEY_DIR_10);
	}

	// 実際にセーブするもの
	private void clear_save_make(GameLib app){
		// Restores the snapshot taken in load_set, then forces the fixed values below over it.
		for(int i=0;i<2000;i++) {
			app.scr_flg[i] = app.mem_flg[i];
		}
	
		for(int i=0;i<2000;i++) {
			app.scr_hensu[i] = app.mem_hensu[i];
		}
	
		app.scr_flg[60] = 1;
		app.scr_hensu[294] = 9420;
		app.scr_hensu[295] = 9540;
		app.scr_hensu[1110] = 1;
		// Variable 90 at 1 leads save_item_make to mark the slot with bit 2, shown as a diamond
		// mark.
		app.scr_hensu[90] = 1;
	}

	private void game_end_chk(GameLib app){
		// Nothing happens while an effect wait is in progress.
		if(app.efe_wait_pha==1){
			return;
		}
		// Code 8 is only turned into 3 here; it is acted on in a later call.
		if(app.scr_hensu[6] == 8){
			app.scr_hensu[6] = 3;
		}else if(app.scr_hensu[6] != 0){
			_setSoftLabel(app,1,"");
			app.sftKeyChg2 = -1;
			app.sftKeyNum2 = 0;
			_setSoftLabel(app,0,"");
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			// Sound keeps playing only in phase KEY_DIR_1 for codes 10 and 6.
			if(app.gamPha!=KEY_DIR_1 || (app.scr_hensu[6] != 10 && app.scr_hensu[6] != 6)){
				snd_stop(app,0);
			}
			if(app.scr_flg[101]==2){
				__setColor(app,0x00ffffff);
			}else{
				__setColor(app,0);
			}
			_fillRect(0,0,960,640);
			ctl_img_free(app);
			// Leaving phase KEY_DIR_1 for anything but a warp drops the current field and place
			// numbers.
			if(app.gamPha==KEY_DIR_1 && app.scr_hensu[6]!=6){
				app.fldNum=-1;
				app.plaNum=-1;
				app.scr_flg[KEY_DIR_3] = 0;
			}
			if(app.scr_hensu[6]==7){
				app.gamPha=5;
			}else if(app.scr_hensu[6]==10){
				app.gamPha=KEY_DIR_31;
				app.proPha=0;
				app.scr_hensu[299]=KEY_DIR_0;
				app.scr_hensu[300]=0;
				shared_data.key_spr_not_draw = 1;
				image_ptn_set_name_png(app,"set1", 1, null, -1,KEY_DIR_15,KEY_ALL_WORK_IDX);
			}else if(app.scr_hensu[6]==1){
				app.gamPha=5;
			}else if(app.scr_hensu[6]==2){
				GSYS.route_ctrl_init(1);
				zoom_tx = zoom_ty = -1;
				app.worpWalk = 4;
				app.gamPha=11;
			}else if(app.scr_hensu[6]==6){		// WORP
				short tmp1,tmp2;
				// worpMap packs the area in its low two bits and the map in the next six; 0x29
				// gives area 1, map 10.
				tmp1 = (short)(app.worpMap&0x03);
				tmp2 = (short)((app.worpMap>>2)&0x3f);
				worp_char_make_set(app);
				GSYS.route_ctrl_init(1);
				zoom_tx = zoom_ty = -1;
				// Warping to the current map without a pending reload goes to phase KEY_DIR_0
				// without a reload; otherwise the new map is stored and phase 11 loads it.
				if(app.scr_hensu[299]==tmp2 && app.scr_hensu[300]==tmp1
					&& app.map_reload_flg==0){
					app.gamPha=KEY_DIR_0;
					app.niku_reset_cancel_flg = 1;
					coroutine_make_flg = 2;
				}else{
					app.scr_flg[KEY_DIR_3] = 0;
					app.scr_hensu[299]=tmp2;
					app.scr_hensu[300]=tmp1;
					app.gamPha=11;
					app.map_reload_flg = 0;
					if(app.worp_name_bk!=-1){
						app.scr_hensu[260] = app.worp_name_bk;
						// The name is also copied to scr_hensu[1114] only when it is nonzero and
						// at most KEY_DIR_0.
						if(app.scr_hensu[260] <= KEY_DIR_0 && app.scr_hensu[260] != 0){
							app.scr_hensu[1114] = app.scr_hensu[260];
						}
					}
					if(app.worp_bit_bk>0){
						app.scr_hensu[268] = app.worp_bit_bk;
						// The warp bit is added to the bit area at 312 if not already set.
						if(sint_bit_get(app,app.scr_hensu,312,3,app.worp_bit_bk)==0){
							sint_bit_set(app,app.scr_hensu,312,3,app.worp_bit_bk,1);
						}
					}
				}
				// The backups are cleared after either branch, so each warp uses them at most
				// once.
				app.worp_name_bk = -1;
				app.worp_bit_bk = -1;

				app.scr_flg[59] = 0;
				app.scr_flg[KEY_DIR_MAX] = 0;

				app.worpWalk = 4;
			}else{
				app.not_flip_cnt = 0;
			}
		}
	}
	
	// メインゲーム関連のメッセージ
	private int msg_game_ctrl(GameLib app){
		int next = 1;
		// scr_hensu[276] is the stage and scr_hensu[277] the message type; stage 2 sets up the
		// type and falls into stage 3 in the same call.
		switch(app.scr_hensu[276]){
			case 2:			// ワーク初期化
				switch(app.scr_hensu[277]){
					case 0:		// 会話文
					case 2:
						app.map_rewrite_flg = 1;
							efe_set(app,KEY_DIR_10,KEY_DIR_0,0,0,0);
						app.cptDrw &= ~0x08;
							snd_req_sub(app,KEY_DIR_4,1);
						app.bk_HenMsgGamNum = app.scr_hensu[277];
						break;
					case 7:
						app.map_rewrite_flg = 1;
						app.cptDrw &= ~0x08;
						app.scr_hensu[277] = app.bk_HenMsgGamNum;
						// Type 7 restores the type saved by types 0 and 2 and makes the call
						// return 0; every other path returns 1.
						next = 0;
						break;
								
					case 1:
						shop_menu_make(app,app.scr_hensu[317],0);
						break;

					case 8:
						app.selGrp = 0;
						app.selSys = 0;
						app.itemIdx = 0;
						app.itemIdxSta = 0;
						app.sftKeyChg = 4;
						app.sftKeyChg2 = 0;
						app.player_max = (sbyte)player_num_get(app);
						sel_ctrl_init(app,0,0,4);
						break;

					case 9:
						// If the condition fails, type 9 switches to stage 1 type 0 and returns at
						// once, skipping stage 3 and the analytics call.
						if(shared_data.crack_flg == 0 && app.sys_save[KEY_DIR_20]==0){
							app.selGrp = 4;
							app.selSys = 1;
							app.sftKeyChg = 4;
							app.sftKeyChg2 = 0;
							app.player_max = (sbyte)player_num_get(app);
						}else{
							app.scr_hensu[276] = 1;
							app.scr_hensu[277] = 0;
							return next;
						}
						analytics_send_idx(app,KEY_DIR_8,1);
						break;
				}
				app.scr_hensu[276] = 3;
				goto case 3;

			case 3:
				switch(app.scr_hensu[277]){
					case 0:
					case 2:
						disp_efe_ctrl(app);
						// Bit 0x80 of efe_draw_flg ends the message effect and moves play to phase
						// KEY_DIR_20.
						if((app.efe_draw_flg&0x80)!=0){
							app.gamPha = KEY_DIR_20;
							app.sftKeyChg = 0;
							app.sftKeyChg2 = 0;
						}
						app.cptDrw &= ~0x08;
						break;
						
					case 1:
						app.sftKeyChg = 3;
						select_shop_item(app,app.scr_hensu[301]);
						break;
						
					case 8:
						kakin_chk_ctrl(app);
						break;
						
					case 9:
						kakin_chk_ctrl(app);
						break;
						
				}
				break;
		}
		return next;
	}
	
	// キーコード取得
	private void key_proc(GameLib app){
		// key_stat is 1 only while key_make runs.
		app.key_stat = 1;
		key_make(app);
		app.key_stat = 0;
		// By default only newly triggered keys count this frame.
		app.joyCnt = app.joyTrg;	// 現在のトリガセット
		// Holding the same nonzero keys counts frames; on reaching the threshold the held keys
		// repeat and the counter drops to a lower value, so later repeats come more often.
		if(app.joy != (long)0 && app.joy == app.joy_mem){
			app.joyCnt_cnt++;
			if((app.joy & _KEY_DIR_SELECT) != 0){
				if(app.joyCnt_cnt >= KEY_DIR_21){
					app.joyCnt_cnt = KEY_DIR_18;
					app.joyCnt = app.joy;
				}
			}else{
				if(app.joyCnt_cnt >= KEY_DIR_0){
					app.joyCnt_cnt = 4;
					app.joyCnt = app.joy;
				}
			}
		}else{
			// Key memory is refreshed only when neither not_flip_cnt nor joy_wait is pending,
			// otherwise the old memory is kept.
			if(app.not_flip_cnt == 0 && app.joy_wait == 0){
				app.joy_mem = app.joy;
				app.joyCnt_cnt = 0;
			}
		}
	
	}

	// ロード画面
	private void draw_gage(GameLib app,int len){
		int y = 280;
		
		// The full-screen clear and waiting text appear only when no dialog is open.
		if(app.dialogFlg==0){
			__setColor(app,0);
			_fillRect(0,0,960,640);
			__setColor(app,0x00ffffff);
			drawStringCenter("Wait a minute.",480,320);
		}

		__setColor(app,0x00ffffff);
		// A white frame 366 wide holds a black inner box, and the blue bar is clamped to 360; a
		// len of 500 draws 360.
		_fillRect(296,y,366,14);
		__setColor(app,0);
		_fillRect(298,y+2,362,10);
		__setColor(app,0x0000ff);
	
		if(len > 360){
			len = 360;
		}
		_fillRect(300,y+4,len,8);
	}

	/// <summary>
	/// Scales both factors by 8 and splits the second into whole multiples of 256 and its low 8
	/// bits, giving about a1w*a2w/32 cut to short; 100 and 64 give 800*2 = 1600, then 1600/8 = 200.
	/// </summary>
	private int mulFX(GameLib app,int a1w,int a2w) {
		int l;
		
		int ans = a1w * 8;
		int deg = a2w * 8;
		l = ans * (deg / 256);
		// When deg is negative and deg/256 truncates to 0, the whole part is set to -ans before
		// the low bits are added.
		if(l == 0 && deg < 0) {
			l = ans * -1;
		}
		l +=  ans / 16 * (deg & 255) / 16;
		
		return (short)(l / 8);
	}
	
	// 点１から点２への距離から角度を求める
	private short sub_deg_get(GameLib app,int x1,int y1,int x2,int y2) {
		long hen,a;
		int i,ans;
		long phx;
		
		phx = ((long)x1-(long)x2)*((long)x1-(long)x2);
		phx += ((long)y1-(long)y2)*((long)y1-(long)y2);
		
		// Identical points return angle 0 and skip the square root.
		if(phx == 0) {
			return 0;
		}
		
		hen = get_sqrt(app,phx);
		
		// Sine of the angle scaled by 65535, matched against sin90_tbl for the nearest whole
		// degree; the search reads entries up to index 90 and leaves i at 90 if nothing matches.
		ans = (int)(((long)y2-(long)y1)*65535/hen);
		a = Math.Abs(ans);
		for(i = 0; i < 90; i++) {
			if(a >= sin90_tbl[i] && a <= sin90_tbl[i+1]) {
				if((a-sin90_tbl[i]) > (sin90_tbl[i+1]-a)) {
					i++;
				}
				break;
			}
		}
		// The signs of the x and y differences pick the quadrant, and 360 wraps to 0.
		if(y1>y2) {
			if(x1 < x2) {
				ans = i;
			}else{
				ans = 90-i+90;
			}
		}else if(x1 > x2) {
			ans = i+180;
		}else{
			ans = 90-i+270;
		}
		if(ans >= 360) ans -= 360;
		return (short)ans;
	}

	// ２点間の距離を求める

	private int sub_dis_get(GameLib app,int x1, int y1 ,int x2, int y2)
	{
		long ans,tpm,tpm_bk;

		// Squared distance in long so large coordinates do not overflow int.
		ans = ((long)x1-(long)x2) * ((long)x1-(long)x2);
		ans+= ((long)y1-(long)y2) * ((long)y1-(long)y2);

		if(ans == 0) {
			return 0;
		}
		
		// Integer Newton iteration stops once the estimate stops falling; (0,0) to (3,4) gives 25,
		// then 12, 7, 5, 4, 5, and returns 5.
		tpm = ans-1;
		if(tpm > 0) {
			do{
				tpm_bk = ans;
				ans = (tpm/ans+ans)/2;
			}while(tpm_bk>ans);
		}

		return (int)ans;
	}
	
	private int sub_dis_get_light(GameLib app,int x1, int y1 ,int x2, int y2)
	{
		int w,h;
		
		w = x2-x1;
		if(w<0){
			w*=-1;
		}
		h = y2-y1;
		if(h<0){
			h*=-1;
		}
		// Half the Manhattan distance, a cheap estimate; (0,0) to (3,4) gives 7/2 = 3.
		return (w+h)/2;
	}

	// 選択肢作成コントローラ
	private void sel_ctrl_init(GameLib app,int vec,int sel,int max){
		// Uses one column and loop mode 0.
		sel_ctrl_sub_init(app,vec,sel,max,1,0);
	}
	
	// 選択肢作成コントローラ(サブ)
	private void sel_ctrl_sub_init(GameLib app,int vec,int sel,int max,int x_len,int loop_mode){

		// An out-of-range start selection resets to 0; sel 4 with max 4 becomes 0.
		if(sel >= max){
			sel = 0;
		}
		app.selVec = vec;
		app.selNum = sel;
		app.selMax = max;
		app.selXlen = x_len;
		app.selLoopMode = loop_mode;
	}
	
};
