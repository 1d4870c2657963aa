/*
 * Texture wrap modes for coordinates outside the zero-to-one range.
 */
using UnityEngine;

namespace Spine {
	public enum TextureWrap {
		MirroredRepeat,
		ClampToEdge,
		Repeat
	}
}
