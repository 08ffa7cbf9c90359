using UnityEngine;

namespace Runner.UI
{
    /// <summary>
    /// The Facebook log-in prompt placed in an empty friends list (GUIManager.FacebookFriendsLogin).
    /// The list that places it wires btnLogin to SocialNetworkingManager.Login and switches between
    /// the log-in and the loading widgets, so nothing else may subscribe to btnLogin.
    /// </summary>
    public class FacebookLoginController : MonoBehaviour
    {
        public UIButton btnLogin;
        public GameObject loginWidjet;
        public GameObject loadingWidjet;
    }
}
