/*
 * Loads PNG textures and fills the sprite pattern tables, works out which dataNN.bin archive holds
 * a file, pads strings and numbers to a width, and packs little-endian integers. It also draws
 * shapes whose blending follows shared_data.alpha_mode, converts Shift_JIS bytes to Unicode, runs
 * the end or return-to-title dialog and captures the screen. It wraps native plugin calls, drives
 * an embedded web view and tallies analytics counts. Much state is shared through shared_data, the
 * GameLib arrays all_idx and all_ptn, and fields such as web_view_ctrl_pha and news_flg.
 * sjis_tbl_set must fill uni before sjis_to_unicode can find anything, and web_view_req must set
 * phase 1 before web_view_ctrl opens the view.
 */
using UnityEngine;
using System;

public partial class gameSystem {
	/// <summary>
	/// Frees slot imgIdx, loads the PNG into it and marks it as load type 1. When the load gives a
	/// texture and a table is supplied, the table is copied into app.all_ptn from ptnIdx*4, and
	/// each pattern gets imgIdx in app.all_idx. With cen_flg set, each pattern takes 6 entries: 4
	/// rectangle values, then 2 centre values halved into efe_tex_center from
	/// shared_data.cut_cen_idx. Example: cen_flg=1 and 12 entries give two patterns, 8 all_ptn
	/// values and 4 centre values. Any exception is swallowed, so a table can be left partly
	/// written.
	/// </summary>
	private void java_image_ptn_set_file_png(GameLib app,string file,int imgIdx,short[] ptnTbl,int ptnIdx,int pal,int cen_flg){
		int		i,cnt,j;
		int up;
		int up2;
		int up3,c,d;
		int uv;
		int ux;
		int px;
		int py,pw,ph;
		// cut_idx is a local copy, so shared_data.cut_cen_idx itself is not advanced here.
		int cut_idx = shared_data.cut_cen_idx;
		try{
			Iimage_free(imgIdx);
			shared_data.all_img[imgIdx] = makeTexture_png(imgIdx,file,1);
			img_load_type[imgIdx] = 1;
			// Only the starting index is checked against 1164; the table length decides how far
			// past it the writes go.
			if( shared_data.all_img[imgIdx] != -1 && ptnTbl != null && ptnIdx != -1 && ptnIdx < 1164 ){
				c = ptnIdx;
				d = ptnIdx*4;
				cnt = ptnTbl.Length;
				for( i = 0;i < cnt;i++ ){
					if( cen_flg != 0 ){
						// Every sixth entry starts a new pattern, so the image index is recorded
						// once per pattern.
						if( i%6 == 0 ){
							app.all_idx[c++] = (sbyte)imgIdx;
						}
						if( (i%6) < 4 ){
							app.all_ptn[d++] = ptnTbl[i];
						}
						else{
							shared_data.efe_tex_center[cut_idx++] = (short)(ptnTbl[i]/2);
						}
					}
					else{
						if( i%4 == 0 ){
							app.all_idx[c++] = (sbyte)imgIdx;
						}
						app.all_ptn[d++] = ptnTbl[i];
					}
				}
			}
		}
		catch( Exception ){
		}
	}
	/// <summary>
	/// The base path comes from storage_mode and the table from the language. Row i of the table
	/// means archive data(i+1) with two digits, so a match in row 2 gives "data03.bin". An exact
	/// name match or an '@' entry both count, and the first match wins. An '@' entry matches any
	/// non-PNG name that contains the text after the '@'. Returns null when nothing matches. Each
	/// entry must be non-empty because its first character is read.
	/// </summary>
	public string get_data_bundle_name( String fname ){
		int i,j;
		string path,ret,num;
		if( storage_mode == 1 ){
			path = sdcard_path;
		}
		else{
			path = mem_path;
		}
		if( japan ){
			for( i = 0; i < data_in_bundle_tbl.Length; i++ ){
				for( j = 0; j < data_in_bundle_tbl[i].Length; j++ ){
					if( data_in_bundle_tbl[i][j] == fname ){
						ret = path+"data"+String.Format("{0:D2}.bin",(1+i));
						return ret;
					}
					else
					if( data_in_bundle_tbl[i][j][0] == '@' && fname.IndexOf("png") < 0 && fname.IndexOf(data_in_bundle_tbl[i][j].Substring(1)) >= 0 ){
						ret = path+"data"+String.Format("{0:D2}.bin",(1+i));
						return ret;
					}
				}
			}
		}
		else{
			for( i = 0; i < e_data_in_bundle_tbl.Length; i++ ){
				for( j = 0; j < e_data_in_bundle_tbl[i].Length; j++ ){
					if( e_data_in_bundle_tbl[i][j] == fname ){
						ret = path+"data"+String.Format("{0:D2}.bin",(1+i));
						return ret;
					}
					else
					if( e_data_in_bundle_tbl[i][j][0] == '@' && fname.IndexOf("png") < 0 && fname.IndexOf(e_data_in_bundle_tbl[i][j].Substring(1)) >= 0 ){
						ret = path+"data"+String.Format("{0:D2}.bin",(1+i));
						return ret;
					}
				}
			}
		}
		return null;
	}
	/// <summary>
	/// Archive number 0 under the same storage-dependent base path, giving "data00.bin".
	/// </summary>
	public string get_bgm_bundle_name(){
		string path;
		string name = "data"+String.Format("{0:D2}.bin",0);
		if( storage_mode == 1 ){
			path = sdcard_path;
		}
		else{
			path = mem_path;
		}
		return path+name;
	}
	/// <summary>
	/// Same base-path choice as the other bundle names, using archive number KEY_DIR_7.
	/// </summary>
	public string get_bvoice_bundle_name(){
		string path;
		string name = "data"+String.Format("{0:D2}.bin",KEY_DIR_7);
		if( storage_mode == 1 ){
			path = sdcard_path;
		}
		else{
			path = mem_path;
		}
		return path+name;
	}
	private void vib_set(){
		gameLibWork.vib_cnt = 1;
	}
	private void java_effect_data_set(int mode){
		effect_data_set(Glb.Wk.game_system.gameLibWork, mode);
	}
	/// <summary>
	/// Empty; it returns true so callers carry on.
	/// </summary>
	private bool drawAtPointMapBuff_Write_id_init(){
		return true;
	}
	private void drawAtPointMapBuff_Write_id_end(){
	}
	private void SprReqSort(int st,int ed){
	}
	private void SprReqTrans(int st,int ed,int mode){
	}
	private void set_glLight(int mode){
	}
	/// <summary>
	/// A width of 10 or more means pad on the right, using keta%10 as the width; otherwise pad on
	/// the left. Example: "ab" with keta 14 gives "ab  ", and with keta 4 gives "  ab". A string
	/// already at least as long as the width comes back unchanged.
	/// </summary>
	private string StrKeta(GameLib app, string str, int keta){//strは変更後の文字列、
	    int i = 0;
	    int keta_f = 0;
	    if( keta >= 10 ){
			keta_f = 1;
			keta %= 10;
		}
	    for (i = str.Length; i < keta; i++) {
	    	if( keta_f != 0 ){
		        str += " ";
			}
			else{
		        str = " " + str;
			}
	    }
	    return str;
	}
	/// <summary>
	/// keta at 10 or more picks the second form, with keta%10 as the width. In the first form,
	/// num_keta_tbl[keta] is added to the number and the first character of the result is dropped.
	/// For negatives, keta drops by one and that first character becomes "-". The second form
	/// prefixes nums and keeps the text from index 9-keta on. For a negative number, keta is one
	/// less.
	/// </summary>
	private string NumKeta(GameLib app, int num, int keta){
	    int up;
	    int uv;
	    int ux;
	    int i;
	    int keta_f = 0;
	    string str;
	    if( keta >= 10 ){
			keta_f = 1;
			keta %= 10;
		}
		if( keta_f == 0 ){
			if( num < 0 ){
				num *= -1;
				keta--;
				str = ""+(num+num_keta_tbl[keta]);
				str = "-"+str.Substring(1);
			}
			else{
				str = ""+(num+num_keta_tbl[keta]);
				if( keta != 0 ){	//キーパッドの先頭のゼロは、1の位限定
					str = str.Substring(1);
				}
			}
		}
		else{
			if( num < 0 ){
				keta--;
			}
			str = ""+nums+num;
			str = str.Substring(9-keta);
		}
	    return str;
	}
	
	private void key_make(GameLib app){
	}
	/// <summary>
	/// When draw_pos_bai_flg is set, the position is doubled before the 2D screen offset is added.
	/// Then the three-argument overload draws the string.
	/// </summary>
	private void drawString(string str, int x, int y, int pri, int buff_mode){
		if( draw_pos_bai_flg != 0 ){
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawString(str,x,y);
	}
	/// <summary>
	/// The name comes from the language's texture table, and index 10 gets "1" appended. The
	/// texture goes into slot 60+idx, and its handle is kept in sys_tex_font[idx].
	/// </summary>
	public void image_set_tbl(int idx){
		string st;
		if( japan ){
			st = texture_tbl[idx];
		}
		else{
			st = e_texture_tbl[idx];
		}
		if( idx == 10 ){
			st += "1";
		}
		shared_data.sys_tex_font[idx] = makeTexture_png(60+idx,st,1);
	}
	private void app_image_load(){
	    int img_idx;
		// Only entries 0 to 9 load here. Entry 10 is loaded on its own and drawn by
		// init_start_draw.
		for( img_idx = 0; img_idx < 10; img_idx++ ){
			image_set_tbl(img_idx);
		}
	}
	private void app_image_delate(GameLib app){
		int i;
		for( i = 0; i < 10; i++ ){
			// -1 marks the font slot as empty, and res_unload_req_flg asks for the freed resources
			// to be unloaded.
			deleteTexture2(shared_data.sys_tex_font[i]);
			shared_data.sys_tex_font[i] = -1;
			GSYS.res_unload_req_flg = 1;
		}
	}
	/// <summary>
	/// Finds the first empty tex_tbl slot from 60 to 197 and creates the texture for table entry
	/// idx there. Returns -1 when every slot in that range is taken, with no texture created.
	/// </summary>
	private int FontReq(int idx){
		int tex_no = -1;
		int i;
		for( i = 60; i < 60+138; i++ ){
			if( tex_tbl[i] == null ){
				break;
			}
		}
		if( i < 60+138 ){
			if( japan ){
				tex_no = makeTexture(i,texture_tbl[idx],1);
			}
			else{
				tex_no = makeTexture(i,e_texture_tbl[idx],1);
			}
		}
		return tex_no;
	}
	private void FontFree(int no){
		deleteTexture(no);
	}
	
	private void effect_data_set(GameLib app, int mode){
	    int up;
	    // The table has one entry, so only mode 0 is valid; other modes throw. "{0:D3}" pads to at
	    // least three digits, so 9999 is written out whole.
	    int[] mode_to_num_tbl = {
	        9999,
	    };
	    string fname = String.Format("set1_{0:D3}", mode_to_num_tbl[mode]);
	    // Reads up to 512 KB into app.any_buff. The effect buffers are then reset before the new
	    // data is parsed from offset 0.
	    file_read(fname, app.any_buff, 0, (512) * 1024);
	    efe_buff_reset();
	    readb_efe_data(app.any_buff, 0, 0);
	}
	
	/// <summary>
	/// alpha_flg 1 switches the alpha to KEY_DIR_ANA_ALL, and alpha_flg 2 passes draw flag 4096.
	/// size is used as both zoom values. The mirror flag is raised only around this one draw and
	/// then cleared, so later sprites are not flipped.
	/// </summary>
	private void drawTex3D_old(GameLib _p_app, int img_idx, int x, int y, int z, int alpha_flg, int size, int ang, int hanten, int pri){
		int ptn = img_idx * 4;
		int tex = _p_app.all_idx[img_idx];
		int up, uv, ux, uy;
		int d = 100;
		int fild = 0;
		if( alpha_flg == 1 ){
			d = KEY_DIR_ANA_ALL;
		}
		if( alpha_flg == 2 ){
			fild = 4096;
		}
		if( hanten != 0 ){
			shared_data.sprite_hanten_flg = 1;
		}
		draw_ptn_sub2(_p_app,img_idx,x,y, size,size, fild,d,100, 0,0,0,0,ang, pri );
		if( hanten != 0 ){
			shared_data.sprite_hanten_flg = 0;
		}
	}
	private void draw_ptn_sub2(GameLib _p_app, int ptn, int x, int y, int zoomx, int zoomy, int flg,int alpha, int rgb_alpha,
										int ofx,int ofy, int ofw, int ofh, int deg, int pri){
		int tex,ptn2;
		int w,h,cx,cy,cw,ch;
		int img_idx;
		int up,up2;
		int up3,a;
		int al;
		int uv;
		int ux;
		int uy;
		int zoom;
		// all_idx maps the pattern to its image slot. Nothing is drawn while that slot's texture
		// is -1.
		img_idx = _p_app.all_idx[ptn];
		if( shared_data.all_img[img_idx] != -1 ){
			ptn2 = ptn * 4;
			zoom = 1;
			// The source rectangle is the pattern's four all_ptn values from ptn*4, each moved by
			// the matching offset argument.
			cx = _p_app.all_ptn[ptn2+0] + ofx;
			cy = _p_app.all_ptn[ptn2+1] + ofy;
			cw = _p_app.all_ptn[ptn2+2] + ofw;
			ch = _p_app.all_ptn[ptn2+3] + ofh;
			SprReqSub(shared_data.all_img[img_idx], x,y,cx,cy,cw,ch, 0,0,zoom*zoomx,zoom*zoomy, deg, pri,flg, alpha,rgb_alpha);
		}
	}
	private void fillRectHalfAng(int x, int y, int z, int wh, int ht, int color,int ang){
		// alpha_mode 0 gives draw flag 1, mode 1 gives flag 2, and any other mode gives flag 3.
		if( shared_data.alpha_mode == 0 ){
			fillRectPolyAng(x,y,z,wh,ht,color,1,ang);
		}
		else
		if( shared_data.alpha_mode == 1 ){
			fillRectPolyAng(x,y,z,wh,ht,color,2,ang);
		}
		else{
			fillRectPolyAng(x,y,z,wh,ht,color,3,ang);
		}
	}
	private void drawRectHalf(int x, int y, int z, int w, int h, int color,int ang){
		drawRectPolyAng(x,y,z,w,h,color,1,ang);
	}
	private void drawRectPolyAng(int x, int y, int z, int w, int h, int color,int flg,int ang){
		// Corners run clockwise from top-left, as x,y pairs.
		int[] pos = {
		    x, y,
		    x + w, y,
		    x + w, y + h,
		    x, y + h,
		};
		// Each corner is copied into the shared scratch e_pos, then rotated about the integer
		// centre (x+w/2, y+h/2) and copied back.
		if( ang != 0 ){
			int rot;
			// Keeps the angle in 0 to 359; for example, -30 becomes 330 and 725 becomes 5.
			while( ang >= 360 ){
				ang -= 360;
			}
			while( ang < 0 ){
				ang += 360;
			}
			e_pos[0] = pos[0];
			e_pos[1] = pos[1];
			spr_rotate2(ang, x+(w>>1), y+(h>>1), e_pos);
			pos[0] = e_pos[0];
			pos[1] = e_pos[1];
			e_pos[0] = pos[2];	//x + w
			e_pos[1] = pos[3];	//y
			spr_rotate2(ang, x+(w>>1), y+(h>>1), e_pos);
			pos[2] = e_pos[0];
			pos[3] = e_pos[1];
			e_pos[0] = pos[4];	//x + w
			e_pos[1] = pos[5];	//y + h
			spr_rotate2(ang, x+(w>>1), y+(h>>1), e_pos);
			pos[4] = e_pos[0];
			pos[5] = e_pos[1];
			e_pos[0] = pos[6];	//x
			e_pos[1] = pos[7];	//y + h
			spr_rotate2(ang, x+(w>>1), y+(h>>1), e_pos);
			pos[6] = e_pos[0];
			pos[7] = e_pos[1];
		}
		// The four edges join consecutive corners, and the last edge closes back to the first.
		drawLinePoly( pos[0],pos[1], pos[2],pos[3], z, color, flg );
		drawLinePoly( pos[2],pos[3], pos[4],pos[5], z, color, flg );
		drawLinePoly( pos[4],pos[5], pos[6],pos[7], z, color, flg );
		drawLinePoly( pos[6],pos[7], pos[0],pos[1], z, color, flg );
      }
	/// <summary>
	/// Only alpha modes 0 and 1 draw here; any other mode draws nothing.
	/// </summary>
	private void fillCircleHalf(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max){
		if( shared_data.alpha_mode == 0 ){
			fillCirclePoly(rx,ry,cen_x,cen_y,z,color, fast_angle,angle_max,1);
		}
		else
		if( shared_data.alpha_mode == 1 ){
			fillCirclePoly(rx,ry,cen_x,cen_y,z,color, fast_angle,angle_max,2);
		}
	}
	private void _fillCircle(int x, int y, int rx,int ry){
		// An ellipse is drawn as a rounded rectangle whose corner arcs span the full width and
		// height.
		fillRoundRect(x-rx, y-ry, rx*2, ry*2, rx*2,ry*2);
	}
	private void drawCircleHalf(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max){
		if( shared_data.alpha_mode == 0 ){
			drawCirclePoly(rx,ry,cen_x,cen_y,z,color, fast_angle,angle_max,1);
		}
		else
		if( shared_data.alpha_mode == 1 ){
			drawCirclePoly(rx,ry,cen_x,cen_y,z,color, fast_angle,angle_max,2);
		}
	}
	private void _drawCircle(int x, int y, int rx,int ry){
		drawRoundRect(x-rx, y-ry, rx*2, ry*2, rx*2,ry*2);
	}
	private void fillRoundRectHalf(int w, int h, int rw, int rh,int x, int y, int z, int color){
		fillRoundRectPoly( w,  h,  rw,  rh, x,  y,  z,  color,	1);
	}
	/// <summary>
	/// Corner sizes are clamped to the box. Three rectangles cover the top strip between the
	/// corners, the full-width middle band and the bottom strip. Four quarter ellipses fill the
	/// corners. Example: w=100, h=60, rw=rh=20 give wh=ht=10, strips 80 wide and 10 high, and a
	/// middle band 40 high from y+10.
	/// </summary>
	private void fillRoundRectPoly(int w, int h, int rw, int rh,int x, int y, int z, int color,int flg){
		if( rw > w ){
			rw = w;
		}
		if( rh > h ){
			rh = h;
		}
		int wh = rw/2;
		int ht = rh/2;
		fillRectPoly(x+wh, y, z, w-rw, ht, color, flg );
		fillRectPoly(x, y+ht, z, w, h-rh, color, flg );
		fillRectPoly(x+wh, y+h-ht, z, w-rw, ht, color, flg );
		fillCirclePoly( wh, ht, x + wh, y + ht, z, color,180,269, flg );
		fillCirclePoly( wh, ht, x + w - wh, y + ht, z, color, 270,359, flg );
		// The lower arcs are centred one pixel above y+h-ht.
		fillCirclePoly( wh, ht, x + w - wh, y + h - ht - 1, z, color, 0,89, flg );
		fillCirclePoly( wh, ht, x + wh, y + h - ht - 1, z, color,90,179, flg );
	}
	private void drawRoundRectHalf(int w, int h, int rw, int rh,int x, int y, int z, int color){
		drawRoundRectPoly( w,  h,  rw,  rh, x,  y,  z,  color, 1);
	}
	/// <summary>
	/// After the same clamping as the filled version, four straight edges run between the corner
	/// arcs, and quarter arcs close each corner.
	/// </summary>
	private void drawRoundRectPoly(int w, int h, int rw, int rh,int x, int y, int z, int color, int flg){
		if( rw > w ){
			rw = w;
		}
		if( rh > h ){
			rh = h;
		}
		int wh = rw/2;
		int ht = rh/2;
		drawLinePoly( x + wh, y, x + w - wh, y, z, color, flg );
		drawLinePoly( x + w, y + ht, x + w, y + h - ht, z, color, flg );
		drawLinePoly( x + w - wh, y + h, x + wh, y + h, z, color, flg );
		drawLinePoly( x, y + h - ht, x, y + ht, z, color, flg );
		drawCirclePoly( wh, ht, x + wh, y + ht, z, color,180,269, flg );
		drawCirclePoly( wh, ht, x + w - wh, y + ht, z, color, 270, 359, flg );
		drawCirclePoly( wh, ht, x + w - wh, y + h - ht - 1, z, color, 0, 89, flg );
		drawCirclePoly( wh, ht, x + wh, y + h - ht - 1, z, color, 90, 179, flg );
	}
	private void drawLineHalf(int x, int y, int x2, int y2, int z, int color ){
		if( shared_data.alpha_mode == 0 ){
			// Green comes from bits 8 to 15 and blue from the low byte; red is shifted down by
			// KEY_DIR_4. Mode 0 draws at half alpha with normal blending. Any other mode draws at
			// full alpha with additive blending.
			drawLine(x,y,x2,y2, new Color( (float)(((color>>KEY_DIR_4)&255)/255.0), (float)(((color>>8)&255)/255.0), (float)((color&255)/255.0), 1.0f/2.0f ),1.0f,Glb.Def.SPR_BLEND_NORMAL );
		}
		else{
			drawLine(x,y,x2,y2, new Color( (float)(((color>>KEY_DIR_4)&255)/255.0), (float)(((color>>8)&255)/255.0), (float)((color&255)/255.0), 1.0f ),1.0f,Glb.Def.SPR_BLEND_ADD );
		}
	}
	private void drawRect(float x, float y, float w, float h){
		// Size is doubled along with position, but only the position gets the 2D offset. The
		// colour is req_col2.
		if( draw_pos_bai_flg != 0 ){
			x *= 2;
			y *= 2;
			w *= 2;
			h *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawRect(x,y,w,h,req_col2);
	}
	private short get_s_data_buff(byte[] buff,int pos){
		int i;
		short num;
		// Little-endian: bytes 0x34, 0x12 give 0x1234. The cast to short makes values from 0x8000
		// up negative.
		num = (short)(((buff[pos]&255)) + (((buff[pos+1])<<8)));
		return(num);
	}
	private void set_s_data_buff(int data,byte[] buff,int pos){
		int i;
		for(i = 0;i < 2;i++){
			// Writes the low byte first and keeps only the low 16 bits of data.
			buff[pos+i] = (byte)((data>>(i*8))&255);
		}
	}
	private int get_i_data_buff(byte[] buff,int pos){
		int i;
		int num;
		// Assembles four bytes, lowest first. The third and fourth bytes are shifted by KEY_DIR_4
		// and KEY_DIR_12.
		num = (((buff[pos+0])&255)) + ((((buff[pos+1])&255)<<8)) 
			+ ((((buff[pos+2])&255)<<KEY_DIR_4)) + ((((buff[pos+3]))<<KEY_DIR_12));
		return(num);
	}
	private void set_i_data_buff(int data,byte[] buff,int pos){
		int i;
		for(i = 0;i < 4;i++){
			// Writes little-endian, so 0x01020304 is stored as 04 03 02 01.
			buff[pos+i] = (byte)((data>>(i*8))&255);
		}
	}
	private float toRadians( float f ){
		// Degrees to radians; for example, 180 gives pi.
		return (float)(f * Math.PI / 180.0);
	}
	private int j_abs(int num){
		if( num < 0 ){
			num *= -1;
		}
		return num;
	}
	//Shift_JISコードをUnicode文字に変換する連想配列
	public void sjis_tbl_set(){
		int i;
		int flg = 0;
		int size;
		// The "sjis" file holds hex numbers split by tab, comma or newline, read in pairs: a
		// Shift_JIS code, then its Unicode character. Each pair is added to uni. Empty tokens
		// between back-to-back separators are skipped.
		byte[] buff = sysFile.fread_buff("sjis",out size);
		System.Text.StringBuilder stb = new System.Text.StringBuilder();
		int code = 0;
		char ch = '\0';
		for(i = 0;i < size;i++){
			if( buff[i] == '\t' || buff[i] == ',' || buff[i] == '\n' ){
				if( stb.Length > 0 ){
					if( flg == 0 ){
						code = Convert.ToInt32( stb.ToString() , 16 );
						flg = 1;
					}
					else{
						ch = (char) Convert.ToInt32( stb.ToString() , 16 );
						uni.Add(code, ch);
						flg = 0;
					}
					stb.Length = 0;
				}
			}
			else{
				stb.Append( (char) buff[i] );
			}
		}
		// A last token with no separator after it is still read as a value for the last code.
		if( stb.Length > 0 ){
			ch = (char) Convert.ToInt32( stb.ToString() , 16 );
			uni.Add(code, ch);
		}
	}
	/// <summary>
	/// length counts bytes, so the second byte of a pair uses up part of it. Lead bytes 0x80 to
	/// 0x9F and from 0xE0 join the next byte: 0x82, 0xA0 looks up 0x82A0. Bytes 0xA0 to 0xDF stand
	/// alone. Codes missing from uni are dropped from the output.
	/// </summary>
	private string sjis_to_unicode(sbyte[] buff,int start,int length)
	{
		int i;
		int c;
		byte b1,b2;
		System.Text.StringBuilder out_stream = new System.Text.StringBuilder();
		for( i = 0; i < length && start+i < buff.Length; i++ ){
			b1 = (byte)buff[start+i];
			if( b1 < 0x80 ){
				c = b1;
				//1バイト分
			}else{
				if( b1 < 0xA0 || b1 >= 0xE0 ){
					b2 = (byte)buff[start+i+1];
					i++;
					//2バイト分
					c = (b1<<8)|b2;
				}else{
					//半角カナ
					c = b1;
				}
			}
			if( uni.ContainsKey(c) ){
				char code = (char) uni[c];
				out_stream.Append( code );
			}
		}
		return(out_stream.ToString());
	}
	
	private void draw_end_dialog(GameLib app){
	    int num, end;
	    int tap = 0;
	    // State 2 happens on one frame only: the news window closes, the default choice becomes 1
	    // and the key cursor resets. Since 2 is not above 2, the final else on that same frame
	    // moves the state to 3.
	    if( gameLibWork.game_end_flg == 2 ){
	    	news_window_release();
	    	gameLibWork.end_idx = 1;
	    	icade_key_csr_init();
	    }
	    if( gameLibWork.game_end_flg >= 2 ){
	    	app.sysTim++;
	    	// curTim cycles 0, 1, 2 as sysTim counts up.
	    	app.curTim = app.sysTim%3;
	    	if( gameLibWork.game_end_flg > 2 ){
				setFont(0,KEY_DIR_10);
				__setColor(app,0x000000);
				_fillRect(0,0,960,640);
		    	int w = 150;	//YES NO　ボタンサイズ
		    	int h = 90;
			    window_draw3(app,80,160,800,240,128);
			    app.end_idx = (byte)icade_key_csr_get(app.end_idx);
		    	__setColor(app,0xffffff);
				// Game phases 5, 6 and 7 offer quitting the app; every other phase offers a return
				// to the title.
				if( app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6 ){
					if( japan ){
	    				drawStringCenter("ゲームを終了しますか？",480,188);
					}
					else{
	    				drawStringCenter("End game?",480,188);
					}
				}
				else{
					if( japan ){
	    				drawStringCenter("タイトルに戻りますか？",480,188);
	    				__setColor(app,0xff0000);
	    				drawStringCenter("ご利用端末や端末内環境によって、アプリの起動や中断からのゲーム再開時、",480,450);
	    				drawStringCenter("データの読み込みに多少時間がかかる場合があります。",480,450+28);
	    				
					}
					else{
	    				drawStringCenter("Return to Title Screen?",480,188);
	    				__setColor(app,0xff0000);
	    				drawStringCenter("When you launch the app or restart a game,",480,450);
	    				drawStringCenter("it may take some time depending on your device and device environment.",480,450+28);
					}
				}
				// Choice 0 and choice 1 buttons sit 300 pixels apart, at x 280 and 580. Only the
				// highlighted one fades, and only when sys_save[KEY_DIR_19] is nonzero.
				for( end = 0; end < 2; end++ ){
			    	int fade = 100;
			    	if( end == app.end_idx && app.sys_save[KEY_DIR_19] != 0 ){
			    		fade = icade_col_par_get();
			    	}
			    	sys_key_req_num_tag(0+end, 1);
		    		draw_menu_icon_button(app, 198+end, 280+end*(150+150), 260, 100, KEY_DIR_0+end, 100, fade,0,0,0,0);
				}
				if( app.game_end_flg != 5 ){
					if( (app.joyTrg & 12288L) != 0 ){
						int r = get_sc_key_idx( (app.joyTrg & 12288L) );
						// Moving to the other choice sets tap when touch_mode is 0. That stops the
						// same press from also confirming.
						if( app.end_idx != r ){
							app.end_idx = (byte)r;
							icade_key_csr_set(app.end_idx);
							if( touch_mode == 0 ){
								snd_req_sub(app,KEY_DIR_1,1);
								tap = 1;
							}
						}
						if( app.end_idx == r && tap == 0 ){
							snd_req_sub(app,14,1);
							if( r == 0 ){
								// Before leaving a battle, btl_shouhi_agp_num is added back into
								// kakin_hensu and saved, then cleared so it cannot be added twice.
								if( app.battle_flg && app.btl_shouhi_agp_num != 0 ){
									sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
									data_idx_save_short(app, app.kakin_hensu, 6,0, app.kakin_hensu.Length);
									app.btl_shouhi_agp_num = 0;
								}
								if( app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6 ){
					    			UnityEngine.Application.Quit();
								}
								else{
									// A return to the title starts effect 14 and state 5. The
									// phase changes only after that effect ends.
									efe_set(app, 14,5,0, 0,0);
									app.game_end_flg = 5;
								}
							}
							else{
								// State 4 is set when choice 1 is confirmed. In phase 7, key work
								// and the cursor position are reset as well.
								app.game_end_flg = 4;
								if( app.gamPha == 7 ){
							        sys_key_work_init();
									check_dem_key_csr_pos_set(app.selNum,-1);
								}
							}
						}
					}
				}
				else{
					disp_efe_ctrl(app);
					// Bit 128 of efe_draw_flg marks the end of the effect. The screen is then
					// blacked out, the menu reset, phase 5 set and the dialog moved to state 4.
					if( (app.efe_draw_flg & 128) != 0 ){
						__setColor(app,0x000000);
						_fillRect(0,0,960,640);
						if( app.mnuFlg != 0 ){
							menu_work_init();
						}
						app.gamPha = 5;
						app.game_end_flg = 4;
						app.efe_draw_flg = 0;
					}
					else{
						efe_draw(app);
					}
				}
			}
			else{
				gameLibWork.game_end_flg = 3;
			}
	    }
	}
	private void set_draw_pofs(float _pofs){
		draw_pofs = _pofs;
	}
	
	public void init_start_draw(){
		__setColor(gameLibWork,0x000000);
		_fillRect(0,0,960,640);
		// Clipping is off only while the sprite is drawn. It is placed at -88,-64 and scaled to
		// 1136x768, past the 960x640 screen, and clipping is turned back on straight after.
		clip_enable_flg = false;
		SprReqSubF(shared_data.sys_tex_font[10], -88,-64, -1,-1,-1,-1, 0,0,(1136.0f/Iget_image_width(shared_data.sys_tex_font[10])),(768.0f/Iget_image_height(shared_data.sys_tex_font[10])), 0, -1,0, 100,100);
		clip_enable_flg = true;
	}
	public void init_start_end(){
		deleteTexture2(shared_data.sys_tex_font[10]);
		shared_data.sys_tex_font[10] = -1;
		GSYS.res_unload_req_flg = 1;
	}
	public void play_movie(string fname){
		Glb.Wk.mv_req_flg = 1;
		if( Glb.Wk.mv_nexus_flg == 0 ){
			// mv_nexus_flg chooses between keeping the aspect ratio (AspectFill) and stretching
			// (Fill). CancelOnInput lets a tap end playback.
			Handheld.PlayFullScreenMovie(fname,Color.black,FullScreenMovieControlMode.CancelOnInput , FullScreenMovieScalingMode.AspectFill);
			Handheld.PlayFullScreenMovie(fname,Color.black,FullScreenMovieControlMode.CancelOnInput , FullScreenMovieScalingMode.AspectFill);
		}
		else{
			Handheld.PlayFullScreenMovie(fname,Color.black,FullScreenMovieControlMode.CancelOnInput , FullScreenMovieScalingMode.Fill);
			Handheld.PlayFullScreenMovie(fname,Color.black,FullScreenMovieControlMode.CancelOnInput , FullScreenMovieScalingMode.Fill);
		}
	}
	public void screen_capture(){
	    // Reads the whole camera area from the active render target into a new ARGB32 texture.
	    // Apply uploads it. Slot 198 sits just past the 60 to 197 range FontReq searches.
	    Texture2D tex = new Texture2D((int)camera.pixelWidth, (int)camera.pixelHeight, TextureFormat.ARGB32, false);
	    
	    tex.ReadPixels(new Rect(0 , 0 , camera.pixelWidth, camera.pixelHeight), 0, 0);
	    tex.Apply();
		tex_tbl[198] = tex;
	}
	public void capture_draw_start(){
		// Full viewport, with an orthographic size of half the pixel height, so one unit is one
		// pixel and (0,0) is the bottom-left corner.
		gcam.camera.rect = new Rect( 0 , 0  , 1.0f , 1.0f );
		gcam.camera.orthographicSize = camera.pixelHeight / 2;
		gcam.camera.transform.position = new Vector3(camera.pixelWidth/2, camera.pixelHeight/2, 2000f);
		setClip2(0,0,(int)camera.pixelWidth,(int)camera.pixelHeight);
	}
	public void capture_draw_end(){
		float a,b,c,d;
		int up = 0;
		int uv,i,ux;
		req_flush(1);
		g2d_req_init(layer_zoom[cam_layer]);
		// Brings back the centred letterbox viewport. Example: 1280x720 pixels, a 960x640 screen
		// and view_scale 1.125 give c=1080, d=720, a=100, b=0.
		c = screen_width * view_scale;
		d = screen_height * view_scale;
		a = (camera.pixelWidth - c) / 2;
		b = (camera.pixelHeight - d) / 2;
		gcam.camera.rect = new Rect( a / camera.pixelWidth , b / camera.pixelHeight , c / camera.pixelWidth , d / camera.pixelHeight );
		gcam.camera.orthographicSize = screen_height / 2;
		gcam.camera.transform.position = new Vector3(screen_width/2, screen_height/2 , 2000f );
		setClip(0,0,screen_width,screen_height);
	}
	public void screen_capture_delete(){
		tex_tbl[198] = null;
	}
	private int crack_chk(){
		// The native check runs between the plugin reset and end calls, and its result is passed
		// back unchanged.
		Binding.priritec_plugin_reset();
		var ret = Binding.crack_chk();
		Binding.priritec_plugin_end();
		return ret;
	}
	private int xplay_chk(){
		var ret = Binding.xplay_chk();
		return ret;
	}
	private int xplay_key_chk(){
		var ret = Binding.xplay_key_chk();
		return ret;
	}
	/// <summary>
	/// Mode 0 asks the plugin and caches the answer in network_act; other modes return the cached
	/// value.
	/// </summary>
	private bool network_act_chk(int mode){
		if( mode == 0 ){
			network_act = Binding.netWorkCheck();
		}
		return network_act;
	}
	private int jump_web_page2(string url ,string err_url){
		Binding.priritec_plugin_reset();
		var ret = Binding.jump_web_page2(url,err_url);
		Binding.priritec_plugin_end();
		return ret;
	}
	private void otoiawase_req(){
		Binding.priritec_plugin_reset();
		Binding.otoiawase_req("YOUR_APP_ID");
		Binding.priritec_plugin_end();
		return ;
	}
	
	private void news_window_init(){
		news_flg = 0;
	}
	private void news_window_ctrl(){
		// news_flg makes the request happen only once until release. The plugin reset here is
		// paired with the end call in news_window_release.
		if( news_flg == 0 ){
			int x_ofs = (int)(view_x+4.0f);
			int y_ofs = (int)(camera.pixelHeight-100.0f);
			news_flg = 1;
			Binding.priritec_plugin_reset();
			Binding.news_req(x_ofs,y_ofs);
		}
	}
	private void news_window_release(){
		if( news_flg != 0 ){
			Binding.news_release();
			Binding.priritec_plugin_end();
			news_flg = 0;
		}
	}
	
	/// <summary>
	/// Phase 1 opens the web view with the margins from web_view_req if the network is up, or goes
	/// to error phase 3. In phase 2 the soft key closes the view and the arrow or page keys scroll
	/// it. Phase 3 waits for the soft key. Returns 1 only on the frame the view closes; phase 0
	/// does nothing.
	/// </summary>
	private int web_view_ctrl(GameLib app){
    	int adr = 0;
    	switch( web_view_ctrl_pha ){
    		case 1:
    			if( network_act_chk(0) ){
    				GSYS.webViewReq(web_view_url,web_view_ml,web_view_mt,web_view_mr,web_view_md);
    				web_view_ctrl_pha = 2;
    			}
    			else{
    				web_view_ctrl_pha = 3;
    			}
    			break;
    		case 2:
    			if( (app.joyTrg&_KEY_DIR_SOFT1) != 0 ){
    				GSYS.webViewExit();
    				adr = 1;
    				web_view_ctrl_pha = 0;
    			}
    			else
    			if( Input.GetKeyDown(KeyCode.PageUp) || Input.GetKeyDown(KeyCode.UpArrow) ){
    				GSYS.webViewPageUp();
    			}
    			else
    			if( Input.GetKeyDown(KeyCode.PageDown) || Input.GetKeyDown(KeyCode.DownArrow) ){
    				GSYS.webViewPageDown();
    			}
    			break;
    		case 3:
    			if( (app.joyTrg&_KEY_DIR_SOFT1) != 0 ){
    				GSYS.webViewExit();
    				adr = 1;
    				web_view_ctrl_pha = 0;
    			}
    			break;
    	}
    	return adr;
	}
	private void web_view_ctrl_draw(GameLib app){
		int x,y,w,h;
		int up;
		int uv;
		int m;
		
		m = 10;
		w = web_view_window_w+(m*2);
		h = web_view_window_h+(m*2);
		x = web_view_window_x-m;
		y = web_view_window_y-m;
		// A translucent dark cover, 10 pixels bigger than the window on each side, is drawn in
		// every phase.
		fillRectRGB(x,y,w,h, unchecked((int)0x99000000), 0, 1); 	//半透明でフタする
    	switch( web_view_ctrl_pha ){
    		case 1:
    		case 2:
    			break;
    		case 3:
    			// m now becomes the vertical offset of the error text from the box centre.
    			m = KEY_DIR_0;
				w = web_view_window_w;
				h = web_view_window_h;
				x = web_view_window_x;
				y = web_view_window_y;
				__setColor(app,0xffffff);
				fillRect( x, y, w, h );
				__setColor(app,0x000000);
				if( japan ){
					drawStringCenter("通信できませんでした。通信状況をご確認ください。", 480, y+h/2-m );
				}
				else{
					drawStringCenter("Could not connect. Check network status.", 480, y+h/2-m );
				}
    			break;
    	}
	}
	/// <summary>
	/// Turns a game-space rectangle into device-pixel margins from each screen edge for the native
	/// view. Example: 1280x720 pixels and view_scale 1.125 give offsets 100 and 0. Then mx=80,
	/// my=40, mw=800, mh=480 give left 190, top 45, right 190 and bottom 135.
	/// </summary>
	private void web_view_req(string url, int mx,int my, int mw, int mh){
		int l,r,t,d;
		int ml,mr,mt,md;
		int up;
		int sw,sh;
		float tmp_f;
		float ofs_x,ofs_y;
		float sw2,sh2;
		float ww,wh;
		float px,py;
		sw = screen_width;
		sh = screen_height;
		sw2 = sw * view_scale;
		sh2 = sh * view_scale;
		sw2 = (float)(Math.Round(sw2));		// [SGS2 AFTER]
		sh2 = (float)(Math.Round(sh2));		// [SGS2 AFTER]
		ww = Glb.Wk.main_camear.pixelWidth;
		wh = Glb.Wk.main_camear.pixelHeight;
		ofs_x = ( ww - sw2 ) / 2;
		if( ofs_x < 0 ){
			ofs_x = 0;
		}
		ofs_y = ( wh - sh2 ) / 2;
		if( ofs_y < 0 ){
			ofs_y = 0;
		}
		px = (float)(Math.Round( mx * view_scale));	// [SGS2 AFTER]
		py = (float)(Math.Round( my * view_scale));	// [SGS2 AFTER]
		l = (int)(px + ofs_x);
		t = (int)(py + ofs_y);
		px = (float)(Math.Round((mx + mw) * view_scale));	// [SGS2 AFTER]
		py = (float)(Math.Round((my + mh) * view_scale));	// [SGS2 AFTER]
		r = (int)(ww - (px + ofs_x));
		d = (int)(wh - (py + ofs_y));
		// The drawing rectangle stays in game coordinates. Only x is shifted by screen_ofx.
		web_view_window_x = mx+(-screen_ofx);
		web_view_window_y = my;
		web_view_window_w = mw;
		web_view_window_h = mh;
		web_view_url = url;
		web_view_ml = l;
		web_view_mt = t;
		web_view_mr = r;
		web_view_md = d;
		// Phase 1 makes the next web_view_ctrl call open the view.
		web_view_ctrl_pha = 1;
	}
	private void web_view_exit(){
		GSYS.webViewExit();
	}
	private void web_view_pageUp(){
		GSYS.webViewPageUp();
	}
	private void web_view_pageDown(){
		GSYS.webViewPageDown();
	}
	private void analytics_item_init(){
		int i;
		// Clears all 61 slots and sets the used count to zero.
		for(i = 0;i < 61;i++){
    		analytics_item_req_idx[i] = -1;
    		analytics_item_req_val[i] = 0;
		}
  		analytics_item_cnt = 0;
	}
	private int analytics_item_send_idx_tbl_idx_get(int num){
		int i;
		int idx = -1;
		// The table must end with a row whose first column is -1. Returns the row matching num, or
		// -1.
		for(i = 0;analytics_item_send_idx_tbl[i][0] != -1;i++){
			if( analytics_item_send_idx_tbl[i][0] == num ){
				idx = i;
				break;
			}
		}
		return idx;
	}
	/// <summary>
	/// Table columns hold the key, a divisor and a target id. Keys with the same target id add into
	/// one slot. Once 61 slots are used, new ids are ignored. A divisor above 1 divides with
	/// integer division, so cnt 25 with divisor 10 adds 2.
	/// </summary>
	private void analytics_item_req(int num, int cnt){
		int i;
		int t_idx = analytics_item_send_idx_tbl_idx_get(num);
		if( t_idx != -1 ){
			int tbl_data = analytics_item_send_idx_tbl[t_idx][2];
			int div = analytics_item_send_idx_tbl[t_idx][1];
			if( tbl_data != -1 ){
				t_idx = -1;
				for(i = 0;i < analytics_item_cnt;i++){
					if( analytics_item_req_idx[i] == tbl_data){
						t_idx = i;
						break;
					}
				}
				if( t_idx == -1 ){
					t_idx = analytics_item_cnt;
					if( t_idx < 61 ){
		  				analytics_item_req_idx[t_idx] = tbl_data;
		  				analytics_item_req_val[t_idx] = 0;
		  				analytics_item_cnt++;
					}
				}
				if( t_idx < 61 ){
					if( div > 1 ){
						cnt /= div;
					}
	    			analytics_item_req_val[t_idx] += cnt;
				}
			}
		}
	}
}
