/*
 * Pairs an audio location string with a flag, and defines channel indices and playback flag
 * values. The sound-effect channels follow the BGM channel, and the jingle channel comes after the
 * whole sound-effect range.
 */
using UnityEngine;

namespace Velroren {
// 再生テーブル
public class AudioTable {
	public	string	name;		// オーディオの場所
	public	int		flg;		// 各処理を分けるためのフラグ

	public AudioTable( string _name, int _flg ){
		name	= _name;
		flg		= _flg;
	}

	// 固定値
	public static readonly int		CH_BGM	= 0;									// BGM用Audio0
	public static readonly int		CH_SE	= CH_BGM+1;								// SE用Audio1
	public static readonly int		CH_SE_MAX=3;									// Audioの数
	/// <summary>
	/// Static fields are set in declaration order, so CH_SE is 1 and CH_ZIN is 1 + 3 = 4. Sound
	/// effects use channels 1 to 3.
	/// </summary>
	public static readonly int		CH_ZIN	= CH_SE+CH_SE_MAX;						// ジングル用
	public static readonly int		AFLG_NULL=0;									// 再生しない
	public static readonly int		AFLG_SE	= 1;									// SE
	public static readonly int		AFLG_BGM= 2;									// BGM
	public static readonly int		AFLG_VOI= 3;									// 音声！

}

}
