// Stand-in for the Unity engine, written for this project: cameras (real projection maths), renderers, meshes, materials, lights, sound sources and the device (plain: values are stored, nothing is drawn or played).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace UnityEngine {

public enum CameraClearFlags { SolidColor = 2, Depth = 3 }
public enum LightShadows { None = 0 }
public enum FullScreenMovieControlMode { CancelOnInput = 2 }
public enum FullScreenMovieScalingMode { AspectFill = 2, Fill = 3 }

// Looks along its transform's z axis (or uses worldToCameraMatrix once that is set). Viewport
// coordinates run 0..1 over the camera's rect; z is the distance in front of the camera.
public sealed class Camera : Behaviour {
	internal float fov = 60f, near_ = 0.3f, far_ = 1000f, ortho_size = 5f, depth_;
	internal bool ortho;
	internal int culling_mask = -1;
	internal Color background;
	internal Rect rect_ = new Rect(0f, 0f, 1f, 1f);
	internal CameraClearFlags clear_flags;
	internal bool custom_view;
	internal Matrix4x4 view;

	public float fieldOfView { set { fov = value; } }
	[Obsolete("use Camera.nearClipPlane instead.")] public float near { set { near_ = value; } }
	[Obsolete("use Camera.farClipPlane instead.")] public float far { set { far_ = value; } }
	public float orthographicSize { set { ortho_size = value; } }
	public bool orthographic { set { ortho = value; } }
	public float depth { set { depth_ = value; } }
	public int cullingMask { set { culling_mask = value; } }
	public Color backgroundColor { set { background = value; } }
	public Rect rect { set { rect_ = value; } }
	public CameraClearFlags clearFlags { set { clear_flags = value; } }
	public Matrix4x4 worldToCameraMatrix { set { view = value; custom_view = true; } }

	// the screen (StandIn.screen_width x screen_height) times the rect, clipped to the screen
	public float pixelWidth => span(rect_.x, rect_.width) * StandIn.screen_width;
	public float pixelHeight => span(rect_.y, rect_.height) * StandIn.screen_height;

	static float span(float start, float size) => Mathf.clamp01(start + size) - Mathf.clamp01(start);

	float aspect { get { float h = pixelHeight; return h > 0f ? pixelWidth / h : 1f; } }

	// half size of the view at distance d
	void half_extent(float d, out float hw, out float hh)
	{
		hh = ortho ? ortho_size : d * (float)Math.Tan(fov * Math.PI / 360.0);
		hw = hh * aspect;
	}

	// world -> camera space with +z forward
	Vector3 to_camera(Vector3 p)
	{
		if (custom_view) {
			Vector3 c = view.multiply_point(p);
			return new Vector3(c.x, c.y, -c.z);
		}
		Transform t = transform;
		return Quaternion.rotate(Quaternion.inverse(t.rotation), Vector3.sub(p, t.position));
	}

	Vector3 to_world(Vector3 l)
	{
		if (custom_view) return Matrix4x4.inverse(view).multiply_point(new Vector3(l.x, l.y, -l.z));
		Transform t = transform;
		return Vector3.add(t.position, Quaternion.rotate(t.rotation, l));
	}

	public Vector3 WorldToViewportPoint(Vector3 position)
	{
		Vector3 l = to_camera(position);
		float hw, hh;
		half_extent(l.z, out hw, out hh);
		float nx = hw != 0f ? l.x / hw : 0f, ny = hh != 0f ? l.y / hh : 0f;
		return new Vector3((nx + 1f) * 0.5f, (ny + 1f) * 0.5f, l.z);
	}

	public Vector3 ViewportToWorldPoint(Vector3 position)
	{
		float hw, hh;
		half_extent(position.z, out hw, out hh);
		return to_world(new Vector3((position.x * 2f - 1f) * hw, (position.y * 2f - 1f) * hh, position.z));
	}

	// from the near plane through the viewport point (z is ignored)
	public Ray ViewportPointToRay(Vector3 position)
	{
		Vector3 o = ViewportToWorldPoint(new Vector3(position.x, position.y, near_));
		if (ortho) return new Ray(o, Vector3.sub(to_world(new Vector3(0f, 0f, 1f)), to_world(new Vector3(0f, 0f, 0f))));
		return new Ray(o, Vector3.sub(o, to_world(new Vector3(0f, 0f, 0f))));
	}
}

public class Renderer : Component {
	internal bool cast_shadows = true, receive_shadows = true;
	internal Material[] mats = new Material[0];

	public bool castShadows { set { cast_shadows = value; } }
	public bool receiveShadows { set { receive_shadows = value; } }

	// the same Material instances on every get (a new array each time, as in Unity)
	public Material[] materials {
		get { return (Material[])mats.Clone(); }
		set { mats = value == null ? new Material[0] : (Material[])value.Clone(); }
	}

	// world box around a unit cube at the object (its position, rotation and scale)
	public Bounds bounds {
		get {
			Matrix4x4 m = transform.local_to_world;
			Vector3 size = new Vector3(
				Math.Abs(m.m00) + Math.Abs(m.m01) + Math.Abs(m.m02),
				Math.Abs(m.m10) + Math.Abs(m.m11) + Math.Abs(m.m12),
				Math.Abs(m.m20) + Math.Abs(m.m21) + Math.Abs(m.m22));
			return new Bounds(m.multiply_point(new Vector3(0f, 0f, 0f)), size);
		}
	}

	internal override Component clone_for(GameObject owner)
	{
		Renderer r = (Renderer)base.clone_for(owner);
		r.mats = new Material[mats.Length];
		for (int i = 0; i < mats.Length; i++) r.mats[i] = mats[i] == null ? null : (Material)mats[i].clone_asset();
		return r;
	}
}

public sealed class MeshRenderer : Renderer { }

public sealed class MeshFilter : Component {
	Mesh mesh_;

	public Mesh mesh {
		get { return mesh_ ?? (mesh_ = new Mesh()); }
		set { mesh_ = value; }
	}

	internal override Component clone_for(GameObject owner)
	{
		MeshFilter f = (MeshFilter)base.clone_for(owner);
		f.mesh_ = mesh_ == null ? null : (Mesh)mesh_.clone_asset();
		return f;
	}
}

// keeps what was set
public sealed class Mesh : Object {
	internal Vector3[] vertices_ = new Vector3[0];
	internal Vector2[] uv_ = new Vector2[0];
	internal Color[] colors_ = new Color[0];
	internal List<int[]> triangles = new List<int[]> { new int[0] };

	public Mesh() { }

	public void Clear()
	{
		vertices_ = new Vector3[0];
		uv_ = new Vector2[0];
		colors_ = new Color[0];
		for (int i = 0; i < triangles.Count; i++) triangles[i] = new int[0];
	}

	public Vector3[] vertices { set { vertices_ = value ?? new Vector3[0]; } }
	public Vector2[] uv { set { uv_ = value ?? new Vector2[0]; } }
	public Color[] colors { set { colors_ = value ?? new Color[0]; } }

	public int subMeshCount {
		set {
			while (triangles.Count < value) triangles.Add(new int[0]);
			if (value >= 1 && triangles.Count > value) triangles.RemoveRange(value, triangles.Count - value);
		}
	}

	public void SetTriangles(int[] triangles, int submesh)
	{
		if (submesh < 0 || submesh >= this.triangles.Count) throw new ArgumentException("Failed setting triangles. Submesh index is out of bounds.");
		this.triangles[submesh] = triangles ?? new int[0];
	}

	internal override Object clone_asset()
	{
		Mesh m = (Mesh)MemberwiseClone();
		m.triangles = new List<int[]>(triangles);
		return m;
	}
}

// Built from ShaderLab source; the property names (and Color defaults) of its Properties block
// answer HasProperty/GetColor. color is "_Color", mainTexture is "_MainTex".
public class Material : Object {
	static readonly Regex property = new Regex(@"(\w+)\s*\(\s*""[^""]*""\s*,\s*(\w+)\s*(?:\([^)]*\))?\s*\)(?:\s*=\s*\(([^)]*)\))?");
	internal readonly string shader;
	internal HashSet<string> declared = new HashSet<string>();
	internal Dictionary<string, object> values = new Dictionary<string, object>();
	internal int render_queue = 2000;

	public Material(string contents)
	{
		shader = contents ?? "";
		foreach (Match m in property.Matches(shader)) {
			declared.Add(m.Groups[1].Value);
			if (m.Groups[2].Value == "Color" && m.Groups[3].Success) {
				string[] p = m.Groups[3].Value.Split(',');
				float[] f = new float[4];
				for (int i = 0; i < 4 && i < p.Length; i++) float.TryParse(p[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out f[i]);
				values[m.Groups[1].Value] = new Color(f[0], f[1], f[2], f[3]);
			}
		}
	}

	public Color color { set { values["_Color"] = value; } }

	public Texture mainTexture {
		get { return values.TryGetValue("_MainTex", out object o) ? o as Texture : null; }
		set { values["_MainTex"] = value; }
	}

	public int renderQueue { set { render_queue = value; } }

	public void SetColor(string propertyName, Color color) { values[propertyName] = color; }

	public Color GetColor(string propertyName) => values.TryGetValue(propertyName, out object o) && o is Color c ? c : new Color(0f, 0f, 0f, 0f);

	public bool HasProperty(string propertyName) => declared.Contains(propertyName);

	internal override Object clone_asset()
	{
		Material m = (Material)MemberwiseClone();
		m.values = new Dictionary<string, object>(values);
		return m;
	}
}

public sealed class Light : Behaviour {
	internal LightShadows shadows_;

	public LightShadows shadows { set { shadows_ = value; } }
}

// Clear draws nothing; the calls are counted for the host (StandIn.gl_clears)
public sealed class GL {
	internal static int clears;
	internal static Color clear_color;

	public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth)
	{
		clears++;
		if (clearColor) clear_color = backgroundColor;
	}
}

// Vibrate does nothing; a movie request is recorded for the host (StandIn.movie_requests) and
// counts as played
public sealed class Handheld {
	internal static readonly List<string> movies = new List<string>();

	public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
	{
		movies.Add(path);
		return true;
	}

	public static void Vibrate() { }
}

// no sound output: isPlaying is true from Play until Stop, or until the clip's length has passed
// on the game clock when not looping
public sealed class AudioSource : Behaviour {
	float volume_ = 1f, started;
	bool playing;

	public AudioClip clip { get; set; }
	public bool loop { get; set; }

	public float volume {
		get { return volume_; }
		set { volume_ = Mathf.clamp01(value); }
	}

	public void Play()
	{
		playing = clip != null;
		started = Time.time;
	}

	public void Stop() { playing = false; }

	public bool isPlaying => playing && clip != null && (loop || Time.time - started < clip.length);
}

}
