public partial class gameSystem {
    /// <summary>
    /// Works out one hit's damage from user use_idx to target target_idx. Mode 0 runs the physical
    /// formula and any other mode runs the magic formula. Several skill kinds in column 8 of
    /// skill_data_tbl return a fixed-rule value early. Otherwise the base value is adjusted for
    /// attribute, critical, a random spread of about ±10% and defense, then clamped. The result is
    /// negated when heel_flg is set.
    /// </summary>
    private int btl_damage_get( GameLib app , int use_idx , int target_idx , int mode ) {
	// Total defense of the target (def + def2). It is the divisor of the physical formula and is
	// replaced by 100 in the special-defense cases below.
	int agl_target = app.btl_chr_def[target_idx]+app.btl_chr_def2[target_idx];
	int mgl_use = app.btl_chr_mnd[use_idx]+app.btl_chr_mnd2[use_idx];
	int mgl_target = app.btl_chr_mdef[target_idx]+app.btl_chr_mdef2[target_idx];
	// status_vit starts as the target's vit and is swapped for total magic defense in the magic
	// branch. It is subtracted only when the target is a player (target_idx < btl_ply_max).
	int damage_work = 0 , wan_loop = 0 , work = 0 , atk_tmp = 0 , def_tmp = 0 , status_vit = app.btl_chr_vit[target_idx] , item_idx = 0;
	
	atk_tmp = app.btl_chr_str[use_idx]+app.btl_chr_atk2[use_idx];
	// During a combo at step 2 or later, the user's attack and magic come from the linked
	// character's scr_hensu stat slots instead of the battle arrays. wan_loop holds that
	// character's id.
	if( app.bcombo_num_idx >= 2 && app.bcombo_ply_flg == true ){
	    wan_loop = app.scr_hensu[ 269 + yell_link_chr_idx[app.btl_act_que_tbl[0]][app.bcombo_num_idx-2] ];
	    mgl_use = app.scr_hensu[ 498 + wan_loop ] + app.scr_hensu[ 586 + wan_loop ] + app.scr_hensu[ 952 + wan_loop ];
	    atk_tmp = app.scr_hensu[ 474 + wan_loop ] + app.scr_hensu[ 562 + wan_loop ] + app.scr_hensu[ 928 + wan_loop ] + app.scr_hensu[ 968 + wan_loop ];
	    def_tmp = app.scr_hensu[ 490 + wan_loop ] + app.scr_hensu[ 570 + wan_loop ] + app.scr_hensu[ 936 + wan_loop ] + app.scr_hensu[ 976 + wan_loop ];
	    // An equipment bonus is added only when the slot value reaches the table's base, and the
	    // offset from the base indexes the table.
	    if( app.scr_hensu[ 514 + wan_loop ] >= KEY_DIR_ANA_ALL ) atk_tmp += wep_str_tbl[app.scr_hensu[ 514 + wan_loop ]-KEY_DIR_ANA_ALL];
	    if( app.scr_hensu[ 522 + wan_loop ] >= 150 ) def_tmp += amr_def_tbl[app.scr_hensu[ 522 + wan_loop ]-150];
	}
	// For commands 9 and 2, skills from index 115 upward recompute mode: 1 when column 9 is 118 or
	// the command is 2, otherwise 0.
	if( app.btl_com_dat == 9 || app.btl_com_dat == 2 ){
	    if( app.skillIdxSta >= 115 ){
		mode = 0;
		if( skill_data_tbl[app.skillIdxSta][9] == 118 || app.btl_com_dat == 2 ) mode = 1;
	    }
	}
	if( mode == 0 ){	//物理
	    // A physical target with defense of -1 or lower can only be hit normally by a critical or
	    // combo-clear hit, by the listed weapons with command 1, or by column 8 value 235. Those
	    // cases use a divisor of 100. Any other attack returns 1 with 30% odds, or 0 with 70% odds
	    // and attack_hit_flg cleared.
	    if( app.btl_chr_def[target_idx] <= -1 ){
		if( (app.other_flg&SYS_KEY_BUTTON_ON) == 0 && app.renkei_atk_clr_flg[use_idx] == false && app.nor_atk_cri_flg[target_idx] == false ){
		    if( (chr_wep_chk( app , use_idx , USER_KEY_BUTTON_MAX ) != 0 || chr_wep_chk( app , use_idx , 137 ) != 0) && app.btl_com_dat == 1 || skill_data_tbl[app.skillIdxSta][8] == 235 ){
			agl_target = 100;
		    }
		    else {
			work = 1;
			if( srnd(app)%100 < 70 ){
			    app.attack_hit_flg = false;
			    work = 0;
			}
			return work;
		    }
		}
		else agl_target = 100;
	    }
	}
	else {
	    // In magic mode only a defense of exactly -1 triggers the 30%/70% outcome.
	    if( app.btl_chr_def[target_idx] == -1 ){
		work = 1;
		if( srnd(app)%100 < 70 ){
		    app.attack_hit_flg = false;
		    work = 0;
		}
		return work;
	    }
	}
	// Percentage of the target's current HP, with column 7 as the percent: HP 500 at 20 gives 100.
	// It returns early when column 11 is 0 or the value is nonzero; otherwise the normal formula
	// below runs.
	if( skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_26 ){
	    work = 0;
	    work = skill_data_tbl[app.skillIdxSta][7];
	    wan_loop = app.btl_chr_hp_write[target_idx];
	    work = ( wan_loop * work ) / 100;
	    work = damage_counter_stop( app , work , 0 );
	    // Enemy targets take nothing here unless btl_esc_flg is set, and flagged players take
	    // half.
	    if( app.btl_esc_flg == false && target_idx >= app.btl_ply_max ) work = 0;
	    if( (app.btl_chr_flg[target_idx]&1) != 0 && target_idx < app.btl_ply_max ) work = work/2;
	    if( skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_26 && skill_data_tbl[app.skillIdxSta][11] == 0 ) return work;
	    if( work != 0 ){
		if( skill_data_tbl[app.skillIdxSta][8] == 186 ) app.half_dam_hit_flg = true;
		return work;
	    }
	}
	else if( skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_28 ){
	    app.dam_limit_flg = true;
	    // Twice the user's current HP, halved for column 9 value 160 when btl_esc_flg is false.
	    damage_work = app.btl_chr_hp_write[use_idx]*2;
	    if( skill_data_tbl[app.skillIdxSta][9] == 160 && app.btl_esc_flg == false ) damage_work = damage_work>>1;
	    return damage_work;
	}
	else if( skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_SC_UP ){
	    app.dam_limit_flg = true;
	    // Fixed values that depend only on column 11.
	    if( skill_data_tbl[app.skillIdxSta][11] == 0 ) return 12800;
	    return 25600;
	}
	else if( skill_data_tbl[app.skillIdxSta][8] == 136 ){
	    damage_work = skill_data_tbl[app.skillIdxSta][7];
	    // Column 7 plus a random extra below column 11.
	    damage_work += srnd(app)%skill_data_tbl[app.skillIdxSta][11];
	    return damage_work;
	}
	else if( skill_data_tbl[app.skillIdxSta][8] == 196 ){
	    // For a non-negative srnd value this spans -99999 to 99998.
	    damage_work = -99999+srnd(app)%199998;
	    app.dam_limit_flg = true;
	    return damage_work;
	}
	else if( skill_data_tbl[app.skillIdxSta][8] == 203 ){
	    // Column 11 times the sum of two hundreds digits. The acting character's HP 1234 gives 2,
	    // btl_keep_sp 560 gives 5, and column 11 of 10 then gives 70.
	    damage_work = skill_data_tbl[app.skillIdxSta][11]*(app.btl_chr_hp_write[app.btl_act_que_tbl[0]]%1000/100+app.btl_keep_sp%1000/100);
	    app.dam_limit_flg = true;
	    return damage_work;
	}
	else if( skill_data_tbl[app.skillIdxSta][8] == 70 ){
	    work = 0;
	    app.dam_limit_flg = true;
	    // Leaves the target at 1 HP. Enemies are spared (0) unless btl_esc_flg is set.
	    if( app.btl_esc_flg == true || target_idx < app.btl_ply_max ) work =  app.btl_chr_hp_write[target_idx] - 1;
	    return work;
	}
	else if( skill_data_tbl[app.skillIdxSta][8] == 238 ){
	    // Adds the tens digit of the user's SP times 10: SP 347 adds 40.
	    if( mode == 0 ) atk_tmp += ( app.btl_chr_sp_write[use_idx]%100/10*10 );
	    else mgl_use += ( app.btl_chr_sp_write[use_idx]%100/10*10 );
	}
	// Magic: column 7 is a percent of the user's magic. Column 9 value 112 draws it at random from
	// column 7 up to below column KEY_DIR_1.
	if( mode != 0 ){
	    work = skill_data_tbl[app.skillIdxSta][7];
	    if( skill_data_tbl[app.skillIdxSta][9] == 112 ){
		work = srnd(app)%(skill_data_tbl[app.skillIdxSta][KEY_DIR_1]-skill_data_tbl[app.skillIdxSta][7])+skill_data_tbl[app.skillIdxSta][7];
	    }
	    else if( skill_data_tbl[app.skillIdxSta][8] == 185 || skill_data_tbl[app.skillIdxSta][9] == 185 ){
		if( (app.btl_chr_flg2[target_idx]&4) != 0 ) work = skill_data_tbl[app.skillIdxSta][11];
	    }
	    damage_work = ( mgl_use*work/100 );
	    // Scales the base by the relative magic difference, and enemy targets lose at most half.
	    // Magic 200, power 150 and target magic defense 100 give 300, then 50%, then 450.
	    wan_loop = ( mgl_use-mgl_target )*100/mgl_use;
	    if( wan_loop < -50 && target_idx >= app.btl_ply_max ) wan_loop = -50;
	    damage_work += damage_work*wan_loop/100;
	    app.dam_limit_flg = true;
	    status_vit = app.btl_chr_mdef[target_idx]+app.btl_chr_mdef2[target_idx];
	    damage_work = add_para_hosei_dam_get( app , use_idx , target_idx , damage_work , mode );
	}
	else {
	    // Physical: attack squared over defense, so attack 100 against defense 50 gives 200.
	    damage_work = atk_tmp*atk_tmp/agl_target;
	    app.dam_limit_flg = true;
	    damage_work = add_para_hosei_dam_get( app , use_idx , target_idx , damage_work , mode );
	    if( use_idx < app.btl_ply_max ){
		item_idx = app.scr_hensu[ 269 + use_idx ];
		// The row-1 cuts of one fifth each apply when no weapon is equipped, or when the flag bit
		// is clear and the weapon's item column 1 is not 2.
		if( app.scr_hensu[ 514 + item_idx ] < 0 || ((app.btl_chr_flg2[use_idx]&1073741824) == 0 && item_dat_tbl[app.scr_hensu[ 514 + item_idx ]][1] != 2) ){
		    if( app.btl_chr_pos[use_idx] == 1 ) damage_work -= damage_work/5;
		    if( app.btl_chr_pos[target_idx] == 1 ) damage_work -= damage_work/5;
		}
		// Player hitting player deals one fifth.
		if( target_idx < app.btl_ply_max ) damage_work /= 5;
	    }
	    else {
		if( app.btl_chr_pos[use_idx] == 1 ) damage_work -= damage_work/5;
		if( app.btl_chr_pos[target_idx] == 1 ) damage_work -= damage_work/5;
	    }
	}
	// The attribute bonus applies to commands 9 and 2 and to every magic hit.
	if( app.btl_com_dat == 9 || app.btl_com_dat == 2 || mode != 0 ) damage_work = zoku_hosei_chk( app , use_idx , target_idx , damage_work );
	// Critical (flag set by atk_hit_chk), combo clear or a forced critical adds 50% before the
	// spread. 200 becomes 300, then the spread is srnd%61-30, giving -30..30, and a player target
	// subtracts vit/4. A critical marker is queued for the target.
	if( (app.other_flg&SYS_KEY_BUTTON_ON) != 0 || app.renkei_atk_clr_flg[use_idx] == true || app.nor_atk_cri_flg[target_idx] == true ){
	    damage_work += damage_work/2;
	    work = srnd(app)%(damage_work/10*2+1)-damage_work/10;
	    damage_work += work;
	    if( target_idx < app.btl_ply_max ) damage_work -= status_vit/4;
	    dam_draw_req( app , target_idx , 0 , 3 , 4 , 0 );
	}
	else {
	    // Normal spread is ±one tenth of the value, and a player target subtracts vit/5.
	    work = srnd(app)%(damage_work/10*2+1)-damage_work/10;
	    damage_work += work;
	    if( target_idx < app.btl_ply_max ) damage_work -= status_vit/5;
	}
	// Flag bit 1 on a player target halves the final value.
	if( (app.btl_chr_flg[target_idx]&1) != 0 && target_idx < app.btl_ply_max ) damage_work = damage_work>>1;
	// KEY_DIR_11 skills cap the value at the target's HP (column 11 of 0 or 3 and up), or take a
	// quarter capped at SP (column 11 of 1), raising non-positive results to 1. Column 11 of 2
	// leaves it as is. Every other skill goes through damage_counter_stop.
	if( skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_11 ){
	    if( skill_data_tbl[app.skillIdxSta][11] == 0 || skill_data_tbl[app.skillIdxSta][11] >= 3 ){
		if( app.btl_chr_hp_write[target_idx] < damage_work ) damage_work = app.btl_chr_hp_write[target_idx];
		else if( damage_work <= 0 ) damage_work = 1;
	    }
	    else if( skill_data_tbl[app.skillIdxSta][11] == 1 ){
		damage_work /= 4;
		if( app.btl_chr_sp_write[target_idx] < damage_work ) damage_work = app.btl_chr_sp_write[target_idx];
		else if( damage_work <= 0 ) damage_work = 1;
	    }
	}
	else damage_work = damage_counter_stop( app , damage_work , 0 );
	// heel_flg is consumed here, so it negates only one result.
	if( app.heel_flg == true ){
	    damage_work *= -1;
	    app.heel_flg = false;
	}
	return damage_work;
    }
    /// <summary>
    /// Adds an attribute bonus for enemy targets with a nonzero attribute when column 1 of the
    /// skill is nonzero. Skill bit 1 matches attribute 2 and bit 2 matches attribute 1, so at most
    /// one row can match. The bonus is +25% (400 becomes 500), or column 11 percent for column 8
    /// value 109.
    /// </summary>
    private int zoku_hosei_chk( GameLib app , int use_idx , int target_idx , int damage ) {
	int loop = 0;
	int[,] tbl = new int[,]{{1,2,1,2},{2,1,2,1}};
	if( skill_data_tbl[app.skillIdxSta][1] != 0 && target_idx >= app.btl_ply_max && app.btl_mst_zoku[target_idx-app.btl_ply_max] != 0 ){
	    for( loop = 0 ; loop < 2 ; loop++ ){
		if( (skill_data_tbl[app.skillIdxSta][1]&tbl[loop,0]) != 0 && app.btl_mst_zoku[target_idx-app.btl_ply_max] == tbl[loop,1] ){
		    if( skill_data_tbl[app.skillIdxSta][8] == 109 ) damage += damage*skill_data_tbl[app.skillIdxSta][11]/100;
		    else damage += damage>>2;
		}
	    }
	}
	return damage;
    }
    /// <summary>
    /// Sets attack_hit_flg to true and returns 0. atk_btl_wait is saved and restored around the
    /// change, so it ends unchanged.
    /// </summary>
    private int renkei_set( GameLib app , int tag ) {
	int ret_flg = 0;
	sbyte wait_tmp = 0;
	wait_tmp = app.atk_btl_wait;
	app.atk_btl_wait = KEY_DIR_0;
	app.attack_hit_flg = true;
	app.atk_btl_wait = wait_tmp;
	return ret_flg;
    }
    /// <summary>
    /// Rolls hit and critical for a normal attack. The flags are cleared first so stale results
    /// never leak. Miss is 2%, and critical starts at 3% plus a bonus for the first matching weapon
    /// group. The critical roll is a second draw, made only when the miss roll fails. A critical
    /// sets SYS_KEY_BUTTON_ON in other_flg, which btl_damage_get reads. Tutorial battles always
    /// hit, and the status mask 3328 on the target forces a hit even after a miss roll.
    /// </summary>
    private void atk_hit_chk( GameLib app , int idx , int target , int mode ) {
	int na_cri = 3 , na_miss = 2;
	if( chr_wep_chk( app , idx , KEY_DIR_ANA_ALL3 ) != 0 ) na_cri += KEY_DIR_28;
	else if( chr_wep_chk( app , idx , 59 ) != 0 ) na_cri += 60;
	else if( chr_wep_chk( app , idx , 134 ) != 0 || chr_wep_chk( app , idx , 138 ) != 0 ) na_cri += KEY_DIR_8;
	app.other_flg &= ~SYS_KEY_BUTTON_ON;
	app.nor_atk_hit_flg[target] = false;
	app.nor_atk_cri_flg[target] = false;
	app.attack_hit_flg = true;
	if( app.btl_tut_flg != 0 ) return;
	if( srnd(app)%100 < na_miss ) app.attack_hit_flg = false;
	else if( srnd(app)%100 < na_cri ){
	    app.other_flg |= SYS_KEY_BUTTON_ON;
	}
	if( (app.btl_chr_stat[target]&3328) != 0 ) app.attack_hit_flg = true;
	// A player landing a mode-0 hit on an enemy while other_flg bit 8 is clear calls renkei_set.
	if( idx < app.btl_ply_max && (app.other_flg&8) == 0 && mode == 0 && app.attack_hit_flg == true && target >= app.btl_ply_max ){
	    renkei_set( app , target );
	}
    }
    /// <summary>
    /// Returns idx unchanged while that character has HP. Otherwise it picks a living replacement
    /// on the same side: players in 0..btl_ply_max, enemies in btl_ply_max..btl_chr_max.
    /// </summary>
    private short target_reset( GameLib app , int idx , int mode ) {
	int loop = 0 , start_num = 0 , fin_num = 0 , ret = idx , ans_num = 0 , i = 4;
	if( app.btl_chr_hp[idx] <= 0 ){
	    loop = app.btl_ply_max;
	    fin_num = app.btl_chr_max;
	    if( idx < app.btl_ply_max ){
		loop = 0;
		fin_num = app.btl_ply_max;
	    }
	    start_num = loop;
	    // Mode 3 first tries the first living character not at position 1. If none is found it
	    // falls to the random pick below, since mode stays 3.
	    if( mode == 3 ){
		for( ; loop < fin_num ; loop++ ) if( app.btl_chr_hp[loop] > 0 && app.btl_chr_pos[loop] != 1 ) break;
		if( loop != fin_num ) return (short)loop;
		loop = start_num;
	    }
	    // Mode 0 returns the first living character, or 0 when none is found. For enemies it scans
	    // area values 4 through 9 in turn for a living enemy, and when i reaches 10 it restarts at
	    // 4 with the first enemy as the candidate.
	    if( mode == 0 ){
		ret = 0;
		for( ; loop < fin_num ; loop++ ){
		    ans_num = loop;
		    if( start_num == app.btl_ply_max ){
		        for( ; ; ){
		            ans_num = start_num;
		            for( ; ans_num < fin_num ; ans_num++ )
		                if( i == app.btl_chr_area[ans_num]
		                    && app.btl_chr_hp[ans_num] > 0 ) break;
		            if( ans_num != fin_num ) break;
		            if( ++i >= 10 )
		            {
		                if( start_num == app.btl_ply_max ) i = 4;
		                else i = 0;
		                ans_num = start_num;
		                break;
		            }
		        }
		    }
		    if( app.btl_chr_hp[ans_num] > 0 ){
			ret = ans_num;
			break;
		    }
		}
	    }
	    else {
		// Other modes pass over the living characters, picking each with KEY_DIR_ANA_ALL percent
		// odds, and repeat until one is picked. With nobody alive it returns start_num.
		for( ; ; ){
		    ret = -1;
		    loop = start_num;
		    ans_num = 0;
		    for( ; loop < fin_num ; loop++ ){
			if( app.btl_chr_hp[loop] > 0 ){
			    ans_num++;
			    if( srnd(app)%100 < KEY_DIR_ANA_ALL ){
				ret = loop;
				break;
			    }
			}
		    }
		    if( ret != -1 ) break;
		    if( ans_num == 0 ){
			ret = start_num;
			break;
		    }
		}
	    }
	}
	return (short)ret;
    }
    /// <summary>
    /// Builds btl_act_que_tbl, the turn order. Mode 1 puts players first and then enemies, turning
    /// the enemies unless scr_hensu[317] is 98 or 102. Mode 2 puts enemies first and then players,
    /// turning the players. Any other mode sorts everyone together. Each group is sorted by
    /// agility.
    /// </summary>
    private void btl_que_tbl_set( GameLib app , int mode ) {
	int loop = 0 , idx = 0;
	app.moji_time = 6;
	if( mode == 1 ){
	    app.btl_moji_flg |= 4;
	    app.btl_act_que_tbl[0] = 0;
	    que_tbl_fset( app , 0 , 0 , app.btl_ply_max );
	    // The first slot of each group is seeded before que_tbl_fset, which starts inserting from
	    // its second element.
	    app.btl_act_que_tbl[app.btl_ply_max] = app.btl_ply_max;
	    que_tbl_fset( app , app.btl_ply_max , app.btl_ply_max , app.btl_emy_max );
	    if( app.scr_hensu[317] != 98 && app.scr_hensu[317] != 102 ){
		loop = app.btl_ply_max;
		for( ; loop < app.btl_chr_max ; loop++ ){
		    app.btl_chr_vector[loop] = 1;
		    M_postRotate2( 8+loop-app.btl_ply_max , 0 , 180 , 0 );
		}
	    }
	}
	else if( mode == 2 ){
	    app.btl_moji_flg |= 8;
	    app.btl_act_que_tbl[0] = app.btl_ply_max;
	    que_tbl_fset( app , 0 , app.btl_ply_max , app.btl_emy_max );
	    app.btl_act_que_tbl[app.btl_emy_max] = 0;
	    que_tbl_fset( app , app.btl_emy_max , 0 , app.btl_ply_max );
	    loop = 0;
	    for( ; loop < app.btl_ply_max ; loop++ ){
		app.btl_chr_vector[loop] = 1;
		M_postRotate2( 0+app.scr_hensu[269+loop] , 0 , 180.0f , 0 );
	    }
	}
	else {
	    app.btlaniTime = 0;
	    app.moji_time = 0;
	    app.btl_act_que_tbl[0] = 0;
	    que_tbl_fset( app , 0 , 0 , app.btl_chr_max );
	}
	// Base time is the mean agility of the first and last characters in the queue.
	app.btl_act_stn_time = (short)((app.btl_chr_agl[app.btl_act_que_tbl[0]]+app.btl_chr_agl[app.btl_act_que_tbl[app.btl_chr_max-1]])/2);
	loop = 0;
	for( ; loop < app.btl_chr_max ; loop++ ){
	    idx = app.btl_act_que_tbl[loop];
	    // Effective agility times the number of characters behind this one: with 4 characters the
	    // first gets ×3 and the last ×0.
	    app.btl_act_que_time_cnt[idx] += (app.btl_chr_agl[idx]+app.btl_chr_agl2[idx]+app.btl_chr_agl[idx]*(app.btl_chr_add_agl[idx]+app.btl_chr_add_agl2[idx])/100)*(app.btl_chr_max-loop-1);
	}
    }
    /// <summary>
    /// Insertion sort of indices min_idx..min_idx+max-1 into btl_act_que_tbl from str_idx, in
    /// descending agility. The comparison is strict, so ties keep the lower index first.
    /// </summary>
    private void que_tbl_fset( GameLib app , int str_idx , int min_idx , int max ) {
	int loop = 0 , loop2 = 0;
	int st_tmp , st_tmp2;

	for( loop = 1 ; loop < max ; loop++ ){
	    loop2 = loop-1;
	    for( ; loop2 >= 0 ; loop2-- ){
		st_tmp = app.btl_chr_agl[app.btl_act_que_tbl[loop2+str_idx]];
		st_tmp2 = app.btl_chr_agl[loop+min_idx];
		if( app.btl_chr_agl[app.btl_act_que_tbl[loop2+str_idx]] < app.btl_chr_agl[loop+min_idx] ){
		    // The target index works out to loop2+1+str_idx, shifting the slower entry one place
		    // right.
		    app.btl_act_que_tbl[loop-(loop-(loop2+1))+str_idx] = app.btl_act_que_tbl[loop2+str_idx];
		}
		else break;
	    }
	    app.btl_act_que_tbl[loop2+1+str_idx] = (short)(loop+min_idx);
	}
    }
    /// <summary>
    /// Adjusts a damage value for the target's flags and gear, then stores it in the first free
    /// slot of req_dam_tbl (slot [0] == -1) out of 180. It returns the adjusted value even when no
    /// slot is free.
    /// </summary>
    private int dam_draw_req( GameLib app , int idx , int damage , int flg , int time , int wait ){
	int loop = 0;
	int ref_idx = app.btl_act_que_tbl[0];

	// The source is the acting character unless other_flg bit 8 selects Attack_Target.
	if( (app.other_flg&8) != 0 ) ref_idx = app.Attack_Target;
	if( damage < 0 ){
	    if( flg != KEY_DIR_11 && flg != 8 ){
		// Negative values are clamped by magnitude through damage_counter_stop, keeping the sign.
		damage = damage_counter_stop( app , damage*-1 , 0 )*-1;
		if( damage < 0 ){
		    if( (app.btl_chr_flg[idx]&1) != 0 && idx >= app.btl_ply_max ) damage = -1;
		    if( app.btl_com_dat == 1 || app.btl_com_dat == 9 ){
			// With this flag bit the value is sent back to the source as a KEY_DIR_9 request and
			// the target gets 0. The flg check keeps that request from rebounding again.
			if( (app.btl_chr_flg2[idx]&65536) != 0 && flg != KEY_DIR_9 ){
			    dam_draw_req( app , ref_idx , damage , KEY_DIR_9 , time , wait );
			    damage = 0;
			}
			else if( (app.btl_chr_flg2[idx]&128) != 0 ) damage = -1;
		    }
		    else if( app.btl_com_dat == 2 ){
			if( (app.btl_chr_flg2[idx]&32768) != 0 ) damage = -1;
			else if( (app.btl_chr_flg2[idx]&16384) != 0 && flg != KEY_DIR_9 ){
			    dam_draw_req( app , ref_idx , damage , KEY_DIR_9 , time , wait );
			    damage = 0;
			}
		    }
		    if( (app.btl_chr_flg[idx]&(4194304+1073741824)) != 0 ) damage = 0;
		    // Armor 171–173 gives KEY_DIR_3 percent odds of cancelling, with a message for the
		    // first matching piece.
		    if( chr_amr_chk( app , idx , 171 ) != 0 || chr_amr_chk( app , idx , 172) != 0 || chr_amr_chk( app , idx , 173 ) != 0 ){
			if( srnd(app)%100 < KEY_DIR_3 ){
			    damage = 0;
			    if( chr_amr_chk( app , idx , 171 ) != 0 ) item_kouka_msg_set( app , 171 , 1 );
			    else if( chr_amr_chk( app , idx , 172) != 0 ) item_kouka_msg_set( app , 172 , 1 );
			    else item_kouka_msg_set( app , 173 , 1 );
			}
		    }
		    // Armor 195 always halves, and armor 186–188 halves with KEY_DIR_18 percent odds and
		    // shows effect 330. Accessory 218 halves again, stacking: -7 becomes -3 and then -1.
		    if( damage < 0 ){
			if( chr_amr_chk( app , idx , 195 ) != 0 ) damage = damage/2;
			else if( chr_amr_chk( app , idx , 186 ) != 0 || chr_amr_chk( app , idx , 187 ) != 0 || chr_amr_chk( app , idx , 188 ) != 0 ){
			    if( srnd(app)%100 < KEY_DIR_18 ){
				int[] vec3f = new int[3];
				damage = damage/2;
				efe_pos_set( app , idx , 0 , vec3f );
				effect_request( 330 , vec3f[0] , vec3f[1] , vec3f[2] , idx+1 , wait+app.btl_req_wait_time[idx] , btl_efe_size_get(app,idx) ,
					new UnityEngine.Vector3(0f,0f,0f) , new UnityEngine.Vector3(0f,0f,0f) );
			    }
			}
			if( ace_soubi_chk( app , idx , 218 ) != 0 ) damage = damage/2;
		    }
		}
	    }
	}
	else if( damage > 0 ){
	    damage = damage_counter_stop( app , damage , 1 );
	}
	// Slot layout: [0] target, [1] source, [2] flg, [3] time with a copy in [6], [4] wait, [5]
	// draw position, [7] 0. The value itself goes in req_dam_tbl_num.
	for( loop = 0 ; loop < 180 ; loop++ ){
	    if( app.req_dam_tbl[loop][0] == -1 ){
		app.req_dam_tbl[loop][0] = (short)idx;
		app.req_dam_tbl_num[loop] = damage;
		app.req_dam_tbl[loop][2] = (short)flg;
		app.req_dam_tbl[loop][3] = (short)time;
		app.req_dam_tbl[loop][6] = app.req_dam_tbl[loop][3];
		app.req_dam_tbl[loop][4] = (short)(wait+app.btl_req_wait_time[idx]);
		app.req_dam_tbl[loop][5] = app.dam_draw_position;
		app.req_dam_tbl[loop][1] = (short)ref_idx;
		// In a combo at step 2 or 3, the shown source becomes the linked character.
		if( ref_idx < app.btl_ply_max &&
		    (app.other_flg&KEY_DIR_4) == 0
		    && app.bcombo_ply_flg == true ){
		    if( app.bcombo_num_idx == 2 ) app.req_dam_tbl[loop][1] = (short)yell_link_chr_idx[ref_idx][0];
		    else if( app.bcombo_num_idx == 3) app.req_dam_tbl[loop][1] = (short)yell_link_chr_idx[ref_idx][1];
		}
		app.req_dam_tbl[loop][7] = 0;
		// Auto battle zeroes a non-negative wait, turns a negative wait into half its magnitude
		// (-10 becomes 5), and shortens time by 2.
		if( app.btl_auto_flg == true ){
		    if( app.req_dam_tbl[loop][4] >= 0 ) app.req_dam_tbl[loop][4] = 0;
		    else app.req_dam_tbl[loop][4] = (short)(app.req_dam_tbl[loop][4]*-1/2);
		    app.req_dam_tbl[loop][3] = (short)(app.req_dam_tbl[loop][3]-2);
		    app.req_dam_tbl[loop][6] = app.req_dam_tbl[loop][3];
		}
		else {
		    if( app.req_dam_tbl[loop][4] < 0 ) app.req_dam_tbl[loop][4] = (short)(app.req_dam_tbl[loop][4]*-1);
		    // If damage_bunkai_set returns 4 or more, time grows by that count minus 2: 5 adds 3.
		    int bunk = damage_bunkai_set( app , loop , damage );
		    if( bunk >= 4 ){
			app.req_dam_tbl[loop][3] = (short)(app.req_dam_tbl[loop][3]+(bunk-2));
			app.req_dam_tbl[loop][6] = app.req_dam_tbl[loop][3];
		    }
		}
		// dam_req_idx_max stays one past the highest slot used.
		if( app.dam_req_idx_max < loop+1 ) app.dam_req_idx_max = (short)(loop+1);
		break;
	    }
	}
	return damage;
    }
}
