using UnityEngine;

// Effect spawner on the object "Particle2": makes the prefab "efe/efNNN" at (x, y, z), scaled and
// turned, for an effect that goes from tag (the actor) to tag2 (its target). z_vec and mode (the
// fighter, 1-based) are read by none of the effect scripts here.
public class ParticleScript2 : MonoBehaviour {
	public void make_particle2(string prefab, float x, float y, float z, float sx, float sy, float sz, float rot_y, float z_vec,
		Vector3 tag, Vector3 tag2, float vol, string name, int mode, bool mo_flg) {
		gameSystem gs = Glb.Wk.game_system;
		GameObject obj = (GameObject)Instantiate(Resources.Load(prefab));
		obj.transform.position = new Vector3(x, y, z);
		obj.transform.rotation = Quaternion.Euler(new Vector3(0f, rot_y, 0f));
		obj.transform.localScale = new Vector3(sx, sy, sz);
		// An unnamed effect keeps the prefab's clone name; a named one is found by GameObject.Find.
		if (name != string.Empty) {
			obj.name = name;
		}
		// Camera steps are laid out from the actor ("act") or the target ("tag"), on the battle camera.
		foreach (cam_set c in obj.GetComponentsInChildren<cam_set>()) {
			c.now_cam_obj = gs.gcam;
			c.act_ver = tag;
			c.tag_ver = tag2;
		}
		// mo_flg is false for the later targets of a staggered hit (btl_req_wait_time): their
		// copies of the effect leave the actor's motions to the first one.
		if (!mo_flg) {
			foreach (motion m in obj.GetComponentsInChildren<motion>()) {
				m.enabled = false;
			}
		}
		// The effect's sounds play at the sound-effect volume.
		foreach (AudioSource a in obj.GetComponentsInChildren<AudioSource>()) {
			a.volume = vol;
		}
	}
}
