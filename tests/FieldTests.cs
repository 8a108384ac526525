/*
 * Drives the running game through the Run harness to check a new game, walking in town, field and
 * world map, map changes, talk and choices, chests, and the map, route, script and input helpers
 * underneath. Most tests start from new_game, move with walk (a tile turned into a screen tap) and
 * clear messages with read, each waiting on idle before checking anything. State is read from
 * run.app arrays: scr_hensu holds numbered variables and scr_flg numbered flags. Several tests
 * call private methods by name through Run.call and set fields directly to test one rule without
 * playing up to it.
 */
using UnityEngine;
using Xunit;

// J07 new game, J13 map load and area change, J14 field walking, J15 events, J19 world map; the
// wall and floor checks, route search, chest and choice rules they rest on.
public class FieldTests
{
	// maps: 22 Ardel (the start town), 1 Whisper Field, 0 the world map
	const int ARDEL = 22, FIELD = 1, WORLD = 0;

	// a new game from the title, standing in Ardel; texts show at once
	static Run new_game(int x = 333)
	{
		// The first tap at (333, 437) leads to phase 57; the second tap at x picks the difficulty,
		// 333 for EASY and 653 for NORMAL, as the loop in the first test uses them.
		Run run = Run.at_title();
		run.host.tap(333, 437);
		run.until(() => run.app.gamPha == 57);
		run.frames(10);
		run.host.tap(x, 437);
		run.until(() => idle(run));
		// This is set only after the party stands idle in Ardel, so the opening itself runs with
		// the save's own setting.
		run.app.sys_save[6] = 2;
		return run;
	}

	/// <summary>
	/// Tests wait on this before checking state, so a half-taken step or an open window cannot skew
	/// a result. It needs the field phase 13, no pending move target (ply_next_pos_x is -1), no
	/// effect, no message, and the player's drawn position equal to its object position, that is,
	/// not mid-step.
	/// </summary>
	static bool idle(Run run)
	{
		gameSystem.GameLib a = run.app;
		return a.gamPha == 13 && a.eveChrCnt > 0 && a.joy_wait == 0 && a.ply_next_pos_wait == 0 && a.ply_next_pos_set_wait == 0 && a.ply_next_pos_x == -1 && a.efe_draw_flg == 0 && a.scr_msg_wait == 0
			&& a.scr_hensu[0] == 0 && a.scr_hensu[3] == 0 && a.scr_flg[36] == 0
			&& a.gchr_x[a.plyIdx] == a.gchr_object_x[a.plyIdx] && a.gchr_y[a.plyIdx] == a.gchr_object_y[a.plyIdx];
	}

	// taps tile (tx, ty) of the map on screen and lets the party go there
	static void walk(Run run, int tx, int ty)
	{
		// Tiles are 60 pixels, so the tap lands on the tile centre less the scroll. For example,
		// tile (7, 3) with no scroll is tapped at (450, 210). The two frames let the tap be taken
		// first; otherwise idle, still true from before, would end the wait at once.
		run.host.tap(tx * 60 + 30 - run.app.scr_x, ty * 60 + 30 - run.app.scr_y);
		run.frames(2);
		// A step onto a person, chest or gate opens a message or changes phase and never reaches
		// idle in phase 13 on its own, so those also end the wait.
		run.until(() => idle(run) || run.app.scr_msg_wait != 0 || run.app.gamPha != 13);
	}

	// taps through the message window until it closes
	static void read(Run run)
	{
		// Taps only when scr_msg_wait is 1, every 6 frames and at most 20 times, so a window that
		// never closes cannot loop forever before the final wait.
		run.until(() => run.app.scr_msg_wait != 0);
		for (int i = 0; i < 20 && !idle(run); i++)
		{
			run.frames(6);
			if (run.app.scr_msg_wait == 1) run.host.tap(480, 300);
		}
		run.until(() => idle(run));
	}

	/// <summary>
	/// Pixel position over 60: the start position (420, 600) is tile (7, 10).
	/// </summary>
	static (int, int) tile(Run run) => (run.app.gchr_x[run.app.plyIdx] / 60, run.app.gchr_y[run.app.plyIdx] / 60);

	/// <summary>
	/// The chest test lowers these two to 4 and 40 and then meets a battle (phase 32), so 30000 in
	/// both keeps walks in the field uninterrupted.
	/// </summary>
	static void no_encounters(Run run) => run.app.scr_hensu[1106] = run.app.scr_hensu[1092] = 30000;

	[Fact]
	public void new_game_builds_the_party_and_starts_in_ardel()
	{
		foreach (int x in new[] { 333, 653 })	// EASY, NORMAL
		{
			using (Run run = new_game(x))
			{
				gameSystem.GameLib a = run.app;
				// Flag 140 is 1 only for the EASY choice.
				Assert.Equal(x == 333 ? 1 : 0, a.scr_flg[140]);
				Assert.Equal(ARDEL, a.scr_hensu[299]);
				// Tile (7, 10) is pixel (420, 600), the start position the move tests below set by
				// hand.
				Assert.Equal((7, 10), tile(run));
				Assert.Equal(0, a.scr_hensu[269]);
				Assert.Equal(-1, a.scr_hensu[270]);
				Assert.Equal(1, a.scr_hensu[738]);
				Assert.True(a.scr_hensu[394] > 0 && a.scr_hensu[394] == a.scr_hensu[402] + a.scr_hensu[546] + a.scr_hensu[722]);
				Assert.Equal(300, a.scr_hensu[308]);
				Assert.Equal(50, a.scr_hensu[514]);
				Assert.Equal(9, a.eveChrCnt);
			}
		}
	}

	[Fact]
	public void the_north_gate_loads_whisper_field_and_its_gate_leads_back()
	{
		using (Run run = new_game())
		{
			// The gate at (7, 0) is reached by way of (7, 3) first.
			walk(run, 7, 3);
			walk(run, 7, 0);
			run.until(() => run.app.gamPha == 11, 5);
			run.until(() => idle(run));
			Assert.Equal(FIELD, run.app.scr_hensu[299]);
			Assert.Equal((10, 14), tile(run));
			// Encounters are turned off before the walk back so a battle cannot cut it short.
			no_encounters(run);
			walk(run, 10, 15);
			run.until(() => idle(run) && run.app.scr_hensu[299] == ARDEL);
			Assert.Equal((7, 1), tile(run));
		}
	}

	[Fact]
	public void the_party_walks_by_pad_and_tap_finds_the_chest_once_and_meets_monsters()
	{
		using (Run run = new_game())
		{
			run.app.sys_save[28] = 1;	// the pad (option)
			run.frames(2);
			Assert.Contains(" 49[", " " + run.host.buttons());
			// A touch held with Stationary every frame walks the party right for 40 frames, until
			// the wall stops it at column 14.
			StandIn.touch(0, 40, 640 - 370, TouchPhase.Began);	// right of the pad's centre
			for (int i = 0; i < 40; i++)
			{
				run.host.frame();
				StandIn.touch(0, 40, 640 - 370, TouchPhase.Stationary);
			}
			StandIn.touch(0, 40, 640 - 370, TouchPhase.Ended);
			run.frames(2);
			Assert.Equal((14, 10), tile(run));	// the town wall stops it
			run.app.sys_save[28] = 0;

			walk(run, 7, 3);
			walk(run, 7, 0);
			run.until(() => idle(run) && run.app.scr_hensu[299] == FIELD);
			no_encounters(run);
			// Flag 660 counts Potions; the second step onto the same chest must add none and open
			// no message.
			int potions = run.app.scr_flg[660];
			walk(run, 16, 13);
			read(run);
			Assert.Equal(potions + 1, run.app.scr_flg[660]);	// a Potion
			walk(run, 16, 13);
			run.frames(30);
			Assert.Equal(potions + 1, run.app.scr_flg[660]);
			Assert.Equal(0, run.app.scr_msg_wait);

			// Lowered again so that the next walk meets a monster.
			run.app.scr_hensu[1106] = 4;
			run.app.scr_hensu[1092] = 40;
			walk(run, 5, 4);
			run.until(() => run.app.gamPha == 32);
		}
	}

	[Fact]
	public void the_townsperson_talks_and_her_question_sets_a_flag()
	{
		using (Run run = new_game())
		{
			walk(run, 4, 6);
			// Waits until the text is fully shown or the choice is up, so the tap after it moves
			// the talk on instead of finishing the text.
			run.until(() => run.app.scr_msg_wait == 2 || run.app.scr_msg_wait == 1 && run.app.scr_msg_put_cnt >= run.app.scr_msg_cnt_max);
			Assert.Contains("Welcome to Ardel! | Do you like our little town?", run.host.text());
			run.frames(6);
			run.host.tap(480, 300);
			run.until(() => run.app.scr_msg_wait == 2 && run.host.buttons().Contains("12["));
			Assert.Contains("Yes  |  No", run.host.text());
			run.frames(10);
			// Yes sits at y 517 and answers with one tap; No, lower at y 583, needs two.
			run.host.tap(480, 517);	// Yes
			run.until(() => run.host.text().Contains("I knew you would!"));
			read(run);
			Assert.Equal(1, run.app.scr_flg[500]);
			// flag 500 set: she no longer asks
			walk(run, 4, 6);
			run.until(() => run.host.text().Contains("Ardel is a little brighter | with you around!"));
			Assert.DoesNotContain("Do you like", run.host.text());
		}
	}

	[Fact]
	public void a_double_tap_after_a_pause_skips_the_talk()
	{
		using (Run run = new_game())
		{
			walk(run, 4, 6);
			run.until(() => run.host.text().Contains("Double tap to skip"));
			run.host.tap(480, 100);	// one tap, then a pause of over 0.3 s
			run.frames(12);
			// These two taps, 4 frames apart, make the double tap; the first tap stands alone
			// because of the pause before it.
			run.host.tap(480, 100);
			run.frames(4);
			run.host.tap(480, 100);
			run.frames(2);
			Assert.Equal(2, run.app.scr_flg[136]);	// the talk is skipped
		}
	}

	[Fact]
	public void the_world_map_opens_and_travel_to_whisper_field_loads_its_map()
	{
		using (Run run = new_game(653))
		{
			run.tap_when(9, 930, 150);	// the map soft key
			run.until(() => run.app.gamPha == 41 && run.host.text().Contains("World Map"));
			Assert.Contains("Ardel", run.host.text());
			run.frames(10);
			run.host.tap(30, 30);	// BACK
			run.until(() => idle(run));

			// The south exit at (7, 13) leads to the world map at (15, 15); from there two walks
			// reach Whisper Field's spot, which loads the field at (1, 8).
			walk(run, 7, 13);
			run.until(() => idle(run) && run.app.scr_hensu[299] == WORLD);
			Assert.Equal((15, 15), tile(run));
			walk(run, 21, 15);
			walk(run, 24, 14);
			run.until(() => idle(run) && run.app.scr_hensu[299] == FIELD);
			Assert.Equal((1, 8), tile(run));
			Assert.Equal(1, Run.call(run.host.game, "sint_bit_get", run.app, run.app.scr_hensu, 312, 3, 2));	// its mark
		}
	}

	[Fact]
	public void an_effect_ending_after_a_phase_switch_keeps_the_phase()
	{
		using (Run run = new Run())
		{
			gameSystem.GameLib a = run.app;
			a.gamPha = 13;
			a.efe_end_next_pha = -1;	// left by an effect end that switched the phase this frame
			// efe_end_next_pha of -1 must not be taken as a phase to switch to: after two passes
			// the control call returns true and gamPha is still 13.
			Run.call(run.host.game, "efe_set", a, gameSystem.KEY_DIR_1, 1, 0, 0, 0);
			Run.call(run.host.game, "disp_efe_ctrl", a);
			Assert.True((bool)Run.call(run.host.game, "disp_efe_ctrl", a));
			Assert.Equal(13, a.gamPha);
		}
	}

	[Fact]
	public void walls_and_the_map_edge_stop_a_move_and_floor_lets_it()
	{
		using (Run run = new_game())
		{
			gameSystem game = run.host.game;
			gameSystem.GameLib a = run.app;
			// map_hit_get values below atrWlk[1] are walkable; values at or above it block.
			int wall = a.atrWlk[1];
			Assert.True(game.map_hit_get(a, 0, 7, 9) < wall);	// floor
			Assert.True(game.map_hit_get(a, 0, 0, 9) >= wall);	// the town wall
			Assert.True(game.map_hit_get(a, 0, 12, 8) >= wall);	// the wall in the square
			// Columns 16 and -1 are off the map and 15 is on it, so Ardel is 16 tiles wide, 0 to
			// 15.
			Assert.True((bool)Run.call(game, "map_over_chk", a, 0, 16, 5));
			Assert.True((bool)Run.call(game, "map_over_chk", a, 0, -1, 5));
			Assert.False((bool)Run.call(game, "map_over_chk", a, 0, 15, 13));
			// from (7, 10): a step up is free, and (11, 9) up into the wall at (11, 8) is not
			Assert.True((int)Run.call(game, "mov_hit_chk", a, 0, (short)420, (short)585, (sbyte)1, 1) < wall);
			// Puts the player on (11, 9), pixel (660, 540); a 15-pixel step up to y 525 reaches
			// row 8, which is wall.
			a.gchr_object_x[0] = a.gchr_x[0] = 660;
			a.gchr_object_y[0] = a.gchr_y[0] = 540;
			Assert.True((int)Run.call(game, "mov_hit_chk", a, 0, (short)660, (short)525, (sbyte)1, 1) >= wall);
			// Left from (11, 9) gives 1 and up gives 0, the same wall seen by the tile check.
			Assert.Equal(1, gameSystem.GSYS.easy_map_chk(660, 540, -1, 0));
			Assert.Equal(0, gameSystem.GSYS.easy_map_chk(660, 540, 0, -1));
			// a character stands in the way; a type 2 area (the gate) does not
			Assert.Equal(2, Run.call(game, "chr_hit_chk", a, 0, (short)250, (short)370, 2));
			Assert.Equal(-1, Run.call(game, "chr_hit_chk", a, 0, (short)430, (short)10, 2));
			Assert.Equal(5, Run.call(game, "chr_hit_chk", a, 0, (short)430, (short)10, 0));
		}
	}

	[Fact]
	public void a_repeated_move_goes_the_last_way_and_a_lifted_character_lands_on_its_target()
	{
		using (Run run = new_game())
		{
			gameSystem.GameLib a = run.app;
			object g = run.host.game;
			// from (7, 10) code -1 repeats the last move, up
			a.gchr_object_x[0] = a.gchr_x[0] = 420;
			a.gchr_object_y[0] = a.gchr_y[0] = 600;
			a.ply_fmov_x[0] = 420 * 65536;
			a.ply_fmov_y[0] = 600 * 65536;
			a.gchr_old_move[0] = 1;
			Run.call(g, "gctrl_gchr_move", a, 0, (sbyte)-1, (short)15, 0, 15, 1);
			Assert.Equal((420, 585), ((int)a.gchr_object_x[0], (int)a.gchr_object_y[0]));
			// lifted (action 2) with a vertical speed too small to step: the foot is set on the target
			a.ply_act_flg = 2;
			a.ply_act_mov_pos[4] = 450;
			a.ply_act_mov_pos[5] = 500;
			a.gchr_x[1] = (short)(450 - a.gchr_atr_size_x[1] / 2);
			a.gchr_y[1] = (short)(500 - 20 - (a.gchr_atr_size_y[1] - 1));
			a.gchr_spd_x[1] = 0;
			a.gchr_spd_y[1] = 16;
			Run.call(g, "ply_act_go", a, 1);
			Assert.Equal(500, a.gchr_y[1] + a.gchr_atr_size_y[1] - 1);
			Run.call(g, "ply_act_go", a, 1);
			Assert.Equal(-1, a.ply_act_flg);
		}
	}

	[Fact]
	public void the_angle_to_a_point_is_the_nearest_degree_above_and_below()
	{
		using (Run run = new Run())
		{
			// Runs two frames before calling sub_deg_get.
			run.frames(2);
			// y grows downwards: up-right is 45, up-left 135, down-right 315
			foreach ((int x, int y, int deg) in new[] { (100, -100, 45), (-100, -100, 135), (100, 100, 315) })
				Assert.Equal((short)deg, Run.call(run.host.game, "sub_deg_get", run.app, 0, 0, x, y));
		}
	}

	[Fact]
	public void the_route_goes_round_walls_and_stops_short_of_what_cannot_be_reached()
	{
		using (Run run = new_game())
		{
			// from (12, 10) to (12, 7): the wall at (10..15, 8) is passed on its left
			Pnt.Point2D goal = gameSystem.GSYS.next_map_posi_get(720, 600, 720, 420, -1);
			Assert.Equal((720, 420), (goal.x, goal.y));
			int x = 720, y = 600, steps = 0;
			// Each step next_map_posi_ctrl gives must be one tile along an axis (60 pixels) onto
			// floor; x of -1 ends the route.
			for (Pnt.Point2D p = gameSystem.GSYS.next_map_posi_ctrl(x, y); p.x != -1; p = gameSystem.GSYS.next_map_posi_ctrl(x, y))
			{
				Assert.Equal(60, System.Math.Abs(p.x - x) + System.Math.Abs(p.y - y));
				Assert.True(run.host.game.map_hit_get(run.app, 0, p.x / 60, p.y / 60) < run.app.atrWlk[1]);
				x = p.x;
				y = p.y;
				steps++;
			}
			Assert.Equal((720, 420), (x, y));
			// Nine steps and not three: the wall over columns 10 to 15 of row 8 is passed on its
			// left, 3 tiles left to column 9, 3 up, 3 right back to column 12.
			Assert.Equal(9, steps);
			// a wall tile: the nearest tile before it, negated
			goal = gameSystem.GSYS.next_map_posi_get(720, 600, 720, 480, -1);
			// The goal (12, 8) is wall, so the result is tile (12, 9), the nearest before it, as
			// negated pixels.
			Assert.Equal((-720, -540), (goal.x, goal.y));
			// a character: the path ends on it
			goal = gameSystem.GSYS.next_map_posi_get(420, 600, 240, 360, 2);
			// With mode 2 the target is the character's tile (4, 6), and the path ends on it.
			Assert.Equal((240, 360), (goal.x, goal.y));
			// After route_ctrl_init(0) the next step call gives x -1.
			Assert.Equal(1, gameSystem.GSYS.route_ctrl_init(3));
			gameSystem.GSYS.route_ctrl_init(0);
			Assert.Equal(-1, gameSystem.GSYS.next_map_posi_ctrl(420, 600).x);
		}
	}

	[Fact]
	public void an_opened_chest_stays_open_when_the_field_loads_again()
	{
		using (Run run = new_game())
		{
			walk(run, 7, 3);
			walk(run, 7, 0);
			run.until(() => idle(run) && run.app.scr_hensu[299] == FIELD);
			no_encounters(run);
			walk(run, 16, 13);
			read(run);
			// Bit 0 of variable 319 + map * 2, here 321 for Whisper Field, records the chest as
			// opened.
			Assert.Equal(1, run.app.scr_hensu[319 + FIELD * 2] & 1);
			Assert.Equal(1, run.app.scr_hensu[1105]);	// chests opened
			walk(run, 10, 12);
			walk(run, 10, 15);
			run.until(() => idle(run) && run.app.scr_hensu[299] == ARDEL);
			walk(run, 7, 0);
			run.until(() => idle(run) && run.app.scr_hensu[299] == FIELD);
			// After the reload the chest's image is 55 and its event no longer fires.
			Assert.Equal(55, run.app.gchr_image_num[2]);	// the open chest
			Assert.False((bool)Run.call(run.host.game, "Scr_event_go_chk_sub", run.app, (short)2, (sbyte)1));
		}
	}

	[Fact]
	public void an_item_given_through_variable_302_is_named_and_listed_as_itself()
	{
		using (Run run = new Run())
		{
			gameSystem.GameLib a = run.app;
			a.scr_hensu[302] = 5;	// item 0 with flag 1: the item is the one in variable 302, an Ether
			a.item_chk_cnt = 1;
			Run.call(run.host.game, "item_chk", a, 0, 1);
			Assert.Equal((1, 0), ((int)a.scr_flg[665], (int)a.scr_hensu[302]));
			Assert.Equal("Ether", a.code_put_work_str[0]);
			Assert.Equal(5, a.scr_hensu[288]);	// category 0, offset 5
			Assert.Equal(1, Run.call(run.host.game, "have_item_list_chk", a, 5));
		}
	}

	[Fact]
	public void a_message_is_found_by_its_number_after_a_marker_that_is_not_one()
	{
		using (Run run = new Run())
		{
			sbyte[] d = run.app.scr_data;
			byte[] s = { 92, (byte)'1', (byte)'K', 92, (byte)'2', 0, (byte)'A', 0xFF, 0xFC };	// \1K then message 2
			for (int i = 0; i < s.Length; i++) d[i] = (sbyte)s[i];
			// In the bytes, \1 is followed by K and is not taken as a message; the result 6 is the
			// offset just past the \2 header and its 0 byte.
			Assert.Equal(6, Run.call(run.host.game, "chk_scr_msg", run.app, 0, 2));
			Assert.Equal(2, run.app.scr_now_chk_msg);
		}
	}

	[Fact]
	public void a_warp_with_the_player_down_skips_its_operand()
	{
		using (Run run = new_game())
		{
			gameSystem.GameLib a = run.app;
			a.gchr_hp[a.plyIdx] = 0;
			sbyte[] d = a.scr_data;
			d[0] = 33;	// warp to map 0, then the end
			d[1] = d[2] = d[3] = 0;
			a.scr_idx = 0;
			// With the player's HP at 0 the warp is not made, but scr_idx still moves past its
			// three operand bytes to 4, keeping the script aligned.
			Run.call(run.host.game, "scr_go", a, 0);
			Assert.Equal(4, a.scr_idx);
		}
	}

	[Fact]
	public void the_rest_and_clear_save_commands_keep_only_bit_32768_of_the_status()
	{
		using (Run run = new Run())
		{
			gameSystem.GameLib a = run.app;
			a.scr_hensu[269] = 0;
			for (int i = 270; i < 275; i++) a.scr_hensu[i] = -1;
			a.scr_hensu[864] = unchecked((short)(32768 | 0x200));	// bit 32768 and an ailment
			a.msg_cmd_str = "clrsav";
			Run.call(run.host.game, "msg_cmd_str_chk", a);
			a.msg_cmd_str = "yad";
			a.msg_num_cnt = 1;
			Run.call(run.host.game, "msg_cmd_str_chk", a);
			// Both commands leave the saved copy and the live variable with 32768 only; the 0x200
			// bit is gone from each.
			Assert.Equal(unchecked((short)32768), a.mem_hensu[864]);
			Assert.Equal(unchecked((short)32768), a.scr_hensu[864]);
		}
	}

	[Fact]
	public void answering_no_leaves_the_flag_clear()
	{
		using (Run run = new_game())
		{
			walk(run, 4, 6);
			run.until(() => run.app.scr_msg_wait == 1 && run.app.scr_msg_put_cnt >= run.app.scr_msg_cnt_max);
			run.frames(6);
			run.host.tap(480, 300);
			run.until(() => run.app.scr_msg_wait == 2 && run.host.buttons().Contains("13["));
			run.frames(10);
			// The first tap picks No and the second answers.
			run.host.tap(480, 583);	// No: the first tap picks it, the second answers
			run.frames(10);
			run.host.tap(480, 583);
			run.until(() => run.host.text().Contains("give it some time"));
			read(run);
			Assert.Equal(0, run.app.scr_flg[500]);
			Assert.Equal(1, run.app.scr_hensu[4]);	// the choice
		}
	}

	[Fact]
	public void the_action_button_held_to_a_long_press_gives_no_tap_on_release()
	{
		using (Run run = new_game())
		{
			gameSystem.GameLib a = run.app;
			foreach (int held in new[] { 3, 20 })
			{
				for (int i = 0; i < held; i++)
				{
					// The button's bit is held every frame, and the trigger bits are set only on
					// the first, like a real press.
					a.joy = a.joyAdd = 16777216L;
					a.joyTrg = a.joyAddTrg = i == 0 ? 16777216L : 0L;
					Run.call(run.host.game, "gctrl_player_main", a);
				}
				Assert.Equal(held, a.ply_up_cnt);
				a.joy = a.joyAdd = a.joyTrg = a.joyAddTrg = 0L;
				Run.call(run.host.game, "gctrl_player_main", a);
				// Held 3 frames, the release gives a trigger; held 20 it gives none; ply_up_cnt
				// counts the frames held and goes back to 0 on release.
				Assert.Equal(held < 20 ? 16777216L : 0L, a.joyTrg & 16777216L);	// a tap only when let go early
				Assert.Equal(0, a.ply_up_cnt);
			}
		}
	}

	[Fact]
	public void the_overlay_pass_skips_empty_cells()
	{
		using (Run run = new_game())
		{
			// Ardel has no overlay tiles: every cell holds the empty marker -1
			System.Reflection.FieldInfo req_cnt = typeof(gameSystem).GetField("req_cnt", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			// req_cnt is private and reached by reflection; it is zeroed before the pass.
			Assert.Equal(-1, run.app.map_ex_data[0][0]);
			req_cnt.SetValue(run.host.game, 0);
			Run.call(run.host.game, "map_write_ex", run.app);
			// No cell held anything, so the pass left req_cnt at 0.
			Assert.Equal(0, req_cnt.GetValue(run.host.game));
		}
	}
}
