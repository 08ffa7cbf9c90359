using UnityEngine;

namespace Runner.UI
{
    /// <summary>
    /// Widgets of the missions screen opened from the main menu; the panel slides in as soon as
    /// the prefab is instantiated.
    /// </summary>
    public class MissionsView : MonoBehaviour
    {
        public UIButton btnHome;
        public UILabel labelCoins;
        public UILabel labelCurrentMultipler;
        public UILabel labelProgressMissionSet;
        public MissionListView missionListView;
        public TweenPosition tweenPanel;

        private void Awake()
        {
            tweenPanel.ResetToBeginning();
            tweenPanel.PlayForward();
        }
    }
}
