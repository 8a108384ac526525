using System;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A game started by the host example, with its own save folder.
public class Run : IDisposable
{
	public readonly string save_dir;
	public Host host;

	public Run(string save = null)
	{
		save_dir = save ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(save_dir);
		Environment.SetEnvironmentVariable("GAME_SAVE_DIR", save_dir);
		host = new Host(null);
	}

	public gameSystem.GameLib app => host.app;

	// runs frames until cond holds; fails after limit frames
	public void until(Func<bool> cond, int limit = 600)
	{
		for (int i = 0; i < limit; i++)
		{
			if (cond()) return;
			host.frame();
		}
		Assert.True(cond(), "not reached in " + limit + " frames; phase " + app.gamPha + "/" + app.gamMod + ", text: " + host.text());
	}

	public void frames(int n) { for (int i = 0; i < n; i++) host.frame(); }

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
}
