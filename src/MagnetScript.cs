/*
 * Runs a timed magnet that alternates between on and off phases and, while on, pulls active balls
 * inside its trigger toward its centre. Update drives the cycle from Time.time, swaps the texture
 * at each change, animates two rings and starts or stops a looping sound. OnTriggerStay reads the
 * magnetIsOn flag that Update sets. The magnet is held off whenever the current cog's level is
 * neither Active nor WaitingForSpawn.
 */
using System;
using UnityEngine;

public class MagnetScript : MonoBehaviour
{
    /// <summary>
    /// Seconds on and off per cycle. An on time of zero or less makes Update return at once, which
    /// leaves the magnet off.
    /// </summary>
    public float magnetOnTime = 3f;
    public float magnetOffTime = 3f;

    private const float magnetAttractForce = 20f;

    /// <summary>
    /// Start of the current cycle, reset once on plus off seconds have passed.
    /// </summary>
    private float lastMagnetFireTime;

    private bool magnetIsOn;

    private GameObject magnetRingSolid;
    private GameObject magnetRingDotted;

    private float ringStartScale;

    void Awake()
    {
        foreach (Transform child in transform)
        {
            if (child.name.Equals("MagnetRingSolid"))
            {
                magnetRingSolid = child.gameObject;
            }
            else if (child.name.Equals("MagnetRingDotted"))
            {
                magnetRingDotted = child.gameObject;
            }
        }
        // Rings start at this scale relative to the trigger and shrink from there; a radius of 2
        // gives 3.4.
        ringStartScale = GetComponent<SphereCollider>().radius * 1.7f;
    }

    // ------------------------------------------------------------------------------------------------

    void Start()
    {
        lastMagnetFireTime = Time.time;
    }

    // ------------------------------------------------------------------------------------------------

    void OnTriggerStay(Collider other)
    {
        // Only the laser collider of a ball whose parent reports Active is pulled, and the force
        // goes to the parent's rigidbody.
        if (magnetIsOn && other.tag.Equals("BallLaserCollider") && other.gameObject.transform.parent.GetComponent<BallScript>().GetBallState() == BallState.Active)
        {
            // Points from the ball to the magnet and is normalised, so the pull has a constant
            // strength of 20 at any distance.
            Vector3 magnetDir = transform.position - other.collider.transform.position;
            magnetDir.Normalize();
            magnetDir *= magnetAttractForce;
            other.gameObject.transform.parent.collider.rigidbody.AddForceAtPosition(magnetDir, other.collider.transform.position);
        }
    }

    // ------------------------------------------------------------------------------------------------

    void Update()
    {
        if (magnetOnTime <= 0f)
            return;

        magnetRingSolid.renderer.enabled = magnetIsOn;
        if(magnetIsOn)
        {
            // The solid ring shrinks toward 0.8 each frame. Once it is within 5 percent (x at or
            // below 0.84) it jumps back to full size and transparent, so it pulses inward again
            // and again while the magnet is on.
            Vector3 sizeToStopAt = new Vector3(0.8f, 1f, 0.8f);
            if (magnetRingSolid.transform.localScale.x <= sizeToStopAt.x * 1.05f)
            {
                magnetRingSolid.transform.localScale = new Vector3(ringStartScale, 1f, ringStartScale);
                magnetRingSolid.renderer.material.color = new Color(1f, 1f, 1f, 0f);
            }
            else
            {
                magnetRingSolid.transform.localScale = Vector3.Lerp(magnetRingSolid.transform.localScale, sizeToStopAt, Time.deltaTime * 8f);
            }
            magnetRingSolid.renderer.material.color = Color.Lerp(magnetRingSolid.renderer.material.color, Color.white, Time.deltaTime * 10f);
        }

        // The dotted ring fades toward half alpha when on and toward fully transparent when off.
        Color targetColor = magnetIsOn ? new Color(1f, 1f, 1f, 0.5f) : new Color(1f, 1f, 1f, 0f);
        magnetRingDotted.renderer.material.color = Color.Lerp(magnetRingDotted.renderer.material.color, targetColor, Time.deltaTime * 4f);

        CogInnerScript cis = CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>();

        bool playerIsAlreadyPlaying = SFXControllerScript.instance.isPlaying(AudioSFX.MagnetLoop, gameObject.audio);

        TPMeshTexture tex = GetComponent<TPMeshTexture>();

        // When the level is not running, the magnet is forced off and its sound stopped before any
        // timing is evaluated.
        if (cis.getState() != CogInnerScript.LevelState.Active && cis.getState() != CogInnerScript.LevelState.WaitingForSpawn)
        {
            magnetIsOn = false;
            tex.texture = "Magnet.png";
            tex.applayUV();

            if (playerIsAlreadyPlaying)
                SFXControllerScript.instance.stopSFX(AudioSFX.MagnetLoop, gameObject.audio);

            return;
        }

        float timeSinceLastFire = Time.time - lastMagnetFireTime;

        bool wasMagnetOn = magnetIsOn;

        // With 3 seconds on and 3 off, the magnet is on for the first 3 seconds of a cycle and off
        // until 6, and the cycle restarts on the first frame past 6. Time keeps counting while the
        // level is not running, so a long pause restarts the cycle when play resumes.
        magnetIsOn = timeSinceLastFire <= magnetOnTime;

        if (timeSinceLastFire > magnetOnTime + magnetOffTime)
            lastMagnetFireTime = Time.time;

        // On the change from off to on, both rings reset so the pulse starts from full size.
        if (!wasMagnetOn && magnetIsOn)
        {
            tex.texture = "MagnetActivated.png";
            tex.applayUV();
            magnetRingDotted.transform.localScale = magnetRingSolid.transform.localScale = new Vector3(ringStartScale, 1f, ringStartScale);
            magnetRingDotted.renderer.material.color = magnetRingSolid.renderer.material.color = new Color(1f, 1f, 1f, 0f);
        }
        else if (wasMagnetOn && !magnetIsOn)
        {
            tex.texture = "Magnet.png";
            tex.applayUV();
        }

        if (magnetIsOn && !playerIsAlreadyPlaying)
            SFXControllerScript.instance.playSFX(AudioSFX.MagnetLoop, gameObject.audio, 1f);

        if (!magnetIsOn && playerIsAlreadyPlaying)
            SFXControllerScript.instance.stopSFX(AudioSFX.MagnetLoop, gameObject.audio);
    }

    // ------------------------------------------------------------------------------------------------
}
