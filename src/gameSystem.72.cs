public partial class gameSystem{

	/// <summary>
	/// Handles a drag of one touch. It finds the touch's slot, hit-tests the point against the
	/// button rectangles in sys_button_key (columns 0..3 are left, top, width and height, and -1 in
	/// column 0 marks an empty entry), releases any button the touch has left, and re-presses the
	/// button it is now over. Mode 0 only collects flags in in_key_work; a nonzero mode runs the
	/// full release and press path.
	/// </summary>
	public void sys_key_button_move(int x,int y,int mode){
		int t_x, t_y, i, f, f_ret, moveidx;
		int idx;

		// idx is the touch slot that owns this point. When it is -1 nothing can be tracked, so the
		// call ends before any state changes.
		idx = touch_posi_idx_chk(x,y,mode);

		if(idx == -1){
			return;
		}
		// While sys_key_req_wait is nonzero every move is ignored, so nothing is pressed or
		// released.
		if(shared_data.sys_key_req_wait != 0){
			return;
		}

		t_x = x ;
		t_y = y ;
		f = 0;

		i = 0;
		f_ret = -1;
		// The first match wins: the loop stops at the lowest index whose rectangle holds the
		// point, edges included, so overlapping buttons resolve to the lower index. For example, a
		// button at x 100 with width 50 accepts t_x from 100 to 150.
		for(; i < gameSystem.KEY_ALL_WORK_IDX && f_ret == -1;i++){
			if(gameSystem.sys_button_key[i,0] != -1 && gameSystem.sys_button_key[i,0] <= t_x && t_x <= gameSystem.sys_button_key[i,0] + gameSystem.sys_button_key[i,2]){
				if(gameSystem.sys_button_key[i,1] <= t_y && t_y <= gameSystem.sys_button_key[i,1] + gameSystem.sys_button_key[i,3]){
					f_ret = i;
				}
			}
		}

		moveidx = -1;

		// touch_posi_work[idx,4] is the button this slot is tied to. moveidx takes that button
		// only when the finger now sits over a different one, so the old button gets released
		// below.
		if(f_ret != -1){
			if(gameSystem.touch_posi_work[idx,4] == f_ret){

			}else{
				moveidx = (int)gameSystem.touch_posi_work[idx,4];
			}
		}else{
			// The finger is over no button. A slot tied to a button other than KEY_DIR_MOVE keeps
			// that button in moveidx for release below. A slot tied to no button (-1) instead
			// releases every button it lies close to.
			moveidx = (int)gameSystem.touch_posi_work[idx,4];
			if(moveidx != gameSystem.KEY_DIR_MOVE){
				if(moveidx == -1){
					i = 0;
					for(; i < gameSystem.KEY_ALL_WORK_IDX;i++){
						if(gameSystem.sys_button_key[i,0] != -1){
							int dif_x ;
							int dif_y ;
							dif_x = 0;
							dif_y = 0;
							// dif_x is the horizontal gap from the point to the rectangle, and it
							// is 0 inside the x span. For a rectangle at 100..150, t_x 40 gives 60
							// and t_x 170 gives 20; dif_y at the next step is computed the same
							// way.
							if(t_x < gameSystem.sys_button_key[i,0]){
								{dif_x = (int)(gameSystem.sys_button_key[i,0] - t_x);}
							}else if(t_x > gameSystem.sys_button_key[i,0] + gameSystem.sys_button_key[i,2]){
								{dif_x = (int)(t_x - (gameSystem.sys_button_key[i,0] + gameSystem.sys_button_key[i,2]));}
							}else{
								{dif_x = 0;}
							}
							if(t_y < gameSystem.sys_button_key[i,1]){
								{dif_y = (int)(gameSystem.sys_button_key[i,1] - t_y);}
							}else if(t_y > gameSystem.sys_button_key[i,1] + gameSystem.sys_button_key[i,3]){
								{dif_y = (int)(t_y - (gameSystem.sys_button_key[i,1] + gameSystem.sys_button_key[i,3]));}
							}else{
								{dif_y = 0;}
							}
							// Only buttons closer than 320 on both axes are released. Before the
							// handler picked by sys_key_proc (1, 2 or 3) gets SYS_KEY_BUTTON_OFF,
							// the point is written into move slots 1 and 2. Any other sys_key_proc
							// value calls no handler.
							if(dif_x < 320 && dif_y < 320){
								gameSystem.sys_button_set_move[i,1,0] = x ;
								gameSystem.sys_button_set_move[i,1,1] = y ;
								gameSystem.sys_button_set_move[i,2,0] = x ;
								gameSystem.sys_button_set_move[i,2,1] = y ;
								switch(gameSystem.sys_key_proc[i]){
									case 1:key_on_proc_menu(i,gameSystem.SYS_KEY_BUTTON_OFF);break;
									case 2:key_on_proc(i,gameSystem.SYS_KEY_BUTTON_OFF);break;
									case 3:key_on_proc_ana(i,gameSystem.SYS_KEY_BUTTON_OFF);break;
								}

								// The release flags are ORed into the current frame of
								// sys_off_key_buff, so several releases in one frame add up.
								// Clearing last_sys_key_buff[idx] keeps this touch from releasing
								// the same flags twice.
								gameSystem.sys_off_key_buff[(int)gameSystem.sys_key_buff_idx] |= gameSystem.key_idx_flg_tbl[i] | gameSystem.last_sys_key_buff[idx];
								gameSystem.last_sys_key_buff[idx] = 0;

								// -1 in sys_button_set_idx marks the button as not held, and -1 in
								// old_posi[idx,2] unties the touch from any button.
								gameSystem.sys_button_set_idx[i] = -1;
								gameSystem.sys_buton_old_posi[idx,2] = -1;
							}
						}
					}
				}
			}
		}

		// A slot tied to KEY_DIR_MOVE is never released on slide-off. It becomes the target
		// instead, and the code below acts on it only if the point is inside its rectangle.
		if(moveidx == gameSystem.KEY_DIR_MOVE){
			moveidx = -1;
			f_ret = gameSystem.KEY_DIR_MOVE;
		}
		// The slot's latest position is stored and the touch is untied first. The press path below
		// ties it again when a button keeps it.
		gameSystem.sys_buton_old_posi[idx,0] = t_x;
		gameSystem.sys_buton_old_posi[idx,1] = t_y;
		gameSystem.sys_buton_old_posi[idx,2] = -1;

		// Releases the button the finger slid away from, using the same steps as the proximity
		// release above. Mode 0 skips this step.
		if(moveidx != -1 && mode != 0){
			i = moveidx;
			gameSystem.sys_button_set_move[i,1,0] = x ;
			gameSystem.sys_button_set_move[i,1,1] = y ;
			gameSystem.sys_button_set_move[i,2,0] = x ;
			gameSystem.sys_button_set_move[i,2,1] = y ;
			switch(gameSystem.sys_key_proc[i]){
				case 1:key_on_proc_menu(i,gameSystem.SYS_KEY_BUTTON_OFF);break;
				case 2:key_on_proc(i,gameSystem.SYS_KEY_BUTTON_OFF);break;
				case 3:key_on_proc_ana(i,gameSystem.SYS_KEY_BUTTON_OFF);break;
			}

			gameSystem.sys_off_key_buff[(int)gameSystem.sys_key_buff_idx] |= gameSystem.key_idx_flg_tbl[i] | gameSystem.last_sys_key_buff[idx];
			gameSystem.last_sys_key_buff[idx] = 0;

			gameSystem.sys_button_set_idx[i] = -1;
			gameSystem.sys_buton_old_posi[idx,2] = -1;
		}

		if(f_ret != -1){
			i = f_ret;

			// The rectangle is checked again because f_ret can be KEY_DIR_MOVE from the step above
			// even when the point lies outside that button.
			if(gameSystem.sys_button_key[i,0] <= t_x && t_x <= gameSystem.sys_button_key[i,0] + gameSystem.sys_button_key[i,2]){
				if(gameSystem.sys_button_key[i,1] <= t_y && t_y <= gameSystem.sys_button_key[i,1] + gameSystem.sys_button_key[i,3]){
					if(mode != 0){
						// A _KEY_DIR_MOVE button that is not yet in the MOVE state is pressed
						// afresh through sys_key_button_on. Worked through, the else branch acts
						// only when sys_button_set_idx[i] is not -1 and already carries the
						// SYS_KEY_BUTTON_MOVE bit. Any other case does nothing here.
						if((gameSystem.key_idx_flg_tbl[i] & gameSystem._KEY_DIR_MOVE) != 0 && (gameSystem.sys_button_set_idx[i] == -1 || (gameSystem.sys_button_set_idx[i] & gameSystem.SYS_KEY_BUTTON_MOVE) == 0)){
							sys_key_button_on(t_x,t_y,mode);
						}else{
							if((gameSystem.key_idx_flg_tbl[i] & gameSystem._KEY_DIR_MOVE) != 0 || (gameSystem.sys_button_set_idx[i] != -1 && (gameSystem.sys_button_set_idx[i] & gameSystem.SYS_KEY_BUTTON_MOVE) != 0)){
								// A held button stays down: its flag goes into the frame's on
								// buffer, it becomes this touch's last flag, and the point goes
								// into move slot 2. The handler then gets SYS_KEY_BUTTON_MOVE and
								// the touch is tied to button i.
								gameSystem.sys_on_key_buff[(int)gameSystem.sys_key_buff_idx] |= gameSystem.key_idx_flg_tbl[i];
								gameSystem.last_sys_key_buff[idx] = gameSystem.key_idx_flg_tbl[i];

								gameSystem.sys_button_set_idx[i] = gameSystem.SYS_KEY_BUTTON_MOVE;
								gameSystem.sys_button_set_move[i,2,0] = x ;
								gameSystem.sys_button_set_move[i,2,1] = y ;
	
								switch(gameSystem.sys_key_proc[i]){
									case 1:key_on_proc_menu(i,gameSystem.SYS_KEY_BUTTON_MOVE);break;
									case 2:key_on_proc(i,gameSystem.SYS_KEY_BUTTON_MOVE);break;
									case 3:key_on_proc_ana(i,gameSystem.SYS_KEY_BUTTON_MOVE);break;
								}
								gameSystem.sys_buton_old_posi[idx,2] = i;
							}
						}
					}else{
						// Mode 0 only records that the button is covered, in the per-frame
						// in_key_work mask.
						gameSystem.in_key_work |= gameSystem.key_idx_flg_tbl[i];
					}
				}
				// Any hit on the target ends the call here, whether or not anything was pressed,
				// so the position update below is skipped.
				return;
			}
		}

		// The point lies outside the target, so the position is stored again and the touch stays
		// untied.
		if(mode != 0){
			gameSystem.sys_buton_old_posi[idx,0] = t_x;
			gameSystem.sys_buton_old_posi[idx,1] = t_y;
			gameSystem.sys_buton_old_posi[idx,2] = -1;
		}
	}
	
	/// <summary>
	/// Handles a touch being lifted. The button under the point is chosen first. If there is none,
	/// the button the touch was tied to is used. If that is also missing, every button within 160
	/// on both axes is released and the call returns. Otherwise the slot is freed and the chosen
	/// button is released (nonzero mode) or flagged in out_key_work (mode 0).
	/// </summary>
	public void sys_key_button_off(int x,int y,int mode){
		int t_x;
		int i;
		int t_y;
		int f;
		int idx;

		idx = touch_posi_idx_chk(x,y,mode);
		if(idx == -1){
			return;
		}
		if(shared_data.sys_key_req_wait != 0){
			return;
		}

		t_x = x ;
		t_y = y ;
		// The lift position is saved before the lookup, and only for a nonzero mode.
		if(mode != 0){
			gameSystem.sys_buton_old_posi[idx,0] = t_x;
			gameSystem.sys_buton_old_posi[idx,1] = t_y;
		}
		i = 0;
		f = -1;
		for(; i < gameSystem.KEY_ALL_WORK_IDX && f == -1;i++){
			if(gameSystem.sys_button_key[i,0] != -1 && gameSystem.sys_button_key[i,0] <= t_x && t_x <= gameSystem.sys_button_key[i,0] + gameSystem.sys_button_key[i,2]){
				if(gameSystem.sys_button_key[i,1] <= t_y && t_y <= gameSystem.sys_button_key[i,1] + gameSystem.sys_button_key[i,3]){
					f = i;
				}
			}
		}
		// Falling back to the tied button still releases a button when the finger lifts outside
		// the rectangle it was pressing.
		if(f == -1){
			f = gameSystem.sys_buton_old_posi[idx,2];
		}
		if(f == -1){
			i = 0;
			for(; i < gameSystem.KEY_ALL_WORK_IDX;i++){
				if(gameSystem.sys_button_key[i,0] != -1){
					int dif_x ;
					int dif_y ;
					// 9999 is only a starting value, because each branch below overwrites it.
					dif_x = 9999;
					dif_y = 9999;
					if(t_x < gameSystem.sys_button_key[i,0]){
						{dif_x = (int)(gameSystem.sys_button_key[i,0] - t_x);}
					}else if(t_x > gameSystem.sys_button_key[i,0] + gameSystem.sys_button_key[i,2]){
						{dif_x = (int)(t_x - (gameSystem.sys_button_key[i,0] + gameSystem.sys_button_key[i,2]));}
					}else{
						{dif_x = 0;}
					}
					if(t_y < gameSystem.sys_button_key[i,1]){
						{dif_y = (int)(gameSystem.sys_button_key[i,1] - t_y);}
					}else if(t_y > gameSystem.sys_button_key[i,1] + gameSystem.sys_button_key[i,3]){
						{dif_y = (int)(t_y - (gameSystem.sys_button_key[i,1] + gameSystem.sys_button_key[i,3]));}
					}else{
						{dif_y = 0;}
					}
					// Lift uses a tighter radius (160) than move (320), and the release steps are
					// the same.
					if(dif_x < 160 && dif_y < 160){
						gameSystem.sys_button_set_move[i,1,0] = x ;
						gameSystem.sys_button_set_move[i,1,1] = y ;
						gameSystem.sys_button_set_move[i,2,0] = x ;
						gameSystem.sys_button_set_move[i,2,1] = y ;
						switch(gameSystem.sys_key_proc[i]){
							case 1:key_on_proc_menu(i,gameSystem.SYS_KEY_BUTTON_OFF);break;
							case 2:key_on_proc(i,gameSystem.SYS_KEY_BUTTON_OFF);break;
							case 3:key_on_proc_ana(i,gameSystem.SYS_KEY_BUTTON_OFF);break;
						}

						gameSystem.sys_off_key_buff[(int)gameSystem.sys_key_buff_idx] |= gameSystem.key_idx_flg_tbl[i] | gameSystem.last_sys_key_buff[idx];
						gameSystem.last_sys_key_buff[idx] = 0;

						gameSystem.sys_button_set_idx[i] = -1;
						gameSystem.sys_buton_old_posi[idx,2] = -1;
					}
				}
			}
			return;
		}
		if(f != -1){
			i = f;
			// The touch slot is freed before the release is reported, though
			// last_sys_key_buff[idx] is still read and cleared afterwards.
			if(idx != -1){touch_posi_idx_free(idx);}
			if(mode != 0){
				gameSystem.sys_button_set_move[i,1,0] = x ;
				gameSystem.sys_button_set_move[i,1,1] = y ;
				gameSystem.sys_button_set_move[i,2,0] = x ;
				gameSystem.sys_button_set_move[i,2,1] = y ;
				switch(gameSystem.sys_key_proc[i]){
					case 1:key_on_proc_menu(i,gameSystem.SYS_KEY_BUTTON_OFF);break;
					case 2:key_on_proc(i,gameSystem.SYS_KEY_BUTTON_OFF);break;
					case 3:key_on_proc_ana(i,gameSystem.SYS_KEY_BUTTON_OFF);break;
				}

				gameSystem.sys_off_key_buff[(int)gameSystem.sys_key_buff_idx] |= gameSystem.key_idx_flg_tbl[i] | gameSystem.last_sys_key_buff[idx];
				gameSystem.last_sys_key_buff[idx] = 0;

				gameSystem.sys_button_set_idx[i] = -1;
				gameSystem.sys_buton_old_posi[idx,2] = -1;
			}else{
				// Mode 0 only records the lifted button in the per-frame out_key_work mask.
				gameSystem.out_key_work |= gameSystem.key_idx_flg_tbl[f];
			}
		}
	}
	
	/// <summary>
	/// Resets the _katamuki_key_work state. Setting _sys_katamuki.x to 9999 with init_wait 10 makes
	/// sys_katamui_sensor_ctrl resample its base angles on later passes. asobix and asobiy become
	/// the thresholds for setting key bits. Positions start at 9999 and everything else starts at
	/// 0, then one control pass runs.
	/// </summary>
	public void sys_katamuki_init(int asobix,int asobiy){
		int i;
		i = 0;
		gameSystem._sys_katamuki.x = 9999;
		gameSystem._sys_katamuki.init_wait = 10;
		for(; gameSystem._sys_katamuki.x == 9999 && i < 5000;i++){}
		gameSystem._katamuki_key_work.now_degx = gameSystem._katamuki_key_work.now_degy = gameSystem._katamuki_key_work.now_degz = 0;
		gameSystem._katamuki_key_work.base_degx = gameSystem._katamuki_key_work.base_degy = gameSystem._katamuki_key_work.base_degz = 0;
		gameSystem._katamuki_key_work.mv_degx = gameSystem._katamuki_key_work.mv_degy = gameSystem._katamuki_key_work.mv_degz = 0;
		gameSystem._katamuki_key_work._katamuki_key = 0;
		gameSystem._katamuki_key_work._key_asobix = asobix;
		gameSystem._katamuki_key_work._key_asobiy = asobiy;
		gameSystem._katamuki_key_work._katamuki_key_pos.x = gameSystem._katamuki_key_work._katamuki_key_pos.y = gameSystem._katamuki_key_work._katamuki_key_pos.z = 9999;
		gameSystem._katamuki_key_work._katamuki_key_pos_old.x = gameSystem._katamuki_key_work._katamuki_key_pos_old.y = gameSystem._katamuki_key_work._katamuki_key_pos_old.z = 9999;
		gameSystem._katamuki_key_work._katamuki_key_move_spd.x = gameSystem._katamuki_key_work._katamuki_key_move_spd.y = gameSystem._katamuki_key_work._katamuki_key_move_spd.z = 0;
		gameSystem._katamuki_key_work._katamuki_power_right_left = gameSystem._katamuki_key_work._katamuki_power_up_down = 0;

		{this.sys_katamui_sensor_ctrl();}
	}
	
	/// <summary>
	/// Returns a Mathf.Atan2 angle in radians with the x difference as the first argument. Every
	/// caller here passes 0,0 as the start, so the result is Atan2(ex, ey), within -PI..PI; for
	/// example (0,0,1000,1000) gives PI/4.
	/// </summary>
	public float line_rad_get(int sx,int sy,int ex,int ey){
		sx = ex - sx;
		sy = ey - sy;
		return UnityEngine.Mathf.Atan2((float)sx,(float)ey);
	}
	
	/// <summary>
	/// Turns a KATAMUKI reading into three whole-degree angles from 0 to 359. Each component is
	/// scaled by 1000 and truncated to int. Slot 0 pairs x with the length of (x,z), signed like y;
	/// slot 1 pairs x with z; slot 2 pairs z with y.
	/// </summary>
	public void sys_katamuki_deg_calc(gameSystem.KATAMUKI katamuki,short[] degxyz){
		int t_x;
		int t_y;
		int t_z;
		int x_plus;
		int y_plus;
		int z_plus;
		t_x = (int)(katamuki.x * 1000);
		t_y = (int)(katamuki.y * 1000);
		t_z = (int)(katamuki.z * 1000);
		if(t_x < 0){
			x_plus = -1;
		}else{
			x_plus = 1;
		}
		if(t_y < 0){
			y_plus = -1;
		}else{
			y_plus = 1;
		}
		if(t_z < 0){
			z_plus = -1;
		}else{
			z_plus = 1;
		}
		// The (short) cast truncates toward zero. Adding 180 maps the -180..180 result onto
		// 0..360, and %360 folds 360 back to 0, so a raw -180 and a raw 180 both end at 0.
		degxyz[0] = (short)(this.line_rad_get(0,0,t_x,(int)(y_plus * UnityEngine.Mathf.Sqrt((float)(t_x * t_x + t_z * t_z)))) * 180 / gameSystem.PI);
		degxyz[0] += 180;
		for(; degxyz[0] < 0;degxyz[0] += 360){}
		degxyz[0] %= 360;
		degxyz[1] = (short)(this.line_rad_get(0,0,t_x,t_z) * 180 / gameSystem.PI);
		degxyz[1] += 180;
		for(; degxyz[1] < 0;degxyz[1] += 360){}
		degxyz[1] %= 360;
		degxyz[2] = (short)(this.line_rad_get(0,0,t_z,t_y) * 180 / gameSystem.PI);
		degxyz[2] += 180;
		for(; degxyz[2] < 0;degxyz[2] += 360){}
		degxyz[2] %= 360;
	}
	
	/// <summary>
	/// Uses the same scaling and wrapping as sys_katamuki_deg_calc, except that slot 0 pairs x
	/// directly with y. sys_katamui_sensor_ctrl stores its result as the nor_deg values.
	/// </summary>
	public void sys_katamuki_deg_calc2(gameSystem.KATAMUKI katamuki,short[] degxyz){
		int t_x;
		int t_y;
		int t_z;
		int x_plus;
		int y_plus;
		int z_plus;
		t_x = (int)(katamuki.x * 1000);
		t_y = (int)(katamuki.y * 1000);
		t_z = (int)(katamuki.z * 1000);
		if(t_x < 0){
			x_plus = -1;
		}else{
			x_plus = 1;
		}
		if(t_y < 0){
			y_plus = -1;
		}else{
			y_plus = 1;
		}
		if(t_z < 0){
			z_plus = -1;
		}else{
			z_plus = 1;
		}
		degxyz[0] = (short)(this.line_rad_get(0,0,t_x,t_y) * 180 / gameSystem.PI);
		degxyz[0] += 180;
		for(; degxyz[0] < 0;degxyz[0] += 360){}
		degxyz[0] %= 360;
		degxyz[1] = (short)(this.line_rad_get(0,0,t_x,t_z) * 180 / gameSystem.PI);
		degxyz[1] += 180;
		for(; degxyz[1] < 0;degxyz[1] = 360){}
		degxyz[1] %= 360;
		degxyz[2] = (short)(this.line_rad_get(0,0,t_z,t_y) * 180 / gameSystem.PI);
		degxyz[2] += 180;
		for(; degxyz[2] < 0;degxyz[2] += 360){}
		degxyz[2] %= 360;
	}
	
	/// <summary>
	/// Computes the three angles from the pairs x/y, x/z and z/y, each scaled by 1000, shifted by
	/// 180 and wrapped to 0..359.
	/// </summary>
	public void sys_katamuki_nor_deg_calc(gameSystem.KATAMUKI katamuki,short[] degxyz){
		int t_x;
		int t_y;
		int t_z;
		int x_plus;
		int y_plus;
		int z_plus;
		t_x = (int)(katamuki.x * 1000);
		t_y = (int)(katamuki.y * 1000);
		t_z = (int)(katamuki.z * 1000);
		if(t_x < 0){
			x_plus = -1;
		}else{
			x_plus = 1;
		}
		if(t_y < 0){
			y_plus = -1;
		}else{
			y_plus = 1;
		}
		if(t_z < 0){
			z_plus = -1;
		}else{
			z_plus = 1;
		}
		degxyz[0] = (short)(this.line_rad_get(0,0,t_x,t_y) * 180 / gameSystem.PI);
		degxyz[0] += 180;
		for(; degxyz[0] < 0;degxyz[0] += 360){}
		degxyz[0] %= 360;
		degxyz[1] = (short)(this.line_rad_get(0,0,t_x,t_z) * 180 / gameSystem.PI);
		degxyz[1] += 180;
		for(; degxyz[1] < 0;degxyz[1] += 360){}
		degxyz[1] %= 360;
		degxyz[2] = (short)(this.line_rad_get(0,0,t_z,t_y) * 180 / gameSystem.PI);
		degxyz[2] += 180;
		for(; degxyz[2] < 0;degxyz[2] += 360){}
		degxyz[2] %= 360;
	}
	
	/// <summary>
	/// Gives the signed shortest turn from sdeg to ddeg for inputs 0..359: a positive result means
	/// counting up to ddeg, a negative one counting down. Examples: (350,10) gives 20, (10,350)
	/// gives -20, equal inputs give 0, and the half-turn tie (0,180) or (180,0) gives +180.
	/// </summary>
	public int deg_ofs_calc(int sdeg,int ddeg){
		int deg1;
		int deg2;
		if(sdeg > ddeg){
			deg1 = sdeg - ddeg;
			deg2 = 360 - sdeg + ddeg;
			if(deg1 < deg2){
				return -deg1;
			}else{
				return deg2;
			}
		}
		deg1 = sdeg + (360 - ddeg);
		deg2 = ddeg - sdeg;
		if(deg1 < deg2){
			return -deg1;
		}
		return deg2;
	}
	
	/// <summary>
	/// Makes the same shortest-way choice as deg_ofs_calc but returns its size. For inputs 0..359
	/// both candidates are non-negative, so (350,10) and (10,350) both give 20.
	/// </summary>
	public int abs_deg_ofs_calc(int sdeg,int ddeg){
		int deg1;
		int deg2;
		if(sdeg > ddeg){
			deg1 = sdeg - ddeg;
			deg2 = 360 - sdeg + ddeg;
			if(deg1 < deg2){
				if(deg1 < 0){
					return -deg1;
				}
				return deg1;
			}
			if(deg2 < 0){
				return -deg2;
			}
			return deg2;
		}
		deg1 = sdeg + (360 - ddeg);
		deg2 = ddeg - sdeg;
		if(deg1 < deg2){
			if(deg1 < 0){
				return -deg1;
			}
			return deg1;
		}
		if(deg2 < 0){
			return -deg2;
		}
		return deg2;
	}

	/// <summary>
	/// Marks the reference reading as unset and restarts the 10-pass wait. sensor_data_in goes to
	/// 0, so sys_katamui_sensor_ctrl does nothing until new data arrives.
	/// </summary>
	public void sys_katamuki_deg_init(){
		gameSystem.sensor_data_in = 0;
		gameSystem._sys_katamuki.x = 9999;
		gameSystem._sys_katamuki.init_wait = 10;
	}
	
	/// <summary>
	/// Returns 1 while the wait countdown is still running and 0 once it has reached zero.
	/// </summary>
	public int sys_katamui_sensor_init_chk(){
		if(gameSystem._sys_katamuki.init_wait > 0){
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Returns 1 only in three cases together: degx is 0..90 or 270..359, degy is at most
	/// KEY_DIR_SC_DN or at least 295, and degz lies between KEY_DIR_18 and 70 inclusive.
	/// </summary>
	public int chk_sensor_deg(int degx,int degy,int degz){
		if(degx <= 90 || degx >= 270){
			if(degy <= gameSystem.KEY_DIR_SC_DN || degy >= 295){
				if(degz >= gameSystem.KEY_DIR_18 && degz <= 70){
					return 1;
				}
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Runs once per call and rebuilds _katamuki_key from scratch. Without sensor data it stays 0.
	/// While the reference is unset or init_wait is positive, the current reading is copied in as
	/// the reference and the base, now, mv and nor angles are resampled. Once the wait ends, the
	/// now angles are compared with the base and a key bit is set for each offset past its
	/// threshold.
	/// </summary>
	public void sys_katamui_sensor_ctrl(){
		int i;
		short[] deg3 = new short[3];
		gameSystem._katamuki_key_work._katamuki_key = 0;
		if(gameSystem.sensor_data_in == 0){
			return;
		}
		// Every waiting pass overwrites the base. With init_wait 10, passes 1 to 10 resample and
		// count down, so the base is the reading from the tenth pass. Comparing starts on pass 11.
		if(gameSystem._sys_katamuki.x == 9999 || gameSystem._sys_katamuki.init_wait > 0){
			gameSystem._sys_katamuki = gameSystem._sys_now_katamuki;
			this.sys_katamuki_deg_calc(gameSystem._sys_katamuki,deg3);
			gameSystem._katamuki_key_work.base_degx = deg3[0];
			gameSystem._katamuki_key_work.base_degy = deg3[1];
			gameSystem._katamuki_key_work.base_degz = deg3[2];
			this.sys_katamuki_deg_calc(gameSystem._sys_now_katamuki,deg3);
			gameSystem._katamuki_key_work.now_degx = deg3[0];
			gameSystem._katamuki_key_work.now_degy = deg3[1];
			gameSystem._katamuki_key_work.now_degz = deg3[2];
			gameSystem._katamuki_key_work.mv_degx = gameSystem._katamuki_key_work.now_degx;
			gameSystem._katamuki_key_work.mv_degy = gameSystem._katamuki_key_work.now_degy;
			gameSystem._katamuki_key_work.mv_degz = gameSystem._katamuki_key_work.now_degz;
			this.sys_katamuki_deg_calc2(gameSystem._sys_now_katamuki,deg3);
			gameSystem._katamuki_key_work.nor_degx = deg3[0];
			gameSystem._katamuki_key_work.nor_degy = deg3[1];
			gameSystem._katamuki_key_work.nor_degz = deg3[2];
			{this.chk_sensor_deg(gameSystem._katamuki_key_work.nor_degx,gameSystem._katamuki_key_work.nor_degy,gameSystem._katamuki_key_work.nor_degz);}
	}
		if(gameSystem._sys_katamuki.init_wait > 0){
			gameSystem._sys_katamuki.init_wait--;
		}else if(gameSystem._sys_katamuki.x != 9999){
			this.sys_katamuki_deg_calc(gameSystem._sys_now_katamuki,deg3);
			gameSystem._katamuki_key_work.now_degx = deg3[0];
			gameSystem._katamuki_key_work.now_degy = deg3[1];
			gameSystem._katamuki_key_work.now_degz = deg3[2];
			int deg_srl;
			int deg_sud;
			int deg_sfb;
			// Each offset keeps its sign for choosing a direction and an absolute copy for the
			// threshold test. With now 30 and base 10, deg_ofs_calc(30,10) gives -20, so the sign
			// is negative and the size is 20.
			int deg_abs_rl = deg_srl = this.deg_ofs_calc(gameSystem._katamuki_key_work.now_degx,gameSystem._katamuki_key_work.base_degx);
			int deg_abs_ud = deg_sud = this.deg_ofs_calc(gameSystem._katamuki_key_work.now_degy,gameSystem._katamuki_key_work.base_degy);
			int deg_abs_fb = deg_sfb = this.deg_ofs_calc(gameSystem._katamuki_key_work.now_degz,gameSystem._katamuki_key_work.base_degz);
			if(deg_abs_rl < 0){
				deg_abs_rl *= -1;
			}
			if(deg_abs_ud < 0){
				deg_abs_ud *= -1;
			}
			if(deg_abs_fb < 0){
				deg_abs_fb *= -1;
			}
			gameSystem._katamuki_key_work._katamuki_key = 0;
			// A front/back offset of at least _key_asobiy sets bit 1 when negative or bit 8
			// otherwise, and stores its size. The power fields are written only when a threshold
			// is met, so otherwise they keep their older values.
			if(deg_abs_fb >= gameSystem._katamuki_key_work._key_asobiy){
				if(deg_sfb < 0){
					gameSystem._katamuki_key_work._katamuki_key |= 1;
				}else{
					gameSystem._katamuki_key_work._katamuki_key |= 8;
				}
				if(deg_sfb < 0){
					gameSystem._katamuki_key_work._katamuki_key |= 1;
				}else{
					gameSystem._katamuki_key_work._katamuki_key |= 8;
				}
				gameSystem._katamuki_key_work._katamuki_power_up_down = (short)deg_abs_fb;
			}
			// The left/right threshold is _key_asobix. When bit 1 or bit 8 is already set (mask
			// 9), it is scaled by KEY_ALL_WORK_IDX/100, multiplying before the integer division.
			i = gameSystem._katamuki_key_work._key_asobix;
			if((gameSystem._katamuki_key_work._katamuki_key & 9) != 0){
				i = i * gameSystem.KEY_ALL_WORK_IDX / 100;
			}
			// A left/right offset at or past the threshold sets bit 128 when negative or bit 64
			// otherwise, and stores its size.
			if(deg_abs_rl >= i){
				if(deg_srl < 0){
					gameSystem._katamuki_key_work._katamuki_key |= 128;
				}else{
					gameSystem._katamuki_key_work._katamuki_key |= 64;
				}
				gameSystem._katamuki_key_work._katamuki_power_right_left = (short)deg_abs_rl;
			}
			}else{
				// During the wait, or while the reference is unset, no key bits are reported.
				gameSystem._katamuki_key_work._katamuki_key = 0;
			}
		}
	
	/// <summary>
	/// Clears gameWork.msg on every call. For key_mode 256 or 768 and a key between KEY_DIR_ANA_ALL
	/// and KEY_DIR_ANA_ALL4, it copies the key's move slot 2 point into the analog gauge arrays at
	/// key_idx - KEY_DIR_ANA_ALL. Any other mode changes nothing else.
	/// </summary>
	public void key_on_proc(int key_idx,int key_mode){
		int f;
		int i = 0;
		gameWork.msg = string.Empty;
		f = 0;
		switch(key_mode){
			case 256:
				if(key_idx >= gameSystem.KEY_DIR_ANA_ALL && key_idx <= gameSystem.KEY_DIR_ANA_ALL4){
					f = 1;
					i = key_idx - gameSystem.KEY_DIR_ANA_ALL;
				}
				break;
			case 512:
			case 1024:
				break;
			case 768:
				if(key_idx >= gameSystem.KEY_DIR_ANA_ALL && key_idx <= gameSystem.KEY_DIR_ANA_ALL4){
					f = 1;
					i = key_idx - gameSystem.KEY_DIR_ANA_ALL;
				}
				break;
		}
		if(f != 0){
			shared_data.analog_gage_x_w[i] = gameSystem.sys_button_set_move[key_idx,2,0];
			shared_data.analog_gage_y_w[i] = gameSystem.sys_button_set_move[key_idx,2,1];
		}
	}

	public void key_on_proc_menu(int key_idx,int key_mode){
	}
	
	/// <summary>
	/// Turns a touch on an analog key into direction flags. Mode 256 reads move slot 0 and mode 768
	/// reads slot 2, while modes 512 and 1024 clear the analog direction state. The point's angle
	/// around the key centre picks one of eight flag values, which are stored in old_key and
	/// shared_data.
	/// </summary>
	public void key_on_proc_ana(int key_idx,int key_mode){
		int f;
		int _gage_idx;
		int c;
		int r;
		int xd;
		int yd;
		int t_x;
		int t_y;
		int a;
		int b;
		long rt = 0;
		int ed ;
		int dh ;
		f = 0;
		_gage_idx = 0;
		switch(key_mode){
			case 256:
				f = 1;
				_gage_idx = 0;
				break;
			case 512:	
			case 1024:
				shared_data.analog_key_dir_flg = 0;
				shared_data.analog_key_dir_flg_old = 0;
				shared_data.analog_key_dir_idx_old = 0;
				break;
			case 768:
				f = 2;
				_gage_idx = 2;
				break;
		}
		if(f != 0){
			// The centre is column 4 - column 8 + (column 6 + column 8)/2 on x, and the same with
			// columns 5, 9 and 7 on y. For example, 100, 200 and 0 give 200, and 100, 200 and 20
			// give 80 + 110 = 190.
			t_x = (int)(gameSystem.sys_button_key[key_idx,4] - gameSystem.sys_button_key[key_idx,8] + (gameSystem.sys_button_key[key_idx,6] + gameSystem.sys_button_key[key_idx,8]) / 2);
			t_y = (int)(gameSystem.sys_button_key[key_idx,5] - gameSystem.sys_button_key[key_idx,9] + (gameSystem.sys_button_key[key_idx,7] + gameSystem.sys_button_key[key_idx,9]) / 2);
			xd = gameSystem.sys_button_set_move[key_idx,_gage_idx,0] - t_x;
			if(xd < 0){
				xd *= -1;
			}
			yd = gameSystem.sys_button_set_move[key_idx,_gage_idx,1] - t_y;
			if(yd < 0){
				yd *= -1;
			}
			dh = (int)UnityEngine.Mathf.Sqrt((float)(xd * xd + yd * yd));
			// Direction flags are set only while the point is within column 6 of the centre;
			// farther out, the analog state is cleared.
			if(dh >= 0 && dh <= gameSystem.sys_button_key[key_idx,6]){
				b = 8;
				a = get_distance(t_x,t_y,gameSystem.sys_button_set_move[key_idx,_gage_idx,0],gameSystem.sys_button_set_move[key_idx,_gage_idx,1]);
				// Inside the dead zone (KEY_DIR_8 when japan is set, otherwise KEY_DIR_10), the
				// previous old_key is published once and then zeroed, and the call returns.
				if(gameSystem.japan){
					if(a < gameSystem.KEY_DIR_8){
						shared_data.analog_key_dir_flg = gameSystem.old_key;
						shared_data.analog_key_dir_flg_old = gameSystem.old_key;
						gameSystem.old_key = 0;
						return;
					}
				}else if(a < gameSystem.KEY_DIR_10){
					shared_data.analog_key_dir_flg = gameSystem.old_key;
					shared_data.analog_key_dir_flg_old = gameSystem.old_key;
					gameSystem.old_key = 0;
					return;
				}
				// After the loops below, r is a search_deg4096 angle wrapped into 0..4095.
				r = search_deg4096(t_x,t_y,gameSystem.sys_button_set_move[key_idx,_gage_idx,0],gameSystem.sys_button_set_move[key_idx,_gage_idx,1]);
				shared_data.key_deg = r;
				gameWork.key_dis = 1000;
				if(b == 4){
					r += 512;
					for(; r < 0;r += 4096){
					}
					for(; r >= 4096;r -= 4096){
					}
					c = r % 1024;
					r /= 1024;
					r *= 2;
					switch(r){
									case 0:
										rt |= 64;
										break; 
									case 1:
										rt |= 72;
										break;
									case 2:
										rt |= 8;
										break;
									case 3:
										rt |= 136;
										break;
									case 4:
										rt |= 128;
										break;
									case 5:
										rt |= 129;
										break;
									case 6:
										rt |= 1;
										break;
									case 7:
										rt |= 65;
										break;
					}
				}else{
					// r is shifted by half of E_DIR_4DIR and then compared with running sums that
					// alternate E_DIR_4DIR and E_DIR_8DIR, which gives eight sectors. A raw r of
					// 4096 - E_DIR_4DIR/4 becomes E_DIR_4DIR/4 after the shift and wrap, so it
					// lands in the first sector. Each odd sector's value is the OR of its
					// neighbours, for example 72 = 64|8 and 65 = 64|1.
					ed = gameSystem.E_DIR_8DIR;
					yd = gameSystem.E_DIR_4DIR;
					r += yd / 2;
					for(; r < 0;r += 4096){
					}
					for(; r >= 4096;r -= 4096){
					}
					if(r < yd){
						rt |= 64;
					}else if(r < yd + ed){
						rt |= 72;
					}else if(r < yd + ed + yd){
						rt |= 8;
					}else if(r < yd + ed + yd + ed){
						rt |= 136;
					}else if(r < yd + ed + yd + ed + yd){ 
						rt |= 128;
					}else if(r < yd + ed + yd + ed + yd + ed){
						rt |= 129;
					}else if(r < yd + ed + yd + ed + yd + ed + yd){
						rt |= 1;
					}else{
						rt |= 65;
					}
				}
				// The same flags go into old_key and both shared_data fields, and the shifted r is
				// kept as the index.
				gameSystem.old_key = rt;
				shared_data.analog_key_dir_flg = rt;
				shared_data.analog_key_dir_flg_old = rt;
				shared_data.analog_key_dir_idx_old = r;
			}else{
				// Outside the radius, old_key and both direction flags end at 0 and the index
				// becomes -1.
				if(shared_data.analog_key_dir_idx_old != -1){
					shared_data.analog_key_dir_flg = shared_data.analog_key_dir_flg_old;
				}
				gameSystem.old_key = 0;
				shared_data.analog_key_dir_idx_old = -1;
				shared_data.analog_key_dir_flg = 0;
				shared_data.analog_key_dir_flg_old = 0;
			}
		}
	}
	
	/// <summary>
	/// Returns 1 when any of the three tracked pointers (old_mv_x not -1) has its
	/// old_mv_x2/old_mv_y2 position in the half-open box [sx,ex) by [sy,ey); otherwise it returns
	/// 0.
	/// </summary>
	private int last_move_chk(int sx,int sy,int ex,int ey){
		int i;
		int q;
		q = 0;
		for(i = 0; i < 3;i++){
			if(this.old_mv_x[i] != -1 && sx <= this.old_mv_x2[i] && ex > this.old_mv_x2[i]){
				if(sy <= this.old_mv_y2[i] && ey > this.old_mv_y2[i]){
					return 1;
				}
			}
		}
		return q;
	}
	
	/// <summary>
	/// Matches a point to one of three tracked pointer slots and returns -1 for (0,0). The first
	/// active slot within ofs+ofs_add on both axes wins. Otherwise, ofs 0 picks the active slot
	/// with the smallest |dx|+|dy| (-1 if none is active). A nonzero ofs picks the first free slot,
	/// or the closest slot when none is free.
	/// </summary>
	private int getPointerId(int x,int y,int ofs,int ofs_add){
		int i;
		int d1;
		int min;
		int i2 = -1;
		int sup_probe = 9999;
		int f;
		int last_probe = -1;
		int chk_ofs;
		if(x == 0 && y == 0){
			return -1;
		}
		chk_ofs = ofs + ofs_add;
		for(i = 0; i < 3;i++){
			if(this.old_mv_x[i] == -1){
				if(last_probe == -1){
					last_probe = i;
				}
				continue;
			}
			f = this.old_mv_x[i] - x;
			if(f < 0){
				f *= -1;
			}
			d1 = this.old_mv_y[i] - y;
			if(d1 < 0){
				d1 *= -1;
			}
			// Example: a slot at (100,100) with a point at (130,90) and chk_ofs 20 fails because
			// dx is 30. It is then ranked by the sum 40.
			if(f <= chk_ofs && d1 <= chk_ofs){
				return i;
			}
			min = f + d1;
			if(sup_probe > min){
				i2 = i;
				sup_probe = min;
			}
		}
		if(ofs == 0){
			return i2;
		}
		if(last_probe == -1){
			return i2;
		}
		return last_probe;
	}
	
	/// <summary>
	/// Runs once per frame. The touch buffers are double-buffered: the buffer filled since the last
	/// call is replayed as on (0), move (1) and off (2) events in mode 1, while the other buffer's
	/// counts are reset for new input. Afterwards the analog state is cleared when no tracked
	/// pointer remains inside the KEY_DIR_MOVE area.
	/// </summary>
	private void sys_touch_ctrl(){
		int i;
		old_ev_time++;
		key_up_down_flg = 0;
		key_ctrl_move_flg = 1;
		sys_touch_now_idx = sys_touch_swap;
		// The buffers alternate: with swap 0 this frame replays buffer 0 and resets buffer 1, and
		// the next frame replays buffer 1.
		sys_touch_swap = sys_touch_swap + 1 & 1;
		sys_touch_on_cnt[sys_touch_swap] = 0;
		sys_touch_off_cnt[sys_touch_swap] = 0;
		// in_key_work and out_key_work only hold flags for one frame, so they are cleared before
		// the events are replayed.
		in_key_work = out_key_work = 0L;
		key_reset_buff_idx = 0;
		for(i = 0; i < sys_touch_on_cnt[sys_touch_now_idx];i++){
			if(sys_touch_on_buff[sys_touch_now_idx,i,0] == 0){
				sys_key_button_on(sys_touch_on_buff[sys_touch_now_idx,i,1],sys_touch_on_buff[sys_touch_now_idx,i,2],1);
			}else if(sys_touch_on_buff[sys_touch_now_idx,i,0] == 1){
				sys_key_button_move(sys_touch_on_buff[sys_touch_now_idx,i,1],sys_touch_on_buff[sys_touch_now_idx,i,2],1);
			}else if(sys_touch_on_buff[sys_touch_now_idx,i,0] == 2){
				sys_key_button_off(sys_touch_on_buff[sys_touch_now_idx,i,1],sys_touch_on_buff[sys_touch_now_idx,i,2],1);
			}
			}
		int stx;
		int sty;
		int edx;
		int edy;
		// Column 4 at -1 means KEY_DIR_MOVE has no area, so the clear is skipped.
		if(gameSystem.sys_button_key[KEY_DIR_MOVE,4] != -1){
			stx = (int)gameSystem.sys_button_key[KEY_DIR_MOVE,4];
			sty = (int)gameSystem.sys_button_key[KEY_DIR_MOVE,5];
			edx = stx + (int)gameSystem.sys_button_key[KEY_DIR_MOVE,6];
			edy = sty + (int)gameSystem.sys_button_key[KEY_DIR_MOVE,7];
			int b;
			b = this.last_move_chk(stx,sty,edx,edy);
			// && binds tighter than ||. The clear therefore runs when no tracked pointer is inside
			// the area and a direction flag is still set.
			if(b == -1 || b == 0 && shared_data.analog_key_dir_flg != 0){
				shared_data.analog_key_dir_flg = 0;
				shared_data.analog_key_dir_flg_old = 0;
				shared_data.analog_key_dir_idx_old = 0;
				// Both entries of sys_on_key_buff are zeroed along with the analog flags.
				for(i = 0; i < 2;i++){
					gameSystem.sys_on_key_buff[i] = 0;
				}
			}
		}
		// key_ctrl_move_flg is 1 only while this method replays the queued events.
		key_ctrl_move_flg = 0;
	}
}
