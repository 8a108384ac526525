using Xunit;

// J22 the ending: the elder of Ardel ends the adventure (scr_hensu[6] = 10), the ending text
// scrolls (phase 43), the clear-save notice (44) leads to the save screen, then the title.
public class EndingTests
{
	static void tap(Run run, int x, int y, int wait = 15)
	{
		run.host.tap(x, y);
		run.frames(wait);
	}

	static void ask_the_elder(Run run, int answer)
	{
		run.walk(2, 5);
		run.walk(2, 2);
		run.answer(answer);
		run.read();
	}

	[Fact]
	public void the_ending_scrolls_saves_the_clear_data_and_returns_to_the_title()
	{
		using (Run run = Run.new_game())
		{
			ask_the_elder(run, 0);
			run.until(() => run.app.gamPha == 43, 10);
			run.until(() => run.host.text().Contains("The darkness over Whisper Field has lifted."), 100);
			run.until(() => run.host.text().Contains("THE END | Thank you for playing."), 400);
			run.until(() => run.app.gamPha == 44 && run.host.text().Contains("When you save completed data"), 400);

			run.frames(10);
			tap(run, 480, 300);
			run.until(() => run.app.gamPha == 25 && run.host.buttons().Contains("16["));
			tap(run, 480, 160);	// DATA.1
			tap(run, 480, 160);
			tap(run, 312, 292);	// Yes
			run.until(() => run.host.text().Contains("◆Ardel"), 10);	// the clear mark (scr_hensu[90]) read back from the record
			Assert.Equal(1, run.app.sys_save[gameSystem.KEY_DIR_7]);
			Assert.True(run.record(2).Length > 0);

			tap(run, 480, 300);
			tap(run, 30, 30);	// BACK
			Assert.Contains("Return to Title Screen?", run.host.text());
			tap(run, 312, 292);	// Yes
			run.until(() => run.app.gamPha == 7 && run.host.text().Contains("CONTINUE"), 60);
		}
	}

	[Fact]
	public void answering_no_keeps_the_adventure_going()
	{
		using (Run run = Run.new_game())
		{
			ask_the_elder(run, 1);
			run.until(run.idle);
			run.frames(30);
			Assert.Equal(13, run.app.gamPha);
			Assert.Equal(0, run.app.scr_hensu[6]);
		}
	}
}
