/*
 * Swaps one 2DVLS/Cutout material to its Android shader on wake, and counts Ball-tagged colliders
 * in this trigger into that ball's gooBlobsSlowingDown.
 */
using UnityEngine;

public class GooBlobScript : MonoBehaviour
{
	void Awake ()
	{
		foreach (Material mat in renderer.materials)
		{
			if (mat.shader.ToString ().Contains ("2DVLS/Cutout"))
			{
				mat.shader = Shader.Find ("2DVLS/Cutout_Android");
				break;
			}
		}
	}

	void OnTriggerEnter (Collider other)
	{
		if (other.tag.Equals ("Ball"))
		{
			SFXControllerScript.instance.playSFX (AudioSFX.GooBlobEnter, null, 1f);
			// A counter, not a flag, so overlapping blobs stack and each exit undoes one entry.
			other.GetComponent<BallScript> ().gooBlobsSlowingDown += 1;
		}
	}

	void OnTriggerExit (Collider other)
	{
		if (other.tag.Equals ("Ball"))
		{
			other.GetComponent<BallScript> ().gooBlobsSlowingDown -= 1;
		}
	}
}
