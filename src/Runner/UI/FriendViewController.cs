/*
 * Builds the friends window from FriendsPrefab under the UI root, initialises its friend list,
 * logs an open-window statistic and keeps the coin and key labels current. The constructor
 * subscribes updateTextFields to OnFriendScoreUpdate, and viewDidDisAppear removes it and disposes
 * the friend rows. Button handlers are added in viewWillAppear and removed in viewWillDisAppear,
 * so they respond only while the view is shown. Closing plays the three tweens in reverse, and
 * when the scale tween ends, viewWillBackAction pops to the root. The coin, key, settings and shop
 * buttons branch on whether the previous game state was OnPlayerDead.
 */
using System;
using System.Collections.Generic;
using Runner.Music;
using Runner.Social;
using UnityEngine;
using static Stats;
using Object = UnityEngine.Object;

namespace Runner.UI
{
    public class FriendViewController : ViewControllerBase
    {
        /// <summary>
        /// Component of the instantiated prefab; every label, button and tween this controller
        /// touches is reached through it.
        /// </summary>
        private FriendView friendView;

        private bool ADEnable;

        public FriendViewController(UIRoot uiRoot)
        {
            m_uiRoot = uiRoot;

            viewObject = NGUITools.AddChild(m_uiRoot.gameObject, GUIManager.sharedInstance.FriendsPrefab);
            // The prefab must carry a FriendView, or GetComponent returns null and the next line
            // throws a NullReferenceException.
            friendView = viewObject.GetComponent<FriendView>();
            friendView.friendListView.Init();
            Stats.Statistics.CustomEventWithParametrs(Events.UI, new Dictionary<string, string>(1) { { "Open Window", "Friend" } });

            // The callback calls TurnOffTouch(false) whenever the scale tween finishes. It stays
            // registered until the callback added in Close clears onFinished.
            friendView.tw_scale.AddOnFinished(delegate
            {
                GameInputManager.TurnOffTouch(false);
            });

            // The event is reached through the type, so it is static; without the removal in
            // viewDidDisAppear it would keep calling into this controller after its labels are
            // destroyed.
            UpdateManager.OnFriendScoreUpdate += updateTextFields;
        }



        /// <summary>
        /// The callback is registered before the reverse plays, so it is in place when the scale
        /// tween ends. It clears onFinished first so that it runs once, then hands control to
        /// viewWillBackAction.
        /// </summary>
        public void Close()
        {
            friendView.tw_scale.AddOnFinished(delegate
            {
                friendView.tw_scale.onFinished.Clear();
                viewWillBackAction();
            });

            friendView.tw_alpha_bg.PlayReverse();
            friendView.tw_alpha.PlayReverse();
            friendView.tw_scale.PlayReverse();

        }

        /// <summary>
        /// Ignores its three arguments and only refreshes the currency labels.
        /// </summary>
        private void Update(bool success, string currencyName, int currencyAwarded)
        {
            updateTextFields();
        }

        /// <summary>
        /// "[b]" is NGUI bold markup; a CoinCountTotal of 1250 is shown as "[b]1250".
        /// </summary>
        private void updateTextFields()
        {
            friendView.labelCoins.text = "[b]" +  DataManager.playerState.CoinCountTotal.ToString();
            friendView.labelKeys.text = "[b]" + DataManager.playerState.KeyCount.ToString();
        }
        /// <summary>
        /// The extra check on the current state keeps TriggerGameFinished from running when the
        /// game is already in OnGameFinished.
        /// </summary>
        public override void viewWillBackAction()
        {
            navigationController.popToRootController();
            if (GameManager.previousGameState == GameManager.GameStateEnum.OnPlayerDead &&
                GameManager.gameState != GameManager.GameStateEnum.OnGameFinished)
            {
                GameManager.TriggerGameFinished();
            }
        }

        /// <summary>
        /// Labels are refreshed on every appearance, then six handlers are added with +=. Each is
        /// removed in viewWillDisAppear, so a second appear without a disappear between them would
        /// make a handler fire twice.
        /// </summary>
        public override void viewWillAppear()
        {
            base.viewWillAppear();

            updateTextFields();
            UIEventListener.Get(friendView.btnHome.gameObject).onClick += onBtnHomeClick;
            UIEventListener.Get(friendView.btnShop.gameObject).onClick += onBtnShopClick;
            UIEventListener.Get(friendView.btnSettings.gameObject).onClick += onBtnSettingsClick;
            UIEventListener.Get(friendView.btnCoins.gameObject).onClick += onBtnCoinsClick;
            UIEventListener.Get(friendView.btnKeys.gameObject).onClick += onBtnKeysClick;
            UIEventListener.Get(friendView.btnFriends.gameObject).onClick += onBtnFriendsClick;
        }
        public override void viewWillDisAppear()
        {
            base.viewWillDisAppear();
            UIEventListener.Get(friendView.btnHome.gameObject).onClick -= onBtnHomeClick;
            UIEventListener.Get(friendView.btnShop.gameObject).onClick -= onBtnShopClick;
            UIEventListener.Get(friendView.btnSettings.gameObject).onClick -= onBtnSettingsClick;
            UIEventListener.Get(friendView.btnCoins.gameObject).onClick -= onBtnCoinsClick;
            UIEventListener.Get(friendView.btnKeys.gameObject).onClick -= onBtnKeysClick;
            UIEventListener.Get(friendView.btnFriends.gameObject).onClick -= onBtnFriendsClick;
        }
        public override void viewDidDisAppear()
        {
            base.viewDidDisAppear();
            // Destroys the rows built when the constructor called Init.
            friendView.friendListView.Dispose();

            UpdateManager.OnFriendScoreUpdate -= updateTextFields;
        }



        /// <summary>
        /// After a death, this view is popped and the coin view is pushed onto what remains of the
        /// stack. Otherwise pushViewControllerToRoot is used.
        /// </summary>
        private void onBtnCoinsClick(GameObject sender)
        {
            if (GameManager.previousGameState == GameManager.GameStateEnum.OnPlayerDead)
            {
                navigationController.popViewController();
                navigationController.pushViewController(new CoinViewController(GUIManager.sharedInstance.uiRoot));
                return;
            }
            navigationController.pushViewControllerToRoot(new CoinViewController(GUIManager.sharedInstance.uiRoot));
        }

        /// <summary>
        /// Same two paths as the coin button, opening WrencheViewController.
        /// </summary>
        private void onBtnKeysClick(GameObject sender)
        {
            if (GameManager.previousGameState == GameManager.GameStateEnum.OnPlayerDead)
            {
                navigationController.popViewController();
                navigationController.pushViewController(new WrencheViewController(GUIManager.sharedInstance.uiRoot));
                return;
            }
            navigationController.pushViewControllerToRoot(new WrencheViewController(GUIManager.sharedInstance.uiRoot));
        }


        private void onBtnHomeClick(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            Close();
        }
        /// <summary>
        /// The Friends button on this window just closes it, the same as Home.
        /// </summary>
        private void onBtnFriendsClick(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            Close();
        }

        private void onBtnSettingsClick(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            if (GameManager.previousGameState == GameManager.GameStateEnum.OnPlayerDead)
            {
                navigationController.popViewController();
                navigationController.pushViewController(new SettingsViewController(m_uiRoot));
                return;
            }
            // The flag is set only on the path that is not after a death, before pushing to the
            // root.
            QueueManager.IngoreUpdateAfterClosePopUp = true;
            navigationController.pushViewControllerToRoot(new SettingsViewController(m_uiRoot));
        }
        private void onBtnShopClick(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            if (GameManager.previousGameState == GameManager.GameStateEnum.OnPlayerDead)
            {
                navigationController.popViewController();
                navigationController.pushViewController(new ShopMainController(m_uiRoot));
                return;
            }
            QueueManager.IngoreUpdateAfterClosePopUp = true;
            // Same two paths as settings, opening ShopMainController.
            navigationController.pushViewControllerToRoot(new ShopMainController(m_uiRoot));
        }
    }
}
