using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public partial class gameSystem{

  private void analytics_item_send(GameLib app){
	int idx;
	int st;
	int val;

	for (idx = 0; idx < analytics_item_cnt; idx++) {
	  st = analytics_item_req_idx[idx];
	  val = analytics_item_req_val[idx];
	  analytics_send_idx(app, st, val);
	}
	analytics_item_init();
  }

  private void analytics_check_point(GameLib app, int idx){
	switch (idx){
	case 2:
	  if (app.sys_save[KEY_DIR_16] == 1) {
		analytics_send_idx(app, KEY_DIR_ANA_ALL3, (long)1);
	  }
	  else if(app.sys_save[KEY_DIR_16] == 2){
		analytics_send_idx(app, KEY_DIR_ANA_ALL4, (long)1);
	  }
	  else{
		analytics_send_idx(app, KEY_SENSOR_INIT, (long)1);
	  }
	  if (app.sys_save[KEY_DIR_18] == 0) {
		analytics_send_idx(app, KEY_DIR_ALL, (long)1);
	  }
	  else{
		analytics_send_idx(app, KEY_DIR_MAX, (long)1);
	  }
	  if (app.sys_save[KEY_DIR_17] != 0) {
		analytics_send_idx(app, 57, (long)1);
	  }
	  else {
		analytics_send_idx(app, 58, (long)1);
	  }
	  break;
	default:
	  break;
	}
  }

  private int get_story_quest_num(GameLib app)
  {
	int i;
	int top_quest;
	int top_quest_no;
	int num = 0;

    set_quest_list(app, 0);
	top_quest_no = get_top_quest_no(app);
	top_quest = app.have_item_list[top_quest_no];
	for (i = 0; i < quest_narabi_tbl.Length; i++) {
	  if (quest_narabi_tbl[i] == top_quest) {
		num = i + 1;
		break;
	  }
	}
	return num;
  }
  private void analytics_gameLV_change(GameLib app, int lv, int num)
  {
	int idx;
	int[] chaptertbl = new int[]{60,59};
	string strpoint;
	
	idx = -1;
	if (lv >= 0 && lv < chaptertbl.Length) {
	  idx = chaptertbl[lv];
	}
	if (idx >= 0 && idx < 61) {
	  strpoint = String.Format(analytics_send_str[idx][2], num);
	  analytics_send(app, analytics_send_str[idx][0], analytics_send_str[idx][1], strpoint, (long)1);
	}
  }

  private void analytics_check_AllLevelStop(GameLib app){
	int i;
	int count = 0;

	for (i = 0; i < 5; i++) {
	  if (app.scr_hensu[738 + i] >= 98) {
		count++;
	  }
	}
	if (count == 5) {
	  analytics_send_idx(app, KEY_DIR_5, (long)1);
	}
	return;
  }
  private void analytics_on()
  {
    Binding.analytics_create();
  }
  private void analytics_off()
  {
    Binding.analytics_destroy();
  }
  private void analytics_setting(GameLib app){
	if (app.sys_save[KEY_DIR_SHARP] != 0) {
	  analytics_on();
	}else{
	  analytics_off();
	}
  }
  private void analytics_send_idx(GameLib app, int idx, long value){
	if (idx >= 0 && idx < 61) {
	  analytics_send(app, analytics_send_str[idx][0], analytics_send_str[idx][1], analytics_send_str[idx][2], value);
	}
  }

  private void analytics_send(GameLib app, string category, string action, string label, long value){
	if (app.sys_save[KEY_DIR_SHARP] != 0) {
	  Binding.analytics_send(category, action, label, value);
	}
  }
  private void game_center_ctrl_init(GameLib app){
	game_center_access = 0;
	game_center_chk_timer = 0;
	
	gc_authenticateLocalPlayer_result = 0;
	
	code_trophy_num = 0;

	if(game_center_data_load() <= 0){
	  for(int i = 0; i < 4; i++){
		game_center_save[i] = 0;
		game_center_save_trans[i] = 0;
	  }
	}
	System.Buffer.BlockCopy(game_center_save, 0, game_center_save_back, 0, game_center_save.Length);
	System.Buffer.BlockCopy(game_center_save_trans, 0, game_center_save_back_trans, 0, game_center_save_trans.Length);
	gc_signin_chk_flg = 0;//gc_resign_chkで、サインイン処理をさせるかどうかのフラグ、0で、サインイン処理させる
  }
  private int game_center_ctrl(GameLib app){
	int req_trophy_num;
	string category;


	do{
	  req_trophy_num = 0;
	  
	  if(game_center_access!=0){
		app.not_flip_cnt=2;//backできないように
	  }
	  switch(game_center_access){
	  case 1:
		game_center_access = 2;
		return 1;
	  case 2:
		game_center_chk_timer = 0;
		game_center_access = 3;
		if(gc_isGameCenterAvailable() == false)
		{//GameCenter端末ではない
		  
		  game_center_access = 6;
		}else{
		  gc_authenticateLocalPlayer_result = 1;
		}
		return 1;
	  case 3:
		game_center_chk_timer++;
		if(game_center_chk_timer < 2 && gc_authenticateLocalPlayer_result == -1)
		{
		  return 1;
		}
		if(gc_authenticateLocalPlayer_result != -1 && gc_authenticateLocalPlayer_result != 0)
		{//認証成功
		  game_center_access = 4;
		}else{
		  game_center_access = 6;
		}
		return 1;
	  case 4:
		System.Buffer.BlockCopy(game_center_save, 0, game_center_save_back, 0, game_center_save.Length);
		System.Buffer.BlockCopy(game_center_save_trans, 0, game_center_save_back_trans, 0, game_center_save_trans.Length);
		loop_trophy = 0;
		idx_trophy = 0;
		game_center_access = 11;
		return 1;
	  case 11:
		category = trophy_id_chk_trans(game_center_save_back, game_center_save_back_trans, loop_trophy, idx_trophy, 2);
		if(category != null){
		  gc_reportAchievement((float)100, category);
		}else{
		  gc_authenticateLocalPlayer_result = 1;
		}
		game_center_access = 12;
		goto case 12;
	  case 12:
		if(gc_authenticateLocalPlayer_result == -1)
		{
		  return 1;
		}
		if(gc_authenticateLocalPlayer_result == 1){
		  req_trophy_num = 1;
		  game_center_access = 11;
		  idx_trophy++;
		  if(idx_trophy >= KEY_DIR_4){
			idx_trophy = 0;
			loop_trophy++;
			if(loop_trophy >= 1){
			  System.Buffer.BlockCopy(game_center_save_back, 0, game_center_save, 0, game_center_save.Length);
			  System.Buffer.BlockCopy(game_center_save_back_trans, 0, game_center_save_trans, 0, game_center_save_trans.Length);
			  game_center_data_save();
			  game_center_access = 8;
			  gc_authenticateLocalPlayer_result = 1;
			}
		  }
		}else{
		  game_center_access = 6;
		}
		break;
		
	  case 8:
		if(gc_authenticateLocalPlayer_result == -1)
		{
		  return 1;
		}
		game_center_access = 10;
		return 1;
	  
	  case 10:
		game_center_access = 9;
		goto case 9;
	  case 9:
		if(gc_authenticateLocalPlayer_result == 1){
		  if (game_center_access_mode == 1) {
			gc_showLeaderboard();
		  } else if (game_center_access_mode == 2){
			gc_showTrophyboard();
		  }
		  game_center_access = 5;
		}else{
		  game_center_access = 6;
		}
		return 1;
	  case 6:
		game_center_access++;
		return 1;
	  case 7:
		game_center_access = 5;
		return 1;
	  case 5:
		game_center_access = 0;
		return 1;
	  }
	}while(req_trophy_num == 1);
	
	return 0;
  }
  private Boolean gc_isGameCenterAvailable(){
	return GSYS.gpg_stat_chk();
  }
  private void gc_resign_in_chk(GameLib app){
	if(gc_signin_chk_flg == 0){
	  gc_signin_chk_flg = 1;
	  if(gc_isGameCenterAvailable() == false){
		gc_SignIn();
	  }
	}
  }
  private void gc_SignIn(){
	GSYS.gpg_sign_in();
  }
  private void gc_SignOut(){
	GSYS.gpg_sign_out();
  }
  private void gc_reportScore(long score, string category){
  }
  private void gc_authenticateLocalPlayer(){
  }
  private void gc_reportAchievement(float percent, string identifier){
	if(gc_isGameCenterAvailable() == false){
	  gc_authenticateLocalPlayer_result = 0;
	  return;
	}

    GSYS.gpg_achievement_set(identifier,percent);
	gc_authenticateLocalPlayer_result = 1;
  }
  private void gc_resetAchievement(){
  }

  private void gc_notifyAchievement(string title, string message){
	notify_req(title, message);
  }
  
  private void gc_showLeaderboard(){
	
  }

  private void gc_showTrophyboard(){
    GSYS.gpg_achievement_show();
  }

  private void scr_trophy_set(GameLib app, int mode, int num){
	int exeflg=1;

	if(exeflg!=0){
	  trophy_set(app, mode, num);
	}
  }
  private void trophy_set(GameLib app, int mode, int num){
	int i;
	int trophykakutoku;
	int trophy;
	int sen = 4;


	if (trophy_set_sub(app, mode, num, 0) != 0) {
	  trophy_id_chk_trans(game_center_save, null, 0, 0, 1);
	  trophy = 0;
	  for (i = 0; i < 1; i++) {
		trophykakutoku = bdat_get(app, game_center_save, i * sen, sen);
		trophy += trophy_cnt_get(trophykakutoku);
	  }
	}
  }
  private int trophy_set_sub(GameLib app, int mode, int num, int reset){
	int i, id, num_id;
	int trophykakutoku;
	int ret;
	int sen = 4;
	string trophyname;
	string[] title = new string[1];
	string[] message = new string[1];


	id = num_id = -1;
	ret = 0;
	if (mode >= 0 && mode < 1){
	  id = mode;
	  num_id = num;
	}
	if (id != -1) {
	  trophyname = trophy_id_chk_trans(game_center_save, null, mode, num_id, 3);
	  if (trophyname == null) {
		return ret;
	  }
	  num = 1 << num_id;
	  trophykakutoku = bdat_get(app, game_center_save, id * sen, sen);
	  if (reset != 0) {
		if ((trophykakutoku & num) != 0) {
		  ret = 1;
		  trophykakutoku &= ~num;
		}
	  } else {
		ret = 1;
		trophyname = trophy_id_chk_trans(game_center_save, null, mode, num_id, 0);
		if (trophyname != null) {
		  snd_req_sub(app, 14, 1);
		  notify_achievement_msg_get(mode, num_id, title, message);
		  gc_notifyAchievement(title[0], message[0]);
		}
		trophykakutoku |= num;
	  }
	  bdat_set(app, game_center_save, id * sen, trophykakutoku, sen);
	  if (ret != 0) {
		game_center_data_save();
	  }
	}
	return ret;
  }
  private int trophy_cnt_get(int num){
	int i;
	int numbit;
	int ret;


	numbit = 1;
	ret = 0;
	for (i = 0; i < KEY_DIR_20; i++) {
	  if ((num & numbit) != 0) {
		ret++;
	  }
	  numbit <<= 1;
	}
	return ret;
  }
  private int trophy_tbl_idx_get(int id, int num)
  {
	int i;
	int idx = -1;


	for (i = 0; trophy_tbl[i][0] != -1; i++) {
	  if (trophy_tbl[i][0] == id && trophy_tbl[i][1] == num) {
		idx = i;
		break;
	  }
	}
	return idx;
  }
  private void notify_achievement_msg_get(int id, int num, string[] title, string[] message)
  {
	int idx;


	idx = trophy_tbl_idx_get(id, num);
	if (idx < 0) {
	  title[0] = ns_msg_null;
	  message[0] = ns_msg_null;
	  return;
	}
	if (japan) {
	  title[0] = notify_achievement_tbl[idx][0];
	  message[0] = notify_achievement_tbl[idx][1];
	} else {
	  title[0] = eng_notify_achievement_tbl[idx][0];
	  message[0] = eng_notify_achievement_tbl[idx][1];
	}
  }
  private string trophy_id_chk_trans(sbyte[] buff, sbyte[] buff_trans, int id, int num, int mode)
  {
	int i;
	int bit;
	int accesscode;
	int sen = 4;
	GameLib app = gameLibWork;


	i = 0;
	all_trophy_cnt = 0;
	bit = bdat_get(app, buff, id * sen, sen);
	while (trophy_tbl[i][0] != -1) {
	  all_trophy_cnt++;
	  if (mode != 1) {
		if (trophy_tbl[i][0] == id && trophy_tbl[i][1] == num) {
		  if (mode == 3 || mode == 0 || (1 << num & bit) != 0) {
			if (buff_trans != null) {
			  accesscode = bdat_get(app, buff_trans, id * sen, sen);
			  accesscode |= 1 << (num & 31);
			  bdat_set(app, buff_trans, id * sen, accesscode, sen);
			}
			return achievement_id_tbl[i];
		  }
		}
	  }
	  i++;
	}
	return null;
  }
  private void notify_ctrl_init(){
	int i;

	for(i = 0; i < 10; i++){
	  notify_tit[i] = null;
	  notify_mes[i] = null;
	}
	notify_ctrl_parame_init();
  }
  private void notify_ctrl_parame_init(){
	notify_draw_idx = 0;
	notify_req_idx = 0;
	notify_req_cnt = 0;
	notify_pha = 0;
  }
  private void notify_req(string tit, string mes){
	notify_tit[notify_req_idx] = tit;
	notify_mes[notify_req_idx] = mes;
	notify_req_cnt++;
	notify_req_idx++;
	if(notify_req_idx >= 10){
	  notify_req_idx = 0;
	}
  }
  private void notify_ctrl(){
	GameLib app = gameLibWork;

	switch(notify_pha){
	case 0:
	  if(notify_req_cnt == 0){
		break;
	  }
	  goto case 1;
	case 1:
	  notify_draw_tit = notify_tit[notify_draw_idx];
	  notify_draw_mes = notify_mes[notify_draw_idx];
	  notify_draw_idx++;
	  if(notify_draw_idx >= 10){
		notify_draw_idx = 0;
	  }
	  setFont(0, KEY_DIR_16);
	  int w1 = get_str_width(notify_draw_tit);
	  setFont(0, KEY_DIR_12);
	  int w2 = get_str_width(notify_draw_mes);
	  setFont(0, KEY_DIR_22);
	  if(w2 < w1){
		w2 = w1;
	  }
	  notify_w = w2 + KEY_DIR_20;
	  notify_th = KEY_DIR_MENU;
	  notify_mh = KEY_DIR_22;
	  notify_h = notify_th + notify_mh;
	  n_icon_w = 80;
	  n_icon_x = (960 - (n_icon_w + notify_w)) / 2;
	  notify_x = n_icon_x + n_icon_w;
	  notify_y = 0 - notify_h;
	  notify_dy = KEY_DIR_8;
	  notify_spd = KEY_DIR_8;
	  notify_wait = KEY_DIR_ANA_ALL;
	  notify_pha = 2;
	  goto case 2;
	case 2:
	  notify_y += notify_spd;
	  if(notify_y >= notify_dy){
		notify_y = notify_dy;
		notify_pha = 3;
	  }
	  break;
	case 3:
	  if(--notify_wait <= 0){
		notify_wait = 0;
		notify_req_cnt--;
		if(notify_req_cnt > 0){
		  notify_pha = 1;
		}else{
		  notify_pha = 4;
		}
	  }
	  break;
	case 4:
	  notify_y -= notify_spd;
	  if(notify_y <= 0 - notify_h){
		notify_y = 0 - notify_h;
		notify_pha = 0;
	  }
	  break;
	}
	if(notify_pha != 0){
	  if (n_icon_w == 0) {
		__setColor(app , 0xb1cc3a);
		_fillRect(n_icon_x - 1, notify_y - 1, notify_w + 2, notify_th + 2);
	  }
	  __setColor(app , 0xc0c0c0);
	  _fillRect(notify_x, notify_y, notify_w, notify_th);
	  __setColor(app , 0xf0f0f0);
	  _fillRect(notify_x, notify_y + notify_th, notify_w, notify_mh);
	  if (n_icon_w != 0) {
		_fillRect(n_icon_x, notify_y, n_icon_w, notify_h);
	  }
	  __setColor(app , 0x606060);
	  _drawRect(n_icon_x, notify_y, n_icon_w + notify_w, notify_h);

	  __setColor(app , 0);
	  setFont(0, KEY_DIR_16);
	  drawStringCenter(notify_draw_tit, notify_x + notify_w / 2, notify_y + (notify_th - KEY_DIR_22) / 2);
	  setFont(0, KEY_DIR_12);
	  drawStringCenter(notify_draw_mes, notify_x + notify_w / 2, notify_y + notify_th + (notify_mh - KEY_DIR_10) / 2);
	  setFont(0, KEY_DIR_22);
	  SprReq(shared_data.sys_tex_font[9], n_icon_x + (n_icon_w - USER_KEY_BUTTON_MAX) / 2, notify_y + (notify_h - USER_KEY_BUTTON_MAX) / 2, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0);
	}
  }

  private int game_center_data_save(){
	FileStream fs = null;
	byte[] buff = new byte[8];
	int save_idx, fss_fail_flg, wrt_siz;
	string path;

	path = "gc_save";
	wrt_siz = 8;
	System.Buffer.BlockCopy(game_center_save, 0, buff, 0, 4);
	System.Buffer.BlockCopy(game_center_save_trans, 0, buff, 4, 4);
	
	for(save_idx = 0; save_idx < 5; save_idx++){
	  fss_fail_flg = 0;
	  try{
		fs = new FileStream(mem_path + path ,FileMode.OpenOrCreate,FileAccess.Write);
		fs.Write(buff,0,wrt_siz);
	  }
	  catch (System.Exception){
		fss_fail_flg = 1;
	  }
	  finally {
		try{
		  if(fs!=null){
			fs.Close();
			fs.Dispose();
		  }
		}catch (System.Exception){
		  fss_fail_flg = 1;
		}
	  }
	  if(fss_fail_flg == 0){
		break;
	  }
	}
	
	if(save_idx >= 5){//失敗
	  return -1;
	}else{
	  return wrt_siz;
	}		
  }

  private int game_center_data_load(){
	FileStream fs = null;
	byte[] buff = null;
	int read_idx, fss_fail_flg, read_siz, siz, res, rd;
	string path;

	path = "gc_save";
	read_siz = 8;
	for (read_idx = 0; read_idx < 5; read_idx++) {
	  fss_fail_flg = 0;
	  try {
		fs =new FileStream(mem_path + path,FileMode.Open,FileAccess.Read);
		siz = (int)fs.Length;
		if (buff != null) {
		  buff = null;
		}
		buff = new byte[siz];
		res = 0;
		while (siz > 0) {
		  rd = fs.Read(buff, res, siz);
		  res += rd;
		  siz -= rd;
		}
	  }
	  catch (System.Exception){
		fss_fail_flg = 1;
	  }
	  finally {
		if(fs!=null){
		  fs.Close();
		  fs.Dispose();
		}
	  }
	  if(fss_fail_flg == 0){
		break;
	  }
	}
	if(read_idx >= 5){
	  return -1;
	}
	if(read_siz > buff.Length){
	  read_siz = buff.Length;
	}
	System.Array.Resize(ref buff, 8);
	System.Buffer.BlockCopy(buff, 0, game_center_save, 0, 4);
	System.Buffer.BlockCopy(buff, 4, game_center_save_trans, 0, 4);
	return read_siz;
  }
  private void gms_sign_in_btn_ctrl_init(){
	gms_sign_in_btn_ctrl_wait = 0;
	gms_sign_in_btn_ctrl_draw = 0;
	gms_sign_in_btn_ctrl_mode = 0;
  }
  private void gms_sign_in_btn_ctrl_draw_req(int mode){
	if(mode == 0){
	  gms_sign_in_btn_ctrl_draw = 0;
	  gms_sign_in_btn_ctrl_mode = 0;
	}else{
	  gms_sign_in_btn_ctrl_draw = 1;
	  gms_sign_in_btn_ctrl_mode = mode - 1;
	}
  }
  private void gms_sign_in_btn_ctrl(GameLib app, int mode){
	int st;
	int x,y,w,h;
	int a_x,a_y;
	long keybit;

#if (UNITY_IOS) || (UNITY_ANDROID)
	st = KEY_DIR_30;
	
	w = 246;
	h = 84;
	x = 960 - w;
	y = 0;
	keybit = (long)1 << st;
	
	if((mode & 1) != 0){
	  sys_key_req( st, x,y,w,h, 1, 1);
	}
	if((mode & 2) != 0){
	  if(gc_isGameCenterAvailable() == false){
		a_x = 8;
		a_y = 10;
		SprReq(shared_data.sys_tex_font[7],x + a_x,y + a_y,-1,-1,-1,-1, 0, 0,100,100, 0, -1, 0);
	  }else{
		a_x = 8;
		a_y = 8;
		window_draw3(app, x + a_x, y + a_y, w - a_x*2 ,h - a_y*2, KEY_DIR_20);
		__setColor(app, 0xffffff);
		setHutiColor(app, 0);
		string gmc_on;
		if(japan){
		  gmc_on = "ログアウト";
		}else{
		  gmc_on = "Sign Out";
		}
		drawString_sub(app, gmc_on, x + (w / 2), y + (h - font_size) / 2, 5);
	  }
	}
	if((mode & 1) != 0){
	  if(gms_sign_in_btn_ctrl_wait == 0){
		if((app.joyTrg & keybit) != 0){
		  snd_req_sub(app, 14, 1);
		  if(gc_isGameCenterAvailable() == false){
			gc_SignIn();
			app.sys_save[KEY_DIR_ANA_ALL] = 1;
		  }else{
			gc_SignOut();
			app.sys_save[KEY_DIR_ANA_ALL] = 0;
		  }
		  gms_sign_in_btn_ctrl_wait = 4;
		  data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
		}
	  }else{
		gms_sign_in_btn_ctrl_wait--;
	  }
	}
#endif
  }
  private void gc_achivement_ctrl(GameLib app, int mode){
	int st;
	int x,y,w,h;
	long keybit;


	st = KEY_DIR_29;
	
	w = 110;
	h = 84;
	x = (960 - w) / 2;
	y = 0;
	keybit = (long)1 << st;

	if((mode & 1) != 0){
	  if(gc_isGameCenterAvailable() != false){
		if(gms_sign_in_btn_ctrl_wait == 0){
		  sys_key_req( st, x,y,w,h, 1, 1);
		  if((app.joyTrg & keybit) != 0){
			snd_req_sub(app, 14, 1);
			game_center_access_mode = 2;
			game_center_access = 1;
		  }
		}
	  }
	}
	if((mode & 2) != 0){
	  if(gc_isGameCenterAvailable() != false){
		SprReq(shared_data.sys_tex_font[8],x + (w - 90) / 2,y + (h - USER_KEY_BUTTON_MAX) / 2,-1,-1,-1,-1, 0, 0,100,100, 0, -1, 0);
	  }
	}
  }
  private void gpg_key_init(GameLib app){
	gms_sign_in_btn_ctrl_init();
  }
  private void gpg_key_ctrl(GameLib app){
	gms_sign_in_btn_ctrl(app, 1);
	gc_achivement_ctrl(app, 1);
  }
  private void gpg_key_draw(GameLib app){
	gms_sign_in_btn_ctrl(app, 2);
	gc_achivement_ctrl(app, 2);
  }
  public void g2d_camera_enable(){
	int i;

	for (i = 1; i < 5; i++) {
	  if (gcam_tbl[i] != null) {
		gcam_tbl[i].camera.enabled = true;
	  }
	}
  }
  public void g2d_camera_disable(){
	int i;

	for (i = 1; i < 5; i++) {
	  if (gcam_tbl[i] != null) {
		gcam_tbl[i].camera.enabled = false;
	  }
	}
  }
  private void g2d_init(int w, int h)
    {
	int i;

	camera.cullingMask = 0;
	gcam_tbl[0] = null;
	for (i = 1; i < 5; i++) {
	  gcam_tbl[i] = new GameObject();
	  gcam_tbl[i].name = "camera " + i;
	  gcam_tbl[i].AddComponent<Camera>();
	  if (i == 1) {
		gcam_tbl[i].camera.clearFlags = CameraClearFlags.SolidColor;
		gcam_tbl[i].camera.backgroundColor = new Color(0, 0, 0);
	  } else {
		gcam_tbl[i].camera.clearFlags = CameraClearFlags.Depth;
	  }
	  gcam_tbl[i].camera.clearFlags = CameraClearFlags.Depth;
	gobj2d_tbl[i] = new GameObject();
	gobj2d_tbl[i].name = "mesh " + i;
	gobj2d_tbl[i].AddComponent<MeshFilter>();
	gobj2d_tbl[i].AddComponent<MeshRenderer>();
	MeshFilter mf = gobj2d_tbl[i].GetComponent<MeshFilter>();
	mf.mesh = new Mesh(); 
	layer_zoom[i] = 1.0f;
    }
	mtl_dict = new Dictionary<long,int>();
	mtl_idx = 0;

	for (i = 0; i < 2000; i++) {
	  req_vert[i] = new Vector3[4];
	  req_uv[i] = new Vector2[4];
	  req_col[i] = new Color[4];
	}
	pofs = 0;
	draw_pofs = 0;
	fonty = 2;//fontの座標補正
	tex_font_init();

	for (i = 0; i < 10; i++) {
	  save_clip[i] = new int[4];
	}
	disp_width = w;
	disp_height = h;
	setClip(-screen_ofx, -screen_ofy, screen_width, screen_height);
	save_clip_idx = 0;
	clip_enable_flg = true;
  }
  private void g2d_camera_init(float zoom)
  {
    float sx, sy;
    float csx, csy;
    float rw, rh;
    Boolean clear = true;

	gcam.camera.depth = cam_layer;
	gcam.camera.cullingMask = 1 << cam_layer;
	
	sx = camera.pixelWidth / (float)disp_width;
	sy = camera.pixelHeight / (float)disp_height;
	if (sx < sy) {
	  view_scale = sx;
	} else {
	  view_scale = sy;
	}
	rw = disp_width * view_scale;
	rh = disp_height * view_scale;
	csx = (camera.pixelWidth - rw) / 2;
	csy = (camera.pixelHeight - rh) / 2;
	if (clear) {
	  gcam.camera.rect = new Rect(csx / camera.pixelWidth, csy / camera.pixelHeight,
      rw / camera.pixelWidth,rh / camera.pixelHeight);
	  gcam.camera.orthographicSize = disp_height / 2 / zoom;
	}
	view_x = csx;
	view_y = csy;
	gcam.camera.orthographic = true;
	gcam.camera.near = 0.3f;
	gcam.camera.far = 2001f;
	gcam.camera.transform.position = new Vector3(disp_width / 2 + 0.5f,  disp_height / 2 + 0.5f, 2000f);
	if (screen_rotate == 0) {
	  gcam.camera.transform.rotation = new Quaternion(1, 0, 0, 0);
	} else {
	  gcam.camera.transform.rotation = new Quaternion(0, 1, 0, 0);

	}
  }
  private void g2d_camera_init(float zoom, float x, float y, float w, float h, float w2, float h2, float cx, float cy)
  {

    bool clear = true;

	gcam.camera.depth = cam_layer;
	gcam.camera.cullingMask = 1 << cam_layer;

	if (clear) {
	  gcam.camera.rect = new Rect(x / camera.pixelWidth, y / camera.pixelHeight,
      w / camera.pixelWidth, h / camera.pixelHeight);
	  gcam.camera.orthographicSize = h2 / 2 / zoom;
	}
	gcam.camera.orthographic = true;
	gcam.camera.near = 0.3f;
	gcam.camera.far = 2001f;
	gcam.camera.transform.position = new Vector3(cx + 0.5f,  cy  + 0.5f, 2000f);
	gcam.camera.transform.rotation = new Quaternion(1, 0, 0, 0);
  }

  public void req_init()
  {
	int i;

	for (i = 1; i < 5; i++) {
	  gcam_tbl[i].SetActiveRecursively(false);
	  gobj2d_tbl[i].SetActiveRecursively(false);
	}
	req_cnt = 0;
	g3d_req_cnt = 0;
	cam_layer = 1;
	if (gameLibWork.game_end_flg == 4)
	{
	  gameLibWork.game_end_flg = 0;
	}
  }
  public void g2d_req_init(float zoom)
  {

	gcam = gcam_tbl[cam_layer];
	gobj2d = gobj2d_tbl[cam_layer];
	g2d_camera_init(zoom);
    gobj2d.layer = cam_layer;//gobj2dと作らないと、gcamだけ生き残る
	gcam.SetActiveRecursively(true);
	gobj2d.SetActiveRecursively(true);
  }
  public void g2d_req_init(float zoom, float x, float y, float w, float h, float cx, float cy)
  {

	gcam = gcam_tbl[cam_layer];
	gobj2d = gobj2d_tbl[cam_layer];
	y = 640 - (y + h);
	g2d_camera_init(zoom, view_x  + x * view_scale, view_y + y * view_scale, w * view_scale, h * view_scale, w, h, cx, cy);
    gobj2d.layer = cam_layer;//gobj2dと作らないと、gcamだけ生き残る
	gcam.SetActiveRecursively(true);
	gobj2d.SetActiveRecursively(true);
  }
  
  public int KasanMaterialChk(string mat_name)
  {
	int loop;
	int i;
	int ret = 0;
	string[] kasan_mat_list = new string[]{
	  "mon08_2 (Instance)",
	  "mon08_g_2 (Instance)"
	  };

	loop = kasan_mat_list.Length;
	for (i = 0; i < loop; i++) {
	  if (kasan_mat_list[i] == mat_name) {
		ret = 1;
	  }
	}
	return ret;
  }
  public Material makeMaterial
  (int properties_idx, int zwrite_idx, int dblend_idx,
   int cull_idx, int bind_idx, int combine_idx,
   int light_idx, int tno, int reset_mode) {

	Material mat;
	int ret;
	long key;
	
	key = ((long)properties_idx +
		   zwrite_idx * 10 +
		   dblend_idx * 100 +
		   cull_idx * 1000 +
		   bind_idx * 10000 +
		   combine_idx * 100000 +
		   light_idx * 1000000) * 1000 + tno;
	ret = -1;

	if (reset_mode != 0) {
	  if (mtl_dict.ContainsKey(key)) {
		ret = mtl_dict[key];
		mtl_tbl[ret] = null;
		mtl_dict.Remove(key);
	  }
	}
	if (mtl_dict.ContainsKey(key)) {
	  int idx;

	  idx = mtl_dict[key];
	  mat = mtl_tbl[idx];
	} else {
	  string tmp;
	  
	  tmp = "Shader \"Material\" {";
	  if (bind_idx == 1) {
		tmp += 	"\tProperties {" +
			"\t\t_MainTex (\"Texture\", 2D) = \"white\" {}" +
			"\t"+ properties_tbl[properties_idx] + "" +
			"\t}";
	  }
	  tmp += 	"\tSubShader {" +
		"\t\tPass {" +
		"\t\t" + zwrite_tbl[zwrite_idx] +
		"\t\t" + blend_tbl[dblend_idx] +
		"\t\t" + cull_tbl[cull_idx] +
		"\t\t" + lighting_tbl[light_idx] +
		"\tZTest Less" +
	"\tAlphaTest Greater 0" + 
		"\t\t\tBindChannels {" +
		"\t\t\t\tBind \"Vertex\", vertex" +
		"\t\t\t\tBind \"Color\", color" +
		"\t\t\t" + bind_tbl[bind_idx] +
		"\t\t\t}";
	  if (bind_idx == 1) {
		tmp += 	"\t\t\tSetTexture [_MainTex] {" +
		  "\t\t\t" + combine_tbl[combine_idx] +
		  "\t\t\t}";
	  }
	  tmp += 		"} } }";
	  if (ret == -1) {
		mtl_dict.Add(key, mtl_idx);
		mat = mtl_tbl[mtl_idx] = new Material(tmp);
		mtl_idx++;
	  } else {
		mtl_dict.Add(key, ret);
		mat = mtl_tbl[ret] = new Material(tmp);
	  }
	}
	if (bind_idx == 1) {
	  mat.mainTexture = tex_tbl[tno];
	}
	return mat;
  }
  public void deleteGameObjectRec(int no){
	if(GSYS.cobj_data_obj[no]!=null){
	  cobj_data_del_flg[no] = true;
	}
  }
  public void deleteTexRec(int no){
	if (no >= 0 && tex_tbl[no] != null) {
	  cobj_tex_del_flg[no] = true;
	}
  }
  private void deleteMaterial(){
	int i;

	for (i = 0; i < 200; i++) {
	  if (mtl_tbl[i] != null) {
		mtl_tbl[i] = null;
	  }
	}
  }

}
