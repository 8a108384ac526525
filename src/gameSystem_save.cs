public partial class gameSystem
{
	private int data_idx_save(GameLib app, sbyte[] buf, int rec, int ofs, int len)
	{
		throw new System.NotImplementedException();
	}

	private int data_idx_save_short(GameLib app, short[] buf, int rec, int ofs, int len)
	{
		throw new System.NotImplementedException();
	}

	private int data_idx_load(GameLib app, sbyte[] buf, int rec, int len)
	{
		throw new System.NotImplementedException();
	}

	private int data_idx_load_short(GameLib app, short[] buf, int rec, int len)
	{
		throw new System.NotImplementedException();
	}

	private void _initRecordStore(GameLib app)
	{
		throw new System.NotImplementedException();
	}

	private int res_data_read(GameLib app, int file_no, sbyte[] buf, int ofs)
	{
		throw new System.NotImplementedException();
	}
}
