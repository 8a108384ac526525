/*
 * Runs one frame of the controlled character's field control and returns 10 after a character
 * swap, 0 otherwise. Queued eat_keep entries and the airship approach, climb or descent each end
 * the frame early, with no other input handled. Otherwise, when gctrl_gchr_think returns 0 and the
 * character has HP, the frame runs in order: step-end checks (touch events, falls, traps,
 * encounters), then button handling (zoom, long press, menus, auto heal, swap, action and talk),
 * then movement through gctrl_gchr_move with wall-bump handling. State is shared through app
 * (GameLib) and through gameSystem fields such as layer_zoom, pinch_flg and game_synch_timer, and
 * many branches hand control to a script by setting scr_hensu[3] and scr_hensu[0] = 1.
 */
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// Every early return gives 0; the final return gives retAry, which is set to 10 only by the
	/// swap branch after ply_main_chg.
	/// </summary>
	private int gctrl_player_main(GameLib app){
		int i;
		bool doorsFlg = false;
		int rx = 0;
		int retAry;
		int posX, posY;
		int vecx, vecy;
		int moveSpd;
		// talkId uses -1 for no target and -2 for an action already started this frame; -2 keeps
		// the later talk scan from running because that scan needs exactly -1.
		int talkId = -1;
		// touchChrIdx is also reused later as the frame threshold for pushing against a wall.
		int touchChrIdx = -1;
		float zoomMin;
		int moveSta, moveEnd;
		int chkPt;
		bool premove = false;
		int sio;
		// All four flags start at zero because rx is 0; srpFlgBk is raised when a fall check finds
		// no floor, and key_chg when mov_flo_dis_chk reports a floor.
		sbyte srpFlgBk = (sbyte)rx, mapSkipFlg = (sbyte)rx, mapReSetFlg = (sbyte)rx, key_chg = (sbyte)rx;
		
		// The eat_keep queue is drained from its top entry, one entry per frame. For example, with
		// eat_keep_max 2, row 1 is used and the count drops to 1, so row 0 is used on the next
		// frame.
		if( app.eat_keep_max != 0 ){
			app.scr_hensu[1095] = 0;
			int keepNo = app.eat_keep_max - 1;
			// Column 1 indexes a name table, and column 0 picks the table: 0 for the item names,
			// anything else for the skill names. A negative index blanks both strings and sets
			// scr_hensu[1095] to 1.
			if( app.eat_keep_data[keepNo, 1] >= 0 ){
				if( app.eat_keep_data[keepNo, 0] == 0 ){
					if( japan ) app.code_put_work_str[0] = item_nam_tbl[app.eat_keep_data[keepNo, 1]];
					else app.code_put_work_str[0] = e_item_nam_tbl[app.eat_keep_data[keepNo, 1]];
				}else{
					if( japan ) app.code_put_work_str[0] = skill_name_tbl[app.eat_keep_data[keepNo, 1]];
					else app.code_put_work_str[0] = e_skill_name_tbl[app.eat_keep_data[keepNo, 1]];
				}
			}else{
				app.code_put_work_str[0] = "";
				app.code_put_work_str[1] = "";
				app.scr_hensu[1095] = 1;
			}
			// Requests script KEY_DIR_26 and returns before any per-frame timer below is advanced.
			app.eve_chr_num = 0;
			app.scr_hensu[3] = KEY_DIR_26;
			app.scr_hensu[0] = 1;
			app.eat_keep_max --;
			return 0;
		}
		
		// Clamps ply_next_pos_set_wait to 0..8 and then counts it down; for example, 12 becomes 8
		// and then 7 on this frame.
		if( app.ply_next_pos_set_wait > 8 ) app.ply_next_pos_set_wait = 8;
		if( app.ply_next_pos_set_wait > 0 ) app.ply_next_pos_set_wait --;
		if( app.ply_next_pos_set_wait < 0 ) app.ply_next_pos_set_wait = 0;
		
		talkId = -1;
		touchChrIdx = -1;
		retAry = 0;
		// Advances game_synch_timer once per call; it is compared with game_synch_timer_old
		// further down.
		game_synch_timer ++;
		app.map_top_obj_wind = 0;
		
		if( old_select_out_flg > 0 ) old_select_out_flg = 0  ;
		// mag_trg_flg is raised on a select trigger. When select is neither held nor triggered, a
		// raised flag is lowered and mag_trg_cnt grows by one, capped at 2.
		if( ((app.joyTrg | app.joy) & _KEY_DIR_SELECT) == 0L ) { if( mag_trg_flg != 0 ) { mag_trg_flg = 0; mag_trg_cnt ++; if( mag_trg_cnt > 1 ) mag_trg_cnt = 2; } }
		else if( (app.joyTrg & _KEY_DIR_SELECT) != 0L ) mag_trg_flg = 1;
		
		// chg_key_flgw counts down frames. At zero it clears chg_key_flg only when chg_not_cnt and
		// last_sepa_cnt are also zero, and a negative value resets both fields.
		if( app.chg_key_flgw == 0 ){
			if( app.chg_not_cnt == 0 && app.last_sepa_cnt == 0 ) app.chg_key_flg = 0L;
		}else if( app.chg_key_flgw > 0 ){
			app.chg_key_flgw --;
		}else {
			app.chg_key_flgw = 0L;
			app.chg_key_flg = 0L;
		}
		
		// Counts now_mov_flg down and clamps negative values to 0. now_mov_flg picks the shorter
		// push threshold in the wall-bump code.
		if( app.now_mov_flg > 0 ) app.now_mov_flg --;
		else app.now_mov_flg = 0;
		if( app.first_suberi_flg > 0 ) app.first_suberi_flg --;
		
		// chr_ind_spd is zeroed every call, so the sub-character move in the final else branch
		// only sees a value set by one of the calls made during this frame.
		app.chr_ind_spd = 0;
		
		app.move_masu_flg = 0;
		// move_masu_flg is 2 only when bits 2 and 128 of scr_hensu[1394] are both set. The same
		// pair of bits lets the partner move with the player further down.
		if( (app.scr_hensu[1394] & 2) != 0 && (app.scr_hensu[1394] & 128) != 0 ) app.move_masu_flg = 2;
		
		if( (app.joy & _KEY_DIR_SELECT) == 0L ) app.select_cnt = 0;
		
		// Counter steps: values below 3 blank the input and advance, 3 blanks the input, advances
		// to 4 and shows the dialog once, and 4 or more returns the counter to 0 on the next
		// frame.
		if( app.not_worp_dialog_flg != 0 ){
			if( app.not_worp_dialog_flg < 4 ){
				if( app.not_worp_dialog_flg < 3 ){
					app.joy = app.joyTrg = 0;
					app.not_worp_dialog_flg ++;
				}else if( app.not_worp_dialog_flg == 3 ){
					app.joy = app.joyTrg = 0;
					app.not_worp_dialog_flg ++;
					if( japan )
						dialog( app, "この先は、物を持ち上げている状態では進めません！" );
					else
						dialog( app, "Must not be holding anything to proceed!" );
				}
			}else{
				app.not_worp_dialog_flg = 0;
			}
		}
		
		app.map_rewrite_flg = 1;
		
		// last_sepa_cnt and ply_next_pos_wait count down one per frame. Swap, separate and zoom
		// branches set them to block repeats for a few frames.
		if( app.last_sepa_cnt > 0 ) app.last_sepa_cnt --;
		if( app.ply_next_pos_wait > 0 ) app.ply_next_pos_wait --;
		
		// plyIdx is re-read from scr_hensu[1395] every frame, and every per-character array below
		// is indexed by it.
		app.plyIdx = (sbyte)app.scr_hensu[1395];
		
		// moveEnd keeps KEY_DIR_3 unless the slide path replaces it with the result of
		// mov_srp_chk.
		moveEnd = KEY_DIR_3;
		
		// ch is read only in the branch where thinking did not finish. There a value of 0 lets
		// select raise magTrg.
		int ch = app.town_in_flg;
		
		if( chk_ply_spc( app, app.plyIdx, 0 ) != 0 || chk_ply_spc( app, app.plyIdx, 4 ) != 0 ) ch = 1;
		
		if( move_play_chk(app, app.plyIdx) ) return 0;
		
		if( app.move_aft_eve != -1 && app.move_chr_cnt == 1 && app.scr_msg_wait == 3 ) return 0;
		
		if( app.scr_flg[59] != 0 ) app.scr_flg[59] = 0;
		// One-shot re-sync of now_hit_chr_num with the character under the player. If that
		// character is the warp character, the warp hit index is recorded and the search is
		// repeated through the sub search with an extra argument of 1. Only a non-negative result
		// is stored, and the flag is cleared either way.
		if( app.ply_atr_now_eve_set_flg ){
			int _idx = gctrl_chr_idx_search( app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4 );
			if( _idx == app.worp_chr_idx ){
				app.now_hit_worp_idx = (short)app.worp_hit_idx;
				_idx = gctrl_chr_idx_search_sub( app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4, 1 );
			}
			
			if( _idx >= 0 ){
				app.now_hit_chr_num = (short)_idx;
				app.makParCnt = 0;
			}
			app.ply_atr_now_eve_set_flg = false;
		}
		
		// While any airship target or vertical speed is pending, the player is steered
		// automatically, soft keys are switched off and the frame ends here.
		if( app.air_ship_addy != 0 || app.air_ship_obj_x != 0 || app.air_ship_obj_y != 0 ){
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;
			if( app.air_ship_obj_x != 0 ){
				// Moves toward the x target by KEY_DIR_3 per frame and snaps to it once within
				// KEY_DIR_3, then clears the target. A gap of 2*KEY_DIR_3+1 takes three frames.
				// Facing becomes 2 for leftward moves and 0 for rightward ones.
				vecx = app.air_ship_obj_x - app.gchr_x[app.plyIdx];
				vecy = vecx;
				moveSpd = KEY_DIR_3;
				
				if( vecy < 0 ){
					vecy *= -1;
					moveSpd *= -1;
					app.gchr_muki[app.plyIdx] = 2;
				}else if( vecy > 0 ) app.gchr_muki[app.plyIdx] = 0;
				
				if( vecy <= KEY_DIR_3 ){
					posX = app.air_ship_obj_x;
					app.air_ship_obj_x = 0;
				}else posX = app.gchr_x[app.plyIdx] + moveSpd;
				
				app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx] = (short)posX;
				// ply_fmov_x holds the same position scaled by 65536 (16 fractional bits) and must
				// be kept in step with gchr_x.
				app.ply_fmov_x[app.plyIdx] = posX * 65536;
			}
			
			if( app.air_ship_obj_y != 0 ){
				vecx = app.air_ship_obj_y - app.gchr_y[app.plyIdx];
				vecy = vecx;
				moveSpd = KEY_DIR_3;
				
				if( vecy < 0 ){
					vecy *= -1;
					moveSpd *= -1;
					// The y axis uses facing 1 for upward (negative) moves and 3 for downward
					// ones.
					app.gchr_muki[app.plyIdx] = 1;
				}else if( vecy > 0 ) app.gchr_muki[app.plyIdx] = 3;
				
				if( vecy <= KEY_DIR_3 ){
					posY = app.air_ship_obj_y;
					app.air_ship_obj_y = 0;
				}else posY = app.gchr_y[app.plyIdx] + moveSpd;
				
				app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx] = (short)posY;
				app.ply_fmov_y[app.plyIdx] = posY * 65536;
			}
			
			// The vertical offset changes only after both targets are reached; sio keeps the old
			// offset to detect the frame it leaves zero.
			if( app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0 ){
				sio = app.air_ship_ofy;
				app.air_ship_ofy += app.air_ship_addy;
				
				// At zero or below, the offset is clamped and airship_oriru_chk decides. A result
				// of 0 sets the speed to KEY_DIR_0 so the offset keeps changing. Any other result
				// stops the airship, starts script KEY_DIR_17, and copies the position into
				// scr_hensu[93], scr_hensu[94] and character slot 2 before BGM and encounter
				// setup.
				if( app.air_ship_ofy <= 0 ){
					app.air_ship_ofy = 0;
					int pl = airship_oriru_chk( app, 0 );

					if( pl == 0 ) app.air_ship_addy = KEY_DIR_0;
					else{
						app.air_ship_addy = 0;
						app.gchr_muki[app.plyIdx] = 3;
						app.scr_hensu[3] = KEY_DIR_17;
						app.scr_hensu[0] = 1;
						app.scr_hensu[93] = app.gchr_x[2] = app.gchr_x[app.plyIdx];
						app.scr_hensu[94] = app.gchr_y[2] = app.gchr_y[app.plyIdx];
						map_bgm_req_set(app);
						encounter_init(app);
						app.image_ptn[99] = KEY_DIR_17;
					}
				}else if( app.air_ship_ofy >= 96 ){
					app.air_ship_ofy = 96;
					app.air_ship_addy = 0;
				}else if( sio == 0 ){
					app.image_ptn[99] = KEY_DIR_16;
				}
			}
			
			return 0;
		}
		
		// Soft key mode returns to 2 when neither bit 10 nor bit 11 of the player's flags is set
		// and no auto-heal prompt is open.
		if( (app.gchr_flg[app.plyIdx] & (1 << 10 | 1 << 11)) == 0 && app.heal_auto_pha == 0 ){
			app.sftKeyChg = 2;
			app.sftKeyChg2 = 0;
			if( app.scr_flg[138] != 0 ) app.sftKeyChg2 = 5;
		}
		
		// -202L equals ~201L, so it matches any key bit except 1, 8, 64 and 128, which are the
		// four direction bits decoded further down. Such a key keeps its trigger for replay and
		// drops the queued touch destination.
		if( ((app.joy | app.joyTrg) & -202L) != 0L && GSYS.route_ctrl_init( 3 ) != 0 ){
			app.next_key_trg = app.joyTrg;
			ply_next_pos_init( app );
		}
		
		if( gctrl_gchr_think( app, app.plyIdx, 1 ) == 0 && app.gchr_hp[app.plyIdx] > 0 ){
			// The kept trigger is replayed as both held and triggered input for this frame, then
			// cleared to -1.
			if( app.next_key_trg != -1L ) app.joy = app.joyTrg = app.next_key_trg;
			app.next_key_trg = -1L;
			// scr_hensu[251] and scr_hensu[252] follow the player position only while
			// scr_hensu[299] is 0.
			if( app.scr_hensu[299] == 0 ){
				app.scr_hensu[251] = app.gchr_x[app.plyIdx];
				app.scr_hensu[252] = app.gchr_y[app.plyIdx];
			}
			
			if( app.ply_efe_cnt < 0 ){
				// Clears bits 6 and 7 (192), which the slide and partner-follow code set.
				app.gchr_flg[app.plyIdx] &= ~192;
			}
			
			app.scr_flg[10] = (sbyte)(1 + app.plyIdx);
			
			// ply_fal_flg is cleared every frame and only map_fal_chk can raise it again; 2 marks
			// the state that later blocks turning and touch actions.
			app.ply_fal_flg = 0;
			
			// iniMesFlg 1 starts script 4, and any other nonzero value starts script KEY_DIR_10
			// after eve_msg_go_chk; either way the frame ends here.
			if( app.iniMesFlg != 0 ){
				if( app.iniMesFlg == 1 ) app.scr_hensu[3] = 4;
				else {
					app.scr_hensu[3] = KEY_DIR_10;
					eve_msg_go_chk(app);
				}
				app.scr_hensu[0] = 1;
				app.iniMesFlg = 0;
				return 0;
			}
			
			if ( app.flo_idx_max > 0 && ply_status_chk(app, 2) ) {
				int idx = mov_flo_dis_chk( app, app.plyIdx, 0, 0 );
				if ( idx > 0 ) {
					key_chg = 1;
					app.sftKeyChg2 = 0;
				}
			}
			
			// When map_fal_chk raised ply_fal_flg, the state is upgraded to 2 and the
			// SYS_KEY_BUTTON_ON bit is set unless bit 2 is set. Otherwise a negative floor
			// distance raises srpFlgBk, which starts action 11 below.
			if( map_fal_chk( app, app.plyIdx ) != 0 ){
				if( app.ply_fal_flg != 0 ){
					app.ply_fal_flg = 2;
					
					if( (app.scr_hensu[1394] & 2) == 0 ) app.scr_hensu[1394] |= SYS_KEY_BUTTON_ON;
					
				}else if( mov_flo_dis_chk( app, app.plyIdx, 0, 0 ) < 0 ){
					srpFlgBk = 1;
				}
			}else if( app.ply_fal_flg != 0 || (app.ply_slw_cnt[app.plyIdx] <= 0 && app.scr_flg[KEY_DIR_5] != 0 )){
				// Snaps both coordinate pairs down to the KEY_DIR_3 grid. For example, x =
				// 3*KEY_DIR_3 + r becomes 3*KEY_DIR_3. C# % keeps the sign, so negative
				// coordinates move toward zero.
				posX = app.gchr_x[app.plyIdx] % KEY_DIR_3;
				posY = app.gchr_y[app.plyIdx] % KEY_DIR_3;
				
				if( posX != 0 ) app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx] -= (short)posX;
				if( posY != 0 ) app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx] -= (short)posY;
			}
			
			if( app.ply_slw_cnt[app.plyIdx] <= 0 && app.scr_flg[KEY_DIR_5] != 0 ) app.scr_flg[2] = 0;
			
			// Saves worpWalk before the step-end block decrements it.
			app.worpWalkOld = app.worpWalk;
			
			// The step-end block runs once per finished step: only when nothing is being pushed
			// and bit 4 of player_walk_end_flg is set, and it clears that flag. worpWalk drops by
			// one per step and is first capped at 2 when touch_mov_cel_chk reports a cell.
			if ( app.pshChr == -1 && ( app.player_walk_end_flg & 4) != 0) {
				if( app.worpWalk != 0 )
				{
					if( touch_mov_cel_chk( app, app.plyIdx, 0 ) != 0 && app.worpWalk > 2 ) app.worpWalk = 2;
					
					app.worpWalk --;
				}
				
				app.player_walk_end_flg = 0;
				if( app.gchr_hp[app.plyIdx] <= 0 ) return 0;
				app.worp_on_flg = 0;
				
				if( app.ms_lock_cnt > 0 ) talkId = -1;
				else{
					// Mode 0 looks for a character touched along the movement direction;
					// ms_lock_cnt suppresses the look-up entirely.
					talkId = talk_chk( app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 0 );
					
					if( talkId > 0 ){
						// Type 11 characters count only when scr_flg[KEY_DIR_25] is 2, and other
						// types only when it is not 2; move type KEY_DIR_5 never counts.
						if( app.scr_flg[KEY_DIR_25] != 2 && app.gchr_char_type[talkId] == 11 ) talkId = -1;
						else if( app.scr_flg[KEY_DIR_25] == 2 && app.gchr_char_type[talkId] != 11 ) talkId = -1;
						else if( app.gchr_move_type[talkId] == KEY_DIR_5 ) talkId = -1;
					}
				}
				
				// now_hit_chr_num remembers the character already stood on, so it does not fire
				// again until the player steps off it. The warp character is tracked separately by
				// comparing now_hit_worp_idx with worp_hit_idx, and both records are dropped once
				// the touch changes.
				int atkHitChrId = talkId;
				
				if( talkId == app.worp_chr_idx ){
					if( app.now_hit_worp_idx == app.worp_hit_idx ) talkId = -1;
				}else if( atkHitChrId < 0 || atkHitChrId != app.now_hit_chr_num ){
					app.now_hit_worp_idx = -1;
				}
				
				if( talkId == app.now_hit_chr_num ) talkId = -1;
				else if( atkHitChrId >= 0 && atkHitChrId == app.worp_chr_idx && app.now_hit_worp_idx == app.worp_hit_idx ){
				}else app.now_hit_chr_num = -1;
				
				// bk_talk_id blocks re-firing the same touch on consecutive steps. No touch clears
				// it, and a repeat or a match from swt_on_off_chr_chk is dropped after
				// scr_move_flg is set to 4.
				if( talkId < 0 ){
					app.bk_talk_id = talkId;
					app.makParCnt = 0;
				}else{
					app.scr_move_flg = 4;
					
					if( talkId == app.bk_talk_id || swt_on_off_chr_chk( app, talkId, app.bk_talk_id ) != 0 ) talkId = -1;
				}
				
				if( talkId != -1 && talkId != app.bk_talk_id ){
					app.bk_talk_id = talkId;
					
					// Move type 5 without image 8 never starts a script; it only sets
					// flo_ply_sub_flg to 2 when that character has speed. map_floor_chk mode 2
					// also blocks the touch.
					if( ( app.gchr_move_type[talkId] == 5 && app.gchr_image_num[talkId] != 8 ) ){
						if( app.gchr_spd[talkId] > 0 ) app.flo_ply_sub_flg = 2;
						
						talkId = app.bk_talk_id = -1;
					}else if( map_floor_chk( app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 2 ) != 0 ){
						talkId = app.bk_talk_id = -1;
					}else{
						app.scr_hensu[11] = (short)app.plyIdx;
						// Move type KEY_DIR_4 characters go to script 58 with their index in
						// scr_hensu[10]; others run through Scr_event_go_chk, and a refusal clears
						// the touch.
						if( app.gchr_move_type[talkId] == KEY_DIR_4 ){
							app.scr_hensu[10] = (short)talkId;
							app.scr_hensu[3] = 58;
							app.scr_hensu[0] = 1;
						}else if( Scr_event_go_chk( app, (short)talkId ) ){
							app.msg_next_lock = 1;
							app.ply_plt_cnt = 0;
							app.map_name_pha = 0;
							// The pull-in request is skipped for the warp character.
							if( talkId != app.worp_chr_idx ) scr_eve_move_suikomi_req( app, talkId, app.plyIdx );
						}else talkId = app.bk_talk_id = -1;
					}
				}else if( app.ply_fal_flg == 2 ){
					// Starts action 9 when scr_hensu[1394] masked by 5 is exactly 4, or when bit 8
					// is set; talkId -2 then suppresses the talk scan.
					if( (app.scr_hensu[1394] & 5) == 4 || (app.scr_hensu[1394] & 8) != 0 ){
						ply_act_init( app, app.plyIdx, 9 );
						talkId = -2;
					}
				}else{
					// Mode 3 returns an attribute value, and chkPt is compared against the
					// atrWlk[3] and atrWlk[5] upper bounds. The atrWlk[3] range starts action 11,
					// or action 9 in fall state 1 under the carry test, and the atrWlk[5] range
					// sets a slip key unless spike_chk holds.
					chkPt = talk_chk( app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 3 );
					app.gchr_flg[app.plyIdx] &= ~(1 << 15);
					
					if( chkPt >= 0 ){
						if( app.atrWlk[3] > 0 && chkPt <= app.atrWlk[3] ){
							if( app.ply_fal_flg == 1 ){
								if( (app.scr_hensu[1394] & 5) == 4 || (app.scr_hensu[1394] & 8) != 0 ){
									ply_act_init( app, app.plyIdx, 9 );
									talkId = -2;
								}
							}else{
								ply_act_init( app, app.plyIdx, 11 );
								talkId = -2;
							}
						}else if( app.atrWlk[5] > 0 && chkPt <= app.atrWlk[5] ){
							if( spike_chk( app ) == false ) srip_spc_key_set( app );
						}
					}
					
					// An encounter is checked only when no action was started.
					if( app.ply_act_flg == -1 ) encounter_chk( app );
				}
				
				// Every fifth finished step resets the special key state with mode 2: counts 1 to
				// 4 pass, and 5 triggers and restarts.
				app.not_srip_cnt ++;
				if( app.not_srip_cnt > 4 ){
					app.not_srip_cnt = 0;
					spc_key_set( app, 0L, 0, 2 );
				}
				
				// The cobweb timer is checked at the centre of the attribute box: x plus half the
				// width, y plus half the height.
				int ssx = app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2;
				int ssy = app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2;
				cobweb_timer_chk( app,  ssx, ssy );
				boots_ctrl(app);
			}
			
			// Tracking mode runs ply_trace unless bit KEY_DIR_20 is also set, and it skips talk
			// and input for this frame.
			if( (app.scr_hensu[1394] & KEY_DIR_SHARP) != 0 || app.ply_sub_jmp_flg != 0 ){
				if( (app.scr_hensu[1394] & KEY_DIR_20) == 0 ){
					ply_trace(app);
					app.ply_buf_chk = 0;
				}
			}else if( srpFlgBk != 0 ){
				app.chr_eve_pos_x = app.gchr_x[app.plyIdx];
				app.chr_eve_pos_y = app.gchr_y[app.plyIdx];
				ply_act_init( app, app.plyIdx, 11 );
			}else if( talkId == -1 && app.map_effect_mode == 0 ){
				// Releases the previous talk partner before scanning again.
				if( app.gchr_talk_id != -1 ){
					app.gchr_talk_flg[app.gchr_talk_id] = -1;
					app.gchr_talk_id = -1;
				}

				// Mode 1 scans along the movement direction first, then along the facing direction
				// when ply_srp_cnt is 0.
				talkId = talk_chk( app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 1 );
				
				if( app.ply_srp_cnt == 0 && talkId == -1 ){
					talkId = talk_chk( app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1 );
				}
				
				if( talkId == -1 ){
					// The ship button gets the mode SYS_KEY_BUTTON_ON result when no talk target
					// was found.
					ship_btn_ctrl( app, talk_chk( app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON ) );
				}else{
					ship_btn_ctrl( app, talkId );
				}

				// && binds tighter than ||, so input is read when the think count is 0, or when
				// tnk_act_chk passes while nothing is being pushed.
				if( app.gchr_think_cnt[app.plyIdx] == 0 || tnk_act_chk(app, app.plyIdx) && app.pshChr == -1 ){
					// During a move loop with a message wait of 3, select ends the loop only if
					// the touched character is that loop's character.
					if( app.move_lop_chr >= 0 && app.scr_msg_wait == 3 && (app.joyTrg & _KEY_DIR_SELECT) != 0L ){
						talkId = chr_touch_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx] );
						
						if( talkId == app.move_lop_chr ) move_lop_end_set( app, app.move_lop_chr );
						
						app.genFlg = 0;
					}else if( app.scr_msg_wait == 0 && app.play_lock_cnt == 0 
						&& mapSkipFlg == 0 && app.ply_efe_cnt < 0 && mapReSetFlg == 0 ){
						// 1225L covers the direction bits 1, 8, 64 and 128 plus 1024; zoom is
						// handled only when none of these is held.
						if( (app.joy & 1225L) == 0L && app.heal_auto_pha == 0 ){
							// zoomMin is the zoom floor: index 10 gives 0.5, and any other index
							// gives 1 - index*0.05, so 4 gives 0.8.
							int zoomIdx = map_zoom_limit_chk( app );
							
							if( zoomIdx == 10 ) zoomMin = 0.5f;
							else zoomMin = 1.0f - zoomIdx * 0.05f;
							
							// Pinch flag 3 zooms in and 2 zooms out. Steps are 0.1 at or above 1
							// and 0.05 below, in range zoomMin..2, and values inside (0.99, 1.05)
							// snap to 1 and set zoom_normal_flg. For example, 0.95 zoomed in
							// becomes about 1.0 and snaps.
							if( app.sys_save[KEY_DIR_18] == 0 && zoom_up_flg == 0 && zoom_down_flg == 0 ){
								if( pinch_flg == 3 ){
									if( layer_zoom[1] >= 1 ) layer_zoom[1] += .1f;
									else layer_zoom[1] += .05f;
									
									if( layer_zoom[1] > 2 ) layer_zoom[1] = 2;
									if( layer_zoom[1] > 0.99f && layer_zoom[1] < 1.05f ){
										layer_zoom[1] = 1;
										zoom_normal_flg = 1;
									}
									
									app.ply_next_pos_wait = 5;
								} else if( pinch_flg == 2 ) {
									if( layer_zoom[1] > 1 ) layer_zoom[1] -= .1f;
									else layer_zoom[1] -= 0.05f;
									
									if( layer_zoom[1] < zoomMin ) layer_zoom[1] = zoomMin;
									if( layer_zoom[1] > 0.99f && layer_zoom[1] < 1.05f ){
										layer_zoom[1] = 1;
										zoom_normal_flg = 1;
									}
									
									app.ply_next_pos_wait = 5;
								}
								
								// A pinch drops any queued touch destination.
								if( pinch_flg != 0 && (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1) ){
									ply_next_pos_init( app );
								}
							}else if( (app.joyCnt & _KEY_DIR_0) != 0L || (zoom_up_flg & 1) != 0 ){
								if( layer_zoom[1] >= 1 ) layer_zoom[1] += .1f;
								else layer_zoom[1] += .05f;
								
								if( layer_zoom[1] > 2 ) layer_zoom[1] = 2;
								if( layer_zoom[1] > 0.99f && layer_zoom[1] < 1.05f ){
									layer_zoom[1] = 1;
									zoom_normal_flg = 1;
								}
							}else if( (app.joyCnt & _KEY_DIR_1) != 0L || (zoom_down_flg & 1) != 0 ){
								if( layer_zoom[1] > 1 ) layer_zoom[1] -= .1f;
								else layer_zoom[1] -= 0.05f;
								
								if( layer_zoom[1] < zoomMin ) layer_zoom[1] = zoomMin;
								if( layer_zoom[1] > 0.99f && layer_zoom[1] < 1.05f ){
									layer_zoom[1] = 1;
									zoom_normal_flg = 1;
								}
							}
						}
						
						shared_data.sys_window_flg |= KEY_DIR_4;
						
						// When the timer ran more than one ahead of the value stored here last
						// time, it gets one extra tick. For example, old 10 and now 12 gives 13.
						vecy = (int)(game_synch_timer - game_synch_timer_old);
						if( vecy > 1 ) game_synch_timer ++;
						
						game_synch_timer_old = game_synch_timer;
						
						app.genFlg = 0;
						// For character 1, a trigger on bit 24 or 25 becomes _KEY_DIR_17 and
						// resets ply_nor_skill_button.
						if( app.plyIdx == 1 && (app.joyTrg & (1L << 25 | 1L << 24) ) != 0L && app.move_add_lock == 0 ){
							app.ply_nor_skill_button = 0;
							app.joyTrg |= _KEY_DIR_17;
						}
						
						// Bit 24 (16777216) becomes a long press: it is masked out while held, and
						// after KEY_DIR_8 frames bit 22 (4194304) is raised once. Letting go
						// earlier, or where no long press is raised, gives bit 24 back as a tap, for player 0 only. 50331648 is bits
						// 24 and 25 together.
						if( app.sys_save[KEY_DIR_1] == 0 ){
							if( (app.joy & 16777216L) != 0L || (app.joyTrg & 16777216L) != 0L
								|| (app.joyAddTrg & 16777216L) != 0L || (app.joyAdd & 16777216L) != 0L ){
								app.joy &= ~50331648L;
								app.joyTrg &= ~50331648L;
								app.joyAddTrg &= ~50331648L;
								app.joyAdd &= ~50331648L;
								if( app.ply_up_cnt < KEY_DIR_8 ){
									app.ply_up_cnt ++;
									if( app.ply_up_cnt == KEY_DIR_8 && app.scr_flg[KEY_DIR_25] == 0 ){
										app.joy |= 4194304L;
										app.joyTrg |= 4194304L;
										app.joyAddTrg |= 4194304L;
										app.joyAdd |= 4194304L;
									}
								}
							}else if( app.ply_up_cnt > 0 ){
								if( app.plyIdx == 0 && (app.ply_up_cnt < KEY_DIR_8 || app.scr_flg[KEY_DIR_25] != 0) ){
									app.joyTrg |= 16777216L;
									app.joy |= 16777216L;
								}
								app.ply_up_cnt = 0;
							}
						}else{
							// With sys_save[KEY_DIR_1] set there is no long-press timing: bit 24
							// is always stripped, a bit 25 trigger raises bit 24, and otherwise a
							// _KEY_DIR_14 trigger raises bit 22, in all four input words.
							app.joy &= ~16777216L;
							app.joyTrg &= ~16777216L;
							app.joyAddTrg &= ~16777216L;
							app.joyAdd &= ~16777216L;
							if( (app.joyTrg & 33554432L) != 0L ){
								app.joy |= 16777216L;
								app.joyTrg |= 16777216L;
								app.joyAddTrg |= 16777216L;
								app.joyAdd |= 16777216L;
							}else if( (app.joyTrg & _KEY_DIR_14) != 0L ){
								app.joy |= 4194304L;
								app.joyTrg |= 4194304L;
								app.joyAddTrg |= 4194304L;
								app.joyAdd |= 4194304L;
							}
						}
						
						// For character 0, select with the KEY_DIR_0 bit of scr_hensu[1394] set is
						// turned into a bit 24 trigger.
						if( app.plyIdx == 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0L && ( app.scr_hensu[1394] & KEY_DIR_0 ) != 0 ){
							app.joyTrg &= ~1024L;
							app.joyTrg |= 16777216L;
						}
						
						
						// Strips the 141557760L bits that the swap branch reads and holds
						// chg_not_cnt at 5. These bits stay stripped for this frame and the next
						// four, since the counter drops to 4 here and reaches 0 four frames later.
						if( (app.scr_hensu[1394] & 76) != 0 || app.ply_act_flg == 3 || app.ply_act_flg == 2 || app.scr_flg[1652] != 0 ){
							app.joyTrg &= ~141557760L;
							app.joyAddTrg &= ~141557760L;
							app.joyAdd &= ~141557760L;
							app.chg_not_cnt = 5;
						}
						
						if( app.chg_not_cnt > 0 ) {
							app.joyTrg &= ~141557760L;
							app.joyAddTrg &= ~141557760L;
							app.joyAdd &= ~141557760L;
						}
						
						if( app.chg_not_cnt > 0 ) app.chg_not_cnt --;
						
						if( app.movKey == 0 && app.worpWalk == 0  && (app.joy & DEF_KEY_MOVE) == 0L )
							shared_data.menuKeyChk = _KEY_DIR_SOFT1;
						
						// While zoomed, any 49920L trigger resets the zoom effect and is consumed.
						if( layer_zoom[1] != 1 && (app.joyTrg & 49920L) != 0L ){
							efe_set( app, KEY_DIR_9, 3, 100, 0, 0 );
							pinch_flg = 0;
							app.joyTrg &= ~49920L;
						}
						
						// Auto-heal prompt: bits 6 or 7 toggle selAsk between 0 and 1, since +
						// binds before &. Confirm with the yes choice, or with _KEY_DIR_4, calls
						// hp_auto_heal, and a result of 1 or 2 moves to phase 3 or 4, anything
						// else to 2. SOFT1, a confirm outside phase 1, or the _KEY_DIR_5 trigger
						// in phase 1 closes the prompt.
						if( app.heal_auto_pha != 0 ){
							if( (app.joyCnt & (1 << 7 | 1 << 6)) != 0L ){
								snd_req_sub( app, KEY_DIR_1, 1);
								app.selAsk = app.selAsk + 1 & 1;
							}else if( (app.joyTrg & 66816L) != 0L ){
								if( (app.joyTrg & _KEY_DIR_SOFT1) == 0L && app.heal_auto_pha == 1 ){
									snd_req_sub( app, 14, 1 );
									if( (app.joyTrg & _KEY_DIR_4) != 0L || app.selAsk == 0 ){
										i = hp_auto_heal( app );
										app.heal_auto_pha = 2;
										if( i == 1 ){
											app.heal_auto_pha = 3;
										}else if( i == 2 ){
											app.heal_auto_pha = 4;
										}
									}else app.heal_auto_pha = 0;
								}else{
									snd_req_sub( app, KEY_DIR_3, 1 );
									app.heal_auto_pha = 0;
								}
							}else if( app.heal_auto_pha == 1 && (app.joyTrg & _KEY_DIR_5) != 0L ){
								snd_req_sub( app, 14, 1 );
								app.heal_auto_pha = 0;
							}
							
							// Closing the prompt restores the soft keys and holds touch movement
							// for 5 frames.
							if( app.heal_auto_pha == 0 ){
								app.sftKeyChg = 2;
								if( app.scr_flg[138] != 0 ) app.sftKeyChg2 = 5;
								app.ply_next_pos_wait = 5;
							}
						}else if( app.movKey == 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0L ){
							snd_req_sub( app, 14, 1 );
							app.mnuFlg = KEY_DIR_20;
							app.sftKeyChg2 = 0;
							app.sftKeyChg = 0;
							app.scr_hensu[7] = 1;
							app.selMnu = 0;
							sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
							app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
							app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
							app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
							app.cur_col = 0;
							app.show_stat_sel = 0;
							app.show_chr = 0;
							app.show_skill_flg = 0;
							app.show_chr_sel = 0;
							app.sub_menu_flg = 0;
							app.item_chg_flg = 0;
							app.player_max = (sbyte)player_num_get( app );
							app.map_name_pha = 0;
							app.show_item_sel = 0;
							app.show_quest_sel = 0;
							app.menu_act_time = -15;
							// Stagger delays mirror around the middle: entries 0..4 get 10, 8, 6,
							// 4, 2 and entries 9..5 get 10, 8, 6, 4, 2.
							for( i = 0 ; i < 5 ; i ++ ){
								app.menu_move_time[i] = 10 - i * 2;
							}
							for( i = 9 ; i >= 5 ; i -- ){
								app.menu_move_time[i] = 10 - ( 9 - i ) * 2;
							}
							app.sub_cock_draw_cancel_flg = 0;
							app.menu_title = "MENU";
							shared_data.key_spr_not_draw = 1;
							cock_half_wait_init(app);
							ply_next_pos_init( app );
							sp_chr_save( app, app.scr_hensu[299], app.scr_hensu[300] );
						}else if( app.movKey == 0 && (app.joyTrg & _KEY_DIR_2) != 0L ){
							if( app.scr_flg[KEY_DIR_3] == 0 && app.scr_hensu[261] == 0 && app.btl_jump == 0 ){
								snd_req_sub( app, 14, 1 );
								app.mnuFlg = KEY_DIR_SHARP;
								app.sftKeyChg2 = 0;
								app.scr_hensu[7] = 1;
								
								app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
								app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
								app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
								
								app.selMnu = 9;
								app.selSys = 0;
								app.player_max = (sbyte)player_num_get(app);
								app.map_name_pha = 0;
								app.itemIdxSta = 0;
								app.itemIdx = 0;
								app.show_stat_sel = 0;
								app.show_chr = 0;
								app.selGrp = 0;
								app.selCurPos = -1;
								app.selCurSubPos = -1;
								app.item_use_mode = 0;
								app.use_item_num = -1;
								app.use_item_chr = -1;
								app.selEqu = 0;
								app.selUse = 0;
								app.selSubMnu = 0;
								app.menu_act_time = -1;
								app.sub_cock_draw_cancel_flg = 0;
								app.scut_save_flg = 1;
								shared_data.key_spr_not_draw = 1;
								cock_half_wait_init(app);
								ply_next_pos_init(app);
								menu_save_init(app);
								app.sftKeyChg = 0;
							}
						}else if( app.movKey == 0 && app.sys_save[KEY_DIR_17] != 0
								 && ( (app.joy & _KEY_DIR_3) != 0L || UnityEngine.Input.GetKeyDown((UnityEngine.KeyCode)KEY_DIR_7) ) )
						{
							// Holding the heal key without a fresh trigger still takes this branch
							// and blocks the branches below; only a trigger while no prompt is
							// open opens it.
							if( (app.joyTrg & _KEY_DIR_3) != 0L 
								|| UnityEngine.Input.GetKeyDown((UnityEngine.KeyCode)KEY_DIR_7) )
							{
								if( app.heal_auto_pha == 0 ){
									snd_req_sub( app, 14, 1 );
									app.heal_auto_pha = 1;
									app.selAsk = 0;
									ply_next_pos_init(app);
									app.sftKeyChg = 3;
									app.sftKeyChg2 = 0;
									app.map_name_pha = 0;
								}
							}
						}
						else if( app.movKey == 0 && (app.joy & _KEY_DIR_21) != 0L ){
							// Holding _KEY_DIR_21 also blocks the branches below, and its trigger
							// drops the queued touch destination.
							if( (app.joyTrg & _KEY_DIR_21) != 0L )
							{
								ply_next_pos_init(app);
							}
						}
						else if( app.movKey == 0 && (app.scr_hensu[1394] & 1) == 0 && app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2 && app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2 && app.ply_fal_flg != 2 && app.last_sepa_cnt == 0
								&& ( ( app.joyAddTrg | app.joyAdd ) & 4194304L ) == 4194304L ){
							// Long press (bit 22) toggles bit 2 of scr_hensu[1394]. When set and
							// the partner is closer than 60, the bit is cleared and the buffer
							// reset. When clear, action 8 starts and the partner faces 3. When set
							// at distance 60 or more, only the key flags change. last_sepa_cnt 7
							// blocks a repeat.
							if( ( app.scr_hensu[1394] & 2 ) != 0 && chr_dis_get( app, app.plyIdx, app.ply_sub_num, 0 ) < 60 ){
								app.scr_hensu[1394] &= ~2;
								app.ply_sub_mov_flg = 0;
								ply_buf_chg( app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], 0 );
								app.last_sepa_cnt = 7;
								snd_req_sub( app, 14, 1 );
							}else if( (app.scr_hensu[1394] & 2) == 0 ){
								ply_act_init( app, app.plyIdx, 8 );
								app.gchr_muki[app.ply_sub_num] = 3;
								app.last_sepa_cnt = 7;
								snd_req_sub( app, 14, 1 );
							}
							
							app.chg_key_flg = 0L;
							app.chg_key_flgw = 7L;
						}
						else if( app.movKey == 0 && (app.joyTrg & _KEY_DIR_MENU) != 0L ){
							// Opens magic selection and clears bit 4 of sys_window_flg.
							snd_req_sub( app, KEY_DIR_1, 1);
							app.magSelFlg = 1;
							ply_efe_draw_clr(app);
							app.map_name_pha = 0;
							app.sftKeyChg = 3;
							app.sftKeyChg2 = 0;
							shared_data._selNum = -1;
							shared_data.syswindow_key_on_wait = 1;
							shared_data.sys_window_flg &= ~(1 << 4);
						}else if( app.movKey == 0 && (app.joyTrg & 512L) != 0L ){
							// Starts effect 14 with KEY_DIR_28 as the phase to run after it,
							// keeping the current gamPha in bk_gamPha.
							snd_req_sub( app, 14, 1 );
							efe_set( app, 14, 5, 0, 0, 0 );
							app.efe_end_next_pha = KEY_DIR_28;
							app.bk_gamPha = app.gamPha;
						}else{
							
							// The masked add-trigger must equal exactly one of the three swap
							// constants, so a combination of them is ignored. Walking to a warp or
							// a recent swap blocks the swap.
							if( app.movKey == 0 && ( app.worpWalk == 0 && app.last_sepa_cnt == 0 )
								&& ( ( app.joyAddTrg & 141557760L ) == _KEY_DIR_8 
								|| ( app.joyAddTrg & 141557760L ) == _KEY_DIR_9
								|| ( app.joyAddTrg & 141557760L ) == _KEY_DIR_15 ) ){
								app.chg_key_flg = 0L;
								app.chg_key_flgw = 5L;
								if( (app.scr_hensu[1394] & USER_KEY_BUTTON_MAX) == 0 && app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2 && app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2 && app.scr_flg[1652] == 0 ){
									// A bit 22 trigger under the carry test starts action 9
									// instead, unless a floor was found this frame, and all input
									// words are zeroed.
									if( (app.joyTrg & 4194304L) != 0L
										&& ( (app.scr_hensu[1394] & 5) == 4 || (app.scr_hensu[1394] & 8) != 0 ) ){
										if( key_chg == 0 ){
											app.last_sepa_cnt = 6;
											ply_act_init( app, app.plyIdx, 9 );
											snd_req_sub( app, 14, 1);
											app.joyTrg = app.joy = app.joyAdd = app.joyAddTrg = 0L;
										}
									}else if( (app.scr_hensu[1394] & 1) == 0 ){
										// The precedence reads: character 0 with _KEY_DIR_9, or
										// character 1 with _KEY_DIR_8, or _KEY_DIR_15 for either.
										// When continue_flg is 2, no save is made and the lock is
										// KEY_DIR_8 instead of 6.
										if( app.plyIdx == 0 && (app.joyAddTrg & _KEY_DIR_9) != 0L || ( app.plyIdx == 1 && (app.joyAddTrg & _KEY_DIR_8) != 0L || (app.joyAddTrg & _KEY_DIR_15) != 0L ) ){
											app.last_sepa_cnt = 6;
											ply_main_chg( app );
											if( app.continue_flg != 2 ) sp_chr_save( app, app.scr_hensu[299], app.scr_hensu[300] );
											else app.last_sepa_cnt = KEY_DIR_8;
											app.joyTrg = app.joy = app.joyAdd = app.joyAddTrg = 0L;
											snd_req_sub( app, 14, 1);
											retAry = 10;
										}
									}
								}
							} else if( app.movKey == 0 && ( (app.joyTrg & 587202560L) != 0L || (app.joy & _KEY_DIR_SELECT) != 0L || ( app.ply_next_talk_id != -1 && app.ply_next_talk_id == talkId && app.gchr_x[app.plyIdx] % 60 == 0 && app.gchr_y[app.plyIdx] % 60 == 0 ) || app.magTrg != 0 || app.mag_atk_cnt != 0 ) ){
								// While zoomed, the press resets the zoom instead of acting.
								if( layer_zoom[1] != 1.0f ){
									efe_set( app, KEY_DIR_9, 3, 100, 0, 0 );
									pinch_flg = 0;
									if( app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1 ) ply_next_pos_init( app ); 
								}else{
									doorsFlg = false;
									app.genFlg = 1;
									app.chg_key_flg = 0L;
									app.chg_key_flgw = 5L;
									
									if( (app.joyTrg & 16777216L) != 0L ){
										if( talkId != -1 && app.plyIdx == 0 ){
											// A bit 24 trigger by character 0 picks the touched
											// character as the lift target when its type is 3 or
											// 8, or type 1 with flag bit 8 clear and dmg -1, and
											// weight % 10 is above 0. So weight 23 qualifies and
											// weight 20 does not.
											if( app.gchr_char_type[talkId] == 3 || app.gchr_char_type[talkId] == 8 || (app.gchr_char_type[talkId] == 1 && (app.gchr_flg[talkId] & 8) == 0 && app.gchr_dmg[talkId] == -1) ){
												if( app.gchr_weight[talkId] % 10 > 0 ){
													touchChrIdx = talkId;
													doorsFlg = false;
												}
											}
										}
									}else if( (app.joyTrg & _KEY_DIR_SELECT) != 0L || ( app.ply_next_talk_id != -1 && app.ply_next_talk_id == talkId ) ){
										// Talking needs scr_flg[KEY_DIR_25] to be 0; a started
										// event clears genFlg so the player does not move this
										// frame.
										if( talkId != -1 && app.scr_flg[KEY_DIR_25] == 0 ){
											app.scr_hensu[11] = (short)app.plyIdx;
											doorsFlg = Scr_event_go_chk( app, (short)talkId );
											if( doorsFlg ){
												app.genFlg = 0;
												app.gchr_talk_id = talkId;
												app.gchr_talk_flg[talkId] = (sbyte)talk_dir_chk( app, talkId, app.plyIdx );
												if( app.gchr_talk_flg[talkId] != -1 ){
													// The player faces opposite the partner: (d + 2) & 3
													// maps 0→2, 1→3, 2→0 and 3→1. With no direction from
													// talk_dir_chk, the player turns toward the partner
													// only when movement and facing differ.
													app.gchr_muki[app.plyIdx] = (sbyte)(app.gchr_talk_flg[talkId] + 2 & 3);
												}else{
													if( app.gchr_move_muki[app.plyIdx] != app.gchr_muki[app.plyIdx] ){
														moveSta = move_muki_get( app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[talkId], app.gchr_y[talkId] );
														app.gchr_move_muki[app.plyIdx] = app.gchr_muki[app.plyIdx] = (sbyte)moveSta;
													}
												}
												app.map_name_pha = 0;
											}
										}else if( app.scr_hensu[299] == 0 ){
											if( app.scr_flg[KEY_DIR_25] == 0 ){
												talkId = talk_chk( app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON );
												
												if( talkId == 2 && app.scr_flg[58] != 0 ){
													app.scr_hensu[3] = KEY_DIR_16;
													app.scr_hensu[0] = 1;
													app.air_ship_ofy = 0;
													app.air_ship_addy = KEY_DIR_0;
													bgm_req( app, 7 );
												}
											}else if( app.scr_flg[KEY_DIR_25] == 1 ){
												if( ship_oriru_chk( app ) != 0 ){
													app.scr_hensu[3] = KEY_DIR_15;
													app.scr_hensu[0] = 1;
													app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[app.plyIdx];
													app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[app.plyIdx];
												}
											}else if( app.scr_flg[KEY_DIR_25] == 2 ){
												airship_ori_pos_hosei( app );
												app.air_ship_addy = -12;
											}
										}
									}
									
									// ply_act_num overrides the lift target, and ply_sub_num is
									// the fallback when none was picked. A bit 24 trigger from a
									// character other than 1, with no magic attack running, then
									// starts whatever positive action ply_act_chk returns.
									if( !doorsFlg && app.ply_fal_flg != 2 ){
										if( app.ply_act_num > 0 ) touchChrIdx = app.ply_act_num;
										else if( touchChrIdx < 0 ){
											touchChrIdx = app.ply_sub_num;
										}
										
										if( ( app.joyTrg & 16777216L ) != 0L && app.plyIdx != 1 && app.mag_atk_cnt == 0 ){
											if( (i = ply_act_chk( app, touchChrIdx )) > 0 ){
												ply_act_init( app, touchChrIdx, i );
											}
										}
										app.spCnt = 0;
									}
								}
								
							}else if( (app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) == 0 ){
								// With no button action and the move-end bit clear, movement runs
								// and a pending quick save is written once.
								app.genFlg = 1;
								if( app.q_save_flg ){
									q_save( app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx] );
									app.q_save_flg = false;
								}
							}
						}
					}else{
						// Blocked input still runs movement. The quick save waits while bits 10 or
						// 11 (3072) are set, while locked, during map skip or reset, or while
						// movKey is set.
						app.genFlg = 1;
						if( (app.gchr_flg[app.plyIdx] & 3072) != 0 || app.play_lock_cnt != 0 ){
							
						}else if( mapSkipFlg != 0 && app.ply_srp_cnt > 0 ){
							
						}else if( mapReSetFlg != 0 ){
							
						}else if( app.movKey != 0 || !app.q_save_flg ){
							
						}else{
							q_save( app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx] );
							app.q_save_flg = false;
						}
					}
					
					
					if( app.genFlg == 1 ){
						app.gchr_think_cnt[app.plyIdx] = 0;
						moveSta = -1;
						moveSpd = KEY_DIR_3;
						
						// Speed doubles unless bits 2 and 128 are both set, and only with no warp
						// walk, no script lock, nothing pushed and speed_max_chk passing.
						if( ( app.scr_hensu[1394] & 2 ) == 0 || ( app.scr_hensu[1394] & 128 ) == 0 ){
							if( app.worpWalk == 0 && !Scr_lock_chk(app) && app.pshChr == -1 && speed_max_chk( app ) != 0 )
								moveSpd *= 2;
						}
						
						// Any vehicle flag sets speed KEY_DIR_18, except a low byte of 1, which
						// keeps KEY_DIR_3.
						if( app.scr_flg[KEY_DIR_25] != 0 ){
							moveSpd = KEY_DIR_18;
							if( (app.sys_save[KEY_DIR_12] & KEY_DIR_3) != 0 ) moveSpd = KEY_DIR_18;
							if( (app.scr_flg[KEY_DIR_25] & 0xFF) == 1 ) moveSpd = KEY_DIR_3;
						}
						
						if( mapSkipFlg == 0 ) app.ply_srp_cnt = 0;
						
						// A warp walk moves in the current facing regardless of input and holds
						// joy_wait at 3 or more.
						if( app.worpWalk != 0 ){
							moveSta = app.gchr_muki[app.plyIdx];
							
							if( app.joy_wait < 3 ) app.joy_wait = 3;
						}else if( app.play_lock_cnt == 0 ){
							if( mapSkipFlg != 0 && app.ply_srp_cnt > 0 ){
								
							}else if( mapReSetFlg != 0 ){
								
							}else if( app.movKey != 0 
									 || (app.joy & 13312L) != 0L ) {
								
							}else if( pinch_flg != 0 ){
								
							}else{
								app.itemIdx = app.itemIdxSta = 0;
								app.player_walk_end_flg_bk = 0;
								chk_ply_spc_ctrl(app);
								
								shared_data.sys_window_flg |= KEY_DIR_4;
								
								if( app.sys_save[KEY_DIR_16] != 0 ){
									// New direction bits are those held now but not last frame:
									// (joy ^ old) & joy. For example, old 1 and joy 1|64 give 64.
									// The touch path then converts touch input into key bits.
									vecx = (int) ( (app.joy ^ app.mov_joy_old) & app.joy  & DEF_KEY_MOVE );
								}else{
									vecx = (int) ( (app.joy ^ app.mov_joy_old) & app.joy  & DEF_KEY_MOVE );
									touch_pos_chg_key( app, ref vecx, moveSpd );
								}
								
								// While zoomed, any move input resets the zoom and is discarded.
								if( ( vecx != 0 || ( app.sys_save[KEY_DIR_16] == 0 && touch_pos_x[0] != -1 ) ) && layer_zoom[1] != 1.0f ){
									app.joy = 0L;
									efe_set(app, KEY_DIR_9, 3, 100, 0, 0 );
									pinch_flg = 0;
									if( app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1 ) ply_next_pos_init( app );
								}else if( (vecx & DEF_KEY_MOVE) == 0L && (app.joy & DEF_KEY_MOVE) != 0L && (app.mov_joy_old & DEF_KEY_MOVE) == ( app.joy & DEF_KEY_MOVE ) ){
									moveSta = app.mov_vec;
								}else{
									// posX is the bits held continuously plus the new ones, and
									// pairs give diagonals: 128+1→5, 128+8→6, 64+1→4, 64+8→7.
									// Otherwise a single new bit gives 128→2, 64→0, 1→1, 8→3. For
									// example, 64 held plus a new 1 gives 65, which is 4.
									posX = (int)( ( (app.mov_joy_old & app.joy) | vecx) & DEF_KEY_MOVE );
									
									if( (posX & 128) != 0 && (posX & 1) != 0 ) moveSta = 5;
									else if( (posX & 128) != 0 && (posX & 8) != 0 ) moveSta = 6;
									else if( (posX & 64) != 0 && (posX & 1) != 0 ) moveSta = 4;
									else if( (posX & 64) != 0 && (posX & 8) != 0 ) moveSta = 7;
									else if( (vecx & 128) != 0 ) moveSta = 2;
									else if( (vecx & 64) != 0 ) moveSta = 0;
									else if( (vecx & 1) != 0 ) moveSta = 1;
									else if( (vecx & 8) != 0 ) moveSta = 3;
									
									// Quick-save throttle: each moving frame counts
									// game_q_save_flg up and sets the wait to 1. The first idle
									// frame clears the wait, and the second writes a type 3 save
									// when scr_hensu[261] is 0.
									if( moveSta == -1 ){
										if( game_q_save_wait > 0 ) game_q_save_wait --;
										else if( game_q_save_flg > 0 && app.scr_hensu[261] == 0 ){
											game_q_save_flg = 0L;
											game_save( app, now_get_game_time( app ), 3 );
										}
									}else{
										game_q_save_flg ++;
										game_q_save_wait = 1L;
									}
								}

								if( moveSta == -1 )
									moveSta = key_vect_get( app.joy );
								
								// Stored for the next frame's new-bit and same-set comparisons.
								app.mov_joy_old = (int)app.joy;
								app.mov_vec = moveSta;
							}
						}
						
						if( moveSta >= 0 ){
							if( app.scr_flg[KEY_DIR_4] != 0 ) app.movKey = 1;
							app.ply_srp_flg = 0;

							if( app.ply_fal_flg == 2 ){
								// In fall state 2, diagonals 4..7 fold to 0..3 by subtracting 4.
								if( moveSta > 3 ) moveSta -= 4;
								if( app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0 ) moveSta = -1;
							}else if( app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0 ) moveSta = -1;
							else if( app.gchr_move_muki[app.plyIdx] != moveSta ){
								// Diagonals face 0 (for 4 and 7) or 2 (for 5 and 6). When
								// player_old_mov is 0, a change of direction only turns the
								// character on this frame.
								int ah = moveSta;
								
								if( moveSta > 3 ){
									switch (moveSta) {
										case 4: ah = 0; break;
										case 5: ah = 2; break;
										case 6: ah = 2; break;
										case 7: ah = 0; break;
									}
								}
								
								app.ply_fmov_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] = (sbyte)moveSta;
								app.gchr_muki[app.plyIdx] = (sbyte)ah;
								if( player_old_mov == 0 ){
									moveSta = -1;
									app.movKey = 0;
								}
							}
						}else{
							// With no direction, sliding continues. Bits 6 and 7 are set, and
							// premove makes ply_srp_cnt count down at the end.
							if( app.movKey == 1 || (mapSkipFlg != 0 && app.ply_srp_cnt > 0) || mapReSetFlg != 0 ){
								app.gchr_flg[app.plyIdx] |= 192;
								premove = true;
								
								if( mapSkipFlg != 0 ){
									moveSpd = KEY_DIR_3;
									moveSta = app.gchr_move_muki[app.plyIdx];
									moveSpd *= 2;
									
									if( app.gchr_move_muki[app.plyIdx] <= 3 ){
										// heso is the opposite of the movement direction; facing
										// snaps to the movement direction unless it already
										// matches it or its opposite.
										int heso = (sbyte)(app.gchr_move_muki[app.plyIdx] + 2 & 3);
										if( app.gchr_muki[app.plyIdx] != app.gchr_move_muki[app.plyIdx] 
											&& app.gchr_muki[app.plyIdx] != heso ) {
												app.gchr_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx];
											}
									}
								}else{
									moveSta = app.gchr_muki[app.plyIdx];
									moveSpd = KEY_DIR_3;
								}
								
								// mov_srp_chk returns the slide distance, which becomes both the
								// end and the speed.
								moveEnd = mov_srp_chk(app, app.plyIdx, moveSpd, (mapSkipFlg != 0 ? 0 : 1) );
								
								moveSpd = moveEnd;
							}
							
							app.gchr_stp_cnt[app.plyIdx] = 0;
							app.ply_jmp_cnt = 0;
						}
						
						app.scr_hensu[92] = app.gchr_muki[app.plyIdx];
						
						if( moveSta >= 0 ){
							if( cobweb_ctrl_cnt > 0 ){
								if( cobweb_speed_down_chk( app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx] ) != -1 ){
									// Cobweb slowdown halves an even speed and divides an odd one
									// by 3: 6 becomes 3, 9 becomes 3, 5 becomes 1.
									if( moveSpd / 2 * 2 == moveSpd ) moveSpd /= 2;
									else moveSpd /= 3;
								}
							}
							
							app.player_walk_end_flg = 1;
							
							if( app.ply_fal_flg == 0 && mapSkipFlg == 0 ) 		ply_pos_correct(app, app.plyIdx , moveSpd);
							
							posX = app.gchr_x[app.plyIdx];
							posY = app.gchr_y[app.plyIdx];
							app.move_add_muki = (sbyte)moveSta;
							
							// When this returns 0, the bump logic below runs. Otherwise, and
							// whenever scr_move_flg is set or fall state 2 is on without action
							// 11, ply_hit_mv_cnt resets.
							i = gctrl_gchr_move( app, app.plyIdx, (sbyte)moveSta, (short)moveEnd, 0, moveSpd, 1 );
							
							if( i == 0 ){
								// Not moving triggers special key mode 4. An x change stores
								// moveSta + 1, so 0 in map_top_obj_wind_flg means no sideways
								// move.
								if( app.gchr_x[app.plyIdx] == posX && app.gchr_y[app.plyIdx] == posY ) spc_key_set(app, 0L, 0, 4);
								if( app.gchr_x[app.plyIdx] != posX ) app.map_top_obj_wind_flg = (sbyte)(moveSta + 1);
								
								if( app.scr_move_flg == 0 ){
									if( app.ply_fal_flg != 2 || app.ply_act_flg == 11 ){
										int bafspd = app.gchr_spd[app.plyIdx];
										int walkPosX = app.gchr_x[app.plyIdx];
										int walkPosY = app.gchr_y[app.plyIdx];
										int bakmuki = moveSta;
										// Probes from the object position with a
										// direction-specific speed through talk_chk mode 99, then
										// restores the speed.
										app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx];
										app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx];
										
										if( app.move_add_muki == 3 ) app.gchr_spd[app.plyIdx] = (short)KEY_DIR_18;
										else if( app.move_add_muki == 6 || app.move_add_muki == 7 ) app.gchr_spd[app.plyIdx] = (short)KEY_DIR_SC_DN;
										else app.gchr_spd[app.plyIdx] = (short)KEY_DIR_18;
										int hitSpd = app.gchr_spd[app.plyIdx];
										
										talkId = talk_chk( app, app.plyIdx, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], (sbyte)bakmuki, 99 );
										
										app.gchr_spd[app.plyIdx] = (short)bafspd;
										
										if( talkId >= 0 ){
											if( app.atrWlk[3] > 0 && talkId <= app.atrWlk[3] ){
												// Push threshold: 1 right after a move, otherwise 6
												// or 7 depending on japan, plus 10 with a special
												// key active, then doubled. Without a key, 6 gives
												// 12 frames and 7 gives 14; with a key, 6 gives 32.
												if( app.now_mov_flg > 0 ){
													if( japan ) touchChrIdx = 1;
													else touchChrIdx = 1;
												}else{
													if( japan ) touchChrIdx = 6;
													else touchChrIdx = 7;
												}
												
												if( spc_key_info( app ) != 0 ) touchChrIdx += 10;
												app.gchr_x[app.plyIdx] = (short)posX;
												app.gchr_y[app.plyIdx] = (short)posY;
												app.ply_fmov_x[app.plyIdx] = posX * 65536;
												app.ply_fmov_y[app.plyIdx] = posY * 65536;
												touchChrIdx *= 2;
												
												// Below the threshold, the player stays put and the
												// count grows; clearing the special key takes 10 off
												// the count, with a floor of 0.
												if( app.ply_hit_mv_cnt < touchChrIdx ){
													app.ply_hit_mv_cnt ++;
													if( app.ply_hit_mv_cnt > KEY_DIR_0 && (srnd( app ) & KEY_DIR_3) == 0 ){
														if( spc_key_info(app) != 0 ){
															spc_key_set(app, 0L, 0, 4);
															if( spc_key_info(app) == 0 ) app.ply_hit_mv_cnt -= 10;
															if( app.ply_hit_mv_cnt < 0 ) app.ply_hit_mv_cnt = 0;
														}
													}else if( app.ply_hit_mv_cnt > 6 && spc_key_info(app) != 0 ){
														spc_key_chk(app);
														if( spc_key_info(app) == 0 ) app.ply_hit_mv_cnt -= 10;
														if( app.ply_hit_mv_cnt < 0 ) app.ply_hit_mv_cnt = 0;
													}
													
													app.gchr_object_x[app.plyIdx] = (short)posX;
													app.gchr_object_y[app.plyIdx] = (short)posY;
												}else{
													app.gchr_object_x[app.plyIdx] = (short)posX;
													app.gchr_object_y[app.plyIdx] = (short)posY;
													
													int bkMasu = app.move_masu_flg;
													app.move_masu_flg = 1;
													
													i = gctrl_gchr_move( app, app.plyIdx, (sbyte)bakmuki, (short)( hitSpd * 2), 0, KEY_DIR_3, 1 );
													
													app.move_masu_flg = bkMasu;
													
													app.ply_hit_mv_cnt = 0;
												}
											}else if( app.atrWlk[5] > 0 && talkId <= app.atrWlk[5] ){
												// The atrWlk[5] range sets slip key mode 1 with the
												// held directions unless a key is active or
												// spike_chk holds.
												if( app.spc_key_on == 0 && ! spike_chk( app ) ){
													spc_key_set(app, app.joy & DEF_KEY_MOVE, 8, 1);
												}
												
												app.ply_hit_mv_cnt = 0;
												app.gchr_x[app.plyIdx] = (short)walkPosX;
												app.gchr_y[app.plyIdx] = (short)walkPosY;
											}else{
												app.ply_hit_mv_cnt = 0;
												app.gchr_x[app.plyIdx] = (short)walkPosX;
												app.gchr_y[app.plyIdx] = (short)walkPosY;
											}
										}else{
											app.ply_hit_mv_cnt = 0;
											app.gchr_x[app.plyIdx] = (short)walkPosX;
											app.gchr_y[app.plyIdx] = (short)walkPosY;
											app.mini_map_wait = KEY_DIR_4;
										}
									}else app.ply_hit_mv_cnt = 0;
								}else app.ply_hit_mv_cnt = 0;
							}else app.ply_hit_mv_cnt = 0;
							
							// With bits 2 and 128 set, the partner takes the same step.
							if( (app.scr_hensu[1394] & 2) != 0 && (app.scr_hensu[1394] & 128) != 0 ){
								gctrl_gchr_move( app, app.ply_sub_num, (sbyte)moveSta, (short)moveEnd, 0, moveSpd, 1 );
								player_main_sub( app, app.ply_sub_num );
							}
							
							if( (app.scr_hensu[1394] & SYS_KEY_BUTTON_ON) != 0 ){
								ply_buf_chg( app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], 0 );
							}
						}
						
						// The button count drops toward 0 every frame for characters other than 0,
						// and for character 0 only while ply_nor_skill is 0.
						if( ( app.ply_nor_skill == 0 && app.ply_nor_skill_button != 0 && app.plyIdx == 0 ) || ( app.ply_nor_skill_button != 0 && app.plyIdx != 0 ) ){
							if( app.ply_nor_skill_button > 0 ){
								app.ply_nor_skill_button --;
							}
						}
					}
				}
			}
			
			// magTrg lasts one frame of the main path.
			app.magTrg = 0;
			if( ( app.scr_hensu[1394] & (2 | 4) ) == 0 ){
				app.gchr_flg[app.ply_sub_num] &= ~192;
				// posX is the partner slot and posY the other of slots 0 and 1, for example
				// partner 1 gives posX 1 and posY 0. When posY has flag bit 8, the partner gets
				// bits 6 and 7 and copies its facing.
				posX = app.ply_sub_num & 1;
				posY = posX + 1 & 1;
				if( ( app.gchr_flg[posY] & 8 ) != 0 ){
					app.gchr_flg[posX] |= 192;
					app.gchr_muki[posX] = app.gchr_muki[posY];
				}
				if( app.ply_srp_cnt > 0 || mapReSetFlg != 0 ){
					app.gchr_flg[app.ply_sub_num] |= 192;
				}
			}
		}else{
			// When the think step did not finish, select can still raise magTrg after a finished
			// step in non-town areas.
			if( ch == 0 && app.player_walk_end_flg != 0 ){
				if( (app.joyTrg & _KEY_DIR_SELECT) != 0L ){
					app.magTrg = 1;
				}
			}
			
			if( app.chr_ind_spd != 0 ){
				gctrl_gchr_move( app, app.ply_sub_num, app.chr_ind_muki, (short)app.chr_ind_spd, 0, app.chr_ind_spd, 1 );
				player_main_sub(app, app.ply_sub_num);
			}
		}
		
		// ply_srp_cnt counts down only on frames that continued a slide.
		if( premove && app.ply_srp_cnt > 0 ) app.ply_srp_cnt --;
		
		return retAry;
	}
}
