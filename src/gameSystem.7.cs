/*
 * Runs the per-frame driver and a set of game helpers that share the `gameLibWork`/`app` work area
 * and `shared_data`. `game_exec` polls touch, sound and keys, moves the `kakin_req_flg` request
 * through the `Binding` plugin calls, paints, steps `gameMode` through a short startup sequence
 * and then registers the on-screen keys for each frame. `set_screen_size` fits a 960x640 logical
 * area to the camera and records the offsets that the key positions use. The stat helpers keep
 * three slots per character and stat in `scr_hensu` (base, bonus, add) and cap their sum at 9999.
 * The monster helpers choose a random group into `now_monster_group_tbl` with `srnd`, and then
 * load each member's data from a file buffer.
 */
using System.Text;
using UnityEngine;
public partial class gameSystem
{
	/// <summary>
	/// Runs one frame. It polls input, then sends key request -2, then does purchase handling,
	/// paint and mode work, then sends request -3 (unless `key_off_stop_cnt` is counting down) and
	/// finishes with `sys_key_ctrl_end`. The early returns in the `kakin_req_flg == 8` branch skip
	/// everything after them, including paint and the closing key calls.
	/// </summary>
	public void game_exec()
	{
		int keyW;
		int keyH;
		int keyOn = 0;
		// `not_render_flg` is set by `not_flip_cnt_ctrl`. While it is nonzero, touch and
		// double-touch events are not polled.
		if(not_render_flg == 0)
		{
			this.onTouchEvent();
			this.double_touch_ctrl();
		}
		Velroren.SndDrv.snd_drv_ctrl();
		this.sys_touch_ctrl();
		this.key_ctrl();
		this.icade_key_ctrl();
		this.sys_key_req(-2, -1, -1, -1, -1, 0, 0);
		this.drag_area_reset();
		if(kakin_req_flg == 8)
		{
			// While a pause wait or pause is active, the dialog is not polled. The screen is
			// filled and the frame ends.
			if(GSYS.next_pause_wait == 0 && GSYS.next_pause_on == 0)
			{
				// A result other than -1 means the dialog is still open, so the frame returns here
				// and stays in state 8.
				if(Binding.priritec_point_dialog() != -1)
				{
					return;
				}
				// Once the dialog reports -1, the added points are applied, the plugin is closed
				// and the state returns to 0. Control then falls through to the paint check in the
				// same frame.
				kakin_point_set(gameLibWork, Binding.user_priritec_point_add_get());
				Binding.priritec_plugin_end();
				kakin_req_flg = 0;
			}
			else
			{
				fillRectRGB(0, 0, screen_width, screen_height, -16777216, -1, 1);
				return;
			}
		}
		// `kakin_req_flg` can never be 8 here, because state 8 either returns above or is reset to
		// 0. Paint runs when nothing is requested or when an answer or cancel flag is set.
		// Otherwise 6 starts a buy, 7 starts a check, and any other value closes the plugin and
		// clears the request.
		if(kakin_req_flg == 0 || kakin_ans_flg != 0 || kakin_cancel_flg != 0)
		{
			paint(gameLibWork);
		}
		else if(kakin_req_flg == 6)
		{
			// The state is set to 8 before the plugin starts, so the next frame goes to the
			// dialog-polling branch at the top.
			kakin_req_flg = 8;
			Binding.priritec_plugin_init();
			Binding.priritec_point_buy();
		}
		else if(kakin_req_flg == 7)
		{
			kakin_req_flg = 8;
			Binding.priritec_plugin_init();
			Binding.priritec_point_chk();
		}
		else if(kakin_req_flg != 0)
		{
			Binding.priritec_plugin_end();
			kakin_req_flg = 0;
		}
		this.vib_ctrl();
		this.voice_play_chk();
		// Startup takes three frames: 0 goes to 1, 1 goes to 3, and 3 goes to 4 and requests two
		// unflipped frames. The fourth frame and every later one use the default branch.
		switch(this.gameWork.gameMode)
		{
			case 0:
			{
				this.shared_data.sys_window_flg = KEY_DIR_20;
				this.shared_data.syswindow_key_on_wait = 0;
				// Initialisation for mode 0 runs only once, because the mode moves on at the end
				// of the case.
				this.shared_data.crack_flg = this.crack_chk();
				this.model_name = Binding.model_name_get();
				this.xplay_ctrl_init();
				this.notify_ctrl_init();
				this.gameWork.gameMode = 1;
				break;
			}
			case 1:
			case 2:
			{
				this.gameWork.gameMode = 3;
				break;
			}
			case 3:
			{
				// `not_flip_cnt_ctrl` turns this 2 into `not_flip_cnt_w` = 3, so `not_render_flg`
				// stays set for its next three calls.
				this.gameLibWork.not_flip_cnt = 2;
				this.gameWork.gameMode = 4;
				break;
			}
			default:
			{
				keyOn = 0;
				this.xplay_ctrl();
				if(this.shared_data.key_spr_not_draw == 0)
				{
					int keyX;
					int keyY;
					int margin;
					int scale;
					// Any bit of `sys_window_flg` that is also in the mask 545 cancels the pending
					// key-on wait.
					if((this.shared_data.sys_window_flg & 545) != 0)
					{
						this.shared_data.syswindow_key_on_wait = 0;
					}
					// Keys are registered only when `heal_auto_pha` is 0, and then only if the
					// key-on wait is still counting down or the window flags and menu flags allow
					// it.
					if(this.gameLibWork.heal_auto_pha == 0 && (this.shared_data.syswindow_key_on_wait > 0 || ((this.shared_data.sys_window_flg & 257) == 0 && ((this.shared_data.sys_window_flg & KEY_DIR_20) == 0 && this.shared_data.precious_menu_flg == 0 && this.shared_data.result_menu_flg == 0 && (this.shared_data.sys_window_flg & KEY_DIR_4) != 0 || (this.shared_data.sys_window_flg & KEY_DIR_ASTER) == 0))))
					{
						int btnType = this.select_btn_typ_get(this.gameLibWork);
						if(btnType != 0)
						{
							scale = 100;
							// Positions use 960x640 logical coordinates. Adding `disp_size_ofs`
							// and `screen_ofy` from `set_screen_size` keeps the key in place when
							// the screen is wider or taller than that.
							keyX = 756 + this.disp_size_ofs;
							keyY = 448 + this.screen_ofy;
							// The size is the image size plus `KEY_DIR_28` times scale/100. Scale
							// 100 leaves it unchanged.
							this.sys_key_req(10, keyX, keyY, (this.get_sys_image_size(0, 0) + KEY_DIR_28) * scale / 100, (this.get_sys_image_size(0, 1) + KEY_DIR_28) * scale / 100, 1, 2);
						}
						// The movement key is registered only while `sys_save[KEY_DIR_16]` is set
						// and `sys_save[KEY_DIR_19]` is clear. `xplay_ctrl` sets
						// `sys_save[KEY_DIR_19]` while a controller is reported.
						if(this.gameLibWork.sys_save[KEY_DIR_16] != 0 && this.gameLibWork.sys_save[KEY_DIR_19] == 0)
						{
							if((this.shared_data.sys_window_flg & KEY_DIR_4) != 0 && this.shared_data.syswindow_key_on_wait < KEY_DIR_1)
							{
								this.shared_data.syswindow_key_on_wait = KEY_DIR_1;
							}
							// With no movement bits in `joy`, the stored direction goes back to
							// -1.
							if((this.gameLibWork.joy & DEF_KEY_MOVE) == 0L)
							{
								this.shared_data.key_deg = -1;
							}
							// This x subtracts `disp_size_ofs`, while the key at 108 adds it. On a
							// wide screen the two keys therefore move apart toward opposite sides.
							keyX = 14 + this.shared_data.key_disp_ofs[0].ofsX - this.disp_size_ofs;
							keyY = 370 + this.shared_data.key_disp_ofs[0].ofsY + this.screen_ofy;
							// The touch rectangle is 60 wider and taller than the image and
							// centred on it. For example, x 14 becomes 14 - 30 = -16, and the
							// width becomes keyW + 60.
							margin = 60;
							keyW = this.get_sys_image_size(2, 0);
							keyH = this.get_sys_image_size(2, 1);
							// Setting value 2 scales the pad image by `KEY_ALL_WORK_IDX` percent.
							if(this.gameLibWork.sys_save[KEY_DIR_16] == 2)
							{
								keyW = keyW * KEY_ALL_WORK_IDX / 100;
								keyH = keyH * KEY_ALL_WORK_IDX / 100;
							}
							// `keyOn` records that the pad was registered this frame, so `key_deg`
							// is not reset after the switch.
							keyOn = 1;
							this.sys_key_req_num_tag(0, 6);
							this.sys_key_req(KEY_DIR_MOVE, keyX - margin / 2, keyY - margin / 2, keyW + margin, keyH + margin, 1, 3);
							if(this.gameLibWork.menu_return[0] == 0)
							{
								this.shared_data.menuKeyChk = _KEY_DIR_SOFT1;
							}
						}
					}
					else if((this.shared_data.sys_window_flg & 1) != 0)
					{
						// This area covers the whole physical screen. Its origin is moved back by
						// the screen offsets so that it starts at the real screen corner.
						this.sys_key_req(10, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 2, 2);
					}
					if(this.gameLibWork.menu_return[0] == 1)
					{
						this.shared_data.menuKeyChk = _KEY_DIR_SOFT1;
					}
				}
				else
				{
					this.shared_data.menuKeyChk = _KEY_DIR_SOFT1;
				}
				// Masking with -914 clears exactly the bits set in 913 and keeps all other bits.
				// Those window flags therefore last one frame unless they are set again.
				this.shared_data.sys_window_flg = this.shared_data.sys_window_flg & -914;
				if(this.shared_data.syswindow_key_on_wait > 0)
				{
					this.shared_data.syswindow_key_on_wait--;
				}
				break;
			}
		}
		this.notify_ctrl();
		if(keyOn == 0)
		{
			this.shared_data.key_deg = -1;
		}
		if(this.shared_data.key_off_stop_cnt > 0)
		{
			this.shared_data.key_off_stop_cnt--;
		}
		else
		{
			this.sys_key_req(-3, -1, -1, -1, -1, 0, 0);
		}
		this.sys_key_ctrl_end();
		this.drag_area_clr();
	}
	/// <summary>
	/// Turns a request in `not_flip_cnt` into a countdown. For example, `not_flip_cnt` = 2 gives
	/// `not_flip_cnt_w` = 3, which is decremented at once. `not_render_flg` is then 1 for this call
	/// and the next two, and 0 from the fourth call on.
	/// </summary>
	public void not_flip_cnt_ctrl()
	{
		not_render_flg = 0;
		if(this.gameLibWork.not_flip_cnt > 0)
		{
			this.gameLibWork.not_flip_cnt_w = (short)(this.gameLibWork.not_flip_cnt + 1);
			this.gameLibWork.not_flip_cnt = 0;
		}
		if(this.gameLibWork.not_flip_cnt_w > 0)
		{
			this.gameLibWork.not_flip_cnt_w--;
			not_render_flg = 1;
		}
	}
	/// <summary>
	/// Sets the three stored move positions and the last move position to -1, and clears the event
	/// time and timers.
	/// </summary>
	private void key_old_posi_work_init()
	{
		for(int i = 0; i < 3; i++)
		{
			old_mv_x[i] = (old_mv_y[i] = -1);
		}
		old_ev_time = 0L;
		sys_key_old_cnt = -1L;
		this.last_mv_y = (this.last_mv_x = -1);
		this.last_mv_timer = 0;
	}
	/// <summary>
	/// Clears `KEY_DIR_23` data-delete flags and 200 texture-delete flags, plus the battle texture
	/// flags.
	/// </summary>
	private void obj_del_flg_ini()
	{
		int i = 0;
		while(i < KEY_DIR_23)
		{
			this.cobj_data_del_flg[i] = false;
			i++;
		}
		i = 0;
		while(i < 200)
		{
			this.cobj_tex_del_flg[i] = false;
			i++;
		}
		GSYS.btl_release_tex_flg = false;
		GSYS.btl_release_tex_flg2 = false;
		GSYS.game_btl_flg = false;
	}
	/// <summary>
	/// Resets input, camera-shake and flash state, key registration and delete flags. It then
	/// rebuilds tables, canvas and menu. Both `menuKeyTrg` and `shared_data.menuKeyChk` start at 0.
	/// </summary>
	public void game_sys_init()
	{
		backKeyTrg = backKeyChk = 0L;
		backKeyPadFlg = (backKeyOnFlg = 0);
		touch_time = 0L;
		req_efe_idx = 0;
		cam_shake_time = 0;
		cam_shake_set_id = -1;
		cam_shake_flg = false;
		cam_flush_flg[0] = (cam_flush_flg[1] = (cam_flush_flg[2] = false));
		menuKeyTrg = 0L;
		this.shared_data.menuKeyChk = 0L;
		this.key_old_posi_work_init();
		sys_key_init(640, 960);
		this.sys_key_req_init();
		this.obj_del_flg_ini();
		this.gameLibWork.vib_cnt = 0;
		this.sjis_tbl_set();
		this.refarsiaCanvas(this.gameLibWork);
		this.menu_init();
		pinch_flg = 0;
	}
	/// <summary>
	/// Calls `Handheld.Vibrate` once per call while `vib_cnt` is positive, so `vib_cnt` counts
	/// calls rather than time.
	/// </summary>
	public void vib_ctrl()
	{
		if(this.gameLibWork.vib_cnt > 0)
		{
			Handheld.Vibrate();
			this.gameLibWork.vib_cnt--;
		}
	}
	/// <summary>
	/// Keeps a 960x640 logical area fully visible and extends the other axis to match the camera
	/// aspect. For example, a 1920x960 camera gives aspect 2 and width 1280, so `screen_ofx` =
	/// (1280 - 960) / 2 = 160. A 960x960 camera gives aspect 1 and width 640 &lt; 960, so the
	/// height becomes 960 and `screen_ofy` = 160.
	/// </summary>
	private void set_screen_size()
	{
		screen_width = 960;
		screen_height = 640;
		screen_ofx = 0;
		screen_ofy = 0;
		screen_rotate = 0;
		disp_size_ofs = 0;
		set_draw_ofs(0f, 0f);
		float aspect = Glb.Wk.main_camear.pixelWidth / Glb.Wk.main_camear.pixelHeight;
		float width = 640f * aspect;
		if(width < 960f)
		{
			// If the width would be narrow, the height grows instead, and the 640 rows are centred
			// with `screen_ofy`.
			float height = 960f / aspect;
			screen_width = 960;
			screen_height = (int)height;
			screen_ofy = (screen_height - 640) / 2;
			set_draw_ofs(0f, (float)this.screen_ofy);
			return;
		}
		screen_width = (int)width;
		screen_height = 640;
		screen_ofx = (screen_width - 960) / 2;
		disp_size_ofs = screen_ofx;
		set_draw_ofs((float)this.screen_ofx, 0f);
	}
	private void xplay_ctrl_init()
	{
		xplay_flg = xplay_chk();
		this.xplay_chk_cnt = 0;
	}
	/// <summary>
	/// With `xplay_flg` set, `xplay_key_chk` is polled only when the counter reaches 0, and the
	/// counter is then reloaded with `KEY_DIR_18`. That is one poll every `KEY_DIR_18` + 1 calls.
	/// Otherwise `sys_save[KEY_DIR_19]` simply follows whether `icade_btn_on_cnt` is positive.
	/// </summary>
	private void xplay_ctrl()
	{
		if(xplay_flg != 0)
		{
			if(this.xplay_chk_cnt == 0)
			{
				int keyState = xplay_key_chk();
				if(keyState != 0)
				{
					if(this.gameLibWork.sys_save[KEY_DIR_19] == 0)
					{
						this.gameLibWork.sys_save[KEY_DIR_19] = 1;
					}
					// 99999 keeps the button count positive, so the other branch reads it as held.
					this.icade_btn_on_cnt = 99999;
				}
				else
				{
					if(this.gameLibWork.sys_save[KEY_DIR_19] != 0)
					{
						this.gameLibWork.sys_save[KEY_DIR_19] = 0;
					}
					this.icade_btn_on_cnt = 0;
				}
				this.xplay_chk_cnt = KEY_DIR_18;
				return;
			}
			this.xplay_chk_cnt--;
			return;
		}
		else
		{
			if(this.icade_btn_on_cnt > 0)
			{
				if(this.gameLibWork.sys_save[KEY_DIR_19] == 0)
				{
					this.gameLibWork.sys_save[KEY_DIR_19] = 1;
				}
			}
			else if(this.gameLibWork.sys_save[KEY_DIR_19] != 0)
			{
				this.gameLibWork.sys_save[KEY_DIR_19] = 0;
			}
			return;
		}
	}
	/// <summary>
	/// Draws cell `idx` from a sheet with `map_cel_line_x` cells per row. For example, with 16
	/// cells per row and size 16, idx 35 is column 3, row 2, so sx = 48 and sy = 32. An idx at or
	/// above `SYS_KEY_BUTTON_ON` draws nothing.
	/// </summary>
	private void id_drawImageNum(gameSystem.GameLib app, int idx, int x, int y)
	{
		if(idx >= SYS_KEY_BUTTON_ON)
		{
			return;
		}
		int sx = idx % app.map_cel_line_x * app.map_cel_size;
		int sy = idx / app.map_cel_line_x * app.map_cel_size;
		this.drawAtPointMapBuff_Write_id(this.shared_data.map_write_texture, x, y, sx, sy, app.map_cel_size, app.map_cel_size, 1);
	}
	/// <summary>
	/// Computes the level stat times the rank percentage, truncated, plus a per-character
	/// correction. For example, 200 × 110 / 100 + 5 = 225.
	/// </summary>
	private short lv_base_data_get(gameSystem.GameLib app, int get_stat, int idx, int lv)
	{
		return (short)(this.stat_tbl[lv][get_stat] * this.lvup_par_tbl[this.chr_up_rank[idx][get_stat]] / 100 + this.chr_stat_hosei[idx][get_stat]);
	}
	/// <summary>
	/// Rebuilds all six base stats from the level in `scr_hensu[738 + idx]`. Each one is followed
	/// by `stat_add_set` in mode 1 with 0 added, which reruns `all_stat_add` and applies the 9999
	/// caps.
	/// </summary>
	private void lvup_dat_set(gameSystem.GameLib app, int idx, int exp_flg)
	{
		app.scr_hensu[402 + idx] = this.lv_base_data_get(app, 0, idx, (int)app.scr_hensu[738 + idx]);
		this.stat_add_set(app, idx, 0, 0, 1);
		app.scr_hensu[418 + idx] = this.lv_base_data_get(app, 1, idx, (int)app.scr_hensu[738 + idx]);
		this.stat_add_set(app, idx, 1, 0, 1);
		app.scr_hensu[474 + idx] = this.lv_base_data_get(app, 2, idx, (int)app.scr_hensu[738 + idx]);
		this.stat_add_set(app, idx, 2, 0, 1);
		app.scr_hensu[490 + idx] = this.lv_base_data_get(app, 3, idx, (int)app.scr_hensu[738 + idx]);
		this.stat_add_set(app, idx, 3, 0, 1);
		app.scr_hensu[498 + idx] = this.lv_base_data_get(app, 4, idx, (int)app.scr_hensu[738 + idx]);
		this.stat_add_set(app, idx, 4, 0, 1);
		app.scr_hensu[506 + idx] = this.lv_base_data_get(app, 5, idx, (int)app.scr_hensu[738 + idx]);
		this.stat_add_set(app, idx, 5, 0, 1);
		// Slots 394 and 410 are set to the full totals of stats 0 and 1. The stat helpers only
		// ever lower these values to a new total.
		app.scr_hensu[394 + idx] = (short)((int)app.scr_hensu[402 + idx] + (int)app.scr_hensu[546 + idx] + (int)app.scr_hensu[722 + idx]);
		app.scr_hensu[410 + idx] = (short)((int)app.scr_hensu[418 + idx] + (int)app.scr_hensu[554 + idx] + (int)app.scr_hensu[730 + idx]);
		// For `exp_flg` 0 the next-level amount is added to the two-slot value at 746 + idx×2. For
		// 2 it replaces that value, and any other value leaves it as it is.
		if(exp_flg == 0)
		{
			this.sint_add(app, app.scr_hensu, 746 + idx * 2, this.ply_next_lv[(int)app.scr_hensu[738 + idx]]);
		}
		else if(exp_flg == 2)
		{
			this.sint_set(app, app.scr_hensu, 746 + idx * 2, this.ply_next_lv[(int)app.scr_hensu[738 + idx]]);
		}
		this.analytics_check_AllLevelStop(app);
	}
	/// <summary>
	/// Collects percentage modifiers from equipment, gems and skills, and turns them into the add
	/// slot for each of the six stats. For example, base 500, bonus 100 and 25% give add 150.
	/// </summary>
	private void all_stat_add(gameSystem.GameLib app, int chr, int hp_mode)
	{
		int soubiNum = 3;
		int total;
		int i;
		int j;
		int[] upPer = new int[8];
		int[] addIdx = new int[]
		{
			722, 
			730, 
			928, 
			936, 
			952, 
			944
		};
		int[] bonusIdx = new int[]
		{
			546, 
			554, 
			562, 
			570, 
			586, 
			578, 
			968, 
			976
		};
		int[] baseIdx = new int[]
		{
			402, 
			418, 
			474, 
			490, 
			498, 
			506
		};
		for(i = 0; i < 8; i++)
		{
			upPer[i] = 0;
		}
		for(i = 0; i < soubiNum; i++)
		{
			// Only equipment ids in [`KEY_DIR_ANA_ALL`, 264) count. Their row in `equ_up_stat_tbl`
			// is the id minus `KEY_DIR_ANA_ALL`.
			if(app.scr_hensu[this.soubi_idx_tbl[i] + chr] >= KEY_DIR_ANA_ALL && app.scr_hensu[this.soubi_idx_tbl[i] + chr] < 264)
			{
				for(j = 0; j < 8; j++)
				{
					upPer[j] += this.equ_up_stat_tbl[app.scr_hensu[this.soubi_idx_tbl[i] + chr] - KEY_DIR_ANA_ALL][j];
				}
			}
		}
		if(chr < this.gem_equ_idx_tbl.Length)
		{
			for(i = 0; i < 8; i++)
			{
				// A gem slot value of -1 is empty. Bits 6 to 12 give the gem number, read from
				// rows starting at 200. For example, value 197 gives (197 >> 6) & 127 = 3, so the
				// row is 203 - `KEY_DIR_ANA_ALL`.
				if(app.scr_hensu[this.gem_equ_idx_tbl[chr] + i] != -1)
				{
					for(j = 0; j < 8; j++)
					{
						upPer[j] += this.equ_up_stat_tbl[(app.scr_hensu[this.gem_equ_idx_tbl[chr] + i] >> 6 & 127) + 200 - KEY_DIR_ANA_ALL][j];
					}
				}
			}
		}
		this.get_skill_per_up(app, chr, upPer);
		for(i = 0; i < 8; i++)
		{
			// Clamping at -100 means the add can at most cancel base + bonus, which leaves a total
			// of 0.
			if(upPer[i] < -100)
			{
				upPer[i] = -100;
			}
			if(i < 6)
			{
				total = app.scr_hensu[baseIdx[i] + chr] + app.scr_hensu[bonusIdx[i] + chr];
				app.scr_hensu[addIdx[i] + chr] = (short)(total * upPer[i] / 100);
				if(i == 0)
				{
					total = app.scr_hensu[baseIdx[i] + chr] + app.scr_hensu[bonusIdx[i] + chr] + app.scr_hensu[addIdx[i] + chr];
					// If the total passes 9999, the add is cut. For example, base 9000 and bonus
					// 500 at 20% give add 1900, which is cut to 9999 - 9500 = 499.
					if(total > 9999)
					{
						app.scr_hensu[addIdx[i] + chr] = (short)(9999 - (app.scr_hensu[baseIdx[i] + chr] + app.scr_hensu[bonusIdx[i] + chr]));
					}
					// With `hp_mode` 0, slot 394 is lowered to the new total if it is above it.
					// Other modes leave slot 394 as it is.
					if(hp_mode == 0 && app.scr_hensu[baseIdx[i] + chr] + app.scr_hensu[bonusIdx[i] + chr] + app.scr_hensu[addIdx[i] + chr] < app.scr_hensu[394 + chr])
					{
						app.scr_hensu[394 + chr] = (short)(app.scr_hensu[baseIdx[i] + chr] + app.scr_hensu[bonusIdx[i] + chr] + app.scr_hensu[addIdx[i] + chr]);
					}
				}
				else if(i == 1)
				{
					total = app.scr_hensu[baseIdx[i] + chr] + app.scr_hensu[bonusIdx[i] + chr] + app.scr_hensu[addIdx[i] + chr];
					if(total > 9999)
					{
						app.scr_hensu[addIdx[i] + chr] = (short)(9999 - (app.scr_hensu[baseIdx[i] + chr] + app.scr_hensu[bonusIdx[i] + chr]));
					}
					if(hp_mode == 0 && app.scr_hensu[baseIdx[i] + chr] + app.scr_hensu[bonusIdx[i] + chr] + app.scr_hensu[addIdx[i] + chr] < app.scr_hensu[410 + chr])
					{
						app.scr_hensu[410 + chr] = (short)(app.scr_hensu[baseIdx[i] + chr] + app.scr_hensu[bonusIdx[i] + chr] + app.scr_hensu[addIdx[i] + chr]);
					}
				}
				else
				{
					total = app.scr_hensu[baseIdx[i] + chr] + app.scr_hensu[bonusIdx[i] + chr] + app.scr_hensu[addIdx[i] + chr];
					if(total > 9999)
					{
						app.scr_hensu[addIdx[i] + chr] = (short)(9999 - (app.scr_hensu[baseIdx[i] + chr] + app.scr_hensu[bonusIdx[i] + chr]));
					}
				}
			}
		}
	}
	/// <summary>
	/// `idx` must be below 6. Mode 0 overwrites the bonus and does not recompute the add. Mode 1
	/// adds `num` to the bonus, caps base + bonus at 9999 by lowering the base, and reruns
	/// `all_stat_add`. Any other mode reloads the base from the level for idx above 1. Every mode
	/// then caps base + bonus + add at 9999 by lowering the base. For stats 0 and 1, slots 394 and
	/// 410 are lowered to the new total.
	/// </summary>
	private void stat_add_set(gameSystem.GameLib app, int chr, int idx, int num, int mode)
	{
		int total;
		int[] addIdx = new int[]
		{
			722, 
			730, 
			928, 
			936, 
			952, 
			944
		};
		int[] bonusIdx = new int[]
		{
			546, 
			554, 
			562, 
			570, 
			586, 
			578
		};
		int[] baseIdx = new int[]
		{
			402, 
			418, 
			474, 
			490, 
			498, 
			506
		};
		if(idx >= 6)
		{
			return;
		}
		if(mode == 0)
		{
			app.scr_hensu[bonusIdx[idx] + chr] = (short)num;
		}
		else if(mode == 1)
		{
			app.scr_hensu[bonusIdx[idx] + chr] += (short)num;
			if(idx == 0)
			{
				total = app.scr_hensu[baseIdx[idx] + chr] + app.scr_hensu[bonusIdx[idx] + chr];
				if(total > 9999)
				{
					app.scr_hensu[baseIdx[idx] + chr] = (short)(9999 - app.scr_hensu[bonusIdx[idx] + chr]);
				}
			}
			else
			{
				total = app.scr_hensu[baseIdx[idx] + chr] + app.scr_hensu[bonusIdx[idx] + chr];
				if(total > 9999)
				{
					app.scr_hensu[baseIdx[idx] + chr] = (short)(9999 - app.scr_hensu[bonusIdx[idx] + chr]);
				}
			}
			this.all_stat_add(app, chr, 0);
		}
		else if(idx > 1)
		{
			app.scr_hensu[baseIdx[idx] + chr] = this.lv_base_data_get(app, idx, chr, app.scr_hensu[738 + chr]);
		}
		if(idx == 0)
		{
			total = app.scr_hensu[baseIdx[idx] + chr] + app.scr_hensu[bonusIdx[idx] + chr] + app.scr_hensu[addIdx[idx] + chr];
			if(total > 9999)
			{
				app.scr_hensu[baseIdx[idx] + chr] = (short)(9999 - (app.scr_hensu[bonusIdx[idx] + chr] + app.scr_hensu[addIdx[idx] + chr]));
			}
			if(app.scr_hensu[baseIdx[idx] + chr] + app.scr_hensu[bonusIdx[idx] + chr] + app.scr_hensu[addIdx[idx] + chr] < app.scr_hensu[394 + chr])
			{
				app.scr_hensu[394 + chr] = (short)(app.scr_hensu[baseIdx[idx] + chr] + app.scr_hensu[bonusIdx[idx] + chr] + app.scr_hensu[addIdx[idx] + chr]);
				return;
			}
		}
		else if(idx == 1)
		{
			total = app.scr_hensu[baseIdx[idx] + chr] + app.scr_hensu[bonusIdx[idx] + chr] + app.scr_hensu[addIdx[idx] + chr];
			if(total > 9999)
			{
				app.scr_hensu[baseIdx[idx] + chr] = (short)(9999 - (app.scr_hensu[bonusIdx[idx] + chr] + app.scr_hensu[addIdx[idx] + chr]));
			}
			if(app.scr_hensu[baseIdx[idx] + chr] + app.scr_hensu[bonusIdx[idx] + chr] + app.scr_hensu[addIdx[idx] + chr] < app.scr_hensu[410 + chr])
			{
				app.scr_hensu[410 + chr] = (short)(app.scr_hensu[baseIdx[idx] + chr] + app.scr_hensu[bonusIdx[idx] + chr] + app.scr_hensu[addIdx[idx] + chr]);
				return;
			}
		}
		else
		{
			total = app.scr_hensu[baseIdx[idx] + chr] + app.scr_hensu[bonusIdx[idx] + chr] + app.scr_hensu[addIdx[idx] + chr];
			if(total > 9999)
			{
				app.scr_hensu[baseIdx[idx] + chr] = (short)(9999 - (app.scr_hensu[bonusIdx[idx] + chr] + app.scr_hensu[addIdx[idx] + chr]));
			}
		}
	}
	/// <summary>
	/// `idx` must be 0 to 5. Mode 0 returns the current total. Any other mode returns the level
	/// base plus bonus, without the add.
	/// </summary>
	private int get_stat(gameSystem.GameLib app, int chr, int idx, int mode)
	{
		int[] addIdx = new int[]
		{
			722, 
			730, 
			928, 
			936, 
			952, 
			944
		};
		int[] bonusIdx = new int[]
		{
			546, 
			554, 
			562, 
			570, 
			586, 
			578
		};
		int[] baseIdx = new int[]
		{
			402, 
			418, 
			474, 
			490, 
			498, 
			506
		};
		if(mode == 0)
		{
			return app.scr_hensu[baseIdx[idx] + chr] + app.scr_hensu[bonusIdx[idx] + chr] + app.scr_hensu[addIdx[idx] + chr];
		}
		return this.lv_base_data_get(app, idx, chr, app.scr_hensu[738 + chr]) + app.scr_hensu[bonusIdx[idx] + chr];
	}
	private void one_btl_mon_name_get(gameSystem.GameLib app, int tbl_idx, StringBuilder name)
	{
		if(japan)
		{
			name.Append(monster_name_tbl[tbl_idx]);
			return;
		}
		name.Append(e_monster_name_tbl[tbl_idx]);
	}
	/// <summary>
	/// Copies the names of the filled group slots into `btl_mon_name`, packed from index 0 with
	/// empty slots skipped. Entries past the last filled slot keep their old text.
	/// </summary>
	private void btl_mon_name_get(gameSystem.GameLib app, int tbl_idx)
	{
		StringBuilder name = new StringBuilder();
		int nameCnt = 0;
		for(int i = 0; i < 6; i++)
		{
			int mon = app.now_monster_group_tbl[i];
			if(mon >= 0)
			{
				// Clears the shared builder so that each name is read on its own.
				name.Length = 0;
				this.one_btl_mon_name_get(app, mon, name);
				app.btl_mon_name[nameCnt] = name.ToString();
				nameCnt++;
			}
		}
	}
	/// <summary>
	/// Copies `max` skill ids. Any id beyond the current language's name table becomes 0.
	/// </summary>
	private void monster_skill_tbl_set(gameSystem.GameLib app, int chr_idx, int tbl_idx, int max)
	{
		int skillNum;
		if(japan)
		{
			skillNum = skill_name_tbl.Length;
		}
		else
		{
			skillNum = e_skill_name_tbl.Length;
		}
		for(int i = 0; i < max; i++)
		{
			app.btl_emy_skill[chr_idx][i] = this.monster_skill_tbl[tbl_idx][i];
			if(app.btl_emy_skill[chr_idx][i] >= skillNum)
			{
				app.btl_emy_skill[chr_idx][i] = 0;
			}
		}
	}
	/// <summary>
	/// Fills up to six group slots with monster ids, using -1 for empty. For rows below 80, the
	/// count is fixed when entries 4 and 5 match; otherwise it is `srnd` % (range + 1) + min. For
	/// example, entries 2 and 4 give `srnd` % 3 + 2. Rows from 80 up are copied as they are and
	/// must have no more than six entries.
	/// </summary>
	private void now_monster_set(gameSystem.GameLib app, int tbl_idx)
	{
		int i;
		int monNum;
		int roll;
		int j;
		int ofs;
		int limitCnt;
		int loopCnt;
		int limitMon;
		short[] kinds = new short[6];
		sbyte kindCnt = 0;
		sbyte boxPer = KEY_DIR_28;
		for(i = 0; i < 6; i++)
		{
			app.now_monster_group_tbl[i] = -1;
			app.mon_set_area_tbl[i] = -1;
		}
		ofs = 0;
		if(tbl_idx < 80)
		{
			if(this.monster_group_tbl[tbl_idx][5] == this.monster_group_tbl[tbl_idx][4])
			{
				monNum = this.monster_group_tbl[tbl_idx][5];
			}
			else
			{
				monNum = this.srnd(app) % (this.monster_group_tbl[tbl_idx][5] - this.monster_group_tbl[tbl_idx][4] + 1) + this.monster_group_tbl[tbl_idx][4];
			}
			limitMon = this.monster_group_tbl[tbl_idx][6];
			loopCnt = 0;
			limitCnt = 0;
			i = 0;
			while(i < monNum)
			{
				// A roll below `KEY_DIR_28` picks entry 0, below 66 entry 1, below 90 entry 2, and
				// otherwise entry 3. A pick of -1, or of the limited monster once its cap in entry
				// 7 is reached, does not advance `i`, so the slot is rolled again.
				roll = this.srnd(app) % 100;
				if(roll < KEY_DIR_28)
				{
					app.now_monster_group_tbl[i + ofs] = this.monster_group_tbl[tbl_idx][0];
				}
				else if(roll < 66)
				{
					app.now_monster_group_tbl[i + ofs] = this.monster_group_tbl[tbl_idx][1];
				}
				else if(roll < 90)
				{
					app.now_monster_group_tbl[i + ofs] = this.monster_group_tbl[tbl_idx][2];
				}
				else
				{
					app.now_monster_group_tbl[i + ofs] = this.monster_group_tbl[tbl_idx][3];
				}
				if(app.now_monster_group_tbl[i + ofs] != -1)
				{
					if(limitMon != -1 && this.monster_group_tbl[tbl_idx][7] != -1 && limitMon == app.now_monster_group_tbl[i + ofs])
					{
						if(limitCnt < this.monster_group_tbl[tbl_idx][7])
						{
							for(j = 0; j < 6; j++)
							{
								if(kinds[j] == app.now_monster_group_tbl[i + ofs])
								{
									break;
								}
							}
							if(j == 6)
							{
								kinds[kindCnt++] = app.now_monster_group_tbl[i + ofs];
							}
							limitCnt++;
							i++;
						}
					}
					else
					{
						for(j = 0; j < 6; j++)
						{
							if(kinds[j] == app.now_monster_group_tbl[i + ofs])
							{
								break;
							}
						}
						if(j == 6)
						{
							kinds[kindCnt++] = app.now_monster_group_tbl[i + ofs];
						}
						i++;
					}
				}
				loopCnt++;
				// After 200 rolls, counting the retries, slot 0 is forced to `KEY_DIR_18` and
				// picking stops.
				if(loopCnt > 200)
				{
					app.now_monster_group_tbl[0 + ofs] = KEY_DIR_18;
					i++;
					break;
				}
			}
			// A box is added only when the group has 2 or 3 members, fewer than 4 kinds, and the
			// `boxPer` roll succeeds. Its id is the `haichi_kibako_idx` result plus 126.
			if(i < 4 && kindCnt < 4 && i > 1 && this.srnd(app) % 100 < boxPer)
			{
				monNum = this.haichi_kibako_idx(app);
				if(monNum >= 0)
				{
					monNum += 126;
					app.now_monster_group_tbl[i + ofs] = (short)monNum;
					i++;
					kindCnt++;
				}
			}
		}
		else
		{
			int len = this.monster_group_tbl[tbl_idx].Length;
			for(i = 0; i < len; i++)
			{
				app.now_monster_group_tbl[i + ofs] = this.monster_group_tbl[tbl_idx][i];
			}
		}
	}
	/// <summary>
	/// Loads one monster's data into `monster_dat_tbl_uni`. The first three entries come from
	/// `monster_dat_tbl2`, then come `dataNum` 32-bit records from file `set1_` with `KEY_DIR_10`
	/// as three digits. `dataNum` is bytes 2 and 3, low byte first. Record i starts at 4 + (mon_no
	/// × dataNum + i) × 4; for example, dataNum 10, monster 2, i 0 gives byte 84.
	/// </summary>
	private void shoukan_mon_set(gameSystem.GameLib app, int mon_no)
	{
		string str = string.Format("set1_{0:D3}", KEY_DIR_10);
		this.file_read(str, app.any_buff, 0, 524288);
		int dataNum = ((int)app.any_buff[3] & 255) << 8 | ((int)app.any_buff[2] & 255);
		int i;
		for(i = 0; i <= 2; i++)
		{
			app.monster_dat_tbl_uni[i] = this.monster_dat_tbl2[mon_no][i];
		}
		for(i = 0; i < dataNum; i++)
		{
			int pos = 4 + (mon_no * dataNum + i) * 4;
			// The byte at `pos` is the lowest. `pos + 1` is shifted by 8, and `pos + 2` and `pos +
			// 3` by `KEY_DIR_4` and `KEY_DIR_12`.
			app.monster_dat_tbl_uni[3 + i] = ((int)app.any_buff[pos + 3] & 255) << KEY_DIR_12 | ((int)app.any_buff[pos + 2] & 255) << KEY_DIR_4 | ((int)app.any_buff[pos + 1] & 255) << 8 | ((int)app.any_buff[pos] & 255);
		}
	}
	/// <summary>
	/// Does the same loading for each filled group slot and packs the rows into `monster_dat_tbl`
	/// from 0, so row order matches the `btl_mon_name` order.
	/// </summary>
	private void monster_set(gameSystem.GameLib app, int tbl_idx)
	{
		string str = string.Format("set1_{0:D3}", KEY_DIR_10);
		this.file_read(str, app.any_buff, 0, 524288);
		int dataNum = ((int)app.any_buff[3] & 255) << 8 | ((int)app.any_buff[2] & 255);
		int setIdx = 0;
		for(int i = 0; i < 6; i++)
		{
			int mon = app.now_monster_group_tbl[i];
			if(mon >= 0)
			{
				int j;
				for(j = 0; j <= 2; j++)
				{
					app.monster_dat_tbl[setIdx][j] = this.monster_dat_tbl2[mon][j];
				}
				for(j = 0; j < dataNum; j++)
				{
					int pos = 4 + (mon * dataNum + j) * 4;
					app.monster_dat_tbl[setIdx][3 + j] = ((int)app.any_buff[pos + 3] & 255) << KEY_DIR_12 | ((int)app.any_buff[pos + 2] & 255) << KEY_DIR_4 | ((int)app.any_buff[pos + 1] & 255) << 8 | ((int)app.any_buff[pos] & 255);
				}
				setIdx++;
			}
		}
	}
	/// <summary>
	/// Picks a box index for the player's map cell, using the sea group when `scr_flg[KEY_DIR_25]`
	/// is 1. It starts at `boxTbl[area]` and steps down once for each roll of 75 or more, stopping
	/// at a lower roll or at 0. For example, with max 2, rolls 80 and then 10 give 1. The area must
	/// be below 51, and a -1 entry gives -1.
	/// </summary>
	private int haichi_kibako_idx(gameSystem.GameLib app)
	{
		int result = -1;
		sbyte[] boxTbl = new sbyte[]
		{
			-1, 
			-1, 
			-1, 
			0, 
			0, 
			0, 
			1, 
			1, 
			2, 
			3, 
			3, 
			3, 
			4, 
			5, 
			-1, 
			-1, 
			0, 
			0, 
			0, 
			0, 
			1, 
			1, 
			1, 
			1, 
			1, 
			1, 
			2, 
			2, 
			2, 
			2, 
			3, 
			3, 
			3, 
			3, 
			4, 
			4, 
			4, 
			4, 
			4, 
			4, 
			4, 
			4, 
			5, 
			5, 
			5, 
			5, 
			5, 
			5, 
			5, 
			2, 
			3
		};
		int mapX = app.gchr_x[app.plyIdx] / app.map_cel_size;
		int mapY = app.gchr_y[app.plyIdx] / app.map_cel_size;
		int area = app.map_emy_data[mapX][mapY];
		if(area >= 0 || app.scr_flg[KEY_DIR_25] == 1)
		{
			if(app.scr_flg[KEY_DIR_25] == 1)
			{
				area = this.sea_monster_group_get(app, mapX, mapY);
			}
			sbyte maxIdx = boxTbl[area];
			result = maxIdx;
			for(int i = 0; i < maxIdx; i++)
			{
				if(this.srnd(app) % 100 < 75 || result == 0)
				{
					break;
				}
				result--;
			}
		}
		return result;
	}
	/// <summary>
	/// `sp_idx` must be 0 to 5. The picked entry is logged as the second text with `time`.
	/// </summary>
	private void btl_msg_set(gameSystem.GameLib app, int sp_idx, int time)
	{
		string[] msgTbl = new string[]
		{
			string.Empty, 
			string.Empty, 
			string.Empty, 
			string.Empty, 
			string.Empty, 
			string.Empty
		};
		this.btl_msg_log_set(app, string.Empty, msgTbl[sp_idx], time);
	}
	/// <summary>
	/// Returns 0 when the average of (level + 1) over the party slots 269 to 274 reaches
	/// `map_monster_lv_tbl[area]`, and 1 otherwise or when the area is negative. For example,
	/// levels 9 and 14 give (10 + 15) / 2 = 12. At least one member must be present, or the
	/// division fails.
	/// </summary>
	private int monster_lv_chk(gameSystem.GameLib app, int area)
	{
		int result = 1;
		int lvSum = 0;
		int memberCnt = 0;
		if(app.scr_flg[KEY_DIR_25] == 1)
		{
			area = this.sea_monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size, app.gchr_y[app.plyIdx] / app.map_cel_size);
		}
		if(area >= 0)
		{
			for(int i = 0; i < 6; i++)
			{
				if(app.scr_hensu[269 + i] >= 0)
				{
					lvSum += app.scr_hensu[738 + app.scr_hensu[269 + i]] + 1;
					memberCnt++;
				}
			}
			lvSum /= memberCnt;
			if(lvSum >= this.map_monster_lv_tbl[area])
			{
				result = 0;
			}
		}
		return result;
	}
	/// <summary>
	/// Returns `KEY_DIR_MOVE` for cells inside any of three inclusive rectangles, such as (190,
	/// 70), and `KEY_DIR_ANA_ALL` for all other cells.
	/// </summary>
	private int sea_monster_group_get(gameSystem.GameLib app, int emx, int emy)
	{
		int result = KEY_DIR_ANA_ALL;
		if((emx >= 180 && emx <= 209 && emy >= 63 && emy <= 78) || (emx >= 176 && emx <= 216 && emy >= 76 && emy <= 95) || (emx >= 201 && emx <= 212 && emy >= 96 && emy <= 102))
		{
			result = KEY_DIR_MOVE;
		}
		return result;
	}
	private int abs(gameSystem.GameLib app, int num)
	{
		if(num < 0)
		{
			num *= -1;
		}
		return num;
	}
	/// <summary>
	/// The product is computed in `long` and shifted right by `KEY_DIR_4` bits before the cast, so
	/// the intermediate value does not overflow `int`.
	/// </summary>
	private int fixmul(gameSystem.GameLib app, long x, long y)
	{
		return (int)(x * y >> KEY_DIR_4);
	}
	/// <summary>
	/// `x` is shifted left by `KEY_DIR_4` bits before dividing, so the result keeps that many
	/// fraction bits. A `y` of 0 throws `DivideByZeroException`.
	/// </summary>
	private int fixdiv(gameSystem.GameLib app, long x, long y)
	{
		return (int)((x << KEY_DIR_4) / y);
	}
	/// <summary>
	/// Bit 0 of `flg` centres the text on `x`. Otherwise the text is drawn from `x`.
	/// </summary>
	private void j_drawString(gameSystem.GameLib app, string str, int x, int y, int flg)
	{
		if((flg & 1) != 0)
		{
			this._drawStringWidthCenter(str, x, y);
			return;
		}
		this._drawStringWidth(str, x, y);
	}
}
