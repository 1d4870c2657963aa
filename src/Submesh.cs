/*
 * Index array, used index count and first vertex (starting at -1) for one submesh.
 */
using UnityEngine;

class Submesh {
	public int[] indexes = new int[0];
	public int indexCount;
	public int firstVertex = -1;
}
