/*
 * Helpers for a battle system. Some expand name placeholders in text, and one draws a mini-map
 * marker. Others set up attack, skill and item commands, draw the turn-order bar, count active
 * characters, and apply experience, skill points and skill learning. All of them read and write
 * the shared GameLib state. Its scr_hensu array is reached through fixed offsets. For example,
 * scr_hensu[269 + slot] turns a battle slot into a character number, which then indexes level, cap
 * and learned-skill data. The command setters each write btl_com_dat, btl_effect and btl_pha = 4,
 * and tag the acting queue-front character in btl_chr_flg.
 */
using UnityEngine;

public partial class gameSystem {

    /// <summary>
    /// Copies name one character at a time. "%P" plus a digit becomes ply_name_tbl[digit] when the
    /// digit is below 5. "%I" plus a digit becomes the name of the character in that battle slot,
    /// via scr_hensu[269 + digit], when the digit is below player_max. For example "%P1 wins"
    /// becomes ply_name_tbl[1] + " wins". If the range test fails, the "%" is still output and the
    /// letter and digit are dropped. An empty name returns string.Empty.
    /// </summary>
    private string get_pname_chg(gameSystem.GameLib app, string name) {
        System.Text.StringBuilder s_bld = new System.Text.StringBuilder();
        string out_name = string.Empty;
        string s_name;
        int num = -1;
        if (name != string.Empty) {
            int length = name.Length;
            for (int i = 0; i < length; i++) {
                s_name = name.Substring(i, 1);
                if (s_name == "%") {
                    i++;
                    switch (name[i]) {
                    case 'P':
					//player name
                        i++;
                        num = int.Parse(name.Substring(i, 1));
                        if (num < 5) {
                            s_name = app.ply_name_tbl[num];
                        }
                        break;
                    case 'I':
					//player of item name
                        i++;
                        num = int.Parse(name.Substring(i, 1));
                        if (num < app.player_max) {
                            num = app.scr_hensu[269 + num];
                            s_name = app.ply_name_tbl[num];
                        }
                        break;
                    default:
                        // Steps back so the character after "%" is copied as ordinary text on the
                        // next pass. The "%" itself is kept, because s_name still holds it.
                        i--;
                        break;
                    }
                }
                s_bld.Append(s_name);
            }
            out_name = s_bld.ToString();
        }
		return out_name;
    }

    /// <summary>
    /// Numbers 0 to 5 are plain player names. Higher numbers take a template from the table for the
    /// current language and expand its placeholders through get_pname_chg.
    /// </summary>
    private string get_chr_name(gameSystem.GameLib app, int chr_no) {
		if (chr_no < 6) {
			return app.ply_name_tbl [chr_no];
		} else {
			string s_name;
			if (japan)
				s_name = get_pname_chg (app, chr_name_tbl [chr_no]);
			else
				s_name = get_pname_chg (app, e_chr_name_tbl [chr_no]);
			return s_name;
		}
    }

    /// <summary>
    /// Returns the text unchanged; no substitution is done here.
    /// </summary>
    private string get_quest_setumei_chg(GameLib app, string name) {
        return name;
    }

    /// <summary>
    /// Tutorial variant that uses "&amp;P" plus a digit. The player name is shown only when
    /// title_jump is 0, the digit is at most scr_hensu[31] and the digit is below 5; otherwise
    /// "？？？" is output. If "&amp;" is not followed by P, the next character is skipped and num
    /// keeps its last value, starting at 0.
    /// </summary>
    private string get_tut_pname_chg(gameSystem.GameLib app, string name) {
        System.Text.StringBuilder s_bld = new System.Text.StringBuilder();
        string out_name = string.Empty;
        string s_name;
        int num = 0;
        if (name != string.Empty) {
            int length = name.Length;
            for (int i = 0; i < length; i++) {
                s_name = name.Substring(i, 1);
                if (s_name == "&") {
                    i++;
                    if (name[i] == 'P') {
                        i++;
                        num = int.Parse(name.Substring(i, 1));
                    }
                    // Both the title_jump test and the scr_hensu[31] limit must pass before a real
                    // name is shown.
                    if (app.title_jump == 0 && num <= app.scr_hensu[31]) {
                        if (num < 5) {
                            s_name = app.ply_name_tbl[num];
                        } else {
                            s_name = "？？？";
                        }
                    } else {
                        s_name = "？？？";
                    }
                }
                s_bld.Append(s_name);
            }
            out_name = s_bld.ToString();
        }
        return out_name;
    }

    private void mini_map_point_set(gameSystem.GameLib app, int x, int y, int size_x, int size_y, int mode) {
        // Turns screen coordinates into 32-pixel grid cells after removing a 10/90 pixel origin;
        // for example x = 106 gives cell (106 - 10) / 32 = 3.
        int in_x = (x - 10) / 32;
        int in_y = (y - 90) / 32;
        // Adds 5 before dividing, so a width of 27 already counts as one cell.
        int size_in_x = (size_x + 5) / 32;
        int size_in_y = size_y / 32;
        // Draws with a 256×256 mesh setting; the last two lines put material and mesh back to
        // 0,1,1 and 1024×1024.
        Base.BaSetMesh(640, 480, 256, 256);
        if (mode == 0) {
            Base.BaSetMat(3, 0, 1);
            // The camera's Y rotation is in degrees and is converted to radians with ×(1/180)×π.
            // The texture coordinate is the cell centre divided by 32 minus the map size. Example:
            // in_x = 3 and map_size[0] = 16 give 3.5 / 16 ≈ 0.22.
            Base.BaBox3DMR2(1f, 0f, size_in_y * -32, size_in_x * 32, app.debug_mini_map_camera.transform.position.z, app.debug_mini_map_camera.transform.rotation.eulerAngles.y * (1f / 180f) * 3.14159274f, 16f, 16f, 0f, ((float)in_x + 0.5f) / ((float)32 - (float)app.map_size[0]), 1f - ((float)in_y + 0.5f) / ((float)32 - (float)app.map_size[1]), 0f, 0f);
        } else {
            Base.BaSetMat(3, 0, 1);
            // The nonzero mode halves the coordinates and shifts them right by 17/32, so it
            // samples the other half of the texture.
            Base.BaBox3DMR2(1f, 0f, size_in_y * -32, size_in_x * 32, app.debug_mini_map_camera.transform.position.z, app.debug_mini_map_camera.transform.rotation.eulerAngles.y * (1f / 180f) * 3.14159274f, 16f, 16f, 0f, 17f / 32f + ((float)in_x + 0.5f) / ((float)32 - (float)app.map_size[0]) / 2f, 1f - ((float)in_y + 0.5f) / ((float)32 - (float)app.map_size[1]) / 2f, 0f, 0f);
        }
        Base.BaSetMat(0, 1, 1);
        Base.BaSetMesh(640, 480, 1024, 1024);
    }

    private void btl_attack_dat_set(gameSystem.GameLib app) {
        int c;
        int wep_c = -1;
        // btl_act_que_tbl[0] is the slot acting now; c is that slot's character number.
        c = app.scr_hensu[269 + app.btl_act_que_tbl[0]];
        if (app.scr_hensu[514 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] >= 50) {
            wep_c = this.item_dat_tbl[app.scr_hensu[514 + c]][1];
        }
        app.skillIdxSta = 0;
        // Manual attacks use an animation time of 8 and a wait of 10. Auto battle shortens the
        // animation to 4, and the wait to 3 for character 0 or 0 for the others.
        app.startbtlaniTime = app.btlaniTime = 8;
		app.atk_btl_wait = 10;
		if (app.btl_auto_flg) {
			app.startbtlaniTime = 8;
			app.btlaniTime = 4;
			if (c == 0) {
				app.atk_btl_wait = 3;
			} else {
				app.atk_btl_wait = 0;
			}
			app.atk_auto_flg = true;
		} else {
			app.atk_auto_flg = false;
		}
        app.selBtl = 0;
        app.btl_com_dat = 1;
        app.btl_effect = 13;
        app.btl_pha = 4;
        // Bit 2 marks the acting character as having used a normal attack.
        app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 2;
        this.tr_gauge_add(app, 2);
		// Voice choice: column c*2 holds a start index and column c*2+1 a count. Example: start 5
		// and count 3 give 41, 42 or 43.
		this.voice_req (this.btl_voi_start_tbl[1, c * 2] + 36 + this.srnd (app) % this.btl_voi_start_tbl[1, c * 2 + 1]);
        // The extra sound 21 plays for every character except number 0.
        if (app.scr_hensu[269 + app.btl_act_que_tbl[0]] != 0) {
            this.snd_req_sub(app, 21, 1);
        }
    }

    /// <summary>
    /// s_idx indexes have_item_list, which here holds skill numbers. The skill and its target are
    /// stored per acting slot for later phases.
    /// </summary>
    private void btl_skill_use_dat_set(gameSystem.GameLib app, int s_idx, int tag) {
        app.btl_com_dat = 2;
        app.k_skl_idx = app.have_item_list[s_idx];
        app.skillIdxSta = app.have_item_list[s_idx];
        // Bit 4 marks the acting slot as casting; que_tbl_move_chk reads this bit to draw its
        // markers.
        app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 4;
        app.btl_chr_skill[app.btl_act_que_tbl[0]] = (short)app.k_skl_idx;
        app.btl_moji_flg |= 0x800;
        app.btlaniTime = KEY_DIR_0;
        app.moji_time = 11;
        app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)tag;
        app.btl_effect = 24;
        app.btl_pha = 4;
        int c = app.scr_hensu[269 + app.btl_act_que_tbl[0]];
        // The casting animation runs for skills below 55 and for skills whose type column [2] is 9
        // or 10.
        if (app.skillIdxSta < 55 || this.skill_data_tbl[app.skillIdxSta][2] == 10 || this.skill_data_tbl[app.skillIdxSta][2] == 9) {
            this.btl_animation_req(c, 8, 0.05f, 1);
            this.btl_animation_req(c, 9, 0.0f, 2);
            // A weakened pose (13) is chosen when any status bit in 0x3f00 is set or HP is under a
            // fifth of max. Example: HP 19 of 100 gives 19 < 20, so pose 13.
            if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 0x3f00) != 0 || app.btl_chr_hp[app.btl_act_que_tbl[0]] < app.btl_chr_hp_max[app.btl_act_que_tbl[0]] / 5) {
                this.obj_ani_end_set(app, 13, c, 5);
			} else {
                this.obj_ani_end_set(app, 1, c, 5);
			}
        }
        // Unless column [4] equals 10, a waiting particle is spawned at the caster. Its name
        // carries the character number so that GameObject.Find can fetch it back by name into
        // btl_efe_obj_id[c].
        if (this.skill_data_tbl[app.skillIdxSta][4] - 10 != 0) {
			int[] pos = new int[3];
			string name =  "efe_wait" + c;
			this.efe_pos_set (app, app.btl_act_que_tbl [0], 1, pos);
				// efe_pos_set fills pos in hundredths of a unit, hence the division by 100.
				this.efe_particle_set (0, pos [0] / 100.0f, 0, pos [2] / 100.0f, 0, 1, 1, 0, new Vector3 ( 0,0,0), new Vector3 (0,0,0), name);
			app.btl_efe_obj_id [c] = GameObject.Find(name);
        } else {
            app.non_pos_reset_flg = true;
        }
    }

    private void btl_item_list_set(gameSystem.GameLib app, int no_max, int efe_min, int efe_max) {
        // scr_hensu[1117] is the count of owned entries, which are stored from scr_hensu[1118].
        for (int i = 0; i < app.scr_hensu[1117]; i++) {
            // Keeps entries with id below no_max whose effect column [2] lies in the closed range
            // efe_min to efe_max.
            if (app.scr_hensu[1118 + i] < no_max && this.item_dat_tbl[app.scr_hensu[1118 + i]][2] >= efe_min && this.item_dat_tbl[app.scr_hensu[1118 + i]][2] <= efe_max) {
                short[] have_item_list = app.have_item_list;
                short have_item_list_max;
				// Equivalent to have_item_list[have_item_list_max++] = id. The count is not reset
				// here, so matches are added after whatever the list already holds.
				app.have_item_list_max = (short)((have_item_list_max = app.have_item_list_max) + 1);
                have_item_list[have_item_list_max] = app.scr_hensu[1118 + i];
            }
        }
    }

    private void que_tbl_move_chk(gameSystem.GameLib app, int mode) {
        int i;
        int j;
        int rap_time;
        int act_time;
        int rap;
        int tag_pos;
        int height;
        // Only the first btl_chr_max - btl_chr_death queue entries are drawn.
        int que_max = (app.btl_chr_max - app.btl_chr_death);
        int que_x = 396;
        int[] btn_idx = new int[] { 266, 267, 268, 269, 270, 271, };
        rap_time = app.command_ini_wait_time * 7 * 2;
        tag_pos = 138;
        this.draw_ptn_center(app, 230, 480, -24 - this.screen_ofy);
        for (i = 0; i < que_max; i++) {
            act_time = 0;
            rap = 0;
            // The entry acting now sits at x = 346; entry i sits at 396 + (i - 1) * 20, so entry 3
            // is at 436.
            tag_pos = que_x + ((i - 1) * 20);
            height = -this.screen_ofy;
            if (i == 0) {
                tag_pos = 346;
                height = -this.screen_ofy;
            }
            // When the queue order has changed since keep_act_que_tbl was stored, the icon is
            // offset from its old place j. Example: j = 3, i = 1 and keep value 2 give 40 - 20 =
            // 20 pixels; a keep value of 4 gives 0.
            if (app.btl_act_que_tbl[i] != app.keep_act_que_tbl[i, 0]) {
                j = this.keep_act_tbl_idx_get(app, app.btl_act_que_tbl[i]);
                act_time = ((j - i) * 20) - ((j - i) * (10 * (app.keep_act_que_tbl[i, 1] >> 1)));
                rap = 0;
                // An entry that used to be at the front gets no offset. Instead rap goes nonzero
                // (unless keep >> 1 is 6), and the icon is drawn faded with alpha 16 × keep.
                if (j == 0) {
                    act_time = 0;
                    rap = 6 * (6 - (app.keep_act_que_tbl[i, 1] >> 1));
                }
            }
            // Slots below btl_ply_max are players, drawn by character number. The rest are
            // monsters: an icon chosen by btl_mst_zoku plus a number sprite for the monster's
            // index.
            if (app.btl_act_que_tbl[i] < app.btl_ply_max) {
                j = app.scr_hensu[269 + app.btl_act_que_tbl[i]];
                if (i == 0) {
                    this.draw_ptn(app, btn_idx[j], tag_pos + act_time, height);
                } else if (rap != 0) {
                    app.draw_req_alpha = (short)(16 * app.keep_act_que_tbl[i, 1]);
                    this.draw_ptn_sub(app, btn_idx[j], tag_pos + act_time, height, 0x41, 0x41, 5);
                    app.draw_req_alpha = 100;
                } else {
                    this.draw_ptn_sub(app, btn_idx[j], tag_pos + act_time, height, 0x41, 0x41, 0);
                }
            } else {
                int[] mon_icon_idx = new int[] { 275, 273, 274, 276, };
                if (i == 0) {
                    this.draw_ptn(app, mon_icon_idx[app.btl_mst_zoku[app.btl_act_que_tbl[i] - app.btl_ply_max]], tag_pos + act_time, height);
                    this.draw_ptn(app, 277 + app.btl_act_que_tbl[i] - app.btl_ply_max, tag_pos + act_time, height + 1);
                } else if (rap != 0) {
                    app.draw_req_alpha = (short)(16 * app.keep_act_que_tbl[i, 1]);
                    this.draw_ptn_sub(app, mon_icon_idx[app.btl_mst_zoku[app.btl_act_que_tbl[i] - app.btl_ply_max]], tag_pos + act_time, height, 0x41, 0x41, 5);
                    this.draw_ptn_sub(app, 277 + app.btl_act_que_tbl[i] - app.btl_ply_max, tag_pos + act_time, height + 1, 0x41, 0x41, 5);
                    app.draw_req_alpha = 100;
                } else {
                    this.draw_ptn_sub(app, mon_icon_idx[app.btl_mst_zoku[app.btl_act_que_tbl[i] - app.btl_ply_max]], tag_pos + act_time, height, 0x41, 0x41, 0);
                    this.draw_ptn_sub(app, 277 + app.btl_act_que_tbl[i] - app.btl_ply_max, tag_pos + act_time, height + 1, 0x41, 0x41, 0);
                }
            }
            // Waiting entries with the casting bit 4 get marker 290.
            if (i != 0 && (app.btl_chr_flg[app.btl_act_que_tbl[i]] & 4) != 0) {
                this.draw_ptn_sub(app, 290, tag_pos + act_time, height, 0x41, 0x41, 0);
            }
        }
        rap = 0;
        if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) != 0) {
            if (app.btl_pha == 7 || app.btl_pha == 6) {
                rap = this.eishou_back_pos_get(app);
            }
        }
        if (rap != 0) {
            if (app.btl_pha != 6 || this.skill_data_tbl[app.skillIdxSta][11] != -2) {
                // The casting-position marker blinks, shown on 9 of every 18 frames. In phase 6 it
                // is hidden when skill column [11] is -2.
                if (app.sysTim % 18 < 9) {
                    this.draw_ptn(app, 291, que_x + ((rap - 1) * 20) - 5, 0 - this.screen_ofy);
                }
            }
        }
        if (app.btl_tag_set_tbl[0] != -1) {
            // tag_pos is reused here as a 12-frame blink counter; the target markers show while it
            // is below 6.
            tag_pos = app.sysTim % 12;
            rap = 0;
            if (app.btl_com_dat == 1) {
                if (app.btl_chr_hp[app.btl_tag_set_tbl[0]] > 0) {
                    // que_tbl_pos_get gives the target's queue position on the same 1-based scale
                    // as the icons. Marks 264 fill the entries before it and mark 265 sits on it.
                    rap = this.que_tbl_pos_get(app, app.btl_tag_set_tbl[0]);
                    for (i = 0; i < rap - 1; i++) {
                        this.draw_ptn(app, 264, que_x + (i * 20), 16 - this.screen_ofy);
                    }
                    if (rap != 0) {
                        this.draw_ptn(app, 265, que_x + ((rap - 1) * 20), 16 - this.screen_ofy);
                    }
                    if (tag_pos < 6) {
                        if (app.btl_tag_set_tbl[0] == app.btl_act_que_tbl[0]) {
                            this.draw_ptn(app, 289, 346, 0 - this.screen_ofy);
                        } else {
                            this.draw_ptn_sub(app, 289, que_x + ((rap - 1) * 20), 0 - this.screen_ofy, 0x41, 0x41, 0);
                        }
                    }
                }
            } else {
                // For other commands the first loop leaves rap at the last queue position that
                // holds any target, and marks 264 are drawn up to that position.
                rap = -1;
                for (i = 1; i < (app.btl_chr_max - app.btl_chr_death); i++) {
                    j = 0;
                    while (j < app.tag_set_idx_max) {
                        if (app.btl_act_que_tbl[i] == app.btl_tag_set_tbl[j]) {
                            rap = i;
                            break;
                        }
                        j++;
                    }
                }
                if (rap != -1 && !app.ev_atk_flg) {
                    for (i = 0; i < rap - 1; i++) {
                        this.draw_ptn(app, 264, que_x + (i * 20), 16 - this.screen_ofy);
                    }
                }
                rap = 0;
                // Each targeted entry gets mark 265 and a blinking 289. A target that is acting
                // now gets 289 at the front position instead.
                for (i = 0; i < (app.btl_chr_max - app.btl_chr_death); i++) {
                    j = 0;
                    while (j < app.tag_set_idx_max) {
                        if (app.btl_act_que_tbl[i] == app.btl_tag_set_tbl[j]) {
                            break;
                        }
                        j++;
                    }
                    if (j < app.tag_set_idx_max) {
                        if (i == 0) {
                            if (tag_pos < 6) {
                                this.draw_ptn(app, 289, 346, 0 - this.screen_ofy);
                            }
                        } else {
                            if (!app.ev_atk_flg) {
                                this.draw_ptn(app, 265, que_x + ((i - 1) * 20), 16 - this.screen_ofy);
                            }
                            if (tag_pos < 6) {
                                this.draw_ptn_sub(app, 289, que_x + ((i - 1) * 20), 0 - this.screen_ofy, 0x41, 0x41, 0);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts living characters that have none of the blocking status bits; mode nonzero adds bit
    /// 0x2000 to the blocking set. A negative chr_idx scans all player slots. A given chr_idx
    /// checks just that slot and counts it only if it is a monster slot, so a player slot index
    /// always returns 0.
    /// </summary>
    private int now_action_chr_chk(gameSystem.GameLib app, int chr_idx, int mode) {
        int st_start, st_end, cnt;

        int st_all = (0x40000 | 0x800 | 0x400);

		if (mode != 0) {
			st_all |= (0x2000);
		}

        cnt = 0;
        if (chr_idx < 0) {
            st_start = 0;
            st_end = app.btl_ply_max;
        } else {
            st_start = chr_idx;
            st_end = st_start + 1;
        }
        for (int i = st_start; i < st_end; i++) {
            if (app.btl_chr_hp[i] > 0 && (app.btl_chr_stat[i] & st_all) == 0 && (chr_idx < 0 || i >= app.btl_ply_max)) {
                cnt++;
            }
        }
        return cnt;
    }

    private void btl_item_use_dat_set(gameSystem.GameLib app, int i_idx, int mode, int tag) {
        int i;
        int rap;
        int random;
        byte efe_size;
        int[] pos = new int[3];
        app.btl_com_dat = 3;
        app.btl_effect = 14;
        app.btl_pha = 4;
        // Uses one from the stock in scr_flg[660 + id]. When the stock hits zero for an id below
        // 50, the list is rebuilt.
        app.scr_flg[660 + app.have_item_list[i_idx]]--;
        if (app.scr_flg[660 + app.have_item_list[i_idx]] == 0 && app.have_item_list[i_idx] < 50) {
            this.have_item_list_reset(app);
        }
        app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 0x10000000;
        app.moji_time = 20;
        // Mode 0 resets the user's alpha and colour and takes the skill to run from column [4] of
        // the item's effect row.
        if (mode == 0) {
            app.btl_chr_alpha[app.btl_act_que_tbl[0]] = 100;
            this.g3d_col_set_chr(app, app.btl_act_que_tbl[0], app.btl_chr_col[app.btl_act_que_tbl[0], 0], app.btl_chr_col[app.btl_act_que_tbl[0], 1], app.btl_chr_col[app.btl_act_que_tbl[0], 2], 1f, 0);
            app.skillIdxSta = this.item_effect_no_tbl[app.have_item_list[i_idx]][4];
        } else {
            // Otherwise the heal amount is chosen by the flag bits in column [2], with -1 when no
            // flag matches. Bits 1 and 2 together use the HP+MP table at value - 14; bit 1 the HP
            // table at value - 1; bit 2 the MP table at value - 9; bit 0x10000000 the second HP
            // table. Example: bit 1 alone with value 3 reads item_heal_hp_add_tbl[2].
            app.btl_damage_point = -1;
            if ((this.item_effect_no_tbl[app.have_item_list[i_idx]][2] & 1) != 0) {
                if ((this.item_effect_no_tbl[app.have_item_list[i_idx]][2] & 2) != 0) {
                    app.btl_damage_point = (int)item_heal_hmp_add_tbl[1][this.item_dat_tbl[app.have_item_list[i_idx]][2] - 14];
                } else {
                    app.btl_damage_point = (int)item_heal_hp_add_tbl[this.item_dat_tbl[app.have_item_list[i_idx]][2] - 1];
                }
            } else if ((this.item_effect_no_tbl[app.have_item_list[i_idx]][2] & 2) != 0) {
                app.btl_damage_point = (int)item_heal_mp_add_tbl[this.item_dat_tbl[app.have_item_list[i_idx]][2] - 9];
            } else if ((this.item_effect_no_tbl[app.have_item_list[i_idx]][2] & 0x10000000) != 0) {
                app.btl_damage_point = (int)this.item_heal_hp_add_tbl2[this.item_dat_tbl[app.have_item_list[i_idx]][2] - 1];
            }
        }
        this.btl_target_reset(app);
        this.skl_target_set(app, tag, (int)this.item_effect_no_tbl[app.have_item_list[i_idx]][1]);
        this.tag_req_wait_set(app, tag);
        // The first target is kept as Attack_Target for the damage loop below.
        app.Attack_Target = (sbyte)app.btl_tag_set_tbl[0];
        // With sys_save[22] equal to 1 and no auto battle, three act steps are queued; the third
        // has a wait of 32.
        if (!app.btl_auto_flg && app.sys_save[22] == 1) {
            app.btl_acm_mov_wait = 32;
            sbyte act_num = 0;
            this.skl_item_act_set(app, 0, (byte)act_num, (int)this.item_effect_no_tbl[app.have_item_list[i_idx]][1], 0);
            this.skl_item_act_set(app, 1, (byte)act_num, (int)this.item_effect_no_tbl[app.have_item_list[i_idx]][1], 0);
            this.skl_item_act_set(app, 2, (byte)act_num, (int)this.item_effect_no_tbl[app.have_item_list[i_idx]][1], 32);
        }
        // For skill type 1 the hits land on Attack_Target alone. Effect and damage timings are
        // staggered by 5 per hit; three hits give effects at 34, 39, 44 and damage at 35, 40, 45.
        if (this.skill_data_tbl[app.skillIdxSta][2] == 1) {
            int skl_atk_num = this.skl_atk_num_get(app, app.skillIdxSta, (int)app.btl_chr_hp_write[app.btl_act_que_tbl[0]], (int)app.btl_chr_sp_write[app.btl_act_que_tbl[0]]);
			this.efe_pos_set(app, app.Attack_Target, 0, pos);
            for (i = 0; i < skl_atk_num; i++) {
                if (!app.btl_auto_flg && app.sys_save[22] == 1) {
                    app.battle_efe_idx = (short)this.effect_request((int)this.item_effect_no_tbl[app.have_item_list[i_idx]][0], pos[0], pos[1], pos[2], app.btl_tag_set_tbl[i] + 1, 34 + (i * 5), this.btl_efe_size_get(app, app.btl_tag_set_tbl[i]), this.tag_pos_vec_get(app, app.btl_act_que_tbl[0]), this.tag_pos_vec_get(app, app.Attack_Target));
                }
                app.btl_damage_point = 1;
                app.btl_damage_point = dam_draw_req_sub(app, (int)app.Attack_Target, app.btl_damage_point, 35 + (i * 5), 23);
                // The returned damage is stored negated in dam_keep_tbl. Once the total reaches
                // the target's HP, each further hit adds to over_kill_num.
                app.dam_keep_tbl[app.Attack_Target] += app.btl_damage_point * -1;
                if (app.btl_chr_hp[app.Attack_Target] <= app.dam_keep_tbl[app.Attack_Target]) {
                    app.over_kill_num[app.Attack_Target]++;
                }
                if (!app.btl_auto_flg && app.sys_save[22] == 1) {
                    app.skl_effect_on = true;
                    app.ambient_light_chg_tim = 10;
                }
                app.dam_draw_position++;
                // The damage display slot cycles through 0 to 6.
                if (app.dam_draw_position >= 7) {
                    app.dam_draw_position = 0;
                }
            }
        } else if (app.sys_save[22] == 1 && !app.btl_auto_flg) {
            // For other skill types each target that is not -1 gets its own effect, timed by its
            // btl_req_wait_time. battle_efe_idx keeps the last request that did not return -1.
            for (i = 0; i < app.tag_set_idx_max; i++) {
                if (app.btl_tag_set_tbl[i] != -1) {
                    pos[0] = 0;
                    pos[1] = 0;
                    pos[2] = 0;
                    this.efe_pos_set(app, app.btl_tag_set_tbl[i], 0, pos);
					rap = this.effect_request((int)this.item_effect_no_tbl[app.have_item_list[i_idx]][0], pos[0], pos[1], pos[2], app.btl_tag_set_tbl[i] + 1, 34 + app.btl_req_wait_time[app.btl_tag_set_tbl[i]], this.btl_efe_size_get(app, app.btl_tag_set_tbl[i]), this.tag_pos_vec_get(app, app.btl_act_que_tbl[0]), this.tag_pos_vec_get(app, app.btl_tag_set_tbl[i]));
                    if (rap != -1) {
						app.battle_efe_idx = (short)rap;
                    }
                    app.skl_effect_on = true;
                    app.ambient_light_chg_tim = 10;
                }
            }
            app.not_flip_cnt = 3;
        }
        if (japan) {
            this.btl_msg_log_set(app, item_nam_tbl[app.have_item_list[i_idx]], string.Empty, -1);
        } else {
            this.btl_msg_log_set(app, e_item_nam_tbl[app.have_item_list[i_idx]], string.Empty, -1);
        }
		this.tr_gauge_add(app, 2);
    }

    /// <summary>
    /// Marks magic skills as learned once the character's magic level is high enough. h_zoku 0
    /// covers skills 0 to 18, 1 covers 19 to 37 and 2 covers none. Learned skills are bits in a
    /// 15-entry bitfield per character at 0x25a + character × 15, numbered skill + 1.
    /// </summary>
    private void magic_master_chk(gameSystem.GameLib app, int idx, int h_zoku) {
        int i;
        int j;
        int wep_num;
        int total;
        int cnt;
        int wunit_num = 1;
        int[,] magic_learn_idx_tbl = new int[,] { { 0, 19, }, { 19, 38, }, { 38, 38, } };
        total = app.scr_hensu[269 + idx];
        i = magic_learn_idx_tbl[h_zoku, 0];
        while (i < magic_learn_idx_tbl[h_zoku, 1]) {
            // Column [6] is the required level; a negative value means the skill is never learned
            // this way. The stored level is compared after adding 1.
            if (this.skill_data_tbl[i][6] >= 0 && this.skill_data_tbl[i][6] <= app.scr_hensu[896 + total + (h_zoku * 8)] + 1 && this.sint_bit_get(app, app.scr_hensu, 0x25a + (total * 15), 15, i + wunit_num) == 0) {
                this.sint_bit_set(app, app.scr_hensu, 0x25a + (total * 15), 15, i + wunit_num, 1);
                // New skills are recorded for display only for player slots, and only while fewer
                // than 30 are listed.
                if (idx < app.btl_ply_max) {
                    wep_num = this.now_get_skill_max(app, idx);
                    if (wep_num < 30) {
                        app.btl_get_skill[idx][wep_num] = (short)(i + wunit_num);
                    }
                }
            }
            i++;
        }
        i = 0;
        // A special skill needs both magic levels, for j = 0 and 1, to meet its requirement. Its
        // bit number starts at 39, and it is listed without the player-slot check used above.
        while (i < this.special_skill_lv.Length) {
            cnt = 0;
            for (j = 0; j < 2; j++) {
                if (this.special_skill_lv[i][j] <= app.scr_hensu[896 + total + (j * 8)] + 1) {
                    cnt++;
                }
            }
            if (cnt == 2 && this.sint_bit_get(app, app.scr_hensu, 0x25a + (total * 15), 15, i + 38 + wunit_num) == 0) {
                this.sint_bit_set(app, app.scr_hensu, 0x25a + (total * 15), 15, i + 38 + wunit_num, 1);
                wep_num = this.now_get_skill_max(app, idx);
                if (wep_num < 30) {
                    app.btl_get_skill[idx][wep_num] = (short)(i + 38 + wunit_num);
                }
            }
            i++;
        }
    }

    private void get_skill_tbl_clear(gameSystem.GameLib app) {
        int k;
        // Clears 5 rows of 30 learned-skill entries and their counters.
        for (k = 0; k < 5; k++) {
            app.get_skill_tbl_idx[k] = 0;
            for (int i = 0; i < 30; i++) {
                app.btl_get_skill[k][i] = 0;
            }
        }
    }

    /// <summary>
    /// img_no 0 draws at scale 50 with an 11-pixel step; img_no 1 at scale 40 with a 14-pixel step.
    /// </summary>
    private void minus_draw(gameSystem.GameLib app, int x, int y, int num, int col, int img_no) {
        int[] img_size = new int[] { 11, 14, };
        int[] scale = new int[] { 50, 40, };
        this.minus_draw_sub(app, x, y, num, col, img_no, scale[img_no], img_size[img_no]);
    }

    private void minus_draw_sub(gameSystem.GameLib app, int x, int y, int num, int col, int img_no, int scale, int img_size) {
        int i;
        int[] cnt_hosei = new int[] { 7, 7, };
        int[] col_tbl = new int[] { 11, 24, 37, 50, 63, };
        int add_hosei = cnt_hosei[img_no];
		int end_buf = 0;
        // Draws num copies leftwards from x. Example: x = 200 and step 11 give 200, 189, 178.
        for (i = 0; i < num; i++) {
            this.draw_ptn_sub(app, col_tbl[col], ((x - (img_size * i)) - end_buf), y, scale, scale, 0);
        }
    }

    /// <summary>
    /// Returns 1 when lv has hit the cap. Mode 0 caps at 99. Other modes read a per-character cap
    /// from scr_hensu[450 + chr + (mode - 1) × 8] and count lv as capped when it is at or above
    /// that value.
    /// </summary>
    private int lv_up_cap_chk(gameSystem.GameLib app, int chr, int lv, int mode) {
        int cap_flag = 0;
        if (mode != 0) {
            if (app.scr_hensu[450 + chr + ((mode - 1) * 8)] <= lv) {
                cap_flag = 1;
            }
        } else if (lv >= 99) {
            cap_flag = 1;
        }
        return cap_flag;
    }

    private void bskill_master_chk(gameSystem.GameLib app, int idx, int mode) {
        int i;
        int y;
        int r;
        // Mode 2 passes a character number directly; other modes pass a battle slot that is mapped
        // to one.
        if (mode == 2) {
            r = idx;
        } else {
            r = app.scr_hensu[269 + idx];
        }
        int chk = get_wep_type(app, r, 0);
        // Picks the block of skills for the character's weapon type and clamps its end to 115.
        y = KEY_DIR_ALL + ((chk + 1) * KEY_DIR_0);
        if (y > 115) {
            y = 115;
        }
        for (i = KEY_DIR_ALL + (chk * KEY_DIR_0); i < y; i++) {
            // A skill is learned when the character level + 1 reaches column [6] and its bit is
            // still clear. Only mode 0 also records it in the slot's new-skill list.
            if (app.scr_hensu[738 + r] + 1 >= this.skill_data_tbl[i][6] && this.sint_bit_get(app, app.scr_hensu, 0x25a + (r * 15), 15, i + 1) == 0) {
                this.sint_bit_set(app, app.scr_hensu, 0x25a + (r * 15), 15, i + 1, 1);
                if (mode == 0) {
                    int wep_num = this.now_get_skill_max(app, idx);
                    if (wep_num < 30) {
                        app.btl_get_skill[idx][wep_num] = (short)(i + 1);
                    }
                }
            }
        }
    }

    private int magic_lv_up_chk(gameSystem.GameLib app, int chr, int h_zoku, int cnt, int mode) {
        // Spends the point pool on magic levels, starting at level + cnt, and returns the raised
        // cnt. Example: level 10, pool 25, costs 20 then 30 give one level, leaving 5. The pool is
        // set to 0 and the loop stops once the next level would reach 99 or the cap; this is
        // checked both before and after each level is taken.
        while (app.scr_hensu[426 + chr + (h_zoku * 8)] >= this.ply_next_skill_lv[app.scr_hensu[896 + chr + (h_zoku * 8)] + cnt]) {
            if (app.scr_hensu[896 + chr + (h_zoku * 8)] + cnt + 1 >= 99 || this.lv_up_cap_chk(app, chr, app.scr_hensu[896 + chr + (h_zoku * 8)] + cnt + 1, mode) != 0) {
                app.scr_hensu[426 + chr + (h_zoku * 8)] = 0;
                break;
            }
            app.scr_hensu[426 + chr + (h_zoku * 8)] -= this.ply_next_skill_lv[app.scr_hensu[896 + chr + (h_zoku * 8)] + cnt];
            cnt++;
            if (app.scr_hensu[896 + chr + (h_zoku * 8)] + cnt + 1 >= 99 || this.lv_up_cap_chk(app, chr, app.scr_hensu[896 + chr + (h_zoku * 8)] + cnt + 1, mode) != 0) {
                app.scr_hensu[426 + chr + (h_zoku * 8)] = 0;
                break;
            }
        }
        return cnt;
    }

    private void skl_point_dat_set(gameSystem.GameLib app, int i, int num) {
        int v;
        int p;
        int total;
        int wunit_num = 0;
        int cnt;
        int cnt2;
        int k;
        int[] add_idx = new int[] { 0, 1, };
        int[] skill_point_idx = new int[] { 873, 874, };
        total = app.scr_hensu[269 + i];
        // Only characters whose scr_hensu[394 + character] is positive and whose slot lacks flag
        // 0x80000 gain anything.
        if (app.scr_hensu[394 + total] > 0 && (app.btl_chr_flg[i] & 0x80000) == 0) {
            cnt = 0;
            // Gathers up to two assigned magic types, packed to the front, skipping -1 entries.
            for (cnt2 = 0; cnt2 < 2; cnt2++) {
                add_idx[cnt2] = -1;
                if (app.scr_hensu[skill_point_idx[cnt2] + (total * 3)] != -1) {
                    add_idx[cnt++] = app.scr_hensu[skill_point_idx[cnt2] + (total * 3)];
                }
            }
            // Each of the num points adds 1 to each type's pool. lvup_cnt[p][i] then grows by the
            // levels magic_lv_up_chk gains, unless the next level is already capped.
            for (cnt2 = 0; cnt2 < num; cnt2++) {
                p = 0;
                for (k = 0; k < cnt; k++) {
                    if (add_idx[k] != -1) {
                        v = app.lvup_cnt[p][i];
                        if (this.lv_up_cap_chk(app, total, app.scr_hensu[896 + total + (add_idx[k] * 8)] + v + 1, add_idx[k] + 1) == 0) {
                            app.scr_hensu[426 + total + (add_idx[k] * 8)]++;
                            app.lvup_cnt[p][i] += (sbyte)(this.magic_lv_up_chk(app, total, add_idx[k], v, add_idx[k] + 1) - v);
                        }
                        p++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lowers the character's remaining-experience counter by num. Each time it drops to 0 or
    /// below, one pending level is added to lvup_cnt[0][i] and the cost of the next level is added
    /// back, so surplus experience carries over. Returns the number of levels gained in this call.
    /// </summary>
    private int exp_dat_set(gameSystem.GameLib app, int i, int num) {
        int wunit_num;
        int total;
        wunit_num = 0;
        total = 0;
        total = app.scr_hensu[269 + i];
        if (app.scr_hensu[394 + total] > 0 && (app.btl_chr_flg[i] & 0x80000) == 0) {
            this.sint_add(app, app.scr_hensu, 0x2ea + (total * 2), -num);
            while (this.sint_get(app, app.scr_hensu, 0x2ea + (total * 2)) <= 0) {
                // At a combined level of 98 or more the counter is zeroed and no further levels
                // are added.
                if (app.scr_hensu[738 + total] + app.lvup_cnt[0][i] >= 98) {
                    this.sint_set(app, app.scr_hensu, 0x2ea + (total * 2), 0);
                    break;
                }
                app.lvup_cnt[0][i] = (sbyte)(app.lvup_cnt[0][i] + 1);
                this.sint_add(app, app.scr_hensu, 0x2ea + (total * 2), this.ply_next_lv[app.scr_hensu[738 + total] + app.lvup_cnt[0][i]]);
                wunit_num++;
                // Sets the character's rune bit when the new level + 1 is a multiple of 10, while
                // the level is at most 39. Example: base 8 with 1 pending gives 9, and (9 + 1) %
                // 10 == 0.
                if (app.scr_hensu[738 + total] + app.lvup_cnt[0][i] <= 39 && (app.scr_hensu[738 + total] + app.lvup_cnt[0][i] + 1) % 10 == 0) {
                    app.rune_lvup_chr = (sbyte)(app.rune_lvup_chr | (1 << total));
                }
            }
        }
        return wunit_num;
    }

    private int st_icon_draw_num_get(gameSystem.GameLib app, int stat, int mode) {
        int total;
        int stat_add;
        int i;
        int[] stat_icon_list_table = new int[] { 512, 1024, 2048, 8192, 4096, 16384, 256, 32768, };
        total = 0;
        // Mode 0 counts four bit pairs (0x11, 0x22, 0x44, 0x88), each counting once even if both
        // bits are set; 0x33 gives 2.
        if (mode == 0) {
            stat_add = (0x10 | 0x1);
            if ((stat & stat_add) != 0) {
                total++;
            }
            stat_add = (0x20 | 0x2);
            if ((stat & stat_add) != 0) {
                total++;
            }
            if ((stat & 68) != 0) {
                total++;
            }
            if ((stat & 136) != 0) {
                total++;
            }
        } else {
            // The other mode counts set bits among the first seven table entries; the eighth,
            // 32768, is not checked.
            for (i = 0; i < 7; i++) {
                if ((stat & stat_icon_list_table[i]) != 0) {
					total++;
                }
            }
        }
        return total;
    }
}
