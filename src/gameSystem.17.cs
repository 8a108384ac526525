public partial class gameSystem
{
    /// <summary>
    /// Checks the two effect slots in columns 8 and 9 of the skill's row and returns 1 when the
    /// skill should not go ahead as aimed, or 0 when it can. A slot code from 4 to 7, or from 8 up
    /// to KEY_DIR_1, becomes a status mask (tbl1) and a counter index (tbl2) by subtracting 4 or 8,
    /// so the codes must fit the four- and seven-entry tables. When stat_ijyou_chr_num_chk returns
    /// 0 for the chosen side, the flag is raised, and a -2 search may retarget app.Attack_Target
    /// and clear the flag again.
    /// </summary>
    private int skill_kouka_tag_chk(GameLib app, int skl_idx, int tag, int chr_idx)
    {
        int kouka_flg = 0;
        int set_tag = tag;

        // A value in column 3 at or above KEY_DIR_0 widens the check from the given target to
        // every living character past btl_ply_max, and it also turns off the retarget search
        // below.
        if (skill_data_tbl[skl_idx][3] >= KEY_DIR_0)
        {
            set_tag = -1; //敵味方同時
        }

        int i = 0;
        // Slot 1 is only looked at while the flag is 1, because the break below ends the loop once
        // it is 0. If slot 0 fits neither code range, the flag is still 0 and the method returns 0
        // straight away. If slot 1 fits no range or its check returns nonzero, the 1 from slot 0
        // stays and is returned.
        for (; i < 2; ++i)
        {
            int kouka_type = 8 + i;
            if (skill_data_tbl[skl_idx][kouka_type] >= 4 && skill_data_tbl[skl_idx][kouka_type] <= 7)
            {
                int[] tbl1 = { KEY_DIR_4, KEY_DIR_20, 64, 128 };
                int[] tbl2 = { 10, 8, 9, 11 };
                if (stat_ijyou_chr_num_chk(app, tbl1[skill_data_tbl[skl_idx][kouka_type] - 4], 0, tbl2[skill_data_tbl[skl_idx][kouka_type] - 4], set_tag, chr_idx) == 0)
                {
                    kouka_flg = 1;
                    if (set_tag != -1)
                    {
                        // A tag of -2 returns the index of the first character that lacks the
                        // mask, or -1 if there is none, so a success both moves the attack there
                        // and cancels the failure.
                        int target = stat_ijyou_chr_num_chk(app, tbl1[skill_data_tbl[skl_idx][kouka_type] - 4], 0, tbl2[skill_data_tbl[skl_idx][kouka_type] - 4], -2, chr_idx);
                        if (target != -1)
                        {
                            app.Attack_Target = (short)target;
                            kouka_flg = 0;
                        }
                    }
                }
            }
            else if (skill_data_tbl[skl_idx][kouka_type] >= 8 && skill_data_tbl[skl_idx][kouka_type] <= KEY_DIR_1)
            {
                int[] tbl1 = { SYS_KEY_BUTTON_ON, SYS_KEY_BUTTON_OFF, 0, 2048, 0, 8192, 16384 };
                int[] tbl2 = { 3, 1, 0, 4, 0, 5, 0 };
                if (stat_ijyou_chr_num_chk(app, tbl1[skill_data_tbl[skl_idx][kouka_type] - 8], 0, tbl2[skill_data_tbl[skl_idx][kouka_type] - 8], set_tag, chr_idx) == 0)
                {
                    kouka_flg = 1;
                    if (set_tag != -1)
                    {
                        int target = stat_ijyou_chr_num_chk(app, tbl1[skill_data_tbl[skl_idx][kouka_type] - 8], 0, tbl2[skill_data_tbl[skl_idx][kouka_type] - 8], -2, chr_idx);
                        if (target != -1)
                        {
                            app.Attack_Target = (short)target;
                            kouka_flg = 0;
                        }
                    }
                }
            }
            if (kouka_flg == 0)
            {
                break;
            }
        }
        return kouka_flg;
    }

    /// <summary>
    /// Returns 1 when the given character, or the group it stands for, lacks the status bits in
    /// stat, or when it still has a running counter. The counter is only counted when the acting
    /// character's type (scr_hensu[1013 + scr_hensu[269 + chr_idx]]) is 0 or 6. A nonzero mode
    /// reads btl_chr_flg2, while 0 reads btl_chr_stat. A con_flg of -1 skips the counter test.
    /// </summary>
    private int stat_ijyou_chr_num_chk(GameLib app, int stat, int mode, int con_flg, int tag, int chr_idx)
    { //状態変化異常チェック
      //mode，状態確認関数のモード
      //con_flg，連続系状態異常フラグ
      //tag，0:ゼロチェック；-1:すべて；0未満:対象是検索；0以上:チェック対象
      //chr_idx，自分の対象キャラ位置
        int zero_cnt = 0;
        if (tag <= -1)
        {
            // Only indexes from btl_ply_max up to btl_chr_max are scanned, and characters whose HP
            // is zero or below are ignored.
            for (int i = app.btl_ply_max; i < app.btl_chr_max; ++i)
            {
                if (app.btl_chr_hp[i] > 0)
                {
                    int dat = app.btl_chr_flg2[i];
                    if (mode == 0)
                    {
                        dat = app.btl_chr_stat[i];
                    }
                    if ((dat & stat) == 0)
                    {
                        if (tag == -2)
                        {
                            // With tag -2 the first match is returned at once, so zero_cnt stays 0
                            // for that tag.
                            return i;
                        }
                        ++zero_cnt;
                    }
                    else if (con_flg != -1)
                    {
                        if (app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 0 || app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 6)
                        {
                            if (app.btl_chr_stat_counter[i][con_flg] > 0)
                            {
                                if (tag == -2)
                                {
                                    return i;
                                }
                                ++zero_cnt;
                            }
                        }
                    }
                }
            }

            // For type 0 or 6, one match is enough to return 1. Any other type needs every one of
            // the btl_mst_max characters to match. Example: btl_mst_max is 3 and two living ones
            // lack the bit, so zero_cnt is 2 and the method falls through to 0.
            if (app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 0 || app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 6)
            {
                if (zero_cnt > 0)
                {
                    return 1;
                }
            }
            else if (zero_cnt == app.btl_mst_max)
            {
                return 1;
            }
        }
        else
        {
            // tag is used directly as an index here, so it must name a valid battle slot.
            int dat = app.btl_chr_flg2[tag];
            if (mode == 0)
            {
                dat = app.btl_chr_stat[tag];
            }
            if ((dat & stat) == 0)
            {
                return 1;
            }

            if (con_flg != -1)
            {
                if (app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 0 || app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 6)
                {
                    if (app.btl_chr_stat_counter[tag][con_flg] > 0)
                    {
                        return 1;
                    }
                }
            }
        }

        // Telling -1 apart from 0 lets a -2 caller see that no target was found.
        if (tag == -2)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Walks four fixed item numbers in order. For each item held, it asks item_kouka_chr_chk for a
    /// party member who needs it. A hit writes Attack_Target and keeps the held-list index
    /// together, so both always describe the same item.
    /// </summary>
    private int support_item_tag_set(GameLib app)
    { //NPC支援アイテム、対象設定
        int[] tbl = { KEY_DIR_25, KEY_DIR_26, KEY_DIR_27, KEY_DIR_28 };
        int ret = -1;
        int i, p;
        for (i = 0; i < 4; ++i)
        {
            int item_no = tbl[i];
            p = have_item_list_idx_get(app, item_no, 1);
            if (p != -1)
            {
                int chk = item_kouka_chr_chk(app, app.have_item_list[p]);
                if (chk != -1)
                {
                    app.Attack_Target = (short)chk;
                    ret = p;
                    // When srnd(app) % 100 is 70 or more, the search goes on, and a later item
                    // that finds a target replaces both the index and the target. The result is -1
                    // only when no listed item found anyone.
                    if (srnd(app) % 100 < 70)
                    {
                        break;
                    }
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// i_idx is used as the row of item_effect_no_tbl, and column 2 holds the effect bits. Bits
    /// 8192, 16384 and 32768 pick the sort order in that priority, falling back to order 0
    /// (strength). The first living member in that order who lacks the paired btl_chr_stat bit is
    /// returned, or -1 if none does.
    /// </summary>
    private int item_kouka_chr_chk(GameLib app, int i_idx)
    { //道具，効果，キャラ負荷チェック
        int i;
        int ret = -1;
        int kouka = item_effect_no_tbl[i_idx][2];

        int chk = 0;
        if ((kouka & 8192) != 0)
        {
            chk = 1;
        }
        else if ((kouka & 16384) != 0)
        {
            chk = 2;
        }
        else if ((kouka & 32768) != 0)
        {
            chk = 3;
        }
        param_chr_sort_set(app, chk);

        // Effect bits pair with status bits as 4096 with 2, 8192 with 4, 16384 with 1, and 32768
        // with 8, and they are tested in that order for each member.
        for (i = 0; i < app.btl_ply_max; ++i)
        {
            if (app.btl_chr_hp[app.sort_chr_tbl[i]] > 0)
            {
                if ((kouka & 4096) != 0 && ((app.btl_chr_stat[app.sort_chr_tbl[i]] & 2) == 0))
                {
                    ret = app.sort_chr_tbl[i];
                    break;
                }
                if ((kouka & 8192) != 0 && ((app.btl_chr_stat[app.sort_chr_tbl[i]] & 4) == 0))
                {
                    ret = app.sort_chr_tbl[i];
                    break;
                }
                if ((kouka & 16384) != 0 && ((app.btl_chr_stat[app.sort_chr_tbl[i]] & 1) == 0))
                {
                    ret = app.sort_chr_tbl[i];
                    break;
                }
                if ((kouka & 32768) != 0 && ((app.btl_chr_stat[app.sort_chr_tbl[i]] & 8) == 0))
                {
                    ret = app.sort_chr_tbl[i];
                    break;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// An insertion sort of party indexes 0 to btl_ply_max-1 into sort_chr_tbl. Mode 0 orders by
    /// strength from highest down, and modes 1 to 3 order by def, agl or mdef from lowest up. Ties
    /// keep the lower index first, because the shifting stops on equal values. Any other mode only
    /// writes slot 0 and leaves the rest of the table as it was.
    /// </summary>
    private void param_chr_sort_set(GameLib app, int mode)
    { //ソート
        app.sort_chr_tbl[0] = 0;
        int j;
        if (mode == 0)
        {
            // Example: strengths 5, 9, 7. Index 1 shifts 0 to give [1,0]. Index 2 shifts 0 but
            // stops at 1 (9 is not below 7), giving [1,2,0].
            for (int i = 1; i < app.btl_ply_max; ++i)
            {
                j = i - 1;
                for (; j >= 0; --j)
                {
                    if (app.btl_chr_str[app.sort_chr_tbl[j]] < app.btl_chr_str[i])
                    {
                        app.sort_chr_tbl[j + 1] = app.sort_chr_tbl[j];
                    }
                    else
                    {
                        break;
                    }
                }
                // The table stores sbyte, so party indexes must fit that type.
                app.sort_chr_tbl[j + 1] = (sbyte)i;
            }
        }
        else if (mode == 1)
        {
            for (int i = 1; i < app.btl_ply_max; ++i)
            {
                j = i - 1;
                for (; j >= 0; --j)
                {
                    if (app.btl_chr_def[app.sort_chr_tbl[j]] > app.btl_chr_def[i])
                    {
                        app.sort_chr_tbl[j + 1] = app.sort_chr_tbl[j];
                    }
                    else
                    {
                        break;
                    }
                }
                app.sort_chr_tbl[j + 1] = (sbyte)i;
            }
        }
        else if (mode == 2)
        {
            for (int i = 1; i < app.btl_ply_max; ++i)
            {
                j = i - 1;
                for (; j >= 0; --j)
                {
                    if (app.btl_chr_agl[app.sort_chr_tbl[j]] > app.btl_chr_agl[i])
                    {
                        app.sort_chr_tbl[j + 1] = app.sort_chr_tbl[j];
                    }
                    else
                    {
                        break;
                    }
                }
                app.sort_chr_tbl[j + 1] = (sbyte)i;
            }
        }
        else if (mode == 3)
        {
            for (int i = 1; i < app.btl_ply_max; ++i)
            {
                j = i - 1;
                for (; j >= 0; --j)
                {
                    if (app.btl_chr_mdef[app.sort_chr_tbl[j]] > app.btl_chr_mdef[i])
                    {
                        app.sort_chr_tbl[j + 1] = app.sort_chr_tbl[j];
                    }
                    else
                    {
                        break;
                    }
                }
                app.sort_chr_tbl[j + 1] = (sbyte)i;
            }
        }
    }

    /// <summary>
    /// Copies 14 brain values into job_brain_tbl for the character in each of the six slots from
    /// scr_hensu[269]. Slots holding a negative value are skipped. Rows in job_brain_tbl_sub come
    /// in groups of three per type, and chr_brain_idx_tbl picks the row inside the group. Example:
    /// type 4 with sub-index 1 reads row 13.
    /// </summary>
    private void btl_brain_set(GameLib app)
    { //主觀情報設定
        for (int i = 0; i < 6; ++i)
        {
            int chr = app.scr_hensu[269 + i];
            if (chr >= 0)
            {
                int type = app.scr_hensu[1013 + chr];
                // Only the sixth slot remaps types 2, 4, 5, 8 and 10 to type 1 before the row is
                // chosen.
                if (i >= 5)
                {
                    if (type == 2 || type == 4 || type == 8 || type == 10 || type == 5)
                    {
                        type = 1;
                    }
                }
                int ofs = type * 3 + chr_brain_idx_tbl[chr];
                for (int j = 0; j < 14; ++j)
                {
                    app.job_brain_tbl[chr, j] = job_brain_tbl_sub[ofs, j];
                }
            }
        }
    }

    /// <summary>
    /// Same copy as btl_brain_set, for one character and an explicit type, without the sixth-slot
    /// remapping.
    /// </summary>
    private void btl_brain_chg(GameLib app, int chr, int no)
    { //主觀情報設定
        int ofs = no * 3 + chr_brain_idx_tbl[chr];
        for (int j = 0; j < 14; ++j)
        {
            app.job_brain_tbl[chr, j] = job_brain_tbl_sub[ofs, j];
        }
    }

    /// <summary>
    /// Maps bonus numbers 0 to 5 onto stat_add_set calls, and other numbers do nothing. Cases 3 and
    /// 5 pass 2 as the third argument where the others pass 1.
    /// </summary>
    private void bonus_status_up(GameLib app, int up_no, int idx)
    {
        switch (up_no)
        {
            case 0:
                stat_add_set(app, idx, 2, 1, 1);
                break;
            case 1:
                stat_add_set(app, idx, 3, 1, 1);
                break;
            case 2:
                stat_add_set(app, idx, 5, 1, 1);
                break;
            case 3:
                stat_add_set(app, idx, 0, 2, 1);
                break;
            case 4:
                stat_add_set(app, idx, 4, 1, 1);
                break;
            case 5:
                stat_add_set(app, idx, 1, 2, 1);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Each bit of flg loads its own group of images, and the bits are handled in a fixed order, so
    /// several can be combined in one call.
    /// </summary>
    private void char_font_set(GameLib app, int flg)
    {
        if ((flg & 1) != 0)
        {
            image_ptn_set_name_png(app, "set", KEY_DIR_ANA_ALL3, new_sys00_ptn, 134, 6, KEY_ALL_WORK_IDX);
        }
        if ((flg & 128) != 0)
        {
            image_ptn_set_name_png(app, "set", KEY_SENSOR_INIT, new_sys01_ptn, 0, 5, KEY_ALL_WORK_IDX);
            image_ptn_set_name_png(app, "set", KEY_DIR_ANA_ALL4, new_sys02_ptn, 230, 7, KEY_ALL_WORK_IDX);
            image_ptn_set_name_png(app, "set1", KEY_DIR_27, null, -1, KEY_DIR_13, KEY_ALL_WORK_IDX);
            // The map cell count is the screen size divided by 60, rounded up. A width of 960
            // gives (960+59)/60 = 16, and 961 gives 17.
            app.map_put_size_x = (short)((screen_width + 59) / 60);
            app.map_put_size_y = (short)((screen_height + 59) / 60);
            app.map_cel_size = 60;
            app.map_cel_line_x = (short)((screen_width + 59) / 60);
            mov_yuka_chk_init(app);
            app_image_load();
            menu_bup_img_set(app);
        }
        if ((flg & KEY_DIR_4) != 0)
        {
            shared_data.cut_cen_idx = 0;
            // cut_cen_data_flg is true only for the duration of the model load and is cleared
            // right after it.
            app.cut_cen_data_flg = true;
            // Load mode 2 is used when the slot holds a character whose value is at least
            // sys_save[KEY_DIR_31]. An empty slot (-1) or a lower value uses mode 1.
            if (app.scr_hensu[269 + app.ply_fbx_load_idx] != -1 && app.scr_hensu[269 + app.ply_fbx_load_idx] >= app.sys_save[KEY_DIR_31])
            {
                btl_chr_fbx_road_idx(app, 0, app.ply_fbx_load_idx, 2);
            }
            else
            {
                btl_chr_fbx_road_idx(app, 0, app.ply_fbx_load_idx, 1);
            }
            app.cut_cen_data_flg = false;
        }
        if ((flg & 2) != 0)
        {
            {
                int n = chr_ptn_idx_tbl.Length;
                // Row 0 is skipped, and entry 1 is then overwritten, so only entries from 2 onward
                // keep the value copied from the table.
                for (int i = 1; i < n; ++i)
                {
                    app.image_ptn[i] = chr_ptn_idx_tbl[i][0];
                }
            }
            app.image_ptn[1] = KEY_DIR_31;
        }
        if ((flg & KEY_DIR_20) != 0)
        {
            image_ptn_set_name_png(app, "set1", 11, null, -1, KEY_DIR_9, KEY_ALL_WORK_IDX);
            image_ptn_set_name_png(app, "set1", KEY_DIR_MOVE, kumo01_ptn, 346, KEY_DIR_12, KEY_ALL_WORK_IDX);
            if (app.map_op_del_flg)
            {
                image_ptn_set_name_png(app, "set1", KEY_DIR_27, null, -1, KEY_DIR_13, KEY_ALL_WORK_IDX);
                menu_bup_img_reset(app);
                app_image_load();
            }
        }
        if ((flg & 64) != 0)
        {
            image_ptn_set_name_png(app, "set1", 11, null, -1, KEY_DIR_7, KEY_ALL_WORK_IDX);
            // scr_hensu[299] is used as a 1-based index, so it must be at least 1 here.
            if (top_obj_make_area_tbl[app.scr_hensu[299] - 1][0] == 2)
            {
                image_ptn_set_name_png(app, "set1", KEY_DIR_MOVE, kumo02_ptn, 349, KEY_DIR_14, KEY_ALL_WORK_IDX);
            }
            else
            {
                image_ptn_set_name_png(app, "set1", KEY_DIR_MOVE, kumo00_ptn, 346, KEY_DIR_11, KEY_ALL_WORK_IDX);
            }
            if (app.map_op_del_flg)
            {
                image_ptn_set_name_png(app, "set1", KEY_DIR_27, null, -1, KEY_DIR_13, KEY_ALL_WORK_IDX);
                menu_bup_img_reset(app);
                app_image_load();
            }
        }
    }

    private void window_draw(GameLib app, int x, int y, int wh, int ht, int mode)
    {
    }
    private void name_window_draw(GameLib app, int x, int y, int wh, int ht)
    {
        draw_ptn(app, 233, x, y);
    }
    private void msg_window_draw(GameLib app, int x, int y, int mode)
    {
        // The scaling by 65535 with rounding gives a width of about screen_width*25. For 960 this
        // is 15728400*100+58982 divided by 65535, which is 24000.
        int val = (screen_width * 65535 / 4);
        int width = (val * 100 + 58982) / 65535;
        draw_ptn_sub(app, 311, x, y, width, 100, 0);
        fillRectGradationRGB(x, y + 3, screen_width, 186, 127, 0, 70, 70, 0);
    }

    private void cock_disp(GameLib app)
    {
        if (app.map_rewrite_flg != 0)
        {
            app.map_rewrite_flg = 0;
        }

        // cptDrw is cleared before cock_wrt runs. Afterwards, requested bits that cock_wrt did not
        // return are put back, and bits set during the call are kept. Example: a request of 0110
        // with a return of 0010 leaves 0100 pending.
        int val = app.cptDrw;
        app.cptDrw = 0;
        int ret = cock_wrt(app, val);
        app.cptDrw |= val & ~ret;

        if (app.scr_flg[59] != 0)
        {
            __setColor(app, 0);

            // Values 1 and 3 cover 960 by 640. Values 5 and 6 stop at 451+screen_ofy. Value 3 or 6
            // switches the color to 0xFFFFFF. Any other nonzero value only sets color 0 without
            // filling.
            if (app.scr_flg[59] == 1 || app.scr_flg[59] == 5)
            {
                if (app.scr_flg[59] == 5)
                {
                    _fillRect(0, 0, 960, 451 + screen_ofy);
                }
                else
                {
                    _fillRect(0, 0, 960, 640);
                }
            }
            else if (app.scr_flg[59] == 3 || app.scr_flg[59] == 6)
            {
                __setColor(app, 16777215);
                if (app.scr_flg[59] == 6)
                {
                    _fillRect(0, 0, 960, 451 + screen_ofy);
                }
                else
                {
                    _fillRect(0, 0, 960, 640);
                }
            }
        }

        if (app.btl_pha == KEY_DIR_5)
        {
            str_canvas_flush();
        }
        // Effects are drawn only when some bit is set and bit 128 is clear. They come after the
        // fill, so they show on top of it.
        if (app.efe_draw_flg != 0 && ((app.efe_draw_flg & 128) == 0))
        {
            efe_draw(app);
        }
        if (app.gamPha != KEY_DIR_22)
        {
            cock_waku_draw(app, 0);
        }

        map_name_ctrl(app);
        if (app.top_msg_tbl_cnt > 0)
        {
            top_msg_draw(app);
        }
    }
}
