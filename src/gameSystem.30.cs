/*
 * Settles the end of a battle action and works out who may strike back, all through state kept on
 * the GameLib instance. btl_act_end applies the queued HP and SP changes in req_dam_tbl, clamps
 * them, clears statuses, handles deaths and pushes the results to scr_hensu. It then hands one
 * chosen character to btl_tuigeki_chk, which either starts a counterattack or, when the target has
 * fallen, may retarget and restart the actor's normal attack. Other code here handles treasure-box
 * results, status resets and target registration in btl_tag_set_tbl, where cover and reflect can
 * redirect a target. Indices below btl_ply_max are players, the rest are enemies, and
 * btl_act_que_tbl[0] is the acting character.
 */
using UnityEngine;
using System;

public partial class gameSystem
{
	/// <summary>
	/// Sets phase 5 and flushes the damage table only when a player combo has finished or no player
	/// combo is running. Any mode other than 1 also runs the movement and flag cleanup, but only if
	/// btl_tuigeki_chk has not moved the phase on to 4.
	/// </summary>
	private void btl_act_end( GameLib app, int mode )
	{
		int n;
		// The character passed to btl_tuigeki_chk after the flush, or -1 for none.
		int dam_take_idx = -1;
		// 0 means no responder is chosen yet and 1 means one was chosen by the ordinary rules. 2
		// means a countering target overrode that choice, and no later entry can replace it.
		sbyte dam_take_flg = 0;
		// Set when an enemy is killed, so the surviving enemies are passed to ikari_set at the
		// end.
		sbyte death_flg = 0;

		app.btl_pha = 5;

		if( app.bcombo_num_idx >= app.bcombo_num_max || app.bcombo_ply_flg == false ){
			// Each slot holds the target index in [0] (-1 means empty), a kind in [2] and the
			// amount in req_dam_tbl_num, where a negative amount is damage.
			for( n = 0; n < 180; n++ ){
				if( app.req_dam_tbl[n][0] != -1 ){
					// Only living targets without flag bit 17 take the normal path. KEY_DIR_6
					// entries go to the SP-only branch below, even when the target is dead.
					if( app.btl_chr_hp[app.req_dam_tbl[n][0]] > 0 &&
						(app.btl_chr_flg[app.req_dam_tbl[n][0]] & (1 << 17)) == 0 &&
						app.req_dam_tbl[n][2] != KEY_DIR_6 ){
						// Kinds 1 and 10 change SP, and every other kind changes HP.
						if( app.req_dam_tbl[n][2] != 1 && app.req_dam_tbl[n][2] != 10 ){
							// The sum is clamped to 0..max. For example, HP 50 with max 80 and an
							// amount of -70 gives -20, which is stored as 0.
							app.btl_chr_hp[app.req_dam_tbl[n][0]] += app.req_dam_tbl_num[n];
							if( app.btl_chr_hp[app.req_dam_tbl[n][0]] > app.btl_chr_hp_max[app.req_dam_tbl[n][0]] ){
								app.btl_chr_hp[app.req_dam_tbl[n][0]] = app.btl_chr_hp_max[app.req_dam_tbl[n][0]];
							}
							if( app.btl_chr_hp[app.req_dam_tbl[n][0]] < 0 ){
								app.btl_chr_hp[app.req_dam_tbl[n][0]] = 0;
							}
							if( app.req_dam_tbl_num[n] < 0 ){
								// Unless other_flg bit 6 is set, damage clears status bits 11 and
								// 13 where flag bits 18 and 16 do not guard them. It also turns a
								// turned-away, still-living target (vector nonzero) back to vector
								// 0 with a 180-degree rotation.
								if( (app.other_flg & (1 << 6)) == 0 ){
									if( (app.btl_chr_flg[app.req_dam_tbl[n][0]] & (1 << 18)) == 0 ){
										btl_statu_reset( app, app.req_dam_tbl[n][0], (1 << 11) );
									}
									if( (app.btl_chr_flg[app.req_dam_tbl[n][0]] & (1 << 16)) == 0 ){
										btl_statu_reset( app, app.req_dam_tbl[n][0], (1 << 13) );
									}
									if( (app.btl_chr_flg[app.req_dam_tbl[n][0]] & (1 << 15)) == 0 &&
										app.btl_chr_hp_write[app.req_dam_tbl[n][0]] > 0 &&
										app.btl_chr_vector[app.req_dam_tbl[n][0]] != 0 ){
										app.btl_chr_vector[app.req_dam_tbl[n][0]] = 0;
										if( app.req_dam_tbl[n][0] < app.btl_ply_max ){
											// A player's model slot comes from scr_hensu[269 +
											// index], and an enemy's model slot is 8 plus its
											// enemy number.
											M_postRotate2( 0 + app.scr_hensu[269 + app.req_dam_tbl[n][0]], 0.0f, 180.0f, 0.0f );
										} else {
											M_postRotate2( 8 + app.req_dam_tbl[n][0] - app.btl_ply_max, 0.0f, 180.0f, 0.0f );
										}
									}
								}

								// Kind 8 damage skips the effects below and can never bring HP
								// below 1.
								if( app.req_dam_tbl[n][2] != 8 ){
									// Flag2 bit 9 is used up by the hit. It clears flag bit 2 as
									// well and, for a player, destroys the attached effect object
									// and asks for resources to be unloaded.
									if( (app.btl_chr_flg2[app.req_dam_tbl[n][0]] & (1 << 9)) != 0 ){
										app.btl_chr_flg2[app.req_dam_tbl[n][0]] &= ~(1 << 9);
										app.btl_chr_flg[app.req_dam_tbl[n][0]] &= ~(1 << 2);
										if( app.req_dam_tbl[n][0] < app.btl_ply_max && app.btl_efe_obj_id[app.scr_hensu[269 + app.req_dam_tbl[n][0]]] != null ){
											UnityEngine.Object.Destroy( app.btl_efe_obj_id[app.scr_hensu[269 + app.req_dam_tbl[n][0]]] );
											app.btl_efe_obj_id[app.scr_hensu[269 + app.req_dam_tbl[n][0]]] = null;
											GSYS.res_unload_req_flg = 1;
										}
									} else if( chr_amr_chk(app, app.req_dam_tbl[n][0], 189) != 0 ||
										chr_amr_chk(app, app.req_dam_tbl[n][0], 190) != 0 ||
										chr_amr_chk(app, app.req_dam_tbl[n][0], 191) != 0 ){
										// With armor 189, 190 or 191 equipped, a single hit of at
										// least 30% of max HP drops HP to 0 and shows the item's
										// message. For example, max 200 gives 200*30/100 = 60, so
										// 60 damage is enough.
										if( (app.req_dam_tbl_num[n] * -1) >= app.btl_chr_hp_max[app.req_dam_tbl[n][0]] * 30 / 100 ){
											app.btl_chr_hp[app.req_dam_tbl[n][0]] = 0;
											if( chr_amr_chk(app, app.req_dam_tbl[n][0], 189) != 0 ){
												item_kouka_msg_set( app, 189, 0 );
											} else if( chr_amr_chk(app, app.req_dam_tbl[n][0], 190) != 0 ){
												item_kouka_msg_set( app, 190, 0 );
											} else {
												item_kouka_msg_set( app, 191, 0 );
											}
										}
									}
									// A damaged enemy whose monster data word 17 has bit 8 set
									// goes to hako_break_chk while takara_op_end is false.
									// Otherwise a target still alive before this hit goes to
									// ikari_set.
									if( app.req_dam_tbl[n][0] >= app.btl_ply_max &&
										(app.monster_dat_tbl[app.req_dam_tbl[n][0] - app.btl_ply_max][17] & (1 << 8)) != 0 &&
										app.takara_op_end == false ){
										hako_break_chk( app, app.req_dam_tbl[n][0] );
									} else if( app.btl_chr_hp_write[app.req_dam_tbl[n][0]] > 0 ){
										ikari_set( app, app.req_dam_tbl[n][0], 2 );
									}
								}
							}
							// hp_write still held the value from before this hit when it was
							// checked above. From here on it matches the clamped HP.
							app.btl_chr_hp_write[app.req_dam_tbl[n][0]] = app.btl_chr_hp[app.req_dam_tbl[n][0]];
						} else {
							app.btl_chr_sp[app.req_dam_tbl[n][0]] += app.req_dam_tbl_num[n];
							if( app.btl_chr_sp[app.req_dam_tbl[n][0]] > app.btl_chr_sp_max[app.req_dam_tbl[n][0]] ){
								app.btl_chr_sp[app.req_dam_tbl[n][0]] = app.btl_chr_sp_max[app.req_dam_tbl[n][0]];
							}
							if( app.btl_chr_sp[app.req_dam_tbl[n][0]] < 0 ){
								app.btl_chr_sp[app.req_dam_tbl[n][0]] = 0;
							}
							app.btl_chr_sp_write[app.req_dam_tbl[n][0]] = app.btl_chr_sp[app.req_dam_tbl[n][0]];
						}
						// A kill is blocked, leaving 1 HP, for kind 8 entries or when
						// non_death_chk returns nonzero. Otherwise btl_death_set runs.
						if( app.btl_chr_hp[app.req_dam_tbl[n][0]] <= 0 ){
							if( app.req_dam_tbl[n][2] == 8 ){
								app.btl_chr_hp[app.req_dam_tbl[n][0]] = 1;
								app.btl_chr_hp_write[app.req_dam_tbl[n][0]] = 1;
							} else if( non_death_chk(app, app.req_dam_tbl[n][0]) != 0 ){
								app.btl_chr_hp[app.req_dam_tbl[n][0]] = 1;
								app.btl_chr_hp_write[app.req_dam_tbl[n][0]] = 1;
							} else {
								btl_death_set( app, app.req_dam_tbl[n][0], 0 );
								if( app.req_dam_tbl[n][0] >= app.btl_ply_max ){
									death_flg = 1;
								}
							}
						}
						// A player's HP and SP are mirrored into scr_hensu at 394 and 410 plus the
						// player's model slot, truncated to short.
						if( app.req_dam_tbl[n][0] < app.btl_ply_max ){
							app.scr_hensu[394 + app.scr_hensu[269 + app.req_dam_tbl[n][0]]] = (short)app.btl_chr_hp[app.req_dam_tbl[n][0]];
							app.scr_hensu[410 + app.scr_hensu[269 + app.req_dam_tbl[n][0]]] = (short)app.btl_chr_sp[app.req_dam_tbl[n][0]];
						}
					} else if( app.req_dam_tbl[n][2] == KEY_DIR_6 ){
						app.btl_chr_sp[app.req_dam_tbl[n][0]] += app.req_dam_tbl_num[n];
						if( app.btl_chr_sp[app.req_dam_tbl[n][0]] < 0 ){
							app.btl_chr_sp[app.req_dam_tbl[n][0]] = 0;
						}
						if( app.req_dam_tbl[n][0] < app.btl_ply_max ){
							app.scr_hensu[410 + app.scr_hensu[269 + app.req_dam_tbl[n][0]]] = (short)app.btl_chr_sp[app.req_dam_tbl[n][0]];
						}
					}
					// Hits of kinds 2 and 6, or hits flagged as normal-attack heals, are the only
					// ones considered when choosing who responds.
					if( app.req_dam_tbl[n][2] == 2 || app.nor_atk_heel_flg || app.req_dam_tbl[n][2] == 6 ){
						if( app.btl_com_dat != 9 ){
							// The target must be on the other side from the actor, unless a
							// follow-up attack is pending.
							if( (app.btl_act_que_tbl[0] < app.btl_ply_max && app.req_dam_tbl[n][0] >= app.btl_ply_max) ||
								(app.btl_act_que_tbl[0] >= app.btl_ply_max && app.req_dam_tbl[n][0] < app.btl_ply_max) ||
								app.atk_tuigeki_flg ){
								// This branch is for actors with weapons 99, 121, 143 or 61,
								// accessories 209 or 210, or flg3 bit 15. btl_tuigeki_chk treats
								// the same gear as hitting several targets.
								if( chr_wep_chk(app, app.btl_act_que_tbl[0], 99) != 0 ||
									chr_wep_chk(app, app.btl_act_que_tbl[0], 121) != 0 ||
									chr_wep_chk(app, app.btl_act_que_tbl[0], 143) != 0 ||
									chr_wep_chk(app, app.btl_act_que_tbl[0], 61) != 0 ||
									ace_soubi_chk(app, app.btl_act_que_tbl[0], 209) != 0 ||
									ace_soubi_chk(app, app.btl_act_que_tbl[0], 210) != 0 ||
									(app.btl_chr_flg3[app.btl_act_que_tbl[0]] & (1 << 15)) != 0 ){
									// A pending follow-up takes priority, using keep_tuigeki_idx,
									// and is used up here.
									if( dam_take_flg == 0 && app.atk_tuigeki_flg != false ){
										dam_take_idx = app.keep_tuigeki_idx;
										app.other_flg &= ~(1 << 5);
										dam_take_flg = 1;
										app.atk_tuigeki_flg = false;
									} else if( app.btl_chr_hp[app.req_dam_tbl[n][0]] <= 0 ||
										(app.btl_chr_flg[app.req_dam_tbl[n][0]] & (1 << 17)) != 0 ){
										// A fallen target becomes the responder only if none is
										// chosen yet. It is still stored as the pending follow-up
										// so that a later flush can pick it up.
										if( dam_take_flg == 0 ){
											dam_take_idx = app.req_dam_tbl[n][0];
											app.other_flg &= ~(1 << 5);
											dam_take_flg = 1;
										}
										app.keep_tuigeki_idx = (sbyte)app.req_dam_tbl[n][0];
										app.atk_tuigeki_flg = true;
									} else if( dam_take_flg != 2 && 
										(app.other_flg & (1 << 3)) == 0 &&
										(app.btl_chr_stat[app.req_dam_tbl[n][0]] & ((1 << 8) | (1 << 10) | (1 << 11))) == 0 ){
										// A living target that is not already countering and has
										// none of status bits 8, 10 or 11 overrides the choice
										// when it has stat bit 14 or accessory 209 or 210. It also
										// becomes Attack_Target.
										if( (app.btl_chr_stat[app.req_dam_tbl[n][0]] & (1 << 14)) != 0 ||
											ace_soubi_chk(app, app.req_dam_tbl[n][0], 209) != 0 ||
											ace_soubi_chk(app, app.req_dam_tbl[n][0], 210) != 0 ){
											dam_take_idx = app.req_dam_tbl[n][0];
											app.Attack_Target = (short)dam_take_idx;
											app.other_flg &= ~(1 << 5);
											dam_take_flg = 2;
										}
									}
								} else if( dam_take_flg == 0 ){
									// For ordinary single-target attacks, the first eligible
									// target wins.
									dam_take_idx = app.req_dam_tbl[n][0];
									app.other_flg &= ~(1 << 5);
									dam_take_flg = 1;
								}
							}
						}
						app.nor_atk_heel_flg = false;
					}
					// The slot is emptied so the next action starts with a clean table.
					app.req_dam_tbl[n][0] = -1;
					app.req_dam_tbl[n][1] = 0;
					app.req_dam_tbl_num[n] = 0;
					app.req_dam_tbl[n][2] = 0;
				}
			}
			app.dam_req_idx_max = 0;
			// btl_tuigeki_chk may change btl_pha, which controls whether the cleanup below runs.
			if( dam_take_idx != -1 ){
				btl_tuigeki_chk( app, dam_take_idx );
			}
			// Living players switch between animation types 1 and KEY_DIR_1 depending on status
			// bits 8 to 13 or HP below one fifth of max. For example, max 101 gives 101/5 = 20, so
			// HP 19 counts as low.
			for( n = 0; n < app.btl_ply_max; n++ ){
				if( app.btl_chr_hp_write[n] > 0 ){
					if( cobj_ani_type[0 + app.scr_hensu[269 + n]] == 1 ){
						if( (app.btl_chr_stat[n] & ((1 << 8) | (1 << 9) | (1 << 10) | (1 << 11) | (1 << 12) | (1 << 13))) != 0 ||
							app.btl_chr_hp[n] < app.btl_chr_hp_max[n] / 5 ){
							btl_animation_req( (short)app.scr_hensu[269 + n], 11, 0.05f, 1 );
							btl_animation_req( (short)app.scr_hensu[269 + n], KEY_DIR_0, 0.0f, 2 );
							btl_animation_req( (short)app.scr_hensu[269 + n], KEY_DIR_1, 0.0f, 2 );
							obj_ani_end_set( app, 1, 0 + app.scr_hensu[269 + n], 0 );
						}
					}
					if( cobj_ani_type[0 + app.scr_hensu[269 + n]] == KEY_DIR_1 &&
						(app.btl_chr_stat[n] & ((1 << 8) | (1 << 9) | (1 << 10) | (1 << 11) | (1 << 12) | (1 << 13))) == 0 &&
						app.btl_chr_hp[n] >= app.btl_chr_hp_max[n] / 5 ){
						btl_animation_req( (short)app.scr_hensu[269 + n], 14, 0.0f, 1 );
						btl_animation_req( (short)app.scr_hensu[269 + n], 1, 0.0f, 2 );
						obj_ani_end_set( app, KEY_DIR_1, 0 + app.scr_hensu[269 + n], 0 );
					}
				}
			}
		}

		if( mode != 1 ){
			if( app.btl_pha == 5 ){
				// The actor's flag bit 2 and flag2 bit 9 are kept only while other_flg has the
				// KEY_DIR_4 bits set.
				if( (app.other_flg & KEY_DIR_4) == 0 ){
					app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~(1 << 2);
					app.btl_chr_flg2[app.btl_act_que_tbl[0]] &= ~(1 << 9);
				}
				for( n = 0; n < app.btl_chr_max; n++ ){
					// Characters marked as moving by flag bit 1 are sent back via chr_move_req
					// when sys_save[KEY_DIR_10] is 1, or have their offsets zeroed otherwise.
					// Flag2 bit 23 records this, and btl_tuigeki_chk reads it to keep those
					// offsets.
					if( (app.btl_chr_flg[n] & (1 << 1)) != 0 ){
						if( app.sys_save[KEY_DIR_10] == 1 ){
							if( app.btl_chr_move_x[n] != 0 ||
								app.btl_chr_move_y[n] != 0 ){
								app.btl_chr_move_y[n] -= (short)(app.btl_chr_down_y[n] - app.btl_chr_cen_y[n]);
								chr_move_req( app, n, 0, 0, n + 1, 4, 1, 0 );
							}
						} else {
							app.btl_chr_move_x[n] = 0;
							app.btl_chr_move_y[n] = 0;
						}
						app.btl_chr_flg2[n] |= (1 << 23);
					}
					app.btl_chr_flg[n] &= ~( (1 << 1) | (1 << 28) );
					app.btl_chr_flg2[n] &= ~(1 << 19);
				}
				app.other_flg &= ~( (1 << 8) );
				nor_atk_flg_reset( app );
				// The index count is reset again only under the same combo condition as the flush,
				// so a combo still in progress keeps its queued entries.
				if( app.bcombo_num_idx >= app.bcombo_num_max || app.bcombo_ply_flg == false ){
					app.dam_req_idx_max = 0;
				}
				app.boss_ring_roll_num2 = 1.0f;
			}
			if( death_flg != 0 ){
				for( n = app.btl_ply_max; n < app.btl_chr_max; n++ ){
					if( app.btl_chr_hp_write[n] > 0 ){
						ikari_set( app, n, 1 );
					}
				}
			}
		}
		// Asks for the player status display to be redrawn after every call, whatever the mode.
		app.ply_stat_draw_flg = 1;
	}

	private void ikari_set( GameLib app, int idx, int rnd )
	{
	}

	/// <summary>
	/// Starts takara_item_idx at -1, meaning no item. On the first attempt the result is saved in
	/// takara_item_idx_kp; on a retry (btl_retry_flg nonzero) the saved value is restored, so a
	/// retried battle gives the same box result.
	/// </summary>
	private void get_kibako_item_set( GameLib app, int idx )
	{
		int m;
		int rm_n;
		byte[][] kibako_item_tbl = new byte[0][];
		byte[] kibako_item_rate = new byte[]{ 90, 90, 90, 90, 90, 90 };
		int add_num = 0;

		app.takara_item_idx = -1;

		if( app.btl_emy_no[idx] >= 999 && app.btl_emy_no[idx] < 999 ){
			m = app.btl_emy_no[idx] - 999;
			rm_n = (int)srnd(app) % 1000;
			if( (int)srnd(app) % 100 < kibako_item_rate[m] ){
				for( int i = 0; i < kibako_item_tbl[ m ].Length / 2; i++ ){
					add_num += kibako_item_tbl[ m ][i * 2 + 1];
					if( rm_n < add_num ){
						app.takara_item_idx = kibako_item_tbl[ m ][i * 2];
						break;
					}
				}
			}
		}

		if( app.btl_retry_flg == 0 ){
			app.takara_item_idx_kp = app.takara_item_idx;
		} else {
			app.takara_item_idx = app.takara_item_idx_kp;
		}
	}

	/// <summary>
	/// Mode 0 only marks the box as opened with flag bit 17, which the damage and follow-up code
	/// treat like a fallen target. Any other mode copies frame [ptn*4+2] into [ptn*4] of all_ptn,
	/// then logs the found item or an empty box in Japanese or English.
	/// </summary>
	private void get_takara_set( GameLib app, int idx, int mode )
	{
		if( mode != 0 ){
			app.all_ptn[app.btl_chr_ptn[idx] * 4] = app.all_ptn[app.btl_chr_ptn[idx] * 4 + 2];
		}

		if( app.takara_item_idx >= 0 ){
			if( mode == 0 ){
				app.btl_chr_flg[idx] |= 1 << 17;
			} else {
				if( japan == true ){
					btl_msg_log_set( app, item_nam_tbl[app.takara_item_idx], "を手に入れた！", KEY_DIR_28 );
				} else {
					btl_msg_log_set( app, "Got " + e_item_nam_tbl[app.takara_item_idx] + "!", "", KEY_DIR_28 );
				}
				app.moji_time = KEY_DIR_8;
				// The item is added through item_chk only while fewer than 99 are held, but the
				// message is logged either way.
				if( app.takara_item_idx != -1 && get_have_item_num(app, app.takara_item_idx, 0) < 99 ){
					item_chk( app, app.takara_item_idx, 1 );
				}
			}
		} else {
			if( mode == 0 ){
				app.btl_chr_flg[idx] |= 1 << 17;
			} else {
				if( japan == true ){
					btl_msg_log_set2( app, "からっぽだった‥", KEY_DIR_8 );
				} else {
					btl_msg_log_set2( app, "It's empty...", KEY_DIR_8 );
				}
				app.moji_time = 10;
			}
		}
	}

	/// <summary>
	/// Clears the given status bits through btl_stat_flg_set and resets the matching counters: bits
	/// 9, 10, 11 and 13 map to counter slots 1, 2, 4 and 5. Bits 0 to 7 zero stat modifiers in
	/// pairs: 2/6 for def, 1/5 for str, 3/7 for mnd and 0/4 for agl. For example, the call with (1
	/// &lt;&lt; 11) clears only that bit and counter 4.
	/// </summary>
	private void btl_statu_reset( GameLib app, int idx, int flg )
	{
		btl_stat_flg_set( app, idx, flg, 1 );
		if( (flg & (1 << 9)) != 0 ){
			stat_counter_set( app, idx, 1, 0, 0 );
		}
		if( (flg & (1 << 10)) != 0 ){
			stat_counter_set( app, idx, 2, 0, 0 );
		}
		if( (flg & (1 << 11)) != 0 ){
			stat_counter_set( app, idx, 4, 0, 0 );
		}
		if( (flg & (1 << 13)) != 0 ){
			stat_counter_set( app, idx, 5, 0, 0 );
		}
		if( (flg & ((1 << 2) | (1 << 6))) != 0 ){
			app.btl_chr_add_def[idx] = 0;
		}
		if( (flg & ((1 << 1) | (1 << 5))) != 0 ){
			app.btl_chr_add_str[idx] = 0;
		}
		if( (flg & ((1 << 3) | (1 << 7))) != 0 ){
			app.btl_chr_add_mnd[idx] = 0;
		}
		if( (flg & ((1 << 0) | (1 << 4))) != 0 ){
			app.btl_chr_add_agl[idx] = 0;
		}
	}

	/// <summary>
	/// Has two outcomes. A living target with a counter source starts a counterattack and returns
	/// at once; otherwise a fallen or opened target may trigger a follow-up attack by the actor on
	/// a new target.
	/// </summary>
	private void btl_tuigeki_chk( GameLib app, int idx )
	{
		short tag_idx = 0;
		int n;

		if( app.btl_chr_hp[idx] > 0 && (app.other_flg & KEY_DIR_4) == 0 ){
			if( (app.btl_chr_flg[idx] & ((1 << 27) | (1 << 11))) != 0 ||
				(app.btl_chr_stat[idx] & (1 << 14)) != 0 ||
				ace_soubi_chk(app, idx, 209) != 0 ||
				ace_soubi_chk(app, idx, 210) != 0 ){
				// The target cannot counter if flag bit 20 is set, if a counter is already running
				// (other_flg bit 3), if it faces away, or if it has status bits 8, 10 or 11.
				if( (app.btl_chr_flg[idx] & (1 << 20)) == 0 &&
					(app.other_flg & (1 << 3)) == 0 &&
					app.btl_chr_vector[idx] == 0 &&
					(app.btl_chr_stat[idx] & ((1 << 8) | (1 << 10) | (1 << 11))) == 0 ){
					// Stops characters that are still moving so that the counter begins from rest.
					for( n = 0; n < app.btl_chr_max; n++ ){
						if( (app.btl_chr_flg[n] & (1 << 1)) != 0 && app.sys_save[KEY_DIR_10] == 1 ){
							if( app.btl_chr_move_x[n] != 0 || app.btl_chr_move_y[n] != 0 ){
								app.btl_chr_move_x[n]  = 0;
								app.btl_chr_move_y[n]  = 0;
								app.btl_chr_flg[n] &= ~(1 << 1);
							}
						}
					}
					app.skl_combo_num = app.skl_combo_draw_num = app.skl_combo_draw_num_sub = 0;
					app.btl_pha = 4;
					app.other_flg |= (1 << 3);
					app.keep_Target = app.Attack_Target;
					app.btl_act_chr_idx = app.Attack_Target;
					app.btl_com_dat = 1;
					app.moji_time = 6;
					// The hit checks loop only over enemy indices. Weapons 99, 121 and 143 hit the
					// enemies whose (area-4)%3 matches the actor's; for example, areas 7 and 10
					// both give 0. flg3 bit 15 hits every valid enemy, weapon 61 hits the actor's
					// position, and anything else hits the actor alone.
					if( chr_wep_chk(app, idx, 99) != 0 || chr_wep_chk(app, idx, 121) != 0 || chr_wep_chk(app, idx, 143) != 0 ){
						for( n = app.btl_ply_max; n < app.btl_chr_max; n++ ){
							app.nor_atk_hit_flg[n] = false;
							if( (app.btl_chr_area[app.btl_act_que_tbl[0]] - 4) % 3 == (app.btl_chr_area[n] - 4) % 3 && zen_tag_chk(app, n) != 0 ){
								atk_hit_chk( app, idx, n, 1 );
								app.nor_atk_hit_flg[n] = app.attack_hit_flg;
							}
						}
					} else if( (app.btl_chr_flg3[idx] & (1 << 15)) != 0 ){
						for( n = app.btl_ply_max; n < app.btl_chr_max; n++ ){
							app.nor_atk_hit_flg[n] = false;
							if( zen_tag_chk(app, n) != 0 ){
								atk_hit_chk( app, idx, n, 1 );
								app.nor_atk_hit_flg[n] = app.attack_hit_flg;
							}
						}
					} else if( chr_wep_chk(app, idx, 61) != 0 ){
						for( n = app.btl_ply_max; n < app.btl_chr_max; n++ ){
							app.nor_atk_hit_flg[n] = false;
							if( app.btl_chr_pos[n] == app.btl_chr_pos[app.btl_act_que_tbl[0]] && zen_tag_chk(app, n) != 0 ){
								atk_hit_chk( app, idx, n, 1 );
								app.nor_atk_hit_flg[n] = app.attack_hit_flg;
							}
						}
					} else {
						atk_hit_chk( app, idx, app.btl_act_que_tbl[0], 1 );
						app.nor_atk_hit_flg[app.btl_act_que_tbl[0]] = app.attack_hit_flg;
					}
					// Timers are normally 8 with a wait of 10. Auto battle shortens the animation
					// to 4, and the wait to 3 for model slot 0 or 0 for anyone else.
					app.btlaniTime = app.startbtlaniTime = 8;
					app.atk_btl_wait = 10;
					if( app.btl_auto_flg ){
						app.startbtlaniTime = 8;
						app.btlaniTime = 4;
						if( idx < app.btl_ply_max && app.scr_hensu[269 + idx] == 0 ){
							app.atk_btl_wait = 3;
						} else {
							app.atk_btl_wait = 0;
						}
					}
					if( idx < app.btl_ply_max ){
						app.btl_chr_flg[idx] |= (1 << 1);
						app.btl_effect = KEY_DIR_1;
						if( app.attack_hit_flg && app.btl_auto_flg == false && app.btl_auto_flg_chg_chk_flg == false && app.sys_save[KEY_DIR_10] == 1 ){
							if( chr_wep_chk(app, idx, 99) != 0 ||
								chr_wep_chk(app, idx, 121) != 0 ||
								chr_wep_chk(app, idx, 143) != 0 ||
								chr_wep_chk(app, idx, 61) != 0 ||
								(app.btl_chr_flg3[idx] & (1 << 15)) != 0 ){
								for( n = app.btl_ply_max; n < app.btl_chr_max; n++ ){
									if( app.nor_atk_hit_flg[n] != false ){
										app.battle_efe_idx = (short)btl_nor_atk_efe_set( app, idx, n + 1 );
									}
								}
							} else {
								app.battle_efe_idx = (short)btl_nor_atk_efe_set( app, idx, app.btl_act_que_tbl[0] + 1 );
							}
						}
						app.btl_keep_sp = app.btl_chr_sp_write[idx];
						if( japan == true ){
							btl_msg_log_set( app, get_chr_name(app, app.scr_hensu[269 + idx]) + "の", "カウンター！", KEY_DIR_8 );
						} else {
							btl_msg_log_set( app, get_chr_name(app, app.scr_hensu[269 + idx]), " counters!", KEY_DIR_8 );
						}
						tr_gauge_add( app, 2 );
						n = app.scr_hensu[269 + idx];
						// The voice id is KEY_DIR_24 plus a start offset from row 1 of
						// btl_voi_start_tbl, plus a random value below that row's count for this
						// character.
						voice_req( KEY_DIR_24 + btl_voi_start_tbl[1, n * 2] + srnd(app) % btl_voi_start_tbl[1, n * 2 + 1] );
						if( app.scr_hensu[269 + idx] != 0 ){
							snd_req_sub( app, KEY_DIR_9, 1 );
						}
						app.act_chr_idx = (short)idx;
						app.non_pos_reset_flg = false;
					} else {
						app.btl_effect = KEY_DIR_8;
						app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~(1 << 1);
						app.btlemyTime = 4;
						if( app.btl_auto_flg != false ){
							app.btlemyTime = 2;
						}
						if( app.attack_hit_flg != false && app.btl_auto_flg == false && app.btl_auto_flg_chg_chk_flg == false ){
							app.battle_efe_idx = (short)btl_nor_atk_efe_set( app, idx, app.btl_act_que_tbl[0] + 1 );
						}
						if( japan == true ){
							btl_msg_log_set( app, emy_name_get(app, idx) + "の", "カウンター！", KEY_DIR_8 );
						} else {
							btl_msg_log_set( app, emy_name_get(app, idx), " counters!", KEY_DIR_8 );
						}
						if( app.btl_voi_boss_idx != -1 ){
							tag_idx = (short)boss_voi_tbl_idx_get( app.btl_emy_no[idx - app.btl_ply_max] );
							if( tag_idx != -1 ){
								voice_req( KEY_DIR_24 + btl_voi_start_tbl[1, tag_idx * 2] + srnd(app) % btl_voi_start_tbl[1, tag_idx * 2 + 1] );
							}
						}
						app.act_chr_idx = (short)idx;
					}
					nor_atk_act_set( app, idx, 0 );
					app.btl_counter_use_idx = (short)idx;
					return;
				}
			}
		}


		// A follow-up happens with a chance of datk_rand_get percent, tested with srnd%100 so that
		// a rate of 25 passes on 0 to 24, and only if living_chr_get(app, 1) is nonzero.
		if( app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & (1 << 17)) != 0 ){
			if( (app.other_flg & KEY_DIR_SHARP) == 0 && srnd(app) % 100 < datk_rand_get(app, app.btl_act_que_tbl[0]) ){
				tag_idx = (short)living_chr_get( app, 1 );
				if( tag_idx != 0 ){
					for( n = 0; n < app.btl_chr_max; n++ ){
						if( (app.btl_chr_flg[n] & (1 << 1)) != 0 ){
							if( (app.btl_chr_flg2[n] & (1 << 23)) == 0 ){
								app.btl_chr_move_y[n] = 0;
								app.btl_chr_move_x[n] = 0;
							}
							app.btl_chr_flg2[n] &= ~(1 << 23);
						}
						app.dam_keep_tbl[n] = 0;
						app.over_kill_num[n] = 0;
						app.renkei_atk_chr_idx[n] = 0;
						app.btl_chr_flg2[n] &= ~(1 << 19);
					}
					btl_attack_dat_set( app );
					app.other_flg |= (1 << 5);
					app.other_flg &= ~(1 << 3);
					app.atk_tuigeki_flg = false;
					// A target remembered by keep_Target takes precedence. If that target has also
					// fallen, fast_tag_set picks a new one on the same side before the actor's
					// normal attack restarts.
					if( app.keep_Target != -1 ){
						idx = app.keep_Target;
					}
					app.atk_btl_wait = 0;
					app.damage_wait = 0;
					app.keep_Target = -1;
					tag_idx = (short)idx;
					if( app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & (1 << 17)) != 0 ){
						if( idx < app.btl_ply_max ){
							fast_tag_set( app, 0 );
							app.Attack_Target = (short)app.selUse;
						} else {
							fast_tag_set( app, 1 );
							app.Attack_Target = (short)(app.selUse + app.btl_ply_max);
						}
					}
					app.btl_chr_flg[app.btl_act_que_tbl[0]] |= (1 << 1);
					app.Attack_Target = (short)nor_atk_tag_set( app, app.btl_act_que_tbl[0], app.Attack_Target );
					nor_atk_act_set( app, app.btl_act_que_tbl[0], 0 );
				}
			}
		}
	}

	/// <summary>
	/// Records the target in the first free slot of btl_tag_set_tbl and returns the index that was
	/// actually stored. If all 180 slots are in use, idx is returned unchanged, with no cover or
	/// reflect applied.
	/// </summary>
	private short btl_target_set( GameLib app, int idx )
	{
		int m;
		int n;
		bool reflect_use_flg = false;

		// Marked when a player's action targets an enemy. btl_target_reset clears the mark except
		// during phase 5.
		if( idx >= app.btl_ply_max && app.btl_act_que_tbl[0] < app.btl_ply_max ){
			app.emy_attack_flg = true;
		}

		for( m = 0; m < 180; m++ ){
			if( app.btl_tag_set_tbl[m] == -1 ){
				if( app.btl_pha != 7 && app.btl_pha != 6 && app.btl_pha != KEY_DIR_10 ){
					if( idx < app.btl_ply_max && idx != app.btl_act_que_tbl[0] ){
						// Cover applies only to a player other than the actor, for commands 9, 2
						// and 1. For skills, the value at skill_data_tbl[skillIdxSta][2] must be
						// below 9.
						if( app.btl_com_dat == 9 ||
							app.btl_com_dat == 2 ||
							app.btl_com_dat == 1 ){
							if( app.btl_com_dat == 1 || skill_data_tbl[app.skillIdxSta][2] < 9 ){
								n = idx;
								n = btl_chr_kabau_get( app, n );
								if( n != -1 && idx != n ){
									app.kabau_chr_idx[n] = (short)idx;
									kabau_set( app, idx, n );
									idx = n;
								}
							}
						}
					}
					// Reflect applies after cover, so a covering character's reflect sends the
					// action back to the actor. Each reflect adds 5 to reflect_cnt.
					if( idx != app.btl_act_que_tbl[0] && reflect_chk(app, idx) != 0 ){
						app.btl_ref_draw_time[idx] = 3;
						idx = app.btl_act_que_tbl[0];
						app.reflect_cnt += 5;
						reflect_use_flg = true;
					}
				}
				app.btl_tag_set_tbl[m] = (short)idx;
				if( app.tag_set_idx_max < m + 1 ){
					app.tag_set_idx_max = (short)(m + 1);
				}
				// top_tag_idx keeps the target with the smallest (area-4)%3 seen so far, and the
				// first target fills it while it is still -1.
				if( app.top_tag_idx == -1 || (app.btl_chr_area[idx] - 4) % 3 < (app.btl_chr_area[app.top_tag_idx] - 4) % 3 ){
					app.top_tag_idx = (sbyte)idx;
				}
				break;
			}
		}
		return (short)idx;
	}

	/// <summary>
	/// Frees all 180 target slots and clears the reflect counts and the top target.
	/// </summary>
	private void btl_target_reset( GameLib app )
	{
		app.reflect_cnt = 0;
		app.reflect_cnt_keep = 0;
		if( app.btl_pha != 5 ){
			app.emy_attack_flg = false;
		}
		for( int n = 0; n < 180; n++ ){
			app.btl_tag_set_tbl[n] = -1;
		}
		app.tag_set_idx_max = 0;
		app.top_tag_idx = -1;
	}
}
