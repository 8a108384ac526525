/*
 * Places this object at the first child of the active player whose name equals parts_name. It then
 * passes the resulting position to an attached Move component as its trigger.
 */
using System;
using UnityEngine;

//--------------------------------------------------------------------------------------------------
//		部位の座標をPositionで指定するやつ
//--------------------------------------------------------------------------------------------------
[System.Serializable]
public class parts_pos_mov : MonoBehaviour {
	
	public string		parts_name;		// 部位の名前
	
	private Move		ms;
	
	//--------------------------------------------------
	void Start()
	{
		// 対象部位の座標を獲得
		if ( Glb.Wk.game_system.now_act_ply_obj != null ){
			Transform[] trans = Glb.Wk.game_system.now_act_ply_obj.GetComponentsInChildren<Transform>();
			
			int			max = trans.Length;
			for ( int i=0; i<max; i++ ){
				if ( string.Compare( trans[i].gameObject.name, parts_name ) == 0 ){
					transform.position = trans[i].gameObject.transform.position;
					break;
				}
			}
		}
		
		// Move.jsがあったら座標を格納
		ms = (Move)this.gameObject.GetComponent( "Move" );
		// If there is no active player or no part matches, the object's unchanged position is
		// still passed on.
		if ( ms != null ){
			ms.trigger = transform.position;
		}
	}
}
