// Stand-in for TexturePacker's TPMeshTexture: applayUV shows the frame named in texture (kept in appliedTexture); the UVs are the renderer's part.
using UnityEngine;

public class TPMeshTexture : MonoBehaviour {
	public string texture;
	public string appliedTexture;

	void Awake () { applayUV(); }

	public void applayUV () { appliedTexture = texture; }
}
