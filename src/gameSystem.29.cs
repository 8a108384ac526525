/*
 * Draws and advances queued pop-up numbers and icons over battle characters, and applies the HP
 * and SP changes they carry. Each slot of req_dam_tbl is a per-slot record: [0] is the target
 * character, [2] a kind code, [3] a countdown that is -1 when idle, [4] a start delay, [5] a
 * position-table index and [7] a frame count since the start. The signed amount in req_dam_tbl_num
 * picks the branch: negative draws a loss, positive a gain, and zero an image. Changes go into the
 * btl_chr_hp_write and btl_chr_sp_write buffers, mostly on the first frame only. hako_break_chk
 * separately starts a scripted animation sequence for certain enemies.
 */
using UnityEngine;

public partial class gameSystem
{
  /// <summary>
  /// Each call handles one frame for every slot below dam_req_idx_max. It also sets
  /// draw_dam_num_chk so callers can tell whether any slot is still active.
  /// </summary>
  void dam_draw(GameLib app)
  {
    int idx;
    int i;
    int pos_x = 0;
    int pos_y = 0;
    int dam_pos_x = 0;
    int dam_pos_y = 0;
    int kazu;
    int keta;
    int draw_kind;

    //各語尾の高さ(イージング＝アウト用)
    //				              0   1     2     3    4     5     6   7  8  9 10 11 12 13 14
    sbyte[] dam_height_table = new sbyte[]{ 0, 10, 21, 26, 30, 24, 18, 9, 0, 5, 9, 4, 0, 2, 0 };

    // Rise offsets for image kinds 11 to 14, indexed by 10 minus the countdown, so those kinds
    // need a countdown from 0 to 10.
    sbyte[] new_height_table = new sbyte[]{ -2, -4, 1, 6, 13, 20, 28, 36, 48, 55, 62 };

    //ダメージの初期位置
    sbyte[] dam_pos_table = new sbyte[]{  0, 0,-40, 18, 48, -18, 48, 24, 32,-18,-18,-20, 40, 8 };


    // Cleared first and set again by any active slot; the cleanup at the end runs only when no
    // slot set it.
    app.draw_dam_num_chk = false;
    for(idx = 0; idx < app.dam_req_idx_max; idx++)
    {
      // A slot counts only when it has a target and its countdown is not -1; finished slots keep
      // [0] but have [3] = -1.
      if((app.req_dam_tbl[idx][0] != -1) && (app.req_dam_tbl[idx][3] != -1))
      {
        app.draw_dam_num_chk = true;

        // If the target already has no HP, the slot is stopped at once without drawing, but [0] is
        // kept.
        if(app.btl_chr_hp[app.req_dam_tbl[idx][0]] > 0)
        {
          // A non-zero [4] delays the start; the else branch only decrements it, and the countdown
          // does not move meanwhile.
          if(app.req_dam_tbl[idx][4] == 0)
          {
            if(app.req_dam_tbl[idx][2] == 9)
            {
              app.other_flg |= SYS_KEY_BUTTON_OFF;
              app.req_dam_tbl[idx][0] = -1;
              app.req_dam_tbl_num[idx] = 0;
              app.req_dam_tbl[idx][2] = 0;
            }
            else
            {
              // Screen x comes from the character's center plus its move offset, shifted by the
              // battle scroll offset and back by screen_ofx.
              pos_x = pos_x_get(app, app.req_dam_tbl[idx][0], app.btl_chr_cen_x[app.req_dam_tbl[idx][0]] + app.btl_chr_move_x[app.req_dam_tbl[idx][0]]) + shared_data.btl_scr_ofs_x - screen_ofx;
              // Anchor y is half the scaled character height above the character's base point.
              pos_y = pos_y_get(app, app.req_dam_tbl[idx][0], app.btl_chr_down_y[app.req_dam_tbl[idx][0]] + app.btl_chr_move_y[app.req_dam_tbl[idx][0]]) - ((int)(app.btl_chr_height[app.req_dam_tbl[idx][0]] * app.btl_chr_scale[app.req_dam_tbl[idx][0],0]) >> 1);

              if((app.btl_chr_flg2[app.req_dam_tbl[idx][0]] & (1 << 25)) != 0)//アウラ枠表示
              {
                // With flag bit 25 the unscaled half-height is used instead, so the anchor ignores
                // btl_chr_scale.
                pos_y = pos_y_get(app, app.req_dam_tbl[idx][0], app.btl_chr_down_y[app.req_dam_tbl[idx][0]] + app.btl_chr_move_y[app.req_dam_tbl[idx][0]]) - (app.btl_chr_height[app.req_dam_tbl[idx][0]] >> 1);
              }

              // For enemies of monster type 4 with flag bit 22, the anchor moves down by the full
              // height.
              if(app.req_dam_tbl[idx][0] >= app.btl_ply_max)
              {
                if(app.monster_dat_tbl[app.req_dam_tbl[idx][0] - app.btl_ply_max][(int)MONSTER_STATUS.IDX_TYPE] == 4)
                {
                  if((app.btl_chr_flg2[app.req_dam_tbl[idx][0]] & (1 << 22)) != 0)
                  {
                    pos_y += app.btl_chr_height[app.req_dam_tbl[idx][0]];
                  }
                }
              }

              // kazu is the unsigned size used for drawing and counters; the sign in
              // req_dam_tbl_num still chooses the branch below.
              kazu = app.req_dam_tbl_num[idx];
              if(kazu < 0)
              {
                kazu *= -1;
              }

              if(app.req_dam_tbl_num[idx] < 0)
              {
                //敵の場合
                if((app.req_dam_tbl[idx][2] != 22) && (app.req_dam_tbl[idx][0] >= app.btl_ply_max))
                {
                  // Kind 22 does not mark the enemy's bar or update counter 1103.
                  app.dam_bar_write_flg[app.req_dam_tbl[idx][0] - app.btl_ply_max] = true;
                  Update_Counter(app, 1103, kazu);
                }

                keta = kazu_keta_get(app, kazu);

                // The x offset is divided by 4 before it is scaled by keta, and the division
                // truncates. Example: [5] = 1 reads -40, then -40 / 4 = -10, and keta 3 gives -30.
                // dam_pos_table has 14 entries, so [5] must be 0 to 6.
                dam_pos_x = dam_pos_table[app.req_dam_tbl[idx][5] * 2] / 4 * keta;
                dam_pos_y = dam_pos_table[app.req_dam_tbl[idx][5] * 2 + 1];

                // Kind 6 uses draw style 2 and every other loss uses style 0.
                draw_kind = 0;
                if(app.req_dam_tbl[idx][2] == 6)
                {
                  draw_kind = 2;
                }

                // Kind 22 draws no number at all, but its first-frame effects below still run.
                if(app.req_dam_tbl[idx][2] != 22)
                {

                  //ダメ数が4桁以下,オート,オートアビリティが新規で入った
                  if((keta < 4) || (app.btl_auto_flg == true) || (app.btl_auto_flg_chg_chk_flg == true))
                  {
                    // The clamp keeps 14 - [3] at 0 or above, within dam_height_table, and [6]
                    // receives the clamped value. Example: [3] = 14 reads entry 0, so there is no
                    // lift. [3] = 10 reads 30, the peak, and the number then settles back as [3]
                    // counts down.
                    if(app.req_dam_tbl[idx][3] > 14)
                    {
                      app.req_dam_tbl[idx][3] = 14;
                      app.req_dam_tbl[idx][6] = app.req_dam_tbl[idx][3];
                    }
                    //キャラ共通
                    draw_btl_kazu_img(app, kazu, 1, pos_x + dam_pos_x, pos_y - 30 - (dam_height_table[14-app.req_dam_tbl[idx][3]]) + dam_pos_y, draw_kind, 0, 0);
                  }
                  else
                  {
                    // The per-slot animated path draws numbers when keta is 4 or more, outside
                    // auto battle and with no new auto ability.
                    btl_kazu_ani_draw(app, idx, (pos_x + dam_pos_x), (pos_y + 5) + dam_pos_y, keta, draw_kind, 0);
                  }
                }

                //２の場合停止して反転して表示されるので調整
                if((app.btl_auto_flg == true) && (app.req_dam_tbl[idx][3] == 2))
                {
                  // After the decrement below this becomes -1, so the slot ends on this same
                  // frame.
                  app.req_dam_tbl[idx][3] = 0;
                }

                //初回のみ
                if(app.req_dam_tbl[idx][7] == 0)
                {
                  // [7] is 0 only on the first drawn frame, so animations, voices, combo counts
                  // and buffer changes happen once per request.
                  if(app.req_dam_tbl[idx][0] < app.btl_ply_max)
                  {
                    //味方のダメージ
                    if(app.req_dam_tbl[idx][2] != 22)
                    {
                      Update_Counter(app, 1010, kazu);	//会心の一打	v10.22Ver		2014/09/30
                    }

                    // Kind 21 skips the hurt animation but still plays the voice.
                    if(app.req_dam_tbl[idx][2] != 21)
                    {
                      if(cobj_ani_type[app.scr_hensu[269 + app.req_dam_tbl[idx][0]]] == 6)
                      {
                        btl_animation_req(app.scr_hensu[269 + app.req_dam_tbl[idx][0]], 7, 0.05f, 1);
                      }
                      else
                      {
                        btl_animation_req(app.scr_hensu[269 + app.req_dam_tbl[idx][0]], 4, 0.05f, 1);
                        // Two movement requests: the first pushes the character 0.2 further along
                        // z, and the second, timed with 21, returns it to the base offset.
                        btl_chr_trans_req_set(app, app.req_dam_tbl[idx][0], new Vector3(app.btl_chr_pos_dat[app.req_dam_tbl[idx][0], 0], app.btl_chr_pos_dat[app.req_dam_tbl[idx][0], 1], app.btl_chr_pos_dat[app.req_dam_tbl[idx][0], 2] + app.btl_chr_pos[app.req_dam_tbl[idx][0]] * 0.5f + 0.2f), btl_cam_dat[11, 6], 1, 0);
                        btl_chr_trans_req_set(app, app.req_dam_tbl[idx][0], new Vector3(app.btl_chr_pos_dat[app.req_dam_tbl[idx][0], 0], app.btl_chr_pos_dat[app.req_dam_tbl[idx][0], 1], app.btl_chr_pos_dat[app.req_dam_tbl[idx][0], 2] + app.btl_chr_pos[app.req_dam_tbl[idx][0]] * 0.5f), btl_cam_dat[11, 6], 3, 21);
                      }
                    }

                    int ply_voi_idx = app.scr_hensu[269 + app.req_dam_tbl[idx][0]];
                    // The voice comes from row 6 of btl_voi_start_tbl: a start index plus srnd
                    // modulo a count. The count column is a modulo divisor, so it must be non-zero
                    // for each character.
                    voice_req(KEY_DIR_24 + btl_voi_start_tbl[6, ply_voi_idx * 2 + 0] + (srnd(app) % btl_voi_start_tbl[6, ply_voi_idx * 2 + 1]));
                  }
                  else
                  {
                    //相手のダメージ
                    btl_emy_animation_req(app.req_dam_tbl[idx][0] - app.btl_ply_max, 6, 0.05f, 1);//やられポーズ

                    //ボスの時
                    if(app.btl_voi_boss_idx != -1)
                    {
                      // A boss voice plays only when a boss voice index is set and this enemy's
                      // number maps to a table row.
                      int boss_tbl_idx = boss_voi_tbl_idx_get(app.btl_emy_no[app.req_dam_tbl[idx][0] - app.btl_ply_max]);
                      if(boss_tbl_idx != -1)
                      {
                        voice_req(KEY_DIR_24 + btl_voi_start_tbl[6, boss_tbl_idx * 2 + 0] + (srnd(app) % btl_voi_start_tbl[6, boss_tbl_idx * 2 + 1]));
                      }
                    }
                  }

                  //味方のみ改行HIT、DOWN判定
                  if(app.req_dam_tbl[idx][2] != 21
                  && app.req_dam_tbl[idx][2] != 8
                  && app.req_dam_tbl[idx][2] != 18)
                  {
                  //会心の一打	v10.22Ver 2014/09/30
                  //ＨＩＴ数Ｕｐとは勘定しない仕様に変更
                    app.skl_combo_draw_num_sub += 1;
                    // Bonuses for the entry in [1] are exclusive and checked in order, so one hit
                    // adds 9, 7, 5 or just 1.
                    if(ace_soubi_chk(app, (int)app.req_dam_tbl[idx][1], (int)ACE_NO.ACE_KAIC_SP) != 0)//2012/03/21 v80.1h追加
                    {
                      app.skl_combo_draw_num_sub += 8;
                    }
                    else if(ace_soubi_chk(app, (int)app.req_dam_tbl[idx][1], (int)ACE_NO.ACE_KAIS_SP) != 0)//2012/03/21 v80.1h追加
                    {
                      app.skl_combo_draw_num_sub += 6;
                    }
                    else if(ace_soubi_chk(app, (int)app.req_dam_tbl[idx][1], (int)ACE_NO.ACE_KAI_SP) != 0)//2012/03/21 v80.1h追加
                    {
                      app.skl_combo_draw_num_sub += 4;
                    }
                    // The counter is capped at 999.
                    if(app.skl_combo_draw_num_sub > 999)
                    {
                      app.skl_combo_draw_num_sub = 999;
                    }

                    app.skl_combo_num_flg = true;

                    // The record and counter 1012 update only while the acting character is a
                    // player.
                    if(app.btl_act_que_tbl[0] < app.btl_ply_max
                    && app.skl_combo_draw_num_max < app.skl_combo_draw_num_sub)
                    {
                      app.skl_combo_draw_num_max = app.skl_combo_draw_num_sub;
                      Update_Counter(app, 1012, app.skl_combo_draw_num_max);
                    }
                  }

                  //増減バッファ
                  if(app.req_dam_tbl[idx][2] != 1
                  && app.req_dam_tbl[idx][2] != 18
                  && app.req_dam_tbl[idx][2] != 10
                  && app.btl_chr_hp_write[app.req_dam_tbl[idx][0]] > 0)
                  {
                    // The amount is negative here, so this lowers the buffered HP. Kinds 1, 10 and
                    // 18 and targets already at 0 skip it.
                    app.btl_chr_hp_write[app.req_dam_tbl[idx][0]] += app.req_dam_tbl_num[idx];
                    // Kind 8 and targets passing non_death_chk stay at 1 HP. Otherwise, if the
                    // target is the current actor during bcombo, bcombo_num_idx jumps to its
                    // maximum.
                    if(app.btl_chr_hp_write[app.req_dam_tbl[idx][0]] <= 0)
                    {
                      //自爆、死なないやつ
                      if((app.req_dam_tbl[idx][2] == 8) || (non_death_chk(app, app.req_dam_tbl[idx][0]) != 0))
                      {
                        app.btl_chr_hp_write[app.req_dam_tbl[idx][0]] = 1;
                      }
                      else if((app.req_dam_tbl[idx][0] == app.btl_act_que_tbl[0]) && (app.bcombo_ply_flg == true))
                      {
                        app.bcombo_num_idx = app.bcombo_num_max;
                      }
                    }
                  }
                  else if((app.req_dam_tbl[idx][2] == 1)
                  || (app.req_dam_tbl[idx][2] == 18))
                  {
                    // Kinds 1 and 18 take the loss from SP instead, with a floor of 0. A negative
                    // kind 10 changes neither buffer.
                    app.btl_chr_sp_write[app.req_dam_tbl[idx][0]] += app.req_dam_tbl_num[idx];
                    if(app.btl_chr_sp_write[app.req_dam_tbl[idx][0]] < 0)
                    {
                      app.btl_chr_sp_write[app.req_dam_tbl[idx][0]] = 0;
                    }
                  }
                }
              }
              else if(app.req_dam_tbl_num[idx] > 0)
              {
                // Gains of kinds 1 and 10 go to SP; all others go to HP.
                if(app.req_dam_tbl[idx][2] == 1
                || app.req_dam_tbl[idx][2] == 10)
                {
                  // The number rises 2 pixels per frame. Example: [3] = 10 gives 0, and [3] = 0
                  // gives 20 pixels up.
                  draw_btl_kazu_img(app, kazu, 1, pos_x, pos_y - ((10 - app.req_dam_tbl[idx][3]) << 1), 3, 0, 0);
                  if(app.req_dam_tbl[idx][7] == 0)
                  {
                    // SP is raised once and clamped to btl_chr_sp_max.
                    app.btl_chr_sp_write[app.req_dam_tbl[idx][0]] += app.req_dam_tbl_num[idx];
                    if(app.btl_chr_sp_write[app.req_dam_tbl[idx][0]] > app.btl_chr_sp_max[app.req_dam_tbl[idx][0]])
                    {
                      app.btl_chr_sp_write[app.req_dam_tbl[idx][0]] = app.btl_chr_sp_max[app.req_dam_tbl[idx][0]];
                    }
                  }
                }
                else
                {
                  //キャラ共通
                  draw_btl_kazu_img(app, kazu, 1, pos_x, pos_y - ((10 - app.req_dam_tbl[idx][3]) << 1), 1, 0, 0);
                  // The enemy HP bar is redrawn only while the enemy's buffered HP is above 0.
                  if(app.req_dam_tbl[idx][0] >= app.btl_ply_max)
                  {
                    if(app.btl_chr_hp_write[app.req_dam_tbl[idx][0]] > 0)
                    {
                      app.dam_bar_write_flg[app.req_dam_tbl[idx][0] - app.btl_ply_max] = true;
                    }
                  }

                  //キルまで行くかどうか
                  if(app.req_dam_tbl[idx][7] == 0)
                  {
                    // The HP gain applies once and only to living targets; the maximum clamp comes
                    // after the branches.
                    if((app.req_dam_tbl[idx][2] != 1)
                    && (app.req_dam_tbl[idx][2] != 10)
                    && (app.btl_chr_hp_write[app.req_dam_tbl[idx][0]] > 0))
                    {
                      app.btl_chr_hp_write[app.req_dam_tbl[idx][0]] += app.req_dam_tbl_num[idx];
                    }
                  }
                }
              }
              else
              {
                // A zero amount draws image patterns chosen by kind, each moving with the
                // countdown.
                if(app.req_dam_tbl[idx][2] == 3)
                {
                  draw_ptn_sub(app, 294, pos_x - 110 + dam_pos_table[app.req_dam_tbl[idx][5] * 2], pos_y + 8 - ((10 - app.req_dam_tbl[idx][3]) << 2) + dam_pos_table[app.req_dam_tbl[idx][5] * 2 + 1], 65, 65, 0);
                }
                else if(app.req_dam_tbl[idx][2] == 11)
                {
                  // Kinds 11 to 14 pair pattern 116 with a second pattern 28 pixels to the left,
                  // lifted by new_height_table. Example: [3] = 10 gives -2, so 2 pixels below the
                  // anchor, and [3] = 0 gives 62 pixels above.
                  draw_ptn_sub(app, 116, pos_x, pos_y - new_height_table[10 - app.req_dam_tbl[idx][3]], 62, 62, 0);
                  draw_ptn_sub(app, 114, pos_x - 28, pos_y - new_height_table[10 - app.req_dam_tbl[idx][3]], 72, 72, 0);
                }
                else if(app.req_dam_tbl[idx][2] == 12)
                {
                  draw_ptn_sub(app, 116, pos_x, pos_y - new_height_table[10 - app.req_dam_tbl[idx][3]], 62, 62, 0);
                  draw_ptn_sub(app, 112, pos_x - 28, pos_y - new_height_table[10 - app.req_dam_tbl[idx][3]], 72, 72, 0);
                }
                else if(app.req_dam_tbl[idx][2] == 13)
                {
                  draw_ptn_sub(app, 116, pos_x, pos_y - new_height_table[10 - app.req_dam_tbl[idx][3]], 62, 62, 0);
                  draw_ptn_sub(app, 115, pos_x - 28, pos_y - new_height_table[10 - app.req_dam_tbl[idx][3]], 72, 72, 0);
                }
                else if(app.req_dam_tbl[idx][2] == 14)
                {
                  draw_ptn_sub(app, 116, pos_x, pos_y - new_height_table[10 - app.req_dam_tbl[idx][3]], 62, 62, 0);
                  draw_ptn_sub(app, 113, pos_x - 28, pos_y - new_height_table[10 - app.req_dam_tbl[idx][3]], 72, 72, 0);
                }
                else if(app.req_dam_tbl[idx][2] == 15)
                {
                  // Kinds 15 to 18 pair pattern 117 with the same second patterns, starting 30
                  // pixels up and sinking 3 pixels per frame.
                  draw_ptn_sub(app, 117, pos_x, pos_y - 30 + (10-app.req_dam_tbl[idx][3]) * 3, 62, 62, 0);
                  draw_ptn_sub(app, 114, pos_x - 28, pos_y - 30 + (10-app.req_dam_tbl[idx][3]) * 3, 72, 72, 0);
                }
                else if(app.req_dam_tbl[idx][2] == 16)
                {
                  draw_ptn_sub(app, 117, pos_x, pos_y - 30 + (10-app.req_dam_tbl[idx][3]) * 3, 62, 62, 0);
                  draw_ptn_sub(app, 112, pos_x - 28, pos_y - 30 + (10-app.req_dam_tbl[idx][3]) * 3, 72, 72, 0);
                }
                else if(app.req_dam_tbl[idx][2] == 17)
                {
                  draw_ptn_sub(app, 117, pos_x, pos_y - 30 + (10-app.req_dam_tbl[idx][3]) * 3, 62, 62, 0);
                  draw_ptn_sub(app, 115, pos_x - 28, pos_y - 30 + (10-app.req_dam_tbl[idx][3]) * 3, 72, 72, 0);
                }
                else if(app.req_dam_tbl[idx][2] == 18)
                {
                  draw_ptn_sub(app, 117, pos_x, pos_y - 30 + (10-app.req_dam_tbl[idx][3]) * 3, 62, 62, 0);
                  draw_ptn_sub(app, 113, pos_x - 28, pos_y - 30 + (10-app.req_dam_tbl[idx][3]) * 3, 72, 72, 0);
                }
                else if(app.req_dam_tbl[idx][2] == 19)
                {
                  draw_ptn_sub(app, 110, pos_x - 85 + dam_pos_table[app.req_dam_tbl[idx][5] * 2], pos_y + 8 - ((10 - app.req_dam_tbl[idx][3]) * 3) + dam_pos_table[app.req_dam_tbl[idx][5] * 2 + 1], 55, 55, 0);
                  // On the last frame of kind 19, when a player is acting, that player gains one
                  // twentieth of its SP maximum, clamped. Example: a maximum of 300 adds 15.
                  if((app.req_dam_tbl[idx][3] == 0) && (app.btl_act_que_tbl[0] < app.btl_ply_max))
                  {
                    //Version1.01 UI型修正 ss 
                    tr_gauge_add(app, 1);
                    //TRゲージ
                    app.btl_chr_sp_write[app.btl_act_que_tbl[0]] += (app.btl_chr_sp_max[app.btl_act_que_tbl[0]] / 20);
                    //Version1.01 UI型修正 ee 
                    if(app.btl_chr_sp_write[app.btl_act_que_tbl[0]] > app.btl_chr_sp_max[app.btl_act_que_tbl[0]])
                    {
                      app.btl_chr_sp_write[app.btl_act_que_tbl[0]] = app.btl_chr_sp_max[app.btl_act_que_tbl[0]];
                    }
                    app.btl_chr_sp[app.btl_act_que_tbl[0]] = app.btl_chr_sp_write[app.btl_act_que_tbl[0]];
                    // The new SP value is also copied into scr_hensu as a short, at 410 plus the
                    // actor's own scr_hensu entry at 269.
                    app.scr_hensu[410 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]]
                                                     = (short)(app.btl_chr_sp[app.btl_act_que_tbl[0]]);
                  }
                }
                else
                {
                  // Any other kind with a zero amount draws pattern 293, rising 2 pixels per
                  // frame.
                  draw_ptn_sub(app, 293, pos_x - 90 + dam_pos_table[app.req_dam_tbl[idx][5] * 2], pos_y - ((10 - app.req_dam_tbl[idx][3]) << 1) + dam_pos_table[app.req_dam_tbl[idx][5] * 2 + 1], 60, 60, 0);
                }
              }

              //体力低下チェック
              if(app.btl_chr_hp_write[app.req_dam_tbl[idx][0]] <= 0)
              {
                // Runs on every active frame, not just the first: buffered HP never stays
                // negative, and non_death_chk targets stay at 1.
                app.btl_chr_hp_write[app.req_dam_tbl[idx][0]] = 0;
                //自爆、死なないやつ
                if(non_death_chk(app, app.req_dam_tbl[idx][0]) != 0)
                {
                  app.btl_chr_hp_write[app.req_dam_tbl[idx][0]] = 1;
                }
              }

              // Buffered HP never rises above btl_chr_hp_max.
              if(app.btl_chr_hp_write[app.req_dam_tbl[idx][0]] > app.btl_chr_hp_max[app.req_dam_tbl[idx][0]])
              {
                app.btl_chr_hp_write[app.req_dam_tbl[idx][0]] = app.btl_chr_hp_max[app.req_dam_tbl[idx][0]];
              }
            }

            // The countdown and the frame count advance only on frames where [4] was 0.
            app.req_dam_tbl[idx][3]--;
            app.req_dam_tbl[idx][7] += 1;

            if(app.req_dam_tbl[idx][3] < 0)
            {
              app.req_dam_tbl[idx][3] = -1;
              app.req_dam_tbl[idx][7] = 0;
              app.req_dam_tbl[idx][4] = 0;

              // Clears six entries of btl_dam_moji for this slot.
              for(i = 0; i < 6; i++)
              {
                app.btl_dam_moji[idx][i][0] = -1;
                app.btl_dam_moji[idx][i][1] = -1;
                app.btl_dam_moji[idx][i][2] = 0;
              }
            }
          }
          else
          {
            // The delay runs down by one each call before drawing starts.
            app.req_dam_tbl[idx][4] -= 1;
          }
        }
        else
        {
          // Stops a slot whose target has no HP; [6] is also reset here.
          app.req_dam_tbl[idx][3] = -1;
          app.req_dam_tbl[idx][6] = -1;
          app.req_dam_tbl[idx][4] = 0;
        }
      }
    }

    // Only after a frame with no active slot are the status-change flags of living characters
    // cleared.
    if(app.draw_dam_num_chk == false)//全部表示に回しきったら
    {
      for(idx = 0; idx < app.btl_chr_max; idx++)
      {
        if(app.btl_chr_hp_write[idx] > 0)
        {
          if(app.btl_chr_stat_chg_flg[idx] != 0)
          {
            app.btl_chr_stat_chg_flg[idx] = 0;//1周分表示に回したら初期化
          }
        }
      }
    }
  }

  /// <summary>
  /// Acts only on an enemy index whose monster event value has the SYS_KEY_BUTTON_ON bit set, while
  /// takara_op_end is false and the enemy number is 999 or more; in any other case nothing happens.
  /// Enemy slot 5 is always animated, and object slot 8 plus the enemy number plays "wait00" and
  /// gets "act01" queued. The enemy itself also plays animation 7. A fade request goes to character
  /// 5 + btl_ply_max, btl_chr_agl takes takara_spd, takara_num resets, and takara_op_ani_wait
  /// starts at KEY_DIR_18.
  /// </summary>
  void hako_break_chk(GameLib app, int idx)
  {
    if(idx >= app.btl_ply_max)
    {
      if((app.monster_dat_tbl[idx - app.btl_ply_max][(int)MONSTER_STATUS.IDX_EV_TBL] & SYS_KEY_BUTTON_ON) != 0)
      {
        if(app.takara_op_end == false)
        {
          if(app.btl_emy_no[idx - app.btl_ply_max] >= 999)
          {
            btl_emy_animation_req(5, 7, 0.0f, 0);

            // The object slot may be empty, so Play is called only when it exists.
            if(GSYS.cobj_data_obj[8 + (idx - app.btl_ply_max)] != null)
            {
              GSYS.cobj_data_obj[8 + (idx - app.btl_ply_max)].GetComponent<Animation>().Play("wait00");
            }
            obj_ani_end_set(app, 8 + (idx - app.btl_ply_max), "act01");

            btl_emy_animation_req(idx - app.btl_ply_max, 7, 0.0f, 0);
            //RGBA
            btl_chr_alpha_req_set(app, 5 + app.btl_ply_max, 0, 5, 10);
            app.btl_chr_agl[idx] = app.takara_spd;
            app.takara_num = 0;
            app.takara_op_ani_wait = KEY_DIR_18;
          }
        }
      }
    }
  }
}
