/*
 * Fades the colors of every material on this object's child renderers toward table colors over
 * timed steps. Start allocates storage for the original colors per entry, renderer and material.
 * Update interpolates each active entry from the colors recorded on its first active frame toward
 * its target. It writes _TintColor when the material has it and _Color otherwise.
 */
using System;
using UnityEngine;

//--------------------------------------------------------------------------------------------------
//		色変え用構造体
//--------------------------------------------------------------------------------------------------
[System.Serializable]
public class ColSet
{
	public int		r;					// R
	public int		g;					// G
	public int		b;					// B
	public int		a;					// A
	public float	time;				// 時間
	public float	wait;				// 開始待ち
};

//--------------------------------------------------------------------------------------------------
//	色変え
//--------------------------------------------------------------------------------------------------
[System.Serializable]
public class col_set : MonoBehaviour {
	
	public ColSet[]		c_set;

	private Renderer[]	ren;				// レンダラー
	private bool[]		fset_flg;			// フラグ初期設定フラグ
	private bool[]		end_flg;			// 処理終了フラグ
	/// <summary>
	/// Indexed as [entry][renderer][material]. Each entry keeps its own start colors.
	/// </summary>
	private Color[][][]	kp_col;				// 元の色
	
	private float		act_time;			// 経過時間
	private int			tbl_len;			// テーブル長
	private int			r_len;				// レンダラー保持数
	
	//--------------------------------------------------
	void Start()
	{
		act_time = 0.0f;
		
		ren = transform.gameObject.GetComponentsInChildren<Renderer>();

		r_len   = ren.Length;
		tbl_len = c_set.Length;
		
		kp_col = new Color[tbl_len][][];
		for ( int i=0; i<tbl_len; i++ ){
			kp_col[i] = new Color[r_len][];
			for ( int j=0; j<r_len; j++ ){
				// Sized from the renderers and material counts found in Start. Renderers added
				// later are not covered.
				kp_col[i][j] = new Color[ren[j].materials.Length];
			}
		}
		
		fset_flg = new bool[tbl_len];
		end_flg  = new bool[tbl_len];
	}
	
	//--------------------------------------------------
	void Update()
	{
		int		i, j, mn;
		float	d;
		bool	fl;
		string	prop;
		
		Color	zt = new Color( 0.0f, 0.0f, 0.0f, 0.0f );
		
		for ( i=0; i<tbl_len; i++ ){
			if ( c_set[i].wait <= act_time && end_flg[i] == false ){
				// 移動量計算
				d = (act_time - c_set[i].wait) / c_set[i].time;
				if ( d >= 1.0f ){
					d = 1.0f;
					end_flg[i] = true;
				}
				
				// 色設定
				for ( j=0; j<r_len; j++ ){
					int num = ren[j].materials.Length;
					for ( mn=0; mn<num; mn++ ){
						fl = true;
						prop = "_TintColor";
						// シェーダあんのか
						if ( ren[j].materials[mn].HasProperty("_TintColor") ){
							zt = ren[j].materials[mn].GetColor( "_TintColor" );
						}
						else if ( ren[j].materials[mn].HasProperty("_Color") ){
							zt = ren[j].materials[mn].GetColor( "_Color" );
							prop = "_Color";
						}
						else{
							fl = false;
						}
						
						// 値が入手できた
						if ( fl == true )
						{
							// Start colors are stored only on the entry's first active frame.
							// Later frames therefore interpolate from a fixed origin, not from the
							// color just written.
							if ( fset_flg[i] == false ){
								kp_col[i][j][mn] = zt;
							}
							// Table channels are 0–255 and are divided by 255, so r 128 becomes
							// about 0.502. Materials with neither property are left unchanged.
							ren[j].materials[mn].SetColor( prop, Color.Lerp( kp_col[i][j][mn], new Color( c_set[i].r/255.0f, c_set[i].g/255.0f, c_set[i].b/255.0f, c_set[i].a/255.0f ), d ) );
						}
					}
				}
				
				// Set only after every renderer and material is processed, so all start colors of
				// an entry come from the same frame.
				fset_flg[i] = true;
			}
		}

		// ここで経過時間を増やす
		act_time += Time.deltaTime;
	}
}
