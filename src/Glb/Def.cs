namespace Glb {
// 定数
public static class Def {
	// Blend of the 2D draw requests: NORMAL is req_flg 0, ADD is the additive flag (req_flg & 0xf0) == 16
	// of flush, so drawLine can store it unchanged.
	public const int SPR_BLEND_NORMAL = 0;
	public const int SPR_BLEND_ADD = 16;
	// Sound numbers: below SeMax are BGM and SE (the code plays up to 35); the voices start at 36
	// (KEY_DIR_24 + btl_voi_start_tbl) and are the last entries of GTbl.sample_table.
	public const int SeMax = 36;
	public static int SeMax2 { get { return GTbl.sample_table.Length; } }
	// Steps of map_img_set_cnt in map_img_set.
	public const int IMG_MAP_SET_FONT = 0;
	public const int IMG_MAP_SET_JYOU = 1;
	public const int IMG_MAP_SET_HIJYOU = 2;
}
}
