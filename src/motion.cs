/*
 * Plays a table of animation clips on the active player object. Each entry starts after its wait
 * with a play, blend or cross-fade. Awake takes the object and its current motion name from
 * game_system and adds the shared delay. Once an entry's fade time has passed, Update stops the
 * motion recorded in game_system.del_motion_name, or the original motion when none is recorded. An
 * entry named end returns to the original motion, and finished entries are emptied so they are
 * skipped.
 */
using System;
using UnityEngine;

//--------------------------------------------------------------------------------------------------
//		モーション用テーブル構造体
//--------------------------------------------------------------------------------------------------
[System.Serializable]
public class MotionData
{
	public string	mo_name;			// モーション名
	public float	fade_time;			// モーションブレンド時間
	public float	wait;				// 開始までのウエイト
	/// <summary>
	/// Negative values play the clip backwards from its end, and zero leaves the clip's speed
	/// unchanged.
	/// </summary>
	public float	ply_spd = 1.0f;		// モーション再生速度
}

//--------------------------------------------------------------------------------------------------
//	モーション
//--------------------------------------------------------------------------------------------------
[System.Serializable]
public class motion : MonoBehaviour {

	public MotionData[] mo_dat;		// モーションテーブル
	
	private GameObject	kp_act_obj;	// 本体
	private string		kp_motion_name;		// アクティブプレイヤーのモーション名

	private float		act_time;	// アクションの経過時間
	private int			tbl_len;	// テーブルの長さ
	private bool[]		req_flg;	// モーション再生リクエストを受けたかどうか
	
	//--------------------------------------------------
	void Awake()
	{
		kp_act_obj = Glb.Wk.game_system.now_act_ply_obj;

		kp_motion_name = Glb.Wk.game_system.now_ply_motion_name;

		tbl_len = mo_dat.Length;

		for ( int i=0; i<tbl_len; i++ ){
			mo_dat[i].wait += Glb.Wk.game_system.req_efe_delay;
		}
	}

	//--------------------------------------------------
	void Start()
	{
		act_time = 0.0f;
		
		req_flg = new bool[tbl_len];
	}

	//--------------------------------------------------
	void Update()
	{
		for ( int i=0; i<tbl_len; i++ )
		{
			// Entries whose name has been emptied at the end of this method are skipped from then
			// on.
			if ( mo_dat[i].mo_name != string.Empty && mo_dat[i].wait <= act_time ){

				// ブレンド時間を終えていたら再生中のアニメーションをストップ
				if ( act_time - mo_dat[i].wait >= mo_dat[i].fade_time ){
					// del_motion_name holds the last non-"end" motion whose fade has ended and is
					// shared through game_system. If it is empty, the player's original motion is
					// stopped instead.
					if ( Glb.Wk.game_system.del_motion_name == string.Empty ){
						// The speed is reset to 1 along with the stop, undoing any reversed or
						// scaled speed set further down.
						kp_act_obj.animation[kp_motion_name].speed = 1.0f;
						kp_act_obj.animation.Stop( kp_motion_name );
					}
					else{
						kp_act_obj.animation[Glb.Wk.game_system.del_motion_name].speed = 1.0f;
						kp_act_obj.animation.Stop( Glb.Wk.game_system.del_motion_name );
					}
				}
				
				// 実際に再生されるのは一度のみ
				if ( req_flg[i] == false ){
					string		motnam;
					// 終わり
					if ( mo_dat[i].mo_name == "end" ){
						// end resumes the motion the player had when this component woke.
						motnam = kp_motion_name;
					}
					else{
						motnam = mo_dat[i].mo_name;
					}
					
					// モーション開始
					if ( mo_dat[i].fade_time == 0.0f ){
						// A zero fade switches immediately with no blending.
						kp_act_obj.animation.Play( motnam );
					}
					// 逆再生の時もクロスフェード（終端からの再生は速度設定で行う）
					else if ( mo_dat[i].ply_spd < 0.0f ){
						kp_act_obj.animation.CrossFade( motnam, mo_dat[i].fade_time );
					}
					// フェードの時はBlendで対応
					else if ( motnam == kp_motion_name ){
						// Fading back to the original motion raises its weight to 1 over the fade
						// time.
						kp_act_obj.animation.Blend( motnam, 1.0f, mo_dat[i].fade_time );
					}
					// 流れの場合はクロスフェードでブレンド
					else{
						kp_act_obj.animation.CrossFade( motnam, mo_dat[i].fade_time );
					}
					
					// アニメーション速度
					if ( mo_dat[i].ply_spd != 0.0f ){
						// 逆再生
						if ( mo_dat[i].ply_spd < 0.0f ){
							kp_act_obj.animation[motnam].speed = mo_dat[i].ply_spd;
							// Reverse play starts from the clip's end. Example: ply_spd -1 on a 2
							// s clip starts at time 2 and runs back toward 0.
							kp_act_obj.animation[motnam].time = kp_act_obj.animation[motnam].length;
						}
						// 順再生
						else{
							kp_act_obj.animation[motnam].speed = mo_dat[i].ply_spd;
						}
					}
					
					req_flg[i] = true;
				}
				
				// 全てのワークをクリア
				if ( act_time - mo_dat[i].wait >= mo_dat[i].fade_time ){
					// Only now is this step's motion the one that the next step's fade stops.
					if ( mo_dat[i].mo_name != "end" ){
						Glb.Wk.game_system.del_motion_name = mo_dat[i].mo_name;
					}
					// Emptying the name retires the entry through the check at the top of the
					// loop.
					mo_dat[i].mo_name = string.Empty;
				}
			}
		}
		
		// ここで経過時間を増やす
		act_time += Time.deltaTime;		// 経過時間は正確でなくてOK
	}
}
