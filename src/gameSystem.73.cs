/*
 * Turns each frame's raw key, analog and touch state into key and trigger bit masks, and tracks up
 * to two drag areas that drive scrolling button lists and flick gestures. key_ctrl runs once per
 * frame: it reads the soft key labels, merges the analog and system key masks, then calls _key_set
 * and _key_make, which fold in the back and menu triggers that onKeyEventBack and onKeyEventMenu
 * queued. The drag helpers share per-slot arrays indexed by drag_id: drag_area_set arms a slot,
 * drag_ctrl reads touches into gesture codes, and drag_button_ctrl turns those codes into a list
 * index plus a pixel offset. drag_button_draw_ctrl then applies that offset when drawing.
 * flick_chk is a separate single-touch flick detector with its own start and timer arrays.
 */
using System;

public partial class gameSystem
{
    /// <summary>
    /// Builds this frame's key state; the soft label checks must run before onKeyEventBack, which
    /// reads the menu_return flags set here.
    /// </summary>
    private void key_ctrl()
    {
        Int32 chg_num;
        long sys_key;
        shared_data.analog_gage_y = shared_data.analog_gage_y_w[0];

        // Both flags start at 0 every frame, so they reflect only the labels currently shown; the
        // label checks are exact string matches, and any other text leaves them at 0.
        gameLibWork.menu_return[0] = gameLibWork.menu_return[1] = 0;
        gameLibWork.menu_end[0] = gameLibWork.menu_end[1] = 0;

        if (gameLibWork.soft_label[0] != null)
        {
            if (gameLibWork.soft_label[0] == "戻る" || gameLibWork.soft_label[0] == "やめる")
            {
                gameLibWork.menu_return[0] = 1;
            }
            if (gameLibWork.soft_label[0] == "終了")
            {
                gameLibWork.menu_end[0] = 1;
            }
            if (gameLibWork.soft_label[0] == "Back")
            {
                gameLibWork.menu_return[0] = 1;
            }
            if (gameLibWork.soft_label[0] == "Close")
            {
                gameLibWork.menu_end[0] = 1;
            }
        }

        if (gameLibWork.soft_label[1] != null)
        {
            if (gameLibWork.soft_label[1] == "戻る")
            {
                gameLibWork.menu_return[1] = 1;
            }
            if (gameLibWork.soft_label[1] == "終了")
            {
                gameLibWork.menu_end[1] = 1;
            }
            if (gameLibWork.soft_label[1] == "Back")
            {
                gameLibWork.menu_return[1] = 1;
            }
            if (gameLibWork.soft_label[1] == "Close")
            {
                gameLibWork.menu_end[1] = 1;
            }
        }
        // The value returned here is only passed on to sys_key_ctrl further down.
        chg_num = sys_key_buff_idx_chg();

        // With no analog key request pending, the analog direction bits are dropped so they are
        // not merged into gameWork.key.
        if (chk_key_req_ana() == 0)
        {
            shared_data.analog_key_dir_flg = 0;
        }
        sys_katamui_sensor_ctrl();
        // gameWork.key starts from the analog direction bits, and the system key mask is ORed in
        // below.
        gameWork.key = shared_data.analog_key_dir_flg;

        // A result of -1 discards the whole frame's input, including the analog bits and both
        // trigger masks, so nothing from this frame counts as pressed.
        if ((sys_key = sys_key_ctrl(chg_num)) == -1)
        {
            shared_data.analog_key_dir_flg = 0;
            gameWork.key = 0;

            gameWork.key_trg = 0;
            gameLibWork.joyTrg = 0;
            sys_key = 0;
        }
        gameWork.key |= sys_key;

        // _key_set must run first because _key_make reads app.joy as the current key mask.
        _key_set(gameLibWork, gameWork.key);
        _key_make(gameLibWork);
        gameWork.key_trg = gameLibWork.joyTrg;

        // Counts down one per frame and stops at 0.
        if (shared_data.not_sel_cnt > 0)
        {
            shared_data.not_sel_cnt--;
        }
        // Any move bit held this frame clears old_key.
        if ((gameLibWork.joy & gameSystem.DEF_KEY_MOVE) != 0)
        {
            old_key = 0;
        }

    }

    /// <summary>
    /// Keeps the previous mask in joyKeyOld, which is a separate field from joyOld; joyOld is
    /// updated only at the end of _key_make.
    /// </summary>
    public void _key_set(gameSystem.GameLib app, long now_key)
    {
        app.joyKeyOld = app.joy;
        app.joy = now_key;
    }

    public void _key_make(gameSystem.GameLib app)
    {
	    long key = app.joy;
	    // Trigger bits are those set now but not last frame: joyOld 0101 and key 0110 give xor
	    // 0011, which ANDed with key leaves 0010.
	    app.joyTrg = (key ^ app.joyOld) & key;

        //ここから追加処理
        app.joyAdd = key | app.joyOld;
        // joyAdd is the union of this frame's and last frame's keys, and joyAddTrg marks the bits
        // newly set in that union, so a one-frame tap still registers in joyAdd on the following
        // frame.
        app.joyAddTrg = (app.joyAdd ^ app.joyAddOld) & app.joyAdd;

        backKeyOnFlg = 0;
        // backKeyOnFlg is 1 only when onKeyEventBack ran since the last call (it sets
        // backKeyPadFlg) and left a back trigger queued.
        if (backKeyTrg != 0 && backKeyPadFlg != 0)
        {
            backKeyOnFlg = 1;
        }
        backKeyPadFlg = 0;
        // Queued back and menu triggers are merged into joyTrg once and then cleared, so each
        // event yields a trigger for exactly one call.
        app.joyTrg |= backKeyTrg;

        backKeyTrg = 0;

        app.joyTrg |= menuKeyTrg;

        menuKeyTrg = 0;

	    // While either not_flip counter is nonzero, all outputs are zeroed, including the back and
	    // menu triggers merged just above, which are already cleared and so are lost. joy_wait is
	    // then held at 2, which keeps the outputs blanked for two more calls after the counters
	    // reach 0.
	    if (gameLibWork.not_flip_cnt != 0 || gameLibWork.not_flip_cnt_w != 0){
		    app.joyTrg = 0;
		    app.joy = 0;
		    app.joy_wait = 2;
		    app.joyAdd = 0;
		    app.joyAddTrg = 0;
	    }
	    else if (app.joy_wait > 0){
		    // Covers the wait set above and the 3 set by onKeyEventBack when it starts the game
		    // end.
		    app.joy_wait--;
		    app.joyTrg = 0;
		    app.joy = 0;
		    app.joyAdd = 0;
		    app.joyAddTrg = 0;
        }

    	//ここまで追加処理
	    //前回のキーを覚えておく
	    app.joyAddOld = app.joyAdd;
	    // joyOld takes the raw key even when the outputs were blanked, so a key held through a
	    // blanked period does not fire a trigger once it ends.
	    app.joyOld = key;
    }

    /// <summary>
    /// Resolves a back event by priority: a return on soft key 0, a return on soft key 1, a dialog
    /// or return selection, a pending backKeyChk mask, and finally the game end request. Only the
    /// first condition that matches acts, and its bits wait in backKeyTrg until _key_make consumes
    /// them.
    /// </summary>
    public void onKeyEventBack(int mode){
	    if (gameLibWork.menu_return[0] == 1){
		    backKeyTrg |= _KEY_DIR_SOFT1;
	    }
	    else if (gameLibWork.menu_return[1] == 1){
		    backKeyTrg |= 512L;
	    }
	    else if (gameLibWork.dialogFlg != 0 || gameLibWork.ret_sel_flg != 0){
            backKeyTrg |= _KEY_DIR_SELECT;	// セレクトのみ
	    }
	    else if (backKeyChk != 0){
		    // backKeyChk is consumed here, so a later back event falls through to the next case.
		    backKeyTrg |= backKeyChk;
		    backKeyChk = 0;
	    }
        else if (mode == 0 && gameLibWork.game_end_flg == 0 && back_enable_flg != 0)
        {
		    // Only mode 0 can start the game end, and only once while game_end_flg is 0; joy_wait
		    // 3 blanks key output for three calls of _key_make.
		    gameLibWork.game_end_flg = 1;
		    gameLibWork.joy_wait = 3;
	    }
	    // Set on every back event, whichever branch ran, so _key_make can tell that a back event
	    // occurred.
	    backKeyPadFlg = 1;
    }

   /// <summary>
   /// Moves any pending menu key mask into menuKeyTrg and clears the source, so _key_make sees it
   /// once.
   /// </summary>
   public void onKeyEventMenu(){
	    if (shared_data.menuKeyChk != 0){
		    menuKeyTrg |= shared_data.menuKeyChk;
		    shared_data.menuKeyChk = 0;
	    }
    }



    //--------------------------------------------------------------
	/**
	 *	ドラッグ用のエリア設定をクリアする
	 */
	//--------------------------------------------------------------
   public void drag_area_init()
   {
	    // Clears both drag slots; drag_wait 5 makes drag_ctrl return 0 for its first five calls
	    // after the slot is armed.
	    for(int i = 0;i < 2; ++i){
		    drag_set_flg[i] = 0;
		    drag_reset_flg[i] = 0;
		    drag_start_x[i] = -1;
		    drag_start_y[i] = -1;
		    drag_end_x[i] = -1;
		    drag_end_y[i] = -1;
            drag_idx[i] = -1;
            drag_mode[i] = (int)drag_mode_t.NONE;
		    drag_time[i] = 0;
		    drag_key_area_max[i] = 0;
		    drag_wait[i] = 5;
	    }
    }

	//--------------------------------------------------------------
	/**
	 *	ドラッグの設定をリセットし、DRAG_WAITのカウントを減算し始める
	 */
	//--------------------------------------------------------------
    public void drag_area_reset(){

	    // Only flags both slots; drag_area_clr does the clearing, and drag_ctrl or drag_area_set
	    // clears a slot's flag again, so a slot that is polled or re-armed in between survives.
	    for(int i = 0;i < 2; ++i){
		    drag_reset_flg[i] = 1;
	    }
    }

	//--------------------------------------------------------------
	/**
	 *	drag_area_resetでドラッグの設定をリセットするフラグを立てて
	 *	いたら、ドラッグの設定を削除する
	 */
	//--------------------------------------------------------------
    public void drag_area_clr(){

	    for(int i = 0;i < 2; ++i){
		    // A slot is cleared only if it is armed and still flagged, and the clearing restores
		    // the five-call wait.
		    if (drag_set_flg[i] == 1 && drag_reset_flg[i] == 1){
			    drag_set_flg[i] = 0;
			    drag_start_x[i] = -1;
			    drag_start_y[i] = -1;
			    drag_end_x[i] = -1;
			    drag_end_y[i] = -1;
                drag_idx[i] = -1;
                drag_mode[i] = (int)drag_mode_t.NONE;
			    drag_time[i] = 0;
			    drag_key_area_max[i] = 0;
			    drag_wait[i] = 5;
		    }
	    }
    }

	//--------------------------------------------------------------
	/**
	 *	ドラッグの読み込みタイミング制御。DRAG_WAITの数値を直接変更
	 */
	//--------------------------------------------------------------
    public void drag_ctrl_wait_set(int drag_id,int wait){
	    // drag_id is not range-checked; the init loops cover ids 0 and 1.
	    drag_wait[drag_id] = wait;
    }

	//--------------------------------------------------------------
	/**
	 *	最初のタッチ場所をリセットする
	 */
	//--------------------------------------------------------------
    public void drag_ctrl_start_pos_set(int drag_id){
	    // Runs only while a drag start exists, and moves the start to a touch that is newly down
	    // this frame.
	    if (drag_start_x[drag_id] != -1){
		    int i;
		    int x = drag_area_x[drag_id];
		    int y = drag_area_y[drag_id];
		    int wh = drag_area_wh[drag_id];
		    int ht = drag_area_ht[drag_id];

		    for (i = 0; i < 3; ++i){
			    if (touch_pos_x[i] != -1 && last_touch_pos_x[i] == -1){
				    // Because the second group requires drag_idx not to be -1, the whole test
				    // reduces to drag_idx equal to i with the touch strictly inside the area, so
				    // the edges do not count.
				    if (( drag_idx[drag_id] == -1 || drag_idx[drag_id] == i) &&
					    ( drag_idx[drag_id] != -1 && 
                            touch_pos_x[i] > x && touch_pos_x[i] < x + wh &&
					        touch_pos_y[i] > y && touch_pos_y[i] < y + ht)) {
						    break;
					    }
			    }
		    }
		    if (i < 3){
			    drag_start_x[drag_id] = touch_pos_x[i];
			    drag_start_y[drag_id] = touch_pos_y[i];
		    }
	    }

    }

	//--------------------------------------------------------------
	/**
	 *	ドラッグできるエリアを設定する
	 */
	//--------------------------------------------------------------
    public void drag_area_set(int drag_id,int x,int y,int wh,int ht,
                                          int key_area_ofx,int key_area_ofy,int key_area_max,int key_area_xlen,
									      int key_area_width, int key_area_height,
									      int key_area_addx, int key_area_addy)
    {
	    // Arming a slot does not reset drag_wait, start positions or the gesture mode.
	    drag_set_flg[drag_id] = 1;//ctrl起動

	    drag_reset_flg[drag_id] = 0; //リセット制御は初期化

	    // Area coordinates are stored in real screen space by adding the screen offset, matching
	    // the touch coordinates that drag_ctrl compares against.
	    drag_area_x[drag_id] = x + screen_ofx;//実画面
	    drag_area_y[drag_id] = y + screen_ofy;//実画面
	    drag_area_wh[drag_id] = wh;
	    drag_area_ht[drag_id] = ht;

	    // These describe a grid of tap cells inside the area, which drag_ctrl tests on release;
	    // key_area_max 0 disables the grid.
	    drag_key_area_max[drag_id] = key_area_max;
	    drag_key_area_xlen[drag_id] = key_area_xlen;

	    drag_key_area_addx[drag_id] = key_area_addx;
	    drag_key_area_addy[drag_id] = key_area_addy;
	    drag_key_area_width[drag_id] = key_area_width;
	    drag_key_area_height[drag_id] = key_area_height;
	    drag_key_area_ofx[drag_id] = key_area_ofx;
	    drag_key_area_ofy[drag_id] = key_area_ofy;
    }

	//--------------------------------------------------------------
    /**
	 *	ドラッグやってたら、どうなるか処理 0:指触って反応なし、1:ドラッグ中、2〜5:フリック、6 座標反応、7 移動キー入力中
	 */
	//--------------------------------------------------------------
    public int drag_ctrl(int drag_id, out int move_add_pos_x,out int move_add_pos_y,out int key_on_area,out int move_ofs_x,out int move_ofs_y,bool flick_on){
	    int i,x,y,where_x,where_y,area_x,area_y,area_wh,area_ht;
	    int key_area_max,mode=0;

        move_add_pos_x = 0;
        move_add_pos_y = 0;
        key_on_area = -1;
        move_ofs_x = -1;
        move_ofs_y = -1;

	    // An unarmed slot returns 0 with neutral outputs: a zero move, key_on_area -1 and an
	    // offset of -1.
	    if (drag_set_flg[drag_id] == 0){
            return 0;
	    }

	    // Each call during the wait only counts down, so touches in those calls are ignored.
	    if (drag_wait[drag_id] > 0){
		    drag_wait[drag_id]--;
            return 0;
	    }

	    area_x = drag_area_x[drag_id];
	    area_y = drag_area_y[drag_id];
	    area_wh = drag_area_wh[drag_id];
	    area_ht = drag_area_ht[drag_id];

	    // Polling the slot clears its reset flag, so drag_area_clr keeps a slot that is still in
	    // use.
	    drag_reset_flg[drag_id] = 0;

	    //指を右スクロールの最中に目いっぱい指で左スクロール操作されると、完全にフリーズして右スクロールを続けることができなくなります。
        if ((gameLibWork.joy & DEF_KEY_MOVE)!=0){
		    // A held move key abandons the gesture in progress and reports UNDETERMINED, which
		    // drag_button_ctrl treats as no input unless a snap correction is still running.
		    drag_start_x[drag_id] = -1;
		    drag_start_y[drag_id] = -1;
            drag_idx[drag_id] = -1;
            drag_mode[drag_id] = (int)drag_mode_t.NONE;
		    drag_time[drag_id] = 0;
            return (int)retDrag.UNDETERMINED;
	    }

	    // Looks for a touch slot, out of three, whose touch_pos_x is set while last_touch_pos_x is
	    // -1. It accepts the slot if its first touch began inside the area, or if it is the slot
	    // already being tracked and is now inside the area.
	    for (i = 0;i < 3; i++){
		    if (touch_pos_x[i] != -1 && last_touch_pos_x[i] == -1){ //new

				    if ( drag_idx[drag_id] == -1 || drag_idx[drag_id] == i){
					     if ( ( first_touch_pos_x[i] > area_x && first_touch_pos_x[i] < area_x + area_wh &&
							    first_touch_pos_y[i] > area_y && first_touch_pos_y[i] < area_y + area_ht) ||
							 ( drag_idx[drag_id] != -1 &&
							    touch_pos_x[i] > area_x && touch_pos_x[i] < area_x + area_wh &&
							    touch_pos_y[i] > area_y && touch_pos_y[i] < area_y + area_ht) ) {
							    break;
					    }
				    }
		    }
	    }
	    if (i < 3){
		    drag_idx[drag_id] = i;

		    // drag_time counts calls while touched and stops at 10; a value under 10 at release is
		    // what allows a flick.
		    if (drag_time[drag_id] < 10){
			    drag_time[drag_id]++;
		    }
		    x = touch_pos_x[i];
		    y = touch_pos_y[i];

		    drag_end_x[drag_id] = x;
		    drag_end_y[drag_id] = y;
            move_ofs_x = x - area_x;
            move_ofs_y = y - area_y;

		    // The first matched call only records the start, so the move outputs stay 0.
		    if (drag_start_x[drag_id] == -1){
			    drag_start_x[drag_id] = x;
			    drag_start_y[drag_id] = y;
		    }
		    else {
			    move_add_pos_x = x - drag_start_x[drag_id];
			    move_add_pos_y = y - drag_start_y[drag_id];
			    if (drag_mode[drag_id] == (int)drag_mode_t.NONE){
				    // The finger must move at least 5 units from the start before it counts as a
				    // drag; until then the move is reported as 0, so small jitter during a hold
				    // does not scroll.
				    if (get_distance(drag_start_x[drag_id],drag_start_y[drag_id],x,y) >= 5){
                        drag_mode[drag_id] = (int)drag_mode_t.MOVE; //指が一定以上動いたのでドラッグ開始
				    }
				    else{
                        move_add_pos_x = 0;//指がホールドされていたので無視
					    move_add_pos_y = 0;
				    }
			    }
		    }
		    mode = drag_mode[drag_id];
	    }
	    else{
		    // No tracked touch this call. If the finger went down without ever dragging, this is a
		    // tap, and its last position is tested against the cell grid.
		    if (drag_mode[drag_id] == (int)drag_mode_t.NONE && drag_start_x[drag_id] != -1){ //ドラッグ以外
                move_ofs_x = drag_end_x[drag_id] - area_x;
                move_ofs_y = drag_end_y[drag_id] - area_y;
			    if (drag_key_area_max[drag_id] > 0){
                    area_x += drag_key_area_ofx[drag_id];
				    area_y += drag_key_area_ofy[drag_id];
				    key_area_max = drag_key_area_max[drag_id];
				    // Cell i is at column i % xlen and row i / xlen, so xlen must be nonzero. For
				    // example, with xlen 3, addx 40 and addy 30, cell 4 spans x from area_x+ofx+40
				    // and y from area_y+ofy+30, each for the cell width and height.
				    for (i = 0; i < key_area_max; i++){	//分割して判定した時の判定キー数
					    if (drag_end_x[drag_id] > area_x + i % drag_key_area_xlen[drag_id] * drag_key_area_addx[drag_id] &&
						    drag_end_x[drag_id] < area_x + i % drag_key_area_xlen[drag_id] * drag_key_area_addx[drag_id] + drag_key_area_width[drag_id] &&
						    drag_end_y[drag_id] > area_y + i / drag_key_area_xlen[drag_id] * drag_key_area_addy[drag_id] &&
						    drag_end_y[drag_id] < area_y + i / drag_key_area_xlen[drag_id] * drag_key_area_addy[drag_id] + drag_key_area_height[drag_id] ){
							    key_on_area = i;
						    break;
					    }
				    }
				    if (key_on_area >= 0){
					    // The first cell hit wins; a tap outside every cell leaves mode 0 and
					    // key_on_area -1.
					    mode = (int)retDrag.REQUEST;//6
                    }
			    }
             }
		    else if (flick_on && drag_time[drag_id] < 10 && drag_mode[drag_id] == (int)drag_mode_t.MOVE)
            {
			    // A quick release after dragging: mode is MOVE unless the distance from the start
			    // to the last touch of the tracked slot exceeds KEY_DIR_8 on either axis.
			    mode = drag_mode[drag_id];	//指を離した時に、ドラッグ状態
			    for (i = 0; i < 3; ++i){
				    if (last_touch_pos_x[i] != -1 && drag_idx[drag_id] == i){
						    break;
				    }

			    }
			    if (i < 3){
				    where_x = drag_start_x[drag_id] - last_touch_pos_x[i];
				    if (where_x < 0){
					    where_x *= -1;
				    }
				    where_y = drag_start_y[drag_id] - last_touch_pos_y[i];
				    if (where_y < 0){
					    where_y *= -1;
				    }
				    // The dominant axis decides, with ties going horizontal. For example, start
				    // (100,50) and last (160,70) give gap 60 against 20, and 100-160 is negative,
				    // so FLICK_DOWN is returned if 60 exceeds KEY_DIR_8. A finger moving left
				    // gives FLICK_RIGHT, moving up gives FLICK_UP, and moving down gives
				    // FLICK_LEFT.
				    if (where_x > KEY_DIR_8 || where_y > KEY_DIR_8){
					    if (where_x >= where_y){
						    mode = (int)retDrag.FLICK_RIGHT;	//4
						    if (drag_start_x[drag_id] - last_touch_pos_x[i] < 0){
							    mode = (int)retDrag.FLICK_DOWN;	//反転	2
                            }
					    }
					    else {
						    mode = (int)retDrag.FLICK_UP;	//3
						    if (drag_start_y[drag_id] - last_touch_pos_y[i] < 0){
							    mode = (int)retDrag.FLICK_LEFT;	//反転	5
						    }
					    }
				    }
		        }
			    move_add_pos_x = drag_end_x[drag_id] - drag_start_x[drag_id];
			    move_add_pos_y = drag_end_y[drag_id] - drag_start_y[drag_id];
		    }
            else if (drag_mode[drag_id] == (int)drag_mode_t.MOVE)
            {
			    // A slow release after a drag leaves mode 0 but still reports the total move,
			    // which drag_button_ctrl snaps to a whole item.
			    move_add_pos_x = drag_end_x[drag_id] - drag_start_x[drag_id];
			    move_add_pos_y = drag_end_y[drag_id] - drag_start_y[drag_id];
		        move_ofs_x = drag_end_x[drag_id] - area_x;
                move_ofs_y = drag_end_y[drag_id] - area_y;
            }
            // Any release ends the gesture; drag_end is kept so the next tap can read its
            // position.
            drag_idx[drag_id] = -1;
		    drag_time[drag_id] = 0;
		    drag_start_x[drag_id] = -1;
		    drag_start_y[drag_id] = -1;
            drag_mode[drag_id] = (int)drag_mode_t.NONE;
	    }
	    return mode;
    }
	//--------------------------------------------------------------
	/**
	 * ボタンリスト表示のお膳立て
	 * @param drag_id			ドラッグID
	 * @param mode				0:横リスト,1縦リスト
	 * @param width				ボタンの横幅
	 * @param height			ボタンの高さ
	 * @param list_all_num		リストへの最大値
	 * @param dsp_max			一画面の表示最大値
	 * @param retu				列数
	 * @param idx				リスト表示開始位置
	 */
	//--------------------------------------------------------------
    private void drag_button_init(int drag_id, int mode,int width, int height,
		int list_all_num, int dsp_max, int retu, int idx)
    {
	    // gyo holds dsp_max, the number of rows (or items, in horizontal mode) visible at once,
	    // and retu the column count. Motion, correction and offset state all start at 0.
	    drag_btn_mode[drag_id] = mode;
	    drag_btn_width[drag_id] = width;
	    drag_btn_height[drag_id] = height;
	    drag_btn_list_all_num[drag_id] = list_all_num;
	    drag_btn_retu[drag_id] = retu;
	    drag_btn_gyo[drag_id] = dsp_max;
	    drag_btn_stat[drag_id] = 0;

	    drag_btn_idx[drag_id] = idx;
	    drag_btn_add_idx[drag_id] = 0;
		
        drag_btn_spdx[drag_id] = 0;
	    drag_btn_spdy[drag_id] = 0;
	    drag_btn_addx[drag_id] = 0;
	    drag_btn_addy[drag_id] = 0;

	    drag_btn_hoseix[drag_id] = 0;
	    drag_btn_hoseiy[drag_id] = 0;
	    drag_btn_hosei_addx[drag_id] = 0;
	    drag_btn_hosei_addy[drag_id] = 0;

	    drag_btn_add_posx[drag_id] = 0;
	    drag_btn_add_posy[drag_id] = 0;
    }
	//--------------------------------------------------------------
	/**
	 * ボタンリスト表示のお膳立て
	 */
	//--------------------------------------------------------------
    private void drag_button_idx_chk(int drag_id, int list_start){
	    if (drag_set_flg[drag_id] == 0){
		    return;
	    }
	    // The caller's list_start is adopted only while the list is idle, so an outside change
	    // never jumps a list mid-scroll or mid-snap.
	    if(drag_btn_stat[drag_id] == 0 && drag_btn_spdx[drag_id] == 0 && 
		    drag_btn_spdy[drag_id] == 0 && drag_btn_hoseix[drag_id] == 0 && 
		    drag_btn_hoseiy[drag_id]== 0 && list_start != drag_btn_idx[drag_id] ){
		    drag_btn_idx[drag_id] = list_start;
	    }
    }

	//--------------------------------------------------------------
	/**
	 * ボタンリスト表示ステータスを得る
	 */
	//--------------------------------------------------------------
    private int drag_button_stat_chk(int drag_id){
	    int ret = 0;
	    if (drag_set_flg[drag_id] == 0){
		    return ret;
	    }
	    // Returns 1 while there is a gesture status, a fling speed or a snap correction pending,
	    // and 0 when idle or unarmed.
	    if(drag_btn_stat[drag_id] != 0 || drag_btn_spdx[drag_id] != 0 || 
		    drag_btn_spdy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || 
		    drag_btn_hoseiy[drag_id]!= 0 ){
		    ret = 1;
	    }
	    return ret;
    }

	//--------------------------------------------------------------
	/**
	 * ボタンリスト表示Ctrl
	 *	戻り値
	 *		-1 なし
	 *		0以上 ON地点
	 */
	//--------------------------------------------------------------
   private int drag_button_ctrl(int drag_id,ref int list_start,ref int list_idx, bool flick_on){
	    // Called once per frame for a button list. It reads drag_ctrl, then advances the fling or
	    // snap animation or applies the drag, and splits the resulting pixel offset into whole
	    // items (plus_idx) and a leftover offset. It writes the scroll start to list_start, keeps
	    // the cursor list_idx visible, and returns the tapped cell or -1.
	    int plus_idx=0,mode,scrl_slice,chk_add,chk_addy,move_add_posx,move_add_posy,key_area,list_round_num;
	    int end_area = -1;
	    if (drag_set_flg[drag_id] == 0){
		    return -1;
	    }
	    int width = drag_btn_width[drag_id];
	    int height = drag_btn_height[drag_id];
	    int list_all_num = drag_btn_list_all_num[drag_id];
	    int retu = drag_btn_retu[drag_id];
	    int gyo = drag_btn_gyo[drag_id];
        int x_work;
        int y_work;

	    drag_btn_stat[drag_id] = 0;
	    mode = drag_ctrl(drag_id,out move_add_posx,out move_add_posy,out key_area,out x_work,out y_work, flick_on );

        //モーション中かつ動きがなくなったらリターン
	    if (mode == (int)retDrag.UNDETERMINED && drag_btn_hoseix[drag_id] == 0 && drag_btn_hoseiy[drag_id] == 0 || 
		    (list_all_num <= gyo * retu && mode != (int)retDrag.REQUEST || 
		     mode == (int)retDrag.REQUEST && drag_btn_idx[drag_id] + key_area >= list_all_num)){
		    // Gives -1 and changes nothing when: a move key cancelled input and no snap is
		    // pending, the whole list fits on screen and this is not a tap, or the tapped cell
		    // lies past the end of the list.
		    return -1;
	    }

        // UNDETERMINED can only get here with a snap pending, and is handled like an idle press so
        // the snap continues.
        if (mode == (int)retDrag.UNDETERMINED){
		    mode = 0;
        }
	    drag_btn_stat[drag_id] = mode;

	    scrl_slice = 0;

	    // A fling speed adds to an accumulated offset each call, and the speed shrinks by 5 toward
	    // zero; once it is small, the offset is converted into items plus a snap correction.
	    if (drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0){	//フリックによる物理演算
		    if (drag_btn_spdx[drag_id] != 0){
			    //物理演算
			    drag_btn_addx[drag_id] += drag_btn_spdx[drag_id];
			    if (drag_btn_spdx[drag_id] > 0){
				    drag_btn_spdx[drag_id] -= 5;
			    }
			    else if (drag_btn_spdx[drag_id] < 0){
				    drag_btn_spdx[drag_id] += 5;
			    }
			    move_add_posx = drag_btn_addx[drag_id];
			    if (drag_btn_spdx[drag_id] < 10 && drag_btn_spdx[drag_id] > -10){
				    drag_btn_addx[drag_id] = 0;
				    chk_add = move_add_posx;
				    move_add_posx = 0;
				    if (chk_add < 0){
					    if (drag_btn_idx[drag_id] < list_all_num - gyo){	//スクロールで文字が止まっていない場合
						    // Width 80 and offset -210 move the index by 2; the remainder 50
						    // exceeds 40, so the index moves by one more and the correction
						    // becomes 80 + (-50) = 30, stepped by -10 each call down to 0.
						    drag_btn_idx[drag_id] += chk_add * -1 / width;	//下にスクロールする
						    if (drag_btn_idx[drag_id] > list_all_num - gyo){
							    drag_btn_idx[drag_id] = list_all_num - gyo;
						    }
						    else {
							    if (chk_add * -1 % width > width / 2){
								    drag_btn_idx[drag_id] += 1;
								    chk_add = width + chk_add % width;
								    drag_btn_hosei_addx[drag_id] = -10;
							    }
							    else {
								    drag_btn_hosei_addx[drag_id] = 10;
							    }
							    // C# % keeps the dividend's sign, so a remainder of a negative
							    // offset stays negative, and the snap then steps toward 0 from
							    // below.
							    drag_btn_hoseix[drag_id] = chk_add % width;	//補正 指を話して、キリのいい場所にする
							    move_add_posx = drag_btn_hoseix[drag_id];
							    scrl_slice = 1;
						    }
					    }
				    }
				    else if (chk_add > 0){
					    if (drag_btn_idx[drag_id] > 0){
						    // A rightward offset moves the index back: with width 80 and offset
						    // 100, the index moves by -2, then the leftover -60 rounds up one
						    // item, giving a net of -1 with a correction of 20 that steps down to
						    // 0.
						    drag_btn_idx[drag_id] += chk_add * -1 / width - 1;	//下にスクロールする
						    chk_add = chk_add % width - width;
						    if (drag_btn_idx[drag_id] < 0) {
							    drag_btn_idx[drag_id] = 0;
						    }
						    else {
							    if (chk_add * -1 % width > width / 2){
								    drag_btn_idx[drag_id] += 1;
								    chk_add = width + chk_add % width;
								    drag_btn_hosei_addx[drag_id] = -10;
							    }
							    else {
								    drag_btn_hosei_addx[drag_id] = 10;
							    }
							    drag_btn_hoseix[drag_id] = chk_add % width;	//補正 指を話して、キリのいい場所にする
							    move_add_posx = drag_btn_hoseix[drag_id];
							    scrl_slice = 1;
						    }
					    }
				    }
			    }
			    else {
				    scrl_slice = 1;
			    }
		    }
		    else {
			    //物理演算
			    drag_btn_addy[drag_id] += drag_btn_spdy[drag_id];
			    if (drag_btn_spdy[drag_id] > 0){
				    drag_btn_spdy[drag_id] -= 5;
			    }
			    else if (drag_btn_spdy[drag_id] < 0){
				    drag_btn_spdy[drag_id] += 5;
			    }
			    move_add_posy = drag_btn_addy[drag_id];
			    // The vertical fling stops at a smaller speed threshold than the horizontal one (5
			    // instead of 10), and its snap steps by 5.
			    if (drag_btn_spdy[drag_id] < 5 && drag_btn_spdy[drag_id] > -5){
				    drag_btn_addy[drag_id] = 0;
				    chk_add = move_add_posy;
				    move_add_posy = 0;
				    if (chk_add < 0){
					    if (drag_btn_idx[drag_id] < list_all_num - gyo * retu){	//スクロールで文字が止まっていない場合
						    // Vertical steps move the index by whole rows, that is retu items per
						    // row; the horizontal branch clamps against list_all_num - gyo without
						    // retu.
						    drag_btn_idx[drag_id] += chk_add * -1 / height * retu;	//下にスクロールする
						    if (drag_btn_idx[drag_id] > list_all_num - gyo * retu){
							    drag_btn_idx[drag_id] = list_all_num - gyo * retu;
						    } 
						    else {
							    if (chk_add * -1 % height > height / 2){
								    drag_btn_idx[drag_id] += retu;
								    chk_add = height + chk_add % height;
								    drag_btn_hosei_addy[drag_id] = -5;
							    }
							    else {
								    drag_btn_hosei_addy[drag_id] = 5;
							    }
							    drag_btn_hoseiy[drag_id] = chk_add % height;	//補正 指を話して、キリのいい場所にする
							    move_add_posy = drag_btn_hoseiy[drag_id];
						    }
						    scrl_slice = 1;
					    }
				    }
				    else if (chk_add > 0){
					    if (drag_btn_idx[drag_id] > 0){
						    drag_btn_idx[drag_id] += chk_add * -1 / height * retu - retu;	//下にスクロールする
						    chk_add = chk_add % height - height;
						    if (drag_btn_idx[drag_id] < 0 ){
							    drag_btn_idx[drag_id] = 0;
						    }
						    else {
							    if (chk_add * -1 % height > height / 2){
								    drag_btn_idx[drag_id] += retu;
								    chk_add = height + chk_add % height;
								    drag_btn_hosei_addy[drag_id] = -5;
							    }
							    else {
								    drag_btn_hosei_addy[drag_id] = 5;
							    }
							    drag_btn_hoseiy[drag_id] = chk_add % height;	//補正 指を話して、キリのいい場所にする
							    move_add_posy = drag_btn_hoseiy[drag_id];
						    }
						    scrl_slice = 1;
					    }
				    }
			    }
			    else {
				    scrl_slice = 1;
			    }
		    }
	    }	//end drag_btn_spdで物理演算
	    else if (drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0){ //アイコンが中途半端な位置で補正
		    // A pending snap correction moves by its step each call and ends once its size is
		    // under 10 or reaches a full item, so the final call reports an offset of 0.
		    if (drag_btn_hoseix[drag_id] != 0){
			    drag_btn_hoseix[drag_id] += drag_btn_hosei_addx[drag_id];
			    chk_add = drag_btn_hoseix[drag_id];
			    if (chk_add < 0){
				    chk_add *= -1;
			    }
			    if (chk_add < 10 || chk_add >= width){
				    drag_btn_hoseix[drag_id] = 0;
				    drag_btn_hosei_addx[drag_id] = 0;
			    }
			    move_add_posx = drag_btn_hoseix[drag_id];
			    scrl_slice = 1;
		    }
		    if (drag_btn_hoseiy[drag_id] != 0){
			    drag_btn_hoseiy[drag_id] += drag_btn_hosei_addy[drag_id];
			    chk_add = drag_btn_hoseiy[drag_id];
			    if (chk_add < 0 ){
				    chk_add *= -1;
			    }
			    if (chk_add < 10 || chk_add >= height){
				    drag_btn_hoseiy[drag_id] = 0;
				    drag_btn_hosei_addy[drag_id] = 0;
			    }
			    move_add_posy = drag_btn_hoseiy[drag_id];
			    scrl_slice = 1;
		    }
	    }
	    else if (mode == 0 || ( mode >= (int)retDrag.FLICK_DOWN && mode <= (int)retDrag.FLICK_LEFT ) ){	//押し状態・フリック
		    // A release or flick with a move converts the drag distance into whole items and a
		    // snap correction, with the same rounding as the fling branch but with steps of 10 on
		    // both axes.
		    if (move_add_posx != 0 || move_add_posy != 0){
			    chk_add = move_add_posx;
			    chk_addy = move_add_posy;
			    move_add_posx = 0;
			    move_add_posy = 0;
			    if (drag_btn_mode[drag_id] == 0){
				    if (chk_add < 0){
					    if (drag_btn_idx[drag_id] < list_all_num - gyo){	//スクロールで文字が止まっていない場合
						    drag_btn_idx[drag_id] += chk_add * -1 / width;	//下にスクロールする
						    if (drag_btn_idx[drag_id] > list_all_num - gyo){
							    drag_btn_idx[drag_id] = list_all_num - gyo;
						    }
						    else {
							    if (chk_add * -1 % width > width / 2){
								    drag_btn_idx[drag_id] += 1;
								    chk_add = width + chk_add % width;
								    drag_btn_hosei_addx[drag_id] = -10;
							    }
							    else {
								    drag_btn_hosei_addx[drag_id] = 10;
							    }
							    drag_btn_hoseix[drag_id] = chk_add % width;	//補正
							    move_add_posx = drag_btn_hoseix[drag_id];
							    scrl_slice = 1;
						    }
					    }
				    }
				    else if (chk_add > 0){
					    if (drag_btn_idx[drag_id] > 0){
						    drag_btn_idx[drag_id] += chk_add * -1 / width - 1;	//下にスクロールする
						    chk_add = chk_add % width - width;
						    if (drag_btn_idx[drag_id] < 0){
							    drag_btn_idx[drag_id] = 0;
						    }
						    else {
							    if (chk_add * -1 % width > width / 2)
							    {
								    drag_btn_idx[drag_id] += 1;
								    chk_add = width + chk_add % width;
								    drag_btn_hosei_addx[drag_id] = -10;
							    }
							    else {
								    drag_btn_hosei_addx[drag_id] = 10;
							    }
							    drag_btn_hoseix[drag_id] = chk_add % width;	//補正 指を話して、キリのいい場所にする
							    move_add_posx = drag_btn_hoseix[drag_id];
							    scrl_slice = 1;
						    }
					    }
				    }
			    }
			    else {
				    if (chk_addy < 0){
					    if (drag_btn_idx[drag_id] < list_all_num - gyo * retu){	//スクロールで文字が止まっていない場合
						    drag_btn_idx[drag_id] += chk_addy * -1 / height * retu;	//下にスクロールする
						    if (drag_btn_idx[drag_id] > list_all_num - gyo * retu){
							    drag_btn_idx[drag_id] = list_all_num - gyo * retu;
						    }
						    else {
							    if (chk_addy * -1 % height > height / 2){
								    drag_btn_idx[drag_id] += retu;
								    chk_addy = height + chk_addy % height;
								    drag_btn_hosei_addy[drag_id] = -10;
							    }
							    else {
								    drag_btn_hosei_addy[drag_id] = 10;
							    }
							    drag_btn_hoseiy[drag_id] = chk_addy % height;	//補正 指を話して、キリのいい場所にする
							    move_add_posy = drag_btn_hoseiy[drag_id];
							    scrl_slice = 1;
						    }
					    }
				    }
				    else if (chk_addy > 0){
					    if (drag_btn_idx[drag_id] > 0){
						    drag_btn_idx[drag_id] += chk_addy * -1 / height * retu - retu;	//下にスクロールする
						    chk_addy = chk_addy % height - height;
						    if (drag_btn_idx[drag_id] < 0) {
							    drag_btn_idx[drag_id] = 0;
						    }
						    else {
							    if (chk_addy * -1 % height > height / 2){
								    drag_btn_idx[drag_id] += retu;
								    chk_addy = height + chk_addy % height;
								    drag_btn_hosei_addy[drag_id] = -10;
							    }
							    else {
								    drag_btn_hosei_addy[drag_id] = 10;
							    }
							    drag_btn_hoseiy[drag_id] = chk_addy % height;	//補正 指を話して、キリのいい場所にする
							    move_add_posy = drag_btn_hoseiy[drag_id];
							    scrl_slice = 1;
						    }
					    }
				    }
			    }
		    }
	    }
	    else if (mode == (int)drag_mode_t.MOVE){	//ドラッグ中
		    // During a live drag the offset is applied directly below, without snapping.
		    scrl_slice = 2;
	    }
	    else if (mode == (int)retDrag.REQUEST ){	//ドラッグしてタッチを話した状態
		    // The tap result is the cell index within the visible grid, not the list index.
		    end_area = key_area;
	    }
	    if (scrl_slice != 0){
            chk_add = move_add_posx;
		    chk_addy = move_add_posy;
		    if (drag_btn_mode[drag_id] == 0){
			    if (move_add_posx < 0){
				    // Width 80 and offset -130 give one whole item and a leftover of -50; a
				    // positive offset of 30 gives -1 item and 30-80 = -50, which is the same
				    // picture drawn from the previous item.
				    plus_idx = chk_add * -1 / width;
				    move_add_posx = chk_add % width;

                    if (drag_btn_idx[drag_id] + plus_idx >= list_all_num - gyo){	//スクロールで文字が止まっていない場合
					    move_add_posx = 0;
					    drag_btn_idx[drag_id] = list_all_num - gyo;
					    plus_idx = 0;

                        if (scrl_slice == 2){
						    // At the list end the drag start is shifted by the clamped delta, so
						    // the finger's next movement is measured from here and reversing
						    // scrolls back at once.
						    drag_start_x[drag_id] = chk_add + drag_start_x[drag_id];
						    drag_start_y[drag_id] = chk_addy + drag_start_y[drag_id];
					    }
				    }
			    }
			    else if (move_add_posx > 0){
				    plus_idx = chk_add * -1 / width - 1;		//上にスクロール
				    move_add_posx = chk_add % width - width;

                    if (drag_btn_idx[drag_id] + plus_idx < 0){
					    move_add_posx = 0;
					    drag_btn_idx[drag_id] = 0;
					    plus_idx = 0;

					    if (scrl_slice == 2){
						    drag_start_x[drag_id] = chk_add + drag_start_x[drag_id];
						    drag_start_y[drag_id] = chk_addy + drag_start_y[drag_id];
					    }
				    }
			    }
		    }
		    else {
			    if (move_add_posy < 0){
				    plus_idx = chk_addy * -1 / height * retu;
				    move_add_posy = chk_addy % height;
				    // Rounds the count up to full rows: 10 items in 3 columns give 12, so the last
				    // start index is 12 - gyo*3.
				    list_round_num = (list_all_num + (retu - 1)) / retu * retu;

				    if (drag_btn_idx[drag_id] + plus_idx >= list_round_num - gyo * retu){	//スクロールで文字が止まっていない場合
					    move_add_posy = 0;
					    drag_btn_idx[drag_id] = list_round_num - gyo * retu;
					    plus_idx = 0;

					    if (scrl_slice == 2){
						    drag_start_x[drag_id] = chk_add + drag_start_x[drag_id];
						    drag_start_y[drag_id] = chk_addy + drag_start_y[drag_id];
					    }
				    }
			    }
			    else if (move_add_posy > 0){
				    plus_idx = chk_addy * -1 / height * retu - retu;		//上にスクロール
				    move_add_posy = chk_addy % height - height;
				    if (drag_btn_idx[drag_id] + plus_idx < 0){
					    move_add_posy = 0;
					    drag_btn_idx[drag_id] = 0;
					    plus_idx = 0;

					    if (scrl_slice == 2){
						    drag_start_x[drag_id] = chk_add + drag_start_x[drag_id];
						    drag_start_y[drag_id] = chk_addy + drag_start_y[drag_id];
					    }
				    }
			    }
		    }
	    }
	    list_start = drag_btn_idx[drag_id];
	    // Only once the list rests on a whole item is the cursor pulled into view. With start 6,
	    // gyo 2 and retu 3 the visible items are 6 to 11; cursor 2 becomes 6 + 2%3 = 8, and cursor
	    // 14 becomes 14 - ((14-12)/3+1)*3 = 11.
	    if (move_add_posx == 0 && move_add_posy == 0){
            if (list_idx < list_start + plus_idx){
			    list_idx = list_start + plus_idx + list_idx % retu;
		    }
		    else if (list_idx >= list_start + plus_idx +gyo * retu){
			    list_idx = list_idx - ((list_idx - (list_start + plus_idx + gyo * retu)) / retu + 1) * retu;
		    }
	    }
	    // These are what drag_button_draw_ctrl applies when drawing.
	    drag_btn_add_idx[drag_id] = plus_idx;
	    drag_btn_add_posx[drag_id] = move_add_posx;
	    drag_btn_add_posy[drag_id] = move_add_posy;
	    return end_area;
    }

	//--------------------------------------------------------------
	/**
	 * ボタンリスト表示の絵用Ctrl
	 *	戻り値	0 ズレなし
	 *			1 ズレあり
	 */
	//--------------------------------------------------------------
    private int drag_button_draw_ctrl(int drag_id,ref int x,ref int y,ref int list_start)
    {
	    int move_add_posx,move_add_posy;

	    if (drag_set_flg[drag_id] == 0){
		    return 0;
	    }

	    move_add_posx = move_add_posy = 0;
	    // Only the axis matching drag_btn_mode is shifted: horizontal lists use x and vertical
	    // lists use y.
	    if (drag_btn_stat[drag_id] == 1 || drag_btn_spdx[drag_id] != 0 || 
		    drag_btn_spdy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || 
		    drag_btn_hoseiy[drag_id] != 0 ){
		    if (drag_btn_mode[drag_id] == 0){
			    move_add_posx = drag_btn_add_posx[drag_id];
		    }
		    else {
			    move_add_posy = drag_btn_add_posy[drag_id];
		    }
	    }

	    if (move_add_posx != 0 || move_add_posy != 0 || drag_btn_stat[drag_id] == 1){
		    x += move_add_posx;
		    y += move_add_posy;
		    // Drawing starts from the resting index plus the whole items of the current offset,
		    // while the stored index stays unchanged until the gesture settles.
		    list_start = drag_btn_idx[drag_id] + drag_btn_add_idx[drag_id];
		    return 1;
	    }
	    return 0;
    }

    //--------------------------------------------------------------
	/**
	 * フリックチェック
	 *   @param key_idx			KEY_DIR_ANA_ALL + オフセット
	 *   @param x				チェック座標X(screen系)
	 *   @param y				チェック座標Y(screen系)
	 *   @param wh				チェック幅
	 *   @param ht				チェック高さ
	 *   @param st_x			ここが起点となる座標X
	 *   @param st_y			ここが起点となる座標Y
	 *   @param st_wh			座標指定幅
	 *   @param st_ht			座標指定高さ
	 *	 @param 戻り値			-1:フリック操作なし
	 *							0:右の座標から開始しフリック終了
	 *							1:下の座標から開始しフリック終了
	 *							2:左の座標から開始しフリック終了
	 *							3:上の座標から開始しフリック終了
	*/
	//--------------------------------------------------------------
    public int flick_chk(int key_idx,int x,int y,int wh,int ht,int st_x,int st_y,int st_wh,int st_ht){
	    // A single-touch flick detector for touch slot 0, with its own start and timer per idx,
	    // where idx is key_idx minus KEY_DIR_ANA_ALL. flick_end_flg is 1 only on the call that
	    // ends a qualifying touch.
	    int idx = key_idx - KEY_DIR_ANA_ALL;
	    int touch_x,touch_y,gap_x,gap_y;
	    int result = -1;
        flick_end_flg = 0;
	    //指を右スクロールの最中に目いっぱい指で左スクロール操作されると、完全にフリーズして右スクロールを続けることができなくなります。
	    if ((gameLibWork.joy & DEF_KEY_MOVE)!=0){
		    // A held move key abandons any flick in progress.
		    flick_start_x[idx] = -1;
		    flick_start_y[idx] = -1;
		    flick_time[idx] = 0;
		    return -1;
	    }

	    if (touch_pos_x[0] != -1){
		    touch_x = touch_pos_x[0];
		    touch_y = touch_pos_y[0];
		    // Touch coordinates are converted back to layout space by subtracting the screen
		    // offset before testing the start rectangle, whose edges do not count.
		    if (touch_x - screen_ofx > st_x && touch_x - screen_ofx < st_x + st_wh &&
			    touch_y - screen_ofy > st_y && touch_y - screen_ofy < st_y + st_ht) {
                    // The start is recorded only when flick_time is 0, so leaving and re-entering
                    // the rectangle keeps the first start point; inside the rectangle the timer
                    // stays at 1.
                    if (flick_time[idx] == 0){
					    flick_start_x[idx] = touch_x;
					    flick_start_y[idx] = touch_y;
				    }
				    flick_time[idx] = 1;
		    }
		    else {
			    // Outside the rectangle the timer counts calls up to 10, so the finger must lift
			    // before nine calls pass outside.
			    if (flick_time[idx] < 10){
				    flick_time[idx]++;
			    }
		    }
	    }
	    else {
            // On release, a flick needs a recorded start, a timer under 10 and a last touch
            // position.
            if (flick_start_x[idx] >= 0 && flick_time[idx] < 10 && last_touch_pos_x[0] != -1){
                gap_x = flick_start_x[idx] - last_touch_pos_x[0];

			    if (gap_x < 0){
				    gap_x *= -1;
			    }
                gap_y = flick_start_y[idx] - last_touch_pos_y[0];
			    if (gap_y < 0){
				    gap_y *= -1;
			    }
			    if (gap_x > KEY_DIR_8 || gap_y > KEY_DIR_8){
				    // Ties go horizontal. A finger moving left or not at all returns 2, moving
				    // right returns 0, moving up returns 1 and moving down returns 3, once either
				    // gap exceeds KEY_DIR_8.
				    if (gap_x >= gap_y){
					    result = 2;
					    if (flick_start_x[idx] - last_touch_pos_x[0] < 0){
						    result = 0;
					    }
				    }
				    else {
					    result = 1;
					    if (flick_start_y[idx] - last_touch_pos_y[0] < 0){
						    result = 3;
					    }
				    }
			    }
	    		// Set even when neither gap exceeded KEY_DIR_8 and result stays -1.
	    		flick_end_flg = 1;
		    }
		    flick_start_x[idx] = -1;
		    flick_start_y[idx] = -1;
		    flick_time[idx] = 0;
	    }
	    return result;
    }
}
