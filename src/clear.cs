/*
 * Clears the color and depth buffers to opaque black just before the camera this is attached to
 * renders, every frame. The other callbacks are empty.
 */
using UnityEngine;

//--------------------------------------------------------------------------------------------------
//		不要描画クリアクラス
//--------------------------------------------------------------------------------------------------
public class clear : MonoBehaviour {
	
	//--------------------------------------------------
	void Start()
	{
	}
	
	//--------------------------------------------------
	void OnPreRender()
	{
		Color c = new Color( 0.0f, 0.0f, 0.0f, 1.0f );
		
		// Depth is cleared to 1.0, the far end of the depth range.
		GL.Clear( true, true, c, 1.0f );		
	}

	//--------------------------------------------------
	void Update()
	{
	}

	//--------------------------------------------------
	void OnApplicationQuit()
	{
	}

	//--------------------------------------------------
	void OnApplicationPause( bool pause )
	{
	}
}
