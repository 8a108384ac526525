public partial class gameSystem
{
	/// <summary>
	/// Converts the pixel position to 60-pixel cells, moves it chrDis/60 cells along muki through
	/// muki_pos_get, and stores the resulting cell back in pixels in app.hitX and app.hitY before
	/// the bounds test, so callers can read them even when 256 comes back. Example: x=130, muki=0,
	/// chrDis=60 gives cell 2+1=3 and hitX=180. Cells outside 0..map_size*2-1 on either axis return
	/// 256; otherwise the attribute from get_atr_data at that cell is returned.
	/// </summary>
	private int hit_chk(gameSystem.GameLib app, short x, short y, sbyte muki, short chrDis)
	{
		x = this.muki_pos_get(app, 0, (short)(x / 60), muki, (int)chrDis / 60);
		y = this.muki_pos_get(app, 1, (short)(y / 60), muki, (int)chrDis / 60);

		app.hitX = (short)(x * 60);
		app.hitY = (short)(y * 60);
		if (x < 0 || (int)x >= app.map_size_x * 2 ||
			y < 0 || (int)y >= app.map_size_y * 2)
		{
			return 256;
		}
		int num = (int)this.get_atr_data(app, (int)x * 60, (int)y * 60);
		return num;
	}
	private short get_atr_data(gameSystem.GameLib app, int x, int y)
	{
		return 0;
	}
	/// <summary>
	/// Returns 1 as soon as any scanned map cell's low byte equals ptn, else 0. Pixel coordinates
	/// become cells through map_cel_size. Columns always step by 2 over size_x*2; rows step by 1 in
	/// mode 0 and by 2 in any other mode. No bounds test is made, so the scanned area must lie
	/// inside map_data.
	/// </summary>
	private int map_ptn_chk(gameSystem.GameLib app, int x, int y, int size_x, int size_y, int ptn, int mode)
	{
		x /= (int)app.map_cel_size;
		y /= (int)app.map_cel_size;
		if (mode == 0)
		{
			for (int i = 0; i < size_x * 2; i += 2)
			{
				for (int j = 0; j < size_y * 2; j++)
				{
					if ((int)(app.map_data[x + i][y + j] & 255) == ptn)
					{
						return 1;
					}
				}
			}
		}
		else
		{
			for (int i = 0; i < size_x * 2; i += 2)
			{
				for (int j = 0; j < size_y * 2; j += 2)
				{
					if ((int)(app.map_data[x + i][y + j] & 255) == ptn)
					{
						return 1;
					}
				}
			}
		}
		return 0;
	}
	/// <summary>
	/// Finds the character to talk to or the event to trigger. Modes 0 and 3 test the given
	/// position; any other mode tests the cell 60 pixels ahead in direction muki.
	/// </summary>
	private int talk_chk(gameSystem.GameLib app, short x, short y, sbyte muki, int mode)
	{
		if (mode != 0 && mode != 3)
		{
			x = this.muki_pos_get(app, 0, x, muki, 60);
			y = this.muki_pos_get(app, 1, y, muki, 60);
		}
		// Called with zero distance, so this only checks bounds, sets hitX/hitY and reads the cell
		// attribute.
		int atr_data = this.hit_chk(app, x, y, 0, 0);
		// In modes other than 0, 3 and 5 the search runs only when the cell attribute has one of
		// the bits in 170.
		if (mode == 0 || mode == 3 || mode == 5 || ((atr_data & 170) != 0))
		{
			int num = this.chr_idx_search(app, app.plyIdx, x, y, mode);
			if (num != -1)
			{
				// Modes 0 and 3 accept only types 2, 9, 10, 11 and KEY_DIR_0. Every other mode
				// accepts only types outside that set, so each type is found by exactly one of the
				// two mode groups.
				if (((mode == 0 || mode == 3) && ((app.gchr_char_type[num] == 2) || (app.gchr_char_type[num] == 11) || (app.gchr_char_type[num] == 9) ||
										(app.gchr_char_type[num] == 10) || (app.gchr_char_type[num] == KEY_DIR_0)))
										||
										((mode != 0 && mode != 3) && ((app.gchr_char_type[num] != 2) && (app.gchr_char_type[num] != 11) &&
										(app.gchr_char_type[num] != 9) && (app.gchr_char_type[num] != 10) &&
										(app.gchr_char_type[num] != KEY_DIR_0))))
				{
					return num;
				}
			}
		}
		return -1;
	}
	/// <summary>
	/// True when warp i's origin lies within 23 pixels of (x,y) on both axes. Example: worp_x=120
	/// and x=100 give a difference of 20, which is inside.
	/// </summary>
	private bool worp_hani_chk(gameSystem.GameLib app, int x, int y, int i)
	{
		int num = (int)app.worp_x[i] - x;
		int num2 = (int)app.worp_y[i] - y;
		return num > -24 && num < 24 && num2 > -24 && num2 < 24;
	}
	/// <summary>
	/// Only type 1 characters, or the player while scr_flg[37] is 0, may use warps. For anyone else
	/// the warp character slot gets flag 17 and -1 comes back.
	/// </summary>
	private int worp_hit_chk(gameSystem.GameLib app, int num, short x, short y, int mode)
	{
		if ((num != app.plyIdx && (int)app.gchr_char_type[num] != 1) || (num == (int)app.plyIdx && app.scr_flg[37] != 0))
		{
			app.gchr_flg[(int)app.worp_chr_idx] = 17;
			return -1;
		}
		for (int i = 0; i < (int)app.worp_chr_cnt; i++)
		{
			if (app.worp_flg[i] != 0)
			{
				// Hit when the character's rectangle (position plus its attribute size) lies
				// wholly inside the warp rectangle. Mode 1 also accepts a warp whose origin is
				// near.
				bool flag = x >= app.worp_x[i] && (int)x + (int)app.gchr_atr_size_x[num] <= (int)app.worp_x[i] + (int)app.worp_atr_size_x[i] && y >= app.worp_y[i] && (int)y + (int)app.gchr_atr_size_y[num] <= (int)app.worp_y[i] + (int)app.worp_atr_size_y[i];
				bool flag2 = mode == 1 && this.worp_hani_chk(app, (int)x, (int)y, i);
				if (flag || flag2)
				{
					// A type 1 character gets the warp index itself. Any other caller gets the
					// shared warp character slot, and the warp entry is kept in worp_hit_idx for
					// worp_hit_para_set.
					if ((int)app.gchr_char_type[num] == 1)
					{
						return i;
					}
					app.worp_hit_idx = (short)i;
					return (int)app.worp_chr_idx;
				}
			}
		}
		return -1;
	}
	/// <summary>
	/// Must run after worp_hit_chk has set worp_hit_idx. It copies that warp entry into the shared
	/// warp character slot: all four position pairs get the warp origin, and facing and attribute
	/// size are copied too. It also copies the entry's parameter list into makParDat and raises
	/// worp_snd_flg.
	/// </summary>
	private void worp_hit_para_set(gameSystem.GameLib app)
	{
		int num = (int)app.worp_hit_idx;
		app.gchr_flg[(int)app.worp_chr_idx] = 1;
		app.gchr_make_x[(int)app.worp_chr_idx] = (app.gchr_old_x[(int)app.worp_chr_idx] = (app.gchr_object_x[(int)app.worp_chr_idx] = (app.gchr_x[(int)app.worp_chr_idx] = app.worp_x[num])));
		app.gchr_make_y[(int)app.worp_chr_idx] = (app.gchr_old_y[(int)app.worp_chr_idx] = (app.gchr_object_y[(int)app.worp_chr_idx] = (app.gchr_y[(int)app.worp_chr_idx] = app.worp_y[num])));
		app.gchr_muki[(int)app.worp_chr_idx] = app.worp_muki[num];
		app.gchr_atr_size_x[(int)app.worp_chr_idx] = app.worp_atr_size_x[num];
		app.gchr_atr_size_y[(int)app.worp_chr_idx] = app.worp_atr_size_y[num];
		app.worp_snd_flg = 1;
		app.makParCnt = (short)app.worp_para_cnt[num];
		for (int i = 0; i < (int)app.makParCnt; i++)
		{
			app.makParDat[i] = (int)app.worp_para[num][i];
		}
		// A stored map name of 0 means none. Otherwise the value minus 1 goes to scr_hensu[260],
		// and results 1 to 12 are also copied to scr_hensu[1114].
		if (app.worp_map_name[num] > 0)
		{
			app.scr_hensu[260] = (short)(app.worp_map_name[num] - 1);
			if ((int)app.scr_hensu[260] <= 12 && app.scr_hensu[260] != 0)
			{
				app.scr_hensu[1114] = app.scr_hensu[260];
			}
		}
		// Records the warp's bit number in scr_hensu[268] and sets that bit in the flags based at
		// scr_hensu[312] if it is not already set.
		if (app.worp_bit_num[num] > 0)
		{
			app.scr_hensu[268] = app.worp_bit_num[num];
			if (this.sint_bit_get(app, app.scr_hensu, 312, 3, app.worp_bit_num[num]) == 0)
			{
				this.sint_bit_set(app, app.scr_hensu, 312, 3, app.worp_bit_num[num], 1);
			}
		}
	}
	/// <summary>
	/// Adds bit 16 to the warp character's flags, which makes run_scr skip its hit attributes. Slot
	/// 0 and indices of 150 or more are left alone.
	/// </summary>
	private void worp_chr_clr(gameSystem.GameLib app)
	{
		if (app.worp_chr_idx > 0 && app.worp_chr_idx < 150)
		{
			app.gchr_flg[(int)app.worp_chr_idx] = (app.gchr_flg[(int)app.worp_chr_idx] | 16);
		}
	}
	/// <summary>
	/// Returns the index of the character matching (x,y) for searcher my, or -1. In modes 0 and 4 a
	/// warp hit is checked first, and a type 1 searcher standing on a warp gets 256.
	/// </summary>
	private int chr_idx_search(gameSystem.GameLib app, int my, short x, short y, int mode)
	{
		int num = -1;
		if (mode == 0 || mode == 4)
		{
			num = this.worp_hit_chk(app, my, x, y, 0);
			if (num >= 0 && (int)app.gchr_char_type[my] == 1)
			{
				return 256;
			}
		}
		int num2;
		int num3;
		int num4;
		// Modes 0, 3 and 4 scan from the last character down to 0. All other modes scan upward
		// from 0. num4 is the index one past the end of the scan, where the loop stops.
		if (mode != 0 && mode != 3 && mode != 4)
		{
			num2 = 0;
			num3 = 1;
			num4 = (int)app.eveChrCnt;
		}
		else
		{
			num2 = (int)(app.eveChrCnt - 1);
			num3 = -1;
			num4 = -1;
		}
		for (;;)
		{
			bool flag = false;
			if (mode <= 1 || mode == 3 || mode == 4)
			{
				// Reaching the warp slot found earlier returns it. Outside mode 4, the warp
				// parameters are applied only if this warp is not the event the player already
				// stands on.
				if (num >= 0 && num2 == num)
				{
					if (mode != 4 && num != (int)app.ply_atr_now_eve)
					{
						this.worp_hit_para_set(app);
					}
					return num;
				}
				// Box modes need the searcher's rectangle at (x,y) to fit inside the target's
				// object rectangle.
				if (x >= app.gchr_object_x[num2] && (int)x + (int)app.gchr_atr_size_x[my] <= (int)app.gchr_object_x[num2] + (int)app.gchr_atr_size_x[num2] && y >= app.gchr_object_y[num2] && (int)y + (int)app.gchr_atr_size_y[my] <= (int)app.gchr_object_y[num2] + (int)app.gchr_atr_size_y[num2])
				{
					flag = true;
				}
			}
			else
			{
				// The other modes compare the centres of 60-pixel cells (+30 on each axis) and
				// accept a distance below 60.
				int num5 = this.sub_dis_get(app, (int)x + 30, (int)y + 30, (int)app.gchr_x[num2] + 30, (int)app.gchr_y[num2] + 30);
				if (num5 < 60)
				{
					flag = true;
				}
			}
			// A match also needs a living character that is not the searcher and has flag bit 32
			// clear.
			if (num2 != my && this.gchr_chk_life(app, num2) && (app.gchr_flg[num2] & 32u) == 0u && flag)
			{
				break;
			}
			num2 += num3;
			if (num2 == num4)
			{
				return -1;
			}
		}
		return num2;
	}
	/// <summary>
	/// Moves pos by size only on the axis named by cod: even muki moves x (cod 0) and odd muki
	/// moves y (cod 1). muki 0 and 3 add, 1 and 2 subtract. Example: muki=2 with pos=180 and
	/// size=60 gives 120 on x.
	/// </summary>
	private short muki_pos_get(gameSystem.GameLib app, int cod, short pos, sbyte muki, int size)
	{
		if ((int)(muki & 1) == cod)
		{
			if ((muki + 1 & 2) == 0)
			{
				pos += (short)size;
			}
			else
			{
				pos -= (short)size;
			}
		}
		return pos;
	}
	/// <summary>
	/// Runs one frame of field play: the script step, effects, menus, shops and player input, then
	/// every character's thinking, movement and hit attributes. Several branches return early and
	/// skip the character loop.
	/// </summary>
	private void run_scr(gameSystem.GameLib app)
	{
		this.run_scr_work_clr(app);
		this.scr_go(app, 0);
		if (app.eveChrCnt == 0)
		{
			return;
		}
		// While an effect wait is pending, only the effect runs this frame. Phase 2 first advances
		// the wait to phase 3.
		if (app.efe_wait_pha != 0)
		{
			if (app.efe_wait_pha == 2)
			{
				this.efe_wait_set(app, 3);
			}
			this.disp_efe_ctrl(app);
			app.map_rewrite_flg = 1;
			return;
		}
		// A queued NPC event starts only when no script is running, and the player is not in walk
		// state 7 and has reached its movement target. The request is then consumed by setting it
		// back to -1.
		if (app.npc_eve_req != -1 && app.scr_hensu[0] == 0 && (int)app.player_walk_end_flg != 7 && app.gchr_x[(int)app.plyIdx] == app.gchr_object_x[(int)app.plyIdx] && app.gchr_y[(int)app.plyIdx] == app.gchr_object_y[(int)app.plyIdx])
		{
			app.scr_hensu[3] = 0;
			app.scr_hensu[10] = 200;
			app.scr_hensu[11] = (short)app.npc_eve_req;
			app.scr_hensu[0] = 4;
			app.scr_flg[36] = 1;
			app.npc_eve_req = -1;
		}
		this.fukidasi_ctrl(app, 100);
		// A script lock or an open menu cancels route, zoom and pending next-step state, so
		// movement does not resume afterwards.
		if (this.Scr_lock_chk(app) || app.mnuFlg != 0)
		{
			gameSystem.GSYS.route_ctrl_init(1);
			this.zoom_tx = (this.zoom_ty = -1);
			this.ply_next_pos_init(app);
		}
		if (this.Scr_lock_chk(app))
		{
			this.ply_next_pos_init(app);
		}
		else
		{
			if (app.encounter_init_flg != 0)
			{
				if (app.map_emy_flg != 0)
				{
					this.encounter_init(app);
				}
				app.encounter_init_flg = 0;
			}
			if (app.mnuFlg != 0)
			{
				if (app.mnuFlg == 32)
				{
					app.map_rewrite_flg = 1;
				}
				this.menu_ctrl(app);
				return;
			}
			// Runs the map effect until disp_efe_ctrl sets bit 128 in efe_draw_flg. The same frame
			// then resets the effect, and map effect mode 1 switches gamPha to 32.
			if (app.scr_msg_wait == 0 && app.efe_draw_flg != 0 && (app.efe_draw_flg & 128) == 0)
			{
				this.disp_efe_ctrl(app);
				app.map_rewrite_flg = 1;
				app.cptDrw &= -9;
				if ((app.efe_draw_flg & 128) != 0)
				{
					int map_effect_mode = (int)app.map_effect_mode;
					if (map_effect_mode == 1)
					{
						app.gamPha = 32;
					}else if (map_effect_mode == 2)
					{
					}
					app.map_effect_mode = 0;
					app.efe_draw_flg = 0;
				}
				return;
			}
			// A nonzero scr_hensu[301] holds the shop being served, and the shop takes the whole
			// frame.
			if (app.scr_hensu[301] != 0)
			{
				if (app.shop_sel_flg < 11)
				{
					app.sftKeyChg = 3;
				}
				this.select_shop_item(app, (int)app.scr_hensu[301]);
				return;
			}
			this.gctrl_player_main(app);
			if (app.scr_msg_wait != 0)
			{
				this.ply_next_pos_init(app);
			}
		}
		if (app.mnuFlg != 0)
		{
			return;
		}
		int num = 0;
		app.map_rewrite_flg = 1;
		bool flag = this.Scr_lock_chk(app);
		this.view_scrl_ctrl(app);
		// Only characters with nonzero flags are processed. num3 stays 0 when gchr_think did not
		// run, and then scripted movement codes from chr_mov_code_get are applied instead.
		for (int i = 0; i < (int)app.eveChrCnt; i++)
		{
			if (app.gchr_flg[i] != 0)
			{
				int num3 = 0;
				// The player thinks here only under a script lock or a scripted move. Normal
				// player control goes through gctrl_player_main above.
				if (i != (int)app.plyIdx || flag || this.move_play_chk(app, i))
				{
					num3 = 1;
					if (this.move_char_chk(app, i) || (app.scr_msg_idx == -1 && app.scr_msg_wait == 0))
					{
						num3 = this.gchr_think(app, i, 0);
						if (i == (int)app.plyIdx)
						{
							app.map_rewrite_flg = 1;
						}
					}
				}
				if (num3 == 0 && this.chr_mov_code_get(app, i))
				{
					// Both coordinates set means an absolute target with its speed. Otherwise the
					// move is relative by code and distance through gchr_move.
					if (app.chr_mov_x != -1 && app.chr_mov_y != -1)
					{
						app.gchr_object_x[i] = app.chr_mov_x;
						app.gchr_object_y[i] = app.chr_mov_y;
						app.gchr_spd[i] = app.chr_mov_spd;
					}
					else
					{
						this.gchr_move(app, i, app.chr_mov_cod, app.chr_mov_dis, 2, (int)app.chr_mov_spd, 1);
					}
				}
				// Characters with flag bit 16 or 32 keep no hit attributes. For the others, the
				// rectangle at the old position is cleared before the rectangle at the new one is
				// set. Types 2, 11 and 12 never mark hit attributes.
				if ((app.gchr_flg[i] & 48u) == 0u)
				{
					if ((int)app.gchr_char_type[i] != 2 && (int)app.gchr_char_type[i] != 11 && (int)app.gchr_char_type[i] != 12)
					{
						this.set_hit_atr(app, app.gchr_old_x[i], app.gchr_old_y[i], app.gchr_atr_size_x[i], app.gchr_atr_size_y[i], false);
					}
					if (num == 0)
					{
						this.gchr_cnt_ctrl(app, i);
					}
					if ((int)app.gchr_char_type[i] != 2 && (int)app.gchr_char_type[i] != 11 && (int)app.gchr_char_type[i] != 12 && (app.gchr_flg[i] & 48u) == 0u && (app.scr_flg[15] != 0 || (app.gchr_flg[i] & 8u) == 0u || app.gchr_hp[i] > 0))
					{
						this.set_hit_atr(app, app.gchr_object_x[i], app.gchr_object_y[i], app.gchr_atr_size_x[i], app.gchr_atr_size_y[i], true);
					}
				}
				// Old position catches up with the target so the next frame clears the right
				// rectangle.
				app.gchr_old_x[i] = app.gchr_object_x[i];
				app.gchr_old_y[i] = app.gchr_object_y[i];
			}
		}
	}
	/// <summary>
	/// Handles the player's frame: airship altitude, arriving on events, the menu and action
	/// buttons, and turning the held direction keys into a gchr_move step.
	/// </summary>
	private void player_main(gameSystem.GameLib app)
	{
		app.map_rewrite_flg = 1;
		if (this.move_play_chk(app, (int)app.plyIdx))
		{
			return;
		}
		if ((int)app.move_aft_eve != -1 && (int)app.move_chr_cnt == 1 && (app.scr_msg_wait == 3 || app.mov_next_flg))
		{
			return;
		}
		// One-shot refresh of the event under the player, found with mode 4 so warp parameters are
		// not applied.
		if (app.ply_atr_now_eve_set_flg)
		{
			app.ply_atr_now_eve = (short)this.chr_idx_search(app, (int)app.plyIdx, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx], 4);
			app.ply_atr_now_eve_set_flg = false;
		}
		// The airship offset moves by air_ship_addy each frame: +12 rises until it is capped at
		// 96, and -12 descends. Example: 96 with -12 reaches 0 after 8 frames, and only then is
		// landing tested.
		if (app.air_ship_addy != 0)
		{
			app.air_ship_ofy += app.air_ship_addy;
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;
			if (app.air_ship_ofy <= 0)
			{
				int num = this.chr_idx_search(app, (int)app.plyIdx, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx], 0);
				int num2 = 0;
				if (num < 0)
				{
					int num3 = this.hit_chk2(app, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx], 0, 0);
					// Landing needs no character on the cell and a hit attribute from 12 up to
					// below the table limit, except 37 and 38. Otherwise the ship climbs again.
					if (num3 < (int)this.map_hit_tbl[(int)this.map_png_tbl[0][0]][0] && num3 >= 12 && (num3 < 37 || num3 > 38))
					{
						num2 = 1;
					}
				}
				if (num2 == 0)
				{
					app.air_ship_ofy = 0;
					app.air_ship_addy = 12;
				}
				else
				{
					app.air_ship_addy = 0;
					app.air_ship_ofy = 0;
					app.scr_hensu[3] = 29;
					app.scr_hensu[0] = 1;
					// The landing spot is stored in scr_hensu[93]/[94] and in character 2, which
					// talk_chk later matches as index 2 to board again.
					app.scr_hensu[93] = (app.gchr_x[2] = app.gchr_x[(int)app.plyIdx]);
					app.scr_hensu[94] = (app.gchr_y[2] = app.gchr_y[(int)app.plyIdx]);
					this.bgm_req(app, 8);
				}
			}
			else if (app.air_ship_ofy >= 96)
			{
				app.air_ship_ofy = 96;
				app.air_ship_addy = 0;
			}
			return;
		}
		else
		{
			if ((app.gchr_flg[(int)app.plyIdx] & 3072u) == 0u)
			{
				app.sftKeyChg = 2;
				app.sftKeyChg2 = 0;
				if (app.scr_flg[138] != 0)
				{
					app.sftKeyChg2 = 5;
				}
			}
			if (this.gchr_think(app, (int)app.plyIdx, 1) != 0)
			{
				return;
			}
			if (app.scr_hensu[299] == 0)
			{
				app.scr_hensu[251] = app.gchr_x[(int)app.plyIdx];
				app.scr_hensu[252] = app.gchr_y[(int)app.plyIdx];
			}
			// Clears bit 128 of the 192 mask that a held move sets further down.
			app.gchr_flg[(int)app.plyIdx] &= -129;
			app.scr_flg[10] = 0;
			if (app.iniMesFlg != 0)
			{
				if (app.iniMesFlg == 1)
				{
					app.scr_hensu[3] = 4;
				}
				else
				{
					app.scr_hensu[3] = 22;
					this.eve_msg_go_chk(app);
				}
				app.scr_hensu[0] = 1;
				app.iniMesFlg = 0;
				return;
			}
			if (app.quick_save_flg != 0)
			{
				app.quick_save_flg = 0;
				app.quick_save_cansel = 0;
			}
			int num4 = -1;
			int num6 = 15;
			int num7 = 0;
			// Runs once when a step has finished. Each finished step counts worpWalk down, and
			// reaching 0 requests a quick save.
			if (app.pshChr == -1 && (app.player_walk_end_flg & 4) != 0)
			{
				if (app.worpWalk != 0)
				{
					app.worpWalk -= 1;
					if (app.worpWalk == 0)
					{
						app.quick_save_flg = 1;
					}
				}
				app.player_walk_end_flg = 0;
				if (app.gchr_hp[(int)app.plyIdx] <= 0)
				{
					return;
				}
				if (app.worpWalk == 0)
				{
					num4 = (int)((short)this.talk_chk(app, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx], app.gchr_muki[(int)app.plyIdx], 0));
					if (num4 != -1)
					{
						// With scr_flg[37] at 2 only type 11 events trigger underfoot; in every
						// other state type 11 is ignored.
						if (app.scr_flg[37] != 2 && (int)app.gchr_char_type[num4] == 11)
						{
							num4 = -1;
						}
						else if (app.scr_flg[37] == 2 && (int)app.gchr_char_type[num4] != 11)
						{
							num4 = -1;
						}
					}
				}
				if (num4 != -1)
				{
					app.scr_hensu[11] = (short)app.plyIdx;
					// An event fires only when it differs from the one already underfoot, so
					// standing still does not retrigger it. Facing the same way as the event sets
					// scr_flg[34].
					if ((int)app.ply_atr_now_eve != num4 && this.Scr_event_go_chk(app, (short)num4))
					{
						app.scr_flg[34] = 0;
						if ((int)app.gchr_muki[(int)app.plyIdx] == (int)app.gchr_muki[num4])
						{
							app.scr_flg[34] = 1;
						}
						if (app.quick_save_flg != 0)
						{
							app.quick_save_flg = 2;
						}
						app.mini_map_wait = 0;
						app.ply_atr_now_eve = (short)num4;
					}
					else if ((int)app.gchr_char_type[num4] != 9)
					{
						if ((int)app.ply_atr_now_eve != num4)
						{
							app.ply_atr_now_eve = -1;
						}
						num4 = -1;
					}
					app.worp_snd_flg = 0;
				}
				else
				{
					app.ply_atr_now_eve = -1;
				}
			}
			int num12;
			// Input is read only when no event fired, no unfinished effect is drawing, and the
			// player either has no think count left or tnk_act_chk passes with nothing being
			// pushed.
			if (num4 == -1 && (app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0) && (app.gchr_think_cnt[(int)app.plyIdx] == 0 || (this.tnk_act_chk(app, (int)app.plyIdx) && app.pshChr == -1)))
			{
				app.genFlg = 1;
				if (num7 == 0 && app.worpWalk == 0)
				{
					app.delFlg = (app.genFlg = 0);
					// Button bit 256 opens the menu and resets its selection state. The position
					// and facing saved in scr_hensu[294], [295] and [1110] are kept for later use.
					if (app.movKey == 0 && (app.joyTrg & 256L) != 0L)
					{
						this.snd_req_sub(app, 14, 1);
						app.mnuFlg = 32;
						app.sftKeyChg = 3;
						app.sftKeyChg2 = 0;
						app.scr_hensu[7] = 1;
						app.selMnu = 0;
						this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
						app.scr_hensu[294] = app.gchr_object_x[(int)app.plyIdx];
						app.scr_hensu[295] = app.gchr_object_y[(int)app.plyIdx];
						app.scr_hensu[1110] = app.gchr_muki[(int)app.plyIdx];
						app.cur_col = 0;
						app.show_stat_sel = 0;
						app.show_chr = 0;
						app.show_skill_flg = 0;
						app.show_chr_sel = 0;
						app.sub_menu_flg = 0;
						app.item_chg_flg = 0;
						app.player_max = (sbyte)this.player_num_get(app);
						app.map_name_pha = 0;
						app.show_item_sel = 0;
						app.show_quest_sel = 0;
						app.menu_act_time = -15;
					}
					else
					{
						// Button bit 1024 first looks for a type 8 character one cell ahead. A
						// found NPC with flag bits 64 and 128 clear and an image of 0 to 35 is
						// turned the opposite way ((muki+2)&3), so it faces the player.
						if (app.movKey == 0 && ((app.joyTrg & 1024L) != 0L || app.magTrg != 0 || app.mag_atk_cnt != 0))
						{
							num4 = -1;
							if ((app.joyTrg & 1024L) != 0L)
							{
								num4 = this.talk_chk(app, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx], app.gchr_muki[(int)app.plyIdx], 1);
							}
							app.mini_map_wait = 0;
							bool flag = false;
							if (app.scr_flg[37] == 0 && num4 != -1 && (int)app.gchr_char_type[num4] == 8)
							{
								flag = this.Scr_event_go_chk(app, (short)num4);
								if (flag && (app.gchr_flg[num4] & 192u) == 0u && app.gchr_image_num[num4] >= 0 && app.gchr_image_num[num4] <= 35)
								{
									app.gchr_muki[num4] = (sbyte)(app.gchr_muki[(int)app.plyIdx] + 2 & 3);
								}
								if ((app.gchr_flg[num4] & 536870912u) == 0u)
								{
									this.snd_req_sub(app, 14, 1);
								}
							}
							else if (app.scr_hensu[299] == 0)
							{
								// With no talk target, scr_flg[37] picks the vehicle action. At 0
								// the ship is boarded when character 2 is underfoot or one cell to
								// the left, which starts script 28 and a climb. At 1 a free cell
								// ahead starts script 27 and stores the spot. At 2 a descent
								// starts.
								if (app.scr_flg[37] == 0)
								{
									int num8 = 0;
									num4 = (int)((short)this.talk_chk(app, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx], app.gchr_muki[(int)app.plyIdx], 3));
									if (num4 < 0 && app.gchr_x[(int)app.plyIdx] >= 60)
									{
										num4 = (int)((short)this.talk_chk(app, (short)(app.gchr_x[(int)app.plyIdx] - 60), app.gchr_y[(int)app.plyIdx], app.gchr_muki[(int)app.plyIdx], 3));
										num8 = 1;
									}
									if (num4 == 2 && app.scr_flg[58] != 0)
									{
										app.scr_hensu[3] = 28;
										app.scr_hensu[0] = 1;
										app.air_ship_ofy = 0;
										app.air_ship_addy = 12;
									}
								}
								else if (app.scr_flg[37] == 1)
								{
									int num9 = (int)this.muki_pos_get(app, 0, app.gchr_x[(int)app.plyIdx], app.gchr_muki[(int)app.plyIdx], 60);
									int num10 = (int)this.muki_pos_get(app, 1, app.gchr_y[(int)app.plyIdx], app.gchr_muki[(int)app.plyIdx], 60);
									int num8 = this.hit_chk2(app, (short)num9, (short)num10, 0, 0);
									if (num8 < (int)this.map_hit_tbl[0][0])
									{
										num8 = this.chr_idx_search(app, (int)app.plyIdx, (short)num9, (short)num10, 1);
										if (num8 < 0 || app.gchr_char_type[num8] == 11 || app.gchr_image_num[num8] == 99)
										{
											app.scr_hensu[3] = 27;
											app.scr_hensu[0] = 1;
											app.scr_hensu[253] = (app.gchr_x[1] = app.gchr_x[(int)app.plyIdx]);
											app.scr_hensu[254] = (app.gchr_y[1] = app.gchr_y[(int)app.plyIdx]);
										}
									}
								}
								else if (app.scr_flg[37] == 2)
								{
									app.air_ship_addy = -12;
								}
							}
						}
						else if ((app.gchr_flg[(int)app.plyIdx] & 3072u) == 0u)
						{
							app.genFlg = 1;
							if (app.q_save_flg)
							{
								this.q_save(app, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx], app.gchr_muki[(int)app.plyIdx]);
								app.q_save_flg = false;
							}
						}
					}
				}
				if (app.genFlg == 1)
				{
					app.gchr_think_cnt[(int)app.plyIdx] = 0;
					int num13 = -1;
					// The value passed to gchr_move after the distance: 6 normally, 15 when
					// scr_hensu[299] is set, doubled for a held move, 30 in a vehicle or with the
					// low nibble of sys_save[24] set, and halved by scr_flg[17].
					num12 = ((app.scr_hensu[299] == 0) ? 6 : num6);
					if (app.worpWalk != 0)
					{
						num13 = (int)app.gchr_muki[(int)app.plyIdx];
					}else if (num7 == 0 && app.movKey == 0)
					{
						// Joystick bits map to facings: 128 to 2, 64 to 0, 1 to 1 and 8 to 3 (201
						// is their sum). Newly pressed bits win, so holding 64 and then pressing
						// 128 turns to 2. When the held set is unchanged, the previous direction
						// in mov_vec is kept.
						int num14 = (int)((app.joy ^ app.mov_joy_old) & app.joy & 201L);
						if ((num14 & 201L) != 0L || (app.joy & 201L) == 0L || (app.mov_joy_old & 201L) != (app.joy & 201L))
						{
							if ((num14 & 128) != 0)
							{
								num13 = 2;
							}
							else if ((num14 & 64) != 0)
							{
								num13 = 0;
							}
							else if ((num14 & 1) != 0)
							{
								num13 = 1;
							}
							else if ((num14 & 8) != 0)
							{
								num13 = 3;
							}
							// Frames with no new key press count down game_q_save_wait and then
							// perform the pending quick save (type 3) if scr_hensu[261] allows it.
							// Each new press postpones the save.
							if (num13 == -1)
							{
								if (this.game_q_save_wait > 0L)
								{
									this.game_q_save_wait -= 1L;
								}
								else if (this.game_q_save_flg > 0L && app.scr_hensu[261] == 0)
								{
									this.game_q_save_flg = 0L;
									this.game_save(app, this.now_get_game_time(app), 3);
								}
							}
							else
							{
								this.game_q_save_flg += 1L;
								this.game_q_save_wait = 1L;
							}
						}
						else
						{
							num13 = app.mov_vec;
						}
						if (num13 == -1)
						{
							if ((app.joy & 128L) != 0L)
							{
								num13 = 2;
							}
							else if ((app.joy & 64L) != 0L)
							{
								num13 = 0;
							}
							else if ((app.joy & 1L) != 0L)
							{
								num13 = 1;
							}
							else if ((app.joy & 8L) != 0L)
							{
								num13 = 3;
							}
						}
						app.mov_joy_old = (int)app.joy;
						app.mov_vec = num13;
					}
					if (num13 >= 0)
					{
						if (app.scr_flg[16] != 0)
						{
							app.movKey = 1;
						}
					}
					else if (app.movKey == 1 || num7 != 0)
					{
						app.gchr_flg[(int)app.plyIdx] |= 192;
						num13 = (int)app.gchr_muki[(int)app.plyIdx];
						num12 *= 2;
					}
					if (num13 >= 0)
					{
						app.debComIdx = 0;
						int spd = 60;
						if ((app.sys_save[24] & 15) != 0)
						{
							num12 = 30;
						}
						app.mini_map_wait = 8;
						if (app.mag_atk_cnt == 0)
						{
							if (app.scr_flg[17] != 0)
							{
								num12 /= 2;
							}
							app.player_walk_end_flg = 1;
							app.ply_old_x = app.gchr_x[(int)app.plyIdx];
							app.ply_old_y = app.gchr_y[(int)app.plyIdx];
							if (app.scr_flg[37] != 0)
							{
								num12 = 30;
								if ((app.sys_save[24] & 15) != 0)
								{
									num12 = 30;
								}
								spd = 60;
							}
							this.gchr_move(app, (int)app.plyIdx, (sbyte)num13, (short)spd, 0, num12, 1);
							app.scr_hensu[92] = app.gchr_muki[(int)app.plyIdx];
						}
						else
						{
							// During an attack, facings above 3 fold into 0 (for 4 and 7) or 2
							// (for any other). Bit 16 is added to mark the attack move.
							if (num13 > 3)
							{
								if (num13 == 4 || num13 == 7)
								{
									num13 = 0;
								}
								else
								{
									num13 = 2;
								}
							}
							this.gchr_move(app, (int)app.plyIdx, (sbyte)(num13 | 16), (short)spd, 0, num12, 1);
						}
					}
				}
			}
			app.magTrg = 0;
			return;
		}
	}
	/// <summary>
	/// Counts gchr_act_cnt down toward 0 on every call before testing it, so a count of 1 passes on
	/// that same call. Flag bit 16384 with hp at 0 always fails. Bit 8192 always passes; otherwise
	/// the count must be 0 and no script lock may be active.
	/// </summary>
	private bool tnk_act_chk(gameSystem.GameLib app, int num)
	{
		bool result = false;
		if (app.gchr_act_cnt[num] != 0)
		{
			app.gchr_act_cnt[num] -= 1;
		}
		if ((app.gchr_flg[num] & 16384u) != 0u && app.gchr_hp[num] == 0)
		{
			return result;
		}
		if ((app.gchr_flg[num] & 8192u) != 0u || (app.gchr_act_cnt[num] == 0 && !this.Scr_lock_chk(app)))
		{
			result = true;
		}
		return result;
	}
	private void paint_scr(gameSystem.GameLib app)
	{
		int[] array = new int[]
		{
			1,
			0
		};
		// With no characters loaded the whole 960x640 screen is filled: white (16777215) when
		// scr_flg[101] is 2, black otherwise.
		if (app.eveChrCnt == 0)
		{
			if (app.scr_flg[101] == 2)
			{
				this.__setColor(app, 16777215);
			}
			else
			{
				this.__setColor(app, 0);
			}
			this._fillRect(0, 0, 960, 640);
			return;
		}
		this.gctrl_v2_ctrl_draw(app);
		if (this.msg_game_ctrl(app) != 0)
		{
			// The order array normally runs the effect and 3D pass before cock_disp. With a menu
			// open cock_disp runs first and the effects after it.
			if (app.mnuFlg != 0)
			{
				array[0] = 0;
				array[1] = 1;
			}
			for (int i = 0; i < 2; i++)
			{
				if (array[i] == 0)
				{
					this.cock_disp(app);
				}
				else
				{
					this.efe_control();
					this.shared_data.draw_3d_flg = 0;
					this.draw_req_effect(0, 500);
					this.draw_req_effect(3, 500);
					this.i3d_flush(app);
					this.shared_data.draw_counter = 0;
				}
			}
		}
		else
		{
			this.cock_disp(app);
		}
	}
	/// <summary>
	/// Draws the visible characters except image 74 and the airship player, which char_disp_sub
	/// handles. Characters one cell wide (other than types 2 and 12) are sorted by ascending y and
	/// drawn after the rest. Example: y values 180 and 120 are drawn as 120 then 180. The 150-entry
	/// buffer limits eveChrCnt.
	/// </summary>
	private void char_disp(gameSystem.GameLib app)
	{
		short[] array = new short[150];
		int num = 0;
		for (int i = (int)(app.eveChrCnt - 1); i >= 0; i--)
		{
			if (this.gchr_chk_life(app, i) && this.chk_scr_area(app, i, (int)app.gchr_x[i], (int)app.gchr_y[i], 0) && app.gchr_image_num[i] != 74 && (i != (int)app.plyIdx || app.scr_flg[37] != 2))
			{
				if (app.gchr_atr_size_x[i] / 60 == 1 && (int)app.gchr_char_type[i] != 2 && (int)app.gchr_char_type[i] != 12)
				{
					array[num++] = (short)i;
				}
				else
				{
					this.gchr_disp(app, i);
				}
			}
		}
		for (int i = 0; i < num - 1; i++)
		{
			for (int j = num - 1; j > i; j--)
			{
				short num2 = app.gchr_y[(int)array[j]];
				short num3 = app.gchr_y[(int)array[j - 1]];
				if (num2 < num3 || app.gchr_image_num[(int)array[j - 1]] == 74)
				{
					short num4 = (short)array[j];
					array[j] = array[j - 1];
					array[j - 1] = num4;
				}
			}
		}
		for (int i = 0; i < num; i++)
		{
			this.gchr_disp(app, (int)array[i]);
		}
	}
	/// <summary>
	/// Draws only the characters char_disp skips: image 74, and the player while scr_flg[37] is 2.
	/// </summary>
	private void char_disp_sub(gameSystem.GameLib app)
	{
		for (int i = (int)(app.eveChrCnt - 1); i >= 0; i--)
		{
			if ((app.gchr_image_num[i] == 74 || (i == (int)app.plyIdx && app.scr_flg[37] == 2)) && this.gchr_chk_life(app, i) && this.chk_scr_area(app, i, (int)app.gchr_x[i], (int)app.gchr_y[i], 0))
			{
				this.gchr_disp(app, i);
			}
		}
	}
	/// <summary>
	/// Moves the player to a map cell. It arms a quick save unless scr_hensu[261] forbids it.
	/// During effect wait phase 1 the target is only stored, for use when the wait finishes.
	/// </summary>
	private void chara_worp(gameSystem.GameLib app, short chipx, short chipy, sbyte muki)
	{
		if (app.scr_hensu[261] == 0)
		{
			app.q_save_flg = true;
		}
		if ((int)app.efe_wait_pha == 1)
		{
			app.efe_wait_worp_x = chipx;
			app.efe_wait_worp_y = chipy;
			app.efe_wait_worp_muki = muki;
			return;
		}
		this.gctrl_chara_worp(app, app.plyIdx, chipx, chipy, muki);
		this.ply_next_pos_init(app);
		app.scr_flg[28] = 16;
	}
}
