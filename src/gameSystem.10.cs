public partial class gameSystem
{
	/// <summary>
	/// Draws the visible window of map_data tile by tile, column by column from tile (sx, sy),
	/// through the batched id draw path, then sorts and transfers all queued sprite requests. Cells
	/// whose low byte is 0xFF draw fill tile y instead. When scr_hensu[299] is 0, tiles in the
	/// KEY_DIR_25..KEY_DIR_SHARP range get an offset from map_sea_ofs_tbl chosen by the system
	/// timer.
	/// </summary>
	private void map_write(GameLib app, int mode, int sx, int sy, int sizex, int sizey, int ofx, int ofy)
	{
		int a, b, c, d, up, e, f, g, h, i, p, r, u, v, w;
		int[] x = new int[3];
		int y;
		int[] z = new int[] { 236, 240, 114, 92 };
		// An empty map (width zero) draws nothing and skips all texture and sprite setup.
		if (app.map_size_x == 0)
		{
			return;
		}
		// y is the tile drawn for 0xFF cells. It stays -1 unless scr_hensu[299] selects a table
		// row; that row's first column minus one then indexes z.
		y = -1;
		if (app.scr_hensu[299] > 0)
		{
			y = z[this.map_png_tbl[(int)app.scr_hensu[299]][0] - 1];
		}
		// One extra column (and below, one extra row) is drawn while the view is not at the far
		// map edge, because a partial scroll leaves part of a further tile visible. E.g. map width
		// 40, visible 15, sx 10: 10 < 25, so sizex 15 becomes 16.
		if (sx < app.map_size_x - app.scr_put_size_x)
		{
			sizex += 1;
		}
		if (sy < app.map_size_y - app.scr_put_size_y)
		{
			sizey += 1;
		}
		// i and p are the exclusive end tile indices for the column and row loops.
		i = sx + sizex;
		p = sy + sizey;
		// g and h are the screen pixel position of the first tile: the view offset, minus the
		// sub-tile part of the scroll, plus the write and stop offsets, minus the screen offset.
		// E.g. cel 16, scr_x 37, other offsets 0: g = -5, so the partial tile slides in smoothly.
		g = (int)app.scr_ofs_x - (int)app.scr_x % (int)app.map_cel_size + (int)app.map_write_ofx + (int)app.map_stop_err_ofx - (int)screen_ofx;
		h = (int)app.scr_ofs_y - (int)app.scr_y % (int)app.map_cel_size + (int)app.map_write_ofy - (int)screen_ofy;
		// f keeps the top row position so that h can be reset at the start of each column.
		f = h;
		this.__setColor(app, 0);
		// r cycles through 0-3, changing every 16 ticks of sysTim, and picks the map_sea_ofs_tbl
		// entry.
		r = ((int)app.sysTim >> 4) & 3;
		u = (((int)app.sysTim >> 3) & 2) >> 1;
		v = ((int)app.sysTim / 3) & 1;
		d = this.map_png_tbl[(int)app.scr_hensu[299]][0];
		// The texture id is masked to 15 bits, and the sprite font request gets the same id with
		// bit 15 set.
		this.shared_data.map_write_texture = (int)this.shared_data.all_img[KEY_DIR_30] & 0x7fff;
		this.spr_req_font_set(this.shared_data.map_write_texture | 0x8000);
		// The 0.5 texture position offset is set for all tile draws and is reset to 0 after
		// tex_req_end.
		this.set_tex_pofs(0.5f);
		this.tex_req_start(this.shared_data.map_write_texture);
		// Tiles are drawn only if the id buffer write initialises. tex_req_end and the sprite sort
		// and transfer run either way.
		if (this.drawAtPointMapBuff_Write_id_init())
		{
			for (a = sx; a < i; ++a)
			{
				h = f;
				for (b = sy; b < p; ++b)
				{
					// Only the low byte of a cell is the tile number.
					w = (int)app.map_data[a][b] & 0xFF;
					if (w < 0xFF)
					{
						if ((int)app.scr_hensu[299] == 0)
						{
							// Tiles in this range add map_sea_ofs_tbl row 0 at phase r, so they
							// step through four table entries over 64 ticks.
							if (w >= KEY_DIR_25 && w <= KEY_DIR_SHARP)
							{
								this.id_drawImageNum(app, w + (int)this.map_sea_ofs_tbl[0][r], (int)g + (int)ofx, (int)h + (int)ofy);
							}
							else
							{
								this.id_drawImageNum(app, w, (int)g + (int)ofx, (int)h + (int)ofy);
							}
						}
						else if (x[0] != -1)
						{
							c = 0;
							e = 0;
							if (e == 0)
							{
								this.id_drawImageNum(app, w, (int)g + (int)ofx, (int)h + (int)ofy);
							}
						}
						else
						{
							this.id_drawImageNum(app, w, (int)g + (int)ofx, (int)h + (int)ofy);
						}
					}
					else
					{
						this.id_drawImageNum(app, y, (int)g + (int)ofx, (int)h + (int)ofy);
					}
					// Rows advance downward in cel-size steps. After the inner loop, the column
					// moves right one cell.
					h += (int)app.map_cel_size;
				}
				g += (int)app.map_cel_size;
			}
			this.drawAtPointMapBuff_Write_id_end();
		}
		this.tex_req_end();
		this.set_tex_pofs(0f);
		// Sorts and transfers every queued request from index 0 to spr_req_cnt, so the tiles are
		// submitted before this method returns.
		this.SprReqSort(0, (int)this.shared_data.spr_req_cnt);
		this.SprReqTrans(0, (int)this.shared_data.spr_req_cnt, 0);
	}

	/// <summary>
	/// Draws the overlay layer map_ex_data over the same tile window as map_write, shifted by a
	/// shake offset (v, w) from shake_pos_tbl, using pattern rectangles from all_ptn on the
	/// KEY_DIR_17 texture. Unlike map_write, it derives the window from scr_x/scr_y itself and does
	/// not sort or transfer the sprite queue.
	/// </summary>
	private void map_write_ex(GameLib app)
	{
		int a, b, c, d, e;
		int f = (int)app.scr_x / (int)app.map_cel_size;
		int g = (int)app.scr_y / (int)app.map_cel_size;
		int h = (int)app.scr_put_size_x;
		int i = (int)app.scr_put_size_y;
		int p, r, u;
		int v = 0;
		int w = 0;
		// Effect mode 7 with more than one tick left uses the elapsed effect time modulo 6. E.g.
		// st_time 20, time 12 gives phase 2. Otherwise, back_shake uses sysTim modulo 6. With
		// neither, v and w stay 0.
		if ((int)app.efe_draw_flg == 7 && (int)app.efe_draw_time > 1)
		{
			p = ((int)app.efe_draw_st_time - (int)app.efe_draw_time) % 6;
			v = this.shake_pos_tbl[p][0];
			w = this.shake_pos_tbl[p][1];
		}
		else if ((int)this.shared_data.back_shake != 0)
		{
			p = (int)app.sysTim % 6;
			v = this.shake_pos_tbl[p][0];
			w = this.shake_pos_tbl[p][1];
		}
		// The shake phase is computed before this check, but an empty map still returns before any
		// drawing.
		if (app.map_size_x == 0)
		{
			return;
		}
		// The same extra column/row rule as map_write applies when not at the far edge.
		if (f < app.map_size_x - app.scr_put_size_x)
		{
			h += 1;
		}
		if (g < app.map_size_y - app.scr_put_size_y)
		{
			i += 1;
		}
		d = f + h;
		e = g + i;
		b = (int)app.scr_ofs_x - (int)app.scr_x % (int)app.map_cel_size + (int)app.map_write_ofx + (int)app.map_stop_err_ofx - (int)screen_ofx;
		c = (int)app.scr_ofs_y - (int)app.scr_y % (int)app.map_cel_size + (int)app.map_write_ofy - (int)screen_ofy;
		a = c;
		int x, y;
		// all_ptn[4398] and [4399] are offsets 2 and 3 of pattern 1099, the first of the overlay
		// patterns indexed below, so z and ah are its width and height fields.
		int z = (int)app.all_ptn[4398] & 0xFFFF;
		int ah = (int)app.all_ptn[4399] & 0xFFFF;
		this.shared_data.map_write_texture = (int)this.shared_data.all_img[KEY_DIR_17] & 0x7fff;
		this.spr_req_font_set(this.shared_data.map_write_texture | 0x8000);
		this.set_tex_pofs(0.5f);
		this.tex_req_start(this.shared_data.map_write_texture);
		for (r = f; r < d; r += 1)
		{
			c = a;
			// @as is the column width clipped to the view's right edge. E.g. view 240 wide, column
			// at 232 relative to the view, width 16: @as becomes 8.
			int @as = z;
			if ((int)b - (int)app.scr_ofs_x + z > (int)app.scr_put_dot_size_x)
			{
				@as = (int)app.scr_put_dot_size_x - ((int)b - (int)app.scr_ofs_x);
			}
			for (u = g; u < e; u += 1)
			{
				// 255 marks an empty overlay cell.
				if (((int)app.map_ex_data[r][u] & 0xFF) != 255)
				{
					// Overlay patterns start at 1099 and are selected by the low 6 bits, so there
					// are at most 64 kinds. Each pattern owns four all_ptn entries: source x,
					// source y, width, height.
					y = 1099 + ((int)app.map_ex_data[r][u] & 0x3F);
					x = y * 4;
					// Only patterns whose image index in all_idx is below 60 are drawn.
					if ((int)app.all_idx[y] < 60)
					{
						this.drawAtPointMapBuff_Write(this.shared_data.map_write_texture, (int)b + (int)v, (int)c + (int)w, (int)app.all_ptn[x] & 0xFFFF, (int)app.all_ptn[x + 1] & 0xFFFF, (int)app.all_ptn[x + 2] & 0xFFFF, (int)app.all_ptn[x + 3] & 0xFFFF, 1);
					}
				}
				c += (int)app.map_cel_size;
			}
			b += (int)app.map_cel_size;
		}
		this.tex_req_end();
		this.set_tex_pofs(0F);
	}

	/// <summary>
	/// Draws each split-screen view, from the highest index (scr_hensu[290], 0 or 1) down to 0. For
	/// each view, it brackets the work with gctrl_v2_scr_push/pop, rescrolls if needed, then draws
	/// map layer 0, char_disp, map layer 1 and fukidasi_draw, and masks the map edges. When two
	/// views exist, a white divider is drawn afterward at view 1's left edge.
	/// </summary>
	private void v2_ctrl_draw(GameLib app)
	{
		for (int a = (int)app.scr_hensu[290]; a >= 0; a--)
		{
			app.v2_scr_idx = a;
			app.v2_scr_chr = (int)app.scr_hensu[291 + a];
			this.gctrl_v2_scr_push(app, a);
			int b, up;
			// c saves the normal visible width so it can be restored after this view is drawn.
			int c = (int)app.map_put_size_x;
			// While a stop flag is set, the visible width in tiles and pixels is narrowed to
			// map_stop_err_sizex for this view.
			if ((int)app.map_stop_err_flg != 0)
			{
				app.map_put_size_x = app.map_stop_err_sizex;
				app.scr_put_size_x = app.map_stop_err_sizex;
				app.scr_put_dot_size_x = (int)app.map_stop_err_sizex * (int)app.map_cel_size;
			}
			b = (int)app.scr_x;
			// With a rewrite pending, scr_tobi_flg 0 rescrolls to the view's followed character.
			// Value 2 is cleared to 0, so a later rewrite scrolls again.
			if ((int)app.map_rewrite_flg != 0)
			{
				if ((int)app.scr_tobi_flg == 0)
				{
					this.gctrl_scroll_map(app, (int)app.gchr_x[(int)app.v2_scr_chr], (int)app.gchr_y[(int)app.v2_scr_chr], 0, 0, (int)this.screen_width, (int)this.screen_height, 0);
				}
				else if ((int)app.scr_tobi_flg == 2)
				{
					app.scr_tobi_flg = 0;
				}
			}
			// Layer 0 is drawn before the characters and layer 1 after them, so layer 1 covers
			// them.
			this.gctrl_scr_map_write(app, (int)app.v2_scr_ofs_x[a], (int)app.v2_scr_ofs_y[a], 0);
			this.char_disp(app);
			this.gctrl_scr_map_write(app, (int)app.v2_scr_ofs_x[a], (int)app.v2_scr_ofs_y[a], 1);
			this.fukidasi_draw(app);
			// On a numbered map with a stop count, colour-0 bars cover the area beyond the scroll
			// limits. One bar covers the right of the map when scrolled to scr_max_x; another
			// covers the left of its start when at scr_min_x.
			if ((int)app.scr_hensu[299] > 0 && (int)app.scr_stop_cnt > 0)
			{
				this.__setColor(app, 0);
				int d, e;
				if ((int)app.scr_x + (int)app.scr_put_dot_size_x >= (int)app.scr_max_x)
				{
					d = (int)app.scr_ofs_x - (int)app.scr_x % (int)app.map_cel_size + (int)app.map_write_ofx + (int)app.map_stop_err_ofx + (int)app.scr_put_dot_size_x;
					e = (int)app.scr_ofs_y - (int)app.scr_y % (int)app.map_cel_size + (int)app.map_write_ofy;
					this._fillRect(d, e, 960 - d, 640);
				}
				if ((int)app.scr_x <= (int)app.scr_min_x)
				{
					d = (int)app.scr_ofs_x - (int)app.scr_x % (int)app.map_cel_size + (int)app.map_write_ofx + (int)app.map_stop_err_ofx;
					e = (int)app.scr_ofs_y - (int)app.scr_y % (int)app.map_cel_size + (int)app.map_write_ofy;
					// The left bar is drawn only when the map starts to the right of x 0.
					if (d > 0)
					{
						this._fillRect(0, e, d, 240);
					}
				}
			}
			if ((int)app.map_stop_err_flg == 1)
			{
				this.__setColor(app, 0);
			}
			else if ((int)app.map_stop_err_flg == 2)
			{
				this.__setColor(app, 0);
			}
			// Restores the width saved in c, so the next view and later code see the normal size.
			if ((int)app.map_stop_err_flg != 0)
			{
				app.map_put_size_x = (short)c;
				app.scr_put_size_x = c;
				app.scr_put_dot_size_x = (int)c * (int)app.map_cel_size;
			}
			this.gctrl_v2_scr_pop(app, a);
		}
		// The divider is drawn only when a second view exists. It is 2 pixels wide, centred on
		// view 1's left offset, and as tall as view 1.
		if ((int)app.scr_hensu[290] != 0)
		{
			this.__setColor(app, 0xFFFFFF);
			this._fillRect((int)app.v2_scr_ofs_x[1] - 1, (int)app.v2_scr_ofs_y[1], 2, (int)app.v2_scr_put_dot_size_y[1]);
		}
	}

	/// <summary>
	/// Only the lowest bit of cnt is kept, so scr_hensu[290] is 0 (one view) or 1 (two views). The
	/// draw and lookup loops use it as the highest view index.
	/// </summary>
	private void v2_scr_cnt_set(GameLib app, int cnt)
	{
		app.scr_hensu[290] = (short)((int)cnt & 1);
	}

	/// <summary>
	/// Loads view idx's saved scroll position, limits, visible sizes, offsets and mini-map values
	/// into the shared scr_* and mini_scr_* fields read by the drawing code. v2_scr_pop copies the
	/// same eighteen fields back.
	/// </summary>
	private void v2_scr_push(GameLib app, int idx)
	{
		app.scr_x = app.v2_scr_x[idx];
		app.scr_y = app.v2_scr_y[idx];
		app.scr_min_x = app.v2_scr_min_x[idx];
		app.scr_min_y = app.v2_scr_min_y[idx];
		app.scr_max_x = app.v2_scr_max_x[idx];
		app.scr_max_y = app.v2_scr_max_y[idx];
		app.scr_put_size_x = app.v2_scr_put_size_x[idx];
		app.scr_put_size_y = app.v2_scr_put_size_y[idx];
		app.scr_put_dot_size_x = app.v2_scr_put_dot_size_x[idx];
		app.scr_put_dot_size_y = app.v2_scr_put_dot_size_y[idx];
		app.scr_ofs_x = app.v2_scr_ofs_x[idx];
		app.scr_ofs_y = app.v2_scr_ofs_y[idx];
		app.mini_scr_x = app.v2_mini_scr_x[idx];
		app.mini_scr_y = app.v2_mini_scr_y[idx];
		app.mini_scr_put_size_x = app.v2_mini_scr_put_size_x[idx];
		app.mini_scr_put_size_y = app.v2_mini_scr_put_size_y[idx];
		app.mini_scr_put_dot_size_x = app.v2_mini_scr_put_dot_size_x[idx];
		app.mini_scr_put_dot_size_y = app.v2_mini_scr_put_dot_size_y[idx];
	}

	/// <summary>
	/// Stores the shared fields back into slot idx, so scrolling done while the view was active
	/// persists.
	/// </summary>
	private void v2_scr_pop(GameLib app, int idx)
	{
		app.v2_scr_x[idx] = app.scr_x;
		app.v2_scr_y[idx] = app.scr_y;
		app.v2_scr_min_x[idx] = app.scr_min_x;
		app.v2_scr_min_y[idx] = app.scr_min_y;
		app.v2_scr_max_x[idx] = app.scr_max_x;
		app.v2_scr_max_y[idx] = app.scr_max_y;
		app.v2_scr_put_size_x[idx] = app.scr_put_size_x;
		app.v2_scr_put_size_y[idx] = app.scr_put_size_y;
		app.v2_scr_put_dot_size_x[idx] = app.scr_put_dot_size_x;
		app.v2_scr_put_dot_size_y[idx] = app.scr_put_dot_size_y;
		app.v2_scr_ofs_x[idx] = app.scr_ofs_x;
		app.v2_scr_ofs_y[idx] = app.scr_ofs_y;
		app.v2_mini_scr_x[idx] = app.mini_scr_x;
		app.v2_mini_scr_y[idx] = app.mini_scr_y;
		app.v2_mini_scr_put_size_x[idx] = app.mini_scr_put_size_x;
		app.v2_mini_scr_put_size_y[idx] = app.mini_scr_put_size_y;
		app.v2_mini_scr_put_dot_size_x[idx] = app.mini_scr_put_dot_size_x;
		app.v2_mini_scr_put_dot_size_y[idx] = app.mini_scr_put_dot_size_y;
	}

	/// <summary>
	/// Sets view idx's scroll limits and the global stop state; all-zero limits leave the stop
	/// cleared. If the allowed width is narrower than the full visible width, flag 2 is set (1 when
	/// min_x is nonzero). The width becomes screen_width divided by 60, rounded up, and ofx centres
	/// the narrow area. E.g. 10 tiles of 16 = 160 wide, limits 0..100: ofx = 30.
	/// </summary>
	private void v2_scr_stop_set(GameLib app, int idx, int min_x, int min_y, int max_x, int max_y)
	{
		app.map_stop_err_flg = 0;
		app.map_stop_err_ofx = 0;
		if (min_x != 0 || max_x != 0 || min_y != 0 || max_y != 0)
		{
			if (max_x - min_x < app.map_put_size_x * app.map_cel_size)
			{
				app.map_stop_err_flg = 2;
				app.map_stop_err_sizex = (short)((this.screen_width + 59) / 60);
				app.map_stop_err_ofx = (short)(((int)app.map_put_size_x * app.map_cel_size - (max_x - min_x)) / 2);
				if (min_x != 0)
				{
					app.map_stop_err_flg = 1;
				}
			}
		}
		app.v2_scr_min_x[idx] = min_x;
		app.v2_scr_min_y[idx] = min_y;
		app.v2_scr_max_x[idx] = max_x;
		app.v2_scr_max_y[idx] = max_y;
	}

	/// <summary>
	/// Sets view idx to follow character chr. It stores chr in scr_hensu[291+idx], starts the
	/// scroll at the character's position, and derives pixel sizes as tile counts times
	/// map_cel_size. The mini-map slot starts at the same position with the global mini-map size.
	/// </summary>
	private void v2_scr_data_set(GameLib app, int idx, int chr, int ofs_x, int ofs_y, int put_x, int put_y)
	{
		app.scr_hensu[291 + idx] = (short)chr;
		app.v2_scr_x[idx] = app.gchr_x[chr];
		app.v2_scr_y[idx] = app.gchr_y[chr];
		app.v2_scr_put_size_x[idx] = put_x;
		app.v2_scr_put_size_y[idx] = put_y;
		app.v2_scr_put_dot_size_x[idx] = put_x * (int)app.map_cel_size;
		app.v2_scr_put_dot_size_y[idx] = put_y * (int)app.map_cel_size;
		app.v2_scr_ofs_x[idx] = ofs_x;
		app.v2_scr_ofs_y[idx] = ofs_y;
		app.v2_mini_scr_x[idx] = app.v2_scr_x[idx];
		app.v2_mini_scr_y[idx] = app.v2_scr_y[idx];
		app.v2_mini_scr_put_size_x[idx] = app.mini_map_put_size_x;
		app.v2_mini_scr_put_size_y[idx] = app.mini_map_put_size_y;
		app.v2_mini_scr_put_dot_size_x[idx] = (int)app.mini_map_put_size_x * (int)app.map_cel_size;
		app.v2_mini_scr_put_dot_size_y[idx] = (int)app.mini_map_put_size_y * (int)app.map_cel_size;
	}

	/// <summary>
	/// Returns the first view, among 0..scr_hensu[290], whose area widened by one cell above and
	/// left overlaps the character's box; otherwise -1. E.g. cel 16, view at x 100, width 160: a
	/// character at x 90, width 8 overlaps, since 98 &gt; 84 and 90 &lt; 260.
	/// </summary>
	private int v2_chr_view_idx_area_get(GameLib app, int chr)
	{
		int a;
		int b = (int)app.gchr_x[chr];
		int c = (int)app.gchr_y[chr];
		int d = (int)app.gchr_atr_size_x[chr];
		int e = (int)app.gchr_atr_size_y[chr];
		for (a = 0; a <= (int)app.scr_hensu[290]; a++)
		{
			if (b + d > (int)app.v2_scr_x[a] - (int)app.map_cel_size && b < (int)app.v2_scr_x[a] + (int)app.v2_scr_put_dot_size_x[a]
				&& c + e > (int)app.v2_scr_y[a] - (int)app.map_cel_size && c < (int)app.v2_scr_y[a] + (int)app.v2_scr_put_dot_size_y[a])
			{
				return a;
			}
		}
		return -1;
	}

	private void char_view_change(GameLib app, int num)
	{
		this.gctrl_char_view_change(app, num);
	}

	/// <summary>
	/// Returns 0 if view 0 follows chr, 1 if a second view exists and follows it, otherwise -1.
	/// View 0 wins when both follow chr.
	/// </summary>
	private int v2_chr_view_chk(GameLib app, int chr)
	{
		if ((int)app.scr_hensu[291] == chr)
		{
			return 0;
		}
		else if ((int)app.scr_hensu[290] == 1 && (int)app.scr_hensu[292] == chr)
		{
			return 1;
		}
		return -1;
	}

	private void image_ptn_set(GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
	{
		java_image_ptn_set_sub(app, name, imgIdx, ptnTbl, ptnIdx, num, pal, -1, 0);
	}

	/// <summary>
	/// Builds the file name as name, underscore and num padded to three digits (e.g. "bg" and 7
	/// give "bg_007"). It loads the file with cut_cen_data_flg passed as 1 or 0, then marks the
	/// slot as type 1.
	/// </summary>
	private void image_ptn_set_name(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
	{
		string path = string.Format("{0}_{1:D3}", name, num);

		if (app.cut_cen_data_flg)
		{
			java_image_ptn_set_file(app, path, imgIdx, ptnTbl, ptnIdx, pal, 1);
		}
		else
		{
			java_image_ptn_set_file(app, path, imgIdx, ptnTbl, ptnIdx, pal, 0);
		}
		app.img_type_tbl[imgIdx] = 1;
	}

	/// <summary>
	/// Same as image_ptn_set_name, but through the PNG loader.
	/// </summary>
	private void image_ptn_set_name_png(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
	{
		string path = string.Format("{0}_{1:D3}", name, num);

		if (app.cut_cen_data_flg)
		{
			java_image_ptn_set_file_png(app, path, imgIdx, ptnTbl, ptnIdx, pal, 1);
		}
		else
		{
			java_image_ptn_set_file_png(app, path, imgIdx, ptnTbl, ptnIdx, pal, 0);
		}
		app.img_type_tbl[imgIdx] = 1;
	}

	/// <summary>
	/// Marks the slot type 1 only when java_image_set does not return -1. The result is returned
	/// unchanged.
	/// </summary>
	private int image_set(GameLib app, sbyte[] buf, int imgIdx, int size)
	{
		int a = this.java_image_set(buf, imgIdx, size);
		if (a != -1)
		{
			app.img_type_tbl[imgIdx] = 1;
		}
		return a;
	}

	/// <summary>
	/// Loads without a pattern table. Success is read from all_img[imgIdx] being other than -1, and
	/// that value is returned.
	/// </summary>
	private int image_set_png(GameLib app, string name, int imgIdx)
	{
		this.java_image_ptn_set_file_png(app, name, imgIdx, null, 0, 0, 1);
		if (this.shared_data.all_img[imgIdx] != -1)
		{
			app.img_type_tbl[imgIdx] = 1;
		}
		return (int)this.shared_data.all_img[imgIdx];
	}

	/// <summary>
	/// Frees the image and clears its type to 0, so draw_ptn_sub and draw_ptn_img draw nothing for
	/// this slot.
	/// </summary>
	private void image_delete(GameLib app, int imgIdx)
	{
		this.Iimage_free(imgIdx);
		app.img_type_tbl[imgIdx] = 0;
	}

	/// <summary>
	/// get_size_flg 0 gives the width; any other value gives the height.
	/// </summary>
	private int get_image_size(GameLib app, int imgIdx, int get_size_flg)
	{
		int a = 0;
		if (get_size_flg == 0)
		{
			a = (int)this.Iget_image_width((int)this.shared_data.all_img[imgIdx]);
		}
		else
		{
			a = (int)this.Iget_image_height((int)this.shared_data.all_img[imgIdx]);
		}
		return a;
	}

	/// <summary>
	/// Returns 1 when the slot holds an image (not -1), otherwise 0.
	/// </summary>
	private int chk_use_image(GameLib app, int imgIdx)
	{
		int a = 0;
		if (this.shared_data.all_img[imgIdx] != -1)
		{
			a = 1;
		}
		return a;
	}

	private int tex_image_set(GameLib app, sbyte[] buff, int texIdx, int size)
	{
		return 0;
	}

	/// <summary>
	/// The zoom is applied equally on both axes.
	/// </summary>
	private void draw_ptn_sub_old(GameLib app, int ptn, int x, int y, int img, int zoom)
	{
		if (this.shared_data.all_img[img] != -1)
		{
			int a = ptn * 4;
			int b = (int)app.all_ptn[a];
			int c = (int)app.all_ptn[a + 1];
			int d = (int)app.all_ptn[a + 2];
			int e = (int)app.all_ptn[a + 3];
			this.SprReq((int)this.shared_data.all_img[img], x, y, b, c, d, e, 0, 0, zoom, zoom, 0, -1, 0);
		}
	}

	private void draw_ptn(GameLib app, int ptn, int x, int y)
	{
		this.draw_ptn_sub(app, ptn, x, y, 100, 100, 0);
	}

	/// <summary>
	/// Draws pattern ptn from the image that all_idx maps it to: type 1 through the sprite queue,
	/// type 2 through drawTex3D_img, other types not at all. trans_mode 1-3 rotate by 90, 180 or
	/// 270 degrees; 5-7 do the same and also set sprite_hanten_flg; 4 sets only that flag.
	/// alpha_flg 2 and 4 pass flags 0x1000 and 0x2000; 1 and 5 replace the default 100 with
	/// KEY_DIR_ANA_ALL or draw_req_alpha.
	/// </summary>
	private void draw_ptn_sub(GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha_flg)
	{
		int a, b;
		int c = 0;
		int d = 100;
		if (app.img_type_tbl[(int)app.all_idx[ptn]] == 1)
		{
			a = ptn * 4;
			b = 0;
			switch ((int)app.trans_mode)
			{
				case 5: this.shared_data.sprite_hanten_flg = 1; goto case 1;
				case 1: b = 90; break;
				case 6: this.shared_data.sprite_hanten_flg = 1; goto case 2;
				case 2: b = 180; break;
				case 7: this.shared_data.sprite_hanten_flg = 1; goto case 3;
				case 3: b = 270; break;
				case 4: this.shared_data.sprite_hanten_flg = 1; break;
			}
			if (alpha_flg == 2)
			{
				c = 0x1000;
			}
			else if (alpha_flg == 1)
			{
				d = KEY_DIR_ANA_ALL;
			}
			else if (alpha_flg == 4)
			{
				c = 0x2000;
			}
			else if (alpha_flg == 5)
			{
				d = (int)app.draw_req_alpha;
			}
			this.SprReqSub((int)this.shared_data.all_img[(int)app.all_idx[ptn]], x, y, app.all_ptn[a], app.all_ptn[a + 1], 
				app.all_ptn[a + 2], app.all_ptn[a + 3], 0, 0, scalex, scaley, b, -1, c, d, 100);
			// The flag is cleared after each draw so it does not carry over to the next sprite
			// request.
			this.shared_data.sprite_hanten_flg = 0;
		}
		else if (app.img_type_tbl[(int)app.all_idx[ptn]] == 2)
		{
			this.drawTex3D_img(app, (int)app.all_idx[ptn], ptn, x, y, 0, alpha_flg, 100);
		}
	}

	/// <summary>
	/// Narrows the clip rectangle (cx, cy, cwh, cht) to the pattern's bounds at (x, y), then draws
	/// only that part. E.g. a pattern 32 wide at x 10, clipped from 0 with width 30, becomes cx 10,
	/// width 20.
	/// </summary>
	private void draw_ptn_clip(GameLib app, int ptn, int x, int y, int cx, int cy, int cwh, int cht)
	{
		int a = ptn * 4;
		if (cx < x)
		{
			cwh = cwh - (x - cx);
			cx = x;
		}
		if (cy < y)
		{
			cht = cht - (y - cy);
			cy = y;
		}
		if (cx + cwh > x + ((int)app.all_ptn[a + 2] & 65535))
		{
			cwh = cwh - ((cx + cwh) - (x + ((int)app.all_ptn[a + 2] & 65535)));
		}
		if (cy + cht > y + ((int)app.all_ptn[a + 3] & 65535))
		{
			cht = cht - ((cy + cht) - (y + ((int)app.all_ptn[a + 3] & 65535)));
		}
		if (app.img_type_tbl[(int)app.all_idx[ptn]] == 2)
		{
			this.drawTex3D_img_sub(app, (int)app.all_idx[ptn], ptn, x, y, 0, 0, 100, cx, cy, cwh, cht);
		}
		else
		{
			this.IdrawImageNumCut((int)app.all_idx[ptn], cx, cy, (int)app.all_ptn[a], (int)app.all_ptn[a + 1], cwh, cht);
		}
	}

	private void draw_ptn_center(GameLib app, int ptn, int x, int y)
	{
		int a = ptn * 4;
		// Shifts x left by half the pattern width, so x becomes the horizontal centre; y is
		// unchanged.
		x -= ((int)app.all_ptn[(a + 2)] & 65535) / 2;
		if ((int)app.img_type_tbl[((int)app.all_idx[ptn])] == 1)
		{
			this.draw_ptn(app, ptn, x, y);
		}
		else if ((int)app.img_type_tbl[((int)app.all_idx[ptn])] == 2)
		{
			this.drawTex3D_img(app, (int)app.all_idx[ptn], ptn, x, y, 0, 0, 100);
		}
	}

	/// <summary>
	/// Type 1 images are drawn uncut, ignoring flg and alpha. For type 2, flg values 1 to 64
	/// (powers of two) map to trans_mode 1..7, and trans_mode is reset to 0 after the draw.
	/// </summary>
	private void draw_ptn_trans(GameLib app, int ptn, int x, int y, int flg, int alpha)
	{
		if (app.img_type_tbl[(int)app.all_idx[ptn]] == 1)
		{
			int a = ptn * 4;
			this.IdrawImageNumCut((int)app.all_idx[ptn], x, y, (int)app.all_ptn[a], (int)app.all_ptn[a + 1], (int)app.all_ptn[a + 2], (int)app.all_ptn[a + 3]);
		}
		else if (app.img_type_tbl[(int)app.all_idx[ptn]] == 2)
		{
			switch (flg)
			{
				case 1: app.trans_mode = 1; break;
				case 2: app.trans_mode = 2; break;
				case 4: app.trans_mode = 3; break;
				case 8: app.trans_mode = 4; break;
				case 16: app.trans_mode = 5; break;
				case 32: app.trans_mode = 6; break;
				case 64: app.trans_mode = 7; break;
				default: app.trans_mode = (short)0; break;
			}
			this.drawTex3D_img(app, (int)app.all_idx[ptn], ptn, x, y, 0, alpha, 100);
			app.trans_mode = (short)0;
		}
	}

	private void draw_chr_delete(GameLib app, int ptn, int x, int y, int img, int scale, int y2, int c_sizY)
	{
		int b = ptn * 4;
		int c = (int)app.all_ptn[b + 3] & 0xFFFF;
		app.draw_chr_line = y2 + c_sizY;
		app.draw_chr_line = (int)app.draw_chr_line - c_sizY / 5 * (5 - (int)app.btldeathTime);
		if ((int)app.btldeathTime <= 0)
		{
			app.draw_chr_line = 0;
		}
		// The visible height is cut at the line. When nothing remains, no sprite is requested.
		if (y + c > (int)app.draw_chr_line)
		{
			c -= y + c - (int)app.draw_chr_line;
			if (c <= 0)
			{
				return;
			}
		}
		// A negative img falls back to the pattern's own image.
		if (img < 0)
		{
			img = (int)app.all_idx[ptn];
		}
		app.draw_tex_scale = scale;
		app.cut_cancel_flg = (sbyte)1;
		int d = 0;
		switch ((int)app.trans_mode)
		{
			case 5: this.shared_data.sprite_hanten_flg = 1; goto case 1;
			case 1: d = 90; break;
			case 6: this.shared_data.sprite_hanten_flg = 1; goto case 2;
			case 2: d = 180; break;
			case 7: this.shared_data.sprite_hanten_flg = 1; goto case 3;
			case 3: d = 270; break;
			case 4: this.shared_data.sprite_hanten_flg = 1; break;
		}
		// The height passed is doubled, then capped at the full pattern height.
		c *= 2;
		if (c > app.all_ptn[b + 3])
		{
			c = (int)app.all_ptn[b + 3];
		}
		this.set_tex_pofs(0.3F);
		this.SprReqSub((int)this.shared_data.all_img[img], x, y, app.all_ptn[b], app.all_ptn[b + 1], 
			app.all_ptn[b + 2], c, 0, 0, app.draw_tex_scale, app.draw_tex_scale, (int)d, -1, 0, 100, 100);

		this.set_tex_pofs(0F);
		this.shared_data.sprite_hanten_flg = 0;
		app.draw_tex_scale = (short)100;
	}

	private void draw_kage_delete(GameLib app, int x, int y, int c_sizY, int idx)
	{
	}

	/// <summary>
	/// Applies the same cut-off as draw_chr_delete to part sprites. For trans_mode 1, 3, 5 and 7
	/// (quarter turns), the cut uses the pattern width, since the axes are swapped.
	/// </summary>
	private void draw_parts_delete(GameLib app, int ptn, int x, int y, int y2, int c_sizY)
	{
		int a = ptn * 4;
		int b = (int)app.all_ptn[a + 3] & 0xFFFF;
		if (app.trans_mode == 1 || app.trans_mode == 3 || app.trans_mode == 5 || app.trans_mode == 7)
		{
			b = (int)app.all_ptn[a + 2] & 0xFFFF;
		}
		app.draw_chr_line = y2 + c_sizY;
		app.draw_chr_line = (int)app.draw_chr_line - c_sizY / 5 * (5 - (int)app.btldeathTime);
		if ((int)app.btldeathTime <= 0)
		{
			app.draw_chr_line = 0;
		}
		if (y + b > (int)app.draw_chr_line)
		{
			b -= y + b - (int)app.draw_chr_line;
			if (b <= 0)
			{
				return;
			}
		}
		int up;
		int c = (int)app.all_ptn[a + 2] & 0xFFFF;
		int d = (int)app.all_ptn[a + 3] & 0xFFFF;
		int e, f;
		int g = c;
		int h = d;
		e = x;
		f = y;
		// Negative positions shrink g or h and clamp x or y to 0. The sprite is still requested at
		// the original e, f.
		if (x < 0)
		{
			g = g + x;
			x = 0;
		}
		if (y < 0)
		{
			h = h + y; y = 0;
		}
		// For quarter-turn modes, the width and height are swapped.
		if (app.trans_mode == 1 || app.trans_mode == 3 || app.trans_mode == 5 || app.trans_mode == 7)
		{
			c = g;
			g = h;
			h = c;
		}
		int i = 0;
		switch ((int)app.trans_mode)
		{
			case 5: this.shared_data.sprite_hanten_flg = 1; goto case 1;
			case 1: i = 90; break;
			case 6: this.shared_data.sprite_hanten_flg = 1; goto case 2;
			case 2: i = 180; break;
			case 7: this.shared_data.sprite_hanten_flg = 1; goto case 3;
			case 3: i = 270; break;
			case 4: this.shared_data.sprite_hanten_flg = 1; break;
		}
		this.SprReqSub((int)this.shared_data.all_img[(int)app.all_idx[ptn]], e, f, app.all_ptn[a], 
			app.all_ptn[a + 1], g, b, 0, 0, 100, 100, i, -1, 0, 100, 100);
		this.shared_data.sprite_hanten_flg = 0;
		// Flushes the 3D draw queue right after this sprite.
		this.i3d_flush(app);
	}

	/// <summary>
	/// Draws pattern ptn from an explicit image slot instead of the one in all_idx.
	/// </summary>
	private void draw_ptn_img(GameLib app, int ptn, int x, int y, int img)
	{
		if (app.img_type_tbl[img] == 1)
		{
			int a = ptn * 4;
			this.IdrawImageNumCut(img, x, y, (int)app.all_ptn[a], (int)app.all_ptn[a + 1], (int)app.all_ptn[a + 2], (int)app.all_ptn[a + 3]);
		}
		else if (app.img_type_tbl[img] == 2)
		{
			this.drawTex3D_img(app, img, ptn, x, y, 0, 0, 100);
		}
	}

	/// <summary>
	/// Like draw_ptn_sub, but with an explicit image and a uniform scale. flg 2 and 4 set the same
	/// blend flags, and type 2 images receive flg as their mode.
	/// </summary>
	private void draw_ptn_img_scale(GameLib app, int ptn, int x, int y, int img, int scale, int flg)
	{
		int a, b;
		int c = 0;
		if (app.img_type_tbl[img] == 1)
		{
			a = ptn * 4;
			b = 0;
			switch ((int)app.trans_mode)
			{
				case 5: this.shared_data.sprite_hanten_flg = 1; goto case 1;
				case 1: b = 90; break;
				case 6: this.shared_data.sprite_hanten_flg = 1; goto case 2;
				case 2: b = 180; break;
				case 7: this.shared_data.sprite_hanten_flg = 1; goto case 3;
				case 3: b = 270; break;
				case 4: this.shared_data.sprite_hanten_flg = 1; break;
			}
			if (flg == 2)
			{
				c = 0x1000;
			}
			else if (flg == 4)
			{
				c = 0x2000;
			}
			this.SprReqSub(this.shared_data.all_img[img], x, y, app.all_ptn[a], app.all_ptn[a + 1], 
				app.all_ptn[a + 2], app.all_ptn[a + 3], 0, 0, scale, scale, b, -1, c, 100, 100);
			this.shared_data.sprite_hanten_flg = 0;
		}
		else if (app.img_type_tbl[img] == 2)
		{
			this.drawTex3D_img(app, img, ptn, x, y, 0, flg, scale);
		}
	}

	private void draw_kazu(GameLib app, int data, int zketa, int psX, int psY)
	{
		this.draw_kazu_img(app, data, zketa, psX, psY, 0, 0);
	}

	/// <summary>
	/// Draws data's digits right to left from psX, each as pattern f[col]+digit, moving left after
	/// each one. zketa is the minimum digit count, padded with zeros (e.g. 42 with zketa 4 draws 2,
	/// 4, 0, 0), and zero still draws one digit. With w_size 0, the scale and step come from row
	/// img_no of g; otherwise scalex/scaley and w_size are used. Pattern e is drawn left of the
	/// digits for negative data.
	/// </summary>
	private void draw_kazu_img_sub(GameLib app, int data, int zketa, int psX, int psY, int scalex, int scaley, int col, int img_no, int w_size)
	{
		int a, up;
		int b = 0;
		int c = KEY_SENSOR_INIT;
		int d = 0;
		int e = 11 + (int)col * KEY_DIR_1;
		int[] f = new int[] { 0, KEY_DIR_1, KEY_DIR_14, KEY_DIR_27, KEY_DIR_ANA_ALL3 };
		int[,] g = new int[3, 2] { { KEY_DIR_ANA_ALL, KEY_DIR_3 }, { KEY_DIR_28, KEY_DIR_1 }, { 100, KEY_DIR_16 } };
		// A non-default draw_req_alpha makes the table-sized draws use alpha mode 5, which reads
		// draw_req_alpha in draw_ptn_sub.
		if (app.draw_req_alpha != 100)
		{
			b = 5;
		}
		if (data < 0)
		{
			d = 1;
			data = -data;
		}
		do
		{
			a = data % 10;
			data /= 10;
			if (w_size == 0)
			{
				this.draw_ptn_sub(app, (int)(f[col] + a), psX, psY, g[(int)img_no, 0], g[(int)img_no, 0], (int)b);
				psX -= g[(int)img_no, 1];
			}
			else
			{
				this.draw_ptn_sub(app, (int)(f[col] + a), psX, psY, (int)scalex, (int)scaley, 0);
				psX -= (int)w_size;
			}
			if (zketa != 0)
			{
				zketa -= 1;
			}
		} while (data != 0 || zketa != 0);
		if (d != 0 && e >= 0)
		{
			this.draw_ptn_sub(app, (int)e, psX, psY, g[(int)img_no, 0], g[(int)img_no, 0], b);
		}
	}

	private void draw_kazu_img(GameLib app, int data, int zketa, int psX, int psY, int col, int img_no)
	{
		this.draw_kazu_img_sub(app, data, zketa, psX, psY, 100, 100, col, img_no, 0);
	}

	/// <summary>
	/// First moves psX so the digits centre on it. E.g. step 20, three digits, ofs_size 0: drawing
	/// starts at psX+10, and the digits span psX-30 to psX+30. ofs_size enlarges both the scale and
	/// the spacing. No sign is drawn.
	/// </summary>
	private void draw_btl_kazu_img(GameLib app, int data, int zketa, int psX, int psY, int col, int img_no, int ofs_size)
	{
		int a, up;
		int b = 7;
		int[] c = new int[] { KEY_DIR_1, KEY_DIR_27, 0, KEY_DIR_14 };
		int[,] d = new int[2, 2] { { 100, KEY_DIR_20 }, { 80, KEY_DIR_8 } };
		psX += ((int)d[img_no, 1] * (this.kazu_keta_get(app, data) - 1) >> 1) - ((int)d[img_no, 1] >> 1) - (int)ofs_size * (int)d[img_no, 1] / 2 + (int)ofs_size * (int)d[img_no, 1] / 2 * (this.kazu_keta_get(app, data) - 1);
		do
		{
			a = data % 10;
			data /= 10;
			this.draw_ptn_sub(app, (int)(c[(int)col] + a), (int)((int)psX), 
					(int)((int)psY), (int)(d[(int)img_no, 0] + (int)ofs_size), (int)(d[(int)img_no, 0] + (int)ofs_size), 0);
			psX -= (int)d[(int)img_no, 1] + (int)ofs_size * (int)d[(int)img_no, 1];
			if (zketa != 0)
			{
				zketa -= 1;
			}
		} while (data != 0 || zketa != 0);
	}

	/// <summary>
	/// Draws each digit as a string, stepping left by the width of "1" so the digits are evenly
	/// spaced. A '-' is placed to the left of the digits for negative data.
	/// </summary>
	private void draw_kazu_str(GameLib app, int data, int zketa, int psX, int psY)
	{
		string up;
		int a, b;
		int c = 0;
		if (data < 0)
		{
			c = 1;
			data = -data;
		}
		b = this.get_str_width("1");
		do
		{
			a = data % 10;
			data /= 10;
			this._drawString("" + a, psX, psY);
			psX -= (int)b;
			if (zketa != 0)
			{
				zketa -= 1;
			}
		} while (data != 0 || zketa != 0);
		if (c != 0)
		{
			this._drawString("-", psX, psY);
		}
	}
}
