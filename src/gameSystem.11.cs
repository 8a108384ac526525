public partial class gameSystem
{
    /// <summary>
    /// Draws a number right to left, one digit per call, starting at psX and stepping 13 pixels
    /// left each time. zketa is a minimum digit count that pads with zeros. Example: data -45 with
    /// zketa 3 draws 5, 4 and 0 at psX, psX-13 and psX-26, then "-" at psX-39. With zketa 0, a
    /// value of 0 still draws a single "0", because the do-while runs once.
    /// </summary>
    private void draw_kazu_str_sub(GameLib app, int data, int zketa, int psX, int psY, int type)
    {
        int minus = 0;
        // The sign is stripped first so the digit loop only ever sees a non-negative value; minus
        // remembers to draw the "-" after the digits.
        if (data < 0)
        {
            minus = 1;
            data *= -1;
        }
        do
        {
            int num = data % 10;
            @data /= 10;
            // 数字
            drawString_sub(app, "" + num, psX, psY, type);
            psX -= 13;
            // zketa only counts down toward zero. Once it reaches zero, the loop ends as soon as
            // the remaining value is also zero.
            if (zketa != 0)
            {
                zketa--;
            }
        } while (@data != 0 || zketa != 0);
        // psX has already moved one slot past the leftmost digit, so the minus sign lands just
        // left of the number.
        if (minus != 0)
        {
            drawString_sub(app, "-", psX, psY, type);
        }
    }
    /// <summary>
    /// Rebuilds a 64-bit millisecond count from the four consecutive 16-bit words of scr_hensu
    /// starting at index 280, lowest word first.
    /// </summary>
    private long get_game_time(GameLib app)
    {
        int i;
        var dat = new short[4];
        for (i = 0; i < 4; i++)
        {
            dat[i] = app.scr_hensu[280 + i];
        }
        long msec;
        // Each word is masked with 0xffff before shifting so a negative short adds its 16-bit
        // pattern, not a sign extension. Example: a word of -1 contributes 65535.
        msec = dat[0] & 0xffffL;
        msec |= (dat[1] & 0xffffL) << 16;
        msec |= (dat[2] & 0xffffL) << 32;
        msec |= (dat[3] & 0xffffL) << 48;
        return msec;
    }
    /// <summary>
    /// Adds the milliseconds elapsed since app.startGameTime to the stored total, then caps the
    /// result.
    /// </summary>
    private long now_get_game_time(GameLib app)
    {
        long msec = get_game_time(app);
        msec += currentTimeMillis() - app.startGameTime;

        // 3599999 * 1000 = 3,599,999,000. That is below 2^32, so the mask leaves it unchanged, and
        // any larger total is clamped to exactly this value.
        long work = 3599999;
        work *= 1000;
        work &= 0xffffffffL;

        if (msec >= work)
        {
            msec = work;
        }

        return msec;
    }
    /// <summary>
    /// Sets or clears one bit in a byte range of sdat that starts at idx and is len bytes long.
    /// Bits are numbered from 0 and are low-bit first within each byte. Example: bit 13 is byte
    /// idx+1, bit 5. A bit past the last byte of the range is ignored without writing.
    /// </summary>
    private void byte_bit_set(GameLib app, sbyte[] sdat, int idx, int len, int bit, int set)
    {
        int bitNum = 0;

        // After the decrement, len is the highest allowed byte offset, so the check below rejects
        // any bitNum greater than len-1.
        len--;
        bitNum = bit / 8;
        bit %= 8;
        if (len < bitNum)
        {
            return;
        }
        if (set == 0)
        {
            sdat[idx + bitNum] &= (sbyte)(~(1 << bit));
        }
        else
        {
            sdat[idx + bitNum] |= (sbyte)(1 << bit);
        }
    }
    /// <summary>
    /// Read counterpart of byte_bit_set with the same numbering. It returns 1 or 0, and 0 for a bit
    /// outside the range.
    /// </summary>
    private int byte_bit_get(GameLib app, sbyte[] sdat, int idx, int len, int bit)
    {
        int bitNum = 0;

        len--;
        bitNum = bit / 8;
        bit %= 8;
        if (len < bitNum)
        {
            return 0;
        }
        if ((sdat[idx + bitNum] & (1 << bit)) != 0)
        {
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Word version of byte_bit_set over len shorts, but bit numbers start at 1 here. Example: bit
    /// 17 becomes 16, which is word idx+1, bit 0. Bit 0 would become -1 and is not supported by
    /// this numbering.
    /// </summary>
    private void sint_bit_set(GameLib app, short[] sdat, int idx, int len, int bit, int set)
    {
        int bitNum = 0;

        bit--;
        len--;
        bitNum = bit / 16;
        bit %= 16;
        if (len < bitNum)
        {
            return;
        }
        if (set == 0)
        {
            sdat[idx + bitNum] &= (short)(~(1 << bit));
        }
        else
        {
            sdat[idx + bitNum] |= (short)(1 << bit);
        }
    }
    /// <summary>
    /// Read counterpart of sint_bit_set, using 1-based bits. gchr_Chara uses it on two scr_hensu
    /// words per map to test whether a treasure box is already open.
    /// </summary>
    private int sint_bit_get(GameLib app, short[] sdat, int idx, int len, int bit)
    {
        int bitNum = 0;

        bit--;
        len--;
        bitNum = bit / 16;
        bit %= 16;
        if (len < bitNum)
        {
            return 0;
        }
        if ((sdat[idx + bitNum] & (1 << bit)) != 0)
        {
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Joins two shorts into one int, low word first. The low word is read unsigned and the high
    /// word signed. Example: words {-1, 0} give 65535, and {0, -1} give -65536.
    /// </summary>
    private int sint_get(GameLib app, short[] sdat, int idx)
    {
        int data = (sdat[idx] & 0xffff) + sdat[idx + 1] * 65536;
        return data;
    }
    /// <summary>
    /// Inverse of sint_get. It stores the low 16 bits at idx and the high 16 bits at idx+1.
    /// </summary>
    private void sint_set(GameLib app, short[] sdat, int idx, int dat)
    {
        sdat[idx] = (short)(dat & 0xffff);
        sdat[idx + 1] = (short)((dat >> 16) & 0xffff);
    }
    /// <summary>
    /// Read, add and write back in the same two-word layout. The sum wraps within the 32-bit int.
    /// </summary>
    private void sint_add(GameLib app, short[] sdat, int idx, int add)
    {
        int data = (sdat[idx] & 0xffff) + sdat[idx + 1] * 65536;
        data += add;
        sdat[idx] = (short)(data & 0xffff);
        sdat[idx + 1] = (short)(data >> 16 & 0xffff);
    }
    /// <summary>
    /// Returns stored value minus chk, so callers test the sign: negative means below chk and zero
    /// means equal.
    /// </summary>
    private int sint_cmp(GameLib app, short[] sdat, int idx, int chk)
    {
        int data = (sdat[idx] & 0xffff) + sdat[idx + 1] * 65536;
        data -= chk;
        return data;
    }
    /// <summary>
    /// Reads siz bytes at idx as a little-endian unsigned number. Example: bytes {0x34, 0x12} with
    /// siz 2 give 0x1234. It loops from the highest byte down so each shift moves earlier bytes up.
    /// </summary>
    private int bdat_get(GameLib app, sbyte[] bdat, int idx, int siz)
    {
        int i = 0;
        int tmp = 0;
        for (i = siz - 1; i >= 0; i--)
        {
            tmp <<= 8;
            // Masking with 0xff keeps a negative sbyte from spreading sign bits into the upper
            // part of tmp.
            tmp |= (int)(((long)bdat[idx + i]) & 0xff);
        }
        return tmp;
    }
    /// <summary>
    /// Writes the lowest siz bytes of dat little-endian, matching bdat_get. Higher bytes of dat are
    /// dropped.
    /// </summary>
    private void bdat_set(GameLib app, sbyte[] bdat, int idx, int dat, int siz)
    {
        for (int i = 0; i < siz; i++)
        {
            bdat[idx] = (sbyte)(dat & 0xff);
            idx++;
            dat >>= 8;
        }
    }
    /// <summary>
    /// Sets or clears a bit in app.scr_flg. num is a 0-based bit offset from byte idx, so num 10
    /// touches scr_flg[idx+1], bit 2.
    /// </summary>
    private void bflg_set(GameLib app, int idx, int num, int bit)
    {
        int bitNum = num / 8;
        num %= 8;
        if (bit != 0)
        {
            app.scr_flg[idx + bitNum] |= (sbyte)(1 << num);
        }
        else
        {
            app.scr_flg[idx + bitNum] &= (sbyte)(~(1 << num));
        }
    }
    /// <summary>
    /// Returns 1 if the scr_flg bit addressed as in bflg_set is set, otherwise 0.
    /// </summary>
    private int bflg_chk(GameLib app, int idx, int num)
    {
        int bitNum = num / 8;
        num %= 8;
        if ((app.scr_flg[idx + bitNum] & (1 << num)) != 0)
        {
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Starts vibration only when sys_save[3] is non-zero and time is not 99. The time value itself
    /// is not passed on.
    /// </summary>
    private void vib_time_set(GameLib app, int time)
    {
        if (app.sys_save[3] != 0 && time != 99)
        { //9.21
            vib_set();
        }
    }
    private int warp_use_chk(GameLib app, int chr)
    {
        int ret = 0;
        return ret;
    }
    private int all_warp_use_chk(GameLib app)
    {
        int ret = 0;
        return ret;
    }
    /// <summary>
    /// scr_hensu[88] is a one-shot music request. A negative value means choose music from the
    /// current map in scr_hensu[299]. 99 means stop. Any other value is played as is and then
    /// cleared back to -1.
    /// </summary>
    private void map_bgm_req_set(GameLib app)
    {
        if (app.scr_hensu[88] < 0)
        {
            // The flag checks come before the plain map-0 case so their tracks take priority on
            // those maps.
            if (app.scr_hensu[299] == KEY_DIR_0/*12*/ && app.scr_flg[0x1D9] == 1)
            {
                bgm_req(app, 1);
            }
            else if (app.scr_hensu[299] == 0 && app.scr_flg[0x1C8] == 1)
            { //ゲームオーバー中
                bgm_req(app, 1);
            }
            else if (app.scr_hensu[299] == 0)
            { //かこい
                if (app.air_ship_ofy > 0)
                {
                    bgm_req(app, 7);  //飛行船に乗る
                }
                else
                {
                    bgm_req(app, 0);
                }
            }
            else
            {
                // Maps are numbered from 1 here, so map n reads map_bgm_tbl[n-1].
                bgm_req(app, map_bgm_tbl[app.scr_hensu[299] - 1]);
            }
        }
        else
        {
            if (app.scr_hensu[88] == 99)
            {
                bgm_stop(app);
            }
            else
            {
                bgm_req(app, app.scr_hensu[88]);
            }
            // Resetting to -1 means later calls fall back to map-based selection until a new
            // request is stored.
            app.scr_hensu[88] = -1;
        }
    }
    /// <summary>
    /// Picks the battle background for map_num. The default comes from btl_btbg_tbl. When the map's
    /// btl_btbg_chg_tbl row starts non-negative, the row is read as groups of background number,
    /// scr_stop indices and a closing -1. The first group listing the rectangle that holds the
    /// player wins. Example: a row {3, 0, 2, -1, 5, 1, -1} gives 3 in rectangle 2 and 5 in
    /// rectangle 1.
    /// </summary>
    private int btl_map_num_set(GameLib app, int map_num)
    {
        int jp = 0;
        int i = 0;
        int btNum = btl_btbg_tbl[map_num];
        int t = 0;
        int stopFlgNum = 9999;
        if (btl_btbg_chg_tbl[map_num][0] >= 0)
        {
            for (i = 0; i < app.scr_stop_cnt; i++)
            {
                // Rectangles are half-open: [0] and [1] are inclusive, [2] and [3] exclusive. Only
                // the first match is used.
                if (app.gchr_x[app.plyIdx] >= app.scr_stop[i][0] && app.gchr_x[app.plyIdx] < app.scr_stop[i][2] && app.gchr_y[app.plyIdx] >= app.scr_stop[i][1] && app.gchr_y[app.plyIdx] < app.scr_stop[i][3])
                {
                    stopFlgNum = i;
                    break;
                }
            }
            // stopFlgNum stays 9999 when the player is in no rectangle, so the default background
            // is kept.
            if (stopFlgNum < app.scr_stop_cnt)
            {
                i = 0;
                jp = 0;
                while (i < btl_btbg_chg_tbl[map_num].Length)
                {
                    // t is the background number that starts this group. The inner loop then walks
                    // its indices up to and past the -1, leaving i at the next group's start.
                    t = btl_btbg_chg_tbl[map_num][i++];
                    while (btl_btbg_chg_tbl[map_num][i++] != -1)
                    {
                        if (btl_btbg_chg_tbl[map_num][i - 1] == stopFlgNum)
                        {
                            jp = -1;
                            break;
                        }
                    }
                    if (jp == -1)
                    {
                        btNum = t;
                        break;
                    }
                }
            }
        }
        return btNum;
    }
    /// <summary>
    /// Clears per-screen character state before a screen's characters are created with gchr_Chara.
    /// The 150 slots cleared here match the slot limit that gchr_Chara enforces.
    /// </summary>
    private void gchr_init(GameLib app)
    {
        int i = 0;
        app.mag_atk_cnt = 0;
        app.ply_atr_now_eve = -1;
        app.quick_save_flg = 0;
        app.magTrg = app.movKey = 0;
        app.scr_flg[KEY_DIR_3/*15*/] = 0;
        app.iniMesFlg = 0;
        app.selSys = app.selMnu = app.selItm = 0;
        app.cptDrw = 0;
        app.mnuFlg = 0;
        for (i = 0; i < 150; i++)
        {
            app.gchr_flg[i] = 0;
            app.gchr_flg2[i] = 0;
        }
        for (i = 0; i < 4; i++)
        {
            app.map_item_max_keep_tbl[i][0] = 0;
            app.map_item_max_keep_tbl[i][1] = 0;
        }
        for (i = 0; i < KEY_DIR_20/*32*/; i++)
        {
            app.tbox_map_idx_tbl[i] = 0;
        }
        app.pshChr = -1;
        app.player_walk_end_flg = 0;
        app.eveChrCnt = 0;
        app.tboxIdx = -1;
        app.map_tbox_idx = -1;
        app.mov_vec = app.mov_joy_old = 0;
        move_chr_init(app);
        for (i = 0; i < 100; i++)
        {
            app.worp_flg[i] = 0;
        }
        app.worp_chr_idx = -1;
        app.worp_snd_flg = 0;
        // 150 is one past the last slot. gchr_Chara lowers these to the smallest matching slot, so
        // 150 means none was found.
        app.mst_chr_idx = app.obj_chr_idx = 150;
        app.scr_hensu[84] = -1;
        fukidasi_ctrl(app, -1);
        for (i = 0; i < 8; i++)
        {
            app.mimic_idx_tbl[i] = -1;
        }
        kakoi_init(app);
        kotei_flo_init(app);
        ship_btn_ctrl_init(app);
        app.heal_auto_pha = 0;
        eat_data_init(app);
    }
    /// <summary>
    /// Creates character slot num from map data given in tile units. Each tile is 60 position
    /// units. It stores every per-slot field, then branches on the slot, image and type to handle
    /// the player, special characters, treasure boxes and enemies. It ends by calling gchr_hig_get
    /// for the final position. Slots of 150 or more are ignored.
    /// </summary>
    private void gchr_Chara(GameLib app, int num, short x, short y, sbyte image_num, sbyte muki, sbyte char_type, sbyte move_type, short char_hp, short char_str, short char_def1, short char_def2, short char_spd, sbyte char_think, sbyte char_dam, sbyte char_alp, short char_eve, sbyte char_ang)
    {
        int mapItemNum = 0, itemIdx = 0;
        short s_x;
        short s_y;
        if (num >= 150)
        {
            return;
        }
        x *= 60;
        y *= 60;
        // Flag pairs for gchr_flg and gchr_flg2, chosen by char_think. Values 1 to 7 pick a row,
        // and 0 adds nothing.
        int[,] flgs = { { USER_KEY_BUTTON_MAX, 0 }, { SYS_KEY_BUTTON_ON, 0 }, { 128, 0 }, { 128, 8 }, { 192, 8 }, { 0x200000, 0 }, { 0x400000, 0 } };
        // On a warp, the map-given start is saved in scr_hensu 1111, 1112 and 316, and the player
        // is placed at worpPos instead when it is set. worpFlg is cleared so this happens once.
        if (num == app.plyIdx && app.worpFlg != 0)
        {
            app.scr_hensu[1111] = x;
            app.scr_hensu[1112] = y;
            app.scr_hensu[316] = muki;
            if (app.worpPosX >= 0)
            {
                x = (short)app.worpPosX;
                y = (short)app.worpPosY;
                muki = app.worpMuki;
            }
            if (app.worpFlg == 2)
            {
                app.worpWalk = 0;
                app.quick_save_flg = 2;
            }
            app.worpFlg = 0;
        }
        app.gchr_spc[num] = -1;
        // Type 5 records move_type in gchr_spc. Move types 5 and 6 become type 4 with move 1,
        // which sends them to sp_chr_req further down.
        if (char_type == 5)
        {
            app.gchr_spc[num] = move_type;
            switch (move_type)
            {
                case 5:
                case 6:
                    char_type = 4;
                    move_type = 1;
                    break;
            }
        }
        app.gchr_eve[num] = (sbyte)char_eve;
        app.gchr_flg[num] |= 0x01;
        app.gchr_image_num[num] = image_num;
        app.gchr_ofs_x[num] = 0;
        app.gchr_ofs_y[num] = 0;
        // A value over 100 is a pixel offset of value-100 kept apart in gchr_ofs_x. Otherwise it
        // shifts the position itself. The same rule applies to char_spd for y.
        if (char_def2 > 100)
        {
            app.gchr_ofs_x[num] = (sbyte)(char_def2 - 100);
        }
        else
        {
            x += char_def2;
        }
        if (char_spd > 100)
        {
            app.gchr_ofs_y[num] = (sbyte)(char_spd - 100);
        }
        else
        {
            y += char_spd;
        }

        app.gchr_make_x[num] = s_x = x;
        app.gchr_make_y[num] = s_y = y;
        app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki;
        app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang;
        app.gchr_move_type[num] = move_type;
        app.gchr_ptn_cnt[num] = 0;
        app.gchr_think_cnt[num] = 0;
        app.gchr_act_cnt[num] = app.gchr_stp_cnt[num] = app.gchr_muki_chg[num] = 0;
        app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x;
        app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y;
        app.gchr_char_type[num] = char_type;
        app.gchr_atr_type[num] = 1;
        // char_str and char_def1 carry the collision size in tiles, converted to position units
        // like x and y.
        app.gchr_atr_size_x[num] = char_str * 60;
        app.gchr_atr_size_y[num] = char_def1 * 60;
        if (char_think != 0) //0はフラグ無し
        {
            app.gchr_flg[num] |= flgs[char_think - 1, 0];
            app.gchr_flg2[num] |= flgs[char_think - 1, 1];
        }

        // char_alp is read as an unsigned byte. Values over 100 set flag 0x40000000 and keep
        // value-100. Example: sbyte -106 is 150, which gives alpha 50 with the flag.
        if (char_alp != 0)
        {
            int ca = char_alp & 255;
            if (ca > 100)
            {
                char_alp = (sbyte)(ca - 100);
                app.gchr_flg[num] |= 0x40000000;
            }
        }
        // 0, negative or over 100 mean fully opaque (100), and 1 means fully transparent (0).
        if (char_alp <= 0 || char_alp > 100)
        {
            char_alp = 100;
        }
        else if (char_alp == 1)
        {
            char_alp = 0;
        }
        app.gchr_alpha[num] = char_alp;

        // HP is stored at ten times the given value. Later branches overwrite it, for example with
        // 1 for the player.
        app.gchr_hp[num] = app.gchr_hp_max[num] = (short)(char_hp * 10);
        app.gchr_spd[num] = app.gchr_bas_spd[num] = (short)4 * 3;
        app.gchr_make_z[num] = app.gchr_old_z[num] = app.gchr_object_z[num] = app.gchr_z[num] = app.gchr_bef_z[num] = 0;
        app.gchr_add_pru[num] = 0;
        app.gchr_add_pru_cnt[num] = app.gchr_rot_add[num] = app.gchr_rot_add_frame[num] = 0;
        app.gchr_talk_flg[num] = -1;
        app.gchr_ang_idx[num] = 0;
        app.gchr_blend_add_cnt[num] = 0;

        if (num == app.plyIdx)
        {
            //主人公
            app.con_mst_flg = 0;
            // When continuing, the player's position, start point and facing come from scr_hensu
            // 294-297 and 1110, the same fields written back below. The continue flag is then
            // cleared so only one creation uses them.
            if (app.continue_flg != 0)
            {
                app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x = (short)app.scr_hensu[294];
                app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y = (short)app.scr_hensu[295];
                s_x = (short)app.scr_hensu[296];
                s_y = (short)app.scr_hensu[297];
                app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki = (sbyte)app.scr_hensu[1110];
                app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang = (sbyte)0;
                app.con_mst_flg = 1;
                
                app.continue_flg = 0;
                app.quick_save_cansel = 0;
                app.ply_old_x = x;
                app.ply_old_y = y;
            }
            else if (app.worpWalk != 0)
            {
                // Even facings move along x and odd facings along y, by worpWalk/4 tiles. Example:
                // worpWalk 8 and muki 2 give x += (2-1)*2*60 = 120, while muki 0 gives -120. Muki
                // 1 moves y forward and muki 3 moves it back.
                if ((muki & 1) == 0)
                {
                    x += (short)((muki - 1) * (app.worpWalk / 4) * 60);
                    app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x;
                }
                else
                {
                    y += (short)((2 - muki) * (app.worpWalk / 4) * 60);
                    app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y;
                }
            }
            if (app.scr_hensu[299] == 0)
            {
                app.scr_hensu[251] = app.gchr_x[app.plyIdx];
                app.scr_hensu[252] = app.gchr_y[app.plyIdx];
            }
            app.gchr_hp[num] = app.gchr_hp_max[num] = 1;
            // Saves the final position, start point and facing so a later continue can restore
            // them.
            app.scr_hensu[294] = x;
            app.scr_hensu[295] = y;
            app.scr_hensu[296] = app.gchr_make_x[app.plyIdx] = s_x;
            app.scr_hensu[297] = app.gchr_make_y[app.plyIdx] = s_y;
            app.scr_hensu[1110] = muki;
            chara_worp(app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
            app.gchr_flg[num] |= 24576;
            app.gchr_atr_type[num] = 1;
            app.scr_hensu[92] = app.gchr_muki[app.plyIdx];
            gctrl_play_make(app, num);
        }
        else if (num == 1 && image_num == 98)
        {
            //影のリーダー
            app.gchr_make_x[num] = app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x = (short)app.scr_hensu[253];
            app.gchr_make_y[num] = app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y = (short)app.scr_hensu[254];
            app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki = (sbyte)app.scr_flg[KEY_DIR_27/*39*/];
            app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang = (sbyte)0;
            app.gchr_flg[num] |= USER_KEY_BUTTON_MAX;
        }
        else if (num == 2 && image_num == 99)
        {
            //犬
            app.gchr_make_x[num] = app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x = (short)app.scr_hensu[93];
            app.gchr_make_y[num] = app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y = (short)app.scr_hensu[94];
            app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki = (sbyte)app.scr_flg[KEY_DIR_28/*40*/];
            app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang = (sbyte)0;
            app.gchr_flg[num] |= USER_KEY_BUTTON_MAX;
            app.image_ptn[app.gchr_image_num[num]] = KEY_DIR_17/*29*/;
        }
        else if (image_num == 99)
        {
            //前回の犬
            if (app.scr_flg[KEY_DIR_25/*37*/] != 2)
            {
                app.image_ptn[app.gchr_image_num[num]] = KEY_DIR_17/*29*/;
            }
        }
        else if (image_num == KEY_SENSOR_INIT/*54人形*/ || image_num == KEY_DIR_MAX/*56鞄*/)
        {
            //宝箱(人形、鞄)
            if (app.tboxIdx == -1)
            {
                app.tboxIdx = num;
            }
            mapItemNum = get_map_item_num(app, app.scr_hensu[299], app.scr_hensu[300]);
            itemIdx = num - app.tboxIdx + mapItemNum;
            int cnt = get_map_item_cnt(app, app.scr_hensu[299], app.scr_hensu[300]);
            // The limit of 32 matches the 32 bits in the two words. A box past the map's item
            // count is treated as unopened.
            if (itemIdx < KEY_DIR_20/*32*/ && (num - app.tboxIdx) < cnt && sint_bit_get(app, app.scr_hensu, 319 + app.scr_hensu[299] * 2, 2, itemIdx + 1) != 0)
            {
                tbx_open_set(app, num);
                mini_map_point_set(app, x, y, app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], -1);
            }
            else
            {
                mini_map_point_set(app, x, y, app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], 3);
            }
            map_item_max_add(app, char_dam - 1, itemIdx);
        }
        else if (char_type == KEY_DIR_0)
        {
            mini_map_point_set(app, app.gchr_x[num], app.gchr_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], 2);
        }
        else if (char_type == KEY_DIR_1/*13敵キャラtにセットされる*/)
        {
            // Per the source comment, the object is not shown on the next screen. Move types 0 to
            // 2 record the warp character or the lowest slot in each group, then become type 2
            // with move 1. Type 3 is left unchanged.
            app.gchr_flg2[num] = 2; //前画面のオブジェクトだった場合次の画面には表示しない
            switch (move_type)
            {
                case 0:
                    app.worp_chr_idx = num;
                    app.gchr_flg[num] |= 0x10;
                    app.gchr_char_type[num] = 2;
                    app.gchr_move_type[num] = 1;
                    break;
                case 1:
                    if (app.mst_chr_idx > num)
                    {
                        app.mst_chr_idx = num;
                    }
                    app.gchr_flg[num] |= 0x10;
                    app.gchr_char_type[num] = 2;
                    app.gchr_move_type[num] = 1;
                    break;
                case 2:
                    if (app.obj_chr_idx > num)
                    {
                        app.obj_chr_idx = num;
                    }
                    app.gchr_flg[num] |= 0x10;
                    app.gchr_char_type[num] = 2;
                    app.gchr_move_type[num] = 1;
                    break;
                case 3:
                    break;
            }
        }
        else if (char_type == 4)
        {
            sp_chr_req(app, num);
        }
        else if (move_type == 5)
        {
            mov_flor_init(app, num);
        }
        else if (move_type >= 10 && move_type <= KEY_DIR_1/*13*/)
        {
            app.gchr_hp[num] = 1;
            app.gchr_spd[num] = app.gchr_bas_spd[num] = 6;
        }
        gchr_hig_get(app, num, app.gchr_x[num], app.gchr_y[num]);
    }
    /// <summary>
    /// Swaps a closed box image for its open image using a table that ends at -1, and sets flag
    /// 0x20000000. An image not in the table becomes 0.
    /// </summary>
    private void tbx_open_set(GameLib app, int num)
    {
        sbyte[][] openType = new sbyte[][] { new sbyte[] { KEY_SENSOR_INIT/*54*/, KEY_DIR_ALL/*55*/ }/*人形*/, new sbyte[] { KEY_DIR_MAX/*56*/, 57 }/*鞄*/, new sbyte[] { -1, 0 } };
        int i = 0;
        sbyte openNum = 0;
        for (; openType[i][0] != -1; i++)
        {
            if (app.gchr_image_num[num] == openType[i][0])
            {
                openNum = openType[i][1];
                break;
            }
        }
        app.gchr_image_num[num] = openNum;
        app.gchr_flg[num] |= 0x20000000;
    }
    /// <summary>
    /// Returns the map's two box words as one int. The word at 320 + map*2 is the high half, so bit
    /// n-1 here equals sint_bit_get bit n.
    /// </summary>
    private int tbx_bit_data_get(GameLib app, int mapNum)
    {
        int i = 0;
        int data = 0;
        for (i = 1; i >= 0; i--)
        {
            data <<= 16;
            data |= app.scr_hensu[319 + i + mapNum * 2] & 0xffff;
        }
        return data;
    }
    private bool gchr_chk_life(GameLib app, int num)
    {
        // True only when masking with KEY_DIR_5 leaves exactly 1, so bit 0 must be set and every
        // other bit of the mask clear.
        if ((app.gchr_flg[num] & KEY_DIR_5/*17*/) == 1)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Moves a character back to its creation position, facing and angle.
    /// </summary>
    private void gchr_Reset(GameLib app, int num)
    {
        // The hit area is cleared while the object position still holds the old spot. Clearing
        // after the reset would clear the start area instead.
        set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], false);
        app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = app.gchr_make_x[num];
        app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = app.gchr_make_y[num];
        app.gchr_muki[num] = app.gchr_move_muki[num] = app.gchr_make_muki[num];
        app.gchr_ang[num] = app.gchr_make_ang[num];
    }
    private void top_draw_chr_init(GameLib app)
    {
        app.top_draw_cnt = 0;
    }
    /// <summary>
    /// Queues up to two characters to draw later, above other drawing. Extra requests are dropped.
    /// The current trans_mode is captured per entry.
    /// </summary>
    private void top_draw_chr_req(GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int img_mode)
    {
        if (app.top_draw_cnt < 2)
        {
            int cnt = app.top_draw_cnt;
            app.top_draw_idx[cnt] = idx;
            app.top_draw_x[cnt] = x;
            app.top_draw_y[cnt] = y;
            app.top_draw_pat[cnt] = pat;
            app.top_draw_alpha[cnt] = alpha;
            app.top_draw_rgb_alpha[cnt] = rgb_alpha;
            app.top_draw_kage[cnt] = kage;
            app.top_draw_mode[cnt] = app.trans_mode;
            app.top_draw_img_mode[cnt] = (short)img_mode;
            app.top_draw_cnt++;
        }
    }
    /// <summary>
    /// Draws the queued entries in order, restoring each entry's trans_mode, then sets trans_mode
    /// back to 0. The count is not reset here, so top_draw_chr_init must empty the queue.
    /// </summary>
    private void top_draw_chr_disp(GameLib app)
    {
        for (int i = 0; i < app.top_draw_cnt; i++)
        {
            app.trans_mode = app.top_draw_mode[i];
            // Only an entry with both alpha values at 100 uses the plain draw_chr path. Image-mode
            // entries call draw_ptn_sub2 with the same arguments either way.
            if (app.top_draw_alpha[i] == 100 && app.top_draw_rgb_alpha[i] == 100)
            {
                if (app.top_draw_img_mode[i] == 0)
                {
                    draw_chr(app, app.top_draw_idx[i], app.top_draw_x[i], app.top_draw_y[i], app.top_draw_pat[i], app.top_draw_kage[i], 0);
                }
                else
                {
                    draw_ptn_sub2(app, app.top_draw_pat[i], app.top_draw_x[i], app.top_draw_y[i], 100, 100, 0, app.top_draw_alpha[i], app.top_draw_rgb_alpha[i], 0, 0, 0, 0, 0, 0);
                }
            }
            else
            {
                if (app.top_draw_img_mode[i] == 0)
                {
                    draw_chr_alpha(app, app.top_draw_idx[i], app.top_draw_x[i], app.top_draw_y[i], app.top_draw_pat[i], app.top_draw_alpha[i], app.top_draw_rgb_alpha[i], app.top_draw_kage[i], 0);
                }
                else
                {
                    draw_ptn_sub2(app, app.top_draw_pat[i], app.top_draw_x[i], app.top_draw_y[i], 100, 100, 0, app.top_draw_alpha[i], app.top_draw_rgb_alpha[i], 0, 0, 0, 0, 0, 0);
                }
            }
        }
        app.trans_mode = 0;
    }
    /// <summary>
    /// Draws character pattern pat from image idx with alpha and an optional shadow. chr_ptn holds
    /// six entries per pattern: entries 0 and 1 go straight to SprReqSub, 2 and 3 are width and
    /// height read unsigned, and 4 and 5 are the anchor subtracted from x and y.
    /// </summary>
    private void draw_chr_alpha(GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int kage_ofy)
    {
        int cx, cy, csx, csy;
        pat *= 6;
        csy = (chr_ptn[pat + 3] & 0xff);
        cx = chr_ptn[pat + 4];
        cy = chr_ptn[pat + 5];
        csx = (chr_ptn[pat + 2] & 0xff);
        int sofx = -screen_ofx;
        int endpoint = app.scr_put_dot_size_x;
        // When zoomed, the visible range grows by half a screen width on each side so sprites near
        // the edge are not culled.
        if (layer_zoom[1] != 1 || zoom_normal_flg != 0)
        {
            sofx = -screen_ofx - screen_width / 2;
            endpoint = app.scr_put_dot_size_x + screen_width / 2;
        }
        // The clipped width only decides the early return. A sprite whose left end is past
        // endpoint, or whose right end is at or left of sofx, is skipped.
        if (x - cx + csx > endpoint)
        {
            csx = endpoint - (x - cx);
            if (csx <= 0)
            {
                return;
            }
        }
        else
        {
            if (x - cx + csx <= sofx)
            {
                return;
            }
        }
        // Screen offsets are added after culling, so the culling tests use unshifted coordinates.
        x += app.scr_ofs_x;
        y += app.scr_ofs_y;
        if (kage != 0)
        {
            // The shadow uses pattern 75 at 70 percent of the sprite's alpha. Example: alpha 50
            // gives a shadow alpha of 35.
            int kageAlpha = 70 * alpha / 100;
            draw_ptn_sub2(app, 75, x - cx, y + kage_ofy, 100, 100, 0, kageAlpha, 100, 0, 0, 0, 0, 0, 0);
        }
        // trans_mode 4 sets the flip flag only around this draw and is cleared after SprReqSub.
        // Because 4 & 3 is 0, it adds no rotation.
        if (app.trans_mode == 4)
        {
            shared_data.sprite_hanten_flg = 1;
        }
        int hx = 0;
        int hy = 0;
        // The low two bits pick a rotation in 90-degree steps around the sprite's centre, so a
        // value of 3 gives 270 degrees.
        int t = app.trans_mode & 3;
        if (t != 0)
        {
            csx = (chr_ptn[pat + 2] & 0xff);
            t *= 90;
            hx = csx / 2;
            hy = csy / 2;
        }
        // alpha_mode 1 selects blend value 4096 for SprReqSub. Any other mode passes 0.
        int blend_type = (shared_data.alpha_mode == 1) ? 4096 : 0;
        SprReqSub(shared_data.all_img[idx], x - cx, y - cy, chr_ptn[pat], chr_ptn[pat + 1], chr_ptn[pat + 2], csy, hx, hy, 100, 100, t, -1, blend_type, alpha, rgb_alpha);
        shared_data.sprite_hanten_flg = 0;
    }
}
