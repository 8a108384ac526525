/*
 * Battle and scenario helpers that work on one shared GameLib instance. They apply status and stat
 * changes to battle slots, keep the gold total and quick-save and retry snapshots, run the
 * three-option defeat menu, handle escape and result setup, and index scenario labels. The script
 * arrays scr_flg and scr_hensu are copied whole (0x7d0 = 2000 entries) into the mem_*_q or
 * mem_*_btl buffers and back. btl_retry therefore restores whatever btl_retry_data_init last
 * stored. attack_hit_flg acts as an out-flag: it is cleared before each btl_status_set call and
 * read right after it.
 */
using UnityEngine;

public partial class gameSystem {

	/// <summary>
	/// Tries up to three btl_status_set calls plus one separate percentage roll on slot idx. mode 0
	/// uses wait 5 and reset 8; any other mode uses 4 and 4. mode 3 skips the codes 11 and 13
	/// attempts, and mode 2 skips only code 11.
	/// </summary>
	void all_stat_set( gameSystem.GameLib app, int idx ,int mode, int rnd)
	{
		// Collects the results because attack_hit_flg is reset before each attempt. Without this,
		// the final flag would reflect only the last attempt.
		int hit_flg = 0;
		int wait, reset;
		wait	= 5;
		reset	= 8;
		
		if(mode != 0)
		{
			wait	= 4;
			reset	= 4;
		}	
//	デバフ攻撃
		app.attack_hit_flg	= false;
		btl_status_set( app, idx, 9, rnd);
		if(app.attack_hit_flg)
		{
			hit_flg		= 1;
			stat_counter_set( app, idx, 1, wait, reset);
		}	
//	バフ攻撃
		if(mode != 3)
		{
			if(mode != 2)
			{
				app.attack_hit_flg	= false;
				btl_status_set( app, idx, 11, rnd);
				if(app.attack_hit_flg)
				{
					hit_flg		= 1;
					stat_counter_set( app, idx, 4, wait, reset);
					app.btl_chr_flg[idx] |= 262144;
				}			
			}
			app.attack_hit_flg	= false;
			btl_status_set( app, idx, 13, rnd);
			if(app.attack_hit_flg)
			{
				hit_flg		= 1;
				stat_counter_set( app, idx, 5, wait, reset);
				app.btl_chr_flg[idx] |= 65536;
			}	
		}		
		if( ( app.btl_chr_flg2[idx] & (0x1000000/*16777216*/|0x2000000/*33554432*/) ) == 0 )
		{
//	ステルス攻撃
			rnd	= btl_status_rnd_get( app, idx, KEY_DIR_14, rnd);
			if( (srnd( app)%100) < rnd)
			{
				// The requested scale is 30 times the stored scale, truncated to int; a stored 1.5
				// gives 45.
				btl_chr_scale_req_set( app, idx, (int)(app.btl_chr_scale_kp[idx,0]*30), KEY_DIR_18, 0);
				stat_counter_set( app, idx, KEY_DIR_15, 3, 8);
				btl_chr_flg_set2( app, idx, 0x2000000/*33554432*/);
				hit_flg		= 1;
			}	
		}	
		
		if(hit_flg == 1)
		{
			app.attack_hit_flg	= true;
		}
	}

	/// <summary>
	/// One percent roll gates all four reductions. Each applies -dat, and their waits are staggered
	/// by 6 frames: wait, wait+6, wait+12 and wait+18. When the roll succeeds, attack_hit_flg is
	/// set to true.
	/// </summary>
	void para_all_down_set( gameSystem.GameLib app, int idx, int dat, int rnd, int wait, int mode)
	{
		if( (srnd( app)%100) < rnd)
		{
			// res_per is -50 by default and becomes -25 (100/4 in integer math) for slots at or
			// past btl_ply_max while btl_esc_flg is false.
			int		res_per		= -50;
			
			if(app.btl_esc_flg == false && idx >= app.btl_ply_max)
			{
				res_per		= -(100/4);
			}
			
			int		minus_dat	= dat * (-1);
			
			para_chg_dat_set( app, idx, minus_dat, wait, 4, 5, 8, KEY_DIR_3, res_per, 1);
			para_chg_dat_set( app, idx, minus_dat, (wait + (1*6))	, 5, 5, 8, KEY_DIR_4, res_per, 1);
			para_chg_dat_set( app, idx, minus_dat, (wait + (2*6))	, 6, 5, 8, KEY_DIR_5, res_per, 1);
			para_chg_dat_set( app, idx, minus_dat, (wait + (3*6))	, 7, 5, 8, KEY_DIR_6, res_per, 1);
			app.attack_hit_flg	= true;
		}
	}

	/// <summary>
	/// Applies +dat to four parameters with no roll, using the same 6-frame stagger as
	/// para_all_down_set.
	/// </summary>
	void para_all_up_set( gameSystem.GameLib app, int idx, int dat, int wait)
	{
		para_chg_dat_set( app, idx, dat, wait, (0), 5, 8, (11), KEY_DIR_ANA_ALL, 1);
		para_chg_dat_set( app, idx, dat, (wait + (1*6))	, (1), 5, 8, (12), KEY_DIR_ANA_ALL, 1);
		para_chg_dat_set( app, idx, dat, (wait + (2*6))	, (2), 5, 8, (13), KEY_DIR_ANA_ALL, 1);
		para_chg_dat_set( app, idx, dat, (wait + (3*6))	, (3), 5, 8, (14), KEY_DIR_ANA_ALL, 1);
	}

	int fly_down_chk( gameSystem.GameLib app, int idx)
	{
		int		hit_per		= 0;

		hit_per		= 1;
		return hit_per;
	}

	/// <summary>
	/// Returns 1 only when btl_com_dat is 2 and btl_chr_flg[idx] has any bit of mask 0x1080400;
	/// every other case returns 0.
	/// </summary>
	int ace_shade_chk( gameSystem.GameLib app, int idx)
	{
		int		hit_per = 0;
		
		if(app.btl_com_dat == 2)
		{
			if((app.btl_chr_flg[idx] & 0x1080400/*17317888*/) != 0)
			{
				hit_per		= 1;
			}
		}
		else if(app.btl_com_dat == 9)
		{
		}
		
		return hit_per;
	}

	void btl_skl_act_req( gameSystem.GameLib app, int tag, int skl_idx)
	{
		int		up;
	}

	/// <summary>
	/// Adds gold to the 32-bit value read by sint_get at scr_hensu index 308 and caps the total at
	/// 99999999. For a negative change, the amount actually removed is added to counter 1005, which
	/// has the same cap.
	/// </summary>
	void hen_gold_add( gameSystem.GameLib app, int gold)
	{
		int		gld;
			
		gld	= sint_get( app, app.scr_hensu, 308);
		gld	+= gold;
		if(gld >= 99999999)
		{
			gld	= 99999999;
		}

		// If a loss would reach zero or below, the balance becomes 0 and gold is replaced by minus
		// the old balance. For example, balance 300 and gold -500 gives gld -200, which becomes 0,
		// and 1005 grows by 300, not 500.
		if(gold < 0)
		{
			if(gld <= 0)
			{
				gld		= 0;
				gold	= sint_get( app, app.scr_hensu, 308) * (-1);
			}
			sint_add( app, app.scr_hensu, 1005, gold*-1);
			if(sint_get(app, app.scr_hensu, 1005) > 99999999)
			{
				sint_set( app, app.scr_hensu,1005, 99999999);
			}
		}
		sint_set( app, app.scr_hensu,308, gld);
	}
	
	/// <summary>
	/// Zeroes only negative agl/str/def/mnd modifiers and leaves positive ones. It then calls
	/// btl_stat_flg_set with four keys.
	/// </summary>
	void bad_stat_del( gameSystem.GameLib app, int idx)
	{
		if(app.btl_chr_add_agl[idx] < 0)
		{
			app.btl_chr_add_agl[idx]	= 0;
		}
		if(app.btl_chr_add_str[idx] < 0)
		{
			app.btl_chr_add_str[idx]	= 0;
		}
		if(app.btl_chr_add_def[idx] < 0)
		{
			app.btl_chr_add_def[idx]	= 0;
		}
		if(app.btl_chr_add_mnd[idx] < 0)
		{
			app.btl_chr_add_mnd[idx]	= 0;
		}
		
		btl_stat_flg_set(app, idx, KEY_DIR_4, 1);
		btl_stat_flg_set(app, idx, KEY_DIR_20, 1);
		btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
		btl_stat_flg_set(app, idx, 128, 1);
	}

	/// <summary>
	/// The position is written only into the snapshot. scr_hensu keeps its live values, and x, y
	/// and muki are truncated to short in entries 294, 295 and 1110.
	/// </summary>
	void q_save( gameSystem.GameLib app, int x, int y, int muki)
	{
		int		i;
		
		for(i = 0; i < 0x7d0; i = i + 1)
		{
			app.mem_flg_q[i]	= app.scr_flg[i];
		}
		
		for(i = 0; i < 0x7d0; i = i + 1)
		{
			app.mem_hensu_q[i]	= app.scr_hensu[i];
		}
		app.mem_hensu_q[294]	= (short)x;
		app.mem_hensu_q[295]	= (short)y;
		app.mem_hensu_q[1110]	= (short)muki;
	}

	/// <summary>
	/// Restores both arrays from the quick-save buffers. load_set runs only after both copies
	/// finish.
	/// </summary>
	void q_load( gameSystem.GameLib app)
	{
		int		i;
		
		for(i = 0; i < 0x7d0; i = i + 1)
		{
			app.scr_flg[i]	= app.mem_flg_q[i];
		}
		
		for(i = 0; i < 0x7d0; i = i + 1)
		{
			app.scr_hensu[i]	= app.mem_hensu_q[i];
		}
		load_set( app, true);
	}
	
	/// <summary>
	/// Each call handles one step of the three-option menu. While efe_draw_flg is 0 it reads input;
	/// once bit 128 of efe_draw_flg is set, it commits the choice in selAsk. The menu is drawn only
	/// while q_active2 is 0.
	/// </summary>
	void q_select( gameSystem.GameLib app)
	{
		int			i, col, flg, keep;
		string[]	sel_tbl		= {"この戦闘の続きから再挑戦（１００ＬＣＰ消費）","この戦闘の始めから再挑戦","タイトルへ戻る"};
		string[]	sel_tbl_en		= {"Continue from mid-battle (Use 100 LCP)","Continue from start of battle","Return to Title Screen"};
		int			hosei_x		= 0x1FFFE;
		int			hosei2_x	= 0x6B84;
		// These evaluate to 200 and 42. For hosei_y, (131070*100+58982)/65535 = 200 because the
		// remainder 58982 is below 65535.
		int			hosei_y		= (hosei_x*100 + 58982)/0xffff;
		int			hosei2_y	= (hosei2_x*100 + 58982)/0xffff;
		
		flg		= 0;
		
		if(app.efe_draw_flg == 0)
		{
			// Input is taken only when none of joyCnt's 0x4C9 bits are held and some joyTrg bit in
			// 0x7000 fired. get_sc_key_idx maps that bit to a row.
			if( ((app.joyCnt & 0x4C9) == 0) && ((app.joyTrg & 0x7000) != 0))
			{
				keep		= app.selAsk;
				app.selAsk	= get_sc_key_idx( app.joyTrg & 0x7000);

				// Pressing the row that is already selected confirms it. In touch_mode 0, pressing
				// another row only moves the selection, and flg 2 skips both confirming and cursor
				// handling.
				if(keep == app.selAsk)
				{
					flg		= 1;
				}
				else
				{
					if(touch_mode == 0)
					{
						snd_req_sub( app, KEY_DIR_1, 1);
						flg	= 2;
					}
					else
					{
						flg		= 1;
					}
				}
			}
			
			if(flg != 2)
			{
				if(((app.joyTrg & _KEY_DIR_SELECT) != 0) || (flg != 0))
				{
					// keep now holds the usable balance: the stored value in kakin_hensu plus
					// btl_shouhi_agp_num, which is zero or negative. Confirmation is refused only
					// for row 0 when that balance is under 100; a balance of 80 does nothing.
					keep		= sint_get( app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num;
					if((app.selAsk == 0 && keep < 100) == false)
					{
						snd_req_sub( app, 14, 1);
						if(app.selAsk != 0)
						{
							efe_set( app, 14, 5, 0, 0, 0);
						}
						else
						{
							// Row 0 continues at once through q_active2. Rows 1 and 2 start effect
							// 14 and commit later, when efe_draw_flg bit 128 appears.
							app.q_active2	= 1;
							// Removing the bits from joyTrg means later checks of joyTrg no longer
							// see this press.
							app.joyTrg		&= ~0x3000;
						}
					}
				}
				else if((app.joyCnt & 1) != 0)
				{
					snd_req_sub( app, KEY_DIR_1, 1);
					app.selAsk--;
					// The cursor wraps over rows 0 to 2: up from 0 goes to 2, and down from 2 goes
					// to 0.
					if(app.selAsk < 0)
					{
						app.selAsk	= 2;
					}
				}
				else if((app.joyCnt & 8) != 0)
				{
					snd_req_sub( app, KEY_DIR_1, 1);
					app.selAsk++;
					if(app.selAsk > 2)
					{
						app.selAsk	= 0;
					}
				}
			}
		}
		else
		{
			if((app.efe_draw_flg & 128) != 0)
			{
				if(app.selAsk == 1)
				{
					btl_end_fbx_mov_reset(app);
					// Pending spending is applied to the stored value and saved before btl_retry.
					// After one revive the pending value is -100, so the store drops by 100 and
					// the pending value resets to 0.
					if(app.btl_shouhi_agp_num != 0)
					{
						sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
						data_idx_save_short( app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
						app.btl_shouhi_agp_num	= 0;
					}
					btl_retry(app);
				}
				else if(app.selAsk == 0)
				{
					keep		= sint_get( app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num;
					// The balance is checked again because time passes between confirming and
					// committing.
					if(keep >= 100)
					{
						app.gamPha			= 34;
						app.btl_pha			= 5;
						btl_end_fbx_mov_reset(app);
						for(i = 0; i < app.btl_ply_max; i = i + 1)
						{
							app.btl_chr_flg3[i]	|= 128;
						}
						tr_gauge_add( app, app.scr_hensu[762]);
						app.zenmetu_flg		= false;
						app.battle_flg		= true;
						app.battle_end_flg	= false;
						app.scr_flg[KEY_DIR_26]		= 0;
						if(japan == true)
						{
							btl_msg_log_set( app, "全回復で復活！！", "", KEY_DIR_18);
						}
						else
						{
							btl_msg_log_set( app, "Completely recovered!!", "", KEY_DIR_18);
						}
						app.btl_auto_flg		= app.btl_auto_flg_keep	= false;
						app.btl_shouhi_agp_num	+= -100;
						bgm_stop(app);
						bgm_req(app, app.keep_bgm_no);
						analytics_send_idx(app, KEY_DIR_ANA_ALL, 1);
					}
					
				}
				else
				{
					// Row 2 sets gamPha 5 and restarts the fade. It reloads the set1 images when
					// map_op_del_flg is set and applies pending spending the same way as row 1.
					app.gamPha		= 5;
					app.fade_cnt	= 0x05;
					
					if(app.map_op_del_flg == true)
					{
						image_ptn_set_name_png( app, "set1", KEY_DIR_27, null, -1, KEY_DIR_13, KEY_ALL_WORK_IDX);
						menu_bup_img_reset( app);
						app_image_load();
						app.map_op_del_flg	= false;
					}
					if(app.btl_shouhi_agp_num != 0)
					{
						sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
						data_idx_save_short( app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
						app.btl_shouhi_agp_num	= 0;
					}
					
				}
				// Every row except the revive discards reward counters and stops movement. Enemy
				// slot i uses effect index i - btl_ply_max; with 3 players, slot 4 maps to index
				// 1.
				if(app.selAsk != 0)
				{
					app.skl_combo_num		= app.skl_combo_draw_num	= app.skl_combo_draw_num_sub = 0;
					app.btl_get_skill_point_bonus	= 0;
					app.btl_get_exp_bonus		= app.btl_get_gold_bonus	= 0;
					app.btl_get_exp		= app.btl_get_gold	= 0;
					app.get_item_cnt	= 0;
					for(i = 0; i < app.btl_chr_max; i = i + 1)
					{
						app.btl_chr_move_x[i]	= app.btl_chr_move_y[i]	= 0;
						if(i >= app.btl_ply_max)
						{
							if(app.btl_efe_obj_id_emy[i-app.btl_ply_max] != null)
							{
								GameObject.Destroy(app.btl_efe_obj_id_emy[i-app.btl_ply_max]);
								app.btl_efe_obj_id_emy[i-app.btl_ply_max]	= null;
								GSYS.res_unload_req_flg	= 1;
							}
						}
					}
					efe_all_reset( 0, 0);
				}
				// Resetting the flag sends the next call back to the input branch.
				app.efe_draw_flg	= 0;
			}
		}
		if(app.q_active2 == 0)
		{
			setFont( 0, KEY_DIR_18);
			
			for(i = 0; i < 3; i = i + 1)
			{
				// Rows are drawn at y = 250 + i*62 (250, 312, 374). The selected row uses
				// icade_col_par_get as its draw parameter, yellow text and col bit 4.
				keep			= 30;
				col				= 1;
				__setColor(app, 16777215);
				if(i == app.selAsk)
				{
					keep		= icade_col_par_get();
					//	もじのいろ
					__setColor(app, 16776960);			//	明るい黄色
					setHutiColor(app, 0);
					col			|= 4;
				}
				// When the balance is under 100, row 0 is greyed out and its highlight bit is
				// removed even while it is selected.
				if((i == 0) && ((sint_get( app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num) < 100))
				{
					//	もじをくらく
					if( i == app.selAsk)
					{
						col		&= ~4;
					}
					__setColor(app, 8421504);
				}
				// sys_key_req_hosei_flg stays 0 only while the row frame and its key area are
				// registered, then goes back to 1 for the text.
				app.sys_key_req_hosei_flg	= 0;
				draw_ptn_sub2( app, 182, 82, 250 + i*62 - 4, hosei_y - 1, hosei2_y, 0, 100, keep, 0, 0, 0, 0, 0, 0);
				sys_key_req( KEY_DIR_0 + i, 80, 250 + i*62 - 6, 800, KEY_DIR_MENU, 1, 2);
				app.sys_key_req_hosei_flg	= 1;
				if(japan == true)
				{
					drawString_sub(app, sel_tbl[i], 480, 250 + i*62, col);
				}
				else
				{
					drawString_sub(app, sel_tbl_en[i], 480, 250 + i*62, col);
				}
			}
			setFont( 0, KEY_DIR_10);
		}
	}

	/// <summary>
	/// Stores the state that btl_retry restores and sets btl_retry_flg to 0. It must run before
	/// btl_retry is used.
	/// </summary>
	void btl_retry_data_init( gameSystem.GameLib app)
	{
		int		ii;
		
		for(ii = 0; ii < 0x7D0; ii = ii + 1)
		{
			app.mem_flg_btl[ii]		= app.scr_flg[ii];
		}
		for(ii = 0; ii < 0x7D0; ii = ii + 1)
		{
			app.mem_hensu_btl[ii]	= app.scr_hensu[ii];
		}	
		app.mem_scr_btl_field		= app.scr_btl_field;
		app.btl_retry_flg			= 0;
	}
		
	/// <summary>
	/// Restores the flags and variables saved at battle start, sets gamPha 49 and sets
	/// btl_retry_flg to 1. kp_big_emy_flg keeps big_emy_flg only if the first enemy slot (index
	/// btl_ply_max) has bit 0x400000 in btl_chr_flg2.
	/// </summary>
	void btl_retry(gameSystem.GameLib app)
	{
		int		ii;
		
		for(ii = 0; ii < 0x7D0; ii = ii + 1)
		{
			app.scr_flg[ii]		= app.mem_flg_btl[ii];
		}
		for(ii = 0; ii < 0x7D0; ii = ii + 1)
		{
			app.scr_hensu[ii]	= app.mem_hensu_btl[ii];
		}
		app.gamPha				= 49;
		app.scr_btl_field		= app.mem_scr_btl_field;
		bgm_stop(app);
		app.btl_retry_flg		= 1;
		app.kp_big_emy_flg		= app.big_emy_flg;
		if((app.btl_chr_flg2[app.btl_ply_max] & 0x400000/*4194304*/) == 0)
		{
			app.kp_big_emy_flg	= false;
		}
		
		// Deletes game objects 8 to 13 and textures 108 to 113. Objects KEY_DIR_SC_UP+0 to +5 are
		// deleted only when shadow_use_flg is false.
		for(ii = 0; ii < 6; ii = ii + 1)
		{
			deleteGameObjectRec(8 + ii);
			if(app.shadow_use_flg == false)
			{
				deleteGameObjectRec( KEY_DIR_SC_UP + ii);
			}
			deleteTexRec( 108 + ii);
		}
	}
	
	void skill_name_draw(gameSystem.GameLib  app, int skill_no, int use_idx, int x,int y, int flg, int sel)
	{
		int[][]		name_col	= {
			new int[]{ 0xE5F1E9, 0xFFFF00, 0x9E0B0E }
			,new int[]{ 0xFF5130, 0xFFB58C, 0xE70008 }
			,new int[]{ 0x1DA6FF, 0x73DEFF, 0x1063FF }
			,new int[]{ 0xC391FF, 0xFFC4E7, 0x9F03DA }
			,new int[]{ 0x949494, 0x545454, 0x000000 }
		};
		string[]	name_rank	= {"C", "B", "A", "S"};
		int			up;
		int			keep;
		string		dat	= "";
		
		keep		= 0;
		if(sel < 0)
		{
			keep	= 4;
			if(sel == -1)
			{
				sel		= 0;
			}
			else
			{
				sel		= 1;
			}
		}
		if(flg == 0)
		{
			// Skills in [KEY_DIR_ALL, 115) come in groups of four. The name comes from the group's
			// first entry, and the suffix C/B/A/S comes from the remainder; offset 6 uses entry
			// KEY_DIR_ALL+4 with suffix "A".
			if(skill_no >= KEY_DIR_ALL && skill_no < 115)
			{
				if(japan == true)
				{
					dat				= string.Format("{0}{1}", skill_name_tbl[((skill_no - KEY_DIR_ALL)/4)*4 + KEY_DIR_ALL], name_rank[((skill_no - KEY_DIR_ALL)%4)]);
				}
				else
				{
					dat				= string.Format("{0}{1}", e_skill_name_tbl[((skill_no - KEY_DIR_ALL)/4)*4 + KEY_DIR_ALL], name_rank[((skill_no - KEY_DIR_ALL)%4)]);
				}
				_drawString(dat, x, y);
			}
			else
			{
				if(japan == true)
				{
					_drawString( skill_name_tbl[skill_no], x,y);
				}
				else
				{
					_drawString( e_skill_name_tbl[skill_no], x,y);
				}
			}
		}
		else
		{
			if(skill_no >= KEY_DIR_ALL && skill_no < 115)
			{
				if(japan == true)
				{
					dat				= string.Format("{0}{1}", skill_name_tbl[((skill_no - KEY_DIR_ALL)/4)*4 + KEY_DIR_ALL], name_rank[((skill_no - KEY_DIR_ALL)%4)]);
				}
				else
				{
					dat				= string.Format("{0}{1}", e_skill_name_tbl[((skill_no - KEY_DIR_ALL)/4)*4 + KEY_DIR_ALL], name_rank[((skill_no - KEY_DIR_ALL)%4)]);
				}
				drawString_sub(app, dat, x,y, flg);
			}
			else
			{
				if(japan == true)
				{
					drawString_sub(app, skill_name_tbl[skill_no], x,y, flg);
				}
				else
				{
					drawString_sub(app, e_skill_name_tbl[skill_no], x,y, flg);
				}
			}
		}
	}

	void jinkei_chg( gameSystem.GameLib app, int jinkei_no, int mode)
	{
	}

	/*バトル*/
	void narabi_chk(gameSystem.GameLib app)
	{
		int		i;
		
		for(i = 0; i < 5; i = i + 1)
		{
			if(app.scr_hensu[269 + i] < 0)
			{
				break;
			}
		}
		
		for(int j = 0; j < i; j = j + 1)
		{
			if(app.scr_hensu[538 + app.scr_hensu[269 + j]] >= 2)
			{
				app.scr_hensu[538 + app.scr_hensu[269 + j]]	= 1;
			}
		}
		
		int		up;
	}

	//	スキルツイゲキかのチェック
	int tuigeki_skill_chk( gameSystem.GameLib app, int skill_no)
	{
		int		i, uf;
		int[]	tuige_chk	= {12, 15, 18, 25};
		int		ret			= 1;
		
		
		for(i = 0, uf = tuige_chk.Length; i < uf; i = i + 1)
		{
			if(tuige_chk[i] == skill_no)
			{
				ret	= 0;
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Player slots map through scr_hensu[269+chr_idx] to entries 122 to 125. That value must be 0
	/// to 3, or the array index throws. Non-player slots get -1.
	/// </summary>
	int get_eishou_efe( gameSystem.GameLib app, int chr_idx)
	{
		int		efe_idx		= -1;
		int[]	eishou_data	= {122, 123, 124, 125};
		
		if(chr_idx < app.btl_ply_max)
		{
			efe_idx = eishou_data[(int)app.scr_hensu[269 + chr_idx]];
		}
		return efe_idx;
	}

	/// <summary>
	/// Works in two stages, keyed by the KEY_DIR_12 bit in the acting slot's btl_chr_flg (the head
	/// of btl_act_que_tbl). Without that bit, it settles success or failure and sets btlaniTime;
	/// with it, it counts btlaniTime down and then picks the next phase.
	/// </summary>
	void btl_escape_set( gameSystem.GameLib app)
	{
		int		i;
		
		
		if((app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] & KEY_DIR_12) == 0)
		{
			if(app.btl_esc_flg == true)
			{
				app.btl_mst_max			= 0;
				app.btl_get_exp			= app.btl_get_gold		= 0;
				app.get_item_cnt		= 0;
				app.btl_get_exp_bonus	= app.btl_get_gold_bonus	= app.btl_get_skill_point_bonus	= 0;
				// For each queue entry, a successful escape clears btl_chr_flg and keeps only mask
				// 0x5400404 in btl_chr_flg2. Living players facing vector 0 are turned 180 degrees
				// once, and each living player is moved 13 along z.
				for(i = 0; i < app.btl_chr_max; i = i + 1)
				{
					app.btl_chr_flg[(int)app.btl_act_que_tbl[i]]	= 0;
					app.btl_chr_flg2[(int)app.btl_act_que_tbl[i]]	&= 0x5400404/*88081412*/;
					if(i < app.btl_ply_max)
					{
						int		sc_no		=	app.scr_hensu[269 + i];
						
						if(app.btl_chr_hp[i] > 0)
						{
							if(app.btl_chr_vector[i] == 0)
							{
								app.btl_chr_vector[i]	= 1;
								M_postRotate2(0 + sc_no, 0, 180, 0);
							}
							Vector3		vec	= GSYS.cobj_data_obj[0 + sc_no].transform.position;
							vec.z		+= 13;
							btl_chr_trans_req_set(app, i, vec, 20, 15, 0);
						}
					}
				}
				
				app.btl_chr_flg[(int)app.btl_act_que_tbl[0]]	|= 8;
				string	name;
				if(japan == true)
				{
					// A plural subject is used whenever btl_ply_max is not 1.
					if(app.btl_ply_max != 1)
					{
						name	= string.Format("{0}たちは", get_chr_name(app, app.scr_hensu[269+app.btl_act_que_tbl[0]]));
					}
					else
					{
						name	= string.Format("{0}は", get_chr_name(app, app.scr_hensu[269+app.btl_act_que_tbl[0]]));
					}
				}
				else
				{
					if(app.btl_ply_max != 1)
					{
						name	= string.Format("{0}'s party", get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]));
					}
					else
					{
						name	= string.Format("{0}", get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]));
					}
				}
				if(japan == true)
				{
					btl_msg_log_set( app, name, "逃げ出した", KEY_DIR_18);
				}
				else
				{
					btl_msg_log_set( app, name, " ran away", KEY_DIR_18);
				}
				efe_all_reset( 0, 0);
				
				app.sftKeyChg		= app.sftKeyChg2	= 0;
				app.battle_flg	= false;
			}
			else
			{
				app.btlaniTime		= 0;
				// The KEY_DIR_4 bit records the failure so the countdown stage can return to phase
				// 5.
				app.btl_chr_flg[(int)app.btl_act_que_tbl[0]]	|= KEY_DIR_4;
				if(japan == true)
				{
					btl_msg_log_set( app, "", "まわりこまれた！", KEY_DIR_18);
				}
				else
				{
					btl_msg_log_set( app, "", " is surrounded!", KEY_DIR_18);
				}
			}
			
			// Bit 8 is set only on success, so success waits KEY_DIR_12 ticks and failure waits
			// moji_time-1 ticks.
			if((app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] & 8) != 0)
			{
				app.btlaniTime	= KEY_DIR_12;
			}
			else
			{
				app.btlaniTime	= (sbyte)(app.moji_time - 1);
			}
			app.moji_time	= app.btlaniTime;
		}
		else
		{
			app.btlaniTime	= (sbyte)(app.btlaniTime - 1);
			// When the countdown reaches 0 the phase becomes 16, or 5 if the failure bit is set;
			// both failure bits are then cleared.
			if(app.btlaniTime <= 0)
			{
				app.btlaniTime	= 0;
				app.btl_pha		= 16;
				if((app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] & KEY_DIR_4) != 0)
				{
					//	脱出中止
					app.btl_pha		= 5;
					app.btl_chr_flg[(int)app.btl_act_que_tbl[0]]	&= ~KEY_DIR_4;
					app.btl_chr_flg[(int)app.btl_act_que_tbl[0]]	&= ~4;
				}
			}
		}
	}

	/// <summary>
	/// Gives each player a result position. The acting slot always gets row 0, and the others draw
	/// random rows from 1 to btl_ply_max-1 until they hit a free one; with 3 players the draws are
	/// 1 or 2.
	/// </summary>
	void result_chr_pos_set(gameSystem.GameLib app)
	{
		int		i, j, chr_num;
		int[]	sort		= {-1, -1, -1, -1, -1};

		for(i = 0; i < app.btl_ply_max; i = i + 1)
		{
			j		= 0;
			do
			{
				if(i == app.btl_act_que_tbl[0])
				{
					chr_num		= 0;
				}
				else
				{
					chr_num		= (srnd( app)%(app.btl_ply_max-1))+1;
				}
				if(sort[chr_num] != -1)
				{
					chr_num		= -1;
				}
				else
				{
					sort[chr_num] = i;
				}
				j		= j + 1;
				// After 100 collisions the slot takes the first free row, so the loop cannot spin
				// forever.
				if(j >= 100)
				{
					for(chr_num = 0; chr_num < sort.Length; chr_num = chr_num + 1)
					{
						if(sort[chr_num] == -1)
						{
							sort[chr_num]	= i;
							break;
						}
					}
					break;
				}
			}while(chr_num == -1);
		}
		
		for(i = 0; i < sort.Length; i = i + 1)
		{
			if(sort[i] != -1)
			{
				M_postTranslate2(0 + app.scr_hensu[269 + sort[i]]	, btl_result_pos_tbl[i,0], btl_result_pos_tbl[i,1], btl_result_pos_tbl[i,2]);
				M_postRotate(0 + app.scr_hensu[269 + sort[i]]		, btl_result_pos_tbl[i,3], btl_result_pos_tbl[i,4], btl_result_pos_tbl[i,5]);
			}
		}
		
		app.gcam_angle	= 0;
	}

	/// <summary>
	/// Scales rewards, caps them, adds bonuses, gives experience and items, and pays out gold. It
	/// sets the result phase and flags last.
	/// </summary>
	void btl_pha_result_ini_set( gameSystem.GameLib app)
	{
		int		ii, get_num;
		
		app.sftKeyChg	= app.sftKeyChg2	= 0;
		app.btl_pha		= 19;
		btl_eve_work_init(app);
		
		// The multiplier is late + late2 - 1, so rates 2 and 1 double the amount. The debug
		// multipliers are applied after that.
		app.btl_get_exp		*= app.get_exp_late + app.get_exp_late2 - 1;
		app.btl_get_gold	*= app.get_gold_late + app.get_gold_late2 - 1;
		
		app.btl_get_exp		*= (app.debExpFlg + 1);
		app.btl_get_gold	*= (app.debGldNum + 1);
		
		app.btl_get_skill_point		*= (short)(app.debSklExpFlg + 1);
		
		if(app.btl_get_exp > 999999)
		{
			app.btl_get_exp		= 999999;
		}
		if(app.btl_get_gold > 999999)
		{
			app.btl_get_gold	= 999999;
		}
		if(app.btl_get_skill_point > 999)
		{
			app.btl_get_skill_point	= 999;
		}
		
		if(app.btl_exp_up_flg == true)
		{
			app.btl_get_exp_bonus			+= app.btl_get_exp/2;
		}
		if(app.btl_gold_up_flg == true)
		{
			app.btl_get_gold_bonus			+= app.btl_get_gold/2;
		}
		if(app.btl_sp_up_flg == true)
		{
			app.btl_get_skill_point_bonus	+= (short)(app.btl_get_skill_point/2);
		}
		// Stores SP after the 999 cap and before any bonus is added.
		app.keep_get_sp	= app.btl_get_skill_point;
		
		ii					= 0;
		get_num				= 10;
		// ii counts powers of ten while exp/(get_num*2) stays nonzero, up to 4. exp 150 gives ii 1
		// and a point value of 6; exp 5000 gives ii 3 and 8*2*3+6 = 54.
		while(ii < 4)
		{
			if((app.btl_get_exp/(get_num*2)) == 0)
			{
				break;
			}
			ii++;
			get_num	*= 10;
		}
		app.loop_exp_point	= (short)(8*(ii-1)*ii + 6);
		for(ii = 0; ii < 6; ii++)
		{
			int		sc_no;
			
			sc_no	= app.scr_hensu[269 + ii];
			if(sc_no != -1)
			{
				{
					if(ii < app.btl_ply_max)
					{
						app.btl_chr_flg2[ii]	&= 4;
					}
					// Only slots with a positive scr_hensu[394+sc_no] are updated. Experience is
					// skipped when btl_chr_flg bit 524288 is set, and the total at 808+sc_no*2 is
					// capped at 9999999.
					if(app.scr_hensu[394 + sc_no] > 0)
					{
						if(ii < app.btl_ply_max)
						{
							if((app.btl_chr_flg[ii] & 524288/*524288*/) == 0)
							{
								sint_add( app, app.scr_hensu, 808 + sc_no*2, app.btl_get_exp);
								if(app.btl_get_exp_bonus > 0)
								{
									sint_add( app, app.scr_hensu, 808 + sc_no*2, app.btl_get_exp_bonus);
								}
							}
						}
						if(sint_get( app, app.scr_hensu, 808 + sc_no*2) > 9999999)
						{
							sint_set( app, app.scr_hensu, 808 + sc_no*2, 9999999);
						}
						if(sint_get( app, app.scr_hensu, 746 + sc_no*2) < 0)
						{
							sint_set( app, app.scr_hensu, 746 + sc_no*2, 0);
						}
					}
				}
			}
		}
		for(ii = 0; ii < app.get_item_cnt; ii++)
		{
			// Items with negative ids, or items already held 99 times, are skipped.
			if((app.getItem[ii] >= 0) && (get_have_item_num( app, app.getItem[ii], 0) < 99))
			{
				item_chk( app, app.getItem[ii], 1);
			}
		}
		//	お金を付与する
		hen_gold_add( app, app.btl_get_gold);

		// The bonus goes through hen_gold_add separately, so each add is capped at 99999999.
		// Counter 1003 records the combined uncapped sum.
		hen_gold_add( app, app.btl_get_gold_bonus);
		Update_Counter( app, 1003, app.btl_get_gold + app.btl_get_gold_bonus);

		app.genCnt			= 0;
		app.result_phase		= 0;
		app.btl_result_flg		= true;
		app.btlaniTime2		= 0;
		app.result_skill_get_time	= 0;
	}

	//	シナリオ読み込み・データ作成初期化
	void scr_init( gameSystem.GameLib app, int datIdx, int scr_size)
	{
		int		i, j, k;
		
		scr_msg_clr(app);
		app.uin_sindo	= app.sel_idx	= app.uin_cnt	= app.uin_cnt_copy	= app.uin_cnt_max	= 0;
		app.scr_idx		= -1;
		app.scr_msg_idx_mem	= -1;
		app.scr_msg_idx	= -1;
		app.scr_msg_wait_cnt	= 0;
		app.scr_msg_wait	= app.old_scr_msg_wait	= 0;
		app.scr_msg_spd	= 0;

		app.mes_fuki_bit	= app.mes_fuki_cnt	= 0;
		app.mes_flg_bit	= app.mes_hen_bit	= app.mes_befe_cnt	= app.item_set_cnt	= app.item_clr_cnt
		= app.top_msg_set_cnt	= app.tefe_set_cnt	= 0;
		app.mes_flg_cnt	= app.mes_hen_cnt	= app.mes_befe_bit	= app.item_set_flg	= app.item_clr_flg
		= app.top_msg_set_flg	= app.tefe_set_flg	= 0;
		app.mes_flg_hen_rnd_bit	= app.mes_flg_hen_rnd_cnt	= 0;
		app.mes_medal_flg	= app.mes_vib_flg	= app.mes_gold_flg	= 0;
		app.scr_voice_req_flg	= app.scr_snd_req_flg	= app.scr_bgm_req_flg	= 0;
		app.mes_clear_save_flg	= 0;
		app.mes_kakin_point_flg	= 0;
		for(i = 0; i < 100; i = i + 1)
		{
			app.tefe_lock_tbl[i]	= -1;
		}
		app.tefe_lock_cnt	= 0;
		for(i = 0; i < 30; i = i + 1)
		{
			app.top_msg_tbl[i][0]	= 9999;
			app.top_msg[i]			= "";
		}
		app.top_msg_tbl_cnt	= 0;
		app.top_msg_flg		= 0;
		app.top_msg_id		= 0;
		app.mes_worp_flg	= 0;
		app.msg_null_flg	= 1;
		app.mini_map_wait	= 0;
		
		txt_spd_chg( app);

		int		sc_size	= scr_size;
		
		for(i = 0; i < 200; i = i + 1)
		{
			app.scr_label[i]	= 0;
		}
		i	= j	= 0;
		// A label marker is bytes 255, 252, n. The masking turns sbyte into 0..255, and because
		// 252&3 is 0, k is just n. Bytes FF FC 05 at 10..12 set scr_label[5] to 13, the offset
		// just past the marker.
		while(i < sc_size - 3)
		{
			if(((app.scr_data[i]&0xFF) == 255) && ((app.scr_data[i+1]&0xFF) == 252))
			{
				k				= ((app.scr_data[i+1]&0x03)*256)+(app.scr_data[i+2]&0xFF);
				app.scr_label[k]= i + 3;
				if(app.scr_idx == -1)
				{
					app.scr_idx		= app.scr_idxw	= i+3;
				}
				// Together with the increment below, this skips the whole 3-byte marker.
				i				+= 2;
			}
			i	+= 1;
		}
		
		app.chrMakChk			= false;
		app.mov_next_chk		= false;
		app.mov_next_flg		= false;
		app.ret_cnt				= 0;
		//	シナリオフラグの初期化
		
		app.scr_flg[36]			= app.scr_flg[0]	= app.scr_flg[13]	= app.scr_flg[16]	= app.scr_flg[17]	= 0;
		for(i = 6; i <= 9; i = i + 1)
		{
			app.scr_flg[i]			= 0;
		}
		app.scr_hensu[0]		= 0;
		app.scr_hensu[6]		= 0;
		app.scr_hensu[7]		= 0;
		app.scr_hensu[278]		= 9999;
		app.makParCnt			= 0;

		app.set_par_flg		= 0;
		
		/*-------------------------------------------------------------------------------
		  名績ウインド
		 -------------------------------------------------------------------------------*/
		
		app.name_win_cod	= 99;
		
		/*-------------------------------------------------------------------------------
		  宿札中のキーチェック
		 -------------------------------------------------------------------------------*/
		
		app.yad_plate_flg	= 0;
		
		
		app.scr_msg_disp_up_flg	= 0;
		
		
		
		/*-------------------------------------------------------------------------------
		  メッセージウインド表示命令フラグ
		 -------------------------------------------------------------------------------*/
		
		app.scr_msg_win_put_flg = 0;
		


		/*-------------------------------------------------------------------------------
			条件ジャンプのためにセーブ
		 -------------------------------------------------------------------------------*/
		
		app.msg_jmp_flg			= 0;
		app.msg_if_jyoken		= -1;
		app.msg_jmp_x			= app.msg_jmp_y	= app.msg_jmp_muki	= -1;
		app.ply_atr_now_eve_set_flg	= true;
		app.scr_msg_fuki_cancel_flg	= 0;
		app.scr_msg_fuki_pos_x	= 0;
		app.scr_hensu[250]		= 0;

		app.scr_unprotect_flg	= 0;

		app.scr_work32	= 0;
		app.scr_hensu[318]	= 0;
		
		app.data_FlgHalfDrawAlphaWait	= 0;
	}
	
	/// <summary>
	/// Stores num low byte first in two sbytes. 0x1234 gives 0x34 at idx and 0x12 at idx+1; byte
	/// values above 127 wrap, so 0xFF is stored as -1.
	/// </summary>
	void set_scr_work( gameSystem.GameLib app, int idx, int num)
	{
		app.scr_data[idx]	= (sbyte)(num & 0xff);
		app.scr_data[idx + 1]	= (sbyte)((num >> 8) & 0xff);
	}
}
