/*
 * デバイスシステム
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Holds a large set of public fields shared as mutable state. The code here reads and writes
	/// only _selNum, through icade_key_csr_init, icade_key_csr_get and icade_key_csr_set.
	/// </summary>
	private class SHARED_DATA
	{
		//----------------
		// この下編集の必要無し.
		public long menuKeyChk;
		/// <summary>
		/// UnityEngine.Inputがフレーム毎に初回fixedUpdateが呼ばれる前に読み込むバッファ
		/// </summary>
		public long analog_key_dir_flg;
		public long analog_key_dir_flg_old;

		public  float    sound_main_vol;
		public  int      sound_init_flg;
		public  int      se_not_req;
		public  int      sound_all_stop_flg;
		public  int      _soundFlg;
		// サウンドのボリューム変更用.
		public  int      bgm_no;
		public  int      bgm_wait;
		/// <summary>
		/// Allocated with 256 zeroed entries when the object is built, so indexes 0 to 255 are
		/// valid without further setup.
		/// </summary>
		public  int[] all_img=new int[256]; // オールテクスチャ
	
		public  int      offwidth;
		public  int      offheight;
		
		public  int      err_code, enable_vol, dialog_put_flg, crack_flg, spc_record_flg;
		public  int      sys_key_req_wait; // DEBUG用キー受け付けウェイト.
		public  int      touch_sensor_flg; // タッチパネル用センサー(使わなくても値は入っています)

		public  int[] analog_gage_x_w=new int[4]; // アナログパッドのゲージ,ワーク(BGM)			
		public  int[] analog_gage_y_w=new int[4]; // アナログパッドのゲージ,ワーク(BGM)
		
		public  int     analog_gage_y; // アナログパッドのゲージ,ワーク(BGM)
		public  int      analog_key_dir_idx_old;
		
		public  int	     spr_req_cnt, frate_high;
		public  int      system_nor_font, system_small_font, system_font;
		public  int[] sys_tex_font=new int[11];
		public  int      sys_window_flg;
		public  int      syswindow_key_on_wait;
			
		//---

		public  int      chr_key_icon_flg;
		public  int      key_spr_not_draw;
		
		public  int      not_chg_bgm;
		
		public  int      menu_select_flg;
		public   int     StringEdgeFlg;

		public  int      texture_spr_zoom; // Z_25対応.

		public  int      main_menu_flg;

		public short      menu_ply_idx;
		public  int      menu_str_num;
		public  int      menu_spr_start_no;
		public short[,]   menu_spr_ptn = new short[4,4];
		
		public  int      sys_spc_col_flg;
		public  int      sys_2d_ofs_x;
		public  int      sys_2d_ofs_y;

		public  int      fill_tex_no;
		public  int      map_write_texture;
	
		public  int      old_color_r;
		public  int      old_color_g;
		public  int      old_color_b;
		public  int      old_color_a;
		public  int      now_col;
		

		// 文字表示ルーチン.
		public  int      draw_string_add_x;
		public  int      code_string_add_x_w;

		public  int      sys_flag_3gs;
		public int      			dl_file_per;
		public  int    			dl_file_mode;

		public  int      chg_bgm;
		/// <summary>
		/// The array starts as 11 null references, so each KeyOfs element must be created before
		/// its ofsX or ofsY is written.
		/// </summary>
		public KeyOfs[] key_disp_ofs= new KeyOfs[11];
		public sbyte      alpha_mode;
		
		/// <summary>
		/// 最後に再生を始めたBGM
		/// </summary>
		public int                scr_bgm_stop;

		//演出関係
		
		public  sbyte      back_shake;
		public  int      menu_one_select; // 一回だけ渡す
		
		public  int      _cur_sel_wait;
		public  int      _selNum; // 現在の選択値
		public  int      _cur_next;
		public  int      _cur;
		
		public  int      not_sel_cnt; // 選択しない時間
		public  int      key_off_stop_cnt; // キーを放した時に停止するカウント
		public   int      menu_timer;
		
				// メニュー処理フラグ.
		public sbyte      precious_menu_flg; // 貴重品メニュー出力中フラグ.
		public  int      key_deg;

				// エフェクト管理
		public  int      efe_pri;
		
		public  bool      gamIniFlg;
		public   int     eve_skip_adr;

		//---

		public short[]   efe_tex_center = new short[436]; // エフェクトの中心位置を記憶( for Z_25 )

		/// <summary>
		/// These four arrays and efe_buff_data_efe_no below all have 100 entries, so code that
		/// indexes them together must keep indexes in 0 to 99.
		/// </summary>
		public short[]   efe_buff_data_x=new short[100] ;	/* 座標        */
		public short[]   efe_buff_data_y=new short[100] ;	/* ポインタ    */
		public short[]   efe_buff_data_z=new short[100] ;	/* Ｚ          */
		public short[]   efe_buff_data_flg=new short[100] ;
		public sbyte      sprite_hanten_flg;
		
		public sbyte      result_menu_flg, effect_data_num, now_effect_draw_flg, efe_chr_draw_flg;

		public int      kyu_timer; // 救急帰還用タイマー.
							  // ゲーム全体で使用するのでここに宣言しておく.
		
		public short[]  one_draw_efe_idx=new short[10];
		public sbyte     wait_ofs;
		// 1エフェクト１枚使用する時に使われるIDXを格納しておく.
		public short[]  efe_buff_data_efe_no=new short[100];

		public sbyte     pause_flg;
		
		public sbyte     draw_3d_flg;
		
		public short     draw_counter; // 3Dの描写に何を使ったかを調べる数.

		/// <summary>
		/// Only the outer array of 5 is allocated; each inner sbyte row stays null until it is
		/// assigned.
		/// </summary>
		public sbyte[][]  non_draw_count = new sbyte[5][]; // バイリニア関係
		
		public short[]  req_dam_sound= new short[180];
		
		public	sbyte		effect_req_cnt;
		public 	sbyte		scr_bgm_set_flg; /* 0 :No 1 :start 2 :stop
											3 :冬景色テーマ切り替( for Z )
											5 :状態をリクエストから直接反映に変更したので微妙になったので作った　*/
		public sbyte     system_key_wait;
		public int      btl_scr_ofs_x;
		public int      btl_scr_ofs_x_sub;
		public int      btl_scr_ofs_spd;
		public   short	 efe_req_idx_start;
		public short      cut_cen_idx;
		
		/// <summary>
		/// Both jagged arrays allocate 50 null rows; a row has to be assigned before any of its
		/// entries can be read or written.
		/// </summary>
		public short[][] btl_skl_snd_req=new short[50][];
		public short[][] btl_skl_snd_req_end=new short[50][];		
	}
	
	
	/// <summary>
	/// A pair of short offsets, used as the element type of SHARED_DATA.key_disp_ofs.
	/// </summary>
	private class KeyOfs
	{
		public short ofsX;
		public short ofsY;
	}
	
	private  class KeyPos
	{
		/// <summary>
		/// Each int argument is cast to short, which keeps only the low 16 bits when the build does
		/// not check overflow, so 40000 is stored as -25536. The rendou array reference is stored
		/// as given, so later changes to that array are seen through this KeyPos.
		/// </summary>
		public  KeyPos(int posX,int posY,int sizX,int sizY,int ofsX,int ofsY,int hitX,int hitY,int minX,int  minY,int maxX,int maxY,int  areaL,int  areaR,int  areaU,int  areaD,short[] rendou)
		{
			this.posX=(short)posX;
			this.posY=(short)posY;
			
			this.sizX=(short)sizX;
			this.sizY=(short)sizY;
			
			this.ofsX=(short)ofsX;
			this.ofsY=(short)ofsY;
			
			this.hitX=(short)hitX;
			this.hitY=(short)hitY;
		
			this.minX=(short)minX;
			this.minY=(short)minY;
			
			this.maxX=(short)maxX;
			this.maxY=(short)maxY;
			
			this.areaL=(short)areaL;
			this.areaR=(short)areaR;
			
			this.areaU=(short)areaU;
			this.areaD=(short)areaD;
			
			this.rendou=rendou;
		}
		
		public short posX,posY,sizX,sizY,ofsX,ofsY,hitX,hitY,minX,minY,maxX,maxY,areaL,areaR,areaU,areaD;
		public short[] rendou;
	}
	
	
	/// <summary>
	/// これを使って文字イメージを作る
	/// </summary>
	private  class FontStrReqPos
	{	public float x;
		public float y;
		public float r;		// 右端
		public float b;	
		public float sx;	// 文字の拡大率
		public float sy;
		public UnityEngine.Color col;

		public  int flg;	// 使われているかどうか
		public string str;	// 文字列

		public int cx;  // 図を切り出すときの左上の座標
		public int cy;
		public int cw;	// 幅
		public int ch;	// 高さ
	}
	
	
	/// <summary>
	/// A plain x, y, z float triple plus a wait counter, all zero after construction.
	/// </summary>
	public class KATAMUKI
	{
		public float x;
		public float y;
		public float z;
		public int init_wait;
		
		/// <summary>
		/// Sets the same values C# gives fields by default, so a new instance is all zeros either
		/// way.
		/// </summary>
		public KATAMUKI()
		{
			x=y=z=0;
			init_wait=0;
		}
	}

	public class GameWork
	{
		public long analog_key_dir_flg;
		public long analog_key_dir_flg_old;
		
		public int analog_key_dir_idx;
		public int analog_key_dir_idx_old;
		
		/// <summary>
		/// 触り方.
		/// </summary>
		public int key_deg;
		
		/// <summary>
		/// 押した強さ.
		/// </summary>
		public int key_dis;
		public int analog_gage_x, analog_gage_y;
		public int analog_gage_x_w, analog_gage_y_w;
		public string msg;
		
		public long key_buff; // 入力値を入れるバッファ.
		public long key;
		public long key_trg;
		public long key_cnter; // 長押し判定用.
		public long key_cnt; // キーを押した時間を取る用.
		
		/// <summary>
		/// ゲームの現在のモード
		/// </summary>
		public int gameMode;
		
		/// <summary>
		/// Zeroes only the direction and gauge fields. msg stays null and the key, gameMode and
		/// key_deg/key_dis fields keep their default zero.
		/// </summary>
		public GameWork()
		{
			this.analog_key_dir_flg = 0;
			this.analog_key_dir_flg_old = 0;
			
			this.analog_key_dir_idx = 0;		
			this.analog_key_dir_idx_old = 0;

			this.analog_gage_x =this. analog_gage_y = this.analog_gage_x_w = this.analog_gage_y_w = 0;
		}
	}
	
	public class ObjAniReq
	{
		public int obj_idx;
		public int mode;
		public int wait;
		public float fade_time;
		public string ani_name;
	}
    
	/// <summary>
	/// Handles two one-shot requests on the option grid whose current cell is (check_dim_key_csr_x,
	/// check_dim_key_csr_y). idx_cnt_tbl gives the number of columns in each row, syssave_idx_tbl
	/// gives the sys_save slot each row stores its choice in, and typ_tbl gives each row's type.
	/// The first block acts on icade_btn_num_trg and then clears it to -1. The second block acts on
	/// icade_opt_chg_btn, which it does not clear.
	/// </summary>
	void icade_opt_chk(sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl, sbyte[] typ_tbl)
	{
		
		if(icade_btn_num_trg!=-1)
		{
			// Trigger 1 wraps column 0 to the row's last column. For example, with idx_cnt_tbl[y]
			// of 3, x goes from 0 to 2. Any other column goes through icade_csr_move_num_set.
			if(icade_btn_num_trg==1)
			{
				if(check_dim_key_csr_x==0)
				{
					check_dim_key_csr_x = (int)idx_cnt_tbl[check_dim_key_csr_y] - 1;
				}
				else
				{
					icade_csr_move_num_set(check_dim_key_csr_x,check_dim_key_csr_y,0);
				}
				
			}
			else if(icade_btn_num_trg==3)
			{
				// Trigger 3 is the mirror case: the last column wraps to 0, and any other column
				// goes through icade_csr_move_num_set.
				if(check_dim_key_csr_x==idx_cnt_tbl[check_dim_key_csr_y]-1)
				{
				 	check_dim_key_csr_x = 0;
				}
				else
				{
					icade_csr_move_num_set(check_dim_key_csr_x,check_dim_key_csr_y,0);
				}
			}
			// Triggers 0 and 2 reset the column. A row of type 1 goes to column 0. Every other
			// row, including all rows when typ_tbl is null, goes to the value saved in sys_save
			// for that row.
			if(icade_btn_num_trg==0||icade_btn_num_trg==2)
			{
				GameLib lib = gameLibWork;
				int typeNumber = 0;
				 if(typ_tbl != null){
					typeNumber = typ_tbl[check_dim_key_csr_y];
				}
				
				const int ROUTE_A = 0;
				const int ROUTE_B = 1;
				
				int route =  ROUTE_B;
				
				if (typeNumber == 1)
					route = ROUTE_A;
				
				int numOfSysSaveTable = syssave_idx_tbl[check_dim_key_csr_y];
				
				switch (route)
				{
				case ROUTE_A:
					check_dim_key_csr_x = 0;
					break;
					
				case ROUTE_B:
					check_dim_key_csr_x = gameLibWork.sys_save[numOfSysSaveTable];
					break;
				
				default:
					break;
				}
				
				icade_csr_move_num_set(check_dim_key_csr_x,check_dim_key_csr_y,0);
			}
			icade_btn_num_trg=-1;
		}
		
		
		if(icade_opt_chg_btn!=-1)
		{
			if(typ_tbl!=null)
			{
				GameLib lib = gameLibWork; // 単純置きかえ用にローカル変数に格納.
				
				
				int l = 0;
				int len = 0;
				int tlen = 0;
				
				while(true)
				{
					// Walks the running total of row lengths to find the row that holds the flat
					// index icade_opt_chg_num. With lengths {3, 2} and index 4, row 0 ends at 3,
					// so the loop moves on and stops at row 1 (4 < 5). The loop has no bound, so
					// the index must be below the sum of all row lengths.
					len = (int)idx_cnt_tbl[l];
					if(icade_opt_chg_num < tlen+len)
					{
						break;
					}
					tlen += len;
					l += 1;
				}
				
				int set = l;
				int num = syssave_idx_tbl[set];
				int org = gameLibWork.sys_save[num];
				
				// Nothing happens when the row already holds the requested button.
				if(org != icade_opt_chg_btn)
				{
					l=0;
					
					// Scans rows until one whose sys_save slot number is 0, which ends the table.
					// Only other rows of type 1 are checked; the selected row's own type is not
					// tested.
					while(syssave_idx_tbl[l] != 0)
					{
						
						if(set != l)
						{
							
							if(typ_tbl[l]==1)
							{
								int cmbnum = syssave_idx_tbl[l];
								int  cmbset = gameLibWork.sys_save[cmbnum];
								
								// When another row already holds the requested button, the two
								// values are swapped, so no two type-1 rows end up with the same
								// button. If no such row exists, sys_save is left unchanged. After
								// a swap a sound plays, the settings are saved, and the joystick
								// mapping is rebuilt.
								if(cmbset == icade_opt_chg_btn)
								{
									
									gameLibWork.sys_save[cmbnum] = (sbyte)org;
									gameLibWork.sys_save[num] = (sbyte)icade_opt_chg_btn;
									
									snd_req_sub(lib, 14, 1);
									data_idx_save(lib, gameLibWork.sys_save, 0, 0,SYS_KEY_BUTTON_ON);
									icade_joy_data_work_set();
								}
							}
						}
						l += 1;
					}
				}
			}
		}
	}
	
    /// <summary>
    /// Counts the table up to its -1 end each call (12 entries), then indexes it by sysTim. The
    /// result pulses 100 up to 105 and back each 12 ticks. For example, sysTim 15 gives index 3,
    /// which is 103.
    /// </summary>
    int icade_csr_zoom_get()
    {
    	int[] rendou={ 100, 101, 102, 103, 104, 105, 105, 104, 103, 102, 101, 100 ,-1};
        GameLib lib = gameLibWork; // 単純置きかえ用にローカル変数に格納.
		int ret;

		int cnt=0;
		while(rendou[cnt]!=-1) cnt++;
		ret = rendou[lib.sysTim%cnt];
		return ret;
    }

    int icade_col_par_get()
    {
        return icade_col_par_get_sub( 1, gameLibWork.sysTim );
    }
    
    /// <summary>
    /// The float literals truncate to 87 and 62, so the 10-step cycle runs 100, 87, 75, 62, 50, 50,
    /// 62, 75, 87, 100. Each step lasts wait ticks: with wait 2 and time 7, 7/2 = 3 picks 62. wait
    /// must not be zero, or the division throws.
    /// </summary>
    int icade_col_par_get_sub(int wait, int time)
    {
        int[] rendou ={ 100, (int)(87.5F), 75, (int)(62.5F), 50, 50, (int)(62.5F), 75, (int)(87.5F), 100 ,-1};
		
		int cnt=0;
		while(rendou[cnt]!=-1) cnt++;
		return rendou[(time / wait) % cnt];
    }

    /// <summary>
    /// Cycles through 10 RGB values from white down to mid gray and back, one step per sysTim tick.
    /// For example, sysTim 24 gives index 4, which is 0x808080.
    /// </summary>
    int icade_fnt_col_get()
    {
    	int cnt=0;
    	int[] rendou =
        {
            0xffffff, 0xE0E0E0, 0xC0C0C0, 0xA0A0A0, 0x808080, 0x808080,
            0xA0A0A0, 0xC0C0C0, 0xE0E0E0, 0xffffff ,-1
        };
		while(rendou[cnt]!=-1) cnt++;
		
		
        return rendou[gameLibWork.sysTim%cnt];
    }

    /// <summary>
    /// True when any of buttons 0 to 3 is held; setState labels these up, right, down and left.
    /// </summary>
    bool icade_move_key_on()
    {
        bool ret = false; 
        int i;

        for(i=0;i<=3;i++)
        {
            if(icade_button_selected[i]){ ret=true;break;}
        }

        return ret;
    }

    /// <summary>
    /// -1 marks the cursor as unset, so the next icade_key_csr_get seeds it from its argument.
    /// </summary>
    void icade_key_csr_init()
    {
        shared_data._selNum = -1;
    }

    /// <summary>
    /// The argument is used only while the stored value is -1. After that, the stored value is
    /// returned and csr is ignored.
    /// </summary>
    int icade_key_csr_get(int csr)
    {
        if(shared_data._selNum==-1)
        {
            icade_key_csr_set(csr);
        }

        return shared_data._selNum;
    }

    void icade_key_csr_set(int csr)
    {
        shared_data._selNum=csr;
    	check_dem_key_csr_pos_set(csr, -1);
    }

    /// <summary>
    /// Clears the first KEY_DIR_0 entries of both button arrays. Setting icade_button_type_now to
    /// -1 stops setState from recording type bits until a key event sets a source type.
    /// icade_active is not changed here.
    /// </summary>
    void icade_init()
    {
        int i;
		for(i=0;i<KEY_DIR_0;i++) icade_button_selected[i]=false;
		for(i=0;i<KEY_DIR_0;i++) icade_button_type[i]=0;
		dim_key_reset();
        this.code_escape_on = false;
        this.code_menu_on = false;
        icade_button_type_now=-1;
        icade_btn_on_cnt=0;
        icade_joy_mem = 0;
    }

    /// <summary>
    /// Accepts only a single-bit button code. Any other value, including a combination of bits,
    /// leaves num at -1 and does nothing, as does any call while icade_active is false. For
    /// example, 1&lt;&lt;4 (16) gives num 4.
    /// </summary>
    void icade_setState(bool state, int button)
    {
        int num=-1;

        // ボタンコードを払い出し番号に変換  
		switch(button)
        {
		case 1<<0:	num = 0;	break;	//	上
		case 1<<1:	num = 1;	break;	//	右
		case 1<<2: num = 2;	break;	//	下
		case 1<<3:	num = 3;	break;	//	左
		case 1<<4:	num = 4;	break;	//	選択
		case 1<<5:	num = 5;	break;	//	戻る
		case 1<<6:	num = 6;	break;	//	一括
		case 1<<7:	num = 7;	break;	//	取消
		case 1<<8:	num = 8;	break;	//	アクセス1
		case 1<<9:	num = 9;	break;	//	アクセス2
		case 1<<10:	num = 10;	break;	//	アクセス3
		case 1<<11:	num = 11;	break;	//	アクセス4
        }

        if(num>=0 && icade_active)
        {
    		if(icade_button_type_now!=-1)
    		{
    			// A press ORs in the bit of the current input source type, and a release clears
    			// every type bit for the button. This runs before the change check below, so
    			// repeated presses from other sources still add their bits.
    			if(state)
    			{
        			icade_button_type[num] |= (short)(1<<icade_button_type_now);
        		}
        		else
        		{
        			icade_button_type[num] = 0;
        		}
    		}
            // Repeating a state the button already has changes nothing past this point.
            if(icade_button_selected[num]!=state)
            {
                icade_button_selected[num]=state;

    			//コード要望仕様書に従い入力が取られる条件を変更する
    			if((state)&&(this.sys_key_flg == 0))
    			{
    				this.sys_key_flg = 1;
    				this.sys_key_wait = 8;
    				
    				this.icade_btn_num = num;

					//setup menu csr move value.
					if(num>=4)
					{
						GameLib lib = gameLibWork; // 単純置きかえ用にローカル変数に格納.
						if(num==gameLibWork.sys_save[102])
						{
							this.sys_menu_csr_select = 1;
						}
					}
					else
					{
						switch(num)
						{
						case 0:	this.sys_menu_csr_add_x =  0;	this.sys_menu_csr_add_y = -1;	break;	//	上
						case 2:  this.sys_menu_csr_add_x =  0;	this.sys_menu_csr_add_y =  1;	break;	//	下
						case 3:  this.sys_menu_csr_add_x = -1;	this.sys_menu_csr_add_y =  0;	break;	//	左
						case 1:	this.sys_menu_csr_add_x =  1;	this.sys_menu_csr_add_y =  0;	break;	//	右
						}
					}
    			}
    			else
    			{
    				if(this.sys_key_flg!=0)
    				{
    					// Any release, or a press while busy, moves a nonzero sys_key_flg to 3.
    					// For action buttons, a select state of 2 becomes -1 and any other state
    					// becomes 0.
    					this.sys_key_flg=3;
    				}
					if(num>=4)
					{
						if(sys_menu_csr_select==2)
						{
							sys_menu_csr_select=-1;
						}
						else
						{
							sys_menu_csr_select=0;
						}
					}
    			}
            }
        }
    }

    void icade_buttonDown(int button)
    {
        icade_setState(true, button);
    }

    void icade_buttonUp(int button)
    {
        icade_setState(false, button);
    }

    /// <summary>
    /// Linear search of column 0 of icade_key_code_tbl, which ends at the row whose column 0 is -1.
    /// Returns the first matching row, or -1 if none matches.
    /// </summary>
    int icade_key_code_tbl_idx_get(int keyCode)
    {
        int i;
        int ret=-1;

        for(i=0;icade_key_code_tbl[i][0]!=-1;i++)
        {
        	if(icade_key_code_tbl[i][0] == keyCode)
        	{
        		ret = i;
        		break;
        	}
        }
        return ret;
    }

    /// <summary>
    /// Maps table key codes 0 to 40 to Unity keys and reports true only in the frame the key goes
    /// down. Codes outside that range return false. Codes 29, 30 and 31 map to joystick buttons 2,
    /// 3 and 1; the up and held checks below use the same mapping, so the three switches must be
    /// kept in step.
    /// </summary>
    bool key_code_event_down_chk(int code)
    {
        bool ret=false;
        switch(code)
        {
        case 0: ret=Input.GetKeyDown((KeyCode)KeyCode.W); break;		// W
        case 1: ret=Input.GetKeyDown((KeyCode)KeyCode.D); break;		// D
        case 2: ret=Input.GetKeyDown((KeyCode)KeyCode.X); break;		// X
        case 3: ret=Input.GetKeyDown((KeyCode)KeyCode.A); break;		// A
        case 4: ret=Input.GetKeyDown((KeyCode)KeyCode.Y); break;		// Y
        case 5: ret=Input.GetKeyDown((KeyCode)KeyCode.H); break;		// H
        case 6: ret=Input.GetKeyDown((KeyCode)KeyCode.U); break;		// U
        case 7: ret=Input.GetKeyDown((KeyCode)KeyCode.J); break;		// J
        case 8: ret=Input.GetKeyDown((KeyCode)KeyCode.I); break;		// I
        case 9: ret=Input.GetKeyDown((KeyCode)KeyCode.K); break;		// K
        case 10: ret=Input.GetKeyDown((KeyCode)KeyCode.O); break;		// O
        case 11: ret=Input.GetKeyDown((KeyCode)KeyCode.L); break;		// L
        case 12: ret=Input.GetKeyDown((KeyCode)KeyCode.E); break;		// E
        case 13: ret=Input.GetKeyDown((KeyCode)KeyCode.C); break;		// C
        case 14: ret=Input.GetKeyDown((KeyCode)KeyCode.Z); break;		// Z
        case 15: ret=Input.GetKeyDown((KeyCode)KeyCode.Q); break;		// Q
        case 16: ret=Input.GetKeyDown((KeyCode)KeyCode.T); break;		// T
        case 17: ret=Input.GetKeyDown((KeyCode)KeyCode.R); break;		// R
        case 18: ret=Input.GetKeyDown((KeyCode)KeyCode.F); break;		// F
        case 19: ret=Input.GetKeyDown((KeyCode)KeyCode.N); break;		// N
        case 20: ret=Input.GetKeyDown((KeyCode)KeyCode.M); break;		// M
        case 21: ret=Input.GetKeyDown((KeyCode)KeyCode.P); break;		// P
        case 22: ret=Input.GetKeyDown((KeyCode)KeyCode.G); break;		// G
        case 23: ret=Input.GetKeyDown((KeyCode)KeyCode.V); break;		// V
        case 24: ret=Input.GetKeyDown((KeyCode)KeyCode.UpArrow); break;		// UpArrow
        case 25: ret=Input.GetKeyDown((KeyCode)KeyCode.RightArrow); break;		// RightArrow
        case 26: ret=Input.GetKeyDown((KeyCode)KeyCode.DownArrow); break;		// DownArrow
        case 27: ret=Input.GetKeyDown((KeyCode)KeyCode.LeftArrow); break;		// LeftArrow
        case 28: ret=Input.GetKeyDown((KeyCode)KeyCode.JoystickButton0); break;	// JoystickButton0
        case 31: ret=Input.GetKeyDown((KeyCode)KeyCode.JoystickButton1); break;		// JoystickButton1
        case 29: ret=Input.GetKeyDown((KeyCode)KeyCode.JoystickButton2); break;	// JoystickButton2
        case 30: ret=Input.GetKeyDown((KeyCode)KeyCode.JoystickButton3); break;		// JoystickButton3
        case 32: ret=Input.GetKeyDown((KeyCode)KeyCode.LeftShift); break;		// LeftShift
        case 33: ret=Input.GetKeyDown((KeyCode)KeyCode.RightShift); break;		// RightShift
        case 34: ret=Input.GetKeyDown((KeyCode)KeyCode.Return); break;		// Return
        case 35: ret=Input.GetKeyDown((KeyCode)KeyCode.F1); break;			// F1
        case 36: ret=Input.GetKeyDown((KeyCode)KeyCode.F2); break;			// F2
        case 37: ret=Input.GetKeyDown((KeyCode)KeyCode.F3); break;			// F3
        case 38: ret=Input.GetKeyDown((KeyCode)KeyCode.F4); break;			// F4
        case 39: ret=Input.GetKeyDown((KeyCode)KeyCode.F5); break;			// F5
        case 40: ret=Input.GetKeyDown((KeyCode)KeyCode.F6); break;			// F6
        }

        return ret;
    }

    /// <summary>
    /// Same code-to-key mapping as the down check, but true only in the frame the key is released.
    /// </summary>
    bool key_code_event_up_chk(int code)
    {
        bool ret=false;
        switch(code)
        {
        case 0: ret=Input.GetKeyUp((KeyCode)KeyCode.W); break;		// W
        case 1: ret=Input.GetKeyUp((KeyCode)KeyCode.D); break;		// D
        case 2: ret=Input.GetKeyUp((KeyCode)KeyCode.X); break;		// X
        case 3: ret=Input.GetKeyUp((KeyCode)KeyCode.A); break;		// A
        case 4: ret=Input.GetKeyUp((KeyCode)KeyCode.Y); break;		// Y
        case 5: ret=Input.GetKeyUp((KeyCode)KeyCode.H); break;		// H
        case 6: ret=Input.GetKeyUp((KeyCode)KeyCode.U); break;		// U
        case 7: ret=Input.GetKeyUp((KeyCode)KeyCode.J); break;		// J
        case 8: ret=Input.GetKeyUp((KeyCode)KeyCode.I); break;		// I
        case 9: ret=Input.GetKeyUp((KeyCode)KeyCode.K); break;		// K
        case 10: ret=Input.GetKeyUp((KeyCode)KeyCode.O); break;		// O
        case 11: ret=Input.GetKeyUp((KeyCode)KeyCode.L); break;		// L
        case 12: ret=Input.GetKeyUp((KeyCode)KeyCode.E); break;		// E
        case 13: ret=Input.GetKeyUp((KeyCode)KeyCode.C); break;		// C
        case 14: ret=Input.GetKeyUp((KeyCode)KeyCode.Z); break;		// Z
        case 15: ret=Input.GetKeyUp((KeyCode)KeyCode.Q); break;		// Q
        case 16: ret=Input.GetKeyUp((KeyCode)KeyCode.T); break;		// T
        case 17: ret=Input.GetKeyUp((KeyCode)KeyCode.R); break;		// R
        case 18: ret=Input.GetKeyUp((KeyCode)KeyCode.F); break;		// F
        case 19: ret=Input.GetKeyUp((KeyCode)KeyCode.N); break;		// N
        case 20: ret=Input.GetKeyUp((KeyCode)KeyCode.M); break;		// M
        case 21: ret=Input.GetKeyUp((KeyCode)KeyCode.P); break;		// P
        case 22: ret=Input.GetKeyUp((KeyCode)KeyCode.G); break;		// G
        case 23: ret=Input.GetKeyUp((KeyCode)KeyCode.V); break;		// V
        case 24: ret=Input.GetKeyUp((KeyCode)KeyCode.UpArrow); break;		// UpArrow
        case 25: ret=Input.GetKeyUp((KeyCode)KeyCode.RightArrow); break;		// RightArrow
        case 26: ret=Input.GetKeyUp((KeyCode)KeyCode.DownArrow); break;		// DownArrow
        case 27: ret=Input.GetKeyUp((KeyCode)KeyCode.LeftArrow); break;		// LeftArrow
        case 28: ret=Input.GetKeyUp((KeyCode)KeyCode.JoystickButton0); break;	// JoystickButton0
        case 31: ret=Input.GetKeyUp((KeyCode)KeyCode.JoystickButton1); break;		// JoystickButton1
        case 29: ret=Input.GetKeyUp((KeyCode)KeyCode.JoystickButton2); break;	// JoystickButton2
        case 30: ret=Input.GetKeyUp((KeyCode)KeyCode.JoystickButton3); break;		// JoystickButton3
        case 32: ret=Input.GetKeyUp((KeyCode)KeyCode.LeftShift); break;		// LeftShift
        case 33: ret=Input.GetKeyUp((KeyCode)KeyCode.RightShift); break;		// RightShift
        case 34: ret=Input.GetKeyUp((KeyCode)KeyCode.Return); break;		// Return
        case 35: ret=Input.GetKeyUp((KeyCode)KeyCode.F1); break;			// F1
        case 36: ret=Input.GetKeyUp((KeyCode)KeyCode.F2); break;			// F2
        case 37: ret=Input.GetKeyUp((KeyCode)KeyCode.F3); break;			// F3
        case 38: ret=Input.GetKeyUp((KeyCode)KeyCode.F4); break;			// F4
        case 39: ret=Input.GetKeyUp((KeyCode)KeyCode.F5); break;			// F5
        case 40: ret=Input.GetKeyUp((KeyCode)KeyCode.F6); break;			// F6
        }

        return ret;
    }
    
    /// <summary>
    /// Same mapping again, true for every frame the key is held.
    /// </summary>
    bool key_code_event_now_chk(int code)
    {
        bool ret=false;
        switch(code)
        {
        case 0: ret=Input.GetKey((KeyCode)KeyCode.W); break;		// W
        case 1: ret=Input.GetKey((KeyCode)KeyCode.D); break;		// D
        case 2: ret=Input.GetKey((KeyCode)KeyCode.X); break;		// X
        case 3: ret=Input.GetKey((KeyCode)KeyCode.A); break;		// A
        case 4: ret=Input.GetKey((KeyCode)KeyCode.Y); break;		// Y
        case 5: ret=Input.GetKey((KeyCode)KeyCode.H); break;		// H
        case 6: ret=Input.GetKey((KeyCode)KeyCode.U); break;		// U
        case 7: ret=Input.GetKey((KeyCode)KeyCode.J); break;		// J
        case 8: ret=Input.GetKey((KeyCode)KeyCode.I); break;		// I
        case 9: ret=Input.GetKey((KeyCode)KeyCode.K); break;		// K
        case 10: ret=Input.GetKey((KeyCode)KeyCode.O); break;		// O
        case 11: ret=Input.GetKey((KeyCode)KeyCode.L); break;		// L
        case 12: ret=Input.GetKey((KeyCode)KeyCode.E); break;		// E
        case 13: ret=Input.GetKey((KeyCode)KeyCode.C); break;		// C
        case 14: ret=Input.GetKey((KeyCode)KeyCode.Z); break;		// Z
        case 15: ret=Input.GetKey((KeyCode)KeyCode.Q); break;		// Q
        case 16: ret=Input.GetKey((KeyCode)KeyCode.T); break;		// T
        case 17: ret=Input.GetKey((KeyCode)KeyCode.R); break;		// R
        case 18: ret=Input.GetKey((KeyCode)KeyCode.F); break;		// F
        case 19: ret=Input.GetKey((KeyCode)KeyCode.N); break;		// N
        case 20: ret=Input.GetKey((KeyCode)KeyCode.M); break;		// M
        case 21: ret=Input.GetKey((KeyCode)KeyCode.P); break;		// P
        case 22: ret=Input.GetKey((KeyCode)KeyCode.G); break;		// G
        case 23: ret=Input.GetKey((KeyCode)KeyCode.V); break;		// V
        case 24: ret=Input.GetKey((KeyCode)KeyCode.UpArrow); break;		// UpArrow
        case 25: ret=Input.GetKey((KeyCode)KeyCode.RightArrow); break;		// RightArrow
        case 26: ret=Input.GetKey((KeyCode)KeyCode.DownArrow); break;		// DownArrow
        case 27: ret=Input.GetKey((KeyCode)KeyCode.LeftArrow); break;		// LeftArrow
        case 28: ret=Input.GetKey((KeyCode)KeyCode.JoystickButton0); break;	// JoystickButton0
        case 31: ret=Input.GetKey((KeyCode)KeyCode.JoystickButton1); break;		// JoystickButton1
        case 29: ret=Input.GetKey((KeyCode)KeyCode.JoystickButton2); break;	// JoystickButton2
        case 30: ret=Input.GetKey((KeyCode)KeyCode.JoystickButton3); break;		// JoystickButton3
        case 32: ret=Input.GetKey((KeyCode)KeyCode.LeftShift); break;		// LeftShift
        case 33: ret=Input.GetKey((KeyCode)KeyCode.RightShift); break;		// RightShift
        case 34: ret=Input.GetKey((KeyCode)KeyCode.Return); break;		// Return
        case 35: ret=Input.GetKey((KeyCode)KeyCode.F1); break;			// F1
        case 36: ret=Input.GetKey((KeyCode)KeyCode.F2); break;			// F2
        case 37: ret=Input.GetKey((KeyCode)KeyCode.F3); break;			// F3
        case 38: ret=Input.GetKey((KeyCode)KeyCode.F4); break;			// F4
        case 39: ret=Input.GetKey((KeyCode)KeyCode.F5); break;			// F5
        case 40: ret=Input.GetKey((KeyCode)KeyCode.F6); break;			// F6
        }

        return ret;
    }

    /// <summary>
    /// Column 3 of each row chooses which event to watch: 0 means key down, anything else means key
    /// up. Only the first matching row is returned, so another row whose event happens in the same
    /// frame is not reported by this call.
    /// </summary>
    int icade_key_idx_get()
    {
        int i;
        int ret=-1;

        for(i=0; icade_key_code_tbl[i][0]!=-1; i++)
        {
        	if(icade_key_code_tbl[i][3]==0)
        	{
       			if(key_code_event_down_chk(icade_key_code_tbl[i][0]))
           		{
            		ret = i;
                	break;
            	}
        	}
        	else
        	{
        		if(key_code_event_up_chk(icade_key_code_tbl[i][0]))
           		{
            		ret = i;
                	break;
            	}
        	}
        }
        return ret;
    }

    /// <summary>
    /// Column 2 holds the button number directly unless bit 0x1000 is set. In that case the low 12
    /// bits index sys_save, which holds a remappable button number. For example, 0x1005 reads
    /// sys_save[5].
    /// </summary>
    int icade_key_code_idx_get(int id)
    {
        int ret = icade_key_code_tbl[id][2];
        if((ret&0x1000)!=0)
        {
            ret &= 0xfff;
            ret = gameLibWork.sys_save[ret];
        }
        return ret;
    }

    /// <summary>
    /// Releases buttons whose key-up event was not seen. Only rows with column 1 equal to 1
    /// (release action) and column 3 equal to 1 (up event) are checked. flg marks buttons still
    /// held by some mapped key, and flg_off marks buttons to release.
    /// </summary>
    void icade_key_err_release_chk()
    {
        int i, j, flg, flg_off, tmp;
        flg_off = flg = 0;

        for(i=0;icade_key_code_tbl[i][0]!=-1;i++)
        {
            if(icade_key_code_tbl[i][1]==1 && icade_key_code_tbl[i][3]==1) // アップダウンの組み合わせ
            {
                j = icade_key_code_idx_get( i ); // アサインシステム差し替えに対応
                
                tmp = icade_key_code_tbl[i][4]; // type

                // A row counts only when its button is held and was pressed from this row's source
                // type (column 4).
                if(icade_button_selected[j] && (icade_button_type[j] &(1<<tmp)) != 0)
                {
                    tmp = 1<<j;
                    // Once any row for a button finds its key held, that button stays in flg and
                    // is taken out of flg_off. So a button is released only when none of its
                    // mapped keys of a pressed type is still down.
                    if((flg & tmp)==0 && (!key_code_event_now_chk(icade_key_code_tbl[i][0])))
                    {
                        // 前フレームに入力された物で今は入力されてないのをエミュレート
                        this.icade_button_type_now = icade_key_code_tbl[i][4];
                        flg_off |= tmp;
                    }
                    else
                    {
                        // 他の入力があった+どれかが押されていたらOFFさせない
                        flg |= tmp;
                        flg_off &= ~tmp;
                    }
                }
            }
        }

        if(flg_off!=0)
        {
            // Releases through icade_buttonUp, so the normal release rules in setState apply. Only
            // bits below KEY_DIR_0 are checked.
            for(i=0;i<KEY_DIR_0;i++)
            {
                if((flg_off&(1<<i))!=0)
                {
                    this.icade_buttonUp(1<<i);
                }
            }
        }
    }

    /// <summary>
    /// Handles at most one table key event per call. Column 4 becomes the current source type, and
    /// column 1 chooses a press (0) or a release. The missed-release check runs only in calls where
    /// no event is found.
    /// </summary>
    public void icade_key_event_chk()
    {
        int idx = this.icade_key_idx_get();

        if(idx>=0)
        {
            int num = icade_key_code_idx_get(idx);
            this.icade_button_type_now = icade_key_code_tbl[idx][4];

            if(icade_key_code_tbl[idx][1]==0)
            {
                icade_buttonDown( (1<<num) );
            }
            else
            {
                icade_buttonUp( (1<<num) );
            }
        }
        else
        {
            icade_key_err_release_chk();
        }

        // setState ignores input while icade_active is false. If it starts false, the event found
        // in the first call is dropped and only later calls take effect.
        if(!this.icade_active)
        {
            this.icade_active = true;
        }
    }

}
