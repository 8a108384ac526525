public partial class gameSystem
{
	private void snd_on_off_chk(GameLib app)
	{
		throw new System.NotImplementedException();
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
