/*
 * Drives a Spine skeleton from an AnimationState on track 0: Initialize builds the state and
 * starts any stored animation name, and each UpdateSkeleton advances the state by time scaled by
 * timeScale and applies it before the base update.
 */
using Spine;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class SkeletonAnimation : SkeletonComponent {
	public bool loop;
	public string _animationName;
	public AnimationState state;

	public string animationName {
		get {
			TrackEntry entry = state.GetCurrent(0);
			return entry == null ? null : entry.Animation.Name;
		}
		set {
			// Assigning the name already stored is ignored, so a playing animation is not
			// restarted.
			if (_animationName == value)
				return;
			_animationName = value;

			if (value == null || value.Length == 0)
				state.ClearTrack(0);
			else
				state.SetAnimation(0, value, loop);
		}
	}

	public override void Initialize () {
		if (Initialized)
			return;

		base.Initialize();
		state = new AnimationState(skeletonDataAsset.GetAnimationStateData());
		if (_animationName != null && _animationName.Length > 0)
			state.SetAnimation(0, _animationName, loop);
	}

	public override void UpdateSkeleton (float deltaTime) {
		state.Update(deltaTime * timeScale);
		state.Apply(skeleton);
		base.UpdateSkeleton(deltaTime);
	}
}
