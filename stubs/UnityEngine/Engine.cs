// Stand-in for Unity's engine: the player loop (messages, lifecycle, coroutines, Instantiate/Destroy, frames).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	internal static class Engine {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> comps = new List<Component>();
		internal static List<Object> toDestroy = new List<Object>();
		internal static List<string> toLoad = new List<string>();
		internal static bool quitting;
		static List<Coroutine> coroutines = new List<Coroutine>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static void Print (string line) { Console.Out.WriteLine(line.Replace("\r", "").Replace("\n", "\\n")); }

		internal static void Report (Exception ex) {
			if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
			IEnumerable<string> frames = (ex.StackTrace ?? "").Split('\n').Select(l => l.Trim())
				.Where(l => l.StartsWith("at ") && !l.Contains(" System.Reflection.")).Take(3).Select(l => l.Substring(3));
			Print("[exception] " + ex.GetType().Name + ": " + ex.Message + " at " + string.Join(" < ", frames));
		}

		internal static string Format (object v) {
			if (v == null || v is Object o && !o) return "null";
			if (v is string s) return s;
			if (v is bool b) return b ? "true" : "false";
			if (v is float || v is double) {
				double d = Math.Round(Convert.ToDouble(v), 3);
				return (d == 0 ? 0 : d).ToString(CultureInfo.InvariantCulture);
			}
			if (v is Vector3 v3) return "(" + Format(v3.x) + ", " + Format(v3.y) + ", " + Format(v3.z) + ")";
			if (v is Vector2 v2) return "(" + Format(v2.x) + ", " + Format(v2.y) + ")";
			if (v is Color c) return "RGBA(" + Format(c.r) + ", " + Format(c.g) + ", " + Format(c.b) + ", " + Format(c.a) + ")";
			if (v is Quaternion q) return Format(q.eulerAngles);
			if (v is Object uo) return uo.name;
			if (v is IEnumerable e) return "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]";
			return Convert.ToString(v, CultureInfo.InvariantCulture);
		}

		// Message methods are found by name, public or private, on the type or its bases.
		internal static MethodInfo Method (Type type, string name) {
			MethodInfo m;
			if (methods.TryGetValue((type, name), out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition);
			return methods[(type, name)] = m;
		}

		internal static bool Send (Component c, string message, params object[] args) {
			MethodInfo m = Method(c.GetType(), message);
			if (m == null) return false;
			int n = m.GetParameters().Length;
			if (n > args.Length) return false;
			try {
				m.Invoke(c, n == 0 ? null : args);
			} catch (TargetInvocationException ex) {
				Report(ex);
			} catch (ArgumentException ex) {
				Report(ex);
			}
			return true;
		}

		internal static void SendAll (GameObject g, string message, params object[] args) {
			foreach (Component c in g.components.ToArray()) if (!c.destroyed) Send(c, message, args);
		}

		// Lifecycle: Awake once the object is active, OnEnable/OnDisable as the component goes live or not.
		internal static Component Attach (GameObject g, Component c) {
			c.go = g;
			g.components.Add(c);
			comps.Add(c);
			return c;
		}

		internal static Component Add (GameObject g, Type type) {
			foreach (RequireComponentAttribute r in type.GetCustomAttributes(typeof(RequireComponentAttribute), true))
				if (g.GetComponent(r.m_Type0) == null) Add(g, r.m_Type0);
			Component c = Attach(g, (Component)Activator.CreateInstance(type, true));
			if (g.activeCached) Activate(c);
			return c;
		}

		static void Activate (Component c) {
			if (!c.awoken) {
				c.awoken = true;
				Send(c, "Awake");
			}
			UpdateLive(c);
		}

		internal static void UpdateLive (Component c) {
			bool on = !c.destroyed && c.awoken && c.go.activeCached && c.Enabled;
			if (on == c.live) return;
			c.live = on;
			Send(c, on ? "OnEnable" : "OnDisable");
		}

		// Brings a subtree's components in line with its objects' active-in-hierarchy state.
		internal static void Refresh (GameObject g) {
			bool now = g.activeInHierarchy;
			if (now != g.activeCached) {
				g.activeCached = now;
				foreach (Component c in g.components.ToArray()) {
					if (g.activeCached != now) break;
					if (now) Activate(c);
					else {
						UpdateLive(c);
						if (c is MonoBehaviour mb) StopCoroutines(mb);
					}
				}
			}
			foreach (Transform ch in g._transform.kids.ToArray()) Refresh(ch.go);
		}

		internal static void Collect (GameObject g, bool includeInactive, Action<GameObject> action) {
			if (!includeInactive && !g.activeInHierarchy) return;
			action(g);
			foreach (Transform ch in g._transform.kids.ToArray()) Collect(ch.go, includeInactive, action);
		}

		internal static bool Matches (GameObject g, string[] path) {
			Transform t = g._transform;
			for (int i = path.Length - 1; i >= 0; i--) {
				if (t == null || t.go._name != path[i]) return false;
				t = t.par;
			}
			return true;
		}

		internal static Object[] FindObjects (Type type) {
			List<Object> found = new List<Object>();
			foreach (GameObject g in objects.ToArray()) {
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.components) if (type.IsInstanceOfType(c)) found.Add(c);
			}
			Array a = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
			return (Object[])a;
		}

		// Coroutines.
		internal static Coroutine StartCoroutine (MonoBehaviour mb, IEnumerator routine) {
			if (routine == null) return null;
			if (!mb.go.activeInHierarchy || mb.destroyed) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = mb };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines (MonoBehaviour mb) {
			foreach (Coroutine co in coroutines) if (co.owner == (object)mb) co.done = true;
		}

		static void Step (Coroutine co) {
			while (!co.done) {
				if (co.stack.Count == 0) {
					co.done = true;
					foreach (Coroutine waiting in coroutines.ToArray()) if (waiting.wait == co && !waiting.done) Step(waiting);
					return;
				}
				IEnumerator e = co.stack.Peek();
				bool more;
				try {
					more = e.MoveNext();
				} catch (Exception ex) {
					Report(ex);
					co.done = true;
					return;
				}
				if (co.done) return;
				if (!more) { co.stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				if (y is Coroutine w && w.done) continue;
				co.wait = y;
				co.yieldFrame = Time.frames;
				if (y is WaitForSeconds s) co.wakeAt = Time.t + s.seconds;
				return;
			}
		}

		static void RunCoroutines (bool endOfFrame) {
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done) continue;
				bool ready;
				if (co.wait is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame || co.yieldFrame >= Time.frames) ready = false;
				else if (co.wait is WaitForSeconds) ready = Time.t >= co.wakeAt - 1e-6;
				else if (co.wait is Coroutine w) ready = w.done;
				else ready = true;
				if (ready) Step(co);
			}
			coroutines.RemoveAll(co => co.done);
		}

		// Instantiate: a deep copy of the hierarchy; fields copied, references inside the copy remapped.
		internal static Object Clone (Object original) {
			if (original is Component c) return CloneObject(c.go).components[c.go.components.IndexOf(c)];
			return CloneObject((GameObject)original);
		}

		static GameObject CloneObject (GameObject g) {
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(g, null, map);
			root._name = g._name + "(Clone)";
			root._transform.lp = g._transform.position;
			root._transform.lr = g._transform.rotation;
			foreach (KeyValuePair<object, object> kv in map.ToArray())
				if (kv.Key is Component c && !(c is Transform)) {
					CopyFields(c, kv.Value, map);
					((Component)kv.Value).OnCloned();
				}
			Refresh(root);
			return root;
		}

		static GameObject CopyTree (GameObject g, Transform parent, Dictionary<object, object> map) {
			GameObject n = new GameObject(g._name, false) { tag = g.tag, layer = g.layer };
			n.activeSelfFlag = g.activeSelfFlag;
			n._transform.lp = g._transform.lp;
			n._transform.lr = g._transform.lr;
			n._transform.ls = g._transform.ls;
			n._transform.SetParentRaw(parent);
			map[g] = n;
			map[g._transform] = n._transform;
			foreach (Component c in g.components)
				if (!(c is Transform)) map[c] = Attach(n, (Component)Activator.CreateInstance(c.GetType(), true));
			foreach (Transform ch in g._transform.kids) CopyTree(ch.go, n._transform, map);
			return n;
		}

		// Like Unity, public fields are copied (not [NonSerialized] ones); so are the engine's own
		// state and auto-property backing fields.
		static void CopyFields (object from, object to, Dictionary<object, object> map) {
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
					// Private fields marked [SerializeField] are skipped here, though Unity copies
					// them; auto-property backing fields are copied, which Unity does not
					// serialize.
					if (t.Namespace != "UnityEngine" && !f.IsPublic && !f.Name.Contains("k__BackingField")) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
		}

		static object Remap (object v, Dictionary<object, object> map) {
			object m;
			if (v is Object o) return map.TryGetValue(o, out m) ? m : o;
			if (v is Array a) {
				Array n = (Array)a.Clone();
				if (!a.GetType().GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
				return n;
			}
			// Any other reference, such as a List or a plain class instance, is shared by original
			// and copy; Unity serializes [Serializable] classes and lists and gives the copy its
			// own.
			return v;
		}

		// Destroy: at the end of the frame, OnDisable then OnDestroy.
		static void DestroyNow (Object o) {
			if (o.destroyed) return;
			if (o is GameObject g) {
				List<GameObject> all = new List<GameObject>();
				Collect(g, true, all.Add);
				foreach (GameObject x in all)
					foreach (Component c in x.components.ToArray()) Disable(c);
				foreach (GameObject x in all)
					foreach (Component c in x.components.ToArray()) Kill(c);
				foreach (GameObject x in all) { x.destroyed = true; x.activeCached = false; objects.Remove(x); }
				g._transform.SetParentRaw(null);
			} else if (o is Component c) {
				if (c is Transform) return;
				Disable(c);
				Kill(c);
				c.go.components.Remove(c);
			} else o.destroyed = true;
		}

		static void Disable (Component c) {
			if (c.live) { c.live = false; Send(c, "OnDisable"); }
		}

		static void Kill (Component c) {
			if (c.destroyed) return;
			if (c.awoken) Send(c, "OnDestroy");
			c.destroyed = true;
			c.live = false;
			comps.Remove(c);
			if (c is MonoBehaviour mb) StopCoroutines(mb);
		}

		// One frame: input, Start, Update, animations, coroutines, destroys, end of frame, scene loads.
		internal static void Frame () {
			// Only Start and Update are sent each frame; Unity also runs FixedUpdate, LateUpdate
			// and a physics step with its collision messages, which this stub never does.
			Time.Advance();
			Input.NewFrame();
			Component[] all = comps.ToArray();
			foreach (Component c in all)
				if (c.live && !c.started && c is MonoBehaviour) { c.started = true; Send(c, "Start"); }
			// As Unity, a component enabled during Update gets its first Update next frame.
			Component[] updating = all.Where(c => c.live && c.started).ToArray();
			foreach (Component c in updating) if (c.live) Send(c, "Update");
			// Audio advances a fixed 1/60 s each frame whatever Time.deltaTime is; in Unity
			// playback runs in real time.
			foreach (Component c in all) {
				if (c.live && c is Animation an) an.Tick(Time.deltaTime);
				else if (c is AudioSource au) au.Tick(1 / 60f);
				else if (c is ParticleSystem ps) ps.Tick(Time.deltaTime);
			}
			RunCoroutines(false);
			// As Unity, the frame's destroys are done before it renders and WaitForEndOfFrame resumes.
			Object[] dead = toDestroy.ToArray();
			toDestroy.Clear();
			foreach (Object o in dead) DestroyNow(o);
			RunCoroutines(true);
			string[] scenes = toLoad.ToArray();
			toLoad.Clear();
			foreach (string s in scenes) SceneFile.Load(s);
		}

		internal static void Shutdown () {
			// No OnApplicationQuit is sent here; Unity sends it to active scripts before OnDisable
			// and OnDestroy.
			foreach (Component c in comps.ToArray()) Disable(c);
			foreach (GameObject g in objects.ToArray()) if (g._transform.par == null) DestroyNow(g);
		}
	}
}
