// Debug drawing helper of the mini-map marker (mini_map_point_set). It draws nothing: these calls are
// no-ops.
public static class Base {
	public static void BaSetMesh(int w, int h, int tex_w, int tex_h) {
	}

	public static void BaSetMat(int mat, int blend, int flg) {
	}

	public static void BaBox3DMR2(float x, float y, float w, float h, float z, float rot, float sx, float sy, float sz,
		float u, float v, float uw, float vh) {
	}
}
