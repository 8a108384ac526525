/*
 * Queues 2D drawing requests into parallel per-slot arrays (req_vert, req_uv, req_col, req_vcnt,
 * req_flg, req_tno), indexed by req_cnt, which req_flush later turns into one mesh. Images, filled
 * rectangles, triangles and lines each fill the next slot with up to four vertices, applying the
 * draw offset, the optional clip rectangle and any rotation. The int-argument wrappers use
 * req_col2 as the current color. Text goes through the font whose atlas is in texture slot 199:
 * each visible glyph reserves a slot and records its position in font_str_req_dict, and
 * dynamic_font_pos_recalc fills those slots in just before flushing. tex_font_init must run before
 * any text call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Glb;

public partial class gameSystem
{
	/// <summary>
	/// set_uv adds pofs to the start and subtracts it from the end of every source rectangle, so
	/// this shrinks the sampled area inward by that many texels on each side.
	/// </summary>
	private void set_pofs(float ofs)
	{
		pofs = ofs;
	}
	
	/// <summary>
	/// set_vert adds this offset to every vertex and roll_vert adds it to the rotation centre, so
	/// it moves everything queued afterwards.
	/// </summary>
	private void set_draw_ofs(float ofx, float ofy)
	{
		draw_ofx = ofx;
		draw_ofy = ofy;
	}
	
	
	private void tex_font_init()
	{
		dynamic_font_tex_dict = new Dictionary<int, string>();
		font_str_req_dict = new Dictionary<int, FontStrReqPos>();
		tex_font_st = 0;
		tex_font_ed = 0;

		tex_font_res = Resources.Load("font/ume-tgc5") as Font;
		// The font's atlas texture goes into slot 199, the slot the glyph requests and req_flush's
		// material choice test for.
		tex_tbl[199] = (Texture2D)(tex_font_res.material.mainTexture);

		font_render_flg = 0;
		CharacterInfo ch;
		// If 'A' already has glyph info right after loading, font_render_flg becomes 1, and every
		// later text routine then skips RequestCharactersInTexture.
		if (tex_font_res.GetCharacterInfo ('A', out ch)) {
			font_render_flg = 1;
		}
	}
	
	private void tex_font_req(string str, float x, float y, Color col)
	{
		int i;
		// Glyph metrics are scaled by font_size / 30; for example, font_size 15 gives 0.5, so a
		// glyph 20 wide advances the pen by 10.
		float sz = font_size / 30f;
		y += 1;
		for (i = 0; i < str.Length; i++)
		{
			if(font_render_flg==0) {
				tex_font_res.RequestCharactersInTexture (str.Substring(i,1));
			}
			CharacterInfo ch;
			if (tex_font_res.GetCharacterInfo (str [i], out ch)) {
				draw_dynamic_str_tex (199, x, y, sz, sz, col, 0, ch);
				// An ideographic space (U+3000) advances a fixed 30 units times the scale, 15 at
				// font_size 15, instead of its reported width.
				if (str [i] == '\u3000') {
					x += 30f * sz;
				} else {
					x += ch.width * sz;
				}
			} else {
				x += ch.width * sz;
			}
		}
	}
	
	private int str_getWidth(string str)
	{
		int i;
		float sz = font_size / 30f;
		float w = 0;
		for (i = 0; i < str.Length; i++)
		{
			if(font_render_flg==0) {
				tex_font_res.RequestCharactersInTexture (str.Substring(i,1));
			}
			CharacterInfo ch;
			if (tex_font_res.GetCharacterInfo (str [i], out ch)) {
				w += ch.width;
			}
		}
		// Widths are summed unscaled, then scaled and rounded once: raw widths 20 and 24 at
		// font_size 15 give 44 * 0.5 + 0.5, which truncates to 22. Characters without glyph info
		// add nothing.
		return (int)(w * sz + 0.5f);
	}
	
	private int str_getHeight()
	{
		float sz = font_size / 30f;
		// The line height is the nominal 30 units scaled and rounded, so 15 at font_size 15.
		return (int)(30f * sz + 0.5f);
	}
	
	
	/// <summary>
	/// Writes the four corners in the order passed, adding the draw offset. z is set to the current
	/// req_cnt, so each request's depth equals its slot index.
	/// </summary>
	private void set_vert(Vector3[] vert, float x0, float y0, float x1, float y1, float x2, float y2, float x3, float y3)
	{
		vert[0] = new Vector3(x0 + draw_ofx, y0 + draw_ofy, req_cnt);
		vert[1] = new Vector3(x1 + draw_ofx, y1 + draw_ofy, req_cnt);
		vert[2] = new Vector3(x2 + draw_ofx, y2 + draw_ofy, req_cnt);
		vert[3] = new Vector3(x3 + draw_ofx, y3 + draw_ofy, req_cnt);
	}
		
	// 矩形回転
	private void roll_vert(Vector3[] vert, float roll, float rcx, float rcy)
	{
		// The centre is moved by the draw offset because set_vert has already added that offset to
		// the vertices.
		rcx += draw_ofx;
		rcy += draw_ofy;

		for (int i = 0; i < 4; i++)
		{
			float x = vert[i].x - rcx;
			float y = vert[i].y - rcy;
			// With these formulas, a relative point (1, 0) rotated by 90 ends up at (0, -1)
			// relative to the centre.
			float x2 = (float)(rcx + (x * Math.Cos(toRadians(roll)) + y * Math.Sin(toRadians(roll))));
			float y2 = (float)(rcy - (x * Math.Sin(toRadians(roll)) - y * Math.Cos(toRadians(roll))));
			vert[i] = new Vector3(x2, y2, vert[i].z);
		}
	}
	
	private void set_uv(Vector2[] uv, int tno, float x, float y, float w, float h, int hanten)
	{
		// v counts down from 1 because Unity texture rows start at the bottom. On a 256-wide
		// texture with pofs 0, x 0 and w 32 give u from 0 to 0.125.
		float u0 = (x + pofs) / tex_tbl[tno].width;
		float v0 = 1 - (y + pofs) / tex_tbl[tno].height;
		float u1 = (x + w - pofs) / tex_tbl[tno].width;
		float v1 = 1 - (y + h - pofs) / tex_tbl[tno].height;
		// A non-zero hanten swaps u0 and u1, mirroring the image horizontally.
		if (hanten == 0)
		{
			uv[0] = new Vector2(u0, v0);
			uv[1] = new Vector2(u1, v0);
			uv[2] = new Vector2(u1, v1);
			uv[3] = new Vector2(u0, v1);
		}
		else
		{
			uv[0] = new Vector2(u1, v0);
			uv[1] = new Vector2(u0, v0);
			uv[2] = new Vector2(u0, v1);
			uv[3] = new Vector2(u1, v1);
		}
	}
	
	// テクスチャの描画
	private void drawImage(int tno, float x, float y, float u, float v, float w, float h, float sx, float sy, float roll, int rcx, int rcy, Color col0, Color col1, Color col2, Color col3, int flg, int hanten)
	{
		// An empty texture slot queues nothing.
		if (tex_tbl[tno] == null)
			return;
		// draw_pofs enlarges w and h by that amount and moves x and y back by it.
		x -= draw_pofs;
		y -= draw_pofs;
		w += draw_pofs;
		h += draw_pofs;
		// Clipping applies only to unrotated images. Cuts are measured in screen space and turned
		// back into source texels by dividing by the scale: x 10, clip_x 20 and sx 2 remove 5
		// texels, so w drops by 5, u rises by 5 and x becomes 20.
		if (clip_enable_flg && roll == 0)
		{
			if (x < clip_x)
			{
				w -= (clip_x - x) / sx;
				// When mirrored, the screen's left edge shows the source's right side, so a left
				// cut leaves u alone and a right cut (below) moves u instead.
				if (hanten == 0)
				{
					u += (clip_x - x) / sx;
				}
				x = clip_x;
			}
			if (y < clip_y)
			{
				h -= (clip_y - y) / sy;
				v += (clip_y - y) / sy;
				y = clip_y;
			}
			if (x + w * sx > clip_x + clip_w)
			{
				if (hanten != 0)
				{
					u += w - (clip_x + clip_w - x) / sx;
				}
				w = (clip_x + clip_w - x) / sx;
			}
			if (y + h * sy > clip_y + clip_h)
			{
				h = (clip_y + clip_h - y) / sy;
			}
			// An image clipped away entirely queues nothing.
			if (w <= 0 || h <= 0)
				return;
		}
		float x2 = x + w * sx;
		float y2 = y + h * sy;
		req_tno[req_cnt] = tno;
		set_vert(req_vert[req_cnt], x, y, x2, y, x2, y2, x, y2);
		if (roll != 0)
		{
			// The angle is turned into 360 - roll, and the rotation centre is the point rcx, rcy
			// of the unscaled image, scaled into screen units.
			roll = 360 - roll;
			roll_vert(req_vert[req_cnt], roll, x + rcx * sx, y + rcy * sy);
		}
		set_uv(req_uv[req_cnt], tno, u, v, w, h, hanten);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_col[req_cnt][3] = col3;
		req_vcnt[req_cnt] = 4;
		// Setting the low bit marks the slot as textured for req_flush, which then uses its UVs
		// and texture number.
		req_flg[req_cnt] = flg | 1;
		req_cnt++;
	}
	
	/// <summary>
	/// Clips the same way as drawImage but has no UVs to adjust. flg is stored unchanged, so the
	/// slot stays untextured unless the caller sets the low bit.
	/// </summary>
	private void fillRect(float x, float y, float w, float h, int flg, Color col0, Color col1, Color col2, Color col3)
	{
		if (clip_enable_flg)
		{
			if (x < clip_x)
			{
				w -= (clip_x - x);
				x = clip_x;
			}
			if (y < clip_y)
			{
				h -= (clip_y - y);
				y = clip_y;
			}
			if (x + w > clip_x + clip_w)
			{
				w = (clip_x + clip_w - x);
			}
			if (y + h > clip_y + clip_h)
			{
				h = (clip_y + clip_h - y);
			}
			if (w <= 0 || h <= 0)
				return;
		}
		float x2 = x + w;
		float y2 = y + h;
		set_vert(req_vert[req_cnt], x, y, x2, y, x2, y2, x, y2);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_col[req_cnt][3] = col3;
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt] = flg;
		req_cnt++;
	}
	
	// 四角描画
	private void drawRect(float x, float y, float w, float h, Color col)
	{
		drawLine(x, y, x + w, y, col);
		drawLine(x, y + h, x + w, y + h, col);
		drawLine(x, y, x, y + h, col);
		drawLine(x + w, y, x + w, y + h, col);
	}
	
	private void fillTriangle(float x0, float y0, float x1, float y1, float x2, float y2, int flg, Color col0, Color col1, Color col2)
	{
		// Def.SPR_BLEND_ADD is translated into KEY_DIR_4, the value req_flush compares against the
		// 0xf0 bits of the flag to treat a slot as additive.
		if (flg == Def.SPR_BLEND_ADD)
		{
			flg = KEY_DIR_4;
		}
		// The fourth vertex is a placeholder; a req_vcnt of 3 makes req_flush copy and index only
		// the first three.
		set_vert(req_vert[req_cnt], x0, y0, x1, y1, x2, y2, 0, 0);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_vcnt[req_cnt] = 3;
		req_flg[req_cnt] = flg;
		req_cnt++;
	}
	
	private void drawTriangle(float x0, float y0, float x1, float y1, float x2, float y2, int flg, Color col)
	{
		// Same blend translation as fillTriangle; each edge becomes a quad one unit thick.
		if (flg == Def.SPR_BLEND_ADD)
		{
			flg = KEY_DIR_4;
		}
		drawLine(x0, y0, x1, y1, col, 1, flg);
		drawLine(x1, y1, x2, y2, col, 1, flg);
		drawLine(x0, y0, x2, y2, col, 1, flg);
	}
	
	
	// ラインを描画
	private void drawLine(float x0, float y0, float x1, float y1, Color col, float h, int flg)
	{
		// Shifting y by h / 2 - 0.5 centres a thick line on its endpoints; with h 1 the shift is
		// zero.
		y0 -= (h / 2 - 0.5f);
		y1 -= (h / 2 - 0.5f);
		int i;
		// The quad starts out horizontal, as long as the segment plus 1.4: from (0,0) to (3,4) it
		// is 6.4.
		float w = (float)Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0)) + 1.4f;
		float x2 = x0 + w;
		float y2 = y0 + h;
		// Dividing by pi/180 turns the atan2 result into degrees. Using y0 - y1 makes roll_vert
		// turn the quad onto the segment, pivoting half a unit inside the start point at mid
		// thickness.
		float roll = (float)(Math.Atan2(y0 - y1, x1 - x0) / 0.017453292519943295);
		set_vert(req_vert[req_cnt], x0, y0, x2, y0, x2, y2, x0, y2);
		if (roll != 0)
		{
			roll_vert(req_vert[req_cnt], roll, x0 + 0.5f, y0 + h / 2);
		}
		for (i = 0; i < 4; i++)
		{
			req_col[req_cnt][i] = col;
		}
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt] = flg;
		req_cnt++;
	}
	
	private void drawLine(float x0, float y0, float x1, float y1, Color col)
	{
		// The plain overload draws one unit thick with flag 0.
		drawLine(x0, y0, x1, y1, col, 1, 0);
    }

	//クリッピング設定
	private void setClip(int x, int y, int sx, int sy)
	{
		// The visible area starts at -screen_ofx, -screen_ofy, and a rectangle starting further
		// out is shrunk: x -10 with screen_ofx 4 becomes x -4, with sx reduced by 6. The right and
		// bottom edges are capped at screen_width and screen_height.
		if(x<-screen_ofx) {                           //クリップ座標補正
			sx += (x - -screen_ofx);
			x = -screen_ofx;
		}
		if(y<-screen_ofy) {
			sy += (y - -screen_ofy);
			y = -screen_ofy;
		}
		if (x + sx > screen_width)
		{
			sx = screen_width - x;
		}
		if(y+sy>screen_height) {
			sy = screen_height-y;
		}
		
		clip_x = x;
		clip_y = y;
		clip_w = sx;
		clip_h = sy;
	}
	
	//クリッピング設定
	private void setClip2(int x, int y, int sx, int sy)
	{
		// Stores the rectangle as given, without the screen clamping that setClip applies.
		clip_x = x;
		clip_y = y;
		clip_w = sx;
		clip_h = sy;
	}

	//クリッピング設定(Push)
	private void setClipPush()
	{
		// Pushes the current rectangle onto save_clip; each push needs a matching setClipPop.
		save_clip[save_clip_idx][0] = clip_x;
		save_clip[save_clip_idx][1] = clip_y;
		save_clip[save_clip_idx][2] = clip_w;
		save_clip[save_clip_idx][3] = clip_h;
		save_clip_idx++;
	}

	//クリッピング設定(Pop)
	private void setClipPop()
	{
		save_clip_idx--;
		// Restores through setClip, so the popped rectangle is clamped to the screen again.
		setClip(save_clip[save_clip_idx][0],save_clip[save_clip_idx][1],save_clip[save_clip_idx][2],save_clip[save_clip_idx][3]);
	}

	//完了コマンド(レイヤー制御)
	public void req_end()
	{
		// end_cam_layer becomes one less than cam_layer, which req_flush raises after each
		// non-empty flush. Values 0 and 1 are kept as they are.
		int cam_layer_tmp = cam_layer;
		if(cam_layer_tmp>1) {
			cam_layer_tmp--;
		}
		end_cam_layer = cam_layer_tmp;
	}
	
	private void setColor(int rgb)
	{
		// Unpacks a packed color: blue from the low byte, green from the next byte, and red from
		// the byte at the KEY_DIR_4 shift. Alpha is 1 here and a / 255 in the overload.
		req_col2 = new Color(((rgb >> KEY_DIR_4) & 0xff) / 255.0f, ((rgb >> 8) & 0xff) / 255.0f, (rgb & 0xff) / 255.0f, 1);
	}
	
	private void setColor(int rgb, int a)
	{
		req_col2 = new Color(((rgb >> KEY_DIR_4) & 0xff) / 255.0f, ((rgb >> 8) & 0xff) / 255.0f, (rgb & 0xff) / 255.0f, a / 255.0f);
	}
	
	
	private int ptn_getWidth(int num)
	{
		// Numbers from 200 up select pattern entry num - 200 in gameLibWork.all_ptn, stored as
		// four ints (u, v, width, height), so 203 reads all_ptn[14]. Lower numbers are texture
		// slots, measured whole.
		if (num >= 200)
		{
			num -= 200;
			return gameLibWork.all_ptn[num * 4 + 2];
		}
		return tex_getWidth(num);
	}
	
	private int ptn_getHeight(int num)
	{
		if (num >= 200)
		{
			num -= 200;
			return gameLibWork.all_ptn[num * 4 + 3];
		}
		return tex_getHeight(num);
	}
	
	// 画像描画
	private void _drawImage_f(int num, int x, int y, float perx, float pery, float alpha, float rgb_alpha)
	{
		int tno;
		float w;
		float h;
		float u;
		float v;
		// A pattern number reaches its texture slot through all_idx and shared_data.all_img and
		// draws a sub-rectangle; a plain slot number draws its whole texture from u and v of 0.
		if (num >= 200)
		{
			num -= 200;
			tno = shared_data.all_img[(int)gameLibWork.all_idx[num]];
			w = gameLibWork.all_ptn[num * 4 + 2];
			h = gameLibWork.all_ptn[num * 4 + 3];
			u = gameLibWork.all_ptn[num * 4 + 0];
			v = gameLibWork.all_ptn[num * 4 + 1];
		}
		else
		{
			tno = num;
			w = ptn_getWidth(num);
			h = ptn_getHeight(num);
			u = 0;
			v = 0;
		}
		// rgb_alpha scales all three channels equally, darkening the image, while alpha sets its
		// opacity.
		Color col = new Color(rgb_alpha, rgb_alpha, rgb_alpha, alpha);
		drawImage(tno, x, y, u, v, w, h, perx, pery, 0, 0, 0, col, col, col, col, 0, 0);
	}
	
	private void _drawImage(int num, int x, int y, int perx, int pery, int alpha, int rgb_alpha)
	{
		// Percent arguments become fractions: perx 50 draws at half width, and alpha 100 is fully
		// opaque.
		_drawImage_f(num, x, y, perx / 100.0f, pery / 100.0f, alpha / 100.0f, rgb_alpha / 100.0f);
	}
	
	private void _drawImage(int num, int x, int y, int perx, int pery)
	{
		_drawImage(num, x, y, perx, pery, 100, 100);
	}
	
	private void _drawImage(int num, int x, int y)
	{
		_drawImage(num, x, y, 100, 100);
	}
	
	private void _drawImageCenter(int num, int x, int y)
	{
		// Centres horizontally only; y stays the top edge.
		x -= ptn_getWidth(num) / 2;
		_drawImage(num, x, y);
	}
	
	
	private void fillRect(int x, int y, int w, int h, int flg)
	{
		// Uses the current req_col2 at all four corners.
		fillRect((float)x, (float)y, (float)w, (float)h, flg, req_col2, req_col2, req_col2, req_col2);
	}
	
	private void __fillRect(int x, int y, int w, int h)
	{
		fillRect(x, y, w, h, 0);
	}
	
	private void fillRect_half(int x, int y, int w, int h, int alpha)
	{
		// Here alpha is a percentage applied to req_col2's color, so 50 gives 0.5.
		Color c = new Color(req_col2.r, req_col2.g, req_col2.b, alpha / 100.0f);
		fillRect((float)x, (float)y, (float)w, (float)h, 0, c, c, c, c);
	}

	// 16進数のRGB色で指定して半透明矩形表示。半透明ブレンドタイプを指定可能。
	private void fillRect_halfRGB(int x, int y, int w, int h, int rgb, int alpha, int blend)
	{
		// Alpha is 0-255 here, unlike the percent alpha of fillRect_half and fill_gradation.
		// Def.SPR_BLEND_ADD selects the additive flag.
		float r = ((rgb >> KEY_DIR_4) & 0xff) / 255.0f;
		float g = ((rgb >> 8) & 0xff) / 255.0f;
		float b = (rgb & 0xff) / 255.0f;
		Color c = new Color(r, g, b, alpha / 255.0f);
		int add = 0;
		if (blend == Def.SPR_BLEND_ADD)
		{
			add = KEY_DIR_4;
		}
		fillRect((float)x, (float)y, (float)w, (float)h, add, c, c, c, c);
	}
	
	// グラデーション表示
	private void fill_gradation(int x, int y, int w, int h, int rgb0, int rgb1, int alpha0, int alpha1, int blend, int vec)
	{
		Color c0 = new Color(((rgb0 >> KEY_DIR_4) & 0xff) / 255.0f, ((rgb0 >> 8) & 0xff) / 255.0f, (rgb0 & 0xff) / 255.0f, alpha0 / 100.0f);
		Color c1 = new Color(((rgb1 >> KEY_DIR_4) & 0xff) / 255.0f, ((rgb1 >> 8) & 0xff) / 255.0f, (rgb1 & 0xff) / 255.0f, alpha1 / 100.0f);
		int add = 0;
		if (blend == Def.SPR_BLEND_ADD)
		{
			add = KEY_DIR_4;
		}
		// Corners are queued as x,y then x+w,y then x+w,y+h then x,y+h. So vec 0 blends from c0 at
		// y to c1 at y + h, and any other vec blends from c0 at x to c1 at x + w.
		if (vec == 0)
		{
			fillRect((float)x, (float)y, (float)w, (float)h, add, c0, c0, c1, c1);
		}
		else
		{
			fillRect((float)x, (float)y, (float)w, (float)h, add, c0, c1, c1, c0);
		}
	}
	
	private void drawRect(int x, int y, int w, int h)
	{
		drawRect((float)x, (float)y, (float)w, (float)h, req_col2);
	}
	
	
	private void drawLine(int x0, int y0, int x1, int y1)
	{
		drawLine((float)x0, (float)y0, (float)x1, (float)y1, req_col2);
	}
	
	private void drawLineWidth(int x, int y, int w)
	{
		// The end point is inclusive, so a line w long covers x to x + w - 1.
		drawLine(x, y, x + w - 1, y);
	}
	
	private void drawLineHeight(int x, int y, int h)
	{
		drawLine(x, y, x, y + h - 1);
	}
	
	private void font_init()
	{
		set_font_type(0);
	}
	
	private void set_font_type(int type)
	{
		// Types 0 and 1 pick a size by the japan flag; any other type leaves font_size unchanged.
		switch (type)
		{
			case 0:
				if (japan) font_size = KEY_DIR_8;
				else font_size = KEY_DIR_5;
				break;
			case 1:
				if (japan) font_size = 14;
				else font_size = KEY_DIR_0;
				break;
		}
	}
	
	// set_font_type()の英語用
	private void set_font_type_eng(int size)
	{
		if(japan==false) {
			font_size = size;
		}
	}
	
	private void set_font_type2(int size)
	{
		font_size = size;
	}
	
	// 文字の描画
	private int drawString_sub(string str, int x, int y, bool write_flg, int moji_max)
	{
		string buf = string.Empty;
		int moji_cnt = 0;
		Color col_bk = req_col2;
		// A null string returns 0 rather than x.
		if (str == null)
		{
			return 0;
		}
		// At most moji_max characters are kept. The return value is x advanced by their width
		// whether or not they were drawn, so write_flg false only measures.
		for (int i = 0; i < str.Length; i++)
		{
			char c = str[i];
			if (moji_cnt >= moji_max)
			{
				break;
			}
			buf += c;
			moji_cnt++;
		}
		if (buf != string.Empty)
		{
			if (write_flg)
			{
				drawString_wt(buf, x, y);
			}
			x += str_getWidth(buf);
		}
		// req_col2 is put back to the value it had on entry.
		req_col2 = col_bk;
		return x;
	}

	private void drawString(string str, int x, int y)
	{
		// Ordinary drawing is capped at 255 characters.
		drawString_sub(str, x, y, true, 255);
	}
	
	private void drawString_wt(string str, int x, int y)
	{
		y += fonty;
		// Bold type 1 draws an outline: four copies in bold_col, offset one unit left, right, up
		// and down, with the main text drawn last on top.
		if (bold_flg && bold_type == 1)
		{
			Color bold_col2 = new Color(((bold_col >> KEY_DIR_4) & 0xff) / 255.0f, ((bold_col >> 8) & 0xff) / 255.0f, (bold_col & 0xff) / 255.0f, 1);
			tex_font_req(str, x - 1, y, bold_col2);
			tex_font_req(str, x + 1, y, bold_col2);
			tex_font_req(str, x, y - 1, bold_col2);
			tex_font_req(str, x, y + 1, bold_col2);
		}
		tex_font_req(str, x, y, req_col2);
	}

	private void _drawStringCenter(string str, int x, int y)
	{
		// Centres on x using half the measured width, truncated.
		x -= str_getWidth(str) / 2;
		drawString(str, x, y);
	}

	private void drawStringRight(string str, int x, int y)
	{
		x -= str_getWidth(str);
		drawString(str, x, y);
	}
	
	private void draw_dynamic_str_tex(int tno, float x, float y, float sx, float sy, Color col, int flg, CharacterInfo cinfo)
	{
		float adjust = 0.5f;
		float offx, offy, offw, offh;
		offx = cinfo.vert.x;
		offy = cinfo.vert.y;
		offw = cinfo.width;
		offh = 30f;
		
		x -= draw_pofs;
		y -= draw_pofs;
		offw += draw_pofs;
		offh += draw_pofs;
		
		Rect uv = cinfo.uv;
		Rect vert = cinfo.vert;
		bool flipped = cinfo.flipped;
		
		// The glyph rectangle is taken from CharacterInfo.vert, scaled, running from y at the top
		// edge down to bottom.
		x += vert.x * sx;
		y -= vert.y * sx;
		float right = x + vert.width * sx;
		float bottom = y - vert.height * sy;
		// Nothing is queued when the glyph lies wholly outside the clip rect.
		if (right <= clip_x || x >= clip_x + clip_w || bottom <= clip_y || y >= clip_y + clip_h)
			return;

		// Only position, scale, color, flag and the clip rectangle in force now are kept, because
		// UVs are read from the atlas later. Slot req_cnt is reserved here and filled by
		// dynamic_font_pos_recalc under the same key.
		FontStrReqPos fsr = new FontStrReqPos();
		fsr.x = x;
		fsr.y = y;
		fsr.r = right;
		fsr.b = bottom;
		fsr.sx = sx;
		fsr.sy = sy;
		fsr.col = col;
		fsr.flg = flg;
		// The character is rebuilt from cinfo.index so it can be requested and looked up again.
		fsr.str = ((char)cinfo.index).ToString();
		fsr.cx = clip_x;
		fsr.cy = clip_y;
		fsr.cw = clip_w;
		fsr.ch = clip_h;
		font_str_req_dict.Add (req_cnt, fsr);
		req_cnt++;
	}
	
	/// <summary>
	/// Runs from req_flush before any batching. Every queued character is requested first and glyph
	/// info is read afterwards, so the UVs match the atlas after all requests; Unity may rebuild
	/// the font texture when new characters are requested.
	/// </summary>
	private void dynamic_font_pos_recalc()
	{
		// グリフキャッシュの再登録
		if (font_render_flg == 0) {
			foreach(FontStrReqPos p in font_str_req_dict.Values) {
				tex_font_res.RequestCharactersInTexture (p.str);
			}
		}
		CharacterInfo inf;
		
		// Each key is a request slot reserved by draw_dynamic_str_tex.
		foreach(int n in font_str_req_dict.Keys) {
			FontStrReqPos p = font_str_req_dict[n];
			if (tex_font_res.GetCharacterInfo (p.str[0], out inf)) {
				Rect uv = inf.uv;
				float adjust = 0.5f;
				float c = 0;
				float d = 0;
				float e = 0;
				float f = 0;
				float x = p.x;
				float y = p.y;
				float r = p.r;
				float b = p.b;
				// c, d, e and f are the screen amounts cut from the left, top, right and bottom,
				// divided by the glyph's scale into atlas texels, and are turned into UV amounts
				// below.
				if(x<p.cx) {
					c = (p.cx-x)/p.sx;
					x = p.cx;
				}
				if(y<p.cy) {
					d = (p.cy-y)/p.sy;
					y = p.cy;
				}
				if(r>p.cx+p.cw) {
					e = (r-(p.cx+p.cw))/p.sx;
					r = p.cx+p.cw;
				}
				if(b>p.cy+p.ch) {
					f = (b-(p.cy+p.ch))/p.sy;
					b = p.cy+p.ch;
				}
				// Slot 199 is the font atlas set up by tex_font_init.
				req_tno[n] = 199;
				// The bottom edge is extended by adjust, half a unit, with a matching half texel
				// in the UVs below.
				set_vert(req_vert[n], x, y, r, y, r, b+adjust, x, b+adjust);
				// A flipped glyph lies rotated in the atlas, so horizontal screen cuts run along
				// the atlas v axis and are divided by its height, and vertical cuts by its width.
				// For example, a 4-texel left cut on a 256-high atlas moves v by 0.015625.
				if(inf.flipped) {
					adjust = adjust / tex_tbl[199].width;
					if(c!=0) c = c / tex_tbl[199].height;
					if(d!=0) d = d / tex_tbl[199].width;
					if(e!=0) e = e / tex_tbl[199].height;
					if(f!=0) f = f / tex_tbl[199].width;
					req_uv[n][0] = new Vector2(uv.x + uv.width - d, uv.y - c);
					req_uv[n][1] = new Vector2(uv.x + uv.width - d, uv.y + uv.height + e);
					req_uv[n][2] = new Vector2(uv.x - adjust + f, uv.y + uv.height + e);
					req_uv[n][3] = new Vector2(uv.x - adjust + f, uv.y - c);
				}else {
					adjust = adjust / tex_tbl[199].height;
					if(c!=0) c = c / tex_tbl[199].width;
					if(d!=0) d = d / tex_tbl[199].height;
					if(e!=0) e = e / tex_tbl[199].width;
					if(f!=0) f = f / tex_tbl[199].height;
					req_uv[n][0] = new Vector2(uv.x + c, uv.y + uv.height + d);
					req_uv[n][1] = new Vector2(uv.x + uv.width - e, uv.y + uv.height + d);
					req_uv[n][2] = new Vector2(uv.x + uv.width - e, uv.y + adjust - f);
					req_uv[n][3] = new Vector2(uv.x + c, uv.y + adjust - f);
				}
				for(int i = 0; i < 4; i++) {
					req_col[n][i] = p.col;
				}
				req_vcnt[n] = 4;
				req_flg[n] = p.flg | 1;	// テクスチャ描画
			}
		}
		// The dictionary is emptied so the next frame starts with no reserved glyph slots.
		font_str_req_dict.Clear();
	}
}
