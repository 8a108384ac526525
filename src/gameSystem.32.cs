public partial class gameSystem {
  /// <summary>
  /// Draws the status icons above each enemy (g runs from btl_ply_max to btl_chr_max). In mode 0
  /// only enemies with HP above zero are drawn; in any other mode only those whose
  /// stat_icon_draw_time is nonzero are drawn, and that timer is counted down once per call.
  /// para_chg_dat_set sets the timer to 50. Each enemy gets two groups of icons: stat-change icons,
  /// each with a number and an arrow, and a row of status icons at height f.
  /// </summary>
  void btl_stat_ptn_draw(GameLib app, int mode) {
    int a, b, c, d, e, f, g, h, i, p;
    int r = 0;
    int u, v;
    // w holds status bits and x, at the same index, holds the pattern drawn for each bit; a -1 in
    // x means that bit draws nothing.
    int[] w = { 512, 1024, 2048, 8192, 4096 };
    short[] x = { 158, -1, 155, 159, -1 };
    // y[i-1] equals 11*i, half the 22-pixel step of the status row, so i icons are centred on e.
    // For i=3 the icons start at e-33, e-11 and e+11.
    sbyte[] y = { 11, 22, 33, 44, 55, 66, 77, 88 };
    short[] z = { 23, 45, 23, 45 };
    for (g = app.btl_ply_max; g < app.btl_chr_max; g++) {
      if (mode == 0 && app.btl_chr_hp[g] > 0 || mode != 0 && g >= app.btl_ply_max && app.stat_icon_draw_time[g - app.btl_ply_max] != 0) {
        e = app.btl_chr_down_x[g];
        // Anchors the icons above the character's head, then clamps them so they stay at least 50
        // pixels from the top. For example, down_y 300, ofsz 0, height 100 and rate 100 give
        // 300-120=180, plus 12 is 192.
        f = app.btl_chr_down_y[g] - (int)(app.btl_chr_pos_ofsz[g] * 90);
        c = 0;
        f = f - (app.btl_chr_height[g] * emy_draw_rate_get(app, g) / 100 + 20) - c;
        if (f < 50)
          f = 50;
        f += 12;
        h = 0;
        if (g >= app.btl_ply_max) {
          h = st_icon_draw_num_get(app, app.btl_chr_stat[g], 0);
          i = st_icon_draw_num_get(app, app.btl_chr_stat[g], 1);
          r = 0;
          u = 0;
          // When the status row has any icon, u moves the stat-change block down by 30 so the two
          // groups don't overlap.
          if (i != 0 || (app.btl_chr_flg2[g] & 17408) != 0 || (app.btl_chr_flg[g] & 1077952512) != 0 || (app.btl_chr_flg2[g] & 65536) != 0)
            u = 30;
          // Bits 1 and 16 belong to agility, the same pair para_chg_dat_set sets for
          // btl_chr_add_agl. Bits 2/32, 4/64 and 8/128 do the same for strength, defence and mind.
          if ((app.btl_chr_stat[g] & 17) != 0) {
            v = 1;
            b = 116;
            if ((app.btl_chr_stat[g] & 16) != 0) {
              b = 117;
              v = -1;
            }
            draw_ptn_sub(app, 114, e - z[h - 1], f + u, 42, 42, 0);
            draw_ptn_sub(app, 0 + abs(app, app.btl_chr_add_agl[g] / 25), e - z[h - 1] + 15, f + u - 1, 40, 40, 0);
            // sysTim&6 is 0, 2, 4 or 6, so the arrow bobs between -3 and +3 pixels; v flips the
            // direction for pattern 117.
            draw_ptn_sub(app, b, e - z[h - 1] + 28, f + u - 3 * v + (app.sysTim & 6) * v, 32, 32, 0);
            r++;
          }
          if ((app.btl_chr_stat[g] & 34) != 0) {
            v = 1;
            b = 116;
            if ((app.btl_chr_stat[g] & 32) != 0) {
              b = 117;
              v = -1;
            }
            // Strength sits one 43-pixel column to the right if the agility icon was drawn.
            draw_ptn_sub(app, 112, e - z[h - 1] + r * 43, f + u, 42, 42, 0);
            draw_ptn_sub(app, 0 + abs(app, app.btl_chr_add_str[g] / 25), e - z[h - 1] + 15 + r * 43, f + u - 1, 40, 40, 0);
            draw_ptn_sub(app, b, e - z[h - 1] + r * 43 + 28, f + u - 3 * v + (app.sysTim & 6) * v, 32, 32, 0);
            r++;
          }
          if ((app.btl_chr_stat[g] & 68) != 0) {
            v = 1;
            b = 116;
            if ((app.btl_chr_stat[g] & 64) != 0) {
              b = 117;
              v = -1;
            }
            // The third and fourth icons wrap to a second row 22 pixels lower; r%2 picks their
            // column.
            d = 0;
            if (r >= 2)
              d = 22;
            draw_ptn_sub(app, 115, e - z[h - 1] + r % 2 * 43, f + u + d, 42, 42, 0);
            draw_ptn_sub(app, 0 + abs(app, app.btl_chr_add_def[g] / 25), e - z[h - 1] + 15 + r % 2 * 43, f + u + d - 1, 40, 40, 0);
            draw_ptn_sub(app, b, e - z[h - 1] + r % 2 * 43 + 28, f + u + d - 3 * v + (app.sysTim & 6) * v, 32, 32, 0);
            r++;
          }
          if ((app.btl_chr_stat[g] & 136) != 0) {
            v = 1;
            b = 116;
            if ((app.btl_chr_stat[g] & 128) != 0) {
              b = 117;
              v = -1;
            }
            d = 0;
            if (r >= 2)
              d = 22;
            draw_ptn_sub(app, 113, e - z[h - 1] + r % 2 * 43, f + u + d, 42, 42, 0);
            draw_ptn_sub(app, 0 + abs(app, app.btl_chr_add_mnd[g] / 25), e - z[h - 1] + 15 + r % 2 * 43, f + u + d - 1, 40, 40, 0);
            draw_ptn_sub(app, b, e - z[h - 1] + r % 2 * 43 + 28, f + u + d - 3 * v + (app.sysTim & 6) * v, 32, 32, 0);
            r++;
          }
          // The flag icons drawn below take a slot in the row, so they raise the count used for
          // centring.
          if ((app.btl_chr_flg[g] & 1077952512) != 0 || (app.btl_chr_flg2[g] & 82944) != 0)
            i++;
          b = 0;
          c = w.Length;
          p = 0;
          // i is clamped to 1..6 because y has entries only up to index 5 and y[i-1] needs i of at
          // least 1.
          if (i == 0) {
            i = 1;
          } else if (i > 6) {
            i = 6;
          }
          for (a = 0; a < c; a++) {
            if ((app.btl_chr_stat[g] & w[a]) != 0 && x[a] != -1) {
              draw_ptn_sub(app, (int)x[a], e - y[i - 1] + b * 22, f, 50, 50, 0);
              p++;
              b++;
            }
          }
          if ((app.btl_chr_flg[g] & 1077952512) != 0 || (app.btl_chr_flg2[g] & 65536) != 0) {
            draw_ptn_sub(app, 127, e - y[i - 1] + b * 22, f, 50, 50, 0);
            b++;
          } else if ((app.btl_chr_flg2[g] & 16384) != 0) {
            draw_ptn_sub(app, 127, e - y[i - 1] + b * 22, f, 50, 50, 0);
            b++;
          }
          if ((app.btl_chr_flg2[g] & 1024) != 0)
            draw_ptn_sub(app, 156, e - y[i - 1] + b * 22, f, 50, 50, 0);
          // Counts the display timer down only in timed mode; once it reaches 0 the enemy drops
          // out of the mode check above.
          if (mode != 0 && app.stat_icon_draw_time[g - app.btl_ply_max] != 0)
            app.stat_icon_draw_time[g - app.btl_ply_max]--;
        }
      }
    }
  }
  void stat_icon_draw(GameLib app, int idx, int stat, int x, int y) {
  }
  /// <summary>
  /// Returns 1 when idx passes every target test for the skill in skillIdxSta, otherwise 0. The
  /// tests read several columns of skill_data_tbl, check that the character is alive (or that
  /// column 8 is 20 or 92), check against the acting character at btl_act_que_tbl[0], and check
  /// btl_chr_flg bits. Skills at index 115 and above skip the column-3 test.
  /// </summary>
  int zen_tag_chk(GameLib app, int idx) {
    {
      int res = 0 ;
      if (app.btl_chr_hp[idx] > 0 || skill_data_tbl[app.skillIdxSta][8] == 20 || skill_data_tbl[app.skillIdxSta][8] == 92) {
        if (skill_data_tbl[app.skillIdxSta][11] != -6 || idx != app.btl_act_que_tbl[0]) {
          if ((app.btl_chr_flg[idx] & 17301504) == 0 || skill_data_tbl[app.skillIdxSta][2] != 10 && skill_data_tbl[app.skillIdxSta][2] != 9 && skill_data_tbl[app.skillIdxSta][3] != 14 && skill_data_tbl[app.skillIdxSta][3] != 15) {
            if (app.skillIdxSta < 115) {
              if (skill_data_tbl[app.skillIdxSta][3] == 13 || skill_data_tbl[app.skillIdxSta][3] == 11 || skill_data_tbl[app.skillIdxSta][3] == 8 || skill_data_tbl[app.skillIdxSta][3] == 6 || skill_data_tbl[app.skillIdxSta][2] == 1 && skill_data_tbl[app.skillIdxSta][3] == 12) {
                if (skill_data_tbl[app.skillIdxSta][2] == 10 || idx != app.btl_act_que_tbl[0])
                  res = 1;
              } else {
                res = 1;
              }
            } else {
              res = 1;
            }
          }
        }
      }
      return res;
    }
  }
  /// <summary>
  /// Ages one status counter and may clear its status. Counting stops while the max count is 99.
  /// From the start count on, a is the percent chance the status stays, falling by the step b each
  /// call. For start 2 and max 5, b=25, so counters 2, 3, 4 and 5 give a=75, 50, 25 and 0; at 0 the
  /// status is always cleared. Returns 1 when it is cleared.
  /// </summary>
  int stat_counter_reset(GameLib app, int idx, int cnt_flg, int stat_flg, int mode) {
    int res = 0;
    int a, b;
    a = -1;
    if (app.btl_stat_chk_max_cnt[idx][cnt_flg] != 99) {
      app.btl_chr_stat_counter[idx][cnt_flg]++;
    }
    if (app.btl_chr_stat_counter[idx][cnt_flg] >= app.btl_stat_chk_start_cnt[idx][cnt_flg]) {
      b = 100 / (app.btl_stat_chk_max_cnt[idx][cnt_flg] - app.btl_stat_chk_start_cnt[idx][cnt_flg] + 1);
      a = 100 - (app.btl_chr_stat_counter[idx][cnt_flg] + 1 - app.btl_stat_chk_start_cnt[idx][cnt_flg]) * b;
      // A chance of 95 or more is raised to 100; srnd%100+1 never exceeds 100, so the status can't
      // clear on that call.
      if (a >= 95) {
        a = 100;
      }
    }
    if (a != -1 && srnd(app) % 100 + 1 > a) {
      // mode picks where the status lives: btl_statu_reset, or clearing stat_flg bits in
      // btl_chr_flg, flg2 or flg3. The counter is then zeroed along with its start and max.
      if (mode == 0) {
        btl_statu_reset(app, idx, stat_flg);
      } else if (mode == 1) {
        app.btl_chr_flg[idx] &= ~stat_flg;
      } else if (mode == 2) {
        app.btl_chr_flg2[idx] &= ~stat_flg;
      } else if (mode == 3) {
        app.btl_chr_flg3[idx] &= ~stat_flg;
      }
      stat_counter_set(app, idx, cnt_flg, 0, 0);
      res = 1;
    }
    return res;
  }
  /// <summary>
  /// Returns 1 unless bit 64 of btl_chr_flg3 is set. When bit 32 is set, it passes only when
  /// srnd(app) % 100 is below 25.
  /// </summary>
  int fusegu_off_chk(GameLib app, int idx) {
    int res = 0;
    if ((app.btl_chr_flg3[idx] & 64) == 0) {
      if ((app.btl_chr_flg3[idx] & 32) == 0 || srnd(app) % 100 < 25) {
        res = 1;
      }
    }
    return res;
  }
  /// <summary>
  /// Returns 1 while a pending damage request for a living idx is queued: column 3 not -1, column 4
  /// zero and a negative req_dam_tbl_num.
  /// </summary>
  int dam_draw_now_chk(GameLib app, int idx, int mode) {
    int a;
    int res = 0;
    if (app.btl_chr_hp[idx] <= 0) {
      return 0;
    }
    for (a = 0; a < app.dam_req_idx_max; a++) {
      if (app.req_dam_tbl[a][0] == idx && app.req_dam_tbl[a][3] != -1 && app.req_dam_tbl[a][4] == 0 && app.req_dam_tbl_num[a] < 0) {
        res = 1;
        break;
      }
    }
    return res;
  }
  /// <summary>
  /// Resets a status counter and stores its start and max counts. For enemies, and cnt_idx not 1
  /// and at most 6, nonzero times are replaced by 2, or by 3 when btl_esc_flg is set and
  /// btl_chr_flg2 bit 4194304 is set. Zero stays zero. The values are stored as sbyte, so they must
  /// fit -128..127.
  /// </summary>
  void stat_counter_set(GameLib app, int idx, int cnt_idx, int chk_start_time, int chk_end_time) {
    if (idx >= app.btl_ply_max && cnt_idx != 1 && cnt_idx <= 6) {
      if (!app.btl_esc_flg) {
        if (chk_start_time != 0) {
          chk_start_time = 2;
        }
        if (chk_end_time != 0) {
          chk_end_time = 2;
        }
      } else if ((app.btl_chr_flg2[idx] & 4194304) != 0) {
        if (chk_start_time != 0) {
          chk_start_time = 3;
        }
        if (chk_end_time != 0) {
          chk_end_time = 3;
        }
      }
    }
    app.btl_chr_stat_counter[idx][cnt_idx] = 0;
    app.btl_stat_chk_start_cnt[idx][cnt_idx] = (sbyte)chk_start_time;
    app.btl_stat_chk_max_cnt[idx][cnt_idx] = (sbyte)chk_end_time;
  }
  /// <summary>
  /// Applies a stat buff (modes 0-3: agility, strength, defence, mind) or debuff (modes 4-7, same
  /// order) to idx. The buff result is capped at max and the debuff result floored at max.
  /// attack_hit_flg is true afterwards only if a change was applied. The display request and the
  /// enemy icon timer then follow from that flag.
  /// </summary>
  void para_chg_dat_set(GameLib app, int idx, int chg_num, int wait, int mode, int s_tim, int e_tim, int d_flg, int max, int miss_flg) {
    int a = 1;
    app.attack_hit_flg = false;
    // A negative change is blocked entirely when ace_soubi_chk finds item 230 on idx. A
    // btl_chr_def of -1 also blocks every change.
    if (chg_num < 0 && ace_soubi_chk(app, idx, 230) != 0) {
      a = 0;
    }
    if (app.btl_chr_def[idx] != -1 && a != 0) {
      switch (mode) {
      case 0:
        // Trims the change so the total lands on max. For example, add_agl 3, chg_num 4 and max 5
        // give 7, so chg_num drops by 2 to 2 and the result is 5.
        if (app.btl_chr_add_agl[idx] + chg_num > max) {
          chg_num -= app.btl_chr_add_agl[idx] + chg_num - max;
        }
        if (chg_num > 0) {
          app.btl_chr_add_agl[idx] += (short)chg_num;
          // A stored total of exactly 8 is written back as 0.
          if (app.btl_chr_add_agl[idx] == 8) {
            app.btl_chr_add_agl[idx] = 0;
          }
          app.attack_hit_flg = true;
          // Sets the up/down stat bits that btl_stat_ptn_draw reads. The counter index used is 10
          // for agility, 8 for strength, 9 for defence and 11 for mind. Because all four are above
          // 6, stat_counter_set never overrides their times.
          if (app.btl_chr_add_agl[idx] > 0) {
            btl_stat_flg_set(app, idx, 1, 0);
            btl_stat_flg_set(app, idx, 16, 1);
          } else if (app.btl_chr_add_agl[idx] < 0) {
            btl_stat_flg_set(app, idx, 1, 1);
            btl_stat_flg_set(app, idx, 16, 0);
          } else {
            btl_stat_flg_set(app, idx, 1, 1);
            btl_stat_flg_set(app, idx, 16, 1);
          }
          stat_counter_set(app, idx, 10, s_tim, e_tim);
        }
        break;
      case 1:
        if (app.btl_chr_add_str[idx] + chg_num > max) {
          chg_num -= app.btl_chr_add_str[idx] + chg_num - max;
        }
        if (chg_num > 0) {
          app.btl_chr_add_str[idx] += (short)chg_num;
          if (app.btl_chr_add_str[idx] == 8) {
            app.btl_chr_add_str[idx] = 0;
          }
          app.attack_hit_flg = true;
          if (app.btl_chr_add_str[idx] > 0) {
            btl_stat_flg_set(app, idx, 2, 0);
            btl_stat_flg_set(app, idx, 32, 1);
          } else if (app.btl_chr_add_str[idx] < 0) {
            btl_stat_flg_set(app, idx, 2, 1);
            btl_stat_flg_set(app, idx, 32, 0);
          } else {
            btl_stat_flg_set(app, idx, 2, 1);
            btl_stat_flg_set(app, idx, 32, 1);
          }
          stat_counter_set(app, idx, 8, s_tim, e_tim);
        }
        break;
      case 2:
        if (app.btl_chr_add_def[idx] + chg_num > max) {
          chg_num -= app.btl_chr_add_def[idx] + chg_num - max;
        }
        if (chg_num > 0) {
          app.btl_chr_add_def[idx] += (short)chg_num;
          if (app.btl_chr_add_def[idx] == 8) {
            app.btl_chr_add_def[idx] = 0;
          }
          app.attack_hit_flg = true;
          if (app.btl_chr_add_def[idx] > 0) {
            btl_stat_flg_set(app, idx, 4, 0);
            btl_stat_flg_set(app, idx, 64, 1);
          } else if (app.btl_chr_add_def[idx] < 0) {
            btl_stat_flg_set(app, idx, 4, 1);
            btl_stat_flg_set(app, idx, 64, 0);
          } else {
            btl_stat_flg_set(app, idx, 4, 1);
            btl_stat_flg_set(app, idx, 64, 1);
          }
          stat_counter_set(app, idx, 9, s_tim, e_tim);
        }
        break;
      case 3:
        if (app.btl_chr_add_mnd[idx] + chg_num > max) {
          chg_num -= app.btl_chr_add_mnd[idx] + chg_num - max;
        }
        if (chg_num > 0) {
          app.btl_chr_add_mnd[idx] += (short)chg_num;
          if (app.btl_chr_add_mnd[idx] == 8) {
            app.btl_chr_add_mnd[idx] = 0;
          }
          app.attack_hit_flg = true;
          if (app.btl_chr_add_mnd[idx] > 0) {
            btl_stat_flg_set(app, idx, 8, 0);
            btl_stat_flg_set(app, idx, 128, 1);
          } else if (app.btl_chr_add_mnd[idx] < 0) {
            btl_stat_flg_set(app, idx, 8, 1);
            btl_stat_flg_set(app, idx, 128, 0);
          } else {
            btl_stat_flg_set(app, idx, 8, 1);
            btl_stat_flg_set(app, idx, 128, 1);
          }
          stat_counter_set(app, idx, 11, s_tim, e_tim);
        }
        // Magic defence mirrors mind even when no change was applied.
        app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
        break;
      case 4:
        // Mirror of the cap in case 0. For example, add_agl -2, chg_num -4 and max -4 give -6, so
        // chg_num becomes -2 and the result is -4.
        if (app.btl_chr_add_agl[idx] + chg_num < max) {
          chg_num -= app.btl_chr_add_agl[idx] + chg_num - max;
        }
        if (chg_num < 0) {
          app.btl_chr_add_agl[idx] += (short)chg_num;
          if (app.btl_chr_add_agl[idx] == 8) {
            app.btl_chr_add_agl[idx] = 0;
          }
          app.attack_hit_flg = true;
          if (app.btl_chr_add_agl[idx] > 0) {
            btl_stat_flg_set(app, idx, 1, 0);
            btl_stat_flg_set(app, idx, 16, 1);
          } else if (app.btl_chr_add_agl[idx] < 0) {
            btl_stat_flg_set(app, idx, 1, 1);
            btl_stat_flg_set(app, idx, 16, 0);
          } else {
            btl_stat_flg_set(app, idx, 1, 1);
            btl_stat_flg_set(app, idx, 16, 1);
          }
          stat_counter_set(app, idx, 10, s_tim, e_tim);
        }
        break;
      case 5:
        if (app.btl_chr_add_str[idx] + chg_num < max) {
          chg_num -= app.btl_chr_add_str[idx] + chg_num - max;
        }
        if (chg_num < 0) {
          app.btl_chr_add_str[idx] += (short)chg_num;
          if (app.btl_chr_add_str[idx] == 8) {
            app.btl_chr_add_str[idx] = 0;
          }
          app.attack_hit_flg = true;
          if (app.btl_chr_add_str[idx] > 0) {
            btl_stat_flg_set(app, idx, 2, 0);
            btl_stat_flg_set(app, idx, 32, 1);
          } else if (app.btl_chr_add_str[idx] < 0) {
            btl_stat_flg_set(app, idx, 2, 1);
            btl_stat_flg_set(app, idx, 32, 0);
          } else {
            btl_stat_flg_set(app, idx, 2, 1);
            btl_stat_flg_set(app, idx, 32, 1);
          }
          stat_counter_set(app, idx, 8, s_tim, e_tim);
        }
        break;
      case 6:
        if (app.btl_chr_add_def[idx] + chg_num < max) {
          chg_num -= app.btl_chr_add_def[idx] + chg_num - max;
        }
        if (chg_num < 0) {
          app.btl_chr_add_def[idx] += (short)chg_num;
          if (app.btl_chr_add_def[idx] == 8) {
            app.btl_chr_add_def[idx] = 0;
          }
          app.attack_hit_flg = true;
          if (app.btl_chr_add_def[idx] > 0) {
            btl_stat_flg_set(app, idx, 4, 0);
            btl_stat_flg_set(app, idx, 64, 1);
          } else if (app.btl_chr_add_def[idx] < 0) {
            btl_stat_flg_set(app, idx, 4, 1);
            btl_stat_flg_set(app, idx, 64, 0);
          } else {
            btl_stat_flg_set(app, idx, 4, 1);
            btl_stat_flg_set(app, idx, 64, 1);
          }
          stat_counter_set(app, idx, 9, s_tim, e_tim);
        }
        break;
      case 7:
        if (app.btl_chr_add_mnd[idx] + chg_num < max) {
          chg_num -= app.btl_chr_add_mnd[idx] + chg_num - max;
        }
        if (chg_num < 0) {
          app.btl_chr_add_mnd[idx] += (short)chg_num;
          if (app.btl_chr_add_mnd[idx] == 8) {
            app.btl_chr_add_mnd[idx] = 0;
          }
          app.attack_hit_flg = true;
          if (app.btl_chr_add_mnd[idx] > 0) {
            btl_stat_flg_set(app, idx, 8, 0);
            btl_stat_flg_set(app, idx, 128, 1);
          } else if (app.btl_chr_add_mnd[idx] < 0) {
            btl_stat_flg_set(app, idx, 8, 1);
            btl_stat_flg_set(app, idx, 128, 0);
          } else {
            btl_stat_flg_set(app, idx, 8, 1);
            btl_stat_flg_set(app, idx, 128, 1);
          }
          stat_counter_set(app, idx, 11, s_tim, e_tim);
        }
        app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
        break;
      }
      // A miss draws a display request only when miss_flg is set, and with d_flg 0. A hit passes
      // d_flg and shows enemy icons for 50 calls of btl_stat_ptn_draw.
      if (!app.attack_hit_flg) {
        if (miss_flg != 0) {
          dam_draw_req(app, idx, 0, 0, 10, wait);
        }
      } else {
        dam_draw_req(app, idx, 0, d_flg, 10, wait);
        if (idx >= app.btl_ply_max) {
          app.stat_icon_draw_time[idx - app.btl_ply_max] = 50;
        }
      }
    } else if (miss_flg != 0) {
      dam_draw_req(app, idx, 0, 0, 10, wait);
    }
  }
  /// <summary>
  /// Returns 1 when idx appears among the first tag_set_idx_max entries of btl_tag_set_tbl,
  /// otherwise 0.
  /// </summary>
  int target_set_chk(GameLib app, int idx) {
    int a;
    int res = 0;
    for (a = 0; a < app.tag_set_idx_max; a++) {
      if (app.btl_tag_set_tbl[a] == idx) {
        res = 1;
        break;
      }
    }
    return res;
  }
  /// <summary>
  /// Returns the first position of item_idx in have_item_list, or -1 when it is not there.
  /// </summary>
  int have_item_list_idx_get(GameLib app, int item_idx, int mode) {
    int a;
    int res = -1;
    for (a = 0; a < app.have_item_list_max; a++) {
      if (app.have_item_list[a] == item_idx) {
        res = a;
        break;
      }
    }
    return res;
  }
  /// <summary>
  /// Sums the ace_soubi_chk counts for item_no over party slots; mode 0 uses player_num_get and any
  /// other mode uses btl_ply_max.
  /// </summary>
  int all_ace_soubi_chk(GameLib app, int item_no, int mode) {
    int a, b;
    int res = 0;
    if (mode == 0) {
      b = player_num_get(app);
    } else {
      b = app.btl_ply_max;
    }
    for (a = 0; a < b; a++) {
      res += ace_soubi_chk(app, a, item_no);
    }
    return res;
  }
  int sub_all_ace_soubi_chk(GameLib app, int item_no) {
    int a;
    int res = 0;
    // The loop runs once, for formation slot 5. It counts item_no in both the 530 and 466 tables
    // of the character in that slot, and an empty slot (-1) counts nothing.
    for (a = 5; a < 6; a++) {
      if (app.scr_hensu[269 + a] != -1) {
        if (app.scr_hensu[530 + app.scr_hensu[269 + a]] == item_no) {
          res++;
        }
        if (app.scr_hensu[466 + app.scr_hensu[269 + a]] == item_no) {
          res++;
        }
      }
    }
    return res;
  }
  /// <summary>
  /// Counts how often item_no is equipped on the character in formation slot idx: the 530 table
  /// plus chk_jewel_set. In battle, enemy indexes return 0.
  /// </summary>
  int ace_soubi_chk(GameLib app, int idx, int item_no) {
    int a = 0;
    if (!app.battle_flg || idx < app.btl_ply_max) {
      // During a player combo, stages 2 and 3 check the linked character of the current actor
      // instead of idx.
      if (app.battle_flg && (app.other_flg & 16) == 0 && app.bcombo_ply_flg) {
        if (app.bcombo_num_idx == 2) {
          idx = yell_link_chr_idx[app.btl_act_que_tbl[0]][0];
        } else if (app.bcombo_num_idx == 3) {
          idx = yell_link_chr_idx[app.btl_act_que_tbl[0]][1];
        }
      }
      if (app.scr_hensu[530 + app.scr_hensu[269 + idx]] == item_no) {
        a++;
      }
      a += chk_jewel_set(app, app.scr_hensu[269 + idx], item_no, 0);
    }
    return a;
  }
  /// <summary>
  /// Snapshots the first 12 queue entries into column 0 and resets each entry's age in column 1.
  /// </summary>
  void act_tbl_copy(GameLib app) {
    for (int a = 0; a < 12; a++) {
      app.keep_act_que_tbl[a, 0] = app.btl_act_que_tbl[a];
      app.keep_act_que_tbl[a, 1] = 0;
    }
  }
  /// <summary>
  /// Returns 1 when any stored entry differs from the live queue. In auto battle it resyncs the
  /// snapshot and returns 0. In mode 1 each differing entry ages by one per call and takes the live
  /// value on its sixth call.
  /// </summary>
  int keep_act_tbl_chk(GameLib app, int mode) {
    {
      int res = 0 ;
      if (app.btl_auto_flg) {
        act_tbl_copy(app);
        return 0;
      }
      for (int a = 0; a < 12; a++) {
        if (app.keep_act_que_tbl[a, 0] != app.btl_act_que_tbl[a]) {
          res = 1;
          if (mode == 1) {
            app.keep_act_que_tbl[a, 1]++;
            if (app.keep_act_que_tbl[a, 1] >= 6) {
              app.keep_act_que_tbl[a, 0] = app.btl_act_que_tbl[a];
              app.keep_act_que_tbl[a, 1] = 0;
            }
          }
        }
      }
      return res;
    }
  }
  /// <summary>
  /// Returns the position of dat in the snapshot, or 12 when it is not found.
  /// </summary>
  int keep_act_tbl_idx_get(GameLib app, int dat) {
    int a =0;
    for (; a < 12; a++) {
      if (app.keep_act_que_tbl[a, 0] == dat) {
        break;
      }
    }
    return a;
  }
  int pos_x_get(GameLib app, int idx, int x) {
    return x;
  }
  int pos_y_get(GameLib app, int idx, int y) {
    return y;
  }
  /// <summary>
  /// Runs the 30 top-message slots once per call; a slot whose column 0 is 9999 is free. Column 5
  /// is a delay counted down first, and column 6 is the frames left to show. When column 6 reaches
  /// 0, the slot is freed and top_msg_tbl_cnt drops.
  /// </summary>
  void top_msg_draw(GameLib app) {
    {
      for (int a = 0; a < 30; a++) {
        if (app.top_msg_tbl[a][0] != 9999) {
          if (app.top_msg_tbl[a][5] > 0) {
            app.top_msg_tbl[a][5]--;
          } else {
            if (app.top_msg_tbl[a][6] > 0) {
              int b = 4;
              setHutiColor(app, 0);
              if ((app.top_msg_tbl[a][4] & 2) != 0) {
                b = 0;
              }
              if ((app.top_msg_tbl[a][4] & 1) == 1) {
                b |= 1;
                setHutiColor(app, 0);
              }
              int c, d, e, f, g;
              int h = 96;
              // Fades in and out by elapsed frames (column 7 minus column 6) and remaining frames.
              // The first 3 frames or the last 3 use 33% colour and bar alpha 31; the next band
              // uses 66% and 63; otherwise full colour and 96. For example, channel 255 at 33% is
              // 84.
              if ((app.top_msg_tbl[a][7] - app.top_msg_tbl[a][6]) / 3 == 0 || app.top_msg_tbl[a][6] <= 3) {
                c = (top_msg_col_tbl[app.top_msg_tbl[a][3]] >> 16 & 255) * 33 / 100;
                d = (top_msg_col_tbl[app.top_msg_tbl[a][3]] >> 8 & 255) * 33 / 100;
                e = (top_msg_col_tbl[app.top_msg_tbl[a][3]] & 255) * 33 / 100;
                __setColor(app, c << 16 | d << 8 | e);
                h = 31;
              } else if ((app.top_msg_tbl[a][7] - app.top_msg_tbl[a][6]) / 3 == 1 || app.top_msg_tbl[a][6] <= 6) {
                c = (top_msg_col_tbl[app.top_msg_tbl[a][3]] >> 16 & 255) * 66 / 100;
                d = (top_msg_col_tbl[app.top_msg_tbl[a][3]] >> 8 & 255) * 66 / 100;
                e = (top_msg_col_tbl[app.top_msg_tbl[a][3]] & 255) * 66 / 100;
                __setColor(app, c << 16 | d << 8 | e);
                h = 63;
              } else {
                __setColor(app, top_msg_col_tbl[app.top_msg_tbl[a][3]]);
              }
              // The background bar spans 960 pixels, or the full screen_width shifted left by
              // screen_ofx, with h placed in the top byte as alpha.
              if (app.scr_flg[179] == 1) {
                f = 0;
                g = 960;
                if (screen_ofx != 0) {
                  f = -screen_ofx;
                  g = screen_width;
                }
                fillRectRGB(f, app.top_msg_tbl[a][1] - 4, g, 44, 0 | (h & 255) << 24, 0, 1);
              }
              setFont(0, 34);
              drawString_sub(app, get_pname_chg(app, app.top_msg[app.top_msg_tbl[a][2]]), app.top_msg_tbl[a][0], app.top_msg_tbl[a][1], b);
              // Messages use font size 34, and the size goes back to 22 afterwards for other text.
              setFont(0, 22);
              app.top_msg_tbl[a][6]--;
            }
            if (app.top_msg_tbl[a][6] == 0) {
              app.top_msg_tbl[a][0] = 9999;
              app.top_msg[a] = string.Empty;
              app.top_msg_tbl_cnt--;
            }
          }
        }
      }
    }
  }
  /// <summary>
  /// Returns the formation slot (0-4) holding chr; a missing chr also returns 0, the same as slot
  /// 0.
  /// </summary>
  int btl_narabi_idx_get(GameLib app, int chr) {
    int a;
    int res = 0;
    for (a = 0; a < 5; a++) {
      if (app.scr_hensu[269 + a] == chr) {
        res = a;
        break;
      }
    }
    return res;
  }
  /// <summary>
  /// Same search, but it returns -1 when chr is not in any of the 5 slots.
  /// </summary>
  int btl_narabi_idx_get2(GameLib app, int chr) {
    int a;
    int res = -1;
    for (a = 0; a < 5; a++) {
      if (app.scr_hensu[269 + a] == chr) {
        res = a;
        break;
      }
    }
    return res;
  }
  /// <summary>
  /// Stores a semi-auto action and its data per character id at scr_hensu 984 and 992. Nothing is
  /// stored while time_stop_flg is nonzero.
  /// </summary>
  void semi_auto_dat_set(GameLib app, int idx, int koudou, int dat) {
    if (app.time_stop_flg == 0) {
      app.scr_hensu[984 + app.scr_hensu[269 + idx]] = (short)koudou;
      app.scr_hensu[992 + app.scr_hensu[269 + idx]] = (short)dat;
    }
  }
  /// <summary>
  /// First row of a 21-row list window that keeps itemIdx visible. For example, itemIdx 25 gives 5,
  /// so rows 5..25 are shown.
  /// </summary>
  int item_idx_start_get(GameLib app, int mode) {
    int a = 0;
    int b = 21;
    if (app.itemIdx >= b) {
      a = app.itemIdx - b + 1;
    }
    return a;
  }
  /// <summary>
  /// Moves idx within the action queue by its btl_act_que_time_cnt. It removes idx, then walks down
  /// from the last living slot, shifting entries right. idx is placed once its count is at most the
  /// one before it, or once the walk reaches its old position b. A negative HP leaves the queue
  /// untouched.
  /// </summary>
  void btl_que_chr_sort(GameLib app, int idx) {
    if (app.btl_chr_hp[idx] < 0) {
      return;
    }
    int a;
    int b = que_tbl_pos_get(app, idx);
    btl_que_chr_del(app, idx);
    for (a = app.btl_chr_max - app.btl_chr_death - 1; a > 0; a--) {
      if (app.btl_act_que_time_cnt[idx] <= app.btl_act_que_time_cnt[app.btl_act_que_tbl[a - 1]] || a == b) {
        app.btl_act_que_tbl[a] = (short)idx;
        break;
      }
      app.btl_act_que_tbl[a] = app.btl_act_que_tbl[a - 1];
    }
  }
}
