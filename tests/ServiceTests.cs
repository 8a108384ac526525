/*
 * Drives the game through Run and Host and checks what it asks of the outside services: the URLs
 * it opens, the points it credits from Binding.point_add, the achievement bits it writes to the
 * gc_save file and reports to PlayGames, and the sign-in state. Private game fields are read and
 * written by reflection through info, get and set, so a test can raise a request flag and then let
 * frames run for the game to act on it. Replacing run.host with a new Host starts the game again
 * over the same save directory, which is how the tests check that something was kept. Static state
 * such as Binding.point_add and PlayGames.signed_in is put back in finally blocks so that one test
 * does not leak into the next.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// J11 links and web view, J12 point shop and purchases, J23 achievements and sign-in: the game's
// code over the stand-ins of the billing, web view and games services.
public class ServiceTests
{
	/// <summary>
	/// Finds an instance field whether it is public or not; a wrong name gives null, and get or set
	/// then throws.
	/// </summary>
	static FieldInfo info(object o, string name) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
	static object get(object o, string name) => info(o, name).GetValue(o);
	static void set(object o, string name, object v) => info(o, name).SetValue(o, v);

	/// <summary>
	/// Reads the point balance through the game's own sint_get on kakin_hensu at index 0.
	/// </summary>
	static int points(Run run) => (int)Run.call(run.host.game, "sint_get", run.app, run.app.kakin_hensu, 0);

	static string gc_save(Run run) => Path.Combine(run.save_dir, "gc_save");

	// the title after the fade-in
	static void back_at_title(Run run)
	{
		// Phase 7 alone is not enough; the extra frames give the fade-in time to end before the
		// next tap or text check.
		run.until(() => run.app.gamPha == 7, 10);
		run.frames(10);
	}

	[Fact]
	public void contact_and_the_social_page_ask_the_stand_in_and_return_to_the_title()
	{
		using (Run run = Run.at_title())
		{
			run.host.tap(866, 24);	// Contact
			run.until(() => run.app.gamPha == 106, 5);
			back_at_title(run);
			// The contact page is opened once, under the otoiawase key with the app id text as it
			// stands.
			Assert.Equal(new[] { "otoiawase:YOUR_APP_ID" }, StandIn.opened_urls);

			// the Facebook button shows on the next launch
			run.host = new Host(null);
			// Waiting for the button id "23[" as well as phase 7 makes sure the button is there
			// before the tap at (94, 24).
			run.until(() => run.app.gamPha == 7 && run.host.buttons().Contains("23["));
			run.frames(10);
			run.host.tap(94, 24);
			run.until(() => run.app.gamPha == 101, 5);
			Assert.Contains("Access our Facebook page!", run.host.text());
			run.tap_when(10, 480, 514);
			back_at_title(run);
			// The earlier contact URL is not listed, so the list starts over with the new Host.
			Assert.Equal(new[] { "fb://profile/146054502129871" }, StandIn.opened_urls);
			// Once the page has been visited, the title no longer shows that button's text.
			Assert.DoesNotContain("Facebook", run.host.text());
		}
	}

	[Fact]
	public void points_are_credited_only_when_paid_saved_at_once_and_capped()
	{
		using (Run run = Run.at_title())
		{
			try
			{
				// With point_add at 0, neither request credits anything.
				foreach (int request in new[] { 6, 7 })	// buy, update point info
				{
					set(run.host.game, "kakin_req_flg", request);
					run.frames(3);
					Assert.Equal(0, points(run));
				}
				// With no credit there is no save either.
				Assert.False(File.Exists(Path.Combine(run.save_dir, "savedata6")));

				Binding.point_add = 500;
				set(run.host.game, "kakin_req_flg", 6);
				run.frames(3);
				Assert.Equal(500, points(run));
				set(run.host.game, "kakin_req_flg", 7);
				run.frames(3);
				Assert.Equal(500, points(run));	// taken once
				// The restart reads the balance back from the save, which shows that the credit
				// was written at once.
				run.host = new Host(null);
				run.until(() => run.app.gamPha == 7);
				Assert.Equal(500, points(run));

				// 500 + 99600 = 100100, which the balance caps at 99999; the capped value is the
				// one that is saved.
				Binding.point_add = 99600;
				set(run.host.game, "kakin_req_flg", 7);
				run.frames(3);
				Assert.Equal(99999, points(run));
				run.host = new Host(null);
				run.until(() => run.app.gamPha == 7);
				Assert.Equal(99999, points(run));
			}
			finally
			{
				// point_add is static, so it is reset even when an assertion fails.
				Binding.point_add = 0;
			}
		}
	}

	[Fact]
	public void an_achievement_shows_its_banner_once_and_is_kept_across_a_restart()
	{
		using (Run run = Run.at_title())
		{
			Run.call(run.host.game, "scr_trophy_set", run.app, 0, 3);	// script: scr_hensu[1997] = 3
			run.until(() => run.host.text().Contains("Achievement Unlocked | Trophy 4"), 10);
			run.until(() => !run.host.text().Contains("Achievement"), 100);
			run.frames(60);
			Assert.DoesNotContain("Achievement", run.host.text());
			// Index 3 sets bit 3, so the first byte is 8; the file has 8 bytes and the rest are
			// zero.
			Assert.Equal(new byte[] { 8, 0, 0, 0, 0, 0, 0, 0 }, File.ReadAllBytes(gc_save(run)));

			run.host = new Host(null);
			run.until(() => run.app.gamPha == 7);
			// After the restart, game_center_save holds four sbytes that match the first four
			// bytes of the file.
			Assert.Equal(new sbyte[] { 8, 0, 0, 0 }, get(run.host.game, "game_center_save"));
		}
	}

	[Fact]
	public void an_achievement_file_cut_short_is_read_as_far_as_it_goes()
	{
		using (Run run = Run.at_title())
		{
			// Three bytes instead of eight: the load must take what is there, leave the rest at
			// zero and throw nothing.
			File.WriteAllBytes(gc_save(run), new byte[] { 8, 0, 0 });
			run.host = new Host(null);
			run.until(() => run.app.gamPha == 7);
			Assert.Empty(StandIn.exceptions);
			Assert.Equal(new sbyte[] { 8, 0, 0, 0 }, get(run.host.game, "game_center_save"));
		}
	}

	[Fact]
	public void a_sync_reports_each_earned_achievement_once_and_only_when_signed_in()
	{
		using (Run run = Run.at_title())
		{
			try
			{
				Run.call(run.host.game, "trophy_set", run.app, 0, 0);
				Run.call(run.host.game, "trophy_set", run.app, 0, 2);
				Run.call(run.host.game, "trophy_set", run.app, 0, 2);
				// Trophies 0 and 2 set bits 0 and 2, and 1 + 4 = 5; setting 2 a second time
				// changes nothing.
				Assert.Equal(5, File.ReadAllBytes(gc_save(run))[0]);
				run.frames(100);	// banners
				// what the achievement button asks for: sync, then the board
				foreach (bool signed_in in new[] { false, true })
				{
					// Signed out on the first pass the sync reports nothing; signed in on the
					// second, each earned trophy is reported once.
					PlayGames.signed_in = signed_in;
					set(run.host.game, "game_center_access_mode", 2);
					set(run.host.game, "game_center_access", 1);
					// Access mode 2 with access 1 starts the request, and the field returns to 0
					// when the request ends.
					run.until(() => (int)get(run.host.game, "game_center_access") == 0, 40);
				}
				Assert.Equal(new[] { "achievement_00", "achievement_02" }, PlayGames.reported);
				// The second four bytes now match the first; they track what has been reported.
				Assert.Equal(new byte[] { 5, 0, 0, 0, 5, 0, 0, 0 }, File.ReadAllBytes(gc_save(run)));
			}
			finally
			{
				PlayGames.signed_in = false;
				PlayGames.reported.Clear();
			}
		}
	}

	[Fact]
	public void the_sign_in_button_signs_in_and_out_and_the_achievement_button_shows_only_when_signed_in()
	{
		using (Run run = Run.at_title())
		{
			try
			{
				object game = run.host.game;
				// With no input, a single ctrl call after init shows no achievement button "41["
				// while signed out.
				Run.call(game, "gpg_key_init", run.app);
				Run.call(game, "gpg_key_ctrl", run.app);
				Assert.DoesNotContain("41[", run.host.buttons());
				foreach (bool signed_in in new[] { true, false })
				{
					// A trigger on KEY_DIR_30 presses the sign-in button, and each press switches
					// the state: in first, then out.
					run.app.joyTrg = 1L << gameSystem.KEY_DIR_30;
					Run.call(game, "gpg_key_ctrl", run.app);
					run.app.joyTrg = 0;
					Assert.Equal(signed_in, PlayGames.signed_in);
					// The sign-in state is also written to record 0 at KEY_DIR_ANA_ALL.
					Assert.Equal(signed_in ? 1 : 0, run.record(0)[gameSystem.KEY_DIR_ANA_ALL]);
					for (int i = 0; i < 4; i++) Run.call(game, "gpg_key_ctrl", run.app);	// the button's wait
					run.frames(1);	// releases the slots
					Run.call(game, "gpg_key_ctrl", run.app);
					Assert.Equal(signed_in, run.host.buttons().Contains("41["));
				}
			}
			finally
			{
				PlayGames.signed_in = false;
			}
		}
	}

	[Fact]
	public void a_player_signed_in_is_signed_in_again_on_the_next_start()
	{
		using (Run run = Run.at_title())
		{
			try
			{
				Run.call(run.host.game, "gpg_key_init", run.app);
				run.app.joyTrg = 1L << gameSystem.KEY_DIR_30;
				Run.call(run.host.game, "gpg_key_ctrl", run.app);
				run.app.joyTrg = 0;
				// With the session ended here, only the saved choice can sign the player in again
				// after the restart.
				PlayGames.sign_out();	// the service's session ends with the app
				run.host = new Host(null);
				run.until(() => run.app.gamPha == 7);
				Assert.True(PlayGames.signed_in);
			}
			finally
			{
				PlayGames.signed_in = false;
			}
		}
	}

	[Fact]
	public void the_web_view_opens_its_page_and_the_soft_key_closes_it()
	{
		using (Run run = Run.new_game())
		{
			ShopTests.open_point_menu(run);
			// what the point shop's legal notice (group 3) does in a verified build
			run.app.selGrp = 3;
			run.app.selSys = 1;
			// data_url plus the page name gives the URL the web view must report as opened.
			string url = gameSystem.data_url + "asct.html";
			Run.call(run.host.game, "web_view_req", url, 30, 100, 900, 500);
			run.until(() => StandIn.opened_urls.Contains(url), 5);
			run.host.tap(30, 30);	// BACK
			// Closing the view sets selSys back to 0, and its control phase returns to 0.
			run.until(() => run.app.selSys == 0, 5);
			Assert.Equal(0, get(run.host.game, "web_view_ctrl_pha"));
		}
	}
}
