using UnityEngine;

public partial class gameSystem
{
	private void btl_main(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private void btl_init(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private void btl_char_disp(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private void btl_cock_draw(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private void btl_moji_disp(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private void btl_kazu_ani_draw(GameLib app, int idx, int x, int y, int keta, int draw_kind, int mode)
	{
		throw new System.NotImplementedException();
	}

	private void btl_map_png_set(GameLib app, int btl_field)
	{
		throw new System.NotImplementedException();
	}

	// The party models are tinted and faded through Material.color (g3d_col_set_chr), so they
	// wear a lit material whose colour, alpha included, multiplies their texture.
	Material btl_chr_mtl;

	private void btl_chr_material_load()
	{
		if (btl_chr_mtl != null)
		{
			return;
		}
		btl_chr_mtl = new Material(
			"Shader \"btl_chr\" {" +
			"\tProperties {" +
			"\t\t_Color (\"Main Color\", Color) = (1,1,1,1)" +
			"\t\t_MainTex (\"Base (RGB) Trans (A)\", 2D) = \"white\" {}" +
			"\t}" +
			"\tSubShader {" +
			"\t\tTags { \"Queue\"=\"Transparent\" }" +
			"\t\tPass {" +
			"\t\t\tZWrite On" +
			"\t\t\tBlend SrcAlpha OneMinusSrcAlpha" +
			"\t\t\tMaterial { Diffuse [_Color] Ambient [_Color] }" +
			"\t\t\tLighting On" +
			"\t\t\tSetTexture [_MainTex] { combine texture * primary DOUBLE, texture * primary }" +
			"\t\t}" +
			"\t} }");
	}

	// Every material of the model becomes a copy of the battle material over its own texture.
	private void btl_chr_material_set(int obj_idx)
	{
		if (GSYS.cobj_data_obj[obj_idx] == null)
		{
			return;
		}
		foreach (Renderer ren in GSYS.cobj_data_obj[obj_idx].GetComponentsInChildren<Renderer>())
		{
			Material[] mats = ren.materials;
			for (int i = 0; i < mats.Length; i++)
			{
				Texture tex = mats[i].mainTexture;
				mats[i] = (Material)Object.Instantiate(btl_chr_mtl);
				mats[i].mainTexture = tex;
			}
			ren.materials = mats;
		}
	}

	private void set_3d_camera(GameLib app, int cam_type, int mode, int frames, int wait)
	{
		throw new System.NotImplementedException();
	}

	private void gcam_rotate_ctrl(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private float emy_pos_get(GameLib app, int idx, int area, int comp)
	{
		throw new System.NotImplementedException();
	}

	private int eishou_back_pos_get(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private void rnd_mov_chk(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private void btl_chr_ptn_chg_chk(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private void chr_move_req(GameLib app, int idx, int x, int y, int home, int frames, int flag, int flag2)
	{
		throw new System.NotImplementedException();
	}

	private void chr_move_set(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private void btl_chr_alpha_req_set(GameLib app, int idx, int alpha, int frames, int wait)
	{
		throw new System.NotImplementedException();
	}

	private void btl_chr_alpha_req_chk(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private void btl_chr_color_req_set(GameLib app, int idx, int r, int g, int b, int frames, int wait)
	{
		throw new System.NotImplementedException();
	}

	private void btl_chr_color_req_chk(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private void btl_chr_trans_req_set(GameLib app, int idx, Vector3 pos, float fov, int frames, int wait)
	{
		throw new System.NotImplementedException();
	}

	private void btl_chr_trans_req_chk(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private void btl_chr_rotate_req_set(GameLib app, int idx, Vector3 rot, int frames, int wait)
	{
		throw new System.NotImplementedException();
	}

	private void btl_chr_rotate_req_set2(GameLib app, int idx, Quaternion rot, int frames, int wait)
	{
		throw new System.NotImplementedException();
	}

	private void btl_chr_rotate_req_chk(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private void btl_chr_scale_req_set(GameLib app, int idx, int scale, int frames, int wait)
	{
		throw new System.NotImplementedException();
	}

	private void btl_chr_scale_req_chk(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private void btl_stat_flg_set(GameLib app, int idx, int flg, int mode)
	{
		throw new System.NotImplementedException();
	}

	private void btl_chr_flg_set(GameLib app, int idx, int flg)
	{
		throw new System.NotImplementedException();
	}

	private void btl_chr_flg_set2(GameLib app, int idx, int flg)
	{
		throw new System.NotImplementedException();
	}

	private int area_chr_chk(GameLib app, int area, int mode)
	{
		throw new System.NotImplementedException();
	}

	private int area_emy_idx_get(GameLib app, int area)
	{
		throw new System.NotImplementedException();
	}

	private void area_emy_idx_set(GameLib app, int area, int idx, int size_type)
	{
		throw new System.NotImplementedException();
	}

	private void area_data_del(GameLib app, int idx)
	{
		throw new System.NotImplementedException();
	}

	private int area_free_chk(GameLib app, int size_type, int emy_num)
	{
		throw new System.NotImplementedException();
	}

	private int living_chr_get(GameLib app, int side)
	{
		// Side 0 counts the party (0 .. btl_ply_max - 1), side 1 the enemies after it.
		int i;
		int num = 0;
		int start = 0;
		int end = app.btl_ply_max;
		if (side != 0)
		{
			start = app.btl_ply_max;
			end = app.btl_chr_max;
		}
		for (i = start; i < end; i++)
		{
			if (app.btl_chr_hp[i] > 0)
			{
				num++;
			}
		}
		return num;
	}

	private void skl_target_set(GameLib app, int tag, int range)
	{
		throw new System.NotImplementedException();
	}

	private int btl_chr_kabau_get(GameLib app, int target)
	{
		throw new System.NotImplementedException();
	}

	private void kabau_set(GameLib app, int target, int kabau_idx)
	{
		throw new System.NotImplementedException();
	}

	private void revival_set(GameLib app, int idx, int hp_rate)
	{
		throw new System.NotImplementedException();
	}

	private void dcount_dat_set(GameLib app, int idx, int count)
	{
		throw new System.NotImplementedException();
	}

	private int damage_counter_stop(GameLib app, int damage, int mode)
	{
		throw new System.NotImplementedException();
	}

	private int add_para_hosei_dam_get(GameLib app, int use_idx, int target_idx, int damage, int mode)
	{
		throw new System.NotImplementedException();
	}

	private int damage_bunkai_set(GameLib app, int req_idx, int damage)
	{
		throw new System.NotImplementedException();
	}

	private int btl_nor_atk_efe_set(GameLib app, int idx, int target)
	{
		throw new System.NotImplementedException();
	}

	private int now_get_skill_max(GameLib app, int idx)
	{
		// Skills learned this battle fill btl_get_skill[idx] from the front; 0 is a free entry.
		int i = 0;
		while (i < app.btl_get_skill[idx].Length && app.btl_get_skill[idx][i] != 0)
		{
			i++;
		}
		return i;
	}

	private int skill_use_chk(GameLib app, int chr, int skill, int sp, int mode)
	{
		// 0 when character chr can use skill with sp points: 1 for too few points, 2 for a skill
		// that does nothing here. The field (mode 0) carries out only heals, cures and the field
		// effects 117 and 133; in battle (mode 1) passive skills (types 12..17) are not used.
		short[] dat = skill_data_tbl[skill];
		if (ace_shouhi_sp_get(app, btl_narabi_idx_get(app, chr), dat[0], skill) > sp)
		{
			return 1;
		}
		if (mode == 0)
		{
			if (dat[2] != 9 && dat[8] != KEY_DIR_5 && dat[8] != KEY_DIR_6 && dat[9] != KEY_DIR_5 && dat[9] != KEY_DIR_6
				&& dat[8] != 133 && dat[8] != 117 && dat[9] != 117)
			{
				return 2;
			}
		}
		else if (dat[2] >= 12 && dat[2] <= 17)
		{
			return 2;
		}
		return 0;
	}

	private void use_skill_list_set(GameLib app, int zoku, int chr, int mode)
	{
		// The skills chr has learned (bit skill + 1 of the 15 words at 602 + chr * 15) into
		// have_item_list. Modes 0..2 (menu, battle, status) list magic, zoku bit 0 white 0..18,
		// bit 1 black 19..37, bit 2 mix 38..54. Mode 3 lists weapon skills 55..114, zoku bit n the
		// n-th family (4 ranks each) of a weapon type; -1 takes every group.
		int i;
		int grp;
		int start = 0;
		int end = KEY_DIR_ALL;
		if (mode == 3)
		{
			start = KEY_DIR_ALL;
			end = 115;
		}
		app.have_item_list_max = 0;
		for (i = start; i < end; i++)
		{
			if (mode == 3)
			{
				grp = (i - KEY_DIR_ALL) / 4 % 3;
			}
			else
			{
				grp = skill_zoku_get(i);
			}
			if ((zoku & (1 << grp)) != 0 && sint_bit_get(app, app.scr_hensu, 602 + chr * 15, 15, i + 1) != 0)
			{
				app.have_item_list[app.have_item_list_max++] = (short)i;
			}
		}
	}

	// Play record counters (shown by menu_rireki_draw): 1009 and 1012 keep the highest value, 1105
	// counts in one slot, the others count in two slots (sint); all stop at their display limit.
	private void Update_Counter(GameLib app, int hensu_idx, int value)
	{
		switch (hensu_idx)
		{
			case 1009:
			case 1012:
				if (value > app.scr_hensu[hensu_idx])
				{
					app.scr_hensu[hensu_idx] = (short)System.Math.Min(value, 9999);
				}
				break;
			case 1105:
				app.scr_hensu[hensu_idx] = (short)System.Math.Min(app.scr_hensu[hensu_idx] + value, 9999);
				break;
			default:
				sint_set(app, app.scr_hensu, hensu_idx, (int)System.Math.Min((long)sint_get(app, app.scr_hensu, hensu_idx) + value, 99999999L));
				break;
		}
	}

	private int kazu_keta_get(GameLib app, int num)
	{
		throw new System.NotImplementedException();
	}
}
