/*
 * Keeps item counts, draws drain and heal results in battle, fills and draws a gauge, counts skill
 * combos, checks equipped gear, and applies linked-attack damage, all through shared arrays on app
 * such as scr_flg, scr_hensu and the battle tables. item_chk resets app.item_chk_cnt to 1 after
 * every call, so callers set it just before each call. stat_chg_draw, chr_wep_chk and chr_amr_chk
 * redirect to a linked partner during combos in the same way. renkei_dam_set runs through
 * nor_atk_dam_chk_chk, which uses chr_wep_chk, and adds to the combo count. bskill_bonus feeds
 * tr_gauge_add, whose value and cap tr_gauge_draw reads.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// flg 1 adds app.item_chk_cnt items, flg 0 removes them, and flg 2 only tests. It returns 1
	/// when the item is held, or for flg 2 when at least item_chk_cnt are held, and 0 otherwise. It
	/// writes 0 (none), 1 (held) or 2 (at 99) to scr_flg[2].
	/// </summary>
	private int item_chk(gameSystem.GameLib app, int num, int flg)
	{
		int idx;
		int cnt;
		int flg_base;
		int item_no = num;
		int ret = 1;
		int have_num = 0;
		int stat = 0;
		flg_base = 660;
		if (flg == 1)
		{
			// With flg 1 and num 0, the item number comes from scr_hensu[302], which is then
			// cleared so it is used only once.
			if (num == 0)
			{
				item_no = num = (int)app.scr_hensu[302];
				app.scr_hensu[302] = 0;
			}
		}
		// Items from 264 up are counted from base 600, the rest from base 660. For example, item
		// 270 uses scr_flg[606] and item 5 uses scr_flg[665].
		if (num >= 264)
		{
			flg_base = 600;
			num -= 264;
		}
		if (flg == 1)
		{
			if (app.item_chk_cnt > 0)
			{
				// The item is added to the have list only when its count was zero or the list
				// lacks it, and only for items below 50 or from 264 up.
				if (app.scr_flg[flg_base + num] == 0 || this.have_item_list_chk(app, item_no) == 0)
				{
					if (item_no < 50 || item_no >= 264)
					{
						this.have_item_list_add(app, item_no);
					}
				}
				// Masking with 255 reads the stored sbyte as unsigned. The clamp to 99 keeps the
				// cast positive: stored 95 plus 10 gives 105, which is stored as 99.
				cnt = ((int)app.scr_flg[flg_base + num] & 255) + app.item_chk_cnt;
				if (cnt > 99)
				{
					cnt = 99;
				}
				app.scr_flg[flg_base + num] = (sbyte)cnt;
			}
		}
		else if (flg == 0)
		{
			if (app.item_chk_cnt > 0)
			{
				cnt = ((int)app.scr_flg[flg_base + num] & 255) - app.item_chk_cnt;
				// When the count falls to zero or below, 0 is stored and the have list is rebuilt.
				if (cnt <= 0)
				{
					app.scr_flg[flg_base + num] = 0;
					if (item_no < 50 || item_no >= 264)
					{
						this.have_item_list_reset(app);
					}
				}
				else
				{
					if (cnt > 99)
					{
						cnt = 99;
					}
					app.scr_flg[flg_base + num] = (sbyte)cnt;
				}
			}
		}
		// Adding or removing sets the item name for text output and packs the item's group and
		// offset into scr_hensu[288].
		if (flg != 2)
		{
			app.chrMakChk = true;
			if (gameSystem.japan)
			{
				app.code_put_work_str[0] = gameSystem.item_nam_tbl[item_no];
			}
			else
			{
				app.code_put_work_str[0] = gameSystem.e_item_nam_tbl[item_no];
			}
			idx = 0;
			// idx stops at the first base in item_base_tbl above item_no, or at 5. This needs
			// item_base_tbl[0] to be no greater than item_no so that idx-1 is valid. With group 2
			// and offset 7, the packed value is 2<<8|7 = 519.
			while (idx < 5)
			{
				if ((int)this.item_base_tbl[idx] > item_no)
				{
					break;
				}
				idx++;
			}
			app.scr_hensu[288] = (short)((idx - 1 << 8 | item_no - (int)this.item_base_tbl[idx - 1]));
		}
		if (app.scr_flg[flg_base + num] >= 99)
		{
			stat = 2;
		}
		else if (app.scr_flg[flg_base + num] > 0)
		{
			stat = 1;
		}
		else
		{
			ret = 0;
		}
		have_num = (int)app.scr_flg[flg_base + num];
		// A test for 5 while holding 3 returns 0 even though stat is still 1.
		if (flg == 2 && have_num < app.item_chk_cnt)
		{
			ret = 0;
		}
		app.scr_flg[2] = (sbyte)stat;
		app.item_chk_cnt = 1;
		return ret;
	}
	private void draw_item_bar_sub(gameSystem.GameLib app, int x, int y, int idx, int dsp_max, int line_max, int retu, int all_ht)
	{
	}
	private void cur_disp(gameSystem.GameLib app, int x, int y, int wh, int ht, int mode)
	{
	}
	/// <summary>
	/// Skill 86 maps to effect 8, and every other skill falls back to effect 3.
	/// </summary>
	private int drain_heal_efe_get(int skl_idx)
	{
		int efe = 3;
		int[][] tbl = new int[][]
		{
			new int[]
			{
				86,
				8
			}
		};
		for (int i = 0; i < tbl.Length; i++)
		{
			if (tbl[i][0] == skl_idx)
			{
				efe = tbl[i][1];
				break;
			}
		}
		return efe;
	}
	/// <summary>
	/// Only skills whose column 8 is 23 are drawn. The stored point is negated, so a negative
	/// btl_damage_point becomes a positive amount. The damage point and animation time are cleared
	/// at the end whatever the skill is.
	/// </summary>
	private void stat_chg_draw(gameSystem.GameLib app, int idx, int damage)
	{
		int start;
		int end;
		int dam;
		int chr;
		int wait;
		int ref_wait = 0;
		int living = 0;
		int damage_point = app.btl_damage_point * -1;
		int target = (int)app.btl_act_que_tbl[0];
		// In a combo with bit 16 of other_flg clear, the target becomes the acting character's
		// second or third linked partner.
		if ((app.other_flg & 16) == 0 && app.bcombo_ply_flg)
		{
			if (app.bcombo_num_idx == 2)
			{
				target = (int)this.yell_link_chr_idx[(int)app.btl_act_que_tbl[0]][0];
			}
			else if (app.bcombo_num_idx == 3)
			{
				target = (int)this.yell_link_chr_idx[(int)app.btl_act_que_tbl[0]][1];
			}
		}
		app.btl_pha = 32;
		if ((int)this.skill_data_tbl[app.skillIdxSta][8] == 23)
		{
			app.Attack_Target = (short)target;
			// A column 11 value of 4 or more spreads the result over the target's whole side:
			// players 0 up to btl_ply_max, or enemies from btl_ply_max up to btl_chr_max. living
			// counts only that side.
			if ((int)this.skill_data_tbl[app.skillIdxSta][11] >= 4)
			{
				start = 0;
				end = app.btl_ply_max;
				ref_wait = 0;
				wait = 0;
				living = this.living_chr_get(app, 0);
				if (target >= app.btl_ply_max)
				{
					start = app.btl_ply_max;
					end = app.btl_chr_max;
					living = this.living_chr_get(app, 1);
				}
				wait = 0;
				for (; start < end; start++)
				{
					chr = start;
					// A reflected slot sends its effect to the target instead. ref_wait grows by
					// 10 each time and adds to wait, so two reflected slots in a row reach waits
					// of 10 and then 35, counting the 5-frame step.
					if (this.reflect_chk(app, idx) != 0 && start != target && app.btl_com_dat == 2)
					{
						app.btl_ref_draw_time[chr] = 6;
						chr = target;
						ref_wait += 10;
						wait += ref_wait;
					}
					if (app.btl_chr_hp[chr] > 0 && (app.btl_chr_flg[chr] & 524288) == 0)
					{
						// The effect is shown only outside auto battle with sys_save[22] set to 1.
						// The per-character wait also delays the effect's start.
						if (!app.btl_auto_flg && app.sys_save[22] == 1)
						{
							int[] pos = new int[3];
							this.efe_pos_set(app, chr, 0, pos);
							app.btl_req_wait_time[chr] = (sbyte)wait;
							app.battle_efe_idx = (short)this.effect_request(this.drain_heal_efe_get(app.skillIdxSta), pos[0], pos[1], pos[2], chr + 1, 23 + app.btl_req_wait_time[chr], this.btl_efe_size_get(app, chr), this.tag_pos_vec_get(app, app.btl_act_que_tbl[0]), this.tag_pos_vec_get(app, idx));
						}
						if (this.ace_shade_chk(app, chr) == 0 && damage_point != 0 && (app.btl_chr_flg[chr] & 16777216) == 0)
						{
							// Type 5 draws a fifth of an even share: 300 over 3 living gives 20.
							// Other types draw the full share of 100. Type 6 also draws a quarter
							// share, 25, ten frames later. Each amount is at least 1.
							if ((int)this.skill_data_tbl[app.skillIdxSta][11] == 5)
							{
								dam = damage_point / 5 / living;
								if (dam <= 0)
								{
									dam = 1;
								}
								this.dam_draw_req(app, chr, dam, 1, 20, 24 + wait);
							}
							else
							{
								dam = damage_point / living;
								if (dam <= 0)
								{
									dam = 1;
								}
								this.dam_draw_req(app, chr, dam, 0, 20, 24 + wait);
								if ((int)this.skill_data_tbl[app.skillIdxSta][11] == 6)
								{
									dam = damage_point / living >> 2;
									if (dam <= 0)
									{
										dam = 1;
									}
									this.dam_draw_req(app, chr, dam, 1, 20, 34 + wait);
								}
							}
						}
						else
						{
							// Shaded or flagged characters, or a zero amount, still get a 0 draw
							// at the same time.
							this.dam_draw_req(app, chr, 0, 0, 20, 24 + wait);
						}
					}
					wait += 5;
				}
				if (damage_point > 0)
				{
					this.snd_req_set(app, 22, 24 + wait);
				}
				this.drain_dam_set(app, 18 + app.damage_wait, 1);
			}
			// living is set only in the spread branch. Below type 4 it stays 0, so a positive
			// amount shows a single effect on the target. Type 3 always does this and clears the
			// amount.
			if ((int)this.skill_data_tbl[app.skillIdxSta][11] == 3)
			{
				if (!app.btl_auto_flg && app.sys_save[22] == 1)
				{
					int[] pos = new int[3];
					this.efe_pos_set(app, target, 0, pos);
					app.battle_efe_idx = (short)this.effect_request(this.drain_heal_efe_get(app.skillIdxSta), pos[0], pos[1], pos[2], target + 1, 24, this.btl_efe_size_get(app, target), this.tag_pos_vec_get(app, app.btl_act_que_tbl[0]), this.tag_pos_vec_get(app, idx));
				}
				this.snd_req_set(app, 22, 24);
				damage_point = 0;
			}
			else if (damage_point > 0 && living == 0)
			{
				if (!app.btl_auto_flg && app.sys_save[22] == 1)
				{
					int[] pos = new int[3];
					this.efe_pos_set(app, target, 0, pos);
					app.battle_efe_idx = (short)this.effect_request(this.drain_heal_efe_get(app.skillIdxSta), pos[0], pos[1], pos[2], target + 1, 24, this.btl_efe_size_get(app, target), this.tag_pos_vec_get(app, app.btl_act_que_tbl[0]), this.tag_pos_vec_get(app, idx));
				}
				this.snd_req_set(app, 22, 24);
			}
		}
		app.btlaniTime = 0;
		app.btl_damage_point = 0;
	}
	/// <summary>
	/// The gauge fills only with 5 or more players, and only its upper end is capped, at
	/// scr_hensu[762].
	/// </summary>
	private void tr_gauge_add(gameSystem.GameLib app, int add)
	{
		if (app.btl_ply_max >= 5)
		{
			int rate = 1;
			app.scr_hensu[393] += (short)(add * rate);
			if (app.scr_hensu[393] > app.scr_hensu[762])
			{
				app.scr_hensu[393] = app.scr_hensu[762];
			}
		}
	}
	/// <summary>
	/// The fill runs from red to yellow and flashes white for 6 of every 12 frames when full. icd
	/// scales each channel by a percentage, so 50 turns 255 into 127. The value passed as the fill
	/// end is 53 plus three per gauge point.
	/// </summary>
	private void tr_gauge_draw(gameSystem.GameLib app, int x, int y, int icd)
	{
		uint col1 = 16711680u;
		uint col2 = 16776960u;
		if ((int)app.scr_hensu[393] == (int)app.scr_hensu[762] && app.sysTim % 12 < 6)
		{
			col1 = 16777215u;
			col2 = 16777215u;
		}
		int r1 = (int)(col1 >> 16 & 255u) * icd / 100;
		int g1 = (int)(col1 >> 8 & 255u) * icd / 100;
		int b1 = (int)(col1 & 255u) * icd / 100;
		int r2 = (int)(col2 >> 16 & 255u) * icd / 100;
		int g2 = (int)(col2 >> 8 & 255u) * icd / 100;
		int b2 = (int)(col2 & 255u) * icd / 100;
		float gauge = (float)((int)app.scr_hensu[393] * 3);
		fillCirclePoly2(68, 68, x + 71, y + 71, 0, (r1 << 16) + (g1 << 8) + b1, (r2 << 16) + (g2 << 8) + b2, 0f, 53f + gauge, 0);
	}
	/// <summary>
	/// This runs once until res_bonus_end_flg is cleared. Each living player whose turn value is 0
	/// adds 2*num, so 3 such players add 3×6 = 18 before the cap.
	/// </summary>
	private void bskill_bonus(gameSystem.GameLib app)
	{
		if (!app.res_bonus_end_flg)
		{
			app.res_bonus_end_flg = true;
			int num = 0;
			int i;
			for (i = 0; i < (int)app.btl_ply_max; i++)
			{
				if (app.btl_chr_hp[i] > 0 && (int)app.btl_chr_turn[i] == 0)
				{
					num++;
				}
			}
			if (num > 0)
			{
				for (i = 0; i < (int)app.btl_ply_max; i++)
				{
					if (app.btl_chr_hp[i] > 0 && (int)app.btl_chr_turn[i] == 0)
					{
						this.tr_gauge_add(app, 2 * num);
					}
				}
			}
		}
	}
	/// <summary>
	/// Only the highest accessory matched adds its bonus (208 adds 8, 207 adds 6, 206 adds 4), on
	/// top of the base 1. The total is capped at 999.
	/// </summary>
	private void skl_combo_num_add(gameSystem.GameLib app, int idx)
	{
		app.skl_combo_num += 1;
		if (this.ace_soubi_chk(app, idx, 208) != 0)
		{
			app.skl_combo_num += 8;
		}
		else if (this.ace_soubi_chk(app, idx, 207) != 0)
		{
			app.skl_combo_num += 6;
		}
		else if (this.ace_soubi_chk(app, idx, 206) != 0)
		{
			app.skl_combo_num += 4;
		}
		if (app.skl_combo_num > 999)
		{
			app.skl_combo_num = 999;
		}
	}
	/// <summary>
	/// scr_hensu[269+idx] gives the member id, and slot 514+id holds that member's weapon. The
	/// method returns 1 on a match, and enemies always return 0.
	/// </summary>
	private int chr_wep_chk(gameSystem.GameLib app, int idx, int wep_no)
	{
		int ret = 0;
		if (idx < (int)app.btl_ply_max)
		{
			if ((app.other_flg & 16) == 0 && app.bcombo_ply_flg)
			{
				if (app.bcombo_num_idx == 2)
				{
					idx = (int)this.yell_link_chr_idx[(int)app.btl_act_que_tbl[0]][0];
				}
				else if (app.bcombo_num_idx == 3)
				{
					idx = (int)this.yell_link_chr_idx[(int)app.btl_act_que_tbl[0]][1];
				}
			}
			if ((int)app.scr_hensu[514 + (int)app.scr_hensu[269 + idx]] == wep_no)
			{
				ret++;
			}
		}
		return ret;
	}
	/// <summary>
	/// Works the same way as chr_wep_chk but reads the armor slot at 522+id.
	/// </summary>
	private int chr_amr_chk(gameSystem.GameLib app, int idx, int amr_no)
	{
		int ret = 0;
		if (idx < (int)app.btl_ply_max)
		{
			if ((app.other_flg & 16) == 0 && app.bcombo_ply_flg)
			{
				if (app.bcombo_num_idx == 2)
				{
					idx = (int)this.yell_link_chr_idx[(int)app.btl_act_que_tbl[0]][0];
				}
				else if (app.bcombo_num_idx == 3)
				{
					idx = (int)this.yell_link_chr_idx[(int)app.btl_act_que_tbl[0]][1];
				}
			}
			if ((int)app.scr_hensu[522 + (int)app.scr_hensu[269 + idx]] == amr_no)
			{
				ret++;
			}
		}
		return ret;
	}
	private void item_kouka_msg_set(gameSystem.GameLib app, int item_no, int mode)
	{
		string text;
		if (gameSystem.japan)
		{
			text = gameSystem.item_nam_tbl[item_no] + "の効果発動！";
		}
		else
		{
			text = gameSystem.e_item_nam_tbl[item_no] + " effect activated！";
		}
		if (mode != 0)
		{
			this.btl_msg_log_set2(app, text, 28);
		}
		else
		{
			this.btl_msg_log_set(app, text, string.Empty, 28);
		}
	}
	/// <summary>
	/// long keeps the multipliers from overflowing int before damage_counter_stop. For example, 100
	/// ×4, then a weapon-57 triple, gives 1200, which member id 0 halves to 600. A nonzero input
	/// never returns below 1.
	/// </summary>
	private int nor_atk_dam_chk_chk(gameSystem.GameLib app, int idx, int tag, int damage)
	{
		long dam = (long)damage;
		int org_damage = damage;
		if ((app.btl_chr_flg2[idx] & 8192) != 0)
		{
			dam *= 4L;
		}
		else if ((app.btl_chr_flg2[idx] & 536870912) != 0)
		{
			dam *= 3L;
		}
		if (this.chr_wep_chk(app, idx, 57) != 0 && (int)this.srnd(app) % 100 < 25)
		{
			dam *= 3L;
		}
		if (this.ace_soubi_chk(app, idx, 227) != 0)
		{
			dam *= (long)(app.fast_emy_num + 1);
		}
		if (dam > 1L && idx < (int)app.btl_ply_max)
		{
			if ((int)app.scr_hensu[269 + idx] == 0)
			{
				dam /= 2L;
			}
		}
		damage = (int)dam;
		damage = this.damage_counter_stop(app, damage, 0);
		if (org_damage != 0 && damage <= 0)
		{
			damage = 1;
		}
		return damage;
	}
	/// <summary>
	/// Each party member other than the actor whose link target is tag adds half normal damage.
	/// Member id 0 hits twice, since nor_atk_dam_chk_chk halved it. Returns 1 if any link hit.
	/// </summary>
	private int renkei_dam_set(gameSystem.GameLib app, int tag)
	{
		int hit = 0;
		app.dam_draw_position = 1;
		int snd_wait = 12;
		if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg)
		{
			snd_wait = 8;
		}
		for (int i = 0; i < (int)app.btl_ply_max; i++)
		{
			if ((app.btl_chr_flg2[i] & 524288) != 0 && (int)app.renkei_atk_chr_idx[i] == tag && i != (int)app.btl_act_que_tbl[0])
			{
				int dam = this.btl_damage_get(app, i, tag, 0) >> 1;
				dam = this.nor_atk_dam_chk_chk(app, i, tag, dam);
				int hit_num = 1;
				if (dam > 1 && (int)app.scr_hensu[269 + i] == 0)
				{
					hit_num = 2;
				}
				if (!app.renkei_atk_hit_flg[i])
				{
					dam = 0;
				}
				else
				{
					if (dam <= 0)
					{
						dam = 1;
					}
					hit = 1;
				}
				int base_dam = dam;
				for (int j = 0; j < hit_num; j++)
				{
					// dam_draw_req_sub's result replaces dam, so dam is restored from base_dam
					// after each hit. Damage adds to dam_keep_tbl, and reaching the target's hp
					// counts an overkill.
					dam = this.dam_draw_req_sub(app, tag, dam, snd_wait, 2);
					if (dam != 0 && this.non_death_chk(app, tag) == 0)
					{
						app.dam_keep_tbl[tag] += dam;
						if (app.btl_chr_hp[tag] <= app.dam_keep_tbl[tag])
						{
							app.over_kill_num[tag] += 1;
						}
						this.skl_combo_num_add(app, i);
					}
					// The sound goes into the first free slot marked -1 among 180, and
					// snd_set_idx_max tracks the highest used slot plus one.
					for (int k = 0; k < 180; k++)
					{
						if (this.shared_data.req_dam_sound[k] == -1)
						{
							this.shared_data.req_dam_sound[k] = (short)snd_wait;
							if ((int)app.snd_set_idx_max < k + 1)
							{
								app.snd_set_idx_max = (short)(k + 1);
							}
							break;
						}
					}
					if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg)
					{
						snd_wait += 12;
					}
					else
					{
						snd_wait += 8;
					}
					// The draw position cycles 1 through 6 and then wraps to 0.
					app.dam_draw_position += 1;
					if (app.dam_draw_position >= 7)
					{
						app.dam_draw_position = 0;
					}
					dam = base_dam;
				}
			}
		}
		return hit;
	}
}
