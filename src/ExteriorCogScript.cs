using UnityEngine;

/// <summary>
/// Level cog on the selection screen: rotates, shows lock, stars, number and trophy state,
/// highlights on hover and starts its level on click.
/// </summary>
public class ExteriorCogScript : MonoBehaviour
{
	//---------------------------------------------------------------------
	
	private int lockNumber;						//	The LOCK number of this level cog [0-5]
	private int cogNumber;						//	The COG number of this level cog [0-7]
	private bool isHighlighted;					//	True if cog is highlighted
	private bool thisCogUnlocked = false;
	private float currentRotationSpeed = 0.25f;
	
	//---------------------------------------------------------------------

	public const float cDefaultRotationSpeed = 1f;
	
	//---------------------------------------------------------------------

	void Awake ()
	{
		// Recurses through all descendants, so nested renderers get the Android shaders too.
		changeAndroidShaders (transform);
	}
	
	public static float cCogMeshWidth = 13.25f;
	
	void OnEnable ()
	{
		foreach (Transform child in transform)
		{
			if (child.name.Equals ("CogGlass"))
			{
				// Glass layer only appears above the lowest quality level; checked on each enable
				// so a changed setting applies.
				child.gameObject.SetActive (QualitySettings.GetQualityLevel () > 0);
				break;
			}
		}
	}
	
	void changeAndroidShaders (Transform root)
	{
		foreach (Transform child in root)
		{
			changeAndroidShaders (child);
			// Recursion runs before this check, so children of renderer-less objects are still
			// visited.
			if (! child.renderer)
			{
				continue;
			}
			
			foreach (Material material in child.renderer.materials)
			{
				if (material.shader.ToString().Contains ("2DVLS/Diffuse"))
				{
					material.shader = Shader.Find ("2DVLS/Diffuse_Android");
				}
				else if (material.shader.ToString().Contains ("2DVLS/Cutout"))
				{
					material.shader = Shader.Find ("2DVLS/Cutout_Android");
				}
			}
		}
	}
	
	public void CogSetup( int lockNum, int cogNum )
	{
		lockNumber = lockNum;
		cogNumber = cogNum;
		name = "LevelCog_"+ lockNum +":" + cogNum;
		transform.parent = GameObject.Find ("levelCogContainer").transform;

		// Cogs sit side by side 13.25 units apart, leftward by cog number; even and odd cogs take
		// different heights, so cog 3 sits at x -39.75, y -4.755.
		transform.localPosition = new Vector3 (cogNum * -cCogMeshWidth, cogNumber % 2 == 0 ? -0.975f : -4.755f, 4.5f);
		
		//	Check to see if this particular cog is unlocked
		thisCogUnlocked = GameSaveManager.isCogUnlocked (lockNum, cogNum);
		
		//  Set appearance depending on whether level is locked or unlocked
		foreach (Transform child in transform)
		{
			if (child.gameObject.name.Equals("SelectionOutline"))			//	Highlight scales to zero by default
			{
				child.gameObject.transform.localScale = Vector3.zero;
				isHighlighted = false;
			}
			else if (child.name.Equals ("NoRotation"))
			{
				foreach (Transform noRotationChild in child.transform)
				{
					// Same value for every child; read once per child of NoRotation.
					int starsReceived = GameSaveManager.getNumOfStarsUnlockedInCog (lockNum, cogNum);
	
					if (noRotationChild.gameObject.name.Equals ("LockIcon"))				//	Lock symbol to indicate a locked cog
					{
						noRotationChild.GetComponent<UISprite>().enabled = ! thisCogUnlocked;			//  Show lock symbol if this cog is locked
					}
					else if (noRotationChild.gameObject.name.Equals ("CogLockInfoLabel"))	//	A label to indicate how many more stars are needed to unlock a cog
					{
						UILabel label = noRotationChild.GetComponent<UILabel>();
						label.enabled = ! thisCogUnlocked;
						label.font = LocalisedString.heavyFont;
						// Third field of the level info is the star total required; the label
						// shows required minus total obtained.
						int starsNeeded = (int) LevelInfoScript.levelInfo [lockNumber, cogNumber, (int)LevelInfoScript.LevelInfoOrder.StarsRequiredToUnlock] 
							- GameSaveManager.getTotalStarsObtained ();
						label.text = LocalisedString.loc("%i more * to unlock").Replace ("%i", "" + starsNeeded);
					}
					else if (noRotationChild.gameObject.name.Equals ("CogTimeTrophyIcon"))
					{
						//  Trophy icon only shows if timer is enabled
						bool trophyIconEnabled = thisCogUnlocked && GameSaveManager.isTimeAttackEnabledForLevel (lockNumber, cogNumber);
						noRotationChild.GetComponent<UISprite>().enabled = trophyIconEnabled;
						
						//  Set trophy icon to hollow or full depending on whether the level has been completed for the target time
						float levelTime = GameSaveManager.getCogBestTime (lockNumber, cogNumber);
						float targetTime = LevelInfoScript.levelInfo [lockNumber, cogNumber, (int)LevelInfoScript.LevelInfoOrder.TimeTargetTime];
						noRotationChild.GetComponent<UISprite>().spriteName =
							(trophyIconEnabled && levelTime <= targetTime) ? "bigTimeTrophy" : "bigTimeTrophyHollow";
					}
					else if (noRotationChild.gameObject.name.Equals ("NumberLabel"))		//	Number to indicate the level number
					{
						UILabel label = noRotationChild.GetComponent<UILabel>();
						label.enabled = thisCogUnlocked;
						label.text = (lockNumber+1) + "-" + (cogNumber+1);
					}
					else
					{
						for (int i = 0; i < CogInnerScript.cNumOfStars; i++)										//  Top star, bottom left star and bottom right star in the cog
						{
							if (noRotationChild.gameObject.name.Equals ("CogStarIcon" + i))	//	Star icons to display stars received
							{
								UISprite starIcon = noRotationChild.GetComponent<UISprite>();
								starIcon.enabled = thisCogUnlocked;
								// Star i is full once the cog has at least i+1 stars, so 2 stars
								// fills icons 0 and 1.
								starIcon.spriteName = (starsReceived >= i + 1) ? "mediumStar" : "mediumStarEmpty";
							}
						}
					}
				}
			}
			else if (child.name.Equals ("DoorConeLight"))
			{
				child.gameObject.SetActive (false);
			}
			else
			{
				//  Cog base
			}
		}
	}
	
	void Update ()
	{
		// Cogs freeze while gameplay or level complete screens run, keeping their current speed.
		if (SceneLoader.scriptContainer.GetComponent<CogGameplayCameraScript>().enabled
		    || SceneLoader.scriptContainer.GetComponent<LevelCompleteCameraScript>().enabled)
		{
			return;
		}
		float targetRotationSpeed = 0.25f;
		// Speed eases toward 0.25 degrees per frame, so a changed speed settles back smoothly.
		currentRotationSpeed = Mathf.Lerp (currentRotationSpeed, targetRotationSpeed, Time.deltaTime * 2f);
		float rotationSpeed = currentRotationSpeed;
		// Even cogs turn the opposite way to odd cogs, like meshed gears.
		if (cogNumber % 2 == 0)
		{
			rotationSpeed *= -1f;
		}
		transform.Rotate (Vector3.forward, rotationSpeed, Space.Self);
		foreach (Transform child in transform)
		{
			if (child.gameObject.name.Equals ("NoRotation"))
			{
				// Resets the world rotation of the text group every frame so labels and icons stay
				// upright on the turning cog.
				child.transform.eulerAngles = new Vector3 (-90f, 0f, 180f);
				break;
			}
		}
		
		if (UICamera.selectedObject != null || isHighlighted)
		{
			//	Show highlight if this cog is the one being hovered over
			if (!isHighlighted && UICamera.selectedObject && UICamera.selectedObject.name.Equals (gameObject.name))
			{
				showHighlight ();
			}
			//	Hide highlight if this cog is highlighted but a different cog was hovered over
			else if (isHighlighted)
			{
				if (!UICamera.selectedObject || !UICamera.selectedObject.name.Equals (gameObject.name))
				{
					hideHighlight ();
				}
			}
		}
	}
	
	void OnClick ()
	{
		if (!SceneLoader.scriptContainer.GetComponent<CogSelectCameraScript>().enabled
		    || CogSelectCameraScript.isDragging
		    || !GetComponent<ExteriorCogScript>().enabled)
		{
			return;
		}
	
		// Save state is re-read on click rather than using the value cached at setup.
		bool isUnlockedNow = GameSaveManager.isCogUnlocked (lockNumber, cogNumber);
	
		if (isUnlockedNow)
		{
			foreach (Transform child in transform)
			{
				if (child.gameObject.name.Equals("SelectionOutline"))			//	Highlight scales to zero by default
				{
					child.gameObject.transform.localScale = Vector3.zero;
					isHighlighted = false;
				}
			}
			
			SFXControllerScript.instance.playSFX (AudioSFX.ButtonPressed, null, 1f);
			CogSelectCameraScript.startLevel (cogNumber);
		}
		else
		{
			SFXControllerScript.instance.playSFX (AudioSFX.ButtonLocked, null, 1f);
			foreach (Transform child in transform)
			{
				if (child.name.Equals ("NoRotation"))
				{
					foreach (Transform grandchild in child.transform)
					{
						if (grandchild.name.Equals ("LockIcon"))
						{
							TweenScale shakeTween = grandchild.gameObject.GetComponent<TweenScale>();
							shakeTween.Reset ();
							shakeTween.Play (true);
							break;
						}
					}
				}
			}
		}
	}

	void showHighlight ()
	{
		foreach (Transform child in transform)
		{
			if (child.gameObject.name.Equals("SelectionOutline"))
			{
				child.gameObject.GetComponent<TweenScale>().Play (true);
				break;
			}
		}
		// Pointing up from the back button leads to this cog, keeping key navigation on the last
		// highlighted cog.
		GameObject.Find("CogSelectBackButton").GetComponent<UIButtonKeys>().selectOnUp = 
			CogSelectCameraScript.levelCogs[cogNumber].GetComponent<UIButtonKeys>();

		// Remembers the highlighted cog per lock.
		CogSelectCameraScript.selectedCog[CogSelectCameraScript.currentLock] = cogNumber;
		isHighlighted = true;		
		CogSelectCameraScript.lastCogWasSelectedByMouse = false;
	}
	
	void hideHighlight ()
	{
		foreach (Transform child in transform)
		{
			if (child.gameObject.name.Equals("SelectionOutline"))
			{
				child.gameObject.GetComponent<TweenScale>().Play (false);
				break;
			}
		}
		isHighlighted = false;
	}

	void OnMouseUp ()
	{
		OnClick ();
	}
}
