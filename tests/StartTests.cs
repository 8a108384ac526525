using System.IO;
using Xunit;

// J01 boot, J02 notice and consent, J24 pause; the save layer they rest on.
public class StartTests
{
	[Fact]
	public void first_boot_creates_the_system_save_and_the_next_boot_reads_it()
	{
		using (Run run = new Run())
		{
			run.until(() => run.app.gamPha == 79);
			Assert.Equal(1, run.record(0)[0]);
			run.host = new Host(null);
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
			run.until(() => run.app.gamPha == 79 && run.host.buttons().Contains("12["));
			run.host.tap(480, 300);
			run.until(() => run.app.gamPha == 111 && run.host.buttons().Contains("13["));
			run.host.tap(480, y);
			run.until(() => run.app.gamPha == 60);
			Assert.Equal(stored, run.record(0)[gameSystem.KEY_DIR_SHARP]);
			Assert.Equal(1, run.record(0)[gameSystem.KEY_DIR_MOVE]);
			run.host = new Host(null);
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
			short[] data = { 1, -2, 300, short.MinValue, short.MaxValue };
			Run.call(run.host.game, "data_idx_save_short", run.app, data, 6, 0, data.Length);
			short[] back = new short[data.Length];
			Assert.Equal(data.Length * 2, Run.call(run.host.game, "data_idx_load_short", run.app, back, 6, data.Length * 2));
			Assert.Equal(data, back);
			Assert.Equal(-1, Run.call(run.host.game, "data_idx_load", run.app, new sbyte[16], 3, 16));
		}
	}
}
