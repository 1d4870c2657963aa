// Stand-in for Unity's engine: built-in components and assets (Animation, AudioSource, physics, rendering, camera, particles).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine {
	// Scene data: "name:length[:Method@time...]".
	public class AnimationClip : Object {
		public float length;
		internal List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();
		public AnimationClip (string spec) {
			string[] p = spec.Split(':');
			name = p[0];
			if (p.Length > 1) length = float.Parse(p[1], CultureInfo.InvariantCulture);
			for (int i = 2; i < p.Length; i++) {
				string[] e = p[i].Split('@');
				events.Add(new KeyValuePair<float, string>(float.Parse(e[1], CultureInfo.InvariantCulture), e[0]));
			}
			events.Sort((a, b) => a.Key.CompareTo(b.Key));
		}
	}

	public class AnimationClipState {
		internal AnimationClip clip;
		internal bool playing, fresh;
		public float time, speed = 1;
		public float length { get { return clip.length; } }
		public float normalizedTime { set { time = value * clip.length; } }
	}

	public class Animation : Behaviour {
		public AnimationClip[] clips = new AnimationClip[0];
		Dictionary<string, AnimationClipState> states;

		Dictionary<string, AnimationClipState> States {
			get {
				if (states == null) {
					states = new Dictionary<string, AnimationClipState>();
					foreach (AnimationClip c in clips) states[c.name] = new AnimationClipState { clip = c };
				}
				return states;
			}
		}
		public AnimationClipState this[string name] { get { AnimationClipState s; States.TryGetValue(name, out s); return s; } }
		public bool isPlaying { get { foreach (AnimationClipState s in States.Values) if (s.playing) return true; return false; } }
		public bool Play (string name) {
			AnimationClipState s = this[name];
			if (s == null) { Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!"); return false; }
			foreach (AnimationClipState o in States.Values) o.playing = false;
			s.playing = s.fresh = true;
			return true;
		}
		public void Stop () { foreach (AnimationClipState s in States.Values) { s.playing = false; s.time = 0; } }
		internal override void OnCloned () { states = null; }

		// Advances the playing clips and fires the events whose time playback crosses.
		internal void Tick (float dt) {
			foreach (AnimationClipState s in new List<AnimationClipState>(States.Values)) {
				if (!s.playing) continue;
				bool fwd = s.speed >= 0, first = s.fresh;
				float from = s.time, to = Mathf.Clamp(from + dt * s.speed, 0, s.length);
				bool ended = fwd ? from + dt * s.speed >= s.length : from + dt * s.speed <= 0;
				s.time = to;
				s.fresh = false;
				List<KeyValuePair<float, string>> evs = new List<KeyValuePair<float, string>>(s.clip.events);
				if (!fwd) evs.Reverse();
				foreach (KeyValuePair<float, string> e in evs) {
					bool hit = fwd ? (e.Key > from || first && e.Key == from) && e.Key <= to : (e.Key < from || first && e.Key == from) && e.Key >= to;
					if (!hit) continue;
					foreach (Component c in go.components.ToArray()) Engine.Send(c, e.Value);
					if (!s.playing) break;
				}
				if (ended && s.playing) { s.playing = false; s.time = 0; }
			}
		}
	}

	// Scene data: "name[:lengthSeconds]" (1 s when not given).
	public class AudioClip : Object {
		public float length = 1;
		public AudioClip (string spec) {
			string[] p = spec.Split(':');
			name = p[0];
			if (p.Length > 1) length = float.Parse(p[1], CultureInfo.InvariantCulture);
		}
	}

	public class AudioSource : Behaviour {
		public AudioClip clip { get; set; }
		public float volume = 1, pitch = 1;
		public bool loop;
		public int priority = 128;
		bool playing, paused;
		float pos;

		public bool isPlaying { get { return playing; } }
		public void Play () {
			if (clip == null) return;
			if (!enabled || !go.activeInHierarchy) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			if (!paused) pos = 0;
			playing = true;
			paused = false;
			Engine.Print("[audio] play " + clip.name + " on " + name);
		}
		public void Stop () {
			if (playing) Engine.Print("[audio] stop " + (clip == null ? "null" : clip.name) + " on " + name);
			playing = paused = false;
			pos = 0;
		}
		public void Pause () { if (playing) { playing = false; paused = true; } }
		internal override void OnCloned () { playing = paused = false; pos = 0; }
		internal void Tick (float dt) {
			if (!playing) return;
			if (!enabled || !go.activeInHierarchy || clip == null) { playing = false; return; }
			pos += dt * Math.Abs(pitch);
			if (!loop && pos >= clip.length) { playing = false; pos = 0; }
		}
	}

	public enum RigidbodyConstraints { FreezePositionZ = 8, FreezeAll = 126 }

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public bool isKinematic, useGravity = true, detectCollisions = true;
		public float maxAngularVelocity = 7;
		public RigidbodyConstraints constraints;
		/// <summary>
		/// Ignores position and mass here and only scales the force into velocity; Unity divides by
		/// mass and also applies torque about the centre of mass.
		/// </summary>
		public void AddForceAtPosition (Vector3 force, Vector3 position) { velocity = velocity + force * 0.02f; }
	}

	public class Collider : Component {
		public bool enabled = true, isTrigger;
	}

	public class SphereCollider : Collider {
		public float radius = 0.5f;
	}

	public class Collision {
		public Collider collider { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
	}

	public static class Physics {
		/// <summary>
		/// Does nothing in this stub; in Unity it stops all collisions between the two colliders.
		/// </summary>
		public static void IgnoreCollision (Collider a, Collider b) {}
	}

	public class Shader : Object {
		static Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		/// <summary>
		/// Makes a shader for any name in this stub; Unity returns null when no shader has that
		/// name.
		/// </summary>
		public static Shader Find (string name) {
			Shader s;
			if (!found.TryGetValue(name, out s)) found[name] = s = new Shader { name = name };
			return s;
		}
	}

	// Scene data: "name[:texture]" where texture is a Texture spec.
	public class Material : Object {
		public Color color = Color.white;
		public Shader shader = Shader.Find("Diffuse");
		public Texture mainTexture { get; set; }
		public Material (string spec) {
			int i = spec.IndexOf(':');
			name = i < 0 ? spec : spec.Substring(0, i);
			if (i >= 0) mainTexture = new Texture(spec.Substring(i + 1));
		}
		public Material (Material source) {
			name = source.name;
			color = source.color;
			shader = source.shader;
			mainTexture = source.mainTexture;
		}
	}

	// Scene data: "name[:width:height]".
	public class Texture : Object {
		public int width, height;
		public Texture (string spec) {
			string[] p = spec.Split(':');
			name = p[0];
			if (p.Length > 2) { width = int.Parse(p[1]); height = int.Parse(p[2]); }
		}
	}

	public class Mesh : Object {
		/// <summary>
		/// A new Mesh has unit-size bounds here; in Unity a new empty mesh has zero-size bounds.
		/// </summary>
		public Bounds bounds = new Bounds { size = Vector3.one };
	}

	public class MeshFilter : Component {
		public Mesh mesh = new Mesh();
	}

	public class Renderer : Component {
		public bool enabled = true;
		Material[] mats = new Material[0];
		bool instanced;

		// As in Unity, reading material(s) gives this renderer its own copies.
		public Material material { get { Instance(); return mats.Length > 0 ? mats[0] : null; } set { mats = new Material[] { value }; instanced = true; } }
		public Material[] materials { get { Instance(); return mats; } }
		void Instance () {
			if (instanced) return;
			instanced = true;
			mats = Array.ConvertAll(mats, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" });
		}
		internal override void OnCloned () { instanced = false; }
	}

	public class MeshRenderer : Renderer {}

	public class Camera : Behaviour {
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
		public static Camera main {
			get {
				foreach (GameObject g in GameObject.FindGameObjectsWithTag("MainCamera")) {
					Camera c = g.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}
	}

	// A system that does not loop stops by itself after its duration.
	public class ParticleSystem : Component {
		public bool loop = true;
		public float duration = 5;
		bool playing;
		float t;
		public bool isStopped { get { return !playing; } }
		public void Play () { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) { p.playing = true; p.t = 0; } }
		/// <summary>
		/// Stops at once here; in Unity, Stop by default only ends emission and the emitted
		/// particles live out their lifetime.
		/// </summary>
		public void Stop () { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.playing = false; }
		internal override void OnCloned () { playing = false; }
		internal void Tick (float dt) {
			if (!playing) return;
			t += dt;
			if (!live || !loop && t >= duration) playing = false;
		}
	}
}
