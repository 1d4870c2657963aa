using UnityEngine;
using System;

public class LockDoorTrigScript : MonoBehaviour {
	void OnTriggerEnter(Collider other) {
		// Only a ball that is Active can finish the level. The ball that touched the door succeeds
		// and every other ball is put in FadingOut, so a second ball entering the trigger cannot
		// complete the level again.
		if ((other.tag.Equals("Ball")) && (other.GetComponent<BallScript>().GetBallState() == BallState.Active)) {
			foreach (GameObject thisBall in GameObject.FindGameObjectsWithTag("Ball")) {
				BallState stateToSet = (thisBall == other.gameObject) ? BallState.InLock : BallState.FadingOut;
				thisBall.GetComponent<BallScript>().SetBallState(stateToSet);
			}

			CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>().levelComplete();
		}
	}
}
