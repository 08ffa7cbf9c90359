/*
 * Holds a UI star's scale tween, sprite and game object, filled in Awake from this object's own
 * components.
 */
using UnityEngine;

namespace Runner.UI
{
	public class Star : MonoBehaviour
	{
		public TweenScale tweenScale;
		public UISprite sprite;

		public GameObject cachedGameObject;

		private void Awake()
		{
			cachedGameObject = gameObject;

			tweenScale = GetComponent<TweenScale>();
			sprite = GetComponent<UISprite>();
		}
	}
}
