/*
 * Lets gameSystem code name GameLib state directly: each property reads gameLibWork afresh on
 * every access, so after Awake swaps in a new GameLib they all follow the new one. Properties with
 * a setter write straight through; those with only a getter cannot be assigned from here. For the
 * array-typed ones the getter hands back the array itself, so element writes such as
 * ply_mov_data[i][j][k] = v land in the GameLib arrays, though the field cannot be pointed at a
 * new array from this side.
 */
using UnityEngine;

public partial class gameSystem {

// Members of GameLib that the code also reaches as gameSystem members: they forward to
// gameLibWork, so X, this.X and app.X share one storage.
private short[] all_efe_time { get { return gameLibWork.all_efe_time; } }
/// <summary>
/// This and the next two are get-only scalars: reading bold_col gives the current int in
/// gameLibWork, and an assignment to it from gameSystem code does not compile.
/// </summary>
private int bold_col { get { return gameLibWork.bold_col; } }
private bool bold_flg { get { return gameLibWork.bold_flg; } }
private sbyte cock_draw_alpha { get { return gameLibWork.cock_draw_alpha; } }
private int[] e_pos { get { return gameLibWork.e_pos; } }
/// <summary>
/// sbyte elements hold -128..127, so storing an int needs an explicit cast, and an int of 130 cast
/// at run time becomes -126.
/// </summary>
private sbyte[][] efe_ani_cnt { get { return gameLibWork.efe_ani_cnt; } }
private sbyte[][] efe_ani_idx { get { return gameLibWork.efe_ani_idx; } }
private sbyte[] efe_buff_data_efe_ani_end_idx { get { return gameLibWork.efe_buff_data_efe_ani_end_idx; } }
private short[] efe_buff_data_efe_file_no { get { return gameLibWork.efe_buff_data_efe_file_no; } }
private sbyte[] efe_buff_data_end_flg { get { return gameLibWork.efe_buff_data_end_flg; } }
private short[] efe_buff_data_mk_wait { get { return gameLibWork.efe_buff_data_mk_wait; } }
private sbyte[] efe_buff_data_mode { get { return gameLibWork.efe_buff_data_mode; } }
private sbyte[] efe_buff_data_wait_cnt { get { return gameLibWork.efe_buff_data_wait_cnt; } }
/// <summary>
/// Vector3 is a struct, but indexing the returned array names the stored element itself, so
/// efe_buff_hatudou_pos[i].x = v changes the value in gameLibWork; copying it to a local first and
/// editing that would not.
/// </summary>
private Vector3[] efe_buff_hatudou_pos { get { return gameLibWork.efe_buff_hatudou_pos; } }
private Vector3[] efe_buff_target_pos { get { return gameLibWork.efe_buff_target_pos; } }
/// <summary>
/// Read-write scalars: compound forms go through both accessors, so with gameLibWork.efe_cam_time
/// at 5, efe_cam_time-- reads 5 and stores 4 back.
/// </summary>
private int efe_cam_idx { get { return gameLibWork.efe_cam_idx; } set { gameLibWork.efe_cam_idx = value; } }
private int efe_cam_time { get { return gameLibWork.efe_cam_time; } set { gameLibWork.efe_cam_time = value; } }
/// <summary>
/// Arithmetic on a short yields int, so plain assignment needs a cast back, as in efe_mov_ani_scale
/// = (short)(efe_mov_ani_scale * 2), while += and -- convert implicitly.
/// </summary>
private short efe_mov_ani_scale { get { return gameLibWork.efe_mov_ani_scale; } set { gameLibWork.efe_mov_ani_scale = value; } }
private short efe_num_max { get { return gameLibWork.efe_num_max; } set { gameLibWork.efe_num_max = value; } }
private short efe_rol_ani_scale { get { return gameLibWork.efe_rol_ani_scale; } set { gameLibWork.efe_rol_ani_scale = value; } }
private short[][] en_req_data { get { return gameLibWork.en_req_data; } }
private short[] EnPtnDataCnt { get { return gameLibWork.EnPtnDataCnt; } }
private short[] EPtnDataCnt { get { return gameLibWork.EPtnDataCnt; } }
private int fonty { get { return gameLibWork.fonty; } set { gameLibWork.fonty = value; } }
private sbyte img_alpha_level { get { return gameLibWork.img_alpha_level; } set { gameLibWork.img_alpha_level = value; } }
private sbyte img_hanten_mode { get { return gameLibWork.img_hanten_mode; } set { gameLibWork.img_hanten_mode = value; } }
private short img_kaiten_ang { get { return gameLibWork.img_kaiten_ang; } set { gameLibWork.img_kaiten_ang = value; } }
private short[][] img_req_data { get { return gameLibWork.img_req_data; } }
private short img_scale_level { get { return gameLibWork.img_scale_level; } set { gameLibWork.img_scale_level = value; } }
private short keep_efe_idx { get { return gameLibWork.keep_efe_idx; } set { gameLibWork.keep_efe_idx = value; } }
private short keep_img_no { get { return gameLibWork.keep_img_no; } set { gameLibWork.keep_img_no = value; } }
private short[] KmPtnDataCnt { get { return gameLibWork.KmPtnDataCnt; } }
private short[][] li_chk_buff { get { return gameLibWork.li_chk_buff; } }
private short[][] li_other_data { get { return gameLibWork.li_other_data; } }
private short[][] li_req_data { get { return gameLibWork.li_req_data; } }
/// <summary>
/// line_cnt_keep is three levels deep and each level is its own array, so line_cnt_keep[a] and
/// line_cnt_keep[a][b] may differ in length from their neighbours.
/// </summary>
private short[][][] line_cnt_keep { get { return gameLibWork.line_cnt_keep; } }
private short[] LiPtnDataCnt { get { return gameLibWork.LiPtnDataCnt; } }
private sbyte mini_map_wait { get { return gameLibWork.mini_map_wait; } set { gameLibWork.mini_map_wait = value; } }
private short mov_samx { get { return gameLibWork.mov_samx; } set { gameLibWork.mov_samx = value; } }
private short mov_samy { get { return gameLibWork.mov_samy; } set { gameLibWork.mov_samy = value; } }
private short[] MPtnDataCnt { get { return gameLibWork.MPtnDataCnt; } }
private int next_control_free { get { return gameLibWork.next_control_free; } set { gameLibWork.next_control_free = value; } }
private bool non_draw_flg { get { return gameLibWork.non_draw_flg; } set { gameLibWork.non_draw_flg = value; } }
private sbyte now_buff_no { get { return gameLibWork.now_buff_no; } set { gameLibWork.now_buff_no = value; } }
private sbyte now_sstd { get { return gameLibWork.now_sstd; } set { gameLibWork.now_sstd = value; } }
private sbyte oku_flg { get { return gameLibWork.oku_flg; } set { gameLibWork.oku_flg = value; } }
/// <summary>
/// The ply_ groups pair a short data table with an sbyte table of the same name stem, such as
/// ply_efe_data beside ply_efe_size.
/// </summary>
private sbyte[][] ply_cut_no { get { return gameLibWork.ply_cut_no; } }
private short[][][] ply_efe_data { get { return gameLibWork.ply_efe_data; } }
private sbyte[][] ply_efe_size { get { return gameLibWork.ply_efe_size; } }
private short[][][] ply_en_data { get { return gameLibWork.ply_en_data; } }
private sbyte[][] ply_en_size { get { return gameLibWork.ply_en_size; } }
private short[][][] ply_img_data { get { return gameLibWork.ply_img_data; } }
private sbyte[][] ply_img_no { get { return gameLibWork.ply_img_no; } }
private sbyte[][] ply_img_size { get { return gameLibWork.ply_img_size; } }
private short[][][] ply_km_data { get { return gameLibWork.ply_km_data; } }
private sbyte[][] ply_km_size { get { return gameLibWork.ply_km_size; } }
private short[][][] ply_li_data { get { return gameLibWork.ply_li_data; } }
private sbyte[][] ply_li_size { get { return gameLibWork.ply_li_size; } }
private short[][][] ply_lip_data { get { return gameLibWork.ply_lip_data; } }
private sbyte[][] ply_lip_size { get { return gameLibWork.ply_lip_size; } }
private short[][][] ply_mov_data { get { return gameLibWork.ply_mov_data; } }
private short ply_mov_len { get { return gameLibWork.ply_mov_len; } set { gameLibWork.ply_mov_len = value; } }
private sbyte[][] ply_mov_size { get { return gameLibWork.ply_mov_size; } }
private short ply_rol_bun { get { return gameLibWork.ply_rol_bun; } set { gameLibWork.ply_rol_bun = value; } }
private short[][][] ply_rol_data { get { return gameLibWork.ply_rol_data; } }
private short ply_rol_len { get { return gameLibWork.ply_rol_len; } set { gameLibWork.ply_rol_len = value; } }
private sbyte[][] ply_rol_size { get { return gameLibWork.ply_rol_size; } }
private short[][][] ply_si_data { get { return gameLibWork.ply_si_data; } }
private sbyte[][] ply_si_size { get { return gameLibWork.ply_si_size; } }
/// <summary>
/// pmx and pmy are sbyte with setters: assigning an int needs a cast, and decrementing -128 wraps
/// to 127 in the default unchecked context.
/// </summary>
private sbyte pmx { get { return gameLibWork.pmx; } set { gameLibWork.pmx = value; } }
private sbyte pmy { get { return gameLibWork.pmy; } set { gameLibWork.pmy = value; } }
private short[] PtnDataCnt { get { return gameLibWork.PtnDataCnt; } }
private short[][] req_chk_buff { get { return gameLibWork.req_chk_buff; } }
private bool roll_bun_data_flg { get { return gameLibWork.roll_bun_data_flg; } set { gameLibWork.roll_bun_data_flg = value; } }
private short[] RPtnDataCnt { get { return gameLibWork.RPtnDataCnt; } }
private short[][] si_req_data { get { return gameLibWork.si_req_data; } }
private short[] SiPtnDataCnt { get { return gameLibWork.SiPtnDataCnt; } }
private short spr_turn_x { get { return gameLibWork.spr_turn_x; } set { gameLibWork.spr_turn_x = value; } }
private short spr_turn_y { get { return gameLibWork.spr_turn_y; } set { gameLibWork.spr_turn_y = value; } }
private sbyte tenmetu_draw_flg { get { return gameLibWork.tenmetu_draw_flg; } set { gameLibWork.tenmetu_draw_flg = value; } }

// Not app.view_x/view_y (the map scroll position): the pixel offset of the game screen inside
// the camera view (g2d_camera_init), used to map touches.
private float view_x;
/// <summary>
/// view_x and view_y, with sysFile below, are the only members here with their own storage, so
/// writing them leaves gameLibWork untouched; the sysFile initializer is replaced by a new SysFile
/// in Awake.
/// </summary>
private float view_y;

// Reader of the bundled data files ("sjis", "set_NNN", ...).
private SysFile sysFile = new SysFile();

}
