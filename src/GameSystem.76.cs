/*
 * Declares the shared working state of GameLib, a class nested in the partial class gameSystem, as
 * many hundreds of public instance fields grouped under section comments for ending, battle, map
 * drawing, screen, main, touch and script handling. None of the fields has an initializer, so a
 * new GameLib starts with every number at 0, every bool false, every char '\0', every string,
 * array and GameObject null, every Vector3 at (0,0,0) and the Quaternion at all zeros. Every field
 * is public and per instance, so all code holding the same GameLib reads and writes one set of
 * values. A write made in one routine is seen by the next routine that reads the field. The widths
 * differ from field to field (sbyte, byte, short, int, long, float), so values moved between
 * fields often need explicit casts.
 */
using UnityEngine;

//複数の値を格納したい場合に

public partial class gameSystem
{

public partial class GameLib
{
    /// <summary>
    /// An sbyte holds -128 to 127, so this field and every sbyte flag below can store negative
    /// values as well as 0 and 1.
    /// </summary>
    public sbyte lock_flg;
    /// <summary>
    /// Both strings start as null, not as an empty string. C# string concatenation with + treats a
    /// null operand as empty, so appending to them works on a fresh instance. Reading .Length or
    /// calling an instance method on them before the first assignment throws
    /// NullReferenceException.
    /// </summary>
    public string num_str_buff;
    public short next_not_flip_cnt;
    public string str_buff;
    /// <summary>
    /// key and the joy* fields are 64-bit longs, so a bit mask in them can use positions 0 to 63. A
    /// mask for positions 32 and up must be built from a long, such as 1L &lt;&lt; 40. An int shift
    /// such as 1 &lt;&lt; 32 masks its count to five bits and yields 1, not bit 32.
    /// </summary>
    public long key;
    public long joy_chk;
    public long joy_memo;
    public long joyCnt;
    public long joySripKey;
    public long joy_mem;
    public int _not_key_cnt;
    /// <summary>
    /// _joyOld, joyOld and joyKeyOld are three distinct fields. C# names are case- and
    /// underscore-sensitive, so a write to one leaves the other two unchanged.
    /// </summary>
    public long _joyOld;
    public int fontHeight;
    public int fonty;
    /// <summary>
    /// endFlg is an int and is separate from the byte game_end_flg declared below. Setting one does
    /// not change the other.
    /// </summary>
    public int endFlg;
    public int _cur_before;
    public int menu_one_select_cnt;
    /// <summary>
    /// _offwidth and _offheight are separate from offWidth and offHeight declared further down.
    /// Both pairs start at 0, and each must be assigned on its own.
    /// </summary>
    public int _offwidth;
    public int _offheight;
    public bool bold_flg;
    public int bold_col;
    public int bold_flg_type;
    /// <summary>
    /// width and height are ints that start at 0. Integer division or % by either of them before it
    /// is assigned throws DivideByZeroException; with float math the same division gives infinity
    /// instead.
    /// </summary>
    public int width;
    public int height;
    public int _sensor_pause_flg;
    /// <summary>
    /// _sensor_pause_flg, _pause_flg, Pause_flg, btl_pause_flg and key_pause_flg are all
    /// independent fields. Only case and prefixes tell some of them apart.
    /// </summary>
    public int _pause_flg;
    /// <summary>
    /// srnd_num and srnd2_num are separate longs from the four srnd_x..srnd_w fields. Changing one
    /// group leaves the other untouched.
    /// </summary>
    public long srnd_num;
    public long srnd2_num;
public int vib_cnt;
    /// <summary>
    /// game_end_flg and end_idx are bytes (0 to 255), the only unsigned flag types in this block.
    /// Decrementing 0 and casting the int result back to byte gives 255 in an unchecked context.
    /// </summary>
    public byte game_end_flg;
    public byte end_idx;

    /// <summary>
    /// joyKeyOld, joy, joyTrg and the joyAdd trio share the long type, so masks move between them
    /// with no casts. Storing any of them into an int field needs an explicit cast that drops bits
    /// 32 to 63.
    /// </summary>
    public long joyKeyOld;   // ←入力の１フレーム前の状態
    public long joy;     // ←入力の現在の状態を表す。押されているボタンのビットが立ってる
    public long joyTrg;  // ←現在入力の、押した瞬間を表す
    public long joyAdd;
    public long joyAddTrg;
    public long joyAddOld;
    public long joy_wait;
    /// <summary>
    /// joyOld and next_key_trg are declared together and are both long.
    /// </summary>
    public long joyOld, next_key_trg;
public int mnuFlg;      // ←メニュー・ゲーム主な状態を表す
    public int gamPha;
    /// <summary>
    /// not_flip_cnt and not_flip_cnt_w are shorts (-32768 to 32767). Arithmetic on shorts is done
    /// in int, so writing 32767 + 1 back needs a cast, and (short)32768 is -32768 in an unchecked
    /// context.
    /// </summary>
    public short not_flip_cnt, not_flip_cnt_w;
    public short btl_ply_max;
    public byte reset_cnt;
    public int dialogFlg;        // ダイアログ状態
    public sbyte sys_key_req_hosei_flg;
    /// <summary>
    /// gamIniFlg and gamIniFlg2 are plain bools that both start false. Setting one never affects
    /// the other.
    /// </summary>
    public bool gamIniFlg, gamIniFlg2;
    /// <summary>
    /// The map grid counts are shorts, but C# promotes short to int for arithmetic. For example,
    /// 300 * 300 gives 90000 without overflow, even though 90000 does not fit back into a short.
    /// </summary>
    public short map_size_x; // マップのマス目数を格納
    public short map_size_y; // マップのマス目数を格納
    public short map_put_size_x; // １画面分の横マス目
    public short map_put_size_y; // １画面分の縦マス目
    public short map_cel_size; // 地図データ１個分のサイズ
    public short map_cel_line_x; // 地図データ横の数
    public short mini_map_put_size_x;
    public short mini_map_put_size_y;
    public short mini_map_pos;
    public sbyte mini_map_wait;
    public short map_emy_flg;
    public int map_rewrite_flg;
    public int now_def_cam_type;
    public int map_reload_flg;

    /// <summary>
    /// The scroll position and bounds are 32-bit ints, while the map_* grid counts above are
    /// shorts. Mixing them in arithmetic needs no cast, but assigning an int result into one of the
    /// short fields does.
    /// </summary>
    public int scr_tobi_flg;
    public int scr_loop_flg;    
    public int scr_x;
    public int scr_y;
    public int scr_min_x;
    public int scr_min_y;
    public int scr_max_x;
    public int scr_max_y;
    public int scr_put_size_x;
    public int scr_put_size_y;
    /// <summary>
    /// map_addx/map_addy and map_next_x/map_next_y are two pairs of shorts, each declared on one
    /// line.
    /// </summary>
    public short map_addx, map_addy;
    public short map_next_x, map_next_y;
    /// <summary>
    /// map_mov_cnt, map_ask_flg and enco_chk_flg are sbytes. A count kept in them tops out at 127.
    /// </summary>
    public sbyte map_mov_cnt;
    public sbyte map_ask_flg;
    public int map_tim_cnt;
    public sbyte enco_chk_flg;
    public int scr_put_dot_size_x;
    public int scr_put_dot_size_y;
    public int scr_ofs_x;
    public int scr_ofs_y;
    public int btl_scr_mode;
    public int mini_scr_x;
    public int mini_scr_y;
    public int mini_scr_put_size_x;
    public int mini_scr_put_size_y;
    public int mini_scr_put_dot_size_x;
    public int mini_scr_put_dot_size_y;
    /// <summary>
    /// v2_scr_idx and v2_scr_chr share one int declaration.
    /// </summary>
    public int v2_scr_idx, v2_scr_chr;
    public sbyte scr_stop_cnt;
    public sbyte genFlg;
    public sbyte delFlg;
    public int genCnt;
    /// <summary>
    /// ONKeyBuff, KeyBuff and UNKeyBuff are 32-bit ints, narrower than the long joy fields. Copying
    /// a long mask into them needs an explicit cast that discards the upper 32 bits.
    /// </summary>
    public int ONKeyBuff;
    public int KeyBuff;
    public int UNKeyBuff;
    public short draw_gage_flg;
    public short draw_gage_len;
        public int _init_flg;
        /// <summary>
        /// sysTim is an int. Incremented repeatedly, it passes int.MaxValue (2147483647) and wraps
        /// to int.MinValue in an unchecked context, so elapsed-time differences stay correct only
        /// while they fit in an int.
        /// </summary>
        public int sysTim;              //システムタイマー
    public int curTim;                  // カーソル用
    public int curTim2;
    /// <summary>
    /// gamMod and gamModNext are declared together as two independent ints.
    /// </summary>
    public int gamMod, gamModNext;
    public int errNum;
    /// <summary>
    /// bk_gamPha, bk_bgm and bk_bgm2 share one int declaration. Each holds its own value.
    /// </summary>
    public int bk_gamPha, bk_bgm, bk_bgm2;
    /// <summary>
    /// _jump_url and _jump_url2 are strings that start null.
    /// </summary>
    public string _jump_url;
    public string _jump_url2;
    public int mov_vec;
    public int mov_joy_old;
    public sbyte joyCnt_cnt;
    public int key_stat;
    public bool intFlg;
    public bool _intEve;
    /// <summary>
    /// now_col, huti_col and shadow_col are plain ints, not UnityEngine.Color structs. Passing them
    /// where a Color is expected needs an explicit conversion.
    /// </summary>
    public int now_col;
    public int huti_col;
    public int shadow_col;
    public int paint_flg, paint_mode;    // 塗りテスト用
    public bool now_not_flip_flg;
    public int Pause_flg;        // ポーズ状態
    public int ret_title;
    public sbyte paint_sub_flg;    // 塗りテスト用
    public sbyte spr_trew_flg;    // 踏めないトラップ用
    public sbyte key_pause_flg;    // ポーズキーが離されているか
    public sbyte quick_save_flg;    // タイトルからの途中経過ロード起動
    public sbyte quick_save_cansel;    // タイトルからの途中経過ロード起動
    public sbyte dialog_disp_flg;    // ウィンドウ表示

    public int btl_pause_flg;        // 戦闘ポーズ状態
    public int dia_sub_str_col_num;
    public int diaTim;              // ウィンドウカーソルタイマー
    /// <summary>
    /// selNum, selMax, selVec, selXlen and selLoopMode each have a bk_ counterpart of the same int
    /// type. The pairs are independent fields, so keeping a copy in step takes one assignment per
    /// pair.
    /// </summary>
    public int selNum, bk_selNum;   // ウィンドウカーソル番号
    public int selMax, bk_selMax;   // ウィンドウ最大表示番
    public int selVec;
    public int bk_selVec;
    public int selXlen, bk_selXlen;
    public int selLoopMode, bk_selLoopMode;   // カーソルループタイプ
    public int selOpt;              // 表示オプション文字
    public int selOptSta;              // 表示オプション文字
    public int menu_sel;          // 入力ウィンドウカーソルタイマー

    public int snd_wait;     //  発音待ち
    public int pause_bgm_flg;     // ポーズ中効果音flg 
    public int vib_time_cnt; 

    public int offWidth, offHeight;

    /// <summary>
    /// startGameTime and suspendTime are longs. Subtracting them gives a long, which needs a cast
    /// to fit any int field.
    /// </summary>
    public long startGameTime;
    public long suspendTime;

    public bool snow_btl_map_flg;

    /// <summary>
    /// draw_tex_scale starts at 0. Any integer division or % by it before assignment throws
    /// DivideByZeroException.
    /// </summary>
    public int draw_tex_scale;       // 描画用テクスチャレの分割数

    public sbyte taiken_save_flg;      // 体験版ロード選択テスト用

    public int sftKeyChg;
    public int sftKeyNum;
    public int sftKeyChg2;
    public int sftKeyNum2;
    /// <summary>
    /// bk_sftKeyChg and bk_sftKeyChg2 are int copies declared together, matching the int sftKeyChg
    /// and sftKeyChg2 above.
    /// </summary>
    public int bk_sftKeyChg, bk_sftKeyChg2;

    public sbyte shpFlg;
    public sbyte datLodFlg;
    public sbyte ttlDsp;
    public bool cut_cen_data_flg;
    public sbyte cut_cancel_flg;
    public  bool map_op_del_flg;

    public sbyte get_res_mode;
    public sbyte get_res_mode_idx;
    /// <summary>
    /// The efe_draw_* values are ints, while map_effect_mode and draw_req_alpha just below are
    /// shorts.
    /// </summary>
    public int efe_draw_time;
    public int efe_draw_st_time;
    public int efe_draw_flg;
    public int efe_draw_spd;
    public int efe_draw_next_bg;
    public int efe_draw_key_wait;
    public short map_effect_mode;
    public short draw_req_alpha;

//エンディング
    public int credit_timer;        // クレジット表示タイマー
    public int credit_idx;
    public sbyte credit_img_idx;
    public sbyte credit_img_idx2;

    /// <summary>
    /// mapNum, fldNum and plaNum are ints. They are separate from OldmapNum, mapNumDsp and
    /// plaNumDsp further down, and mapNumDsp and plaNumDsp are shorts that need a cast when
    /// assigned from these.
    /// </summary>
    public int mapNum;
    public int fldNum;
    public int plaNum;

    public sbyte proPha;
    public short pro_fill_ht;
    public short pro_str_idx;

    /// <summary>
    /// shop_all_price is an int, so a running total above 2147483647 wraps negative in an unchecked
    /// context.
    /// </summary>
    public int shop_all_price;

    public sbyte datIni;
    public short have_item_list_max;
    public short now_list_cnt_max;
    public sbyte continue_flg;
    public sbyte con_mst_flg;

    /// <summary>
    /// The worp* values mix types: worpFlg, worpMuki and worpWalk are sbytes, while the positions
    /// and worpMap are ints. worpMukiSub (short) and worpMuki2 (sbyte) further down are distinct
    /// fields.
    /// </summary>
    public sbyte worpFlg;
    public int worpPosX;
    public int worpPosY;
    public int worpPosZ;
    public sbyte worpMuki;
    public int worpMap;
    public sbyte worpWalk;
    public sbyte map_worp_cnt;
    public sbyte map_worp_make_flg;

    /// <summary>
    /// help_idx is an sbyte while help_idx_sta is a short. Copying help_idx_sta into help_idx needs
    /// a cast that truncates anything outside -128 to 127.
    /// </summary>
    public sbyte help_idx;
    public sbyte help_sub_idx;

    public short help_idx_sta;


    /// <summary>
    /// save_item_hp and save_item_hp_max are shorts. Storing a larger int needs a cast, and
    /// (short)40000 becomes -25536 in an unchecked context.
    /// </summary>
    public short save_item_hp;          // セーブ用アイテム
    public short save_item_hp_max;      // セーブ用アイテム
    public short save_item_stat;
    public short save_item_chr_idx;     // セーブ用ステータス変更のあったキャラ

    public sbyte clr_save_flg;      // クリアしたかどうか

    public int scrn_width;
    public int scrn_height;

    public int k_skl_idx;

    public int bh_item_list_max;

    public short input_chr_no;         // 名前入力キャラの状態

    public short name_input_idx;      // 名前入力カーソル
    public short name_input_mode;     // 名前入力モード
    public short name_input_end;      // 名前入力終了
    public short name_input_csr_x;
    public short name_input_csr_y;

    public sbyte efe_wait_pha;
    public sbyte efe_wait_worp_muki;
    public short efe_wait_worp_x;
    public short efe_wait_worp_y;

    public sbyte ply_stat_draw_flg;
    public sbyte gage_disp_flg;
    public bool atk_hit_draw_flg;
    public bool atk_hit_draw_flg2;
    public bool atk_hit_draw_flg_chk;
    public bool atk_hit_draw_flg_chk2;
    /// <summary>
    /// camera_num is an sbyte, so only values from -128 to 127 can be stored.
    /// </summary>
    public sbyte camera_num;
    public int tex_draw_mode;
    public int efe_cam_idx;
    public int efe_cam_time;
    public short trans_mode;
    public int nearest_mode;
    public short color_kye_mode;
    public int logo_idx;
    public int logo_cnt;
    public int fade_cnt;
    public int sync_time;
    public int init_flg;

    // 乱数独自関数
    public long srnd_x, srnd_y, srnd_z, srnd_w;

    public short recordstore_err;
    public int crc_table_computed;
    /// <summary>
    /// gamPhaMem is an int like gamPha, so values copy between them without a cast.
    /// </summary>
    public int gamPhaMem;

    /// <summary>
    /// The deb* settings are all ints that start at 0.
    /// </summary>
    public int debIdx;  // デバック時のgamPha格納値
    public int debExpFlg;  // デバック時にEXP獲得を行うかを決める
    public int debSklExpFlg;  // デバック時にスキルGET率加算を行うかを決める
    public int debBtlFlg;  // デバック時に戦闘率計算を行うかを決める
    public int debGldNum;  // デバック時の所持金セット用
    public int debBsklNum;  // デバック時の所持BSKILLセット用
    public int debComIdx;  // デバック時の戦闘時のコマンドのINDEX
    public int debRituMax;
    public int debItemMax;
    public int debIdxSta;
                     

    /// <summary>
    /// player_walk_end_flg is separate from player_walk_end_flg_bk declared further down.
    /// </summary>
    public int player_walk_end_flg;
    public short eveChrCnt;
    public int pshChr;
    // 戦闘用
    public short scr_btl_field;
    public short keep_btl_field;
    public short gousei_kekka_item;      //合成の結果を格納する
    public short gousei_kingaku;      //合成した際の料金格納
    public sbyte keep_data_chk_start;
    public int btl_pha;
    public int ret_btl_pha_idx;
    /// <summary>
    /// btl_get_exp, btl_get_gold and their _bonus fields are ints. A sum such as btl_get_exp +
    /// btl_get_exp_bonus is int arithmetic and wraps past 2147483647 in an unchecked context.
    /// </summary>
    public int btl_get_exp;
    public int btl_get_gold;
    public int btl_get_exp_bonus;
    public int btl_get_gold_bonus;
    public int btl_effect;
    public int skillIdxSta;
    public int moji_time;
    public int dam_ani_time;
    public int btl_damage_point;
    public int all_damage_point;
    /// <summary>
    /// The skill point fields are shorts. For example, 30000 + 5000 is computed as the int 35000,
    /// which becomes -30536 when cast back to short.
    /// </summary>
    public short btl_get_skill_point;
    public short btl_get_skill_point_bonus;
    public short keep_get_sp;
    public short btl_mst_max;
    /// <summary>
    /// Attack_Target and keep_Target are shorts, while btl_renkei_target and keep_act_chr_idx below
    /// are sbytes. Moving a value from a short to an sbyte needs a narrowing cast.
    /// </summary>
    public short Attack_Target;     // 処理上一時的に退避したTarget
    public short keep_Target;     // 処理上一時的に退避したTarget
    public short renkei_chr_idx;      // 連携に参加する
    public short now_turn_chr;      // 先ほどまで行動していたキャラ位置を保持
    public short btl_chr_death;
    public short btl_ply_death;
    public short btl_act_stn_time;
    public short other_flg;
    public short battle_efe_idx;      // バトルエフェクト
    public short takara_spd;    //    宝箱の速度
    public short takara_item_idx;
    public short takara_item_idx_kp;
    public short loop_exp_point;
    public short rare_percentage_up;      // レア確率up
    public short speak_tbl_idx;
    public short btl_shouhi_hp;
    public short btl_shouhi_ep;
    public short btl_all_trun;
    public short advice_str_max;
    public short result_ani_time;
    public short get_bskill_num;      // BSKILL番号
    public short skl_combo_num;
    public short skl_combo_draw_num;
    public short skl_combo_draw_num_sub;
    public short keep_use_item_no;      // 使用アイテム番号
    public short keep_use_item_chr;      // 使用アイテムキャラ位置
    public short act_chr_idx;
    public short dam_req_idx_max;
    public short dam_req_idx_max_kp;
    public short tag_set_idx_max;
    public short snd_set_idx_max;
    public short skl_combo_draw_num_max;
    /// <summary>
    /// The wait and timer fields in this sbyte run can count at most to 127. A start value such as
    /// 200 does not fit and would become -56 through a cast.
    /// </summary>
    public sbyte btl_acm_mov_wait;
    public sbyte death_voi_wait;
    public sbyte keep_atk_wait;
    public sbyte keep_snd_wait;
    public sbyte keep_act_chr_idx;
    /// <summary>
    /// dam_req_idx is an sbyte while dam_req_idx_max is a short. A comparison between them promotes
    /// both to int, but the index itself can never exceed 127.
    /// </summary>
    public sbyte dam_req_idx;
    public sbyte btlaniTime;          // バトルタイマ
    public sbyte btlaniTime2;          // バトルタイマ
    public sbyte btlemyTime;          // モンスターアニメ
    public sbyte startbtlaniTime;          // バトルスタートアニメ
    public sbyte btldeathTime;          // キャラ死亡時アニメ
    public sbyte result_wait;         // リザルトフェーズ時の待ち
    public sbyte get_item_wait;
    public sbyte win_ani_wait;
    public sbyte com_ani_wait;
    public sbyte sys_win_tim;
    public sbyte atk_btl_wait;
    public sbyte forward_cnt;
    public sbyte back_cnt;
    public sbyte get_item_cnt;
    public sbyte area_check;
    public sbyte keep_ev_no;
    public sbyte keep_ev_chr;
    public sbyte result_phase;
    public sbyte btl_renkei_target;   // 連携ターゲット
    public sbyte ran_move_tag_tbl_idx;       // 行動出来ない場合のindex
    public sbyte ran_move_mode;       // 行動出来ない場合に行動すべき場所 move_mode
    public sbyte btl_move_wait;       // TBSスタート移動wait
    public sbyte dam_draw_position;
    public sbyte double_atk_death_time;
    public sbyte reflect_cnt;       // 反射にかかるまでの回数
    public sbyte reflect_cnt_keep;       // 反射にかかるまでの回数
    public sbyte atk_dam_late;       // アタックダメージタイミング
    public sbyte sub_win_idx;
    public sbyte kakuri_chr_idx;
    public short efe_chk_cnt;
    public sbyte mov_chk_cnt;
    public sbyte btl_warp_flg;
    public sbyte dice_set_num;
    public sbyte get_exp_late;
    public sbyte get_gold_late;
    public sbyte get_exp_late2;       // 悪魔の取り分 経験値
    public sbyte get_gold_late2;       //          ゴールド
    public sbyte tate_fast_tag;       // 盾による攻撃遅延カウント
    public sbyte damage_wait;         // 通常攻撃ダメージタイミング調整
    public sbyte keep_bgm_no;
    /// <summary>
    /// boss_ring_roll_num and boss_ring_roll_num2 are floats, so unlike the integer counters they
    /// do not wrap. Repeated additions keep growing them and lose fractional precision at large
    /// magnitudes.
    /// </summary>
    public float boss_ring_roll_num;
    public float boss_ring_roll_num2;
    public sbyte keep_bgm_wait;
    public sbyte sp_win_flg;
    public sbyte bcombo_num_max;
    public sbyte bcombo_num_idx;
    public sbyte rand_inori_no;

    public sbyte livera_draw_idx;
    public sbyte livera_chr_idx;

    public sbyte takara_num;
    public sbyte takara_op_ani_wait;
    public sbyte tag_area_draw_wait;

    /// <summary>
    /// Every bool in this run starts false, and each is its own field, so several of them can be
    /// true at the same time.
    /// </summary>
    public bool yell_chr_del_flg;
    public bool drain_cam_set_flg;
    public bool fa_tuika_dam_flg;
    public bool btl_sp_up_flg;
    public bool btl_gold_up_flg;
    public bool btl_exp_up_flg;
    public bool emy_wlong_flg;
    public bool takara_op_end;
    public bool skl_combo_num_flg;
    public bool attack_hit_flg;
    public bool btl_end_flg;
    public bool back_draw;
    public bool ncall_flg;
    public bool effect_draw_end;
    public bool btl_menu_flg;
    public bool btl_esc_flg;
    public bool btl_all_esc_flg;
    public bool draw_dam_num_chk;
    public bool battle_flg;
    public bool jskl_set_flg;
    public bool btl_auto_flg;
    public bool btl_auto_flg_keep;
    public bool battle_end_flg;
    public bool btl_auto_chg_flg;
    /// <summary>
    /// kakin_save_flg is an int among bools. A test such as if (kakin_save_flg) does not compile
    /// and needs a comparison like != 0.
    /// </summary>
    public int kakin_save_flg;
    public bool chr_move_flg;
    public bool flash_req_flg;
    public bool btl_ranaway_flg;
    public bool btl_auto_flg_chg_chk_flg;
    public bool result_start_flg;
    public bool kaiwa_flg;
    public bool inferno_flg;
    public bool draw_name_flg;
    public bool esc_win_flg;
    public bool death_set_flg;
    public bool kakure_end_flg;
    public bool emy_attack_flg;
    public bool non_act_flg;
    public bool mahi_sleep_flg;
    public bool sensei_flg;
    public bool fuiuchi_flg;
    public bool boss_cam_flg;
    public bool effect_set_flg;
    public bool chr_hanten_reset_flg;
    public bool dam_limit_flg;
    public bool kabau_flg;
    public bool dam_ref_flg;
    public bool atk_auto_flg;
    public bool action_two_flg;
    public bool heel_flg;
    public bool kakuri_chk_flg;
    public bool ran_dam_flg;
    public bool nor_atk_heel_flg;
    public bool tag_set_flg;
    public bool win_ret_ani_flg;
    public bool nakama_kougeki_flg;
    public bool btl_result_flg;
    public bool res_bonus_end_flg;
    public bool act_chr_flg;
    public bool bcombo_ply_flg;
    public bool hoshoku_flg;
    public bool semi_auto_flg;
    public bool repeat_flg;
    public bool repeat_end_flg;
    public bool trust_skill_flg;
    public bool she_hit_flg;
    public bool she_miss_flg;
    public bool jyogai_flg;
    public bool zenmetu_flg;
    public bool subsuteyu_flg;
    public bool skill_execute_flg;
    public bool skill_eisyou_flg;
    public bool non_pos_reset_flg;
    public bool auto_lock_flg;
    public bool btl_main_loop_flg;
    public bool skill_dam_up_flg;
    public bool atk_critical_flg;
    public bool repeat_cancel_flg;
    public sbyte steal_msg_idx;
    public sbyte steal_msg_draw_idx;
    public bool steal_msg_flg;
    /// <summary>
    /// btl_retry_flg is an sbyte rather than a bool, so it can hold values other than 0 and 1.
    /// </summary>
    public sbyte btl_retry_flg;
    public short ply_lv_ave;
    public sbyte skill_exec_pha;
    public short dam_ref_cnt;
    public short btl_jinkei_type;
    public short btl_item_show_flg;
    public short result_skill_get_time;
    public short btl_turn_cnt;          // ターン数
    public sbyte senjyutu_efe_draw_flg;
    public short command_ini_wait_time;          // コマンド初期化するまでの時間
    public int btl_damage_sp_point;          // 回復量
    public bool death_fast_flg;
    /// <summary>
    /// ncall_idx is a short and is separate from the bool ncall_flg above.
    /// </summary>
    public short ncall_idx;          // 召喚用のフラグ
    public short  bikubiku_flg;

    public bool tokkou_flg;
    public short  tokkou_call_idx;          // 特攻使用フラグ
    public short  tokkou_skill_no;          // 特攻使用スキル番号
    public short  tokkou_escape_per;          // 特攻使用スキル発見確率
    public int btl_moji_flg;
    public int btl_com_dat;
    /// <summary>
    /// lboss_gokou_id is a GameObject reference that starts null. Unity overloads == so that a
    /// destroyed object compares equal to null, but the C# ?. and ?? operators skip that overload
    /// and treat a destroyed object as non-null.
    /// </summary>
    public GameObject lboss_gokou_id;
    public short use_zoku_max;          // 使用可能属性の全体的なMAX値
    public bool skl_effect_on;          // スキル属性をターゲット一団に反映させる際のフラグ
    public sbyte ambient_light_chg_tim;          // 戦闘エフェクトの際ライトを落とすための変数
    public short yell_skill2;
    public short yell_skill3;
    public short yell_tag2;
    public short yell_tag3;
    public short yell_tag_keep;

    /// <summary>
    /// btl_emy_max and btl_chr_max are shorts, while the battle index fields around them are mostly
    /// sbytes limited to 127.
    /// </summary>
    public short btl_emy_max;
    public short btl_chr_max;

    public sbyte senjyutu_cancel_flg;

    public bool atk_tuigeki_flg;
    public sbyte keep_tuigeki_idx;
    public sbyte top_tag_idx;
    public sbyte dam_req_num;
    public bool btl_efe_cam_roll_flg;

    /// <summary>
    /// btl_in_voi_idx and btl_voi_boss_no are shorts, while the three voice idx fields between them
    /// are sbytes.
    /// </summary>
    public short btl_in_voi_idx;
    public sbyte btl_voi_road_idx;
    public sbyte btl_voi_road_idx2;
    public sbyte btl_voi_boss_idx;
    public short btl_voi_boss_no;
    public bool btl_in_voi_req_flg;

    //戦闘１００以外の作業用終盤敵キャラ数
    public sbyte fast_emy_num;

    public short btl_counter_use_idx;
    public int btl_emy_sum_damage;
    public short btl_act_chr_idx;
    public short btl_skill_idx_bak;
    /// <summary>
    /// btl_msg_log_tbl and btl_msg_log_tbl2 are single strings, not arrays, and start null.
    /// </summary>
    public string btl_msg_log_tbl;
    public string btl_msg_log_tbl2;
    public int btl_shouhi_agp_num;
    public short btl_msg_log_time;
    public short btl_msg_log_time2;
    public bool btl_skl_msg_flg;//スキルリプレイ発動時のタグアニメ設定用
    public bool half_dam_hit_flg;//全体カウンター発動時の対象ダメージ減衰ブーリアン
    public bool rand_dam_req_flg;//ランダム時のターゲットダメージ
    /// <summary>
    /// big_emy_flg, big_emy_flg2, kp_big_emy_flg and middle_emy_flg are separate bools, so more
    /// than one can be true at once.
    /// </summary>
    public bool big_emy_flg;
    public bool big_emy_flg2;
    public bool kp_big_emy_flg;
    public bool middle_emy_flg;

    public bool btl_in_boss_voi_flg;
    public bool atk_rot_req_flg;
    public sbyte wlong_emy_num;
    public sbyte btl_start_mov_wait;
    public sbyte btl_start_mov_time;
    public sbyte btl_com_roll;
    public sbyte btl_com_roll_time;
    public int btl_keep_sp;

    public int ref_dam_pt;
    public int move_chr_cnt;
    public int move_act_flg;
    public int move_lop_chr;
    public int move_aft_eve;
    public int npc_eve_req;
    /// <summary>
    /// time_stop_flg is an sbyte while time_stop_idx and time_stop_idx_max are shorts.
    /// </summary>
    public sbyte time_stop_flg;
    public short time_stop_idx;
    public short time_stop_idx_max;
    public short tag_cur_pos_max;
    public short turn_command_pha;
    public short turn_command_idx;
    public short turn_stat_chk_cnt;
    public short turn_command_ret_flg;
    public short turn_end_flg;
    /// <summary>
    /// gcam_angle and gcam_angle_add are floats, while btl_gcam_type is an int.
    /// </summary>
    public float gcam_angle;
    public float gcam_angle_add;
    public int btl_gcam_type;
    /// <summary>
    /// btl_start_mov is a bool and is unrelated in type to the sbyte btl_start_mov_wait and
    /// btl_start_mov_time above.
    /// </summary>
    public bool btl_start_mov;


    public short bk_HenMsgGamNum;

    public short btl_dth_chr;

    public int btl_eve_jmp_label;

    public short scr_btl_wait_idx;

    public short btl_act_ring_ico;

    public short scr_btl_sakusen_lock;
    public short btl_skl_use_select;
    public int btl_chr_no_death;
    public int btl_chr_one_death;
    public short btl_tut_flg;
    public short  btl_last_flg;
    public int btl_end_chr;
    public short  btl_eve_target;
    
    public int  btl_menu_sel_chr;
    public short unipar_tenmetu_flg;
    public short unipar_tenmetu_cnt;
    public short gpst_disp_flg;
    public sbyte que_irekae_lock;
    public sbyte efe_tame_lock;
    public short btl_toki_end_ok;
    public short btl_skl_exe_sel;
    /// <summary>
    /// bk_btl_act_ring_ico and bk_btl_skl_use_select are short copies matching btl_act_ring_ico and
    /// btl_skl_use_select.
    /// </summary>
    public short bk_btl_act_ring_ico;
    public short bk_btl_skl_use_select;

//mapdrw
    public short ply_old_x;
    public short ply_old_y;
    public int draw_chr_line;
    public int mag_atk_cnt;

//screen
    public int cptDrw;

//main
    public short msgFlg;
    public int selMnu;
    public int selItm;
    public int selUse;
    public int selSys;
    public int selAsk;
    public int selBtl;
    public int selBtlBk;
    public int selEqu;
    public int selOdr;
    public int selSubMnu;
    public int selGrp;
    public short sub_menu_flg;

    /// <summary>
    /// The map position pairs for the player, ship, airship and rikka are shorts. Assigning the int
    /// scroll values into them needs a cast.
    /// </summary>
    public short map_ply_x;
    public short map_ply_y;
    public short map_ship_x;
    public short map_ship_y;
    public short map_airship_x;
    public short map_airship_y;
    public short map_rikka_x;
    public short map_rikka_y;
    public sbyte map_jump_flg;
    /// <summary>
    /// map_scale is an int and is separate from the float map_scale_f and map_scale_f2 further
    /// down.
    /// </summary>
    public int map_scale;
    public sbyte title_jump;
    public sbyte btl_jump;
    public sbyte menu_act_time;
    public sbyte scut_save_flg;
    public short bup_active_num;
    public sbyte face_type;
    public sbyte mouth_type;
    public sbyte face_sub_type;
    public sbyte mouth_sub_type;
    public sbyte tere_type;
    public int tboxIdx;
    public int map_tbox_idx;
    /// <summary>
    /// itemIdx and itemIdxSta each have a Keep and a Bk copy. These are six independent ints.
    /// </summary>
    public int itemIdx;
    public int itemIdxSta;
    public sbyte item_csr_mode;
    public int itemIdxKeep;
    public int itemIdxStaKeep;
    public int itemIdxBk;
    public int itemIdxStaBk;
    public sbyte item_use_mode;
    public short use_item_num;
    public short use_item_chr;
    public short use_item_wait_cnt;
    public sbyte item_show_mode;
    public sbyte player_max;
    
    public short selCurPos;
    public short selCurSubPos;
    public short selPos;
    public short selSubPos;
    public int eve_chr_num;
    /// <summary>
    /// air_ship_ofy is a short and air_ship_addy an sbyte. Their sum is an int, so writing it back
    /// to air_ship_ofy needs a cast.
    /// </summary>
    public short  air_ship_ofy;
    public sbyte air_ship_addy;
    public sbyte movKey;
    public sbyte magTrg;
    public sbyte iniMesFlg;
    public int ply_atr_now_eve;
    public bool ply_atr_now_eve_set_flg;

    public int cur_col;
    public int last_cur_col;
    public sbyte kaiwa_sel_flg;
    /// <summary>
    /// kaiwa_time is an int while kaiwa_time_add is a short. Adding them needs no cast because the
    /// result is int.
    /// </summary>
    public int kaiwa_time;
    public short kaiwa_time_add;

    public sbyte show_stat_sel;
    public sbyte show_chr;
    public sbyte show_skill_flg;
    public sbyte show_chr_sel;
    public sbyte show_equ_sel;
    public sbyte show_quest;
    public sbyte show_item_sel;
    public sbyte show_quest_sel;
    public sbyte command_sel_flg;
    public sbyte item_chg_flg;
    public sbyte keep_mon_idx;
    public short item_chg_sel;
    public sbyte name_win_idx;     // どのキャラの名前ウィンドウであるか
    public sbyte name_win_cod;     // 向きコードを覚えておくよ

    public int worp_chr_idx;  // ワープ情報の数
    public int worp_chr_cnt;
    public int worp_hit_idx;
    public sbyte worp_snd_flg;
    public int mst_chr_idx;  // モンスター情報の数
    public int mst_chr_cnt;
    public int obj_chr_idx;  // オブジェクト情報の数
    public int obj_chr_cnt;

    public short jinkei_sel;
    public int zukan_hp;
    public int zukan_mp;
    public int zukan_gold;
    public int zukan_mst_wh;
    public int zukan_mst_ht;
    public short zukan_weak;
    public short zukan_item;
    public short zukan_rare;
    public bool kibako_set_flg;
    public bool kibako_open_flg;
    public short now_turn_death;
    public sbyte kibako_idx;
    public bool ev_atk_flg;
    public int zukan_emy_no;
    /// <summary>
    /// map_half_poly_flg is an sbyte while map_half_poly_col is an int.
    /// </summary>
    public sbyte  map_half_poly_flg;
    public int map_half_poly_col;
    public sbyte encounter_init_flg;
    public sbyte niku_reset_cancel_flg;
    public short hitX;
    public short hitY;
    public int item_chk_cnt;
    public int view_x;
    public int view_y;
    public int view_object_x;  //視点原点
    public int view_object_y;  //視点原点
    public int view_spd;
    public short map_name_x;
    public short map_name_x2;
    public short map_name_y;
    public int map_disp_col;
    public short map_disp_col_time;
    public short map_name_pos_x;
    public short map_name_pos_x2;
    public int map_name_idx;
    public sbyte map_name_pha;
    public sbyte map_name_cnt;
    public sbyte map_name_cancel;
    public short map_name_width;

    /// <summary>
    /// makFlgCnt is a short, while the other mak*Cnt counters are ints.
    /// </summary>
    public short makFlgCnt;
    public int makWorpCnt;
    public int makMstCnt;
    public int makObjCnt;
    public int makMedalCnt;
    public int chkChrHit;
    public int makParCnt;
    public bool chrMakChk;
    public bool mov_next_chk;
    public bool mov_next_flg;

//touch系
    public int set_par_flg;
    public sbyte chr_mov_flg;
    public sbyte chr_mov_num;
    public sbyte chr_mov_cod;
    public sbyte chr_mov_ply;
    public sbyte chr_mov_spd;
    public short chr_mov_dis;
    public int chr_mov_idx;

    public bool q_save_flg;     // アクティブ時間リスタートでロード開始
    public short q_active;     // アクティブ時間
    public short q_active2;     // アクティブ時間再入調整用
    public sbyte q_selAsk;

    public bool skill_act_flg;
//scr

    public short mem_scr_btl_field;              // 最後のマップCG番号を格納
    /// <summary>
    /// These are plain int values, not references. Copying scr_msg_idx into scr_msg_idx_mem copies
    /// the number, and later changes to one do not affect the other.
    /// </summary>
    public int scr_idx;       // ポインタ
    public int scr_idxw;       // ポインタ
    public int scr_msg_idx;       // ポインタ
    public int scr_msg_idx_mem;       // ポインタ
    public int scr_msg_line;
    public int scr_msg_wait_cnt;
    public int scr_msg_wait;       // メッセージ送りウェイト
    public int old_scr_msg_wait;       // 直近メッセージ送りウェイト
    public int scr_msg_spd;       // メッセージ速度
    public int scr_msg_x;
    public int scr_msg_y;
    public int ret_cnt;
    public short  uin_cnt;
    public short  uin_cnt_max;
    public short  uin_sindo;
    public short uin_cnt_copy;
    public short sel_idx;		//select位置
    public short cur_center_flg;
    public short cur_msg_len;

    public int scr_now_chk_msg;     // 直近のメッセージ済を格納
    public int can_idx;
    public int sel_cnt;
    public int rnd_line_sta;
    public int rnd_line_end;
    public int rnd_idx;
    /// <summary>
    /// Each mes_*_cnt/mes_*_bit pair is two ints, so a bit field here holds positions 0 to 31. 1
    /// &lt;&lt; 31 is int.MinValue, a negative number.
    /// </summary>
    public int mes_flg_cnt;
    public int mes_flg_bit;
    public int mes_hen_cnt;
    public int mes_hen_bit;
    public int mes_befe_cnt;
    public int mes_befe_bit;
    public int mes_fuki_cnt;
    public int mes_fuki_bit;
    public int mes_worp_flg;
    public sbyte mes_vib_flg;
    public sbyte mes_gold_flg;
    public sbyte mes_medal_flg;
    public sbyte mes_kakin_point_flg;
    public int mes_flg_hen_rnd_cnt;
    public int mes_flg_hen_rnd_bit;
    public short scr_snd_req_flg;
    public short scr_bgm_req_flg;
    public short scr_voice_req_flg;
    public int msg_null_flg;
    public int item_set_flg;
    public int item_clr_flg;
    public int top_msg_set_flg;
    public int tefe_set_flg;
    public int item_set_cnt;
    public int item_clr_cnt;
    public int top_msg_set_cnt;
    public int tefe_set_cnt;
    public sbyte tefe_lock_cnt;
    public sbyte fairy_end_flg;
    public sbyte yad_plate_flg;
    public sbyte top_msg_tbl_cnt;
    public sbyte top_msg_flg;
    public sbyte top_msg_id;
    public int str_num_idx;
    public int str_num_dec;
    public int str_num_car;
    /// <summary>
    /// str_end_cod is a char that starts as '\0'.
    /// </summary>
    public char str_end_cod;
    public sbyte msg_jmp_flg;
    public int msg_jmp_lavel;
    public int msg_jmp_map;
    public int msg_jmp_x;
    public int msg_jmp_y;
    public int msg_jmp_muki;
    /// <summary>
    /// msg_cmd_str and get_cmd are strings that start null.
    /// </summary>
    public string msg_cmd_str;
    public int msg_num_cnt;
    public int msg_if_jmp_cnt;
    public int msg_if_jyoken;
    public int map_msg_eve;
    public int scr_msg_cnt_max;
    public int scr_msg_put_cnt;
    public int bk_scr_msg_put_cnt;
    public int scr_msg_cnt_add;
    public int scr_msg_disp_up_flg;
    public sbyte scr_msg_up_flg;
    public sbyte scr_msg_win_put_flg;
    public sbyte scr_msg_shop_msg_flg;
    public sbyte mes_clear_save_flg;
    public sbyte scr_msg_fuki_cancel_flg;
    public short scr_msg_fuki_pos_x;
    public sbyte scr_yad_flg;
    public sbyte scr_tp_add_flg;
    public int get_w;
    public int get_w2;
    public int get_lidx;
    public string get_cmd;
    public int get_dat;
    public int item_col_idx2;
    public int item_col_idx;
    public sbyte shop_mode;
    public sbyte shop_sel_flg;
    public sbyte shop_sel_wait;
    public int menu_csr;
    public int menu_idx_start;
    /// <summary>
    /// mnuMax is a short starting at 0. Any integer division or % by it before assignment throws
    /// DivideByZeroException.
    /// </summary>
    public short mnuMax;
    public int next_control_free;
    public bool  linesrotor_flg;
    public short efe_mov_ani_Fx;
    public short efe_mov_ani_Fy;
    public short efe_mov_ani_Ex;
    public short efe_mov_ani_Ey;
    public short efe_mov_ani_Upx;
    public short efe_mov_ani_Upy;
    public sbyte efe_mov_ani_UpStart;
    public sbyte efe_mov_ani_koma;
    public short efe_mov_ani_Hang;
    public sbyte efe_mov_ani_Sang;
    public sbyte efe_mov_ani_AngStart;
    public short efe_mov_ani_sstd;
    public short efe_mov_ani_estd;
    public short efe_mov_ani_scale;
    public short efe_mov_ani_Fs;
    public short efe_mov_ani_Es;
    public short efe_mov_kaiten_ang;
    public short efe_mov_kaiten_Up;
    public short efe_mov_kaiten_KUp;
    public short efe_rol_ani_Fx;
    public short efe_rol_ani_Fy;
    public short efe_rol_ani_FHan;
    public short efe_rol_ani_FKaku;
    public short efe_rol_ani_UpHan;
    public short efe_rol_ani_UpKaku;
    public short efe_rol_ani_UpKHan;
    public short efe_rol_ani_UpKKaku;
    public sbyte efe_rol_ani_UpHStart;
    public sbyte efe_rol_ani_UpKStart;
    public sbyte efe_rol_ani_koma;
    public short efe_rol_ani_sstd;
    public short efe_rol_ani_scale;
    public short efe_rol_kaiten_ang;
    public short efe_rol_kaiten_Up;
    public short efe_rol_kaiten_KUp;
    /// <summary>
    /// efe_en_ani_R, G and B are sbytes, so a channel value above 127 does not fit. (sbyte)200 is
    /// -56.
    /// </summary>
    public sbyte efe_en_ani_rflg;
    public short efe_en_ani_FHan;
    public sbyte efe_en_ani_UpHan;
    public sbyte efe_en_ani_UpKHan;
    public sbyte efe_en_ani_Thi;
    public sbyte efe_en_ani_R;
    public sbyte efe_en_ani_G;
    public sbyte efe_en_ani_B;
    public sbyte efe_en_ani_koma;
    public sbyte efe_en_ani_nflg;
    public sbyte efe_si_ani_rflg;
    public short efe_si_ani_FHaba;
    public short efe_si_ani_FTaka;
    public short efe_si_ani_EHaba;
    public short efe_si_ani_ETaka;
    public sbyte efe_si_ani_UpSoku;
    public sbyte efe_si_ani_Thi;
    /// <summary>
    /// The two efe_si_ani color triples are sbytes too, limited to -128 to 127 per channel.
    /// </summary>
    public sbyte efe_si_ani_R1;
    public sbyte efe_si_ani_G1;
    public sbyte efe_si_ani_B1;
    public sbyte efe_si_ani_R2;
    public sbyte efe_si_ani_G2;
    public sbyte efe_si_ani_B2;
    public sbyte efe_si_ani_gflg;
    public sbyte efe_si_ani_koma;
    public sbyte efe_si_ani_nflg;
    public sbyte  efe_li_ani_rflg;
    public sbyte efe_li_ani_R1;
    public sbyte efe_li_ani_G1;
    public sbyte efe_li_ani_B1;
    public sbyte efe_li_ani_koma;
    public sbyte efe_li_ani_line_num;

    /// <summary>
    /// These are nine x/y length pairs, all shorts. Their product x_len * y_len is computed as an
    /// int, so it does not overflow even when it exceeds 32767.
    /// </summary>
    public short ptn_data_x_len;
    public short ptn_data_y_len;
    public short mptn_data_x_len;
    public short mptn_data_y_len;
    public short rptn_data_x_len;
    public short rptn_data_y_len;
    public short eptn_data_x_len;
    public short eptn_data_y_len;
    public short liptn_data_x_len;
    public short liptn_data_y_len;
    public short enptn_data_x_len;
    public short enptn_data_y_len;
    public short siptn_data_x_len;
    public short siptn_data_y_len;
    public short kmptn_data_x_len;
    public short kmptn_data_y_len;
    public short lipptn_data_x_len;
    public short lipptn_data_y_len;

    public sbyte pmx;
    public sbyte pmy;
    public sbyte now_buff_no;
    public sbyte oku_flg;
    public sbyte tenmetu_draw_flg;
    public sbyte effect_req_cnt;
    public sbyte now_sstd;
    /// <summary>
    /// img_alpha_level is an sbyte while img_scale_level is a short. Their ranges differ by field
    /// type.
    /// </summary>
    public sbyte img_alpha_level;
    public sbyte img_hanten_mode;
    public bool tag_chg_flg;
    public sbyte img_chg_flg;
    public short img_kaiten_ang;
    public short ply_rol_len;
    public short ply_mov_len;
    public short ply_rol_bun;
    public short ply_en_len;
    public short ply_li_len;
    public short ply_si_len;
    public short ply_km_len;
    public short  mov_samx;
    public short  mov_samy;
    public short  img_scale_level;
    public short spr_turn_x;
    public short spr_turn_y;
    public short keep_efe_idx;
    public short efe_num_max;
    public short keep_img_no;
    public bool  non_draw_flg;
    public bool roll_bun_data_flg;
    public bool draw_3d_flg;
    public short efe_req_idx_start;
    public sbyte scr_unprotect_flg;
    public sbyte map_stop_err_flg;
    public short map_stop_err_sizex;
    public short map_stop_err_ofx;
    public short sys_sc_flg;
    public short emy_draw_add_cnt;
    public short btl_emy_efe_idx;
    //マップが切り替わった時用
    public short map_write_ofx;
    public short map_write_ofy;
    /// <summary>
    /// _up starts as (0,0,0), not Vector3.up, and must be assigned before it is used as a
    /// direction.
    /// </summary>
    public Vector3 _up;
    /// <summary>
    /// kp_cam and kp_ye_cam are Vector3 structs held in fields. Writing kp_cam.x changes the field
    /// itself, while changing a local copy does not update the field.
    /// </summary>
    public Vector3 kp_cam;
    public Vector3 kp_ye_cam;
    /// <summary>
    /// kp_qua starts as all zeros, which is not Quaternion.identity. It must be assigned before it
    /// is used as a rotation.
    /// </summary>
    public Quaternion kp_qua;

    public int clrDrw;


    /// <summary>
    /// scr_font_size starts at 0, like every int here, until assigned.
    /// </summary>
    public int scr_font_size;
    public int scr_msg_user_x;
    public int scr_msg_user_y;

    public int selOption;
    public int selOptIdx;
    public int selOptNum;

    public sbyte title_menu_end_flg;

    /// <summary>
    /// sys_menu_pha is a short while sub_cock_draw_cancel_flg is a byte.
    /// </summary>
    public short sys_menu_pha;
    public byte sub_cock_draw_cancel_flg;
    public short help_idx_ana_y;
    public short help_idx_sta_bk;

    /// <summary>
    /// worp_name_bk and worp_bit_bk are sbytes. A bit field in them holds 8 bits, and setting bit 7
    /// makes the stored value negative (-128).
    /// </summary>
    public sbyte worp_name_bk;
    public sbyte worp_bit_bk;
    public sbyte cock_half_wait;
    public sbyte cock_draw_alpha;

    public sbyte scr_tbox_msg_flg;

    public short ply_next_pos_set_wait;
    public short ply_next_pos_wait;
    public short ply_next_pos_x;
    public short ply_next_pos_y;
    public short ply_next_pos_old_x;
    public short ply_next_pos_old_y;
    public short ply_next_key_dir;
    public short ply_next_key_dir_cnt;
    public short ply_next_pos_start_x;
    public short ply_next_pos_start_y;
    public short ply_next_pos_disp_x;
    public short ply_next_pos_disp_y;
    public short ply_next_hosei_x;
    public short ply_next_hosei_y;
    public short ply_next_talk_id;

    /// <summary>
    /// ply_next_pos_key is a long like joy, so key masks copy into it without a cast.
    /// </summary>
    public long ply_next_pos_key;
    public bool shadow_use_flg;
    public short efe_end_next_pha;
    public float map_scale_f;
    public float map_scale_f2;

    public sbyte map_top_obj_on;
    public short map_top_obj_make_time;
    public short map_top_obj_make_time_max;
    public short map_top_obj_type;
    public short map_top_obj_mode;
    public short map_top_obj_sub_time;
    public sbyte map_top_obj_wind;
    public sbyte map_top_obj_wind_flg;


    public int scr_work32;
    /// <summary>
    /// title_bg_cnt and title_bg_add are ints while title_bg_add_hugo is a short.
    /// </summary>
    public int title_bg_cnt;
    public int title_bg_add;
    public short title_bg_add_hugo;

    public int ship_btn_ctrl_typ;       // 移動方法
    public int ship_chk_cancel;       // 船判定キャンセル

    public int kakoi_cnt;       // カウント

    public short air_ship_obj_x;
    public short air_ship_obj_y;
    public short kotei_flo_cnt;

    public short top_draw_cnt;       // トップ画面描写上画像数

    public int keep_kakin_point;       // 課金ポイント保存
    public short kakin_jump_flg;

    public sbyte review_flg;       // レビューセーブフラグ
    public float bk_layer_zoom;       // ズーム値退避

    /// <summary>
    /// kakin_shop_flg and game_load_flg are bytes, unsigned from 0 to 255.
    /// </summary>
    public byte kakin_shop_flg;       // ショップフラグ
    public byte game_load_flg;       // ロードフラグ

    /// <summary>
    /// ply_fbx_load_idx is a byte, so its values run from 0 to 255 and never go negative.
    /// </summary>
    public byte ply_fbx_load_idx;       // プレイヤーカスタマイズ探索

    public int def_chr_obj_num;       // デフォルトキャラゾーン

    public byte ret_sel_flg;
    public float time_f;

    public  int eat_keep_max;

    public short jewel_drag_flg; //つかみ判定フラグ

    public short jewel_drag_pos_ofs; //タッチ移動値

    public short jewel_type_sizex;

    public short jewel_type_sizey;
    /// <summary>
    /// jewel_type_rotate and jewel_type_idx are bytes, while jewel_sel_rotate is a short.
    /// </summary>
    public byte jewel_type_rotate;
    public byte jewel_type_idx;

    public short jewel_type_base_x; //つかみ判定位置X

    public short jewel_sel_no; //つかみ判定

    public short jewel_sel_pos; //COM決定位置

    public short jewel_sel_rotate; //判定


    public short hurts_size_x;

    public short hurts_size_y;

    public short key_pad_chg_draw;

    public short pad_chg_wait;

    /// <summary>
    /// The four data_FlgHalfDrawAlpha* fields are independent ints that start at 0.
    /// </summary>
    public int data_FlgHalfDrawAlphaObj;

    public int data_FlgHalfDrawAlphaWork;

    public int data_FlgHalfDrawAlphaAdd;

    public int data_FlgHalfDrawAlphaWait;

    public byte heal_auto_pha;  // 全回復減少用

    public bool atk_spd_up_flg;

    public sbyte rune_lvup_chr;

    public bool efe_req_wait_chk;

    /// <summary>
    /// view_char is a short, not a C# char.
    /// </summary>
    public short view_char;
    public int make_scr_x;
    public int make_scr_y;

    /// <summary>
    /// memo_dialog_str is a string array that starts null. Reading .Length or indexing it before
    /// assignment throws NullReferenceException.
    /// </summary>
    public string[] memo_dialog_str;

    /// <summary>
    /// chg_key_flg and chg_key_flgw are longs, matching the width of the joy masks.
    /// </summary>
    public long chg_key_flg;
    public long chg_key_flgw;

    public int plyIdx;
    public int ply_sub_num;
    public int ply_npc_num;
    public int ply_npc_img;
    public int ply_npc_muki;
    public int now_mov_flg;
    public int map_haba;
    public int spc_load_flg;
    public int game_think_cnt;
    public int map_fade_cnt;
    public int local_map_jmp;
    public int worp_on_flg;
    public int chg_not_cnt;
    public int worpPosAddX;
    public int worpPosAddY;
    public int mapLvl;
    public int OldmapNum;
    public int map_continue_flg;
    public int diaMod;
    public int last_move_cnt;
    public int scr_unlock;
    public int player_walk_end_flg_bk;
    public int gchr_talk_id;
    public int move_masu_flg;
    public int worp_ret;
    /// <summary>
    /// omori_wit and omori_wit_old are separate ints, so the _old value changes only when assigned
    /// directly.
    /// </summary>
    public int omori_wit;
    public int omori_wit_old;
    public int brkChrIdx;
    public int squ_hit_cnt;
    public int pshCnt;
    public int bk_talk_id;
    public int boots_time;
    public int spike_time;
    public int not_srip_cnt;
    public int old_speed;
    public int chr_ind_spd;
    public int throw_ofs;
    public int cntStp;
    public int scr_msg_wait_mem;
    public int scr_msg_next_cnt;
    public int yes_no_flg;
    public int title_wait;
    public int scr_now_x;
    public int scr_now_y;
    public int scr_now_xw;
    public int scr_now_yw;
    public int add_scr_x;
    public int add_scr_y;
    public int add_scr_x_work;
    public int add_scr_y_work;
    public int scr_stop_idx;
    public int next_sroll_init;
    public int deathMapCnt;
    public int deathMapNum;
    public int deathPlaNum;
    public int ms_lock_cnt;
    public int ms_lock_work;
    /// <summary>
    /// The ply_nor_skill position set keeps the current value, an _old and an _old2 copy for each
    /// axis. All six are independent ints.
    /// </summary>
    public int ply_nor_skill_button;
    public int ply_nor_skill;
    public int ply_nor_skill_mode;
    public int ply_nor_skill_muki;
    public int ply_nor_skill_x;
    public int ply_nor_skill_y;
    public int ply_nor_skill_x_old;
    public int ply_nor_skill_y_old;
    public int ply_nor_skill_x_old2;
    public int ply_nor_skill_y_old2;
    public int ply_nor_skill_add_x;
    public int ply_nor_skill_add_y;
    public int ply_nor_skill_talk_id;
    public int ply_hit_mv_cnt;
    public int nuru_vec;
    /// <summary>
    /// nuru_xw and nuru_yw are shorts while nuru_vec is an int.
    /// </summary>
    public short nuru_xw;
    public short nuru_yw;
    public int now_worp_hit;
    /// <summary>
    /// mapNumDsp and plaNumDsp are shorts, so assigning the int mapNum or plaNum to them needs a
    /// narrowing cast.
    /// </summary>
    public short mapNumDsp;
    public short plaNumDsp;
    public short null_parts_map_num;
    public short magSelFlg;
    public short scr_move_flg;
    public short scr_sel_idx;
    /// <summary>
    /// worpPosXSub and worpPosYSub are ints, while worpMukiSub is a short.
    /// </summary>
    public int worpPosXSub;
    public int worpPosYSub;
    public short worpMukiSub;
    public short now_chr_worp_flg;
    public short now_hit_worp_idx;
    public short hit_worp_idx_cancel;
    public short now_hit_chr_num;
    public short chr_disp_off_x;
    public short chr_disp_off_y;
    public short last_sepa_cnt;
    public short hpAdd;
    public short gchr_up_disp_cnt;
    public short egg_mon_make_flg;
    public short mini_map_zoom;
    public short mini_map_put_w;
    public short mini_map_put_h;
    public short mini_map_png_act;
    public short mini_map_png_px;
    public short mini_map_png_py;
    public short mini_map_png_w;
    public short mini_map_png_h;
    public short mini_map_png_siz;
    public short mini_map_obj_act;
    public short mini_map_obj_px;
    public short mini_map_obj_py;
    public short msg_next_lock;
    public short eve_mag_chr;
    public short door_op_msg_wait;
    public short snd_wait_cnt;
    public short scr_eve_move_suikomi_eve;
    public short scr_eve_move_suikomi_chr;
    public short map_floor_num_flo;
    public short map_floor_num_nam;
    public short map_floor_num_typ;
    public short map_floor_num_idx;
    public short memo_dialog_mode;
    public short jouhou_act;
    public short scr_go_pause_mode;
    public short scr_go_pause_kill;
    public short ship_chr_idx;
    public short ship_chk_hit;
    public short ship_exit_x;
    public short ship_exit_y;
    public short ship_ori_x;
    public short ship_ori_y;
    public short ship_ori_idx;
    public short bomb_chr_idx;
    public short bom_throw_ofs;
    /// <summary>
    /// bom_act_ach_cnt and bom_act_ach_max are both shorts, so they compare and copy with no cast.
    /// </summary>
    public short bom_act_num;
    public short bom_act_pha;
    public short bom_act_time_out;
    public short bom_act_ach_cnt;
    public short bom_act_ach_max;
    public short chr_make_pos_typ;
    /// <summary>
    /// worpMuki2 is an sbyte, separate from worpMuki and worpMukiSub.
    /// </summary>
    public sbyte worpMuki2;
    public sbyte worpWalkOld;
    public sbyte spc_key_on;
    public sbyte move_add_lock;
    public sbyte move_add_muki;
    public sbyte separate_flg;
    public sbyte map_png_num;
    public sbyte first_suberi_flg;
    public sbyte not_worp_dialog_flg;
    public sbyte mst_lok_fall;
    public sbyte play_lock_cnt;
    public sbyte plyDth;
    public sbyte chr_ind_muki;
    public sbyte mapEV_clr_cansel;
    /// <summary>
    /// spd_mul is an sbyte. Multiplying it by an int yields an int, so the product is not limited
    /// to the sbyte range.
    /// </summary>
    public sbyte spd_mul;
    public sbyte gchr_main_sub_flg;
    public sbyte dashAtk;
    public sbyte spCnt;
    public sbyte spFlg;
    public sbyte hpCnt;
    public sbyte msg_qsv_set;
    public sbyte kaiwa_add_idx;
    public sbyte map_stop_no;
    public sbyte map_scroll_hosei_flg;
    public short chr_mov_num_sub;
    public short chr_mov_x;
    public short chr_mov_y;
    public short scr_msg_bom_tim;
    public short scr_msg_bom_x;
    public short scr_msg_bom_y;
    public short scr_msg_efeAge_act;
    public short scr_msg_efeAge_idx;
    public short scr_msg_efeAge_cnt;
    public short scr_msg_efeAge_x;
    public short scr_msg_efeAge_y;
    public short scr_mag_act;
    public int ply_efe_num;
    public int ply_efe_cnt;
    public int ply_efe_dis;
    public sbyte ply_efe_vec;
    public sbyte ply_efe_level;
    public sbyte ply_rec_moreCnt;
    public int chr_eve_num;
    public int chr_eve_num_sub;
    public short chr_eve_pos_x;
    public short chr_eve_pos_y;
    public short chr_eve_fal_siz;
    public int inhala_dis;
    public sbyte town_in_flg;
    public sbyte ply_fal_flg;
    public sbyte ply_acc_flg;
    public sbyte ply_plt_cnt;
    public sbyte ply_plt_efe;
    public int efe_ptn_idx;
    public int ply_act_flg;
    public int ply_act_num;
    public int old_ply_act_num;
    public int ply_act_time_out;
    public short ply_now_x;
    public short ply_now_y;
    /// <summary>
    /// ply_act_ach_cnt is an sbyte while ply_act_ach_max is an int. The counter cannot exceed 127
    /// even when the maximum is larger.
    /// </summary>
    public sbyte ply_act_ach_cnt;
    public int ply_act_ach_max;
    public int next_magic_flg;
    public int not_mag_cnt;
    public int select_cnt;
    public int ply_up_cnt;
    public sbyte mst_eve_cnt;
    public sbyte mst_eve_suc;
    public int ply_srp_cnt;
    public int ply_sub_srp_cnt;
    public int ply_wit_cnt;
    public int ply_hit_mst;
    public int ply_sub_jmp_flg_wait;
    public sbyte ply_sub_jmp_flg;
    public sbyte ply_sub_mov_flg;
    public sbyte ply_sub_jmp_vec;
    public sbyte ply_chg_flg;
    public sbyte ply_ent_flg;
    public sbyte ply_srp_flg;
    public sbyte ply_sub_srp_flg;
    public sbyte ply_ara_cnt;
    public sbyte ply_jmp_cnt;
    public sbyte ply_buf_chk;
    public short mst_idx_sta;
    public short mst_idx_max;
    public short brk_idx_sta;
    public short brk_idx_max;
    /// <summary>
    /// flo_start_idx is an int while flo_idx_max is a short.
    /// </summary>
    public int flo_start_idx;
    public short flo_idx_max;
    public sbyte flo_ply_sub_flg;
    /// <summary>
    /// lif_idx_max and sikake_idx_max are sbytes, so each tops out at 127.
    /// </summary>
    public sbyte lif_idx_max;
    public sbyte lif_thw_flg;
    public sbyte sikake_idx_max;
    public short put_uin_num;
    public int hako_nose_cnt;
    public short bosWarItemGetNum;
    public short bosWarItemGetTim;
    public short bosWarItemGetTimMax;
    public short atrWlkStiStart;
    public short chgWlkCnt;
    /// <summary>
    /// The atrCnt_*_hit counters are ints that start at 0.
    /// </summary>
    public int atrCnt_hedge_hit;
    public int atrCnt_L_hit;
    public int atrCnt_blk_hit;
    /// <summary>
    /// draw_chr_zoom and its two idx fields are ints, while draw_fall_line and map_hit_umi below
    /// are ints as well.
    /// </summary>
    public int draw_chr_zoom;
    public int draw_chr_zoom_idx;
    public int draw_chr_zoom_idx_sub;
    public int draw_fall_line;
    public int map_hit_umi;

}

}
