/*
 * Holds references to audio clips as public fields of a Unity component, with no playback logic of
 * its own.
 */
using UnityEngine;

namespace Runner.Music
{
	/// <summary>
	/// As a MonoBehaviour it must sit on a GameObject; Unity serializes its public AudioClip
	/// fields, so each clip is assigned in the Inspector and reads as null if left empty.
	/// </summary>
	public class SoundsContainer : MonoBehaviour 
	{        
        /// <summary>
        /// Renaming a field loses its saved assignment unless the old name is kept with
        /// FormerlySerializedAs.
        /// </summary>
        public AudioClip MusicMainMenu;
        public AudioClip MusicGame;
        public AudioClip ButtonGeneralClick;
        public AudioClip ButtonOtherClick;
        public AudioClip GetSomething;
        public AudioClip GetBonus;
        public AudioClip MissionDone;
        public AudioClip MissionMultipler;
        public AudioClip NewRecord;
        public AudioClip MissionDoneInGame;
        public AudioClip BonusExpired;
        public AudioClip BikeLanding;
        public AudioClip BikeStart;
        public AudioClip BikeCrash;
        public AudioClip BikeCrashScream;
        public AudioClip BikeScratchIn;
        public AudioClip BikeScratchOutMovingCar;
        public AudioClip BikeScratchOut;
        public AudioClip BikeJump;
        public AudioClip BikeRocketJump;
        public AudioClip BikeMove;
        public AudioClip HeartBeat;
        public AudioClip BusEngine;
        public AudioClip HornSmall;
        public AudioClip HornMiddle;
        public AudioClip HornHard;
        public AudioClip GetCoin;
        public AudioClip BoxOpen;
        public AudioClip HeroOpen;
        public AudioClip HeroDissap;
        public AudioClip ItemDissap;
        public AudioClip BoxAppear;
        public AudioClip MotorcycleStart;
        public AudioClip MotorcycleLoop;
        public AudioClip MotorcycleCrash;
        /// <summary>
        /// A newly added field starts unassigned on every existing instance.
        /// </summary>
        public AudioClip Superbonus;
	}
}
