// Stand-in for the Unity engine (UnityEngine.dll): the host's frame loop, coroutines, time, input, settings and logging.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The host's part: runs frames the way the engine's player loop does.</summary>
	public static partial class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		private static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		internal static readonly List<string> clicks = new List<string>();
		internal static readonly List<string> guiLines = new List<string>();
		internal static int frameCount;
		private static bool inFrame;
		// The frame a routine that yields now resumes in: the next one while a frame runs, else the coming one.
		internal static int NextFrame { get { return inFrame ? frameCount + 1 : frameCount; } }

		/// <summary>Seconds a frame advances Time.</summary>
		public static float FrameStep = 1f / 30f;
		/// <summary>What OnGUI drew in the last frame, a line a control.</summary>
		public static string ScreenText { get; private set; } = string.Empty;

		/// <summary>Destroys every object at once and puts time, input, GUI and the settings back.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) go.DestroyNow();
			objects.Clear();
			destroys.Clear();
			nextKeys.Clear(); keys.Clear(); clicks.Clear(); guiLines.Clear();
			ScreenText = string.Empty;
			frameCount = 0;
			FrameStep = 1f / 30f;
			Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0f;
			Application.ResetSettings();
			Screen.width = 960; Screen.height = 640;
		}

		/// <summary>Input.GetKeyDown answers true for this key during the next frame.</summary>
		public static void PressKey(KeyCode key) { nextKeys.Add(key); }
		/// <summary>The next OnGUI's button or toggle with this label answers clicked.</summary>
		public static void Click(string label) { clicks.Add(label); }

		public static void Frame(int count = 1)
		{
			for (int i = 0; i < count; ++i)
			{
				inFrame = true;
				try { RunFrame(); } finally { inFrame = false; }
			}
		}

		private static List<MonoBehaviour> Live()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour && !c.destroyed) list.Add((MonoBehaviour)c);
			return list;
		}

		private static void RunFrame()
		{
			keys.Clear(); keys.UnionWith(nextKeys); nextKeys.Clear();
			foreach (MonoBehaviour mb in Live())
				if (mb.isOn && !mb.started && !mb.destroyed) { mb.started = true; Invoke(mb, "Start"); }
			foreach (MonoBehaviour mb in Live()) if (mb.isOn && mb.started && !mb.destroyed) Invoke(mb, "Update");
			StepCoroutines(false);
			foreach (GameObject go in objects.ToArray())
				foreach (Animation anim in go.GetComponents<Animation>()) if (anim.isOn) anim.Advance(FrameStep);
			foreach (MonoBehaviour mb in Live()) if (mb.isOn && mb.started && !mb.destroyed) Invoke(mb, "LateUpdate");
			guiLines.Clear();
			foreach (MonoBehaviour mb in Live()) if (mb.isOn && !mb.destroyed) Invoke(mb, "OnGUI");
			ScreenText = string.Join("\n", guiLines);
			clicks.Clear();
			StepCoroutines(true);
			foreach (KeyValuePair<Object, float> d in destroys.ToArray())
				if (d.Value <= Time.time) { destroys.Remove(d); d.Key.DestroyNow(); }
			++frameCount;
			Time.deltaTime = FrameStep;
			Time.time += FrameStep;
			Time.realtimeSinceStartup += FrameStep;
		}

		private static void StepCoroutines(bool endOfFrame)
		{
			foreach (MonoBehaviour mb in Live())
				foreach (Coroutine co in mb.coroutines.ToArray())
					if (!co.done && co.endOfFrame == endOfFrame && (endOfFrame || co.resumeFrame <= frameCount))
						co.Step(true);
		}

		internal static void QueueDestroy(Object obj, float due) { destroys.Add(new KeyValuePair<Object, float>(obj, due)); }

		private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		/// <summary>Calls a message method (private ones included) by name, as SendMessage and the player loop do.</summary>
		internal static bool Invoke(Component c, string name, object arg = null)
		{
			if (!(c is MonoBehaviour)) return false;
			Type type = c.GetType();
			string key = type.FullName + ":" + name + ":" + (arg != null);
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name && mi.GetParameters().Length <= 1 && (m == null || mi.GetParameters().Length == (arg != null ? 1 : 0)))
							m = mi;
				methods[key] = m;
			}
			if (m == null) return false;
			try
			{
				object r = m.Invoke(c, m.GetParameters().Length == 1 ? new object[] { arg } : null);
				if (r is IEnumerator) ((MonoBehaviour)c).StartCoroutine((IEnumerator)r);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}
	}

	public partial class YieldInstruction { }
	public sealed partial class WaitForEndOfFrame : YieldInstruction { }

	public sealed partial class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		private Coroutine waitFor;
		internal bool done, endOfFrame;
		internal int resumeFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			root = routine;
			stack.Push(routine);
		}

		// Runs the routine up to its next yield: null waits a frame, WaitForEndOfFrame the frame's end,
		// a nested IEnumerator runs in place, a Coroutine is waited for.
		internal void Step(bool resumed)
		{
			endOfFrame = false;
			while (!done)
			{
				if (waitFor != null)
				{
					if (!waitFor.done) { resumeFrame = Host.NextFrame; return; }
					waitFor = null;
				}
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); owner.StopCoroutine(this); return; }
				if (done) return;
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) { owner.StopCoroutine(this); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
				if (y is Coroutine) { waitFor = (Coroutine)y; continue; }
				if (y is WaitForEndOfFrame) { endOfFrame = true; return; }
				resumeFrame = Host.NextFrame;
				return;
			}
		}
	}

	public static partial class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// Moves on by Host.FrameStep each frame rather than with the wall clock, as it does in
		/// Unity.
		/// </summary>
		public static float realtimeSinceStartup { get; internal set; }
	}

	public static partial class Screen
	{
		/// <summary>
		/// Width and height are settable here; in Unity they are read-only and follow the window.
		/// </summary>
		public static int width { get; set; } = 960;
		public static int height { get; set; } = 640;
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static partial class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		/// <summary>
		/// Both are settable here, unlike Unity, where they are read-only; ResetSettings sets them
		/// to LinuxPlayer and true.
		/// </summary>
		public static RuntimePlatform platform { get; set; }
		public static bool isPlaying { get; set; }
		/// <summary>
		/// Settable here, and each read creates the folder if missing under the system temp folder;
		/// Unity's paths are read-only.
		/// </summary>
		public static string persistentDataPath { get { return Directory.CreateDirectory(mPersistent).FullName; } set { mPersistent = value; } }
		public static string temporaryCachePath { get { return Directory.CreateDirectory(mTemporary).FullName; } set { mTemporary = value; } }
		private static string mPersistent, mTemporary;

		static Application() { ResetSettings(); }
		internal static void ResetSettings()
		{
			platform = RuntimePlatform.LinuxPlayer;
			isPlaying = true;
			string root = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId);
			mPersistent = Path.Combine(root, "persistent");
			mTemporary = Path.Combine(root, "cache");
		}
		internal static void Raise(string message, string stackTrace, LogType type)
		{
			LogCallback cb = logMessageReceived;
			if (cb != null) cb(message, stackTrace, type);
		}
	}

	public static partial class Debug
	{
		private static void Write(object message, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine("[" + type + "] " + text);
			Application.Raise(text, Environment.StackTrace, type);
		}
		public static void Log(object message) { Write(message, LogType.Log); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }
		public static void LogError(object message) { Write(message, LogType.Error); }
		public static void LogException(Exception e) { Write(e, LogType.Exception); }
	}

	public static partial class Input
	{
		public static bool GetKeyDown(KeyCode key) { return Host.keys.Contains(key); }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		BackQuote = 96, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
	}
}
