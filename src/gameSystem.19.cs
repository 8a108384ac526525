/*
 * Runs one frame of the in-game menu. It first works out the soft-key state and finishes any
 * delayed portrait load. It then routes input to at most one mode, checked in priority order: a
 * pending close countdown, item targeting, skill targeting, an open submenu, cancel, confirm or
 * touch selection, and finally cursor movement. Item and skill effects write straight into the
 * shared scr_hensu array at fixed per-member offsets, using the slot found at scr_hensu[269 +
 * member]. Most branches raise bits in cptDrw, and the last line merges mnuFlg into it.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Called once per frame with the game state; every effect is applied by mutating app and
	/// shared_data in place, so the result is visible only through those fields.
	/// </summary>
	private void menu_ctrl(gameSystem.GameLib app)
	{
		// Set when a direct key or touch pick should count as a confirm, so the apply path runs
		// without the select key; it is also set to block opening a submenu when a pick only moved
		// the cursor.
		int num = 0;
		// Soft-key state 3 applies only when no skill display is up, mnuFlg bit 1048576 is clear
		// and the shop flag is 0 or 2; the nested test then drops it to 0 for the listed submenu
		// phases.
		if (app.show_skill_flg == 0 && (app.mnuFlg & 1048576) == 0 && (app.kakin_shop_flg == 0 || app.kakin_shop_flg == 2))
		{
			app.sftKeyChg = 3;
			if ((app.selMnu == 9 && app.selSys == 0 && (app.sys_menu_pha == KEY_DIR_15 || app.sys_menu_pha == KEY_DIR_16)) || (app.selMnu == 9 && app.selSys == 4 && app.efe_draw_flg != 0) || (app.selMnu == 9 && app.selOpt != 0 && app.efe_draw_flg != 0) || (app.selMnu == 6 && app.show_equ_sel != 0 && app.genCnt != 0))
			{
				app.sftKeyChg = 0;
			}
		}
		// The flag packs a delay in the bits from 4 up and a portrait index in the low bits, both
		// masked by KEY_DIR_3. The delay is decremented before the test, so a stored delay of 2 is
		// rewritten as 1 on this frame and loads on the next.
		if (gameSystem.menu_stat_img_set_flg != 0)
		{
			int num2 = (int)(gameSystem.menu_stat_img_set_flg >> 4 & KEY_DIR_3);
			int num3 = (int)(gameSystem.menu_stat_img_set_flg & KEY_DIR_3);
			num2--;
			if (num2 == 0)
			{
				// Each index 0 to 4 loads a different pattern array with its own fixed arguments;
				// any other index loads nothing, but the flag is still cleared.
				if (num3 == 0)
				{
					this.image_ptn_set_name_png(app, "set1", 4, this.bup00_ptn, 609, 0, KEY_ALL_WORK_IDX);
				}
				else if (num3 == 1)
				{
					this.image_ptn_set_name_png(app, "set1", 4, this.bup01_ptn, 639, 1, KEY_ALL_WORK_IDX);
				}
				else if (num3 == 2)
				{
					this.image_ptn_set_name_png(app, "set1", 4, this.bup02_ptn, 711, 2, KEY_ALL_WORK_IDX);
				}
				else if (num3 == 3)
				{
					this.image_ptn_set_name_png(app, "set1", 4, this.bup03_ptn, 741, 3, KEY_ALL_WORK_IDX);
				}
				else if (num3 == 4)
				{
					this.image_ptn_set_name_png(app, "set1", 4, this.bup04_ptn, 771, 4, KEY_ALL_WORK_IDX);
				}
				gameSystem.menu_stat_img_set_flg = 0;
			}
			else
			{
				// The shift and mask mirror the unpacking above, so only the delay changes and the
				// portrait index is kept.
				gameSystem.menu_stat_img_set_flg = (sbyte)(((num2 & KEY_DIR_3) << 4) | (num3 & KEY_DIR_3));
			}
		}
		// A negative value counts up to zero and a positive one counts down; only reaching zero
		// from the positive side closes the menu. While it is nonzero, soft keys stay at 0 and no
		// other input branch runs.
		if (app.menu_act_time != 0)
		{
			app.sftKeyChg = 0;
			if (app.menu_act_time < 0)
			{
				app.menu_act_time += 1;
			}
			else if (app.menu_act_time > 0)
			{
				app.menu_act_time -= 1;
				if (app.menu_act_time == 0)
				{
					// Closing clears every menu bit, clears bit 32 of cptDrw, and clears bit 256
					// of joyTrg (via -257) so the press that closed the menu is not seen again
					// this frame.
					app.map_rewrite_flg = 1;
					app.mnuFlg = 0;
					this.shared_data.key_spr_not_draw = 0;
					app.cptDrw = ((app.cptDrw & -33) | 0);
					app.scr_hensu[7] = 0;
					app.joyTrg &= -257L;
					app.sftKeyChg = 2;
					// After the common reset, phase KEY_DIR_1 returns to the field with a move
					// wait of 5. A set btl_jump instead returns to the three-entry battle command
					// selector on selBtlBk.
					if (app.gamPha == KEY_DIR_1)
					{
						this.kill_menu_ret_all(app);
						app.sftKeyChg2 = 0;
						if (app.scr_flg[138] != 0)
						{
							app.sftKeyChg2 = 5;
						}
						app.ply_next_pos_wait = 5;
					}
					else if (app.btl_jump != 0)
					{
						this.kill_menu_ret_all(app);
						app.btl_jump = 0;
						app.sftKeyChg = 0;
						app.sftKeyChg2 = 6;
						this.sel_ctrl_init(app, 1, app.selBtlBk, 3);
						app.ply_stat_draw_flg = 1;
						app.sync_time = 80;
						app.ply_stat_draw_flg = 2;
						this.shared_data.key_spr_not_draw = 1;
						this.shared_data.sys_window_flg |= KEY_DIR_20;
						this.menu_bup_sub_img_del(app);
					}
				}
			}
		}
		else if ((app.mnuFlg & 128) != 0)
		{
			// Bit 128 of mnuFlg is item targeting. A nonzero use_item_wait_cnt means the item has
			// run out: the counter falls to KEY_DIR_3 and then waits for any press in mask 9472 to
			// leave the mode.
			if (app.use_item_wait_cnt != 0)
			{
				if (app.use_item_wait_cnt > KEY_DIR_3)
				{
					app.use_item_wait_cnt -= 1;
				}
				if (app.use_item_wait_cnt <= KEY_DIR_3 && (app.joyTrg & 9472L) != 0L)
				{
					// A cancel press plays sound KEY_DIR_3 and any other press plays sound 14;
					// both leave the mode the same way, clearing bit 128, the item fields and
					// effects.
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
					{
						this.snd_req_sub(app, KEY_DIR_3, 1);
					}
					else
					{
						this.snd_req_sub(app, 14, 1);
					}
					app.use_item_wait_cnt = 0;
					app.use_item_num = -1;
					app.use_item_chr = -1;
					app.item_use_mode = 0;
					app.mnuFlg &= -129;
					this.efe_all_reset(0, 0);
				}
			}
			else
			{
				num = 0;
				// Keys in mask 258048 pick a member directly, but only when no key in mask 1280 is
				// pressed. Re-picking the current member confirms. So does a new pick in
				// item_use_mode 2 or in touch mode. Otherwise a new pick only moves the cursor,
				// with a sound.
				if ((app.joyTrg & 1280L) == 0L && (app.joyTrg & 258048L) != 0L)
				{
					int num2 = this.get_sc_key_idx(app.joyTrg & 258048L);
					if (app.selUse != num2)
					{
						app.selUse = num2;
						if (app.item_use_mode == 2)
						{
							num = 1;
						}
						else
						{
							this.sel_ctrl_init(app, 1, app.selUse, (int)app.player_max);
							if (touch_mode == 0)
							{
								this.snd_req_sub(app, KEY_DIR_1, 1);
							}
							else
							{
								num = 1;
							}
						}
					}
					else
					{
						num = 1;
					}
				}
				if ((app.joyTrg & 1280L) != 0L || num != 0)
				{
					string text = string.Empty;
					int num3 = 0;
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || num != 0)
					{
						// num4 means "consume the item" and is cleared on refusal. num5 counts
						// members a multi-target effect reached. num6 marks effects whose
						// exhaustion starts the wait countdown. num7 records that a success sound
						// played, so failure sound 14 is played only when it is 0.
						int num4 = 1;
						int num5 = 0;
						int num6 = 0;
						int num7 = 0;
						app.joy_wait = 2L;
						// Column 0 of the item row is a flag byte: bit KEY_DIR_4 allows use from
						// this menu, and bits KEY_DIR_20 and USER_KEY_BUTTON_MAX decide
						// consumption further down. Column 2 is the effect code num9.
						sbyte num8 = (sbyte)item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][0];
						// item_use_mode 4 skips every effect; the item is then consumed only when
						// selUse is 0.
						if (app.item_use_mode != 4)
						{
							if ((num8 & KEY_DIR_4) != 0)
							{
								int num9 = item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2];
								// num12 is the target's slot in scr_hensu; a negative value from
								// the 269 table means there is no member in that position.
								int num12 = (int)app.scr_hensu[269 + (int)app.selUse];
								// Codes 1 to 8 raise the 394 slot by item_heal_hp_add_tbl[code -
								// 1]. Codes 6 to 8 loop over all player_max members instead of the
								// selected one; for example, code 7 with three members visits
								// positions 0, 1 and 2.
								if (num9 <= 8)
								{
									short num10 = 1;
									num6 = 1;
									if (num9 >= 6)
									{
										num10 = app.player_max;
									}
									for (int i = 0; i < (int)num10; i++)
									{
										int num11;
										if ((int)num10 > 1)
										{
											num11 = i;
										}
										else
										{
											num11 = (int)app.selUse;
										}
										num12 = (int)app.scr_hensu[269 + num11];
										if (num12 >= 0)
										{
											// The cap is the sum of the 402, 546 and 722 slots,
											// truncated to short. Members at the cap or at zero
											// clear num4, but num5 still counts those healed, so
											// the item is used if anyone gained.
											short num13 = (short)(app.scr_hensu[402 + num12] + app.scr_hensu[546 + num12] + app.scr_hensu[722 + num12]);
											if (app.scr_hensu[394 + num12] < num13)
											{
												if (app.scr_hensu[394 + num12] > 0)
												{
													// Worked example: current 50, cap 120 and a table
													// value of 100 give 150, which is clamped to 120.
													short num14 = gameSystem.item_heal_hp_add_tbl[num9 - 1];
													app.scr_hensu[394 + num12] += num14;
													if (app.scr_hensu[394 + num12] > num13)
													{
														app.scr_hensu[394 + num12] = num13;
													}
													app.gchr_hp[(int)app.plyIdx] = app.scr_hensu[394 + num12];
													app.cptDrw |= 2;
													this.snd_req_sub(app, KEY_DIR_10, 1);
													num7 = 1;
													num5++;
												}
												else
												{
													num4 = 0;
												}
											}
											else
											{
												num4 = 0;
											}
										}
									}
									// The "maxed" message appears only when nobody was healed; a
									// single target at zero also ends up here.
									if (num5 == 0)
									{
										app.dialogFlg = 2;
										if (gameSystem.japan)
										{
											this.dialog(app, "すでに最大値なので使用できません！");
										}
										else
										{
											this.dialog(app, "Cannot use because value is maxed out!");
										}
									}
								}
								else if (num9 <= KEY_DIR_1)
								{
									num6 = 1;
									if (app.scr_hensu[394 + num12] > 0)
									{
										short num15 = (short)(app.scr_hensu[418 + num12] + app.scr_hensu[554 + num12] + app.scr_hensu[730 + num12]);
										if (app.scr_hensu[410 + num12] < num15)
										{
											short num16 = gameSystem.item_heal_mp_add_tbl[num9 - 9];
											app.scr_hensu[410 + num12] += num16;
											if (app.scr_hensu[410 + num12] > num15)
											{
												app.scr_hensu[410 + num12] = num15;
											}
											app.cptDrw |= 2;
											this.snd_req_sub(app, KEY_DIR_10, 1);
											num7 = 1;
										}
										else
										{
											num4 = 0;
											app.dialogFlg = 2;
											if (gameSystem.japan)
											{
												this.dialog(app, "すでに最大値なので使用できません！");
											}
											else
											{
												this.dialog(app, "Cannot use because value is maxed out!");
											}
										}
									}
									else
									{
										num4 = 0;
										app.dialogFlg = 2;
										if (gameSystem.japan)
										{
											this.dialog(app, "使用できません！");
										}
										else
										{
											this.dialog(app, "Cannot use!");
										}
									}
								}
								else if (num9 <= KEY_DIR_5)
								{
									num6 = 1;
									if (app.scr_hensu[394 + num12] > 0)
									{
										num4 = 2;
										short num13 = (short)(app.scr_hensu[402 + num12] + app.scr_hensu[546 + num12] + app.scr_hensu[722 + num12]);
										if (app.scr_hensu[394 + num12] < num13)
										{
											short num14 = gameSystem.item_heal_hmp_add_tbl[0][num9 - 14];
											app.scr_hensu[394 + num12] += num14;
											if (app.scr_hensu[394 + num12] > num13)
											{
												app.scr_hensu[394 + num12] = num13;
											}
											app.gchr_hp[(int)app.plyIdx] = app.scr_hensu[394 + num12];
										}
										else
										{
											num4--;
										}
										num13 = (short)(app.scr_hensu[418 + num12] + app.scr_hensu[554 + num12] + app.scr_hensu[730 + num12]);
										if (app.scr_hensu[410 + num12] < num13)
										{
											short num16 = gameSystem.item_heal_hmp_add_tbl[1][num9 - 14];
											app.scr_hensu[410 + num12] += num16;
											if (app.scr_hensu[410 + num12] > num13)
											{
												app.scr_hensu[410 + num12] = num13;
											}
										}
										else
										{
											num4--;
										}
										if (num4 != 0)
										{
											num4 = 1;
											app.cptDrw |= 2;
											this.snd_req_sub(app, KEY_DIR_10, 1);
											num7 = 1;
										}
										else
										{
											app.dialogFlg = 2;
											if (gameSystem.japan)
											{
												this.dialog(app, "すでに最大値なので使用できません！");
											}
											else
											{
												this.dialog(app, "Cannot use because value is maxed out!");
											}
										}
									}
									else
									{
										num4 = 0;
										app.dialogFlg = 2;
										if (gameSystem.japan)
										{
											this.dialog(app, "使用できません！");
										}
										else
										{
											this.dialog(app, "Cannot use!");
										}
									}
								}
								else if (num9 == KEY_DIR_7)
								{
									num6 = 1;
									if ((app.scr_hensu[864 + num12] & SYS_KEY_BUTTON_OFF) != 0)
									{
										app.scr_hensu[864 + num12] &= -513;
										app.cptDrw |= 2;
										this.snd_req_sub(app, KEY_DIR_13, 1);
										num7 = 1;
									}
									else
									{
										num4 = 0;
										app.dialogFlg = 2;
										if (gameSystem.japan)
										{
											this.dialog(app, "使用できません！");
										}
										else
										{
											this.dialog(app, "Cannot use!");
										}
									}
								}
								else if (num9 == KEY_DIR_8)
								{
									num6 = 1;
									if ((app.scr_hensu[864 + num12] & SYS_KEY_BUTTON_MOVE_END) != 0)
									{
										app.scr_hensu[864 + num12] &= -1025;
										app.cptDrw |= 2;
										this.snd_req_sub(app, KEY_DIR_13, 1);
										num7 = 1;
									}
									else
									{
										num4 = 0;
										app.dialogFlg = 2;
										if (gameSystem.japan)
										{
											this.dialog(app, "使用できません！");
										}
										else
										{
											this.dialog(app, "Cannot use!");
										}
									}
								}
								else if (num9 == KEY_DIR_6)
								{
									if ((app.scr_hensu[864 + num12] & 15872) != 0)
									{
										app.scr_hensu[864 + num12] = (short)(app.scr_hensu[864 + num12] & 32768);
										app.cptDrw |= 2;
										this.snd_req_sub(app, KEY_DIR_13, 1);
										num7 = 1;
										app.dialogFlg = 2;
										if (gameSystem.japan)
										{
											this.dialog(app, "状態異常が回復しました。");
										}
										else
										{
											this.dialog(app, "Cured status ailments.");
										}
									}
									else
									{
										num4 = 0;
										app.dialogFlg = 2;
										if (gameSystem.japan)
										{
											this.dialog(app, "使用できません！");
										}
										else
										{
											this.dialog(app, "Cannot use!");
										}
									}
								}
								else if (num9 >= 58 && num9 <= 60)
								{
									if (app.scr_hensu[394 + num12] > 0)
									{
										if (app.scr_hensu[800 + num12] < 900)
										{
											short num14 = gameSystem.item_skill_gage_add_tbl[num9 - 58];
											app.scr_hensu[800 + num12] += num14;
											if (app.scr_hensu[800 + num12] > 900)
											{
												app.scr_hensu[800 + num12] = 900;
											}
											app.cptDrw |= 2;
											this.snd_req_sub(app, KEY_DIR_13, 1);
											num7 = 1;
										}
										else
										{
											num4 = 0;
											app.dialogFlg = 2;
											if (gameSystem.japan)
											{
												this.dialog(app, "すでに最大値なので使用できません！");
											}
											else
											{
												this.dialog(app, "Cannot use because value is maxed out!");
											}
										}
									}
									else
									{
										num4 = 0;
										app.dialogFlg = 2;
										if (gameSystem.japan)
										{
											this.dialog(app, "使用できません！");
										}
										else
										{
											this.dialog(app, "Cannot use!");
										}
									}
								}
								else if (num9 == KEY_DIR_24)
								{
									app.scr_hensu[1095] = 0;
									app.scr_hensu[1094] = (short)(140 + this.srnd(app) % KEY_DIR_9);
									app.scr_hensu[1094] *= 4;
									this.snd_req_sub(app, KEY_DIR_13, 1);
									num7 = 1;
									app.scr_hensu[3] = KEY_DIR_25;
									app.scr_hensu[0] = 1;
									app.map_rewrite_flg = 1;
									app.mnuFlg = 0;
									app.scr_hensu[7] = 0;
									app.sftKeyChg = 0;
									app.sftKeyChg2 = 0;
									app.not_flip_cnt = 2;
									this.kill_menu_ret_all(app);
									this.menu_bup_img_delete(app);
									this.shared_data.key_spr_not_draw = 0;
								}
								else if (num9 >= KEY_DIR_17 && num9 < KEY_DIR_24)
								{
									if (app.scr_hensu[394 + num12] > 0)
									{
										short num16 = (short)(this.srnd(app) % 3 + 1);
										if (num9 == KEY_DIR_17)
										{
											num16 = (short)(this.srnd(app) % 5 + 10);
										}
										else if (num9 == KEY_DIR_18)
										{
											num16 = (short)(this.srnd(app) % 4 + 5);
										}
										else if (num9 == KEY_DIR_23)
										{
											num16 = 2;
										}
										short num17 = 9999;
										if (num9 == KEY_DIR_17)
										{
											num17 = 9999;
										}
										else if (num9 == KEY_DIR_18)
										{
											num17 = 9999;
										}
										// KEY_DIR_23 adds the amount to stat indices 2 to 5,
										// skipping any stat already at the cap; num5 counts the
										// stats raised, and zero refuses the item.
										if (num9 == KEY_DIR_23)
										{
											for (int j = 0; j < 4; j++)
											{
												if ((int)((short)this.get_stat(app, num12, 2 + j, 0)) < (int)num17)
												{
													this.stat_add_set(
														app, 
														num12, 
														2 + j, 
														num16, 
														1);
													num5++;
												}
											}
											app.dialogFlg = 2;
											if (num5 == 0)
											{
												num4 = 0;
												if (gameSystem.japan)
												{
													this.dialog(app, "すでに最大値なので使用できません！");
												}
												else
												{
													this.dialog(app, "Cannot use because value is maxed out!");
												}
											}
											else
											{
												this.snd_req_sub(app, KEY_DIR_13, 1);
												num7 = 1;
												app.cptDrw |= 2;
												if (gameSystem.japan)
												{
													text = string.Format("STR,VIT,MND,SPDが{0}増加しました。", num16);
												}
												else
												{
													text = string.Format("Increased STR, VIT, MND, SPD by {0}.", num16);
												}
												this.dialog(app, text);
											}
										}
										else if ((int)((short)this.get_stat(app, num12, 0 + num9 - KEY_DIR_17, 0)) < (int)num17)
										{
											string[] array = new string[]
											{
												"最大HP",
												"最大MP",
												"STR",
												"VIT",
												"INT",
												"SPD"
											};
											string[] array2 = new string[]
											{
												"Max HP",
												"Max MP",
												"STR",
												"VIT",
												"INT",
												"SPD"
											};
											this.stat_add_set(app, num12, num9 - KEY_DIR_17, num16, 1);
											app.cptDrw |= 2;
											this.snd_req_sub(app, KEY_DIR_13, 1);
											num7 = 1;
											app.dialogFlg = 2;
											if (gameSystem.japan)
											{
												text = string.Format("{0}が{1}増加しました。", array[num9 - KEY_DIR_17], num16);
											}
											else
											{
												text = string.Format("{0} increased by {1}.", array2[num9 - KEY_DIR_17], num16);
											}
											this.dialog(app, text);
										}
										else
										{
											num4 = 0;
											app.dialogFlg = 2;
											if (gameSystem.japan)
											{
												this.dialog(app, "すでに最大値なので使用できません！");
											}
											else
											{
												this.dialog(app, "Cannot use because value is maxed out!");
											}
										}
									}
									else
									{
										num4 = 0;
										app.dialogFlg = 2;
										if (gameSystem.japan)
										{
											this.dialog(app, "使用できません！");
										}
										else
										{
											this.dialog(app, "Cannot use!");
										}
									}
								}
								else if (num9 == KEY_DIR_26)
								{
									app.scr_hensu[3] = KEY_DIR_21;
									app.scr_hensu[0] = 1;
									app.map_rewrite_flg = 1;
									app.mnuFlg = 0;
									app.scr_hensu[7] = 0;
									app.sftKeyChg = 0;
									app.sftKeyChg2 = 0;
									app.not_flip_cnt = 2;
									if ((int)gameSystem.map_escape_tbl[(int)app.scr_hensu[260]][0] < 0)
									{
										if (app.scr_hensu[264] == 0)
										{
											app.scr_hensu[264] = 2;
										}
										num4 = 0;
									}
									app.item_use_mode = 0;
									if (app.scr_hensu[264] == 0)
									{
										app.ply_atr_now_eve = -1;
										app.bk_talk_id = -1;
									}
									else
									{
										num4 = 0;
									}
									this.kill_menu_ret_all(app);
									this.menu_bup_img_delete(app);
									this.shared_data.key_spr_not_draw = 0;
								}
								else if (num9 == KEY_DIR_ANA_ALL3 || num9 == KEY_DIR_ANA_ALL4)
								{
									if (app.scr_hensu[393] < app.scr_hensu[762])
									{
										short num16 = KEY_DIR_18;
										if (num9 == KEY_DIR_ANA_ALL4)
										{
											num16 = 100;
										}
										app.scr_hensu[393] += num16;
										if (app.scr_hensu[393] > app.scr_hensu[762])
										{
											app.scr_hensu[393] = app.scr_hensu[762];
										}
										app.cptDrw |= 2;
										this.snd_req_sub(app, KEY_DIR_13, 1);
										num7 = 1;
										app.dialogFlg = 2;
										if (gameSystem.japan)
										{
											text = string.Format("TPが{0}回復しました", num16);
										}
										else
										{
											text = string.Format("Recovered {0} TP", num16);
										}
										this.dialog(app, text);
									}
									else
									{
										num4 = 0;
										app.dialogFlg = 2;
										if (gameSystem.japan)
										{
											this.dialog(app, "すでに最大値なので使用できません！");
										}
										else
										{
											this.dialog(app, "Cannot use because value is maxed out!");
										}
									}
								}
								else if (num9 == KEY_DIR_27)
								{
									int num18 = 0;
									int num19 = this.map_item_max_get(app, (int)app.scr_hensu[260]);
									if (num19 == 0)
									{
										app.scr_hensu[1093] = 10;
									}
									else
									{
										int num20 = (int)this.tbx_bit_data_get(app, (int)app.scr_hensu[299]);
										for (int j = 0; j < KEY_DIR_20; j++)
										{
											if ((int)app.tbox_map_idx_tbl[j] == (int)app.scr_hensu[260] && (num20 & 1 << j) != 0)
											{
												num18++;
											}
										}
										if (num19 - num18 > 0)
										{
											app.code_put_work[0] = num19 - num18;
											app.scr_hensu[1093] = KEY_DIR_18;
										}
										else
										{
											app.scr_hensu[1093] = KEY_DIR_8;
										}
									}
									// The scr_hensu[1093] result picks the message: KEY_DIR_8
									// reports that all chests are collected, KEY_DIR_18 reports a
									// count, KEY_DIR_28 refuses the item, and any other value
									// reports that there are no chests. Because num7 stays 0,
									// sound 14 plays.
									app.dialogFlg = 2;
									int num22 = 0;
									if (app.scr_hensu[1093] == KEY_DIR_28)
									{
										num4 = 0;
										if (gameSystem.japan)
										{
											this.dialog(app, "ここでは使えません！");
										}
										else
										{
											this.dialog(app, "Cannot use here!");
										}
									}
									else
									{
										if (app.scr_hensu[1093] == KEY_DIR_8)
										{
											num22 = 3;
										}
										else if (app.scr_hensu[1093] == KEY_DIR_18)
										{
											num22 = 4;
										}
										if (num22 == 0)
										{
											if (gameSystem.japan)
											{
												this.dialog(app, "ここには､宝箱はありません･･");
											}
											else
											{
												this.dialog(app, "There are no chests here...");
											}
										}
										else if (num22 == 3)
										{
											if (gameSystem.japan)
											{
												this.dialog(app, "ここの宝箱は全て収集済みです！");
											}
											else
											{
												this.dialog(app, "All chests here are empty!");
											}
										}
										else if (num22 == 4)
										{
											if (gameSystem.japan)
											{
												// diaSubStr carries the count line shown together
												// with the main dialog text.
												app.diaSubStr = string.Format("{0}個あります！", app.code_put_work[0]);
												this.dialog(app, "ここには､開けていない宝箱が");
											}
											else
											{
												app.diaSubStr = string.Format("There are {0}!", app.code_put_work[0]);
												this.dialog(app, "There are chests here...");
											}
										}
									}
								}
							}
							else
							{
								// Items without the KEY_DIR_4 flag cannot be used from this menu
								// and are never consumed.
								num4 = 0;
								if (gameSystem.japan)
								{
									this.dialog(app, "使えません");
								}
								else
								{
									this.dialog(app, "Can't use");
								}
							}
						}
						else if (app.selUse != 0)
						{
							num4 = 0;
						}
						if (num7 == 0)
						{
							this.snd_req_sub(app, 14, 1);
						}
						// Consumption runs item_chk and item_reset(3, 7, 1). If get_have_item_num
						// then reports none left and the effect set num6, the KEY_DIR_8 countdown
						// handled at the top of this branch begins.
						if (num4 != 0 || num5 > 0)
						{
							if ((num8 & KEY_DIR_20) == 0 || (num8 & USER_KEY_BUTTON_MAX) != 0)
							{
								this.item_chk(app, (int)app.have_item_list[(int)app.itemIdx], 0);
								this.item_reset(app, 3, 7, 1);
								if (this.get_have_item_num(app, app.use_item_num, 0) == 0 && num6 != 0)
								{
									app.use_item_wait_cnt = KEY_DIR_8;
								}
							}
							else if (gameSystem.japan)
							{
								this.dialog(app, "捨てられません");
							}
							else
							{
								this.dialog(app, "Cannot dispose");
							}
						}
					}
					else
					{
						// A press in mask 1280 that is not select acts as cancel and leaves item
						// targeting without the wait countdown.
						this.snd_req_sub(app, KEY_DIR_3, 1);
						app.use_item_num = -1;
						app.use_item_chr = -1;
						app.item_use_mode = 0;
						app.mnuFlg &= -129;
						this.efe_all_reset(0, 0);
					}
					if (num3 == 0)
					{
						app.cptDrw |= 2;
					}
				}
				else
				{
					// With no relevant press, sel_ctrl moves the cursor, and its return value
					// becomes the target position.
					app.selUse = this.sel_ctrl(app);
				}
			}
		}
		else if ((app.mnuFlg & 8192) != 0)
		{
			// Bit 8192 of mnuFlg is skill targeting. It mirrors the item branch, but leaving it
			// returns to character selection by setting show_chr_sel.
			if (app.use_item_wait_cnt != 0)
			{
				if (app.use_item_wait_cnt > KEY_DIR_3)
				{
					app.use_item_wait_cnt -= 1;
				}
				if (app.use_item_wait_cnt <= KEY_DIR_3 && (app.joyTrg & 9472L) != 0L)
				{
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
					{
						this.snd_req_sub(app, KEY_DIR_3, 1);
					}
					else
					{
						this.snd_req_sub(app, 14, 1);
					}
					app.use_item_wait_cnt = 0;
					app.use_item_chr = -1;
					app.use_item_num = -1;
					app.item_use_mode = 0;
					app.mnuFlg &= -8193;
					this.efe_all_reset(0, 0);
					app.show_chr_sel = 1;
				}
			}
			else
			{
				num = 0;
				// In item_use_mode 5, a new direct pick moves the cursor on a five-wide
				// sub-selector without confirming, unless touch mode is on; in every other case a
				// pick confirms.
				if ((app.joyTrg & 1280L) == 0L && (app.joyTrg & 258048L) != 0L)
				{
					int num2 = this.get_sc_key_idx(app.joyTrg & 258048L);
					if (app.selUse != num2)
					{
						app.selUse = num2;
						if (app.item_use_mode == 5)
						{
							this.sel_ctrl_sub_init(app, 1, app.selUse, (int)app.player_max, 1, 1);
							if (touch_mode == 0)
							{
								this.snd_req_sub(app, KEY_DIR_1, 1);
							}
							else
							{
								num = 1;
							}
						}
						else
						{
							num = 1;
						}
					}
					else
					{
						num = 1;
					}
				}
				if ((app.joyTrg & 1280L) != 0L || num != 0)
				{
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || num != 0)
					{
						int num23 = 0;
						app.joy_wait = 2L;
						// The skill id comes from the same have_item_list slot the item menu uses.
						// Columns 2, 8 and 9 of skill_data_tbl choose the effect. num23 is the
						// cost for the caster, and num28 is the heal computed from the caster's
						// summed 498, 586 and 952 slots.
						int num24 = app.have_item_list[(int)app.itemIdx];
						int num25 = (int)skill_data_tbl[num24][2];
						int num26 = (int)skill_data_tbl[num24][8];
						int num27 = (int)skill_data_tbl[num24][9];
						num23 = this.ace_shouhi_sp_get(app, this.btl_narabi_idx_get(app, (int)app.use_item_chr), (int)skill_data_tbl[num24][0], num24);
						int num28 = this.heel_hp_damage_get(app, app.scr_hensu[498 + (int)app.use_item_chr] + app.scr_hensu[586 + (int)app.use_item_chr] + app.scr_hensu[952 + (int)app.use_item_chr], num24, this.btl_narabi_idx_get(app, (int)app.use_item_chr));
						int j;
						int num30;
						// Type-9 and KEY_DIR_6 skills hit only selUse when column 3 is 0, and
						// otherwise positions 0 to player_max - 1 (for example 0, 1, 2 for three
						// members). Every other skill runs the loop once for position 0.
						if (num25 == 9 || num26 == KEY_DIR_6 || num27 == KEY_DIR_6)
						{
							if (skill_data_tbl[num24][3] == 0)
							{
								j = (int)app.selUse;
								num30 = j + 1;
							}
							else
							{
								j = 0;
								num30 = (int)app.player_max;
							}
						}
						else
						{
							j = 0;
							num30 = 1;
						}
						int num31 = 0;
						int num32 = 0;
						while (j < num30)
						{
							num32 = (int)app.scr_hensu[269 + j];
							// Clears bit 1024 if it is set, otherwise bit 512, so each use removes
							// at most one of the two from a target.
							if (num26 == KEY_DIR_6 || num27 == KEY_DIR_6)
							{
								if ((app.scr_hensu[864 + num32] & SYS_KEY_BUTTON_MOVE_END) != 0)
								{
									app.scr_hensu[864 + num32] &= -1025;
									num31++;
								}
								else if ((app.scr_hensu[864 + num32] & SYS_KEY_BUTTON_OFF) != 0)
								{
									app.scr_hensu[864 + num32] &= -513;
									num31++;
								}
							}
							else if (num26 == KEY_DIR_5 || num27 == KEY_DIR_5)
							{
								if ((app.scr_hensu[864 + num32] & 15872) != 0)
								{
									app.scr_hensu[864 + num32] = (short)(app.scr_hensu[864 + num32] & 32768);
									num31++;
								}
							}
							else if (num26 == 133)
							{
								if ((app.scr_hensu[864 + num32] & 32768) == 0)
								{
									app.scr_hensu[864 + num32] = (short)(app.scr_hensu[864 + num32] | 32768);
									app.scr_hensu[824 + num32] = 150;
									num31++;
								}
								else if (this.fly_down_chk(app, this.btl_narabi_idx_get(app, num32)) != 0)
								{
									app.scr_hensu[864 + num32] = (short)(app.scr_hensu[864 + num32] & -32769);
									app.scr_hensu[824 + num32] = 0;
									num31++;
								}
							}
							else if (num26 == 117 || num27 == 117)
							{
								app.scr_hensu[3] = KEY_DIR_23;
								app.scr_hensu[0] = 1;
								app.map_rewrite_flg = 1;
								app.mnuFlg = 0;
								app.scr_hensu[7] = 0;
								app.sftKeyChg = 0;
								app.sftKeyChg2 = 0;
								app.not_flip_cnt = 2;
								app.item_use_mode = 0;
								if ((int)gameSystem.map_escape_tbl[(int)app.scr_hensu[260]][0] < 0)
								{
									if (app.scr_hensu[264] == 0)
									{
										app.scr_hensu[264] = 2;
									}
								}
								else if (app.scr_hensu[264] == 0)
								{
									app.scr_hensu[410 + (int)app.scr_hensu[269 + (int)app.show_chr]] -= (short)num23;
									this.Update_Counter(app, 1101, 1);
									app.ply_atr_now_eve = -1;
									app.bk_talk_id = -1;
								}
								this.kill_menu_ret_all(app);
								this.menu_bup_img_delete(app);
								this.shared_data.key_spr_not_draw = 0;
								this.snd_req_sub(app, 14, 1);
								return;
							}
							// Heals only targets whose 394 slot is above zero. The cap is clamped
							// to 9999. When column 8 is 59, the heal becomes cap * column 7 / 100;
							// for example, a cap of 800 with 25 gives 200.
							if (num25 == 9 && num28 > 0 && app.scr_hensu[394 + num32] > 0)
							{
								int num33 = (int)(short)(app.scr_hensu[402 + num32] + app.scr_hensu[546 + num32] + app.scr_hensu[722 + num32]);
								if (num33 > 9999)
								{
									num33 = 9999;
								}
								if (skill_data_tbl[num24][8] == 59)
								{
									num28 = num33 * (int)skill_data_tbl[num24][7] / 100;
								}
								if ((int)app.scr_hensu[394 + num32] < num33)
								{
									app.scr_hensu[394 + num32] += (short)num28;
									if (app.scr_hensu[394 + num32] > (short)num33)
									{
										app.scr_hensu[394 + num32] = (short)num33;
									}
									num31++;
								}
							}
							j++;
						}
						app.cptDrw |= 2;
						// num31 counts the targets changed. Zero shows a refusal message, with the
						// wording chosen by the effect type. Otherwise num23 is deducted from the
						// caster's 410 slot, and if less than one more cost remains, the wait
						// countdown starts.
						if (num31 == 0)
						{
							app.dialogFlg = 2;
							if (num26 == 133 || num26 == KEY_DIR_5 || num26 == KEY_DIR_6)
							{
								if (gameSystem.japan)
								{
									this.dialog(app, "使用できません！");
								}
								else
								{
									this.dialog(app, "Cannot use!");
								}
							}
							else if (gameSystem.japan)
							{
								this.dialog(app, "すでに最大値なので使用できません！");
							}
							else
							{
								this.dialog(app, "Cannot use because value is maxed out!");
							}
							this.snd_req_sub(app, 14, 1);
						}
						else
						{
							this.snd_req_sub(app, KEY_DIR_10, 1);
							this.Update_Counter(app, 1101, 1);
							app.use_item_wait_cnt = 0;
							app.scr_hensu[410 + (int)app.scr_hensu[269 + (int)app.show_chr]] -= (short)num23;
							if ((int)app.scr_hensu[410 + (int)app.scr_hensu[269 + (int)app.show_chr]] < num23)
							{
								app.use_item_wait_cnt = KEY_DIR_8;
							}
						}
					}
					// A cancel press returns from skill targeting to character selection.
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
					{
						this.snd_req_sub(app, KEY_DIR_3, 1);
						app.mnuFlg &= -8193;
						app.show_chr_sel = 1;
						app.item_use_mode = 0;
						this.efe_all_reset(0, 0);
					}
					app.cptDrw |= 2;
				}
				else
				{
					app.selUse = this.sel_ctrl(app);
				}
			}
		}
		else if ((app.mnuFlg & KEY_DIR_4) != 0)
		{
			app.cptDrw |= 2;
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
			{
				// With the USER_KEY_BUTTON_MAX bit set, cancel only clears bit 64 (mask -65),
				// restoring battle_flg in phase KEY_DIR_22.
				if ((app.mnuFlg & USER_KEY_BUTTON_MAX) != 0)
				{
					this.snd_req_sub(app, KEY_DIR_3, 1);
					app.mnuFlg &= -65;
					if (app.gamPha == KEY_DIR_22)
					{
						app.battle_flg = true;
					}
				}
				else
				{
					if (app.gamPha == 10)
					{
						app.cptDrw |= 8;
					}
					this.menu_exec(app, 2);
					// menu_ret_snd_cancel_flg suppresses the cancel sound exactly once and is
					// reset after use.
					if (menu_ret_snd_cancel_flg == 0)
					{
						this.snd_req_sub(app, KEY_DIR_3, 1);
					}
					else
					{
						menu_ret_snd_cancel_flg = 0;
					}
					// When delegate_idx is 0 after menu_exec, one exit is chosen. Battle phase
					// returns to the command selector. Shop or review jumps restore saved
					// selections into the four-entry selector. A shortcut save schedules a close.
					// Otherwise only bit 16 is cleared.
					if (delegate_idx == 0)
					{
						if (app.gamPha == KEY_DIR_22)
						{
							app.mnuFlg = 0;
							app.map_rewrite_flg = 1;
							app.scr_hensu[7] = 0;
							app.joyTrg &= -257L;
							app.not_flip_cnt = 2;
							app.btl_jump = 0;
							app.sftKeyChg = 0;
							app.sftKeyChg2 = 6;
							this.sel_ctrl_init(app, 1, app.selBtlBk, 3);
							app.ply_stat_draw_flg = 1;
							app.sync_time = 80;
							app.ply_stat_draw_flg = 2;
							this.menu_bup_sub_img_del(app);
						}
						else if (app.kakin_jump_flg != 0 || app.review_flg != 0)
						{
							app.sftKeyChg = 3;
							app.sftKeyChg2 = 0;
							if (app.kakin_jump_flg == 3)
							{
								app.sftKeyChg = 0;
							}
							app.review_flg = 0;
							app.kakin_jump_flg = 0;
							app.map_rewrite_flg = 1;
							app.mnuFlg = 0;
							app.cptDrw = (app.cptDrw & -33);
							app.scr_hensu[7] = 0;
							app.joyTrg &= -257L;
							app.selSys = app.selEqu;
							app.selGrp = app.selUse;
							app.selAsk = app.selSubMnu;
							this.sel_ctrl_init(app, 0, app.selGrp, 4);
						}
						else if (app.scut_save_flg != 0)
						{
							app.scut_save_flg = 0;
							// A value of 1 makes the countdown branch at the top close the menu on
							// the next frame.
							app.menu_act_time = 1;
							app.not_flip_cnt = 1;
						}
						else
						{
							app.mnuFlg &= -17;
							app.map_rewrite_flg = 1;
							app.sftKeyChg2 = 0;
						}
					}
				}
			}
			else
			{
				this.menu_exec(app, 0);
			}
		}
		else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
		{
			this.snd_req_sub(app, KEY_DIR_3, 1);
			if (app.show_chr_sel != 0)
			{
				app.show_chr_sel = 0;
				this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
				app.sftKeyChg2 = 0;
			}
			else
			{
				app.menu_act_time = KEY_DIR_3;
			}
		}
		else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || ((app.joyTrg & 268431360L) != 0L && app.menu_act_time == 0))
		{
			int num34 = 0;
			// A touch in mask 4190208 picks a menu entry directly. In non-touch mode a new entry
			// only moves the cursor, because num = 1 blocks opening; re-picking the same entry, or
			// any pick in touch mode, opens it.
			if (app.show_chr_sel == 0 && (app.joyTrg & _KEY_DIR_SELECT) == 0L)
			{
				int num2 = this.get_sc_key_idx(app.joyTrg & 4190208L);
				if ((int)app.selMnu != num2)
				{
					app.selMnu = num2;
					this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
					if (touch_mode == 0)
					{
						num = 1;
						this.snd_req_sub(app, KEY_DIR_1, 1);
					}
				}
			}
			else if (app.show_chr_sel != 0 && (app.joyTrg & _KEY_DIR_SELECT) == 0L)
			{
				// In character selection, keys in mask 258048 pick a character and keys in mask
				// 268173312 pick a menu entry offset by 6. A new entry leaves character selection;
				// re-picking the same entry does nothing.
				if ((app.joyTrg & 258048L) != 0L)
				{
					int num2 = this.get_sc_key_idx(app.joyTrg & 258048L);
					if ((int)app.show_chr != num2)
					{
						app.show_chr = (sbyte)num2;
						if (touch_mode == 0)
						{
							this.snd_req_sub(app, KEY_DIR_1, 1);
							num = 1;
						}
					}
				}
				else if ((app.joyTrg & 268173312L) != 0L)
				{
					int num2 = this.get_sc_key_idx(app.joyTrg & 268173312L) - 6;
					if ((int)app.selMnu != num2)
					{
						app.selMnu = num2;
						this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
						app.show_chr_sel = 0;
						if (touch_mode == 0)
						{
							num = 1;
							this.snd_req_sub(app, KEY_DIR_1, 1);
						}
					}
					else
					{
						num = 1;
					}
				}
			}
			// num 0 means open the entry selMnu; menu_tbl is indexed by selMnu, and positions 3
			// and 4 share the same init.
			if (num == 0)
			{
				gameSystem.Delegate[] menu_tbl = new gameSystem.Delegate[]
				{
					new gameSystem.Delegate(menu_item_init),
					new gameSystem.Delegate(menu_skill_init),
					new gameSystem.Delegate(menu_rune_init),
					new gameSystem.Delegate(menu_memo_init),
					new gameSystem.Delegate(menu_memo_init),
					new gameSystem.Delegate(menu_stat_init),
					new gameSystem.Delegate(menu_soubi_init),
					new gameSystem.Delegate(menu_strategy_init),
					new gameSystem.Delegate(menu_help_init),
					new gameSystem.Delegate(menu_sys_init)
				};
				// Opening resets every cursor, selection and item-use field before calling the
				// entry's init. If selMnu is out of the table's range, select either sets
				// scr_hensu[6] or clears bit 64, depending on selAsk.
				if (app.show_chr_sel == 0 && app.menu_act_time == 0)
				{
					if (num34 == 0)
					{
						this.snd_req_sub(app, 14, 1);
						app.cptDrw = (app.cptDrw & -9);
						app.mnuFlg |= KEY_DIR_4;
						app.itemIdxSta = 0;
						app.itemIdx = 0;
						app.show_stat_sel = 0;
						app.show_chr = 0;
						app.selGrp = 0;
						app.selSys = 0;
						app.selCurPos = -1;
						app.selCurSubPos = -1;
						app.item_use_mode = 0;
						app.use_item_num = -1;
						app.use_item_chr = -1;
						app.selEqu = 0;
						app.selUse = 0;
						app.selSubMnu = 0;
						app.sftKeyChg2 = 0;
						if (app.gamPha == 10)
						{
							app.cptDrw |= 2;
						}
						if (app.selMnu >= 0 && (int)app.selMnu < menu_tbl.Length)
						{
							menu_tbl[(int)app.selMnu](app);
						}
						else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
						{
							if (app.selAsk == 0)
							{
								app.scr_hensu[6] = 1;
							}
							else
							{
								this.snd_req_sub(app, 14, 1);
								app.mnuFlg &= -65;
								if (app.gamPha == KEY_DIR_22)
								{
									app.battle_flg = true;
								}
							}
						}
						else if ((app.joyCnt & 9L) != 0L)
						{
							this.snd_req_sub(app, KEY_DIR_1, 1);
							// Presses in joyCnt mask 9 flip selAsk between 0 and 1: 0 becomes 1
							// and 1 becomes 0.
							app.selAsk = app.selAsk + 1 & 1;
						}
					}
				}
				else if (app.show_chr_sel != 0)
				{
					this.snd_req_sub(app, 14, 1);
					app.mnuFlg |= KEY_DIR_4;
					menu_tbl[(int)app.selMnu](app);
				}
			}
		}
		else if (app.show_chr_sel == 0 && app.menu_act_time == 0)
		{
			app.selMnu = this.sel_ctrl(app);
		}
		else if (app.show_chr_sel != 0 && (app.joyCnt & 192L) != 0L)
		{
			app.show_chr = (sbyte)this.sel_ctrl(app);
		}
		if (app.gamPha == 10 && app.mnuFlg == KEY_DIR_20)
		{
			app.cptDrw |= 1;
		}
		// Merges the open-mode bits into cptDrw so drawing follows the current menu state.
		app.cptDrw |= app.mnuFlg;
	}
}
