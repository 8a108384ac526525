public partial class gameSystem
{
	// Saved positions of special characters (dice blocks, carried objects): SP_SAVE_MAX records of
	// map << 2 | place plus 1 (0 = free), slot, x, y and image, from scr_hensu[SP_SAVE_IDX].
	private const int SP_SAVE_IDX = 1440;
	private const int SP_SAVE_MAX = 10;
	private const int SP_SAVE_LEN = 5;

	// Character whose box holds the point (x, y), or -1. num and not_chk are skipped, and so are
	// dead or hidden characters and the warp character. Mode 2 looks only for characters that
	// stand in the way (not types 2, 11 and 12, which are walked over); other modes find any.
	// sub 1/2 moves the probe one pixel right/left, 4/8 down/up.
	private int chr_hit_chk_sub(GameLib app, int num, short x, short y, int mode, int sub, int not_chk)
	{
		int px = x;
		int py = y;
		if ((sub & 1) != 0) px++;
		else if ((sub & 2) != 0) px--;
		if ((sub & 4) != 0) py++;
		else if ((sub & 8) != 0) py--;
		for (int i = app.eveChrCnt - 1; i >= 0; i--)
		{
			if (i == num || i == not_chk || i == app.worp_chr_idx || !gchr_chk_life(app, i) || (app.gchr_flg[i] & 32) != 0)
			{
				continue;
			}
			if (mode == 2 && (app.gchr_char_type[i] == 2 || app.gchr_char_type[i] == 11 || app.gchr_char_type[i] == 12))
			{
				continue;
			}
			if (px >= app.gchr_object_x[i] && px < app.gchr_object_x[i] + app.gchr_atr_size_x[i]
				&& py >= app.gchr_object_y[i] && py < app.gchr_object_y[i] + app.gchr_atr_size_y[i])
			{
				return i;
			}
		}
		return -1;
	}

	private int chr_hit_chk(GameLib app, int num, short x, short y, int mode)
	{
		return chr_hit_chk_sub(app, num, x, y, mode, 0, -1);
	}

	private int chr_hit_chk2(GameLib app, int num, int x, int y)
	{
		return chr_hit_chk_sub(app, num, (short)x, (short)y, 0, 0, -1);
	}

	// 0 when (x, y) lies in an open warp that character num may not use: anyone but the player and
	// type-1 characters, or the player on a vehicle (scr_flg[37]). Otherwise -1.
	private int gctrl_ex_worp_hit_chk(GameLib app, int num, short x, short y)
	{
		if ((num == app.plyIdx && app.scr_flg[37] == 0) || (num != app.plyIdx && app.gchr_char_type[num] == 1))
		{
			return -1;
		}
		for (int i = 0; i < app.worp_chr_cnt; i++)
		{
			if (app.worp_flg[i] != 0 && x >= app.worp_x[i] && x < app.worp_x[i] + app.worp_atr_size_x[i]
				&& y >= app.worp_y[i] && y < app.worp_y[i] + app.worp_atr_size_y[i])
			{
				return 0;
			}
		}
		return -1;
	}

	// Open warp whose area holds the tile at (x, y), or -1.
	private int gctrl_worp_idx_search(GameLib app, int num, short x, short y)
	{
		for (int i = 0; i < app.worp_chr_cnt; i++)
		{
			if (app.worp_flg[i] != 0 && x >= app.worp_x[i] && x < app.worp_x[i] + app.worp_atr_size_x[i]
				&& y >= app.worp_y[i] && y < app.worp_y[i] + app.worp_atr_size_y[i])
			{
				return i;
			}
		}
		return -1;
	}

	private bool map_over_chk(GameLib app, int num, int mx, int my)
	{
		return mx < 0 || my < 0 || mx >= app.map_size_x || my >= app.map_size_y;
	}

	// Nonzero when the centre of character num stands on a pit (attributes atrWlk[1] to
	// atrWlk[KEY_DIR_8], the tiles a jump crosses) with no floor under it.
	private int map_fal_chk(GameLib app, int num)
	{
		if (app.atrWlk[KEY_DIR_8] == 599 || app.atrWlk[KEY_DIR_8] <= app.atrWlk[1])
		{
			return 0;
		}
		int mx = (app.gchr_x[num] + app.gchr_atr_size_x[num] / 2) / 60;
		int my = (app.gchr_y[num] + app.gchr_atr_size_y[num] / 2) / 60;
		if (map_over_chk(app, num, mx, my) || kotei_flo_chk(app, mx, my) != 0 || mov_flo_dis_chk(app, num, 0, 0) > 0)
		{
			return 0;
		}
		int atr = app.map_data[mx][my] & 4095;
		if (atr >= app.atrWlk[1] && atr <= app.atrWlk[KEY_DIR_8])
		{
			return 1;
		}
		return 0;
	}

	// A block (type 4) is pushed only while it stands still and is not fixed by an event.
	private bool psh_chk(GameLib app, int num)
	{
		return app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num]
			&& (app.gchr_flg[num] & 0x20000000) == 0;
	}

	// Corner heights of the box at the character's target position, each from its own tile.
	private void chr_height_set(GameLib app, int num)
	{
		int sizX = app.gchr_atr_size_x[num] - 1;
		int sizY = app.gchr_atr_size_y[num] - 1;
		for (int pt = 0; pt < 4; pt++)
		{
			int mx = (app.gchr_object_x[num] + ((pt & 1) != 0 ? sizX : 0)) / 60;
			int my = (app.gchr_object_y[num] + ((pt & 2) != 0 ? sizY : 0)) / 60;
			if (app.gchr_object_x[num] < 0 || app.gchr_object_y[num] < 0 || map_over_chk(app, num, mx, my))
			{
				continue;
			}
			app.gchr_height[num][pt] = (sbyte)(app.map_dat_height[mx][my] & KEY_DIR_3);
		}
	}

	// Nonzero when num may climb onto hit_num: hit_num stands still, is no larger than one tile
	// and its top is at most one level above num.
	private int chr_succes_chk(GameLib app, int num, int hit_num, int mode)
	{
		if (app.gchr_x[hit_num] != app.gchr_object_x[hit_num] || app.gchr_y[hit_num] != app.gchr_object_y[hit_num])
		{
			return 0;
		}
		if (app.gchr_atr_size_x[hit_num] > 60 || app.gchr_atr_size_y[hit_num] > 60)
		{
			return 0;
		}
		int d = app.gchr_height[hit_num][app.gchr_muki[hit_num] & 3] + 1 - app.gchr_height[num][app.gchr_muki[num] & 3];
		return (d >= 0 && d <= 1) ? 1 : 0;
	}

	// Landing spot for throwing num masu tiles ahead of the thrower ply_idx (ofsy shifts it
	// vertically): written to throw_chk_pos; 1 when the spot is on the map, walkable and free.
	private int chr_throw_chk_sub(GameLib app, int num, int masu, int ofsy, int ply_idx)
	{
		sbyte vec = (sbyte)(app.gchr_muki[ply_idx] & 3);
		int x = app.gchr_object_x[ply_idx] / 60 * 60;
		int y = app.gchr_object_y[ply_idx] / 60 * 60;
		int step = masu;
		if (step <= 0)
		{
			step = 1;
		}
		x = muki_pos_get(app, 0, (short)x, vec, 60 * step);
		y = muki_pos_get(app, 1, (short)y, vec, 60 * step) + ofsy;
		if (x < 0 || y < 0)
		{
			return 0;
		}
		int mx = x / 60;
		int my = (y + app.gchr_atr_size_y[num] - 1) / 60;
		if (map_over_chk(app, num, mx, my))
		{
			return 0;
		}
		int atr = map_hit_get(app, num, mx, my);
		if (atr >= app.atrWlk[1] && !(atr <= app.atrWlk[KEY_DIR_8] && app.atrWlk[KEY_DIR_8] != 599))
		{
			return 0;
		}
		if (chr_hit_chk_sub(app, num, (short)x, (short)y, 2, 0, ply_idx) >= 0)
		{
			return 0;
		}
		app.throw_chk_pos[0] = (short)x;
		app.throw_chk_pos[1] = (short)y;
		return 1;
	}

	// Carried objects of the map while scr_hensu[1394] bit 8 is set: mode 0 (picked up) drops the
	// saved position so the object is not put back, mode 1 (put down) saves where it lies.
	private void chr_lift_save(GameLib app, int map, int pla, int num, int mode)
	{
		if (mode == 0 && (app.scr_hensu[1394] & 8) == 0)
		{
			return;
		}
		int idx = sp_save_idx_get(app, map, pla, num, mode != 0);
		if (idx < 0)
		{
			return;
		}
		if (mode == 0)
		{
			app.scr_hensu[idx] = 0;
		}
		else
		{
			sp_save_set(app, idx, map, pla, num);
		}
	}

	// Mode 0: the player carries something. Mode 1: a jump is running. Mode 2: the player is free
	// (no action, nothing carried, not falling).
	private bool ply_status_chk(GameLib app, int mode)
	{
		switch (mode)
		{
			case 0:
				return (app.scr_hensu[1394] & 12) != 0;
			case 1:
				return (app.scr_hensu[1394] & KEY_DIR_4) != 0;
			case 2:
				return app.ply_act_flg < 0 && (app.scr_hensu[1394] & (12 | KEY_DIR_4)) == 0 && app.ply_fal_flg == 0;
		}
		return false;
	}

	// Before a jump or a throw: slides and slips stop and the pending walk target is dropped.
	private void ply_status_init(GameLib app)
	{
		app.ply_srp_flg = 0;
		app.ply_srp_cnt = 0;
		app.ply_slw_cnt[app.plyIdx] = 0;
		app.ply_hit_mv_cnt = 0;
		app.pshChr = app.pshCnt = -1;
		ply_next_pos_init(app);
	}

	// One step of a slide (the player keeps going after the keys are let go: movKey, or the
	// special-key slide of mode 0): the step when the way ahead is free, else 0 and the slide ends.
	private int mov_srp_chk(GameLib app, int num, int spd, int mode)
	{
		sbyte vec = app.gchr_move_muki[num];
		short x = muki_pos_get2(app, 0, app.gchr_x[num], vec, spd);
		short y = muki_pos_get2(app, 1, app.gchr_y[num], vec, spd);
		int atr = mov_hit_chk(app, num, x, y, vec, 1);
		if (atr >= app.atrWlk[1] || (atr & 8192) != 0)
		{
			app.movKey = 0;
			app.gchr_flg[num] &= ~192;
			return 0;
		}
		return spd;
	}

	// Moving floors (move type 5) stand in the fixed-floor registry, so the tiles under them are
	// walkable.
	private void mov_flor_init(GameLib app, int num)
	{
		app.flo_idx_max++;
		app.gchr_think_cnt[num] = 0;
		if (app.kotei_flo_cnt < app.kotei_flo_num.Length)
		{
			int i = app.kotei_flo_cnt++;
			app.kotei_flo_num[i] = (short)num;
			mov_flor_pos_set(app, i, num);
		}
	}

	private void mov_flor_pos_set(GameLib app, int i, int num)
	{
		app.kotei_flo_x[i] = (short)(app.gchr_object_x[num] / 60);
		app.kotei_flo_y[i] = (short)(app.gchr_object_y[num] / 60);
		app.kotei_flo_sx[i] = (short)((app.gchr_atr_size_x[num] + 59) / 60);
		app.kotei_flo_sy[i] = (short)((app.gchr_atr_size_y[num] + 59) / 60);
	}

	// Before floor num steps from (x, y): characters standing on it get bit 0x4000000 in flg2.
	private int mov_flor_hit_chk(GameLib app, int num, short x, short y, int mode)
	{
		int cnt = 0;
		for (int i = 0; i < app.eveChrCnt; i++)
		{
			app.gchr_flg2[i] &= ~0x4000000;
			if (i == num || !gchr_chk_life(app, i) || app.gchr_move_type[i] == 5)
			{
				continue;
			}
			int cx = app.gchr_x[i] + app.gchr_atr_size_x[i] / 2;
			int cy = app.gchr_y[i] + app.gchr_atr_size_y[i] / 2;
			if (cx >= x && cx < x + app.gchr_atr_size_x[num] && cy >= y && cy < y + app.gchr_atr_size_y[num])
			{
				app.gchr_flg2[i] |= 0x4000000;
				cnt++;
			}
		}
		return cnt;
	}

	// After floor num set out for (x, y): its riders go the same way, and the registry follows.
	private void mov_flor_think(GameLib app, int num, short x, short y)
	{
		int dx = x - app.gchr_x[num];
		int dy = y - app.gchr_y[num];
		for (int i = 0; i < app.eveChrCnt; i++)
		{
			if ((app.gchr_flg2[i] & 0x4000000) == 0)
			{
				continue;
			}
			app.gchr_flg2[i] &= ~0x4000000;
			app.gchr_object_x[i] = (short)(app.gchr_x[i] + dx);
			app.gchr_object_y[i] = (short)(app.gchr_y[i] + dy);
			app.gchr_spd[i] = app.gchr_spd[num];
			if (i < 2)
			{
				app.ply_fmov_x[i] = app.gchr_object_x[i] * 65536;
				app.ply_fmov_y[i] = app.gchr_object_y[i] * 65536;
				app.gchr_x[i] = app.gchr_object_x[i];
				app.gchr_y[i] = app.gchr_object_y[i];
			}
		}
		for (int i = 0; i < app.kotei_flo_cnt; i++)
		{
			if (app.kotei_flo_num[i] == num)
			{
				mov_flor_pos_set(app, i, num);
			}
		}
	}

	// A floor that does not move keeps its registry entry on its current position.
	private void mov_flor_flg_chk(GameLib app, int num)
	{
		for (int i = 0; i < app.kotei_flo_cnt; i++)
		{
			if (app.kotei_flo_num[i] == num)
			{
				mov_flor_pos_set(app, i, num);
			}
		}
	}

	// Moving floor under character num shifted by (ofsx, ofsy): its slot + 1 when num's centre is
	// on it, minus that when only part of num's box is, 0 when none.
	private int mov_flo_dis_chk(GameLib app, int num, int ofsx, int ofsy)
	{
		int x = app.gchr_x[num] + ofsx;
		int y = app.gchr_y[num] + ofsy;
		int cx = x + app.gchr_atr_size_x[num] / 2;
		int cy = y + app.gchr_atr_size_y[num] / 2;
		int part = 0;
		for (int i = 0; i < app.eveChrCnt; i++)
		{
			if (i == num || app.gchr_move_type[i] != 5 || !gchr_chk_life(app, i))
			{
				continue;
			}
			int fx = app.gchr_x[i];
			int fy = app.gchr_y[i];
			int fw = app.gchr_atr_size_x[i];
			int fh = app.gchr_atr_size_y[i];
			if (cx >= fx && cx < fx + fw && cy >= fy && cy < fy + fh)
			{
				return i + 1;
			}
			if (part == 0 && x + app.gchr_atr_size_x[num] > fx && x < fx + fw && y + app.gchr_atr_size_y[num] > fy && y < fy + fh)
			{
				part = -(i + 1);
			}
		}
		return part;
	}

	private void kotei_flo_init(GameLib app)
	{
		app.kotei_flo_cnt = 0;
		for (int i = 0; i < app.kotei_flo_num.Length; i++)
		{
			app.kotei_flo_num[i] = -1;
		}
	}

	// Nonzero when tile (mx, my) lies under a registered floor.
	private int kotei_flo_chk(GameLib app, int mx, int my)
	{
		for (int i = 0; i < app.kotei_flo_cnt; i++)
		{
			if (app.kotei_flo_num[i] >= 0 && mx >= app.kotei_flo_x[i] && mx < app.kotei_flo_x[i] + app.kotei_flo_sx[i]
				&& my >= app.kotei_flo_y[i] && my < app.kotei_flo_y[i] + app.kotei_flo_sy[i])
			{
				return 1;
			}
		}
		return 0;
	}

	private void kotei_flo_free(GameLib app, int num)
	{
		for (int i = 0; i < app.kotei_flo_cnt; i++)
		{
			if (app.kotei_flo_num[i] == num)
			{
				app.kotei_flo_num[i] = -1;
			}
		}
		if (app.flo_idx_max > 0)
		{
			app.flo_idx_max--;
		}
	}

	// Mode 0: number of items of every place before (map, pla), counted through the maps in order.
	// Other modes: items of (map, pla) itself.
	private int get_map_item_num2(GameLib app, int map, int pla, int mode)
	{
		if (mode != 0)
		{
			return map_item_max_tbl[map][pla];
		}
		int n = 0;
		for (int m = 0; m < map; m++)
		{
			for (int p = 0; p < map_item_max_tbl[m].Length; p++)
			{
				n += map_item_max_tbl[m][p];
			}
		}
		return n + get_map_item_num(app, map, pla);
	}

	// On entering an area the saved special characters of other places are dropped.
	private void sp_chr_init(GameLib app)
	{
		int key = ((app.scr_hensu[299] & 63) << 2 | app.scr_hensu[300]) + 1;
		for (int k = 0; k < SP_SAVE_MAX; k++)
		{
			int idx = SP_SAVE_IDX + k * SP_SAVE_LEN;
			if (app.scr_hensu[idx] != key)
			{
				app.scr_hensu[idx] = 0;
			}
		}
	}

	// A special character (dice or block) made on the map takes back its saved place and face.
	private void sp_chr_req(GameLib app, int num)
	{
		int idx = sp_save_idx_get(app, app.scr_hensu[299], app.scr_hensu[300], num, false);
		if (idx < 0)
		{
			return;
		}
		app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = app.scr_hensu[idx + 2];
		app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = app.scr_hensu[idx + 3];
		app.gchr_image_num[num] = (sbyte)app.scr_hensu[idx + 4];
	}

	private void sp_chr_hensu_set(GameLib app, int num)
	{
		if (app.gchr_char_type[num] != 4)
		{
			return;
		}
		int idx = sp_save_idx_get(app, app.scr_hensu[299], app.scr_hensu[300], num, true);
		if (idx >= 0)
		{
			sp_save_set(app, idx, app.scr_hensu[299], app.scr_hensu[300], num);
		}
	}

	private void sp_chr_save(GameLib app, int map, int pla)
	{
		for (int i = 0; i < app.eveChrCnt; i++)
		{
			if (app.gchr_char_type[i] == 4 && (app.gchr_flg[i] & 1) != 0)
			{
				int idx = sp_save_idx_get(app, map, pla, i, true);
				if (idx >= 0)
				{
					sp_save_set(app, idx, map, pla, i);
				}
			}
		}
	}

	// Nonzero (quick save allowed) when no pushed block or thrown object is still on its way.
	private int sp_chr_save_chk(GameLib app)
	{
		if (app.pshChr != -1 || app.ply_act_flg > 0)
		{
			return 0;
		}
		for (int i = 0; i < app.eveChrCnt; i++)
		{
			if (app.gchr_char_type[i] == 4 && (app.gchr_flg[i] & 1) != 0
				&& (app.gchr_x[i] != app.gchr_object_x[i] || app.gchr_y[i] != app.gchr_object_y[i]))
			{
				return 0;
			}
		}
		return 1;
	}

	// Record of character num of (map, pla), or with make a free one; -1 when there is none.
	private int sp_save_idx_get(GameLib app, int map, int pla, int num, bool make)
	{
		int key = ((map & 63) << 2 | pla) + 1;
		int free = -1;
		for (int k = 0; k < SP_SAVE_MAX; k++)
		{
			int idx = SP_SAVE_IDX + k * SP_SAVE_LEN;
			if (app.scr_hensu[idx] == key && app.scr_hensu[idx + 1] == num)
			{
				return idx;
			}
			if (free < 0 && app.scr_hensu[idx] == 0)
			{
				free = idx;
			}
		}
		return make ? free : -1;
	}

	private void sp_save_set(GameLib app, int idx, int map, int pla, int num)
	{
		app.scr_hensu[idx] = (short)(((map & 63) << 2 | pla) + 1);
		app.scr_hensu[idx + 1] = (short)num;
		app.scr_hensu[idx + 2] = app.gchr_object_x[num];
		app.scr_hensu[idx + 3] = app.gchr_object_y[num];
		app.scr_hensu[idx + 4] = app.gchr_image_num[num];
	}

	// Switch (move type KEY_DIR_5): on while some other character stands on it. Turning on sets
	// flag char_dam + 230, turning off clears it; the image shows the state (+1 when on).
	private void switch_on_chr_chk(GameLib app, int num)
	{
		int cx, cy;
		bool on = false;
		for (int i = 0; i < app.eveChrCnt && !on; i++)
		{
			if (i == num || !gchr_chk_life(app, i) || app.gchr_char_type[i] == 2 || app.gchr_char_type[i] == 11 || app.gchr_char_type[i] == 12)
			{
				continue;
			}
			cx = app.gchr_x[i] + app.gchr_atr_size_x[i] / 2;
			cy = app.gchr_y[i] + app.gchr_atr_size_y[i] / 2;
			on = cx >= app.gchr_x[num] && cx < app.gchr_x[num] + app.gchr_atr_size_x[num]
				&& cy >= app.gchr_y[num] && cy < app.gchr_y[num] + app.gchr_atr_size_y[num];
		}
		bool was = (app.gchr_flg2[num] & 0x8000000) != 0;
		if (on == was)
		{
			return;
		}
		if (on)
		{
			app.gchr_flg2[num] |= 0x8000000;
			app.gchr_image_num[num]++;
			snd_req_sub(app, KEY_DIR_18, 1);
		}
		else
		{
			app.gchr_flg2[num] &= ~0x8000000;
			app.gchr_image_num[num]--;
		}
		if (app.gchr_eve[num] > 0)
		{
			scr_flg_set(app, 230 + app.gchr_eve[num], on ? 1 : 0);
			app.chrMakChk = true;
		}
	}

	// Bomb (move type KEY_DIR_6): a lit fuse (gchr_hp) burns down once per think; at 0 the bomb
	// blows up, breaking blocks next to it and starting its event if it has one.
	private void bomb_chr_think(GameLib app, int num)
	{
		if (app.gchr_hp[num] <= 0 || num == app.ply_act_num)
		{
			return;
		}
		app.gchr_hp[num]--;
		if (app.gchr_hp[num] > 0)
		{
			if ((app.gchr_hp[num] & 7) == 0)
			{
				app.gchr_add_pru_cnt[num] = 1;
			}
			return;
		}
		snd_req_sub(app, 16, 1);
		app.bom_act_pha = 0;
		app.bomb_chr_idx = -1;
		for (int i = 0; i < app.eveChrCnt; i++)
		{
			if (i == num || !gchr_chk_life(app, i) || app.gchr_char_type[i] != 4 || app.gchr_spc[i] >= 0)
			{
				continue;
			}
			int dx = app.gchr_x[i] - app.gchr_x[num];
			int dy = app.gchr_y[i] - app.gchr_y[num];
			if (dx >= -60 && dx <= 60 && dy >= -60 && dy <= 60)
			{
				app.gchr_flg[i] = 0;
				app.map_rewrite_flg = 1;
			}
		}
		app.gchr_flg[num] = 0;
		app.map_rewrite_flg = 1;
		if (app.gchr_eve[num] > 0)
		{
			scr_flg_set(app, 230 + app.gchr_eve[num], 1);
			app.chrMakChk = true;
		}
	}

	// A bomb that is picked up or lands again gets a fresh fuse of gchr_hp_max.
	private void bomb_mag_reset(GameLib app, int num)
	{
		app.gchr_hp[num] = app.gchr_hp_max[num];
		app.gchr_add_pru_cnt[num] = 0;
		if (app.bomb_chr_idx == num)
		{
			app.bomb_chr_idx = -1;
		}
		app.bom_act_pha = 0;
	}

	// Temporary chest (move type KEY_DIR_7): shown only while its flag (char_dam + 230) is set,
	// and gone again once it was opened.
	private void tbox_tmp_think(GameLib app, int num)
	{
		bool show = app.gchr_eve[num] <= 0 || app.scr_flg[230 + app.gchr_eve[num]] != 0;
		if ((app.gchr_flg[num] & 0x20000000) != 0 && app.gchr_x[num] != app.gchr_make_x[num])
		{
			show = false;
		}
		if (show)
		{
			app.gchr_flg[num] &= ~0x10;
		}
		else
		{
			app.gchr_flg[num] |= 0x10;
		}
	}

	// Encounter areas of the map: file type 1 holds width, height, then one signed byte per tile
	// (row by row), the row of map_monster_group_tbl or -1 for none.
	private void map_emy_tbl_get(GameLib app, int map, int pla)
	{
		int idx = gctrl_map_idx_get(app, map, pla);
		int w = 0, h = 0;
		app.map_emy_flg = 0;
		if (map_ptn_file_tbl[idx][1].Length > 0 && map_data_read(app, 1, idx, app.any_buff) > 2)
		{
			w = app.any_buff[0] & 0xff;
			h = app.any_buff[1] & 0xff;
		}
		for (int x = 0; x < 254; x++)
		{
			for (int y = 0; y < 200; y++)
			{
				sbyte a = -1;
				if (x < w && y < h)
				{
					a = app.any_buff[2 + y * w + x];
				}
				app.map_emy_data[x][y] = a;
				if (a >= 0)
				{
					app.map_emy_flg = 1;
				}
			}
		}
	}

	// Overlay tiles of the map: file type 4 is laid out like the tile file (width, 0, height, 0,
	// then u16 tiles, 0xffff for none). map_ex_data keeps the tile (-1 none), map_ex_data_hit its
	// walk code.
	private void map_ex_ptn_tbl_get(GameLib app, int map, int pla)
	{
		int idx = gctrl_map_idx_get(app, map, pla);
		int w = 0, h = 0;
		if (map_ptn_file_tbl[idx][4].Length > 0 && map_data_read(app, 4, idx, app.any_buff) > 4)
		{
			w = app.any_buff[0] & 0xff;
			h = app.any_buff[2] & 0xff;
		}
		for (int x = 0; x < 254; x++)
		{
			for (int y = 0; y < 200; y++)
			{
				int t = 0xffff;
				if (x < w && y < h)
				{
					int bp = 4 + (y * w + x) * 2;
					t = (app.any_buff[bp] & 0xff) | (app.any_buff[bp + 1] & 0xff) << 8;
				}
				if (t == 0xffff || t >= 600)
				{
					app.map_ex_data[x][y] = -1;
					app.map_ex_data_hit[x][y] = 0;
				}
				else
				{
					app.map_ex_data[x][y] = (sbyte)t;
					app.map_ex_data_hit[x][y] = app.chgWlk[t];
				}
			}
		}
	}
}
