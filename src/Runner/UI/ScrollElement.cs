/*
 * A carousel item that holds a model as its first child, plus an optional Animator and rotation
 * tweens. Init must run before FixedUpdate does anything. UpdateAnimations runs motion only for
 * the current element while it is not pressed. DelayedInit switches off the animators of elements
 * that are not current, one frame after they first become active.
 */
using UnityEngine;
using System.Collections;

namespace Runner.UI {
    public class ScrollElement : MonoBehaviour {
        
		[HideInInspector] public Transform mTrans;
		[HideInInspector] public GameObject mGameObject;
		[HideInInspector] public UIWidget mWidget;
		[HideInInspector] public Transform modelTransform;
		[HideInInspector] public GameObject modelGameObject;
		[HideInInspector] public Vector3 modelDefaultScale;
		[HideInInspector] public float animationStopTime = 0.0f;
        public string elementName;
        public Ability Ability;
        public string elementPrice;
        public string SpecialIcon;

		private bool isAnimatorInitialized = false;
		[SerializeField] private Animator animator;
		[SerializeField] private TweenRotation[] tweenRotations;
		private bool isPedaliRotate = false;
		public Transform[] pedaliTransforms;
		private bool mInit = false;
		private bool mIsCurrentActive = false;
		float lastClipTime = 0.0f;
		/// <summary>
		/// Static, so every element shares one rotation. It is captured from the first element
		/// started while the value is still identity.
		/// </summary>
		static Quaternion defaultQuaternion = Quaternion.identity;


		void Start () {
			if ( defaultQuaternion == Quaternion.identity && pedaliTransforms.Length > 0 ) {
				defaultQuaternion = pedaliTransforms[0].rotation;
			}
			Transform[] tr = GetComponentsInChildren<Transform>();
			// Starts at 1 because GetComponentsInChildren returns this object's own Transform
			// first, so only descendants move to layer 11.
			for ( int i = 1; i < tr.Length; i++ ) {
				tr[i].gameObject.layer = 11;
			}
		}

		public void Init () {
			mTrans = transform;
			mGameObject = gameObject;
			mWidget = GetComponent<UIWidget>();
			// Requires at least one child, since GetChild(0) throws without one.
			modelTransform = mTrans.GetChild ( 0 );
			modelGameObject = modelTransform.gameObject;
			modelDefaultScale = modelTransform.localScale;
			mInit = true;
		}
		public void UpdateAnimations (bool isPressed, bool isCurrent) {
			mIsCurrentActive = isCurrent;
			if (tweenRotations.Length > 0) {
				SetTweenState(isPressed ? false : isCurrent);
			}
			if (animator != null) {
				SetAnimatorState(isPressed ? false : isCurrent);
			}
		}

		void SetTweenState (bool state) {

			isPedaliRotate = state;
			for (int i = 0, imax = tweenRotations.Length; i < imax; i++) {
				tweenRotations [i].enabled = state;
			}
		}

		void SetAnimatorState (bool state) {
			// Before DelayedInit has run, only the current element may toggle its animator.
			if (isAnimatorInitialized || mIsCurrentActive) {
				if (state) {
					animator.enabled = true;
					// Resumes the "ui" state at the normalized time saved when the animator was
					// last switched off.
					animator.Play(Animator.StringToHash("ui"), 0, lastClipTime);
				} else {
					if (animator.enabled) {
						lastClipTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
					}
					animator.enabled = false;
				}
			}
		}

		void FixedUpdate () {
			if ( !mInit ) return;
			// While the tweens run, the pedaliTransforms are reset to the shared rotation every
			// physics step.
			if ( isPedaliRotate ) {
				for ( int i = 0; i < pedaliTransforms.Length; i++ ) {
					pedaliTransforms[i].rotation = defaultQuaternion;
				}
			}
			if ( !mIsCurrentActive && animator != null && !isAnimatorInitialized && gameObject.activeInHierarchy && gameObject.activeSelf )
				StartCoroutine ( "DelayedInit" );
		}
		IEnumerator DelayedInit () {
			// The flag is set before yielding so FixedUpdate does not start the coroutine again.
			// The animator still runs until the frame ends.
			isAnimatorInitialized = true;
			yield return new WaitForEndOfFrame ();
			animator.enabled = false;
		}

    }
}
