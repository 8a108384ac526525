// Stand-in for the Unity engine, written for this project: time, input, application, device info and WWW downloads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {

// Unity's numbers; Escape and Pause are reached through integer casts in the game
public enum KeyCode {
	Return = 13, Pause = 19, Escape = 27,
	A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108,
	M = 109, N = 110, O = 111, P = 112, Q = 113, R = 114, T = 116, U = 117, V = 118, W = 119, X = 120,
	Y = 121, Z = 122, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, PageUp = 280, PageDown = 281,
	F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, RightShift = 303, LeftShift = 304,
	Menu = 319, JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333,
}

public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

public enum RuntimePlatform { OSXEditor = 0, WindowsPlayer = 2, WindowsWebPlayer = 5, WindowsEditor = 7, Android = 11 }

// the host's clock: StandIn.frame advances all three (realtimeSinceStartup too, so runs repeat exactly)
public sealed class Time {
	internal static float time_, delta_, real_;

	public static float time => time_;
	public static float deltaTime => delta_;
	public static float realtimeSinceStartup => real_;
}

// position in screen pixels, origin at the bottom left (as Unity)
public struct Touch {
	int finger_;
	Vector2 position_;
	TouchPhase phase_;

	internal Touch(int finger, Vector2 position, TouchPhase phase) { finger_ = finger; position_ = position; phase_ = phase; }

	public int fingerId => finger_;
	public Vector2 position => position_;
	public TouchPhase phase => phase_;
}

// Keys and touches are set by the host (StandIn) for one frame. The mouse follows the first
// touch, as Unity does on a phone. No axes or buttons are defined: they read 0 / false.
public sealed class Input {
	internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
	internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
	internal static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
	internal static readonly List<Touch> touches = new List<Touch>();
	internal static Vector3 mouse;

	public static bool GetKey(KeyCode key) => held.Contains(key);
	public static bool GetKeyDown(KeyCode key) => down.Contains(key);
	public static bool GetKeyUp(KeyCode key) => up.Contains(key);

	public static float GetAxisRaw(string axisName) => 0f;
	public static bool GetButton(string buttonName) => false;
	public static bool GetButtonDown(string buttonName) => false;
	public static bool GetButtonUp(string buttonName) => false;

	public static int touchCount => touches.Count;

	public static Touch GetTouch(int index)
	{
		if (index < 0 || index >= touches.Count) throw new ArgumentException("Index out of bounds.");
		return touches[index];
	}

	public static bool GetMouseButton(int button) =>
		button == 0 && touches.Count > 0 && touches[0].phase != TouchPhase.Ended && touches[0].phase != TouchPhase.Canceled;
	public static bool GetMouseButtonDown(int button) => button == 0 && touches.Count > 0 && touches[0].phase == TouchPhase.Began;
	public static bool GetMouseButtonUp(int button) =>
		button == 0 && touches.Count > 0 && (touches[0].phase == TouchPhase.Ended || touches[0].phase == TouchPhase.Canceled);

	public static Vector3 mousePosition => mouse;
}

// platform: a phone (Android); Quit and OpenURL are only recorded for the host
public sealed class Application {
	internal static bool quit;
	internal static readonly List<string> urls = new List<string>();

	public static RuntimePlatform platform => RuntimePlatform.Android;
	public static void Quit() { quit = true; }
	public static void OpenURL(string url) { urls.Add(url); }
}

public sealed class SystemInfo {
	public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
	public static string graphicsDeviceName => "Null Device";
}

// only named by `using Debug = UnityEngine.Debug;`
public sealed class Debug {
}

public class YieldInstruction { }

// already complete (nothing is loaded in the background)
public class AsyncOperation : YieldInstruction {
}

// A real HTTP GET, started by the constructor on a worker thread. A coroutine that yields it
// resumes once isDone is true. error stays null until done; it is then null on success.
public sealed class WWW : IDisposable {
	static readonly HttpClient client = new HttpClient();
	readonly CancellationTokenSource cancel = new CancellationTokenSource();
	volatile bool done;
	long received, total = -1;
	byte[] data = new byte[0];
	string error_;

	internal static int pending;	// requests not yet done

	public WWW(string url)
	{
		Interlocked.Increment(ref pending);
		Task.Run(() => fetch(url));
	}

	async Task fetch(string url)
	{
		try {
			using (HttpResponseMessage res = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancel.Token)) {
				if (!res.IsSuccessStatusCode) {
					error_ = (int)res.StatusCode + " " + res.ReasonPhrase;
				} else {
					if (res.Content.Headers.ContentLength.HasValue) Interlocked.Exchange(ref total, res.Content.Headers.ContentLength.Value);
					MemoryStream ms = new MemoryStream();
					using (Stream s = await res.Content.ReadAsStreamAsync(cancel.Token)) {
						byte[] buf = new byte[65536];
						int n;
						while ((n = await s.ReadAsync(buf, 0, buf.Length, cancel.Token)) > 0) {
							ms.Write(buf, 0, n);
							Interlocked.Add(ref received, n);
						}
					}
					data = ms.ToArray();
				}
			}
		} catch (Exception e) {
			error_ = e is OperationCanceledException ? "aborted" : e.Message;
		}
		done = true;
		Interlocked.Decrement(ref pending);
	}

	public bool isDone => done;
	public string error => done ? error_ : null;
	public byte[] bytes => done ? data : new byte[0];

	public float progress
	{
		get {
			if (done) return 1f;
			long t = Interlocked.Read(ref total);
			return t > 0 ? Math.Min(1f, Interlocked.Read(ref received) / (float)t) : 0f;
		}
	}

	public void Dispose()
	{
		if (!done) cancel.Cancel();
	}
}

}
