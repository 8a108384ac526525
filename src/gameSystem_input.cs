/*
 * Holds the per-instance state that the rest of gameSystem reads and writes for screen layout,
 * per-object animation, touch, system keys, tilt, drag, the pad cursor and game pads; the file has
 * no methods. Most arrays are sized by how many of a thing they track: 3 entries for the touch
 * arrays, 2 for drag ids, 50 for object slots and KEY_ALL_WORK_IDX for key work. Fields marked
 * static belong to the type rather than to the component, so they keep their values across a new
 * instance, while instance fields start fresh with each new component.
 */
using UnityEngine;

public partial class gameSystem
{

// 共通ワーク
public GameLib gameLibWork = new GameLib();
/// <summary>
/// Both initializers here are thrown away: Awake assigns a new GameLib and a new GameWork, so any
/// reference taken before Awake points at an object no longer in use.
/// </summary>
private GameWork gameWork = new GameWork();

// 画面
public GameObject gcam;		// the camera of the layer being drawn (effects' cam_set moves the battle one)
private int disp_width;
private int disp_height;
private int sys_width;
private int sys_height;
private int screen_rotate;
private int canvas_rotate;
/// <summary>
/// Awake sets canvas_scale back to 1 and canvas_rotate to 0, so these start values hold again after
/// every Awake.
/// </summary>
private float canvas_scale = 1f;
private int SysScreenSizeX;
private int SysScreenSizeY;
private int g3d_req_cnt;
/// <summary>
/// Until g2d_init fills a row, req_vert[i] is null and req_vert[i][j] throws
/// NullReferenceException.
/// </summary>
private Vector3[][] req_vert = new Vector3[2000][];	// 行は g2d_init で確保
private bool cam_shake_flg;
private int cam_shake_time;

// 3D オブジェクトのアニメーション (オブジェクト番号 0..49)
private int[] cobj_ani_st = new int[50];
/// <summary>
/// Each cobj_ani array has 50 entries like the GSYS slot tables, but the counts are written out
/// separately, so changing GSYS.OBJ_MAX does not resize these.
/// </summary>
private int[] cobj_ani_ed = new int[50];
private int[] cobj_ani_tim = new int[50];
private int[] cobj_ani_stop = new int[50];
private bool[] cobj_ani_loop_flg = new bool[50];

// タッチ
private int touch_offwidth;
/// <summary>
/// Awake zeroes both offsets again.
/// </summary>
private int touch_offheight;
private int touch_screen_width;
private int touch_screen_height;
private int calac_key_x = -9999;	// -9999: 未計算
private int calac_key_y;
/// <summary>
/// These arrays all have three entries, so an index shared across them must stay in 0..2.
/// </summary>
private int[] key_newx = new int[3];
private int[] key_newy = new int[3];
private int[] key_newidx = new int[3];
private int[] key_flgp = new int[3];
private int[] old_mv_x = new int[3];
private int[] old_mv_y = new int[3];
private int[] old_mv_x2 = new int[3];
private int[] old_mv_y2 = new int[3];
private int[] touch_pos_x = new int[3];
private int[] touch_pos_y = new int[3];
private int[] first_touch_pos_x = new int[3];
private int[] first_touch_pos_y = new int[3];
private int[] last_touch_pos_x = new int[3];
private int[] last_touch_pos_y = new int[3];
/// <summary>
/// The flick arrays have four entries, one more than the touch arrays above, so index 3 is valid
/// only here.
/// </summary>
private int[] flick_start_x = new int[4];
private int[] flick_start_y = new int[4];
private int[] flick_time = new int[4];
private int flick_end_flg;
private bool double_touch_chk_flg;
private float[] double_touch_chk_time = new float[3];
private int[] double_touch_stat = new int[3];
private int pinch_flg;
private float pinch_dist;
private float pinch_old_dist = 9999;	// 9999: 基準距離なし
private long touch_time;
private int sys_touch_swap;
private int sys_touch_now_idx;
private int[] sys_touch_on_cnt = new int[2];
private int[] sys_touch_off_cnt = new int[2];
/// <summary>
/// The leading 2 matches the two-entry sys_touch_on_cnt and sys_touch_off_cnt; each stored entry is
/// three ints.
/// </summary>
private int[,,] sys_touch_on_buff = new int[2, SYS_TOUCH_MAX, 3];
/// <summary>
/// From here, touch_posi_work and sys_buton_old_posi, like the static key fields below, are shared
/// by the type and are not reset by Awake.
/// </summary>
private static int[,] touch_posi_work = new int[TOUCH_CTRL_MAX, 5];
private static int[,] sys_buton_old_posi = new int[TOUCH_CTRL_MAX, 3];

// システムボタン
private static long[,] sys_button_key = new long[KEY_ALL_WORK_IDX, 15];
private static int[,,] sys_button_set_move = new int[KEY_ALL_WORK_IDX, 3, 2];
private static int[] sys_button_set_idx = new int[KEY_ALL_WORK_IDX];
private static int[] sys_key_proc = new int[KEY_ALL_WORK_IDX];
private int[] sys_key_draw_proc = new int[KEY_ALL_WORK_IDX];
private int[,] sys_key_ana = new int[KEY_ALL_WORK_IDX, 2];
private int[] sys_req_release_req = new int[KEY_ALL_WORK_IDX];
private static long[] sys_on_key_buff = new long[2];
private static long[] sys_off_key_buff = new long[2];
private static long[] last_sys_key_buff = new long[2];
private static int sys_key_buff_idx;
private static long in_key_work;
private static long out_key_work;
private static long old_key;
private long end_off_key;
private long sys_key_old_cnt;
private long sys_key_old_cnt_w;
private int sys_key_clr_time;
private int sys_key_req_num;
private int sys_key_req_tag;
private int sys_key_spd_x;
private int sys_key_spd_y;
private int key_reset_buff_idx;
private int key_up_down_flg;
private int key_ctrl_move_flg;
private long backKeyTrg;
private long backKeyChk;
private int backKeyOnFlg;
private int backKeyPadFlg;
private int back_enable_flg;
private long menuKeyTrg;

// 傾きセンサー
private static KATAMUKI_KEY _katamuki_key_work = new KATAMUKI_KEY();
/// <summary>
/// The tilt objects and sensor_data_in are static and built once for the type; Awake does not
/// recreate them.
/// </summary>
private static KATAMUKI _sys_katamuki = new KATAMUKI();
private static KATAMUKI _sys_now_katamuki = new KATAMUKI();
private static int sensor_data_in;

// ドラッグ (drag_id 0..1)
private int[] drag_set_flg = new int[2];
/// <summary>
/// Every drag array has two entries; a drag id of 2 or more throws IndexOutOfRangeException.
/// </summary>
private int[] drag_reset_flg = new int[2];
private int[] drag_start_x = new int[2];
private int[] drag_start_y = new int[2];
private int[] drag_end_x = new int[2];
private int[] drag_end_y = new int[2];
private int[] drag_idx = new int[2];
private int[] drag_mode = new int[2];
private int[] drag_time = new int[2];
private int[] drag_wait = new int[2];
private int[] drag_area_x = new int[2];
private int[] drag_area_y = new int[2];
private int[] drag_area_wh = new int[2];
private int[] drag_area_ht = new int[2];
private int[] drag_key_area_max = new int[2];
private int[] drag_key_area_xlen = new int[2];
private int[] drag_key_area_addx = new int[2];
private int[] drag_key_area_addy = new int[2];
private int[] drag_key_area_width = new int[2];
private int[] drag_key_area_height = new int[2];
private int[] drag_key_area_ofx = new int[2];
private int[] drag_key_area_ofy = new int[2];
private int[] drag_btn_mode = new int[2];
private int[] drag_btn_width = new int[2];
private int[] drag_btn_height = new int[2];
private int[] drag_btn_list_all_num = new int[2];
private int[] drag_btn_retu = new int[2];
private int[] drag_btn_gyo = new int[2];
private int[] drag_btn_stat = new int[2];
private int[] drag_btn_idx = new int[2];
private int[] drag_btn_add_idx = new int[2];
private int[] drag_btn_spdx = new int[2];
private int[] drag_btn_spdy = new int[2];
private int[] drag_btn_addx = new int[2];
private int[] drag_btn_addy = new int[2];
private int[] drag_btn_hoseix = new int[2];
private int[] drag_btn_hoseiy = new int[2];
private int[] drag_btn_hosei_addx = new int[2];
private int[] drag_btn_hosei_addy = new int[2];
private int[] drag_btn_add_posx = new int[2];
private int[] drag_btn_add_posy = new int[2];

// パッドのカーソル (10 x 10 の升目)
private int[][] check_key_dim_tbl = new int[10][];	// 行は dim_key_work_init で確保
/// <summary>
/// Rows of check_key_dim_tbl are null until dim_key_work_init runs, so reading the grid earlier
/// throws NullReferenceException.
/// </summary>
private int check_key_dim_x;
private int check_key_dim_y;
private int check_key_dim_x_max;
private int check_key_dim_y_max;
private int check_key_dim_sx;
private int check_key_dim_sy;
private int check_key_dim_min_x;
private int check_key_dim_min_y;
private int check_key_dim_min_idx;
private int check_dim_key_csr_x;
private int check_dim_key_csr_y;
private int check_dim_key_csr_num;
private int check_dim_key_csr_num_chg_wait;
private int dim_key_flg;
private int sys_key_flg;
private int sys_key_wait;
private int sys_menu_csr_add_x;
private int sys_menu_csr_add_y;
private int sys_menu_csr_add_x_old;
private int sys_menu_csr_add_y_old;
private int sys_menu_csr_select;
private int sys_menu_csr_select_idx;
private int sys_move_key_timer;
private int tag_typ_flg;
private int st_select_key;
private int trb_button_ret;
private int map_trb_button_ret;
private int zoom_up_down_flg_old;
private int battle_auto_trg;
private int battle_auto_wait;
private int battle_semi_auto_trg;
private int battle_waza_trg;

// ゲームパッド / iCade
private string ama_key_str;
/// <summary>
/// Both strings start null, not empty, until something assigns them.
/// </summary>
private string ama_key_str_back;
private int l2r2_flg;
private long new_gpad_key;
private long old_gpad_key;
private long reset_gpad_key;
private long global_joy;
private long global_trg;
private int real_ana_key;
private int real_ana_key_old;
private bool code_escape_on;
private bool code_menu_on;
private bool l_code_escape_on;
/// <summary>
/// The icade arrays have KEY_DIR_0 entries each, one for every index below KEY_DIR_0.
/// </summary>
private bool[] icade_button_selected = new bool[KEY_DIR_0];
private short[] icade_button_type = new short[KEY_DIR_0];
private int icade_button_type_now;
private int icade_btn_num;
private int icade_btn_num_trg;
private int icade_btn_on_cnt;
private int icade_cur_loop_typ;
private int icade_cur_snd_ok;
/// <summary>
/// sbyte entries hold -128..127; storing an int needs a cast and wraps outside that range.
/// </summary>
private sbyte[] icade_joy_act = new sbyte[KEY_DIR_0];
private sbyte[] icade_joy_act_chk = new sbyte[KEY_DIR_0];
private sbyte[] icade_joy_data_idx = new sbyte[KEY_DIR_0];
private long icade_joy_mem;
private int icade_not_flip_flg;
private int icade_opt_chg_btn;
private int icade_opt_chg_num;
private int icade_page_over;
private int icade_page_over_x;
private int icade_page_over_y;

}
