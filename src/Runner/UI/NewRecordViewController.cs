using Runner.Music;
using UnityEngine;

namespace Runner.UI
{
    /// <summary>
    /// Shows the high score the run has just set; Next (or back) goes on to the pending magic
    /// boxes or straight to game over, as the save-me screen does when there is no record.
    /// </summary>
    public class NewRecordViewController : ViewControllerBase
    {
        private NewRecordView newRecordView;

        public NewRecordViewController(UIRoot uiRoot)
        {
            m_uiRoot = uiRoot;
            viewObject = NGUITools.AddChild(m_uiRoot.gameObject, GUIManager.sharedInstance.NewRecordPrefab);
            newRecordView = viewObject.GetComponent<NewRecordView>();
            newRecordView.labelScore.text = "[b]" + DataManager.playerState.highScore;
            SoundsManager.PlaySoundNewRecord();
        }

        public override void viewWillBackAction()
        {
            Next();
        }

        public override void viewWillAppear()
        {
            base.viewWillAppear();
            UIEventListener.Get(newRecordView.btnNext.gameObject).onClick += onBtnNextClick;
        }

        public override void viewWillDisAppear()
        {
            base.viewWillDisAppear();
            UIEventListener.Get(newRecordView.btnNext.gameObject).onClick -= onBtnNextClick;
        }

        private void onBtnNextClick(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            Next();
        }

        private void Next()
        {
            navigationController.popViewController();
            if (BonusManager.shared.magicBox.BoxAmount > 0)
            {
                navigationController.pushViewController(new MagicBoxViewController(m_uiRoot, typeof(GameOverViewController)));
            }
            else
            {
                navigationController.pushViewController(new GameOverViewController(m_uiRoot));
            }
        }
    }
}
