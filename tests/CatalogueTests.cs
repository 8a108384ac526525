/*
 * Checks the game's shared skill rules by calling its methods by name through Run.call, after two
 * frames have brought the game up. Each test puts a character in party slot 0 (scr_hensu[269]) and
 * then compares what the calls return, or leave in the item list, against values it works out from
 * the skill table or sets by hand.
 */
using System.Collections.Generic;
using System.Reflection;
using Xunit;

// The shared skill rules the menus and the battle rest on.
public class CatalogueTests
{
	/// <summary>
	/// The table is a non-public instance field, so it is read through reflection from the game
	/// held in Glb.Wk.game_system, each time the property is used.
	/// </summary>
	static short[][] skills => (short[][])typeof(gameSystem).GetField("skill_data_tbl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Glb.Wk.game_system);

	/// <summary>
	/// Copies the first have_item_list_max entries, the list that use_skill_list_set fills.
	/// </summary>
	static List<short> list(gameSystem.GameLib app)
	{
		List<short> l = new List<short>();
		for (int i = 0; i < app.have_item_list_max; i++) l.Add(app.have_item_list[i]);
		return l;
	}

	/// <summary>
	/// Returns the index of the first skill row that cond accepts, or -1 when no row does.
	/// </summary>
	static int first(System.Func<short[], bool> cond)
	{
		for (int i = 0; i < skills.Length; i++) if (cond(skills[i])) return i;
		return -1;
	}

	[Fact]
	public void the_skill_list_holds_exactly_the_learned_skills_of_the_chosen_groups()
	{
		using (Run run = new Run())
		{
			run.frames(2);
			gameSystem game = run.host.game;
			gameSystem.GameLib app = run.app;
			int chr = 2;
			app.scr_hensu[269] = (short)chr;
			app.btl_ply_max = 0;
			// lv is 0, 5 and 10. For example, at lv 5 the expected list holds skills 0 to 18 whose
			// column 6 is from 0 to 6, so rows with a negative column 6 are never expected.
			for (int lv = 0; lv <= 10; lv += 5)
			{
				// white magic learned at element level lv: learn level at most lv + 1
				app.scr_hensu[896 + chr] = (short)lv;
				Run.call(game, "magic_master_chk", app, 0, 0);
				List<short> want = new List<short>();
				for (short s = 0; s < 19; s++) if (skills[s][6] >= 0 && skills[s][6] <= lv + 1) want.Add(s);
				Run.call(game, "use_skill_list_set", app, 1, chr, 0);
				Assert.Equal(want, list(app));
			}
			// a black spell and a weapon skill learned: each shows only in its own group
			Run.call(game, "sint_bit_set", app, app.scr_hensu, 602 + chr * 15, 15, 19 + 1, 1);
			Run.call(game, "sint_bit_set", app, app.scr_hensu, 602 + chr * 15, 15, 55 + 4 + 1, 1);
			Run.call(game, "use_skill_list_set", app, 2, chr, 1);
			Assert.Equal(new List<short> { 19 }, list(app));
			Run.call(game, "use_skill_list_set", app, 7, chr, 2);
			Assert.Contains((short)19, list(app));
			Assert.DoesNotContain((short)59, list(app));
			// After this, skill 59 is expected with group -1 and group 2 but not with group 1,
			// while skill 19 appears under groups 2 and 7.
			Run.call(game, "use_skill_list_set", app, -1, chr, 3);
			Assert.Equal(new List<short> { 59 }, list(app));
			Run.call(game, "use_skill_list_set", app, 1, chr, 3);
			Assert.Empty(list(app));
			Run.call(game, "use_skill_list_set", app, 2, chr, 3);
			Assert.Equal(new List<short> { 59 }, list(app));
		}
	}

	[Fact]
	public void a_skill_needs_its_points_and_in_the_field_a_field_effect()
	{
		using (Run run = new Run())
		{
			run.frames(2);
			gameSystem game = run.host.game;
			gameSystem.GameLib app = run.app;
			int chr = 0;
			app.scr_hensu[269] = (short)chr;
			app.scr_hensu[530 + chr] = -1;
			int heal = first(s => s[2] == 9 && s[0] > 0);
			int attack = first(s => s[2] == 0 && s[0] > 0 && s[8] == 0 && s[9] == 0);
			int cost = skills[heal][0];
			// A result of 0 means the skill can be used: one point under the cost gives a non-zero
			// result, and the exact cost gives 0.
			Assert.NotEqual(0, (int)Run.call(game, "skill_use_chk", app, chr, heal, cost - 1, 0));
			Assert.Equal(0, (int)Run.call(game, "skill_use_chk", app, chr, heal, cost, 0));
			// With a last argument of 0 the attack skill fails even at 999 points, but with 1 it
			// passes unless its cost is not met.
			Assert.NotEqual(0, (int)Run.call(game, "skill_use_chk", app, chr, attack, 999, 0));
			Assert.Equal(0, (int)Run.call(game, "skill_use_chk", app, chr, attack, 999, 1));
			Assert.NotEqual(0, (int)Run.call(game, "skill_use_chk", app, chr, attack, skills[attack][0] - 1, 1));
		}
	}

	[Fact]
	public void living_characters_are_counted_per_side_and_learned_skills_per_member()
	{
		using (Run run = new Run())
		{
			run.frames(2);
			gameSystem game = run.host.game;
			gameSystem.GameLib app = run.app;
			app.btl_ply_max = 3;
			app.btl_chr_max = 5;
			// The first three entries are the party. Its living members have 10 and 5 HP, so the
			// count is 2, and the one living enemy has 7 HP, so the count is 1.
			short[] hp = { 10, 0, 5, 0, 7 };
			for (int i = 0; i < hp.Length; i++) app.btl_chr_hp[i] = hp[i];
			Assert.Equal(2, (int)Run.call(game, "living_chr_get", app, 0));
			Assert.Equal(1, (int)Run.call(game, "living_chr_get", app, 1));

			Run.call(game, "get_skill_tbl_clear", app);
			Assert.Equal(0, (int)Run.call(game, "now_get_skill_max", app, 1));
			app.btl_get_skill[1][0] = 1;
			app.btl_get_skill[1][1] = 20;
			Assert.Equal(2, (int)Run.call(game, "now_get_skill_max", app, 1));
			// When every slot is non-zero, the count equals the full row length.
			for (int i = 0; i < app.btl_get_skill[1].Length; i++) app.btl_get_skill[1][i] = 56;
			Assert.Equal(app.btl_get_skill[1].Length, (int)Run.call(game, "now_get_skill_max", app, 1));
		}
	}
}
