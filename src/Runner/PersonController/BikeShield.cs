using System.Collections;
using UnityEngine;

namespace Runner.PersonController
{
	/// <summary>
	/// The shielded moto that replaces the bike while the fuel shield is on. Its fire burns while it
	/// is shown; it blinks in the last seconds of the shield.
	/// </summary>
	public class BikeShield : MonoBehaviour
	{
		public Animator animator;
		public BikeIK ikPoints;
		public ParticleSystem fireParticle;
		public Renderer[] blinkRenderers;
		public float blinkInterval = 0.2f;

		void OnEnable()
		{
			fireParticle.Play();
		}

		/// <summary>
		/// Hiding the moto stops the blinking; the renderers are left visible for its next ride.
		/// </summary>
		void OnDisable()
		{
			StopAllCoroutines();
			SetRenderersEnabled(true);
		}

		public void StartBlink()
		{
			StartCoroutine(Blink());
		}

		public void ResetFireParticle()
		{
			fireParticle.Stop();
			fireParticle.Clear();
		}

		IEnumerator Blink()
		{
			bool isVisible = true;
			while (true)
			{
				yield return new WaitForSeconds(blinkInterval);
				isVisible = !isVisible;
				SetRenderersEnabled(isVisible);
			}
		}

		void SetRenderersEnabled(bool isEnabled)
		{
			for (int i = 0; i < blinkRenderers.Length; i++)
			{
				blinkRenderers[i].enabled = isEnabled;
			}
		}
	}
}
