using UnityEngine;

namespace Runner.UI
{
    /// <summary>
    /// Holds the friends screen references: navigation and currency buttons, coin and key labels,
    /// the friend list, and the tweens for its fade and scale.
    /// </summary>
    public class FriendView : MonoBehaviour
    {
        public UIButton btnHome;
        public UIButton btnFriends;		
        public UIButton btnSettings;
        public UIButton btnShop;
		
        public UIButton btnCoins;
        public UIButton btnKeys;
		
        public UILabel labelCoins;
        public UILabel labelKeys;		
		
        public FriendListView friendListView;
        public TweenAlpha tw_alpha_bg;
        public TweenAlpha tw_alpha;
        public TweenScale tw_scale;
    }
}
