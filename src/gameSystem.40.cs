using System.Text;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Draws the speaker name box and name above the message window, unless name_win_cod is 99. It
    /// draws only when no blocking effect is active: efe_draw_flg is zero, mov_next_flg is set, or
    /// its low 7 bits are none of 1, 2 or 3. The effect request count must also not exceed
    /// tefe_lock_cnt, unless gamPha equals KEY_DIR_MAX. The font is switched to KEY_DIR_16 for the
    /// name and set back to KEY_DIR_10 afterwards.
    /// </summary>
    private void scr_name_draw(GameLib app) {
        int text_x;
        int text_y;
        int win_x;
        int win_y;
        
        win_x = 0 - this.screen_ofx;
        win_y = 451 + this.screen_ofy - KEY_DIR_9;
        if(app.name_win_cod != 99)
        {
            if(app.efe_draw_flg == 0 || app.mov_next_flg == true || ((app.efe_draw_flg & 127) != 2 && (app.efe_draw_flg & 127) != 3 && (app.efe_draw_flg & 127) != 1))
            {
                if(this.shared_data.effect_req_cnt <= app.tefe_lock_cnt || app.gamPha == KEY_DIR_MAX)
                {
                    this.name_window_draw(app, win_x, win_y, 0, 0);
                    this.setFont(0, KEY_DIR_16);
                    text_x = win_x + KEY_DIR_0;
                    text_y = win_y + 5 + 2;
                    // chr_name_col has per-speaker colours for indices 0 to 9, and slot 10 is the
                    // shared colour for every higher index.
                    if(app.name_win_idx < 10)
                    {
                        this.__setColor(app, this.chr_name_col[(int)app.name_win_idx]);
                    }
                    else
                    {
                        this.__setColor(app, this.chr_name_col[10]);
                    }
                    this.setHutiColor(app, 0);
                    this.drawString_sub(app, this.get_chr_name(app, app.name_win_idx), text_x, text_y, 0);
                    this.setFont(0, KEY_DIR_10);
                }
            }
        }
    }

    /// <summary>
    /// Draws the message window text, typed out a character at a time, and the row of choices while
    /// waiting on a selection (scr_msg_wait 2). The choices are either plates that register touch
    /// regions or shop icon buttons. It also draws an optional shop header line, the voice icon and
    /// the page arrow, then calls mes_chr_make_chk. The base position depends on the wait mode, a
    /// user-set position (scr_msg_user_x &gt;= 0) or the treasure-box layout, checked in that
    /// order.
    /// </summary>
    private void scr_msg_draw(GameLib app) {
        int draw_cnt;
        int put_len;
        int line_ofs = 0;
        int arrow_ofs = 0;
        int msg_ofx = KEY_DIR_28;
        int msg_ofy = KEY_DIR_ALL;
        int line_pitch;
        int font_ofs;
        int row;
        int col_par;
        int tbl_idx;
        int done_len;
        
        this.setFont(0, KEY_DIR_14);
        // Raised layout: the text moves up by 10 when uin_cnt_max is 2, otherwise by KEY_DIR_8.
        if(app.scr_msg_up_flg != 0)
        {
            if(app.uin_cnt_max == 2)
            {
                msg_ofy -= 10;
            }
            else
            {
                msg_ofy -= KEY_DIR_8;
            }
        }
        int msg_x = 0 + msg_ofx;
        int msg_y = 451 + this.screen_ofy - KEY_DIR_18 + msg_ofy + line_ofs;
        line_pitch = KEY_DIR_SHARP;
        font_ofs = 0;
        if(app.scr_msg_wait == 2)
        {
            if(app.scr_msg_shop_msg_flg == 0)
            {
                if(app.yad_plate_flg == 0 || app.yad_plate_flg == 2)
                {
                    // uin_cnt_copy / 2 is the number of choice rows, so 4 or 5 gives two rows,
                    // spaced 74 apart.
                    if(app.uin_cnt_copy / 2 == 2)
                    {
                        msg_y = 451 + this.screen_ofy + KEY_DIR_20 + 4 + line_ofs;
                        line_pitch = 74;
                    } else
                    {
                        msg_y = 451 + this.screen_ofy + 5 + 4 + line_ofs;
                        line_pitch = USER_KEY_BUTTON_MAX;
                    }
                }
            }
        }
        else if (app.scr_msg_user_x >= 0)
        {
            msg_x = 0 + app.scr_msg_user_x;
            msg_y = 451 + this.screen_ofy + app.scr_msg_user_y;
        }
        else if(app.scr_tbox_msg_flg != 0)
        {
            if(app.scr_msg_line == 1)
            {
                msg_y = 248;
            } else
            {
                msg_y = 226;
            }
            this.setFont(0, KEY_DIR_10);
        }
        // These two shifts apply after every layout branch above, including the user-position and
        // treasure-box cases.
        msg_x -= 8;
        msg_y += KEY_DIR_0;
        if(app.scr_msg_wait == 2 && app.uin_posi[app.sel_idx][2] != 0)
        {
            int plate_w_src = 157284;
            int plate_h_src = 28835;
            // Fixed-point scale by 100/65535, with 58982 added before dividing so most fractions
            // round up: (157284*100+58982)/65535 gives 240, and the height line gives 44.
            int plate_w = (plate_w_src * 100 + 58982) / 65535;
            int plate_h = (plate_h_src * 100 + 58982) / 65535;
            // Icon codes per choice row. The row is chosen from scr_hensu[303]: 2 picks row 1, 4
            // picks row 2, 3 picks row 3, and any other value picks row 0.
            int[][] icon_tbl = new int[][]
            {
                new int[] { 71, 72, 74 },
                new int[] { -1, -1, 74 },
                new int[] { 73, 74 },
                new int[] { 126, 74 }
            };
            if(app.scr_msg_shop_msg_flg != 0)
            {
                // Shop mode dims the whole screen first, then draws the currency header unless
                // scr_hensu[303] is 2. Value 3 shows coins from scr_hensu[255], and any other
                // value shows gold read through sint_get at 308.
                this.fillRectGradationRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, 451 + this.screen_ofy + this.screen_ofy, 127, 0, 70, 70, 0);
                if(app.scr_hensu[303] != 2)
                {
                    this.draw_ptn(app, 295, 420 + this.screen_ofx, 0 - this.screen_ofy);
                    this.setFont(0, KEY_DIR_10);
                    this.__setColor(app, 16777215);
                    if(app.scr_hensu[303] == 3)
                    {
                        if(japan)
                        {
                            this._drawString("コイン所持数", 670 + this.screen_ofx, 10);
                            this.draw_kazu_str(app, app.scr_hensu[255], 1, 940 + this.screen_ofx, 0 - this.screen_ofy + 10);
                        }
                        else
                        {
                            this._drawString("Current Coins", 670 + this.screen_ofx, 10);
                            this.draw_kazu_str(app, app.scr_hensu[255], 1, 940 + this.screen_ofx, 0 - this.screen_ofy + 10);
                        }
                    }
                    else
                    {
                        this._drawString("GOLD", 876 + this.screen_ofx, 0 - this.screen_ofy + 10);
                        this.draw_kazu_str(app, this.sint_get(app, app.scr_hensu, 308), 1, 856 + this.screen_ofx, 0 - this.screen_ofy + 10);
                    }
                    this.setFont(0, KEY_DIR_22);
                }
            }
            row = 0;
            while(row < app.uin_cnt_copy / 2)
            {
                // row_y uses font_ofs as left by the previous pass, so the first row uses the 0
                // set before the loop and later rows use the offset computed in the prior
                // iteration.
                int row_y = msg_y + row * (line_pitch + font_ofs);
                font_ofs = 0;
                if(this.font_size != KEY_DIR_22)
                {
                    font_ofs = this.font_size - KEY_DIR_22;
                }
                // Plate layout: each row gets a plate and a key region at the same y. The selected
                // row takes its tint from icade_col_par_get, and continue skips the icon buttons.
                if(app.scr_msg_shop_msg_flg == 0 && (app.yad_plate_flg == 0 || app.yad_plate_flg == 2))
                {
                    col_par = KEY_DIR_18;
                    if(row == app.sel_idx)
                    {
                        col_par = this.icade_col_par_get();
                    }
                    this.draw_ptn_sub2(app, 182, 0, row_y - 4, plate_w, plate_h, 0, 100, col_par, 0, 0, 0, 0, 0, 0);
                    this.sys_key_req(KEY_DIR_0 + row, 0, row_y - 4, 960, KEY_DIR_SC_UP, 1, 2);
                    row++;
                    continue;
                }
                col_par = 100;
                // Icon buttons highlight the selected row only when sys_save[KEY_DIR_19] is
                // non-zero. The 4 and 3 layouts start 84 pixels further right than the others,
                // with a 180-pixel step in both.
                if(row == app.sel_idx && app.sys_save[KEY_DIR_19] != 0)
                {
                    col_par = this.icade_col_par_get();
                }
                if(app.scr_hensu[303] != 4 && app.scr_hensu[303] != 3)
                {
                    tbl_idx = 0;
                    if(app.scr_hensu[303] == 2)
                    {
                        tbl_idx = 1;
                    }
                    this.draw_menu_icon_button(app, icon_tbl[tbl_idx][row], 225 + row * 180, 175, 100, KEY_DIR_0 + row, 100, col_par, 0, 0, 0, 0);
                }
                else
                {
                    tbl_idx = 2;
                    if(app.scr_hensu[303] == 3)
                    {
                        tbl_idx = 3;
                    }
                    this.draw_menu_icon_button(app, icon_tbl[tbl_idx][row], 309 + row * 180, 175, 100, KEY_DIR_0 + row, 100, col_par, 0, 0, 0, 0);
                }
                row++;
            }
            // Marks which kind of window is up: bit KEY_DIR_20 for a choice window, bit 1 for a
            // normal one, and neither when scr_msg_wait is 5.
            this.shared_data.sys_window_flg |= KEY_DIR_20;
        }
        else if(app.scr_msg_wait != 5)
        {
            this.shared_data.sys_window_flg |= 1;
        }
        // The typing counter is split across rows. Each row draws what is left of put_len, capped
        // at its own length. For example, row lengths 10 and 8 with put_len 14 draw 10 characters,
        // then 4.
        put_len = app.scr_msg_put_cnt / KEY_DIR_8;
        done_len = 0;
        row = 0;
        while (row < 4 && row <= app.scr_msg_line)
        {
            // Row 0 is always drawn, even when nothing is revealed yet. Later rows are drawn only
            // once the reveal has passed all earlier rows.
            if(row == 0 || put_len > done_len)
            {
                draw_cnt = put_len - done_len;
                if(draw_cnt > app.scr_msg_cnt[row])
                {
                    draw_cnt = app.scr_msg_cnt[row];
                }
                if(row == 0)
                {
                    // The optional header comes from the Japanese or English shop table, indexed
                    // by scr_hensu[250] and a column picked here. col_par is reused as that
                    // column. The body lines then move down by KEY_DIR_20 so they sit below it.
                    if(app.scr_msg_shop_msg_flg != 0 || app.yad_plate_flg == 1 || app.scr_hensu[277] == 5)
                    {
                        if(app.yad_plate_flg != 0)
                        {
                            col_par = 0;
                        }
                        else if(app.scr_hensu[303] == 0)
                        {
                            col_par = 1;
                        }
                        else if(app.scr_hensu[303] == 1)
                        {
                            col_par = 2;
                        }
                        else
                        {
                            col_par = 3;
                        }
                        if (japan)
                        {
                            this._code_drawString(app, this.shop_sel_msg_tbl[app.scr_hensu[250], col_par], 0, 65535, msg_x, msg_y, 0, 65535);
                        }
                        else
                        {
                            this._code_drawString(app, this.e_shop_sel_msg_tbl[app.scr_hensu[250], col_par], 0, 65535, msg_x, msg_y, 0, 65535);
                        }
                        msg_y += KEY_DIR_20;
                    }
                }
                // cur_msg_len gets the width of the plain text of this row before the coded row is
                // drawn, the same order _code_drawString2 uses.
                app.cur_msg_len = (short)this.get_str_width(app.a_msg[row].ToString());
                font_ofs = 0;
                if(this.font_size != KEY_DIR_22)
                {
                    font_ofs = this.font_size - KEY_DIR_22;
                }
                this._code_drawString(app, app.scr_msg[row], 0, 65535, msg_x, msg_y + row * (line_pitch + font_ofs), 0, draw_cnt);
                done_len += app.scr_msg_cnt[row];
                put_len = app.scr_msg_put_cnt / KEY_DIR_8;
            }
            row++;
        }
        // Indicators show only in wait mode 1 with scr_hensu[7] zero, and only when no effect is
        // drawing or the effect flag's bit 128 allows it. The voice icon cycles through three
        // frames every 4 ticks, so sysTim 13 gives 3 % 3 = 0 and frame 297.
        if(app.scr_msg_wait == 1 && app.scr_hensu[7] == 0)
        {
            if(app.efe_draw_flg == 0 ||
                    (app.msg_null_flg == 0 && (app.efe_draw_flg & 128) != 0) ||
                    ((app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait == 2))
            {
                if(app.scr_voice_req_flg != 0)
                {
                    this.draw_ptn_sub2(app, 297 + app.sysTim / 4 % 3, 0, 485 + this.screen_ofy, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                }
                // The arrow appears only once the whole message is revealed, and it bobs 0 to 4
                // pixels, changing every 4 ticks.
                if(app.mov_next_flg == false && app.scr_msg_put_cnt == app.scr_msg_cnt_max)
                {
                    if(app.scr_tbox_msg_flg == 0)
                    {
                        this.draw_ptn(app, 196, 916 + this.screen_ofx - 8, 451 + this.screen_ofy - KEY_DIR_9 + 160 - 2 + arrow_ofs - KEY_DIR_0 + app.sysTim / 4 % 5);
                    }
                    else
                    {
                        this.draw_ptn(app, 196, 782, 328 + app.sysTim / 4 % 5);
                    }
                }
            }
        }
        this.mes_chr_make_chk(app);
        this.setFont(0, KEY_DIR_10);
    }

    /// <summary>
    /// Clears the per-message command counters, then passes every line through _code_drawString at
    /// the stored message position with a limit of 65534. This is the pass that sets up the
    /// message's embedded codes before display.
    /// </summary>
    private void scr_msg_code_set(GameLib app) {
        app.mes_fuki_cnt = 0;
        app.mes_flg_cnt = 
        app.mes_hen_cnt = 
        app.mes_befe_cnt = 
        app.item_set_cnt = 
        app.item_clr_cnt = 
        app.top_msg_set_cnt = 
        app.tefe_set_cnt = 0;

        int line = 0;
        while(line < 4 && line <= app.scr_msg_line)
        {
            app.cur_msg_len = (short)this.get_str_width(app.a_msg[line].ToString());
            this._code_drawString(app, app.scr_msg[line], 0, 65535,
                    app.scr_msg_x, app.scr_msg_y + line * app.fontHeight, 0, 65534);
            line++;
        }
    }

    /// <summary>
    /// Writes a script flag only when idx is within KEY_DIR_ANA_ALL4 to 599, unless unprotect mode
    /// (set through scr_hensu_set index 9999) is on. The value is truncated to sbyte, so 200 is
    /// stored as -56.
    /// </summary>
    private void scr_flg_set(GameLib app, int idx, int data) {
        if((idx >= KEY_DIR_ANA_ALL4 && idx <= 599) || app.scr_unprotect_flg == 1)
        {
            app.scr_flg[idx] = (sbyte)data;
            switch(idx)
            {
            // Setting flag 65 to 1 also sets flag KEY_DIR_19 to 2.
            case 65:
                if(data == 1)
                {
                    app.scr_flg[KEY_DIR_19] = 2;
                }
                break;
            case 62:
                // Flag 62 set to 2 while scr_hensu[299] is zero is cleared at once. It also sets
                // air_ship_ofy to 96, sets flag KEY_DIR_25 to 2 and clears flag 58.
                if(app.scr_flg[62] == 2 && app.scr_hensu[299] == 0)
                {
                    app.air_ship_ofy = 96;
                    app.scr_flg[62] = 0;
                    app.scr_flg[KEY_DIR_25] = 2;
                    app.scr_flg[58] = 0;
                }
                break;
            }
            // Any write to flags 201 to 216 updates the state kept by set_kakin_event_flg.
            if(idx >= 201 && idx <= 216)
            {
                this.set_kakin_event_flg(app);
            }
        }
    }

    /// <summary>
    /// Indices 1996 to 1999 and 9999 are commands rather than storage, so none of them write
    /// scr_hensu. 1998 must come before 1999: it stores the value that 1999 sends, with 0 sent as
    /// 1, then clears it. 1996 likewise stores the trophy number that 1997 uses.
    /// </summary>
    private void scr_hensu_set(GameLib app, int idx, int data) {
        if(idx == 1998)
        {
            code_analytics_value = data;
        }
        else if(idx == 1999)
        {
            if(code_analytics_value == 0)
            {
                code_analytics_value = 1;
            }
            this.analytics_send_idx(app, data, code_analytics_value);
            code_analytics_value = 0;
            this.analytics_check_point(app, data);
        }
        else if(idx == 1996)
        {
            this.code_trophy_num = data;
        }
        else if(idx == 1997)
        {
            this.scr_trophy_set(app, this.code_trophy_num, data);
        }
        else if(idx == 9999)
        {
            app.scr_unprotect_flg = (sbyte)data;
        }
        else if((idx >= KEY_DIR_6 && idx <= 268) || app.scr_unprotect_flg == 1)
        {
            // The short cast truncates, so 70000 is stored as 4464.
            app.scr_hensu[idx] = (short)data;
        }
    }

    /// <summary>
    /// Parses a bracketed, comma-separated number list from menustr into the move parameter table
    /// selected by cod. The loop relies on str_num_get advancing str_num_idx and setting
    /// str_end_cod, and stops once the terminator read is ')'. Numbers past pmax are read but
    /// dropped.
    /// </summary>
    private void scr_eve_move_para_set(GameLib app, string menustr, string cp_str, char cod, int pcnt, int idxcnt, int pmax) {
        int para_idx = 0;
        // For 'V' the code letter fills slot 0 and pmax grows by one, so the numbers start at slot
        // 1. The 'V' case keeps only one number, because it stores only while para_idx is below 2.
        if(cod == 'V')
        {
            app.wk_move_cmd_para[pcnt][idxcnt][para_idx] = (short)cod;
            para_idx++;
            pmax++;
        }
        app.str_num_idx++;
        app.str_end_cod = '\0';
        while(app.str_end_cod != ')')
        {
            int num = this.str_num_get(app, menustr, app.str_num_idx, ",)");
            if(para_idx < pmax)
            {
                switch(cod)
                {
                case 'E':
                    // When slot 0 of the effect entry equals KEY_DIR_5, parameter 3 is also split
                    // into slots 5 and 6, shifted by 8 and KEY_DIR_4.
                    if(para_idx == 3 && app.wk_move_efe_para[pcnt][0] == KEY_DIR_5)
                    {
                        app.wk_move_efe_para[pcnt][5] = (sbyte)((num >> 8) & 255);
                        app.wk_move_efe_para[pcnt][6] = (sbyte)((num >> KEY_DIR_4) & 255);
                    }
                    app.wk_move_efe_para[pcnt][para_idx] = (sbyte)num;
                    break;
                case 'D':
                case 'F':
                case 'U':
                    app.wk_move_fset_para[pcnt][idxcnt][para_idx] = (short)num;
                    break;
                case 'H':
                    app.wk_move_hset_para[pcnt][idxcnt][para_idx] = (short)num;
                    break;
                case 'V':
                    if(para_idx < 2)
                    {
                        app.wk_move_cmd_para[pcnt][idxcnt][para_idx] = (short)num;
                    }
                    break;
                }
            }
            para_idx++;
        }
        // The end code is read from cp_str, not menustr, at the index left after parsing.
        app.str_end_cod = cp_str[app.str_num_idx];
        app.str_num_idx++;
        // para_idx now counts the slots used, so 'D' and 'U' append a 0 or 1 right after the last
        // number. For example, "(3,4)" with 'D' gives 3, 4, 0, while 'F' adds no marker.
        switch(cod)
        {
        case 'D':
            app.wk_move_fset_para[pcnt][idxcnt][para_idx] = 0;
            break;
        case 'U':
            app.wk_move_fset_para[pcnt][idxcnt][para_idx] = 1;
            break;
        }
    }

    /// <summary>
    /// Splits base_str into plain and coded text, measures the plain text into cur_msg_len, then
    /// draws the coded text. Colours above 9 are clamped, but negative ones are not. The packed
    /// argument is (col_num &lt;&lt; 8) | (cen_flg &amp; 1), so colour 3 centred gives 769.
    /// </summary>
    private int _code_drawString2(GameLib app, string base_str, int x, int y, int col_num, int cen_flg)
    {
        StringBuilder plain_str = new StringBuilder();
        StringBuilder code_str = new StringBuilder();
        if(col_num > 9)
        {
            col_num = 9;
        }
        this.del_com_str(app, plain_str, code_str, base_str);
        app.cur_msg_len = (short)this.get_str_width(plain_str.ToString());
        return this._code_drawString(app, code_str.ToString(), 0, 65535, x, y, col_num << 8 | cen_flg & 1, 65535);
    }
}
