using System.IO;
using Xunit;

// J16 the in-game menu, J17 save, J08 continue and load; the item, equipment and save rules they
// rest on.
public class MenuTests
{
	// a new game (EASY) standing in Ardel
	static Run new_game()
	{
		Run run = Run.at_title();
		run.host.tap(333, 437);	// NEW GAME
		run.until(() => run.app.gamPha == 57);
		run.frames(10);
		run.host.tap(333, 437);
		run.until(() => run.app.gamPha == 13 && run.host.buttons().Contains("8[0,0,84,65]"));
		run.app.sys_save[6] = 2;	// texts show at once
		return run;
	}

	static void tap(Run run, int x, int y)
	{
		run.host.tap(x, y);
		run.frames(15);
	}

	// after a step that skips a frame of input the game misses the end of the tap, so the next tap
	// only ends it: the player taps again
	static void tap_until(Run run, int x, int y, System.Func<bool> done)
	{
		for (int i = 0; i < 3 && !done(); i++) tap(run, x, y);
		Assert.True(done(), "no effect of the tap at " + x + "," + y + "; text: " + run.host.text());
	}

	static void open_menu(Run run)
	{
		run.host.tap(40, 30);
		run.until(() => run.app.mnuFlg == 32 && run.host.buttons().Contains("8[0,0,64,64] 12[46,126,"));
		run.frames(5);
	}

	// menu entries: 0 ITEM, 1 SKILL, 2 RUNE, 3 STORY, 4 QUEST, 5 STATUS, 6 EQUIP, 7 STRATEGY, 8 HELP, 9 SYSTEM
	static void entry(Run run, int n) => tap(run, 78 + n % 5 * 180, 158 + n / 5 * 180);

	static void back(Run run) => tap(run, 30, 30);

	// BACK until the top of the menu shows
	static void back_to_menu(Run run)
	{
		for (int i = 0; i < 4 && run.app.mnuFlg != 32; i++) back(run);
		Assert.Equal(32, run.app.mnuFlg);
	}

	const int MEMBER_X = 40, MEMBER_Y = 540;	// the first member, below the menu

	static int hp(Run run) => run.app.scr_hensu[394];
	static int max_hp(Run run) => run.app.scr_hensu[402] + run.app.scr_hensu[546] + run.app.scr_hensu[722];
	static T table<T>(Run run, string name) => (T)typeof(gameSystem).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static).GetValue(run.host.game);

	// the attack the status screen shows for character chr
	static int attack(Run run, int chr = 0)
	{
		short[] s = run.app.scr_hensu;
		return s[474 + chr] + s[562 + chr] + s[928 + chr] + (s[514 + chr] >= 50 ? table<short[]>(run, "wep_str_tbl")[s[514 + chr] - 50] : 0);
	}

	// and the defence
	static int defence(Run run, int chr = 0)
	{
		short[] s = run.app.scr_hensu;
		return s[490 + chr] + s[570 + chr] + s[936 + chr] + (s[522 + chr] >= 150 ? table<short[]>(run, "amr_def_tbl")[s[522 + chr] - 150] : 0);
	}

	[Fact]
	public void item_uses_a_potion_on_a_hurt_member_and_refuses_it_at_full_hp()
	{
		using (Run run = new_game())
		{
			run.app.scr_flg[660] = 3;	// 3 Potions
			run.app.scr_hensu[394] = 20;
			open_menu(run);
			entry(run, 0);
			Assert.Contains("Potion | Restores 100 HP to one ally.", run.host.text());
			tap(run, 150, 166);	// the Potion
			Assert.Contains("Use on?", run.host.text());
			tap(run, MEMBER_X, MEMBER_Y);
			Assert.Equal(max_hp(run), hp(run));
			Assert.Equal(2, run.app.scr_flg[660]);
			tap(run, MEMBER_X, MEMBER_Y);
			Assert.Contains("Cannot use because value is maxed out!", run.host.text());
			Assert.Equal(2, run.app.scr_flg[660]);
		}
	}

	[Fact]
	public void skill_lists_the_members_skills_and_heal_works_outside_battle()
	{
		using (Run run = new_game())
		{
			run.app.scr_hensu[394] = 20;
			open_menu(run);
			entry(run, 1);
			tap(run, MEMBER_X, MEMBER_Y);
			Assert.Contains("MAGIC White Black Mix", run.host.text());
			Assert.Contains("Heal MP Cost:  4 | Restores HP to one ally.", run.host.text());
			tap(run, 150, 166);	// Heal
			Assert.Contains("Use on?", run.host.text());
			tap_until(run, MEMBER_X, MEMBER_Y, () => hp(run) > 20);
			Assert.Equal(35, hp(run));	// 150 % of MND 10
			Assert.Equal(12, run.app.scr_hensu[410]);	// 16 SP less 4
		}
	}

	[Fact]
	public void equip_changes_the_weapon_and_the_status_shows_the_new_attack()
	{
		using (Run run = new_game())
		{
			run.app.scr_flg[660 + 51] = 1;	// an Iron Sword in stock
			int before = attack(run);
			open_menu(run);
			entry(run, 6);
			tap(run, MEMBER_X, MEMBER_Y);
			Assert.Contains("EQUIPMENT | BACK | Bronze Sword | Cloth Tunic", run.host.text());
			tap(run, 612, 168);	// the weapon slot
			tap(run, 259, 139);	// Iron Sword: shown
			Assert.Contains("Iron Sword ATK 16", run.host.text());
			tap(run, 259, 139);	// and equipped
			Assert.Equal(51, run.app.scr_hensu[514]);
			Assert.Equal(new sbyte[] { 1, 0 }, new[] { run.app.scr_flg[660 + 50], run.app.scr_flg[660 + 51] });
			back_to_menu(run);
			entry(run, 5);
			tap(run, MEMBER_X, MEMBER_Y);
			Assert.Contains("Weapon Iron Sword", run.host.text());
			Assert.Equal(before + 8, attack(run));
		}
	}

	[Fact]
	public void status_memo_rune_strategy_and_the_record_show_their_data()
	{
		using (Run run = new_game())
		{
			run.app.scr_flg[400] = 2;	// the prologue read, chapter 1 under way
			run.app.scr_flg[401] = 1;
			run.app.scr_flg[400 + 114] = 1;	// the quest accepted
			run.app.scr_flg[660 + 213] = 1;	// a Garnet
			open_menu(run);
			entry(run, 5);
			tap(run, MEMBER_X, MEMBER_Y);
			Assert.Contains("STATUS | BACK | Alto", run.host.text());
			Assert.Contains("Weapon Bronze Sword | Armor Cloth Tunic", run.host.text());
			back_to_menu(run);
			entry(run, 3);
			Assert.Contains("STORY | BACK | Chapter 1: Whisper Field | North of Ardel lies Whisper Field,", run.host.text());
			back_to_menu(run);
			entry(run, 4);
			Assert.Contains("QUEST | BACK | Herbs for the Healer | ■Client:Mira, the healer of Ardel | ■Place :Whisper Field", run.host.text());
			back_to_menu(run);
			entry(run, 2);
			tap(run, MEMBER_X, MEMBER_Y);
			Assert.Contains("RUNEGEM | BACK | Choose the Gem to edit. | List of attached Gems | No Gems attached", run.host.text());
			tap(run, 250, 514);	// Attach Gem
			Assert.Contains("List of owned Gems | Edit Gem | Garnet | A red gem. STR +3.", run.host.text());
			back_to_menu(run);
			entry(run, 7);
			tap(run, 317, 238);	// formation
			Assert.Contains("FORMATION | BACK | Select the character you wish to move | FRONT FRONT MEMBER EFFECT", run.host.text());
			back(run);
			tap(run, 537, 238);	// tactics
			Assert.Contains("TACTICS", run.host.text());
			Assert.Contains("Full Blown Attack!", run.host.text());
			back_to_menu(run);
			entry(run, 9);
			tap(run, 618, 210);	// the play record
			Assert.Contains("TROPHY | BACK | Steps Taken | Enemies Defeated | Items and Skills Used", run.host.text());
		}
	}

	[Fact]
	public void help_and_options_open_from_the_menu_and_go_back_to_it()
	{
		using (Run run = new_game())
		{
			open_menu(run);
			entry(run, 8);
			Assert.Contains("HELP | BACK | Basic Controls Moving Around", run.host.text());
			tap(run, 240, 157);	// Basic Controls
			Assert.Contains("Basic Controls | Touch the screen to play.", run.host.text());
			back(run);
			back_to_menu(run);
			entry(run, 9);
			tap(run, 456, 210);	// OPTION
			Assert.Contains("OPTION | BACK | 1/3 | Music | Sound Effects | Voice", run.host.text());
			tap_until(run, 30, 30, () => run.host.text().StartsWith("SYSTEM"));
			back_to_menu(run);
		}
	}

	static string saves(Run run, int n) => Path.Combine(run.save_dir, "savedata" + n);

	// SYSTEM, SAVE, DATA.slot, Yes; the result is shown
	static void save_to(Run run, int slot)
	{
		entry(run, 9);
		tap(run, 96, 210);	// SAVE
		tap_until(run, 480, 160 + 120 * slot, () => run.host.text().Contains("DATA." + (slot + 1) + "?") || run.host.text().Contains("Overwrite?"));
	}

	[Fact]
	public void save_writes_slot_1_and_the_quick_save_and_a_second_save_asks_to_overwrite()
	{
		using (Run run = new_game())
		{
			Assert.False(File.Exists(saves(run, 2)));
			open_menu(run);
			save_to(run, 0);
			Assert.Contains("Save to DATA.1?", run.host.text());
			tap(run, 330, 310);	// Yes
			Assert.Equal(gameSystem.KEY_DIR_15, run.app.sys_menu_pha);	// "Saved to Data.1." (drawn over the slot list)
			Assert.True(File.Exists(saves(run, 2)) && File.Exists(saves(run, 5)));
			Assert.Equal(22, run.record(2)[2000 + 299 * 2]);	// the map, Ardel
			tap(run, 480, 300);
			tap(run, 480, 160);	// DATA.1 again
			Assert.Contains("Data in DATA.1. | Overwrite?", run.host.text());
		}
	}

	static short saved(Run run, int rec, int idx) => System.BitConverter.ToInt16(run.record(rec), 2000 + idx * 2);

	// waits on the field until the party stands still after a load
	static void loaded(Run run)
	{
		run.until(() => run.app.gamPha == 13 && run.host.buttons().Contains("8[0,0,84,65]"), 1000);
	}

	[Fact]
	public void continue_restores_the_quick_save_load_restores_slot_1_and_an_empty_slot_is_refused()
	{
		using (Run first = new_game())
		{
			gameSystem.GameLib a = first.app;
			Run.call(first.host.game, "sint_set", a, a.scr_hensu, 308, 1234);	// money
			a.scr_flg[660] = 2;	// 2 Potions
			a.scr_hensu[270] = 1;	// a second member
			open_menu(first);
			save_to(first, 0);
			tap(first, 330, 310);	// Yes: DATA.1 at the start (7, 10)
			tap(first, 480, 300);
			back_to_menu(first);
			back(first);
			first.until(() => first.app.mnuFlg == 0);
			first.frames(10);
			Run.call(first.host.game, "sint_set", a, a.scr_hensu, 308, 500);
			first.host.tap(450, 70);	// the save crystal: the party walks up to (7, 5), the talk ends in a quick save
			first.until(() => a.scr_msg_wait != 0);
			for (int i = 0; i < 100 && (a.scr_msg_wait != 0 || a.scr_hensu[0] != 0); i++)
			{
				first.frames(6);
				if (a.scr_msg_wait == 1) first.host.tap(480, 300);
			}
			Assert.Equal(300, saved(first, 5, 295));

			using (Run run = new Run(first.save_dir))
			{
				run.until(() => run.app.gamPha == 7 && run.host.buttons().Contains("24["));
				run.frames(10);
				run.host.tap(165, 437);	// CONTINUE
				loaded(run);
				Assert.Equal(22, run.app.scr_hensu[299]);
				Assert.Equal((420, 300), (run.app.gchr_x[run.app.plyIdx], run.app.gchr_y[run.app.plyIdx]));
				Assert.Equal(500, (int)Run.call(run.host.game, "sint_get", run.app, run.app.scr_hensu, 308));
				Assert.Equal(new short[] { 0, 1, -1 }, new[] { run.app.scr_hensu[269], run.app.scr_hensu[270], run.app.scr_hensu[271] });
				Assert.Equal(2, run.app.scr_flg[660]);
			}
			using (Run run = new Run(first.save_dir))
			{
				run.until(() => run.app.gamPha == 7 && run.host.buttons().Contains("24["));
				run.frames(10);
				tap(run, 805, 437);	// LOAD GAME
				Assert.Contains("DATA.2 | NO DATA", run.host.text());
				tap(run, 480, 280);
				tap(run, 480, 280);	// DATA.2, empty: no question
				Assert.DoesNotContain("Load DATA.2?", run.host.text());
				tap_until(run, 480, 160, () => run.host.text().Contains("Load DATA.1?"));
				tap(run, 330, 310);	// Yes
				loaded(run);
				Assert.Equal(22, run.app.scr_hensu[299]);
				Assert.Equal((420, 600), (run.app.gchr_x[run.app.plyIdx], run.app.gchr_y[run.app.plyIdx]));
				Assert.Equal(1234, (int)Run.call(run.host.game, "sint_get", run.app, run.app.scr_hensu, 308));
				Assert.Equal(new short[] { 0, 1, -1 }, new[] { run.app.scr_hensu[269], run.app.scr_hensu[270], run.app.scr_hensu[271] });
				Assert.Equal(2, run.app.scr_flg[660]);
			}
		}
	}

	// the menu's use of item on the first member, as a select press on the member choice makes it
	static string use(Run run, int item)
	{
		gameSystem.GameLib a = run.app;
		a.have_item_list[0] = (short)item;
		a.have_item_list_max = 1;
		a.itemIdx = 0;
		a.selUse = 0;
		a.item_use_mode = 1;
		a.use_item_num = (short)item;
		a.use_item_wait_cnt = 0;
		a.mnuFlg = 32 | 16 | 128;
		a.dialogFlg = 0;
		a.diaStr = "";
		a.joyTrg = 1024;
		Run.call(run.host.game, "menu_ctrl", a);
		return a.diaStr;
	}

	[Fact]
	public void a_field_item_heals_up_to_the_maximum_and_is_kept_when_it_cannot_act()
	{
		using (Run run = new_game())
		{
			gameSystem.GameLib a = run.app;
			short[] s = a.scr_hensu;
			a.scr_flg[660] = 3;	// Potions
			a.scr_flg[665] = 1;	// an Ether
			a.scr_flg[674] = 1;	// a Remedy
			s[394] = 20;
			Assert.Equal("", use(run, 0));
			Assert.Equal((64, 2), (hp(run), (int)a.scr_flg[660]));	// 100 healed, capped at the maximum
			Assert.Equal("Cannot use because value is maxed out!", use(run, 0));
			Assert.Equal(2, a.scr_flg[660]);
			s[394] = 0;	// fallen: a Potion does not raise him
			Assert.Equal("Cannot use because value is maxed out!", use(run, 0));
			Assert.Equal((0, 2), (hp(run), (int)a.scr_flg[660]));
			s[394] = 64;
			Assert.Equal("Cannot use because value is maxed out!", use(run, 5));	// SP full
			Assert.Equal(1, a.scr_flg[665]);
			s[410] = 0;
			Assert.Equal("", use(run, 5));
			Assert.Equal((16, 0), ((int)s[410], (int)a.scr_flg[665]));
			Assert.Equal("Cannot use!", use(run, 14));	// no ailment to cure
			Assert.Equal(1, a.scr_flg[674]);
			s[864] = 0x200;
			Assert.Equal("Cured status ailments.", use(run, 14));
			Assert.Equal((0, 0), ((int)s[864], (int)a.scr_flg[674]));
		}
	}

	[Fact]
	public void auto_heal_passes_over_a_fallen_member()
	{
		using (Run run = new_game())
		{
			short[] s = run.app.scr_hensu;
			// member 1, fallen, in the first slot; member 0 (Heal: 4 SP, 15 HP) behind, hurt
			s[269] = 1;
			s[270] = 0;
			s[402 + 1] = 50;
			s[394 + 1] = 0;
			s[394] = 20;
			Assert.Equal(0, (int)Run.call(run.host.game, "hp_auto_heal", run.app));
			Assert.Equal((64, 4), (hp(run), (int)s[410]));	// three casts, capped at the maximum
			// only the fallen member is short of HP: nothing to heal and no points spent
			s[410] = 16;
			Assert.Equal(1, (int)Run.call(run.host.game, "hp_auto_heal", run.app));
			Assert.Equal((0, 16), ((int)s[394 + 1], (int)s[410]));
		}
	}

	[Fact]
	public void equipment_changes_attack_defence_and_the_stats_it_raises_and_goes_back_to_stock()
	{
		using (Run run = new_game())
		{
			gameSystem.GameLib a = run.app;
			object g = run.host.game;
			int atk = attack(run), str = (int)Run.call(g, "get_stat", a, 0, 2, 0);
			int def = defence(run);
			a.scr_flg[660 + 51] = a.scr_flg[660 + 151] = a.scr_flg[660 + 235] = 1;
			Run.call(g, "item_soubi", a, 0, 51, 0, -1, 0);	// Iron Sword for the Bronze Sword
			Run.call(g, "item_soubi", a, 1, 151, 0, -1, 0);	// Leather Armor for the Cloth Tunic
			Assert.Equal(atk + 8, attack(run));
			Assert.Equal(def + 4, defence(run));
			Assert.Equal(new sbyte[] { 1, 0, 1, 0 }, new[] { a.scr_flg[660 + 50], a.scr_flg[660 + 51], a.scr_flg[660 + 150], a.scr_flg[660 + 151] });
			Run.call(g, "item_soubi", a, 2, 235, 0, -1, 0);	// Power Ring: STR + 10 %
			Assert.Equal(str + str / 10, (int)Run.call(g, "get_stat", a, 0, 2, 0));
			Run.call(g, "item_soubi", a, 2, 9999, 0, -1, 0);	// taken off
			Assert.Equal((str, -1, 1), ((int)Run.call(g, "get_stat", a, 0, 2, 0), (int)a.scr_hensu[530], (int)a.scr_flg[660 + 235]));
		}
	}

	[Fact]
	public void a_list_shorter_than_its_view_starts_at_its_first_item_when_the_bar_is_dragged()
	{
		using (Run run = Run.at_title())
		{
			// three items, six shown two to a row
			object[] args = { run.app, 2, 141, 403, 98, 0, 3, 6, 2, 5 };
			Run.call(run.host.game, "analog_item_start_idx_move", args);
			Assert.Equal(0, args[9]);
		}
	}

	[Fact]
	public void spikes_stop_once_taken_off()
	{
		using (Run run = new_game())
		{
			run.app.spike_time = 5;	// charged while worn; now nothing worn has spikes
			Run.call(run.host.game, "spike_chk", run.app);
			Assert.False((bool)Run.call(run.host.game, "spike_chk", run.app));
			Assert.Equal(0, run.app.spike_time);
		}
	}

	[Fact]
	public void a_saved_slot_loads_back_the_same_game()
	{
		using (Run run = new_game())
		{
			gameSystem.GameLib a = run.app;
			object g = run.host.game;
			Run.call(g, "sint_set", a, a.scr_hensu, 308, 4321);
			a.scr_flg[660] = 5;
			a.scr_flg[401] = 1;
			a.scr_hensu[294] = 420;
			a.scr_hensu[295] = 300;
			sbyte[] flg = (sbyte[])a.scr_flg.Clone();
			short[] hensu = (short[])a.scr_hensu.Clone();
			Assert.True((int)Run.call(g, "game_save", a, 3723000L, 1) > 0);	// DATA.2 after 1:02:03
			Run.call(g, "save_item_make", a);
			Assert.Equal(new short[] { 1, 1, 1, 2, 3 }, a.sav_tmp_dat[1][0..5]);	// used, Ardel, 1:02:03
			Assert.Equal(4321, a.sav_tmp_dat[1][7] << 16 | a.sav_tmp_dat[1][6]);
			Assert.Equal(0, a.sav_tmp_dat[0][0]);

			Run.call(g, "game_data_init", a);
			Run.call(g, "game_load", a, 1);
			Assert.Equal(11, a.gamPha);
			hensu[280] = a.scr_hensu[280]; hensu[281] = a.scr_hensu[281]; hensu[284] = 1; hensu[285] = 123;	// the play time goes in with it
			Assert.Equal(flg, a.scr_flg);
			Assert.Equal(hensu, a.scr_hensu);
		}
	}
}
