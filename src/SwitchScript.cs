/*
 * Handles the ball touching a switch. The switch is marked flipped, its texture swapped, a sound
 * played, the current cog notified and a pooled flash placed on it. A star switch outside time
 * attack also brightens the ball light and shows star effects. Switches are grouped by
 * switchLevel. Once every switch on the flipped switch's level is flipped, all switches one level
 * up become available and the cog's currentSwitchLevel goes up by one. The flash pool is static
 * state kept in CogInnerScript. The current cog is always taken from
 * CogSelectCameraScript.levelCogs at CogGameplayCameraScript.currentCog.
 */
using UnityEngine;

/// <summary>
/// Handles a few neat working things for the switches - toggles the appropriate meshes, deals
/// out the rewards when a star switch is flipped and makes the next level of switches available.
/// </summary>
public class SwitchScript: MonoBehaviour {
    public bool isFlipped;
    public bool isAvailable;
    public int switchLevel;
    /// <summary>
    /// Index into the current cog's starStates, written when this switch is hit as a star switch.
    /// </summary>
    public int starOrder;
    public float timeActivated;
    /// <summary>
    /// Recorded in Start because starSwitchOutOfTime later retags a star switch to "Switch", and
    /// texture choices still need to know it began as a star.
    /// </summary>
    public bool wasOriginallyAStarSwitch;

    private void Awake() {
        // Swaps only the first material whose shader name contains "2DVLS/Cutout" for the
        // "2DVLS/Cutout_Android" shader, then stops.
        foreach (Material mat in renderer.materials) {
            if (mat.shader.ToString().Contains("2DVLS/Cutout")) {
                mat.shader = Shader.Find ("2DVLS/Cutout_Android");
                break;
            }
        }
    }

    public static void addSwitchFlash(GameObject parentSwitch) {
        // Takes the first Inactive slot in the pool. If all cMaxSwitchFlashes slots are Active, no
        // flash is added. The flash becomes a sibling of the switch, placed 0.01 along z from it
        // with the same rotation.
        for (int i = 0; i < CogInnerScript.cMaxSwitchFlashes; i++) {
            if (CogInnerScript.switchFlashPoolState[i] == CogInnerScript.SwitchFlashState.Inactive) {
                CogInnerScript.switchFlashPoolState[i] = CogInnerScript.SwitchFlashState.Active;

                CogInnerScript.switchFlashPool[i].transform.parent = parentSwitch.transform.parent;
                CogInnerScript.switchFlashPool[i].transform.position =
                    parentSwitch.gameObject.transform.position + new Vector3(0, 0, 0.01f);
                CogInnerScript.switchFlashPool[i].transform.eulerAngles = parentSwitch.gameObject.transform.eulerAngles;
                CogInnerScript.switchFlashPool[i].renderer.enabled = true;
                CogInnerScript.switchFlashPool[i].renderer.material.color = Color.white;
                break;
            }
        }
    }

    public static void removeSwitchFlash(GameObject switchFlash, bool forceRemoveAll) {
        // Slots are matched by reference. With forceRemoveAll every slot is reset, and a flash
        // that is not in the pool changes nothing.
        for (int i = 0; i < CogInnerScript.cMaxSwitchFlashes; i++) {
            if (forceRemoveAll || CogInnerScript.switchFlashPool[i] == switchFlash) {
                CogInnerScript.switchFlashPoolState[i] = CogInnerScript.SwitchFlashState.Inactive;
                CogInnerScript.switchFlashPool[i].renderer.enabled = false;
                CogInnerScript.switchFlashPool[i].transform.parent = null;
            }
        }
    }

    private void Start() {
        // Levels above 4 are clamped to 4.
        if (switchLevel > 4) switchLevel = 4;
        wasOriginallyAStarSwitch = tag.Equals("Switch_Star");
        deactivateSwitch();
    }

    private void OnTriggerEnter(Collider other) {
        // The hit is ignored unless the switch is unflipped and available and the collider is a
        // ball whose state is Active.
        if (isFlipped || !isAvailable || !other.tag.Equals("Ball") || 
            other.GetComponent<BallScript>().GetBallState() != BallState.Active) {
            return;
        }

        CogInnerScript cog = CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>();

        // Flip the switch and update mesh
        if (tag.Equals("Switch_Star") &&
            !cog.isTimeAttackEnabled) {
            GetComponent<TPMeshTexture>().texture = "switch_on_star.png";

            cog.starStates[starOrder] = CogInnerScript.StarState.Collected;

            // Counts all collected stars, including this one, to pick the star icon and the last
            // playSFX argument. For example, 2 collected stars use StarIcon1's audio and give 0.95
            // + 0.05 * 2 = 1.05.
            int numStarsGained = 0;
            for (int i = 0; i < CogInnerScript.cNumOfStars; i++) {
                if (cog.starStates[i] == CogInnerScript.StarState.Collected) {
                    numStarsGained++;
                }
            }

            SFXControllerScript.instance.playSFX(AudioSFX.StarGained,
                GameObject.Find("StarIcon" + (numStarsGained - 1)).audio,
                0.95f + 0.05f * numStarsGained);
        } else {
            // A star switch that was retagged after running out, outside time attack, shows the
            // expired star texture. Every other switch, including star-tagged ones in time attack,
            // shows its level texture, such as switch_on_2.png.
            GetComponent<TPMeshTexture>().texture = wasOriginallyAStarSwitch && !cog.isTimeAttackEnabled ? "switch_on_star_expired.png" : "switch_on_" + switchLevel + ".png";
            SFXControllerScript.instance.playSFX(AudioSFX.SwitchHit);
        }

        GetComponent<TPMeshTexture>().applayUV();

        // This must be set before the level scan below, so that this switch counts as flipped when
        // its level is checked.
        isFlipped = true;

        CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>().switchActivated();
        
        addSwitchFlash(gameObject);

        // Only a star-tagged switch outside time attack earns the yellow light, the larger radius
        // and the star effects.
        bool canGiveBonusForStarSwitch = !cog.isTimeAttackEnabled && tag.Equals("Switch_Star");

        foreach (Transform child in other.transform) {
            if (child.gameObject.name.Equals("BallRadialLight")) {
                Light2D ballLight = child.GetComponent<Light2D>();

                Color lightColor = new Color(1, 1, 1, 0.25f);
                if (canGiveBonusForStarSwitch) {
                    lightColor = new Color(1, 1, 0, 0.25f);
                }
                ballLight.LightColor = lightColor;

                float targetRadius = canGiveBonusForStarSwitch ? 6.5f : 4f;
                // The light radius is only ever raised, so a white hit after a yellow one keeps
                // the larger 6.5 radius.
                if (ballLight.LightRadius < targetRadius) {
                    ballLight.LightRadius = targetRadius;
                }
                break;
            }
        }

        // Handle the bonus that comes with switching on a star switch.
        if (canGiveBonusForStarSwitch) {
            CogGameplayCameraScript.showStarObtained(transform.position);
            CogInnerScript.addStarParticles(gameObject);
        }

        System.Collections.ArrayList switches = new System.Collections.ArrayList();
        // FindGameObjectsWithTag returns only active objects, so inactive switches take no part in
        // unlocking levels.
        foreach (GameObject curSwitch in GameObject.FindGameObjectsWithTag("Switch")) {
            switches.Add(curSwitch);
        }
        foreach (GameObject starSwitch in GameObject.FindGameObjectsWithTag("Switch_Star")) {
            switches.Add(starSwitch);
        }

        // if we are not the first switch
        if (switchLevel > 0) {
            GameObject curSwitch;

            // For example, flipping one of two level 2 switches leaves this false until the second
            // one is flipped.
            bool goToNextSwitchLevel = true;
            // for each switch
            for (int i = 0; i < switches.Count; i++) {
                curSwitch = (GameObject)switches[i];
                SwitchScript curSwitchScript = curSwitch.GetComponent<SwitchScript>();

                // if the switch is of the same level as the switch that is being flipped and the switch has not yet been flipped
                if (curSwitchScript.switchLevel == switchLevel && curSwitchScript.isFlipped == false) {
                    // then the next level of switches is not quite ready
                    goToNextSwitchLevel = false;
                    break;
                }
            }

            // if we are to go to next switch level
            if (goToNextSwitchLevel) {
                // for each switch
                for (int i = 0; i < switches.Count; i++) {
                    curSwitch = (GameObject)switches[i];
                    SwitchScript curSwitchScript = curSwitch.GetComponent<SwitchScript>();

                    // if this switch is the correct order
                    if (curSwitchScript.switchLevel != switchLevel + 1) {
                        continue;
                    }

                    if (!curSwitch.tag.Equals("Switch_Star")) {
                        // A plain-tagged switch that began as a star gets the expired star texture
                        // outside time attack. Star-tagged switches get the star texture outside
                        // time attack and the level texture inside it.
                        curSwitch.GetComponent<TPMeshTexture>().texture = curSwitchScript.wasOriginallyAStarSwitch && !cog.isTimeAttackEnabled ? "switch_off_star_expired.png" : "switch_off_" + curSwitchScript.switchLevel + ".png";
                    } else {
                        curSwitch.GetComponent<TPMeshTexture>().texture = !cog.isTimeAttackEnabled ? "switch_off_star.png" : "switch_off_" + (switchLevel + 1) + ".png";
                    }
                    curSwitch.GetComponent<TPMeshTexture>().applayUV();
                   
                    curSwitchScript.isAvailable = true;

                    // No sound as this got really annoying, I think there is enough cues as to when pairs of switches became available.
                }

                // This runs once per completed level, even when no switches exist one level up,
                // such as after level 4.
                CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>().currentSwitchLevel++;
            }
        }
    }

    public void deactivateSwitch() {
        // Only levels 0 and 1 start out available. Higher levels get their disabled texture until
        // a completed level unlocks them.
        isAvailable = switchLevel <= 1;

        if (isAvailable) {
            CogInnerScript cog = CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>();
            if (tag.Equals("Switch_Star") && !cog.isTimeAttackEnabled) {
                GetComponent<TPMeshTexture>().texture = "switch_off_star.png";
            } else {
                GetComponent<TPMeshTexture>().texture = "switch_off_" + switchLevel + ".png";
            }
        } else if (switchLevel > 1) {
            GetComponent<TPMeshTexture>().texture = "switch_disabled_" + switchLevel + ".png";
        }

        GetComponent<TPMeshTexture>().applayUV();
        isFlipped = false;

        timeActivated = 0;
    }

    public void starSwitchOutOfTime() {
        CogInnerScript cog = CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>();

        // If the time attack mode is enabled then there are no star switches, just return.
        if (cog.isTimeAttackEnabled) {
            return;
        }

        // An available switch at level 0 or at the cog's current level shows the expired texture;
        // other available switches show their disabled texture. An unavailable switch keeps its
        // texture, but applayUV still runs.
        if (isAvailable) {
            if (switchLevel == 0 || switchLevel == cog.currentSwitchLevel) {
                GetComponent<TPMeshTexture>().texture = "switch_off_star_expired.png";
            } else {
                GetComponent<TPMeshTexture>().texture = "switch_disabled_" + switchLevel + ".png";
            }
        }
        GetComponent<TPMeshTexture>().applayUV();
        // After the retag, OnTriggerEnter takes its non-star branch for this switch, and the level
        // scans find it under the "Switch" tag.
        gameObject.tag = "Switch";
    }
}
