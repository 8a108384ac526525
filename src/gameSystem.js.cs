/*
 * Declares the shared working state of the nested GameLib class as a large set of public arrays,
 * strings, StringBuilders and Unity object slots, with no methods or properties in front of them,
 * so any code holding the instance reads and writes them directly. Every field gets its default
 * contents when a GameLib instance is constructed: numeric arrays start at zero, bool arrays at
 * false, and string, GameObject and jagged-row slots at null. Rectangular arrays such as sbyte[,]
 * are fully allocated here. Jagged arrays such as short[][] get only their outer array, so each
 * row must be assigned before it is indexed. The fixed lengths are the only bounds, and an index
 * outside them throws IndexOutOfRangeException.
 */
using System.Text;
using UnityEngine;

public partial class gameSystem
{
    public partial class GameLib
    {
        /////////////////////////////////////////////////////////////
        //
        // 変数宣言部
        //
        /////////////////////////////////////////////////////////////

        //--------------
        //　汎用変数
        //--------------
        public sbyte[] local_buff = new sbyte[1024];
        /// <summary>
        /// Elements start as null, not string.Empty as in dia_sub_str. Concatenating an unassigned
        /// element yields the other operand, but reading a member such as Length on it throws
        /// NullReferenceException.
        /// </summary>
        public string[] soft_label = new string[2];	/* スクリプトラベルに定義している文字列。添え字はスクリプトマッピング */
        /// <summary>
        /// sbyte holds only -128 to 127, so a menu number above 127 has to be cast and wraps, for
        /// example (sbyte)200 becomes -56 in an unchecked context.
        /// </summary>
        public sbyte[] menu_return = new sbyte[2];		/* メニューで決定をした次のメニューを取得 ([0]１Ｐ　[1]２Ｐ) */
        public sbyte[] menu_end = new sbyte[2];			/* メニュー処理の終了を告げる変数セット用 ([0]１Ｐ　[1]２Ｐ) */
        /// <summary>
        /// Has two entries, the same length as menu_return and menu_end, so one index 0 or 1 stays
        /// in range across all three arrays.
        /// </summary>
        public sbyte[] c_menu_return = new sbyte[2];	/* メニュー処理レベル２用の１つ前のメニューナンバー退避用 */

        //----------------
        //　ジョイパッド
        //----------------
        public long[] _joyCnterOld = new long[6];

        //--------------------
        //　テクスチャー管理
        //--------------------
        public bool[] texture_load_flg = new bool[200];

        //--------------
        //　メッセージ
        //--------------
        public string[] dia_sub_str = new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };

        //--------------------
        //　ＳＡＶＥ　ＤＡＴＡ
        //--------------------
        public sbyte[] sys_save = new sbyte[256];

        //-----------------
        //　戦闘用データ
        //-----------------
        public short[] btl_act_que_tbl = new short[12];
        /// <summary>
        /// Most btl_chr_* and related battle arrays in this file have 12 entries, so a single index
        /// 0..11 stays in range across them; btl_emy_no, btl_mst_zoku and the other six-entry
        /// tables stop at 5.
        /// </summary>
        public short[] btl_chr_pos = new short[12];

        /* 移動エリア */
        public short[] btl_chr_area = new short[12];
        /// <summary>
        /// These coordinate arrays are short, so each value is limited to -32768..32767, and a
        /// wider result wraps when cast, for example (short)40000 becomes -25536.
        /// </summary>
        public short[] btl_chr_down_x = new short[12];
        public short[] btl_chr_down_y = new short[12];
        public short[] btl_chr_top_y = new short[12];
        public short[] btl_chr_cen_x = new short[12];
        public short[] btl_chr_cen_y = new short[12];
        public short[] btl_chr_move_x = new short[12];
        public short[] btl_chr_move_y = new short[12];

        //-------------
        //　マップ
        //-------------

        /* ＥＮＥＭＹ情報 */
        public sbyte[][] map_emy_data = new sbyte[254][];	/* 254 = emy 254個分 */
        /// <summary>
        /// As with map_emy_data, only the outer 254-slot array is created, and each row is null
        /// until an sbyte[] is assigned to it.
        /// </summary>
        public sbyte[][] map_ex_data = new sbyte[254][];	/* 追加用ワーク フラグ 254個分(砲台とか固定フロアで使用) */
        /// <summary>
        /// Has the same 254-row length as map_emy_data and map_ex_data, so a row index valid for
        /// one is valid for the others; its rows are short[] and start null.
        /// </summary>
        public short[][] map_ex_data_hit = new short[254][];

        //----------------------------
        //　画面スクロール
        //----------------------------

        /* スクロール情報 */
        public int[] v2_scr_x = new int[2];
        /// <summary>
        /// Every v2_scr_* field has two entries, the same two-entry layout as menu_return.
        /// Positions, min and max bounds, sizes and offsets all start at zero when the instance is
        /// built.
        /// </summary>
        public int[] v2_scr_y = new int[2];
        public int[] v2_scr_min_x = new int[2];
        public int[] v2_scr_min_y = new int[2];
        public int[] v2_scr_max_x = new int[2];
        public int[] v2_scr_max_y = new int[2];
        public int[] v2_scr_put_size_x = new int[2];
        public int[] v2_scr_put_size_y = new int[2];
        public int[] v2_scr_ofs_x = new int[2];
        public int[] v2_scr_ofs_y = new int[2];
        public int[] v2_scr_put_dot_size_x = new int[2];
        public int[] v2_scr_put_dot_size_y = new int[2];

        /* ミニマップスクロール情報 */
        public int[] v2_mini_scr_x = new int[2];
        /// <summary>
        /// The mini-map set repeats the two-entry layout of the main scroll fields but has no min,
        /// max or offset entries of its own.
        /// </summary>
        public int[] v2_mini_scr_y = new int[2];
        public int[] v2_mini_scr_put_size_x = new int[2];
        public int[] v2_mini_scr_put_size_y = new int[2];
        public int[] v2_mini_scr_put_dot_size_x = new int[2];
        public int[] v2_mini_scr_put_dot_size_y = new int[2];

        /* 停止情報 */
        public short[][] scr_stop = new short[50][];

        //-----------------
        //　汎用変数
        //-----------------

        /* ストーリー初期変数準備 */
        public string[] any_str = new string[4];		/* 汎用文字列 */

        /* メッセージ情報 */
        public string diaStr = string.Empty;

        /* サブメッセージ情報 */
        public string diaSubStr = string.Empty;

        //---------------------
        //　テクスチャー管理
        //---------------------
        public short[] all_ptn = new short[4656];

        /* アニメパターン */
        public short[] all_idx = new short[1164];

        /* 画像インデックス格納 */
        public sbyte[] img_type_tbl = new sbyte[60];		/* 画像タイプを格納するバッファ */
        /// <summary>
        /// Holds 1200 signed bytes, so a stored value is read back signed: a byte pattern of 255
        /// reads as -1.
        /// </summary>
        public sbyte[] resDat = new sbyte[1200];

        //--------------
        //　描画
        //--------------
        public short[] efe_draw_slide_x = new short[32];	/* スライド ｘ */
        /// <summary>
        /// efe_draw_slide_x and efe_draw_slide_spd both hold 32 entries, so one index 0..31 reaches
        /// a position and its speed.
        /// </summary>
        public short[] efe_draw_slide_spd = new short[32];/* スライド 速度 */

        //--------------
        //　移動
        //--------------
        public short[] mov_yuka_x = new short[2];
        /// <summary>
        /// mov_yuka_x, mov_yuka_y and mov_yuka_chk_chr each hold two shorts, all zero at
        /// construction.
        /// </summary>
        public short[] mov_yuka_y = new short[2];
        public short[] mov_yuka_chk_chr = new short[2];

        /* 無限大地延長線クリア時の特殊足場移動 ([0]１Ｐ　[1]２Ｐ) */
        public sbyte[] trwWlk = new sbyte[2];	/* ０：足場なし　１：足場あり */

        //-------------
        //　汎用
        //-------------
        public sbyte[] any_buff = new sbyte[524288];		/* 1024*512 汎用バッファ 画像展開用遅延フラグ格納にも */

		//-----------------
		//	ショップ
		//-----------------
        public short[] shop_item_list = new short[450];		/* リスト */
        /// <summary>
        /// Is int rather than short, so a price can reach 2,147,483,647 instead of stopping at
        /// 32,767; its length of 450 matches shop_item_list and have_item_list.
        /// </summary>
        public int[] shop_price_list = new int[450];		/* 値段ワーク */
        /// <summary>
        /// sbyte caps a count at 127, and a count of 128 stored through an unchecked cast becomes
        /// -128.
        /// </summary>
        public sbyte[] shop_buy_num_list = new sbyte[450];	/* 個数 */

        //------------------------------
        //　キャラクター終了時要求データ
        //------------------------------
        public sbyte[,] chr_ani_end_req = new sbyte[49, 3];

        //------------------------------
        //　オブジェクト終了要求データ
        //------------------------------
        public int[,] obj_ani_end_req_dat = new int[49, 2];			/* アニメーション要求データ */
        /// <summary>
        /// Runs parallel to the 49 rows of obj_ani_end_req_dat. The names here start null, while
        /// the int[49,2] table beside it is fully allocated with zeros.
        /// </summary>
        public string[] obj_ani_end_req_name = new string[49];		/* ストーリー名 */

        //---------------
        //　戦闘用工房
        //---------------
        public ObjAniReq[] btl_obj_ani_req = new ObjAniReq[49];

        //------------
        //　アイテム
        //------------
        public short[] have_item_list = new short[450];		/* 持ちアイテムリスト [0-299]煙剣銃指輪杖爪その他キーアイテム、[300-354]道具屋アイテム、[355-444]武器屋アイテム */

        //-----------
        //　マップ
        //-----------
        public sbyte[][] map_worp = new sbyte[100][];		/* 状態(1)Ｘ座標(1)Ｙ座標(1)総ドット幅(4)総ドット高さ(4)イメージファイルナンバー(1)アニメ向き(1)高さ(1)高さタグ(1)各パラメータ個数(1)各パラメータ詳細(e) */

        //-----------
        //　汎用
        //-----------
        public short[] tmp_hensu = new short[267];		/* 一時退避ワーク */

        //--------------
        //　ＳＡＶＥ
        //--------------
        public short[][] sav_tmp_dat = new short[3][];		/* セーブデータからのコンバートデータ退避用 */
        /// <summary>
        /// Like sav_tmp_dat, has three outer slots whose rows start null. Once a string row is
        /// assigned, its elements also start as null rather than empty strings.
        /// </summary>
        public string[][] sav_tmp_dat_name = new string[3][];	/* セーブデータからのコンバートデータ退避用＜８バイト文字列＞ */

        //----------------
        //　ブレインモード
        //----------------
        public short[] bh_item_list = new short[115];		/* 持ちアイテムリスト */

        /// <summary>
        /// Thirteen signed-byte entries, all zero at construction.
        /// </summary>
        public sbyte[] opt_cur = new sbyte[13];

        /* 同調の使用回数カウント */
        public sbyte[] auto_brain_hosei_chk = new sbyte[5];

        /* 自動行動時間 */
        public sbyte[] brain_action_time = new sbyte[5];	/* (1/44sec単位) */

        /* 固定名前の表示 */
        public string[] ply_name_tbl = new string[8];

        /* 初期ブレインモードの行動パターン */
        public sbyte[,] job_brain_tbl = new sbyte[6, 14];

        /* 戦闘開始時の並び順を表示用に二次元から一次元配列化 */
        public sbyte[] sort_chr_tbl = new sbyte[5];

        /* ブレイン＞ウィザード固定名字 */
        public short[] input_name = new short[5]; /* エディット箇所 */

        //---------------------
        //　マップ　アイテム数Ｕ管理用ワーク
        //---------------------
        public sbyte[][] map_item_max_keep_tbl = new sbyte[4][];	/* マップ制限タグ順に(アイテム/エネ/体力/精神)管理 */

        /// <summary>
        /// Holds 32 map numbers as sbyte, so no map number above 127 fits without wrapping.
        /// </summary>
        public sbyte[] tbox_map_idx_tbl = new sbyte[32];   /* アイテム制限中のマップナンバー */

        /* アイテムデータの準備 */
        //----------------------
        public short[][] map_mon_put_dat = new short[6][];	/* 配置モンスター「ナンバー(2)Ｘ(2)Ｙ(2)」×6体分 ＜マップ用モンスターデータ＞ */
        /// <summary>
        /// Holds three shorts, matching the three outer slots of map_mon_pat_tbl.
        /// </summary>
        public short[] map_mon_use_img = new short[3];		/* 0:使用このマップで使用するグラフィックイメージパターンナンバー */
        /// <summary>
        /// Is jagged, so its three rows are null until assigned.
        /// </summary>
        public short[][] map_mon_pat_tbl = new short[3][];	/* 1:コード */
        //2:モンスターグループ書き込み形式管理テーブル */

        //-----------------------
        //　モンスター実データ管理
        //-----------------------	
        public int[][] monster_dat_tbl = new int[6][];		/* [0]:戦闘に用いるモンスター基本ステータス 
															[1]:戦闘に用いるモンスター実データ（偏り処理後） 

															[2]:戦闘に用いるモンスター実データ（個体差振り分け後・バックアップ）
															[3]:戦闘に用いるモンスター実データ（個体差振り分け前・ＯＲＧTABLE)
															[4]:実データのステータスと個別ステータス割り振りとを比較
															[5]:モンスター固有ステータty２(Int Cut 等の基本値用テーブル。用了)
														*/
        public int[] monster_dat_tbl_uni = new int[18];		/* モンスター固有ステータス */

        //------------
        //　戦闘用
        //------------
        public short[] now_monster_group_tbl = new short[6];	/* 配置成功した番号をモンスターグループ番号順に格納ワーク */

        /* 全体エフェクト等に用いる */
        public int[] efe_para_fix = new int[4];			/* モンスターグループ出力時等の位置オフセット用退避ワーク */

        /* 個人エフェクト等に用いる */
        public int[] e_pos = new int[2];			/* ０：オフセットされたＸ座標　１：オフセットされたＹ座標 */

        //-----------
        //　絵
        //-----------
        public short[][] _tex_size = new short[300][];	/* pat(1)m_id(1)width(2)height(2)x(2)y(2)adj_x(2)adj_y(2) */
        /// <summary>
        /// Has 256 entries, one for each value a byte index 0..255 can take. long is 64-bit, so a
        /// value up to 4,294,967,295 stays positive, where an int would turn negative above
        /// 2,147,483,647.
        /// </summary>
        public long[] crc_table = new long[256];			/* ＣＲＣ用ルックアップテーブル */

        //---------------
        // アイテム用
        //---------------
        public short[] getItem = new short[12];		/* モンスターが落としたアイテムリクエストバッファ */

        //-----------
        //　絵
        //-----------
        public short[] image_ptn = new short[100];		/* ボタンの外枠格納バッファ ＊ */

        //---------------------
        // 戦闘後の装備変更用
        //---------------------
        public short[] keep_wep_tbl = new short[6];		/* 削除した武器を格納 */
        /// <summary>
        /// keep_wep_tbl, keep_amr_tbl and keep_ace_tbl each hold six shorts, so one index 0..5
        /// addresses the same slot in all three.
        /// </summary>
        public short[] keep_amr_tbl = new short[6];		/* 削除した防具を格納 */
        public short[] keep_ace_tbl = new short[6];		/* 削除した装飾を格納 */

        //-------------
        // 戦闘後差分
        //-------------
        public int[] ret_btl_pha = new int[5];			/* 戦闘開始時のＨＰ、ＳＰをセーブ */

        //-------------
        // 盗み
        //-------------
        public short[] steal_item_no = new short[6];		/* 盗むと決定したアイテムナンバーをセーブ */

        //-----------
        // 各戦闘用
        //-----------

        /* 火炎連弾用 */
        public short[] kasan_sp_num = new short[5];		/* 攻撃が決まった時点の残ＳＰ */
        /// <summary>
        /// Five sbyte counters that start at zero; a count can reach 127, and one more increment in
        /// unchecked code wraps it to -128.
        /// </summary>
        public sbyte[] guilty_amr_cnt = new sbyte[5];		/* 保険金武器カウント用 */

        //-------------
        // モンスター
        //-------------
        public short[] btl_emy_no = new short[6];		/* 戦闘で使われているエネミーナンバー */ //skill.js siru用 使わなくてもクリア
        /// <summary>
        /// Has six rows to match the six-entry btl_emy_no; each row is null until a short[] is
        /// assigned.
        /// </summary>
        public short[][] btl_emy_pos_ofs = new short[6][];	/* 配置成功した位置補正値退避ワーク（０：Ｘ値　１：Ｙ値　＜負：左、上＞） */

        //-------------
        // スキル
        //-------------
        public short[][] btl_get_skill = new short[5][];		/* 戦闘中獲得スキル(５人分)[0:スキル [1:量) */
        /// <summary>
        /// Has seven rows, one more than the six-row enemy tables; ran_move_wait also has seven
        /// entries, so the same index fits both. The rows start null.
        /// </summary>
        public short[][] ran_move_tag_pos = new short[7][];	/* 移動停止時の目標をセット（順は逆順 0や1は最左、最左の一つ前とかになる）＜[0]:味方最左 [1]最右[2]:敵最左 [3]:最右[4]:畜と火炎両方向け最左[5]:[6]:畜と火炎両方向け最右＞ */

        //-------------
        // 畜生餓鬼
        //-------------
        public short[] kabau_chr_idx = new short[5];		/* 蓄生餓鬼のターゲット */

        //-------------
        // 味方
        //-------------
        public short[] get_mon_img_idx = new short[2];	/* 変身後の到達モンスター番号を退避 [0]使用するメイン画像、[1]到達モンスター番号 */

        //-------------------
        // フィールド　戦闘
        //-------------------
        public short[] mon_set_area_tbl = new short[6];	/* 配置可能エリア */

        //-------------
        // 画像
        //-------------
        public sbyte[] req_sound = new sbyte[2];			/* サウンドリクエスト */
        /// <summary>
        /// An outer array of four sbyte rows, each null until allocated; lvup_ani below has the
        /// same shape.
        /// </summary>
        public sbyte[][] lvup_cnt = new sbyte[4][];		/* [4]前衛時ターゲットの色に合わせられるように拡張します[1]数値レベルアップの演出に用いる[2]ゲージレベルアップ演出用[3]ゲージレベルアップ演出用のバー位置残参照ｘ退避ワーク */
        public sbyte[][] lvup_ani = new sbyte[4][];		/* 0レベル画像のｙ座標実データ格納用 1：剣飛行ｙ 2レベル文字スクロール位置 3：地平線位置など */
        /// <summary>
        /// Five entries, the same count as btl_get_skill, kasan_sp_num and the other five-entry
        /// tables.
        /// </summary>
        public sbyte[] get_skill_tbl_idx = new sbyte[5];	/* 獲得したスキルキー位置 */

        //-----------------------
        // モンスター差分
        //-----------------------
        public sbyte[][] btl_mon_ev_cnt = new sbyte[6][];	/* モンスター選択用カウンタ */

        //------------
        // 戦闘用
        //------------
        public sbyte[][][] btl_dam_moji = new sbyte[180][][];	/* 漢字配列で良いのでは・・・ひらがな、数字等分　全部漢字で対応できるようにダメージをまず最初に画像化は保留 */
        public sbyte[] ran_move_wait = new sbyte[7];		/* 移動の完了判断 */

        /* 畜生餓鬼用 */
        public sbyte[] kabau_target_idx = new sbyte[5];	/* そのキャラのターゲット */
        public sbyte[] kabau_dam_draw_wait = new sbyte[5];	/* ダメージ・癒し表示待ち 0:待たない */

        public sbyte[] eishou_efe_buf_keep = new sbyte[5];	/* 栄唱エフェクトカウント退避 */

        //-----------
        // モンスター 
        //-----------
        public sbyte[] btl_emy_atk_tag = new sbyte[6];	/* モンスターの攻撃用カウンタ */
        /// <summary>
        /// Five sbyte entries that start at zero, so an order read before anything is saved comes
        /// back as all zeros.
        /// </summary>
        public sbyte[] keep_chr_narabi = new sbyte[5];	/* 戦闘前の位置を退避　＜消去もありえる＞ */

        //------------------
        // ＨＰ変動表示用
        //------------------
        public sbyte[] stat_icon_draw_time = new sbyte[6];	/* 各キャラの耐性用リング表示時間設定 */
        /// <summary>
        /// The bool rows start null rather than false. The six outer entries exist, but
        /// steal_end_chk[i][j] throws until row i is assigned.
        /// </summary>
        public bool[][] steal_end_chk = new bool[6][];	/* 盗み終了のフラグ */
        /// <summary>
        /// Has the same shape as steal_end_chk: six outer entries with null bool rows.
        /// </summary>
        public bool[][] btl_mon_ev_chk = new bool[6][];	/* 行動差分用 */

        /// <summary>
        /// A plain bool[6], fully allocated with every entry false at construction, unlike the
        /// jagged bool tables above it.
        /// </summary>
        public bool[] dam_bar_write_flg = new bool[6];			/* 物理攻撃範囲表示回避用 */
        public bool[] dam_tenmetu_flg = new bool[6];			/* 点滅表示回避用 */

        //-------------
        // 盗み
        //-------------
        public string[] steal_msg = new string[6];		      /* 盗んだ盗まなかったメッセージ格納　ワーク */

        //------------
        // 武器変更用
        //------------
        public string[] keep_res_msg = new string[12];

        //-----------
        // 戦闘残り
        //-----------
        public int[] get_exp_over = new int[5];		/* 必要獲得経験値 */

        /// <summary>
        /// Six shorts, the same count as btl_emy_no and the outer btl_emy_pos_ofs.
        /// </summary>
        public short[] mst_img_tbl = new short[6];		/* 使用中のモンスターグラフィックナンバー */


        /* step.2-1 */
        public int[] btl_chr_ptn = new int[12];

        /* ステータス */
        public int[] btl_chr_hp = new int[12];
        /// <summary>
        /// Is int rather than short, so an HP value above 32,767 fits; btl_chr_hp, btl_chr_hp_write
        /// and btl_chr_hp_max all have 12 entries.
        /// </summary>
        public int[] btl_chr_hp_write = new int[12];
        public int[] btl_chr_hp_max = new int[12];
        /// <summary>
        /// The SP set mirrors HP, with current, maximum and write values in three 12-entry int
        /// arrays.
        /// </summary>
        public int[] btl_chr_sp = new int[12];
        public int[] btl_chr_sp_max = new int[12];
        public int[] btl_chr_sp_write = new int[12];
        /// <summary>
        /// Each int holds 32 bits, so btl_chr_flg, btl_chr_flg2 and btl_chr_flg3 together give 96
        /// bit positions per index.
        /// </summary>
        public int[] btl_chr_flg = new int[12];
        public int[] btl_chr_flg2 = new int[12];
        public int[] btl_chr_flg3 = new int[12];
        public int[] dam_keep_tbl = new int[12];
        /// <summary>
        /// The stat columns from here down are short, so each tops out at 32,767. A sum such as str
        /// plus add_str computed in int and cast back wraps past that, for example 30000 + 5000
        /// becomes -30536.
        /// </summary>
        public short[] btl_chr_str = new short[12];
        public short[] btl_chr_str2 = new short[12];
        public short[] btl_chr_atk2 = new short[12];
        public short[] btl_chr_def = new short[12];
        public short[] btl_chr_def2 = new short[12];
        public short[] btl_chr_vit = new short[12];
        public short[] btl_chr_mnd = new short[12];
        public short[] btl_chr_mnd2 = new short[12];
        public short[] btl_chr_mdef = new short[12];
        public short[] btl_chr_mdef2 = new short[12];
        public short[] btl_chr_agl = new short[12];
        public short[] btl_chr_agl2 = new short[12];
        /// <summary>
        /// Is int, wider than the short stat columns around it, and gives 32 bit positions per
        /// index.
        /// </summary>
        public int[] btl_chr_stat = new int[12];
        public short[] btl_chr_size = new short[12];
        public short[] btl_chr_turn = new short[12];
        public short[] btl_chr_skill = new short[12];
        public short[] btl_chr_img_no = new short[12];
        public short[] btl_chr_col_no = new short[12];
        public short[] btl_chr_img_idx = new short[12];
        /// <summary>
        /// The add columns come in two matching sets of five, str, def, agl, mnd and mdef, the
        /// second set carrying the suffix 2.
        /// </summary>
        public short[] btl_chr_add_str = new short[12];
        public short[] btl_chr_add_def = new short[12];
        public short[] btl_chr_add_agl = new short[12];
        public short[] btl_chr_add_mnd = new short[12];
        public short[] btl_chr_add_mdef = new short[12];
        public short[] btl_chr_add_str2 = new short[12];
        public short[] btl_chr_add_def2 = new short[12];
        public short[] btl_chr_add_agl2 = new short[12];
        public short[] btl_chr_add_mnd2 = new short[12];
        public short[] btl_chr_add_mdef2 = new short[12];
        /// <summary>
        /// The _keep set covers str, def, mnd, mdef and agl, the same five stats as the add
        /// columns, with no vit entry.
        /// </summary>
        public short[] btl_chr_str_keep = new short[12];
        public short[] btl_chr_def_keep = new short[12];
        public short[] btl_chr_mnd_keep = new short[12];
        public short[] btl_chr_mdef_keep = new short[12];
        public short[] btl_chr_agl_keep = new short[12];
        public short[] btl_chr_width = new short[12];
        public short[] btl_chr_height = new short[12];
        public float[] btl_chr_pos_ofsz = new float[12];
        public short[] btl_chr_alpha = new short[12];
        /// <summary>
        /// btl_chr_alpha is short while btl_chr_alpha_now is float; both have 12 entries.
        /// </summary>
        public float[] btl_chr_alpha_now = new float[12];
        /// <summary>
        /// These rectangular [12,3] float arrays are fully allocated with 36 zeros each, so
        /// btl_chr_scale starts at a scale of 0 on all three axes, not 1.
        /// </summary>
        public float[,] btl_chr_col = new float[12, 3];
        public float[,] btl_chr_scale = new float[12, 3];
        public float[,] btl_chr_scale_kp = new float[12, 3];
        public short[] btl_chr_keep_move_x = new short[12];
        public short[] btl_chr_keep_move_y = new short[12];
        /// <summary>
        /// Is jagged, with 12 outer slots and every row null until assigned.
        /// </summary>
        public short[][] btl_chr_move_req_pos = new short[12][];
        public short[] btl_chr_ptn_chg = new short[12];

        //goブル　エフェクト時にも使用
        public GameObject[] btl_efe_obj_id = new GameObject[8];
        /// <summary>
        /// The GameObject slots start null. btl_efe_obj_id holds 8, this array 6, and
        /// btl_efe_obj_id_tag 11.
        /// </summary>
        public GameObject[] btl_efe_obj_id_emy = new GameObject[6];

        //説明表示用  ＜対象候補＞
        public GameObject[] btl_efe_obj_id_tag = new GameObject[11];

        /// <summary>
        /// Each of the five sbyte[][] tables from here has 12 null rows; only the outer arrays
        /// exist at construction.
        /// </summary>
        public sbyte[][] btl_chr_move_req_mode = new sbyte[12][];
        public sbyte[][] btl_chr_req_mov_dat = new sbyte[12][];
        public sbyte[][] btl_chr_stat_counter = new sbyte[12][];
        public sbyte[][] btl_stat_chk_start_cnt = new sbyte[12][];
        public sbyte[][] btl_stat_chk_max_cnt = new sbyte[12][];
        public sbyte[] btl_chr_skill_tag = new sbyte[12];
        public sbyte[] btl_chr_lv = new sbyte[12];
        public sbyte[] btl_mst_tag_thk = new sbyte[6];
        public sbyte[] btl_mst_zoku = new sbyte[6];
        public sbyte[] btl_mst_skl_tbl_no = new sbyte[6];
        public sbyte[] btl_ref_draw_time = new sbyte[12];
        public sbyte[] skill_fore_use_flg = new sbyte[6];
        public sbyte[] btl_chr_vector = new sbyte[12];
        public sbyte[] over_kill_num = new sbyte[12];
        /// <summary>
        /// The sign of the value carries the meaning, so the signed sbyte type is required, since
        /// an unsigned byte could not hold the negative case.
        /// </summary>
        public sbyte[] btl_chr_ptn_chg_req = new sbyte[12];	//＜０：なし　正：同調ポーズ負：変身ポーズ＞
        public sbyte[] renkei_atk_chr_idx = new sbyte[12];

        /// <summary>
        /// Four bool[12] arrays, with every flag false at construction.
        /// </summary>
        public bool[] nor_atk_hit_flg = new bool[12];
        public bool[] nor_atk_cri_flg = new bool[12];
        public bool[] renkei_atk_hit_flg = new bool[12];
        public bool[] renkei_atk_clr_flg = new bool[12];

        public short[] use_zoku_tbl = new short[4];
        /// <summary>
        /// Rectangular request tables, each with 30 rows. Alpha has 5 columns, color 7, trans 6,
        /// rotate 4 and scale 6, and all are zero-filled at construction.
        /// </summary>
        public short[,] btl_chr_alpha_req = new short[30, 5];
        public short[,] btl_chr_color_req = new short[30, 7];
        public short[,] btl_chr_trans_req = new short[30, 6];
        /// <summary>
        /// This float-vector companion of btl_chr_trans_req keeps the same 30 rows with two
        /// columns, and each Vector3 starts at (0,0,0).
        /// </summary>
        public Vector3[,] btl_chr_trans_reqf = new Vector3[30, 2];
        public short[,] btl_chr_rotate_req = new short[30, 4];
        /// <summary>
        /// Each element starts as default(Quaternion), with all four components zero, which differs
        /// from Quaternion.identity (0,0,0,1).
        /// </summary>
        public Quaternion[,] btl_chr_rotate_reqf = new Quaternion[30, 2];
        public short[,] btl_chr_scale_req = new short[30, 6];
        /// <summary>
        /// A 6 by 6 float table of 36 values, all zero at construction.
        /// </summary>
        public float[,] btl_chr_pos_dat = new float[6, 6];
        /// <summary>
        /// Twelve Vector3 sizes, each (0,0,0) until set.
        /// </summary>
        public Vector3[] btl_chr_obj_size = new Vector3[12];

        //３人目のスキルが出るかどうかチェック用
        public short[][] btl_chr_jskill_per = new short[5][];
        /// <summary>
        /// Five entries, as in btl_chr_ofs_y, btl_chr_ofs_x and the five outer rows of
        /// btl_chr_jskill_per.
        /// </summary>
        public short[] btl_chr_senjyutu_set = new short[5];
        public short[] btl_chr_ofs_y = new short[5];
        public short[] btl_chr_ofs_x = new short[5];
        /// <summary>
        /// req_dam_tbl_num, req_dam_tbl and btl_tag_set_tbl all have 180 entries, so one index
        /// 0..179 reaches a count, its row and a tag; the req_dam_tbl rows start null.
        /// </summary>
        public int[] req_dam_tbl_num = new int[180];	//＜移動以外の要求データ最大１８０まで＞
        public short[][] req_dam_tbl = new short[180][];	//＜１２＞
        public short[] btl_tag_set_tbl = new short[180];	//＜１８０種類＞
        /// <summary>
        /// Six rows, each null until assigned.
        /// </summary>
        public short[][] btl_emy_skill = new short[6][];
        public sbyte[] btl_chr_death_turn = new sbyte[6];
        /// <summary>
        /// Six names, each null until assigned.
        /// </summary>
        public string[] btl_mon_name = new string[6];
        public int[] btl_chr_drain_damage = new int[12];
        public short[] btl_chr_ptn_cancel_cnt = new short[5];

        public short[] btl_chr_stat_chg_flg = new short[12];
        /// <summary>
        /// sbyte per-index values cover 0..100 and stop at 127.
        /// </summary>
        public sbyte[] btl_chr_rijene_per = new sbyte[12];	//＜生命再生＞
        public sbyte[] btl_chr_mrijene_per = new sbyte[12];	//＜精神再生＞
        public sbyte[] btl_chr_nor_atk_plus = new sbyte[12];	//＜通常攻撃時の行動力＞
        public short[] btl_mst_thk = new short[6];	//＜モンスター存在値格納＞

        /// <summary>
        /// The int counters have 12 entries, keep_act_que_tbl is [12,2], and btl_act_que_tbl_back
        /// has 12, all matching btl_act_que_tbl.
        /// </summary>
        public int[] btl_act_que_time_cnt = new int[12];
        public short[,] keep_act_que_tbl = new short[12, 2];
        public short[] btl_act_que_tbl_back = new short[12];

        public bool[] kp_small_emy_flg = new bool[6];

        /////-----------------/キャラクター 移動用
        public int[] MoveChr = new int[16];
        /// <summary>
        /// The movement block has 16 sets: MoveChr and the move_* per-set arrays hold 16 entries,
        /// while most wk_move_* working arrays below hold 20.
        /// </summary>
        public int[] move_pos_idx = new int[16];
        public int[] move_pos_cnt = new int[16];
        public int[] move_lop_flg = new int[16];
        public int[] move_wait_time = new int[16];
        public short[] move_chr_spd_mem = new short[16];	//＜移動の終わったキャラの元の速度の一瞬の退避場所＞

        /// <summary>
        /// Each move_* jagged table has 16 null rows. A row's length comes from whatever array is
        /// assigned to it, since none is fixed here.
        /// </summary>
        public short[][] move_pos_x = new short[16][];	//＜１６＝最大１６個の移動零セット可能＞
        public short[][] move_pos_y = new short[16][];	//＜一つのセットについては
        public short[][] move_spd = new short[16][];		//＜移動の零の数でさえあれば移動データ数は無制限
        public short[][] move_wait = new short[16][];	//＜ 8 * 足した数　＞
        public sbyte[][] move_muki = new sbyte[16][];
        public sbyte[][] move_jmp = new sbyte[16][];
        public sbyte[][] move_pyon_cnt = new sbyte[16][];
        public int[][] move_flg_set = new int[16][];
        public int[][] move_flg_clr = new int[16][];
        public sbyte[][] move_pyon_rot = new sbyte[16][];
        public sbyte[][] move_ang = new sbyte[16][];
        public sbyte[][] move_ang_cnt = new sbyte[16][];
        public sbyte[][] move_alpha = new sbyte[16][];
        public sbyte[][] move_alpha_time = new sbyte[16][];

        public sbyte[][] move_pyon_rot_frame = new sbyte[16][];
        public sbyte[][] move_draw_ofx = new sbyte[16][];
        public sbyte[][] move_draw_ofy = new sbyte[16][];
        public sbyte[][] move_blend_add = new sbyte[16][];
        public sbyte[][] move_blend_add_cnt = new sbyte[16][];
        public sbyte[][] move_blend_add_time = new sbyte[16][];
        /// <summary>
        /// These are int rather than sbyte or short, so z positions and speeds are not limited to
        /// 32,767.
        /// </summary>
        public int[][] move_pos_z = new int[16][];
        public int[][] move_zspd = new int[16][];
        public int[] move_alpha_obj = new int[16];
        public int[] move_alpha_now = new int[16];
        public int[] move_alpha_spd = new int[16];
        /// <summary>
        /// The blend base is sbyte, while the max, current and speed counters next to it are int.
        /// </summary>
        public sbyte[] move_blend_add_base = new sbyte[16];
        public int[] move_blend_add_cnt_max = new int[16];
        public int[] move_blend_add_cnt_now = new int[16];
        public int[] move_blend_add_spd = new int[16];

        /// <summary>
        /// Most wk_move_* arrays hold 20 entries, four more than the 16 sets of move_* tables.
        /// </summary>
        public short[] wk_move_pos_x = new short[20];
        public short[] wk_move_pos_y = new short[20];
        public short[] wk_move_spd = new short[20];
        public short[] wk_move_wait = new short[20];
        public sbyte[] wk_move_muki = new sbyte[20];
        public sbyte[] wk_move_jmp = new sbyte[20];
        public sbyte[] wk_move_pyon_cnt = new sbyte[20];
        public int[] wk_move_flg_set = new int[20];
        public int[] wk_move_flg_clr = new int[20];
        public sbyte[] wk_move_pyon_rot = new sbyte[20];
        /// <summary>
        /// Sits among the wk_ arrays but has the 16-row jagged shape of the move_* tables, each row
        /// null until assigned.
        /// </summary>
        public sbyte[][] move_pru_cnt = new sbyte[16][];	//＜移動用の小技用退避ワーク＞
        public sbyte[] wk_move_pru_cnt = new sbyte[20];
        public sbyte[] wk_move_ang = new sbyte[20];
        public sbyte[] wk_move_ang_cnt = new sbyte[20];
        public sbyte[] wk_move_alpha = new sbyte[20];
        public sbyte[] wk_move_alpha_time = new sbyte[20];

        public sbyte[] wk_move_pyon_rot_frame = new sbyte[20];
        public sbyte[] wk_move_draw_ofx = new sbyte[20];
        public sbyte[] wk_move_draw_ofy = new sbyte[20];
        public sbyte[] wk_move_blend_add = new sbyte[20];
        /// <summary>
        /// These two wk_ arrays have 16 entries rather than 20, so indexes 16 to 19, valid in the
        /// neighbouring wk_move_* arrays, throw here.
        /// </summary>
        public sbyte[] wk_move_blend_add_cnt = new sbyte[16];
        public sbyte[] wk_move_blend_add_time = new sbyte[16];
        /// <summary>
        /// These are int, like move_pos_z and move_zspd, so their range is wider than the short x
        /// and y working arrays.
        /// </summary>
        public int[] wk_move_pos_z = new int[20];
        public int[] wk_move_zspd = new int[20];

        /////----------------		//＜スキルの時止め用＞
        public short[][] time_stop_data = new short[8][];
        /// <summary>
        /// Thirty-six shorts, all zero at construction.
        /// </summary>
        public short[] tag_cur_pos = new short[36];	//＜中央に近い方を探し出す用ワーク＞

        /////------------------
        public short[] turn_command_set_chr = new short[5];

        /////------------------
        //＜エフェクト関係退避＞
        public sbyte[][][] move_efe_para = new sbyte[16][][];
        /// <summary>
        /// Effect, sound, fset, hset and cmd tables come in pairs: a 16-slot move_* version with
        /// one more array level and a 20-slot wk_move_* version. Only the outer arrays exist here.
        /// </summary>
        public sbyte[][] wk_move_efe_para = new sbyte[20][];
        public sbyte[][][] move_snd_para = new sbyte[16][][];
        public sbyte[][] wk_move_snd_para = new sbyte[20][];
        /// <summary>
        /// Has four array levels, and only the first exists at construction, so all three lower
        /// levels must be created before the deepest element is reached.
        /// </summary>
        public short[][][][] move_fset_para = new short[16][][][];
        public short[][][] wk_move_fset_para = new short[20][][];
        public short[][][][] move_hset_para = new short[16][][][];
        public short[][][] wk_move_hset_para = new short[20][][];
        public short[][][][] move_cmd_para = new short[16][][][];
        public short[][][] wk_move_cmd_para = new short[20][][];
        /// <summary>
        /// move_ptn_num has 16 null rows, while wk_move_ptn_num is a flat array of 20 shorts.
        /// </summary>
        public short[][] move_ptn_num = new short[16][];
        public short[] wk_move_ptn_num = new short[20];

        /////-------------
        //　戦闘シーン用据え置きカウンタ
        public short[] scr_btl_wait = new short[4];
        /// <summary>
        /// The scr_btl_wait group has four entries per field; scr_btl_wait and scr_btl_wait_chr are
        /// short, scr_btl_wait_dat and scr_btl_wait_label are int.
        /// </summary>
        public short[] scr_btl_wait_chr = new short[4];
        public int[] scr_btl_wait_dat = new int[4];
        public int[] scr_btl_wait_label = new int[4];

        /////----------------
        public int[] btl_que_chr_pos_ini = new int[12];
        public short[] toki_btl_act_ring_ico = new short[12];	//キャラクターリングアイコンワーク
        public short[] toki_btl_skl_use_select = new short[12];	//＜プレイバック用の戦闘中スキル選択時の退避ワーク＞

        /////---------------
        //　キャラクター
        public int[] gchr_atr_size_x = new int[150];
        /// <summary>
        /// The gchr_* arrays from here to gchr_blend_add_num hold 150 entries each, as does
        /// makFlgIdx, so one index 0..149 addresses one slot across all of them.
        /// </summary>
        public int[] gchr_atr_size_y = new int[150];
        public int[] gchr_flg = new int[150];
        public int[] gchr_flg2 = new int[150];
        public short[] gchr_x = new short[150];
        public short[] gchr_y = new short[150];
        /// <summary>
        /// The z values and their old, object, before and make counterparts are int, while the x
        /// and y values are short.
        /// </summary>
        public int[] gchr_z = new int[150];
        public short[] gchr_old_x = new short[150];
        public short[] gchr_old_y = new short[150];
        public int[] gchr_old_z = new int[150];
        public short[] gchr_object_x = new short[150];
        public short[] gchr_object_y = new short[150];
        public int[] gchr_object_z = new int[150];
        public short[] gchr_bef_x = new short[150];
        public short[] gchr_bef_y = new short[150];
        public int[] gchr_bef_z = new int[150];
        public short[] gchr_add_pru = new short[150];
        public sbyte[] gchr_add_pru_cnt = new sbyte[150];
        public sbyte[] gchr_rot_add = new sbyte[150];
        public sbyte[] gchr_rot_muki = new sbyte[150];
        /// <summary>
        /// The sbyte fields in this block stop at 127 and go down to -128.
        /// </summary>
        public sbyte[] gchr_image_num = new sbyte[150];
        public sbyte[] gchr_char_type = new sbyte[150];
        public sbyte[] gchr_muki = new sbyte[150];
        public sbyte[] gchr_move_muki = new sbyte[150];
        public sbyte[] gchr_move_type = new sbyte[150];
        public sbyte[] gchr_atr_type = new sbyte[150];
        public sbyte[] gchr_ofs_x = new sbyte[150];
        public sbyte[] gchr_ofs_y = new sbyte[150];
        public short[] gchr_make_x = new short[150];
        public short[] gchr_make_y = new short[150];
        public int[] gchr_make_z = new int[150];
        public short[] gchr_spd = new short[150];
        public sbyte[] gchr_ptn_cnt = new sbyte[150];
        public sbyte[] gchr_make_muki = new sbyte[150];
        public sbyte[] gchr_old_move = new sbyte[150];
        public sbyte[] gchr_think_cnt = new sbyte[150];
        public sbyte[] gchr_act_cnt = new sbyte[150];
        public sbyte[] gchr_muki_chg = new sbyte[150];
        public sbyte[] gchr_eve = new sbyte[150];
        public sbyte[] gchr_fuk = new sbyte[150];
        public sbyte[] gchr_fuk_mode = new sbyte[150];
        public sbyte[] gchr_fuk_move_cnt = new sbyte[150];
        public sbyte[] gchr_ang_cnt = new sbyte[150];
        public sbyte[] gchr_ang_idx = new sbyte[150];
        public sbyte[] gchr_ang = new sbyte[150];
        public sbyte[] gchr_make_ang = new sbyte[150];
        public short[] gchr_hp_max = new short[150];
        public short[] gchr_bas_spd = new short[150];
        public sbyte[] gchr_rot_add_frame = new sbyte[150];
        public sbyte[] gchr_rot_add_frame_add = new sbyte[150];
        public int[] gchr_add_z = new int[150];
        public int[] gchr_add_zspd = new int[150];
        public sbyte[] gchr_stp_cnt = new sbyte[150];
        public short[] gchr_hp = new short[150];
        public sbyte[] gchr_blend_add_cnt = new sbyte[150];
        public sbyte[] gchr_blend_add_num = new sbyte[150];

        /////---------------
        public short[] bupNum = new short[3];
        /// <summary>
        /// The bup* fields hold three entries each; bupOldNum and bupImg are sbyte, and the rest
        /// are short.
        /// </summary>
        public short[] bupPosX = new short[3];
        public short[] bupPosY = new short[3];
        public sbyte[] bupOldNum = new sbyte[3];
        public sbyte[] bupImg = new sbyte[3];
        public short[] bupCnt = new short[3];
        public short[] bupChr = new short[3];


        /////----------------
        public short[] mimic_idx_tbl = new short[8];


        //------------
        //　配置物
        //------------
        public sbyte[] worp_flg = new sbyte[100];
        /// <summary>
        /// The worp_* arrays hold 100 entries, as do makWorpIdx, worp_x_ofs, worp_y_ofs and the
        /// outer map_worp, so one index 0..99 stays in range across them.
        /// </summary>
        public short[] worp_x = new short[100];
        public short[] worp_y = new short[100];
        public int[] worp_atr_size_x = new int[100];
        public int[] worp_atr_size_y = new int[100];
        public sbyte[] worp_image_num = new sbyte[100];
        public sbyte[] worp_muki = new sbyte[100];
        public sbyte[] worp_height = new sbyte[100];
        public sbyte[] worp_para_cnt = new sbyte[100];
        /// <summary>
        /// Has 100 null rows, next to the sbyte worp_para_cnt.
        /// </summary>
        public int[][] worp_para = new int[100][];
        public sbyte[] worp_map_name = new sbyte[100];
        public sbyte[] worp_bit_num = new sbyte[100];

        /////----------------
        //　人型用
        public short[][] jinkei_pos_buf = new short[5][];
        /// <summary>
        /// Five rows, each null until assigned.
        /// </summary>
        public short[][] jinkei_mov_add = new short[5][];

        /////----------------
        //＜戦闘用＞
        //＜キャラクター(敵味方を含む)に引き継ぐ戦闘用時間記録＞

        public sbyte[] btl_req_wait_time = new sbyte[12];

        
		/////////////////////////////////////////////////////////////
		//
		//	共通バッファ
		//
		/////////////////////////////////////////////////////////////
		
		//--------------
		//　メニュー
		//--------------
		public string menu_title = string.Empty;
		
		//------------
		//　絵 位置
		//------------
		public int[] makFlgIdx	= new int[150];
		/// <summary>
		/// makWorpIdx matches the 100 worp slots, while makMstIdx holds 10 and makObjIdx 60.
		/// </summary>
		public int[] makWorpIdx	= new int[100];
		public int[] makMstIdx	= new int[10];
		public int[] makObjIdx	= new int[60];
		/// <summary>
		/// A single-entry array rather than a plain int, so every holder of the array reference
		/// sees a change to element 0.
		/// </summary>
		public int[] makMedalIdx= new int[1];
		/// <summary>
		/// Sixty-four ints, zero at construction.
		/// </summary>
		public int[] makParDat	= new int[64];
		
		//--------------
		//　スクリプト
		//--------------
		public sbyte[] scr_data = new sbyte[149950];
		public int[] scr_label = new int[200];
		/// <summary>
		/// Eight variable and flag arrays have a length of 2000. The short ones are scr_hensu,
		/// mem_hensu, mem_hensu_q and mem_hensu_btl, and the sbyte ones are scr_flg, mem_flg,
		/// mem_flg_q and mem_flg_btl, so an index 0..1999 is valid in all eight.
		/// </summary>
		public short[] scr_hensu = new short[2000];
		public short[] mem_hensu = new short[2000];
		public sbyte[] scr_flg = new sbyte[2000];
		public sbyte[] mem_flg = new sbyte[2000];
		public short[] mem_hensu_q = new short[2000];
		public sbyte[] mem_flg_q = new sbyte[2000];
		public short[] mem_hensu_btl = new short[2000];
		public sbyte[] mem_flg_btl = new sbyte[2000];
		/// <summary>
		/// Four strings, each null until assigned.
		/// </summary>
		public string[] scr_msg = new string[4];

		//--------------
		//　コード用
		//--------------
		public int[] ret_idx = new int[8];
		
		//--------------------
		//　コード用 中間
		//--------------------
		public short[][] uin_posi = new short[4][];
		/// <summary>
		/// rnd_msg_tmp has four null strings, and tefe_lock_tbl below holds 100 zeroed shorts.
		/// </summary>
		public string[] rnd_msg_tmp = new string[4];
		public short[] tefe_lock_tbl = new short[100];
		/// <summary>
		/// Its 30 null rows run parallel to the 30 null strings of top_msg.
		/// </summary>
		public short[][] top_msg_tbl = new short[30][];
		public string[] top_msg = new string[30];

		//---------------------
		//　コード用 最中間
		//---------------------
		public int[] msg_num = new int[10];
		/// <summary>
		/// The msg_if_jmp_* group holds two entries per field; msg_if_jmp_lavel_adr alone is short,
		/// and the rest are int.
		/// </summary>
		public int[] msg_if_jmp_map = new int[2];	//＜mapataribox angou[][]ではだめ＞
		public int[] msg_if_jmp_lavel = new int[2];
		public int[] msg_if_jmp_x = new int[2];
		public int[] msg_if_jmp_y = new int[2];
		public int[] msg_if_jmp_muki = new int[2];
		public short[] msg_if_jmp_lavel_adr = new short[2];
		
		//--------------
		//　メッセージ
		//--------------
		public int[] scr_msg_cnt = new int[4];
		
		//--------------------
		//　コード用 最終格納
		//--------------------
		public int[] code_put_work = new int[10];
		/// <summary>
		/// Runs parallel to the 10 ints of code_put_work, and its strings start null.
		/// </summary>
		public string[] code_put_work_str = new string[10];
		
		//--------------
		//　メニュー
		//--------------
		public string[] menu_one_page_data = new string[450];

		/////////////////////////////////////////////////////////////
		//
		//　メインＢＵＦＦＥＲ開始位置
		//
		/////////////////////////////////////////////////////////////
		
		//--------------------
		//＜Ｐｌｙ用スクリプト＞
		//--------------------
		public short[][][] ply_efe_data = new short[1][][];
		/// <summary>
		/// Every ply_* table in this block has an outer length of 1, so only index 0 is valid, and
		/// that single slot is null until assigned.
		/// </summary>
		public short[][][] ply_img_data = new short[1][][];
		public short[][][] ply_mov_data = new short[1][][];
		public short[][][] ply_rol_data = new short[1][][];
		public short[][][] ply_li_data = new short[1][][];
		public short[][][] ply_en_data = new short[1][][];
		public short[][][] ply_si_data = new short[1][][];
		public short[][][] ply_km_data = new short[1][][];
		public short[][][] ply_lip_data = new short[1][][];
		public sbyte[][] ply_img_no = new sbyte[1][];
		public sbyte[][] ply_cut_no = new sbyte[1][];
		public short[][][] line_cnt_keep = new short[1][][];
		/// <summary>
		/// The size tables are sbyte rows, so a size stored in them stops at 127.
		/// </summary>
		public sbyte[][] ply_efe_size = new sbyte[1][];
		public sbyte[][] ply_img_size = new sbyte[1][];
		public sbyte[][] ply_mov_size = new sbyte[1][];
		public sbyte[][] ply_rol_size = new sbyte[1][];
		public sbyte[][] ply_li_size = new sbyte[1][];
		public sbyte[][] ply_en_size = new sbyte[1][];
		public sbyte[][] ply_si_size = new sbyte[1][];
		public sbyte[][] ply_km_size = new sbyte[1][];
		public sbyte[][] ply_lip_size = new sbyte[1][];

		//----------------------
		//＜エフェクト管理部＞
		//----------------------
		public short[] efe_buff_data_efe_no = new short[100];
		/// <summary>
		/// The efe_buff_* arrays hold 100 entries, as do all_efe_time, efe_ply_mode, efe_ani_cnt
		/// and efe_ani_idx, so one buffer index 0..99 is valid in each.
		/// </summary>
		public short[] efe_buff_data_efe_file_no = new short[100];
		public sbyte[] efe_buff_data_wait_cnt = new sbyte[100];
		public sbyte[] efe_buff_data_end_flg = new sbyte[100];
		public sbyte[] efe_buff_data_efe_ani_end_idx = new sbyte[100];
		public sbyte[] efe_buff_data_mode = new sbyte[100];
		public short[] efe_buff_data_mk_wait = new short[100];
		/// <summary>
		/// Both position arrays hold 100 Vector3 values, each (0,0,0) until set.
		/// </summary>
		public Vector3[] efe_buff_hatudou_pos = new Vector3[100];
		public Vector3[] efe_buff_target_pos = new Vector3[100];
		public sbyte[] efe_buff_data_shake_cnt = new sbyte[100];

		//＜アニメーション管理部＞
		public short[] all_efe_time = new short[100];
		public sbyte[] efe_ply_mode = new sbyte[100];
		/// <summary>
		/// One row per effect buffer (100, as efe_buff_*); app_mem_init allocates the rows of
		/// KEY_DIR_29 entries.
		/// </summary>
		public sbyte[][] efe_ani_cnt = new sbyte[100][];
		/// <summary>
		/// Has the same 100-row shape as efe_ani_cnt, with each row null until assigned.
		/// </summary>
		public sbyte[][] efe_ani_idx = new sbyte[100][];

		//-------------------
		//　ＰＴＮ基本
		//-------------------
		public short[] PtnDataCnt = new short[1];

		//--------------
		//　ＭＰＴＮ
		//--------------
		public short[] MPtnDataCnt = new short[1];

		//-------------
		//　ＲＰＴＮ
		//-------------
		public short[] RPtnDataCnt = new short[1];

		//-------------
		//　ＥＰＴＮ
		//-------------
		public short[] EPtnDataCnt = new short[1];

		//--------------
		//　ＬＩＰＴＮ
		//--------------
		public short[] LiPtnDataCnt = new short[1];

		//-------------
		//　ＥＮＰＴＮ
		//-------------
		public short[] EnPtnDataCnt = new short[1];

		//-------------
		//　ＳＩＰＴＮ
		//-------------
		public short[] SiPtnDataCnt = new short[1];
		
		//-------------
		//　ＫＭＰＴＮ
		//-------------
		public short[] KmPtnDataCnt = new short[1];

		//-------------------
		//＜Ｐｌｙ要求部＞
		//-------------------
		public short[][] img_req_data = new short[100][]; // ＜色変更に使用＞
		/// <summary>
		/// The request tables have differing outer lengths: img 100, si 64, li 100, en 90,
		/// li_chk_buff 90, li_other_data 90 and req_chk_buff 100. All of their rows are null until
		/// assigned.
		/// </summary>
		public short[][] si_req_data = new short[64][];
		public short[][] li_req_data = new short[100][];
		public short[][] en_req_data = new short[90][];
		public short[][] li_chk_buff = new short[90][];
		public short[][] li_other_data = new short[90][];
		public short[][] req_chk_buff = new short[100][];

		////------------
		//　モンスター
		//------------
		public sbyte[] area_emy_idx_tbl = new sbyte[6];

		////---------------------
		//＜Ｐｌｙ メッセージ部＞
		//---------------------
		public StringBuilder[] a_msg = new StringBuilder[] { new StringBuilder(), new StringBuilder(), new StringBuilder() };

		/// <summary>
		/// Six shorts, zero at construction.
		/// </summary>
		public short[] tokkou_exec_idx = new short[6];

		public sbyte[] opt_sound_chg_flg = new sbyte[3];
		
		//----------------
		//　地面上オブジェクト
		//----------------
		public sbyte[] map_top_obj_use = new sbyte[400];
		/// <summary>
		/// The map_top_obj_* arrays hold 400 entries each. The use flag is sbyte; position,
		/// pattern, speed and time are int; alpha and work are short.
		/// </summary>
		public int[] map_top_obj_x = new int[400];
		public int[] map_top_obj_y = new int[400];
		public int[] map_top_obj_ptn = new int[400];
		public int[] map_top_obj_spdx = new int[400];
		public int[] map_top_obj_spdy = new int[400];
		public int[] map_top_obj_time = new int[400];
		public short[] map_top_obj_alpha = new short[400];
		public short[] map_top_obj_work = new short[400];

		//--------------
		//　戦闘用工房
		//--------------
		public int[] kakoi_num = new int[5];					//＜囲みモードのワーク＞／
		/// <summary>
		/// The kotei_flo_* arrays hold 16 shorts each, so one index 0..15 addresses a number, a
		/// position and a size together.
		/// </summary>
		public short[] kotei_flo_num = new short[16];			//＜個別配置の検査用退避＞	
		public short[] kotei_flo_x = new short[16];
		public short[] kotei_flo_y = new short[16];
		public short[] kotei_flo_sx = new short[16];
		public short[] kotei_flo_sy = new short[16];

		//------------
		//　２Ｄ専用
		//------------
		//
		//	２ＤプレイモードＴＯＰ
		//
		//					＜与えられたドットインデックスが書き込みを終了した正確なドット座標＞
		//	ｘ	＜必要数の上位としては５Ｐ　砲台等で弾を出して他に１Ｐ＞＜１＋砲台個数＞＊５＋１＋戦闘用１
		//	ｙ
		//
		//	パターンナンバー	
		//	アルファ値
		//	ＲＧＢアルファ値　＜奇数ならＲ、偶数ならＧ、３の倍数ならＢとして＞	
		//	一ドット単位の影うんぬん
		//	モードフラグ＞
		//
		public int[] top_draw_idx = new int[2];
		/// <summary>
		/// Each top_draw_* field has two entries. idx, x, y, alpha, rgb_alpha and kage are int,
		/// while pat, mode and img_mode are short.
		/// </summary>
		public int[] top_draw_x = new int[2];
		public int[] top_draw_y = new int[2];
		public short[] top_draw_pat = new short[2];
		public int[] top_draw_alpha = new int[2];
		public int[] top_draw_rgb_alpha = new int[2];
		public int[] top_draw_kage = new int[2];
		public short[] top_draw_mode = new short[2];
		public short[] top_draw_img_mode = new short[2];

		//---------------
		//　金入力窓表示
		//---------------
		public short[] kakin_hensu = new short[20];	/* 金入力画面描画用 */

		//-----------
		//　汎用
		//-----------
		public short[] keep_msg_game = new short[3];

		//--
		//	毛筆表現
		//--
		//＜移動経過時間設定＞
		public int[] menu_move_time = new int[10];

		//--
		//	剣精錬等絵退避
		//--
		//＜排除名退避テーブル＞
		public int[,] eat_keep_data = new int[6, 2];

		//--
		//	ルーン屋ルーン引き上げテーブル
		//--
		public short[] rune_area_work = new short[25];
		/// <summary>
		/// Is byte rather than sbyte, so values run 0..255 with no negative range, unlike most
		/// byte-sized tables here; its 25 entries match rune_area_work.
		/// </summary>
		public byte[] jewel_type_area = new byte[25];

		//-----------
		//　マップ
		//-----------
		//＜ＭＡＰ用データ＞
		public int[][] map_data = new int[254][];	//		特に分けなくて入れもの等の一つのマップが３種類以上の配置物を持たない限り！＜他の個人プログラムであるように　毎回の描画の時の差分のための配置物数およびその状態管理を特殊化し始めてしまったらエラーになる＞
		/// <summary>
		/// map_data_put, map_atr_cnt and map_dat_height have the same 254-row shape as map_data,
		/// with all rows null until assigned.
		/// </summary>
		public int[][] map_data_put = new int[254][];
		public sbyte[][] map_atr_cnt = new sbyte[254][];
		public sbyte[][] map_dat_height = new sbyte[254][];

		//-----------
		//　Ｐｌｙ
		//-----------
		public short[][] ply_pos_buf = new short[12][];
		/// <summary>
		/// ply_pos_buf and bk_ply_pos_buf each have 12 null rows.
		/// </summary>
		public short[][] bk_ply_pos_buf = new short[12][];
		public short[] ply_sub_jmp_pos = new short[6];

		//-------------------
		//＜キャラクター＞
		public int[] gchr_spd_x = new int[150];
		/// <summary>
		/// These further per-character tables keep the 150-entry length of the gchr_* block above.
		/// </summary>
		public int[] gchr_spd_y = new int[150];
		public short[] gchr_stat_idx = new short[150];
		public short[] gchr_dmg = new short[150];
		public short[] gchr_dam_acm = new short[150];
		public short[] gchr_str = new short[150];
		public short[] gchr_def = new short[150];
		public short[] gchr_change = new short[150];
		public short[] gchr_wait_cnt = new short[150];
		public short[] mst_mov_par1 = new short[150];
		public short[] mst_mov_par2 = new short[150];
		public short[] gchr_think_val = new short[150];
		public sbyte[] gchr_bur_chr = new sbyte[150];
		public sbyte[] gchr_talk_flg = new sbyte[150];
		public sbyte[] gchr_spc = new sbyte[150];
		public sbyte[] gchr_alpha = new sbyte[150];
		public sbyte[] gchr_think_dat = new sbyte[150];
		public sbyte[] gchr_dam_cnt = new sbyte[150];
		public sbyte[] gchr_mtk_cnt = new sbyte[150];
		public sbyte[] gchr_atk_cnt = new sbyte[150];
		public sbyte[] gchr_out_cnt = new sbyte[150];
		public sbyte[] gchr_dam_sub = new sbyte[150];
		public sbyte[] gchr_weight = new sbyte[150];
		public sbyte[] gchr_dam_atb = new sbyte[150];
		public sbyte[] mst_nxt_stp = new sbyte[150];
		public sbyte[] mst_mov_typ = new sbyte[150];
		public sbyte[] mst_mov_tim = new sbyte[150];
		public sbyte[] gchr_rot_cnt = new sbyte[150];
		/// <summary>
		/// Has 150 outer slots whose sbyte rows are null until assigned.
		/// </summary>
		public sbyte[][] gchr_height = new sbyte[150][];

		//---------------
		//　移動関係
		//---------------
		//＜連続移動なし＞
		public int[] ply_fmov_x = new int[2];				/* 強制移動時のｘ小数並走保存領域 */
		/// <summary>
		/// Each ply_fmov_* field has two entries, int for position and speed values and sbyte for
		/// the direction.
		/// </summary>
		public int[] ply_fmov_y = new int[2];				/* 強制移動時のｙ小数並走保存領域 */
		public int[] ply_fmov_spd = new int[2];				/* 強制移動時の移動速度単数並走保存領域 */
		public int[] ply_fmov_spd_x = new int[2];			/* 強制移動時の小数補正値　ｘ用ワーク */
		public int[] ply_fmov_spd_y = new int[2];			/* 強制移動時の小数補正値　ｙ用ワーク */
		public sbyte[] ply_fmov_muki = new sbyte[2];			/* 強制移動時の移動方向 */

		//---------------
		//　足場
		//---------------
		//＜スベリ状態＞
		public long[] suberi_key = new long[2];							//＜滑り台＞

		//---------------
		//　アニメーション
		//---------------
		public long[] chr_ptn_lock = new long[2];						//＜点滅中はパターンが動かないように＞
		/// <summary>
		/// chr_ptn_lock is long while this wait partner is short; both hold two entries.
		/// </summary>
		public short[] chr_ptn_lock_wait = new short[2];

		//-------------------
		//　足場反射や攻撃等
		//-------------------
		public short[] ply_spd_chg = new short[2];
		public short[] ply_dam = new short[2];				/* ダメージ */

		//---------------
		//　画面スクロール
		//---------------
		//＜現在の状態を取得し目標を指定し実際のスピードで目標までやって行くワーク＞

		public int[] v2_scr_now_x = new int[2];
		/// <summary>
		/// v2_scr_now, v2_add_scr and v2_old_scr each hold two ints per axis, all zero at
		/// construction.
		/// </summary>
		public int[] v2_scr_now_y = new int[2];
		public int[] v2_add_scr_x = new int[2];
		public int[] v2_add_scr_y = new int[2];
		public int[] v2_old_scr_x = new int[2];
		public int[] v2_old_scr_y = new int[2];

		//-----------
		//　配置物
		//-----------
		//＜地面アニメ位置戻し用＞
		//↑変更　↓　＜地面表示配置物についてはそれぞれ固定位置ではなく描画時に足すように＞

		public int[] worp_x_ofs = new int[100];
		/// <summary>
		/// These int offsets have 100 entries, matching the worp_* arrays.
		/// </summary>
		public int[] worp_y_ofs = new int[100];

		//--------------
		//　リフト
		//--------------
		//
		//	リフトｘ
		//
		public int[] lift_chr_num = new int[10];
		/// <summary>
		/// lift_chr_num and lift_chr_flg hold ten ints each.
		/// </summary>
		public int[] lift_chr_flg = new int[10];

		//------------
		//　大図鑑
		//------------
		//
		//	大図鑑ｘ
		//
		public short[] gchr_up_disp_img = new short[8];
		/// <summary>
		/// The gchr_up_disp_* arrays hold eight shorts each, unlike the 150-entry gchr_* arrays.
		/// </summary>
		public short[] gchr_up_disp_pat = new short[8];
		public short[] gchr_up_disp_x = new short[8];
		public short[] gchr_up_disp_y = new short[8];
		public short[] gchr_up_disp_pri = new short[8];
		public short[] gchr_up_disp_alp = new short[8];
		public short[] gchr_up_disp_zom = new short[8];


		//--------------
		//　誘爆エフェクト
		//--------------
		public short[] bom_act_mov_pos = new short[2];
		public short[] bom_act_mov_sub = new short[2];

		//-----------
		//　投
		//-----------
		public short[] throw_chk_pos = new short[2];

		//-----------
		//　汎用
		//-----------
		//＜残像退避＞
		public short[] ply_efe_zan_x = new short[2];
		public short[] ply_efe_zan_y = new short[2];
		public sbyte[] ply_efe_zan_vec = new sbyte[2];

		//-----------
		//　足場
		//-----------
		//＜スベリ状態＞
		public short[] ply_rec_hp = new short[2];
		/// <summary>
		/// The ply_rec_* arrays hold two entries each; the hp, mp and their Dec values are short,
		/// while the counters are sbyte.
		/// </summary>
		public short[] ply_rec_mp = new short[2];
		public short[] ply_rec_hpDec = new short[2];
		public short[] ply_rec_mpDec = new short[2];
		public sbyte[] ply_rec_hpCnt = new sbyte[2];
		public sbyte[] ply_rec_mpCnt = new sbyte[2];
		public sbyte[] ply_fsh_hpCnt = new sbyte[2];
		public sbyte[] ply_fsh_mpCnt = new sbyte[2];

		//--------------
		//　移動要素
		//---------------
		//＜スベリ終了時の滑走路中央計算用＞
		public short[] chr_eve_pos_fall_x = new short[2];
		public short[] chr_eve_pos_fall_y = new short[2];

		//-----------
		//	Ｐｌｙ移動
		//-----------
		public short[] ply_act_mov_pos = new short[6];
		/// <summary>
		/// ply_act_mov_pos and ply_act_mov_sub hold six shorts each.
		/// </summary>
		public short[] ply_act_mov_sub = new short[6];

		//-----------------
		//	マップ反映
		//-----------------
		public int[] oldMapX = new int[2];
		public int[] oldMapY = new int[2];

		//--------------
		//　ＢＵＦＦ　ら
		//--------------
		//＜消滅情報退避＞
		public sbyte[] mst_eve_thk = new sbyte[20];
		/// <summary>
		/// The mst_eve_* arrays hold 20 entries; mst_eve_thk is sbyte, and mst_eve_num and
		/// mst_eve_pat are int.
		/// </summary>
		public int[] mst_eve_num = new int[20];
		public int[] mst_eve_pat = new int[20];

		//-------------
		//ブロック反応＞
		public sbyte[] brk_hit_atr = new sbyte[10];
		/// <summary>
		/// The brk_* arrays hold ten entries each: the hit attribute and count are sbyte, and the
		/// positions are short.
		/// </summary>
		public sbyte[] brk_hit_cnt = new sbyte[10];
		public short[] brk_chr_x = new short[10];
		public short[] brk_chr_y = new short[10];

		//-----------
		//　汎用
		//-----------
		public sbyte[] ply_slw_efe_cnt = new sbyte[2];
		public int[] ply_slw_cnt = new int[2];

		//---------------
		//　リフト関係
		//---------------
		public short[] ply_rep_pos_flg = new short[2];

		//-----------
		//　汎用
		//-----------
		//＜仕掛け反応データ＞
		public sbyte[] sikake_num = new sbyte[2];
		public short[] sikake_chk_y = new short[2];

		//-----------
		//　汎用
		//-----------
		//＜箱及びリフト取っ個等の装着物情報＞
		public sbyte[][] hako_nose_chr = new sbyte[2][];

		//------------
		//　拡張値点滅
		//------------
		//
		//	アイテム取得ｘ
		//
		public sbyte[] itemDspTch = new sbyte[8];
		/// <summary>
		/// The itemDsp* arrays hold eight entries each. Tch is sbyte; Cnt, Efe, Idx and the Spd
		/// values are short; the Pos and Bse values are int.
		/// </summary>
		public short[] itemDspCnt = new short[8];
		public short[] itemDspEfe = new short[8];
		public short[] itemDspIdx = new short[8];
		public int[] itemDspPosX = new int[8];
		public int[] itemDspPosY = new int[8];
		public int[] itemDspBseX = new int[8];
		public int[] itemDspBseY = new int[8];
		public short[] itemDspSpdX = new short[8];
		public short[] itemDspSpdY = new short[8];

		//-----------
		//　足場
		//-----------
		public short[] atrWlk = new short[600];
		/// <summary>
		/// atrWlk, atrWlkCnt and chgWlk hold 600 shorts each, so one index 0..599 is valid across
		/// all three.
		/// </summary>
		public short[] atrWlkCnt = new short[600];
		public short[] chgWlk = new short[600];
		/// <summary>
		/// The four *_fall arrays hold two ints each.
		/// </summary>
		public int[] draw_chr_line_fall = new int[2];		/* マルチプレイでのラインワーク */
		public int[] draw_chr_zoom_fall = new int[2];		/* マルチプレイでの拡大描画実数値配列 */
		public int[] draw_chr_zoom_idx_fall = new int[2];	/* zoomの小数点以下を格納 */
		public int[] draw_fall_line_fall = new int[2];

		//-----------
		//　弾
		//-----------
		public int[] tama_sch = new int[1];
		/// <summary>
		/// Every tama_* array has length 1, so index 0 is the only valid slot, and an index of 1
		/// throws IndexOutOfRangeException.
		/// </summary>
		public int[] tama_ofs_chr = new int[1];
		public int[] tama_flg = new int[1];
		public int[] tama_x = new int[1];
		public int[] tama_y = new int[1];
		public int[] tama_spd = new int[1];
		public int[] tama_spd_x = new int[1];
		public int[] tama_spd_y = new int[1];
		public int[] tama_spd_add = new int[1];
		public int[] tama_han = new int[1];
		public int[] tama_han_add = new int[1];
		public int[] tama_zan_x = new int[1];
		public int[] tama_zan_y = new int[1];
		public int[] tama_zan2_x = new int[1];
		public int[] tama_zan2_y = new int[1];
		public int[] tama_bef_zan_x = new int[1];
		public int[] tama_bef_zan_y = new int[1];
		public int[] tama_bef_zan2_x = new int[1];
		public int[] tama_bef_zan2_y = new int[1];
		public short[] tama_zof_x = new short[1];
		public short[] tama_zof_y = new short[1];
		public short[] tama_size_x = new short[1];
		public short[] tama_size_y = new short[1];
		public short[] tama_str = new short[1];
		public short[] tama_tim = new short[1];
		public short[] tama_deg = new short[1];
		public short[] tama_deg_add = new short[1];
		public short[] tama_near_search_deg = new short[1];
		public short[] tama_img = new short[1];
		public short[] tama_img_pat = new short[1];
		public short[] tama_img_pat_base = new short[1];
		public short[] tama_zan_pat = new short[1];
		public short[] tama_zan_pat2 = new short[1];
		public short[] tama_next_spd = new short[1];
		public short[] tama_next_deg = new short[1];
		public short[] tama_wait = new short[1];
		public short[] tama_life_cnt = new short[1];
		public short[] tama_make_chr = new short[1];
		public short[] tama_alpha = new short[1];
		public short[] tama_zoom = new short[1];
		public short[] tama_search_wait = new short[1];
		public short[] tama_search_dis = new short[1];
		public short[] tama_think_wait = new short[1];
		public short[] tama_data = new short[1];
		/// <summary>
		/// The sbyte tama_* fields from here down hold -128..127, narrower than the short and int
		/// tama_* fields above.
		/// </summary>
		public sbyte[] tama_map_not_hit_cnt = new sbyte[1];
		public sbyte[] tama_cnt = new sbyte[1];
		public sbyte[] tama_near_search_cnt = new sbyte[1];
		public sbyte[] tama_lv = new sbyte[1];
		public sbyte[] tama_efe = new sbyte[1];
		public sbyte[] tama_blink = new sbyte[1];
		public sbyte[] tama_height = new sbyte[1];
		public sbyte[] tama_ani_cnt = new sbyte[1];
		public sbyte[] tama_next = new sbyte[1];
		public sbyte[] tama_next_cnt = new sbyte[1];
		public sbyte[] tama_next_fre = new sbyte[1];
	}
}
