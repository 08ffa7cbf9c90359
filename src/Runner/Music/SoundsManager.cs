/*
 * Plays the game's sound effects and music through one persistent instance that static methods
 * reach through a shared reference, so those methods work only after Start has run on it. Start
 * builds a small pool of AudioSources for one-shot effects, a separate source for coin pickups and
 * one for the motorcycle engine, then starts main menu music on the background source. One-shot
 * effects take an idle pooled source or stop and reuse the first one, while engine and horn sounds
 * loop on a source the caller supplies. The sound and music switches are read from and written to
 * DataManager.applicationSettings, and changing them stops or restarts the matching sources. The
 * engine plays a start clip, then a looped clip that a coroutine fades to half volume, and the
 * pause, resume and stop calls steer that coroutine through a shared state field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Runner.Music
{
	public class SoundsManager : MonoBehaviour
	{

		/// <summary>
		/// Stages of the engine-loop fade: NOT_FADED waits for the loop clip to start, IN_PROGRESS
		/// lowers the volume, PAUSED holds the fade, and FADED ends the coroutine.
		/// </summary>
		enum LoopedMoto
		{
			NOT_FADED,
			IN_PROGRESS,
			PAUSED,
			FADED,
		}

		/// <summary>
		/// Set by the first instance to reach Start; every static method dereferences it, so
		/// calling one earlier throws a NullReferenceException.
		/// </summary>
		static SoundsManager sharedInstance;
		static SoundsContainer soundsContainer;
		public AudioSource backgroundMusic;

		/// <summary>
		/// Number of pooled sources Start creates; at most this many one-shot effects overlap, and
		/// one more cuts off the source at index 0.
		/// </summary>
		public int                       poolAudioCount = 4;
		static AudioSource               shieldBikeAudioSource;
		/// <summary>
		/// Music position saved when music stops; ResumeMusic and the music switch resume from it,
		/// and PlayMusic resets it to 0.
		/// </summary>
		float                            musicStopTime;

		[HideInInspector]
		public List<AudioSource>         poolAudioSource;

		[HideInInspector]
		public AudioSource coinsSoundAudioSource;
		private int m_currentCoinClipIndex = 0;
		/// <summary>
		/// Largest gap in seconds between coin pickups that still extends the pitch chain; it only
		/// matters when larger than delayBetweenNearestCoinsSounds, because any pickup that gets
		/// past that throttle comes at least that long after the last one.
		/// </summary>
		public float switchCoinClipLatency;
		private float lastGotCoinClipTime = 0;
		public float delayBetweenNearestCoinsSounds = 0.1f;
		/// <summary>
		/// Shared between PlayLoopedMotoCoroutine and the pause, resume and stop methods, which
		/// steer the running fade by writing it.
		/// </summary>
		LoopedMoto volumeFaded;

		private void InitCoinSounds()
		{
			// Coins use their own source so rapid pickups leave the pool free and the climbing
			// pitch affects no other effect.
			coinsSoundAudioSource = gameObject.AddComponent<AudioSource>();
			coinsSoundAudioSource.dopplerLevel = 0f;
		}

		public static void PlayCollectCoinSound()
		{
			sharedInstance.PlayCollectCoin();
		}

		public void PlayCollectCoin()
		{
			if (isSoundEnabled == false)
			{
				return;
			}
			// Pickups inside this window are silent and return before getCoinChainIndex, so they
			// neither extend nor reset the chain.
			if (Time.time - lastGotCoinClipTime < delayBetweenNearestCoinsSounds)
			{
				return;
			}
			// Held as a float so chainIndex / 60 is not integer division.
			float chainIndex = getCoinChainIndex();
			if (chainIndex == 0)
			{
				coinsSoundAudioSource.pitch = 1;
			}
			else 
			{
				// Pitch grows by the whole index on each pickup, so it rises faster as the chain
				// lengthens: indices 1, 2, 3 give 1 + 1/60 + 2/60 + 3/60 = 1.1. The limit is
				// checked before adding, so pitch can end slightly above 3.
				if (coinsSoundAudioSource.pitch < 3)
				{
					coinsSoundAudioSource.pitch += chainIndex / 60;
				}
			}
			// PlayOneShot lets overlapping coin sounds share this one source.
			coinsSoundAudioSource.PlayOneShot(soundsContainer.GetCoin);

		}

		/// <summary>
		/// Returns the chain index. Pickups closer together than switchCoinClipLatency
		/// count up, and a longer gap resets the index to 0. Every call restarts the timing window.
		/// </summary>
		private int getCoinChainIndex(bool switchToTheNext = true)
		{
			float time = Time.time;
			// With switchToTheNext false the index resets to 0 whatever the gap.
			if (switchToTheNext && (time - lastGotCoinClipTime) < switchCoinClipLatency)
			{
				m_currentCoinClipIndex++;
			}
			else 
			{
				m_currentCoinClipIndex = 0;
			}
			lastGotCoinClipTime = Time.time;
			return m_currentCoinClipIndex;
		}
		
		void Start()
		{
			// A copy created later, for example by loading a scene that contains this object
			// again, removes itself and keeps the persistent instance.
			if (sharedInstance != null && sharedInstance != this)
			{
				Destroy(gameObject);
				return;
			}
			
			sharedInstance                         = this;

			// Writing the saved values back through the setters also applies their side effects,
			// such as stopping pooled sources when sound is off.
			SetSoundState                          = DataManager.applicationSettings.isSoundEnabled;
			SetMusicState                          = DataManager.applicationSettings.isMusicEnabled;
			soundsContainer                        = GetComponent<SoundsContainer>();
			InitCoinSounds();
			for (int index = 0; index < poolAudioCount; index++)
			{
				poolAudioSource.Add(gameObject.AddComponent<AudioSource>());
			}



			// The clip is set even when PlayMusic returns early with music off, so enabling music
			// later reaches the last branch of SetMusicState and plays the menu clip from
			// musicStopTime, 0.
			backgroundMusic.clip                   = soundsContainer.MusicMainMenu;
			PlayMusic(soundsContainer.MusicMainMenu);
			shieldBikeAudioSource                  = gameObject.AddComponent<AudioSource>();
			shieldBikeAudioSource.playOnAwake      = false;


			
			// Keeps the pool, engine source and music alive across scene loads.
			DontDestroyOnLoad(gameObject);
		}

		public static void PlaySoundButtonClick()
		{
			sharedInstance.PlaySound(soundsContainer.ButtonGeneralClick);
		}

		public static void PlaySoundButtonOtherClick()
		{
			sharedInstance.PlaySound(soundsContainer.ButtonOtherClick);
		}

		public static void PlaySoundBonusExpired()
		{
			sharedInstance.PlaySound(soundsContainer.BonusExpired);
		}

		public static void PlaySoundGetSomething()
		{
			sharedInstance.PlaySound(soundsContainer.GetSomething);
		}

        public static void PlaySoundGetSomethingHalfVolume()
        {
            // Only this call plays the clip at half volume; PlaySound sets the volume again on
            // each use, so the next effect on that source is back at 1.
            sharedInstance.PlaySound(soundsContainer.GetSomething, null, false, 0.5f);
        }
		
		public static void PlaySoundGetBonus()
		{
			sharedInstance.PlaySound(soundsContainer.GetBonus);
		}

		public static void PlaySoundMissionDone()
		{
			sharedInstance.PlaySound(soundsContainer.MissionDone);
		}

		public static void PlaySoundMissionMultipler()
		{
			sharedInstance.PlaySound(soundsContainer.MissionMultipler);
		}

		public static void PlaySoundNewRecord()
		{
			sharedInstance.PlaySound(soundsContainer.NewRecord);
		}

		public static void StopSoundNewRecord()
		{
			sharedInstance.StopSound(soundsContainer.NewRecord);
		}

		public static void PlaySoundMissionDoneInGame()
		{
			sharedInstance.PlaySound(soundsContainer.MissionDoneInGame);
		}

		public static void PlaySoundHeartBeat(float pitch)
		{
			sharedInstance.PlaySound(soundsContainer.HeartBeat, pitch);
		}

		public static void PlaySoundBikeLanding()
		{
			sharedInstance.PlaySound(soundsContainer.BikeLanding);
		}
		
		public static void PlaySoundBikeCrash(bool isMovingCar)
		{
            // About 45% of crashes play BikeCrash and the rest the scream.
            if (Random.Range(0f, 1f) < 0.45f)
            {
                sharedInstance.PlaySound(soundsContainer.BikeCrash);
            }
            else
            {
                sharedInstance.PlaySound(soundsContainer.BikeCrashScream);
            }

			// The scratch-out goes with the music switch, so it passes Immediately true to play
			// even when sound effects are off.
			if (isMusicEnabled && !TutorialManager.TutorialGame)
			{
			    if (isMovingCar)
			    {
					sharedInstance.PlaySound(soundsContainer.BikeScratchOutMovingCar, null, true);
			    }
			    else
			    {
					sharedInstance.PlaySound(soundsContainer.BikeScratchOut, null, true);
			    }
			}

		}
		
		public static void PlaySoundBikeStart()
		{
			sharedInstance.PlaySound(soundsContainer.BikeStart);
		}
		
		public static void PlaySoundSuperBonus()
		{
			sharedInstance.PlaySound(soundsContainer.Superbonus);
		}

		public static void PlaySoundOpenBox()
		{
			sharedInstance.PlaySound(soundsContainer.BoxOpen);
		}

		public static void PlaySoundItemDissap()
		{
			sharedInstance.PlaySound(soundsContainer.ItemDissap);
		}

		public static void PlaySoundBoxAppear()
		{
			sharedInstance.PlaySound(soundsContainer.BoxAppear);
		}

		public static void PlaySoundHeroOpen()
		{
			sharedInstance.PlaySound(soundsContainer.HeroOpen);
		}

		public static void PlaySoundHeroDissap()
		{
			sharedInstance.PlaySound(soundsContainer.HeroDissap);
		}

		public static void PlaySoundBikeRescuration()
		{
		    if (isMusicEnabled)
		    {
			    sharedInstance.PlaySound(soundsContainer.BikeScratchIn, null, true);
                // Game music resumes from musicStopTime once the scratch-in clip has had time to
                // finish.
                sharedInstance.StartPlayMusic(soundsContainer.BikeScratchIn.length);
		    }
		}

        public void StartPlayMusic(float delay)
        {
            StartCoroutine(StartPlayMusicCorutinue(delay));
        }

        IEnumerator StartPlayMusicCorutinue(float delay)
        {
            yield return new WaitForSeconds(delay);
            ResumeGameMusic();
        }

		public static void PlaySoundBikeJump()
		{
			sharedInstance.PlaySound(soundsContainer.BikeJump);
		}

		public static void PlaySoundBikeRocketJump()
		{
			sharedInstance.PlaySound(soundsContainer.BikeRocketJump);
		}

		public static void PlaySoundBikeMove()
		{
			sharedInstance.PlaySound(soundsContainer.BikeMove);
		}
		
		/// <summary>
		/// The caller's source loops the clip until the caller stops it; the pool is not used.
		/// </summary>
		public static void PlaySoundBusEngine(AudioSource source)
		{
            sharedInstance.PlaySound(soundsContainer.BusEngine, source);
        }
		
		public static void PlaySoundHornSmall(AudioSource source)
		{
            sharedInstance.PlaySound(soundsContainer.HornSmall, source);
		}
		
		public static void PlaySoundHornMiddle(AudioSource source)
		{
            sharedInstance.PlaySound(soundsContainer.HornMiddle, source);
		}
		
		public static void PlaySoundHornHard(AudioSource source)
		{
            sharedInstance.PlaySound(soundsContainer.HornHard, source);
		}

        /// <summary>
        /// Pitch is set after Play and applies to the clip already playing; a null source means
        /// sound is off and nothing plays.
        /// </summary>
        private void PlaySound(AudioClip clip, float pitch)
        {
            AudioSource audioSource = PlaySound(clip);
            if (audioSource != null)
            {
                audioSource.pitch = pitch;
            }
        }
		
	    /// <summary>
	    /// With sound off, returns null unless Immediately is true. With no source given, plays
	    /// once on a pooled source at the given volume; with a source given, loops on it and leaves
	    /// its volume as it was.
	    /// </summary>
	    private AudioSource PlaySound(AudioClip clip, AudioSource audioSource = null, bool Immediately = false, float volume = 1f)
		{
		    if (isSoundEnabled == false && Immediately == false)
                return null;
		    AudioSource audioSourceUsefull = null;
		    if (audioSource == null)
		    {
		        // The loop has no break, so it keeps the last idle source in the list, not the
		        // first.
		        foreach (AudioSource source in poolAudioSource)
		        {
		            if (!source.isPlaying)
		                audioSourceUsefull = source;
		        }
		        if (audioSourceUsefull == null)
		        {
		            // With every pooled source busy, the effect at index 0 is cut off to make
		            // room.
		            audioSourceUsefull = poolAudioSource[0];
		            audioSourceUsefull.Stop();
		        }
		    }
		    else
		    {
		        audioSourceUsefull               = audioSource;
		        audioSourceUsefull.clip          = clip;
		        audioSourceUsefull.pitch         = 1;
		        audioSourceUsefull.dopplerLevel  = 0;
		        audioSourceUsefull.loop          = true;
		        audioSourceUsefull.Play();
		        return audioSourceUsefull;
		    }

		        audioSourceUsefull.volume       = volume;
            audioSourceUsefull.loop         = false;
            audioSourceUsefull.pitch        = 1;
            audioSourceUsefull.clip         = clip;
            audioSourceUsefull.Play();
            return audioSourceUsefull;
		}

		public void StopSound(AudioClip clip)
		{
			foreach (AudioSource iPoolAudioSource in poolAudioSource)
			{
				// Matching is by clip name, so every pooled source playing a clip of that name
				// stops.
				if (iPoolAudioSource.isPlaying && iPoolAudioSource.clip.name == clip.name)
				{
					iPoolAudioSource.Stop();
				}
			}
		}

		public static bool isSoundEnabled
		{
			get
			{
				return DataManager.applicationSettings.isSoundEnabled;
			}
		}

		public static void StopAllSounds()
		{
		    // The coin source and background music are not stopped here.
		    if (sharedInstance.poolAudioSource == null) return;
			foreach (AudioSource iPoolAudioSource in sharedInstance.poolAudioSource)
			{
				if (iPoolAudioSource.isPlaying)
				{
					iPoolAudioSource.Stop();
				}
			}
			
			if (shieldBikeAudioSource.isPlaying)
			{
				shieldBikeAudioSource.Stop();
			}
		}

		public static bool isSoundPlaying()
		{
			// Checks only the pool, not the coin, engine or music sources.
			foreach (AudioSource iPoolAudioSource in sharedInstance.poolAudioSource)
			{
				if (iPoolAudioSource.isPlaying)
				{
					return true;
				}
			}
			return false;
		}

		public static bool SetSoundState
		{
			set
			{
				DataManager.applicationSettings.isSoundEnabled = value;

				if (value == false)
				{
					foreach (AudioSource iPoolAudioSource in sharedInstance.poolAudioSource)
					{
						iPoolAudioSource.Stop();
					}
				}
				// The engine sound follows the switch only while the player has a shield.
				SetShieldSoundState(value);
			}
		}

		static void SetShieldSoundState(bool isSoundEnabled)
		{
			if (DataManager.playerState.IsShield == false)
				return;
			if (isSoundEnabled)
			{
                PlaySoundMotoWithoutStart();
			}
			else
			{
				StopSoundMoto();
			}
		}

        public static void PlaySoundMoto()
        {
            sharedInstance.playSoundMoto();
        }

        public static void PlaySoundMotoWithoutStart()
        {
            sharedInstance.playSoundMoto(false);
        }

        void playSoundMoto(bool playWithStart = true)
		{
			if (isSoundEnabled == false)
				return;
			// Restores full volume after an earlier fade or after StopSoundMoto set it to 0.
			shieldBikeAudioSource.volume = 1f;
			if (playWithStart)
			{
				shieldBikeAudioSource.clip                          = soundsContainer.MotorcycleStart;
				shieldBikeAudioSource.loop                          = false;
				shieldBikeAudioSource.Play();
			}
			// The string form is needed to stop a coroutine started by name; restarting it begins
			// the fade again from the new volume.
			StopCoroutine("PlayLoopedMotoCoroutine");
			StartCoroutine("PlayLoopedMotoCoroutine");
		}

        IEnumerator PlayLoopedMotoCoroutine()
        {
            // A fade already running was stopped by playSoundMoto; this one starts over.
            volumeFaded = LoopedMoto.NOT_FADED;
            float volumeValue = shieldBikeAudioSource.volume;
            float fadeValue = 0.5f;
            float fadeTime = 4f;
            float fadeFrequency = 0.1f;
            // 0.5 / 4 * 0.1 = 0.0125 per 0.1 s tick, so fading from 1 down to 0.5 takes 40 ticks,
            // about 4 seconds.
            float fadeStep = fadeValue / fadeTime * fadeFrequency;

            while (volumeFaded != LoopedMoto.FADED)
            {
                switch (volumeFaded)
                {
                    case LoopedMoto.FADED:
                        break;
                    case LoopedMoto.NOT_FADED:
                        // The source stops being busy when the start clip ends, or at once without
                        // one; the loop clip starts only while the game is being played.
                        if (GameManager.isGamePlaying() && !shieldBikeAudioSource.isPlaying)
                        {
                            shieldBikeAudioSource.clip = soundsContainer.MotorcycleLoop;
                            shieldBikeAudioSource.loop = true;
                            shieldBikeAudioSource.time = 0;
                            shieldBikeAudioSource.Play();
                            volumeFaded = LoopedMoto.IN_PROGRESS;
                        }
                        yield return new WaitForEndOfFrame();
                        break;
                    case LoopedMoto.IN_PROGRESS:
                        volumeValue -= fadeStep;
                        if (volumeValue <= fadeValue)
                        {
                            volumeFaded = LoopedMoto.FADED;
                            volumeValue = fadeValue;
                        }
                        else
                        {
                            shieldBikeAudioSource.volume = volumeValue;
                            yield return new WaitForSeconds(fadeFrequency);
                        }
                        break;
                    // Waits a frame at a time until ResumeSoundMoto moves the state back to
                    // IN_PROGRESS.
                    case LoopedMoto.PAUSED:
                        yield return null;
                        break;
                    default:
                        break;
                }
            }
        }

        public static void ResumeSoundMoto()
        {
            // Only a paused fade is resumed; the source plays whatever the state.
            if (sharedInstance.volumeFaded == LoopedMoto.PAUSED) { sharedInstance.volumeFaded = LoopedMoto.IN_PROGRESS; }
            shieldBikeAudioSource.Play();
        }

        public static void PauseSoundMoto()
        {
            if (sharedInstance.volumeFaded == LoopedMoto.IN_PROGRESS) { sharedInstance.volumeFaded = LoopedMoto.PAUSED; }
            shieldBikeAudioSource.Pause();
        }

		public static void StopSoundMoto()
		{
		    // FADED makes the coroutine exit at its next loop check.
		    sharedInstance.volumeFaded = LoopedMoto.FADED;
            shieldBikeAudioSource.volume = 0;

            shieldBikeAudioSource.Stop();
		}
		
		public static void PlaySoundMotocycleCrash()
		{
			sharedInstance.PlaySound(soundsContainer.MotorcycleCrash);
		}


		public static bool isMusicEnabled
		{
			get
			{
				return DataManager.applicationSettings.isMusicEnabled;
			}
		}

		public static bool isMusicPlaying()
		{
			return sharedInstance.backgroundMusic.isPlaying;
		}

		public static bool SetMusicState
		{
			set
			{
				// Written first because PlayMusic, reached through PlayGameMusic and
				// PlayMainMenuMusic, reads this setting and would otherwise return early.
				DataManager.applicationSettings.isMusicEnabled = value;
				
				if (value)
				{
					// On pause the game clip is loaded and, after the game ends, the menu clip;
					// otherwise the current clip resumes from the saved position.
					if (GameManager.gameState == GameManager.GameStateEnum.OnPause && sharedInstance.backgroundMusic.clip != soundsContainer.MusicGame)
					{
						PlayGameMusic();
					}
					else if (GameManager.gameState == GameManager.GameStateEnum.OnGameFinished && sharedInstance.backgroundMusic.clip != soundsContainer.MusicMainMenu)
					{
						PlayMainMenuMusic();
					}
					else
					{
						sharedInstance.backgroundMusic.time = sharedInstance.musicStopTime;
						sharedInstance.backgroundMusic.Play();
					}
				}
				else
				{
					// The position is kept so that enabling music again resumes from the same
					// point; music already stopped keeps the position saved then.
					if (sharedInstance.backgroundMusic.isPlaying)
						sharedInstance.musicStopTime = sharedInstance.backgroundMusic.time;
					sharedInstance.backgroundMusic.Stop();
				}
			}
		}

		public static void PlayMainMenuMusic()
		{
			sharedInstance.PlayMusic(soundsContainer.MusicMainMenu);
		}

		public static void PlayGameMusic()
		{
			sharedInstance.PlayMusic(soundsContainer.MusicGame);
		}

        public static void ResumeGameMusic()
        {
            sharedInstance.ResumeMusic();
        }

		public static void StopMusic()
		{
			sharedInstance.StopPlayingMusic();
		}

        void ResumeMusic()
        {
            backgroundMusic.Play();
            // The position is set after Play, resuming from musicStopTime.
            backgroundMusic.time = musicStopTime;
        }

		void PlayMusic(AudioClip clip)
		{
			if (isMusicEnabled == false)
				return;
			// Asking for the clip already playing does not restart it.
			if (backgroundMusic.clip == clip && backgroundMusic.isPlaying)
			{
				return;
			}
			
			backgroundMusic.clip                    = clip;
			// A new clip starts from 0, and clearing musicStopTime keeps a later resume from using
			// the old clip's position.
			backgroundMusic.time                    = musicStopTime = 0.0f;
			backgroundMusic.Play();
		}
		
		void StopPlayingMusic()
		{
			// Music already stopped keeps the position saved when it stopped.
			if (backgroundMusic.isPlaying == false)
				return;
			musicStopTime                           = backgroundMusic.time;
			backgroundMusic.Stop();
		}
	}
}
