using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A game started by the host example, with its own save folder.
public class Run : IDisposable
{
	public readonly string save_dir;
	public Host host;

	public Run(string from = null)
	{
		save_dir = Directory.CreateTempSubdirectory("game-test-").FullName;
		if (from != null)
		{
			foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(save_dir, Path.GetFileName(f)));
		}
		Environment.SetEnvironmentVariable("GAME_SAVE_DIR", save_dir);
		host = new Host(null);
	}

	public gameSystem.GameLib app => host.app;

	// runs frames until cond holds; fails after limit frames
	public void until(Func<bool> cond, int limit = 600)
	{
		for (int i = 0; i < limit && !cond(); i++) host.frame();
		Assert.True(cond(), "not reached in " + limit + " frames; phase " + app.gamPha + "/" + app.gamMod + ", text: " + host.text());
	}

	public void frames(int n) { for (int i = 0; i < n; i++) host.frame(); }

	// taps (x, y) once button slot is on screen
	public void tap_when(int slot, int x, int y)
	{
		host.frame();
		until(() => (" " + host.buttons()).Contains(" " + slot + "["));
		host.tap(x, y);
		host.frame();
	}

	// the save file savedataN as the game wrote it
	public byte[] record(int n) => File.ReadAllBytes(Path.Combine(save_dir, "savedata" + n));

	public static object call(object target, string name, params object[] args)
	{
		return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(target, args);
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
		try { Directory.Delete(save_dir, true); } catch (IOException) { }
	}

	// python3's http.server on a free port serving server/, with gameSystem.data_url pointing at it
	public static Process serve()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		gameSystem.data_url = "http://127.0.0.1:" + port + "/";
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "server", "serve.sh"))) dir = Path.GetDirectoryName(dir);
		ProcessStartInfo psi = new ProcessStartInfo("python3", "-m http.server " + port + " --bind 127.0.0.1 --directory " + Path.Combine(dir, "server"));
		psi.RedirectStandardOutput = psi.RedirectStandardError = true;
		Process p = Process.Start(psi);
		p.BeginOutputReadLine();
		p.BeginErrorReadLine();
		using (HttpClient client = new HttpClient())
		{
			for (int i = 0; i < 100; i++)
			{
				try { client.GetAsync(gameSystem.data_url).Result.Dispose(); return p; }
				catch (AggregateException) { Thread.Sleep(100); }
			}
		}
		return p;
	}

	// the first start as a player makes it: notice, consent Yes, data download, Start Game
	public void first_start()
	{
		tap_when(12, 480, 300);
		tap_when(13, 480, 490);
		until(() => app.gamMod == gameSystem.KEY_DIR_14 && host.buttons().Contains("12["));
		host.tap(480, 338);
		until(() => app.gamMod == gameSystem.KEY_DIR_19, 100000);
		tap_when(12, 480, 420);
	}

	static string installed_dir;

	// a save folder as the first start leaves it (consent given, data downloaded)
	public static string installed()
	{
		if (installed_dir != null) return installed_dir;
		Process server = serve();
		try
		{
			using (Run run = new Run())
			{
				run.first_start();
				run.until(() => run.app.gamPha == 9);
				installed_dir = Directory.CreateTempSubdirectory("game-installed-").FullName;
				foreach (string f in Directory.GetFiles(run.save_dir)) File.Copy(f, Path.Combine(installed_dir, Path.GetFileName(f)));
			}
		}
		finally
		{
			server.Kill();
			server.WaitForExit();
		}
		return installed_dir;
	}

	// a started game on the title screen
	public static Run at_title()
	{
		Run run = new Run(installed());
		run.until(() => run.app.gamPha == 7 && run.host.buttons().Contains("12["));
		run.frames(10);	// the title fades in before it takes taps
		return run;
	}

	// a new game (EASY) standing in Ardel; texts show at once
	public static Run new_game()
	{
		Run run = at_title();
		run.host.tap(333, 437);
		run.until(() => run.app.gamPha == 57);
		run.frames(10);
		run.host.tap(333, 437);
		run.until(run.idle);
		run.app.sys_save[6] = 2;
		return run;
	}

	// the party stands still on the map, no event or message running
	public bool idle()
	{
		gameSystem.GameLib a = app;
		return a.gamPha == 13 && a.eveChrCnt > 0 && a.joy_wait == 0 && a.ply_next_pos_wait == 0 && a.ply_next_pos_set_wait == 0 && a.ply_next_pos_x == -1 && a.efe_draw_flg == 0 && a.scr_msg_wait == 0
			&& a.scr_hensu[0] == 0 && a.scr_hensu[3] == 0 && a.scr_flg[36] == 0 && a.scr_hensu[301] == 0
			&& a.gchr_x[a.plyIdx] == a.gchr_object_x[a.plyIdx] && a.gchr_y[a.plyIdx] == a.gchr_object_y[a.plyIdx];
	}

	// taps tile (tx, ty) of the map on screen and lets the party go there (or talk)
	public void walk(int tx, int ty)
	{
		host.tap(tx * 60 + 30 - app.scr_x, ty * 60 + 30 - app.scr_y);
		frames(2);
		until(() => idle() || app.scr_msg_wait != 0 || app.gamPha != 13);
	}

	// waits for the choice of a message (scr_msg_wait 2) and taps answer n
	public void answer(int n)
	{
		until(() => app.scr_msg_wait != 0);
		for (int i = 0; i < 20 && !(app.scr_msg_wait == 2 && host.buttons().Contains("12[")); i++)
		{
			frames(6);
			if (app.scr_msg_wait == 1) host.tap(480, 300);
		}
		frames(10);
		host.tap(480, 517 + n * 66);
		if (n != 0)	// a talk: the first tap on another answer moves the cursor there
		{
			frames(10);
			host.tap(480, 517 + n * 66);
		}
		frames(2);
	}

	// taps through the message window until it closes
	public void read()
	{
		until(() => app.scr_msg_wait != 0);
		for (int i = 0; i < 20 && app.scr_msg_wait != 0; i++)
		{
			frames(6);
			if (app.scr_msg_wait == 1) host.tap(480, 300);
		}
		until(() => app.scr_msg_wait == 0);
	}
}
