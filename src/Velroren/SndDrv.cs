using System.Collections.Generic;
using UnityEngine;

namespace Velroren {
// サウンドドライバ: channels as AudioTable (CH_BGM, CH_SE.., CH_ZIN), plus one for the voice.
// The clip of a sound number is sample_table[no].name: BGM from the BGM bundle, battle voices
// from the voice bundle when the file is there, else (and SE always) from Resources.
public static class SndDrv {
	public static AudioClip voice_data;		// clip played by voice_req(-1)

	static readonly int CH_VOI = AudioTable.CH_ZIN + 1;	// ボイス用
	static AudioSource[] src;
	static AudioClip[] clip_tbl = new AudioClip[0];		// 読み込み済み (sound number)
	static readonly List<int> voi_set = new List<int>();	// voi_table_set で登録、voi_trans で読み込み
	static AudioClip name_clip;		// voi_trans_name の読み込み先
	static AudioClip voi_req_clip;	// voice_play_chk で鳴らす
	static int bgm_now = -1;		// 鳴らしている(ジングル後に戻す) BGM
	static bool zin_flg;
	static float bgm_vol = 1f, se_vol = 1f, voi_vol = 1f;

	// 毎フレーム
	public static void snd_drv_ctrl() {
		src_chk();
		// ジングルが終わったら BGM を鳴らし直す
		if(zin_flg && !src[AudioTable.CH_ZIN].isPlaying){
			zin_flg = false;
			if(bgm_now >= 0){
				play(AudioTable.CH_BGM, clip_get(bgm_now), true);
			}
		}
	}

	// An AFLG_BGM sound asked for as a sound is a jingle: the BGM stops and comes back after it.
	public static void se_req(int no, int ch) {
		AudioClip clip = clip_get(no);
		if(clip == null){
			return;
		}
		src_chk();
		if(Glb.GTbl.sample_table[no].flg == AudioTable.AFLG_BGM){
			src[AudioTable.CH_BGM].Stop();
			play(AudioTable.CH_ZIN, clip, false);
			zin_flg = true;
			return;
		}
		play(ch, clip, false);
	}

	public static void se_stop(int ch) {
		src_chk();
		src[ch].Stop();
		if(ch == AudioTable.CH_BGM){
			bgm_now = -1;
		}
	}

	// The same BGM keeps playing (the title asks every frame); during a jingle it waits.
	public static void bgm_req(int no) {
		AudioClip clip = clip_get(no);
		if(clip == null){
			return;
		}
		src_chk();
		if(no == bgm_now && (zin_flg || src[AudioTable.CH_BGM].isPlaying)){
			return;
		}
		bgm_now = no;
		if(zin_flg){
			return;
		}
		play(AudioTable.CH_BGM, clip, true);
	}

	// no >= Glb.Def.SeMax: the voice set by voi_table_set; -1: voice_data; -2: the clip of voi_trans_name.
	// It starts at the next voice_play_chk.
	public static void voice_req(int no) {
		if(no == -1){
			voi_req_clip = voice_data;
		}
		else if(no == -2){
			voi_req_clip = name_clip;
		}
		else{
			voi_req_clip = clip_get(no);
		}
	}

	public static void voice_stop() {
		src_chk();
		voi_req_clip = null;
		src[CH_VOI].Stop();
	}

	public static void voi_table_set(AudioTable[] tbl, int no, int n) {
		for(int i = no; i < no + n; i++){
			if(!voi_set.Contains(i)){
				voi_set.Add(i);
			}
		}
	}

	public static void voi_trans() {
		foreach(int no in voi_set){
			clip_get(no);
		}
		voi_set.Clear();
	}

	public static void voi_trans_name(string name) {
		name_clip = Resources.Load(name) as AudioClip;
	}

	public static void voice_play_chk() {
		if(voi_req_clip != null){
			src_chk();
			play(CH_VOI, voi_req_clip, false);
			voi_req_clip = null;
		}
	}

	public static bool voice_isplaying() {
		src_chk();
		return voi_req_clip != null || src[CH_VOI].isPlaying;
	}

	public static void snd_dat_release(int no) {
		if(no >= 0 && no < clip_tbl.Length){
			clip_tbl[no] = null;
		}
	}

	// -1 leaves a level unchanged.
	public static void vol_set(float bgm, float se, float voice) {
		if(bgm >= 0f) bgm_vol = bgm;
		if(se >= 0f) se_vol = se;
		if(voice >= 0f) voi_vol = voice;
		if(src != null && src[0] != null){
			for(int ch = 0; ch < src.Length; ch++){
				src[ch].volume = ch_vol(ch);
			}
		}
	}

	static float ch_vol(int ch) {
		if(ch == AudioTable.CH_BGM || ch == AudioTable.CH_ZIN) return bgm_vol;
		if(ch == CH_VOI) return voi_vol;
		return se_vol;
	}

	static void play(int ch, AudioClip clip, bool loop) {
		AudioSource s = src[ch];
		s.Stop();
		s.clip = clip;
		s.loop = loop;
		s.volume = ch_vol(ch);
		s.Play();
	}

	// AudioSource を作る (シーンと共に消えたら作り直し)
	static void src_chk() {
		if(src != null && src[0] != null){
			return;
		}
		GameObject obj = new GameObject();
		obj.name = "SndDrv";
		src = new AudioSource[CH_VOI + 1];
		for(int ch = 0; ch < src.Length; ch++){
			src[ch] = obj.AddComponent<AudioSource>();
			src[ch].volume = ch_vol(ch);
		}
		bgm_now = -1;
		zin_flg = false;
		voi_req_clip = null;
	}

	// 番号のクリップ (読み込んでおく); null for a number outside the table or AFLG_NULL
	static AudioClip clip_get(int no) {
		AudioTable[] tbl = Glb.GTbl.sample_table;
		if(no < 0 || no >= tbl.Length || tbl[no] == null || tbl[no].flg == AudioTable.AFLG_NULL){
			return null;
		}
		if(clip_tbl.Length != tbl.Length){
			System.Array.Resize(ref clip_tbl, tbl.Length);
		}
		if(clip_tbl[no] == null){
			clip_tbl[no] = clip_load(tbl[no]);
		}
		return clip_tbl[no];
	}

	static AudioClip clip_load(AudioTable t) {
		string bundle = null;
		gameSystem gs = Glb.Wk.game_system;
		if(gs != null){
			if(t.flg == AudioTable.AFLG_BGM){
				bundle = gs.get_bgm_bundle_name();
			}
			else if(t.flg == AudioTable.AFLG_VOI){
				bundle = gs.get_bvoice_bundle_name();
			}
		}
		if(bundle != null && System.IO.File.Exists(bundle)){
			AudioClip clip = null;
			AssetBundle ab = AssetBundle.CreateFromFile(bundle);
			if(ab != null){
				clip = ab.Load(t.name) as AudioClip;
				// Unload(false) keeps the clip usable.
				ab.Unload(false);
			}
			return clip;
		}
		return Resources.Load(t.name) as AudioClip;
	}
}
}
