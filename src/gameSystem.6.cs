/*
 * Sets up a per-layer 3D camera view, queues colored quads, triangles and lines for drawing,
 * tints, poses and animates indexed scene objects, and turns touch or mouse input into buffered
 * touch events. draw3d_start flushes pending requests with req_flush, picks the camera and 2D
 * object for cam_layer, and maps a game-screen rectangle into the viewport; draw3d_end flushes
 * again and calls g2d_req_init. fillRect, fillTriangle and drawLine each fill the entry at req_cnt
 * in the parallel req_vert, req_col, req_vcnt and req_flg arrays and then advance req_cnt.
 * onTouchEvent gives each touch a slot, and onTouchEventSub keeps per-slot last positions and
 * writes down, move and up records into the buffer chosen by sys_touch_swap.
 */
using System;
using System.Linq;
using UnityEngine;

public partial class gameSystem
{
	#region Utility

	void g3d_init()
	{
	}

	/// <summary>
	/// Configures the current gcam camera to draw at depth cam_layer, and its viewport rect is the
	/// pixel rectangle divided by this component's camera size. For example, x 160 and w 320 on a
	/// 640-pixel-wide camera give a rect x of 0.25 and a width of 0.5.
	/// </summary>
	void g3d_camera_init(float x ,float y ,float w ,float h ,float near ,float far)
	{
		gcam.camera.depth          = cam_layer;					// 優先度
		// A single-bit mask, so cam_layer must be 0 to 31; g3d_req moves objects onto this same
		// layer so that this camera sees them.
		gcam.camera.cullingMask    = 1 << cam_layer;				// 表示レイヤー
		gcam.camera.rect           = new Rect(
			x / camera.pixelWidth ,y / camera.pixelHeight ,
			w / camera.pixelWidth ,h / camera.pixelHeight
		);
		gcam.camera.orthographic   = false;							// プロジェクション行列
		gcam.camera.near           = near;							// 初回クリッピング距離
		gcam.camera.far            = far;							// 最終クリッピング距離
		gcam.camera.transform.position = new Vector3(0 ,0 ,0);		// 初期位置
		gcam.camera.transform.rotation = new Quaternion(0 ,0 ,0 ,0);// 初期回転角
	}

	void g3d_req_init(float x ,float y ,float w ,float h ,float near ,float far)
	{
		// Both per-layer tables are indexed by cam_layer, so it must be set before this call.
		gcam            = gcam_tbl[cam_layer];
		gobj2d          = gobj2d_tbl[cam_layer];

		// Flips y from a top-left origin to Unity's bottom-left viewport origin: with
		// screen_height 480, y 0 and h 100 become 380, so the rect's bottom sits 380 units up.
		y               = screen_height - (y + h);
		g3d_camera_init(
			view_x + x * view_scale ,
			view_y + y * view_scale ,
			w * view_scale ,
			h * view_scale ,
			near ,
			far
		);

		// Activates both objects fetched for this layer, along with all their children.
		gcam.SetActiveRecursively(true);
		gobj2d.SetActiveRecursively(true);
	}

	/// <summary>
	/// Writes four corners into vert in the order left-bottom, right-bottom, right-top, left-top,
	/// so vert needs at least four elements; fillTriangle passes zeros for the fourth.
	/// </summary>
	void set_vert
	(
		Vector3[] vert
		,float x0 ,float y0 ,float z0	// 左下
		,float x1 ,float y1 ,float z1	// 右下
		,float x2 ,float y2 ,float z2	// 右上
		,float x3 ,float y3 ,float z3	// 左上
	)
	{
		vert[0] = new Vector3(x0 ,y0 ,z0);
		vert[1] = new Vector3(x1 ,y1 ,z1);
		vert[2] = new Vector3(x2 ,y2 ,z2);
		vert[3] = new Vector3(x3 ,y3 ,z3);
	}

	/// <summary>
	/// Queues one quad as entry req_cnt, with colors matched one to one to the corners in set_vert
	/// order. req_cnt must stay below the length of the parallel request arrays, because nothing
	/// here checks it.
	/// </summary>
	void fillRect
	(
		Vector3 ver0 ,Vector3 ver1 ,Vector3 ver2 ,Vector3 ver3
		,int flg ,Color col0 ,Color col1 ,Color col2 ,Color col3
	)
	{
		set_vert(
			req_vert[req_cnt] ,
			ver0.x ,ver0.y ,ver0.z ,
			ver1.x ,ver1.y ,ver1.z ,
			ver2.x ,ver2.y ,ver2.z ,
			ver3.x ,ver3.y ,ver3.z
		);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_col[req_cnt][3] = col3;
		// Records 4 to mark a quad; fillTriangle stores 3 in the same slot.
		req_vcnt[req_cnt]   = 4;
		req_flg[req_cnt]    = flg;
		req_cnt++;
	}

	/// <summary>
	/// Works like fillRect with three corners. The fourth vertex is set to the origin and the
	/// fourth color is not written, so req_vcnt of 3 is what marks them as unused.
	/// </summary>
	void fillTriangle
	(
		Vector3 ver0 ,Vector3 ver1 ,Vector3 ver2
		,int flg ,Color col0 ,Color col1 ,Color col2
	)
	{
		set_vert(
			req_vert[req_cnt] ,
			ver0.x ,ver0.y ,ver0.z ,
			ver1.x ,ver1.y ,ver1.z ,
			ver2.x ,ver2.y ,ver2.z ,
			0 ,0 ,0
		);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_vcnt[req_cnt]   = 3;
		req_flg[req_cnt]    = flg;
		req_cnt++;
	}

	/// <summary>
	/// Draws a line of thickness h as a quad. Both ends are projected to screen pixels, a
	/// horizontal box as long as the line is laid out from the first end, the box is rotated about
	/// that end by the line's angle, and each corner is projected back into world space.
	/// </summary>
	void drawLine(
		Vector3 ver0 ,Vector3 ver1 ,Color col0 ,Color col1
		,float h
	)
	{
		ver0	= gcam.camera.WorldToViewportPoint(ver0);
		ver1	= gcam.camera.WorldToViewportPoint(ver1);

		// Viewport y grows upward, so 1 - y turns it into pixel rows counted from the top; for
		// example, viewport (0.5, 0.25) on 640x480 gives x 320, y 360.
		float x0 = ver0.x * screen_width , y0 = (1 - ver0.y) * screen_height;
		float x1 = ver1.x * screen_width , y1 = (1 - ver1.y) * screen_height;

		// Centers the box on the pixel and on the thickness; roll_vert below pivots on x0 + 0.5
		// and y0 + h / 2, which undoes these offsets to recover the true start point.
		x0 -= 0.5f;
		x1 -= 0.5f;
		y0 -= h / 2;
		y1 -= h / 2;

		// x2 is the box length, the pixel distance between the ends plus one, so a line from (0,0)
		// to (3,4) is 6 long. y2 is the right edge's x and y4 is the bottom edge's y.
		float x2 = (float)Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0)) + 1;
		float y2 = x0 + x2;
		float y4 = y0 + h;
		// Gives the angle in degrees with y negated, because pixel rows grow downward; an end 10
		// to the right and 10 lower gives atan2(-10, 10) = -45.
		float z1 = (float)(Math.Atan2((y0 - y1) , (x1 - x0)) / (Math.PI/180));

		set_vert(req_vert[req_cnt] ,x0 ,y0 ,y2 ,y0 ,y2 ,y4 ,x0 ,y4);

		// Horizontal lines skip the rotation.
		if (z1 != 0)
		{
			roll_vert(req_vert[req_cnt] ,z1 ,x0 + 0.5f ,y0 + h / 2);
		}

		// Converts pixels back to viewport coordinates, flipping y again. The z from
		// WorldToViewportPoint is the distance from the camera, so corners 0 and 3 keep the first
		// end's depth and corners 1 and 2 keep the second end's depth.
		req_vert[req_cnt][0] = gcam.camera.ViewportToWorldPoint(new Vector3(req_vert[req_cnt][0].x / screen_width	,1 - req_vert[req_cnt][0].y / screen_height	,ver0.z));
		req_vert[req_cnt][1] = gcam.camera.ViewportToWorldPoint(new Vector3(req_vert[req_cnt][1].x / screen_width	,1 - req_vert[req_cnt][1].y / screen_height	,ver1.z));
		req_vert[req_cnt][2] = gcam.camera.ViewportToWorldPoint(new Vector3(req_vert[req_cnt][2].x / screen_width	,1 - req_vert[req_cnt][2].y / screen_height	,ver1.z));
		req_vert[req_cnt][3] = gcam.camera.ViewportToWorldPoint(new Vector3(req_vert[req_cnt][3].x / screen_width	,1 - req_vert[req_cnt][3].y / screen_height	,ver0.z));

		// Color runs along the line: the start-side corners take col0 and the end-side corners
		// take col1.
		req_col[req_cnt][0] = req_col[req_cnt][3] = col0;
		req_col[req_cnt][1] = req_col[req_cnt][2] = col1;
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt]  = 0;
		req_cnt++;
	}
	#endregion

	/// <summary>
	/// Moves an object and all its descendants onto cam_layer. Every material of every renderer
	/// below it gets render queue g3d_req_cnt, and the counter then advances, so later requests get
	/// higher queues. Null is ignored and leaves the counter unchanged.
	/// </summary>
	void	g3d_req(GameObject gobj)
	{
		if (gobj != null)
		{
			gobj.layer		= cam_layer;

			// 自分以下のトランスフォーム
			Transform[]	gtf	= gobj.GetComponentsInChildren<Transform>();
			int			i ,j ,c ,len;
			for (c = gtf.Length , i = 0 ; i < c ; i++)
			{
				// GetComponentsInChildren includes the object's own Transform, so the root is set
				// again here.
				gtf[i].gameObject.layer = cam_layer;
			}

			// 自分以下のレンダラー
			Renderer[]	gren	= gobj.GetComponentsInChildren<Renderer>();
			for (c = gren.Length , i = 0 ; i < c ; i++)
			{
				for (j = 0 , len = gren[i].materials.Length ; j < len ; j++)
				{
					// Renderer.materials returns per-renderer material instances, so only this
					// object's materials change, not the shared assets.
					gren[i].materials[j].renderQueue = g3d_req_cnt;
				}
			}
			g3d_req_cnt++;
		}
	}

	/// <summary>
	/// Undoes g3d_req by moving the object tree to layer KEY_DIR_8 and setting each material's
	/// queue to a fixed 200. g3d_req_cnt is not decremented.
	/// </summary>
	void	g3d_del_req(GameObject gobj)
	{
		if (gobj != null)
		{
			gobj.layer = KEY_DIR_8;

			// 自分以下のトランスフォーム
			Transform[]	gtf	= gobj.GetComponentsInChildren<Transform>();
			int			i ,j ,c ,len;
			for(c = gtf.Length , i = 0 ; i < c ; i++)
			{
				gtf[i].gameObject.layer = KEY_DIR_8;
			}

			// 自分以下のレンダラー
			Renderer[]	gren	= gobj.GetComponentsInChildren<Renderer>();
			for (c = gren.Length , i = 0 ; i < c ; i++)
			{
				for (j = 0 , len = gren[i].materials.Length ; j < len ; j++)
				{
					gren[i].materials[j].renderQueue = 200;
				}
			}
		}
	}

	/// <summary>
	/// Tints a battle character's model, and also its shadow object when max_ofs is 0 and
	/// shadow_use_flg is off. Characters below btl_ply_max + max_ofs read their model index from
	/// scr_hensu starting at 269; the others use 8 plus their offset past btl_ply_max, so with
	/// btl_ply_max 4, chr_idx 6 uses model 10.
	/// </summary>
	void	g3d_col_set_chr(GameLib app ,int chr_idx ,float r ,float g ,float b ,float a ,int max_ofs)
	{
		// キャラのタイプ
		int		gobj_data_idx ,shadow_idx;
		// Keeps the requested alpha before any halving, so the ground checks below test the
		// caller's value.
		float	alpha_tmp = a;
		if (chr_idx < (app.btl_ply_max + max_ofs))
		{
			gobj_data_idx = app.scr_hensu[269 + chr_idx];
		}
		else
		{
			gobj_data_idx	= 8 + chr_idx - app.btl_ply_max;
			// In the second group, a character with SYS_KEY_BUTTON_MOVE_END set and the sign bit
			// clear is drawn at half alpha, so 0.8 becomes 0.4.
			if ((app.btl_chr_flg2[chr_idx] & SYS_KEY_BUTTON_MOVE_END) != 0 &&
				(app.btl_chr_flg2[chr_idx] & int.MinValue)          == 0)
			{
				a /= 2;
			}
		}
		g3d_col_set(gobj_data_idx ,new Color(r ,g ,b ,a));
		if (max_ofs == 0 && !app.shadow_use_flg)
		{
			if (chr_idx < (app.btl_ply_max + max_ofs))
			{
				// Shadow indexes are offset from the model's by KEY_DIR_24 in the first group and
				// by KEY_DIR_SC_UP in the second.
				shadow_idx = KEY_DIR_24 + app.scr_hensu[269 + chr_idx];
			}
			else
			{
				shadow_idx = KEY_DIR_SC_UP + chr_idx - app.btl_ply_max;
			}
			// The same flag test hides the shadow fully; otherwise the shadow alpha is 70 percent
			// of a, so 0.5 gives 0.35.
			if ((app.btl_chr_flg2[chr_idx] & SYS_KEY_BUTTON_MOVE_END) != 0 &&
				(app.btl_chr_flg2[chr_idx] & int.MinValue)          == 0)
			{
				g3d_col_set(shadow_idx ,new Color(1 ,1 ,1 ,0));
			}
			else
			{
				g3d_col_set(shadow_idx ,new Color(1 ,1 ,1 ,a * 0.7f));
			}
		}

		//　キャラの場合，穴掘り時は消えるようにしているので，キャラが地面に達しているかどうかを調べる
		if (max_ofs == 0)
		{
			// An alpha of exactly 0 drops the model to y -7, below ground level. The height is
			// restored only when alpha goes from 0 back to non-zero, which btl_chr_alpha_now
			// tracks.
			if (alpha_tmp == 0.0)
			{
				if(GSYS.cobj_data_obj[gobj_data_idx] != null)
				{
					Vector3 pos = GSYS.cobj_data_obj[gobj_data_idx].transform.position;
					pos.y = -7.0f;
					GSYS.cobj_data_obj[gobj_data_idx].transform.position = pos;
				}
			}
			else if (app.btl_chr_alpha_now[chr_idx] == 0 &&
					 alpha_tmp != 0 && GSYS.cobj_data_obj[gobj_data_idx] != null)
			{
				Vector3 pos = GSYS.cobj_data_obj[gobj_data_idx].transform.position;
				if (chr_idx < app.btl_ply_max)
				{
					pos.y = 0;
				}
				else
				{
					// Enemies take their height from emy_pos_get using their area minus 4; players
					// go back to y 0.
					pos.y = emy_pos_get(app ,chr_idx ,app.btl_chr_area[chr_idx] - 4 ,1);
				}
				GSYS.cobj_data_obj[gobj_data_idx].transform.position = pos;
			}
			// Stores the requested alpha so the next call can detect the step from 0 to non-zero.
			app.btl_chr_alpha_now[chr_idx] = alpha_tmp;
		}
	}

	/// <summary>
	/// The index is used unchecked against cobj_data_obj; a null entry is ignored by
	/// g3d_col_set_sub.
	/// </summary>
	void	g3d_col_set(int gobj_idx ,Color col)
	{
		g3d_col_set_sub(GSYS.cobj_data_obj[gobj_idx] ,col);
	}

	/// <summary>
	/// Sets the main color of every material on every renderer under obj, including obj's own
	/// renderers.
	/// </summary>
	void g3d_col_set_sub(GameObject obj ,Color col)
	{
		if (obj != null)
		{
			int			i ,j ,gren_cnt ,len ,ren_len;
			Renderer[]	gren;

			// 自分以下のレンダラー
			gren		= obj.GetComponentsInChildren<Renderer>();
			ren_len		= gren.Length;
			for (gren_cnt = 0 ; gren_cnt < ren_len ; gren_cnt++)
			{
				len		= gren[gren_cnt].materials.Length;
				for (i  = 0 ; i < len ; i++)
				{
					gren[gren_cnt].materials[i].color = col;
				}
			}
		}
	}

	/// <summary>
	/// Seeks the object's default clip to time, in seconds. With loop set, the time first wraps by
	/// the clip length, so 2.5 s on a 1 s clip plays at 0.5 s.
	/// </summary>
	void	g3d_animation(GameObject gobj ,float time ,bool loop)
	{
		if (gobj != null)
		{
			if (loop)
			{
				time %= gobj.animation[gobj.animation.clip.name].length;
			}
			gobj.animation[gobj.animation.clip.name].time = time;
		}
	}

	/// <summary>
	/// The frame is start plus elapsed, both truncated to int. When the stop flag is set and that
	/// sum reaches the end frame, the frame holds at the end: start 10, elapsed 25 and end 30 give
	/// 30 instead of 35.
	/// </summary>
	void	M_animate2(int cobj_num)
	{
		// 基本指定アニメーション
		int ani_time = (int)cobj_ani_tim[cobj_num] + (int)cobj_ani_st[cobj_num];
		if (cobj_ani_st[cobj_num] + cobj_ani_tim[cobj_num] >= cobj_ani_ed[cobj_num] &&
			cobj_ani_stop[cobj_num] != 0)
		{
			ani_time = cobj_ani_ed[cobj_num];
		}
		M_animate2_sub(cobj_num ,ani_time ,cobj_ani_loop_flg[cobj_num]);
	}

	void	M_animate2_sub(int cobj_num ,int time ,bool loop)
	{
		// 基本指定アニメーション
		float	anime_time = time / 30.0f;
		g3d_animation(GSYS.cobj_data_obj[cobj_num] ,anime_time ,loop);
	}

	void draw3d_start_sub(int x ,int y ,int w ,int h ,float c_near ,float c_far)
	{
		// Flushes queued requests before g3d_req_init switches the camera and 2D object.
		req_flush(1);
		g3d_req_init(x ,y ,w ,h ,c_near ,c_far);
	}

	void	draw3d_start(int x ,int y ,int w ,int h)
	{
		// Uses a default clipping range of 0.1 to 1000.
		draw3d_start_sub(x ,y ,w ,h ,0.1f ,1000);
	}

	void	draw3d_end()
	{
		// Requests queued during the 3D section are flushed before g2d_req_init runs.
		req_flush(1);
		g2d_req_init(1.0f);
	}

	Vector3 draw3d_camera_pos_get()
	{
		return	gcam.camera.transform.position;
	}

	Quaternion draw3d_camera_rot_get()
	{
		return	gcam.camera.transform.rotation;
	}

	/// <summary>
	/// While cam_shake_flg is set, offsets the camera in a cycle of eight calls. (cam_shake_time /
	/// 2) &amp; 3 gives 0,0,1,1,2,2,3,3: two calls move up 0.1, two add nothing, two move right 0.2
	/// and down 0.1, and two add nothing.
	/// </summary>
	Vector3		shake_cam_chk(Vector3 cam_vec)
	{
		if (cam_shake_flg)
		{
			int	dir		= ((cam_shake_time / 2) & 3);
			if (dir == 0)
			{
				cam_vec.y	+= 0.1f;
			}
			else if (dir == 2)
			{
				cam_vec.x	+= 0.2f;
				cam_vec.y	-= 0.1f;
			}
			cam_shake_time++;
		}
		return	cam_vec;
	}

	/// <summary>
	/// Fits the game's screen_height / screen_width ratio into the full camera by resetting the
	/// rect, then narrowing and centering the axis that has spare room. This replaces the rect set
	/// by g3d_camera_init. A game ratio of 0.75 on a 0.5625 display gives vx 0.75, so the rect x is
	/// 0.125 and the width is 0.75.
	/// </summary>
	void	cam_aspect_chk()
	{
		float	os_aspect = screen_height / (float)screen_width;
		gcam.camera.rect = new Rect(0, 0 ,1 ,1);
		float	unity_aspect = gcam.camera.pixelHeight / gcam.camera.pixelWidth;

		if (os_aspect > unity_aspect)
		{
			float	vx	= unity_aspect / os_aspect;
			gcam.camera.rect = new Rect((1 - vx) * 0.5f	,0 ,vx ,1);
		}
		else
		{
			float vy	= os_aspect / unity_aspect;
			gcam.camera.rect = new Rect(0 ,(1 - vy) * 0.5f	,1 ,vy);
		}
	}


	void	draw3d_camera2(Vector3 cam ,Quaternion rot ,Vector3 up ,float fov)
	{
		// Applies any shake offset from shake_cam_chk to the position.
		gcam.camera.transform.position = shake_cam_chk(cam);
		gcam.camera.transform.up	= up;
		gcam.camera.transform.rotation = rot;
		gcam.camera.fieldOfView		= fov;
		cam_aspect_chk();
	}

	void	draw3d_camera(Vector3 cam ,Vector3 look ,Vector3 up)
	{
		gcam.camera.transform.position = cam;
		gcam.camera.transform.up	= up;
		gcam.camera.transform.LookAt(look);
	}

	/// <summary>
	/// Sets the view matrix directly; in Unity this overrides the transform for rendering until
	/// ResetWorldToCameraMatrix is called.
	/// </summary>
	void	draw3d_camera(Matrix4x4 mat)
	{
		gcam.camera.worldToCameraMatrix = mat;
	}

	/// <summary>
	/// Sets the absolute world position; null entries are skipped.
	/// </summary>
	void M_postTranslate2(int cobj_num ,float x ,float y ,float z)
	{
		if (GSYS.cobj_data_obj[cobj_num] != null)
		{
			GSYS.cobj_data_obj[cobj_num].transform.position = new Vector3(x ,y ,z);
		}
	}

	/// <summary>
	/// Transform.Rotate adds Euler degrees on top of the current rotation, whereas M_postRotate
	/// replaces the rotation.
	/// </summary>
	void M_postRotate2(int cobj_num ,float x ,float y ,float z)
	{
		Vector3			vec = new Vector3(x ,y ,z);
		if (GSYS.cobj_data_obj[cobj_num] != null)
		{
			GSYS.cobj_data_obj[cobj_num].transform.Rotate(vec);
		}
	}

	void M_postRotate(int cobj_num ,float x ,float y ,float z)
	{
		Vector3			vec = new Vector3(x ,y ,z);
		if (GSYS.cobj_data_obj[cobj_num] != null)
		{
			GSYS.cobj_data_obj[cobj_num].transform.rotation	= Quaternion.Euler(vec);
		}
	}

	/// <summary>
	/// Sets the scale relative to the parent.
	/// </summary>
	void M_postScale(int cobj_num ,float x ,float y ,float z)
	{
		Vector3			vec = new Vector3(x ,y ,z);
		if (GSYS.cobj_data_obj[cobj_num] != null)
		{
			GSYS.cobj_data_obj[cobj_num].transform.localScale	= vec;
		}
	}

	/// <summary>
	/// Holds the texture name loaded into each of the 200 texture slots; keep_read_tex_name_reset
	/// sets every slot to an empty string.
	/// </summary>
	string[]	keep_read_tex_name = new string[200];
	void		keep_read_tex_name_reset()
	{
		for (int i = 0 ; i < 200 ; i++)
		{
			keep_read_tex_name[i] = string.Empty;
		}
	}

	// 同じ名前のものは読み込みを行わないようにする
	void	set_material_sub(int obj_idx ,int tex_idx ,string tex_name ,int  dblend ,int  flg ,int reset_mode)
	{
		// Searches all 200 slots for tex_name. On a match, that slot is used and tex_idx is
		// ignored; otherwise the texture is loaded into tex_idx. For example, if "a" sits in slot
		// 5, a later call with tex_idx 9 binds slot 5.
		int		i ,data_type = -1;
		for (i = 0 ; i < 200 ; i++)
		{
			if (string.Compare(keep_read_tex_name[i] ,tex_name) == 0)
			{
				data_type = i;
				break;
			}
		}

		if (data_type == -1)
		{
			makeTexture(tex_idx ,tex_name ,1);
			// tex_idx must be below 200; this overwrites whatever name that slot held.
			keep_read_tex_name[tex_idx] = tex_name;
			data_type = tex_idx;
		}
		GSYS.set_material(obj_idx ,data_type ,dblend ,flg ,reset_mode);
	}

	// ハードシャドウ
	int		hard_shadow_chk()
	{
		string	os_name;
		int		flag = 1;
		os_name	= SystemInfo.operatingSystem;
		if (os_name.Contains("OS 2"))
		{
			flag = 0;
		}
		os_name	= SystemInfo.graphicsDeviceName;
		if (os_name.Contains("Tegra"))
		{
			flag = 0;
		}
		if (os_name.Contains("Adreno (TM) 205"))
		{
			flag = 0;
		}
		if (os_name.Contains("PowerVR"))
		{
			flag = 0;
		}
		return flag;
	}

	// Touch Event
	public void onTouchEvent()
	{
        // First handles the back key, the menu key or other key input. Because type stays 0, only
        // the touch branch runs: up to three touches are mapped to game coordinates and slots,
        // their phases produce down, up and move events, and two-finger distance drives pinch_flg.
        int                         i , j;
		int							type = 0;
		int							idx , x ,y , mx , len;
		int							chk_min , chk_max;
		Touch						touch;
	
		// Clears the positions on every call, so the current, first and last positions hold only
		// what this call sets.
		touch_pos_clr();
		
		flick_end_flg = 0;
		
		if(Input.GetKeyDown((KeyCode)KEY_DIR_15))
		{
			onKeyEventBack(0);
		}
		else if (Input.GetKeyDown(KeyCode.Menu))
		{
			onKeyEventMenu();
		}
		else
		{
			// キーボードのイベントに反応するハズ…
			icade_key_event_chk();
		}

		x = y = 0;
		if(type == 0)
		{
			len = Input.touchCount;
			if (len > 3)
			{
				len = 3;
			}
			for(i = 0 ; i < Input.touchCount ; i++)
			{
				if(i >= 3)
				{
					break;
				}
				touch = Input.GetTouch(i);

				idx = i;
				x = (int)touch.position.x;
				y = (int)touch.position.y;
				// Touch y counts from the bottom, so it is flipped to rows from the top;
				// screen_rotate also mirrors both axes.
				y = (int)(camera.pixelHeight - y);
				if (screen_rotate != 0)
				{
					x = (int)(camera.pixelWidth  - x);
					y = (int)(camera.pixelHeight - y);
				}

				// Removes the view offset and scale, so pixel 400 with view_x 80 and view_scale 2
				// becomes game x 160.
				key_newx[i] = (int)((x - view_x) / view_scale);
				key_newy[i] = (int)((y - view_y) / view_scale);

				// Moving touches pass a range of 0 to 80 to getPointerId; other touches pass
				// KEY_DIR_14 for both bounds.
				chk_min = 0;
				chk_max = 80;
				if (touch.phase != TouchPhase.Moved)
				{
					chk_min = KEY_DIR_14;
					chk_max = KEY_DIR_14;
				}

				if(gameLibWork.sys_save[KEY_DIR_6] == 0)
				{
					// When sys_save[KEY_DIR_6] is 0, the finger id is the slot. Ids of 3 and above
					// go to getPointerId with the range scaled by z = 1 and then 2, and fall back
					// to slot 2 if still unmatched.
					key_newidx[i] = touch.fingerId;
					if (key_newidx[i] >= 3)
					{
						key_newidx[i] = -1;
						for (int z = 1 ; key_newidx[i] == -1 && z < 3 ; z++)
						{
							key_newidx[i] = getPointerId(key_newx[i] ,key_newy[i] ,chk_min * z ,chk_max * z);
						}
					}
					if (key_newidx[i] == -1)
					{
						key_newidx[i] = 2;
					}
				}
				else
				{
					key_newidx[i] = getPointerId(key_newx[i] ,key_newy[i] ,chk_min ,chk_max);
				}
			}
			// Working of touch
			for(i = 0 ; i < len ; i++)
			{
				idx = i;
				touch = Input.GetTouch(i);
				// increment of strings
				switch(touch.phase)
				{
				// press
				case TouchPhase.Began:
				case TouchPhase.Stationary:
					// Every touch that has a slot and is not ending is marked. A down event is sent
					// only for a marked slot whose old_mv_x is -1, which means it is not already down.
					for (j = 0 ; j < 3 ; j++)
					{
						key_flgp[j] = 0;
					}
					for(j = 0 ; j < len ; j++)
					{
						x = key_newx[j];
						y = key_newy[j];
						mx = key_newidx[j];
						if (mx != -1 && Input.GetTouch(j).phase != TouchPhase.Ended && Input.GetTouch(j).phase != TouchPhase.Canceled)
						{
							key_flgp[j] = 1;
						}
					}
					// sys_key_old_cnt counts the downs sent; it is clamped to 0 before new ones
					// are added.
					if (sys_key_old_cnt < 0)
					{
						sys_key_old_cnt = 0;
					}
					for(j = 0 ; j < 3 ; j++)
					{
						if(key_flgp[j] != 0 && old_mv_x[key_newidx[j]] == -1)
						{
							onTouchEventSub(key_newidx[j] ,key_newx[j] ,key_newy[j] ,0);
							sys_key_old_cnt += 1;
						}
					}
					// Only the first two touches with a slot update touch_pos.
					if (i < 2 && key_newidx[i] != -1)
					{
						set_touch_pos(key_newidx[i] ,key_newx[i] ,key_newy[i]);
						if(touch.phase == TouchPhase.Began)
						{
							set_first_touch_pos(key_newidx[i] ,key_newx[i] ,key_newy[i]);
						}
					}
					break;

				// finger released or canceled
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
					// If the downs sent are at least the touch count, every slot not held by a
					// current touch, plus the ending touch's own slot, gets an up event at its
					// last position, and len drops by one for each. Otherwise only the ending
					// touch's slot is released. len is then restored, so the reduced count
					// survives only in sys_key_old_cnt.
					int len_temp = len;
					if (sys_key_old_cnt >= len)
					{
						for (j = 0 ; j < 3 ; j++)
						{
							key_flgp[j] = 1;
						}
						for(j = 0 ; j < len ; j++)
						{
							x = key_newx[j];
							y = key_newy[j];
							mx = key_newidx[j];
							if (mx != -1)
							{
								key_flgp[mx] = 0;
							}
						}
						if (key_newidx[idx] != -1)
						{
							key_flgp[key_newidx[idx]] = 1;
						}

						for(j = 0 ; j < 3 ; j++)
						{
							if(key_flgp[j] != 0)
							{
								if (old_mv_x[j] != -1)
								{
									onTouchEventSub(j ,old_mv_x[j] ,old_mv_y[j] ,1);
									len -= 1;
								}
							}
						}
					}
					else
					{
						mx = key_newidx[idx];
						if (mx != -1)
						{
							// old_mv_x of -1 marks a slot with no down pending, so no second up is
							// sent.
							if (old_mv_x[mx] != -1)
							{
								onTouchEventSub(mx ,old_mv_x[mx] ,old_mv_y[mx] ,1);
							}
						}
					}
					if (key_newidx[i] != -1)
					{
						set_last_touch_pos(key_newidx[i] ,key_newx[i] ,key_newy[i]);
					}
					sys_key_old_cnt = len;
					len = len_temp;
					break;
				}

				// A moving touch sets idx to -1 so that no touch is excluded; otherwise the touch
				// handled above is skipped in the move scan.
				if(touch.phase == TouchPhase.Moved)
				{
					idx = -1;
				}
				for(j = 0 ; j < len ; j++)
				{
					if (key_newidx[j] != -1)
					{
						x = key_newx[j];
						y = key_newy[j];
						mx = key_newidx[j];
						if (j != idx && old_mv_x[mx] != -1)
						{
							// Sends a move only on a changed position; onTouchEventSub also drops
							// moves of under 3 units on both axes.
							if(old_mv_x[mx] != x || old_mv_y[mx] != y)
							{
								onTouchEventSub(mx ,x ,y ,2);
								if (j < 2)
								{
									set_touch_pos(key_newidx[j] ,key_newx[j] ,key_newy[j]);
								}
							}
						}
					}
				}
			}
			// Check a pinch
			if (len >= 2)
			{
				Touch	t0	= Input.GetTouch(0);
				Touch	t1	= Input.GetTouch(1);
				pinch_dist	= Vector2.Distance(t0.position ,t1.position);
				// 9999 is the value stored at reset, when no reference distance exists.
				if (pinch_old_dist != 9999)
				{
					float dist	= (pinch_dist - pinch_old_dist);
					if (pinch_flg == 0)
					{
						if (dist < 0)
						{
							dist *= -1;
						}
						if (dist > 50)
						{
							pinch_flg = 1;
							touch_pos_clr();
						}
					}
					else
					{
						if (dist > 3)
						{
							pinch_flg = 3;
						}
						else if (dist < -3)
						{
							pinch_flg = 2;
						}
						else
						{
							pinch_flg = 1;
						}
					}
				}
				if (pinch_flg != 0 || pinch_old_dist == 9999)
				{
					pinch_old_dist  = pinch_dist;
				}
			}
			else
			{
				// Fewer than two touches ends any pinch and resets the reference distance.
				if (pinch_flg != 0)
				{
					touch_pos_clr();
				}
				pinch_flg		= 0;
				pinch_old_dist  = 9999;
			}
		}
		else
		{
			// The left mouse button acts as a single touch: press or hold is handled like Began,
			// and release like Ended.
			if (Input.GetMouseButtonDown(0) ||
				Input.GetMouseButtonUp(0) ||
				Input.GetMouseButton(0))
			{
				idx = i = 0;
				len = 1;
				chk_min = 0;
				chk_max = 80;
				if (!Input.GetMouseButton(0))
				{
					chk_min = KEY_DIR_14;
					chk_max = KEY_DIR_14;
				}
				x = (int)Input.mousePosition.x;
				y = (int)Input.mousePosition.y;
				y = (int)(camera.pixelHeight - y);
				if (screen_rotate != 0)
				{
					x = (int)(camera.pixelWidth  - x);
					y = (int)(camera.pixelHeight - y);
				}

				key_newx[i] = (int)((x - view_x) / view_scale);
				key_newy[i] = (int)((y - view_y) / view_scale);

				if(gameLibWork.sys_save[KEY_DIR_6] == 0)
				{
					key_newidx[i] = 0;
					if (key_newidx[i] >= 3)
					{
						key_newidx[i] = getPointerId(key_newx[i] ,key_newy[i] ,chk_min ,chk_max);
					}
				}
				else
				{
					key_newidx[i] = getPointerId(key_newx[i] ,key_newy[i] ,chk_min ,chk_max);
				}

				if(Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
				{
					for (i = 0 ; i < 3 ; i++)
					{
						key_flgp[i] = 0;
					}
					for(i = 0 ; i < len ; i++)
					{
						x = key_newx[i];
						y = key_newy[i];
						mx = key_newidx[i];
						if (mx != -1)
						{
							key_flgp[mx] = 1;
						}
					}
					if (sys_key_old_cnt < 0)
					{
						sys_key_old_cnt = 0;
					}
					for(i = 0 ; i < 3 ; i++)
					{
						if(key_flgp[i] != 0 && old_mv_x[i] == -1)
						{
							onTouchEventSub(i ,key_newx[i] ,key_newy[i] ,0);
							sys_key_old_cnt += 1;
						}
					}
					set_touch_pos(key_newidx[0] ,key_newx[0] ,key_newy[0]);
					if(Input.GetMouseButtonDown(0))
					{
						set_first_touch_pos(key_newidx[0] ,key_newx[0] ,key_newy[0]);
					}
				}
				else if(Input.GetMouseButtonUp(0))
				{
					int len_temp = len;
					if (sys_key_old_cnt >= len)
					{
						for (i = 0 ; i < 3 ; i++)
						{
							key_flgp[i] = 1;
						}
						for(i = 0 ; i < len ; i++)
						{
							x = key_newx[i];
							y = key_newy[i];
							mx = key_newidx[i];
							if (mx != -1)
							{
								key_flgp[mx] = 0;
							}
						}
						if (key_newidx[idx] != -1)
						{
							key_flgp[key_newidx[idx]] = 1;
						}
						for(i = 0 ; i < 3 ; i++)
						{
							if(key_flgp[i] != 0 && old_mv_x[i] != -1)
							{
								onTouchEventSub(i ,old_mv_x[i] ,old_mv_y[i] ,1);
								len -= 1;
							}
						}
					}
					else
					{
						mx = key_newidx[idx];
						if (mx != -1)
						{
							if (old_mv_x[mx] != -1)
							{
								onTouchEventSub(mx ,old_mv_x[mx] ,old_mv_y[mx] ,1);
							}
						}
					}
					set_last_touch_pos(key_newidx[0] ,key_newx[0] ,key_newy[0]);
					sys_key_old_cnt = len;
					len = len_temp;
				}
				if(Input.GetMouseButton(0))
				{
					idx = -1;
				}
				for(i = 0 ; i < len ; i++)
				{
					if (key_newidx[i] != -1)
					{
						x = key_newx[i];
						y = key_newy[i];
						mx = key_newidx[i];
						if (i != idx && old_mv_x[mx] != -1)
						{
							if(old_mv_x[mx] != x || old_mv_y[mx] != y)
							{
								onTouchEventSub(mx ,x ,y ,2);
							}
						}
						if (i == 0)
						{
							set_touch_pos(key_newidx[i] ,key_newx[i] ,key_newy[i]);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Records an event for slot idx. ev 0, 1 and 2 are down, up and move, stored as codes 0, 2 and
	/// 1 in the next entry of the sys_touch_swap buffer. A move of under 3 units on both axes from
	/// the last position returns before anything is written.
	/// </summary>
	public void onTouchEventSub(int idx ,int x ,int y ,int ev)
	{
		int	ct ,dx ,dy;
		if(ev == 2)
		{
			dx = old_mv_x[idx] - x;
			dy = old_mv_y[idx] - y;
			if(dx < 0)
			{
				dx *= -1;
			}
			if(dy < 0)
			{
				dy *= -1;
			}
			if(dx < 3 && dy < 3)
			{
				return;
			}
		}
		// old_mv_x/y keep the position as passed in, which onTouchEvent compares against;
		// old_mv_x2/y2 keep the canvas-converted position.
		old_mv_x[idx] = x;
		old_mv_y[idx] = y;

		// With canvas_rotate 180, the far-corner offset is computed on first use, while
		// calac_key_x is still -9999; the point is then taken relative to that offset and mirrored
		// within the touch screen area.
		if(canvas_rotate == 180)
		{
			if(calac_key_x == -9999)
			{
				calac_key_x = sys_width  - (touch_offwidth  + touch_screen_width);
				calac_key_y = sys_height - (touch_offheight + touch_screen_height);
			}
			x -= calac_key_x;
			y -= calac_key_y;
			x = touch_screen_width  - x;
			y = touch_screen_height - y;
		}
		else
		{
			x -= touch_offwidth;
			y -= touch_offheight;
		}
		// Scales to canvas units, so canvas_scale 2 turns x 300 into 150.
		x = (int) (x / canvas_scale);
		y = (int) (y / canvas_scale);

		old_mv_x2[idx] = x;
		old_mv_y2[idx] = y;
		ct = sys_touch_on_cnt[sys_touch_swap];
		// The write position wraps, so after SYS_TOUCH_MAX events in one buffer the oldest entries
		// are overwritten.
		sys_touch_on_cnt[sys_touch_swap] = (sys_touch_on_cnt[sys_touch_swap] + 1) % SYS_TOUCH_MAX;
		switch(ev)
		{
			case 0:
			shared_data.touch_sensor_flg = 1;
			sys_touch_on_buff[sys_touch_swap ,ct ,0] = 0;
			sys_touch_on_buff[sys_touch_swap ,ct ,1] = x;
			sys_touch_on_buff[sys_touch_swap ,ct ,2] = y;
			break;
			case 1:
			sys_touch_on_buff[sys_touch_swap ,ct ,0] = 2;
			sys_touch_on_buff[sys_touch_swap ,ct ,1] = x;
			sys_touch_on_buff[sys_touch_swap ,ct ,2] = y;
			// An up resets the slot to -1, which onTouchEvent reads as no finger down.
			old_mv_x[idx] = -1;
			old_mv_y[idx] = -1;
			old_mv_x2[idx] = -1;
			old_mv_y2[idx] = -1;
			break;
			case 2:
			sys_touch_on_buff[sys_touch_swap ,ct ,0] = 1;
			sys_touch_on_buff[sys_touch_swap ,ct ,1] = x;
			sys_touch_on_buff[sys_touch_swap ,ct ,2] = y;
			break;
			default:
			break;
		}
	}

	/// <summary>
	/// Stores slot idx clamped to 0..disp_width and 0..disp_height, so -5 becomes 0 and disp_width
	/// + 10 becomes disp_width.
	/// </summary>
	public void	set_touch_pos(int idx ,int x ,int y)
	{
		touch_pos_x[idx] = x;
		touch_pos_y[idx] = y;
		if (touch_pos_x[idx] < 0)
		{
			touch_pos_x[idx] = 0;
		}
		else if (touch_pos_x[idx] > disp_width)
		{
			touch_pos_x[idx] = disp_width;
		}
		if (touch_pos_y[idx] < 0)
		{
			touch_pos_y[idx] = 0;
		}
		else if(touch_pos_y[idx] > disp_height)
		{
			touch_pos_y[idx] = disp_height;
		}
	}

	/// <summary>
	/// Uses the same clamping as set_touch_pos for the release position.
	/// </summary>
	public void	set_last_touch_pos(int idx ,int x ,int y)
	{
		last_touch_pos_x[idx] = x;
		last_touch_pos_y[idx] = y;
		if (last_touch_pos_x[idx] < 0)
		{
			last_touch_pos_x[idx] = 0;
		}
		else if (last_touch_pos_x[idx] > disp_width)
		{
			last_touch_pos_x[idx] = disp_width;
		}
		if (last_touch_pos_y[idx] < 0)
		{
			last_touch_pos_y[idx] = 0;
		}
		else if(last_touch_pos_y[idx] > disp_height)
		{
			last_touch_pos_y[idx] = disp_height;
		}
	}

	/// <summary>
	/// Uses the same clamping as set_touch_pos for the press position.
	/// </summary>
	public void	set_first_touch_pos(int idx ,int x ,int y)
	{
		first_touch_pos_x[idx] = x;
		first_touch_pos_y[idx] = y;
		if (first_touch_pos_x[idx] < 0)
		{
			first_touch_pos_x[idx] = 0;
		}
		else if (first_touch_pos_x[idx] > disp_width)
		{
			first_touch_pos_x[idx] = disp_width;
		}
		if (first_touch_pos_y[idx] < 0)
		{
			first_touch_pos_y[idx] = 0;
		}
		else if(first_touch_pos_y[idx] > disp_height)
		{
			first_touch_pos_y[idx] = disp_height;
		}
	}

	/// <summary>
	/// Sets the current, first and last positions of all three slots to -1.
	/// </summary>
	public void		touch_pos_clr()
	{
		for (int i = 0 ; i < 3 ; i++)
		{
			touch_pos_x[i] = -1;
			touch_pos_y[i] = -1;
			last_touch_pos_x[i] = -1;
			last_touch_pos_y[i] = -1;
			first_touch_pos_x[i] = -1;
			first_touch_pos_y[i] = -1;
		}
	}
}
