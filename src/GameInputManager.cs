/*
 * Turns raw touches into swipe and double-tap callbacks during gameplay, and switches NGUI touch
 * input on and off. Each frame of play, Update records every new touch's start position by finger
 * id. A swipe fires once the finger's offset exceeds swipeSensivity, either while moving or at
 * release; the direction is chosen by the larger axis. A release below the threshold counts as a
 * tap, and two taps close enough in time fire OnDoubleTap. Outside play, Update drops tracked
 * touches, and if touch was turned off it turns it back on after three touches end. The static
 * methods use sharedInstance, which is set in Awake.
 */
using UnityEngine;
                        
using System.Collections.Generic;

using Assets.Scripts.Shared;


    public class GameInputManager : MonoBehaviour
    {
        static GameInputManager sharedInstance;
        #region Public properties

        /// <summary>
        /// Each is invoked directly with no null check, so a handler must be assigned before
        /// touches arrive during play.
        /// </summary>
        public OnSwipeLeftEvent OnSwipeLeft;
        public OnSwipeRightEvent OnSwipeRight;
        public OnSwipeUpEvent OnSwipeUp;
        public OnSwipeDownEvent OnSwipeDown;

        public delegate void OnSwipeLeftEvent();

        public delegate void OnSwipeRightEvent();

        public delegate void OnSwipeUpEvent();

        public delegate void OnSwipeDownEvent();

        /// <summary>
        /// Maximum seconds between two taps for them to count as a double tap.
        /// </summary>
        public float doubleTapSensitivity;
        /// <summary>
        /// A value of -1 together with isTapped false means no first tap is waiting for a partner.
        /// </summary>
        private float lastTapTime;
        private bool isTapped;
        public OnDoubleTapEvent OnDoubleTap;
        public delegate void OnDoubleTapEvent();
        [SerializeField]
        public float swipeSensivity;
        #endregion

        /// <summary>
        /// Maps fingerId to the touch's start. An entry is removed as soon as its swipe fires, so
        /// one touch produces at most one swipe.
        /// </summary>
        Dictionary<int, TouchInfo> touchesInfoTable;
        public UICamera uiCamera;
        public static bool TouchIsActive = true;
        /// <summary>
        /// Counts ended touches while touch is turned off outside play. TurnOffTouch(true) resets
        /// it, and reaching 3 turns touch back on.
        /// </summary>
        static int emergencyClosedTouchCount;
        public static void TurnOffTouch(bool direct)
        {
            // Passing true disables the UI camera's input and restarts the recovery count; passing
            // false re-enables input.
            TouchIsActive = !direct;
            SetTouchEnabledState(!direct);
            if (direct)
            {
                emergencyClosedTouchCount = 0;
            }
        }
        public static void SetTouchEnabledState(bool isEnabled)
        {
            // Disabling the UICamera component stops NGUI from processing touches on UI elements.
            sharedInstance.uiCamera.enabled = isEnabled;
        }
        void Awake()
        {
            HideAndroidSystemUI.DisableNavUI();
            sharedInstance = this;
        }

        // Use this for initialization
        void Start()
        {
            // Created in Start, so resetInput and Update check for null before clearing it.
            touchesInfoTable = new Dictionary<int, TouchInfo>();
        }

        public static void ResetInput()
        {
            sharedInstance.resetInput();
        }

        public void resetInput()
        {
            if (touchesInfoTable != null && touchesInfoTable.Count > 0)
            {
                touchesInfoTable.Clear();
            }
            // Also forgets any pending first tap, so a tap before a reset cannot pair with one
            // after it.
            isTapped = false;
            lastTapTime = -1;
        }

        // Update is called once per frame
        void Update()
        {
            if (!GameManager.isGamePlaying())
            {
                // Touches begun before play stopped are discarded, so they cannot finish as swipes
                // after play resumes.
                if (touchesInfoTable != null && touchesInfoTable.Count > 0)
                {
                    touchesInfoTable.Clear();
                }
                if (!TouchIsActive)
                {
                    for (int i = 0, imax = Input.touches.Length; i < imax; i++)
                    {
                        if (Input.touches[i].phase == TouchPhase.Ended)
                        {
                            // Every touch that ends counts, from any finger, so three taps
                            // anywhere re-enable touch after it was switched off.
                            if (++emergencyClosedTouchCount >= 3)
                            {
                                TurnOffTouch(false);
                            }
                        }
                    }
                }
                return;
            }

            foreach (Touch touch in Input.touches)
            {
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        {
                            // A new touch overwrites any older entry with the same fingerId. The
                            // stored Touch holds its position from this frame, which becomes the
                            // start point.
                            touchesInfoTable[touch.fingerId] = new TouchInfo(touch);
                        }
                        break;
                    case TouchPhase.Moved:
                        TouchInfo currentInfo;
                        if (touchesInfoTable.TryGetValue(touch.fingerId, out currentInfo))
                        {
                            if (currentInfo != null)
                            {
                                // The swipe can fire while the finger is still moving. With
                                // swipeSensivity at 50, a delta of (60, -20) has magnitude about
                                // 63, and since |x| > |y| and x > 0, OnSwipeRight fires.
                                Vector2 delta = (touch.position - currentInfo.startPosition);
                                if (delta.magnitude > swipeSensivity)
                                {
                                    if (touchesInfoTable.ContainsKey(touch.fingerId))
                                    {
                                        touchesInfoTable.Remove(touch.fingerId);
                                    }
                                    // When |x| equals |y|, the vertical branch is taken; a y of 0
                                    // in that branch counts as down.
                                    if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                                    {
                                        if (delta.x > 0)
                                        {
                                            OnSwipeRight();
                                        }
                                        else
                                        {
                                            OnSwipeLeft();
                                        }
                                    }
                                    else
                                    {
                                        if (delta.y > 0)
                                        {
                                            OnSwipeUp();
                                        }
                                        else
                                        {
                                            OnSwipeDown();
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // Canceled is handled like Ended. A touch still tracked here never passed the
                    // threshold while moving, for example a quick flick with no Moved frame, so it
                    // gets one last swipe check before being treated as a tap.
                    case TouchPhase.Ended:
                    case TouchPhase.Canceled:
                        {
                            TouchInfo finalInfo;
                            if (touchesInfoTable.TryGetValue(touch.fingerId, out finalInfo))
                            {
                                if (finalInfo != null)
                                {
                                    Vector2 delta = (touch.position - finalInfo.startPosition);
                                    if (delta.magnitude > swipeSensivity)
                                    {
                                        if (touchesInfoTable.ContainsKey(touch.fingerId))
                                        {
                                            touchesInfoTable.Remove(touch.fingerId);
                                        }
                                        if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                                        {
                                            if (delta.x > 0)
                                            {
                                                OnSwipeRight();
                                            }
                                            else
                                            {
                                                OnSwipeLeft();
                                            }
                                        }
                                        else
                                        {
                                            if (delta.y > 0)
                                            {
                                                OnSwipeUp();
                                            }
                                            else
                                            {
                                                OnSwipeDown();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (touchesInfoTable.ContainsKey(touch.fingerId))
                                        {
                                            touchesInfoTable.Remove(touch.fingerId);
                                            
                                        }
                                        // Time.time is scaled time. With doubleTapSensitivity 0.3,
                                        // taps ending at 10.0 and 10.2 fire OnDoubleTap, and the
                                        // state is then cleared, so a third tap starts a new pair.
                                        if (isTapped && Time.time - lastTapTime < doubleTapSensitivity)
                                        {
                                            OnDoubleTap();
                                            isTapped = false;
                                            lastTapTime = -1;
                                        }
                                        else
                                        {
                                            isTapped = true;
                                            lastTapTime = Time.time;
                                        }
                                    }

                                }
                            }
                        }
                        break;
                }

            }
        }

        /// <summary>
        /// Holds a copy of the Touch struct from the Began phase, so startPosition keeps the first
        /// position even as the finger moves.
        /// </summary>
        public class TouchInfo
        {
            private Touch m_touch;
            public TouchInfo(Touch touch)
            {
                m_touch = touch;
            }

            public int fingerId
            {
                get { return m_touch.fingerId; }
            }

            public Vector2 startPosition
            {
                get { return m_touch.position; }
            }
        }
    }
