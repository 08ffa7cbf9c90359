/*
 * Drives the magic box reward screen. On start it switches the UI camera to perspective, picks the
 * reward model whose name matches a random item name from the box data, and waits for the box
 * animator to become idle. AnimationState records progress: 1 becomes 2 when the box is ready, and
 * 2 becomes 3 once the reward has grown in and its text is shown. The controller sets states 4 and
 * 5 itself. The controller's click handler calls ShowRewad and SmoothScale, and later
 * RuncloseAnimationEvent, whose coroutine raises allowCloseWindowEvent when the character animator
 * reaches its closing state.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Runner.Music;

namespace Runner.UI
{
    public class MagicBoxView : MonoBehaviour
    {
        /// <summary>
        /// CheckCloseAnimation invokes this directly, so a handler must be subscribed before
        /// RuncloseAnimationEvent is called.
        /// </summary>
        public delegate void AllowCloseWindowEvent();

        public float RewardShowDelay;
        public int ShowRotationSpeed;
        public int EndRotationSpeed;
        public int ScaleSpeed;
        public ParticleEmitter coolEffect;
        public UISprite RewardLight;
        public UISprite CharacterLight;
        public UISprite Shadow;
        public TweenAlpha Background;
        public GameObject BackgroundForCharacter;
        public TweenPosition Levitation;
        public TweenScale Pulse;
        public TweenScale ShowLight;
        public UILabel Common;
        public UILabel CharacterName;
        public UILabel ItemName;
        public UILabel ItemDescription;
        public TweenAlpha AlphaForCommon;
        public GameObject[] RewardObjects;
        public GameObject[] RewardCharacter;
        public Animator boxController;
        public Animator charController;
        public UIButton buttonClose;
        /// <summary>
        /// 1 until the box is waiting, 2 while it can be opened, 3 after the reward is shown, then
        /// 4 and 5 as set by the controller. Update spins the reward in every state except 1.
        /// </summary>
        public int AnimationState = 1;
        public AllowCloseWindowEvent allowCloseWindowEvent;

        /// <summary>
        /// The RewardObjects entry named after the drawn item. That name also keys the box data
        /// lookup in smoothScale and the character choice in the controller.
        /// </summary>
        public GameObject RewardObject;
        private int roundState;
        private Vector3 DefaultAngles;
        private bool lockObject;

        private void Start()
        {
            // RewardLight must carry at least two TweenScale components, taken in component order:
            // the first is the idle pulse, the second the show light.
            TweenScale[] lights = RewardLight.gameObject.GetComponents<TweenScale>();
            Pulse = lights[0];
            ShowLight = lights[1];

            if (UICamera.currentCamera == null)
            {
                GameObject UICameraObject = GameObject.FindGameObjectWithTag("UICamera");
                UICamera.currentCamera = UICameraObject.GetComponent<Camera>();
            }

            // Perspective mode and z -5000 let the 3D box render in depth. The controller's
            // ReturnCameraSettings restores orthographic mode and z 0.
            UICamera.currentCamera.isOrthoGraphic = false;
            UICamera.currentCamera.fieldOfView = 60;
            UICamera.currentCamera.nearClipPlane = 0.01f;
            UICamera.currentCamera.transform.localPosition = new Vector3(UICamera.currentCamera.transform.localPosition.x, UICamera.currentCamera.transform.localPosition.y, -5000);

            StartCoroutine(CheckShowAnimation());

            SoundsManager.PlaySoundBoxAppear();

            string RewardName = BonusManager.shared.magicBox.GetRandomItemName();

            try
            {
                RewardObject = RewardObjects.FirstOrDefault(x => x.name == RewardName);
                DefaultAngles = new Vector3(RewardObject.transform.eulerAngles.x, RewardObject.transform.eulerAngles.y, RewardObject.transform.eulerAngles.z);

            }
            catch(Exception)
            {

            }

        }

        private void Update()
        {
            // Turns the reward at ShowRotationSpeed degrees per second about Y; for example, 90
            // gives one full turn every 4 seconds.
            if (AnimationState != 1)
                RewardObject.transform.eulerAngles = new Vector3(RewardObject.transform.eulerAngles.x, RewardObject.transform.eulerAngles.y + Time.deltaTime * ShowRotationSpeed, RewardObject.transform.eulerAngles.z);
        }

        public void SetActivePulseForReward()
        {
            Pulse.enabled = true;
        }

        public void SetActivePulseForChar()
        {
            TweenScale[] lights = CharacterLight.gameObject.GetComponents<TweenScale>();
            lights[0].enabled = true;
        }

        public void RuncloseAnimationEvent()
        {
            StartCoroutine(CheckCloseAnimation());
        }

        IEnumerator CheckShowAnimation()
        {
            // Polls layer 0 each frame until the box animator enters Waiting, then marks the box
            // openable and starts the floating tween.
            while (!boxController.GetCurrentAnimatorStateInfo(0).IsName("Waiting"))
                yield return null;

            AnimationState = 2;
            Levitation.enabled = true;

            yield return null;
        }

        IEnumerator CheckCloseAnimation()
        {
            // Waits 0.2 s, then polls the character animator each frame for EndClose before
            // notifying the subscriber.
            yield return new WaitForSeconds(0.2f);

            while (!charController.GetCurrentAnimatorStateInfo(0).IsName("EndClose"))
                yield return null;

            allowCloseWindowEvent();

            yield return null;
        }

        public void ShowRewad()
        {
            StartCoroutine(showReward());
        }

        IEnumerator showReward()
        {
            yield return new WaitForSeconds(RewardShowDelay);
            RewardObject.SetActive(true);
        }

        public void SmoothScale()
        {
            if (!lockObject)
            {
                lockObject = true;
                StartCoroutine(smoothScale());
            }
        }

        IEnumerator smoothScale()
        {
            yield return new WaitForSeconds(RewardShowDelay);
            RewardLight.gameObject.SetActive(true);

            // Grows all three axes by ScaleSpeed per second until x passes 50. From 0 with
            // ScaleSpeed 25 this takes about two seconds, and the last frame can overshoot.
            while (RewardObject.transform.localScale.x <= 50)
            {
                yield return null;
                RewardObject.transform.localScale = new Vector3(RewardObject.transform.localScale.x + Time.deltaTime * ScaleSpeed, RewardObject.transform.localScale.y + Time.deltaTime * ScaleSpeed, RewardObject.transform.localScale.z + Time.deltaTime * ScaleSpeed);
            }

            AlphaForCommon.PlayForward();

            ItemName.text = RewardObject.transform.name;

            СollectiblesReward Rewarditem = BonusManager.shared.magicBox.CurrentItem as СollectiblesReward;
            СountableReward countItem = BonusManager.shared.magicBox.CurrentItem as СountableReward;

            if (Rewarditem != null)
            {
                // For example, MaxAmount 5 and CurrentAmount 2 give 2, so "Collect 2 more". Zero
                // or below shows the unlocked text.
                int Value = Rewarditem.Info.MaxAmount - Rewarditem.Info.CurrentAmount - 1;

                if (Value > 0)
                {
                    ItemDescription.text = "Collect " + Value + " more to unlock " + Rewarditem.Info.Name;
                }
                else
                {
                    ItemDescription.text = "Now " + Rewarditem.Info.Name + " is unlock !";
                }

                ItemDescription.gameObject.SetActive(true);

            }
            else if (countItem != null)
            {
                string itemType;

                if (countItem.Name.Contains("Wrench"))
                {
                    itemType = " wrenches";
                }
                else if (countItem.Name.Contains("Coins"))
                {
                    itemType = " coins";
                    ItemDescription.text = countItem.Cost + itemType;

                }
                else
                {
                    itemType = " jerrycans";
                    ItemDescription.text = countItem.Cost + itemType;
                }

                // This check sets the final text: Cost above 1 shows amount and type, so Cost 3
                // for coins gives "3 coins"; otherwise the text is blank.
                if (countItem.Cost > 1)
                {
                    ItemDescription.text = countItem.Cost + itemType;
                }
                else
                {
                    ItemDescription.text = string.Empty;
                }

                ItemDescription.gameObject.SetActive(true);

            }

            ItemName.gameObject.SetActive(true);

            // The box data entry is found by the model's name. State 3 lets the controller's next
            // click dismiss the reward.
            MagicBoxItem box = BonusManager.shared.magicBox.GetMagicBoxItem(RewardObject.name);
            box.Incremet();
            AnimationState = 3;

            yield return null;

        }
    }
}
