/*
 * Keeps battle reflect state, screen transition effects, field event lookup, equipment changes and
 * list cursors, all through fields of the GameLib passed in. efe_set stores an effect's kind,
 * doubled duration and parameters, and fills in per-row slide data or fixed-point step rates.
 * efe_draw reads those values each frame to paint bars, masks, fades or zoom. disp_efe_ctrl counts
 * the timer down and sets script flag 59 at start and end; on expiry it can run a pending warp,
 * start a second effect through efe_wait_set, or switch gamPha. chk_event picks the first event
 * script whose conditions pass, item_soubi swaps equipment against stock counters, and the cursor
 * helpers pass index pairs to item_csr_move_sub in a two-int buffer.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Clears bits 13 and 14 of the battler's btl_chr_flg word and bit 14 of its btl_chr_flg2 word,
    /// and leaves every other bit as it was.
    /// </summary>
    private void ref_ere_del
    (
        GameLib app,
        int idx
    )
    {
	    app.btl_chr_flg[idx] &= ~((1 << 13) | (1 << 14));
	    app.btl_chr_flg2[idx] &= ~(1 << 14);
    }
    private void ref_dam_set
    (
        GameLib app,
        int idx
    )
    {
        // Both branches below set dam_ref_flg, so once either has run, later calls return at once
        // for as long as the flag stays true.
        if(!app.dam_ref_flg)
	    {
		    // Column 8 of the active skill's row selects three skill kinds; for these, column
		    // KEY_DIR_1 holds a fixed cost that is taken from the acting battler,
		    // btl_act_que_tbl[0].
		    if(skill_data_tbl[app.skillIdxSta][8] == 172 ||
		       skill_data_tbl[app.skillIdxSta][8] == 193 ||
		       skill_data_tbl[app.skillIdxSta][8] == 203)
		    {
			    if(skill_data_tbl[app.skillIdxSta][KEY_DIR_1] != 0)
			    {
				    int mcnt = skill_data_tbl[app.skillIdxSta][KEY_DIR_1];
				    // bcombo_num_idx chooses what pays the cost. At 1 or below it is the battler's
				    // own written HP, shown through dam_draw_req. At 2 or 3 it is a script
				    // variable reached through yell_link_chr_idx entry 0 or 1.
				    if(app.bcombo_num_idx <= 1)
				    {
					    // The cost is capped at HP minus 1 so that one point is left: with HP 10
					    // and a cost of 15, mcnt becomes 9 and -9 is requested.
					    if(app.btl_chr_hp_write[app.btl_act_que_tbl[0]] - 1 < mcnt)
					    {
						    mcnt = app.btl_chr_hp_write[app.btl_act_que_tbl[0]] - 1;
					    }
					    dam_draw_req(app, app.btl_act_que_tbl[0], mcnt*-1, 8, 14, 5);
					    drain_dam_set(app, 4, 0);
				    }
				    else if(app.bcombo_num_idx == 2)
				    {
					    // Two lookups: scr_hensu[269 + link] gives a slot number, and
					    // scr_hensu[394 + slot] holds the value that pays. It is capped the same
					    // way and lowered here directly, with no damage display.
					    if(app.scr_hensu[(394 + app.scr_hensu[(269 + yell_link_chr_idx[app.btl_act_que_tbl[0]][0])])] - 1 < mcnt)
					    {
						    mcnt = app.scr_hensu[(394 + app.scr_hensu[(269 + yell_link_chr_idx[app.btl_act_que_tbl[0]][0])])] - 1;
					    }
					    app.scr_hensu[(394 + app.scr_hensu[(269 + yell_link_chr_idx[app.btl_act_que_tbl[0]][0])])] -= (short)mcnt;
				    }
				    else if(app.bcombo_num_idx == 3)
				    {
					    if(app.scr_hensu[(394 + app.scr_hensu[(269 + yell_link_chr_idx[app.btl_act_que_tbl[0]][1])])] - 1 < mcnt)
					    {
						    mcnt = app.scr_hensu[(394 + app.scr_hensu[(269 + yell_link_chr_idx[app.btl_act_que_tbl[0]][1])])] - 1;
					    }
					    app.scr_hensu[(394 + app.scr_hensu[(269 + yell_link_chr_idx[app.btl_act_que_tbl[0]][1])])] -= (short)mcnt;
				    }
			    }
			    // The flag is set even when the cost column is 0, so a matching skill still blocks
			    // a second pass.
			    app.dam_ref_flg = true;
		    }
		    // Pending reflected damage is negated, limited by damage_counter_stop, negated back,
		    // and then shown on the acting battler. It is then zeroed so it is applied only once.
		    if(app.ref_dam_pt != 0)
		    {
	            app.ref_dam_pt = damage_counter_stop(app, (app.ref_dam_pt*-1), 0)*-1;
			    dam_draw_req(app, app.btl_act_que_tbl[0], app.ref_dam_pt, 8, 14, 3);
			    app.dam_ref_flg = true;
			    app.ref_dam_pt = 0;
		    }
	    }
    }
    /// <summary>
    /// efe_pos_set fills a three-int position, and each part is scaled by 1/100 into a Vector3:
    /// {250, -100, 0} becomes (2.5, -1, 0).
    /// </summary>
    private Vector3 tag_pos_vec_get
    (
        GameLib app,
        int idx
    )
    {
        int[]sx = new int[3];
        efe_pos_set(app, idx, 0, sx);
	    return new Vector3(sx[0]/100f, sx[1]/100f, sx[2]/100f);
    }
    private void efe_set
    (
        GameLib app,
        int flg,
        int time,
        int spd,
        int bg,
        int key_wait
    )
    {
        // The duration is doubled before it is stored, and disp_efe_ctrl takes off one per call,
        // so time 4 lasts 8 ticks.
        time *= 2;
	    // For the two iris kinds, spd and bg are a centre point in pixels. A value of 9999 means
	    // unset and falls back to 480 and 320, the middle of the default 960x640 area that
	    // efe_draw uses.
	    if(flg == KEY_DIR_0 || flg == 11)
	    {
		    if(spd == 9999)
		    {
		        spd = 480;
	        }
		    if(bg == 9999)
		    {
			    bg = 320;
		    }
	    }
        app.efe_draw_flg = flg;
        // st_time keeps the full length, and efe_draw finds elapsed ticks as st_time minus time.
        app.efe_draw_st_time = app.efe_draw_time = time;
        app.efe_draw_spd = spd;
        app.efe_draw_next_bg = bg;
        // A bg of 9 is replaced by script variable 1090, so scripts can choose the value at run
        // time.
        if(bg == 9)
        {
            app.efe_draw_next_bg = app.scr_hensu[1090];
        }
        app.efe_draw_key_wait = key_wait;
        int cnt;
        if(flg == 5 || flg == 4)
        {
            for(cnt = 0;cnt<KEY_DIR_20;cnt++)
            {
                // Each of the KEY_DIR_20 rows starts at a random distance left of the screen. Its
                // speed is scaled by KEY_DIR_20 so it reaches x=1048 at the end of the effect;
                // efe_draw divides by KEY_DIR_20 again, which keeps the fraction an integer step
                // would lose.
                app.efe_draw_slide_x[cnt] = (short)(-( KEY_DIR_28 + (srnd(app)%KEY_DIR_18)*5 ));
                app.efe_draw_slide_spd[cnt] = (short)( (1048-app.efe_draw_slide_x[cnt])*KEY_DIR_20/time );
            }
        }
        else if(flg == KEY_DIR_8 || flg == KEY_DIR_7)
        {
            // Rows below KEY_DIR_4 start 8 pixels further left per row, later rows start from -128
            // and step 8 to the right, and all rows move 1440/time per tick.
            for(cnt = 0;cnt<KEY_DIR_4;cnt++)
            {
                app.efe_draw_slide_x[cnt] = (short)(-(8*cnt));
                app.efe_draw_slide_spd[cnt] = (short)(1440/time);
            }
            for(cnt = KEY_DIR_4;cnt<KEY_DIR_20;cnt++)
            {
                app.efe_draw_slide_x[cnt] = (short)(-128+8*(cnt-KEY_DIR_4));
                app.efe_draw_slide_spd[cnt] = (short)(1440/time);
            }
        }
        else if(flg == KEY_DIR_0 || flg == 11)
        {
            // The iris kinds use spd and bg only as the centre, then clear them. efe_para_fix
            // holds per-tick growth in 20.12 fixed point for the top, bottom, left and right
            // masks.
            app.efe_draw_spd = app.efe_draw_next_bg = 0;
            // This guards the divisions below against a zero or negative duration.
            if(time <= 0)
            {
                time = 1;
            }
            // Example: bg 320 and time 8 give (320<<12)/8 = 163840, which is 40 pixels per tick.
            app.efe_para_fix[0] = (bg<<12) / time;
            if(screen_ofy != 0)
            {
                // With a screen offset, the bottom and right distances are measured to the real
                // device size rather than 640 or 960.
                app.efe_para_fix[1] = ((screen_height - (bg + screen_ofy))<<12) / time;
            }
            else
            {
                app.efe_para_fix[1] = ((640 - bg)<<12) / time;
            }
            app.efe_para_fix[2] = (spd<<12) / time;
            if(screen_ofx != 0)
            {
                app.efe_para_fix[3] = ((screen_width - (spd + screen_ofx))<<12) / time;
            }
            else
            {
                app.efe_para_fix[3] = ((960 - spd)<<12) / time;
            }
        }
        else if(flg == KEY_DIR_9)
        {
            // Zoom kind: spd is the target zoom in hundredths, and next_bg becomes the per-tick
            // change in 16.16. Going from 1.0 to spd 150 over 10 ticks gives 0.5*65536/10 = 3276.
            app.efe_draw_next_bg = (int)((spd/100f - layer_zoom[1])*65536f/time);
            app.efe_para_fix[0] = (int)(layer_zoom[1] * 65536f);
        }
    }
    /// <summary>
    /// Draws one frame of the active effect from the fields set by efe_set; elapsed ticks are found
    /// as st_time minus time.
    /// </summary>
    private void efe_draw
    (
        GameLib app
    )
    {
        int time, width, cnt, x, offset, cnt2;
        int height = 640;
        x = offset = 0;
        cnt2 = 166;
        int width_max = 960;
        // A non-zero screen offset widens the fill area to the device size and moves it by the
        // offset; x holds the vertical origin, not a horizontal one.
        if(screen_ofx != 0)
        {
            offset = -screen_ofx;
            width_max = screen_width;
        }
        if(screen_ofy != 0)
        {
            x = -screen_ofy;
            height = screen_height;
        }
        if(app.gamPha == KEY_DIR_22)
        {
            str_canvas_flush();
        }
        switch(app.efe_draw_flg)
        {
            // Flash kinds fill with the col_tbl colour for part of each blink period. With spd 3,
            // (time/2)%6 < 2 holds for 4 ticks in every 12.
            case 10:
            case 1:
                cnt2 = screen_height;
                if((app.efe_draw_time/2)%(app.efe_draw_spd*2) < 2)
                {
                    __setColor(app, col_tbl[app.efe_draw_next_bg]);
                    _fillRect(offset,x,width_max,cnt2);
                }
                app.map_rewrite_flg = 1;
                break;
            case 2:
                __setColor(app, 0);
                // Shutter bars narrow from the column width minus 2 by spd per elapsed tick,
                // clamped at 0. The right edge of bar cnt stays at cnt*KEY_DIR_8+KEY_DIR_8.
                width = width_max/KEY_DIR_0-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_spd-2;
                if(width < 0)
                {
	    	        width = 0;
	            }
                // A non-zero next_bg stands in for the full fill height.
                if(app.efe_draw_next_bg != 0)
                {
                    height = app.efe_draw_next_bg;
                }
                for(cnt = 0;cnt<KEY_DIR_0;cnt++)
                {
                    _fillRect(offset+(cnt*KEY_DIR_8+KEY_DIR_8-width),x,width,height);
                }
                app.map_rewrite_flg = 1;
                break;
            case 3:
                __setColor(app, 0);
                // The reverse of kind 2: bars grow from 2 by spd per elapsed tick, up to
                // width_max/KEY_DIR_0.
                width = (app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_spd+2;
                if(width > width_max/KEY_DIR_0) width = width_max/KEY_DIR_0;
                if(app.efe_draw_next_bg != 0) height = app.efe_draw_next_bg;
                for(cnt = 0;cnt<KEY_DIR_0;cnt++)
                {
                    _fillRect(offset+cnt*KEY_DIR_8,x,width,height);
                }
                app.map_rewrite_flg = 1;
                break;
            case 5:
                for(cnt = 0;cnt<KEY_DIR_20;cnt++)
                {
                    __setColor(app, 0);
                    // Row position is its start plus elapsed*speed/KEY_DIR_20, which undoes the
                    // scaling done in efe_set. The seven rects after it form a stepped leading
                    // edge.
                    time = app.efe_draw_slide_x[cnt]+8+(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[cnt]/KEY_DIR_20;
                    _fillRect(offset+time,cnt*KEY_DIR_8,8,2);
                    _fillRect(offset+time,cnt*KEY_DIR_8+2,KEY_DIR_4,3);
                    _fillRect(offset+time,cnt*KEY_DIR_8+5,KEY_DIR_12,3);
                    _fillRect(offset+time,cnt*KEY_DIR_8+8,KEY_DIR_20,4);
                    _fillRect(offset+time,cnt*KEY_DIR_8+KEY_DIR_0,KEY_DIR_12,3);
                    _fillRect(offset+time,cnt*KEY_DIR_8+KEY_DIR_3,KEY_DIR_4,3);
                    _fillRect(offset+time,cnt*KEY_DIR_8+KEY_DIR_6,8,2);
                    _fillRect(app.efe_draw_slide_x[cnt],offset+cnt*KEY_DIR_8,8+(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[cnt]/KEY_DIR_20,KEY_DIR_8);
                }
                break;
            case 4:
                // Mirror of kind 5: the stepped edge sits left of the row position, and the row is
                // filled from there to width_max, with the width clamped at 0.
                for(cnt = 0;cnt<KEY_DIR_20;cnt++)
                {
                    __setColor(app, 0);
                    time = app.efe_draw_slide_x[cnt]+(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[cnt]/KEY_DIR_20;
                    _fillRect(offset+time-8,cnt*8,8,1);
                    _fillRect(offset+time-KEY_DIR_4,cnt*8+1,KEY_DIR_4,1);
                    _fillRect(offset+time-KEY_DIR_12,cnt*8+2,KEY_DIR_12,1);
                    _fillRect(offset+time-KEY_DIR_20,cnt*8+3,KEY_DIR_20,1);
                    _fillRect(offset+time-KEY_DIR_12,cnt*8+4,KEY_DIR_12,1);
                    _fillRect(offset+time-KEY_DIR_4,cnt*8+5,KEY_DIR_4,1);
                    _fillRect(offset+time-8,cnt*8+6,8,1);
                    _fillRect(offset+time,cnt*8,(width_max-time) >= 0 ? width_max-time : 0,8);
                }
                break;
            case 6:
                __setColor(app, 0);
                // x is reused here as the band count, found by dividing the screen height with
                // rounding up.
                x = (screen_height + KEY_DIR_27)/KEY_DIR_28;
                for(cnt = 0;cnt<x;cnt++)
                {
                    // Band cnt appears only once elapsed reaches cnt. Its height is
                    // 1+2*(elapsed-cnt), capped at KEY_DIR_8, and every band shifts up by elapsed,
                    // capped at 14. For example, elapsed 3 and cnt 1 give height 5.
                    if((1 + app.efe_draw_st_time-app.efe_draw_time) <= cnt) break;
                    width = (1+(1+app.efe_draw_st_time-app.efe_draw_time-cnt-1)*2);
                    if(width > KEY_DIR_8) width = KEY_DIR_8;
                    time = (1+app.efe_draw_st_time-app.efe_draw_time-1);
                    if(time > 14) time = 14;
                    _fillRect(offset,-screen_ofy+14+cnt*KEY_DIR_8-time,width_max,width);
                    _fillRect(offset,640+screen_ofy-6-cnt*KEY_DIR_8-time,width_max,width);
                }
                break;
            case 8:
                __setColor(app, 0);
                // 7864320/65536 is 120, so the border is remaining*120/st_time thick. With st_time
                // 20 and 10 ticks left it is 60, and it shrinks toward 0.
                width = (app.efe_draw_time*(7864320/app.efe_draw_st_time))/65536;
                for(cnt = 0;cnt<2;cnt++)
                {
                    _fillRect(offset,0,width_max,width);
                    _fillRect(offset,640-width,width_max,width);
                }
                for(cnt = 0;cnt<2;cnt++)
                {
                    _fillRect(offset,width,width,640-width*2);
                    _fillRect(offset+width_max-width,width,width,640-width*2);
                }
                app.map_rewrite_flg = 1;
                break;
            case 9:
                __setColor(app, 0);
                // The same border as kind 8, driven by elapsed ticks, so it grows from 0 to 120.
                width = ((app.efe_draw_st_time-app.efe_draw_time)*(7864320/app.efe_draw_st_time))/65536;
                for(cnt = 0;cnt<2;cnt++)
                {
                    _fillRect(offset,0,width_max,width);
                    _fillRect(offset,640-width,width_max,width);
                }
                for(cnt = 0;cnt<2;cnt++)
                {
                    _fillRect(offset,width,width,640-width*2);
                    _fillRect(offset+width_max-width,width,width,640-width*2);
                }
                app.map_rewrite_flg = 1;
                break;
            case 11:
            case 12:
                __setColor(app, 0);
                // When the kind equals KEY_DIR_0 the masks use elapsed ticks and close toward the
                // centre; otherwise they use remaining ticks and open. The +1 makes the first
                // frame already show one step.
                time = (app.efe_draw_flg == KEY_DIR_0) ? app.efe_draw_st_time - app.efe_draw_time : app.efe_draw_time;
                time++;
                // Each edge is its efe_para_fix rate times ticks, divided by 4096: a rate of
                // 163840 at tick 3 gives 120 pixels.
                cnt2 = (int)((app.efe_para_fix[1]*time)/4096f);
                width = (int)((app.efe_para_fix[3]*time)/4096f);
                _fillRect(offset,x,width_max,(int)((app.efe_para_fix[0]*time)/4096f));
	            _fillRect(offset,height - cnt2,width_max,cnt2);
	            _fillRect(offset,x,(int)((app.efe_para_fix[2]*time)/4096f),height);
	            _fillRect(offset+(width_max - width),x,width,height);
                break;
            case 13:
            case 14:
                // Black fade. Alpha steps by 255/st_time per tick, counting down when the kind
                // equals KEY_DIR_1 and up otherwise. Because of integer division, st_time 10 steps
                // by 25 and tops out at 250.
                if(app.efe_draw_flg == KEY_DIR_1)
                {
                    time = 255/app.efe_draw_st_time * app.efe_draw_time;
                }
                else
                {
                    cnt = app.efe_draw_st_time-app.efe_draw_time;
                    time = (255/app.efe_draw_st_time)*cnt;
                    if(time > 255)
                    {
                        time = 255;
                    }
                }
                shared_data.alpha_mode = 2;
		        if(app.efe_draw_next_bg != 0)
		        {
		          height = app.efe_draw_next_bg;
		        }
                // Alpha goes in the top byte over black, and alpha_mode is set only around this
                // fill and then reset to 0.
                fillRectRGB(offset,x,width_max,height,((0x00000000 | ((time & 0xff) << 24))),0,1);
                shared_data.alpha_mode = 0;
                i3d_flush(app);
            break;
            case 15:
            case 16:
                // Same as the black fade, but over white with alpha_mode 1.
                if(app.efe_draw_flg == KEY_DIR_3)
                {
                    time = 255/app.efe_draw_st_time * app.efe_draw_time;
                }
                else
                {
                    cnt = app.efe_draw_st_time-app.efe_draw_time;
                    time = (255/app.efe_draw_st_time)*cnt;
                    if(time > 255)
                    {
                        time = 255;
                    }
                }
                shared_data.alpha_mode = 1;
		        if(app.efe_draw_next_bg != 0)
		        {
		          height = app.efe_draw_next_bg;
		        }
                fillRectRGB(offset,x,width_max,height,((0x00ffffff | ((time & 0xff) << 24))),0,1);
                shared_data.alpha_mode = 0;
                i3d_flush(app);
            break;
            case 17:
            case 18:
                // The angle is 180/st_time times elapsed, so sin_get runs over half a turn. With
                // st_time 20 it advances 9 per tick; the result is scaled by spd and divided by
                // 65536 to give alpha.
                time = 180/app.efe_draw_st_time * (app.efe_draw_st_time-app.efe_draw_time);
                time = (app.efe_draw_spd * sin_get(time))/65536;
                int col;
                if(app.efe_draw_flg == KEY_DIR_5)
                {
                    shared_data.alpha_mode = 2;
                    // Takes the low 24 bits of next_bg as the colour and puts the computed alpha
                    // in the top byte.
                    col = ((app.efe_draw_next_bg & (0x000000ff & 0xff) | ((app.efe_draw_next_bg >> 8) & (0x000000ff & 0xff))<<8 | ((app.efe_draw_next_bg >> 16) & (0x000000ff & 0xff))<<16 | ((time & 0xff) << 24)));
                }
                else
                {
                    shared_data.alpha_mode = 1;
                    col = ((0x00ffffff | ((time & 0xff) << 24)));
                }
                fillRectRGB(offset,x,width_max,height,col,0,1);
                shared_data.alpha_mode = 0;
                i3d_flush(app);
            break;
            case 20:
                __setColor(app, 0);
                // Even rows grow rightward from their slide start and odd rows grow leftward from
                // the right edge. Rows below KEY_DIR_4 use widths +8, +4, +0 from top to bottom
                // and later rows the reverse; elapsed+1 makes something show on the first frame.
                for(cnt = 0;cnt<KEY_DIR_20;cnt+=2)
                {
                    if(cnt < KEY_DIR_4)
                    {
   	                    _fillRect(app.efe_draw_slide_x[cnt],offset+cnt*KEY_DIR_8,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[cnt]+8,7);
                        _fillRect(app.efe_draw_slide_x[cnt],offset+cnt*KEY_DIR_8+7,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[cnt]+4,7);
                        _fillRect(app.efe_draw_slide_x[cnt],offset+cnt*KEY_DIR_8+14,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[cnt],6);
                    }
                    else
                    {
                        _fillRect(app.efe_draw_slide_x[cnt],offset+cnt*KEY_DIR_8,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[cnt],6);
                        _fillRect(app.efe_draw_slide_x[cnt],offset+cnt*KEY_DIR_8+6,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[cnt]+4,7);
                        _fillRect(app.efe_draw_slide_x[cnt],offset+cnt*KEY_DIR_8+13,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[cnt]+8,7);
                    }
                }
                for(cnt = 1;cnt<KEY_DIR_20;cnt+=2)
                {
                    if(cnt < KEY_DIR_4)
                    {
   	                    _fillRect(offset+width_max+app.efe_draw_slide_x[cnt]*-1-(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[cnt]-8,cnt*KEY_DIR_8,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[cnt]+8,7);
                        _fillRect(offset+width_max+app.efe_draw_slide_x[cnt]*-1-(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[cnt]-4,cnt*KEY_DIR_8+7,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[cnt]+4,7);
                        _fillRect(offset+width_max+app.efe_draw_slide_x[cnt]*-1-(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[cnt],cnt*KEY_DIR_8+14,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[cnt],6);
                    }
                    else
                    {
   	                    _fillRect(offset+width_max+app.efe_draw_slide_x[cnt]*-1-(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[cnt],cnt*KEY_DIR_8,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[cnt],6);
                        _fillRect(offset+width_max+app.efe_draw_slide_x[cnt]*-1-(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[cnt]-4,cnt*KEY_DIR_8+6,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[cnt]+4,7);
                        _fillRect(offset+width_max+app.efe_draw_slide_x[cnt]*-1-(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[cnt]-8,cnt*KEY_DIR_8+13,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[cnt]+8,7);
                    }
                }
                break;
            case 19:
                __setColor(app, 0);
                // The reverse of kind 20: each row starts near width_max plus KEY_ALL_WORK_IDX
                // long and shrinks by its slide speed per elapsed tick, while odd rows push their
                // left edge rightward.
                for(cnt = 0;cnt<KEY_DIR_20;cnt+=2)
                {
                    if(cnt < KEY_DIR_4)
                    {
                        _fillRect(offset+app.efe_draw_slide_x[cnt],cnt*KEY_DIR_8,width_max+KEY_ALL_WORK_IDX-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[cnt]+8,7);
                        _fillRect(offset+app.efe_draw_slide_x[cnt],cnt*KEY_DIR_8+7,width_max+KEY_ALL_WORK_IDX-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[cnt]+4,7);
                        _fillRect(offset+app.efe_draw_slide_x[cnt],cnt*KEY_DIR_8+14,width_max+KEY_ALL_WORK_IDX-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[cnt],6);
                    }
                    else
                    {
                        _fillRect(offset+app.efe_draw_slide_x[cnt],cnt*KEY_DIR_8,width_max+KEY_ALL_WORK_IDX-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[cnt],6);
                        _fillRect(offset+app.efe_draw_slide_x[cnt],cnt*KEY_DIR_8+6,width_max+KEY_ALL_WORK_IDX-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[cnt]+4,7);
                        _fillRect(offset+app.efe_draw_slide_x[cnt],cnt*KEY_DIR_8+13,width_max+KEY_ALL_WORK_IDX-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[cnt]+8,7);
                    }
                }
                for(cnt = 1;cnt<KEY_DIR_20;cnt+=2)
                {
                    if(cnt < KEY_DIR_4)
                    {
                        _fillRect(offset-KEY_ALL_WORK_IDX+app.efe_draw_slide_x[cnt]*-1+(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[cnt],cnt*KEY_DIR_8,1080-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[cnt],7);
                        _fillRect(offset-KEY_ALL_WORK_IDX+app.efe_draw_slide_x[cnt]*-1+(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[cnt]+4,cnt*KEY_DIR_8+7,1080-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[cnt]-4,7);
                        _fillRect(offset-KEY_ALL_WORK_IDX+app.efe_draw_slide_x[cnt]*-1+(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[cnt]+8,cnt*KEY_DIR_8+14,1080-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[cnt]-8,6);
                    }
                    else
                    {
                        _fillRect(offset-KEY_ALL_WORK_IDX+app.efe_draw_slide_x[cnt]*-1+(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[cnt]+8,cnt*KEY_DIR_8,1080-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[cnt]-8,6);
                        _fillRect(offset-KEY_ALL_WORK_IDX+app.efe_draw_slide_x[cnt]*-1+(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[cnt]+4,cnt*KEY_DIR_8+6,1080-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[cnt]-4,7);
                        _fillRect(offset-KEY_ALL_WORK_IDX+app.efe_draw_slide_x[cnt]*-1+(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[cnt],cnt*KEY_DIR_8+13,1080-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[cnt],7);
                    }
                }
                break;
            case 21:
                // Zoom draws nothing. It sets the layer zoom to the 16.16 start plus next_bg per
                // elapsed tick, for example 1.0 + 3276/65536*4 ≈ 1.2 after 4 ticks.
                layer_zoom[1] = app.efe_para_fix[0]/65536f+(app.efe_draw_next_bg/65536f)*(app.efe_draw_st_time-app.efe_draw_time);
                break;
            case 22:
                // Half the elapsed ticks gives a step. Steps 0 and 2 flash white and step 1 shows
                // nothing. Steps 3 to 10 show eight sheet frames, two per 128-pixel row, stretched
                // over the screen. From step 11 on the screen is black.
                time = (app.efe_draw_st_time-app.efe_draw_time)/2;
                if(time < 3)
                {
                    if(time%2 == 0)
                    {
                        __setColor(app, 0x00ffffff);
                        _fillRect(0,0,960,640);
                    }
                }
                else if(time < 11)
                {
                    time -= 3;
                    SprReqSubF(shared_data.all_img[KEY_DIR_27],offset,x,(time%2)*SYS_KEY_BUTTON_ON,(time/2)*128,SYS_KEY_BUTTON_ON,128,0,0,(width_max+2)/256f,(height+2)/128f,0,-1,0,100,100);
                }
                else
                {
                    __setColor(app, 0);
                    _fillRect(0,0,960,640);
                }
                break;
        }
    }
    /// <summary>
    /// Advances the active effect by one tick and returns true only on the call where the timer
    /// reaches 0.
    /// </summary>
    bool disp_efe_ctrl
    (
        GameLib app
    )
    {
        bool ret = false;
        // On the first call, before the decrement, the listed kinds clear script flag 59.
        if(app.efe_draw_time == app.efe_draw_st_time)
        {
            if(app.efe_draw_flg == 2 ||
               app.efe_draw_flg == 4 ||
               app.efe_draw_flg == 8 ||
               app.efe_draw_flg == 11 ||
               app.efe_draw_flg == KEY_DIR_1 ||
               app.efe_draw_flg == KEY_DIR_3 ||
               app.efe_draw_flg == KEY_DIR_7)
            {
                app.scr_flg[59] = (sbyte)0;
            }
        }
        app.efe_draw_time--;
        if(app.efe_draw_time == 0)
        {
            ret = true;
            if(app.efe_draw_flg == 3 ||
               app.efe_draw_flg == 6 ||
               app.efe_draw_flg == 5 ||
               app.efe_draw_flg == 9 ||
               app.efe_draw_flg == KEY_DIR_0 ||
               app.efe_draw_flg == 14 ||
               app.efe_draw_flg == KEY_DIR_4 ||
               app.efe_draw_flg == KEY_DIR_8 ||
               app.efe_draw_flg == KEY_DIR_10)
            {
                // The listed kinds set not_flip_cnt and flag 59 to 1, or to 3 for KEY_DIR_4.
                app.not_flip_cnt = 1;
                if(app.efe_draw_flg != KEY_DIR_4)
                {
                    app.scr_flg[59] = (sbyte)1;
                }
                else
                {
                    app.scr_flg[59] = (sbyte)3;
                }
            }
            else if(app.efe_draw_flg == KEY_DIR_9)
            {
                // At the end of a zoom the layer snaps to the exact target, and spd 100 (1.0) also
                // sets zoom_normal_flg.
                layer_zoom[1] = app.efe_draw_spd/100f;
                if(app.efe_draw_spd == 100)
                {
                    zoom_normal_flg = 1;
                }
            }
            // Bit 7 marks the effect as finished while the low seven bits keep its kind, which the
            // phase check below reads with & 127.
            app.efe_draw_flg |= (1 << 7);
            if(app.game_end_flg == 0)
            {
                // Wait stage 1 runs any pending warp, where -1 in worp_x means none. Unless script
                // variable 6 is non-zero it then starts stage 3 through efe_wait_set, which
                // replaces efe_draw_flg and the timer. Stage 3 ends with both cleared.
                if(app.efe_wait_pha == 1)
                {
                    app.efe_wait_pha = 2;
                    if(app.efe_wait_worp_x != -1)
                    {
                        chara_worp(app, app.efe_wait_worp_x, app.efe_wait_worp_y, app.efe_wait_worp_muki);                                  
                        app.efe_wait_worp_x = -1;
                    }
                    if(app.scr_hensu[6] == 0)
                    {
                        efe_wait_set(app, 3);
                    }
                }
                else if(app.efe_wait_pha == 3)
                {
                    app.efe_wait_pha = 0;
                    app.efe_draw_flg = 0;
                }
                // A positive efe_end_next_pha switches gamPha once and resets to -1. If the kind
                // still held is 14, a KEY_DIR_1 fade of 5, doubled to 10 ticks, follows.
                if(app.efe_end_next_pha > 0)
                {
                    app.gamPha = app.efe_end_next_pha;
                    app.efe_end_next_pha = -1;
                    if((app.efe_draw_flg & 127) == 14)
                    {
                        efe_set(app, KEY_DIR_1, 5, 0, 0, 0);
                    }
                }
            }
        }
        return ret;
    }
    /// <summary>
    /// Finds the followed character's position on screen and uses it as the iris centre. pha 1
    /// starts the KEY_DIR_0 kind and pha 3 the kind 11, and each records its stage in efe_wait_pha;
    /// any other pha computes the position but starts nothing.
    /// </summary>
    private void efe_wait_set
    (
        GameLib app,
        int pha
    )
    {                
        int sx, sy;
        // With split views, whose count is in scr_hensu[290], the loop searches from that count
        // down to 0 for the view whose entry in scr_hensu[291+i] is the player, then uses that
        // view's scroll and offset.
        if(app.scr_hensu[290] > 0)
        {
            int i;
		    int field = app.plyIdx;
            for(i=app.scr_hensu[290];i>=0;i--)
            {
			    if(app.scr_hensu[291+i] == field)
			    {
			        break;
			    }
            }
            sx = app.gchr_x[field]-app.v2_scr_x[i]+KEY_DIR_18+app.v2_scr_ofs_x[i];
            sy = app.gchr_y[field]-app.v2_scr_y[i]+KEY_DIR_18+app.v2_scr_ofs_y[i];
        }
        else
        {
            // Without split views, the character chosen by v2_scr_chr is measured against the
            // current scroll.
            sx = app.gchr_x[app.v2_scr_chr]-app.scr_now_x+KEY_DIR_18;
            sy = app.gchr_y[app.v2_scr_chr]-app.scr_now_y+KEY_DIR_18;
	    }
        switch(pha)
        {
            case 1:
            efe_set(app,KEY_DIR_0,4,sx,sy,0);
            app.efe_wait_pha = 1;
            break;
            case 3:
            efe_set(app,11,4,sx,sy,0);
            app.efe_wait_pha = 3;
            break;
	    }
    }
    /// <summary>
    /// Scans row chk_num of eve_field_map_tbl in order and returns the first script number that
    /// passes, or 9999 if none does.
    /// </summary>
    private short chk_event
    (
        GameLib app,
        int place,
        int chk_num
    )
    {
        int k,i;
        short[][][] eve_field_tmp;
        short cnt,gcnt,tmp_flg,scr_no,eve_type,sw_no,val,work;
        short eve_no = 9999;
        eve_field_tmp = eve_field_map_tbl;
        k = eve_field_tmp[chk_num].Length;
        for(cnt=0;cnt<k;cnt++)
        {
            scr_no = eve_field_tmp[chk_num][cnt][0];
            // A negative script number ends the row early.
            if(scr_no < 0) break;
            // A script whose flag at 230+scr_no is already set is skipped.
            if(app.scr_flg[230 + scr_no] == 0)
            {
                tmp_flg = 0;
                if(eve_field_tmp[chk_num][cnt].Length > 1)
                {
                    gcnt = 1;
                    i = eve_field_tmp[chk_num][cnt].Length;
                    for(;gcnt<i;gcnt++)
                    {
			            // Each condition word holds a type in bits 9-15 (mask 65024) and an index
			            // in bits 0-8 (mask 511). Types that share a bit with 19968 (512, 1024,
			            // 2048, 16384) take the next word as the compare value; for example,
			            // 1024|37 followed by 5 requires scr_hensu[37] == 5.
			            eve_type = (short)(eve_field_tmp[chk_num][cnt][gcnt] & 65024);
			            sw_no = (short)(eve_field_tmp[chk_num][cnt][gcnt] & 511);
			            val = 0;
			            if((eve_type & 19968) != 0)
			            {
			                gcnt++;
			                val = eve_field_tmp[chk_num][cnt][gcnt];
		            	}
                        // A case sets tmp_flg when its requirement fails. 8192 needs the flag set,
                        // 4096 needs it clear, 512 needs the variable >= val, 1024 needs it equal,
                        // 2048 needs it <= val, and 16384 needs at least val of the item held. A
                        // type with no case passes.
                        switch(eve_type)
                        {
                            case 8192:
                                if(app.scr_flg[sw_no] == 0)
                                {
                                    tmp_flg = 1;
                                }
                            break;
                            case 4096:
                                if(app.scr_flg[sw_no] != 0)
                                {
                                    tmp_flg = 1;
                                }
                            break;
                            case 512:
                                if(app.scr_hensu[sw_no] < val)
                                {
                                    tmp_flg = 1;
                                }
                            break;
                            case 1024:
                                if(app.scr_hensu[sw_no] != val)
                                {
                                    tmp_flg = 1;
                                }
                            break;
                            case 2048:
                                if(app.scr_hensu[sw_no] > val)
                                {
                                    tmp_flg = 1;
                                }
                            break;
                            case 16384:
                                work = (short)get_have_item_num(app,sw_no,0);
                                if(work < val)
                                {
                                    tmp_flg = 1;
                                }
                            break;
                        }
			            if(tmp_flg != 0)
			            {
			                break;
			            }
                    }
                }
                // If every condition passed, or there were none, this script is chosen and the
                // scan stops.
                if(tmp_flg == 0)
                {
                    eve_no = scr_no;
                    break;
                }
            }
        }
        return eve_no;
    }
    /// <summary>
    /// Puts an item into equipment slot mode of character soubi_chr, recalculates stats, and keeps
    /// the stock counters at scr_flg[660+item] in step.
    /// </summary>
    private void item_soubi
    (
        GameLib app,
        int mode,
        int item_no,
        int soubi_chr,
        int ini_soubi,
        int hp_mode
    )
    {
        int o;
        short item_set;
        // A negative ini_soubi equips item_no from stock; otherwise ini_soubi is placed directly
        // and no stock is taken.
        if(ini_soubi < 0)
        {
            item_set = (short)item_no;
        }
        else 
        {
            item_set = (short)ini_soubi;
        }
        // o is the item that was equipped before, where a negative value means the slot was empty.
        o = app.scr_hensu[soubi_idx_tbl[mode]+soubi_chr];
                                                                
        // Item 9999 means remove, and the slot is stored as -1.
        if(item_set == 9999)
        {
            app.scr_hensu[soubi_idx_tbl[mode]+soubi_chr] = -1;
        }
        else
        {
            app.scr_hensu[soubi_idx_tbl[mode]+soubi_chr] = item_set;
        }
        all_stat_add(app,soubi_chr,hp_mode);
        // The item taken off goes back to stock, and only a stock-equipped item is taken from
        // stock. Swapping item 120 for 121 raises scr_flg[780] and lowers scr_flg[781].
        if(o >= 0)
        {
            app.scr_flg[660+o]++;
        }
        if(ini_soubi < 0 && item_set != 9999)
        {
            app.scr_flg[660+item_set]--;
        }
    }
    /// <summary>
    /// Returns the stat for an item number. Numbers from KEY_DIR_ANA_ALL to 149 index wep_str_tbl,
    /// numbers 150-199 index amr_def_tbl, and anything else gives 0; for example, 160 reads
    /// amr_def_tbl[10].
    /// </summary>
    private int get_soubi_dat
    (
        GameLib app,
        int item_no
    )
    {                        
         int s = 0;
         if(item_no >= KEY_DIR_ANA_ALL && item_no < 150)
         {
             s = wep_str_tbl[item_no-KEY_DIR_ANA_ALL];
         }
         else if(item_no >= 150 && item_no < 200)
         {
             s = amr_def_tbl[item_no-150];
         }
         return s;
    }
    /// <summary>
    /// Both values are passed relative to selOptSta, so the second slot starts at 0, and are added
    /// back afterwards. If item_csr_move_sub moves the window by n, selOptSta moves by n; mode 0
    /// and retu 1 are fixed.
    /// </summary>
    private void opt_csr_ctrl
    (
        GameLib app,
        int dsp_max,
        int max
    )
    {
        int[] buf = {app.selOpt-app.selOptSta,app.selOptSta-app.selOptSta};
        app.item_csr_mode = 0;
        item_csr_move_sub(app,buf,dsp_max,max,1);
        app.selOpt = buf[0]+app.selOptSta;
        app.selOptSta = buf[1]+app.selOptSta;
    }
    /// <summary>
    /// Passes itemIdx and itemIdxSta through the buffer and writes back what item_csr_move_sub
    /// leaves in it. retu 1 selects item_csr_mode 0 and any other value selects mode 1; retu is
    /// also passed on.
    /// </summary>
    private void item_csr_ctrl
    (
        GameLib app,
        int dsp_max,
        int max,
        int retu
    )
    {
        int[] buf = {app.itemIdx,app.itemIdxSta};
        if(retu == 1)
        {
            app.item_csr_mode = 0;
        }
        else
        {
            app.item_csr_mode = 1;
        }
        item_csr_move_sub(app,buf,dsp_max,max,retu);
        app.itemIdx = buf[0];
        app.itemIdxSta = buf[1];
    }
    /// <summary>
    /// Works like item_csr_ctrl, except that a retu other than 1 selects item_csr_mode 2.
    /// </summary>
    private void item_csr_ctrl2
    (
        GameLib app,
        int dsp_max,
        int max,
        int retu
    )
    {
        int[] buf = {app.itemIdx,app.itemIdxSta};
        if(retu == 1)
        {
            app.item_csr_mode = 0;
        }
        else
        {
            app.item_csr_mode = 2;
        }
        item_csr_move_sub(app,buf,dsp_max,max,retu);
        app.itemIdx = buf[0];
        app.itemIdxSta = buf[1];
    }
}
