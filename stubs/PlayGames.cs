// Stand-in for the games service (sign-in and achievements) that GSYS.gpg_* call. The player is
// signed out until signing in through it; achievements reported are only listed, and the
// achievement board opens nothing.
using System.Collections.Generic;

public static class PlayGames {
	public static bool signed_in;
	public static readonly List<string> reported = new List<string>();	// achievement ids, in order

	public static void sign_in() { signed_in = true; }
	public static void sign_out() { signed_in = false; }
	public static void report(string id, float percent) { if (signed_in) reported.Add(id); }
	public static void show_achievements() {}
}
