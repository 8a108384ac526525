/*
 * Turns every request queued since the last flush into the single mesh on gobj2d, with one submesh
 * and material per batch. It first fills the reserved glyph slots through dynamic_font_pos_recalc.
 * In mode 0 it then sorts requests by a key, putting opaque before transparent or additive and
 * grouping textured ones by texture; other modes keep queue order. Runs with equal flags, and for
 * textured requests an equal texture number, form one batch. A second pass copies vertices, UVs
 * and colors and writes triangle indices; the counters reset only if anything was queued.
 */
using UnityEngine;
using System;
using Glb;

public partial class gameSystem
{
	public void req_flush(int mode)
	{
		int a, b, c;
		int d = 0;
		MeshRenderer mesh = gobj2d.GetComponent<MeshRenderer>();
		MeshFilter filter = gobj2d.GetComponent<MeshFilter>();
		Mesh msh = filter.mesh;
		Vector3[] vert;
		Vector2[] uv;
		Color[] col;
		int v_cnt = 0;
		int i_cnt = 0;
		int[][] tri;
		Material[] mat;
		int mtl_sub_cnt = 0;
		int mtl_i_cnt = 0;
		int mtl_idx_next = -1;
		int v_idx = 0;
		int[] sort_data = new int[1];
		dynamic_font_pos_recalc ();
		msh.Clear();
		if (mode == 0) {
			sort_data = new int[req_cnt];
			for (a = 0; a < req_cnt; a++) {
				// Key bits: 25 for any vertex alpha other than 1 or the additive mode, 24 for
				// textured, the texture number shifted by KEY_DIR_0, and the request index in the
				// low bits, recovered below with & 0xfff. Array.Sort on these ints therefore puts
				// opaque requests first, and ties fall back to queue order.
				int sort_work = 0;
				int bl = (req_flg[a] & KEY_DIR_3);
				int alpha_mode = (req_flg[a] & 0xf0);

				for (b = 0; b < req_vcnt[a]; b++) {
					if (req_col [a] [b].a != 1f) {
						sort_work |= (1 << 25);// 透過ビット
						break;
					}
				}
				if (alpha_mode == KEY_DIR_4) {
					sort_work |= (1 << 25);// アディティブビット
				}
				if (bl == 1) {
					sort_work |= (1 << 24);// テクスチャ使用ビット
					sort_work |= (req_tno [a] << KEY_DIR_0);	// テクスチャナンバーをシフト
				}
				sort_work |= (a);					// requestインデックス
				sort_data [a] = sort_work;
			}
			System.Array.Sort (sort_data);
		}
		for (c = 0; c < req_cnt; c++) {
			if (mode == 0) {
				a = sort_data[c] & 0xfff;
				if (c < req_cnt - 1) {
					d = sort_data [c + 1] & 0xfff;
				}
			} else {
				a = c;
				d = c + 1;
			}
			int bl = (req_flg[a] & KEY_DIR_3);
			req_mtl[a] = mtl_sub_cnt;
			v_cnt += req_vcnt[a];
			i_cnt += ((req_vcnt[a] - 2) * 3);
			// A batch closes at the last request or when the next request differs. The c ==
			// req_cnt - 1 test comes first, so d is never read past the end. Quads count 6 indices
			// and triangles 3.
			if (c == req_cnt - 1 || req_flg[a] != req_flg[d] || (bl == 1 && req_tno[a] != req_tno[d])) {
				mtl_tcnt[mtl_sub_cnt] = i_cnt;
				mtl_flg[mtl_sub_cnt] = req_flg[a];
				mtl_tno[mtl_sub_cnt] = req_tno[a];
				if (mode == 0) {
					mtl_s[mtl_sub_cnt] = sort_data[c] & 0x7f000000;
				} else {
					mtl_s[mtl_sub_cnt] = (1 << 25);
				}
				mtl_sub_cnt++;
				i_cnt = 0;
			}
		}
		msh.subMeshCount = mtl_sub_cnt;
		vert = new Vector3[v_cnt];
		uv = new Vector2[v_cnt];
		col = new Color[v_cnt];
		tri = new int[mtl_sub_cnt][];
		for (a = 0; a < mtl_sub_cnt; a++) {
			tri [a] = new int[mtl_tcnt [a]];
		}
		mat = new Material[mtl_sub_cnt];
		for (c = 0; c < req_cnt; c++) {
			if (mode == 0) {
				a = sort_data [c] & 0xfff;
			} else {
				a = c;
			}
			int bl = (req_flg[a] & KEY_DIR_3);
			int ty = (req_flg[a] & 0xf0);
			if (mtl_idx_next != req_mtl[a]) {
				mtl_i_cnt = 0;
				mtl_idx_next = req_mtl[a];
			}
			for (b = 0; b < req_vcnt[a]; b++) {
				vert [v_idx + b] = req_vert [a] [b];
			}
			// UVs are copied only for textured requests; other vertices keep the array's zero UVs.
			if (bl == 1) {
				for (b = 0; b < req_vcnt[a]; b++) {
					uv [v_idx + b] = req_uv [a] [b];
				}
			}
			for (b = 0; b < req_vcnt[a]; b++) {
				col [v_idx + b] = req_col [a] [b];
			}
			// Quads are split into triangles 0,1,2 and 2,3,0.
			tri [mtl_idx_next] [mtl_i_cnt] = v_idx;
			tri [mtl_idx_next] [mtl_i_cnt + 1] = v_idx + 1;
			tri [mtl_idx_next] [mtl_i_cnt + 2] = v_idx + 2;
			if (req_vcnt[a] == 4) {
				tri [mtl_idx_next] [mtl_i_cnt + 3] = v_idx + 2;
				tri [mtl_idx_next] [mtl_i_cnt + 4] = v_idx + 3;
				tri [mtl_idx_next] [mtl_i_cnt + 5] = v_idx;
			}
			v_idx += req_vcnt[a];
			mtl_i_cnt += ((req_vcnt[a] - 2) * 3);
		}
		msh.vertices = vert;
		msh.uv = uv;
		msh.colors = col;
		for (a = 0; a < mtl_sub_cnt; a++) {
			int bl = (mtl_flg[a] & KEY_DIR_3);
			int ty = (mtl_flg[a] & 0xf0);
			int li = ty >> 4;
			Material m = null;
			msh.SetTriangles (tri [a], a);
			int line;
			if ((mtl_s[a] & (1 << 25)) == 0) {
				line = 0;
			} else {
				line = 1;
			}
			if (bl == 1) {
				int pn = 0;
				// The font atlas slot 199 gets pn 1.
				if (mtl_tno [a] == 199) {
					pn = 1;
				}
				m = makeMaterial (0, line, li, 1, 1, pn, 0, mtl_tno [a], 0);
			} else {
				m = makeMaterial (0, line, li, 1, 0, 0, 0, 0, 0);
			}
			mat [a] = m;
		}
		mesh.materials = mat;
		// After a non-empty flush the counters reset and cam_layer advances, which req_end reads.
		if (req_cnt > 0 || g3d_req_cnt > 0) {
			req_cnt = 0;
			g3d_req_cnt = 0;
			cam_layer++;
		}
	}
}
