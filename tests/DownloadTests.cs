using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using UnityEngine;
using Xunit;

// J03 data check and download (phases 60/61) and the MD5 rule it rests on.
public class DownloadTests
{
	[Fact]
	public void chk_md5_passes_a_good_file_and_fails_a_changed_byte_or_a_missing_digest()
	{
		using (Run run = new Run())
		{
			string f = Path.Combine(run.save_dir, "data00.bin"), h = Path.Combine(run.save_dir, "data00_hs.bin");
			byte[] data = { 1, 2, 3, 4, 5 };
			File.WriteAllBytes(f, data);
			File.WriteAllBytes(h, MD5.HashData(data));
			Assert.True((bool)Run.call(run.host.game, "chk_md5", f, h));
			data[2] ^= 1;
			File.WriteAllBytes(f, data);
			Assert.False((bool)Run.call(run.host.game, "chk_md5", f, h));
			File.Delete(h);
			Assert.False((bool)Run.call(run.host.game, "chk_md5", f, h));
		}
	}

	// data00 fails its check; data01, in two parts that check out, has lost its whole file: it is
	// built again from its own parts and only data00 is left to download
	[Fact]
	public void a_split_file_missing_whole_is_rebuilt_from_its_own_parts()
	{
		using (Run run = new Run(Run.installed()))
		{
			string dir = run.save_dir;
			((int[])typeof(gameSystem).GetField("sub_download_file_tbl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(run.host.game))[1] = 2;
			byte[][] parts = { new byte[] { 1, 2 }, new byte[] { 3 } };
			for (int p = 0; p < 2; p++)
			{
				File.WriteAllBytes(Path.Combine(dir, "X0" + p + "data01.bin"), parts[p]);
				File.WriteAllBytes(Path.Combine(dir, "X0" + p + "data01_hs.bin"), MD5.HashData(parts[p]));
			}
			File.WriteAllBytes(Path.Combine(dir, "data01_hs.bin"), MD5.HashData(new byte[] { 1, 2, 3 }));
			File.Delete(Path.Combine(dir, "data01.bin"));
			File.WriteAllBytes(Path.Combine(dir, "data00.bin"), new byte[] { 1 });
			run.until(() => run.app.gamMod == gameSystem.KEY_DIR_15 && run.host.buttons().Contains("12[") || run.app.gamMod == gameSystem.KEY_DIR_18);
			Assert.Equal(gameSystem.KEY_DIR_15, run.app.gamMod);
			Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(dir, "data01.bin")));
		}
	}

	// First run: the files are downloaded and checked. Second run, server stopped: they check out
	// and the logo follows without a download. Third run with data05.bin changed: the redownload
	// fails and the error screen's Close quits.
	[Fact]
	public void data_is_downloaded_once_checked_later_and_a_failed_download_ends_on_the_error_screen()
	{
		Process server = Run.serve();
		using (Run run = new Run())
		{
			try
			{
				run.first_start();
				run.until(() => run.app.gamPha == 9);
				Assert.Equal(2 * 21, Directory.GetFiles(run.save_dir, "data*").Length);
			}
			finally
			{
				server.Kill();
				server.WaitForExit();
			}
			run.host = new Host(null);
			bool fetched = false;
			run.until(() => { fetched |= run.app.gamPha == 61 && run.app.gamMod >= gameSystem.KEY_DIR_14; return run.app.gamPha == 9; });
			Assert.False(fetched);

			File.WriteAllBytes(Path.Combine(run.save_dir, "data05.bin"), new byte[] { 1 });
			run.host = new Host(null);
			run.until(() => run.app.gamMod == gameSystem.KEY_DIR_15 && run.host.buttons().Contains("12["));
			run.host.tap(480, 310);
			run.until(() => run.app.gamMod == gameSystem.KEY_DIR_18, 100000);
			run.host.frame();
			Assert.Contains("An error occurred.", run.host.text());
			run.host.tap(480, 420);
			run.until(() => run.host.quit, 10);
		}
	}
}
