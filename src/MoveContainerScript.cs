/*
 * Moves a container back and forth between its start position and a target marked by a child,
 * easing up from zero speed on each leg and playing a looping sound while gameplay runs. Awake
 * makes sure an audio source exists, and Start records both end points. Update moves the container
 * only while the gameplay camera script is enabled, slowing or stopping it according to the
 * current cog's level state.
 */
using System;
using UnityEngine;

public class MoveContainerScript : MonoBehaviour
{
    public float targetSpeed = 0.5f;

    private float currentSpeed;

    private bool isHeadingToTarget = true;
    private Vector3 originPos = Vector3.zero;
    private Vector3 targetPos = Vector3.zero;

    // ------------------------------------------------------------------------------------------------

    void Awake()
    {
        // A quiet looping source is added only when none exists, so an existing source keeps its
        // own settings.
        if (!gameObject.GetComponent<AudioSource>())
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.loop = true;
            source.priority = 127;
            source.volume = 0.2f;
        }
    }

    // ------------------------------------------------------------------------------------------------

    void Start()
    {
        originPos = transform.localPosition;
        foreach (Transform child in transform)
        {
            if (child.gameObject.name.Equals("MoveContainerTarget"))
            {
                // The marker's local position is an offset from the container, so it is added to
                // the start position. z is then forced to the start's value so the motion stays in
                // one plane. Without the marker, target x and y stay zero.
                targetPos = child.localPosition + originPos;
                break;
            }
        }
        targetPos.z = originPos.z;
    }

    // ------------------------------------------------------------------------------------------------

    void Update()
    {
        if (targetSpeed == 0f || !SceneLoader.scriptContainer.GetComponent<CogGameplayCameraScript>().enabled)
            return;

        float newTargetSpeed = targetSpeed;
        CogInnerScript cis = CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>();

        // Speed is halved while the door opens or the ball jumps out, and drops to zero once the
        // level is completed.
        if (cis.getState() == CogInnerScript.LevelState.DoorOpening || cis.getState() == CogInnerScript.LevelState.BallJumpingOut)
        {
            newTargetSpeed *= 0.5f;
        }
        else if (cis.getState() == CogInnerScript.LevelState.Completed)
        {
            newTargetSpeed = 0f;
        }

        // Speed eases toward its goal by deltaTime times 0.05. At 60 frames per second that is
        // under 0.1 percent of the gap per frame, so each leg starts very slowly.
        currentSpeed = Mathf.Lerp(currentSpeed, newTargetSpeed, Time.deltaTime * 0.05f);

        Vector3 target = isHeadingToTarget ? targetPos : originPos;
        // currentSpeed acts as the fraction of the remaining distance covered each frame, so the
        // container slows as it nears the end.
        transform.localPosition = Vector3.Lerp(transform.localPosition, target, currentSpeed);

        // Within 0.05 units the leg ends: the direction flips and speed starts again from zero.
        if (Vector3.Distance(transform.localPosition, target) < 0.05f)
        {
            isHeadingToTarget = !isHeadingToTarget;
            currentSpeed = 0f;
        }

        bool playerIsAlreadyPlaying = SFXControllerScript.instance.isPlaying(AudioSFX.MoveContainerLoop, gameObject.audio);

        // The loop is restarted whenever it is not playing, and it is stopped only when the
        // component is disabled.
        if (!playerIsAlreadyPlaying)
            SFXControllerScript.instance.playSFX(AudioSFX.MoveContainerLoop, gameObject.audio, 1f);
    }

    // ------------------------------------------------------------------------------------------------

    void OnDisable()
    {
        SFXControllerScript.instance.stopSFX(AudioSFX.MoveContainerLoop, gameObject.audio);
    }

    // ------------------------------------------------------------------------------------------------
}
