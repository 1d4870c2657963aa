// Stand-in for Unity's engine: Object, GameObject, Component, Behaviour, MonoBehaviour, coroutine yields and script attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		internal string _name;
		internal bool destroyed;

		public string name {
			get { return this is Component c ? c.go._name : _name; }
			set { if (this is Component c) c.go._name = value; else _name = value; }
		}

		internal static bool IsNull (Object o) { return (object)o == null || o.destroyed; }
		public static implicit operator bool (Object o) { return !IsNull(o); }
		public static bool operator == (Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public override bool Equals (object o) { return ReferenceEquals(this, o) || o == null && IsNull(this); }
		public override int GetHashCode () { return base.GetHashCode(); }
		public override string ToString () { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate (Object original) { return Engine.Clone(original); }
		public static void Destroy (Object o) { if (!IsNull(o)) Engine.toDestroy.Add(o); }
		/// <summary>
		/// This has an empty body in the stub, unlike Unity, which keeps the object alive when
		/// another scene loads.
		/// </summary>
		public static void DontDestroyOnLoad (Object o) {}
		public static Object[] FindObjectsOfType (Type type) { return Engine.FindObjects(type); }
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal Transform _transform;
		internal bool activeSelfFlag = true, activeCached;

		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public GameObject () : this("New Game Object", true) {}
		internal GameObject (string name, bool live) {
			_name = name;
			activeCached = live;
			Engine.objects.Add(this);
			_transform = (Transform)Engine.Attach(this, new Transform());
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy {
			get {
				for (Transform t = _transform; t != null; t = t.par)
					if (!t.go.activeSelfFlag) return false;
				return !destroyed;
			}
		}
		public void SetActive (bool value) {
			if (activeSelfFlag == value) return;
			activeSelfFlag = value;
			Engine.Refresh(this);
		}

		public T GetComponent<T> () {
			foreach (Component c in components) if (c is T t) return t;
			return default(T);
		}
		public Component GetComponent (Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T> () {
			List<T> r = new List<T>();
			foreach (Component c in components) if (c is T t) r.Add(t);
			return r.ToArray();
		}
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) {
			List<T> r = new List<T>();
			Engine.Collect(this, includeInactive, g => r.AddRange(g.GetComponents<T>()));
			return r.ToArray();
		}
		public T AddComponent<T> () where T : Component { return (T)Engine.Add(this, typeof(T)); }

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public static GameObject Find (string name) {
			string[] path = name.Split('/');
			foreach (GameObject g in Engine.objects)
				if (g.activeInHierarchy && Engine.Matches(g, path)) return g;
			return null;
		}
		/// <summary>
		/// In this stub any string is simply compared, so a tag that is not defined gives null,
		/// unlike Unity, which throws for an undefined tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag (string tag) {
			foreach (GameObject g in Engine.objects)
				if (g.tag == tag && g.activeInHierarchy) return g;
			return null;
		}
		/// <summary>
		/// Likewise, a tag that is not defined gives an empty array here, where Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag (string tag) {
			return Engine.objects.FindAll(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object {
		internal GameObject go;
		internal bool awoken, started, live;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go._transform; } }
		public string tag { get { return go.tag; } }
		public T GetComponent<T> () { return go.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }

		public AudioSource audio { get { return go.audio; } }
		public Renderer renderer { get { return go.renderer; } }
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Collider collider { get { return go.collider; } }
		public Camera camera { get { return go.camera; } }
		public Animation animation { get { return go.animation; } }
		public ParticleSystem particleSystem { get { return go.particleSystem; } }

		internal virtual bool Enabled { get { return true; } }
		internal virtual void OnCloned () {}
	}

	public class Behaviour : Component {
		bool _enabled = true;
		public bool enabled {
			get { return _enabled; }
			set { if (_enabled != value) { _enabled = value; Engine.UpdateLive(this); } }
		}
		internal override bool Enabled { get { return _enabled; } }
	}

	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine (IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
	}

	public sealed class Coroutine {
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal double wakeAt;
		internal int yieldFrame;
		internal bool done;
	}

	public sealed class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame {}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponentAttribute : Attribute {
		public Type m_Type0;
		public RequireComponentAttribute (Type type) { m_Type0 = type; }
	}

	public sealed class ExecuteInEditModeAttribute : Attribute {}
}
