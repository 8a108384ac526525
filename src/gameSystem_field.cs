public partial class gameSystem
{
	private int chr_hit_chk(GameLib app, int num, short x, short y, int mode)
	{
		throw new System.NotImplementedException();
	}

	private int chr_hit_chk2(GameLib app, int num, int x, int y)
	{
		throw new System.NotImplementedException();
	}

	private int chr_hit_chk_sub(GameLib app, int num, short x, short y, int mode, int sub, int not_chk)
	{
		throw new System.NotImplementedException();
	}

	private int gctrl_ex_worp_hit_chk(GameLib app, int num, short x, short y)
	{
		throw new System.NotImplementedException();
	}

	private int gctrl_worp_idx_search(GameLib app, int num, short x, short y)
	{
		throw new System.NotImplementedException();
	}

	private bool map_over_chk(GameLib app, int num, int mx, int my)
	{
		throw new System.NotImplementedException();
	}

	private int map_fal_chk(GameLib app, int num)
	{
		throw new System.NotImplementedException();
	}

	private bool psh_chk(GameLib app, int num)
	{
		throw new System.NotImplementedException();
	}

	private void chr_height_set(GameLib app, int num)
	{
		throw new System.NotImplementedException();
	}

	private int chr_succes_chk(GameLib app, int num, int hit_num, int mode)
	{
		throw new System.NotImplementedException();
	}

	private int chr_throw_chk_sub(GameLib app, int num, int masu, int ofsy, int ply_idx)
	{
		throw new System.NotImplementedException();
	}

	private void chr_lift_save(GameLib app, int map, int pla, int num, int mode)
	{
		throw new System.NotImplementedException();
	}

	private bool ply_status_chk(GameLib app, int mode)
	{
		throw new System.NotImplementedException();
	}

	private void ply_status_init(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private int mov_srp_chk(GameLib app, int num, int spd, int mode)
	{
		throw new System.NotImplementedException();
	}

	private void mov_flor_init(GameLib app, int num)
	{
		throw new System.NotImplementedException();
	}

	private void mov_flor_think(GameLib app, int num, short x, short y)
	{
		throw new System.NotImplementedException();
	}

	private int mov_flor_hit_chk(GameLib app, int num, short x, short y, int mode)
	{
		throw new System.NotImplementedException();
	}

	private void mov_flor_flg_chk(GameLib app, int num)
	{
		throw new System.NotImplementedException();
	}

	private int mov_flo_dis_chk(GameLib app, int num, int ofsx, int ofsy)
	{
		throw new System.NotImplementedException();
	}

	private void kotei_flo_init(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private int kotei_flo_chk(GameLib app, int mx, int my)
	{
		throw new System.NotImplementedException();
	}

	private void kotei_flo_free(GameLib app, int num)
	{
		throw new System.NotImplementedException();
	}

	private int get_map_item_num2(GameLib app, int map, int pla, int mode)
	{
		throw new System.NotImplementedException();
	}

	private void sp_chr_init(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private void sp_chr_req(GameLib app, int num)
	{
		throw new System.NotImplementedException();
	}

	private void sp_chr_hensu_set(GameLib app, int num)
	{
		throw new System.NotImplementedException();
	}

	private void sp_chr_save(GameLib app, int map, int pla)
	{
		throw new System.NotImplementedException();
	}

	private int sp_chr_save_chk(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private void switch_on_chr_chk(GameLib app, int num)
	{
		throw new System.NotImplementedException();
	}

	private void bomb_chr_think(GameLib app, int num)
	{
		throw new System.NotImplementedException();
	}

	private void bomb_mag_reset(GameLib app, int num)
	{
		throw new System.NotImplementedException();
	}

	private void tbox_tmp_think(GameLib app, int num)
	{
		throw new System.NotImplementedException();
	}

	private void map_emy_tbl_get(GameLib app, int map, int pla)
	{
		throw new System.NotImplementedException();
	}

	private void map_ex_ptn_tbl_get(GameLib app, int map, int pla)
	{
		throw new System.NotImplementedException();
	}
}
