/*
 * Resolves a battle participant's death and maintains the action-order queues around it.
 * btl_death_set zeroes HP, wipes per-character state through btl_chr_clear, removes the character
 * from both queues through btl_que_chr_del and then branches. Indices below btl_ply_max are party
 * members and get voice, animation and effect cleanup. Higher indices are enemies that index
 * monster_dat_tbl at idx minus btl_ply_max and yield exp, gold, skill points and drops. The queue
 * helpers share btl_act_que_tbl, whose live length is btl_chr_max minus btl_chr_death. jskill_chk
 * sets start-of-battle traits that the death code later reads back.
 */
using System;

public partial class gameSystem
{
	/// <summary>
	/// Flag bits worth keeping are captured before btl_chr_clear wipes them and put back at the
	/// end. mode 0 allows the treasure-box path, which can cancel the death entirely.
	/// </summary>
	private void btl_death_set(gameSystem.GameLib app, int idx, int mode)
	{
		int num = 0;
		// num3, num4 and item are never reassigned, so the (x - 1) bonus terms built from them
		// always add zero.
		int num3 = 1;
		int num4 = 1;
		int item = 1;
		bool flag = false;
		bool flag2 = false;
		bool flag3 = false;
		bool flag5 = false;
		bool flag6 = false;
		// btl_chr_clear keeps only bits 1024, 4194304, 16777216 and 67108864 of btl_chr_flg2, so
		// bit 4 and the flg/flg3 bits must be saved here to survive it.
		if (idx >= (int)app.btl_ply_max && (app.btl_chr_flg2[idx] & 4) != 0)
		{
			flag5 = true;
		}
		if ((app.btl_chr_flg2[idx] & 33554432) != 0)
		{
			flag6 = true;
		}
		// Bit 16 of other_flg marks that the dying character was the current actor. The party
		// branch reads it to choose the death animation.
		if (idx == (int)app.btl_act_que_tbl[0])
		{
			app.other_flg |= 16;
			app.bcombo_ply_flg = false;
		}
		if ((app.btl_chr_flg[idx] & 33554432) != 0)
		{
			flag2 = true;
		}
		if ((app.btl_chr_flg3[idx] & 128) != 0)
		{
			flag3 = true;
		}
		// A box enemy numbered below 999 opens its box only once. It is left at 1 HP and the
		// method returns before any death bookkeeping runs.
		if (mode == 0 && idx >= (int)app.btl_ply_max && (app.monster_dat_tbl[idx - (int)app.btl_ply_max][17] & 256) != 0)
		{
			if (app.btl_emy_no[idx - (int)app.btl_ply_max] < 999)
			{
				if (!app.kibako_open_flg)
				{
					this.get_takara_set(app, idx, 0);
					app.btl_chr_hp[idx] = 1;
					app.kibako_open_flg = true;
					app.kibako_set_flg = false;
					app.kibako_idx = (sbyte)idx;
					return;
				}
			}
			else
			{
				this.hako_break_chk(app, idx);
			}
		}
		if ((app.btl_chr_flg2[idx] & 1048832) != 0)
		{
			if ((app.btl_chr_flg2[idx] & 16777216) != 0)
			{
				this.btl_chr_color_req_set(app, idx, 102, 102, 255, 30, 0);
			}
			else
			{
				this.btl_chr_color_req_set(app, idx, 255, 255, 255, 30, 0);
			}
		}
		app.btl_chr_hp[idx] = 0;
		app.btl_chr_hp_write[idx] = 0;
		this.btl_chr_clear(app, idx);
		// btl_que_chr_del measures the live queue length with the old btl_chr_death, so the
		// increment must come after it or the last live entry would not shift.
		this.btl_que_chr_del(app, idx);
		app.btl_chr_death += (sbyte)1;
		if (idx < (int)app.btl_ply_max)
		{
			app.btl_ply_death += (sbyte)1;
			// scr_hensu[269 + idx] maps the battle slot to a number that offsets the 800, 824 and
			// 394 blocks and selects the object and effect slots.
			app.scr_hensu[800 + (int)app.scr_hensu[269 + idx]] = 0;
			app.scr_hensu[824 + (int)app.scr_hensu[269 + idx]] = 0;
			// && binds tighter than ||, so the queue-head actor's flg2 bit 16 alone also selects
			// animation 45.
			if ((app.other_flg & 16) != 0 && (int)app.skillIdxSta >= 55 && skill_data_tbl[(int)app.skillIdxSta][2] != 10 && skill_data_tbl[(int)app.skillIdxSta][2] != 9 || (app.btl_chr_flg2[(int)app.btl_act_que_tbl[0]] & 16) != 0)
			{
				this.obj_ani_end_set(app, 45, 0 + (int)app.scr_hensu[269 + idx], 5);
			}
			else
			{
				this.obj_ani_end_set(app, (int)this.cobj_ani_type[0 + (int)app.scr_hensu[269 + idx]], 0 + (int)app.scr_hensu[269 + idx], 5);
			}
			this.btl_animation_req(app.scr_hensu[269 + idx], 15, 0.05f, 1);
			int num5 = (int)app.scr_hensu[269 + idx];
			// In auto battle the death voice plays only when this death leaves the whole party
			// down. Row 7 of btl_voi_start_tbl gives a base and a count for each member, and srnd
			// picks within that count.
			if (!app.btl_auto_flg || app.btl_ply_death == (int)app.btl_ply_max)
			{
				this.voice_req(36 + this.btl_voi_start_tbl[7, num5 * 2] + this.srnd(app) % this.btl_voi_start_tbl[7, num5 * 2 + 1]);
			}
			app.death_voi_wait = 45;
			// The member's effect object is destroyed and GSYS.res_unload_req_flg is raised to
			// request an unload.
			if (app.btl_efe_obj_id[(int)app.scr_hensu[269 + idx]] != null)
			{
				UnityEngine.Object.Destroy(app.btl_efe_obj_id[(int)app.scr_hensu[269 + idx]]);
				app.btl_efe_obj_id[(int)app.scr_hensu[269 + idx]] = null;
				GSYS.res_unload_req_flg = 1;
			}
			app.guilty_amr_cnt[idx] = 0;
			if (flag6)
			{
				this.btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 100f), 30, 10);
			}
		}
		else
		{
			// The btl_emy_no test holds for every value, so only non_jaaku_mon_chk returning 0
			// decides whether effects are spawned.
			if (this.non_jaaku_mon_chk(app, idx) == 0 && (app.btl_emy_no[idx - (int)app.btl_ply_max] < 999 || app.btl_emy_no[idx - (int)app.btl_ply_max] >= 999))
			{
				int[] array = new int[3];
				this.efe_pos_set(app, idx, 0, array);
				// Image numbers 26 and 27 get six staggered effects with a slowed animation, a
				// longer death time and a chain kill further down. The index of the last effect is
				// kept.
				if (app.btl_chr_img_no[idx] == 26 || app.btl_chr_img_no[idx] == 27)
				{
					if (GSYS.cobj_data_obj[8] != null)
					{
						UnityEngine.AnimationState animationState = GSYS.cobj_data_obj[8].animation[this.emy_anime_name_tbl[5]];
						animationState.speed = 0.5f;
					}
					this.effect_request(2, array[0], array[1], array[2], idx + 1, 0, this.btl_efe_size_get(app, idx), new UnityEngine.Vector3(0f, 0f, 0f), new UnityEngine.Vector3(0f, 0f, 0f));
					this.effect_request(2, array[0], array[1], array[2], idx + 1, 10, this.btl_efe_size_get(app, idx), new UnityEngine.Vector3(0f, 0f, 0f), new UnityEngine.Vector3(0f, 0f, 0f));
					this.effect_request(2, array[0] + 20, array[1], array[2], idx + 1, 10, this.btl_efe_size_get(app, idx), new UnityEngine.Vector3(0f, 0f, 0f), new UnityEngine.Vector3(0f, 0f, 0f));
					this.effect_request(2, array[0] + 10, array[1] - 20, array[2], idx + 1, 20, this.btl_efe_size_get(app, idx), new UnityEngine.Vector3(0f, 0f, 0f), new UnityEngine.Vector3(0f, 0f, 0f));
					this.effect_request(2, array[0], array[1], array[2], idx + 1, 20, this.btl_efe_size_get(app, idx), new UnityEngine.Vector3(0f, 0f, 0f), new UnityEngine.Vector3(0f, 0f, 0f));
					app.battle_efe_idx = (short)this.effect_request(2, array[0] - 10, array[1] + 20, array[2], idx + 1, 30, this.btl_efe_size_get(app, idx), new UnityEngine.Vector3(0f, 0f, 0f), new UnityEngine.Vector3(0f, 0f, 0f));
				}
				else if (!app.btl_auto_flg)
				{
					app.battle_efe_idx = (short)this.effect_request(2, array[0], array[1], array[2], idx + 1, 0, this.btl_efe_size_get(app, idx), new UnityEngine.Vector3(0f, 0f, 0f), new UnityEngine.Vector3(0f, 0f, 0f));
				}
				else
				{
					app.battle_efe_idx = (short)this.effect_request(300, array[0], array[1], array[2], idx + 1, 0, this.btl_efe_size_get(app, idx), new UnityEngine.Vector3(0f, 0f, 0f), new UnityEngine.Vector3(0f, 0f, 0f));
				}
			}
			// The enemy count and the per-row counter for btl_chr_pos 0 or other positions each
			// drop by one.
			app.btl_mst_max -= (sbyte)1;
			if (app.btl_chr_pos[idx] == 0)
			{
				app.forward_cnt -= (sbyte)1;
			}
			else
			{
				app.back_cnt -= (sbyte)1;
			}
			this.area_data_del(app, idx);
			// While hoshoku_flg is set, the kill gives no exp, gold, skill points or drops.
			if (!app.hoshoku_flg)
			{
				int num6 = 0;
				int num7 = 0;
				if ((app.monster_dat_tbl[idx - (int)app.btl_ply_max][17] & 2048) != 0)
				{
					// The * 100 / 100 leaves exp unchanged and gold gains 20%. For example, fields
					// 37 and 25 give 37 and 30, and with bit 2048 they give 370 and 300.
					num6 = (int)app.monster_dat_tbl[idx - (int)app.btl_ply_max][11] * 100 / 100 * 10;
					num7 += (int)app.monster_dat_tbl[idx - (int)app.btl_ply_max][12] * 120 / 100 * 10;
				}
				else
				{
					num6 = (int)app.monster_dat_tbl[idx - (int)app.btl_ply_max][11] * 100 / 100;
					num7 += (int)app.monster_dat_tbl[idx - (int)app.btl_ply_max][12] * 120 / 100;
				}
				// This bit survives btl_chr_clear. With btl_esc_flg it raises both rewards by
				// half, so 30 becomes 45.
				if (app.btl_esc_flg && (app.btl_chr_flg2[idx] & 4194304) != 0)
				{
					num6 = num6 * 150 / 100;
					num7 = num7 * 150 / 100;
				}
				// Each overkill past the first adds 5% as a bonus, with a minimum of 1. For
				// example, exp 200 with over_kill_num 3 gives 200 * 10 / 100 = 20.
				if (app.over_kill_num[idx] > 1)
				{
					num = num6 * (5 * ((int)app.over_kill_num[idx] - 1)) / 100;
					if (num <= 0)
					{
						num = 1;
					}
					app.btl_get_exp_bonus += num;
					num = num7 * (5 * ((int)app.over_kill_num[idx] - 1)) / 100;
					if (num <= 0)
					{
						num = 1;
					}
					app.btl_get_gold_bonus += num;
				}
				app.btl_get_exp += num6;
				app.btl_get_gold += num7;
				app.btl_get_exp_bonus += num6 * (num3 - 1);
				app.btl_get_gold_bonus += num7 * (num4 - 1);
				// Base skill points come from the first matching case. Bit 2 gives 10 and bit 4 or
				// an enemy number below 30 gives 30, each plus an agility tier of 10 to 40.
				// Without escape the base is 15. With escape it is 1 to 5 by agility, tripled for
				// size 4 and quintupled for size 2.
				if ((app.monster_dat_tbl[idx - (int)app.btl_ply_max][17] & 2) != 0)
				{
					num = 10;
					if ((int)app.btl_chr_agl[idx] >= 250)
					{
						num += 40;
					}
					else if ((int)app.btl_chr_agl[idx] >= 190)
					{
						num += 30;
					}
					else if ((int)app.btl_chr_agl[idx] >= 130)
					{
						num += 20;
					}
					else if ((int)app.btl_chr_agl[idx] >= 70)
					{
						num += 10;
					}
				}
				else if ((app.monster_dat_tbl[idx - (int)app.btl_ply_max][17] & 4) != 0 || app.btl_emy_no[idx - (int)app.btl_ply_max] < 30)
				{
					num = 30;
					if ((int)app.btl_chr_agl[idx] >= 250)
					{
						num += 40;
					}
					else if ((int)app.btl_chr_agl[idx] >= 190)
					{
						num += 30;
					}
					else if ((int)app.btl_chr_agl[idx] >= 130)
					{
						num += 20;
					}
					else if ((int)app.btl_chr_agl[idx] >= 70)
					{
						num += 10;
					}
				}
				else if (!app.btl_esc_flg)
				{
					num = 15;
				}
				else
				{
					num = 1;
					if ((int)app.btl_chr_agl[idx] >= 250)
					{
						num = 5;
					}
					else if ((int)app.btl_chr_agl[idx] >= 190)
					{
						num = 4;
					}
					else if ((int)app.btl_chr_agl[idx] >= 130)
					{
						num = 3;
					}
					else if ((int)app.btl_chr_agl[idx] >= 70)
					{
						num = 2;
					}
					if (app.btl_chr_size[idx] == 4)
					{
						num *= 3;
					}
					else if (app.btl_chr_size[idx] == 2)
					{
						num *= 5;
					}
				}
				// 4194304 survives the clear, so this 8x multiplier still applies after death.
				if (app.btl_esc_flg && (app.btl_chr_flg2[idx] & 4194304) != 0)
				{
					num *= 8;
				}
				// Bit 1024 is set by jskill_chk for no-shadow enemies and kept by btl_chr_clear.
				if ((app.btl_chr_flg2[idx] & 1024) != 0)
				{
					num++;
				}
				if ((int)app.over_kill_num[idx] > 0)
				{
					app.btl_get_skill_point_bonus += (short)((int)app.over_kill_num[idx] - 1);
				}
				// The base is scaled by 1.5 with integer division. A bit-2 enemy with agility 200
				// gives 10 + 30 = 40, which becomes 60.
				app.btl_get_skill_point += (short)(num * 150 / 100);
				app.btl_get_skill_point_bonus += (short)(num * (item - 1));
				// getItem holds 12 entries. Each add stores at the old count and then increments
				// it. A value of -1 in field 13 or 14 means no item.
				if ((int)app.get_item_cnt < 12)
				{
					// Without escape, field 14 drops if present and otherwise field 13. With
					// escape, a roll of 10% plus overkills beyond the first decides a drop. Half
					// of those need a further 10% roll for field 14, and the rest take field 13.
					if (!app.btl_esc_flg)
					{
						if (app.monster_dat_tbl[idx - (int)app.btl_ply_max][14] != -1)
						{
							short[] array2 = app.getItem;
							sbyte b;
							app.get_item_cnt = (sbyte)((int)(b = app.get_item_cnt) + 1);
							array2[(int)b] = (short)app.monster_dat_tbl[idx - (int)app.btl_ply_max][14];
							flag = true;
						}
						else if (app.monster_dat_tbl[idx - (int)app.btl_ply_max][13] != -1)
						{
							short[] array3 = app.getItem;
							sbyte b;
							app.get_item_cnt = (sbyte)((int)(b = app.get_item_cnt) + 1);
							array3[(int)b] = (short)app.monster_dat_tbl[idx - (int)app.btl_ply_max][13];
							flag = true;
						}
					}
					else
					{
						num = 10;
						if ((int)app.over_kill_num[idx] > 1)
						{
							num += (int)(app.over_kill_num[idx] - 1);
						}
						if (this.srnd(app) % 100 < num)
						{
							if (this.srnd(app) % 100 < 50)
							{
								if (this.srnd(app) % 100 < 10 && app.monster_dat_tbl[idx - (int)app.btl_ply_max][14] != -1)
								{
									short[] array4 = app.getItem;
									sbyte b;
									app.get_item_cnt = (sbyte)((int)(b = app.get_item_cnt) + 1);
									array4[(int)b] = (short)app.monster_dat_tbl[idx - (int)app.btl_ply_max][14];
									flag = true;
								}
							}
							else if (app.monster_dat_tbl[idx - (int)app.btl_ply_max][13] != -1)
							{
								short[] array5 = app.getItem;
								sbyte b;
								app.get_item_cnt = (sbyte)((int)(b = app.get_item_cnt) + 1);
								array5[(int)b] = (short)app.monster_dat_tbl[idx - (int)app.btl_ply_max][13];
								flag = true;
							}
						}
					}
					// If nothing dropped yet, rare_percentage_up is the chance of a second try.
					// That try takes field 13 on a 75% roll and otherwise falls to field 14.
					if (!flag && (int)app.get_item_cnt < 12 && this.srnd(app) % 100 < (int)app.rare_percentage_up)
					{
						if (app.monster_dat_tbl[idx - (int)app.btl_ply_max][13] != -1 && this.srnd(app) % 100 < 75)
						{
							short[] array6 = app.getItem;
							sbyte b;
							app.get_item_cnt = (sbyte)((int)(b = app.get_item_cnt) + 1);
							array6[(int)b] = (short)app.monster_dat_tbl[idx - (int)app.btl_ply_max][13];
							flag = true;
						}
						else if (app.monster_dat_tbl[idx - (int)app.btl_ply_max][14] != -1)
						{
							short[] array7 = app.getItem;
							sbyte b;
							app.get_item_cnt = (sbyte)((int)(b = app.get_item_cnt) + 1);
							array7[(int)b] = (short)app.monster_dat_tbl[idx - (int)app.btl_ply_max][14];
							flag = true;
						}
					}
					// The counter update and the rare-chance reset run only when the item list was
					// not already full on entry.
					this.Update_Counter(app, 1099, 1);
					app.rare_percentage_up = 0;
				}
			}
			app.btl_chr_flg[idx] |= 32;
			app.btldeathTime = 21;
			if (app.btl_chr_img_no[idx] == 26 || app.btl_chr_img_no[idx] == 27)
			{
				app.btldeathTime = 42;
			}
			// death_fast_flg cancels the death delay for this one death and then clears itself.
			if (app.death_fast_flg)
			{
				app.btldeathTime = 0;
				app.death_fast_flg = false;
			}
			// Only the first tokkou_exec_idx slot holding this character is cleared.
			num = 0;
			while (num < 6)
			{
				if (app.tokkou_exec_idx[num] == (short)idx)
				{
					app.tokkou_exec_idx[num] = -1;
					break;
				}
				num++;
			}
			// Every other living enemy is killed with mode 0. This one already has 0 HP, so the
			// recursion skips it.
			if (app.btl_chr_img_no[idx] == 26 || app.btl_chr_img_no[idx] == 27)
			{
				for (num = (int)app.btl_ply_max; num < (int)app.btl_chr_max; num++)
				{
					if (app.btl_chr_hp[num] > 0)
					{
						this.btl_death_set(app, num, 0);
					}
				}
			}
			// Each sub_quest_mon_cnt row gives an activation flag (column 1), an enemy number (4),
			// a counter flag (3) and a cap (2). Only the first active matching row is counted, and
			// never past its cap.
			num = 0;
			while (num < this.sub_quest_mon_cnt.GetLength(0))
			{
				if (app.scr_flg[(int)this.sub_quest_mon_cnt[num, 1]] == 1 && (int)app.btl_emy_no[idx - (int)app.btl_ply_max] == (int)this.sub_quest_mon_cnt[num, 4])
				{
					if (app.scr_flg[(int)this.sub_quest_mon_cnt[num, 3]] < (int)this.sub_quest_mon_cnt[num, 2])
					{
						app.scr_flg[(int)this.sub_quest_mon_cnt[num, 3]] += 1;
					}
					break;
				}
				else
				{
					num++;
				}
			}
			this.btl_emy_animation_req(idx - (int)app.btl_ply_max, 5, 0.05f, 1);
			// Enemy objects start at index 8, matching the GSYS.cobj_data_obj slot used in
			// jskill_chk.
			this.obj_ani_end_set(app, 1, 8 + idx - (int)app.btl_ply_max, 5);
			if (app.btl_efe_obj_id_emy[idx - (int)app.btl_ply_max] != null)
			{
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[idx - (int)app.btl_ply_max]);
				app.btl_efe_obj_id_emy[idx - (int)app.btl_ply_max] = null;
				GSYS.res_unload_req_flg = 1;
			}
			if (app.lboss_gokou_id != null)
			{
				UnityEngine.Object.Destroy(app.lboss_gokou_id);
				app.lboss_gokou_id = null;
				GSYS.res_unload_req_flg = 1;
			}
		}
		app.btl_chr_move_x[idx] = 0;
		app.btl_chr_move_y[idx] = 0;
		// HP is already 0 here, so this writes zero into the member's 394 block.
		if (idx < (int)app.btl_ply_max)
		{
			app.scr_hensu[394 + (int)app.scr_hensu[269 + idx]] = (short)app.btl_chr_hp[idx];
		}
		if (flag2)
		{
			// This is an assignment, so only the saved bit remains in btl_chr_flg.
			app.btl_chr_flg[idx] = 33554432;
		}
		if (flag3)
		{
			app.btl_chr_flg3[idx] = 128;
		}
		if (flag5)
		{
			app.btl_chr_flg2[idx] |= 4;
			app.btl_chr_stat[idx] |= 32768;
		}
		// Counter 1009 receives the overkills beyond the first for enemy kills, and the tally is
		// then reset for every character.
		if (app.over_kill_num[idx] > 1 && idx >= (int)app.btl_ply_max)
		{
			this.Update_Counter(app, 1009, (int)app.over_kill_num[idx] - 1);
		}
		app.over_kill_num[idx] = 0;
	}

	/// <summary>
	/// Entries after idx in both queues are shifted left by one, which leaves the final live slot
	/// stale. If idx is absent, the search returns 12, so the start is 13 and nothing shifts unless
	/// the live length exceeds 13.
	/// </summary>
	private void btl_que_chr_del(gameSystem.GameLib app, int idx)
	{
		int num = this.que_tbl_pos_get(app, idx);
		num++;
		while (num < (int)app.btl_chr_max - (int)app.btl_chr_death)
		{
			app.btl_act_que_tbl[num - 1] = app.btl_act_que_tbl[num];
			num++;
		}
		num = this.que_tbl_pos_get2(app, idx);
		num++;
		while (num < (int)app.btl_chr_max - (int)app.btl_chr_death)
		{
			app.btl_act_que_tbl_back[num - 1] = app.btl_act_que_tbl_back[num];
			num++;
		}
	}

	/// <summary>
	/// This is a linear search over at most 12 entries and returns 12 when idx is not found.
	/// </summary>
	private int que_tbl_pos_get(gameSystem.GameLib app, int idx)
	{
		int num = 0;
		while (num < 12 && (int)app.btl_act_que_tbl[num] != idx)
		{
			num++;
		}
		return num;
	}

	private int que_tbl_pos_get2(gameSystem.GameLib app, int idx)
	{
		int num = 0;
		while (num < 12 && (int)app.btl_act_que_tbl_back[num] != idx)
		{
			num++;
		}
		return num;
	}

	/// <summary>
	/// Moves idx to queue position set_idx. After removal, later entries shift right from the last
	/// live index down to set_idx. For example, moving 9 to position 1 in [3,5,7,9] gives
	/// [3,9,5,7].
	/// </summary>
	private void btl_que_chr_pos_set(gameSystem.GameLib app, int idx, int set_idx)
	{
		if ((int)app.btl_chr_hp[idx] < 0)
		{
			return;
		}
		int num = this.que_tbl_pos_get(app, idx);
		if (num >= 12)
		{
			return;
		}
		this.btl_que_chr_del(app, idx);
		num = (int)app.btl_chr_max - (int)app.btl_chr_death - 1;
		while (num >= 0)
		{
			if (num <= set_idx)
			{
				app.btl_act_que_tbl[num] = (short)idx;
				break;
			}
			if (num > 0)
			{
				app.btl_act_que_tbl[num] = app.btl_act_que_tbl[num - 1];
			}
			num--;
		}
		// In tutorial battles all 12 queue time counters restart after any reordering.
		if ((int)app.btl_tut_flg != 0)
		{
			num = 0;
			while (num < 12)
			{
				app.btl_act_que_time_cnt[num] = 0;
				num++;
			}
		}
	}

	/// <summary>
	/// -1 marks a queue position with no pending placement.
	/// </summary>
	private void btl_que_chr_pos_ini_init(gameSystem.GameLib app)
	{
		for (int i = 0; i < 12; i++)
		{
			app.btl_que_chr_pos_ini[i] = -1;
		}
	}

	/// <summary>
	/// Pending placements apply in ascending position order, and each one can shift entries placed
	/// earlier.
	/// </summary>
	private void btl_que_chr_pos_ini_chk(gameSystem.GameLib app)
	{
		for (int i = 0; i < 12; i++)
		{
			if (app.btl_que_chr_pos_ini[i] != -1)
			{
				this.btl_que_chr_pos_set(app, (int)app.btl_que_chr_pos_ini[i], i);
			}
		}
	}

	/// <summary>
	/// Zeroes flags, status and added stats, and restores base stats from the _keep copies. It also
	/// makes the character fully opaque and clears all 28 status counters through stat_counter_set.
	/// </summary>
	private void btl_chr_clear(gameSystem.GameLib app, int idx)
	{
		app.btl_chr_flg[idx] = 0;
		// Only flg2 bits 1024, 4194304, 16777216 and 67108864 survive.
		app.btl_chr_flg2[idx] &= 88081408;
		app.btl_chr_flg3[idx] = 0;
		app.btl_chr_stat[idx] = 0;
		app.btl_chr_add_str[idx] = 0;
		app.btl_chr_add_def[idx] = 0;
		app.btl_chr_add_agl[idx] = 0;
		app.btl_chr_add_mnd[idx] = 0;
		app.btl_chr_add_mdef[idx] = 0;
		app.btl_chr_add_str2[idx] = 0;
		app.btl_chr_add_def2[idx] = 0;
		app.btl_chr_add_agl2[idx] = 0;
		app.btl_chr_add_mnd2[idx] = 0;
		app.btl_chr_add_mdef2[idx] = 0;
		app.btl_chr_atk2[idx] = 0;
		app.btl_chr_mnd2[idx] = 0;
		app.btl_chr_mdef2[idx] = 0;
		app.btl_chr_alpha[idx] = 100;
		app.btl_chr_alpha_now[idx] = 1f;
		app.btl_chr_str[idx] = app.btl_chr_str_keep[idx];
		app.btl_chr_def[idx] = app.btl_chr_def_keep[idx];
		app.btl_chr_mnd[idx] = app.btl_chr_mnd_keep[idx];
		app.btl_chr_mdef[idx] = app.btl_chr_mdef_keep[idx];
		app.btl_chr_agl[idx] = app.btl_chr_agl_keep[idx];
		for (int i = 0; i < 28; i++)
		{
			this.stat_counter_set(app, idx, i, 0, 0);
		}
	}

	/// <summary>
	/// jskl_set_flg stays true for the whole method and is cleared at its end.
	/// </summary>
	private void jskill_chk(gameSystem.GameLib app, int idx)
	{
		app.jskl_set_flg = true;
		if (idx < (int)app.btl_ply_max)
		{
			// These flg2 and stat bits are the same ones btl_death_set saves and restores for
			// enemies through flag5.
			if (this.fly_down_chk(app, idx) == 0)
			{
				app.btl_chr_flg2[idx] |= 4;
				app.btl_chr_stat[idx] |= 32768;
				app.scr_hensu[824 + (int)app.scr_hensu[269 + idx]] = 150;
			}
			// The armour check and the accessory check are independent, so both can call
			// dcount_dat_set with a value from 3 to 5.
			if (this.chr_amr_chk(app, idx, 195) != 0 || this.chr_amr_chk(app, idx, 196) != 0 || this.chr_amr_chk(app, idx, 197) != 0)
			{
				this.dcount_dat_set(app, idx, 3 + this.srnd(app) % 3);
			}
			if (this.ace_soubi_chk(app, idx, 253) != 0 || this.ace_soubi_chk(app, idx, 254) != 0)
			{
				this.dcount_dat_set(app, idx, 3 + this.srnd(app) % 3);
			}
			if (this.chr_wep_chk(app, idx, 145) != 0)
			{
				app.btl_chr_col[idx, 0] = 1f;
				app.btl_chr_col[idx, 1] = 0.7f;
				app.btl_chr_col[idx, 2] = 0f;
				this.g3d_col_set_chr(app, idx, app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2], 1f, 0);
			}
		}
		else
		{
			if ((app.monster_dat_tbl[idx - (int)app.btl_ply_max][17] & 16) != 0)
			{
				app.btl_chr_flg2[idx] |= 262144;
			}
			if ((app.monster_dat_tbl[idx - (int)app.btl_ply_max][17] & 32) != 0)
			{
				app.btl_chr_flg[idx] |= 8192;
				this.stat_counter_set(app, idx, 7, 4, 6);
			}
			if ((app.monster_dat_tbl[idx - (int)app.btl_ply_max][17] & 8) != 0)
			{
				app.btl_chr_flg2[idx] |= 134217728;
			}
			if ((app.monster_dat_tbl[idx - (int)app.btl_ply_max][17] & 16384) != 0)
			{
				// Shadows are turned off on every renderer under the enemy's object, and flg2 bit
				// 1024 is set. That bit later adds one skill point when the enemy dies.
				UnityEngine.Renderer[] componentsInChildren = GSYS.cobj_data_obj[8 + idx - (int)app.btl_ply_max].GetComponentsInChildren<UnityEngine.Renderer>();
				int num = componentsInChildren.Length;
				int i = 0;
				while (i < num)
				{
					componentsInChildren[i].castShadows = false;
					componentsInChildren[i].receiveShadows = false;
					i++;
				}
				app.btl_chr_flg2[idx] |= 1024;
			}
			if ((int)app.btl_emy_no[idx - (int)app.btl_ply_max] >= 181 && (int)app.btl_emy_no[idx - (int)app.btl_ply_max] <= 188)
			{
				this.dcount_dat_set(app, idx, 6);
			}
		}
		app.jskl_set_flg = false;
	}
}
