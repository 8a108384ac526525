public partial class gameSystem
{
	// 選択肢コントローラ: selVec 0 縦, 1 横, 2 selXlen 列の格子。selLoopMode 0 端で回り込み, 1 端で止まる
	private int sel_ctrl(GameLib app)
	{
		int step = 0;
		int num = app.selNum;
		long key = app.joyCnt;
		if(app.selVec != 1 && (key & 1L) != 0)
		{
			step = (app.selVec == 2) ? -app.selXlen : -1;
		}
		else if(app.selVec != 1 && (key & 8L) != 0)
		{
			step = (app.selVec == 2) ? app.selXlen : 1;
		}
		else if(app.selVec != 0 && (key & 0x80L) != 0)
		{
			step = -1;
		}
		else if(app.selVec != 0 && (key & 0x40L) != 0)
		{
			step = 1;
		}
		if(step == 0 || app.selMax <= 0)
		{
			return app.selNum;
		}
		num += step;
		if(num < 0 || num >= app.selMax)
		{
			if(app.selLoopMode != 0)
			{
				return app.selNum;
			}
			num = (num + app.selMax * app.selXlen) % app.selMax;
		}
		app.selNum = num;
		snd_req_sub(app, KEY_DIR_1, 1);
		return num;
	}

	// ショップ画面 (shop_menu_make で作った一覧): shop_mode 0 購入 (GOLD), 1 売却, 8 ポイント (LCP) で購入。
	// shop_no は呼び出し元の要求 (scr_hensu[301] 1 買う 2 売る, 9 ポイント); 動きは shop_mode で決まる。
	// shop_sel_flg 0 一覧, 1 個数選択。画面は cock_wrt の 0x1000 が描く。
	private void select_shop_item(GameLib app, int shop_no)
	{
		int page = KEY_DIR_9;		// 1ページ 7x3 マス
		int csr = app.menu_csr;
		int item = (app.mnuMax > 0) ? app.shop_item_list[csr] : -1;
		int price = (app.mnuMax > 0) ? app.shop_price_list[csr] : 0;
		int step = (app.shop_mode == 8 && app.mnuMax > 0) ? this.kakin_item_para[csr, 3] : 1;
		long trg = app.joyTrg;

		// 購入できるか: 価格と手持ち (GOLD / LCP)、所持上限 (99 / ポイント品は have_item_list)
		bool can_buy(int add_price, int add_num)
		{
			int have = this.get_have_item_num(app, (short)item, 0) + app.shop_buy_num_list[csr] + add_num;
			if (price < 0)
			{
				return false;
			}
			if (app.shop_mode == 0)
			{
				return this.sint_cmp(app, app.scr_hensu, 308, app.shop_all_price + add_price) >= 0 && have <= 99;
			}
			if (app.shop_mode == 8)
			{
				return this.sint_get(app, app.kakin_hensu, 0) >= app.shop_all_price + add_price && have <= step + app.have_item_list[csr] - 1;
			}
			return this.get_have_item_num(app, (short)item, 1) - (app.shop_buy_num_list[csr] + add_num) >= 0;
		}
		void set_num(int num)
		{
			app.shop_buy_num_list[csr] = (sbyte)num;
			app.shop_all_price = (app.shop_mode == 8) ? num / step * price : num * price;
		}

		app.cptDrw |= 0x1000;
		// フィールドのボタンを出さない (フレームの終わりに落ちる)
		this.shared_data.sys_window_flg |= SYS_KEY_BUTTON_ON;
		if (app.dialogFlg != 0)
		{
			return;
		}
		// 開いた直後は前の画面の入力を捨てる
		if (app.shop_sel_wait == 0)
		{
			app.shop_sel_wait = 1;
			app.joy_wait = 3;
			return;
		}
		if (app.shop_sel_flg == 0)
		{
			int next = -1;
			if ((trg & _KEY_DIR_SOFT1) != 0)
			{
				this.snd_req_sub(app, KEY_DIR_3, 1);
				app.shop_sel_wait = 0;
				app.shop_buy_num_list[csr] = 0;
				app.shop_all_price = 0;
				if (app.shop_mode == 8)
				{
					// ポイントショップのメニュー (アイテム購入 / 買い物終了) へ
					app.selItm = 1;
					app.sftKeyChg = 4;
					return;
				}
				if (this.shared_data.all_img[KEY_DIR_22] != -1) this.image_delete(app, KEY_DIR_22);
				if (this.shared_data.all_img[8] != -1) this.image_delete(app, 8);
				app.scr_hensu[301] = 0;
				app.scr_hensu[303] = 0;
				// 会話 (\G) から開いた店は会話に戻る
				if (app.scr_hensu[276] == 3 && app.scr_hensu[277] == 1)
				{
					app.scr_hensu[276] = 1;
					app.scr_hensu[277] = 0;
				}
				app.sftKeyChg = 0;
				app.map_rewrite_flg = 1;
				return;
			}
			if ((trg & 0x1FFFFF000L) != 0)
			{
				next = app.menu_idx_start + this.get_sc_key_idx(trg & 0x1FFFFF000L);
				if (next < app.mnuMax && next != csr)
				{
					app.menu_csr = next;
					this.snd_req_sub(app, KEY_DIR_1, 1);
					if (this.touch_mode == 0)
					{
						return;
					}
				}
			}
			else if ((trg & _KEY_DIR_SELECT) != 0)
			{
				next = csr;
			}
			else if ((trg & (_KEY_DIR_SC_UP | _KEY_DIR_SC_DN)) != 0 && app.mnuMax > page)
			{
				// ページ送り (端で回り込む)
				int start = app.menu_idx_start + (((trg & _KEY_DIR_SC_UP) != 0) ? -page : page);
				if (start < 0)
				{
					start = (app.mnuMax - 1) / page * page;
				}
				else if (start >= app.mnuMax)
				{
					start = 0;
				}
				app.menu_idx_start = start;
				app.menu_csr = start;
				this.snd_req_sub(app, KEY_DIR_1, 1);
				return;
			}
			else if (app.mnuMax > 0)
			{
				// 十字キー: 横 1 マス、縦 7 マス
				int add = 0;
				if ((app.joyCnt & 0x40L) != 0) add = 1;
				else if ((app.joyCnt & 0x80L) != 0) add = -1;
				else if ((app.joyCnt & 8L) != 0) add = 7;
				else if ((app.joyCnt & 1L) != 0) add = -7;
				if (add != 0 && csr + add >= 0 && csr + add < app.mnuMax)
				{
					app.menu_csr = (csr + add);
					app.menu_idx_start = (app.menu_csr / page * page);
					this.snd_req_sub(app, KEY_DIR_1, 1);
				}
				return;
			}
			if (next < 0 || next >= app.mnuMax)
			{
				return;
			}
			csr = next;
			item = app.shop_item_list[csr];
			price = app.shop_price_list[csr];
			step = (app.shop_mode == 8) ? this.kakin_item_para[csr, 3] : 1;
			set_num(0);
			if (!can_buy((app.shop_mode == 8) ? price : price * step, step))
			{
				// お金 (ポイント) が足りない、売れない、これ以上持てない: 暗く描かれた品は選べない
				this.snd_req_sub(app, KEY_DIR_3, 1);
				return;
			}
			this.snd_req_sub(app, 14, 1);
			set_num(step);
			app.shop_sel_flg = 1;
			app.selMnu = 5;
			return;
		}
		if (app.shop_sel_flg == 1)
		{
			int num = app.shop_buy_num_list[csr];
			int add = 0;
			int decide = 0;
			// ボタン: 12 -10, 13 -1, 14 +1, 15 +10, 16 キャンセル, 17 決定 (ポイント品は step 単位で ±1 つだけ)
			if ((trg & 0x1000L) != 0 || (app.joyCnt & 8L) != 0) add = -10;
			else if ((trg & 0x2000L) != 0 || (app.joyCnt & 0x80L) != 0) add = -step;
			else if ((trg & 0x4000L) != 0 || (app.joyCnt & 0x40L) != 0) add = step;
			else if ((trg & 0x8000L) != 0 || (app.joyCnt & 1L) != 0) add = 10;
			else if ((trg & (0x10000L | _KEY_DIR_SOFT1)) != 0) decide = -1;
			else if ((trg & (0x20000L | _KEY_DIR_SELECT)) != 0) decide = 1;
			if (app.shop_mode == 8 && (add == 10 || add == -10))
			{
				add = 0;
			}
			if (add > 0 && can_buy((app.shop_mode == 8) ? price : price * add, add))
			{
				set_num(num + add);
				this.snd_req_sub(app, KEY_DIR_1, 1);
			}
			else if (add < 0 && num + add >= step)
			{
				set_num(num + add);
				this.snd_req_sub(app, KEY_DIR_1, 1);
			}
			if (decide < 0)
			{
				this.snd_req_sub(app, KEY_DIR_3, 1);
				set_num(0);
				app.shop_sel_flg = 0;
			}
			else if (decide > 0)
			{
				this.snd_req_sub(app, 14, 1);
				app.item_chk_cnt = num;
				if (app.shop_mode == 0)
				{
					this.hen_gold_add(app, -app.shop_all_price);
					this.item_chk(app, item, 1);
				}
				else if (app.shop_mode == 8)
				{
					this.sint_add(app, app.kakin_hensu, 0, -app.shop_all_price);
					this.item_chk(app, item, 1);
					this.analytics_item_req(item, num);
				}
				else
				{
					this.hen_gold_add(app, app.shop_all_price);
					this.item_chk(app, item, 0);
				}
				set_num(0);
				app.shop_sel_flg = 0;
				// 売り切った品は一覧から消す
				if (app.shop_mode == 1 && this.get_have_item_num(app, (short)item, 1) == 0)
				{
					this.shop_menu_make(app, 2, 0);
					app.shop_sel_wait = 1;
					app.menu_csr = ((csr < app.mnuMax) ? csr : ((app.mnuMax > 0) ? app.mnuMax - 1 : 0));
					app.menu_idx_start = (app.menu_csr / page * page);
				}
			}
		}
	}
}
