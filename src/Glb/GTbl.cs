namespace Glb {
// テーブル
public static class GTbl {
	// Every BGM, SE and voice clip, indexed by sound number (see Def.SeMax): 0-8 music (a music
	// number asked for as a sound is a jingle), 9-35 sound effects, then the battle voices, one per
	// btl_voi_start_tbl situation (9 rows) and speaker (15), voice 36 + row * 15 + speaker.
	public static Velroren.AudioTable[] sample_table = {
		bgm(0),	// world map
		bgm(1),	// battle
		bgm(2),	// boss battle
		bgm(3),	// battle groups 98, 102
		bgm(4), bgm(5), bgm(6),
		bgm(7),	// airship
		bgm(8),	// title
		se(9),	// item get
		se(10), se(11), se(12),
		se(13),	// cursor
		se(14),	// select
		se(15),	// cancel
		se(16), se(17), se(18), se(19), se(20), se(21), se(22), se(23), se(24), se(25),
		se(26), se(27), se(28), se(29), se(30), se(31), se(32), se(33), se(34), se(35),
		voi(36), voi(37), voi(38), voi(39), voi(40), voi(41), voi(42), voi(43), voi(44), voi(45), voi(46), voi(47), voi(48), voi(49), voi(50),
		voi(51), voi(52), voi(53), voi(54), voi(55), voi(56), voi(57), voi(58), voi(59), voi(60), voi(61), voi(62), voi(63), voi(64), voi(65),
		voi(66), voi(67), voi(68), voi(69), voi(70), voi(71), voi(72), voi(73), voi(74), voi(75), voi(76), voi(77), voi(78), voi(79), voi(80),
		voi(81), voi(82), voi(83), voi(84), voi(85), voi(86), voi(87), voi(88), voi(89), voi(90), voi(91), voi(92), voi(93), voi(94), voi(95),
		voi(96), voi(97), voi(98), voi(99), voi(100), voi(101), voi(102), voi(103), voi(104), voi(105), voi(106), voi(107), voi(108), voi(109), voi(110),
		voi(111), voi(112), voi(113), voi(114), voi(115), voi(116), voi(117), voi(118), voi(119), voi(120), voi(121), voi(122), voi(123), voi(124), voi(125),
		voi(126), voi(127), voi(128), voi(129), voi(130), voi(131), voi(132), voi(133), voi(134), voi(135), voi(136), voi(137), voi(138), voi(139), voi(140),
		voi(141), voi(142), voi(143), voi(144), voi(145), voi(146), voi(147), voi(148), voi(149), voi(150), voi(151), voi(152), voi(153), voi(154), voi(155),
		voi(156), voi(157), voi(158), voi(159), voi(160), voi(161), voi(162), voi(163), voi(164), voi(165), voi(166), voi(167), voi(168), voi(169), voi(170),
	};

	static Velroren.AudioTable bgm(int no) { return new Velroren.AudioTable(string.Format("bgm/bgm{0:D2}", no), Velroren.AudioTable.AFLG_BGM); }
	static Velroren.AudioTable se(int no) { return new Velroren.AudioTable(string.Format("se/se{0:D2}", no), Velroren.AudioTable.AFLG_SE); }
	static Velroren.AudioTable voi(int no) { return new Velroren.AudioTable(string.Format("voice/bvoi{0:D3}", no), Velroren.AudioTable.AFLG_VOI); }
}
}
