/*
 * Stores the world rotation in Start and reapplies it every frame, so parent rotation never turns
 * this object.
 */
using UnityEngine;

public class FreezeObjectRotation : MonoBehaviour
{
	//---------------------------------------------------------------------
	
	Vector3 defaultRotation = Vector3.zero;
	
	//---------------------------------------------------------------------
	
	void Start ()
	{
		defaultRotation = transform.eulerAngles;
	}
	
	void Update ()
	{
		transform.eulerAngles = defaultRotation;
	}
}
