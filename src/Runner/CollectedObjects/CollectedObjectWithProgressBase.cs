/*
 * Base for timed collectible bonuses: subclasses supply activation, display, per-frame update,
 * progress and pause hooks, while the shared helper adds bonus time to score truncated, so 2.9
 * seconds counts as 2.
 */
using UnityEngine;

namespace Runner.CollectedObjects
{
	public abstract class CollectedObjectWithProgressBase : MonoBehaviour
	{
		public virtual bool IsBonusActive { get; set; }

		public abstract void ActivateBonus();
		public abstract void SetBonusVisibleState(bool isVisible);
		public abstract void UpdateBonus();
		public abstract float GetBonusProgress();
		public abstract void UpdateBeforePause();
		public abstract void UpdateAfterPause();
		public abstract void DeactivateBonus();

		protected virtual void GetScoreForAdditionalBonusTime(float time)
		{
			DataManager.playerState.IncreaseScoreByAdditionalBonusTime((int)time);
		}
	}
}
