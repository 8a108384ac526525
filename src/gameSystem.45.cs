public partial class gameSystem {
    /// <summary>
    /// Draws one checkpoint-menu button chosen by menu_item at (x, y) and, for most items,
    /// registers its touch rectangle with sys_key_req. Items 0 and 3 draw with a "BACK" label.
    /// Items 23, 2 and 1 draw fixed patterns scaled to 70%, 50% and 70%. Every other item takes its
    /// pattern and icon from the two local tables. Item 1 registers key 8 even when key_req is 0;
    /// every other branch registers only when key_req is nonzero.
    /// </summary>
    void menu_ckpt_item_draw(GameLib app,
                                     int menu_item, int x, int y, int menu_item_type, int menu_item_sel, int key_req) {
        // Indexed by menu_item_type, so that value must be 0 to 5. Types 0 to 3 hold -1 and draw
        // no icon under the button.
        var ckpt_menu_icon_tbl = new int[] {
                -1, -1, -1, -1,
                262,    /* （パー） */
                263,    /* （グー） */
        };

        // One row per menu_item, 37 rows in all (0 to 36). Columns 0 and 1 are the patterns for
        // menu_item_sel bit 0 clear or set. Column 2 indexes the soft-key caption tables, with -1
        // meaning no caption. Only the final else branch reads columns 1 and 2.
        int[][] ckpt_menu_item_tbl = new int[][] {
                new int[]{ 309,	309,	-1,	},	/*  メニュー表示ボタン */
                new int[]{ -1,	-1,		-1,	},	/*  メニュー非表示中（設定なし） */
                new int[]{ 282,	282,	-1,	},	/*  会話を飛ばすボタン */
                new int[]{ 231,	231,	-1,	},	/*  戻りボタン */
                new int[]{ 263,	263,	-1,	},	/*  （じゃんけん・グー） */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ -1,	-1,		-1,	},	/*  予約 */
                new int[]{ 309,	309,	-1,	},	/*  マップボタン */
        };

        // c and d end up as the width and height passed to sys_key_req. In the item 0/3 branch, d
        // is first used as the upward shift of the label.
        int   c;
        int   d;
        int   alpha = 100;

        // Both branches assign cock_draw_alpha. The only case left at 100 is when cock_draw_alpha
        // is already 100, so alpha always equals cock_draw_alpha.
        if( app.cock_half_wait < 40 )
            alpha = app.cock_draw_alpha;
        else if( app.cock_draw_alpha != 100 )
            alpha = app.cock_draw_alpha;

        // Items 0 and 3 draw at 100% scale and full opacity, ignoring alpha.
        if( menu_item == 0 ||
                menu_item == 3)
        {
            /*  ゲームシステムアイコン  */
            draw_ptn_sub2( app,
                    ckpt_menu_item_tbl[menu_item][0],
                    x, y,
                    100, 100,
                    0,
                    100, 100,
                    0, 0, 0, 0, 0,0);

            __setColor( app, 0xffffff );
            setHutiColor( app, 0 );
            d = 0;
            // The label for item 3 sits 4 pixels higher than the one for item 0.
            if( menu_item == 3 )		/*  戻る  */
                d = 4;
            drawString_sub( app, "BACK", x + 50, y + 20 - d, 5 );
            // The hit area is the pattern's unscaled size. It collapses to 0x0 if the image is not
            // loaded, because the size getters then return 0.
            c = get_ptn_width( app, ckpt_menu_item_tbl[menu_item][0] );
            d = get_ptn_height( app, ckpt_menu_item_tbl[menu_item][0] );
            if( key_req != 0 )
            {
                sys_key_req( key_req,
                        x, y,
                        c, d,
                        1, 2 );
            }
        }
        else if( menu_item == 23 )
        {
            /*  ボタンの位置調整  */

            draw_ptn_sub2( app,
                    124,
                    x - 20 + disp_size_ofs,
                    y,
                    70, 70,
                    0,
                    alpha, 100,
                    0, 0, 0,0,0,
                    0);

            // The hit rectangle is shifted like the drawn pattern and shrunk to 70% with integer
            // division. For example, a 100x45 pattern gives 70x31.
            if( key_req != 0 )
            {
                sys_key_req( key_req,
                        x - 20 + disp_size_ofs,
                        y,
                        (get_ptn_width(app,124)  * 70) / 100,
                        (get_ptn_height(app,124) * 70) / 100,
                        1, 2 );
            }

        }
        else if( menu_item == 2 )
        {
            /*  スキップボタン   */

            draw_ptn_sub2( app,
                    ckpt_menu_item_tbl[ menu_item ][ 0 ],
                    x - 20 + disp_size_ofs, y - 20,
                    50, 50,
                    0,
                    alpha, 100,
                    0, 0, 0,0,0,
                    0);

            // The skip button draws at 50%, moved 20 pixels up and left. Its hit area is half the
            // pattern size, so a 64x48 pattern gives 32x24.
            if( key_req != 0 )
            {
                sys_key_req( key_req,
                        x - 20 + disp_size_ofs,
                        y - 20,
                        (get_ptn_width( app, ckpt_menu_item_tbl[ menu_item ][ 0 ] )  * 50) / 100,
                        (get_ptn_height( app, ckpt_menu_item_tbl[ menu_item ][ 0 ] ) * 50) / 100,
                        1, 2 );
            }
        }
        else if( menu_item == 1 )
        {
            /*  自動で進むボタン 70% */
            draw_ptn_sub2( app,
                    125,
                    x, y,
                    70, 70,
                    0,
                    alpha, 100,
                    0, 0, 0,0,0,
                    0);
            // Registers key 8 unconditionally, with a rectangle padded beyond the 70% drawing. It
            // starts 10 left and 4 up, uses the full unscaled width plus 20 and 90% of the height
            // plus 8. For example, a 60x40 pattern gives an 80x44 rectangle.
            sys_key_req( 8,
                    x - 10,y - 4,
                    (get_ptn_width( app, 125) * 100) / 100 + 20,
                    (get_ptn_height( app, 125) * 90) / 100 + 8,
                    1, 2 );
        }
        else
        {
            /*  メニュー表示ボタン 100% */

            /*  メインボタン  */
            c = d = 0;
            // c and d start at 0, so an item with neither an icon nor a pattern registers a 0x0
            // rectangle. The icon is drawn first so the button pattern lands on top of it.
            if( ckpt_menu_icon_tbl[ menu_item_type ] >= 0 )
            {
                /*  左右ボタンの下のグー・パー  */
                draw_ptn(app, ckpt_menu_icon_tbl[ menu_item_type ], x, y );
                c = get_ptn_width( app, ckpt_menu_icon_tbl[ menu_item_type ] );
                d = get_ptn_height( app, ckpt_menu_icon_tbl[ menu_item_type ] );
            }

            // Only the low bit of menu_item_sel matters: even values pick column 0 and odd values
            // pick column 1.
            if( ckpt_menu_item_tbl[ menu_item ][ menu_item_sel & 1 ] >= 0 )
            {
                /*  左右  */
                draw_ptn(app, ckpt_menu_item_tbl[ menu_item ][ menu_item_sel & 1 ], x, y );

                if( ckpt_menu_item_tbl[
                        menu_item][2] >= 0 )
                {
                    __setColor( app,
                            0xffffff);
                    setHutiColor( app, 0 );
                    // The caption text comes from sftKeyTbl when japan is set, and from
                    // e_sftKeyTbl otherwise. Both use the same column-2 index.
                    if( japan )
                    {
                        drawString_sub( app,
                                sftKeyTbl[
                                        ckpt_menu_item_tbl[ menu_item][2]],
                                x + 40,
                                y + 54,
                                5 );
                    }
                    else
                    {
                        // The font value read with setFont(0, -2) is lowered by 3 for the English
                        // caption only. setFont(0, -1) is called right after the draw.
                        int fontFlg = setFont( 0, -2 );
                        setFont( 0, fontFlg - 3 );
                        drawString_sub( app,
                                e_sftKeyTbl[
                                        ckpt_menu_item_tbl[ menu_item][2]],
                                x + 40,
                                y + 54,
                                5 );
                        setFont( 0, -1 );
                    }
                }
                // When a button pattern exists, its size replaces the icon size as the hit area.
                c = get_ptn_width( app, ckpt_menu_item_tbl[ menu_item ][ menu_item_sel & 1 ] );
                d = get_ptn_height( app, ckpt_menu_item_tbl[ menu_item ][ menu_item_sel & 1 ] );
            }
            if( key_req != 0 )
            {
                sys_key_req( key_req,
                        x, y,
                        c, d,
                        1, 2 );
            }
        }
    }
    /// <summary>
    /// all_ptn holds four ints per pattern, so ptn &lt;&lt; 2 is ptn*4 and offset 2 is the width.
    /// For example, ptn 5 reads all_ptn[22]. The method returns 0 when the pattern's image slot in
    /// all_img is -1.
    /// </summary>
    int get_ptn_width(GameLib app,int ptn) {
        int   idx;
        int   all_idx;
        idx = ptn << 2;
        all_idx = app.all_idx[ptn];
        if( shared_data.all_img[all_idx] == -1 )
            return 0;
        return app.all_ptn[idx+2] << 0;
    }
    /// <summary>
    /// Same layout as get_ptn_width, with the height read from offset 3. It also returns 0 when the
    /// image slot is -1.
    /// </summary>
    int get_ptn_height(GameLib app,int ptn) {
        int idx;
        int all_idx;
        idx = ptn << 2;
        all_idx = app.all_idx[ptn];
        if( shared_data.all_img[all_idx] == -1 )
            return 0;
        return app.all_ptn[idx+3] << 0;
    }
    /// <summary>
    /// Draws a window with window_draw3 and, when key_req is nonzero, registers the same rectangle
    /// as a touch area. The long key_req is narrowed to int.
    /// </summary>
    void draw_win_cur_area( GameLib app,
                                   int x, int y, int wh, int ht, int mode,
                                   long key_req ) {
        window_draw3( app,
                x, y, wh, ht,
                mode );
        /*  座標がおかしい時の処置  */
        if( key_req != 0 )
        {
            // sys_key_req_hosei_flg is cleared for this one registration. Afterwards it is set to
            // 1, not back to whatever value it held before.
            app.sys_key_req_hosei_flg = 0;
            sys_key_req( (int)key_req,
                    x, y,
                    wh, ht,
                    1, 2 );
            app.sys_key_req_hosei_flg = 1;
        }
    }
    /// <summary>
    /// Draws up to three status icons in a fixed order: SYS_KEY_BUTTON_OFF, then bit 0x800, then
    /// bit 0x2000. Each drawn icon advances the pen 18 pixels right in mode 0, or 22 pixels down in
    /// any other mode. The return value counts only the SYS_KEY_BUTTON_OFF icon, so it is 0 or 1.
    /// For example, a stat with only 0x800 and 0x2000 draws two icons, at x and x+18, and returns
    /// 0.
    /// </summary>
    int sys_stat_ico_draw_sub( GameLib app, int x, int y, int stat, int mode, int scale ) {
        int sp_num=0;

        if( (stat & SYS_KEY_BUTTON_OFF)!=0 )
            sp_num++;

        int d_x;
        int d_y;

        d_x = x;
        d_y = y;

        if( (stat & SYS_KEY_BUTTON_OFF)!=0 )
        {
            draw_ptn_sub(app, 158, d_x, d_y, scale, scale, 0 );
            if( mode == 0 )
                d_x += 18;
            else
                d_y += 22;
        }
        if( (stat & 0x000000800) != 0 )
        {
            draw_ptn_sub(app, 155, d_x, d_y, scale, scale, 0 );
            if( mode == 0 )
                d_x += 18;
            else
                d_y += 22;
        }
        if( (stat & 0x000002000) != 0 )
        {
            draw_ptn_sub(app, 159, d_x, d_y, scale, scale, 0 );
            if( mode == 0 )
                d_x += 18;
            else
                d_y += 22;
        }
        return sp_num;
    }
    /// <summary>
    /// Returns the index of the first sc_key_tbl entry that shares a bit with key. It returns -1
    /// when no entry matches, including when key is 0.
    /// </summary>
    int get_sc_key_idx(long key) {
        int i;
        int ret=-1;

        for( i = 0; i < sc_key_tbl.Length; i++ )
        {
            if( (key & sc_key_tbl[ i ]) != 0 )
            {
                ret = i;
                break;
            }
        }
        return ret;
    }
    /// <summary>
    /// Callers number keys from 12, so keySta is rebased to a table index first. The result ORs
    /// keyCnt consecutive entries. For example, keySta 14 with keyCnt 3 combines entries 2, 3 and
    /// 4. A keyCnt of 0 yields 0.
    /// </summary>
    long tap_key_get( int keySta, int keyCnt ) {
        long key = 0;

        keySta -= 12;
        for( int i=keySta; i<keySta+keyCnt; i++ )
        {
            key |= sc_key_tbl[ i ];
        }
        return key;
    }
    /// <summary>
    /// Masks trg to the key range, finds the first table index hit, and rebases it to 0 within the
    /// range. For example, keySta 14 and a hit on entry 3 give 1. With no hit the result is -1
    /// minus (keySta-12), such as -3 for keySta 14, so every miss is negative but not always -1.
    /// </summary>
    int get_tap_key_idx( long trg, int keySta, int keyCnt ) {
        int key = get_sc_key_idx( trg & tap_key_get( keySta, keyCnt ) );
        key -= (keySta-12);

        return key;
    }
    /// <summary>
    /// Two sizes are stored per monster. size_flg 1 selects the second and any other value the
    /// first. For example, idx 3 with flag 1 reads entry 7.
    /// </summary>
    int get_mon_image_size( int idx, int size_flg ) {
        int pos=0;

        if( size_flg == 1 )
            pos = 1;
        return monster_image_size[idx*2+pos];
    }
    /// <summary>
    /// Uses the same two-per-entry layout as get_mon_image_size, applied to image_file_size.
    /// </summary>
    int get_sys_image_size( int idx, int size_flg ) {
        int pos=0;

        if( size_flg == 1 )
            pos = 1;

        return image_file_size[idx*2+pos];
    }
    /// <summary>
    /// Loads the five image slots 35, 36, 46, 47 and 56 from "set1". These match cases 0 to 4 of
    /// menu_bup_img_reset.
    /// </summary>
    void menu_bup_img_set( GameLib app ) {
        /*  表情差分生成  */
        image_ptn_set_name_png( app, "set1", 35, st_bup00_ptn, 350, 12, 0x78 );
        image_ptn_set_name_png( app, "set1", 36, st_bup01_ptn, 353, 13, 0x78 );
        image_ptn_set_name_png( app, "set1", 46, st_bup02_ptn, 356, 14, 0x78 );
        image_ptn_set_name_png( app, "set1", 47, st_bup03_ptn, 359, 15, 0x78 );
        image_ptn_set_name_png( app, "set1", 56, st_bup04_ptn, 362, 16, 0x78 );
    }
    /// <summary>
    /// The loop runs only for i = 5, so it reads just scr_hensu[274]. A value from 0 to 6 deletes
    /// the matching slot in work; 5 and 6 map to 57 and 58. Negative values skip the delete, and
    /// values above 6 would index past work.
    /// </summary>
    void menu_bup_sub_img_del( GameLib app ) {
        int i,j;
        int[] work = new int[7] {
            35, 36, 46, 47, 56, 57, 58
        };

        for( i=5; i<6; i++ )
        {
            j = app.scr_hensu[269+i];
            if( j >= 0 )
            {
                image_delete( app, work[j] );
            }
        }
    }
    /// <summary>
    /// Reads the same scr_hensu[274] as menu_bup_sub_img_del and reloads only the slot for values 0
    /// to 4. Values 5, 6 or negative load nothing.
    /// </summary>
    void menu_bup_img_reset( GameLib app ) {
        for( int i=5; i<6; i++ )
        {
            int j = app.scr_hensu[ 269+i ];
            switch( j )
            {
            case 0:
                image_ptn_set_name_png(app, "set1", 35, st_bup00_ptn, 350, 12, 0x78 );
                break;
            case 1:
                image_ptn_set_name_png(app, "set1", 36, st_bup01_ptn, 353, 13, 0x78 );
                break;
            case 2:
                image_ptn_set_name_png(app, "set1", 46, st_bup02_ptn, 356, 14, 0x78 );
                break;
            case 3:
                image_ptn_set_name_png(app, "set1", 47, st_bup03_ptn, 359, 15, 0x78 );
                break;
            case 4:
                image_ptn_set_name_png(app, "set1", 56, st_bup04_ptn, 362, 16, 0x78 );
                break;
            }
        }
    }
    void menu_bup_img_delete( GameLib app ) {
    }
    /// <summary>
    /// Draws once when rgb_alpha is 100 or less. Above 100, it draws at full color, then draws a
    /// second pass with flag 0x1000 at 70/70. The hit area is the scaled pattern size grown by the
    /// four offsets. For example, an 80x40 pattern at scale 50 with ofx -4 and ofw 8 gives a
    /// rectangle starting at x-4 that is 48 wide.
    /// </summary>
    void draw_menu_icon_button( GameLib app, int ptn, int x, int y, int scale, int key_req,
                                       int alpha, int rgb_alpha, int ofx, int ofy, int ofw, int ofh ) {
        if( rgb_alpha <= 100 )
        {
            draw_ptn_sub2( app, ptn, x,  y, scale, scale, 0, alpha, rgb_alpha, 0, 0, 0,0,0, 0);
        }
        else
        {
            draw_ptn_sub2( app, ptn, x, y, scale, scale, 0, alpha, 100, 0, 0, 0,0,0, 0);
            draw_ptn_sub2( app, ptn, x, y, scale, scale, 0x1000, 70, 70, 0, 0, 0,0,0, 0);
        }

        if( key_req != 0 )
        {
            int w, h;

            w = (get_ptn_width(app,ptn) * scale) / 100;
            h = (get_ptn_height(app,ptn) * scale) / 100;

            sys_key_req( key_req, x+ofx, y+ofy, w+ofw, h+ofh, 1,2);
        }
    }
    /// <summary>
    /// Mode 0 reads the gauge y position and any other mode reads the x position, with screen_ofx
    /// also subtracted. The result is relative to start and clamped to 0..dist. For example, start
    /// 100, y 130 and dist 200 give 30, while y 50 gives 0.
    /// </summary>
    int get_analog_item_bar_cur_pos( GameLib app, int start, int dist, int mode, int ana_key_idx ) {
        int val;

        if( mode == 0 )
        {
            val = shared_data.analog_gage_y_w[ana_key_idx]-start;
        }
        else
        {
            val = shared_data.analog_gage_x_w[ana_key_idx]-start-screen_ofx;

        }

        if( val < 0 )
            val = 0;
        else if( val > dist )
            val = dist;

        return val;
    }
    /// <summary>
    /// Draws a 10-pixel-wide track of height all_ht, with a 6-pixel black inner strip. The thumb,
    /// the arrows and touch key 52 appear only when the content height base_ht exceeds the view
    /// height disp_ht. The thumb travels over all_ht minus 65 pixels.
    /// </summary>
    void draw_item_bar_analog( GameLib app, int x, int y, int all_ht, int base_ht, int disp_ht, int now_pos ) {
        int  bar_ht = all_ht - 65;

        __setColor( app, 0xa588 );
        _fillRect( x, y, 10, all_ht );

        __setColor( app, 0x0 );
        _fillRect( x+2, y+2, 6, all_ht-4 );

        if( base_ht > disp_ht )
        {
            // now_pos is scaled to a 0..65535 fraction of the scroll range, then multiplied by the
            // travel. For example, all_ht 265 gives a travel of 200; with base 500, disp 300 and
            // now_pos 100, pos is 32767, then 6553400, and the thumb lands 99 pixels down. Keeping
            // the product within int requires the travel to stay below 32768.
            int pos = ((now_pos * 65535)/(base_ht-disp_ht));
            pos *= bar_ht;

            draw_ptn( app, 191, x-28, y + pos/65535 );
            // Both arrows are offset by curTim in opposite directions, so they move apart as
            // curTim grows.
            draw_ptn( app, 192, x-11, y - 52 - app.curTim );
            draw_ptn( app, 193, x-11, y + all_ht + 3 + app.curTim );

            sys_key_req( 52, x - 22,y-50,(65),(all_ht + 100), 1,2);
        }
    }
    /// <summary>
    /// Converts the analog bar position into the first visible list index, aligned to rows of retu
    /// items, and writes it to idx_start. dist, retu and next_dist must be nonzero, because each is
    /// a divisor.
    /// </summary>
    void analog_item_start_idx_move( GameLib app,
                                            int ana_key_idx, int start, int dist, int next_dist, int mode,
                                            int list_max, int disp_max,
                                            int retu,
                                            ref int idx_start ) {
        int a;
        int val;

        a = get_analog_item_bar_cur_pos( app, start, dist, mode,  ana_key_idx );
        // val is the bar position as a 0..65535 fraction of dist. a then becomes the list length
        // minus all but one row of the view.
        val = (a *65535)/dist;
        a = list_max - (disp_max - retu);
        if( a < 0 )
            a = 0;

        // Multiplies the scrollable row count by the row pitch next_dist and the fraction to get a
        // pixel offset. Dividing by next_dist and multiplying by retu snaps that offset to a whole
        // row. For example, with dist 200, a bar at 100, list_max 30, disp_max 12, retu 3 and
        // next_dist 40: a is 21, val is 139, and idx_start is 9. At the bar's end the raw 21 is
        // clamped to 18.
        val = ((a/retu ) * next_dist * val) / 65535;

        idx_start = ((val/next_dist) * retu);  /*  整列して  */
        // Keeps the last page full: list_max is rounded up to whole rows before disp_max is
        // subtracted. A list shorter than the view starts at 0.
        if( (idx_start + disp_max) > list_max )
            idx_start = ((list_max + (retu-1)) / retu) * retu - disp_max;
        if( idx_start < 0 )
            idx_start = 0;
    }
    /// <summary>
    /// Returns 0 for skill numbers 0 to 18, 1 for 19 to 37, and 2 for anything else. For example,
    /// skill 20 gives 1 and skill 40 gives 2. Only the first two table entries are consulted.
    /// </summary>
    int skill_zoku_get( int skill_no ) {
        int i;
        int ret = 2;

        int[] skill_zoku_tbl_top = new int[4] {
                0,
                19,
                38, 38
        };

        int[] skill_zoku_tbl_num= new int[4] {
                19, 19, 0, 17
        };

        for( i=0; i<2; i++ )
        {
            if( skill_zoku_tbl_top[i] <= skill_no &&
                    skill_zoku_tbl_top[i] +skill_zoku_tbl_num[i] > skill_no )
            {
                ret = i;
            }
        }
        return ret;
    }
    /// <summary>
    /// 9999 leaves an axis unchanged. Any other value is truncated to short and stored in the first
    /// key_disp_ofs entry.
    /// </summary>
    void key_pos_chg( int ofx, int ofy ) {
        if( ofx != 9999 )
            shared_data.key_disp_ofs[0].ofsX = (short)ofx;
        if( ofy != 9999 )
            shared_data.key_disp_ofs[0].ofsY = (short)ofy;
    }
    /// <summary>
    /// Stores x and y as low-byte-first 16-bit pairs in sys_save[200..203], then saves the buffer
    /// through data_idx_save. Bytes are cast to sbyte, so 128..255 read back as negative. For
    /// example, x 200 stores -56 and 0, and x 300 stores 44 and 1.
    /// </summary>
    void key_pos_save( GameLib app, int x, int y ) {
        app.sys_save[ 200 ] = (sbyte)(x & 255);
        app.sys_save[ 201 ] = (sbyte)((x >> 8) & 255);
        app.sys_save[ 202 ] = (sbyte)(y & 255);
        app.sys_save[ 203 ] = (sbyte)((y >> 8) & 255);
        data_idx_save( app, app.sys_save, 0, 0, 0x100 );
    }
    /// <summary>
    /// Returns half of the screen output size minus 240 when pos is past the given edge, and 0
    /// otherwise. The edges are pos ≤ scr_x-60 for muki 0, pos ≥ scr_x plus the width for 2, pos ≤
    /// scr_y-60 for 3, and pos ≥ scr_y plus the height for 1. For example, a width of 480 gives
    /// 120. Any other muki returns 0.
    /// </summary>
    short view_in_hosei_get( GameLib app, short pos, sbyte muki ) {
        short t;
        short ofs = 0;

        switch( muki )
        {
        case 0: /*  左  */
            t = (short)(app.scr_x-60);
            if( pos <= t )
            {
                ofs = (short)((app.scr_put_dot_size_x - 240) / 2);
            }
            break;
        case 2: /*  右  */
            t = (short)(app.scr_x+app.scr_put_dot_size_x);
            if( pos >= t )
            {
                ofs = (short)((app.scr_put_dot_size_x - 240) / 2);
            }
            break;
        case 3: /*  上  */
            t = (short)(app.scr_y-60);
            if( pos <= t )
            {
                ofs = (short)((app.scr_put_dot_size_y - 240) / 2);
            }
            break;
        case 1: /*  下  */
            t = (short)(app.scr_y+app.scr_put_dot_size_y);
            if( pos >= t )
            {
                ofs = (short)((app.scr_put_dot_size_y - 240) / 2);
            }
            break;
        }
        return ofs;
    }
    /// <summary>
    /// Frees image slot 4 and records chr combined with 0xa0. Because of the sbyte cast, the stored
    /// value reads negative.
    /// </summary>
    void menu_stat_img_set( GameLib app, int chr ) {
        image_delete( app, 4 );

        menu_stat_img_set_flg = (sbyte)(chr | 0xa0);
    }
    /// <summary>
    /// With 5 players, the result is 0 when scr_hensu[273] is 0, 4 or 5, and 1 otherwise. With 6
    /// players, the table is looked up by scr_hensu[273] and scr_hensu[274], both of which must be
    /// 0 to 5. Any other player count returns 0.
    /// </summary>
    int get_now_yell( GameLib app ) {
        int ret=0;

        // The table is symmetric, with -1 on the diagonal where both indexes are equal. For
        // example, indexes 1 and 3 give 8.
        int[,] yell_tbl =new int[,] {
            {
                -1,
                2,
                3,
                4,
                5,
                6,
            },
            {
                2,
                -1,
                7,
                8,
                9,
                10,
            },
            {
                3,
                7,
                -1,
                11,
                KEY_DIR_0,
                KEY_DIR_1,
            },
            {
                4,
                8,
                11,
                -1,
                14,
                KEY_DIR_3,
            },
            {
                5,
                9,
                KEY_DIR_0,
                14,
                -1,
                KEY_DIR_4,
            },
            {
                6,
                10,
                KEY_DIR_1,
                KEY_DIR_3,
                KEY_DIR_4,
                -1,
            }
        };

        // The 5-player rule depends only on scr_hensu[273].
        if( app.player_max == 5 )
        {
            if( app.scr_hensu[273] == 0 ||
                    app.scr_hensu[273] == 4 ||
                    app.scr_hensu[273] == 5 )
            {
                ret = 0;
            }
            else
            {
                ret = 1;
            }
        }
        else if( app.player_max == 6 )
        {
            ret = yell_tbl[ app.scr_hensu[273],		/*  表示の場所  */
                           app.scr_hensu[274] ];	/*  配置する場所  */
        }
        return ret;
    }
    /// <summary>
    /// Adds per-equipment-type skill bonuses for chr into the first eight entries of base_per. Only
    /// the first six can become nonzero.
    /// </summary>
    void get_skill_per_up( GameLib app, int chr, int [] base_per ) {
        int   i, j, k, l, m;
        int[] skill_zoku_tbl_top= new int[4] {
                0,19,38,38
        };

        var equip_type = new int[] {
                12,13,14,15,16,17
        };
        var hpmp_max_type = new int[] {
                896,904,912
        };

        int[] i_hpmp_max = new int[] { 0, 0, 0};
        int[] skill_per = new int[] { 0, 0, 0, 0, 0, 0, 0, 0};

        int zoku_r=0;

        for( m=0; m<8; m++ )
            skill_per[m] = 0;


        // Each of the two slots for chr holds -1 or a type index that picks a base in
        // hpmp_max_type. The value read there is capped at scr_hensu[450+chr], and the type's bit
        // is set in zoku_r. If both slots hold the same type, the second overwrites the first.
        if( app.scr_hensu[873+chr*3] != -1 )
        {
            i_hpmp_max[app.scr_hensu[873+chr*3]] = app.scr_hensu[hpmp_max_type[app.scr_hensu[873+chr*3]]+chr];
            if( i_hpmp_max[app.scr_hensu[873+chr*3]] > app.scr_hensu[450+chr] )
                i_hpmp_max[app.scr_hensu[873+chr*3]] = app.scr_hensu[450+chr];
            zoku_r |= 1 << (app.scr_hensu[873+chr*3] & 31);
        }

        if( app.scr_hensu[874+chr*3] != -1 )
        {
            i_hpmp_max[app.scr_hensu[874+chr*3]] = app.scr_hensu[hpmp_max_type[app.scr_hensu[874+chr*3]]+chr];
            if( i_hpmp_max[app.scr_hensu[874+chr*3]] > app.scr_hensu[450+chr] )
                i_hpmp_max[app.scr_hensu[874+chr*3]] = app.scr_hensu[450+chr];
            zoku_r |= 1 << (app.scr_hensu[874+chr*3] & 31);
        }

        // Only types 0 and 1 are scanned, covering skills 0..18 and 19..37. A slot holding type 2
        // sets bit 2 but adds nothing. i_hpmp_max is indexed by the same type number that was
        // stored there.
        for( i=0; i<2; i++ )
        {
            if( ( zoku_r & (1 << i) ) != 0 )
            {
                j=skill_zoku_tbl_top[i+1]-1;
                for( k=skill_zoku_tbl_top[i],m=j; m>=k; m-- )
                {
                    // A skill counts when its learned bit, read at m+1 from the 15-entry block at
                    // 602+chr*15, is set. It also needs column 2 between 12 and 17, and the capped
                    // value at or above column 6.
                    if( sint_bit_get(app, app.scr_hensu, 602+chr*15, 15, m+1 ) != 0 )
                    {
                        if( skill_data_tbl[ m][2] >= 12 && skill_data_tbl[m][2] <= 17 &&
                                i_hpmp_max[i] >= skill_data_tbl[m][6] )
                        {
                            for( l=0; l<6; l++ )
                            {
                                if( equip_type[l] == skill_data_tbl[m][2] )
                                {
                                    // Keeps the largest column-7 bonus per equipment type rather
                                    // than summing them, so the high-to-low scan order does not
                                    // change the result.
                                    if( skill_per[l] < skill_data_tbl[m][7] )
                                    {
                                        skill_per[l] = skill_data_tbl[m][7];
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        for( i=0; i<8; i++ )
            base_per[i] += skill_per[i];
    }
    /// <summary>
    /// Returns the first of the six party slots, scr_hensu[269..274], holding chr, or -1 when none
    /// does.
    /// </summary>
    int get_party_idx( GameLib app, int chr ) {
        int ret=-1;
        for( int i=0; i<6; i++ )
        {
            if( app.scr_hensu[269+i] == chr )
            {
                ret = i;
                break;
            }
        }
        return ret;
    }
    /// <summary>
    /// Sets the auto-move target. talk_id -3 clears the target state and touch history instead.
    /// Unlike ply_next_pos_init, that reset leaves ply_next_talk_id and ply_next_pos_key untouched.
    /// </summary>
    void ply_next_pos_set( GameLib app, int x, int y, int talk_id ) {
        if( talk_id == -3 )
        {
            app.ply_next_pos_x = -1;
            app.ply_next_pos_y = -1;
            app.ply_next_pos_start_x = -1;
            app.ply_next_pos_start_y = -1;
            app.ply_next_pos_old_x = -1;
            app.ply_next_pos_old_y = -1;
            app.ply_next_key_dir = -1;
            app.ply_next_pos_disp_x = -1;
            app.ply_next_pos_disp_y = -1;
            app.ply_next_hosei_x = -1;
            app.ply_next_hosei_y = -1;
            last_touch_pos_x[0] = last_touch_pos_y[0] = -1;
            GSYS.route_ctrl_init( 0 );
            return;
        }

        // Runs only when no target is active. It snaps the player to the nearest multiple of 30,
        // so 44 becomes 30 and 45 becomes 60, and stores that point as the alignment target. The
        // first axis is horizontal (0) when the x distance is larger, and vertical (1) otherwise,
        // including on a tie.
        if( app.ply_next_pos_x == -1 )
        {
            app.ply_next_hosei_x = (short)(((app.gchr_x[app.plyIdx]+15)/30)*30);
            app.ply_next_hosei_y = (short)(((app.gchr_y[app.plyIdx]+15)/30)*30);

            app.ply_next_pos_start_x = (short)(x - ((app.gchr_x[app.plyIdx]+15)/30)*30);
            app.ply_next_pos_start_y = (short)(y - ((app.gchr_y[app.plyIdx]+15)/30)*30);
            int ax, ay;

            ax=app.ply_next_pos_start_x;
            ay=app.ply_next_pos_start_y;
            if( ax < 0 )
                ax *= -1;

            if( ay < 0 )
                ay *= -1;

            if( ax > ay )
                app.ply_next_key_dir = 0;
            else
                app.ply_next_key_dir = 1;

            app.ply_next_key_dir_cnt = 0;
        }

        // When the same point is set again while a displayed target exists, the point can be
        // replaced by the position from next_map_posi_ctrl. talk_id -2 then keeps the displayed
        // point and the talk id unchanged.
        if( app.ply_next_pos_x == (short)x &&
                app.ply_next_pos_y == (short)y )
        {
            if( app.ply_next_pos_disp_x != -1 )
            {	/*  指定場所がイベント検索マップで見つかったかチェック   */
                Pnt.Point2D search_ret;
                search_ret = GSYS.next_map_posi_ctrl( app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);

                if( search_ret.x != -1 )
                {
                    x = search_ret.x;
                    y = search_ret.y;
                }
            }
            talk_id = -2;
        }

        app.ply_next_pos_x = (short)x;
        app.ply_next_pos_y = (short)y;
        if( talk_id != -2 )
        {
            app.ply_next_pos_disp_x = (short)x;
            app.ply_next_pos_disp_y = (short)y;
            app.ply_next_talk_id = (short)talk_id;
        }
    }
    /// <summary>
    /// Clears every field of the auto-move state, including the talk id and ply_next_pos_key, and
    /// resets route control. ply_next_pos_key_get calls it when movement stops.
    /// </summary>
    void ply_next_pos_init( GameLib app ) {
        app.ply_next_pos_x = -1;
        app.ply_next_pos_y = -1;
        app.ply_next_pos_start_x = -1;
        app.ply_next_pos_start_y = -1;
        app.ply_next_key_dir = -1;
        app.ply_next_pos_old_x = -1;
        app.ply_next_pos_old_y = -1;
        app.ply_next_pos_disp_x = -1;
        app.ply_next_pos_disp_y = -1;
        app.ply_next_talk_id = -1;

        app.ply_next_pos_key = 0;

        app.ply_next_hosei_x = -1;
        app.ply_next_hosei_y = -1;
        GSYS.route_ctrl_init( 0 );
    }
    /// <summary>
    /// Returns one direction bit per call: 0x80 when the target x is smaller, 0x40 when it is
    /// larger, 1 when the target y is smaller, and 8 when it is larger. It returns 0 when there is
    /// no move. Grid alignment comes first, then movement toward the target.
    /// </summary>
    int ply_next_pos_key_get( GameLib app ) {
        int key, spd, w, h;
        w = h = 0;

        int hosei_x, hosei_y;
        hosei_x=hosei_y=0;
        key = 0;
        spd = app.gchr_spd[app.plyIdx];

        if( app.ply_next_hosei_x != -1 &&
                app.ply_next_hosei_y != -1 )
        {
            int  flg_x, flg_y;
            flg_x = app.ply_next_hosei_x - app.gchr_x[app.plyIdx];
            flg_y = app.ply_next_hosei_y - app.gchr_y[app.plyIdx];

            w = flg_x;
            if( w < 0 )
                w *= -1;
            h = flg_y;
            if( h < 0 )
                h *= -1;

            // Alignment fixes x before y. A gap smaller than spd produces no key, so for example
            // with spd 4 and a 3-pixel gap the code falls through to the target phase.
            if( w != 0 )
            {
                if( flg_x <= -spd )
                {
                    hosei_x = -1;
                    key |= 0x80;
                }
                else if( flg_x >= spd )
                {
                    hosei_x = 1;
                    key |= 0x40;
                }
            }
            else if( h != 0 )
            {
                if( flg_y <= -spd )
                {
                    hosei_y = -1;
                    key |=  1;
                }
                else if( flg_y >= spd )
                {
                    hosei_y = 1;
                    key |=8;
                }
            }
            else
            {	/*  てづまり  */
                // Once the player sits exactly on the snapped point, alignment is turned off for
                // later calls.
                app.ply_next_hosei_x = -1;
                app.ply_next_hosei_y = -1;
            }
        }
        if( key != 0 )
            return key;

        hosei_x=hosei_y=0;
        if( app.ply_next_pos_x != -1 &&
                app.ply_next_pos_y != -1 )
        {
            spd = app.gchr_spd[app.plyIdx];

            int fx, fy;

            fx = app.ply_next_pos_x - app.gchr_x[app.plyIdx];
            fy = app.ply_next_pos_y - app.gchr_y[app.plyIdx];

            // When the player has not moved since the last call and is not at the target, the
            // preferred axis flips. Five such calls in a row end auto-move and return 0. Any
            // movement resets the count.
            if( (fx != 0 || fy != 0) &&
                    app.ply_next_pos_old_x == app.gchr_x[app.plyIdx] &&
                    app.ply_next_pos_old_y == app.gchr_y[app.plyIdx] )
            {
                app.ply_next_key_dir = (short)((app.ply_next_key_dir + 1) & 1);
                app.ply_next_key_dir_cnt++;
                if( app.ply_next_key_dir_cnt >= 5 )
                {
                    key = 0;
                    ply_next_pos_init(app);
                    return key;
                }
            }
            else
                app.ply_next_key_dir_cnt = 0;

            app.ply_next_pos_old_x = app.gchr_x[app.plyIdx];
            app.ply_next_pos_old_y = app.gchr_y[app.plyIdx];
            int sa, sb, c_m, s_m;
            sa = fx;
            if( sa < 0 )
                sa *= -1;
            sb = fy;
            if( sb < 0 )
                sb *= -1;

            c_m = s_m = 0;
            if( sa != 0 )
            {
                // A negative target coordinate produces no step on that axis. This also covers
                // values other than -1, which passed the earlier check.
                if( app.ply_next_pos_x >= 0 )
                {
                    if( fx <= -spd )
                    {
                        c_m |= 0x80;
                        hosei_x = -1;
                    }
                    else if( fx >= spd )
                    {
                        hosei_x = 1;
                        c_m |= 0x40;
                    }
                }
            }

            if( sb != 0 )
            {
                if( app.ply_next_pos_y >= 0 )
                {
                    if( fy <= -spd )
                    {
                        hosei_y = -1;
                        s_m |= 1;
                    }
                    else if( fy >= spd )
                    {
                        hosei_y = 1;
                        s_m |= 8;
                    }
                }
            }

            if( c_m != 0 )
            {
                // Blocking is checked only when the player stands exactly on a 30-pixel grid
                // point. An easy_map_chk result of 0 in the step direction cancels that axis.
                if( app.gchr_x[app.plyIdx] % 30 == 0 &&
                        app.gchr_y[app.plyIdx] % 30 == 0 &&
                        GSYS.easy_map_chk( app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], hosei_x, 0 ) == 0 )
                {
                    c_m = 0;
                }
            }

            if( s_m != 0 )
            {
                if( app.gchr_x[app.plyIdx] % 30 == 0 &&
                        app.gchr_y[app.plyIdx] % 30 == 0 &&
                        GSYS.easy_map_chk( app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0, hosei_y ) == 0 )
                {
                    s_m = 0;
                }
            }

            // With neither axis usable, auto-move is reset and the method returns 0.
            if( c_m == 0 && s_m == 0 )
            {   /*  自動移動停止 */
                ply_next_pos_init(app);
            }

            // The axis chosen by ply_next_key_dir wins when it has a step; otherwise the other
            // axis is used.
            if( app.ply_next_key_dir == 0 &&
                    c_m != 0 )
                return c_m;
            if( app.ply_next_key_dir == 1 &&
                    s_m != 0 )
                return s_m;

            if( c_m != 0 )
                return c_m;
            if( s_m != 0 )
                return s_m;

        }

        return key;
    }
}
