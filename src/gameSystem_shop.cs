public partial class gameSystem
{
	private int sel_ctrl(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private void select_shop_item(GameLib app, int shop_no)
	{
		throw new System.NotImplementedException();
	}
}
