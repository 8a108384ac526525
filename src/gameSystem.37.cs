/*
 * Interprets parts of the game's byte-coded script held in app.scr_data, which is read as a signed
 * byte array and masked to 0..255 before use. scr_action_chk_sub walks a block of records and
 * tests each one's conditions: flags, variables, items, the selected character and values in
 * scr_hensu[294]/[295]. It can run a record's actions, collect every record's address for map
 * building, or resume from a saved position. chk_scr_dat and chk_scr_msg locate a numbered message
 * label, and cmd_dat_get splits "name=value" tokens that msg_game_set turns into battle-event
 * settings. btl_wait_jyoken_chk later tests the wait conditions stored that way against a trigger
 * code and resets them through btl_wait_jyoken_reset once they are met.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

public partial class gameSystem
{
        /// <summary>
        /// Reads the two bytes at idx and idx+1 into app.get_w and app.get_w2 and decodes them by
        /// mode. Mode 0 yields one byte value. Mode 1 yields a 16-bit little-endian value. Mode 2
        /// yields only the target address of a label reference, or -1. A first byte from 0xFC to
        /// 0xFE marks a label reference whose index is built from its low two bits and the second
        /// byte. The results also stay in the app fields, where they can be read after the call.
        /// </summary>
        int get_scr_code(GameLib app, int idx, int mode)
        {
                app.get_w = (app.scr_data[idx] & 0xFF);
                app.get_w2 = (app.scr_data[idx + 1] & 0xFF);
                if (mode == 0)
                {
                        // In mode 0 the pair 0xFF 0xFC is the end marker of a script area, and
                        // chk_scr_dat stops its scan on it.
                        if(app.get_w == 0xFF && app.get_w2 == 0xFC) {
                                return 0xFF;
                        }

                        // 0xFF is excluded, so only 0xFC, 0xFD and 0xFE start a label reference.
                        // For bytes FD 05 the label index is ((0xFD & 3) << 8) + 5 = 256 + 5 =
                        // 261, and the value comes from scr_data at scr_label[261].
                        if (app.get_w != 0xFF && app.get_w >= 0xFC)
                        {
                                app.get_lidx = ((app.get_w & 3) << 8) + app.get_w2;
                                // In mode 0 only the single byte at the label's target is fetched,
                                // so a reference acts like the byte it points to.
                                app.get_w = app.scr_data[app.scr_label[app.get_lidx]] & 0xFF;
                        }
                }
                else if (app.get_w != 0xFF && app.get_w >= 0xFC)
                {
                        app.get_lidx = ((app.get_w & 3) << 8) + app.get_w2;
                        // Mode 2 returns the script offset stored for the label without reading
                        // scr_data, which callers can use as a jump address.
                        if (mode == 2)
                        {
                                return app.scr_label[app.get_lidx];
                        }
                        // The low byte comes from the target and the high byte from the byte after
                        // it, so the target holds a little-endian 16-bit value.
                        app.get_w = app.scr_data[app.scr_label[app.get_lidx]] & 0xFF;
                        app.get_w += (app.scr_data[app.scr_label[app.get_lidx] + 1] & 0xFF) << 8;
                        // The mask keeps the result in 0..0xFFFF, so both bytes together never
                        // give a negative number.
                        app.get_w &= 0xFFFF;
                }
                else
                {
                        if (mode == 2)
                        {
                                // Mode 2 asks for a label only, so a plain value is reported as -1
                                // and not as a number.
                                return -1;
                        }
                        // A plain pair is little-endian. Bytes 34 12 give 0x34 + (0x12 << 8) =
                        // 0x1234.
                        app.get_w += app.get_w2 << 8;
                        app.get_w &= 0xFFFF;
                }
                return app.get_w;
        }
        /// <summary>
        /// Returns the unsigned value of one script byte. The scr_data entries are signed bytes, so
        /// the mask turns -1..-128 into 255..128 and lets callers compare against codes such as
        /// 0xE6 or 0xFE. The -1 start value is overwritten before it is returned.
        /// </summary>
        int get_byte_code(GameLib app, int idx)
        {
                var ret = -1;
                ret = app.scr_data[idx] & 0xFF;
                return ret;
        }
        /// <summary>
        /// Resets the message window state before a new message: the four text lines and their
        /// counters, selection and input counters, random-line and cursor state, the wait counters
        /// and the three a_msg buffers. It also sets the text start position and msgFlg for the
        /// current window layout.
        /// </summary>
        void scr_msg_clr(GameLib app)
        {
                int i;
                // Two-entry tables indexed by scr_hensu[7], so that variable must be 0 or 1 when
                // this runs. With scr_hensu[7] = 1 the text starts at x = 0x4c, y = 0xbf and
                // msgFlg becomes 0x430.
                var dat = new int[] { 0x40, 0x4c };
                var dat2 = new int[] { 0xba, 0xbf };
                var dat3 = new short[] { 0x608, 0x430 };
                // Four message lines are cleared; scr_msg and scr_msg_cnt must hold at least four
                // entries.
                for (i = 0; i < 4; i++)
                {
                        app.scr_msg[i] = string.Empty;
                        app.scr_msg_cnt[i] = 0;
                }
                // fukidasi_ctrl is called with 0xfe before the counters below are reset.
                fukidasi_ctrl(app, 0xfe);
                app.scr_msg_put_cnt = 0;
                app.scr_msg_cnt_max = 0;
                // rnd_line_sta starts above rnd_line_end (10 against 0) and rnd_idx and can_idx
                // start at -1, so no line range or index is selected after a reset.
                app.rnd_line_sta = 10;
                app.rnd_line_end = 0;
                app.rnd_idx = -1;
                app.can_idx = -1;
                app.kaiwa_sel_flg = 0;
                app.sel_cnt = app.sel_idx = app.uin_cnt = app.uin_cnt_max = 0;
                app.scr_msg_wait_cnt = 0;
                app.scr_msg_wait = 0;
                app.scr_msg_line = 0;
                app.scr_msg_x = dat[app.scr_hensu[7]];
                app.scr_msg_y = dat2[app.scr_hensu[7]];
                app.uin_posi[0][2] = 0;
                app.msgFlg = dat3[app.scr_hensu[7]];
                app.cur_center_flg = 0;
                app.cur_msg_len = 0;
                // msg_null_flg starts at 1 after a reset.
                app.msg_null_flg = 1;
                app.scr_msg_up_flg = 0;
                app.a_msg[0].Length = 0;
                app.a_msg[1].Length = 0;
                app.a_msg[2].Length = 0;
                app.sync_time = 90;
                app.scr_yad_flg = 0;
                app.scr_tp_add_flg = 0;
                // scr_font_size and scr_msg_user_x are set to -1 here.
                app.scr_font_size = -1;
                app.scr_msg_user_x = -1;
                app.scr_work32 = 0;
        }
        /// <summary>
        /// Returns the value that chk_hensu compares for variable hensu_no. In most cases this is
        /// just scr_hensu[hensu_no]. Variable 91 is handled apart as a membership test over the
        /// list scr_hensu[269..274].
        /// </summary>
        int hensu_chk_data_get(GameLib app, int hensu_no, int num)
        {
                int i;
                int ret = app.scr_hensu[hensu_no];
                
                switch (hensu_no)
                {
                        // For variable 91 the result is num when num appears in the six entries
                        // scr_hensu[269..274], and -1 otherwise. With those entries {3, 5, -1, -1,
                        // -1, -1} and num = 5 the result is 5, so an "equal" test passes. With num
                        // = 4 it returns -1 and fails.
                        case 91:
                                ret = -1;
                                for (i = 0; i < 6; i++)
                                {
                                        if (app.scr_hensu[269 + i] == num)
                                        {
                                                ret = num;
                                                break;
                                        }
                                }
                                break;
                }
                return ret;
        }
        /// <summary>
        /// Compares a script variable with num using the operator code that scr_action_chk_sub
        /// reads from the script: 251 &gt;=, 250 &lt;=, 249 &gt;, 248 &lt;, 247 ==, 246 !=. Returns
        /// 1 when the comparison holds. It returns 0 when it fails or when mode is not one of these
        /// six codes.
        /// </summary>
        int chk_hensu(GameLib app, int hensu_no, int num, int mode)
        {
                // The value is taken through hensu_chk_data_get, so variable 91 compares a
                // list-membership result and not the stored value.
                var num2 = hensu_chk_data_get(app, hensu_no, num);
                switch (mode)
                {
                        case 251:
                                if (num2 >= num)
                                {
                                        return 1;
                                }
                                break;
                        case 250:
                                if (num2 <= num)
                                {
                                        return 1;
                                }
                                break;
                        case 249:
                                if (num2 > num)
                                {
                                        return 1;
                                }
                                break;
                        case 248:
                                if (num2 < num)
                                {
                                        return 1;
                                }
                                break;
                        case 247:
                                if (num2 == num)
                                {
                                        return 1;
                                }
                                break;
                        case 246:
                                if (num2 != num)
                                {
                                        return 1;
                                }
                                break;
                }
                return 0;
        }
        /// <summary>
        /// Tests an item condition: returns 1 when item_chk with mode 2 returns exactly param.
        /// item_chk_cnt is set first, so the count is in place before item_chk runs, and the field
        /// keeps that count after the call.
        /// </summary>
        int chk_data(GameLib app, int chk_code, int param, int cnt)
        {
                var ret = 0;
                app.item_chk_cnt = cnt;
                if (item_chk(app, chk_code, 2) == param)
                {
                        ret = 1;
                }
                return ret;
        }
        /// <summary>
        /// Same comparison as chk_hensu, but on scr_flg[flg_no] and with codes 245 &gt;=, 244
        /// &lt;=, 243 &gt;, 242 &lt;, 241 ==, 240 !=. Any other mode returns 0.
        /// </summary>
        int chk_flg(GameLib app, int flg_no, int num, int mode)
        {
                var num2 = app.scr_flg[flg_no];
                switch (mode)
                {
                        case 245:
                                if (num2 >= num)
                                {
                                        return 1;
                                }
                                break;
                        case 244:
                                if (num2 <= num)
                                {
                                        return 1;
                                }
                                break;
                        case 243:
                                if (num2 > num)
                                {
                                        return 1;
                                }
                                break;
                        case 242:
                                if (num2 < num)
                                {
                                        return 1;
                                }
                                break;
                        case 241:
                                if (num2 == num)
                                {
                                        return 1;
                                }
                                break;
                        case 240:
                                if (num2 != num)
                                {
                                        return 1;
                                }
                                break;
                }
                return 0;
        }
        /// <summary>
        /// Runs the record walk with chk_mode 0, so actions and parameter collection in matching
        /// records are allowed to take effect.
        /// </summary>
        int scr_action_chk(GameLib app, int start_idx, int base_size, int makFlg)
        {
                return scr_action_chk_sub(app, start_idx, base_size, makFlg, 0);
        }
        
        /// <summary>
        /// Walks a block of script records from start_idx. Each record has a header of base_size
        /// bytes, followed by opcodes, and ends at a byte 0xFF, 0xFE or 0xE6. That ending byte is
        /// also the first header byte of the next record, and 0xFE ends the block. makFlg 0 returns
        /// the first record whose conditions all hold, or -1. makFlg 1 lists every record in the
        /// mak* arrays and returns 0 at the end of the block. makFlg 2 resumes from scr_hensu[2]
        /// and saves where to continue. chk_mode other than 0 blocks the actions and parameter
        /// collection.
        /// </summary>
        int scr_action_chk_sub(GameLib app, int start_idx, int base_size, int makFlg, int chk_mode)
        {
                int i, j;
                int idx, chk, enddat, next_ad, ext_dat, flg_no;
                int pack = 0;
                bool seat;
                int kassenPack = 0;
                int viewArea = 0;
                int dat, ext_cmd;
                int c1, c2, sadr, cnt, gchr_no, ah, hit;
                int shopPack = 0;
                // Start offsets are treated as 16-bit, matching the 16-bit values that
                // get_scr_code builds and the short stored in scr_hensu[2].
                start_idx &= 0xffff;
                // These outputs are cleared on every call, so after a walk they describe only the
                // records seen in that walk.
                app.set_par_flg = 0;
                app.makFlgCnt = 0;
                app.makWorpCnt = 0;
                app.makObjCnt = app.makMstCnt = 0;
                app.makMedalCnt = 0;

                // Resume mode ignores start_idx and continues from the offset saved in
                // scr_hensu[2] by an earlier walk. scr_hensu[3] is cleared here.
                if (makFlg == 2)
                {
                        start_idx = app.scr_hensu[2] & 0xffff;
                        app.scr_hensu[3] = 0;
                        // When the selected character in scr_hensu[11] is neither plyIdx nor 200,
                        // kassenPack makes a record pass only if it also ran opcode 238 or the
                        // gchr_no 0 branch of opcode 232, both of which set pack.
                        if (app.scr_hensu[11] != app.plyIdx && app.scr_hensu[11] != 200)
                        {
                                kassenPack = 1;
                        }
                }
                // sadr keeps the start of the current record and is the value returned or listed
                // for it. start_idx moves on through its opcodes.
                sadr = start_idx;

                // enddat is the leading byte of the current record. A leading 0xE6 marks records
                // that makFlg 1 sorts into the warp, monster, medal and object lists.
                enddat = get_byte_code(app, start_idx);
                if (makFlg == 2)
                {
                        // A saved position that points at the block's 0xFE end clears the saved
                        // offset to 0 and reports no match.
                        if (enddat == 0xfe)
                        {
                                app.scr_hensu[2] = 0;
                                return -1;
                        }
                }
                // chk stays 1 while every condition of the record holds. Any failing test sets it
                // to 0, and later opcodes of the record are still parsed.
                chk = 1;
                viewArea = 0;
                // When the second header byte equals KEY_DIR_1 and scr_flg[2] is nonzero, viewArea
                // is set. It suppresses the side effects of opcodes 235, 234, 233 and 232 but not
                // the condition tests.
                if (get_byte_code(app, start_idx + 1) == KEY_DIR_1 && app.scr_flg[2] != 0)
                {
                        viewArea = 1;
                }
                // Skips the header so that the loop starts at the record's first opcode.
                start_idx += base_size;
                for (;;)
                {
                        next_ad = get_byte_code(app, start_idx);
                        if (next_ad == 0xff || next_ad == 0xfe ||
                                        next_ad == 0xe6)
                        {
                                // When kassenPack is active, a record that passed its tests but
                                // set no pack is rejected here, just before it is judged.
                                if (chk == 1 && kassenPack == 1 && pack == 0)
                                {
                                        chk = 0;
                                }
                                pack = 0;
                                // The walk moves on to the next record when it is listing
                                // everything (makFlg 1) or when this record failed and the block
                                // has not ended. A passing record, or reaching 0xFE, ends the walk
                                // below.
                                if (makFlg == 1 || (chk == 0 && next_ad != 0xFE))
                                {
                                        if (makFlg == 1)
                                        {
                                                if (enddat == 0xe6)
                                                {
                                                        // The high nibble of the fourth header byte chooses
                                                        // the list. For a byte 0xD2 the nibble is 13 and the
                                                        // record goes to makWorpIdx.
                                                        idx = get_byte_code(app, sadr + 3);
                                                        idx >>= 4;
                                                        // Records with a leading 0xE6 are listed only when
                                                        // the nibble equals KEY_DIR_1 or 14 or shopPack is
                                                        // nonzero; other 0xE6 records are skipped.
                                                        if (shopPack != 0 || idx == KEY_DIR_1 || idx == 14)
                                                        {
                                                                switch (idx)
                                                                {
                                                                        case 13:
                                                                                // A record whose conditions failed is entered as 0
                                                                                // and not left out, so positions in each list still
                                                                                // follow the order of the records. The warp,
                                                                                // monster, medal and object lists have no count
                                                                                // limit here, so their arrays must be large enough
                                                                                // for every such record in the block.
                                                                                app.makWorpIdx[app.makWorpCnt] = (chk == 1) ? sadr : 0;
                                                                                app.makWorpCnt++;
                                                                                break;
                                                                        case 1:
                                                                                app.makMstIdx[app.makMstCnt] = (chk == 1) ? sadr : 0;
                                                                                app.makMstCnt++;
                                                                                break;
                                                                        case 14:
                                                                                app.makMedalIdx[app.makMedalCnt] = (chk == 1) ? sadr : 0;
                                                                                app.makMedalCnt++;
                                                                                break;
                                                                        default:
                                                                                app.makObjIdx[app.makObjCnt] = (chk == 1) ? sadr : 0;

                                                                                app.makObjCnt++;
                                                                                break;
                                                                }
                                                        }
                                                }
                                                else if (app.makFlgCnt < 150)
                                                {
                                                        app.makFlgIdx[app.makFlgCnt++] = (chk == 1) ? sadr : 0;
                                                }
                                                // In listing mode the block end returns 0 after the
                                                // last record has been entered.
                                                if (next_ad == 0xFE)
                                                {
                                                        return (0);
                                                }
                                        }
                                        // State is reset for the next record, which starts at the
                                        // ending byte just read. Its viewArea is judged from its
                                        // own second header byte.
                                        chk = 1;
                                        viewArea = 0;
                                        if (get_byte_code(app, start_idx + 1) == KEY_DIR_1 && app.scr_flg[2] != 0)
                                        {
                                                viewArea = 1;
                                        }
                                        sadr = start_idx;
                                        start_idx += base_size;
                                        enddat = next_ad;
                                        shopPack = 0;
                                        continue;
                                }
                                // Resume mode saves the offset of the byte that ended this record,
                                // which is the start of the next record. The next makFlg 2 call
                                // continues there, or stops if that byte is 0xFE.
                                if (makFlg == 2)
                                {
                                        app.scr_hensu[2] = (short)start_idx;
                                }
                                // Returns the start of the matching record. A failed last record
                                // that ran into 0xFE gives -1.
                                if (chk != 0)
                                {
                                        return (sadr);
                                }
                                return (-1);
                        }

                        // i becomes the length of the opcode handled by the switch and is added to
                        // start_idx after it. ext_cmd and i are cleared for each opcode.
                        ext_cmd = 0;
                        i = 0;
                        switch (next_ad)
                        {
                                // 253 expects each listed flag to be set and 252 expects each to
                                // be zero. They share the list walk below.
                                case 253:
                                        ext_cmd = 1;
                                        goto case 252;
                                case 252:
                                        if (next_ad == 252)
                                        {
                                                ext_cmd = 0;
                                        }
                                        // The flag numbers follow the opcode until a byte of 0xE6
                                        // or more. Each number is tested on the loop pass after it
                                        // is read, so the last one is tested on the pass that
                                        // meets the end byte. i ends on that byte, which starts
                                        // the next opcode.
                                        flg_no = -1;
                                        i = 1;
                                        do
                                        {
                                                if (flg_no != -1)
                                                {
                                                        if (ext_cmd != 0)
                                                        {
                                                                // For flags 6..9, "set" means the bit numbered
                                                                // scr_flg[10] is on. The expected value is the flag
                                                                // with that bit forced on, so they are equal only if
                                                                // the bit was already on. Example: scr_flg[10] = 2
                                                                // and scr_flg[7] = 5 gives 5 | 4 = 5, which passes;
                                                                // scr_flg[7] = 1 expects 5 and fails.
                                                                if (flg_no >= 6 && flg_no <= 9)
                                                                {
                                                                        ext_cmd = (app.scr_flg[flg_no] | 1 << app.scr_flg[10]);
                                                                }
                                                                else
                                                                {
                                                                        // Outside flags 6..9, "set" means exactly 1. Any
                                                                        // other nonzero value fails opcode 253.
                                                                        ext_cmd = 1;
                                                                }
                                                        }
                                                        if (app.scr_flg[flg_no] != ext_cmd)
                                                        {
                                                                chk = 0;
                                                        }
                                                }
                                                next_ad = get_byte_code(app, start_idx + i);
                                                if (next_ad < 0xE6)
                                                {
                                                        flg_no = get_byte_code(app, start_idx + i);
                                                        i++;
                                                }
                                        } while (next_ad < 0xE6);
                                        break;
                                case 240:
                                case 241:
                                case 242:
                                case 243:
                                case 244:
                                case 245:
                                        // Flag comparison: opcode, flag number, value, three bytes
                                        // in all, with the opcode passed to chk_flg as the
                                        // operator.
                                        ext_dat = next_ad;
                                        next_ad = get_byte_code(app, start_idx + 1);
                                        dat = get_byte_code(app, start_idx + 2);
                                        if (chk_flg(app, next_ad, dat, ext_dat) == 0)
                                        {
                                                chk = 0;
                                        }
                                        i = 3;
                                        break;
                                case 246:
                                case 247:
                                case 248:
                                case 249:
                                case 250:
                                case 251:
                                        // Variable comparison in the same three-byte layout,
                                        // checked by chk_hensu. The variable number is a single
                                        // byte, so only scr_hensu[0..255] can be tested here.
                                        ext_dat = next_ad;
                                        next_ad = get_byte_code(app, start_idx + 1);
                                        dat = get_byte_code(app, start_idx + 2);
                                        seat = true;

                                        if (next_ad == 0x133 && ext_dat == 247)
                                        {
                                                if (app.scr_flg[230 + dat] == 0)
                                                {
                                                        app.scr_hensu[0x133] = (short)chk_event(app, 4, app.scr_hensu[0x12b]);
                                                }
                                                else
                                                {
                                                        app.scr_hensu[0x133] = 9999;
                                                }
                                        }
                                        if (seat != false)
                                        {
                                                if (chk_hensu(app, next_ad, dat, ext_dat) == 0)
                                                {
                                                        chk = 0;
                                                }
                                        }
                                        i = 3;
                                        break;
                                // Item condition: table selector at +1, offset inside that table
                                // at +2, expected result at +3, then an optional count byte at +4
                                // that is present only if it is below 0xE6. With no count byte the
                                // count is 1 and the opcode is four bytes long.
                                case 239:
                                        cnt = 1;
                                        ext_cmd = get_byte_code(app, start_idx + 1);
                                        next_ad = get_byte_code(app, start_idx + 2);
                                        ext_dat = get_byte_code(app, start_idx + 3);
                                        i = 4;
                                        dat = get_byte_code(app, start_idx + 4);
                                        if (dat < 0xE6)
                                        {
                                                cnt = dat;
                                                i++;
                                        }

                                        // The item code is item_base_tbl[selector] + offset, and
                                        // it passes when item_chk in mode 2 gives the expected
                                        // result.
                                        if (chk_data(app, item_base_tbl[ext_cmd] + next_ad,
                                                        ext_dat, cnt) == 0)
                                        {
                                                chk = 0;
                                        }
                                        break;
                                // Character list test: 237 compares scr_hensu[10] and 238 compares
                                // scr_hensu[11] with each listed byte. 238 also sets pack, which
                                // is what kassenPack requires.
                                case 238:
                                        pack = 1;
                                        goto case 237;
                                case 237:
                                        ah = next_ad - 237;
                                        i = 1;
                                        hit = 0;
                                        app.chkChrHit = -1;
                                        do
                                        {
                                                ext_cmd = get_byte_code(app, start_idx + i);
                                                if (ext_cmd < 0xE6)
                                                {
                                                        // chkChrHit receives the position of the matching
                                                        // list entry, 0 for the first one. If several
                                                        // entries match, the last match wins, and it stays
                                                        // -1 when none matches.
                                                        if (app.scr_hensu[10 + ah] == (short)ext_cmd)
                                                        {
                                                                hit = 1;
                                                                app.chkChrHit = i - 1;
                                                        }
                                                }
                                                else
                                                {
                                                        // At the end byte the result counts only if earlier
                                                        // tests passed, so a hit cannot undo an earlier
                                                        // failure. i is left on the end byte.
                                                        if (chk != 0)
                                                        {
                                                                chk = hit;
                                                        }
                                                        break;
                                                }
                                                i++;
                                        } while (true);
                                        break;
                                case 231:
                                        // Compares scr_hensu[294] and scr_hensu[295] with two
                                        // values given as bytes times 60. Bytes 2 and 3 require
                                        // exactly 120 and 180.
                                        dat = next_ad = get_byte_code(app, start_idx + 1);
                                        seat = false;
                                        i = 4;
                                        cnt = get_byte_code(app, start_idx + 2) * 60;
                                        j = get_byte_code(app, start_idx + 3) * 60;
                                        // When the first operand byte masked with KEY_DIR_3 equals
                                        // 1, two more bytes give widths, also times 60, and the
                                        // test becomes an inclusive range. Bytes 2, 3, 1, 1 accept
                                        // 120..180 and 180..240, and the opcode is six bytes long.
                                        if ((next_ad & KEY_DIR_3) == 1)
                                        {
                                                i = 6;
                                                c1 = get_byte_code(app, start_idx + 4) * 60;
                                                c2 = get_byte_code(app, start_idx + 5) * 60;

                                                if (app.scr_hensu[294] >= cnt &&
                                                                app.scr_hensu[294] <= (cnt + c1) &&
                                                                app.scr_hensu[295] >= j &&
                                                                app.scr_hensu[295] <= (j + c2))
                                                {
                                                        seat = true;
                                                }
                                        }
                                        else if (app.scr_hensu[294] == cnt &&
                                                        app.scr_hensu[295] == j)
                                        {
                                                seat = true;
                                        }

                                        if (seat == false)
                                        {
                                                chk = 0;
                                        }
                                        break;
                                case 236:
                                        // Parameter list: the opcode is followed by bytes below
                                        // 0xE6 that go into makParDat when all tests so far
                                        // passed. set_par_flg stays set even if a later condition
                                        // in the same record fails, until the next call clears it.
                                        if (chk != 0)
                                        {
                                                app.makParCnt = 0;
                                                app.set_par_flg = 1;
                                        }
                                        i = 1;
                                        do
                                        {
                                                next_ad = get_byte_code(app, start_idx + i);
                                                if (next_ad < 0xE6)
                                                {
                                                        if (chk_mode == 0 && chk != 0)
                                                        {
                                                                // makParCnt is not bounded here, so the list must
                                                                // fit makParDat. Values are stored as signed bytes,
                                                                // so bytes above 127 become negative.
                                                                app.makParDat[app.makParCnt++] = (sbyte)next_ad;
                                                        }
                                                }
                                                else
                                                {
                                                        break;
                                                }
                                                i++;
                                        } while (true);
                                        break;
                                case 235:
                                        // Actions run as soon as they are met. An action placed
                                        // before a failing condition in the same record still
                                        // takes effect, so script authors put conditions first.
                                        if (chk_mode == 0 && chk != 0 && viewArea == 0)
                                        {
                                                next_ad = get_byte_code(app, start_idx + 1);
                                                ext_cmd = get_byte_code(app, start_idx + 2);
                                                // For flags 6..9 the value byte only switches the
                                                // bit numbered scr_flg[10]: nonzero turns it on and
                                                // zero turns it off, and the other bits are kept.
                                                // Other flags take the value byte directly.
                                                if (next_ad >= 6 && next_ad <= 9)
                                                {
                                                        if (ext_cmd != 0)
                                                        {
                                                                ext_cmd = (app.scr_flg[next_ad] | 1 << app.scr_flg[10]);
                                                        }
                                                        else
                                                        {
                                                                ext_cmd = (app.scr_flg[next_ad] & ~(1 << app.scr_flg[10]));
                                                        }
                                                }
                                                app.scr_flg[next_ad] = (sbyte)ext_cmd;

                                                // chrMakChk is set by this action and by opcode 234.
                                                app.chrMakChk = true;
                                        }
                                        i = 3;
                                        break;
                                case 234:
                                        if (chk_mode == 0 && chk != 0 && viewArea == 0)
                                        {
                                                next_ad = get_byte_code(app, start_idx + 1);
                                                ext_cmd = get_byte_code(app, start_idx + 2);
                                                // Sets a script variable to a byte: variable number
                                                // at +1 and value at +2, so only scr_hensu[0..255]
                                                // and values 0..255.
                                                app.scr_hensu[next_ad] = (short)ext_cmd;

                                                app.chrMakChk = true;
                                        }
                                        i = 3;
                                        break;
                                case 233:
                                        if (chk_mode == 0 && chk != 0 && viewArea == 0)
                                        {
                                                next_ad = get_byte_code(app, start_idx + 1);
                                                ext_cmd = get_byte_code(app, start_idx + 2);
                                                // Calls item_chk with the two operand bytes as its
                                                // code and mode arguments, and its result is not
                                                // used.
                                                item_chk(app, next_ad, ext_cmd);
                                        }
                                        i = 3;
                                        break;
                                case 232:

                                        // Character list action: the byte at +1 chooses the change
                                        // and the bytes from +2 up to an end byte name gchr
                                        // entries. The whole list is parsed even when the action
                                        // is blocked, so i still reaches the next opcode.
                                        gchr_no = get_byte_code(app, start_idx + 1);
                                        i = 2;
                                        do
                                        {
                                                next_ad = get_byte_code(app, start_idx + i);
                                                if (next_ad < 0xE6)
                                                {
                                                        if (chk_mode == 0 && chk != 0 && viewArea == 0)
                                                        {
                                                                if (gchr_no == 0)
                                                                {
                                                                        // Change 0 clears bit 0x10, resets the character,
                                                                        // calls chr_idx_search for its position, requests a
                                                                        // map redraw and sets pack.
                                                                        app.gchr_flg[next_ad] &= ~0x10;
                                                                        gchr_Reset(app, next_ad);
                                                                        idx = chr_idx_search(app, next_ad,
                                                                                        app.gchr_x[next_ad], app.gchr_y[next_ad], 1);

                                                                        app.map_rewrite_flg = 1;
                                                                        pack = 1;
                                                                }
                                                                else if (gchr_no == 1)
                                                                {
                                                                        // Change 1 turns on bits 0x80, 0x40 and 0x02, and
                                                                        // change 2 turns the same three bits off. Other
                                                                        // change values only skip the list.
                                                                        app.gchr_flg[next_ad] |= 0x82 | 0x40;
                                                                }
                                                                else if (gchr_no == 2)
                                                                {
                                                                        app.gchr_flg[next_ad] &= ~(0x80 | 0x40 | 0x2);
                                                                }
                                                        }
                                                }
                                                else
                                                {
                                                        break;
                                                }
                                                i++;
                                        } while (true);
                                        break;
                        }
                        start_idx += i;
                }
        }
        /// <summary>
        /// Scans forward one byte at a time from start_idx and returns the first offset whose
        /// mode-0 code equals the low byte of chk_dat. Label references are resolved, so a
        /// reference to a matching byte also counts. The scan stops with -1 at the 0xFF 0xFC end
        /// marker, which the script must contain after start_idx.
        /// </summary>
        int chk_scr_dat(GameLib app, int start_idx, int chk_dat)
        {
                int i;
                var dat = chk_dat & 255;
                
                // Both halves are needed: get_scr_code reports any 0xFF first byte as 0xFF, so the
                // byte after it is checked separately for 0xFC.
                while ((i = get_scr_code(app, start_idx, 0)) != 0xFF || (app.scr_data[start_idx + 1] & 0xFF) != 0xFC)
                {
                        if (i == dat)
                        {
                                return (start_idx);
                        }
                        start_idx++;
                }
                return (-1);
        }
        
        /// <summary>
        /// Finds the message whose label matches chknum and returns the offset just after that
        /// label. A label is the byte 92 (ASCII backslash), then a run of number characters, then a
        /// 0 byte. A label number of 9999 matches any chknum. The number that was matched is left
        /// in scr_now_chk_msg, which is -1 when nothing is found.
        /// </summary>
        int chk_scr_msg(GameLib app, int start, int chknum)
        {
                int adr, chk;
                int ret = -1;
                int key;
                System.Text.StringBuilder sb = new System.Text.StringBuilder(string.Empty);
                app.scr_now_chk_msg = -1;
                if (start < 0)
                {
                        // A negative start is taken as its low 16 bits, matching the 16-bit
                        // offsets built by get_scr_code.
                        start &= 65535;
                }
                do
                {
                        start = chk_scr_dat(app, start, 92);

                        if (start >= 0)
                        {
                                adr = 1;
                                chk = 0;
                                do
                                {
                                        key = get_scr_code(app, start + adr, 0);
                                        // Characters from KEY_DIR_SHARP up to '9' (57) are
                                        // collected as the label number. The first code outside
                                        // that range ends the number.
                                        if (key >= KEY_DIR_SHARP && key <= 57)
                                        {
                                                sb.Append((char)key);
                                                adr++;
                                        }
                                        else
                                        {
                                                chk = 1;
                                        }
                                } while (chk == 0);

                                // Only a label whose number ends in a 0 byte is accepted.
                                // Otherwise the search goes on from the byte after the backslash.
                                if (key == 0x00)
                                {
                                        try
                                        {
                                                // A label with no digits, or text that Int32.Parse
                                                // rejects, becomes 0, so it matches a chknum of 0.
                                                key = Int32.Parse(sb.ToString());
                                        }
                                        catch (Exception)
                                        {
                                                key = 0;
                                        }
                                        if (key == chknum || key == 9999)
                                        {
                                                // For backslash, '1', '2', 0 starting at offset 100,
                                                // adr stops at 3 and the result is 100 + 3 + 1 =
                                                // 104, the first byte after the 0.
                                                ret = start + adr + 1;
                                                app.scr_now_chk_msg = key;
                                        }
                                }
                                // The buffer is emptied for each label so that numbers from
                                // different labels do not run together.
                                sb.Length = 0;
                                start++;
                        }

                } while (ret == -1 && start >= 0);
                return ret;
        }
        /// <summary>
        /// Reads one "name=value" token from str starting at idx. The name goes to get_cmd and the
        /// parsed number to get_dat. str_num_idx is left on the byte where the next read must
        /// begin. Returns 0 when another token follows and 1 when the command block ended at a
        /// backslash, which is why msg_game_set loops while the result is 0.
        /// </summary>
        int cmd_dat_get(GameLib app, sbyte[] str, int idx)
        {
                string tt = string.Empty;
                app.str_num_idx = idx;
                var wk = idx;
                app.str_end_cod = '\0';
                var oto_scr_mode = 0;
                var flg = 1;
                // States: 0 looks for the byte that opens a token, 1 collects the name up to '=',
                // 2 collects the value, 3 skips to the next opener or the closing backslash, and 4
                // ends the loop. The input must reach one of these end points, since nothing here
                // checks idx against the array length.
                while (oto_scr_mode < 4)
                {
                        var c = str[idx];
                        switch (oto_scr_mode)
                        {
                                case 0:
                                        if (c == KEY_DIR_28 || c == KEY_DIR_SC_UP)
                                        {
                                                // wk is bumped after this assignment as well, so the
                                                // name starts one byte after the opener.
                                                wk = idx;
                                                oto_scr_mode = 1;
                                        }
                                        wk++;
                                        break;
                                case 1:
                                        if (c == '=')
                                        {
                                                // The name is the bytes between the opener and '=',
                                                // converted from Shift-JIS.
                                                app.get_cmd = sjis_to_unicode(str, wk, idx - wk);
                                                wk = idx + 1;
                                                oto_scr_mode = 2;
                                        }
                                        break;
                                case 2:
                                        if (c == KEY_DIR_SC_UP || c == KEY_DIR_29)
                                        {
                            // The value text includes the byte that ended it. str_num_get is given
                            // ",)" as its list of end characters.
                            tt = sjis_to_unicode(str, wk, idx - wk + 1);
                            app.get_dat = str_num_get(app, tt, 0, ",)");

                            if (c == KEY_DIR_SC_UP)
                            {
                                // An opener right after the value means another token begins at
                                // this byte, so str_num_idx stays on the opener for the next
                                // call's state 0 and the result is 0.
                                app.str_num_idx = idx;
                                flg = 0;
                                oto_scr_mode = 4;
                            }
                            else
                            {
                                oto_scr_mode = 3;
                            }
                        }
                        break;
                    case 3:
                        if (c == '\\')
                        {
                            // A backslash closes the command block and the result stays 1.
                            // str_num_idx is left on the backslash, and msg_game_set then looks at
                            // the byte after it.
                            app.str_num_idx = idx;
                            oto_scr_mode = 4;
                        }
                        else if (c == KEY_DIR_28)
                        {
                            app.str_num_idx = idx;
                            oto_scr_mode = 4;
                            flg = 0;
                        }
                        break;
                }
                idx++;
            }
            return flg;
        }
        /// <summary>
        /// Clears the battle-event settings that scripts can switch on: last-battle and tutorial
        /// flags, the strategy lock, the blinking state, the status display flag and the queue-swap
        /// and charge locks. It also calls btl_que_chr_pos_ini_init.
        /// </summary>
        void btl_eve_work_init(GameLib app)
        {
                app.btl_last_flg = app.btl_tut_flg = 0;
                app.scr_btl_sakusen_lock = 0;
                app.unipar_tenmetu_flg = app.unipar_tenmetu_cnt = 0;
                app.gpst_disp_flg = 0;
                btl_que_chr_pos_ini_init(app);
                app.que_irekae_lock = app.efe_tame_lock = 0;
        }
        /// <summary>
        /// Clears the four battle wait slots that msg_game_set fills. scr_btl_wait_idx = -1 means
        /// no slot is in use, and label -1 means no jump target. It also resets the per-event
        /// settings made by the I, US, ND, OD, EC, TGT, SC, EX and TK commands, so these last only
        /// until the next reset.
        /// </summary>
        void btl_wait_jyoken_reset(GameLib app)
        {
                int i;
                app.scr_btl_wait_idx = -1;
                for (i = 0; i < 4; i++)
                {
                        app.scr_btl_wait[i] = 0;
                        app.scr_btl_wait_chr[i] = 0;
                        app.scr_btl_wait_dat[i] = 0;
                        app.scr_btl_wait_label[i] = -1;
                }
                app.btl_act_ring_ico = 0;
                app.btl_skl_use_select = -1;
                app.btl_chr_no_death = 0;
                app.btl_chr_one_death = 0;
                app.btl_end_chr = -1;
                app.btl_eve_target = -1;
                app.btl_menu_sel_chr = 0;
                app.btl_toki_end_ok = 0;
                app.btl_skl_exe_sel = 0;

                // KEY_DIR_0 is the number of entries in the toki arrays that this loop and the
                // type-15 test in btl_wait_jyoken_chk go through.
                for (i = 0; i < KEY_DIR_0; i++)
                {
                        app.toki_btl_act_ring_ico[i] = 0;
                        app.toki_btl_skl_use_select[i] = -1;
                }
        }
        /// <summary>
        /// Tests the stored wait slots against trigger code trg and returns 1 when they are met.
        /// The slots are checked in order and their results are combined with AND. A slot with a
        /// positive label closes a group: if everything so far holds, the check stops there and
        /// jumps to that label. If not, and more slots follow, the next group starts fresh. On
        /// success the jump label and any character to keep alive are recorded and all slots are
        /// cleared.
        /// </summary>
        int btl_wait_jyoken_chk(GameLib app, int trg)
        {
                int j, p1, p2;
                int dthChr = 0;
                int ret = 0;
                if (app.scr_btl_wait_idx >= 0)
                {
                        ret = 1;
                        int i;
                        int set_chr = -1;
                        int chr;
                        int dat;
                        int nextEvent = -1;
                        for (i = 0; i <= app.scr_btl_wait_idx; i++)
                        {
                                chr = app.scr_btl_wait_chr[i];
                                dat = app.scr_btl_wait_dat[i];
                                nextEvent = app.scr_btl_wait_label[i];

                                // HP is read for the slot's character before the switch, even for
                                // slot types that do not use it, so chr must be a valid index.
                                p1 = app.btl_chr_hp[chr];
                                p2 = app.btl_chr_hp_max[chr];
                                switch (app.scr_btl_wait[i])
                                {
                                        case 1:
                                                if (trg != 0)
                                                {
                                                        ret = 0;
                                                }
                                                break;
                                        case 2:
                                                // Types 2 and 3 hold when the trigger is 1 or 2, the
                                                // character heads the action queue and its turn
                                                // counter equals dat. Type 13 also needs bit 4 of
                                                // its btl_chr_flg to be clear.
                                                if (trg != 1 || chr != app.btl_act_que_tbl[0] || app.btl_chr_turn[chr] != dat)
                                                {
                                                        ret = 0;
                                                }
                                                break;
                                        case 3:
                                                if (trg != 2 || chr != app.btl_act_que_tbl[0] || app.btl_chr_turn[chr] != dat)
                                                {
                                                        ret = 0;
                                                }
                                                break;
                                        case 13:
                                                if (trg != 2 || chr != app.btl_act_que_tbl[0] ||
                                                                app.btl_chr_turn[chr] != dat || (app.btl_chr_flg[chr] & 4) != 0)
                                                {
                                                        ret = 0;
                                                }
                                                break;
                                        case 4:
                                                // Type 4 uses dat as an HP amount, and type 5 uses
                                                // dat as a percent of maximum HP. With a maximum of
                                                // 200 and dat 25, type 5's limit is 200 * 25 / 100 =
                                                // 50, so HP 40 passes and HP 60 fails.
                                                dthChr = dat;
                                                goto case 5;
                                        case 5:
                                                if (app.scr_btl_wait[i] == 5)
                                                {
                                                        dthChr = p2 * dat / 100;
                                                }
                                                if (p1 <= dthChr)
                                                {
                                                        // At 0 HP the condition fails under trigger 3. Under
                                                        // trigger 2 for the acting character, that character
                                                        // is marked so that it is left at 1 HP when the
                                                        // event fires.
                                                        if (p1 <= 0)
                                                        {
                                                                if (trg == 3)
                                                                {
                                                                        ret = 0;
                                                                }
                                                                else if (trg == 2 && chr == app.btl_act_que_tbl[0])
                                                                {
                                                                        set_chr = chr;
                                                                }
                                                        }
                                                }
                                                else
                                                {
                                                        ret = 0;
                                                }
                                                break;
                                        case 6:
                                                // Type 6 holds only under trigger 3 with the
                                                // character at 0 HP or below.
                                                if (p1 > 0 || trg != 3)
                                                {
                                                        ret = 0;
                                                }
                                                break;
                                        case 8:
                                                if (trg == 3)
                                                {
                                                        // Type 8 holds under trigger 3 when every entry from
                                                        // btl_ply_max up to btl_chr_max has 0 HP or below.
                                                        for (j = app.btl_ply_max; j < app.btl_chr_max; j++)
                                                        {
                                                                if (app.btl_chr_hp[j] > 0)
                                                                {
                                                                        ret = 0;
                                                                        break;
                                                                }
                                                        }
                                                }
                                                else
                                                {
                                                        ret = 0;
                                                }
                                                break;
                                        case 7:
                                                // Type 7 is the same all-down test on those entries,
                                                // but for any trigger except 3. Under trigger 2 it
                                                // also keeps the acting character at 1 HP.
                                                if (trg != 3)
                                                {
                                                        for (j = app.btl_ply_max; j < app.btl_chr_max; j++)
                                                        {
                                                                if (app.btl_chr_hp[j] > 0)
                                                                {
                                                                        ret = 0;
                                                                        break;
                                                                }
                                                        }
                                                        if (ret != 0 && trg == 2 && chr == app.btl_act_que_tbl[0])
                                                        {
                                                                set_chr = chr;
                                                        }
                                                }
                                                else
                                                {
                                                        ret = 0;
                                                }
                                                break;
                                        case 9:
                                                if (trg == 3)
                                                {
                                                        // Type 9 holds under trigger 3 when every entry
                                                        // below btl_ply_max has 0 HP or below.
                                                        for (j = 0; j < app.btl_ply_max; j++)
                                                        {
                                                                if (app.btl_chr_hp[j] > 0)
                                                                {
                                                                        ret = 0;
                                                                        break;
                                                                }
                                                        }
                                                }
                                                else
                                                {
                                                        ret = 0;
                                                }
                                                break;
                                        case 12:
                                                // Types 12, 14 and 16 only wait for triggers 6, 7
                                                // and 9. Slot types not handled in this switch do
                                                // not change the result.
                                                if (trg != 6)
                                                {
                                                        ret = 0;
                                                }
                                                break;
                                        case 14:
                                                if (trg != 7)
                                                {
                                                        ret = 0;
                                                }
                                                break;
                                        case 15:
                                                if (trg == 8)
                                                {
                                                        // Type 15 holds under trigger 8 once every
                                                        // toki_btl_act_ring_ico entry is 0.
                                                        for (j = 0; j < KEY_DIR_0; j++)
                                                        {
                                                                if (app.toki_btl_act_ring_ico[j] != 0)
                                                                {
                                                                        ret = 0;
                                                                }
                                                        }
                                                }
                                                else
                                                {
                                                        ret = 0;
                                                }
                                                break;
                                        case 16:
                                                if (trg != 9)
                                                {
                                                        ret = 0;
                                                }
                                                break;
                                }
                                if (nextEvent > 0)
                                {
                                        if (ret != 0)
                                        {
                                                break;
                                        }
                                        // Starting a new group needs a slot after this one. A
                                        // failed last group leaves the result at 0.
                                        if (i + 1 <= app.scr_btl_wait_idx)
                                        {
                                                ret = 1;
                                        }
                                }
                        }
                        if (ret != 0)
                        {
                                // The label comes from the last slot examined, which is the
                                // closing slot of the group that passed or the final slot. A value
                                // of -1 or 0 means there is no jump target.
                                app.btl_eve_jmp_label = nextEvent;
                                app.btl_dth_chr = -1;
                                if (set_chr != -1)
                                {
                                        app.btl_dth_chr = (short)set_chr;
                                        // The marked character's HP is set back to 1 and its index
                                        // kept in btl_dth_chr, which is -1 when nobody was marked.
                                        app.btl_chr_hp[app.btl_dth_chr] = 1;
                                }
                                btl_wait_jyoken_reset(app);
                        }
                }
                return ret;
        }
        /// <summary>
        /// Turns a script character code into a battle index. Codes 210..219 name a value to look
        /// for in scr_hensu[269..273] and give its position, or 0 if it is absent. Codes 220 and
        /// above count from the first free position, the first negative entry or 5. With entries 3,
        /// 5, 1, -1 and code 221 the result is 3 + 1 = 4. Codes below 210 give 0.
        /// </summary>
        int btl_chr_idx_get(GameLib app, int num)
        {
                int i;
                var ret = 0;
                if (num >= 220)
                {
                        for (i = 0; i < 5; i++)
                        {
                                if (app.scr_hensu[269 + i] < 0)
                                {
                                        break;
                                }
                        }
                        ret = (i + (num - 220));
                }
                else if (num >= 210)
                {
                        var pos = num - 210;
                        for (i = 0; i < 5; i++)
                        {
                                if (app.scr_hensu[269 + i] == pos)
                                {
                                        ret = (short)i;
                                        break;
                                }
                        }
                        if (ret >= 5)
                        {
                                ret = 0;
                        }
                }
                return ret;
        }
        /// <summary>
        /// Builds a bit mask of battle indices. Type 210 sets the low btl_ply_max bits. Any other
        /// type sets btl_emy_max bits placed above the player bits. With 3 players and 2 enemies:
        /// 210 gives 0b111 = 7, others give 0b11 &lt;&lt; 3 = 24.
        /// </summary>
        int btl_chr_bit_mask_get(GameLib app, int typ)
        {
                int i, p1;
                if (typ == 210)
                {
                        p1 = 0;
                        for (i = 0; i < app.btl_ply_max; i++)
                        {
                                p1 <<= 1;
                                p1 |= 1;
                        }
                }
                else
                {
                        p1 = 0;
                        for (i = 0; i < app.btl_emy_max; i++)
                        {
                                p1 <<= 1;
                                p1 |= 1;
                        }
                        p1 <<= app.btl_ply_max;
                }
                return p1;
        }
        /// <summary>
        /// Returns the lowest set bit of pbit within the first btl_chr_max bits, or -1 if none is
        /// set. For 24 (0b11000) the result is 3.
        /// </summary>
        int btl_chr_bit_num_get(GameLib app, int pbit)
        {
                int i;
                int ret = -1;

                for (i = 0; i < app.btl_chr_max; i++)
                {
                        if (((pbit >> i) & 1) != 0)
                        {
                                ret = i;
                                break;
                        }
                }
                return ret;
        }
        /// <summary>
        /// Reads a battle-setup command block from the script at scr_msg_idx. Each "name=value"
        /// token from cmd_dat_get sets a battle variable, a wait slot or an event option, until the
        /// block ends at a backslash. The byte after that backslash decides whether reading
        /// continues or stops. The wait slots are cleared first, so only the conditions in this
        /// block are in force.
        /// </summary>
        void msg_game_set(GameLib app)
        {
                int idx, up;
                int oto_scr_mode = 0;
                btl_wait_jyoken_reset(app);
                // Moves one byte past the current position so that cmd_dat_get starts scanning
                // after it.
                app.scr_msg_idx++;
                app.scr_hensu[276] = 2;
                while (oto_scr_mode == 0)
                {
                        oto_scr_mode = cmd_dat_get(app, app.scr_data, app.scr_msg_idx);
                        if ("G" == app.get_cmd)
                        {
                                app.scr_hensu[277] = (short)app.get_dat;
                        }
                        else if ("P" == app.get_cmd)
                        {
                                app.scr_hensu[317] = (short)app.get_dat;
                        }
                        else if ("F" == app.get_cmd)
                        {
                                app.scr_btl_field = (short)app.get_dat;
                        }
                        else if ("W" == app.get_cmd)
                        {
                                // Each W opens the next wait slot, and the D, C and L commands
                                // after it fill that same slot. They must come after a W, and at
                                // most four W commands fit the slot arrays.
                                app.scr_btl_wait_idx++;
                                app.scr_btl_wait[app.scr_btl_wait_idx] = (short)app.get_dat;
                        }
                        else if ("D" == app.get_cmd)
                        {
                                app.scr_btl_wait_dat[app.scr_btl_wait_idx] = app.get_dat;
                        }
                        else if ("C" == app.get_cmd)
                        {
                                // The character is given as a script code (210 and up) and stored
                                // as a battle index.
                                app.scr_btl_wait_chr[app.scr_btl_wait_idx] = (short)btl_chr_idx_get(app, app.get_dat);
                        }
                        else if ("L" == app.get_cmd)
                        {
                                app.scr_btl_wait_label[app.scr_btl_wait_idx] = app.get_dat;
                        }
                        else if ("I" == app.get_cmd)
                        {
                                // Adds a command bit and puts the selection on the lowest set bit
                                // among 0..6. Bits 1 and 3 give the bit value 10 and select 1.
                                app.btl_act_ring_ico |= (short)(1 << app.get_dat);
                                for (idx = 0; idx <= 6; idx++)
                                {
                                        if (((1 << idx) & app.btl_act_ring_ico) != 0)
                                        {
                                                app.selBtl = app.selBtlBk = idx;
                                                sel_ctrl_init(app, 1, app.selBtl, 3);
                                                break;
                                        }
                                }
                        }
                        else if ("K" == app.get_cmd || "TOP" == app.get_cmd || "NXT" == app.get_cmd)
                        {
                                // Only character codes 210..223 are used. K and TOP write queue
                                // entry 0 and NXT writes entry 1, each one higher when btl_pha is
                                // 5.
                                if (app.get_dat >= 210 && app.get_dat <= 223)
                                {
                                        var no = btl_chr_idx_get(app, app.get_dat);
                                        var num = 0;
                                        if ("NXT" == app.get_cmd)
                                        {
                                                num = 1;
                                        }
                                        if (app.btl_pha == 5)
                                        {
                                                num++;
                                        }
                                        app.btl_que_chr_pos_ini[num] = no;
                                        btl_que_chr_pos_set(app, no, num);
                                }
                        }
                        else if ("KS" == app.get_cmd)
                        {

                        }
                        else if ("COM" == app.get_cmd)
                        {
                                switch (app.get_dat)
                                {
                                        // 4 and 2 lock the strategy choice, and 4 also starts
                                        // tutorial mode. 9 and 3 unlock it, and 9 also ends
                                        // tutorial mode. 5 and 6 are stored as btl_last_flg, and 7
                                        // locks queue swapping. Other values do nothing.
                                        case 4:
                                                app.btl_tut_flg = 1;
                                                goto case 2;
                                        case 2:
                                                app.scr_btl_sakusen_lock = 1;
                                                break;
                                        case 9:
                                                app.btl_tut_flg = 0;
                                                goto case 3;
                                        case 3:
                                                app.scr_btl_sakusen_lock = 0;
                                                break;
                                        case 5:
                                        case 6:
                                                app.btl_last_flg = (short)app.get_dat;
                                                break;
                                        case 7:
                                                app.que_irekae_lock = 1;
                                                break;
                                }
                        }
                        else if ("US" == app.get_cmd)
                        {
                                app.btl_skl_use_select = (short)app.get_dat;
                        }
                        else if ("ND" == app.get_cmd)
                        {
                                up = btl_chr_idx_get(app, app.get_dat);
                                // ND, OD and SC set the bit of the resolved index after masking it
                                // with KEY_DIR_19, so several characters can be named by repeating
                                // the command.
                                app.btl_chr_no_death |= (1 << (up & KEY_DIR_19));
                        }
                        else if ("OD" == app.get_cmd)
                        {
                                up = btl_chr_idx_get(app, app.get_dat);
                                app.btl_chr_one_death |= 1 << (up & KEY_DIR_19);
                        }
                        else if ("EC" == app.get_cmd)
                        {
                                up = btl_chr_idx_get(app, app.get_dat);
                                app.btl_end_chr = up;
                        }
                        else if ("TGT" == app.get_cmd)
                        {
                                up = btl_chr_idx_get(app, app.get_dat);
                                app.btl_eve_target = (short)up;
                        }
                        else if ("SC" == app.get_cmd)
                        {
                                up = btl_chr_idx_get(app, app.get_dat);
                                app.btl_menu_sel_chr |= 1 << (up & KEY_DIR_19);
                        }
                        else if ("EX" == app.get_cmd)
                        {
                                app.btl_skl_exe_sel |= (short)(1 << app.get_dat);
                        }
                        else if ("TK0I" == app.get_cmd)
                        {
                                // SYS_KEY_BUTTON_MOVE_END is added along with the command bit, so
                                // a TK command leaves the entry nonzero even for bit 0. A wait
                                // slot of type 15 then holds until the entry is cleared.
                                app.toki_btl_act_ring_ico[0] |= (short)((1 << app.get_dat) | SYS_KEY_BUTTON_MOVE_END);
                        }
                        else if ("TK1I" == app.get_cmd)
                        {
                                app.toki_btl_act_ring_ico[1] |= (short)((1 << app.get_dat) | SYS_KEY_BUTTON_MOVE_END);
                        }
                        else if ("TK0US" == app.get_cmd)
                        {
                                app.toki_btl_skl_use_select[0] = (short)app.get_dat;
                        }
                        else if ("TK1US" == app.get_cmd)
                        {
                                app.toki_btl_skl_use_select[1] = (short)app.get_dat;
                        }

                        // The next token is read from where this one stopped, which is the opener
                        // of the following token or the closing backslash.
                        app.scr_msg_idx = app.str_num_idx;
                }
                // Looks at the byte after the block's final position. 'K' skips it and continues
                // the message two bytes on. 'E' saves the position in scr_msg_idx_mem and sets
                // scr_msg_idx to -1, which stops message reading.
                var c = app.scr_data[app.scr_msg_idx + 1] & 0xFF;
                if (c == 'K')
                {
                        app.scr_msg_idx += 2;
                }
                else if (c == 'E')
                {
                        app.scr_msg_idx_mem = app.scr_msg_idx;
                        app.scr_msg_idx = -1;
                }
                // name_win_cod is set to 0x63 unless scr_hensu[277] (set by G) is 5.
                if (app.scr_hensu[277] != 5)
                {
                        app.name_win_cod = 0x63;
                }
                bup_set(app, 0, 3);
                app.sftKeyChg = app.sftKeyChg2 = 0;
        }
        /// <summary>
        /// Returns the lowest set bit among the first KEY_DIR_4 bits of btl_act_ring_ico, which is
        /// the command first selected. Returns 0 when no bit is set, so "none" and "bit 0" give the
        /// same result.
        /// </summary>
        int btl_cmd_sel_get(GameLib app)
        {
                int i;
                int ring = 0;
                if (app.btl_act_ring_ico != 0)
                {
                        for (i = 0; i < KEY_DIR_4; i++)
                        {
                                if ((app.btl_act_ring_ico & (1 << i)) != 0)
                                {
                                        ring = i;
                                        break;
                                }
                        }
                }
                return ring;
        }
        /// <summary>
        /// Moves the command selection to sel with sel_ctrl_init. Values of 8 or more are ignored
        /// and leave the selection unchanged.
        /// </summary>
        void btl_cmd_sel_set(GameLib app, int sel)
        {
                if (sel < 8)
                {
                        sel_ctrl_init(app, 1, sel, 8);
                }
        }
}
