/*
 * Runs the timed pickup boosts of a run: double score, magnet, high jump and a fuel-limited shield
 * ride. CollectedObjectsManager turns rune weights from Settings into cumulative spawn thresholds,
 * registers one progress object per boost type, and ticks each of them every 0.07 seconds while
 * play or the tutorial runs. Game manager events fan out to pause, resume, respawn and shutdown
 * calls on all four. Each progress class keeps its active flag and start time in
 * DataManager.playerState, so UpdateBeforePause and UpdateAfterPause must run in pairs: between
 * them the start time holds remaining seconds. The shield also drives a five-second cooldown fill
 * and blink on the manager, coordinated through InCD.
 */
using UnityEngine;
using System.Collections;
using Runner.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Runner.Missions;
using Runner.Music;
using Runner.GameWorld.ObjectPool;
using Runner.PersonController;

namespace Runner.CollectedObjects
{
	public class CollectedObjectsManager : MonoBehaviour
	{
		/// <summary>
		/// Seconds between ticks of BonusCoroutine while play runs.
		/// </summary>
		public const float BONUS_UPDATE_DURATION = 0.07f;

		public Collider[] playerColliders;
		public RuneObject[] possibleRunes;
		public RuneObject prizeCoinsRune;
		public RuneObject[] possibleCoins;
		public RuneObjectDaily[] possibleDailyMissionsRune;
		protected static CollectedObjectsManager _sharedInstance;
		/// <summary>
		/// Sum of all rune weights times 0.01, built by CalculateBonusOccurances and used to turn
		/// each weight into a percentage share.
		/// </summary>
		private float occuranceSum = 0;
		/// <summary>
		/// Shield cooldown marker: BonusCooldownCoroutine sets it to 1, each shield DeactivateBonus
		/// subtracts one, and FillBack reads it when the fill completes.
		/// </summary>
		public int InCD = 0;

		public int OccurancePersent = 50;
		private CollectedObjectWithProgressBase tempBonus;
		/// <summary>
		/// Created in Start, so it is null until Start has run; every boost lookup goes through it.
		/// </summary>
		public Dictionary<BonusType, CollectedObjectWithProgressBase> bonusesOnScreen;

		public static CollectedObjectsManager sharedManager ()
		{
			return _sharedInstance;
		}

		/// <summary>
		/// Reaches through to the DoubleScore progress object, so it only works after Start has
		/// filled bonusesOnScreen.
		/// </summary>
		public static int AdditionalMultiplerOld {
			get	{
				return ((DoubleScoreProgress)_sharedInstance.GetBonusByType (BonusType.DoubleScore)).AdditionalMultiplerOld;
			}
			private set	{
				((DoubleScoreProgress)_sharedInstance.GetBonusByType (BonusType.DoubleScore)).AdditionalMultiplerOld = value;
			}
		}

		void Awake ()
		{
			// Set in Awake so other objects' Start methods already find the shared instance; each
			// coin prefab then gets CreatePool with 200 and is hidden.
			_sharedInstance = this;
			foreach (RuneObject t in possibleCoins)
			{
				t.gameObject.CreatePool (200);
				t.gameObject.SetActive (false);
			}
		}

		private void Start ()
		{
			// InitOccurances must come first, because CalculateBonusOccurances reads the weights
			// it writes.
			InitOccurances ();
			CalculateBonusOccurances ();
			GameManager.OnPause += OnPause;
			GameManager.OnResume += OnResume;
			GameManager.OnRespawn += OnRespawn;
			// Player death is handled like a pause, so remaining boost time is frozen until
			// respawn; restart and game end deactivate every boost, while discarding a save only
			// hides them.
			GameManager.OnPlayerDead += OnPause;
			GameManager.OnRestart += DisableAllBonus;
			GameManager.OnDiscardSave += EndBonusAnimation;
			GameManager.OnGameFinished += DisableAllBonus;

			// Capacity 4 matches the four boost types added below.
			this.bonusesOnScreen = new Dictionary<BonusType, CollectedObjectWithProgressBase> (4);
			this.bonusesOnScreen.Add (BonusType.DoubleScore, new DoubleScoreProgress ());
			this.bonusesOnScreen.Add (BonusType.Magnet, new MagnetProgress ());
			this.bonusesOnScreen.Add (BonusType.Shield, new ShieldProgress ());
			this.bonusesOnScreen.Add (BonusType.HighJump, new HighJumpProgress ());
			StartCoroutine (BonusCoroutine ());
		}

		void InitOccurances ()
		{
			// Each Array.Find matches a rune by exact GameObject name; if no rune has that name,
			// Find returns null and the assignment throws.
			OccurancePersent = Settings.settings.bonusSettings.OccurancePersentCommon;
			Array.Find<RuneObject> (possibleRunes, x => x.name == "BonusDoubleScore").occurancePersent = Settings.settings.bonusSettings.OccurancePersentDoubleScore;
			Array.Find<RuneObject> (possibleRunes, x => x.name == "BonusHightJump").occurancePersent = Settings.settings.bonusSettings.OccurancePersentHightJump;
			Array.Find<RuneObject> (possibleRunes, x => x.name == "BonusMagnet").occurancePersent = Settings.settings.bonusSettings.OccurancePersentMagnet;
			Array.Find<RuneObject> (possibleRunes, x => x.name == "Key").occurancePersent = Settings.settings.bonusSettings.OccurancePersentKey;
			Array.Find<RuneObject> (possibleRunes, x => x.name == "Box").occurancePersent = Settings.settings.bonusSettings.OccurancePersentMagicBox;
			Array.Find<RuneObject> (possibleRunes, x => x.name == "MultiBoost").occurancePersent = Settings.settings.bonusSettings.OccurancePersentMultyBonus;
		}

		void CalculateBonusOccurances ()
		{
			// Builds cumulative thresholds in percent: weights 10 and 30 give occuranceSum 0.4,
			// then 10/0.4 = 25 and 25 + 30/0.4 = 100, so the last rune always ends at 100.
			foreach (RuneObject ro in possibleRunes)
				occuranceSum += ro.occurancePersent;
			occuranceSum *= 0.01f;
				
			// Needs at least one rune in possibleRunes, or the index 0 access throws.
			possibleRunes [0].occuranceCalculateResult = possibleRunes [0].occurancePersent / occuranceSum;
			for (int n = 1, size = possibleRunes.Length; n < size; n++)
				possibleRunes [n].occuranceCalculateResult = possibleRunes [n - 1].occuranceCalculateResult + possibleRunes [n].occurancePersent / occuranceSum;
		}

		public void BonusCooldownCoroutine ()
		{
			// FillBack is started by its name string so StopCalculateCD can stop it by the same
			// string; Blink runs alongside it.
			InCD = 1;
			StartCoroutine ("FillBack");
			StartCoroutine (Blink ());
		}

		public void AdaptationAfteTheBike()
		{
			// Called when the shield ride is torn down; the shield flag stays true for one more
			// second before WaitAfterBonus clears it.
			StartCoroutine (WaitAfterBonus ());
		}

		IEnumerator WaitAfterBonus ()
		{
			yield return new WaitForSeconds(1f);
			((ShieldProgress)GetBonusByType (BonusType.Shield)).IsBonusActive = false;
		}


		/// <summary>
		/// Stops the cooldown fill started by name in BonusCooldownCoroutine.
		/// </summary>
		public void StopCalculateCD ()
		{
			StopCoroutine ("FillBack");
		}

		public void ShowShieldWidget ()
		{
			StartCoroutine (ShowWidget ());
		}

		IEnumerator ShowWidget ()
		{
			// Waits frame by frame until the gameplay view reports isAlreadyClosed, then one
			// second more, before showing the shield widget.
			while (!GamePlayView.sharedInstance.isAlreadyClosed) {
				yield return true;
			}
			yield return new WaitForSeconds(1f);
			GamePlayView.sharedInstance.SetActiveStateShield(true);
		}

		IEnumerator Blink ()
		{
			// Fades the cooldown sprite forward and back every 0.35 seconds until progress passes
			// 0.8, and stops at once if the tween is missing.
			while (GamePlayView.sharedInstance.spriteShield.GetCoolDownProgress() <= 0.8f) {
				if (GamePlayView.sharedInstance.spriteShield.tweenAlpha != null)
					GamePlayView.sharedInstance.spriteShield.tweenAlpha.PlayForward ();
				else {
					break;
				}
				yield return new WaitForSeconds(0.35f);
				if (GamePlayView.sharedInstance.spriteShield.tweenAlpha != null)
					GamePlayView.sharedInstance.spriteShield.tweenAlpha.PlayReverse ();
				else {
					break;
				}
				yield return new WaitForSeconds(0.35f);
			}
		}

		IEnumerator FillBack ()
		{
			// Progress rises linearly over 5 seconds: 2 seconds in, deltaTime is 3 and progress is
			// 1 - 3/5 = 0.4; at 5 seconds it reaches 1 and the loop ends.
			float duration = 5;
			float timeStart = Time.time;
			while (GamePlayView.sharedInstance.spriteShield.GetCoolDownProgress () < 1) {
				float deltaTime = duration - (Time.time - timeStart);
				GamePlayView.sharedInstance.spriteShield.SetCoolDownProgress (1 - deltaTime / duration);
				yield return true;
			}
			// InCD still at 1 means no shield deactivation happened during the fill, so the shield
			// is deactivated now, which brings InCD back to 0; otherwise InCD is simply reset to
			// 0.
			if (InCD == 1) {
				sharedManager ().bonusesOnScreen.FirstOrDefault (x => x.Key == BonusType.Shield).Value.DeactivateBonus ();
			} else {
				InCD = 0;
			}
		}

		IEnumerator BonusCoroutine ()
		{
			while (true) {
				// Outside play and the tutorial the loop waits one frame at a time, so ticking
				// restarts within a frame of play resuming.
				if (GameManager.isGamePlaying() || TutorialManager.TutorialGame) {
					foreach (KeyValuePair<BonusType, CollectedObjectWithProgressBase> bonus in bonusesOnScreen) {
						bonus.Value.UpdateBonus ();
					}
					yield return new WaitForSeconds (BONUS_UPDATE_DURATION);
				} else {
					yield return null;
				}
			}
		}

		public void DisableAllBonus ()
		{
			// The multiplier is zeroed first, but an active double score then restores its saved
			// AdditionalMultiplerOld in its own DeactivateBonus, so that saved value is what
			// remains.
			DataManager.playerState.AdditionalMultipler = 0;
			GamePlayView.sharedInstance.SetLabelMultiplerColor (Color.white);
			foreach (KeyValuePair<BonusType, CollectedObjectWithProgressBase> bonus in bonusesOnScreen) {
				bonus.Value.DeactivateBonus ();
			}
		}

		public void EndBonusAnimation ()
		{
			// Only hides the widgets; active flags and start times are left as they are.
			foreach (KeyValuePair<BonusType,CollectedObjectWithProgressBase> bonus in bonusesOnScreen) {
				bonus.Value.SetBonusVisibleState (false);
			}
		}

		private void OnPause ()
		{
			foreach (KeyValuePair<BonusType, CollectedObjectWithProgressBase> bonus in bonusesOnScreen) {
				// Each active boost turns its start time into remaining seconds so paused time
				// does not count against it.
				bonus.Value.UpdateBeforePause ();
			}
		}

		private void CheckBonusState ()
		{
			foreach (var bonus in bonusesOnScreen) {
				bonus.Value.UpdateAfterPause ();
			}
		}

		private void OnResume ()
		{
			CheckBonusState ();
		}

		private void OnRespawn ()
		{
			((ShieldProgress)GetBonusByType (BonusType.Shield)).PreDeactivate ();
			if (!DeathCollisionScript.IngoreDoubleCollisions) {
				CheckBonusState ();
			}
		}

		public void SetBonusActiveState (BonusType type, bool isActive)
		{
			if (isActive) {
				GetBonusByType (type).ActivateBonus ();
			} else {
				GetBonusByType (type).DeactivateBonus ();
			}
		}

		public float GetBonusProgress (BonusType type)
		{
			return GetBonusByType (type).GetBonusProgress ();
		}

		private CollectedObjectWithProgressBase GetBonusByType (BonusType type)
		{
			// Returns null for a type missing from the dictionary, since TryGetValue then writes
			// null into tempBonus.
			bonusesOnScreen.TryGetValue (type, out tempBonus);
			return tempBonus;
		}

		public void OnMultyBonusCollect ()
		{
			StartCoroutine (ActiveMultyCollect ());
		}

		IEnumerator ActiveMultyCollect ()
		{
			// Turns on magnet, double score and high jump 0.1 seconds apart; the shield is not
			// part of this.
			BonusCollectState.ActivateAll ();
			SetBonusActiveState (BonusType.Magnet, true);
			yield return new WaitForSeconds (0.1f);
			SetBonusActiveState (BonusType.DoubleScore, true);
			yield return new WaitForSeconds (0.1f);
			SetBonusActiveState (BonusType.HighJump, true);
		}
	}


	/// <summary>
	/// While active, AdditionalMultipler is raised by the player's multiplier; DeactivateBonus
	/// restores the value saved in AdditionalMultiplerOld.
	/// </summary>
	public class DoubleScoreProgress : CollectedObjectWithProgressBase
	{
		public int AdditionalMultiplerOld;

		/// <summary>
		/// The flag lives in DataManager.playerState, so it is shared with everything else reading
		/// the player state.
		/// </summary>
		public override bool IsBonusActive {
			get {
				return DataManager.playerState.IsDoubleScore;
			}
			set {
				DataManager.playerState.IsDoubleScore = value;
			}
		}

		public override float GetBonusProgress ()
		{
			if (IsBonusActive) {
				// Fraction of time left: start 10, duration 20 and time 15 give (10 + 20 - 15) /
				// 20 = 0.75.
				return (DataManager.playerState.DoubleScoreStartTime + DataManager.playerState.DoubleScoreBoostDuration - Time.time) / DataManager.playerState.DoubleScoreBoostDuration;
			}
			return 0;
		}

		public override void UpdateBonus ()
		{
			if (IsBonusActive) {
				GamePlayView.sharedInstance.UpdateDoubleScoreUIValue ();
				// Expires once start plus duration is reached, in play and in the tutorial alike.
				if (DataManager.playerState.DoubleScoreStartTime + DataManager.playerState.DoubleScoreBoostDuration <= Time.time) {
					SoundsManager.PlaySoundBonusExpired ();
					DeactivateBonus ();
				}
			} else {
				return;
			}
		}

		public override void SetBonusVisibleState (bool isVisible)
		{
			GamePlayView.sharedInstance.SetActiveStateDoubleScoreBonus (isVisible);
		}

		public override void UpdateBeforePause ()
		{
			if (IsBonusActive) {
				// Stores remaining seconds in the start field: start 10, duration 20 and time 25
				// leave 5.
				DataManager.playerState.DoubleScoreStartTime = DataManager.playerState.DoubleScoreStartTime + DataManager.playerState.DoubleScoreBoostDuration - Time.time;
			}
		}

		public override void UpdateAfterPause ()
		{
			if (IsBonusActive) {
				// Rebuilds a start time from the stored remainder: time 40, remainder 5, duration
				// 20 gives 25, so the boost ends at 45 with 5 seconds left. Progress above 1 means
				// the stored value exceeded a full duration, and the timer restarts from now.
				DataManager.playerState.DoubleScoreStartTime = Time.time + DataManager.playerState.DoubleScoreStartTime - DataManager.playerState.DoubleScoreBoostDuration;
				if (GetBonusProgress () > 1) {
					DataManager.playerState.DoubleScoreStartTime = Time.time;
				}
				SetBonusVisibleState (true);
			}
		}

		public override void ActivateBonus ()
		{
			// Statistics count only while BonusCollectState.ScoreState is set; the first
			// activation below clears it.
			if (BonusCollectState.ScoreState) {
				Stats.playerInfoPerDie.DoubleScore++;
				Stats.Statistics.CustomEventWithParametrs (Stats.Events.TakeBonus, new Dictionary<string, string> { { "BonusType", "DoubleScore" } });
			}
			// A first collection saves the current extra multiplier before adding to it;
			// collecting again while active passes the seconds still left to
			// GetScoreForAdditionalBonusTime instead.
			if (!IsBonusActive) {
				IsBonusActive = true;
				GamePlayView.sharedInstance.SetLabelMultiplerColor (GUIManager.sharedInstance.labelBonusMultiplerColor);
				AdditionalMultiplerOld = DataManager.playerState.AdditionalMultipler;
				DataManager.playerState.AdditionalMultipler += DataManager.playerState.PlayerMultiplier;
				GamePlayView.sharedInstance.SetActiveStateDoubleScoreBonus (true);
				BonusCollectState.ScoreState = false;
			} else {
				GetScoreForAdditionalBonusTime (DataManager.playerState.DoubleScoreStartTime + DataManager.playerState.DoubleScoreBoostDuration - Time.time);
			}
			// Both branches restart the timer from now, so a repeat pickup gives one full
			// duration, not the full duration plus the remainder.
			DataManager.playerState.DoubleScoreStartTime = Time.time;
			MissionManager.CallEvent (MissionManager.EventCollectBonusDoubleScore);
		}

		public override void DeactivateBonus ()
		{
			if (IsBonusActive) {
				// The label goes back to white only when no extra multiplier was in force before
				// this boost.
				if (AdditionalMultiplerOld == 0) {
					GamePlayView.sharedInstance.SetLabelMultiplerColor (Color.white);
				}
				IsBonusActive = false;
				SetBonusVisibleState (false);
				DataManager.playerState.AdditionalMultipler = AdditionalMultiplerOld;
				MissionManager.CallEvent (MissionManager.EventBonusDoubleScoreEnd);
			}
		}
	}

	public class HighJumpProgress : CollectedObjectWithProgressBase
	{
		public override bool IsBonusActive {
			get {
				return DataManager.playerState.IsHighJump;
			}
			set {
				DataManager.playerState.IsHighJump = value;
			}
		}

		public override float GetBonusProgress ()
		{
			if (IsBonusActive) {
				return (DataManager.playerState.HighJumpStartTime + DataManager.playerState.HighJumpBoostDuration - Time.time) / DataManager.playerState.HighJumpBoostDuration;
			}
			return 0f;
		}

		public override void UpdateBonus ()
		{
			if (IsBonusActive) {
				GamePlayView.sharedInstance.UpdateHighJumpUIValue ();
				// Unlike double score and magnet, high jump only expires while
				// GameManager.isGamePlaying is true, so tutorial-only time never ends it.
				if (GameManager.isGamePlaying () && DataManager.playerState.HighJumpStartTime + DataManager.playerState.HighJumpBoostDuration <= Time.time) {
					SoundsManager.PlaySoundBonusExpired ();
					DeactivateBonus ();
				}
			}
		}

		public override void SetBonusVisibleState (bool isVisible)
		{
			GamePlayView.sharedInstance.SetActiveStateHighJumpBonus (isVisible);
		}

		public override void UpdateBeforePause ()
		{
			if (IsBonusActive) {
				DataManager.playerState.HighJumpStartTime = DataManager.playerState.HighJumpStartTime + DataManager.playerState.HighJumpBoostDuration - Time.time;
			}
		}

		public override void UpdateAfterPause ()
		{
			if (IsBonusActive) {
				DataManager.playerState.HighJumpStartTime = (Time.time + DataManager.playerState.HighJumpStartTime - DataManager.playerState.HighJumpBoostDuration);
				if (GetBonusProgress () > 1) {
					DataManager.playerState.HighJumpStartTime = Time.time;
				}
				SetBonusVisibleState (true);
			}
		}

		public override void ActivateBonus ()
		{
			// Same pattern as double score: stats count while HighJumpState is set, and the first
			// activation clears it.
			if (BonusCollectState.HighJumpState) {
				Stats.playerInfoPerDie.HighJump++;
				Stats.Statistics.CustomEventWithParametrs (Stats.Events.TakeBonus, new Dictionary<string, string> { { "BonusType", "HighJump" } });
			}
			if (!IsBonusActive) {
				IsBonusActive = true;
				PlayerController.sharedInstance.SetPlayerHighJumpActive (true);
				GamePlayView.sharedInstance.SetActiveStateHighJumpBonus (true);
				BonusCollectState.HighJumpState = false;
			} else {
				// Repeat pickup hands the seconds still left to GetScoreForAdditionalBonusTime,
				// then the timer below restarts from now.
				GetScoreForAdditionalBonusTime (DataManager.playerState.HighJumpStartTime + DataManager.playerState.HighJumpBoostDuration - Time.time);
			}
			DataManager.playerState.HighJumpStartTime = Time.time;
			MissionManager.CallEvent (MissionManager.EventCollectHighJump);
		}

		public override void DeactivateBonus ()
		{
			if (IsBonusActive) {
				PlayerController.sharedInstance.SetPlayerHighJumpActive (false);
				IsBonusActive = false;
				SetBonusVisibleState (false);
				MissionManager.CallEvent (MissionManager.EventHighJumpEnd);
			}
		}
	}

	public class MagnetProgress : CollectedObjectWithProgressBase
	{
		public override bool IsBonusActive {
			get {
				return DataManager.playerState.IsMagnet;
			}
			set {
				DataManager.playerState.IsMagnet = value;
			}
		}

		public override float GetBonusProgress ()
		{
			if (IsBonusActive) {
				return (DataManager.playerState.MagnetStartTime + DataManager.playerState.MagnetBoostDuration - Time.time) / DataManager.playerState.MagnetBoostDuration;
			}
			return 0f;
		}

		public override void UpdateBonus ()
		{
			if (IsBonusActive) {
				GamePlayView.sharedInstance.UpdateMagnetUIValue ();
				// Expires once start plus duration is reached, in play and in the tutorial alike.
				if (DataManager.playerState.MagnetStartTime + DataManager.playerState.MagnetBoostDuration <= Time.time) {
					SoundsManager.PlaySoundBonusExpired ();
					DeactivateBonus ();
				}
			}
		}

		public override void SetBonusVisibleState (bool isVisible)
		{
			GamePlayView.sharedInstance.SetActiveStateMagnetBonus (isVisible);
		}

		public override void UpdateBeforePause ()
		{
			if (IsBonusActive) {
				DataManager.playerState.MagnetStartTime = DataManager.playerState.MagnetStartTime + DataManager.playerState.MagnetBoostDuration - Time.time;
			}
		}

		public override void UpdateAfterPause ()
		{
			if (IsBonusActive) {
				DataManager.playerState.MagnetStartTime = (Time.time + DataManager.playerState.MagnetStartTime - DataManager.playerState.MagnetBoostDuration);
				if (GetBonusProgress () > 1) {
					DataManager.playerState.MagnetStartTime = Time.time;
				}
				SetBonusVisibleState (true);
			}
		}

		public override void ActivateBonus ()
		{
			// Stats count while MagnetSate is set, and the first activation clears it.
			if (BonusCollectState.MagnetSate) {
				Stats.playerInfoPerDie.Magnet++;
				Stats.Statistics.CustomEventWithParametrs (Stats.Events.TakeBonus, new Dictionary<string, string> { { "BonusType", "Magnet" } });
			}
			if (!IsBonusActive) {
				IsBonusActive = true;
				GamePlayView.sharedInstance.SetActiveStateMagnetBonus (true);
				BonusCollectState.MagnetSate = false;
				PlayerController.sharedInstance.SetPlayerMagnetActive (true);
			} else {
				GetScoreForAdditionalBonusTime (DataManager.playerState.MagnetStartTime + DataManager.playerState.MagnetBoostDuration - Time.time);
			}
			DataManager.playerState.MagnetStartTime = Time.time;
			MissionManager.CallEvent (MissionManager.EventCollectBonusMagnet);
		}

		public override void DeactivateBonus ()
		{
			if (IsBonusActive) {
				// Writes the same playerState flag the IsBonusActive setter uses.
				DataManager.playerState.IsMagnet = false;
				SetBonusVisibleState (false);
				PlayerController.sharedInstance.SetPlayerMagnetActive (false);
				MissionManager.CallEvent (MissionManager.EventBonusMagnetEnd);
			}
		}
	}

	/// <summary>
	/// Fuel-limited vehicle. In the shield tutorial, progress decays slowly and the ride ends at the
	/// block value.
	/// </summary>
	public class ShieldProgress : CollectedObjectWithProgressBase
	{
		/// <summary>
		/// The tutorial ride ends once 1 / hyperbolaProgress falls to 0.2, that is when
		/// hyperbolaProgress reaches 5.
		/// </summary>
		private const float SHIELD_TUTORIAL_PROGRESS_BLOCK_VALUE = 0.2f;

		/// <summary>
		/// Set when the ride is torn down so the expiry branch in UpdateBonus runs once;
		/// ActivateBonus clears it.
		/// </summary>
		private bool lockthis;
		/// <summary>
		/// Marks that ResetShieldSettings already ran, so DeactivateBonus does not run it a second
		/// time; DeactivateBonus clears it.
		/// </summary>
		private bool resetSetting;
		/// <summary>
		/// Grows by 0.003 on each tutorial GetBonusProgress call; going from 1 to 5 takes about
		/// 1334 calls.
		/// </summary>
		private float hyperbolaProgress = 1f;
		/// <summary>
		/// True from PreDeactivate until the next ActivateBonus, and keeps UpdateBonus from acting
		/// in between.
		/// </summary>
		private bool preDeactivatePeriod;
		private float tempBonusProgress;

		public override bool IsBonusActive {
			get {
				return DataManager.playerState.IsShield;
			}
			set {
				DataManager.playerState.IsShield = value;
			}
		}

		public override float GetBonusProgress ()
		{
			if (IsBonusActive) {
				if (TutorialManager.IsShieldTutorialCompleated) {
					return (DataManager.playerState.ShieldStartTime + DataManager.playerState.ShieldBoostDuration - Time.time) / DataManager.playerState.ShieldBoostDuration;
				} else {
					// Reading progress in the tutorial advances the curve, so how fast the bar
					// falls depends on how often GetBonusProgress is called.
					hyperbolaProgress += 0.003f;
					return 1 / hyperbolaProgress;
				}
			}
			return 0f;
		}

		public override void UpdateBonus ()
		{
			if (IsBonusActive && !preDeactivatePeriod) {
				GamePlayView.sharedInstance.UpdateShieldUIValue ();
				// The tutorial ride lasts until its decaying bar is down to the block value, which
				// completes the shield tutorial; from then on the normal timing ends it.
				if (!TutorialManager.IsShieldTutorialCompleated) {
					// UpdateBonus only reads hyperbolaProgress here and does not advance it.
					if (1 / hyperbolaProgress > SHIELD_TUTORIAL_PROGRESS_BLOCK_VALUE) {
						return;
					}
					TutorialManager.SetShieldTutorialCompleated ();
				}
				// Starts the bike blink 5 seconds before the end: start 10 and duration 30 blink
				// from 35 on.
				if (!PlayerModelController.sharedInstance.blinkIsActive && DataManager.playerState.ShieldStartTime + DataManager.playerState.ShieldBoostDuration - 5f <= Time.time) {
					PlayerModelController.sharedInstance.blinkIsActive = true;
					PlayerModelController.sharedInstance.bikeShield.StartBlink ();
				}
				if (DataManager.playerState.ShieldStartTime + DataManager.playerState.ShieldBoostDuration <= Time.time && !lockthis) {
					PreDeactivate ();
					SoundsManager.PlaySoundBonusExpired ();
					GUIManager.sharedInstance.ShowScreenFlash ();
				}
			}
		}

		private void ResetShieldSettings ()
		{
			// The stored deactivate time feeds the 5-second reuse gap checked in IsCanActivate.
			DataManager.playerState.ShieldDeactivateTime = Time.time;
			GamePlayView.sharedInstance.spriteShield.progressSprite.fillAmount = 0f;
			lockthis = true;
			SoundsManager.StopSoundMoto ();
			CollectedObjectsManager.sharedManager ().AdaptationAfteTheBike ();
			PlayerController.sharedInstance.SetShieldBonusActiveState (false);
			PlayerModelController.sharedInstance.bikeShield.ResetFireParticle ();
			resetSetting = true;
		}

		public void PreDeactivate ()
		{
			// Does nothing when no ride is on; otherwise it ends the ride and starts the cooldown
			// fill, which deactivates the shield after 5 seconds if InCD is still 1.
			if (!IsBonusActive) {
				return;
			}
			preDeactivatePeriod = true;
			ResetShieldSettings ();
			CollectedObjectsManager.sharedManager ().BonusCooldownCoroutine ();
		}

		public override void SetBonusVisibleState (bool isVisible)
		{
			GamePlayView.sharedInstance.SetActiveStateShield (isVisible);
		}

		public override void UpdateBeforePause ()
		{
			if (IsBonusActive) {
				SoundsManager.PauseSoundMoto ();
				// Same remaining-seconds conversion as the other boosts; UpdateAfterPause reverses
				// it without the restart-from-now check the others have.
				DataManager.playerState.ShieldStartTime = DataManager.playerState.ShieldStartTime + DataManager.playerState.ShieldBoostDuration - Time.time;
			}
		}

		public override void UpdateAfterPause ()
		{
			if (IsBonusActive) {
				SoundsManager.ResumeSoundMoto ();
				DataManager.playerState.ShieldStartTime = (Time.time + DataManager.playerState.ShieldStartTime - DataManager.playerState.ShieldBoostDuration);
				SetBonusVisibleState (true);
			}
		}

		public override void ActivateBonus ()
		{
			// The tutorial path needs only an inactive shield and spends no fuel; the normal path
			// needs fuel, an inactive shield and the reuse gap.
			if (IsShieldTutorial () || IsCanActivate ()) {
				SoundsManager.PlaySoundMoto ();
				IsBonusActive = true;
				preDeactivatePeriod = false;
				if (TutorialManager.IsShieldTutorialCompleated) {
					// First throws if BoostList holds no MotoFuel entry.
					BonusManager.shared.BoostList.First (x => x.BonusType == Bonus.TypeOfBonus.MotoFuel).Amount--;
				}

				DataManager.playerState.ShieldStartTime = Time.time;
				GamePlayView.DisableShieldTutorialTapping ();
				// Shows the widget now if the gameplay view is already closed, otherwise
				// ShowShieldWidget waits for it.
				if (GamePlayView.sharedInstance.isAlreadyClosed) {
					GamePlayView.sharedInstance.SetActiveStateShield (true);
				} else {
					CollectedObjectsManager.sharedManager ().ShowShieldWidget ();
				}
				// A new ride restarts the tutorial curve and re-arms the expiry check.
				hyperbolaProgress = 1f;
				lockthis = false;
				PlayerController.sharedInstance.SetShieldBonusActiveState (true);
			}
		}

		/// <summary>
		/// InCD is decremented on every call, including calls made while the shield is inactive.
		/// The ride is torn down only if one is still on and PreDeactivate has not done it.
		/// </summary>
		public override void DeactivateBonus ()
		{
			CollectedObjectsManager.sharedManager ().InCD--;
			// After PreDeactivate, the call FillBack makes at the end of the cooldown takes InCD
			// from 1 to 0, skips the reset already done, and hides the widget because lockthis is
			// set.
			if (!resetSetting && IsBonusActive) {
				ResetShieldSettings ();
			}
			resetSetting = false;
			if (IsBonusActive || lockthis) {
				SetBonusVisibleState (false);
			}
			CollectedObjectsManager.sharedManager ().StopCalculateCD ();
		}

		private bool IsShieldTutorial ()
		{
			// Counts as the tutorial only while the shield tutorial is unfinished and no ride is
			// on.
			return !TutorialManager.IsShieldTutorialCompleated && !IsBonusActive;
		}

		private bool IsCanActivate ()
		{
			// A ShieldDeactivateTime of 0 means no earlier ride; otherwise deactivating at 100
			// blocks reuse at 104 and allows it after 105.
			return BonusManager.shared.BoostList.First (x => x.BonusType == Bonus.TypeOfBonus.MotoFuel).Amount > 0 && !IsBonusActive && (DataManager.playerState.ShieldDeactivateTime == 0 || Time.time - DataManager.playerState.ShieldDeactivateTime > 5);
		}
	}
}
