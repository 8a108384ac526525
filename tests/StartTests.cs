/*
 * Boots the game through Run, either from scratch or at the title, and checks the start-up flow
 * and the save layer beneath it. Several tests act first, then replace run.host with a new Host to
 * start the game again over the same save directory, and check what the second start reads back.
 * run.record(0) gives the system record, whose slots are checked by index. The last two tests call
 * private drawing methods by reflection and count the queued draw requests through req_cnt, which
 * they zero first.
 */
using System.IO;
using Xunit;

// J01 boot, J02 notice and consent, J06 title, J24 quit and pause; the save layer they rest on.
public class StartTests
{
	[Fact]
	public void first_boot_creates_the_system_save_and_the_next_boot_reads_it()
	{
		using (Run run = new Run())
		{
			run.until(() => run.app.gamPha == 79);
			// Slot 0 holds 1 once the first boot has written the system save.
			Assert.Equal(1, run.record(0)[0]);
			run.host = new Host(null);
			// The second boot reaches the same phase and loads the stored 1 into sys_save[0].
			run.until(() => run.app.gamPha == 79);
			Assert.Equal(1, run.app.sys_save[0]);
		}
	}

	[Theory]
	[InlineData(490, 0)]	// Yes
	[InlineData(570, 1)]	// No
	public void the_consent_answer_is_saved_and_the_notice_is_not_shown_again(int y, int stored)
	{
		using (Run run = new Run())
		{
			// Taps the notice at phase 12, then at phase 13 taps the answer chosen by y.
			run.tap_when(12, 480, 300);
			run.tap_when(13, 480, y);
			run.until(() => run.app.gamPha == 60);
			// Yes stores 0 and No stores 1 under KEY_DIR_SHARP, and KEY_DIR_MOVE is 1 either way.
			Assert.Equal(stored, run.record(0)[gameSystem.KEY_DIR_SHARP]);
			Assert.Equal(1, run.record(0)[gameSystem.KEY_DIR_MOVE]);
			run.host = new Host(null);
			// Waiting for either phase lets the assert tell them apart; the restart must land on
			// 60, not 78.
			run.until(() => run.app.gamPha == 60 || run.app.gamPha == 78);
			Assert.Equal(60, run.app.gamPha);
		}
	}

	[Fact]
	public void short_records_round_trip_and_a_missing_record_is_refused()
	{
		using (Run run = new Run())
		{
			run.frames(1);
			// Both short limits and a negative value are included, to check that the sign and both
			// bytes come back.
			short[] data = { 1, -2, 300, short.MinValue, short.MaxValue };
			Run.call(run.host.game, "data_idx_save_short", run.app, data, 6, 0, data.Length);
			short[] back = new short[data.Length];
			// The load returns a byte count at 2 per short, so 5 shorts give 10.
			Assert.Equal(data.Length * 2, Run.call(run.host.game, "data_idx_load_short", run.app, back, 6, data.Length * 2));
			Assert.Equal(data, back);
			// Record 3 was never written, so the load returns -1.
			Assert.Equal(-1, Run.call(run.host.game, "data_idx_load", run.app, new sbyte[16], 3, 16));
		}
	}

	[Theory]
	[InlineData(333, 437, 57)]	// NEW GAME
	[InlineData(333, 557, 14)]	// HELP
	[InlineData(653, 557, 17)]	// OPTION
	[InlineData(866, 24, 106)]	// Contact
	public void each_title_button_leads_to_its_phase(int x, int y, int phase)
	{
		using (Run run = Run.at_title())
		{
			Assert.Equal("Contact | NEW GAME LOAD GAME | HELP OPTION", run.host.text());
			run.host.tap(x, y);
			run.until(() => run.app.gamPha == phase, 5);
		}
	}

	[Fact]
	public void continue_shows_with_a_quick_save_and_load_waits_for_a_save()
	{
		using (Run run = Run.at_title())
		{
			// LOAD GAME with no save leaves the phase at 7.
			run.host.tap(653, 437);
			run.frames(5);
			Assert.Equal(7, run.app.gamPha);
			// A zero-filled savedata5 of 6000 bytes is enough for CONTINUE to show after the
			// restart.
			File.WriteAllBytes(Path.Combine(run.save_dir, "savedata5"), new byte[6000]);
			run.host = new Host(null);
			run.until(() => run.app.gamPha == 7 && run.host.text().Contains("CONTINUE"));
		}
	}

	[Fact]
	public void escape_opens_the_quit_dialog_and_yes_quits()
	{
		using (Run run = Run.at_title())
		{
			run.host.key("Escape");
			run.until(() => run.host.text() == "End game?", 5);
			// At phase 12, Yes at (300, 290) sets the host's quit flag.
			run.tap_when(12, 300, 290);
			Assert.True(run.host.quit);
		}
	}

	[Fact]
	public void pause_and_resume_black_out_one_frame()
	{
		using (Run run = Run.at_title())
		{
			string title = run.host.text();
			run.host.pause();
			run.frames(1);
			// While paused, a frame draws no text; after resume the title is drawn as before.
			Assert.Equal("", run.host.text());
			run.host.resume();
			run.frames(1);
			Assert.Equal(title, run.host.text());
		}
	}

	[Fact]
	public void the_float_rectangle_helper_draws_its_four_sides()
	{
		using (Run run = new Run())
		{
			run.until(() => run.app.gamPha == 79);
			System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			System.Reflection.FieldInfo req_cnt = typeof(gameSystem).GetField("req_cnt", flags);
			// With req_cnt zeroed before the call, its value afterwards is the number of requests
			// drawRect queued, one per side.
			req_cnt.SetValue(run.host.game, 0);
			typeof(gameSystem).GetMethod("drawRect", flags, new[] { typeof(float), typeof(float), typeof(float), typeof(float) }).Invoke(run.host.game, new object[] { 10f, 20f, 30f, 40f });
			Assert.Equal(4, req_cnt.GetValue(run.host.game));
		}
	}

	[Fact]
	public void a_clipped_glyph_is_cut_at_its_scale_and_one_wholly_outside_the_clip_is_not_queued()
	{
		using (Run run = new Run())
		{
			run.until(() => run.app.gamPha == 79);
			gameSystem g = run.host.game;
			System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			System.Reflection.FieldInfo req_cnt = typeof(gameSystem).GetField("req_cnt", flags);
			req_cnt.SetValue(g, 0);
			Run.call(g, "set_font_type2", 15);	// half the atlas's size 30
			// The clip starts at x 105; at size 15 the glyph at 100 spans 100 to 115, leaving 10
			// units after the cut, and the glyph at 50 ends at 65, wholly outside the clip.
			Run.call(g, "setClip2", 105, 0, 960, 640);
			Run.call(g, "tex_font_req", "\u3042", 100f, 200f, new UnityEngine.Color(1f, 1f, 1f, 1f));
			Run.call(g, "tex_font_req", "\u3042", 50f, 200f, new UnityEngine.Color(1f, 1f, 1f, 1f));
			// Only the glyph at x 100 was queued.
			Assert.Equal(1, req_cnt.GetValue(g));
			Run.call(g, "dynamic_font_pos_recalc");
			UnityEngine.Vector3[] v = ((UnityEngine.Vector3[][])typeof(gameSystem).GetField("req_vert", flags).GetValue(g))[0];
			UnityEngine.Vector2[] uv = ((UnityEngine.Vector2[][])typeof(gameSystem).GetField("req_uv", flags).GetValue(g))[0];
			// tex_tbl[199] is taken as the font atlas, and its width turns the uv span into
			// texels.
			int w = ((UnityEngine.Texture2D[])typeof(gameSystem).GetField("tex_tbl", flags).GetValue(g))[199].width;
			// the 10 screen units left show 20 texels of the glyph
			Assert.Equal(2 * (v[1].x - v[0].x), (uv[1].x - uv[0].x) * w, 2);
		}
	}
}
