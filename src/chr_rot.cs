/*
 * Rotates the active player object through a table of timed rotations. An entry either turns the
 * object by an angle about an axis or, when its axis is all zero, interpolates back to a saved
 * orientation. Awake gets the object and delays every wait by the shared effect delay. Start
 * collects the child transforms and the per-entry flags. Update runs each active, unfinished entry
 * in table order. The saved orientation kp_qua is captured the first time an axis entry runs.
 */
using System;
using UnityEngine;

[System.Serializable]
public class RotData
{
	public float x;			// 向きX
	public float y;			// 向きY
	public float z;			// 向きZ
	public float angle;		// 角度
	public float time;		// 回転時間
	public float wait;		// 開始までの待ち時間
};

//--------------------------------------------------------------------------------------------------
//		キャラクター回転用処理クラス
//--------------------------------------------------------------------------------------------------
[System.Serializable]
public class chr_rot : MonoBehaviour {
	
	public RotData[]	r_dat;			// 回転角度テーブル
	
	private GameObject	kp_act_obj;		// 本体
	private Quaternion	kp_qua;			// 元の角度
	private Quaternion	now_qua;		// 現在の角度
	
	private Vector3		kp_pos;			// 元の座標
	private Vector3		now_pos;		// 現在の位置（参照しているPositionに値が追従するため）
	
	private Vector3		body_pos;		// キャラの身体の座標
	
	private float		act_time;		// 経過時間
	private int			tbl_len;		// テーブル長
	
	private bool []		fset_flg;		// フラグ初期設定フラグ
	private bool []		end_flg;		// 処理終了フラグ
	/// <summary>
	/// Counts the frames on which an entry with a time of zero or less has applied its angle.
	/// </summary>
	private byte []		plus_cnt;		// 角度÷０ の時のカウント値
	private bool		body_pos_get_flg;	// body_posを取得したかのフラグ
	private Transform[]	trans;			// キャラ身体の座標系

	//--------------------------------------------------
	void Awake()
	{
		kp_act_obj = Glb.Wk.game_system.now_act_ply_obj;

		tbl_len = r_dat.Length;

		for ( int i=0; i<tbl_len; i++ ){
			r_dat[i].wait += Glb.Wk.game_system.req_efe_delay;
		}
	}

	//--------------------------------------------------
	void Start()
	{
		act_time = 0.0f;
		
		body_pos_get_flg = false;
		
		trans = kp_act_obj.GetComponentsInChildren<Transform>();
		
		fset_flg = new bool[tbl_len];
		end_flg  = new bool[tbl_len];
		plus_cnt = new byte[tbl_len];
	}
	
	//--------------------------------------------------
	void Update()
	{
		int			i;
		float		d = 1.0f;
		
		for ( i=0; i<tbl_len; i++ )
		{
			// Finished entries are skipped entirely, so an entry's end branch runs only once.
			if ( r_dat[i].wait <= act_time && end_flg[i] == false )
			{
				// 回転情報がない場合は即位置を正す
				if ( r_dat[i].x == 0.0f && r_dat[i].y == 0.0f && r_dat[i].z == 0.0f )
				{
					// 開始時処理
					if ( fset_flg[i] == false ){
						// A zero wait starts from kp_qua. Otherwise the start is the object's
						// rotation when the wait ends.
						if ( r_dat[i].wait == 0.0f ){
							now_qua = kp_qua;
						}
						else{
							now_qua = kp_act_obj.transform.rotation;
						}
						fset_flg[i] = true;
					}
					
					// Example: time 0.5 and 0.25 s past the wait give d 0.5, a half-way
					// interpolation toward kp_qua.
					d = (act_time - r_dat[i].wait) / r_dat[i].time;
					
					if ( d >= 1.0f ){
						d = 1.0f;
						kp_act_obj.transform.rotation = kp_qua;
						end_flg[i] = true;
					}
					else{
						kp_act_obj.transform.rotation = Quaternion.Lerp( now_qua, kp_qua, d );
					}
				}
				else
				{
					// 本体のtransformを検索
					trans = kp_act_obj.GetComponentsInChildren<Transform>();

					for ( int j = 0, num1 = trans.Length; j < num1; j++ )
					{
						if ( string.Compare( trans[j].gameObject.name, "body" ) == 0 )
						{
							body_pos = trans[j].position;
							break;
						}
					}
					
					// 初回は元の角度を保持
					if( body_pos_get_flg == false )
					{
						body_pos_get_flg = true;
						kp_qua           = kp_act_obj.transform.rotation;
					}
					
					// 角度
					float	kaku = r_dat[i].angle;
					
					// 時間
					if ( r_dat[i].time > 0.0f ){
						// With a positive time, the rotation is reset to kp_qua every frame and
						// then turned by angle × d. The turn is therefore absolute from the saved
						// orientation and does not accumulate. Example: angle 90 and d 0.5 give 45
						// degrees.
						d = (act_time - r_dat[i].wait) / r_dat[i].time;
						
						if ( d >= 1.0f ){
							d = 1.0f;
							kp_act_obj.transform.rotation = kp_qua;
							end_flg[i] = true;
						}
						else{
							kaku = r_dat[i].angle * d;
						}
						kp_act_obj.transform.rotation = kp_qua;
					}
					
					// 回転処理
					if ( r_dat[i].x == 0.0f && r_dat[i].y != 0.0f && r_dat[i].z == 0.0f ){
						kp_act_obj.transform.Rotate( new Vector3(r_dat[i].x, r_dat[i].y, r_dat[i].z), kaku );
					}
					else{
						kp_act_obj.transform.RotateAround( body_pos, new Vector3(r_dat[i].x, r_dat[i].y, r_dat[i].z), kaku );
					}
					
					// 終了処理
					if ( r_dat[i].time > 0.0f )
					{
						if ( r_dat[i].wait + r_dat[i].time < act_time )
						{
							end_flg[i] = true;
						}
					}
					else
					{
						// With a time of zero or less the rotation is not reset, so the full angle
						// is added on each frame. The entry ends after -time frames: time -3
						// applies the angle three times, and time 0 applies it once.
						plus_cnt[i] ++;
						if ( r_dat[i].time * -1.0f <= plus_cnt[i]){
							end_flg[i] = true;
						}
					}
				}
			}
		}

		// ここで経過時間を増やす
		act_time += Time.deltaTime;
	}
}
