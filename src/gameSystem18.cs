/*
 * Builds and draws the gem attachment screen for the character shown in the menu, where gems are
 * placed on a 5x5 grid of cells. Each character has eight equipment slots in scr_hensu. Each slot
 * entry packs the grid position in bits 0-5, the gem number in bits 6-12 and the rotation plus one
 * in bits 13-15, and -1 marks an empty slot. set_rune_area_work rebuilds the working grid
 * rune_area_work from a per-character layout table and those slots, while the list builders copy
 * owned gems into have_item_list and attached entries into shop_item_list. jewel_type_area_set
 * writes the current gem shape into shared jewel_type_* fields, so it must run before
 * chk_jewel_set_area, set_jewel, del_gem or any loop over a shape.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Draws the whole screen for the current selEqu mode. Modes 2, 3 and 10 list the attached
	/// entries of shop_item_list, and the other modes list the owned gems in have_item_list. Modes
	/// 10 and 11 animate a second list by genFlg, and modes 1 and 2 show the gem being placed along
	/// with extra buttons.
	/// </summary>
	private void menu_rune_draw(gameSystem.GameLib app)
	{
		int noScroll = 0;
		// Bust offsets per character; with five rows, chr is expected to be 0..4 when it is passed
		// to menu_bup_draw.
		short[,] bupPos = new short[,]
		{
			{ 275, 10 },
			{ 320, 0 },
			{ 310, 0 },
			{ 315, 30 },
			{ 315, 30 }
		};
		string[] cmdJp = new string[] { "GEMをつける", "GEMを編集", "やめる", "GEMを回転", "GEMをはずす" };
		string[] emptyJp = new string[] { "ジェムをセットしていません", string.Empty, "セット可能なGEMを", "持っていません" };
		string[] cmdEn = new string[] { "Attach Gem", "Edit Gem", "Quit", "Rotate Gem", "Remove Gem" };
		string[] emptyEn = new string[] { "No Gems attached", string.Empty, "No Gems you can set", string.Empty };
		// Character id of the shown party slot; it indexes bupPos and the per-character scr_hensu
		// fields used below.
		int chr = (int)app.scr_hensu[269 + app.show_chr];
		int itemNo = -1;
		int listMax;
		int listCsr;
		int listStart;
		short[] list;
		int listType;
		string emptyText1;
		string emptyText2;
		// Attached-list modes take their cursor and scroll start from menu_csr and menu_idx_start,
		// and the selected entry's gem number is unpacked from bits 6-12.
		if (app.selEqu == 2 || app.selEqu == 3 || app.selEqu == 10)
		{
			listMax = (int)app.mnuMax;
			listCsr = (int)app.menu_csr;
			listStart = (int)app.menu_idx_start;
			list = app.shop_item_list;
			listType = 8;
			if (gameSystem.japan)
			{
				emptyText1 = emptyJp[0];
				emptyText2 = emptyJp[1];
			}
			else
			{
				emptyText1 = emptyEn[0];
				emptyText2 = emptyEn[1];
			}
			if (listMax > 0)
			{
				// Adding 200 turns a gem number into an item-table index, e.g. packed gem number 5
				// gives item 205.
				itemNo = (int)(app.shop_item_list[(int)app.menu_csr] >> 6 & 127) + 200;
			}
		}
		else
		{
			// Owned-list modes: have_item_list already holds bare gem numbers, so only 200 is
			// added.
			listMax = (int)app.have_item_list_max;
			listCsr = (int)app.itemIdx;
			listStart = (int)app.itemIdxSta;
			list = app.have_item_list;
			listType = 7;
			if (gameSystem.japan)
			{
				emptyText1 = emptyJp[2];
				emptyText2 = emptyJp[3];
			}
			else
			{
				emptyText1 = emptyEn[2];
				emptyText2 = emptyEn[3];
			}
			if (listMax > 0)
			{
				itemNo = (int)app.have_item_list[(int)app.itemIdx] + 200;
			}
		}
		// The background angle is the stored quarter-turn count times 90. While genCnt is
		// counting, it is replaced by (10 - genCnt) * 9, e.g. genCnt 7 gives 27 degrees and genCnt
		// 1 gives 81.
		int bgRotate = (int)app.scr_hensu[1074 + chr] * 90;
		if ((int)app.genCnt > 0)
		{
			bgRotate = (10 - (int)app.genCnt) * 9;
		}
		SprReqSub(this.shared_data.all_img[1], 480 + this.screen_ofx, 36, -1, -1, -1, -1, 256, 256, 100, 100, bgRotate, -1, 0, 100, 100);
		// The clip is pushed and popped around the bust, so the full-width clip applies only to
		// that draw and the previous clip is restored afterwards.
		this.setClipPush();
		this.setClip(-this.screen_ofx, 0, this.screen_width, 640);
		this.menu_bup_draw(app, (int)bupPos[chr, 0], (int)bupPos[chr, 1], chr, 100);
		this.setClipPop();
		this.menu_line_draw(app, 86, 100);
		// Grid cells are drawn first, then the placed gems on top of them.
		this.draw_rune(app, 570 + this.screen_ofx, 132);
		this.draw_gem(app, 570 + this.screen_ofx, 132);
		this.__setColor(app, 16777215);
		if (gameSystem.japan)
		{
			if (app.selEqu == 0 || app.selEqu == 11)
			{
				this._drawString("セットするジェムを選択します。", 114, 50);
			}
			else if (app.selEqu == 1 || app.selEqu == 2)
			{
				this._drawString("セットする位置を決めてください。", 114, 50);
			}
			else if (app.selEqu == 3 || app.selEqu == 10)
			{
				this._drawString("編集するジェムを選択します。", 114, 50);
			}
		}
		else if (app.selEqu == 0 || app.selEqu == 11)
		{
			this._drawString("Select gems to attach.", 114, 50);
		}
		else if (app.selEqu == 1 || app.selEqu == 2)
		{
			this._drawString("Choose the position to attach.", 114, 50);
		}
		else if (app.selEqu == 3 || app.selEqu == 10)
		{
			this._drawString("Choose the Gem to edit.", 114, 50);
		}
		this.draw_ptn_sub(app, 188, 110 - this.disp_size_ofs, 134, 64, 100, 0);
		if (gameSystem.japan)
		{
			if (app.selEqu == 0 || app.selEqu == 1 || app.selEqu == 11)
			{
				this.drawStringCenter("所持しているジェムリスト", 260 - this.disp_size_ofs, 110);
			}
			else if (app.selEqu == 2 || app.selEqu == 3 || app.selEqu == 10)
			{
				this.drawStringCenter("セット済みのジェムリスト", 260 - this.disp_size_ofs, 110);
			}
		}
		else if (app.selEqu == 0 || app.selEqu == 1 || app.selEqu == 11)
		{
			this.drawStringCenter("List of owned Gems", 260 - this.disp_size_ofs, 110);
		}
		else if (app.selEqu == 2 || app.selEqu == 3 || app.selEqu == 10)
		{
			this.drawStringCenter("List of attached Gems", 260 - this.disp_size_ofs, 110);
		}
		if (app.selEqu == 1 || app.selEqu == 2)
		{
			// In placement modes the drag area starts 30 pixels up and left of the grid and is 60
			// pixels larger each way, giving a 30-pixel margin on every side.
			this.drag_area_set(1, 540 + this.screen_ofx, 102, (int)(app.hurts_size_x * 64 + 60), (int)(app.hurts_size_y * 64 + 60), 30, 30, 1, 1, (int)(app.hurts_size_x * 64), (int)(app.hurts_size_y * 64), 0, 0);
			this.draw_active_gem(app, 570 + this.screen_ofx, 132);
		}
		else if (app.selEqu == 0 || app.selEqu == 3)
		{
			this.drag_area_set(1, 570 + this.screen_ofx, 132, (int)(app.hurts_size_x * 64), (int)(app.hurts_size_y * 64), 0, 0, 1, 1, (int)(app.hurts_size_x * 64), (int)(app.hurts_size_y * 64), 0, 0);
		}
		this.fillRectRGB(-this.screen_ofx, 560, this.screen_width, 80, -1090519040, 0, 1);
		// Name and description are drawn only for a valid item index; itemNo stays -1 when the
		// list is empty.
		if (itemNo >= 0 && itemNo < 295)
		{
			this.__setColor(app, 16776704);
			if (gameSystem.japan)
			{
				this.drawStringCenter(gameSystem.item_nam_tbl[itemNo], 480, 560);
			}
			else
			{
				this.drawStringCenter(gameSystem.e_item_nam_tbl[itemNo], 480, 560);
			}
			this.__setColor(app, 16777215);
			// Each item has two description lines, stored consecutively at itemNo*2 and
			// itemNo*2+1.
			for (int line = 0; line < 2; line++)
			{
				if (gameSystem.japan)
				{
					this._code_drawString2(app, gameSystem.item_setumei_tbl[(itemNo << 1) + line], 480, 586 + line * 24, 0, 1);
				}
				else
				{
					this._code_drawString2(app, gameSystem.e_item_setumei_tbl[(itemNo << 1) + line], 480, 586 + line * 24, 0, 1);
				}
			}
		}
		int listX = 102 - this.disp_size_ofs;
		// In mode 10 the main window appears only once genFlg is 2 or less. It is scaled to
		// 310*(10-genFlg)/10 and centred, so genFlg 2 gives a 248-pixel square offset by 31. Mode
		// 11 mirrors this for genFlg 8 or more.
		if (app.selEqu == 10)
		{
			if ((int)app.genFlg <= 2)
			{
				int shrinkW = 310 - 310 * (10 - (int)app.genFlg) / 10;
				int shrinkH = 310 - 310 * (10 - (int)app.genFlg) / 10;
				this.window_draw3(app, listX + shrinkW / 2, 150 + shrinkH / 2, 310 * (10 - (int)app.genFlg) / 10, 310 * (10 - (int)app.genFlg) / 10, 256);
			}
		}
		else if (app.selEqu == 11)
		{
			if ((int)app.genFlg >= 8)
			{
				int shrinkW = 310 - 310 * (int)app.genFlg / 10;
				int shrinkH = 310 - 310 * (int)app.genFlg / 10;
				this.window_draw3(app, listX + shrinkW / 2, 150 + shrinkH / 2, 310 * (int)app.genFlg / 10, 310 * (int)app.genFlg / 10, 256);
			}
		}
		else
		{
			this.window_draw3(app, listX, 150, 310, 310, 256);
		}
		// Main command label is index 0 (attach) normally and index 1 (edit) in modes 0 and 11.
		int cmdIdx = 0;
		if (app.selEqu == 0 || app.selEqu == 11)
		{
			cmdIdx = 1;
		}
		int winType = 32;
		this.__setColor(app, 16777215);
		int strFlg = 1;
		// When selSys is 1 and sys_save[31] is set, the main button gets the highlighted window
		// type, colour and outline. Flag value 4 in strFlg passes that highlight on to
		// drawString_sub.
		if (app.selSys == 1 && app.sys_save[31] != 0)
		{
			winType = 16448;
			this.__setColor(app, 16776960);
			this.setHutiColor(app, 0);
			strFlg |= 4;
		}
		// Key number 24 is tied to the main button except in placement modes, where 0 is passed.
		int keyNo = 24;
		if (app.selEqu == 1 || app.selEqu == 2)
		{
			keyNo = 0;
		}
		this.draw_win_cur_area(app, 159 - this.disp_size_ofs, 474, 182, 80, winType, keyNo);
		if (gameSystem.japan)
		{
			this.drawString_sub(app, cmdJp[cmdIdx], 250 - this.disp_size_ofs, 502, strFlg);
		}
		else
		{
			this.drawString_sub(app, cmdEn[cmdIdx], 250 - this.disp_size_ofs, 502, strFlg);
		}
		// Mode 1 shows two buttons (Quit, Rotate) shifted right by 110. Mode 2 shows three (Quit,
		// Rotate, Remove) from offset 0. Buttons are 155 pixels apart and keyed 37 + i.
		if (app.selEqu == 1 || app.selEqu == 2)
		{
			int btnOfs = 110;
			if (app.selEqu == 2)
			{
				btnOfs = 0;
			}
			for (int i = 0; i < 3; i++)
			{
				if (app.selEqu == 1 && i > 1)
				{
					break;
				}
				winType = 32;
				this.__setColor(app, 16777215);
				strFlg = 1;
				// selGrp counts buttons from 1, so selGrp 1 highlights the first button and 0
				// highlights none; draw_active_gem treats selGrp 0 as focus on the gem itself.
				if ((int)(app.selGrp - 1) == i && app.sys_save[31] != 0)
				{
					winType = 16448;
					this.__setColor(app, 16776960);
					this.setHutiColor(app, 0);
					strFlg |= 4;
				}
				this.draw_win_cur_area(app, 494 + btnOfs + i * 155 + this.screen_ofx, 474, 148, 80, winType, 37 + i);
				if (gameSystem.japan)
				{
					this.drawString_sub(app, cmdJp[i + 2], 494 + btnOfs + 74 + i * 155 + this.screen_ofx, 502, strFlg);
				}
				else
				{
					this.drawString_sub(app, cmdEn[i + 2], 494 + btnOfs + 74 + i * 155 + this.screen_ofx, 502, strFlg);
				}
			}
			// Placement modes lay an overlay over the list window and the main button; the same
			// overlay is drawn again after the list further down.
			this.fillRectRGB(listX, 150, 310, 310, 2130706432, 0, 1);
			this.fillRectRGB(159 - this.disp_size_ofs, 474, 182, 80, 2130706432, 0, 1);
		}
		// csrMode for item_list_draw2 is 1 while the system menu is active or a slide runs, 2 in
		// placement modes, and 0 otherwise.
		int csrMode = 0;
		if (app.selSys != 0 || app.selEqu == 10 || app.selEqu == 11)
		{
			csrMode = 1;
		}
		else if (app.selEqu == 1 || app.selEqu == 2)
		{
			csrMode = 2;
		}
		// The main list is drawn only while its window is visible, using the same genFlg
		// thresholds as the window_draw3 calls above.
		if ((app.selEqu != 10 || (int)app.genFlg <= 2) && (app.selEqu != 11 || (int)app.genFlg >= 8))
		{
			// Placement modes pass -1 as the list key instead of 12.
			int csrKey = 12;
			if (app.selEqu == 1 || app.selEqu == 2)
			{
				csrKey = -1;
			}
			this.item_list_draw2(app, listX + 19, 170, 100, 100, list, listStart, 9, listMax, 3, listCsr, csrMode, listType, 0, csrKey);
		}
		if (app.selEqu == 10)
		{
			// Mode 10 slides the owned list left by (listX + 310) * (10 - genFlg) / 10. genFlg 10
			// moves it a full window plus margin off to the left, and genFlg 0 leaves it in place.
			// Its empty message uses the owned-list texts.
			int slide = (listX + 310) * (10 - (int)app.genFlg) / 10;
			this.window_draw3(app, listX - slide, 150, 310, 310, 256);
			this.item_list_draw2(app, listX + 19 - slide, 170, 100, 100, (short[])app.have_item_list, (int)app.itemIdxSta, 9, (int)app.have_item_list_max, 3, (int)app.itemIdx, 2, 7, 0, -1);
			if (app.have_item_list_max == 0)
			{
				this.__setColor(app, 16777215);
				if (gameSystem.japan)
				{
					this.drawStringCenter(emptyJp[2], 254 - this.disp_size_ofs - slide, 290);
					this.drawStringCenter(emptyJp[3], 254 - this.disp_size_ofs - slide, 320);
				}
				else
				{
					this.drawStringCenter(emptyEn[2], 254 - this.disp_size_ofs - slide, 290);
					this.drawStringCenter(emptyEn[3], 254 - this.disp_size_ofs - slide, 320);
				}
			}
		}
		else if (app.selEqu == 11)
		{
			// Mode 11 mirrors this with the attached list: the slide grows with genFlg, so genFlg
			// 0 shows the list in place and genFlg 10 moves it fully left.
			int slide = (listX + 310) * (int)app.genFlg / 10;
			this.window_draw3(app, listX - slide, 150, 310, 310, 256);
			this.item_list_draw2(app, listX + 19 - slide, 170, 100, 100, (short[])app.shop_item_list, (int)app.menu_idx_start, 9, (int)app.mnuMax, 3, (int)app.menu_csr, 2, 8, 0, -1);
			if (app.mnuMax == 0)
			{
				this.__setColor(app, 16777215);
				if (gameSystem.japan)
				{
					this.drawStringCenter(emptyJp[0], 254 - this.disp_size_ofs - slide, 290);
					this.drawStringCenter(emptyJp[1], 254 - this.disp_size_ofs - slide, 320);
				}
				else
				{
					this.drawStringCenter(emptyEn[0], 254 - this.disp_size_ofs - slide, 290);
					this.drawStringCenter(emptyEn[1], 254 - this.disp_size_ofs - slide, 320);
				}
			}
		}
		// The main list's empty message is skipped in modes 10 and 11, where the sliding list
		// prints its own. Scroll arrows are hidden when the list is empty, fits on one page of 9,
		// or a slide runs.
		if (listMax == 0)
		{
			if (app.selEqu != 10 && app.selEqu != 11)
			{
				this.__setColor(app, 16777215);
				this.drawStringCenter(emptyText1, 254 - this.disp_size_ofs, 290);
				this.drawStringCenter(emptyText2, 254 - this.disp_size_ofs, 320);
			}
			noScroll = 1;
		}
		else if (listMax <= 9 || app.selEqu == 10 || app.selEqu == 11)
		{
			noScroll = 1;
		}
		if (app.selEqu == 1 || app.selEqu == 2)
		{
			this.fillRectRGB(listX, 150, 310, 310, 2130706432, 0, 1);
			this.fillRectRGB(159 - this.disp_size_ofs, 474, 182, 80, 2130706432, 0, 1);
		}
		if (noScroll == 0)
		{
			// Both scroll arrows use the size of pattern 189 for their touch areas, with keys 44
			// and 45.
			int ptnWidth = this.get_ptn_width(app, 189);
			int ptnHeight = this.get_ptn_height(app, 189);
			this.draw_ptn(app, 189, 0 - this.disp_size_ofs, 286);
			this.draw_ptn(app, 190, 428 - this.disp_size_ofs, 286);
			this.sys_key_req(44, 0 - this.disp_size_ofs, 286, ptnWidth, ptnHeight, 1, 2);
			this.sys_key_req(45, 428 - this.disp_size_ofs, 286, ptnWidth, ptnHeight, 1, 2);
		}
	}

	/// <summary>
	/// Back action. Modes 0 and 3 leave the gem screen: state is reset, character selection is
	/// reinitialised, images 4, 1 and 2 are freed and the menu is closed. Mode 1 returns to mode 0
	/// and mode 2 returns to mode 3; other modes do nothing.
	/// </summary>
	private void menu_rune_ret(gameSystem.GameLib app)
	{
		int selEqu = app.selEqu;
		if (selEqu == 3 || selEqu == 0)
		{
			app.sftKeyChg2 = 0;
			app.show_chr_sel = 1;
			app.genCnt = 0;
			app.selGrp = 0;
			app.selSys = 0;
			app.selEqu = 0;
			this.sel_ctrl_sub_init(app, 1, (int)app.show_chr, (int)app.player_max, 1, 1);
			this.image_delete(app, 4);
			this.image_delete(app, 1);
			this.image_delete(app, 2);
			app.sub_cock_draw_cancel_flg = 0;
			app.menu_title = "MENU";
			this.kill_menu();
		}
		else
		{
			if (selEqu != 1)
			{
				if (selEqu == 2)
				{
					// Returning from mode 2 reloads the selected gem's number, position and
					// rotation from the attached entry under menu_csr. It then stamps the gem back
					// into rune_area_work at its stored position with its stored rotation.
					app.selEqu = 3;
					app.selGrp = 0;
					app.genCnt = 0;
					app.jewel_sel_no = (short)(app.shop_item_list[(int)app.menu_csr] >> 6 & 127);
					app.jewel_sel_pos = (short)((int)app.shop_item_list[(int)app.menu_csr] & 63);
					app.jewel_sel_rotate = (short)((int)(app.shop_item_list[(int)app.menu_csr] >> 13 & 7) - 1);
					this.jewel_type_area_set(app, (int)app.jewel_sel_no, (int)(app.shop_item_list[(int)app.menu_csr] >> 13 & 7) - 1);
					this.set_jewel(app, (int)app.scr_hensu[269 + app.show_chr], (int)app.jewel_sel_pos, (int)app.jewel_sel_no);
				}
			}
			else
			{
				app.selEqu = 0;
				app.selGrp = 0;
				app.genCnt = 0;
			}
		}
	}

	/// <summary>
	/// Draws the 5x5 grid from rune_area_work. Cells of -1 or above (open, or holding a gem number)
	/// get pattern 308, cells of -2 get pattern 234, and values below -2 draw nothing.
	/// </summary>
	private void draw_rune(gameSystem.GameLib app, int x, int y)
	{
		for (int i = 0; i < 5; i++)
		{
			for (int j = 0; j < 5; j++)
			{
				if ((int)app.rune_area_work[i * 5 + j] >= -1)
				{
					this.draw_ptn(app, 308, x + j * 64, y + i * 64);
				}
				else
				{
					if ((int)app.rune_area_work[i * 5 + j] == -2)
					{
						this.draw_ptn_sub2(app, 234, x + j * 64, y + i * 64, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
					}
				}
			}
		}
	}

	/// <summary>
	/// Draws each occupied slot of the shown character. Each entry is unpacked and its shape loaded
	/// with jewel_type_area_set, which overwrites the shared jewel_type_* fields. An entry is drawn
	/// only if the grid cell at its position plus base_x is 0 or above, so a gem whose cells
	/// del_gem reset to -1 is skipped.
	/// </summary>
	private void draw_gem(gameSystem.GameLib app, int x, int y)
	{
		int chr = (int)app.scr_hensu[269 + (int)app.show_chr];
		for (int i = 0; i < 8; i++)
		{
			if (app.scr_hensu[this.gem_equ_idx_tbl[chr] + i] != -1)
			{
				int gemNo = (int)(app.scr_hensu[this.gem_equ_idx_tbl[chr] + i] >> 6 & 127);
				int gemPos = (int)(app.scr_hensu[this.gem_equ_idx_tbl[chr] + i] & 63);
				int rotate = (int)((app.scr_hensu[this.gem_equ_idx_tbl[chr] + i] >> 13 & 7) - 1);
				this.jewel_type_area_set(app, gemNo, rotate);
				if ((int)app.rune_area_work[gemPos + (int)app.jewel_type_base_x] >= 0)
				{
					// Cells are 64 pixels, with column gemPos % hurts_size_x and row gemPos /
					// hurts_size_x; e.g. width 5 and gemPos 7 give column 2, row 1.
					int posX = x + gemPos % (int)app.hurts_size_x * 64;
					int posY = y + gemPos / (int)app.hurts_size_x * 64;
					// The low byte of item data field 3 selects the sprite (314 plus that byte);
					// jewel_type_area_set reads the shape index from the next byte.
					int ptnOfs = this.item_dat_tbl[gemNo + 200][3] & 255;
					int ptnNo = 314 + ptnOfs;
					// Centres the sprite in the shape's bounding box: a 2x1 shape is 128x64, so a
					// 100-pixel-wide sprite gets centerX 64 - 50 = 14.
					int centerX = (int)app.jewel_type_sizex * 64 / 2 - this.get_ptn_width(app, ptnNo) / 2;
					int centerY = (int)app.jewel_type_sizey * 64 / 2 - this.get_ptn_height(app, ptnNo) / 2;
					// In edit mode, the entry whose slot index equals menu_csr has its shape cells
					// highlighted before the sprite is drawn over them.
					if (app.selEqu == 3 && i == (int)app.menu_csr)
					{
						int jewel_type_sizex = (int)app.jewel_type_sizex;
						int jewel_type_sizey = (int)app.jewel_type_sizey;
						for (int j = 0; j < jewel_type_sizey; j++)
						{
							for (int k = 0; k < jewel_type_sizex; k++)
							{
								if ((int)app.jewel_type_area[(int)app.jewel_type_idx + j * 5 + k] != 0)
								{
									this.fillRectRGB(posX + k * 64, posY + j * 64, 64, 64, 2130771712, 0, 1);
								}
							}
						}
					}
					this.draw_ptn_sub2(app, ptnNo, posX + centerX, posY + centerY, 100, 100, 0, 100, 100, 0, 0, 0, 0, rotate * 90, 0);
				}
			}
		}
	}

	/// <summary>
	/// Draws the gem being placed at jewel_sel_pos with jewel_sel_rotate. The covered cells are
	/// tinted by whether the spot is free, then a faint copy is drawn at alpha 30 and the gem
	/// itself 10 pixels up and to the left.
	/// </summary>
	private void draw_active_gem(gameSystem.GameLib app, int x, int y)
	{
		this.jewel_type_area_set(app, (int)app.jewel_sel_no, (int)app.jewel_sel_rotate);
		int jewel_type_sizex = (int)app.jewel_type_sizex;
		int jewel_type_sizey = (int)app.jewel_type_sizey;
		// jewel_type_rotate holds rotation + 1, so subtracting 1 gives quarter turns, e.g. a
		// stored 3 gives 180 degrees.
		int angle = (int)((app.jewel_type_rotate - 1) * 90);
		int posX = x + (int)app.jewel_sel_pos % (int)app.hurts_size_x * 64;
		int posY = y + (int)app.jewel_sel_pos / (int)app.hurts_size_x * 64;
		// Tint alpha is 70 percent of the pulse value from icade_col_par_get_sub, scaled to 0..255
		// and placed in the top byte; a pulse of 100 gives 70, then 178. The tint colour changes
		// when chk_jewel_set_area returns 0.
		int areaColor = 65280 | (255 * (70 * this.icade_col_par_get_sub(3, app.sysTim) / 100) / 100 & 255) << 24;
		if (this.chk_jewel_set_area(app, (int)app.scr_hensu[269 + (int)app.show_chr], (int)app.jewel_sel_pos) == 0)
		{
			areaColor = 16711680 | (255 * (70 * this.icade_col_par_get_sub(3, app.sysTim) / 100) / 100 & 255) << 24;
		}
		for (int row = 0; row < jewel_type_sizey; row++)
		{
			for (int col = 0; col < jewel_type_sizex; col++)
			{
				if ((int)app.jewel_type_area[(int)app.jewel_type_idx + row * 5 + col] != 0)
				{
					this.fillRectRGB(posX + col * 64, posY + row * 64, 64, 64, areaColor, 0, 1);
				}
			}
		}
		int alpha = 100;
		// The gem pulses only when selGrp is 0 and sys_save[31] is set; otherwise it is drawn at
		// alpha 100.
		if (app.selGrp == 0 && app.sys_save[31] != 0)
		{
			alpha = this.icade_col_par_get();
		}
		int ptnOfs = this.item_dat_tbl[(int)app.jewel_sel_no + 200][3] & 255;
		int ptnNo = 314 + ptnOfs;
		int centerX = (int)app.jewel_type_sizex * 64 / 2 - this.get_ptn_width(app, ptnNo) / 2;
		int centerY = (int)app.jewel_type_sizey * 64 / 2 - this.get_ptn_height(app, ptnNo) / 2;
		this.draw_ptn_sub2(app, ptnNo, x + (int)app.jewel_sel_pos % (int)app.hurts_size_x * 64 + centerX, y + (int)app.jewel_sel_pos / (int)app.hurts_size_x * 64 + centerY, 100, 100, 0, 100, 30, 0, 0, 0, 0, angle, 0);
		this.draw_ptn_sub2(app, ptnNo, x + (int)app.jewel_sel_pos % (int)app.hurts_size_x * 64 + centerX - 10, y + (int)app.jewel_sel_pos / (int)app.hurts_size_x * 64 + centerY - 10, 100, 100, 0, 100, alpha, 0, 0, 0, 0, angle, 0);
	}

	/// <summary>
	/// Mode 0 rebuilds shop_item_list from chr's eight slots, packing non-empty entries to the
	/// front and resetting cursor and scroll. Any other mode compacts the existing list after an
	/// entry was set to -1 and pulls the cursor back into range.
	/// </summary>
	private void jewel_soubi_list_set(gameSystem.GameLib app, int chr, int mode)
	{
		if (mode == 0)
		{
			app.mnuMax = 0;
			for (int i = 0; i < 8; i++)
			{
				// Clearing index i first loses nothing: the append index mnuMax is at most i, so
				// each copy lands at or before it.
				app.shop_item_list[i] = -1;
				if (app.scr_hensu[this.gem_equ_idx_tbl[chr] + i] != -1)
				{
					short[] shop_item_list = app.shop_item_list;
					short mnuMax;
					app.mnuMax = (short)((mnuMax = app.mnuMax) + 1);
					shop_item_list[(int)mnuMax] = app.scr_hensu[this.gem_equ_idx_tbl[chr] + i];
				}
			}
			app.menu_csr = 0;
			app.menu_idx_start = 0;
		}
		else
		{
			int count = 0;
			// Each -1 hole is swapped with the next non-empty entry after it, and count ends as
			// the number of non-empty entries; e.g. [A, -1, B] becomes [A, B, -1] with count 2.
			for (int i = 0; i < (int)app.mnuMax; i++)
			{
				if (app.shop_item_list[i] == -1)
				{
					for (int j = i + 1; j < (int)app.mnuMax; j++)
					{
						if (app.shop_item_list[j] != -1)
						{
							int swap = (int)app.shop_item_list[i];
							app.shop_item_list[i] = app.shop_item_list[j];
							app.shop_item_list[j] = (short)swap;
							count++;
							break;
						}
					}
				}
				else
				{
					count++;
				}
			}
			app.mnuMax = (short)count;
			// Under 9 entries the cursor steps back only when it sits one past the end, e.g.
			// cursor 7 with 7 entries becomes 6. With 9 or more entries, if the page reaches past
			// the end, the page start and cursor each move back one, and the cursor is clamped
			// again.
			if (app.mnuMax < 9)
			{
				if (app.menu_csr > 0 && app.menu_csr == app.mnuMax)
				{
					app.menu_csr -= 1;
				}
			}
			else
			{
				if ((int)(app.menu_idx_start + 9) >= (int)app.mnuMax)
				{
					if (app.menu_idx_start + 9 != app.mnuMax)
					{
						app.menu_idx_start -= 1;
						app.menu_csr -= 1;
					}
					if (app.menu_csr > 0 && app.menu_csr >= app.mnuMax)
					{
						app.menu_csr -= 1;
					}
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the owned gem list from the 35 possession flags for items 200-234, storing gem
	/// numbers 0-34. The existing cursor and scroll start are kept and clamped afterwards.
	/// </summary>
	private void jewel_list_reset(gameSystem.GameLib app)
	{
		app.have_item_list_max = 0;
		for (int i = 200; i < 235; i++)
		{
			if (app.scr_flg[660 + i] > 0)
			{
				short[] have_item_list = app.have_item_list;
				short have_item_list_max;
				app.have_item_list_max = (short)((have_item_list_max = app.have_item_list_max) + 1);
				have_item_list[(int)have_item_list_max] = (short)(i - 200);
			}
		}
		// Same clamping as jewel_soubi_list_set, except that a scroll start at or past the end
		// moves back a whole page of 9.
		if (app.have_item_list_max < 9)
		{
			if (app.itemIdx > 0 && app.itemIdx == app.have_item_list_max)
			{
				app.itemIdx -= 1;
			}
		}
		else
		{
			if ((int)(app.itemIdxSta + 9) >= (int)app.have_item_list_max)
			{
				if (app.itemIdxSta >= app.have_item_list_max)
				{
					app.itemIdxSta -= 9;
					app.itemIdx -= 1;
				}
				if (app.itemIdx > 0 && app.itemIdx >= app.have_item_list_max)
				{
					app.itemIdx -= 1;
				}
			}
		}
	}

	/// <summary>
	/// Setup with cursor and scroll reset: the owned list is rebuilt, then the attached list is
	/// built for chr.
	/// </summary>
	private void jewel_list_set(gameSystem.GameLib app, int chr)
	{
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.have_item_list_max = 0;
		for (int i = 200; i < 235; i++)
		{
			if (app.scr_flg[660 + i] > 0)
			{
				short[] have_item_list = app.have_item_list;
				short have_item_list_max;
				app.have_item_list_max = (short)((have_item_list_max = app.have_item_list_max) + 1);
				have_item_list[(int)have_item_list_max] = (short)(i - 200);
			}
		}
		this.jewel_soubi_list_set(app, chr, 0);
	}

	/// <summary>
	/// Moves a list cursor through item_csr_move_sub, which works on a two-element array of cursor
	/// and scroll start. Mode 0 drives the attached list and any other mode the owned list; the
	/// results are stored back as shorts.
	/// </summary>
	private void jewel_csr_ctrl(gameSystem.GameLib app, int dsp_max, int max, int mode)
	{
		int[] csr = new int[2];
		app.item_csr_mode = 2;
		if (mode == 0)
		{
			csr[0] = (int)app.menu_csr;
			csr[1] = (int)app.menu_idx_start;
			this.item_csr_move_sub(app, csr, dsp_max, max, 3);
			app.menu_csr = (short)csr[0];
			app.menu_idx_start = (short)csr[1];
		}
		else
		{
			csr[0] = (int)app.itemIdx;
			csr[1] = (int)app.itemIdxSta;
			this.item_csr_move_sub(app, csr, dsp_max, max, 3);
			app.itemIdx = (short)csr[0];
			app.itemIdxSta = (short)csr[1];
		}
	}

	/// <summary>
	/// Rebuilds the working grid for the shown character. The layout row is (scr_hensu[738 + chr] +
	/// 1) / 10, clamped to the last row, so 24 gives row 2. Each table value is stored minus one,
	/// so a table 0 becomes -1 and a table -1 becomes -2.
	/// </summary>
	private void set_rune_area_work(gameSystem.GameLib app)
	{
		int chr = (int)app.scr_hensu[269 + (int)app.show_chr];
		int level = (int)((app.scr_hensu[738 + chr] + 1) / 10);
		if (level >= this.rune_type_tbl[chr].Length)
		{
			level = this.rune_type_tbl[chr].Length - 1;
		}
		for (int i = 0; i < 5; i++)
		{
			for (int j = 0; j < 5; j++)
			{
				app.rune_area_work[i * 5 + j] = (short)(this.rune_type_tbl[chr][level][i * 5 + j] - 1);
			}
		}
		// Each occupied slot is then stamped in with its own shape and rotation, which writes the
		// gem number into its cells and the rotation bits into its anchor cell.
		for (int i = 0; i < 8; i++)
		{
			if (app.scr_hensu[this.gem_equ_idx_tbl[chr] + i] != -1)
			{
				this.jewel_type_area_set(app, (int)(app.scr_hensu[this.gem_equ_idx_tbl[chr] + i] >> 6 & 127), (int)((app.scr_hensu[this.gem_equ_idx_tbl[chr] + i] >> 13 & 7) - 1));
				this.set_jewel(app, chr, (int)(app.scr_hensu[this.gem_equ_idx_tbl[chr] + i] & 63), (int)(app.scr_hensu[this.gem_equ_idx_tbl[chr] + i] >> 6 & 127));
			}
		}
	}

	/// <summary>
	/// Counts how many of eight entries hold the gem for item jewel_no, which is 200-based, so
	/// jewel_no 205 matches gem number 5. Mode 0 reads chr's slots in scr_hensu; any other mode
	/// reads the first eight entries of shop_item_list and ignores chr.
	/// </summary>
	private int chk_jewel_set(gameSystem.GameLib app, int chr, int jewel_no, int mode)
	{
		int count = 0;
		short[] list = app.scr_hensu;
		int top = this.gem_equ_idx_tbl[chr];
		if (mode != 0)
		{
			list = app.shop_item_list;
			top = 0;
		}
		for (int i = 0; i < 8; i++)
		{
			if (list[top + i] != -1 && (int)(list[top + i] >> 6 & 127) == jewel_no - 200)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Totals that count over the six party slots; a negative slot value is skipped.
	/// </summary>
	private int chk_jewel_all(gameSystem.GameLib app, int jewel_no)
	{
		int total = 0;
		for (int i = 0; i < 6; i++)
		{
			if (app.scr_hensu[269 + i] >= 0)
			{
				int count = this.chk_jewel_set(app, (int)app.scr_hensu[269 + i], jewel_no, 0);
				if (count != 0)
				{
					total += count;
				}
			}
		}
		return total;
	}

	/// <summary>
	/// Returns 1 when every filled cell of the current shape, laid out from pos with a row stride
	/// of 5, lands on a -1 cell of rune_area_work, and 0 otherwise. It relies on
	/// jewel_type_area_set having loaded the shape.
	/// </summary>
	private int chk_jewel_set_area(gameSystem.GameLib app, int chr, int pos)
	{
		int jewel_type_sizex = (int)app.jewel_type_sizex;
		int jewel_type_sizey = (int)app.jewel_type_sizey;
		for (int i = 0; i < jewel_type_sizey; i++)
		{
			for (int j = 0; j < jewel_type_sizex; j++)
			{
				if ((int)app.jewel_type_area[(int)app.jewel_type_idx + i * 5 + j] != 0 && (int)app.rune_area_work[pos + i * 5 + j] != -1)
				{
					return 0;
				}
			}
		}
		return 1;
	}

	/// <summary>
	/// Writes jewel_no into each grid cell the current shape covers from pos, then ORs
	/// jewel_type_rotate shifted left by 10 into the anchor cell at pos + jewel_type_base_x. Those
	/// anchor bits are what del_gem checks.
	/// </summary>
	private void set_jewel(gameSystem.GameLib app, int chr, int pos, int jewel_no)
	{
		int jewel_type_sizex = (int)app.jewel_type_sizex;
		int jewel_type_sizey = (int)app.jewel_type_sizey;
		for (int i = 0; i < jewel_type_sizey; i++)
		{
			for (int j = 0; j < jewel_type_sizex; j++)
			{
				if ((int)app.jewel_type_area[(int)app.jewel_type_idx + i * 5 + j] != 0)
				{
					app.rune_area_work[pos + i * 5 + j] = (short)jewel_no;
				}
			}
		}
		pos += (int)app.jewel_type_base_x;
		app.rune_area_work[pos] = (short)((int)app.rune_area_work[pos] | (int)app.jewel_type_rotate << 10);
	}

	/// <summary>
	/// Resets the current shape's cells from pos to -1, but only if the anchor cell has bits 10-15
	/// (mask 64512) set and its low seven bits equal jewel_no. Cells holding -2 are left unchanged.
	/// </summary>
	private void del_gem(gameSystem.GameLib app, int chr, int pos, int jewel_no)
	{
		int baseX = (int)app.jewel_type_base_x;
		if ((int)(app.rune_area_work[pos + baseX] & 64512) != 0 && (int)(app.rune_area_work[pos + baseX] & 127) == jewel_no)
		{
			int jewel_type_sizex = (int)app.jewel_type_sizex;
			int jewel_type_sizey = (int)app.jewel_type_sizey;
			for (int i = 0; i < jewel_type_sizey; i++)
			{
				for (int j = 0; j < jewel_type_sizex; j++)
				{
					if ((int)app.jewel_type_area[(int)app.jewel_type_idx + i * 5 + j] != 0 && (int)app.rune_area_work[pos + i * 5 + j] != -2)
					{
						app.rune_area_work[pos + i * 5 + j] = -1;
					}
				}
			}
		}
	}

	/// <summary>
	/// Loads gem jewel_no's shape into the shared jewel_type_* fields. Bits 8-15 of item data field
	/// 3 pick a gem_type_tbl row holding width, height, base column and a row-major width*height
	/// mask. The mask is first copied into the top-left of the 5x5 jewel_type_area.
	/// </summary>
	private void jewel_type_area_set(gameSystem.GameLib app, int jewel_no, int rotate_no)
	{
		byte[,] rotated = new byte[5, 5];
		jewel_no += 200;
		app.jewel_type_sizex = (short)this.gem_type_tbl[this.item_dat_tbl[jewel_no][3] >> 8 & 255][0];
		app.jewel_type_sizey = (short)this.gem_type_tbl[this.item_dat_tbl[jewel_no][3] >> 8 & 255][1];
		app.jewel_type_base_x = (short)this.gem_type_tbl[this.item_dat_tbl[jewel_no][3] >> 8 & 255][2];
		// Stored as rotation + 1, the value set_jewel puts in the anchor cell.
		app.jewel_type_rotate = (byte)(rotate_no + 1);
		app.jewel_type_idx = 0;
		for (int i = 0; i < 5; i++)
		{
			for (int j = 0; j < 5; j++)
			{
				app.jewel_type_area[i * 5 + j] = 0;
			}
		}
		for (int i = 0; i < (int)app.jewel_type_sizey; i++)
		{
			for (int j = 0; j < (int)app.jewel_type_sizex; j++)
			{
				app.jewel_type_area[i * 5 + j] = (byte)this.gem_type_tbl[this.item_dat_tbl[jewel_no][3] >> 8 & 255][3 + i * (int)app.jewel_type_sizex + j];
			}
		}
		if (rotate_no == 0)
		{
			return;
		}
		// Rotation 1 turns the 5x5 area a quarter turn clockwise, moving the shape to the
		// top-right and swapping width and height. A 2-wide, 3-tall shape becomes 3x2 at columns
		// 2-4, so jewel_type_idx is 2. base_x becomes the first filled column of the shape's top
		// row.
		if (rotate_no == 1)
		{
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 5; j++)
				{
					rotated[i, j] = app.jewel_type_area[(4 - j) * 5 + i];
				}
			}
			int jewel_type_sizex = (int)app.jewel_type_sizex;
			app.jewel_type_sizex = app.jewel_type_sizey;
			app.jewel_type_sizey = (short)jewel_type_sizex;
			for (int i = 0; i < (int)app.jewel_type_sizex; i++)
			{
				if (rotated[0, 5 - (int)app.jewel_type_sizex + i] != 0)
				{
					app.jewel_type_base_x = (short)i;
					break;
				}
			}
			app.jewel_type_idx = (byte)(5 - app.jewel_type_sizex);
		}
		else
		{
			// Rotation 2 is a half turn that moves the shape to the bottom-right with its size
			// unchanged. jewel_type_idx points at the shape's first cell, e.g. width 2, height 3
			// gives (5-3)*5 + (5-2) = 13.
			if (rotate_no == 2)
			{
				for (int i = 0; i < 5; i++)
				{
					for (int j = 0; j < 5; j++)
					{
						rotated[i, j] = app.jewel_type_area[24 - i * 5 - j];
					}
				}
				for (int i = 0; i < (int)app.jewel_type_sizex; i++)
				{
					if (rotated[5 - (int)app.jewel_type_sizey, 5 - (int)app.jewel_type_sizex + i] != 0)
					{
						app.jewel_type_base_x = (short)i;
						break;
					}
				}
				app.jewel_type_idx = (byte)((5 - app.jewel_type_sizey) * 5 + (5 - app.jewel_type_sizex));
			}
			else
			{
				// Rotation 3 turns a quarter turn anticlockwise, moving the shape to the
				// bottom-left with width and height swapped, so jewel_type_idx is the first cell
				// of its top row.
				if (rotate_no == 3)
				{
					for (int i = 0; i < 5; i++)
					{
						for (int j = 0; j < 5; j++)
						{
							rotated[i, j] = app.jewel_type_area[j * 5 + (4 - i)];
						}
					}
					int jewel_type_sizex = (int)app.jewel_type_sizex;
					app.jewel_type_sizex = app.jewel_type_sizey;
					app.jewel_type_sizey = (short)jewel_type_sizex;
					for (int i = 0; i < (int)app.jewel_type_sizex; i++)
					{
						if (rotated[5 - (int)app.jewel_type_sizey, i] != 0)
						{
							app.jewel_type_base_x = (short)i;
							break;
						}
					}
					app.jewel_type_idx = (byte)((5 - app.jewel_type_sizey) * 5);
				}
			}
		}
		// A rotate_no other than 0 to 3 leaves rotated all zero, so this copy clears the mask.
		for (int i = 0; i < 5; i++)
		{
			for (int j = 0; j < 5; j++)
			{
				app.jewel_type_area[i * 5 + j] = rotated[i, j];
			}
		}
	}

	/// <summary>
	/// Returns the slot index (0-7) of the first equipped gem whose shape covers grid cell sel_pos,
	/// or -1 if none does. Mode 0 uses shapes alone, while any other mode also requires that grid
	/// cell to be 0 or above. The shared jewel_type_* fields are left describing the last gem
	/// examined.
	/// </summary>
	private int get_idx_equ_jewel(gameSystem.GameLib app, int chr, int sel_pos, int mode)
	{
		int result = -1;
		for (int i = 0; i < 8; i++)
		{
			if (app.scr_hensu[this.gem_equ_idx_tbl[chr] + i] != -1)
			{
				short gemNo = (short)(app.scr_hensu[this.gem_equ_idx_tbl[chr] + i] >> 6 & 127);
				byte gemPos = (byte)(app.scr_hensu[this.gem_equ_idx_tbl[chr] + i] & 63);
				this.jewel_type_area_set(app, (int)gemNo, (int)((app.scr_hensu[this.gem_equ_idx_tbl[chr] + i] >> 13 & 7) - 1));
				int jewel_type_sizex = (int)app.jewel_type_sizex;
				int jewel_type_sizey = (int)app.jewel_type_sizey;
				for (int j = 0; j < jewel_type_sizey; j++)
				{
					for (int k = 0; k < jewel_type_sizex; k++)
					{
						if ((int)app.jewel_type_area[(int)app.jewel_type_idx + j * 5 + k] != 0 && sel_pos == (int)(gemPos + j * 5) + k && (mode == 0 || (int)app.rune_area_work[(int)gemPos + j * 5 + k] >= 0))
						{
							// Setting j and i to their limits ends both outer loops once the break
							// leaves the inner one.
							result = i;
							j = jewel_type_sizey;
							i = 8;
							break;
						}
					}
				}
			}
		}
		return result;
	}
}
