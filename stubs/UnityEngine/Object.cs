// Stand-in for the Unity engine (UnityEngine.dll): objects, components, game objects and transforms.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's object model for tests. Destroyed objects compare equal to null, and
	/// Destroy hands the object to Host with a due time. Components receive Awake, OnEnable,
	/// OnDisable and OnDestroy through Host.Invoke as enabled and active states change. Coroutines
	/// sit in a per-behaviour list. Transforms form a parent tree whose world values are composed
	/// from local position, rotation and scale.
	/// </summary>
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSave = 52, HideAndDontSave = 61 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public partial class Object
	{
		internal bool destroyed;
		public string name { get; set; }
		public HideFlags hideFlags { get; set; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && destroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Returns the name alone, unlike Unity, which also appends the type in parentheses.
		/// </summary>
		public override string ToString() { return name; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!ReferenceEquals(obj, null)) Host.QueueDestroy(obj, Time.time + t); }
		/// <summary>
		/// Does nothing in this stub, whereas Unity keeps the object alive when a new scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		internal virtual void DestroyNow() { destroyed = true; }
	}

	public partial class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public new string name { get { return go.name; } set { go.name = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return go.GetComponentsInParent<T>(includeInactive); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }

		// Whether OnEnable was the last of OnEnable/OnDisable that ran.
		internal bool awoken, started, isOn;
		internal virtual bool WantsOn { get { return go.activeInHierarchy; } }

		// Brings Awake/OnEnable/OnDisable up to date with the object's active state, as Unity does.
		internal void Refresh()
		{
			if (destroyed) return;
			if (go.activeInHierarchy && !awoken)
			{
				awoken = true;
				Host.Invoke(this, "Awake");
				if (destroyed) return;
			}
			if (!go.activeInHierarchy && this is MonoBehaviour) ((MonoBehaviour)this).StopAllCoroutines();
			bool want = awoken && WantsOn;
			if (want && !isOn) { isOn = true; Host.Invoke(this, "OnEnable"); }
			else if (!want && isOn) { isOn = false; Host.Invoke(this, "OnDisable"); }
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (isOn) { isOn = false; Host.Invoke(this, "OnDisable"); }
			if (awoken) Host.Invoke(this, "OnDestroy");
			MonoBehaviour mb = this as MonoBehaviour;
			if (mb != null) mb.StopAllCoroutines();
			destroyed = true;
			if (go != null) go.components.Remove(this);
		}
	}

	public partial class Behaviour : Component
	{
		private bool mEnabled = true;
		public bool enabled { get { return mEnabled; } set { if (mEnabled != value) { mEnabled = value; Refresh(); } } }
		internal override bool WantsOn { get { return mEnabled && go.activeInHierarchy; } }
	}

	public partial class MonoBehaviour : Behaviour
	{
		internal List<Coroutine> coroutines = new List<Coroutine>();
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!go.activeInHierarchy) throw new InvalidOperationException("Coroutine couldn't be started because the game object '" + go.name + "' is inactive!");
			Coroutine co = new Coroutine(this, routine);
			coroutines.Add(co);
			co.Step(false);
			return co;
		}
		public void StopCoroutine(Coroutine co) { if (co != null) { co.done = true; coroutines.Remove(co); } }
		public void StopCoroutine(IEnumerator routine) { foreach (Coroutine co in coroutines.ToArray()) if (co.root == routine) StopCoroutine(co); }
		public void StopAllCoroutines() { foreach (Coroutine co in coroutines) co.done = true; coroutines.Clear(); }
	}

	public partial class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		private bool mActiveSelf = true;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.go = this;
			components.Add(transform);
			Host.objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return mActiveSelf; } }
		public bool activeInHierarchy
		{
			get { return mActiveSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value)
		{
			if (mActiveSelf == value) return;
			mActiveSelf = value;
			RefreshTree();
		}
		internal void RefreshTree()
		{
			foreach (Component c in components.ToArray()) c.Refresh();
			foreach (Transform child in transform.children.ToArray()) child.gameObject.RefreshTree();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				Type req = ((RequireComponent)a).m_Type0;
				if (req != null && GetComponent(req) == null) AddComponent(req);
			}
			Component c = (Component)Activator.CreateInstance(type);
			c.go = this;
			c.name = name;
			components.Add(c);
			c.Refresh();
			return c;
		}
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>()
		{
			foreach (Component c in components) if (!c.destroyed && c is T) return (T)(object)c;
			return default(T);
		}
		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components) if (!c.destroyed && c is T) list.Add((T)(object)c);
			return list.ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		private static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !g.activeInHierarchy) return;
			list.AddRange(g.GetComponents<T>());
			foreach (Transform child in g.transform.children) Collect(child.gameObject, includeInactive, list);
		}
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			for (Transform t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) received |= Host.Invoke(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
			foreach (Component c in components.ToArray()) if (!(c is Transform)) c.DestroyNow();
			if (transform.parent != null) transform.parent.children.Remove(transform);
			transform.destroyed = true;
			destroyed = true;
			Host.objects.Remove(this);
		}
	}

	public partial class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		private Transform mParent;
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return mParent; }
			// Like Unity's, a new parent keeps the world position, rotation and scale.
			set
			{
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				if (mParent != null) mParent.children.Remove(this);
				mParent = value;
				if (value != null) value.children.Add(this);
				position = pos;
				rotation = rot;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(ps.x == 0f ? scale.x : scale.x / ps.x, ps.y == 0f ? scale.y : scale.y / ps.y, ps.z == 0f ? scale.z : scale.z / ps.z);
				gameObject.RefreshTree();
			}
		}
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return mParent == null ? m : mParent.localToWorldMatrix * m;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }
		public Vector3 position
		{
			get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
			set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
			set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}
		/// <summary>
		/// Multiplies scales per axis and ignores rotation, unlike Unity, whose lossyScale comes
		/// from the world matrix and so differs under a rotated, non-uniformly scaled parent.
		/// </summary>
		public Vector3 lossyScale { get { return mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale); } }
		public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
		public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
	}
}
