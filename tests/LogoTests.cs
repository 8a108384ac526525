using UnityEngine;
using Xunit;

// The game's globals (StandIn, Glb.Wk, GSYS) are shared: these run alone.
[CollectionDefinition("LogoTests", DisableParallelization = true)]
public class LogoTestsCollection { }

// J04 company logo with the party model preload, J05 the demo movie back to the title.
[Collection("LogoTests")]
public class LogoTests
{
	static int run_until(Host host, int pha, int max)
	{
		for (int i = 0; i < max && host.app.gamPha != pha; i++) host.frame();
		return host.app.gamPha;
	}

	[Fact]
	public void logo_loads_the_party_models_then_the_demo_movie_returns_to_the_title()
	{
		Host host = new Host(null);
		host.frame();
		// The boot before the logo (notice, data check) is not this job: start at phase 9 with a
		// save that has three party models and a device that uses the shadow models.
		host.app.gamPha = 9;
		host.app.fade_cnt = 0;
		host.app.sys_save[gameSystem.KEY_DIR_31] = 3;
		host.app.shadow_use_flg = false;

		Assert.Equal(4, run_until(host, 4, 20));
		host.frame();
		for (int i = 0; i < 3; i++)
		{
			GameObject chr = gameSystem.GSYS.cobj_data_obj[i];
			Assert.NotNull(chr);
			Assert.Equal("cha0" + i, chr.name);
			Transform shadow = gameSystem.GSYS.cobj_data_obj[gameSystem.KEY_DIR_24 + i].transform;
			Assert.Equal("shadow", shadow.parent.name);
			Assert.Same(chr.transform, shadow.parent.parent);
		}

		int movies = StandIn.movie_requests.Count;
		Assert.Equal(gameSystem.KEY_DIR_ANA_ALL4, run_until(host, gameSystem.KEY_DIR_ANA_ALL4, 100));
		Assert.Equal(5, run_until(host, 5, 20));
		Assert.True(StandIn.movie_requests.Count > movies);
		Assert.EndsWith("data20.bin", StandIn.movie_requests[movies]);
	}
}
