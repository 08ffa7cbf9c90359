/*
 * Drives the rate-the-app popup. The constructor instantiates the RateIt prefab under the UI root
 * and caches its RateItView. viewWillAppear and viewWillDisAppear attach and detach the three
 * button handlers as a pair, so repeated appearances don't stack them. Each handler logs the
 * answer to Statistics and calls Close, which plays the view's tweens backwards and pops this
 * controller off the navigation stack only once the scale tween has finished.
 */
using System.Collections.Generic;
using Assets.Sources.Managers;
using Runner;
using Runner.Music;
using Runner.Social;
using static Stats;
using UnityEngine;

namespace Runner.UI
{
    public class RateItController : ViewControllerBase
    {
        private RateItView rateItView;

        public RateItController(UIRoot uiRoot)
        {
            m_uiRoot = uiRoot;
            viewObject = NGUITools.AddChild(m_uiRoot.gameObject, GUIManager.sharedInstance.RateIt);
            rateItView = viewObject.GetComponent<RateItView>();
        }

        public void Close()
        {
            // The callback is registered before the reverse plays so it fires at the end of this
            // run; clearing onFinished inside it keeps a later run of the same tween from popping
            // the controller again.
            rateItView.tw_scale.AddOnFinished(() =>
            {
                rateItView.tw_scale.onFinished.Clear();
                viewWillBackAction();
            });

            rateItView.tw_alpha_bg.PlayReverse();
            rateItView.tw_alpha.PlayReverse();
            rateItView.tw_scale.PlayReverse();
        }

        public override void viewWillBackAction()
        {
            navigationController.popViewController();
        }

        public override void viewWillAppear()
        {
            base.viewWillAppear();
            UIEventListener.Get(rateItView.btnYes.gameObject).onClick += onBtnYesClick;
            UIEventListener.Get(rateItView.btnNo.gameObject).onClick += onBtnNoClick;
            UIEventListener.Get(rateItView.btnLater.gameObject).onClick += onBtnLaterClick;
        }

        public override void viewWillDisAppear()
        {
            base.viewWillDisAppear();
            UIEventListener.Get(rateItView.btnYes.gameObject).onClick -= onBtnYesClick;
            UIEventListener.Get(rateItView.btnNo.gameObject).onClick -= onBtnNoClick;
            UIEventListener.Get(rateItView.btnLater.gameObject).onClick -= onBtnLaterClick;
        }

        /// <summary>
        /// Yes and No both set AllowRate to false in memory and in storage; only Yes also clears
        /// RatePopUpActive and opens the Play Store review page.
        /// </summary>
        private void onBtnYesClick(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            DbHelper.SaveNow("RatePopUpActive", 0);
            Close();
            NotificationManager.AllowRate = false;
            DbHelper.SaveNow("AllowRate", 0);
            Statistics.CustomEventWithParametrs(Events.RatePopUp, new Dictionary<string, string> { { "Answer", "Yes" } });
            EtceteraAndroid.openReviewPageInPlayStore(false);
        }

        private void onBtnNoClick(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            NotificationManager.AllowRate = false;
            DbHelper.SaveNow("AllowRate", 0);
            Statistics.CustomEventWithParametrs(Events.RatePopUp, new Dictionary<string, string> { { "Answer", "No" } });
            Close();
        }

        private void onBtnLaterClick(GameObject sender)
        {
            Statistics.CustomEventWithParametrs(Events.RatePopUp, new Dictionary<string, string> { { "Answer", "Later" } });  
            // Later leaves AllowRate as it is and only raises the queue flag before closing.
            QueueManager.IngoreUpdateAfterClosePopUp = true;
            SoundsManager.PlaySoundButtonClick();
            Close();
        }
    }
}
