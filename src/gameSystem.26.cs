/*
 * Runs random field encounters, the area-name banner, the map monster image slots, the held-item
 * lists and battle status rolls. All of it works through state on GameLib, mostly the scr_hensu
 * and scr_flg arrays. encounter_init rolls two step counters into scr_hensu[1092] and
 * scr_hensu[1106]. encounter_chk spends them as the player moves, picks a monster group into
 * scr_hensu[317] when scr_hensu[1106] reaches zero, and calls encounter_init again whenever
 * scr_hensu[1092] runs out. map_name_chk arms the banner, map_name_ctrl advances its phase and
 * countdown each frame, and map_name_draw renders the stage that matches the countdown.
 */
using System;
using UnityEngine;

public partial class gameSystem
{

/// <summary>
/// Rolls a fresh encounter countdown. t is a percent modifier: a positive t would shrink e (base
/// count), r (minimum trigger point) and i (random spread), and a negative t grows them. The two
/// shifts then multiply both counters by 4. Because scr_hensu[1106] is drawn from [r,
/// scr_hensu[1092] - 1], it always ends below scr_hensu[1092].
/// </summary>
private void encounter_init(GameLib app)
{
	int e = 0;
	
	app.encounter_init_flg = 0;
	int t = 0;
	
	if(app.enco_chk_flg == 1){
		app.enco_chk_flg = 0;
	}
	
	// A scr_hensu[299] of 0 uses the built-in bases below; any other value indexes
	// encount_hosuu_tbl.
	if(app.scr_hensu[299] == 0){
		if(app.scr_flg[37] != 1){
			e = 30 + 30 * t / 100;
			int r = 15 + 15 * t / 100;
			int i = 25;
			
			// When monster_lv_chk returns 0 for the enemy area under the player, t becomes -25,
			// and the negative branch scales everything to 125%: e 30→37, r 15→18, i 25→31. More
			// steps are then needed before an encounter.
			if(monster_lv_chk(app,app.map_emy_data[(int)(app.gchr_x[app.plyIdx] / app.map_cel_size)][(int)(app.gchr_y[app.plyIdx] / app.map_cel_size)]) == 0){
				t = -25;
			}
			
			if(t != 9999){
				if(t > 0){
					e = e * (100 - t) / 100;
					r = r * (100 - t) / 100;
					i = i * (100 - t) / 100;
				}else if(t < 0){
					t *= -1;
					e = e * (100 + t) / 100;
					r = r * (100 + t) / 100;
					i = i * (100 + t) / 100;
				}
				
				// i is the divisor of a modulo, so it is kept at 1 or above.
				if(i == 0){
					i = 1;
				}
			}
			
			// Example with t = 0: srnd%25 = 10 gives 40, and srnd%(40-15)+15 may give 20, so after
			// the shifts scr_hensu[1106] = 80 and scr_hensu[1092] = 160. The divisor
			// scr_hensu[1092] - r stays positive because e already exceeds r.
			app.scr_hensu[1092] = (short)(e + srnd(app) % i);
			int n = srnd(app) % (app.scr_hensu[1092] - r) + r;
			app.scr_hensu[1106] = (short)(n << 2);
			app.scr_hensu[1092] <<= 2;
		}else{
			e = 50 + 50 * t / 100;
			int r = 20 + 20 * t / 100;
			int i = 21;
			
			if(t != 9999){
				if(t > 0){
					e = e * (100 - t) / 100;
					r = r * (100 - t) / 100;
					i = i * (100 - t) / 100;
				}else if(t < 0){
					t *= -1;
					e = e * (100 + t) / 100;
					r = r * (100 + t) / 100;
					i = i * (100 + t) / 100;
				}
				
				if(i == 0){
					i = 1;
				}
			}
			
			app.scr_hensu[1092] = (short)(e + srnd(app) % i);
			int n = srnd(app) % (app.scr_hensu[1092] - r) + r;
			app.scr_hensu[1106] = (short)(n << 2);
			app.scr_hensu[1092] <<= 2;
		}
	}else{
		// Table bases for the area in scr_hensu[299]. Example: row {2, 1} gives scr_hensu[1092] of
		// 2..20 before the shift, and scr_hensu[1106] in 1..that value minus 1.
		e = encount_hosuu_tbl[app.scr_hensu[299]][0] + encount_hosuu_tbl[app.scr_hensu[299]][0] * t / 100;
		int r = encount_hosuu_tbl[app.scr_hensu[299]][1] + encount_hosuu_tbl[app.scr_hensu[299]][1] * t / 100;
		int i = 19;
		
		// Here the monster_lv_chk case uses -50, which scales to 150%: row {30, 10} becomes e 45,
		// r 15, i 28.
		if(monster_lv_chk(app,app.map_emy_data[(int)(app.gchr_x[app.plyIdx] / app.map_cel_size)][(int)(app.gchr_y[app.plyIdx] / app.map_cel_size)]) == 0){
			t = -50;
		}
		
		if(t != 9999){
			if(t > 0){
				e = e * (100 - t) / 100;
				r = r * (100 - t) / 100;
				i = i * (100 - t) / 100;
			}else if(t < 0){
				t *= -1;
				e = e * (100 + t) / 100;
				r = r * (100 + t) / 100;
				i = i * (100 + t) / 100;
			}
			
			if(i == 0){
				i = 1;
			}
		}
		
		app.scr_hensu[1092] = (short)(e + srnd(app) % i);
		int n = srnd(app) % (app.scr_hensu[1092] - r) + r;
		app.scr_hensu[1106] = (short)(n << 2);
		app.scr_hensu[1092] <<= 2;
	}
	
	// Clears the grace counter that encounter_chk runs down before it touches the countdown.
	app.scr_hensu[310] = 0;
}

/// <summary>
/// Movement-driven encounter check. The locals work as follows: n turns the whole check off, e
/// marks a move that changed both x and y, and f records why the countdown was skipped. f is 1 when
/// gctrl_chr_idx_search found a character and 2 for a tile with negative enemy data. j counts the
/// step units charged to scr_hensu[1094], and a is set once an encounter starts.
/// </summary>
private void encounter_chk(GameLib app)
{
	int f = 0;
	int t = 0;
	Int32 r;
	int n = 0;
	int a = 0;
	int m = app.scr_flg[37] == 1 ? 1 : 0;
	int u = 0;
	int e = 0;
	int i = 0;
	int b, x, _h, h;
	int j = 1;
	
	f = 0;
	
	// Counter 1097 advances only on frames with no message wait and no character movement in
	// progress.
	if(app.scr_msg_wait == 0 && app.chr_mov_flg == 0){
		Update_Counter(app, 1097, 1);
	}
	
	// && binds tighter than ||. The check is turned off either by area 23 with scr_flg[93] clear
	// or by accessory 257 found by all_ace_soubi_chk.
	if (app.scr_hensu[299] == 23 && app.scr_flg[93] == 0 || all_ace_soubi_chk(app, 257, 0) != 0)
	{
		n = 1;
	}
	
	if(u == 9999){
		u = 1;
	}else{
		u = 0;
	}
	
	// Checks run only with no message wait, no movement in progress, map_emy_flg set and
	// scr_flg[37] not 2.
	if(n == 0 && app.scr_msg_wait == 0 && app.chr_mov_flg == 0 && app.map_emy_flg != 0 && app.scr_flg[37] != 2 && u == 0){
		// Both coordinates must differ from the last position for the move to count as diagonal;
		// only a diagonal move gets a distance-based step weight.
		if(app.ply_old_x != app.gchr_x[app.plyIdx] && app.ply_old_y != app.gchr_y[app.plyIdx]){
			e = 1;
		}
		
		app.enco_chk_flg = 1;
		t = gctrl_chr_idx_search(app,app.plyIdx,app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx],4);
	
		// A character found at the player's position (search argument 4) bypasses all countdown
		// work and leaves scr_flg[28] as it is.
		if(t >= 0){
			f = 1;
		}
		
		if(f == 0){
			t = app.gchr_x[app.plyIdx] / app.map_cel_size;
			_h = app.gchr_y[app.plyIdx] / app.map_cel_size;
			
			// Outside the scr_flg[37] = 1 state, tiles with negative enemy data never count down.
			// They only add to scr_flg[28] and set j for scr_hensu[1094].
			if(app.map_emy_data[t][_h] < 0 && m == 0){
				f = 2;
				r = 1;
				
				if(e != 0){
					// Step weight: each axis gives |delta| / 15, raised to 1 when it is 0, and the
					// two are summed. Example: moving 15 px right and 15 px down gives 1 + 1 = 2;
					// moving 30 and 10 gives 2 + 1 = 3.
					x = (app.gchr_x[app.plyIdx] - app.ply_old_x) / 15;
					
					if(x < 0){
						x *= -1;
					}else if(x == 0){
						x = 1;
					}
					
					h = (app.gchr_y[app.plyIdx] - app.ply_old_y) / 15;
					
					if(h < 0){
						h *= -1;
					}else if(h == 0){
						h = 1;
					}
					
					r = x + h;
				}
				
				// scr_flg[28] grows only while below 16, and the last weight can carry it past 16
				// (15 + 2 = 17). j equals r either way.
				if(app.scr_flg[28] < 16){
					j = 0;
					
					for(t = 0;t < r;t++){
						app.scr_flg[28]++;
						j++;
					}
				}else{
					j = (int)r;
				}
			}
			
			if(f == 0){
				// Standing on a tile with enemy data restarts the scr_flg[28] run.
				app.scr_flg[28] = 0;
				
				// Accessory 258 zeroes both counters. With debBtlFlg at 0, the first loop pass
				// below then sets b, drives scr_hensu[1092] to -1 and re-rolls through
				// encounter_init, so an encounter is attempted on this step.
				if(all_ace_soubi_chk(app, 258, 0) != 0)
				{
					app.scr_hensu[310] = 0;
					app.scr_hensu[1106] = 0;
					app.scr_hensu[1092] = 0;
				}
				
				// While the grace counter scr_hensu[310] is positive, the countdown is frozen. The
				// counter drops by 1, or by 2 on a diagonal move while it is still positive.
				if(app.scr_hensu[310] > 0){
					app.scr_hensu[310]--;
					
					if(e != 0 && app.scr_hensu[310] > 0){
						app.scr_hensu[310]--;
					}
				}else if(app.debBtlFlg == 0){
					t = 0;
					b = 0;
					r = 1;
					
					if(e != 0){
						x = (app.gchr_x[app.plyIdx] - app.ply_old_x) / 15;
						
						if(x < 0){
							x *= -1;
						}else if(x == 0){
							x = 1;
						}
						
						h = (app.gchr_y[app.plyIdx] - app.ply_old_y) / 15;
						
						if(h < 0){
							h *= -1;
						}else if(h == 0){
							h = 1;
						}
						
						r = x + h;
					}
					
					j = 0;
					
					// One pass per unit of step weight. scr_hensu[1106] at 0 marks an encounter
					// (b); it then goes to -1 and stays there, so a countdown fires at most once.
					// scr_hensu[1092] reaching 0 re-rolls both counters and ends the loop, so j
					// holds the units actually spent.
					for(t = 0;t < r;t++){
						j++;
						
						if(app.scr_hensu[1106] == 0){
							b = 1;
						}
						
						if(app.scr_hensu[1106] >= 0){
							app.scr_hensu[1106]--;
						}
						
						app.scr_hensu[1092]--;
						
						if(app.scr_hensu[1092] <= 0){
							encounter_init(app);
							break;
						}
					}
					
					if(b != 0){
						t = app.gchr_x[app.plyIdx] / app.map_cel_size;
						b = app.gchr_y[app.plyIdx] / app.map_cel_size;
						// -1 means no group; the monster_lv_chk test below can also put it back to
						// -1.
						app.scr_hensu[317] = -1;
						
						if(app.scr_flg[37] == 1){
							app.scr_hensu[1107] = 0;
							r = sea_monster_group_get(app,t,b);
							// The group row comes from sea_monster_group_get in the scr_flg[37] =
							// 1 state and otherwise from the tile's enemy data. A random entry of
							// that map_monster_group_tbl row is then chosen.
							i = srnd(app) % map_monster_group_tbl[(int)r].Length;
							app.scr_hensu[317] = map_monster_group_tbl[(int)r][(int)i];
						}else if(app.map_emy_data[t][b] >= 0){
							app.scr_hensu[1107] = 0;
							r = app.map_emy_data[t][b];
							i = srnd(app) % map_monster_group_tbl[(int)r].Length;
							app.scr_hensu[317] = map_monster_group_tbl[(int)r][(int)i];
						}
						
						// While scr_hensu[1094] is non-zero, areas for which monster_lv_chk
						// returns 0 give no encounter.
						if(app.scr_hensu[1094] != 0){
							if(monster_lv_chk(app,app.map_emy_data[t][b]) == 0){
								app.scr_hensu[317] = -1;
							}
						}
						
						// Starts the encounter with effect 22, map_effect_mode, sound 16 and
						// ply_next_pos_init. a = 1 keeps scr_hensu[1094] from being charged on
						// this step.
						if(app.scr_hensu[317] >= 0){
							efe_set(app,22,12,0,0,0);
							app.map_effect_mode = 1;
							snd_req_sub(app,16, 1);
							a = 1;
							ply_next_pos_init(app);
						}
					}
				}
			}
		}
	}
	
	// scr_hensu[1094] is charged j: 1 by default, the step weight on negative tiles, or the loop
	// passes spent. When it reaches 0 it is clamped to 0, the countdown is re-rolled and
	// set_eat_data(app, 0, 33) runs.
	if(app.scr_msg_wait == 0 && app.chr_mov_flg == 0 && app.scr_hensu[1094] > 0 && a == 0){
		app.scr_hensu[1094] -= (short)j;
		
		if(app.scr_hensu[1094] <= 0){
			app.scr_hensu[1094] = 0;
			encounter_init(app);
			set_eat_data(app,0,33);
		}
	}
}

/// <summary>
/// Arms the area-name banner when idx changes. The banner starts at phase 1 with a countdown of 50
/// and is centered at x 480, since map_name_ctrl adds 240 to map_name_x. Calling with the current
/// idx, or while map_name_cancel is set, turns the banner off, and that call consumes the cancel
/// flag.
/// </summary>
private void map_name_chk(GameLib app, int idx)
{
	if(app.map_name_idx != idx && app.map_name_cancel == 0){
		app.map_name_idx = idx;
		
		if(idx > 0){
			app.map_name_pos_x = 480;
			app.map_name_pos_x2 = 0;
			app.map_disp_col = 0;
			app.map_disp_col_time = 0;
			app.map_name_x = 240;
			app.map_name_x2 = 420;
			app.map_name_y = 200;
			app.map_name_pha = 1;
			app.map_name_cnt = 50;
			// The width is measured at font size 30, the size map_name_draw draws with, plus 68 px
			// of frame. The font is restored to 22 afterwards.
			setFont(0, 30);
			
			if(japan){
				app.map_name_width = (short)(get_str_width(map_str[idx]) + 68);
			}else{
				app.map_name_width = (short)(get_str_width(e_map_str[idx]) + 68);
			}
			setFont(0, 22);
		}else{
			app.map_name_pha = 0;
		}
	}else{
		app.map_name_pha = 0;
		app.map_name_idx = idx;
		app.map_name_cancel = 0;
	}
}

/// <summary>
/// Each frame, once scr_flg[71] has counted down to 0 and eveChrCnt is positive, advances the
/// countdown. Phase 1 runs 50→47, phase 2 runs 47→13 and phase 3 runs 13→-1, after which the phase
/// becomes 0. The frame that switches phase does not decrement.
/// </summary>
private void map_name_ctrl(GameLib app)
{
	int x;

	if(app.map_name_pha != 0 && app.eveChrCnt > 0){
		if(app.scr_flg[71] > 0){
			app.scr_flg[71]--;
		}else{
			if(app.map_name_pha == 1){
				if(app.map_name_cnt >= 48){
					app.map_name_cnt--;
				}else{
					app.map_name_pha = 2;
				}
			}else if(app.map_name_pha == 2){
				if(app.map_name_cnt >= 14){
					app.map_name_cnt--;
				}else{
					app.map_name_pha = 3;
				}
			}else if(app.map_name_pha == 3){
				if(app.map_name_cnt >= 0){
					app.map_name_cnt--;
				}else{
					app.map_name_pha = 0;
				}
			}
			
			// Drawing happens on every active frame and sets map_rewrite_flg, though map_name_draw
			// draws nothing during phase 1.
			if(app.map_name_pha != 0){
				x = app.map_name_x + 240;
				map_name_draw(app,app.map_name_idx, x, app.map_name_x2, app.map_name_y);
				app.map_rewrite_flg = 1;
			}
		}
	}
}

/// <summary>
/// Draws one of three stages chosen by map_name_cnt, mirrored for opening and closing. A count of
/// 44 or more, or 4 or less, gives a closed bar; 40..43 or 5..8 gives a one-row panel; 9..39 gives
/// the full two-row panel. Nothing is drawn below 1 or in phase 1. Example: cnt 47 in phase 2 shows
/// the closed bar, and cnt 41 the one-row panel.
/// </summary>
private void map_name_draw(GameLib app, int idx, int x, int x2, int y)
{
	int a, b;
	int w;
	int _x, _y;
	
	setFont(0, 30);
	
	if(app.map_name_cnt >= 1 && app.map_name_pha > 1){
		w = app.map_name_width;
		// The left end cap sits 18 px left of the centered body, and the right cap starts at _x +
		// 18 + w.
		_x = x - w / 2 - 18;
		_y = y;
		
		if(app.map_name_cnt >= 44 || app.map_name_cnt <= 4){
			draw_ptn(app,100,_x,_y);
			draw_ptn(app,102,_x + 18 + w,_y);
			_x = x - w / 2;
			_y = y + 2;
			__setColor(app,5386500);
			_fillRect(_x,_y,w,14);
			__setColor(app,10256961);
			_fillRect(_x + 2,_y + 2,w - 4,2);
			_fillRect(_x + 2,_y + 10,w - 4,2);
			__setColor(app,12889969);
			_fillRect(_x + 2,_y + 4,w - 4,2);
			_fillRect(_x + 2,_y + 8,w - 4,2);
			__setColor(app,16247224);
			_fillRect(_x + 2,_y + 6,w - 4,2);
			_x = x - w / 2 - 6;
			_y = y + 16;
		}else if(app.map_name_cnt >= 40 || app.map_name_cnt <= 8){
			draw_ptn(app,101,_x,_y);
			draw_ptn(app,103,_x + 18 + w,_y);
			// The texture offset is 0.5 only while the tile runs are drawn and is reset to 0
			// afterwards.
			set_tex_pofs(0.5f);
			draw_ptn(app,105,_x + 20,_y + 16);
			
			// Body tiles are 22 px wide across w - 24 pixels, and any remainder is drawn clipped.
			// Example w = 210: 186 / 22 gives 8 full tiles, then a 10 px clipped tile at _x + 30 +
			// 176.
			for(a = 0;a < (w - 24) / 22;a++){
				draw_ptn(app,106,_x + 30 + a * 22,_y + 16);
			}
			
			if((w - 24) % 22 != 0){
				draw_ptn_clip(app,106,_x + 30 + a * 22,_y + 16,_x + 30 + a * 22,_y + 16,(int)((w - 24) % 22),22);
			}
			
			draw_ptn(app,107,_x + 20 + w - 14,_y + 16);
			set_tex_pofs(0.0f);
			_x = x;
			_y = y + 6 - 6;
			__setColor(app,16777215);
			setHutiColor(app,5457729);
			
			if(japan){
				drawString_sub(app,map_str[idx],_x,_y,5);
			}else{
				drawString_sub(app,e_map_str[idx],_x,_y,5);
			}
			
			// Only this stage flushes the string canvas right after the name.
			str_canvas_flush();
			
			_x = x - w / 2;
			_y = y + 4;
			__setColor(app,5386500);
			_fillRect(_x,_y,w,12);
			__setColor(app,10256961);
			_fillRect(_x + 2,_y + 8,w - 4,2);
			__setColor(app,12889969);
			_fillRect(_x + 2,_y + 2,w - 4,2);
			_fillRect(_x + 2,_y + 6,w - 4,2);
			__setColor(app,16247224);
			_fillRect(_x + 2,_y + 4,w - 4,2);
			_x = x - w / 2 - 6;
			// Each stage leaves _x and _y at the bottom rule, which moves down with panel height:
			// y + 16, y + 38 or y + 58.
			_y = y + 38;
		}else{
			draw_ptn(app,100,_x,_y);
			draw_ptn(app,102,_x + 18 + w,_y);
			set_tex_pofs(0.5f);
			
			for(b = 0;b < 2;b++){
				for(a = 0;a < (w - 24) / 22;a++){
					draw_ptn(app,106,_x + 30 + a * 22,_y + 16 + b * 22);
				}
				
				if((w - 24) % 22 != 0){
					draw_ptn_clip(app,106,_x + 30 + a * 22,_y + 16 + b * 22,_x + 30 + a * 22,_y + 16 + b * 22,(int)((w - 24) % 22),22);
				}
				
				draw_ptn(app,105,_x + 20,_y + 16 + b * 22);
				draw_ptn(app,107,_x + 20 + w - 14,_y + 16 + b * 22);
			}
			
			set_tex_pofs(0.0f);
			_x = x - w / 2;
			_y = y + 6;
			__setColor(app,5386500);
			_fillRect(_x,_y,w,10);
			__setColor(app,12889969);
			_fillRect(_x + 2,_y + 2,w - 4,2);
			_fillRect(_x + 2,_y + 6,w - 4,2);
			__setColor(app,16247224);
			_fillRect(_x + 2,_y + 4,w - 4,2);
			_x = x;
			_y = y + 26 - 6;
			__setColor(app,16777215);
			setHutiColor(app,5457729);
			
			if(japan){
				drawString_sub(app,map_str[idx],_x,_y,5);
			}else{
				drawString_sub(app,e_map_str[idx],_x,_y,5);
			}
			
			_x = x - w / 2 - 6;
			_y = y + 58;
		}
		
		// The bottom rule spans w + 12 px, with pattern 104 centered on it at (w + 12) / 2 - 14.
		__setColor(app,2108463);
		_fillRect(_x,_y,w + 12,8);
		__setColor(app,9908748);
		_fillRect(_x + 10,_y,w - 8,2);
		_fillRect(_x + 2,_y + 4,w + 8,2);
		__setColor(app,14246474);
		_fillRect(_x + 2,_y + 2,w + 8,2);
		draw_ptn(app,104,_x + (w + 12) / 2 - 14,_y);
	}
	
	setFont(0, 22);
}

/// <summary>
/// Frees image slots 0 and 12 through 16. These include the slots map_chr_img_set fills: 0, 12 and
/// the monster slots 14..16.
/// </summary>
private void map_chr_img_free(GameLib app)
{
	image_delete(app,0);
	image_delete(app,12);
	image_delete(app,13);
	image_delete(app,14);
	image_delete(app,15);
	image_delete(app,16);
}

/// <summary>
/// Assigns the monster images of map_num to slots 14..16 in the same way as map_chr_img_set, but
/// without loading slots 0 and 12.
/// </summary>
private void map_chr_img_set2(GameLib app, int map_num)
{
	int i;
	int j;
	int k;
	int l;
	int m;
	
	// 9999 marks an unused placement and a free image slot.
	for(i = 0;i < 6;i++){
		app.map_mon_put_dat[i][0] = 9999;
	}
	
	for(i = 0;i < 3;i++){
		app.map_mon_use_img[i] = 9999;
	}
	
	// Reads up to six triples from the map's row and stops at -1 in the image position, so a row
	// must hold whole triples before its -1.
	for(i = 0;i / 3 < 6 && map_mon_png_tbl[map_num][i] != -1;){
		// j carries the image number offset by 9999; j - 9999 recovers it for the size lookups.
		j = 9999 + map_mon_png_tbl[map_num][i];
		k = map_mon_png_tbl[map_num][i + 2];
		
		// The slot key is image | (palette + 1) << 8, with palette 120 keyed as 0. Example: image
		// 3 with palette 2 gives 3 | 3 << 8 = 771.
		if(k == 120){
			l = 0;
		}else{
			l = k + 1;
		}
		
		// Takes the first free slot or one already holding the same key, so identical image and
		// palette pairs share a slot.
		for(m = 0;m < 3;m++){
			if(app.map_mon_use_img[m] == 9999 || app.map_mon_use_img[m] == (map_mon_png_tbl[map_num][i] | l << 8)){
				break;
			}
		}
		
		// Once all three slots hold other keys, the remaining entries are not placed.
		if(m < 3){
			if(k != 120){
				// Palette number for the loader: images below 20 use image + palette * 16 (image
				// 3, palette 2 → 35). Images 20..28 ask bos_pal_num_get, falling back to 120 when
				// it returns -1. Images of 29 and up use 120.
				if(map_mon_png_tbl[map_num][i] < 20){
					k = 0 + (j - 9999) + k * 16;
				}else if(map_mon_png_tbl[map_num][i] < 29){
					k = bos_pal_num_get(app,map_mon_png_tbl[map_num][i] - 20,k);
					
					if(k == -1){
						k = 120;
					}
				}else{
					k = 120;
				}
			}
			
			// Only a free slot loads an image; a shared slot just records another placement.
			if(app.map_mon_use_img[m] == 9999){
				image_ptn_set_name(app,"set",14 + m,null,-1,j,k);
				app.map_mon_use_img[m] = (short)(map_mon_png_tbl[map_num][i] | l << 8);
			}
			
			// Each placement stores its slot (14..16) and its put value. The slot's pattern size
			// is rewritten from get_mon_image_size on every placement.
			app.map_mon_put_dat[i / 3][0] = (short)(14 + m);
			app.map_mon_put_dat[i / 3][1] = map_mon_png_tbl[map_num][i + 1];
			app.map_mon_pat_tbl[m][0] = 0;
			app.map_mon_pat_tbl[m][1] = 0;
			app.map_mon_pat_tbl[m][2] = (short)get_mon_image_size(j - 9999,0);
			app.map_mon_pat_tbl[m][3] = (short)get_mon_image_size(j - 9999,1);
			app.map_mon_pat_tbl[m][4] = 0;
			app.map_mon_pat_tbl[m][5] = 0;
			i += 3;
		}else{
			break;
		}
	}
}

/// <summary>
/// Loads the base images into slots 0 and 12, then assigns the map's monster images to slots 14..16
/// exactly as map_chr_img_set2 does.
/// </summary>
private void map_chr_img_set(GameLib app, int map_num)
{
	int i;
	int j;
	int k;
	int l;
	int m;
	
	image_ptn_set_name_png(app,"set",0,null,-1,2,120);
	image_ptn_set_name_png(app,"set1",12,null,-1,20,120);
	
	for(i = 0;i < 6;i++){
		app.map_mon_put_dat[i][0] = 9999;
	}
	
	for(i = 0;i < 3;i++){
		app.map_mon_use_img[i] = 9999;
	}
	
	for(i = 0;i / 3 < 6 && map_mon_png_tbl[map_num][i] != -1;){
		j = 9999 + map_mon_png_tbl[map_num][i];
		k = map_mon_png_tbl[map_num][i + 2];
		
		if(k == 120){
			l = 0;
		}else{
			l = k + 1;
		}
		
		for(m = 0;m < 3;m++){
			if(app.map_mon_use_img[m] == 9999 || app.map_mon_use_img[m] == (map_mon_png_tbl[map_num][i] | l << 8)){
				break;
			}
		}
		
		if(m < 3){
			if(k != 120){
				if(map_mon_png_tbl[map_num][i] < 20){
					k = 0 + (j - 9999) + k * 16;
				}else if(map_mon_png_tbl[map_num][i] < 29){
					k = bos_pal_num_get(app,map_mon_png_tbl[map_num][i] - 20,k);
					
					if(k == -1){
						k = 120;
					}
				}else{
					k = 120;
				}
			}
			
			if(app.map_mon_use_img[m] == 9999){
				image_ptn_set_name(app,"set",14 + m,null,-1,j,k);
				app.map_mon_use_img[m] = (short)(map_mon_png_tbl[map_num][i] | l << 8);
			}
			
			app.map_mon_put_dat[i / 3][0] = (short)(14 + m);
			app.map_mon_put_dat[i / 3][1] = map_mon_png_tbl[map_num][i + 1];
			app.map_mon_pat_tbl[m][0] = 0;
			app.map_mon_pat_tbl[m][1] = 0;
			app.map_mon_pat_tbl[m][2] = (short)get_mon_image_size(j - 9999,0);
			app.map_mon_pat_tbl[m][3] = (short)get_mon_image_size(j - 9999,1);
			app.map_mon_pat_tbl[m][4] = 0;
			app.map_mon_pat_tbl[m][5] = 0;
			i += 3;
		}else{
			break;
		}
	}
}

/// <summary>
/// Rebuilds the list at scr_hensu[1118..] from scratch. Owned items 0..263 are taken when any of
/// the kind bits in mask 176 is set. They are followed by key items with scr_flg[600 + i] set,
/// numbered i + 264. The order is ascending and the list holds at most 295 entries.
/// </summary>
private void have_item_list_init(GameLib app)
{
	int i;
	
	app.scr_hensu[1117] = 0;
	int j = 0;
	
	for(i = 0;i < 264;i++){
		if(app.scr_flg[660 + i] != 0 && (item_dat_tbl[i][0] & 176) != 0){
			app.scr_hensu[1118 + j] = (short)i;
			app.scr_hensu[1117]++;
			j++;
		}
	}
	
	for(i = 0;i < 31;i++){
		if(app.scr_flg[600 + i] != 0){
			app.scr_hensu[1118 + j] = (short)(i + 264);
			app.scr_hensu[1117]++;
			j++;
		}
	}
}

/// <summary>
/// Linear search over the count in scr_hensu[1117]. It returns 1 when item_no is present and 0
/// otherwise, including for an empty list.
/// </summary>
private int have_item_list_chk(GameLib app, int item_no)
{
	int i;
	int j = 0;
	
	for(i = 0;i < app.scr_hensu[1117];i++){
		if(app.scr_hensu[1118 + i] == item_no){
			j = 1;
			break;
		}
	}
	
	return j;
}

/// <summary>
/// Appends without checking for duplicates; at 450 entries the call does nothing.
/// </summary>
private void have_item_list_add(GameLib app, int item_no)
{
	int i;
	
	if(app.scr_hensu[1117] < 450){
		i = app.scr_hensu[1117];
		app.scr_hensu[1118 + i] = (short)item_no;
		app.scr_hensu[1117]++;
	}
}

/// <summary>
/// Compacts the list in place, dropping entries whose owned count is 0 or below and keeping their
/// order. Numbers below 50 read counts at scr_flg[660 + n]; all others read the key-item flags at
/// scr_flg[600 + n - 264], so 264 reads scr_flg[600].
/// </summary>
private void have_item_list_reset(GameLib app)
{
	int i;
	int j;
	int k;
	short[] w = new short[236];
	
	j = 0;
	
	for(i = 0;i < app.scr_hensu[1117];i++){
		if(app.scr_hensu[1118 + i] < 50){
			k = app.scr_flg[660 + app.scr_hensu[1118 + i]];
		}else{
			k = app.scr_flg[600 + (app.scr_hensu[1118 + i] - 264)];
		}
		
		if(k > 0){
			w[j] = app.scr_hensu[1118 + i];
			j++;
		}
	}
	
	for(i = 0;i < j;i++){
		app.scr_hensu[1118 + i] = w[i];
	}
	
	app.scr_hensu[1117] = (short)j;
}

/// <summary>
/// Fills have_item_list with the owned item numbers of one category and sets have_item_list_max.
/// Category 0 scans items 0..49 and category 3 scans 235..263, both needing a count above 0.
/// Category 4 lists set key-item flags as i + 264. Other categories use the item_base_tbl bounds,
/// e.g. 1 → 50..149 and 2 → 150..199.
/// </summary>
private void item_list_make(GameLib app, int item_grp)
{
	int i;
	int j;
	int k;
	
	app.have_item_list_max = 0;
	
	if(item_grp == 0){
		for(i = 0;i < 50;i++){
			if(app.scr_flg[660 + i] > 0){
				app.have_item_list[app.have_item_list_max] = (short)i;
				app.have_item_list_max++;
			}
		}
	}else if(item_grp == 4){
		for(i = 0;i < 31;i++){
			if(app.scr_flg[600 + i] != 0){
				app.have_item_list[app.have_item_list_max] = (short)(i + 264);
				app.have_item_list_max++;
			}
		}
	}else if(item_grp == 3){
		for(i = 235;i < 264;i++){
			if(app.scr_flg[660 + i] > 0){
				app.have_item_list[app.have_item_list_max] = (short)i;
				app.have_item_list_max++;
			}
		}
	}else{
		j = item_base_tbl[item_grp];
		k = item_base_tbl[item_grp + 1];
		
		for(i = j;i < k;i++){
			if(app.scr_flg[660 + i] != 0){
				app.have_item_list[app.have_item_list_max] = (short)i;
				app.have_item_list_max++;
			}
		}
	}
	
	// shop_price_list runs parallel to have_item_list. An entry is 1 when byte_bit_get over
	// scr_flg (start 1152, size 58) returns 0 for bit item number + 1, and 0 otherwise. Entries
	// past the new max keep their old values.
	for(i = 0;i < app.have_item_list_max;i++){
		app.shop_price_list[i] = (short)0;
		
		if(byte_bit_get(app,app.scr_flg,1152,58,app.have_item_list[i] + 1) == 0){
			app.shop_price_list[i] = 1;
		}
	}
}

/// <summary>
/// Adjusts a status-infliction percent for target idx, with 200 exempt from the equipment changes
/// and from the enemy override. Accessory 255 halves the value and 230 zeroes it; 230 wins because
/// it is checked second. For enemies (idx at or above btl_ply_max) the value becomes 5 when
/// btl_esc_flg is false. It becomes 0 when monster data word 17 has bit 256 and the enemy number is
/// below 999, even for 200. Example: a player with 255 turns rnd 40 into 20.
/// </summary>
private int btl_status_rnd_get(GameLib app, int idx, int status_idx, int rnd)
{
	if(rnd != 200){
		if(ace_soubi_chk(app,idx,255) != 0){
			rnd /= 2;
		}
		
		if(ace_soubi_chk(app,idx,230) != 0){
			rnd = 0;
		}
	}
	
	if(idx >= app.btl_ply_max){
		if(!app.btl_esc_flg && rnd != 200){
			rnd = 5;
		}
		
		if((app.monster_dat_tbl[idx - app.btl_ply_max][17] & 256) != 0 && app.btl_emy_no[idx - app.btl_ply_max] < 999){
			rnd = 0;
		}
	}
	
	return rnd;
}

/// <summary>
/// Rolls srnd % 100 against the adjusted percent. With non-negative srnd values, 0 never hits, and
/// 100 or more (including 200) always does. A hit sets bit 1 &lt;&lt; status_idx through
/// btl_stat_flg_set and sets attack_hit_flg.
/// </summary>
private void btl_status_set(GameLib app, int idx, int status_idx, int rnd)
{
	rnd = btl_status_rnd_get(app,idx,status_idx,rnd);
	
	if(srnd(app) % 100 < rnd){
		btl_stat_flg_set(app,idx,(int)(1 << status_idx),0);
		app.attack_hit_flg = true;
	}
}

// 定数
public const int KEY_DIR_0 = 12;
/// <summary>
/// Each numbered KEY_DIR constant equals its suffix plus 12, e.g. KEY_DIR_0 = 12 and KEY_DIR_28 =
/// 40.
/// </summary>
public const int KEY_DIR_1 = 13;
public const int KEY_DIR_3 = 15;
public const int KEY_DIR_4 = 16;
public const int KEY_DIR_5 = 17;
public const int KEY_DIR_6 = 18;
public const int KEY_DIR_7 = 19;
public const int KEY_DIR_8 = 20;
public const int KEY_DIR_9 = 21;
public const int KEY_DIR_10 = 22;
public const int KEY_DIR_11 = 23;
public const int KEY_DIR_12 = 24;
public const int KEY_DIR_13 = 25;
public const int KEY_DIR_14 = 26;
public const int KEY_DIR_16 = 28;
public const int KEY_DIR_17 = 29;
public const int KEY_DIR_18 = 30;
public const int KEY_DIR_19 = 31;
public const int KEY_DIR_21 = 33;
public const int KEY_DIR_25 = 37;
public const int KEY_DIR_26 = 38;
public const int KEY_DIR_28 = 40;
public const int KEY_DIR_SC_UP = 44;
public const int KEY_DIR_SHARP = 48;
public const int KEY_DIR_ANA_ALL = 50;
public const int SYS_KEY_BUTTON_ON =    0x0100;
public const int KEY_ALL_WORK_IDX = 120;

/// <summary>
/// Selects map_str or e_map_str both when the banner width is measured and when the name is drawn.
/// </summary>
public static bool japan;

/// <summary>
/// Rows are indexed by the map_num given to map_chr_img_set and map_chr_img_set2. Only the first
/// six triples are read, and a palette of 120 reaches the loader unchanged.
/// </summary>
private short[][] map_mon_png_tbl = {	// [map] image, put value, palette triples (-1 ends)
	new short[] { -1 },	// 0
	new short[] { -1 },	// 1
	new short[] { -1 },	// 2
	new short[] { -1 },	// 3
	new short[] { -1 },	// 4
	new short[] { -1 },	// 5
	new short[] { -1 },	// 6
	new short[] { -1 },	// 7
	new short[] { -1 },	// 8
	new short[] { -1 },	// 9
	new short[] { -1 },	// 10
	new short[] { -1 },	// 11
	new short[] { -1 },	// 12
	new short[] { -1 },	// 13
	new short[] { -1 },	// 14
	new short[] { -1 },	// 15
	new short[] { -1 },	// 16
	new short[] { -1 },	// 17
	new short[] { -1 },	// 18
	new short[] { -1 },	// 19
	new short[] { -1 },	// 20
	new short[] { -1 },	// 21
	new short[] { -1 },	// 22
	new short[] { -1 },	// 23
	new short[] { -1 },	// 24
	new short[] { -1 },	// 25
	new short[] { -1 },	// 26
	new short[] { -1 },	// 27
	new short[] { -1 },	// 28
	new short[] { -1 },	// 29
	new short[] { -1 },	// 30
	new short[] { -1 },	// 31
};
/// <summary>
/// Indexed by tile enemy data or by the sea_monster_group_get result. encounter_chk picks one entry
/// at random into scr_hensu[317], so every row used needs at least one entry.
/// </summary>
private short[][] map_monster_group_tbl = {	// [encounter area] monster groups
	new short[] { 0, 1 },	// 0 Whisper Field
};
/// <summary>
/// Indexed by scr_hensu[299] in encounter_init. The first value must exceed the second, because the
/// roll takes a modulo by at least their difference; row {2, 1} still leaves a divisor of 1.
/// </summary>
private sbyte[][] encount_hosuu_tbl = {	// [map] encounter steps, minimum steps
	new sbyte[] { 30, 10 },	// 0
	new sbyte[] { 2, 1 },	// 1
	new sbyte[] { 30, 10 },	// 2
	new sbyte[] { 30, 10 },	// 3
	new sbyte[] { 30, 10 },	// 4
	new sbyte[] { 30, 10 },	// 5
	new sbyte[] { 30, 10 },	// 6
	new sbyte[] { 30, 10 },	// 7
	new sbyte[] { 30, 10 },	// 8
	new sbyte[] { 30, 10 },	// 9
	new sbyte[] { 30, 10 },	// 10
	new sbyte[] { 30, 10 },	// 11
	new sbyte[] { 30, 10 },	// 12
	new sbyte[] { 30, 10 },	// 13
	new sbyte[] { 30, 10 },	// 14
	new sbyte[] { 30, 10 },	// 15
	new sbyte[] { 30, 10 },	// 16
	new sbyte[] { 30, 10 },	// 17
	new sbyte[] { 30, 10 },	// 18
	new sbyte[] { 30, 10 },	// 19
	new sbyte[] { 30, 10 },	// 20
	new sbyte[] { 30, 10 },	// 21
	new sbyte[] { 30, 10 },	// 22
	new sbyte[] { 30, 10 },	// 23
	new sbyte[] { 30, 10 },	// 24
	new sbyte[] { 30, 10 },	// 25
	new sbyte[] { 30, 10 },	// 26
	new sbyte[] { 30, 10 },	// 27
	new sbyte[] { 30, 10 },	// 28
	new sbyte[] { 30, 10 },	// 29
	new sbyte[] { 30, 10 },	// 30
	new sbyte[] { 30, 10 },	// 31
};

// [scr_hensu[260]] map name; 38 marks an empty save slot (save_item_draw)
private static String[] map_str = { "", "アーデル", "ささやきの野", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "データなし" };
/// <summary>
/// Must stay index-aligned with map_str, since the same idx reads whichever array japan selects.
/// </summary>
private static String[] e_map_str = { "", "Ardel", "Whisper Field", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "NO DATA" };
// [category 0 items, 1 weapons, 2 armour, 3 gems and accessories, 4 key items] first item number
private short[] item_base_tbl = { 0, 50, 150, 200, 264 };
// [item 0..294] 0 kind bits (1 weapon, 2 armour, 4 accessory, 256 gem; 16 field use, 32 not used up by a field use unless 64;
// any of 16|32|128 lists it for battle and the item shop), 1 weapon type / armour kind,
// 2 effect number (consumables) or equip limit (gems), 3 characters that may equip (bit per character) or gem shape << 8 | pattern
private int[][] item_dat_tbl = {
	new int[] { 16, 0, 1, 0 },	// 0 Potion
	new int[] { 16, 0, 2, 0 },	// 1 Hi-Potion
	new int[] { 0, 0, 0, 0 },	// 2
	new int[] { 0, 0, 0, 0 },	// 3
	new int[] { 0, 0, 0, 0 },	// 4
	new int[] { 16, 0, 9, 0 },	// 5 Ether
	new int[] { 0, 0, 0, 0 },	// 6
	new int[] { 0, 0, 0, 0 },	// 7
	new int[] { 0, 0, 0, 0 },	// 8
	new int[] { 0, 0, 0, 0 },	// 9
	new int[] { 16, 0, 14, 0 },	// 10 Elixir
	new int[] { 0, 0, 0, 0 },	// 11
	new int[] { 0, 0, 0, 0 },	// 12
	new int[] { 0, 0, 0, 0 },	// 13
	new int[] { 16, 0, 18, 0 },	// 14 Remedy
	new int[] { 0, 0, 0, 0 },	// 15
	new int[] { 0, 0, 0, 0 },	// 16
	new int[] { 0, 0, 0, 0 },	// 17
	new int[] { 0, 0, 0, 0 },	// 18
	new int[] { 0, 0, 0, 0 },	// 19
	new int[] { 0, 0, 0, 0 },	// 20
	new int[] { 0, 0, 0, 0 },	// 21
	new int[] { 0, 0, 0, 0 },	// 22
	new int[] { 0, 0, 0, 0 },	// 23
	new int[] { 0, 0, 0, 0 },	// 24
	new int[] { 32, 0, 25, 0 },	// 25 Phoenix Down
	new int[] { 0, 0, 0, 0 },	// 26
	new int[] { 0, 0, 0, 0 },	// 27
	new int[] { 0, 0, 0, 0 },	// 28
	new int[] { 0, 0, 0, 0 },	// 29
	new int[] { 0, 0, 0, 0 },	// 30
	new int[] { 0, 0, 0, 0 },	// 31
	new int[] { 0, 0, 0, 0 },	// 32
	new int[] { 0, 0, 0, 0 },	// 33
	new int[] { 0, 0, 0, 0 },	// 34
	new int[] { 0, 0, 0, 0 },	// 35
	new int[] { 0, 0, 0, 0 },	// 36
	new int[] { 0, 0, 0, 0 },	// 37
	new int[] { 0, 0, 0, 0 },	// 38
	new int[] { 0, 0, 0, 0 },	// 39
	new int[] { 0, 0, 0, 0 },	// 40
	new int[] { 0, 0, 0, 0 },	// 41
	new int[] { 0, 0, 0, 0 },	// 42
	new int[] { 0, 0, 0, 0 },	// 43
	new int[] { 0, 0, 0, 0 },	// 44
	new int[] { 0, 0, 0, 0 },	// 45
	new int[] { 0, 0, 0, 0 },	// 46
	new int[] { 0, 0, 0, 0 },	// 47
	new int[] { 0, 0, 0, 0 },	// 48
	new int[] { 0, 0, 0, 0 },	// 49
	new int[] { 1, 0, 0, 33 },	// 50 Bronze Sword
	new int[] { 1, 0, 0, 33 },	// 51 Iron Sword
	new int[] { 0, 0, 0, 0 },	// 52
	new int[] { 1, 2, 0, 2 },	// 53 Short Bow
	new int[] { 0, 0, 0, 0 },	// 54
	new int[] { 1, 3, 0, 132 },	// 55 Oak Staff
	new int[] { 1, 1, 0, 72 },	// 56 Bronze Spear
	new int[] { 0, 0, 0, 0 },	// 57
	new int[] { 1, 4, 0, 16 },	// 58 Leather Knuckle
	new int[] { 0, 0, 0, 0 },	// 59
	new int[] { 0, 0, 0, 0 },	// 60
	new int[] { 0, 0, 0, 0 },	// 61
	new int[] { 0, 0, 0, 0 },	// 62
	new int[] { 0, 0, 0, 0 },	// 63
	new int[] { 0, 0, 0, 0 },	// 64
	new int[] { 0, 0, 0, 0 },	// 65
	new int[] { 0, 0, 0, 0 },	// 66
	new int[] { 0, 0, 0, 0 },	// 67
	new int[] { 0, 0, 0, 0 },	// 68
	new int[] { 0, 0, 0, 0 },	// 69
	new int[] { 0, 0, 0, 0 },	// 70
	new int[] { 0, 0, 0, 0 },	// 71
	new int[] { 0, 0, 0, 0 },	// 72
	new int[] { 0, 0, 0, 0 },	// 73
	new int[] { 0, 0, 0, 0 },	// 74
	new int[] { 0, 0, 0, 0 },	// 75
	new int[] { 0, 0, 0, 0 },	// 76
	new int[] { 0, 0, 0, 0 },	// 77
	new int[] { 0, 0, 0, 0 },	// 78
	new int[] { 0, 0, 0, 0 },	// 79
	new int[] { 0, 0, 0, 0 },	// 80
	new int[] { 0, 0, 0, 0 },	// 81
	new int[] { 0, 0, 0, 0 },	// 82
	new int[] { 0, 0, 0, 0 },	// 83
	new int[] { 0, 0, 0, 0 },	// 84
	new int[] { 0, 0, 0, 0 },	// 85
	new int[] { 0, 0, 0, 0 },	// 86
	new int[] { 0, 0, 0, 0 },	// 87
	new int[] { 0, 0, 0, 0 },	// 88
	new int[] { 0, 0, 0, 0 },	// 89
	new int[] { 0, 0, 0, 0 },	// 90
	new int[] { 0, 0, 0, 0 },	// 91
	new int[] { 0, 0, 0, 0 },	// 92
	new int[] { 0, 0, 0, 0 },	// 93
	new int[] { 0, 0, 0, 0 },	// 94
	new int[] { 0, 0, 0, 0 },	// 95
	new int[] { 0, 0, 0, 0 },	// 96
	new int[] { 0, 0, 0, 0 },	// 97
	new int[] { 0, 0, 0, 0 },	// 98
	new int[] { 0, 0, 0, 0 },	// 99
	new int[] { 0, 0, 0, 0 },	// 100
	new int[] { 0, 0, 0, 0 },	// 101
	new int[] { 0, 0, 0, 0 },	// 102
	new int[] { 0, 0, 0, 0 },	// 103
	new int[] { 0, 0, 0, 0 },	// 104
	new int[] { 0, 0, 0, 0 },	// 105
	new int[] { 0, 0, 0, 0 },	// 106
	new int[] { 0, 0, 0, 0 },	// 107
	new int[] { 0, 0, 0, 0 },	// 108
	new int[] { 0, 0, 0, 0 },	// 109
	new int[] { 0, 0, 0, 0 },	// 110
	new int[] { 0, 0, 0, 0 },	// 111
	new int[] { 0, 0, 0, 0 },	// 112
	new int[] { 0, 0, 0, 0 },	// 113
	new int[] { 0, 0, 0, 0 },	// 114
	new int[] { 0, 0, 0, 0 },	// 115
	new int[] { 0, 0, 0, 0 },	// 116
	new int[] { 0, 0, 0, 0 },	// 117
	new int[] { 0, 0, 0, 0 },	// 118
	new int[] { 0, 0, 0, 0 },	// 119
	new int[] { 0, 0, 0, 0 },	// 120
	new int[] { 0, 0, 0, 0 },	// 121
	new int[] { 0, 0, 0, 0 },	// 122
	new int[] { 0, 0, 0, 0 },	// 123
	new int[] { 0, 0, 0, 0 },	// 124
	new int[] { 0, 0, 0, 0 },	// 125
	new int[] { 0, 0, 0, 0 },	// 126
	new int[] { 0, 0, 0, 0 },	// 127
	new int[] { 0, 0, 0, 0 },	// 128
	new int[] { 0, 0, 0, 0 },	// 129
	new int[] { 0, 0, 0, 0 },	// 130
	new int[] { 0, 0, 0, 0 },	// 131
	new int[] { 0, 0, 0, 0 },	// 132
	new int[] { 0, 0, 0, 0 },	// 133
	new int[] { 0, 0, 0, 0 },	// 134
	new int[] { 0, 0, 0, 0 },	// 135
	new int[] { 0, 0, 0, 0 },	// 136
	new int[] { 0, 0, 0, 0 },	// 137
	new int[] { 0, 0, 0, 0 },	// 138
	new int[] { 0, 0, 0, 0 },	// 139
	new int[] { 0, 0, 0, 0 },	// 140
	new int[] { 0, 0, 0, 0 },	// 141
	new int[] { 0, 0, 0, 0 },	// 142
	new int[] { 0, 0, 0, 0 },	// 143
	new int[] { 0, 0, 0, 0 },	// 144
	new int[] { 0, 0, 0, 0 },	// 145
	new int[] { 0, 0, 0, 0 },	// 146
	new int[] { 0, 0, 0, 0 },	// 147
	new int[] { 0, 0, 0, 0 },	// 148
	new int[] { 0, 0, 0, 0 },	// 149
	new int[] { 2, 0, 0, 255 },	// 150 Cloth Tunic
	new int[] { 2, 0, 0, 255 },	// 151 Leather Armor
	new int[] { 2, 1, 0, 105 },	// 152 Chain Mail
	new int[] { 0, 0, 0, 0 },	// 153
	new int[] { 0, 0, 0, 0 },	// 154
	new int[] { 0, 0, 0, 0 },	// 155
	new int[] { 0, 0, 0, 0 },	// 156
	new int[] { 0, 0, 0, 0 },	// 157
	new int[] { 0, 0, 0, 0 },	// 158
	new int[] { 0, 0, 0, 0 },	// 159
	new int[] { 0, 0, 0, 0 },	// 160
	new int[] { 0, 0, 0, 0 },	// 161
	new int[] { 0, 0, 0, 0 },	// 162
	new int[] { 0, 0, 0, 0 },	// 163
	new int[] { 0, 0, 0, 0 },	// 164
	new int[] { 0, 0, 0, 0 },	// 165
	new int[] { 0, 0, 0, 0 },	// 166
	new int[] { 0, 0, 0, 0 },	// 167
	new int[] { 0, 0, 0, 0 },	// 168
	new int[] { 0, 0, 0, 0 },	// 169
	new int[] { 0, 0, 0, 0 },	// 170
	new int[] { 0, 0, 0, 0 },	// 171
	new int[] { 0, 0, 0, 0 },	// 172
	new int[] { 0, 0, 0, 0 },	// 173
	new int[] { 0, 0, 0, 0 },	// 174
	new int[] { 0, 0, 0, 0 },	// 175
	new int[] { 0, 0, 0, 0 },	// 176
	new int[] { 0, 0, 0, 0 },	// 177
	new int[] { 0, 0, 0, 0 },	// 178
	new int[] { 0, 0, 0, 0 },	// 179
	new int[] { 0, 0, 0, 0 },	// 180
	new int[] { 0, 0, 0, 0 },	// 181
	new int[] { 0, 0, 0, 0 },	// 182
	new int[] { 0, 0, 0, 0 },	// 183
	new int[] { 0, 0, 0, 0 },	// 184
	new int[] { 0, 0, 0, 0 },	// 185
	new int[] { 0, 0, 0, 0 },	// 186
	new int[] { 0, 0, 0, 0 },	// 187
	new int[] { 0, 0, 0, 0 },	// 188
	new int[] { 0, 0, 0, 0 },	// 189
	new int[] { 0, 0, 0, 0 },	// 190
	new int[] { 0, 0, 0, 0 },	// 191
	new int[] { 0, 0, 0, 0 },	// 192
	new int[] { 0, 0, 0, 0 },	// 193
	new int[] { 0, 0, 0, 0 },	// 194
	new int[] { 0, 0, 0, 0 },	// 195
	new int[] { 0, 0, 0, 0 },	// 196
	new int[] { 0, 0, 0, 0 },	// 197
	new int[] { 0, 0, 0, 0 },	// 198
	new int[] { 0, 0, 0, 0 },	// 199
	new int[] { 0, 0, 0, 0 },	// 200
	new int[] { 0, 0, 0, 0 },	// 201
	new int[] { 0, 0, 0, 0 },	// 202
	new int[] { 0, 0, 0, 0 },	// 203
	new int[] { 0, 0, 0, 0 },	// 204
	new int[] { 0, 0, 0, 0 },	// 205
	new int[] { 0, 0, 0, 0 },	// 206
	new int[] { 0, 0, 0, 0 },	// 207
	new int[] { 0, 0, 0, 0 },	// 208
	new int[] { 0, 0, 0, 0 },	// 209
	new int[] { 0, 0, 0, 0 },	// 210
	new int[] { 0, 0, 0, 0 },	// 211
	new int[] { 0, 0, 0, 0 },	// 212
	new int[] { 256, 0, 0, 0 },	// 213 Garnet
	new int[] { 256, 0, 0, 257 },	// 214 Sapphire
	new int[] { 0, 0, 0, 0 },	// 215
	new int[] { 0, 0, 0, 0 },	// 216
	new int[] { 0, 0, 0, 0 },	// 217
	new int[] { 0, 0, 0, 0 },	// 218
	new int[] { 0, 0, 0, 0 },	// 219
	new int[] { 0, 0, 0, 0 },	// 220
	new int[] { 0, 0, 0, 0 },	// 221
	new int[] { 0, 0, 0, 0 },	// 222
	new int[] { 0, 0, 0, 0 },	// 223
	new int[] { 0, 0, 0, 0 },	// 224
	new int[] { 0, 0, 0, 0 },	// 225
	new int[] { 0, 0, 0, 0 },	// 226
	new int[] { 0, 0, 0, 0 },	// 227
	new int[] { 0, 0, 0, 0 },	// 228
	new int[] { 0, 0, 0, 0 },	// 229
	new int[] { 0, 0, 0, 0 },	// 230
	new int[] { 0, 0, 0, 0 },	// 231
	new int[] { 0, 0, 0, 0 },	// 232
	new int[] { 0, 0, 0, 0 },	// 233
	new int[] { 0, 0, 0, 0 },	// 234
	new int[] { 4, 0, 0, 255 },	// 235 Power Ring
	new int[] { 4, 0, 0, 255 },	// 236 Guard Ring
	new int[] { 0, 0, 0, 0 },	// 237
	new int[] { 0, 0, 0, 0 },	// 238
	new int[] { 0, 0, 0, 0 },	// 239
	new int[] { 0, 0, 0, 0 },	// 240
	new int[] { 0, 0, 0, 0 },	// 241
	new int[] { 0, 0, 0, 0 },	// 242
	new int[] { 0, 0, 0, 0 },	// 243
	new int[] { 0, 0, 0, 0 },	// 244
	new int[] { 0, 0, 0, 0 },	// 245
	new int[] { 0, 0, 0, 0 },	// 246
	new int[] { 0, 0, 0, 0 },	// 247
	new int[] { 0, 0, 0, 0 },	// 248
	new int[] { 0, 0, 0, 0 },	// 249
	new int[] { 0, 0, 0, 0 },	// 250
	new int[] { 0, 0, 0, 0 },	// 251
	new int[] { 0, 0, 0, 0 },	// 252
	new int[] { 0, 0, 0, 0 },	// 253
	new int[] { 0, 0, 0, 0 },	// 254
	new int[] { 0, 0, 0, 0 },	// 255
	new int[] { 0, 0, 0, 0 },	// 256
	new int[] { 0, 0, 0, 0 },	// 257
	new int[] { 0, 0, 0, 0 },	// 258
	new int[] { 0, 0, 0, 0 },	// 259
	new int[] { 0, 0, 0, 0 },	// 260
	new int[] { 0, 0, 0, 0 },	// 261
	new int[] { 0, 0, 0, 0 },	// 262
	new int[] { 0, 0, 0, 0 },	// 263
	new int[] { 0, 0, 0, 0 },	// 264 Old Key
	new int[] { 0, 0, 0, 0 },	// 265
	new int[] { 0, 0, 0, 0 },	// 266
	new int[] { 0, 0, 0, 0 },	// 267
	new int[] { 0, 0, 0, 0 },	// 268
	new int[] { 0, 0, 0, 0 },	// 269
	new int[] { 0, 0, 0, 0 },	// 270
	new int[] { 0, 0, 0, 0 },	// 271
	new int[] { 0, 0, 0, 0 },	// 272
	new int[] { 0, 0, 0, 0 },	// 273
	new int[] { 0, 0, 0, 0 },	// 274
	new int[] { 0, 0, 0, 0 },	// 275
	new int[] { 0, 0, 0, 0 },	// 276
	new int[] { 0, 0, 0, 0 },	// 277
	new int[] { 0, 0, 0, 0 },	// 278
	new int[] { 0, 0, 0, 0 },	// 279
	new int[] { 0, 0, 0, 0 },	// 280
	new int[] { 0, 0, 0, 0 },	// 281
	new int[] { 0, 0, 0, 0 },	// 282
	new int[] { 0, 0, 0, 0 },	// 283
	new int[] { 0, 0, 0, 0 },	// 284
	new int[] { 0, 0, 0, 0 },	// 285
	new int[] { 0, 0, 0, 0 },	// 286
	new int[] { 0, 0, 0, 0 },	// 287
	new int[] { 0, 0, 0, 0 },	// 288
	new int[] { 0, 0, 0, 0 },	// 289
	new int[] { 0, 0, 0, 0 },	// 290
	new int[] { 0, 0, 0, 0 },	// 291
	new int[] { 0, 0, 0, 0 },	// 292
	new int[] { 0, 0, 0, 0 },	// 293
	new int[] { 0, 0, 0, 0 },	// 294
};

}
