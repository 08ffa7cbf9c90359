/*
 * Holds the popup's yes and no buttons, warning label, and fade and scale tweens for its
 * controller.
 */
using UnityEngine;
using Runner.Missions;

public class NotEnoughMoneyView : MonoBehaviour
{

	public UIButton btnYes;
	public UIButton btnNo;
	
	public UILabel Warning;

	public TweenAlpha tw_alpha_bg;
	public TweenAlpha tw_alpha;
	public TweenScale tw_scale;
}
