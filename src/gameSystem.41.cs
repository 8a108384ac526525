 
public partial class gameSystem {
	 	
	//*****************************************************
	//	文字列描画（改行コード）
	//*****************************************************
	int _code_drawString( GameLib app, string menustr, int start, int len, 
				 int x, int y, int put_flg, int put_cnt  ) {
		// Walks menustr from index start. Plain characters are drawn through code_string_draw, and
		// %-commands change drawing state or game state. put_cnt picks the pass: 65534 runs
		// commands with no drawing, values of 65534 and above apply game-state commands, and
		// values below 65534 show only the first put_cnt visible characters. The return value is 1
		// once an %E, %e or %T was parsed. Otherwise it is -1 when the scan reached the end and 0
		// when it stopped earlier. PUT_MODE_SFT moves the colour nibble of put_flg down to 0..15.
		const  int PUT_MODE_SFT = 8;

		// i is the scan position, and commands move it past their arguments. %j and %t borrow i as
		// scratch and restore it from app.str_num_idx before leaving. j counts loop steps only, so
		// len limits steps, not characters: a command with a long argument list still counts as
		// one step.
		int i,j,k,l;
		// c is the current character and, after '%', the command letter. c2 is the character after
		// a command letter, and it chooses between the parenthesised and the fixed-digit argument
		// forms. g is a sub-letter inside %m.
		char c,c2,g;
		// dy is added to y at every draw and icon position. It starts at 0, and its only other
		// assignment, in %@, also stores 0.
		int dy = 0;
		// mcount bounds both the main loop and the segment chaining inside %m.
		int mcount = 0;
		// Every line starts at this x; a newline returns x here.
		int mono_wid;
		string str;
		// displayStr holds characters not yet drawn. A newline, %B, %C, the per-character draw
		// step or the final draw after the loop flushes it. szPutStr gathers each piece drawn in
		// the per-character step.
		string displayStr, szPutStr;

		// Colour index passed to code_string_draw. It starts from bits 8 to 11 of put_flg and is
		// replaced later by %C (its digit, or app.item_col_idx for %C7) or by %w when an icon is
		// shown.
		int color;
		// center is handed to NumKeta and StrKeta and stays 0 here. draw is the low byte of
		// put_flg; while it is nonzero, text stays pending and is passed to code_string_draw as
		// the centring argument. but_col is the button colour given with each draw: %B sets it
		// from its digit, and %@ sets 2 for the selected button.
		int center,draw,but_col = 0;
		// Becomes 1 when %E, %e or %T is parsed, on any pass, and is then returned.
		int aw = 0;
		// Counts plain characters appended to displayStr; the partial pass compares it with
		// put_cnt.
		int num = 0;
		int px, py, pz, pw, ex;
		string character;
		// Reused to join displayStr with the next piece; its Length is set back to 0 after each
		// use so the next join starts empty.
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

			
		// Scratch used by %t and as the sixth number of %T.
		int cnt = 0;
		
		// A len of 0 is replaced by SYS_KEY_BUTTON_OFF as the step limit, so zero does not mean
		// that nothing is processed.
		if( len == 0 ) {
			len = SYS_KEY_BUTTON_OFF;
		}
		
		but_col = 0;
		mono_wid = x;
		// Example: put_flg 0x8301 gives draw 1 from the low byte and colour 3 from bits 8 to 11;
		// the mask below then leaves 0x8000.
		draw = put_flg & 0xff;
		color = ( put_flg & 0x0F00 ) >> PUT_MODE_SFT; 
		
		// After this put_flg is either 0 or 0x8000, and %C, %B and %G later switch it between
		// those two values. Together with draw, it decides after each step whether pending text is
		// drawn at once.
		put_flg &= 0x8000;		// 未読文字をスキップするかのフラグ
		
		displayStr = "";
		szPutStr = "";
		center = 0;
		
		// With bit 15 set and centring requested, the start moves left by half the width
		// get_str_width reports for the whole menustr, %-commands included. For example, a width
		// of 200 moves x 100 dots to the left.
		if( put_flg > 0 ) {
			if( draw != 0 ) {
				x -= ( get_str_width( menustr ) / 2 );
			}
		}
		
		mcount = menustr.Length;
		
		str = menustr;
		// The loop ends at the end of the string or after len steps, and the per-character draw
		// step can break out earlier. Commands reposition i so that the increment here lands on
		// the first character after their arguments.
		for( i = start, j = 0; i < mcount && j < len; i++, j++ ) {
			c = str[i];
			switch( c ) {

			// A newline draws the pending text on the current line, except on the 65534 pass. It
			// then moves down one font height and returns x to the line start. The newline is not
			// counted in num.
			case '\n': 	//改行
				if( put_cnt != 65534 ) {
					if( displayStr.Length > 0 ) {
						code_string_draw( app, displayStr, x, y, color, draw,but_col );
					}
				}
				y += app.fontHeight;
				x = mono_wid;
				displayStr = "";
				break;

			// The outer switch reuses c for the command letter, and the inner switch below
			// dispatches on it.
			case '%':	//命令
				c = str[++i];
				
				//	数値を取得する
				if( (str.Length > (i + 1)) && (str[i + 1] >= '0') && (str[i + 1] <= '9')) {
					// A single digit after the letter is read into k in advance, so "%C3" gives k
					// 3. Commands with longer or parenthesised arguments overwrite k later.
					k = str[i + 1] - 0x30;
				} else {
					k = 0;
				}
				// i now points at the character after the letter, which is the digit or '('.
				// Commands with no argument undo this with i -= 1. Others leave it for the loop
				// increment to skip, which is how one-digit commands consume their digit.
				i ++;
				switch( c ) {
				case '@':
					if( put_cnt != 65534 ) { // 文字数をカウントするときは以下の処理を無効にする
						dy = 0;
						// Two successive %@ markers describe one button. uin_cnt 0 writes columns
						// 0 and 1 of row 0, uin_cnt 1 writes columns 2 and 3 of row 0, and uin_cnt
						// 2 starts row 1. The stored x is the current x plus the width of the text
						// still pending, which is where the marker falls on the line.
						px = ( app.uin_cnt & 1 ) * 2;
						app.uin_posi[(app.uin_cnt>>1)][px] 
							= (short)( get_str_width( displayStr ) + x );
						app.uin_posi[(app.uin_cnt>>1)][px+1] = (short)y;
					
						// Only the first marker of a pair, with even uin_cnt, tests the selection,
						// so colour 2 applies from the start of the selected button's text.
						if( ( app.uin_cnt & 1 ) == 0 ) {
							if( app.sel_idx == ( app.uin_cnt >> 1 ) ) { 
								// 選択項目と一致したらフラグを立てる。
								but_col = 2;
							}
						}
						app.uin_cnt ++;
						// Outside the unlimited pass, a button marker sets the message counter to
						// its maximum and raises the local limit to 1980. The rest of the button
						// text is then drawn in this call instead of character by character.
						if( put_cnt < 65535 ) {
							app.scr_msg_put_cnt = app.scr_msg_cnt_max;
							put_cnt = 1980;
						}
					}
					// %@ takes no argument, so this cancels the skip prepared before the switch.
					i -= 1;
					break;
				case '~':
					// With the loop increment, the three characters after '~' are passed over
					// unread.
					i += 2;
					break;
					
					
				// %D(k) stores 0 in flag k, %U(k) stores 1, %F(k,l) stores l, and %f(k,l) adds l
				// to the current value. For example, %f(30,2) with scr_flg[30] at 5 stores 7.
				// Arguments are parsed on every pass, so i always moves past them.
				case 'D':	//スイッチチェック
				case 'F':
				case 'U':
				case 'f':
					// Each str_num_get call reads one number from app.str_num_idx and leaves
					// app.str_num_idx after it and its terminator. Later reads continue from
					// there, and i is finally set one before that position.
					app.str_num_idx = i + 1;
					l = 0;

					if( c != 'F'
					&&  c != 'f' ) {
						k = str_num_get( app, menustr, app.str_num_idx, ")" );
					} else  {
						k = str_num_get( app, menustr, app.str_num_idx, ",)" );
						l = str_num_get( app, menustr, app.str_num_idx, ",)" );
					}
					// The change runs only on passes with put_cnt of 65534 or more, and once per
					// occurrence. Bit mes_flg_cnt of mes_flg_bit marks that occurrence as done,
					// and the counter advances only after a run. A set bit skips the command
					// without moving the counter.
					i = app.str_num_idx - 1;

					//スイッチのセット
					if( put_cnt >= 65534 
					&& (( app.mes_flg_bit >> app.mes_flg_cnt ) & 1) == 0 ) {

						if( c == 'U' ) {
							l = 1;
						} else if( c == 'f' ) {
							l += app.scr_flg[k];
						}
						
						scr_flg_set( app, k, l );
						
						app.chrMakChk = true;

						// The bit index wraps with & 0x1f, so a 33rd occurrence reuses bit 0.
						app.mes_flg_bit |= ( 1 << ( app.mes_flg_cnt & 0x1f ) );
						app.mes_flg_cnt ++;
					}
					break;
				// %A(k,l) adds l to variable k, and %H(k,l) stores l. For example, %A(10,-3) with
				// scr_hensu[10] at 8 stores 5. Both are guarded once per occurrence by mes_hen_bit
				// and mes_hen_cnt, in the same way as the flag commands.
				case 'A':	    //数値チェック
				case 'H':
					app.str_num_idx = i + 1;

					k = str_num_get( app, menustr, app.str_num_idx, ",)" );
					l = str_num_get( app, menustr, app.str_num_idx, ",)" );
					i = app.str_num_idx - 1;

					//スイッチのセット
					if( put_cnt >= 65534 
					&& (( app.mes_hen_bit >> app.mes_hen_cnt ) & 1) == 0 ) {

						if( c == 'A' ) {
							l += app.scr_hensu[k];
						}
						
						scr_hensu_set( app, k, l );
						
						app.chrMakChk = true;
						
						app.mes_hen_bit |= ( 1 << ( app.mes_hen_cnt & 0x1f ) );
						app.mes_hen_cnt ++;
					}
					break;
				// Appends code_put_work[k], formatted by NumKeta, to the pending text, so it is
				// drawn together with the surrounding characters.
				case 'W':
					stringBuilder.Append( displayStr );
					stringBuilder.Append( NumKeta( app, app.code_put_work[k], center ) );
					displayStr = stringBuilder.ToString();
					stringBuilder.Length = 0;
					break;
				// %w0 and %w1 insert code_put_work_str[0] or [1] and then shift x left by half the
				// width of the pending text. %w2 and %w3 insert the same two entries without the
				// shift.
				case 'w':
					px = 0;
					if( k >= 2 ) {
						k = k - 2;
						px = 1;
					}
					stringBuilder.Append( displayStr );
					stringBuilder.Append( StrKeta( app, app.code_put_work_str[k], center ));
					displayStr = stringBuilder.ToString();
					stringBuilder.Length = 0;

					if( px == 0 ) {
						x -= ( get_str_width( displayStr ) / 2 );
					}
					if( app.scr_hensu[318] != 0 && put_cnt != 65534 ) {
						draw_ptn( app, app.item_col_idx2, x-18-8, y+dy-18+6 );
						color = app.item_col_idx;
					}
					break;
				
				//%Cアイテムの種類
				case 'C':
					// %C changes the colour. Pending text is drawn first in the old colour. With
					// centring on, x is first set to 480 minus half of app.cur_msg_len, so 300
					// gives 330, and centring stays off until a %G.
					if( put_cnt != 65534 && put_flg == 0 && displayStr.Length > 0 ) {
						if( draw != 0 ) { // センタリングするか ?
							x = 480 - app.cur_msg_len / 2; // 文字全体でセンタリングする
							if( 	app.scr_msg_disp_up_flg == 0 &&
								app.scr_msg_wait == 2 ) {
								x = 480 - app.cur_msg_len / 2; // 文字全体でセンタリングする
							}
							app.cur_msg_len = 0;
							draw = 0;
						}

						code_string_draw( app, displayStr, x, y+dy, color, draw, but_col );
						x += get_str_width( displayStr );
						displayStr = "";
					} else if( draw != 0 ) {
						
						// With nothing pending, the same centring is applied, so text after %C
						// starts at the centred position.
						draw = 0;
						x = 480 - app.cur_msg_len / 2; // 文字全体でセンタリングする
						if( 	app.scr_msg_disp_up_flg == 0 &&
							app.scr_msg_wait == 2 ) {
							x = 480 - app.cur_msg_len / 2; // 文字全体でセンタリングする
						}
						app.cur_msg_len = 0;
					}
					// %C7 selects the item colour set by %i or %I. When scr_hensu[318] is 0, a
					// pattern is set and drawing is allowed, the icon is drawn at the current x, 5
					// dots above y. In every %C7 case x moves 38 dots right. Any other digit is
					// used as the colour directly.
					if( k == 7 ) {

						if( app.scr_hensu[318] == 0 && put_cnt != 65534 && app.item_col_idx2 != -1 ) {
							draw_ptn( app, app.item_col_idx2, x, y+dy-18+13 );
						}
						color = app.item_col_idx;
						x += 38;
					} else {
						color = k;
					}
					// A nonzero put_flg with draw 0 turns the per-character draw step back on.
					put_flg = 0x8000;
					break;

				//%G画面中央
				case 'G':
					// %G centres the following text on x 480. Setting draw keeps the text pending
					// until a %C, a newline or the end, and put_flg 0 turns off the per-character
					// step. The loop increment skips the character after G.
					x = 480;
					if( 	app.scr_msg_disp_up_flg == 0 &&
					     	app.scr_msg_wait == 2 ) {
						x = 480;
					}
					put_flg = 0;
					draw = 1;
					app.cur_center_flg = 1;
		
					//　コードの処理自体が先に進みすぎないための処理
					if( put_cnt < 65534 ) {
						app.scr_msg_put_cnt = app.scr_msg_cnt_max;
					}		
					break;


				//%Bやめるボタン背景
				case 'B':
					// %B sets the button colour for the text that follows. Text pending before it
					// is drawn first with the previous colour, and x moves past it.
					if( put_cnt != 65534 && put_flg == 0 && displayStr.Length > 0 ) {
						code_string_draw( app, displayStr, x, y+dy, color, draw,but_col );
						x += get_str_width( displayStr );
						displayStr = "";
					}
					but_col = k;
					put_flg = 0x8000;
					break;

				// %K(n) is parsed on every pass. It changes values only on executing passes while
				// mes_medal_flg is 0, and this branch sets that flag to 1.
				case 'K':
					c2 = str[i];

					if( c2 == '(' ) {
						app.str_num_idx = i + 1;

						k = str_num_get( app, menustr, app.str_num_idx, ",)" );

						i = app.str_num_idx - 1;

						if( put_cnt >= 65534 && app.mes_medal_flg == 0 )
						{
							// n is added and the result is clamped to 0..9999, so 9990 plus 20
							// stores 9999. A negative n also adds its magnitude to the wide value
							// at 1007, capped at 99999999.
							app.scr_hensu[255] += (short)k;
							if( app.scr_hensu[255] >= 9999 ) {
								app.scr_hensu[255] = 9999;
							} else if( app.scr_hensu[255] < 0 ) {
								app.scr_hensu[255] = 0;
							}

							if( k < 0 ) {
								sint_add( app, app.scr_hensu, 1007, ( k * -1 ) );
								if( sint_get( app, app.scr_hensu, 1007 ) > 99999999 ) {
									sint_set( app, app.scr_hensu, 1007, 99999999 );
								}
							}

							app.mes_medal_flg = 1;
						}
					}
					break;

				// 添字インデックス変更
				case 'h':
					// %h reads one digit and then two digits, so "%h512" gives 5 and 12. 5 is
					// above 3, so tere_type becomes 1 and the slot becomes 1. bup_set runs when
					// the slot is 3 or its stored number differs; otherwise only bits 0 and 9 of
					// cptDrw are raised. int.Parse throws on non-digit characters.
					if( put_cnt >= 65534 )  {

						app.face_type = 0;
						app.mouth_type = 0;
						app.tere_type = 0;

						k = int.Parse( menustr.Substring( i, 1 ) );
						l = int.Parse( menustr.Substring( i + 1, 2 ) );

						if( k > 3 ) {
							app.tere_type = 1;
							k = k - 4;
						}

						if( k == 3 || app.bupOldNum[k] != l ) {
							bup_set( app, l, k );
						} else {
							app.cptDrw |= 1<<0;
							app.cptDrw |= 1<<9;
						}
					}
					// Moves past the three digits on every pass, whether or not they were applied.
					i = i + 2;
					break;
					
				//	顔添字選択　拡張版
				case 'l':
					// %l reads seven digits: slot, two-digit picture, two-digit face and two-digit
					// mouth. Slots 4 to 6 give tere_type 1. Slots 7 and up give tere_type 2 and
					// split face and mouth into tens and units. So "%l8120537" gives slot 1,
					// picture 12, face sub 0 with face 5, and mouth sub 3 with mouth 7.
					if( put_cnt >= 65534 ) {

						app.face_type = 0;
						app.mouth_type = 0;
						app.tere_type = 0;

						app.face_sub_type = 0;
						app.mouth_sub_type = 0;

						k = int.Parse(menustr.Substring( i, 1 ));
						l = int.Parse(menustr.Substring( i+1, 2 ));
						app.face_type = (sbyte)int.Parse(menustr.Substring( i+3, 2 ));
						app.mouth_type = (sbyte)int.Parse(menustr.Substring( i+5, 2 ));

						if( k > 3 ) {
							 if( k >= 7 ) {
							 	app.tere_type = 2;
								k = k - 7;
								app.face_sub_type = (sbyte)( app.face_type / 10 );
								app.mouth_sub_type = (sbyte)( app.mouth_type / 10 );
								app.face_type = (sbyte)( app.face_type % 10 );
								app.mouth_type = (sbyte)( app.mouth_type % 10 );
							} else {
								app.tere_type = 1;
								k = k - 4;
							}
						}

						if( k == 3 || app.bupOldNum[k] != l ) {
							bup_set( app, l, k );
						} else {
							app.cptDrw |= 1<<0;
							app.cptDrw |= 1<<9;
						}
					}
					// The seven digits are consumed on every pass.
					i = i + 6;
					break;
					
					
				// %E starts an effect, written as %E(type,time,x,y,size) or as nine digits split
				// 1,2,2,2,2. It sets aw so the caller gets 1. A new effect is set up only while
				// app.efe_draw_flg is 0.
				case 'E':	// エフェクト実行
					aw = 1;
					c2 = str[i];
					if( app.efe_draw_flg == 0 ) {
						if( c2 == '(' ) {
							app.str_num_idx = i + 1;

							l = str_num_get( app, menustr, app.str_num_idx, ",)" );		// 種類
							k = str_num_get( app, menustr, app.str_num_idx, ",)" );		// 時間
							px = str_num_get( app, menustr, app.str_num_idx, ",)" );		// X位置
							py = str_num_get( app, menustr, app.str_num_idx, ",)" );	// Y位置
							pz = str_num_get( app, menustr, app.str_num_idx, ",)" );	// 大きさ

							i = app.str_num_idx - 1;

							if( put_cnt >= 65534 ) {
								efe_set( app, l, k, px, py, pz );
							}
						} else {
							if( put_cnt >= 65534 ) {
								k = int.Parse(menustr.Substring( i, 1 ));
								efe_set( app, k, int.Parse(menustr.Substring( i+1, 2 )), int.Parse(menustr.Substring( i+3, 2 )), int.Parse(menustr.Substring( i+5, 2 )), int.Parse(menustr.Substring( i+7, 2 )) );
							}
							i = i + 8;
						}
						
						// After a start, efe_draw_next_bg 99 becomes 0 and 9 is replaced by
						// scr_hensu[1090]; other values are kept.
						if( put_cnt >= 65534 ) {
							//	背景画像はここでセットする。
							if( app.efe_draw_next_bg == 99 ) {
								app.efe_draw_next_bg = 0;
							} else if( app.efe_draw_next_bg == 9 ) {
								app.efe_draw_next_bg = (short)app.scr_hensu[1090];
							}
						}
					} else {
						// While an effect runs, each executing pass advances it with disp_efe_ctrl
						// until bit 128 appears. If that bit appears and a key wait is pending,
						// efe_draw_key_wait becomes 2. The arguments are then passed over: the
						// parenthesised form by a read that ends at ')', and the digit form by
						// eight characters plus the increment.
						if( put_cnt >= 65534 && ( app.efe_draw_flg & 128 ) == 0 ) {
							disp_efe_ctrl( app );

							if( ( app.efe_draw_flg & 128 ) != 0 ) {
								if( app.efe_draw_key_wait != 0 ) {
									app.efe_draw_key_wait = 2;
								}
							}
						}
						if( c2 == '(' ) {
							app.str_num_idx = i + 1;

							str_num_get( app, menustr, app.str_num_idx, ")" );
							i = app.str_num_idx - 1;
						} else {
							i = i + 8;
						}
					}
					break;


				// %MKLL sends K 0 through scr_bgm_req_flg and any other K through scr_snd_req_flg.
				// Once set, each flag blocks further requests of its kind while it stays set.
				// Three characters are consumed on every pass.
				case 'M':	    // 効果音、BGM
					if( put_cnt >= 65534 ) {

						k = int.Parse(menustr.Substring( i, 1 ));
						l = int.Parse(menustr.Substring( i+1, 2 ));

						if( k == 0 ) {
							if( app.scr_bgm_req_flg == 0 ) {
								scr_snd_req( app, k, l );
								app.scr_bgm_req_flg = 1;
							}
						}
						else {
							if( app.scr_snd_req_flg == 0 ) {
								scr_snd_req( app, k, l );
								app.scr_snd_req_flg = 1;
							}
						}
					}
					i = i + 2;
					break;


				// %NKK acts only when the code changes. 99 sets bup_active_num to -1, codes below
				// 10 also become bup_active_num, and codes 10 to 98 map to KEY_DIR_1. Two
				// characters are consumed.
				case 'N':	//吹き出しの方向指定
					if( put_cnt >= 65534 ) {
						k = int.Parse(menustr.Substring(i,2));
						if( app.name_win_cod != k ) {
							app.name_win_cod = (sbyte)k;
							if( app.name_win_cod != 99 ) {
								app.name_win_idx = app.name_win_cod;
								if( app.name_win_cod < 10 ) {
									app.bup_active_num = app.name_win_cod;
								} else {
									app.bup_active_num = KEY_DIR_1;
								}
							} else {
								app.bup_active_num = -1;
							}
						}
					}
					i ++;
					break;

				// %i(cat,idx[,count]) checks item item_base_tbl[cat]+idx with item_chk mode 1 and
				// puts the result in scr_flg[1]. count is 1 when ')' follows idx. It also records
				// the icon and colour 10+cat for %C7 and %w. The short form %iNN checks item NN
				// and leaves icon and colour alone. Each occurrence runs once, through
				// item_set_flg and item_set_cnt.
				case 'i':	// アイテムの所持チェック
					c2 = str[i];
					if( c2 == '(' ) {
						app.str_num_idx = i + 1;
						px = str_num_get( app, menustr, app.str_num_idx, ",)" );
						k = str_num_get( app, menustr, app.str_num_idx, ",)" );
						l = 1;
						if( app.str_end_cod != ')' ) {
							l = str_num_get( app, menustr, app.str_num_idx, ",)" );
						}
						i = app.str_num_idx - 1;

						if( put_cnt >= 65534 && 
							( ( app.item_set_flg >> app.item_set_cnt ) & 1) == 0 ) {
							app.item_col_idx2 = item_icon_ptn_get( app, item_base_tbl[px] + k );
							app.item_col_idx = 10 + px;
							app.item_chk_cnt = l;
							app.scr_flg[1] = (sbyte)item_chk( app, item_base_tbl[px] + k, 1 );
							app.item_set_flg |= ( 1 << ( app.item_set_cnt & 0x1f ) );
							app.item_set_cnt ++;
						}
					} else {
						if( put_cnt >= 65534 && 
							( ( app.item_set_flg >> app.item_set_cnt ) & 1) == 0 ) {
							k = int.Parse(menustr.Substring( i, 2 ));
							app.scr_flg[1] = (sbyte)item_chk( app, k, 1 );
							app.item_set_flg |= ( 1 << ( app.item_set_cnt & 0x1f ) );
							app.item_set_cnt ++;
						}
						i = i + 1;
					}
					break;

				// Same layout as %i, but item_chk runs with mode 0 and the once-per-occurrence
				// guard uses item_clr_flg and item_clr_cnt.
				case 'I':	// アイテムの所持消去
					c2 = str[i];
					
					if( c2 == '(' ) {
						app.str_num_idx = i + 1;
						px = str_num_get( app, menustr, app.str_num_idx , ",)" );
						k = str_num_get( app, menustr, app.str_num_idx , ",)" );
						l = 1;
						if( app.str_end_cod != ')' ) {
							l = str_num_get( app, menustr, app.str_num_idx , ",)" );
						}
						i = app.str_num_idx - 1;

						if( put_cnt >= 65534 &&	
							((app.item_clr_flg >> app.item_clr_cnt) & 1) == 0  ) {
							app.item_col_idx2 = item_icon_ptn_get( app, item_base_tbl[px] + k );
							app.item_col_idx = 10 + px;
							app.item_chk_cnt = l;
							app.scr_flg[1] = (sbyte)item_chk( app, item_base_tbl[px] + k, 0 );
							app.item_clr_flg |= ( 1 << ( app.item_clr_cnt & 0x1f ) );
							app.item_clr_cnt ++;
						}
					} else {
						if( put_cnt >= 65534 ) {
							k = int.Parse(menustr.Substring( i, 2 ));
							if( ((app.item_clr_flg >> app.item_clr_cnt ) & 1) == 0 ) {
								app.scr_flg[1] = (sbyte)item_chk( app, k, 0 );
								app.item_clr_flg |= ( 1 << ( app.item_clr_cnt & 0x1f ) );
								app.item_clr_cnt ++;
							}
						}
						i = i + 1;
					}
					break;

				// %j picks a branch from groups written as conditions, then ':', then labels, with
				// groups separated by '#'. The conditions of a group are combined with AND. At
				// ':', reading switches to labels, each with an optional map, x, y and direction.
				// Only executing passes evaluate, and only while msg_if_jyoken is -1; other passes
				// only skip the arguments.
				case 'j':		//ジャンプ
					app.str_num_idx = i + 1;
					app.str_end_cod = '\0';

					// i is borrowed as the result, 0 for pass and 1 for fail, and later as the
					// index of the chosen label. It is restored from app.str_num_idx at the end,
					// so nothing in between may treat it as a position. px is 0 while conditions
					// are read and 1 while labels are read.
					l = k = i = px = 0;
					
					if( put_cnt >= 65534
					&& app.msg_if_jyoken == -1 ) {
						app.msg_if_jmp_cnt = 0;

						while( app.str_end_cod != ')' ) {
							if( px == 0 ) {
								msg_cmd_get(app,  menustr, app.str_num_idx, "&:,)" );
								if( app.msg_num_cnt > 0 ) {
									if( app.msg_cmd_str == "FON" ) {
										// FON fails when bit 0 of the flag is clear, and FOF fails
										// when it is set. FEQ fails when the flag differs from the
										// value, FDE when it is smaller and FSE when it is larger,
										// so FDE means at least and FSE means at most.
										if( (app.scr_flg[app.msg_num[0]]&1) == 0 ) {
											i = 1;
										}
									} else if( app.msg_cmd_str == "FOF" ) {
										if( (app.scr_flg[app.msg_num[0]]&1) != 0 ) {
											i = 1;
										}
									} else if( app.msg_cmd_str == "FEQ" ) {
										if( app.scr_flg[app.msg_num[0]] != app.msg_num[1] ) {
											i = 1;
										}
									} else if( app.msg_cmd_str == "FDE" ) {
										if( app.scr_flg[app.msg_num[0]] < app.msg_num[1] ) {
											i = 1;
										}
									} else if( app.msg_cmd_str == "FSE" ) {
										if( app.scr_flg[app.msg_num[0]] > app.msg_num[1] ) {
											i = 1;
										}
									} else if( app.msg_cmd_str == "HEQ" ) {
										// The H conditions first call hen_calc_chk for the
										// variable. HEQ and HNE compare through
										// hensu_chk_data_get, while HDE and HSE compare scr_hensu
										// directly with the same at-least and at-most rule.
										hen_calc_chk( app, app.msg_num[0] );
										if( hensu_chk_data_get( app, app.msg_num[0], app.msg_num[1] )
										 != app.msg_num[1] ) {
											i = 1;
										}
									} else if( app.msg_cmd_str == "HNE" ) {
										hen_calc_chk( app, app.msg_num[0] );
										if( hensu_chk_data_get( app, app.msg_num[0], app.msg_num[1] ) 
										 == app.msg_num[1] ) {
											i = 1;
										}
									} else if( app.msg_cmd_str == "HDE" ) {
										hen_calc_chk( app, app.msg_num[0] );
										if( app.scr_hensu[app.msg_num[0]] < app.msg_num[1] ) {
											i = 1;
										}
									} else if( app.msg_cmd_str == "HSE" ) {
										hen_calc_chk( app, app.msg_num[0] );
										if( app.scr_hensu[app.msg_num[0]] > app.msg_num[1] ) {
											i = 1;
										}
									} else if( app.msg_cmd_str == "HBIT" ) {
										hen_calc_chk( app, app.msg_num[0] );
										// HBIT(n,a,b) fails when sint_bit_get returns 0 for index
										// b+1.
										if( sint_bit_get( app, app.scr_hensu, app.msg_num[0], app.msg_num[1], (app.msg_num[2] + 1) ) == 0 ) {
											i = 1;
										}
									} else if( app.msg_cmd_str == "IEQ2" ) {
										// The item conditions ending in 2 compare the held count
										// from get_have_item_num for item item_base_tbl[cat]+idx.
										// IEQ2 needs equality, IDE2 at least and ISE2 at most the
										// third number.
										k = app.msg_num[0];
										l = item_base_tbl[k] + app.msg_num[1];

										if( get_have_item_num( app, (short)l, 0 ) != app.msg_num[2] ) {
											i = 1;
										}

									} else if( app.msg_cmd_str == "IDE2" ) {
										k = app.msg_num[0];
										l = item_base_tbl[k] + app.msg_num[1];

										if( get_have_item_num( app, (short)l, 0 ) < app.msg_num[2] ) {
											i = 1;
										}

									} else if( app.msg_cmd_str == "ISE2" ) {
										k = app.msg_num[0];
										l = item_base_tbl[k] + app.msg_num[1];

										if( get_have_item_num( app, (short)l, 0 ) > app.msg_num[2] ) {
											i = 1;
										}

									} else if( app.msg_cmd_str == "IEQ" ) {
										// IEQ, IDE and ISE read the low byte of a flag instead.
										// Ids below 264 use flag 660+id and other ids use
										// 600+id-264, so id 10 reads scr_flg[670] and id 270 reads
										// scr_flg[606].
										k = app.msg_num[0];
										if( item_base_tbl[k] + app.msg_num[1] < 264 ) {
											l = 660 + item_base_tbl[k] + app.msg_num[1];
										} else {
											l = 600 + item_base_tbl[k] + app.msg_num[1] - 264;
										}
										if( ( app.scr_flg[l] & 0xff ) != app.msg_num[2] ) {
											i = 1;
										}
									} else if( app.msg_cmd_str == "IDE" ) {
										k = app.msg_num[0];
										if( item_base_tbl[k] + app.msg_num[1] < 264 ) {
											l = 660 + item_base_tbl[k] + app.msg_num[1];
										} else {
											l = 600 + item_base_tbl[k] + app.msg_num[1] - 264;
										}
										if( ( app.scr_flg[l] & 0xff ) < app.msg_num[2] ) {
											i = 1;
										}
									} else if( app.msg_cmd_str == "ISE" ) {
										k = app.msg_num[0];
										if( item_base_tbl[k] + app.msg_num[1] < 264 ) {
											l = 660 + item_base_tbl[k] + app.msg_num[1];
										} else {
											l = 600 + item_base_tbl[k] + app.msg_num[1] - 264;
										}
										if( ( app.scr_flg[l] & 0xff ) > app.msg_num[2] ) {
											i = 1;
										}
									} else if( app.msg_cmd_str == "GEQ" ) {
										// GEQ, GDE and GSE compare the wide value at scr_hensu 308
										// with the first number.
										if( sint_get( app, app.scr_hensu, 308 ) != app.msg_num[0] ) {
											i = 1;
										}
									} else if( app.msg_cmd_str == "GDE" ) {
										if( sint_get( app, app.scr_hensu, 308 ) < app.msg_num[0] ) {
											i = 1;
										}
									} else if( app.msg_cmd_str == "GSE" ) {
										if( sint_get( app, app.scr_hensu, 308 ) > app.msg_num[0] ) {
											i = 1;
										}
									} else if( app.msg_cmd_str == "SKLCHK"   ) {
										// SKLCHK(m,s) fails when sint_bit_get at 602+m*3 reports
										// bit s+1 clear. SKLSET sets that bit with the same
										// arguments.
										if( sint_bit_get( app, app.scr_hensu, 602 + app.msg_num[0] * 3, 3, app.msg_num[1] + 1 ) == 0 ) {
											i = 1;
										}	
									}

									// Condition names not listed here leave the result unchanged.
									// A ':' terminator ends the condition list and starts label
									// reading.
									if( app.str_end_cod == ':' ) {
										px = 1;
									}
								}
							} else {
								// A label that begins with a quote is marked in
								// msg_if_jmp_lavel_adr. A lone number is a label on the current
								// map, scr_hensu[299], with x, y and direction -1. If a comma
								// follows, the first number is the map, followed by x, y,
								// direction and label.
								app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 0;
								if( menustr[app.str_num_idx] == '\'' ) {
									app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 1;
								}
								k = app.scr_hensu[299];

								l = str_num_get( app, menustr, app.str_num_idx, "#:,)" );
								py = pz = pw = -1;
								if( app.str_end_cod == ',' ) {
									k = l;
									py = str_num_get( app, menustr, app.str_num_idx, ",)" );
									pz = str_num_get( app, menustr, app.str_num_idx, ",)" );
									pw = str_num_get( app, menustr, app.str_num_idx, ",)" );
									l = str_num_get( app, menustr, app.str_num_idx, "#:,)" );
								}

								app.msg_if_jmp_map[app.msg_if_jmp_cnt] = k;
								app.msg_if_jmp_lavel[app.msg_if_jmp_cnt] = l;
								app.msg_if_jmp_x[app.msg_if_jmp_cnt] = py;
								app.msg_if_jmp_y[app.msg_if_jmp_cnt] = pz;
								app.msg_if_jmp_muki[app.msg_if_jmp_cnt] = pw;
								app.msg_if_jmp_cnt++;

								// '#' closes a group. If it passed with a nonzero first label, the
								// rest is read up to ')' and only that target is kept. A failed
								// group, or label 0, clears the table and counters so the next
								// group starts fresh.
								if( app.str_end_cod == '#' ) {
									if( i == 0 ) {	// 条件が適合したときはスクリプト解析をストップする
										if( app.msg_if_jmp_lavel[i] != 0 ) {
											str_num_get( app, menustr, app.str_num_idx, ")" );
											app.msg_if_jmp_cnt = 1;
										} else {
											l = k = i = px = 0;
											app.msg_if_jmp_cnt = 0;
										}
									} else {
										l = k = i = px = 0;
										app.msg_if_jmp_cnt = 0;
									}
								}
							}

						}
						// Take "FON(5):10:20)". A pass leaves i 0 and selects label 10, and a
						// failure leaves i 1 and selects label 20. With one label, a failure
						// selects nothing and msg_if_jyoken stays -1. A selected label of 0 clears
						// the table instead.
						if( i < app.msg_if_jmp_cnt ) {
							if( app.msg_if_jmp_lavel[i] != 0 ) {
								app.msg_if_jyoken = i;
							} else {
								app.msg_if_jmp_cnt = 0;
							}
						}	
					} else {
						str_num_get( app, menustr, app.str_num_idx, ")" );
					}
					i = app.str_num_idx - 1;
					break;


				// %J and %R record a jump once, while msg_jmp_flg is 0. A leading quote gives mode
				// 3; otherwise R gives 2 and J gives 1. The argument is either (label) on the
				// current map or (map,x,y,direction,label); missing x, y and direction are -1.
				case 'J':
				case 'R':
					c2 = str[i];
					if( c2 == '(' ) {
						pw = 0;

						app.str_num_idx = i + 1;
						k = app.scr_hensu[299];

						if( menustr[app.str_num_idx] == '\''  ) {
							pw = 1;
						}
						l = str_num_get( app, menustr, app.str_num_idx, ",)" );
						px = py = pz = -1;
						if( app.str_end_cod == ',' ) {
							k = l;						// マップ番号
							px = str_num_get( app, menustr, app.str_num_idx, ",)" );	// X位置
							py = str_num_get( app, menustr, app.str_num_idx, ",)" );	// Y位置
							pz = str_num_get( app, menustr, app.str_num_idx, ",)" );	// 方向
							l = str_num_get( app, menustr, app.str_num_idx, ",)" );	// ラベル番号
						}
						i = app.str_num_idx - 1;

						if( put_cnt >= 65534 && app.msg_jmp_flg == 0 ) {
							if( pw != 0 ) {
								app.msg_jmp_flg=3;
							} else if( c == 'R' ) {
								app.msg_jmp_flg=2;
							} else {
								app.msg_jmp_flg=1;
							}
							app.msg_jmp_lavel = l;
							app.msg_jmp_map = k;
							app.msg_jmp_x = px;
							app.msg_jmp_y = py;
							app.msg_jmp_muki = pz;
						}
					}
					break;

				// %c(NAME args,...) runs a list of named commands read by msg_cmd_get. Each runs
				// only on executing passes and only when msg_num_cnt is above 0. Unknown names are
				// ignored, and several commands carry a one-shot flag so later passes do not
				// repeat them.
				case 'c':   // フラグ・変数の操作命令
						app.str_num_idx = i + 1;
						app.str_end_cod = '\0';
						while( app.str_end_cod != ')' ) {
							msg_cmd_get(app,  menustr, app.str_num_idx, ",)" );
							if( put_cnt >= 65534 && app.msg_num_cnt > 0 ) {
								if( app.msg_cmd_str == "YAD" ) {
									if( app.scr_yad_flg == 0 ) {
										if( app.msg_num_cnt == 1 ) { // 引数なし
											// With msg_num_cnt 1, every member id in party slots
											// 269..274 gets [394+id] = [402+id]+[546+id]+[722+id]
											// and [410+id] = [418+id]+[554+id]+[730+id], and bit
											// 15 of [864+id] is cleared. For example, id 2 sets
											// [396] from [404], [548] and [724]. Negative ids mark
											// empty slots and are skipped.
											for( k = 0; k < 6; k ++ ) {
												px = app.scr_hensu[269 + k];
												if( px >= 0 ) {
													app.scr_hensu[394 + px] = 
											 			(short)( app.scr_hensu[402 + px]
											 			       + app.scr_hensu[546 + px] + app.scr_hensu[722 + px] );
													app.scr_hensu[410 + px] = 
											 			(short)( app.scr_hensu[418 + px]
											 			       + app.scr_hensu[554 + px] + app.scr_hensu[730 + px] );
													app.scr_hensu[864 + px] &= 0x7fff;
												}
											}
										} else {
											// With more numbers, msg_num[1] onward list member
											// ids, and only the party members among them are
											// updated. scr_yad_flg then blocks further runs.
											for( py = 1; py < app.msg_num_cnt; py ++ ) {
												for( k = 0; k < 6; k ++ ) {
													px = app.scr_hensu[269 + k];
													if( px >= 0 ) {
														if( px == app.msg_num[py] ) {
															app.scr_hensu[394 + px] = 
													 			(short)( app.scr_hensu[402 + px]
													 			       + app.scr_hensu[546 + px] + app.scr_hensu[722 + px] );
															app.scr_hensu[410 + px] = 
													 			(short)( app.scr_hensu[418 + px]
													 			       + app.scr_hensu[554 + px] + app.scr_hensu[730 + px] );
															app.scr_hensu[864 + px] &= 0x7fff;
														}
													}
												}
											}
										}
										app.scr_yad_flg = 1;
									}									
								} else if( app.msg_cmd_str == "COF" ) {
									// COF removes member msg_num[0] from the six slots by shifting
									// the later slots left and writing -1 to the last. An absent
									// id changes nothing.
									for( k = 0; k < 6; k ++ ) {	// フレンドをはずす
										if( app.scr_hensu[269 + k] == app.msg_num[0] ) {
											break;
										}
									}
									if( k < 6 ) {
										for( px = k; px < 5; px ++ ) {
											app.scr_hensu[269 + px] = app.scr_hensu[269 + px + 1];
										}
										app.scr_hensu[269 + px] = -1;

										// Among the members before the first empty slot of the
										// first five, if every value at 394+id is 0 or less, the
										// first member gets 1. For example, members 3 and 5 with
										// [397] 0 and [399] -2 set [397] to 1.
										px = 0;
										for( k = 0; k < 5; k ++ ) {
											if( app.scr_hensu[269 + k] < 0 ) {
												break;
											}
											if( app.scr_hensu[394 + app.scr_hensu[269 + k]] <= 0 ) {
												px ++;
											}
										}
										if( k == px ) {
											app.scr_hensu[394 + app.scr_hensu[269]] = 1;
										}
									}
								} else if( app.msg_cmd_str == "CON" ) {
									// CON puts member msg_num[0] in the first empty slot. An id
									// already present, or a full party, leaves k at 6 and adds
									// nothing.
									for( k = 0; k < 6; k ++ ) {	// フレンドに入れる
										if( app.scr_hensu[269 + k] == app.msg_num[0] ) {
											k = 6;
											break;
										} else if( app.scr_hensu[269 + k] < 0 ) {
											break;
										}
									}
									if( k < 6 ) {
										// For each of the tables at 514, 522 and 530 plus the id,
										// a non-negative item id held more than 99 times goes
										// through item_chk with mode 0.
										int[] no = {514, 522, 530};
										app.scr_hensu[269 + k] = (short)app.msg_num[0];
										for( l = 0; l < 3; l ++ ) {
											if( app.scr_hensu[no[l] + app.msg_num[0]] >= 0 ) {
												if( get_have_item_num( app, app.scr_hensu[no[l] + app.msg_num[0]], 0 ) > 99 ) {
													item_chk( app, app.scr_hensu[no[l] + app.msg_num[0]], 0 );
												}
											}
										}
									}
								} else if( app.msg_cmd_str == "PSAV" ) { // パーティ保存
									// PSAV 0 copies the six slots into flags from KEY_DIR_29 and
									// each member's value at 538+id into flags from KEY_DIR_ASTER,
									// plus scr_hensu[1000] into [1073]. PSAV 1 copies them back.
									// The flags are stored through sbyte casts.
									if( app.msg_num[0] == 0 ) {
										for( k = 0; k < 6; k ++ ) {
											app.scr_flg[KEY_DIR_29 + k] = (sbyte)app.scr_hensu[269 + k];
											if( app.scr_hensu[269 + k] >= 0 ) {
												app.scr_flg[KEY_DIR_ASTER + k] = (sbyte)app.scr_hensu[538 + app.scr_hensu[269 + k]];
											}
										}
										app.scr_hensu[1073] = app.scr_hensu[1000];
									} else if( app.msg_num[0] == 1 ) {
										for( k = 0; k < 6; k ++ ) {
											app.scr_hensu[269 + k] = app.scr_flg[KEY_DIR_29 + k];
											if( app.scr_hensu[269 + k] >= 0 ) {
												app.scr_hensu[538 + app.scr_hensu[269 + k]] = app.scr_flg[KEY_DIR_ASTER + k];
											}
										}
										app.scr_hensu[1000] = app.scr_hensu[1073];
									}
								} else if( app.msg_cmd_str == "CSET" ) { // プレイヤー画像を切り替える
									// Ids below 8 choose the player image directly; larger values
									// use the first party slot.
									if( app.msg_num[0] < 8 ) {
										app.image_ptn[1] = get_ply_ptn( app, app.msg_num[0] );
									} else {
										app.image_ptn[1] = get_ply_ptn( app, app.scr_hensu[269] );
									}
								} else if( app.msg_cmd_str == "VLOCK" ) { // キャラ視界固定
									// If the flag at KEY_DIR_1 differs from the argument, it
									// toggles. From 0 it becomes 1 and the view and its target
									// snap to scr_x and scr_y; from any other value it becomes 0.
									if( app.scr_flg[KEY_DIR_1] != (sbyte)app.msg_num[0] ) {
										if( app.scr_flg[KEY_DIR_1] == 0 ) {
											app.scr_flg[KEY_DIR_1] = 1;
											app.view_x = app.view_object_x = app.scr_x;
											app.view_y = app.view_object_y = app.scr_y;
										} else {
											app.scr_flg[KEY_DIR_1] = 0;
										}
									}
								} else if( app.msg_cmd_str == "VCHAR" ) { // キャラをセットしてカメラ操作に対応
									// Camera slot py is the second number, or 0 by default. When
									// that slot tracks another character, the map stops at the new
									// character, the resulting scroll and mini-map positions are
									// copied into slot py, and v2_scr_stop_set reapplies the
									// scroll limits.
									py = 0;
									if( app.msg_num_cnt >= 2 ) {
										py = app.msg_num[1];
									}
									if( app.scr_hensu[291 + py] != (short)app.msg_num[0] ) {
										l = app.msg_num[0];
										gctrl_map_stop_set( app, app.gchr_x[l], app.gchr_y[l] );
										gctrl_scroll_base_pos_get( app, app.gchr_x[l], app.gchr_y[l] );
										app.v2_scr_x[py] = app.scr_x;
										app.v2_scr_y[py] = app.scr_y;
										app.v2_mini_scr_x[py] = app.mini_scr_x;
										app.v2_mini_scr_y[py] = app.mini_scr_y;
										app.scr_hensu[291 + py] = (short)l;
										v2_scr_stop_set( app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y );
									}
								} else if( app.msg_cmd_str == "LSET" ) { // レベルアップさせた結果のLV設定
									// LSET(id,mode,n) for ids below 8 computes a level for entry
									// 738+id. Mode 0 adds n to the highest party level when
									// someone is above the member, capped at 98; mode 1 copies
									// member n's level; other modes use n-1. A result lower than
									// the current level gives -1 and no change. For example, own
									// 10 with best 15 and n 2 gives 17.
									if( app.msg_num[0] < 8 ) {
										k = app.msg_num[2];
										if( app.msg_num[1] == 0 ) {
											py = app.scr_hensu[738 + app.msg_num[0]];
											for( l = 0; l < 6; l ++ ) {
												if( app.scr_hensu[269 + l] >= 0 && py < app.scr_hensu[738 + app.scr_hensu[269 + l]] ) {
													py = app.scr_hensu[738 + app.scr_hensu[269 + l]];
												}
											}
											if( py > app.scr_hensu[738 + app.msg_num[0]] ) {
												py += k;
												if( py <= app.scr_hensu[738 + app.msg_num[0]] ) {
													py = -1;
												} else if( py >= 98 ) {
													py = 98;
												}
												k = py;
											} else {
												k = -1;
											}
										} else if( app.msg_num[1] == 1 ) {
											k = app.scr_hensu[738 + k];	// app.msg_num[2]のメンバーから
											if( k < app.scr_hensu[738 + app.msg_num[0]] ) {
												k = -1;
											}
										} else {
											k --;						// app.msg_num[2]のレベルまで
											if( k < app.scr_hensu[738 + app.msg_num[0]] ) {
												k = -1;
											}
										}
										// After the level is stored, lvup_dat_set runs with mode
										// 2, and magic_master_chk gets the member's party slot, or
										// 6 when the member is not in the party.
										if( k >= 0 ) {
											app.scr_hensu[738 + app.msg_num[0]] = (short)k;
											lvup_dat_set( app, app.msg_num[0], 2 );
											k = 0;
											for( k = 0; k < 6; k ++ ) {
												if( app.scr_hensu[269 + k] == app.msg_num[0] ) {
													break;
												}
											}
											magic_master_chk( app, k, 0 );
										}
									}
								} else if( app.msg_cmd_str == "YDPLT" ) { // 宿表示を固定
									app.yad_plate_flg = (sbyte)app.msg_num[0];
								} else if( app.msg_cmd_str == "MWIN" ) {		// 上メッセージウインドウ
									if( app.scr_msg_disp_up_flg != app.msg_num[0] ) {
										app.scr_msg_disp_up_flg = (sbyte)app.msg_num[0];
									}
								} else if( app.msg_cmd_str == "MBIT" ) {		// ミニマップなどの表示ビット
									// YDPLT and MWIN store their argument. MBIT only sets a bit
									// through sint_bit_set and never clears it.
									sint_bit_set( app, app.scr_hensu, 312, 3, 0 + app.msg_num[0], 1 );
								} else if( app.msg_cmd_str == "CLRSAV" ) {
									// CLRSAV and TKSAV copy all 2000 flags and variables into
									// mem_flg and mem_hensu, then overwrite fixed entries with
									// constants. They share mes_clear_save_flg, so after either
									// has run neither runs again while that flag stays 1.
									if( app.mes_clear_save_flg == 0 ) {			// セーブデータ初期化処理(スイッチ、ヘンスウ、パーティ構成)
										for( k = 0; k < 2000; k ++ ) {
											app.mem_flg[k] = app.scr_flg[k];
										}
										for( k = 0; k < 2000; k ++ ) {
											app.mem_hensu[k] = app.scr_hensu[k];
										}
										// CLRSAV also recomputes the 394 and 410 sums in the copy
										// for member ids 0 to 4, the way YAD does for the live
										// party.
										for( k = 0; k < 5; k ++ ) {
											app.mem_hensu[394 + k] = 
										 		(short)( app.mem_hensu[402 + k]
										 		       + app.mem_hensu[546 + k] + app.mem_hensu[722 + k] );
											app.mem_hensu[410 + k] = 
										 		(short)( app.mem_hensu[418 + k]
										 		       + app.mem_hensu[554 + k] + app.mem_hensu[730 + k] );
											app.mem_hensu[864 + k] &= 0x7fff;
										}
										app.mem_hensu[3] = 0;
										app.mem_hensu[0] = 0;
										app.mem_hensu[2] = 0;
										app.mem_flg[KEY_DIR_24] = 0;
										app.mem_hensu[10] = 200;
										app.mem_hensu[11] = 200;
										app.mem_hensu[7] = 1;
										app.mem_hensu[294] = 6000;
										app.mem_hensu[295] = 3780;
										app.mem_hensu[1110] = 1;
										app.mem_hensu[90] = 1;
										app.mes_clear_save_flg = 1;
									}
								} else if( app.msg_cmd_str == "TKSAV" ) {
									if( app.mes_clear_save_flg == 0 ) {		// セーブデータ初期化処理(スイッチ、ヘンスウ)
										for( k = 0; k < 2000; k ++ ) {
											app.mem_flg[k] = app.scr_flg[k];
										}
										for( k = 0; k < 2000; k ++ ) {
											app.mem_hensu[k] = app.scr_hensu[k];
										}
										app.mem_hensu[3] = 0;
										app.mem_hensu[0] = 0;
										app.mem_hensu[2] = 0;
										app.mem_flg[KEY_DIR_24] = 0;
										app.mem_hensu[10] = 200;
										app.mem_hensu[11] = 200;
										app.mem_hensu[7] = 1;

										app.mem_hensu[294] = 1620;
										app.mem_hensu[295] = 1380;
										app.mem_hensu[1110] = 0;
										app.mes_clear_save_flg = 1;
									}
								} else if( app.msg_cmd_str == "SKLSET" ) {	//スキル設定
									// Sets the bit SKLCHK tests, and only when it is still clear.
									if( sint_bit_get( app, app.scr_hensu, 602 + app.msg_num[0] * 3, 3, app.msg_num[1] + 1 ) == 0 ) {
										sint_bit_set( app, app.scr_hensu, 602 + app.msg_num[0] * 3, 3, app.msg_num[1] + 1, 1 );
									}
								} else if( app.msg_cmd_str == "EQU_SET" ) {	//装備設定
									// EQU_SET(member,kind,n) for members below 8 maps kinds 1, 2,
									// 3 and 8 to types 0 to 3; kind 8 takes its base from table
									// row 3, and other kinds do nothing. n 9999 goes to item_soubi
									// as the second value with item -1. Any other n becomes item
									// item_base_tbl[kind]+n.
									py = app.msg_num[0];
									if( py < 8 ) {
										int[] okind = {0,KEY_DIR_ANA_ALL,150,200};
										int obase = app.msg_num[2];
										int ono = app.msg_num[1];
										int otype = -1;
										if( ono == 1 ) {
											otype = 0;
										} else if( ono == 2 ) {
											otype = 1;
										} else if( ono == 3 ) {
											otype = 2;
										} else if( ono == 8 ) {
											otype = 3;
											ono = 3;
										}
										if( otype != -1 ) {
											if( obase != 9999 ) {
												obase = item_base_tbl[ono] + app.msg_num[2];
												item_soubi( app, otype, -1, py, obase, 0 );
											} else {
												item_soubi( app, otype, obase, py, -1, 0 );
											}
										}
									}
								} else if( app.msg_cmd_str == "MSG_UP" ) { // メッセージウィンドウをボタン数で縦調整
									app.scr_msg_up_flg = 1;
								} else if( app.msg_cmd_str == "HALF" ) {	// 背景を暗くするサポート
									// HALF reapplies only when the mode at KEY_DIR_MAX differs,
									// or, for an active mode, when the wide value at 262 or the
									// alpha at USER_KEY_BUTTON_MAX differs from the arguments.
									// Repeated passes therefore do not restart a fade.
									if( app.scr_flg[KEY_DIR_MAX] != app.msg_num[0]
									 || ( app.msg_num_cnt >= 2 && app.msg_num[0] >= 1 && 
									 	( sint_cmp( app, app.scr_hensu, 262, app.msg_num[1] ) != 0 || app.scr_flg[USER_KEY_BUTTON_MAX] != app.msg_num[2] ) )
									 || ( app.msg_num[0] >= 1 && sint_cmp( app, app.scr_hensu, 262, app.msg_num[1] ) != 0 ) ) {
										app.data_FlgHalfDrawAlphaWait = 0; 	// リセット
										app.scr_flg[KEY_DIR_MAX] = (sbyte)app.msg_num[0];
										if( app.scr_flg[KEY_DIR_MAX] != 0 )  {
											sint_set( app, app.scr_hensu, 262, app.msg_num[1] );
											// With more than two numbers, the third is the alpha,
											// clamped to 0..100. With more than four, it fades
											// from that alpha to the fourth number over the fifth
											// as a step count, in 1/32 units. For example, 20 to
											// 60 over 10 gives work 640 and step (1920-640)/10 =
											// 128. A count of 0 or less means no fade.
											if( app.msg_num_cnt > 2)  {
												app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte)app.msg_num[2];
												if( app.scr_flg[USER_KEY_BUTTON_MAX] < 0 ) {
													app.scr_flg[USER_KEY_BUTTON_MAX] = 0;
												} else if( app.scr_flg[USER_KEY_BUTTON_MAX] > 100 ) {
													app.scr_flg[USER_KEY_BUTTON_MAX] = 100;
												}
												app.data_FlgHalfDrawAlphaObj = (int)app.scr_flg[USER_KEY_BUTTON_MAX];
										
												if( app.msg_num_cnt > 4) {
													app.data_FlgHalfDrawAlphaWork = app.data_FlgHalfDrawAlphaObj << 5;
													app.data_FlgHalfDrawAlphaObj = app.msg_num[3];
													if( app.data_FlgHalfDrawAlphaObj < 0 ) {
														app.data_FlgHalfDrawAlphaObj = 0;
													} else if( app.data_FlgHalfDrawAlphaObj > 100 ) {
														app.data_FlgHalfDrawAlphaObj = 100;
													}
													app.data_FlgHalfDrawAlphaAdd = ( app.data_FlgHalfDrawAlphaObj << 5 ) - app.data_FlgHalfDrawAlphaWork;
												
													app.data_FlgHalfDrawAlphaWait = app.msg_num[4];
													if( app.data_FlgHalfDrawAlphaWait > 0 ) {
														app.data_FlgHalfDrawAlphaAdd = app.data_FlgHalfDrawAlphaAdd / app.data_FlgHalfDrawAlphaWait;
													} else {
														app.data_FlgHalfDrawAlphaWait = 0;		// リセット
													}
												}
											} else {
												// Without an alpha number, mode 1 uses
												// KEY_DIR_ANA_ALL and other modes use 100.
												if( app.scr_flg[KEY_DIR_MAX] == 1 ) {
													app.scr_flg[USER_KEY_BUTTON_MAX] = KEY_DIR_ANA_ALL;
												} else {
													app.scr_flg[USER_KEY_BUTTON_MAX] = 100;
												}
											}
										} else {
											// Switching off with a positive step count fades the
											// current alpha to 0. For example, 50 over 25 steps
											// gives work 1600 and step -64.
											if( app.msg_num_cnt > 1) {
												app.data_FlgHalfDrawAlphaWait = app.msg_num[1];
												if( app.data_FlgHalfDrawAlphaWait > 0) {
													app.data_FlgHalfDrawAlphaWork = (int)( app.scr_flg[USER_KEY_BUTTON_MAX] & 255 ) << 5 ;
													app.data_FlgHalfDrawAlphaObj = 0;
													app.data_FlgHalfDrawAlphaAdd = ( 0 - app.data_FlgHalfDrawAlphaWork ) / app.data_FlgHalfDrawAlphaWait;
													app.scr_flg[KEY_DIR_MAX] = 1;	// 処理が終わってから消すためにほんのちょっとだけ見せる
												} else {
													app.data_FlgHalfDrawAlphaWait = 0;			// リセット
												}
											}
										}
									}
								} else if( app.msg_cmd_str == "WIN_PUT" ) {
									if( app.scr_msg_win_put_flg != app.msg_num[0] ) {
										app.scr_msg_win_put_flg = (sbyte)app.msg_num[0];
									}
								} else if( app.msg_cmd_str == "SH_MSG" ) {
									// Turning the shop message on sets not_flip_cnt to 2. While it
									// stays on, every pass also sets the message counter to its
									// maximum.
									if( app.scr_msg_shop_msg_flg != (sbyte)app.msg_num[0] ) {
										app.scr_msg_shop_msg_flg = (sbyte)app.msg_num[0];
										if( app.scr_msg_shop_msg_flg != 0 ) {
											app.not_flip_cnt = 2;
										}
									}
									// スクリプト解析の暴走を食い止める。
									if( app.scr_msg_shop_msg_flg != 0 ) {
										app.scr_msg_put_cnt = app.scr_msg_cnt_max;
									}
								} else if( app.msg_cmd_str == "ENC_LOK" ) {
									// ENC_LOK, TRE_LOK and ESCNUM store into scr_hensu 1088, 1089
									// and 268. The value at 268 picks the escape entry that %t
									// searches for.
									if( app.scr_hensu[1088] != app.msg_num[0] ) {
										app.scr_hensu[1088] = (short)app.msg_num[0];
									}
								} else if( app.msg_cmd_str == "TRE_LOK" ) {
									if( app.scr_hensu[1089] != app.msg_num[0] ) {
										app.scr_hensu[1089] = (short)app.msg_num[0];
									}
								} else if( app.msg_cmd_str == "ESCNUM" ) {
									if( app.scr_hensu[268] != app.msg_num[0] ) {
										app.scr_hensu[268] = (short)app.msg_num[0];
									}
								} else if( app.msg_cmd_str == "B_OFF" ) {
									// Runs only while scr_flg[25] is set. It clears that flag,
									// raises flag 65, stores the player position in scr_hensu 95
									// and 96, sets flag 19 to 2 and reloads the player image from
									// the first slot.
									if( app.scr_flg[25] != 0 ) {
										app.scr_flg[25] = 0;
										app.scr_flg[65] = 1;
										app.scr_hensu[95] = app.gchr_x[app.plyIdx];
										app.scr_hensu[96] = app.gchr_y[app.plyIdx];
										app.scr_flg[19] = 2; 
										app.image_ptn[1] = get_ply_ptn( app, app.scr_hensu[269] );
										app.chrMakChk = true;
									}
								} else if( app.msg_cmd_str == "FUKI" ) {
									// FUKI(chr,type,mode) sets the bubble of characters below 150
									// and restarts its move counter. It runs once per occurrence
									// through mes_fuki_bit and mes_fuki_cnt, and the occurrence is
									// counted even for larger ids.
									if( (( app.mes_fuki_bit >> app.mes_fuki_cnt) & 1) == 0 ) {
										l = app.msg_num[0];
										if( l < 150 ) {
											app.gchr_fuk[l] = (sbyte)app.msg_num[1];
											app.gchr_fuk_mode[l] = (sbyte)app.msg_num[2];
											app.gchr_fuk_move_cnt[l] = 0;
										}
										app.mes_fuki_bit |= ( 1 << ( app.mes_fuki_cnt & 0x1f ) );
										app.mes_fuki_cnt ++;
									}
								} else if( app.msg_cmd_str == "MCKL" ) {
									// MCKL(chr) acts only when a move exists for the character. It
									// clears move_aft_eve if that points at the character and
									// kills the move. It then snaps the target position to the
									// current one and resets the height to the make value.
									if( app.move_chr_cnt > 0 && move_chr_chk( app, app.msg_num[0] ) != -1 ) {
										if( app.move_aft_eve == app.msg_num[0] ) {
											app.move_aft_eve = -1;
										}
										move_chr_kill( app, app.msg_num[0] );
										if( app.gchr_object_x[app.msg_num[0]] != app.gchr_x[app.msg_num[0]] ) {
											app.gchr_object_x[app.msg_num[0]] = app.gchr_x[app.msg_num[0]];
										}
										if( app.gchr_object_y[app.msg_num[0]] != app.gchr_y[app.msg_num[0]] ) {
											app.gchr_object_y[app.msg_num[0]] = app.gchr_y[app.msg_num[0]];
										}
										if( app.gchr_old_z[app.msg_num[0]] != 0 ) {
											app.gchr_old_z[app.msg_num[0]] = 0;
											app.gchr_z[app.msg_num[0]] = 0;
											app.gchr_object_z[app.msg_num[0]] = app.gchr_make_z[app.msg_num[0]];
										}
									}
								} else if( app.msg_cmd_str == "MYCS" ) {
									// MYCS registers the character only when mov_yuka_ctrl_idx_get
									// finds no entry; MYCC removes it only when one exists.
									if( mov_yuka_ctrl_idx_get( app, app.msg_num[0] ) == -1 ) {
										mov_yuka_ctrl_chr_set( app, app.msg_num[0] );
									}
								} else if( app.msg_cmd_str == "MYCC" ) {
									if( mov_yuka_ctrl_idx_get( app, app.msg_num[0] ) != -1 ) {
										mov_yuka_ctrl_chr_clr( app, app.msg_num[0] );
									}
								} else if( app.msg_cmd_str == "MSG_F_POS" ) {
									// Values above 240 set the cancel flag. Values of 240 or less
									// clear it and become the bubble x.
									if( app.msg_num[0] > 240 ) {
										app.scr_msg_fuki_cancel_flg = 1;
									} else {
										app.scr_msg_fuki_cancel_flg = 0;
										app.scr_msg_fuki_pos_x = (short)app.msg_num[0];
									}
								} else if( app.msg_cmd_str == "PTRST" ) { // ターゲットのパターンを変更
									app.gchr_ptn_cnt[app.msg_num[0]] = app.gchr_ptn_cnt[app.msg_num[1]];
								} else if( app.msg_cmd_str == "ICH" ) { // イメージを変更
									app.gchr_image_num[app.msg_num[0]] = (sbyte)app.msg_num[1];
								} else if( app.msg_cmd_str == "KP_ADD" ) { // 課金ポイント加減
									// Adds to kakin_hensu entry 0 while mes_kakin_point_flg is 0,
									// caps the total at 99999 and saves the whole array at once
									// with data_idx_save_short.
									if( app.mes_kakin_point_flg == 0 ) {
										sint_add( app, app.kakin_hensu, 0, app.msg_num[0] );
										if( sint_get( app, app.kakin_hensu, 0 ) >= 99999 ) {
											sint_set( app, app.kakin_hensu, 0, 99999 );
										}
										data_idx_save_short( app, app.kakin_hensu, 6, 0, (int)app.kakin_hensu.Length );
										app.mes_kakin_point_flg = 1;
									}
								} else if( app.msg_cmd_str == "FRND" 
								||		 app.msg_cmd_str == "HRND" ) {
									// flg_hen_rnd_set gets 0 for FRND and -1 for HRND, plus the
									// first three numbers. A nonzero fourth number raises
									// chrMakChk. It runs once per occurrence through the
									// mes_flg_hen_rnd bits.
									if( (( app.mes_flg_hen_rnd_bit >> app.mes_flg_hen_rnd_cnt) & 1) == 0 ) {					
										flg_hen_rnd_set( app, ((app.msg_cmd_str == "FRND" ? 0 : -1)), app.msg_num[0], app.msg_num[1], app.msg_num[2] );
										if( app.msg_num[3] != 0 ) {
											app.chrMakChk = true;
										}
										app.mes_flg_hen_rnd_bit |= ( 1 << ( app.mes_flg_hen_rnd_cnt & 0x1f ) );
										app.mes_flg_hen_rnd_cnt ++;
									}
								} else if( app.msg_cmd_str == "ENC_RESET" ) { // エンカウント率初期化
									if( app.encounter_init_flg == 0 ) {
										app.encounter_init_flg = 1;
									}
								}
							}
						}

						// Continues after the ')' that closed the command list.
						i = app.str_num_idx - 1;
						break;
					
				// %VNN requests vibration NN once through mes_vib_flg. Two characters are consumed
				// on every pass.
				case 'V':	// バイブレーション
					if( put_cnt >= 65534 ) {
						k = int.Parse(menustr.Substring( i, 2 ));
						
						if( app.mes_vib_flg == 0)
						{
							vib_time_set( app, k );
							app.mes_vib_flg = 1;
						}
					}
					i = i + 1;
					break;
					
				// %X0 splits the screen into two views, each half the width in 60-dot cells,
				// rounded up. screen_width 960 gives (960+59)/60 = 16 cells and (16+1)/2 = 8 per
				// view. Targets are 0 and 1 by default, or come from (a,b). Another digit sets one
				// full-width view on target py, 0 by default.
				case 'X':		// マップチェンジ(映像切り替え)
					k = int.Parse(menustr.Substring( i, 1 ));
					c2 = str[i+1];
					if( k == 0 ) {
						int[] l_x = new int[2];
						l_x[0] = 0;
						l_x[1] = 1;
						if( c2 == '(' ) {
							app.str_num_idx = i + 2;
							l_x[0] = str_num_get( app, menustr, app.str_num_idx, ",)" );
							l_x[1] = str_num_get( app, menustr, app.str_num_idx, ",)" );
							i = app.str_num_idx - 1;
						}

						// The layout is rebuilt only when the view count or targets differ from
						// scr_hensu 290 to 292, so repeated passes keep an active layout.
						if( app.scr_hensu[290] == 0
						|| app.scr_hensu[291] != l_x[0] 
						|| app.scr_hensu[292] != l_x[1] ) {
							v2_scr_cnt_set( app, 1 );
							v2_scr_data_set( app, 0, l_x[0], 0,0, ((short)((screen_width+59)/60) + 1) / 2,(short)((screen_height+59)/60) );
							v2_scr_data_set( app, 1, l_x[1], 140,0, ((short)((screen_width+59)/60) + 1) / 2,(short)((screen_height+59)/60) );
							char_view_change(  app, l_x[0]  );
							char_view_change(  app, l_x[1]  );
							app.scr_flg[KEY_DIR_1] = 0;  // 強制復帰
							app.map_rewrite_flg = 1;
						}
					} else {
						py = 0;
						if( c2 == '(' ) {
							app.str_num_idx = i + 2;
							py = str_num_get( app, menustr, app.str_num_idx, ",)" );
							i = app.str_num_idx - 1;
						}

						if( app.scr_hensu[290] != 0
						|| app.scr_hensu[291] != py ) {
							v2_scr_cnt_set( app, 0 );
							v2_scr_data_set( app, 0, py, 0,0, (short)((screen_width+59)/60),(short)((screen_height+59)/60) );
							char_view_change(  app, py  );
							app.map_rewrite_flg = 1;
						}
					}
					break;

				// %e(px,k,l,py,pz) sets aw, and k or l given as -1 are replaced by scr_hensu 265
				// or 266. Once per occurrence, px 9999 kills the effect locked in slot pz-1, if
				// any, and resets shared_data.back_shake. Otherwise a positive pz locks
				// app.battle_efe_idx into slot pz-1.
				case 'e':	// 敵の画面効果呼び出し
					aw = 1;
					c2 = str[i];
					if( c2 == '(' ) {
						app.str_num_idx = i + 1;

						px	= str_num_get( app, menustr, app.str_num_idx, ",)" );
						k	= str_num_get( app, menustr, app.str_num_idx, ",)" );
						l	= str_num_get( app, menustr, app.str_num_idx, ",)" );
						py	= str_num_get( app, menustr, app.str_num_idx, ",)" );
						pz	= str_num_get( app, menustr, app.str_num_idx, ",)" );

						i = app.str_num_idx - 1;
						
						if( k == -1 ) {
							k = app.scr_hensu[265];
						}
						if( l == -1 ) {
							l = app.scr_hensu[266];
						}

						if( put_cnt >= 65534 &&
							( ( app.tefe_set_flg >> app.tefe_set_cnt ) & 1) == 0 ) {
							if( px == 9999 ) {
								if( app.tefe_lock_tbl[pz - 1] >= 0 ) {
									efe_kill( app.tefe_lock_tbl[pz-1] );
									shared_data.back_shake = 0;
									app.tefe_lock_tbl[pz - 1] = -1;
									app.tefe_lock_cnt --;
								}
							} else {
								if( pz > 0 ) {
									app.tefe_lock_tbl[pz - 1] = app.battle_efe_idx;
									app.tefe_lock_cnt ++;
								}
							}
							app.tefe_set_flg |= ( 1 << ( app.tefe_set_cnt & 0x1f ) );
							app.tefe_set_cnt ++;

						}
					}
					break;

				// %t(...) moves the player. The defaults are map 207, the player's current cell
				// (position / 60), offset 0 and the current direction. Tokens are read until ')'.
				// X and Y read a cell with an optional fraction, R, U, L and D set direction 0 to
				// 3, and '0' followed by 'x' reads the map. Other characters, such as commas, are
				// read and ignored.
				case 't':	// テレポート(主人公移動)
					app.str_num_idx = i + 1;
					k = 207;
					px = app.gchr_x[app.plyIdx] / 60;
					py = app.gchr_y[app.plyIdx] / 60;
					l = pz = 0;
					pw = app.gchr_muki[app.plyIdx];

					cnt = 0;
					int cnt2 = 3;
					app.str_end_cod = '\0';

					while( app.str_end_cod != ')' ) {
						
						app.str_end_cod = str[app.str_num_idx];
						app.str_num_idx ++;
						
						switch ( app.str_end_cod ) {
						case '0':		// マップ
							c2 = str[app.str_num_idx];
							// The map read starts back at the '0'. i is borrowed here and restored
							// before the command ends.
							i = str_num_get( app, menustr, app.str_num_idx - 1, ",)" );
							if( c2 == 'x' ) {
								k = i;
							}
							break;

						case 'X':		// 歩数
							px = str_num_get( app, menustr, app.str_num_idx, ",)" );
							// The fraction becomes a dot offset. If str_num_dec is 5 and
							// str_num_car is 10, it is 5*60/10 = 30, so cell 12 with that fraction
							// targets 12*60+30 = 750.
							l = ( app.str_num_dec * 60 ) / app.str_num_car;
							cnt = 1;
							break;
						case 'Y':
							py = str_num_get( app, menustr, app.str_num_idx, ",)" );
							pz = ( app.str_num_dec * 60 ) / app.str_num_car;
							cnt = 1;
							break;

						case 'R':		// 向き右
							pw = 0;
							// The character after a direction letter becomes the end code, so a
							// ')' right after it ends the token loop.
							app.str_end_cod = str[app.str_num_idx];
							app.str_num_idx ++;
							cnt = 1;
							break;
						case 'U':		// 向き上
							pw = 1;
							app.str_end_cod = str[app.str_num_idx];
							app.str_num_idx ++;
							cnt = 1;
							break;
						case 'L':		// 向き左
							pw = 2;
							app.str_end_cod = str[app.str_num_idx];
							app.str_num_idx ++;
							cnt = 1;
							break;
						case 'D':		// 向き下
							pw = 3;
							app.str_end_cod = str[app.str_num_idx];
							app.str_num_idx ++;
							cnt = 1;
							break;
						}
					}
					i = app.str_num_idx - 1;
					if( put_cnt >= 65534 && app.mes_worp_flg == 0 ) {
						app.worpPosX = px * 60 + l;
						app.worpPosY = py * 60 + pz;
						app.worpMuki = (sbyte)pw;
						app.worpMap = k;
						app.worpFlg = 2;
						app.mes_worp_flg = 1;
						// When flag KEY_DIR_ANA_ALL4 is 1, the escape entry of area scr_hensu[260]
						// replaces the target. A first column of 9999 marks an indirect entry:
						// column 1 is a start index and column 2 a count into
						// map_escape_ex_idx_tbl. That range is searched for the value that, plus
						// 1, equals scr_hensu[268].
						if( app.scr_flg[KEY_DIR_ANA_ALL4] == 1 ) {
							if( map_escape_tbl[app.scr_hensu[260]][0] == 9999 ) {
								ex = map_escape_tbl[app.scr_hensu[260]][1];
								cnt2 = 0;
								for( cnt2 = 0; cnt2 < map_escape_tbl[app.scr_hensu[260]][2]; cnt2 ++ ) {
									if( map_escape_ex_idx_tbl[ex+cnt2] + 1 == app.scr_hensu[268] ) {
										break;
									}
								}
								// Escape maps are multiplied by 4 and cells by 60. A column 3 of 0
								// or more becomes the new area, and areas 1 to 20 are also copied
								// to scr_hensu[1114]. If nothing matches, the player stays in
								// place on map scr_hensu[299]*4.
								if( cnt2 < map_escape_tbl[app.scr_hensu[260]][2] ) {
									app.worpMap = map_escape_ex_tbl[ex+cnt2][0] * 4;
									app.worpPosX = map_escape_ex_tbl[ex+cnt2][1] * 60;
									app.worpPosY = map_escape_ex_tbl[ex+cnt2][2] * 60;
									if( map_escape_ex_tbl[ex+cnt2][3] >= 0 ) {
										app.scr_hensu[260] = map_escape_ex_tbl[ex+cnt2][3];
										if( app.scr_hensu[260] <= 20 && app.scr_hensu[260] != 0 ) {
											app.scr_hensu[1114] = app.scr_hensu[260];
										}
									}
								} else {
									app.worpPosX = app.gchr_x[app.plyIdx];
									app.worpPosY = app.gchr_y[app.plyIdx];
									app.worpMuki = app.gchr_muki[app.plyIdx];
									app.worpMap = app.scr_hensu[299] * 4;
								}
							} else {
								app.worpMap = map_escape_tbl[app.scr_hensu[260]][0] * 4;
								app.worpPosX = map_escape_tbl[app.scr_hensu[260]][1] * 60;
								app.worpPosY = map_escape_tbl[app.scr_hensu[260]][2] * 60;
								if( map_escape_tbl[app.scr_hensu[260]][3] >= 0 ) {
									app.scr_hensu[260] = map_escape_tbl[app.scr_hensu[260]][3];
									if( app.scr_hensu[260] <= 20 && app.scr_hensu[260] != 0 ) {
										app.scr_hensu[1114] = app.scr_hensu[260];
									}
								}
							}
							// Moving the flag off 1 means a further %t skips the escape lookup
							// until the flag is 1 again.
							app.scr_flg[KEY_DIR_ANA_ALL4] = 2;
						} else if( app.scr_flg[62] != 0 ) {
							app.worpPosX = app.scr_hensu[265];
							app.worpPosY = app.scr_hensu[266];
							app.worpMuki = (sbyte)app.scr_hensu[267];
							app.scr_flg[KEY_DIR_ANA_ALL4] = 3;
						}
						// A value other than 9999 at scr_hensu[275] is passed to flg_eve_sys_set
						// after the move is recorded.
						if( app.scr_hensu[275] != 9999 ) {
							flg_eve_sys_set( app, app.scr_hensu[275] );
						}
					}
					break;

				// %m<chr>(...)+(...) builds move segments for one character in the wk_move arrays.
				// On executing passes it copies them into that character's move slot. Parsing runs
				// on every pass so that i moves past the command.
				case 'm':	// 移動(動作すべて)
					int bsa = 0;
					int[] bsb = {0,0};
					int bsc = 0;
					int bsd = 0;
					int bse = 0;
					int move_chr, move_act, move_loop;
					
					app.str_num_idx = i;
					cnt2 = 0;
					move_loop = 0;
					move_act = 0;
					l = 0;

					cnt = 1;
					// The character number is read up to '('. 210..219 are battle positions looked
					// up through btl_narabi_idx_get, 220..223 are battle indices used directly,
					// 200 and 201 are the camera, and anything else is a map character.
					move_chr = str_num_get( app, menustr, app.str_num_idx, "(" );
					bool bLoop1 = true;
					while( bLoop1 ) {
						// The first segment starts from the current position and speed. Each later
						// segment inherits the previous one's position and speed, so relative
						// moves accumulate from segment to segment.
						if( l == 0 ) {
							//プレイヤーフレンド上限拡張
							if( move_chr >= 210 && move_chr <= 223 )  {
								
								if( move_chr < 220 ) {
									bsa = btl_narabi_idx_get( app, move_chr - 210 );
								} else {
									 bsa = (move_chr - 220);
								}
								app.wk_move_pos_x[l] = app.btl_chr_cen_x[bsa];
								app.wk_move_pos_y[l] = app.btl_chr_cen_y[bsa];
								app.wk_move_spd[l] = 8;
							} else if( move_chr == 200 || move_chr == 201 ) { // 戦闘用カメラを、現在の視点に合わせる
								app.view_x = app.view_object_x = app.wk_move_pos_x[l] = (short)app.v2_scr_x[0];
								app.view_y = app.view_object_y = app.wk_move_pos_y[l] = (short)app.v2_scr_y[0];
								app.wk_move_spd[l] = 3;
							} else {
								app.wk_move_pos_x[l] = app.gchr_x[move_chr];
								app.wk_move_pos_y[l] = app.gchr_y[move_chr];
								app.wk_move_spd[l] = app.gchr_bas_spd[move_chr];
							}
						} else {
							app.wk_move_pos_x[l] = app.wk_move_pos_x[l-1];
							app.wk_move_pos_y[l] = app.wk_move_pos_y[l-1];
							app.wk_move_spd[l] = app.wk_move_spd[l-1];
						}
						// The other fields get the values used when no token sets them: facing
						// 127, alpha and additive blend -1, sound code 99, pattern -1, z speed 1,
						// and 0 for the rest.
						app.wk_move_muki[l] = 127;
						app.wk_move_ang[l] = 0;
						app.wk_move_wait[l] = 0;
						app.wk_move_jmp[l] = 0;
						app.wk_move_flg_set[l] = app.wk_move_flg_clr[l] = 0;
						app.wk_move_pyon_cnt[l] = 0;
						app.wk_move_pyon_rot[l] = 0;
						app.wk_move_pyon_rot_frame[l] = 0;
						app.wk_move_draw_ofx[l] = 0;
						app.wk_move_draw_ofy[l] = 0;
						app.wk_move_ang_cnt[l] = 0;
						app.wk_move_pru_cnt[l] = 0;
						app.wk_move_efe_para[l][0] = 0;
						app.wk_move_snd_para[l][0] = 99;
						app.wk_move_alpha[l] = -1;
						app.wk_move_alpha_time[l] = 0;
						app.wk_move_blend_add[l] = -1;
						app.wk_move_blend_add_cnt[l] = 0;
						app.wk_move_blend_add_time[l] = 0;
						app.wk_move_pos_z[l] = 0;
						app.wk_move_zspd[l] = 1;

						for( k = 0; k < 1; k ++ ) { 
							app.wk_move_fset_para[l][k][0] = -1;
							app.wk_move_hset_para[l][k][0] = -1;
						}
						for( k = 0; k < 2; k ++ ) {
							bsb[k] = 0;
						}
						for( k = 0; k < 1; k ++ )  { 
							app.wk_move_cmd_para[l][k][0] = 0;
						}
						bsc = 0;
						app.wk_move_ptn_num[l] = -1;

						// A segment ending a PC curve is followed by one extra segment that is not
						// parsed. It gets position 0,0 with jump set, and str_end_cod still holds
						// ')', so its token loop is skipped.
						if( bse != 0 ) {
							bse = 0;
							app.wk_move_pos_x[l] = 0;
							app.wk_move_pos_y[l] = 0;
							app.wk_move_jmp[l] = 1;
						} else {
							app.str_end_cod = '\0';
						}
						// Tokens that read a number leave their terminator in str_end_cod.
						// Single-letter tokens read it themselves, so a ')' ends the segment
						// either way.
						while( app.str_end_cod != ')' ) {

							character = str.Substring( app.str_num_idx, 1 );
							app.str_num_idx ++;

							switch( character[0] ) {
							// V plus a direction places the target n cells beyond a view edge. R
							// starts at scr_x + scr_put_dot_size_x and D at scr_y +
							// scr_put_dot_size_y, while U and L start 60 dots before scr_y and
							// scr_x. Each then moves n*60 dots outward plus the fraction.
							case 'V':
								character = str.Substring( app.str_num_idx, 1 );
								app.str_num_idx ++;
								k = str_num_get( app, menustr, app.str_num_idx, ",)" );
								switch( character[0] ) { // 視点からの相対座標で行う
								case 'R':
									app.wk_move_pos_x[l] = (short)( app.scr_x + app.scr_put_dot_size_x );
									app.wk_move_pos_x[l] += (short)( k * 60 );
									app.wk_move_pos_x[l] += (short)( app.str_num_dec * 60 / app.str_num_car );
									break;
								case 'U':
									app.wk_move_pos_y[l] = (short)( app.scr_y - 60 );
									app.wk_move_pos_y[l] -= (short)( k * 60 );
									app.wk_move_pos_y[l] -= (short)( app.str_num_dec * 60 / app.str_num_car );
									break;
								case 'L':
									app.wk_move_pos_x[l] = (short)( app.scr_x - 60 );
									app.wk_move_pos_x[l] -= (short)( k * 60 );
									app.wk_move_pos_x[l] -= (short)( app.str_num_dec * 60 / app.str_num_car );
									break;
								case 'D':
									app.wk_move_pos_y[l] = (short)( app.scr_y + app.scr_put_dot_size_y );
									app.wk_move_pos_y[l] += (short)( k * 60 );
									app.wk_move_pos_y[l] += (short)( app.str_num_dec * 60 / app.str_num_car );
									break;
								}
								break;
							// G sets a turn angle: R 1, U 0, L 3, D 2, an order different from the
							// bare R, U, L and D facings below. An optional number gives its
							// count.
							case 'G':
								character = str.Substring( app.str_num_idx, 1 );
								app.str_num_idx ++;
								switch( character[0] ) {
								case 'R':
									app.wk_move_ang[l] = (sbyte)1;
									break;
								case 'U':
									app.wk_move_ang[l] = (sbyte)0;
									break;
								case 'L':
									app.wk_move_ang[l] = (sbyte)3;
									break;
								case 'D':
									app.wk_move_ang[l] = (sbyte)2;
									break;
								}
								if( (str[app.str_num_idx] != ',' && str[app.str_num_idx] != ')') ) {
									app.wk_move_ang_cnt[l] = (sbyte)str_num_get( app, menustr, app.str_num_idx, ",)" );
								} else {
									app.str_end_cod = str[app.str_num_idx];
									app.str_num_idx ++;
								}
								break;
							// X and Y take absolute cells of 60 dots plus a fraction for map
							// characters, and raw dots for battle positions. 255 means the
							// player's position, or for battle positions the starting centre.
							case 'X':
								k = str_num_get( app, menustr, app.str_num_idx, ",)" );
								if( move_chr >= 210 && move_chr <= 223 ) {
									if( k != 255 ) {
										app.wk_move_pos_x[l] = (short)k;
									} else {
										app.wk_move_pos_x[l] = app.btl_chr_cen_x[bsa];
									}
								} else {
									if( k != 255 ) {
										app.wk_move_pos_x[l] = (short)( k * 60 );
										app.wk_move_pos_x[l] += (short)( app.str_num_dec * 60 / app.str_num_car );
									} else {
										app.wk_move_pos_x[l] = app.gchr_x[app.plyIdx];
									}
								}
								cnt2 = 0;
								break;
							case 'Y':
								py = str_num_get( app, menustr, app.str_num_idx, ",)" );
								if( move_chr >= 210 && move_chr <= 223 ) {
									if( py != 255 ) {
										app.wk_move_pos_y[l] = (short)py;
									} else {
										app.wk_move_pos_y[l] = app.btl_chr_cen_y[bsa];
									}
								} else {
									if( py != 255 ) {
										app.wk_move_pos_y[l] = (short)( py * 60 );
										app.wk_move_pos_y[l] += (short)( app.str_num_dec * 60 / app.str_num_car );
									} else {
										app.wk_move_pos_y[l] = app.gchr_y[app.plyIdx];
									}
								}
								cnt2 = 0;
								break;
							case 'S':
								k = str_num_get( app, menustr, app.str_num_idx, ",)" );
								app.wk_move_spd[l] = (short)k;
								break;					
							case 'W':
								k = str_num_get( app, menustr, app.str_num_idx, ",)" );
								app.wk_move_wait[l] = (short)k;
								break;					
							// R, U, L and D followed by a number move the segment's position by n
							// cells, after view_in_hosei_get's correction is applied. Without a
							// number they set facing R 0, U 1, L 2, D 3 and consume the
							// terminator.
							case 'R':		// 右 ( X座標 )
								if( (str[app.str_num_idx] != ',' && str[app.str_num_idx] != ')') ) {
									app.wk_move_pos_x[l] += (short)view_in_hosei_get( app, app.wk_move_pos_x[l], 0 );
									k = str_num_get( app, menustr, app.str_num_idx, ",)" );
									
									app.wk_move_pos_x[l] += (short)( k * 60 );
									app.wk_move_pos_x[l] += (short)( app.str_num_dec * 60 / app.str_num_car );
								} else {
									app.wk_move_muki[l] = (sbyte)0;
									app.str_end_cod = str[app.str_num_idx];
									app.str_num_idx ++;
								}
								break;					
							case 'U':		// 上 ( Y座標 )
								if( (str[app.str_num_idx] != ',' && str[app.str_num_idx] != ')') ) {
									app.wk_move_pos_y[l] -= (short)view_in_hosei_get( app, app.wk_move_pos_y[l], 1 );
									py = str_num_get( app, menustr, app.str_num_idx, ",)" );

									app.wk_move_pos_y[l] -= (short)( py * 60 );
									app.wk_move_pos_y[l] -= (short)( app.str_num_dec * 60 / app.str_num_car );
								} else {
									app.wk_move_muki[l] = (sbyte)1;
									app.str_end_cod = str[app.str_num_idx];
									app.str_num_idx ++;
								}
								break;					
							case 'L':		// 左 ( X座標 )
								if( (str[app.str_num_idx] != ',' && str[app.str_num_idx] != ')') ) {
									app.wk_move_pos_x[l] -= (short)view_in_hosei_get( app, app.wk_move_pos_x[l], 2 );
									k = str_num_get( app, menustr, app.str_num_idx, ",)" );
								
									app.wk_move_pos_x[l] -= (short)( k * 60 );
									app.wk_move_pos_x[l] -= (short)( app.str_num_dec * 60 / app.str_num_car );
								} else {
									app.wk_move_muki[l] = (sbyte)2;
									app.str_end_cod = str[app.str_num_idx];
									app.str_num_idx ++;
								}
								break;					
							case 'D':		// 下 ( Y座標 )
								if( (str[app.str_num_idx] != ',' && str[app.str_num_idx] != ')') ) {
									app.wk_move_pos_y[l] += (short)view_in_hosei_get( app, app.wk_move_pos_y[l], 3 );
									py = str_num_get( app, menustr, app.str_num_idx, ",)" );

									app.wk_move_pos_y[l] += (short)( py * 60 );
									app.wk_move_pos_y[l] += (short)( app.str_num_dec * 60 / app.str_num_car );
								} else {
									app.wk_move_muki[l] = (sbyte)3;
									app.str_end_cod = str[app.str_num_idx];
									app.str_num_idx ++;
								}
								break;					
							// F jumps to the stored position at scr_hensu 1111 and 1112, facing
							// [316]. F and J both set quick_save_flg to 2.
							case 'F':
								app.wk_move_pos_x[l] = app.scr_hensu[1111];
								app.wk_move_pos_y[l] = app.scr_hensu[1112];
								app.wk_move_muki[l] = (sbyte)app.scr_hensu[316];
								app.wk_move_jmp[l] = 1;
								app.str_end_cod = str[app.str_num_idx];
								app.str_num_idx ++;
								app.quick_save_flg = 2;
								break;
							case 'J':
								app.wk_move_jmp[l] = 1;
								app.str_end_cod = str[app.str_num_idx];
								app.str_num_idx ++;
								app.quick_save_flg = 2;
								break;			

							// T, Q and C set or clear bits 0, 1 and 6 of the segment's flag masks,
							// and H does the same for bit 30. A 1 sets the bit; any other number
							// clears it.
							case 'T':
								k = str_num_get( app, menustr, app.str_num_idx, ",)" );
								if( k == 1 ) {	// フラグを立てる
									app.wk_move_flg_set[l] |= ( 1 << 0 );
								} else {		// フラグを消す
									app.wk_move_flg_clr[l] |= ( 1 << 0 );
								}
								break;
							// PT n moves another pattern. PC starts a curve from the player's
							// position, and PCN keeps the inherited start. PO jumps to the
							// player's position, PR n sets the tremble count, and P followed
							// directly by a number sets the hop count.
							case 'P':
								g = str[app.str_num_idx];
								if( g == 'T' ) { // 別の形態を移動させる
									app.str_num_idx ++;
									app.wk_move_ptn_num[l] = (short)str_num_get( app, menustr, app.str_num_idx, ",)" );
								} else if( g == 'C' ) { // 曲線移動
									bse = 1;
									if( str[app.str_num_idx + 1] == 'N' ) {
										app.str_num_idx ++;
									} else {
										app.wk_move_pos_x[l] = app.gchr_x[app.plyIdx];
										app.wk_move_pos_y[l] = app.gchr_y[app.plyIdx];
									}
									app.str_num_idx ++;
									app.str_end_cod = str[app.str_num_idx];
									app.str_num_idx ++;
								} else if( g == 'O' ) { // 目的地に瞬間移動
									app.wk_move_pos_x[l] = app.gchr_x[app.plyIdx];
									app.wk_move_pos_y[l] = app.gchr_y[app.plyIdx];
									app.wk_move_jmp[l] = 1;
									app.str_num_idx ++;
									app.str_end_cod = str[app.str_num_idx];
									app.str_num_idx ++;
								} else if( g == 'R' ) { // プルプル
									app.str_num_idx ++;
									app.wk_move_pru_cnt[l] = (sbyte)str_num_get( app, menustr, app.str_num_idx, ",)" );
								} else { // ぴょん
									app.wk_move_pyon_cnt[l] = (sbyte)str_num_get( app, menustr, app.str_num_idx, ",)" );
								}
								break;
							case 'K':		// ぴょん回転
								app.wk_move_pyon_rot[l] = (sbyte)(str_num_get( app, menustr, app.str_num_idx, ",)" ) );
								break;
							case 'k':		// ぴょん回転(フレーム単位)
								app.wk_move_pyon_rot_frame[l] = (sbyte)(str_num_get( app, menustr, app.str_num_idx, ",)" ) );
								break;
							case 'Q':
								k = str_num_get( app, menustr, app.str_num_idx, ",)" );
								if( k == 1 ) {	// フラグを立てる
									app.wk_move_flg_set[l] |= ( 1 << 1 );
								} else {		// フラグを消す
									app.wk_move_flg_clr[l] |= ( 1 << 1 );
								}
								break;
							case 'C':
								k = str_num_get( app, menustr, app.str_num_idx, ",)" );
								if( k == 1 ) {	// フラグを立てる
									app.wk_move_flg_set[l] |= ( 1 << 6 );
								} else {		// フラグを消す
									app.wk_move_flg_clr[l] |= ( 1 << 6 );
								}
								break;
							// AL n sets the alpha and AAN n the additive value, both clamped to
							// 0..100. AS, AAC and AAS set times and counts, clamped only below at
							// 0.
							case 'A':
								g = str[app.str_num_idx];
								if( g == 'L' ) { // アルファブレンド
									app.str_num_idx ++;
									k = str_num_get( app, menustr, app.str_num_idx, ",)" );
									if( k > 100 ) {
										k = 100;
									} else if( k < 0 ) {
										k = 0;
									 }
									app.wk_move_alpha[l] = (sbyte)k;
								} else if( g == 'S' ) { // アルファブレンド時間
									app.str_num_idx ++;
									k = str_num_get( app, menustr, app.str_num_idx, ",)" );
									if( k < 0 ) {
										k = 0;
									}
									app.wk_move_alpha_time[l] = (sbyte)k;
								} else if( g == 'A' ) { // 加算合成
									app.str_num_idx ++;
									g = str[app.str_num_idx];
									if( g == 'N' ) { // 加算値
										app.str_num_idx ++;
										k = str_num_get( app, menustr, app.str_num_idx, ",)" );
										if( k > 100 ) 	{
											k = 100;
										} else if( k < 0 ) {
											k = 0;
										}
										app.wk_move_blend_add[l] = (sbyte)k;
									} else if( g == 'C' ) { // 繰り返し数
										app.str_num_idx ++;
										k = str_num_get( app, menustr, app.str_num_idx, ",)" );
										if( k < 0 ) 	{
											k = 0;
										}
										app.wk_move_blend_add_cnt[l] = (sbyte)k;
									} else if( g == 'S' ) { // 繰り返し時間
										app.str_num_idx ++;
										k = str_num_get( app, menustr, app.str_num_idx, ",)" );
										if( k < 0 ) 	{
											k = 0;
										}
										app.wk_move_blend_add_time[l] = (sbyte)k;
									}
								}
								break;
							case 'H':
								k = str_num_get( app, menustr, app.str_num_idx, ",)" );
								if( k == 1 ) {	// ジャンプ値(地形に沿わず飛ぶ)
									app.wk_move_flg_set[l] |= ( 0x40000000 );
								} else {		// ジャンプ値(地形に沿わず飛ばない)
									app.wk_move_flg_clr[l] |= ( 0x40000000 );
								}
								break;
							// *E passes effect parameters to scr_eve_move_para_set. *D, *U and *F
							// share the bsb[0] counter and *H uses bsb[1]. *V stores its letter
							// and a number in wk_move_cmd_para.
							case '*':
								character = str.Substring( app.str_num_idx, 1 );
								app.str_num_idx ++;

								switch( character[0] ) {
								case 'E': // エフェクト
									scr_eve_move_para_set( app, menustr, str, character[0], l, 0, 5 );
									break;
								case 'M': // SE
									// The number splits into hundreds and remainder, so 1203
									// stores 12 and 3.
									k = str_num_get( app, menustr, app.str_num_idx, ",)" );
									app.wk_move_snd_para[l][0] = (sbyte)( k / 100 );
									app.wk_move_snd_para[l][1] = (sbyte)( k % 100 );
									break;
								case 'D': // 時間フラグ
								case 'U': //
									scr_eve_move_para_set( app, menustr, str, character[0], l, bsb[0], 1 );
									bsb[0] += 1;
									break;
								case 'F': // フラグ
									scr_eve_move_para_set( app, menustr, str, character[0], l, bsb[0], 2 );
									bsb[0] += 1;
									break;
								case 'H': // 変数
									scr_eve_move_para_set( app, menustr, str, character[0], l, bsb[1], 2 );
									bsb[1] ++;
									break;
								case 'V': // 予備
									k = str_num_get( app, menustr, app.str_num_idx, ",)" );
									app.wk_move_cmd_para[l][bsc][0] = (short)character[0];
									app.wk_move_cmd_para[l][bsc][1] = (short)k;
									bsc ++;
									break;
								}
								break;
							case 'O':		// X 方向 オフセット
								app.wk_move_draw_ofx[l] = (sbyte)( str_num_get( app, menustr, app.str_num_idx, ",)" ) );
								break;
							case 'o':		// Y 方向 オフセット
								app.wk_move_draw_ofy[l] = (sbyte)( str_num_get( app, menustr, app.str_num_idx, ",)" ) );
								break;
							// za and zs values are kept in 1/32 units. For example, 2 with a
							// fraction of 5/10 gives (2<<5) + (5<<5)/10 = 64 + 16 = 80.
							case 'z':		// 飛行
								g = str[app.str_num_idx];
								app.str_num_idx ++;
								if( g == 'a' ) { // 位置
									app.wk_move_pos_z[l]  = str_num_get( app, menustr, app.str_num_idx, ",)" ) << 5;
									app.wk_move_pos_z[l] += ( app.str_num_dec << 5 ) / app.str_num_car;
								} else if( g ==  's' ) { // スピード
									app.wk_move_zspd[l] = str_num_get( app, menustr, app.str_num_idx, ",)" ) << 5;
									app.wk_move_zspd[l] += ( app.str_num_dec << 5 ) / app.str_num_car;
								}
								break;
							}
						}

						// A map character whose target differs from its position but whose speed
						// is 0 gets speed 32 instead.
						if( move_chr < 150 ) {
							if( app.wk_move_pos_x[l] != app.gchr_x[move_chr] || 
								app.wk_move_pos_y[l] != app.gchr_y[move_chr] ) {
								if( app.wk_move_spd[l] == 0 ) {
									app.wk_move_spd[l] = 32;
								}
							}
						}
						l ++;
						//////////////
						bool bLoop2 = true;
						
						// After ')' the next character decides what follows. '+(' starts another
						// segment; '+E', '+A' and '+L' skip four characters and set their flags.
						// Anything else, or the end of the string, ends the command.
						while( bLoop2 ) {
							if( bse != 0 ) {	// 曲線移動時はタイミングを揃えるためにすべてのスクリプトを解析しない
								bLoop2 = false;
							} else if( (app.str_num_idx) >= mcount ) { // 文字列の終端なら終了
								bLoop1 = bLoop2 = false;
							} else {
								character = str.Substring( app.str_num_idx, 1 );
								if( character == "+" ) {
									character = str.Substring( app.str_num_idx + 1, 1 );
									
									switch( character[0] ) {
									case '(':	// 新規コマンド
										app.str_num_idx += 2;
										bLoop2 = false;
										break;
									case 'E':	// エフェクト
										bsd = 1;
										app.str_num_idx += 4;
										move_act = 1;
										break;
									case 'A':	// アルファブレンド
										app.str_num_idx += 4;
										move_act = 1;
										break;
									case 'L':	// ループ
										app.str_num_idx += 4;
										move_loop = 1;
										break;
									}
								} else { // コマンド作成終了
									bLoop1 = bLoop2 = false;
								}
							}
						}
						//////////////
					}
					// This equals i = app.str_num_idx - 1, so the loop resumes on the character
					// after the move command.
					i += app.str_num_idx - i - 1;
					if( put_cnt >= 65534 ) {
						// The copy happens only when move_chr_make_idx_get returns a slot. All l
						// segments are copied, and move_pos_idx and move_wait_time restart at 0.
						k = move_chr_make_idx_get( app, move_chr );
						if( k >= 0 ) {

							if( bsd != 0 ) {
								app.move_aft_eve = move_chr;
							}
							app.move_act_flg |= move_act;
							app.move_lop_flg[k] = move_loop;
							if( move_loop != 0 ) {
								app.move_lop_chr = move_chr;
							}
							app.move_wait_time[k] = 0;
							app.move_pos_idx[k] = 0;
							app.move_pos_cnt[k] = l;
							// Map characters keep their present speed in move_chr_spd_mem. For the
							// camera, the flag at KEY_DIR_1 is set to 1.
							if( move_chr < 150 ) {
								app.move_chr_spd_mem[k] = app.gchr_spd[move_chr];
							} else if( move_chr == 200 || move_chr == 201 ) { // 速度が0にするとやはりカメラはおかしくなる
								app.scr_flg[KEY_DIR_1] = 1;
							}
							for( cnt2 = 0; cnt2 < l; cnt2 ++ ) {
								app.move_pos_x[k][cnt2] = app.wk_move_pos_x[cnt2];
								app.move_pos_y[k][cnt2] = app.wk_move_pos_y[cnt2];
								app.move_spd[k][cnt2] = app.wk_move_spd[cnt2];
								app.move_ang[k][cnt2] = app.wk_move_ang[cnt2];
								app.move_ang_cnt[k][cnt2] = app.wk_move_ang_cnt[cnt2];
								app.move_muki[k][cnt2] = app.wk_move_muki[cnt2];
								app.move_wait[k][cnt2] = app.wk_move_wait[cnt2];
								app.move_jmp[k][cnt2] = app.wk_move_jmp[cnt2];
								app.move_flg_set[k][cnt2] = app.wk_move_flg_set[cnt2];
								app.move_flg_clr[k][cnt2] = app.wk_move_flg_clr[cnt2];
								app.move_pyon_cnt[k][cnt2] = app.wk_move_pyon_cnt[cnt2];
								app.move_pyon_rot[k][cnt2] = app.wk_move_pyon_rot[cnt2];
								app.move_pyon_rot_frame[k][cnt2] = app.wk_move_pyon_rot_frame[cnt2];
								app.move_draw_ofx[k][cnt2] = app.wk_move_draw_ofx[cnt2];
								app.move_draw_ofy[k][cnt2] = app.wk_move_draw_ofy[cnt2];
								app.move_pru_cnt[k][cnt2] = app.wk_move_pru_cnt[cnt2];
								app.move_ptn_num[k][cnt2] = app.wk_move_ptn_num[cnt2];
								app.move_alpha[k][cnt2] = app.wk_move_alpha[cnt2];
								app.move_alpha_time[k][cnt2] = app.wk_move_alpha_time[cnt2];
								app.move_blend_add[k][cnt2] = app.wk_move_blend_add[cnt2];
								app.move_blend_add_cnt[k][cnt2] = app.wk_move_blend_add_cnt[cnt2];
								app.move_blend_add_time[k][cnt2] = app.wk_move_blend_add_time[cnt2];
								app.move_pos_z[k][cnt2] = app.wk_move_pos_z[cnt2];						
								app.move_zspd[k][cnt2] = app.wk_move_zspd[cnt2];						
								for( bsc = 0; bsc < 7; bsc ++ ) {
									app.move_efe_para[k][cnt2][bsc] = app.wk_move_efe_para[cnt2][bsc];
								}
								for( bsc = 0; bsc < 2; bsc ++ ) {
									app.move_snd_para[k][cnt2][bsc] = app.wk_move_snd_para[cnt2][bsc];
								}
								for( bse = 0; bse < 1; bse ++ ) {
									for( bsc = 0; bsc < 2; bsc ++ ) {
										app.move_fset_para[k][cnt2][bse][bsc] = app.wk_move_fset_para[cnt2][bse][bsc];
									}
									for( bsc = 0; bsc < 2; bsc ++ ) {
										app.move_hset_para[k][cnt2][bse][bsc] = app.wk_move_hset_para[cnt2][bse][bsc];
									}
								}
								for( bse = 0; bse < 1; bse ++ ) {
									for( bsc = 0; bsc < 2; bsc ++ ) {
										app.move_cmd_para[k][cnt2][bse][bsc] = app.wk_move_cmd_para[cnt2][bse][bsc];
									}
								}
							}
						}
					}
					break;

				// %y(n) passes n to hen_gold_add once, through mes_gold_flg.
				case 'y':	// ゴールド増減
					c2 = str[i];

					if( c2 == '(' ) {
						app.str_num_idx = i + 1;

						k = str_num_get( app, menustr, app.str_num_idx, ",)" );
						i = app.str_num_idx - 1;

						if( put_cnt >= 65534 && app.mes_gold_flg == 0 ) {
							hen_gold_add( app, k );
							app.mes_gold_flg = 1;
						}
					}
					break;

				// %T with seven numbers fills a row of top_msg_tbl from get_top_msg_idx, storing
				// the row's own index in column 2 and the last number in columns 6 and 7. On a
				// negative index nothing is stored and the occurrence bit stays clear, so a later
				// executing pass tries again.
				case 'T':	// ウィンドウ生成
					aw = 1;
					c2 = str[i];
					if( c2 == '(' ) {
						app.str_num_idx = i + 1;
						px 	= str_num_get( app, menustr, app.str_num_idx, ",)" );
						k	= str_num_get( app, menustr, app.str_num_idx, ",)" );
						l	= str_num_get( app, menustr, app.str_num_idx, ",)" );
						py	= str_num_get( app, menustr, app.str_num_idx, ",)" );
						pz	= str_num_get( app, menustr, app.str_num_idx, ",)" );
						cnt	= str_num_get( app, menustr, app.str_num_idx, ",)" );
						cnt2	= str_num_get( app, menustr, app.str_num_idx, ",)" );
						i = app.str_num_idx - 1;
						if( put_cnt >= 65534 && 
							((app.top_msg_set_flg >> app.top_msg_set_cnt) & 1) == 0  ) {

							ex = get_top_msg_idx( app );
							if( ex >= 0 ) {
								app.top_msg_tbl[ex][0] = (short)px;
								app.top_msg_tbl[ex][1] = (short)k;
								app.top_msg_tbl[ex][2] = (short)ex;
								app.top_msg_tbl[ex][3] = (short)py;
								app.top_msg_tbl[ex][4] = (short)pz;
								app.top_msg_tbl[ex][5] = (short)cnt;
								app.top_msg_tbl[ex][6] = app.top_msg_tbl[ex][7] = (short)cnt2;
								app.top_msg_tbl_cnt ++;
								app.top_msg_set_flg |= ( 1 << ( app.top_msg_set_cnt & 0x1f ) );
								app.top_msg_set_cnt ++;
							}
						}

					}

					break;
										
				// %d sets gamPha to 5 on every pass, the counting pass included; the loop skips
				// the character after d.
				case 'd':	// デモ実行
					app.gamPha = 5;
					break;

				// %O(n) calls setFont(0,n) on every pass except 65534.
				case 'O':	// フォントセット
					c2 = str[i];
					
					if( c2 == '(' ) {
						app.str_num_idx = i + 1;
						k = str_num_get( app, menustr, app.str_num_idx, ",)" );
						if( put_cnt != 65534 ) {
							setFont( 0, k );
						}
						i = app.str_num_idx - 1;
					}
					break;

				// %p(x,y) stores a user base point. On executing passes only, it also moves
				// drawing to that x and to y 451+screen_ofy plus the second number; partial passes
				// keep the current position.
				case 'p':	// 文字列基準点
					c2 = str[i];
					if( c2 == '(' ) {
						app.str_num_idx = i + 1;
						k = str_num_get( app, menustr, app.str_num_idx, ",)" );
						l = str_num_get( app, menustr, app.str_num_idx, ",)" );
						if( put_cnt >= 65534 ) {
							app.scr_msg_user_x = k;
							app.scr_msg_user_y = l;
							x = 0 + k;
							y = 451 + screen_ofy + l;
						}
						i = app.str_num_idx - 1;
					}
					break;

				// %o(n) requests voice n with the "evoi" prefix once, through scr_voice_req_flg.
				case 'o':	// ボイス呼び出し
					c2 = str[i];
					if( c2 == '(' ) {
						app.str_num_idx = i + 1;
						k = str_num_get( app, menustr, app.str_num_idx, ",)" );
						if( put_cnt >= 65534 && app.scr_voice_req_flg == 0 )
						{
							voice_req_trans( "evoi" , k );
							app.scr_voice_req_flg = 1;
						}
						i = app.str_num_idx - 1;
					}
					break;
				}
				// Unknown command letters do nothing, but the character after the letter is still
				// skipped.
				break;
				
			//	文字列
			default:
				// Any other character, spaces included, joins the pending text and is counted in
				// num.
				stringBuilder.Append( displayStr );
				stringBuilder.Append( c );
				displayStr = stringBuilder.ToString();
				stringBuilder.Length = 0;
				num ++;
				break;
			}

			//	文字列
			if( (put_flg > 0 && draw == 0) || (put_cnt < 65534 && draw == 0) ) {
				// Pending text is drawn at once only when draw is 0 and either bit 15 of put_flg
				// is set or the pass is partial. In centred mode it waits for %C, a newline or the
				// end.
				if( put_cnt != 65534 && displayStr.Length > 0 ) {
					// On a partial pass, text is drawn up to character number put_cnt, and the
					// loop stops on that character. For example, put_cnt 3 with "ABCDE" draws A, B
					// and C and leaves i on C. Text past the limit is discarded and the loop
					// stops.
					if( put_cnt == 65535 || num <= put_cnt ) {
						szPutStr += displayStr;
						code_string_draw( app, displayStr, x, y + dy, color, draw, but_col );
						x += get_str_width( displayStr );
						displayStr = "";
						if( put_cnt != 65535 && num == put_cnt ) {
							break;
						}
					} else if ( num > put_cnt ) {
						displayStr = "";
						break;
					}
				}
			}
		}		
		
		// Flushes text still pending, as happens in centred mode or when put_flg and the pass kept
		// the per-character step off.
		if( put_cnt != 65534 && displayStr.Length > 0 ) {
			code_string_draw( app, displayStr, x, y + dy, color, draw, but_col );
		}
		
		// aw takes priority, so a string with %E, %e or %T returns 1 even when fully read. -1
		// needs i at or past the end. Stopping on the last character through the partial limit
		// leaves i on it and returns 0.
		if( aw != 0 ) {
			return aw;
		} else if( i >= mcount ) {
			return -1;
		}
		return 0;
		
	}
	
}
