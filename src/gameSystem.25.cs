/*
 * Per-call battle event movement, plus helpers that reset movement offsets and place battle
 * characters on screen. btl_eve_ctrl advances each character's registered waypoint list, turning
 * the next waypoint into a chr_move_req call and applying wait times and pattern changes.
 * btl_chr_2d_pos_set supplies the screen centre that the walk starts from.
 */
using UnityEngine;

public partial class gameSystem
{
	private void btl_eve_ctrl(GameLib app)
	{
		this.chr_move_set(app);
		for (int i = 0; i < app.btl_chr_max; i++)
		{
			int chrNo;
			// Slots below btl_ply_max take their number from scr_hensu, and a negative entry skips
			// the slot. Other slots are numbered sequentially after the players.
			if (i < app.btl_ply_max)
			{
				chrNo = app.scr_hensu[269 + i];
				if (chrNo < 0)
				{
					continue;
				}
				chrNo += 210;
			}
			else
			{
				chrNo = 220 + (i - app.btl_ply_max);
			}
			int moveIdx = this.move_chr_chk(app, chrNo);
			// A step is taken only when a move is registered for this character and its request
			// mode slot holds -1.
			if (moveIdx >= 0 && app.btl_chr_move_req_mode[i][0] == -1)
			{
				if (app.move_wait_time[moveIdx] > 0)
				{
					app.move_wait_time[moveIdx]--;
				}
				else if (app.move_pos_idx[moveIdx] < app.move_pos_cnt[moveIdx])
				{
					int curX = app.btl_chr_cen_x[i] + app.btl_chr_move_x[i];
					int curY = app.btl_chr_cen_y[i] + app.btl_chr_move_y[i];
					int dstX = app.move_pos_x[moveIdx][app.move_pos_idx[moveIdx]];
					int dstY = app.move_pos_y[moveIdx][app.move_pos_idx[moveIdx]];
					int speed = app.move_spd[moveIdx][app.move_pos_idx[moveIdx]];
					int frames = 1;
					// Walking steps derive frames from distance, for example dist 100 at speed 30
					// gives 3. Speed 0 is treated as 1, and frames never drop below 1. Jump steps
					// keep 1 frame.
					if (app.move_jmp[moveIdx][app.move_pos_idx[moveIdx]] == 0)
					{
						int dist = this.sub_dis_get_light(app, dstX, dstY, curX, curY);
						if (speed <= 0)
						{
							speed = 1;
						}
						frames = dist / speed;
						if (frames <= 0)
						{
							frames = 1;
						}
					}
					if (curX != dstX || curY != dstY)
					{
						this.chr_move_req(app, i, dstX, dstY, 0, frames, 0, 0);
					}
					app.move_wait_time[moveIdx] = app.move_wait[moveIdx][app.move_pos_idx[moveIdx]];
					int ptnNum = app.move_ptn_num[moveIdx][app.move_pos_idx[moveIdx]];
					if (ptnNum != -1)
					{
						// A value of 0 gives -1, and any other value offsets the current pattern.
						app.btl_chr_ptn_chg[i] = ((ptnNum != 0) ? ((short)((int)app.btl_chr_ptn[i] + ptnNum)) : (short)-1);
					}
					app.move_pos_idx[moveIdx]++;
					// A non-looping move ends at once on its last waypoint if no wait is pending
					// and the character is already there. Otherwise the final else branch ends it
					// on a later call.
					if (app.move_lop_flg[moveIdx] == 0 && app.move_wait_time[moveIdx] == 0 && app.move_pos_idx[moveIdx] >= app.move_pos_cnt[moveIdx] && curX == dstX && curY == dstY)
					{
						this.move_chr_kill(app, chrNo);
					}
				}
				else if (app.move_lop_flg[moveIdx] != 0)
				{
					app.move_pos_idx[moveIdx] = 0;
				}
				else
				{
					this.move_chr_kill(app, chrNo);
				}
			}
		}
	}

	private void btl_eve_reset(GameLib app)
	{
		for (int i = 0; i < app.btl_chr_max; i++)
		{
			app.btl_chr_move_x[i] = 0;
			app.btl_chr_move_y[i] = 0;
			app.btl_chr_ptn_chg[i] = -1;
		}
	}

	private void btl_chr_2d_pos_set(GameLib app, int idx, int obj_idx)
	{
		Vector3 viewPos = new Vector3(0f, 0f, 0f);
		if (GSYS.cobj_data_obj[obj_idx] != null)
		{
			viewPos = this.gcam.camera.WorldToViewportPoint(GSYS.cobj_data_obj[obj_idx].transform.position);
		}
		else
		{
			float[] defaultPos = new float[]
			{
				0.8f,
				0.3f,
				0.6f,
				0.3f,
				0.4f,
				0.3f,
				0.2f,
				0.3f,
				0.25f,
				0.25f,
				0f,
				0f,
				0.75f,
				0.25f,
				0.25f,
				0.55f,
				0f,
				0f,
				0.75f,
				0.55f
			};
			// Without a scene object, players use their own slot pair from the table and other
			// characters use their area's pair.
			if (idx < app.btl_ply_max)
			{
				viewPos.x = defaultPos[idx * 2];
				viewPos.y = defaultPos[idx * 2 + 1];
			}
			else
			{
				viewPos.x = defaultPos[(int)(app.btl_chr_area[idx] * 2)];
				viewPos.y = defaultPos[(int)(app.btl_chr_area[idx] * 2 + 1)];
			}
		}
		app.btl_chr_down_x[idx] = (short)(viewPos.x * (float)this.screen_width);
		// Viewport y grows upward, so it is flipped to give screen rows.
		app.btl_chr_down_y[idx] = (short)((1f - viewPos.y) * (float)this.screen_height);
		app.btl_chr_cen_x[idx] = app.btl_chr_down_x[idx];
		// The centre sits half the character height above the foot point.
		app.btl_chr_cen_y[idx] = (short)((int)app.btl_chr_down_y[idx] - (app.btl_chr_height[idx] >> 1));
	}
}
