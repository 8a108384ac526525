// Stand-in for the Unity engine, written for this project: objects, game objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

public class Object {
	string name_ = "";
	internal bool destroyed;

	public string name {
		get { return this is Component c && c.go != null ? c.go.name : name_; }
		set { if (this is Component c && c.go != null) c.go.name = value; else name_ = value; }
	}

	// Destroyed at once (Unity waits for the end of the frame); afterwards the object equals null.
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		obj.on_destroy();
	}

	// Clones a GameObject (or a component's GameObject) with its children and components; the
	// clone is a live scene object named "<name>(Clone)". Other objects are copied shallowly.
	public static Object Instantiate(Object original)
	{
		if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
		if (original is GameObject g) return GameObject.clone(g);
		if (original is Component c) {
			GameObject root = GameObject.clone(c.go);
			return root.components[c.go.components.IndexOf(c)];
		}
		Object o = original.clone_asset();
		o.name = original.name + "(Clone)";
		return o;
	}

	// a destroyed object compares equal to null, as in Unity
	public static bool operator ==(Object x, Object y)
	{
		bool xn = (object)x == null || x.destroyed;
		bool yn = (object)y == null || y.destroyed;
		if (xn || yn) return xn && yn;
		return ReferenceEquals(x, y);
	}

	public static bool operator !=(Object x, Object y) => !(x == y);

	internal virtual void on_destroy() { destroyed = true; }
	internal virtual Object clone_asset() => (Object)MemberwiseClone();
}

public class Component : Object {
	internal GameObject go;

	public Transform transform => go?.transform;
	public GameObject gameObject => go;
	public Camera camera => go?.GetComponent<Camera>();

	internal override void on_destroy()
	{
		if (this is Transform) return;	// a transform goes only with its GameObject
		destroyed = true;
		go?.components.Remove(this);
	}

	// copy for Instantiate; references are remapped afterwards
	internal virtual Component clone_for(GameObject owner)
	{
		Component c = (Component)MemberwiseClone();
		c.go = owner;
		return c;
	}
}

public class Behaviour : Component {
	internal bool enabled_ = true;

	public bool enabled { set { enabled_ = value; } }
}

// Messages (Awake, Start, Update, OnPreRender, OnApplicationPause, OnApplicationQuit) are called
// by StandIn.frame and friends, found by name on the class as Unity does.
public class MonoBehaviour : Behaviour {
	internal bool awoken, started;

	// Runs the routine at once up to its first yield; StandIn.frame resumes it after Update.
	public Coroutine StartCoroutine(IEnumerator routine)
	{
		if (routine == null) throw new ArgumentNullException(nameof(routine));
		Coroutine co = new Coroutine(this, routine);
		StandIn.start_coroutine(co);
		return co;
	}

	internal override Component clone_for(GameObject owner)
	{
		MonoBehaviour b = (MonoBehaviour)base.clone_for(owner);
		b.awoken = b.started = false;
		// serialized data (arrays and [Serializable] objects in fields) is copied, as Unity does
		for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				f.SetValue(b, copy_data(f.GetValue(b)));
			}
		}
		return b;
	}

	static object copy_data(object v)
	{
		if (v == null || v is Object || v is string) return v;
		if (v is Array a) {
			Array n = (Array)a.Clone();
			Type et = a.GetType().GetElementType();
			if (!et.IsPrimitive) for (int i = 0; i < n.Length; i++) n.SetValue(copy_data(n.GetValue(i)), i);
			return n;
		}
		Type vt = v.GetType();
		if (vt.IsClass && vt.IsDefined(typeof(SerializableAttribute), false)) {
			object n = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
			foreach (FieldInfo f in vt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
				f.SetValue(n, copy_data(f.GetValue(n)));
			}
			return n;
		}
		return v;
	}
}

// returned by StartCoroutine; yielding it waits until that coroutine ends
public sealed class Coroutine : YieldInstruction {
	internal readonly MonoBehaviour owner;
	internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
	internal object wait;
	internal long last_frame;
	internal bool done;

	internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
}

public sealed class GameObject : Object {
	internal readonly List<Component> components = new List<Component>();
	internal readonly Transform transform_;
	internal bool active_ = true;
	internal int layer_;
	internal bool asset;	// a template held by Resources: not in the scene, never updated

	public GameObject()
	{
		name = "New Game Object";
		transform_ = new Transform();
		transform_.go = this;
		components.Add(transform_);
		StandIn.register(this);
	}

	internal GameObject(string name, bool asset)
	{
		this.name = name;
		this.asset = asset;
		transform_ = new Transform();
		transform_.go = this;
		components.Add(transform_);
		if (!asset) StandIn.register(this);
	}

	public Transform transform => transform_;
	public Camera camera => GetComponent<Camera>();
	public Animation animation => GetComponent<Animation>();
	public int layer { set { layer_ = value; } }

	// Unity 4: sets this object's own active flag
	public bool active { set { activate(value); } }

	public void SetActiveRecursively(bool state)
	{
		foreach (Transform t in transform_.walk()) t.go.active_ = state;
		if (state) StandIn.wake(this);
	}

	internal void activate(bool v)
	{
		active_ = v;
		if (v) StandIn.wake(this);
	}

	internal bool active_in_hierarchy
	{
		get {
			for (Transform t = transform_; t != null; t = t.parent_) if (!t.go.active_) return false;
			return true;
		}
	}

	public T AddComponent<T>() where T : Component
	{
		T c = (T)Activator.CreateInstance(typeof(T), true);
		c.go = this;
		components.Add(c);
		StandIn.added(c);
		return c;
	}

	public Component GetComponent(Type type)
	{
		foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
		return null;
	}

	public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

	// by class name, e.g. GetComponent("Move")
	public Component GetComponent(string type)
	{
		foreach (Component c in components) {
			Type t = c.GetType();
			if (t.Name == type || t.FullName == type) return c;
		}
		return null;
	}

	// this object and its children, depth first; inactive objects are left out
	public T[] GetComponentsInChildren<T>() where T : Component
	{
		List<T> list = new List<T>();
		if (active_in_hierarchy) collect(transform_, list);
		return list.ToArray();
	}

	static void collect<T>(Transform t, List<T> list) where T : Component
	{
		foreach (Component c in t.go.components) if (c is T tc) list.Add(tc);
		foreach (Transform ch in t.children) if (ch.go.active_) collect(ch, list);
	}

	// first active scene object with this name
	public static GameObject Find(string name) => StandIn.find(name);

	internal override void on_destroy()
	{
		if (destroyed) return;
		foreach (Transform ch in transform_.children.ToArray()) ch.go.on_destroy();
		transform_.detach();
		foreach (Component c in components) c.destroyed = true;
		destroyed = true;
	}

	internal static GameObject clone(GameObject src)
	{
		Dictionary<Object, Object> map = new Dictionary<Object, Object>();
		GameObject root = clone_tree(src, null, map);
		root.name = src.name + "(Clone)";
		// references inside the copied hierarchy point at the copies
		foreach (Object o in map.Values) {
			if (!(o is MonoBehaviour)) continue;
			for (Type t = o.GetType(); t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.GetValue(o) is Object r && map.TryGetValue(r, out Object n)) f.SetValue(o, n);
				}
			}
		}
		StandIn.wake(root);
		return root;
	}

	static GameObject clone_tree(GameObject src, Transform parent, Dictionary<Object, Object> map)
	{
		GameObject g = new GameObject(src.name, false);
		g.active_ = src.active_;
		g.layer_ = src.layer_;
		map[src] = g;
		Transform t = g.transform_;
		t.local_position = src.transform_.local_position;
		t.local_rotation = src.transform_.local_rotation;
		t.local_scale = src.transform_.local_scale;
		map[src.transform_] = t;
		if (parent != null) { t.parent_ = parent; parent.children.Add(t); }
		foreach (Component c in src.components) {
			if (c is Transform) continue;
			Component n = c.clone_for(g);
			g.components.Add(n);
			map[c] = n;
			StandIn.added(n, false);
		}
		foreach (Transform ch in src.transform_.children) clone_tree(ch.go, t, map);
		return g;
	}
}

public class Transform : Component {
	internal Vector3 local_position;
	internal Quaternion local_rotation = Quaternion.identity;
	internal Vector3 local_scale = Vector3.one;
	internal Transform parent_;
	internal readonly List<Transform> children = new List<Transform>();

	internal Matrix4x4 local_to_world
	{
		get {
			Matrix4x4 m = Matrix4x4.trs(local_position, local_rotation, local_scale);
			return parent_ == null ? m : Matrix4x4.mul(parent_.local_to_world, m);
		}
	}

	public Vector3 position {
		get { return parent_ == null ? local_position : parent_.local_to_world.multiply_point(local_position); }
		set { local_position = parent_ == null ? value : Matrix4x4.inverse(parent_.local_to_world).multiply_point(value); }
	}

	public Quaternion rotation {
		get { return parent_ == null ? local_rotation : Quaternion.normalized(Quaternion.mul(parent_.rotation, local_rotation)); }
		set {
			value = Quaternion.normalized(value);
			local_rotation = parent_ == null ? value : Quaternion.normalized(Quaternion.mul(Quaternion.inverse(parent_.rotation), value));
		}
	}

	public Vector3 localScale { set { local_scale = value; } }

	// turns the object so that its y axis points along value
	public Vector3 up { set { rotation = Quaternion.from_to(Vector3.up_axis, value); } }

	// keeps the world position, rotation and scale (as Unity's parent setter does)
	public Transform parent {
		get { return parent_; }
		set {
			if (value == parent_) return;
			for (Transform p = value; p != null; p = p.parent_) if (p == this) return;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossy_scale;
			detach();
			if ((object)value != null) { parent_ = value; value.children.Add(this); }
			position = pos;
			rotation = rot;
			Vector3 ps = parent_ == null ? Vector3.one : parent_.lossy_scale;
			local_scale = new Vector3(div(scale.x, ps.x), div(scale.y, ps.y), div(scale.z, ps.z));
		}
	}

	static float div(float a, float b) => b == 0f ? a : a / b;

	internal Vector3 lossy_scale
	{
		get {
			Matrix4x4 m = local_to_world;
			return new Vector3(
				Vector3.length(new Vector3(m.m00, m.m10, m.m20)),
				Vector3.length(new Vector3(m.m01, m.m11, m.m21)),
				Vector3.length(new Vector3(m.m02, m.m12, m.m22)));
		}
	}

	// about the object's own axes
	public void Rotate(Vector3 eulerAngles)
	{
		local_rotation = Quaternion.normalized(Quaternion.mul(local_rotation, Quaternion.Euler(eulerAngles)));
	}

	// about one of the object's own axes
	public void Rotate(Vector3 axis, float angle)
	{
		local_rotation = Quaternion.normalized(Quaternion.mul(local_rotation, Quaternion.angle_axis(angle, axis)));
	}

	// about a world axis through a world point
	public void RotateAround(Vector3 point, Vector3 axis, float angle)
	{
		Quaternion q = Quaternion.angle_axis(angle, axis);
		position = Vector3.add(point, Quaternion.rotate(q, Vector3.sub(position, point)));
		rotation = Quaternion.mul(q, rotation);
	}

	// points the z axis at the point, with world up as the up hint
	public void LookAt(Vector3 worldPosition)
	{
		Vector3 d = Vector3.sub(worldPosition, position);
		if (Vector3.length(d) < 1e-6f) return;
		rotation = Quaternion.look_rotation(d, Vector3.up_axis);
	}

	internal void detach()
	{
		if (parent_ != null) parent_.children.Remove(this);
		parent_ = null;
	}

	internal IEnumerable<Transform> walk()
	{
		yield return this;
		foreach (Transform ch in children.ToArray()) foreach (Transform t in ch.walk()) yield return t;
	}

	internal override Component clone_for(GameObject owner) => throw new InvalidOperationException();
}

}
