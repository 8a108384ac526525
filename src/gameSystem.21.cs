/*
 * Resolves what an action does to one battle target and records the result on the shared GameLib
 * app. btl_efe_draw handles item use (effect 14) and normal attacks (effects 13 and 20), working
 * out damage, statuses and flags and moving app.btl_pha to KEY_DIR_20 when the step is done.
 * kyoutuu_stat_set applies the stat and status changes those paths request, jyogai_set takes a
 * character out of the fight, and drain_dam_set draws damage on the actor and arms the follow-up
 * hit that btl_efe_draw consumes. Throughout, app.btl_act_que_tbl[0] is the acting character and
 * indices below app.btl_ply_max are the player side.
 */
using UnityEngine;

using gl = UnityEngine.GL;
using mathf = UnityEngine.Mathf;
using mf = UnityEngine.Mathf ;
using Font = UnityEngine.Font;
using Component = UnityEngine.Component;


public partial class gameSystem {
		/// <summary>
		/// real starts at app.keep_atk_wait and is passed in the slot where drain_dam_set passes
		/// its wait argument. It grows by 5 after each hit and by 8 on a critical-style hit, so
		/// each later popup or status request gets a larger value than the one before.
		/// </summary>
		private void btl_efe_draw( GameLib app, int idx)								{
			int	x, y;	
			int	snd		= 0;
			int	rnd_val	= 0;			
			int	aff_idx	= 0;			
			int	wait;			
			int	real	= app.keep_atk_wait;	
			int	tag;
			int	atk_num;
			int	rate;
			int	col;
			bool	hit_flg	= false;
			
			// The body is skipped only when all six tests fail: btlemyTime is nonzero, the actor
			// and the target are both on the monster side, the target has no HP left, auto battle
			// is off and sys_save[KEY_DIR_10] is nonzero.
			if ( ( app.btlemyTime == 0 ) || ( app.btl_act_que_tbl[0] < app.btl_ply_max ) || ( app.btl_chr_hp[idx] > 0 ) || ( idx < app.btl_ply_max ) || ( app.btl_auto_flg ) || ( app.sys_save[KEY_DIR_10] == 0 ) )
			 {
				x = app.btl_chr_down_x[idx];
				// y is raised by half the character height (>>1), so a height of 40 puts the point
				// 20 above btl_chr_down_y.
				y = app.btl_chr_down_y[idx] - ( app.btl_chr_height[idx] >> 1 );
				switch( app.btl_effect )								
				 {
								case 	14:								
								if(app.btlaniTime==0)	{
									// The item effect resolves only when no effect entry is queued
									// or the queued entry's efe_no is -1.
									if( app.battle_efe_idx == -1 || shared_data.efe_buff_data_efe_no[app.battle_efe_idx] == -1 ) {
										app.attack_hit_flg					= true;
										// When btl_chr_def is -1, no item effect applies: a zero
										// popup is shown unless skill column 2 is 1, and the phase
										// ends.
										if( app.btl_chr_def[idx] == -1 )	{
											if( skill_data_tbl[app.skillIdxSta][2] != 1 ){					
												dam_draw_req( app, idx, 0, 0, 10, 0 );
											}	
											app.btl_pha			= KEY_DIR_20;			
										}	else	{
											if( app.btl_chr_hp[idx] > 0  )	{
												app.dam_draw_position	= 0;
												// A value of 0x40400000 combines 0x40000000 and
												// 0x400000. Items with either bit, and every item
												// when btl_damage_point is not -1, go to the else
												// branch below. The bit tests in this chain run in
												// order, and only the first matching bit takes
												// effect.
												if( app.btl_damage_point == -1 && ( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x40400000 ) == 0 ) {
													app.btl_pha			= KEY_DIR_20;
													// A matching SYS_KEY_BUTTON_OFF bit runs no code,
													// but it still stops every later test in the chain.
													if( ( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & SYS_KEY_BUTTON_OFF ) != 0 ) {
													 }
													 else	if( ( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x1000 ) != 0 ) {
														// Column 3 of the item effect row gives the amount.
														// The 0x1000, 0x2000, 0x4000 and 0x8000 branches
														// differ only in the fifth and eighth arguments they
														// pass to para_chg_dat_set.
														rnd_val				= item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
														para_chg_dat_set( app, idx, rnd_val, 0, 1, 5, 8, KEY_DIR_0, KEY_DIR_ANA_ALL, 1 );
													}
													 else	if( ( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x2000 ) != 0 ) {
														rnd_val				= item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
														para_chg_dat_set( app, idx, rnd_val, 0, 2, 5, 8, KEY_DIR_1, KEY_DIR_ANA_ALL, 1 );
													}
													 else	if( ( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x4000 ) != 0 ) {
														rnd_val				= item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
														para_chg_dat_set( app, idx, rnd_val, 0, 0, 5, 8, 11, KEY_DIR_ANA_ALL, 1 );
													}
													 else	if( ( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x8000 ) != 0 ) {
														rnd_val				= item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
														para_chg_dat_set( app, idx, rnd_val, 0, 3, 5, 8, 14, KEY_DIR_ANA_ALL, 1 );
													}
													 else	if( ( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x800000 ) != 0 ) {
														rnd_val				= item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
														para_all_up_set( app, idx, rnd_val, 0  );
													}
													 else	if( ( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x40000 ) != 0 ) {
														// 0x40000 sets character flag 0x4000. The 0x20000
														// branch below sets 0x2000 and clears flg2 bit
														// 0x4000.
														btl_chr_flg_set( app, idx, 0x4000 );
														stat_counter_set( app, idx, 14, 4, 6  );
														app.btl_pha			= KEY_DIR_20;
													}
													 else	if( ( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x20000 ) != 0 ) {
														btl_chr_flg_set( app, idx, 0x2000 );
														stat_counter_set( app, idx, 7, 4, 6  );
														app.btl_chr_flg2[idx]	&= ~0x4000;
														app.btl_pha			= KEY_DIR_20;
													}
													 else	if( ( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x10000 ) != 0 ) {
														// The bonus is capped at 100, so a sum of 105 is
														// stored as 100.
														app.rare_percentage_up+=KEY_DIR_13;
														if( app.rare_percentage_up >100) app.rare_percentage_up=100;
														btl_target_reset( app );
													}
													 else	if( ( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x80 ) != 0 ) {
														kyoutuu_stat_set( app, idx, 14, 0,item_effect_no_tbl[app.have_item_list[app.itemIdx]][3],0,1 );
													 }
													 else	if( ( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & SYS_KEY_BUTTON_ON ) != 0 ) {
														kyoutuu_stat_set( app, idx, 8, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3],0,1 );
													 }
													 else	if( ( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x800 ) != 0 ) {
														// Column 3 selects the bonus. 0 sets the SP flag, 1
														// sets the gold flag, and any other value sets the
														// EXP flag.
														if( item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 0 ) {
															app.btl_sp_up_flg	= true;
														}	else if( item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 1 ) {
															app.btl_gold_up_flg	= true;
														}	else	{
															app.btl_exp_up_flg	= true;
														}
														btl_target_reset( app );
													 }
													else	{
														// In the fallback, column 3 is passed to
														// btl_statu_reset as the status mask to clear.
														btl_statu_reset( app, idx, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] );
													}
													// After a non-damage item effect, the actor's flag
													// 0x10000000 is cleared. The revival path below
													// clears it too.
													app.btl_chr_flg[app.btl_act_que_tbl[0]]	&= ~0x10000000;
												}	else	{
													if( ( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x02 ) != 0 ) {
														if( ( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x01 ) != 0 ) {
															// When both 0x02 and 0x01 are set, two popups are
															// drawn. The first value comes from
															// item_heal_hmp_add_tbl[0], indexed by item_dat_tbl
															// column 2 minus 14, so a column value of 14 reads
															// entry 0. dam_draw_position is reset between the
															// two popups.
															dam_draw_req( app, idx, item_heal_hmp_add_tbl[0][item_dat_tbl[app.have_item_list[app.itemIdx]][2]-14], 0, 12-2, 0 );
															app.dam_draw_position	= 0;
															dam_draw_req( app, idx, app.btl_damage_point, 1, KEY_DIR_8, 4 );
														}	else	{
															dam_draw_req( app, idx, app.btl_damage_point, 1, KEY_DIR_8, 0 );
														}
													 }
													 else	if( ( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x40000000 ) != 0 ) {
														// 0x40000000 clears status masks 0x3e00 and 0x4100.
														// If flg2 bit 0x2000000 is set, it is also cleared
														// and the scale is requested back to
														// btl_chr_scale_kp[idx,0] times 100, so 1.2 becomes
														// 120.
														btl_statu_reset( app, idx, 0x3e00 );
														btl_statu_reset( app, idx, 0x4100 );
														if( ( app.btl_chr_flg2[idx] & 0x2000000 ) != 0 ) {
															app.btl_chr_flg2[idx]	&= ~0x2000000;
															btl_chr_scale_req_set( app, idx, (int)(app.btl_chr_scale_kp[idx, 0]*100), KEY_DIR_18, 5+5 );
														}
													 }
													 else	if( ( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & SYS_KEY_BUTTON_MOVE_END ) != 0 ) {
														if( skill_data_tbl[app.skillIdxSta][2] != 1 ){
															app.attack_hit_flg				= false;
															app.attack_hit_flg				= true;
															// When skill column 2 is 3, mode 0 damage is scaled
															// by column 7 as a percent, so 200 damage with a
															// value of 150 gives 300. Every other skill type
															// uses mode 1 with no scaling.
															if( skill_data_tbl[app.skillIdxSta][2] == 3 ) {
																app.btl_damage_point			= btl_damage_get( app, app.btl_act_que_tbl[0], idx, 0 );
																app.btl_damage_point			= app.btl_damage_point * skill_data_tbl[app.skillIdxSta][7]/100;
															}
															 else	{
																app.btl_damage_point			= btl_damage_get( app, app.btl_act_que_tbl[0], idx, 1 );
															}
															// The damage is passed negated, and the value
															// returned by dam_draw_req replaces
															// btl_damage_point.
															app.btl_damage_point			=  dam_draw_req( app, idx, app.btl_damage_point*-1, KEY_DIR_8, 14, 0 );
															// Only when non_death_chk returns 0 does the negated
															// result add to dam_keep_tbl. over_kill_num counts
															// each time the running total reaches the target's
															// HP.
															if( non_death_chk( app, idx ) == 0 ) {
																app.dam_keep_tbl[idx]	+=	app.btl_damage_point*-1;
																if( app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx] ) app.over_kill_num[idx]++;
															}
															if( app.btl_damage_point != 0 ) {
																skl_combo_num_add( app, app.btl_act_que_tbl[0] );
															}
															app.dam_ani_time		= 4;
															if( app.btl_chr_def[idx] != -1 )	{
																// wait starts at 7 and grows by 7 after each status
																// request, so two requests land at 7 and 14.
																wait	= 7;
																// Statuses 9 and 13 from column 8 apply only when
																// the escape flag is set or the target is on the
																// player side. Column 8 values 5 and 7, and column 9
																// value 6, apply to either side and are negated.
																if( ( app.btl_esc_flg == true ) || ( idx < app.btl_ply_max ) )	{
																		if( skill_data_tbl[app.skillIdxSta][8] == 9 ) {
																			kyoutuu_stat_set( app, idx, 9, 0,skill_data_tbl[app.skillIdxSta][11],wait,0 );
																			wait+=7;
																		}
																		 else	if( skill_data_tbl[app.skillIdxSta][8] == 12+1 ) {
																			kyoutuu_stat_set( app, idx, 12+1, 0,skill_data_tbl[app.skillIdxSta][11],wait,0 );
																			wait+=7;
																		}
																}
																if( skill_data_tbl[app.skillIdxSta][8] == 5 ) {
																	kyoutuu_stat_set( app, idx, 5, skill_data_tbl[app.skillIdxSta][11]*-1, 0,wait,0 );
																	wait+=7;
																} else if( skill_data_tbl[app.skillIdxSta][8] == 7 ) {
																	kyoutuu_stat_set( app, idx, 7, skill_data_tbl[app.skillIdxSta][11]*-1, 0,wait,0 );
																	wait+=7;
																} 
																if( skill_data_tbl[app.skillIdxSta][9] == 6 ) {
																	kyoutuu_stat_set( app, idx, 6, skill_data_tbl[app.skillIdxSta][12]*-1, 0,wait,0 );
																}
															}	
															// kyoutuu_stat_set clears attack_hit_flg on entry,
															// so a zero popup appears here when the last status
															// request above did not set the flag again.
															if( app.attack_hit_flg == false )	dam_draw_req( app, idx, 0, 0, 10, 10 );
														}
													 }
													 else	if( ( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x400000 ) != 0 ) {
														// attack_hit_flg is cleared first so that a skipped
														// btl_status_set counts as a miss. Column 3 is the
														// status id and column 5 is the duration. Enemy
														// targets are affected only when the escape flag is
														// set or the status id is 9.
														app.attack_hit_flg	= false;
														rnd_val	= item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
														wait	= item_effect_no_tbl[app.have_item_list[app.itemIdx]][5];
														if( app.btl_chr_def[idx] != -1 ) {
															if( ( app.btl_esc_flg == true ) || ( idx < app.btl_ply_max ) || (rnd_val == 9) )	{
																btl_status_set( app, idx, rnd_val,wait );
															}
														}
														if( app.attack_hit_flg ) {
															// Each status id maps to its own counter slot: 11 to
															// 4, 10 to 2, 9 to 1 and 13 to 5.
															switch( rnd_val ) {
																case 	11 :
																stat_counter_set( app, idx, 4, 4, 6 );
																break;

																case 	10 :
																stat_counter_set( app, idx, 2, 4, 6 );
																break;

																case 	9 :
																stat_counter_set( app, idx, 1, 4, 6 );
																break;

																case 	12+1 :
																stat_counter_set( app, idx, 5, 4, 6 );
																break;										
															}
														}	else	{
															dam_draw_req( app, idx, 0, 0, 10, 0 );
															app.btl_pha			= KEY_DIR_20;
														}
													}
													 else	{
														dam_draw_req( app, idx, app.btl_damage_point, 0, KEY_DIR_8, 0 );
													}
													// Every branch in this damage group ends the phase,
													// including the ones that already set it.
													app.btl_pha			= KEY_DIR_20;
												}
											}	else	{
												// Only an item with the SYS_KEY_BUTTON_OFF bit acts
												// on a downed target. It revives with column 3 as
												// the amount and clears the message log, and any
												// other item only shows a zero popup.
												if( ( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & SYS_KEY_BUTTON_OFF ) != 0 ) {
													revival_set( app, idx, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] );
													app.btl_pha			= KEY_DIR_20;
													btl_msg_log_clear( app );
													app.btl_chr_flg[app.btl_act_que_tbl[0]]	&= ~0x10000000;
												}	else	{
													dam_draw_req( app, idx, 0, 0, 10, 0 );
													app.btl_pha			= KEY_DIR_20;
												}
											}
										}
									}
								}
								break;

								case 	13:
								case 	20:
								// By default the actor attacks idx. With other_flg bit 0x08, the
								// roles swap: Attack_Target hits the actor, and the case is left
								// at once unless that attacker is btl_counter_use_idx.
								aff_idx	= app.btl_act_que_tbl[0];
								tag		= idx;
								if( ( app.other_flg & 0x08 ) != 0 ) {
									aff_idx	= app.Attack_Target;
									tag		= app.btl_act_que_tbl[0];
									if( aff_idx != app.btl_counter_use_idx){
										break;
									}
								}
								// The SYS_KEY_BUTTON_OFF bit is cleared on every pass and set
								// again only when a critical is shown on this frame.
								app.other_flg			&= ~SYS_KEY_BUTTON_OFF;
								// On a hit frame, or at btlaniTime 6 for a monster attacker, a
								// critical triggers a vibration of 3. A player attacker's
								// atk_critical_flg is consumed at that point.
								if( ( app.atk_hit_draw_flg == true ) || ( app.atk_hit_draw_flg2 == true ) || ( ( aff_idx >= app.btl_ply_max ) && ( app.btlaniTime == 6 ) ) ) {
									if( ( ( app.other_flg & 256 ) != 0 ) || ( app.nor_atk_cri_flg[tag] == true )  )	{
										app.other_flg			|= SYS_KEY_BUTTON_OFF;
										vib_time_set( app, 3 );
										if( ( aff_idx < app.btl_ply_max ) && ( app.atk_critical_flg == true ) ) {
											app.atk_critical_flg	= false;
										}
									}
								}
								if( ( app.btlaniTime == 0 ) || ( app.atk_hit_draw_flg2 == true ) ) {
									// One hit is the default. Flag 16384 in flg3 takes the count
									// from btl_chr_nor_atk_plus. rate is the 33 percent chance
									// used by the instant-kill weapons below.
									atk_num	= 1;
									rate	= 33;
									if( ( app.btl_chr_flg3[aff_idx] & 16384 ) != 0 ) {
										atk_num	= app.btl_chr_nor_atk_plus[aff_idx];
									}
									for( int j = 0; j < atk_num; j++ ) {
										app.btl_damage_point	= btl_damage_get( app, aff_idx, tag, 0 );
										app.atk_dam_late		= 1;
										// A miss, or a target flag in mask 17301504 (0x1080000),
										// forces 0 damage. That mask includes 0x80000, which
										// jyogai_set sets on removed characters. A landed hit is
										// raised to at least 1.
										if( ( app.nor_atk_hit_flg[tag] == false ) || ( ( app.btl_chr_flg[tag] & 17301504 ) != 0 ) ) {
											app.btl_damage_point	= 0;
										}	else	{
											hit_flg					= true;
											if( app.btl_damage_point <= 0 ) app.btl_damage_point=1;
										}
								 		// Only damage above 1 goes through nor_atk_dam_chk_chk.
								 		// With other_flg bit 8 and a player attacker that passes
								 		// ace_soubi_chk 210, the damage is tripled (d + 2d), so 40
								 		// becomes 120.
								 		if( app.btl_damage_point > 1)	{
											app.btl_damage_point	= nor_atk_dam_chk_chk( app, aff_idx, tag, app.btl_damage_point );
											if( ( ( app.other_flg & 8 ) != 0 ) && ( aff_idx < app.btl_ply_max ) && ( ace_soubi_chk( app, aff_idx, 210 ) != 0 ) ) {
												app.btl_damage_point	= app.btl_damage_point + app.btl_damage_point*2;
											}
											if( ( app.nor_atk_hit_flg[tag] == false ) || ( ( app.btl_chr_flg[tag] & 17301504 ) != 0 ) ) {
												app.btl_damage_point	= damage_counter_stop( app, app.btl_damage_point, 0 );
											}
										}
								 		// Colour 2 is normal and colour 6 marks a critical or
								 		// linked hit, which also adds 8 to real.
								 		col	= 2;
								 		if( ( ( ( app.other_flg & 256 ) != 0 ) || ( app.renkei_atk_clr_flg[aff_idx] == true ) || ( app.nor_atk_cri_flg[tag] == true ) ) ) {
								 			col	= 6;
								 			real	+=8;
								 		}
												
										// With weapon 104 or 125, a rate percent roll can kill the
										// target outright. rate is then set to 0 so later hits
										// cannot trigger it again. The goto skips the popup, the
										// dam_keep_tbl bookkeeping and the follow-up hit.
										if( ( chr_wep_chk( app, aff_idx, 104 ) != 0 ) || ( chr_wep_chk( app, aff_idx, 125 ) != 0 ) ) {
											if( (srnd(app) % 100) < rate ) {
												if( ( app.btl_esc_flg == true ) || ( tag < app.btl_ply_max ) ) {
													if( app.btl_chr_def[tag] != -1 )	{
														btl_death_set( app, tag, 0 );
														if( chr_wep_chk( app, aff_idx, 104 ) != 0 ) {
															item_kouka_msg_set( app, 104, 0 );	
														}	else	{
															item_kouka_msg_set( app, 125, 0 );	
														}
														rate	= 0;
												 		goto	ITEM_OUT;
													}
												}
											}
										}
												
										app.btl_damage_point	= dam_draw_req_sub( app, tag, app.btl_damage_point, real, col );
										real	+=5;
												
										// The drawn result is negated. all_damage_point keeps it
										// for the weapon effects after ITEM_OUT.
										app.btl_damage_point	= app.btl_damage_point*-1;
										app.all_damage_point	= app.btl_damage_point;
								 		if( app.btl_damage_point !=0 )	{
								 			app.dam_keep_tbl[tag]		+= app.btl_damage_point;
											if( app.btl_chr_hp[tag] <= app.dam_keep_tbl[tag] ) app.over_kill_num[tag] +=1;
								 			skl_combo_num_add( app, aff_idx );
								 		}
								 		snd						= app.btl_damage_point;													
								 		// fa_tuika_dam_flg is set by drain_dam_set for skill 55
								 		// and is consumed once here. It adds a mode 1 hit after
								 		// clearing other_flg bit 0x100 and the attacker's renkei
								 		// flag.
								 		if( app.fa_tuika_dam_flg == true )	{
								 			app.fa_tuika_dam_flg			= false;
								 			if( app.btl_damage_point !=0 )	{
										 		app.other_flg			&= ~0x100;
								 				app.renkei_atk_clr_flg[aff_idx]		= false;
								 				app.btl_damage_point				= btl_damage_get( app, aff_idx, tag, 1 );
												
												app.dam_draw_position++;
												// dam_draw_position cycles through 0 to 6 and wraps
												// back to 0 on reaching 7.
												if( app.dam_draw_position >= 7)	app.dam_draw_position=0;
								 				if( app.skillIdxSta == KEY_DIR_14 ) {
								 					real	+=100;
								 				} else if( app.skillIdxSta == KEY_DIR_6 ) {
								 					real	+=70;
								 				} else if( app.skillIdxSta == KEY_DIR_18 ) {
								 					real	+=55;
								 				} 
								 				dam_draw_req_sub( app, tag, app.btl_damage_point, real, 0 );
								 				if( app.btl_damage_point !=0 )	{
								 					app.dam_keep_tbl[tag]		+= app.btl_damage_point;
													if( app.btl_chr_hp[tag] <= app.dam_keep_tbl[tag] ) app.over_kill_num[tag] +=1;
								 					if( ( app.btl_damage_point != 0 ) && ( app.btl_chr_def[tag] != -1 ) && skill_data_tbl[app.skillIdxSta][8] == 5 ) {
								 						kyoutuu_stat_set( app, tag, 5, skill_data_tbl[app.skillIdxSta][11]*-1, 0,real+5,1 );
								 						real+=5;
								 					}
								 					skl_combo_num_add( app, aff_idx );
													// For a target with flg2 bit 0x400, shadows are
													// turned on for all renderers under cobj_data_obj[8
													// + tag - btl_ply_max], so the first monster uses
													// slot 8. unchecked is needed because 0x80000000
													// does not fit in int.
													if( ( app.btl_chr_flg2[tag] & 0x400 ) !=0 ) {
														Renderer	[]	renders	= GSYS.cobj_data_obj[8+tag-app.btl_ply_max].GetComponentsInChildren<Renderer>();
														foreach( Renderer renderer in renders ) {
															renderer.castShadows = true;
															renderer.receiveShadows = true;
														}
														app.btl_chr_flg2[tag]	|= unchecked((int)0x80000000);
														stat_counter_set( app, tag, 15, 3, 3 );
													}
								 				}
								 				app.attack_hit_flg			= true;
								 			}
								 		}
								 		app.btl_damage_point		= snd;
										app.dam_draw_position++;
										if( app.dam_draw_position >= 7)	app.dam_draw_position=0;
												
																	ITEM_OUT:;
										// On-hit weapon effects apply only when btl_com_dat is 1
										// and the hit did damage. Weapons 54 and 65 lower a
										// parameter by 25, with -50 as the eighth argument, or -25
										// for a monster target without the escape flag. Weapons 72
										// and 94 try status 9, 77 tries status 13 and 97 tries
										// status 11, each with rnd 33.
										if( app.btl_com_dat == 1 )	{
								 			if( ( app.btl_damage_point != 0 )  && ( app.btl_chr_def[tag] != -1 ) )	{
												if( ( chr_wep_chk( app, aff_idx, 54 ) != 0 ) ||
														( chr_wep_chk( app, aff_idx, 65 ) != 0 ) ) {
													wait		= -50;
													if( ( app.btl_esc_flg == false ) && ( tag >= app.btl_ply_max ) ) {
														wait		= -25;
													}
													para_chg_dat_set( app, tag, -25, real+1, 4,5,8,15, wait, 1 );
													real+=5;
												}
												 else	if( ( chr_wep_chk( app, aff_idx, 72 ) != 0 ) ||
													( chr_wep_chk( app, aff_idx, 94 ) != 0 ) ) {
													kyoutuu_stat_set( app, tag, 9, 0, 33,0,0 );
												}
												else if( chr_wep_chk( app, aff_idx, 77 ) != 0 )	{
													kyoutuu_stat_set( app, tag, 12+1, 0, 33,0,0 );
												}
												else if( chr_wep_chk( app, aff_idx, 97 ) != 0 )	{
													kyoutuu_stat_set( app, tag, 11, 0, 33,0,0 );
												}
								 			}
								 			// Weapon 101 draws 1/20 of all_damage_point on the
								 			// attacker with third argument 1. Weapon 84 draws 15
								 			// percent and weapon 114 draws 1/10, each at least 1.
								 			// For 250 damage these give 12, 37 and 25.
								 			if( app.all_damage_point != 0 )	{
												if( chr_wep_chk( app, aff_idx, 101 ) != 0 )	{
													rnd_val		= app.all_damage_point/20;
													if( rnd_val <= 0 ) rnd_val	= 1;
													if( app.btlaniTime == 0 ) real+=12+2;
													dam_draw_req( app, aff_idx, rnd_val, 1, 12+2, real+1 );
												}
													else	if( chr_wep_chk( app, aff_idx, 84 ) != 0 )	{
													rnd_val		= (app.all_damage_point*15)/100;
													if( rnd_val <= 0 ) rnd_val	= 1;
													if( app.btlaniTime == 0 ) real+=12+2;
													dam_draw_req( app, aff_idx, rnd_val, 0, 12+2, real+1 );
												}
													else	if( chr_wep_chk( app, aff_idx, 114 ) != 0 )	{
													rnd_val		= app.all_damage_point/10;
													if( rnd_val <= 0 ) rnd_val	= 1;
													if( app.btlaniTime == 0 ) real+=12+2;
													dam_draw_req( app, aff_idx, rnd_val, 0, 12+2, real+1 );
												}
												else	if( (srnd(app) % 100) < rate ) {
												}
								 			}
								 		}
								 		// Between hits, the hit roll is made again for the next
								 		// hit. After the last hit there is no roll.
								 		if( j+1 < atk_num )	{
											atk_hit_chk( app, aff_idx, tag, 1 );
											app.nor_atk_hit_flg[tag]	= app.attack_hit_flg;
										}
									}
									// A surviving target that was hit either gets a random
									// ailment, when the attacker has flg2 bit 0x8000000, or clears
									// attack_hit_flg for a player attacker.
									if( app.btl_chr_hp[tag] > 0  )	{
										if( ( hit_flg == true ) && ( app.btl_chr_def[tag] != -1 ) ) {
											if( ( app.btl_chr_flg2[aff_idx] & 0x8000000 ) !=0 ) {
												rand_ijyou_set( app, tag );
											}	else	if( aff_idx < app.btl_ply_max ) {
												app.attack_hit_flg		= false;
											}
										}
										app.dam_draw_position	= 0;
									}
									// While the animation is still running, the hit is rolled
									// again for the next frame. On the final frame, flg2 bit
									// 0x80000 on the attacker triggers renkei_dam_set instead.
									if( app.btlaniTime != 0 ) {
										app.dam_draw_position	= 1;
										atk_hit_chk( app, aff_idx, tag, 1 );
										app.nor_atk_hit_flg[tag]	= app.attack_hit_flg;
									}	else	if( ( app.btl_chr_flg2[aff_idx] & 0x80000 ) !=0 && app.btlaniTime == 0 ) {
										renkei_dam_set( app, tag );
									}
									app.Attack_Target		= (short)tag;
									// A monster target is stored in selUse as an index relative to
									// btl_ply_max, so with 4 players, tag 6 becomes 2.
									if( tag >= app.btl_ply_max ) app.selUse	= tag - app.btl_ply_max;
								}
								// Effect 13 plays its hit sound only for single-hit attackers.
								// Under the other effects, a missed target gets flag 0x20000000,
								// which is cleared on the final frame.
								if( app.btl_effect == 12+1 ) {
									if( hit_flg == true ) {
										if( ( app.atk_hit_draw_flg == true ) || ( app.atk_hit_draw_flg2 == true ) || ( app.btlaniTime == 0 ) ) {
											if( ( app.btl_chr_flg3[aff_idx] & 16384 ) == 0 ) {
												snd_req_sub( app, KEY_DIR_6, 1 );
											}
										}
									}
								} else	if( app.nor_atk_hit_flg[tag] == false ) {
									app.btl_chr_flg[tag]	|= 0x20000000;
								}
								// On the final frame, the effects other than 13 play the hit or
								// miss sound, and a hit sets dam_ani_time to 4. The phase then
								// ends.
								if( app.btlaniTime == 0 ) {
									app.btl_chr_flg[tag]	&= ~0x20000000;
									if( app.btl_effect != 12+1 ) {
										if( app.nor_atk_hit_flg[tag] == true ) {
											snd_req_sub( app, KEY_DIR_5, 1 );
											app.dam_ani_time		= 4;
										}	else	{
											snd_req_sub( app, KEY_DIR_9, 1 );
										}
									}
								 			app.btl_pha			= KEY_DIR_20;
								}
								break;
						}
			}
			return	;
		}
		/// <summary>
		/// Removes idx from the fight. HP is set to 0, idx leaves the action queue and the death
		/// counts rise. A monster also lowers btl_mst_max and the forward or back row count, chosen
		/// by btl_chr_pos 0. The flags are masked down, and 0x80000 is set so that normal attacks
		/// on idx always deal 0. The message log wording depends on whether the actor is on the
		/// player side.
		/// </summary>
		void jyogai_set( GameLib app, int idx )	{
		 
			app.btl_chr_hp[idx]	= 0;
			btl_que_chr_del( app, idx );
			app.btl_chr_death++;																
			if( idx < app.btl_ply_max )	{																
				app.btl_ply_death++;																
			}	else	{																
				app.btl_mst_max--;																
				if( app.btl_chr_pos[idx] == 0 ) {																
					app.forward_cnt--;																
				}	else	{																
					app.back_cnt--;																
				}																
			}																
			app.btl_chr_flg[idx]	&= 0x7BA7000;						
			app.btl_chr_flg[idx]	&= ~( 0x40000000 | 0x2000000 | 0x400000 | 0x4000 | 0x2000 );						
			app.btl_chr_flg2[idx]	&= ~( 0x4000 + 0x100 + 0x800 + 0x100000 );
			app.btl_chr_flg[idx]	|= 0x80000;						
			app.bcombo_ply_flg	= false;
			if( app.btl_act_que_tbl[0] < app.btl_ply_max )	{
				if( japan ) {
					btl_msg_log_set2( app, "弾き飛ばした！", 32-2 );
				}	else	{
					btl_msg_log_set2( app, "You knocked it down!", 32-2 );
				}
			}	else	{
				if( japan ) {
					btl_msg_log_set2( app, "弾き飛ばされた！", 32-2 );
				}	else	{
					btl_msg_log_set2( app, "You were knocked down!", 32-2 );
				}
			}
		}
		/// <summary>
		/// Mode 0 or 3 draws btl_damage_point on the actor, and only mode 0 keeps the returned
		/// value. Skill 55 under mode 0 or 1 arms the three follow-up flags that btl_efe_draw
		/// reads. Skill 51 under mode 0 or 2 draws a second popup on the actor at wait + 5.
		/// </summary>
		void drain_dam_set( GameLib app, int wait, int mode )	{
		
			int		j;
			
			if( mode == 0 || mode == 3 ) {
				j = dam_draw_req_sub( app, app.btl_act_que_tbl[0], app.btl_damage_point, wait, 0 );
				if( mode == 0 ) app.btl_damage_point	= j;
			}
			if( ( app.skillIdxSta == 55 ) && ( mode == 0 || mode == 1 ) ) {
				app.fa_tuika_dam_flg	= true;
				app.fa_tuika_dam_que_flg	= true;
				app.fa_tuika_dam_skl_flg	= true;
			}
			else	if( app.skillIdxSta == 51 && ( mode == 0 || mode == 2 ) ) {
				dam_draw_req( app, app.btl_act_que_tbl[0], app.btl_damage_point, 1, 16, wait + 5 );
			}
			return	 ;
		}
		/// <summary>
		/// Returns the acting character. During a combo led by a player actor, bcombo_num_idx 2 and
		/// 3 instead take column 0 and column 1 of that actor's yell_link_chr_idx row, and any
		/// other index keeps the actor.
		/// </summary>
		int btl_skl_act_cha_get( GameLib app )	{
			int	chara;
			chara	= app.btl_act_que_tbl[0];
			if( ( app.bcombo_ply_flg == true ) && ( app.btl_act_que_tbl[0] < app.btl_ply_max ) ) {
				if( app.bcombo_num_idx == 2 ) {
					chara	= (int)yell_link_chr_idx[app.btl_act_que_tbl[0]][0];
				}	else	if( app.bcombo_num_idx == 3 ) {
					chara	= (int)yell_link_chr_idx[app.btl_act_que_tbl[0]][1];
				}
			}
			return	chara;
		}
		/// <summary>
		/// attack_hit_flg is cleared on entry, so callers can read it afterwards to tell whether a
		/// status landed. Parameter ids 4, 5, 6 and 7 call para_chg_dat_set with aff_idx reused as
		/// -50, or -25 for a monster target without the escape flag. btl_com_dat 8 passes 5 instead
		/// of 8 as the seventh argument. Status ids run btl_status_set with rnd, and a nonzero
		/// miss_flg draws a zero popup at wait when the status misses.
		/// </summary>
		void kyoutuu_stat_set( GameLib app, int tag, int flg, int num, int rnd, int wait, int miss_flg )	{
			int aff_idx;
			app.attack_hit_flg		= false;
			if( flg == 0x04 ) {
				aff_idx		= -50;
				if( ( app.btl_esc_flg == false ) && ( tag >= app.btl_ply_max ) ) {
					aff_idx		= -25;
				}
				if( app.btl_com_dat == 8 ) {
					para_chg_dat_set( app, tag, num, wait, 0x04,5,5,15, aff_idx, miss_flg );
				} else {
					para_chg_dat_set( app, tag, num, wait, 0x04,5,8,15, aff_idx, miss_flg );
				}
				app.ply_stat_draw_flg	= 1;
			}	else	if( flg == 0x07 ) {
				aff_idx		= -50;
				if( ( app.btl_esc_flg == false ) && ( tag >= app.btl_ply_max ) ) {
					aff_idx		= -25;
				}
				if( app.btl_com_dat == 8 ) {
					para_chg_dat_set( app, tag, num, wait, 0x07,5,5,18, aff_idx, miss_flg );
				} else {
					para_chg_dat_set( app, tag, num, wait, 0x07,5,8,18, aff_idx, miss_flg );
				}
				app.ply_stat_draw_flg	= 1;
			}	else	if( flg == 0x06 ) {
				aff_idx		= -50;
				if( ( app.btl_esc_flg == false ) && ( tag >= app.btl_ply_max ) ) {
					aff_idx		= -25;
				}
				if( app.btl_com_dat == 8 ) {
					para_chg_dat_set( app, tag, num, wait, 0x06,5,5,17, aff_idx, miss_flg );
				} else {
					para_chg_dat_set( app, tag, num, wait, 0x06,5,8,17, aff_idx, miss_flg );
				}
				app.ply_stat_draw_flg	= 1;
			}	else	if( flg == 0x05 ) {
				aff_idx		= -50;
				if( ( app.btl_esc_flg == false ) && ( tag >= app.btl_ply_max ) ) {
					aff_idx		= -25;
				}
				if( app.btl_com_dat == 8 ) {
					para_chg_dat_set( app, tag, num, wait, 0x05,5,5,16, aff_idx, miss_flg );
				} else {
					para_chg_dat_set( app, tag, num, wait, 0x05,5,8,16, aff_idx, miss_flg );
				}
				app.ply_stat_draw_flg	= 1;
			}	else	if( flg == 11 ) {
				btl_status_set( app, tag, flg,rnd );
				if( app.attack_hit_flg ) {
					app.btl_chr_flg[tag]	|= 0x40000;
					stat_counter_set( app, tag, 4, 5, 8  );
				}	else	if( miss_flg != 0 ) {
					dam_draw_req( app, tag, 0, 0, 12+2, wait );
				}
			}	else	if( flg == 12+1 ) {
				btl_status_set( app, tag, flg,rnd );
				if( app.attack_hit_flg ) {
					app.btl_chr_flg[tag]	|= 0x10000;
					stat_counter_set( app, tag, 5, 5, 8  );
				}	else	if( miss_flg != 0 ) {
					dam_draw_req( app, tag, 0, 0, 12+2, wait );
				}
			}	else	if( flg == 10 ) {
				btl_status_set( app, tag, flg,rnd );
				if( app.attack_hit_flg ) {
					if( app.btl_com_dat == 8 ) {
						stat_counter_set( app, tag, 2, 4, 4  );
					} else {
						stat_counter_set( app, tag, 2, 5, 8  );
					}
				}	else	if( miss_flg != 0 ) {
					dam_draw_req( app, tag, 0, 0, 12+2, wait );
				}
			}	else	if( flg == 9 ) {
				btl_status_set( app, tag, flg,rnd );
				if( app.attack_hit_flg ) {
					stat_counter_set( app, tag, 1, 5, 8  );
				}	else	if( miss_flg != 0 )	{
					dam_draw_req( app, tag, 0, 0, 12+2, wait );
				}
			}	else	if( flg == 14 ) {
				btl_status_set( app, tag, flg , rnd );
				if( app.attack_hit_flg ) {
					// Ids 14 and 8 act as opposites. If the target already has the opposing bit,
					// both bits 0x4000 and 0x100 are cleared and btl_chr_add_agl2 is reset to 0.
					// Otherwise btl_chr_add_agl2 becomes 15 for id 14 or -15 for id 8, and a
					// counter starts.
					if( ( app.btl_chr_stat[tag] & SYS_KEY_BUTTON_ON ) != 0 ) {
						app.btl_chr_stat[tag]	&= ~(0x4000+0x100);
						app.btl_chr_add_agl2[tag]	= 0;
					}	else	{
						app.btl_chr_add_agl2[tag]	= 15;
						if( app.btl_com_dat == 8 ) {
							stat_counter_set( app, tag, 0, 4, 4  );
						} else {
							stat_counter_set( app, tag, 0, 5, 5  );
						}
					}
				}	else	if( miss_flg != 0 )	{
					dam_draw_req( app, tag, 0, 0, 12+2, wait );
				}
			}	else	if( flg == 8 ) {
				btl_status_set( app, tag, flg , rnd );
				if( app.attack_hit_flg ) {
					if( ( app.btl_chr_stat[tag] & 0x4000 ) != 0 ) {
						app.btl_chr_stat[tag]	&= ~(0x4000+0x100);
						app.btl_chr_add_agl2[tag]	= 0;
					}	else	{
						app.btl_chr_add_agl2[tag]	= -15;
						if( app.btl_com_dat == 8 ) {
							stat_counter_set( app, tag, 3, 4, 4  );
						} else {
							stat_counter_set( app, tag, 3, 5, 5  );
						}
					}
				}	else	if( miss_flg != 0 )	{
					dam_draw_req( app, tag, 0, 0, 12+2, wait );
				}
			}
		}
}
