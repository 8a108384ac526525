public partial class gameSystem{

	int gctrl_chr_idx_search( GameLib app, int num, short x, short y, int mode )
	{
		return gctrl_chr_idx_search_sub( app, num, x, y, mode, 0 );
	}

	/// <summary>
	/// Walks the character slots one at a time and returns the index of the first one hit, or -1 if
	/// none is hit. A call with sub at 0 may first return early from worp_hit_chk. A nonzero sub is
	/// a one-level retry from a centre point moved by one pixel. In that retry only the bullet
	/// centre test can return.
	/// </summary>
	int gctrl_chr_idx_search_sub( GameLib app, int num, short x, short y, int mode, int sub )
	{
		int lp, xc, yc;
		int work, ret = 0, f = 0, ky = 0;
		int xs, ys, dr, w1, xd, yd;

		w1 = 0;

		// dr keeps mode with bits 128 and 256 still set, so the retry at the recursive call gets
		// the same flags back.
		dr = mode;

		//	使用場所
		xc = app.gchr_x[num] + KEY_DIR_18;
		yc = app.gchr_y[num] + KEY_DIR_18;

		// Bit 128 sets f, which skips the size extension below. The final rectangle test then
		// checks the single point (x, y) instead of the full box.
		if( ( mode & 128 ) != 0 )	//使用場所 // 現段階でひっかかったら移動処理の判定
		{
			mode &= ~128;
			f = 1;							// キャラの左上の位置から算出する
		} 
		if( ( mode & 256 ) != 0 )		//使用場所 // 移動先からの判定
		{
			mode &= ~256;
			ky = 1;							// キーを押した時用
		} 

		//	判定技がOFFでプレイヤーは破片検出可
		if( sub == 0 && ky == 0 ){
			//		移動してみて攻撃判定を含んでいたら
			work = worp_hit_chk( app, num, x, y, 0 );		//使用場所
			// A hit from worp_hit_chk ends the search at once. If num's own char type is 1, the
			// result is 256 instead of an index, and worp_ret is set in both cases.
			if( work >= 0 ){
				if( app.gchr_char_type[num] == 1 )		//破片？
					work = 256;				//	ブロックの時は256返す（フラグを返す）
				app.worp_ret = 1;			//	切り返しフラグON
				return work;
			}
		}

		// Once the flag bits are removed, mode 1 scans upward from 0 and stops at eveChrCnt. Any
		// other mode scans downward and stops at -1.
		if( mode == 1 ){
			work = 0;								// 左回り
			lp = 1;
			ret = app.eveChrCnt;
		}
		else
		{
			work = app.eveChrCnt - 1;				// 右回り
			lp = -1;
			ret = -1;
		}
			

		//	弾・丸用に大きさワーク
		xs = x;
		ys = y;
		// The far corner is inclusive: with x at 100 and a width of 60, xs is 159, so the box
		// spans 100 to 159.
		if( f == 0 )
		{
			xs += app.gchr_atr_size_x[num] - 1;
			ys += app.gchr_atr_size_y[num] - 1;
		}

		
		//	探しに行く時の微妙な差をスクリプトから呼ぶとき用
		xd = app.gchr_x[num] + ( app.gchr_atr_size_x[num] / 2 );		//使用場所

		yd = app.gchr_y[num] + ( app.gchr_atr_size_y[num] / 2 );		//使用場所
		
		// Only the retry sets these bits. Bit 1 takes priority over bit 2, and bit 4 over bit 8,
		// so each axis moves by one at most.
		if( ( sub & 1 ) != 0 )		// xd
			xc++;
		else if( ( sub & 2 ) != 0 )
			xc--;
		
		if( ( sub & 4 ) != 0 )		// yd
			yc++;
		else if( ( sub & 8 ) != 0 )
			yc--;

			
		do{
			// Skips num itself, ply_act_num, worp_chr_idx, any slot that fails gchr_chk_life, and
			// any slot with the KEY_DIR_20 flag bit set.
			if( work != num && work != app.ply_act_num && work != app.worp_chr_idx
				&& gchr_chk_life( app, work ) && ( app.gchr_flg[work] & KEY_DIR_20 ) == 0 )		// 自分以外と、出現してるキャラ
			{
				// Move type 5 is tested with num's current centre (xd, yd), not the proposed x, y.
				if( app.gchr_move_type[work] == 5 ){	// ライト
					if( sub == 0 && xd >= app.gchr_x[work] && xd <= ( app.gchr_x[work] + app.gchr_atr_size_x[work] - 1 )			// ２点に接触したら
						&& yd >= app.gchr_y[work] && yd <= ( app.gchr_y[work] + app.gchr_atr_size_y[work] - 1 ) )
						return work;
				}
				else if( app.gchr_char_type[work] == 2 || app.gchr_char_type[work] == 9 )		// エヒメか敵キャラ
				{
					// Indexes 0 and 1 compare distances from the target's centre. For example, a
					// target at x 200 with width 60 has size1_x 30 and centre 230. With xc at 215,
					// df2 is -15 and df1 is 15. Since 15 is below 30, it is a strict hit.
					if( num < 2 )		// 弾丸
					{
						//	ディファレンシャル使用
						int size1_x, df1, df2;
						int size1_y, df3, df4;

						size1_x = ( app.gchr_atr_size_x[work] / 2 );	// 半分越えでディファレンシャルとる処理に
						df1 = app.gchr_x[work] + size1_x;
						df1 = df2 = xc - df1;
						if( df1 < 0 ) df1 *= -1;

						size1_y = ( app.gchr_atr_size_y[work] / 2 );
						df3 = app.gchr_y[work] + size1_y;
						df3 = df4 = yc - df3;
						if( df3 < 0 ) df3 *= -1;

						//	これで判定入る判定枠なら既に当たっている
						if( df1 < size1_x && df3 < size1_y )
						{
							return work;
						}

						//	フラグは逆転は無し
						//	幅が足りていたら、ひとつ前のを見てる（はじのひっかかりを補正）
						//	ディファレンシャルが小さい→反対側なら、ひとつ前のを見てる
						if( sub == 0 && df1 <= size1_x && df3 <= size1_y )
						{
							// 上下左右の判定
							if( df1 == size1_x && df3 == size1_y )
							{
								if( df1 == size1_x && df3 == size1_y )
								{
									if( df2 < 0 )
										w1 |= 2;
									else
										w1 |= 1;
									if( df4 < 0 )
										w1 |= 8;
									else
										w1 |= 4;
								}

							}
							else if( df1 == size1_x )
							{
								if( df2 < 0 )
									w1 |= 2;
								else
									w1 |= 1;
							}
							else if( df4 < 0 )
								w1 |= 8;
							else
								w1 |= 4;

						}

						//	ひとつ前の物に当たっていないか判定（戻ってくるので）
						if( w1 != 0 && sub == 0 )
						{
							// The retry moves the point one pixel outward, past this target's
							// edge. It runs with sub nonzero, so it cannot recurse again or match
							// by rectangle. Only a different, strictly hit index is taken.
							int hit = gctrl_chr_idx_search_sub( app, num, (short) x, (short) y, dr, w1 );

							if( hit != -1 && hit != work )
							{
								return hit;					// 当たっているので終了
							}
							// Clears the flags so the next target's edge test starts from zero.
							w1 = 0;							// 当たってないのであと続行
						}
					}
					else		// プレイヤー	それはもう矩形判定で良いので
					{
						// Other searchers use an inclusive point-in-box test at (xc, yc).
						if( sub == 0 && xc >= app.gchr_x[work] && xc <= app.gchr_x[work] + app.gchr_atr_size_x[work] - 1
						 && yc >= app.gchr_y[work] && yc <= app.gchr_y[work] + app.gchr_atr_size_y[work] - 1 )
						{
							return work;
						}
					}					
				}
				else
				{
					// それ以外は全部矩形で処理
					if( x <= ( app.gchr_x[work] + app.gchr_atr_size_x[work] - 1 )
						&& xs >= app.gchr_x[work]
						&& y <= ( app.gchr_y[work] + app.gchr_atr_size_y[work] - 1 )
						&& ys >= app.gchr_y[work] && sub == 0 )						// 接触との判定になるので
						return work;
				}
			}
			// The loop ends when work reaches ret, so each slot is visited once per call.
			work += lp;
		}while( work != ret );
		return -1;
	}


/*
 *  近いMSTのＩＤを得る
 */
	int near_mst_get( GameLib app, short posX, short posY, int height, short disChk )
	{
		int i, ret, dis, dp_x, dp_y;
		
		// The KEY_DIR_4 bit of height turns off the height match. The bits left after masking with
		// KEY_DIR_3 must equal the target's height for its facing (muki & 3).
		int wk = height;
		int ex_up = wk & KEY_DIR_4;
		
		wk &= KEY_DIR_3;

		ret = -1;
		// A positive disChk caps the search, so only targets strictly closer than the cap are
		// taken.
		dis = int.MaxValue;		// 仮
		if( disChk > 0 )
			dis = disChk;
		
		for( i = app.mst_idx_sta; i <= app.mst_idx_max; i++ )
		{
			if( gchr_chk_life( app, i )
				&& scroll_area_chk( app, app.gchr_x[i], app.gchr_y[i] ) != 0
				&& chk_scr_area( app, i, app.gchr_x[i], app.gchr_y[i], 0, 0 )
				&& app.gchr_hp[i] > 0 && app.gchr_char_type[i] == 1 )
			{
				if( ex_up != 0 || app.gchr_height[i][app.gchr_muki[i] & 3] == wk )
				{
					dp_x = app.gchr_x[i] - posX;
					dp_y = app.gchr_y[i] - posY;
					if( dp_x < 0 )
						dp_x *= -1;
					if( dp_y < 0 )
						dp_y *= -1;
					// The distance is Manhattan: for offsets of 30 and -40 it is 70. The strict >
					// means that on a tie the lower index wins.
					dp_x += dp_y;
					if( dis > dp_x ){
						dis = dp_x;
						ret = i;
					}
				}
			}
		}
		
   		return ret;
	}	
		

/*
 * 対象が同じ高さかのチェック（３５°とか見た目での位置関係）
 */
	bool char_atr_chk(GameLib app, int num, int muki, int chk )
	{
		bool ret = false;
		sbyte cnt;
		
		cnt = app.gchr_mtk_cnt[chk];
		// The result is false unless chk's gchr_mtk_cnt and num's gchr_act_cnt are both zero and
		// the two heights match.
		if( cnt == 0 && app.gchr_act_cnt[num] == 0 )
		{
			if( app.gchr_height[num][app.gchr_muki[num] & 3] != app.gchr_height[chk][app.gchr_muki[chk] & 3])
				return false;
			if( muki == 9999 )					// 未使用
				return true;
			if( chr_wid_range_chk( app, num, chk, muki, 8 ) != 0 )			//	特殊向きを足した方向と、向いてる方向が出るので相性良いからウチ
				return true;
		}
		return ret;
	}
	int char_atr_chk2(GameLib app, int num, int tarDis )
	{
		int i;
		// Scans downward and breaks on the first match. If nothing matches, i ends at -1, which is
		// what gets returned.
		for( i = app.eveChrCnt - 1; i >= 0; i-- )
		{
			if( app.gchr_char_type[i] == 1 && i != num
				&& i != app.ply_act_num && i != app.ply_sub_num )		// 自分には攻撃しない・プレイヤーにも
			{
				if( app.gchr_height[i][app.gchr_muki[i] & 3] == app.gchr_height[num][app.gchr_muki[num] & 3]
					&& chk_scr_area( app, i, app.gchr_x[i], app.gchr_y[i], 0, 0 ) 		// スクリーン上
					&& gchr_chk_life( app, i )											// 生きている
					&& ( app.gchr_flg[i] & 0x0020 ) == 0								// 出現中（フラグ切り替えの途中）は攻撃対象外
					&& chr_wid_range_chk( app, num, i, 127, tarDis ) != 0 )				// 向きは気にせず距離＋さっきと同じ位置同じ高さの弾はやめておく
					break;
			}
		}
		return i;
	}


/*
 *  各種クリアワーク
 *
 */
	void run_scr_work_clr( GameLib app )
	{
		int i, j;
		app.spd_mul = 0;
		app.gchr_main_sub_flg = 0;

		// These counters count down by one per call and stop at zero.
		if( app.scr_move_flg > 0 )
			app.scr_move_flg--;
		if( app.move_add_lock > 0 )
			app.move_add_lock--;

		// Clears bit 8192 from any cell whose map_atr_cnt is zero, then resets every counter. A
		// cell keeps the bit only while its counter is nonzero when this runs.
		for( i = 0; i < app.map_size_x; i++ )
		{
			for( j = 0; j < app.map_size_y; j++ )
			{
				//	ユーザー動かせる障害物のＢＧ判定除去
				if( ( app.map_data[i][j] & 8192 ) != 0 && app.map_atr_cnt[i][j] == 0 )
					app.map_data[i][j] &= ~8192;
				
				app.map_atr_cnt[i][j] = 0;
			}
		}
		
		app.map_top_obj_wind_flg = 0;
		
		ship_btn_ctrl_init( app );	
	}
	
	
/*
 *  自分が話しかけた
 *
 *	ジャストの座標・絵だけ対応
 */
	int talk_dir_chk( GameLib app, int chr_id, int ply_id )
	{
		int ret, x, y, xx, yy;

		ret = -1;
		// Returns -1 if flag 0x0080 is set or the image is outside 0 to 35.
		if( ( app.gchr_flg[chr_id] & 0x0080 ) == 0 && app.gchr_image_num[chr_id] >= 0 && app.gchr_image_num[chr_id] <= 35 )
		{
			if( app.gchr_atr_size_x[chr_id] == 60
			 && app.gchr_atr_size_y[chr_id] == 60 )
			{
				xx = x = app.gchr_x[chr_id] - app.gchr_x[ply_id];
				yy = y = app.gchr_y[chr_id] - app.gchr_y[ply_id];
				if( xx < 0 ) xx *= -1;
				if( yy < 0 ) yy *= -1;

				//	近いほうの座標を向けばOKにしたい
				if( xx > yy )
					y = 0;
				else
					x = 0;
				
				// Example: the character at (300, 200) and the player at (240, 190) give x 60 and
				// y 10. The larger axis wins, y becomes 0, and the result is 2. On a tie, x is
				// zeroed. Equal positions leave -1.
				if( x > 0 )
					ret = 2;		// 左
				else if( x < 0 )
					ret = 0;		// 右
				if( y > 0 )
					ret = 1;		// 上
				else if( y < 0 )
					ret = 3;		// 下
			}
			else
				ret = app.gchr_muki[chr_id];
		}
		return ret;
	}
	
	int muki_spd_x_get( GameLib app, int muki, int spd )
	{
		int ret = 0;
		switch( muki )
		{
		case 0:		// 右
			ret = spd;
			break;
		case 2:		// 左
			ret = 0 - spd;
			break;
		case 4:		// 右上
		case 7:		// 右下
			// 49152/65536 scales diagonals by 0.75, so a speed of 8 gives 6 and a speed of 5 gives
			// 3. The minus sign is applied after division, so both signs truncate the same way.
			// Any unlisted muki returns 0.
			ret = ( spd * 49152 ) / 65536;
			break;
		case 5:		// 左上
		case 6:		// 左下
			ret = 0 - ( spd * 49152 ) / 65536;
			break;
		}
		return ret;
	}
	int muki_spd_y_get( GameLib app, int muki, int spd )
	{
		int ret = 0;
		switch( muki )
		{
		case 3:		// 下
			ret = spd;
			break;
		case 1:		// 上
			ret = 0 - spd;
			break;
		case 6:		// 左下
		case 7:		// 右下
			// Uses the same 0.75 diagonal scale as muki_spd_x_get, with downward as positive.
			ret = ( spd * 49152 ) / 65536;
			break;
		case 4:		// 右上
		case 5:		// 左上
			ret = 0 - ( spd * 49152 ) / 65536;
			break;
		}
		return ret;
	}
	

/*
 *　順番還す動作するかどうか
 */
	int swt_on_off_chr_chk( GameLib app, int talk_id, int bk_talk_id )
	{
		int ret = 0;
		// Returns 1 only when both ids are set, their images are 58 and 59 in either order, and
		// both sit at the same position.
		if( talk_id != -1 && bk_talk_id != -1 )
			if( ( ( app.gchr_image_num[talk_id] == 58 && app.gchr_image_num[bk_talk_id] == 59 )
					||( app.gchr_image_num[talk_id] == 59 && app.gchr_image_num[bk_talk_id] == 58 ) )
				&& ( app.gchr_x[talk_id] == app.gchr_x[bk_talk_id] && app.gchr_y[talk_id] == app.gchr_y[bk_talk_id] ) )
				ret = 1;
		return ret;
	}
}
