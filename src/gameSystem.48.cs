using System.IO;
using System;
using UnityEngine;
using Random = System.Random;

public partial class gameSystem
{
    //---======----======----======----======---- 上空表示 ----======----======----======----======---- 
    private void map_top_obj_draw(GameLib app)
    {
        int i = 0, j = 0, k = 0, ptn = -1;
        // Rain jitter: about half a pixel left, none, or half a pixel right. 32767 / 65535 is just
        // under 0.5.
        int[] rand_x = new int[3] { -32767, 0, 32767 };
        int wind = 0;
        int n, idx, ix, img, tno, col, cnt, span;
        int[] kumo2_ctrl_work = new int[3];

        if (app.map_top_obj_on != 0)
        {
            app.map_top_obj_make_time++;

            if (app.map_top_obj_type == 0 || app.map_top_obj_type == 3)
            {
                if (app.map_top_obj_make_time % 600 == 0)
                {
                    // A storm can only begin on every 600th frame and only from mode 0, with a
                    // chance of KEY_DIR_18 in 100 per check.
                    if (app.map_top_obj_type == 3 && app.map_top_obj_mode == 0 && srnd(app) % 100 < KEY_DIR_18)
                    {
                        //--- 雷作成
                        app.map_top_obj_mode = 1;
                    }

                    // In type 3, new clouds stop while the sequence in modes 1 to 3 runs.
                    if (app.map_top_obj_type == 0 || app.map_top_obj_mode == 0)
                    {
                        k = srnd(app) & 7;
                        ptn = top_obj_make_tbl[k, 1] + (srnd(app) % 3);
                        if (layer_zoom[1] != 1f || zoom_normal_flg != 0)
                        {
                            i = app.scr_x - (screen_width / 2) + top_obj_make_tbl[k, 0] * 2 + srnd(app) % KEY_ALL_WORK_IDX - 60;
                            j = app.scr_y - 320 - get_ptn_height(app, ptn) * 2;
                       }
                        else
                        {
                            i = (app.scr_x) + top_obj_make_tbl[k, 0] + srnd(app) % KEY_ALL_WORK_IDX - 60;
                            j = app.scr_y - get_ptn_height(app, ptn) * 2;
                        }
                        // Positions are stored as pixels times 65535, so pixel 100 becomes 6553500
                        // and dividing by 65535 gives 100 back. Speeds use the same scale.
                        map_top_obj_make(app, 0, i * 65535, j * 65535, ptn, top_obj_make_tbl[k, 2], top_obj_make_tbl[k, 3]);
                    }
                }

                // Type 3 sequence: mode 1 darkens for 10 frames. Mode 2 spawns forest rows, and on
                // each 300th frame it may end with a chance of KEY_DIR_28 in 100. Mode 3 lasts
                // KEY_DIR_8 frames, then returns to 0. map_top_obj_draw2 reads
                // map_top_obj_sub_time for the fade in each mode.
                if (app.map_top_obj_type == 3 && app.map_top_obj_mode >= 1)
                {
                    //--- 森
                    if (app.map_top_obj_mode == 3)
                    {
                        //--- 森解除
                        app.map_top_obj_sub_time++;
                        if (app.map_top_obj_sub_time >= KEY_DIR_8)
                        {
                            app.map_top_obj_mode = 0;
                            app.map_top_obj_sub_time = 0;
                        }
                    }
                    else if (app.map_top_obj_mode == 1)
                    {
                        //--- 暗転
                        app.map_top_obj_sub_time++;
                        if (app.map_top_obj_sub_time >= 10)
                        {
                            app.map_top_obj_mode = 2;
                            app.map_top_obj_sub_time = 0;
                        }
                    }
                    else if (app.map_top_obj_mode == 2)
                    {
                        if (app.map_top_obj_make_time % 300 == 0 && srnd(app) % 100 < KEY_DIR_28)
                        {
                            //--- 森解除
                            app.map_top_obj_mode = 3;
                            app.map_top_obj_sub_time = 0;
                        }
                        if (app.map_top_obj_make_time % 5 == 0)
                        {
                            // This block runs only on multiples of 5, so ptn is only 0 or 5, and
                            // every other row of forest objects is shifted left by half the column
                            // spacing. With a width of 960 and k columns, the spacing is 1440 / k.
                            ptn = app.map_top_obj_make_time % 10;

                            k = KEY_DIR_12;
                            for (j = 0; j < k; j++)
                            {
                                i = -screen_ofx - (screen_width / 2) + ((screen_width + screen_width / 2) / k) * j + srnd(app) % KEY_DIR_8 - 10 -
                                      (((screen_width + screen_width / 2) / k / 10) * ptn);
                                ix = -screen_ofy - KEY_DIR_ANA_ALL + srnd(app) % KEY_DIR_18;
                                idx = map_top_obj_make(app, 3, i * 65535, ix * 65535, -1,
                                       (KEY_DIR_8 - (srnd(app) % KEY_DIR_8 - 10)) * 65535, (KEY_DIR_28 - (srnd(app) % KEY_DIR_8 - 10)) * 65535);
                                // A negative index means nothing was made, so no work slot is
                                // written.
                                if (idx >= 0)
                                {
                                    // The work value is passed to draw_ptn_sub2 as the
                                    // second-to-last argument when map_top_obj_draw2 draws this
                                    // slot.
                                    app.map_top_obj_work[idx] = 330;
                                }
                            }
                        }
                    }
                }
            }
            else if (app.map_top_obj_type == 1)
            {
                //--- 雨
                if (app.map_top_obj_make_time % KEY_DIR_8 == 0)
                {
                    if (layer_zoom[1] != 1f || zoom_normal_flg != 0)
                    {
                        // Wider screens get more drops so the 80-pixel spacing still covers the
                        // width: 4 extra from 1136, 2 extra from 1067.
                        k = KEY_DIR_12;
                        if (screen_width >= 1136) {
                            k += 4;
                        } else if (screen_width >= 1067) {
                            k += 2;
                        }
                        for (i = 0; i < k; i++)
                        {
                            // Pattern 220 or 221 is picked at random. Drops fall 2 to 4 pixels per
                            // frame, plus the jitter added in the update loop.
                            map_top_obj_make(app, 1, ((i + 1) * 80 - srnd(app) % 70 - (screen_width / 2 + (screen_ofx))) * 65535, (-40 + srnd(app) % KEY_DIR_18 - (320 + (screen_ofy))) * 65535, 220 + (srnd(app) & 1), 0, (srnd(app) % 3 + 2) * 65535);
                        }
                    }
                    else
                    {
                        k = KEY_DIR_0;
                        if (screen_width >= 1136) {
                            k += 2;
                        } else if (screen_width >= 1067) {
                            k += 1;
                        }
                        for (i = 0; i < k; i++)
                        {
                            map_top_obj_make(app, 1, ((i + 1) * 80 - srnd(app) % 70 - screen_ofx) * 65535, (-40 + srnd(app) % KEY_DIR_18 - screen_ofy) * 65535, 220 + (srnd(app) & 1), 0, (srnd(app) % 3 + 2) * 65535);
                        }
                    }
                }
            }
            else if (app.map_top_obj_type == 2)
            {
                //--- 浮遊毒ガス
                if (app.map_top_obj_make_time % 600 == 0)
                {
                    // Gas uses rows 8 to 15 of top_obj_make_tbl. Clouds use rows 0 to 7.
                    k = (srnd(app) & 7) + 8;
                    // A random control row 0 to 7 is packed above the pattern number. When
                    // drawing, it is read back as tno to pick a kumo2_ctrl_tbl row.
                    ptn = top_obj_make_tbl[k, 1] | (srnd(app) & 7) << KEY_DIR_12;
                    if (layer_zoom[1] != 1f || zoom_normal_flg != 0)
                    {
                        i = app.scr_x - (screen_width / 2) + top_obj_make_tbl[k, 0] * 2 + srnd(app) % KEY_ALL_WORK_IDX - 60;
                        j = app.scr_y - 320 - get_ptn_height(app, (ptn & 0xffffff));
                    }
                    else
                    {
                        i = (app.scr_x) + top_obj_make_tbl[k, 0] + srnd(app) % KEY_ALL_WORK_IDX - 60;
                        j = app.scr_y - get_ptn_height(app, (ptn & 0xffffff));
                    }
                    map_top_obj_make(app, 2, i * 65535, j * 65535, ptn, top_obj_make_tbl[k, 2], top_obj_make_tbl[k, 3]);
                }
            }



            wind = app.map_top_obj_wind * 65535;
            // Clipping stays off for the whole loop and is set back to true after it. A return
            // added inside the loop would leave clipping off.
            clip_enable_flg = false;
            for (i = 0; i < 400; i++)
            {
                if (app.map_top_obj_use[i] >= 0)
                {
                    if (app.map_top_obj_use[i] == 0)
                    {
                        //--- 通常
                        app.map_top_obj_x[i] += app.map_top_obj_spdx[i];
                        app.map_top_obj_y[i] += app.map_top_obj_spdy[i];
                        // Clouds (0) and gas (2) keep map coordinates and become screen positions
                        // by subtracting the scroll. Rain (1) and forest (3) keep screen
                        // coordinates, so they stay put on screen while the map scrolls.
                        j = app.map_top_obj_x[i] / 65535 - app.scr_x;
                        k = app.map_top_obj_y[i] / 65535 - app.scr_y;
                        // While the type 3 sequence is active, clouds fade by 10 a frame. An alpha
                        // of 0 frees the slot in the check below, so a cloud at 100 is gone after
                        // 10 frames.
                        if (app.map_top_obj_mode >= 1)
                        {
                            app.map_top_obj_alpha[i] -= 10;
                            if (app.map_top_obj_alpha[i] <= 0)
                            {
                                app.map_top_obj_alpha[i] = 0;
                            }
                        }
                    }
                    else if (app.map_top_obj_use[i] == 1)
                    {
                        //--- 雨
                        app.map_top_obj_x[i] += rand_x[srnd(app) % 3];
                        app.map_top_obj_y[i] += (srnd(app) % 3) * 65535 + app.map_top_obj_spdy[i];
                        // Wind moves a drop only while it is inside the 960-wide view widened by
                        // screen_ofx on each side.
                        if (((app.map_top_obj_x[i] / 65535) >= (-screen_ofx) && (app.map_top_obj_x[i] / 65535) < 960 + screen_ofx))
                        {
                            //--- 画面内はx方向に風で動く
                            app.map_top_obj_x[i] += wind;
                        }
                        j = app.map_top_obj_x[i] / 65535;
                        k = app.map_top_obj_y[i] / 65535;

                        // With wind, a drop that has crossed one edge by less than 10 pixels
                        // reappears at the opposite edge. Drops further out are not wrapped.
                        if (app.map_top_obj_wind != 0 && (app.map_top_obj_x[i] / 65535 >= (960 + screen_ofx)) && app.map_top_obj_x[i] / 65535 < (960 + screen_ofx + 10))
                        {
                            app.map_top_obj_x[i] = -screen_ofx * 65535;
                        }
                        else if (app.map_top_obj_wind != 0 && (app.map_top_obj_x[i] / 65535 < (-screen_ofx)) && app.map_top_obj_x[i] / 65535 > -screen_ofx - 10)
                        {
                            app.map_top_obj_x[i] = (960 + screen_ofx - 1) * 65535;
                        }
                    }
                    else if (app.map_top_obj_use[i] == 2)
                    {
                        //--- 浮遊毒ガス
                        app.map_top_obj_x[i] += app.map_top_obj_spdx[i];
                        app.map_top_obj_y[i] += app.map_top_obj_spdy[i];
                        j = app.map_top_obj_x[i] / 65535 - app.scr_x;
                        k = app.map_top_obj_y[i] / 65535 - app.scr_y;
                    }
                    else if (app.map_top_obj_use[i] == 3)
                    {
                        //--- 森
                        app.map_top_obj_x[i] += app.map_top_obj_spdx[i];
                        app.map_top_obj_y[i] += app.map_top_obj_spdy[i];
                        j = app.map_top_obj_x[i] / 65535;
                        k = app.map_top_obj_y[i] / 65535;
                    }

                    app.map_top_obj_time[i]++;

                    //--- 表示範囲外で消去
                    if ((app.map_top_obj_use[i] == 3 && ((k >= 640 + screen_ofy) || j >= (960 + screen_ofx)))
                            || (k >= (screen_height + screen_height / 2) || (app.map_top_obj_alpha[i] == 0)))
                    {
                        app.map_top_obj_use[i] = -1;
                    }
                    else  if (app.map_top_obj_ptn[i] >= 0)
                    {
                        if (app.map_top_obj_use[i] == 2)
                        {
                            //--- 浮遊毒ガス
                            tno = (app.map_top_obj_ptn[i] >> KEY_DIR_12) & 0xff;
                            ptn = app.map_top_obj_ptn[i] & 0xffffff;

                            for (n = 0; n < 3; n++)
                            {
                                // Each of the three channels follows a triangle wave over span
                                // frames: the first half runs linearly from entry 0 to entry 1,
                                // the second half runs back. With entries 80 and 100 and span 60,
                                // frame 15 gives 80 + 20 * 15 / 30 = 90 and frame 45 gives 100 -
                                // 20 * 15 / 30 = 90. A span below 2 makes span / 2 zero and
                                // divides by zero.
                                cnt = app.map_top_obj_time[i] % kumo2_ctrl_tbl[tno, n, 2];
                                span = kumo2_ctrl_tbl[tno, n, 2];
                                if (cnt < (span / 2))
                                {
                                    kumo2_ctrl_work[n] = kumo2_ctrl_tbl[tno, n, 0] + (kumo2_ctrl_tbl[tno, n, 1] - kumo2_ctrl_tbl[tno, n, 0]) * cnt / (span / 2);
                                }
                                else
                                {
                                    cnt -= (span / 2);
                                    kumo2_ctrl_work[n] = kumo2_ctrl_tbl[tno, n, 1] + (kumo2_ctrl_tbl[tno, n, 0] - kumo2_ctrl_tbl[tno, n, 1]) * cnt / (span / 2);
                                }
                            }

                            img = app.all_idx[ptn];
                            idx = ptn * 4;
                            // scr_hensu[299] - 1 picks the colour, so gas must not be drawn while
                            // scr_hensu[299] is 0.
                            col = kumo2_col_tbl[app.scr_hensu[299] - 1];
                            // all_ptn holds four values per pattern, and the third and fourth are
                            // used as width and height. Subtracting half the scaled size keeps the
                            // scaled sprite centred on j, k. Scales are percentages, with 100
                            // meaning unscaled.
                            SprReqSubRGB(shared_data.all_img[img], j - app.all_ptn[idx + 2] * kumo2_ctrl_work[2] / 100 / 2, k - app.all_ptn[idx + 3] * kumo2_ctrl_work[1] / 100 / 2,
                            app.all_ptn[idx], app.all_ptn[idx + 1], app.all_ptn[idx + 2], app.all_ptn[idx + 3], 0, 0, (float)kumo2_ctrl_work[2] / 100, (float)kumo2_ctrl_work[1] / 100, 0, 0, 0, kumo2_ctrl_work[0], col);
                        }
                        else if (app.map_top_obj_use[i] == 0)
                        {
                            draw_ptn_sub2(app, app.map_top_obj_ptn[i], j, k, 200, 200, 0, app.map_top_obj_alpha[i], 100, 0, 0, 0, 0, 0, 0);
                        }
                        else
                        {
                            draw_ptn(app, app.map_top_obj_ptn[i], j, k);
                        }

                    }
                }
            }
            clip_enable_flg = true;
        }
    }

    private void map_top_obj_draw2(GameLib app)
    {
        int i = 0;
        int x = 0, y = 0;

        if (app.map_top_obj_on != 0)
        {
            if (app.map_top_obj_mode == 1)
            {
                i = app.map_top_obj_sub_time / 2;
                // The shift binds after * and /, so this is black with alpha (i * 10) * 255 / 100
                // in the top byte. For example, i = 4 gives 102, which is 0x66000000. Mode 1 lasts
                // 10 frames, so the darkness rises in steps of about 10 percent, up to 40.
                fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 0 | (i * 10) * 255 / 100 << 24, 0, 1);
            }
            else if (app.map_top_obj_mode == 3)
            {
                i = 0;
                if (app.map_top_obj_sub_time >= 10)
                {
                    i = (app.map_top_obj_sub_time - 10) / 2;
                }
                // Mode 3 holds the mode 2 darkness for its first 10 frames: 5 * 10 percent, alpha
                // 127. After that it lightens by 10 percent every 2 frames.
                fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 0 | ((5 - i) * 10) * 255 / 100 << 24, 0, 1);
            }
            else if (app.map_top_obj_mode == 2)
            {
                // Alpha 0x7f on black is about half darkness, the same level mode 3 starts from.
                fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 0x7f << 24, 0, 1);
            }

            clip_enable_flg = false;

            // Forest objects are drawn after the fill, so the darkening does not cover them.
            for (i = 0; i < 400; i++)
            {
                if (app.map_top_obj_use[i] >= 0)
                {
                    if (app.map_top_obj_use[i] == 3)
                    {
                        //--- 森
                        x = app.map_top_obj_x[i] / 65535;
                        y = app.map_top_obj_y[i] / 65535;
                        draw_ptn_sub2(app, 146, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, app.map_top_obj_work[i], 0);
                    }
                }
            }
            clip_enable_flg = true;
        }
    }

    /// <summary>
    /// Shifts only kind 0 slots, converting whole pixels to the 65535 scale. It does nothing unless
    /// scr_hensu[299] is 0.
    /// </summary>
    private void map_top_obj_ofs_add(GameLib app, int ofx, int ofy)
    {
        int i;

        if ((app.scr_hensu[299] == 0) && app.map_top_obj_on != 0)
        {
            for (i = 0; i < 400; i++)
            {
                if ((app.map_top_obj_use[i] >= 0) && app.map_top_obj_use[i] == 0)
                {
                    app.map_top_obj_x[i] += ofx * 65535;
                    app.map_top_obj_y[i] += ofy * 65535;
                }
            }
        }
    }

    private void top_half_draw(GameLib app)
    {
        int i, j;

        int mapno = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
        int n = top_half_area_tbl.Length;
        for (i = 0; i < n; ++i)
        {
            // Rows of top_half_area_tbl: [0] is a flag index, or negative for no flag. [1] is the
            // area compared with scr_hensu[299], [2] the RGB colour, [3] the opacity percent and
            // [4] the alpha mode. From [5] on are the map numbers the row applies to. The first
            // matching row wins.
            if (top_half_area_tbl[i][1] == app.scr_hensu[299])
            {
                if (top_half_area_tbl[i][0] < 0 || app.scr_flg[top_half_area_tbl[i][0]] != 0)
                {
                    int m1 = top_half_area_tbl[i].Length;
                    for (j = 5; j < m1; ++j)
                    {
                        if (top_half_area_tbl[i][j] == mapno)
                        {
                            break;
                        }
                    }
                    if (j < m1)
                    { //--- 透過表示
                        shared_data.alpha_mode = (sbyte)top_half_area_tbl[i][4];
                        // Converts the opacity percent to a byte in the top position; 50 gives
                        // 127.
                        fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, top_half_area_tbl[i][2] | (((top_half_area_tbl[i][3] * 255) / 100) << 24), 0, 1);
                        // alpha_mode is shared, so it is reset to 0 before anything else draws.
                        shared_data.alpha_mode = 0;
                        break;//ここで終了
                    }
                }
            }
        }
    }

    private short get_ply_ptn(GameLib app, int chr)
    {
        short ptn = (short)(KEY_DIR_31 + chr);

        return ptn;
    }

    //---======----======----======----======---- アイテムアイコン種別取得 ----======----======----======----======---- 
    private int item_icon_ptn_get(GameLib app, int item_no)
    {
        int ptn;

        // Ranges are tested from the top down, so each branch sees only numbers below the previous
        // limit: 264 and up, 200 to 263, 150 to 199, KEY_DIR_ANA_ALL to 149, then the rest.
        if (item_no >= 200 + 64)
        {
            //--- 道具
            ptn = 108;
        }
        else if (item_no >= 200)
        {
            //--- 薬
            if (item_dat_tbl[item_no][0] == SYS_KEY_BUTTON_ON)
            {
                //--- スキル
                ptn = 203;
            }
            else
            {
                ptn = 202;
            }
        }
        else if (item_no >= 150)
        {
            //--- ムーラン
            ptn = 201;
        }
        else if (item_no >= KEY_DIR_ANA_ALL)
        {
            //--- 武器・防具
            ptn = 200;
        }
        else
        {
            //--- コイン
            ptn = 111;
        }

        return ptn;
    }

    //---======----======----======----======---- タイトル描画 ----======----======----======----======---- 
    private void draw_title(GameLib app)
    {
        int x, ps;
        int pw = 2048;
        ps = KEY_DIR_18;

        // title_bg_cnt uses the 65535-per-pixel scale, and title_bg_add_hugo is +1 or -1 for the
        // direction.
        app.title_bg_cnt += app.title_bg_add * app.title_bg_add_hugo;
        x = 480 - pw / 2 + app.title_bg_cnt / 65535;
        // Speed eases by distance from either edge: 1638 is about 0.025 pixel per frame next to an
        // edge, and 32767 is about 0.5 pixel per frame in the middle.
        if (x > -screen_ofx - 1)
        {
            app.title_bg_add = 1638;
        }
        else
        {
            if (x > -screen_ofx - 4)
            {
                app.title_bg_add = 3276;
            }
            else
            {
                if (x > -screen_ofx - 8)
                {
                    app.title_bg_add = 4369;
                }
                else
                {
                    if (x > -screen_ofx - KEY_DIR_4)
                    {
                        app.title_bg_add = 6553;
                    }
                    else
                    {
                        if (x > -screen_ofx - KEY_DIR_20)
                        {
                            app.title_bg_add = 13107;
                        }
                        else
                        {
                            if (x < 960 + screen_ofx - pw + 1)
                            {
                                app.title_bg_add = 1638;
                            }
                            else
                            {
                                if (x < 960 + screen_ofx - pw + 4)
                                {
                                    app.title_bg_add = 3276;
                                }
                                else
                                {
                                    if (x < 960 + screen_ofx - pw + 8)
                                    {
                                        app.title_bg_add = 4369;
                                    }
                                    else
                                    {
                                        if (x < 960 + screen_ofx - pw + KEY_DIR_4)
                                        {
                                            app.title_bg_add = 6553;
                                        }
                                        else
                                        {
                                            if (x < 960 + screen_ofx - pw + KEY_DIR_20)
                                            {
                                                app.title_bg_add = 13107;
                                            }
                                            else
                                            {
                                                app.title_bg_add = 32767;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // At either edge the direction reverses and x is clamped, so the 2048-wide background
        // never leaves a gap in the view.
        if (x > -screen_ofx)
        {
            app.title_bg_add_hugo *= (-1);
            x = -screen_ofx;
        }
        else
        {
            if (x + pw < 960 + screen_ofx)
            {
                app.title_bg_add_hugo *= (-1);
                x = 960 + screen_ofx - pw;
            }
        }

        clip_enable_flg = false;
        SprReq(shared_data.all_img[2], x, -screen_ofy, -1, -1, -1, -1, 0, 0, 200, 200, 0, -1, 0);
        clip_enable_flg = true;

        if (app.logo_cnt != -1)
        {
            // 1380 is 345 * 4, the all_ptn offset of pattern 345, the same pattern used through
            // all_idx[345] and draw_ptn below.
            pw = 1380;
            int asub = app.logo_cnt;
            // The logo is revealed from the bottom, asub rows at a time. The first call stretches
            // the single row at the reveal edge over (height - asub + ps) pixels from the top of
            // the view. The second draws the revealed bottom rows at their final place.
            SprReqSubGrad(shared_data.all_img[app.all_idx[345]], 480 - app.all_ptn[pw + 2] / 2, -screen_ofy, app.all_ptn[pw], app.all_ptn[pw + 1] + app.all_ptn[pw + 3] - asub, app.all_ptn[pw + 2], 1, 0, 0, 100, (app.all_ptn[pw + 3] - asub + ps) * 100, 0, -1, 0, 0, 100, 100, 100);
            SprReqSub(shared_data.all_img[app.all_idx[345]], 480 - app.all_ptn[pw + 2] / 2, -screen_ofy + (app.all_ptn[pw + 3] - asub) + ps, app.all_ptn[pw], app.all_ptn[pw + 1] + app.all_ptn[pw + 3] - asub, app.all_ptn[pw + 2], asub, 0, 0, 100, 100, 0, -1, 0, 100, 100);

            // The reveal advances 4 rows per frame. Once past the logo height the count becomes
            // -1, and the static logo is drawn from then on.
            app.logo_cnt += 4;
            if (app.logo_cnt > app.all_ptn[pw + 3])
            {
                app.logo_cnt = -1;
            }
        }
        else
        {
            draw_ptn(app, 345, 480 - get_ptn_width(app, 345) / 2, (-screen_ofy) + ps);
        }

        _drawImageNum(app, 3, 480 - Iget_image_width(3) / 2, 604 + screen_ofy);
    }

    private int tag_sel_chk(GameLib app, int tag)
    {
        int i;
        int sel = 0;

        for (i = 0; i < 180; i++)
        {
            if (app.btl_tag_set_tbl[i] == tag)
            {
                sel = 1;
                break;
            }
        }

        return sel;
    }

    //---======----======----======----======---- ゲームセーブ ----======----======----======----======---- 
    private int game_save(GameLib app, long timew, int save_no)
    {
        int i;
        int ret;

        app.startGameTime = currentTimeMillis();

        // The raw 64-bit value is stored as four 16-bit pieces before timew is reduced below.
        app.scr_hensu[280] = (short)(timew & 0xffff);
        app.scr_hensu[281] = (short)((timew >> 16) & 0xffff);
        app.scr_hensu[282] = (short)((timew >> 32) & 0xffff);
        app.scr_hensu[283] = (short)((timew >> KEY_DIR_SHARP) & 0xffff);

        // timew is treated as milliseconds: 7,384,000 becomes 7384 seconds, stored as 2 hours in
        // 284 and 184 seconds in 285. That is the remainder within the hour, not minutes.
        timew /= 1000;
        app.scr_hensu[284] = (short)(timew / 3600);
        timew %= 3600;
        app.scr_hensu[285] = (short)timew;

        // This runs before the copy into mem_flg and mem_hensu, so any change it makes to the
        // script arrays is saved.
        sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);

        for (i = 0; i < 2000; i++)
        {
            app.mem_flg[i] = app.scr_flg[i];
        }
        for (i = 0; i < 2000; i++)
        {
            app.mem_hensu[i] = app.scr_hensu[i];
        }

        // Slot 3 stores the current position and facing directly unless clr_save_flg is set; other
        // slots go through q_save. Both must happen before the buffer is filled.
        if (save_no == 3)
        {
            if (app.clr_save_flg == 0)
            {
                app.mem_hensu[294] = app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
                app.mem_hensu[295] = app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
                app.mem_hensu[1110] = app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
            }
        }
        else
        {
            q_save(app, app.scr_hensu[294], app.scr_hensu[295], app.scr_hensu[1110]);
        }

        // Buffer layout: 2000 flag bytes from offset 0, then 2000 shorts from byte 2000, 6000
        // bytes in all. game_load reads the same layout.
        data_move_byte2byte(app.any_buff, app.scr_flg, 0, 0, 2000);
        data_move_short2byte(app.any_buff, app.scr_hensu, 2000, 0, 2000);

        // Slots 0 to 3 are written to data index 2 to 5. quick_save_chk looks for savedata5, which
        // is slot 3.
        save_no += 2;
        ret = data_idx_save(app, app.any_buff, save_no, 0, 6000);

        // Slots 0 to 2 record the slot in sys_save[4] and always rewrite sys_save and kakin_hensu.
        // Slot 3 marks sys_save[KEY_DIR_5] only after a positive result.
        if (save_no - 2 < 3)
        {
            //--- システム保存
            app.sys_save[4] = (sbyte)(save_no - 2);
            data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);

            data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
        }
        else
        {
            if (ret > 0)
            {
                app.sys_save[KEY_DIR_5] = 1;
                data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
            }
        }

        // Every negative result is reported as -1.
        if (ret < 0)
        {
            ret = -1;
        }

        return ret;
    }

    //---======----======----======----======---- ゲームロード ----======----======----======----======---- 
    private void game_load(GameLib app, int load_no)
    {
        int i;

        // Both copies are cleared first, so anything the load leaves unwritten reads as 0.
        for (i = 0; i < 2000; i++)
        {
            app.mem_flg[i] = app.scr_flg[i] = 0;
        }
        for (i = 0; i < 2000; i++)
        {
            app.mem_hensu[i] = app.scr_hensu[i] = 0;
        }

        data_idx_load(app, app.any_buff, 2 + load_no, 6000);

        data_move_byte2byte(app.scr_flg, app.any_buff, 0, 0, 2000);
        data_move_byte2short(app.scr_hensu, app.any_buff, 0, 2000, 2000);

        get_kakin_event_flg(app);
        // Whatever the file held, KEY_DIR_17 is overwritten from crack_flg and scr_hensu[59] is
        // reset.
        if (shared_data.crack_flg == 0)
        {
            app.scr_flg[KEY_DIR_17] = 0;
        }
        else
        {
            app.scr_flg[KEY_DIR_17] = 1;
        }
        app.scr_hensu[59] = 0;

        // Slots 0 to 2 leave mem_flg and mem_hensu cleared. The other slot copies the loaded
        // values into them before load_set.
        if (load_no < 3)
        {
            //--- システム保存
            load_set(app, false);
        }
        else
        {
            //--- クリア後セーブ
            for (i = 0; i < 2000; i++)
            {
                app.mem_flg[i] = app.scr_flg[i];
            }
            for (i = 0; i < 2000; i++)
            {
                app.mem_hensu[i] = app.scr_hensu[i];
            }
            load_set(app, true);
        }

        game_q_save_flg = 1;

        app.bk_layer_zoom = 0f;
        app.game_load_flg = 1;
    }

    private int quick_save_chk(GameLib app)
    {
        string path;
        int ret = 0;

        path = mem_path + ("savedata" + 5);
        if (System.IO.File.Exists(path))
        {
            ret = 1;
        }
        return ret;
    }

    private void cock_half_wait_init(GameLib app)
    {
        if (shared_data.key_deg != -1 || icade_move_key_on())
        {
            app.cock_half_wait = 0;
        }
        else
        {
            app.cock_half_wait = KEY_DIR_28;
            app.cock_draw_alpha = 100;
        }
    }

    private int map_data_read(GameLib app, int type, int idx, sbyte[] data)
    {
        int r = -1;

        // An empty file name counts as success and leaves data untouched. Otherwise data must hold
        // 524,288 bytes.
        if (map_ptn_file_tbl[idx][type].Length > 0)
        {
            r = file_read(map_ptn_file_tbl[idx][type], data, 0, 1024 * 512);
        }
        else
        {
            r = 1;
        }

        return r;
    }

    //---======----======----======----======---- マップの種類ごとのズーム制限を取得 ----======----======----======----======---- 
    private int map_zoom_limit_chk(GameLib app)
    {
        int i;
        // Returns 10 in area 0 or when the area has no entry. Rows hold area and limit pairs and
        // are picked by scr_hensu[299] - 1.
        int ret = 10;

        if (app.scr_hensu[299] != 0)
        {
            int area_no = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);

            for (i = 0; i < map_zoom_limit_tbl[app.scr_hensu[299] - 1].Length; i += 2)
            {
                if (map_zoom_limit_tbl[app.scr_hensu[299] - 1][i] == area_no)
                {
                    ret = map_zoom_limit_tbl[app.scr_hensu[299] - 1][i + 1];
                    break;
                }
            }
        }
        return ret;
    }

    private void use_zoku_icon_draw(GameLib app, int x, int y, int sel, int active)
    {
        int i, a;
        string[] msg = new[] { "White", "Black", "Mix" };

        __setColor(app, 0xffffff);
        setHutiColor(app, 0);

        // Icons sit 130 pixels apart, and use_zoku_tbl values must be 0 to 2 to index msg.
        for (i = 0; i < app.use_zoku_max; i++)
        {
            a = 100;
            if (i == sel)
            {
                a = icade_col_par_get();
            }
            draw_ptn_sub2(app, 310, x + i * 130, y, 100, 100, 0, 100, a, 0, 0, 0, 0, 0, 0);
            drawString_sub(app, msg[app.use_zoku_tbl[i]], x + i * 130 + KEY_DIR_MOVE, y + 8, 5);
            drawString_sub(app, "Magic", x + i * 130 + KEY_DIR_MOVE, y + KEY_DIR_12 + 8, 5);

            // Touch regions are registered only when none of the 0x102080 bits are set and no
            // dialog is open.
            if ((app.mnuFlg & 0x102080) == 0 && app.dialogFlg == 0)
            {
                sys_key_req(KEY_DIR_28 + i, x + i * 130, y, get_ptn_width(app, 310), get_ptn_height(app, 310), 1, 2);
            }
        }
    }

    //--- マップ右下エリアパッド切り替え
    private void pad_chg_draw(GameLib app, int alpha)
    {
        if (app.key_pad_chg_draw != 0)
        {
            // During the wait the other pattern is shown and no touch region is registered, so the
            // button cannot fire again.
            if (app.pad_chg_wait > 0)
            {
                draw_ptn_sub2(app, 130, 910 + screen_ofx, 600 + screen_ofy, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
            }
            else
            {
                draw_ptn_sub2(app, 129, 910 + screen_ofx, 600 + screen_ofy, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
                sys_key_req(KEY_DIR_21, 910 + screen_ofx, 600 + screen_ofy, get_ptn_width(app, 129) / 2, get_ptn_height(app, 129) / 2, 1, 2);
            }
        }
    }

    private void pad_chg_chk(GameLib app)
    {
        if (app.key_pad_chg_draw != 0)
        {
            if ((app.joyTrg & _KEY_DIR_21) != 0L)
            {
                if (app.pad_chg_wait == 0)
                {
                    snd_req_sub(app, 14, 1);

                    ply_next_pos_init(app);
                    GSYS.route_ctrl_init(1);
                    zoom_tx = zoom_ty = -1;

                    // Toggles between 0 and sys_save[KEY_DIR_30] plus one, so a stored setting of
                    // 0 still gives a non-zero value.
                    if (app.sys_save[KEY_DIR_16] == 0)
                    {
                        app.sys_save[KEY_DIR_16] = (sbyte)(app.sys_save[KEY_DIR_30] + 1);
                    }
                    else
                    {
                        app.sys_save[KEY_DIR_16] = 0;
                    }
                    app.pad_chg_wait = 5;
                    analytics_send_idx(app, KEY_DIR_ANA_ALL2, 1);
                }
            }
        }
    }

    //---======----======----======----======---- HP自動回復 ----======----======----======---- 
    private int hp_auto_heal(GameLib app)
    {
        // Heals the party with skills and deducts their cost from each caster. Returns 1 if no
        // living member was hurt, 2 if one was hurt but nobody could cast, 0 if all ended full,
        // and 3 if casters ran out first.
        int i, j, no, heal, mp, target, start, end;
        int max_slp_int = 0;
        int cnt = 3;
        int p_num, sel;
        // Entry 0 is the skill used on one member and entry 1 the one applied to the whole party,
        // as the start and end range below shows.
        int[] val = new int[2] { 0, KEY_DIR_28 };
        // Indexed by member id, not party slot, so ids in scr_hensu[269..274] must be 0 to 5.
        // [.,k,0] holds the cost and [.,k,1] the heal amount, both -1 when the skill is not in the
        // list.
        int[,,] item_get_tbl = new int[6, 2, 2];
        int int_num = 0, sal_num = 0;
        int[] int_idx = new int[6];
        int[] sal_idx = new int[6];

        // At most two passes. The loop ends once the party is full or any caster was found.
        for (j = 0; j < 2; j++)
        {
            max_slp_int = 0;
            int_num = 0;
            sal_num = 0;
            for (i = 0; i < 6; i++)
            {
                no = app.scr_hensu[269 + i];
                if (no != -1)
                {
                    use_skill_list_set(app, 7, no, 0);
                    for (p_num = 0; p_num < val.Length; p_num++)
                    {
                        for (sel = 0; sel < app.have_item_list_max; sel++)
                        {
                            if (val[p_num] == app.have_item_list[sel])
                            {
                                item_get_tbl[no, p_num, 0] = ace_shouhi_sp_get(app, i, skill_data_tbl[app.have_item_list[sel]][0], app.have_item_list[sel]);
                                item_get_tbl[no, p_num, 1] = heel_hp_damage_get(app, app.scr_hensu[498 + no] + app.scr_hensu[586 + no] + app.scr_hensu[952 + no], app.have_item_list[sel], btl_narabi_idx_get(app, no));
                                break;
                            }
                        }
                        if (sel >= app.have_item_list_max)
                        {
                            item_get_tbl[no, p_num, 0] = -1;
                            item_get_tbl[no, p_num, 1] = -1;
                        }
                    }

                    // A member can cast only with HP above 0, without the SYS_KEY_BUTTON_MOVE_END
                    // bit, and with enough points. The single-target skill is tried first, so each
                    // caster goes into one list only.
                    if (app.scr_hensu[394 + no] > 0 && (app.scr_hensu[864 + no] & SYS_KEY_BUTTON_MOVE_END) == 0)
                    {
                        if ((item_get_tbl[no, 0, 0] >= 0) && app.scr_hensu[410 + no] >= item_get_tbl[no, 0, 0])
                        {
                            int_idx[int_num++] = no;
                        }
                        else if ((item_get_tbl[no, 1, 0] >= 0) && app.scr_hensu[410 + no] >= item_get_tbl[no, 1, 0])
                        {
                            sal_idx[sal_num++] = no;
                        }
                    }

                    // mp here is missing HP: the three max parts minus current HP. A total of 0
                    // means every living member is full.
                    mp = app.scr_hensu[402 + no] + app.scr_hensu[546 + no] + app.scr_hensu[722 + no] - app.scr_hensu[394 + no];
                    if (app.scr_hensu[394 + no] > 0)
                    {
                        max_slp_int += mp;
                    }
                }
            }
            if (max_slp_int == 0 || int_num > 0 || sal_num > 0)
            {
                break;
            }
        }

        if (max_slp_int == 0)
        {
            return 1;
        }

        if (int_num == 0 && sal_num == 0)
        {
            return 2;
        }

        double ai, aj;
        for (i = 0; i < int_num - 1; i++)
        {
            for (j = int_num - 1; j > i; j--)
            {
                //--- 降順でsortする
                ai = (float)item_get_tbl[int_idx[j], 0, 1] / (float)item_get_tbl[int_idx[j], 0, 0];
                aj = (float)item_get_tbl[int_idx[j - 1], 0, 1] / (float)item_get_tbl[int_idx[j - 1], 0, 0];

                if (aj < ai)
                {
                    no = int_idx[j];
                    int_idx[j] = int_idx[j - 1];
                    int_idx[j - 1] = no;
                }
            }
        }
        for (i = 0; i < sal_num - 1; i++)
        {
            for (j = sal_num - 1; j > i; j--)
            {
                //--- 昇順でsortする
                ai = (float)item_get_tbl[sal_idx[j], 1, 1] / (float)item_get_tbl[sal_idx[j], 1, 0];
                aj = (float)item_get_tbl[sal_idx[j - 1], 1, 1] / (float)item_get_tbl[sal_idx[j - 1], 1, 0];

                if (ai < aj)
                {
                    no = sal_idx[j];
                    sal_idx[j] = sal_idx[j - 1];
                    sal_idx[j - 1] = no;
                }
            }
        }

        i = 0;
        do
        {
            max_slp_int = 0;
            target = -1;
            for (no = 0; no < 6; no++)
            {
                j = app.scr_hensu[269 + no];
                if (j != -1 && app.scr_hensu[394 + j] > 0)
                {
                    mp = app.scr_hensu[402 + j] + app.scr_hensu[546 + j] + app.scr_hensu[722 + j] - app.scr_hensu[394 + j];
                    max_slp_int += mp;
                    // The target is the first party slot whose living member is missing HP.
                    if (mp != 0 && target < 0)
                    {
                        target = j;
                    }
                }
            }
            if (max_slp_int == 0)
            {
                cnt = 0;
                break;
            }

            heal = sel = 0;
            p_num = -1;
            // Single-target casters are used until none remain; only then does the party heal
            // start. heal holds the cost and sel the amount.
            if (int_num > 0)
            {
                p_num = int_idx[i];
                heal = item_get_tbl[p_num, 0, 0];
                sel = item_get_tbl[p_num, 0, 1];
            }
            else if (sal_num > 0)
            {
                p_num = sal_idx[i];
                heal = item_get_tbl[p_num, 1, 0];
                sel = item_get_tbl[p_num, 1, 1];
            }

            //--- HP回復
            if (sel > 0)
            {
                start = 0;
                end = 0;
                if (int_num > 0)
                {
                    start = get_party_idx(app, target);
                    end = start + 1;
                }
                else if (sal_num > 0)
                {
                    //--- メンバー全員
                    start = 0;
                    end = player_num_get(app);
                }

                for (j = start; j < end; j++)
                {
                    no = app.scr_hensu[269 + j];
                    if (app.scr_hensu[394 + no] > 0)
                    {
                        mp = (short)(app.scr_hensu[402 + no] + app.scr_hensu[546 + no] + app.scr_hensu[722 + no]);
                        // Max HP is capped at 9999, and healing never goes above it.
                        if (mp > 9999)
                        {
                            mp = 9999;
                        }

                        if (app.scr_hensu[394 + no] < mp)
                        {
                            app.scr_hensu[394 + no] += (short)sel;
                            if (app.scr_hensu[394 + no] > mp)
                            {
                                app.scr_hensu[394 + no] = (short)mp;
                            }
                        }
                    }
                }

                Update_Counter(app, 1101, 1);

                app.scr_hensu[410 + p_num] -= (short)heal;
                // A caster who cannot pay again is removed by shifting the rest down. i steps back
                // so the increment below lands on the entry that moved into its place.
                if (app.scr_hensu[410 + p_num] < heal)
                {
                    if (int_num > 0)
                    {
                        for (j = i; j < int_num - 1; j++)
                        {
                            int_idx[j] = int_idx[j + 1];
                        }
                        int_num--;
                        if (int_num == 0)
                        {
                            // -1 marks that the single-target list just emptied, so the party list
                            // starts from index 0.
                            i = -1;
                        }
                    }
                    else if (sal_num > 0)
                    {
                        for (j = i; j < sal_num - 1; j++)
                        {
                            sal_idx[j] = sal_idx[j + 1];
                        }
                        sal_num--;
                    }

                    if (i >= 0)
                    {
                        i--;
                    }
                }
            }

            // Round-robin over the remaining casters, wrapping to 0 at the end of the active list.
            if (i >= 0)
            {
                i++;
                if (int_num > 0)
                {
                    if (i >= int_num)
                    {
                        i = 0;
                    }
                }
                else if (sal_num > 0)
                {
                    if (i >= sal_num)
                    {
                        i = 0;
                    }
                }
            }
            else
            {
                i = 0;
            }

        } while (int_num > 0 || sal_num > 0);

        return cnt;
    }

    private void eat_data_init(GameLib app)
    {
        int i;

        // -1 marks an empty entry, and eat_keep_max starts again from 0.
        for (i = 0; i < app.eat_keep_data.GetLength(0); i++)
        {
            app.eat_keep_data[i, 0] = -1;
            app.eat_keep_data[i, 1] = -1;
        }
        app.eat_keep_max = 0;
    }
}
