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

	private void select_shop_item(GameLib app, int shop_no)
	{
		throw new System.NotImplementedException();
	}
}
