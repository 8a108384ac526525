/*
 * Adapts old-style drawing, sound, random-number and save-file calls onto Unity and the Velroren
 * sound driver. Most draw helpers first double positions when draw_pos_bai_flg is set (and cut
 * rectangles and sizes when draw_cut_bai_flg is set), then add shared_data.sys_2d_ofs_x/y, and
 * only then call the low-level routines such as fillRect_halfRGB, drawImage or drawString.
 * shared_data.alpha_mode is shared state that callers set around fillRectRGB to pick additive
 * blending. Sound and voice requests are gated on sys_save slots before reaching Velroren.SndDrv.
 * Save records are files named savedata{num} under mem_path, each tried up to five times.
 */
using UnityEngine;

public partial class gameSystem
{
	/*#####################################################################*/

	//****************************************
	//矩形描画
	//****************************************

	//半透明図形描画サポート（速度ダウン考慮）

	private void fillRectPolyAng(int x, int y,int z, int wh, int ht, int color, int flg,int ang)
	{
		// Draws an axis-aligned rectangle; z and ang are not used. It keeps the low 24 RGB bits of
		// color and ORs in an alpha byte. For example, flg 1 with color 0x12345678 gives
		// 0x80345678, so fillRectRGB reads alpha 0x80 with normal blending. Any flg other than 1
		// or 2 draws nothing.
		if(flg == 1)
		{
			fillRectRGB(x, y, wh, ht, (((color>>0)&0xff)&0xff)|((((color>>8)&0xff)&0xff)<<8)|
					(((color>>16)&0xff)&0xff)<<16| unchecked((int)0x80000000),0,1);
		}
		else if(flg == 2)
		{
			// Setting alpha_mode to 1 makes fillRectRGB use SPR_BLEND_ADD with alpha 0xff. It is
			// reset right after so later fills go back to normal blending.
			shared_data.alpha_mode=1;
			fillRectRGB(x, y, wh, ht,
				 (((color>>0)&0xff)&0xff)|((((color>>8)&0xff)&0xff)<<8)|
					(((color>>16)&0xff)&0xff)<<16| unchecked((int)0xff000000),0,1);
			shared_data.alpha_mode=0;
		}
	}

	private void drawPoly_col(int x, int y,int szx, int szy,int deg, int[]col,
			int col_cnt,int blend_mode)
	{
		// Only col[0] is read, and the shape is a plain rectangle of szx by szy. Blend modes 1 and
		// 2 match fillRectPolyAng's flg 1 and 2.
		if(blend_mode == 1)
		{
		    fillRectRGB(x, y,szx, szy, (((col[0]>>0)&0xff)&0xff)|((((col[0]>>8)&0xff)&0xff)<<8)|
			(((col[0]>>16)&0xff)&0xff)<<16| unchecked((int)0x80000000),0,1);

		}
		else if(blend_mode == 2)
		{
            shared_data.alpha_mode = 1;
            fillRectRGB(x, y,szx, szy,
             (((col[0]>>0)&0xff)&0xff)|((((col[0]>>8)&0xff)&0xff)<<8)|
                (((col[0]>>16)&0xff)&0xff)<<16| unchecked((int)0xff000000),0,1);
            shared_data.alpha_mode = 0;
		}
	}

	private void drawTriangle_col(int[] point, int point_cnt,int deg,int[]col,
            int col_cnt, int blend_mode)
	{
		int i = 0;
		int alpha = 100;
		int nBlendMode=Glb.Def.SPR_BLEND_NORMAL;
		// The doubling writes back into the caller's point array, because arrays are passed by
		// reference.
		if(draw_pos_bai_flg!=0){
			for(i = 0; i < point_cnt; i++)
				point[i]*=2;
		}

		// Mode 1 gives normal blending at alpha 0.5. Mode 2 gives additive blending at full alpha.
		// Any other mode gives normal blending, opaque.
		if(blend_mode == 1)
		{//半透明
			alpha = 50;
		}else if(blend_mode==2){//加算
			nBlendMode=Glb.Def.SPR_BLEND_ADD;
		}

		// col[0] is read as 0xRRGGBB, and only point[0..5] (three x,y pairs) are used, with the
		// same colour at each corner.
		Color col1 = new Color(((col[0]>>16)&0xff)/255.0f, ((col[0]>> 8)&0xff)/255.0f, ((col[0]>> 0)&0xff)/255.0f,alpha/100.0f);
		fillTriangle(point[0],point[1],point[2],point[3],point[4],point[5],nBlendMode,col1,col1,col1);
	}

	/// <summary>
	/// a is ignored, and each channel is masked to 8 bits. For example, r=0x1FF, g=0, b=0x10 packs
	/// to 0xFF0010.
	/// </summary>
	private void setColor(int r,int g,int b,int a){
		setColor(((r&0xff)<<16)|((g&0xff)<<8)|(b&0xff));
	}

	//********************
	//システム情報
	//********************

	public long currentTimeMillis(){
		// realtimeSinceStartup is float seconds since the app started, so 2.5 s becomes 2500.
		return (long)(Time.realtimeSinceStartup*1000.0f);
	}

	//********************
	//フォント
	//********************

	private int setFont(int fno,int size) {
		// fno is ignored, and last_font_size remembers a size. Trace: with last -1, a call with 24
		// stores last=24 and sets 24. A call with 16 sets 16 and leaves last at 24. A call with -1
		// takes size=24, clears last and then stores 24 again, so the font goes back to 24. -2
		// only reads last back without changing anything. A last of -2 is cleared to -1 by the
		// next call.
		if(size == -2)
		{
			size = last_font_size;
			return size;
		}
		if(size == -1)
		{
			size =last_font_size;
			last_font_size= -1;

		}

		if(last_font_size == -1)
		{
			last_font_size= size;
		}
		else if(last_font_size == -2)
		{
			last_font_size= -1;
		}

		// Reached only when -1 was passed while nothing was remembered. In that case no font is
		// set.
		if(size == -1)
		{
			return -1;
		}

		set_font_type2(size);
		return size;

	}

	//システムキー
	private void _setSoftLabel(GameLib app,int mode,string msg) {
		int i;
		int sftLbl_max = 41;
		// Mode 0 fills slot 0 and any other mode fills slot 1. The label is stored, then matched
		// by string content against the first 41 table entries, Japanese or English by japan. The
		// first match's index goes into c_menu_return. With no match, the old c_menu_return value
		// stays.
		if(mode == 0)
		{
			app.soft_label[0]= msg;
			for(i = 0; i < sftLbl_max; i++)
			{
				if(japan)
				{
					if(msg == sftKeyTbl[i])
					{
						app.c_menu_return[0]= (sbyte)i;
						break;
					}
				}
				else
				{
					if(msg == e_sftKeyTbl[i])
					{
						app.c_menu_return[0] = (sbyte)i;
						break;
					}
				}
			}
		}
		else
		{
			app.soft_label[1]=msg;
			for(i = 0; i < sftLbl_max; i++)
			{
				if(japan)
				{
					if(msg == sftKeyTbl[i])
					{
						app.c_menu_return[1] = (sbyte)i;
						break;
					}
				}
				else
				{
					if(msg == e_sftKeyTbl[i])
					{
						app.c_menu_return[1] = (sbyte)i;
						break;
					}
				}
			}
		}

	}


	/*#####################################################################*/

	//****************************************
	//サウンド（ＳＥ/ＭＩＤＩ兼用）
	//****************************************
	private void snd_req_sub(GameLib app,int no,int ch) {
		int snd_on=2;
		// BGM uses sys_save[2] as its on/off slot, and every other channel uses
		// sys_save[KEY_DIR_14].
		if(ch != Velroren.AudioTable.CH_BGM)
		{
			snd_on=KEY_DIR_14;
		}

		// sys_save[KEY_DIR_8] must be zero as well, or nothing is requested.
		if(app.sys_save[snd_on]!=0 && app.sys_save[KEY_DIR_8] == 0){
			Velroren.SndDrv.se_req(no,ch);
		}
	}

	//矩形塗りつぶし
	public void fillRectRGB(int sx, int sy,int szx, int szy, int col,int pri,int buff_mode) {
		//画面のサイズ変更時に、アカンやつ
		if(sx == 0 && sy == 0 && szx == 960 && szy == 640)
		{
			// A full 960x640 fill at the origin is stretched to cover the real screen when there
			// is a screen offset. For example, screen_ofx 40 makes it start at x=-40 with width
			// screen_width. This happens before doubling and before the 2D offset is added.
			if(screen_ofx != 0)
			{
				sx = -screen_ofx;
				szx = screen_width;
			}
			if(screen_ofy != 0)
			{
				sy = -screen_ofy;
				szy = screen_height;
			}
		}
		if(draw_pos_bai_flg!=0){
			sx *= 2;sy*=2;szx*=2;szy*=2;
		}
		sx+=shared_data.sys_2d_ofs_x;sy+=shared_data.sys_2d_ofs_y;
		// col is 0xAARRGGBB, and >> binds tighter than &, so the alpha byte is (col>>24)&0xff. pri
		// and buff_mode are not used.
		if(shared_data.alpha_mode == 1) {
			//加算描画
			fillRect_halfRGB(sx, sy, szx, szy, col & 0xffffff, col>>24 & 0xff, Glb.Def.SPR_BLEND_ADD);
		}else{
			//通常
			fillRect_halfRGB(sx, sy, szx, szy, col & 0xffffff, col>>24 & 0xff, Glb.Def.SPR_BLEND_NORMAL);
		}
	}

	//グラデーション矩形
	private void fillRectGradationRGB(int sx, int sy,int szx, int szy, int rgb0, int rgb1, int alpha0, int alpha1, int vec) {
		// Uses the same doubling, offset and alpha_mode blend choice as fillRectRGB, but there is
		// no full-screen widening. vec is passed straight to fill_gradation.
		if(draw_pos_bai_flg!=0){
			sx *= 2;sy*=2;szx*=2;szy*=2;
		}
		sx+=shared_data.sys_2d_ofs_x;sy+=shared_data.sys_2d_ofs_y;
		if(shared_data.alpha_mode == 1) {
			//加算描画
			fill_gradation(sx, sy, szx, szy, rgb0,rgb1,alpha0,alpha1, Glb.Def.SPR_BLEND_ADD,vec);
		}else{
			//通常
			fill_gradation(sx, sy, szx, szy, rgb0,rgb1,alpha0,alpha1, Glb.Def.SPR_BLEND_NORMAL,vec);
		}


	}

	private void java_string_field_get(string field_name,int static_flg,string data) {
	}

	/* ＳＯＵＮＤ */
	private void snd_stop(GameLib app,int ch) {
		Velroren.SndDrv.se_stop(ch);
	}

	//******************************
	//ＢＧＭ
	//******************************
	private void bgm_req(GameLib app,int no) {
		// Uses the same sys_save[2] gate as BGM in snd_req_sub.
		if(app.sys_save[2]!=0 && app.sys_save[KEY_DIR_8] == 0){
			Velroren.SndDrv.bgm_req(no);
		}
		// bgm_no is recorded even when playback was skipped. bgm_stop resets it to -1.
		shared_data.bgm_no=no;
	}

	//******************************
	//ボイス
	//******************************
	private void voi_stop(GameLib app) {
		Velroren.SndDrv.voice_stop();
	}

	private void voice_req(int no) {
		if(gameLibWork.sys_save[KEY_DIR_15]!=0 && gameLibWork.sys_save[KEY_DIR_8] == 0){
			// Numbers at or above SeMax are set into the sample table and transferred before
			// voice_req. Lower numbers are requested directly.
			if(no >= Glb.Def.SeMax){
				Velroren.SndDrv.voi_table_set(Glb.GTbl.sample_table,no,1);
				Velroren.SndDrv.voi_trans();
			}
			Velroren.SndDrv.voice_req(no);
		}
	}


	private void voice_req_trans(string name,int no) {
		AssetBundle assetBundle=null;
		if(gameLibWork.sys_save[KEY_DIR_15]!=0 && gameLibWork.sys_save[KEY_DIR_8] == 0){
			Velroren.SndDrv.voice_stop();
			if(name=="evoi") {
				string path;
				// The bundle file is chosen by hundreds: no=245 gives "data15.bin" and resource
				// "evoi245". The bundle is looked up under sdcard_path when storage_mode is 1,
				// otherwise under mem_path.
				string sPath=string.Format("{0}{1:D2}.bin","data",13+no/100);
				string resName = string.Format("evoi{0:D3}", no);
				if (storage_mode == 1)
				{
					path = sdcard_path;
				}
				else
				{
					path =mem_path;
				}
				//まずはAssetBundleから検索
				if(System.IO.File.Exists(path+sPath)){
					assetBundle = AssetBundle.CreateFromFile(path + sPath);
				}
				// voice_data is cleared first, and load exceptions are swallowed. A failed load
				// therefore leaves voice_data null before voice_req(-1).
				try
				{
					Velroren.SndDrv.voice_data = null;
					GSYS.res_unload_req_flg = 1;
					if (assetBundle != null)
					{
						Velroren.SndDrv.voice_data = assetBundle.Load(resName) as AudioClip;
					}
					else
					{
						Velroren.SndDrv.voice_data = Resources.Load(resName) as AudioClip;
					}
				}
				catch(System.Exception){
					
				}
				if (assetBundle != null)
				{
					// Unload(false) frees the bundle but keeps objects already loaded from it, so
					// the clip in voice_data stays usable.
					assetBundle.Unload(false);
				}

				Velroren.SndDrv.voice_req(-1);
			}
			else
			{
				// Any other name is formatted as name, an underscore and three digits, so no=7
				// gives "_007". The voice is then requested with -2 rather than -1.
				Velroren.SndDrv.voi_trans_name(string.Format("{0}_{1:D3}",name,no));
				Velroren.SndDrv.voice_req(-2);
			}
		}
	}

	private void voice_play_chk() {
		if(gameLibWork.sys_save[KEY_DIR_15]!=0 && gameLibWork.sys_save[KEY_DIR_8] == 0){
			Velroren.SndDrv.voice_play_chk();
		}
	}

	private int boss_voi_tbl_idx_get(int boss_idx)
    {
        int i;
        int ret = -1;
        // boss_voi_tbl_idx is read as flat (key, value) pairs. The value of the first pair whose
        // key equals boss_idx is returned, or -1 if no key matches. An odd trailing element is
        // never read.
        for (i = 0; i < boss_voi_tbl_idx.Length/2;i++)
        {
            if (boss_voi_tbl_idx[i * 2] == boss_idx)
            {
                ret = boss_voi_tbl_idx[i * 2 + 1];
                break;
            }
        }

        return ret;
    }

	//************************
	//ボイス関係
	//************************
	//バトル開始ボイス

	private void btl_voi_data_set(GameLib app,int btl_no) {
		// Both boss fields are reset before the gate, so when voices are off they stay at -1 and
		// false.
		app.btl_voi_boss_idx= -1;
		//ボスフラグだけは見ちゃう
		app.btl_in_boss_voi_flg=false;
		if(app.sys_save[KEY_DIR_15]!=0 && app.sys_save[KEY_DIR_8] == 0){

			//ここにボスか否かの。
			app.btl_voi_road_idx++;
			// btl_voi_road_idx cycles 0,1,2, while btl_voi_road_idx2 cycles 0 to 3 because its
			// test is > rather than >=.
			if(app.btl_voi_road_idx>=3)app.btl_voi_road_idx=0;

			app.btl_voi_road_idx2++;
			if(app.btl_voi_road_idx2>3)app.btl_voi_road_idx2=0;

			//以下ボスのボイスチェック
			app.btl_in_boss_voi_flg=true;

			// Each listed btl_no picks a fixed boss index 0 to 7, a column of row 0 of
			// btl_voi_start_tbl, and a start-movie wait. Battles 87, 88 and 96 share index 3.
			if(btl_no == 80)
			{//セネヴァ
				app.btl_voi_boss_idx= 0;
				app.btl_in_voi_idx=(short)(KEY_DIR_24+btl_voi_start_tbl[0,16]);
				app.btl_start_mov_wait=10;
			}
			else if(btl_no == 82)
			{//ジン
				app.btl_voi_boss_idx= 1;
				app.btl_in_voi_idx=(short)(KEY_DIR_24+btl_voi_start_tbl[0,14]);
				app.btl_start_mov_wait=10;

			}
			else if(btl_no == 85)
			{//ダグラス
				app.btl_voi_boss_idx= 2;
				app.btl_in_voi_idx=(short)(KEY_DIR_24+btl_voi_start_tbl[0,18]);
				app.btl_start_mov_wait=KEY_DIR_8;
			}
			else if(btl_no == 87 || btl_no == 88
					||btl_no == 96)
			{//ジオグリフ
				app.btl_voi_boss_idx= 3;
				app.btl_in_voi_idx=(short)(KEY_DIR_24+btl_voi_start_tbl[0,10]);
				app.btl_start_mov_wait=KEY_DIR_8;
			}
			else if(btl_no == 97)
			{//火エト
				app.btl_voi_boss_idx= 4;
				app.btl_in_voi_idx=(short)(KEY_DIR_24+btl_voi_start_tbl[0,KEY_DIR_16]);
				app.btl_start_mov_wait=KEY_DIR_18;
			}
			else if(btl_no == 98)
			{//風エト
				app.btl_voi_boss_idx= 5;
				app.btl_in_voi_idx=(short)(KEY_DIR_24+btl_voi_start_tbl[0,KEY_DIR_0]);
				app.btl_start_mov_wait=KEY_DIR_18;
			}
			else if(btl_no == 99)
			{//ソニア
				app.btl_voi_boss_idx= 6;
				app.btl_in_voi_idx=(short)(KEY_DIR_24+btl_voi_start_tbl[0,KEY_DIR_10]);
				app.btl_start_mov_wait=10;
			}
			else if(btl_no == 102)
			{//ガラドナ２
				app.btl_voi_boss_idx= 7;
				app.btl_in_voi_idx=(short)(KEY_DIR_24+btl_voi_start_tbl[0,KEY_DIR_8]);
				app.btl_start_mov_wait=KEY_DIR_8;
			}
			else
			{
				// For other battles, a random party member (0 to btl_ply_max-1) is read from
				// scr_hensu[269+…]. Row 0 then holds (start, count) pairs per character. With
				// start 4 and count 3, the voice is KEY_DIR_24 plus 4, 5 or 6. btl_ply_max and the
				// count must be nonzero for the % to work.
				int chr=app.scr_hensu[269+srnd(app)%app.btl_ply_max];
				app.btl_in_voi_idx=(short)(KEY_DIR_24+btl_voi_start_tbl[0,chr*2]+srnd(app)%btl_voi_start_tbl[0,chr*2+1]);
				app.btl_in_boss_voi_flg=false;
			}
			// Only sets the table entry. Unlike btl_voi_data_set2, no voi_trans follows here.
			Velroren.SndDrv.voi_table_set(Glb.GTbl.sample_table,app.btl_in_voi_idx, 1);

		}
	}

	/*
     * 設定と別に追加。
     */
	private void btl_voi_data_set2(GameLib app,int voi_no) {

		if(app.sys_save[KEY_DIR_15]!=0 && app.sys_save[KEY_DIR_8] == 0){
			Velroren.SndDrv.voi_table_set(Glb.GTbl.sample_table,voi_no,1);
			Velroren.SndDrv.voi_trans();
		}
	}
	//ボイスの設定をすべて削除
	private void btl_voi_all_release() {
		// Releases every slot from SeMax up to SeMax2-1, then flags a resource unload.
		for(int i=Glb.Def.SeMax;i<Glb.Def.SeMax2;i++){
			Velroren.SndDrv.snd_dat_release(i);
		}
		GSYS.res_unload_req_flg=1;
	}
	private bool voice_isplay() {
		return Velroren.SndDrv.voice_isplaying();
	}

	//********************
	//文字列描画
	//********************

	private void _drawString(string str,int x,int y) {
		if(draw_pos_bai_flg!=0){
			x*=2;y*=2;
		}
		x+=shared_data.sys_2d_ofs_x;y+=shared_data.sys_2d_ofs_y;
		drawString(str,x,y);
	}
	private void drawStringCenter(string str,int x,int y){
		if(draw_pos_bai_flg!=0){
			x*=2;y*=2;
		}
		x+=shared_data.sys_2d_ofs_x;y+=shared_data.sys_2d_ofs_y;
		_drawStringCenter(str,x,y);
	}
	private void str_canvas_flush(){}


	//===========================================
	//乱数
	//===========================================

	private int srnd(GameLib app) {
		// Xorshift-style generator whose four state words live on app, so every caller advances
		// the same sequence. The result is masked to 0 to 2^31-1.
		long t=(app.srnd_x^(app.srnd_x<<11));
		app.srnd_x=app.srnd_y;
		app.srnd_y=app.srnd_z;
		app.srnd_z=app.srnd_w;
		app.srnd_w=((app.srnd_w)^(app.srnd_w>>19))^(t^(t>>8));
		return (int)(app.srnd_w&0x7fffffffL);
	}


	//============================================
	//	システム
	//============================================

	private void bgm_stop(GameLib app) {
		// BGM is stopped through se_stop on the BGM channel.
		Velroren.SndDrv.se_stop(Velroren.AudioTable.CH_BGM);
		shared_data.bgm_no=-1;
	}


	/*#####################################################################*/

	//****************************************
	//フォント画像
	//****************************************

	private int get_str_width(string str){
		int w=str_getWidth(str);
		return w;
	}

	/*#####################################################################*/

	//****************************************
	//数学！
	//****************************************

	private int get_sqrt(GameLib app,long r) {
		return get_sqrt(r);
	}


	/*#####################################################################*/

	//****************************************
	//データ操作
	//****************************************
	private void data_move_byte2byte(sbyte[] dbuf,sbyte[] sbuf,int dofs, int sofs, int size) {
		int dd=dofs;
		for(int i = sofs;i < sofs+size; i++)
			dbuf[dd++]=sbuf[i];
	}

	private void data_move_short2byte(sbyte[] bbuf,short[] sbuf,int bofs, int sofs, int size) {
		int dd=bofs;
		int sofs2=(sofs);
		// Writes 2*size bytes little-endian, low byte first. For example, 0x1234 becomes 0x34 then
		// 0x12.
		for(int i=0;i<size;i++){
			bbuf[dd++]=(sbyte)((sbuf[i+sofs2]&0xff));
			bbuf[dd++]=(sbyte)(((sbuf[i+sofs2]>>8)&0xff));
		}
	}

	private void data_move_byte2short(short[] sbuf,sbyte[] bbuf,int sofs,int bofs, int size) {
		int d2=bofs;
		// C# evaluates left to right, so the first d2++ is the low byte. Bytes 0x34, 0x12 give
		// 0x1234. The & 0xff stops sbyte sign extension, and values of 0x8000 and up come out
		// negative.
		for(int i = sofs;i < sofs+size; i++)
			sbuf[i]=(short)(((bbuf[d2++]&0xff))+(((bbuf[d2++]&0xff))<<8));
	}




	//=================================================
	//セーブ
	//=================================================

	/*
	 * buff		セーブデータ配列
	 * num		データ番号
	 * len		データ長
	 * return	データ長		(== -1 の時、エラー)
	 */

	private int setRecord(GameLib app,int num,sbyte[] data,int len) {
		System.IO.FileStream rs=null;
		byte[] tmp=new byte[len];
		System.Buffer.BlockCopy(data,0,tmp,0,len);
		int i;
		// Up to five attempts. A failure in Write or in Close counts as an error and repeats the
		// whole write.
		for(i=0;i<5;i++){
			int isErr=0;
			string savedata_name=string.Format("savedata{0}",num);
			try{
				rs=new System.IO.FileStream(mem_path+savedata_name, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
				rs.Write(tmp, 0, len);
			}catch(System.Exception){
				isErr=1;
			}finally{
				try{
					if(rs!=null){
						rs.Close();
						rs.Dispose();
					}
				}catch(System.Exception){
					isErr=1;
				}
			}
			if(isErr==0)break;
		}
		// After five failed attempts i is 5, so -1 is returned. Otherwise len is returned.
		if(i>=5)return -1;
		return len;
	}

	private int getRecord(GameLib app,int num, sbyte[] data,int len) {
		System.IO.FileStream rs=null;
		byte[] tmp=null;
		int k;
		int i;
		int l,ss;
		for(i=0;i<5;i++){
			int isErr=0;
			string savedata_name=string.Format("savedata{0}",num);
			try{
				rs=new System.IO.FileStream(mem_path+savedata_name, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				// The whole file is read. Read may return fewer bytes than asked, so the loop
				// keeps advancing k until ss is used up.
				ss=(int)rs.Length;
				if(tmp!=null)tmp=null;
				tmp=new byte[ss];
				k=0;
				while(ss>0){
					l=rs.Read(tmp,k,ss);
					k+=l;
					ss-=l;
				}
			}catch(System.Exception){
				isErr=1;
			}finally{
				if(rs!=null){
					rs.Close();
					rs.Dispose();
				}
			}
			if(isErr==0)break;
		}
		if(i>=5)return -1;	//エラー
		// Copies at most the file length. A 100-byte file read with len 200 returns 100. A missing
		// file fails all five opens and returns -1.
		if(len>tmp.Length)len=tmp.Length;
		System.Buffer.BlockCopy(tmp,0,data,0,len);
		return len;
	}


	//=================================================
	//　バーデータ取得
	//=================================================
	private int java_get_bar_data(GameLib app,int name, sbyte[] buff, int pack, int ofs) {
		return 0;	//直接アクセスしているのでなし
	}

	//pos_mode=0(座標無し),1（座標あり）
	private void drawAtPointMapBuff_Write_id(int tex_idx,int x,int y,int wx,int wy,int szx,int szy,int mode){
		if(draw_pos_bai_flg!=0){
			x*=2;y*=2;
		}
		if(draw_cut_bai_flg!=0){
			wx*=2;wy*=2;szx*=2;szy*=2;
		}
		// Mode 0 uses the doubled coordinates as they are. Any other mode adds both the 2D offset
		// and offwidth/offheight.
		if(mode!=0){
			x+=(shared_data.sys_2d_ofs_x+shared_data.offwidth);y+=(shared_data.sys_2d_ofs_y+shared_data.offheight);
		}
		if(tex_idx!=-1){
			Color col1=new Color(1,1,1,1);
			drawImage(tex_idx,x,y,wx,wy,szx,szy,1,1,0,0,0,col1,col1,col1,col1,
				0,0);
		}
	}

	/*#####################################################################*/

	//****************************************
	//画像管理
	//****************************************

	//指定番号のメモリを解放する
	private void Iimage_free(int num){
		// -1 marks an empty slot, so freeing twice does nothing. img_load_type 1 selects
		// deleteTexture2.
		if(shared_data.all_img[num]!=-1){
			if(img_load_type[num]==1)deleteTexture2(shared_data.all_img[num]);
			else deleteTexture(shared_data.all_img[num]);
			shared_data.all_img[num]=-1;
			img_load_type[num]=0;
			//リソースのアンロード
			GSYS.res_unload_req_flg=1;
		}


	}

	//矩形描画
	private void _drawRect(int x, int y,int sx,int sy){
		if(draw_pos_bai_flg!=0){
			x*=2;y*=2;sx*=2;sy*=2;
		}
		x+=shared_data.sys_2d_ofs_x;y+=shared_data.sys_2d_ofs_y;
		drawRect(x,y,sx,sy);
	}

	//*******************
	//フォント用メモリ確保

	private void spr_req_font_set(int no) {

	}

	private void set_tex_pofs(float _pofs){
		pofs=_pofs;
	}

	private void tex_req_start(int num){}
	private void tex_req_end(){}

	//ptnTbl=出力ポインタテーブル
	//ptnIdx= ptnTblから何個目の値が始まるか（０－５９９）
	//num イメージの個数
	//pal	パレットの切り替え
	private void java_image_ptn_set_sub(GameLib app,int name,int imgIdx,short[] ptnTbl,int ptnIdx,int num,int pal,int pat_cnt,int cen_flg){

	}

	private int java_image_set(sbyte[] buf,int imgIdx, int size){
		Iimage_free(imgIdx);

		// The slot is freed first so its old texture is released. img_load_type is left at 0, so a
		// later free uses deleteTexture.
		byte[] tmp=new byte[size];
		System.Buffer.BlockCopy(buf,0,tmp,0,size);
		shared_data.all_img[imgIdx]=makeTexture(imgIdx, tmp, 1);

		return shared_data.all_img[imgIdx];
	}

	private int Iget_image_width(int no){
		if(no!=-1){
			return tex_getWidth(no);
		}
		return 0;
	}
	private int Iget_image_height(int no){
		if(no!=-1){
			return tex_getHeight(no);
		}
		return 0;
	}

	//★★基本システム
	private void SprReq(int no,int x,int y,int cutx,int cuty,int sizex,int sizey,int cenx,int ceny,int zoomx,int zoomy,int turn,int pri,int flg){
		if(draw_pos_bai_flg!=0){
			x*=2;y*=2;
		}
		x+=shared_data.sys_2d_ofs_x;y+=shared_data.sys_2d_ofs_y;
		if(no!=-1){
			// cutx -1 means the whole texture. Its size is read here and is still doubled below
			// when draw_cut_bai_flg is set.
			if(cutx==-1){
				cutx=0;cuty=0;sizex=tex_getWidth(no);sizey=tex_getHeight(no);
			}
			if(draw_cut_bai_flg!=0){
				cutx*=2;cuty*=2;sizex*=2;sizey*=2;cenx*=2;ceny*=2;
			}
			Color col1=new Color(1,1,1,1);
			// Zoom is a percentage, so 100 gives 1.0 and 50 gives 0.5. Rotation and pivot are
			// passed as 0.
			drawImage(no,x,y,cutx,cuty,sizex,sizey,zoomx/100.0f,zoomy/100.0f,0,0,0,
				col1,col1,col1,col1,
				0,shared_data.sprite_hanten_flg);

		}
	}

	private void SprReqSub(int no,int x,int y,int cutx,int cuty,int sizex,int sizey,int cenx,int ceny,int zoomx,int zoomy,int turn,int pri,int flg,int alpha,int rgb_alpha) {
		if(draw_pos_bai_flg!=0){
			x*=2;y*=2;
		}
		x+=shared_data.sys_2d_ofs_x;y+=shared_data.sys_2d_ofs_y;

		if(no!=-1){
			if(cutx==-1){
				cutx=0;cuty=0;sizex=tex_getWidth(no);sizey=tex_getHeight(no);
			}
			if(draw_cut_bai_flg!=0){
				cutx*=2;cuty*=2;sizex*=2;sizey*=2;cenx*=2;ceny*=2;
			}
			Color col1;
			float f1=1.0f;
			float f2=1.0f,f3,f4;
			f4=f3=f2;
			// rgb_alpha darkens all three channels by the same percentage, so 50 gives a 0.5 grey
			// tint. alpha sets the colour's alpha.
			if(rgb_alpha!=100){
				f2=rgb_alpha/100.0f;f3=f2;f4=f2;
			}

			if(alpha!=100){
				f1=alpha/100.0f;
			}
			// flg 4096 is sent to drawImage as 0x10. flg 8192 forces a 0.3 tint over rgb_alpha and
			// is passed on unchanged. Every other flg becomes 0.
			if(flg==4096){
				flg=0x10;	//not use danger
			}else if(flg == 8192){
				f2=0.3f;f3=f2;f4=f2;
			}else{
				flg=0;
			}
			col1=new Color(f4,f3,f2,f1);

			drawImage(no,x,y,cutx,cuty,sizex,sizey,zoomx/100.0f,zoomy/100.0f,turn,sizex/2,sizey/2,
				col1,col1,col1,col1,
				flg,shared_data.sprite_hanten_flg);

		}
	}

	private void SprReqSubF(int no,int x,int y,int cutx,int cuty,int sizex,int sizey,int cenx,int ceny,float zoomx,float zoomy,int turn,int pri,int flg,int alpha,int rgb_alpha) {
		if(draw_pos_bai_flg!=0){
			x*=2;y*=2;
		}
		x+=shared_data.sys_2d_ofs_x;y+=shared_data.sys_2d_ofs_y;

		if(no!=-1){
			if(cutx==-1){
				cutx=0;cuty=0;sizex=tex_getWidth(no);sizey=tex_getHeight(no);
			}
			if(draw_cut_bai_flg!=0){
				cutx*=2;cuty*=2;sizex*=2;sizey*=2;cenx*=2;ceny*=2;
			}
			Color col1;
			float f1=1.0f;
			float f2=1.0f,f3,f4;
			f4=f3=f2;
			if(rgb_alpha!=100){
				f2=rgb_alpha/100.0f;f3=f2;f4=f2;
			}

			// Because of the else, the flg mapping runs only when alpha is 100. Otherwise flg goes
			// to drawImage as given.
			if(alpha!=100){
				f1=alpha/100.0f;
			}else
			if(flg==4096){
				flg=0x10;	//not use danger
			}else if(flg == 8192){
				f2=0.3f;f3=f2;f4=f2;
			}else{
				flg=0;
			}
			col1=new Color(f4,f3,f2,f1);

			// Unlike SprReqSub, zoomx and zoomy are used directly as scale factors (1.0 is normal
			// size). Rotation pivots on the sprite's centre.
			drawImage(no,x,y,cutx,cuty,sizex,sizey,zoomx,zoomy,turn,sizex/2,sizey/2,
				col1,col1,col1,col1,
				flg,shared_data.sprite_hanten_flg);

		}
	}

	private void SprReqSubRGB(int no,int x,int y,int cutx,int cuty,int sizex,int sizey,int cenx,int ceny,float zoomx,float zoomy,int turn,int pri,int flg,int alpha,int rgb) {
		if(draw_pos_bai_flg!=0){
			x*=2;y*=2;
		}
		x+=shared_data.sys_2d_ofs_x;y+=shared_data.sys_2d_ofs_y;

		if(no!=-1){
			if(cutx==-1){
				cutx=0;cuty=0;sizex=tex_getWidth(no);sizey=tex_getHeight(no);
			}
			if(draw_cut_bai_flg!=0){
				cutx*=2;cuty*=2;sizex*=2;sizey*=2;cenx*=2;ceny*=2;
			}
			Color col1;
			float f1=1.0f;
			// rgb is 0xRRGGBB and becomes the tint. As in SprReqSubF, flg is remapped only when
			// alpha is 100, with no 8192 case.
			float f2=(((rgb>>16)&0xff)/255.0f);
			float f3=(((rgb>>8)&0xff)/255.0f);
			float f4=(((rgb>>0)&0xff)/255.0f);

			if(alpha!=100){
				f1=alpha/100.0f;
			}else
			if(flg==4096){
				flg=0x10;	//not use danger
			}else{
				flg=0;
			}
			col1=new Color(f2,f3,f4,f1);

			drawImage(no,x,y,cutx,cuty,sizex,sizey,zoomx,zoomy,turn,sizex/2,sizey/2,
				col1,col1,col1,col1,
				flg,shared_data.sprite_hanten_flg);

		}
	}


	//サンドつきバージョン
	private void SprReqSubGrad(int no,int x,int y,int cutx,int cuty,int sizex,int sizey,int cenx,int ceny,int zoomx,int zoomy,int turn,int pri,int flg,int alpha,int alpha2,int rgb_alpha,int rgb_alpha2) {
		if(draw_pos_bai_flg!=0){
			x*=2;y*=2;
		}
		x+=shared_data.sys_2d_ofs_x;y+=shared_data.sys_2d_ofs_y;

		if(no!=-1){
			if(cutx==-1){
				cutx=0;cuty=0;sizex=tex_getWidth(no);sizey=tex_getHeight(no);
			}
			if(draw_cut_bai_flg!=0){
				cutx*=2;cuty*=2;sizex*=2;sizey*=2;cenx*=2;ceny*=2;
			}
			Color col1,col2;
			float f1=1.0f, f6=1.0f;
			float f2=1.0f,f3,f4,f7,f8,f9;
			f4=f3=f2;
			f9=f8=f7=f2;
			if(rgb_alpha!=100){
				f2=rgb_alpha/100.0f;f3=f2;f4=f2;
			}
			if(rgb_alpha2!=100){
				f7=rgb_alpha2/100.0f;f8=f7;f9=f7;
			}
			// alpha2 applies only when alpha is not 100. With alpha=100 and alpha2=0, both colours
			// stay fully opaque.
			if(alpha!=100){
				f1=alpha/100.0f;
				f6=alpha2/100.0f;
			}else
			if(flg==4096){
				flg=0x10;	//not use danger
			}else if(flg == 8192){
				f2=0.3f;f3=f2;f4=f2;
				f7=0.3f;f8=f7;f9=f7;
			}else{
				flg=0;
			}
			col1=new Color(f4,f3,f2,f1);
			col2=new Color(f9,f8,f7,f6);

			// The first two corner colours take col1 and the last two take col2, giving a gradient
			// across the sprite.
			drawImage(no,x,y,cutx,cuty,sizex,sizey,zoomx/100.0f,zoomy/100.0f,turn,sizex/2,sizey/2,
				col1,col1,col2,col2,
				flg,shared_data.sprite_hanten_flg);

		}
	}





	//画像フォント用、特殊番号指定バージョン（AND版は出来ない？）全体表示、多分番号は０スタート
	private void IdrawImageNumCut(int num,int x,int y,int px,int py,int sx,int sy){
		if(draw_pos_bai_flg!=0){
			x*=2;y*=2;
		}
		if(draw_cut_bai_flg!=0){
			px*=2;py*=2;sx*=2;sy*=2;
		}
		x+=shared_data.sys_2d_ofs_x;y+=shared_data.sys_2d_ofs_y;
		int rot=0;
		int mx,my;
		mx=my=0;
		// The low two bits of trans_mode choose 0, 90, 180 or 270 degrees. When rotating, the
		// pivot is the centre of the cut. num indexes all_img and is not a texture handle.
		rot=gameLibWork.trans_mode&3;
		if(rot!=0){
			rot*=90;
			mx=(int)(sx/2);my=(int)(sy/2);
		}
		if(shared_data.all_img[num]!=-1){
			Color col1=new Color(1,1,1,1);
			drawImage(shared_data.all_img[num],x,y,px,py,sx,sy,1,1,rot,mx,my,col1,col1,col1,col1,0,shared_data.sprite_hanten_flg);
		}
	}

	//グラフィックの画像ファイルの読み込みとパレット順序差し替え


	private void java_image_ptn_set_file(GameLib app,string file,int imgIdx,short[] ptnTbl,int ptnIdx,int pal,int cen_flg){
		int i,j,k,ll;
		int cut_cen=shared_data.cut_cen_idx;
		try{
		Iimage_free(imgIdx);
		byte[] tmp=sysFile.fread_buff(file,out ll);
		if(ll>0) {
			// Any pal other than 120 loads "set_" plus 9999+pal, so pal 1 gives "set_10000". Its
			// bytes overwrite tmp starting at offset 41 before the texture is made.
			if(pal!=120){
				j=9999+pal;
				byte[] s=sysFile.fread_buff(string.Format("set_{0:D3}",j),out ll);
				if(ll>0){
					for(i=0;i<ll;i++)tmp[41+i]=s[i];
				}
			}
			shared_data.all_img[imgIdx]=makeTexture(imgIdx, tmp, 1);
			if(shared_data.all_img[imgIdx]!=-1){
				// ptnTbl is copied into the pattern tables only when a texture was made and ptnIdx
				// is neither -1 nor 1164 or more. Each pattern writes imgIdx to all_idx[ptnIdx+n]
				// and four values to all_ptn starting at ptnIdx*4.
				if((ptnTbl!=null)&&(ptnIdx!=-1)&&(ptnIdx<1164)){
					int l2=ptnIdx;
					int l3=ptnIdx*4;
					int lll=ptnTbl.Length;
					for(k=0;k<lll;k++){
						// With cen_flg, ptnTbl comes in groups of six: four cut values, then two
						// centre values halved into efe_tex_center. That array is written from a
						// local copy of cut_cen_idx, which is not written back. Without cen_flg,
						// the groups are of four.
						if(cen_flg!=0){
							if((k%6)==0) {
								app.all_idx[l2++]= (sbyte)imgIdx;
							}
							if((k % 6) <4) {
								app.all_ptn[l3++]=ptnTbl[k];
							}else{
								shared_data.efe_tex_center[cut_cen++] = (short)(ptnTbl[k]/2);
							}
						}else{
							if(k%4==0){
								app.all_idx[l2++]=(sbyte)imgIdx;
							}
							app.all_ptn[l3++]=ptnTbl[k];
						}
					}
				}
				}
			}
		}catch(System.Exception){
		}
	}

}
