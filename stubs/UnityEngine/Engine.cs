// Stand-in for the Unity engine (UnityEngine.dll): immediate-mode GUI recorded as text, textures, materials, fonts,
// animations, colliders, the UI camera and the script attributes. Nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class GUIContent
	{
		public string text, tooltip;
		public GUIContent(string text) { this.text = text; }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
	}

	public sealed partial class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public static partial class GUI
	{
		public delegate void WindowFunction(int id);
		public static Color contentColor { get; set; } = Color.white;
		/// <summary>
		/// Does nothing here; in Unity it lets the user drag the window by the given area.
		/// </summary>
		public static void DragWindow(Rect position) { }
		// Records a control as a line of the screen text; answers whether the host clicked it.
		internal static bool Draw(string line, string label)
		{
			Host.guiLines.Add(line);
			return label != null && Host.clicks.Remove(label);
		}
	}

	public static partial class GUILayout
	{
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
		{
			GUI.Draw("== " + text + " ==", null);
			func(id);
			return screenRect;
		}
		/// <summary>
		/// Hands back the position it was given, since nothing scrolls here; Unity returns the
		/// position after the user's scrolling.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		/// <summary>
		/// Returns the text unchanged, as no typing reaches it; Unity's text area is editable.
		/// </summary>
		public static string TextArea(string text, params GUILayoutOption[] options) { GUI.Draw(text, null); return text; }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Draw("[" + text + "]", text); }
		public static bool Button(GUIContent content, params GUILayoutOption[] options) { return Button(content.text, options); }
		public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options)
		{
			return GUI.Draw((value ? "[x] " : "[ ] ") + content.text, content.text) ? !value : value;
		}
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public partial class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public partial class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// Format and mipmap are ignored; only the size is kept.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
		}
		/// <summary>Takes the image's size from a PNG header; false (and a red 8x8 image, as the engine does) otherwise.</summary>
		public bool LoadImage(byte[] data)
		{
			// Only PNG data is read; Unity's LoadImage also takes JPG.
			byte[] sig = { 137, 80, 78, 71, 13, 10, 26, 10 };
			bool png = data != null && data.Length >= 24;
			for (int i = 0; png && i < sig.Length; ++i) png = data[i] == sig[i];
			if (!png) { width = height = 8; return false; }
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
		/// <summary>
		/// Both are empty: no pixels are read from the screen or uploaded, as Unity does.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}

	public partial class Shader : Object
	{
		/// <summary>
		/// Always gives a new shader; Unity gives null when no shader has that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public partial class Material : Object
	{
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : string.Empty; }
	}

	public partial class Font : Object
	{
		public delegate void FontTextureRebuildCallback();
		public FontTextureRebuildCallback textureRebuildCallback;
		public Material material { get; set; }
		// Glyphs held by the font's texture; a request that does not fit rebuilds it twice as large.
		private readonly HashSet<string> glyphs = new HashSet<string>();
		private int capacity = 256;
		public Font() { }
		public Font(string name) { this.name = name; }
		public void RequestCharactersInTexture(string characters, int size, FontStyle style)
		{
			bool rebuilt = false;
			foreach (char ch in characters)
			{
				if (!glyphs.Add(ch + ":" + size + ":" + style)) continue;
				if (glyphs.Count > capacity) { capacity *= 2; rebuilt = true; }
			}
			if (rebuilt && textureRebuildCallback != null) textureRebuildCallback();
		}
	}

	public partial class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
	}

	public partial class AnimationState
	{
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float time { get; set; }
		public float length { get { return clip.length; } }
		public float normalizedTime { get { return length > 0f ? time / length : 1f; } set { time = value * length; } }
		internal bool playing;
	}

	/// <summary>Plays clips by advancing their state's time with the frames; a clip stops at its end.</summary>
	public partial class Animation : Behaviour
	{
		private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationClip clip { get; set; }
		public void AddClip(AnimationClip clip, string newName)
		{
			states[newName] = new AnimationState { name = newName, clip = clip };
		}
		public AnimationClip GetClip(string name) { AnimationState s; return states.TryGetValue(name, out s) ? s.clip : null; }
		public AnimationState this[string name] { get { AnimationState s; return states.TryGetValue(name, out s) ? s : null; } }
		public bool isPlaying { get { foreach (AnimationState s in states.Values) if (s.playing) return true; return false; } }
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null || !go.activeInHierarchy) return false;
			foreach (AnimationState o in states.Values) o.playing = false;
			if (s.time >= s.length) s.time = 0f;
			s.playing = true;
			return true;
		}
		public void Stop() { foreach (AnimationState s in states.Values) { s.playing = false; s.time = 0f; } }
		public void Rewind() { foreach (AnimationState s in states.Values) s.time = 0f; }
		internal void Advance(float dt)
		{
			foreach (AnimationState s in states.Values)
				if (s.playing && (s.time += dt) >= s.length) { s.time = s.length; s.playing = false; }
		}
	}

	public partial class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public partial class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	/// <summary>The UI camera: orthographic, half a screen height is orthographicSize world units.</summary>
	public partial class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 1f;
		/// <summary>
		/// Treats the camera as orthographic and unrotated, so the ray always points along +z;
		/// Unity uses the camera's rotation and projection.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 pos)
		{
			float x = (pos.x / Screen.width * 2f - 1f) * orthographicSize * Screen.width / Screen.height;
			float y = (pos.y / Screen.height * 2f - 1f) * orthographicSize;
			return new Ray(transform.position + new Vector3(x, y, 0f), new Vector3(0f, 0f, 1f));
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed partial class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed partial class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
	[AttributeUsage(AttributeTargets.Class)]
	public sealed partial class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed partial class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed partial class HideInInspector : Attribute { }
}
