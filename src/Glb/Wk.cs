using UnityEngine;

namespace Glb {
// 共通ワーク
public static class Wk {
	public static gameSystem game_system;		// the running game (read by cam_set, chr_mov, chr_rot, motion, parts_pos_mov)
	public static Camera main_camear;
	public static int mv_req_flg;				// 1 while a movie is requested
	public static int mv_nexus_flg;
}
}
