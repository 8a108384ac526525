/*
 * Declares data holders nested in gameSystem (tilt-key state, pattern drawing control and cobweb
 * tables), plus a camera controller that plays a timed table of camera changes. In Awake, cam_set
 * takes the default camera position and rotation from game_system. Start shifts table positions by
 * act_ver or tag_ver. Update writes interpolated position, rotation and field of view into
 * game_system and onto the camera object. Entries whose mode is end return to the defaults, and a
 * mode of off leaves that part untouched.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
	// 傾きキー
	public class KATAMUKI_KEY
	{
		public KATAMUKI _katamuki_key_pos;	// 向き
		public KATAMUKI	_katamuki_key_pos_old;

		// その他
		public KATAMUKI _katamuki_key_move_spd;	// 移動速度
		public long 	_katamuki_key;			// トリガー
		public int		_key_asobix;			// 遊びX座標(255倍)
		public int		_key_asobiy;			// 遊びY座標(255倍)
		public short	base_degx;
		public short	base_degy;
		public short	base_degz;
		public short	nor_degx;
		public short	nor_degy;
		public short	nor_degz;
		public short	now_degx;
		public short	now_degy;
		public short	now_degz;
		public short	mv_degx;
		public short	mv_degy;
		public short	mv_degz;
		public short	spd_degx;
		public short	spd_degy;
		public short	spd_degz;
		public short	_katamuki_power_right_left;
		public short	_katamuki_power_up_down;

		/// <summary>
		/// Allocates all three KATAMUKI members so they are non-null from construction.
		/// </summary>
		public KATAMUKI_KEY()
		{
			_katamuki_key_pos      = new KATAMUKI();
			_katamuki_key_pos_old  = new KATAMUKI();
			_katamuki_key_move_spd = new KATAMUKI();
		}
	}

	private class PTN_DRAW
	{
		public short		cnt;
		public short[]		ptn = new short[2];
		/// <summary>
		/// The int arguments are narrowed to short, so values outside -32768 to 32767 wrap.
		/// </summary>
		public PTN_DRAW( int _cnt, int ptn1, int ptn2 )
		{
			cnt    = (short)_cnt;
			ptn[0] = (short)ptn1;
			ptn[1] = (short)ptn2;
		}
	}
	private class GCHR_PTN_CTRL
	{
		public PTN_DRAW[]	tbl;
		public short[]		cut;
		public short		num;
		public short		img;
		public short		ptn_idx;
		public short		ptn_cnt;
	}
	// delegate
	private delegate void	Delegate( GameLib app );

	// 蜘蛛の巣反転システム
	private class COBWEB_DAT
	{
		public sbyte typ;
		public sbyte ini;
		public short posX;
		public short posY;
		public short sizX;
		public short sizY;
		public short ptntyp;

		/// <summary>
		/// typ and ini are narrowed to sbyte (-128 to 127) and the rest to short, so out-of-range
		/// arguments wrap.
		/// </summary>
		public COBWEB_DAT( int _typ, int _ini, int _posX, int _posY, int _sizX, int _sizY, int _ptntyp )
		{
			typ    = (sbyte)_typ;
			ini    = (sbyte)_ini;
			posX   = (short)_posX;
			posY   = (short)_posY;
			sizX   = (short)_sizX;
			sizY   = (short)_sizY;
			ptntyp = (short)_ptntyp;
		}

	}
	private class COBWEB_TBL
	{
		public COBWEB_DAT[]	adr;
		public short		mapNum;
		/// <summary>
		/// Stores the array reference it is given, so later changes to that array show through adr.
		/// </summary>
		public COBWEB_TBL( COBWEB_DAT[] _adr, int _mapNum )
		{
			adr    = _adr;
			mapNum = (short)_mapNum;
		}

	}
	private class COBWEB_TCB
	{
		public sbyte		act;
		public sbyte		ptn;
		public sbyte		ptn_mem;
		public sbyte		par;
		public short		timer;
	}
	private class COBWEB_CTRL
	{
		public COBWEB_TCB[]	tcb;
		public sbyte		typ;
		public sbyte		ini;
		public short		ptntyp;
		public short		posX;
		public short		posY;
		public short		sizX;
		public short		sizY;
		public short		mapX;
		public short		mapY;
		public short		cntX;
		public short		cntY;
	}

}
//--------------------------------------------------------------------------------------------------
//	カメラ制御固有データ
//--------------------------------------------------------------------------------------------------
[System.Serializable]
public class CamData
{
	public string	PosMode;					// カメラ位置可変モード
	public float	camPosX;					// 位置（X）
	public float	camPosY;					// 位置（Y）
	public float	camPosZ;					// 位置（Z）
	public string	LookMode;					// カメラ注視可変モード
	public float	LookPosX;					// 視点（X）
	public float	LookPosY;					// 視点（Y）
	public float	LookPosZ;					// 視点（Z）
	public float	camFov = 20.0f;				// FOV
	public float	moveTime = 1.0f;			// 移動時間（拡大を含む）
	public float	wait;						// 開始までのウエイト
}

//--------------------------------------------------------------------------------------------------
//	カメラ制御クラス
//--------------------------------------------------------------------------------------------------
[System.Serializable]
public class cam_set : MonoBehaviour {
	
	public CamData[]	c_dat;			// 変化テーブル
	public GameObject	now_cam_obj;	// カメラの本体

	public Vector3		act_ver;		// アクティブプレイヤーに対する座標ずれ量
	public Vector3		tag_ver;		// アクティブプレイヤーに対する座標ずれ量
	
	private Vector3		kp_pos;		// 元の位置
	private Vector3		now_pos;		// 現在の位置
	private Vector3		now_look_pos;	// カメラの向き
	private Quaternion	kp_rot;		// 元の向き
	private Quaternion	now_rot;		// 現在の向き
	private float		kp_fov;	  	// 元の視野角
	private float		now_fov;	  	// 描画時の視野角
	
	private float		act_time;
	private int			tbl_len;
	
	private bool []		end_flg;		// 処理終了フラグ
	private bool []		fset_flg;		// フラグ初期設定フラグ
	
	void Awake()
	{
		kp_pos = Glb.Wk.game_system.def_cam_pos;
		kp_rot = Glb.Wk.game_system.def_cam_rot;
		// Fixed at 20, the same value as the default camFov in CamData.
		kp_fov = 20.0f;
		
		tbl_len = c_dat.Length;
		for ( int i=0; i<tbl_len; i++ ){
			// Delays every entry by the shared effect delay, as the other table-driven effects do.
			c_dat[i].wait += Glb.Wk.game_system.req_efe_delay;
		}
	}
	
	void Start()
	{
		for ( int i=0; i<tbl_len; i++ ){
			// Only act and tag shift the coordinates. Any other mode uses the table values as
			// given. The shift is applied to the table in place, once in Start.
			if ( c_dat[i].PosMode == "act" ){
				c_dat[i].camPosX += act_ver.x;
				c_dat[i].camPosY += act_ver.y;
				c_dat[i].camPosZ += act_ver.z;
			}
			else if ( c_dat[i].PosMode == "tag" ){
				c_dat[i].camPosX += tag_ver.x;
				c_dat[i].camPosY += tag_ver.y;
				c_dat[i].camPosZ += tag_ver.z;
			}
			if ( c_dat[i].LookMode == "act" ){
				c_dat[i].LookPosX += act_ver.x;
				c_dat[i].LookPosY += act_ver.y;
				c_dat[i].LookPosZ += act_ver.z;
			}
			else if ( c_dat[i].LookMode == "tag" ){
				c_dat[i].LookPosX += tag_ver.x;
				c_dat[i].LookPosY += tag_ver.y;
				c_dat[i].LookPosZ += tag_ver.z;
			}
		}
		
		act_time = 0.0f;
		
		end_flg  = new bool[tbl_len];
		fset_flg = new bool[tbl_len];
	}
	
	void Update()
	{
		int			i;

		// レイを飛ばす
		Ray r = now_cam_obj.camera.ViewportPointToRay( new Vector3(0.5f, 0.5f, 0) );
		
		for ( i=0; i<tbl_len; i++ ){
			if (c_dat[i].wait <= act_time && end_flg[i] == false ){
				// 開始時処理
				if (fset_flg[i] == false ){
					// A zero wait starts from the defaults taken in Awake. Otherwise the entry
					// starts from the current values in game_system.
					if ( c_dat[i].wait == 0.0f ){
						now_pos = kp_pos;
						now_rot = kp_rot;
						now_fov = kp_fov;
					}
					else{
						now_pos = Glb.Wk.game_system._cam;
						now_rot = Glb.Wk.game_system._rot;
						now_fov = Glb.Wk.game_system.field_of_view;
					}
					now_look_pos = r.GetPoint(10.0f);
					fset_flg[i] = true;
				}
				// カメラ移動処理
				if ( c_dat[i].PosMode == "end" || c_dat[i].LookMode == "end" )
				{
					// 最終設定値への移動
					float d;
					// A zero moveTime gives d 1 and finishes at once. Example: moveTime 1 and 0.25
					// s past the wait give d 0.25.
					if ( c_dat[i].moveTime != 0.0f )
					{
						d = (act_time - c_dat[i].wait) / c_dat[i].moveTime;
					}
					else
					{
						d = 1.0f;
					}
						
					// 時間が足りなくなった時は最後に格納されている数値にセット
					if (d >= 1.0f)
					{
						d = 1.0f;
						if ( c_dat[i].LookMode != "off" ){
							Glb.Wk.game_system._rot = kp_rot;
						}
						if ( c_dat[i].PosMode != "off" ){
							Glb.Wk.game_system._cam = kp_pos;
						}
						// Field of view is written only when the start value differs from the
						// default.
						if ( kp_fov != now_fov ){
							Glb.Wk.game_system.field_of_view = kp_fov;
						}
						end_flg[i] = true;
					}
					else
					{
						// 線形補完処理 (kp:最終データ now:移動開始時データ)
						if ( c_dat[i].LookMode != "off" ){
							Glb.Wk.game_system._rot = Quaternion.Lerp( now_rot, kp_rot, d );
						}
						if ( c_dat[i].PosMode != "off" ){
							Glb.Wk.game_system._cam = Vector3.Lerp( now_pos, kp_pos, d );
						}
						if ( kp_fov != now_fov ){
							Glb.Wk.game_system.field_of_view = Mathf.Lerp( now_fov, kp_fov, d );
						}
					}
				}
				else
				{
					// テーブルに設定された位置に移動
					float d;
					if ( c_dat[i].moveTime != 0.0f )
					{
						d = (act_time - c_dat[i].wait) / c_dat[i].moveTime;
					}
					else
					{
						d = 1.0f;
					}
						
					// 時間が足りなくなった時は最後に格納されている数値にセット
					if (d >= 1.0f)
					{
						// With d at 1 the interpolation yields camFov exactly. Field of view
						// changes only when PosMode is not off.
						if ( c_dat[i].PosMode != "off" ){
							Glb.Wk.game_system._cam = new Vector3(c_dat[i].camPosX, c_dat[i].camPosY, c_dat[i].camPosZ);
							Glb.Wk.game_system.field_of_view = Mathf.Lerp( now_fov, c_dat[i].camFov, d );
							now_cam_obj.camera.transform.position = Glb.Wk.game_system._cam;
							now_cam_obj.camera.fieldOfView   = Glb.Wk.game_system.field_of_view;
						}
						if ( c_dat[i].LookMode != "off" ){
							// The camera is aimed directly, and its resulting rotation is copied
							// into game_system._rot.
							now_cam_obj.camera.transform.LookAt(new Vector3(c_dat[i].LookPosX, c_dat[i].LookPosY, c_dat[i].LookPosZ));
							Glb.Wk.game_system._rot = now_cam_obj.camera.transform.rotation;
						}
						d = 1.0f;
						end_flg[i] = true;
					}
					else
					{
						// 線形補完処理
						if ( c_dat[i].PosMode != "off" ){
							Glb.Wk.game_system._cam = Vector3.Lerp(now_pos, new Vector3(c_dat[i].camPosX, c_dat[i].camPosY, c_dat[i].camPosZ), d);
							Glb.Wk.game_system.field_of_view = Mathf.Lerp(now_fov, c_dat[i].camFov, d);
							now_cam_obj.camera.transform.position = Glb.Wk.game_system._cam;
							now_cam_obj.camera.fieldOfView   = Glb.Wk.game_system.field_of_view;
						}
						if ( c_dat[i].LookMode != "off" ){
							// 線形補完処理 (位置情報での回転)
							Vector3 v = Vector3.Lerp(now_look_pos, new Vector3(c_dat[i].LookPosX, c_dat[i].LookPosY, c_dat[i].LookPosZ), d);
							now_cam_obj.camera.transform.LookAt(v);
							Glb.Wk.game_system._rot = now_cam_obj.camera.transform.rotation;
						}
					}
				}
			}
		}

		act_time += Time.deltaTime;		// 経過時間は正確でなくてOK
	}
}
