/*
 * Moves the active player object through a table of timed moves. Each move interpolates from a
 * start position to a target once its wait has passed. Awake takes the object and its original
 * position from game_system and delays every wait by the shared effect delay. Start allocates the
 * per-entry flags. Update advances a frame-summed elapsed time.
 */
using System;
using UnityEngine;

//--------------------------------------------------------------------------------------------------
//	移動データ構造体
//--------------------------------------------------------------------------------------------------
[System.Serializable]
public class MoveData
{
	public int   mode;		// モード（0=絶対位置、1=相対位置）
	public float x;			// 座標X
	public float y;			// 座標Y
	public float z;			// 座標Z
	public float wait;		// 開始待ち
	public float time;		// 時間
}

//--------------------------------------------------------------------------------------------------
//		キャラクター移動処理
//--------------------------------------------------------------------------------------------------
[System.Serializable]
public class chr_mov : MonoBehaviour {

	public	MoveData[]	mv_dat;			// 移動テーブル
	
	private GameObject	kp_act_obj;		// 本体
	private Vector3		kp_pos;			// 元の位置
	private Vector3		now_pos;		// 現在の位置
	
	private float		act_time;		// 経過時間
	private int			tbl_len;		// テーブル長
	
	private bool []		fset_flg;		// フラグ初期設定フラグ
	private bool []		end_flg;		// 処理が終わったかフラグ
	
	//--------------------------------------------------
	void Awake()
	{
		kp_act_obj = Glb.Wk.game_system.now_act_ply_obj;
		kp_pos = Glb.Wk.game_system.now_act_ply_pos;

		tbl_len = mv_dat.Length;

		for ( int i=0; i<tbl_len; i++ ){
			// After this shift, a wait is zero only when both the table value and req_efe_delay
			// are zero.
			mv_dat[i].wait += Glb.Wk.game_system.req_efe_delay;
		}
	}

	//--------------------------------------------------
	void Start()
	{
		act_time = 0.0f;
		
		fset_flg = new bool[tbl_len];
		end_flg  = new bool[tbl_len];
	}
	
	//--------------------------------------------------
	void Update()
	{
		int			i;
		float		dd;
		float		d = 1.0f;

		// Entries are handled in table order. When several are active in one frame, the last one
		// written sets the position.
		for ( i=0; i<tbl_len; i++ )
		{
			if ( mv_dat[i].wait <= act_time ){
				// 開始時処理
				if ( fset_flg[i] == false ){
					// A zero wait starts from the position captured in Awake. A later entry starts
					// from wherever the object is when its wait ends, so it continues on from
					// earlier moves.
					if ( mv_dat[i].wait == 0.0f ){
						now_pos = kp_pos;
					}
					else{
						now_pos = kp_act_obj.transform.position;
					}
					fset_flg[i] = true;
				}
				
				dd=act_time - mv_dat[i].wait;
				
				// 移動
				if ( end_flg[i] == false ){
					if ( mv_dat[i].time != 0.0f ){
						// Example: wait 0.5, time 2 and act_time 1.5 give d = 1 / 2 = 0.5, which
						// puts the object halfway.
						d = (act_time - mv_dat[i].wait) / mv_dat[i].time;
					}
					// A zero time, or a fraction that reaches 1, snaps the object to the target
					// and retires the entry. A retired entry stops writing the position.
					if ( d >= 1.0f || mv_dat[i].time == 0.0f ){
						d = 1.0f;
						end_flg[i] = true;
					}
					// Mode 1 gives the target relative to the position captured when the effect was made.
					kp_act_obj.transform.position = Vector3.Lerp( now_pos, new Vector3(mv_dat[i].x, mv_dat[i].y, mv_dat[i].z) + (mv_dat[i].mode == 1 ? kp_pos : Vector3.zero), d );
				}
			}
		}
		
		// ここで経過時間を増やす
		act_time += Time.deltaTime;		// 経過時間は正確でなくてOK
	}

}
