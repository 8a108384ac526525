using UnityEngine;

// Script on the effect prefabs; parts_pos_mov hands it the part's position.
public class Move : MonoBehaviour {
	public Vector3 trigger;
}
