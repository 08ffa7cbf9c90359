using UnityEngine;

namespace Runner.PersonController
{
	/// <summary>
	/// The rider's particle effects: dust from the wheels on turns and during the high jump, and the
	/// rocket's smoke and fire. Each is switched on or off as the callers ask.
	/// </summary>
	public class PlayerControllerEffects : MonoBehaviour
	{
		public ParticleSystem dustEffect;
		public ParticleSystem hightJumpSmokeEffect;
		public ParticleSystem hightJumpFireEffect;

		public void SetDustEffectState(bool isActive)
		{
			SetEffectState(dustEffect, isActive);
		}

		public void SetHightJumpSmokeEffectState(bool isActive)
		{
			SetEffectState(hightJumpSmokeEffect, isActive);
		}

		public void SetHightJumpFireEffectState(bool isActive)
		{
			SetEffectState(hightJumpFireEffect, isActive);
		}

		void SetEffectState(ParticleSystem effect, bool isActive)
		{
			if (isActive)
			{
				effect.Play();
			}
			else
			{
				effect.Stop();
			}
		}
	}
}
