/*
 * Ad anchor positions counted from zero: three top, one centred, three bottom.
 */
using UnityEngine;

public enum MoPubAdPlacement
{
	TopLeft = 0,
	TopCenter,
	TopRight,
	Centered,
	BottomLeft,
	BottomCenter,
	BottomRight
}
