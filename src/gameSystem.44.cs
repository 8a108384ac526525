public partial class gameSystem
{
    /// <summary>
    /// Allocates the inner rows of the jagged arrays held by app and shared_data, giving each outer
    /// slot a fixed-size row, and calls effect_work_init last. Each outer array indexed here must
    /// already exist with at least as many slots as its loop bound, or the assignment throws. Each
    /// assignment replaces the row with a new zero-filled one, so calling this again discards any
    /// values already stored.
    /// </summary>
    private void app_mem_init(gameSystem.GameLib app)
    {
        int i;
        // Each of the 254 map slots gets three 200-entry rows. map_ex_data_hit uses short while
        // the other two use sbyte, so only its entries can hold values outside -128 to 127.
        for (i = 0; i < 254; i++)
        {
            app.map_emy_data[i] = new sbyte[200];
            app.map_ex_data[i] = new sbyte[200];
            app.map_ex_data_hit[i] = new short[200];
        }

        for (i = 0; i < KEY_DIR_ANA_ALL; i++)
        {
            app.scr_stop[i] = new short[4];
        }
        for (i = 0; i < 100; i++)
        {
            app.map_worp[i] = new sbyte[11];
        }
        // The three slots pair an 89-short row with a 6-entry string row. The string entries start
        // as null until something assigns them.
        for (i = 0; i < 3; i++)
        {
            app.sav_tmp_dat[i] = new short[89];
            app.sav_tmp_dat_name[i] = new string[6];
        }
        for (i = 0; i < 4; i++)
        {
            app.map_item_max_keep_tbl[i] = new sbyte[2];
            app.lvup_cnt[i] = new sbyte[5];
            app.lvup_ani[i] = new sbyte[5];
        }

        for (i = 0; i < 6; i++)
        {
            app.map_mon_put_dat[i] = new short[2];
        }
        for (i = 0; i < 3; i++)
        {
            app.map_mon_pat_tbl[i] = new short[6];
        }
        for (i = 0; i < 6; i++)
        {
            // The six slots share one loop for five battle tables. steal_end_chk and
            // btl_mon_ev_chk start all false because new bool arrays are zeroed.
            app.monster_dat_tbl[i] = new int[KEY_DIR_6];
            app.btl_emy_pos_ofs[i] = new short[2];
            app.btl_mon_ev_cnt[i] = new sbyte[KEY_DIR_8];
            app.steal_end_chk[i] = new bool[2];
            app.btl_mon_ev_chk[i] = new bool[KEY_DIR_8];
        }
        for (i = 0; i < 6; i++)
        {
            app.btl_emy_skill[i] = new short[5];
        }
        // 300 pairs of shorts, one pair per slot.
        for (i = 0; i < 300; i++)
        {
            app._tex_size[i] = new short[2];
        }
        for (i = 0; i < 5; i++)
        {
            app.btl_get_skill[i] = new short[KEY_DIR_18];
            app.btl_chr_jskill_per[i] = new short[KEY_DIR_3];
        }
        for (i = 0; i < 5; i++)
        {
            app.jinkei_pos_buf[i] = new short[2];
            app.jinkei_mov_add[i] = new short[2];
        }
        for (i = 0; i < 7; i++)
        {
            app.ran_move_tag_pos[i] = new short[2];
        }
        for (i = 0; i < 180; i++)
        {
            app.req_dam_tbl[i] = new short[9];
            // At this point each row is only an array of six null references. The nested loop
            // below gives each of them a 3-entry sbyte array, so reading btl_dam_moji[i][j] before
            // that loop runs would throw NullReferenceException.
            app.btl_dam_moji[i] = new sbyte[6][];
        }
        int j;
        for (i = 0; i < 180; i++)
        {
            for (j = 0; j < 6; j++)
            {
                app.btl_dam_moji[i][j] = new sbyte[3];
            }
        }
        for (i = 0; i < KEY_DIR_0; i++)
        {
            app.btl_chr_move_req_pos[i] = new short[2];
            app.btl_chr_move_req_mode[i] = new sbyte[4];
            app.btl_chr_req_mov_dat[i] = new sbyte[3];
            app.btl_chr_stat_counter[i] = new sbyte[KEY_DIR_16];
            app.btl_stat_chk_start_cnt[i] = new sbyte[KEY_DIR_16];
            app.btl_stat_chk_max_cnt[i] = new sbyte[KEY_DIR_16];
        }
        // For each of KEY_DIR_4 outer slots, every table in this block gets KEY_DIR_8 entries. One
        // index pair [i][j] therefore addresses matching entries across move_pos_x, move_spd,
        // move_muki and the rest.
        for (i = 0; i < KEY_DIR_4; i++)
        {
            app.move_pos_x[i] = new short[KEY_DIR_8];
            app.move_pos_y[i] = new short[KEY_DIR_8];
            app.move_spd[i] = new short[KEY_DIR_8];
            app.move_wait[i] = new short[KEY_DIR_8];
            app.move_muki[i] = new sbyte[KEY_DIR_8];
            app.move_jmp[i] = new sbyte[KEY_DIR_8];
            app.move_pyon_cnt[i] = new sbyte[KEY_DIR_8];
            app.move_flg_set[i] = new int[KEY_DIR_8];
            app.move_flg_clr[i] = new int[KEY_DIR_8];
            app.move_pyon_rot[i] = new sbyte[KEY_DIR_8];
            app.move_pru_cnt[i] = new sbyte[KEY_DIR_8];
            app.move_ptn_num[i] = new short[KEY_DIR_8];
            app.move_ang[i] = new sbyte[KEY_DIR_8];
            app.move_ang_cnt[i] = new sbyte[KEY_DIR_8];
            app.move_alpha[i] = new sbyte[KEY_DIR_8];
            app.move_alpha_time[i] = new sbyte[KEY_DIR_8];
            // These two rows start as KEY_DIR_8 null references. The loop below fills them with
            // 7-entry rows for move_efe_para and 2-entry rows for move_snd_para.
            app.move_efe_para[i] = new sbyte[KEY_DIR_8][];
            app.move_snd_para[i] = new sbyte[KEY_DIR_8][];
            for (j = 0; j < KEY_DIR_8; j++)
            {
                app.move_efe_para[i][j] = new sbyte[7];
                app.move_snd_para[i][j] = new sbyte[2];
            }
            // These tables are three levels deep. Each [i][j] holds exactly one inner row, because
            // the k loop runs once, and that row is a pair of shorts. The only valid indexes are
            // therefore [i][j][0][0] and [i][j][0][1].
            app.move_fset_para[i] = new short[KEY_DIR_8][][];
            app.move_hset_para[i] = new short[KEY_DIR_8][][];
            app.move_cmd_para[i] = new short[KEY_DIR_8][][];
            for (j = 0; j < KEY_DIR_8; j++)
            {
                app.move_fset_para[i][j] = new short[1][];
                app.move_hset_para[i][j] = new short[1][];
                app.move_cmd_para[i][j] = new short[1][];
                int k;
                for (k = 0; k < 1; k++)
                {
                    app.move_fset_para[i][j][k] = new short[2];
                    app.move_hset_para[i][j][k] = new short[2];
                    app.move_cmd_para[i][j][k] = new short[2];
                }
            }
            app.move_pyon_rot_frame[i] = new sbyte[KEY_DIR_8];
            app.move_draw_ofx[i] = new sbyte[KEY_DIR_8];
            app.move_draw_ofy[i] = new sbyte[KEY_DIR_8];
            app.move_blend_add[i] = new sbyte[KEY_DIR_8];
            app.move_blend_add_cnt[i] = new sbyte[KEY_DIR_8];
            app.move_blend_add_time[i] = new sbyte[KEY_DIR_8];
            app.move_pos_z[i] = new int[KEY_DIR_8];
            app.move_zspd[i] = new int[KEY_DIR_8];
        }
        for (i = 0; i < 8; i++)
        {
            app.time_stop_data[i] = new short[4];
        }
        // The wk_ tables repeat the per-entry shapes of the move_ parameter tables: 7 sbyte, 2
        // sbyte, and one pair of shorts. They have KEY_DIR_8 entries and no outer KEY_DIR_4 level.
        for (i = 0; i < KEY_DIR_8; i++)
        {
            app.wk_move_efe_para[i] = new sbyte[7];
            app.wk_move_snd_para[i] = new sbyte[2];
            app.wk_move_fset_para[i] = new short[1][];
            app.wk_move_hset_para[i] = new short[1][];
            app.wk_move_cmd_para[i] = new short[1][];
            for (j = 0; j < 1; j++)
            {
                app.wk_move_fset_para[i][j] = new short[2];
                app.wk_move_hset_para[i][j] = new short[2];
                app.wk_move_cmd_para[i][j] = new short[2];
            }
        }
        for (i = 0; i < 100; i++)
        {
            app.worp_para[i] = new int[4];
        }
        for (i = 0; i < 4; i++)
        {
            app.uin_posi[i] = new short[4];
        }
        for (i = 0; i < KEY_DIR_18; i++)
        {
            app.top_msg_tbl[i] = new short[8];
        }
        for (i = 0; i < 100; i++)
        {
            app.img_req_data[i] = new short[8];
        }

        // Here USER_KEY_BUTTON_MAX is the slot count and KEY_DIR_0 is the row width. In the
        // btl_chr tables above, KEY_DIR_0 is the slot count instead.
        for (i = 0; i < USER_KEY_BUTTON_MAX; i++)
        {
            app.si_req_data[i] = new short[KEY_DIR_0];
        }

        for (i = 0; i < 100; i++)
        {
            app.li_req_data[i] = new short[5];
        }

        for (i = 0; i < 90; i++)
        {
            app.en_req_data[i] = new short[11];
        }

        for (i = 0; i < 90; i++)
        {
            // li_chk_buff rows are the widest in this method, at 100 shorts for each of 90 slots.
            // Each is paired with a 6-short li_other_data row at the same index.
            app.li_chk_buff[i] = new short[100];
            app.li_other_data[i] = new short[6];
        }

        for (i = 0; i < 100; i++)
        {
            app.req_chk_buff[i] = new short[2];
        }

        for (i = 0; i < 5; i++)
        {
            this.shared_data.non_draw_count[i] = new sbyte[2];
        }
        for (i = 0; i < KEY_DIR_ANA_ALL; i++)
        {
            this.shared_data.btl_skl_snd_req[i] = new short[2];
            this.shared_data.btl_skl_snd_req_end[i] = new short[2];
        }
        for (i = 0; i < 11; i++)
        {
            // These slots receive new KeyOfs values rather than arrays. cock_waku_draw reads
            // key_disp_ofs[0].ofsX and ofsY, so this allocation must run before that drawing code.
            this.shared_data.key_disp_ofs[i] = new gameSystem.KeyOfs();
        }

        // These names forward to the app fields of the same name, so the buffers allocated above
        // are allocated again here; efe_ani_cnt/idx get their rows only here.
        for (i = 0; i < 100; i++)
        {
            efe_ani_cnt[i] = new sbyte[KEY_DIR_29];
            efe_ani_idx[i] = new sbyte[KEY_DIR_29];
        }

        for (i = 0; i < 100; i++)
        {
            img_req_data[i] = new short[8];
        }

        for (i = 0; i < USER_KEY_BUTTON_MAX; i++)
        {
            si_req_data[i] = new short[KEY_DIR_0];
        }

        for (i = 0; i < 100; i++)
        {
            li_req_data[i] = new short[5];
        }

        for (i = 0; i < 90; i++)
        {
            en_req_data[i] = new short[11];
        }

        for (i = 0; i < 90; i++)
        {
            li_chk_buff[i] = new short[100];
        }

        for (i = 0; i < 90; i++)
        {
            li_other_data[i] = new short[6];
        }

        for (i = 0; i < 100; i++)
        {
            req_chk_buff[i] = new short[2];
        }

        // This runs after every buffer above exists, so effect_work_init starts with these tables
        // in place.
        this.effect_work_init();
    }
    /// <summary>
    /// The body is empty, so calling it releases or resets none of the buffers that app_mem_init
    /// allocated.
    /// </summary>
    private void app_mem_free(gameSystem.GameLib app)
    {
    }

    /// <summary>
    /// Each of the three sys_save values is divided by 100 before it is passed on, so a stored 80
    /// becomes 0.8f. Only the first value is also kept in shared_data.sound_main_vol. The values at
    /// KEY_DIR_14 and KEY_DIR_15 go only to vol_set, in its second and third positions.
    /// </summary>
    private void snd_vol_chg(gameSystem.GameLib app)
    {
        this.shared_data.sound_main_vol = (float)app.sys_save[2] / 100f;
        Velroren.SndDrv.vol_set(this.shared_data.sound_main_vol, (float)app.sys_save[KEY_DIR_14] / 100f, (float)app.sys_save[KEY_DIR_15] / 100f);
    }
    /// <summary>
    /// Changes one of the three vol_set positions. idx must be 0, 1 or 2, or the array write throws
    /// IndexOutOfRangeException. The other two positions are passed as -1f, so idx 1 with vol 50
    /// calls vol_set(-1f, 0.5f, -1f). Unlike snd_vol_chg, this method leaves
    /// shared_data.sound_main_vol unchanged even when idx is 0.
    /// </summary>
    private void snd_vol_chg_idx(int idx, float vol)
    {
        float[] array = new float[3];
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = -1f;
        }
        array[idx] = vol / 100f;
        Velroren.SndDrv.vol_set(array[0], array[1], array[2]);
        // The zero test uses the raw vol before division, so only an exact 0 matches. At zero, idx
        // 0 also calls se_stop(0) and returns, and idx 2 calls voi_stop. idx 1 does nothing
        // further.
        if (vol == 0f)
        {
            if (idx == 0)
            {
                Velroren.SndDrv.se_stop(0);
                return;
            }
            if (idx == 2)
            {
                this.voi_stop(this.gameLibWork);
            }
        }
    }
    /// <summary>
    /// Forces draw_cut_bai_flg and draw_pos_bai_flg to 0 for this one draw_ptn call, then restores
    /// the caller's values. Later draws therefore keep whatever setting was in force before.
    /// </summary>
    private void draw_ptn2(gameSystem.GameLib app, int ptn, int x, int y)
    {
        int num = this.draw_cut_bai_flg;
        int num2 = this.draw_pos_bai_flg;
        this.draw_cut_bai_flg = 0;
        this.draw_pos_bai_flg = 0;
        this.draw_ptn(app, ptn, x, y);
        this.draw_cut_bai_flg = num;
        this.draw_pos_bai_flg = num2;
    }
    /// <summary>
    /// Doubles both coordinates, then centres horizontally. Each pattern owns four consecutive
    /// all_ptn entries, and x is reduced by half the low 16 bits of the third one. For ptn 5 it
    /// reads all_ptn[22]: with x = 100 and a low half of 60, x becomes 200 - 30 = 170. y is doubled
    /// but not centred. The draw goes through draw_ptn2, so both bai flags are off.
    /// </summary>
    private void draw_ptn_center2(gameSystem.GameLib app, int ptn, int x, int y)
    {
        int num = ptn * 4;
        x *= 2;
        y *= 2;
        x -= (int)(app.all_ptn[num + 2] & 65535) / 2;
        this.draw_ptn2(app, ptn, x, y);
    }
    /// <summary>
    /// Draws a window whose style comes from bit flags in mode. The style groups are tested in this
    /// order: bit 1, bit 4, the 1688 group (8, 16, 128, 512, 1024), the 6240 group (32, 64, 2048,
    /// 4096), bit 256, then bit 2097152. Other bits adjust num, the fill or the corners. A mode
    /// with none of the style bits draws nothing.
    /// </summary>
    private void window_draw3(gameSystem.GameLib app, int x, int y, int wh, int ht, int mode)
    {
        // num is passed to draw_ptn_sub2 by the patterned styles and starts at 100. Bit 1048576
        // makes it alternate between 50 and 100 every two sysTim ticks: sysTim 0 and 1 give 50, 2
        // and 3 give 100. Otherwise bit 16384 takes icade_col_par_get(). Bit 32768 then overrides
        // either result with KEY_DIR_18.
        int num = 100;
        if ((mode & 1048576) != 0)
        {
            num = 50 + (app.sysTim / 2 & 1) * 50;
        }
        else
        {
            if ((mode & 16384) != 0)
            {
                num = this.icade_col_par_get();
            }
        }
        if ((mode & 32768) != 0)
        {
            num = KEY_DIR_18;
        }
        if ((mode & 1) != 0)
        {
            // With bit 16384, pattern 237 is drawn through draw_ptn_sub2 using num. Without it,
            // pattern 236 is drawn plainly and num has no effect.
            if ((mode & 16384) != 0)
            {
                this.draw_ptn_sub2(app, 237, x, y, 100, 100, 0, 100, num, 0, 0, 0, 0, 0, 0);
                return;
            }
            this.draw_ptn(app, 236, x, y);
            return;
        }
        else
        {
            if ((mode & 4) != 0)
            {
                // 49152 is bits 16384 and 32768 together. Either bit selects pattern 239 with num;
                // otherwise pattern 238 is drawn plainly.
                if ((mode & 49152) != 0)
                {
                    this.draw_ptn_sub2(app, 239, x, y, 100, 100, 0, 100, num, 0, 0, 0, 0, 0, 0);
                    return;
                }
                this.draw_ptn(app, 238, x, y);
                return;
            }
            else
            {
                if ((mode & 1688) != 0)
                {
                    // This is the fill colour for the plain-fill variant, and bit 16 picks the
                    // second value. Bit 128 instead stretches pattern 180 over the interior, inset
                    // 6 pixels, and skips the fillRectRGB below.
                    int num2 = -671088640;
                    if ((mode & 16) != 0)
                    {
                        num2 = -654376960;
                    }
                    else
                    {
                        if ((mode & 128) != 0)
                        {
                            // The interior of wh - 12 pixels is divided by 52 and turned into a
                            // percentage. For wh = 116, 104 / 52 = 2.0, and (2.0 + 0.009) * 100
                            // truncates to 200. The 0.009 stops a quotient that float rounding
                            // leaves just under a whole percent from truncating one lower.
                            float num3 = ((float)wh - 12f) / 52f;
                            float num4 = ((float)ht - 12f) / 52f;
                            int zoom_x = (int)(((double)num3 + 9E-3) * 100.0);
                            int zoom_y = (int)(((double)num4 + 9E-3) * 100.0);
                            int num5 = 180;
                            this.draw_ptn_sub2(app, num5, x + 6, y + 6, zoom_x, zoom_y, 0, 100, num, 0, 0, 0, 0, 0, 0);
                        }
                    }
                    if ((mode & 128) == 0)
                    {
                        this.fillRectRGB(x, y, wh, ht, num2, 0, 1);
                    }
                    // Draws four edge strips. Pattern 229 is stretched to 100 * wh / 6 percent
                    // across the top and bottom, and pattern 228 is stretched down the left and
                    // right. The far strips sit 6 pixels in from the right and bottom. For
                    // example, wh = 120 gives a horizontal zoom of 2000.
                    this.draw_ptn_sub2(app, 229, x, y, 100 * wh / 6, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                    this.draw_ptn_sub2(app, 228, x, y, 100, 100 * ht / 6, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                    this.draw_ptn_sub2(app, 228, x + wh - 6, y, 100, 100 * ht / 6, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                    this.draw_ptn_sub2(app, 229, x, y + ht - 6, 100 * wh / 6, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                    // Without bit 512, the top-left and bottom-right corners are patterns 183 and
                    // 186, with 186 placed 38 pixels in from the far edges. With bit 512, both
                    // corners get pattern 227 at a 6-pixel inset.
                    if ((mode & 512) == 0)
                    {
                        this.draw_ptn(app, 183, x, y);
                        this.draw_ptn(app, 186, x + wh - 38, y + ht - 38);
                    }
                    else
                    {
                        this.draw_ptn(app, 227, x, y);
                        this.draw_ptn(app, 227, x + wh - 6, y + ht - 6);
                    }
                    // 1152 is bits 128 and 1024 together. Either bit puts pattern 227 on the other
                    // two corners and returns; otherwise those corners get 184 and 185 at the
                    // 38-pixel inset. Mode 8, used by the heal dialog in cock_waku_draw, fills
                    // with the first colour and draws corners 183, 186, 184 and 185.
                    if ((mode & 1152) != 0)
                    {
                        this.draw_ptn(app, 227, x + wh - 6, y);
                        this.draw_ptn(app, 227, x, y + ht - 6);
                        return;
                    }
                    if ((mode & 1024) == 0)
                    {
                        this.draw_ptn(app, 184, x + wh - 38, y);
                        this.draw_ptn(app, 185, x, y + ht - 38);
                        return;
                    }
                }
                else
                {
                    if ((mode & 6240) != 0)
                    {
                        // The interior uses a 5-pixel inset and wh - 10. Bit 64 switches the
                        // interior to pattern 180 and shifts every frame pattern down by 8, so 176
                        // becomes 168 and 172 becomes 164. Bit 2048 skips the interior and bit
                        // 4096 skips the frame.
                        float num6 = ((float)wh - 10f) / 52f;
                        float num7 = ((float)ht - 10f) / 52f;
                        int zoom_x2 = (int)(((double)num6 + 9E-3) * 100.0);
                        int zoom_y2 = (int)(((double)num7 + 9E-3) * 100.0);
                        int num8 = 0;
                        int num9 = 181;
                        if ((mode & 64) != 0)
                        {
                            num8 = 8;
                            num9 = 180;
                        }
                        if ((mode & 2048) == 0)
                        {
                            this.draw_ptn_sub2(app, num9, x + 5, y + 5, zoom_x2, zoom_y2, 0, 100, num, 0, 0, 0, 0, 0, 0);
                        }
                        if ((mode & 4096) == 0)
                        {
                            // Each edge strip spans the size minus two 28-pixel corners, divided
                            // by 4 as a percentage. For wh = 256, 200 / 4 = 50, so the zoom is
                            // 5000. Corner patterns 172 to 175 then go in the four 28-pixel
                            // corners at full size.
                            num6 = ((float)wh - 56f) / 4f;
                            zoom_x2 = (int)(((double)num6 + 9E-3) * 100.0);
                            this.draw_ptn_sub2(app, 176 - num8, x + 28, y, zoom_x2, 100, 0, 100, num, 0, 0, 0, 0, 0, 0);
                            this.draw_ptn_sub2(app, 177 - num8, x + 28, y + ht - 28, zoom_x2, 100, 0, 100, num, 0, 0, 0, 0, 0, 0);
                            num7 = ((float)ht - 56f) / 4f;
                            zoom_y2 = (int)(((double)num7 + 9E-3) * 100.0);
                            this.draw_ptn_sub2(app, 178 - num8, x, y + 28, 100, zoom_y2, 0, 100, num, 0, 0, 0, 0, 0, 0);
                            this.draw_ptn_sub2(app, 179 - num8, x + wh - 28, y + 28, 100, zoom_y2, 0, 100, num, 0, 0, 0, 0, 0, 0);
                            this.draw_ptn_sub2(app, 172 - num8, x, y, 100, 100, 0, 100, num, 0, 0, 0, 0, 0, 0);
                            this.draw_ptn_sub2(app, 173 - num8, x + wh - 28, y, 100, 100, 0, 100, num, 0, 0, 0, 0, 0, 0);
                            this.draw_ptn_sub2(app, 174 - num8, x, y + ht - 28, 100, 100, 0, 100, num, 0, 0, 0, 0, 0, 0);
                            this.draw_ptn_sub2(app, 175 - num8, x + wh - 28, y + ht - 28, 100, 100, 0, 100, num, 0, 0, 0, 0, 0, 0);
                            return;
                        }
                    }
                    else
                    {
                        if ((mode & 256) != 0)
                        {
                            // Bit 256 uses no patterns. It fills the rectangle with a fixed
                            // colour, then draws a 2-pixel border on all four sides in the colour
                            // set by __setColor.
                            this.fillRectRGB(x, y, wh, ht, 2130721697, 0, 1);
                            this.__setColor(app, 16777215);
                            this._fillRect(x, y, wh, 2);
                            this._fillRect(x, y + ht - 2, wh, 2);
                            this._fillRect(x, y, 2, ht);
                            this._fillRect(x + wh - 2, y, 2, ht);
                            return;
                        }
                        if ((mode & 2097152) != 0)
                        {
                            // Bit 2097152 draws the same 6-pixel edges and 38-pixel corner
                            // patterns as the default of the 1688 group, but with no fill.
                            // cock_waku_draw uses it for a screen-wide frame.
                            this.draw_ptn_sub2(app, 229, x, y, 100 * wh / 6, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                            this.draw_ptn_sub2(app, 228, x, y, 100, 100 * ht / 6, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                            this.draw_ptn_sub2(app, 228, x + wh - 6, y, 100, 100 * ht / 6, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                            this.draw_ptn_sub2(app, 229, x, y + ht - 6, 100 * wh / 6, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                            this.draw_ptn(app, 183, x, y);
                            this.draw_ptn(app, 186, x + wh - 38, y + ht - 38);
                            this.draw_ptn(app, 184, x + wh - 38, y);
                            this.draw_ptn(app, 185, x, y + ht - 38);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Draws the overlay layer: the select button, the analog direction indicator, patterns 118,
    /// 119 and 67 with their touch areas, the HP-recovery dialog, the menu return items and a
    /// screen-wide frame. Touch areas are registered through sys_key_req as it goes. Each call also
    /// moves app.cock_draw_alpha by 10, so the overlay fades over several calls. mode 1 selects a
    /// second layout for the menu return items.
    /// </summary>
    private void cock_waku_draw(gameSystem.GameLib app, int mode)
    {
        int num = 100;
        int num2 = 0;
        int num3 = 0;
        int num4 = 0;
        // The overlay is skipped only when all of these hold: gamPha equals KEY_DIR_1, the script
        // is locked or scr_msg_wait is nonzero, scr_hensu[3] is neither 14 nor 15, and
        // efe_wait_pha is 0. The menu return section further down runs in every case.
        if (app.gamPha != KEY_DIR_1 || ((!this.Scr_lock_chk(app) && app.scr_msg_wait == 0) || app.scr_hensu[3] == 14 || app.scr_hensu[3] == 15 || app.efe_wait_pha != 0))
        {
            // A nonzero key_spr_not_draw hides everything in this block, including the HP-recovery
            // dialog.
            if (this.shared_data.key_spr_not_draw == 0)
            {
                if (app.heal_auto_pha == 0)
                {
                    // Because && binds tighter than ||, this passes when syswindow_key_on_wait is
                    // positive. Otherwise it needs both 257 bits of sys_window_flg clear, plus
                    // either the KEY_DIR_20 bit clear with the KEY_DIR_4 bit set, or the
                    // KEY_DIR_ASTER bit clear.
                    if (this.shared_data.syswindow_key_on_wait > 0 || ((this.shared_data.sys_window_flg & 257) == 0 && ((this.shared_data.sys_window_flg & KEY_DIR_20) == 0 && (this.shared_data.sys_window_flg & KEY_DIR_4) != 0 || (this.shared_data.sys_window_flg & KEY_DIR_ASTER) == 0)))
                    {
                        // While cock_half_wait is below KEY_DIR_28, the alpha falls by 10 per call
                        // to a floor of KEY_DIR_28. Otherwise it rises by 10 per call toward 100,
                        // for example 70, 80, 90, 100 over three calls. num keeps its default of
                        // 100 once the alpha is already 100.
                        if (app.cock_half_wait < KEY_DIR_28)
                        {
                            if (app.cock_draw_alpha > KEY_DIR_28)
                            {
                                app.cock_draw_alpha -= 10;
                            }
                            else
                            {
                                app.cock_draw_alpha = KEY_DIR_28;
                            }
                            num = app.cock_draw_alpha;
                        }
                        else
                        {
                            if (app.cock_draw_alpha != 100)
                            {
                                if (app.cock_draw_alpha < 100)
                                {
                                    app.cock_draw_alpha += 10;
                                }
                                else
                                {
                                    app.cock_draw_alpha = 100;
                                }
                                num = app.cock_draw_alpha;
                            }
                        }
                        // A nonzero type from select_btn_typ_get draws the select button at 776 +
                        // disp_size_ofs, 468 + screen_ofy, using the current alpha.
                        int num5 = this.select_btn_typ_get(app);
                        if (num5 != 0)
                        {
                            num2 = 776 + this.disp_size_ofs;
                            num3 = 468 + this.screen_ofy;
                            this.select_btn_draw(app, num5, num2, num3, num);
                        }
                        // The indicator is shown when sys_save[KEY_DIR_16] is nonzero and
                        // sys_save[KEY_DIR_19] is 0. A value of 2 raises its scale from 100 to
                        // 120. Its position is shifted by key_disp_ofs[0].
                        if (app.sys_save[KEY_DIR_16] != 0 && app.sys_save[KEY_DIR_19] == 0)
                        {
                            num2 = 14 + this.shared_data.key_disp_ofs[0].ofsX - this.disp_size_ofs;
                            num3 = 370 + this.shared_data.key_disp_ofs[0].ofsY + this.screen_ofy;
                            int num6 = 100;
                            if (app.sys_save[KEY_DIR_16] == 2)
                            {
                                num6 = 120;
                            }
                            num4 = 0;
                            // analog_key_dir_flg must equal one of the eight table values exactly.
                            // The font index follows the first bit found in the order 64, 1, 128:
                            // 64, 65 and 72 give 3; 1 and 129 give 4; 128 and 136 give 5; 8 alone
                            // gives 6. A key_deg of -1, or no match, leaves num4 at 0, and index 2
                            // is drawn instead.
                            if (this.shared_data.key_deg != -1)
                            {
                                long[] array = new long[]
                                {
                                    64L,
                                    65L,
                                    1L,
                                    129L,
                                    128L,
                                    136L,
                                    8L,
                                    72L
                                };
                                for (int i = 0; i < 8; i++)
                                {
                                    if (this.shared_data.analog_key_dir_flg == array[i])
                                    {
                                        int num8 = 6;
                                        if ((array[i] & 64L) != 0L)
                                        {
                                            num8 = 3;
                                        }
                                        else
                                        {
                                            if ((array[i] & 1L) != 0L)
                                            {
                                                num8 = 4;
                                            }
                                            else
                                            {
                                                if ((array[i] & 128L) != 0L)
                                                {
                                                    num8 = 5;
                                                }
                                            }
                                        }
                                        SprReqSub(this.shared_data.sys_tex_font[num8], num2, num3, -1, -1, -1, -1, 0, 0, num6, num6, 0, -1, 0, num, 100);
                                        num4 = 1;
                                        break;
                                    }
                                }
                            }
                            if (num4 == 0)
                            {
                                SprReqSub(this.shared_data.sys_tex_font[2], num2, num3, -1, -1, -1, -1, 0, 0, num6, num6, 0, -1, 0, num, 100);
                            }
                        }
                        // Patterns 118 and 119 are drawn at 80 percent. Touch areas 12 and 13
                        // match them, sized to 80 percent of each pattern's width and height.
                        if (app.sys_save[KEY_DIR_18] != 0)
                        {
                            this.draw_ptn_sub2(app, 118, 890 + this.disp_size_ofs, 250, 80, 80, 0, num, 100, 0, 0, 0, 0, 0, 0);
                            this.draw_ptn_sub2(app, 119, 890 + this.disp_size_ofs, 350, 80, 80, 0, num, 100, 0, 0, 0, 0, 0, 0);
                            // Marker 66 goes over pattern 118 only when layer_zoom[1] is exactly
                            // 2f.
                            if (this.layer_zoom[1] == 2f)
                            {
                                this.draw_ptn_sub2(app, 66, 893 + this.disp_size_ofs, 254, 60, 60, 0, num, 100, 0, 0, 0, 0, 0, 0);
                            }
                            else
                            {
                                // Otherwise the lower value comes from map_zoom_limit_chk: 10 maps
                                // to 0.5, and any other n maps to 1 - 0.05n, so 4 gives 0.8. The
                                // marker goes over pattern 119 only on an exact float match.
                                int num9 = this.map_zoom_limit_chk(app);
                                float num10;
                                if (num9 == 10)
                                {
                                    num10 = 0.5f;
                                }
                                else
                                {
                                    num10 = 1f - (float)num9 * 0.05f;
                                }
                                if (this.layer_zoom[1] == num10)
                                {
                                    this.draw_ptn_sub2(app, 66, 893 + this.disp_size_ofs, 354, 60, 60, 0, num, 100, 0, 0, 0, 0, 0, 0);
                                }
                            }
                            sys_key_req(12, 890 + this.disp_size_ofs, 250, this.get_ptn_width(app, 118) * 80 / 100, this.get_ptn_height(app, 118) * 80 / 100, 1, 2);
                            sys_key_req(13, 890 + this.disp_size_ofs, 350, this.get_ptn_width(app, 119) * 80 / 100, this.get_ptn_height(app, 119) * 80 / 100, 1, 2);
                            this.icase_joy_act_req(107, 0);
                            this.icase_joy_act_req(108, 0);
                        }
                        // The item at x 900 appears only when scr_flg[KEY_DIR_3], scr_hensu[261]
                        // and btl_jump are all 0.
                        if (app.scr_flg[KEY_DIR_3] == 0 && app.scr_hensu[261] == 0 && app.btl_jump == 0)
                        {
                            this.menu_ckpt_item_draw(app, 2, 900, 18 - this.screen_ofy, 3, 0, 14);
                            this.icase_joy_act_req(106, 0);
                        }
                        if (app.sys_save[KEY_DIR_17] != 0)
                        {
                            this.draw_ptn_sub2(app, 67, 10 - this.disp_size_ofs, 118, 70, 70, 0, num, 100, 0, 0, 0, 0, 0, 0);
                            // Touch area 15 starts 10 pixels left of pattern 67 and is 20 pixels
                            // wider than its 70 percent width, adding 10 pixels on each side.
                            sys_key_req(15, 0 - this.disp_size_ofs, 118, this.get_ptn_width(app, 67) * 70 / 100 + 20, this.get_ptn_height(app, 67) * 70 / 100, 1, 2);
                        }
                        this.pad_chg_draw(app, num);
                    }
                }
                // This is tested separately from the fade gate above, so the dialog shows whenever
                // the outer test passes and key_spr_not_draw is 0. Phase 1 asks the question with
                // buttons 198 and 199 at x 280 and 580. The button at selAsk gets the
                // icade_col_par_get value only when sys_save[KEY_DIR_19] is nonzero.
                if (app.heal_auto_pha != 0)
                {
                    this.window_draw3(app, 80, 160, 800, 240, 8);
                    this.__setColor(app, 16777215);
                    if (app.heal_auto_pha == 1)
                    {
                        if (gameSystem.japan)
                        {
                            this.drawStringCenter("全員のHPを回復しますか？", 480, 188);
                        }
                        else
                        {
                            this.drawStringCenter("Restore party's HP?", 480, 188);
                        }
                        for (int i = 0; i < 2; i++)
                        {
                            int num8 = 100;
                            if (i == app.selAsk && app.sys_save[KEY_DIR_19] != 0)
                            {
                                num8 = this.icade_col_par_get();
                            }
                            this.draw_menu_icon_button(app, 198 + i, 280 + i * 300, 260, 100, 16 + i, 100, num8, 0, 0, 0, 0);
                        }
                    }
                    else
                    {
                        // Phases 2, 3 and 4 each choose a message. Any other phase above 1 shows
                        // no text but still draws pattern 196 and registers the touch area.
                        // Pattern 196 bobs 0 to 4 pixels, changing every 4 sysTim ticks, and touch
                        // area 16 spans the whole screen.
                        if (gameSystem.japan)
                        {
                            if (app.heal_auto_pha == 2)
                            {
                                this.drawStringCenter("HPを回復しました。", 480, 268);
                            }
                            else
                            {
                                if (app.heal_auto_pha == 3)
                                {
                                    this.drawStringCenter("全員のHPはすでに最大値です！", 480, 268);
                                }
                                else
                                {
                                    if (app.heal_auto_pha == 4)
                                    {
                                        this.drawStringCenter("回復マジックを使用できるキャラクターがいません！", 480, 268);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (app.heal_auto_pha == 2)
                            {
                                this.drawStringCenter("HP restored.", 480, 268);
                            }
                            else
                            {
                                if (app.heal_auto_pha == 3)
                                {
                                    this.drawStringCenter("Party's HP is already full!", 480, 268);
                                }
                                else
                                {
                                    if (app.heal_auto_pha == 4)
                                    {
                                        this.drawStringCenter("Recovery magic cannot be used on any character!", 480, 268);
                                    }
                                }
                            }
                        }
                        this.draw_ptn(app, 196, 790, 328 + app.sysTim / 4 % 5);
                        sys_key_req(16, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
                    }
                }
            }
        }
        // Any mode other than 1 uses the first layout. c_menu_return[0] and c_menu_return[1] each
        // pick an item by value, and a value with no branch draws nothing.
        if (mode != 1)
        {
            if (app.c_menu_return[0] != 0)
            {
                // The else branch covers gamPha equal to KEY_DIR_22 with mnuFlg 0. There, values
                // 3, 2 and 4 use their own positions and every other value draws nothing.
                if (app.gamPha != KEY_DIR_22 || app.mnuFlg != 0)
                {
                    if (app.c_menu_return[0] == 3)
                    {
                        // Item 0 needs title_jump to be 0 and either kakin_shop_flg set or mnuFlg
                        // 0. Anything else, including any nonzero title_jump, gives item 3.
                        if ((app.kakin_shop_flg != 0 || app.mnuFlg == 0) && app.title_jump == 0)
                        {
                            this.menu_ckpt_item_draw(app, 0, 0 - this.screen_ofx, 0 - this.screen_ofy, 2, 0, 8);
                        }
                        else
                        {
                            this.menu_ckpt_item_draw(app, 3, 0 - this.screen_ofx, 0, 2, 0, 8);
                        }
                    }
                    else
                    {
                        if (app.c_menu_return[0] == 2)
                        {
                            this.menu_ckpt_item_draw(app, 1, 10 - this.screen_ofx, 4 - this.screen_ofy, 2, 0, 8);
                        }
                        else
                        {
                            if (app.c_menu_return[0] == 4)
                            {
                                if (app.title_jump == 0)
                                {
                                    this.menu_ckpt_item_draw(app, 0, 0 - this.screen_ofx, 0 - this.screen_ofy, 0, 0, 8);
                                }
                                else
                                {
                                    this.menu_ckpt_item_draw(app, 3, 0 - this.screen_ofx, 0, 2, 0, 8);
                                }
                            }
                            else
                            {
                                if (app.c_menu_return[0] == 9)
                                {
                                    this.menu_ckpt_item_draw(app, 3, 0 - this.screen_ofx, 0, 2, 0, 8);
                                }
                                else
                                {
                                    if (app.c_menu_return[0] == 17)
                                    {
                                        // double_touch_init(true) is called only while
                                        // double_touch_chk_flg is false. The skip hint text is
                                        // drawn on every call with this value.
                                        if (!this.double_touch_chk_flg)
                                        {
                                            this.double_touch_init(true);
                                        }
                                        this.__setColor(app, 13421772);
                                        if (gameSystem.japan)
                                        {
                                            this._drawString("ダブルタップでスキップ", 700, 6);
                                        }
                                        else
                                        {
                                            this._drawString("Double tap to skip", 700, 6);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (app.c_menu_return[0] == 3)
                    {
                        this.menu_ckpt_item_draw(app, 0, 14 - this.disp_size_ofs, 6 - this.screen_ofy, 0, 0, 8);
                    }
                    else if (app.c_menu_return[0] == 2)
                    {
                        this.menu_ckpt_item_draw(app, 1, 10 - this.screen_ofx, 4 - this.screen_ofy, 0, 0, 8);
                    }
                    else if (app.c_menu_return[0] == 4)
                    {
                        this.menu_ckpt_item_draw(app, 0, 14 - this.disp_size_ofs, 6 - this.screen_ofy, 0, 0, 8);
                    }
                }
            }
            if (app.c_menu_return[1] != 0)
            {
                if (app.c_menu_return[1] == 5)
                {
                    this.menu_ckpt_item_draw(app, 35, 900, 118 - this.screen_ofy, 3, 0, 9);
                    this.icase_joy_act_req(105, 0);
                }
                else if (app.c_menu_return[1] == 6)
                {
                    this.menu_ckpt_item_draw(app, 7, 685, 18, 3, 0, 9);
                }
                else if (app.c_menu_return[1] == 16)
                {
                    this.menu_ckpt_item_draw(app, 0, 685, 18, 3, 0, 9);
                }
            }
        }
        else
        {
            // In mode 1, only value 3 of c_menu_return[0] draws anything, and its position depends
            // on mnuFlg.
            if (app.c_menu_return[0] != 0 && app.c_menu_return[0] == 3)
            {
                if (app.mnuFlg == 0)
                {
                    this.menu_ckpt_item_draw(app, 0, -this.disp_size_ofs, 0 - this.screen_ofy, 2, 0, 8);
                }
                else
                {
                    this.menu_ckpt_item_draw(app, 0, 0 - this.screen_ofx, 0, 2, 0, 8);
                }
            }
            if (app.c_menu_return[1] != 0)
            {
                if (app.c_menu_return[1] == 6)
                {
                    this.menu_ckpt_item_draw(app, 7, -this.screen_ofx + 9, 279, 4, 0, 9);
                }
                else
                {
                    if (app.c_menu_return[1] == 16)
                    {
                        this.menu_ckpt_item_draw(app, 4, -this.screen_ofx + 9, 279, 5, 0, 9);
                    }
                }
                // This is requested whenever c_menu_return[1] is nonzero, even for values other
                // than 6 and 16 that draw no item.
                this.xplay_btn_act_req(30, 1);
            }
        }
        // The screen-wide frame uses window_draw3 style 2097152, spanning screen_width by 640 from
        // -screen_ofx. It is drawn when efe_draw_flg is 0 and either a menu is open without
        // kakin_shop_flg, or title_jump is set.
        if (app.efe_draw_flg == 0)
        {
            if ((app.mnuFlg != 0 && app.kakin_shop_flg == 0) || app.title_jump != 0)
            {
                this.window_draw3(app, -this.screen_ofx, 0, this.screen_width, 640, 2097152);
            }
        }
    }
    /// <summary>
    /// Draws data as digits from right to left. Each pass takes data % 10 as the pattern index,
    /// draws it at psX and moves 14 pixels left, so psX is where the last digit goes. zketa is the
    /// minimum digit count, padded with zeros: data 7 with zketa 3 draws 7, 0, 0, which reads as
    /// 007.
    /// </summary>
    private void draw_kazu_big(gameSystem.GameLib app, int data, int zketa, int psX, int psY)
    {
        int num;
        while (true)
        {
            num = data % 10;
            data /= 10;
            this.draw_ptn(app, 0 + num, psX, psY);
            psX -= 14;
            if (zketa != 0)
            {
                zketa--;
            }
            // The test comes after the draw, so data 0 with zketa 0 still draws one 0. data 1234
            // with zketa 2 draws all four digits, because the loop stops only when both reach 0.
            if (data == 0 && zketa == 0)
            {
                break;
            }
        }
    }
}
