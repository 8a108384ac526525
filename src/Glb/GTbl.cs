namespace Glb {
// テーブル
public static class GTbl {
	// Every BGM, SE and voice clip, indexed by sound number (see Def.SeMax).
	public static Velroren.AudioTable[] sample_table = new Velroren.AudioTable[0];
}
}
