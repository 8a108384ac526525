/*
 * Keeps field scripts, menus and battle effects moving by reading and writing shared state on the
 * GameLib instance: the scr_flg and scr_hensu arrays, the per-character gchr_* arrays and the
 * chr_mov_* movement cursor. When a character is touched, Scr_event_go_chk_sub decides whether a
 * script event starts and stores its kind in scr_hensu[3], which the movement commands later read.
 * chr_mov_ctrl steps through a byte-coded movement list one command per call, and chr_mov_code_get
 * hands control back to it through chr_mov_flg (2 reads the next command, 1 holds a move). The
 * rest covers message-key routing, warps after messages, message-string splitting, menu paging,
 * and table lookups for skill effects and damage waits.
 */
using System;
using System.Linq;
using System.Text;
using System.IO.IsolatedStorage;
using UnityEngine;
using Object = UnityEngine.Object;

public partial class gameSystem
{
    /// <summary>
    /// Goes through the make list, pairing makObjIdx[i] with character slot obj_chr_idx + i. A slot
    /// that is active (gchr_flg bit 0) and unmarked (gchr_flg2 bit 1 clear) gets marked and hidden
    /// when its record index is 0. A slot marked earlier is rebuilt from its record once the index
    /// becomes nonzero, so marking and rebuilding form a round trip over successive calls.
    /// </summary>
    private void sub_obj_make_ctrl(GameLib app)
    {
        int i = 0;
        int idx = 0;

        // The loop bound is copied from makObjCnt on every call, so it always follows the current
        // make list.
        app.obj_chr_cnt = app.makObjCnt;
        for (i = 0; i < app.obj_chr_cnt; i++)
        {
            idx = app.makObjIdx[i];
            int num = i + app.obj_chr_idx;
            if ((app.gchr_flg[num] & 1) != 0 && (app.gchr_flg2[num] & 2) == 0)
            {
                if (idx == 0)
                {
                    app.gchr_flg[num] = 0x11;
                    app.gchr_flg2[num] = (sbyte)2;
                    app.gchr_char_type[num] = (sbyte)2;
                    app.map_rewrite_flg = (sbyte)1;
                }
            }
            else if (idx != 0)
            {
                // This branch is reached when the slot is inactive or already marked, and only
                // marked slots are rebuilt; inactive, unmarked slots are left alone.
                int chk3 = app.gchr_flg2[num] & 2;
                if (chk3 != 0)
                {
                    app.gchr_flg[num] = 0;
                    app.gchr_flg2[num] = (sbyte)0;

                    // The byte at idx+3 holds two 4-bit values: 0x52 gives v1 = 5 and v2 = 2. The
                    // & 0xF mask keeps both in 0..15 even when the sbyte is negative and the shift
                    // extends the sign.
                    sbyte orig = (sbyte)get_byte_code(app, idx + 3);
                    sbyte k = (sbyte)(orig >> 4 & 0xF);
                    sbyte v1 = (sbyte)k;
                    k = (sbyte)(orig & 0xF);
                    sbyte v2 = (sbyte)k;

                    short v3 = (short)(get_byte_code(app, idx + 4));
                    short v4 = (short)(get_byte_code(app, idx + 5));

                    sbyte v5 = (sbyte)get_byte_code(app, idx + 1);
                    sbyte v6 = (sbyte)get_byte_code(app, idx + 2);

                    short v7 = (short)get_byte_code(app, idx + 6);
                    short v8 = (short)get_byte_code(app, idx + 7);
                    short v9 = (short)get_byte_code(app, idx + 8);
                    short v10 = (short)get_byte_code(app, idx + 9);
                    short v11 = (short)get_byte_code(app, idx + 10);

                    sbyte v12 = (sbyte)get_byte_code(app, idx + 11);
                    sbyte v13 = (sbyte)get_byte_code(app, idx + 12);

                    // The arguments do not follow record order: bytes 4 and 5 come first, then
                    // bytes 1 and 2, then the two nibbles of byte 3, then bytes 6 through 12, then
                    // the fixed 0, -1, 0.
                    gchr_Chara(app, num, v3, v4, v5, v6, v1, v2, v7, v8, v9, v10, v11, v12, v13, 0, -1, 0);
                }
            }
        }
    }

	/// <summary>
	/// Mode 0 is the only mode that commits the event; other modes just test whether it could
	/// start.
	/// </summary>
	private bool Scr_event_go_chk(global::gameSystem.GameLib app, short ev_num)
	{
		return Scr_event_go_chk_sub(app, ev_num, 0);
	}
	
	/// <summary>
	/// Returns true only when character ev_num lacks flag 0x20000000, no script is active
	/// (scr_flg[36] and scr_hensu[3] both zero), its char_type is not 1, and scr_action_chk_sub
	/// finds an entry whose byte at +1 (the event kind) is nonzero. scr_hensu[2], [10], [294] and
	/// [295] are written before the lookup, even when the result is false.
	/// </summary>
	private bool Scr_event_go_chk_sub(global::gameSystem.GameLib app, short ev_num, sbyte mode)
	{

		int k = 0;
		int a = 0;
		int i = 0;
		bool ret = false;
		if (((app.gchr_flg[(int)ev_num] & 0x20000000)) == 0)
		{
			if (app.scr_flg[36] == 0)
			{
				if (app.scr_hensu[3] == 0)
				{
					if (app.gchr_char_type[(int)ev_num] != 1)
					{
						app.scr_hensu[2] = app.scr_hensu[15];
						// Only the low 8 bits are kept, so ev_num 300 is stored as 44.
						app.scr_hensu[10] = (short)((ev_num & 0xff));
						app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
						app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
						
						a = scr_action_chk_sub(app, app.scr_hensu[15], tbl_make_base[1], tbl_make_makFlg[1], mode);
						if (a >= 0)
						{
							k = get_byte_code(app, a + 1);
							if (k != 0)
							{
								i = 1;
								// Kind 22 also needs eve_msg_go_chk to find a message. That call
								// writes scr_hensu[275], scr_hensu[278] and map_msg_eve even in
								// test mode.
								if ((k == 22) && !eve_msg_go_chk(app))
								{
									i = 0;
								}
								if (i == 1)
								{
									// Kind 4 resets makParCnt unless set_par_flg is set.
									if (k == 4 && (app.set_par_flg == 0))
									{
										app.makParCnt = 0;
									}
									if (mode == 0)
									{
										app.movKey = 0;
										app.eve_chr_num = ev_num;
										// After the commit, scr_hensu[3] and scr_flg[36] are
										// nonzero. That fails the guards above, so no further
										// event can start while they stay set.
										app.scr_hensu[3] = (short)k;
										app.scr_hensu[0] = 2;
										app.scr_flg[36] = 1;
									}
									ret = true;
								}
							}
						}
					}
				}
			}
		}
		return ret;
	}

    /// <summary>
    /// Returns true while player input must be held. A pending NPC event locks until
    /// player_walk_end_flg becomes 7, which chr_mov_ctrl sets when a player-involved movement list
    /// ends. Otherwise a running script, movement, message or message wait locks. Each locking path
    /// raises SYS_KEY_BUTTON_ON, except message wait 2, which clears it.
    /// </summary>
    private bool Scr_lock_chk(global::gameSystem.GameLib app)
	{
		if (app.npc_eve_req != -1)
		{
			if (app.player_walk_end_flg != 7)
			{
				shared_data.sys_window_flg |= SYS_KEY_BUTTON_ON;
				return true;
			}
		}
		
		// This check must come before the general one: wait state 3 with no mov_next_chk releases
		// the lock, even though a nonzero scr_msg_wait would otherwise hold it.
		if (app.scr_msg_wait == 3 && !app.mov_next_chk)
		{
			return false;
		}
			
		if (app.scr_flg[36] != 0 || app.scr_hensu[3] != 0 || app.chr_mov_flg != 0 || app.scr_msg_idx != -1 || app.scr_msg_wait != 0)
		{
			shared_data.sys_window_flg |= SYS_KEY_BUTTON_ON;
			if (app.scr_msg_wait == 2)
			{
				shared_data.sys_window_flg &= (~SYS_KEY_BUTTON_ON);
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// Interprets the movement list at idx, using chr_mov_idx as its cursor. State 0 sets up the
	/// player as the mover with distance 60. State 2 reads commands in a loop: control codes (-127,
	/// -126, -125) advance the cursor and continue, while codes that start a move set state 1 and
	/// leave. Returns true only when the end code -128 completes.
	/// </summary>
	private bool chr_mov_ctrl(GameLib app, int idx)
	{
		bool ret = false;

		if (app.chr_mov_flg == 0)
		{
			app.chr_mov_ply = 0;
			app.chr_mov_idx = 0;
			app.chr_mov_flg = 2;
			app.chr_mov_num = (sbyte)(app.plyIdx);
			app.chr_mov_spd = KEY_DIR_3;
			app.chr_mov_dis = (int)(60);
			// Bit 18 (262144) marks the current mover. It is cleared together with bits 6 and 7
			// (64 and 128) when the mover changes or the list ends.
			app.gchr_flg[app.chr_mov_num] |= (1<<18);

            // -1 means no target. chr_mov_code_get treats this as an immediate finish and flips
            // back to state 2.
            app.chr_mov_y = -1;
            app.chr_mov_x = -1;
		}

		if (app.chr_mov_flg == 2)
		{
			bool mes_loop = true;
			while (mes_loop)
			{
				sbyte moveCode = (sbyte)(get_byte_code(app, idx + app.chr_mov_idx));
				
				switch (moveCode)
				{
				case -128:
					{
						// The list ends only when the drawn position equals the object position.
						// Otherwise a redraw is requested and the cursor stays on -128, so the
						// next call tests again.
						if ((app.gchr_x[(int)app.chr_mov_num] == app.gchr_object_x[app.chr_mov_num]) && (app.gchr_y[(int)app.chr_mov_num] == app.gchr_object_y[app.chr_mov_num]))
						{
							if (app.chr_mov_ply != 0)
							{
								app.player_walk_end_flg = (sbyte)7;
							}
							app.gchr_flg[app.chr_mov_num] &= ~(262144 | 128 | 64);
							app.chr_mov_flg = 0;
							ret = true;
						}
						else
						{
							app.map_rewrite_flg = 1;
						}
						mes_loop = false;
						break;
					}
				
				// Two bytes: the code, then the new mover's character index. The old mover loses
				// its marks and the new one gets bit 18.
				case -127:
					{
						app.gchr_flg[app.chr_mov_num] &= ~(262144 | 128 | 64);
						
						app.chr_mov_idx++;
						app.chr_mov_num = (sbyte)get_byte_code(app, idx + app.chr_mov_idx);
						app.gchr_flg[app.chr_mov_num] |= (1<<18);
						
						app.chr_mov_idx++;
						break;
					}
				
				case -126:
					{
						// One-byte codes: -126 sets and -125 clears bits 6 and 7 on the current
						// mover.
						app.gchr_flg[app.chr_mov_num] |= ((1<<7) | 1<<6);
						app.chr_mov_idx++;
						break;
					}
				
				case -125:
					{
						app.gchr_flg[app.chr_mov_num] &= ~((1<<7) | 1<<6);
						app.chr_mov_idx++;
						break;
					}
				
				// Branches on the event kind saved in scr_hensu[3]. In the first two branches
				// chr_mov_x and chr_mov_y keep their old values, so with the initial -1 the move
				// finishes at once in chr_mov_code_get.
				case -123:
					{
						if (app.scr_hensu[3] == KEY_DIR_15)
						{
							app.scr_flg[39] = app.gchr_muki[1] = app.gchr_muki[app.chr_mov_num];
						}
						else if (app.scr_hensu[3] == KEY_DIR_29)
						{
							app.gchr_muki[app.chr_mov_num] = 2;
							
							if ((app.sys_save[KEY_DIR_12] & 15) != 0)
							{
								app.chr_mov_spd = KEY_DIR_18;
							}
							app.ply_old_x = app.gchr_x[app.plyIdx];
							app.ply_old_y = app.gchr_y[app.plyIdx];
						}
						else
						{
							int target = 1;
							if (app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num])
							{
								// The direction is recomputed from the player's position to
								// character 1's position, and only when the mover's move direction
								// differs from its facing.
								app.gchr_muki[app.chr_mov_num] = (sbyte)move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[(int)target], app.gchr_y[(int)target]);
							}

							app.chr_mov_x = app.gchr_object_x[(int)target];
							app.chr_mov_y = app.gchr_object_y[(int)target];
						}
						app.chr_mov_dis = (int)(60);
						
						app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
						app.map_rewrite_flg = 1;
						app.chr_mov_ply = 1;
						app.chr_mov_flg = 1;
						app.chr_mov_idx++;
						mes_loop = false;
						break;
					}
				
				// Same as -123, but it uses character 2, kind KEY_DIR_17 and scr_flg[40].
				case -122:
					{
						if (app.scr_hensu[3] == KEY_DIR_17)
						{
							app.scr_flg[40] = app.gchr_muki[2] = app.gchr_muki[app.chr_mov_num];
						}
						else
						{
							int target = (int)2;
							
							if (app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num])
							{
								app.gchr_muki[app.chr_mov_num] = (sbyte) move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[(int)target], app.gchr_y[(int)target]);
							}
							app.chr_mov_x = app.gchr_object_x[(int)target];
							app.chr_mov_y = app.gchr_object_y[(int)target];
						}
						app.chr_mov_dis = (int)(60);
						app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
						app.map_rewrite_flg = 1;
						app.chr_mov_ply = 1;
						app.chr_mov_flg = 1;
						app.chr_mov_idx++;
						mes_loop = false;
						break;
					}
				
				// Snaps the view to the scroll position and sets a distance that carries the mover
				// off screen in the direction of the previous chr_mov_cod. Codes outside 0..3
				// leave chr_mov_dis unchanged.
				case -124:
					{
                        app.scr_flg[KEY_DIR_1] = 1;
						app.view_x = app.view_object_x = app.scr_x;
						app.view_y = app.view_object_y = app.scr_y;
						app.chr_mov_spd = KEY_DIR_18;
						switch (app.chr_mov_cod)
						{
							case 0:
								{
									// The screen width is rounded up to a multiple of 60. With a
									// width of 480, scr_x 0 and a mover at x 200: (539 / 60) * 60
									// = 480, so the distance is 480 - 200 = 280.
									app.chr_mov_dis = (short)(app.scr_x + (((screen_width + 59)/60)) * 60 - app.gchr_x[app.chr_mov_num] );
									break;
								}
							
							case 1:
								{
									app.chr_mov_dis = (short)(app.gchr_y[app.chr_mov_num] - app.scr_y + 60 );
									break;
								}
							
							case 2:
								{
									// Moving toward the left edge: with scr_x 0 and x 200 the
									// distance is 200 + 60 = 260, one 60-unit step past the edge.
									app.chr_mov_dis = (short)(app.gchr_x[app.chr_mov_num] - app.scr_x + 60 );
									break;
								}
							
							case 3:
								{
									app.chr_mov_dis = (short)(app.scr_y + (((screen_height + 59)/60)) * 60 - app.gchr_y[app.chr_mov_num] );
									break;
								}
						}
                        app.map_rewrite_flg = 1;
                        if( app.chr_mov_num == app.plyIdx )
                        {
                            app.chr_mov_ply = 1;
                        }
                        app.chr_mov_flg = 1;
                        app.chr_mov_idx++;
                        mes_loop = false;
                        break;
					}

				// Any other byte is a move code, kept in chr_mov_cod; the -124 command reads it
				// later as a direction. chr_mov_ply is set only when the mover is the player,
				// whereas -123 and -122 set it unconditionally.
				default:
                    app.map_rewrite_flg = 1;
                    if( app.chr_mov_num == app.plyIdx )
                    {
                        app.chr_mov_ply = 1;
                    }
                    app.chr_mov_cod = moveCode;
                    app.chr_mov_flg = 1;
    				app.chr_mov_idx++;
                    mes_loop = false;
					break;
				}
			}
		}
		return ret;
	}

    /// <summary>
    /// Returns true while character num is the active mover in state 1. Because &amp;&amp; binds
    /// tighter than ||, the test is x == -1, or y == -1, or both coordinates reached. Any of these
    /// sends chr_mov_flg back to 2, so the next chr_mov_ctrl call reads the next command.
    /// </summary>
    private bool chr_mov_code_get(GameLib app, int num)
    {
        bool ret = false;

        if (app.chr_mov_flg == 1 && app.chr_mov_num == num)
        {
            if (
                app.chr_mov_x == -1 || 
                app.chr_mov_y == -1 ||

                app.chr_mov_x == app.gchr_x[num] && 
                app.chr_mov_y == app.gchr_y[num]
                )
            {
                app.chr_mov_flg = 2;
            }
            ret = true;
        }
        return ret;
    }


    
    private bool eve_msg_go_chk(global::gameSystem.GameLib app)
	{
		// The event found by chk_event is stored both in scr_hensu[275] and in map_msg_eve.
		app.map_msg_eve = (app.scr_hensu[275] = (short)chk_event(app, 4, app.scr_hensu[299]));
		
		if (eve_msg_go_chk_sub(app, app.scr_hensu[275]))
		{
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// 9999 means no event. A message is accepted when chk_scr_msg finds key 10000 + ev_num in set
	/// scr_hensu[306]. The key then goes to scr_hensu[278]; on failure scr_hensu[278] becomes 9999.
	/// </summary>
	private bool eve_msg_go_chk_sub(global::gameSystem.GameLib app, short ev_num)
	{
		if (ev_num != 9999)
		{
			int msgKey = map_eve_msg_key_get(app, ev_num);

			int chkMsg = chk_scr_msg(app, (int)app.scr_hensu[306], msgKey);
			if (chkMsg != -1)
			{
				app.scr_hensu[278] = (short)(msgKey);

                scr_msg_clr(app);
				return true;
			}
        }
		app.scr_hensu[(int)278] = (int)9999;
		return false;
	}

    private int map_eve_msg_key_get(global::gameSystem.GameLib app, int ev_num)
	{
		// Event 25 gives message key 10025.
		int key = 10000 + ev_num;
		return key;
	}

    /// <summary>
    /// A one-shot check: chrMakChk is cleared after the lookup whether or not an action is found.
    /// It stays set while scr_hensu[1] is 0.
    /// </summary>
    private void mes_chr_make_chk(global::gameSystem.GameLib app)
	{
		if (app.chrMakChk && app.scr_hensu[1] != 0)
		{
			if (scr_action_chk(app, app.scr_hensu[1], tbl_make_base[0], tbl_make_makFlg[0]) >= 0)
			{
				char_make_ctrl(app);
			}
			app.chrMakChk = false;
		}
	}

    /// <summary>
    /// Runs once per raised mes_worp_flg. On the same map (or map 207), with scr_flg[1210] clear,
    /// it moves the character in place and plays a one-time effect when scr_flg[KEY_DIR_ANA_ALL4]
    /// is 2. Otherwise it changes map through scr_hensu[260] and hides the map name unless
    /// scr_flg[71] is set.
    /// </summary>
    private void mes_worp_chk(global::gameSystem.GameLib app)
	{
		if (app.mes_worp_flg != 0)
		{
			if ((app.worpMap == 207 || app.worpMap == app.mapNum) && app.scr_flg[1210] == 0)
			{
				chara_worp(app, (short)app.worpPosX,(short)app.worpPosY,(sbyte)app.worpMuki);
				if (app.scr_flg[KEY_DIR_ANA_ALL4] == 2)
				{
					efe_set(app, 11, 4, 480, 320, 0);
					app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
				}
			}
			else
			{
				set_map_pos(app, app.scr_hensu[260]);
				app.scr_hensu[6] = 6;
				if (app.scr_flg[71] == 0)
				{
					app.map_name_cancel = (sbyte)1;
				}
			}
			app.mes_worp_flg = 0;
		}
	}



    /// <summary>
    /// Accepts only event numbers 0..169 that are not in flg_eve_sys_set_cancel_tbl; anything else
    /// returns false.
    /// </summary>
    private bool flg_eve_sys_set_chk(global::gameSystem.GameLib app,int eve)
	{

		int i;
		bool ret = true;

		if (eve >= 0 && eve < 170)
		{
			i = 0;
			while (i < flg_eve_sys_set_cancel_tbl.Length)
			{
				if (eve == flg_eve_sys_set_cancel_tbl[i])
				{
					ret = false;
					break;
				}
				i++;
			}
		}
		else
		{
			ret = false;
		}

		return ret;
	}

    private void flg_eve_sys_set(GameLib app, int eve)
	{
		if (flg_eve_sys_set_chk(app, eve))
		{
			// Events 0..169 map to flags scr_flg[230] through scr_flg[399].
			app.scr_flg[230 + eve] = 1;
		}

	}

    /// <summary>
    /// Setting 1 gives a message step of 10 and setting 0 gives 5; any other value leaves
    /// scr_msg_cnt_add unchanged.
    /// </summary>
    private void txt_spd_chg(global::gameSystem.GameLib app)
	{
		if (app.sys_save[6] == 1)
		{
            app.scr_msg_cnt_add = 10;
		}
		else if (app.sys_save[6] == 0)
		{
            app.scr_msg_cnt_add = 5;
        }
	}

    /// <summary>
    /// Returns the first of the 30 slots whose first entry is 9999, or -1 if there is none.
    /// </summary>
    private int get_top_msg_idx(global::gameSystem.GameLib app)
	{

		int i, idx = -1;
		for (i = 0; i < 30; i++)
		{
			if (app.top_msg_tbl[i][0] == 9999)//keyIdx
			{
				idx = i;
				break;
			}
		}

		return idx;
	}

    /// <summary>
    /// Returns the first of the 30 slots holding an empty string, or -1 if there is none. Every
    /// top_msg entry must be non-null, because .Length on null throws.
    /// </summary>
    private int get_top_msg_idx2(global::gameSystem.GameLib app)
	{
		int i, idx = -1;
		for (i = 0; i < 30; i++)
		{
			if (app.top_msg[i].Length <= 0)
			{
				idx = i;
				break;
			}
		}

		return idx;
	}


    /// <summary>
    /// Finds the first "T(", then the first ')' at or after it, and stores the text after that ')'
    /// in a free top_msg slot. "abcT(x)rest" stores "rest". Without "T(" nothing is stored, and a
    /// ')' that ends the string stores an empty string.
    /// </summary>
    private void del_msg_com(global::gameSystem.GameLib app, string msg)
	{
		int i;
		int max;
		int parseIdx;
		int pageCnt;

		{
			string chkBuf = msg;
			max = msg.Length;
			
			i = 0;
			while (i < max)
			{
				if (chkBuf[i] == 'T' && i + 1 < max && chkBuf[i + 1] == '(')
				{
					break;
				}
				i++;
			}
			pageCnt = 0;
			while (i < max)
			{
				// pageCnt makes only the first ')' count; the loop still runs to the end of the
				// string.
				if (pageCnt == 0 && chkBuf[(int)i] == ')')
				{
					if (i < max)
					{
						parseIdx = get_top_msg_idx2(app);
						if (parseIdx >= 0)
						{
                            app.top_msg[parseIdx] = msg.Substring(i + 1);
						}
					}
					pageCnt = 1;
				}
				i++;
			}
		}
	}

    /// <summary>
    /// Appends each run from a '%' through the next ')' inclusive: "a%b(1)c" appends "%b(1)". A run
    /// with no ')' is copied to the end. After the break, the for loop's i++ steps past the ')'.
    /// </summary>
    private void del_msg_str(GameLib app, StringBuilder ret_msg, string msg)
    {
        int i;
        int max;

        {
            max = msg.Length;
            for (i = 0; i < max; i++)
            {
                if (msg[i] == '%')
                {
                    while (i < max)
                    {
                        ret_msg.Append(msg.Substring(i, 1));
                        if (msg[i] == ')')
                        {
                            break;
                        }
                        i++;
                    }
                }
            }
        }

    }
    
	
	/// <summary>
	/// ret_msg gets the text with every %...% span removed. ret_msg2 keeps the opening '%' and the
	/// span text but drops the closing '%'. "ab%x%c" gives "abc" and "ab%xc".
	/// </summary>
	private void del_com_str(global::gameSystem.GameLib app, StringBuilder ret_msg, StringBuilder ret_msg2, string msg)
	{

		int i;
		int max;
		{
			max = msg.Length;
			for (i = 0; i < max; i++)
			{
				if (msg[i] == '%')
				{
                    ret_msg2.Append(msg.Substring(i,1));
					i++;
        			for (; i < max; i++)
        			{
						if (msg[i] == '%')
						{
							break;
						}
                        ret_msg2.Append(msg.Substring(i, 1));
					}
				}
                else
                {
                    ret_msg.Append(msg.Substring(i,1));
                    ret_msg2.Append(msg.Substring(i,1));
				}
			}
		}
	}

	
    /// <summary>
    /// Goes back one page, wrapping from the first page to the last. menu_show_max must be nonzero.
    /// With max 10, 4 per page, start 0 and cursor 1: start 8, cursor 9. With max 8 and cursor 3,
    /// (8 / 4) * 4 equals max, so start becomes 4 and cursor 7.
    /// </summary>
    private void menu_page_up(ref int menu_start, ref int menu_csr, int menu_max, int menu_show_max)
    {        
		if(menu_start - menu_show_max < 0) 
		{
			menu_start = (menu_max / menu_show_max) * menu_show_max;
 			if(menu_start == menu_max)
			{
				menu_start = menu_max - menu_show_max;
				menu_csr = menu_csr + ((menu_max - menu_show_max) / menu_show_max) * menu_show_max;
			}
			else
			{
				menu_csr = menu_csr + ((menu_max / menu_show_max) * menu_show_max);
			}	 
			
			// Clamps a cursor that would pass the last item after wrapping onto a short last page.
			if(menu_csr >= menu_max)
			{
				menu_csr = menu_max - 1;
			}
		}
		else
		{
			menu_start = menu_start - menu_show_max;
			menu_csr = menu_csr - menu_show_max;
		}
    }
	
    /// <summary>
    /// Goes forward one page, wrapping from the last page to start 0 and keeping the cursor's
    /// position within the page (cursor % menu_show_max).
    /// </summary>
    private void menu_page_down(ref int menu_start, ref int menu_csr, int menu_max, int menu_show_max, int menu_xlen)
    {
		if(menu_start + menu_show_max >= menu_max)
		{
			menu_start = 0;
			menu_csr = menu_csr % menu_show_max;			
		}
		else
		{
			menu_start = menu_start + menu_show_max;	
			menu_csr = menu_csr + menu_show_max;	
						
			if(menu_csr >= menu_max)
			{
				// A cursor past the end moves to the first column of the last row: max 10,
				// menu_xlen 2 and cursor 11 give (9 / 2) * 2 = 8.
				menu_csr = ((menu_max - 1) / menu_xlen) * menu_xlen;
			}					
		}
    }
	
    /// <summary>
    /// Fills the background when bcol is not -1. With no dialog open and at least one item, it
    /// handles shortcut keys, confirmation and cursor movement. Returns the confirmed index, or -1
    /// while nothing is chosen.
    /// </summary>
    private int menu_proc(GameLib app, string[] tbl,int dsp_max,int max, int x, int y, int sizex, int sizey, int bcol, int scol, int ncol,int height, int flg)
	{			
		int _menu_csr = 0;
		int ret_val = -1;

		int key_push_flg = 0;



        if (bcol != -1)
        {
            __setColor(app, bcol);
            _fillRect(x, y, sizex, sizey);
        }
			
		if (app.dialogFlg == 0)
		{
            if (max > 0)
            {
                // A shortcut trigger within mask 458752 is taken only while no joyCnt bit in mask
                // 1225 is held. The entry is menu_idx_start + get_sc_key_idx(...) - 4. Pressing
                // the shortcut of the entry that is already selected confirms it.
                if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 458752L) != 0)
                {
                    _menu_csr = app.menu_idx_start + get_sc_key_idx(app.joyTrg & 458752L) - 4;
                    if (app.menu_csr != _menu_csr)
                    {
                        app.menu_csr = _menu_csr;
                        snd_req_sub(app, 13, 1);
                    }
                    else
                    {
                        key_push_flg = 1;
                    }
                }
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || key_push_flg == 1)
                {
                    snd_req_sub(app, 14, 1);
                    return app.menu_csr;
                }

                // item_csr_move_sub receives the cursor and the page start in a two-element array;
                // both are copied back afterward.
                int[] new_csr = new int[] { app.menu_csr, app.menu_idx_start };
                item_csr_move_sub(app, new_csr, dsp_max, max, 1);
                app.menu_csr = new_csr[0];
                app.menu_idx_start = new_csr[1];
            }
		}
		
		return ret_val;
	}


    /// <summary>
    /// Returns 1 when the enemy in battle slot idx matches an entry in the local list. Enemy slots
    /// follow the btl_ply_max player slots, so with btl_ply_max 4, idx 5 reads btl_emy_no[1].
    /// </summary>
    private int non_jaaku_mon_chk(GameLib app, int idx)
    {
        int i, cnt;
        int ret_val = 0;
        int[] jaaku_mon_no = new int[] { 
            999,
        };

        cnt = jaaku_mon_no.Length;

        for (i = 0; i < cnt; i++)
        {
            if (jaaku_mon_no[i] == app.btl_emy_no[idx - (int)app.btl_ply_max])
            {
                ret_val = 1;
                break;
            }
        }

        return (ret_val);
    }


    private void dam_sound_req(GameLib app, int skl_idx, int num, int wait)
    {
    }

    /// <summary>
    /// Runs only outside auto battle and when sys_save[22] is 1. It requests the effect for skill
    /// skillIdxSta from efe_tbl, and on the last hit (atk_num == max_atk_num - 1) also the one from
    /// end_efe_tbl. Only the first matching row of each table is used.
    /// </summary>
    private void skl_ran_efe_req(GameLib app, int wait, int tag, int atk_num, int max_atk_num)
    {
        if (!app.btl_auto_flg && app.sys_save[22] == 1)
        {
            int i, cnt;

            // skill, effect, wait offset, wait in frames (1) or in percent (0)
            short[][] efe_tbl = new short[][]
            {
                new short[] {41,  45,  30, 1},
                new short[] {52,  58,  11, 1},
                new short[] {54,  53,  15, 1},
                new short[] {56,  148, 10, 0},
                new short[] {58,  150, 10, 0},
                new short[] {61,  173, 10, 0},
                new short[] {65,  398, 10, 1},
                new short[] {66,  156, 12, 0},
                new short[] {75,  267, 5,  0},
                new short[] {77,  244, 15, 0},
                new short[] {78,  268, 5,  0},
                new short[] {80,  188, 10, 0},
                new short[] {83,  245, 15, 0},
                new short[] {88,  246, 5,  0},
                new short[] {90,  204, 15, 0},
                new short[] {99,  279, 15, 0},
                new short[] {105, 407, 15, 1},
                new short[] {106, 409, 10, 1},
                new short[] {108, 411, 10, 1},
                new short[] {112, 415, 10, 1},
                new short[] {113, 416, 10, 1},
                new short[] {123, 68,  15, 1},
                new short[] {125, 69,  15, 1},
                new short[] {126, 69,  15, 1},
                new short[] {129, 66,  15, 1},
                new short[] {160, 95,  15, 1},
                new short[] {162, 97,  15, 1},
                new short[] {219, 139, 15, 1},
                new short[] {220, 139, 15, 1},
            };

            // effects added after the last hit
            short[][] end_efe_tbl = new short[][]
            {
                new short[] {56,  230, 15, 0},
                new short[] {61,  230, 15, 0},
                new short[] {65,  230, 9,  0},
                new short[] {77,  230, 0,  0},
                new short[] {80,  252, 0,  0},
                new short[] {83,  258, 15, 0},
                new short[] {88,  258, 15, 0},
                new short[] {90,  258, 15, 0},
                new short[] {99,  254, 15, 0},
                new short[] {105, 257, 15, 0},
                new short[] {106, 257, 15, 0},
                new short[] {112, 257, 15, 0},
            };

            int[] pos = new int[3];
            float size = 1f;
            int atk_chr = app.btl_act_que_tbl[0];

            // effect_set_flg stays true only while the requests below are made.
            app.effect_set_flg = true;
            efe_pos_set(app, tag, 0, pos);

            cnt = efe_tbl.Length;

            // During a combo, bcombo_num_idx 2 or 3 takes the first or second linked character
            // from yell_link_chr_idx as the attacker for the source position.
            if (app.bcombo_ply_flg)
            {
                if (app.bcombo_num_idx == 2)
                {
                    atk_chr = yell_link_chr_idx[(int)app.btl_act_que_tbl[0]][0];
                }
                else if (app.bcombo_num_idx == 3)
                {
                    atk_chr = yell_link_chr_idx[(int)app.btl_act_que_tbl[0]][1];
                }
            }

            for (i = 0; i < cnt; i++)
            {
                if (efe_tbl[i][0] == app.skillIdxSta)
                {
                    // Skills 55 to 114 keep size 1; end effects always use btl_efe_size_get.
                    if (app.skillIdxSta < 55 || app.skillIdxSta >= 115)
                    {
                        size = btl_efe_size_get(app, tag);
                    }

                    if (efe_tbl[i][3] == 1)
                    {
                        app.battle_efe_idx = (short)effect_request(efe_tbl[i][1], pos[0], pos[1], pos[2], tag + 1, wait - efe_tbl[i][2], size, tag_pos_vec_get(app, atk_chr), tag_pos_vec_get(app, tag));
                    }
                    else
                    {
                        // Percent-type rows pass a negated value: wait 40 and offset 10 give (30 *
                        // 100 / 30) * -1 = -100.
                        app.battle_efe_idx = (short)effect_request(efe_tbl[i][1], pos[0], pos[1], pos[2], tag + 1, (wait - efe_tbl[i][2]) * 100 / 30 * -1, size, tag_pos_vec_get(app, atk_chr), tag_pos_vec_get(app, tag));
                    }
                    break;
                }
            }

            if (max_atk_num - 1 == atk_num)
            {
                cnt = end_efe_tbl.Length;
                for (i = 0; i < cnt; i++)
                {
                    if (end_efe_tbl[i][0] == app.skillIdxSta)
                    {
                        if (end_efe_tbl[i][3] == 1)
                        {
                            app.battle_efe_idx = (short)effect_request(end_efe_tbl[i][1], pos[0], pos[1], pos[2], tag + 1, wait + end_efe_tbl[i][2], btl_efe_size_get(app, tag), tag_pos_vec_get(app, atk_chr), tag_pos_vec_get(app, tag));
                        }
                        else
                        {
                            // End effects add their offset instead of subtracting it: wait 40 and
                            // offset 15 give 55 * 100 / 30 = 183, passed as -183.
                            app.battle_efe_idx = (short)effect_request(end_efe_tbl[i][1], pos[0], pos[1], pos[2], tag + 1, (wait + end_efe_tbl[i][2]) * 100 / 30 * -1, btl_efe_size_get(app, tag), tag_pos_vec_get(app, atk_chr), tag_pos_vec_get(app, tag));
                        }
                        break;
                    }
                }
            }

            app.effect_set_flg = false;
        }
    }

    /// <summary>
    /// Finds the row whose first element is skl_idx and returns the wait for hit wait_idx plus
    /// shared_data.wait_ofs. Skill 41 with wait_idx 2 gives 75 + wait_ofs. A skill with no row
    /// returns 0 without the offset. wait_idx must be below the row length minus one; skill 41
    /// allows 0..3.
    /// </summary>
    private int skill_draw_dam_wait_get(GameLib app, int skl_idx, int wait_idx, int max)
    {
        int i;
        int ret_val = 0;

        short[][] wait_tbl = new short[][] 
        {  
            new short[] {41,  45,  75,  105, 135},
            new short[] {43,  30,  45,  60,  75,  90,  105},
            new short[] {52,  11,  22,  33,  44,  55,  66,  77,  88},
            new short[] {53,  30,  45,  60,  75,  90,  105, 120, 135, 150},
            new short[] {54,  15,  30,  45,  60,  75,  90,  105, 120, 135},
            new short[] {56,  64,  74,  84,  94,  104, 114},
            new short[] {58,  55,  65,  75,  85,  95,  105},
            new short[] {61,  55,  65,  75,  85,  95,  105, 115, 125},
            new short[] {62,  55,  62,  69,  76,  83,  90,  97,  104, 111, 118, 125, 132, 139, 146, 153},
            new short[] {64,  75,  80},
            new short[] {65,  55,  62,  69,  76,  83,  90,  97,  104, 111, 118, 125, 132, 139, 146, 153, 160, 167, 174, 181, 188},
            new short[] {66,  62,  69,  76,  83,  90,  97,  104, 111, 118, 125, 132, 139, 146, 153, 160, 167, 174, 181, 188, 195, 202, 209, 216, 223},
            new short[] {69,  60,  66,  72},
            new short[] {70,  54,  56,  58,  60},
            new short[] {71,  80,  90},
            new short[] {72,  60,  70,  80,  90},
            new short[] {75,  90,  95,  100, 105, 110, 115},
            new short[] {76,  60,  70,  80,  90,  100, 110, 120, 130, 140, 150, 160, 170},
            new short[] {77,  60,  70,  80,  90,  100, 110, 120, 130},
            new short[] {78,  93,  99,  105, 111, 117, 123, 129, 135, 141},
            new short[] {80,  60,  65,  70,  75,  85},
            new short[] {83,  60,  65,  70,  75,  80,  85,  90,  95},
            new short[] {88,  60,  65,  70,  75,  80,  85,  90,  95,  100, 105, 110, 115},
            new short[] {89,  60,  70,  80},
            new short[] {90,  60,  65,  70,  75,  80,  85,  90,  95,  100, 105, 110, 115},
            new short[] {99,  40,  55,  70,  85,  100},
            new short[] {91,  30,  40,  77},
            new short[] {94,  60,  68,  76,  84,  92},
            new short[] {97,  30,  40,  77,  93,  103, 140},
            new short[] {98,  60,  63,  66,  69,  72,  75,  78,  81,  84,  87,  90,  93},
            new short[] {101, 15,  24,  33,  42,  51,  60,  100, 105, 110},
            new short[] {102, 55,  80,  90,  100, 140, 145, 150, 155, 160, 165},
            new short[] {104, 45,  55,  65,  75,  85},
            new short[] {105, 45,  55,  65,  75,  85},
            new short[] {106, 54,  69,  84,  99},
            new short[] {108, 54,  69,  84,  99,  114, 129},
            new short[] {111, 65,  70,  75,  80,  85,  90,  95,  100},
            new short[] {112, 55,  70,  85},
            new short[] {113, 55,  65,  75,  85,  95,  105, 115, 125, 135, 145},
            new short[] {123, 15,  30},
            new short[] {125, 15,  30,  45,  60},
            new short[] {126, 15,  30,  45,  60,  75,  90},
            new short[] {129, 15,  30,  45,  60},
            new short[] {134, 15,  30},
            new short[] {135, 15,  30,  45},
            new short[] {160, 15,  30,  45,  60},
            new short[] {162, 30,  50,  70,  90,  110, 130},
            new short[] {148, 10,  20},
            new short[] {165, 30,  45,  60},
            new short[] {219, 15,  30,  45},
            new short[] {220, 15,  30,  45},
        };



        // On a jagged array GetLength(0) is the number of rows, the same as Length.
        int cnt = wait_tbl.GetLength(0);
        for (i = 0; i < cnt; i++)
        {
            if (wait_tbl[i][0] == skl_idx)
            {
                ret_val = wait_tbl[i][wait_idx + 1] + shared_data.wait_ofs;
                break;
            }
        }

        return ret_val;
    }

    /// <summary>
    /// Returns 1 when ace_soubi_chk reports item 228 for character idx, otherwise 0.
    /// </summary>
    private int non_death_chk(GameLib app, int idx)
    {
        int ret_val = 0;

        if (ace_soubi_chk(app, idx, 228) != 0)
        {
            ret_val = 1;
        }

        return (ret_val);
    }

    private void chr_non_draw_req(GameLib app, int skl_no, int chr_no)
    {

    }
}
