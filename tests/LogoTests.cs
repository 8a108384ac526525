using UnityEngine;
using Xunit;

// J04 company logo with the party model preload, J05 the demo movie back to the title.
public class LogoTests
{
	[Fact]
	public void logo_loads_the_party_models_then_the_demo_movie_returns_to_the_title()
	{
		using (Run run = new Run(Run.installed()))
		{
			run.until(() => run.app.gamPha == 9);
			// a save with three party members, on a device that uses the shadow models
			run.app.sys_save[gameSystem.KEY_DIR_31] = 3;
			run.app.shadow_use_flg = false;
			run.until(() => run.app.gamPha == 4);
			run.frames(1);
			for (int i = 0; i < 3; i++)
			{
				GameObject chr = gameSystem.GSYS.cobj_data_obj[i];
				Assert.Equal("cha0" + i, chr.name);
				Transform shadow = gameSystem.GSYS.cobj_data_obj[gameSystem.KEY_DIR_24 + i].transform;
				Assert.Equal("shadow", shadow.parent.name);
				Assert.Same(chr.transform, shadow.parent.parent);
			}
			int movies = StandIn.movie_requests.Count;
			run.until(() => run.app.gamPha == gameSystem.KEY_DIR_ANA_ALL4);
			run.until(() => run.app.gamPha == 7);
			Assert.EndsWith("data20.bin", StandIn.movie_requests[movies]);
		}
	}
}
