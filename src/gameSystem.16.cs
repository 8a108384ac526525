public partial class gameSystem {

/// <summary>
/// Chooses one automatic battle action for the ally in slot chr_idx and prepares its data. An outer
/// loop rolls an action code from job_brain_tbl, tries to carry it out in the switch, and repeats
/// until one succeeds. Codes used: 0 attack, 1 and 3 skill lists, 2 support or healing skill, 4
/// item, 5 healing item, 6 guard. On exit, brain_action_time and auto_brain_hosei_chk are updated
/// for the next call.
/// </summary>
private void auto_brain_set (GameLib app, int chr_idx) {
	int koudou; // 行動の種類
	int job; // 職業
	int item; // アイテム番号
	int rnd; // 乱数
	bool hikae_koudou_flg = false;// 控えさせるかフラグ
	int tag;

	// 脳
	job = app.scr_hensu[269 + chr_idx];

	// Skill indexes start at 0, and koudou -1 means "nothing chosen yet", which keeps the outer
	// loop running.
	app.skillIdxSta = 0;
	app.k_skl_idx = 0;
	koudou = -1;					// 最初にやることはなし

	btl_target_reset (app);
	// 攻撃対象タグ取得
	int msnt = 4;
	short msento = -1;
	while (msento == -1) {
		msento = (short)area_emy_idx_get (app, msnt);
		msnt++;
		if (msnt > 10) {
			msnt = 4;
			msento = app.btl_ply_max;
			break;
		}
	}

	short sento;
	app.Attack_Target = sento = target_reset (app, msento, 0);
	msento = sento;

	while (true) {
		// Forced path: outside combos, for strategy 0 or 6 with a pending hosei count, take column
		// 1 of the job row directly instead of rolling. The count is cleared here and raised again
		// at the end of the method.
		if (!app.bcombo_ply_flg && (app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 0
		    || app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 6)
		    && app.auto_brain_hosei_chk[chr_idx] > 0) {
			// 脳の組み方によって味方がかぶらないように調整
			// 元の値をそのまま使う
			koudou = app.job_brain_tbl[job, 1];

			app.auto_brain_hosei_chk[chr_idx] = 0;

			// Fleeing (3) becomes a plain attack when the ally has bit 25 in btl_chr_flg2 or the
			// acting character passes chr_amr_chk for 194.
			if (!app.bcombo_ply_flg && koudou == 3) {
				if ((app.btl_chr_flg2[chr_idx] & 33554432/*1 << 25*/) != 0	// 味方は逃げられない装備の者
				    || chr_amr_chk (app, app.btl_act_que_tbl[0], 194) != 0) {		// 〈レイバロン〉装備の者
					koudou = 0;
				}
			}
		} else {
			// 該当する行動が現れるまで
			while (koudou == -1) {
				// 最初にやることを決める
				for (int i = 0; i < 7; ++i) {
					// job_brain_tbl holds seven pairs per job: the even column is a weight and the
					// odd column the action code.
					int num = app.job_brain_tbl[job, i * 2];
					int koudou2 = app.job_brain_tbl[job, i * 2 + 1];

					// 編集画面から設定したフラグを加味
					num *= sakusen_num_chg_get (app, koudou2, 4, chr_idx);

					// srnd % 100 + 1 gives 1 to 100, and the roll passes only when it is below the
					// weight. A weight of 30 passes on rolls 1 to 29 (29%). When mode 4 doubles it
					// to 60, it passes on 1 to 59.
					if (srnd (app) % 100 + 1 < num) {
						koudou = koudou2;

						if (!app.bcombo_ply_flg && koudou == 3) {
							if ((app.btl_chr_flg2[chr_idx] & 33554432/*1 << 25*/) != 0	// 味方は逃げられない装備の者
							    || chr_amr_chk (app, app.btl_act_que_tbl[0], 194) != 0) {		// 〈レイバロン〉装備の者
								// A rejected flee leaves koudou at -1. Outside combos, the else
								// branch below still ends the for loop, and the while loop rolls
								// again.
								koudou = -1;
							}
						}

						// During combos only codes 1, 2 and 3 are kept. Any other result is
						// discarded and the scan moves to the next pair.
						if (app.bcombo_ply_flg && koudou != 3 && koudou != 1 && koudou != 2) {
							koudou = -1;
						} else
							break;
					}

				}
			}
		}

		// ミネルバ以外の呪文を使わせない設定ならば攻撃させる
		if (app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 4
		    || app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 10) {
			// For strategy 4 or 10, a plain attack (0) is turned into a guard (6).
			if (koudou == 0) {
				koudou = 6;
			}
		}

		if (koudou != -1) {
			// Item cursors and the list length are cleared before every attempt, because each case
			// rebuilds have_item_list.
			app.itemIdx = app.itemIdxSta = app.have_item_list_max = 0;

			hikae_koudou_flg = false;
			// 攻撃
			switch (koudou) {
			// An attack always succeeds. koudou stays 0, so the outer loop ends after the switch.
			case 0:
				btl_attack_dat_set (app);
				btl_target_reset (app);
				fast_tag_set (app, 1);
				// Enemy targets are offset by btl_ply_max, so selUse plus btl_ply_max converts an
				// enemy-relative index into a battle slot.
				app.Attack_Target = target_reset (app, app.selUse + app.btl_ply_max, 0);
				app.Attack_Target = (short)nor_atk_tag_set (app, app.btl_act_que_tbl[0], app.Attack_Target);
				break;	// 普通攻撃の挙動へ飛ぶ
			// 防御
			case 6:	app.btl_chr_flg[chr_idx] |= 1;	// 防御状態にする
				btl_animation_req (app.scr_hensu[269 + chr_idx], 5, 0.05f, 1);
				btl_animation_req (app.scr_hensu[269 + chr_idx], 6, 0, 2);
				// Chooses the guard end animation. Bits in mask 16128 of btl_chr_stat, or HP below
				// one fifth of max, pick KEY_DIR_1 instead of 1. With max HP 500, the 1 variant
				// needs no such bit and HP of at least 100.
				if ((app.btl_chr_stat[chr_idx] & 16128) == 0
				    && app.btl_chr_hp[chr_idx] >= app.btl_chr_hp_max[chr_idx] / 5) {
					obj_ani_end_set (app, 1, 0 + app.scr_hensu[269 + chr_idx], 5);
				} else {
					obj_ani_end_set (app, KEY_DIR_1, 0 + app.scr_hensu[269 + chr_idx], 5);
				}

				// Y座標を優先しない特殊フェーズ
				tr_gauge_add (app, 4);
				// A guard also succeeds at once, leaving koudou 6 for the exit below.
				app.btl_pha = 5;
				break;	// 防御の挙動へ飛ぶ
			// スキル
			case 2:
				app.have_item_list_max = 0;
				use_skill_list_set (app, 7, job, 1);
				if (app.have_item_list_max != 0) {
					// Keeps in bh_item_list only skills whose type column is 9 or 10. The heal
					// search below runs only when at least one exists.
					have_skill_list_data_get (app, 9, 10);	// 補助範囲/回復範囲
					if (app.bh_item_list_max != 0) {			// 補助がないとき

						app.skillIdxSta = -1;
						app.k_skl_idx = -1;
						item = -1;
						while (true) {
							//------------------------
							// とりあえずHPが少ない仲間から癒す
							int hp_min_chr = hp_down_chr_get (app, KEY_DIR_18, -1);		// HPが80%以下の者の中で1番HPが少ない者
							if (hp_min_chr != -1) {
								int per = sakusen_num_chg_get (app, 0, 3, chr_idx);	// 戦略設定を加味
								// The threshold comes from sakusen_num_chg_get mode 3. When two or
								// more allies are at or below it, a group heal (mode 1) is tried
								// first.
								if (hp_down_chr_get (app, per, 0) >= 2) {
									// HPを回復する魔法を使う優先度
									// HPが少ないやつが2人以上いるとき
									item = best_heel_skill_get (app, hp_min_chr, 1, chr_idx);
								}
								if (item == -1) {
									// 全体に与えられるダメージを加味
									if (hp_down_chr_tate_get (app, KEY_DIR_ANA_ALL, hp_min_chr) > 1) {
										// 横のヤツがいる
										item = best_heel_skill_get (app, hp_min_chr, 2, chr_idx);
									} else {
										// 回復する魔法を使う優先度
										item = -1;
										item = best_heel_skill_get (app, hp_min_chr, 0, chr_idx);
									}
								}
								if (item != -1) {
									app.Attack_Target = (short)hp_min_chr;
									msento = (short)hp_min_chr;
									break;
								}
							}

							// SPを回復する魔法を使う優先度
							// スキルでは回復できないので
							int sp_min_chr = sp_down_chr_get (app, KEY_DIR_ANA_ALL, -1);			// SPが全体の50%以下の者の中で1番SPが少ない者
							if (sp_min_chr != -1) {
								item = have_item_list_idx_get (app, KEY_DIR_3, 0);			// ぽかぽかの実
								if (item != -1) {
									app.Attack_Target = (short)sp_min_chr;
									msento = (short)sp_min_chr;
									break;
								}
								item = have_item_list_idx_get (app, 10, 0);			// とうふゆき
								if (item != -1) {
									app.Attack_Target = (short)sp_min_chr;
									msento = (short)sp_min_chr;
									break;
								}
							}

							// 状態異常を治す魔法を使う優先度
							// スキルでは未実装…治療で回復するので。
							if (stat_abnormal_chr_get (app, 1) != -1) {
								item = app.itemIdx;
								break;
							}

							//------------------------
							// 控えのやつが回復しておく
							int hikae_min_chr = hp_down_chr_get (app, sakusen_num_chg_get (app, 0, 1, chr_idx), -1);
							if (hikae_min_chr != -1) {
								// 回復する魔法を使う優先度
								item = best_heel_skill_get (app, hikae_min_chr, 0, chr_idx);
								if (item != -1) {
									app.Attack_Target = (short)hikae_min_chr;
									msento = (short)hikae_min_chr;
									break;
								}
							}

							//------------------------
							// 味方全体に催眠・魅了を解除する
							tag = skill_all_up_kouka_tag_chk (app, 0);
							if (tag != -1) {
								app.Attack_Target = (short)tag;
								msento = (short)tag;
								item = app.itemIdx;
								break;
							}

							break;
						}

						// item = ここまでで使うスキル
						if (item != -1) {
							// item is an index into have_item_list, so the stored skill number is
							// looked up through it.
							app.k_skl_idx = app.have_item_list[item];
							app.skillIdxSta = app.have_item_list[item];

							//------------------------
							// 行動設定
							if (koudou_ply_chk (app, koudou, app.Attack_Target, chr_idx) != 0) {

								if (!app.bcombo_ply_flg) {
									app.selUse = app.Attack_Target;
									btl_target_set (app, app.Attack_Target);
									btl_skill_use_dat_set (app, item, app.Attack_Target);
								}
								// Leaves the switch with koudou still 2, which ends the outer
								// loop. A failed check falls through to the reset below.
								break;
							}

						}
					}
				}

				app.k_skl_idx = app.skillIdxSta = 0;
				koudou = -1;
				break;				// 回復呪文の挙動へとぶ
			// 攻撃呪文
			case 1:			// 回復呪文の挙動へと飛ぶ
			case 3:	// 逃げる
				// Code 1 lists skills with arguments 7 and 1. Code 3 uses -1 and 3.
				if (koudou == 1) {// 攻撃??
					app.have_item_list_max = 0;
					use_skill_list_set (app, 7, job, 1);
				} else {	// とぶ
					app.have_item_list_max = 0;
					use_skill_list_set (app, -1, job, 3);
				}
				// 攻撃スキル
				if (app.have_item_list_max != 0) {
					int treat_time = 6;		// 治療時間
					bool rndMake = false;
					if (!app.bcombo_ply_flg) {
						// Outside combos, on the ally's first turn or after at least 6 counted
						// actions, there is a 60% chance of using the type-10 list instead,
						// provided btl_esc_flg is false. That chance resets the action timer and
						// marks the pick as self-targeted through rndMake.
						if (app.brain_action_time[chr_idx] >= treat_time || app.btl_chr_turn[chr_idx] == 1) {
							if (!app.btl_esc_flg && srnd (app) % 100 < 60) {
								have_skill_list_data_get_sub (app, koudou, 0, chr_idx);
								app.brain_action_time[chr_idx] = 0;
								rndMake = true;
							} else {
								have_skill_list_data_get_sub (app, koudou, 1, chr_idx);
							}
						} else {
							have_skill_list_data_get_sub (app, koudou, 1, chr_idx);
						}

					} else {
						have_skill_list_data_get_sub (app, koudou, 1, chr_idx);
					}

					// 使えなかったらだめ
					if (app.bh_item_list_max != 0) {

						app.k_skl_idx = app.skillIdxSta = -1;
						// Only the first waitWait entries are tried. That count is 4, or the whole
						// list for strategy 0 or 6, and never more than bh_item_list_max.
						int waitWait = sakusen_num_chg_get (app, 0, 2, chr_idx);
						for (int i = 0; i < waitWait; ++i) {
							rnd = sakusen_num_chg_get (app, i, 0, chr_idx);
							// Each entry is taken with the mode 0 chance of 100, 0 or
							// KEY_DIR_ANA_ALL, and the entry at bh_item_list_max - 1 is always
							// taken. That forced pick is reached only when waitWait covers the
							// whole list.
							if (srnd (app) % 100 < rnd || i == app.bh_item_list_max - 1) {
								app.k_skl_idx = app.have_item_list[app.bh_item_list[i]];
								app.skillIdxSta = app.have_item_list[app.bh_item_list[i]];

								// A pick counts only if a target exists, koudou_ply_chk accepts
								// it, and the skill's column 8 is not KEY_DIR_8. Otherwise the
								// indexes go back to -1 and later entries are tried.
								if (app.Attack_Target != -1
								    && koudou_ply_chk (app, koudou, app.Attack_Target, chr_idx) != 0
								    && skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_8) {

									if (!app.bcombo_ply_flg) {
										// enemy[0]～[4]に対しては使わない
										if (!rndMake) {
											// Without rndMake the target is an enemy, so selUse
											// stores it relative to btl_ply_max. With rndMake the
											// skill is aimed at the caster.
											app.selUse = (short)(app.Attack_Target - app.btl_ply_max);
										} else {
											app.selUse = app.Attack_Target = (short)chr_idx;
										}
										btl_skill_use_dat_set (app, (short)app.bh_item_list[i], app.Attack_Target);
									}

									break;
								} else {
									app.k_skl_idx = app.skillIdxSta = -1;
								}
							}
						}

						// skillIdxSta stays -1 unless a pick passed, so only a real choice leaves
						// the switch with koudou 1 or 3.
						if (app.skillIdxSta != -1) {
							break;
						}
					} else {
						if (app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] != 3
						    && app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] != 9) {
							hikae_koudou_flg = true;
						}
					}
				} else {
					if (app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] != 3
					    && app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] != 9) {
						hikae_koudou_flg = true;
					}
				}

				app.k_skl_idx = app.skillIdxSta = 0;
				koudou = -1;
				break;
			// 道具
			case 4: {
					int itn = 3;
					// Items need at least 3 counted actions, or 2 while btl_esc_flg is false.
					if (!app.btl_esc_flg) {		// 戦闘序盤かどうか
						itn = 2;	// 戦闘序盤は外しやすくする
					}
					if (app.brain_action_time[chr_idx] >= itn) {
						app.have_item_list_max = 0;
						btl_item_list_set (app, KEY_DIR_ANA_ALL, KEY_DIR_15, KEY_DIR_15);
						if (app.have_item_list_max != 0) {
							app.itemIdx = -1;
							for (int i = 0; i < app.have_item_list_max; ++i) {
								// Entries equal to KEY_DIR_12 are skipped. Each other entry is
								// rolled with the mode 0 chance, and the last list entry is always
								// taken.
								if (app.have_item_list[i] != KEY_DIR_12) {	// プラチナソード1/2が存在していたらだめ
									rnd = sakusen_num_chg_get (app, i, 0, chr_idx);
									if (srnd (app) % 100 < rnd || i == app.have_item_list_max - 1) {
										app.itemIdx = app.have_item_list[i];
										// koudou_ply_chk returns 1 for code 4, so this check only
										// fails when koudou is -1.
										if (koudou_ply_chk (app, koudou, app.Attack_Target, chr_idx) != 0) {
											app.selUse = (short)(app.Attack_Target - app.btl_ply_max);
											btl_item_use_dat_set (app, app.itemIdx, 0, app.Attack_Target);
											// The voice number is the row-3 start for the acting
											// character plus a random offset below that row's
											// count.
											voice_req (KEY_DIR_24
												   + btl_voi_start_tbl[3, app.scr_hensu[269 + app.btl_act_que_tbl[0]] * 2]
												   + srnd (app) % btl_voi_start_tbl[3, app.scr_hensu[269 + app.btl_act_que_tbl[0]] * 2 + 1]);
											break;
										} else {					// 控えのやつに使えないアイテムの時
											app.itemIdx = -1;
										}
									}
								}
							}
							// This break leaves the switch, not the loop, so a chosen item ends
							// the outer loop with koudou 4.
							if (app.itemIdx != -1) {
								break;
							}
						} else {
							if (app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] != 3 && app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] != 9) {
								hikae_koudou_flg = true;
							}
						}
					}
					app.itemIdx = 0;
					koudou = -1;
					break;
				}
			// 回復アイテム
			case 5:	// 道具の挙動へと飛ぶ
				app.have_item_list_max = 0;
				// Builds the healing-item list, then runs a one-pass priority chain: low HP,
				// status cure, low SP, reserve heal, a character at zero HP, and finally support
				// items.
				btl_item_list_set (app, KEY_DIR_ANA_ALL, 1, KEY_DIR_13);
				app.itemIdx = -1;
				if (app.have_item_list_max != 0) {
					while (true) {
						//------------------------
						// とりあえずHPが少ない仲間から癒す
						int hp_min_chr = hp_down_chr_get (app, KEY_DIR_18, -1);		// HPが80%以下の者の中で1番HPが少ない者
						if (hp_min_chr != -1) {
							// HPを回復するアイテムを使う優先度
							app.itemIdx = best_heel_item_get (app, hp_min_chr, 0);
							if (app.itemIdx != -1) {
								app.Attack_Target = (short)hp_min_chr;
								msento = (short)hp_min_chr;
								break;
							}
						}

						// 状態異常を治すアイテムを使う優先度
						if (stat_abnormal_chr_get (app, 0) != -1) {
							break;
						}

						//------------------------
						// SPを磨く仲間から癒す
						int sp_min_chr = sp_down_chr_get (app, KEY_DIR_ANA_ALL, -1);
						if (sp_min_chr != -1) {
							// SPを回復するアイテムを使う優先度
							app.itemIdx = best_heel_item_get (app, sp_min_chr, 1);
							if (app.itemIdx != -1) {
								app.Attack_Target = (short)sp_min_chr;
								msento = (short)sp_min_chr;
								break;
							}
						}

						//------------------------
						// 控えのやつが回復しておく
						int hikae_min_chr = hp_down_chr_get (app, sakusen_num_chg_get (app, 0, 1, chr_idx), -1);
						if (hikae_min_chr != -1) {
							// 回復する魔法を使う優先度
							app.itemIdx = best_heel_item_get (app, hikae_min_chr, 0);
							if (app.itemIdx != -1) {
								app.Attack_Target = (short)hikae_min_chr;
								msento = (short)hikae_min_chr;
								break;
							}
						}

						//------------------------
						// 味方全体に催眠・魅了を解除する
						int mir_chr = hp_down_chr_get (app, 0, -1);
						if (mir_chr != -1) {
							// ぽかぽかの実か栄養剤を使う
							app.itemIdx = have_item_list_idx_get (app, 14, 1);
							if (app.itemIdx == -1) {
								app.itemIdx = have_item_list_idx_get (app, KEY_DIR_3, 1);
							}
							if (app.itemIdx != -1) {
								app.Attack_Target = (short)mir_chr;
								msento = (short)mir_chr;
								break;
							}
						}

						//------------------------
						// 味方全体に補助魔法をかける
						int senryouTimeTbl;	// 戦闘序盤かどうかで補助にかける時間が違う
						senryouTimeTbl = 4;
						if (!app.btl_esc_flg) {		// 戦闘序盤かどうか
							senryouTimeTbl = 2;		// 戦闘序盤は補助をかける時間を短く
						}
						// Support items need 4 counted actions, or 2 while btl_esc_flg is false.
						// support_item_tag_set is expected to set Attack_Target, which is copied
						// into msento.
						if (app.brain_action_time[chr_idx] >= senryouTimeTbl) {
							app.itemIdx = support_item_tag_set (app);
							if (app.itemIdx != -1) {
								msento = app.Attack_Target;
								break;
							}
						}

						// Ends the chain when nothing was found. Every successful step has already
						// broken out above.
						if (app.itemIdx == -1) {
							break;
						}
					}

					if (app.itemIdx != -1) {
						app.selUse = app.Attack_Target;
						btl_target_set (app, app.Attack_Target);
						btl_item_use_dat_set (app, app.itemIdx, 1, app.Attack_Target);
						// Row 8 voice is used when the target is the acting character and the
						// item's effect column 1 is 0. Otherwise row 2 is used.
						if (app.Attack_Target == app.btl_act_que_tbl[0]
						    && item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] == 0) {
							voice_req (KEY_DIR_24 + btl_voi_start_tbl[8, app.scr_hensu[269 + app.btl_act_que_tbl[0]] * 2] + srnd (app) % btl_voi_start_tbl[8, app.scr_hensu[269 + app.btl_act_que_tbl[0]] * 2 + 1]);
						} else {
							voice_req (KEY_DIR_24 + btl_voi_start_tbl[2, app.scr_hensu[269 + app.btl_act_que_tbl[0]] * 2] + srnd (app) % btl_voi_start_tbl[2, app.scr_hensu[269 + app.btl_act_que_tbl[0]] * 2 + 1]);
						}
						break;
					}
				}
				koudou = -1;
				break;
			}


			// btl_act_que_tblに渡す用
			if (koudou != -1) {
				// A successful case leaves koudou set, and its target becomes msento.
				msento = app.Attack_Target;
				break;
			} else {
				// After a failed attempt the default target is restored. Outside combos a fallback
				// is chosen: attack with 90% chance, or always when hikae_koudou_flg is set.
				// Otherwise there are further small chances to guard. During combos koudou stays
				// -1 and the loop rolls again.
				app.Attack_Target = msento;			// 行動不可だったとき元の値に戻してやる
				if (!app.bcombo_ply_flg) {
					if (srnd (app) % 100 < 90 || hikae_koudou_flg == true) {		// 基礎的な行動がない／行動不可時
						koudou = 0;
					} else if (srnd (app) % 100 < 5 && srnd (app) % 100 < KEY_DIR_ANA_ALL) {		// 5%で普通攻撃後にガードさせない
						koudou = 6;
					}

					// Compares against mode 4 for code 6, where 2 means the acting character's HP
					// is at or below KEY_DIR_8 percent. Then a guard chance from mode 5 overrides
					// the fallback.
					if (sakusen_num_chg_get (app, 6, 4, chr_idx) == 2) {	// 自発的行動を大きく
						int item_hue = sakusen_num_chg_get (app, 0, 5, chr_idx);
						if (srnd (app) % 100 < item_hue) {
							koudou = 6;
						}
					}
				}
			}
		}
	}

	// Attacks, guards and combo turns do not advance brain_action_time, which gates items, support
	// items and the type-10 skill switch above.
	if (!app.bcombo_ply_flg && koudou != 0 && koudou != 6) {
		// コンボで使ってない、普通攻撃、ガードでないなら行動時間加算
		++app.brain_action_time[chr_idx];
	}

	// 脳の組み方によって味方がかぶらないように調整
	if (!app.bcombo_ply_flg && (app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 0
	                            || app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 6)) {
		// そもそもこのキャラが取るべき行動を取ってなかった
		if (koudou != app.job_brain_tbl[job, 1]) {
			//暫く同じ行動を取らないように
			app.auto_brain_hosei_chk[chr_idx]++;
		}
	}
}



/// <summary>
/// Rates a skill as its column 7 times a multiplier. The multiplier is 1, or for skills matching
/// the type tests, skl_atk_num_get evaluated with the ally's current HP and SP.
/// </summary>
private int skl_pw_data_get (GameLib app, int skl_no, int chr_idx) {
	int pw_num = 1;
	if (skill_data_tbl[skl_no][2] == 1 || skill_data_tbl[skl_no][3] == KEY_DIR_1 || skill_data_tbl[skl_no][3] == 11 || skill_data_tbl[skl_no][3] == 8 || skill_data_tbl[skl_no][3] == 6) {
		// 攻撃スキル
		pw_num = skl_atk_num_get (app, skl_no, app.btl_chr_hp_write[chr_idx], app.btl_chr_sp_write[chr_idx]);
	}
	return skill_data_tbl[skl_no][7] * pw_num;
}

/// <summary>
/// Sorts bh_item_list in descending order of skl_pw_data_get. With powers [3, 5, 4], a=0 swaps in 5
/// to give [5, 3, 4]. Then a=1 swaps 4 and 3 to give [5, 4, 3].
/// </summary>
private void bh_item_list_sort (GameLib app, int chr_idx) {
	int tmp;

	// バブルソート
	for (int a = 0; a < app.bh_item_list_max - 1; ++a) {
		int i = skl_pw_data_get (app, app.have_item_list[app.bh_item_list[a]], chr_idx);

		for (int b = a + 1; b < app.bh_item_list_max; ++b) {
			int j = skl_pw_data_get (app, app.have_item_list[app.bh_item_list[b]], chr_idx);

			if (i < j) {
				tmp = app.bh_item_list[a];
				app.bh_item_list[a] = app.bh_item_list[b];
				app.bh_item_list[b] = (short)tmp;
				// After a swap, i must hold the value now at position a, or later comparisons
				// would use the displaced one.
				i = j;
			}
		}
	}
}

/// <summary>
/// Mode 0 keeps type-10 skills unsorted. Mode 1 keeps types 0 to 7 sorted strongest first. Any
/// other mode leaves bh_item_list unchanged.
/// </summary>
private void have_skill_list_data_get_sub (GameLib app, int koudou, int mode, int chr_idx) {

	if (mode == 0) {
		have_skill_list_data_get (app, 10, 10);	// 回復範囲
	} else if (mode == 1) {
		have_skill_list_data_get (app, 0, 7);		// 攻撃範囲
		bh_item_list_sort (app, chr_idx);
	}
}

/// <summary>
/// Fills bh_item_list with indexes into have_item_list, not skill numbers, for skills whose column
/// 2 lies in [type_min, type_max]. The scan runs backwards, so the order is reversed.
/// </summary>
private void have_skill_list_data_get (GameLib app, int type_min, int type_max) {

	app.bh_item_list_max = 0;
	for (int i = app.have_item_list_max - 1; i >= 0; --i) {
		if (skill_data_tbl[app.have_item_list[i]][2] >= type_min &&
		    skill_data_tbl[app.have_item_list[i]][2] <= type_max) {
			// 攻撃使えるやつ
			app.bh_item_list[app.bh_item_list_max] = (short)i;
			++app.bh_item_list_max;
		}
	}
}

/// <summary>
/// Column 0 of skill_data_tbl is the cost compared against written SP elsewhere in this class.
/// </summary>
private int btl_skl_sp_get (GameLib app, int skl_no) {
	return skill_data_tbl[skl_no][0];
}

/// <summary>
/// Returns 1 when the action may go ahead and 0 otherwise. Code -1 always fails, and codes other
/// than 1, 2 and 3 always pass.
/// </summary>
private int koudou_ply_chk (GameLib app, int koudou, int tag, int chr_idx) {
	int ndt = 1;

	if (koudou == -1) {
		return 0;
	}

	if ((koudou == 1 || koudou == 2 || koudou == 3)) {
		// The SP cost is read from k_skl_idx, while the effect checks below use skillIdxSta.
		// Callers set both to the same skill number first.
		int sp = btl_skl_sp_get (app, app.k_skl_idx);

		// 精神力足りない
		if (app.btl_chr_sp_write[app.btl_act_que_tbl[0]] < sp &&
		    !app.bcombo_ply_flg) {
			ndt = 0;
		}

		// A skill is also refused when skill_kouka_tag_chk reports its effect already applied to
		// tag, or when its column 8 or column 3 equals any listed code.
		if (skill_kouka_tag_chk (app, app.skillIdxSta, tag, chr_idx) != 0 // もうかけてる
		    || skill_data_tbl[app.skillIdxSta][8] == 224
		    || skill_data_tbl[app.skillIdxSta][8] == 166
		    || skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_21
		    || skill_data_tbl[app.skillIdxSta][8] == 94
		    || skill_data_tbl[app.skillIdxSta][8] == 177
		    || skill_data_tbl[app.skillIdxSta][8] == 202
		    || skill_data_tbl[app.skillIdxSta][8] == 83
		    || skill_data_tbl[app.skillIdxSta][8] == 159
		    || skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_26
		    || skill_data_tbl[app.skillIdxSta][8] == 84
		    || skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_25
		    || skill_data_tbl[app.skillIdxSta][8] == 149
		    || skill_data_tbl[app.skillIdxSta][3] == 14
		    || skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_3
		    || skill_data_tbl[app.skillIdxSta][3] == 146) {
			// バリヤ禁止
			// ヨロイ禁止
			// マホリ禁止
			// ツカレ禁止
			// フザ禁止
			// ネム 禁止
			// ゴ禁止
			// ハル 禁止
			// ニブル禁止
			// スル 禁止
			// ブレ 禁止
			// ネム 禁止
			// ヒメ禁止
			// 状態を浄化技なので防止
			// 強制死亡技の禁止

			ndt = 0;
		}
	}

	return ndt;
}

/// <summary>
/// Counts allies sharing idx's btl_chr_pos value whose HP is at or below percent of max, including
/// idx itself. HP 0 counts only when percent is 0.
/// </summary>
private int hp_down_chr_tate_get (GameLib app, int percent, int idx) {
	int num = 0;
	int a;

	for (int i = 0; i < app.btl_ply_max; ++i) {
		if (app.btl_chr_pos[idx] == app.btl_chr_pos[i]) {	// X座標が同じなら
			a = app.btl_chr_hp_max[i] * percent / 100;	// HPが何%か
			if (a >= app.btl_chr_hp_write[i]) {
				if ((app.btl_chr_hp_write[i] != 0 || percent == 0)) {		// 死んでるやつは除外
					++num;
				}
			}
		}
	}
	return num;
}

/**
 * HPが最も少ないやつを指定%以下で取得
 * @param	percent 0～95で%指定
 *			dat		0で味方全員
 *					-1で、HPが最も少ない仲間
 *					それ以外で、そのchr_idx_indexのやつ
 * @return  該当者の戦闘キャラ配置index
 */
private int hp_down_chr_get (GameLib app, int percent, int dat) {
	int num;
	int min = 100;
	int min2 = 0;
	int result;
	int index = -1;

	if (dat == 0) {
		// 全員対象

		index = 0;
		result = 0;
		for (; result < app.btl_ply_max; ++result) {
			num = app.btl_chr_hp_max[result] * percent / 100;

			// %以下？
			if (num >= app.btl_chr_hp_write[result]) {
				if ((app.btl_chr_hp_write[result] != 0 || percent == 0)) {
					++index;
				}
			}
		}
	} else if (dat == -1) {
		// 最もHP低い仲間

		result = 0;
		for (; result < app.btl_ply_max; ++result) {
			num = app.btl_chr_hp_max[result] * percent / 100;
			// Each percentage is computed with integer division, so btl_chr_hp_max must be
			// non-zero for every slot below btl_ply_max. With HP 45 of 200 this gives 22. Ties
			// keep the earlier slot because the test is strict.
			min2 = app.btl_chr_hp_write[result] * 100 / app.btl_chr_hp_max[result];

			// %以下であり、かつ、最小値かどうか
			if (num >= app.btl_chr_hp_write[result] && min2 < min) {
				// 死者判定 (戦線にいるかどうか)
				if ((app.btl_chr_hp_write[result] != 0 || percent == 0)) {
					index = result;
					min = min2;
				}
			}
		}
	} else {
		// 仲間を指定
		// キャラ配置インデックスによる指定

		num = app.btl_chr_hp_max[dat - 1] * percent / 100;

		// dat is a 1-based slot here. With max 200 and percent 50, the threshold is 100, and HP of
		// exactly 100 still qualifies.
		if (num >= app.btl_chr_hp_write[dat - 1]) {
			if ((app.btl_chr_hp_write[dat - 1] != 0 || percent == 0)) {
				index = dat - 1;
			}
		}
	}

	return index;
}

/**
 * SPが最も少ないやつを指定%以下で取得
 * hp_down_chrがコピペなのでそっち見る
 * @param	percent 0～95で%指定
 *			dat		0で味方全員
 *					-1で、HPが最も少ない仲間
 *					それ以外で、そのchr_idx_indexのやつ
 * @return  該当者の戦闘キャラ配置index
 */
private int sp_down_chr_get (GameLib app, int percent, int dat) {
	int num;
	int min = 100;
	int min2 = 0;
	int result;
	int index = -1;

	if (dat == 0) {
		// 全員対象

		index = 0;
		result = 0;
		for (; result < app.btl_ply_max; ++result) {
			num = app.btl_chr_sp_max[result] * percent / 100;

			// %以下？
			if (num >= app.btl_chr_sp_write[result]) {
				// Unlike the HP version, no mode excludes allies at 0, so an ally with SP 0 always
				// qualifies.
				++index;
			}
		}
	} else if (dat == -1) {
		// 最もHP低い仲間

		result = 0;
		for (; result < app.btl_ply_max; ++result) {
			num = app.btl_chr_sp_max[result] * percent / 100;
			min2 = app.btl_chr_sp_write[result] * 100 / app.btl_chr_sp_max[result];

			// %以下であり、かつ、最小値かどうか
			if (num >= app.btl_chr_sp_write[result] && min2 < min) {
				index = result;
				min = min2;
			}
		}
	} else {
		// 仲間を指定
		// キャラ配置インデックスによる指定

		num = app.btl_chr_sp_max[dat - 1] * percent / 100;

		if (num >= app.btl_chr_sp_write[dat - 1]) {
			index = dat - 1;
		}
	}

	return index;
}

/**
 * 状態異常のやつを取得
 */
private int stat_abnormal_chr_get (GameLib app, int mode) {
	int stat_abn = -1;
	int item = -1;
	int[] status = new int[]{
		2048/*1 << 11*/, 8192/*1 << 13*/, SYS_KEY_BUTTON_OFF
	};
	int[] stat_tbl = new int[]{
		KEY_DIR_5, KEY_DIR_5, KEY_DIR_5
	};
	int[] stat_tbl2 = new int[]{
		4, 4, 4
	};

	// Attack_Target is cleared first, and it is also the only result besides itemIdx. Callers read
	// both after a return of 1, and -1 means no cure.
	app.Attack_Target = -1;
	if (mode == 0) {
		// 戦闘中
		item = have_item_list_idx_get (app, KEY_DIR_5, 1);	// ドクドクの実
	} else {
		// スキル
		item = have_item_list_idx_get (app, 4, 0);	// ドクドク
	}

	// The first ally with bit 25 set in btl_chr_flg2 becomes the target, but only when the cure
	// item is held. Without such an ally nothing else is checked.
	if (item != -1) {
		for (int i = 0; i < app.btl_ply_max; ++i) {
			if ((app.btl_chr_flg2[i] & 33554432/*1 << 25*/) != 0) { // 解毒無効者
				app.Attack_Target = (short)i;
				break;
			}
		}
	}

	if (app.Attack_Target != -1) {
		for (int i = 0; i < 3; ++i) {
			if (mode == 0) {
				item = have_item_list_idx_get (app, stat_tbl[i], 1);
			} else {
				item = have_item_list_idx_get (app, stat_tbl2[i], 0);
			}
			if (item != -1) {
				for (int j = 0; j < app.btl_ply_max; ++j) {
					if ((app.btl_chr_stat[j] & status[i]) != 0) { // 解除す
						app.Attack_Target = (short)j;
						break;
					}
				}
			}

			// Attack_Target is already non -1 whenever this loop runs, so this branch is taken at
			// i == 0 with that item index.
			if (app.Attack_Target != -1) {
				stat_abn = 1;
				app.itemIdx = item;

				//------------
				// 可能なら早急に状態異常を解除してやる
				if (mode == 0) {
					item = have_item_list_idx_get (app, KEY_DIR_5, 1);	// ドクドクの実
				} else {
					item = have_item_list_idx_get (app, 4, 0);	// ドクドク
				}
				if (item != -1) {
					// If the target also has any later status bit, itemIdx is switched to the
					// first cure item.
					for (int j = i + 1; j < 3; ++j) {
						if ((app.btl_chr_stat[app.Attack_Target] & status[j]) != 0) {	// 解除す
							app.itemIdx = item;
							break;
						}
					}
				}

				break;
			}
		}
	}

	return stat_abn;
}

/**
 * 戦略設定から増減させた値を取得
 * 所詮基礎値なので、その値を使って確率を取る、けど
 * これだと爆裂打ちの方が確率高くね？
 */
private int sakusen_num_chg_get (GameLib app, int dat, int mode, int chr_idx) {
	// Mode 0 gives a per-skill pick chance and mode 2 a count of entries to try. Modes 1, 3 and 5
	// give thresholds or chances tied to strategy 3 or 6. Mode 4 gives a weight multiplier of 1 or
	// 2. Any other mode returns 0.
	int ret = 0;
	if (mode == 0) {
		ret = 100;

		// dat indexes bh_item_list, so this mode needs that list to be filled first. A skill whose
		// column 4 is 10 always keeps 100.
		if (skill_data_tbl[app.have_item_list[app.bh_item_list[dat]]][4] != 10) {
			// 無制限じゃない玉
			if (!app.bcombo_ply_flg && app.btl_chr_turn[chr_idx] == 1) {
				ret = 0;
			} else if (app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] != 0 && app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] != 6) {
				// 脳以外
				ret = KEY_DIR_ANA_ALL;
			}
		}
	} else if (mode == 1) {
		ret = KEY_DIR_28;
		if (app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 3 || app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 6) {
			ret = 60;
		}
	} else if (mode == 2) {
		ret = 4;
		if (app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 0 || app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 6) {
			ret = app.bh_item_list_max;
		}
		if (ret > app.bh_item_list_max) {
			ret = app.bh_item_list_max;
		}
	} else if (mode == 3) {
		ret = KEY_DIR_28;
		if (app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 3 || app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 6) {
			ret = 60;
		}
	} else if (mode == 4) {		// お馬鹿防止（先制が狙われて、死んで、みたいな）
		ret = 1;
		// The doubling applies only to codes 2, 5 and 6, and only for strategies other than 0 and
		// 6. Code 6 tests the acting character, passing its 1-based slot. Codes 2 and 5 test
		// whether any ally is low.
		if (dat == 2 || dat == 5 || dat == 6) {
			if (app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] != 0 && app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] != 6) {
				if (dat == 6) {
					if (hp_down_chr_get (app, KEY_DIR_8, app.btl_act_que_tbl[0] + 1) != -1) {
						ret = 2;
					}
				} else {
					if (hp_down_chr_get (app, KEY_DIR_8, 0) > 0) {
						ret = 2;
					}
				}
			}
		}
	} else if (mode == 5) {
		ret = KEY_DIR_8;
		if (app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 3 || app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 6) {
			ret = KEY_DIR_28;
		}
	}
	return ret;
}

/**
 * HP回復アイテムを取得
 * 【回復しすぎない】上に【利用効率がよい】ものを取得する
 * チラミントンの実→シワクチャンの実→クローマンの実？
 * アルファベット順のほうがいいかしら。
 *
 * @param	mode  0でHP回復、それ以外でSP回復
 */
private int best_heel_item_get (GameLib app, int chr_idx, int mode) {
	// Both tables list item ids in the order tried. The same positions pair an HP item with an SP
	// item.
	int[] key = new int[]{0, 1, 2, 11, 3, KEY_DIR_0};
	int[] key_sp = new int[]{5, 6, 7, 10, 8, KEY_DIR_0};

	int hp_sa, sp_sa;

	int itm = -1;
	int itm_dmy = -1;

	if (mode == 0) {
		// HP回復
		hp_sa = app.btl_chr_hp_max[chr_idx] - app.btl_chr_hp[chr_idx];	// HPの減量を計算

		// Returns the first held item, in table order, whose listed amount covers the missing HP.
		// With 120 missing, a held 50-point item is passed over for a held 150-point one. Items
		// with id 10 or more also need the ally's SP to be low.
		for (int i = 0; i < key.Length; ++i) {
			itm = have_item_list_idx_get (app, (int)key[i], 1);
			if (itm != -1) {
				itm_dmy = itm;

				if (hp_sa <= item_effect_no_tbl[key[i]][3]) {	// 減量+99%の回復量より小さかったら
					// HPが中途半端に減ってるときに回復大のほうを使わないように
					// また、SP回復系の道具は、リジェネ道具がない場合は使える判定にさせない
					if (key[i] < 10 || sp_down_chr_get (app, KEY_DIR_ANA_ALL, chr_idx + 1) != -1) {
						break;
					}
				}
			}
		}
	} else {
		// SP回復
		sp_sa = app.btl_chr_sp_max[chr_idx] - app.btl_chr_sp_write[chr_idx];	// SPの減量を計算

		for (int i = 0; i < 6; ++i) {
			itm = have_item_list_idx_get (app, (int)key_sp[i], 1);
			if (itm != -1) {
				itm_dmy = itm;

				// The test reads key[i]. At index 3 (key 11), the SP amount therefore comes from
				// item_heal_hmp_add_tbl[1][key_sp[3] - 10], which is column 0, and also requires
				// the ally's HP to be low.
				if (key[i] < 10) {
					if (sp_sa <= item_effect_no_tbl[key_sp[i]][3]) {
						break;
					}
				} else {
					if (sp_sa <= item_heal_hmp_add_tbl[1][key_sp[i] - 10] &&
					    hp_down_chr_get (app, KEY_DIR_ANA_ALL, chr_idx + 1) != -1) {
						break;
					}
				}
			}
		}
	}

	// When no item covers the loss, itm holds the last lookup, and -1 falls back to the last held
	// item found. Larger items sit later in the tables, so this usually picks the strongest one
	// held.
	if (itm == -1 && itm_dmy != -1) {
		itm = itm_dmy;
	}
	return itm;
}

/**
 * HPを回復するスキルを取得
 * 【回復しすぎない】上に【利用効率がよい】ものを取得する
 * リカバッグで十分ならリカバッグを使え、みたいな。
 */
private int best_heel_skill_get (GameLib app, int chr_idx, int mode, int chr_idx2) {
	int[] key = new int[]{0, 6, KEY_DIR_0, KEY_DIR_5};
	int[] key_sp = new int[]{KEY_DIR_28, KEY_DIR_SC_DN, KEY_DIR_ANA_ALL2};

	int hp_sa;

	int itm = -1;
	int itm_dmy = -1;

	int j;
	int key_2;
	int key_max = key.Length;
	// Mode 1 walks the group-heal table. Modes 0 and 2 both walk key.
	if (mode == 1) {
		key_max = key_sp.Length;
	}


	hp_sa = app.btl_chr_hp_max[chr_idx] - app.btl_chr_hp[chr_idx];	// HPの減量を計算
	for (int i = 0; i < key_max; ++i) {
		if (mode == 1) {
			itm = have_item_list_idx_get (app, (int)key_sp[i], 1);
			key_2 = key_sp[i];
		} else {
			itm = have_item_list_idx_get (app, (int)key[i], 1);
			key_2 = key[i];
		}

		// Outside combos, a skill the caster chr_idx2 cannot pay for is treated as not held.
		if (itm != -1 && app.btl_chr_sp_write[chr_idx2] < btl_skl_sp_get (app, app.have_item_list[itm])
		    && !app.bcombo_ply_flg) {
			// SP足りない場合無視　ただし、回復した時だけ詠唱可能ならTRUE
			itm = -1;
		}

		if (itm != -1) {
			itm_dmy = itm;
			// Heal amount is computed by heel_hp_damage_get from the caster's combined mnd and
			// mnd2. The first affordable skill covering the target's missing HP wins, with the
			// same last-found fallback as the item version.
			j = heel_hp_damage_get (app, app.btl_chr_mnd[chr_idx2] + app.btl_chr_mnd2[chr_idx2], key_2, chr_idx2);
			if (hp_sa <= j) { // 減量+99%の回復量より小さかったら
				break;
			}
		}
	}

	if (itm == -1 && itm_dmy != -1) {
		itm = itm_dmy;
	}
	return itm;
}

/**
 * 味方全体に「かけられない」とてもいい効果を探す
 * 呪文系はAIリストに使うから無視
 * そのため実質味方全体に使う道具だけ探す
 */
private int skill_all_up_kouka_tag_chk (GameLib app, int mode) {
	// The four parallel tables give, per entry: item id, bit to test, sort mode for
	// param_chr_sort_set, and which flag word holds the bit. A check value of 0 means btl_chr_flg,
	// 1 means btl_chr_flg2, and anything else btl_chr_stat.
	int tag = -1;
	int[] dat = new int[]{1, 3, 5, 8, KEY_DIR_1, KEY_DIR_30, KEY_DIR_SC_UP, KEY_DIR_ASTER, KEY_DIR_MOVE, 57, 110};
	int[] dat2 = new int[]{2, 8, 4, 1, 16384, 2, 4, 8, 1, 3, 8388608};
	int[] tbl = new int[]{0, 3, 1, 2, 3, 0, 1, 3, 2, 0, 0};
	int[] check = new int[]{2, 2, 2, 2, 0, 2, 2, 2, 2, 2, 0};
	int a;
	int i;
	int item;


	item = -1;
	for (i = 0; i < 11; ++i) {
		item = have_item_list_idx_get (app, dat[i], 0);

		if (item != -1) {
			param_chr_sort_set (app, tbl[i]);

			// 使った時のソート順に従って味方でガラ空きのやつを探す
			for (a = 0; a < app.btl_ply_max; ++a) {
				// Allies at 0 HP or below are skipped. The first living ally in sort order lacking
				// the bit becomes the target.
				if (app.btl_chr_hp[app.sort_chr_tbl[a]] <= 0) {
					continue;
				}
				if (check[i] == 0) {
					if ((app.btl_chr_flg[app.sort_chr_tbl[a]] & dat2[i]) == 0) {
						tag = app.sort_chr_tbl[a];
						break;
					}
				} else if (check[i] == 1) {
					if ((app.btl_chr_flg2[app.sort_chr_tbl[a]] & dat2[i]) == 0) {
						tag = app.sort_chr_tbl[a];
						break;
					}
				} else if ((app.btl_chr_stat[app.sort_chr_tbl[a]] & dat2[i]) == 0) {
					tag = app.sort_chr_tbl[a];
					break;
				}
			}
		}

		// Entries are tried in table order, and the first one with a target wins. The list index
		// of that entry's item is left in itemIdx for the caller.
		if (tag != -1) {
			app.itemIdx = item;
			break;
		}
	}

	return tag;
}


}
