/*
 * Animates a cog's folding lid built from six folder groups set 60 degrees apart. changeState
 * moves between Closed, Opening, Open and Closing; it plays the open or close sound and swaps the
 * solid top mesh for the folder piece meshes while they move. Only during Opening and Closing does
 * Update ease every piece toward its target, and once all of them arrive it calls changeState to
 * settle in Open or Closed. Awake needs a CogTop child holding a Mesh and children named Folder1
 * to Folder6.
 */
using UnityEngine;


public class CogFoldingTopScript : MonoBehaviour {

	public enum CogFoldingTopState {
		Closed,
		Opening,
		Open,
		Closing
	}

	CogFoldingTopState currentState;
	GameObject cogTop;
	/// <summary>
	/// Index i holds the child named Folder(i + 1).
	/// </summary>
	GameObject[] folderObjects = new GameObject[6];

	void Awake () {
		foreach (Transform child in gameObject.transform) {
			if (child.gameObject.name.Equals("CogTop")) {
				foreach (Transform subChild in child) {
					if (subChild.gameObject.name.Equals("Mesh")) {
						cogTop = subChild.gameObject;
						break;
					}
				}
			}
			for (int i = 0; i < 6; i ++) {
				if (child.gameObject.name.Equals("Folder" + (i + 1))) {
					folderObjects[i] = child.gameObject;
				}
			}
		}
	}
	
	public void changeState (CogFoldingTopState newState) {
		// Repeated calls are ignored, so sounds and visibility changes do not fire again.
		if (currentState == newState) {
			return;
		}
		CogFoldingTopState priorState = currentState;
		currentState = newState;
		if (currentState == CogFoldingTopState.Opening) {
			// No opening sound plays when Opening is entered from Open.
			if (priorState != CogFoldingTopState.Open) {
				SFXControllerScript.instance.playSFX(AudioSFX.FoldingDoorOpen);
			}
			changeFolderVisibility (true);
			// The solid top stays hidden until the lid is fully Closed again.
			cogTop.renderer.enabled = false;
		}
		else if (currentState == CogFoldingTopState.Open) {
			// The folder meshes show only while the pieces are moving.
			changeFolderVisibility (false);
		}
		else if (currentState == CogFoldingTopState.Closing) {
			if (priorState != CogFoldingTopState.Closed) {
				SFXControllerScript.instance.playSFX(AudioSFX.FoldingDoorClose, GameObject.Find("CogDoor2").audio);
			}
			changeFolderVisibility (true);
		}
		else if (currentState == CogFoldingTopState.Closed) {
			cogTop.renderer.enabled = true;
			changeFolderVisibility (false);
		}
	}	

	void changeFolderVisibility (bool isVisible) {
		for (int i = 0; i < 6; i ++) {
			foreach (Transform child in folderObjects[i].transform) {
				foreach (Transform subChild in child) {
					if (subChild.gameObject.name.Equals("Mesh")) {
						subChild.renderer.enabled = isVisible;
					}
				}
			}
		}
	}

	void Update () {
		if (currentState != CogFoldingTopState.Opening && currentState != CogFoldingTopState.Closing) {
			return;
		}
		bool allPiecesInPlace = true;
		for (int i = 0; i < 6; i ++) {
			// Folder i points at -60*i degrees about Y, so Folder3 (i = 2) points at -120 degrees.
			float angle = i * -60;
			foreach (Transform child in folderObjects[i].transform) {
				Vector3 target = Vector3.zero;
				// When opening, CogFoldingTop1 moves out 4 units, CogFoldingTop2 3 and
				// CogFoldingTop3 2, and every other piece 1. When closing, the target is the
				// folder's origin.
				if (currentState == CogFoldingTopState.Opening) {
					float distance = 0;
					if (child.gameObject.name.Equals("CogFoldingTop1")) {
						distance = 4;
					}
					else if (child.gameObject.name.Equals("CogFoldingTop2")) {
						distance = 3;
					}
					else if (child.gameObject.name.Equals("CogFoldingTop3")) {
						distance = 2;
					}
					else {
						distance = 1;
					}
					target = Quaternion.Euler(0, angle, 0 ) * new Vector3(0, 0, distance);
				}
				child.localPosition = Vector3.Lerp(child.localPosition, target, Time.deltaTime * 5);
				// The transition ends once every piece is within 0.008 of its target.
				if (Vector3.Distance (child.localPosition, target) >= 0.008f) {
					allPiecesInPlace = false;
				}
			}
		}
		if (allPiecesInPlace) {
			if (currentState == CogFoldingTopState.Opening) {
				changeState (CogFoldingTopState.Open);
			}
			else {
				changeState (CogFoldingTopState.Closed);
			}
		}
	}
}
