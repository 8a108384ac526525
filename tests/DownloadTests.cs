using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using UnityEngine;
using Xunit;

// J03 data check and download (phases 60/61) and the MD5 rule it rests on.
public class DownloadTests
{
	static object call(object target, string name, params object[] args)
	{
		return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
	}

	[Fact]
	public void chk_md5_passes_a_good_file_and_fails_a_changed_byte_or_a_missing_digest()
	{
		StandIn.reset();
		gameSystem gs = new GameObject().AddComponent<gameSystem>();
		string dir = Directory.CreateTempSubdirectory("game-md5-").FullName;
		string f = Path.Combine(dir, "data00.bin"), h = Path.Combine(dir, "data00_hs.bin");
		byte[] data = { 1, 2, 3, 4, 5 };
		File.WriteAllBytes(f, data);
		File.WriteAllBytes(h, MD5.HashData(data));
		Assert.True((bool)call(gs, "chk_md5", f, h));
		data[2] ^= 1;
		File.WriteAllBytes(f, data);
		Assert.False((bool)call(gs, "chk_md5", f, h));
		File.Delete(h);
		Assert.False((bool)call(gs, "chk_md5", f, h));
		Directory.Delete(dir, true);
	}

	// runs frames until cond holds; fails after limit frames
	static void until(Host host, Func<bool> cond, int limit)
	{
		for (int i = 0; i < limit && !cond(); i++) host.frame();
		Assert.True(cond(), "phase " + host.app.gamPha + "/" + host.app.gamMod + ", text: " + host.text());
	}

	static Process serve(int port)
	{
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

	// First run: notice, consent, download prompt, download, "complete", Start Game. Second run,
	// server stopped: the files check out and phase 9 follows without a download. Third run with
	// data05.bin changed: the MD5 check asks to redownload, and with no server the retries end on
	// the error screen, whose Close quits.
	[Fact]
	public void data_is_downloaded_once_checked_later_and_a_failed_download_ends_on_the_error_screen()
	{
		string url = gameSystem.data_url;
		string save = Directory.CreateTempSubdirectory("game-dl-").FullName;
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		gameSystem.data_url = "http://127.0.0.1:" + port + "/";
		Environment.SetEnvironmentVariable("GAME_SAVE_DIR", save);
		Process server = serve(port);
		try
		{
			Host host = new Host(null);
			until(host, () => host.app.gamPha == 79 && host.buttons().Contains("12["), 600);
			host.tap(480, 300);
			until(host, () => host.app.gamPha == 111 && host.buttons().Contains("13["), 600);
			host.tap(480, 490);
			until(host, () => host.app.gamMod == gameSystem.KEY_DIR_14 && host.buttons().Contains("12["), 600);
			Assert.EndsWith("Cancel", host.text());
			host.tap(480, 338);
			until(host, () => host.app.gamMod == gameSystem.KEY_DIR_19, 100000);
			host.frame();
			Assert.Contains("Data download complete.", host.text());
			Assert.Equal(2 * 21, Directory.GetFiles(save, "data*").Length);
			Assert.Equal(gameSystem.KEY_DIR_16, File.ReadAllBytes(Path.Combine(save, "savedata0"))[gameSystem.KEY_DIR_21]);
			host.tap(480, 420);
			until(host, () => host.app.gamPha == 9, 10);

			server.Kill();
			host = new Host(null);
			bool fetched = false;
			until(host, () => { fetched |= host.app.gamPha == 61 && host.app.gamMod >= gameSystem.KEY_DIR_14; return host.app.gamPha == 9; }, 600);
			Assert.False(fetched);

			File.WriteAllBytes(Path.Combine(save, "data05.bin"), new byte[] { 1 });
			host = new Host(null);
			until(host, () => host.app.gamMod == gameSystem.KEY_DIR_15 && host.buttons().Contains("12["), 600);
			host.tap(480, 310);
			until(host, () => host.app.gamMod == gameSystem.KEY_DIR_18, 100000);
			host.frame();
			Assert.Contains("An error occurred.", host.text());
			host.tap(480, 420);
			until(host, () => host.quit, 10);
		}
		finally
		{
			if (!server.HasExited) server.Kill();
			server.WaitForExit();
			gameSystem.data_url = url;
			Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
			Directory.Delete(save, true);
		}
	}
}
