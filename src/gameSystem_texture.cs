/*
 * Loads images into texture slots of tex_tbl and frees them. makeTexture decodes raw image bytes
 * into a new Texture2D, point-filtered for type 0 and bilinear otherwise. makeTexture_png loads a
 * texture asset from an asset bundle or from Resources. Both return the slot number, or -1 if an
 * exception occurs; the exception is swallowed.
 */
using System;
using UnityEngine;
using Glb;

public partial class gameSystem
{
	private int makeTexture(int no, string name, int type)
	{
		int ret = -1;
		try
		{
			deleteTexture(no);
			if (type == 0)
			{
				// The 4x4 size is a placeholder; LoadImage resizes the texture to the decoded
				// image.
				tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				tex_tbl[no].filterMode = FilterMode.Point;
			}
			else
			{
				tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				tex_tbl[no].filterMode = FilterMode.Bilinear;
			}
			int size;
			tex_tbl[no].LoadImage(sysFile.fread_buff(name, out size));
			ret = no;
		}
		catch (Exception)
		{
		}
		return ret;
	}
	
	private int makeTexture(int no, byte[] buff, int type)
	{
		int ret = -1;
		try
		{
			deleteTexture(no);
			if (type == 0)
			{
				tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				tex_tbl[no].filterMode = FilterMode.Point;
			}
			else
			{
				tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				tex_tbl[no].filterMode = FilterMode.Bilinear;
			}
			tex_tbl[no].LoadImage(buff);
			cobj_tex_del_flg[no] = false;
			ret = no;
		}
		catch (Exception)
		{
		}
		return ret;
	}
	
	private void makeTexture_png_sub(int obj_idx, int tex_idx, string tex_name, int dblend, int flg, int reset_mode)
	{
		int i;
		int idx = -1;
		// Reuses any of the 200 slots already loaded under the same name; on a miss it loads into
		// tex_idx and records the name there.
		for(i = 0; i < 200; i++) {
			if(string.Compare(keep_read_tex_name[i], tex_name)==0) {
				idx = i;
				break;
			}
		}
		if(idx==-1) {
			makeTexture_png(tex_idx, tex_name, 1);
			keep_read_tex_name[tex_idx] = tex_name;
			idx = tex_idx;
		}
		GSYS.set_material(obj_idx, idx, dblend, flg, reset_mode);
	}
	
	private int makeTexture_png(int no, string name, int type)
	{
		int ret = -1;
		try
		{
			// Asset textures are released with Resources.UnloadAsset through deleteTexture2, while
			// created textures are released with Destroy through deleteTexture.
			deleteTexture2(no);
			string fpath_name = get_data_bundle_name(name);
			// .binからなら
			if (fpath_name != null) {
				AssetBundle buff = AssetBundle.CreateFromFile (fpath_name);
				tex_tbl[no] = buff.Load(name) as Texture2D;
				// Unload(false) releases the bundle but keeps the texture already loaded from it.
				buff.Unload(false);
			}else{
				tex_tbl[no] = Resources.Load(name) as Texture2D;
			}
			
			cobj_tex_del_flg[no] = false;
			ret = no;
		}
		catch (Exception)
		{
		}
		return ret;
	}
	
	public void deleteTexture(int no)
	{
		if (no >= 0) {
			if (tex_tbl [no] != null) {
				UnityEngine.Object.Destroy (tex_tbl [no]);
				tex_tbl [no] = null;
			}
		}
	}
	public void deleteTexture2(int no)
	{
		if (no >= 0) {
			if (tex_tbl [no] != null) {
				Resources.UnloadAsset(tex_tbl[no]);
				tex_tbl [no] = null;
			}
		}
	}
	
	private int tex_getWidth(int no)
	{
		// A negative or empty slot measures 0.
		if (no >= 0 && tex_tbl[no] != null)
		{
			return tex_tbl[no].width;
		}
		return 0;
	}
	
	private int tex_getHeight(int no)
	{
		if (no >= 0 && tex_tbl[no] != null)
		{
			return tex_tbl[no].height;
		}
		return 0;
	}
}
