/*
 * Decides how characters move and act on a map of 60-pixel tiles. land_hit_chk tests four corners
 * of a character's box against map attributes, and squ_hit_chk tests that box for overlap with
 * other live, on-screen characters. presence_chk and chr_nuru_move_chk combine the two to judge a
 * step ahead or a sequence of probe points taken from nuru_chk_tbl. ply_act_init and ply_act_chk
 * share state on app: bits 2, 4, 8, 0x20 and 0x1000 of scr_hensu[1394], plus ply_act_flg,
 * ply_act_num and the ply_act_mov_pos slot pairs. Actions 2 and 3 set bits 4 and 8 in
 * ply_act_init, and those bits later send ply_act_chk into its chr_throw_chk branch.
 */
using UnityEngine;


public partial class gameSystem
{
    /// <summary>
    /// Returns 0 when the move is refused, 1 when a probe group in nuru_chk_tbl[vec] finishes in a
    /// passable state, and 2 when a probe meets a type-1 character with image 1 that char_atr_chk
    /// accepts. It leaves the last snapped probe point in app.nuru_xw/nuru_yw and that entry's
    /// direction value in app.nuru_vec for the caller.
    /// </summary>
    private int chr_nuru_move_chk(GameLib app, int num, int vec, int speed) { 
        int x = 0;
	    int y = 0;
        int result = 0;
        // Only a type-0 character with no pending next position, no move-end flag and no active
        // warp walk is probed; any other state returns 0 at once.
        if ((app.ply_next_pos_x != -1) || (app.gchr_char_type[num] != 0) || ((app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) != 0) || (app.worpWalkOld > 0)) {
            return 0;
        }
        if (app.gchr_char_type[num] == 0) {
            // A fall state of 2 or more, or bit 128 of scr_hensu[1394], also refuses the move.
            if ((app.ply_fal_flg >= 2) || ((app.scr_hensu[1394] & 128) != 0)) {
                return 0;
            }
        }
        if ((app.gchr_flg[num] & 262144) != 0) {
            return 0;
        }
        int wptr1 = 0;
        app.nuru_vec = 0;
        int squ_no = 0;
        // A speed above KEY_DIR_3 starts the scan at entry 0; otherwise it starts at entry 2.
        if (speed > KEY_DIR_3) {
            wptr1 = 0;
        } else {
            wptr1 = 2;
        }
        while (true) {
            if (squ_no == 0) {
                // Snaps the probe to a 15-pixel grid by truncating division: gchr_x 100 with table
                // offset 7 gives 107 / 15 = 7, so nuru_xw becomes 105.
                app.nuru_xw = (short)(((app.gchr_x[num] + nuru_chk_tbl[vec][wptr1][0]) / 15) * 15);
                x = app.nuru_xw;
                app.nuru_yw = (short)(((app.gchr_y[num] + nuru_chk_tbl[vec][wptr1][1]) / 15) * 15);
                y = app.nuru_yw;
                app.nuru_vec = nuru_chk_tbl[vec][wptr1][2];
                // Only the entry at index 0 just records a probe point; every later entry runs the
                // land and character checks.
                if (wptr1 > 0) {
                    // For move directions 0 to 3 the tested point comes from muki_pos_get with
                    // step 15; other directions test the snapped point itself.
                    if (app.gchr_move_muki[num] <= 3) {
                        x = muki_pos_get(app, 0, app.nuru_xw, app.gchr_move_muki[num], 15);
                        y = muki_pos_get(app, 1, app.nuru_yw, app.gchr_move_muki[num], 15);
                    }
                    if (land_hit_chk(app, num, x, y) != 0) {
                        // Mode 0 returns the first overlapping character or -1. A -1 survives only
                        // if gctrl_ex_worp_hit_chk reports a hit, and squ_no then stays -1 for the
                        // marker handling below.
                        squ_no = squ_hit_chk(app, num, x, y, 0);
                        if ((squ_no == -1) && (gctrl_ex_worp_hit_chk(app, num, (short)x, (short)y) == 0)) {
                            return 0;
                        }
                        if (squ_no >= 0) {
                            // A type-4 blocker or a set scr_flg[KEY_DIR_3] ends the probe with 0.
                            // A blocker whose image number is 1 ends it with 2 or 0, and any other
                            // blocker counts as no hit.
                            if ((app.gchr_char_type[squ_no] == 4) || (app.scr_flg[KEY_DIR_3] != 0)) {
                                return 0;
                            }
                            int wk = app.gchr_image_num[squ_no];
                            if (wk == 1) {
                                if ((app.gchr_char_type[num] == 0) && (app.gchr_char_type[squ_no] == 1) && char_atr_chk(app, app.plyIdx, app.nuru_vec, squ_no)) {
                                    return 2;
                                }
                                return 0;
                            }
                            squ_no = 0;
                        }
                    }
                }
            }
            // Probe entries are split into groups by marker entries whose first value is -1. A
            // second value of -2 closes a group that needs a final mov_hit_chk, -1 ends the table,
            // and any other value closes a plain group.
            wptr1++;
            if (nuru_chk_tbl[vec][wptr1][0] == -1) {
                if (nuru_chk_tbl[vec][wptr1][1] == -2) {
                    if (squ_no == 0) {
                        // Uses only the low two bits of vec as the direction. A result below 0, at
                        // or above atrWlk[1], or with bit 0x2000 set fails the group, so the scan
                        // steps past the marker to the next group's first entry; otherwise the
                        // result is 1.
                        squ_no = mov_hit_chk(app, num, app.nuru_xw, app.nuru_yw, (sbyte)(vec & 3), 0);
                    }
                    if ((squ_no < 0) || ( squ_no >= app.atrWlk[1]) || ((squ_no & 0x2000) != 0)) {
                        wptr1++;
                        squ_no = 0;
                    } else {
                        result = 1;
                        break;
                    }
                } else {
                    // In a plain group a negative squ_no, the warp case above, means success;
                    // reaching the end marker without one leaves the result at 0.
                    if (squ_no < 0) {
                        result = 1;
                        break;
                    }
                    if (nuru_chk_tbl[vec][wptr1][1] == -1) {
                        break;
                    }
                    // Steps past the marker and clears squ_no so the next group's first entry is
                    // probed from scratch.
                    wptr1++;
                    squ_no = 0;
                }
            }
        }
        return result;
    }


    /// <summary>
    /// Tests the box of character num placed at (x, y) against other characters, scanned from the
    /// highest index down. It skips num, ply_act_num, ply_sub_num, and any off-screen, dead or
    /// flag-32 character; mode 0 also skips types 2 and 9.
    /// </summary>
    private int squ_hit_chk(GameLib app, int num, int x, int y, int mod) {
        int xw = 0;
        int yw = 0;
        int xw2 = 0;
        int yw2 = 0;
        int num2 = 0;
        int x2 = 0;
        int y2 = 0;
        int xw3 = 0;
        int yw3 = 0;
        int i = -1;
        // The box is shrunk by one pixel on each side: size 60 at x = 120 spans 121..178.
        xw2 = (x + (app.gchr_atr_size_x[num] - 2));
        yw2 = (y + (app.gchr_atr_size_y[num] - 2));
        x++;
        y++;
        int tenji_siz = 0;
        if (num == app.plyIdx) {
            if ((app.scr_hensu[1394] & 12) != 0) {
                tenji_siz = 1;
            }
        }
        app.squ_hit_cnt = 0;
        // Outside mode 2 the loop breaks at the first overlap and returns that index; with no
        // overlap num2 ends at -1, which callers read as free.
        for (num2 = app.eveChrCnt - 1; num2 >= 0; num2--) {
            if ((num2 == num) || (num2 == app.ply_act_num) || (num2 == app.ply_sub_num)) {
                continue;
            }
            x2 = xw2;
            y2 = yw2;
            if (!chk_scr_area(app, num2, app.gchr_x[num2], app.gchr_y[num2], 0, 0)) {
                continue;
            }
            if (!gchr_chk_life(app, num2)) {
                continue;
            }
            if ((app.gchr_flg[num2] & 32) != 0) {
                continue;
            }
            if ((mod == 0) && ((app.gchr_char_type[num2] == 2) || (app.gchr_char_type[num2] == 9))) {
                continue;
            }
            // Types 2 and 9 use a fixed 60x60 box instead of their attribute size.
            if ((app.gchr_char_type[num2] != 2) && (app.gchr_char_type[num2] != 9)) {
                xw = app.gchr_x[num2];
                yw = app.gchr_y[num2];
                xw3 = (app.gchr_x[num2] + (app.gchr_atr_size_x[num2] - 1));
                yw3 = (app.gchr_y[num2] + (app.gchr_atr_size_y[num2] - 1));
            } else {
                xw = app.gchr_x[num2];
                yw = app.gchr_y[num2];
                xw3 = (app.gchr_x[num2] + 59);
                yw3 = (app.gchr_y[num2] + 59);
            }
            // Edges are inclusive, so boxes sharing one pixel column overlap.
            if ((x <= xw3) && (xw <= x2) && (y <= yw3) && (yw <= y2)) {
                // Mode 2 counts every overlap into app.squ_hit_cnt and returns the first one
                // found, the highest index, or -1 with a count of 0.
                if (mod == 2) {
                    if (app.squ_hit_cnt == 0) {
                        i = num2;
                    }
                    app.squ_hit_cnt++;
                } else {
                    break;
                }
            }
        }
        if (mod == 2) {
            num2 = i;
        }
        return num2;
    }


    /// <summary>
    /// Returns 1 when all four check points of character num placed at (x, y) are passable, else 0.
    /// move_point_tbl2[muki] orders the corners: 0 is top-left, 1 adds width-1, 2 adds height-1 and
    /// 3 adds both. Each corner is also taken at the character's current position for comparison.
    /// </summary>
    private int land_hit_chk(GameLib app, int num, int x, int y) {
        int xw  = 0;
        int yw = 0;
        int xw2 = 0;
        int yw2 = 0;
        int muki = 0;
        int hei = 0;
        int hse = 0; 
        int wide = 0;
        int high = 0;
        int tmp = 0;
        int htmp = 0;
        int hit_tmp = 0;
        int hit = 0;
        int hitw = 0;
        int i = 0;
        int j = 0;
        int k = 0;
        int stair_flg = 0;
        wide = app.gchr_atr_size_x[num] - 1;
        high = app.gchr_atr_size_y[num] - 1;
        muki = app.gchr_muki[num] & 3;
        for (i = 0; i < 4; i++) {
            xw = x;
            yw = y;
            xw2 = app.gchr_x[num];
            yw2 = app.gchr_y[num];
            if (move_point_tbl2[muki][i] == 1) {
                xw += wide;
                xw2 += wide;
            }
            else if (move_point_tbl2[muki][i] == 2) {
                yw += high;
                yw2 += high;
            }
            else if (move_point_tbl2[muki][i] == 3) {
                xw += wide;
                yw += high;
                xw2 += wide;
                yw2 += high;
            }
            // A tile index is pixel / 60, so a corner at x 179 lies in tile column 2. Negative
            // coordinates or tiles off the map block at once.
            hit_tmp = xw / 60;
            htmp = yw / 60;
            if ((xw < 0) || (yw < 0) || (map_over_chk(app, num, hit_tmp, htmp))) {
                hit = app.atrWlk[1];
                break;
            }
            hit = map_hit_get(app, num, hit_tmp, htmp);
            hse = app.map_dat_height[hit_tmp][htmp] & 15;
            hitw = map_hit_get(app, num, xw2 / 60, yw2 / 60);
            // When both the current and the target tile are at or above atrWlk[23], the move is
            // blocked unless the target's low-nibble height equals the character's stored height
            // for that corner.
            if ((hitw >= app.atrWlk[23]) && (hit >= app.atrWlk[23]) && (hse != app.gchr_height[num][move_point_tbl2[muki][i]])) {
                hit = app.atrWlk[1];
                break;
            }
            // Attributes above atrWlk[22] on tiles with height below 15 get a finer shape test,
            // chosen by range: up to atrWlk[11], up to [15], or up to [19]. A negative result
            // makes the corner passable by setting hit to 0.
            if ((hit > app.atrWlk[22]) && (hse < 15)) {
                if (hit <= app.atrWlk[11]) {
                    if (hedge_hit_chk(app, hit, move_point_tbl2[muki][i], xw2, yw2, xw, yw, xw / 60, yw / 60) < 0) {
                        hit = 0;
                    }
                } else if (hit <= app.atrWlk[15]) {
                    if (L_hit_chk(app, hit, move_point_tbl2[muki][i], xw2, yw2, xw, yw, hit_tmp, htmp) < 0) {
                        hit = 0;
                    }
                } else if (hit <= app.atrWlk[19]) {
                    if (blk_hit_chk(app, hit, move_point_tbl2[muki][i], x, y, wide, high, hit_tmp, htmp) < 0) { 
                        hit = 0;
                    }
                }
            } else {
                // Height 15 with an attribute in [atrWlkStiStart, atrWlk[23]) sets stair_flg,
                // which fails the whole check even when all four corners pass.
                if ((hse >= 15) && (hit >= app.atrWlkStiStart) && (hit < app.atrWlk[23])) {
                    stair_flg = 1;
                }
            }
            // Any attribute still at or above atrWlk[1] blocks and stops the scan with i below 4.
            if (hit >= app.atrWlk[1]) {
                break;
            }
        }
        if (i == 4) {
            if (stair_flg != 0) {
                return 0;
            } 
            return 1;
        }
        return 0;
    }


    /// <summary>
    /// Returns 1 when the position muki_pos_get gives for a 60-pixel step in gchr_muki is passable
    /// land and squ_hit_chk in mode 0 finds nobody there.
    /// </summary>
    private int presence_chk(GameLib APP, int num) {
        int xw = 0;
	    int yw = 0;
        xw = muki_pos_get(APP, 0, APP.gchr_x[num], APP.gchr_muki[num], 60);
	    yw = muki_pos_get(APP, 1, APP.gchr_y[num], APP.gchr_muki[num], 60);
        if (land_hit_chk(APP, num, xw, yw) != 0) {
            if (squ_hit_chk(APP, num, xw, yw, 0) < 0) {
                return 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Clamps pos to -spd..spd and keeps its sign: pos -25 with spd 10 gives -10, and pos 7 gives
    /// 7.
    /// </summary>
    private int ply_mov_add_get(GameLib app, int pos, int spd) {
        int ret;
        int tmp;
        ret = pos;
        tmp = ret;
        if (ret < 0){
            ret *= -1;
        }
        if (ret > spd){
            ret = spd;
        }
        if (tmp < 0){
            ret *= -1;
        }
        return ret;
    }

    /// <summary>
    /// Acts only for characters with flag bit 1. It saves HP into scr_hensu[1412 + type] for types
    /// 0 and 1, read from scr_hensu[269 + pidx]. For the sub character, while bit 2 of
    /// scr_hensu[1394] is set, it stores the gchr position into the same 1408/1410 slots that
    /// ply_act_init case 8 fills.
    /// </summary>
    private void ply_status_set(GameLib APP, int pidx, int mode){
        int chr_type;
        chr_type = APP.scr_hensu[269 + pidx];
        if ((APP.gchr_flg[pidx] & 1) != 0){
            if ((chr_type >= 0) && (chr_type < 2)){
                APP.scr_hensu[1412 + chr_type] = APP.gchr_hp[pidx];
            }
            if ((pidx == APP.ply_sub_num) && ((APP.scr_hensu[1394] & 2) != 0)){
                APP.scr_hensu[1408 + pidx] = APP.gchr_x[pidx];
                APP.scr_hensu[1410 + pidx] = APP.gchr_y[pidx];
                APP.ply_sub_mov_flg = 0;
            }
        }
    }

    private int gchr_shadow_disp(GameLib app, int num, int ChrX, int ChrY){
        return 1;
    }
    
    private void ply_buf_update(GameLib app){
    }
    
    private void ply_buf_chg(GameLib app, int x, int y, int mod){
    }

    /// <summary>
    /// Returns -1 for no action, 2 or 3 for a proximity action, 4 when that action comes while the
    /// player faces 1, 5 when a throw target is found and 100 when none is. The first branch runs
    /// only while bits 4 and 8 are clear and ply_fal_flg is not 2, and then only when plyIdx is 0.
    /// </summary>
    private int ply_act_chk(GameLib app, int num){
        int decele;
        int kyori;
        int ret = -1;
        if (num < 2){
            decele = (num + 1) * 2;
        }else{
            decele = 0;
        }
        if (((app.scr_hensu[1394] & 12) == 0) && (app.ply_fal_flg != 2)) {
            if (app.plyIdx == 0){
                if (num == 1){
                    int deg4;
                    int mukix;
                    deg4 = sub_deg_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[num], app.gchr_y[num]);
                    // Turns the angle into four facings via eighths: deg4 100 gives 100 / 45 = 2,
                    // plus 1 is 3, halved to 1; deg4 350 gives 7 + 1 = 8, masked to 0.
                    mukix = (((deg4 / 45) + 1) & 7) / 2;
                    // Needs both chr_dis_get within 68 and a horizontal centre gap under 60
                    // pixels. It then clears bit 2 and turns the player's three facing fields
                    // toward num.
                    if (chr_dis_get(app, app.plyIdx, num, 1) <= 68) {
                        kyori = (app.gchr_x[app.plyIdx] + 30) - (app.gchr_x[num] + 30);
                        if (kyori < 0) {
                            kyori *= -1;
                        }
                        if (kyori < 60) {
                            app.scr_hensu[1394] &= ~2;
                            ret = 2;
                            app.gchr_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] = app.ply_fmov_muki[app.plyIdx] = (sbyte)mukix;
                        }
                    }
                }else{
                    if (app.gchr_char_type[num] != 0) {
                        ret = 3;
                    }
                }
                // Runs after the facing may have just been set to mukix, so turning toward num can
                // itself give 4.
                if (app.gchr_muki[app.plyIdx] == 1) {
                    if ((ret == 2) || (ret == 3)) {
                        ret = 4;
                    }
                }
            }
        }else{
            // Tries chr_throw_chk with the weight-based distance from ply_act_kyori_tbl. Indexes 2
            // and up retry that distance with offset -15, and the sub or bomb character retries
            // with distance 0. Success clears bits 4, 8 and 1024.
            if ((app.scr_hensu[1394] & 12) != 0) {
                ply_status_init(app);
                ret = chr_throw_chk(app, app.ply_act_num, ply_act_kyori_tbl[app.gchr_weight[app.ply_act_num] % 10], 0);
                if (ret <= 0){
                    if (app.ply_act_num >= 2){
                        ret = chr_throw_chk(app, app.ply_act_num, ply_act_kyori_tbl[app.gchr_weight[app.ply_act_num] % 10], -15);
                    }
                    if (ret <= 0){
                        if ((app.ply_act_num == app.ply_sub_num) || ((app.bomb_chr_idx != -1) && (app.ply_act_num == app.bomb_chr_idx))){
                            ret = chr_throw_chk(app, app.ply_act_num, 0, 0);
                        }
                    }
                }
                if (ret > 0) {
                    ret = 5;
                    app.scr_hensu[1394] &= ~(4 | 8 | 1024);
                } else {
                    ret = 100;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Starts action act for character num, and every call, early returns included, adds 4 to
    /// syswindow_key_on_wait. decele picks the slot pair in ply_act_mov_pos and ply_act_mov_sub:
    /// num 0 uses 2 and 3, num 1 uses 4 and 5, and higher indexes share 0 and 1.
    /// </summary>
    private void ply_act_init(GameLib app, int num, int act){
        shared_data.syswindow_key_on_wait += 4;
        short deg;
        int set;
        int ofs;
        int dis;
        int muki;
        int decele;
        int tmp1;
        int tmp2;
        if (num < 2){
            // Action 10 is ignored for the sub character while bit 4 is set, and a player index
            // with 0 HP starts nothing.
            if ((act == 10) && (num == app.ply_sub_num) && ((app.scr_hensu[1394] & 4) != 0)){
                return;
            }
            decele = (num + 1) * 2;
            if ((num == app.plyIdx) && (app.gchr_hp[num] == 0)){
                return;
            }
        }else{
            decele = 0;
        }
        app.ply_act_time_out = 0;
        switch (act){
            case 4:
                app.ply_act_flg = act;
                app.ply_act_num = num;
                app.gchr_flg[num] |= 64;
                // The target y is the player's object y minus a quarter of num's height, so a
                // height of 60 gives 15 pixels up.
                app.ply_act_mov_pos[decele + 1] = (short)(app.gchr_object_y[app.plyIdx] - (app.gchr_atr_size_y[num] / 4));
                break;
            case 2:
                // Actions 2 and 3 start only while neither bit 4 nor bit 8 is set, and each sets
                // its own bit.
                if ((app.scr_hensu[1394] & 12) == 0){
                    app.ply_act_flg = act;
                    app.ply_act_num = num;
                    app.scr_hensu[1394] |= 4;
                    // Aims speed 320 from num's bottom centre to the player's horizontal centre, 8
                    // pixels below its object y. It also saves the player and sub facings into
                    // ply_fmov_muki.
                    tmp1 = app.gchr_object_x[num] + (app.gchr_atr_size_x[num] / 2);
                    tmp2 = app.gchr_object_y[num] + (app.gchr_atr_size_y[num] - 1);
                    app.ply_act_mov_pos[decele] = (short)(app.gchr_object_x[app.plyIdx] + (app.gchr_atr_size_x[app.plyIdx] / 2));
                    app.ply_act_mov_pos[decele + 1] = (short)(app.gchr_object_y[app.plyIdx] + 8);
                    deg = sub_deg_get(app, tmp1, tmp2, app.ply_act_mov_pos[decele], app.ply_act_mov_pos[decele + 1]);
                    chr_spd_set(app, num, deg, 10 * 32);
                    app.ply_fmov_muki[app.plyIdx] = app.gchr_muki[app.plyIdx];
                    app.ply_fmov_muki[app.ply_sub_num] = app.gchr_muki[app.ply_sub_num];
                }
                break;
            case 3:
                if ((app.scr_hensu[1394] & 12) == 0){
                    app.ply_act_flg = act;
                    app.ply_act_num = num;
                    app.scr_hensu[1394] |= 8;
                    tmp1 = app.gchr_object_x[num] + (app.gchr_atr_size_x[num] / 2);
                    tmp2 = app.gchr_object_y[num] + (app.gchr_atr_size_y[num] - 1);
                    app.ply_act_mov_pos[decele] = (short)(app.gchr_object_x[app.plyIdx] + (app.gchr_atr_size_x[app.plyIdx] / 2));
                    app.ply_act_mov_pos[decele + 1] = (short)(app.gchr_object_y[app.plyIdx] + 8);
                    deg = sub_deg_get(app, tmp1, tmp2, app.ply_act_mov_pos[decele], app.ply_act_mov_pos[decele + 1]);
                    chr_spd_set(app, num, deg, 10 * 32);
                    app.ply_fmov_muki[app.plyIdx] = app.gchr_muki[app.plyIdx];
                    app.ply_fmov_muki[app.ply_sub_num] = app.gchr_muki[app.ply_sub_num];
                }
                break;
            case 5:
            case 10:
                // Raises the key wait to at least 22 after the +4 above, then requests sound 32.
                if (shared_data.syswindow_key_on_wait < 22) {
                    shared_data.syswindow_key_on_wait = 22;
                }
                snd_req_sub(app, 32, 1);
                muki = app.gchr_muki[app.plyIdx];
                app.throw_ofs = 0;
                // Odd facings (1 and 3) give flag 6 with a target above the player; even facings
                // give flag 7 with a horizontal move spread over ply_act_ach_max steps.
                if ((muki & 1) == 1) {
                    app.ply_act_flg = 6;
                    if (muki == 1) {
                        if (act == 10) {
                            app.ply_act_mov_sub[decele + 1] = (short)((app.gchr_y[app.plyIdx] - 60) - 30);
                            app.ply_act_mov_sub[decele] = app.gchr_x[app.plyIdx];
                            app.gchr_spd_y[num] = -10;
                        } else if (num == app.ply_sub_num) {
                            // For the sub character, the gap between its stored slot pair and the
                            // player sets the height: more than 8 pixels on either axis targets
                            // 135 above at speed -10, otherwise 15 above at -5.
                            dis = app.ply_act_mov_pos[(num + 1) * 2] - app.gchr_x[app.plyIdx];
                            ofs = app.ply_act_mov_pos[((num + 1) * 2) + 1] - app.gchr_y[app.plyIdx];
                            if (dis < 0) {
                                dis *= -1;
                            }
                            if (ofs < 0) {
                                ofs *= -1;
                            }
                            if ((dis > 8) || (ofs > 8)) {
                                app.ply_act_mov_sub[decele + 1] = (short)((app.gchr_y[app.plyIdx] - 120) - 15);
                                app.ply_act_mov_sub[decele] = app.gchr_x[app.plyIdx];
                                app.gchr_spd_y[num] = -10;
                            }else{
                                app.ply_act_mov_sub[decele] = app.gchr_x[app.plyIdx];
                                app.ply_act_mov_sub[decele + 1] = (short)(app.gchr_y[app.plyIdx] - 15);
                                app.gchr_spd_y[num] = -5;
                            }
                        } else {
                            app.ply_act_mov_sub[decele + 1] = (short)((app.gchr_y[app.plyIdx] - 120) - 15);
                            app.ply_act_mov_sub[decele] = app.gchr_x[app.plyIdx];
                            app.gchr_spd_y[num] = -10;
                        }
                    }else if (muki == 3) {
                        app.ply_act_mov_sub[decele] = app.gchr_x[app.plyIdx];
                        app.ply_act_mov_sub[decele + 1] = (short)(app.gchr_y[app.plyIdx] - 15);
                        app.gchr_spd_y[num] = -5;
                    }
                }else{
                    app.throw_ofs = app.gchr_y[app.plyIdx] - app.gchr_y[num];
                    app.ply_act_flg = 7;
                    app.ply_act_ach_cnt = 0;
                    if (num == app.plyIdx) {
                        app.ply_act_ach_max = 4;
                    } else {
                        ofs = app.gchr_x[num] - app.ply_act_mov_pos[decele];
                        if (ofs < 0) {
                            ofs *= -1;
                        }
                        // The horizontal tile distance sets the step count: 200 pixels gives 200 /
                        // 60 = 3, so 6 steps. Under 3 tiles gives 5 steps, and 4 or more gives 7.
                        ofs /= 60;
                        app.ply_act_ach_max = 5;
                        if (ofs >= 4) {
                            app.ply_act_ach_max = 7;
                        } else if (ofs >= 3) {
                            app.ply_act_ach_max = 6;
                        }
                    }
                    // Integer division truncates toward zero, so a gap of -100 over 6 steps gives
                    // -16 per step.
                    app.gchr_spd_x[num] = (short)((app.ply_act_mov_pos[decele] - app.gchr_object_x[app.plyIdx]) / app.ply_act_ach_max);
                }
                break;
            case 9:
                app.ply_act_flg = act;
                break;
            case 8:
                set = app.scr_hensu[269 + app.ply_sub_num];
                app.scr_hensu[1394] |= 2;
                // Shifts the low six bits of scr_hensu[299] left by two and ORs in scr_hensu[300]:
                // 5 and 3 give 23. The sub character's slot gets the same value.
                app.scr_hensu[1424 + app.plyIdx] = (short)(((app.scr_hensu[299] & 63) << 2) | app.scr_hensu[300]);
                app.scr_hensu[1424 + app.ply_sub_num] = app.scr_hensu[1424 + app.plyIdx];
                if ((set >= 0) && (set < 2)){
                    app.scr_hensu[1412 + set] = app.gchr_hp[app.ply_sub_num];
                }
                app.scr_hensu[1408 + app.ply_sub_num] = app.gchr_object_x[app.ply_sub_num];
                app.scr_hensu[1410 + app.ply_sub_num] = app.gchr_object_y[app.ply_sub_num];
                break;
            default:
                if ((act >= 11) && (act <= 13)){
                    // Events 11 to 13 restart only when num or the action differs from the current
                    // one.
                    if ((num != app.ply_act_num) || (app.ply_act_flg != act)){
                        shared_data.sys_key_req_wait = 15;
                        // Reads ply_act_flg before it is overwritten below. While action 11 runs,
                        // any index under 2 skips sound 14, and a different one sets bit 0x1000
                        // and takes its own fall position, which also replaces chr_eve_pos.
                        if ((num < 2) && (app.ply_act_flg == 11)){ 
				            if (num != app.ply_act_num){
					            app.scr_hensu[1394] |= 0x1000;
				            }
                        }else{
                            snd_req_sub(app, 14, 1);
                        }
                        app.ply_act_mov_pos[decele] = app.chr_eve_pos_x;
                        app.ply_act_mov_pos[decele + 1] = app.chr_eve_pos_y;
                        if ((num < 2) && (app.ply_act_flg == 11) && (num != app.ply_act_num)) {
				            app.chr_eve_pos_x = app.ply_act_mov_pos[decele] = (short)app.chr_eve_pos_fall_x[num];
				            app.chr_eve_pos_y = app.ply_act_mov_pos[decele + 1] = (short)app.chr_eve_pos_fall_y[num];
                        }
                        app.ply_act_flg = act;
                        // Aims speed 480 at the event position and resets the zoom, fall-line and
                        // inhala_dis values for the new action.
                        deg = sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.chr_eve_pos_x, app.chr_eve_pos_y);
                        chr_spd_set(app, num, deg, 480);
                        app.draw_chr_zoom = 100;
                        app.draw_chr_zoom_fall[0] = app.draw_chr_zoom_fall[1] = 100;
                        app.draw_fall_line = 0;
                        app.draw_fall_line_fall[0] = app.draw_fall_line_fall[1] = 0;
                        app.chr_eve_fal_siz = -1;
                        app.inhala_dis = 100;
                        // If bit 0x1000 is clear, whether it was set here or earlier,
                        // old_ply_act_num keeps the previous index only when bit 8 is set, before
                        // ply_act_num is replaced. If the bit is set, a non-player takes
                        // ply_act_num and the player only sets bit 0x20.
                        if ((app.scr_hensu[1394] & 0x1000) == 0){
                            app.old_ply_act_num = ((app.scr_hensu[1394] & 8) != 0) ? app.ply_act_num : (sbyte)(-1);
                            app.ply_act_num = num;
                            app.scr_hensu[1394] |= 0x20;
                        }else{
                            if (num != app.plyIdx){
                                app.ply_act_num = num;
                            }else{
                                app.scr_hensu[1394] |= 0x20;
                            }
                        }
                    }
                }
                break;
        }
    }
}
