using UnityEngine;

namespace Velroren {
// サウンドドライバ: channels as AudioTable (CH_BGM, CH_SE.., CH_ZIN).
public static class SndDrv {
	public static AudioClip voice_data;		// clip played by voice_req(-1)

	// 毎フレーム
	public static void snd_drv_ctrl() {
		throw new System.NotImplementedException();
	}

	public static void se_req(int no, int ch) {
		throw new System.NotImplementedException();
	}

	public static void se_stop(int ch) {
		throw new System.NotImplementedException();
	}

	public static void bgm_req(int no) {
		throw new System.NotImplementedException();
	}

	// no >= Glb.Def.SeMax: the voice set by voi_table_set; -1: voice_data; -2: the clip of voi_trans_name.
	public static void voice_req(int no) {
		throw new System.NotImplementedException();
	}

	public static void voice_stop() {
		throw new System.NotImplementedException();
	}

	public static void voi_table_set(AudioTable[] tbl, int no, int n) {
		throw new System.NotImplementedException();
	}

	public static void voi_trans() {
		throw new System.NotImplementedException();
	}

	public static void voi_trans_name(string name) {
		throw new System.NotImplementedException();
	}

	public static void voice_play_chk() {
		throw new System.NotImplementedException();
	}

	public static bool voice_isplaying() {
		throw new System.NotImplementedException();
	}

	public static void snd_dat_release(int no) {
		throw new System.NotImplementedException();
	}

	// -1 leaves a level unchanged.
	public static void vol_set(float bgm, float se, float voice) {
		throw new System.NotImplementedException();
	}
}
}
