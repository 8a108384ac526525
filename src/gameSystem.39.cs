/*
 * Advances the event script by one step and returns the result. While a message is open or a wait
 * state is pending, it takes message bytes from scr_data into up to four display lines (scr_msg,
 * a_msg). It also acts on inline control sequences, runs the wait states that handle choices, page
 * flushes and effects, and reveals text a little each frame. When no message is open and no wait
 * is pending, it runs script opcodes starting at scr_idx. It keeps going until an opcode sets
 * scr_msg_idx or stops execution. All state lives on the GameLib instance, so calls from one frame
 * to the next resume where the last call left off.
 */
using UnityEngine;
using System.Text;

public partial class gameSystem {

	/// <summary>
	/// With mode 1, all message tokens are parsed in one call, whatever the speed or waits. With
	/// mode 0, the frame also runs input, choices and reveal. Returns 1 when the message branch ran
	/// and 0 after the opcode loop.
	/// </summary>
	private int scr_go(GameLib app, int mode)
	{
		// Is set when an escape selector is a digit. The next 0 byte then empties the current line
		// instead of moving to the next one. It is declared outside both loops, so it carries
		// across tokens in one call.
		int clearLine = 0;
		int param1 = 0;
		int param2 = 0;
		StringBuilder stringBuilder = new StringBuilder();
		int result = 0;
		// The message branch runs while a message index is set or a wait state is still pending;
		// otherwise script opcodes run.
		if (app.scr_msg_idx != -1 || app.scr_msg_wait != 0)
		{
			// During the map name phase, with scr_flg[71] zero, only effect drawing moves forward
			// and message parsing is held off.
			if (app.map_name_pha != 0 && app.scr_flg[71] == 0)
			{
				if (app.efe_draw_flg != 0)
				{
					// When bit 128 is set, the effect flag is cleared instead of running
					// disp_efe_ctrl.
					if ((app.efe_draw_flg & 128) == 0)
					{
						this.disp_efe_ctrl(app);
					}
					else
					{
						app.efe_draw_flg = 0;
					}
				}
				return 1;
			}
			int msgStarted = 0;
			bool retry = false;
			// The outer loop repeats only when wait state 6 has applied a page and set up the next
			// message, so that message is parsed in the same call.
			do
			{
				retry = false;
				// These trackers are reset for each page. joinFlag stays 1 until a command whose
				// first byte isn't 106 appears. emptyLine stays 1 until a visible character
				// appears. hasCommand becomes 1 on any command. Together they pick wait 1, 4 or 6
				// at page end.
				int joinFlag = 1;
				int emptyLine = 1;
				int hasCommand = 0;
				msgStarted = 0;
				int topMsgState = 0;
				// Each pass takes one character or one control sequence. In mode 0 with a nonzero
				// scr_msg_spd, the loop ends after one token, so text is parsed one token per
				// frame.
				do
				{
					if (app.scr_msg_idx != -1)
					{
						int code = (int)(app.scr_data[app.scr_msg_idx] & 255);
						// A 255 byte followed by a byte of 252 or more ends the message text. The
						// position is saved in scr_msg_idx_mem and scr_msg_idx is cleared, which
						// also ends the inner loop.
						if (code == 255 && (app.scr_data[app.scr_msg_idx + 1] & 255) >= 252)
						{
							if (app.old_scr_msg_wait == 0)
							{
								app.scr_msg_wait = 1;
							}
							app.scr_msg_idx_mem = app.scr_msg_idx;
							app.scr_msg_idx = -1;
						}
						if (app.scr_msg_idx != -1 && app.scr_msg_wait == 0)
						{
							msgStarted = 1;
							// The countdown started by selector 87 drops by one per token. In mode
							// 0 the loop condition waits for it to reach zero.
							if (app.scr_msg_wait_cnt != 0)
							{
								app.scr_msg_wait_cnt--;
							}
							if (code == 0)
							{
								if (app.old_scr_msg_wait == 0)
								{
									if (app.scr_msg_line < 4)
									{
										// With clearLine set, the line is emptied in place. If
										// that line is 0, the page trackers are reset too, so the
										// page counts as empty again.
										if (clearLine == 0)
										{
											app.scr_msg_line++;
										}
										else
										{
											app.scr_msg[app.scr_msg_line] = string.Empty;
											app.a_msg[app.scr_msg_line].Length = 0;
											if (app.scr_msg_line == 0)
											{
												emptyLine = 1;
												hasCommand = 0;
												msgStarted = 0;
												joinFlag = 1;
											}
										}
									}
									else
									{
										app.scr_msg_wait = 1;
									}
								}
								app.scr_msg_idx++;
								clearLine = 0;
							}
							else
							{
								string text = string.Empty;
								int count = 0;
								int startIdx = app.scr_msg_idx;
								app.scr_msg_idx++;
								int next = (int)(app.scr_data[app.scr_msg_idx] & 255);
								// This is the Shift-JIS lead byte range. The pair is decoded with
								// length 2 and the index moves past the trail byte.
								if (code >= 128 && (code < 160 || code >= 224))
								{
									text = this.sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1, 2);
									app.scr_msg_idx++;
									emptyLine = 0;
									app.msg_null_flg = 0;
									count = 1;
									app.a_msg[app.scr_msg_line].Append(text);
								}
								else if (code == 92)
								{
									if (next == 71)
									{
										this.msg_game_set(app);
										// Wait 5 holds the message until scr_hensu[276] becomes 1
										// (see the wait 5 handler below).
										app.scr_msg_wait = 5;
									}
									else if (next == 80)
									{
										// The marker "%@" is appended to scr_msg for this choice.
										// sel_cnt counts the choices, and rnd_line_sta and
										// rnd_line_end grow to cover every line that holds one,
										// which is the range that selector 82 shuffles.
										text = "%@";
										app.scr_msg_idx++;
										app.sel_cnt++;
										if (app.rnd_line_sta > app.scr_msg_line)
										{
											app.rnd_line_sta = app.scr_msg_line;
										}
										if (app.rnd_line_end < app.scr_msg_line)
										{
											app.rnd_line_end = app.scr_msg_line;
										}
									}
									else if (next == 85)
									{
										// An optional digit after the selector gives the choice
										// depth. A digit KEY_DIR_SHARP+2 gives uin_sindo 3, and no
										// digit gives 1. The wait 2 handler later jumps to message
										// 4000 + sel_idx + (uin_sindo-1)*10, so for example depth
										// 3 with choice 1 gives 4021.
										int depth = (int)(app.scr_data[app.scr_msg_idx + 1] & 255);
										app.uin_sindo = 0;
										if (depth >= KEY_DIR_SHARP && depth <= 57)
										{
											app.uin_sindo = (short)(depth - KEY_DIR_SHARP);
											app.scr_msg_idx++;
										}
										app.uin_sindo += 1;
										app.scr_msg_wait = 2;
										app.scr_msg_idx++;
										app.not_flip_cnt = 1;
										if (app.shop_sel_wait != 0)
										{
											app.not_flip_cnt = (short)app.shop_sel_wait;
										}
									}
									else if (next == 67)
									{
										// The one byte after the selector must decode to a digit,
										// or int.Parse throws FormatException. The index moves
										// past the selector and the digit.
										app.can_idx = int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
										app.scr_msg_idx += 2;
									}
									else if (next == 82)
									{
										// This shuffles the choice lines. They are copied to
										// rnd_msg_tmp and written back in the order given by a row
										// of rnd_sel_tbl. Two lines pick row 0 or 1, and any other
										// count picks rows 0 to 7. Example: sta 1, end 2, row r
										// gives scr_msg[1+i] = tmp[rnd_sel_tbl[r][i]]. rnd_idx is
										// kept so the chosen position can later be mapped back.
										int lineCount = app.rnd_line_end - app.rnd_line_sta + 1;
										int line = 0;
										while (line < lineCount)
										{
											app.rnd_msg_tmp[line] = app.scr_msg[app.rnd_line_sta + line];
											line++;
										}
										if (lineCount == 2)
										{
											app.rnd_idx = this.srnd(app) & 1;
										}
										else
										{
											app.rnd_idx = (this.srnd(app) & 7);
										}
										line = 0;
										while (line < lineCount)
										{
											app.scr_msg[app.rnd_line_sta + line] = app.rnd_msg_tmp[this.rnd_sel_tbl[app.rnd_idx][line]];
											line++;
										}
										app.scr_msg_idx++;
									}
									else if (next == 84)
									{
										// This makes a timed choice. Three digits are parsed,
										// divided by 10 and capped at KEY_DIR_18; for example
										// "120" gives 12. The choice is confirmed on its own once
										// kaiwa_time reaches 270. The index moves past the
										// selector and the three digits.
										app.kaiwa_sel_flg = 1;
										app.kaiwa_time = 0;
										app.kaiwa_time_add = (sbyte)int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 3));
										app.kaiwa_time_add /= 10;
										if ((int)app.kaiwa_time_add > KEY_DIR_18)
										{
											app.kaiwa_time_add = (sbyte)KEY_DIR_18;
										}
										app.scr_msg_idx += 4;
									}
									else if (next == 83)
									{
										// A single digit presets the highlighted choice and clears
										// slot 2 of its uin_posi entry.
										app.sel_idx = (sbyte)int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
										app.scr_msg_idx += 2;
										app.uin_posi[(int)app.sel_idx][2] = 0;
									}
									else if (next == 75 || next == 78)
									{
										// This marks the end of a page, and selector 78 also arms
										// mov_next_chk for the wait 3 handler. For a normal page
										// the wait is 1. If the page held only commands the wait
										// is 4, and if every one of those commands was joinable it
										// is 6.
										if (next == 78)
										{
											app.mov_next_chk = true;
										}
										app.scr_msg_idx++;
										if (app.top_msg_flg == 0)
										{
											app.scr_msg_wait = 1;
											if (emptyLine != 0 && hasCommand != 0)
											{
												app.scr_msg_wait = 4;
												if (joinFlag == 1)
												{
													app.scr_msg_wait = 6;
												}
											}
										}
										else
										{
											// For a top message, the current line is rebuilt
											// through del_msg_com and del_msg_str and then merged
											// onto the line above. top_msg_flg 2 then stops
											// further appending below.
											StringBuilder stringBuilder2 = new StringBuilder();
											this.del_msg_com(app, app.scr_msg[app.scr_msg_line]);
											this.del_msg_str(app, stringBuilder2, app.scr_msg[app.scr_msg_line]);
											app.scr_msg[app.scr_msg_line] = stringBuilder2.ToString();
											if (app.scr_msg_line > 0)
											{
												app.scr_msg[app.scr_msg_line - 1] += app.scr_msg[app.scr_msg_line];
												app.scr_msg[app.scr_msg_line] = string.Empty;
												app.scr_msg_line = 0;
											}
											app.top_msg_flg = 2;
											topMsgState = 0;
										}
									}
									else if (next == 87)
									{
										// Sets the token countdown and pauses with wait 1.
										app.scr_msg_wait_cnt = KEY_DIR_18;
										app.scr_msg_wait = 1;
										app.scr_msg_idx++;
									}
									else if (next == 77)
									{
										// A single digit sets uin_cnt_max.
										app.uin_cnt_max = (sbyte)int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
										app.scr_msg_idx += 2;
									}
									else if (next == 69)
									{
										// This ends the message text like the 255 terminator. A
										// page that held only commands asks for wait 4, so it is
										// flushed without waiting for a key.
										app.scr_msg_idx_mem = app.scr_msg_idx;
										app.scr_msg_idx = -1;
										if (app.old_scr_msg_wait == 0)
										{
											app.scr_msg_wait = 1;
										}
										if (emptyLine != 0 && hasCommand != 0)
										{
											app.scr_msg_wait = 4;
										}
									}
									else if (next >= KEY_DIR_SHARP && next <= 57)
									{
										// A digit selector arms clearLine, so the next 0 byte
										// clears the line instead of breaking it.
										clearLine = 1;
									}
								}
								else
								{
									// A single-byte character. When code equals KEY_DIR_25, it
									// opens a command that gathers bytes into text until another
									// KEY_DIR_25, which is consumed. A 0 or 255 byte also stops
									// the gathering but is left in place. The byte after the
									// opener decides: 106 keeps joinFlag, 110 asks for a player
									// name, and 84 starts a top message.
									text = this.sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1, 1);
									if (code == KEY_DIR_25)
									{
										int endFlag = 0;
										int nameFlag = 0;
										code = (int)(app.scr_data[app.scr_msg_idx] & 255);
										hasCommand = 1;
										if (code != 106)
										{
											joinFlag = 0;
										}
										if (code == 110)
										{
											nameFlag = 1;
										}
										else if (code == 84)
										{
											app.top_msg_flg = 1;
											topMsgState = 1;
										}
										for (;;)
										{
											code = (int)(app.scr_data[app.scr_msg_idx] & 255);
											if (code == 0 || code == 255)
											{
												break;
											}
											if (code != KEY_DIR_25)
											{
												stringBuilder.Append(text);
												stringBuilder.Append(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx, 1));
												text = stringBuilder.ToString();
												stringBuilder.Length = 0;
											}
											else
											{
												endFlag = 1;
											}
											app.scr_msg_idx++;
											if (endFlag != 0)
											{
												break;
											}
										}
										// Position 0 is the opener and position 1 is the selector,
										// so positions 2 and 3 are digits for the name slot and
										// the maximum length. Example: slot 1, length 4, and a
										// three-letter name gives a length clipped to 3. For slot
										// 8 or above, the raw command text is shown.
										if (nameFlag != 0)
										{
											int nameNo = int.Parse(text.Substring(2, 1));
											int nameLen = int.Parse(text.Substring(3, 1));
											if (nameNo < 8)
											{
												if (nameLen > app.ply_name_tbl[nameNo].Length)
												{
													nameLen = app.ply_name_tbl[nameNo].Length;
												}
												text = app.ply_name_tbl[nameNo].Substring(0, nameLen);
											}
											count = text.Length;
											app.a_msg[app.scr_msg_line].Append(text);
										}
									}
									else
									{
										// An ordinary one-byte character counts as visible text
										// and goes to both buffers.
										emptyLine = 0;
										app.msg_null_flg = 0;
										count = 1;
										app.a_msg[app.scr_msg_line].Append(text);
									}
									// If a top message was started by an earlier token rather than
									// in this pass, the page is flushed with wait 4. The index is
									// rewound to startIdx so this token is parsed again
									// afterwards, and topMsgState 2 keeps it from being appended
									// now.
									if (app.top_msg_flg != 0 && topMsgState == 0)
									{
										app.top_msg_flg = 0;
										app.scr_msg_wait = 4;
										topMsgState = 2;
										app.scr_msg_idx = startIdx;
									}
								}
								app.old_scr_msg_wait = 0;
								// Commands are appended to scr_msg even though they add nothing to
								// a_msg or to count, so scr_msg keeps the command text. Each
								// visible character raises scr_msg_cnt_max by KEY_DIR_8, which is
								// the limit that scr_msg_put_cnt reveals toward.
								if (app.top_msg_flg != 2 && topMsgState != 2 && app.scr_msg_line < 4)
								{
									stringBuilder.Append(app.scr_msg[app.scr_msg_line]);
									stringBuilder.Append(text);
									app.scr_msg[app.scr_msg_line] = stringBuilder.ToString();
									stringBuilder.Length = 0;
									app.scr_msg_cnt[app.scr_msg_line] += count;
									app.scr_msg_cnt_max += count * KEY_DIR_8;
								}
							}
						}
					}
				}
				while (app.scr_msg_idx != -1 && (mode == 1 || (app.scr_msg_spd == 0 && app.scr_msg_wait == 0 && app.scr_msg_wait_cnt == 0)));
				int codeSet = 0;
				// Wait 6 means the page held only joinable commands. They are applied and the next
				// message is set up right away, and the parse loop runs again.
				if (app.scr_msg_wait == 6)
				{
					this.scr_msg_code_set(app);
					this.next_msg_set(app, 0);
					codeSet = 1;
				}
				if (codeSet != 0)
				{
					retry = true;
				}
			}
			while (retry);
			// The soft key changes are kept only while wait 5 is pending.
			if (app.scr_msg_wait != 5)
			{
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;
			}
			app.cptDrw |= app.msgFlg;
			// -521 equals ~520, so this clears bits 8 and 512 of cptDrw while effect states 1 to 3
			// run or queued effects are past tefe_lock_cnt, unless a move is about to advance the
			// page.
			if ((app.efe_draw_flg & 127) == 2 || (app.efe_draw_flg & 127) == 3 || (app.efe_draw_flg & 127) == 1 || (shared_data.effect_req_cnt > app.tefe_lock_cnt && app.gamPha != KEY_DIR_MAX))
			{
				if (!app.mov_next_flg)
				{
					app.cptDrw &= -521;
				}
			}
			// Input, choices and the text reveal run only in mode 0.
			if (mode == 0)
			{
				app.map_rewrite_flg = 1;
				// This is a skip gesture, allowed only in field modes 4 or KEY_DIR_10 when nothing
				// blocks it. scr_flg[136]=2 stops it from firing again. The message is dropped and
				// advanced, top-message entries with slot 6 above 2 are clamped to 2, and entries
				// with slot 5 positive are blanked with 9999. Returns at once.
				if (app.scr_flg[137] == 0)
				{
					if (app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_10)
					{
						if (app.mes_worp_flg == 0 && app.scr_hensu[276] == 0 && app.scr_flg[136] == 0)
						{
							app.sftKeyChg = KEY_DIR_5;
							if (this.double_touch_chk(-1))
							{
								this.snd_req_sub(app, 14, 1);
								app.scr_flg[136] = 2;
								app.old_scr_msg_wait = 0;
								app.scr_msg_wait = 1;
								app.scr_msg_idx = -1;
								app.move_chr_cnt = (app.move_act_flg = 0);
								this.next_msg_set(app, 1);
								int msgNo = 0;
								while (msgNo < KEY_DIR_18)
								{
									if (app.top_msg_tbl[msgNo][6] > 2)
									{
										app.top_msg_tbl[msgNo][6] = 2;
									}
									if (app.top_msg_tbl[msgNo][5] > 0)
									{
										app.top_msg_tbl[msgNo][0] = 9999;
										app.top_msg[msgNo] = string.Empty;
									}
									msgNo++;
								}
								this.double_touch_init(false);
								return 1;
							}
						}
					}
				}
				// Wait 2 is the choice input. The number of options is uin_cnt/2. uin_cnt is
				// zeroed on every frame once this handler has run, and the last positive value is
				// kept in uin_cnt_copy.
				if (app.scr_msg_wait == 2)
				{
					if (app.uin_cnt > 0)
					{
						bool cancelSel = false;
						int directSel = 0;
						if ((app.mnuFlg & KEY_DIR_4) != 0)
						{
							int buttonMask = SYS_KEY_BUTTON_ON;
							app.sftKeyChg = 3;
							if ((app.joyTrg & buttonMask) != 0L)
							{
								// The cancel button chooses can_idx when it is set. Otherwise it
								// chooses the middle entry for four or more choices (sel_cnt 6
								// gives 2), or else 0.
								if (app.can_idx == -1)
								{
									if (app.sel_cnt >= 4)
									{
										app.sel_idx = (short)(app.sel_cnt / 2 - 1);
									}
									else
									{
										app.sel_idx = 0;
									}
								}
								else
								{
									app.sel_idx = (short)app.can_idx;
								}
								cancelSel = true;
							}
						}
						else if (app.scr_hensu[3] == KEY_DIR_11 || app.scr_hensu[3] == KEY_DIR_12 || app.scr_hensu[3] == KEY_DIR_13 || app.scr_hensu[3] == KEY_DIR_19 || app.scr_hensu[3] == KEY_DIR_20 || app.scr_hensu[3] == KEY_DIR_18 || app.scr_hensu[3] == KEY_DIR_24)
						{
							int buttonMask = SYS_KEY_BUTTON_ON;
							app.sftKeyChg = 4;
							if ((app.joyTrg & buttonMask) != 0L)
							{
								if (app.scr_hensu[3] == KEY_DIR_18)
								{
									app.sel_idx = 9;
								}
								else
								{
									app.sel_idx = 2;
								}
								cancelSel = true;
							}
						}
						else if (app.scr_hensu[3] == 4 && app.scr_flg[KEY_DIR_ALL] != 0)
						{
							app.sftKeyChg = 3;
							if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
							{
								app.sel_idx = 9;
								cancelSel = true;
							}
						}
						// 28672 is 4096|8192|16384, which are three keys that pick a choice
						// directly. They are ignored while any joyCnt bit in 1225 is held.
						// Pressing the key of the highlighted choice confirms it. Otherwise the
						// cursor moves with a sound, or in touch mode outside the listed cases the
						// choice is confirmed at once.
						if ((app.joyCnt & 1225L) == 0L && !cancelSel && (app.joyTrg & 28672L) != 0L)
						{
							int keyIdx = this.get_sc_key_idx(app.joyTrg & 28672L);
							if (app.sel_idx == keyIdx)
							{
								directSel = 1;
							}
							else if (this.touch_mode == 0 || app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_10 || app.yad_plate_flg == 2)
							{
								this.snd_req_sub(app, KEY_DIR_1, 1);
							}
							else
							{
								directSel = 1;
							}
							app.sel_idx = (short)keyIdx;
						}
						// Confirmation comes from cancel, a direct key, the select trigger, or a
						// timed choice running out. Cancel indexes skip the shuffle mapping, and
						// other indexes go back through rnd_sel_tbl to their order before the
						// shuffle. The result is stored in scr_hensu[4], and the message jump uses
						// the depth formula.
						if (cancelSel || directSel != 0 || (app.joyTrg & _KEY_DIR_SELECT) != 0L || (app.kaiwa_sel_flg != 0 && app.kaiwa_time >= 270))
						{
							if (!cancelSel)
							{
								this.snd_req_sub(app, 14, 1);
							}
							else
							{
								this.snd_req_sub(app, KEY_DIR_3, 1);
							}
							app.scr_msg_wait = 0;
							if (!cancelSel && app.rnd_idx != -1)
							{
								app.sel_idx = (short)this.rnd_sel_tbl[app.rnd_idx][(int)app.sel_idx];
							}
							app.scr_hensu[4] = (short)app.sel_idx;
							app.scr_msg_idx = this.chk_scr_msg(app, app.scr_msg_idx, 4000 + (int)app.sel_idx + ((int)app.uin_sindo - 1) * 10);
							this.scr_msg_clr(app);
							app.scr_snd_req_flg = (app.scr_bgm_req_flg = 0);
							app.mes_vib_flg = (app.mes_gold_flg = (app.mes_medal_flg = 0));
							app.mes_fuki_bit = 0;
							app.mes_flg_bit = (app.mes_hen_bit = (app.mes_befe_bit = (app.item_set_flg = (app.item_clr_flg = (app.top_msg_set_flg = (app.tefe_set_flg = 0))))));
							app.mes_flg_hen_rnd_cnt = (app.mes_flg_hen_rnd_bit = 0);
							app.mes_kakin_point_flg = 0;
							// -9 equals ~8 and clears bit 8 of cptDrw. The ~64 mask further down
							// clears bit 64 the same way.
							app.cptDrw &= -9;
							if (app.scr_hensu[7] == 0)
							{
								app.map_rewrite_flg = 1;
							}
							this.bup_set(app, 0, 3);
							app.not_flip_cnt = 3;
							if (app.scr_hensu[3] == KEY_DIR_21)
							{
								app.not_flip_cnt = 0;
							}
							else if (app.scr_hensu[3] == KEY_DIR_11 || app.scr_hensu[3] == KEY_DIR_12)
							{
								app.not_flip_cnt = 4;
							}
							if ((app.mnuFlg & USER_KEY_BUTTON_MAX) != 0)
							{
								app.mnuFlg &= -65;
								app.cptDrw &= -65;
								app.cur_col = app.last_cur_col;
								app.map_rewrite_flg = 1;
							}
						}
						else if (app.scr_msg_shop_msg_flg != 0 || app.yad_plate_flg == 1 || app.scr_hensu[277] == 5)
						{
							// Shop, inn-plate or scr_hensu[277]==5 choices move with joyCnt bits
							// 64 and 128, and others use bits 8 and 1. Both wrap over uin_cnt/2;
							// with 3 options, 2+1 gives 0 and 0-1 gives 2.
							if ((app.joyCnt & 64L) != 0L)
							{
								app.sel_idx += 1;
								app.sel_idx %= (short)(app.uin_cnt / 2);
								this.snd_req_sub(app, KEY_DIR_1, 1);
							}
							else if ((app.joyCnt & 128L) != 0L)
							{
								app.sel_idx -= 1;
								if (app.sel_idx < 0)
								{
									app.sel_idx += (short)(app.uin_cnt / 2);
								}
								this.snd_req_sub(app, KEY_DIR_1, 1);
							}
						}
						else if ((app.joyCnt & 8L) != 0L)
						{
							app.sel_idx += 1;
							app.sel_idx %= (short)(app.uin_cnt / 2);
							this.snd_req_sub(app, KEY_DIR_1, 1);
						}
						else if ((app.joyCnt & 1L) != 0L)
						{
							app.sel_idx -= 1;
							if (app.sel_idx < 0)
							{
								app.sel_idx += (short)(app.uin_cnt / 2);
							}
							this.snd_req_sub(app, KEY_DIR_1, 1);
						}
						app.uin_cnt_copy = app.uin_cnt;
					}
					app.uin_cnt = 0;
				}
				else if (app.scr_msg_wait == 5)
				{
					// Wait 5 ends only once scr_hensu[276] is set to 1. The flag is cleared, the
					// message is advanced, and the choice state is reset.
					if (app.scr_hensu[276] == 1)
					{
						app.scr_hensu[276] = 0;
						this.next_msg_set(app, 0);
						this.bup_init(app);
						app.uin_cnt_copy = 0;
						app.uin_cnt_max = 0;
						app.uin_cnt = 0;
						app.sel_idx = 0;
						app.uin_sindo = 0;
						app.map_rewrite_flg = 1;
						app.cptDrw &= -9;
					}
				}
				else if (app.scr_msg_wait == 3)
				{
					// Wait 3 waits first for the effect, then for queued effects to drop to the
					// lock count. After that it waits for moves to end (count 0, or 1 when
					// move_aft_eve is set) unless mov_next_chk forces it. That flag is turned into
					// mov_next_flg so the next page advances on its own once the moves end.
					if (app.efe_draw_flg != 0)
					{
						if ((app.efe_draw_flg & 128) == 0)
						{
							this.disp_efe_ctrl(app);
						}
						else
						{
							app.efe_draw_flg = 0;
						}
					}
					else if (shared_data.effect_req_cnt <= app.tefe_lock_cnt)
					{
						if (app.move_chr_cnt == 0 || (app.move_aft_eve != -1 && app.move_chr_cnt == 1) || app.mov_next_chk)
						{
							if (app.mov_next_chk)
							{
								app.mov_next_flg = true;
								app.mov_next_chk = false;
							}
							this.next_msg_set(app, 0);
						}
					}
					app.cptDrw &= ~app.msgFlg;
				}
				else if (app.scr_msg_wait == 4)
				{
					// Wait 4 flushes the page. old_scr_msg_wait=1 stops the next break or
					// terminator from setting a new wait before wait 3 moves on to the next
					// message.
					this.scr_msg_code_set(app);
					app.cptDrw &= ~app.msgFlg;
					app.old_scr_msg_wait = 1;
					this.scr_msg_clr(app);
					app.scr_msg_wait = 3;
					this.mes_chr_make_chk(app);
				}
				else if (msgStarted == 0 && (app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0) && (shared_data.effect_req_cnt <= app.tefe_lock_cnt || app.gamPha == KEY_DIR_MAX))
				{
					// The page is idle with no new token this frame. It advances on the held
					// select key, on a finished move while mov_next_flg is set, or on an empty
					// message once its effect is done. The first trigger shows the whole page, and
					// the next one stops sound 1 and moves to the next message.
					if ((app.msg_null_flg == 0 && !app.mov_next_flg && (app.joyCnt & _KEY_DIR_SELECT) != 0L) || (app.mov_next_flg && (app.move_chr_cnt == 0 || (app.move_aft_eve != -1 && app.move_chr_cnt == 1))) || (app.msg_null_flg == 1 && (app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait == 0))
					{
						if ((app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait == 0)
						{
							app.scr_msg_put_cnt = app.scr_msg_cnt_max;
						}
						app.mov_next_flg = false;
						if (app.scr_msg_put_cnt < app.scr_msg_cnt_max)
						{
							app.scr_msg_put_cnt = app.scr_msg_cnt_max;
						}
						else
						{
							this.snd_stop(app, 1);
							this.next_msg_set(app, 1);
						}
					}
					else
					{
						// The text is revealed by scr_msg_cnt_add per frame, but not while
						// not_flip_cnt is nonzero, and the value is clamped to the maximum.
						// sys_save[6]==2 shows the text at once.
						if (app.not_flip_cnt == 0)
						{
							app.scr_msg_put_cnt += app.scr_msg_cnt_add;
						}
						if (app.scr_msg_put_cnt > app.scr_msg_cnt_max || app.sys_save[6] == 2)
						{
							app.scr_msg_put_cnt = app.scr_msg_cnt_max;
						}
					}
				}
				else
				{
					if (app.not_flip_cnt == 0)
					{
						app.scr_msg_put_cnt += app.scr_msg_cnt_add;
					}
					if (app.scr_msg_put_cnt > app.scr_msg_cnt_max || app.sys_save[6] == 2)
					{
						app.scr_msg_put_cnt = app.scr_msg_cnt_max;
					}
					if (app.mov_next_flg && app.efe_draw_flg != 0)
					{
						if ((app.efe_draw_flg & 128) == 0)
						{
							this.disp_efe_ctrl(app);
						}
						else
						{
							app.efe_draw_flg = 0;
						}
					}
				}
			}
			result = 1;
		}
		else
		{
			// Each pass reads the opcode at scr_idx and steps past it. Each operand takes two
			// index units, so an opcode with k operands moves on by 2k. The loop ends when an
			// opcode opens a message or sets stopFlag.
			bool stopFlag = false;
			app.uin_sindo = 0;
			do
			{
				int codeIdx = app.scr_idx;
				app.scr_idx = codeIdx + 1;
				int command = this.get_scr_code(app, codeIdx, 0);
				switch (command)
				{
				case 0:
					// End of script. A pending action check runs once if scr_hensu[1] is set.
					if (app.chrMakChk && app.scr_hensu[1] != 0)
					{
						int actIdx = this.scr_action_chk(app, app.scr_hensu[1], this.tbl_make_base[0], this.tbl_make_makFlg[0]);
						if (actIdx >= 0)
						{
							this.char_make_ctrl(app);
						}
						app.chrMakChk = false;
					}
					stopFlag = true;
					break;
				// Unconditional jump to the operand address.
				case 1:
					app.scr_idx = this.get_scr_code(app, app.scr_idx, 2);
					break;
				case 2:
					app.joy_wait = 3L;
					app.scr_msg_idx = this.get_scr_code(app, app.scr_idx, 2);
					app.scr_idx += 2;
					this.scr_msg_clr(app);
					break;
				case 3:
				{
					// A value of 0 is stored as 1, and a negative work index stores nothing.
					int value = this.get_scr_code(app, app.scr_idx, 1);
					if (value == 0)
					{
						value = 1;
					}
					int workIdx = this.get_scr_code(app, app.scr_idx + 2, 2);
					if (workIdx >= 0)
					{
						this.set_scr_work(app, workIdx, value);
					}
					app.scr_idx += 4;
					break;
				}
				case 4:
				{
					// Jump table. The entry at table + value*2 is the target; for example, a table
					// at 500 with value 3 reads the entry at 506.
					int tableAdr = this.get_scr_code(app, app.scr_idx, 2);
					int selAdr = this.get_scr_code(app, app.scr_idx + 2, 2);
					int selVal = this.get_scr_code(app, selAdr, 1);
					tableAdr += selVal * 2;
					app.scr_idx = this.get_scr_code(app, tableAdr, 2);
					break;
				}
				case 6:
				case 7:
				case 8:
				{
					int actNo = this.get_scr_code(app, app.scr_idx, 2);
					app.scr_idx += 2;
					// The opcode chooses a row of tbl_make_base and tbl_make_makFlg. On a match,
					// opcode 7 reads the field mode from the byte after it and stops in field
					// modes 4 or KEY_DIR_10 when the player's gchr_flg is 0. Opcode 8 opens the
					// message stored there, which ends the loop.
					int makeBase = (int)this.tbl_make_base[command - 6];
					int actIdx = this.scr_action_chk(app, actNo, makeBase, this.tbl_make_makFlg[command - 6]);
					if (actIdx >= 0)
					{
						actIdx++;
						if (command == 6)
						{
							this.char_make_ctrl(app);
						}
						else if (command == 7)
						{
							app.scr_hensu[3] = (short)this.get_byte_code(app, actIdx);
							if (app.gchr_flg[(int)app.plyIdx] == 0 && (app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_10))
							{
								this.char_make_ctrl(app);
								stopFlag = true;
							}
						}
						else if (command == 8)
						{
							app.scr_msg_idx = this.get_scr_code(app, actIdx, 2);
						}
					}
					break;
				}
				case 9:
					// Opcodes 9 to 14 compare two operands as ==, !=, <, >, <= and >= in that
					// order. When the test holds they jump to the third operand, and otherwise
					// they skip all three.
					param1 = this.get_scr_code(app, app.scr_idx, 1);
					param2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					if (param1 == param2)
					{
						app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				case 10:
					param1 = this.get_scr_code(app, app.scr_idx, 1);
					param2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					if (param1 != param2)
					{
						app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				case 11:
					param1 = this.get_scr_code(app, app.scr_idx, 1);
					param2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					if (param1 < param2)
					{
						app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				case 12:
					param1 = this.get_scr_code(app, app.scr_idx, 1);
					param2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					if (param1 > param2)
					{
						app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				case 13:
					param1 = this.get_scr_code(app, app.scr_idx, 1);
					param2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					if (param1 <= param2)
					{
						app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				case 14:
					param1 = this.get_scr_code(app, app.scr_idx, 1);
					param2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					if (param1 >= param2)
					{
						app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				case 15:
				case 16:
				case 17:
				case 18:
				case 19:
				{
					// The first operand is read twice, as the left value and as the work index
					// that takes the result. Division and modulo by zero give 0 instead of
					// throwing.
					param1 = this.get_scr_code(app, app.scr_idx, 1);
					int workIdx = this.get_scr_code(app, app.scr_idx, 2);
					param2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					switch (command)
					{
					case 15:
						param1 += param2;
						break;
					case 16:
						param1 -= param2;
						break;
					case 17:
						param1 *= param2;
						break;
					case 18:
						if (param2 == 0)
						{
							param1 = 0;
						}
						else
						{
							param1 /= param2;
						}
						break;
					case 19:
						if (param2 == 0)
						{
							param1 = 0;
						}
						else
						{
							param1 %= param2;
						}
						break;
					}
					this.set_scr_work(app, workIdx, param1);
					app.scr_idx += 4;
					break;
				}
				case 21:
				case 32:
				{
					int workIdx = this.get_scr_code(app, app.scr_idx, 2);
					// The width of the value is chosen by comparing the opcode with KEY_DIR_9.
					int value = this.get_scr_code(app, app.scr_idx + 2, (command == KEY_DIR_9) ? 1 : 2);
					this.set_scr_work(app, workIdx, value);
					app.scr_idx += 4;
					break;
				}
				case 22:
				case 37:
				{
					app.joy_wait = 3L;
					// A value above 65535 left by opcode 38 in scr_work32 overrides the message
					// number once and is then cleared. The message buffers are cleared only when
					// chk_scr_msg finds the message.
					int msgBase = this.get_scr_code(app, app.scr_idx, (command == KEY_DIR_10) ? 2 : 1);
					int msgNo;
					if (app.scr_work32 != 0)
					{
						msgNo = app.scr_work32;
						app.scr_work32 = 0;
					}
					else
					{
						msgNo = this.get_scr_code(app, app.scr_idx + 2, 1);
					}
					app.scr_msg_idx = this.chk_scr_msg(app, msgBase, msgNo);
					if (app.scr_msg_idx != -1)
					{
						this.scr_msg_clr(app);
					}
					app.scr_idx += 4;
					break;
				}
				case 23:
				{
					int flagNo = this.get_scr_code(app, app.scr_idx, 1);
					int flagVal = this.get_scr_code(app, app.scr_idx + 2, 1);
					// Nonzero values for flags 230 to 399 are written only when
					// flg_eve_sys_set_chk allows the event. The flag numbers below trigger side
					// effects such as turning the event character or storing the player's facing.
					if (flagVal == 0 || flagNo < 230 || flagNo >= 400 || this.flg_eve_sys_set_chk(app, flagNo - 230))
					{
						app.scr_flg[flagNo] = (sbyte)flagVal;
					}
					if (flagNo == 1)
					{
						app.gchr_muki[(int)app.eve_chr_num] -= 1;
						if (app.gchr_muki[(int)app.eve_chr_num] < 0)
						{
							app.gchr_muki[(int)app.eve_chr_num] = 3;
						}
					}
					else if (flagNo == KEY_SENSOR_INIT && flagVal == 1 && app.scr_flg[KEY_DIR_25] == 1)
					{
						app.scr_flg[KEY_DIR_27] = app.gchr_muki[(int)app.plyIdx];
					}
					else if (flagNo == 58 && flagVal == 1 && app.scr_flg[KEY_DIR_25] == 2)
					{
						app.scr_flg[KEY_DIR_28] = app.gchr_muki[(int)app.plyIdx];
					}
					else if (flagNo == KEY_DIR_25 && flagVal == 2 && this.kakoi_hit_chk(app, 2) > 0)
					{
						app.air_ship_ofy = 0;
						app.air_ship_addy = KEY_DIR_0;
						this.bgm_req(app, 7);
					}
					app.scr_idx += 4;
					// Every flag write except KEY_DIR_24 asks for the action check at script end.
					if (flagNo != KEY_DIR_24)
					{
						app.chrMakChk = true;
					}
					break;
				}
				case 24:
				{
					param1 = this.get_scr_code(app, app.scr_idx, 1);
					param2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					// 1996 to 1999 are not variable indexes. 1998 stores a value for the next
					// 1999, which sends it to analytics (0 becomes 1), and 1996 stores a trophy
					// number that 1997 uses. Setting param1 to -1 skips the write below.
					if (param1 == 1998)
					{
						code_analytics_value = param2;
						param1 = -1;
					}
					else if (param1 == 1999)
					{
						if (code_analytics_value == 0)
						{
							code_analytics_value = 1;
						}
						this.analytics_send_idx(app, param2, code_analytics_value);
						code_analytics_value = 0;
						param1 = -1;
					}
					else if (param1 == 1996)
					{
						code_trophy_num = param2;
						param1 = -1;
					}
					else if (param1 == 1997)
					{
						this.scr_trophy_set(app, code_trophy_num, param2);
						param1 = -1;
					}
					else if (param1 == KEY_DIR_0)
					{
						// For index KEY_DIR_0, value 3 picks a random number from 0 to
						// scr_hensu[298], 14 stores 30000+makParDat[0], 2 is kept, and any other
						// value stores 0.
						if (param2 != 2)
						{
							if (param2 == 3)
							{
								param2 = this.srnd(app) % (app.scr_hensu[298] + 1);
							}
							else if (param2 == 14)
							{
								param2 = 30000 + app.makParDat[0];
							}
							else
							{
								param2 = 0;
							}
						}
					}
					if (param1 >= 0)
					{
						app.scr_hensu[param1] = (short)param2;
					}
					// Writing variable 278 runs event dispatch. 0 clears the pending event and may
					// set the flag at 230+map_msg_eve, 1 runs the full check, and 2 replays the
					// stored event number.
					if (param1 == 278)
					{
						if (param2 == 0)
						{
							int eventNo = 9999;
							app.scr_hensu[275] = (short)eventNo;
							this.eve_msg_go_chk_sub(app, (short)eventNo);
							if (eventNo == 9999)
							{
								int eventFlag = 230 + app.map_msg_eve;
								if (eventFlag < 2000 && this.flg_eve_sys_set_chk(app, eventFlag - 230))
								{
									app.scr_flg[eventFlag] = 1;
								}
							}
						}
						else if (param2 == 1)
						{
							this.eve_msg_go_chk(app);
						}
						else if (param2 == 2)
						{
							this.eve_msg_go_chk_sub(app, app.scr_hensu[275]);
						}
					}
					else if (param1 == 275 && param2 == 9998)
					{
						app.scr_hensu[275] = (short)this.chk_event(app, 0, app.scr_hensu[1090]);
					}
					else if (param1 == 301)
					{
						this.shop_menu_make(app, app.scr_hensu[301], app.makParDat[0]);
					}
					app.scr_idx += 4;
					app.chrMakChk = true;
					break;
				}
				case 25:
				{
					int flagNo = this.get_scr_code(app, app.scr_idx, 1);
					int flagVal = this.get_scr_code(app, app.scr_idx + 2, 1);
					int jumpAdr = this.get_scr_code(app, app.scr_idx + 4, 2);
					// Jumps when the flag equals the operand; otherwise skips three operands.
					if ((int)app.scr_flg[flagNo] == flagVal)
					{
						app.scr_idx = jumpAdr;
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				}
				case 26:
				{
					int cmpType = this.get_scr_code(app, app.scr_idx, 1);
					int hensuIdx = this.get_scr_code(app, app.scr_idx + 2, 1);
					int cmpVal = this.get_scr_code(app, app.scr_idx + 4, 1);
					int jumpAdr = this.get_scr_code(app, app.scr_idx + 6, 2);
					// chk_hensu compares in the way cmpType selects, and a nonzero result takes
					// the jump.
					if (this.chk_hensu(app, (short)hensuIdx, cmpVal, cmpType) != 0)
					{
						app.scr_idx = jumpAdr;
					}
					else
					{
						app.scr_idx += 8;
					}
					break;
				}
				case 27:
				case 28:
				{
					int workIdx = this.get_scr_code(app, app.scr_idx, 2);
					int srcIdx = this.get_scr_code(app, app.scr_idx + 2, 1);
					int value;
					if (command == KEY_DIR_15)
					{
						value = (int)app.scr_flg[srcIdx];
					}
					else
					{
						value = (int)app.scr_hensu[srcIdx];
					}
					this.set_scr_work(app, workIdx, value);
					app.scr_idx += 4;
					break;
				}
				case 29:
				case 30:
					// This is a call, and the return address is the one after its single operand.
					// With seven entries already stored, nothing is pushed and scr_idx is left on
					// the operand.
					if (app.ret_cnt < 7)
					{
						app.ret_idx[app.ret_cnt] = app.scr_idx + 2;
						app.ret_cnt++;
						app.scr_idx = this.get_scr_code(app, app.scr_idx, (command == KEY_DIR_17) ? 2 : 1);
					}
					break;
				case 31:
					// This is a return, and it does nothing when the stack is empty.
					if (app.ret_cnt > 0)
					{
						app.ret_cnt--;
						app.scr_idx = app.ret_idx[(int)app.ret_cnt];
					}
					break;
				case 33:
				{
					worp_chr_clr(app);
					GSYS.route_ctrl_init(1);
					this.zoom_tx = (this.zoom_ty = -1);
					// A player with zero HP skips the warp. makParCnt chooses the form: 1 is a map
					// (192 to 196 set mode 3), 3 is an in-map warp, 4 or more gives position,
					// facing and map, and 0 is derived from map numbers; for example, 299=2 and
					// 300=1 give 9.
					if (app.gchr_hp[(int)app.plyIdx] == 0)
					{
						app.scr_idx += 2;
						break;
					}
					efe_wait_set(app, 1);
					param1 = this.get_scr_code(app, app.scr_idx, 1);
					app.worpPosX = -1;
					if (param1 == 99)
					{
						app.worpFlg = 1;
					}
					else
					{
						app.worpFlg = 2;
					}
					if (app.makParCnt == 1)
					{
						switch (app.makParDat[0])
						{
						case 192:
						case 193:
						case 194:
						case 195:
						case 196:
							app.scr_hensu[6] = 3;
							break;
						default:
							app.worpMap = (int)app.makParDat[0];
							app.scr_hensu[6] = 6;
							break;
						}
					}
					else if (app.makParCnt > 3)
					{
						app.worpPosX = (int)app.makParDat[0];
						app.worpPosY = (int)app.makParDat[1];
						app.worpMuki = (sbyte)app.makParDat[2];
						app.worpMap = (int)app.makParDat[3];
						app.scr_hensu[6] = 6;
					}
					else if (app.makParCnt == 3)
					{
						this.chara_worp(app, (short)app.makParDat[0], (short)app.makParDat[1], (sbyte)app.makParDat[2]);
						if (app.scr_tobi_flg != 0)
						{
							app.scr_tobi_flg = 2;
						}
					}
					else if (app.makParCnt == 0)
					{
						app.worpMap = (app.scr_hensu[299] << 2) + app.scr_hensu[300];
						app.scr_hensu[6] = 6;
					}
					app.scr_idx += 2;
					break;
				}
				case 34:
					param1 = this.get_scr_code(app, app.scr_idx, 2);
					// Until chr_mov_ctrl reports done, scr_idx is stepped back onto the opcode so
					// the same move runs again on the next call.
					if (this.chr_mov_ctrl(app, param1))
					{
						app.scr_idx += 2;
						break;
					}
					app.scr_idx--;
					stopFlag = true;
					break;
				case 35:
					if (app.ret_cnt < 7)
					{
						// This is a table call: it pushes the address after its two operands and
						// jumps through the table entry.
						int tableAdr = this.get_scr_code(app, app.scr_idx, 2);
						int selAdr = this.get_scr_code(app, app.scr_idx + 2, 2);
						int selVal = this.get_scr_code(app, selAdr, 1);
						tableAdr += selVal * 2;
						app.ret_idx[app.ret_cnt] = app.scr_idx + 4;
						app.ret_cnt++;
						app.scr_idx = this.get_scr_code(app, tableAdr, 2);
					}
					break;
				case 36:
					param1 = this.get_scr_code(app, app.scr_idx, 1);
					param2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					app.item_chk_cnt = this.get_scr_code(app, app.scr_idx + 4, 1);
					// The item check result goes to scr_flg[1], and 65535 skips the check.
					if (param1 != 65535)
					{
						app.scr_flg[1] = (sbyte)this.item_chk(app, param1, param2);
					}
					app.scr_idx += 6;
					break;
				case 38:
				{
					param1 = this.get_scr_code(app, app.scr_idx, 1);
					if (param1 == 6666)
					{
						param1 = this.get_scr_code(app, app.scr_idx, 2);
						// Example: scr_hensu[288] of 0x0305 gives 20000+3*1000+5 = 23005.
						int value = 20000 + (((int)app.scr_hensu[288] >> 8 & 255) * 1000 + ((int)app.scr_hensu[288] & 255));
						this.set_scr_work(app, param1, value);
						app.scr_idx += 2;
					}
					else
					{
						param1 = this.get_scr_code(app, app.scr_idx, 2);
						int value = (int)app.scr_hensu[10];
						if (value == 200)
						{
							value = 0;
						}
						sbyte enable = 1;
						// With four or more parameters, makParDat[2] names a flag that must be 0
						// (when makParDat[3] is 0) or 1, 2 or 4; otherwise 8888 is stored.
						if (app.makParCnt >= 4)
						{
							if (app.makParDat[3] == 0)
							{
								if (app.scr_flg[(int)app.makParDat[2]] != 0)
								{
									enable = 0;
								}
							}
							else if (app.scr_flg[(int)app.makParDat[2]] != 1 && app.scr_flg[(int)app.makParDat[2]] != 2 && app.scr_flg[(int)app.makParDat[2]] != 4)
							{
								enable = 0;
							}
						}
						if (enable != 0)
						{
							if (app.makParCnt >= 3)
							{
								// Example: parameters 1, 2 and 345 give 45+30000+10000+200 =
								// 40245. A value over 65535 goes to scr_work32 for the next
								// message opcode instead of a work slot.
								value = (int)(app.makParDat[2] % 100);
								value += 30000 + (int)(app.makParDat[0] * 10000) + (int)(app.makParDat[1] * 100);
							}
							else
							{
								if (app.makParCnt >= 2)
								{
									value = (int)app.makParDat[1];
								}
								value %= 1000;
								if (app.makParCnt >= 1)
								{
									value += (int)(app.makParDat[0] * 1000);
								}
							}
						}
						else
						{
							value = 8888;
						}
						app.scr_work32 = 0;
						if (value > 65535)
						{
							app.scr_work32 = value;
						}
						else
						{
							this.set_scr_work(app, param1, value);
						}
						app.scr_idx += 2;
						break;
					}
					break;
				}
				case 39:
					param1 = this.get_scr_code(app, app.scr_idx, 2);
					if (app.chkChrHit >= 0)
					{
						int itemNo = -1;
						// Each parameter triple gives kind, sub number and amount.
						int kind = (int)(app.makParDat[app.chkChrHit * 3] & 255);
						int subNo = (int)(app.makParDat[app.chkChrHit * 3 + 1] & 255);
						int amount = (int)(app.makParDat[app.chkChrHit * 3 + 2] & 255);
						if (kind == 5)
						{
							// Kind 5 is gold, worth amount times subNo. A total over 99999999 is
							// refused and scr_flg[2]=2 is set.
							amount *= subNo;
							int gold = this.sint_get(app, app.scr_hensu, 308);
							gold += amount;
							if (gold <= 99999999)
							{
								this.sint_set(app, app.scr_hensu, 308, gold);
								app.scr_flg[2] = 1;
							}
							else
							{
								app.scr_flg[2] = 2;
							}
							app.code_put_work_str[0] = string.Format("{0} GOLD", amount);
							app.code_put_work[0] = 1;
						}
						else
						{
							itemNo = item_base_tbl[kind] + subNo;
							app.item_col_idx2 = (int)this.item_icon_ptn_get(app, itemNo);
							app.item_col_idx = 10 + kind;
							this.item_chk(app, itemNo, 2);
							if (japan)
							{
								app.code_put_work_str[0] = gameSystem.item_nam_tbl[itemNo];
							}
							else
							{
								app.code_put_work_str[0] = gameSystem.e_item_nam_tbl[itemNo];
							}
							app.code_put_work[0] = amount;
						}
						app.scr_hensu[318] = (short)app.code_put_work[0];
						if (app.scr_flg[2] != 2)
						{
							this.snd_req_sub(app, 9, 3);
							int chrNum = (int)app.eve_chr_num;
							int itemBase = this.get_map_item_num(app, app.scr_hensu[299], app.scr_hensu[300]);
							int bitIdx = chrNum - app.tboxIdx + itemBase;
							int map_item_cnt = this.get_map_item_cnt(app, app.scr_hensu[299], app.scr_hensu[300]);
							// When the character lies inside this map's item range, its opened bit
							// is set in the two-slot field at 319+map*2, the counter is raised,
							// and the box and mini-map are updated.
							if (bitIdx < KEY_DIR_20 && map_item_cnt > 0 && chrNum - app.tboxIdx < map_item_cnt)
							{
								this.sint_bit_set(app, app.scr_hensu, 319 + app.scr_hensu[299] * 2, 2, bitIdx + 1, 1);
								this.Update_Counter(app, 1105, 1);
								this.tbx_open_set(app, chrNum);
								this.mini_map_point_set(app, app.gchr_x[chrNum], app.gchr_y[chrNum], app.gchr_atr_size_x[chrNum], app.gchr_atr_size_y[chrNum], -1);
							}
						}
						app.scr_tbox_msg_flg = 1;
						this.set_scr_work(app, param1, itemNo);
					}
					app.scr_idx += 2;
					break;
				case 40:
				{
					param1 = this.get_scr_code(app, app.scr_idx, 2);
					int tableAdr = this.get_scr_code(app, app.scr_idx + 2, 2);
					int selAdr = this.get_scr_code(app, app.scr_idx + 4, 2);
					// The table entry chosen by the selector value is stored into the work slot
					// given by the first operand.
					int selVal = this.get_scr_code(app, selAdr, 1);
					tableAdr += selVal * 2;
					param2 = this.get_scr_code(app, tableAdr, 2);
					this.set_scr_work(app, param1, param2);
					app.scr_idx += 6;
					break;
				}
				case 41:
					param2 = this.get_scr_code(app, app.scr_idx, 1);
					// Copies parameter n only when that many parameters exist.
					if ((int)app.makParCnt > param2)
					{
						param1 = this.get_scr_code(app, app.scr_idx + 2, 2);
						this.set_scr_work(app, param1, (int)app.makParDat[param2]);
					}
					app.scr_idx += 4;
					break;
				case 42:
				{
					param1 = this.get_scr_code(app, app.scr_idx, 1);
					// The first pass starts the effect and stops. Later passes step back onto the
					// opcode until disp_efe_ctrl reports done, then skip all five operands.
					if (app.efe_draw_flg == 0)
					{
						param2 = this.get_scr_code(app, app.scr_idx + 2, 1);
						int efeParam = this.get_scr_code(app, app.scr_idx + 4, 1);
						int lay = this.get_scr_code(app, app.scr_idx + 6, 1);
						int efeWait = this.get_scr_code(app, app.scr_idx + 8, 1);
						this.efe_set(app, param1, param2, efeParam, lay, efeWait);
						app.scr_idx--;
						stopFlag = true;
					}
					else if (this.disp_efe_ctrl(app))
					{
						app.scr_idx += 10;
						app.efe_draw_flg = 0;
					}
					else
					{
						app.scr_idx--;
						stopFlag = true;
					}
					break;
				}
				case 43:
					param1 = this.get_scr_code(app, app.scr_idx, 1);
					// 9999 stops playback; any other value requests that BGM.
					if (param1 == 9999)
					{
						this.snd_stop(app, 0);
					}
					else
					{
						this.bgm_req(app, param1);
					}
					app.scr_idx += 2;
					break;
				case 44:
					// Skips one operand without effect, as opcode 255 does.
					app.scr_idx += 2;
					break;
				case 45:
					param1 = this.get_scr_code(app, app.scr_idx, 1);
					// 5555 takes the sound number from the low byte of makParDat[0], and values
					// from KEY_DIR_24 up play nothing.
					if (param1 == 5555)
					{
						param1 = ((int)app.makParDat[0] & 255);
					}
					if (param1 < KEY_DIR_24)
					{
						this.snd_req_sub(app, param1, 1);
					}
					app.scr_idx += 2;
					break;
				case 255:
					app.scr_idx += 2;
					break;
				}
			}
			while (app.scr_msg_idx == -1 && !stopFlag);
			app.scr_flg[KEY_DIR_23] = 0;
		}
		return result;
	}
}
