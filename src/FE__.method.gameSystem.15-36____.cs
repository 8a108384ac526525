/*
 * Tracks three picture slots (indices 0 to 2) held in GameLib arrays, and loads their shared
 * pattern into image 4. bup_set looks up table row values for a number and reloads image 4 only
 * when that slot's shown number changes. It then places the picture and sets SYS_KEY_BUTTON_OFF in
 * cptDrw. Clearing drops that flag only once all three slots are empty.
 */
using UnityEngine;

public partial class gameSystem
{
	private void ctl_img_free(GameLib app)
	{
		int	a;

		bup_init( app );

		// The loop runs once, so only image 4 is deleted here.
		for (a = 0; a < 1; a++) {
			image_delete( app, (4 + a) );
		}
		image_delete( app, 3 );
	}

	private void	bup_init( GameLib app )
	{
		int	i;
		for(i = 0; i < 3; i++) {
			app.bupNum[i] = 0;
			app.bupOldNum[i] = app.bupImg[i] = (sbyte)(sbyte)0;
			app.bupChr[i] = KEY_DIR_18;
		}
		app.bup_active_num = 99;
		app.face_type = 0;
		app.mouth_type = 0;
		app.tere_type = 0;
		app.face_sub_type = 0;
		app.mouth_sub_type = 0;
	}

	private void	bup_set( GameLib app, int num, int pos )
	{
		int	a;
		int	b;
		int	c = 255;
		int	ofs;
		int	dw;

		int	[] posx = {	480,176,785 };

		app.map_rewrite_flg = 1;
					
		if ( num != 0 ) {
			// The table is zero-based, so number 1 reads row 0.
			b = num - 1;
			dw = app.bupNum[pos];
																
			// Every number at or above KEY_DIR_1 shares row KEY_DIR_0.
			if ( num < KEY_DIR_1 ) {
				app.bupNum[pos] = bup_num_tbl[b][0];
				app.bupChr[pos] = bup_num_tbl[b][2];
				ofs = bup_num_tbl[b][3];
			} else {
				app.bupNum[pos] = bup_num_tbl[KEY_DIR_0][0];
				app.bupChr[pos] = bup_num_tbl[KEY_DIR_0][2];
				ofs = bup_num_tbl[KEY_DIR_0][3];
			}

			// The image is reloaded only when this slot last showed a different number. For
			// numbers up to KEY_DIR_0, it is also reloaded only if the table's bupNum differs from
			// the previous one.
			if ( app.bupImg[pos] != (sbyte)num ) {
				if ( num <= KEY_DIR_0 ) {
					if ( dw != app.bupNum[pos] ) {
						image_delete( app, 4 );
						if ( num <= 1 ) {
							image_ptn_set_name_png( app, "set1", 4, bup00_ptn, 609, 0, KEY_ALL_WORK_IDX );

						} else if ( num <= 2 ) {
							image_ptn_set_name_png( app, "set1", 4, bup01_ptn, 639, 1, KEY_ALL_WORK_IDX );

						} else if ( num <= 3 ) {
							image_ptn_set_name_png( app, "set1", 4, bup02_ptn, 711, 2, KEY_ALL_WORK_IDX );

						} else if ( num <= 4 ) {
							image_ptn_set_name_png( app, "set1", 4, bup03_ptn, 741, 3, KEY_ALL_WORK_IDX );

						} else if ( num <= 5 ) {
							image_ptn_set_name_png( app, "set1", 4, bup04_ptn, 771, 4, KEY_ALL_WORK_IDX );

						} else if ( num <= 6 ) {
							image_ptn_set_name_png( app, "set1", 4, bup05_ptn, 801, 5, KEY_ALL_WORK_IDX );

						} else if ( num <= 7 ) {
							image_ptn_set_name_png( app, "set1", 4, bup06_ptn, 859, 6, KEY_ALL_WORK_IDX );

						} else if ( num <= 8 ) {
							image_ptn_set_name_png( app, "set1", 4, bup07_ptn, 889, 7, KEY_ALL_WORK_IDX );

						} else if ( num <= 9 ) {
							image_ptn_set_name_png( app, "set1", 4, bup08_ptn, 919, 8, KEY_ALL_WORK_IDX );

						} else if ( num <= 10 ) {
							image_ptn_set_name_png( app, "set1", 4, bup09_ptn, 949, 9, KEY_ALL_WORK_IDX );

						} else if ( num <= 11 ) {
							image_ptn_set_name_png( app, "set1", 4, bup10_ptn, 979, 10, KEY_ALL_WORK_IDX );

						} else if ( num <= KEY_DIR_0 ) {
							image_ptn_set_name_png( app, "set1", 4, bup11_ptn, 1009, 11, KEY_ALL_WORK_IDX );

						}
					}
				} else if ( num >= KEY_DIR_1 ) {
					// The pattern index is offset from KEY_DIR_16, so num equal to KEY_DIR_1 loads
					// index KEY_DIR_16.
					image_ptn_set_name_png( app, "set1", 4, null, -1, (KEY_DIR_16 + num - KEY_DIR_1), KEY_ALL_WORK_IDX );

				}
				// Recording num here makes a repeat call with the same number skip the reload.
				app.bupImg[pos] = (sbyte)num;
				app.bupCnt[pos] = 0;
			}
			app.bupOldNum[pos] = (sbyte)num;

			if ( num < KEY_DIR_1 ) {
				if ( num <= KEY_DIR_0 ) {
					// Centres the picture on the slot's x position using the width at
					// all_ptn[bupNum*4+2], then adds ofs. For example, slot 0 with width 300 and
					// ofs 0 gives 480-150=330. The picture's bottom sits at 640+screen_ofy.
					app.bupPosX[pos] = (short)(posx[pos] - (app.all_ptn[(app.bupNum[pos] * 4 + 2)] / 2 & 0xffff) + ofs);

					app.bupPosY[pos] = (short)(640 + screen_ofy - (app.all_ptn[( app.bupNum[pos] * 4 + 3)] & 0xffff));
				} else {
					app.bupPosY[pos] = USER_KEY_BUTTON_MAX;
				}
			} else {
				// Image 4 is centred at x 480 and placed at the top.
				app.bupPosX[pos] = (short)(480 - Iget_image_width( 4 ) / 2);
				app.bupPosY[pos] = 0;
			}

			app.cptDrw |= SYS_KEY_BUTTON_OFF;
			
		} else if ( pos == 3 ) {
			// Number 0 with pos 3 clears all three slots.
			for( a = 0; a < 3; a++ ) {
				bup_clr( app, a );
			}
		} else {
			bup_clr( app, pos );
		}
	}

	private void bup_clr( GameLib app, int pos )
	{
		int	a;

		app.bupNum[pos] = 0;
		app.bupChr[pos] = KEY_DIR_18;
		app.bupOldNum[pos] = 0;
		// The draw flag stays set while any slot still holds a number.
		for(a = 0; a < 3; a++) {
			if ( app.bupNum[a] != 0 ) {
				return;
			}
		}
		app.cptDrw &= ~SYS_KEY_BUTTON_OFF;
	}

	private int bup_disp_chk( GameLib app)
	{
		int	a;
		int	ret = 0;
		// Returns 1 only when the screen is locked or a message wait is pending while some slot is
		// in use.
		if ( Scr_lock_chk( app ) || (app.scr_msg_wait != 0) ) {
			for( a = 0; a < 3; a++ ) {
				if ( app.bupNum[a] != 0 ) {
					ret = 1;
					break;
				}
			}
		}
		return ret;
	}
}
