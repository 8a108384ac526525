/*
 * Handles list-cursor movement, quest and skill list building, per-map item index ranges,
 * percentage damage to the party, and drawing of status gauges and party status panels. Cursor
 * state lives in a two-element array: csr[0] is the selected absolute index and csr[1] the index
 * of the first visible item. set_quest_list and all_skill_list_set write app.have_item_list and
 * app.have_item_list_max, and get_quest_no_end_num reads them, so a list must be built before it
 * is searched. Panel drawing runs from party_stat_draw or ply_stat_one_draw_sub into
 * ply_stat_one_draw, which calls stat_gage_draw or stat_gage_draw2 for the bars.
 */
using System;


public partial class gameSystem
{
    //パーティ切り替えのアイテムカーソル移動
    private void item_csr_move_sub(GameLib app, int[] csr, int dsp_max, int max, int retu)
    {
        // Moves a cursor over a grid of max items laid out in rows of retu columns, with dsp_max
        // rows visible at once. Bit 1 of joyCnt steps back one row and bit 8 steps forward one
        // row. Bits 128 and 64 of old_joy step one item back or forward, or one page in a
        // single-column list. item_csr_mode sets the edge behaviour: 0 wraps linearly, 1 wraps
        // within the current row, and 2 clamps for row steps while paging sideways for item steps.
        // now_csr keeps the starting index so a sound plays only on a real move.
        int i, up, now_csr = csr[0];

        // An empty list leaves both cursor values untouched and plays no sound.
        if (max <= 0)
            return;

        int j, oldmax, old_joy;
        // Single-column lists read the up/down bits from joyTrg, and multi-column lists read them
        // from joyCnt. oldmax rounds max up to whole rows, e.g. max 7 and retu 3 give (7+2)/3*3 =
        // 9, so window starts stay on row boundaries.
        if (retu == 1)
        {
            oldmax = max;
            old_joy = (int)app.joyTrg;
        }
        else
        {
            oldmax = (int)((max + (retu - 1)) / retu) * retu;
            old_joy = (int)app.joyCnt;
        }

        if ((app.joyCnt & 1) != 0) /* L */
        {
            // Mode 2 never scrolls or wraps on a row step: moving above the window top is undone.
            if (app.item_csr_mode == 2)
            {
                csr[0] -= retu;
                if (csr[0] < csr[1])
                {
                    csr[0] += retu;
                }
            }
            else
            {
                // Steps back one row, and scrolls the window up one row when the cursor leaves it.
                // Falling off the top wraps the window to the last page, which starts at oldmax -
                // dsp_max*retu, or at 0 when everything fits.
                csr[0] -= retu;
                if (csr[0] < csr[1])
                {
                    csr[1] -= retu;
                    if (csr[1] < 0)
                    {
                        if (max <= dsp_max * retu) /* 全部表示しきれてた? */
                            csr[1] = 0;
                        else
                            csr[1] = oldmax - dsp_max * retu;
                        // Mode 0 lands on the last item. Other modes add oldmax to keep the column
                        // and back up a row if that cell is missing from a partial last row, e.g.
                        // max 7, retu 3, csr 1: 1-3 = -2, +9 = 7 >= 7, so 4.
                        if (app.item_csr_mode == 0)
                            csr[0] = max - 1;
                        else
                        {
                            csr[0] += oldmax;
                            if (csr[0] >= max)
                                csr[0] -= retu;
                        }
                    }
                }
            }
        }
        else if ((app.joyCnt & 8) != 0) /*R*/
        {
            // Steps forward one row; the first branch handles leaving the bottom of the visible
            // window.
            csr[0] += retu;
            if (csr[0] >= (csr[1] + dsp_max * retu)) /* リスト後の処理 */
            {
                if (app.item_csr_mode == 2)
                {
                    csr[0] -= retu;
                }
                else if (max <= dsp_max * retu) /* 全部表示しきれてた? */
                {
                    if (csr[0] >= max)
                    {
                        if (app.item_csr_mode == 0)
                            csr[0] = 0;
                        else
                        {
                            csr[0] %= retu;
                        }
                    }
                    else
                    {
                        csr[0] %= max;
                    }
                }
                else
                {
                    // Scrolls the window down one row. Wraps both values to the top when the
                    // window would pass the last full-page start, or when the cursor lands beyond
                    // the last item.
                    csr[1] += retu;
                    if (csr[1] > (oldmax - dsp_max * retu) || csr[0] >= max)
                    {
                        csr[1] = 0;
                        if (app.item_csr_mode == 0)
                            csr[0] = 0;
                        else
                        {
                            csr[0] %= retu;
                        }
                    }
                }
            }
            else if (app.item_csr_mode == 2)
            {
                // Inside the window, mode 2 undoes a step that would pass the last item in a
                // partial row.
                if (csr[0] >= max)
                {
                    csr[0] -= retu;
                }
            }
            else if (csr[0] >= max)
            {
                // Passing max inside the window wraps to the top and resets the window start to 0.
                if (app.item_csr_mode == 0)
                    csr[0] = 0;
                else
                {
                    csr[0] %= retu;
                }
                csr[1] = 0;
            }
            else
            {
                csr[0] %= max;
            }
        }
        else if ((old_joy & 128) != 0)// up group サーチけん
        {
            // In a single-column list, up is a page-up of dsp_max items clamped at 0. The cursor
            // jumps to the new top only if the window actually moved, e.g. top 3 and dsp_max 5
            // give -2, clamped to 0, cursor 0.
            if (retu == 1)
            {
                if (max > dsp_max)
                {
                    i = csr[1];
                    csr[1] -= dsp_max;
                    if (csr[1] < 0)
                    {
                        csr[1] = 0;
                    }
                    if (i != csr[1])
                    {
                        csr[0] = csr[1];
                    }
                }
            }
            else if (app.item_csr_mode == 0)
            {
                // Mode 0 moves one item back in reading order, scrolling and wrapping to the last
                // item like the row step above. Here the fits-on-screen test uses oldmax.
                csr[0]--;

                if (csr[0] < csr[1])
                {
                    csr[1] -= retu;
                    if (csr[1] < 0)
                    {
                        if (oldmax <= dsp_max * retu) /* 全部表示しきれてた? */
                            csr[1] = 0;
                        else
                            csr[1] = oldmax - dsp_max * retu;
                        csr[0] = max - 1;
                    }
                }
            }
            else if (app.item_csr_mode == 1)
            {
                // Mode 1 moves left within the row and wraps to the row's last column. C# division
                // truncates toward zero, so -1/retu is 0 and looks like the same row; the explicit
                // csr < 0 test catches index 0. The while loop pulls the cursor back onto an
                // existing item in a partial row, e.g. retu 3, max 7, csr 6: 5 is in row 1, so 6+3
                // = 9 walks down to 6.
                up = csr[0] / retu;
                csr[0]--;
                if (csr[0] < 0 || ((csr[0] / retu) != up))
                {
                    csr[0] += retu;
                    while (csr[0] >= max)
                    {
                        csr[0]--;
                    }
                }
            }
            else
            {
                // In other modes, moving left off column 0 goes to the rightmost column of the
                // same row on the previous page. When everything fits, it wraps to the row's last
                // column instead, clamped to max-1.
                up = csr[0] / retu;
                csr[0]--;
                if (csr[0] < 0 || ((csr[0] / retu) != up))
                {
                    csr[0]++;
                    if (max <= dsp_max * retu)
                    {
                        csr[0] += retu - 1;
                        if (csr[0] >= max)
                            csr[0] = max - 1;
                    }
                    else
                    {
                        // On the first page, the cursor jumps to the last page. The page start is
                        // max rounded down to a page multiple, e.g. dsp_max 2, retu 3, max 14
                        // gives page 6 and start 12. csr 3 becomes 3+12+2 = 17, clamped to 13.
                        if (csr[1] - (dsp_max * retu) < 0) /* 前のページへ */
                        {
                            csr[1] = (int)(max / (dsp_max * retu)) * (dsp_max * retu); /* 前のページの先頭 */
                            // When max is an exact page multiple, the rounded start would equal
                            // max and show nothing, so the window steps back one page, e.g. max 12
                            // with page 6 gives start 6.
                            if (csr[1] == max) /* ちょうどなら */
                            {
                                csr[1] = max - dsp_max * retu;/* ページ戻す */
                                csr[0] += (max - (dsp_max * retu)) / (dsp_max * retu) * (dsp_max * retu);/* リスト戻す */
                            }
                            else
                            {
                                csr[0] += max / (dsp_max * retu) * (dsp_max * retu);/*　リスト戻す */
                            }

                            csr[0] += retu - 1;
                            if (csr[0] >= max)
                                csr[0] = max - 1;
                        }
                        else
                        {
                            // Otherwise moves the window and cursor back one page and puts the
                            // cursor in the last column of the same row.
                            csr[1] -= dsp_max * retu;
                            csr[0] -= dsp_max * retu;
                            csr[0] += retu - 1;
                        }
                    }
                }
            }
        }
        else if ((old_joy & 64) != 0)// down group サーチ系
        {
            // In a single-column list, down is a page-down of dsp_max items, clamped so the last
            // window is still full. E.g. max 12, dsp_max 5, top 5: 10+5 > 12, so the top becomes
            // 7.
            if (retu == 1)
            {
                if (max > dsp_max)
                {
                    i = csr[1];
                    csr[1] += dsp_max;
                    if (csr[1] + dsp_max > max)
                    {
                        csr[1] -= (csr[1] + dsp_max) - max;
                    }
                    if (i != csr[1])
                    {
                        csr[0] = csr[1];
                    }
                }
            }
            else if (app.item_csr_mode == 0)
            {
                // Mode 0 moves one item forward in reading order. Leaving the window scrolls one
                // row, and it wraps to the top after the last window start; reaching exactly max
                // inside the window also returns to the top.
                csr[0]++;

                if (csr[0] >= csr[1] + dsp_max * retu)
                {
                    if (max < dsp_max * retu)
                    {
                        csr[0] %= max;
                    }
                    else
                    {
                        csr[1] += retu;
                        if (csr[1] > oldmax - dsp_max * retu) /* 前のページへ */
                        {
                            csr[1] = 0;
                            csr[0] = 0;
                        }
                    }
                }
                else
                {
                    if (csr[0] == max) /* ちょうどなら */
                    {
                        csr[0] = 0;/* 最初へ戻る */
                        csr[1] = 0;
                    }
                    else
                    {
                        csr[0] %= max;
                    }
                }
            }
            else if (app.item_csr_mode == 1)
            {
                // Mode 1 moves right within the row and wraps to column 0 of the same row. It also
                // wraps when stepping past max in a partial row, e.g. retu 3, max 7, csr 6: 7 is
                // still row 2 but >= max, so 6.
                up = csr[0] / retu;
                csr[0]++;
                if ((csr[0] / retu) != up)
                {
                    csr[0] -= retu;
                }
                else if (csr[0] >= max)
                {
                    csr[0] = up * retu;
                }
            }
            else
            {
                // In other modes, moving right off the last column goes to column 0 of the same
                // row on the next page. When everything fits, it wraps to the row's first column
                // by subtracting retu-1.
                up = csr[0] / retu;
                csr[0]++;
                if ((csr[0] / retu) != up)
                {
                    csr[0]--;
                    if (max <= dsp_max * retu)
                    {
                        csr[0] -= retu - 1;
                        if (csr[0] >= max)
                            csr[0] = max - 1;
                    }
                    else
                    {
                        // From the last page, wraps to the first page with the same in-page
                        // position, moved to column 0.
                        if (csr[1] + (dsp_max * retu) >= max) /* 次のページへ */
                        {
                            csr[1] = 0;
                            csr[0] %= dsp_max * retu;
                            csr[0] -= retu - 1;
                        }
                        else
                        {
                            /* 次のページへ */
                            csr[1] += dsp_max * retu;
                            // Moves one page forward. If that cell is past the end, the cursor
                            // snaps to the first column of the last row, ((max-1)/retu)*retu, e.g.
                            // max 14, retu 3 gives 12.
                            csr[0] += dsp_max * retu;
                            csr[0] -= retu - 1;
                            if (csr[0] >= max)
                                csr[0] = ((max - 1) / retu) * retu;
                        }
                    }
                }
                else if (csr[0] >= max)
                {
                    // Stepping past max inside a partial row returns to the row start. When paged,
                    // it also returns to the first page at the same in-page row offset.
                    if (max <= dsp_max * retu) /* 全部表示しきれてた? */
                    {
                        csr[0] = up * retu;
                    }
                    else
                    {
                        csr[1] = 0;
                        csr[0] = up * retu;
                        csr[0] %= dsp_max * retu;
                    }
                }
            }
        }

        // The cursor sound is requested only when the selected index actually changed.
        if (now_csr != csr[0])
        {
            snd_req_sub(app, gameSystem.KEY_DIR_1, 1);
        }
    }

    //スクリプト目次関連
    private void set_quest_list(GameLib app, int mode)//mode 0が未読　1が既読
    {
        // Fills have_item_list with quest_narabi_tbl entries whose scr_flg slot at 400 plus the
        // entry is nonzero. Mode 0 scans table positions 0 to 113, and other modes scan from 114
        // to the table end.
        int first_mokuji = 0;//読み終わっているか調べる最初の目次予定
        int all_mokuji = 114;//未読の場合一時的に必ず既読扱い　目次の数

        if (mode != 0)
        {
            first_mokuji = 114;
            all_mokuji = quest_narabi_tbl.Length;
        }
        int a, now_top = 0;
        // The first pass finds the position of the last flagged entry. With no flagged entry it
        // stays 0, so the second loop adds nothing: mode 0 only rechecks position 0, and other
        // modes start above it.
        for (a = first_mokuji; a < all_mokuji; a++)
            if (app.scr_flg[400 + quest_narabi_tbl[a]] != 0)
                now_top = a;

        // Resets the shared list before appending, so stale entries from an earlier list are never
        // kept.
        app.have_item_list_max = 0;
        for (a = first_mokuji; a < now_top + 1; a++)
            if (app.scr_flg[400 + quest_narabi_tbl[a]] != 0)
                app.have_item_list[app.have_item_list_max++] = quest_narabi_tbl[a];
    }

    private short get_quest_num(GameLib  app, int flg, int mode)
    {
        // flg 0 未読チェック　１　既読チェック
        int i;
        // Counts quest_narabi_tbl entries over the same position ranges as set_quest_list. flg 0
        // counts only entries whose flag is exactly 2, and any other flg counts every nonzero
        // flag. The result is a short.
        short kazu = 0;

        int first_mokuji = 0;//読み終わっているか調べる最初の目次予定
        int all_mokuji = 114;//未読の場合一時的に必ず既読扱い　目次の数

        if (mode != 0)
        {
            first_mokuji = 114;
            all_mokuji = quest_narabi_tbl.Length;
        }

        for (i = first_mokuji; i < all_mokuji; i++)
        {
            if (flg == 0)
            {
                if (app.scr_flg[400 + quest_narabi_tbl[i]] == 2)
                    kazu++;
            }
            else
            {
                if (app.scr_flg[400 + quest_narabi_tbl[i]] != 0)
                    kazu++;
            }
        }

        return kazu;
    }

    private short get_quest_no_end_num(GameLib app, int flg, int now_csr, int vec)
    {
        //flg 0はクエスト目録 1は未読チェック

        int i;

        // Finds the nearest have_item_list position, next to now_csr, whose scr_flg slot equals
        // exactly 1. vec 0 searches backward and any other vec searches forward, wrapping around
        // the list. Returns -1 when none exists. The list must be filled first, e.g. by
        // set_quest_list.
        short next_pos = -1;

        if (vec == 0)//DOWN
        {
            for (i = now_csr - 1; i >= 0; i--)
            {
                if (app.scr_flg[400 + app.have_item_list[i]] == 1)
                {
                    next_pos = (short)i;
                    break;
                }
            }

            // i ends below 0 only when the first loop ran out without a match, because a break
            // leaves i >= 0. The wrap scan restarts from the far end and can return now_csr itself
            // if it is the only match.
            if (i < 0)
            {
                for (i = app.have_item_list_max - 1; i >= 0; i--)
                {
                    if (app.scr_flg[400 + app.have_item_list[i]] == 1)
                    {
                        next_pos = (short)i;
                        break;
                    }
                }
            }
        }
        else//UPが０でない
        {
            for (i = now_csr + 1; i < app.have_item_list_max; i++)
            {
                if (app.scr_flg[400 + app.have_item_list[i]] == 1)
                {
                    next_pos = (short)i;
                    break;
                }
            }

            // i reaches the list length only when the forward scan found nothing, which triggers
            // the scan from position 0.
            if (i >= app.have_item_list_max)
            {
                for (i = 0; i < app.have_item_list_max; i++)
                {
                    if (app.scr_flg[400 + app.have_item_list[i]] == 1)
                    {
                        next_pos = (short)i;
                        break;
                    }
                }
            }
        }

        return next_pos;
    }


    private int get_map_item_num(GameLib app, int map,int pla)
    {
        // Returns the sum of map_item_max_tbl[map][0..pla-1], the offset where pla's items start
        // within the map's run. pla 0 gives 0, and a row {3,5,2} with pla 2 gives 8.
        int i;
        int before = 0;

        for (i = 0; i < pla; i++)
        {
            before += (map_item_max_tbl[(map)][i]);
        }
        return before;
    }

    private int get_map_item_cnt(GameLib app, int map, int pla)
    {
        // Returns pla's own count, so pla's items cover [get_map_item_num, get_map_item_num +
        // this).
        int all = (map_item_max_tbl[(map)][pla]);
        return all;
    }



    private int party_dmg(GameLib app, int idx, int dmg)
    {
        // Lowers the value at scr_hensu 394 plus the member number by dmg percent of the summed
        // maximum that ply_stat_one_draw shows as HP max. It applies to each occupied slot of six,
        // or only to the member whose number equals idx when idx >= 0. Returns how many members
        // were hit.
        int i, no, count;
        int flg = 0;

        for (i = 0; i < 6; i++)
        {
            no = app.scr_hensu[269 + i];
            if (no < 0)
                continue;

            if ((idx != no) && (idx >= 0))
                continue;

            // Members with bit 32768 set in their value at 864 are skipped and not counted.
            if ((app.scr_hensu[864 + no] & 32768) != 0)//逃げた奴はダメージ受けない
                continue;

            //パーティーの強さの目安には直接精神値を上限にはしないけどここでは経験値として精神値も含めてしまう
            count = app.scr_hensu[402 + no] + app.scr_hensu[546 + no] + app.scr_hensu[722 + no];


            // Integer percentage, floored at 1, e.g. max 250 at dmg 10 gives 25, and max 5 at dmg
            // 10 gives 0, raised to 1.
            count = count * dmg / 100;

            if (count == 0)
                count = 1;

            app.scr_hensu[394 + no] -= (Int16)count;
            // The result is clamped to 1, so this damage can reduce a member but never bring them
            // to 0.
            if (app.scr_hensu[394 + no] <= 0)
                app.scr_hensu[394 + no] = 1;

            flg++;
        }
        return flg;
    }

    private void stat_gage_draw2(GameLib app, int num, int num_max, int x, int y, int col)
    {
        // Draws a bar as a frame pattern with a fill pattern on top, scaled horizontally to a
        // whole percentage. col picks the pattern pair; the fill uses the frame's pattern number
        // plus 1, drawn 2 px in.
        int i;
        int[] ptn_kyara2 = new int[3] { 147, 149, 216 };

        i = (int)((num * 100) / num_max);


        // A nonzero value below 2 percent is drawn at 2 so it stays visible, e.g. 1 of 100 gives
        // 2. An exactly full value is forced to 100.
        if (num > 0 && i <= 1)
            i = 2;
        else if (num_max == num)
            i = 100;

        draw_ptn_sub(app, ptn_kyara2[col], x, y, 100, 100, 0);
        draw_ptn_sub(app, ptn_kyara2[col] + 1, x + 2, y, i, 100, 0);
    }

    private void stat_gage_draw(GameLib app, int num, int num_max, int col, int x, int y, int wid, int hgt)    /* パーセンテージ系のゲージ */
    {
        // Draws a frame pattern and then its fill pattern at rr percent width, using
        // ptn_kyara[col, 0] and ptn_kyara[col, 1].
        int i, up, tmp2;
        int flg = 0;
        int[,] ptn_kyara = new int[7, 2]
        {
            {151,152},
            {153,154},
            {147,148},
            {149,150},
            {153,154},
            {153,154},
            {153,154}
        };

        draw_ptn(app, ptn_kyara[col, 0], x, y);

        if (num_max > 0)
        {
            float r;
            r = (float)num / num_max;
            int rr;
            // Adding 0.009 absorbs float error before truncation, so 29/100 becomes 29.9 and then
            // 29 instead of possibly 28. The fill is skipped when num_max <= 0 or the width rounds
            // to 0.
            rr = (int)((r + 0.009) * (float)100);

            if (rr > 0)
                draw_ptn_sub(app, ptn_kyara[col, 1], x + 2, y, rr, 100, 0);
        }

    }

    private void vol_gage_draw(GameLib app, int num, int num_max, int x, int y, int wid)      /* 音量ゲージ */
    {
        int  i, up;
        // Draws a white rectangle with a black inner rectangle inset by 2 px, then a fill sprite
        // cut to the level and a marker pattern at the fill's end.
        int[] color = new int[4] { 0xffffb7, 0xfdc102, 0xfb6c02, 0x90000a };


        __setColor(app, 0xffffff);        /* 枠 */
        _fillRect(x + 1, y + 1, wid, 42);

        __setColor(app, 0);
        _fillRect(x + 2 + 1, y + 2 + 1, wid - 4, 38);         /* 中 */

        // Shifts the fill area 1 px inside the frame and narrows it by 2 px.
        wid -= 2;/* 枠の調整 */
        x++;
        y++;

        if (num_max > 0)
        {
            int tmp2;
            int ptn;
            // Computes wid*num/num_max in two fixed-point steps scaled by 65536, e.g. wid 198, num
            // 5, max 10: 12976128/10 = 1297612, then *5/65536 = 99.
            i = (int)((wid * 65536) / num_max);
            i = (int)((i * num) / 65536);

            // A nonzero level that rounds to 0 is shown 2 px wide, and a full level uses the exact
            // width.
            if (num > 0 && i == 0)
                i = 2;
            else if (num_max == num)
                i = wid;

            if (num != 0)
            {
                ptn = 187 * 4;
                // The fill is pattern 187 with its source width replaced by i, so only the left
                // part is drawn. The marker at pattern 191 is drawn even when num is 0.
                SprReq(shared_data.all_img[(int)app.all_idx[187]], x, y, app.all_ptn[ptn], app.all_ptn[ptn + 1], i, app.all_ptn[ptn + 3], 0, 0, 100, 100, 0, -1, 0);
            }

            draw_ptn(app, 191, x + i - 32, y - 13);
        }
    }

    private void party_stat_draw(GameLib app, int cur, int _lock, int mode, int mnu_sel, int ofs_x)
    {
        int i, j, x, y, flg, ptn, alpha, num, _num, ofs_y;

        ofs_y = 0;

        // Nothing is drawn when no character selection is shown, mnuFlg has any of bits 0x82010,
        // and selMnu is 5 or 6.
        if (app.show_chr_sel == 0 && ((app.mnuFlg & 0x82010) != 0))
            if (app.selMnu == 5 || app.selMnu == 6)
                return;

        // In battle with no menu open, the row shifts down by screen_ofy.
        if (app.battle_flg && app.mnuFlg == 0)
        {
            ofs_y = screen_ofy;
        }

        // Draws five slots 190 px apart at y 514. Slot i maps to a member number at scr_hensu
        // 269+i, and a negative number is an empty slot.
        for (num = 5, i = 0; i < (int)(num); i++)
        {
            _num = app.scr_hensu[269 + i];
            x = 10 + i * 190;
            y = 514 + ofs_y;
            if (mode == 0)
            {
                if (_num >= 0)
                {
                    flg = 0;
                    alpha = 100;
                    // The _lock slot is marked with full alpha and takes priority. The cur slot,
                    // or every slot when cur is 99, is marked with the alpha from
                    // icade_col_par_get.
                    if (i == _lock)
                        flg = 1;
                    else if (cur >= 0)
                        if (i == cur || cur == 99)
                        {
                            flg = 1;
                            alpha = icade_col_par_get();
                        }

                    if (flg == 0)
                        draw_ptn(app, 65, x, y);/* 基本枠 */
                    else
                        draw_ptn_sub2(app, 65, x, y, 100, 100, 0, 100, alpha, 0, 0, 0, 0, 0, 0);/* 基本枠 */

                    // With menu bit 0x10 set and selMnu 0, ply_stat_one_draw mode 13 shows the
                    // four stat totals instead of the level.
                    if ((app.mnuFlg & 0x10) != 0 && app.selMnu == 0)
                        ply_stat_one_draw(app, x, y, i, 13, flg);
                    else
                        ply_stat_one_draw(app, x, y, i, 5, flg);/* パーティー情報 */
                }
                else
                {
                    draw_ptn(app, 65, x, y);
                }

            }
            else if (mode == 1)
            {
                flg = 0;
                if (_num >= 0)
                {
                    draw_ptn(app, 65, x, y);
                    ply_stat_one_draw(app, x, y, i, 5, flg);/* パーティー情報 */
                }
                else
                {
                    draw_ptn(app, 65, x, y);
                }
            }
            else
            {
                // Any other mode draws every slot. ply_stat_one_draw skips the stats itself when
                // the slot is empty.
                flg = 0;
                draw_ptn(app, 65, x, y);
                ply_stat_one_draw(app, x, y, i, 5, flg);
            }
        }
    }

    private void ply_stat_one_draw_sub(GameLib app, int xx, int yy, int mode)
    {
        int i, j, x, y, flg, _num, def_csr, num, kazu2, up, len, uv;

        //app.ply_stat_draw_flg 
        //0【戦闘：最初】【戦闘：一番最後】通常系
        //1戦闘：改行
        //2全部
        //3ドラゴンバトル開始直前
        //4ドラゴン途中
        //5ドラゴン状態
        //6クリスタル操作画面
        //7クリスタル状態
        //8クリアー文字画面
        //9敵ステータス
        //10アイテム装備画面
        //11  ｾｰﾌﾞ　DATA 表　示
        //12 でドラゴン開始した一番最初

        if (mode == 1)
        {
            // Mode 1 marks the member at the head of btl_act_que_tbl. The mark is dropped, using
            // -1 which matches no slot, while btl_scr_ofs_x differs from btl_scr_ofs_x_sub.
            def_csr = app.btl_act_que_tbl[0];//バトルの順番
            if (shared_data.btl_scr_ofs_x != shared_data.btl_scr_ofs_x_sub)
                def_csr = -1;
            uv = 5;
        }
        else
        {
            def_csr = app.selCurPos;
            uv = 5;
        }

        if (mode != 1)
        {
            for (i = 0; i < uv; i++)
            {
                flg = 0;
                _num = app.scr_hensu[269 + i];

                // Mode 7 lays slots in a row 190 px apart with base frames, and mode 2 draws at
                // the origin. Other modes stack slots 144 px apart and mark the selCurPos slot.
                if (mode == 7)
                {
                    x = xx + i * 190;
                    y = yy;
                    draw_ptn(app, 65, x, y);/* 基本枠 */
                }
                else if (mode == 2)
                {
                    x = y = 0;
                }
                else
                {
                    x = xx;
                    y = yy + i * 144;
                    if (_num >= 0)
                    {
                        if (i == def_csr)
                        {
                            if (mode != 7 && mode != 8)
                            {
                                flg = 1;
                            }
                        }
                    }
                }

                if (_num >= 0)
                    ply_stat_one_draw(app, x, y, i, mode, flg);/* パーティー情報 */
            }
        }
        else
        {
            // The battle layout stacks slots 120 px apart in four passes, so each layer covers the
            // previous one: frames, portraits, a second frame with mode 1 stats, then mode 12
            // icons. The marked slot is shifted 24 px left in every pass so the layers line up.
            for (i = 0; i < uv; i++)
            {
                x = xx;
                y = yy + (i * 120);

                if (app.scr_hensu[269 + i] >= 0)
                {
                    if (i == def_csr)
                    {
                        x -= 24;
                        window_draw3(app, x, y, 86, 116, 20480);//縁
                    }
                    else
                    {
                        window_draw3(app, x, y, 86, 116, 4096);//縁
                    }
                }
            }

            for (i = 0; i < uv; i++)
            {
                _num = app.scr_hensu[269 + i];
                x = xx;
                y = yy + (i * 120);

                if (_num >= 0)
                {
                    if (i == def_csr)
                    {
                        x -= 24;
                    }
                    draw_ptn_sub(app, menu_bup_start_tbl[_num] + 1, x + 5, y + 5, 70, 70, 0);
                }
            }

            for (i = 0; i < uv; i++)
            {
                flg = 0;
                x = xx;
                y = yy + (i * 120);

                if (app.scr_hensu[269 + i] >= 0)
                {
                    if (i == def_csr)
                    {
                        flg = 1;
                        x -= 24;
                        window_draw3(app, x, y, 86, 116, 18432);//縁
                        // Pattern 197 is drawn beside the marked member except in btl_pha 6 or 7.
                        // The (sysTim & 4) >> 1 offset alternates it between 0 and 2 px.
                        if (app.btl_pha != 7 && app.btl_pha != 6)
                            draw_ptn(app, 197, x - 41 + ((app.sysTim & 4) >> 1), y + 57 - 15);
                    }
                    else
                    {
                        window_draw3(app, x, y, 86, 116, 2048);//縁
                    }

                    ply_stat_one_draw(app, x, y, i, 1, flg);/* パーティー情報 */
                }
            }

            for (i = 0; i < uv; i++)
            {
                flg = 0;
                x = xx;
                y = yy + (i * 120);
                if (app.scr_hensu[269 + i] >= 0)
                {
                    if (i == def_csr)
                    {
                        flg = 1;
                        x -= 24;
                    }

                    ply_stat_one_draw(app, x, y, i, 12, flg);/* パーティー情報 */
                }
            }
        }

        // ply_stat_draw_flg counts down by one per call while not_flip_cnt is 0 and stops at 0.
        if (app.ply_stat_draw_flg > 0 && app.not_flip_cnt == 0)
        {
            app.ply_stat_draw_flg--;
        }
    }

    private void ply_stat_one_draw(GameLib app, int x, int y, int party_idx, int mode, int act_flg)
    {
        // t2 holds, per row, three scr_hensu base offsets whose values mode 13 sums for one of
        // four stats.
        int i, j, num, copy_x, hp_cor, wrk_sw, val, up, tmp1, tmp2, tmp3, tmp4, up1, tmp6, ririmit, tmp8, tmp9, uv;
        string tmp;
        //シャキッ

        int tmp7;
        int[,] t2 = new int[4, 3]
        {
            {474,562,928},
            {490,570,936},
            {498,586,952},
            {506,578,944}
        };

        int ky;

        // Mode 10 treats party_idx as the member number itself. Other modes look the member up
        // through the slot table at scr_hensu 269.
        if (mode == 10)
        {
            num = party_idx;
        }
        else
        {
            num = app.scr_hensu[269 + party_idx];
        }

        tmp7 = num;
        ririmit = 0;

        // val/tmp1 are the current and maximum HP and tmp2/tmp3 the current and maximum SP; ky
        // holds status bits. Mode 10 reads them from the save row menu_csr, offset by
        // save_item_chr_idx. Outside battle, except in modes 1, 11 and 12, each maximum is the sum
        // of three scr_hensu values. Otherwise the battle arrays are indexed by slot.
        if (num >= 0)
        {
            if (mode == 10)
            {
                int tyan = app.save_item_chr_idx;
                val = app.sav_tmp_dat[app.menu_csr][24 + tyan];
                tmp2 = app.sav_tmp_dat[app.menu_csr][32 + tyan];
                tmp1 = app.sav_tmp_dat[app.menu_csr][48 + tyan];
                tmp3 = app.sav_tmp_dat[app.menu_csr][56 + tyan];
                ky = 0;
                tmp4 = app.sav_tmp_dat[app.menu_csr][16 + tyan] + 1;
                j = 610 + (party_idx * 6);
                ririmit = 0;
            }
            else if (mode != 1 && mode != 12 && mode != 11 && app.battle_flg == false)
            {
                i = num;

                val = app.scr_hensu[394 + i];
                tmp2 = app.scr_hensu[410 + i];

                tmp1 = app.scr_hensu[402 + i] + app.scr_hensu[546 + i] + app.scr_hensu[722 + i];
                tmp3 = app.scr_hensu[418 + i] + app.scr_hensu[554 + i] + app.scr_hensu[730 + i];
                ky = app.scr_hensu[864 + i];
                tmp4 = app.scr_hensu[738 + i] + 1;
                j = 610 + (num * 6);
                ririmit = app.scr_hensu[800 + i];
            }
            else
            {
                i = party_idx;

                val = app.btl_chr_hp_write[i];
                tmp2 = app.btl_chr_sp_write[i];

                tmp1 = app.btl_chr_hp_max[i];
                tmp3 = app.btl_chr_sp_max[i];
                
                ky = app.btl_chr_stat[i];

                tmp4 = app.scr_hensu[738 + num] + 1;//変化した 陰陽
                ririmit = 0;
            }

            tmp = get_chr_name(app, num);

            // Modes 6 and 2 draw nothing here. Modes 1, 12 and 8 use the battle layout, mode 7
            // draws the name only, and every other mode draws the full menu panel.
            if (mode != 6 && mode != 2)
            {
                if (mode != 1 && mode != 12 && mode != 7 && mode != 8)
                {
                    draw_ptn(app, menu_bup_start_tbl[tmp7], x, y + 1);/* 顔 */

                    if (mode != 13)
                    {
                        draw_ptn_sub(app, 134, x + 4, y + 49, 70, 70, 0);/* LV アイコン*/
                        draw_kazu_img(app, tmp4, 1, x + 50, y + 48, 0, 1);/* 陰陽 */
                    }
                    else
                    {
                        //半透明
                        {
                            fillRectRGB(x, y + 30, get_ptn_width(app, 65), get_ptn_height(app, 65) - 30, 0x4c000000, 0, 1);
                        }

                        for (i = 0; i < 4; i++)
                        {
                            draw_ptn_sub(app, 139 + i, x + 2 + (i / 2) * 88, y + 33 - 2 + (i % 2) * 21, 60, 60, 0);

                            j = (app.scr_hensu[t2[i, 0] + num] +
                                app.scr_hensu[t2[i, 1] + num] +
                                app.scr_hensu[t2[i, 2] + num]);

                            // Each stat total in mode 13 is capped at 9999 before drawing.
                            if (j > 9999)
                                j = 9999;

                            draw_kazu_img(app, j, 1, x + 75 + (i / 2) * 88, y + 33 - 2 + (i % 2) * 21, 0, 1);
                        }
                    }

                    setFont(0, 22);
                    // The name uses a white face with a black outline, or a highlight pair when
                    // act_flg marks the slot.
                    if (act_flg == 0)
                    {
                        __setColor(app, 0xffffff);
                        setHutiColor(app, 0);
                    }
                    else
                    {
                        __setColor(app, 0xfff1a6);
                        setHutiColor(app, 0xff6704);
                    }
                    drawString_sub(app, tmp, x + 90, y + 5, 5);

                    stat_gage_draw(app, val, tmp1, 0, x + 52, y + 90 - 2, 60, 6);/* HP */
                    stat_gage_draw(app, tmp2, tmp3, 1, x + 52, y + 90 + 22 - 2, 60, 6);/* SP */

                    // Number colour set 4 marks HP at or below 0, and set 1 marks HP below a fifth
                    // of the maximum, e.g. max 500 and HP 99 give 100 > 99, so set 1.
                    int col_ky = 0;
                    if (val <= 0)
                    {
                        col_ky = 4;
                    }
                    else if ((tmp1 / 5) > val)
                    {
                        col_ky = 1;
                    }

                    draw_ptn_sub(app, 135, x + 4 + 10, y + 49 + 26 - 2, 70, 70, 0);
                    draw_kazu_img(app, tmp1, 1, x + 158, y + 74 - 2, col_ky, 1);//
                    draw_ptn_sub(app, 12 + col_ky * 13, x + 158 - 52, y + 74 - 2, 40, 40, 0);

                    draw_kazu_img(app, val, 1, x + 158 - 65, y + 74 - 2, col_ky, 1);//

                    // The SP digits keep only the HP-at-0 colour; the low-HP colour applies to HP
                    // alone.
                    if (col_ky != 4)
                        col_ky = 0;

                    draw_ptn_sub(app, 136, x + 4 + 10, y + 49 + 52 - 2, 70, 70, 0);
                    draw_kazu_img(app, tmp3, 1, x + 158, y + 100 - 2, col_ky, 1);
                    draw_ptn_sub(app, 12 + col_ky * 13, x + 158 - 52, y + 100 - 2, 40, 40, 0);

                    draw_kazu_img(app, tmp2, 1, x + 158 - 65, y + 100 - 2, col_ky, 1);//

                    sys_stat_ico_draw_sub(app, x + 72, y + 54, ky, 0, 50);//現在

                }
                else if (mode != 7)
                {
                    // The battle-layout stats are skipped for a slot with btl_chr_flg bit 0x80000
                    // set. With btl_chr_flg2 bit 0x200000 set, the displayed HP is forced to 0;
                    // the stored value is not changed.
                    if ((app.btl_chr_flg[party_idx] & 0x80000) == 0 || mode == 2)
                    {
                        if ((app.btl_chr_flg2[party_idx] & 0x200000) != 0)
                        {
                            if (mode != 2)
                                val = 0;
                        }

                        if (mode != 12)
                        {
                            stat_gage_draw2(app, val, tmp1, x + 5, y + 76, 0);//HP
                            stat_gage_draw2(app, tmp2, tmp3, x + 5, y + 76 + 26, 1);//SP
                            draw_ptn_sub(app, 135, x + 4, y + 61, 60, 60, 0);
                            draw_ptn_sub(app, 136, x + 4, y + 61 + 26, 60, 60, 0);
                        }


                        if (mode != 1)
                        {
                            int col_ky = 0;
                            if (val <= 0)
                            {
                                col_ky = 4;
                            }
                            else if ((tmp1 / 5) > val)
                            {
                                col_ky = 1;
                            }

                            draw_kazu_img_sub(app, val, 1, x + 71, y + 61, 45, 45, col_ky, 1, 12);
                            if (col_ky != 4)
                                col_ky = 0;

                            draw_kazu_img_sub(app, tmp2, 1, x + 71, y + 61 + 26, 45, 45, col_ky, 1, 12);
                        }

                        if (mode != 1 && mode != 12)
                        {
                            i = 0;

                            // These two status icons alternate between patterns 0 and 1 with
                            // sysTim bit 1, and each one drawn moves the next 8 px right.
                            if ((ky & 0x200) != 0)//ぷるぷる
                            {
                                draw_ptn(app, 0 + ((app.sysTim & 2) >> 1), x, y + 28);i++;
                            }

                            if ((ky & 0x400) != 0)//エンチャント
                            {
                                draw_ptn(app, 0 + ((app.sysTim & 2) >> 1), x + (i * 8), y + 28);i++;
                            }
                        }
                        else
                        {
                            // Up to three status icons go right to left, 26 px apart, but only
                            // mode 1 draws them. j still counts them in mode 12 so the debuff icon
                            // that follows is placed after them.
                            int[] j_t = new int[] { 0x200, 0x800, 0x2000 };
                            Int16[] kk_t = new Int16[] { 158,155,159 };
                            //ぷるぷる　解除 エンチャント
                            j = 0;
                            for (i = 0; i < 3; i++)
                            {
                                if ((ky & j_t[i]) != 0)
                                {
                                    if (mode == 1)
                                        draw_ptn_sub(app, kk_t[i], x + 68 - 8 - (j * 26), y - 4, 65, 65, 0);
                                    j++;
                                }
                            }
                            //デバフアイコン
                            if (mode == 12)
                            {
                                int kk = 0;
                                int kk2 = 10;
                                // Mode 12 adds a single pattern-127 icon when any of the listed
                                // debuff bits is set. kk2 drops the arrow rows from 10 to 34 when
                                // any icon occupies the top line.
                                if ((app.btl_chr_flg[party_idx] & 0x40404000) != 0 || (app.btl_chr_flg2[party_idx] & 0x10000) != 0)
                                {
                                    draw_ptn_sub(app, 127, x + 68 - 8 - (j * 26), y - 4, 65, 65, 0);
                                    j++;
                                }
                                else if ((app.btl_chr_flg2[party_idx] & 0x4000) != 0)
                                {
                                    draw_ptn_sub(app, 127, x + 68 - 8 - (j * 26), y - 4, 65, 65, 0);
                                    j++;
                                }
                                if (j > 0)
                                    kk2 = 34;
                                // Each bit pair, here 0x01 and 0x10, selects a block: the set high
                                // bit picks pattern 117 and a reversed bob, otherwise 116. The
                                // middle pattern index is abs(modifier/25), e.g. -50 gives 2. The
                                // arrow bobs by (sysTim & 6) times its direction.
                                if ((ky & 0x11) != 0)
                                {
                                    up = 1;
                                    uv = 116;
                                    if ((ky & 0x10) != 0)
                                    {
                                        uv = 117;
                                        up = -1;
                                    }
                                    draw_ptn_sub(app, 114, x + 65 - 20 - 8, y + (kk2) - 12, 55, 55, 0);
                                    draw_ptn_sub(app, 0 + abs(app, (app.btl_chr_add_agl[party_idx] / 25)), x + 65 - 4 - 8, y + (kk2) - 12, 45, 45, 0);
                                    draw_ptn_sub(app, uv, x + 65 + 9 - 8, y + (kk2) - 11 - (3 * up) + ((app.sysTim & 6) * up), 40, 40, 0);
                                    kk++;
                                }
                                if ((ky & 0x22) != 0)
                                {
                                    up = 1;
                                    uv = 116;
                                    if ((ky & 0x20) != 0)
                                    {
                                        uv = 117;
                                        up = -1;
                                    }
                                    // kk counts the blocks already drawn; each one moves the next
                                    // block 45 px left.
                                    draw_ptn_sub(app, 112, x + 65 - (kk * 45) - 20 - 8, y + (kk2) - 12, 55, 55, 0);
                                    draw_ptn_sub(app, 0 + abs(app, (app.btl_chr_add_str[party_idx] / 25)), x + 65 - (kk * 45) - 4 - 8, y + (kk2) - 12, 45, 45, 0);
                                    draw_ptn_sub(app, uv, x + 65 + 9 - (kk * 45) - 8, y + (kk2) - 11 - (3 * up) + ((app.sysTim & 6) * up), 40, 40, 0);
                                    kk++;
                                }
                                if ((ky & 0x44) != 0)
                                {
                                    up = 1;
                                    uv = 116;
                                    if ((ky & 0x40) != 0)
                                    {
                                        uv = 117;
                                        up = -1;
                                    }
                                    // The third and fourth blocks use kk % 2 for the column and
                                    // drop 20 px once two blocks exist, forming a second row.
                                    int ch = 0;
                                    if (kk >= 2)
                                        ch = 20;

                                    draw_ptn_sub(app, 115, x + 65 - ((kk % 2) * 45) - 20 - 8, y + ch + (kk2) - 12, 55, 55, 0);
                                    draw_ptn_sub(app, 0 + abs(app, (app.btl_chr_add_def[party_idx] / 25)), x + 65 - ((kk % 2) * 45) - 4 - 8, y + ch + (kk2) - 12, 45, 45, 0);
                                    draw_ptn_sub(app, uv, x + 65 + 9 - ((kk % 2) * 45) - 8, y + (kk2) + ch - 11 - (3 * up) + ((app.sysTim & 6) * up), 40, 40, 0);
                                    kk++;
                                }
                                if ((ky & 0x88) != 0)
                                {
                                    up = 1;
                                    uv = 116;
                                    if ((ky & 0x80) != 0)
                                    {
                                        uv = 117;
                                        up = -1;
                                    }
                                    int ch = 0;
                                    if (kk >= 2)
                                        ch = 20;

                                    draw_ptn_sub(app, 113, x + 65 - ((kk % 2) * 45) - 20 - 8, y + ch + (kk2) - 12, 55, 55, 0);
                                    draw_ptn_sub(app, 0 + abs(app, (app.btl_chr_add_mnd[party_idx] / 25)), x + 65 - ((kk % 2) * 45) - 4 - 8, y + ch + (kk2) - 12, 45, 45, 0);
                                    draw_ptn_sub(app, uv, x + 65 + 9 - ((kk % 2) * 45) - 8, y + (kk2) + ch - 11 - (3 * up) + ((app.sysTim & 6) * up), 40, 40, 0);
                                    kk++;
                                }

                            }
                        }
                    }
                }
                else
                {
                    //パーティー情報
                    __setColor(app, 0xffffff);
                    setHutiColor(app, 0);
                    drawString_sub(app, tmp, x + 90, y + 5, 5);
                }
            }
        }
    }

    private void all_skill_list_set(GameLib app, int chr, int mode)//0有効　1無効
    {
        // Rebuilds have_item_list from scratch with every index i whose bit i+1 sint_bit_get
        // reports set in the 15-value block at scr_hensu 602 + chr*15. Mode 0 covers indices 0 to
        // 54 and any other mode covers 55 to 169.
        app.have_item_list_max = 0;

        int i, up, gg;
        int kk = 0;

        if (mode == 0)
        {
            for (i = 0; i < 55; i++)
            {
                if (sint_bit_get(app, app.scr_hensu, 602 + chr * 15, 15, (i + 1)) != 0)
                {
                    app.have_item_list[app.have_item_list_max++] = (Int16)i;
                }
            }
        }
        else
        {
            for (i = 55; i < (186 - 16); i++)
            {
                if (sint_bit_get(app, app.scr_hensu, 602 + chr * 15, 15, (i + 1)) != 0)
                {
                    app.have_item_list[app.have_item_list_max++] = (Int16)i;
                }
            }
        }


    }







}
