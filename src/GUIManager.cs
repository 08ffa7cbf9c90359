/*
 * Singleton MonoBehaviour that holds the UI prefab references and the static helpers for showing
 * popups. Each popup is pushed on the NavigationController created in Start with the main menu as
 * its root. Awake stores sharedInstance, and every static helper goes through it. Update routes
 * the Escape/back key either to handlers registered on nativeBack or to the current view's back
 * action. The class also listens to GameManager's death and respawn events to show the save-me
 * screen and a flash. It keeps one reusable mission-done popup with a FIFO queue of titles waiting
 * to be shown.
 */
using System.Collections.Generic;
using Assets.Sources.Managers;
using UnityEngine;
using Runner.UI;
using Runner.Music;


    /// <summary>
    ///     Handles loading and management of all GUI Elements
    /// </summary>
    public class GUIManager : MonoBehaviour
    {
        public delegate void NativeBackAction();

        /// <summary>
        /// Mirrors every handler added to _nativeBack through the accessor. This lets
        /// nativeBackIsEmty count them and lets RemoveAllBackEvents unsubscribe each one, because
        /// an event cannot be enumerated from outside.
        /// </summary>
        private static List<NativeBackAction> delegates = new List<NativeBackAction>();
        public static PopUpController activePopUp = null;

        private static event NativeBackAction _nativeBack = null;
        /// <summary>
        /// Add and remove update both the event and the list, so the two stay in step. A handler
        /// added twice appears twice in each and must be removed twice.
        /// </summary>
        public static event NativeBackAction nativeBack { add { _nativeBack += value; delegates.Add (value); } remove { _nativeBack -= value; delegates.Remove(value); } }

        public static bool nativeBackIsEmty
        {
            get {
                return delegates.Count == 0;
            }
        }

        /// <summary>
        /// Unsubscribes every recorded handler one by one, then empties the list. Since _nativeBack
        /// changes only through the accessor and here, it is null afterward, and Update falls back
        /// to the view's back action.
        /// </summary>
        public static void RemoveAllBackEvents()
        {
            foreach (NativeBackAction d in delegates)
            {
                _nativeBack -= d;
            }
            delegates.Clear();
        }

        public static void showPopUpMessage( string messageText )
        {
            // Stores the popup in activePopUp before pushing it, so other code can reach the most
            // recent message popup.
            activePopUp = new PopUpController( sharedInstance.uiRoot, messageText );
            sharedInstance.navigationController.pushViewControllerPopup( activePopUp );
        }

        public static void showSaveUpPopUp()
        {
            sharedInstance.navigationController.pushViewControllerPopup( new SaveUpController( sharedInstance.uiRoot ) );
        }

        public static NotEnoughMoneyCotroller showNotEngoughMoneyPopUp(WhatUserWant wish)
        {
            // An empty text means DbHelper found a purchase count of 0, so no popup is pushed and
            // the caller receives null.
            string messageText = GetNotEngoughText(wish);
            if (string.IsNullOrEmpty(messageText))
            {
                return null;
            }
            return (NotEnoughMoneyCotroller)sharedInstance.navigationController.pushViewControllerPopup(new NotEnoughMoneyCotroller(sharedInstance.uiRoot, messageText));
        }

        /// <summary>
        /// DbHelper sets messageCount to the amount of the purchase it picks for the wish. A
        /// count of 0 yields an empty string, which makes showNotEngoughMoneyPopUp show nothing and
        /// return null.
        /// </summary>
        public static string GetNotEngoughText(WhatUserWant wish)
        {
            // The enum value's name, lowercased, is used twice in the sentence. A count of 500
            // gives "Do you want to buy 500 " followed by that name.
            var messageWhat = wish.Type.ToString().ToLower();
            int messageCount;
            DbHelper.GetAppropriateIdForPurchase(wish, out messageCount);
            if (messageCount == 0)
            {
                return string.Empty;
            }
            return "You don't have enough " + messageWhat + ". Do you want to buy " + messageCount + " " + messageWhat + "?";
        }

        public static RateItController showRateItPopUp(out bool result)
        {

            // The out value reports whether the popup was shown, so callers can move on to the
            // next popup when it is false.
            result = NotificationManager.AllowRate;
            if (result)
            {
                // QueueManager.checkForTime is started before the popup is pushed, and only when
                // the popup is actually shown.
                QueueManager.checkForTime.Start();
                return (RateItController)sharedInstance.navigationController.pushViewControllerPopup(new RateItController(sharedInstance.uiRoot));
            }

            return null;
        }

        public static SalePopUpController showSalePopUp(out bool result)
        {
            // Shown only when a sale is active and its item has not already been bought.
            result = Settings.activeSale.Sale != null && !Settings.activeSale.SaleItemWasBought();
            if (result)
            {
                return (SalePopUpController)sharedInstance.navigationController.pushViewControllerPopup(new SalePopUpController(sharedInstance.uiRoot));
            }
            return null;
        }

        public static FacebookPopUpController showFacebookPopUp(out bool result)
        {
            // Shown only while the "Reward" player setting is "0", which leaves GetReward false.
            result = !NotificationManager.GetReward;
            if (result)
            {
                return (FacebookPopUpController)sharedInstance.navigationController.pushViewControllerPopup(new FacebookPopUpController(sharedInstance.uiRoot));
            }
            return null;
        }

        public static UpdateInfoPopUpController showUpdateInfoPopUp(out bool result)
        {
            // Shown only while DataManager.playerState.ShowUpdateInfoPopUp is false.
            result = !DataManager.playerState.ShowUpdateInfoPopUp;
            if (result)
            {
                return (UpdateInfoPopUpController)sharedInstance.navigationController.pushViewControllerPopup(new UpdateInfoPopUpController(sharedInstance.uiRoot));
            }
            return null;
        }

        public static void showInterstitialAD(out bool result)
        {
            // Only the stored value "0" suppresses the ad; any other value shows it, and result
            // reports which case happened.
            result = DbHelper.GetGameAndPlayerSettings("AllowAD", DbHelper.Tables.PlayerSettings) == "0" ? false : true;
            if (result)
            {
                SingletonMonoBehaviour<AdHandler>.Instance.ShowFullScreenAd();
            }

        }

        /// <summary>
        /// Serialized prefab references. Within this class, only PopUpMissionDonePrefab,
        /// FullScreenFlash and LoadingScreen are instantiated, each under uiRoot.
        /// </summary>
        public GameObject DailyMissionsPrefab;

        public GameObject FriendsPrefab;

        public GameObject GameOverPrefab;

        public GameObject GamePlayPrefab;

        public GameObject MainMenuPrefab;

        public GameObject MissionsPrefab;

        public GameObject PausePrefab;

        public GameObject PopUpPrefab;

        public GameObject PopUpMissionDonePrefab;

        public GameObject SaveMePrefab;

        public GameObject SettingsPrefab;

        public GameObject NewRecordPrefab;

        public GameObject MagicBoxPrefab;

        public GameObject FullScreenFlash;

        public GameObject LoadingScreen;

        public GameObject NotEnoughMoneyPrefab;

        public GameObject FacebookFriendsLogin;

        public GameObject CoinFlash;

        public GameObject RateIt;

        public GameObject SavePopUp;

        public GameObject FacebookPopUp;

        public GameObject UpdateInfoPopUp;

        public GameObject SalePopUp;

        public GameObject MagicBoxPopUp;

        public GameObject InvitePopUp;

        public CoinFlash SwitchForCoinFlash;

        [Header("New UI")]
        public GameObject ShopMain;

        public GameObject Coin;

        public GameObject Wrenches;

        public GameObject Boosters;

        public GameObject Characters;

        public GameObject Bikes;

        public GameObject Upgrades;

        public GameObject Deal;

        public Color labelBonusMultiplerColor;

        public Color labelFriendItemSelfColor;

        public GameObject missionScrollItemPrefab;

        public GameObject friendScrollItemPrefab;

        //Singleton
        public static GUIManager sharedInstance;

        public bool isSaveMeSpendKey;

        public UIRoot uiRoot;

        public Runner.UI.NavigationController navigationController;

        /// <summary>
        /// Seconds between the player's death and the push of the save-me view.
        /// </summary>
        public float saveMePopUpDelay = 2;

        /// <summary>
        /// Titles of completed missions that arrived while the popup was visible. They are shown
        /// oldest first by CheckMissionDonePopupForDestroy. The list is created in Start, so it
        /// must exist before ShowMissionCompletePopup is called.
        /// </summary>
        private List<string> comleteMissionPopupQueque;
        private PopUpMissionDoneView popupMissionDone;

        /// <summary>
        /// Assigning the singleton in Awake makes it available to other objects' Start methods and
        /// to the static helpers.
        /// </summary>
        void Awake()
        {
            //Singleton
            sharedInstance = this;
        }


        // Use this for initialization
        void Start()
        {
            // The main menu becomes the root view, and the controller is also published as
            // NavigationController.sharedInstance for code that does not go through GUIManager.
            MainMenuViewController mainMenuViewController = new MainMenuViewController(this.uiRoot);
            this.navigationController = new NavigationController(mainMenuViewController);
            Runner.UI.NavigationController.sharedInstance = this.navigationController;

            // The mission-done popup is created once and left inactive, and every mission popup
            // afterward reuses it.
            InitMissionDonePopUp();
            GameManager.OnPlayerDead += OnPlayerDead;
            GameManager.OnRespawn += OnRespawn;
            comleteMissionPopupQueque = new List<string>();
        }

        void OnPlayerDead()
        { 
            // Invoke finds the method by its string name, so renaming saveMeDalay breaks the
            // save-me screen without a compile error.
            Invoke("saveMeDalay", saveMePopUpDelay);
        }

        void OnRespawn()
        {
            ShowScreenFlash();
        }

        public void ShowScreenFlash()
        {
            NGUITools.AddChild(uiRoot.gameObject, FullScreenFlash);
        }

        public void ShowLoadingScreen()
        {
            NGUITools.AddChild(uiRoot.gameObject, LoadingScreen);
        }

        void Update()
        {
            // Back-key presses are ignored while a tutorial run is in play.
            if (TutorialManager.TutorialGame && GameManager.isGamePlaying())
            {
                return;
            }

            // On Android, Unity reports the hardware back button as KeyCode.Escape. Registered
            // nativeBack handlers take priority over the current view's own back action.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (_nativeBack != null) { _nativeBack( );}
                else {
                    NavigationController.CurrentViewBackAction();
                }
            }
        }

        public void ShowAbstractPopup(string titleText, float time = 0)
        {
            // A time of 0 shows the popup at once; any other value waits that many seconds in a
            // coroutine. Neither path checks the queue, so either can overwrite a title that is
            // already showing.
            if (time != 0)
            {
                StartCoroutine(CallAbstractPopup(time, titleText));
            }
            else
            {
                GetPopUp(titleText);
            }
        }

        private System.Collections.IEnumerator CallAbstractPopup(float time, string titleText)
        {
            yield return new WaitForSeconds(time);
            GetPopUp(titleText);
        }

        public void InitMissionDonePopUp()
        {
            popupMissionDone = NGUITools.AddChild(uiRoot.gameObject, PopUpMissionDonePrefab).GetComponent<PopUpMissionDoneView>();
            popupMissionDone.cachedGameObject.SetActive(false);
        }

        public void ShowMissionCompletePopup(string titleText)
        {
            // When the popup is hidden the title is shown now; otherwise it waits in the queue
            // until the current one finishes.
            if (!popupMissionDone.cachedGameObject.activeSelf)
            {
                ShowMissionDonePopUp(titleText);
            }
            else
            {
                comleteMissionPopupQueque.Add(titleText);
            }
        }

        public void GetPopUp(string titleText)
        {
            ShowMissionDonePopUp(titleText);
        }

        private void ShowMissionDonePopUp(string titleText)
        {
            
            SoundsManager.PlaySoundMissionDoneInGame();
            popupMissionDone.cachedGameObject.SetActive(true);
            popupMissionDone.labelMissionTitle.text = titleText;
        }

        /// <summary>
        /// Shows the next queued title in the same popup and restarts its display through
        /// StartInvokeShowingMissionDone, or hides the popup when the queue is empty. For example,
        /// if A is showing and B and C are queued, successive calls show B, then C, then hide the
        /// popup.
        /// </summary>
        public void CheckMissionDonePopupForDestroy()
        {
            if (comleteMissionPopupQueque.Count > 0)
            {
                popupMissionDone.labelMissionTitle.text = comleteMissionPopupQueque[0];
                comleteMissionPopupQueque.RemoveAt(0);
                popupMissionDone.StartInvokeShowingMissionDone();
            }
            else
            {
                popupMissionDone.cachedGameObject.SetActive(false);
            }
        }
        private void saveMeDalay()
        {
            // Pushed as a full view with pushViewController, not as a popup.
            this.navigationController.pushViewController(new SaveMeViewController(uiRoot));
        }
    }
