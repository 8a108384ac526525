/*
 * Fixed-point math helpers (scaled division and multiplication, an integer arctangent and its
 * quadrant-resolving two-argument form, a 0–4095 direction, integer square root and distance) sit
 * beside reset routines for character and effect state and a parser that unpacks a binary effect
 * file into per-file jagged short arrays. Effect data flows from LoadEffectData, which reads a
 * resource into gameLibWork.any_buff and hands it to readb_efe_data; efe_buff_reset releases those
 * tables again. efe_all_reset clears the drawing state through efe_hen_init and then 100 playback
 * slots through efe_init, after which efe_end_check tests the slot chosen by now_buff_no. State is
 * shared through fields of this partial class, gameLibWork and shared_data rather than through
 * arguments.
 */
using UnityEngine;

public partial class gameSystem  {
	/// <summary>
	/// Scales x by _KEY_DIR_0 before dividing, so the quotient keeps that fixed-point factor; the
	/// product is formed in int and truncated toward zero, and y must be nonzero or the integer
	/// division throws.
	/// </summary>
	public  int fix_div(int x,int y) 
	{
	    return(int)(((x*_KEY_DIR_0)/y));
	}

	/// <summary>
	/// Widens x to long so the product of two fixed-point values does not wrap before the division
	/// by BFIXED brings it back to one scale; the result truncates toward zero.
	/// </summary>
	public  int fix_mul(int x,int y) 
	{
	    return(int)(((long)x*y)/BFIXED);
	}

	/// <summary>
	/// Integer arctangent built from fix_div and fix_mul: inputs whose magnitude exceeds len are
	/// replaced by fix_div(len,x) and the result is then taken from a constant offset, so the
	/// fraction below only sees magnitudes up to len.
	/// </summary>
	public  int _atan(int x) 
	{
	    int     n;
	    int     margin;
	    int     ratio;
	    int     sum;
	    const int _PI=12867;
	    const int _PI_GAIN=8192;
	    int     len=4096;
	    
	    // margin records which fold was applied: -1 below -len, 1 above len, and 0 for x within
	    // [-len, len], both ends included.
	    if(x < -len ) {
		margin=-1;
		x=fix_div(len,x);
	    } else if(x > len ) {
		margin=1;
		x=fix_div(len,x);
	    } else {
		margin=0;
	    }
	    
	    sum=0;
	    // The loop evaluates a three-level continued fraction from the innermost level outward:
	    // for n = 3, 2, 1 it forms n squared times x squared in fixed point and divides it by a
	    // term that grows with n plus the previous level's sum; the final result is x divided by
	    // (len + sum).
	    for(n=3;n>0;n--) {
		int tmp;
		ratio=fix_mul((n<<KEY_DIR_0),(n<<KEY_DIR_0));
		ratio=	fix_mul(ratio,x);
		ratio=	fix_mul(ratio,x);
		// tmp is this level's denominator; adding sum nests the level computed on the previous
		// pass, which is zero when n is 3.
		tmp=fix_mul(_PI_GAIN,(n<<KEY_DIR_0))+4096+sum;
		sum=fix_div(ratio,tmp);
	    }
	    
	    // For folded inputs the fraction's value is subtracted from fix_div(_PI,_PI_GAIN), and the
	    // sign of that offset follows margin, so large positive and large negative inputs land on
	    // opposite sides.
	    if( margin > 0 ) {
		return (fix_div(_PI,_PI_GAIN)-fix_div(x,len+sum));
	    } else if( margin < 0 ) {
		return (-fix_div(_PI,_PI_GAIN)-fix_div(x,len+sum));
	    } else {
		return (fix_div(x,len+sum));
	    }
	    
	}
	/************************************************************************/
	public  int _atan2(int y,int x) 
	{
	  // Resolves the quadrant around _atan and returns an angle in the units of max: 0 at the
	  // origin, plus or minus max/2 on the vertical axis, max on the negative horizontal axis, and
	  // otherwise a value between -max and max whose sign follows y.
	  int     theta=0;
	  const int max=12867;
	  
	  // The axis cases are tested first because rto = fix_div(y,x) would divide by zero when x is
	  // 0.
	  if( x == 0 && y == 0 ) {
	    theta=0;
	  } else if( x == 0 ) {
	    if( y > 0 ) {
	      theta=max/2;
	    } else {
	      theta=-max/2;
	    }
	  } else if( y == 0 && x < 0 ) {
	    theta=max;
	  } else {
	    int rto;
	    rto=fix_div(y,x);
	    // y = 0 with x > 0 reaches the final branch, where rto is 0 and _atan(0) gives 0.
	    if( y > 0 && x > 0 ) {
	      theta=	_atan(rto);
	    } else if( y > 0 && x < 0 ) {
	      theta=	_atan(rto)+max;
	    }else if( y < 0 && x < 0 ) {
	      theta=-(	_atan(-rto)+max);
	    } else {
	      theta=-	_atan(-rto);
	    }
	  }
	  return (theta);
	}
	
	/*****grobal func**************************************************/
	/* 戻り値：０４０９６度数単位の相手の方向 */
	public  int search_deg4096(int x1,int y1,int x2,int y2) 
	{
		// Converts the direction from point 1 to point 2 into an integer from 0 to 4095;
		// multiplying both differences by 10 leaves their ratio and the axis tests in _atan2
		// unchanged.
		int deg4096;
		int rad;
		const int deg4096inv=100;
		
		// deg4096_ddd is the divisor that maps the angle, already multiplied by deg4096inv, onto
		// the 4096-step range; it depends only on search_fixpi and KEY_DIR_4.
		int deg4096_ddd=(search_fixpi*deg4096inv)/128/KEY_DIR_4;
		
		rad=_atan2( (y2-y1)*10 , (x2-x1)*10 );
		
		// Negative angles from _atan2 are wrapped by adding search_fixpi*2, so rad is non-negative
		// before scaling.
		if( rad < 0 ) {
			rad=search_fixpi*2+rad;
		}
		// Adding half the divisor rounds to the nearest step instead of truncating: with a divisor
		// of 50 and rad*100 = 1230, (1230 + 25) / 50 gives 25 rather than 24.
		deg4096 = ((rad*deg4096inv)+(deg4096_ddd/2))/deg4096_ddd;
		
		// A full-turn angle would round to 4096, so it is clamped to 4095 to keep the result
		// within 0..4095.
		if( deg4096 >= 4096 ) {
			deg4096=4095;
		}
		return deg4096;
	}
	/* ２点間の距離を求める */
	public  int get_distance(int x1,int y1,int x2,int y2) 
	{
		// Squares and sums the coordinate differences in int, converts the sum to long, and takes
		// its integer square root with get_sqrt.
		return( get_sqrt((long)( (x1-x2)*(x1-x2)+(y1-y2)*(y1-y2) )) );
	}
	
	/// <summary>
	/// Newton iteration that starts from r itself and uses r-1 as the numerator; traced for 10, r1
	/// is 9 and the estimates are 5, 3, then 3 again, so 3 is returned. Inputs of 1 or less skip
	/// the loop and come back unchanged, so 0 gives 0 and 1 gives 1.
	/// </summary>
	public  int get_sqrt(long r) {
	    long r1=r-1;
		if(r1>0)
	    {
	    long r_pre;
	    // The loop stops on the first estimate that is not smaller than the one before it, and
	    // that estimate is returned: for 9 the estimates run 4, 3, 2, 3 and the result is 3.
	    do {
	    r_pre=r;
        r=((r1/r)+r)/2;
	    } while(r_pre>r);
	    }
	    return ((int)r);
	}
	/****************************************************/
	void  btl_chr_work_init() 
	{
	    // Zeroes the per-character position and movement entries for indices 0 to KEY_DIR_0-1;
	    // eight of the arrays live in gameLibWork and the two ending in 2 belong to this class.
	    for(int cnt=0;cnt<KEY_DIR_0;cnt++){
	      gameLibWork.btl_chr_pos[cnt]     =0;                              //プレイヤーか
	      gameLibWork.btl_chr_down_x[cnt]  =0;                              //足元
	      gameLibWork.btl_chr_down_y[cnt]  =0;
	      gameLibWork.btl_chr_top_y[cnt]   =0;                              //頭のてっぺん
	      gameLibWork.btl_chr_cen_x[cnt]   =0;                              //体の重心
	      gameLibWork.btl_chr_cen_y[cnt]   =0;
	      gameLibWork.btl_chr_move_x[cnt]  =0;                              //内部移動パラメーター
	      gameLibWork.btl_chr_move_y[cnt]  =0;
	      btl_chr_move_x2[cnt]  =0;                              //内部移動パラメーター
	      btl_chr_move_y2[cnt]  =0;
	    }
	}
	/**** グラフィック関連 *******************************************/
	
	
	void  i3d_flush() {}  //ほんとはポインタ受け取る
	
	// +:左側 -:右側　　２ｐは逆
	int  pos_x_get(int idx,int x) 
	{
	  // Only a player index below btl_ply_max whose btl_chr_pos entry equals 1 has KEY_DIR_31
	  // added; any other index or pos value returns x unchanged.
	  if( idx < gameLibWork.btl_ply_max ) {
	    if( gameLibWork.btl_chr_pos[idx] == 1 ) {
	      x=x+KEY_DIR_31;
	    }
	  }
	  return x;
	}
	/// <summary>
	/// Returns y unchanged for every index.
	/// </summary>
	int pos_y_get(int idx,int y)  //まだえんに同じまーい
	{
	  return y;
	}
	
	void camera_ofs_set(int ofs_x,int spd) 
	{
	  // Stores the target screen offset and speed in shared_data; a requested speed of 0 is stored
	  // as 1, so the stored speed is never zero.
	  shared_data.btl_scr_ofs_x_sub=ofs_x;
	  shared_data.btl_scr_ofs_spd=spd;
	  if(shared_data.btl_scr_ofs_spd==0){
	    shared_data.btl_scr_ofs_spd=1;
	  }
	}
	
	/*****************************エフェクト、ダメージ点滅*************************/
	
	
	void  efe_hen_init(int bmp_st,int cut_st) 
	{
	  // Sets the shared drawing state to defaults: pmx and pmy to 1, roll and move values to 0,
	  // scale level 100, and now_buff_no, keep_img_no and efe_pri to -1. now_buff_no has to be set
	  // to a real slot before efe_end_check, which indexes with it.
	  pmx=1;
	  pmy=1;
	  ply_rol_len=0;
	  ply_mov_len=0;
	  
	  ply_rol_bun=0;
	  
	  mov_samx=0;
	  mov_samy=0;
	  
	  shared_data.wait_ofs=0;
	  non_draw_flg=false;
	  now_buff_no=-1;
	  
	  tenmetu_draw_flg=0;
	  oku_flg=0;
	  now_sstd=0;
	  
	  img_alpha_level=0;
	  img_hanten_mode=0;
	  img_kaiten_ang=0;
	  img_scale_level=100;
	  
	  keep_efe_idx=0;
	  keep_img_no=-1;
	
	  roll_bun_data_flg=false;
	  
	  shared_data.efe_pri=-1;
	}
	/********* エフェクト関連処理ここまで *******************************/
	
	void  readb_efe_data(sbyte[] buff, int buff_idx,int efe_file_cnt) 
	{
	  // Parses one effect file starting at buff_idx into the tables for slot efe_file_cnt. The
	  // 32-byte header holds eight pairs of little-endian 16-bit values: a record count, kept in
	  // efect_head[0..7] and the *PtnDataCnt arrays, and that section's byte offset from the file
	  // start, kept in efect_head[8..15]. Outer arrays for every section are allocated from the
	  // counts before any section body is read.
	  int[] efect_head=new int[16];
	  // or_buff keeps the start position so each section's recorded offset can be compared with
	  // the number of bytes read so far.
	  int or_buff = buff_idx;
	  // Bytes arrive as sbyte, so each is masked with 255 before the low byte and shifted high
	  // byte are combined; bytes 0x34 then 0x12 give 0x1234.
	  efect_head[0]=buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8;
	  EPtnDataCnt[efe_file_cnt]=(short)efect_head[0];
	  efe_num_max= (short)efect_head[0];
	  ply_efe_data[efe_file_cnt]=new short[efect_head[0]][];
	  ply_efe_size[efe_file_cnt]=new sbyte[efect_head[0]];
	  buff_idx=buff_idx+2;
	  efect_head[8]=buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8;
	  buff_idx=buff_idx+2;
	
	  efect_head[1]=buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8;
	  PtnDataCnt[efe_file_cnt]=(short)efect_head[1];
	  ply_img_data[efe_file_cnt]=new short[efect_head[1]][];
	  ply_img_no[efe_file_cnt]=new sbyte[efect_head[1]];
	  ply_cut_no[efe_file_cnt]=new sbyte[efect_head[1]];
	  ply_img_size[efe_file_cnt]=new sbyte[efect_head[1]];
	  buff_idx=buff_idx+2;
	  efect_head[9]=buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8;
	  buff_idx=buff_idx+2;
	
	  efect_head[2]=buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8;
	  MPtnDataCnt[efe_file_cnt]=(short)efect_head[2];
	  ply_mov_data[efe_file_cnt]=new short[efect_head[2]][];
	  ply_mov_size[efe_file_cnt]=new sbyte[efect_head[2]];
	  buff_idx=buff_idx+2;
	  efect_head[10]=buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8;
	  buff_idx=buff_idx+2;
	
	  efect_head[3]=buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8;
	  RPtnDataCnt[efe_file_cnt]=(short)efect_head[3];
	  ply_rol_data[efe_file_cnt]=new short[efect_head[3]][];
	  ply_rol_size[efe_file_cnt]=new sbyte[efect_head[3]];
	  buff_idx=buff_idx+2;
	  efect_head[11]=buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8;
	  buff_idx=buff_idx+2;
	
	  efect_head[4]=buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8;
	  LiPtnDataCnt[efe_file_cnt]=(short)efect_head[4];
	  ply_li_data[efe_file_cnt]=new short[efect_head[4]][];
	  ply_li_size[efe_file_cnt]=new sbyte[efect_head[4]];
	  ply_lip_data[efe_file_cnt]=new short[efect_head[4]][];
	  ply_lip_size[efe_file_cnt]=new sbyte[efect_head[4]];
	
	  buff_idx=buff_idx+2;
	  efect_head[12]=buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8;
	  buff_idx=buff_idx+2;
	 
	
	  efect_head[5]=buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8;
	  EnPtnDataCnt[efe_file_cnt]=(short)efect_head[5];
	  ply_en_data[efe_file_cnt]=new short[efect_head[5]][];
	  ply_en_size[efe_file_cnt]=new sbyte[efect_head[5]];
	  buff_idx=buff_idx+2;
	  efect_head[13]=buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8;
	  buff_idx=buff_idx+2;
	  efect_head[6]=buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8;
	  SiPtnDataCnt[efe_file_cnt]= (short)efect_head[6];
	  ply_si_data[efe_file_cnt]=new short[efect_head[6]][];
	  ply_si_size[efe_file_cnt]=new sbyte[efect_head[6]];
	  buff_idx=buff_idx+2;
	  efect_head[14]=buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8;
	  buff_idx=buff_idx+2;
	  efect_head[7]=buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8;
	  KmPtnDataCnt[efe_file_cnt]=(short)efect_head[7];
	  ply_km_data[efe_file_cnt]=new short[efect_head[7]][];
	  ply_km_size[efe_file_cnt]=new sbyte[efect_head[7]];
	  buff_idx=buff_idx+2;
	  efect_head[15]=buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8;
	  buff_idx=buff_idx+2;
	
	  // A section body is read only when the current position equals its recorded offset; on a
	  // mismatch buff_idx does not advance, later sections match only if their offsets equal that
	  // same position, and the skipped section keeps outer arrays full of null entries.
	  if((buff_idx-or_buff) == efect_head[8])/* エフェクトデータ */
	  {
		for(int i=0;i<efect_head[0];i++)
		{
		      // Each entry is a count byte followed by that many 16-bit values; the array gets one
		      // slot more than the count, and that slot stays 0.
		      ply_efe_size[efe_file_cnt][i]= (sbyte)(uint)buff[buff_idx];
		      ply_efe_data[efe_file_cnt][i]= new short[ply_efe_size[efe_file_cnt][i]+1];
		      buff_idx++;
		      for(int j=0;j<ply_efe_size[efe_file_cnt][i];j++) {
		        ply_efe_data[efe_file_cnt][i][j]=(short)(buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8);
		        buff_idx=buff_idx+2;
		      }
		}
	  }
	  
	  if((buff_idx-or_buff) == efect_head[9])/* イメージデータ */
	  {
		for(int i=0;i<efect_head[1];i++)
		{
		      // Each entry starts with three bytes (cut number, image number, record count), then
		      // 3-byte records split into a 16-bit value and an unsigned byte, stored as a pair at
		      // slots 2*j and 2*j+1.
		      ply_cut_no[efe_file_cnt][i]= (sbyte)(uint)buff[buff_idx];
		      ply_img_no[efe_file_cnt][i]= (sbyte)(uint)buff[buff_idx+1];
		      ply_img_size[efe_file_cnt][i]= (sbyte)(uint)buff[buff_idx+2];
		      ply_img_data[efe_file_cnt][i]= new short[ply_img_size[efe_file_cnt][i]*2];
		      buff_idx=buff_idx+3;
		      for(int j=0;j<ply_img_size[efe_file_cnt][i];j++)
		      {
		        ply_img_data[efe_file_cnt][i][0+j*2]=(short)(buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8);
		        ply_img_data[efe_file_cnt][i][1+j*2]=(short)(buff[buff_idx+2]&255);
		        buff_idx=buff_idx+3;
		      }
		}
	  }
	  
	  if((buff_idx-or_buff) == efect_head[10])/* ムーブデータ */
	  {
		for(int i=0;i<efect_head[2];i++)
		{
		      // Each entry is a count byte and two 16-bit header values at slots 0 and 1, then
		      // records written to 14 shorts from slot 2+j*14 and read from KEY_DIR_8 input bytes;
		      // fields mix 16-bit values, unsigned bytes and signed bytes from the sbyte cast.
		      ply_mov_size[efe_file_cnt][i]= (sbyte)(uint)buff[buff_idx];
		      ply_mov_data[efe_file_cnt][i]= new short[ply_mov_size[efe_file_cnt][i]*14+2];
		      buff_idx++;
		      ply_mov_data[efe_file_cnt][i][0]=(short)(buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8);
		      buff_idx=buff_idx+2;
		      ply_mov_data[efe_file_cnt][i][1]=(short)(buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8);
		      buff_idx=buff_idx+2;
		      for(int j=0;j<ply_mov_size[efe_file_cnt][i];j++)
		      {
		        ply_mov_data[efe_file_cnt][i][2+j*14]=(short)(buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8);
		        ply_mov_data[efe_file_cnt][i][3+j*14]=(short)(buff[buff_idx+2]&255|(buff[buff_idx+3]&255)<<8);
		        ply_mov_data[efe_file_cnt][i][4+j*14]=(short)(buff[buff_idx+4]&255|(buff[buff_idx+5]&255)<<8);
		        ply_mov_data[efe_file_cnt][i][5+j*14]=(short)(buff[buff_idx+6]&255|(buff[buff_idx+7]&255)<<8);
		        ply_mov_data[efe_file_cnt][i][6+j*14]=(sbyte)(uint)buff[buff_idx+8];
		        ply_mov_data[efe_file_cnt][i][7+j*14]=(sbyte)(uint)buff[buff_idx+9];
		        ply_mov_data[efe_file_cnt][i][8+j*14]=(sbyte)(uint)buff[buff_idx+10];
		        ply_mov_data[efe_file_cnt][i][9+j*14]=(sbyte)(uint)buff[buff_idx+11];
		        ply_mov_data[efe_file_cnt][i][10+j*14]=(short)(buff[buff_idx+KEY_DIR_0]&255|(buff[buff_idx+KEY_DIR_1]&255)<<8);
		        ply_mov_data[efe_file_cnt][i][11+j*14]=(sbyte)(uint)buff[buff_idx+14];
		        ply_mov_data[efe_file_cnt][i][KEY_DIR_0+j*14]=(sbyte)(uint)buff[buff_idx+KEY_DIR_3];
		        ply_mov_data[efe_file_cnt][i][KEY_DIR_1+j*14]=(short)(buff[buff_idx+KEY_DIR_4]&255|(buff[buff_idx+KEY_DIR_5]&255)<<8);
		        ply_mov_data[efe_file_cnt][i][14+j*14]=(short)(buff[buff_idx+KEY_DIR_6]&255);
		        ply_mov_data[efe_file_cnt][i][KEY_DIR_3+j*14]=(short)(buff[buff_idx+KEY_DIR_7]&255);
		        buff_idx=buff_idx+KEY_DIR_8;
		      }
		}
	  }
	  if((buff_idx-or_buff) == efect_head[11])/* ロールデータ */
	  {
		for(int i=0;i<efect_head[3];i++)
		{
		      // Uses the same 14-short record layout as the move section, but the header is one
		      // unsigned byte and one 16-bit value, and each record advances KEY_DIR_7 bytes.
		      ply_rol_size[efe_file_cnt][i]= (sbyte)(uint)buff[buff_idx];
		      ply_rol_data[efe_file_cnt][i]= new short[ply_rol_size[efe_file_cnt][i]*14+2];
		      buff_idx++;
		      ply_rol_data[efe_file_cnt][i][0]=(short)(buff[buff_idx]&255);
		      ply_rol_data[efe_file_cnt][i][1]=(short)(buff[buff_idx+1]&255|(buff[buff_idx+2]&255)<<8);
		      buff_idx=buff_idx+3;
		      for(int j=0;j<ply_rol_size[efe_file_cnt][i];j++)
		      {
		        ply_rol_data[efe_file_cnt][i][2+j*14]=(short)(buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8);
		        ply_rol_data[efe_file_cnt][i][3+j*14]=(short)(buff[buff_idx+2]&255|(buff[buff_idx+3]&255)<<8);
		        ply_rol_data[efe_file_cnt][i][4+j*14]=(short)(buff[buff_idx+4]&255|(buff[buff_idx+5]&255)<<8);
		        ply_rol_data[efe_file_cnt][i][5+j*14]=(short)(buff[buff_idx+6]&255|(buff[buff_idx+7]&255)<<8);
		        ply_rol_data[efe_file_cnt][i][6+j*14]=(sbyte)(uint)buff[buff_idx+8];
		        ply_rol_data[efe_file_cnt][i][7+j*14]=(sbyte)(uint)buff[buff_idx+9];
		        ply_rol_data[efe_file_cnt][i][8+j*14]=(sbyte)(uint)buff[buff_idx+10];
		        ply_rol_data[efe_file_cnt][i][9+j*14]=(sbyte)(uint)buff[buff_idx+11];
		        ply_rol_data[efe_file_cnt][i][10+j*14]=(sbyte)(uint)buff[buff_idx+KEY_DIR_0];
		        ply_rol_data[efe_file_cnt][i][11+j*14]=(sbyte)(uint)buff[buff_idx+KEY_DIR_1];
		        ply_rol_data[efe_file_cnt][i][KEY_DIR_0+j*14]=(sbyte)(uint)buff[buff_idx+14];
		        ply_rol_data[efe_file_cnt][i][KEY_DIR_1+j*14]=(short)(buff[buff_idx+KEY_DIR_3]&255|(buff[buff_idx+KEY_DIR_4]&255)<<8);
		        ply_rol_data[efe_file_cnt][i][14+j*14]=(short)(buff[buff_idx+KEY_DIR_5]&255);
		        ply_rol_data[efe_file_cnt][i][KEY_DIR_3+j*14]=(short)(buff[buff_idx+KEY_DIR_6]&255);
		        buff_idx=buff_idx+KEY_DIR_7;
		      }
		}
	  }
	  if((buff_idx-or_buff) == efect_head[12])/* ラインデータ */
	  {
		int bbb;
		// Each entry holds two counts, ply_li_size line records and ply_lip_size point records;
		// each line record is two bytes, the first being the number of 4-byte points that follow
		// it directly in the input.
		line_cnt_keep[efe_file_cnt]= new short[efect_head[4]][]; 
		for(int i=0;i<efect_head[4];i++)
		{
		      ply_li_size[efe_file_cnt][i]= (sbyte)(uint)buff[buff_idx];
		      ply_li_data[efe_file_cnt][i]= new short[ply_li_size[efe_file_cnt][i]*2+4];
		      buff_idx++;
		      ply_lip_size[efe_file_cnt][i]= (sbyte)(uint)buff[buff_idx];
		      ply_lip_data[efe_file_cnt][i]= new short[ply_lip_size[efe_file_cnt][i]*4];
		      line_cnt_keep[efe_file_cnt][i]= new short[ply_li_size[efe_file_cnt][i]];
		      buff_idx++;
		
		      ply_li_data[efe_file_cnt][i][0]=(short)(buff[buff_idx]&255);
		      ply_li_data[efe_file_cnt][i][1]=(short)(buff[buff_idx+1]&255);
		      ply_li_data[efe_file_cnt][i][2]=(short)(buff[buff_idx+2]&255);
		      ply_li_data[efe_file_cnt][i][3]=(short)(buff[buff_idx+3]&255);
		      buff_idx=buff_idx+4;
		      // bbb is the running total of points already stored for this entry, so each line's
		      // points follow the previous line's: with point counts 2 then 3, the first line
		      // fills slots 0–7 and the second starts at 8 and ends at 19. ply_lip_data has
		      // lip_size*4 slots, so an entry's point counts must sum to at most lip_size.
		      bbb=0;
		      for(int j=0;j<ply_li_size[efe_file_cnt][i];j++)
		      {
		        ply_li_data[efe_file_cnt][i][4+j*2]=(short)(buff[buff_idx]&255);
		        ply_li_data[efe_file_cnt][i][5+j*2]=(short)(buff[buff_idx+1]&255);
		        buff_idx=buff_idx+2;
		        
		        // Records each line's point count in line_cnt_keep, in line order, before its
		        // points are read.
		        line_cnt_keep[efe_file_cnt][i][j]=ply_li_data[efe_file_cnt][i][4+j*2];
		        for(int k=0;k<ply_li_data[efe_file_cnt][i][4+j*2];k++)
		        {
		          ply_lip_data[efe_file_cnt][i][0+k*4+bbb*4]=(sbyte)(uint)buff[buff_idx];
		          ply_lip_data[efe_file_cnt][i][1+k*4+bbb*4]=(sbyte)(uint)buff[buff_idx+1];
		          ply_lip_data[efe_file_cnt][i][2+k*4+bbb*4]=(sbyte)(uint)buff[buff_idx+2];
		          ply_lip_data[efe_file_cnt][i][3+k*4+bbb*4]=(sbyte)(uint)buff[buff_idx+3];
		          buff_idx=buff_idx+4;
		        }
		        bbb=bbb+line_cnt_keep[efe_file_cnt][i][j];
		      }
		}
	  }
	  if((buff_idx-or_buff) == efect_head[13])/* エンカウントデータ */
	  {
		for(int i=0;i<efect_head[5];i++)
		{
		      // Each entry is a count byte and one header byte at slot 0, then 10-byte records
		      // unpacked into 9 shorts at stride 9 from slot 1; the array is sized size*10+1, so
		      // slots past the last record stay 0.
		      ply_en_size[efe_file_cnt][i]= (sbyte)(uint)buff[buff_idx];
		      ply_en_data[efe_file_cnt][i]= new short[ply_en_size[efe_file_cnt][i]*10+1];
		      buff_idx++;
		      ply_en_data[efe_file_cnt][i][0]=(short)(buff[buff_idx]&255);
		      buff_idx++;
		      for(int j=0;j<ply_en_size[efe_file_cnt][i];j++)
		      {
		        ply_en_data[efe_file_cnt][i][1+j*9]=(short)(buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8);
		        ply_en_data[efe_file_cnt][i][2+j*9]=(sbyte)(uint)buff[buff_idx+2];
		        ply_en_data[efe_file_cnt][i][3+j*9]=(sbyte)(uint)buff[buff_idx+3];
		        ply_en_data[efe_file_cnt][i][4+j*9]=(sbyte)(uint)buff[buff_idx+4];
		        ply_en_data[efe_file_cnt][i][5+j*9]=(sbyte)(uint)buff[buff_idx+5];
		        ply_en_data[efe_file_cnt][i][6+j*9]=(sbyte)(uint)buff[buff_idx+6];
		        ply_en_data[efe_file_cnt][i][7+j*9]=(sbyte)(uint)buff[buff_idx+7];
		        ply_en_data[efe_file_cnt][i][8+j*9]=(sbyte)(uint)buff[buff_idx+8];
		        ply_en_data[efe_file_cnt][i][9+j*9]=(sbyte)(uint)buff[buff_idx+9];
		        buff_idx=buff_idx+10;
		      }
		}
	  }
	  if((buff_idx-or_buff) == efect_head[14])/* サインデータ */
	  {
		for(int i=0;i<efect_head[6];i++)
		{
		      // Each entry is a count byte and one header byte, then records of four 16-bit values
		      // followed by signed bytes, stored at stride KEY_DIR_3 from slot 1 and read
		      // KEY_DIR_7 bytes at a time.
		      ply_si_size[efe_file_cnt][i]= (sbyte)(uint)buff[buff_idx];
		      ply_si_data[efe_file_cnt][i]= new short[ply_si_size[efe_file_cnt][i]*KEY_DIR_3+1];
		      buff_idx++;
		      ply_si_data[efe_file_cnt][i][0]=(short)(buff[buff_idx]&255);
		      buff_idx++;
		      for(int j=0;j<ply_si_size[efe_file_cnt][i];j++)
		      {
		        ply_si_data[efe_file_cnt][i][1+j*KEY_DIR_3]=(short)(buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8);
		        ply_si_data[efe_file_cnt][i][2+j*KEY_DIR_3]=(short)(buff[buff_idx+2]&255|(buff[buff_idx+3]&255)<<8);
		        ply_si_data[efe_file_cnt][i][3+j*KEY_DIR_3]=(short)(buff[buff_idx+4]&255|(buff[buff_idx+5]&255)<<8);
		        ply_si_data[efe_file_cnt][i][4+j*KEY_DIR_3]=(short)(buff[buff_idx+6]&255|(buff[buff_idx+7]&255)<<8);
		        ply_si_data[efe_file_cnt][i][5+j*KEY_DIR_3]=(sbyte)(uint)buff[buff_idx+8];
		        ply_si_data[efe_file_cnt][i][6+j*KEY_DIR_3]=(sbyte)(uint)buff[buff_idx+9];
		        ply_si_data[efe_file_cnt][i][7+j*KEY_DIR_3]=(sbyte)(uint)buff[buff_idx+10];
		        ply_si_data[efe_file_cnt][i][8+j*KEY_DIR_3]=(sbyte)(uint)buff[buff_idx+11];
		        ply_si_data[efe_file_cnt][i][9+j*KEY_DIR_3]=(sbyte)(uint)buff[buff_idx+KEY_DIR_0];
		        ply_si_data[efe_file_cnt][i][10+j*KEY_DIR_3]=(sbyte)(uint)buff[buff_idx+KEY_DIR_1];
		        ply_si_data[efe_file_cnt][i][11+j*KEY_DIR_3]=(sbyte)(uint)buff[buff_idx+14];
		        ply_si_data[efe_file_cnt][i][KEY_DIR_0+j*KEY_DIR_3]=(sbyte)(uint)buff[buff_idx+KEY_DIR_3];
		        ply_si_data[efe_file_cnt][i][KEY_DIR_1+j*KEY_DIR_3]=(sbyte)(uint)buff[buff_idx+KEY_DIR_4];
		        ply_si_data[efe_file_cnt][i][14+j*KEY_DIR_3]=(sbyte)(uint)buff[buff_idx+KEY_DIR_5];
		        ply_si_data[efe_file_cnt][i][KEY_DIR_3+j*KEY_DIR_3]=(sbyte)(uint)buff[buff_idx+KEY_DIR_6];
		        buff_idx=buff_idx+KEY_DIR_7;
		      }
		}
	  }
	  if((buff_idx-or_buff) == efect_head[15])/* カームデータ */
	  {
		for(int i=0;i<efect_head[7];i++)
		{
		      // Same pattern with six 16-bit values per record, stored at stride KEY_DIR_1 from
		      // slot 1.
		      ply_km_size[efe_file_cnt][i]= (sbyte)(uint)buff[buff_idx];
		      ply_km_data[efe_file_cnt][i]= new short[ply_km_size[efe_file_cnt][i]*KEY_DIR_1+1];
		      buff_idx++;
		      ply_km_data[efe_file_cnt][i][0]=(short)(buff[buff_idx]&255);
		      buff_idx++;
		      for(int j=0;j<ply_km_size[efe_file_cnt][i];j++)
		      {
		        ply_km_data[efe_file_cnt][i][1+j*KEY_DIR_1]=(short)(buff[buff_idx]&255|(buff[buff_idx+1]&255)<<8);
		        ply_km_data[efe_file_cnt][i][2+j*KEY_DIR_1]=(short)(buff[buff_idx+2]&255|(buff[buff_idx+3]&255)<<8);
		        ply_km_data[efe_file_cnt][i][3+j*KEY_DIR_1]=(short)(buff[buff_idx+4]&255|(buff[buff_idx+5]&255)<<8);
		        ply_km_data[efe_file_cnt][i][4+j*KEY_DIR_1]=(short)(buff[buff_idx+6]&255|(buff[buff_idx+7]&255)<<8);
		        ply_km_data[efe_file_cnt][i][5+j*KEY_DIR_1]=(short)(buff[buff_idx+8]&255|(buff[buff_idx+9]&255)<<8);
		        ply_km_data[efe_file_cnt][i][6+j*KEY_DIR_1]=(short)(buff[buff_idx+10]&255|(buff[buff_idx+11]&255)<<8);
		        ply_km_data[efe_file_cnt][i][7+j*KEY_DIR_1]=(sbyte)(uint)buff[buff_idx+KEY_DIR_0];
		        ply_km_data[efe_file_cnt][i][8+j*KEY_DIR_1]=(sbyte)(uint)buff[buff_idx+KEY_DIR_1];
		        ply_km_data[efe_file_cnt][i][9+j*KEY_DIR_1]=(sbyte)(uint)buff[buff_idx+14];
		        ply_km_data[efe_file_cnt][i][10+j*KEY_DIR_1]=(sbyte)(uint)buff[buff_idx+KEY_DIR_3];
		        ply_km_data[efe_file_cnt][i][11+j*KEY_DIR_1]=(sbyte)(uint)buff[buff_idx+KEY_DIR_4];
		        ply_km_data[efe_file_cnt][i][KEY_DIR_0+j*KEY_DIR_1]=(sbyte)(uint)buff[buff_idx+KEY_DIR_5];
		        ply_km_data[efe_file_cnt][i][KEY_DIR_1+j*KEY_DIR_1]=(sbyte)(uint)buff[buff_idx+KEY_DIR_6];
		        buff_idx=buff_idx+KEY_DIR_7;
		      }
		}
	  }
	}
	void LoadEffectData(int file_name,int efe_file_cnt)
	{
	  // res_data_read fills gameLibWork.any_buff from resource file_name, and parsing starts at
	  // offset 0 only when the result is positive; otherwise the tables for efe_file_cnt keep
	  // whatever they held.
	  int buff_res= res_data_read(Glb.Wk.game_system.gameLibWork , file_name, Glb.Wk.game_system.gameLibWork.any_buff,0);
	  
		if(buff_res>0)
		{
	    	readb_efe_data(Glb.Wk.game_system.gameLibWork.any_buff,0,efe_file_cnt);
		}
	}
	void efe_buff_reset() 
	{
	/*  エフェクトリセット  */
		int i,j;
		// end_cnt is 1, so only table slot 0 is released. Each section's inner arrays are nulled
		// using the counts saved by readb_efe_data, then its size and data arrays; sections
		// already null are skipped, and readb_efe_data must run again before these tables are
		// read.
		int end_cnt;
		end_cnt=1;
		for(j=0;j<end_cnt;j++)
		{
	      if(ply_efe_data[j]!=null){
		for(i=0;i<EPtnDataCnt[j];i++) { 
	          ply_efe_data[j][i]=null;
	        }
	        ply_efe_size[j]=null;
	        ply_efe_data[j]=null;
	      }
	      if(ply_rol_data[j]!=null){
		for(i=0;i<RPtnDataCnt[j];i++) { 
	          ply_rol_data[j][i]=null;
	        }
	        ply_rol_size[j]=null;
	        ply_rol_data[j]=null;
	      }
	      if(ply_mov_data[j]!=null){
		for(i=0;i<MPtnDataCnt[j];i++) { 
	          ply_mov_data[j][i]=null;
	        }
	        ply_mov_size[j]=null;
	        ply_mov_data[j]=null;
	      }
	      if(ply_img_data[j]!=null){
		for(i=0;i<PtnDataCnt[j];i++) { 
	          ply_img_data[j][i]=null;
	        }
	        ply_img_size[j]=null;
	        ply_img_data[j]=null;
	      }
	      if(ply_li_data[j]!=null){
		for(i=0;i<LiPtnDataCnt[j];i++) { 
	          ply_li_data[j][i]=null;
	        }
	        ply_li_size[j]=null;
	        ply_li_data[j]=null;
	      }
	      if(ply_lip_data[j]!=null){
		// ply_lip_data uses the LiPtnDataCnt count because readb_efe_data allocates it from the
		// same header count as ply_li_data.
		for(i=0;i<LiPtnDataCnt[j];i++) { 
	          ply_lip_data[j][i]=null;
	        }
	        ply_lip_size[j]=null;
	        ply_lip_data[j]=null;
	      }
	      if(ply_en_data[j]!=null){
		for(i=0;i<EnPtnDataCnt[j];i++) { 
	          ply_en_data[j][i]=null;
	        }
	        ply_en_size[j]=null;
	        ply_en_data[j]=null;
	      }
	      if(ply_km_data[j]!=null){
		for(i=0;i<KmPtnDataCnt[j];i++) { 
	          ply_km_data[j][i]=null;
	        }
	        ply_km_size[j]=null;
	        ply_km_data[j]=null;
	      }
	      if(ply_si_data[j]!=null){
		for(i=0;i<SiPtnDataCnt[j];i++) { 
	          ply_si_data[j][i]=null;
	        }
	        ply_si_size[j]=null;
	        ply_si_data[j]=null;
	      }
	      // The cut and image number arrays are cleared without a null check.
	      ply_cut_no[j]=null;
	      ply_img_no[j]=null;
	    }
	}
	int efe_end_check() 
	{
	  // Counts the leading entries of efe_ani_idx for slot now_buff_no whose low byte is 0xff,
	  // stopping at KEY_DIR_29, and returns 1 when that count is nonzero and at least
	  // efe_buff_data_efe_ani_end_idx. Three leading 0xff entries with an end index of 3 give 1;
	  // after efe_init every entry is 0, so the count is 0 and the result is 0 whatever the end
	  // index.
	  int ani_cnt=0;		
	  
	  while((efe_ani_idx[(int)now_buff_no][ani_cnt]&0xff)==0xff) {ani_cnt++;if(ani_cnt==KEY_DIR_29){break;}}//あきそう
	  
	  if(efe_buff_data_efe_ani_end_idx[(int)now_buff_no] <= ani_cnt && ani_cnt!=0 ) {return 1;}
	  
	  return 0;
	}
	void  efe_init(int buff_no) 
	{
	  // Returns slot buff_no to its new state: effect number and file number -1, position zero,
	  // all KEY_DIR_29 animation counters and indices zero, end index -1, size 1.0. It also resets
	  // shared values (oku_flg, tenmetu_draw_flg, the img_ values and both animation scales), so
	  // initialising any one slot clears those for the effect being drawn.
	  int ani_j;
	
	  shared_data.efe_buff_data_efe_no[buff_no]=-1;     //新エフェクトだよーん
	  shared_data.efe_buff_data_x[buff_no]=0;
	  shared_data.efe_buff_data_y[buff_no]=0;
	  shared_data.efe_buff_data_z[buff_no]=0;
	  for(ani_j=0;ani_j<KEY_DIR_29;ani_j++){
	    efe_ani_cnt[buff_no][ani_j]=0;
	    efe_ani_idx[buff_no][ani_j]=0;
	  }
	  efe_buff_data_efe_ani_end_idx[buff_no]=-1;
	  efe_buff_data_wait_cnt[buff_no]=0;
	  efe_buff_data_end_flg[buff_no]=0;
	 
	  efe_buff_data_mode[buff_no]=0;
	  efe_buff_data_efe_file_no[buff_no]=-1;
	  efe_buff_data_size[buff_no]=1.0f;
	  all_efe_time[buff_no]=0;
	  oku_flg=0;
	  tenmetu_draw_flg=0;
	  //エフェクト効果リセット
	  img_scale_level=100;
	  img_kaiten_ang=0;
	  img_alpha_level=0;
	  img_hanten_mode=0;
	  efe_mov_ani_scale=4096;
	  efe_rol_ani_scale=4096;   //えんだみこれ４０９６ずーっときまってんじゃんよ・・・
	}
	
	void  efe_all_reset(int bmp_st,int cut_st) 
	{
		// Resets the shared drawing state first, then each of the 100 slots, so every per-slot
		// array must hold at least 100 entries; it finally clears next_control_free and the effect
		// request count and start index.
		int buff_no;
		
		efe_hen_init(bmp_st,cut_st);
		for(buff_no=0;buff_no<100;buff_no++)
		{
		      efe_init(buff_no);
		}
		next_control_free=0;
	
	  shared_data.effect_req_cnt=0;
	  shared_data.efe_req_idx_start=0;
	}
}	
