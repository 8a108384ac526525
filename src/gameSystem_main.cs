/*
 * Wires the component into the game's globals on Awake and prepares screen and data on Start. Each
 * frame then runs the draw requests and game logic, starts any coroutine the frame asked for, and
 * frees objects and textures marked for deletion, so requests and deletions take effect at the
 * frame's end.
 */
using UnityEngine;

// What Unity calls on the game: the start, the frame and the pause.
public partial class gameSystem
{
	void Awake()
	{
		Glb.Wk.game_system = this;
		Glb.Wk.main_camear = camera;
		gameLibWork = new GameLib();
		gameWork = new GameWork();
		shared_data = new SHARED_DATA();
		for(int i = 0; i < shared_data.key_disp_ofs.Length; i++)
		{
			shared_data.key_disp_ofs[i] = new KeyOfs();
		}
		sysFile = new SysFile();
		touch_mode = 1;			// タッチ端末
		canvas_scale = 1f;
		canvas_rotate = 0;
		touch_offwidth = touch_offheight = 0;
	}

	void Start()
	{
		set_screen_size();
		game_sys_init();
		image_set_tbl(10);
	}

	void Update()
	{
		not_flip_cnt_ctrl();
		req_init();
		g2d_req_init(layer_zoom[cam_layer]);
		game_exec();
		req_flush(0);
		coroutine_start();
		obj_del_exec();
	}

	void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			// Resuming, with pause false, changes nothing here.
			gameLibWork.Pause_flg = 1;
			gameLibWork.suspendTime = currentTimeMillis();
		}
	}

	// コルーチン要求 (1,2 マップ読み込み 3 ダウンロード 4 データチェック)
	void coroutine_start()
	{
		switch(coroutine_make_flg)
		{
			case 1:
			case 2:
				coroutine_pha = coroutine_make_flg;
				StartCoroutine(coroutine_map_res_read(gameLibWork));
				break;
			case 3:
				StartCoroutine(coroutine_data_download(gameLibWork));
				break;
			case 4:
				StartCoroutine(coroutine_data_chk(gameLibWork));
				break;
		}
		// Cleared whatever its value: one request starts one coroutine, and values other than 1 to
		// 4 are dropped.
		coroutine_make_flg = 0;
	}

	// deleteGameObjectRec / deleteTexRec の遅延解放
	void obj_del_exec()
	{
		int i;
		for(i = 0; i < cobj_data_del_flg.Length; i++)
		{
			if(cobj_data_del_flg[i])
			{
				cobj_data_del_flg[i] = false;
				if(GSYS.cobj_data_obj[i] != null)
				{
					Object.Destroy(GSYS.cobj_data_obj[i]);
					GSYS.cobj_data_obj[i] = null;
				}
			}
		}
		for(i = 0; i < cobj_tex_del_flg.Length; i++)
		{
			if(cobj_tex_del_flg[i])
			{
				cobj_tex_del_flg[i] = false;
				deleteTexture(i);
			}
		}
		if(GSYS.res_unload_req_flg != 0)
		{
			GSYS.res_unload_req_flg = 0;
			Resources.UnloadUnusedAssets();
		}
	}
}
