using System.Reflection;
using UnityEngine;
using Xunit;

// Rules of the sound layer the title, options and map rest on, through the game's own calls.
public class SoundTests
{
	const float frame = 1f / 30f;

	static gameSystem make_game()
	{
		StandIn.reset();
		gameSystem gs = new GameObject().AddComponent<gameSystem>();
		gs.enabled = false;	// no boot: only the calls below run
		gs.gameLibWork.sys_save[2] = 50;
		gs.gameLibWork.sys_save[26] = 50;
		return gs;
	}

	static void call(gameSystem gs, string name, params object[] args)
	{
		typeof(gameSystem).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gs, args);
	}

	// channel 0 BGM, 1-3 SE, 4 jingle
	static AudioSource[] channels()
	{
		return GameObject.Find("SndDrv").GetComponentsInChildren<AudioSource>();
	}

	[Fact]
	public void a_jingle_stops_the_bgm_and_the_bgm_comes_back_after_it()
	{
		gameSystem gs = make_game();
		call(gs, "bgm_req", gs.gameLibWork, 8);
		Velroren.SndDrv.snd_drv_ctrl();
		Assert.True(channels()[0].isPlaying);

		call(gs, "snd_req_sub", gs.gameLibWork, 5, 1);
		for (int i = 0; i < 45; i++)
		{
			StandIn.frame(frame);
			Velroren.SndDrv.snd_drv_ctrl();
			if (i == 10)
			{
				call(gs, "bgm_req", gs.gameLibWork, 8);	// asked again during the jingle, it waits
				Assert.True(channels()[4].isPlaying);
				Assert.False(channels()[0].isPlaying);
			}
		}
		Assert.False(channels()[4].isPlaying);
		Assert.True(channels()[0].isPlaying);
		Assert.Equal("bgm08", channels()[0].clip.name);
	}

	[Fact]
	public void music_level_0_stops_the_bgm_and_raising_it_plays_the_same_bgm_again()
	{
		gameSystem gs = make_game();
		call(gs, "bgm_req", gs.gameLibWork, 0);
		call(gs, "snd_on_off_chk", gs.gameLibWork);

		// the options slider, as menu_option_draw moves it
		gs.gameLibWork.sys_save[2] = 0;
		call(gs, "snd_vol_chg_idx", 0, 0f);
		call(gs, "snd_on_off_chk", gs.gameLibWork);
		Assert.False(channels()[0].isPlaying);

		gs.gameLibWork.sys_save[2] = 40;
		call(gs, "snd_vol_chg_idx", 0, 40f);
		call(gs, "snd_on_off_chk", gs.gameLibWork);
		Assert.True(channels()[0].isPlaying);
		Assert.Equal("bgm00", channels()[0].clip.name);
		Assert.Equal(0.4f, channels()[0].volume, 3);
	}
}
