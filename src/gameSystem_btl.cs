using UnityEngine;

public partial class gameSystem
{
	private void btl_main(GameLib app)
	{
		// The battle's phases in btl_pha:
		//   0  opening camera move, then the first turn
		//   1  the acting party member's command (ring of commands, skill or item list)
		//   6  choosing a party member, 7 an enemy, for the chosen command
		//   4  the action runs (attack motion, skill, item, escape)
		//   32 (KEY_DIR_20) the damage numbers play out, then btl_act_end
		//   5  the action is over: defeat, victory or the next fighter's turn
		//   28 (KEY_DIR_16) the party has fallen, then the game-over screen (phase 38)
		//   16 the party ran away, 19 the result screen; both leave through phase 47
		int a = app.btl_act_que_tbl[0];
		int i;
		btl_msg_log_ctrl(app);
		if (app.btl_auto_flg_keep && app.btl_pha != 1 && (app.joyTrg & 512) != 0)
		{
			// the right soft key ends auto battle from the next turn on
			snd_req_sub(app, 14, 1);
			app.btl_auto_flg_keep = false;
		}
		switch (app.btl_pha)
		{
			case 0:
				// The opening ends with its camera move, after btl_start_mov_time frames, or on a
				// tap.
				if (app.btl_start_mov)
				{
					bool end = (app.joyTrg & (_KEY_DIR_SELECT | _KEY_DIR_0)) != 0;
					if (app.btl_start_mov_time > 0)
					{
						app.btl_start_mov_time--;
						end |= app.btl_start_mov_time == 0;
					}
					else
					{
						end |= btl_req_live_get(app.btl_chr_trans_req, KEY_DIR_10) == 0 && btl_req_live_get(app.btl_chr_rotate_req, KEY_DIR_10) == 0;
					}
					if (end)
					{
						app.btl_start_mov = false;
						btl_cam_alpha_tra_reset(app, 0);
					}
					break;
				}
				btl_turn_start(app);
				break;

			case 1:
				if ((app.mnuFlg & KEY_DIR_4) != 0)
				{
					// A skill or item list is open; choosing in it moves on to phase 6 or 7.
					app.cptDrw |= 4;
					menu_ctrl(app);
					break;
				}
				if ((app.joyTrg & 512) != 0)
				{
					// The right soft key switches to auto battle, which then plays this turn too.
					snd_req_sub(app, 14, 1);
					app.btl_auto_flg = app.btl_auto_flg_keep = true;
					btl_turn_start(app);
					break;
				}
				i = btl_cmd_key_get(app);
				if (i >= 0)
				{
					app.selBtl = app.selBtlBk = i;
					btl_cmd_set(app, a);
				}
				break;

			case 6:
			case 7:
				btl_tag_sel_ctrl(app, a);
				break;

			case 4:
				if (app.btl_com_dat == 4)
				{
					btl_escape_set(app);
					break;
				}
				if (app.atk_btl_wait > 0)
				{
					app.atk_btl_wait--;
					break;
				}
				if (app.btl_com_dat == 2)
				{
					// The casting pose first, then the skill lands on all its targets at once.
					if (app.btlaniTime > 0)
					{
						app.btlaniTime--;
						break;
					}
					btl_skill_exec(app, a);
					break;
				}
				if (app.btl_com_dat == 3 && app.btl_acm_mov_wait > 0)
				{
					// the item's effect plays before it works
					app.btl_acm_mov_wait--;
					if (app.btl_acm_mov_wait == 0)
					{
						req_efe_idx = 0;
					}
					break;
				}
				if (app.btl_com_dat == 1 && a < app.btl_ply_max)
				{
					btl_atk_snd_flg_set(app, a);
				}
				if (app.btlaniTime > 0)
				{
					app.btlaniTime--;
				}
				for (i = 0; i < app.tag_set_idx_max; i++)
				{
					if (app.btl_tag_set_tbl[i] != -1 && app.btl_pha == 4)
					{
						btl_efe_draw(app, app.btl_tag_set_tbl[i]);
					}
				}
				app.atk_hit_draw_flg = app.atk_hit_draw_flg2 = false;
				break;

			case KEY_DIR_20:
				// The action's numbers have played: their values go onto the fighters.
				if (btl_dam_req_live_chk(app) == 0)
				{
					btl_act_end(app, 0);
				}
				break;

			case 5:
				if (btl_dam_req_live_chk(app) != 0 || btl_req_live_get(app.btl_chr_trans_req, -1) != 0)
				{
					break;
				}
				if (app.btldeathTime > 0)
				{
					app.btldeathTime--;
					break;
				}
				req_efe_idx = 0;
				// A paid continue marks the party (flag3 128) for a full recovery.
				for (i = 0; i < app.btl_ply_max; i++)
				{
					if ((app.btl_chr_flg3[i] & 128) != 0)
					{
						app.btl_chr_flg3[i] &= ~128;
						revival_set(app, i, 100);
						app.btl_chr_hp[i] = app.btl_chr_hp_write[i] = app.btl_chr_hp_max[i];
						app.btl_chr_sp[i] = app.btl_chr_sp_write[i] = app.btl_chr_sp_max[i];
						app.scr_hensu[394 + app.scr_hensu[269 + i]] = (short)app.btl_chr_hp[i];
						app.scr_hensu[410 + app.scr_hensu[269 + i]] = (short)app.btl_chr_sp[i];
					}
				}
				if (app.btl_ply_death >= app.btl_ply_max)
				{
					// everyone has fallen
					app.zenmetu_flg = true;
					app.battle_flg = false;
					app.btl_auto_flg = app.btl_auto_flg_keep = false;
					app.genCnt = 0;
					app.sftKeyChg = app.sftKeyChg2 = 0;
					if (japan)
					{
						btl_msg_log_set(app, "", "全滅した…", KEY_DIR_ANA_ALL);
					}
					else
					{
						btl_msg_log_set(app, "", "The party has fallen...", KEY_DIR_ANA_ALL);
					}
					bgm_stop(app);
					app.btl_pha = KEY_DIR_16;
					break;
				}
				if (app.btl_mst_max <= 0)
				{
					btl_win_set(app);
					break;
				}
				btl_cam_alpha_tra_reset(app, 2);
				if (app.btl_act_que_tbl[0] == app.now_turn_chr)
				{
					btl_que_turn_end(app);
				}
				btl_turn_start(app);
				break;

			case KEY_DIR_16:
				app.genCnt++;
				if (app.genCnt > KEY_DIR_ANA_ALL)
				{
					btl_end_fbx_mov(app);
					app.battle_end_flg = true;
					app.gamPha = KEY_DIR_26;
				}
				break;

			case 16:
				// The party walks off the field, then the battle ends.
				app.genCnt++;
				if (app.genCnt > KEY_DIR_18)
				{
					app.battle_flg = false;
					app.gamPha = KEY_DIR_ASTER;
				}
				break;

			case 19:
				btl_result_ctrl(app);
				break;
		}
	}

	// rows of a request table that belong to object idx (-1: all rows in use)
	int btl_req_live_get(short[,] req, int idx)
	{
		int cnt = 0;
		for (int i = 0; i < req.GetLength(0); i++)
		{
			if (req[i, 0] != -1 && (idx == -1 || req[i, 0] == idx))
			{
				cnt++;
			}
		}
		return cnt;
	}

	// 1 while a damage number is still waiting or playing
	int btl_dam_req_live_chk(GameLib app)
	{
		for (int i = 0; i < app.dam_req_idx_max; i++)
		{
			if (app.req_dam_tbl[i][0] != -1 && app.req_dam_tbl[i][3] != -1)
			{
				return 1;
			}
		}
		return 0;
	}

	// agility with its raise/lower percentage, as btl_que_tbl_set counts it
	int btl_agl_get(GameLib app, int idx)
	{
		int agl = app.btl_chr_agl[idx] + app.btl_chr_agl2[idx] + app.btl_chr_agl[idx] * (app.btl_chr_add_agl[idx] + app.btl_chr_add_agl2[idx]) / 100;
		return agl < 1 ? 1 : agl;
	}

	// After a turn every fighter in the queue gains its agility in time count and the one that
	// acted pays the sum of them all, so each fighter acts as often as its share of the agility.
	// It goes back behind everyone whose count is at least its own (btl_que_chr_sort); while its
	// count is still the highest it stays first and acts again.
	void btl_que_turn_end(GameLib app)
	{
		int a = app.btl_act_que_tbl[0];
		int n = app.btl_chr_max - app.btl_chr_death;
		int sum = 0;
		for (int i = 0; i < n; i++)
		{
			int g = btl_agl_get(app, app.btl_act_que_tbl[i]);
			app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] += g;
			sum += g;
		}
		app.btl_act_que_time_cnt[a] -= sum;
		if (n > 1 && app.btl_act_que_time_cnt[a] <= app.btl_act_que_time_cnt[app.btl_act_que_tbl[1]])
		{
			btl_que_chr_sort(app, a);
		}
	}

	// The turn of the fighter at the head of the queue: an enemy acts by its pattern, a party
	// member by auto battle or by the player's command.
	void btl_turn_start(GameLib app)
	{
		btl_data_ini(app);
		int a = app.btl_act_que_tbl[0];
		app.act_chr_idx = (short)a;
		// The acting fighter as the effect scripts read it (chr_mov, chr_rot, motion,
		// parts_pos_mov): its model, its place and the motion an effect's "end" returns to.
		int o = btl_obj_idx(app, a);
		if (GSYS.cobj_data_obj[o] != null)
		{
			now_act_ply_obj = GSYS.cobj_data_obj[o];
			now_act_ply_pos = now_act_ply_obj.transform.position;
			now_ply_motion_name = GSYS.cobj_ply_motion_name[o];
		}
		app.btl_jump = 0;
		// a guard lasts until the guarding fighter's next turn
		app.btl_chr_flg[a] &= ~1;
		if (a >= app.btl_ply_max)
		{
			btl_emy_brain_set(app, a);
			return;
		}
		app.btl_pha = 1;
		app.sftKeyChg = 0;
		app.sftKeyChg2 = 6;
		if (app.btl_auto_flg)
		{
			auto_brain_set(app, a);
			if (app.btl_pha == 1)
			{
				btl_atk_start(app, a, btl_emy_first_get(app));
			}
		}
	}

	// the living enemy in the lowest area, or the first living one
	int btl_emy_first_get(GameLib app)
	{
		int i;
		for (i = 4; i <= 10; i++)
		{
			int e = area_emy_idx_get(app, i);
			if (e >= app.btl_ply_max && app.btl_chr_hp[e] > 0)
			{
				return e;
			}
		}
		return target_reset(app, app.btl_ply_max, 0);
	}

	// a plain attack of fighter a on fighter tag
	void btl_atk_start(GameLib app, int a, int tag)
	{
		if (a < app.btl_ply_max)
		{
			btl_attack_dat_set(app);
		}
		else
		{
			app.skillIdxSta = 0;
			app.btl_com_dat = 1;
			app.btl_effect = KEY_DIR_8;
			app.btl_pha = 4;
			app.btl_chr_flg[a] |= 2;
		}
		app.selUse = tag;
		app.Attack_Target = (short)nor_atk_tag_set(app, a, tag);
	}

	// The ring of commands (btl_act_ring_ico limits it when a battle event set it): ATTACK 0,
	// SKILL 2, ITEM 3, GUARD 4, ESCAPE 5.
	int[] btl_cmd_tbl = { 0, 2, 3, 4, 5 };
	string[] btl_cmd_str = { "ATTACK", "SKILL", "ITEM", "GUARD", "ESCAPE" };
	string[] btl_cmd_str_j = { "たたかう", "スキル", "アイテム", "ぼうぎょ", "にげる" };

	bool btl_cmd_use_chk(GameLib app, int cmd)
	{
		return app.btl_act_ring_ico == 0 || (app.btl_act_ring_ico & (1 << cmd)) != 0;
	}

	// The command chosen this frame (a tap on its button, or select on the cursor), -1 for none;
	// left and right move the cursor.
	int btl_cmd_key_get(GameLib app)
	{
		int i;
		long key = app.joyTrg & (((1L << btl_cmd_tbl.Length) - 1) << KEY_DIR_0);
		if (key != 0)
		{
			i = btl_cmd_tbl[get_sc_key_idx(key)];
			return btl_cmd_use_chk(app, i) ? i : -1;
		}
		if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
		{
			return app.selBtl;
		}
		if ((app.joyTrg & (64 | 128)) != 0)
		{
			int n = System.Array.IndexOf(btl_cmd_tbl, app.selBtl);
			for (i = 0; i < btl_cmd_tbl.Length; i++)
			{
				n = (n + ((app.joyTrg & 64) != 0 ? 1 : btl_cmd_tbl.Length - 1)) % btl_cmd_tbl.Length;
				if (btl_cmd_use_chk(app, btl_cmd_tbl[n]))
				{
					break;
				}
			}
			app.selBtl = app.selBtlBk = btl_cmd_tbl[n];
			snd_req_sub(app, KEY_DIR_1, 1);
		}
		return -1;
	}

	// Carries out the command in selBtl for party member a.
	void btl_cmd_set(GameLib app, int a)
	{
		int chr = app.scr_hensu[269 + a];
		snd_req_sub(app, 14, 1);
		switch (app.selBtl)
		{
			case 0:
				// the enemy to attack is chosen in phase 7
				app.btl_com_dat = 1;
				app.skillIdxSta = 0;
				app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
				app.btl_pha = 7;
				app.tag_set_flg = false;
				fast_tag_set(app, 1);
				app.sftKeyChg = 4;
				app.sftKeyChg2 = 0;
				break;
			case 2:
			case 3:
				// the skill or item list, over the battle; menu_skill_ctrl and menu_item_ctrl go on
				// to phase 6 or 7
				app.show_chr = (sbyte)a;
				app.player_max = (sbyte)player_num_get(app);
				app.btl_jump = 2;
				app.mnuFlg |= KEY_DIR_4;
				if (app.selBtl == 3)
				{
					app.item_show_mode = 1;
					menu_item_init(app);
				}
				else
				{
					app.item_show_mode = 0;
					app.selGrp = 0;
					app.selSys = 0;
					app.itemIdx = app.itemIdxSta = 0;
					use_zoku_set(app, chr, 0);
					use_skill_list_set(app, 1 << app.use_zoku_tbl[0], chr, 1);
					if (app.have_item_list_max > 0)
					{
						app.selSys = 1;
					}
					sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
					app.menu_title = "SKILL";
					add_menu(new gameSystem.Delegate(menu_skill_ctrl), new gameSystem.Delegate(menu_skill_draw), new gameSystem.Delegate(menu_skill_ret));
				}
				app.sftKeyChg = 4;
				app.sftKeyChg2 = 0;
				break;
			case 4:
				// guard until the next turn, as auto_brain_set does
				app.btl_chr_flg[a] |= 1;
				btl_animation_req(chr, 5, 0.05f, 1);
				btl_animation_req(chr, 6, 0, 2);
				obj_ani_end_set(app, (app.btl_chr_stat[a] & 16128) == 0 && app.btl_chr_hp[a] >= app.btl_chr_hp_max[a] / 5 ? 1 : KEY_DIR_1, 0 + chr, 5);
				tr_gauge_add(app, 4);
				if (japan)
				{
					btl_msg_log_set(app, get_chr_name(app, chr), "は身を守っている", KEY_DIR_8);
				}
				else
				{
					btl_msg_log_set(app, get_chr_name(app, chr), " is guarding", KEY_DIR_8);
				}
				app.sftKeyChg2 = 0;
				app.btl_pha = 5;
				break;
			case 5:
				// btl_escape_set runs the escape in phase 4
				app.btl_com_dat = 4;
				app.genCnt = 0;
				app.sftKeyChg2 = 0;
				app.btl_pha = 4;
				break;
		}
	}

	// the fighters that can be chosen in phase 6 (party) or 7 (enemies)
	int btl_tag_cand_get(GameLib app, int[] list)
	{
		int n = 0;
		int i;
		if (app.btl_pha == 6)
		{
			for (i = 0; i < app.btl_ply_max; i++)
			{
				list[n++] = i;
			}
			return n;
		}
		for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
		{
			if (app.btl_chr_hp[i] > 0 && (app.btl_com_dat != 1 || btl_atk_chk(app, i) != 0))
			{
				list[n++] = i;
			}
		}
		return n;
	}

	// Phases 6 and 7: a tap on a fighter (or left/right) picks it, a second tap or select carries
	// out the command on it, back returns to the command.
	void btl_tag_sel_ctrl(GameLib app, int a)
	{
		int[] cand = new int[12];
		int n = btl_tag_cand_get(app, cand);
		int tag = app.btl_pha == 7 ? app.selUse + app.btl_ply_max : app.selUse;
		int k = System.Array.IndexOf(cand, tag, 0, n);
		bool go = (app.joyTrg & _KEY_DIR_SELECT) != 0;
		long key = app.joyTrg & (((1L << n) - 1) << KEY_DIR_0);
		if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
		{
			snd_req_sub(app, KEY_DIR_3, 1);
			btl_target_reset(app);
			btl_chr_icade_reset(app);
			app.btl_chr_flg[a] &= ~4;
			app.btl_pha = app.ret_btl_pha_idx > 0 ? app.ret_btl_pha[--app.ret_btl_pha_idx] : 1;
			app.sftKeyChg = (app.mnuFlg & KEY_DIR_4) != 0 ? 4 : 0;
			app.sftKeyChg2 = (app.mnuFlg & KEY_DIR_4) != 0 ? 0 : 6;
			return;
		}
		if (key != 0)
		{
			int c = get_sc_key_idx(key);
			go = c == k;
			k = c;
		}
		else if ((app.joyTrg & (64 | 128)) != 0 && n > 0)
		{
			k = (k + ((app.joyTrg & 64) != 0 ? 1 : n - 1)) % n;
		}
		if (k < 0 || n == 0)
		{
			return;
		}
		tag = cand[k];
		app.selUse = app.btl_pha == 7 ? tag - app.btl_ply_max : tag;
		if (!go)
		{
			return;
		}
		kill_menu_all();
		app.mnuFlg = 0;
		app.btl_jump = 0;
		app.ret_btl_pha_idx = 0;
		app.sftKeyChg = app.sftKeyChg2 = 0;
		if (app.btl_com_dat == 1)
		{
			btl_atk_start(app, a, tag);
		}
		else if (app.btl_com_dat == 2)
		{
			btl_skill_use_dat_set(app, app.itemIdx, tag);
		}
		else
		{
			btl_item_use_dat_set(app, app.itemIdx, (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & SYS_KEY_BUTTON_MOVE_END) != 0 ? 0 : 1, tag);
		}
	}

	// An enemy's turn: the pattern row btl_mon_thk_tbl[btl_mst_thk] holds its target rule row and
	// then pairs of (chance, action), action 0 a plain attack and 1..5 the skill in that slot of
	// btl_emy_skill; the first pair whose roll passes is taken. The target rule chosen at the
	// start (btl_mst_tag_thk) picks the party member: 0 any, 1 the one with the least HP, 2 the one
	// with the most.
	void btl_emy_brain_set(GameLib app, int a)
	{
		int e = a - app.btl_ply_max;
		short[] thk = btl_mon_thk_tbl[app.btl_mst_thk[e]];
		int skl = 0;
		int tag = -1;
		int i;
		int n = 0;
		for (i = 1; i + 1 < thk.Length; i += 2)
		{
			if (srnd(app) % 100 < thk[i])
			{
				if (thk[i + 1] > 0 && thk[i + 1] <= 5)
				{
					skl = app.btl_emy_skill[e][thk[i + 1] - 1];
				}
				break;
			}
		}
		for (i = 0; i < app.btl_ply_max; i++)
		{
			if (app.btl_chr_hp[i] <= 0)
			{
				continue;
			}
			n++;
			if (tag == -1 || (app.btl_mst_tag_thk[e] == 1 && app.btl_chr_hp[i] < app.btl_chr_hp[tag]) || (app.btl_mst_tag_thk[e] == 2 && app.btl_chr_hp[i] > app.btl_chr_hp[tag]))
			{
				tag = i;
			}
		}
		if (app.btl_mst_tag_thk[e] == 0 && n > 0)
		{
			n = srnd(app) % n;
			for (i = 0; i < app.btl_ply_max; i++)
			{
				if (app.btl_chr_hp[i] > 0 && n-- == 0)
				{
					tag = i;
					break;
				}
			}
		}
		if (tag < 0)
		{
			tag = 0;
		}
		if (skl > 0 && app.btl_chr_sp[a] >= btl_skl_sp_get(app, skl))
		{
			// heal and support skills go to the enemy's own side
			if (skill_data_tbl[skl][2] == 9 || skill_data_tbl[skl][2] == 10)
			{
				tag = a;
			}
			app.btl_com_dat = 2;
			app.skillIdxSta = app.k_skl_idx = skl;
			app.btl_chr_skill[a] = (short)skl;
			app.btl_chr_skill_tag[a] = (sbyte)tag;
			app.btl_chr_flg[a] |= 4;
			app.btl_effect = 24;
			app.btl_moji_flg |= 0x800;
			app.btlaniTime = KEY_DIR_0;
			app.Attack_Target = (short)tag;
			app.btl_pha = 4;
			btl_emy_animation_req(e, 3, 0.2f, 1);
			btl_msg_log_set(app, emy_name_get(app, a), japan ? "の" + skill_name_tbl[skl] : ": " + e_skill_name_tbl[skl], KEY_DIR_8);
			return;
		}
		if (japan)
		{
			btl_msg_log_set(app, emy_name_get(app, a), "の攻撃！", KEY_DIR_8);
		}
		else
		{
			btl_msg_log_set(app, emy_name_get(app, a), " attacks!", KEY_DIR_8);
		}
		btl_atk_start(app, a, tag);
	}

	// A skill lands: its points are paid, then each target takes its healing (type 9) or its
	// damage, hit by hit as btl_efe_draw works out an attacking item's skill: type 3 physical
	// damage scaled by column 7, others magic damage.
	void btl_skill_exec(GameLib app, int a)
	{
		int s = app.skillIdxSta;
		int cost = ace_shouhi_sp_get(app, a, btl_skl_sp_get(app, s), s);
		int wait = 0;
		int hits = 1;
		int i;
		int j;
		int dam;
		app.btl_shouhi_ep = (short)cost;
		app.btl_chr_sp[a] -= cost;
		if (app.btl_chr_sp[a] < 0)
		{
			app.btl_chr_sp[a] = 0;
		}
		app.btl_chr_sp_write[a] = app.btl_chr_sp[a];
		if (a < app.btl_ply_max)
		{
			app.scr_hensu[410 + app.scr_hensu[269 + a]] = (short)app.btl_chr_sp[a];
		}
		btl_target_reset(app);
		skl_target_set(app, app.btl_chr_skill_tag[a], skill_data_tbl[s][3]);
		if (skill_data_tbl[s][2] == 1)
		{
			hits = skl_atk_num_get(app, s, app.btl_chr_hp_write[a], app.btl_chr_sp_write[a]);
			if (hits < 1)
			{
				hits = 1;
			}
		}
		for (i = 0; i < app.tag_set_idx_max; i++)
		{
			int t = app.btl_tag_set_tbl[i];
			if (t == -1)
			{
				continue;
			}
			if (skill_data_tbl[s][2] == 9)
			{
				dam_draw_req(app, t, heel_hp_damage_get(app, app.btl_chr_mnd[a] + app.btl_chr_mnd2[a], s, a), 0, KEY_DIR_8, wait);
				wait += 5;
				continue;
			}
			for (j = 0; j < hits; j++)
			{
				app.attack_hit_flg = true;
				if (skill_data_tbl[s][2] == 3)
				{
					dam = btl_damage_get(app, a, t, 0) * skill_data_tbl[s][7] / 100;
				}
				else
				{
					dam = btl_damage_get(app, a, t, 1);
				}
				dam = -dam_draw_req_sub(app, t, dam, wait, 0);
				if (dam != 0)
				{
					app.dam_keep_tbl[t] += dam;
					if (app.btl_chr_hp[t] <= app.dam_keep_tbl[t])
					{
						app.over_kill_num[t]++;
					}
					skl_combo_num_add(app, a);
				}
				app.dam_draw_position++;
				if (app.dam_draw_position >= 7)
				{
					app.dam_draw_position = 0;
				}
				wait += 5;
			}
		}
		app.btl_pha = KEY_DIR_20;
	}

	// The last enemy has fallen: the winnings go to the party and the result screen starts.
	void btl_win_set(GameLib app)
	{
		app.btl_auto_flg = false;
		btl_pha_result_ini_set(app);
		for (int i = 0; i < app.btl_ply_max; i++)
		{
			exp_dat_set(app, i, app.btl_get_exp + app.btl_get_exp_bonus);
		}
		result_chr_pos_set(app);
		app.battle_flg = false;
	}

	// Phase 19, the result screen (cock_wrt draws it): level-ups play, a tap raises the skill
	// levels with the skill points, then the learned skills, the items and the rune news each
	// wait for a tap; genCnt counts these steps. Then the battle ends.
	void btl_result_ctrl(GameLib app)
	{
		int i;
		bool tap = (app.joyTrg & (_KEY_DIR_SELECT | _KEY_DIR_0)) != 0;
		app.cptDrw |= 2048;
		switch (app.genCnt)
		{
			case 0:
				if (party_lvup_ani_end_chk(app, -1) == 0 && tap)
				{
					for (i = 0; i < app.btl_ply_max; i++)
					{
						skl_point_dat_set(app, i, app.btl_get_skill_point + app.btl_get_skill_point_bonus);
					}
					app.result_phase |= 1;
					app.genCnt = 1;
				}
				break;
			case 1:
				if (party_lvup_ani_end_chk(app, -1) == 0)
				{
					app.genCnt = 3;
					if (party_skill_get_chk(app, 0) != 0)
					{
						for (i = 0; i < app.btl_ply_max; i++)
						{
							app.lvup_ani[0][i] = 0;
						}
						app.result_phase |= 4;
						app.genCnt = 2;
					}
				}
				break;
			case 2:
				if (party_skill_get_chk(app, 1) >= app.btl_ply_max)
				{
					app.genCnt = 3;
				}
				else if (tap)
				{
					for (i = 0; i < app.btl_ply_max; i++)
					{
						if (app.get_skill_tbl_idx[i] < now_get_skill_max(app, i) && app.lvup_ani[0][i] >= 8)
						{
							app.get_skill_tbl_idx[i]++;
							app.lvup_ani[0][i] = 0;
						}
					}
				}
				break;
			case 3:
				app.genCnt = 5;
				if (app.get_item_cnt > 0)
				{
					app.result_phase |= 2;
					app.btlaniTime = 1;
					app.genCnt = 4;
				}
				break;
			case 5:
				app.genCnt = 7;
				if (app.rune_lvup_chr != 0)
				{
					app.result_phase |= 8;
					app.btlaniTime = 1;
					app.genCnt = 6;
				}
				break;
			case 4:
			case 6:
				if (tap && app.btlaniTime >= 4)
				{
					app.result_phase &= (sbyte)(app.genCnt == 4 ? ~2 : ~8);
					app.genCnt++;
				}
				break;
			default:
				app.btl_result_flg = false;
				app.gamPha = KEY_DIR_ASTER;
				break;
		}
	}

	private void btl_init(GameLib app)
	{
		// Empties the fighters, the action queue, the damage, sound and animation request tables
		// and the battle results before phase 76 builds the new battle. A retry keeps the enemy
		// groups, their areas and the first try's surprise roll. Each call counts a battle fought.
		int i;
		int j;
		app.btl_chr_max = app.btl_ply_max = app.btl_emy_max = 0;
		app.btl_chr_death = app.btl_ply_death = 0;
		app.forward_cnt = app.back_cnt = 0;
		btl_chr_work_init();
		for (i = 0; i < 12; i++)
		{
			app.btl_chr_flg[i] = app.btl_chr_flg2[i] = app.btl_chr_flg3[i] = 0;
			app.btl_chr_stat[i] = 0;
			app.btl_chr_hp[i] = app.btl_chr_hp_write[i] = 0;
			app.btl_chr_vector[i] = 0;
			app.btl_chr_turn[i] = 0;
			app.btl_act_que_tbl[i] = app.btl_act_que_tbl_back[i] = 0;
			app.btl_act_que_time_cnt[i] = 0;
			app.btl_chr_alpha[i] = 100;
			app.btl_chr_alpha_now[i] = 1.0f;
			for (j = 0; j < 3; j++)
			{
				app.btl_chr_col[i, j] = 1.0f;
				app.btl_chr_scale[i, j] = app.btl_chr_scale_kp[i, j] = 1.0f;
			}
			app.btl_chr_move_req_mode[i][0] = -1;
			app.btl_chr_ptn_chg[i] = -1;
			btl_chr_ptn_chg_now[i] = -1;
			btl_chr_dcount[i] = 0;
			app.dam_keep_tbl[i] = 0;
			app.over_kill_num[i] = 0;
			app.btl_req_wait_time[i] = 0;
		}
		act_tbl_copy(app);
		area_data_del(app, -1);
		for (i = 0; i < 30; i++)
		{
			app.btl_chr_alpha_req[i, 0] = app.btl_chr_color_req[i, 0] = app.btl_chr_scale_req[i, 0] = -1;
		}
		mov_rol_req_reset(app);
		for (i = 0; i < 180; i++)
		{
			app.req_dam_tbl[i][0] = app.req_dam_tbl[i][3] = -1;
			app.req_dam_tbl_num[i] = 0;
			for (j = 0; j < 6; j++)
			{
				app.btl_dam_moji[i][j][0] = app.btl_dam_moji[i][j][1] = -1;
			}
		}
		app.dam_req_idx_max = 0;
		for (i = 0; i < app.btl_obj_ani_req.Length; i++)
		{
			app.btl_obj_ani_req[i] = new ObjAniReq();
			app.btl_obj_ani_req[i].obj_idx = -1;
			app.btl_obj_ani_req[i].ani_name = "";
			app.obj_ani_end_req_dat[i, 0] = -1;
			app.chr_ani_end_req[i, 0] = -1;
		}
		dam_sound_reset(app);
		snd_req_sound_reset();
		btl_target_reset(app);
		btl_que_chr_pos_ini_init(app);
		get_skill_tbl_clear(app);
		for (i = 0; i < 5; i++)
		{
			app.kabau_chr_idx[i] = -1;
			app.keep_chr_narabi[i] = (sbyte)app.scr_hensu[269 + i];
			for (j = 0; j < 3; j++)
			{
				app.lvup_cnt[j][i] = app.lvup_ani[j][i] = 0;
			}
		}
		for (i = 0; i < 6; i++)
		{
			app.btl_efe_obj_id_emy[i] = null;
			app.tokkou_exec_idx[i] = -1;
		}
		btl_msg_log_clear(app);
		app.btl_moji_flg = 0;
		app.moji_time = 0;
		app.other_flg = 0;
		app.btl_get_exp = app.btl_get_gold = 0;
		app.btl_get_exp_bonus = app.btl_get_gold_bonus = 0;
		app.btl_get_skill_point = app.btl_get_skill_point_bonus = 0;
		app.get_item_cnt = 0;
		app.rune_lvup_chr = 0;
		app.skl_combo_num = app.skl_combo_draw_num = app.skl_combo_draw_num_sub = app.skl_combo_draw_num_max = 0;
		app.bcombo_ply_flg = false;
		app.bcombo_num_idx = app.bcombo_num_max = 0;
		app.btl_auto_flg = app.btl_auto_flg_keep = false;
		app.btl_exp_up_flg = app.btl_gold_up_flg = app.btl_sp_up_flg = false;
		// experience and gold rates of the battle, 1 for none (see btl_pha_result_ini_set)
		app.get_exp_late = app.get_exp_late2 = app.get_gold_late = app.get_gold_late2 = 1;
		app.zenmetu_flg = false;
		app.battle_end_flg = false;
		Update_Counter(app, 1085, 1);
		app.btl_end_flg = false;
		app.btl_result_flg = false;
		app.result_phase = 0;
		app.btldeathTime = 0;
		app.btlaniTime = 0;
		app.atk_btl_wait = 0;
		app.btl_dth_chr = -1;
		app.bk_sftKeyChg = app.bk_sftKeyChg2 = -1;
		app.kibako_open_flg = false;
		app.takara_op_end = false;
		app.boss_cam_flg = false;
		app.big_emy_flg = app.big_emy_flg2 = false;
		app.gcam_angle = 0.0f;
		app.gcam_angle_add = 0.0f;
		if (app.btl_retry_flg == 0)
		{
			app.sensei_flg = app.fuiuchi_flg = false;
		}
	}

	private void btl_char_disp(GameLib app)
	{
		// Puts every fighter's model (and shadow model) on the 3D layer, places its screen anchor
		// (btl_chr_down/cen) where the camera sees it, and starts the effects that are due.
		for (int i = 0; i < app.btl_chr_max; i++)
		{
			int obj = btl_obj_idx(app, i);
			g3d_req(GSYS.cobj_data_obj[obj]);
			if (!app.shadow_use_flg)
			{
				g3d_req(GSYS.cobj_data_obj[i < app.btl_ply_max ? KEY_DIR_24 + obj : KEY_DIR_SC_UP + i - app.btl_ply_max]);
			}
			btl_chr_2d_pos_set(app, i, obj);
		}
		// effects whose wait has run out are spawned now (efe_control drops them once the action
		// is over, see req_efe_idx in btl_main)
		draw_req_effect(0, 500);
	}

	private void btl_cock_draw(GameLib app)
	{
		// The battle screen over the 3D view: the action order, the enemies' HP bars, the target
		// marks, and the command buttons of the party member whose turn it is.
		int i;
		int n;
		if (app.btl_start_mov)
		{
			// a tap skips the opening
			sys_key_req(KEY_DIR_0, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			return;
		}
		if (app.btl_pha == 19 || app.btl_pha == 16 || app.btl_pha == KEY_DIR_16)
		{
			return;
		}
		que_tbl_move_chk(app, 0);
		for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
		{
			if (app.btl_chr_hp_write[i] > 0)
			{
				emy_hp_bar_draw(app, i, app.btl_chr_down_x[i], app.btl_chr_down_y[i]);
			}
		}
		setFont(0, KEY_DIR_10);
		if (app.btl_pha == 4)
		{
			tag_sel_draw(app);
		}
		else if (app.btl_pha == 6 || app.btl_pha == 7)
		{
			// each fighter that can be chosen is a button over its model; the chosen one is named
			int[] cand = new int[12];
			tag_sel_draw(app);
			n = btl_tag_cand_get(app, cand);
			for (i = 0; i < n; i++)
			{
				int c = cand[i];
				sys_key_req(KEY_DIR_0 + i, app.btl_chr_down_x[c] - app.btl_chr_width[c], app.btl_chr_down_y[c] - app.btl_chr_height[c], app.btl_chr_width[c] * 2, app.btl_chr_height[c], 1, 2);
			}
			i = app.btl_pha == 7 ? app.selUse + app.btl_ply_max : app.selUse;
			__setColor(app, 0xFFFF00);
			drawString_sub(app, i < app.btl_ply_max ? get_chr_name(app, app.scr_hensu[269 + i]) : emy_name_get(app, i), 480, 60, 5);
		}
		else if (app.btl_pha == 1 && (app.mnuFlg & KEY_DIR_4) == 0)
		{
			for (i = 0; i < btl_cmd_tbl.Length; i++)
			{
				int x = 130 + i * 144;
				if (!btl_cmd_use_chk(app, btl_cmd_tbl[i]))
				{
					continue;
				}
				window_draw3(app, x, 460, 128, 64, btl_cmd_tbl[i] == app.selBtl ? 18432 : 2048);
				__setColor(app, btl_cmd_tbl[i] == app.selBtl ? 0xFFFF00 : 0xFFFFFF);
				drawString_sub(app, japan ? btl_cmd_str_j[i] : btl_cmd_str[i], x + 64, 478, 5);
				sys_key_req(KEY_DIR_0 + i, x, 460, 128, 64, 1, 2);
			}
		}
	}

	private void btl_moji_disp(GameLib app)
	{
		// The battle message lines and, while a skill is used, its name at the top. Once the
		// opening's Preemptive Attack / Taken by Surprise (bits 4 and 8) has shown, btl_main runs.
		if (app.moji_time > 0)
		{
			app.moji_time--;
		}
		else
		{
			app.btl_moji_flg &= ~KEY_DIR_0;
		}
		if ((app.btl_moji_flg & 0x800) != 0 && (app.btl_pha == 4 || app.btl_pha == KEY_DIR_20) && app.btl_com_dat == 2)
		{
			setFont(0, KEY_DIR_22);
			__setColor(app, 0xFFFFFF);
			skill_name_draw(app, app.skillIdxSta, app.btl_act_que_tbl[0], 480, 90, 1, 0);
			setFont(0, KEY_DIR_10);
		}
		btl_msg_log_draw(app);
	}

	private void btl_kazu_ani_draw(GameLib app, int idx, int x, int y, int keta, int draw_kind, int mode)
	{
		// Each digit (from damage_bunkai_set) pops up 2 frames after the one on its left, then
		// rests. Digits are 32 pixels apart, centred on x.
		sbyte[] pop = { 0, 14, 22, 26, 24, 18, 10, 4, 0 };
		int i;
		int t;
		int h;
		for (i = 0; i < keta; i++)
		{
			if (app.btl_dam_moji[idx][i][0] < 0)
			{
				continue;
			}
			t = app.req_dam_tbl[idx][7] - i * 2;
			if (t < 0)
			{
				continue;
			}
			h = t < pop.Length ? pop[t] : 0;
			draw_btl_kazu_img(app, app.btl_dam_moji[idx][i][0], 1, x - (keta - 1) * KEY_DIR_20 / 2 + i * KEY_DIR_20, y - 30 - h, draw_kind, 0, 0);
		}
	}

	private void btl_map_png_set(GameLib app, int btl_field)
	{
		// The field model of the battle ground goes to slot KEY_DIR_15 with its texture in slot
		// 145 (both freed by btl_chr_img_init); it stays at the origin.
		string name = string.Format("btl/bg{0:D2}", btl_field);
		GSYS.fbx_data_read(KEY_DIR_15, name);
		set_material_sub(KEY_DIR_15, 145, name + "t", 0, 1, 1);
		M_postTranslate2(KEY_DIR_15, 0.0f, 0.0f, 0.0f);
		cobj_ani_tim[KEY_DIR_15] = 0;
	}

	// The party models are tinted and faded through Material.color (g3d_col_set_chr), so they
	// wear a lit material whose colour, alpha included, multiplies their texture.
	Material btl_chr_mtl;

	private void btl_chr_material_load()
	{
		if (btl_chr_mtl != null)
		{
			return;
		}
		btl_chr_mtl = new Material(
			"Shader \"btl_chr\" {" +
			"\tProperties {" +
			"\t\t_Color (\"Main Color\", Color) = (1,1,1,1)" +
			"\t\t_MainTex (\"Base (RGB) Trans (A)\", 2D) = \"white\" {}" +
			"\t}" +
			"\tSubShader {" +
			"\t\tTags { \"Queue\"=\"Transparent\" }" +
			"\t\tPass {" +
			"\t\t\tZWrite On" +
			"\t\t\tBlend SrcAlpha OneMinusSrcAlpha" +
			"\t\t\tMaterial { Diffuse [_Color] Ambient [_Color] }" +
			"\t\t\tLighting On" +
			"\t\t\tSetTexture [_MainTex] { combine texture * primary DOUBLE, texture * primary }" +
			"\t\t}" +
			"\t} }");
	}

	// Every material of the model becomes a copy of the battle material over its own texture.
	private void btl_chr_material_set(int obj_idx)
	{
		if (GSYS.cobj_data_obj[obj_idx] == null)
		{
			return;
		}
		foreach (Renderer ren in GSYS.cobj_data_obj[obj_idx].GetComponentsInChildren<Renderer>())
		{
			Material[] mats = ren.materials;
			for (int i = 0; i < mats.Length; i++)
			{
				Texture tex = mats[i].mainTexture;
				mats[i] = (Material)Object.Instantiate(btl_chr_mtl);
				mats[i].mainTexture = tex;
			}
			ren.materials = mats;
		}
	}

	private void set_3d_camera(GameLib app, int cam_type, int mode, int frames, int wait)
	{
		// Preset cam_type of btl_cam_dat (position, angles, field of view): mode 0 puts the camera
		// there at once and drops its pending moves, mode 1 moves it there over the frames after
		// the wait.
		Vector3 pos = new Vector3(btl_cam_dat[cam_type, 0], btl_cam_dat[cam_type, 1], btl_cam_dat[cam_type, 2]);
		Vector3 rot = new Vector3(btl_cam_dat[cam_type, 3], btl_cam_dat[cam_type, 4], btl_cam_dat[cam_type, 5]);
		if (mode == 0)
		{
			for (int i = 0; i < 30; i++)
			{
				if (app.btl_chr_trans_req[i, 0] == KEY_DIR_10)
				{
					app.btl_chr_trans_req[i, 0] = -1;
				}
				if (app.btl_chr_rotate_req[i, 0] == KEY_DIR_10)
				{
					app.btl_chr_rotate_req[i, 0] = -1;
				}
			}
			_cam = pos;
			_rot = Quaternion.Euler(rot);
			field_of_view = btl_cam_dat[cam_type, 6];
		}
		else
		{
			btl_chr_trans_req_set(app, KEY_DIR_10, pos, btl_cam_dat[cam_type, 6], frames, wait);
			btl_chr_rotate_req_set(app, KEY_DIR_10, rot, frames, wait);
		}
		app.btl_gcam_type = cam_type;
	}

	private void gcam_rotate_ctrl(GameLib app)
	{
		// The battle camera sways slowly around the field's centre: gcam_angle (degrees about the
		// vertical axis) drifts by gcam_angle_add and turns back at +-4. kp_ye_cam is added to the
		// camera position.
		if (!app.btl_start_mov && app.btl_pha != 19)
		{
			app.gcam_angle += app.gcam_angle_add;
			if (app.gcam_angle > 4.0f || app.gcam_angle < -4.0f)
			{
				app.gcam_angle_add = -app.gcam_angle_add;
			}
		}
		double rad = app.gcam_angle * System.Math.PI / 180.0;
		float c = (float)System.Math.Cos(rad);
		float s = (float)System.Math.Sin(rad);
		Vector3 p = new Vector3(_cam.x + app.kp_ye_cam.x, _cam.y + app.kp_ye_cam.y, _cam.z + app.kp_ye_cam.z);
		Vector3 e = _rot.eulerAngles;
		gcam.camera.transform.position = shake_cam_chk(new Vector3(p.x * c + p.z * s, p.y, p.z * c - p.x * s));
		gcam.camera.transform.rotation = Quaternion.Euler(new Vector3(e.x, e.y + app.gcam_angle, e.z));
		gcam.camera.fieldOfView = field_of_view;
	}

	private float emy_pos_get(GameLib app, int idx, int area, int comp)
	{
		// btl_mon_pos_dat has the six areas 4..9 and, in row 6, the centre that a lone enemy
		// takes (its btl_chr_area reads 4 with flag2 0x4000000). An enemy of size 2 or 4 stands
		// between its front area and the one behind.
		int row = area;
		if (row >= 6 || (idx >= app.btl_ply_max && (app.btl_chr_flg2[idx] & 0x4000000) != 0))
		{
			row = 6;
		}
		if (row < 0)
		{
			row = 0;
		}
		float v = btl_mon_pos_dat[row, comp];
		if (row < 3 && comp != 1 && comp < 3 && idx >= app.btl_ply_max && (app.btl_chr_size[idx] == 2 || app.btl_chr_size[idx] == 4))
		{
			v = (v + btl_mon_pos_dat[row + 3, comp]) / 2;
		}
		return v;
	}

	private int eishou_back_pos_get(GameLib app)
	{
		// The chant mark shows where the caster lands in the queue after its turn (see
		// btl_que_turn_end): behind every fighter whose time count will still be at least its own.
		int i;
		int pos = 0;
		int sum = 0;
		int a = app.btl_act_que_tbl[0];
		int n = app.btl_chr_max - app.btl_chr_death;
		for (i = 0; i < n; i++)
		{
			sum += btl_agl_get(app, app.btl_act_que_tbl[i]);
		}
		for (i = 1; i < n; i++)
		{
			int o = app.btl_act_que_tbl[i];
			if (app.btl_act_que_time_cnt[o] + btl_agl_get(app, o) >= app.btl_act_que_time_cnt[a] + btl_agl_get(app, a) - sum)
			{
				pos++;
			}
		}
		return pos < 1 ? 1 : pos;
	}

	private void rnd_mov_chk(GameLib app)
	{
		// Idle fighters now and then play their second wait motion.
		for (int i = 0; i < app.btl_chr_max; i++)
		{
			if (app.btl_chr_hp[i] <= 0)
			{
				continue;
			}
			if (i < app.btl_ply_max)
			{
				btl_chr_ani_ctrl(app, app.scr_hensu[269 + i]);
			}
			else
			{
				btl_emy_ani_ctrl(app, i - app.btl_ply_max, 0);
			}
		}
	}

	private void btl_chr_ptn_chg_chk(GameLib app)
	{
		// A battle event asks for a pose in btl_chr_ptn_chg (pattern number, -1 for none); the
		// offset from the fighter's base pattern is the animation played, once per change, and
		// -1 returns to the wait motion.
		for (int i = 0; i < app.btl_chr_max; i++)
		{
			int no = app.btl_chr_ptn_chg[i] == -1 ? -1 : app.btl_chr_ptn_chg[i] - app.btl_chr_ptn[i];
			if (no == btl_chr_ptn_chg_now[i])
			{
				continue;
			}
			btl_chr_ptn_chg_now[i] = (short)no;
			if (no < 0)
			{
				no = 1;
			}
			if (i < app.btl_ply_max)
			{
				if (no < anime_name_tbl.Length)
				{
					btl_animation_req(app.scr_hensu[269 + i], no, 0.05f, 1);
				}
			}
			else if (no < emy_anime_name_tbl.Length)
			{
				btl_emy_animation_req(i - app.btl_ply_max, no, 0.05f, 1);
			}
		}
	}

	// the pose offset each fighter shows now, -1 for its wait motion
	short[] btl_chr_ptn_chg_now = new short[12];

	private void chr_move_req(GameLib app, int idx, int x, int y, int home, int frames, int flag, int flag2)
	{
		// Moves the fighter's screen offset (btl_chr_move_x/y) to (x, y) over the frames; home
		// (idx + 1) sends it back to its own place, offset 0. mode[0] counts the frames left and
		// is -1 when idle.
		if (home != 0)
		{
			x = 0;
			y = 0;
		}
		app.btl_chr_move_req_pos[idx][0] = (short)x;
		app.btl_chr_move_req_pos[idx][1] = (short)y;
		app.btl_chr_move_req_mode[idx][0] = (sbyte)(frames < 1 ? 1 : frames);
		app.btl_chr_move_req_mode[idx][1] = (sbyte)home;
		app.btl_chr_move_req_mode[idx][2] = (sbyte)flag;
		app.btl_chr_move_req_mode[idx][3] = (sbyte)flag2;
	}

	private void chr_move_set(GameLib app)
	{
		for (int i = 0; i < app.btl_chr_max; i++)
		{
			int left = app.btl_chr_move_req_mode[i][0];
			if (left <= 0)
			{
				continue;
			}
			app.btl_chr_move_x[i] += (short)((app.btl_chr_move_req_pos[i][0] - app.btl_chr_move_x[i]) / left);
			app.btl_chr_move_y[i] += (short)((app.btl_chr_move_req_pos[i][1] - app.btl_chr_move_y[i]) / left);
			app.btl_chr_move_req_mode[i][0]--;
			if (app.btl_chr_move_req_mode[i][0] == 0)
			{
				app.btl_chr_move_x[i] = app.btl_chr_move_req_pos[i][0];
				app.btl_chr_move_y[i] = app.btl_chr_move_req_pos[i][1];
				app.btl_chr_move_req_mode[i][0] = -1;
			}
		}
	}

	private void btl_chr_alpha_req_set(GameLib app, int idx, int alpha, int frames, int wait)
	{
		// Row: fighter, target alpha in percent, frames, wait; -1 in column 0 marks a free row.
		int i = btl_req_free_get(app.btl_chr_alpha_req);
		if (i < 0)
		{
			return;
		}
		app.btl_chr_alpha_req[i, 0] = (short)idx;
		app.btl_chr_alpha_req[i, 1] = (short)alpha;
		app.btl_chr_alpha_req[i, 2] = (short)(frames < 1 ? 1 : frames);
		app.btl_chr_alpha_req[i, 3] = (short)wait;
	}

	// the first free row (-1 in column 0) of a request table, -1 when all 30 are taken
	int btl_req_free_get(short[,] req)
	{
		for (int i = 0; i < req.GetLength(0); i++)
		{
			if (req[i, 0] == -1)
			{
				return i;
			}
		}
		return -1;
	}

	// the object slot of a fighter: party models by character number, enemies from 8
	int btl_obj_idx(GameLib app, int idx)
	{
		return idx < app.btl_ply_max ? app.scr_hensu[269 + idx] : 8 + idx - app.btl_ply_max;
	}

	private void btl_chr_alpha_req_chk(GameLib app)
	{
		// Each frame a request closes 1/frames of the gap to its target.
		for (int i = 0; i < 30; i++)
		{
			int idx = app.btl_chr_alpha_req[i, 0];
			if (idx == -1)
			{
				continue;
			}
			if (app.btl_chr_alpha_req[i, 3] > 0)
			{
				app.btl_chr_alpha_req[i, 3]--;
				continue;
			}
			float a = app.btl_chr_alpha_now[idx];
			a += (app.btl_chr_alpha_req[i, 1] / 100f - a) / app.btl_chr_alpha_req[i, 2];
			app.btl_chr_alpha_req[i, 2]--;
			if (app.btl_chr_alpha_req[i, 2] <= 0)
			{
				a = app.btl_chr_alpha_req[i, 1] / 100f;
				app.btl_chr_alpha_req[i, 0] = -1;
			}
			app.btl_chr_alpha[idx] = (short)(a * 100 + 0.5f);
			g3d_col_set_chr(app, idx, app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2], a, 0);
		}
	}

	private void btl_chr_color_req_set(GameLib app, int idx, int r, int g, int b, int frames, int wait)
	{
		// Row: fighter, r, g, b (0..255), frames, wait
		int i = btl_req_free_get(app.btl_chr_color_req);
		if (i < 0)
		{
			return;
		}
		app.btl_chr_color_req[i, 0] = (short)idx;
		app.btl_chr_color_req[i, 1] = (short)r;
		app.btl_chr_color_req[i, 2] = (short)g;
		app.btl_chr_color_req[i, 3] = (short)b;
		app.btl_chr_color_req[i, 4] = (short)(frames < 1 ? 1 : frames);
		app.btl_chr_color_req[i, 5] = (short)wait;
	}

	private void btl_chr_color_req_chk(GameLib app)
	{
		for (int i = 0; i < 30; i++)
		{
			int idx = app.btl_chr_color_req[i, 0];
			if (idx == -1)
			{
				continue;
			}
			if (app.btl_chr_color_req[i, 5] > 0)
			{
				app.btl_chr_color_req[i, 5]--;
				continue;
			}
			for (int c = 0; c < 3; c++)
			{
				app.btl_chr_col[idx, c] += (app.btl_chr_color_req[i, 1 + c] / 255f - app.btl_chr_col[idx, c]) / app.btl_chr_color_req[i, 4];
			}
			app.btl_chr_color_req[i, 4]--;
			if (app.btl_chr_color_req[i, 4] <= 0)
			{
				app.btl_chr_color_req[i, 0] = -1;
			}
			g3d_col_set_chr(app, idx, app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2], app.btl_chr_alpha_now[idx], 0);
		}
	}

	private void btl_chr_trans_req_set(GameLib app, int idx, Vector3 pos, float fov, int frames, int wait)
	{
		// Row: object (a fighter, or KEY_DIR_10 for the camera), frames, wait; the target
		// position is kept in btl_chr_trans_reqf[row, 1] and, for the camera, the field of view
		// in btl_chr_trans_reqf[row, 0].x.
		int i = btl_req_free_get(app.btl_chr_trans_req);
		if (i < 0)
		{
			return;
		}
		app.btl_chr_trans_req[i, 0] = (short)idx;
		app.btl_chr_trans_req[i, 1] = (short)(frames < 1 ? 1 : frames);
		app.btl_chr_trans_req[i, 2] = (short)wait;
		app.btl_chr_trans_reqf[i, 0] = new Vector3(fov, 0f, 0f);
		app.btl_chr_trans_reqf[i, 1] = pos;
	}

	private void btl_chr_trans_req_chk(GameLib app)
	{
		for (int i = 0; i < 30; i++)
		{
			int idx = app.btl_chr_trans_req[i, 0];
			if (idx == -1)
			{
				continue;
			}
			if (app.btl_chr_trans_req[i, 2] > 0)
			{
				app.btl_chr_trans_req[i, 2]--;
				continue;
			}
			float t = 1f / app.btl_chr_trans_req[i, 1];
			if (idx == KEY_DIR_10)
			{
				_cam = Vector3.Lerp(_cam, app.btl_chr_trans_reqf[i, 1], t);
				field_of_view = Mathf.Lerp(field_of_view, app.btl_chr_trans_reqf[i, 0].x, t);
			}
			else if (GSYS.cobj_data_obj[btl_obj_idx(app, idx)] != null)
			{
				Transform tf = GSYS.cobj_data_obj[btl_obj_idx(app, idx)].transform;
				tf.position = Vector3.Lerp(tf.position, app.btl_chr_trans_reqf[i, 1], t);
			}
			app.btl_chr_trans_req[i, 1]--;
			if (app.btl_chr_trans_req[i, 1] <= 0)
			{
				app.btl_chr_trans_req[i, 0] = -1;
			}
		}
	}

	private void btl_chr_rotate_req_set(GameLib app, int idx, Vector3 rot, int frames, int wait)
	{
		btl_chr_rotate_req_set2(app, idx, Quaternion.Euler(rot), frames, wait);
	}

	private void btl_chr_rotate_req_set2(GameLib app, int idx, Quaternion rot, int frames, int wait)
	{
		// Row: object (a fighter, or KEY_DIR_10 for the camera), frames, wait; the target
		// rotation is kept in btl_chr_rotate_reqf[row, 1].
		int i = btl_req_free_get(app.btl_chr_rotate_req);
		if (i < 0)
		{
			return;
		}
		app.btl_chr_rotate_req[i, 0] = (short)idx;
		app.btl_chr_rotate_req[i, 1] = (short)(frames < 1 ? 1 : frames);
		app.btl_chr_rotate_req[i, 2] = (short)wait;
		app.btl_chr_rotate_reqf[i, 0] = Quaternion.identity;
		app.btl_chr_rotate_reqf[i, 1] = rot;
	}

	private void btl_chr_rotate_req_chk(GameLib app)
	{
		for (int i = 0; i < 30; i++)
		{
			int idx = app.btl_chr_rotate_req[i, 0];
			if (idx == -1)
			{
				continue;
			}
			if (app.btl_chr_rotate_req[i, 2] > 0)
			{
				app.btl_chr_rotate_req[i, 2]--;
				continue;
			}
			float t = 1f / app.btl_chr_rotate_req[i, 1];
			if (idx == KEY_DIR_10)
			{
				_rot = Quaternion.Lerp(_rot, app.btl_chr_rotate_reqf[i, 1], t);
			}
			else if (GSYS.cobj_data_obj[btl_obj_idx(app, idx)] != null)
			{
				Transform tf = GSYS.cobj_data_obj[btl_obj_idx(app, idx)].transform;
				tf.rotation = Quaternion.Lerp(tf.rotation, app.btl_chr_rotate_reqf[i, 1], t);
			}
			app.btl_chr_rotate_req[i, 1]--;
			if (app.btl_chr_rotate_req[i, 1] <= 0)
			{
				app.btl_chr_rotate_req[i, 0] = -1;
			}
		}
	}

	private void btl_chr_scale_req_set(GameLib app, int idx, int scale, int frames, int wait)
	{
		// Row: fighter, target scale in percent, frames, wait
		int i = btl_req_free_get(app.btl_chr_scale_req);
		if (i < 0)
		{
			return;
		}
		app.btl_chr_scale_req[i, 0] = (short)idx;
		app.btl_chr_scale_req[i, 1] = (short)scale;
		app.btl_chr_scale_req[i, 2] = (short)(frames < 1 ? 1 : frames);
		app.btl_chr_scale_req[i, 3] = (short)wait;
	}

	private void btl_chr_scale_req_chk(GameLib app)
	{
		for (int i = 0; i < 30; i++)
		{
			int idx = app.btl_chr_scale_req[i, 0];
			if (idx == -1)
			{
				continue;
			}
			if (app.btl_chr_scale_req[i, 3] > 0)
			{
				app.btl_chr_scale_req[i, 3]--;
				continue;
			}
			for (int c = 0; c < 3; c++)
			{
				app.btl_chr_scale[idx, c] += (app.btl_chr_scale_req[i, 1] / 100f - app.btl_chr_scale[idx, c]) / app.btl_chr_scale_req[i, 2];
			}
			app.btl_chr_scale_req[i, 2]--;
			if (app.btl_chr_scale_req[i, 2] <= 0)
			{
				app.btl_chr_scale_req[i, 0] = -1;
			}
			M_postScale(btl_obj_idx(app, idx), app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
		}
	}

	private void btl_stat_flg_set(GameLib app, int idx, int flg, int mode)
	{
		// mode 0 sets the bits, 1 clears them
		if (mode == 0)
		{
			app.btl_chr_stat[idx] |= flg;
		}
		else
		{
			app.btl_chr_stat[idx] &= ~flg;
		}
	}

	private void btl_chr_flg_set(GameLib app, int idx, int flg)
	{
		app.btl_chr_flg[idx] |= flg;
	}

	private void btl_chr_flg_set2(GameLib app, int idx, int flg)
	{
		app.btl_chr_flg2[idx] |= flg;
	}

	private int area_chr_chk(GameLib app, int area, int mode)
	{
		// 0 when nobody stands in the enemy area
		if (area >= 10)
		{
			area = 10;
		}
		return btl_area_tbl[area] == -1 ? 0 : 1;
	}

	// [enemy area 4..10] fighter standing there, -1 for none (10 is the centre of a lone enemy)
	short[] btl_area_tbl = new short[11];

	private int area_emy_idx_get(GameLib app, int area)
	{
		// Areas below 4 are the party's slots.
		if (area < 4)
		{
			return area < app.btl_ply_max ? area : -1;
		}
		if (area >= 10)
		{
			area = 10;
		}
		return btl_area_tbl[area];
	}

	private void area_emy_idx_set(GameLib app, int area, int idx, int size_type)
	{
		// An enemy of size 2 or 4 in the front row also takes the area behind it.
		area_data_del(app, idx);
		if (area >= 10)
		{
			area = 10;
		}
		btl_area_tbl[area] = (short)idx;
		if ((size_type == 2 || size_type == 4) && area < 7)
		{
			btl_area_tbl[area + 3] = (short)idx;
		}
	}

	private void area_data_del(GameLib app, int idx)
	{
		// idx -1 empties every area
		for (int i = 0; i < btl_area_tbl.Length; i++)
		{
			if (idx == -1 || btl_area_tbl[i] == idx)
			{
				btl_area_tbl[i] = -1;
			}
		}
	}

	private int area_free_chk(GameLib app, int size_type, int emy_num)
	{
		// The placement in phase 76 looks for 4 or 6 (with the area behind for sizes 2 and 4),
		// and for other enemies also 7 or 9; 1 when such an area is still free.
		int[] front = { 4, 6 };
		int[] any = { 4, 6, 7, 9 };
		if (size_type == 2 || size_type == 4)
		{
			foreach (int a in front)
			{
				if (btl_area_tbl[a] == -1 && btl_area_tbl[a + 3] == -1)
				{
					return 1;
				}
			}
			return 0;
		}
		foreach (int a in (size_type == 1 ? front : any))
		{
			if (btl_area_tbl[a] == -1)
			{
				return 1;
			}
		}
		return 0;
	}

	private int living_chr_get(GameLib app, int side)
	{
		// Side 0 counts the party (0 .. btl_ply_max - 1), side 1 the enemies after it.
		int i;
		int num = 0;
		int start = 0;
		int end = app.btl_ply_max;
		if (side != 0)
		{
			start = app.btl_ply_max;
			end = app.btl_chr_max;
		}
		for (i = start; i < end; i++)
		{
			if (app.btl_chr_hp[i] > 0)
			{
				num++;
			}
		}
		return num;
	}

	private void skl_target_set(GameLib app, int tag, int range)
	{
		// Fills btl_tag_set_tbl from the chosen fighter and the range code of the skill or item:
		// 2 the user, 7 the chosen enemy's column, 10 the chosen fighter's row, 0, 4, 5, 6, 8, 11
		// and 13 the chosen fighter alone, any other code everyone on the chosen fighter's side.
		int i;
		int st = tag < app.btl_ply_max ? 0 : app.btl_ply_max;
		int ed = tag < app.btl_ply_max ? app.btl_ply_max : app.btl_chr_max;
		switch (range)
		{
			case 2:
				btl_target_set(app, app.btl_act_que_tbl[0]);
				return;
			case 0:
			case 4:
			case 5:
			case 6:
			case 8:
			case 11:
			case 13:
				btl_target_set(app, tag);
				return;
		}
		for (i = st; i < ed; i++)
		{
			if (i != tag && zen_tag_chk(app, i) == 0)
			{
				continue;
			}
			if (range == 7 && (tag < app.btl_ply_max ? i != tag : (app.btl_chr_area[i] - 4) % 3 != (app.btl_chr_area[tag] - 4) % 3))
			{
				continue;
			}
			if (range == 10 && app.btl_chr_pos[i] != app.btl_chr_pos[tag])
			{
				continue;
			}
			btl_target_set(app, i);
		}
	}

	private int btl_chr_kabau_get(GameLib app, int target)
	{
		// No fighter here has a trait that covers an ally, so nobody steps in.
		return -1;
	}

	private void kabau_set(GameLib app, int target, int kabau_idx)
	{
		// The covering ally steps in front of the one it covers and says so.
		app.btl_chr_move_x[kabau_idx] = (short)(app.btl_chr_cen_x[target] - app.btl_chr_cen_x[kabau_idx]);
		app.btl_chr_move_y[kabau_idx] = (short)(app.btl_chr_cen_y[target] - app.btl_chr_cen_y[kabau_idx]);
		chr_move_req(app, kabau_idx, 0, 0, kabau_idx + 1, 8, 0, 0);
		if (japan)
		{
			btl_msg_log_set(app, get_chr_name(app, app.scr_hensu[269 + kabau_idx]), "がかばった！", KEY_DIR_8);
		}
		else
		{
			btl_msg_log_set(app, get_chr_name(app, app.scr_hensu[269 + kabau_idx]), " covers!", KEY_DIR_8);
		}
	}

	private void revival_set(GameLib app, int idx, int hp_rate)
	{
		// Brings a fallen fighter back with hp_rate percent of its maximum HP (at least 1) at the
		// end of the action queue, in its wait pose and fully shown.
		int hp = app.btl_chr_hp_max[idx] * hp_rate / 100;
		if (hp < 1)
		{
			hp = 1;
		}
		if (app.btl_chr_hp[idx] > 0)
		{
			return;
		}
		app.btl_chr_flg[idx] &= ~(0x80000 | 0x20);
		app.btl_chr_death--;
		app.btl_act_que_tbl[app.btl_chr_max - app.btl_chr_death - 1] = (short)idx;
		app.btl_act_que_time_cnt[idx] = 0;
		dam_draw_req(app, idx, hp, 0, KEY_DIR_8, 0);
		app.btl_chr_hp[idx] = app.btl_chr_hp_write[idx] = 1;
		if (idx < app.btl_ply_max)
		{
			app.btl_ply_death--;
			app.scr_hensu[394 + app.scr_hensu[269 + idx]] = 1;
			btl_animation_req(app.scr_hensu[269 + idx], 1, 0.05f, 1);
		}
		else
		{
			app.btl_mst_max++;
			area_emy_idx_set(app, app.btl_chr_area[idx], idx, app.btl_chr_size[idx]);
			btl_emy_animation_req(idx - app.btl_ply_max, 1, 0.05f, 1);
		}
		btl_chr_alpha_req_set(app, idx, 100, 10, 0);
	}

	private void dcount_dat_set(GameLib app, int idx, int count)
	{
		btl_chr_dcount[idx] = (sbyte)count;
	}

	// death countdown per fighter
	sbyte[] btl_chr_dcount = new sbyte[12];

	private int damage_counter_stop(GameLib app, int damage, int mode)
	{
		// Damage and healing are held to five figures either way.
		if (damage > 9999)
		{
			damage = 9999;
		}
		else if (damage < -9999)
		{
			damage = -9999;
		}
		return damage;
	}

	private int add_para_hosei_dam_get(GameLib app, int use_idx, int target_idx, int damage, int mode)
	{
		// The raise/lower percentages of the user's attack (mode 0) or magic (mode 1) and of the
		// target's defence or magic defence scale the damage.
		int up;
		int down;
		if (mode == 0)
		{
			up = 100 + app.btl_chr_add_str[use_idx] + app.btl_chr_add_str2[use_idx];
			down = 100 + app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx];
		}
		else
		{
			up = 100 + app.btl_chr_add_mnd[use_idx] + app.btl_chr_add_mnd2[use_idx];
			down = 100 + app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx];
		}
		if (up < 1)
		{
			up = 1;
		}
		if (down < 1)
		{
			down = 1;
		}
		return damage * up / down;
	}

	private int damage_bunkai_set(GameLib app, int req_idx, int damage)
	{
		// Splits the number into its digits, highest first, for the per-digit pop of
		// btl_kazu_ani_draw; the count of digits is returned.
		int keta = kazu_keta_get(app, damage);
		int num = damage < 0 ? -damage : damage;
		int i;
		if (keta > 6)
		{
			keta = 6;
		}
		for (i = keta - 1; i >= 0; i--)
		{
			app.btl_dam_moji[req_idx][i][0] = (sbyte)(num % 10);
			app.btl_dam_moji[req_idx][i][1] = (sbyte)i;
			app.btl_dam_moji[req_idx][i][2] = 0;
			num /= 10;
		}
		return keta;
	}

	private int btl_nor_atk_efe_set(GameLib app, int idx, int target)
	{
		// The hit spark (effect 1) on the target, flying from the attacker; the effect slot is
		// returned.
		int[] pos = new int[3];
		efe_pos_set(app, target - 1, 0, pos);
		return effect_request(1, pos[0], pos[1], pos[2], target, app.atk_btl_wait, btl_efe_size_get(app, target - 1), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, target - 1));
	}

	private int now_get_skill_max(GameLib app, int idx)
	{
		// Skills learned this battle fill btl_get_skill[idx] from the front; 0 is a free entry.
		int i = 0;
		while (i < app.btl_get_skill[idx].Length && app.btl_get_skill[idx][i] != 0)
		{
			i++;
		}
		return i;
	}

	private int skill_use_chk(GameLib app, int chr, int skill, int sp, int mode)
	{
		// 0 when character chr can use skill with sp points: 1 for too few points, 2 for a skill
		// that does nothing here. The field (mode 0) carries out only heals, cures and the field
		// effects 117 and 133; in battle (mode 1) passive skills (types 12..17) are not used.
		short[] dat = skill_data_tbl[skill];
		if (ace_shouhi_sp_get(app, btl_narabi_idx_get(app, chr), dat[0], skill) > sp)
		{
			return 1;
		}
		if (mode == 0)
		{
			if (dat[2] != 9 && dat[8] != KEY_DIR_5 && dat[8] != KEY_DIR_6 && dat[9] != KEY_DIR_5 && dat[9] != KEY_DIR_6
				&& dat[8] != 133 && dat[8] != 117 && dat[9] != 117)
			{
				return 2;
			}
		}
		else if (dat[2] >= 12 && dat[2] <= 17)
		{
			return 2;
		}
		return 0;
	}

	private void use_skill_list_set(GameLib app, int zoku, int chr, int mode)
	{
		// The skills chr has learned (bit skill + 1 of the 15 words at 602 + chr * 15) into
		// have_item_list. Modes 0..2 (menu, battle, status) list magic, zoku bit 0 white 0..18,
		// bit 1 black 19..37, bit 2 mix 38..54. Mode 3 lists weapon skills 55..114, zoku bit n the
		// n-th family (4 ranks each) of a weapon type; -1 takes every group.
		int i;
		int grp;
		int start = 0;
		int end = KEY_DIR_ALL;
		if (mode == 3)
		{
			start = KEY_DIR_ALL;
			end = 115;
		}
		app.have_item_list_max = 0;
		for (i = start; i < end; i++)
		{
			if (mode == 3)
			{
				grp = (i - KEY_DIR_ALL) / 4 % 3;
			}
			else
			{
				grp = skill_zoku_get(i);
			}
			if ((zoku & (1 << grp)) != 0 && sint_bit_get(app, app.scr_hensu, 602 + chr * 15, 15, i + 1) != 0)
			{
				app.have_item_list[app.have_item_list_max++] = (short)i;
			}
		}
	}

	// Play record counters (shown by menu_rireki_draw): 1009 and 1012 keep the highest value, 1105
	// counts in one slot, the others count in two slots (sint); all stop at their display limit.
	private void Update_Counter(GameLib app, int hensu_idx, int value)
	{
		switch (hensu_idx)
		{
			case 1009:
			case 1012:
				if (value > app.scr_hensu[hensu_idx])
				{
					app.scr_hensu[hensu_idx] = (short)System.Math.Min(value, 9999);
				}
				break;
			case 1105:
				app.scr_hensu[hensu_idx] = (short)System.Math.Min(app.scr_hensu[hensu_idx] + value, 9999);
				break;
			default:
				sint_set(app, app.scr_hensu, hensu_idx, (int)System.Math.Min((long)sint_get(app, app.scr_hensu, hensu_idx) + value, 99999999L));
				break;
		}
	}

	private int kazu_keta_get(GameLib app, int num)
	{
		int keta = 1;
		if (num < 0)
		{
			num = -num;
		}
		while (num >= 10)
		{
			num /= 10;
			keta++;
		}
		return keta;
	}
}
