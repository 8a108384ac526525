/*
 * Turns on-screen button registrations and remapped external buttons into the joy bit masks of
 * gameLibWork, and drives a cursor that walks the buttons as a grid; it also tracks double taps
 * for three fingers. Each button is a row of sys_button_key and is free when its KEY_DIR_0 column
 * is -1. icade_key_ctrl first runs check_dim_key_get, which lays the active buttons out in a 10 by
 * 10 grid in position order. It then runs dim_key_move_ctrl, which moves the cursor with key
 * repeat, presses the button under it through sys_key_chk, and merges held and trigger bits. Save
 * slots 102 to 108 map external buttons to functions through icade_joy_data_work_set and
 * icade_joy_data_get.
 */
using System.Xml.Serialization;
using System.Security.Cryptography;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Returns all key input state to empty: the analog direction memory, the on/off buffers, the
    /// per-slot button registrations with their move and analog data, and the last move positions.
    /// It also calls touch_ctrl_init, so touch tracking restarts together with the buffers.
    /// </summary>
    private void key_buf_clear()
    {
        shared_data.analog_key_dir_flg     = 0;
        shared_data.analog_key_dir_flg_old = 0;
        shared_data.analog_key_dir_idx_old = 0;

        sys_key_old_cnt   = 0;
        sys_key_old_cnt_w = 0;

        touch_ctrl_init();

        sys_on_key_buff[ 0]  = 0;
        // The off buffers start at -1, with every bit set, while the on buffers start at 0.
        sys_off_key_buff[ 0] = ((long)-1);

        sys_on_key_buff[ 1]  = 0;
        sys_off_key_buff[ 1] = ((long)-1);

        last_sys_key_buff[ 0]= 0;
        last_sys_key_buff[ 1]= 0;

        sys_key_buff_idx= 0;

        for(int j=0;j<KEY_ALL_WORK_IDX;j++){
            for(int k=0;k<8;k++){
                sys_button_key[j,k]= ((long)-1);
            }
            sys_key_ana[j,0]=0;
            sys_key_ana[j,1]=0;
            for(int k=0;k<3;k++){
                for(int kk=0;kk<2;kk++){
                    sys_button_set_move[j,k,kk]=-1;
                }
            }

            sys_key_proc[j]=0;
            sys_key_draw_proc[j]=0;
            sys_button_set_idx[j]=-1;
            // Writing -1 to the KEY_DIR_0 column frees the slot; the slot searches in this file
            // skip any slot with -1 there, so after this loop no button is registered.
            sys_button_key[j,KEY_DIR_0]= ((long)-1);
        }

        for(int j=0;j<3;j++){
            old_mv_x[j] = -1;
            old_mv_y[j] = -1;
            old_mv_x2[j]= -1;
            old_mv_y2[j]= -1;
        }

    }

    /// <summary>
    /// Turns double tap detection on or off and forgets any tap in progress for fingers 0 to 2.
    /// </summary>
    private void double_touch_init(bool mode)
    {
        double_touch_chk_flg = mode;
        for (int i = 0; i < 3; i++)
        {
            double_touch_chk_time[i] = 0;
            double_touch_stat[i] = 0;
        }
    }
    /// <summary>
    /// Reports a double tap seen on this frame: a tid from 0 to 2 checks that finger only, and any
    /// other tid checks all three. It is false whenever detection is off.
    /// </summary>
    private bool double_touch_chk(int tid)
    {
        bool ret = false;
        if (double_touch_chk_flg)
        {
            if ((tid >= 0) && (tid < 3))
            {
                if (double_touch_stat[tid] == 2)
                {
                    ret = true;
                }
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    if (double_touch_stat[i] == 2)
                    {
                        ret = true;
                        break;
                    }
                }
            }
        }
        return ret;
    }
    /// <summary>
    /// Per-finger state machine run once per frame: 0 is idle, 1 means a first tap was seen at the
    /// stored time, and 2 means a double tap. A second Began within 0.30 seconds of the first gives
    /// state 2, which double_touch_chk reports until the next call clears it.
    /// </summary>
    private void double_touch_ctrl()
    {
        int tc,fid;

        if (double_touch_chk_flg)
        {
            // State 2 lasts one frame, because it is cleared before this frame's touches are read.
            for (int i = 0; i < 3; i++)
            {
                if (double_touch_stat[i] == 2)
                {
                    double_touch_stat[i] = 0;
                }
            }
            tc = Input.touchCount;
            for (int i = 0; i < tc; i++)
            {
                Touch t = Input.GetTouch(i);
                fid = t.fingerId;
                // Fingers with id 3 or more are ignored, since only three state slots exist.
                if (fid < 3)
                {
                    if (double_touch_stat[fid] == 1)
                    {
                        // Example: a tap at 10.00 s followed by a new Began at 10.25 s gives 0.25
                        // < 0.30, so the state becomes 2; at 10.40 s the window has passed and the
                        // state goes back to 0.
                        if ((Time.realtimeSinceStartup - double_touch_chk_time[fid]) < 0.30f)
                        {
                            if (t.phase == TouchPhase.Began) //ダブルタップ
                            {
                                double_touch_stat[fid] = 2;
                                double_touch_chk_time[fid] = 0;
                            }
                        }
                        else
                        {
                            // With the state back at 0, the block below can take this same Began
                            // as a new first tap.
                            double_touch_stat[fid] = 0;
                            double_touch_chk_time[fid] = 0;
                        }
                    }
                    if (double_touch_stat[fid] == 0)
                    {
                        if (t.phase == TouchPhase.Began)//タップ
                        {
                            double_touch_stat[fid] = 1;
                            double_touch_chk_time[fid] = Time.realtimeSinceStartup;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Allocates the cursor grid as 10 columns of 10 rows, indexed [x][y] with the column first.
    /// check_dim_key_get writes into it, so this has to run before that.
    /// </summary>
    private void dim_key_work_init()
    {
        for (int i = 0; i < 10; i++)
        {
            check_key_dim_tbl[i] = new int[10];
        }
    }

    /// <summary>
    /// Drops the grid columns; the grid code cannot run again until dim_key_work_init allocates
    /// them.
    /// </summary>
    private void dim_key_work_free()
    {
        for (int i = 0; i < 10; i++)
        {
            check_key_dim_tbl[i] = null;
        }
    }
    /// <summary>
    /// Clearing sys_key_flg stops cursor movement and trigger handling in dim_key_move_ctrl, and
    /// clearing the stored deltas keeps the repeat timer from replaying an old move.
    /// </summary>
    private void dim_key_reset()
    {
        //パッド上のカーソル判定 一時停止
        sys_key_flg = sys_key_wait = 0;
        sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
        sys_menu_csr_add_x_old = sys_menu_csr_add_y_old = 0;
    }
    /// <summary>
    /// Resets the grid scan (the minima start at 9999), the cursor, the select state and the
    /// external button state. An icade_btn_num of -1 makes icade_joy_data_get return 0.
    /// </summary>
    private void check_dim_key_init()
    {
        check_key_dim_sx = check_key_dim_sy = 0;
        check_key_dim_min_x = 9999;
        check_key_dim_min_y = 9999;
        check_key_dim_min_idx = -1;

        sys_menu_csr_select = 0;
        sys_menu_csr_add_x = 0;
        sys_menu_csr_add_y = 0;
        sys_menu_csr_add_x_old = sys_menu_csr_add_y_old = 0;
        check_dim_key_csr_init();

        dim_key_flg = 0;

        icade_btn_num = icade_btn_num_trg = -1;
        icade_cur_snd_ok = 1;
        icade_cur_loop_typ = 0;
    }

    /// <summary>
    /// Puts the cursor at column 0, row 0 and drops any pending move request; a num of -1 means no
    /// request.
    /// </summary>
    private void check_dim_key_csr_init()
    {
        check_dim_key_csr_x = check_dim_key_csr_y = 0;
        check_dim_key_csr_num = -1;
        check_dim_key_csr_num_chg_wait = 0;
    }

    /// <summary>
    /// Asks check_dim_key_get to move the cursor to the button whose KEY_DIR_0 value is num. A wait
    /// above 0 delays this by that many calls, and a wait below 0 holds it until the grid has at
    /// least one button.
    /// </summary>
    private void check_dem_key_csr_pos_set(int num, int wait)
    {
        check_dim_key_csr_num = num;
        check_dim_key_csr_num_chg_wait = wait;
    }

    /// <summary>
    /// The grid cell gives a slot index, and that slot's KEY_DIR_0 column gives the button value
    /// returned.
    /// </summary>
    private int check_dim_csr_idx()
    {
        int num;

        num = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
        num = (int)sys_button_key[num, KEY_DIR_0];

        return num;
    }

    /// <summary>
    /// Per-frame cursor and button logic; it reads the grid that check_dim_key_get has just
    /// rebuilt. It handles a pending select press or release, fires trigger bits, builds held bits
    /// and moves the cursor with key repeat. At the end it clears the per-frame flags, so the next
    /// frame's requests start empty.
    /// </summary>
    private void dim_key_move_ctrl()
    {
        int flg, idx;
        long joy;
        long trg = 0;
        long pad = 0;
        long pad_raw = 0;
        l_code_escape_on = false;
        bool menu_on = false;
        int zoom_on = 0;

        real_ana_key_old = real_ana_key;
        real_ana_key = 0;
        // dim_key_flg is read once here because it is cleared at the end. Non-zero means a press
        // goes through a grid button via sys_key_chk, not through the external button mapping.
        flg = dim_key_flg;
        trb_button_ret = 0;
        map_trb_button_ret = 0;
        icade_opt_chg_btn = -1;
        icade_page_over = 0;
        icade_joy_mem = 0;

        // These four battle counters each count down by one per frame and stop at 0.
        if (battle_auto_wait > 0)
        {
            battle_auto_wait--;
        }
        if (battle_auto_trg > 0)
        {
            battle_auto_trg--;
        }
        if (battle_semi_auto_trg > 0)
        {
            battle_semi_auto_trg--;
        }
        if (battle_waza_trg > 0)
        {
            battle_waza_trg--;
        }

        // With tag 0x1000, a pending trigger from external button 4 or higher, on a cell whose
        // button type equals KEY_DIR_0, is recorded as an option change (button and number).
        // Clearing sys_key_flg consumes the trigger, so it fires nothing else.
        if ((tag_typ_flg & 0x1000) != 0 && sys_key_flg == 1 && icade_btn_num >= 4)
        {
            idx = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
            if (idx != -1)
            {
                int typ = (int)sys_button_key[idx, KEY_DIR_1];
                if (typ == KEY_DIR_0)
                {
                    int num = (int)sys_button_key[idx, KEY_DIR_0];
                    icade_opt_chg_num = num;
                    icade_opt_chg_btn = icade_btn_num;
                    sys_key_flg = 0;
                }
            }
        }

        // A value of 1 is a new press: it moves to 2 and sys_key_clr_time becomes 2. In grid mode
        // the button under the cursor is pressed at its own top-left point with action 1, and its
        // slot is kept for the release; otherwise the bits come from the external button.
        if (sys_menu_csr_select == 1)
        {
            sys_key_clr_time = 2;
            sys_key_flg = 0;
            sys_menu_csr_select = 2;
            if (flg != 0)
            {
                sys_menu_csr_select_idx = idx = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
                sys_key_chk((int)sys_button_key[idx, 0], (int)sys_button_key[idx, 1], 1);
            }
            else
            {
                joy = icade_joy_data_get(icade_btn_num);
                l_code_escape_on = code_escape_on;
                menu_on = code_menu_on;
                if (icade_btn_on_cnt > 0)
                {
                    gameLibWork.joyTrg |= joy;
                }
                icade_joy_mem |= joy;
            }
            sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
        }
        else if (sys_menu_csr_select < 0)
        {
            // A negative value is a release: the select state returns to 0 and, in grid mode, the
            // slot stored at press time gets action 2.
            sys_key_flg = 0;
            sys_menu_csr_select = 0;
            if (flg != 0)
            {
                sys_key_chk((int)sys_button_key[sys_menu_csr_select_idx, 0], (int)sys_button_key[sys_menu_csr_select_idx, 1], 2);
            }
            sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
        }

        // Edge detection over pad bits: trg keeps the bits set in pad_raw but not in old_gpad_key,
        // which are the newly pressed bits. reset_gpad_key has a 0 for each bit held last frame
        // and missing now, and later clears those released bits from the held masks. 0xC9 is
        // 1|8|64|128, the four bits the edge tags suppress.
        reset_gpad_key = 0;
        old_gpad_key = new_gpad_key;
        global_joy = pad = pad_raw;
        pad &= ~0xC9L;
        global_trg = trg = ~(old_gpad_key & pad_raw) & pad_raw;
        reset_gpad_key = ~(old_gpad_key & ~pad);
        new_gpad_key = pad;

        // Trigger handling is skipped while the select bit is held. Otherwise a menu or escape
        // code, a new pad edge or a pending cursor trigger (sys_key_flg 1) fires the external
        // button bits as trigger bits and restarts the repeat timer.
        if ((pad_raw & _KEY_DIR_SELECT) == 0)
        {
            if (menu_on || l_code_escape_on || trg != 0 || sys_key_flg == 1)
            {
                sys_move_key_timer = 0;
                if (sys_key_flg == 1)
                {
                    // Flag 1 becomes 2, so the trigger fires only once while 2 keeps cursor
                    // movement active below.
                    sys_key_flg = 2;
                }
                joy = icade_joy_data_get(icade_btn_num) | trg;
                l_code_escape_on = code_escape_on;
                menu_on = code_menu_on;
                // Each edge tag strips one bit: 0x2000 clears 64, 0x4000 clears 128, 0x8000 clears
                // 8 and 0x10000 clears 1. dim_key_csr_move sends the same bits when the cursor
                // wraps past that edge, so at an edge the bit comes only from the page-over path.
                if ((tag_typ_flg & 0x2000) != 0)
                {
                    joy &= ~64L;
                }
                if ((tag_typ_flg & 0x4000) != 0)
                {
                    joy &= ~128L;
                }
                if ((tag_typ_flg & 0x8000) != 0)
                {
                    joy &= ~8L;
                }
                if ((tag_typ_flg & 0x10000) != 0)
                {
                    joy &= ~1L;
                }
                gameLibWork.joyTrg |= joy;
                gameLibWork.joyAddTrg |= joy;
                icade_joy_mem |= joy;
                // Tagged direction buttons for the current cursor delta add their trigger bits
                // here as well.
                btntrg_tag_typ_set();
                if (l_code_escape_on)
                {
                    onKeyEventBack(1);
                }
                if (menu_on)
                {
                    onKeyEventMenu();
                }
            }
        }

        // Held bits: every selected external button (KEY_DIR_0 selects them all), the buttons
        // tagged for directions (1920 is 0x780, which includes the 0x80 bit) and the pad, all
        // masked by reset_gpad_key so released bits drop out.
        joy = icade_joy_data_get(KEY_DIR_0);
        joy |= dim_key_tag_dir_btn_get(1920);
        joy |= pad;
        joy &= reset_gpad_key;
        // While trb_button_ret, zoom_on or the zoom cool-down is set, the four direction bits are
        // removed, and the DEF_KEY_MOVE bits of the held masks are kept from being cleared below.
        if (trb_button_ret != 0 || zoom_on != 0 || zoom_up_down_flg_old != 0)
        {
            joy &= ~64L;
            joy &= ~128L;
            joy &= ~8L;
            joy &= ~1L;
            reset_gpad_key |= DEF_KEY_MOVE;
        }
        // The cool-down counts down once per frame. It is set to 2 after zoom_on and 1 after
        // trb_button_ret, so suppression outlasts the event by that many frames.
        if (zoom_up_down_flg_old > 0)
        {
            zoom_up_down_flg_old--;
        }
        if (zoom_on != 0)
        {
            zoom_up_down_flg_old = 2;
        }
        else if (trb_button_ret != 0 && zoom_up_down_flg_old == 0)
        {
            zoom_up_down_flg_old = 1;
        }
        if ((tag_typ_flg & 0x2000) != 0)
        {
            joy &= ~64L;
        }
        if ((tag_typ_flg & 0x4000) != 0)
        {
            joy &= ~128L;
        }
        if ((tag_typ_flg & 0x8000) != 0)
        {
            joy &= ~8L;
        }
        if ((tag_typ_flg & 0x10000) != 0)
        {
            joy &= ~1L;
        }
        // The held masks first lose released bits and then take this frame's held bits, so a bit
        // stays set for as long as its source is held.
        gameLibWork.joy &= reset_gpad_key;
        gameLibWork.joyAdd &= reset_gpad_key;
        gameLibWork.joy |= joy;
        gameLibWork.joyAdd |= joy;
        icade_joy_mem |= joy;

        // Key repeat: at timer 0, which a trigger sets, the new delta moves the cursor and is
        // stored. When the timer reaches KEY_DIR_0 the stored delta is replayed and the timer goes
        // back to 4. The first repeat therefore comes KEY_DIR_0 frames after the trigger, and
        // later ones every KEY_DIR_0 - 4 frames.
        if (sys_key_flg != 0)
        {
            if (sys_move_key_timer == 0 || sys_move_key_timer >= KEY_DIR_0)
            {
                if (sys_move_key_timer >= KEY_DIR_0)
                {
                    sys_move_key_timer = 4;
                    sys_menu_csr_add_x = sys_menu_csr_add_x_old;
                    sys_menu_csr_add_y = sys_menu_csr_add_y_old;
                    btntrg_tag_typ_set();
                }
                else
                {
                    sys_menu_csr_add_x_old = sys_menu_csr_add_x;
                    sys_menu_csr_add_y_old = sys_menu_csr_add_y;
                }
                dim_key_csr_move(sys_menu_csr_add_x, sys_menu_csr_add_y);
                sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
            }
        }
        // Flag 3 lets the cursor move above run one last time and then ends cursor input.
        if (sys_key_flg == 3)
        {
            sys_key_flg = 0;
        }
        // sys_key_wait counts down only while no cursor input is active.
        if (sys_key_flg == 0 && sys_key_wait > 0)
        {
            sys_key_wait--;
        }
        sys_move_key_timer++;
        // Per-frame request flags are cleared here, so sys_key_req_num_tag has to set them again
        // before the next call.
        dim_key_flg = 0;
        tag_typ_flg = 0;
        icade_cur_snd_ok = 1;
        icade_cur_loop_typ = 0;
        // Action requests last one frame; icade_joy_data_get has already read them above.
        icase_joy_act_clr();

        // Any bit produced this frame sets icade_btn_on_cnt to 99999. Other positive values count
        // down, and 99999 itself is left as it is. The select press and sys_key_chk add bits only
        // while the count is above 0.
        if (icade_joy_mem != 0)
        {
            icade_btn_on_cnt = 99999;
        }
        else if (icade_btn_on_cnt > 0 && icade_btn_on_cnt != 99999)
        {
            icade_btn_on_cnt--;
        }
        // While zooming, the four direction bits (0xC9) are removed from every output mask.
        if (zoom_down_flg != 0 || zoom_up_flg != 0)
        {
            global_trg &= ~0xC9L;
            global_joy &= ~0xC9L;
            global_trg &= ~0xC9L;
            gameLibWork.joy &= ~0xC9L;
            gameLibWork.joyAdd &= ~0xC9L;
            gameLibWork.joyTrg &= ~0xC9L;
            gameLibWork.joyAddTrg &= ~0xC9L;
            icade_joy_mem &= ~0xC9L;
        }
        st_select_key = 0;
    }

    /// <summary>
    /// Turns the cursor delta into a direction (0 up, 1 right, 2 down, 3 left). For tagged
    /// direction buttons it adds the matching button's bits as trigger bits.
    /// </summary>
    private void btntrg_tag_typ_set()
    {
        long joy;
        int dir;

        dir = -1;
        // A horizontal delta takes priority over a vertical one when both are set.
        if (sys_menu_csr_add_x < 0)
        {
            dir = 3;
        }
        else if (sys_menu_csr_add_x > 0)
        {
            dir = 1;
        }
        else if (sys_menu_csr_add_y < 0)
        {
            dir = 0;
        }
        else if (sys_menu_csr_add_y > 0)
        {
            dir = 2;
        }

        // Tag 0x800 stores the direction as the external button number for the trigger.
        if ((tag_typ_flg & 0x800) != 0)
        {
            if (dir == 3 || dir == 1 || dir == 0 || dir == 2)
            {
                icade_btn_num_trg = dir;
            }
        }

        // The direction index matches the icade_button_selected entry that dim_key_tag_dir_btn_get
        // checks for the same tag bit: up 0, right 1, down 2, left 3.
        if ((tag_typ_flg & 0x80) != 0 && dir == 0)
        {
            joy = dim_key_tag_dir_btn_get(0x80);
            gameLibWork.joyTrg |= joy;
            gameLibWork.joyAddTrg |= joy;
            icade_joy_mem |= joy;
        }
        else if ((tag_typ_flg & SYS_KEY_BUTTON_OFF) != 0 && dir == 2)
        {
            joy = dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_OFF);
            gameLibWork.joyTrg |= joy;
            gameLibWork.joyAddTrg |= joy;
            icade_joy_mem |= joy;
        }

        if ((tag_typ_flg & SYS_KEY_BUTTON_MOVE_END) != 0 && dir == 3)
        {
            joy = dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_MOVE_END);
            gameLibWork.joyTrg |= joy;
            gameLibWork.joyAddTrg |= joy;
            icade_joy_mem |= joy;
        }
        else if ((tag_typ_flg & SYS_KEY_BUTTON_ON) != 0 && dir == 1)
        {
            joy = dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_ON);
            gameLibWork.joyTrg |= joy;
            gameLibWork.joyAddTrg |= joy;
            icade_joy_mem |= joy;
        }
    }

    /// <summary>
    /// Moves the grid cursor by (addx, addy) with wrap-around and empty-cell skipping. It reports a
    /// page-over when it wraps past a tagged edge, and in grid mode it selects the button it lands
    /// on. It does nothing when the grid has no rows or the delta is zero.
    /// </summary>
    private void dim_key_csr_move(int addx, int addy)
    {
        int oldx, oldy, x, y;

        if (check_key_dim_y > 0)
        {

            if (addx != 0 || addy != 0)
            {
                oldx = check_dim_key_csr_x;
                oldy = check_dim_key_csr_y;

                check_dim_key_csr_x += addx;
                check_dim_key_csr_y += addy;

                // Rows wrap: moving up from row 0 goes to the last row, and moving down past the
                // last row goes to row 0. A column below 0 wraps to 9, the last of the 10 grid
                // columns.
                while (check_dim_key_csr_y < 0)
                {
                    check_dim_key_csr_y += check_key_dim_y;
                }
                while (check_dim_key_csr_y >= check_key_dim_y)
                {
                    check_dim_key_csr_y = 0;
                }
                while (check_dim_key_csr_x < 0)
                {
                    check_dim_key_csr_x += 10;
                }
                // x and y record the direction the skip loop moved, for the page-over check below.
                // They stay 0 when the target cell already holds a button.
                x = y = 0;

                // Skip empty cells (-1) after a move. Moving right jumps to column 0 of the row,
                // so running off the right end (or past column 9) wraps to the first button.
                // Moving left, or any move with icade_cur_loop_typ 0, steps left until a filled
                // cell is found, as does a move down with loop type 1 once its jump to row 0 finds
                // no cell. The loop can leave x at -1, which is clamped below.
                while ((check_dim_key_csr_x >= 0 && check_dim_key_csr_y >= 0)
                        && (check_dim_key_csr_x >= 10 || check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y] == -1))
                {

                    if (addx > 0)
                    {
                        check_dim_key_csr_x = 0;
                        x = 1;
                    }
                    else if (addx < 0 || icade_cur_loop_typ == 0 || y > 0)
                    {
                        check_dim_key_csr_x--;
                        x = -1;
                    }

                    if (icade_cur_loop_typ == 1)
                    {
                        if (addy > 0)
                        {
                            check_dim_key_csr_y = 0;
                            y = 1;
                        }
                        else if (addy < 0)
                        {
                            check_dim_key_csr_y--;
                            y = -1;
                        }
                    }
                }
                if (check_dim_key_csr_x < 0)
                {
                    check_dim_key_csr_x = 0;
                }
                // y can also fall below 0 when loop type 1 steps up past row 0.
                if (check_dim_key_csr_y < 0)
                {
                    check_dim_key_csr_y = 0;
                }

                int snd = icade_cur_snd_ok;


                // A wrap found by the skip loop becomes a page-over when the matching edge tag is
                // set: the direction bit is sent as a trigger, the landing cell is stored and the
                // cursor sound is muted. Example: with tag 0x2000 and buttons in columns 0 to 2,
                // moving right from column 2 hits an empty cell, jumps to column 0 with x = 1 and
                // sends bit 64.
                if (x != 0 || y != 0)
                {
                    gameSystem.GameLib c = gameLibWork;
                    long chk = 0;

                    if (x > 0 && (tag_typ_flg & 0x2000) != 0)
                    {   //最、右寄り
                        chk |= 64;
                    }
                    else if (x < 0 && (tag_typ_flg & 0x4000) != 0)
                    {    //最、左寄り
                        chk |= 128;
                    }
                    if (y > 0 && (tag_typ_flg & 0x8000) != 0)
                    {   //最、下
                        chk |= 8;
                    }
                    else if (y < 0 && (tag_typ_flg & 0x10000) != 0)
                    {    //最、上
                        chk |= 1;
                    }

                    if (chk != 0)
                    {

                        gameLibWork.joyTrg |= chk;

                        gameLibWork.joyAddTrg |= chk;
                        icade_joy_mem |= chk;

                        icade_page_over = 1;
                        icade_page_over_x = check_dim_key_csr_x;
                        icade_page_over_y = check_dim_key_csr_y;

                        snd = 0;
                    }

                }
                // Only an actual change of cell, in grid mode, selects a new number; snd carries
                // the page-over mute.
                if (oldx != check_dim_key_csr_x || oldy != check_dim_key_csr_y)
                {
                    if (dim_key_flg != 0)
                    {
                        icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, snd);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the cursor grid from the active buttons. chk_dim_near_idx returns them one at a
    /// time in increasing position key, and each goes into the next column of the current row. A
    /// button whose quantised y is greater than the previous one's starts a new row, and finished
    /// rows are padded with -1 to 10 columns. Afterwards a pending cursor request from
    /// check_dem_key_csr_pos_set is applied.
    /// </summary>
    private void check_dim_key_get()
    {
        int i, x, y;
        int keylist_end = 0;

        check_key_dim_min_idx = -1;
        check_key_dim_x = check_key_dim_y = 0;
        check_key_dim_x_max = check_key_dim_y_max = 0;

        while (keylist_end == 0)
        {
            i = chk_dim_near_idx(check_key_dim_min_idx);
            // The first button found only sets the start index; the shared block below places it
            // at column 0, row 0.
            if (check_key_dim_min_idx == -1 && i != -1)
            {//初回
                check_key_dim_sx = 0;
                check_key_dim_sy = 0;

                check_key_dim_min_idx = i;

            }
            else if (i != -1)
            {
                // Positions are divided by 4, so buttons whose y falls in the same band of 4 share
                // a row.
                x = (int)sys_button_key[i, 0] / 4;
                y = (int)sys_button_key[i, 1] / 4;

                // Example: buttons at quantised y 10, 10 and 12 give row 0 with two buttons and
                // row 1 with one. Columns 2 to 9 of row 0 are set to -1.
                if (y > check_key_dim_min_y)
                {//改行
                    int xx;
                    for (xx = check_key_dim_x; xx < 10; xx++)
                    {
                        check_key_dim_tbl[xx][check_key_dim_y] = -1;
                    }

                    check_key_dim_y++;
                    check_key_dim_y_max = check_key_dim_y;

                    if (check_key_dim_x_max < check_key_dim_x)
                    {
                        check_key_dim_x_max = check_key_dim_x;
                    }
                    check_key_dim_x = 0;
                }

                check_key_dim_min_idx = i;
            }
            else
            {
                keylist_end = 1;
            }

            if (keylist_end == 0 && check_key_dim_min_idx != -1)
            {
                //キーのテーブル
                check_key_dim_tbl[check_key_dim_x][check_key_dim_y] = check_key_dim_min_idx;
                check_key_dim_min_x = (int)sys_button_key[check_key_dim_min_idx, 0] / 4;
                check_key_dim_min_y = (int)sys_button_key[check_key_dim_min_idx, 1] / 4;
                check_key_dim_x++;
            }
        }

        // Closes the last row the same way, so check_key_dim_y_max is the row count and
        // check_key_dim_x_max is the widest row. With no buttons both stay 0.
        if (check_key_dim_x > 0)
        {
            int xx;
            for (xx = check_key_dim_x; xx < 10; xx++)
            {
                check_key_dim_tbl[xx][check_key_dim_y] = -1;
            }

            check_key_dim_y++;
            check_key_dim_y_max = check_key_dim_y;

            if (check_key_dim_x_max < check_key_dim_x)
            {
                check_key_dim_x_max = check_key_dim_x;
            }
        }

        // A pending request is consumed once its wait reaches 0.
        if (check_dim_key_csr_num != -1)
        {
            // A negative wait becomes 0 as soon as the grid holds a button, so the request waits
            // for buttons to appear.
            if (check_dim_key_csr_num_chg_wait < 0 && check_key_dim_x_max > 0 && check_key_dim_y_max > 0)
            {
                check_dim_key_csr_num_chg_wait = 0;
            }

            if (check_dim_key_csr_num_chg_wait == 0)
            {

                /* i で当該行を数える. y を下して, そこに目的の要素があるか走査する
        	*/
                if (check_key_dim_x_max > 0 && check_key_dim_y_max > 0)
                {
                    int xx, yy;
                    i = 0;
                    xx = yy = 0;
                    y = 0;
                    for (; y < check_key_dim_y_max; y++)
                    {
                        //行
                        x = 0;
                        for (; x < check_key_dim_x_max; x++)
                        {//同一行のみ辿る
                         //桁
                            check_key_dim_min_idx = check_key_dim_tbl[x][y];
                            if (check_key_dim_min_idx != -1)
                            {
                                int idx = (int)sys_button_key[check_key_dim_min_idx, KEY_DIR_0];

                                if (idx == check_dim_key_csr_num)
                                {
                                    xx = x;
                                    yy = y;
                                    i = 1;
                                    break;
                                }
                            }
                        }
                        if (i != 0)
                        {
                            break;
                        }
                    }
                    // If no button has the requested value, xx and yy stay 0 and the cursor goes
                    // to the first cell. An empty grid sends it there too, and the request is
                    // dropped either way.
                    check_dim_key_csr_x = xx;
                    check_dim_key_csr_y = yy;
                }
                else
                {
                    check_dim_key_csr_x = check_dim_key_csr_y = 0;
                }
                check_dim_key_csr_num = -1;

            }
            else if (check_dim_key_csr_num_chg_wait > 0)
            {
                // A positive wait counts down by one per call.
                check_dim_key_csr_num_chg_wait--;
            }
        }
    }

    /// <summary>
    /// Returns the active slot with the smallest position key above the key of slot idx, or -1 when
    /// none is left; an idx of -1 starts from the lowest key. Only slots whose column 11 is 10 or
    /// 12 to 42 take part, so repeated calls walk those buttons in key order.
    /// </summary>
    private int chk_dim_near_idx(int idx)
    {
        int i, keyx, keyy;
        int ret_idx = -1;
        int x;
        int cap_idx = 9999999;
        //次の位置を検索する

        keyx = keyy = 0;
        //idx は今回対象の index
        ret_idx = -1;
        if (idx != -1)
        {
            keyx = (int)sys_button_key[idx, 0] / 4;
            keyy = (int)sys_button_key[idx, 1] / 4;
            // The key is quantised y times SYS_KEY_BUTTON_MOVE_END plus quantised x. Example: a
            // button at (100, 40) has keyx 25 and keyy 10, so its key is 10 *
            // SYS_KEY_BUTTON_MOVE_END + 25.
            x = keyy * SYS_KEY_BUTTON_MOVE_END + keyx;
        }
        else
        {
            x = -1;
        }
        for (i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            if (sys_button_key[i, KEY_DIR_0] != ((long)-1))
            {
                switch (((int)sys_button_key[i, 11]))
                {
                    case 10:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 20:
                    case 21:
                    case 22:
                    case 23:
                    case 24:
                    case 25:
                    case 26:
                    case 27:
                    case 28:
                    case 29:
                    case 30:
                    case 31:
                    case 32:
                    case 33:
                    case 34:
                    case 35:
                    case 36:
                    case 37:
                    case 38:
                    case 39:
                    case 40:
                    case 41:
                    case 42:
                        keyx = (int)sys_button_key[i, 0] / 4;
                        keyy = (int)sys_button_key[i, 1] / 4;

                        int puls = keyy * SYS_KEY_BUTTON_MOVE_END + keyx;

                        // The strict greater-than skips the previous button itself, and cap_idx
                        // keeps the smallest key seen so far.
                        if (puls < cap_idx && puls > x)
                        {
                            cap_idx = puls;
                            ret_idx = i;
                        }
                        break;
                }
            }
        }
        return (ret_idx);
    }
    // キー位置を直近の有効キーが検索出来る程度に最適化しておく
    private void sys_key_resize()
    {
        // Grows every active button rectangle into free space, so a point in a gap between buttons
        // still hits one. Each rectangle is first reset from its base copy in columns 4 to 7. Then
        // KEY_DIR_3 passes each try to push every side out by one unit.
        int i;
        int j;
        int k;
        int d;
        //最初に座標補正

        for (i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            int key = (int)sys_button_key[i, KEY_DIR_0];
            if (key != -1)
            {
                sys_button_key[i, 0] = sys_button_key[i, 4];
                sys_button_key[i, 1] = sys_button_key[i, 5];
                sys_button_key[i, 2] = sys_button_key[i, 6];
                sys_button_key[i, 3] = sys_button_key[i, 7];
            }
        }

        for (k = 0; k < KEY_DIR_3; k++)
        {
            for (i = 0; i < KEY_ALL_WORK_IDX; i++)
            {
                int key = (int)sys_button_key[i, KEY_DIR_0];
                if (key != -1)
                {
                    // Sides are tried in the order left, top, right, bottom, and each try starts
                    // from the rectangle as already grown in this pass.
                    for (d = 0; d < 4; d++)
                    {
                        int x1 = (int)sys_button_key[i, 0];
                        int y1 = (int)sys_button_key[i, 1];
                        int x2 = (int)sys_button_key[i, 0] + (int)sys_button_key[i, 2];
                        int y2 = (int)sys_button_key[i, 1] + (int)sys_button_key[i, 3];
                        bool chk = false;

                        switch (d)
                        {
                            case 0: x1--; break;
                            case 1: y1--; break;

                            case 2: x2++; break;
                            case 3: y2++; break;
                        }

                        for (j = 0; j < KEY_ALL_WORK_IDX; j++)
                        {
                            int keyj = (int)sys_button_key[j, KEY_DIR_0];
                            int keyj1 = (int)sys_button_key[j, KEY_DIR_1];

                            // Buttons of type 5 are not obstacles, so other buttons may grow over
                            // them.
                            if (keyj != -1 && i != j && keyj1 != 5)
                            {
                                int x1j = (int)sys_button_key[j, 0];
                                int y1j = (int)sys_button_key[j, 1];
                                int x2j = (int)sys_button_key[j, 0] + (int)sys_button_key[j, 2];
                                int y2j = (int)sys_button_key[j, 1] + (int)sys_button_key[j, 3];

                                // Rectangles are half-open, so edges that only touch do not
                                // overlap. Example: A spans x 0 to 10 and B spans 12 to 22. A
                                // grows right to 11 (11 > 12 fails), then B grows left to 11 (11 <
                                // 11 fails), closing the gap in one pass. On the next pass A's
                                // growth to 12 overlaps B and is refused.
                                if (x1 < x2j && x2 > x1j && y1 < y2j && y2 > y1j)
                                {
                                    chk = true;
                                    break;
                                }
                            }
                        }

                        if (chk == false)
                        {
                            sys_button_key[i, 0] = x1;
                            sys_button_key[i, 1] = y1;
                            sys_button_key[i, 2] = x2 - x1;
                            sys_button_key[i, 3] = y2 - y1;

                        }
                    }
                }
            }
        }

    }
    /// <summary>
    /// Tests point (x, y) against every active button after resizing them; actions other than 1, 2
    /// and 3 return at once, and only 1 and 3 set bits. Each button containing the point adds its
    /// bit (1 shifted by column 11) to icade_joy_mem, and also to the held masks while
    /// icade_btn_on_cnt is above 0. Action 1 also adds trigger bits and sets menu_select_flg. Type
    /// 1 buttons set the selected number to their KEY_DIR_0 value.
    /// </summary>
    private void sys_key_chk(int x, int y, int action)
    {
        int i;
        int onBtnTotal = 0;
        gameSystem.GameLib c = gameLibWork;
        if (action == 1
           || action == 3
           || action == 2
        ) { /*押した*/} else return;


        sys_key_resize();
        for (i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            int ki=(int)sys_button_key[i
                , KEY_DIR_0
            ];
            if (ki != -1)
            {
                if (x >= sys_button_key[i, 0] && x < sys_button_key[i, 0] + sys_button_key[i, 2])
                {
                    if (y >= sys_button_key[i, 1] && y < sys_button_key[i, 1] + sys_button_key[i, 3])
                    {
                        if (action == 1 || action == 3)
                        {
                            bool act = false;
                            long key;
                            switch ((int)sys_button_key[i, KEY_DIR_1])
                            {
                                case 1:
                                    c.selNum = shared_data._selNum
                                        = ki;

                                    act = true;
                                    break;

                                default:
                                    act = true;
                                    break;
                            }
                            // Once one button has added held bits, a later overlapping type 5
                            // button ends the scan without adding its bit.
                            if (onBtnTotal > 0
                                && 5
                                 == (int)sys_button_key[i,
                                  KEY_DIR_1
                                ])
                            {
                                break;
                            }
                            // A non-zero icade_not_flip_flg blocks all bits, as it also does in
                            // icade_joy_data_get.
                            if (act && icade_not_flip_flg == 0)
                            {
                                key = ((long)1) << ((int)sys_button_key[i, 11]);

                                if (icade_btn_on_cnt > 0)
                                {
                                    //		gameLibWork.joyをkeyをフラグに足し算する、
                                    gameLibWork.joy |= key;
                                    //		gameLibWork.joyAddをkeyをフラグに足し算する。
                                    gameLibWork.joyAdd |= key;

                                    if (action == 1)
                                    {
                                        gameLibWork.joyTrg |= key;
                                        gameLibWork.joyAddTrg |= key;

                                        shared_data.menu_select_flg = 1;
                                    }

                                    onBtnTotal++;
                                }
                                //	icade_joy_memをkeyをフラグに足し算する。
                                icade_joy_mem |= key;
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Column 14 is a lifetime counter: each call takes one off and frees the slot at 0 or below. A
    /// button therefore stays registered only while its counter keeps being set again.
    /// </summary>
    private void sys_key_time_chk()
    {
        int i;

        for (i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            int ki = (int)sys_button_key[i, KEY_DIR_0];
            if (ki != -1)
            {
                sys_button_key[i, 14]--;
                if (sys_button_key[i, 14] <= ((long)0))
                {
                    sys_button_key[i, KEY_DIR_0] = ((long)-1);
                }
            }
        }
    }


    /// <summary>
    /// Stores the number and tag of the current request; tag 1 also turns on grid mode for this
    /// frame. Both dim_key_flg and tag_typ_flg are cleared at the end of dim_key_move_ctrl, so
    /// requests must be repeated for every frame they should hold.
    /// </summary>
    private void sys_key_req_num_tag(int num, int tag)
    {
        if (tag != 0)
        {
            switch (tag)
            {
                case 1:
                    dim_key_flg = 1;
                    break;
            }
            // A tag t sets bit 1 << (t & KEY_DIR_19); the flags tested in this file are single
            // bits such as 0x80 (bit 7) and 0x800 (bit 11).
            tag_typ_flg |= 1 << (tag & KEY_DIR_19);
        }
        sys_key_req_num = num;
        sys_key_req_tag = tag;
    }

    // b-ボタン データ初期化(sys_save 部のみ)
    private void icade_btn_data_init()
    {
        int i;
        gameSystem.GameLib c = gameLibWork;
        short[] initA = new short[] {
		9
	,	11
	,	4
	,	8
	,	10
	,	7
	,	5
	,	-1
	};

        // Writes the seven default entries into save slots 102 to 108; the -1 ends the loop and is
        // not written. Each value is a function index that icade_joy_data_work_set searches for.
        for (i = 0; initA[i] != -1; i++)
        {
            gameLibWork.sys_save[i + 102] = (sbyte)initA[i];
        }
    }
    /// <summary>
    /// True when any of save slots 102 to 108 is 0, which marks the mapping as not set up; the loop
    /// also covers slot 102.
    /// </summary>
    private bool icade_btn_data_init_chk()
    {
        bool chk = false;

        if (gameLibWork.sys_save[102] == 0)
        {//102~108:icadeの初期化済みチェック用を未使用で全部ゼロ
            chk = true;//未初期化
        }
        else
        {
            for (int i = 102; i <= 108; i++)
            {
                if (gameLibWork.sys_save[i] == 0)
                {
                    chk = true;//未初期化
                    break;
                }
            }
        }
        return chk;
    }

    /// <summary>
    /// The grid has to be rebuilt before the move control reads it, so these two calls must stay in
    /// this order.
    /// </summary>
    private void icade_key_ctrl()
    {
        check_dim_key_get();//状態を更新

        dim_key_move_ctrl();//移動等の処理を行う
    }
    // アクション リクエスト クリア
    private void icase_joy_act_clr()
    {
        int i;
        // Clears every action request; 0 means none.
        for (i = 0; i < KEY_DIR_0; i++)
        {
            icade_joy_act[i] = 0;
        }
    }
    // 外部入力でキー代替する要求
    private void xplay_btn_act_req(int keyCode, int type)
    {
        // icade_key_code_tbl_idx_get
        int tb = icade_key_code_tbl_idx_get(keyCode);
        // icade_key_code_idx_get
        if (tb != -1)
        {
            // The key code is first turned into a table index and then into a function index; a
            // code with no table entry (-1) is ignored.
            int idx = icade_key_code_idx_get(tb);
            icase_joy_act_req_set(idx, type);
        }
    }
    //代替アクション指示 ( idx はボタン位置)
    private void icase_joy_act_req(int idx, int type)
    {
        // idx is a save slot; only slots 102 to 108 hold a mapping, and the function stored there
        // gets the request.
        if (idx >= 102 && idx <= 108)
        {
            int joyIdx = gameLibWork.sys_save[idx];
            icase_joy_act_req_set(joyIdx, type);
        }
    }
    // 代替アクション指示 ( idx は 4 ~ KEY_DIR_0 未満)
    private void icase_joy_act_req_set(int idx, int type)
    {
        // Only functions from 4 to KEY_DIR_0 - 1 that accept actions take a request. The type is
        // stored plus 1, so 0 still means none.
        if (idx >= 4 && idx < KEY_DIR_0
        && icade_joy_act_chk[idx] != (sbyte)0)
        {
            icade_joy_act[idx] = (sbyte)(type + 1);
        }
    }
    // アクション用 joy 取得
    private long icase_joy_act_chk(int idx)
    {
        int tbIdx;
        long rtn = 0;

        // Function idx reads the row icade_joy_data_idx[idx] of icade_joy_tbl.
        tbIdx = icade_joy_data_idx[idx];

        // Action-capable functions give bits only on request: request type t picks column t - 1,
        // and no request gives 0. Other functions always give column 0.
        if (icade_joy_act_chk[idx] != (sbyte)0)
        {
            int ty = (int)icade_joy_act[idx];
            if (ty > 0)
            {
                rtn = icade_joy_tbl[tbIdx][ty - 1];	// act
            }
        }
        else
        {
            rtn = icade_joy_tbl[tbIdx][0];	// act なし
        }
        return (rtn);
    }
    // 代替テーブル取得
    private void icade_joy_data_work_set()
    {
        int i, j, ii;
        sbyte[] code_actA = new sbyte[]{
		(sbyte)0	, (sbyte)0	, (sbyte)0	, (sbyte)1	, (sbyte)1	, (sbyte)1	, (sbyte)1
	};
        gameSystem.GameLib c = gameLibWork;

        // Functions 0 to 3 read rows 0 to 3 and never take actions.
        icade_joy_data_idx[0] = (sbyte)0;
        icade_joy_data_idx[1] = (sbyte)1;
        icade_joy_data_idx[2] = (sbyte)2;
        icade_joy_data_idx[3] = (sbyte)3;
        icade_joy_act_chk[0] = (sbyte)0;
        icade_joy_act_chk[1] = (sbyte)0;
        icade_joy_act_chk[2] = (sbyte)0;
        icade_joy_act_chk[3] = (sbyte)0;
        // Each function from 4 up reads the row of the save slot that names it: slot 102 + jj
        // gives row 4 + jj, and code_actA[jj] allows actions for slots 105 to 108. Example: with
        // the defaults, slot 104 holds 4, so function 4 gets row 6 and no actions. A function that
        // no slot names keeps its earlier entries, and when two slots name it the lower slot wins.
        for (i = 4; i < KEY_DIR_0; i++)
        {
            ii = -1;
            for (j = 102; j <= 108; j++)
            {// j -- jj 読み取りボタン位置
                if (gameLibWork.sys_save[j] == i)
                {
                    ii = j;
                    break;
                }
            }
            if (ii != -1)
            {
                int jj = ii - 102;
                icade_joy_data_idx[i] = (sbyte)(4 + jj);
                icade_joy_act_chk[i] = code_actA[jj];
            }
        }
        icase_joy_act_clr();
    }
    /// <summary>
    /// Returns the OR of the bits of selected button btnNum, or of every selected button when
    /// btnNum is KEY_DIR_0 or more (mask 0x0FFF covers bits 0 to 11). Example: btnNum 5 gives mask
    /// 32, so only button 5 is read. Table values -2 and -3 set code_escape_on and code_menu_on
    /// instead of giving bits. Both flags are cleared on entry, so callers read them right after
    /// the call.
    /// </summary>
    private long icade_joy_data_get(int btnNum)
    {
        long rtn = 0;	// joy 値を return する
        code_escape_on = code_menu_on = false;
        if (btnNum < 0
         || icade_not_flip_flg != 0
        ) {
            return (0);
        }
        int cnt;
        int i;
        if (btnNum >= KEY_DIR_0)
        {	//全部
            cnt = 0x0FFF;
        }
        else
        {
            cnt = (1 << btnNum);
        }
        for (i = 0; i < KEY_DIR_0; i++)
        {
            if ((cnt & (1 << i)) != 0
                && icade_button_selected[i]// 選択
            )
            {
                // オプション機能のボタン条件
                long joyChk = icase_joy_act_chk(i);
                if (joyChk == -2)
                {
                    // escape設定
                    code_escape_on = true;
                }
                else if (joyChk == -3)
                {
                    // menu設定
                    code_menu_on = true;
                }
                else
                {
                    if (joyChk != 0)
                    {
                        rtn |= joyChk;	// 代替フラグ有り
                    }
                }
            }
        }
        return rtn;	/* カーソル側指示 使用*/
    }
    //sys_button_key[i][typ] が dat の登録を検索する
    private int sys_button_key_idx_get(int typ	//	sys_button_key[i][typ]
    , int dat)
    {
        int i;
        int rtn = -1;
        // Returns the lowest active slot whose column typ equals dat, or -1 when there is none.
        for (i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            if (sys_button_key[i, KEY_DIR_0] != ((long)-1))
            {
                if (sys_button_key[i, typ] == dat)
                {
                    rtn = i;
                    break;
                }
            }
        }
        return (rtn);
    }
    /// <summary>
    /// Returns the bit of the first active button of type tag, 1 shifted by its column 11. Tag 0, a
    /// missing button or a column 11 of 0 gives 0. Example: a column 11 of 6 gives 64.
    /// </summary>
    private long dim_key_tag_joy_get(int tag)
    {
        long rtn = 0;	// 返す代替値
        if (tag != 0)
        {
            int idx = sys_button_key_idx_get(KEY_DIR_1, tag);	// sys_button_key[i][1] == tag の登録を検索
            if (idx != -1)
            {
                int ky = (int)sys_button_key[idx, 11];	//		値 を参照する
                if (ky != 0)
                {
                    rtn = ((long)1) << ky;
                }
            }
        }
        return (rtn);
    }
    //Tagの方向のボタン番号を返す
    private long dim_key_tag_dir_btn_get(int tagFlg)
    {
        long rtn = 0;
        int i = 0;
        // At most two tags are looked up: up (7) or else down (9), then left (10) or else right
        // (8). Each applies only when its bit is in tagFlg and its icade_button_selected entry is
        // set; tag 0 adds nothing.
        if ((tagFlg & 0x80) != 0
            && icade_button_selected[0])
        {
            i = 7;
        }
        else if ((tagFlg & SYS_KEY_BUTTON_OFF) != 0
            && icade_button_selected[2])
        {
            i = 9;
        }
        rtn |= dim_key_tag_joy_get(i);
        i = 0;
        if ((tagFlg & SYS_KEY_BUTTON_MOVE_END) != 0
            && icade_button_selected[3])
        {
            i = 10;
        }
        else if ((tagFlg & SYS_KEY_BUTTON_ON) != 0
        && icade_button_selected[1])
        {
            i = 8;
        }
        rtn |= dim_key_tag_joy_get(i);
        return (rtn);
    }
    /// <summary>
    /// Returns the KEY_DIR_0 value of the button in grid cell (x, y), or -1 for an empty cell.
    /// </summary>
    private int icade_pos_num_get(int x, int y)
    {
        int idx, rtn;
        gameSystem.GameLib c = gameLibWork;
        idx = check_key_dim_tbl[x][y];
        rtn = -1;
        if (idx != -1)
        {
            rtn = (int)sys_button_key[idx, KEY_DIR_0];
        }
        return (rtn);
    }

    /// <summary>
    /// Selects the button in cell (x, y) in both gameLibWork and shared_data, playing the cursor
    /// sound only when snd is non-zero. An empty cell changes nothing.
    /// </summary>
    private void icade_csr_move_num_set(int x, int y, int snd)
    {
        int num;
        gameSystem.GameLib c = gameLibWork;
        num = icade_pos_num_get(x, y);
        if (num >= 0)
        {
            c.selNum = shared_data._selNum = num;
            if (snd != 0)
            {
                snd_req_sub(c, KEY_DIR_1, 1);		// 音を鳴らす
            }
        }
    }
}
