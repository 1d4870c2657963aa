// Stand-in for the Light2D plug-in: a 2D light that keeps its radius and colour; its light mesh is the renderer's part.
using UnityEngine;

public class Light2D : MonoBehaviour {
	public float LightRadius = 20f;
	public Color LightColor = new Color(0.8f, 1f, 1f, 0f);
}
