/*
 * Sets up battle characters and runs the field's scripted movement and world map for the shared
 * game state object. btl_chr_make fills one character per call at index btl_chr_max. For enemies
 * it also takes a monster image slot from btl_chr_img_set, which records the slot in mst_img_tbl;
 * btl_chr_img_init frees those slots again. btl_chr_pos_set then gives each character a front (0)
 * or back (1) row. The move_chr_* methods share a 16-slot MoveChr table that view_scrl_ctrl uses
 * to drive camera waypoints. world_map_show draws the map and, in travel-selection mode, its touch
 * targets; set_map_pos stores the marker it shows.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
	//	*****************************	
	//	**       戦闘　　関連      **
	//	*****************************	
	private void btl_chr_make(GameLib app,int chr_flg, int hpmax, int hp, int spmax, int sp, int str, int str2, int def, int vit, int mnd, int mdef, int agl, int img, int ptn, int stat, int size, int area, int lv, int flg)
	{
		int set_area;
		// c is the next free character index; btl_chr_max is only advanced at the very end, so
		// every write below targets the same slot.
		int c = app.btl_chr_max;

		if (chr_flg == 0)
		{
			app.btl_ply_max++;
		}
		else
		{
			app.btl_emy_max++;
		}

		// Zero or negative agility, strength, vitality, mind and magic defence become 1; defence
		// is replaced only when exactly 0, so a negative def is kept.
		if (agl <= 0)
		{
			agl = 1;
		}
		if (str <= 0)
		{
			str = 1;
		}
		if (def == 0)
		{
			def = 1;
		}
		if (vit <= 0)
		{
			vit = 1;
		}
		if (mnd <= 0)
		{
			mnd = 1;
		}
		if (mdef <= 0)
		{
			mdef = 1;
		}

		app.btl_chr_ptn[c] = ptn;
		app.btl_chr_hp_max[c] = hpmax;
		app.btl_chr_hp[c] = hp;
		app.btl_chr_hp_write[c] = hp;
		app.btl_chr_sp_max[c] = spmax;
		app.btl_chr_sp[c] = sp;
		app.btl_chr_sp_write[c] = sp;
		app.btl_chr_str[c] = ((short)str);
		app.btl_chr_str2[c] = ((short)str2);
		app.btl_chr_def[c] = ((short)def);
		app.btl_chr_vit[c] = ((short)vit);
		app.btl_chr_mnd[c] = ((short)mnd);
		app.btl_chr_mdef[c] = ((short)mdef);
		app.btl_chr_agl[c] = ((short)agl);

		// The _keep arrays hold the starting values of these five stats, taken after the clamping
		// above.
		app.btl_chr_str_keep[c] = app.btl_chr_str[c];
		app.btl_chr_def_keep[c] = app.btl_chr_def[c];
		app.btl_chr_mnd_keep[c] = app.btl_chr_mnd[c];
		app.btl_chr_mdef_keep[c] = app.btl_chr_mdef[c];
		app.btl_chr_agl_keep[c] = app.btl_chr_agl[c];

		app.btl_chr_size[c] = ((short)size);
		app.btl_chr_area[c] = ((short)area);
		app.btl_chr_lv[c] = ((sbyte)lv);

		// stat and the flg2 bit below are written after btl_chr_clear(app, c).
		btl_chr_clear(app, c);

		app.btl_chr_stat[c] = ((short)stat);

		// Only players and allies whose stat has bit 32768 set get bit 4 in flg2.
		if ((chr_flg == 0) && ((app.btl_chr_stat[c] & 32768) != 0))
		{
			app.btl_chr_flg2[c] = app.btl_chr_flg2[c] | 4;
		}

		// img packs the image number in its low byte and the colour number in the next byte, e.g.
		// 0x0305 gives img_no 5 and col_no 3; a negative img stores img_no -1.
		app.btl_chr_img_no[c] = (short)((img >= 0) ? (img & 0xff) : -1);
		app.btl_chr_col_no[c] = (short)(img >> 8 & 0xff);

		if (img < 0)
		{
			app.btl_chr_img_idx[c] = (short)img;
		}
		else
		{
			// With ncall_flg set, no new image slot is taken; the image index of character
			// ncall_idx is copied.
			if (!app.ncall_flg)
			{
				app.btl_chr_img_idx[c] = btl_chr_img_set(app, img, 0, c);
			}
			else
			{
				app.btl_chr_img_idx[c] = app.btl_chr_img_idx[(int)app.ncall_idx];
			}

			// btl_chr_img_set returns 23 + slot, so ptn becomes 371 + slot, e.g. slot 2 gives
			// index 25 and pattern 373.
			app.btl_chr_ptn[c] = 371 + (app.btl_chr_img_idx[c] - 23);

			//	モンスターのロード
			if ((!app.ncall_flg) || ((int)skill_data_tbl[app.skillIdxSta][7] != 2))
			{

				// Object slots use c - btl_ply_max, the count of characters made after the
				// players; players must be made before enemies for this to be the enemy's ordinal.
				btl_mon_fbx_road(app, app.btl_chr_img_no[c], app.btl_chr_col_no[c], c - app.btl_ply_max, area - 4);
			}

			if (!app.shadow_use_flg)
			{
				GSYS.fbx_data_read(44 + (c - app.btl_ply_max), "cha/S");
				GSYS.obj_parent_set(8 + (c - app.btl_ply_max), 44 + (c - app.btl_ply_max), "shadow");
			}

			g3d_col_set_chr(app,c, app.btl_chr_col[c, 0], app.btl_chr_col[c, 1], app.btl_chr_col[c, 2], 1f, 0);

			if (GSYS.cobj_data_obj[8 + (c - app.btl_ply_max)] != null)
			{
				GSYS.cobj_data_obj[8 + (c - app.btl_ply_max)].GetComponent<Animation>().playAutomatically = false;
				GSYS.cobj_data_obj[8 + (c - app.btl_ply_max)].GetComponent<Animation>().Stop(anime_name_tbl[0]);
			}

			if (GSYS.cobj_data_obj[8 + (c - app.btl_ply_max)] != null)
			{
				for (int k = 0; k < 7; k++)
				{
					GSYS.cobj_data_obj[8 + (c - app.btl_ply_max)].GetComponent<Animation>()[emy_anime_name_tbl[k]].layer = emy_anime_layer_tbl[k];
				}
			}

			if (GSYS.cobj_data_obj[8 + (c - app.btl_ply_max)] != null)
			{
				GSYS.cobj_data_obj[8 + (c - app.btl_ply_max)].GetComponent<Animation>().Play(emy_anime_name_tbl[1]);
				GSYS.cobj_data_obj[8 + (c - app.btl_ply_max)].GetComponent<Animation>().Stop(emy_anime_name_tbl[5]);
			}

			if (GSYS.cobj_data_obj[8 + (c - app.btl_ply_max)] != null)
			{
				AnimationState state = GSYS.cobj_data_obj[8 + (c - app.btl_ply_max)].GetComponent<Animation>()["wait00"];

				// srnd % 20 / 100f starts the idle clip at 0.00 to 0.19 seconds, so monsters in
				// the same battle do not move in lockstep.
				state.time = srnd(app) % 20 / 100f;
			}
		}


		// set_area keeps the caller's area for the position-table lookup even when the stored area
		// is changed below.
		set_area = area;

		// An area of 10 or more is stored as area 4 with flg2 bit 67108864 set.
		if (area >= 10)
		{
			app.btl_chr_area[c] = 4;
			app.btl_chr_flg2[c] = app.btl_chr_flg2[c] | 67108864;
		}
		
		// Enemy size shifts set_area into other rows of btl_chr_cen_pos_tbl: size 1 and size 6 add
		// 10 (size 6 not when area is 10), sizes 2 and 4 add 37, size 7 adds 55. Example: size 2
		// at area 5 uses row 42, with a 225 by 300 box.
		if (chr_flg != 0)
		{
			app.btl_chr_width[c] = 70;
			app.btl_chr_height[c] = 150;
			app.btl_chr_pos_ofsz[c] = 0f;

			if (app.btl_chr_size[c] == 1)
			{
				app.btl_chr_width[c] = 150;
				set_area = set_area - 4 + 14;
			}
			else
			{
				if ((app.btl_chr_size[c] == 4) || (app.btl_chr_size[c] == 2))
				{
					set_area = set_area - 4 + 41;
				}

				if (app.btl_chr_size[c] == 2)
				{
					app.btl_chr_width[c] = 225;
					app.btl_chr_height[c] = 300;
				}
				else
				{
					if (app.btl_chr_size[c] == 6)
					{
						if (area != 10)
						{
							set_area = set_area - 4 + 14;
						}
					}
					else
					{
						if (app.btl_chr_size[c] == 7)
						{
							set_area = set_area - 4 + 59;
						}
					}
				}

			}
		}
		else
		{
			app.btl_chr_width[c] = 70;
			app.btl_chr_height[c] = 203;
			app.btl_chr_pos_ofsz[c] = 0f;
		}

		// down_y is the foot line, the centre plus half the height; for a player of height 203 it
		// is centre y + 101.
		if (chr_flg == 0)   // プレイヤー＆味方の場合
		{
			app.btl_chr_down_x[c] = btl_chr_cen_pos_tbl[set_area][0];
			app.btl_chr_down_y[c] = (short)(btl_chr_cen_pos_tbl[set_area][1] + (app.btl_chr_height[c] >> 1));

			app.btl_chr_cen_x[c] = btl_chr_cen_pos_tbl[set_area][0];
			app.btl_chr_cen_y[c] = btl_chr_cen_pos_tbl[set_area][1];
		}
		else // 敵の場合
		{
			app.btl_chr_down_x[c] = btl_chr_cen_pos_tbl[set_area][0];
			// Enemy half height is scaled by emy_draw_rate_get as a percent: height 150 at rate 80
			// gives 75 * 80 / 100 = 60 above and below the centre.
			app.btl_chr_down_y[c] = (short)(btl_chr_cen_pos_tbl[set_area][1] + (int)((app.btl_chr_height[c] >> 1) * this.emy_draw_rate_get(app, c) / 100));
			app.btl_chr_top_y[c] = (short)(btl_chr_cen_pos_tbl[set_area][1] - (int)((app.btl_chr_height[c] >> 1) * this.emy_draw_rate_get(app, c) / 100));

			app.btl_chr_cen_x[c] = btl_chr_cen_pos_tbl[set_area][0];
			app.btl_chr_cen_y[c] = btl_chr_cen_pos_tbl[set_area][1];
		}

		app.btl_chr_max++;
	}
	/// <summary>
	/// Puts enemies in a front or back row. forward_cnt and back_cnt are only incremented here, so
	/// they must be zeroed before the call; the second enemy loop depends on the final forward_cnt
	/// of the first.
	/// </summary>
	private void btl_chr_pos_set(GameLib app)
	{
		int i = 0;

		// エネミー(モン娘）の位置設定
		while (i < app.btl_emy_max)
		{

			// An enemy with a negative pattern counts as back row but gets no btl_chr_pos in the
			// loop below.
			if (app.btl_chr_ptn[i + app.btl_ply_max] >= 0)
			{

				if ((app.btl_chr_area[i + app.btl_ply_max] <= 6) || (app.btl_chr_area[i + app.btl_ply_max] >= 10))
				{   // 前衛
					app.forward_cnt++;
				}
				else
				{	// 後衛
					app.back_cnt++;
				}
			}
			else
			{
				app.back_cnt++;
			}

			i++;
		}

		// プレイヤーと味方の初期フォーメーションの位置設定（初期表示用へ移動）
		i = 0;
		while (i < app.btl_ply_max)
		{

			// Each player's row comes from a variable indexed through scr_hensu[269 + i]: 0 means
			// front, any other value means back.
			if (app.scr_hensu[ 538 + app.scr_hensu[ 269 + i]] == 0)
			{
				app.btl_chr_pos[i] = 0;
			}
			else
			{
				app.btl_chr_pos[i] = 1;
			}

			i++;
		}

		i = 0;
		while (i < app.btl_emy_max)
		{
			if (app.btl_chr_ptn[i + app.btl_ply_max] >= 0)
			{

				if ((app.btl_chr_area[i + app.btl_ply_max] <= 6) || (app.btl_chr_area[i + app.btl_ply_max] >= 10))
				{
					app.btl_chr_pos[i + app.btl_ply_max] = 0;
				}
				else
				{    // 後衛配置

					// Back-row enemies are drawn in front when no enemy counted as front row.
					if (app.forward_cnt == 0)
					{
						app.btl_chr_pos[i + app.btl_ply_max] = 0;
					}
					else
					{
						app.btl_chr_pos[i + app.btl_ply_max] = 1;
					}
				}
			}

			i++;

		}
	}
	/// <summary>
	/// Frees the battle images, character objects, shadows and effect objects before a new set of
	/// characters is made. Clearing mst_img_tbl to -1 makes all six monster image slots free again
	/// for btl_chr_img_set.
	/// </summary>
	private void btl_chr_img_init(GameLib app)
	{
		int i;

		image_delete(app,17);
		image_delete(app,18);
		image_delete(app,30);
		image_delete(app,32);
		image_delete(app,7);
		image_delete(app,37);
		for (i = 0; i < 6; i++)
		{
			image_delete(app,23 + i);
		}
		for (i = 0; i < 6; i++)
		{
			app.mst_img_tbl[i] = -1;
		}

		for (i = 0; i < 6; i++)
		{
			// Objects 0..5 and their shadows 36..41 are deleted only from index sys_save[43]
			// upward; lower ones are kept.
			if (i >= app.sys_save[43])
			{
				deleteGameObjectRec(0 + i);
				if (!app.shadow_use_flg)
				{
					deleteGameObjectRec(36 + i);
				}
			}
		}

		deleteTexRec(145);

		// Enemy objects 8..13, shadows 44..49 and textures 108..113 match the 8 + n and 44 + n
		// slots that btl_chr_make fills.
		for (i = 0; i < 6; i++)
		{
			deleteGameObjectRec(8 + i);

			if (!app.shadow_use_flg)
			{
				deleteGameObjectRec(44 + i);
			}

			deleteTexRec(108 + i);
		}
		
		deleteGameObjectRec(27);

		for (i = 0; i < 49; i++)
		{
			app.btl_obj_ani_req[i] = null;
		}

		if (app.lboss_gokou_id != null)
		{
			UnityEngine.Object.Destroy(app.lboss_gokou_id);
			app.lboss_gokou_id = null;
		}

		for (i = 0; i < 11; i++)
		{
			if (app.btl_efe_obj_id_tag[i] != null)
			{
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_tag[i]);
				app.btl_efe_obj_id_tag[i] = null;
			}
		}

		for (i = 0; i < 8; i++)
		{
			if (app.btl_efe_obj_id[i] != null)
			{
				UnityEngine.Object.Destroy(app.btl_efe_obj_id[i]);
				app.btl_efe_obj_id[i] = null;
			}
		}

		for (i = 0; i < 6; i++)
		{
			if (app.btl_efe_obj_id_emy[i] != null)
			{
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[i]);
				app.btl_efe_obj_id_emy[i] = null;
			}
		}
	}
	/// <summary>
	/// Looks up a palette number by image number: below 20 it indexes array2 directly, otherwise
	/// array at img_no - 20. A row too short for pal_ofs, or an image number past the table (16 or
	/// more, or 30 or more), returns -1. Example: img_no 1 with pal_ofs 1 gives 72; img_no 21 with
	/// pal_ofs 0 gives 65; img_no 17 gives -1.
	/// </summary>
	private int bos_pal_num_get(GameLib app,int img_no, int pal_ofs)
	{
		int[][] array = new int[][]
		{
			new int[]
			{
				64,
				73
			},
			new int[]
			{
				65
			},
			new int[]
			{
				-1
			},
			new int[]
			{
				-1
			},
			new int[]
			{
				-1
			},
			new int[]
			{
				-1
			},
			new int[]
			{
				-1
			},
			new int[]
			{
				-1
			},
			new int[]
			{
				-1
			},
			new int[]
			{
				-1
			}
		};
		int[][] array2 = new int[][]
		{
			new int[]
			{
				48
			},
			new int[]
			{
				67,
				72
			},
			new int[]
			{
				-1
			},
			new int[]
			{
				68
			},
			new int[]
			{
				-1
			},
			new int[]
			{
				-1
			},
			new int[]
			{
				69
			},
			new int[]
			{
				-1
			},
			new int[]
			{
				-1
			},
			new int[]
			{
				-1
			},
			new int[]
			{
				-1
			},
			new int[]
			{
				-1
			},
			new int[]
			{
				70
			},
			new int[]
			{
				-1
			},
			new int[]
			{
				71
			},
			new int[]
			{
				-1
			}
		};

		if (img_no < 20)
		{
			if (16 <= img_no || array2[img_no].Length <= pal_ofs)
			{
				return -1;
			}

			return array2[img_no][pal_ofs];
		}
		else
		{
			img_no -= 20;

			if (10 <= img_no || array[img_no].Length <= pal_ofs)
			{
				return -1;
			}

			return array[img_no][pal_ofs];
		}
	}
	/// <summary>
	/// Gives the image index for a monster image: a negative img_no gives 17, an image already in
	/// mst_img_tbl gives 23 + its slot, otherwise the first free slot is claimed and 23 + that slot
	/// returned. When all six slots are taken it returns -1.
	/// </summary>
	private short btl_chr_img_set(GameLib app, int img_no, int pal_flg, int idx)
	{
		int i = 0;
		int j = 0;
		int num_storable_monsters;
		short result = -1;

		if (img_no < 0)
		{
			result = 17;
		}
		else
		{
			if (pal_flg == 0)   //非BOSS
			{
				while (i < 6)
				{
					if (app.mst_img_tbl[i] == img_no)
					{
						break;
					}
					i++;
				}
			}
			else
			{  // BOSS設定
				// With pal_flg set, i starts at 6 so the search is skipped and a new slot is
				// always claimed, even for an image already loaded; the pal_flg * 6 term is
				// therefore zero on every path that reaches it.
				i = 6;
			}

			num_storable_monsters = 6;

			if (i < num_storable_monsters)
			{
				result = (short)(23 + i + pal_flg * 6);
			}
			else
			{  // 未設定

				while (j < 6)
				{
					if (app.mst_img_tbl[j] < 0)
					{
						break;
					}
					j++;
				}

				if (j < 6)
				{

					app.mst_img_tbl[j] = (short)img_no;
					// Claiming slot j zeroes the four all_ptn entries of pattern 371 + j, e.g.
					// slot 1 clears all_ptn[1488..1491].
					app.all_ptn[(371 + j * 1) * 4] = 0;
					app.all_ptn[(371 + j * 1) * 4 + 1] = 0;
					app.all_ptn[(371 + j * 1) * 4 + 2] = 0;
					app.all_ptn[(371 + j * 1) * 4 + 3] = 0;
					result = (short)(23 + j);
				}
			}

		}

		return result;
	}
	/// <summary>
	/// True only while scr_msg_wait is 3 or mov_next_flg is set, and then either no scripted
	/// movement is active or num is the player and the player is in MoveChr.
	/// </summary>
	private bool move_play_chk(GameLib app, int num)
	{
		if ((app.scr_msg_wait == 3) || app.mov_next_flg)
		{
			if ((app.move_act_flg == 0) || ((move_chr_chk(app, app.plyIdx) >= 0) && (num == app.plyIdx)))
			{
				return true;
			}
		}

		return false;
	}
	/// <summary>
	/// Same gate as move_play_chk, but true when any movement is active or num itself is in
	/// MoveChr.
	/// </summary>
	private bool move_char_chk(GameLib app, int num)
	{
		if ((app.scr_msg_wait == 3) || app.mov_next_flg)
		{
			if ((app.move_act_flg != 0) || (move_chr_chk(app, num) >= 0))
			{
				return true;
			}
		}

		return false;
	}
	private void move_chr_init(GameLib app)
	{
		for (int i = 0; i < 16; i++)
		{
			app.MoveChr[i] = -1;
			app.move_pos_idx[i] = 0;
			app.move_pos_cnt[i] = 0;
			app.move_lop_flg[i] = 0;
			app.move_wait_time[i] = 0;
			app.move_alpha_spd[i] = 0;
		}

		// move_act_flg and move_chr_cnt are both set to 0 by this one chained assignment.
		app.move_act_flg = (app.move_chr_cnt = 0);
		app.move_lop_chr = -1;
		app.move_aft_eve = -1;
		app.npc_eve_req = -1;
	}
	/// <summary>
	/// Registers num in the first empty MoveChr slot and returns that slot. It returns -1 when num
	/// is already registered (not its slot), when all 16 slots are full, or when num is below 150
	/// and bit 1 of gchr_flg[num] is clear.
	/// </summary>
	private int move_chr_make_idx_get(GameLib app,int num)
	{
		int idx = this.move_chr_chk(app, num);

		if (idx == -1)
		{
			if ((num < 150) && ((app.gchr_flg[num] & 1) == 0))
			{
				return -1;
			}

			for (int i = 0; i < 16; i++)
			{
				if (app.MoveChr[i] == -1)
				{
					app.MoveChr[i] = num;
					app.move_chr_cnt++;
					return i;
				}
			}
		}

		return -1;
	}
	private int move_chr_chk(GameLib app,int num)
	{
		for (int i = 0; i < 16; i++)
		{
			if (app.MoveChr[i] == num)
			{
				return i;
			}
		}

		return -1;
	}
	private void move_chr_kill(GameLib app,int num)
	{
		// move_chr_cnt is recounted from the slots that stay filled, so it is correct even if
		// earlier counts drifted.
		app.move_chr_cnt = 0;

		for (int i = 0; i < 16; i++)
		{
			if (app.MoveChr[i] == num)
			{
				// Numbers below 150 are field characters: their speed is restored from the copy
				// saved for that slot, their facing is copied into gchr_move_muki, and a pending
				// after-move event for them moves to npc_eve_req.
				if (num < 150)
				{
					if ((num == app.plyIdx) && (app.worpWalk != 0))
					{
						app.worpWalk = 0;
					}

					if (app.move_aft_eve == num)
					{
						app.npc_eve_req = app.move_aft_eve;
						app.move_aft_eve = -1;
					}

					app.gchr_spd[num] = app.move_chr_spd_mem[i];
					app.gchr_move_muki[num] = app.gchr_muki[num];
				}

				app.MoveChr[i] = -1;
				app.move_pos_idx[i] = (app.move_pos_cnt[i] = 0);
				app.move_alpha_spd[i] = 0;
			}
			else
			{
				if (app.MoveChr[i] != -1)
				{
					app.move_chr_cnt++;
				}
			}
		}

		// When the last mover is removed the whole movement state is switched off.
		if (app.move_chr_cnt == 0)
		{
			app.move_act_flg = 0;
			app.move_lop_chr = -1;
		}
	}
	/// <summary>
	/// Moves the camera along the waypoints of mover 201, or of mover 200 when 201 is not
	/// registered. Each call does one step: move toward the target, or count down the wait, or load
	/// the next waypoint, or loop or finish.
	/// </summary>
	private void view_scrl_ctrl(GameLib app)
	{
		if (app.scr_msg_wait != 3 && !app.mov_next_flg)
		{
			return;
		}

		int num = 201;
		int num2 = this.move_chr_chk(app, num);
		int num3;

		if (num2 == -1)
		{
			num = 200;
			num2 = this.move_chr_chk(app, num);
		}

		if (num2 != -1)
		{
			int num4;
			int num5;
			
			if (app.view_x != app.view_object_x || app.view_y != app.view_object_y)
			{
				// The per-axis difference is cut to 16 bits, and each axis moves by at most
				// view_spd: from 100 toward 130 at speed 8 gives 108; a difference of -5 with
				// speed 8 moves the full -5.
				int num6 = (short)(app.view_object_x - app.view_x);
				num4 = num6;
				num3 = num6;
				int num7 = (short)(app.view_object_y - app.view_y);
				num5 = num7;
				int num8 = num7;

				if (num3 < 0)
				{
					num3 *= -1;
				}

				if (num8 < 0)
				{
					num8 *= -1;
				}

				if (num3 > app.view_spd)
				{
					num3 = app.view_spd;
				}

				if (num8 > app.view_spd)
				{
					num8 = app.view_spd;
				}

				if (num4 < 0)
				{
					num3 *= -1;
				}

				if (num5 < 0)
				{
					num8 *= -1;
				}

				app.view_x += num3;
				app.view_y += num8;
				return;
			}
			
			if (app.move_wait_time[num2] > 0)
			{
				app.move_wait_time[num2]--;

				// When scr_flg[136] is 2, any remaining wait is dropped after one tick.
				if (app.scr_flg[136] == 2)
				{
					app.move_wait_time[num2] = 0;
				}

				return;
			}
			
			if ((int)app.move_pos_idx[num2] < (int)app.move_pos_cnt[num2])
			{
				int num9 = (int)app.move_pos_x[num2][app.move_pos_idx[num2]];
				int num10 = (int)app.move_pos_y[num2][app.move_pos_idx[num2]];

				// Only mover 201 has its waypoint converted with gctrl_scroll_base_x_get and
				// gctrl_scroll_base_y_get; mover 200 uses the raw values.
				if (num == 201)
				{
					num9 = this.gctrl_scroll_base_x_get(app, num9, 60);
					num10 = this.gctrl_scroll_base_y_get(app, num10, 60);
				}

				app.view_object_x = num9;
				app.view_object_y = num10;

				// A nonzero jump flag places the camera on the target at once, so the move phase
				// has nothing left to do on the next call.
				if (app.move_jmp[num2][app.move_pos_idx[num2]] != 0)
				{
					app.view_x = num9;
					app.view_y = num10;
				}

				app.view_spd = app.move_spd[num2][app.move_pos_idx[num2]];
				app.move_wait_time[num2] = app.move_wait[num2][app.move_pos_idx[num2]];
				app.move_pos_idx[num2]++;

				// The mover is removed right away only when nothing is left to do: no loop, no
				// wait, no waypoints and the camera already on target.
				if (app.move_lop_flg[num2] == 0 && app.move_wait_time[num2] == 0 && (int)app.move_pos_idx[num2] >= (int)app.move_pos_cnt[num2] && app.view_x == app.view_object_x && app.view_y == app.view_object_y)
				{
					move_chr_kill(app, num);
				}
				
				return;
			}
			
			if (app.move_lop_flg[num2] != 0)
			{
				app.move_pos_idx[num2] = 0;
				return;
			}
			
			move_chr_kill(app, num);
		}
	}
	private void world_map_show_init(GameLib app)
	{
		image_ptn_set_name_png( app, "set", 1, null, -1, 11, 120);

		// These factors scale world coordinates into map pixels in world_map_show, after 600 is
		// taken off each axis.
		app.map_scale_f = 0.0641025677f;
		app.map_scale_f2 = 0.0609523803f;
	}
	/// <summary>
	/// Draws the world map. When bit 1048576 of mnuFlg is set it runs as a travel menu: only
	/// destinations in shop_item_list are shown, each with a touch region, plus a confirm dialog.
	/// </summary>
	private void world_map_show(GameLib app)
	{
		int num;
		int num2;
		int num3;
		int num4;
		int num5;
		int num6;
		int i = 18;
		int j = 59;
		int num7 = 0;
		string[] array = new string[]
		{
			"現在地",
			"目的地",
			"街・拠点",
			"ダンジョン"
		};
		string[] array2 = new string[]
		{
			"Current location",
			"Destination",
			"Town/Base",
			"Dungeon"
		};


		num = 100;
		
		// In menu mode the fade runs only while genCnt is below 3. genCnt 1 gives map opacity 36
		// and overlay alpha 36 * 255 / 100 = 91; genCnt 0 gives alpha 178 and opacity 100. At 3 or
		// more nothing is drawn.
		if ((app.mnuFlg & 1048576) != 0)
		{
			if (( app.genCnt < 3 ) )
		    {				
				num = ( 3 - app.genCnt ) * 18;				
				num2 = num * 255 / 100;				
				if ( app.genCnt == 0 )
				{
					num2 = 178;
					num = 100;
				}
				fillRectRGB( -screen_ofx, 0, screen_width, 640, 0 | ( num2 & 0xff ) << 24, 0, 1 );
			} else {
				return;
			}
		} else {
			fillRectGradationRGB( -screen_ofx, -screen_ofy, screen_width, screen_height, 9282471, 2963004, 100, 100, 0 );
			// Outside menu mode num7 pushes the top and bottom bars outward by screen_ofy.
			num7 = screen_ofy;
		}

		// The map image is drawn at (18, 59); i and j are that origin for every point and marker
		// below.
		SprReqSub( shared_data.all_img[1], i, j, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, num, 100 );
		
		window_draw3(app,-screen_ofx, 0 - num7, screen_width, 48, 128);
		window_draw3(app, -screen_ofx, 590 + num7, screen_width, 48, 256);
		__setColor(app, 15851975);
		setHutiColor(app, 7806724);
		int num8 = world_point_tbl.Length;

		if ((app.mnuFlg & 1048576) == 0)
		{
			int k = 0;

			while (k < num8)
			{
				// A point is drawn only when its bit (k + 1) is set in the bit field read from
				// scr_hensu at 312, and only when both of its coordinates are zero or more.
				if (sint_bit_get(app, app.scr_hensu, 312, 3, k + 1) != 0)
				{
					if ( world_point_tbl[k][0] >= 0 )
				    {
						if (world_point_tbl[k][1] >= 0)
						{
							num3 = 0 + world_point_tbl[k][0] + i;
							num4 = 0 + world_point_tbl[k][1] + j;
							draw_ptn( app, point_col_tb[world_point_tbl[k][2]], num3 - get_ptn_width( app, point_col_tb[world_point_tbl[k][2]] ) / 2, num4 - get_ptn_height( app, point_col_tb[world_point_tbl[k][2]] ) / 2);

							if (world_point_tbl[k][3] != 0)
							{

								if (japan)
								{
									drawString_sub(app, mini_map_str[k], (int)(num3 + world_point_str_pos_tbl[k, 0]), (int)(num4 + world_point_str_pos_tbl[k, 1]), 5);
								}
								else
								{
									drawString_sub(app, e_mini_map_str[k], (int)(num3 + world_point_str_pos_tbl[k, 0]), (int)(num4 + world_point_str_pos_tbl[k, 1]), 5);
								}
							}
						}
					}
				}
				k++;
			}
		} else {
			app.sys_key_req_hosei_flg = 0;
			num6 = 0;
			for ( int k = 0 ; k < num8; k++ )
			{
				if ( sint_bit_get( app, app.scr_hensu, 312, 3, k + 1 ) != 0 )
				{
					if ( world_point_tbl[k][0] >= 0 )
				    {
						if (world_point_tbl[k][1] >= 0)
						{
							// The scan starts at num6, the count of destinations already placed,
							// so shop_item_list is expected in the same order as world_point_tbl.
							for ( int l = num6; l < app.mnuMax; l++ )
							{
								if ( k == ( int )mini_map_town_point[app.shop_item_list[l]] )
					            {
									num3 = 0 + world_point_tbl[k][0] + i;
									num4 = 0 + world_point_tbl[k][1] + j;
									num5 = 100;
									// Only the entry at selOpt is tinted with icade_col_par_get,
									// and only when sys_save[19] is nonzero.
									if ( k == ( int )mini_map_town_point[app.shop_item_list[app.selOpt]] && app.sys_save[19] != 0 )
									{
										num5 = icade_col_par_get();
									}
									draw_ptn_sub2( app, ( int )point_col_tb[world_point_tbl[k][2]], num3 - get_ptn_width( app, ( int )point_col_tb[world_point_tbl[k][2]] ) / 2, num4 - get_ptn_height( app, ( int )point_col_tb[world_point_tbl[k][2]] ) / 2, 100, 100, 0, 100, num5, 0, 0, 0, 0, 0, 0 );
									if ( world_point_tbl[k][3] != 0 )
									{
										if (japan)
										{
											drawString_sub(app, mini_map_str[k], (int)(num3 + world_point_str_pos_tbl[k, 0]), (int)(num4 + world_point_str_pos_tbl[k, 1]), 5);
										}
										else
										{
											drawString_sub(app, e_mini_map_str[k], (int)(num3 + world_point_str_pos_tbl[k, 0]), (int)(num4 + world_point_str_pos_tbl[k, 1]), 5);
										}
									}
									// Touch region 12 + num6 is twice the mark's width and height,
									// centred on the mark.
									sys_key_req( 12 + num6, num3 - get_ptn_width( app, ( int )point_col_tb[world_point_tbl[k][2]] ), num4 - get_ptn_height( app, ( int )point_col_tb[world_point_tbl[k][2]] ), get_ptn_width( app, ( int )point_col_tb[world_point_tbl[k][2]] ) * 2, get_ptn_height( app, ( int )point_col_tb[world_point_tbl[k][2]] ) * 2, 1, 2 );
									num6++;
									break;
								}
							}
					    }
					}
			    }
			}
			app.sys_key_req_hosei_flg = 1;
		}
		if ( app.scr_flg[54] != 0 && app.scr_flg[37] != 1 )
		{
			// Example: scr_hensu[253] = 1380 gives (1380 - 600) * 0.0641 = 50, drawn at x 68.
			num3 = ( int )( 0f + ( float )( ( int )app.scr_hensu[253] - 600 ) * app.map_scale_f + ( float )i );
			num4 = ( int )( 0f + ( float )( ( int )app.scr_hensu[254] - 600 ) * app.map_scale_f2 + ( float )j );
			draw_ptn( app, 131, num3 - get_ptn_width( app, 131 ) / 2, num4 - get_ptn_height( app, 131 ) / 2 );
		}
		if ( app.scr_flg[58] != 0 && app.scr_flg[37] != 2 && app.scr_flg[37] != 3 && app.scr_flg[37] != 4 )
		{
			num3 = ( int )( 0f + ( float )( ( int )app.scr_hensu[93] - 600 ) * app.map_scale_f + ( float )i );
			num4 = ( int )( 0f + ( float )( ( int )app.scr_hensu[94] - 600 ) * app.map_scale_f2 + ( float )j );
			draw_ptn( app, 132, num3 - get_ptn_width( app, 132 ) / 2, num4 - get_ptn_height( app, 132 ) / 2 );
		}
		// This marker uses the position stored by set_map_pos; -1 in either part hides it.
		if ( app.scr_hensu[251] != -1 && app.scr_hensu[252] != -1 )
		{
			num3 = ( int )( 0f + ( float )( ( int )app.scr_hensu[251] - 600 ) * app.map_scale_f + ( float )i );
			num4 = ( int )( 0f + ( float )( ( int )app.scr_hensu[252] - 600 ) * app.map_scale_f2 + ( float )j );
			draw_ptn( app, 210, num3 - get_ptn_width( app, 210 ) / 2, num4 - get_ptn_height( app, 210 ) / 2 );
		}
		if ( app.scr_hensu[258] >= 0 && ( int )app.scr_hensu[258] < num8 )
		{
			num3 = ( int )world_point_tbl[( int )app.scr_hensu[258]][0] + i;
			num4 = ( int )world_point_tbl[( int )app.scr_hensu[258]][1] + j;
			// Patterns 212 to 214 cycle, one step every 3 ticks of sysTim.
			num = 212 + app.sysTim / 3 % 3;
			draw_ptn( app, num, 0 + num3 - get_ptn_width( app, num ) / 2, 0 + num4 - get_ptn_height( app, num ) / 2 );
		}


		int[] array3 = new int[]
		{
			210,
			212,
			211,
			215
		};
		int[,] array4 = new int[,]
		{
			{
				95,
				596
			},
			{
				305,
				600
			},
			{
				510,
				603
			},
			{
				710,
				603
			}
		};
		int[,] array5 = new int[,]
		{
			{
				75,
				596
			},
			{
				305,
				600
			},
			{
				510,
				603
			},
			{
				710,
				603
			}
		};
		int[] array6 = new int[]
		{
			140,
			340,
			540,
			740
		};
		int[] array7 = new int[]
		{
			120,
			340,
			540,
			740
		};
		__setColor(app,16777215);

		// Legend: four icons with labels along the bottom; the English icon for the first entry
		// sits at 75 instead of 95 and its text at 120 instead of 140.
		for (int m = 0; m < 4; m++)
		{
			num2 = array3[m];
			if (num2 == 212)
			{
				num2 = 212 + app.sysTim / 3 % 3;
			}
			if (japan)
			{
				draw_ptn(app,num2, array4[m, 0], array4[m, 1] + num7);
				drawString_sub(app, (string)array[m], array6[m], 601 + num7, 4);
			}
			else
			{
				draw_ptn(app, num2, array5[m, 0], array4[m, 1] + num7);
				drawString_sub(app, (string)array2[m], array7[m], 601 + num7, 4);
			}
		}

		__setColor(app, 16776960);
		setHutiColor(app, 0);

		if ((app.mnuFlg & 1048576) == 0)
		{
			if (japan)
			{
				drawString_sub(app, "ワールドマップ", 147, 12 - screen_ofy, 4);
			}
			else
			{
				drawString_sub(app, "World Map", 147, 12 - screen_ofy, 4);
			}
		}
		else
		{
			if (japan)
			{
				drawString_sub(app, "移動したい場所のマークをタッチしてください。", 147, 12, 4);
			}
			else
			{
				drawString_sub(app, "Touch the mark of the place you want to go to.", 147, 12, 4);
			}

			// With genFlg set a confirm window names the selected destination, and buttons 198 and
			// 199 are drawn at x 280 and 580; the one at selAsk is tinted when sys_save[19] is
			// nonzero.
			if ( app.genFlg != 0 )
			{
				window_draw3(app, 80, 160, 800,  240, 8);
				__setColor(app, 16777215);

				if (japan)
				{
					drawStringCenter(mini_map_str[(int)mini_map_town_point[(int)app.shop_item_list[app.selOpt]]] + "へ移動しますか？", 480, 188);
				}
				else
				{
					drawStringCenter("Go to " + e_mini_map_str[(int)mini_map_town_point[(int)app.shop_item_list[app.selOpt]]], 480, 188);
				}
				for ( int l = 0 ; l < 2 ; l++ )
				{
					num5 = 100;
					if ( l == app.selAsk && app.sys_save[19] != 0 )
					{
						num5 = icade_col_par_get();
					}
					draw_menu_icon_button( app, 198 + l, 280 + l * 300, 260, 100, 12 + l, 100, num5, 0, 0, 0, 0 );
				}
			}
		}
	}
	/// <summary>
	/// Stores the map marker position for a warp number: worp_num 0 leaves it unchanged, otherwise
	/// row worp_num - 1 of map_pos_tbl is multiplied by 60. Example: an entry of {10, 20} stores
	/// 600 and 1200, which world_map_show draws at x 18.
	/// </summary>
	private void set_map_pos(GameLib app,int worp_num)
	{
		if (worp_num == 0)
		{
			return;
		}

		app.scr_hensu[251] = (short)((int)map_pos_tbl[worp_num - 1][0] * 60);
		app.scr_hensu[252] = (short)((int)map_pos_tbl[worp_num - 1][1] * 60);
	}
}
