/*
 * Drives the battle scene's 3D party members and monsters. It loads their models and textures,
 * places and scales them, and frees and reloads those assets around battle. It schedules delayed
 * animation stops and times attack hit effects from animation progress. A party member's object
 * slot is read from app.scr_hensu[269+i], while monster n uses object slot 8+n and texture slot
 * 108+n. Two fixed-size request queues hold delayed stops, and they only advance when
 * obj_ani_end_set_chk and obj_ani_end_chk are called each tick. In battle, btl_fbx_tex_release
 * sets GSYS.btl_release_tex_flg, and btl_fbx_tex_reset reads that flag to choose between reloading
 * battle assets and rebuilding the base character models.
 */
using System;
using UnityEngine;

//--------------------------------------
//新作戦システム用
//--------------------------------------
public partial class gameSystem
{
	//--------------------------------------
	//戦闘戦闘ワープ
	//--------------------------------------
	void worp_pos_para_set(GameLib app ) {
		// Fills three entries of makParDat with the spawn X, spawn Y and facing of the character
		// at plyIdx, and makParCnt records that three entries are valid.
		app.makParCnt = 3;
		app.makParDat[0] = app.gchr_make_x[ app.plyIdx ];;						//Ｘ，Ｙ
		app.makParDat[1] = app.gchr_make_y[ app.plyIdx ];;						//Ｘ，Ｙ
		app.makParDat[2] = app.gchr_make_muki[ app.plyIdx ];;					//向き
	}

    //--------------------------------------
    //スクリーン範囲か否かを判定する
    //--------------------------------------
    bool chk_scr_area(GameLib app, int num, int x, int y, int ofs)
    {
        // Returns true when the box at (x,y) overlaps any active screen rectangle after that
        // rectangle is grown by ofs+60 on every side, so objects just off screen still count as
        // visible.
        int sx, sy;
        int x0, y0;         //スクリーン左上
        int w, h;           //スクリーン幅・高さ

        sx = app.gchr_atr_size_x[num];
        sy = app.gchr_atr_size_y[num];
        // A nonpositive width means no size is registered, so both axes fall back to 60; sy is
        // only replaced in that case.
        if (sx <= 0)
        {
            sx = 60;
            sy = 60;
        }
        // The bound is inclusive, so scr_hensu[290] = 1 checks screens 0 and 1.
        for (int a = 0; a <= app.scr_hensu[290]; a++)
        {
            x0 = app.v2_scr_x[a];
            y0 = app.v2_scr_y[a];
            w = app.v2_scr_put_dot_size_x[a];
            h = app.v2_scr_put_dot_size_y[a];
            // When zoomed, the rectangle is widened by half a screen on the left and 380 above,
            // then clamped to the scroll limits. Example: v2_scr_x = 500 and screen_width = 800
            // give x0 = 100 and w = original width + 800.
            if (layer_zoom[1] != 1 || zoom_normal_flg != 0)
            {
                x0 = app.v2_scr_x[a] - (screen_width / 2);
                y0 = app.v2_scr_y[a] - 380;
                w = app.v2_scr_put_dot_size_x[a] + screen_width;
                h = app.v2_scr_put_dot_size_y[a] + 640;
                if (x0 < app.scr_min_x) x0 = app.scr_min_x;
                if (y0 < app.scr_min_y) y0 = app.scr_min_y;
                if (x0+w > app.scr_max_x)  w=app.scr_max_x-x0;
                if (y0+h > app.scr_max_y)  h=app.scr_max_y-y0;
            }
            // Example with sx = 60, ofs = 0, x0 = 0: the test passes for x > -120 and x < w + 60.
            if ((x + sx) > (x0 - ofs - 60) && x < x0 + ofs + w + 60 && (y + sy) > (y0 - ofs - 60) && y < y0 + ofs + h + 60) return true;
        }
        // A last check against the main scroll view applies only when scr_flg[KEY_DIR_1] is set;
        // its right bound is measured from view_x while the other bounds use scr_x and scr_y.
        if (app.scr_flg[gameSystem.KEY_DIR_1] != 0 && (x + sx) > (app.scr_x - ofs - 60) && x < (app.view_x + ofs + app.scr_put_dot_size_x + 60) && (y + sy) > (app.scr_y - ofs - 60) && y < (app.scr_y + ofs + app.scr_put_dot_size_y + 60)) return true;
        return false;
    }

	//--------------------------------------
	//オブジェクトアニメーション登録（指定した時間後に停止
	//--------------------------------------
	void obj_ani_end_set2(GameLib app,int obj_idx,string ani_name,int wait)
	{
		// Takes the first free slot, marked by -1 in column 0, and stores the object index, the
		// tick count and the clip name; if every slot is taken, the request is dropped.
		for( int a=0; a<gameSystem.KEY_DIR_MOVE; a++ ) 
		{
			if( app.obj_ani_end_req_dat[a,0] == -1 )
			{
				app.obj_ani_end_req_dat[a,0] = obj_idx;
				app.obj_ani_end_req_dat[a,1] = wait;
				app.obj_ani_end_req_name[a] = ani_name;
				break;
			}
		}
	}
	//--------------------------------------
	//オブジェクトアニメーション登録（指定した時間後に停止
	//--------------------------------------
	void obj_ani_end_set_chk(GameLib app)
	{
		// Called once per tick: a slot with wait 2 counts to 1, then 0, and on the third call
		// stops the named clip and frees the slot.
		for( int a=0; a<gameSystem.KEY_DIR_MOVE; a++ ) 
		{
			if( app.obj_ani_end_req_dat[a,0] != -1 )
			{
				if( app.obj_ani_end_req_dat[a,1] == 0)
				{
					// The object may already be destroyed, so the stop is skipped but the slot is
					// still cleared.
					if( GSYS.cobj_data_obj[app.obj_ani_end_req_dat[a,0]] != null ) 
					{
						GSYS.cobj_data_obj[ app.obj_ani_end_req_dat[a,0] ].animation.Stop( app.obj_ani_end_req_name[a] );
					}
					app.obj_ani_end_req_dat[a,0] = -1;
					app.obj_ani_end_req_dat[a,1] = 0;
					app.obj_ani_end_req_name[a] = "\0";
				}else
				{
					app.obj_ani_end_req_dat[a,1]--;
				}
			}
		}
	}
	//--------------------------------------
	//キャラクターアニメーションチェンジ
	//--------------------------------------
	void chr_ani_chg_chk(GameLib app)
	{
		// For each living party member without flag bit 4 whose animation type is above zero,
		// queues a 3-tick stop for every listed animation number other than the current one, then
		// re-requests the current clip.
		int a,m,b,t;
		int[] ctbl = new int[]{ 1,gameSystem.KEY_DIR_1,gameSystem.KEY_DIR_10,gameSystem.KEY_DIR_SC_DN };
		for( a=0; a<app.btl_ply_max; a++ )
		{
			// Short-circuit evaluation means m is assigned only when the first two tests pass; m
			// is the member's object slot.
			if( (app.btl_chr_flg[a] & 4) == 0 && app.btl_chr_hp[a] > 0 && cobj_ani_type[m=(0+app.scr_hensu[269+a])] > 0 )
			{
				t = 0;
				for( b=0; b<4; b++ )
				{
					if( ctbl[b] != cobj_ani_type[0+m] )
					{
						// ctbl[b] differs from the current type here, so the overload's reset of
						// cobj_ani_type does not happen on this path.
						obj_ani_end_set( app,ctbl[b],0+m,3);
						t++;
					}
				}
				// The current clip is requested again with a 0.05 fade if any stop was queued or
				// if it has stopped playing.
				if( t != 0 || (GSYS.cobj_data_obj[0+m] != null && !GSYS.cobj_data_obj[0+m].animation.IsPlaying(anime_name_tbl[(int)cobj_ani_type[0+m]] )))
				{
					btl_obj_animation_req(0+m,anime_name_tbl[(int)cobj_ani_type[0+m]],0.05f,0);	
				}
			}
		}
	}
	//--------------------------------------
	//オブジェクトアニメーション登録（停止
	//--------------------------------------
	void obj_ani_end_set(GameLib app,int obj_idx,string ani_name)
	{
		// Stops at once; an empty object slot is ignored.
		if( GSYS.cobj_data_obj[obj_idx] != null ) GSYS.cobj_data_obj[obj_idx].animation.Stop( ani_name );
	}
	//--------------------------------------
	//キャラ影アニメーション停止可否
	//--------------------------------------
	void obj_ani_end_chk(GameLib app)
	{
		// Drains the numbered queue filled by obj_ani_end_set(app,no,obj_idx,wait): column 2
		// counts down each call, and at zero the clip anime_name_tbl[column 0] is stopped on
		// object column 1.
		for( int a=0; a<gameSystem.KEY_DIR_MOVE; a++ ) 
		{
			if( app.chr_ani_end_req[a,0] != -1 )
			{
				if( app.chr_ani_end_req[a,2] != 0 ) 
				{
					app.chr_ani_end_req[a,2]--;
				}else
				{
					obj_ani_end_set( app,(int)app.chr_ani_end_req[a,1],anime_name_tbl[(int)app.chr_ani_end_req[a,0]]);
					app.chr_ani_end_req[a,0] = -1;
					app.chr_ani_end_req[a,1] = app.chr_ani_end_req[a,2] = 0;
				}
			}
		}
	}
	//--------------------------------------
	//アニメーションリクエスト登録（指定した時間後に停止
	//--------------------------------------
	void obj_ani_end_set(GameLib app,int no,int obj_idx,int wait)
	{
		// The values are stored as sbyte, so no, obj_idx and wait must fit in -128..127.
		for( int a=0; a<gameSystem.KEY_DIR_MOVE; a++ ) 
		{
			if( app.chr_ani_end_req[a,0] == -1 )
			{
				app.chr_ani_end_req[a,0] = (sbyte)no;
				app.chr_ani_end_req[a,1] = (sbyte)obj_idx;
				app.chr_ani_end_req[a,2] = (sbyte)wait;
				// If the clip being scheduled is the object's current type, the type is cleared to
				// 0 so callers no longer treat it as active.
				if( cobj_ani_type[obj_idx] == no )
				{
					cobj_ani_type[obj_idx] = 0;
				}
				break;
			}
		}
	}
	//--------------------------------------
	//戦闘キャラクター：画像ロード
	//--------------------------------------
	void btl_chr_pos_reset(GameLib app,int idx,int mode,float ofsz,float sx,float sy,float sz)
	{
		// Applies translate, then rotate (mode 0 only), then scale from btl_chr_pos_dat row idx,
		// with ofsz added to Z.
		M_postTranslate2(0+app.scr_hensu[269+idx],app.btl_chr_pos_dat[idx,0],app.btl_chr_pos_dat[idx,1],app.btl_chr_pos_dat[idx,2]+ofsz);
		if( mode == 0 ) M_postRotate2(0+app.scr_hensu[269+idx],app.btl_chr_pos_dat[idx,3],app.btl_chr_pos_dat[idx,4],app.btl_chr_pos_dat[idx,5]);
		M_postScale(0+app.scr_hensu[269+idx],sx,sy,sz);
	}
	//--------------------------------------
	//ティザーフィールド：データローディング
	//--------------------------------------
	public void btl_fbx_tex_release( GameLib app ) 
	{
		// In battle, the city check below decides whether monster textures and shadow objects are
		// freed. The object in slot KEY_DIR_15 is dropped in either case, and the release flag is
		// set for btl_fbx_tex_reset. Outside battle, the first sys_save[KEY_DIR_31] character
		// objects are destroyed.
		int i;
		if( GSYS.game_btl_flg ) 
		{
			if( app.scr_hensu[317] != 98 && app.scr_hensu[317] != 102 ) {
				// Slots 108 to 113 are the textures that btl_mon_fbx_road loads as 108+no for
				// monsters 0 to 5.
				for( i=108; i<114; i++ ) 
				{
					if( tex_tbl[i] != null ) {
						Resources.UnloadAsset( tex_tbl[i] );
						tex_tbl[i] = null;
					}
				}
				
				for( i=114; i<122; i++ ) 
				{
					if( tex_tbl[i] != null ) {
						Resources.UnloadAsset( tex_tbl[i] );
						tex_tbl[i] = null;
					}
				}
				
				for( i=151; i<153; i++ ) 
				{
					if( tex_tbl[i] != null ) {
						Resources.UnloadAsset( tex_tbl[i] );
						tex_tbl[i] = null;
					}
				}
				if( !app.shadow_use_flg )
				{
					// The upper bound is inclusive. btl_fbx_tex_reset rebuilds shadow objects at
					// KEY_DIR_SC_UP plus the monster index, which falls in this range.
					for( i=KEY_DIR_SC_UP; i<=KEY_DIR_MOVE; i++ ) {
						if( GSYS.gobj3d_tbl[i] != null ) {
							GSYS.gobj3d_tbl[i] = null;
						}
						if( GSYS.cobj_data_obj[i] != null ) {
							GameObject.Destroy(GSYS.cobj_data_obj[i]);
							GSYS.cobj_data_obj[i] = null;
						}
						GSYS.keep_read_fbx_name[i] = "\0";
					}
				}
			}
			if( GSYS.gobj3d_tbl[KEY_DIR_15] != null ) {
				GSYS.gobj3d_tbl[KEY_DIR_15] = null;
			}
			if( GSYS.cobj_data_obj[KEY_DIR_15] != null ) {
				GameObject.Destroy(GSYS.cobj_data_obj[KEY_DIR_15]);
				GSYS.cobj_data_obj[KEY_DIR_15] = null;
			}
			GSYS.keep_read_fbx_name[KEY_DIR_15] = "\0";
			keep_read_tex_name_reset();
			GSYS.btl_release_tex_flg = true;
			GSYS.btl_release_tex_flg2 = false;
			GSYS.emy_tex_png_flg = false;
			// References are nulled first so UnloadUnusedAssets can reclaim the assets. The GC
			// runs twice around WaitForPendingFinalizers so objects freed by finalizers are
			// collected in the second pass.
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
		}else
		{
			// Outside battle, only the base character models and their motion names are cleared.
			for( i=0; i<app.sys_save[KEY_DIR_31]; i++ ) {
				if( GSYS.gobj3d_tbl[0+i] != null ) {
					GSYS.gobj3d_tbl[0+i] = null;
				}
				if( GSYS.cobj_data_obj[0+i] != null ) {
					GameObject.Destroy(GSYS.cobj_data_obj[0+i]);
					GSYS.cobj_data_obj[0+i] = null;
				}
				GSYS.keep_read_fbx_name[0+i] = "\0";
				GSYS.cobj_ply_motion_name[ 0+i ] = "\0";
				if( !app.shadow_use_flg ) 
				{
					GSYS.keep_read_fbx_name[ i ] = "\0";
				}
			}
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
		}
	}
	//--------------------------------------
	//ティザーフィールド：データローディング
	//--------------------------------------
	public void btl_fbx_tex_reset(GameLib app)
	{
		int i;
		// In reload mode, mode 1 of btl_chr_fbx_road only reapplies stored colours to the party,
		// since their models were not destroyed. Monster textures, shadows and the field map are
		// then rebuilt, and the flag is cleared so the reload runs once.
		if( GSYS.btl_release_tex_flg ) {
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			btl_chr_fbx_road(app,1);
			for( i=0; i<app.btl_ply_max; i++ ) {
				g3d_col_set_chr(app,i,app.btl_chr_col[i,0],app.btl_chr_col[i,1],app.btl_chr_col[i,2],app.btl_chr_alpha_now[i],0);
			}
			if( app.scr_hensu[317] != 98 && app.scr_hensu[317] != 102 ) {
				for( i=app.btl_ply_max; i<app.btl_chr_max; i++ ) 
				{
					// Passing pos -1 makes btl_mon_fbx_road skip the model read and placement and
					// reload only the texture.
					btl_mon_fbx_road(app,app.btl_chr_img_no[i],app.btl_chr_col_no[i],i-app.btl_ply_max,-1);	//パス指定無し＝テクスチャのみ
					if( !app.shadow_use_flg ) 
					{
						GSYS.fbx_data_read(gameSystem.KEY_DIR_SC_UP+i-app.btl_ply_max,"cha/S");					//キャラ影食い込み防止用
						GSYS.obj_parent_set( 8+(i-app.btl_ply_max),gameSystem.KEY_DIR_SC_UP+i-app.btl_ply_max,"shadow");		//親子登録
					}
					g3d_col_set_chr(app,i,app.btl_chr_col[i,0],app.btl_chr_col[i,1],app.btl_chr_col[i,2],app.btl_chr_alpha_now[i],0);
					// The range is inclusive of 999 and exclusive of 1005, so 1004 qualifies and
					// 1005 does not; these get an extra material in texture slot 113 and a colour
					// on character index btl_ply_max+5.
					if( app.btl_emy_no[i-app.btl_ply_max] >= 999 && app.btl_emy_no[i-app.btl_ply_max] < 1005 ) 
					{
						//牛種族[ 星１５：氷牛牛・星１６：燃牛牛・星１７：便牛牛・星１８：牛牛牛 ]
						set_material_sub(gameSystem.KEY_DIR_1, 113, "mon/mon18p" + app.btl_chr_col_no[i] + ".bytes", 0, 1, 1 );
						g3d_col_set_chr(app,app.btl_ply_max+5,app.btl_chr_col[i,0],app.btl_chr_col[i,1],app.btl_chr_col[i,2],app.btl_chr_alpha_now[i],0);
					}
				}
			}
			btl_map_png_set( app,app.keep_btl_field );
			GSYS.btl_release_tex_flg = false;
		}else
		{
			// Without a pending battle reload, every base character model is loaded from
			// "cha/cha0" plus its index, together with its material and shadow.
			for(i=0; i<app.sys_save[gameSystem.KEY_DIR_31]; i++ ) 
			{
				GSYS.fbx_data_read(0+i, "cha/cha0" + i );
				btl_chr_material_set(0+i);
				if( !app.shadow_use_flg ) 
				{
					GSYS.fbx_data_read(gameSystem.KEY_DIR_24+i, "cha/S");						//キャラ影食い込み防止用
					GSYS.obj_parent_set( 0+i,gameSystem.KEY_DIR_24+i,"shadow");		//親子登録
				}
			}
		}
	}
	//--------------------------------------
	//戦闘キャラクター：画像ロード
	//--------------------------------------
	void btl_chr_fbx_road(GameLib app,int mode) 
	{
		// Sets up the six party slots, skipping any slot whose object number is -1. Mode 0 does a
		// full setup: load, place, reset colour, set animation layers and start the idle clip. Any
		// other mode only reapplies stored colours.
		int i;
		for( i=0; i<6; i++ ) {
			if( app.scr_hensu[269+i] != -1 ) {
				short img = app.scr_hensu[269+i];
				int instanceId;
				int no = img;
				instanceId = img;
				// On a retry the model is already loaded, so only its rotation is reset.
				if( app.btl_retry_flg == 0 ) {
					if( mode == 0 ) {
						GSYS.fbx_data_read( 0+instanceId, "cha/cha0" + no );
						btl_chr_material_set( 0+instanceId);
					}
				}else {
					if( GSYS.cobj_data_obj[0+instanceId] != null ) {
						GSYS.cobj_data_obj[0+instanceId].transform.rotation = new Quaternion(0,0,0,0);
					}
				}
				//位置補正
				if( mode == 0 ) {
					// The depth offset is half of btl_chr_pos, so btl_chr_pos = 2 moves the model
					// 1.0 in Z; slot 5 gets no offset, and every slot is scaled to 0.7.
					if( i < 5 ) 
					{
						btl_chr_pos_reset(app,i,0,app.btl_chr_pos[i]*0.5f,0.7f,0.7f,0.7f);
					}else{
						btl_chr_pos_reset(app,i,0,0.0f,0.7f,0.7f,0.7f);
					}
				}
				if( mode == 0 ) 
				{
					g3d_col_set_chr(app,i,1.0f,1.0f,1.0f,1.0f,6);
					if( GSYS.cobj_data_obj[0+instanceId] != null ) {
						GSYS.cobj_data_obj[0+instanceId].animation.playAutomatically = false;
						GSYS.cobj_data_obj[0+instanceId].animation.Stop(anime_name_tbl[0] );
						// Gives each clip its layer from anime_layer_tbl so clips on different
						// layers can blend.
						for( int a=0; a<gameSystem.KEY_DIR_MOVE; a++ ) 
						{
							GSYS.cobj_data_obj[0+instanceId].animation[anime_name_tbl[a] ].layer = anime_layer_tbl[a];
						}
					}
					if( i >= 5 ) 
					{
                    	// Slot 5 culls its animation when no renderer is visible, while slots 0 to
                    	// 4 use AlwaysAnimate and keep animating off screen.
                    	g3d_del_req( GSYS.cobj_data_obj[0+instanceId] );
						GSYS.cobj_data_obj[0+instanceId].animation.cullingType = AnimationCullingType.BasedOnRenderers;
					}else
					{
						app.btl_chr_alpha_now[i] = 1.0f;
						if( app.btl_retry_flg != 0 ) 
						{
							// A retry sets type 1 and plays clip 1 directly; a first load goes
							// through btl_animation_req with no fade.
							cobj_ani_type[0+instanceId] = 1;
							if( GSYS.cobj_data_obj[0+instanceId] != null ) {
								GSYS.cobj_data_obj[0+instanceId].animation.Play(anime_name_tbl[1] );
								GSYS.cobj_data_obj[0+instanceId].animation.Stop(anime_name_tbl[gameSystem.KEY_DIR_3] );
							}
						}else
						{
							btl_animation_req(instanceId,1,0.0f,3);
						}
						GSYS.cobj_data_obj[0+instanceId].animation.cullingType = AnimationCullingType.AlwaysAnimate;
					}
				}else {
					g3d_col_set_chr(app,i,app.btl_chr_col[i,0],app.btl_chr_col[i,1],app.btl_chr_col[i,2],app.btl_chr_alpha_now[i],2);
				}
			}
		}
	}
	//--------------------------------------
	//戦闘キャラクター：画像ロード
	//--------------------------------------
	void btl_chr_fbx_road_idx(GameLib app,int mode,int idx,int read_mode) 
	{
		// Single-slot form of btl_chr_fbx_road. read_mode 1 skips loading, read_mode 0 skips
		// placement and animation setup, and any other value does both. This form also creates the
		// shadow object at KEY_DIR_24 plus the object slot.
		int i;
		i = idx;
		if( app.scr_hensu[269+i] != -1 ) {
			short img = app.scr_hensu[269+i];
			int instanceId;
			int no = img;
			instanceId = img;
			if( app.btl_retry_flg == 0 ) {
				if( read_mode != 1 )
				{
					if( mode == 0 ) {
						GSYS.fbx_data_read( 0+instanceId, "cha/cha0" + no );
					}
					// The material is applied even when mode is not 0 and no model is read.
					btl_chr_material_set( 0+instanceId);
					if( !app.shadow_use_flg ) 
					{
						if( mode == 0 )
						{
							GSYS.fbx_data_read(gameSystem.KEY_DIR_24+instanceId, "cha/S");						//キャラ影食い込み防止用
						}
						if( mode == 0 )
						{
							GSYS.obj_parent_set( 0+instanceId,gameSystem.KEY_DIR_24+instanceId,"shadow");		//親子登録
						}
					}
				}
			}else {
				if( GSYS.cobj_data_obj[0+instanceId] != null ) {
					GSYS.cobj_data_obj[0+instanceId].transform.rotation = new Quaternion(0,0,0,0);
				}
			}
			if( read_mode != 0 )
			{
				//位置補正
				if( mode == 0 ) {
					if( i < 5 ) 
					{
						btl_chr_pos_reset(app,i,0,app.btl_chr_pos[i]*0.5f,0.7f,0.7f,0.7f);
					}else{
						btl_chr_pos_reset(app,i,0,0.0f,0.7f,0.7f,0.7f);
					}
				}
				if( mode == 0 ) 
				{
					g3d_col_set_chr(app,i,1.0f,1.0f,1.0f,1.0f,6);
					if( GSYS.cobj_data_obj[0+instanceId] != null ) {
						GSYS.cobj_data_obj[0+instanceId].animation.playAutomatically = false;
						GSYS.cobj_data_obj[0+instanceId].animation.Stop(anime_name_tbl[0] );
						for( int a=0; a<gameSystem.KEY_DIR_MOVE; a++ ) 
						{
							GSYS.cobj_data_obj[0+instanceId].animation[anime_name_tbl[a] ].layer = anime_layer_tbl[a];
						}
					}
					if( i >= 5 ) 
					{
                    	g3d_del_req( GSYS.cobj_data_obj[0+instanceId] );
						GSYS.cobj_data_obj[0+instanceId].animation.cullingType = AnimationCullingType.BasedOnRenderers;
					}else
					{
						app.btl_chr_alpha_now[i] = 1.0f;
						if( app.btl_retry_flg != 0 ) 
						{
							cobj_ani_type[0+instanceId] = 1;
							if( GSYS.cobj_data_obj[0+instanceId] != null ) {
								GSYS.cobj_data_obj[0+instanceId].animation.Play(anime_name_tbl[1] );
								GSYS.cobj_data_obj[0+instanceId].animation.Stop(anime_name_tbl[gameSystem.KEY_DIR_3] );
							}
						}else
						{
							btl_animation_req(instanceId,1,0.0f,3);
						}
						GSYS.cobj_data_obj[0+instanceId].animation.cullingType = AnimationCullingType.AlwaysAnimate;
					}
				}else {
					g3d_col_set_chr(app,i,app.btl_chr_col[i,0],app.btl_chr_col[i,1],app.btl_chr_col[i,2],app.btl_chr_alpha_now[i],2);
				}
			}
		}
		// An unload request is raised even when the slot is empty.
		GSYS.res_unload_req_flg = 1;
	}
	//--------------------------------------
	//戦闘クリーチャー：画像ロード
	//--------------------------------------
	void btl_mon_fbx_road(GameLib app,int img_no,int col,int no,int pos) 
	{
		// Builds paths with two-digit numbers: img_no 7 and col 2 give "mon/mon07" and texture
		// "mon/mon07p2". Numbers from KEY_DIR_8 up map to "mon/boss" minus KEY_DIR_8. pos -1 loads
		// only the texture, pos 0 or above also loads and places the model, and values below -1
		// load the model without placing it.
		int read_pass = 0;
		{
			// read_pass 1 is used for texture-only reloads or when btl_release_tex_flg2 is set.
			if( pos == -1 || GSYS.btl_release_tex_flg2 )
			{
				read_pass = 1;
			}
			if( img_no < gameSystem.KEY_DIR_8 ) {
				if( pos != -1 )
				{
					GSYS.fbx_data_read(8+no, "mon/mon" + string.Format ("{0:D2}", img_no ) );
				}
				makeTexture_png_sub(8+no,108+no,"mon/mon" + string.Format ("{0:D2}", img_no )+"p"+col,0,1,read_pass );
			}else {
				if( pos != -1 )
				{
					GSYS.fbx_data_read(8+no, "mon/boss" + string.Format ("{0:D2}", img_no-gameSystem.KEY_DIR_8 ) );
				}
				if( app.scr_hensu[317] != 98 && app.scr_hensu[317] != 102 ) {			//市街地以外読み込み
					makeTexture_png_sub(8+no,108+no,"mon/boss" + string.Format ("{0:D2}", img_no-gameSystem.KEY_DIR_8 )+"p"+col,0,1,read_pass );
				}
			}
			if( pos >= 0 )
			{
				cobj_ani_type[0+8+no] = 1;
				// Monsters with bit 4096 set in this data column are raised 0.4 in Z above their
				// table position.
				if( (app.monster_dat_tbl[no][gameSystem.KEY_DIR_5] & 4096) != 0 ) 
				{
					M_postTranslate2( 0+8+no,emy_pos_get(app,no+app.btl_ply_max,pos,0),emy_pos_get(app,no+app.btl_ply_max,pos,1),emy_pos_get(app,no+app.btl_ply_max,pos,2)+0.4f);
				}else
				{
					M_postTranslate2( 0+8+no,emy_pos_get(app,no+app.btl_ply_max,pos,0),emy_pos_get(app,no+app.btl_ply_max,pos,1),emy_pos_get(app,no+app.btl_ply_max,pos,2));
				}
				M_postRotate2( 0+8+no,emy_pos_get(app,no+app.btl_ply_max,pos,3),emy_pos_get(app,no+app.btl_ply_max,pos,4),emy_pos_get(app,no+app.btl_ply_max,pos,5));
				// Columns 3 to 5 of emy_pos_get give rotation and btl_chr_scale gives the scale,
				// in the same translate-rotate-scale order as the party.
				M_postScale( 0+8+no, app.btl_chr_scale[no+app.btl_ply_max,0], app.btl_chr_scale[no+app.btl_ply_max,1], app.btl_chr_scale[no+app.btl_ply_max,2] );	//位置補正
				GSYS.cobj_data_obj[0+8+no].animation.cullingType = AnimationCullingType.AlwaysAnimate;
			}
		}
	}
	//--------------------------------------
	//オブジェクトサイズ測定
	//--------------------------------------
	void obj_size_set(GameLib app )
	{
		// Party sizes come from the first child renderer's world bounds. Monsters use
		// monster_b_box_size, which holds three entries per image number (img_no 4 uses entries 12
		// to 14), scaled by btl_chr_scale. A zero X entry means the renderer is measured instead.
		Renderer[] _childRenderers;
		for( int i=0; i<app.btl_chr_max; i++ ) 
		{
			if( i < app.btl_ply_max ) {
				_childRenderers = GSYS.cobj_data_obj[0+app.scr_hensu[269+i]].GetComponentsInChildren<Renderer>();
				// Only the first renderer is used, so the object needs at least one.
				app.btl_chr_obj_size[i] = _childRenderers[0].bounds.size;
			}else
			{
				if( monster_b_box_size[app.btl_chr_img_no[i]*3] == 0 )
				{
					_childRenderers = GSYS.cobj_data_obj[8+i-app.btl_ply_max].GetComponentsInChildren<Renderer>();
					app.btl_chr_obj_size[i] = _childRenderers[0].bounds.size;
				}else
				{
					app.btl_chr_obj_size[i].Set(monster_b_box_size[app.btl_chr_img_no[i]*3+0]*app.btl_chr_scale[i,0],monster_b_box_size[app.btl_chr_img_no[i]*3+1]*app.btl_chr_scale[i,1],monster_b_box_size[app.btl_chr_img_no[i]*3+2]*app.btl_chr_scale[i,2]);
				}
			}
		}
	}
	//--------------------------------------
	//モンスターアニメーション停止チェック
	//--------------------------------------
	void btl_emy_ani_ctrl(GameLib app,int emy_idx,int type) 
	{
		// Each time wait00 reaches its end while the type is 1, it is rewound to 0, and if wait01
		// is not playing, animation 2 is requested with a chance of KEY_DIR_3 in 100.
		if( GSYS.cobj_data_obj[8+emy_idx] != null ) {
			AnimationState key_state = GSYS.cobj_data_obj[8+emy_idx].animation["wait00"];
			if( cobj_ani_type[8+emy_idx] == 1 && key_state.time >= key_state.length) {
				key_state.time = 0;
				if( !GSYS.cobj_data_obj[8+emy_idx].animation.IsPlaying("wait01" ) && srnd(app)%100 < gameSystem.KEY_DIR_3 )
				{
					btl_emy_animation_req(emy_idx,2,0.1f,1 );
				}
			}
		}
	}
	//--------------------------------------
	//キャラクターアニメーション時間チェック
	//--------------------------------------
	float obj_ani_time_get(int obj_idx,string ani_name ) 
	{
		// Returns 0 when the object slot is empty.
		if( GSYS.cobj_data_obj[obj_idx] != null ) {
			AnimationState key_state = GSYS.cobj_data_obj[obj_idx].animation[ani_name];
			return key_state.time;
		}
		return 0;
	}
	//--------------------------------------
	//キャラクターアニメーション停止チェック
	//--------------------------------------
	void btl_chr_ani_ctrl(GameLib app,int cha) 
	{
		// Same loop as the monster version, but for a party object slot, requesting animation 3.
		if( GSYS.cobj_data_obj[0+cha] != null ) {
			AnimationState key_state = GSYS.cobj_data_obj[0+cha].animation["wait00"];
			if( cobj_ani_type[0+cha] == 1 && key_state.time >= key_state.length) {
				key_state.time = 0;
				if( !GSYS.cobj_data_obj[0+cha].animation.IsPlaying("wait01" ) && srnd(app)%100 < gameSystem.KEY_DIR_3 )
				{
					btl_animation_req(cha,3,0.1f,1);
				}
			}
		}
	}
	//--------------------------------------
	//敵味方攻撃演出
	//--------------------------------------
	void btl_atk_snd_flg_set(GameLib app,int idx) 
	{
		// Polls the clip anime_name_tbl[2] and latches two hit flags once each, with a sound for
		// object slot 0. Example: slot 0 in auto mode sets the second flag at 0.3/2 = 0.15 and the
		// main flag at 0.6/2 = 0.3.
		int cha;
		float gai = 1;
        float ani_tim;
		// Rows are indexed by object slot, so scr_hensu[269+idx] must be 0 to 5; a -1 in column 1
		// means no second hit.
		float[ , ] atk_para = new float[ , ]{ { 0.6f,0.3f },{ 0.33f,-1 },{ 0.33f,-1 },{ 0.33f,-1 },{ 0.33f,-1 },{ 0.33f,-1 } };			//キャラ攻撃演出
		if( app.btl_auto_flg ) 
		{
			gai = 2;		//オートなら動きを倍に
		}
		cha = app.scr_hensu[269+idx];
		ani_tim = obj_ani_time_get( 0+cha,anime_name_tbl[2]);
		// The _chk flag stops the effect from firing again until it is cleared.
		if( atk_para[cha,1] != -1 && app.atk_hit_draw_flg_chk2 == false && ani_tim >= atk_para[cha,1]/gai ) 
		{
			app.atk_hit_draw_flg_chk2 = app.atk_hit_draw_flg2 = true;
			if( app.scr_hensu[269+idx]==0) 
			{
				snd_req_sub(app,gameSystem.KEY_DIR_9,1);	
			}
		}
		if( app.atk_hit_draw_flg_chk == false && ani_tim >= atk_para[cha,0]/gai ) 
		{
			app.atk_hit_draw_flg_chk = app.atk_hit_draw_flg = true;
			if( app.scr_hensu[269+idx]==0) 
			{
				snd_req_sub(app,gameSystem.KEY_DIR_9,1);	
			}
		}
	}
}
