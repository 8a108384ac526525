public partial class gameSystem {

	/// <summary>
	/// Draws one frame of the paid-item menu. selSys picks the level: 0 is the entry list and 1 is
	/// the chosen entry. selGrp then picks the entry, and selItm and selAsk pick the sub-step and
	/// the highlighted choice. When the game was not started from the title, the background and
	/// point balance may be drawn before the method returns early.
	/// </summary>
	private void kakin_menu_draw( GameLib app, int flg ) {
		int i, j, i_y, c, cmd_num;
		int start_idx;
		string msg;
		//グループ選択
		string[] msg_group = new string[] { "アイテムを購入する", "ポイントを購入する", "ポイント情報の更新", "特定商取引法に基づく表記" };
		// Only three English labels exist, matching cmd_num 3 below, so the legal-notice entry
		// appears only in the Japanese list.
		string[] e_msg_group = new string[] { "Purchase Items", "Purchase Points", "Update Point Info" };
		//アプリ上メッセージ
		string[] msg_app = new string[] { 
			"ＬＣＰ（レファルシアポイント）を", "使用してアイテムを購入します。", "セーブすると情報が保存されます。", 
			"データ保存後、購入画面へ移行します。", "ポイントの購入は有料コンテンツです。", "" , 
			"データ保存後､情報取得の通信を実行します。", "未反映分のポイントをアプリへ反映させます。" , "",
			"追加課金をご利用の前に、 ", "必ず特定商取引法に基づく表記をご確認下さい。", "" };
		// Both help-text arrays hold three lines per entry. The lines for entry selGrp start at
		// index selGrp * 3, so entry 2 reads indices 6, 7 and 8.
		string[] e_msg_app = new string[] { 
			"Purchase items with ", "LCP (L'Phalcia Points).", "Information is stored when saved.", 
			"After saving data, you will go to the purchase screen.", "Points are offered as an in-app purchase.", "" , 
			"After saving data, information will be retrieved.", "Unreflected points will be updated in the app." , "",
			"Before making an in-app purchase, be sure to read the", "Notation based on Act on Specified Commercial Transactions", "" };
		//レビューを書く選択
		string[] msg_review = new string[] { "レビューを書く", "戻る" };
		string[] e_msg_review = new string[] { "Write a Review", "Back" };

		// Bit 0x1000 of flg skips drawing entirely, before any background is painted.
		if ( ( flg & 0x1000 ) != 0 ) {
			return;
		}

		//タイトルからの起動でなければ
		if ( app.title_jump == 0 ) {
			//購入を表示させるかどうか
			if ( app.selSys == 0 && app.sys_save[KEY_DIR_ASTER] != 0 && ( ( app.kakin_shop_flg == 0 && app.mnuFlg == 0 ) || app.kakin_shop_flg == 1 ) ) {
				//背景を塗りつぶす
				fillRectGradationRGB( -screen_ofx, -screen_ofy, screen_width, 451 + ( screen_ofy << 1 ), 127, 0x00, 0x46, 0x46, 0 );
				// The bottom message window is drawn only when the entry list is visible. The help
				// lines for selSys 0 are drawn at 451 + screen_ofy + 12, inside this window.
				msg_window_draw( app, 0 - screen_ofx, 451 + screen_ofy, 0 );
			} else {
				// Without the message window, the gradient covers the whole screen instead of
				// stopping at y 451.
				fillRectGradationRGB( -screen_ofx, -screen_ofy, screen_width, screen_height, 127, 0x00, 0x46, 0x46, 0 );
			}

			//会話場でなければ
			if ( app.scr_hensu[277] != 9 ) {
				//カーソルによる選択中でなくてもポイント表示
				if ( app.kakin_shop_flg == 1 || ( app.kakin_shop_flg == 0 && app.mnuFlg == 0 ) ) {
					// The balance shown is the value at offset 0 of kakin_hensu, read through
					// sint_get. This is the same value kakin_point_add raises and saves.
					draw_ptn( app, 295, 420 + screen_ofx, 0 - screen_ofy );
					__setColor( app, 0x00ffffff );
					_drawString( "LCP", 910 + screen_ofx, 0 - screen_ofy + 10 );
					draw_kazu_str( app, sint_get( app, app.kakin_hensu, 0 ), 1, 895 + screen_ofx, 0 - screen_ofy + 10 );
				}
			}

			//購入キャンセル、もしくはキャンセルすることなく移行した場合は終了
			if ( app.kakin_shop_flg == 0 && app.mnuFlg != 0 || ( app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 ) ) {
				// && binds tighter than ||, so this reads as (kakin_shop_flg 0 and mnuFlg nonzero)
				// or kakin_shop_flg 2 or 3. In those states only the background and balance are
				// drawn. kakin_menu_save_init sets kakin_shop_flg to 2 on later visits.
				return;
			}
		} else {
			//背景を塗りつぶす
			fillRectGradationRGB( -screen_ofx, 0, screen_width, 640, 127, 0x00, 0x46, 0x46, 0 );
		}

		//メニュー選択中
		if ( app.selSys == 0 ) {
			//初回起動時
			if ( app.sys_save[KEY_DIR_ASTER] == 0 ) {
				//説明
				__setColor( app, 0x00ffffff );
				// While sys_save[KEY_DIR_ASTER] is 0, a one-time notice with a single OK button
				// replaces the entry list.
				if ( japan ) {
					_drawStringCenter( "ここでは、ゲームをより楽しんでいただくためのアイテムを入手できます。", 480, 106 );
					msg = string.Format( "アイテム入手には「{0}」を消費します。", "LCP" );
					_drawStringCenter( msg, 480, 132 );
					msg = string.Format( "「{0}」はゲーム内で入手されるほか、追加でご購入いただくこともできます。", "LCP" );
					_drawStringCenter( msg, 480, 158 );
				} else {
					_drawStringCenter( "You can get items to enhance gameplay here.", 480, 106 );
					msg = string.Format( "Use {0} to get item.", "LCP" );
					_drawStringCenter( msg, 480, 132 );
					msg = string.Format( "{0} can be obtained in game as well as purchased.", "LCP" );
					_drawStringCenter( msg, 480, 158 );
				}
				__setColor( app, 0x00ffff00 );
				_drawStringCenter( japan ? "【ご注意】" : "[Note]", 480, 210 );
				__setColor( app, 0x00ffffff );
				if ( japan ) {
					msg = string.Format( "{0}ご購入時には通信が発生しますが、通信トラブルなどの原因により、", "LCP" );
					_drawStringCenter( msg, 480, 262 );
					msg = string.Format( "まれに{0}の購入が失敗することがあります。", "LCP" );
					_drawStringCenter( msg, 480, 288 );
					_drawStringCenter( "この場合はお手数ですが、タイトル画面の「お問い合わせ」などから", 480, 314 );
					_drawStringCenter( "KEMCOユーザサポートにご連絡下さい。トラブル解決のご案内を致します。", 480, 340 );
				} else {
					msg = string.Format( "Network communication is required to purchase {0},", "LCP" );
					_drawStringCenter( msg, 480, 262 );
					msg = string.Format( "but the purchase of {0} may fail if there are communication errors.", "LCP" );
					_drawStringCenter( msg, 480, 288 );
					_drawStringCenter( "If this happens, please return to the Title Screen and use 'Contact'", 480, 314 );
					_drawStringCenter( "to reach PRIRITEC's user support. We will assist you in resolving the issue.", 480, 340 );
				}
				//OKボタン
				draw_win_cur_area( app, 138, 420, 684, 80, 0x00004040, KEY_DIR_0 );
				//選択中
				__setColor( app, 0x00ffff00 );
				setHutiColor( app, 0 );
				// Flag 5 is 1 | 4, the same value the selected rows below build in j, so the lone
				// OK button always looks highlighted.
				drawString_sub( app, "OK", 480, 448, 5 );
			} else {
				//購入先メニュー
				if ( japan ) {
					// Japanese adds the fourth entry, the legal notice, and uses a different
					// start_idx, which changes the row spacing below.
					cmd_num = 4;
					start_idx = KEY_DIR_18;
				} else {
					cmd_num = 3;
					start_idx = 0;
				}
				for ( i = 0; i < cmd_num; i++ ) {
					// Rows start at y 80 and are spaced by KEY_ALL_WORK_IDX - start_idx. Because
					// start_idx depends on the language, the spacing changes with the number of
					// entries.
					i_y = 80 + i * ( KEY_ALL_WORK_IDX - start_idx );
					// c is the window colour: KEY_DIR_20 when unselected and 0x00004040 when
					// selected. j starts at 1 and gains bit 4 on the selected row before it is
					// passed to drawString_sub.
					c = KEY_DIR_20;
					j = 1;
					//ノーマル色
					__setColor( app, 0x00ffffff );
					//選択中
					if ( i == app.selGrp ) {
						c = 0x00004040;
						__setColor( app, 0x00ffff00 );
						setHutiColor( app, 0 );
						j |= 4;
					}
					// Each row registers its own cursor area id, KEY_DIR_0 + i, so row i maps to
					// id KEY_DIR_0 + i.
					draw_win_cur_area( app, 138, i_y, 684, 80, c, KEY_DIR_0 + i );
					// The grey is set after the selection colour, so the point-purchase row stays
					// grey even while highlighted once the balance reaches 11400.
					if ( i == 1 && sint_get( app, app.kakin_hensu, 0 ) >= 11400 ) {
						//選択不可色
						__setColor( app, 0x00949494 );
					}
					if ( japan ) {
						drawString_sub( app, msg_group[ i ], 480, i_y + KEY_DIR_16, j );
					} else {
						drawString_sub( app, e_msg_group[ i ], 480, i_y + KEY_DIR_16, j );
					}
				}
				//メッセージ
				setFont( 0, KEY_DIR_22 );
				__setColor( app, 0x00ffffff );
				// For the same balance limit, the limit warning replaces the normal help text of
				// the point-purchase entry.
				if ( app.selGrp == 1 && sint_get( app, app.kakin_hensu, 0 ) >= 11400 ) {
					if ( japan ) {
						_drawString( "ＬＣＰ（レファルシアポイント）の所持制限を", KEY_DIR_28, 451 + screen_ofy + 12 );
						_drawString( "超えています。ポイントを消費した後、新たにポイントを", KEY_DIR_28, 451 + screen_ofy + 12 + 48 );
						_drawString( "ご購入ください。", KEY_DIR_28, 451 + screen_ofy + 12 + 96 );
					} else {
						_drawString( "LCP (L'Phalcia Points) limit reached.", KEY_DIR_28, 451 + screen_ofy + 12 );
						_drawString( "Purchase more points after using them.", KEY_DIR_28, 451 + screen_ofy + 12 + 48 );
						_drawString("", KEY_DIR_28, 451 + screen_ofy + 12 + 96 );
					}
				} else {
					if ( japan ) {
						// The first help line is drawn in the current white with flag 0. For
						// selGrp 1 this reads index 3, and the next two lines read 4 and 5.
						drawString_sub( app, msg_app[ app.selGrp * 3 ], KEY_DIR_28, 451 + screen_ofy + 12, 0 );
					} else {
						drawString_sub( app, e_msg_app[ app.selGrp * 3 ], KEY_DIR_28, 451 + screen_ofy + 12, 0 );
					}
					// Here c is reused as the drawString_sub flag. Every entry except 0 shows its
					// second and third lines in red with flag 4.
					c = 0;
					if ( app.selGrp != 0 ) {
						__setColor( app, 0x00ff0000 );
						setHutiColor( app, 0 );
						c = 4;
					}
					if ( japan ) {
						drawString_sub( app, msg_app[ app.selGrp * 3 + 1 ], KEY_DIR_28, 451 + screen_ofy + 12 + 48, c );
						drawString_sub( app, msg_app[ app.selGrp * 3 + 2 ], KEY_DIR_28, 451 + screen_ofy + 12 + 96, c );
					} else {
						drawString_sub( app, e_msg_app[ app.selGrp * 3 + 1 ], KEY_DIR_28, 451 + screen_ofy + 12 + 48, c );
						drawString_sub( app, e_msg_app[ app.selGrp * 3 + 2 ], KEY_DIR_28, 451 + screen_ofy + 12 + 96, c );
					}
				}
				//大きさを元に戻す
				setFont( 0, KEY_DIR_10 );
			}
		}
		//アイテム購入
		else if ( app.selSys == 1 ) {
			//初回起動時
			if ( app.selGrp == 0 ) {
				//購入する
				if ( app.selItm == 0 ) {
					//説明
					__setColor( app, 0x00ffffff );
					// selItm 0 is the intro step: a notice that data must be saved after shopping,
					// plus one always-highlighted button.
					if ( japan ) {
						drawStringCenter( "ポイントでの買い物終了後", 480, 200 );
						drawStringCenter( "データのセーブが必要となります｡", 480, 224 );
					} else {
						drawStringCenter( "After making purchases with points, data must be saved.", 480, 200 );
						drawStringCenter( "", 480, 224 );
					}
					//買い物画面へ進むボタン
					c = 0x00004040;
					draw_win_cur_area( app, 138, 320, 684, 80, c, KEY_DIR_0 );
					//選択中
					__setColor( app, 0x00ffff00 );
					setHutiColor( app, 0 );
					if ( japan ) {
						drawString_sub( app, "買い物画面へ進む", 480, 348, 5 );
					} else {
						drawString_sub( app, "Proceed to Shop Screen", 480, 348, 5 );
					}
				} else if ( app.selItm == 1 ) {
					// selItm 1 is the two-choice shop menu. selAsk 0 highlights the first label
					// and selAsk 1 the second.
					string[] msg_mnu_tbl = {
						"アイテム購入", "買い物終了"
					};
					string[] e_msg_mnu_tbl = {
						"Purchase Items", "End Shopping"
					};
					for ( i = 0; i < 2; i++ ) {
						j = 1;
						// In this loop i_y holds the window colour, not a y coordinate. It
						// switches to 0x00004040 on the selected row.
						i_y = KEY_DIR_20;
						//ノーマル色
						__setColor( app, 0x00ffffff );
						//選択中
						if ( app.selAsk == i ) {
							__setColor( app, 0x00ffff00 );
							setHutiColor( app, 0 );
							i_y = 0x00004040;
							j |= 4;
						}
						// Rows sit 90 pixels apart, with windows at y 270 and 360 and labels 28
						// pixels lower.
						draw_win_cur_area( app, 138, 270 + i * 90, 684, 80, i_y, KEY_DIR_0 + i );
						if ( japan ) {
							drawString_sub( app, msg_mnu_tbl[ i ], 480, 298 + i * 90, j );
						} else {
							drawString_sub( app, e_msg_mnu_tbl[ i ], 480, 298 + i * 90, j );
						}
					}
				}
				//データの確認
				else if ( app.selItm >= 2 && app.selItm <= 4 ) {
					//メッセージなし
				}
				//セーブ確認
				else if ( app.selItm == 5 ) {
					// selItm 5 asks whether to save. The text warns that choosing no cancels every
					// purchase, and the two rows are drawn at y 370 and 460.
					__setColor( app, 0x00ffffff );
					if ( japan ) {
						drawStringCenter( "現在のデータをセーブします｡", 480, 150 );
						drawStringCenter( "｢いいえ｣を選ぶと購入結果は", 480, 280 );
						drawStringCenter( "全てキャンセルされます。　", 480, 304 );
					} else {
						drawStringCenter( "Save current data.", 480, 150 );
						drawStringCenter( "Selecting 'No' will cancel all purchases.", 480, 280 );
						drawStringCenter( "", 480, 304 );
					}
					//リスト表示
					for ( i = 0; i < 2; i++ ) {
						j = 1;
						i_y = KEY_DIR_20;
						//ノーマル色
						__setColor( app, 0x00ffffff );
						//背景
						if ( app.selAsk == i ) {
							__setColor( app, 0x00ffff00 );
							setHutiColor( app, 0 );
							i_y = 0x00004040;
							j |= 4;
						}
						draw_win_cur_area( app, 138, 370 + i * 90, 684, 80, i_y, KEY_DIR_0 + i );
						if ( japan ) {
							// ask_str and e_ask_str supply the two choice labels, indexed by row,
							// so selAsk 0 highlights the first label.
							drawString_sub( app, ask_str[ i ], 480, 398 + i * 90, j );
						} else {
							drawString_sub( app, e_ask_str[ i ], 480, 398 + i * 90, j );
						}
					}
				}
				//通常処理
				else if ( app.selItm == 6 ) {
					//購入しないことをメッセージで表示
					if ( japan ) {
						//ノーマル色
						__setColor( app, 0x00ffffff );
						// selItm 6 reports that the save, and with it the purchase, was cancelled.
						// It offers one highlighted button back to the selection screen.
						drawStringCenter( "データのセーブを", 480, 150 );
						drawStringCenter( "キャンセルしました｡", 480, 174 );
						//選択色
						__setColor( app, 0x00ffff00 );
						setHutiColor( app, 0 );
						j = 5;
						drawString_sub( app, "アイテムの購入は", 480, 250, j );
						drawString_sub( app, "キャンセルされました｡", 480, 274, j );
					} else {
						//ノーマル色
						__setColor( app, 0x00ffffff );
						drawStringCenter( "Cancelled data save.", 480, 150 );
						drawStringCenter( "", 480, 174 );
						//選択色
						__setColor( app, 0x00ffff00 );
						setHutiColor( app, 0 );
						j = 5;
						drawString_sub( app, "Item purchase was cancelled.", 480, 250, j );
						drawString_sub( app, "", 480, 274, j );
					}
					//選択項目リストに戻る(コマンド)
					draw_win_cur_area( app, 138, 420, 684, 80, 0x00004040, KEY_DIR_0 );
					//選択中
					__setColor( app, 0x00ffff00 );
					setHutiColor( app, 0 );
					if ( japan ) {
						drawString_sub( app, "購入選択画面に戻る", 480, 448, 5 );
					} else {
						drawString_sub( app, "Back to Purchase Select Screen", 480, 448, 5 );
					}
				}
			}
			//ポイントを買う
			else if ( app.selGrp == 1 ) {
				//説明
				__setColor( app, 0x00ffffff );
				// Point purchase explains that choosing yes leads to the save screen, then a
				// network step, and a second network step to confirm the points afterwards.
				if ( japan ) {
					drawStringCenter( "ポイントを購入するには､通信を行い", 480, 88 );
					drawStringCenter( "購入画面で手続きを行う必要があります。", 480, 112 );
					drawStringCenter( "｢は　い｣を選択すると､セーブ画面に", 480, 136 );
					drawStringCenter( "移行し､セーブ完了後に通信を行います。", 480, 160 );
					drawStringCenter( "ポイント購入後に、ポイントの確認の為､", 480, 200 );
					drawStringCenter( "再度通信を行います。", 480, 224 );
					drawStringCenter( "通信後ポイントが確認できない場合", 480, 248 );
					drawStringCenter( "は｢ポイント情報の更新｣を選択し､", 480, 272 );
					drawStringCenter( "手動で行って下さい｡", 480, 296 );
				} else {
					drawStringCenter( "Network communication is required to purchase points.", 480, 88 );
					drawStringCenter( "You must follow the procedures on the Purchase Screen.", 480, 112 );
					drawStringCenter( "Select 'Yes' to go to the save screen.", 480, 136 );
					drawStringCenter( "You will connect to the network after saving.", 480, 160 );
					drawStringCenter( "After purchasing points, communication will occur again to confirm points.", 480, 200 );
					drawStringCenter( "", 480, 224 );
					drawStringCenter( "If points cannot be confirmed after communication,", 480, 248 );
					drawStringCenter( "select 'Update Point Info' and confirm points manually.", 480, 272 );
					drawStringCenter( "", 480, 296 );
				}
				//リスト表示
				for ( i = 0; i < 2; i++ ) {
					__setColor( app, 0x00ffffff );
					i_y = KEY_DIR_20;
					j = 1;
					//選択中
					if ( app.selAsk == i ) {
						__setColor( app, 0x00ffff00 );
						setHutiColor( app, 0 );
						i_y = 0x00004040;
						j |= 4;
					}
					// The choices here sit lower than elsewhere, at y 420 and 510, below the
					// nine-line explanation.
					draw_win_cur_area( app, 138, 420 + i * 90, 684, 80, i_y, KEY_DIR_0 + i );
					if ( japan ) {
						drawString_sub( app, ask_str[ i ], 480, 448 + i * 90, j );
					} else {
						drawString_sub( app, e_ask_str[ i ], 480, 448 + i * 90, j );
					}
				}
			}
			//ポイントの情報を更新する
			else if ( app.selGrp == 2 ) {
				// The point-update entry uses the same yes/no layout as point purchase, with
				// shorter text and rows at y 320 and 410.
				__setColor( app, 0x00ffffff );
				if ( japan ) {
					drawStringCenter( "ポイント情報の確認をするには", 480, 88 );
					drawStringCenter( "通信を行う必要があります｡", 480, 112 );
					drawStringCenter( "｢は　い｣を選択すると､セーブ画面に", 480, 160 );
					drawStringCenter( "移行し､セーブ完了後に通信を行います。", 480, 184 );
				} else {
					drawStringCenter( "Network communication is required to confirm points.", 480, 88 );
					drawStringCenter( "", 480, 112 );
					drawStringCenter( "Select 'Yes' to go to the save screen.", 480, 160 );
					drawStringCenter( "You will connect to the network after saving.", 480, 184 );
				}
				//リスト表示
				for ( i = 0; i < 2; i++ ) {
					__setColor( app, 0x00ffffff );
					i_y = KEY_DIR_20;
					j = 1;
					//選択中
					if ( app.selAsk == i ) {
						__setColor( app, 0x00ffff00 );
						setHutiColor( app, 0 );
						i_y = 0x00004040;
						j |= 4;
					}
					draw_win_cur_area( app, 138, 320 + i * 90, 684, 80, i_y, KEY_DIR_0 + i );
					if ( japan ) {
						drawString_sub( app, ask_str[ i ], 480, 348 + i * 90, j );
					} else {
						drawString_sub( app, e_ask_str[ i ], 480, 348 + i * 90, j );
					}
				}
			}
			//特定商法取引法に基づく表記
			else if ( app.selGrp == 3 ) {
				// The legal-notice entry draws nothing itself and hands the whole frame to
				// web_view_ctrl_draw.
				web_view_ctrl_draw( app );
			}
			//レビューを書く
			else if ( app.selGrp == 4 ) {
				// The review entry uses the same two-row layout, with its labels taken from
				// msg_review instead of ask_str.
				__setColor( app, 0x00ffffff );
				//説明
				if ( japan ) {
					drawStringCenter( "このアプリのレビューをGoogle Playに書いてみませんか？", 480, 88 );
					drawStringCenter( "あなたのご意見・ご感想はゲームの発展に役立てられます！", 480, 112 );
					// The save-screen lines appear only when the game was not started from the
					// title.
					if ( app.title_jump == 0 ) {
						drawStringCenter( "｢レビューを書く｣を選択すると､セーブ画面に", 480, 184 );
						drawStringCenter( "移行し､セーブ完了後に通信を行います。", 480, 208 );
					}
				} else {
					drawStringCenter( "Write a review for this app on Google Play?", 480, 88 );
					drawStringCenter( "Your opinions and comments matter to us!", 480, 112 );
					if ( app.title_jump == 0 ) {
						drawStringCenter( "Select 'Write a Review' and go to the save screen.", 480, 184 );
						drawStringCenter( "You will connect to the network after saving.", 480, 208 );
					}
				}
				//リスト表示
				for ( i = 0; i < 2; i++ ) {
					__setColor( app, 0x00ffffff );
					i_y = KEY_DIR_20;
					j = 1;
					//選択中
					if ( app.selAsk == i ) {
						__setColor( app, 0x00ffff00 );
						setHutiColor( app, 0 );
						i_y = 0x00004040;
						j |= 4;
					}
					draw_win_cur_area( app, 138, 320 + i * 90, 684, 80, i_y, KEY_DIR_0 + i );
					if ( japan ) {
						// Row 0 is the write-a-review choice and row 1 is back.
						drawString_sub( app, msg_review[ i ], 480, 348 + i * 90, j );
					} else {
						drawString_sub( app, e_msg_review[ i ], 480, 348 + i * 90, j );
					}
				}
			}
		}
	}

	//レビューを書くフロー
	private void review_jump_set( GameLib app ) {
		//レビューページを直接ブラウザで開く
		UnityEngine.Application.OpenURL( "market://details?id=APP_PACKAGE_ID" );
		//フラグを落とす
		app.review_flg = 0;
		//再描画用フレーム数を設定
		back_draw_cnt = 3;
		//フラグを立てる
		app.sys_save[KEY_DIR_20] = 1;
		//システム保存データの保存
		data_idx_save( app, app.sys_save, 0, 0, 0x00000100 );
		//レビューフラグ
		data_idx_save_short( app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length );
		//メニュー以外からの起動
		if ( app.title_jump == 0 ) {
			//会話場
			if ( app.scr_hensu[277] == 9 ) {
				// Leaving the dialogue state 9 sets scr_hensu[276] to 1 and clears scr_hensu[277].
				// This is the same state that kakin_menu_draw checks to hide the point display.
				app.scr_hensu[276] = 1;
				app.scr_hensu[277] = 0;
			}
			//描画制御初期化
			app.cptDrw &= ~0x04000000;
		}
		//タイトルからの起動
		if ( app.title_jump != 0 ) {
			//レビューを書く(タイトルからの起動)
			analytics_send_idx( app, KEY_DIR_7, 1 );
		} else {
			//レビューを書く
			analytics_send_idx( app, KEY_DIR_9, 1 );
		}
	}

	//ネット通信画面に切り替え
	private void kakin_menu_save_init(GameLib app, short mode) {
		//処理内容を一時的に退避
		app.selEqu = app.selSys;
		// The current menu position (selSys, selGrp, selAsk) is copied into selEqu, selUse and
		// selSubMnu. These fields are the only copy once selSys and selGrp are reset below.
		app.selUse = app.selGrp;
		app.selSubMnu = app.selAsk;
		//モードを一時的に退避
		if ( mode == 0 ) {
			// Mode 0 marks a review request through review_flg. Any other mode is kept in
			// kakin_jump_flg, so only one of the two is written per call.
			app.review_flg = 1;
		} else {
			app.kakin_jump_flg = mode;
		}
		//最初のネット通信
		if ( app.kakin_shop_flg == 0 ) {
			//メニュー画面から飛んできた場合は保存画面の処理に切り替える
			app.selMnu = 9;
			//メニュー選択初期化
			app.selSys = 0;
			//第二メッセージ描画制御
			app.not_flip_cnt = 2;
			//座標を退避
			app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
			// The player's position goes to scr_hensu 294 and 295, and the facing to 1110. This
			// happens before the menu state is reset for the save screen.
			app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
			//向きを退避
			app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
			//会話中フラグ==7、会話中継ぎ==63をキープ
			app.keep_msg_game[ 0 ] = app.scr_hensu[276];
			// scr_hensu 276, 277 and 7 are copied into keep_msg_game slots 0 to 2 so the dialogue
			// state survives the switch to the save screen.
			app.keep_msg_game[ 1 ] = app.scr_hensu[277];
			app.keep_msg_game[ 2 ] = app.scr_hensu[7];
			//メニュー末尾
			app.mnuFlg = 0x00000030;
			//メニュー開いた時点でのキャラ数を取得
			app.player_max = (sbyte)player_num_get(app);
			//場所移動フォントの隠蔽
			app.map_name_pha = 0;
			//アイテム欄
			app.itemIdxSta = 0;
			// The item list starts again from the top, with both the start index and the cursor
			// index at 0.
			app.itemIdx = 0;
			//ステータスキャラ情報表示状態
			app.show_stat_sel = 0;
			//キャラ切り替え
			app.show_chr = 0;
			//メニュートップ
			app.selGrp = 0;
			//カーソル初期座標(メインメニュー)
			app.selCurPos = -1;
			// Both cursor positions are set to -1, the initial value for the main menu.
			app.selCurSubPos = -1;
			//アイテム(非戦闘時)使用
			app.item_use_mode = 0;
			//使用アイテムID
			app.use_item_num = -1;
			//使用アイテム適用キャラ
			app.use_item_chr = -1;
			//アイテムウインドウのキャラ切り替えの反映タイミング(鳥以外は表示されるが非戦闘時は使用しないので設定)
			app.sub_cock_draw_cancel_flg = 0;
			//保存許可処理
			menu_save_init( app );
			//シャキーン移動切り替えフラグ初期化
			app.sftKeyChg = 0;
		} else {
			//保存許可処理
			menu_save_init( app );
			//二回目以降はフラグを立てる
			app.kakin_shop_flg = 2;
		}
	}

	//追加課金ポイントの獲得
	private void kakin_point_set( GameLib app, int setPoint ) {
		// Zero or negative amounts are ignored, so kakin_point_add never receives a value below 1
		// from here.
		if ( setPoint > 0 ) {
			//ポイントの追加
			kakin_point_add( app, setPoint );
		}
	}

	//追加課金ポイントの追加
	private void kakin_point_add( GameLib app, int addPoint ) {
		// The balance is read from offset 0 of kakin_hensu, increased, capped, written back, and
		// then saved straight away.
		int point;
		//情報を取得
		point = sint_get( app, app.kakin_hensu, 0 );
		//ポイントを加算
		point += addPoint;
		// The balance is capped at 99999. For example, 99990 + 20 gives 100010, which is stored as
		// 99999.
		if ( point > 99999 ) {
			point = 99999;
		}
		// Writing the value back before data_idx_save_short ensures the save includes the new
		// balance.
		sint_set( app, app.kakin_hensu, 0, point );
		//データをセーブ
		data_idx_save_short( app, app.kakin_hensu, 6, 0, 20 );
	}

	//上モノを出す方向指定
	private void map_top_obj_wind_set( GameLib app, int vec ) {
		//無風
		app.map_top_obj_wind = 0;
		//縦方向移動
		if ( vec == 0 || vec == 2 ) {
			//デフォルト
			if ( app.scr_hensu[299] == 0 ) {
				//フラグ0
				if ( app.scr_flg[KEY_DIR_25] == 0 ) {
					//風弱
					app.map_top_obj_wind = 4;
				} else {
					//風強
					app.map_top_obj_wind = 8;
				}
			} else {
				//風
				app.map_top_obj_wind = 5;
			}
			//左風指定
			if ( vec == 0 ) {
				//反転
				app.map_top_obj_wind *= -1;
			}
		}
	}

	//雪が発生するエリアが座標内に含まれているかどうか
	private int snow_area_chk( GameLib app, int x, int y ) {
		int i;
		int ret = 0;
		int n;
		short x0, y0, x1, y1;

		// Each row of world_snow_area_tbl is one rectangle x0, y0, x1, y1. GetLength(0) gives the
		// number of rows.
		n = world_snow_area_tbl.GetLength(0);
		for ( i = 0; i < n; i++ ) {
			x0 = world_snow_area_tbl[i, 0];
			y0 = world_snow_area_tbl[i, 1];
			x1 = world_snow_area_tbl[i, 2];
			y1 = world_snow_area_tbl[i, 3];
			//座標が含まれるかチェック
			if ( x >= x0 && x < x1 && y >= y0 && y < y1 ) {
				//雪が降る
				ret = 1;
				// Rectangles are half-open, and the first containing one ends the search. With 0,
				// 0, 100, 50, the point 99, 49 returns 1 and the point 100, 10 does not.
				break;
			}
		}
		return ( ret );
	}

	//スクリプト設定エリア内をチェック(どこも含まれていなければ0を返す)
	private int map_stop_area_chk( GameLib app, int x, int y ) {
		// Returns the index of the first scr_stop rectangle containing the point. It returns 0
		// when none does, which is the same value as a hit on entry 0.
		int i;
		int ret = 0;

		// Only the first scr_stop_cnt entries are checked, so zero entries always return 0.
		for ( i = 0; i < app.scr_stop_cnt; i++ ) {
			//座標が含まれるかチェック
			if ( x >= app.scr_stop[ i ][ 0 ] && x < app.scr_stop[ i ][ 2 ] && y >= app.scr_stop[ i ][ 1 ] && y < app.scr_stop[ i ][ 3 ] ) {
				// Each entry is x0, y0, x1, y1 with the same half-open test as snow_area_chk.
				ret = i;
				break;
			}
		}
		// ret stays 0 unless a rectangle matched.
		return ( ret );
	}

	//上モノ景色初期化
	private void map_top_obj_init( GameLib app ) {
		//上モノ景色を使用するフラグ
		app.map_top_obj_on = 0;
		//上モノ景色出現時間
		app.map_top_obj_make_time = 0;
		//上モノ景色出現時間MAX
		app.map_top_obj_make_time_max = 0;
		//上モノ景色の種類
		app.map_top_obj_type = 0;
		//上モノ景色のモード
		app.map_top_obj_mode = 0;
		//上モノ景色の演出時間
		app.map_top_obj_sub_time = 0;

		//上モノ景色の出現情報
		for (int i = 0; i < 400; i++) {
			// -1 marks a slot as free. map_top_obj_make searches for this value, so all 400 slots
			// are free after init.
			app.map_top_obj_use[i] = -1;
			app.map_top_obj_x[i] = 0;
			app.map_top_obj_y[i] = 0;
			// Speed, time, alpha and work are not cleared here. map_top_obj_make sets all of them
			// whenever it fills a slot.
			app.map_top_obj_ptn[i] = -1;
		}

		//上モノ景色処理を適用するかどうかチェック
		map_top_obj_chk( app );
	}

	//上モノ景色設定(戻り値は配列の添字)
	private int map_top_obj_make( GameLib app, int type, int x, int y, int ptn, int spdx, int spdy ) {
		// Finds the first free slot by linear scan and fills it. It returns the slot index, or -1
		// when all 400 are in use.
		int i;
		//空いている領域を調べる
		i = 0;
		//領域の末端まで使用中であれば終了
		while ( i < 400 ) {
			// The search stops at the first -1. If slots 0 to 2 are used and 3 is free, the new
			// object goes into slot 3.
			if ( app.map_top_obj_use[ i ] == -1 ) {
				break;
			}
			i++;
		}
		//空いている領域があれば
		if ( i < 400 ) {
			//使用中チェック
			app.map_top_obj_use[ i ] = ( sbyte )( type );
			app.map_top_obj_x[ i ] = x;
			app.map_top_obj_y[ i ] = y;
			app.map_top_obj_ptn[ i ] = ptn;
			app.map_top_obj_spdx[ i ] = spdx;
			app.map_top_obj_spdy[ i ] = spdy;
			app.map_top_obj_time[ i ] = 0;
			// New objects start at alpha 100 and time 0.
			app.map_top_obj_alpha[ i ] = 100;
			app.map_top_obj_work[ i ] = 0;
		} else {
			// When the array is full, -1 is returned and nothing is written.
			i = -1;
		}
		return ( i );
	}

	//スクリプト設定エリアチェック
	private void map_top_obj_chk(GameLib app) {
		// Decides whether top objects are used on this map, and of which type, from scr_hensu[299]
		// and the player's scr_stop area.
		int i;
		//データが見つかったかどうか
		sbyte data_ans = 0;

		//デフォルトであれば雪
		if ( app.scr_hensu[299] == 0 ) {
			// When scr_hensu[299] is 0, top objects are always on with type 3.
			app.map_top_obj_on = 1;
			app.map_top_obj_type = 3;
		} else {
			//スクリプト設定エリア内をチェック(どこも含まれていなければ0を返す)
			int scr_stop_idx = map_stop_area_chk( app, app.gchr_x[ app.plyIdx ] , app.gchr_y[ app.plyIdx ] );
			//配列から指定されたエリアのデータがあるかを調べる
			for ( i = 1; i < this.top_obj_make_area_tbl[ app.scr_hensu[299] - 1 ].Length; i++ ) {
				// Row scr_hensu[299] - 1 of top_obj_make_area_tbl holds the type at column 0 and
				// area indices from column 1. For row 2, 5, 7 with the player in area 7, objects
				// turn on with type 2.
				if ( top_obj_make_area_tbl[ app.scr_hensu[299] - 1 ][ i ] == scr_stop_idx ) {
					data_ans = 1;
					// The type is taken only on a match. Without one, map_top_obj_type keeps its
					// earlier value.
					app.map_top_obj_type = top_obj_make_area_tbl[ app.scr_hensu[299] - 1 ][ 0 ];
					break;
				}
			}
			// With no matching area, data_ans stays 0 and top objects are switched off.
			app.map_top_obj_on = data_ans;
		}
	}
}
