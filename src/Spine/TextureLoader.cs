using System;

namespace Spine {
	/// <summary>
	/// Unload receives the object Load stored in the page's rendererObject.
	/// </summary>
	public interface TextureLoader {
		void Load (AtlasPage page, String path);
		/// <summary>Unload the texture object from an AtlasPage.rendererObject.</summary>
		void Unload (Object texture);
	}
}
