/*
 * Drives an electrified floor panel whose appearance depends on the current cog's level state.
 * Awake finds the pulsing layer and the bolt among the children, swaps the cutout shader on
 * Layer0, and then places the first bolt. While the level is Active or WaitingForSpawn, Update
 * pulses the layer's alpha and plays a bolt through three material frames at random intervals.
 * While the level is Active, a ball's laser collider inside the trigger keeps adding to that
 * ball's shock time.
 */
using UnityEngine;

public class ElectroPanelScript : MonoBehaviour
{
	const float maxTimeBetweenBolts = 5f;
	/// <summary>
	/// Frames 0, 1 and 2 each cover 0.1 seconds of the countdown, so a bolt is visible for its last
	/// 0.3 seconds.
	/// </summary>
	const float boltFrameTime = 0.1f;
	
	GameObject animatedLayer;
	GameObject bolt;
	
	public Material[] electricityBoltMaterials;
	
	float boltCountdown;
	/// <summary>
	/// Index into electricityBoltMaterials, where 3 means the bolt is hidden.
	/// </summary>
	int boltFrame;
	
	void Awake()
	{
		foreach (Transform child in transform)
		{
			if (child.name.Equals ("Layer1"))
			{
				animatedLayer = child.gameObject;
			}
			else if (child.name.Equals ("ElectricityBolt"))
			{
				bolt = child.gameObject;
			}
			//  Change faulty shaders for Android
			else if (child.name.Equals ("Layer0"))
			{
				foreach (Material material in child.renderer.materials)
				{
					if (material.shader.ToString().Contains ("2DVLS/Cutout"))
					{
						material.shader = Shader.Find ("2DVLS/Cutout_Android");
						break;      //  All instances of GameObject use the same shader.
					}
				}
			}
		}
		// Runs after the loop because resetElectricityBolt uses the bolt found there.
		resetElectricityBolt ();
	}
	
	void resetElectricityBolt ()
	{
		// A minimum of 0.4 keeps the bolt hidden at frame 3 for at least 0.1 seconds before frame
		// 2 begins.
		boltCountdown = Random.Range (0.4f, maxTimeBetweenBolts);
		boltFrame = 3;
		bolt.renderer.enabled = false;
		bolt.transform.localPosition = new Vector3 (Random.Range (-4.8f, 1.25f), 0.05f, Random.Range (-2.8f, 4.1f));
		bolt.transform.localEulerAngles = new Vector3 (0f, Random.Range (0f, 359f), 0f);
	}
	
	void OnTriggerStay (Collider other)
	{
		CogInnerScript levelController = CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>();
		if (levelController.getState () == CogInnerScript.LevelState.Active && other.tag.Equals("BallLaserCollider") 
		    && other.gameObject.transform.parent.GetComponent<BallScript>().GetBallState() == BallState.Active)
		{
			if (other.gameObject.transform.parent.GetComponent<BallScript>().timeBeingShocked <= 0f)
			{
				SFXControllerScript.instance.playSFX(AudioSFX.NanoStartShock, null, 1f);
			}
			// One second inside the trigger adds two seconds of shock time, and the start sound
			// plays only while that value is at or below zero.
			other.gameObject.transform.parent.GetComponent<BallScript>().timeBeingShocked += Time.deltaTime * 2f;
		}
	}
	
	void Update ()
	{	
		CogInnerScript levelController = CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>();
		bool cogActive = levelController.getState () == CogInnerScript.LevelState.Active || levelController.getState () == CogInnerScript.LevelState.WaitingForSpawn;
		
		Color targetColour = new Color (1f, 1f, 1f, 0f);
		
		if (cogActive)
		{
			// The sine term keeps alpha between 0 and 1, repeating about every 2.28 seconds.
			float alpha = 0.5f + (Mathf.Sin (Time.time * 2.75f) * 0.5f);
			targetColour = new Color (1f, 1f, 1f, alpha);
		}
		
		// When the cog is inactive, the target alpha is 0, so the layer fades out instead of
		// cutting off.
		animatedLayer.renderer.material.color = Color.Lerp (animatedLayer.renderer.material.color, targetColour, Time.deltaTime * 6f);
		
		if (cogActive)
		{	
			boltCountdown -= Time.deltaTime;
			int lastFrame = boltFrame;
			// Example: a countdown of 0.25 gives frame 2, 0.15 gives frame 1 and 0.05 gives frame
			// 0.
			if (boltCountdown < boltFrameTime)
			{
				boltFrame = 0;
			}
			else if (boltCountdown < 0.2f)
			{
				boltFrame = 1;
			}
			else if (boltCountdown < 0.3f)
			{
				boltFrame = 2;
			}
			else
			{
				boltFrame = 3;
			}
			
			// The sound plays only on the first change from hidden to frame 2, so once per bolt.
			if (lastFrame == 3 && boltFrame == 2)
			{
				SFXControllerScript.instance.playSFX(AudioSFX.ElectricBolt, audio, 1f);
			}
			
			if (boltFrame < 3)
			{
				bolt.renderer.enabled = true;
				bolt.renderer.material = electricityBoltMaterials[boltFrame];
			}
			
			// Frame 0 stays shown until the countdown passes zero, then the reset hides the bolt
			// and moves it.
			if (boltCountdown < 0f)
			{
				resetElectricityBolt ();
			}
		}
		else
		{
			// The countdown does not advance here, so the bolt timing pauses while the cog is
			// inactive.
			bolt.renderer.enabled = false;
		}
	}
}
