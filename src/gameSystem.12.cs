/*
 * Draws field characters and their speech bubbles each frame, and advances their animation
 * counters. gchr_disp turns a character slot's world position and height into screen coordinates,
 * picks a pattern through chr_pat_get and chr_pat_get_sub, and hands it to gchr_draw_chr, which
 * chooses between the plain draw_chr and draw_chr_alpha. The flip mode travels through the shared
 * app.trans_mode and additive drawing through shared_data.alpha_mode, so callers set these before
 * a draw and put them back to 0 afterwards. fukidasi_ctrl ages the bubble slots that fukidasi_draw
 * and check_up_ptn read.
 */
using UnityEngine;

public partial class gameSystem
{

/// <summary>
/// Draws pattern pat from chr_ptn, whose rows have six entries: the first four go to the blitter as
/// the cut rectangle (width third, height fourth), the last two are subtracted from x and y as the
/// anchor.
/// </summary>
private void  draw_chr( GameLib app,  int idx,  int  x,  int  y,  short   pat,  int  kage, int kage_ofy)
{
	int	width;
	int	height;
	int	ofsx;
	int	ofsy;
	int []	umdat = new int[ 4 ];
  
  	// Row start for the pattern, e.g. pat 3 starts at chr_ptn[18].
  	pat *= 6;
  	
  	// Width and height are masked to 0..255, while the anchor offsets are used signed.
  	height	= chr_ptn[ pat + 3 ] & 0xff; 
  	ofsx	= chr_ptn[ pat + 4 ]; 
  	ofsy	= chr_ptn[ pat + 5 ];
  	width	= chr_ptn[ pat + 2 ] & 0xff;
  	
  	// Horizontal cull range; when layer 1 is zoomed or zoom_normal_flg is set it widens by half a
  	// screen width on each side.
  	int num_min = -screen_ofx;
  	int num_max = app.scr_put_dot_size_x;
  	if(layer_zoom[1] != 1.0f || zoom_normal_flg != 0) {
  		num_min = -screen_ofx-screen_width/2;
  		num_max = app.scr_put_dot_size_x+screen_width/2;
  	}
  	// A sprite running past the right limit keeps only the part up to it and is skipped if nothing
  	// is left; one whose right edge does not pass the left limit is skipped. The clipped width
  	// only feeds the visibility test below.
  	if(x-ofsx+width > num_max) {
  		width = num_max-(x-ofsx);
  		if(width <= 0) {
  			return;
  		}
  	}
  	else if(x-ofsx+width <= num_min) {
  		return;
  	}
  	
  	// Culling happens before the screen offset is added, so the limits are in unshifted
  	// coordinates.
  	x += app.scr_ofs_x;  
  	y += app.scr_ofs_y;
  	
  	// The shadow (pattern 75) is drawn first so the sprite covers it; gchr_disp passes the
  	// sprite's lift as kage_ofy, which moves the shadow back down under a raised sprite.
  	if(kage != 0)
  	  	draw_ptn_sub2(app, 75, x-ofsx, y+kage_ofy, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
	// Flip mode 4 raises sprite_hanten_flg for this draw only; it is cleared at the end.
	if( app.trans_mode == 4 )
	{
		shared_data.sprite_hanten_flg = 1;
	}
	// Image type 1 goes through IdrawImageNumCut, type 2 through drawTex_cut; other types draw
	// nothing but the shadow.
	if(app.img_type_tbl[idx] == 1) {
  		IdrawImageNumCut( idx, x-ofsx, y-ofsy, chr_ptn[pat], chr_ptn[pat+1], chr_ptn[pat+2], height );
  	}
  	else if(app.img_type_tbl[idx] == 2) { 	
  		/* UVが範囲内に収まるか調査 */
  		int tmp_x = x-ofsx;
  		int tmp_y = y-ofsy;
		umdat[ 0 ] =	chr_ptn[ (int)pat ] & 255;
		umdat[ 1 ] =	chr_ptn[ pat + 1 ] & 255;
		
		int tmp_w = width;
		int tmp_h = height;
		
		// Left and top overhang is taken off the visible size only to decide whether to draw:
		// tmp_x -10 with width 32 leaves 22 and draws, tmp_x -40 leaves -8 and skips. drawTex_cut
		// still gets the unclipped position.
		if(tmp_x < 0) {
			tmp_w += tmp_x;
			tmp_x = 0;
		}
  		if(tmp_y < 0) {
			tmp_h += tmp_y;
			tmp_y = 0;
		}
		if(tmp_w > 0 && tmp_h > 0) {
			umdat[ 2 ] =	chr_ptn[ pat + 2 ] & 255;
			umdat[ 3 ] =	chr_ptn[ pat + 3 ] & 255;
			drawTex_cut( app, idx, x-ofsx, y-ofsy, 0, 0, 1, umdat );
		}
  	}
  	
  	shared_data.sprite_hanten_flg = 0;
}

/// <summary>
/// Draws a pattern row given directly as tbl, laid out like chr_ptn but with the anchors masked to
/// 0..255; flg picks a flip mode, where 1, 2, 4, 8, 16, 32 and 64 give modes 1 to 7 and anything
/// else 0.
/// </summary>
private void  draw_chr_trans( GameLib app,  int idx,  int  x,  int  y,  short []  tbl,  int  flg,  int alpha)
{
	int	width;
	int	height;
	int	ofsx;
	int	ofsy;
	int []	umdat = new int[ 4 ];
  
  	height	= tbl[3] & 0xff; 
  	ofsx	= tbl[4] & 0xff; 
  	ofsy	= tbl[5] & 0xff;
  
	// Only flg 8 raises sprite_hanten_flg, for both image types.
	if( flg == 8 )
	{
		shared_data.sprite_hanten_flg = 1;
	}
  	// For type 1, app.trans_mode is left as the caller set it.
  	if(app.img_type_tbl[idx] == 1) {
  		IdrawImageNumCut( idx, x-ofsx, y-ofsy, tbl[0], tbl[1], tbl[2], height );
  	}
  	else if(app.img_type_tbl[idx] == 2) {
  	
	  	switch( flg ) {
	  	case 1:
			app.trans_mode	= 1;
			break;
	  	case 2:
			app.trans_mode	= 2;
			break;
		case 4:
			app.trans_mode	= 3;
			break;
	  	case 8:		/* Y反転			*/
			app.trans_mode	= 4;
			break;
		case 16:
			app.trans_mode	= 5;
			break;
		case 32:
			app.trans_mode	= 6;
			break;
		case 64:
			app.trans_mode	= 7;
			break;
		default:
			app.trans_mode	= 0;
			break;
		}
  		
  		/* UVが範囲内に収まるか調査 */
  		int tmp_x = x-ofsx;
  		int tmp_y = y-ofsy;
		umdat[ 0 ] =	tbl[ 0 ] & 255;
		umdat[ 1 ] =	tbl[ 1 ] & 255;
		
		
		umdat[ 2 ] = width = tbl[ 2 ] & 255;
		umdat[ 3 ] = height = tbl[ 3 ] & 255;
		
		int tmp_w = width;
		int tmp_h = height;
		
		if(tmp_x < 0) {
			tmp_w += tmp_x;
			tmp_x = 0;
		}
  		if(tmp_y < 0) {
			tmp_h += tmp_y;
			tmp_y = 0;
		}
		
		// For modes 1, 3, 5 and 7 the visible width and height are swapped before the
		// positive-size test.
		if(app.trans_mode == 1 || app.trans_mode == 3 
		|| app.trans_mode == 5 || app.trans_mode == 7) {
			umdat[ 2 ] = tmp_w;
			tmp_w = tmp_h;
			tmp_h = umdat[ 2 ];
		}
		
		// trans_mode is reset only when something was drawn.
		if(tmp_w > 0 && tmp_h > 0)
		{
			drawTex_cut( app, idx, x-ofsx, y-ofsy, alpha, 0, 1, umdat );
			app.trans_mode	= 0;
		}
  	}
  	shared_data.sprite_hanten_flg = 0;
}

/// <summary>
/// Like draw_chr_trans without a flip argument or alpha: the current app.trans_mode is used as is.
/// </summary>
private void  draw_chr_tbl( GameLib app,  int idx,  int  x,  int  y,  short []  tbl)
{
	int	width;
	int	height;
	int	ofsx;
	int	ofsy;
	int []	umdat = new int[ 4 ];
  
  	height	= tbl[3] & 0xff; 
  	ofsx	= tbl[4] & 0xff; 
  	ofsy	= tbl[5] & 0xff;
  
  	if(app.img_type_tbl[idx] == 1) {
  		IdrawImageNumCut( idx, x-ofsx, y-ofsy, tbl[0], tbl[1], tbl[2], height );
  	}
  	else if(app.img_type_tbl[idx] == 2) {
  		/* UVが範囲内に収まるか調査 */
  		int tmp_x = x-ofsx;
  		int tmp_y = y-ofsy;
  		
		umdat[ 0 ] =	tbl[ 0 ] & 255;
		umdat[ 1 ] =	tbl[ 1 ] & 255;
		umdat[ 2 ] = width = tbl[ 2 ] & 255;
		umdat[ 3 ] = height = tbl[ 3 ] & 255;
		
		int tmp_w = width;
		int tmp_h = height;
		
		if(tmp_x < 0) {
			tmp_w += tmp_x;
			tmp_x = 0;
		}
  		if(tmp_y < 0) {
			tmp_h += tmp_y;
			tmp_y = 0;
		}
		if(tmp_w > 0 && tmp_h > 0) {
  			drawTex_cut( app, idx, x-ofsx, y-ofsy, 0, 0, 1, umdat );
  		}
  	}
}

/// <summary>
/// Resolves the character's image_ptn entry to a pattern for facing muki and counter cnt.
/// </summary>
private int  chr_pat_get( GameLib app,  int chr,  int  muki,  int  cnt)
{
	int	pat_tbl;
  
  	pat_tbl	= app.image_ptn[ chr ];
  	
  	pat_tbl	= chr_pat_get_sub( app, pat_tbl, muki, cnt );
  
  	return	(pat_tbl);
}

/// <summary>
/// With bit 15 clear the entry is a chr_ptn_tbl row holding four frames per facing, each shown for
/// six counts: muki 2, cnt 13 reads column 8 + 13/2/3 = 10. With bit 15 set the low 15 bits are a
/// fixed pattern, e.g. 0x8005 gives 5 for any facing or count.
/// </summary>
private int  chr_pat_get_sub( GameLib app,  int pat,  int  muki,  int  cnt)
{	
	if( (pat & 0x8000) == 0 )
		pat = chr_ptn_tbl[pat][muki*4+(int)((cnt/2)/3)];
	else
		pat &= 0x7fff;
	
  	return	(pat);
}

private void  gchr_draw_chr( GameLib app,  int idx,  int  x,  int  y,  short   pat,  int alpha, int rgb_alpha,  int  kage, int kage_ofy)
{
	// Only fully opaque drawing outside alpha_mode 1 takes the plain path.
	if( alpha == 100 && rgb_alpha == 100 && shared_data.alpha_mode != 1 )
		draw_chr( app, idx , x, y, pat, kage, kage_ofy );
	else
		draw_chr_alpha( app, idx, x, y, pat, alpha, rgb_alpha, kage, kage_ofy );
}
	
/*
//========================================================================================
//キャラクター描画処理
*/
private void  gchr_disp( GameLib app,  int num)
{
	int chr; 
	int	i;
	int	x;
	int	y;
	int	pat;
	int	kage;
	
	int	mutekiAlp;	
	int rgbAlp;	
	
	int	cnt;
	int	ptn_set;
	
	int trans = 0;
	
	// Image number 0 or the KEY_DIR_20 flag hides the slot, and a slot at exactly world (0,0) is
	// skipped.
	chr = app.gchr_image_num[num];
	
	if( (app.gchr_flg[num] & KEY_DIR_20) == 0 
	&& ( chr != 0 
	)){
		if(app.gchr_x[num] == 0 && app.gchr_y[num] == 0) {
		  	return;
		}
	
	  	// With SYS_KEY_BUTTON_ON set the character is drawn only on odd sysTim frames, so it
	  	// blinks.
	  	if((app.gchr_flg[num] & SYS_KEY_BUTTON_ON) != 0 
	  	&& (app.sysTim & 1) == 0) {
	  		return;
	  	}
	  	
		mutekiAlp = app.gchr_alpha[num] & 255;
		rgbAlp = 100;
		
		// World to screen: scroll removed, map offsets added, then the height gchr_z, 4096 units
		// per pixel, lifts the sprite; z 8192 raises it 2 pixels. azero keeps that lift for
		// placing shadows on the ground.
		x = app.gchr_x[num] - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
		y = app.gchr_y[num] - app.scr_y + app.map_write_ofy - screen_ofy;
		y -= (int)(app.gchr_z[num]/4096.0f);
		
		x += app.gchr_ofs_x[num];
		y += app.gchr_ofs_y[num];
  
  		int azero = (int)(app.gchr_z[num]/4096.0f);
  		
		if(app.gchr_add_pru_cnt[num] != 0) {
			x += app.gchr_add_pru[num]; 
		}
  
		// Flag 0x400000 draws at alpha 10, raised by layer 1 zoom from 1.1 up: zoom 1.3 gives 10 +
		// 60 = 70, and 1.45 or more caps at 100.
		if( (app.gchr_flg[num] & 0x400000) != 0 ) {
			mutekiAlp = 10;
			if(layer_zoom[1] >= 1.1f) {
				mutekiAlp += (int)((layer_zoom[1]-1)*200.0f);
				if(mutekiAlp > 100) {
					mutekiAlp = 100;
				}
			}
		}
		
		if(chr >= KEY_SENSOR_INIT) {
			
			ptn_set = chr_ptn_idx_tbl[chr][1];
			pat = chr_pat_get( app, chr, app.gchr_muki[num], app.gchr_ptn_cnt[num] );
		
			// These four characters are tiled every 60 pixels over their attribute size; 120 by 60
			// draws at offsets (0,0) and (60,0).
			if((chr >= 66 && chr <= 67) 
			|| chr == 82 || chr == 85) {
				/* モンスターバトルのモノだけグリッド表示にする */
				for(cnt = 0; cnt < app.gchr_atr_size_x[num]; cnt += 60) {
					for(int cnt2 = 0; cnt2 < app.gchr_atr_size_y[num]; cnt2 += 60) {
						gchr_draw_chr( app, ptn_set, x+cnt, y+cnt2, (short)pat, mutekiAlp, rgbAlp, 0, 0 );
					}
				}
			}
			else {
				app.trans_mode	= 0;	/* 反転処理形態 */

				if(app.gchr_ang[num] != 0) {
					app.trans_mode = app.gchr_ang[num];
				}
				
				// rgbAlp is chosen from the animated pattern (252 gives 70, 253 gives KEY_DIR_28)
				// before the pattern is replaced by the character's fixed one.
				if(chr == 61 || chr == 69 || chr == 88) {
					rgbAlp = 100;
					if(pat == 252) {
						rgbAlp = 70;
					}
					else if(pat == 253) {
						rgbAlp = KEY_DIR_28;
					}
				
					if(chr == 69) {
						pat = 203;	/* 水吹き出し。なみなみ */
					}
					else if(chr == 61) {
						pat = 202;	/* 水樽。表面だけ */
					}
					else if(chr == 88) {
						pat = 232;	/* 壷の水。葉っぱみたいやつ */
					}
				}
				else if(chr == 99) {
				
					// Shadow pattern 75, or 76 once the height passes 36 pixels.
					int xxx = 75;
					if(app.gchr_z[num]/4096.0f > 36.0f) {
						xxx = 76;	/* 濃い影 */
					}
				
			  		if( app.gchr_muki[num] == 0 ) {
						if(chr >= 1 && chr <= KEY_DIR_23 
						|| chr == 99) {
							app.trans_mode = 4;
							if(app.gchr_ang[num] != 0) {
								app.trans_mode = (short)(app.gchr_ang[num]+4);
							}
						}
			  		}
			  		
			  		// When scr_hensu[299] is 0 and airship_top_chk passes, shadow and body are
			  		// queued through top_draw_chr_req and trans = 1 skips the direct draw;
			  		// otherwise only the shadow is drawn here, at ground level y+azero.
			  		if(app.scr_hensu[299] == 0 && airship_top_chk(app, num)) {
			  			top_draw_chr_req( app, KEY_SENSOR_INIT, x, y+azero, (short)xxx, 70, 100, 0, 1 );
						top_draw_chr_req( app, ptn_set, x, y, (short)pat, 100, 100, 0, 0 );
						trans = 1;
					}
					else {				

						draw_ptn_sub2( app, xxx, x, y+azero, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
					}
				}
				if(trans == 0) {
					gchr_draw_chr( app, ptn_set, x, y, (short)pat, mutekiAlp, rgbAlp, 0, 0 );
				}
				
				app.trans_mode = 0;
			}
			
			// alpha_mode 1 forces gchr_draw_chr onto draw_chr_alpha; the sprite is redrawn
			// gchr_blend_add_cnt times at gchr_blend_add_num percent of the base alpha, so 50 with
			// alpha 100 gives 50.
			if(app.gchr_blend_add_cnt[num] != 0) {
				shared_data.alpha_mode = 1;
				app.trans_mode	= 0;	/* 反転処理形態 */
  				if(app.gchr_ang[num] != 0) {
					app.trans_mode = app.gchr_ang[num];
				}
				for(i = 0; i < app.gchr_blend_add_cnt[num]; i++) {
					gchr_draw_chr( app, ptn_set, x, y, (short)pat, (int)app.gchr_blend_add_num[num]*mutekiAlp/100, rgbAlp, 0, 0 );
				}
				app.trans_mode = 0;
				shared_data.alpha_mode = 0;
			}
		}
		else if(chr >= KEY_DIR_ANA_ALL) {
			// The index above KEY_DIR_ANA_ALL selects a map_mon_put_dat entry; 9999 in its first
			// field means nothing is placed.
			i = chr-KEY_DIR_ANA_ALL;
			if(app.map_mon_put_dat[i][0] != 9999) {
				int mpDataOffset;
				int mpDataTrans;
	
				int emi = 0;
	
				// The first field is the image index and, minus 14, the map_mon_pat_tbl row; the
				// second has a flip flag in its low byte, and bits 8 to 15 choose alpha 0 or 1 for
				// draw_chr_trans.
				mpDataOffset = app.map_mon_put_dat[i][0];
				mpDataTrans = (int)( ( app.map_mon_put_dat[i][1] )   & (int)255 );
				emi = (int)( ( app.map_mon_put_dat[i][1] ) & 65280 );
				pat = -1;
				if(pat < 0) {
					short[] tbl;
					tbl = app.map_mon_pat_tbl[mpDataOffset-14];
		  			// A nonzero flip flag draws with flg 8, flip mode 4.
		  			if(mpDataTrans == 0) {
		  				draw_chr_tbl(app, mpDataOffset, x, y, tbl);
		  			}
		  			else {
		  				if(emi == 0) {
			  				draw_chr_trans(app, mpDataOffset, x, y, tbl, 8, 0);
			  			}
			  			else {
			  				draw_chr_trans(app, mpDataOffset, x, y, tbl, 8, 1);
			  			}
		  			}
				}
				else {
					pat = chr_pat_get(app, app.image_ptn[KEY_DIR_ANA_ALL]+pat, app.gchr_muki[num], app.gchr_ptn_cnt[num]);
					gchr_draw_chr( app, mpDataOffset, x, y, (short)pat, mutekiAlp, rgbAlp, 0, 0 );
				}
			}
		}
		else  {
			// A gchr_talk_flg other than -1 replaces the facing used for pattern and flip.
			ptn_set = chr_ptn_idx_tbl[chr][1];
			
			i = app.gchr_muki[num];
			kage = 0;
			if(app.gchr_talk_flg[num] != -1) {
				i = app.gchr_talk_flg[num];
			}
			
			pat = chr_pat_get( app, chr, i, app.gchr_ptn_cnt[num] );
			
			// The player is drawn as a vehicle while scr_flg[KEY_DIR_25] is set and scr_hensu[299]
			// is 0: value 1 uses character 98's patterns from image set 11, and scr_flg[25] equal
			// to 2 draws character 99 lifted by air_ship_ofy over a shadow.
			if( num == app.plyIdx && app.scr_flg[KEY_DIR_25] != 0 && app.scr_hensu[299] == 0)
			{
				app.trans_mode	= 0;
				
				// Facing 0 mirrors the vehicle, except in mode 1.
				if( i == 0 && app.scr_flg[KEY_DIR_25] != 1 ) {
					app.trans_mode	= 4;
				}
				
				if( app.scr_flg[KEY_DIR_25] == 1 ) {
					int	tmp_chr = 98;
					ptn_set = 11;
					pat	= chr_pat_get( app, tmp_chr, i, app.gchr_ptn_cnt[num] );
					draw_chr( app, ptn_set, x, y, (short)pat, 0, 0 );
				}
				else if(app.scr_flg[25] == 2) 
				{
  					int kage_ptn = 75;
  					
					if(app.air_ship_ofy > 36) {
						kage_ptn = 76; /* 濃い影 */
					}
					
					ptn_set = KEY_DIR_0;
					pat = 99;
					pat = chr_pat_get( app, pat, i, app.gchr_ptn_cnt[num] );
					
					// The shadow stays at y and only the body is lifted; it turns to pattern 76
					// above 36 pixels.
					if(airship_top_chk(app, num)) {
						top_draw_chr_req( app, KEY_SENSOR_INIT, x, y, (short)kage_ptn, 70, 100, 0, 1 );
						top_draw_chr_req( app, ptn_set, x, y-app.air_ship_ofy, (short)pat, 100, 100, 0, 0 );
					}
					else {
						draw_ptn_sub2( app, kage_ptn, x, y, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
						draw_chr( app, ptn_set, x, y-app.air_ship_ofy, (short)pat, 0, 0 );
					}
				}
				app.trans_mode	= 0;
			}
			else {
				// gchr_ang is the flip mode, and facing 0 for characters 1 to KEY_DIR_23 or 99
				// turns it into 4 or gchr_ang + 4.
				app.trans_mode	= 0;	/* 反転処理形態 */
				
				if(app.gchr_ang[num] != 0) {
					app.trans_mode = app.gchr_ang[num];
				}
				
				if( i == 0 ) {
					if(chr >= 1 && chr <= KEY_DIR_23 || chr == 99) {
			  			app.trans_mode = 4;
			  			if(app.gchr_ang[num] != 0) {
							app.trans_mode = (short)(app.gchr_ang[num]+4);
						}
			  		}
		  		}
			
				
				// Characters up to 8 standing on their target position use the row ten past their
				// image_ptn entry; image 1 does so only while mini_map_wait is 0 and
				// USER_KEY_BUTTON_MAX is clear.
				if(chr <= 8 && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num]) {
					if(app.gchr_image_num[num] != 1 
					|| app.mini_map_wait == 0 && ( app.gchr_flg[num] & USER_KEY_BUTTON_MAX ) == 0 ) {
						pat = chr_pat_get_sub( app, app.image_ptn[chr]+10, i, app.gchr_ptn_cnt[num] );
					}
				}
				
				// Characters 1 to KEY_DIR_23 get a shadow unless flag 0x40000000 is set; azero
				// puts it at the unlifted position.
				if(chr >= 1 && chr <= KEY_DIR_23 
				&& ( app.gchr_flg[num] & 0x40000000 ) == 0) {
					kage = 1;
				}
				
				gchr_draw_chr( app, ptn_set, x, y, (short)pat, mutekiAlp, rgbAlp, kage, azero );
				
				// These additive passes keep the current flip, since trans_mode is reset only
				// after them.
				if( app.gchr_blend_add_cnt[num] != 0 ) {
					shared_data.alpha_mode = 1;
					
					for(i = 0; i < app.gchr_blend_add_cnt[num]; i++) {
					gchr_draw_chr( app, ptn_set, x, y, (short)pat, (int)app.gchr_blend_add_num[num]*mutekiAlp/100, rgbAlp, 0, 0 );
					}
				
					shared_data.alpha_mode = 0;
				}
				
				app.trans_mode = 0;
				
				// For the player, scr_hensu[265] and [266] get the screen position offset by
				// KEY_DIR_18, then moved 60 by facing: 0 adds to x, 2 subtracts from x, 3 adds to
				// y, 1 subtracts from y; facing 3 at (100, 200) gives y 260 + KEY_DIR_18.
				if( num == app.plyIdx ) {
					app.scr_hensu[265] = (short)(x+KEY_DIR_18);
					app.scr_hensu[266] = (short)(y+KEY_DIR_18);
					if(app.gchr_muki[app.plyIdx] == 3) {
						app.scr_hensu[266] += 60;
					}
					else if(app.gchr_muki[app.plyIdx] == 1) {
						app.scr_hensu[266] -= 60;
					}
					else if(app.gchr_muki[app.plyIdx] == 0) {
						app.scr_hensu[265] += 60;
					}
					else if(app.gchr_muki[app.plyIdx] == 2) {
						app.scr_hensu[265] -= 60;
					}
				}
			}
		}
	}
}

/// <summary>
/// Advances the animation one step per call unless KEY_DIR_20 hides the character.
/// </summary>
private void  gchr_cnt_ctrl( GameLib app, int  num)
{
	if( ( app.gchr_flg[num] & KEY_DIR_20) == 0 ) {
		gchr_ptn_add( app, num, 1 );
	}
}
  
/// <summary>
/// Only characters whose image_ptn entry is a chr_ptn_tbl row and lacking USER_KEY_BUTTON_MAX
/// animate; flag 0x1000000 doubles the step.
/// </summary>
private void  gchr_ptn_add( GameLib app, int num, int add )
{
	int chr = app.image_ptn[app.gchr_image_num[num]];
	
	if( ( chr & 0x8000 ) == 0 && ( app.gchr_flg[num] & USER_KEY_BUTTON_MAX ) == 0 ) {
		if( ( app.gchr_flg[num] & 0x1000000 ) != 0 ) {
			add *= 2;
		}
	
		// The counter wraps at KEY_DIR_12 and restarts at 0 when its frame is -1, so a facing may
		// hold fewer than four frames: with two, counter 12 selects frame 2, finds -1 and
		// restarts, provided KEY_DIR_12 exceeds 12.
		app.gchr_ptn_cnt[num] = (sbyte)((app.gchr_ptn_cnt[num]+add)%KEY_DIR_12);
			
		if(chr_ptn_tbl[(int)app.image_ptn[app.gchr_image_num[num]]][app.gchr_muki[num]*4+(int)((app.gchr_ptn_cnt[num]/2)/3)] == -1) {
	  		app.gchr_ptn_cnt[num] = 0;
	  	}
	}
}

private void  fukidasi_ctrl( GameLib app,  int  mode)
{
  	// Walks all 150 bubble slots: mode -1 clears every slot, any other mode clears slots whose
  	// gchr_fuk_mode equals it, and mode 100 also ticks the rest.
  	for(int i = 0; i < 150; i++) {
  		if( app.gchr_fuk_mode[i] == (sbyte)mode || mode == -1) {
  			/* f_rm */
  			app.gchr_fuk[i] = -1;
  			app.gchr_fuk_move_cnt[i] = 0;
  		}
  		else if(mode == 100 && app.gchr_fuk[i] != -1 && app.gchr_fuk_mode[i] < 100) {
  			// Active slots below mode 100 count down once per tick and clear after passing 0; low
  			// bytes 254 and 253 do not count down.
  			if((short)(app.gchr_fuk_mode[i] & 0xff) != 254
  			&& (short)(app.gchr_fuk_mode[i] & 0xff) != 253) {
  				app.gchr_fuk_mode[i]--;
  				if(app.gchr_fuk_mode[i] < 0) {
  					app.gchr_fuk_mode[i] = -1;
  					app.gchr_fuk[i] = -1;
  				}
  			}
  			if(app.gchr_fuk_move_cnt[i] > 0) {
  				app.gchr_fuk_move_cnt[i]--;
  			}
  		}
  	}
}

private void  fukidasi_draw( GameLib app)
{
	int i;
	int x;
	int y;
	int up;
	
	int h = 0;
	
	int p;
  	// tbl maps the open counter to frames, ofs_tbl lifts only frame 2 by 4 pixels, and bt_muki
  	// alternates an open bubble between frames 3 and 4.
  	int [] tbl = {0, 1, 2, 3};
  	int [][] ofs_tbl = {
  			new int[2],
  			new int[2],
  			new int[]{0, 4},
  			new int[2],
  			new int[2]
  	};
  	int [] bt_muki = {3, 4, 3, 2};	/* 吹き出しの向きテーブル */
  	
  	// Last to first, skipping dead, off-screen and KEY_DIR_20-hidden characters.
  	for(i = app.eveChrCnt-1; i >= 0; i--) {
  		if(gchr_chk_life(app, i)
  		&& chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0) 
  		&& ( app.gchr_flg[i] & gameSystem.KEY_DIR_20) == 0) {
  		
	  		if(app.gchr_image_num[i] != 0) {
				up = check_up_ptn(app, i);
				if(up != -1) {
		  			x = app.gchr_x[i] - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
		  			y = app.gchr_y[i] - app.scr_y + app.map_write_ofy - screen_ofy;
					y -= (int)(app.gchr_z[i]/4096.0f);
		  			h = 0;
		  			
					// While opening, (cnt/4)%4 picks frames from the end: 12 shows frame 0, 8
					// frame 1, 4 frame 2, 1 to 3 frame 3.
					if(app.gchr_fuk_move_cnt[i] > 0) {
						p = tbl[3-(int)(app.gchr_fuk_move_cnt[i]/4)%4];
						draw_ptn( app, 93+p, x-ofs_tbl[p][0], y-60-h-ofs_tbl[p][1] );
					}
					else {
						p = bt_muki[(int)(app.sysTim/4)%2];
						draw_ptn( app, 93+p, x-ofs_tbl[p][0], y-60-h-ofs_tbl[p][1] );
					}
					
					// The icon shows once the bubble is open; icons start at pattern 82, icon 8
					// alternates between 89 and 90, so icons from 9 shift by one: 3 draws 84, 9
					// draws 91.
					if(p >= 3 || app.gchr_fuk_move_cnt[i] == 0) {
						up += (82-1);
						if(up == 8+(82-1)) {
							up += (int)(app.sysTim/4)%2;	/* 点点点点 */
						}
						else if(up >=9+(82-1)) {
							up += 1;
						}
						draw_ptn( app, up, x, y-60-h );
					}
				}
			}
				
	  		// Within KEY_ALL_WORK_IDX of the player, the counter starts at KEY_DIR_0, runs down
	  		// each frame and parks at -1 so it does not reopen until the player leaves and it
	  		// resets to 0.
	  		if( ( app.gchr_flg[i] & 0x200000 ) != 0 ) {
                if( get_distance(app.gchr_x[ app.plyIdx ],app.gchr_y[ app.plyIdx ], app.gchr_x[ i ],app.gchr_y[ i ] ) < gameSystem.KEY_ALL_WORK_IDX ) {
                	if(app.gchr_fuk_move_cnt[i] == 0) {
	                    app.gchr_fuk_move_cnt[i] = KEY_DIR_0;
	                }
                    else if(app.gchr_fuk_move_cnt[i] > 0) {
                    	app.gchr_fuk_move_cnt[i]--;
                    	if(app.gchr_fuk_move_cnt[i] == 0) {
                    		app.gchr_fuk_move_cnt[i] = -1;
                    	}
                    }
                    
		  			x = app.gchr_x[i] - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
		  			y = app.gchr_y[i] - app.scr_y + app.map_write_ofy - screen_ofy;
					y -= (int)(app.gchr_z[i]/4096.0f);
					
					if(app.gchr_fuk_move_cnt[i] > 0) {
						p = tbl[3-(int)(app.gchr_fuk_move_cnt[i]/4)%4];
						draw_ptn( app, 93+p, x-ofs_tbl[p][0], y-60-ofs_tbl[p][1] );
					}
					else {
						p = bt_muki[(int)(app.sysTim/4)%2];
						draw_ptn( app, 93+p, x-ofs_tbl[p][0], y-60-ofs_tbl[p][1] );
					}
					
					// Tested with <= 0 so the parked -1 still shows pattern 91.
					if(p >= 3 || app.gchr_fuk_move_cnt[i] <= 0) {
						draw_ptn( app, 91, x, y-60 );
					}
					
                } else {
                	app.gchr_fuk_move_cnt[i] = 0;
                }
			}
		}
	}
}

/// <summary>
/// Returns -1 for no bubble, otherwise the icon: a script bubble from scr_hensu indexed 60 plus
/// gchr_eve, 0 meaning none, overridden by a gchr_fuk other than -1.
/// </summary>
private int  check_up_ptn( GameLib app,  int  chr_num)
{
	int up;
	
	up = -1;
  /* スクリプト用吹き出しチェック */
  	if(chr_num >= 0) {
  		if(app.gchr_eve[chr_num] != 0) {
	  		up = app.scr_hensu[61+app.gchr_eve[chr_num]-1];
	  		if(up == 0) {
		    	up = -1;
		    }
		}
		
  
    /* 吹き出しチェック */
	/* スクリプトリミットをかけてない(F_RMで消しているので問題ない) */
	    if(app.gchr_fuk[chr_num] != -1) {
	    	up = app.gchr_fuk[chr_num];
	   	}
   	}
  
  return	(up);
}
  
}
