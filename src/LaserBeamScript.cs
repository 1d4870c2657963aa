/*
 * Drives a timed laser beam stretched between two tagged blocks. setBeamIndex finds the block pair
 * for an index and reads the on and off durations from their names. Each frame, Update places,
 * turns and scales the beam between the blocks, cycles it on and off, fades the beam and lens
 * colours, and starts or stops its looping sound. While the beam is on, OnTriggerStay switches an
 * Active ball to Frazzling. Update uses the block references unless beamOnTime is zero or less, so
 * setBeamIndex must run before that.
 */
using UnityEngine;

public class LaserBeamScript : MonoBehaviour
{
	/// <summary>
	/// Start of the current on/off cycle in Time.time seconds. Start sets it, and it is reset each
	/// time a full on-plus-off cycle has passed.
	/// </summary>
	private float lastBeamFireTime;
	private float beamOnTime = 3.0f;
	private float beamOffTime = 3.0f;
	public bool beamIsOn;
	
	private int beamIndex;
	
	private GameObject parentBlockA;
	private GameObject parentBlockB;
	private GameObject parentBlockALens;
	private GameObject parentBlockBLens;
	
	void Start ()
	{
		lastBeamFireTime = Time.time;
	}
	
	public void setBeamIndex(int newBeamIndex)
	{
		beamIndex = newBeamIndex;
		
		GameObject [] blockAs = GameObject.FindGameObjectsWithTag("LaserBlockA");
		foreach (GameObject blockA in blockAs)
		{
			// The index is followed by its underscore, so index 1 does not match a block named for
			// index 12; the last match found wins.
			if (blockA.name.Contains("LaserBlockA_" + beamIndex + "_") )
			{
				parentBlockA = blockA;	
				// The duration is the name with its prefix removed, so LaserBlockA_2_1.5 gives 1.5
				// seconds on. The invariant culture makes the dot the decimal mark on every
				// locale. A remainder that is not a number makes float.Parse throw.
				beamOnTime = float.Parse(blockA.name.Replace("LaserBlockA_" + beamIndex + "_", string.Empty), System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		
		GameObject [] blockBs = GameObject.FindGameObjectsWithTag("LaserBlockB");
		foreach (GameObject blockB in blockBs)
		{
			if (blockB.name.Contains("LaserBlockB_" + beamIndex + "_") )
			{
				parentBlockB = blockB;	
				beamOffTime = float.Parse(blockB.name.Replace("LaserBlockB_" + beamIndex + "_", string.Empty), System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		
		
		// A block matching this index must exist, because parentBlockA is dereferenced here. Only
		// the first child named LaserLens is kept.
		foreach (Transform child in parentBlockA.transform)
		{
			if (child.name.Equals("LaserLens"))
			{
				parentBlockALens = child.gameObject;
				break;
			}
		}
		
		foreach (Transform child in parentBlockB.transform)
		{
			if (child.name.Equals("LaserLens"))
			{
				parentBlockBLens = child.gameObject;
				break;
			}
		}
	}

	void OnTriggerStay(Collider other)
	{
		if (beamIsOn)
		{
			if (other.tag.Equals("BallLaserCollider"))
			{
				// The collider's parent must carry BallScript. Only an Active ball changes state,
				// so a ball that is already frazzling is left alone on later frames of the stay.
				if (other.gameObject.transform.parent.GetComponent<BallScript>().GetBallState() == BallState.Active)
				{
					other.gameObject.transform.parent.GetComponent<BallScript>().SetBallState(BallState.Frazzling);
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// A non-positive on time switches the beam off completely: nothing is positioned,
		// coloured, timed or sounded.
		if (beamOnTime <= 0)
		{
			return;	
		}

		// Midpoint B + (A - B) / 2, pulled 0.25 along negative z.
		Vector3 laserPos = (parentBlockA.transform.position - parentBlockB.transform.position) * 0.5f + parentBlockB.transform.position;
		laserPos.z -= 0.25f;

		transform.position = laserPos;
		transform.localEulerAngles = new Vector3(90, 0, 0);
		
		// LookRotation points a block's z axis at the other block with world forward as up. The
		// -90 degree yaw then maps local x onto that direction, so each block's x axis runs along
		// the beam. The beam copies block A's rotation.
		Quaternion q = Quaternion.LookRotation(parentBlockA.transform.position - parentBlockB.transform.position, Vector3.forward);  
		parentBlockA.transform.rotation = q * Quaternion.Euler(0,-90,0);

		q = Quaternion.LookRotation(parentBlockB.transform.position - parentBlockA.transform.position, Vector3.forward);  
		parentBlockB.transform.rotation = q * Quaternion.Euler(0,-90,0);

		transform.rotation = parentBlockA.transform.rotation;
		
		Vector3 scale = transform.localScale;
		float dist = Vector3.Distance(parentBlockA.transform.position, parentBlockB.transform.position);
		Vector3 meshSize = GetComponent<MeshFilter>().mesh.bounds.size;
		// Stretches local x so the mesh spans the gap. For example, a mesh 2 units wide between
		// blocks 6 apart gets an x scale of 3.
		scale.x = dist / meshSize.x;
		transform.localScale = scale;
		
		Color col;
		float beamColourChangingRate;
		float lensColourChangingRate;
		
		if (beamIsOn)
		{
			// The red channel pulses between 0.7 and 1.0 at 13 radians per second.
			col = new Color(0.85f + Mathf.Sin(Time.time * 13f)*0.15f, 0, 0);
			beamColourChangingRate = 20f;
			lensColourChangingRate = 20f;
			
		}
		else
		{
			col = new Color(0.3f, 0, 0);
			beamColourChangingRate = 20f;
			lensColourChangingRate = 3f;
		}
		
		// A Lerp by deltaTime times the rate eases colours toward the target. When the beam is
		// off, the lenses dim slowly at rate 3, while the beam itself fades at 20.
		renderer.material.color = Color.Lerp(renderer.material.color, col, Time.deltaTime * beamColourChangingRate);
		parentBlockALens.renderer.material.color = Color.Lerp(parentBlockALens.renderer.material.color, col, Time.deltaTime * lensColourChangingRate);
		parentBlockBLens.renderer.material.color = Color.Lerp(parentBlockBLens.renderer.material.color, col, Time.deltaTime * lensColourChangingRate);

		
		CogInnerScript cis = CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>();
				
		bool soundIsPlaying = SFXControllerScript.instance.isPlaying(AudioSFX.LaserLoop, this.gameObject.audio);
		
		// In any other level state the beam is hidden and silenced. lastBeamFireTime is left
		// unchanged, so the cycle keeps counting from its old start.
		if (cis.getState() != CogInnerScript.LevelState.Active && cis.getState() != CogInnerScript.LevelState.WaitingForSpawn)
		{
			renderer.enabled = beamIsOn = false;	
			
			if (soundIsPlaying)
			{
				SFXControllerScript.instance.stopSFX(AudioSFX.LaserLoop, this.gameObject.audio);
			}
			
			return;
		}
		
		float timeSinceFiring = Time.time - lastBeamFireTime;
		
		// With 3 s on and 2 s off, the beam is on for 0 to 3 s and off after that. On the first
		// frame past 5 s the cycle restarts, and the beam is on again from the next frame.
		beamIsOn = timeSinceFiring <= beamOnTime;
		
		if (timeSinceFiring > (beamOnTime + beamOffTime))
		{
			lastBeamFireTime = Time.time;
		}
		
		renderer.enabled = beamIsOn;
		
		if (beamIsOn  && !soundIsPlaying)
		{
			SFXControllerScript.instance.playSFX(AudioSFX.LaserLoop, this.gameObject.audio, 1);
		}
		if (!beamIsOn && soundIsPlaying)
		{
			SFXControllerScript.instance.stopSFX(AudioSFX.LaserLoop, this.gameObject.audio);
		}
	}
}
