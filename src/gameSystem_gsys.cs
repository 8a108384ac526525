using UnityEngine;

public partial class gameSystem {

// Model/resource manager and tap-to-move route search. The object tables share one slot space:
// 0-7 party, 8-13 enemies, 22 camera, 27 battle field, 36-43 party shadows, 44-49 enemy shadows.
public static class GSYS {
	private const int OBJ_MAX = 50;

	public static GameObject[] cobj_data_obj = new GameObject[OBJ_MAX];
	public static GameObject[] gobj3d_tbl = new GameObject[OBJ_MAX];
	public static string[] keep_read_fbx_name = new string[OBJ_MAX];	// "\0" = nothing loaded
	public static string[] cobj_ply_motion_name = new string[OBJ_MAX];
	public static int res_unload_req_flg;		// 1 requests Resources.UnloadUnusedAssets
	public static bool game_btl_flg;
	public static bool btl_release_tex_flg;
	public static bool btl_release_tex_flg2;
	public static bool emy_tex_png_flg;

	public static int route_key_wait;		// a wait that route_ctrl_exec runs down
	public static int next_pause_wait;
	public static int next_pause_on;

	static GSYS() {
		for (int i = 0; i < OBJ_MAX; i++) {
			keep_read_fbx_name[i] = "\0";
			cobj_ply_motion_name[i] = "\0";
		}
	}

	// モデル
	// Puts a copy of the model asset path in slot obj_idx (gobj3d_tbl keeps the asset). A slot
	// that still holds the same model is not read again; an unknown name leaves the slot empty.
	public static void fbx_data_read(int obj_idx, string path) {
		if (cobj_data_obj[obj_idx] != null && keep_read_fbx_name[obj_idx] == path) {
			return;
		}
		if (cobj_data_obj[obj_idx] != null) {
			Object.Destroy(cobj_data_obj[obj_idx]);
		}
		cobj_data_obj[obj_idx] = null;
		keep_read_fbx_name[obj_idx] = "\0";
		cobj_ply_motion_name[obj_idx] = "\0";
		gobj3d_tbl[obj_idx] = Resources.Load(path) as GameObject;
		if (gobj3d_tbl[obj_idx] == null) {
			return;
		}
		cobj_data_obj[obj_idx] = (GameObject)Object.Instantiate(gobj3d_tbl[obj_idx]);
		cobj_data_obj[obj_idx].name = gobj3d_tbl[obj_idx].name;
		keep_read_fbx_name[obj_idx] = path;
	}

	// Hangs the child model on the node of that name inside the parent model (the parent itself
	// when there is none), at the node's position and rotation.
	public static void obj_parent_set(int parent, int child, string node) {
		if (cobj_data_obj[parent] == null || cobj_data_obj[child] == null) {
			return;
		}
		Transform dst = cobj_data_obj[parent].transform;
		foreach (Transform t in cobj_data_obj[parent].GetComponentsInChildren<Transform>()) {
			if (t.name == node) {
				dst = t;
				break;
			}
		}
		Transform tf = cobj_data_obj[child].transform;
		tf.parent = dst;
		tf.position = dst.position;
		tf.rotation = dst.rotation;
	}

	// Every material of the model in slot obj_idx takes the texture of tex_tbl[tex_idx].
	public static void set_material(int obj_idx, int tex_idx, int blend, int flg, int reset_mode) {
		if (cobj_data_obj[obj_idx] == null) {
			return;
		}
		Texture2D tex = Glb.Wk.game_system.tex_tbl[tex_idx];
		foreach (Renderer ren in cobj_data_obj[obj_idx].GetComponentsInChildren<Renderer>()) {
			foreach (Material mat in ren.materials) {
				mat.mainTexture = tex;
			}
		}
	}

	// ルート: the tap-to-move path, tile by tile from the player's tile (route_tbl[0]) to the
	// goal. Searched over the map's hit data as the player sees it (map_hit_get), so vehicles and
	// floors count; characters that stand in the way block, except a goal character.
	private const int ROUTE_MAX = 254 * 200;
	private static int[] route_tbl = new int[ROUTE_MAX];
	private static int route_cnt;
	private static int route_map = -1;
	private static int route_old_x = -1, route_old_y = -1;
	private static int route_old_tx = -1, route_old_ty = -1;
	private static int[] route_from = new int[ROUTE_MAX];

	// mode 0 drops the path, 1 also forgets the map (map change), 3 only asks; nonzero when a
	// path was set.
	public static int route_ctrl_init(int mode) {
		int ret = route_cnt > 0 ? 1 : 0;
		if (mode == 3) {
			return ret;
		}
		route_cnt = 0;
		if (mode == 1) {
			route_map = -1;
			route_key_wait = 0;
			route_old_x = route_old_y = route_old_tx = route_old_ty = -1;
		}
		return ret;
	}

	// Per map frame: the key wait runs down, and a path of another map is dropped.
	public static void route_ctrl_exec() {
		gameSystem gs = Glb.Wk.game_system;
		if (route_key_wait > 0) {
			route_key_wait--;
		}
		if (route_cnt > 0 && route_map != gs.map_num_get(gs.gameLibWork)) {
			route_cnt = 0;
		}
	}

	// 1 when the tile can be walked on as a path step. Tiles only partly solid (the hedge, L and
	// block groups) are left out; characters block only a party on foot.
	private static bool route_tile_chk(gameSystem gs, GameLib app, int mx, int my) {
		if (mx < 0 || my < 0 || mx >= app.map_size_x || my >= app.map_size_y) {
			return false;
		}
		int hit = gs.map_hit_get(app, app.plyIdx, mx, my);
		if (hit >= app.atrWlk[1] || gs.map_hit_grp_chk(app, hit) >= 0) {
			return false;
		}
		return gs.get_ride_num(app) != 0 || gs.chr_hit_chk(app, app.plyIdx, (short)(mx * 60 + 30), (short)(my * 60 + 30), 2) < 0;
	}

	// Path from the player at (px, py) to the tapped tile at (tx, ty) (pixels). talk_idx >= 0 names
	// a character or warp (1000 + warp) there, which may stand on the goal. Returns the goal, or
	// the nearest reachable tile negated when the goal cannot be reached, or (-1, -1).
	public static Pnt.Point2D next_map_posi_get(int px, int py, int tx, int ty, int talk_idx) {
		gameSystem gs = Glb.Wk.game_system;
		GameLib app = gs.gameLibWork;
		route_cnt = 0;
		if (tx < 0 || ty < 0) {
			return new Pnt.Point2D(-1, -1);
		}
		int w = app.map_size_x;
		int h = app.map_size_y;
		int sx = (px + 30) / 60, sy = (py + 30) / 60;
		int gx = tx / 60, gy = ty / 60;
		if (w <= 0 || h <= 0 || gx >= w || gy >= h || sx >= w || sy >= h || (sx == gx && sy == gy)) {
			return new Pnt.Point2D(-1, -1);
		}
		bool goal_chr = talk_idx >= 0 && talk_idx != 9999;
		int start = sy * w + sx;
		int goal = gy * w + gx;
		for (int i = 0; i < w * h; i++) {
			route_from[i] = -1;
		}
		// Breadth first from the start; route_tbl is the queue.
		int head = 0, tail = 0;
		route_tbl[tail++] = start;
		route_from[start] = start;
		int best = start;
		int best_d = System.Math.Abs(gx - sx) + System.Math.Abs(gy - sy);
		int[] dx = { 1, 0, -1, 0 };
		int[] dy = { 0, -1, 0, 1 };
		bool found = false;
		while (head < tail && !found) {
			int c = route_tbl[head++];
			int cx = c % w, cy = c / w;
			for (int d = 0; d < 4; d++) {
				int nx = cx + dx[d], ny = cy + dy[d];
				if (nx < 0 || ny < 0 || nx >= w || ny >= h) {
					continue;
				}
				int n = ny * w + nx;
				if (route_from[n] != -1) {
					continue;
				}
				if (n == goal && goal_chr) {
					route_from[n] = c;
					found = true;
					break;
				}
				if (!route_tile_chk(gs, app, nx, ny)) {
					continue;
				}
				route_from[n] = c;
				route_tbl[tail++] = n;
				if (n == goal) {
					found = true;
					break;
				}
				int nd = System.Math.Abs(gx - nx) + System.Math.Abs(gy - ny);
				if (nd < best_d) {
					best_d = nd;
					best = n;
				}
			}
		}
		int end = found ? goal : best;
		if (end == start) {
			return new Pnt.Point2D(-1, -1);
		}
		// The path is read back from the end, then turned round.
		int cnt = 0;
		for (int n = end; ; n = route_from[n]) {
			route_tbl[cnt++] = n;
			if (n == start) {
				break;
			}
		}
		System.Array.Reverse(route_tbl, 0, cnt);
		route_cnt = cnt;
		route_map = gs.map_num_get(app);
		int ex = end % w * 60, ey = end / w * 60;
		if (!found) {
			return new Pnt.Point2D(-ex, -ey);
		}
		return new Pnt.Point2D(ex, ey);
	}

	// Next point of the path for the player at (px, py): the tile it is on while it is not yet
	// there, else the following one; (-1, -1) at the end (the path is then dropped).
	public static Pnt.Point2D next_map_posi_ctrl(int px, int py) {
		if (route_cnt == 0) {
			return new Pnt.Point2D(-1, -1);
		}
		GameLib app = Glb.Wk.game_system.gameLibWork;
		int w = app.map_size_x;
		int t = ((py + 30) / 60) * w + (px + 30) / 60;
		int i = System.Array.IndexOf(route_tbl, t, 0, route_cnt);
		// Off the path (pushed aside on the way): the last half tile stood on, then where the path
		// was asked from.
		if (i < 0 && route_old_tx >= 0) {
			i = System.Array.IndexOf(route_tbl, (route_old_ty * 30 + 30) / 60 * w + (route_old_tx * 30 + 30) / 60, 0, route_cnt);
		}
		if (i < 0 && route_old_x >= 0) {
			i = System.Array.IndexOf(route_tbl, (route_old_y + 30) / 60 * w + (route_old_x + 30) / 60, 0, route_cnt);
		}
		if (i < 0) {
			route_cnt = 0;
			return new Pnt.Point2D(-1, -1);
		}
		if (px % 60 != 0 || py % 60 != 0) {
			return new Pnt.Point2D(route_tbl[i] % w * 60, route_tbl[i] / w * 60);
		}
		if (i + 1 >= route_cnt) {
			route_cnt = 0;
			return new Pnt.Point2D(-1, -1);
		}
		return new Pnt.Point2D(route_tbl[i + 1] % w * 60, route_tbl[i + 1] / w * 60);
	}

	// Last 30-pixel cell the player stood on exactly.
	public static void next_map_posi_set_old(int tile_x, int tile_y) {
		route_old_tx = tile_x;
		route_old_ty = tile_y;
	}

	// Player position when a path was asked for.
	public static void next_map_old_set(int px, int py) {
		route_old_x = px;
		route_old_y = py;
	}

	// 1 when the player box at (px, py) may go one half tile (30 pixels) the way of (dx, dy): every
	// tile it then covers is on the map and walkable. Characters are not looked at.
	public static int easy_map_chk(int px, int py, int dx, int dy) {
		gameSystem gs = Glb.Wk.game_system;
		GameLib app = gs.gameLibWork;
		int x0 = px + dx * 30;
		int y0 = py + dy * 30;
		int x1 = x0 + app.gchr_atr_size_x[app.plyIdx] - 1;
		int y1 = y0 + app.gchr_atr_size_y[app.plyIdx] - 1;
		if (x0 < 0 || y0 < 0) {
			return 0;
		}
		for (int my = y0 / 60; my <= y1 / 60; my++) {
			for (int mx = x0 / 60; mx <= x1 / 60; mx++) {
				if (mx >= app.map_size_x || my >= app.map_size_y || gs.map_hit_get(app, app.plyIdx, mx, my) >= app.atrWlk[1]) {
					return 0;
				}
			}
		}
		return 1;
	}

	// Web view (l, t, r, d: margins in pixels from the screen edges)
	public static void webViewReq(string url, int l, int t, int r, int d) {
		WebView.open(url, l, t, r, d);
	}

	public static void webViewExit() {
		WebView.close();
	}

	public static void webViewPageUp() {
		WebView.page_up();
	}

	public static void webViewPageDown() {
		WebView.page_down();
	}

	// Play-games sign-in; true while signed in
	public static bool gpg_stat_chk() {
		return PlayGames.signed_in;
	}

	public static void gpg_sign_in() {
		PlayGames.sign_in();
	}

	public static void gpg_sign_out() {
		PlayGames.sign_out();
	}

	public static void gpg_achievement_set(string id, float percent) {
		PlayGames.report(id, percent);
	}

	public static void gpg_achievement_show() {
		PlayGames.show_achievements();
	}
}

}
