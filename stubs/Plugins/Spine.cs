// Stand-in for the Spine runtime (spine-csharp): skeleton data as named animations with durations, and the animation state that plays them on tracks; no bones or mesh.
using System;
using System.Collections.Generic;

namespace Spine {
	public class Animation {
		public string Name { get; private set; }
		public float duration;
		public Animation (string name, float duration) { Name = name; this.duration = duration; }
	}

	public class SkeletonData {
		public List<Animation> Animations = new List<Animation>();
		public Animation FindAnimation (string animationName) {
			return Animations.Find(a => a.Name == animationName);
		}
	}

	/// <summary>
	/// The pose is the animation and time last applied; the setup pose has none.
	/// </summary>
	public class Skeleton {
		public Animation PoseAnimation;
		public float PoseTime;
		public Skeleton (SkeletonData data) { }
		public void SetToSetupPose () { PoseAnimation = null; PoseTime = 0f; }
	}

	public class AnimationStateData {
		public SkeletonData SkeletonData { get; private set; }
		public AnimationStateData (SkeletonData skeletonData) { SkeletonData = skeletonData; }
	}

	public class TrackEntry {
		public Animation Animation;
		public float Time;
		public bool Loop;
	}

	/// <summary>
	/// As in Spine, an entry stays on its track until cleared or replaced: a looping one wraps,
	/// a non-looping one holds its last frame.
	/// </summary>
	public class AnimationState {
		AnimationStateData data;
		List<TrackEntry> tracks = new List<TrackEntry>();
		public float TimeScale = 1f;

		public AnimationState (AnimationStateData data) { this.data = data; }

		public TrackEntry GetCurrent (int trackIndex) {
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		public void ClearTrack (int trackIndex) {
			if (trackIndex < tracks.Count) tracks[trackIndex] = null;
		}

		public TrackEntry SetAnimation (int trackIndex, string animationName, bool loop) {
			Animation animation = data.SkeletonData.FindAnimation(animationName);
			if (animation == null) throw new ArgumentException("Animation not found: " + animationName);
			while (tracks.Count <= trackIndex) tracks.Add(null);
			return tracks[trackIndex] = new TrackEntry { Animation = animation, Loop = loop };
		}

		public void Update (float delta) {
			foreach (TrackEntry entry in tracks)
				if (entry != null) entry.Time += delta * TimeScale;
		}

		public void Apply (Skeleton skeleton) {
			foreach (TrackEntry entry in tracks) {
				if (entry == null) continue;
				float duration = entry.Animation.duration;
				skeleton.PoseAnimation = entry.Animation;
				skeleton.PoseTime = entry.Loop && duration > 0f ? entry.Time % duration : Math.Min(entry.Time, duration);
			}
		}
	}

	public class AtlasPage {
		public object rendererObject;
		public int width, height;
	}

	public abstract class Attachment { }

	public class Skin { }

	public class Event { }
}
