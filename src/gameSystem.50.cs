public partial class gameSystem {

    /// <summary>
    /// Skips tiles that are out of view, then draws one 60-pixel ground tile from the
    /// KEY_DIR_ANA_ALL sheet. When layer 1 is zoomed or zoom_normal_flg is set, the left, top and
    /// bottom limits are each widened by half a screen, so tiles pulled into view by the zoom are
    /// still drawn. Only the left, top and bottom edges are tested here.
    /// </summary>
    private void drawImageMap(gameSystem.GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy) {
	
	int lp = -screen_ofx;
	int lp2 = -screen_ofy;
	int lp3 = app.scr_put_dot_size_y;
      if (this.layer_zoom[1] != 1.0f || this.zoom_normal_flg != 0)
      {
        lp = -screen_ofx - (screen_width / 2);
        lp2 = -screen_ofy - (screen_height / 2);
        lp3 = app.scr_put_dot_size_y + (screen_height / 2);
      }
      if (idx < 0 || x + szx< lp || y + szy < lp2 || y >= lp3)
      {
        return;
      }
      
      int sx = 0;
		int sy = 0;
		int sbsx = app.map_haba;
		int tmpn = idx;
		int s = KEY_DIR_ANA_ALL;
		
		// The tile number is turned into a sheet position: map_haba is the column count. For
		// example, with map_haba 8 and idx 19, the column is 3 and the row is 2, so dx is 180 and
		// dy is 120.
		int dx = sx + tmpn % sbsx * 60;
		int dy = sy + tmpn / sbsx * 60;


      // A value of -1 in all_img means the sheet is not loaded, and then nothing is drawn.
      if (shared_data.all_img[s] != -1)
      {
        // Only the low 15 bits are kept as the texture number. The top bit is then set again just
        // for the spr_req_font_set request.
        this.shared_data.map_write_texture = shared_data.all_img[s] & 32767;
        spr_req_font_set(this.shared_data.map_write_texture | 32768);
          this.drawAtPointMapBuff_Write(this.shared_data.map_write_texture, x, y, dx + ofsx, dy + ofsy, szx, szy, 1);
      }
    }
    /// <summary>
    /// This is the mini-map form of drawImageMap. It uses the same sheet lookup, but the view
    /// limits take no zoom margin. The destination is shrunk by mini_map_zoom, so a 60-pixel tile
    /// at mini_map_zoom 4 is drawn 15 pixels wide.
    /// </summary>
    private void drawImageMapSml(gameSystem.GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy)
    {
      if (idx < 0 || x + szx < -screen_ofx || y + szy < -screen_ofy || y >= app.scr_put_dot_size_y)
      {
        return;
      }
      int tmpn = idx;
      int sx = 0;
      int sy = 0;
      int sbsx = app.map_haba;
      int s = KEY_DIR_ANA_ALL;
      int dx = sx + tmpn % sbsx * 60;
      int dy = sy + tmpn / sbsx * 60;
      this.shared_data.map_write_texture = shared_data.all_img[s] & 32767;
      spr_req_font_set(this.shared_data.map_write_texture | 32768);
      this.drawAtPointMapBuff_WriteScale(this.shared_data.map_write_texture, x, y, dx + ofsx, dy + ofsy, szx, szy, szx / app.mini_map_zoom, szy / app.mini_map_zoom, 1);
    }
    /// <summary>
    /// Uses the same zoom-aware culling and sheet addressing as drawImageMap. The tile is taken
    /// from the KEY_DIR_ANA_ALL2 sheet and sent through SprReq at 100% scale.
    /// </summary>
    private void drawImageMapUP(gameSystem.GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy){
        int wx = -screen_ofx;
        int wy = -screen_ofy;
        int wszx = app.scr_put_dot_size_y;
      if (this.layer_zoom[1] != 1f || this.zoom_normal_flg != 0)
      {
        wx = -screen_ofx - this.screen_width / 2;
        wy = -screen_ofy - this.screen_height / 2;
        wszx = app.scr_put_dot_size_y + this.screen_height / 2;
      }
      if (idx < 0 || x + szx < wx || y + szy < wy || y >= wszx)
      {
        return;
      }
      int sx = 0;
      int sy = 0;
      int sbsx = app.map_haba;
      int tmpn = idx;
      int s = KEY_DIR_ANA_ALL2;

		int dx = sx + tmpn % sbsx * 60;
		int dy = sy + tmpn / sbsx * 60;

      this.SprReq(this.shared_data.all_img[s], x, y, dx + ofsx, dy + ofsy, szx, szy, 0, 0, 100, 100, 0, y, 0);
    }
    /// <summary>
    /// Finds which image holds pattern ptn through app.all_idx and hands the rest to draw_ptn_sub.
    /// </summary>
    private void draw_ptn_zoom(gameSystem.GameLib app, int ptn, int x, int y, int zoom) {
        draw_ptn_sub(app, ptn, x, y, app.all_idx[ptn], zoom);
    }
    /// <summary>
    /// all_ptn stores four values per pattern: source x, source y, width and height.
    /// </summary>
    private void draw_ptn_sub(gameSystem.GameLib app, int ptn, int x, int y, int img, int zoom) {
      if (this.shared_data.all_img[img] != -1)
      {
        int lp = ptn * 4;
        int sx = 0;
        int sy = 0;
        int sw = 0;
        int sh = 0;
        // zoom / 100 is integer division, so the source rectangle is divided by the whole-number
        // zoom factor. For zoom 200 every value is halved, and for zoom 250 they are also halved.
        int res = zoom / 100;
        sx = app.all_ptn[lp] / res;
        sy = app.all_ptn[lp + 1] / res;
          sw = app.all_ptn[lp + 2] / res;
          sh = app.all_ptn[lp + 3] / res;
        this.SprReq(this.shared_data.all_img[img], x, y, sx, sy, sw, sh, 0, 0, zoom, zoom, 0, -1, 0);
      }
    }

    /// <summary>
    /// chr_ptn also stores four shorts per pattern. The width is the low byte of the third entry,
    /// doubled. For example, 0x0130 keeps 0x30 (48) and returns 96.
    /// </summary>
    private int get_chr_ptn_width(GameLib app, int pat) {
	int lp = pat * 4;
	short sz = chr_ptn[lp+2];

	sz &= 0x00ff;
	sz *= 2;
	return sz;
    }
    /// <summary>
    /// Same as get_chr_ptn_width but reads the fourth entry. The low byte is doubled to give the
    /// height.
    /// </summary>
    private int get_chr_ptn_height(GameLib app, int pat) {
	int lp = pat * 4;
	short sz = chr_ptn[lp+3];

	sz &= 0x00ff;
	sz *= 2;
	return sz;
    }

    //***************************************************************************
    //	[ マップデータの読み込み ]						
    //***************************************************************************
    private int gctrl_map_idx_get(GameLib app, int map_no, int pla_no)
    {
	int i;
	int ret=0;

	for(i=0;i<map_no && i < 32;i++)
	{
		ret+=map_pla_cnt_tbl[i];
	}
	ret+=pla_no;

	return ret;
    }
    private void gctrl_map_stop_get(GameLib app, int map_no, int pla_no)
    {
	int ret,i,j;

	// Reads record kind 2, the scroll stop regions. Byte 0 holds the region count, and after it
	// come four 2-byte values per region.
	ret = map_data_read(app,2,gctrl_map_idx_get(app,map_no,pla_no),app.any_buff);

	app.map_stop_no = (sbyte)pla_no;
	app.scr_stop_cnt = 0;
	if (ret>0)
	{
		app.scr_stop_cnt = app.any_buff[0];
		// Regions are parsed only when the count is between 0 and 50.
		if((app.scr_stop_cnt >= 0) && (app.scr_stop_cnt <= 50))
		{
			int buf_p=1;
			for(i=0;i<app.scr_stop_cnt;i++)
			{
				for(j=0;j<4;j++)
				{
					app.scr_stop[i][j] = (short)bdat_get(app,app.any_buff,buf_p,2);
					// Values are stored in tiles and multiplied by 60 to get pixels.
					// gctrl_map_stop_set reads them as min x, min y, max x, max y.
					app.scr_stop[i][j] = (short)(app.scr_stop[i][j] * 60);
					buf_p+=2;
				}
			}
		}
	}

	// The index is -1 so that no region is active until one of the stop_set methods picks one.
	app.scr_stop_idx = -1;
    }
    /// <summary>
    /// Sets scr_stop_idx to the first region whose half-open rectangle holds (x, y), or to 0 if
    /// none does. The scroll limits are left unchanged.
    /// </summary>
    private void gctrl_map_stop_set_sub(GameLib app, short x, short y)
    {
	int i;

	app.scr_stop_idx = 0;
	for(i=0;i<app.scr_stop_cnt;i++)
	{
		if(x >= app.scr_stop[i][0] && x < app.scr_stop[i][2] &&
		   y >= app.scr_stop[i][1] && y < app.scr_stop[i][3]) {
		    app.scr_stop_idx = (int)i;
		    break;
		}
	}
    }	

    /// <summary>
    /// Like gctrl_map_stop_set_sub, but it also copies the matched region into the scroll limits.
    /// </summary>
    private void gctrl_map_stop_set(GameLib app, short x, short y)
    {
	int i;

	app.scr_stop_idx = 0;
	for(i=0;i<app.scr_stop_cnt;i++)
	{
		if(x >= app.scr_stop[i][0] && x < app.scr_stop[i][2] &&
		   y >= app.scr_stop[i][1] && y < app.scr_stop[i][3]) {
		    app.scr_stop_idx = (int)i;
		    app.scr_min_x = app.scr_stop[i][0];
		    app.scr_min_y = app.scr_stop[i][1];
		    app.scr_max_x = app.scr_stop[i][2];
		    app.scr_max_y = app.scr_stop[i][3];
		    break;
		}
	}
	// i reaches scr_stop_cnt only when no region matched, and then the whole map is the limit. A
	// 40-tile-wide map gives scr_max_x 2400. scr_stop_idx is still 0 in that case.
	if( i >= app.scr_stop_cnt)
	{
		app.scr_min_x = app.scr_min_y = 0;
		app.scr_max_x = app.map_size_x * 60;
		app.scr_max_y = app.map_size_y * 60;
	}
    }

    private void gctrl_map_worp_get(GameLib app, int map_no, int pla_no)
    {
	int ret,i,j;

	// Reads record kind 3, the warp list. Byte 0 holds the count, which is accepted only from 0 to
	// 100, and each warp takes 11 bytes.
	ret = map_data_read(app,3,gctrl_map_idx_get(app,map_no,pla_no),app.any_buff);

	app.map_worp_make_flg = 0;
	app.map_worp_cnt = 0;
	if (ret>0)
	{
		app.map_worp_cnt = app.any_buff[0];

		if((app.map_worp_cnt >= 0) && (app.map_worp_cnt <= 100))
		{
			int buf_p = 1;
		        int idx;
			for(i=0;i<app.map_worp_cnt;i++)
			{
				for(j=0;j<11;j++)
				{
					// worp_data_get_tbl maps each byte position to a field of map_worp. Negative
					// entries drop that byte, but buf_p still moves on so the later fields stay
					// aligned.
					idx = worp_data_get_tbl[j];
					if(idx >= 0)
					{
						app.map_worp[i][idx] =
					   				app.any_buff[buf_p];
					}
					buf_p++;
				}
			}
		}
	}		
    }

    private void gctrl_map_height_get(GameLib app, int map_no, int pla_no)
    {
	int x,y;
	int ret = 0, retry = 0;
	int height_work = 0;
	short px = 0, py = 0, height;
	
	// Reads record kind 5 again while the read returns 0, at most 50 times. If every try fails, px
	// and py stay 0 and no cells are written.
	while((ret == 0) && (retry < 50)){
	  ret = map_data_read(app,5,gctrl_map_idx_get(app,map_no,pla_no),app.any_buff);
	  if (ret>0)
	  {
		  px = (short)(app.any_buff[0] & 0xff);
		  py = (short)(app.any_buff[1] & 0xff);
	  }
	  else
	  {
		  retry++;
	  }
	}
	
	height_work = 0;
	int p = 2;
	int cnt = 0;
	// Heights are packed two per byte, high nibble first. cnt runs across the whole grid, so in a
	// map with an odd width a row can begin on the low nibble of the byte that ended the row
	// before.
	for(y=0;y < py;y++) {
	    for(x=0;x < px;x++) {
		if((cnt & 0x00000001) == 0) {
		    height_work = app.any_buff[p++] & 0x00ff;
		    height = (short)((height_work & 0xf0) >> 4);
		} else {
		    height = (short)(height_work & 0x000f);
		}
		cnt++;
		// A stored height of 0 becomes 14. For example, byte 0x30 gives 3 for the first cell and
		// 14 for the next one.
		if(height == 0) height = 14;
		app.map_dat_height[x][y] = (sbyte)height;
	    }
	}
	    
    }

    private void gctrl_map_ptn_tbl_get(GameLib app, int map_no, int pla_no)
    {
	int x,y;
	int ret = 0,retry = 0;

	// Reads record kind 0, the tile layout. It retries the same way as the height read. The width
	// is the low byte of byte 0 and the height is the low byte of byte 2.
	while((ret == 0) && (retry < 50)){
	  ret = map_data_read(app,0,gctrl_map_idx_get(app,map_no,pla_no),app.any_buff);
	  if (ret>0)
	  {
	    app.map_size_x = (short)(app.any_buff[0] & 0xff);
	    app.map_size_y = (short)(app.any_buff[2] & 0xff);
	  }
	  else
	  {
		  retry++;
	  }
	}

	int bp = 4;
	
	for(y=0;y < app.map_size_y;y++) {
	    for(x=0;x < app.map_size_x;x++) {
		// Cells start at byte 4 as little-endian 16-bit tile numbers. For example, bytes 0x2A and
		// 0x01 give 0x012A, which is 298.
		app.map_data_put[x][y] =   ((app.any_buff[bp+1] & 0x00ff)<<8)
					| (app.any_buff[bp] & 0x00ff);
		
		// 0xffff marks an empty cell and maps to entry 599. Any other number is used directly as
		// an index into chgWlk, so chgWlk has to be built first by gctrl_map_png_set for this map.
		if(app.map_data_put[x][y] == 0xffff) {
					app.map_data[x][y] = app.chgWlk[599];
		}else{
		    app.map_data[x][y] = app.chgWlk[app.map_data_put[x][y]];
		}
		    
		bp += 2;
	    }
	}
    }

    private int map_file_tbl_idx_get(GameLib app, int map_no, int pla_no)
    {
	int i;
	int map_tbl_idx = map_no;

	// Packs the map and place into one key, with the place in the low two bits. For example, map 5
	// place 2 gives 22. A pla_no above 3 would run into the map bits.
	int map_comp_no = (map_no << 2) | pla_no;

	// Scans the table up to the -1 sentinel. A matching key returns its replacement file index,
	// and with no match map_no is used.
	for(i=0;map_file_chg_tbl[i][0] != -1;i++)
	{
	    if(map_comp_no == map_file_chg_tbl[i][0]) {
		map_tbl_idx = map_file_chg_tbl[i][1];
		break;
	    }
	}

	return map_tbl_idx;
    }

    private void gctrl_map_png_set(GameLib app, int map_no, int pla_no)
    {
	GSYS.route_ctrl_init(1);
	game_q_save_wait = 3;
	
	app.scr_loop_flg = 0;

	if( map_no == 0)
	    app.scr_loop_flg = 1;

	// sys_flag_3gs is cleared and sys_spc_col_flg is set to 2 while loading. Both are put back at
	// the end of this method.
	int wk_sys_flag_3gs = shared_data.sys_flag_3gs;	
	shared_data.sys_flag_3gs = 0;	
		
	shared_data.sys_spc_col_flg = 2;
	int i;
	int fsz,f_idx;

	kumo_stop = this.mini_map_wait = 0;
	int map_tbl_idx = map_file_tbl_idx_get(app,map_no,pla_no);

	int atr_system2 = 0;

	int map_idx = map_tbl_idx;
	app.map_png_num = (sbyte)map_idx;
	
//地面画像	
	Iimage_free(KEY_DIR_ANA_ALL);
	
//属性データ読み込み＆分解		
	int[] AREA_TBL = new int[] {
	    23,
	    0,
	    2,
	    21,
	    3,
	    4,
	    5,
	    6,
	    7,
	    1,
	    20,
	    22,
		    
	    8,
	    9,
	    10,
	    
	    11,
	    KEY_DIR_0,
	    KEY_DIR_1,
	    14,
	    KEY_DIR_3,
	    KEY_DIR_4,
	    KEY_DIR_5,
	    KEY_DIR_6,
	    KEY_DIR_7,
	    -1		//終わり
	    
	};
	
	int status = 0;
	fsz = 0;
	
	f_idx = file_cash_set(map_atr_file_table[map_idx][0]);
	sbyte[] tmp = null;
	if(f_idx != -1) {
	    fsz = file_cash_size_get(f_idx);
	    tmp =  file_cash_buff_get(f_idx);
	}
	
	int tipe;
	app.chgWlkCnt = 0;
	// Attribute bytes begin at offset 123 of the file. They are packed into the front of chgWlk,
	// and any entries past the file's end stay -1.
	for(i=0;i < 600;i++)
	{
		app.atrWlk[i] = 0;
		app.atrWlkCnt[i] = 0;
		app.chgWlk[i] = -1;
		if(f_idx != -1) {
		    if(i < fsz - 123) {
			app.chgWlk[app.chgWlkCnt] = (short)(tmp[i+123] & 0x00ff);
			app.chgWlkCnt++;
		    }
		}
	}
	
	status = 0;

	// status is one running number shared by all types, so the order of AREA_TBL decides the
	// numbers. Each entry equal to tipe, or to tipe plus KEY_DIR_22, is renumbered and tagged with
	// 0x8000, which stops a later type from matching it again.
	for(i=0;AREA_TBL[i] != -1;i++){
	    tipe = AREA_TBL[i];
	    int atr = AREA_TBL[i] + KEY_DIR_22;
	    int cnt;
	    int first = -1;
	    app.atrWlk[tipe] = 0;
	    app.atrWlkCnt[tipe] = 0;
	    for(cnt = 0;cnt < 600;cnt++) {
		if(app.chgWlk[cnt] == tipe ||
		   app.chgWlk[cnt] == atr) {
		    // If type 1 had no entries, atrWlk[1] is still 0. The first type 20 entry then becomes
		    // its value, as long as status is above 0.
		    if(tipe == 20 && app.atrWlk[1] == 0 &&
		       status > 0)
			app.atrWlk[1] = (short)status;
		    if(first == -1) first = status;
		    // Matches on the KEY_DIR_22 form also get 0x4000. That bit is still there after 0x8000
		    // is removed below.
		    if(app.chgWlk[cnt] == atr) {
			app.chgWlk[cnt] =
			    (short)(status | 0x8000 | 0x4000);
		    } else {
			app.chgWlk[cnt] = (short)(status | 0x8000);
		    }
		    status++;
		    app.atrWlkCnt[tipe]++;
		}
	    }
	    // atrWlk usually ends up as the last number given to the type. For example, with two type
	    // 23 entries followed by three type 0 entries, the start is 0, atrWlk[23] is 2 (one past
	    // its last number), and atrWlk[0] is 4.
	    if(app.atrWlkCnt[tipe] > 0) {
		switch(tipe) {
		    case 23:
		    	//スタート位置
			app.atrWlkStiStart = (short)first;
			app.atrWlk[tipe] = (short)status;
			break;
		    
		    case 22:
			app.atrWlk[tipe] = (short)(status - 1);
			break;
		    case 20:
		    case 21:
		    case 1:
			app.atrWlk[tipe] = (short)(status - 1);
			break;
		    case 8:
		    case 9:
		    case 10:
		    case 11:
			app.atrWlk[tipe] = (short)(status - 1);
			break;
		    default:
			app.atrWlk[tipe] = (short)(status - 1);
			break;
		}
	    } else if(tipe == 22) {
		if(first != -1)
		    app.atrWlk[tipe] = (short)first;
		else
		    app.atrWlk[tipe] = (short)status;
	    }
	}
	


	// Fills unset limits through a chain of fallbacks. 21 takes atrWlk[3] minus 1, then atrWlk[7],
	// then 599. 20 takes 7 and then 21. 1 takes 20, or 0 if that is 599. 2 takes 1.
	if(app.atrWlk[21] == 0) {
	    app.atrWlk[21] =
		(short)(app.atrWlk[3] - 1);
	    if(app.atrWlk[21] <= 0)
	    {
		app.atrWlk[21] = app.atrWlk[7];
		if(app.atrWlk[21] == 0) {
		    app.atrWlk[21] = 599;
		}
	    }
	}
	if(app.atrWlk[20] == 0) {
	    app.atrWlk[20] = app.atrWlk[7];
	    if(app.atrWlk[20] == 0) {
		app.atrWlk[20] = app.atrWlk[21];
	    }
	}
	if(app.atrWlk[1] == 0) {
	    app.atrWlk[1] = app.atrWlk[20];
	    if(app.atrWlk[1] == 599) {
		app.atrWlk[1] = app.atrWlk[0];
	    }
	}
	if(app.atrWlk[2] == 0) {
	    app.atrWlk[2] = app.atrWlk[1];
	}
	
	// Now that the numbering is done, the 0x8000 tag is removed, leaving the number and any 0x4000
	// bit.
	for(i=0;i < 600;i++) {
	    if(app.chgWlk[i] != -1) {
		if((app.chgWlk[i] & 0x8000) != 0) {
		    app.chgWlk[i] &= 0x7fff;
		}
	    }
	}
	    
	short wk,wk2;
	// This runs only when atrWlk[12] is above atrWlk[15]. Zeros among entries 12 to 15 are then
	// set to the largest of the four.
	if( app.atrWlk[12] > app.atrWlk[15] )
	{
		wk = -1;
		for(wk2 = 12;wk2 <= 15;wk2++)
		{
	    	if(wk < app.atrWlk[wk2])
				wk = app.atrWlk[wk2];
    	}
		for(wk2 = 12;wk2 <= 15;wk2++)
		{
			if(app.atrWlk[wk2] == 0)
		    	app.atrWlk[wk2] = wk;
		}
	}
	
	// Zeros among entries 8 to 19 take the last nonzero value before them, starting from
	// atrWlk[22] plus 1. For example, if atrWlk[22] is 10, entry 8 gets 11, and after an entry of
	// 15 the next zeros get 15.
	wk = (short)(app.atrWlk[22] + 1);
	for(wk2 = 8; wk2 <= 19; wk2++) {
    	if(app.atrWlk[wk2] == 0) {
	    app.atrWlk[wk2] = wk;
			}else{
				wk = app.atrWlk[wk2];
	}
    }
	
	// The hit counts are the sums of entry counts over index groups 8–11, 12–15 and 16–19.
	app.atrCnt_hedge_hit = (short)(app.atrWlkCnt[8] +
				       app.atrWlkCnt[9] +
				       app.atrWlkCnt[10] +
				       app.atrWlkCnt[11]);
	app.atrCnt_L_hit = (short)(app.atrWlkCnt[12] +
				   app.atrWlkCnt[13] +
				   app.atrWlkCnt[14] +
				   app.atrWlkCnt[15]);
	app.atrCnt_blk_hit = (short)(app.atrWlkCnt[16] +
				     app.atrWlkCnt[17] +
				     app.atrWlkCnt[18] +
				     app.atrWlkCnt[19]);

	Iimage_free(KEY_DIR_ANA_ALL2);
	image_set_png(app,map_atr_file_table[map_idx][(2+atr_system2)],KEY_DIR_ANA_ALL2);
	image_set_png(app,map_atr_file_table[map_idx][(1+atr_system2)],KEY_DIR_ANA_ALL);

	// Sets the sheet column count that the drawImageMap methods use to turn tile numbers into
	// source positions.
	app.map_haba = KEY_DIR_5;
	
	
	
	shared_data.sys_flag_3gs = wk_sys_flag_3gs;
	shared_data.sys_spc_col_flg = 0;
    }
    
//***************************************************************************
//	[ クロの視点は画面のスクロールに関わる関数 ]						
//***************************************************************************
    private void gctrl_scroll_map(GameLib app, int xpos, int ypos, int sofsx, int sofsy, int ssizex, int ssizey, int mode)
    {		

	int move;		
	int wx,wy,wk;

	int store;
	
	// In mode 0 with scroll flag 13 set, the view jumps straight to view_x and view_y. It is
	// clamped only on the side it moves toward, and not at all when scroll flag 63 is set.
	if((mode == 0) && (app.scr_flg[13]!=0))
	{	
		store = app.scr_now_x;
					
		move = app.view_x - app.scr_now_x;
		if(move > 0)
		{
			app.scr_now_x = app.view_x;
			if(app.scr_flg[63] == 0)
			{
				if(app.scr_now_x > app.scr_max_x - app.scr_put_dot_size_x)
					app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
			}
		}else if(move < 0)
		{
			app.scr_now_x = app.view_x;
			if(app.scr_flg[63] == 0)
			{
				if(app.scr_now_x < app.scr_min_x)
					app.scr_now_x = app.scr_min_x;
			}
		}
		
		move = app.view_y - app.scr_now_y;
		if(move > 0)
		{
			app.scr_now_y = app.view_y;
			if(app.scr_flg[63] == 0)
			{
				if(app.scr_now_y > app.scr_max_y - app.scr_put_dot_size_y)
					app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
			}
		}else if(move < 0)
		{
			app.scr_now_y = app.view_y;
			if(app.scr_flg[63] == 0)
			{
				if(app.scr_now_y < app.scr_min_y)
					app.scr_now_y = app.scr_min_y;
			}
		}
		
	}else{
		store = app.scr_now_x;
		
		// Otherwise the view is centred on the point, plus half a 60-pixel tile. For a
		// 480-pixel-wide view and xpos 1000, this gives 790.
		app.scr_now_x = xpos - (app.scr_put_dot_size_x / 2) + 30;
		app.scr_now_y = ypos - (app.scr_put_dot_size_y / 2) + 30;

		int cenFlag2;
		cenFlag2=0;
		int px,py;
		int tbl = 600;

                  px = app.gchr_x[app.plyIdx];
                  py = app.gchr_y[app.plyIdx];

		// On looping maps, a player within 600 pixels of an edge is moved into the same position
		// near the opposite edge. With limits 0 to 2400, px 500 gives wk 100 and a new px of 1700.
		// Bits 1 and 4 record an x move, and bits 2 and 8 record a y move.
		if(app.scr_loop_flg != 0)
		{
		    if(px < (app.scr_min_x + tbl))
		    {
				wk = app.scr_min_x + tbl - px;
				px = app.scr_max_x - (tbl + wk);
		 	 cenFlag2 |= 1;
		    }
		    else if(px > (app.scr_max_x - tbl))
		    {
				wk = px - (app.scr_max_x - tbl);
				px = app.scr_min_x + tbl + wk;
				cenFlag2 |= 4;
		    }
		}else{
		    if(app.scr_flg[63] == 0)
		    {
				if(app.scr_now_x <= app.scr_min_x)
					app.scr_now_x = app.scr_min_x;
				else if(app.scr_now_x +  app.scr_put_dot_size_x >= app.scr_max_x)
					app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
		    }
		}
		
		if(app.scr_loop_flg != 0)
		{
		    if(py < (app.scr_min_y + tbl))
		    {
				wk = app.scr_min_y + tbl - py;
				py = app.scr_max_y - (tbl + wk);
				cenFlag2 |= 2;
		    }
		    else if(py > (app.scr_max_y - tbl))
		    {
				wk = py - (app.scr_max_y - tbl);
				py = app.scr_min_y + tbl + wk;
				cenFlag2 |= 8;
		    }
		}else{
		    if(app.scr_flg[63] == 0)
		    {
				if(app.scr_now_y <= app.scr_min_y)
				    app.scr_now_y = app.scr_min_y;
				else if(app.scr_now_y + app.scr_put_dot_size_y >= app.scr_max_y)
				    app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
		    }
		}
		   
		// After a wrap, the top-layer objects are shifted by the player's jump. The player is then
		// warped and the route search is adjusted, so everything keeps its place relative to the
		// player.
		if(cenFlag2 != 0)
		{
		    wx = wy = 0;
		    if((cenFlag2 & 0x05) != 0)
	                wx = px - app.gchr_x[app.plyIdx];	
		    if((cenFlag2 & 0x0a) != 0)
				wy = py - app.gchr_y[app.plyIdx];

		    map_top_obj_ofs_add(app,wx,wy);
					
	            gctrl_chara_worp(app,(int)app.plyIdx,(short)px,(short)(py),app.gchr_muki[app.plyIdx]);
		    route_search_loop(app,(int)cenFlag2,tbl);
		}
		
	}

	// If the limits are smaller than ssizex or ssizey, the view is centred on them by starting
	// before the minimum. For a 400-pixel area and a 480-pixel view, wx is -80 and the start is
	// min minus 40.
	wx = app.scr_max_x - app.scr_min_x - ssizex;
	wy = app.scr_max_y - app.scr_min_y - ssizey;
	
	if(wx <= 0)
	{	
		wx /= 2;
		app.scr_now_x = app.scr_min_x + wx;
	}

	if(wy <= 0)
	{	
		wy /= 2;
		app.scr_now_y = app.scr_min_y + wy;
	}

	// store holds the x position from before this call. The wind objects are set again only when
	// the horizontal position has changed.
	if(app.map_top_obj_wind_flg != 0 && store != app.scr_now_x)
	{
	map_top_obj_wind_set(app,app.map_top_obj_wind_flg - 1);
	}
	
	app.add_scr_x_work = app.add_scr_y_work = 0;
	
	if(app.next_sroll_init > 0)
	{	/*スクロール目標位置と実際のテクスチャの位置合わせ*/
		app.add_scr_x = app.add_scr_y = 0;
	}
	mini_map_posi = -1;	// 通常通りのスクロール
	if(mode == 0) {
		
	} else {
		app.add_scr_x_work = app.add_scr_y_work = 0;
		app.add_scr_x = app.add_scr_y = 0;
	}
	
	// gctrl_scr_map_write checks this flag, so the next call always redraws the map.
	app.map_rewrite_flg = 1;	/*マップ書き換えに強制的にもっていく*/

    }

    /// <summary>
    /// Moves the view only when the point is more than half a cell from the view centre, and only
    /// by the amount beyond that. With map_cel_size 60, moves of 50 and -50 shift the view by 20
    /// and -20.
    /// </summary>
    private void gctrl_scroll_base_pos_get(GameLib app, int xpos, int ypos)
    {
	int move;

	move = xpos - (app.scr_now_x + app.scr_put_dot_size_x / 2);
	
	if(move > app.map_cel_size / 2)
	{
		app.scr_now_x += move - app.map_cel_size / 2;
		if(app.scr_now_x > app.scr_max_x - app.scr_put_dot_size_x)
		    app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
	}
	
	if(move < -app.map_cel_size / 2)
	{
		app.scr_now_x += move - -app.map_cel_size / 2;
		if(app.scr_now_x < app.scr_min_x)
		    app.scr_now_x = app.scr_min_x;
	}

	move = ypos - (app.scr_now_y + app.scr_put_dot_size_y / 2);
	
	if(move > app.map_cel_size / 2)
	{
		app.scr_now_y += move - app.map_cel_size / 2;
		if(app.scr_now_y > app.scr_max_y - app.scr_put_dot_size_y)
		    app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
	}
	
	if(move < -app.map_cel_size / 2)
	{
		app.scr_now_y += move - -app.map_cel_size / 2;
		if(app.scr_now_y < app.scr_min_y)
		    app.scr_now_y = app.scr_min_y;
	}
    }

    /// <summary>
    /// Returns the left edge that centres an object siz wide, clamped to the scroll limits. For a
    /// 480-pixel view, siz 60 and xpos 1000, this gives 790.
    /// </summary>
    private int gctrl_scroll_base_x_get(GameLib app,int xpos,int siz)
    {
	int wx;

	wx = xpos - (app.scr_put_dot_size_x - siz) / 2;
	
	if(wx > app.scr_max_x - app.scr_put_dot_size_x)
	    wx = app.scr_max_x - app.scr_put_dot_size_x;
	else if(wx < app.scr_min_x)
	    wx = app.scr_min_x;

	return wx;
    }

    /// <summary>
    /// Works like gctrl_scroll_base_x_get, but for the vertical edge and height.
    /// </summary>
    private int gctrl_scroll_base_y_get(GameLib app,int ypos,int siz)
    {
	int wy;

	wy = ypos - (app.scr_put_dot_size_y - siz) / 2;
	
	if(wy > app.scr_max_y - app.scr_put_dot_size_y)
	    wy = app.scr_max_y - app.scr_put_dot_size_y;
	else if(wy < app.scr_min_y)
	    wy = app.scr_min_y;
	return wy;
    }

    //**************
    //	[ マップのスクロール ]
    //**********************
    private void gctrl_scr_map_write(GameLib app, int xpos, int ypos, int put_mode)
    {

	int nsp,nsp2;/*目標地と現在値との離れ幅*/
	int ysi,xsi;/*移動値*/
	int shake_ofsx,shake_ofsy;
	int sijix;
	
	// A map width of 0 means no layout is loaded, and then nothing is drawn.
	if(app.map_size_x == 0) return;

 	// Work is done only for put_mode 999, a pending rewrite, or bit 0 of cptDrw.
 	if(put_mode == 999 ||
	   app.map_rewrite_flg != 0 ||
	   (app.cptDrw & 0x0001) != 0) {
	    if(put_mode == 0 || put_mode == 999) {	    
		nsp2 = xsi = app.scr_now_x + app.add_scr_x - app.scr_x;	
		nsp = ysi = app.scr_now_y + app.add_scr_y - app.scr_y;	
		
		if(xsi < 0)
		    nsp2 *= -1;
		if(ysi < 0)
		    nsp *= -1;
		
		// The view snaps to the target when init frames are still pending, when scr_x holds the
		// -9999 marker, or when either axis is more than 300 pixels away.
		if(app.next_sroll_init != 0 || app.scr_x == -9999 ||
		   (nsp2 > 300) || (nsp > 300)) {
	
		    app.scr_x = app.scr_now_x + app.add_scr_x;		/*移動値を加算してスクロールさせる*/
		    app.scr_y = app.scr_now_y + app.add_scr_y;
		    
		    if(app.next_sroll_init > 0)
			app.next_sroll_init--;
		} else {
		    int dot_max;
		    
		    // If the view does not snap, it steps toward the target at most dot_max pixels per
		    // call. The limit is 600 while following in mode 0, 30 when the speed or scroll 37
		    // checks pass and nothing blocks, and 15 otherwise.
		    if(put_mode == 0 && app.scr_flg[13] != 0)
		    {
			dot_max = 600;
		    }
		    else{
			dot_max = 15;
			if(app.worpWalk == 0 && !Scr_lock_chk(app) &&
			   app.pshChr == -1) {
			    if(speed_max_chk(app) != 0
			       || app.scr_flg[37] != 0)
				dot_max = 30;
			}
		    }
		    
		    // For example, with a 100-pixel gap, dot_max 15 and no extra offset, scr_x moves 15
		    // toward the target. A gap of 15 or less lands exactly on it.
		    if(nsp2 + app.add_scr_x_work <= dot_max) {		    /*マスに合わせて移動させる*/
			app.scr_x = app.scr_now_x + app.add_scr_x;
		    } else {
			if(nsp2 + app.add_scr_x_work > dot_max)
			    nsp2 = dot_max - app.add_scr_x_work;
			if(xsi < 0)
			    nsp2 *= -1;
			app.scr_x += nsp2 + app.add_scr_y_work;
		    }
		    
		    if(nsp + app.add_scr_y_work  <= dot_max) {		    /*マスに合わせて移動させる*/
			app.scr_y = app.scr_now_y + app.add_scr_y;
		    } else {
			if(nsp + app.add_scr_y_work > dot_max)
			    nsp = dot_max - app.add_scr_y_work;
			if(ysi < 0)
			    nsp *= -1;
			app.scr_y += nsp + app.add_scr_y_work;
		    }

		}
	    }
	    
	    shake_ofsx = shake_ofsy = 0;
	    if(put_mode == 0 || put_mode == 1 || put_mode == 2) {
	      // During the earthquake effect, the offset steps through six entries of shake_pos_tbl by
	      // elapsed time. In mode 0, the screen is first cleared with colour 0 so the edges
	      // uncovered by the shake are filled.
	      if(app.efe_draw_flg == 7)	// 地震
	      {
		if(app.efe_draw_time > 1)
		{
			sijix = (app.efe_draw_st_time - app.efe_draw_time) % 6;
		    shake_ofsx = shake_pos_tbl[(int)(sijix) ][0];
		    shake_ofsy = shake_pos_tbl[(int)(sijix) ][1];

		    if(put_mode == 0)
		    {
		       __setColor(app, 0);
			shared_data.fill_tex_no = -1;
			_fillRect(-screen_ofx,-screen_ofy,screen_width,screen_height);
		    }
		}
	      }
	    }
	    gctrl_map_write(app,app.map_rewrite_flg,xpos,ypos,
			    app.scr_x + shake_ofsx,
			    app.scr_y + shake_ofsy,
			    app.scr_put_size_x,
			    app.scr_put_size_y,
			    put_mode);
	}
    }
  }
