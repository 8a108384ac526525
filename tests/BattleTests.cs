using System;
using UnityEngine;
using Xunit;

// J20 battle and J21 game over, from an encounter set up on the title screen.
public class BattleTests
{
	// a party of `members` at level 1 with the given stats, on the title screen's game
	static void party(gameSystem.GameLib app, int members, int hp, int atk, int def, int spd)
	{
		for (int i = 0; i < 6; i++) app.scr_hensu[269 + i] = (short)(i < members ? i : -1);
		for (int c = 0; c < 8; c++)
		{
			app.scr_hensu[402 + c] = app.scr_hensu[394 + c] = (short)hp;
			app.scr_hensu[418 + c] = app.scr_hensu[410 + c] = 30;
			app.scr_hensu[474 + c] = (short)atk;
			app.scr_hensu[490 + c] = (short)def;
			app.scr_hensu[498 + c] = 20;
			app.scr_hensu[506 + c] = (short)spd;
			app.scr_hensu[514 + c] = app.scr_hensu[522 + c] = app.scr_hensu[530 + c] = app.scr_hensu[466 + c] = -1;
			app.scr_hensu[738 + c] = 0;
			// experience still needed for the next level
			app.scr_hensu[746 + c * 2] = 1000;
			app.scr_hensu[747 + c * 2] = 0;
			app.scr_hensu[872 + c * 3] = app.scr_hensu[873 + c * 3] = app.scr_hensu[874 + c * 3] = -1;
		}
		app.sys_save[gameSystem.KEY_DIR_31] = (sbyte)members;
	}

	// an encounter with group `grp`, as the field's encounter effect ends it
	public static Run battle(int grp, int members = 1, int hp = 300, int atk = 40, int def = 10, int spd = 20)
	{
		Run run = Run.at_title();
		gameSystem.GameLib app = run.app;
		party(app, members, hp, atk, def, spd);
		app.map_cel_size = 60;
		encounter(run, grp, members);
		return run;
	}

	// what phase 32 does for a battle with group `grp` (its route reset is the field's): the retry
	// snapshot and the party models
	static void encounter(Run run, int grp, int members)
	{
		gameSystem.GameLib app = run.app;
		app.scr_hensu[317] = (short)grp;
		app.scr_btl_field = 1;
		Run.call(run.host.game, "btl_retry_data_init", app);
		for (int i = 0; i < members; i++)
		{
			if (gameSystem.GSYS.cobj_data_obj[i] == null) gameSystem.GSYS.fbx_data_read(i, "cha/cha0" + i);
		}
		app.gamPha = gameSystem.KEY_DIR_MOVE;
	}

	static void frame(Run run) => run.host.frame();

	internal static void until(Run run, Func<bool> cond, int limit = 600)
	{
		for (int i = 0; i < limit && !cond(); i++) frame(run);
		Assert.Empty(StandIn.exceptions);
		Assert.True(cond(), "not reached in " + limit + " frames; phase " + run.app.gamPha + "/" + run.app.btl_pha + ", text: " + run.host.text() + ", buttons: " + run.host.buttons());
	}

	// taps the centre of button slot once it is on screen
	internal static void tap(Run run, int slot)
	{
		frame(run);
		frame(run);
		until(run, () => (" " + run.host.buttons()).Contains(" " + slot + "["));
		string b = (" " + run.host.buttons()).Split(" " + slot + "[")[1].Split("]")[0];
		string[] r = b.Split(",");
		run.host.tap(int.Parse(r[0]) + int.Parse(r[2]) / 2, int.Parse(r[1]) + int.Parse(r[3]) / 2);
		frame(run);
	}

	// Taps slot until cond holds. A button that takes the place of the one just tapped, under the
	// same slot, may miss the first tap (the touch layer still holds the old press), as on the
	// device, where one taps again.
	static void tap_until(Run run, int slot, Func<bool> cond)
	{
		for (int i = 0; i < 3 && !cond(); i++)
		{
			tap(run, slot);
			frame(run);
		}
		Assert.True(cond(), "tapping " + slot + " did not work; phase " + run.app.gamPha + "/" + run.app.btl_pha + ", buttons: " + run.host.buttons());
	}

	// the damage or healing (negative: damage) queued on fighter idx by the action now playing
	static int queued(gameSystem.GameLib app, int idx)
	{
		int sum = 0;
		for (int i = 0; i < app.dam_req_idx_max; i++) if (app.req_dam_tbl[i][0] == idx) sum += app.req_dam_tbl_num[i];
		return sum;
	}

	// the party's turn: ATTACK, then the enemy chosen first
	static void attack(Run run)
	{
		until(run, () => run.app.gamPha == gameSystem.KEY_DIR_22 ? run.app.btl_pha == 1 || run.app.btl_pha == 19 : run.app.gamPha == gameSystem.KEY_DIR_27 || run.app.gamPha == 71, 2000);
		if (run.app.btl_pha != 1) return;
		tap_until(run, 12, () => run.app.btl_pha == 7);
		tap_until(run, 12, () => run.app.btl_pha != 7);
	}

	static object call(Run run, string name, params object[] args) => Run.call(run.host.game, name, args);

	static int sint(Run run, int idx) => (int)call(run, "sint_get", run.app, run.app.scr_hensu, idx);

	// row n of this game's skill table
	static short[] skill(Run run, int n) => ((short[][])typeof(gameSystem).GetField("skill_data_tbl", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(run.host.game))[n];

	[Fact]
	public void attack_lowers_the_enemy_hp_by_the_damage_dealt()
	{
		using (Run run = battle(0, atk: 20))
		{
			gameSystem.GameLib app = run.app;
			until(run, () => app.btl_pha == 1, 1000);
			Assert.Contains("ATTACK", run.host.text());
			tap(run, 12);
			Assert.Equal(7, app.btl_pha);
			tap(run, 12);
			until(run, () => app.btl_pha == gameSystem.KEY_DIR_20);
			int tag = app.btl_tag_set_tbl[0];
			int hp = app.btl_chr_hp[tag];
			int dam = queued(app, tag);
			Assert.True(tag >= app.btl_ply_max && dam < 0);
			until(run, () => app.btl_pha != gameSystem.KEY_DIR_20);
			Assert.Equal(Math.Max(0, hp + dam), app.btl_chr_hp[tag]);
		}
	}

	[Fact]
	public void enemies_attack_the_party_by_their_pattern()
	{
		using (Run run = battle(0, atk: 1, spd: 1))
		{
			gameSystem.GameLib app = run.app;
			until(run, () => app.btl_pha == 4 && app.btl_act_que_tbl[0] >= app.btl_ply_max, 1000);
			// the Bat's pattern takes its Dark Breath three times in ten, else both attack
			until(run, () => run.host.text().Contains(" attacks!") || run.host.text().Contains(": Dark Breath"));
			until(run, () => app.btl_pha == gameSystem.KEY_DIR_20);
			int dam = queued(app, 0);
			Assert.True(dam < 0);
			until(run, () => app.btl_pha != gameSystem.KEY_DIR_20);
			Assert.Equal(300 + dam, app.btl_chr_hp[0]);
			Assert.Equal(300 + dam, app.scr_hensu[394]);
		}
	}

	[Fact]
	public void winning_gives_experience_and_money_and_returns_to_the_map()
	{
		using (Run run = battle(0, atk: 200, spd: 90))
		{
			gameSystem.GameLib app = run.app;
			int gold = sint(run, 308);
			int exp = sint(run, 808);
			app.scr_hensu[746] = 10;	// 10 more experience to level 2
			for (int i = 0; i < 20 && app.btl_pha != 19; i++) attack(run);
			Assert.Equal(19, app.btl_pha);
			// Blob: 12 experience and 8 gold, Bat: 15 and 10; gold is paid at 120 %
			Assert.Equal(27, app.btl_get_exp);
			Assert.Equal(9 + 12, app.btl_get_gold);
			// with the overkill bonus
			Assert.Equal(gold + 21 + app.btl_get_gold_bonus, sint(run, 308));
			Assert.Equal(exp + 27 + app.btl_get_exp_bonus, sint(run, 808));
			// the play record: Battles Fought, Gold Earned
			Assert.Equal(1, sint(run, 1085));
			Assert.Equal(21 + app.btl_get_gold_bonus, sint(run, 1003));
			until(run, () => run.host.text().Contains("Result"));
			// the level rises on the result screen, with the stats of the next level
			until(run, () => app.scr_hensu[738] == 1);
			Assert.Equal(app.btl_chr_hp_max[0], app.scr_hensu[394]);
			tap(run, 12);
			until(run, () => app.gamPha == 71);
		}
	}

	[Fact]
	public void a_new_easy_party_beats_a_pair_of_whisper_field_monsters()
	{
		using (Run run = Run.new_game())
		{
			gameSystem.GameLib app = run.app;
			encounter(run, 0, 1);	// the group of two Blobs or Bats
			until(run, () => app.btl_pha == 1, 1000);
			Assert.Equal(2, app.btl_emy_max);
			for (int i = 0; i < 10 && app.btl_pha != 19; i++) attack(run);
			Assert.Equal(19, app.btl_pha);
			Assert.True(app.btl_chr_hp[0] > 0);
		}
	}

	[Fact]
	public void a_skill_costs_its_points_and_takes_effect()
	{
		using (Run run = battle(0, hp: 300, spd: 90))
		{
			gameSystem.GameLib app = run.app;
			// member 0 knows Heal (skill 0: 4 SP, heals 150 % of magic) and has white magic
			call(run, "sint_bit_set", app, app.scr_hensu, 602, 15, 0 + 1, 1);
			app.scr_hensu[872] = 0;
			until(run, () => app.btl_pha == 1, 1000);
			app.btl_chr_hp[0] = app.btl_chr_hp_write[0] = 100;
			tap(run, 13);	// SKILL
			until(run, () => run.host.text().Contains("Heal"));
			tap_until(run, 12, () => app.btl_pha == 6);	// its first row
			tap_until(run, 12, () => app.btl_pha != 6);	// on member 0
			until(run, () => app.btl_pha == gameSystem.KEY_DIR_20);
			Assert.Equal(26, app.btl_chr_sp[0]);
			Assert.Equal(26, app.scr_hensu[410]);
			int heal = queued(app, 0);
			Assert.Equal(30, heal);	// magic 20 x 150 %
			until(run, () => app.btl_pha != gameSystem.KEY_DIR_20);
			Assert.Equal(130, app.btl_chr_hp[0]);
		}
	}

	[Fact]
	public void an_item_heals_and_is_used_up()
	{
		using (Run run = battle(0, hp: 300, spd: 90))
		{
			gameSystem.GameLib app = run.app;
			app.scr_flg[660 + 0] = 2;	// two Potions (HP +100)
			until(run, () => app.btl_pha == 1, 1000);
			app.btl_chr_hp[0] = app.btl_chr_hp_write[0] = 150;
			tap(run, 14);	// ITEM
			until(run, () => run.host.text().Contains("Potion"));
			tap_until(run, 12, () => app.btl_pha == 6);
			tap_until(run, 12, () => app.btl_pha != 6);
			until(run, () => app.btl_pha == gameSystem.KEY_DIR_20);
			Assert.Equal(1, app.scr_flg[660]);
			until(run, () => app.btl_pha != gameSystem.KEY_DIR_20);
			Assert.Equal(250, app.btl_chr_hp[0]);
			Assert.Equal(250, app.scr_hensu[394]);
		}
	}

	[Theory]
	[InlineData(1, 1)]	// Preemptive Attack!: the party acts first
	[InlineData(2, 4)]	// Taken by Surprise!: the enemies act first
	public void a_preemptive_or_surprise_opening_goes_on_to_the_first_turn(int mode, int pha)
	{
		using (Run run = battle(0))
		{
			gameSystem.GameLib app = run.app;
			until(run, () => app.gamPha == gameSystem.KEY_DIR_22);
			call(run, "btl_que_tbl_set", app, mode);	// as the opening's roll sets it
			until(run, () => app.btl_pha == pha, 1000);
			Assert.Equal(mode == 1, app.btl_act_que_tbl[0] < app.btl_ply_max);
		}
	}

	[Fact]
	public void escape_leaves_the_battle()
	{
		using (Run run = battle(0))
		{
			gameSystem.GameLib app = run.app;
			until(run, () => app.btl_pha == 1, 1000);
			tap(run, 16);
			until(run, () => app.btl_pha == 16);
			Assert.Contains("ran away", run.host.text());
			until(run, () => app.gamPha == 71);
			Assert.Equal(0, app.btl_get_exp);
		}
	}

	[Fact]
	public void auto_battle_plays_the_turns_by_itself()
	{
		using (Run run = battle(0, atk: 200, spd: 90))
		{
			gameSystem.GameLib app = run.app;
			until(run, () => app.btl_pha == 1, 1000);
			// the right soft key, "Auto"
			tap(run, 9);
			Assert.True(app.btl_auto_flg);
			until(run, () => app.btl_pha == 19 || app.btl_pha == 1, 2000);
			Assert.Equal(19, app.btl_pha);
		}
	}

	[Fact]
	public void a_fallen_party_gets_game_over_where_retry_restarts_the_battle_and_title_leaves()
	{
		using (Run run = battle(0, hp: 5, atk: 5))
		{
			gameSystem.GameLib app = run.app;
			// the party guards until it falls
			until(run, () => { if (app.btl_pha == 1 && run.host.buttons().Contains("15[")) tap(run, 15); return app.gamPha == gameSystem.KEY_DIR_27 && run.host.buttons().Contains("13["); }, 2000);
			Assert.Contains("Game Over", run.host.text());
			Assert.Contains("Continue from start of battle", run.host.text());
			// the first tap picks the row, the second confirms it
			tap(run, 13);
			tap(run, 13);
			until(run, () => app.gamPha == gameSystem.KEY_DIR_22 && app.btl_pha == 0);
			Assert.Equal(1, app.btl_retry_flg);
			Assert.Equal(5, app.btl_chr_hp[0]);
			Assert.Equal(3, app.btl_chr_max);
			until(run, () => { if (app.btl_pha == 1 && run.host.buttons().Contains("15[")) tap(run, 15); return app.gamPha == gameSystem.KEY_DIR_27 && run.host.buttons().Contains("14["); }, 2000);
			tap(run, 14);
			tap(run, 14);
			until(run, () => app.gamPha == 7);
		}
	}

	// ---- rules

	// a battle under way with its two enemies (1 and 2), waiting for the party's command
	static Run at_command(int atk = 20, int def = 10)
	{
		Run run = battle(0, atk: atk, def: def, spd: 90);
		until(run, () => run.app.btl_pha == 1, 1000);
		return run;
	}

	[Fact]
	public void damage_is_attack_squared_over_defence_within_a_tenth()
	{
		using (Run run = at_command())
		{
			gameSystem.GameLib app = run.app;
			app.btl_com_dat = 1;
			app.skillIdxSta = 0;
			for (int i = 0; i < 50; i++)
			{
				// party member 0 (attack 20) on an enemy of defence 10: 40 +- 4
				app.btl_chr_def[1] = 10;
				int d = (int)call(run, "btl_damage_get", app, 0, 1, 0);
				Assert.InRange(d, 36, 44);
				// enemy 1 (attack 20) on the party member (defence 10, guarding halves):
				// 40 +- 4, less a fifth of the defence
				app.btl_chr_str[1] = 20;
				d = (int)call(run, "btl_damage_get", app, 1, 0, 0);
				Assert.InRange(d, 34, 42);
				app.btl_chr_flg[0] |= 1;
				d = (int)call(run, "btl_damage_get", app, 1, 0, 0);
				Assert.InRange(d, 17, 21);
				app.btl_chr_flg[0] &= ~1;
			}
		}
	}

	[Fact]
	public void turns_come_as_often_as_agility()
	{
		using (Run run = at_command())
		{
			gameSystem.GameLib app = run.app;
			// three fighters of agility 30, 20 and 10 take 60 turns: 30, 20 and 10 of them
			app.btl_chr_agl[0] = 30;
			app.btl_chr_agl[1] = 20;
			app.btl_chr_agl[2] = 10;
			for (int i = 0; i < 3; i++) app.btl_act_que_time_cnt[i] = 0;
			int[] turns = new int[3];
			for (int i = 0; i < 60; i++)
			{
				turns[app.btl_act_que_tbl[0]]++;
				call(run, "btl_que_turn_end", app);
			}
			Assert.InRange(turns[0], 29, 31);
			Assert.InRange(turns[1], 19, 21);
			Assert.InRange(turns[2], 9, 11);
		}
	}

	[Fact]
	public void experience_raises_the_level_when_the_next_level_is_reached()
	{
		using (Run run = at_command())
		{
			gameSystem.GameLib app = run.app;
			// level 1 (stored 0) needs 10 more; level 2 needs ply_next_lv[1] = 40 more
			app.scr_hensu[746] = 10;
			Assert.Equal(0, (int)call(run, "exp_dat_set", app, 0, 9));
			Assert.Equal(1, sint(run, 746));
			Assert.Equal(1, (int)call(run, "exp_dat_set", app, 0, 20));
			Assert.Equal(1, app.lvup_cnt[0][0]);
			Assert.Equal(40 - 19, sint(run, 746));
			Assert.Equal(1, (int)call(run, "exp_dat_set", app, 0, 21));
			Assert.Equal(2, app.lvup_cnt[0][0]);
		}
	}

	[Fact]
	public void escape_works_only_where_the_battle_allows_it()
	{
		using (Run run = at_command())
		{
			gameSystem.GameLib app = run.app;
			// a scripted battle (scr_hensu[276] set) cannot be escaped: surrounded, the turn passes
			app.btl_esc_flg = false;
			tap(run, 16);
			until(run, () => app.btl_pha != 4);
			Assert.Equal(5, app.btl_pha);
			Assert.Contains("surrounded", app.btl_msg_log_tbl);
			until(run, () => app.btl_pha == 1, 2000);
			app.btl_esc_flg = true;
			tap(run, 16);
			until(run, () => app.btl_pha != 4);
			Assert.Equal(16, app.btl_pha);
		}
	}

	[Fact]
	public void an_hp_cost_leaves_the_caster_at_one_hp()
	{
		using (Run run = at_command())
		{
			gameSystem.GameLib app = run.app;
			// skill 2 made one of effect 172 that costs 10 HP, used alone with 5 HP
			short[] s = skill(run, 2);
			s[8] = 172;
			s[gameSystem.KEY_DIR_1] = 10;
			app.skillIdxSta = 2;
			int me = app.btl_act_que_tbl[0];
			app.btl_chr_hp_write[me] = 5;
			app.bcombo_num_idx = 0;
			app.dam_ref_flg = false;
			int before = queued(app, me);
			call(run, "ref_dam_set", app, me);
			Assert.Equal(-4, queued(app, me) - before);
		}
	}

	[Fact]
	public void the_members_able_to_act_are_counted()
	{
		using (Run run = battle(0, members: 2, spd: 90))
		{
			gameSystem.GameLib app = run.app;
			until(run, () => app.btl_pha == 1, 1000);
			Assert.Equal(2, (int)call(run, "now_action_chr_chk", app, -1, 0));
			app.btl_chr_stat[1] |= 0x400;
			Assert.Equal(1, (int)call(run, "now_action_chr_chk", app, -1, 0));
		}
	}

	[Fact]
	public void the_auto_battle_gives_sp_to_the_ally_low_on_sp()
	{
		using (Run run = battle(0, members: 2, spd: 90))
		{
			gameSystem.GameLib app = run.app;
			until(run, () => app.btl_pha == 1, 1000);
			// member 0 always casts and knows skill 15, a heal-type one; member 1 is low on SP
			app.job_brain_tbl[0, 0] = 101;
			app.job_brain_tbl[0, 1] = 2;
			call(run, "sint_bit_set", app, app.scr_hensu, 602, 15, 16, 1);
			skill(run, 15)[2] = 9;
			app.btl_chr_sp_write[1] = 5;
			call(run, "auto_brain_set", app, 0);
			Assert.Equal((15, 1), ((int)app.skillIdxSta, (int)app.Attack_Target));
		}
	}

	[Fact]
	public void steal_takes_the_item_of_the_enemy_it_is_used_on()
	{
		using (Run run = at_command())
		{
			gameSystem.GameLib app = run.app;
			// skill 0 (column KEY_DIR_0 is 0) tries the first item: enemy 1 holds a Potion, the
			// stored target, enemy 2, nothing
			int e = app.btl_ply_max;
			app.skillIdxSta = 0;
			app.monster_dat_tbl[0][gameSystem.KEY_DIR_1] = 0;
			app.monster_dat_tbl[1][gameSystem.KEY_DIR_1] = app.monster_dat_tbl[1][14] = -1;
			app.Attack_Target = (short)(e + 1);
			for (int i = 0; i < 20 && !app.steal_end_chk[0][0]; i++)
			{
				app.steal_msg_idx = 0;
				call(run, "skill_steal_set", app, e);
			}
			Assert.True(app.steal_end_chk[0][0]);
			Assert.Equal("Stole Potion", app.steal_msg[0]);
		}
	}

	[Fact]
	public void the_party_falling_ends_in_game_over()
	{
		using (Run run = at_command())
		{
			gameSystem.GameLib app = run.app;
			call(run, "btl_death_set", app, 0, 0);
			app.btl_pha = 5;
			until(run, () => app.btl_pha == gameSystem.KEY_DIR_16);
			Assert.True(app.zenmetu_flg);
			until(run, () => app.gamPha == gameSystem.KEY_DIR_27);
		}
	}
}
