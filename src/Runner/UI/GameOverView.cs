/*
 * Holds inspector references for the game-over screen: mission and friend panels, mission-set
 * progress widgets, navigation and share buttons, currency and score labels, and position tweens.
 * The class has no behaviour of its own.
 */
using UnityEngine;
using Runner;
using Runner.Music;
using Runner.Social;

using UnityEngine.Assertions;


namespace Runner.UI
{
    public class GameOverView : MonoBehaviour
    {
        public UISprite screenMission;
        public UISprite screenFriend;
        public MissionListView missionListView;

        public UILabel labelCurrentMultipler;
        public UILabel labelProgressMissionSet;
        public UIProgressBar progressBarMissionSet;

        public UIButton btnHome;
        public UIButton btnSettings;
        public UIButton btnShop;
        public UIButton btnRetry;
        public UIButton btnCoins;
        public UIButton btnKeys;
        public UIButton btnNext;

        public UILabel labelCoins;
        public UILabel labelKeys;
        public UILabel labelTotalScore;
        public UILabel labelCoinsCount;
        public UIButton btnShareFacebook;
        public FriendListView friendListView;

        /// <summary>
        /// One position tween each for the missions and friends panels, matching screenMission and
        /// screenFriend, and one each for the top and bottom menus.
        /// </summary>
        public TweenPosition tweenMissionsSprite;
        public TweenPosition tweenFriendsSprite;
        public TweenPosition tweensTopMenu;
        public TweenPosition tweensBottomMenu;
        /// <summary>
        /// Neither move flag is read, and Awake and OnApplicationFocus are
        /// empty.
        /// </summary>
        private bool move = true;
        private bool move2 = true;
        void Awake()
        {
        }


        void OnApplicationFocus(bool focusStatus)
        {

        }
    }
}
