/*
 * Handles battle target highlighting, enemy HP bars, moving and ice floor tiles on the field map,
 * and several small battle and menu helpers. During target selection, tag_sel_draw resets every
 * battle character to its base color and then dims ineligible enemies. It fills btl_tag_set_tbl
 * through skl_target_set and draws a marker and brightened color on each chosen target through
 * tag_area_draw. Floor movement shares two slots (mov_yuka_chk_chr, mov_yuka_x, mov_yuka_y), where
 * 200 marks a free slot. A character is stepped one 60-pixel tile at a time by pushing
 * gchr_object_x/y ahead of gchr_x/y.
 */
using UnityEngine;

/// <summary>
/// システム定義群
/// </summary>
public partial class gameSystem
{
   /// <summary>
   /// The colors set here depend on btl_pha and on the item or skill being used. tag_set_flg is
   /// raised after the switch for every phase, including phases that draw nothing.
   /// </summary>
   void tag_sel_draw(GameLib app) {
    switch(app.btl_pha){
    // Phase 6 resets all colors, then picks targets with the range value from the item effect
    // table (item command 3) or from column 3 of the skill table.
    case 6:
        btl_target_reset(app);
        btl_chr_icade_reset(app);
        if(app.btl_com_dat == 3){
            skl_target_set(app,app.selUse,item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1]);
            tag_area_draw_sub(app);
        }else{
            skl_target_set(app,app.selUse,skill_data_tbl[app.skillIdxSta][3] );
            tag_area_draw_sub(app);
        }
        break;
    // Phase 7 dims each enemy that passes the test below to 20% of its base color, for example 1.0
    // becomes 0.2. Targets are then set from selUse offset by btl_ply_max, so the selection is an
    // enemy index.
    case 7:
        btl_target_reset(app);
        btl_chr_icade_reset(app);
        if(app.btl_com_dat == 3){
            for(int i=app.btl_ply_max;i<app.btl_chr_max;i++){
                if(app.btl_chr_size[i] != 4 && app.btl_chr_size[i]!= 2 && item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1] >= 4 && item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1] <= 6 && app.btl_chr_pos[i] == 1){
                    g3d_col_set_chr(app,i, app.btl_chr_col[i,0]*0.2f,app.btl_chr_col[i,1]*0.2f,app.btl_chr_col[i,2]*0.2f,app.btl_chr_alpha_now[i],0);
// The extra object at btl_ply_max+5 takes the same color as its enemy while that enemy's number is
// 999 or more and takara_op_end is false.
if((app.monster_dat_tbl[i-app.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON) != 0 && app.btl_emy_no[i - app.btl_ply_max] >= 999 && app.takara_op_end != true){
g3d_col_set_chr(app,app.btl_ply_max+5, app.btl_chr_col[i,0]*0.2f,app.btl_chr_col[i,1]*0.2f,app.btl_chr_col[i,2]*0.2f,app.btl_chr_alpha_now[i],0);
}
                }
            }
            skl_target_set(app,app.selUse+app.btl_ply_max,item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1]);
        }else{
            for(int i=app.btl_ply_max;i<app.btl_chr_max;i++){
                // For command 1 an enemy is dimmed when btl_atk_chk rejects it and the actor's
                // weapon check with 99 returns 0. Other commands use the same size, range and
                // position test as items.
                if((app.btl_com_dat == 1 && btl_atk_chk(app,i) == 0 && chr_wep_chk(app, app.btl_act_que_tbl[0],99) == 0) || (app.btl_com_dat != 1 && app.btl_chr_size[i] != 4 && app.btl_chr_size[i]!= 2 && skill_data_tbl[app.skillIdxSta][3] >= 4 && skill_data_tbl[app.skillIdxSta][3] <= 6 && app.btl_chr_pos[i] == 1)){
                    g3d_col_set_chr(app,i, app.btl_chr_col[i,0]*0.2f,app.btl_chr_col[i,1]*0.2f,app.btl_chr_col[i,2]*0.2f,app.btl_chr_alpha_now[i],0);
if((app.monster_dat_tbl[i-app.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON) != 0 && app.btl_emy_no[i - app.btl_ply_max] >= 999 && app.takara_op_end != true){
g3d_col_set_chr(app,app.btl_ply_max+5, app.btl_chr_col[i,0]*0.2f,app.btl_chr_col[i,1]*0.2f,app.btl_chr_col[i,2]*0.2f,app.btl_chr_alpha_now[i],0);
}
                }
            }
            skl_target_set(app,app.selUse+app.btl_ply_max, skill_data_tbl[app.skillIdxSta][3]);
        }
            tag_area_draw_sub(app);
            break;
    case 4:
            tag_area_draw_sub(app);
            break;
    }

    app.tag_set_flg = true;
   }
   /// <summary>
   /// Skips -1 entries, so only filled slots of btl_tag_set_tbl are marked.
   /// </summary>
   void tag_area_draw_sub(GameLib app){
    for(int i=0;i<app.tag_set_idx_max;i++){
        if(app.btl_tag_set_tbl[i] != -1){
            tag_area_draw(app,app.btl_tag_set_tbl[i]);
        }
    }

}
   /// <summary>
   /// Restores every battle character, plus the extra object of qualifying enemies, to its stored
   /// base color at its current alpha.
   /// </summary>
   void btl_chr_icade_reset(GameLib app){
       for(int i=0;i<app.btl_chr_max;i++){
        g3d_col_set_chr(app,i, app.btl_chr_col[i,0],app.btl_chr_col[i,1],app.btl_chr_col[i,2],app.btl_chr_alpha_now[i],0);
        if(i >= app.btl_ply_max && (app.monster_dat_tbl[i-app.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON) != 0 && app.btl_emy_no[i - app.btl_ply_max] >= 999 && app.takara_op_end != true){
g3d_col_set_chr(app,app.btl_ply_max+5, app.btl_chr_col[i,0],app.btl_chr_col[i,1],app.btl_chr_col[i,2],app.btl_chr_alpha_now[i],0);
}
       }
   }


   /// <summary>
   /// The draw offset is zeroed before drawing and set back to screen_ofx/screen_ofy at the end, so
   /// the marker is placed without the screen offset. Nothing is drawn in phase 6 when skill column
   /// 11 is -2 or column 3 is 2, or in phase 4 unless btl_moji_flg bit 2048 is set.
   /// </summary>
   void tag_area_draw(GameLib app, int idx){
       set_draw_ofs(0,0);
    if((app.btl_pha == 7 || (app.btl_pha == 6 && skill_data_tbl[app.skillIdxSta][11] != -2 && skill_data_tbl[app.skillIdxSta][3] != 2) || (app.btl_pha == 4 && (app.btl_moji_flg & 2048) != 0))){
        int x = pos_x_get(app, idx, (int)app.btl_chr_down_x[idx]);
        int y = pos_y_get(app, idx, (int)app.btl_chr_down_y[idx]);
        app.Attack_Target = (sbyte)idx;
        if(app.btl_pha == 7 || app.btl_pha == 6){
            if((app.btl_moji_flg & 8192) == 0){
            app.btl_moji_flg |= SYS_KEY_BUTTON_OFF;
            app.moji_time = 1;
            }
            // Lifts the marker above the character's height by a fixed amount, clamps it at the
            // top edge, and bobs it by curTim2.
            y = y - app.btl_chr_height[idx] - KEY_DIR_7 - 96;
            if(y<0){
                y = 0;
            }
            draw_ptn_sub(app,133,x-KEY_DIR_29,y+app.curTim2,80,80,0);
        }

       // The highlight color is the base color times icade_col_par_get()/100 when that save
       // setting is on. Otherwise the factor stays 1 and the base color is used.
       float num = 1;
       if(app.sys_save[KEY_DIR_19] != 0){
       num = icade_col_par_get()/100.0f;
       }
        g3d_col_set_chr(app,idx, app.btl_chr_col[idx,0]*num,app.btl_chr_col[idx,1]*num,app.btl_chr_col[idx,2]*num,app.btl_chr_alpha_now[idx],0);
        if(idx >= app.btl_ply_max && (app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON) != 0 && app.btl_emy_no[idx - app.btl_ply_max] >= 999 && app.takara_op_end != true){
g3d_col_set_chr(app,app.btl_ply_max+5, app.btl_chr_col[idx,0]*num,app.btl_chr_col[idx,1]*num,app.btl_chr_col[idx,2]*num,app.btl_chr_alpha_now[idx],0);
}
    }
    set_draw_ofs(screen_ofx,screen_ofy);
   }

   /// <summary>
   /// With an attribute icon (zoku nonzero), icon 160+zoku-1 is drawn and the gauge moves 19 pixels
   /// right. Without one, the gauge moves 19/2 = 9 pixels in integer division.
   /// </summary>
   void stat_emy_hp_draw(GameLib app, int num, int num_max, int zoku, int x, int y, int idx) {	/* モンスターのHP表示 */
       int x_sft = 19;
       if(zoku != 0){
       draw_ptn_sub(app,160+(zoku-1),x,y-2,50,50,0);

       stat_gage_draw2(app,num, num_max,x+x_sft,y,0);
       }else{
       stat_gage_draw2(app,num, num_max,x+x_sft/2,y,0);
       }

   }

   /// <summary>
   /// Places the bar 48 pixels left and above the enemy's scaled height. For example, y 300 with
   /// height 120 gives 300-(120*100/100+20) = 160. The result is clamped to at least 50.
   /// </summary>
   void emy_hp_bar_draw(GameLib app, int idx, int x, int y) {
       int tmp2 = 0;
       x-= 48;
       y= y-(app.btl_chr_height[idx]*emy_draw_rate_get(app,idx)/100+20)-tmp2;
       if(y < 50) y = 50;
    // When either flag bit is set, the gauge shows 0 HP unless bcombo_ply_flg is true.
    if ((app.btl_chr_flg2[idx] & 0x200000) != 0 || (app.btl_chr_flg[idx]  & 0x20000) != 0) {
        if (app.bcombo_ply_flg != true) {
            stat_emy_hp_draw(app,0, app.btl_chr_hp_max[idx], app.btl_mst_zoku[idx-app.btl_ply_max], x, y,idx);
        }else{
        stat_emy_hp_draw(app,app.btl_chr_hp_write[idx], app.btl_chr_hp_max[idx], app.btl_mst_zoku[idx-app.btl_ply_max], x, y,idx);
        }
    }else{
   stat_emy_hp_draw(app,app.btl_chr_hp_write[idx], app.btl_chr_hp_max[idx], app.btl_mst_zoku[idx-app.btl_ply_max], x, y,idx);}
        btl_stat_ptn_draw(app,0);
   }

   void gb_3d_light(GameLib app, int intensity){
   }

   void gb_3d_init(GameLib app, int mode){
       gb_3d_light(app,4096);
   }

   /// <summary>
   /// a runs 0,1,2,3,2,1,0 over sysTim mod 7, so the intensity swings between 4096, 3696, 3296 and
   /// 2896.
   /// </summary>
   void act_cha_light(GameLib app){		/* ライトの輝度を調整する */
       int a;
       a= app.sysTim%7;
       if(a > 3)
           a= 6- a;
       i3d_flush(app);
       gb_3d_light(app, 4096- a*400);
   }
   /// <summary>
   /// Returns 1 only for command 2 when the target has flag bit 0x2000 set and skill column 8 is
   /// neither 41 nor 135. Every other case returns 0.
   /// </summary>
   int reflect_chk(GameLib app, int idx){
       int ret= 0;
       if(app.btl_com_dat == 2){
           if(skill_data_tbl[app.skillIdxSta][8] == 41 || skill_data_tbl[app.skillIdxSta][8] == 135)
               return ret;
       }

       if((app.btl_chr_flg[idx]& 0x2000) != 0)
       {
           ret= 1;
           if(app.btl_com_dat != 2){
               ret= 0;
           }
       }
       return ret;
   }
   /// <summary>
   /// Frees both slots and then gives slot 0 to the player, so the player always starts with the
   /// first slot.
   /// </summary>
   void mov_yuka_chk_init(GameLib app){
       for(int i=0; i<2; i++){
           app.mov_yuka_x[i]= 0;
           app.mov_yuka_y[i]= 0;
           app.mov_yuka_chk_chr[i]= 200;
       }
       app.mov_yuka_chk_chr[0]= (short)app.plyIdx;
   }
   int mov_yuka_ctrl_idx_get(GameLib app, int cidx){
       for(int i=0; i<2; i++){
           if(app.mov_yuka_chk_chr[i] == cidx)
               return i;
       }
       return -1;
   }
   /// <summary>
   /// An existing slot for cidx wins over a free one. For example, slot 0 free and slot 1 holding
   /// cidx returns 1. If neither slot is free nor holds cidx, the result is -1 and nothing changes.
   /// </summary>
   int mov_yuka_ctrl_chr_set(GameLib app, int cidx){
       int i;
       int ret= -1;
       for(i=0; i<2; i++){
           if(app.mov_yuka_chk_chr[i] == 200){
               if(ret == -1)
                   ret= i;
           }
           else if(app.mov_yuka_chk_chr[i] == cidx){
               ret= i;
               break;
           }
       }
       if(ret != -1){
           app.mov_yuka_chk_chr[ret]= (short)cidx;
       }
       return ret;
   }
   /// <summary>
   /// Clears the pending step too, so a freed slot does not carry motion to the next character that
   /// takes it.
   /// </summary>
   int mov_yuka_ctrl_chr_clr(GameLib app, int cidx){
       for(int i=0; i<2; i++){
           if(app.mov_yuka_chk_chr[i] == cidx){
               app.mov_yuka_chk_chr[i]= 200;
               app.mov_yuka_x[i] = 0;
               app.mov_yuka_y[i] = 0;
               return i;
           }
       }
       return -1;
   }

   /// <summary>
   /// Returns 1 while the character stands aligned on a conveyor tile (table base to base+3) or an
   /// ice tile, or while it still has a pending step or unfinished move. The player keeps slot 0
   /// without a lookup; other characters not in a slot return 0.
   /// </summary>
   int mov_yuka_chk(GameLib app, int cidx){
       int i, wmap_idx, map_idx, wmap_size;
       int mov_yuka_ctrl_idx = 0;

       int ret= 0;
       if(cidx != app.plyIdx){
           mov_yuka_ctrl_idx= mov_yuka_ctrl_idx_get(app, cidx);
           if(mov_yuka_ctrl_idx == -1)
               return 0;
       }
       ret= 0;
       if(app.scr_hensu[299]!=0){
           // The player is only checked while script variables 304 and 1109 are both 0; other
           // characters skip this test.
           if(cidx != app.plyIdx || (app.scr_hensu[304] == 0 && app.scr_hensu[1109] == 0)){
               wmap_idx=gctrl_map_png_idx_get(app);
               wmap_size=60;
               // Uses the truncated tile (x/60) while the movers round to the nearest tile with
               // (x+30)/60. For example, x=90 gives tile 1 here but tile 2 there.
               map_idx= app.map_data_put[app.gchr_x[cidx]/wmap_size][app.gchr_y[cidx]/wmap_size] &0xFF;
            // && binds tighter than ||, so a pending step alone enters this block even when the
            // map has no conveyor range (-1).
            if(MyukaTbl[wmap_idx][0] != -1 && map_idx >= MyukaTbl[wmap_idx][0] && map_idx <= MyukaTbl[wmap_idx][1] ||
                    app.mov_yuka_x[mov_yuka_ctrl_idx] != 0 || app.mov_yuka_y[mov_yuka_ctrl_idx] != 0){
                if(app.gchr_x[cidx]%wmap_size==0 && app.gchr_y[cidx]%wmap_size == 0){
                    for(i=0; i<4; i++){
                        if(map_idx == MyukaTbl[wmap_idx][0]+i){
                            ret= 1;
                            break;
                        }
                    }
                    if(ret != 0) return ret;
                }
            }
            if(KyukaTbl[wmap_idx] != -1 || app.mov_yuka_x[mov_yuka_ctrl_idx] != 0 || app.mov_yuka_y[mov_yuka_ctrl_idx] != 0){
                if(app.gchr_x[cidx]%wmap_size==0 && app.gchr_y[cidx]%wmap_size == 0 && map_idx == KyukaTbl[wmap_idx]){
                    ret= 1;
                }
            }
            if(ret==0){
                if(app.mov_yuka_x[mov_yuka_ctrl_idx] != 0 || app.mov_yuka_y[mov_yuka_ctrl_idx] != 0 || app.gchr_object_x[cidx]!=app.gchr_x[cidx] || app.gchr_object_y[cidx]!=app.gchr_y[cidx] ){
                    ret= 1;
                }
            }
        }
    }
       return ret;
   }
   /// <summary>
   /// Only characters that have reached their target tile (object position equals current position)
   /// get a new step. This keeps each move whole.
   /// </summary>
   void jidou_yuka_mov_chk(GameLib app){
       int cidx;
       if(app.scr_hensu[299] == 0){
           return;
       }
       for(int i=0; i<2; i++){
           cidx= app.mov_yuka_chk_chr[i];
           if(cidx != 200)
           {
               if(i != app.plyIdx || (app.scr_hensu[304] == 0 && app.scr_hensu[1109] == 0)){
                   if( app.gchr_object_x[cidx] == app.gchr_x[cidx] && app.gchr_object_y[cidx] == app.gchr_y[cidx]){
                       jidou_yuka_mov_chk_sub(app,cidx, i);
                   }
               }
           }
       }
   }
   /// <summary>
   /// Conveyor tiles base, base+1, base+2 and base+3 give steps (+60,0), (0,-60), (-60,0) and
   /// (0,+60) with facings 0 to 3.
   /// </summary>
   void jidou_yuka_mov_chk_sub(GameLib app, int cidx, int midx){
       int map_idx, wmap_idx, wmap_size;
       sbyte tsptab_mode= 0;
       wmap_size= 60;
       wmap_idx=gctrl_map_png_idx_get(app);
       map_idx= app.map_data_put[(app.gchr_x[cidx]+wmap_size/2)/wmap_size][(app.gchr_y[cidx]+wmap_size/2)/wmap_size] &0xFF;
       if ((MyukaTbl[wmap_idx][0]!=-1 && map_idx >= MyukaTbl[wmap_idx][0] && map_idx <= MyukaTbl[wmap_idx][1]) ||
            (app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0))
           {
           if(app.gchr_x[cidx]%wmap_size==0 && app.gchr_y[cidx]%wmap_size == 0){
               if(map_idx == MyukaTbl[wmap_idx][0]){
                   app.mov_yuka_x[midx] = (short)wmap_size;
                   app.mov_yuka_y[midx] = 0;
                   app.gchr_move_muki[cidx] = 0;
                   if( (app.gchr_flg[cidx] & 0x0800) != 0)
                       tsptab_mode= 1;
               }
               else if(map_idx == MyukaTbl[wmap_idx][0]+1){
                   app.mov_yuka_x[midx] = 0;
                   app.mov_yuka_y[midx] = (short)-wmap_size;
                   app.gchr_move_muki[cidx] = 1;
                   if( (app.gchr_flg[cidx] & 0x0800) != 0)
                       tsptab_mode= 1;
               }
               else if(map_idx == MyukaTbl[wmap_idx][0]+2){
                   app.mov_yuka_x[midx] = (short)-wmap_size;
                   app.mov_yuka_y[midx] = 0;
                   app.gchr_move_muki[cidx] = 2;
                   if( (app.gchr_flg[cidx] & 0x0800) != 0)
                       tsptab_mode= 1;
               }
               else if(map_idx == MyukaTbl[wmap_idx][0]+3){
                   app.mov_yuka_x[midx] = 0;
                   app.mov_yuka_y[midx] = (short)wmap_size;
                   app.gchr_move_muki[cidx] = 3;
                   if( (app.gchr_flg[cidx] & 0x0800) != 0)
                       tsptab_mode= 1;
               }
               else if((app.gchr_flg[cidx] & 0x0400) != 0){
                   app.mov_yuka_x[midx] = 0;
                   app.mov_yuka_y[midx] = 0;
                   app.gchr_flg[cidx] &= ~(0x0400 | 0x0040);
               }
           }
       }
       // A character marked with 0x0800 is only pushed when it stands on a direction tile, so a
       // conveyor takes over from ice sliding. Each push moves the target one tile at speed 60 and
       // sets 0x0400 and 0x0040.
       if( (app.gchr_flg[cidx] & 0x0800)==0 || tsptab_mode==1){
           if(app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0){
               app.gchr_object_x[cidx] += app.mov_yuka_x[midx];
               app.gchr_object_y[cidx] += app.mov_yuka_y[midx];
               app.gchr_spd[cidx] = 60;
               app.gchr_flg[cidx] |= 0x0400 | 0x0040;
               if(cidx == app.plyIdx){
                   app.sftKeyChg = 0;
                   app.sftKeyChg2 = 0;
               }
           }
       }
   }
   void ice_yuka_mov_chk(GameLib app){
       int cidx;
       if(app.scr_hensu[299] == 0){
           return;
       }
       for(int i=0; i<2; i++){
           cidx= app.mov_yuka_chk_chr[i];
           if(cidx != 200)
           {
               if(i != app.plyIdx || (app.scr_hensu[304] == 0 && app.scr_hensu[1109] == 0)){
                   if( app.gchr_object_x[cidx] == app.gchr_x[cidx] && app.gchr_object_y[cidx] == app.gchr_y[cidx]){
                       ice_yuka_mov_chk_sub(app,cidx, i);
                   }
               }
           }
       }
   }

   /// <summary>
   /// Does nothing while mnuFlg bit 0x0020 is set. On an aligned ice tile the character keeps going
   /// in its gchr_move_muki direction, using the same signs as the conveyor.
   /// </summary>
   void ice_yuka_mov_chk_sub(GameLib app, int cidx, int midx){
    int jmp_x=0, jmp_y=0, atr;
    int map_idx, wmap_idx, wmap_size;
    if((app.mnuFlg & 0x0020) == 0){
    wmap_size= 60;
    if(app.scr_hensu[299]==0){
        return;
    }
    wmap_idx=gctrl_map_png_idx_get(app);
    map_idx= app.map_data_put[(app.gchr_x[cidx]+wmap_size/2)/wmap_size][(app.gchr_y[cidx]+wmap_size/2)/wmap_size] &0xFF;
    if((KyukaTbl[wmap_idx] != -1 || app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)){
        if(app.gchr_x[cidx]%wmap_size==0 && app.gchr_y[cidx]%wmap_size == 0 && map_idx == KyukaTbl[wmap_idx]){
            jmp_x= jmp_y= 0;
            if(app.gchr_move_muki[cidx]==0){
                jmp_x= wmap_size;
                jmp_y= 0;
            }else if(app.gchr_move_muki[cidx]==1){
                jmp_x= 0;
                jmp_y= -wmap_size;
            }else if(app.gchr_move_muki[cidx]==2){
                jmp_x= -wmap_size;
                jmp_y= 0;
            }else if(app.gchr_move_muki[cidx]==3){
                jmp_x= 0;
                jmp_y= wmap_size;
            }
            // A nonzero attribute at the next tile stops the slide and clears 0x0800 and 0x0040.
            // Leaving ice while sliding does the same.
            atr= get_atr_data(app,app.gchr_x[cidx]+jmp_x, app.gchr_y[cidx]+jmp_y);
            if(atr== 0){
                app.mov_yuka_x[midx] = (short)jmp_x;
                app.mov_yuka_y[midx] = (short)jmp_y;
            }else{
                app.mov_yuka_x[midx] = 0;
                app.mov_yuka_y[midx] = 0;
                app.gchr_flg[cidx] &= ~(0x0800 | 0x0040);
            }
        }else if((app.gchr_flg[cidx] & 0x0800) != 0){
            app.mov_yuka_x[midx] = 0;
            app.mov_yuka_y[midx] = 0;
            app.gchr_flg[cidx] &= ~(0x0800 | 0x0040);
        }
    }
    // Ice never pushes a character already carried by a conveyor (0x0400). Unlike the conveyor, it
    // resets sftKeyChg for any character, not only the player.
    if((app.gchr_flg[cidx] & 0x0400)==0){
        if(app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0){
            app.gchr_object_x[cidx] += app.mov_yuka_x[midx];
            app.gchr_object_y[cidx] += app.mov_yuka_y[midx];
            app.gchr_spd[cidx] = (short)wmap_size;
            app.gchr_flg[cidx] |= 0x0800 | 0x0040;
            app.sftKeyChg = 0;
            app.sftKeyChg2 = 0;
        }
    }
    }
   }

   /// <summary>
   /// The enemy's 3D object is cobj_data_obj[8 + enemy slot]. For example, with btl_ply_max 4, idx
   /// 5 uses object 9. Animation control is skipped for enemies numbered 999 or more while that
   /// monster flag is set and takara_op_end is false.
   /// </summary>
   void emy_draw_ptn_sub(GameLib app, int idx, int ptn, int ptn2,int x, int y,int flg,int kage_flg){
       int emy_rate;
       int wx, wy, spx, spy;
       int RtgtAngle, Rpx, Rpy, disp_flg;
       int add_width;

       int set_flg;

       add_width= 1;
       add_width += app.emy_draw_add_cnt;
       set_flg= flg;
       emy_rate = emy_draw_rate_get(app,idx);
       wx= wy= spx= spy= RtgtAngle= Rpx= Rpy= disp_flg= 0;
       if(flg == 0 && (app.btl_chr_flg2[idx] & SYS_KEY_BUTTON_MOVE_END) != 0)
       {
           flg = 1;
           if(app.btl_emy_no[idx - app.btl_ply_max] == 26){
               flg = 3;
           }
       }
        g3d_req(GSYS.cobj_data_obj[8+idx-app.btl_ply_max]);
        if(idx >= app.btl_ply_max && (app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON) != 0 && app.btl_emy_no[idx - app.btl_ply_max] >= 999 && app.takara_op_end != true){
g3d_req(GSYS.cobj_data_obj[KEY_DIR_1]);
}
        if((app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON) == 0 || app.btl_emy_no[idx-app.btl_ply_max] < 999 || app.takara_op_end)btl_emy_ani_ctrl(app,idx-app.btl_ply_max,-1);
    flg = set_flg;

    app.trans_mode = 0;

   }

  /// <summary>
  /// Always 100, so callers that scale by rate/100 get the unscaled value.
  /// </summary>
  int emy_draw_rate_get(GameLib app, int idx){
       int ret= 100;
       return ret;
   }//emy_draw_rate_get

   /// <summary>
   /// Returns an empty string for party indexes. The Giga or Nano prefix, in the language set by
   /// japan, is only added while btl_esc_flg is true, and 0x00400000 is checked first.
   /// </summary>
   string emy_name_get(GameLib app, int idx){
       string buf = string.Empty;
       if(idx >= app.btl_ply_max){
           if(app.btl_esc_flg){
               if((app.btl_chr_flg2[idx] & 0x00400000) != 0)
               {
                   if (japan) {
                       buf = "ギガ";
               } else {
                       buf = "Giga ";
                   }
               }
               else if((app.btl_chr_flg2[idx] & 0x01000000) != 0)
               {
                   if (japan) {
                       buf = "ナノ";
               } else {
                       buf = "Nano ";
                   }
               }
           }
           // Enemy numbers 999 to 1004 index hako_name_tbl from 0; for example, 1001 uses entry 2.
           if(app.btl_emy_no[idx-app.btl_ply_max] >= 999 && app.btl_emy_no[idx-app.btl_ply_max] < 1005 && app.takara_op_end != true){		// 宝箱の場合
               buf += hako_name_tbl[app.btl_emy_no[idx-app.btl_ply_max]-999];
           }
           else{
               buf += app.btl_mon_name[idx-app.btl_ply_max];
           }
       }
       return buf;
   }

   int datk_rand_get(GameLib app, int idx){
       int ret= 0;
return ret;
   }
   /// <summary>
   /// In battle, flag 0x10000000 halves the cost. Each copy of equipment 202 then divides it
   /// further for skills below KEY_DIR_ALL. For example, 30 becomes 15, and with two copies 15/3 =
   /// 5. Both steps keep the cost at least 1, so 1&gt;&gt;1 = 0 becomes 1.
   /// </summary>
   int ace_shouhi_sp_get(GameLib app, int idx, int sp, int skl_idx){
       if(app.battle_flg && (app.btl_chr_flg2[idx] & 0x10000000)!= 0){
           sp >>= 1;
           if(sp <= 0) sp= 1;
       }
       if(ace_soubi_chk(app,idx, 202) >= 1 && skl_idx < KEY_DIR_ALL){
           sp /= ace_soubi_chk(app,idx, 202) + 1;
           if(sp <= 0) sp= 1;
       }
       return sp;
   }
 /* btl_atk_chk : 攻撃の対象に取れるかどうかチェック
  * 戻り値 : 0=対象に選ばれない
  *          1=対象に選ばれる
  */
   int btl_atk_chk(GameLib app, int tag)
   {
       int ret = 0;

       // A party member is targetable unless it has any of the three flag bits. Blocked members
       // and enemies fall through to the later tests.
       if(tag < app.btl_ply_max && (app.btl_chr_flg[tag] & (0x01000000 | 0x00080000 | 0x00020000) ) == 0)
       {
           ret = 1;
       }
       else if(app.btl_chr_pos[tag] == 0 ||
           ( app.scr_hensu[514+app.scr_hensu[269+app.btl_act_que_tbl[0]]] >=0 &&
                item_dat_tbl[app.scr_hensu[514+app.scr_hensu[269+app.btl_act_que_tbl[0]]]][1]==2 &&
                    (app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 0x40000000) == 0
           )
          )
       {
           ret = 1;
       }
       else if(app.btl_chr_area[tag] >= 7 && area_chr_chk(app,app.btl_chr_area[tag]-3,0) == 0)
       {
           ret = 1;
       }

       // With command 1, weapon check 61 overrides every branch above for any target whose
       // btl_chr_pos is not 0.
       if(app.btl_com_dat == 1 && chr_wep_chk(app, app.btl_act_que_tbl[0], 61) != 0 &&
           app.btl_chr_pos[tag] != 0)
           ret = 0;
       return ret;
   }
   int get_wep_type(GameLib app, int chr, int mode){
    return chr_soubi_wep_tbl[chr][0];

   }
   /// <summary>
   /// Returns the column (0 to 2) of chr_soubi_wep_tbl matching type, or 0 when none match. Passing
   /// -1 looks up column 0's type, so the result is then 0.
   /// </summary>
   int get_wep_type_tbl_idx(GameLib app, int chr, int type){
       int ret= -1;
       if(type == -1)type = get_wep_type(app,chr,0);
       for(ret= 0; ret < 3; ret++){
           if(chr_soubi_wep_tbl[chr][ret] == type){
               break;
           }
       }
       if(ret== 3) ret= 0;
       return ret;
   }

   void time_gold_draw(GameLib app, int x,int y) {
       /* 所持金表示 */
       setFont(0,22);
       __setColor(app, 0x00FFFFFF);
       _drawString("GOLD", x+20, y);
       draw_kazu_str(app,sint_get(app,app.scr_hensu,308),1, x, y);
       /* 課金状態表示 */
       _drawString("LCP", x+20-200, y);
       // Outside battle the LCP line shows kakin_hensu as stored. In battle btl_shouhi_agp_num is
       // added to it.
       if(!app.battle_flg)draw_kazu_str(app,sint_get(app,app.kakin_hensu,0),1, x-200, y);
       else draw_kazu_str(app,sint_get(app,app.kakin_hensu,0)+app.btl_shouhi_agp_num,1, x-200, y);
       /* プレイ時間表示 */
       int hours, mins;
       long gametime = now_get_game_time(app);
       // The game time is divided by 1000 and split as seconds. For example, 3,723,000 gives 3723,
       // which prints as "  1:02:03". Hours are padded to width 3 but may grow wider.
       gametime /= 1000;
       hours = (int)(gametime / 3600); gametime %= 3600;
       mins = (int)(gametime / 60); gametime %= 60;
       string tims = string.Format("{0, 3}:{1, 2:d2}:{2, 2:d2}", hours, mins, gametime);
       _drawString(tims, x-26, y+478);

       setFont(0,22);
   }

   /// <summary>
   /// With time -1 it returns 1 if any party member still has a level-up animation or count above 0
   /// in any of the three rows. Otherwise it returns 1 if any member's row-0 animation equals time.
   /// </summary>
   int party_lvup_ani_end_chk(GameLib app, int time){
       int i;
       int ret= 0;
       for(i=0; i<app.btl_ply_max; i++){
           if(time == -1){
               if(app.lvup_ani[0][i] > 0 || app.lvup_cnt[0][i] > 0 ||
                   app.lvup_ani[1][i] > 0 || app.lvup_cnt[1][i] > 0 ||
                   app.lvup_ani[2][i] > 0 || app.lvup_cnt[2][i] > 0){
                   ret= 1;
                   break;
               }
           }else{
               if(app.lvup_ani[0][i] == time){
                   ret= 1;
                   break;
               }
           }
       }
       return ret;
   }
   /// <summary>
   /// Mode 0 returns 1 if any party member has a nonzero skill maximum. Any other mode counts
   /// members whose get_skill_tbl_idx has reached that maximum.
   /// </summary>
   int party_skill_get_chk(GameLib app, int mode){
       int i;
       int ret= 0;
       if(mode == 0){
           for(i=0; i<app.btl_ply_max; i++){
               if(now_get_skill_max(app,i) != 0){
                   ret= 1;
                   break;
               }
           }
       }else{
           for(i=0; i<app.btl_ply_max; i++){
               if(app.get_skill_tbl_idx[i] >= now_get_skill_max(app,i)){
                   ret++;
               }
           }
       }
       return ret;
   }
   /// <summary>
   /// Counts distinct getItem entries by checking each against all earlier ones, then adds one row
   /// if the list is not empty. For example, [5,7,5] gives 2+1 = 3, and an empty list gives 0.
   /// </summary>
   int get_item_draw_height(GameLib app){
       int i, j;
       int ret= 0;
       for(i=0; i<app.get_item_cnt; i++){
           for(j=i-1; j>=0; j--){
               if(app.getItem[i] == app.getItem[j])
                   break;
           }
           if(j < 0)
               ret++;
       }
       if(app.get_item_cnt > 0)
           ret++;
       return ret;
   }
   /// <summary>
   /// Any mode other than 0 is treated as the dungeon setting, with tex_draw_mode 2.
   /// </summary>
   void nor_3d_init(GameLib app, int mode){
       if(mode == 0){
           app.tex_draw_mode= 0;
       }
       else{
           app.tex_draw_mode= 2;
       }
       if(mode == 0)
       {
           set_glLight(0);	/* 村では暗めに表示する */
       }
       else
       {
           set_glLight(1);	/* ダンジョンでは明るめに */
       }
   }



   /// <summary>
   /// When the skill's column 11 is -2, a skill command returns the actor itself. Otherwise 20% of
   /// calls keep tag. The second roll (50%) picks the side to force and is made before
   /// tag_emy_chr_chg_chk, so both random draws are used even when that check keeps tag.
   /// </summary>
   int konran_skl_tag_chk(GameLib app, int idx, int tag, int skl_idx){
       int i;
       int pl_mode= 0;
       if(app.btl_com_dat == 2 || app.btl_com_dat == 9)// スキル使用
           if(skill_data_tbl[skl_idx][11] == -2)
               return idx;
       if((srnd(app)%100) < 20)
           return tag;
       if((srnd(app)%100) < 50)
           pl_mode= 1;
       if(tag_emy_chr_chg_chk(app) == 0)
            return tag;
       // A target is only moved when it is on the opposite side from the mode: an enemy becomes a
       // random party member, or a party member becomes a random enemy. target_reset then settles
       // the final index.
       if(pl_mode == 0){
           if(tag >= app.btl_ply_max){
               i= srnd(app)%app.btl_ply_max;
               tag= target_reset(app,i,1);
           }
       }else{
           if(tag < app.btl_ply_max){
               i= srnd(app)%app.btl_emy_max+app.btl_ply_max;
               tag= target_reset(app,i,1);
           }
       }
       return tag;
   }
}
