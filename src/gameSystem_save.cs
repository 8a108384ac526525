public partial class gameSystem
{
	// buf[ofs..ofs+len] を savedata{rec} へ (-1 エラー)
	private int data_idx_save(GameLib app, sbyte[] buf, int rec, int ofs, int len)
	{
		sbyte[] tmp = new sbyte[len];
		System.Buffer.BlockCopy(buf, ofs, tmp, 0, len);
		return setRecord(app, rec, tmp, len);
	}

	// len 個の short を上位バイトから 2 バイトずつ
	private int data_idx_save_short(GameLib app, short[] buf, int rec, int ofs, int len)
	{
		sbyte[] tmp = new sbyte[len * 2];
		for(int i = 0; i < len; i++)
		{
			tmp[i * 2] = (sbyte)(buf[ofs + i] >> 8);
			tmp[i * 2 + 1] = (sbyte)buf[ofs + i];
		}
		return setRecord(app, rec, tmp, len * 2);
	}

	// 読めたバイト数 (-1 なし)
	private int data_idx_load(GameLib app, sbyte[] buf, int rec, int len)
	{
		return getRecord(app, rec, buf, len);
	}

	// len はバイト数
	private int data_idx_load_short(GameLib app, short[] buf, int rec, int len)
	{
		sbyte[] tmp = new sbyte[len];
		int ret = getRecord(app, rec, tmp, len);
		for(int i = 0; i + 1 < ret; i += 2)
		{
			buf[i / 2] = (short)((tmp[i] << 8) | (byte)tmp[i + 1]);
		}
		return ret;
	}

	// セーブ領域の確保 (失敗は err_code 2)
	private void _initRecordStore(GameLib app)
	{
		try
		{
			System.IO.Directory.CreateDirectory(mem_path);
		}
		catch(System.Exception)
		{
			shared_data.err_code = 2;
		}
	}

	// The numbered data file set1_NNN (as effect_data_set names it) into buf from ofs; the bytes
	// read, or -1 without the file.
	private int res_data_read(GameLib app, int file_no, sbyte[] buf, int ofs)
	{
		return file_read(string.Format("set1_{0:D3}", file_no), buf, ofs, buf.Length - ofs);
	}
}
