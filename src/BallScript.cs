/*
 * Moves one ball through a state machine: it jumps in from the camera, rolls under physics while
 * Active, can be shocked into Frazzling and Frazzled, or shrinks away when fading or jumping out.
 * Awake finds the mesh and laser collider children and a floor helper object holding the radial
 * light and frazzle particles, which is cloned from the scene's BallFloorHelper unless this ball
 * is the BallHelper. SetBallState switches the physics setup, visibility and light and runs each
 * state's entry actions; Update animates the current state and makes the timed transitions. Other
 * code slows or shocks the ball through gooBlobsSlowingDown and timeBeingShocked, and BallSetup
 * must follow Awake to parent, name and arm the ball.
 */
using UnityEngine;
public class BallScript : MonoBehaviour {

	/// <summary>
	/// Cap on velocity magnitude while Active; goo contact lowers it to 8%, which is 0.8.
	/// </summary>
	const float maxBallSpeed = 10;
	/// <summary>
	/// Seconds of shock above which an Active ball starts frazzling.
	/// </summary>
	const float maxTimeBeingShocked = 0.3f;

	BallState ballState;
	/// <summary>
	/// Time.time at the last SetBallState; Update subtracts it to time the ambient sounds and the
	/// 1.3 s frazzle.
	/// </summary>
	float timeSwitchedToCurrentState;

	GameObject floorHelper;
	GameObject laserCollider;

	ParticleSystem frazzleParticles;
	Light2D radialLightScript;

	GameObject ballMesh;
	float jumpSpeed;

	/// <summary>
	/// Number of the next ambient clip. Each state change resets it to 1, so while Active clip n
	/// plays once more than n*5 s have passed, for at most five clips.
	/// </summary>
	int miscSFXCounter = 1;
	bool hasPlayedFirstBounceSFX = false;

	/// <summary>
	/// Any positive count slows the ball; Update resets negative counts to 0.
	/// </summary>
	public int gooBlobsSlowingDown = 0;
	/// <summary>
	/// Decays by deltaTime each frame, so shock must build faster than it drains to pass the limit.
	/// </summary>
	public float timeBeingShocked = 0;

	void Awake () {
		foreach (Transform child in transform) {
			if (child.gameObject.name.Equals("BallMesh")) {
				ballMesh = child.gameObject;
			}
			else if (child.gameObject.name.Equals("BallLaserCollider")) {
				laserCollider = child.gameObject;
			}
		}
		// The BallHelper uses the scene's helper itself; every other ball gets its own clone.
		if (!name.Equals("BallHelper")) {
			floorHelper = Instantiate(GameObject.Find("BallFloorHelper")) as GameObject;
		} else {
			floorHelper = GameObject.Find("BallFloorHelper");
		}
		// Kept far off-screen until the Active state copies the ball's position into it each
		// frame.
		floorHelper.transform.position = new Vector3(500, 500, 500);
		foreach (Transform child in floorHelper.transform) {
			if (child.gameObject.name.Equals("BallRadialLight")) {
				radialLightScript = child.gameObject.GetComponent<Light2D>();
			}
			else if (child.gameObject.name.Equals("BallFrazzleParticles")) {
				frazzleParticles = child.particleSystem;
			}
		}

		rigidbody.maxAngularVelocity = 400;

		// FadingOut and Frazzling shrink the mesh toward zero, so each new ball starts from unit
		// scale.
		ballMesh.transform.localScale = Vector3.one;
	}

	void OnDestroy() {
		// BallSetup parents the helper beside the ball rather than under it, so it is not
		// destroyed along with the ball.
		Destroy(floorHelper);
	}

	public void BallSetup (Transform newParent, string newName) {
		// The chained assignment gives ball and helper the same parent; a ball named Ball2 gets a
		// helper named Ball2Helper.
		floorHelper.transform.parent = transform.parent = newParent;
		name = newName;
		floorHelper.name = newName + "Helper";
		SetBallState(BallState.WaitingForSpawn);
	}

	public void SetBallScale (float newScale) {
		gameObject.transform.localScale = new Vector3(newScale, newScale, newScale);
		floorHelper.transform.localScale = new Vector3(newScale, newScale, newScale);
	}

	public void SetBallState (BallState newState) {
		ballState = newState;
		timeSwitchedToCurrentState = Time.time;
		// Restarts the ambient sound sequence in every new state.
		miscSFXCounter = 1;

		// Only Active and InLock simulate physics; freezing Z keeps the ball moving in the X-Y
		// plane.
		if (ballState == BallState.Active || ballState == BallState.InLock) {
			collider.isTrigger = false;
			laserCollider.collider.isTrigger = false;
			
			rigidbody.useGravity = true;
			rigidbody.constraints = RigidbodyConstraints.FreezePositionZ;
			rigidbody.isKinematic = false;
		}
		else {
			// All other states are kinematic triggers, so Update can move the ball by script
			// without physics interfering.
			collider.isTrigger = true;
			laserCollider.collider.isTrigger = true;

			rigidbody.useGravity = false;
			rigidbody.constraints = RigidbodyConstraints.FreezeAll;
			rigidbody.isKinematic = true;
		}
		ballMesh.renderer.enabled = !(ballState == BallState.WaitingForSpawn || ballState == BallState.Frazzled);
		if (radialLightScript) {
			// The light shows only above the lowest quality level, when no multiball is running,
			// and outside the jumping and waiting states.
			radialLightScript.enabled = (QualitySettings.GetQualityLevel() > 0 &&
				!(ballState == BallState.JumpingIn ||
				ballState == BallState.JumpingOut || 
				ballState == BallState.WaitingForSpawn ||
				GameSaveManager.isMultiballActive()));
		}
		if (floorHelper && !gameObject.name.Equals("BallHelper")) {
			// Balls other than the BallHelper drop their helper, with its light and particles,
			// once they leave play.
			if (ballState == BallState.FadingOut || ballState == BallState.JumpingOut || ballState == BallState.Frazzled) {
				Destroy(floorHelper);
			}
		}
		if (ballState == BallState.JumpingIn) {
			// Starts 2 units along Z from the camera; Update then drops it onto the start
			// position.
			transform.position = Camera.main.transform.position + new Vector3(0, 0, 2);
			jumpSpeed = 0;
			hasPlayedFirstBounceSFX = false;
		}
		else if (ballState == BallState.Active) {
			CogInnerScript currentCogInnerScript = CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>();
			// The first ball to land moves the level from WaitingForSpawn to Active.
			if (currentCogInnerScript.getState() == CogInnerScript.LevelState.WaitingForSpawn) {
				currentCogInnerScript.changeState(CogInnerScript.LevelState.Active);
			}
			// The push is applied 0.5 units off centre along Z, so it also gives the ball some
			// spin.
			rigidbody.AddForceAtPosition(new Vector3(0, -5, 0), transform.position + new Vector3(0, 0, 0.5f));
		}
		else if (ballState == BallState.Frazzling) {
			foreach (Transform child in floorHelper.transform) {
				if (child.gameObject.name.Equals("DropShadow")) {
					child.renderer.enabled = false;
				}
			}
			frazzleParticles.Play();
			SFXControllerScript.instance.playSFX(AudioSFX.LaserHit);
		}
	}

	public BallState GetBallState () {
		return ballState;
	}

	void Update () {
		// Read each frame to decide whether the radial light should be lit.
		CogInnerScript.LevelState currentInnerCogState = CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>().getState();

		// Nothing animates until the gameplay camera is enabled and the ball has left
		// WaitingForSpawn; the level leaves it when the jumping-in ball lands.
		if (!SceneLoader.scriptContainer.GetComponent<CogGameplayCameraScript>().enabled ||
			ballState == BallState.WaitingForSpawn) {
			return;
		}

		float timeInCurrentState = Time.time - timeSwitchedToCurrentState;
		// Colour eases toward a faint yellow; the radius eases to 9 while the level is Active or
		// its door is opening and the ball is not frazzling, and toward 0 otherwise.
		radialLightScript.LightColor = Color.Lerp(radialLightScript.LightColor, new Color (1, 1, 0.3f, 0.025f), Time.deltaTime * 2);
		float desiredRadius = 0;
		if (ballState != BallState.Frazzling && 
			ballState != BallState.Frazzled &&
			(currentInnerCogState == CogInnerScript.LevelState.Active || currentInnerCogState == CogInnerScript.LevelState.DoorOpening)) {
			desiredRadius = 9;
		}
		radialLightScript.LightRadius = Mathf.Lerp(radialLightScript.LightRadius, desiredRadius, Time.deltaTime * 3);


		if (ballState == BallState.JumpingIn) {
			GameObject startPosition = GameObject.FindGameObjectWithTag("StartPosition");
			Vector3 endPosition = startPosition.transform.position + new Vector3(0, 0, 0.5f);

			// X and Y ease toward the landing point while Z moves by jumpSpeed, which drops by
			// 0.04 on each Update call.
			jumpSpeed -= 0.04f;
			Vector3 nextPosition = Vector3.Lerp(transform.position, endPosition, Time.deltaTime * 3);
			nextPosition.z = transform.position.z + jumpSpeed;
			if (nextPosition.z < endPosition.z && jumpSpeed < 0) {
				// Each landing reverses the speed and keeps a quarter of it, so an impact of -0.12
				// rebounds at 0.03, which is below 0.01? No, so it bounces again, and impacts
				// slower than 0.04 end the jump.
				jumpSpeed *= -0.25f;
				// During multiball only the first bounce of the jump-in makes a sound.
				if (!GameSaveManager.isMultiballActive() || !hasPlayedFirstBounceSFX) {
					SFXControllerScript.instance.playSFX(AudioSFX.BallCollision, audio);
					hasPlayedFirstBounceSFX = true;
				}
				if (jumpSpeed < 0.01f) {
					SetBallState(BallState.Active);
					transform.position = endPosition;
				}
			}
			// The ball never sinks past the landing Z.
			if (nextPosition.z < endPosition.z) {
				nextPosition.z = endPosition.z;
			}

			transform.position = nextPosition;
		}

		else if (ballState == BallState.Active) {
			floorHelper.transform.position = transform.position;
			
			float currentMaxBallSpeed = maxBallSpeed;

			if (gooBlobsSlowingDown > 0) {
				currentMaxBallSpeed = maxBallSpeed * 0.08f;
				rigidbody.angularVelocity *= 0.95f;
			} else if (gooBlobsSlowingDown < 0) {
				gooBlobsSlowingDown = 0;
			}

			// Rescales the velocity to the cap and keeps its direction: with goo the cap is 0.8,
			// so (3, 4, 0) with magnitude 5 becomes (0.48, 0.64, 0).
			if (rigidbody.velocity.magnitude > currentMaxBallSpeed) {
				Vector3 nextSpeed = rigidbody.velocity;
				nextSpeed.Normalize();
				nextSpeed *= currentMaxBallSpeed;
				rigidbody.velocity = nextSpeed;
			}

			if (miscSFXCounter <= 5 && !GameSaveManager.isMultiballActive() && timeInCurrentState > miscSFXCounter * 5) {
				// Assumes the StarDrip clips are consecutive enum values, so counter 3 picks
				// StarDrip1 + 2.
				int sfxEnumIndex = (int)AudioSFX.StarDrip1 + miscSFXCounter - 1;
				SFXControllerScript.instance.playSFX((AudioSFX)sfxEnumIndex, audio);
				miscSFXCounter++;
			}
			if (timeBeingShocked > 0) {
				if (timeBeingShocked > maxTimeBeingShocked) {
					// Random.Range with ints excludes the upper bound, so this picks NanoShocked0
					// or the value right after it.
					SFXControllerScript.instance.playSFX((AudioSFX)((int)AudioSFX.NanoShocked0 + Random.Range(0, 2)), audio);
					SetBallState(BallState.Frazzling);
					timeBeingShocked = 0;
				}else {
					timeBeingShocked -= Time.deltaTime;
					if (timeBeingShocked < 0) {
						timeBeingShocked = 0;
					}
				}
			}
		}
		else if (ballState == BallState.JumpingOut) {
			// Shrinks the ball toward nothing while it drifts to the level's SwitchWin object.
			transform.localScale = Vector3.Lerp (transform.localScale, Vector3.zero, Time.deltaTime * 3);
			foreach(Transform child in CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].transform) {
				if (child.gameObject.name.Equals("SwitchWin")) {
					transform.position = Vector3.Lerp (transform.position, child.transform.position, Time.deltaTime * 2);
					break;
				}
			}
		}
		else if (ballState == BallState.FadingOut) {
			ballMesh.transform.localScale = Vector3.Lerp (ballMesh.transform.localScale, Vector3.zero, Time.deltaTime * 5);
		}
		else if (ballState == BallState.Frazzling) {
			ballMesh.transform.localScale = Vector3.Lerp (ballMesh.transform.localScale, Vector3.zero, Time.deltaTime * 5);
			int activeBallCount = 0;
			// Counts the balls still in play; when this ball has frazzled for over 1.3 s and none
			// remain, the gameplay labels and headers tween back out and the level resets.
			GameObject[] allBalls = GameObject.FindGameObjectsWithTag("Ball");
			foreach (GameObject ball in allBalls) {
				if (ball.GetComponent<BallScript>().ballState == BallState.Active) {
					activeBallCount ++;
				}
			}
			if (timeInCurrentState > 1.3f) {
				SetBallState(BallState.Frazzled);
				if (activeBallCount == 0) {
					TweenAlpha labelAlpha = GameObject.Find("CogGameplayTargetTimeLabel").GetComponent<TweenAlpha>();
					// Only labels that are fully visible are tweened; Play(false) runs the tween
					// in reverse.
					if (labelAlpha.alpha == 1) {
						labelAlpha.Play(false);
					}
					labelAlpha = GameObject.Find("CogGameplayTimerLabel").GetComponent<TweenAlpha>();
					if (labelAlpha.alpha == 1) {
						labelAlpha.Play(false);
					}
					GameObject.Find("CogGameplayHeaderContainerTop").GetComponent<TweenPosition>().Play(false);
					GameObject.Find("CogGameplayHeaderContainerBottom").GetComponent<TweenPosition>().Play(false);

					CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>().resetCogForNewGame();
				}
			}
		}


	}

	void OnCollisionEnter (Collision collision) {
		if (ballState == BallState.Active) {
			// During multiball only harder hits make a sound.
			float minImpact = GameSaveManager.isMultiballActive() ? 4 : 2;
			if (collision.relativeVelocity.magnitude > minImpact) {
				SFXControllerScript.instance.playSFX(AudioSFX.BallCollision, audio);
			}
		}
	}
}
