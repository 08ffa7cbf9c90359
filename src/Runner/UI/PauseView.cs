/*
 * Holds the pause screen's buttons, its score, coin, key and multiplier labels, the sound and
 * music toggles, and the mission list and daily rune widgets, which PauseViewController fills and
 * wires.
 */
using Runner.ToggleBtn;
using UnityEngine;

namespace Runner.UI
{
    public class PauseView : MonoBehaviour
    {
        public UIButton btnPause;
        public UIButton btnHome;
        public UIButton btnResume;
        public UIButton btnSound;
        public UIButton btnMusic;

        public UILabel labelScore;
        public UILabel labelCoins;
        public UILabel labelKeys;
        public UILabel labelMultipler;

        public UIToggleStateBtn iconSound;
        public UIToggleStateBtn iconMusic;

        public MissionListView missionListView;
        public UISprite spriteDailyMission;
        public DailyRuneController dailyRuneController;
    }
}
