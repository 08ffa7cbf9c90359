/*
 * Runs the magic box screen around a MagicBoxView: it creates the view from the prefab, spends one
 * stored box and wires the close button to CloseView. Each click acts on the view's
 * AnimationState. In 2 it opens the box, in 3 it fades the reward and either reveals an unlocked
 * character or closes, and in 5 it plays the character's exit and closes when the view reports the
 * end. Closing pops this controller and pushes the next window type if one was given.
 */
using System;
using System.Reflection;
using Runner.Music;
using Runner;
using UnityEngine;

namespace Runner.UI
{
    public class MagicBoxViewController : ViewControllerBase
    {
        #region Fields

        private MagicBoxView magicBoxView;
        private GameObject activeCharacter;
        public Type window;

        /// <summary>
        /// Ignores repeat clicks while the box opens or the character leaves; state 3 and Close
        /// clear it.
        /// </summary>
        private bool Waiting;

        #endregion

        public MagicBoxViewController(UIRoot uiRoot, Type nextWindow = null)
        {
            m_uiRoot = uiRoot;

            viewObject = NGUITools.AddChild(m_uiRoot.gameObject, GUIManager.sharedInstance.MagicBoxPrefab);

            magicBoxView = viewObject.GetComponent<MagicBoxView>();

            // Decrements only when the count is not already zero. The empty back handler is
            // removed again in viewWillBackAction and Close.
            if (BonusManager.shared.magicBox.BoxAmount != 0)
                BonusManager.shared.magicBox.BoxAmount -= 1;

            if (nextWindow != null)
            {
                window = nextWindow;
            }

            GUIManager.nativeBack += EmtpyClose;
        }

        private void EmtpyClose()
        {

        }

        public override void viewWillBackAction()
        {
            GUIManager.nativeBack -= EmtpyClose;
            navigationController.popViewController();
        }

        public override void viewWillAppear()
        {
            base.viewWillAppear();

            UIEventListener.Get(magicBoxView.buttonClose.gameObject).onClick += CloseView;
        }

        #region Close View

        private void AllowCloseWindow()
        {
            UIEventListener.Get(magicBoxView.buttonClose.gameObject).onClick += CloseView;

        }

        /// <summary>
        /// Undoes the perspective setup from MagicBoxView.Start; the field of view it set is left
        /// unchanged.
        /// </summary>
        private void ReturnCameraSettings()
        {
            UICamera.currentCamera.isOrthoGraphic = true;
            UICamera.currentCamera.nearClipPlane = -10;
            UICamera.currentCamera.transform.localPosition = new Vector3(UICamera.currentCamera.transform.localPosition.x, UICamera.currentCamera.transform.localPosition.y, 0);
        }

        public override void viewWillDisAppear()
        {
            base.viewWillDisAppear();

            magicBoxView.allowCloseWindowEvent -= AllowCloseWindow;
            UIEventListener.Get(magicBoxView.buttonClose.gameObject).onClick -= CloseView;
            ReturnCameraSettings();

        }

        private void CloseView(GameObject sender)
        {
            // State 2: the box is idle. The reward appears after the view's delay, and once scaled
            // up the view moves to state 3.
            if (magicBoxView.AnimationState == 2)
            {
                if (Waiting)
                    return;

                Waiting = true;

                magicBoxView.AlphaForCommon.PlayReverse();
                magicBoxView.boxController.SetBool("OpenBox", true);
                SoundsManager.PlaySoundOpenBox();
                magicBoxView.ShowRewad();
                magicBoxView.SmoothScale();
            }

            // State 5: Close is subscribed to the view's event, which fires when the character
            // animator reaches EndClose.
            if (magicBoxView.AnimationState == 5)
            {
                if (Waiting)
                    return;

                SoundsManager.PlaySoundHeroDissap();

                magicBoxView.charController = activeCharacter.GetComponent<Animator>();
                magicBoxView.charController.SetBool("StartCloseAnimation", true);
                magicBoxView.CharacterName.GetComponent<TweenAlpha>().PlayReverse();
                magicBoxView.RuncloseAnimationEvent();
                magicBoxView.allowCloseWindowEvent += Close;
                Waiting = true;
                return;
            }

            if (magicBoxView.AnimationState == 3)
            {
                Waiting = false;
                SoundsManager.PlaySoundItemDissap();
                // While the state is 4, clicks match no branch until the character reveal sets 5.
                magicBoxView.AnimationState = 4;
                magicBoxView.Pulse.enabled = false;
                magicBoxView.AlphaForCommon.PlayReverse();
                magicBoxView.ItemName.GetComponent<TweenAlpha>().PlayReverse();
                magicBoxView.ItemDescription.GetComponent<TweenAlpha>().PlayReverse();

                // Runs when ShowLight finishes reversing over 0.7 s: it hides the light and shows
                // the character backdrop.
                magicBoxView.ShowLight.AddOnFinished(() =>
                {
                    magicBoxView.BackgroundForCharacter.SetActive(true);
                    magicBoxView.ShowLight.gameObject.SetActive(false);

                });

                magicBoxView.ShowLight.duration = 0.7f;
                magicBoxView.ShowLight.PlayReverse();

                TweenPosition tween =  magicBoxView.RewardObject.GetComponent<TweenPosition>();
                СollectiblesReward Rewarditem = BonusManager.shared.magicBox.CurrentItem as СollectiblesReward;

                // Only a collectible that is now open gets a character reveal; any other reward
                // closes when the position tween ends.
                if (Rewarditem != null && Rewarditem.Info.IsOpen)
                {
                    tween.AddOnFinished(() =>
                        {
                            // Maps reward model names to characters: "Police Badge" to Carl,
                            // "Gamepad" to Barry.
                            switch (magicBoxView.RewardObject.name)
                            {
                            case "Police Badge":
                                activeCharacter = magicBoxView.RewardCharacter [Array.FindIndex (magicBoxView.RewardCharacter, w => w.name == "Carl")];
                                    activeCharacter.SetActive (true);
                                    break;
                                case "Gamepad":
                                    activeCharacter = magicBoxView.RewardCharacter [Array.FindIndex (magicBoxView.RewardCharacter, w => w.name == "Barry")];
                                    activeCharacter.SetActive (true);
                                    break;
                            }

                    magicBoxView.Shadow.gameObject.SetActive(true);
                    
                            magicBoxView.AnimationState = 5;
                    
                            magicBoxView.CharacterName.text = activeCharacter.name;
                            magicBoxView.CharacterName.gameObject.SetActive(true);
                            magicBoxView.CharacterLight.gameObject.SetActive(true);

                            SoundsManager.PlaySoundHeroOpen();

                    });

                        magicBoxView.RewardObject.GetComponent<TweenPosition>().enabled = true;

                }
                else
                {
                    tween.AddOnFinished(() =>
                        {
                            Close();
                        });

                        magicBoxView.RewardObject.GetComponent<TweenPosition>().enabled = true;
                }

            }
        }

        private void CloseWindow()
        {
            magicBoxView.Background.enabled = true;
            magicBoxView.Background.PlayForward();
        }

        private void Close()
        {
            // Removes Close so the view's event cannot call it again.
            if (magicBoxView.allowCloseWindowEvent != null)
                magicBoxView.allowCloseWindowEvent -= Close;

            Waiting = false;

            GUIManager.nativeBack -= EmtpyClose;

            navigationController.popViewController();

            if (window != null)
            {
                // The window type needs a constructor taking one UIRoot; it gets this screen's
                // root after this controller is popped.
                ConstructorInfo ctor = window.GetConstructor(new[] {typeof(UIRoot)});
                navigationController.pushViewController((ViewControllerBase)ctor.Invoke(new object[] {this.m_uiRoot}));
            }
        }

        #endregion

    }
}
