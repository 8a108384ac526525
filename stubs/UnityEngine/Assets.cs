// Stand-in for the Unity engine, written for this project: Resources, asset bundles, textures, fonts, text and sound assets.
// Placeholders stand in for the art the project does not ship (models, effect prefabs, fonts,
// sounds, textures): Resources.Load hands out a blank one, by the kind its path names, when no
// file is found.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine {

public enum TextureFormat { ARGB32 = 5 }
public enum FilterMode { Point = 0, Bilinear = 1 }
public enum FontStyle { }

// Resources.Load(path) looks under StandIn.resources_root:
//   path.png / path.jpg              -> Texture2D (size read from the image header)
//   path.txt / path.bytes / path     -> TextAsset
// otherwise a placeholder by the path's kind:
//   font/…                           -> Font (dynamic, glyph metrics for size 30)
//   cha/…, mon/…                     -> model template: GameObject named after the last part, with
//                                       an Animation (default clip "wait00", 1 s; "wait…" states
//                                       loop) and children "body" (a MeshRenderer with one
//                                       material that has _Color and _MainTex) and "shadow"
//   efe/…                            -> effect template: GameObject with an Animation, no clip
//   evoi…, voi…, bgm/…, se/…, voice/…, sound/…, snd/…, audio/…  -> AudioClip (1 s)
//   anything else                    -> blank 4x4 Texture2D
// Templates are assets: outside the scene (not found by GameObject.Find, never updated);
// Object.Instantiate makes live copies. Every result is cached per path, as Unity returns the
// same asset, until UnloadAsset or StandIn.resources_root changes.
public sealed class Resources {
	internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
	static readonly string[] sound_folders = { "bgm", "se", "voice", "sound", "snd", "audio" };
	const string model_shader = "Shader \"Placeholder\" { Properties { _Color (\"Main Color\", Color) = (1,1,1,1) _MainTex (\"Base (RGB)\", 2D) = \"white\" {} } SubShader { Pass { } } }";

	public static Object Load(string path)
	{
		if (path == null) return null;
		if (cache.TryGetValue(path, out Object o) && o != null) return o;
		o = load_file(path) ?? placeholder(path);
		cache[path] = o;
		return o;
	}

	// the next Load of that path reads it again
	public static void UnloadAsset(Object assetToUnload)
	{
		if (assetToUnload == null || assetToUnload is GameObject || assetToUnload is Component) return;
		List<string> keys = new List<string>();
		foreach (KeyValuePair<string, Object> e in cache) if (ReferenceEquals(e.Value, assetToUnload)) keys.Add(e.Key);
		foreach (string k in keys) cache.Remove(k);
	}

	public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

	static Object load_file(string path)
	{
		string file = Path.Combine(StandIn.resources_root, path);
		foreach (string ext in new[] { ".png", ".jpg", ".txt", ".bytes", "" }) {
			if (File.Exists(file + ext)) return from_bytes(last_part(path), ext, File.ReadAllBytes(file + ext));
		}
		return null;
	}

	internal static string last_part(string path)
	{
		int i = path.LastIndexOf('/');
		return i < 0 ? path : path.Substring(i + 1);
	}

	// an asset from a file's bytes, by its extension
	internal static Object from_bytes(string name, string ext, byte[] data)
	{
		Object o;
		switch (ext.ToLowerInvariant()) {
			case ".png":
			case ".jpg":
			case ".jpeg":
				Texture2D t = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				t.LoadImage(data);
				o = t;
				break;
			case ".wav":
			case ".ogg":
			case ".mp3":
				o = new AudioClip();
				break;
			default:
				o = new TextAsset(data);
				break;
		}
		o.name = name;
		return o;
	}

	internal static Object placeholder(string path)
	{
		string name = last_part(path);
		int slash = path.IndexOf('/');
		string folder = slash < 0 ? "" : path.Substring(0, slash).ToLowerInvariant();
		if (folder == "font") return new Font(name);
		if (folder == "cha" || folder == "mon") return model(name);
		if (folder == "efe") {
			GameObject e = new GameObject(name, true);
			e.AddComponent<Animation>();
			return e;
		}
		if (name.StartsWith("evoi") || name.StartsWith("voi") || Array.IndexOf(sound_folders, folder) >= 0) {
			AudioClip a = new AudioClip();
			a.name = name;
			return a;
		}
		Texture2D t = new Texture2D(4, 4, TextureFormat.ARGB32, false);
		t.name = name;
		return t;
	}

	static GameObject model(string name)
	{
		GameObject g = new GameObject(name, true);
		Animation anim = g.AddComponent<Animation>();
		anim.clip_ = new AnimationClip();
		anim.clip_.name = "wait00";
		anim.loop_wait = true;
		GameObject body = new GameObject("body", true);
		body.transform.parent_ = g.transform;
		g.transform.children.Add(body.transform);
		body.AddComponent<MeshRenderer>().mats = new[] { new Material(model_shader) };
		GameObject shadow = new GameObject("shadow", true);
		shadow.transform.parent_ = g.transform;
		g.transform.children.Add(shadow.transform);
		return g;
	}
}

// A bundle file is a zip archive whose entries are assets named "<name>.<ext>" (ext as for
// Resources; .wav/.ogg/.mp3 give an AudioClip). A file that is not a zip (e.g. a real Unity
// bundle) answers every Load with the Resources placeholder for that name.
public sealed class AssetBundle : Object {
	ZipArchive zip;
	bool opaque, unloaded;
	readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

	// null when the file does not exist
	public static AssetBundle CreateFromFile(string path)
	{
		if (path == null || !File.Exists(path)) return null;
		AssetBundle b = new AssetBundle();
		b.name = Path.GetFileNameWithoutExtension(path);
		try {
			b.zip = ZipFile.OpenRead(path);
		} catch (Exception) {
			b.opaque = true;
		}
		return b;
	}

	// null when the bundle has no such asset or was unloaded
	public Object Load(string name)
	{
		if (unloaded || name == null) return null;
		if (loaded.TryGetValue(name, out Object o)) return o;
		if (opaque) return loaded[name] = Resources.placeholder(name);
		foreach (ZipArchiveEntry e in zip.Entries) {
			string ext = Path.GetExtension(e.FullName);
			if (e.FullName == name || e.FullName.Substring(0, e.FullName.Length - ext.Length) == name) {
				MemoryStream ms = new MemoryStream();
				using (Stream s = e.Open()) s.CopyTo(ms);
				o = Resources.from_bytes(Resources.last_part(name), e.FullName == name ? "" : ext, ms.ToArray());
				loaded[name] = o;
				return o;
			}
		}
		return null;
	}

	// loaded assets stay usable
	public void Unload(bool unloadAllLoadedObjects)
	{
		zip?.Dispose();
		zip = null;
		unloaded = true;
		if (unloadAllLoadedObjects) foreach (Object o in loaded.Values) o.destroyed = true;
		loaded.Clear();
	}
}

public class Texture : Object {
	internal int width_, height_;
	internal FilterMode filter = FilterMode.Bilinear;

	public virtual int width => width_;
	public virtual int height => height_;
	public FilterMode filterMode { set { filter = value; } }
}

// Pixels are not kept: LoadImage reads only the size from a PNG or JPEG header.
public sealed class Texture2D : Texture {
	internal TextureFormat format;
	internal bool mipmap;
	internal Font atlas_of;		// the font whose glyph atlas this is

	public Texture2D(int width, int height, TextureFormat format, bool mipmap)
	{
		width_ = width;
		height_ = height;
		this.format = format;
		this.mipmap = mipmap;
	}

	// false (size unchanged) when the data is neither PNG nor JPEG
	public bool LoadImage(byte[] data)
	{
		int w, h;
		if (!png_size(data, out w, out h) && !jpeg_size(data, out w, out h)) return false;
		width_ = w;
		height_ = h;
		return true;
	}

	public void Apply() { }

	public void ReadPixels(Rect source, int destX, int destY) { }

	static int be16(byte[] d, int i) => (d[i] << 8) | d[i + 1];
	static int be32(byte[] d, int i) => (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];

	static bool png_size(byte[] d, out int w, out int h)
	{
		w = h = 0;
		if (d == null || d.Length < 24 || d[0] != 0x89 || d[1] != 'P' || d[2] != 'N' || d[3] != 'G') return false;
		if (d[12] != 'I' || d[13] != 'H' || d[14] != 'D' || d[15] != 'R') return false;
		w = be32(d, 16);
		h = be32(d, 20);
		return w > 0 && h > 0;
	}

	static bool jpeg_size(byte[] d, out int w, out int h)
	{
		w = h = 0;
		if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
		int i = 2;
		while (i + 9 < d.Length) {
			if (d[i] != 0xFF) return false;
			int m = d[i + 1];
			if (m == 0xFF) { i++; continue; }
			int len = be16(d, i + 2);
			// start of frame: C0-CF except C4 (DHT), C8 (JPG) and CC (DAC)
			if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) {
				h = be16(d, i + 5);
				w = be16(d, i + 7);
				return w > 0 && h > 0;
			}
			i += 2 + len;
		}
		return false;
	}
}

public struct CharacterInfo {
	public int index;
	public Rect uv;
	public Rect vert;
	public float width;
	public int size;
	public FontStyle style;
	public bool flipped;
}

// A dynamic font at import size 30 without real outlines: a glyph exists once requested. Full
// width characters (CJK, kana, full-width forms, symbols from U+2000 up; Greek and Cyrillic)
// advance 30, others 15, control characters 0. vert is (0, 0, advance, -30): the box hangs 30
// below the pen. Glyphs sit in 32-pixel cells of material.mainTexture, a Texture2D atlas that
// starts at 256x256 and doubles when full (earlier glyphs then get new uv, as in Unity).
public sealed class Font : Object {
	const int size_ = 30, cell = 32;
	readonly Material material_;
	readonly Texture2D atlas;
	readonly Dictionary<char, int> slots = new Dictionary<char, int>();

	internal Font(string name)
	{
		this.name = name;
		atlas = new Texture2D(256, 256, TextureFormat.ARGB32, false);
		atlas.name = "Font Texture";
		atlas.atlas_of = this;
		material_ = new Material("Shader \"Font\" { Properties { _MainTex (\"Font Texture\", 2D) = \"white\" {} _Color (\"Text Color\", Color) = (1,1,1,1) } }");
		material_.mainTexture = atlas;
	}

	public Material material => material_;

	public void RequestCharactersInTexture(string characters)
	{
		if (characters == null) return;
		foreach (char c in characters) {
			if (slots.ContainsKey(c)) continue;
			int per_row = atlas.width_ / cell;
			if (slots.Count >= per_row * per_row) {
				atlas.width_ *= 2;
				atlas.height_ *= 2;
			}
			slots[c] = slots.Count;
		}
	}

	public bool GetCharacterInfo(char ch, out CharacterInfo info)
	{
		info = new CharacterInfo();
		if (!slots.TryGetValue(ch, out int slot)) return false;
		float adv = advance(ch);
		int per_row = atlas.width_ / cell;
		float w = atlas.width_, h = atlas.height_;
		info.index = ch;
		info.width = adv;
		info.vert = new Rect(0f, 0f, adv, -size_);
		info.uv = new Rect((slot % per_row) * cell / w, (slot / per_row) * cell / h, adv / w, size_ / h);
		info.flipped = false;
		return true;
	}

	// the glyph whose atlas cell holds uv (the smallest corner of a drawn glyph quad)
	internal char glyph_at(Vector2 uv)
	{
		int per_row = atlas.width_ / cell;
		int slot = (int)(uv.x * atlas.width_ / cell + 0.01f) + per_row * (int)(uv.y * atlas.height_ / cell + 0.01f);
		foreach (KeyValuePair<char, int> s in slots) if (s.Value == slot) return s.Key;
		return '?';
	}

	internal static float advance(char c)
	{
		if (c < 0x20 || c == 0x7F) return 0f;
		bool full = (c >= 0x0370 && c < 0x0500) || (c >= 0x2000 && !(c >= 0xFF61 && c <= 0xFFDC) && !(c >= 0xFFE8 && c <= 0xFFEE));
		return full ? size_ : size_ / 2;
	}
}

public class TextAsset : Object {
	readonly byte[] data;

	internal TextAsset(byte[] data) { this.data = data ?? new byte[0]; }

	public byte[] bytes => data;

	// UTF-8 unless the data starts with a UTF-16 byte order mark
	public string text {
		get { using (StreamReader r = new StreamReader(new MemoryStream(data), System.Text.Encoding.UTF8, true)) return r.ReadToEnd(); }
	}
}

public sealed class AudioClip : Object {
	internal float length_ = 1f;

	public float length => length_;
}

}
