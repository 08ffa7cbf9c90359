/*
 * Creates the gameplay HUD from its prefab under the UI root and handles its navigation. The pause
 * button and the back action either pause the game and push the pause view, or end the resume
 * countdown. Button and game listeners are attached in viewWillAppear and removed in
 * viewWillDisAppear. The controller also builds the two quick-boost offers under the view's
 * widget, and hides the unbought ones when GamePlayView.LateUpdate calls Close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Runner.Music;
using UnityEngine;

namespace Runner.UI
{
    public class GamePlayViewController : ViewControllerBase
    {
        private GamePlayView gamePlayView;

        public GamePlayViewController(UIRoot uiRoot)
        {
            m_uiRoot = uiRoot;
            viewObject = NGUITools.AddChild(m_uiRoot.gameObject, GUIManager.sharedInstance.GamePlayPrefab);
            gamePlayView = viewObject.GetComponent<GamePlayView>();
            if (TutorialManager.TutorialGame)
            {
                // Tutorial runs start with the HUD children hidden. ChangeStateView relies on
                // sharedInstance, which the new view's Awake sets during AddChild.
                ChangeStateView(false);
            }
        }

        /// <summary>
        /// Toggles children in the order HelpScripts.GetChildren returns, after removing ignored
        /// names, and skips the first child and the last two. For example, six children toggle
        /// indices 1 to 3, and three or fewer toggle none.
        /// </summary>
        public static void ChangeStateView(Boolean state, List<String> IgoreList = null)
        {
            List<GameObject> child = HelpScripts.GetChildren(GamePlayView.sharedInstance.gameObject);
            if (IgoreList != null)
            {
                child = child.Where(x => !IgoreList.Contains(x.name)).ToList();
            }
            for (Int32 i = 1, size = child.Count - 2; i < size; i++)
            {
                child[i].SetActive(state);
            }
        }

        /// <summary>
        /// A call while the button is already active restarts the pop-up's timer instead.
        /// </summary>
        public static void ActiveMultyBonusButton()
        {
            if (GamePlayView.sharedInstance.MultyBonusButton.active)
            {
                PopUpGetBonusView.Instance.ResetTime();
                return;
            }
            GamePlayView.sharedInstance.MultyBonusButton.SetActive(true);
        }

        /// <summary>
        /// Back while playing pauses the game and opens the pause view; otherwise it ends the
        /// countdown through HideCounting, which resumes the game.
        /// </summary>
        public override void viewWillBackAction()
        {
            if (GameManager.isGamePlaying())
            {
                GameManager.TriggerGamePause();
                navigationController.pushViewController(new PauseViewController(m_uiRoot));
            }
            else
            {
                gamePlayView.HideCounting();
            }
        }

        /// <summary>
        /// The pause button is enabled on appear and turned off by pause, death or disappearance.
        /// </summary>
        public override void viewWillAppear()
        {
            base.viewWillAppear();
            gamePlayView.SetGamePlayViewController(this);
            UIEventListener.Get(gamePlayView.btnPause.gameObject).onClick += onBtnPauseClick;
            GameManager.OnPause += OnPause;
            GameManager.OnPlayerDead += OnPlayerDead;
            gamePlayView.btnPause.isEnabled = true;
        }

        private void OnPause()
        {
            gamePlayView.btnPause.isEnabled = false;
        }

        private void OnPlayerDead()
        {
            gamePlayView.btnPause.isEnabled = false;
        }

        public override void viewWillDisAppear()
        {
            base.viewWillDisAppear();
            GameManager.OnPause -= OnPause;
            GameManager.OnPlayerDead -= OnPlayerDead;
            gamePlayView.btnPause.isEnabled = false;
            UIEventListener.Get(gamePlayView.btnPause.gameObject).onClick -= onBtnPauseClick;
        }

        private void onBtnPauseClick(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            viewWillBackAction();
        }

        public void InitQuickBoost()
        {
            // Old boost objects are destroyed before the new pair is added; Destroy takes effect
            // at the end of the frame.
            foreach (var item in HelpScripts.GetChildren(gamePlayView.quickBoostWidget))
            {
                GameObject.Destroy(item);
            }
            // ScreenBoostList needs at least two entries: entry 1 goes on the left and entry 0 on
            // the right.
            LeftBoost = NGUITools.AddChild(gamePlayView.quickBoostWidget, BonusManager.shared.ScreenBoostList[1].gameObject).GetComponent<BaseForBoostItems>();
            RightBoost = NGUITools.AddChild(gamePlayView.quickBoostWidget, BonusManager.shared.ScreenBoostList[0].gameObject).GetComponent<BaseForBoostItems>();
            LeftBoost.SetBonusOnScreenPosition(gamePlayView.quickBoostWidget, BaseForBoostItems.BonusOnScreenPosition.LEFT);
            RightBoost.SetBonusOnScreenPosition(gamePlayView.quickBoostWidget, BaseForBoostItems.BonusOnScreenPosition.RIGHT);
            LeftBoost.ShowBonus();
            RightBoost.ShowBonus();
        }

        /// <summary>
        /// Boosts already bought are left showing.
        /// </summary>
        public void Close()
        {
            if (RightBoost != null && !RightBoost.isBuyed)
            {
                 RightBoost.HideBonus();
            }
            if (LeftBoost != null && !LeftBoost.isBuyed)
            {
                LeftBoost.HideBonus();
            }
        }

        public BaseForBoostItems RightBoost;
        public BaseForBoostItems LeftBoost;
    }
}
