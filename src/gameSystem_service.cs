public partial class gameSystem
{

// 保存先 (0: 本体, 1: SD カード)
private int storage_mode;

// 外部データのダウンロード
// 添字はファイル番号 (sub_download_file_tbl の添字、data00..data20) と分割番号。
// 大きさは sub_download_file_tbl.Length 件と、その最大分割数以上であること。
private short data_download_idx;
private short data_download_max;
/// <summary>
/// Sized 32, the row count of data_download_sub_tbl, whose rows hold 64 split numbers each, so at
/// most 32 files and 64 parts per file fit.
/// </summary>
private short[] data_download_tbl = new short[32];
private short[] data_download_sub_idx = new short[32];
private short[] data_download_sub_max = new short[32];
private short[,] data_download_sub_tbl = new short[32, 64];
private int data_download_end_flg;	// 1: 成功, 2/3: 失敗
private int data_download_retry_cnt;
private short data_download_progress;
private short data_download_progress_add;
private string dl_fname;
// ダウンロード元のサーバ ($GAME_DATA_URL、/ で終わる。既定はこの機械の server/serve.sh)
public static string data_url = System.Environment.GetEnvironmentVariable("GAME_DATA_URL") ?? "http://127.0.0.1:8000/";
private int dl_all_size;	// MB
private int coroutine_pha;
/// <summary>
/// coroutine_make_flg is read and reset to 0 by coroutine_start at the end of each Update: 1 or 2
/// also becomes coroutine_pha, while 3 and 4 start other coroutines.
/// </summary>
private int coroutine_make_flg;
private int coroutine_make_flg_req;

// ゲーム中の保存・ファイルキャッシュ
private long game_q_save_flg;
private long game_q_save_wait;
private int game_q_save_data;
private sbyte[] file_cash_buff;
/// <summary>
/// A one-element array, not an int: a reference to it can be handed on and the size written into
/// its single slot.
/// </summary>
private int[] file_cash_buff_size = new int[1];

// ゲームセンター・実績
private int game_center_access;
private int game_center_access_mode;
private int game_center_chk_timer;
private sbyte[] game_center_save = new sbyte[4];
private sbyte[] game_center_save_trans = new sbyte[4];
private sbyte[] game_center_save_back = new sbyte[4];
private sbyte[] game_center_save_back_trans = new sbyte[4];
private int gc_authenticateLocalPlayer_result;	// -1: 待ち, 0: 失敗, 1: 完了
private int gc_signin_chk_flg;
private int gms_sign_in_btn_ctrl_wait;
private int gms_sign_in_btn_ctrl_draw;
private int gms_sign_in_btn_ctrl_mode;
private int idx_trophy;
private int loop_trophy;
private int all_trophy_cnt;
private int code_trophy_num;

// 通知バナー (10 件のリング)
private string[] notify_tit = new string[10];
private string[] notify_mes = new string[10];
private string notify_draw_tit;
private string notify_draw_mes;
private int notify_req_idx;
private int notify_draw_idx;
private int notify_req_cnt;
private int notify_pha;
private int notify_x;
private int notify_y;
private int notify_w;
private int notify_h;
private int notify_th;
private int notify_mh;
private int notify_dy;
private int notify_spd;
private int notify_wait;
private int n_icon_x;
private int n_icon_w;
private string ns_msg_null = string.Empty;

// アナリティクス (61 件)
private int analytics_item_cnt;
/// <summary>
/// Both hold 61 entries; an index from 61 upward throws IndexOutOfRangeException.
/// </summary>
private int[] analytics_item_req_idx = new int[61];
private int[] analytics_item_req_val = new int[61];
private int code_analytics_value;
private string analytics_privacy_url = string.Empty;	// 値は最初のコミットにない

// Web ビュー
private int web_view_ctrl_pha;
private string web_view_url;
private int web_view_ml;
private int web_view_mt;
private int web_view_mr;
private int web_view_md;
private int web_view_window_x;
private int web_view_window_y;
private int web_view_window_w;
private int web_view_window_h;

// お知らせ・課金・端末
private int news_flg;
private int kakin_req_flg;
private int kakin_ans_flg;
private int kakin_cancel_flg;
private bool network_act;
private int xplay_flg;
private int xplay_chk_cnt;
private int otoiawase_wait;
private int back_draw_cnt;
/// <summary>
/// A float, unlike the int counters around it, so it can count fractions of a loop.
/// </summary>
private float movie_loop_cnt;

}
