/*
 * Plays one looping background track at a time on this object's AudioSource and persists across
 * scene loads as a static singleton. The clip comes from musicSources, indexed by the AudioMusic
 * value. playMusic either swaps the clip at once or arms a fade. Update then multiplies the volume
 * down by fadeSpeed each frame, calls playMusic with the queued track once the volume drops below
 * 0.01, and afterwards eases the volume back up to normalMusicVolume. Mute toggling goes through
 * GameSaveManager and pauses or resumes the current track.
 */
using UnityEngine;

public class MusicControllerScript : MonoBehaviour
{
	public const float normalMusicVolume = 0.2f;

	public static MusicControllerScript instance;
	
	public AudioClip[] musicSources;

	enum FadeState
	{
		Playing,
		FadingDown
	}
	FadeState fadeState;

	AudioMusic nextTrack = AudioMusic.None;
	AudioMusic currentId;
	
	float fadeSpeed = 0.8f;

	bool isPlatformBackgroundMusicPlaying = false;
	
	void Awake()
	{
		// Set the singleton instance
		instance = this;
		
		currentId = AudioMusic.MainMenu;
		
		// Set the clip to play the first track by default
		instance.audio.clip = instance.musicSources[(int)currentId];
		instance.audio.loop = true;
		instance.audio.volume = normalMusicVolume;

		DontDestroyOnLoad(this);
	}


	// Update is called once per frame
	void Update ()
	{
		if (fadeState == FadeState.FadingDown)
		{
			// The volume decays geometrically: at 0.8 it falls from 0.2 to below 0.01 in 14
			// frames, and at the slow-fade default of 0.999 it takes about 2,995 frames.
			instance.audio.volume *= fadeSpeed;
			if (instance.audio.volume < 0.01f)
			{
				// If playMusic returns early here, for example when music is muted, fadeState
				// stays FadingDown and the volume keeps shrinking each frame.
				playMusic(nextTrack);
			}
		}
		else if (fadeState == FadeState.Playing)
		{
			if (instance.audio.volume < normalMusicVolume)
			{
				// The volume rises 1% per frame and snaps to full once it passes 0.15; from the
				// 0.05 floor that playMusic sets, this takes 111 frames.
				instance.audio.volume *= 1.01f;

				if (instance.audio.volume > normalMusicVolume * 0.75f)
				{
					instance.audio.volume = normalMusicVolume;
				}
			}
		}
	}

	public bool toggleMusicIsMuted()
	{
		bool isNowMuted = GameSaveManager.toggleMusicMuted();

		if (isNowMuted)
		{
			pauseMusic();
		}
		else
		{
			playMusic(currentId);
		}

		return isNowMuted;
	}

	public void pauseMusic()
	{
		instance.audio.Pause();
	}

	public void startSlowFadeOut(float speed = 0.999f)
	{
		fadeSpeed = speed;
		fadeState = FadeState.FadingDown;
		nextTrack = AudioMusic.None;
	}

	public void playMusic(AudioMusic musicId, bool shouldFadeOut = false)
	{
		if (GameSaveManager.isMusicMuted() || isPlatformBackgroundMusicPlaying || !instance || !instance.audio || (int)musicId > instance.musicSources.Length-1)
		{
			return;
		}

		fadeState = FadeState.Playing;
		// The 0.05 floor matters because the fade-in in Update multiplies the volume, so a volume
		// of zero would never rise.
		instance.audio.volume = Mathf.Clamp(instance.audio.volume, 0.05f, normalMusicVolume);

		// Is this song already playing?
		if (musicId == currentId)
		{
			// Only play it if it isn't already (for example, after pausing then unpasuing)
			if (!instance.audio.isPlaying)
			{
				if (shouldFadeOut)
				{
					fadeSpeed = 0.8f;
					fadeState = FadeState.FadingDown;
					nextTrack = musicId;
				}
				else
				{
					nextTrack = AudioMusic.None;
					instance.audio.volume = normalMusicVolume;
					instance.audio.Play();
				}
			}
		}
		else
		{
			if (shouldFadeOut)
			{
				fadeSpeed = 0.8f;
				fadeState = FadeState.FadingDown;
				nextTrack = musicId;
			}
			else
			{	
				currentId = musicId;
				nextTrack = AudioMusic.None;
				instance.audio.volume = normalMusicVolume;
				instance.audio.Stop();
				instance.audio.clip = instance.musicSources[(int)currentId];
				instance.audio.Play();
			}
		}
	}
}
