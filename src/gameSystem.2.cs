/*
 * Keeps a pool of 100 effect slots in parallel arrays, split between shared_data and this class; a
 * slot is free while its effect number is -1. effect_request either fills one slot directly or,
 * for numbers of 360 and up, has ani_link_req expand a table row into several slots with staggered
 * delays. draw_req_effect counts each slot's wait down once per call and hands the slot to the
 * particle system once. efe_control frees every occupied slot once req_efe_idx is zero or below.
 * The rest are drawing helpers that double coordinates and choose between direct 2D calls and
 * batched 3D calls, plus table-based integer sine and cosine and a file read into a caller buffer.
 */
using System;
using UnityEngine;
public partial class gameSystem
{
	/// <summary>
	/// Claims the first free slot at or after shared_data.efe_req_idx_start and returns its index,
	/// or -1 when none is free up to slot 99. The start index is consumed and reset to 0 on every
	/// call, so a caller that wants the same start for several requests must set it again before
	/// each one, as ani_link_req does. Positions are stored as shorts in hundredths of a unit.
	/// </summary>
	private int efe_req(int efe_file_no, int efe_no, int x, int y, int z, int mode, int wait, int pal, float size, Vector3 tag, Vector3 tag2)
	{
		int i;
		int idx = shared_data.efe_req_idx_start;
		shared_data.efe_req_idx_start = 0;
		for (i = idx; i < 100; i++) {
			if (shared_data.efe_buff_data_efe_no[i] == -1) {
				// The slot is reinitialised before any field is written, so values from a previous
				// effect cannot leak into this one.
				this.efe_init(i);
				shared_data.efe_buff_data_efe_no[i] = (short)efe_no;
				shared_data.efe_buff_data_x[i] = (short)x;
				shared_data.efe_buff_data_y[i] = (short)y;
				shared_data.efe_buff_data_z[i] = (short)z;
				this.efe_buff_data_mode[i] = (sbyte)mode;
				this.efe_buff_data_efe_file_no[i] = (short)efe_file_no;
				this.efe_buff_data_mk_wait[i] = (short)wait;
				this.efe_buff_hatudou_pos[i] = tag;
				this.efe_buff_target_pos[i] = tag2;
				this.efe_buff_data_size[i] = size;
				shared_data.efe_buff_data_flg[i] = (short)0;
				// effect_req_cnt counts every request, but req_efe_idx only counts effect numbers
				// below 350. efe_control checks req_efe_idx to decide whether live slots survive.
				shared_data.effect_req_cnt++;
				if (efe_no < 350) {
					this.req_efe_idx++;
				}
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// A buff_no of -1, the failure value of efe_req, is ignored. The counter is only decremented
	/// while positive, so it cannot go negative.
	/// </summary>
	private void efe_kill(int buff_no)
	{
		if (buff_no != -1) {
			this.efe_init(buff_no);
			if (shared_data.effect_req_cnt > 0) {
				shared_data.effect_req_cnt--;
			}
		}
	}

	/// <summary>
	/// Recomputes now_effect_draw_flg on each call: it ends as 1 only if some slot is occupied
	/// while req_efe_idx is positive. When req_efe_idx is zero or less, every occupied slot is
	/// killed and the counter is clamped back to 0.
	/// </summary>
	private void efe_control()
	{
		shared_data.now_effect_draw_flg = 0;
		shared_data.efe_chr_draw_flg = 0;
		for (int i = 0; i < 100; i++) {
			if (shared_data.efe_buff_data_efe_no[i] != -1) {
				if (this.req_efe_idx <= 0) {
					this.efe_kill(i);
					this.req_efe_idx = 0;
				} else {
					shared_data.now_effect_draw_flg = 1;
				}
			}
		}
	}

	/// <summary>
	/// Wraps an angle in degrees into 0..359 by repeated steps of 360, so any input terminates. For
	/// example, -30 gives 330 and 725 gives 5.
	/// </summary>
	private short hosei_ang_return(short ang)
	{
		while (ang < 0) {
			ang = (short)(ang + 360);
		}
		while (ang >= 360) {
			ang = (short)(ang - 360);
		}
		return ang;
	}

	private int rgb(int r, int g, int b)
	{
		// Masks each channel to 8 bits. Green occupies bits 8 to 15 and blue bits 0 to 7; red is
		// shifted by KEY_DIR_4.
		return (r & 255) << KEY_DIR_4 | (g & 255) << 8 | b & 255;
	}

	/// <summary>
	/// Converts polar (dis, ang) into an offset scaled by efe_rol_ani_scale. The product is held in
	/// a long before the shift and division, and the result is truncated to short in spr_turn_x and
	/// spr_turn_y.
	/// </summary>
	private void spr_turn(int dis, int ang)
	{
		long ar = this.efe_rol_ani_scale;
		this.spr_turn_x = (short)((this.cos_get((short)ang) * dis * ar >> KEY_DIR_0) / _KEY_DIR_4);
		this.spr_turn_y = (short)((this.sin_get((short)ang) * dis * ar >> KEY_DIR_0) / _KEY_DIR_4);
	}

	/// <summary>
	/// Rotates pos in place around (cx, cy) by rt degrees using the fixed-point sin_get and
	/// cos_get, whose results are divided by _KEY_DIR_4.
	/// </summary>
	private void spr_rotate(int rt, int cx, int cy, int[] pos)
	{
		while (rt >= 360) {
			rt -= 360;
		}
		while (rt < 0) {
			rt += 360;
		}
		// After rt is wrapped into 0..359, its sign is flipped when pmx and pmy are both
		// non-negative or both negative. The rotation direction therefore follows the mirroring
		// that set_mov_xy applies to movement.
		if (this.pmy >= 0) {
			if (this.pmx < 0) {
				rt = rt;
			} else {
				rt = -rt;
			}
		} else if (this.pmx >= 0) {
			rt = rt;
		} else {
			rt = -rt;
		}
		int a = this.sin_get(rt);
		int b = this.cos_get(rt);
		int dx = pos[0] - cx;
		int dy = pos[1] - cy;
		// Each product is divided separately, so every term truncates toward zero before the sum.
		pos[0] = (int)(dx * b / _KEY_DIR_4 - dy * a / _KEY_DIR_4 + cx);
		pos[1] = (int)(dx * a / _KEY_DIR_4 + dy * b / _KEY_DIR_4 + cy);
	}

	/// <summary>
	/// Same rotation as spr_rotate, but with no wrapping and no pmx/pmy mirroring. sin_get corrects
	/// only one wrap, so callers pass rt already in range, as draw_line_3d does.
	/// </summary>
	private void spr_rotate2(int rt, int cx, int cy, int[] pos)
	{
		int a = this.sin_get(rt);
		int b = this.cos_get(rt);
		int dx = pos[0] - cx;
		int dy = pos[1] - cy;
		pos[0] = (int)(dx * b / _KEY_DIR_4 - dy * a / _KEY_DIR_4 + cx);
		pos[1] = (int)(dx * a / _KEY_DIR_4 + dy * b / _KEY_DIR_4 + cy);
	}

	/// <summary>
	/// Adds the offset (ux, uy) to pos, negating each axis whose pmx or pmy is negative.
	/// </summary>
	private void set_mov_xy(int[] pos, int ux, int uy)
	{
		if (this.pmx < 0) {
			pos[0] -= ux;
		} else {
			pos[0] += ux;
		}
		if (this.pmy < 0) {
			pos[1] -= uy;
		} else {
			pos[1] += uy;
		}
	}

	/// <summary>
	/// tag and tag2 are Vector3 structs passed by value, so zeroing their y components here changes
	/// only the copies handed on. Camera fields and shared_data.effect_data_num are reset on every
	/// request.
	/// </summary>
	private int effect_request(int efe_no, int x, int y, int z, int mode, int wait, float size, Vector3 tag, Vector3 tag2)
	{
		tag.y = 0f;
		tag2.y = 0f;
		this.efe_cam_idx = -1;
		this.efe_cam_time = 2;
		this.efe_cam_idx_off_flg = false;
		shared_data.effect_data_num = 0;
		// Numbers of 360 and up select a composite row in ani_link_req, indexed from 0 after 360
		// is subtracted. Lower numbers become one slot with file 0 and palette 0.
		if (efe_no >= 360) {
			return this.ani_link_req(efe_no, x, y, z, mode, wait, size, tag, tag2);
		}
		shared_data.effect_data_num++;
		return this.efe_req(0, efe_no, x, y, z, mode, wait, 0, size, tag, tag2);
	}

	/// <summary>
	/// Runs once per frame over all 100 slots. A slot is processed while its effect number is set
	/// and its file number is not -1. Clearing the file number after emission makes each slot emit
	/// only once, while the slot stays occupied until efe_kill frees it.
	/// </summary>
	private void draw_req_effect(int mode, int z_mode)
	{
		gameLibWork.efe_req_wait_chk = false;
		for (int i = 0; i < 100; i++) {
			if (shared_data.efe_buff_data_efe_no[i] != -1 && this.efe_buff_data_efe_file_no[i] != -1) {
				// A positive wait is a frame countdown. A wait of zero or below is emitted now,
				// with -wait/100 passed as the particle delay, so -150 becomes 1.5.
				if (this.efe_buff_data_mk_wait[i] <= 0) {
					bool delay_enable = true;
					// mode is a 1-based character index, where 0 means none. Delay is disabled
					// while that character's btl_req_wait_time entry is nonzero.
					if (this.efe_buff_data_mode[i] > 0 && gameLibWork.btl_req_wait_time[this.efe_buff_data_mode[i] - 1] != 0) {
						delay_enable = false;
					}
					// Player-side slots, and mode 0 because -1 is below btl_ply_max, face rot_y 0
					// with z_vec 1. Every other character gets rot_y 180 and z_vec -1.
					if (this.efe_buff_data_mode[i] - 1 < gameLibWork.btl_ply_max) {
						this.efe_particle_set_sub((int)shared_data.efe_buff_data_efe_no[i], (float)shared_data.efe_buff_data_x[i] / 100f, (float)shared_data.efe_buff_data_y[i] / 100f, (float)shared_data.efe_buff_data_z[i] / 100f, 0f, 1f, this.efe_buff_data_size[i], (float)this.efe_buff_data_mk_wait[i] / -100f, this.efe_buff_hatudou_pos[i], this.efe_buff_target_pos[i], string.Empty, (int)this.efe_buff_data_mode[i], delay_enable);
					} else {
						this.efe_particle_set_sub((int)shared_data.efe_buff_data_efe_no[i], (float)shared_data.efe_buff_data_x[i] / 100f, (float)shared_data.efe_buff_data_y[i] / 100f, (float)shared_data.efe_buff_data_z[i] / 100f, 180f, -1f, this.efe_buff_data_size[i], (float)this.efe_buff_data_mk_wait[i] / -100f, this.efe_buff_hatudou_pos[i], this.efe_buff_target_pos[i], string.Empty, (int)this.efe_buff_data_mode[i], delay_enable);
					}
					this.efe_buff_data_efe_file_no[i] = -1;
				} else {
					this.efe_buff_data_mk_wait[i]--;
					// Tells gameLibWork that at least one slot is still counting down.
					gameLibWork.efe_req_wait_chk = true;
				}
			}
		}
		shared_data.draw_counter = 0;
	}

	private void request_data_reset()
	{
		// Fills every request table with -1. The row and column counts passed here must not exceed
		// each jagged array's real size.
		this.request_img_data_clear(this.img_req_data, -1, 100, 8);
		this.request_img_data_clear(this.si_req_data, -1, USER_KEY_BUTTON_MAX, KEY_DIR_0);
		this.request_img_data_clear(this.req_chk_buff, -1, 100, 2);
		this.request_img_data_clear(this.li_req_data, -1, 100, 5);
		this.request_img_data_clear(this.li_chk_buff, -1, 90, 100);
		this.request_img_data_clear(this.li_other_data, -1, 90, 6);
		this.request_img_data_clear(this.en_req_data, -1, 90, 11);
	}

	/// <summary>
	/// With idx -1, all rows below req_max are cleared. Otherwise only row idx is cleared; both use
	/// the first data_max entries of each row.
	/// </summary>
	private void request_img_data_clear(short[][] req_data, int idx, int req_max, int data_max)
	{
		if (idx == -1) {
			for (int i = 0; i < req_max; i++) {
				for (int j = 0; j < data_max; j++) {
					req_data[i][j] = -1;
				}
			}
		} else {
			for (int i = 0; i < data_max; i++) {
				req_data[idx][i] = -1;
			}
		}
	}

	/// <summary>
	/// Draws a rectangle, filled when nflg is nonzero, with coordinates doubled first. alpha 2 and
	/// 3 select alpha_mode 1 and 2, and any nonzero alpha routes to the Half variants. alpha_mode
	/// is always reset to 0 on exit.
	/// </summary>
	private void draw_sikaku_3d(int x, int y, int z, int w, int h, int color, int nflg, int alpha, int ang)
	{
		x *= 2;
		y *= 2;
		w *= 2;
		h *= 2;
		// A width of 240 before doubling is 480 here, and it is widened to 960.
		if (w == 480) {
			w = 960;
		}
		if (alpha == 2) {
			shared_data.alpha_mode = 1;
		} else if (alpha == 3) {
			shared_data.alpha_mode = 2;
		}
		if (nflg != 0) {
			if (alpha != 0) {
				// The Half and Ang variants leave output in the 3D batch, which draw_3d_flg
				// records.
				this.fillRectHalfAng(x, y, z, w, h, color, ang);
				shared_data.draw_3d_flg = 1;
			} else {
				this.__setColor(Glb.Wk.game_system.gameLibWork, color);
				if (ang == 0) {
					// Before a direct 2D call, a pending 3D batch is flushed with i3d_flush and
					// the flag cleared, so the batch is submitted before the 2D draw.
					if (shared_data.draw_3d_flg == 1) {
						this.i3d_flush();
						shared_data.draw_3d_flg = 0;
					}
					this.fillRect(x + shared_data.sys_2d_ofs_x, y + shared_data.sys_2d_ofs_y, w, h);
				} else {
					this.fillRectPolyAng(x, y, z, w, h, color, 0, ang);
					shared_data.draw_3d_flg = 1;
				}
			}
		} else if (alpha != 0) {
			this.drawRectHalf(x, y, z, w, h, color, ang);
			shared_data.draw_3d_flg = 1;
		} else {
			this.__setColor(Glb.Wk.game_system.gameLibWork, color);
			if (ang == 0) {
				if (shared_data.draw_3d_flg == 1) {
					this.i3d_flush();
					shared_data.draw_3d_flg = 0;
				}
				this.drawRect(x, y, w, h);
			} else {
				this.drawRectPolyAng(x, y, z, w, h, color, 0, ang);
				shared_data.draw_3d_flg = 1;
			}
		}
		shared_data.alpha_mode = 0;
	}

	/// <summary>
	/// Same alpha, fill and flush scheme as draw_sikaku_3d, for an ellipse with radii rx and ry.
	/// The Half variants draw the full 0 to 359 degree sweep.
	/// </summary>
	private void draw_circle_3d(int rx, int ry, int cen_x, int cen_y, int z, int color, int nflg, int alpha)
	{
		rx *= 2;
		ry *= 2;
		cen_x *= 2;
		cen_y *= 2;
		if (alpha == 2) {
			shared_data.alpha_mode = 1;
		} else if (alpha == 3) {
			shared_data.alpha_mode = 2;
		}
		if (nflg != 0) {
			if (alpha != 0) {
				this.fillCircleHalf(rx, ry, cen_x, cen_y, z, color, 0, 359);
				shared_data.draw_3d_flg = 1;
			} else {
				if (shared_data.draw_3d_flg == 1) {
					this.i3d_flush();
					shared_data.draw_3d_flg = 0;
				}
				this.__setColor(Glb.Wk.game_system.gameLibWork, color);
				this._fillCircle(cen_x, cen_y, rx, ry);
			}
		} else if (alpha != 0) {
			this.drawCircleHalf(rx, ry, cen_x, cen_y, z, color, 0, 359);
			shared_data.draw_3d_flg = 1;
		} else {
			if (shared_data.draw_3d_flg == 1) {
				this.i3d_flush();
				shared_data.draw_3d_flg = 0;
			}
			this.__setColor(Glb.Wk.game_system.gameLibWork, color);
			this._drawCircle(cen_x, cen_y, rx, ry);
		}
		shared_data.alpha_mode = 0;
	}

	/// <summary>
	/// Same alpha, fill and flush scheme as draw_sikaku_3d, for a rounded rectangle with corner
	/// sizes rw and rh. The Half variants take the size before the position.
	/// </summary>
	private void draw_kadomaru_3d(int w, int h, int rw, int rh, int x, int y, int z, int color, int nflg, int alpha)
	{
		x *= 2;
		y *= 2;
		w *= 2;
		h *= 2;
		rw *= 2;
		rh *= 2;
		if (alpha == 2) {
			shared_data.alpha_mode = 1;
		} else if (alpha == 3) {
			shared_data.alpha_mode = 2;
		}
		if (nflg != 0) {
			if (alpha != 0) {
				this.fillRoundRectHalf(w, h, rw, rh, x, y, z, color);
				shared_data.draw_3d_flg = 1;
			} else {
				if (shared_data.draw_3d_flg == 1) {
					this.i3d_flush();
					shared_data.draw_3d_flg = 0;
				}
				this.__setColor(Glb.Wk.game_system.gameLibWork, color);
				this.fillRoundRect(x, y, w, h, rw, rh);
			}
		} else if (alpha != 0) {
			this.drawRoundRectHalf(w, h, rw, rh, x, y, z, color);
			shared_data.draw_3d_flg = 1;
		} else {
			if (shared_data.draw_3d_flg == 1) {
				this.i3d_flush();
				shared_data.draw_3d_flg = 0;
			}
			this.__setColor(Glb.Wk.game_system.gameLibWork, color);
			this.drawRoundRect(x, y, w, h, rw, rh);
		}
		shared_data.alpha_mode = 0;
	}

	/// <summary>
	/// Draws a line after doubling its endpoints. A nonzero ang rotates both endpoints about the
	/// doubled midpoint through spr_rotate2, with ang wrapped to 0..359 first because spr_rotate2
	/// does not wrap.
	/// </summary>
	private void draw_line_3d(int x, int y, int x2, int y2, int z, int color, int alpha, int ang)
	{
		int[] aMethodPos = new int[2];
		x *= 2;
		y *= 2;
		x2 *= 2;
		y2 *= 2;
		if (ang != 0) {
			while (ang >= 360) {
				ang -= 360;
			}
			while (ang < 0) {
				ang += 360;
			}
			// The arithmetic shift halves the span. With x 10 and x2 30, doubled to 20 and 60, cx
			// is 20 + (40 >> 1) = 40.
			int cx = x + (x2 - x >> 1);
			int cy = y + (y2 - y >> 1);
			aMethodPos[0] = x;
			aMethodPos[1] = y;
			this.spr_rotate2(ang, cx, cy, aMethodPos);
			x = aMethodPos[0];
			y = aMethodPos[1];
			aMethodPos[0] = x2;
			aMethodPos[1] = y2;
			this.spr_rotate2(ang, cx, cy, aMethodPos);
			x2 = aMethodPos[0];
			y2 = aMethodPos[1];
		}
		if (alpha == 2) {
			shared_data.alpha_mode = 1;
		} else if (alpha == 3) {
			shared_data.alpha_mode = 2;
		}
		if (alpha != 0) {
			this.drawLineHalf(x, y, x2, y2, z, color);
			shared_data.draw_3d_flg = 1;
		} else {
			if (shared_data.draw_3d_flg == 1) {
				this.i3d_flush();
				shared_data.draw_3d_flg = 0;
			}
			this.__setColor(Glb.Wk.game_system.gameLibWork, color);
			this._drawLine(x, y, x2, y2);
		}
		shared_data.alpha_mode = 0;
	}

	/// <summary>
	/// Clears all effects and then every request table, for use before a fresh batch of effects.
	/// </summary>
	private void effect_work_init()
	{
		this.efe_all_reset(0, 0);
		this.request_data_reset();
	}

	/// <summary>
	/// one_draw_efe_idx holds five (number, wait) pairs in ten shorts, and a pair is free while its
	/// number is -1. When all five pairs are in use, the new pair is silently not recorded.
	/// </summary>
	private void one_draw_efe_no_set(int no, int wait)
	{
		for (int i = 0; i < 5; i++) {
			if (shared_data.one_draw_efe_idx[i * 2] == -1) {
				shared_data.one_draw_efe_idx[i * 2] = (short)no;
				shared_data.one_draw_efe_idx[i * 2 + 1] = (short)wait;
				break;
			}
		}
	}

	/// <summary>
	/// Returns 1 when the exact (no, wait) pair is already recorded, otherwise 0.
	/// </summary>
	private int one_draw_efe_chk(int no, int wait)
	{
		int i;
		int rt = 0;
		for (i = 0; i < 5; i++) {
			if ((int)shared_data.one_draw_efe_idx[i * 2] == no && (int)shared_data.one_draw_efe_idx[i * 2 + 1] == wait) {
				rt = 1;
				break;
			}
		}
		return rt;
	}

	/// <summary>
	/// Overrides efe_pos for effect numbers listed in efe_ofs. Column 1 of the table selects one of
	/// modes 0 to 3, and only the first matching row is used. tag is a 1-based character index, and
	/// 0 or below leaves efe_pos unchanged.
	/// </summary>
	private void pos_mov_efe_chk(int efe_idx, int tag, int[] efe_pos)
	{
		int i;
		int j;
		int max;
		int[,] efe_ofs = new int[,]{
			{
				KEY_DIR_29,
				1
			},
			{
				KEY_DIR_31,
				2
			},
			{
				KEY_DIR_MOVE,
				3
			},
			{
				KEY_DIR_ANA_ALL3,
				3
			},
			{
				KEY_DIR_MENU,
				2
			},
			{
				KEY_DIR_ASTER,
				2
			},
			{
				KEY_DIR_SHARP,
				3
			},
			{
				174,
				1
			},
			{
				103,
				3
			},
			{
				106,
				3
			},
			{
				109,
				3
			},
			{
				111,
				3
			},
			{
				116,
				3
			},
			{
				117,
				2
			},
			{
				131,
				2
			},
			{
				133,
				3
			},
			{
				134,
				2
			},
			{
				135,
				2
			},
			{
				136,
				2
			},
			{
				137,
				3
			},
			{
				138,
				2
			},
			{
				143,
				3
			},
			{
				155,
				3
			},
			{
				176,
				3
			},
			{
				180,
				3
			},
			{
				185,
				3
			},
			{
				230,
				3
			},
			{
				193,
				3
			},
			{
				225,
				3
			},
			{
				190,
				0
			},
			{
				196,
				0
			},
			{
				197,
				0
			},
			{
				247,
				3
			},
			{
				210,
				3
			},
			{
				227,
				3
			},
			{
				235,
				3
			}
		};
		if (tag > 0) {
			tag--;
			max = efe_ofs.GetLength(0);
			for (i = 0; i < max; i++) {
				if (efe_ofs[i, 0] == efe_idx) {
					if (efe_ofs[i, 1] == 0) {
						// Bit 26 (67108864) of btl_chr_flg2 must be clear. Mode 0 applies only to
						// non-player characters and picks btl_mon_pos_dat row (area - 4) % 3, so
						// area 8 uses row 1.
						if ((gameLibWork.btl_chr_flg2[tag] & 67108864) == 0 && tag >= this.gameLibWork.btl_ply_max) {
							j = (this.gameLibWork.btl_chr_area[tag] - 4) % 3;
							efe_pos[0] = (int)(this.btl_mon_pos_dat[j, 0] * 100f);
							efe_pos[1] = (int)(this.btl_mon_pos_dat[j, 1] * 100f);
							efe_pos[2] = (int)(this.btl_mon_pos_dat[j, 2] * 100f);
						}
					} else if (efe_ofs[i, 1] == 1) {
						if ((gameLibWork.btl_chr_flg2[tag] & 67108864) == 0) {
							// Mode 1 rounds (area - 4) down to a multiple of 3, so area 8 uses row
							// 3. Table positions are scaled by 100 to match the stored hundredths.
							j = (this.gameLibWork.btl_chr_area[tag] - 4) / 3 * 3;
							efe_pos[0] = (int)(this.btl_mon_pos_dat[j, 0] * 100f);
							efe_pos[1] = (int)(this.btl_mon_pos_dat[j, 1] * 100f);
							efe_pos[2] = (int)(this.btl_mon_pos_dat[j, 2] * 100f);
						}
					} else if (efe_ofs[i, 1] == 2) {
						efe_pos[0] = 0;
						efe_pos[1] = 0;
						efe_pos[2] = -90;
					} else if (efe_ofs[i, 1] == 3) {
						// Mode 3 gives players z 230 and everyone else z -220. Mode 2 always gives
						// z -90.
						if (tag < this.gameLibWork.btl_ply_max) {
							efe_pos[0] = 0;
							efe_pos[1] = 0;
							efe_pos[2] = 230;
						} else {
							efe_pos[0] = 0;
							efe_pos[1] = 0;
							efe_pos[2] = -220;
						}
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Each efe_dat_list row holds (effect code, delay) pairs ended by -1 in a code position.
	/// Returns the slot of the last efe_req made, or -1 when none was made.
	/// </summary>
	private int ani_link_req(int ani_no, int x, int y, int z, int mode, int wait, float size, Vector3 tag, Vector3 tag2)
	{
		int i;
		int rt = -1;
		int efe_no;
		int req_sta_idx;
		int[] efe_pos = new int[3];
		short[][] efe_dat_list = new short[][]{
			new short[]{
				KEY_DIR_10,
				0,
				60,
				80,
				-1
			},
			new short[]{
				KEY_DIR_12,
				0,
				59,
				150,
				-1
			},
			new short[]{
				KEY_DIR_14,
				0,
				61,
				80,
				-1
			},
			new short[]{
				KEY_DIR_17,
				0,
				KEY_DIR_18,
				150,
				-1
			},
			new short[]{
				KEY_DIR_25,
				0,
				KEY_DIR_26,
				KEY_ALL_WORK_IDX,
				-1
			},
			new short[]{
				-131,
				0,
				132,
				150,
				-1
			},
			new short[]{
				145,
				0,
				146,
				150,
				147,
				180,
				-1
			},
			new short[]{
				-145,
				0,
				-146,
				150,
				-1
			},
			new short[]{
				145,
				0,
				146,
				150,
				151,
				180,
				230,
				210,
				-1
			},
			new short[]{
				145,
				0,
				146,
				150,
				152,
				180,
				230,
				220,
				-1
			},
			new short[]{
				-145,
				0,
				-231,
				150,
				-174,
				-54,
				-230,
				250,
				-1
			},
			new short[]{
				232,
				0,
				153,
				KEY_DIR_28,
				230,
				140,
				-1
			},
			new short[]{
				145,
				0,
				146,
				150,
				157,
				180,
				230,
				250,
				-1
			},
			new short[]{
				-176,
				0,
				-155,
				150,
				-1
			},
			new short[]{
				171,
				0,
				233,
				150,
				172,
				170,
				234,
				180,
				-1
			},
			new short[]{
				-166,
				0,
				167,
				KEY_DIR_18,
				-1
			},
			new short[]{
				250,
				0,
				179,
				150,
				-1
			},
			new short[]{
				171,
				0,
				233,
				150,
				178,
				170,
				230,
				220,
				-1
			},
			new short[]{
				-171,
				0,
				-180,
				150,
				181,
				250,
				-1
			},
			new short[]{
				171,
				0,
				233,
				150,
				182,
				180,
				230,
				250,
				-1
			},
			new short[]{
				-183,
				0,
				-251,
				150,
				-184,
				170,
				230,
				220,
				-1
			},
			new short[]{
				-171,
				0,
				-185,
				140,
				-230,
				400,
				-1
			},
			new short[]{
				171,
				0,
				233,
				150,
				-1
			},
			new short[]{
				186,
				0,
				187,
				150,
				252,
				250,
				-1
			},
			new short[]{
				-186,
				0,
				188,
				150,
				-252,
				180,
				-1
			},
			new short[]{
				-189,
				0,
				-190,
				150,
				-1
			},
			new short[]{
				191,
				0,
				192,
				KEY_DIR_ANA_ALL,
				-1
			},
			new short[]{
				186,
				0,
				194,
				150,
				195,
				170,
				230,
				250,
				-1
			},
			new short[]{
				253,
				0,
				207,
				KEY_DIR_18,
				254,
				310,
				-1
			},
			new short[]{
				307,
				0,
				323,
				100,
				316,
				130,
				-1
			},
			new short[]{
				-206,
				0,
				209,
				100,
				-1
			},
			new short[]{
				-307,
				0,
				-210,
				130,
				-254,
				300,
				-1
			},
			new short[]{
				307,
				0,
				308,
				100,
				309,
				130,
				254,
				180,
				-1
			},
			new short[]{
				307,
				0,
				310,
				100,
				254,
				200,
				-1
			},
			new short[]{
				253,
				0,
				207,
				KEY_DIR_18,
				297,
				KEY_DIR_18,
				207,
				260,
				297,
				260,
				254,
				540,
				-1
			},
			new short[]{
				-307,
				0,
				-227,
				130,
				-254,
				300,
				-1
			},
			new short[]{
				SYS_KEY_BUTTON_ON,
				0,
				214,
				KEY_DIR_18,
				215,
				KEY_DIR_18,
				257,
				130,
				-1
			},
			new short[]{
				307,
				0,
				229,
				0,
				314,
				100,
				237,
				140,
				317,
				180,
				318,
				400,
				254,
				660,
				-1
			},
			new short[]{
				175,
				0,
				243,
				0,
				-1
			},
			new short[]{
				-193,
				0,
				-225,
				KEY_DIR_28,
				-1
			},
			new short[]{
				-189,
				0,
				-196,
				150,
				-197,
				180,
				-1
			},
			new short[]{
				296,
				0,
				198,
				150,
				199,
				180,
				-1
			},
			new short[]{
				186,
				0,
				201,
				150,
				202,
				150,
				-1
			},
			new short[]{
				-193,
				0,
				-247,
				KEY_DIR_28,
				-1
			},
			new short[]{
				296,
				0,
				198,
				150,
				199,
				180,
				248,
				185,
				-1
			},
			new short[]{
				-203,
				0,
				-205,
				0,
				-1
			},
			new short[]{
				213,
				0,
				216,
				100,
				217,
				140,
				257,
				140,
				-1
			},
			new short[]{
				219,
				0,
				220,
				KEY_DIR_18,
				-1
			},
			new short[]{
				213,
				0,
				SYS_KEY_BUTTON_ON,
				100,
				-1
			},
			new short[]{
				214,
				0,
				215,
				0,
				-1
			},
			new short[]{
				213,
				0,
				320,
				100,
				321,
				160,
				257,
				280,
				-1
			},
			new short[]{
				219,
				0,
				222,
				0,
				220,
				KEY_DIR_18,
				-1
			},
			new short[]{
				213,
				0,
				216,
				100,
				223,
				140,
				257,
				140,
				-1
			},
			new short[]{
				-213,
				0,
				-319,
				100,
				-235,
				160,
				221,
				170,
				-257,
				310,
				-1
			},
			new short[]{
				213,
				0,
				SYS_KEY_BUTTON_ON,
				100,
				-1
			},
			new short[]{
				223,
				5,
				236,
				0,
				-1
			},
			new short[]{
				219,
				0,
				240,
				0,
				220,
				KEY_DIR_18,
				-1
			},
			new short[]{
				327,
				0,
				306,
				100,
				324,
				133,
				328,
				170,
				328,
				205,
				329,
				270,
				325,
				333,
				326,
				366,
				257,
				500,
				-1
			},
			new short[]{
				307,
				0,
				311,
				100,
				266,
				130,
				254,
				280,
				-1
			},
			new short[]{
				313,
				10,
				312,
				KEY_DIR_28,
				313,
				70,
				312,
				100,
				313,
				130,
				312,
				160,
				206,
				210,
				249,
				320,
				228,
				320,
				-1
			},
			new short[]{
				170,
				0,
				269,
				290,
				-1
			},
			new short[]{
				267,
				0,
				267,
				KEY_DIR_3,
				267,
				KEY_DIR_18,
				267,
				KEY_DIR_SC_DN,
				267,
				60,
				267,
				75,
				-1
			},
			new short[]{
				269,
				0,
				268,
				0,
				268,
				KEY_DIR_3,
				268,
				KEY_DIR_18,
				268,
				KEY_DIR_SC_DN,
				268,
				60,
				268,
				75,
				268,
				90,
				268,
				105,
				268,
				KEY_ALL_WORK_IDX,
				-1
			},
			new short[]{
				145,
				0,
				146,
				150,
				-315,
				KEY_DIR_ANA_ALL,
				-1
			}
		};
		int move = mode;
		ani_no -= 360;
		req_sta_idx = shared_data.efe_req_idx_start;
		i = 0;
		// A negative code marks a one-shot effect: its absolute value is used, and it is skipped
		// once the (number, wait) pair has been recorded by one_draw_efe_no_set.
		while (efe_dat_list[ani_no][0 + i * 2] != -1) {
			efe_no = (int)efe_dat_list[ani_no][0 + i * 2];
			if (efe_no < 0) {
				efe_no *= -1;
			}
			if (this.one_draw_efe_chk(efe_no, wait) == 0) {
				if (efe_dat_list[ani_no][0 + i * 2] < 0) {
					this.one_draw_efe_no_set(efe_no, wait);
				}
				mode = move;
				efe_pos[0] = x;
				efe_pos[1] = y;
				efe_pos[2] = z;
				this.pos_mov_efe_chk(efe_no, mode, efe_pos);
				// Codes at or above SYS_KEY_BUTTON_MOVE_END are checked first and reduced by that
				// constant. They spawn at the tag position scaled to hundredths, and tag.y is
				// already 0 from effect_request.
				if ((int)efe_dat_list[ani_no][0 + i * 2] >= SYS_KEY_BUTTON_MOVE_END) {
					efe_no = (int)(efe_dat_list[ani_no][0 + i * 2] - SYS_KEY_BUTTON_MOVE_END);
					// Both offset kinds are skipped when the requesting character, mode - 1,
					// equals btl_act_que_tbl[0].
					if (mode - 1 != this.gameLibWork.btl_act_que_tbl[0]) {
						rt = this.efe_req(0, efe_no, (int)(tag.x * 100f), (int)(tag.y * 100f), (int)(tag.z * 100f), mode, (int)(efe_dat_list[ani_no][1 + i * 2] + wait * 100 / KEY_DIR_18) * -1, 0, size, tag, tag2);
					}
				} else if ((int)efe_dat_list[ani_no][0 + i * 2] >= SYS_KEY_BUTTON_OFF) {
					efe_no = (int)(efe_dat_list[ani_no][0 + i * 2] - SYS_KEY_BUTTON_OFF);
					if (mode - 1 != this.gameLibWork.btl_act_que_tbl[0]) {
						rt = this.efe_req(0, efe_no, efe_pos[0], efe_pos[1], efe_pos[2], mode, (int)(efe_dat_list[ani_no][1 + i * 2] + wait * 100 / KEY_DIR_18) * -1, 0, size, tag, tag2);
					}
				} else if ((int)efe_dat_list[ani_no][1 + i * 2] < 0) {
					// A negative table delay gives a positive wait, which draw_req_effect counts
					// down in frames. Otherwise the wait is negated, so delay 150 with wait 0
					// becomes -150 and is emitted with a 1.5 delay.
					rt = this.efe_req(0, efe_no, efe_pos[0], efe_pos[1], efe_pos[2], mode, (int)efe_dat_list[ani_no][1 + i * 2] * -1 + wait, 0, size, tag, tag2);
				} else {
					rt = this.efe_req(0, efe_no, efe_pos[0], efe_pos[1], efe_pos[2], mode, (int)(efe_dat_list[ani_no][1 + i * 2] + wait * 100 / KEY_DIR_18) * -1, 0, size, tag, tag2);
				}
			}
			// efe_req resets the start index to 0, so it is restored before each element.
			// effect_data_num counts every element, including skipped ones.
			shared_data.efe_req_idx_start = (short)req_sta_idx;
			shared_data.effect_data_num++;
			i++;
		}
		shared_data.efe_req_idx_start = 0;
		return rt;
	}

	/// <summary>
	/// Emits with mode 0 and delay enabled.
	/// </summary>
	private void efe_particle_set(int no, float x, float y, float z, float rot_y, float z_vec, float size, float wait, Vector3 tag, Vector3 tag2, string par_name)
	{
		this.efe_particle_set_sub(no, x, y, z, rot_y, z_vec, size, wait, tag, tag2, par_name, 0, true);
	}

	/// <summary>
	/// Looks up the Particle2 object on every call. Position, tag and tag2 are offset by row no of
	/// pefe_dat_tbl, with the y offset scaled by size except for tag.
	/// </summary>
	private void efe_particle_set_sub(int no, float x, float y, float z, float rot_y, float z_vec, float size, float wait, Vector3 tag, Vector3 tag2, string par_name, int mode, bool mo_flg)
	{
		this.req_efe_speed = 1f;
		this.req_efe_delay = wait;
		this.req_efe_size = 1f * size;
		ParticleScript2 p = (ParticleScript2)GameObject.Find("Particle2").GetComponent(typeof(ParticleScript2));
		// A character with bit 26 of btl_chr_flg2 set is treated as mode 0.
		if (mode > 0 && (this.gameLibWork.btl_chr_flg2[mode - 1] & 67108864) != 0) {
			mode = 0;
		}
		tag.x += pefe_dat_tbl[no, 0];
		tag.y += pefe_dat_tbl[no, 1];
		tag.z += pefe_dat_tbl[no, 2];
		tag2.x += pefe_dat_tbl[no, 0];
		tag2.y += pefe_dat_tbl[no, 1] * size;
		tag2.z += pefe_dat_tbl[no, 2];
		// The resource name pads no to three digits, so 7 gives "efe/ef007". sys_save[KEY_DIR_14]
		// is passed divided by 100.
		p.make_particle2("efe/ef" + string.Format("{0:D3}", no), x + pefe_dat_tbl[no, 0], y + pefe_dat_tbl[no, 1] * size, z + pefe_dat_tbl[no, 2], 1f * size, 1f * size, 1f * size, rot_y, z_vec, tag, tag2, this.gameLibWork.sys_save[KEY_DIR_14] / 100f, par_name, mode, mo_flg);
	}

	private void _setColor(int col)
	{
		this.setColor(col);
	}

	/// <summary>
	/// Draws the whole texture from all_img[idx] in white at the position, doubled when
	/// draw_pos_bai_flg is set and then shifted by the 2D offset. A -1 entry draws nothing.
	/// </summary>
	private void java__drawImageNum(int idx, int x, int y)
	{
		if (this.draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		if (shared_data.all_img[idx] != -1) {
			Color mulCol = new Color(1f, 1f, 1f, 1f);
			this.drawImage(shared_data.all_img[idx], x, y, 0f, 0f, this.tex_getWidth(shared_data.all_img[idx]), this.tex_getHeight(shared_data.all_img[idx]), 1f, 1f, 0f, 0, 0, mulCol, mulCol, mulCol, mulCol, 0, shared_data.sprite_hanten_flg);
		}
	}

	private void fillRoundRect(int x, int y, int sx, int sy, int aw, int ah)
	{
	}

	/// <summary>
	/// Passes its arguments straight to __fillRect, with no doubling or offset, unlike _fillRect.
	/// </summary>
	private void fillRect(int x1, int y1, int sx, int dankai_sz)
	{
		this.__fillRect(x1, y1, sx, dankai_sz);
	}

	private int cos_get(int ang)
	{
		// Uses cos(a) = sin(90 - a). For 120, this gives -30, wrapped to 330; sin_get folds that
		// to 150, negated, and reads table entry 30.
		ang = 90 - ang;
		if (ang < 0) {
			ang += 360;
		}
		return this.sin_get(ang);
	}

	/// <summary>
	/// Returns sine as an integer scaled like sin90_tbl, whose indices run 0 to 90. Only one wrap
	/// of 360 is corrected, so input should lie in -360..719.
	/// </summary>
	private int sin_get(int ang)
	{
		int i = 1;
		if (ang < 0) {
			ang += 360;
		} else if (ang >= 360) {
			ang -= 360;
		}
		if (ang > 180) {
			ang -= 180;
			i = -1;
		}
		if (ang <= 90) {
			i *= sin90_tbl[ang];
		} else if (ang <= 180) {
			i *= sin90_tbl[180 - ang];
		}
		return i;
	}

	private void _fillRect(int x, int y, int sx, int sy)
	{
		// An exact full-screen fill of 960 by 640 at the origin is widened to screen_width and
		// screen_height and shifted back by the screen offset, on each axis where that offset is
		// nonzero.
		if (x == 0 && y == 0 && sx == 960 && sy == 640) {
			if (this.screen_ofx != 0) {
				x = -this.screen_ofx;
				sx = this.screen_width;
			}
			if (this.screen_ofy != 0) {
				y = -this.screen_ofy;
				sy = this.screen_height;
			}
		}
		if (this.draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
			sx *= 2;
			sy *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		this.__fillRect(x, y, sx, sy);
	}

	private void _drawLine(int sx, int sy, int ex, int ey)
	{
		this.drawLine(sx, sy, ex, ey);
	}

	/// <summary>
	/// Reads the whole file and returns -1 if it has no bytes. Otherwise it copies at most
	/// data_size bytes into data from sta_idx and returns the count. Buffer.BlockCopy copies raw
	/// bytes, so byte values above 127 become negative sbytes.
	/// </summary>
	private int file_read(string fname, sbyte[] data, int sta_idx, int data_size)
	{
		int rdlen;
		byte[] rddata = this.sysFile.fread_buff(fname, out rdlen);
		if (rdlen == 0) {
			return -1;
		}
		if (data_size > rdlen) {
			data_size = rdlen;
		}
		Buffer.BlockCopy(rddata, 0, data, sta_idx, data_size);
		return data_size;
	}

	/// <summary>
	/// Applies the same doubling and offset as _drawStringWidth, but centres the text, and always
	/// returns 0.
	/// </summary>
	private int _drawStringWidthCenter(string str, int x, int y)
	{
		if (this.draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		this._drawStringCenter(str, x, y);
		return 0;
	}

	private void _drawStringWidth(string str, int x, int y)
	{
		if (this.draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		this.drawString(str, x, y);
	}

	/// <summary>
	/// Positions double under draw_pos_bai_flg and the source rectangle doubles under
	/// draw_cut_bai_flg. A nonzero mode adds the 2D offset plus offwidth and offheight, and tex_idx
	/// -1 draws nothing.
	/// </summary>
	private void drawAtPointMapBuff_Write(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int mode)
	{
		if (this.draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
		}
		if (this.draw_cut_bai_flg != 0) {
			wx *= 2;
			wy *= 2;
			szx *= 2;
			szy *= 2;
		}
		if (mode != 0) {
			x += shared_data.sys_2d_ofs_x + shared_data.offwidth;
			y += shared_data.sys_2d_ofs_y + shared_data.offheight;
		}
		if (tex_idx != -1) {
			Color mulCol = new Color(1f, 1f, 1f, 1f);
			this.drawImage(tex_idx, x, y, wx, wy, szx, szy, 1f, 1f, 0f, 0, 0, mulCol, mulCol, mulCol, mulCol, 0, 0);
		}
	}

	private void drawAtPointMapBuff_WriteScale(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int dsx, int dsy, int mode)
	{
		if (this.draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
		}
		if (this.draw_cut_bai_flg != 0) {
			wx *= 2;
			wy *= 2;
			szx *= 2;
			szy *= 2;
		}
		if (mode != 0) {
			x += shared_data.sys_2d_ofs_x + shared_data.offwidth;
			y += shared_data.sys_2d_ofs_y + shared_data.offheight;
		}
		if (tex_idx != -1) {
			float scale_x;
			float scale_y = scale_x = 1f;
			// Scale is destination size over source size, taken after any source doubling. With
			// szx 32 doubled to 64 and dsx 64, the scale stays 1. A zero source size with a
			// different destination size produces a float infinity rather than an exception.
			if (szx != dsx || szy != dsy) {
				scale_x = (float)dsx / (float)szx;
				scale_y = (float)dsy / (float)szy;
			}
			Color mulCol = new Color(1f, 1f, 1f, 1f);
			this.drawImage(tex_idx, x, y, wx, wy, szx, szy, scale_x, scale_y, 0f, 0, 0, mulCol, mulCol, mulCol, mulCol, 0, 0);
		}
	}

	private void drawRoundRect(int x, int y, int sx, int sy, int aw, int ah)
	{
		// Forwards to the polygon version with size before position, z 0 and the current colour
		// shared_data.now_col.
		this.drawRoundRectPoly(sx, sy, aw, ah, x, y, 0, shared_data.now_col, 1);
	}
}
