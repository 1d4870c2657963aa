using UnityEngine;

/// <summary>
/// Spins! Changes its spin speed based on game state, then plays its spin sfx.
/// </summary>
public class SpinContainerScript : MonoBehaviour {
    public float targetSpinSpeed;
    private float currentSpinSpeed;

    private void Awake() {
		// Adds a looping, quieter source only when the object has none, so an AudioSource set up
		// in the editor is kept as it is.
		if (!gameObject.GetComponent<AudioSource>()) {
			AudioSource audioSource = gameObject.AddComponent<AudioSource>();
			audioSource.loop = true;
			audioSource.priority = 127;
			audioSource.volume = 0.2f;
		}
	}
	
	private void Update () {
	    // Stays idle outside gameplay or with a zero target, so the rotation and loop sound stop
	    // there.
	    if (targetSpinSpeed == 0 ||
            !SceneLoader.scriptContainer.GetComponent<CogGameplayCameraScript>().enabled) {
            return;
        }

        float newTargetSpeed = targetSpinSpeed;
        CogInnerScript cis = CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>();
        // During the door opening and ball jump states the spin drops to half speed; once the
        // level is completed it stops.
        if (cis.getState() == CogInnerScript.LevelState.DoorOpening ||
            cis.getState() == CogInnerScript.LevelState.BallJumpingOut) {
            newTargetSpeed *= 0.5f;
        } else if (cis.getState() == CogInnerScript.LevelState.Completed) {
            newTargetSpeed = 0;
        }

        // Eases toward the target at rate deltaTime*4; at 60 fps about 6.7% of the gap closes each
        // frame.
        currentSpinSpeed = Mathf.Lerp(currentSpinSpeed, newTargetSpeed, Time.deltaTime * 4);
        transform.Rotate(Vector3.forward, currentSpinSpeed * Time.deltaTime);

        bool isPlaying = SFXControllerScript.instance.isPlaying(
            AudioSFX.MoveContainerLoop, gameObject.audio
        );
        // Starts the loop only when it is not already playing, so calling this every frame does
        // not restart it.
        if (!isPlaying) {
            SFXControllerScript.instance.playSFX(
                AudioSFX.MoveContainerLoop, gameObject.audio, 1f
            );
        }
	}

    private void OnDisable() {
        SFXControllerScript.instance.stopSFX(
            AudioSFX.MoveContainerLoop, gameObject.audio
        );
    }
}
