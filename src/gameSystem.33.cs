/*
 * Helpers for battle and menus on the partial gameSystem class. Nearly all state lives in the
 * GameLib object app, and skill_data_tbl, item_dat_tbl and scr_hensu slots feed the calculations:
 * recovery amount, equipment stat previews, best-equipment choice, quest lookup and automatic
 * targeting. The message-log methods share btl_msg_log_tbl/btl_msg_log_time and their second-line
 * counterparts: the set methods fill them, btl_msg_log_ctrl counts them down each call, and
 * btl_msg_log_draw reads them. Several methods read or rebuild app.have_item_list, so its contents
 * depend on which list routine ran last.
 */
using UnityEngine;

public partial class gameSystem {
    int heel_hp_damage_get( GameLib app , int use_chr_mnd , int skl_no , int idx ) {

        // Base amount is skill column 7 scaled by use_chr_mnd as a percentage, with integer
        // division, e.g. 50 * 120 / 100 = 60. The adjustments below apply in order, each to the
        // value left by the previous one.
        int damage = skill_data_tbl[skl_no][7] * use_chr_mnd / 100;
        int pow;

        // エースチェック：回復補正（回復力増強）
        if( ( pow = ace_soubi_chk( app , idx , 211 ) ) != 0 && skill_data_tbl[skl_no][1] == 1 ) {
            // The 15 percent step is truncated before multiplying by pow, e.g. damage 60 with pow
            // 2 gives 60*15/100 = 9, times 2 = 18, so 78. Like the next check, it only applies
            // when skill column 1 is 1.
            damage += damage * 15 / 100 * pow;
        }
        // エースチェック：回復補正（回復力減退）
        if( ( pow = ace_soubi_chk( app , idx , 212 ) ) != 0 && skill_data_tbl[skl_no][1] == 1 ) {
            damage -= damage * 15 / 100 * pow;
        }
        // エースチェック：回復補正（聖）
        if( ( pow = ace_soubi_chk( app , idx , 256 ) ) != 0 ) {
            // Doubling comes after both percentage adjustments and has no column-1 condition.
            damage *= 2;
        }
        // 回復下限
        if( damage < skill_data_tbl[skl_no][13] ) {
            // The floor from column 13 is applied before the ceiling, so if column 11 is lower
            // than column 13 the ceiling wins.
            damage = skill_data_tbl[skl_no][13];
        }
        // 回復上限
        if( skill_data_tbl[skl_no][11] != -1 && damage > skill_data_tbl[skl_no][11] ) {
            damage = skill_data_tbl[skl_no][11];
        }
        return damage;
    }

    //
    //  ランダム状態付与
    //      app             ゲーム機能へのアクセス用
    //      idx             状態付与人
    //
    void rand_ijyou_set( GameLib app , int idx ) {
        // f_tbl holds one entry per possible outcome j (six in all). An entry is cleared when
        // drawn, so characters processed in one call get different outcomes until all six are used
        // up.
        int i , j , cnt;
        int[] f_tbl = new int[]{1,1,1,1,1,1};
        int sta = 0;
        int max = app.btl_ply_max;

        // スタートとマックスを合わせて決定
        if( idx >= 0 ) {
            sta = idx;
            max = idx + 1;
        } else if( idx == -2 ) {
            sta = app.btl_ply_max;
            max = app.btl_chr_max;
        }

        cnt = f_tbl.Length;
        for( ; sta < max ; sta++ ) {
            // Characters with hp 0 or less are skipped and draw no outcome, so they use up no
            // f_tbl entry.
            if( app.btl_chr_hp[sta] > 0 ) {
                //  全状態異常ターンセットチェック
                for( i = 0 ; i < cnt ; i++ ) {
                    if( f_tbl[i] != 0 ) {
                        break;
                    }
                }

                //  全状態異常設定済みの場合は先頭の状態異常
                if( i == cnt ) {
                    j = 0;
                } else {
                    //  状態異常付与
                    while( true ) {
                        // Rejection sampling: keep drawing until an unused entry comes up. It
                        // always ends because the check above guarantees at least one entry is
                        // still 1.
                        j = srnd( app ) % cnt;
                        if( f_tbl[j] != 0 ) {
                            f_tbl[j] = 0;
                            break;
                        }
                    }
                }

                //  状態異常付与
                app.attack_hit_flg = false;
                if( j == 0 ) {
                    btl_status_set( app , sta , 9 , 100 );      // 魅了
                    // カウンター発動
                    if( app.attack_hit_flg ) { stat_counter_set( app , sta , 1 , 3 , 5 ); }
                } else if( j == 1 ) {
                    btl_status_set( app , sta , 10 , 100 );     // 毒
                    // カウンター発動
                    if( app.attack_hit_flg ) { stat_counter_set( app , sta , 2 , 3 , 5 ); }
                } else if( j == 2 ) {
                    btl_status_set( app , sta , 11 , 100 );     // 麻痺
                    // カウンター発動
                    if( app.attack_hit_flg ) {
                        stat_counter_set( app , sta , 4 , 3 , 5 );
                        // Besides the counter, these outcomes OR a bit into btl_chr_flg. The bit
                        // is only set when the status actually landed.
                        app.btl_chr_flg[sta] |= 262144;
                    }
                } else if( j == 3 ) {
                    // Outcome 3 applies nothing. Outcome 5 has no branch, so it also leaves the
                    // character unchanged.
                    continue;
                } else if( j == 4 ) {
                    btl_status_set( app , sta , 13 , 100 );
                    // カウンター発動
                    if( app.attack_hit_flg ) {
                        stat_counter_set( app , sta , 5 , 3 , 5 );
                        app.btl_chr_flg[sta] |= 65536;
                    }
                }
            }
        }
    }

    //
    //  スキル一覧描画
    //      app             ゲーム機能へのアクセス用
    //      m_mode          表示モード
    //
    void chr_skill_draw( GameLib app , int m_mode ) {
        int i;
        int chr;
        int list_max;
        int w , h;
        int ofs_y = 0;
        int sel = 0;
        int sel_mode = 2;
        int phantom = 0;

        // Defaults: a 21-row list, no selection and no vertical offset. Modes other than 0, 1 and
        // 4 keep these.
        chr = app.show_chr;
        list_max = 21;
        if( m_mode == 0 || m_mode == 1 ) {
            list_max = 21;
            sel = app.selSys;
            if( m_mode == 1 ) {
                // In mode 1 with selBtl 1 the list is the phantom variant. That hides the
                // attribute icons, changes the empty-list message and passes sel_mode 1 to
                // item_list_draw2.
                if( app.selBtl == 1 ) {
                    phantom = 1;
                    sel_mode = 1;
                }
                ofs_y = screen_ofy;
            }
        } else if( m_mode == 4 ) {
            list_max = 28;
            ofs_y = 125;
            // In mode 4, sel is forced to 1 unless show_skill_flg is 1, so the description panel
            // still shows the skill under the cursor.
            if( app.show_skill_flg == 1 ) {
                sel = app.selSys;
            } else {
                sel = 1;
            }
        }

        // A show_skill_flg of 3 or more skips the list, panel and scroll buttons. The empty-list
        // message below is still drawn.
        if( app.show_skill_flg < 3 ) {
            if( phantom == 0 ) {
                if( app.show_skill_flg == 0 ) {
                    if( m_mode != 1 ) {
                        use_zoku_icon_draw( app , 454 , 0 , app.selGrp , sel );
                    } else {
                        use_zoku_icon_draw( app , 454 , 40 - screen_ofy , app.selGrp , sel );
                    }
                } else if( app.show_skill_flg == 1 ) {
                    use_zoku_icon_draw( app , 454 , 0 , app.selGrp , sel );
                }
            }

            // 説明欄の背景
            fillRectRGB( -screen_ofx , 435 + ofs_y , screen_width , 80 , unchecked( (int)0x80000000 ) , 0 , 1 );
            // sel 0 means no row is selected, so name, description and MP cost are left blank.
            if( app.have_item_list_max > 0 && sel != 0 ) {
                // スキル名
                setFont( 0 , 22 );
                __setColor( app , 0xfffe00 );
                if( japan ) {
                    drawStringCenter( skill_name_tbl[app.have_item_list[app.itemIdx]] , 480 , 435 + ofs_y );
                } else {
                    drawStringCenter( e_skill_name_tbl[app.have_item_list[app.itemIdx]] , 480 , 435 + ofs_y );
                }

                // スキル説明
                __setColor( app , 0xffffff );
                for( i = 0 ; i < 2 ; i++ ) {
                    if( japan ) {
                        // Each skill owns two consecutive description strings at index skill*2 and
                        // skill*2+1, e.g. skill 7 uses entries 14 and 15.
                        drawStringCenter( skill_setumei_tbl[( app.have_item_list[app.itemIdx] << 1 ) + i] , 480 , 461 + i * 24 + ofs_y );
                    } else {
                        drawStringCenter( e_skill_setumei_tbl[( app.have_item_list[app.itemIdx] << 1 ) + i] , 480 , 461 + i * 24 + ofs_y );
                    }
                }

                // 消費MP
                if( skill_data_tbl[app.have_item_list[app.itemIdx]][0] != 0 ) {
                    string str;
                    if( japan ) {
                        str = string.Format( "消費MP:{0,3}" , ace_shouhi_sp_get( app , chr , skill_data_tbl[app.have_item_list[app.itemIdx]][0] , app.have_item_list[app.itemIdx] ) );
                        _drawString( str , 838 + disp_size_ofs , 435 + ofs_y );
                    } else {
                        str = string.Format( "MP Cost:{0,3}" , ace_shouhi_sp_get( app , chr , skill_data_tbl[app.have_item_list[app.itemIdx]][0] , app.have_item_list[app.itemIdx] ) );
                        _drawString( str , 830 + disp_size_ofs , 435 + ofs_y );
                    }
                }
            }
            // The second-to-last flag argument is 1 when nothing is selected and 0 otherwise.
            item_list_draw2( app , 114 , 130 , 110 , 110 , app.have_item_list , app.itemIdxSta , list_max , app.have_item_list_max , 7 , app.itemIdx , sel != 0 ? 0 : 1 , sel_mode , m_mode , KEY_DIR_0 );

            // スクロールボタン
            if( app.have_item_list_max > list_max ) {
                w = get_ptn_width( app , 189 );
                h = get_ptn_height( app , 189 );
                draw_ptn( app , 189 , 0 - disp_size_ofs , 213 );
                sys_key_req( KEY_DIR_SC_UP , 0 - disp_size_ofs , 213 , w , h , 1 , 2 );
                draw_ptn( app , 190 , 874 + disp_size_ofs , 213 );
                sys_key_req( KEY_DIR_SC_DN , 874 + disp_size_ofs , 213 , w , h , 1 , 2 );
            }
        }

        if( app.have_item_list_max == 0 ) {
            __setColor( app , 0xffffff );
            if( m_mode == 4 ) {
                if( japan ) {
                    drawStringCenter( "何も習得していません" , 480 , 308 );
                } else {
                    drawStringCenter( "Nothing learned" , 480 , 308 );
                }
            } else if( phantom == 0 ) {
                if( japan ) {
                    drawStringCenter( "使用できるマジックがありません" , 480 , 240 );
                } else {
                    drawStringCenter( "Magic not available" , 480 , 240 );
                }
            } else if( japan ) {
                drawStringCenter( "使用できるファントムスキルがありません" , 480 , 240 );
            } else {
                drawStringCenter( "Phantom Skill not available" , 480 , 240 );
            }
        }
    }

	int player_num_get( GameLib app ) {
		int i , cnt = 0;
		
		// Counts how many of the six scr_hensu slots 269 to 274 hold a non-negative value.
		for( i = 0 ; i < 6 ; i++ ) {
			if( app.scr_hensu[269+i] >= 0 ) {
				cnt++;
			}
		}
		return cnt;
	}
	
	//
	//	装備BONUS表示
	//		mode	０	武器表示
	//				１	防具表示
	//
	void soubi_para_draw( GameLib app , int chr , int i_idx , int x , int y , int mode ) {
		int up;
		int dat;
		int i;
		int tmp , tmp2;
		// Maps chr to a display type through wep_idx_tbl, so chr must be 0 to 4 or the lookup
		// throws.
		int[] wep_idx_tbl = new int[]{
			2 , 3 , 4 , 5 , 6 ,
		};
		
		// 表示タイプ
		i = wep_idx_tbl[chr];
		
		// 現在装備中の場合は終わり
		if( i_idx == app.scr_hensu[soubi_idx_tbl[mode]+chr] ) {
			// 現在装備中の表示
			__setColor( app , 0xffffff );
			setHutiColor( app , 0 );
			drawString_sub( app , "EQUIPPED" , x+75+15 , y+55 , 5 );
		} else if( ( item_dat_tbl[i_idx][3] & (1<<chr) ) == 0 ) {
			// 装備できない場合
			draw_ptn( app , 66 , x + 41 + 15 , y + 37 );
		} else if( mode < 2 ) {
			tmp = chr_ptn_idx_tbl[i][1];
			tmp2 = chr_pat_get_sub( app , app.image_ptn[i]+10 , 3 , 0 );
			tmp2 *= 6;
			
			SprReqSub( shared_data.all_img[tmp] , x+4 , y+28 , chr_ptn[tmp2+0] , chr_ptn[tmp2+1] , chr_ptn[tmp2+2] , chr_ptn[tmp2+3] , 0 , 0 , 100 , 100 , 0 , -1 ,0,100,100 );
			
			int atk;
			int def , mag , res;
			
			// 現在の装備補正値を取得
            atk = app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[928 + chr] + app.scr_hensu[968 + chr];
            if (app.scr_hensu[514 + chr] >= 50) {
                atk += wep_str_tbl[app.scr_hensu[514 + chr] - 50];
			}
			def = app.scr_hensu[490+chr] + app.scr_hensu[570+chr]
			        + app.scr_hensu[936+chr] + app.scr_hensu[976+chr];
			
			// Defence likewise adds amr_def_tbl for the item in slot 522 when it is 150 or more,
			// indexed from 150.
			if( app.scr_hensu[522+chr] >= 150 ) {
				def += amr_def_tbl[app.scr_hensu[522+chr]-150];
			}
			mag = app.scr_hensu[506+chr] + app.scr_hensu[578+chr] + app.scr_hensu[944+chr];
			res = app.scr_hensu[498+chr] + app.scr_hensu[586+chr] + app.scr_hensu[952+chr];
			
			// Before the trial equip, keep the currently equipped item so it can be put back.
			up = app.scr_hensu[soubi_idx_tbl[mode]+chr];
			// 目的の装備を装着
			item_soubi( app , mode , i_idx , chr , -1 , 1 );

			int num;
			
			num = 0;
			// 装備BONUS比較（攻撃力）
            dat = app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[928 + chr] + app.scr_hensu[968 + chr];
            if (app.scr_hensu[514 + chr] >= 50) {
                dat += wep_str_tbl[app.scr_hensu[514 + chr] - 50];
			}
			// The attack row is always shown when the mode's slot is 514, even with a difference
			// of 0. Otherwise it appears only when the stat changes.
			if( dat-atk != 0 || soubi_idx_tbl[mode]  == 514 ) {
				// A lower value draws pattern 24 and digit style 1. Equal or higher draws pattern
				// 49 and style 3. The number shown is the absolute difference, e.g. attack 40
				// before and 35 after shows 5 with pattern 24.
				if( dat < atk ) {
					tmp = 1;
					draw_ptn_sub( app , 24 , x+135-36 , y+33 , 40 , 40 , 0 );
				} else {
					tmp = 3;
					draw_ptn_sub( app , 49 , x+135-36 , y+33 , 40 , 40 , 0 );
				}
				dat -= atk;
				if( dat < 0 ) {
					dat *= -1;
				}
				draw_kazu_img( app , dat , 1 , x+135 , y+33 , tmp , 1 );
				draw_ptn_sub( app , 144 , x+57 , y+36 , 50 , 50 , 0 );
				num++;
			}
			
			// 装備BONUS比較（防御力）
            dat =app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr]
                    + app.scr_hensu[936 + chr] + app.scr_hensu[976 + chr];
            if (app.scr_hensu[522 + chr] >= 150) {
                dat += amr_def_tbl[app.scr_hensu[522 + chr] - 150];
			}
			if( dat-def != 0 || soubi_idx_tbl[mode]  == 522 ) {
				if( dat < def ) {
					tmp = 1;
					draw_ptn_sub( app , 24 , x+135-36 , y+33 + num*20 , 40 , 40 , 0 );
				} else {
					tmp = 3;
					draw_ptn_sub( app , 49 , x+135-36 , y+33 + num*20 , 40 , 40 , 0 );
				}
				dat -= def;
				if( dat < 0 ) {
					dat *= -1;
				}
				draw_kazu_img( app , dat , 1 , x+135 , y+33 + num*20 , tmp , 1 );
				draw_ptn_sub( app , 145 , x+57 , y+36 + num*20 , 50 , 50 , 0 );
				// num counts rows drawn so far, and each shown row moves the next one down by 20
				// pixels, so rows pack without gaps.
				num++;
			}
			
			dat = app.scr_hensu[506+chr] + app.scr_hensu[578+chr] + app.scr_hensu[944+chr];
			// Magic and resistance rows appear only when the value actually changes.
			if( dat-mag != 0 ) {
				if( dat < mag ) {
					tmp = 1;
					draw_ptn_sub( app , 24 , x+135-36 , y+33 + num*20 , 40 , 40 , 0 );
				} else {
					tmp = 3;
					draw_ptn_sub( app , 49 , x+135-36 , y+33 + num*20 , 40 , 40 , 0 );
				}
				dat -= mag;
				if( dat < 0 ) {
					dat *= -1;
				}
				draw_kazu_img( app , dat , 1 , x+135 , y+33 + num*20 , tmp , 1 );
				draw_ptn_sub( app , 142 , x+57 , y+36 + num*20 , 50 , 50 , 0 );
				num++;
			}
			
			dat = app.scr_hensu[498+chr] + app.scr_hensu[586+chr] + app.scr_hensu[952+chr];
			if( dat-res != 0 ) {
				if( dat < res ) {
					tmp = 1;
					draw_ptn_sub( app , 24 , x+135-36 , y+33 + num*20 , 40 , 40 , 0 );
				} else {
					tmp = 3;
					draw_ptn_sub( app , 49 , x+135-36 , y+33 + num*20 , 40 , 40 , 0 );
				}
				dat -= res;
				if( dat < 0 ) {
					dat *= -1;
				}
				draw_kazu_img( app , dat , 1 , x+135 , y+33 + num*20 , tmp , 1 );
				draw_ptn_sub( app , 141 , x+57 , y+36 + num*20 , 50 , 50 , 0 );
			}
			
			// Restores the earlier item, or passes 9999 when the slot held a negative value.
			// Without this step the preview would leave the candidate equipped.
			if( up >= 0 ) {
				// 戻してね
				item_soubi( app , mode , up , chr , -1 , 1 );
			} else {
				// 装備から外した！
				item_soubi( app , mode , 9999 , chr , -1 , 1 );
			}
		}
	}

    //
    //  最強装備をセット
    //
    void saikyou_soubi_set( GameLib app , int chr , int mode ) {
        int i , num;
        int val , val_max;
        int k , cnt = 2;

        // mode 0 checks both slot kinds k = 0 and 1. Any other mode checks only k = 0.
        if( mode != 0 ) {
            cnt--;
        }
        for( k = 0; k < cnt; k++ ) {
            // Rebuilds app.have_item_list for slot kind k, so the list is overwritten once per
            // kind.
            soubi_list_set_sub( app , chr , k );
            if( app.have_item_list_max > 0 ) {
                // The currently equipped item's get_soubi_dat value is the baseline. A candidate
                // must beat it strictly, so ties keep the current item and no change happens if
                // nothing scores higher.
                val_max = get_soubi_dat( app , app.scr_hensu[soubi_idx_tbl[k] + chr] );
                num = -1;
                for( i = 0 ; i < app.have_item_list_max ; i++ ) {
                    // Entries equal to 9999 are never candidates.
                    if( app.have_item_list[i] == 9999 ) {
                        continue;
                    }
                    val = get_soubi_dat( app , app.have_item_list[i] );
                    if( val > val_max ) {
                        num = i;
                        val_max = val;
                    }
                }
                if( num >= 0 ) {
                    item_soubi( app , soubi_type_tbl2[k] , app.have_item_list[num] , chr , -1 , 0 );
                }
            }
        }
    }

    //  メニュー画面メイン
    void menu_main_draw( GameLib app , int mode , int flg ) {
        int i , cut;
        int decalY , ctrl_time;
        int useIcon_y;
        int[] useIcon_tbl = new int[]{240 , 241 , 244 , 249 , 250 , 245 , 246 , 242 , 285 , 248};

        // cut sets the gradient strength. With menu_act_time negative it is (t+15)*10, with t
        // positive it is t*10, and both are capped at 70, e.g. t = -10 gives 50, t = 3 gives 30, t
        // = 0 gives 70.
        cut = 70;
        if( app.menu_act_time < 0 ) {
            cut = ( app.menu_act_time + 15 ) * 10;
        } else if( app.menu_act_time > 0 ) {
            cut = app.menu_act_time * 10;
        }
        if( cut > 70 ) {
            cut = 70;
        }
        fillRectGradationRGB( -screen_ofx , 0 , screen_width , 640 , 127 , 0 , cut , cut , 0 );

        // 上段の装飾
        draw_ptn( app , 232 , -screen_ofx , 0 );

        // 移動可能線描画
        menu_line_draw( app , 86 , 100 );

        decalY = ctrl_time = useIcon_y = 0;

        // カーソル・ボタン選択（画面スクロール中は無視）
        if( ( flg & 532496 ) == 0 ) {
            for( i = 0 ; i < 10 ; i++ ) {
                int x , y , ofs;

                // Ten icons in two rows of five, spaced 180 pixels apart: y 126 for i 0 to 4 and
                // 306 for i 5 to 9.
                x = 46 + ( i % 5 ) * 180;
                y = 126;
                if( i >= 5 ) {
                    y += 180;
                }
                ofs = 100;
                // タイトルに戻る等の移動を行っている場合は移動する
                if( app.menu_act_time != 0 ) {
                    // 上部分
                    if( i < 5 ) {
                        if( app.menu_act_time < 0 ) {
                            // Each icon has its own delay in menu_move_time. When leaving
                            // (negative time) ctrl_time runs up to 0, and when entering it runs
                            // down from 5 to 0.
                            ctrl_time = app.menu_act_time + app.menu_move_time[i];
                            if( ctrl_time > 0 ) {
                                ctrl_time = 0;
                            }
                        } else {
                            ctrl_time = 5 - ( app.menu_act_time - app.menu_move_time[i] );
                            if( ctrl_time < 0 ) {
                                ctrl_time = 0;
                            }
                        }
                        // The offset grows with the square and is capped at 100, e.g. ctrl_time -4
                        // gives 64 pixels. The top row moves up and the bottom row moves down.
                        decalY = ctrl_time * ctrl_time * 4;
                        if( decalY > 100 ) {
                            decalY = 100;
                        }
                        y -= decalY;

                        // 下部分
                    } else {
                        if( app.menu_act_time < 0 ) {
                            ctrl_time = app.menu_act_time + app.menu_move_time[i];
                            if( ctrl_time > 0 ) {
                                ctrl_time = 0;
                            }
                        } else {
                            ctrl_time = 5 - ( app.menu_act_time - app.menu_move_time[i] );
                            if( ctrl_time < 0 ) {
                                ctrl_time = 0;
                            }
                        }
                        decalY = ctrl_time * ctrl_time * 4;
                        if( decalY > 100 ) {
                            decalY = 100;
                        }
                        y += decalY;
                    }
                    // Negative ctrl_time is made positive for the fade step below; -1 is left as
                    // is, and with ctrl_time under 3 no fade applies anyway.
                    if( ctrl_time < -1 ) {
                        ctrl_time = -ctrl_time;
                    }
                    // 動いている物は透明度を変化
                    if( ctrl_time >= 3 ) {
                        // Opacity falls from 100 as ctrl_time goes from 3 to 5: ctrl_time 3 gives
                        // 60, 4 gives 30, 5 gives 0.
                        ofs -= 100 - ( 5 - ctrl_time ) * 30;
                        if( ofs < 0 ) {
                            ofs = 0;
                        }
                    }
                }

                // 選択中のアイコンの色
                int col = 100;
                // Only the selected icon on a still menu is highlighted. show_chr_sel 1 forces
                // colour 150, overriding the icade_col_par_get value used when sys_save[31] is
                // set.
                if( i == app.selMnu && app.menu_act_time == 0 ) {
                    if( app.sys_save[31] != 0 ) {
                        col = icade_col_par_get( );
                    }
                    if( app.show_chr_sel == 1 ) {
                        col = 150;
                    }
                }
                // While a character is being chosen the icon keys shift to the KEY_DIR_6 range, so
                // they do not clash with the character keys KEY_DIR_0 onward registered below.
                draw_menu_icon_button( app , useIcon_tbl[i] , x , y , 100 , app.show_chr_sel == 0 ? KEY_DIR_0 + i : KEY_DIR_6 + i , ofs , col , 0 , 0 , 0 , 0 );
            }
        }

        int sel_cnt , drw_cnt;
        // -1 in sel_cnt or drw_cnt tells party_stat_draw that there is no selected or highlighted
        // character.
        if( app.show_chr_sel != 0 ) {
            sel_cnt = app.show_chr;
            if( app.selMnu == 1 && ( app.mnuFlg & 16 ) != 0 ) {
                drw_cnt = sel_cnt;
            } else {
                drw_cnt = -1;
            }
        } else {
            sel_cnt = -1;
            drw_cnt = -1;
        }

        //  トップ画面及びコック画面中はユニット名と金額表示
        if( mode == 0 && app.sub_cock_draw_cancel_flg == 0 ) {
            // Bit 16 of flg switches to the item-centred layout. In that layout the time and gold
            // panel shows only when selMnu is 9.
            if( ( flg & 16 ) == 0 || app.selMnu == 9 ) {
                time_gold_draw( app , 877 , 8 );
            }

            //  キャラクター主体の場合
            if( ( flg & 16 ) == 0 ) {
                party_stat_draw( app , sel_cnt , drw_cnt , 0 , app.selMnu , useIcon_y );
                if( app.menu_act_time == 0 && app.show_chr_sel != 0 ) {
                    for( i = 0 ; i < app.player_max ; i++ ) {
                        int x , y , w , h;

                        // One touch area per party member: x = 10 + i*190 at y 514, sized like
                        // pattern 0x41.
                        x = 10 + i * 190;
                        y = 514;
                        w = get_ptn_width( app , 0x41 );
                        h = get_ptn_height( app , 0x41 );
                        sys_key_req( KEY_DIR_0 + i , x , y , w , h , 1 , 2 );
                    }
                }
                //  アイテム主体の場合
            } else {
                if( ( app.mnuFlg & 8320 ) != 0 && app.dialogFlg == 0 ) {
                    // For item_use_mode 2 or 6, sel_cnt is 99 in place of a member index.
                    if( app.item_use_mode == 6 || app.item_use_mode == 2 ) {
                        sel_cnt = 99;
                    } else {
                        sel_cnt = app.selUse;
                    }
                    // This loop reuses drw_cnt, so party_stat_draw receives player_max when it ran
                    // and the earlier value when the condition above failed.
                    for( drw_cnt = 0 ; drw_cnt < app.player_max ; drw_cnt++ ) {
                        int x , y , w , h;

                        x = 10 + drw_cnt * 190;
                        y = 514;
                        w = get_ptn_width( app , 0x41 );
                        h = get_ptn_height( app , 0x41 );
                        sys_key_req( KEY_DIR_0 + drw_cnt , x , y , w , h , 1 , 2 );
                    }
                }
                party_stat_draw( app , sel_cnt , drw_cnt , 0 , app.selMnu , 0 );
            }
        }
    }
    //
    //  現在進行中のクエストを取得
    //
    short get_top_quest_no( GameLib app ) {
        int i;
        short no = -1;

        // Returns a position in have_item_list, not a quest number. Each list entry is checked
        // against scr_flg[400 + entry]: the first entry with value 1 wins, then the first with 3,
        // then the first with 2, and -1 if none match.
        for( i = 0; i < app.have_item_list_max; i++ ) {
            if( app.scr_flg[400+app.have_item_list[i]] == 1 ) {
                no = (short)i;
                break;
            }
        }
        if( no == -1 ) {
            for( i = 0; i < app.have_item_list_max; i++ ) {
                if( app.scr_flg[400+app.have_item_list[i]] == 3 ) {
                    no = (short)i;
                    break;
                }
            }
            if( no == -1 ) {
                for( i = 0; i < app.have_item_list_max; i++ ) {
                    if( app.scr_flg[400+app.have_item_list[i]] == 2 ) {
                        no = (short)i;
                        break;
                    }
                }
            }
        }
        return no;
    }

    //
    //  進行中のクエストを取得２
    //      flg = クエストフラグ
    //      mode=0    指名手配も含む
    //             1    指名手配以外
    //
    // <RetVal>     クエストNO
    //
    short get_now_quest( GameLib app , sbyte[] flg , int mode ) {
        int i;
        short no = -1;
        int sta = 0 , max = 114;

        // Mode 0 searches quest_narabi_tbl positions 0 to 113. Any other mode searches from 114 to
        // the end of the table.
        if( mode != 0 ) {
            sta = 114;
            max = quest_narabi_tbl.Length;
        }
        for( i = sta; i < max; i++ ) {
            // Unlike get_top_quest_no, this returns the quest number taken from quest_narabi_tbl,
            // or -1 when no flag in range is 1.
            if( flg[400+quest_narabi_tbl[i]] == 1 ) {
                no = quest_narabi_tbl[i];
                break;
            }
        }
        return no;
    }

    //
    //  戦闘メッセージログ
    //      app        ゲーム機能へのアクセス用
    //      msg        メッセージ本文
    //      time       経過時間（無し＝０）
    //
    void btl_msg_log_set( GameLib app , string msg , string msg2 , int time ) {
        // 表に表示する
        app.btl_msg_log_tbl = string.Format( "{0}{1}" , msg , msg2 );
        // A positive time gets 5 extra ticks. A time of 0 or less is stored as is, and since
        // btl_msg_log_draw only draws when the timer is nonzero, time 0 shows nothing.
        app.btl_msg_log_time = (short)time;
        if( time > 0 ) {
            app.btl_msg_log_time += 5;
        }
        // オートでのスキル名で色を変える用
        app.btl_skl_msg_flg = false;

        // 経過時間に５足しておく（５足しておくのはログ消えるテンポが速い為）
        app.moji_time = time + 5;
    }

    //
    //  戦闘メッセージログ２
    //      app      ゲーム機能へのアクセス用
    //      msg      メッセージ本文
    //      time     経過時間（無し＝０固定？？）
    //
    void btl_msg_log_set2( GameLib app , string msg , int time ) {
        // In auto battle both lines are wiped and the text goes to the upper line, so only one
        // line is visible.
        if( app.btl_auto_flg ) {
            // オートのときは下のメッセージを表示する
            btl_msg_log_clear( app );
            btl_msg_log_set( app , msg , string.Empty , time );
        } else {
            // 下に表示する
            app.btl_msg_log_tbl2 = msg;
            app.btl_msg_log_time2 = (short)time;
            if( time > 0 ) {
                app.btl_msg_log_time2 += 5;
            }
            // 経過時間に５足しておく（５足しておくのはログ消えるテンポが速い為）
            app.moji_time = time += 5;
        }
    }

    //
    //  戦闘メッセージログ制御
    //      app       ゲーム機能へのアクセス用
    //
    void btl_msg_log_ctrl( GameLib app ) {
        // 経過時間で表示のクリア
        if( app.btl_msg_log_time > 0 ) {
            // Called once per update. A message set with time 10 holds 15 and is cleared on the
            // 15th call. Negative timers are never decremented, so such a message stays until
            // btl_msg_log_clear.
            app.btl_msg_log_time--;
            if( app.btl_msg_log_time == 0 ) {
                app.btl_msg_log_tbl = string.Empty;
                app.btl_skl_msg_flg = false;
            }
        }
        // 経過時間で表示のクリア
        if( app.btl_msg_log_time2 > 0 ) {
            app.btl_msg_log_time2--;
            if( app.btl_msg_log_time2 == 0 ) {
                app.btl_msg_log_tbl2 = string.Empty;
            }
        }
    }

    //
    //  戦闘メッセージログ描画
    //      app       ゲーム機能へのアクセス用
    //
    void btl_msg_log_draw( GameLib app ) {
        // col keeps req_col2 across the background fills, so whatever setColor(0) and the fills
        // leave in it is undone before the text colour is set.
        UnityEngine.Color col;
        int add;

        // メッセージがあるか
        if( app.btl_msg_log_time != 0 ) {

            //  メッセージ背景表示
            col = req_col2;

            // 黒バック
            setColor( 0 );
            // The upper line gets a 400-pixel dark panel centred on screen with gradient edges 140
            // pixels wide on each side.
            fillRect_half( 280 , 550 , 400 , 90 , 70 );

            // 横の光を入れる
            fillRectGradationRGB( 140 , 550 , 140 , 90 , 0 , 0 , 0 , 70 , 1 );
            fillRectGradationRGB( 680 , 550 , 140 , 90 , 0 , 0 , 70 , 0 , 1 );

            // 色を戻す
            req_col2 = col;

            //  白文字
            __setColor( app , 0xffffff );
            if( app.btl_skl_msg_flg ) {
                __setColor( app , 0xffff00 );
            }

            add = 0;
            // Text sits at y 566 when it is the only line and 560 when the lower line is also
            // shown.
            if( app.btl_msg_log_time2 == 0 ) {
                add = 6;
            }
            drawStringCenter( app.btl_msg_log_tbl , -screen_ofx + 480 + disp_size_ofs , 560 + add );
        }
        if( app.btl_msg_log_time2 != 0 ) {
            add = 6;
            // With both lines shown the lower text goes to y 596 on the upper panel. Alone it gets
            // its own full-width background and y 566.
            if( app.btl_msg_log_time != 0 ) {
                add = 36;
            } else {
                col = req_col2;

                // 黒バック
                setColor( 0 );
                fillRect_half( -screen_ofx , 550 , screen_width , 90 , 70 );

                req_col2 = col;
            }

            //  白文字
            __setColor( app , 0xffffff );
            drawStringCenter( app.btl_msg_log_tbl2 , -screen_ofx + 480 + disp_size_ofs , 560 + add );
        }
    }

    // 動く装飾を現在の位置で固定するイベントリクエストリセット
    void mov_rol_req_reset( GameLib app ) {
        int i , j;

        // Clears the move and rotate requests for 30 entries: -1 marks each request slot unused,
        // movement vectors go to zero and rotations to Quaternion.identity.
        for( i = 0 ; i < 30 ; i++ ) {
            for( j = 0 ; j < 6 ; j++ ) {
                app.btl_chr_trans_req[i,j] = -1;
            }
            for( j = 0 ; j < 2 ; j++ ) {
                // 移動
                app.btl_chr_trans_reqf[i,j].x = 0.0f;
                app.btl_chr_trans_reqf[i,j].y = 0.0f;
                app.btl_chr_trans_reqf[i,j].z = 0.0f;
            }
        }
        for( i = 0 ; i < 30 ; i++ ) {
            for( j = 0 ; j < 4 ; j++ ) {
                app.btl_chr_rotate_req[i,j] = -1;
            }
            for( j = 0 ; j < 2 ; j++ ) {
                // 回転
                app.btl_chr_rotate_reqf[i,j] = Quaternion.identity;
            }
        }
    }

    // 戦闘メッセージログの消去
    void btl_msg_log_clear( GameLib app ) {
        app.btl_msg_log_tbl = string.Empty;
        app.btl_msg_log_time = 0;
        app.btl_msg_log_tbl2 = string.Empty;
        app.btl_msg_log_time2 = 0;
        app.btl_skl_msg_flg = false;
    }

    //
    //  ファスト戦闘のターゲットセット
    //
    void fast_tag_set( GameLib app , int mode ) {
        // The target type comes from column 3 of the skill starting at app.skillIdxSta, with
        // sel_mode 0 so a target is searched for.
        fast_tag_set_sub( app , mode , 0 , skill_data_tbl[app.skillIdxSta][3] );
    }

    void fast_tag_set_sub( GameLib app , int mode , int sel_mode , int target ) {
        int top = 0;

        // 全部反転を下して初期化
        btl_target_reset( app );
        // mode 0 picks among player slots 0 to btl_ply_max - 1. Any other mode picks among
        // enemies, stored in selUse relative to btl_ply_max.
        app.area_check = 0;
        if( mode == 0 ) {

            // ターゲットをセット。対象は誰でもいいのです
            if( sel_mode == 0 ) {
                while( true ) {
                    // Target type 2, or skill column 11 equal to -2, takes the character at the
                    // head of btl_act_que_tbl without searching.
                    if( target == 2 || skill_data_tbl[app.skillIdxSta][11] == -2 ) {
                        app.selUse = (sbyte)app.btl_act_que_tbl[0];
                        break;
                    } else if( top >= 0 && ( app.btl_chr_flg[top] & 17301504 ) == 0 ) {
                        // 使うのが治癒アイテムか治癒魔法
                        if( ( app.btl_com_dat == 3 && ( item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 25 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 26 ) )
                    || ( app.btl_com_dat == 2 && skill_data_tbl[app.skillIdxSta][8] == 20 ) ) {
                            // 死亡者ならＯＫ
                            if( app.btl_chr_hp[top] <= 0 ) {
                                // For the case the code marks as a healing item or spell, only
                                // characters with hp 0 or less qualify.
                                app.selUse = top;
                                break;
                            }
                        } else if( app.btl_chr_hp[top] > 0 ) {
                            // Target types 4, 5 and 6 accept only characters with btl_chr_pos 0.
                            // Other types take the first living candidate.
                            if( target == 4 || target == 6 || target == 5 ) {
                                // 前列のみ検索
                                if( app.btl_chr_pos[top] == 0 ) {
                                    app.selUse = top;
                                    break;
                                }
                                // 単体のみ検索
                            } else {
                                app.selUse = top;
                                break;
                            }
                        }
                    }
                    // 次のキャラクター
                    top++;
                    if( top >= app.btl_ply_max ) {
                        top = 0;
                        // 誰もいない場合はすべてのキャラクター（打撃ダメージ０になりますのでご注意を）
                        top = 0;
                        // When the scan passes the last player slot, it falls back to the first
                        // living character without the masked flag bits. If none exists, selUse
                        // keeps its previous value.
                        for( ; top < app.btl_ply_max ; top++ ) {
                            if( app.btl_chr_hp[top] > 0 && ( app.btl_chr_flg[top] & 17301504 ) == 0 ) {
                                app.selUse = top;
                                break;
                            }
                        }
                        break;
                    }
                }
            }
            // 使うのが治癒アイテムか治癒魔法
            if( ( app.btl_com_dat == 3 && ( item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 25 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 26 ) )
                || ( app.btl_com_dat == 2 && skill_data_tbl[app.skillIdxSta][8] == 20 ) ) {
                btl_target_set( app , app.selUse );
            } else {
                skl_target_set( app , app.selUse , target );
            }
            // area_check takes the area of the chosen player character directly, while enemy areas
            // below are shifted down by 4.
            app.area_check = (sbyte)app.btl_chr_area[app.selUse];

        } else {
            // とりあえず前列をセット
            if( sel_mode == 0 ) {
                int emy_area;
                int top_emy = 4; // 後列を無視する
                emy_area = -1;
                // Tries enemy areas from 4 upward until area_emy_idx_get returns something other
                // than -1. Past 10 it gives up and uses btl_ply_max as the area.
                do {
                    emy_area = area_emy_idx_get( app , top_emy );
                    top_emy++;
                    if( top_emy > 10 ) {
                        top_emy = 4; // 後列を無視する
                        emy_area = app.btl_ply_max;
                        break;
                    }
                } while( emy_area == -1 );
                // target_reset's result is turned into an enemy-relative index by subtracting
                // btl_ply_max.
                top = target_reset( app , emy_area , 0 ) - app.btl_ply_max;
                while( true ) {
                    // When the area search ran out (top_emy past 10), top is set to 0 and selUse
                    // is not written here.
                    if( top_emy > 10 ) {
                        top = 0;
                        break;
                    }
                    if( top >= 0 && app.btl_chr_hp[top + app.btl_ply_max] > 0 && ( app.btl_chr_flg[top + app.btl_ply_max] & 131072 ) == 0 ) {
                        // An enemy qualifies if it is alive, lacks flag bit 131072, and is in
                        // position 0, has size 2 or 4, or is in position 1 when the target type is
                        // not 4, 5 or 6.
                        if( app.btl_chr_pos[top + app.btl_ply_max] == 0 || app.btl_chr_size[top + app.btl_ply_max] == 4 || app.btl_chr_size[top + app.btl_ply_max] == 2 || ( target != 4 && target != 6 && target != 5 && app.btl_chr_pos[top + app.btl_ply_max] == 1 ) ) {
                            app.selUse = top;
                            break;
                        }
                    }
                    top_emy++;
                    // Moves to the next area. A -1 from area_emy_idx_get makes top negative, which
                    // fails the top >= 0 check and moves the search on again.
                    top = area_emy_idx_get( app , top_emy ) - app.btl_ply_max;
                }
            }
            skl_target_set( app , app.selUse + app.btl_ply_max , target );
            // Enemy areas start at 4, so area 5 gives area_check 1.
            app.area_check = (sbyte)( app.btl_chr_area[app.selUse + app.btl_ply_max] - 4 );
        }
    }
}
