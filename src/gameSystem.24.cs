/*
 * Builds equipment and item lists from the owned-item counters, keeps the item cursor within the
 * list, counts held items, and works out skill hit counts from skill table rows. It also queues
 * delayed object animations and plays them, and restores character alpha, positions and the
 * default camera after skill effects. It also stages camera and actor moves when a skill or item
 * starts. Nearly every method reads or writes shared GameLib arrays such as scr_hensu, scr_flg and
 * the btl_* tables. btl_obj_animation_req2 only stores a request; btl_obj_animation_chk must be
 * called once per step to count it down and play it.
 */
using UnityEngine;
public partial class gameSystem : MonoBehaviour
{
	/// <summary>
	/// Rebuilds have_item_list for one equipment slot. If the character's slot value in scr_hensu
	/// is not -1, the marker 9999 goes first. Every item number below 264 follows if its held count
	/// is positive and its type bits overlap the slot's mask. With soubi_chr -1 the per-character
	/// test on column 3 is skipped; otherwise, for example, character 2 needs bit 1&lt;&lt;2 = 4
	/// set.
	/// </summary>
	void soubi_list_set(gameSystem.GameLib app, int soubi_chr, int mode)
	{
		int i;
		// mode picks an entry in soubi_type_tbl, and that entry picks the type bit mask compared
		// with column 0 of each item.
		int item_type = this.item_type_tbl[this.soubi_type_tbl[mode]];
		app.have_item_list_max = 0;
		if (app.scr_hensu[this.soubi_idx_tbl[mode] + soubi_chr] != -1)
		{
			app.have_item_list[app.have_item_list_max++] = 9999;
		}
		// Item counts for numbers below 264 are stored from scr_flg index 660 on, the same layout
		// get_have_item_num reads.
		for (i = 0; i < 264; i++)
		{
			if (app.scr_flg[660 + i] > 0 && (this.item_dat_tbl[i][0] & item_type) != 0)
			{
				if (soubi_chr == -1 || (this.item_dat_tbl[i][3] & (1 << soubi_chr)) != 0)
				{
					app.have_item_list[app.have_item_list_max++] = (short)i;
				}
			}
		}
	}
	/// <summary>
	/// Like soubi_list_set, but 9999 is always first and the character bit test always applies. For
	/// modes 0 and 1, when the slot holds an item (value 0 or more), only items whose column 1
	/// equals that item's column 1 are listed. With mode above 1 or an empty slot, every owned item
	/// that matches is listed.
	/// </summary>
	void soubi_list_set_sub(gameSystem.GameLib app, int soubi_chr, int mode)
	{
		int i;
		int item_type = this.item_type_tbl[this.soubi_type_tbl[mode]];
		app.have_item_list_max = 0;
		app.have_item_list[app.have_item_list_max++] = 9999;
		for (i = 0; i < 264; i++)
		{
			if (app.scr_flg[660 + i] > 0 && (this.item_dat_tbl[i][0] & item_type) != 0 && (this.item_dat_tbl[i][3] & (1 << soubi_chr)) != 0)
			{
				if (mode > 1 || app.scr_hensu[this.soubi_idx_tbl[mode] + soubi_chr] < 0 || this.item_dat_tbl[i][1] == this.item_dat_tbl[app.scr_hensu[this.soubi_idx_tbl[mode] + soubi_chr]][1])
				{
					app.have_item_list[app.have_item_list_max++] = (short)i;
				}
			}
		}
	}
	/// <summary>
	/// skl_no is not read; the result is -1 on every call.
	/// </summary>
	int get_mag_zoku(gameSystem.GameLib app, int skl_no)
	{
		int attack_zoku;
		attack_zoku = -1;
		return attack_zoku;
	}
	/// <summary>
	/// Returns a hit count for skill skl_no. Column 8 of the skill row chooses the rule and column
	/// 11 is its parameter, or the default count when no rule matches. In the 172, 188 and 164
	/// rules, hp and sp are read as decimal digits.
	/// </summary>
	int skl_atk_num_get(gameSystem.GameLib app, int skl_no, int hp, int sp)
	{
		int dba_num;
		int i;
		int emy_num;
		// During a combo, hp is replaced by the scr_hensu value at 394 plus the party slot of a
		// linked character. Combo index 2 uses the first linked character and index 3 uses the
		// second.
		if (app.bcombo_ply_flg)
		{
			if (app.bcombo_num_idx == 2)
			{
				hp = app.scr_hensu[394 + app.scr_hensu[269 + this.yell_link_chr_idx[app.btl_act_que_tbl[0]][0]]];
			}
			else if (app.bcombo_num_idx == 3)
			{
				hp = app.scr_hensu[394 + app.scr_hensu[269 + this.yell_link_chr_idx[app.btl_act_que_tbl[0]][1]]];
			}
		}
		dba_num = this.skill_data_tbl[skl_no][11];
		if (this.skill_data_tbl[skl_no][8] == KEY_ALL_WORK_IDX)
		{
			// Adds srnd(app) modulo (column KEY_DIR_1 + 1). With that column at 3 and a
			// non-negative random value, this adds 0 to 3.
			dba_num += srnd(app) % (this.skill_data_tbl[skl_no][KEY_DIR_1] + 1);
		}
		else if (this.skill_data_tbl[skl_no][8] == 172)
		{
			// Digit rules with hp 347: parameter 0 gives 7, 1 gives 4/2+1 = 3, 2 gives 4, 6 gives
			// (4+7)/2 = 5, and any other gives 4+7 = 11. Parameter 5 gives the difference between
			// the tens digits of hp and sp.
			if (this.skill_data_tbl[skl_no][11] == 0)
			{
				dba_num = (int)(hp % 10);
			}
			else if (this.skill_data_tbl[skl_no][11] == 1)
			{
				dba_num = (int)(hp % 100 / 10 / 2 + 1);
			}
			else if (this.skill_data_tbl[skl_no][11] == 2)
			{
				dba_num = (int)(hp % 100 / 10);
			}
			else if (this.skill_data_tbl[skl_no][11] == 5)
			{
				dba_num = (int)abs(app, hp % 100 / 10 - sp % 100 / 10);
			}
			else if (this.skill_data_tbl[skl_no][11] == 6)
			{
				dba_num = (int)(hp % 100 / 10 + hp % 10) / 2;
			}
			else
			{
				dba_num = (int)(hp % 100 / 10 + hp % 10);
			}
			// In this rule, a count of zero or below is raised to 1.
			if (dba_num <= 0)
			{
				dba_num = 1;
			}
		}
		else if (this.skill_data_tbl[skl_no][8] == 188)
		{
			// Starts from the tens digit of sp. Parameters 0 and 5 add the SP tens digit of each
			// living character on the actor's side, other than the actor.
			emy_num = sp % 100 / 10;
			if (this.skill_data_tbl[skl_no][11] == 0 || this.skill_data_tbl[skl_no][11] == 5)
			{
				// The player range is scanned when the actor index is below btl_ply_max or a combo
				// is running; otherwise the enemy range is scanned.
				if (app.btl_act_que_tbl[0] < app.btl_ply_max || (app.bcombo_ply_flg))
				{
					for (i = 0; i < app.btl_ply_max; i++)
					{
						if (i != app.btl_act_que_tbl[0] && app.btl_chr_hp[i] > 0)
						{
							emy_num += (int)(app.btl_chr_sp[i] % 100 / 10);
						}
					}
				}
				else
				{
					for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
					{
						if (i != app.btl_act_que_tbl[0] && app.btl_chr_hp[i] > 0)
						{
							emy_num += (int)(app.btl_chr_sp[i] % 100 / 10);
						}
					}
				}
				// Example: sp 35 and two living allies with SP 120 and 48 give 3+2+4 = 9.
				// Parameter 0 halves this to 4, and parameter 5 keeps 9.
				if (this.skill_data_tbl[skl_no][11] == 0)
				{
					dba_num = emy_num / 2;
				}
				else
				{
					dba_num = emy_num;
				}
			}
			else if (this.skill_data_tbl[skl_no][11] == 2)
			{
				// With sp 1234 this is 3 (tens) + 2 (hundreds) + 4 (units) = 9.
				dba_num = emy_num + (int)(sp % 1000 / 100) + sp % 10;
			}
			else if (this.skill_data_tbl[skl_no][11] == 3)
			{
				dba_num = (int)(sp % 10 + emy_num) / 2;
			}
			else if (this.skill_data_tbl[skl_no][11] == 4)
			{
				dba_num = (int)(sp % 10);
			}
			else
			{
				dba_num = emy_num;
			}
		}
		else if (this.skill_data_tbl[skl_no][8] == 163)
		{
			dba_num = app.fast_emy_num * this.skill_data_tbl[skl_no][11];
		}
		// This is a separate if, not part of the chain above, but column 8 holds one value, so it
		// overrides only for rule 164. The count is taken from the side picked by Attack_Target; a
		// combo always counts side 0.
		if (this.skill_data_tbl[skl_no][8] == 164)
		{
			if (app.Attack_Target >= app.btl_ply_max && !app.bcombo_ply_flg)
			{
				dba_num = living_chr_get(app, 1);
				if (app.btl_act_que_tbl[0] >= app.btl_ply_max) dba_num--;	//ommit enemies 
			}
			else
			{
				dba_num = living_chr_get(app, 0);
				if (app.btl_act_que_tbl[0] < app.btl_ply_max) dba_num--;	//ommit players	
			}
		}
		// Only an exact zero is raised here, so rules that reach this point never return zero
		// hits.
		if (dba_num == 0)
		{
			dba_num = 1;
		}
		return dba_num;
	}
	/// <summary>
	/// Fills use_zoku_tbl with the choices 0, 1 and 2. Any mode other than 0 gives all three. In
	/// mode 0, 0 and 1 are offered only if one of the character's three slots from index 872
	/// (stride 3 per character) is set, or an ace_soubi_chk for 202 or 205 is nonzero. 2 is always
	/// added last.
	/// </summary>
	void use_zoku_set(gameSystem.GameLib app, int chr, int mode)
	{
		int i;
		int[] equip_init = new int[] { 872, 873, 874 };
		app.use_zoku_max = 0;
		if (mode == 0)
		{
			for (i = 0; i < 3; i++)
			{
				if (app.scr_hensu[equip_init[i] + chr * 3] != -1)
				{
					app.use_zoku_tbl[app.use_zoku_max++] = 0;
					app.use_zoku_tbl[app.use_zoku_max++] = 1;
					break;
				}
			}
			if (ace_soubi_chk(app, get_party_idx(app, chr), 202) != 0 || ace_soubi_chk(app, get_party_idx(app, chr), 205) != 0)
			{
				// Resetting the count first keeps 0 and 1 from appearing twice when the slot loop
				// has already added them.
				app.use_zoku_max = 0;
				app.use_zoku_tbl[app.use_zoku_max++] = 0;
				app.use_zoku_tbl[app.use_zoku_max++] = 1;
			}
			app.use_zoku_tbl[app.use_zoku_max++] = 2;
		}
		else
		{
			app.use_zoku_tbl[app.use_zoku_max++] = 0;
			app.use_zoku_tbl[app.use_zoku_max++] = 1;
			app.use_zoku_tbl[app.use_zoku_max++] = 2;
		}
	}
	/// <summary>
	/// Rebuilds the item list and then pulls itemIdx and itemIdxSta back inside it. dsp rows of
	/// retu columns make a page of dsp*retu entries. selGrp must be 0 or 1, and it picks group 0 or
	/// 4.
	/// </summary>
	void item_reset(gameSystem.GameLib app, int dsp, int retu, int mode)
	{
		int item_num;
		int[] l_sel_grp = new int[] { 0, 4 };
		app.have_item_list_max = 0;
		item_list_make(app, l_sel_grp[app.selGrp]);
		if (mode == 0)
		{
			if (retu == 1)
			{
				item_num = app.have_item_list_max;
			}
			else
			{
				// Rounds the count up to whole rows: 7 items with retu 2 gives (7+1)/2*2 = 8.
				item_num = (int)(app.have_item_list_max + (retu - 1)) / retu * retu;
			}
			// The whole list fits on one page. Only the cursor moves, and only when it sits one
			// past the last entry.
			if (item_num < ((dsp * retu)))
			{
				if (app.itemIdx > 0 && app.itemIdx == app.have_item_list_max)
				{
					app.itemIdx--;
				}
			}
			else if (app.itemIdxSta + ((dsp * retu)) >= item_num)
			{
				// Scrolls back one row when the window reaches past the rounded end and the count
				// fills whole rows. Example: dsp 3, retu 2, 8 items, itemIdxSta 4: 4+6 = 10 is not
				// 8 and 8 % 2 is 0, so start and cursor both drop by 2.
				if (app.itemIdxSta + dsp * retu != item_num && ((app.have_item_list_max % retu) == 0))
				{
					app.itemIdxSta -= retu;
					app.itemIdx -= retu;
				}
				if (app.itemIdx > 0 && app.itemIdx >= app.have_item_list_max)
				{
					app.itemIdx--;
				}
			}
		}
		else
		{
			if (app.have_item_list_max <= ((dsp * retu)))
			{
				app.itemIdxSta = 0;
			}
			else if ((app.itemIdxSta + ((dsp * retu)) > app.have_item_list_max))
			{
				// Snaps the window to the start of the last page: 13 items with a page of 6 gives
				// 12. With 12 items the start would equal the count, so it steps back one page to
				// 6.
				app.itemIdxSta = (int)app.have_item_list_max / ((dsp * retu)) * ((dsp * retu));
				if ((app.itemIdxSta == app.have_item_list_max))
				{
					app.itemIdxSta -= ((dsp * retu));
					app.itemIdx--;
				}
			}
			// Clamps the cursor to the last entry; an empty list leaves it untouched.
			while (app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max)
			{
				app.itemIdx--;
			}
		}
	}
	/// <summary>
	/// Returns how many of item_no the party has; negative numbers give 0. Numbers 264 and up are
	/// counted from scr_flg index 600 on. When the item has type bit 1, 2, 4 or 256 and flg is 0,
	/// equipped copies are added as well.
	/// </summary>
	int get_have_item_num(gameSystem.GameLib app, short item_no, int flg)
	{
		int i;
		int item_num;
		int flg_adr;
		if (item_no < 0)
		{
			return 0;
		}
		if (item_no < 264)
		{
			item_num = app.scr_flg[660 + item_no];
		}
		else
		{
			item_num = app.scr_flg[600 + item_no - 264];
		}
		if ((this.item_dat_tbl[item_no][0] & 1) != 0 || (this.item_dat_tbl[item_no][0] & 2) != 0 || (this.item_dat_tbl[item_no][0] & 4) != 0 || (this.item_dat_tbl[item_no][0] & 256) != 0)
		{
			if (flg == 0)
			{
				// The slot table base depends on the type, checked in order 2, 4, 256, else the
				// default. An item with bits 1 and 2 therefore uses 522.
				flg_adr = 514;
				if ((this.item_dat_tbl[item_no][0] & 2) != 0)
				{
					flg_adr = (522);
				}
				else if ((this.item_dat_tbl[item_no][0] & 4) != 0)
				{
					flg_adr = (530);
				}
				else if ((this.item_dat_tbl[item_no][0] & 256) != 0)
				{
					flg_adr = (466);
				}
				// Walks up to six party entries from scr_hensu 269 and stops at the first negative
				// one. Each character whose slot holds item_no adds one.
				for (i = 0; i < 6; i++)
				{
					int soubi_chr = app.scr_hensu[269 + i];
					if (soubi_chr < 0)
					{
						break;
					}
					if (app.scr_hensu[flg_adr + soubi_chr] == item_no)
					{
						item_num++;
					}
					// Items using base 530 are also looked up in the 466 table, so one character
					// can add two.
					if (flg_adr == 530 && app.scr_hensu[466 + soubi_chr] == item_no)
					{
						item_num++;
					}
				}
			}
		}
		return item_num;
	}
	int get_skl_zoku(int skl_no)
	{
		// Integer division, so every skill number within one KEY_DIR_0-sized block after
		// KEY_DIR_ALL gives the same result.
		return((skl_no - KEY_DIR_ALL) / KEY_DIR_0);
	}

	/// <summary>
	/// Stores the request in the first free slot, marked by obj_idx -1, among KEY_DIR_MOVE slots.
	/// When every slot is taken, nothing is stored.
	/// </summary>
	void btl_obj_animation_req2(gameSystem.GameLib app, int obj_idx, string ani_name, float fade_time, int mode, int wait)
	{
		for (int i = 0; i < KEY_DIR_MOVE; i++)
		{
			if (app.btl_obj_ani_req[i].obj_idx == -1)
			{
				app.btl_obj_ani_req[i].obj_idx = obj_idx;
				app.btl_obj_ani_req[i].mode = mode;
				app.btl_obj_ani_req[i].wait = wait;
				app.btl_obj_ani_req[i].fade_time = fade_time;
				app.btl_obj_ani_req[i].ani_name = ani_name;
				break;
			}
		}
	}

	/// <summary>
	/// Called once per step. A slot with wait 0 is played and freed; otherwise its wait goes down
	/// by one. A request made with wait 2 therefore plays on the third call.
	/// </summary>
	void btl_obj_animation_chk(gameSystem.GameLib app)
	{
		for (int i = 0; i < KEY_DIR_MOVE; i++)
		{
			if (app.btl_obj_ani_req[i].obj_idx != -1)
			{
				if (app.btl_obj_ani_req[i].wait == 0)
				{
					btl_obj_animation_req(app.btl_obj_ani_req[i].obj_idx, app.btl_obj_ani_req[i].ani_name, app.btl_obj_ani_req[i].fade_time, app.btl_obj_ani_req[i].mode);
					app.btl_obj_ani_req[i].obj_idx = -1;
					app.btl_obj_ani_req[i].mode = 0;
					app.btl_obj_ani_req[i].wait = 0;
					app.btl_obj_ani_req[i].fade_time = 0;
					app.btl_obj_ani_req[i].ani_name = "";
				}
				else
				{
					app.btl_obj_ani_req[i].wait--;
				}
			}
		}
	}

	/// <summary>
	/// Modes: 0 plays the clip, 2 queues it, 3 blends it to weight 1 over fade_time, 4 rewinds it,
	/// and any other value cross-fades. The clip name is saved in cobj_ply_motion_name only when
	/// the object exists.
	/// </summary>
	void btl_obj_animation_req(int obj_idx, string ani_name, float fade_time, int mode)
	{
		if (GSYS.cobj_data_obj[obj_idx] != null)
		{
			if (mode == 0)
			{
				GSYS.cobj_data_obj[obj_idx].animation.Play(ani_name);
			}
			else if (mode == 2)
			{
				GSYS.cobj_data_obj[obj_idx].animation.PlayQueued(ani_name);
			}
			else if (mode == 3)
			{
				GSYS.cobj_data_obj[obj_idx].animation.Blend(ani_name, 1, fade_time);
			}
			else if (mode == 4)
			{
				GSYS.cobj_data_obj[obj_idx].animation.Rewind(ani_name);
			}
			else
			{
				GSYS.cobj_data_obj[obj_idx].animation.CrossFade(ani_name, fade_time);
			}
			GSYS.cobj_ply_motion_name[obj_idx] = ani_name;
		}
	}

	/// <summary>
	/// cobj_ani_type is updated when the request is queued, not when it plays. It changes only for
	/// clips whose wrap mode is Loop.
	/// </summary>
	void btl_animation_req2(gameSystem.GameLib app, int chr, int ani_idx, float fade_time, int mode, int wait)
	{
		btl_obj_animation_req2(app, chr, this.anime_name_tbl[ani_idx], fade_time, mode, wait);
		if (GSYS.cobj_data_obj[chr] != null && GSYS.cobj_data_obj[chr].animation[this.anime_name_tbl[ani_idx]].wrapMode == WrapMode.Loop)
		{
			this.cobj_ani_type[chr] = (byte)ani_idx;
		}
	}

	void btl_animation_req(int chr, int ani_idx, float fade_time, int mode)
	{
		btl_obj_animation_req(chr, this.anime_name_tbl[ani_idx], fade_time, mode);
		if (GSYS.cobj_data_obj[chr] != null && GSYS.cobj_data_obj[chr].animation[this.anime_name_tbl[ani_idx]].wrapMode == WrapMode.Loop)
		{
			this.cobj_ani_type[chr] = (byte)ani_idx;
		}
	}

	/// <summary>
	/// Enemy objects start at object index 8, so enemy chr 0 drives object 8.
	/// </summary>
	void btl_emy_animation_req(int chr, int ani_idx, float fade_time, int mode)
	{
		btl_obj_animation_req(8 + chr, this.emy_anime_name_tbl[ani_idx], fade_time, mode);
		if (GSYS.cobj_data_obj[8 + chr] != null && GSYS.cobj_data_obj[8 + chr].animation[this.emy_anime_name_tbl[ani_idx]].wrapMode == WrapMode.Loop)
		{
			this.cobj_ani_type[8 + chr] = (byte)ani_idx;
		}
	}

	/// <summary>
	/// Writes a position scaled by 100 and cut to int, so a z of 1.234 becomes 123. Players use
	/// their stored position, with half of btl_chr_pos added to z. Enemies use emy_pos_get for
	/// their area minus 4, plus their z offset.
	/// </summary>
	void efe_pos_set(gameSystem.GameLib app, int idx, int mode, int[] efe_pos)
	{
		if (idx < app.btl_ply_max)
		{
			efe_pos[0] = (int)(app.btl_chr_pos_dat[idx, 0] * 100.0f);
			efe_pos[1] = (int)(app.btl_chr_pos_dat[idx, 1] * 100.0f);
			efe_pos[2] = (int)((app.btl_chr_pos_dat[idx, 2] + app.btl_chr_pos[idx] * 0.5f) * 100.0f);
		}
		else
		{
			efe_pos[0] = (int)(emy_pos_get(app, idx, app.btl_chr_area[idx] - 4, 0) * 100.0f);
			efe_pos[1] = (int)(emy_pos_get(app, idx, app.btl_chr_area[idx] - 4, 1) * 100.0f);
			efe_pos[2] = (int)((emy_pos_get(app, idx, app.btl_chr_area[idx] - 4, 2) + app.btl_chr_pos_ofsz[idx]) * 100.0f);
		}
	}

	/// <summary>
	/// Puts the battle scene back after a skill effect. It sets alphas, resets player poses and
	/// enemy positions, undoes the attacker rotation from skl_item_act_set, and returns the camera
	/// to its default type. Mode 1 keeps current alphas and leaves the camera alone.
	/// </summary>
	void btl_cam_alpha_tra_reset(gameSystem.GameLib app, int mode)
	{
		int i;
		for (i = 0; i < app.btl_chr_max; i++)
		{
			// Characters with flag bits 0x01080000 set, and dead enemies, are set to alpha 0. The
			// others get 100, or keep their current alpha when mode is 1.
			if ((app.btl_chr_flg[i] & 0x01080000) == 0)
			{
				if ((app.btl_chr_hp[i] > 0) || i < app.btl_ply_max)
				{
					if (mode != 1)
					{
						btl_chr_alpha_req_set(app, i, 100, 1, 0);
					}
					else
					{
						btl_chr_alpha_req_set(app, i, app.btl_chr_alpha[i], 1, 0);
					}
					continue;
				}
			}
			btl_chr_alpha_req_set(app, i, 0, 1, 0);
		}
		for (i = 0; i < app.btl_ply_max; i++)
		{
			if (app.btl_chr_alpha[i] != 0)
			{
				btl_chr_pos_reset(app, i, 1, app.btl_chr_pos[i]*0.5f, app.btl_chr_scale[i, 0], app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);

				if (app.btl_efe_cam_roll_flg && i == app.btl_act_que_tbl[0])
				{
					btl_chr_rotate_req_set(app, i, new Vector3(app.btl_chr_pos_dat[i, 3], app.btl_chr_pos_dat[i, 4], app.btl_chr_pos_dat[i, 5]), 8, 0);
				}
			}
		}
		for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
		{
			if (app.btl_chr_hp[i] > 0)
			{
				// Dead enemies are placed 7 units higher on y than living ones. When the monster
				// table condition holds, object KEY_DIR_1 is moved to the same point.
				M_postTranslate2(8 + i - app.btl_ply_max, emy_pos_get(app, i, app.btl_chr_area[i] - 4, 0), emy_pos_get(app, i, app.btl_chr_area[i] - 4, 1), emy_pos_get(app, i, app.btl_chr_area[i] - 4, 2) + app.btl_chr_pos_ofsz[i]);
				if ((app.monster_dat_tbl[i - app.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON) != 0 && app.btl_emy_no[i - app.btl_ply_max] >= 999 && app.takara_op_end == false)
				{
					M_postTranslate2(KEY_DIR_1, emy_pos_get(app, i, app.btl_chr_area[i] - 4, 0), emy_pos_get(app, i, app.btl_chr_area[i] - 4, 1), emy_pos_get(app, i, app.btl_chr_area[i] - 4, 2) + app.btl_chr_pos_ofsz[i]);
				}

			}
			else
			{
				M_postTranslate2(8 + i - app.btl_ply_max, emy_pos_get(app, i, app.btl_chr_area[i] - 4, 0), emy_pos_get(app, i, app.btl_chr_area[i] - 4, 1) + 7.0f, emy_pos_get(app, i, app.btl_chr_area[i] - 4, 2) + app.btl_chr_pos_ofsz[i]);
				if ((app.monster_dat_tbl[i - app.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON) != 0 && app.btl_emy_no[i - app.btl_ply_max] >= 999 && app.takara_op_end == false)
				{
					M_postTranslate2(KEY_DIR_1, emy_pos_get(app, i, app.btl_chr_area[i] - 4, 0), emy_pos_get(app, i, app.btl_chr_area[i] - 4, 1) + 7.0f, emy_pos_get(app, i, app.btl_chr_area[i] - 4, 2) + app.btl_chr_pos_ofsz[i]);
				}
			}
			app.stat_icon_draw_time[i - app.btl_ply_max] = 0;
		}
		// Undoes the actor turn that skl_item_act_set asked for through atk_rot_req_flg, then
		// clears the flag so it is undone only once.
		if ((app.other_flg & KEY_DIR_4) == 0 && app.atk_rot_req_flg && app.btl_act_que_tbl[0] < app.btl_ply_max)
		{
			btl_chr_rotate_req_set(app, app.btl_act_que_tbl[0], new Vector3(app.btl_chr_pos_dat[app.btl_act_que_tbl[0], 3], app.btl_chr_pos_dat[app.btl_act_que_tbl[0], 4], app.btl_chr_pos_dat[app.btl_act_que_tbl[0], 5]), 5, 0);
			app.atk_rot_req_flg = false;
		}
		if (mode != 1)
		{
			// The old type must be read before btl_default_cam_type_get, because that call
			// overwrites now_def_cam_type.
			int type = app.now_def_cam_type;
			int btl_cam_type = btl_default_cam_type_get(app, 1);
			if (app.btl_efe_cam_roll_flg)
			{
				btl_chr_rotate_req_set(app, KEY_DIR_10, new Vector3(btl_cam_dat[btl_cam_type, 3], btl_cam_dat[btl_cam_type, 4], btl_cam_dat[btl_cam_type, 5]), 8, 0);
				app.btl_efe_cam_roll_flg = false;
				app.btl_gcam_type = btl_cam_type;
			}
			else if (mode == 2 && btl_cam_type != type)
			{
				// Mode 2 passes 1 and 8 to set_3d_camera when the default type changed; otherwise
				// 0 and 0 are passed.
				set_3d_camera(app, btl_cam_type, 1, 8, 0);
			}
			else
			{
				set_3d_camera(app, btl_cam_type, 0, 0, 0);
			}
		}
		if ((app.skl_effect_on))
		{
			app.ambient_light_chg_tim = 10;
		}
		app.skl_effect_on = false;
	}

	/// <summary>
	/// Stages a skill or item action, only outside auto battle and with sys_save[KEY_DIR_10] equal
	/// to 1. Mode 0 sets the camera, moves the actor out after wait and back after wait+KEY_DIR_18,
	/// then fades other characters after wait. Mode 1 moves the camera to its default. Mode 2 makes
	/// everyone visible again.
	/// </summary>
	void skl_item_act_set(gameSystem.GameLib app, int mode, byte top_target_flg, int skl_tag, int wait)
	{
		int btl_cam_type;
		float emy_rot_y_ofs;
		if (mode == 0)
		{
			if (app.btl_act_que_tbl[0] < app.btl_ply_max)
			{
				if (app.btl_auto_flg == false && app.sys_save[KEY_DIR_10] == 1)
				{
					set_3d_camera(app, 14, 0, 0, 0);
					btl_chr_trans_req_set(app, KEY_DIR_10, new Vector3(btl_cam_dat[6, 0], btl_cam_dat[6, 1], btl_cam_dat[6, 2]), btl_cam_dat[6, 6], 3, 1);
					btl_chr_rotate_req_set(app, KEY_DIR_10, new Vector3(btl_cam_dat[6, 3], btl_cam_dat[6, 4], btl_cam_dat[6, 5]), 3, 1);
					// The actor goes to row 0 of btl_chr_pos_dat_sub2 after wait, then back to its
					// home position KEY_DIR_18 steps later.
					btl_chr_trans_req_set(app, app.btl_act_que_tbl[0], new Vector3(btl_chr_pos_dat_sub2[0, 0], btl_chr_pos_dat_sub2[0, 1], btl_chr_pos_dat_sub2[0, 2]), this.field_of_view, 1, wait);
					btl_chr_trans_req_set(app, app.btl_act_que_tbl[0], new Vector3(app.btl_chr_pos_dat[app.btl_act_que_tbl[0], 0], app.btl_chr_pos_dat[app.btl_act_que_tbl[0], 1], app.btl_chr_pos_dat[app.btl_act_que_tbl[0], 2]+app.btl_chr_pos[app.btl_act_que_tbl[0]]*0.5f), this.field_of_view, 1, wait + KEY_DIR_18);

					// With this flag set, the two linked characters make the same out-and-back
					// move, using rows 5 and 6.
					if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & KEY_DIR_4) != 0)
					{
						btl_chr_trans_req_set(app, this.yell_link_chr_idx[app.btl_act_que_tbl[0]][0], new Vector3(btl_chr_pos_dat_sub2[5, 0], btl_chr_pos_dat_sub2[5, 1], btl_chr_pos_dat_sub2[5, 2]), this.field_of_view, 1, wait);
						btl_chr_trans_req_set(app, this.yell_link_chr_idx[app.btl_act_que_tbl[0]][1], new Vector3(btl_chr_pos_dat_sub2[6, 0], btl_chr_pos_dat_sub2[6, 1], btl_chr_pos_dat_sub2[6, 2]), this.field_of_view, 1, wait);

						btl_chr_trans_req_set(app, this.yell_link_chr_idx[app.btl_act_que_tbl[0]][0], new Vector3(app.btl_chr_pos_dat[this.yell_link_chr_idx[app.btl_act_que_tbl[0]][0], 0], app.btl_chr_pos_dat[this.yell_link_chr_idx[app.btl_act_que_tbl[0]][0], 1], app.btl_chr_pos_dat[this.yell_link_chr_idx[app.btl_act_que_tbl[0]][0], 2] + app.btl_chr_pos[this.yell_link_chr_idx[app.btl_act_que_tbl[0]][0]] * 0.5f), this.field_of_view, 1, wait + KEY_DIR_18);

						btl_chr_trans_req_set(app, this.yell_link_chr_idx[app.btl_act_que_tbl[0]][1], new Vector3(app.btl_chr_pos_dat[this.yell_link_chr_idx[app.btl_act_que_tbl[0]][1], 0], app.btl_chr_pos_dat[this.yell_link_chr_idx[app.btl_act_que_tbl[0]][1], 1], app.btl_chr_pos_dat[this.yell_link_chr_idx[app.btl_act_que_tbl[0]][1], 2] + app.btl_chr_pos[this.yell_link_chr_idx[app.btl_act_que_tbl[0]][1]] * 0.5f), this.field_of_view, 1, wait + KEY_DIR_18);
					}
					app.gcam_angle = 6;
					if (!app.btl_auto_flg && app.Attack_Target >= app.btl_ply_max && !app.big_emy_flg2 && !app.boss_cam_flg)
					{
						// Only these attack types turn the actor toward an enemy target. The flag
						// makes btl_cam_alpha_tra_reset turn the actor back later.
						if (skill_data_tbl[app.skillIdxSta][3] == (int)ATUEKINOU.AT_NORMAL 
							|| skill_data_tbl[app.skillIdxSta][3] == (int)ATUEKINOU.AT_DRAINHP 
							|| skill_data_tbl[app.skillIdxSta][3] == (int)ATUEKINOU.AT_DRAINSP 
							|| skill_data_tbl[app.skillIdxSta][3] == (int)ATUEKINOU.AT_CONFUSION)
						{							
							app.atk_rot_req_flg = true;
							emy_rot_y_ofs = btl_chr_tag_rot_dat[app.btl_act_que_tbl[0], app.btl_chr_area[app.Attack_Target] - 4];
							if (emy_rot_y_ofs != 0)
							{
								btl_chr_rotate_req_set(app, app.btl_act_que_tbl[0], new Vector3(app.btl_chr_pos_dat[app.btl_act_que_tbl[0], 3], app.btl_chr_pos_dat[app.btl_act_que_tbl[0], 4] + emy_rot_y_ofs, app.btl_chr_pos_dat[app.btl_act_que_tbl[0], 5]), 1, wait + KEY_DIR_18);
							}
						}
					}
				}
			}
			else
			{
				if (app.btl_auto_flg == false && app.sys_save[KEY_DIR_10] == 1)
				{
					if (app.big_emy_flg)
					{
						// The camera type for an enemy actor depends on the big-enemy flag, the
						// actor's size, flag 0x01000000 and scr_hensu[317].
						if (app.btl_chr_size[app.btl_act_que_tbl[0]] == 2 
							|| app.scr_hensu[317] == 98 
							|| app.scr_hensu[317] == 102)
						{
							set_3d_camera(app, KEY_DIR_4, 0, 0, 0);
						}
						else
						{
							set_3d_camera(app, KEY_DIR_18, 0, 0, 0);
						}
					}
					else if (app.btl_chr_size[app.btl_act_que_tbl[0]] == 4)
					{
						set_3d_camera(app, KEY_DIR_10, 0, 0, 0);
					}
					else if (app.btl_chr_size[app.btl_act_que_tbl[0]] == 2 && (app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 0x01000000) != 0)
					{
						set_3d_camera(app, KEY_DIR_17, 0, 0, 0);
					}
					else
					{
						set_3d_camera(app, 8, 0, 0, 0);
					}
					btl_chr_trans_req_set(app, app.btl_act_que_tbl[0], new Vector3(emy_pos_get(app, app.btl_act_que_tbl[0], 0, 0), emy_pos_get(app, app.btl_act_que_tbl[0], 0, 1), emy_pos_get(app, app.btl_act_que_tbl[0], 0, 2)), this.field_of_view, 1, wait);
					if (top_target_flg == 0)
					{
						// effect_set_flg is true only while the second move request is made.
						app.effect_set_flg = true;
						btl_chr_trans_req_set(app, app.btl_act_que_tbl[0], new Vector3(emy_pos_get(app, app.btl_act_que_tbl[0], app.btl_chr_area[app.btl_act_que_tbl[0]] - 4, 0), emy_pos_get(app, app.btl_act_que_tbl[0], app.btl_chr_area[app.btl_act_que_tbl[0]] - 4, 1), emy_pos_get(app, app.btl_act_que_tbl[0], app.btl_chr_area[app.btl_act_que_tbl[0]] - 4, 2)), this.field_of_view, 1, wait + KEY_DIR_18);
						app.effect_set_flg = false;
					}
				}
			}
			if (app.btl_auto_flg == false && app.sys_save[KEY_DIR_10] == 1)
			{
				for (int i = 0; i < app.btl_chr_max; i++)
				{
					// When the flag is set, the actor and its two linked characters stay visible;
					// in every other case only the actor stays visible.
					if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & KEY_DIR_4) != 0)  //先行
					{
						if (this.yell_link_chr_idx[app.btl_act_que_tbl[0]][0] != i && this.yell_link_chr_idx[app.btl_act_que_tbl[0]][1] != i && app.btl_act_que_tbl[0] != i)
						{
							btl_chr_alpha_req_set(app, i, 0, 1, wait);
						}
					}
					else if (i != app.btl_act_que_tbl[0])
					{
						btl_chr_alpha_req_set(app, i, 0, 1, wait);
					}
				}
			}
		}
		else if (mode == 1)
		{
			if (!app.btl_auto_flg && app.sys_save[KEY_DIR_10] == 1)
			{
				btl_cam_type = btl_default_cam_type_get(app, 1);
				emy_rot_y_ofs = 0;
				btl_chr_trans_req_set(app, KEY_DIR_10, new Vector3(btl_cam_dat[btl_cam_type, 0], btl_cam_dat[btl_cam_type, 1], btl_cam_dat[btl_cam_type, 2]), btl_cam_dat[btl_cam_type, 6], 1, wait + KEY_DIR_18);
				btl_chr_rotate_req_set(app, KEY_DIR_10, new Vector3(btl_cam_dat[btl_cam_type, 3], btl_cam_dat[btl_cam_type, 4] + emy_rot_y_ofs, btl_cam_dat[btl_cam_type, 5]), 1, wait + KEY_DIR_18);
			}
		}
		else if (mode == 2)
		{
			for (int i = 0; i < app.btl_chr_max; i++)
			{
				if ((app.btl_chr_flg[i] & 0x01080000) == 0)
				{
					// With wait 0, alpha and color are set at once, and the extra object
					// btl_ply_max+5 is tinted too. Otherwise a fade to 100 is requested.
					if (wait == 0)
					{
						if (i < app.btl_ply_max || non_jaaku_mon_chk(app, i) != 0 || app.btl_chr_hp[i] > 0)
						{
							app.btl_chr_alpha[i] = 100;
							g3d_col_set_chr(app, i, app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], 1.0f, 0);
							if (i >= app.btl_ply_max && (app.monster_dat_tbl[i - app.btl_ply_max][KEY_DIR_5] & SYS_KEY_BUTTON_ON) != 0 && app.btl_emy_no[i - app.btl_ply_max] >= 999 && app.takara_op_end == false)
							{
								g3d_col_set_chr(app, app.btl_ply_max + 5, app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], 1.0f, 0);
							}
						}
					}
					else
					{
						if (i < app.btl_ply_max || non_jaaku_mon_chk(app, i) != 0 || app.btl_chr_hp[i] > 0)
						{
							btl_chr_alpha_req_set(app, i, 100, 1, wait);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Players always get 1. Enemy sizes 2, 4 and 1 give 5, 2.5 and 2, and a big-enemy battle
	/// multiplies this further. The result is capped at 3.5: size 4 in a big battle gives 6.25,
	/// capped to 3.5, and size 2 always ends at 3.5.
	/// </summary>
	float btl_efe_size_get(gameSystem.GameLib app, int idx)
	{
		float scale;
		scale = 1;
		if (idx >= app.btl_ply_max)
		{
			if (app.btl_chr_size[idx] == 2)
			{
				scale = (5);
			}
			else if (app.btl_chr_size[idx] == 4)
			{
				scale = (2.5f);
			}
			else if (app.btl_chr_size[idx] == 1)
			{
				scale = (2);
			}
			if (app.big_emy_flg)
			{
				if (app.btl_chr_size[idx] == 1)
				{
					scale *= (2);
				}
				else if (app.btl_chr_size[idx] == 4)
				{
					scale *= (2.5f);
				}
				else if (app.btl_chr_size[idx] == 2)
				{
					scale *= (1.6f);
				}
				else
				{
					scale *= (3);
				}
			}
			if (scale > 3.5f)
			{
				scale = 3.5f;
			}
		}
		return (scale);

	}

	/// <summary>
	/// Picks the default camera type: the boss camera first, then 0 or KEY_DIR_15 when no big enemy
	/// is present, else KEY_DIR_0. back_cnt of 0 or less selects KEY_DIR_15.
	/// </summary>
	int btl_default_cam_type_get(gameSystem.GameLib app, int mode)
	{
		int t;
		if (app.boss_cam_flg)
		{
			t = KEY_DIR_14;
		}
		else if (app.big_emy_flg == false)
		{
			t = 0;
			if (app.back_cnt <= 0)
			{
				t = (KEY_DIR_15);
			}
		}
		else
		{
			t = (KEY_DIR_0);
		}
		// def_cam_pos and def_cam_rot are rebuilt only when the type changes and mode is nonzero.
		// now_def_cam_type is updated either way, so a mode 0 call that changes the type stops a
		// later mode 1 call from refreshing them.
		if (app.now_def_cam_type != t)
		{
			if (mode != 0)
			{
				this.def_cam_pos = new Vector3(this.btl_cam_dat[t, 0], this.btl_cam_dat[t, 1], this.btl_cam_dat[t, 2]);
				this.def_cam_rot = Quaternion.Euler(new Vector3(this.btl_cam_dat[t, 3], this.btl_cam_dat[t, 4], this.btl_cam_dat[t, 5]));
			}
		}
		app.now_def_cam_type = t;
		return (t);
	}
}
