/*
 * Plays, checks and stops sound effects on a Unity AudioSource, defaulting to the main camera's
 * source and choosing clips by AudioSFX value. Awake registers the static instance and keeps it
 * across scene loads; each call first consults the saved mute setting.
 */
using UnityEngine;

public class SFXControllerScript : MonoBehaviour
{
	public static SFXControllerScript instance;
	public AudioClip[] sfxSources;
	
	void Awake(){
		instance = this;
		DontDestroyOnLoad(this);
	}

	public bool toggleSFXIsMuted() {
		bool isMuted = GameSaveManager.toggleSFXMuted ();
		if (isMuted) {
			// Stop all uncontrolled sounds
			AudioSource[] allAudioSources = FindObjectsOfType(typeof( AudioSource )) as AudioSource[];
			foreach(AudioSource audioSource in allAudioSources) {
				// Sources on an object named "MusicController" are skipped, so muting effects
				// leaves music playing.
				if(audioSource.gameObject.name.Equals("MusicController")) {
					continue;
				}
				audioSource.Stop ();
			}
		}
		return isMuted;
	}

	public void playSFX(AudioSFX sfxId, AudioSource audioSource = null, float pitch = 1.0f) {
		if(audioSource == null) {
			audioSource = Camera.main.audio;
		}
		if (GameSaveManager.isSFXMuted () || !audioSource || !instance) {
			return;
		}
		audioSource.pitch = pitch;
		// The enum value is used directly as an array index, so sfxSources must be ordered to
		// match AudioSFX.
		audioSource.clip = instance.sfxSources [(int) sfxId];
		audioSource.Play ();
	}

	public bool isPlaying(AudioSFX sfxId, AudioSource audioSource = null) {
		if(audioSource == null) {
			audioSource = Camera.main.audio;
		}
		if (GameSaveManager.isSFXMuted () || !audioSource || !instance) {
			return false;
		}
		if (audioSource.isPlaying && audioSource.clip == instance.sfxSources [(int) sfxId]) {
			return true;
		}
		return false;
	}

	public void stopSFX(AudioSFX sfxId, AudioSource audioSource = null) {
		if(audioSource == null) {
			audioSource = Camera.main.audio;
		}
		if (GameSaveManager.isSFXMuted () || !audioSource || !instance) {
			return;
		}
		// Stops only when the source currently holds the requested clip, so a different effect on
		// a shared source keeps playing.
		if (audioSource.clip == instance.sfxSources [(int) sfxId]) {
			audioSource.Stop ();
		}
	}
}
