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
		// Queued in btl_skl_snd_req as (se, frames to wait); -1 marks a free row.
		for (int i = 0; i < shared_data.btl_skl_snd_req.Length; i++)
		{
			if (shared_data.btl_skl_snd_req[i][0] == -1)
			{
				shared_data.btl_skl_snd_req[i][0] = (short)snd_no;
				shared_data.btl_skl_snd_req[i][1] = (short)wait;
				break;
			}
		}
	}

	private void snd_req_chk(GameLib app)
	{
		// A queued sound whose wait has run out moves to btl_skl_snd_req_end, which
		// snd_req_sound_set plays.
		int i;
		int j;
		for (i = 0; i < shared_data.btl_skl_snd_req.Length; i++)
		{
			if (shared_data.btl_skl_snd_req[i][0] == -1)
			{
				continue;
			}
			if (shared_data.btl_skl_snd_req[i][1] > 0)
			{
				shared_data.btl_skl_snd_req[i][1]--;
				continue;
			}
			for (j = 0; j < shared_data.btl_skl_snd_req_end.Length; j++)
			{
				if (shared_data.btl_skl_snd_req_end[j][0] == -1)
				{
					shared_data.btl_skl_snd_req_end[j][0] = shared_data.btl_skl_snd_req[i][0];
					break;
				}
			}
			shared_data.btl_skl_snd_req[i][0] = -1;
		}
	}

	private void snd_req_sound_set(GameLib app)
	{
		for (int i = 0; i < shared_data.btl_skl_snd_req_end.Length; i++)
		{
			if (shared_data.btl_skl_snd_req_end[i][0] != -1)
			{
				snd_req_sub(app, shared_data.btl_skl_snd_req_end[i][0], 1);
				shared_data.btl_skl_snd_req_end[i][0] = -1;
			}
		}
	}

	private void snd_req_sound_reset()
	{
		for (int i = 0; i < shared_data.btl_skl_snd_req.Length; i++)
		{
			shared_data.btl_skl_snd_req[i][0] = shared_data.btl_skl_snd_req_end[i][0] = -1;
			shared_data.btl_skl_snd_req[i][1] = shared_data.btl_skl_snd_req_end[i][1] = 0;
		}
	}

	private void dam_sound_set(GameLib app)
	{
		// req_dam_sound holds the frames left before each queued hit sound; -1 is a free slot.
		for (int i = 0; i < app.snd_set_idx_max; i++)
		{
			if (shared_data.req_dam_sound[i] == -1)
			{
				continue;
			}
			if (shared_data.req_dam_sound[i] > 0)
			{
				shared_data.req_dam_sound[i]--;
			}
			else
			{
				snd_req_sub(app, KEY_DIR_5, 1);
				shared_data.req_dam_sound[i] = -1;
			}
		}
	}

	private void dam_sound_reset(GameLib app)
	{
		for (int i = 0; i < shared_data.req_dam_sound.Length; i++)
		{
			shared_data.req_dam_sound[i] = -1;
		}
		app.snd_set_idx_max = 0;
	}
}
