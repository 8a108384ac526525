// Stand-in for the Unity engine, written for this project: StandIn, the host's handle (not a Unity class).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {

// StandIn is what the host (example/, tests) uses to play the engine's part: settings, one call
// per frame, pause/quit messages, input for the coming frame, and what the game asked of the
// device. Nothing in the game calls it.
//
// frame(delta) runs one frame in Unity's order: Time advances by delta; Awake for behaviours not
// yet woken; Start once (enabled behaviours); Update (active objects, enabled behaviours,
// creation order); coroutines resume (null, a number or any other value waits one frame, a WWW
// waits until isDone, an IEnumerator runs as a sub-coroutine, a Coroutine waits until it ends);
// Animation states advance; OnPreRender on behaviours of enabled cameras (by depth). The input
// given since the last frame is then cleared, but held keys stay held until key_release.
// Exceptions thrown by the game's messages or coroutines are caught as Unity does, written to
// stderr and kept in exceptions.
public static class StandIn {
	// ---- settings
	static string resources_root_;
	// folder Resources.Load reads; default: the nearest "Resources" folder above the current
	// directory, else above AppContext.BaseDirectory
	public static string resources_root {
		get { return resources_root_ ?? (resources_root_ = find_resources()); }
		set { resources_root_ = value; Resources.cache.Clear(); }
	}
	public static int screen_width { get; set; } = 960;
	public static int screen_height { get; set; } = 640;

	// ---- frame
	public static void frame(float delta)
	{
		frame_count++;
		Time.delta_ = delta;
		Time.time_ += delta;
		Time.real_ += delta;
		objects.RemoveAll(g => g.destroyed);
		behaviours.RemoveAll(b => b.destroyed);
		MonoBehaviour[] list = behaviours.ToArray();
		foreach (MonoBehaviour b in list) if (live(b) && !b.awoken) awake(b);
		foreach (MonoBehaviour b in list) {
			if (live(b) && b.enabled_ && b.awoken && !b.started) {
				b.started = true;
				send(b, "Start");
			}
		}
		foreach (MonoBehaviour b in list) if (live(b) && b.enabled_ && b.started) send(b, "Update");
		step_coroutines();
		animations.RemoveAll(a => a.destroyed);
		foreach (Animation a in animations.ToArray()) if (!a.destroyed && !a.go.asset && a.enabled_ && a.go.active_in_hierarchy) a.step(delta);
		cameras.RemoveAll(c => c.destroyed);
		List<Camera> cams = cameras.FindAll(c => c.enabled_ && !c.go.asset && c.go.active_in_hierarchy);
		cams.Sort((p, q) => p.depth_ != q.depth_ ? p.depth_.CompareTo(q.depth_) : cameras.IndexOf(p).CompareTo(cameras.IndexOf(q)));
		foreach (Camera c in cams) {
			foreach (Component k in c.go.components.ToArray()) {
				if (k is MonoBehaviour b && live(b) && b.enabled_ && b.awoken) send(b, "OnPreRender");
			}
		}
		Input.down.Clear();
		Input.up.Clear();
		Input.touches.Clear();
	}

	// OnApplicationPause(paused) to every woken behaviour of an active object
	public static void application_pause(bool paused)
	{
		foreach (MonoBehaviour b in behaviours.ToArray()) if (live(b) && b.awoken) send(b, "OnApplicationPause", paused);
	}

	// OnApplicationQuit to every woken behaviour of an active object
	public static void application_quit()
	{
		foreach (MonoBehaviour b in behaviours.ToArray()) if (live(b) && b.awoken) send(b, "OnApplicationQuit");
	}

	// ---- input for the next frame
	// pressed this frame; held until key_release
	public static void key_press(KeyCode key) { Input.down.Add(key); Input.held.Add(key); }
	// released this frame
	public static void key_release(KeyCode key) { Input.up.Add(key); Input.held.Remove(key); }
	// one touch for this frame, in screen pixels with y counted up from the bottom (as Unity)
	public static void touch(int finger_id, float x, float y, TouchPhase phase)
	{
		if (Input.touches.Count == 0) Input.mouse = new Vector3(x, y, 0f);
		Input.touches.Add(new Touch(finger_id, new Vector2(x, y), phase));
	}

	// ---- readbacks
	public static bool quit_requested => Application.quit;
	// a WWW request is under way (the host may pace its frames to real time meanwhile)
	public static bool loading => WWW.pending > 0;
	public static IReadOnlyList<string> opened_urls => Application.urls;
	public static IReadOnlyList<string> movie_requests => Handheld.movies;
	public static IReadOnlyList<Exception> exceptions => exceptions_;
	// GL.Clear calls so far, and the last colour cleared to
	public static int gl_clears => GL.clears;
	public static Color gl_clear_color => GL.clear_color;

	// the text on screen: the glyph quads of font atlases in the active meshes (as the last flush
	// left them), one string per line, top to bottom, words split where the gap is wider than a space
	public static List<string> drawn_text()
	{
		List<(float x, float y, float r, char c)> glyphs = new List<(float, float, float, char)>();
		foreach (GameObject g in objects) {
			if (g.destroyed || g.asset || !g.active_in_hierarchy) continue;
			MeshFilter f = g.GetComponent<MeshFilter>();
			MeshRenderer mr = g.GetComponent<MeshRenderer>();
			if (f == null || mr == null) continue;
			Mesh m = f.mesh;
			for (int k = 0; k < m.triangles.Count && k < mr.mats.Length; k++) {
				Texture2D atlas = mr.mats[k] == null ? null : mr.mats[k].mainTexture as Texture2D;
				if (atlas == null || atlas.atlas_of == null) continue;
				int[] tri = m.triangles[k];
				for (int i = 0; i + 5 < tri.Length; i += 6) {
					int v = tri[i];
					if (v + 3 >= m.vertices_.Length || v + 3 >= m.uv_.Length) continue;
					float x = float.MaxValue, y = float.MaxValue, r = float.MinValue, u = float.MaxValue, w = float.MaxValue;
					for (int j = 0; j < 4; j++) {
						x = Math.Min(x, m.vertices_[v + j].x);
						y = Math.Min(y, m.vertices_[v + j].y);
						r = Math.Max(r, m.vertices_[v + j].x);
						u = Math.Min(u, m.uv_[v + j].x);
						w = Math.Min(w, m.uv_[v + j].y);
					}
					glyphs.Add((x, y, r, atlas.atlas_of.glyph_at(new Vector2(u, w))));
				}
			}
		}
		glyphs.Sort((a, b) => a.y.CompareTo(b.y));
		List<string> lines = new List<string>();
		for (int s = 0; s < glyphs.Count;) {
			int e = s;
			while (e < glyphs.Count && glyphs[e].y - glyphs[s].y <= 8f) e++;
			var row = glyphs.GetRange(s, e - s);
			row.Sort((a, b) => a.x.CompareTo(b.x));
			System.Text.StringBuilder line = new System.Text.StringBuilder();
			int last = -1;
			for (int i = 0; i < row.Count; i++) {
				// outlined text is drawn several times a pixel or two apart: keep one copy
				if (last >= 0 && row[i].c == row[last].c && row[i].x - row[last].x <= 4f) continue;
				if (last >= 0 && row[i].x - row[last].r > 12f) line.Append(' ');
				line.Append(row[i].c);
				last = i;
			}
			lines.Add(line.ToString());
			s = e;
		}
		return lines;
	}

	// destroys every scene object and restores the start state (settings are kept)
	public static void reset()
	{
		foreach (GameObject g in objects.ToArray()) if (!g.destroyed && g.transform_.parent_ == null) g.on_destroy();
		objects.Clear(); behaviours.Clear(); cameras.Clear(); animations.Clear(); coroutines.Clear();
		exceptions_.Clear();
		frame_count = 0;
		Time.time_ = Time.delta_ = Time.real_ = 0f;
		Input.held.Clear(); Input.down.Clear(); Input.up.Clear(); Input.touches.Clear();
		Input.mouse = new Vector3(0f, 0f, 0f);
		Application.quit = false; Application.urls.Clear();
		Handheld.movies.Clear();
		GL.clears = 0;
		GL.clear_color = new Color(0f, 0f, 0f, 0f);
		Resources.cache.Clear();
	}

	// ---- bookkeeping used by the other stand-in classes
	static readonly List<GameObject> objects = new List<GameObject>();
	static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
	static readonly List<Camera> cameras = new List<Camera>();
	static readonly List<Animation> animations = new List<Animation>();
	static readonly List<Coroutine> coroutines = new List<Coroutine>();
	static readonly List<Exception> exceptions_ = new List<Exception>();
	static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
	static long frame_count;

	internal static void register(GameObject g) { objects.Add(g); }

	internal static GameObject find(string name)
	{
		foreach (GameObject g in objects) if (!g.destroyed && g.name == name && g.active_in_hierarchy) return g;
		return null;
	}

	// a new component; a behaviour is woken at once when its object is active (wake_now)
	internal static void added(Component c, bool wake_now = true)
	{
		if (c is MonoBehaviour b) {
			behaviours.Add(b);
			if (wake_now && !b.go.asset && b.go.active_in_hierarchy) awake(b);
		} else if (c is Camera cam) {
			cameras.Add(cam);
		} else if (c is Animation a) {
			animations.Add(a);
		}
	}

	// Awake for behaviours not yet woken under an object that has just become active
	internal static void wake(GameObject root)
	{
		if (root.asset || !root.active_in_hierarchy) return;
		wake_tree(root.transform_);
	}

	static void wake_tree(Transform t)
	{
		foreach (Component c in t.go.components.ToArray()) if (c is MonoBehaviour b && !b.awoken && !b.destroyed) awake(b);
		foreach (Transform ch in t.children.ToArray()) if (ch.go.active_) wake_tree(ch);
	}

	static bool live(MonoBehaviour b) => !b.destroyed && b.go != null && !b.go.asset && b.go.active_in_hierarchy;

	static void awake(MonoBehaviour b)
	{
		b.awoken = true;
		send(b, "Awake");
	}

	static void send(MonoBehaviour b, string message, params object[] args)
	{
		Type type = b.GetType();
		if (!messages.TryGetValue((type, message), out MethodInfo m)) {
			Type[] sig = args.Length == 0 ? Type.EmptyTypes : new[] { typeof(bool) };
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, sig, null);
			}
			messages[(type, message)] = m;
		}
		if (m == null) return;
		object r;
		try {
			r = m.Invoke(b, args.Length == 0 ? null : args);
		} catch (TargetInvocationException e) {
			fault(e.InnerException ?? e, type.Name + "." + message);
			return;
		}
		// a Start written as IEnumerator runs as a coroutine, as in Unity
		if (r is IEnumerator routine) b.StartCoroutine(routine);
	}

	static void fault(Exception e, string where)
	{
		exceptions_.Add(e);
		Console.Error.WriteLine("UnityEngine stand-in: exception in " + where + ": " + e);
	}

	internal static void start_coroutine(Coroutine co)
	{
		co.last_frame = frame_count;
		advance(co);
		if (!co.done) coroutines.Add(co);
	}

	static void step_coroutines()
	{
		foreach (Coroutine co in coroutines.ToArray()) {
			if (co.done || co.owner.destroyed) { co.done = true; continue; }
			if (co.last_frame == frame_count) continue;
			if (co.wait is WWW w && !w.isDone) continue;
			if (co.wait is Coroutine c && !c.done) continue;
			co.last_frame = frame_count;
			co.wait = null;
			advance(co);
		}
		coroutines.RemoveAll(co => co.done);
	}

	// runs the coroutine to its next yield
	static void advance(Coroutine co)
	{
		while (co.stack.Count > 0) {
			IEnumerator top = co.stack.Peek();
			bool more;
			try {
				more = top.MoveNext();
			} catch (Exception e) {
				fault(e, co.owner.GetType().Name + " coroutine");
				break;
			}
			if (!more) { co.stack.Pop(); continue; }
			if (top.Current is IEnumerator sub) { co.stack.Push(sub); continue; }
			co.wait = top.Current;
			return;
		}
		co.stack.Clear();
		co.done = true;
	}

	static string find_resources()
	{
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory }) {
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent) {
				string p = Path.Combine(d.FullName, "Resources");
				if (Directory.Exists(p)) return p;
			}
		}
		return Path.Combine(AppContext.BaseDirectory, "Resources");
	}
}

}
