public partial class gameSystem
{
  /// <summary>
  /// Each bit of flg selects one layer to draw, and the same bit is set in the returned mask once
  /// that layer has been handled. Some blocks clear other bits of flg so that later blocks in the
  /// same call skip those layers. Other blocks report a bit as drawn without drawing it. The blocks
  /// run in a fixed order, so earlier layers end up underneath later ones.
  /// </summary>
  private int cock_wrt(gameSystem.GameLib app, int flg)
  {
    int drawn = 0;
    // clrDrw is cleared here so that only bits set during this call are merged into the result at
    // the end.
    app.clrDrw = 0;
    app.draw_name_flg = false;
    // Bit 1 draws nothing in this method. It is only reported back as handled.
    if ((flg & 1) != 0)
      drawn |= 1;
    if ((flg & 2) != 0)
    {
      // The single-character status strip is drawn only in these three phases. It is also skipped
      // while a battle is showing its result, jumping, ending or running its start movement.
      if (app.gamPha == KEY_DIR_22 || app.gamPha == KEY_DIR_ALL || app.gamPha == KEY_DIR_MAX)
      {
        if (!app.btl_result_flg && app.btl_jump != 1 && !app.btl_end_flg && !app.btl_start_mov)
          this.ply_stat_one_draw_sub(app, 874 + this.disp_size_ofs, KEY_DIR_20, 1);
      }
      // When the KEY_DIR_4 bit comes with bit 2, bit 8 is removed from flg and still added to
      // drawn. The message-window block further down then skips its drawing, yet bit 8 is still
      // reported back as handled.
      if ((flg & KEY_DIR_4) != 0)
      {
        // -9 is the complement of 8, so this clears bit 8 and leaves every other bit unchanged.
        flg &= -9;
        drawn |= 8;
      }
      drawn |= 2;
    }
    if ((flg & SYS_KEY_BUTTON_MOVE_END) != 0)
    {
      // The message codes are set up here, before any of the blocks below draw the message.
      this.scr_msg_code_set(app);
      // Only the low seven bits of efe_draw_flg pick the effect type. For the listed types, bit 8
      // is dropped unless mov_next_flg is set. This hides the message window for that call unless
      // scr_msg_win_put_flg forces it.
      if ((app.efe_draw_flg & (int) sbyte.MaxValue) == 2 || (app.efe_draw_flg & (int) sbyte.MaxValue) == 3 || (app.efe_draw_flg & (int) sbyte.MaxValue) == 1 || (app.efe_draw_flg & (int) sbyte.MaxValue) == 14 || (app.efe_draw_flg & (int) sbyte.MaxValue) == KEY_DIR_1 || (app.efe_draw_flg & (int) sbyte.MaxValue) == KEY_DIR_4 || (app.efe_draw_flg & (int) sbyte.MaxValue) == KEY_DIR_3)
      {
        if (!app.mov_next_flg)
          flg &= -9;
      }
      drawn |= SYS_KEY_BUTTON_MOVE_END;
    }
    // A nonzero scr_flg[KEY_DIR_MAX] turns on a full-screen tint, and only in the two phases
    // checked next. The value minus one becomes the blend mode, and it is set back to 0 after the
    // fill.
    if ((int) app.scr_flg[KEY_DIR_MAX] != 0)
    {
      if (app.gamPha == KEY_DIR_1 || app.gamPha == KEY_DIR_28)
      {
        this.shared_data.alpha_mode = (sbyte) ((int) app.scr_flg[KEY_DIR_MAX] - 1);
        // The tint color comes from sint_get on scr_hensu at 262.
        int fillColor = this.sint_get(app, app.scr_hensu, 262);
        // The color keeps three bytes of fillColor. The fourth byte is
        // scr_flg[USER_KEY_BUTTON_MAX], read as a percentage and scaled to 0–255. For example, 50
        // gives 50*255/100 = 127, and 100 gives 255.
        this.fillRectRGB(0, 0, 960, 640, fillColor & (int) byte.MaxValue | (fillColor >> 8 & (int) byte.MaxValue) << 8 | (fillColor >> KEY_DIR_4 & (int) byte.MaxValue) << KEY_DIR_4 | ((int) app.scr_flg[USER_KEY_BUTTON_MAX] * (int) byte.MaxValue / 100 & (int) byte.MaxValue) << KEY_DIR_12, 0, 1);
        // data_FlgHalfDrawAlphaWait is the number of frames left in a fade of the tint percentage.
        // It drops by one per call until it reaches 0.
        if (app.data_FlgHalfDrawAlphaWait > 0)
        {
          // On the last frame the percentage jumps exactly to data_FlgHalfDrawAlphaObj. This
          // removes any rounding left by the stepping. A target of 0 also turns the tint off
          // entirely.
          if (app.data_FlgHalfDrawAlphaWait == 1)
          {
            app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte) app.data_FlgHalfDrawAlphaObj;
            if ((int) app.scr_flg[USER_KEY_BUTTON_MAX] == 0)
              app.scr_flg[KEY_DIR_MAX] = (sbyte) 0;
          }
          else
          {
            // The fade steps in fixed point, with 4096 units per percent. For example, an add of
            // 20480 raises the percentage by 5 each frame, and a work value of 204800 shows as 50.
            app.data_FlgHalfDrawAlphaWork += app.data_FlgHalfDrawAlphaAdd;
            app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte) (app.data_FlgHalfDrawAlphaWork / 4096f);
          }
          --app.data_FlgHalfDrawAlphaWait;
        }
        this.shared_data.alpha_mode = (sbyte) 0;
        // i3d_flush is called after the fill and after alpha_mode has been set back to 0.
        this.i3d_flush(app);
      }
    }
    // scr_flg[59] set to 2 or 4 covers the whole 960 by 640 area with a solid fill: color 0 for 2
    // and 16777215 for 4. This happens only in the two phases checked below, and only while no
    // menu is open (mnuFlg is 0).
    if ((int) app.scr_flg[59] == 2 || (int) app.scr_flg[59] == 4)
    {
      if (app.gamPha == KEY_DIR_1 || app.gamPha == KEY_DIR_28)
      {
        if (app.mnuFlg == 0)
        {
          if ((int) app.scr_flg[59] == 2)
            this.__setColor(app, 0);
          else
            this.__setColor(app, 16777215);
          this._fillRect(0, 0, 960, 640);
        }
      }
    }
    if ((flg & 67108864) != 0)
    {
      // -1065 is the complement of 1064 = 1024 + 32 + 8. Bits 1024, 32 and 8 are cleared before
      // the flags are passed to kakin_menu_draw. The later blocks for those bits are then skipped
      // in this call.
      flg &= -1065;
      this.kakin_menu_draw(app, flg);
      drawn |= 67108864;
    }
    // The main menu is drawn only while kakin_shop_flg is 0. Its bit is reported only when the
    // KEY_DIR_4 bit is absent; otherwise the menu_exec block below reports KEY_DIR_4 instead.
    if ((flg & KEY_DIR_20) != 0 && app.kakin_shop_flg == 0)
    {
      this.menu_main_draw(app, 0, flg);
      if ((flg & KEY_DIR_4) == 0)
        drawn |= KEY_DIR_20;
    }
    if ((flg & KEY_DIR_4) != 0)
    {
      this.menu_exec(app, 1);
      drawn |= KEY_DIR_4;
    }
    // 8320 is 8192 + 128. Either bit opens the "use on whom" dialog, unless another dialog is
    // already shown (dialog_disp_flg is nonzero).
    if ((flg & 8320) != 0 && app.dialog_disp_flg == 0)
    {
      this.window_draw3(app, 80, 160, 800, 240, 8);
      string str1;
      // With bit 8192 the dialog names a skill taken from have_item_list at itemIdx. Otherwise it
      // names an item.
      if ((flg & 8192) != 0)
      {
        if (japan)
          str1 = $"{this.skill_name_tbl[(int) app.have_item_list[app.itemIdx]]}を";
        else
          str1 = $"{this.e_skill_name_tbl[(int) app.have_item_list[app.itemIdx]]}";
      }
      else
      {
        int itemNo;
        // When mnuFlg has bit 128 set, the item comes from use_item_num instead of the list under
        // the cursor.
        if ((app.mnuFlg & 128 /*0x80*/) == 0)
          itemNo = (int) app.have_item_list[app.itemIdx];
        else
          itemNo = (int) app.use_item_num;
        if (japan)
          str1 = $"{item_nam_tbl[itemNo]}を";
        else
          str1 = $"{e_item_nam_tbl[itemNo]}";
      }
      this.__setColor(app, 16777215);
      // While use_item_wait_cnt is nonzero, the dialog shows a notice instead of the target
      // prompt. It says the item ran out when item_use_mode is 1 or 2, and that MP ran out in
      // every other mode.
      if (app.use_item_wait_cnt != 0)
      {
        if (app.item_use_mode == 1 || app.item_use_mode == 2)
        {
          string str2;
          if (japan)
            str2 = $"{item_nam_tbl[(int) app.use_item_num]}を使い切りました｡";
          else
            str2 = $"{e_item_nam_tbl[(int) app.use_item_num]} is all used up.";
          this.drawStringCenter(str2, 480, 276);
        }
        else if (japan)
          this.drawStringCenter("ＭＰが足りなくなりました｡", 480, 276);
        else
          this.drawStringCenter("Not enough MP.", 480, 276);
        // The pattern index 328 + sysTim/4%5 cycles through five values, changing every four
        // ticks. For example, sysTim 14 gives 3 and sysTim 20 gives 0, so the marker bobs in a
        // loop.
        this.draw_ptn(app, 196, 790, 328 + app.sysTim / 4 % 5);
        // The notice registers one key area over the whole screen under KEY_DIR_1, so a touch
        // anywhere dismisses it.
        this.sys_key_req(KEY_DIR_1, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
      }
      else if (japan)
      {
        // Without a pending notice, the first line names the item or skill and the second asks for
        // the target.
        this.drawStringCenter(str1, 480, 246);
        this.drawStringCenter("誰に使いますか？", 480, 276);
      }
      else
      {
        this.drawStringCenter(str1, 480, 246);
        this.drawStringCenter("Use on?", 480, 276);
      }
      drawn |= 8320;
    }
    // Bit 2048 draws the battle result screen. This includes the header totals and one panel per
    // party member, with extra layers chosen by the bits of result_phase.
    if ((flg & 2048 /*0x0800*/) != 0)
    {
      // skillSlotTbl gives the scr_hensu base of each character's two skill slots, at base +
      // chrNo*3. skillMaxTbl gives the base of the matching per-character cap, at base + chrNo.
      int[] skillSlotTbl = new int[2]{ 873, 874 };
      int[] skillMaxTbl = new int[2]{ 450, 458 };
      // slotOrder collects which of the two slots hold a skill, in slot order. It is refilled for
      // each character before being read.
      int[] slotOrder = new int[2]{ 0, 1 };
      // -33 is the complement of 32, so outside phase KEY_DIR_ASTER bit 32 of sys_window_flg is
      // cleared. In every other phase, KEY_DIR_20 is set instead.
      if (app.gamPha != KEY_DIR_ASTER)
        this.shared_data.sys_window_flg |= KEY_DIR_20;
      else
        this.shared_data.sys_window_flg &= -33;
      // One key area covers the whole screen under KEY_DIR_0, so a touch anywhere advances the
      // result screen.
      this.sys_key_req(KEY_DIR_0, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
      this.window_draw3(app, 0, -this.screen_ofy, 960 /*0x03C0*/, 72, 128 /*0x80*/);
      // Panels are stacked 108 pixels apart, starting at y 90. For example, ply 2 starts at y 306.
      for (int ply = 0; ply < app.btl_ply_max; ++ply)
        this.window_draw3(app, 10, 90 + ply * 108, 940, 106, 128 /*0x80*/);
      this.set_font_type2(KEY_DIR_24);
      this.__setColor(app, 16777215);
      this.setHutiColor(app, 0);
      this.drawString_sub(app, "Result", KEY_DIR_24, -this.screen_ofy + 4, 4);
      this.draw_ptn(app, 68, 198, -this.screen_ofy + 6);
      // Each total is drawn twice: the base amount on the top line, and the bonus below it with
      // number style 3. The btl_get_exp pair is the first.
      this.draw_kazu_img_sub(app, app.btl_get_exp, 1, 369, -this.screen_ofy + 8, 60, 60, 0, 1, KEY_DIR_4);
      this.draw_kazu_img_sub(app, app.btl_get_exp_bonus, 1, 369, -this.screen_ofy + KEY_DIR_28 - 2, 60, 60, 3, 1, KEY_DIR_4);
      this.draw_ptn_sub(app, KEY_DIR_MOVE, 241, -this.screen_ofy + KEY_DIR_28, 60, 60, 0);
      this.draw_ptn(app, 77, 404, -this.screen_ofy + 6);
      this.draw_kazu_img_sub(app, (int) app.btl_get_skill_point, 1, 486, -this.screen_ofy + 8, 60, 60, 0, 1, KEY_DIR_4);
      this.draw_kazu_img_sub(app, app.btl_get_skill_point_bonus, 1, 486, -this.screen_ofy + KEY_DIR_28 - 2, 60, 60, 3, 1, KEY_DIR_4);
      this.draw_ptn_sub(app, KEY_DIR_MOVE, 417, -this.screen_ofy + KEY_DIR_28, 60, 60, 0);
      this.draw_ptn(app, 78, 562, -this.screen_ofy + 6);
      this.draw_kazu_img_sub(app, (int) app.btl_get_gold, 1, 761, -this.screen_ofy + 8, 60, 60, 0, 1, KEY_DIR_4);
      this.draw_kazu_img_sub(app, (int) app.btl_get_gold_bonus, 1, 761, -this.screen_ofy + KEY_DIR_28 - 2, 60, 60, 3, 1, KEY_DIR_4);
      this.draw_ptn_sub(app, KEY_DIR_MOVE, 633, -this.screen_ofy + KEY_DIR_28, 60, 60, 0);
      this.draw_ptn(app, 79, 805, -this.screen_ofy + 6);
      this.draw_ptn(app, 81, 874, -this.screen_ofy + KEY_DIR_26);
      this.draw_kazu_img_sub(app, app.skl_combo_draw_num_max, 1, 842, -this.screen_ofy + KEY_DIR_26, 60, 60, 0, 1, KEY_DIR_4);
      // This loop draws each member's panel: portrait, name, level, HP and SP gauges, the value
      // kept at 746 + chrNo*2, and up to two skill rows.
      for (int ply = 0; ply < app.btl_ply_max; ++ply)
      {
        // Members with flag 524288 set in btl_chr_flg get an empty window and no panel contents.
        if ((app.btl_chr_flg[ply] & 524288) != 0)
          continue;
        // scr_hensu[269 + ply] maps the party position to a character number. All the
        // per-character tables below are indexed by that number, not by ply.
        short hensuChr = app.scr_hensu[269 + ply];
        int chrNo = hensuChr;
        int bupChrNo = hensuChr;
        int baseX = 10;
        int baseY = 90 + ply * 108 /*0x6C*/;
        this.draw_ptn(app, this.menu_bup_start_tbl[bupChrNo] + 2, baseX + 6, baseY + 6);
        this.set_font_type2(KEY_DIR_12);
        this.__setColor(app, 16777215);
        this.setHutiColor(app, 0);
        this.drawString_sub(app, this.get_chr_name(app, chrNo), baseX + 170, baseY + 10, 4);
        this.draw_ptn(app, 134, baseX + 244, baseY + KEY_SENSOR_INIT);
        // The level is kept zero-based at scr_hensu[738 + chrNo], so 1 is added for display.
        this.draw_kazu_img_sub(app, (int) app.scr_hensu[738 + chrNo] + 1, 1, baseX + 296 + KEY_DIR_3, baseY + 58, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0, 1, KEY_DIR_3);
        this.stat_gage_draw2(app, (int) app.btl_chr_hp[ply], (int) app.btl_chr_hp_max[ply], baseX + 360, baseY + KEY_DIR_23, 0);
        this.stat_gage_draw2(app, (int) app.btl_chr_sp[ply], (int) app.btl_chr_sp_max[ply], baseX + 510, baseY + KEY_DIR_23, 1);
        this.draw_ptn(app, 135, baseX + 306, baseY + KEY_DIR_4);
        this.draw_ptn(app, 136, baseX + 453, baseY + KEY_DIR_4);
        int numColor = 0;
        // HP numbers use style 4 at 0 HP or below, and style 1 when HP is below a fifth of the
        // maximum. For example, with a maximum of 500, HP 99 gives style 1 and HP 100 gives style
        // 0.
        if (app.btl_chr_hp[ply] <= 0)
          numColor = 4;
        else if (app.btl_chr_hp_max[ply] / 5 > app.btl_chr_hp[ply])
          numColor = 1;
        this.draw_kazu_img_sub(app, (int) app.btl_chr_hp[ply], 1, baseX + 376 + KEY_DIR_SC_DN, baseY + KEY_DIR_4, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, numColor, 1, KEY_DIR_3);
        // SP keeps style 4 for a fallen member but never the low-HP style 1.
        if (numColor != 4)
          numColor = 0;
        this.draw_kazu_img_sub(app, (int) app.btl_chr_sp[ply], 1, baseX + 537 + KEY_DIR_23, baseY + KEY_DIR_4, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, numColor, 1, KEY_DIR_3);
        this.draw_ptn(app, 138, baseX + 360, baseY + 62);
        // Below level value 98 the value read by sint_get at 746 + chrNo*2 is drawn. At 98 or
        // more, minus_draw_sub is drawn in its place.
        if ((int) app.scr_hensu[738 + chrNo] < 98)
          this.draw_kazu_img_sub(app, this.sint_get(app, app.scr_hensu, 746 + chrNo * 2), 1, baseX + 456 + 105, baseY + 66, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, numColor, 1, KEY_DIR_3);
        else
          this.minus_draw_sub(app, baseX + 456 + 105, baseY + 66, 8, 0, 1, KEY_DIR_28, KEY_DIR_3);
        this.draw_ptn(app, 143, baseX + 596, baseY + 6);
        int digits = KEY_DIR_3;
        int colOfs = 0;
        int rowOfs = 0;
        int slotCnt = 0;
        // Only filled slots, those not equal to -1, are recorded. A character with just slot 1
        // filled ends up with slotOrder[0] = 1.
        if ((int) app.scr_hensu[873 + chrNo * 3] != -1)
          slotOrder[slotCnt++] = 0;
        if ((int) app.scr_hensu[874 + chrNo * 3] != -1)
          slotOrder[slotCnt++] = 1;
        // Empty slots are skipped without advancing rowOfs, so filled slots always stack from the
        // top row downward, KEY_DIR_20 pixels apart.
        for (int slot = 0; slot < 2; ++slot)
        {
          int skillType = (int) app.scr_hensu[skillSlotTbl[slot] + chrNo * 3];
          if (skillType != -1)
          {
            this.draw_ptn_sub(app, 208, baseX + 634 - 3 + colOfs, baseY + KEY_DIR_24 + 3 + rowOfs, 80, 80, 0);
            this.draw_ptn_sub(app, 160 + skillType, baseX + 596 + colOfs, baseY + KEY_DIR_24 + rowOfs, 80, 80, 0);
            this.draw_ptn_sub(app, 138, baseX + 634 + 140 + colOfs, baseY + KEY_DIR_24 + 3 + rowOfs, 80, 80, 0);
            int skillColor = 0;
            // A skill level of 98 or more takes the else branch. That branch shows minus_draw_sub
            // instead of a remaining amount.
            if ((int) app.scr_hensu[896 + chrNo + skillType * 8] < 98)
            {
              int lvupCnt = (int) app.lvup_cnt[slot][ply];
              // Pending level-ups are counted only while result_phase bit 1 is set. Otherwise the
              // stored level is used as it is.
              if ((app.result_phase & 1) == 0)
                lvupCnt = 0;
              // The row turns style 4 when the stored level plus pending level-ups plus one
              // reaches the cap at skillMaxTbl[slot] + chrNo, or when the member has 0 HP. For
              // example, a level of 5 with 2 pending against a cap of 8 meets 5 + 2 + 1 = 8.
              if ((int) app.scr_hensu[skillMaxTbl[slot] + chrNo] <= (int) app.scr_hensu[896 + chrNo + skillType * 8] + lvupCnt + 1 || app.btl_chr_hp[ply] <= 0)
                skillColor = 4;
              this.draw_kazu_img_sub(app, (int) app.scr_hensu[896 + chrNo + skillType * 8] + 1, 1, baseX + 736 + colOfs, baseY + KEY_DIR_28 + rowOfs, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, skillColor, 1, digits);
              // The remaining amount is the ply_next_skill_lv entry at the level plus pending
              // level-ups, minus the stored value at 426 + chrNo + skillType*8. For example, entry
              // 120 minus 85 shows 35.
              this.draw_kazu_img_sub(app, this.ply_next_skill_lv[(int) app.scr_hensu[896 + chrNo + skillType * 8] + lvupCnt] - (int) app.scr_hensu[426 + chrNo + skillType * 8], 1, baseX + 866 + 80 - digits * 4 + colOfs, baseY + KEY_DIR_28 + rowOfs, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, skillColor, 1, digits);
            }
            else
            {
              if (app.btl_chr_hp[ply] <= 0)
                skillColor = 4;
              this.draw_kazu_img_sub(app, (int) app.scr_hensu[896 + chrNo + skillType * 8] + 1, 1, baseX + 736 + colOfs, baseY + KEY_DIR_28 + rowOfs, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, skillColor, 1, digits);
              this.minus_draw_sub(app, baseX + 866 + 80 - digits * 4 + colOfs, baseY + KEY_DIR_MENU + rowOfs + 5 - 11, 3, skillColor, 1, KEY_DIR_28, digits);
            }
            rowOfs += KEY_DIR_20;
          }
        }
        this.set_font_type2(KEY_DIR_12);
        // The SYS_KEY_BUTTON_MOVE_END flag, set at the end of the slide-in below, keeps a
        // learned-skill banner on this panel. btl_get_skill entries are one-based into the name
        // tables, which is why 1 is subtracted.
        if ((app.btl_chr_flg[ply] & SYS_KEY_BUTTON_MOVE_END) != 0)
        {
          // Once the slide counter reaches 8, the banner names the skill at the current index.
          // Before that, it names the previous one, and only when the index is not 0.
          if ((int) app.lvup_ani[0][ply] >= 8)
          {
            string str = !japan ? $"Learned {this.e_skill_name_tbl[(int) app.btl_get_skill[ply][(int) app.get_skill_tbl_idx[ply]] - 1]}!" : $"{this.skill_name_tbl[(int) app.btl_get_skill[ply][(int) app.get_skill_tbl_idx[ply]] - 1]}を習得！";
            this.__setColor(app, (int) byte.MaxValue);
            this._fillRect(baseX + 384, baseY + KEY_DIR_ANA_ALL2, 518, KEY_DIR_ANA_ALL);
            this.window_draw3(app, baseX + 384, baseY + KEY_DIR_ANA_ALL2, 518, KEY_DIR_ANA_ALL, 128 /*0x80*/);
            this.__setColor(app, 16776960 /*0xFFFF00*/);
            this.drawString_sub(app, str, baseX + 389 + 254, baseY + KEY_DIR_ANA_ALL2 + KEY_DIR_1, 1);
          }
          else if ((int) app.get_skill_tbl_idx[ply] - 1 != -1)
          {
            string str = !japan ? $"Learned {this.e_skill_name_tbl[(int) app.btl_get_skill[ply][(int) app.get_skill_tbl_idx[ply] - 1] - 1]}!" : $"{this.skill_name_tbl[(int) app.btl_get_skill[ply][(int) app.get_skill_tbl_idx[ply] - 1] - 1]}を習得！";
            this.__setColor(app, (int) byte.MaxValue);
            this._fillRect(baseX + 384, baseY + KEY_DIR_ANA_ALL2, 518, KEY_DIR_ANA_ALL);
            this.window_draw3(app, baseX + 384, baseY + KEY_DIR_ANA_ALL2, 518, KEY_DIR_ANA_ALL, 128 /*0x80*/);
            this.__setColor(app, 16776960 /*0xFFFF00*/);
            this.drawString_sub(app, str, baseX + 389 + 254, baseY + KEY_DIR_ANA_ALL2 + KEY_DIR_1, 1);
          }
        }
        // While result_phase bit 1 is clear, each pending character level-up plays as a marker
        // rising 4 pixels per frame. For example, at frame 5 it sits 20 pixels above its start.
        if ((app.result_phase & 1) == 0 && (int) app.lvup_cnt[0][ply] > 0)
        {
          ++app.lvup_ani[0][ply];
          // After the ninth frame, one level-up is taken from lvup_cnt[0] and the animation
          // restarts. The stored level also goes up, lvup_dat_set recalculates the stats, and HP
          // and SP are refilled to the new maximums read from scr_hensu.
          if ((int) app.lvup_ani[0][ply] > 8)
          {
            --app.lvup_cnt[0][ply];
            app.lvup_ani[0][ply] = (sbyte) 0;
            app.btl_chr_flg[ply] |= USER_KEY_BUTTON_MAX;
            ++app.scr_hensu[738 + chrNo];
            this.lvup_dat_set(app, chrNo, 1);
            // The current, maximum and written values are all set from the same stored value, so
            // the gauges show full straight away.
            app.btl_chr_hp[ply] = app.btl_chr_hp_max[ply] = app.btl_chr_hp_write[ply] = (int) app.scr_hensu[394 + chrNo];
            app.btl_chr_sp[ply] = app.btl_chr_sp_max[ply] = app.btl_chr_sp_write[ply] = (int) app.scr_hensu[410 + chrNo];
          }
          else
            this.draw_ptn_sub(app, 287, baseX + 296 + KEY_DIR_3, baseY + 58 - (int) app.lvup_ani[0][ply] * 4, 100, 100, 0);
        }
      }
      // The text queued for all the panels is flushed before the phase-dependent overlays are
      // drawn.
      this.str_canvas_flush();
      // With result_phase bit 1, skill-slot level-ups play for members with HP above 0. Slot 0
      // runs only while slots 1 and 2 are idle, and slot 1 only while slots 0 and 2 are idle, so
      // at most one animation runs per member.
      if ((app.result_phase & 1) != 0)
      {
        this.set_font_type2(KEY_DIR_12);
        for (int ply = 0; ply < app.btl_ply_max; ++ply)
        {
          if ((int) app.btl_chr_hp[ply] > 0)
          {
            int chrNo = (int) app.scr_hensu[269 + ply];
            int baseX = 10;
            int baseY = 90 + ply * 108 /*0x6C*/;
            int slotCnt = 0;
            if ((int) app.scr_hensu[873 + chrNo * 3] != -1)
              slotOrder[slotCnt++] = 0;
            if ((int) app.scr_hensu[874 + chrNo * 3] != -1)
              slotOrder[slotCnt++] = 1;
            if ((int) app.lvup_cnt[0][ply] > 0 && (int) app.lvup_ani[1][ply] == 0 && (int) app.lvup_ani[2][ply] == 0)
            {
              this.__setColor(app, 16776960 /*0xFFFF00*/);
              ++app.lvup_ani[0][ply];
              if ((int) app.lvup_ani[0][ply] > 8)
              {
                // The first filled slot, slotOrder[0], receives the level from lvup_cnt[0]. The
                // second, slotOrder[1], receives the one from lvup_cnt[1].
                int skillType = (int) app.scr_hensu[skillSlotTbl[slotOrder[0]] + chrNo * 3];
                --app.lvup_cnt[0][ply];
                app.lvup_ani[0][ply] = (sbyte) 0;
                app.btl_chr_flg[ply] |= 128 /*0x80*/;
                // The stored skill level rises by one, and magic_master_chk is then called for
                // that skill type.
                app.scr_hensu[896 + chrNo + skillType * 8] += 1;
                this.magic_master_chk(app, ply, skillType);
              }
              else
                this.draw_ptn_sub(app, 288, baseX + 736, baseY + KEY_DIR_21 - (int) app.lvup_ani[0][ply] * 4, 100, 100, 0);
            }
            else if ((int) app.lvup_cnt[1][ply] > 0 && (int) app.lvup_ani[0][ply] == 0 && (int) app.lvup_ani[2][ply] == 0)
            {
              this.__setColor(app, 16776960 /*0xFFFF00*/);
              ++app.lvup_ani[1][ply];
              if ((int) app.lvup_ani[1][ply] > 8)
              {
                int skillType = (int) app.scr_hensu[skillSlotTbl[slotOrder[1]] + chrNo * 3];
                --app.lvup_cnt[1][ply];
                app.lvup_ani[1][ply] = (sbyte) 0;
                app.btl_chr_flg[ply] |= SYS_KEY_BUTTON_ON;
                app.scr_hensu[896 + chrNo + skillType * 8] += 1;
                this.magic_master_chk(app, ply, skillType);
              }
              else
                this.draw_ptn_sub(app, 288, baseX + 736, baseY + KEY_DIR_21 + KEY_DIR_20 - (int) app.lvup_ani[1][ply] * 4, 100, 100, 0);
            }
          }
        }
      }
      // With result_phase bit 4, a banner for the skill at get_skill_tbl_idx slides down 6 pixels
      // per frame, clipped to the member's panel. It stops once the index reaches
      // now_get_skill_max.
      if ((app.result_phase & 4) != 0)
      {
        this.set_font_type2(KEY_DIR_12);
        for (int ply = 0; ply < app.btl_ply_max; ++ply)
        {
          if ((int) app.btl_chr_hp[ply] > 0 && (int) app.get_skill_tbl_idx[ply] < this.now_get_skill_max(app, ply))
          {
            int baseX = 10;
            int baseY = 90 + ply * 108 /*0x6C*/;
            this.setClipPush();
            this.setClip(baseX, baseY, 940, 106);
            // Only entries other than -1 are drawn, and only while the slide is still running.
            if ((int) app.btl_get_skill[ply][(int) app.get_skill_tbl_idx[ply]] != -1 && (int) app.lvup_ani[0][ply] < 8)
            {
              string str = !japan ? $"Learned {this.e_skill_name_tbl[(int) app.btl_get_skill[ply][(int) app.get_skill_tbl_idx[ply]] - 1]}!" : $"{this.skill_name_tbl[(int) app.btl_get_skill[ply][(int) app.get_skill_tbl_idx[ply]] - 1]}を習得！";
              this.__setColor(app, (int) byte.MaxValue);
              this._fillRect(baseX + 384, baseY + KEY_DIR_ANA_ALL2 - KEY_DIR_SHARP + (int) app.lvup_ani[0][ply] * 6, 518, KEY_DIR_ANA_ALL);
              this.window_draw3(app, baseX + 384, baseY + KEY_DIR_ANA_ALL2 - KEY_DIR_SHARP + (int) app.lvup_ani[0][ply] * 6, 518, KEY_DIR_ANA_ALL, 128 /*0x80*/);
              this.__setColor(app, 16776960 /*0xFFFF00*/);
              this.drawString_sub(app, str, baseX + 389 + 254, baseY + KEY_DIR_ANA_ALL2 + KEY_DIR_1 - KEY_DIR_SHARP + (int) app.lvup_ani[0][ply] * 6, 1);
            }
            ++app.lvup_ani[0][ply];
            // The counter is held at 8. The first frame it reaches exactly 8 also clears
            // lvup_ani[1] and sets the flag that the panel loop uses to keep the banner fixed.
            if (app.lvup_ani[0][ply] >= (sbyte) 8)
            {
              if ((int) app.lvup_ani[0][ply] == 8)
              {
                app.lvup_ani[1][ply] = (sbyte) 0;
                app.btl_chr_flg[ply] |= SYS_KEY_BUTTON_MOVE_END;
              }
              app.lvup_ani[0][ply] = (sbyte) 8;
            }
            this.setClipPop();
          }
        }
      }
      // The gained-items window opens only when there are items and no battle effect is running.
      // That means battle_efe_idx is -1 or its effect slot holds -1.
      if ((app.result_phase & 2) != 0 && (int) app.get_item_cnt > 0)
      {
        int itemRows = 0;
        int itemOfsY = 0;
        if ((int) app.battle_efe_idx == -1 || (int) this.shared_data.efe_buff_data_efe_no[(int) app.battle_efe_idx] == -1)
        {
          // Long lists move the window up: by 120 pixels for more than 7 items, and by 40 for 6 or
          // 7.
          if ((int) app.get_item_cnt > 7)
            itemOfsY = -120;
          else if ((int) app.get_item_cnt > 5)
            itemOfsY = -40;
          // btlaniTime counts from 1 to 4 as the window opens. The height grows by a quarter of
          // its full size each step. For example, at step 2 the window is two quarters short of
          // full.
          if (app.btlaniTime != 0)
          {
            itemRows = this.get_item_draw_height(app) - 1;
            int openStep = (KEY_DIR_ANA_ALL + itemRows * KEY_DIR_24) / 4;
            this.window_draw3(app, 80, 236 + itemOfsY, 800, KEY_DIR_ANA_ALL + itemRows * KEY_DIR_24 - openStep * (4 - app.btlaniTime) + 3, 128 /*0x80*/);
            this.set_font_type2(KEY_DIR_24);
            this.__setColor(app, 16776960 /*0xFFFF00*/);
            if (japan)
              this.drawStringCenter("獲得アイテム", 480, 240 + itemOfsY);
            else
              this.drawStringCenter("Got Items", 480, 240 + itemOfsY);
          }
          // The item lines are drawn only once the window is fully open.
          if (app.btlaniTime == 4)
          {
            int line = 0;
            this.set_font_type2(KEY_DIR_12);
            this.__setColor(app, 16777215);
            // Repeated items are combined into one line with their count, drawn at the first
            // occurrence. For example, getItem [5, 7, 5] gives "5 x2" and "7 x1" on two lines, and
            // the third entry is skipped.
            for (int item = 0; item < (int) app.get_item_cnt; ++item)
            {
              int sameCnt = 0;
              // sameCnt counts every entry equal to this one, including the entry itself, so it is
              // never less than 1.
              for (int other = 0; other < (int) app.get_item_cnt; ++other)
              {
                if ((int) app.getItem[item] == (int) app.getItem[other])
                  ++sameCnt;
              }
              string str = !japan ? $"{e_item_nam_tbl[(int) app.getItem[item]]}　x{sameCnt}" : $"{item_nam_tbl[(int) app.getItem[item]]}　x{sameCnt}";
              if (sameCnt == 1)
              {
                this.drawStringCenter(str, 480, 290 + (line << 5) + itemOfsY);
                ++line;
              }
              else
              {
                int prev = -1;
                if (item != 0)
                {
                  // The loop walks backward until it finds an earlier copy. If it finds none, prev
                  // ends at -1 and this entry is the first.
                  for (prev = item - 1; prev >= 0 && (int) app.getItem[item] != (int) app.getItem[prev]; --prev)
                    ;
                }
                if (prev < 0)
                {
                  this.drawStringCenter(str, 480, 294 + (line << 5) + itemOfsY);
                  ++line;
                }
              }
            }
          }
          // btlaniTime is advanced and held at 4 after the drawing, so the window opens over four
          // calls and then stays open.
          ++app.btlaniTime;
          if (app.btlaniTime > 4)
            app.btlaniTime = 4;
        }
      }
      // With result_phase bit 8, one line is shown for each member whose character number (low
      // five bits) has its bit set in rune_lvup_chr. This also happens only while no battle effect
      // is running.
      if ((app.result_phase & 8) != 0)
      {
        int lineOfs = 0;
        int runeCnt = 0;
        if ((int) app.battle_efe_idx == -1 || (int) this.shared_data.efe_buff_data_efe_no[(int) app.battle_efe_idx] == -1)
        {
          for (int ply = 0; ply < app.btl_ply_max; ++ply)
          {
            if (((int) app.rune_lvup_chr & 1 << ((int) app.scr_hensu[269 + ply] & 31 /*0x1F*/)) != 0)
              ++runeCnt;
          }
          // The window shrinks by fixed steps for each count below 5, and lineOfs moves the lines
          // to fit. For example, with one member lineOfs is 0, and with three it is 2*KEY_DIR_4.
          lineOfs = (runeCnt - 1) * KEY_DIR_4;
          this.window_draw3(app, 80, 187 + (5 - runeCnt) * KEY_DIR_8, 800, 266 - (5 - runeCnt) * KEY_DIR_28, 128 /*0x80*/);
          this.__setColor(app, 16776960 /*0xFFFF00*/);
          int line = 0;
          for (int ply = 0; ply < app.btl_ply_max; ++ply)
          {
            if (((int) app.rune_lvup_chr & 1 << ((int) app.scr_hensu[269 + ply] & 31 /*0x1F*/)) != 0)
            {
              string str = !japan ? $"New slots available for {this.get_chr_name(app, (int) app.scr_hensu[269 + ply])}'s RUNE!" : $"{this.get_chr_name(app, (int) app.scr_hensu[269 + ply])}のRUNEの制限箇所が解放されました！";
              this.drawStringCenter(str, 480, 308 + line * KEY_DIR_20 - lineOfs);
              ++line;
            }
          }
          ++app.btlaniTime;
          if (app.btlaniTime > 4)
            app.btlaniTime = 4;
        }
      }
      // -16385 is the complement of 16384, so bit 16384 is cleared from flg for the rest of this
      // call.
      this.shared_data.draw_counter = 0;
      flg &= -16385;
      drawn |= 2048 /*0x0800*/;
    }
    // Bit 4 draws the status screen. It shows a backdrop, a title, the party status, and either
    // the item list or the skill list for the first actor in btl_act_que_tbl.
    if ((flg & 4) != 0)
    {
      this.str_canvas_flush();
      this.fillRectGradationRGB(-this.screen_ofx, KEY_DIR_ANA_ALL - this.screen_ofy, this.screen_width, 600 + this.screen_ofy * 2, (int) sbyte.MaxValue, 0, 70, 70, 0);
      this.menu_line_draw(app, KEY_DIR_ANA_ALL - this.screen_ofy, 100);
      this.draw_ptn(app, 232, -this.screen_ofx, KEY_DIR_14 - this.screen_ofy);
      this.setFont(0, KEY_DIR_22);
      this.__setColor(app, 16777215);
      // The title is centered on a point half its width to the right of x 102, so its left edge
      // stays at x 102.
      this.drawStringCenter(app.menu_title, -this.screen_ofx + 102 + this.get_str_width(app.menu_title) / 2, KEY_DIR_19 - this.screen_ofy);
      this.setFont(0, KEY_DIR_10);
      app.show_chr = (sbyte) app.btl_act_que_tbl[0];
      this.party_stat_draw(app, -1, -1, 2, 0, 0);
      if ((int) app.item_show_mode == 1)
        this.menu_item_draw(app);
      else
        this.chr_skill_draw(app, 1);
      drawn |= 4;
    }
    // Bit 4096 draws a shop. shop_mode picks both the currency and the title. For modes other than
    // 8, the title joins a verb from shop_mode with a target from scr_hensu[303]: target first in
    // Japanese, verb first in English.
    if ((flg & 4096 /*0x1000*/) != 0)
    {
      string[] jpVerbs = new string[6]
      {
        "購入",
        "売却",
        "強化",
        "生成",
        "交換",
        string.Empty
      };
      // Each row of target names is indexed by scr_hensu[303]. Rows with empty entries give a
      // title with only the verb.
      string[][] jpTargets = new string[5][]
      {
        new string[2]{ "道具の", "武具の" },
        new string[2]{ "所持品の", "所持品の" },
        new string[3]{ string.Empty, string.Empty, "リングの" },
        new string[3]{ string.Empty, string.Empty, "属性リングの" },
        new string[4]
        {
          string.Empty,
          string.Empty,
          string.Empty,
          "アイテムの"
        }
      };
      string[] enVerbs = new string[6]
      {
        "Buy",
        "Sell",
        "Reinforce",
        "Craft",
        "Exchange",
        string.Empty
      };
      string[][] enTargets = new string[5][]
      {
        new string[2]{ "Items", "Weapons" },
        new string[2]{ "Inventory", "Inventory" },
        new string[3]{ string.Empty, string.Empty, "Ring" },
        new string[3]
        {
          string.Empty,
          string.Empty,
          "Attribute Ring"
        },
        new string[4]
        {
          string.Empty,
          string.Empty,
          string.Empty,
          "Items"
        }
      };
      int pageMax = KEY_DIR_9;
      int stepNum = 0;
      string message = string.Empty;
      int dialogOfs = 0;
      int totalOfs = 0;
      int countOfs = 0;
      this.fillRectGradationRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, (int) sbyte.MaxValue, 0, 70, 70, 0);
      this.draw_ptn(app, 295, 420 + this.screen_ofx, 0 - this.screen_ofy);
      this.__setColor(app, 16777215);
      // Modes 0 and 1 show the gold value at 308, mode 4 shows the coins at scr_hensu[255], and
      // mode 8 shows the first value of kakin_hensu.
      if (app.shop_mode == (sbyte) 0 || app.shop_mode == (sbyte) 1)
      {
        this._drawString("GOLD", 876 + this.screen_ofx, 0 - this.screen_ofy + 10);
        this.draw_kazu_str(app, this.sint_get(app, app.scr_hensu, 308), 1, 856 + this.screen_ofx, 0 - this.screen_ofy + 10);
      }
      else if (app.shop_mode == (sbyte) 4)
      {
        if (japan)
        {
          this._drawString("コイン所持数", 670 + this.screen_ofx, 10);
          this.draw_kazu_str(app, (int) app.scr_hensu[255], 1, 940 + this.screen_ofx, 0 - this.screen_ofy + 10);
        }
        else
        {
          this._drawString("Current Coins", 670 + this.screen_ofx, 10);
          this.draw_kazu_str(app, (int) app.scr_hensu[255], 1, 940 + this.screen_ofx, 0 - this.screen_ofy + 10);
        }
      }
      else if (app.shop_mode == (sbyte) 8)
      {
        this._drawString("LCP", 910 + this.screen_ofx, 10 - this.screen_ofy);
        this.draw_kazu_str(app, this.sint_get(app, app.kakin_hensu, 0), 1, 895 + this.screen_ofx, 0 - this.screen_ofy + 10);
      }
      this.setFont(0, KEY_DIR_22);
      this.setHutiColor(app, 0);
      if (app.shop_mode == (sbyte) 8)
      {
        if (japan)
          this.drawString_sub(app, "特殊アイテムの購入", 100, 14 - this.screen_ofy, 4);
        else
          this.drawString_sub(app, "Purchase Special Items", 100, 14 - this.screen_ofy, 4);
      }
      else if (japan)
        this.drawString_sub(app, jpTargets[(int) app.shop_mode][(int) app.scr_hensu[303]] + jpVerbs[(int) app.shop_mode], 100, 14 - this.screen_ofy, 4);
      else
        this.drawString_sub(app, enVerbs[(int) app.shop_mode] + " " + enTargets[(int) app.shop_mode][(int) app.scr_hensu[303]], 100, 14 - this.screen_ofy, 4);
      this.setFont(0, KEY_DIR_10);
      this.__setColor(app, 6950912);
      // One page starts at menu_idx_start and holds at most pageMax cells. It stops early when the
      // list, of length mnuMax, runs out.
      int itemIdx = (int) app.menu_idx_start;
      int cell = 0;
      while (cell < pageMax && itemIdx < (int) app.mnuMax)
      {
        int cellX;
        // Cells form a grid 7 wide with a 110-pixel pitch. For example, cell 8 is column 1, row 1,
        // at (223, 198).
        int drawX = cellX = 113 + cell % 7 * 110;
        int cellY;
        int drawY = cellY = 88 + cell / 7 * 110;
        int icon;
        // In mode 8, entries from index 6 on take their icon from kakin_item_para column 5 instead
        // of the item's icon table.
        if ((int) app.shop_mode == 8 && itemIdx >= 6)
          icon = (int) this.kakin_item_para[itemIdx, 5];
        else
          icon = (int) this.item_icon_tbl[(int) app.shop_item_list[itemIdx]];
        int scale = 100;
        int alpha = 100;
        int keyWidth = 72;
        int keyHeight = 72;
        // The cell under the cursor is drawn at 130% and moved up and left by 11 pixels to stay
        // centered. Its touch area grows by KEY_DIR_10 in each direction.
        if (itemIdx == (int) app.menu_csr)
        {
          scale = 130;
          drawX -= 11;
          drawY -= 11;
          keyWidth += KEY_DIR_10;
          keyHeight += KEY_DIR_10;
          // The cursor icon pulses only while no dialog is open and sys_save[KEY_DIR_19] is set.
          if ((int) app.shop_sel_flg == 0 && (int) app.sys_save[KEY_DIR_19] != 0)
            alpha = this.icade_col_par_get();
        }
        // An item is dimmed when its price is negative. It is also dimmed when the running total
        // plus its price exceeds the currency of modes 0, 4 or 8, or when owned plus queued copies
        // reach 99. In mode 8 the limit is the matching have_item_list entry instead of 99.
        if ((int) app.shop_price_list[itemIdx] < 0 || (int) app.shop_mode == 0 && (this.sint_cmp(app, app.scr_hensu, 308, app.shop_all_price + (int) app.shop_price_list[itemIdx]) < 0 || this.get_have_item_num(app, app.shop_item_list[itemIdx], 0) + (int) app.shop_buy_num_list[itemIdx] >= 99) || (int) app.shop_mode == 4 && ((int) app.scr_hensu[255] - (app.shop_all_price + (int) app.shop_price_list[itemIdx]) < 0 || this.get_have_item_num(app, app.shop_item_list[itemIdx], 0) + (int) app.shop_buy_num_list[itemIdx] >= 99) || (int) app.shop_mode == 8 && (this.sint_get(app, app.kakin_hensu, 0) - (app.shop_all_price + (int) app.shop_price_list[itemIdx]) < 0 || this.get_have_item_num(app, app.shop_item_list[itemIdx], 0) + (int) app.shop_buy_num_list[itemIdx] >= (int) app.have_item_list[itemIdx]))
          alpha = KEY_DIR_ANA_ALL;
        // Icons below 196 come from one sheet and the rest from another, after 196 is subtracted.
        // Both sheets are 14 wide with a 73-pixel pitch. For example, icon 30 is taken from (146,
        // 146) and icon 200 from (292, 0).
        if (icon < 196)
        {
          this.SprReqSub(this.shared_data.all_img[KEY_DIR_22], drawX, drawY, icon % 14 * 73, icon / 14 * 73, 72, 72, 0, 0, scale, scale, 0, -1, 0, 100, alpha);
        }
        else
        {
          icon -= 196;
          this.SprReqSub(this.shared_data.all_img[8], drawX, drawY, icon % 14 * 73, icon / 14 * 73, 72, 72, 0, 0, scale, scale, 0, -1, 0, 100, alpha);
        }
        // Items numbered from KEY_DIR_ANA_ALL up to 263 also show the count kept at scr_flg[660 +
        // item].
        if ((int) app.shop_item_list[itemIdx] >= KEY_DIR_ANA_ALL && (int) app.shop_item_list[itemIdx] < 264)
        {
          this.draw_kazu(app, (int) app.scr_flg[660 + (int) app.shop_item_list[itemIdx]], 1, cellX + KEY_DIR_MAX - KEY_DIR_30, cellY + KEY_DIR_ANA_ALL);
          this.draw_ptn_sub(app, KEY_DIR_0, cellX + KEY_DIR_MAX - KEY_DIR_16, cellY + KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
        }
        this.draw_kazu(app, this.get_have_item_num(app, app.shop_item_list[itemIdx], 0), 1, cellX + KEY_DIR_MAX, cellY + KEY_DIR_ANA_ALL);
        // Cells accept touches only while no dialog is open. Each takes key KEY_DIR_0 plus its
        // cell number.
        if ((int) app.shop_sel_flg == 0)
          this.sys_key_req(KEY_DIR_0 + cell, drawX, drawY, keyWidth, keyHeight, 1, 2);
        // Modes 0, 1, 4 and 8 show a price under each cell, with a currency pattern for each mode.
        // A negative price shows minus_draw instead of a number.
        if ((int) app.shop_mode == 0 || (int) app.shop_mode == 1 || (int) app.shop_mode == 4 || (int) app.shop_mode == 8)
        {
          int pricePtn = 209;
          if ((int) app.shop_mode == 4)
            pricePtn = 224;
          else if ((int) app.shop_mode == 8)
            pricePtn = 223;
          this.draw_ptn(app, pricePtn, cellX - KEY_DIR_14, cellY + 77);
          if ((int) app.shop_price_list[itemIdx] >= 0)
            this.draw_kazu(app, (int) app.shop_price_list[itemIdx], 1, cellX + KEY_DIR_MAX, cellY + 79);
          else
            this.minus_draw(app, cellX + KEY_DIR_MAX, cellY + 79, 5, 0, 1);
        }
        ++cell;
        ++itemIdx;
      }
      // The scroll arrows and their keys appear only when the list is longer than one page.
      if ((int) app.mnuMax > pageMax)
      {
        int ptnWidth = this.get_ptn_width(app, 189);
        int ptnHeight = this.get_ptn_height(app, 189);
        this.draw_ptn(app, 189, 0 - this.disp_size_ofs, 197);
        this.sys_key_req(KEY_DIR_SC_UP, 0 - this.disp_size_ofs, 197, ptnWidth, ptnHeight, 1, 2);
        this.draw_ptn(app, 190, 874 + this.disp_size_ofs, 197);
        this.sys_key_req(KEY_DIR_SC_DN, 874 + this.disp_size_ofs, 197, ptnWidth, ptnHeight, 1, 2);
      }
      this.fillRectRGB(-this.screen_ofx, 422 + this.screen_ofy, this.screen_width, 80, int.MinValue, 0, 1);
      // With no entries, the "nothing to sell" text is shown whatever the mode. Mode 2 draws no
      // name or description.
      if ((int) app.mnuMax > 0)
      {
        if ((int) app.shop_mode != 2)
        {
          // In mode 8, an item that has reached its limit shows the name and a notice in place of
          // the description. For item numbers of 295 and above the notice is left out.
          if ((int) app.shop_mode == 8 && this.get_have_item_num(app, app.shop_item_list[(int) app.menu_csr], 0) >= (int) app.have_item_list[(int) app.menu_csr])
          {
            this.__setColor(app, 16776704);
            this.drawStringCenter(app.menu_one_page_data[(int) app.menu_csr], 480, 422 + this.screen_ofy);
            this.__setColor(app, 16711680 /*0xFF0000*/);
            if ((int) app.shop_item_list[(int) app.menu_csr] < 295)
            {
              if (japan)
              {
                this.drawStringCenter("所持限界数を超えるため購入する事が出来ません。", 480, 448 + this.screen_ofy);
                this.drawStringCenter("再度購入するには一定個数を売却または消費する必要があります。", 480, 472 + this.screen_ofy);
              }
              else
              {
                this.drawStringCenter("Cannot purchase due to inventory limit.", 480, 448 + this.screen_ofy);
                this.drawStringCenter("Purchase again after using or selling the items.", 480, 472 + this.screen_ofy);
              }
            }
          }
          else
          {
            this.__setColor(app, 16776704);
            this.drawStringCenter(app.menu_one_page_data[(int) app.menu_csr], 480, 422 + this.screen_ofy);
            this.__setColor(app, 16777215);
            if ((int) app.shop_item_list[(int) app.menu_csr] < 295)
            {
              // Each item has two description lines, at index item*2 and item*2+1.
              for (int descLine = 0; descLine < 2; ++descLine)
              {
                if (japan)
                  this._code_drawString2(app, item_setumei_tbl[((int) app.shop_item_list[(int) app.menu_csr] << 1) + descLine], 480, 448 + descLine * KEY_DIR_12 + this.screen_ofy, 0, 1);
                else
                  this._code_drawString2(app, e_item_setumei_tbl[((int) app.shop_item_list[(int) app.menu_csr] << 1) + descLine], 480, 448 + descLine * KEY_DIR_12 + this.screen_ofy, 0, 1);
              }
              this.__setColor(app, 16777215);
              this.setFont(0, KEY_DIR_10);
            }
          }
        }
        this.setFont(0, KEY_DIR_10);
      }
      else
      {
        this.__setColor(app, 16777215);
        if (japan)
          this.drawStringCenter("売却できる物がありません。", 480, 240);
        else
          this.drawStringCenter("Nothing to sell.", 480, 240);
      }
      this.setFont(0, KEY_DIR_10);
      if ((int) app.shop_sel_flg != 0)
      {
        // shop_sel_flg 9 asks to confirm crafting the selected item. 3 asks to confirm reinforcing
        // it, naming the item two entries further on as the result.
        if ((int) app.shop_sel_flg == 9 || (int) app.shop_sel_flg == 3)
        {
          this.window_draw3(app, 80, 160, 800, 240, 8);
          this.__setColor(app, 16777215);
          if (japan)
          {
            if ((int) app.shop_sel_flg == 9)
              message = $"{item_nam_tbl[(int) app.shop_item_list[(int) app.menu_csr]]}を生成しますか？";
            else
              message = $"{item_nam_tbl[(int) app.shop_item_list[(int) app.menu_csr] + 2]}に強化しますか？";
          }
          else
            message = (int) app.shop_sel_flg != 9 ? $"Reinforce {e_item_nam_tbl[(int) app.shop_item_list[(int) app.menu_csr] + 2]}?" : $"Craft a {e_item_nam_tbl[(int) app.shop_item_list[(int) app.menu_csr]]}?";
          this.drawStringCenter(message, 480, 188);
          for (int button = 0; button < 2; ++button)
          {
            int icon_no = 100;
            // selAsk marks the highlighted button. It pulses only when sys_save[KEY_DIR_19] is
            // set.
            if (button == (int) app.selAsk && (int) app.sys_save[KEY_DIR_19] != 0)
              icon_no = this.icade_col_par_get();
            this.draw_menu_icon_button(app, 198 + button, 280 + button * 300, 260, 100, KEY_DIR_0 + button, 100, icon_no, 0, 0, 0, 0);
          }
        }
        else if ((int) app.shop_sel_flg < 11)
        {
          this.window_draw3(app, 80, 140 - dialogOfs, 800, 280 + dialogOfs, 8);
          this.__setColor(app, 16777215);
          if (japan)
          {
            message = (int) app.shop_mode != 8 ? $"いくつ{jpVerbs[(int) app.shop_mode]}しますか？" : "いくつ購入しますか？";
          }
          else
          {
            message = (int) app.shop_mode != 8 ? $"{enVerbs[(int) app.shop_mode]} how many ?" : "Purchase how many?";
          }
          this.drawStringCenter(message, 480, 170 - dialogOfs);
          this.draw_kazu_img(app, (int) app.shop_buy_num_list[(int) app.menu_csr], 1, 480, 226 + countOfs, 0, 2);
          if (japan)
          {
            if ((int) app.shop_mode == 0 || (int) app.shop_mode == 1)
            {
              this._drawString("合計", 364, 338 + totalOfs);
              this._drawString("GOLD", 532, 338 + totalOfs);
            }
            else if ((int) app.shop_mode == 4)
            {
              this._drawString("合計", 364, 338 + totalOfs);
              this._drawString("コイン", 532, 338 + totalOfs);
            }
            else if ((int) app.shop_mode == 8)
            {
              this._drawString("合計", 364, 338 + totalOfs);
              this._drawString("LCP", 532, 338 + totalOfs);
            }
            this.draw_kazu_str(app, app.shop_all_price, 1, 508, 338 + totalOfs);
          }
          else
          {
            if ((int) app.shop_mode == 0 || (int) app.shop_mode == 1)
            {
              this._drawString("Total", 364, 338 + totalOfs);
              this._drawString("GOLD", 532, 338 + totalOfs);
            }
            else if ((int) app.shop_mode == 4)
            {
              this._drawString("Total", 364, 338 + totalOfs);
              this._drawString("Coin", 532, 338 + totalOfs);
            }
            else if ((int) app.shop_mode == 8)
            {
              this._drawString("Total", 364, 338 + totalOfs);
              this._drawString("LCP", 532, 338 + totalOfs);
            }
            this.draw_kazu_str(app, app.shop_all_price, 1, 508, 338 + totalOfs);
          }
          this.__setColor(app, 16777215);
          if ((int) app.shop_sel_flg < 11)
          {
            // The minus buttons are tried in the order −1 then −10. Mode 8 uses its own step from
            // kakin_item_para. A count at or below the step shows neither button. The −10 button
            // needs at least 11 and never appears in mode 8. For example, a count of 5 shows only
            // −1, and 15 shows both.
            for (int button = 1; button >= 0; --button)
            {
              stepNum = 10 - button * 9;
              if ((int) app.shop_mode == 8)
                stepNum = (int) this.kakin_item_para[(int) app.menu_csr, 3];
              if (button == 0 && ((int) app.shop_buy_num_list[(int) app.menu_csr] < 11 || (int) app.shop_mode == 8))
                break;
              if (button == 1 && (int) app.shop_buy_num_list[(int) app.menu_csr] <= stepNum)
                break;
              int icon_no = KEY_DIR_20;
              if (button == (int) app.selMnu)
                icon_no = 16448;
              this.draw_win_cur_area(app, 99 + button * 170, 216, 160, 70, icon_no, KEY_DIR_0 + button);
              this.drawStringCenter("-" + stepNum, 179 + button * 170, 238);
            }
            // The plus buttons add 1 or 10, and each appears only if the purchase stays possible.
            // In mode 0 the gold must cover it and the total stay at or under 99. Mode 1 cannot
            // sell more than is owned. Mode 4 uses coins, and mode 8 has a single button using its
            // own step and a limit of step + have_item_list − 1.
            for (int button = 0; button < 2; ++button)
            {
              int addNum = 1 + button * 9;
              int enable = 0;
              stepNum = addNum;
              int limitNum = 99;
              if ((int) app.shop_mode == 8)
              {
                if (button > 0)
                  break;
                stepNum = (int) this.kakin_item_para[(int) app.menu_csr, 3];
                limitNum = stepNum + (int) app.have_item_list[(int) app.menu_csr] - 1;
              }
              if ((int) app.shop_mode == 0)
              {
                if (this.sint_cmp(app, app.scr_hensu, 308, app.shop_all_price + (int) app.shop_price_list[(int) app.menu_csr] * addNum) >= 0 && this.get_have_item_num(app, app.shop_item_list[(int) app.menu_csr], 0) + ((int) app.shop_buy_num_list[(int) app.menu_csr] + addNum) <= 99)
                  enable = 1;
              }
              else if ((int) app.shop_mode == 1)
              {
                if (this.get_have_item_num(app, app.shop_item_list[(int) app.menu_csr], 1) - ((int) app.shop_buy_num_list[(int) app.menu_csr] + addNum) >= 0)
                  enable = 1;
              }
              else if ((int) app.shop_mode == 4)
              {
                if ((int) app.scr_hensu[255] >= app.shop_all_price + (int) app.shop_price_list[(int) app.menu_csr] * addNum && this.get_have_item_num(app, app.shop_item_list[(int) app.menu_csr], 0) + ((int) app.shop_buy_num_list[(int) app.menu_csr] + addNum) <= 99)
                  enable = 1;
              }
              else if ((int) app.shop_mode == 8 && this.sint_get(app, app.kakin_hensu, 0) >= app.shop_all_price + (int) app.shop_price_list[(int) app.menu_csr] && this.get_have_item_num(app, app.shop_item_list[(int) app.menu_csr], 0) + ((int) app.shop_buy_num_list[(int) app.menu_csr] + stepNum) <= limitNum)
                enable = 1;
              if (enable != 0)
              {
                int icon_no = KEY_DIR_20;
                // selMnu numbers the buttons in order: minus 0–1, plus 2–3, then cancel 4 and
                // confirm 5. The highlighted one is drawn with icon 16448.
                if (button + 2 == (int) app.selMnu)
                  icon_no = 16448;
                this.draw_win_cur_area(app, 530 + button * 170, 216, 160, 70, icon_no, 14 + button);
                this.drawStringCenter("+" + stepNum, 610 + button * 170, 238);
              }
            }
            this.setFont(0, KEY_DIR_22);
            for (int button = 0; button < 2; ++button)
            {
              int on_off_img_pos = 4;
              if (button + 4 == (int) app.selMnu)
                on_off_img_pos |= 16384 /*0x4000*/;
              this.window_draw3(app, 97 + button * 520, 317, -1, -1, on_off_img_pos);
              this.sys_key_req(KEY_DIR_4 + button, 97 + button * 520, 317, this.get_ptn_width(app, 238), this.get_ptn_height(app, 238), 1, 2);
              string str2;
              if (japan)
              {
                if (button == 0)
                  str2 = "キャンセル";
                else
                  str2 = (int) app.shop_mode != 8 ? jpVerbs[(int) app.shop_mode] : "購入";
              }
              else if (button == 0)
                str2 = "Cancel";
              else
                str2 = (int) app.shop_mode != 8 ? enVerbs[(int) app.shop_mode] : "Buy";
              this.drawStringCenter(str2, 217 + button * 520, 335);
            }
            this.setFont(0, KEY_DIR_10);
          }
        }
        else
        {
          this.window_draw3(app, 80, 160, 800, 240, 8);
          this.__setColor(app, 16777215);
          if (japan)
          {
            if ((int) app.shop_sel_flg == KEY_DIR_7)
              message = $"{item_nam_tbl[(int) app.shop_all_price]}を生成しました｡";
            else if ((int) app.shop_sel_flg == KEY_DIR_1)
              message = $"{item_nam_tbl[(int) app.shop_all_price]}に強化しました｡";
          }
          else if ((int) app.shop_sel_flg == KEY_DIR_7)
            message = $"Crafted {e_item_nam_tbl[(int) app.shop_all_price]}.";
          else if ((int) app.shop_sel_flg == KEY_DIR_1)
            message = $"Reinforced {e_item_nam_tbl[(int) app.shop_all_price]}.";
          this.drawStringCenter(message, 480, 268);
          this.draw_ptn(app, 196, 790, 328 + app.sysTim / 4 % 5);
          // The result message takes a touch anywhere on the screen to dismiss it.
          this.sys_key_req(KEY_DIR_0, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
        }
      }
      this.ply_stat_one_draw_sub(app, 10, 514 + this.screen_ofy, 7);
      // Equipment comparison is shown for every party member. It needs the selected item to be
      // below 264 and to have one of the 263 bits set in item_dat_tbl.
      if ((int) app.mnuMax > 0 && (int) app.shop_item_list[(int) app.menu_csr] < 264 && ((int) this.item_dat_tbl[(int) app.shop_item_list[(int) app.menu_csr]][0] & 263) != 0)
      {
        for (int ply = 0; ply < (int) app.player_max; ++ply)
        {
          int col = 0;
          // The display style depends on the item number. From 200 up it is 2 or 3, depending on
          // the SYS_KEY_BUTTON_ON bit. From 150 to 199 it is 1, and below 150 it is 0.
          if ((int) app.shop_item_list[(int) app.menu_csr] >= 200)
          {
            col = ((int) this.item_dat_tbl[(int) app.shop_item_list[(int) app.menu_csr]][0] & SYS_KEY_BUTTON_ON) == 0 ? 2 : 3;
          }
          else
          {
            if ((int) app.shop_item_list[(int) app.menu_csr] >= 150)
              col = 1;
          }
          this.soubi_para_draw(app, (int) app.scr_hensu[269 + ply], (int) app.shop_item_list[(int) app.menu_csr], 10 + ply * 190, 514 + this.screen_ofy, col);
        }
      }
      drawn |= 4096 /*0x1000*/;
    }
    if ((flg & SYS_KEY_BUTTON_OFF) != 0)
    {
      // Portrait slots are drawn from 2 down to 0, so slot 0 ends up on top. Slots with a bupNum
      // of 0 are skipped.
      for (int bup = 2; bup >= 0; --bup)
      {
        if ((int) app.bupNum[bup] != 0)
        {
          int ptnOfs = 0;
          int bupX = (int) app.bupPosX[bup];
          int bupY = (int) app.bupPosY[bup];
          if ((int) app.bupImg[bup] >= KEY_DIR_1)
          {
            this._drawImageNum(app, 4, bupX, bupY);
          }
          else
          {
            int x3 = bupX + this.screen_ofx;
            this.draw_ptn(app, (int) app.bupNum[bup] + ptnOfs, x3, bupY);
            int facePtn = -1;
            int mouthPtn = -1;
            // tere_type 2 sets the face directly from face_type and face_sub_type. Otherwise,
            // bupCnt from 150 up alternates between two patterns every four counts, and face_type
            // only moves the pattern in steps of three.
            if ((int) app.tere_type == 2)
            {
              if ((int) app.face_sub_type == 0)
              {
                if ((int) app.face_type > 0)
                  facePtn = (int) app.bupNum[bup] + 4 + ((int) app.face_type - 1) * 3;
              }
              else
              {
                facePtn = (int) app.bupNum[bup] + 2 + (int) app.face_sub_type - 1;
                if ((int) app.face_type > 0)
                  facePtn += (int) app.face_type * 3;
              }
            }
            else if ((int) app.bupCnt[bup] >= 150)
            {
              facePtn = (int) app.bupNum[bup] + 2 + ((int) app.bupCnt[bup] - 150) / 4 % 2;
              if ((int) app.face_type > 0)
                facePtn += (int) app.face_type * 3;
            }
            else if ((int) app.face_type > 0)
              facePtn = (int) app.bupNum[bup] + 4 + ((int) app.face_type - 1) * 3;
            // face_pos_tbl gives the face offset in entries 0 and 1, and the mouth offset in
            // entries 2 and 3, for the portrait's character.
            if (facePtn >= 0)
              this.draw_ptn(app, facePtn, x3 + (int) this.face_pos_tbl[(int) app.bupChr[bup]][0], bupY + (int) this.face_pos_tbl[(int) app.bupChr[bup]][1]);
            if ((int) app.tere_type == 2)
            {
              if ((int) app.mouth_type > 0 || (int) app.mouth_sub_type != 0)
                mouthPtn = (int) app.bupNum[bup] + KEY_DIR_3 + (int) app.mouth_type * 3 + (int) app.mouth_sub_type;
            }
            else if ((int) app.tere_type == 0 && ((int) app.scr_msg_put_cnt < (int) app.scr_msg_cnt_max || this.voice_isplay()))
            {
              if ((int) app.mouth_type > 0 || app.sysTim / 3 % 3 != 0)
                mouthPtn = (int) app.bupNum[bup] + KEY_DIR_3 + (int) app.mouth_type * 3 + app.sysTim / 3 % 3;
            }
            else if ((int) app.mouth_type > 0)
              mouthPtn = (int) app.bupNum[bup] + KEY_DIR_6 + ((int) app.mouth_type - 1) * 3;
            if (mouthPtn >= 0)
              this.draw_ptn(app, mouthPtn, x3 + (int) this.face_pos_tbl[(int) app.bupChr[bup]][2], bupY + (int) this.face_pos_tbl[(int) app.bupChr[bup]][3]);
            // The counter goes up by one per drawn frame and is reset to 0 once it reaches 158.
            ++app.bupCnt[bup];
            if ((int) app.bupCnt[bup] >= 158)
              app.bupCnt[bup] = (sbyte) 0;
          }
        }
      }
    }
    // The message window is drawn when bit 8 survives the earlier clearing or when
    // scr_msg_win_put_flg forces it. scr_tbox_msg_flg uses a centered box instead of the bottom
    // window.
    if ((flg & 8) != 0 || (int) app.scr_msg_win_put_flg != 0)
    {
      if ((int) app.scr_tbox_msg_flg != 0)
        this.window_draw3(app, 80, 160, 800, 240, 8);
      else
        this.msg_window_draw(app, 0 - this.screen_ofx, 451 + this.screen_ofy, 0);
      // With a nonzero yad_plate_flg, the gold plate is drawn above the window. A value of 1 also
      // darkens the area above it.
      if ((int) app.yad_plate_flg != 0)
      {
        if ((int) app.yad_plate_flg == 1)
          this.fillRectGradationRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, 451 + this.screen_ofy + this.screen_ofy, (int) sbyte.MaxValue, 0, 70, 70, 0);
        this.draw_ptn(app, 295, 420 + this.screen_ofx, 0 - this.screen_ofy);
        this.__setColor(app, 16777215);
        this._drawString("GOLD", 876 + this.screen_ofx, 0 - this.screen_ofy + 10);
        this.draw_kazu_str(app, this.sint_get(app, app.scr_hensu, 308), 1, 856 + this.screen_ofx, 0 - this.screen_ofy + 10);
      }
      drawn |= 8;
    }
    if ((flg & SYS_KEY_BUTTON_MOVE_END) != 0)
    {
      this.scr_msg_draw(app);
      // cptDrw bits from the message drawing are merged into flg, so the blocks below can act on
      // them in the same call.
      flg |= app.cptDrw;
      drawn |= SYS_KEY_BUTTON_MOVE_END;
    }
    if ((flg & SYS_KEY_BUTTON_MOVE_END) != 0)
    {
      this.scr_name_draw(app);
      drawn |= SYS_KEY_BUTTON_MOVE_END;
    }
    if ((flg & 32768 /*0x8000*/) != 0)
    {
      // Four lines from any_str are stacked one font height apart, starting at y 186.
      for (int line = 0; line < 4; ++line)
        this._code_drawString(app, app.any_str[line], 0, (int) ushort.MaxValue, USER_KEY_BUTTON_MAX, 186 + line * (int) app.fontHeight, 0, (int) ushort.MaxValue);
      // The bobbing marker appears only when no effect is set or when effect bit 128 is set.
      if (app.efe_draw_flg == 0 || ((int) app.efe_draw_flg & 128 /*0x80*/) != 0)
        this.draw_ptn(app, 196, 916 + this.screen_ofx, 451 + this.screen_ofy - KEY_DIR_9 + 160 - 2 + app.sysTim / 4 % 5);
      drawn |= 32768 /*0x8000*/;
    }
    if ((flg & KEY_DIR_20) != 0 && app.kakin_shop_flg == 0)
    {
      // mnuFlg bit 1048576 hides the menu title. The overlay window is drawn while an effect runs
      // together with an open menu outside the paid shop, or with title_jump.
      if ((app.mnuFlg & 1048576 /*0x100000*/) == 0)
      {
        this.setFont(0, KEY_DIR_22);
        this.__setColor(app, 16777215);
        this.drawStringCenter(app.menu_title, -this.screen_ofx + 102 + this.get_str_width(app.menu_title) / 2, 5);
        this.setFont(0, KEY_DIR_10);
      }
      if (app.efe_draw_flg != 0 && (app.mnuFlg != 0 && app.kakin_shop_flg == 0 || app.title_jump != 0))
        this.window_draw3(app, -this.screen_ofx, 0, this.screen_width, 640, 2097152);
    }
    // mini_map_wait counts down once per call and stops at 0.
    if ((int) app.mini_map_wait > 0)
      --app.mini_map_wait;
    // Bits that the called methods set in clrDrw are added to the result, and clrDrw is cleared
    // for the next call.
    drawn |= (int) app.clrDrw;
    app.clrDrw = 0;
    return drawn;
  }
}
