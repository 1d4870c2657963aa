// Stand-in for Unity's engine: the player (Main) that loads the first scene and runs the commands read from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	internal static class Player {
		static readonly string[] shown = { "text", "spriteName", "alpha", "texture", "appliedTexture", "isEnabled", "animationName" };
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		static int Main (string[] args) {
			CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			SceneFile.Load("Main");
			string line;
			while (!Engine.quitting && (line = Console.ReadLine()) != null) {
				try {
					Run(SceneFile.Tokens(line));
				} catch (Exception ex) {
					Engine.Report(ex);
				}
			}
			Engine.Shutdown();
			return 0;
		}

		// Active objects first (GameObject.Find); show and get also see inactive ones.
		static GameObject Find (string name, bool inactiveToo) {
			GameObject g = GameObject.Find(name);
			if (g == null && inactiveToo) g = Engine.objects.FirstOrDefault(x => Engine.Matches(x, name.Split('/')));
			if (g == null) Engine.Print("[player] no object " + name);
			return g;
		}

		static bool ButtonEnabled (GameObject g) {
			foreach (Component c in g.components)
				if (c.GetType().Name == "UIButton" && !(bool)c.GetType().GetProperty("isEnabled").GetValue(c)) {
					Engine.Print("[player] " + g.name + " is disabled");
					return false;
				}
			return true;
		}

		static bool IsA (Type t, string name) { return t != null && (t.Name == name || IsA(t.BaseType, name)); }

		static bool HasCollider (GameObject g) {
			if (g.GetComponent<Collider>() != null) return true;
			Engine.Print("[player] " + g.name + " has no Collider");
			return false;
		}

		static void Run (List<string> tk) {
			if (tk.Count == 0 || tk[0].StartsWith("#")) return;
			string rest = string.Join(" ", tk.Skip(1));
			GameObject g;
			switch (tk[0]) {
			case "wait":
				// Time passes in fixed frames of 1/60 s here, so "wait 0.5" runs exactly 30
				// frames. Unity's frame rate is not fixed.
				int frames = (int)Math.Round(float.Parse(tk[1]) * 60);
				for (int i = 0; i < frames && !Engine.quitting; i++) Engine.Frame();
				break;
			case "click":
				if ((g = Find(rest, false)) == null || !ButtonEnabled(g)) break;
				Engine.SendAll(g, "OnPress", true);
				Engine.SendAll(g, "OnClick");
				Engine.SendAll(g, "OnPress", false);
				break;
			case "press":
				if ((g = Find(rest, false)) != null && ButtonEnabled(g)) Engine.SendAll(g, "OnPress", true);
				break;
			case "release":
				if ((g = Find(rest, false)) != null) Engine.SendAll(g, "OnPress", false);
				break;
			case "key":
				Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), tk[1]));
				break;
			case "axis":
				Input.axes[tk[1]] = float.Parse(tk[2]);
				break;
			case "touch":
				Input.touch = new Vector2(float.Parse(tk[1]), float.Parse(tk[2]));
				Input.lastMouse = Input.touch.Value;
				break;
			case "untouch":
				Input.touch = null;
				break;
			case "tilt":
				Input.tilt = new Vector3(float.Parse(tk[1]), 0, 0);
				break;
			case "trigger":
				GameObject other = Find(tk[3], false);
				if ((g = Find(tk[2], false)) == null || other == null || !HasCollider(other)) break;
				string message = tk[1] == "enter" ? "OnTriggerEnter" : tk[1] == "stay" ? "OnTriggerStay" : "OnTriggerExit";
				Engine.SendAll(g, message, other.GetComponent<Collider>());
				break;
			case "collide":
				GameObject hit = Find(tk[2], false);
				if ((g = Find(tk[1], false)) == null || hit == null || !HasCollider(hit)) break;
				Engine.SendAll(g, "OnCollisionEnter", new Collision { collider = hit.GetComponent<Collider>(), relativeVelocity = new Vector3(0, float.Parse(tk[3]), 0) });
				break;
			case "show":
				if ((g = Find(rest, true)) == null) break;
				Engine.Print(rest + " active=" + Engine.Format(g.activeInHierarchy) + " pos=" + Engine.Format(g._transform.lp));
				foreach (Component c in g.components) {
					if (c is Transform) continue;
					string l = "  " + c.GetType().Name + " enabled=" + Engine.Format(Value(c, "enabled") ?? true);
					foreach (string m in shown) {
						MemberInfo mi = c.GetType().GetMember(m, BindingFlags.Instance | BindingFlags.Public).FirstOrDefault();
						if (mi != null) l += " " + m + "=" + Engine.Format(Value(c, m));
					}
					Engine.Print(l);
				}
				break;
			case "get":
				if ((g = Find(tk[1], true)) == null) break;
				int dot = tk[2].IndexOf('.');
				string type = tk[2].Substring(0, dot), member = tk[2].Substring(dot + 1);
				object target = type == "GameObject" ? g : (object)g.components.FirstOrDefault(c => IsA(c.GetType(), type));
				if (target == null) { Engine.Print("[player] " + tk[1] + " has no " + type); break; }
				foreach (string part in member.Split('.')) target = target == null ? null : Value(target, part);
				Engine.Print(tk[1] + " " + tk[2] + "=" + Engine.Format(target));
				break;
			case "prefs":
				foreach (string p in PlayerPrefs.Dump()) Engine.Print(p);
				break;
			case "quit":
				Engine.quitting = true;
				break;
			default:
				Engine.Print("[player] unknown command " + tk[0]);
				break;
			}
		}

		// A field or property, public or private, on the type or its bases (null when there is none).
		static object Value (object o, string member) {
			for (Type t = o.GetType(); t != null; t = t.BaseType) {
				FieldInfo f = t.GetField(member, Members | BindingFlags.DeclaredOnly);
				if (f != null) return f.GetValue(o);
				PropertyInfo p = t.GetProperty(member, Members | BindingFlags.DeclaredOnly);
				if (p != null && p.GetIndexParameters().Length == 0) {
					try { return p.GetValue(o); } catch (TargetInvocationException ex) { return ex.InnerException.GetType().Name; }
				}
			}
			return null;
		}
	}
}
