// Stand-in for Unity's engine: the scene loader, reading Scenes/<name>.txt (objects, hierarchy, components and their values).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine {
	internal static class SceneFile {
		static Dictionary<string, Type> types;
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static List<string> Tokens (string line) {
			List<string> r = new List<string>();
			StringBuilder b = new StringBuilder();
			bool quoted = false, any = false;
			foreach (char ch in line) {
				if (ch == '"') { quoted = !quoted; any = true; }
				else if ((ch == ' ' || ch == '\t') && !quoted) {
					if (any) r.Add(b.ToString());
					b.Clear();
					any = false;
				} else { b.Append(ch); any = true; }
			}
			if (any) r.Add(b.ToString());
			return r;
		}

		static Type FindType (string name) {
			if (types == null) {
				types = new Dictionary<string, Type>();
				foreach (Type t in typeof(SceneFile).Assembly.GetTypes())
					if (typeof(Component).IsAssignableFrom(t) && !types.ContainsKey(t.Name)) types[t.Name] = t;
			}
			Type r;
			return types.TryGetValue(name, out r) ? r : null;
		}

		internal static void Load (string scene) {
			string dir = Path.Combine(AppContext.BaseDirectory, "Scenes"), path = Path.Combine(dir, scene + ".txt");
			// A level without its own file loads the blank placeholder level.
			if (!File.Exists(path) && scene.StartsWith("level")) path = Path.Combine(dir, "level-placeholder.txt");
			if (!File.Exists(path)) { Debug.LogError("Level '" + scene + "' (" + path + ") couldn't be loaded"); return; }
			List<KeyValuePair<int, GameObject>> stack = new List<KeyValuePair<int, GameObject>>();
			List<GameObject> loaded = new List<GameObject>(), roots = new List<GameObject>();
			List<Action> sets = new List<Action>();
			GameObject cur = null;
			string[] lines = File.ReadAllLines(path);
			for (int n = 0; n < lines.Length; n++) {
				string where = Path.GetFileName(path) + ":" + (n + 1) + ": ";
				string text = lines[n].TrimStart();
				if (text.Length == 0 || text[0] == '#') continue;
				int indent = lines[n].Length - text.Length;
				List<string> tk = Tokens(text);
				if (tk[0].StartsWith("+")) {
					Type t = FindType(tk[0].Substring(1));
					if (t == null || cur == null) { Debug.LogError(where + "no object or no component type " + tk[0]); continue; }
					Component c = Engine.Add(cur, t);
					foreach (string kv in tk.Skip(1)) {
						int eq = kv.IndexOf('=');
						string key = kv.Substring(0, Math.Max(eq, 0)), val = kv.Substring(eq + 1);
						sets.Add(() => {
							try { Assign(c, key, val, loaded); } catch (Exception ex) { Debug.LogError(where + key + ": " + (ex.InnerException ?? ex).Message); }
						});
					}
					continue;
				}
				while (stack.Count > 0 && stack[stack.Count - 1].Key >= indent) stack.RemoveAt(stack.Count - 1);
				GameObject g = new GameObject(tk[0], false);
				if (stack.Count > 0) g._transform.SetParentRaw(stack[stack.Count - 1].Value._transform);
				else roots.Add(g);
				foreach (string kv in tk.Skip(1)) {
					int eq = kv.IndexOf('=');
					string key = kv.Substring(0, Math.Max(eq, 0)), val = kv.Substring(eq + 1);
					try {
						if (key == "tag") g.tag = val;
						else if (key == "layer") g.layer = int.Parse(val);
						else if (key == "active") g.activeSelfFlag = bool.Parse(val);
						else if (key == "pos") g._transform.lp = (Vector3)Parse(typeof(Vector3), val, null);
						else if (key == "rot") g._transform.lr = Quaternion.Euler((Vector3)Parse(typeof(Vector3), val, null));
						else if (key == "scale") g._transform.ls = (Vector3)Parse(typeof(Vector3), val, null);
						else Debug.LogError(where + "unknown object attribute " + kv);
					} catch (FormatException ex) { Debug.LogError(where + kv + ": " + ex.Message); }
				}
				stack.Add(new KeyValuePair<int, GameObject>(indent, g));
				loaded.Add(g);
				cur = g;
			}
			foreach (Action set in sets) set();
			foreach (GameObject g in roots) Engine.Refresh(g);
		}

		// A field, else a property with a setter, public or private, on the type or its bases.
		static void Assign (Component c, string key, string val, List<GameObject> loaded) {
			for (Type t = c.GetType(); t != null; t = t.BaseType) {
				FieldInfo f = t.GetField(key, All);
				if (f != null && !f.IsStatic) { f.SetValue(c, Parse(f.FieldType, val, loaded)); return; }
			}
			for (Type t = c.GetType(); t != null; t = t.BaseType) {
				PropertyInfo p = t.GetProperty(key, All);
				if (p != null && p.SetMethod != null) { p.SetValue(c, Parse(p.PropertyType, val, loaded)); return; }
			}
			throw new MissingMemberException(c.GetType().Name + " has no member " + key);
		}

		static float[] Numbers (string s) {
			return s.Split(',').Select(x => float.Parse(x.Trim(), CultureInfo.InvariantCulture)).ToArray();
		}

		internal static object Parse (Type t, string s, List<GameObject> loaded) {
			CultureInfo inv = CultureInfo.InvariantCulture;
			if (t == typeof(string)) return s;
			if (t == typeof(bool)) return bool.Parse(s);
			if (t == typeof(int)) return int.Parse(s, inv);
			if (t == typeof(float)) return float.Parse(s, inv);
			if (t == typeof(double)) return double.Parse(s, inv);
			if (t.IsEnum) return Enum.Parse(t, s);
			if (t == typeof(Vector3) || t == typeof(Vector2) || t == typeof(Color)) {
				float[] n = Numbers(s);
				Func<int, float> at = i => i < n.Length ? n[i] : 0;
				if (t == typeof(Vector2)) return new Vector2(at(0), at(1));
				if (t == typeof(Color)) return new Color(at(0), at(1), at(2), n.Length > 3 ? n[3] : 1);
				return new Vector3(at(0), at(1), at(2));
			}
			if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				string[] parts = s.Length == 0 ? new string[0] : s.Split(';');
				Array a = Array.CreateInstance(et, parts.Length);
				for (int i = 0; i < parts.Length; i++) a.SetValue(Parse(et, parts[i], loaded), i);
				if (t.IsArray) return a;
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object x in a) l.Add(x);
				return l;
			}
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) {
				if (s.Length == 0) return null;
				string[] path = s.Split('/');
				GameObject g = loaded.FirstOrDefault(x => Engine.Matches(x, path)) ?? Engine.objects.FirstOrDefault(x => Engine.Matches(x, path));
				if (g == null) throw new ArgumentException("no object " + s);
				if (t == typeof(GameObject)) return g;
				Component c = g.GetComponent(t);
				if (c == null) throw new ArgumentException(s + " has no " + t.Name);
				return c;
			}
			ConstructorInfo ctor = t.GetConstructor(new Type[] { typeof(string) });
			if (ctor != null) return ctor.Invoke(new object[] { s });
			object o = Activator.CreateInstance(t, true);
			if (o is Object uo) uo.name = s;
			return o;
		}
	}
}
