public partial class gameSystem
{
    /// <summary>
    /// Decides whether character num may move its box to (x, y) in direction vec, and returns the
    /// attribute it meets. It probes two corners of the box, or three when vec is 4 or more, and
    /// stops at the first blocking probe. A result at or above atrWlk[1], or with bit 8192 set,
    /// means blocked; 63 means two probes land on cells at or above atrWlk[KEY_DIR_11] whose
    /// heights differ. Bit 16384 is always cleared on return. When mod is 0 and the move passes,
    /// the probed corners take on their new heights.
    /// </summary>
    private int mov_hit_chk(GameLib app, int num, short x, short y, sbyte vec, int mod)
    {
        int pt;
        int chkX;
        int chkY;
        int objX;
        int objY;
        int ptCnt;
        int mapX;
        int mapY;
        int sizX;
        int sizY;
        int noHig;
        int atr;
        int hig;
        int hitIdx;
        int[] ptAtr = new int[3];
        int[] ptHig = new int[3];
        // Move type 5 skips every map and character test and always passes with 0.
        if (app.gchr_move_type[num] == 5)
        {
            return 0;
        }
        ptCnt = 2;
        if (vec >= 4)
        {
            ptCnt = 3;
        }
        // Sizes are made one smaller so that adding them reaches the last pixel of the box, not
        // the next one. For example, a width of 40 gives an offset of 39.
        sizX = app.gchr_atr_size_x[num] - 1;
        sizY = app.gchr_atr_size_y[num] - 1;
        // hig starts at -1 and atr at 0; both are overwritten by the first probe, because the loop
        // always runs at least twice.
        int initVal = -1;
        hig = initVal;
        atr = noHig = 0;
        // Move type 11 sets noHig, so height differences between corner and cell are ignored for
        // this character.
        if (app.gchr_move_type[num] == 11)
        {
            noHig = 1;
        }
        pt = 0;
        for (; pt < ptCnt; pt++)
        {
            // chk is the corner at the target position and obj is the same corner at the current
            // position. The partial-cell checks below get both so they can test the whole span
            // swept by the move.
            chkX = x;
            chkY = y;
            objX = app.gchr_object_x[num];
            objY = app.gchr_object_y[num];
            // move_point_tbl picks the corner for this probe: 0 keeps the base corner, 1 adds the
            // x size, 2 adds the y size and 3 adds both.
            switch (move_point_tbl[(int)vec][pt])
            {
                case 1:
                    chkX += sizX;
                    objX += sizX;
                    break;
                case 2:
                    chkY += sizY;
                    objY += sizY;
                    break;
                case 3:
                    chkX += sizX;
                    chkY += sizY;
                    objX += sizX;
                    objY += sizY;
                    break;
            }
            // Pixel positions map to 60-unit cells; for example, chkX 130 gives mapX 2.
            mapX = chkX / 60;
            mapY = chkY / 60;
            // A negative coordinate, or a cell rejected by map_over_chk, is treated as atrWlk[1].
            // That value meets the blocking test after the loop, so probing stops here as blocked.
            if (chkX < 0 || chkY < 0 || map_over_chk(app, num, mapX, mapY))
            {
                atr = app.atrWlk[1];
                break;
            }
            // ptAtr keeps each probe's attribute for the same-height comparison at the end of the
            // method.
            atr = ptAtr[pt] = map_hit_get(app, num, mapX, mapY);
            // hig is the target cell's masked height. ptHig is the height this character currently
            // has at the matching corner.
            hig = app.map_dat_height[mapX][mapY] & KEY_DIR_3;
            ptHig[pt] = app.gchr_height[num][(int)move_point_tbl[(int)vec][
                pt]];
            if (ptHig[pt] != hig && noHig == 0)
            {
                hig = ptHig[pt] - hig;
                // A negative difference means the cell's height is above the corner's stored
                // height. In that case the attribute is read from the cell under the current
                // position instead, and the difference is turned positive.
                if (hig < 0)
                {
                    ptAtr[pt] = map_hit_get(app, num, objX / 60, objY / 60);
                    hig *= -1;
                }
                // A height change is allowed only when it is exactly 1 and the attribute lies from
                // atrWlkStiStart up to, but not including, atrWlk[KEY_DIR_11]. Any other change
                // blocks. When the change is allowed, the probe takes on the cell's height, which
                // is stored later only if mod is 0.
                if (hig != 1 || ptAtr[pt] < app.atrWlkStiStart || ptAtr[
                    pt] >= app.atrWlk[KEY_DIR_11])
                {
                    atr = app.atrWlk[1];
                }
                else
                {
                    ptHig[pt] = (sbyte)(app.map_dat_height[mapX][mapY] & KEY_DIR_3
                        );
                }
            }
            // For character type 4, any attribute below atrWlk[KEY_DIR_11] sets bit 8192 and ends
            // probing at once.
            if (app.gchr_char_type[num] == 4 && atr < app.atrWlk[KEY_DIR_11
                ])
            {
                atr |= 8192;
                break;
            }
            // Attributes above atrWlk[KEY_DIR_10] cover only part of a cell. Thresholds in atrWlk
            // choose the hedge, L or block check, and each check runs only when the map has tiles
            // of that kind.
            if (atr > app.atrWlk[KEY_DIR_10])
            {
                // hedgeMax is the upper end of the hedge range: atrWlk[11], or else the first
                // nonzero value of atrWlk[10] and then atrWlk[9]. For example, if entries 11 and
                // 10 are 0 and entry 9 is 500, hedgeMax is 500.
                int hedgeMax = app.atrWlk[11];
                if (hedgeMax == 0)
                {
                    for (int idx = 10; hedgeMax == 0 && idx > 8; idx--)
                    {
                        hedgeMax = app.atrWlk[idx];
                    }
                }
                if (atr <= hedgeMax && app.atrCnt_hedge_hit > 0)
                {
                    if (hedge_hit_chk(app, atr, move_point_tbl[(int)vec][
                        pt], objX, objY, chkX, chkY, mapX, mapY) < 0)
                    {
                        // A result of -1 means the move misses the solid part of the cell. Masking
                        // with 8192 drops the attribute value, so it no longer reaches the
                        // blocking threshold.
                        atr &= 8192;
                    }
                }
                else
                {
                    if (atr <= app.atrWlk[KEY_DIR_3] && app.atrCnt_L_hit > 0)
                    {
                        if (L_hit_chk(app, atr, move_point_tbl[(int)vec][
                            pt], objX, objY, chkX, chkY, mapX, mapY) < 0)
                        {
                            atr &= 8192;
                        }
                    }
                    else
                    {
                        if (atr <= app.atrWlk[KEY_DIR_7] && app.atrCnt_blk_hit > 0)
                        {
                            // Unlike the other two checks, blk_hit_chk receives the target
                            // position and the box size, not the swept span.
                            if (blk_hit_chk(app, atr, move_point_tbl[(int)
                                vec][pt], x, y, sizX, sizY, mapX, mapY) < 0)
                            {
                                atr &= 8192;
                            }
                        }
                    }
                }
            }
            // Blocked, either by attribute value or by the 8192 flag. Every path through this
            // branch ends the probe loop.
            if (atr >= app.atrWlk[1] || (atr & 8192) != 0)
            {
                // When a type 0 character is blocked at its first probe while moving straight (vec
                // 3 or less), the second corner is also tested for a character and for a warp
                // collision.
                if (app.gchr_char_type[num] == 0 && (atr & 8192) == 
                    0 && pt == 0 && vec <= 3)
                {
                    chkX = x;
                    chkY = y;
                    switch (move_point_tbl[(int)vec][1])
                    {
                        case 1:
                            chkX += sizX;
                            break;
                        case 2:
                            chkY += sizY;
                            break;
                        case 3:
                            chkX += sizX;
                            chkY += sizY;
                            break;
                    }
                    // A character at that corner sets ply_hit_mst and replaces atr with exactly
                    // 8192, which drops the wall attribute.
                    if (chr_hit_chk(app, num, (short)chkX, (short)chkY, 0) > 0)
                    {
                        app.ply_hit_mst = 1;
                        atr = 8192;
                    }
                    else
                    {
                        if (gctrl_ex_worp_hit_chk(app, num, (short)chkX, (short
                            )chkY) == 0)
                        {
                            atr |= 8192;
                        }
                    }
                }
                break;
            }
            // For a type 1 character whose move type is not 9, attributes from atrWlk[KEY_DIR_9]
            // up to atrWlk[3] count as blocked. This applies only when atrWlk[3] is positive. The
            // cobweb object at the cell's pixel origin is then looked up.
            if (app.gchr_char_type[num] == 1 && app.gchr_move_type[num
                ] != 9 && app.atrWlk[KEY_DIR_9] <= atr && app.atrWlk[
                3] > 0 && atr <= app.atrWlk[3])
            {
                atr = app.atrWlk[1];
                gameSystem.COBWEB_TCB cobweb = pos_cobweb_tcb_get(app, mapX * 
                    60, mapY * 60);
                // A cobweb with a stored pattern either returns atrWlk[KEY_DIR_11] at once, if its
                // pattern is already set, or has its pattern copied from ptn_mem when gchr_spc is
                // 0. The early return skips the height update and the 16384 clear.
                if (cobweb != null && cobweb.ptn_mem != -1)
                {
                    if (cobweb.ptn != -1)
                    {
                        atr = app.atrWlk[KEY_DIR_11];
                        return atr;
                    }
                    if (app.gchr_spc[num] == 0)
                    {
                        cobweb.ptn = cobweb.ptn_mem;
                    }
                }
                break;
            }
            // Mode 2 character collision. Any hit blocks; when the mover is the player and the
            // other character is type 1, ply_hit_mst is also set.
            if ((hitIdx = chr_hit_chk(app, num, (short)chkX, (short)chkY, 2)) >= 
                0)
            {
                if (num == app.plyIdx && app.gchr_char_type[hitIdx] == 1)
                {
                    app.ply_hit_mst = 1;
                }
                atr |= 8192;
                break;
            }
            // A zero from the warp collision check sets the block flag as well.
            if (gctrl_ex_worp_hit_chk(app, num, (short)chkX, (short)chkY) == 
                0)
            {
                atr |= 8192;
                break;
            }
        }
        // This is reached with a passable atr only when every probe ran to completion, so all
        // entries of ptAtr and ptHig are filled.
        if (atr < app.atrWlk[1] && (atr & 8192) == 0)
        {
            pt = 1;
            for (; pt < ptCnt; pt++)
            {
                // Only the first probe is compared with each of the others. Both must be at or
                // above atrWlk[KEY_DIR_11] with different heights for 63 to be returned.
                if (ptAtr[0] >= app.atrWlk[KEY_DIR_11] && ptAtr[pt] >= app.atrWlk[
                    KEY_DIR_11] && ptHig[0] != ptHig[pt])
                {
                    return 63;
                }
            }
            // A nonzero mod makes the call a pure test, leaving the stored corner heights
            // unchanged.
            if (mod == 0)
            {
                pt = 0;
                for (; pt < ptCnt; pt++)
                {
                    app.gchr_height[num][(int)move_point_tbl[(int)vec][
                        pt]] = (sbyte)ptHig[pt];
                }
            }
        }
        return atr & -16385;
    }
    /// <summary>
    /// Sets all four corner heights of num to the masked height of the cell that contains (x, y).
    /// After this, mov_hit_chk sees no height difference until it probes a cell of another height.
    /// </summary>
    private void gchr_hig_get(GameLib app, int num, short x, short y)
    {
        int pt;
        sbyte hig;
        hig = (sbyte)(app.map_dat_height[x / 60][y / 60] & KEY_DIR_3);
        for (pt = 0; pt < 4; pt++)
        {
            app.gchr_height[num][pt] = hig;
        }
    }
    /// <summary>
    /// Runs talk_chk_sub with no exclusion and no distance limit. For characters 0 and 1 outside
    /// mode 99, a positive result copies the event position into that character's fall position; a
    /// result of 0 is not copied.
    /// </summary>
    private int talk_chk(GameLib app, int num, short x, short y, sbyte vec, int 
        mode)
    {
        int idx = talk_chk_sub(app, num, x, y, vec, mode, -1, -1);
        if (mode != 99 && idx > 0 && num < 2)
        {
            app.chr_eve_pos_fall_x[num] = app.chr_eve_pos_x;
            app.chr_eve_pos_fall_y[num] = app.chr_eve_pos_y;
        }
        return idx;
    }
    /// <summary>
    /// Finds the nearest thing character num can interact with from (x, y). In modes 3 and 99 it
    /// looks at map cells in three attribute ranges; in other modes it looks at characters. Probes
    /// first fill hitTbl, then the entry nearest the character's center within the distance limit
    /// wins, and range-specific filters may still reject it. Returns -1 when nothing qualifies.
    /// </summary>
    private int talk_chk_sub(GameLib app, int num, short x, short y, sbyte vec, int 
        mode, int not_chk, int dist)
    {
        int hitKind;
        int pt;
        int chkX;
        int chkY;
        int hit;
        int dirCnt;
        int mapX;
        int mapY;
        int centerX;
        int centerY;
        int sizX;
        int sizY;
        int warpCnt;
        int floorCnt;
        int efeOn;
        int found;
        int outFlg;
        int dis;
        int minDis;
        int ptCnt;
        int ptKind;
        int floDis;
        // Each hitTbl row holds the target (attribute or character index, -1 for none), its x and
        // y, and a kind. The position is in cells for map entries and in pixels for characters.
        // The kind is 0 for a map cell, 1 for a character, and 2 for the character held in
        // worp_chr_idx.
        int[][] hitTbl = new int[4][];
        int disX;
        int disY;
        // dirTbl lists the corner kinds of accepted first-range cells in order; 4 marks an unused
        // slot.
        sbyte[] dirTbl = new sbyte[4];
        int hitX;
        int hitY;
        int tgtW;
        int tgtH;
        int btnFlg = 0;
        pt = 0;
        for (; pt < 4; pt++)
        {
            hitTbl[pt] = new int[4];
        }
        hitX = hitY = 0;
        sizX = app.gchr_atr_size_x[num] - 1;
        sizY = app.gchr_atr_size_y[num] - 1;
        int init = 0;
        efeOn = init;
        dirCnt = init;
        floorCnt = init;
        warpCnt = init;
        found = init;
        outFlg = floDis = -1;
        ptCnt = 2;
        hitKind = -1;
        // The button flag is cleared from mode (bit 256) so the mode comparisons below see the
        // bare mode. It is kept in btnFlg and passed on to the character search.
        if ((mode & SYS_KEY_BUTTON_ON) != 0)
        {
            mode &= -257;
            btnFlg = SYS_KEY_BUTTON_ON;
        }
        // Mode 1 probes from one step ahead, moved along vec by the character's speed.
        if (mode == 1)
        {
            x = muki_pos_get2(app, 0, x, vec, app.gchr_spd[num]);
            y = muki_pos_get2(app, 1, y, vec, app.gchr_spd[num]);
        }
        if (num == 0 && app.ply_efe_num == 1 && app.ply_efe_cnt > 0)
        {
            efeOn = 1;
        }
        // Modes 3 and above, flag 32768, or an active player effect probe all four corners on the
        // side of the character's facing (gchr_muki & 3). floDis is measured as well.
        if (mode >= 3 || (app.gchr_flg[num] & 32768) != 0 || efeOn != 0)
        {
            ptCnt = 4;
            vec = (sbyte)(app.gchr_muki[num] & 3);
            floDis = mov_flo_dis_chk(app, num, 0, 0);
        }
        else
        {
            // Otherwise a diagonal vec gets three probes, except in mode 0, which keeps two.
            if (vec >= 4 && mode != 0)
            {
                ptCnt = 3;
            }
        }
        pt = 0;
        for (; pt < ptCnt; pt++)
        {
            chkX = x;
            chkY = y;
            // Each probe starts with an empty row, so a probe that finds nothing never counts
            // toward the result.
            hitTbl[pt][0] = -1;
            dirTbl[pt] = 4;
            ptKind = ptCnt == 4 ? move_point_tbl2[vec & 3][pt] : move_point_tbl[(
                int)vec][pt];
            switch (ptKind)
            {
                case 1:
                    chkX += sizX;
                    break;
                case 2:
                    chkY += sizY;
                    break;
                case 3:
                    chkX += sizX;
                    chkY += sizY;
                    break;
            }
            mapX = chkX / 60;
            mapY = chkY / 60;
            // Probes outside the map set outFlg and record nothing.
            if (mapX < 0 || mapX >= app.map_size_x || mapY < 0 || mapY >= app.map_size_y
            )
            {
                outFlg = 1;
            }
            else
            {
                if (mode == 3 || mode == 99)
                {
                    hit = map_hit_get(app, num, mapX, mapY);
                    if (hit > 0)
                    {
                        // A cell is accepted if its attribute lies from atrWlk[KEY_DIR_9] to
                        // atrWlk[7]. When atrWlk[7] is 0, the range ends at atrWlk[3] or atrWlk[5]
                        // instead.
                        if (hit >= app.atrWlk[KEY_DIR_9] && hit <= app.atrWlk[
                            7] || app.atrWlk[7] == 0 && hit >= app.atrWlk[KEY_DIR_9
                            ] && (hit <= app.atrWlk[3] || hit <= app.atrWlk[5]))
                        {
                            // Mode 99 measures from the given (x, y) instead of the character's
                            // position. The center is then moved down a quarter of the height; for
                            // example, y 100 with a height of 40 gives 120, then 130.
                            if (mode != 99)
                            {
                                centerX = app.gchr_x[num] + (sizX + 1) / 2;
                                centerY = app.gchr_y[num] + (sizY + 1) / 2;
                            }
                            else
                            {
                                centerX = x + (sizX + 1) / 2;
                                centerY = y + (sizY + 1) / 2;
                            }
                            centerY += (sizY + 1) / 4;
                            // disX and disY are distances from that center to the cell center, at
                            // offset KEY_DIR_18 from the cell origin on each axis.
                            int tileCenY = mapY * 60 + KEY_DIR_18;
                            disX = sub_dis_get2(app, centerX, 0, mapX * 60 + KEY_DIR_18, 0
                                );
                            disY = sub_dis_get2(app, 0, centerY, 0, tileCenY
                                );
                            // First range: worp_on_flg is always set. If floor cells were already
                            // counted, a hit at the second probe discards the first probe's entry.
                            if (hit <= app.atrWlk[3])
                            {
                                app.worp_on_flg = 1;
                                if (pt == 1 && floorCnt > 0)
                                {
                                    hitTbl[0][0] = -1;
                                }
                                // A positive floor distance ends all probing here, after
                                // worp_on_flg has already been set.
                                if (floDis > 0)
                                {
                                    break;
                                }
                                // Characters 0 and 1 get the tighter KEY_DIR_3 tolerance while
                                // now_mov_flg is positive; all others use KEY_DIR_18.
                                int limX, limY;
                                if (num < 2)
                                {
                                    if (app.now_mov_flg > 0)
                                    {
                                        limX = KEY_DIR_3;
                                        limY = KEY_DIR_3;
                                    }
                                    else
                                    {
                                        limX = KEY_DIR_18;
                                        limY = KEY_DIR_18;
                                    }
                                }
                                else
                                {
                                    limX = limY = KEY_DIR_18;
                                }
                                // Once one first-range cell is accepted, later probes are accepted
                                // without the distance test. When the player's first acceptance
                                // comes at a later probe, it counts twice: warpCnt goes from 0 to
                                // 2.
                                if (disX <= limX && disY <= limY || warpCnt > 0)
                                {
                                    dirTbl[dirCnt] = (sbyte)ptKind;
                                    dirCnt++;
                                    hitTbl[pt][0] = hit;
                                    hitTbl[pt][1] = mapX;
                                    hitTbl[pt][2] = mapY;
                                    hitTbl[pt][3] = 0;
                                    found = 1;
                                    warpCnt++;
                                    if (num == app.plyIdx && pt > 0 && warpCnt < 2)
                                    {
                                        warpCnt++;
                                    }
                                }
                            }
                            else
                            {
                                if (hit <= app.atrWlk[5])
                                {
                                    // A second-range cell at the first probe, outside four-point
                                    // mode, switches to four probes along the facing. Setting pt
                                    // to -1 makes the loop restart at probe 0.
                                    if (pt == 0 && ptCnt != 4)
                                    {
                                        if (vec >= 4)
                                        {
                                            vec = (sbyte)(app.gchr_muki[num] & 3);
                                        }
                                        ptCnt = 4;
                                        pt = -1;
                                    }
                                    else
                                    {
                                        // Floor entries count only while they follow on from probe
                                        // 0 without a gap. A gap resets floorCnt and, unless a
                                        // warp was found, clears found; entries already stored in
                                        // hitTbl stay there.
                                        if (pt == 0 || floorCnt > 0)
                                        {
                                            hitTbl[pt][0] = hit;
                                            hitTbl[pt][1] = mapX;
                                            hitTbl[pt][2] = mapY;
                                            hitTbl[pt][3] = 0;
                                            found = 1;
                                            floorCnt++;
                                        }
                                        else
                                        {
                                            if (warpCnt == 0)
                                            {
                                                found = 0;
                                            }
                                            floorCnt = 0;
                                        }
                                    }
                                }
                                else
                                {
                                    if (hit <= app.atrWlk[7])
                                    {
                                        // Third range: mode 3 with warp_chk_flg uses the
                                        // KEY_DIR_12 by KEY_DIR_28 tolerance, other cases
                                        // KEY_DIR_4 on both axes. The first match ends all
                                        // probing.
                                        if (mode == 3 && warp_chk_flg != 0)
                                        {
                                            if (disX <= KEY_DIR_12 && disY <= KEY_DIR_28
                                            )
                                            {
                                                hitTbl[pt][0] = hit;
                                                hitTbl[pt][1] = mapX;
                                                hitTbl[pt][2] = mapY;
                                                hitTbl[pt][3] = 0;
                                                found = 1;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            if (disX <= KEY_DIR_4 && disY <= KEY_DIR_4
                                            )
                                            {
                                                hitTbl[pt][0] = hit;
                                                hitTbl[pt][1] = mapX;
                                                hitTbl[pt][2] = mapY;
                                                hitTbl[pt][3] = 0;
                                                found = 1;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (mode != 99)
                    {
                        // worp_ret is reset before the search, so a value other than -1 afterwards
                        // comes from this call.
                        app.worp_ret = -1;
                        // Mode 0, or a cell flagged with 8192, uses the index search with the
                        // extra flags. Other cases use the plain collision test, which skips
                        // not_chk.
                        if (mode == 0 || (app.map_data[mapX][mapY] & 8192
                            ) != 0)
                        {
                            hit = gctrl_chr_idx_search(app, num, (short)chkX, (short)chkY, 128 | btnFlg | 
                                mode);
                            if (hit != -1)
                            {
                                // Mode 0 accepts only character types 2 and 9; other modes accept
                                // only the remaining types. The target must also pass
                                // chk_scr_area.
                                if (mode != 0 && app.gchr_char_type[hit] != 2 && app.gchr_char_type[
                                    hit] != 9 || mode == 0 && (app.gchr_char_type[hit] == 2 || app.gchr_char_type
                                    [hit] == 9))
                                {
                                    if (chk_scr_area(app, hit, (int)app.gchr_x[hit], (int)
                                        app.gchr_y[hit], 0, 0))
                                    {
                                        found = 1;
                                        hitTbl[pt][3] = 1;
                                        if (app.worp_ret != -1 && app.worp_chr_idx == hit)
                                        {
                                            hitTbl[pt][3] = 2;
                                        }
                                        hitTbl[pt][0] = hit;
                                        hitTbl[pt][1] = chkX;
                                        hitTbl[pt][2] = chkY;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Only results above 0 count here, so index 0 is never taken on this
                            // path.
                            if ((hit = chr_hit_chk_sub(app, num, (short)chkX, (short)chkY, 0, 0, not_chk))
                                 > 0)
                            {
                                found = 1;
                                hitTbl[pt][3] = 1;
                                if (app.worp_ret != -1 && app.worp_chr_idx == hit)
                                {
                                    hitTbl[pt][3] = 2;
                                }
                                hitTbl[pt][0] = hit;
                                hitTbl[pt][1] = chkX;
                                hitTbl[pt][2] = chkY;
                            }
                        }
                    }
                }
            }
        }
        if (found <= 0)
        {
            return -1;
        }
        // minDis starts at dist. When dist is -1, the first entry sets it to the distance from the
        // origin to the sum of the half sizes. For two 40-by-40 boxes, that is sub_dis_get from
        // (0, 0) to (40, 40).
        minDis = dist;
        hit = -1;
        hitKind = -1;
        // This center uses whole half sizes and, unlike the probe phase, has no quarter-height
        // shift.
        centerX = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2;
        centerY = app.gchr_y[num] + app.gchr_atr_size_y[num] / 2;
        pt = 0;
        for (; pt < ptCnt; pt++)
        {
            int tgt = hitTbl[pt][0];
            if (tgt == -1)
            {
                continue;
            }
            // Map entries are measured as a 60-by-60 box at the cell origin; characters use their
            // object position and attribute size.
            if (mode == 99 || mode == 3 || hitTbl[pt][3] == 0)
            {
                chkX = hitTbl[pt][1] * 60;
                chkY = hitTbl[pt][2] * 60;
                tgtW = 60;
                tgtH = 60;
            }
            else
            {
                chkX = app.gchr_object_x[tgt];
                chkY = app.gchr_object_y[tgt];
                tgtW = app.gchr_atr_size_x[tgt];
                tgtH = app.gchr_atr_size_y[tgt];
            }
            if (minDis == -1)
            {
                int sumX = app.gchr_atr_size_x[num] / 2 + tgtW / 2;
                int sumY = app.gchr_atr_size_y[num] / 2 + tgtH / 2;
                minDis = sub_dis_get(app, 0, 0, sumX, sumY);
            }
            dis = sub_dis_get(app, centerX, centerY, chkX + tgtW / 2, chkY + tgtH / 2);
            // The test is strictly less than, so on a tie the earlier probe wins. Negative
            // distances are ignored.
            if (dis >= 0 && dis < minDis)
            {
                minDis = dis;
                hit = tgt;
                hitKind = hitTbl[pt][3];
                // Mode 3 records the winning cell's pixel origin as the event position; it may be
                // replaced further down.
                if (mode == 3)
                {
                    app.chr_eve_pos_x = (short)chkX;
                    app.chr_eve_pos_y = (short)chkY;
                }
                hitX = chkX;
                hitY = chkY;
            }
        }
        if (mode == 3 || mode == 99)
        {
            // A cobweb at the chosen cell cancels the result. In mode 3, four or more warp counts
            // move the event position to the character itself.
            if (hit <= app.atrWlk[3])
            {
                if (cobweb_pos_chk(app, hitX, hitY) != -1)
                {
                    return -1;
                }
                if (mode == 3)
                {
                    if (warpCnt >= 4)
                    {
                        app.chr_eve_pos_x = app.gchr_x[num];
                        app.chr_eve_pos_y = app.gchr_y[num];
                    }
                    else
                    {
                        // When the first two probes both hit first-range cells, chr_ver_chk_tbl
                        // maps that corner pair to a case. The case snaps one axis of the
                        // character position to a cell boundary. For example, case 0 with x 130
                        // and sizX 39 gives 169 / 60 * 60 = 120.
                        if (warpCnt > 1 && dirTbl[0] < 4 && dirTbl[1] < 4)
                        {
                            app.chr_eve_pos_x = app.gchr_x[num];
                            app.chr_eve_pos_y = app.gchr_y[num];
                            ptKind = chr_ver_chk_tbl[(int)dirTbl[0]][(int)dirTbl[1]];
                            switch (ptKind)
                            {
                                case 0:
                                    app.chr_eve_pos_x = (short)((app.gchr_x[num] + sizX) / 60 * 60);
                                    break;
                                case 1:
                                    app.chr_eve_pos_y = (short)(app.gchr_y[num] / 60 * 60);
                                    break;
                                case 2:
                                    app.chr_eve_pos_x = (short)(app.gchr_x[num] / 60 * 60);
                                    break;
                                case 3:
                                    app.chr_eve_pos_y = (short)((app.gchr_y[num] + sizY) / 60 * 60);
                                    break;
                            }
                        }
                    }
                }
            }
            else
            {
                // A floor result needs four consecutive floor probes when facing 0 or 2, and two
                // for other directions.
                if (hit <= app.atrWlk[5])
                {
                    if (vec == 2 || vec == 0)
                    {
                        if (floorCnt < 4)
                        {
                            hit = -1;
                        }
                    }
                    else
                    {
                        if (floorCnt < 2)
                        {
                            hit = -1;
                        }
                    }
                }
            }
        }
        else
        {
            if (hit != -1 && hitKind > 0)
            {
                if (app.gchr_char_type[hit] == 2 || app.gchr_char_type[hit
                    ] == 9)
                {
                    // Touching a type 2 or 9 target with move type 5 sets flag 32768 on the
                    // player, which makes later calls probe four corners. The hit itself is kept.
                    if (app.gchr_move_type[hit] == 5)
                    {
                        if (num == app.plyIdx)
                        {
                            app.gchr_flg[num] |= 32768;
                        }
                    }
                    else
                    {
                        // A kind 2 hit is dropped unless the character's center lies within the
                        // target's half-size box. For example, halfW 20 and difX 25 rejects it.
                        if (hitKind == 2)
                        {
                            int difX, difY, tgtCenX, tgtCenY;
                            int halfW = app.gchr_atr_size_x[hit] / 2;
                            int halfH = app.gchr_atr_size_y[hit] / 2;
                            tgtCenX = app.gchr_x[hit] + halfW;
                            tgtCenY = app.gchr_y[hit] + halfH;
                            difX = centerX - tgtCenX;
                            if (difX < 0)
                            {
                                difX *= -1;
                            }
                            difY = centerY - tgtCenY;
                            if (difY < 0)
                            {
                                difY *= -1;
                            }
                            if (difX > halfW || difY > halfH)
                            {
                                hit = -1;
                            }
                        }
                    }
                }
                else
                {
                    // Other target types, except type 1, are dropped when the winning distance is
                    // more than 7 beyond both target sizes and the target's weight is a multiple
                    // of 10.
                    if (app.gchr_char_type[hit] != 1 && minDis > app.gchr_atr_size_x
                        [hit] + 7 && minDis > app.gchr_atr_size_y[hit] + 7 && app.gchr_weight[hit] % 10 == 0)
                    {
                        hit = -1;
                    }
                }
            }
        }
        return hit;
    }
    /// <summary>
    /// Tests the four corners on the side of facing vec at (x, y). flg 1 returns 1 once all four
    /// lie in the floor range. flg 2 returns 1 at the first corner in the third range, but only
    /// when atrWlk[7], read as a signed byte, is not -1. First-range cells are skipped, and 0 means
    /// no match.
    /// </summary>
    private int map_floor_chk(GameLib app, int num, int x, int y, int vec, int 
        flg)
    {
        int pt;
        int chkX;
        int chkY;
        int floorCnt = 0;
        int atr;
        int sizX = app.gchr_atr_size_x[num] - 1;
        int sizY = app.gchr_atr_size_y[num] - 1;
        for (pt = 0; pt < 4; pt++)
        {
            chkX = x;
            chkY = y;
            switch (move_point_tbl2[vec & 3][pt])
            {
                case 1:
                    chkX += sizX;
                    break;
                case 2:
                    chkY += sizY;
                    break;
                case 3:
                    chkX += sizX;
                    chkY += sizY;
                    break;
            }
            // Only the low 12 bits are compared, so flag bits such as 8192 in map_data do not
            // affect the range tests.
            atr = app.map_data[chkX / 60][chkY / 60] & 4095;
            if (atr >= app.atrWlk[KEY_DIR_9] && atr <= app.atrWlk[7] || app.atrWlk[
                7] == 0 && atr >= app.atrWlk[KEY_DIR_9] && atr <= app.atrWlk[
                3])
            {
                if (atr <= app.atrWlk[3])
                {
                    continue;
                }
                if (atr <= app.atrWlk[5])
                {
                    floorCnt++;
                    if (flg == 1 && floorCnt >= 4)
                    {
                        return 1;
                    }
                }
                else
                {
                    if ((sbyte)app.atrWlk[7] != -1 && atr <= app.atrWlk[
                        7] && flg == 2)
                    {
                        return 1;
                    }
                }
            }
        }
        return 0;
    }
    /// <summary>
    /// Returns toti when the swept span from sou to dis touches the solid strip of a hedge cell,
    /// and -1 otherwise. Variants 8 to 11 each use one strip: the top, bottom, left or right band
    /// of the cell. A variant applies only when its count is positive.
    /// </summary>
    private int hedge_hit_chk(GameLib app, int toti, int point, int souX, int souY, 
        int disX, int disY, int mapX, int mapY)
    {
        int tmp;
        // The swaps put each axis's smaller value in sou, so the overlap tests work for moves in
        // either direction.
        if (souX > disX)
        {
            tmp = disX;
            disX = souX;
            souX = tmp;
        }
        if (souY > disY)
        {
            tmp = disY;
            disY = souY;
            souY = tmp;
        }
        mapX *= 60;
        mapY *= 60;
        if (toti <= app.atrWlk[8] && app.atrWlkCnt[8] > 0)
        {
            if (souY > mapY + KEY_DIR_3 || disY < mapY)
            {
                // Even with no overlap, a bottom corner (point & 2) still blocks when the span
                // begins no more than 60 past the strip. Only other corners, or spans further
                // away, get -1.
                if ((point & 2) == 0 || souY - (mapY + KEY_DIR_3) > 60)
                {
                    return -1;
                }
            }
        }
        else
        {
            if (toti <= app.atrWlk[9] && app.atrWlkCnt[9] > 0)
            {
                if (souY > mapY + 60 || disY < mapY + KEY_DIR_18)
                {
                    if ((point & 2) == 2 || mapY + KEY_DIR_18 - souY > 60)
                    {
                        return -1;
                    }
                }
            }
            else
            {
                if (toti <= app.atrWlk[10] && app.atrWlkCnt[10] > 0)
                {
                    if (souX > mapX + KEY_DIR_3 || disX < mapX)
                    {
                        if ((point & 1) == 0 || souX - (mapX + KEY_DIR_3) > 60)
                        {
                            return -1;
                        }
                    }
                }
                else
                {
                    if (toti <= app.atrWlk[11] && app.atrWlkCnt[11] > 0)
                    {
                        if (souX > mapX + 60 || disX < mapX + KEY_DIR_18)
                        {
                            if ((point & 1) == 1 || mapX + KEY_DIR_18 - souX > 60
                            )
                            {
                                return -1;
                            }
                        }
                    }
                }
            }
        }
        return toti;
    }
    /// <summary>
    /// Returns -1 only when the span misses both the horizontal band and the vertical band of an
    /// L-shaped cell. The KEY_DIR_1 and KEY_DIR_3 thresholds pick the top or bottom band; KEY_DIR_0
    /// and entry 14 pick the left or right band inside each case.
    /// </summary>
    private int L_hit_chk(GameLib app, int toti, int point, int souX, int souY, 
        int disX, int disY, int mapX, int mapY)
    {
        int tmp;
        if (souX > disX)
        {
            tmp = disX;
            disX = souX;
            souX = tmp;
        }
        if (souY > disY)
        {
            tmp = disY;
            disY = souY;
            souY = tmp;
        }
        mapX *= 60;
        mapY *= 60;
        if (toti <= app.atrWlk[KEY_DIR_1] && app.atrWlkCnt[KEY_DIR_1] > 
            0)
        {
            if (souY > mapY + KEY_DIR_3 || disY < mapY)
            {
                if ((point & 2) == 0 || souY - (mapY + KEY_DIR_3) > 60)
                {
                    if (toti <= app.atrWlk[KEY_DIR_0])
                    {
                        if (souX > mapX + KEY_DIR_3 || disX < mapX)
                        {
                            if ((point & 1) == 0 || souX - (mapX + KEY_DIR_3) > 60
                            )
                            {
                                return -1;
                            }
                        }
                    }
                    else
                    {
                        if (souX > mapX + 60 || disX < mapX + KEY_DIR_18)
                        {
                            if ((point & 1) == 1 || mapX + KEY_DIR_18 - souX > 60
                            )
                            {
                                return -1;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            if (toti <= app.atrWlk[KEY_DIR_3] && app.atrWlkCnt[KEY_DIR_3
                ] > 0)
            {
                if (souY > mapY + 60 || disY < mapY + KEY_DIR_18)
                {
                    if ((point & 2) == 2 || mapY + KEY_DIR_18 - souY > 60
                    )
                    {
                        if (toti <= app.atrWlk[14])
                        {
                            if (souX > mapX + KEY_DIR_3 || disX < mapX)
                            {
                                if ((point & 1) == 0 || souX - (mapX + KEY_DIR_3) > 60)
                                {
                                    return -1;
                                }
                            }
                        }
                        else
                        {
                            if (souX > mapX + 60 || disX < mapX + KEY_DIR_18)
                            {
                                if ((point & 1) == 1 || mapX + KEY_DIR_18 - souX > 60
                                )
                                {
                                    return -1;
                                }
                            }
                        }
                    }
                }
            }
        }
        return toti;
    }
    /// <summary>
    /// Tests the target box from (x, y) to (x + sizX, y + sizY) against one corner region of the
    /// cell chosen by the KEY_DIR_4 to KEY_DIR_7 thresholds. Returns -1 when they do not overlap,
    /// and toti when they overlap or no variant applies.
    /// </summary>
    private int blk_hit_chk(GameLib app, int toti, int point, int x, int y, int 
        sizX, int sizY, int mapX, int mapY)
    {
        mapX *= 60;
        mapY *= 60;
        if (toti <= app.atrWlk[KEY_DIR_4] && app.atrWlkCnt[KEY_DIR_4] > 
            0)
        {
            if (x > mapX + KEY_DIR_3 || x + sizX < mapX || y > mapY + KEY_DIR_3 ||
                 y + sizY < mapY)
            {
                return -1;
            }
        }
        else
        {
            if (toti <= app.atrWlk[KEY_DIR_5] && app.atrWlkCnt[KEY_DIR_5
                ] > 0)
            {
                if (x > mapX + 60 || x + sizX < mapX + KEY_DIR_18 || y > mapY 
                    + KEY_DIR_3 || y + sizY < mapY)
                {
                    return -1;
                }
            }
            else
            {
                if (toti <= app.atrWlk[KEY_DIR_6] && app.atrWlkCnt[KEY_DIR_6
                    ] > 0)
                {
                    if (x > mapX + KEY_DIR_3 || x + sizX < mapX || y > mapY + 60 || 
                        y + sizY < mapY + KEY_DIR_18)
                    {
                        return -1;
                    }
                }
                else
                {
                    if (toti <= app.atrWlk[KEY_DIR_7] && app.atrWlkCnt[KEY_DIR_7
                        ] > 0)
                    {
                        if (x > mapX + 60 || x + sizX < mapX + KEY_DIR_18 || y > 
                            mapY + 60 || y + sizY < mapY + KEY_DIR_18)
                        {
                            return -1;
                        }
                    }
                }
            }
        }
        return toti;
    }
    /// <summary>
    /// Mode 0 makes a successful jump also store its landing position.
    /// </summary>
    private int ply_jump_chk(GameLib app, int x, int y, sbyte vec)
    {
        return ply_jump_chk_sub(app, x, y, vec, 0);
    }
    /// <summary>
    /// Checks whether the player can jump in direction vec from (x, y). Returns 1 for a hop over
    /// one or two blocking cells, 2 when both corners stand higher than the cells ahead, -2 for a
    /// blocked path, -3 when a character is in the way, and -1 otherwise. Player index 0 with a
    /// non-negative effect number always gets -1.
    /// </summary>
    public int ply_jump_chk_sub(GameLib app, int x, int y, sbyte vec, int mode)
    {
        int pt;
        int step;
        int chkX;
        int chkY;
        int posX;
        int posY;
        int sizX;
        int sizY;
        int mapX;
        int mapY;
        int atr;
        int hig;
        int hitCnt;
        int jmpStep;
        int ret;
        int[] ptHig = new int[2];
        ret = -1;
        if (app.plyIdx == 0 && app.ply_efe_num >= 0)
        {
            return -1;
        }
        sizX = app.gchr_atr_size_x[app.plyIdx] - 1;
        sizY = app.gchr_atr_size_y[app.plyIdx] - 1;
        int init = 0;
        posY = init;
        posX = init;
        jmpStep = init;
        hitCnt = init;
        mapY = init;
        mapX = init;
        for (pt = 0; pt < 2; pt++)
        {
            chkX = x;
            chkY = y;
            step = jmpStep = 1;
            switch (move_point_tbl[(int)vec][pt])
            {
                case 1:
                    chkX += sizX;
                    break;
                case 2:
                    chkY += sizY;
                    break;
                case 3:
                    chkX += sizX;
                    chkY += sizY;
                    break;
            }
            mapX = chkX / 60;
            mapY = chkY / 60;
            posX = chkX;
            posY = chkY;
            if (chkX < 0 || chkY < 0 || map_over_chk(app, app.plyIdx, mapX, mapY))
            {
                break;
            }
            atr = app.map_data[mapX][mapY] & 4095;
            // atrWlk[KEY_DIR_8] equal to 599 rejects every jump. So do attributes above it and, on
            // even directions, any blocking attribute.
            if (app.atrWlk[KEY_DIR_8] == 599 || atr > app.atrWlk[KEY_DIR_8
                ] || (vec & 1) == 0 && atr >= app.atrWlk[1])
            {
                ret = -2;
                break;
            }
            hig = app.map_dat_height[mapX][mapY] & KEY_DIR_3;
            ptHig[pt] = app.gchr_height[app.plyIdx][(int)move_point_tbl[(
                int)vec][pt]];
            if (ptHig[pt] != hig)
            {
                hig = ptHig[pt] - hig;
                if (hig < 0)
                {
                    // Only odd directions facing a cell with a blocking attribute of at most
                    // atrWlk[KEY_DIR_8] search for a landing. Any other case where the cell is
                    // higher than the corner gives -1.
                    if ((vec & 1) == 1 && atr >= app.atrWlk[1] && atr <= app.atrWlk[
                        KEY_DIR_8])
                    {
                        // The search walks whole cells from the object position, corrected by
                        // jmp_chk_hosei_tbl for the second corner. It passes at most two blocking
                        // cells, since a third step gives -2. A free cell lower than the corner
                        // adds 1 to hitCnt; a free cell that is not lower gives -1.
                        while (true)
                        {
                            ret = 0;
                            int baseX = app.gchr_object_x[app.plyIdx];
                            int baseY = app.gchr_object_y[app.plyIdx];
                            if (pt > 0)
                            {
                                baseX += jmp_chk_hosei_tbl[(int)vec][0];
                                baseY += jmp_chk_hosei_tbl[(int)vec][1];
                            }
                            posX = muki_pos_get(app, 0, (short)baseX, vec, 
                                60 * step);
                            posY = muki_pos_get(app, 1, (short)baseY, vec, 60 *
                                 step);
                            mapX = posX / 60;
                            mapY = posY / 60;
                            if (posX < 0 || posY < 0 || map_over_chk(app, app.plyIdx
                                , mapX, mapY))
                            {
                                ret = -2;
                                break;
                            }
                            atr = app.map_data[mapX][mapY] & 4095;
                            if (atr >= app.atrWlk[1])
                            {
                                if (atr <= app.atrWlk[KEY_DIR_8])
                                {
                                    step++;
                                    if (step <= 2)
                                    {
                                        continue;
                                    }
                                }
                                ret = -2;
                                break;
                            }
                            if (ptHig[pt] - (app.map_dat_height[mapX][mapY] & KEY_DIR_3) >
                                 0)
                            {
                                hitCnt++;
                                break;
                            }
                            ret = -1;
                            break;
                        }
                        if (ret < 0)
                        {
                            break;
                        }
                        // The character scan starts from the last cell before the landing, which
                        // is the corner itself when step is 1.
                        posX = muki_pos_get(app, 0, (short)chkX, vec, 60 * (step - 1
                            ));
                        posY = muki_pos_get(app, 1, (short)chkY, vec, 60 * (step - 1
                            ));
                        // The units of hitCnt count corners that found a landing, and its tens
                        // count corners standing higher than the cell ahead. Reaching 2 units,
                        // possible only at the second corner, gives 1 with jmpStep at the landing
                        // distance.
                        if (hitCnt % 10 == 2)
                        {
                            jmpStep = step;
                            ret = 1;
                        }
                    }
                    else
                    {
                        ret = -1;
                        break;
                    }
                }
                else
                {
                    // The second higher corner gives 2, because the tens were already 1 from the
                    // first.
                    if (hitCnt / 10 == 1)
                    {
                        ret = 2;
                    }
                    hitCnt += 10;
                }
            }
            step = 0;
            // Four points, KEY_DIR_3 apart along vec from the scan start, are tested for
            // characters. Any hit gives -3 and ends the check.
            for (; step < 4; step++)
            {
                chkX = muki_pos_get(app, 0, (short)posX, vec, KEY_DIR_3 * step
                    );
                chkY = muki_pos_get(app, 1, (short)posY, vec, KEY_DIR_3 * step
                    );
                if (chr_hit_chk(app, app.plyIdx, (short)chkX, (short)chkY, 
                    0) >= 0)
                {
                    ret = -3;
                    break;
                }
            }
            if (ret == -3)
            {
                break;
            }
        }
        // A result of 2 stands only if both corners had the same stored height.
        if (ret == 2 && ptHig[0] != ptHig[1])
        {
            ret = -1;
        }
        if (ret > 0 && mode == 0)
        {
            // The landing is jmpStep cells ahead of the object position and is stored in slot
            // (plyIdx + 1) * 2. For plyIdx 0, that is entries 2 and 3.
            app.ply_act_mov_pos[(app.plyIdx + 1) * 2] = muki_pos_get(app
                , 0, app.gchr_object_x[app.plyIdx], vec, 60 * jmpStep);
            app.ply_act_mov_pos[(app.plyIdx + 1) * 2 + 1] = muki_pos_get(
                app, 1, app.gchr_object_y[app.plyIdx], vec, 60 * jmpStep);
        }
        return ret;
    }
    /// <summary>
    /// Runs the throw test toward the player. On success, the position it leaves in throw_chk_pos
    /// is copied into ply_act_mov_pos: characters 0 and 1 use slot (num + 1) * 2, so num 1 writes
    /// entries 4 and 5, and all others write entries 0 and 1.
    /// </summary>
    private int chr_throw_chk(GameLib app, int num, int masu, int ofsy)
    {
        int ret = chr_throw_chk_sub(app, num, masu, ofsy, app.plyIdx);
        if (ret == 1)
        {
            if (num < 2)
            {
                app.ply_act_mov_pos[(num + 1) * 2] = app.throw_chk_pos[0];
                app.ply_act_mov_pos[(num + 1) * 2 + 1] = app.throw_chk_pos[1
                ];
            }
            else
            {
                app.ply_act_mov_pos[0] = app.throw_chk_pos[0];
                app.ply_act_mov_pos[1] = app.throw_chk_pos[1];
            }
        }
        return ret;
    }
}
