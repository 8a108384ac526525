/*
 * Holds the mutable state of gameSystem as fields only, grouped by area: device paths, screen
 * geometry, camera layers, 2D draw request buffers, clipping, textures and fonts, 3D objects,
 * effects, battle, field map and menu. Other parts of the partial class read and write these
 * fields directly, so they act as state shared between them. Several jagged arrays are created
 * here, but their rows are filled in by initialisation code elsewhere, so those rows stay null
 * until that code runs.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class gameSystem
{

// 共通ワーク (インスタンスは Awake で作る)
private SHARED_DATA shared_data;

// パス・端末
private string mem_path;
private string sdcard_path;
private string pack_name;
private string model_name;
private string ver_str;
private int ios_flg;
private int not_render_flg;
private bool icade_active;
private int touch_mode;		// 0: キー操作 (最初のタップでカーソル移動)

// 画面
private int screen_width;
private int screen_height;
private int screen_ofx;
private int screen_ofy;
private int disp_size_ofs;
private float view_scale;

// カメラ・レイヤー (レイヤー 1..4)
private GameObject[] gcam_tbl = new GameObject[5];
private GameObject gobj2d;
/// <summary>
/// Sized 5 like gcam_tbl and layer_zoom, so layer numbers 1..4 index them directly and slot 0 is
/// left spare.
/// </summary>
private GameObject[] gobj2d_tbl = new GameObject[5];
private int cam_layer;
private int end_cam_layer;
private float[] layer_zoom = new float[5];
private bool[] cam_flush_flg = new bool[3];
private int cam_shake_set_id;
public Vector3 _cam;
public Quaternion _rot;
public float field_of_view;
public Vector3 def_cam_pos;
public Quaternion def_cam_rot;
private int zoom_up_flg;
private int zoom_down_flg;
private int zoom_normal_flg;
private int zoom_tx;
private int zoom_ty;

// 2D 描画リクエスト (最大 2000 件、行は g2d_init で確保)
private int req_cnt;
/// <summary>
/// req_uv, req_col, req_tno, req_vcnt, req_flg and req_mtl are parallel arrays with one slot per
/// request number. A request number must therefore stay below 2000, and all of these arrays must
/// keep the same length.
/// </summary>
private Vector2[][] req_uv = new Vector2[2000][];
private Color[][] req_col = new Color[2000][];
private Color req_col2;
private int[] req_tno = new int[2000];
private int[] req_vcnt = new int[2000];
private int[] req_flg = new int[2000];
private int[] req_mtl = new int[2000];
private int[] mtl_s = new int[2000];
private int[] mtl_tno = new int[2000];
private int[] mtl_tcnt = new int[2000];
private int[] mtl_flg = new int[2000];
private Material[] mtl_tbl = new Material[200];
private Dictionary<long, int> mtl_dict;
private int mtl_idx;

// クリッピング
private int clip_x;
private int clip_y;
private int clip_w;
private int clip_h;
private bool clip_enable_flg;
private int[][] save_clip = new int[10][];	// 行は g2d_init で確保
/// <summary>
/// Indexes the 10 rows of save_clip, so it must stay within 0..9 wherever it is used as an index.
/// </summary>
private int save_clip_idx;
private float pofs;
private float draw_pofs;
private float draw_ofx;
private float draw_ofy;
private int draw_pos_bai_flg;
private int draw_cut_bai_flg;

// テクスチャ・フォント (199: フォント, 198: 画面キャプチャ)
private Texture2D[] tex_tbl = new Texture2D[200];
/// <summary>
/// Sized 256, so it covers more slots than the 200 in tex_tbl.
/// </summary>
private int[] img_load_type = new int[256];	// 1: deleteTexture2 で解放する
private Font tex_font_res;
private int tex_font_st;
private int tex_font_ed;
private int font_size;
private int last_font_size = -1;	// -1: 記憶なし (setFont)
private int font_render_flg;
private Dictionary<int, FontStrReqPos> font_str_req_dict;
private Dictionary<int, string> dynamic_font_tex_dict;
private int bold_type;
private Dictionary<int, char> uni = new Dictionary<int, char>();	// sjis → unicode (sjis_tbl_set)

// 3D オブジェクト (オブジェクト番号 0..49)
private byte[] cobj_ani_type = new byte[50];
private bool[] cobj_data_del_flg = new bool[50];
/// <summary>
/// One flag per texture slot, matching the 200 entries of tex_tbl. The two arrays above instead
/// have one entry per object number.
/// </summary>
private bool[] cobj_tex_del_flg = new bool[200];
public GameObject now_act_ply_obj;
public Vector3 now_act_ply_pos;
/// <summary>
/// Both motion names start as empty strings rather than null.
/// </summary>
public string del_motion_name = string.Empty;
public string now_ply_motion_name = string.Empty;

// エフェクト
private int req_efe_idx;
public float req_efe_delay;
private float req_efe_speed;
private float req_efe_size;
private float[] efe_buff_data_size = new float[100];
private bool efe_cam_idx_off_flg;

// 戦闘
private short[][] yell_link_chr_idx = new short[12][] {
	new short[2], new short[2], new short[2], new short[2], new short[2], new short[2],
	new short[2], new short[2], new short[2], new short[2], new short[2], new short[2]
};	// 連携の相手 2 人
private short[] btl_chr_move_x2 = new short[12];
private short[] btl_chr_move_y2 = new short[12];
private int player_move_flg;
private int player_old_mov;
private int move_time_cnter;
private int move_time_cnter_w;

// フィールド・マップ
private COBWEB_CTRL[] cobweb_ctrl_work;
private int cobweb_ctrl_cnt;
private COBWEB_TCB cobweb_mag_lock;
private GCHR_PTN_CTRL[] gchr_ptn_ctrl_work = new GCHR_PTN_CTRL[1] { new GCHR_PTN_CTRL { num = -1 } };	// num -1: 未使用
private long[][] spc_key_buff = new long[8][];	// 行は 62.cs の初期化で確保
private int spc_key_st;
private int spc_key_ed;
/// <summary>
/// Starts at -1, unlike the other counters here, which start at 0.
/// </summary>
private int mini_map_posi = -1;
private int mini_map_posi_w;
private int kumo_stop;
private int map_img_set_cnt;
private int map_name_pos_y;
private int warp_chk_flg;
private int old_select_out_flg;
private int game_synch_timer;
private int game_synch_timer_old;
private int mag_trg_flg;
private int mag_trg_cnt;

// メニュー
private Delegate[][] menu_func_tbl = new Delegate[10][];	// [ctrl, draw, ret] のスタック (行は menu_init で確保)
/// <summary>
/// Indexes the 10 rows of menu_func_tbl, which caps the menu stack at 10 levels.
/// </summary>
private int delegate_idx;
private int menu_ret_snd_cancel_flg;
/// <summary>
/// Static, so its value is shared by every gameSystem instance rather than held per instance.
/// </summary>
private static sbyte menu_stat_img_set_flg;
private int last_mv_x;
private int last_mv_y;
private int last_mv_timer;
private long old_ev_time;

}
