using UnityEngine;

// Effect spawner on the object "Particle2": makes the prefab "efe/efNNN" and flies it from tag to tag2.
public class ParticleScript2 : MonoBehaviour {
	public void make_particle2(string prefab, float x, float y, float z, float sx, float sy, float sz, float rot_y, float z_vec,
		Vector3 tag, Vector3 tag2, float vol, string name, int mode, bool mo_flg) {
		throw new System.NotImplementedException();
	}
}
