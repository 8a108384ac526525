using System;
using UnityEngine;
using Xunit;

// J25 battle effects: ParticleScript2 makes the prefab "efe/efNNN"; the scripts a prefab carries
// (cam_set, chr_mov, chr_rot, col_set, motion, parts_pos_mov) run under the frame loop.
public class EffectTests
{
	[Fact]
	public void a_battle_effect_is_spawned_named_found_and_ends_with_the_battle()
	{
		using (Run run = BattleTests.battle(0))
		{
			gameSystem.GameLib app = run.app;
			BattleTests.until(run, () => app.btl_pha == 1, 1000);
			// each fighter's marker (effect 177), found by its name and hidden
			GameObject mark = app.btl_efe_obj_id_tag[1];
			Assert.True(mark != null);
			Assert.Equal("efe_tag1", mark.name);
			// the acting fighter as the scripts read it
			Assert.Same(gameSystem.GSYS.cobj_data_obj[0], run.host.game.now_act_ply_obj);
			// ATTACK: the hit spark (effect 1) on the enemy
			BattleTests.tap(run, 12);
			BattleTests.tap(run, 12);
			BattleTests.until(run, () => GameObject.Find("ef001(Clone)") != null);
			BattleTests.until(run, () => app.btl_pha == 1, 2000);
			BattleTests.tap(run, 16);
			BattleTests.until(run, () => app.gamPha == 71);
			// the battle's end destroys the markers
			Assert.True(mark == null);
			Assert.Null(app.btl_efe_obj_id_tag[1]);
		}
	}

	// ---- rules

	// the blank prefab efe/efNNN with the script a prefab would carry
	static T prefab<T>(int no) where T : Component
	{
		return ((GameObject)Resources.Load(string.Format("efe/ef{0:D3}", no))).AddComponent<T>();
	}

	// effect no made by the game's spawner at pos, its steps delayed by wait seconds
	static GameObject spawn(Run run, int no, Vector3 pos, float wait = 0f, bool mo_flg = true, float rot_y = 0f, float size = 1f, Vector3 tag = default, Vector3 tag2 = default)
	{
		string name = "efe_test" + no;
		Run.call(run.host.game, "efe_particle_set_sub", no, pos.x, pos.y, pos.z, rot_y, 1f, size, wait, tag, tag2, name, 0, mo_flg);
		return GameObject.Find(name);
	}

	// a fighter's model at pos, given to the effect scripts as the acting one
	static GameObject actor(Run run, Vector3 pos)
	{
		GameObject m = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("cha/cha00"));
		m.transform.position = pos;
		run.host.game.now_act_ply_obj = m;
		run.host.game.now_act_ply_pos = pos;
		run.host.game.now_ply_motion_name = "wait00";
		return m;
	}

	static void near(Vector3 want, Vector3 got)
	{
		Assert.True(Math.Abs(want.x - got.x) < 0.01f && Math.Abs(want.y - got.y) < 0.01f && Math.Abs(want.z - got.z) < 0.01f, "want " + want.x + "," + want.y + "," + want.z + " got " + got.x + "," + got.y + "," + got.z);
	}

	static float yaw(GameObject o) => o.transform.rotation.eulerAngles.y;

	[Fact]
	public void the_spawner_places_and_turns_the_effect_and_hands_it_the_camera_the_targets_and_the_volume()
	{
		using (Run run = Run.at_title())
		{
			cam_set c = prefab<cam_set>(5);
			AudioSource snd = c.gameObject.AddComponent<AudioSource>();
			run.app.sys_save[gameSystem.KEY_DIR_14] = 40;
			GameObject e = spawn(run, 5, new Vector3(1f, 2f, 3f), rot_y: 180f, tag: new Vector3(0f, 0f, 7f), tag2: new Vector3(3f, 0f, -4f));
			near(new Vector3(1f, 2f, 3f), e.transform.position);
			Assert.InRange(yaw(e), 179.9f, 180.1f);
			cam_set ec = e.GetComponent<cam_set>();
			Assert.Same(run.host.game.gcam, ec.now_cam_obj);
			near(new Vector3(0f, 0f, 7f), ec.act_ver);
			near(new Vector3(3f, 0f, -4f), ec.tag_ver);
			Assert.Equal(0.4f, e.GetComponent<AudioSource>().volume, 3);
			// an unnamed effect keeps the prefab's name
			Run.call(run.host.game, "efe_particle_set_sub", 5, 0f, 0f, 0f, 0f, 1f, 1f, 0f, default(Vector3), default(Vector3), "", 0, true);
			Assert.True(GameObject.Find("ef005(Clone)") != null);
		}
	}

	[Fact]
	public void chr_mov_moves_the_acting_character_along_its_table_after_the_delay()
	{
		using (Run run = Run.at_title())
		{
			GameObject a = actor(run, new Vector3(0f, 0f, 7f));
			// out to z 3 in half a second, then straight back at 1 s; the effect waits 0.3 s
			prefab<chr_mov>(6).mv_dat = new[] {
				new MoveData { x = 0f, y = 0f, z = 3f, wait = 0f, time = 0.5f },
				new MoveData { x = 0f, y = 0f, z = 7f, wait = 1f, time = 0f },
			};
			spawn(run, 6, new Vector3(0f, 0f, 0f), wait: 0.3f);
			run.frames(9);
			near(new Vector3(0f, 0f, 7f), a.transform.position);
			run.frames(8);
			Assert.InRange(a.transform.position.z, 4f, 6.5f);
			run.frames(13);
			near(new Vector3(0f, 0f, 3f), a.transform.position);
			run.frames(15);
			near(new Vector3(0f, 0f, 7f), a.transform.position);
			Assert.Empty(StandIn.exceptions);
		}
	}

	[Fact]
	public void chr_mov_mode_1_moves_relative_to_where_the_character_stood()
	{
		using (Run run = Run.at_title())
		{
			GameObject a = actor(run, new Vector3(1f, 0f, 7f));
			// 2 forward in half a second, back to the start at 1 s
			prefab<chr_mov>(6).mv_dat = new[] {
				new MoveData { mode = 1, x = 0f, y = 0f, z = -2f, wait = 0f, time = 0.5f },
				new MoveData { mode = 1, x = 0f, y = 0f, z = 0f, wait = 1f, time = 0f },
			};
			spawn(run, 6, new Vector3(0f, 0f, 0f));
			run.frames(20);
			near(new Vector3(1f, 0f, 5f), a.transform.position);
			run.frames(15);
			near(new Vector3(1f, 0f, 7f), a.transform.position);
		}
	}

	[Fact]
	public void chr_rot_turns_the_acting_character_by_its_angle_over_its_time()
	{
		using (Run run = Run.at_title())
		{
			GameObject a = actor(run, new Vector3(0f, 0f, 7f));
			a.transform.rotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
			// 90 degrees about y in one second
			prefab<chr_rot>(7).r_dat = new[] { new RotData { y = 1f, angle = 90f, time = 1f, wait = 0f } };
			spawn(run, 7, new Vector3(0f, 0f, 0f));
			run.frames(16);
			Assert.InRange(yaw(a), 180f + 40f, 180f + 50f);
			run.frames(30);
			Assert.InRange(yaw(a), 269.9f, 270.1f);
			run.frames(10);
			Assert.InRange(yaw(a), 269.9f, 270.1f);
			Assert.Empty(StandIn.exceptions);
		}
	}

	[Fact]
	public void cam_set_moves_the_battle_camera_to_its_steps_and_back_to_the_default()
	{
		using (Run run = Run.at_title())
		{
			gameSystem g = run.host.game;
			g.def_cam_pos = new Vector3(0f, 5f, 15f);
			g.def_cam_rot = Quaternion.Euler(new Vector3(10f, 180f, 0f));
			g._cam = g.def_cam_pos;
			g._rot = g.def_cam_rot;
			g.field_of_view = 20f;
			// behind the actor looking at the target, then back to the default
			prefab<cam_set>(8).c_dat = new[] {
				new CamData { PosMode = "act", camPosX = 0f, camPosY = 2f, camPosZ = 3f, LookMode = "tag", LookPosX = 0f, LookPosY = 1f, LookPosZ = 0f, camFov = 30f, moveTime = 0.5f, wait = 0f },
				new CamData { PosMode = "end", LookMode = "end", moveTime = 0.5f, wait = 1f },
			};
			spawn(run, 8, new Vector3(0f, 0f, 0f), tag: new Vector3(1f, 0f, 7f), tag2: new Vector3(1f, 0f, -2f));
			run.frames(10);
			Assert.True(g._cam.z > 9.5f && g._cam.z < 15f, "moving: " + g._cam.z);
			run.frames(10);
			near(new Vector3(1f, 2f, 10f), g._cam);
			Assert.Equal(30f, g.field_of_view, 3);
			// looking down the z axis at the target: yaw 180
			Assert.InRange(g._rot.eulerAngles.y, 179.9f, 180.1f);
			run.frames(30);
			near(g.def_cam_pos, g._cam);
			Assert.Equal(20f, g.field_of_view, 3);
			Assert.InRange(Math.Abs(g._rot.eulerAngles.x - 10f), 0f, 0.1f);
			Assert.Empty(StandIn.exceptions);
		}
	}

	[Fact]
	public void col_set_fades_the_colours_of_its_renderers_and_back()
	{
		using (Run run = Run.at_title())
		{
			// one material tinted by _TintColor (particles), one by _Color
			col_set c = prefab<col_set>(9);
			MeshRenderer r = c.gameObject.AddComponent<MeshRenderer>();
			r.materials = new[] {
				new Material("Shader \"p\" { Properties { _TintColor (\"Tint\", Color) = (1,1,1,1) _Color (\"Main\", Color) = (0,0,1,1) } }"),
				new Material("Shader \"m\" { Properties { _Color (\"Main\", Color) = (1,1,1,1) } }"),
			};
			// to transparent red in a second, then back to white at 1.5 s
			c.c_set = new[] {
				new ColSet { r = 255, g = 0, b = 0, a = 0, time = 1f, wait = 0f },
				new ColSet { r = 255, g = 255, b = 255, a = 255, time = 0.5f, wait = 1.5f },
			};
			GameObject e = spawn(run, 9, new Vector3(0f, 0f, 0f));
			Material[] m = e.GetComponent<MeshRenderer>().materials;
			run.frames(16);
			Assert.InRange(m[0].GetColor("_TintColor").g, 0.4f, 0.6f);
			Assert.Equal(1f, m[0].GetColor("_Color").b);
			Assert.InRange(m[1].GetColor("_Color").a, 0.4f, 0.6f);
			run.frames(20);
			Assert.Equal(0f, m[0].GetColor("_TintColor").g);
			Assert.Equal(0f, m[1].GetColor("_Color").a);
			run.frames(30);
			Assert.Equal(1f, m[1].GetColor("_Color").g);
			Assert.Equal(1f, m[1].GetColor("_Color").a);
			// the prefab's own materials are not touched
			Assert.Equal(1f, r.materials[1].GetColor("_Color").a);
			Assert.Empty(StandIn.exceptions);
		}
	}

	[Fact]
	public void motion_plays_the_acting_characters_motion_and_returns_to_its_own()
	{
		using (Run run = Run.at_title())
		{
			GameObject a = actor(run, new Vector3(0f, 0f, 7f));
			a.animation.Play("wait00");
			// the attack at once, then back to the wait motion at 0.5 s, blended over 0.2 s
			prefab<motion>(10).mo_dat = new[] {
				new MotionData { mo_name = "act00", fade_time = 0f, wait = 0f },
				new MotionData { mo_name = "end", fade_time = 0.2f, wait = 0.5f },
			};
			spawn(run, 10, new Vector3(0f, 0f, 0f));
			run.frames(2);
			Assert.True(a.animation.IsPlaying("act00"));
			Assert.False(a.animation.IsPlaying("wait00"));
			Assert.Equal("act00", run.host.game.del_motion_name);
			run.frames(22);
			Assert.True(a.animation.IsPlaying("wait00"));
			Assert.False(a.animation.IsPlaying("act00"));
			// a later target's copy of the effect (mo_flg false) leaves the motions alone
			spawn(run, 10, new Vector3(0f, 0f, 0f), mo_flg: false);
			run.frames(2);
			Assert.False(a.animation.IsPlaying("act00"));
			Assert.Empty(StandIn.exceptions);
		}
	}

	[Theory]
	[InlineData(0f)]
	[InlineData(0.2f)]
	public void motion_with_a_negative_speed_plays_back_from_the_end(float fade)
	{
		using (Run run = Run.at_title())
		{
			GameObject a = actor(run, new Vector3(0f, 0f, 7f));
			a.animation.Play("wait00");
			prefab<motion>(10).mo_dat = new[] { new MotionData { mo_name = "act00", fade_time = fade, wait = 0f, ply_spd = -1f } };
			spawn(run, 10, new Vector3(0f, 0f, 0f));
			run.frames(4);
			Assert.True(a.animation.IsPlaying("act00"));
			Assert.InRange(a.animation["act00"].time, 0.8f, 0.99f);
		}
	}

	[Fact]
	public void motion_keeps_the_motion_it_faded_in_once_the_fade_ends()
	{
		using (Run run = Run.at_title())
		{
			GameObject a = actor(run, new Vector3(0f, 0f, 7f));
			a.animation.Play("wait00");
			prefab<motion>(10).mo_dat = new[] { new MotionData { mo_name = "act00", fade_time = 0.2f, wait = 0f } };
			spawn(run, 10, new Vector3(0f, 0f, 0f));
			run.frames(12);
			Assert.True(a.animation.IsPlaying("act00"));
			Assert.False(a.animation.IsPlaying("wait00"));
			Assert.Equal("act00", run.host.game.del_motion_name);
		}
	}

	[Fact]
	public void parts_pos_mov_puts_the_effect_on_the_named_part_and_gives_move_its_place()
	{
		using (Run run = Run.at_title())
		{
			GameObject a = actor(run, new Vector3(0f, 0f, 7f));
			Transform body = Array.Find(a.GetComponentsInChildren<Transform>(), t => t.gameObject.name == "body");
			body.position = new Vector3(0.5f, 1.2f, 7f);
			parts_pos_mov p = prefab<parts_pos_mov>(11);
			p.parts_name = "body";
			p.gameObject.AddComponent<Move>();
			GameObject e = spawn(run, 11, new Vector3(0f, 0f, 0f));
			run.frames(1);
			near(new Vector3(0.5f, 1.2f, 7f), e.transform.position);
			near(new Vector3(0.5f, 1.2f, 7f), e.GetComponent<Move>().trigger);
			// no part of that name: it stays where it was made
			p.parts_name = "tail";
			UnityEngine.Object.Destroy(e);
			e = spawn(run, 11, new Vector3(2f, 0f, 1f));
			run.frames(1);
			near(new Vector3(2f, 0f, 1f), e.transform.position);
			near(new Vector3(2f, 0f, 1f), e.GetComponent<Move>().trigger);
			Assert.Empty(StandIn.exceptions);
		}
	}

	[Fact]
	public void clear_clears_to_opaque_black_before_the_camera_draws()
	{
		using (Run run = Run.at_title())
		{
			int n = StandIn.gl_clears;
			run.frames(3);
			Assert.Equal(n + 3, StandIn.gl_clears);
			Color c = StandIn.gl_clear_color;
			Assert.True(c.r == 0f && c.g == 0f && c.b == 0f && c.a == 1f);
		}
	}
}
