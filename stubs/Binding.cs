// Stand-in for the native platform plugin "Binding" (device paths, purchase "point" plugin, tamper
// check, web pages, news banner, analytics). It answers as a device without the plugin's services:
// the build is not verified, nothing is bought, the network is the machine's, and the rest does
// nothing.
// Pages and the contact form it would open are only recorded, where the host reads the addresses
// Application.OpenURL was asked for. Saves go to $GAME_SAVE_DIR, or to save/ under the working
// directory.
using System;
using System.IO;
using UnityEngine;

public static class Binding {
	public static string mem_path { get { return save_dir(); } }
	public static string sdcard_path { get { return null; } }	// no external storage
	public static string package_name { get { return "game"; } }

	static string save_dir() {
		string dir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
		if (string.IsNullOrEmpty(dir)) {
			dir = Path.Combine(Directory.GetCurrentDirectory(), "save");
		}
		Directory.CreateDirectory(dir);
		dir = dir.Replace('\\', '/');
		return dir.EndsWith("/") ? dir : dir + "/";
	}

	public static void exe_plugin_init() {}
	public static void exe_plugin_end() {}
	public static bool sdcard_read_chk() { return false; }
	public static string model_name_get() { return "stand-in"; }
	public static string ver_str_get() { return "1.0.0"; }
	// the machine's own network state
	public static bool netWorkCheck() { return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable(); }

	// Purchases: the dialog is closed (-1) and the store has no points for the player, so none
	// are added. Only a test sets point_add (points paid for and not yet given to the game); the
	// game takes them once.
	public static int point_add;

	public static void priritec_plugin_init() {}
	public static void priritec_plugin_reset() {}
	public static void priritec_plugin_end() {}
	public static void priritec_point_buy() {}
	public static void priritec_point_chk() {}
	public static int priritec_point_dialog() { return -1; }
	public static int user_priritec_point_add_get() { int n = point_add; point_add = 0; return n; }

	// Nonzero is an unverified build (shared_data.crack_flg != 0).
	public static int crack_chk() { return 1; }
	public static int xplay_chk() { return 0; }
	public static int xplay_key_chk() { return 0; }

	// the app link is recorded (its web address is the fallback where no app takes the link)
	public static int jump_web_page2(string url, string err_url) { Application.OpenURL(url); return 0; }
	// the contact form of the app
	public static void otoiawase_req(string app_id) { Application.OpenURL("otoiawase:" + app_id); }
	public static void news_req(int x, int y) {}
	public static void news_release() {}

	public static void analytics_create() {}
	public static void analytics_destroy() {}
	public static void analytics_send(string category, string action, string label, long value) {}
}
