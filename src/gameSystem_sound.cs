public partial class gameSystem
{
	// サウンド ON/OFF: while the music setting is off (BGM level 0 or sound blocked) the BGM is
	// stopped and _soundFlg set; once it is on again the current bgm_no plays again.
	private void snd_on_off_chk(GameLib app)
	{
		if(app.sys_save[2] == 0 || app.sys_save[KEY_DIR_8] != 0)
		{
			if(shared_data._soundFlg == 0)
			{
				snd_stop(app, Velroren.AudioTable.CH_BGM);
				shared_data._soundFlg = 1;
			}
		}
		else if(shared_data._soundFlg != 0)
		{
			shared_data._soundFlg = 0;
			if(shared_data.bgm_no >= 0)
			{
				bgm_req(app, shared_data.bgm_no);
			}
		}
	}

	private void snd_req_set(GameLib app, int snd_no, int wait)
	{
		throw new System.NotImplementedException();
	}

	private void snd_req_chk(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private void snd_req_sound_set(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private void snd_req_sound_reset()
	{
		throw new System.NotImplementedException();
	}

	private void dam_sound_set(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private void dam_sound_reset(GameLib app)
	{
		throw new System.NotImplementedException();
	}
}
