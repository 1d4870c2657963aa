// Stand-in for spine-unity: the skeleton component, its data asset (animation names and durations from the scene data) and the atlas asset; no mesh is built.
using System;
using System.Globalization;
using Spine;
using UnityEngine;

/// <summary>
/// Built from "name:duration" pairs separated by commas, e.g. "Idle:2,Fold in arms:1.5".
/// </summary>
public class SkeletonDataAsset {
	SkeletonData skeletonData = new SkeletonData();
	AnimationStateData stateData;

	public SkeletonDataAsset (string animations) {
		foreach (string pair in animations.Split(',', StringSplitOptions.RemoveEmptyEntries)) {
			int colon = pair.LastIndexOf(':');
			skeletonData.Animations.Add(new Spine.Animation(pair.Substring(0, colon).Trim(), float.Parse(pair.Substring(colon + 1), CultureInfo.InvariantCulture)));
		}
		stateData = new AnimationStateData(skeletonData);
	}

	public SkeletonData GetSkeletonData (bool quiet) { return skeletonData; }

	public AnimationStateData GetAnimationStateData () { return stateData; }
}

public class AtlasAsset : UnityEngine.Object {
	public Material[] materials;
}

public class SkeletonComponent : MonoBehaviour {
	public SkeletonDataAsset skeletonDataAsset;
	[NonSerialized] public Skeleton skeleton;
	public float timeScale = 1f;

	public bool Initialized { get { return skeleton != null; } }

	public virtual void Initialize () {
		if (Initialized) return;
		skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
	}

	public virtual void Awake () { Initialize(); }

	public virtual void Update () {
		Initialize();
		UpdateSkeleton(Time.deltaTime);
	}

	/// <summary>The mesh would be rebuilt here; that is the renderer's part.</summary>
	public virtual void UpdateSkeleton (float deltaTime) { }
}
