/*
 * Holds the invite popup's close button, friend list and the fade and scale tweens used to close
 * it.
 */
using UnityEngine;

namespace Runner.UI
{
    public class InvitePopUpView : MonoBehaviour
    {
        public UIButton btnClose;

        public InvitableFriendListView friendListView;

        public TweenAlpha tw_alpha_bg;
        public TweenAlpha tw_alpha;
        public TweenScale tw_scale;

    }
}
