using UnityEngine;
using Xunit;

// J09 options (volumes, move pad, pad buttons) and J10 help, opened from the title; the rules the
// option screen rests on.
public class OptionTests
{
	static void open_options(Run run)
	{
		run.host.tap(650, 550);
		run.until(() => run.app.gamPha == 19 && run.host.buttons().Contains("51["));
		run.frames(15);	// the screen slides in before it takes taps
	}

	// the title's HELP, once its sections are on screen
	static void open_help(Run run)
	{
		run.host.tap(330, 550);
		run.until(() => run.app.gamPha == 18 && run.host.buttons().Contains("19["));
		run.frames(15);
	}

	static void tap(Run run, int x, int y)
	{
		run.host.tap(x, y);
		run.frames(15);
	}

	static void press(Run run, string key)
	{
		run.host.key(key);
		run.frames(5);
	}

	[Fact]
	public void options_change_the_volumes_and_the_move_pad_and_keep_them_after_a_restart()
	{
		using (Run run = Run.at_title())
		{
			open_options(run);
			tap(run, 543, 165);	// Music slider at 40 %
			tap(run, 743, 250);	// Sound Effects slider at 80 %
			tap(run, 900, 320);	// next page
			tap(run, 600, 170);	// Move Pad: Normal
			tap(run, 600, 170);	// Move Pad: Large
			Assert.Contains("Move Pad Large", run.host.text());
			tap(run, 30, 30);	// BACK
			run.until(() => run.app.gamPha == 7);
			Assert.Equal(new byte[] { 40, 80, 2 }, new[] { run.record(0)[2], run.record(0)[26], run.record(0)[28] });

			run.host = new Host(null);
			run.until(() => run.app.gamPha == 7 && run.host.buttons().Contains("12["));
			run.frames(10);
			Assert.Equal(0.4f, GameObject.Find("SndDrv").GetComponentsInChildren<AudioSource>()[0].volume, 3);
			open_options(run);
			tap(run, 900, 320);
			Assert.Contains("Move Pad Large", run.host.text());
		}
	}

	[Fact]
	public void taps_of_a_second_finger_each_reach_the_buttons()
	{
		using (Run run = Run.at_title())
		{
			run.host.tap(650, 550, 1);	// OPTIONS
			run.until(() => run.app.gamPha == 19 && run.host.buttons().Contains("51["));
			run.frames(15);
			run.host.tap(30, 30, 1);	// BACK
			run.until(() => run.app.gamPha == 7);
		}
	}

	[Fact]
	public void a_touch_in_the_corner_is_taken_when_touches_find_their_slot_by_position()
	{
		using (Run run = Run.at_title())
		{
			run.app.sys_save[18] = 1;	// the slot search by position
			run.host.tap(0, 0);
			run.frames(16);
			Assert.Empty(StandIn.exceptions);
		}
	}

	[Fact]
	public void the_move_pad_stops_when_its_finger_lifts_while_another_finger_stays()
	{
		using (Run run = Run.new_game())
		{
			gameSystem.GameLib a = run.app;
			a.sys_save[28] = 1;	// the pad
			run.frames(2);
			// finger 0 right of the pad's centre for six frames, finger 1 on the map from the sixth on
			for (int i = 0; i < 37; i++)
			{
				if (i < 7) StandIn.touch(0, 40, 270, i == 0 ? TouchPhase.Began : i < 6 ? TouchPhase.Stationary : TouchPhase.Ended);
				if (i >= 5) StandIn.touch(1, 700, 340, i == 5 ? TouchPhase.Began : TouchPhase.Stationary);
				run.host.frame();
				if (i == 6) Assert.Equal(8, a.gchr_x[a.plyIdx] / 60);	// the tile where finger 0 lifts
			}
			Assert.Equal(8, a.gchr_x[a.plyIdx] / 60);
		}
	}

	[Fact]
	public void the_key_configuration_gives_the_ok_row_another_button_and_saves_it()
	{
		using (Run run = Run.at_title())
		{
			open_options(run);
			tap(run, 900, 320);	// next page
			tap(run, 600, 340);	// Game Pad
			Assert.Equal(59, run.app.gamPha);
			Assert.Contains("OK Button Button 1 | Back Button Button 2", run.host.text());
			press(run, "DownArrow");	// to the OK Button row
			press(run, "RightShift");	// button 2
			Assert.Contains("OK Button Button 2 | Back Button Button 1", run.host.text());
			Assert.Equal(new byte[] { 5, 4 }, new[] { run.record(0)[104], run.record(0)[108] });
			tap(run, 40, 50);	// BACK
			Assert.Equal(19, run.app.gamPha);
		}
	}

	[Fact]
	public void help_opens_a_section_pages_forward_and_back_and_closes()
	{
		using (Run run = Run.at_title())
		{
			open_help(run);
			tap(run, 700, 150);	// Moving Around
			Assert.Contains("The move pad", run.host.text());
			press(run, "RightArrow");
			Assert.DoesNotContain("The move pad", run.host.text());
			Assert.Contains("to the next area.", run.host.text());
			press(run, "LeftArrow");
			Assert.Contains("The move pad", run.host.text());
			tap(run, 30, 30);	// back to the sections
			Assert.Contains("Saving and Options", run.host.text());
			tap(run, 30, 30);
			run.until(() => run.app.gamPha == 7);
		}
	}

	[Fact]
	public void a_help_section_shorter_than_the_window_stays_at_its_top_when_scrolled_down()
	{
		using (Run run = Run.at_title())
		{
			open_help(run);
			gameSystem.japan = true;	// the Japanese sections are one line each
			try
			{
				tap(run, 700, 150);
				press(run, "DownArrow");	// a line
				Assert.Equal(0, run.app.help_idx_sta);
				press(run, "RightArrow");	// a page
				Assert.Equal(0, run.app.help_idx_sta);
				Assert.Empty(StandIn.exceptions);
			}
			finally { gameSystem.japan = false; }
		}
	}

	[Fact]
	public void a_volume_stays_between_0_and_100_and_wraps_at_the_ends()
	{
		using (Run run = Run.at_title())
		{
			open_options(run);
			tap(run, 343, 165);	// the Music slider's left end
			Assert.Equal(0, run.app.sys_save[2]);
			press(run, "LeftArrow");
			Assert.Equal(100, run.app.sys_save[2]);
			press(run, "RightArrow");
			Assert.Equal(0, run.app.sys_save[2]);
			press(run, "RightArrow");
			Assert.Equal(1, run.app.sys_save[2]);
		}
	}

	[Theory]
	[InlineData(300, 50)]	// Yes: the default levels
	[InlineData(600, 10)]	// No: kept
	public void reset_volume_asks_and_puts_back_the_default_levels(int x, int music)
	{
		using (Run run = Run.at_title())
		{
			open_options(run);
			tap(run, 394, 165);	// Music at 10 %
			tap(run, 394, 335);	// Voice at 10 %
			tap(run, 600, 430);	// Volume: Reset
			Assert.Contains("Reset volume to default?", run.host.text());
			tap(run, x, 300);
			Assert.Equal(music, run.app.sys_save[2]);
			Assert.Equal(music == 50 ? 75 : 10, run.app.sys_save[27]);
		}
	}
}
