/*
 * Restarts a coin flash effect once its second alpha tween has reached zero. The flash is hidden,
 * turned to a random angle around Z, and all three tweens are rewound and run again.
 */
using UnityEngine;

public class CoinFlash : MonoBehaviour
{
	public GameObject Flash;
	public TweenAlpha FirstTween;
	public TweenAlpha SecondTween;
	public TweenScale ThirdTween;
	Transform m_FlashTrans;

	Transform flashTransform 
	{
		get
		{
			// Filled on first use from Flash, so Flash must be assigned before BackToStart runs.
			if(m_FlashTrans == null)
			{
				m_FlashTrans = Flash.transform;
			}
			return m_FlashTrans;
		}
		set
		{   m_FlashTrans = value; }
	}

	public void BackToStart()
	{
		// Any other value means the cycle is still running, and the call does nothing.
		if(SecondTween.value == 0.0f)
		{
			flashTransform.eulerAngles = new Vector3(flashTransform.eulerAngles.x, flashTransform.eulerAngles.y, Random.Range(0, 360));
			Flash.SetActive(false);
			FirstTween.ResetToBeginning();
			FirstTween.enabled = true;
			SecondTween.ResetToBeginning();
			SecondTween.enabled = true;
			ThirdTween.ResetToBeginning();
			ThirdTween.enabled = true;
		}
	}
}
