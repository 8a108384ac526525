/*
 * Battle helpers on the partial gameSystem class, all reading and writing the battle state held in
 * a GameLib instance. Battler indices below btl_ply_max are party members and indices at or above
 * it are enemies, whose rows in enemy tables and object slots are offset by btl_ply_max. A normal
 * attack runs through nor_atk_tag_set: it picks targets, rolls a hit per target, may trigger a
 * weapon-driven extra effect, then queues the attacker's animation through nor_atk_act_set and,
 * for some party attacks, a dash to the target and back. Steal attempts append results to the
 * steal_item_no and steal_msg arrays at steal_msg_idx, which btl_data_ini clears at the start of
 * every action. Equipment helpers snapshot and restore six characters' weapon, armor and accessory
 * ids in scr_hensu, and a four-row table counts treasure boxes per place.
 */
using System;
using UnityEngine;

public partial class gameSystem{
	/// <summary>
	/// Runs one or two steal attempts against battler idx. Each pass writes exactly one message,
	/// and usually an item number, at steal_msg_idx and then advances it, so two passes use two
	/// consecutive slots.
	/// </summary>
	private void skill_steal_set(gameSystem.GameLib app, int idx){
		// Success chance per attempt, out of 100.
		int odds = 80;
		int num_steals = 1;
		
		// A skill whose KEY_DIR_1 column is 99 gets a second attempt in the same call.
		if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99){
			num_steals = 2;
		}
		
		for (int i = 0; i < num_steals; i++){
			if (idx >= app.btl_ply_max){
				// steal_end_chk holds one flag per item slot of the enemy. A roll is made only
				// while at least one slot is still untaken.
				if (!app.steal_end_chk[idx - app.btl_ply_max][0] || !app.steal_end_chk[idx - app.btl_ply_max][1]){
					// A remainder of 79 succeeds and 80 fails, giving 80 in 100.
					if (srnd(app) % 100 < odds){
						// Preset to -1 so the check below reports failure if the chosen slot is
						// empty or already taken.
						app.steal_item_no[(int)app.steal_msg_idx] = -1;
						
						// Picks the slot. A KEY_DIR_0 column of 2 always picks column 14. A value
						// of 0 always picks the KEY_DIR_1 column. Any other value picks the
						// KEY_DIR_1 column on an 85-in-100 roll. If the chosen slot is taken, this
						// attempt gets nothing; it does not fall back to the other slot.
						if (((srnd(app) % 100 < 85) || (skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 0)) && (skill_data_tbl[app.skillIdxSta][KEY_DIR_0] != 2)){
							if (!app.steal_end_chk[idx - app.btl_ply_max][0] && app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_1] != -1){
								app.steal_item_no[(int)app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_1];
								// Marking the slot stops the same item from being stolen twice
								// from this enemy.
								app.steal_end_chk[idx - app.btl_ply_max][0] = true;
							}
						}else{
							if (!app.steal_end_chk[idx - app.btl_ply_max][1] && app.monster_dat_tbl[idx - app.btl_ply_max][14] != -1){
								app.steal_item_no[(int)app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][14];
								app.steal_end_chk[idx - app.btl_ply_max][1] = true;
							}
						}
						
						if (app.steal_item_no[(int)app.steal_msg_idx] != -1){
							// The item is added only while fewer than 99 are held, but the success
							// message below is written either way.
							if (get_have_item_num(app, app.steal_item_no[(int)app.steal_msg_idx], 0) < 99){
								// 取得アイテムチェック
								item_chk(app, app.steal_item_no[(int)app.steal_msg_idx], 1);
							}
							
							if (japan){
								app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を盗んだ", item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
							}else{
								app.steal_msg[(int)app.steal_msg_idx] = string.Format("Stole {0}", e_item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
							}
						}else{
							// A failed attempt on an enemy that has any item defined reads as a
							// miss. Only an enemy with both slots at -1 gets the nothing-to-steal
							// text.
							if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_1] != -1) || (app.monster_dat_tbl[idx - app.btl_ply_max][14] != -1)){
								if (japan){
									app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}から盗めなかった", emy_name_get(app, idx));
								}else{
									app.steal_msg[(int)app.steal_msg_idx] = string.Format("Couldn't steal from {0}", emy_name_get(app, idx));
								}
							}else{
								if (japan){
									app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}は盗める物がない", emy_name_get(app, idx));
								}else{
									app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} has nothing to steal", emy_name_get(app, idx));
								}
							}
						}
					}else{
						// On a failed roll, an enemy with no items at all has both flags set.
						// Later attempts then go straight to the nothing-to-steal branch without
						// rolling.
						if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_1] == -1) && (app.monster_dat_tbl[idx - app.btl_ply_max][14] == -1)){
							app.steal_end_chk[idx - app.btl_ply_max][0] = true;
							app.steal_end_chk[idx - app.btl_ply_max][1] = true;
							
							if (japan){
								app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}は盗める物がない", emy_name_get(app, idx));
							}else{
								app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} has nothing to steal", emy_name_get(app, idx));
							}
						}else{
							if (japan){
								app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}から盗めなかった", emy_name_get(app, idx));
							}else{
								app.steal_msg[(int)app.steal_msg_idx] = string.Format("Couldn't steal from {0}", emy_name_get(app, idx));
							}
						}
					}
				}else{
					if (japan){
						app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}は盗める物がない", emy_name_get(app, idx));
					}else{
						app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} has nothing to steal", emy_name_get(app, idx));
					}
				}
			}else{
				// Targets below btl_ply_max are allies. They only get a refusal message and no
				// item change.
				if (japan){
					app.steal_msg[(int)app.steal_msg_idx] = "仲間から盗むなんてとんでもない！";
				}else{
					app.steal_msg[(int)app.steal_msg_idx] = "Why would you steal from an ally?!";
				}
			}
			
			// Advanced on every pass, including the refusal and nothing-left cases, so messages
			// and item numbers stay paired by index.
			app.steal_msg_idx++;
		}
	}
	
	private void nor_atk_flg_reset(gameSystem.GameLib app){
		// Clears the per-battler hit and critical flags for indices 0 through KEY_DIR_0 - 1, the
		// same bound btl_data_ini uses for its per-battler arrays.
		for (int i = 0; i < KEY_DIR_0; i++){
			app.nor_atk_hit_flg[i] = false;
			app.nor_atk_cri_flg[i] = false;
		}
	}
	
	/// <summary>
	/// Queues the attack animation for battler idx. A party member's object is found at slot
	/// scr_hensu[269 + idx]; an enemy's is at slot 8 + (idx - btl_ply_max). Auto battle doubles
	/// animation speed, halves the wait by integer division (9 becomes 4), and requests with blend
	/// 0 and last argument 0 instead of 0.2 and 1.
	/// </summary>
	private void nor_atk_act_set(gameSystem.GameLib app, int idx, int wait){
		int wait_type = 1;
		
		AnimationState anime;
		
		if (idx < app.btl_ply_max){
			if (GSYS.cobj_data_obj[0 + app.scr_hensu[269 + idx]] != null){
				anime = GSYS.cobj_data_obj[0 + app.scr_hensu[269 + idx]].animation[anime_name_tbl[2]];
				anime.speed = 1f;
				
				if (app.btl_auto_flg){
					anime.speed = 2f;
					wait_type = 2;
					wait /= 2;
				}
			}else{
				// With no object loaded, auto battle still halves the wait and switches request
				// type, so timing matches the loaded case.
				if (app.btl_auto_flg){
					wait_type = 2;
					wait /= 2;
				}
			}
			
			if (wait_type == 1){
				// A zero wait uses the immediate request, and a nonzero wait uses
				// btl_animation_req2 with the delay.
				if (wait == 0){
					btl_animation_req(app.scr_hensu[269 + idx], 2, 0.2f, 1);
				}else{
					btl_animation_req2(app, app.scr_hensu[269 + idx], 2, 0.2f, 1, wait);
				}
			}else{
				if (wait == 0){
					btl_animation_req(app.scr_hensu[269 + idx], 2, 0.0f, 0);
				}else{
					btl_animation_req2(app, app.scr_hensu[269 + idx], 2, 0.0f, 0, wait);
				}
			}
		}else{
			if (GSYS.cobj_data_obj[8 + idx - app.btl_ply_max] != null){
				anime = GSYS.cobj_data_obj[8 + idx - app.btl_ply_max].animation[emy_anime_name_tbl[3]];
				
				anime.speed = 1f;
				// Enemy timing is btlaniTime 8 and atk_btl_wait 10, or 4 and 0 in auto battle.
				app.btlaniTime = 8;
				app.atk_btl_wait = 10;
				
				if (app.btl_auto_flg){
					app.atk_btl_wait = 0;
					app.btlaniTime = 4;
					anime.speed = 2f;
					wait_type = 2;
					wait /= 2;
				}
			}else{
				// Without an object and outside auto battle, atk_btl_wait is not assigned and
				// keeps whatever value it had.
				app.btlaniTime = 8;
				
				if (app.btl_auto_flg){
					app.atk_btl_wait = 0;
					app.btlaniTime = 4;
					wait_type = 2;
					wait /= 2;
				}
			}
			
			// The enemy request takes no wait argument; only blend and last argument change with
			// the mode.
			if (wait_type == 1){
				btl_emy_animation_req(idx - app.btl_ply_max, 3, 0.2f, 1);
			}else{
				btl_emy_animation_req(idx - app.btl_ply_max, 3, 0f, 0);
			}
		}
	}
	
	/// <summary>
	/// Sets up a normal attack by act_chr_idx and returns tag_idx unchanged. Sound and target state
	/// are reset first so skl_target_set fills btl_tag_set_tbl from scratch.
	/// </summary>
	private int nor_atk_tag_set(gameSystem.GameLib app, int act_chr_idx, int tag_idx){
		int i;
		
		int tag_set_idx = tag_idx;
		
		dam_sound_reset(app);
		snd_req_sound_reset();
		
		btl_target_reset(app);
		
		int no_chk_range = 0;
		
		// Range value for skl_target_set, taken from the battler at the head of the action queue.
		// Weapons 99, 121 or 143 give 7, then flag bit 32768 gives KEY_DIR_0, then weapon 61 gives
		// 10, else 0. The first match wins.
		if (chr_wep_chk(app, app.btl_act_que_tbl[0], 99) != 0 || chr_wep_chk(app, app.btl_act_que_tbl[0], 121) != 0 || chr_wep_chk(app, app.btl_act_que_tbl[0], 143) != 0){
			no_chk_range = 7;
		}else if ((app.btl_chr_flg3[(int)app.btl_act_que_tbl[0]] & 32768) != 0){
			no_chk_range = KEY_DIR_0;
		}else if (chr_wep_chk(app, app.btl_act_que_tbl[0], 61) != 0){
			no_chk_range = 10;
		}
		
		skl_target_set(app, tag_idx, no_chk_range);
		
		for (i = 0; i < app.tag_set_idx_max; i++){
			// -1 marks an unused target slot.
			if (app.btl_tag_set_tbl[i] != -1){
				atk_hit_chk(app, act_chr_idx, app.btl_tag_set_tbl[i], 0);
				
				// attack_hit_flg is the shared result of atk_hit_chk, so it must be copied before
				// the next target's check overwrites it.
				app.nor_atk_hit_flg[(int)app.btl_tag_set_tbl[i]] = app.attack_hit_flg;
				
				if (app.nor_atk_hit_flg[(int)app.btl_tag_set_tbl[i]]){
					// Visual effects are requested only when sys_save[KEY_DIR_10] is 1, outside
					// auto battle, and with btl_auto_flg_chg_chk_flg clear. The game-state changes
					// further down apply in every mode.
					if (!app.btl_auto_flg_chg_chk_flg){
						if (app.sys_save[KEY_DIR_10] == 1 && !app.btl_auto_flg){
							app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, act_chr_idx, app.btl_tag_set_tbl[i] + 1);
						}
					}
					
					// ファイナルアタック
					if ((srnd(app) % 100) < KEY_DIR_21){
						// Weapons 74, 106 and 119 are checked in that order, so at most one fires
						// per roll. The roll is made for every hit target, so a later target can
						// overwrite skillIdxSta set by an earlier one.
						if (chr_wep_chk(app, act_chr_idx, 74) != 0){
							if (!app.btl_auto_flg_chg_chk_flg){
								if (app.sys_save[KEY_DIR_10] == 1 && !app.btl_auto_flg){
									// The three entries filled for the target are passed as the
									// effect's x, y and z.
									int[] sky_pos = new int[3];
									efe_pos_set(app, app.btl_tag_set_tbl[i], 0, sky_pos);
									app.battle_efe_idx = (short)this.effect_request(363, sky_pos[0], sky_pos[1], sky_pos[2], app.btl_tag_set_tbl[i] + 1, 10, btl_efe_size_get(app, app.btl_tag_set_tbl[i]), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
								}
							}
							
							app.fa_tuika_dam_flg = true;
							item_kouka_msg_set(app, 74, 1);
							// Overwriting skillIdxSta makes the follow-up effect use that skill
							// row.
							app.skillIdxSta = KEY_DIR_14;
						}else if (chr_wep_chk(app, act_chr_idx, 106) != 0){
							if (!app.btl_auto_flg_chg_chk_flg){
								if (app.sys_save[KEY_DIR_10] == 1 && !app.btl_auto_flg){
									int[] c_kou_pos = new int[3];
									efe_pos_set(app, app.btl_tag_set_tbl[i], 0, c_kou_pos);
									app.battle_efe_idx = (short)this.effect_request(KEY_DIR_9, c_kou_pos[0], c_kou_pos[1], c_kou_pos[2], app.btl_tag_set_tbl[i] + 1, 10, btl_efe_size_get(app, app.btl_tag_set_tbl[i]), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
								}
							}
							
							app.fa_tuika_dam_flg = true;
							item_kouka_msg_set(app, 106, 1);
							app.skillIdxSta = KEY_DIR_6;
						}else if (chr_wep_chk(app, act_chr_idx, 119) != 0){
							if (!app.btl_auto_flg_chg_chk_flg){
								if (app.sys_save[KEY_DIR_10] == 1 && !app.btl_auto_flg){
									int[] r_sal_pos = new int[3];
									efe_pos_set(app, app.btl_tag_set_tbl[i], 0, r_sal_pos);
									app.battle_efe_idx = (short)this.effect_request(KEY_DIR_22, r_sal_pos[0], r_sal_pos[1], r_sal_pos[2], app.btl_tag_set_tbl[i] + 1, 10, btl_efe_size_get(app, app.btl_tag_set_tbl[i]), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
								}
							}
							
							app.fa_tuika_dam_flg = true;
							item_kouka_msg_set(app, 119, 1);
							app.skillIdxSta = KEY_DIR_18;
						}
					}
				}
			}
		}
		
		// The attacker animation is queued once with no wait, after all targets are resolved.
		nor_atk_act_set(app, act_chr_idx, 0);
		
		// Dash only for a party attacker whose first target is an enemy, whose object number is
		// not 2, whose queue-head flag bit 32768 is clear, and only outside auto battle.
		if (app.btl_tag_set_tbl[0] >= app.btl_ply_max && act_chr_idx < app.btl_ply_max && (app.scr_hensu[269 + act_chr_idx] != 2) && (app.btl_chr_flg3[(int)app.btl_act_que_tbl[0]] & 32768) == 0 && !app.btl_auto_flg){
			Vector3 src_pos;
			Vector3 cur_pos;
			Quaternion saveRot;
			// Delay before the return move and rotation restore, indexed by object number. There
			// are five entries, so the object number must be 0 to 4.
			int[] waitKeep = new int[]{ KEY_DIR_23, KEY_DIR_23, KEY_DIR_23, KEY_DIR_17, KEY_DIR_18 };
			
			int atk_obj_no = app.scr_hensu[269 + app.btl_act_que_tbl[0]];
			
			// Saved so the rotation can be restored after the attacker returns.
			saveRot = GSYS.cobj_data_obj[0 + atk_obj_no].transform.rotation;
			
			src_pos = GSYS.cobj_data_obj[8 + app.btl_tag_set_tbl[0] - app.btl_ply_max].transform.position;
			cur_pos = GSYS.cobj_data_obj[0 + atk_obj_no].transform.position;
			
			// Both points are flattened to ground level so the move stays horizontal.
			src_pos.y = cur_pos.y = 0f;
			
			GSYS.cobj_data_obj[0 + atk_obj_no].transform.rotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
			
			// Stop point is offset on z by a third of both battlers' z sizes: sizes 3 and 6 give
			// an offset of 3.
			src_pos.z += (app.btl_chr_obj_size[(int)app.btl_act_que_tbl[0]].z + app.btl_chr_obj_size[(int)app.btl_tag_set_tbl[0]].z) / 3f;
			
			// Two moves at speed 20 are queued: out to the stop point after atk_btl_wait, then
			// back to the start point. The rotation restore uses the same waitKeep delay as the
			// return.
			btl_chr_trans_req_set(app, app.btl_act_que_tbl[0], src_pos, 20f, app.atk_btl_wait, 0);
			btl_chr_trans_req_set(app, app.btl_act_que_tbl[0], cur_pos, 20f, KEY_DIR_0, waitKeep[atk_obj_no]);
			btl_chr_rotate_req_set2(app, app.btl_act_que_tbl[0], saveRot, KEY_DIR_0, waitKeep[atk_obj_no]);
		}
		
		return tag_set_idx;
	}
	
	/// <summary>
	/// Staggers the request wait of each targeted battler in steps of 6 (0, 6, 12, ...), following
	/// the order of area slots. It does so only when effects are shown outside auto battle.
	/// </summary>
	private void tag_req_wait_set(gameSystem.GameLib app, int tag){
		int i;
		int chr;
		int loop_end;
		int wait_time = 0;
		
		bool[] set_flg = new bool[12];
		
		if (!app.btl_auto_flg_chg_chk_flg){
			if (app.sys_save[KEY_DIR_10] == 1 && !app.btl_auto_flg){
				chr = 0;
				loop_end = 0 + app.btl_ply_max;
				
				if (tag >= app.btl_ply_max){
					// An enemy-side tag scans area slots 4 to 9; otherwise slots 0 to btl_ply_max
					// - 1.
					chr = 4;
					loop_end = 10;
				}
				
				for (int j = chr; j < loop_end; j++){
					int seq_no = area_emy_idx_get(app, j);
					
					if (seq_no != -1){
						for (i = 0; i < app.tag_set_idx_max; i++){
							// set_flg stops a battler reached twice from taking a second wait, so
							// indices from area_emy_idx_get must be below 12.
							if (app.btl_tag_set_tbl[i] == seq_no && !set_flg[seq_no]){
								app.btl_req_wait_time[seq_no] = (sbyte)wait_time;
								set_flg[seq_no] = true;
								wait_time += 6;
								break;
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns 1 unless the selected item or skill rules out the check; other selBtl values always
	/// give 1.
	/// </summary>
	private int tag_emy_chr_chg_chk(gameSystem.GameLib app){
		int result = 1;
		
		if (app.selBtl == 3){
			// For selBtl 3, any bit of this mask in the item's effect column 2 gives 0.
			if ((item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][2] & 1075511808) != 0){
				result = 0;
			}
		}else if ((app.selBtl == 1) || (app.selBtl == 2) || (app.selBtl == 7)){
			if ((skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_1) || (skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_3) || (skill_data_tbl[app.skillIdxSta][3] == 11) || (skill_data_tbl[app.skillIdxSta][3] == 8) || (skill_data_tbl[app.skillIdxSta][3] == 6) || ((skill_data_tbl[app.skillIdxSta][2] == 1) && (skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_0))){
				// With at most one living character from living_chr_get, skills in the range
				// KEY_DIR_ALL up to 114 with these column-3 types return 0 at once.
				if ((living_chr_get(app, 0) <= 1) && ((app.skillIdxSta >= KEY_DIR_ALL) && (app.skillIdxSta < 115))){
					return 0;
				}
			}
			
			if ((skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_8) || (skill_data_tbl[app.skillIdxSta][8] == 60) || (skill_data_tbl[app.skillIdxSta][8] == 147) || (skill_data_tbl[app.skillIdxSta][8] == 85) || (skill_data_tbl[app.skillIdxSta][8] == 176) || (skill_data_tbl[app.skillIdxSta][8] == 92) || (skill_data_tbl[app.skillIdxSta][8] == 67) || (skill_data_tbl[app.skillIdxSta][3] == 2) || (skill_data_tbl[app.skillIdxSta][8] == 224) || (skill_data_tbl[app.skillIdxSta][8] == 166) || (skill_data_tbl[app.skillIdxSta][8] == 94) || (skill_data_tbl[app.skillIdxSta][8] == 92) || (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_25)){
				result = 0;
			}else if ((skill_data_tbl[app.skillIdxSta][3] == 4) || (skill_data_tbl[app.skillIdxSta][3] == 6) || (skill_data_tbl[app.skillIdxSta][3] == 5)){
				result = 0;
				for (int i = 0; i < app.btl_ply_max; i++){
					if (app.btl_chr_pos[i] == 0 && app.btl_chr_hp[i] > 0){
						result = 1;
						break;
					}
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Repairs six characters' equipment ids. Valid ranges are weapon KEY_DIR_ANA_ALL to 149, armor
	/// 150 to 199, and accessory 200 to 263. A nonnegative out-of-range id is replaced by the copy
	/// saved by chr_soubi_keep, or -1 if that copy is also out of range. Negative ids are left
	/// alone.
	/// </summary>
	private void ijyou_soubi_chk(gameSystem.GameLib app){
		for (int i = 0; i < 6; i++){
			if (app.scr_hensu[514 + i] >= 0){
				if ((app.scr_hensu[514 + i] < KEY_DIR_ANA_ALL) || (app.scr_hensu[514 + i] >= 150)){
					if ((app.keep_wep_tbl[i] < KEY_DIR_ANA_ALL) || (app.keep_wep_tbl[i] >= 150)){
						app.scr_hensu[514 + i] = -1;
					}else{
						app.scr_hensu[514 + i] = app.keep_wep_tbl[i];
					}
				}
			}
			
			if (app.scr_hensu[522 + i] >= 0){
				if ((app.scr_hensu[522 + i] < 150) || (app.scr_hensu[522 + i] >= 200)){
					if ((app.keep_amr_tbl[i] < 150) || (app.keep_amr_tbl[i] >= 200)){
						app.scr_hensu[522 + i] = -1;
					}else{
						app.scr_hensu[522 + i] = app.keep_amr_tbl[i];
					}
				}
			}
			
			if (app.scr_hensu[530 + i] >= 0){
				if ((app.scr_hensu[530 + i] < 200) || (app.scr_hensu[530 + i] >= 264)){
					if ((app.keep_ace_tbl[i] < 200) || (app.keep_ace_tbl[i] >= 264)){
						app.scr_hensu[530 + i] = -1;
					}else{
						app.scr_hensu[530 + i] = app.keep_ace_tbl[i];
					}
				}
			}
		}
	}
	
	private void chr_soubi_keep(gameSystem.GameLib app){
		for (int i = 0; i < 6; i++){
			// Copies all six slots of each kind as they are, including -1, for ijyou_soubi_chk to
			// restore from.
			app.keep_wep_tbl[i] = app.scr_hensu[514 + i];
			app.keep_amr_tbl[i] = app.scr_hensu[522 + i];
			app.keep_ace_tbl[i] = app.scr_hensu[530 + i];
		}
	}
	
	/// <summary>
	/// Sums three scr_hensu entries for the stat group chosen by mode. Modes 0 and 1 also add the
	/// equipped weapon or armor bonus; modes 2 and 3 are the same sums without it. Every mode is
	/// capped at 9999, and unknown modes return 0. For example, 100 + 20 + 5 with a weapon bonus of
	/// 30 gives 155 in mode 0 and 125 in mode 2.
	/// </summary>
	private int chr_full_para_get(gameSystem.GameLib app, int chr, int mode){
		int result = 0;
		
		if ((mode == 0) || (mode == 2)){
			result = app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[928 + chr];
			
			// The table index is the id minus KEY_DIR_ANA_ALL; only the lower bound is checked
			// here.
			if ((mode == 0) && app.scr_hensu[514 + chr] >= KEY_DIR_ANA_ALL){
				result += (int)wep_str_tbl[app.scr_hensu[514 + chr] - KEY_DIR_ANA_ALL];
			}
		}else if ((mode == 1) || (mode == 3)){
			result = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[936 + chr];
			
			if ((mode == 1) && app.scr_hensu[522 + chr] >= 150){
				result += (int)amr_def_tbl[app.scr_hensu[522 + chr] - 150];
			}
		}else if (mode == 4){
			result = app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[952 + chr];
		}else if (mode == 5){
			result = app.scr_hensu[506 + chr] + app.scr_hensu[578 + chr] + app.scr_hensu[944 + chr];
		}
		
		if ((mode == 2) || (mode == 3) || (mode == 4) || (mode == 5)){
			if (result > 9999){
				result = 9999;
			}
		}else{
			if (result > 9999){
				result = 9999;
			}
		}
		
		return result;
	}
	
	private int sys_stat_ico_draw(gameSystem.GameLib app, int x, int y, int stat){
		// Forwards with fixed extra arguments 0 and 100 and returns the sub call's result.
		return sys_stat_ico_draw_sub(app, x, y, stat, 0, 100);
	}
	
	/// <summary>
	/// Counts a treasure box per place in four rows of {place, count}. A row matches if it is free
	/// (place 0) or holds the same place. With rows {5,2} and {0,0}, adding place 7 makes the
	/// second row {7,1}. If all four rows hold other places, nothing is recorded.
	/// </summary>
	private void map_item_max_add(gameSystem.GameLib app, int tbox_pla_no, int tbox_idx){
		for (int i = 0; i < 4; i++){
			// A place of -1 matches the first row immediately and is replaced by scr_hensu[260],
			// so it always writes into row 0 whatever place that row held.
			if ((app.map_item_max_keep_tbl[i][0] == 0) || (app.map_item_max_keep_tbl[i][0] == tbox_pla_no) || (tbox_pla_no == -1)){
				if (tbox_pla_no == -1){
					tbox_pla_no = app.scr_hensu[260];
				}
				app.tbox_map_idx_tbl[tbox_idx] = (sbyte)tbox_pla_no;
				app.map_item_max_keep_tbl[i][0] = (sbyte)tbox_pla_no;
				// Stored as sbyte, so a count past 127 wraps in an unchecked context.
				app.map_item_max_keep_tbl[i][1]++;
				break;
			}
		}
	}
	
	/// <summary>
	/// Returns the count of the first row holding this place, or 0 if none does.
	/// </summary>
	private int map_item_max_get(gameSystem.GameLib app, int sav_pla_no){
			
		int result = 0;
		
		for (int i = 0; i < 4; i++){
			if (app.map_item_max_keep_tbl[i][0] == sav_pla_no){
				result = (int)app.map_item_max_keep_tbl[i][1];
				break;
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Resets per-action battle state before the battler at the head of btl_act_que_tbl acts. Combo
	/// follow-ups (bcombo_ply_flg) keep turn counts, damage tallies and the message log.
	/// </summary>
	private void btl_data_ini(gameSystem.GameLib app){
		int i;
		
		app.btl_auto_flg = app.btl_auto_flg_keep;
		app.ret_btl_pha_idx = 0;
		app.skillIdxSta = 0;
		app.moji_time = 0;
		app.btl_moji_flg = 0;
		app.selBtl = 0;
		app.selBtlBk = 0;
		i = 0;
		// Starts the command cursor on the lowest set bit 0 to 6 of btl_act_ring_ico: bits 4 and 5
		// set give selBtl 4. With no bit set, it stays 0.
		while (i <= 6){
			if ((1 << i & app.btl_act_ring_ico) != 0){
				app.selBtlBk = (app.selBtl = i);
				break;
			}
			i++;
		}
		app.other_flg = 0;
		app.rand_inori_no = 0;
		app.btlemyTime = 0;
		
		// Turn counting runs only when flag bit 4 is clear and this is not a combo follow-up. A
		// party actor also adds to the gauge, and the actor btl_ply_max + 1 increments the
		// death-turn counter of every dead enemy.
		if ((app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] & 4) == 0){
			if (!app.bcombo_ply_flg){
				app.btl_chr_turn[(int)app.btl_act_que_tbl[0]]++;
				if (app.btl_act_que_tbl[0] < app.btl_ply_max){
					this.tr_gauge_add(app, 1);
				}else if (app.btl_act_que_tbl[0] == app.btl_ply_max + 1){
					i = app.btl_ply_max;
					while (i < app.btl_chr_max){
						if (app.btl_chr_hp[i] <= 0){
							app.btl_chr_death_turn[i - app.btl_ply_max]++;
						}
						i++;
					}
				}
				app.btl_all_trun++;
			}
			
			if (!app.skl_combo_num_flg){
				app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num = 0;
			}
		}else if (app.keep_act_chr_idx != app.btl_act_que_tbl[0]){
			if (!app.skl_combo_num_flg){
				app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num = 0;
			}
		}
		
		// Remembered for the comparison above on the next call.
		app.keep_act_chr_idx = (sbyte)app.btl_act_que_tbl[0];
		i = 0;
		while (i < 5){
			app.kabau_chr_idx[i] = -1;
			app.renkei_atk_clr_flg[i] = false;
			app.btl_chr_ptn_cancel_cnt[i] = 0;
			i++;
		}
		i = 0;
		while (i < KEY_DIR_0){
			app.btl_chr_drain_damage[i] = 0;
			app.btl_chr_stat_chg_flg[i] = 0;
			app.btl_req_wait_time[i] = 0;
			i++;
		}
		
		if (!app.bcombo_ply_flg){
			i = 0;
			while (i < KEY_DIR_0){
				app.dam_keep_tbl[i] = 0;
				app.over_kill_num[i] = 0;
				i++;
			}
			app.btl_auto_flg_chg_chk_flg = false;
			app.subsuteyu_flg = false;
			app.skill_act_flg = false;
			app.bcombo_num_idx = 0;
		}else{
			// A combo follow-up sets moji_time and btlaniTime to KEY_DIR_18 instead of clearing
			// the tallies.
			app.moji_time = app.btlaniTime = KEY_DIR_18;
		}
		
		app.emy_attack_flg = false;
		app.btl_damage_point = 0;
		app.battle_efe_idx = -1;
		app.selUse = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.damage_wait = 0;
		app.sub_win_idx = 0;
		app.ran_move_tag_tbl_idx = -1;
		app.ran_move_mode = 0;
		app.btl_move_wait = 0;
		shared_data.effect_data_num = 0;
		app.reflect_cnt = 0;
		app.reflect_cnt_keep = 0;
		app.double_atk_death_time = -1;
		app.efe_chk_cnt = app.mov_chk_cnt = 0;
		app.dice_set_num = 0;
		app.btlaniTime2 = -1;
		app.btl_shouhi_hp = app.btl_shouhi_ep = 0;
		i = 0;
		// Clears the six steal slots, together with steal_msg_idx reset below, so skill_steal_set
		// starts writing at slot 0.
		while (i < 6){
			app.steal_item_no[i] = -1;
			app.steal_msg[i] = string.Empty;
			i++;
		}
		app.sys_win_tim = 0;
		app.kibako_idx = 0;
		app.top_tag_idx = -1;
		app.get_bskill_num = -1;
		app.dam_req_num = 0;
		app.dam_req_idx = -1;
		app.sp_win_flg = 0;
		app.com_ani_wait = 0;
		app.livera_draw_idx = 0;
		app.livera_chr_idx = 0;
		app.steal_msg_idx = app.steal_msg_draw_idx = 0;
		app.keep_use_item_no = 0;
		app.keep_use_item_chr = 0;
		app.tate_fast_tag = 0;
		shared_data.wait_ofs = 0;
		app.ref_dam_pt = 0;
		app.btl_keep_sp = 0;
		app.fa_tuika_dam_flg = false;
		app.btl_menu_flg = false;
		app.atk_auto_flg = false;
		app.kaiwa_flg = false;
		app.inferno_flg = false;
		app.esc_win_flg = false;
		app.death_set_flg = false;
		app.non_act_flg = false;
		app.mahi_sleep_flg = false;
		app.rand_dam_req_flg = false;
		app.dam_limit_flg = false;
		app.dam_ref_flg = false;
		app.heel_flg = false;
		app.non_pos_reset_flg = false;
		app.ran_dam_flg = false;
		app.nor_atk_heel_flg = false;
		app.tag_set_flg = false;
		app.nakama_kougeki_flg = false;
		app.steal_msg_flg = false;
		app.semi_auto_flg = false;
		app.trust_skill_flg = false;
		app.she_hit_flg = false;
		app.jyogai_flg = false;
		app.atk_tuigeki_flg = false;
		shared_data.efe_chr_draw_flg = 0;
		app.now_turn_chr = app.btl_act_que_tbl[0];
		app.item_show_mode = 0;
		// Cleared after being read above, so it preserves the combo counters for one call only.
		app.skl_combo_num_flg = false;
		
		if (app.btl_act_que_tbl[0] < app.btl_ply_max){
			// If flag bit 1073741824 is set, the menu opens at command 0 and the backup cursor is
			// reset to 0.
			if ((app.btl_chr_flg2[(int)app.btl_act_que_tbl[0]] & 1073741824) == 0){
				sel_ctrl_init(app, 1, app.selBtl, 3);
			}else{
				sel_ctrl_init(app, 1, 0, 1);
				app.selBtlBk = 0;
			}
		}
		
		// The log is cleared only once its timer is negative, and never during a combo follow-up.
		if (app.btl_msg_log_time < 0 && !app.bcombo_ply_flg){
			btl_msg_log_clear(app);
		}
		
		i = 0;
		while (i < 10){
			shared_data.one_draw_efe_idx[i] = -1;
			i++;
		}
		
		app.ply_stat_draw_flg = 1;
		app.dam_ref_cnt = 0;
		app.btl_item_show_flg = 0;
		app.skill_dam_up_flg = false;
		app.atk_critical_flg = false;
		app.senjyutu_efe_draw_flg = 0;
		app.btl_damage_sp_point = 0;
		app.death_fast_flg = false;
		app.hoshoku_flg = false;
		app.half_dam_hit_flg = false;
		app.ncall_idx = 0;
		app.bikubiku_flg = 0;
		app.btl_counter_use_idx = -1;
		app.btl_emy_sum_damage = 0;
		app.btl_skill_idx_bak = -1;
		app.btl_acm_mov_wait = 0;
		app.death_voi_wait = 0;
		app.atk_hit_draw_flg = (app.atk_hit_draw_flg2 = false);
		app.atk_hit_draw_flg_chk = (app.atk_hit_draw_flg_chk2 = false);
		app.btl_com_roll_time = 0;
		app.btl_com_roll = 0;
		app.drain_cam_set_flg = false;
		app.yell_tag_keep = -1;
		app.btl_efe_cam_roll_flg = false;
		app.tag_chg_flg = false;
		app.atk_rot_req_flg = false;
		app.tag_area_draw_wait = 0;
		app.keep_atk_wait = app.keep_snd_wait = 0;
		
		now_act_ply_obj = null;
		del_motion_name = string.Empty;
		now_act_ply_pos = Vector3.zero;
		now_ply_motion_name = string.Empty;
		snd_req_sound_reset();
		
		btl_voi_all_release();
		
		// Collects, waits for finalizers, then collects again so objects released by finalizers
		// are freed too. This runs on every call.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		
		app.atk_spd_up_flg = false;
		app.efe_req_wait_chk = false;
	}
	
	/// <summary>
	/// Returns 0 if any party slot with hp above 0 maps to object number chr through scr_hensu[269
	/// + i], else 1, including when btl_ply_max is 0.
	/// </summary>
	private int chr_death_get(gameSystem.GameLib app, int chr){
		int i;
		int result = 1;
		
		for (i = 0; i < app.btl_ply_max; i++){
			if (app.btl_chr_hp[i] > 0 && app.scr_hensu[269 + i] == chr){
				result = 0;
				break;
			}
		}
		
		return result;
	}
	
	private int dam_draw_req_sub(gameSystem.GameLib app, int idx, int dam, int wait, int dam_flg){
		// Default sound is KEY_DIR_8 unless dam_flg supplies a nonzero one.
		int def_snd_no = KEY_DIR_8;
		
		if (dam_flg != 0){
			def_snd_no = dam_flg;
		}
		
		// An enemy with an overkill count and positive damage gets two requests: a zero-amount one
		// with sound KEY_DIR_7 and style 10, then the real one 4 later with sound KEY_DIR_8.
		if (app.over_kill_num[idx] != 0 && dam > 0 && idx >= app.btl_ply_max){
			dam_draw_req(app, idx, 0, KEY_DIR_7, 10, wait);
			dam = dam_draw_req(app, idx, dam * -1, KEY_DIR_8, 14, wait + 4);
		}else{
			// Negative damage forces sound 0, overriding dam_flg.
			if (dam < 0){
				def_snd_no = 0;
			}
			
			// The amount is passed negated (50 becomes -50), and dam_draw_req's return value is
			// what this method returns.
			dam = dam_draw_req(app, idx, dam * -1, def_snd_no, 14, wait);
		}
		
		return dam;
	}
}
