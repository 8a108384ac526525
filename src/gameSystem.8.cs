public partial class gameSystem
{
    /// <summary>
    /// Draws str at (x, y + app.fonty) using bit flags in type. Bit 1 only sets bit 1 of the
    /// draw_flg passed to every j_drawString call. The other bits choose one style, checked in this
    /// order: 2 beats 4, and 4 beats 8. Bit 2 draws a double pass. Bit 4 draws an outline in
    /// app.huti_col. Bit 8 draws a drop shadow in app.shadow_col. With none of these bits, one
    /// plain pass is drawn.
    /// </summary>
    private void drawString_sub(gameSystem.GameLib app, string str, int x, int y, int type)
    {
        int draw_flg = 0;
        if ((type & 1) != 0)
        {
            draw_flg |= 1;
        }
        if ((type & 2) != 0)
        {
            // Two passes one pixel apart horizontally, both in the current colour, with no colour
            // change. Every pass here adds app.fonty to y, so y is above the font's drawing
            // origin.
            this.j_drawString(app, str, x, y + app.fonty, draw_flg);
            this.j_drawString(app, str, x + 1, y + app.fonty, draw_flg);
        }
        else
        {
            if ((type & 4) != 0)
            {
                this._setColor(app.huti_col);
                // When gameSystem.japan is true, four outline passes go 2 pixels left, up, right
                // and down. Otherwise three passes go 2 up, 1 right and 2 down, with no left pass.
                if (gameSystem.japan)
                {
                    this.j_drawString(app, str, x - 2, y + app.fonty, draw_flg);
                    this.j_drawString(app, str, x, y + app.fonty - 2, draw_flg);
                    this.j_drawString(app, str, x + 2, y + app.fonty, draw_flg);
                    this.j_drawString(app, str, x, y + app.fonty + 2, draw_flg);
                }
                else
                {
                    this.j_drawString(app, str, x, y + app.fonty - 2, draw_flg);
                    this.j_drawString(app, str, x + 1, y + app.fonty, draw_flg);
                    this.j_drawString(app, str, x, y + app.fonty + 2, draw_flg);
                }
                this.__setColor(app, this.shared_data.now_col);
                this.j_drawString(app, str, x, y + app.fonty, draw_flg);
            }
            else
            {
                if ((type & 8) != 0)
                {
                    // The shadow goes one pixel right and one down, drawn before the main text so
                    // the text covers it. The colour is then restored from shared_data.now_col, as
                    // in the outline branch.
                    this._setColor(app.shadow_col);
                    this.j_drawString(app, str, x + 1, y + 1 + app.fonty, draw_flg);
                    this.__setColor(app, this.shared_data.now_col);
                    this.j_drawString(app, str, x, y + app.fonty, draw_flg);
                }
                else
                {
                    this.j_drawString(app, str, x, y + app.fonty, draw_flg);
                }
            }
        }
    }

    /// <summary>
    /// Copies one map_cel_size square tile from a tile sheet that is map_cel_line_x tiles wide into
    /// shared_data.map_write_texture. An idx of 256 or more draws nothing.
    /// </summary>
    private void drawImageNum(gameSystem.GameLib app, int idx, int x, int y)
    {
        if (idx >= 256)
        {
            return;
        }
        // % and * share precedence, so this is (idx % map_cel_line_x) * map_cel_size. For example,
        // with 16 tiles per row and 32-pixel tiles, idx 35 gives src_x = 3*32 = 96 and src_y =
        // 2*32 = 64.
        int src_x = idx % app.map_cel_line_x * app.map_cel_size;
        int src_y = idx / app.map_cel_line_x * app.map_cel_size;
        this.drawAtPointMapBuff_Write(this.shared_data.map_write_texture, x, y, src_x, src_y, app.map_cel_size, app.map_cel_size, 1);
    }

    private void _drawImageNum(gameSystem.GameLib app, int idx, int x, int y)
    {
        this.java__drawImageNum(idx, x, y);
    }

    /// <summary>
    /// Fills an ellipse centred on (x, y) as a round rectangle whose corner arcs span the whole
    /// box. For example, centre (100,50) with rx 10 and ry 5 gives the box (90,45,20,10) with arcs
    /// of 20 by 10.
    /// </summary>
    private void fillCircle(gameSystem.GameLib app, int x, int y, int rx, int ry)
    {
        this.fillRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
    }

    private void drawCircle(gameSystem.GameLib app, int x, int y, int rx, int ry)
    {
        this.drawRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
    }

    /// <summary>
    /// Fills a vertical gradient from col at the top to col2 at the bottom, in horizontal bands.
    /// Both colours are packed as 0xRRGGBB. dankai is the number of bands and must be non-zero, or
    /// the division throws.
    /// </summary>
    private void fillRectGradationY(gameSystem.GameLib app, int x1, int y1, int sx, int sy, int col, int col2, int dankai)
    {
        int end_y = y1 + sy;
        // Band height is sy/dankai, kept at 1 or more so the loop always advances. For example, sy
        // 100 with dankai 200 gives step 0, raised to 1.
        int step = sy / dankai;
        if (step < 1)
        {
            step = 1;
        }
        int r1 = col >> 16 & 255;
        int g1 = col >> 8 & 255;
        int b1 = col & 255;
        int r2 = col2 >> 16 & 255;
        int g2 = col2 >> 8 & 255;
        int b2 = col2 & 255;
        int pos = 0;
        while (y1 < end_y - step)
        {
            // Each channel is interpolated by pos/(sy-1), where pos is the band's offset from the
            // top. For example, from black to 0xFF0000 with sy 101, the band at pos 50 gets red
            // 255*50/100 = 127. Integer division truncates each channel before it is shifted back
            // into place.
            int color = (r1 + (r2 - r1) * pos / (sy - 1) << 16) + (g1 + (g2 - g1) * pos / (sy - 1) << 8) + (b1 + (b2 - b1) * pos / (sy - 1));
            this.__setColor(app, color);
            this._fillRect(x1, y1, sx, step);
            y1 += step;
            pos += step;
        }
    }

    /// <summary>
    /// Maps shared_data.alpha_mode to the drawing flag: mode 0 gives flg 1, mode 1 gives flg 2, and
    /// any other value gives flg 3. The other *Half methods in this file use the same mapping.
    /// </summary>
    private void fillRectHalf(gameSystem.GameLib app, int x, int y, int z, int wh, int ht, int color)
    {
        if (this.shared_data.alpha_mode == 0)
        {
            this.fillRectPoly(x, y, z, wh, ht, color, 1);
        }
        else
        {
            if (this.shared_data.alpha_mode == 1)
            {
                this.fillRectPoly(x, y, z, wh, ht, color, 2);
            }
            else
            {
                this.fillRectPoly(x, y, z, wh, ht, color, 3);
            }
        }
    }

    private void fillRectHalfAng(gameSystem.GameLib app, int x, int y, int z, int wh, int ht, int color, int ang)
    {
        if (this.shared_data.alpha_mode == 0)
        {
            this.fillRectPolyAng(x, y, z, wh, ht, color, 1, ang);
        }
        else
        {
            if (this.shared_data.alpha_mode == 1)
            {
                this.fillRectPolyAng(x, y, z, wh, ht, color, 2, ang);
            }
            else
            {
                this.fillRectPolyAng(x, y, z, wh, ht, color, 3, ang);
            }
        }
    }

    /// <summary>
    /// drawPoly_col takes a colour table, so the single colour is wrapped in a one-element array. z
    /// is accepted but not passed on.
    /// </summary>
    private void fillRectPoly(int x, int y, int z, int wh, int ht, int color, int flg)
    {
        int[] col_tbl = new int[]
		{
			color
		};
        this.drawPoly_col(x, y, wh, ht, 0, col_tbl, col_tbl.Length, flg);
    }

    /// <summary>
    /// Chooses the flag for a flat triangle from alpha_mode, using the same 0→1, 1→2, else→3
    /// mapping as fillRectHalf.
    /// </summary>
    private void fillTriangleHalf(gameSystem.GameLib app, int x1, int y1, int x2, int y2, int x3, int y3, int z, int color)
    {
        if (this.shared_data.alpha_mode == 0)
        {
            this.fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 1);
        }
        else
        {
            if (this.shared_data.alpha_mode == 1)
            {
                this.fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 2);
            }
            else
            {
                this.fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 3);
            }
        }
    }

    /// <summary>
    /// Packs the three vertices as flat x,y pairs (six ints) with a one-element colour table for
    /// drawTriangle_col. z is not passed on.
    /// </summary>
    private void fillTrianglePoly(int x1, int y1, int x2, int y2, int x3, int y3, int z, int color, int flg)
    {
        int[] col_tbl = new int[]
		{
			color
		};
        int[] pos_tbl = new int[]
		{
			x1,
			y1,
			x2,
			y2,
			x3,
			y3
		};
        this.drawTriangle_col(pos_tbl, pos_tbl.Length, 0, col_tbl, col_tbl.Length, flg);
    }

    /// <summary>
    /// Looks up the texture that holds image img_idx through app.all_idx, then draws the image's
    /// stored pattern rectangle.
    /// </summary>
    private void drawTex3D(gameSystem.GameLib app, int img_idx, int x, int y, int z, int alpha_flg, int size)
    {
        this.drawTex3D_img(app, app.all_idx[img_idx], img_idx, x, y, z, alpha_flg, size);
    }

    private void drawTex3D_img(gameSystem.GameLib app, int tex_idx, int img_idx, int x, int y, int z, int alpha_flg, int size)
    {
        this.drawTex3D_img_sub(app, tex_idx, img_idx, x, y, z, alpha_flg, size, 0, 0, 0, 0);
    }

    /// <summary>
    /// Each image has four consecutive all_ptn entries starting at img_idx*4: source x, source y,
    /// width and height. Each is masked to its low 16 bits. The draw is skipped for a negative
    /// tex_idx or a texture whose texture_load_flg is false. The draw is always followed by
    /// i3d_flush.
    /// </summary>
    private void drawTex3D_img_sub(gameSystem.GameLib app, int tex_idx, int img_idx, int x, int y, int z, int alpha_flg, int size, int cx, int cy, int cw, int ch)
    {
        int ptn_idx = img_idx * 4;
        if (tex_idx < 0 || !app.texture_load_flg[tex_idx])
        {
            return;
        }
        this.drawTex_base(app, tex_idx, x, y, z, alpha_flg, (int)app.all_ptn[ptn_idx] & 65535, (int)app.all_ptn[ptn_idx + 1] & 65535, (int)app.all_ptn[ptn_idx + 2] & 65535, (int)app.all_ptn[ptn_idx + 3] & 65535, size);
        this.i3d_flush(app);
    }

    /// <summary>
    /// Draws a whole texture at the global app.draw_tex_scale, at depth 0. With center_flg set, (x,
    /// y) becomes the centre: a 64x32 texture at (100,100) is drawn from (68,84). A clip_flg of 2
    /// skips the i3d_flush after drawing.
    /// </summary>
    private void drawTex(gameSystem.GameLib app, int tex_idx, int x, int y, int alpha_flg, int center_flg, int clip_flg)
    {
        if (tex_idx < 0 || !app.texture_load_flg[tex_idx])
        {
            return;
        }
        int tex_wh = app._tex_size[tex_idx][0];
        int tex_ht = app._tex_size[tex_idx][1];
        if (center_flg != 0)
        {
            x -= tex_wh / 2;
            y -= tex_ht / 2;
        }
        this.drawTex_base(app, tex_idx, x, y, 0, alpha_flg, 0, 0, tex_wh, tex_ht, app.draw_tex_scale);
        if (clip_flg == 2)
        {
            return;
        }
        this.i3d_flush(app);
    }

    /// <summary>
    /// cut_tbl holds the source rectangle as {x, y, width, height}. Centring uses the cut size
    /// rather than the texture size. The scale is fixed at 100 instead of app.draw_tex_scale.
    /// </summary>
    private void drawTex_cut(gameSystem.GameLib app, int tex_idx, int x, int y, int alpha_flg, int center_flg, int clip_flg, int[] cut_tbl)
    {
        if (tex_idx < 0 || !app.texture_load_flg[tex_idx])
        {
            return;
        }
        if (center_flg != 0)
        {
            x -= cut_tbl[2] / 2;
            y -= cut_tbl[3] / 2;
        }
        this.drawTex_base(app, tex_idx, x, y, 0, alpha_flg, cut_tbl[0], cut_tbl[1], cut_tbl[2], cut_tbl[3], 100);
        this.i3d_flush(app);
    }

    private void drawTex_base(gameSystem.GameLib app, int tex_idx, int x, int y, int z, int alpha_flg, int cut_x, int cut_y, int cut_wh, int cut_ht, int size)
    {
    }

    /// <summary>
    /// Uses the plain polygon path only when there is no angle and hanten is 0. Any non-zero ang or
    /// hanten takes the angled variant, which receives both values. Inside either path, the flag
    /// comes from alpha_mode as in fillRectHalf.
    /// </summary>
    private void drawTexHalf(gameSystem.GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int ang, int hanten)
    {
        if (ang == 0 && hanten == 0)
        {
            if (this.shared_data.alpha_mode == 0)
            {
                this.drawTexPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 1);
            }
            else
            {
                if (this.shared_data.alpha_mode == 1)
                {
                    this.drawTexPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 2);
                }
                else
                {
                    this.drawTexPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 3);
                }
            }
        }
        else
        {
            if (this.shared_data.alpha_mode == 0)
            {
                this.drawTexPolyAng(app, tex, x, y, z, w, h, tx, ty, tw, th, 1, ang, hanten);
            }
            else
            {
                if (this.shared_data.alpha_mode == 1)
                {
                    this.drawTexPolyAng(app, tex, x, y, z, w, h, tx, ty, tw, th, 2, ang, hanten);
                }
                else
                {
                    this.drawTexPolyAng(app, tex, x, y, z, w, h, tx, ty, tw, th, 3, ang, hanten);
                }
            }
        }
    }

    /// <summary>
    /// Same alpha_mode to flag mapping as fillRectHalf, applied to drawTexNorPoly.
    /// </summary>
    private void drawTexNorHalf(gameSystem.GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th)
    {
        if (this.shared_data.alpha_mode == 0)
        {
            this.drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 1);
        }
        else
        {
            if (this.shared_data.alpha_mode == 1)
            {
                this.drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 2);
            }
            else
            {
                this.drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 3);
            }
        }
    }

    private void drawTexPoly(gameSystem.GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int flg)
    {
    }

    private void drawTexPolyAng(gameSystem.GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int flg, int ang, int hanten)
    {
    }

    private void drawTexNorPoly(gameSystem.GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int flg)
    {
    }

    /// <summary>
    /// Outlines a rectangle. A zero ang draws axis-aligned edges, and any other value takes the
    /// rotated path. The flag comes from alpha_mode as in fillRectHalf.
    /// </summary>
    private void drawRectHalf(gameSystem.GameLib app, int x, int y, int z, int w, int h, int color, int ang)
    {
        if (ang == 0)
        {
            if (this.shared_data.alpha_mode == 0)
            {
                this.drawRectPoly(app, x, y, z, w, h, color, 1);
            }
            else
            {
                if (this.shared_data.alpha_mode == 1)
                {
                    this.drawRectPoly(app, x, y, z, w, h, color, 2);
                }
                else
                {
                    this.drawRectPoly(app, x, y, z, w, h, color, 3);
                }
            }
        }
        else
        {
            if (this.shared_data.alpha_mode == 0)
            {
                this.drawRectPolyAng(app, x, y, z, w, h, color, 1, ang);
            }
            else
            {
                if (this.shared_data.alpha_mode == 1)
                {
                    this.drawRectPolyAng(app, x, y, z, w, h, color, 2, ang);
                }
                else
                {
                    this.drawRectPolyAng(app, x, y, z, w, h, color, 3, ang);
                }
            }
        }
    }

    /// <summary>
    /// Four edges walked from (x, y) through (x+w, y) and (x+w, y+h), so this rectangle extends
    /// toward larger y.
    /// </summary>
    private void drawRectPoly(gameSystem.GameLib app, int x, int y, int z, int w, int h, int color, int flg)
    {
        this.drawLinePoly(x, y, x + w, y, z, color, flg);
        this.drawLinePoly(x + w, y, x + w, y + h, z, color, flg);
        this.drawLinePoly(x + w, y + h, x, y + h, z, color, flg);
        this.drawLinePoly(x, y + h, x, y, z, color, flg);
    }

    /// <summary>
    /// Unlike drawRectPoly, these corners extend toward smaller y (y - h), and rotation is about (x
    /// + w/2, y - h/2). Corners are stored as four x,y pairs in drawing order.
    /// </summary>
    private void drawRectPolyAng(gameSystem.GameLib app, int x, int y, int z, int w, int h, int color, int flg, int ang)
    {
        int[] pos_tbl = new int[]
		{
			x,
			y,
			x + w,
			y,
			x + w,
			y - h,
			x,
			y - h
		};
        if (ang != 0)
        {
            // The angle is negated, then brought into 0..359: repeated subtraction here, repeated
            // addition below. For example, 30 becomes -30 and then 330, and -400 becomes 400 and
            // then 40.
            for (ang *= -1; ang >= 360; ang -= 360)
            {
            }
            while (ang < 0)
            {
                ang += 360;
            }
            // app.e_pos is a shared two-element scratch pair that spr_rotate2 reads and
            // overwrites. Each corner is copied in, rotated and copied back out, so e_pos holds
            // the last corner afterwards.
            app.e_pos[0] = pos_tbl[0];
            app.e_pos[1] = pos_tbl[1];
            this.spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
            pos_tbl[0] = app.e_pos[0];
            pos_tbl[1] = app.e_pos[1];
            app.e_pos[0] = pos_tbl[2];
            app.e_pos[1] = pos_tbl[3];
            this.spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
            pos_tbl[2] = app.e_pos[0];
            pos_tbl[3] = app.e_pos[1];
            app.e_pos[0] = pos_tbl[4];
            app.e_pos[1] = pos_tbl[5];
            this.spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
            pos_tbl[4] = app.e_pos[0];
            pos_tbl[5] = app.e_pos[1];
            app.e_pos[0] = pos_tbl[6];
            app.e_pos[1] = pos_tbl[7];
            this.spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
            pos_tbl[6] = app.e_pos[0];
            pos_tbl[7] = app.e_pos[1];
        }
        this.drawLinePoly(pos_tbl[0], pos_tbl[1], pos_tbl[2], pos_tbl[3], z, color, flg);
        this.drawLinePoly(pos_tbl[2], pos_tbl[3], pos_tbl[4], pos_tbl[5], z, color, flg);
        this.drawLinePoly(pos_tbl[4], pos_tbl[5], pos_tbl[6], pos_tbl[7], z, color, flg);
        this.drawLinePoly(pos_tbl[6], pos_tbl[7], pos_tbl[0], pos_tbl[1], z, color, flg);
    }

    /// <summary>
    /// Chooses the line flag from alpha_mode, as in fillRectHalf.
    /// </summary>
    private void drawLineHalf(gameSystem.GameLib app, int x, int y, int x2, int y2, int z, int color)
    {
        if (this.shared_data.alpha_mode == 0)
        {
            this.drawLinePoly(x, y, x2, y2, z, color, 1);
        }
        else
        {
            if (this.shared_data.alpha_mode == 1)
            {
                this.drawLinePoly(x, y, x2, y2, z, color, 2);
            }
            else
            {
                this.drawLinePoly(x, y, x2, y2, z, color, 3);
            }
        }
    }

    /// <summary>
    /// Sets the colour from the 0xRRGGBB value, passing 0 as setColor's fourth argument, then draws
    /// a single line. z and flg are accepted but not used.
    /// </summary>
    private void drawLinePoly(int x, int y, int x2, int y2, int z, int color, int flg)
    {
        this.setColor(color >> 16 & 255, color >> 8 & 255, color & 255, 0);
        this._drawLine(x, y, x2, y2);
    }

    /// <summary>
    /// Chooses the flag for an elliptical arc outline from alpha_mode, as in fillRectHalf.
    /// </summary>
    private void drawCircleHalf(gameSystem.GameLib app, int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
    {
        if (this.shared_data.alpha_mode == 0)
        {
            this.drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
        }
        else
        {
            if (this.shared_data.alpha_mode == 1)
            {
                this.drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
            }
            else
            {
                this.drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 3);
            }
        }
    }

    /// <summary>
    /// Draws the arc as straight segments 18 angle units apart. cos_get and sin_get results are
    /// scaled by the radius and divided by 65536, in long arithmetic to avoid int overflow. The
    /// loop includes angle_max, and each segment ends at i+18, so the last one can pass angle_max.
    /// For example, 180..269 draws 180→198 through 252→270.
    /// </summary>
    private void drawCirclePoly(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max, int flg)
    {
        for (int i = fast_angle; i <= angle_max; i += 18)
        {
            int next_ang = i + 18;
            int x = (int)(this.cos_get(i) * (long)rx / 65536L);
            int y = (int)(this.sin_get(i) * (long)ry / 65536L);
            int x2 = (int)(this.cos_get(next_ang) * (long)rx / 65536L);
            int y2 = (int)(this.sin_get(next_ang) * (long)ry / 65536L);
            this.drawLinePoly(x + cen_x, y + cen_y, x2 + cen_x, y2 + cen_y, z, color, flg);
        }
    }

    /// <summary>
    /// Chooses the flag for a filled sector from alpha_mode, as in fillRectHalf.
    /// </summary>
    private void fillCircleHalf(gameSystem.GameLib app, int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
    {
        if (this.shared_data.alpha_mode == 0)
        {
            this.fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
        }
        else
        {
            if (this.shared_data.alpha_mode == 1)
            {
                this.fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
            }
            else
            {
                this.fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 3);
            }
        }
    }

    /// <summary>
    /// Fills the sector as a fan of triangles, each joining two neighbouring rim points to the
    /// centre. It uses the same 18-unit stepping and end overshoot as drawCirclePoly.
    /// </summary>
    private void fillCirclePoly(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max, int flg)
    {
        for (int i = fast_angle; i <= angle_max; i += 18)
        {
            int next_ang = i + 18;
            int x = (int)(this.cos_get(i) * (long)rx / 65536L);
            int y = (int)(this.sin_get(i) * (long)ry / 65536L);
            int x2 = (int)(this.cos_get(next_ang) * (long)rx / 65536L);
            int y2 = (int)(this.sin_get(next_ang) * (long)ry / 65536L);
            this.fillTrianglePoly(x + cen_x, y + cen_y, x2 + cen_x, y2 + cen_y, cen_x, cen_y, z, color, flg);
        }
    }

    /// <summary>
    /// Fills a sector as 20 wedges whose colour goes from col toward col2, with both colours packed
    /// as 0xRRGGBB. Both angles are shifted by -90 before use. An empty or reversed range returns
    /// without drawing. For example, 0..360 becomes -90..270 with a step of 18.
    /// </summary>
    private void fillCirclePoly2(int rx, int ry, int cen_x, int cen_y, int z, int col, int col2, float fast_angle, float angle_max, int flg)
    {
        int r1 = col >> 16 & 255;
        int g1 = col >> 8 & 255;
        int b1 = col & 255;
        int r2 = col2 >> 16 & 255;
        int g2 = col2 >> 8 & 255;
        int b2 = col2 & 255;
        fast_angle -= 90f;
        angle_max -= 90f;
        float step = (angle_max - fast_angle) / 20f;
        if (step <= 0f)
        {
            return;
        }
        int cnt = 0;
        for (float ang = fast_angle; ang <= angle_max; ang += step)
        {
            float next_ang = ang + step;
            // The float loop can run one extra time because of rounding. The end angle is clamped,
            // so that pass gives at most a zero-width wedge. Angles are truncated to int before
            // the sin and cos lookups.
            if (next_ang > angle_max)
            {
                next_ang = angle_max;
            }
            // Wedge cnt gets cnt/20 of the way from col to col2. The first wedge uses col exactly,
            // and col2 is reached only if a 21st pass happens.
            int color = (r1 + (r2 - r1) * cnt / 20 << 16) + (g1 + (g2 - g1) * cnt / 20 << 8) + (b1 + (b2 - b1) * cnt / 20);
            int x1 = (int)(this.cos_get((int)ang) * (long)rx / 65536L);
            int y1 = (int)(this.sin_get((int)ang) * (long)ry / 65536L);
            int x2 = (int)(this.cos_get((int)next_ang) * (long)rx / 65536L);
            int y2 = (int)(this.sin_get((int)next_ang) * (long)ry / 65536L);
            this.fillTrianglePoly(x1 + cen_x, y1 + cen_y, x2 + cen_x, y2 + cen_y, cen_x, cen_y, z, color, flg);
            cnt++;
        }
    }

    /// <summary>
    /// Fills a rounded rectangle as three strips plus four quarter-ellipse fans. Corner sizes are
    /// first clamped to the box. For example, w 100, h 60 and rw = rh = 20 give a top strip at x+10
    /// that is 80 wide and 10 high, a full-width middle from y+10 that is 40 high, and a bottom
    /// strip from y+50.
    /// </summary>
    private void fillRoundRectPoly(gameSystem.GameLib app, int w, int h, int rw, int rh, int x, int y, int z, int color, int flg)
    {
        if (rw > w)
        {
            rw = w;
        }
        if (rh > h)
        {
            rh = h;
        }
        int half_rw = rw / 2;
        int half_rh = rh / 2;
        this.fillRectPoly(x + half_rw, y, z, w - rw, half_rh, color, flg);
        this.fillRectPoly(x, y + half_rh, z, w, h - rh, color, flg);
        this.fillRectPoly(x + half_rw, y + h - half_rh, z, w - rw, half_rh, color, flg);
        // Each 90-unit range matches its corner: 180–269 top-left, 270–359 top-right, 0–89
        // bottom-right, 90–179 bottom-left. fillCirclePoly's overshoot completes each quarter to
        // the next multiple of 90. The bottom corner centres sit one pixel higher than the strip
        // edge.
        this.fillCirclePoly(half_rw, half_rh, x + half_rw, y + half_rh, z, color, 180, 269, flg);
        this.fillCirclePoly(half_rw, half_rh, x + w - half_rw, y + half_rh, z, color, 270, 359, flg);
        this.fillCirclePoly(half_rw, half_rh, x + w - half_rw, y + h - half_rh - 1, z, color, 0, 89, flg);
        this.fillCirclePoly(half_rw, half_rh, x + half_rw, y + h - half_rh - 1, z, color, 90, 179, flg);
    }

    private void i3d_flush(gameSystem.GameLib app)
    {
    }

    /// <summary>
    /// Always use this to set a text colour. It records the colour in shared_data.now_col, which
    /// drawString_sub restores after outline and shadow passes.
    /// </summary>
    private void __setColor(gameSystem.GameLib app, int col)
    {
        this._setColor(col);
        this.shared_data.now_col = col;
    }

    /// <summary>
    /// Stores the outline colour that drawString_sub uses for bit 4. It takes effect at the next
    /// outlined draw.
    /// </summary>
    private void setHutiColor(gameSystem.GameLib app, int col)
    {
        app.huti_col = col;
    }

    /// <summary>
    /// Stores the colour that drawString_sub uses for the bit 8 drop shadow.
    /// </summary>
    private void setShadowColor(gameSystem.GameLib app, int col)
    {
        app.shadow_col = col;
    }

    /// <summary>
    /// Fills a top-to-bottom gradient by joining rows into runs and emitting one fillRect per run
    /// instead of one per row. h must be above 1, since each channel divides by h-1.
    /// </summary>
    private void gradation(gameSystem.GameLib app, int x, int y, int w, int h, int col, int col2)
    {
        int r1 = col >> 16 & 255;
        int g1 = col >> 8 & 255;
        int b1 = col & 255;
        int r2 = col2 >> 16 & 255;
        int g2 = col2 >> 8 & 255;
        int b2 = col2 & 255;
        int old_col = -1;
        int start = 0;
        int len = 0;
        int cnt = 0;
        int r = 0;
        int g = 0;
        int b = 0;
        for (int i = 0; i < h; i++)
        {
            r = r1 + (r2 - r1) * i / (h - 1);
            g = g1 + (g2 - g1) * i / (h - 1);
            b = b1 + (b2 - b1) * i / (h - 1);
            len++;
            // A run ends only on every second colour change: cnt goes 0→1 on one change and
            // flushes on the next. A flush paints start..i inclusive in the earlier colour. For
            // example, with h 4 and blue going 0..3, the rows come out as 0–1 in blue 0 and 2–3 in
            // blue 2.
            if (old_col != (r << 16) + (g << 8) + b)
            {
                if (cnt >= 1)
                {
                    if (old_col != -1)
                    {
                        this.__setColor(app, old_col);
                        this._fillRect(x, y + start, w, len);
                    }
                    else
                    {
                        this.__setColor(app, (r << 16) + (g << 8) + b);
                        this._drawLine(x, y, x + w - 1, y);
                    }
                    start = i + 1;
                    len = 0;
                    cnt = 0;
                }
                else
                {
                    cnt++;
                }
                old_col = (r << 16) + (g << 8) + b;
            }
        }
        // Any rows not yet painted get the last interpolated colour.
        if (len != 0)
        {
            this.__setColor(app, (r << 16) + (g << 8) + b);
            this._fillRect(x, y + start, w, len);
        }
    }

    /// <summary>
    /// Same run-merging as gradation, but across columns from left to right. w must be above 1.
    /// </summary>
    private void gradationV(gameSystem.GameLib app, int x, int y, int w, int h, int col, int col2)
    {
        int r1 = col >> 16 & 255;
        int g1 = col >> 8 & 255;
        int b1 = col & 255;
        int r2 = col2 >> 16 & 255;
        int g2 = col2 >> 8 & 255;
        int b2 = col2 & 255;
        int old_col = -1;
        int start = 0;
        int len = 0;
        int cnt = 0;
        int r = 0;
        int g = 0;
        int b = 0;
        for (int i = 0; i < w; i++)
        {
            r = r1 + (r2 - r1) * i / (w - 1);
            g = g1 + (g2 - g1) * i / (w - 1);
            b = b1 + (b2 - b1) * i / (w - 1);
            len++;
            if (old_col != (r << 16) + (g << 8) + b)
            {
                if (cnt >= 1)
                {
                    if (old_col != -1)
                    {
                        this.__setColor(app, old_col);
                        this._fillRect(x + start, y, len, h);
                    }
                    else
                    {
                        this.__setColor(app, (r << 16) + (g << 8) + b);
                        this._drawLine(x, y, x, y + h - 1);
                    }
                    start = i + 1;
                    len = 0;
                    cnt = 0;
                }
                else
                {
                    cnt++;
                }
                old_col = (r << 16) + (g << 8) + b;
            }
        }
        if (len != 0)
        {
            this.__setColor(app, (r << 16) + (g << 8) + b);
            this._fillRect(x + start, y, len, h);
        }
    }

    /// <summary>
    /// Draws a key button at the fixed size 252x84 with an explicit selected state.
    /// </summary>
    private void draw_ptn_key2(gameSystem.GameLib app, string str, int x, int y, int key, int idx, int csr, int sel)
    {
        this.draw_ptn_key_sub(app, str, x, y, 252, 84, key, idx, csr, sel);
    }

    /// <summary>
    /// Same as draw_ptn_key2 with sel 0, so the button is never drawn selected.
    /// </summary>
    private void draw_ptn_key(gameSystem.GameLib app, string str, int x, int y, int key, int idx, int csr)
    {
        this.draw_ptn_key_sub(app, str, x, y, 252, 84, key, idx, csr, 0);
    }

    /// <summary>
    /// Draws a button frame, its centred label, and a touch/key area of the same size. The frame
    /// always has flag 1. Flag 16384 is added when csr equals idx and sys_save[31] is non-zero.
    /// Flag 32768 is added when sel is set, and the colour then changes from 0xFFFFFF to 0xB4B4B4.
    /// </summary>
    private void draw_ptn_key_sub(gameSystem.GameLib app, string str, int x, int y, int w, int h, int key, int idx, int csr, int sel)
    {
        int col_par = 100;
        this.__setColor(app, 16777215);
        if (this.icade_active && csr == idx && app.sys_save[31] != 0)
        {
            col_par = this.icade_col_par_get();
        }
        int win_flg = 1;
        if (csr == idx && app.sys_save[31] != 0)
        {
            win_flg |= 16384;
        }
        if (sel != 0)
        {
            win_flg |= 32768;
            this.__setColor(app, 11842740);
        }
        this.window_draw3(app, x, y, w, h, win_flg);
        // The label is drawn at font size 34, 18 pixels below the top. The font then goes back to
        // size 22, the size refarsiaCanvas sets as the default.
        this.setFont(0, 34);
        this.drawStringCenter(str, x + w / 2, y + 16 + 2);
        this.setFont(0, 22);
        // Tags the next key request with idx, then registers the button's full rectangle as its
        // area.
        this.sys_key_req_num_tag(idx, 1);
        this.sys_key_req(key, x, y, w, h, 1, 2);
    }

    /// <summary>
    /// Resets the app object and this instance to their start-up state. This covers memory, input,
    /// timing, the random state, font settings, the 256-entry sys_save table with its defaults,
    /// image slots, shadows, player names, platform paths and sub-systems. Setting _init_flg to 1
    /// partway through releases paint from its early return.
    /// </summary>
    public void refarsiaCanvas(gameSystem.GameLib app)
    {
        app.init_flg = 0;
        this.app_mem_init(app);
        this.gctrl_mem_init(app);
        app.offWidth = app._offwidth;
        app.offHeight = app._offheight;
        app.sftKeyChg = -1;
        app.sftKeyNum = 0;
        this._setSoftLabel(app, 0, string.Empty);
        app.sftKeyChg2 = -1;
        app.sftKeyNum2 = 0;
        this._setSoftLabel(app, 1, string.Empty);
        // Chained assignment sets all six input fields to 0L in one statement.
        app.joy = (app.joyTrg = (app.joyOld = (app.joyCnt = (app.joy_wait = (app.joy_mem = 0L)))));
        app.key_stat = 0;
        // The random state is reset to fixed values, so every reset starts from the same state.
        app.srnd_num = 13L;
        app.srnd_x = 123456789L;
        app.srnd_y = 362436069L;
        app.srnd_z = 521288629L;
        app.srnd_w = 88675123L;
        app.sysTim = 0;
        app.gamPha = 0;
        app.gamMod = 0;
        app.errNum = 0;
        app.datIni = 0;
        app.fonty = 0;
        app.fontHeight = 15;
        app.get_res_mode = 0;
        app.get_res_mode_idx = 0;
        this.setHutiColor(app, 0);
        this.setFont(0, 22);
        app.scrn_width = app.width;
        app.scrn_height = app.height;
        app.trans_mode = 0;
        app.nearest_mode = 0;
        app.color_kye_mode = 1;
        app.sync_time = 90;
        app.cut_cancel_flg = 0;
        int img_no = 0;
        while (img_no < 60)
        {
            app.img_type_tbl[img_no] = 0;
            img_no++;
        }
        app.intFlg = (app._intEve = false);
        int i;
        // All 256 sys_save entries are cleared first. The non-zero defaults below are then written
        // over them, so any entry not listed stays 0.
        for (i = 0; i < 256; i++)
        {
            app.sys_save[i] = 0;
        }
        app.sys_save[2] = 50;
        app.sys_save[26] = 50;
        app.sys_save[27] = 75;
        app.sys_save[4] = 0;
        app.sys_save[3] = 1;
        app.sys_save[6] = 1;
        app.sys_save[19] = 0;
        app.sys_save[20] = 0;
        app.sys_save[21] = 1;
        app.sys_save[22] = 1;
        app.sys_save[23] = 0;
        app.sys_save[24] = 0;
        app.sys_save[25] = 1;
        app.sys_save[29] = 1;
        app.sys_save[37] = 1;
        this.icade_btn_data_init();
        app._init_flg = 1;
        app.item_chk_cnt = 1;
        app.map_reload_flg = 0;
        app.draw_tex_scale = 100;
        app.enco_chk_flg = 0;
        app.keep_data_chk_start = 0;
        app.gage_disp_flg = 0;
        app.map_op_del_flg = false;
        app.gamPhaMem = 0;
        app.btl_voi_road_idx = 0;
        app.draw_req_alpha = 100;
        // Marks all 256 image slots as empty (-1) with load type 0.
        for (i = 0; i < 256; i++)
        {
            this.shared_data.all_img[i] = -1;
            this.img_load_type[i] = 0;
        }
        this.font_init();
        app.shadow_use_flg = true;
        // When hard_shadow_chk returns 0, real-time shadows are turned off on the scene light and
        // shadow_use_flg is cleared. The scene must contain an active object named exactly
        // "Directional light", because GameObject.Find returns null otherwise.
        if (this.hard_shadow_chk() == 0)
        {
            UnityEngine.GameObject light_obj = UnityEngine.GameObject.Find("Directional light");
            UnityEngine.Light dir_light = light_obj.GetComponent<UnityEngine.Light>();
            dir_light.shadows = UnityEngine.LightShadows.None;
            app.shadow_use_flg = false;
        }
        app.efe_end_next_pha = 0;
        for (i = 0; i < 7; i++)
        {
            // Fills all seven player names from the Japanese or English table, depending on
            // gameSystem.japan.
            if (gameSystem.japan)
            {
                app.ply_name_tbl[i] = gameSystem.chr_name_tbl[i];
            }
            else
            {
                app.ply_name_tbl[i] = gameSystem.e_chr_name_tbl[i];
            }
        }
        this.movie_loop_cnt = 0f;
        this.back_draw_cnt = 0;
        menu_stat_img_set_flg = 0;
        // The plugin is started, the three path and package values are read from Binding, and the
        // plugin is ended. These reads must stay between the two calls.
        Binding.exe_plugin_init();
        this.sdcard_path = Binding.sdcard_path;
        this.mem_path = Binding.mem_path;
        this.pack_name = Binding.package_name;
        Binding.exe_plugin_end();
        this.g2d_init(this.screen_width, this.screen_height);
        this.ios_flg = 0;
        this.otoiawase_wait = 0;
        this.news_window_init();
        this.game_center_ctrl_init(app);
    }

    /// <summary>
    /// Per-frame draw entry. It first corrects the game clock after a suspend. It then chooses one
    /// path: end dialog, pause, waiting for init, gauge, normal scene, or error screen. Finally it
    /// masks the area outside the 960x640 logical screen.
    /// </summary>
    public void paint(gameSystem.GameLib app)
    {
        // Moves startGameTime forward by the time spent suspended, so elapsed time leaves out the
        // pause. For example, a start of 1000, a suspend at 5000 and now at 8000 give a new start
        // of 4000. Negative results fall back to the old start, or to the current time. Input is
        // cleared so keys held during the suspend do not fire.
        if (app.startGameTime != 0L && app.suspendTime != 0L)
        {
            long start_time = this.currentTimeMillis();
            start_time -= app.suspendTime;
            if (start_time < 0L)
            {
                start_time = 0L;
            }
            start_time += app.startGameTime;
            if (start_time < 0L)
            {
                start_time = app.startGameTime;
                if (start_time < 0L)
                {
                    start_time = this.currentTimeMillis();
                }
            }
            app.startGameTime = start_time;
            app.suspendTime = 0L;
            this.key_buf_clear();
            app.joy = (app.joyTrg = (app.joyOld = (app.joyCnt = (app.joy_wait = (app.joy_mem = 0L)))));
        }
        // Once game_end_flg passes 1, only a black screen and the end dialog are drawn.
        if (app.game_end_flg > 1)
        {
            this.__setColor(app, 0);
            this._fillRect(0, 0, 960, 640);
            this.req_flush(1);
            this.g2d_req_init(this.layer_zoom[this.cam_layer]);
            this.draw_end_dialog(app);
            return;
        }
        // The first frame after a pause request does no normal drawing. It marks the map for
        // redraw, blocks input for 5 via joy_wait, flags the BGM when gamPha is 10, and returns.
        // The screen is blanked only if no title return, gauge or dialog is pending. A pending
        // title return becomes 2.
        if (this.shared_data.err_code == 0 && app.Pause_flg != 0)
        {
            app.map_rewrite_flg = 1;
            app.joy_wait = 5L;
            app.Pause_flg = 0;
            if (app.gamPha == 10)
            {
                app.pause_bgm_flg = 1;
            }
            this.vib_time_set(app, 99);
            if (app.ret_title == 0 && app.draw_gage_flg == 0 && app.dialogFlg == 0)
            {
                this.__setColor(app, 0);
                this._fillRect(0, 0, 960, 640);
                return;
            }
            if (app.ret_title != 0)
            {
                app.ret_title = 2;
            }
            return;
        }
        else
        {
            // Until refarsiaCanvas has set _init_flg, nothing is drawn unless an error code is
            // set.
            if (this.shared_data.err_code == 0 && app._init_flg == 0)
            {
                return;
            }
            if (this.shared_data.err_code == 0)
            {
                if (app.dialogFlg == 0 && app.draw_gage_flg != 0)
                {
                    this.draw_gage(app, app.draw_gage_len);
                }
                else
                {
                    // paint_sub_flg is set around paint_sub, so the call is skipped if this path
                    // is entered again while paint_sub is still running.
                    if (app.paint_sub_flg == 0)
                    {
                        app.paint_sub_flg = 1;
                        this.paint_sub(app);
                        app.paint_sub_flg = 0;
                    }
                }
            }
            else
            {
                app.not_flip_cnt = 0;
                _paint_err(app);
            }
            // game_end_flg 1 draws one overlay with fillRectRGB, then becomes 2, so the next frame
            // takes the end-dialog path.
            if (app.game_end_flg == 1)
            {
                fillRectRGB(0, 0, 960, 640, -2147483648, 0, 1);
                app.game_end_flg = 2;
            }
            // Clipping is turned off so that four black bars can be drawn just outside the 960x640
            // area, extended by screen_ofx and screen_ofy. Clipping is turned back on afterwards
            // for the next frame.
            this.clip_enable_flg = false;
            this.__setColor(app, 0);
            this._fillRect(-this.screen_ofx - 10, -this.screen_ofy - 10, this.screen_width + 20, 10);
            this._fillRect(-this.screen_ofx - 10, 640 + this.screen_ofy, this.screen_width + 20, 10);
            this._fillRect(-this.screen_ofx - 10, -this.screen_ofy, 11, this.screen_height);
            this._fillRect(960 + this.screen_ofx, -this.screen_ofy, 10, this.screen_height);
            this.clip_enable_flg = true;
            return;
        }
    }
}
