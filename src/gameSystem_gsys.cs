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

	public static int route_key_wait;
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

	// ルート (mode 0 clear, 1 map change, 3 check); nonzero when a route was active
	public static int route_ctrl_init(int mode) {
		throw new System.NotImplementedException();
	}

	public static void route_ctrl_exec() {
		throw new System.NotImplementedException();
	}

	public static Pnt.Point2D next_map_posi_get(int px, int py, int tx, int ty, int talk_idx) {
		throw new System.NotImplementedException();
	}

	public static Pnt.Point2D next_map_posi_ctrl(int px, int py) {
		throw new System.NotImplementedException();
	}

	public static void next_map_posi_set_old(int tile_x, int tile_y) {
		throw new System.NotImplementedException();
	}

	public static void next_map_old_set(int px, int py) {
		throw new System.NotImplementedException();
	}

	// 0 = passable
	public static int easy_map_chk(int px, int py, int dx, int dy) {
		throw new System.NotImplementedException();
	}

	// Web view
	public static void webViewReq(string url, int l, int t, int r, int d) {
		throw new System.NotImplementedException();
	}

	public static void webViewExit() {
		throw new System.NotImplementedException();
	}

	public static void webViewPageUp() {
		throw new System.NotImplementedException();
	}

	public static void webViewPageDown() {
		throw new System.NotImplementedException();
	}

	// Play-games sign-in
	public static bool gpg_stat_chk() {
		throw new System.NotImplementedException();
	}

	public static void gpg_sign_in() {
		throw new System.NotImplementedException();
	}

	public static void gpg_sign_out() {
		throw new System.NotImplementedException();
	}

	public static void gpg_achievement_set(string id, float percent) {
		throw new System.NotImplementedException();
	}

	public static void gpg_achievement_show() {
		throw new System.NotImplementedException();
	}
}

}
