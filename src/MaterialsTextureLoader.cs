/*
 * Matches each Spine atlas page to an AtlasAsset material whose main texture has the page's file
 * name without extension, e.g. path "x/hero.png" matches texture "hero".
 */
using System.IO;
using Spine;
using UnityEngine;

public class MaterialsTextureLoader : TextureLoader {
	private AtlasAsset atlasAsset;

	public MaterialsTextureLoader (AtlasAsset atlasAsset) {
		this.atlasAsset = atlasAsset;
	}

	public void Load (AtlasPage page, string path) {
		var pageName = Path.GetFileNameWithoutExtension(path);
		Material material = null;
		foreach (var asMaterial in atlasAsset.materials) {
			if (asMaterial.mainTexture.name == pageName) {
				material = asMaterial;
				break;
			}
		}

		// With no match, the page gets no renderer object or size; only a warning is logged.
		if (material == null) {
			Debug.LogWarning("Material with texture name \"" + pageName + "\" not found for atlas asset: " + atlasAsset.name, atlasAsset);
			return;
		}

		page.rendererObject = material;
		page.width = material.mainTexture.width;
		page.height = material.mainTexture.height;
	}

	public void Unload (object texture) {}
}
