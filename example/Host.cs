using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

// The engine's part for the game: the scene it looks up and the frames Unity would run, with the
// input of a player and a trace of what the game shows.
public class Host
{
	public const float frame_time = 1f / 30f;

	public readonly gameSystem game;
	public int frame_no;
	readonly TextWriter trace;
	readonly List<Action> next_frame = new List<Action>();
	int last_pha = -1, last_mod = -1, urls_seen, movies_seen, errors_seen;
	string last_text = "", last_buttons = "";

	static readonly FieldInfo button_field = typeof(gameSystem).GetField("sys_button_key", BindingFlags.NonPublic | BindingFlags.Static);

	public Host(TextWriter trace)
	{
		this.trace = trace;
		StandIn.reset();
		GameObject cam = new GameObject();
		cam.name = "Main Camera";
		cam.AddComponent<Camera>();
		game = cam.AddComponent<gameSystem>();
		cam.AddComponent<clear>();
		GameObject light = new GameObject();
		light.name = "Directional light";
		light.AddComponent<Light>();
		GameObject particle = new GameObject();
		particle.name = "Particle2";
		particle.AddComponent<ParticleScript2>();
	}

	public gameSystem.GameLib app => game.gameLibWork;
	public bool quit => StandIn.quit_requested;

	// a touch on the 960x640 game screen by finger 0 (or another): down this frame, up the next
	public void tap(int x, int y, int finger = 0)
	{
		float px = x, py = StandIn.screen_height - y;
		StandIn.touch(finger, px, py, TouchPhase.Began);
		next_frame.Add(() => StandIn.touch(finger, px, py, TouchPhase.Ended));
	}

	// a key pressed this frame, released the next
	public void key(string name)
	{
		KeyCode code = (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
		StandIn.key_press(code);
		next_frame.Add(() => StandIn.key_release(code));
	}

	public void pause() { StandIn.application_pause(true); }
	public void resume() { StandIn.application_pause(false); }

	public void frame()
	{
		// while a download is under way, frames take real time, as on the device
		if (StandIn.loading) System.Threading.Thread.Sleep((int)(frame_time * 1000));
		StandIn.frame(frame_time);
		frame_no++;
		List<Action> pending = new List<Action>(next_frame);
		next_frame.Clear();
		foreach (Action a in pending) a();
		report();
	}

	// the button slots registered now, as "slot[x,y,w,h]"
	public string buttons()
	{
		long[,] key = (long[,])button_field.GetValue(null);
		List<string> list = new List<string>();
		for (int i = 0; i < key.GetLength(0); i++)
		{
			if (key[i, 0] != -1 && key[i, 2] > 0 && key[i, 3] > 0)
				list.Add(i + "[" + key[i, 0] + "," + key[i, 1] + "," + key[i, 2] + "," + key[i, 3] + "]");
		}
		return string.Join(" ", list);
	}

	public string text() { return string.Join(" | ", StandIn.drawn_text()); }

	void report()
	{
		if (trace == null) return;
		if (app.gamPha != last_pha || app.gamMod != last_mod)
		{
			last_pha = app.gamPha;
			last_mod = app.gamMod;
			trace.WriteLine(frame_no + " phase " + last_pha + "/" + last_mod);
		}
		string t = text();
		if (t != last_text)
		{
			last_text = t;
			trace.WriteLine(frame_no + " text: " + t);
		}
		string b = buttons();
		if (b != last_buttons)
		{
			last_buttons = b;
			trace.WriteLine(frame_no + " buttons: " + b);
		}
		for (; urls_seen < StandIn.opened_urls.Count; urls_seen++) trace.WriteLine(frame_no + " url: " + StandIn.opened_urls[urls_seen]);
		for (; movies_seen < StandIn.movie_requests.Count; movies_seen++) trace.WriteLine(frame_no + " movie: " + StandIn.movie_requests[movies_seen]);
		for (; errors_seen < StandIn.exceptions.Count; errors_seen++) trace.WriteLine(frame_no + " error: " + StandIn.exceptions[errors_seen].GetType().Name + ": " + StandIn.exceptions[errors_seen].Message);
		if (quit) trace.WriteLine(frame_no + " quit");
	}
}
