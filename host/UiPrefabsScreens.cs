using System.Linq;
using Runner.ToggleBtn;
using Runner.UI;
using UnityEngine;

namespace Host
{
    /// <summary>The menu, run and result screens, the friends and settings screens, the magic box and the
    /// pop-ups.</summary>
    public static partial class UiPrefabs
    {
        /// <summary>The main menu slides in as one group (TweenAllAtOnce): the top bar, the left column with
        /// the daily and mission buttons (its slide also plays alone, with the box and fuel slides, when those
        /// screens open), the box and fuel buttons (the fuel slide marks the end of the group), the bottom row.
        /// Play stays in the middle. The other buttons take taps once the menu has slid in, when the
        /// controller turns their colliders on with their listeners.</summary>
        static GameObject MainMenu()
        {
            return View<MainMenuView>(v =>
            {
                GameObject group = v.tweenAllAtOnce.gameObject;
                Under(Group(group, "TopMenu", new Vector3(0f, 500f, 0f), new Vector3(0f, 300f, 0f)),
                    v.btnCoins, v.coinsLabel, v.btnKeys, v.keysLabel, v.labelForKeys, v.btnSettings);
                Under(Group(group, "LeftMenu", new Vector3(-900f, 0f, 0f), new Vector3(-500f, 0f, 0f)),
                    v.btnDailyMission, v.spriteDailyMissionAttention, v.btnMission);
                Under(Group(group, "BottomMenu", new Vector3(0f, -500f, 0f), new Vector3(0f, -300f, 0f)),
                    v.btnFriends, v.btnShop, v.btnUpgrade, v.NewIcon, v.btnCommunity);
                Under(group, v.btnBox, v.btnFuel);
                v.tweenBoxBtn = Slide(Tween(v.btnBox.gameObject.AddComponent<TweenPosition>()), new Vector3(900f, 100f, 0f), new Vector3(500f, 100f, 0f));
                v.tweenFuelBtn = Slide(Tween(v.btnFuel.gameObject.AddComponent<TweenPosition>()), new Vector3(900f, -100f, 0f), new Vector3(500f, -100f, 0f));
                Under(v.btnFuel, v.FuelCounter);
                // What the prefab shows before the code first writes the counters (it does not in the tutorial).
                v.coinsLabel.text = v.keysLabel.text = "[b]0";
                v.FuelCounter.text = "0";
                foreach (UIButton button in new[] { v.btnFriends, v.btnUpgrade, v.btnShop, v.btnMission, v.btnDailyMission, v.btnSettings,
                    v.btnCommunity, v.btnCoins, v.btnKeys, v.btnBox, v.btnFuel })
                {
                    button.collider.enabled = false;
                }
            }, "tweenBoxBtn", "tweenFuelBtn").gameObject;
        }

        static GameObject Group(GameObject parent, string name, Vector3 from, Vector3 to)
        {
            GameObject go = Child(parent, name);
            Slide(Tween(go.AddComponent<TweenPosition>()), from, to);
            return go;
        }

        /// <summary>The HUD. GamePlayViewController.ChangeStateView hides the children between the first and
        /// the last two for the tutorial, and EndEducationTrigger shows them again but "FBFriends" (the friend
        /// avatar, which the friend beater shows). So: the bonus timers first (the shield timer serves the
        /// shield tutorial), then the top bar, the coin bag, the friend avatar and the centre (pause
        /// countdown, multi-boost offer, quick boosts), then the shield-tapping hint and, last, the object the
        /// tutorial tips are put under (TutorialManager.Open).</summary>
        static GameObject GamePlay()
        {
            return View<GamePlayView>(v =>
            {
                Under(v.bonusWidget, v.spriteDoubleScore, v.spriteHighJump, v.spriteMagnet, v.spriteDaily, v.spriteShield);
                foreach (CircleProgressBar bar in new[] { v.spriteDoubleScore, v.spriteHighJump, v.spriteMagnet, v.spriteDaily, v.spriteShield })
                {
                    bar.inScreenAlign = bar is CircleProgressBarDaily || bar is CircleProgressBarShield ? CircleProgressBar.ScreenAlign.RIGHT : CircleProgressBar.ScreenAlign.LEFT;
                    bar.gameObject.SetActive(false);
                }
                Caption(v.spriteDoubleScore.gameObject, "Double score");
                Caption(v.spriteHighJump.gameObject, "High jump");
                Caption(v.spriteMagnet.gameObject, "Magnet");
                Under(Child(v, "Top"), v.btnPause, v.labelScore, v.labelCoins, v.labelMultipler);

                GameObject bag = Child(v, "CoinsBag");
                Under(bag, v.coinsBagProgress, v.coinsBag, v.coinsLight, v.PrizeScore);
                Tween(v.coinsBag.gameObject.AddComponent<TweenScale>()).to = new Vector3(1.2f, 1.2f, 1f);
                Tween(v.coinsBag.gameObject.AddComponent<TweenScale>()).to = new Vector3(0.5f, 0.5f, 1f);
                v.CoinsBagMoveToCenter = Tween(v.coinsBag.gameObject.AddComponent<TweenPosition>());
                v.CoinsBagAlpha = Tween(v.coinsBag.gameObject.AddComponent<TweenAlpha>());
                v.CoinsBagAlpha.from = 1f;
                v.CoinsBagAlpha.to = 0f;
                Tween(v.coinsBagProgress.gameObject.AddComponent<TweenScale>()).to = new Vector3(0f, 1f, 1f);
                Slide(Tween(v.PrizeScore.gameObject.AddComponent<TweenPosition>()), Vector3.zero, new Vector3(0f, 100f, 0f));
                Tween(v.PrizeScore.gameObject.AddComponent<TweenAlpha>());
                Tween(v.PrizeScore.gameObject.AddComponent<TweenRotation>()).to = new Vector3(0f, 0f, 10f);

                v.friendsAvatarElement = Child(v, "FBFriends");
                Under(v.friendsAvatarElement, v.loadedAvatar, v.defaultPlayerAvatar, v.defaultFriendAvatar, v.labelFriendsScore);
                v.tweenAlphaFBFriends = Tween(v.friendsAvatarElement.AddComponent<TweenAlpha>());

                GameObject centre = Child(v, "Centre");
                Under(centre, v.spriteCounting);
                Under(centre, v.MultyBonusButton, v.quickBoostWidget);
                Hide(v.spriteCounting);
                MultiBoostOffer(v.MultyBonusButton);

                Caption(v.spriteShieldTapping, "Double tap");
                v.spriteShieldTapping.SetActive(false);
                v.spriteShieldTapping.transform.SetAsLastSibling();
                Child(v, "Tips");
            }, "friendsAvatarElement", "tweenAlphaFBFriends", "CoinsBagMoveToCenter", "CoinsBagAlpha").gameObject;
        }

        /// <summary>The multi-boost offer slides in with a 10 s bar; its button buys the boost
        /// (PopUpGetBonusView.ActivateBonuses, the button's On Click in the prefab).</summary>
        static void MultiBoostOffer(GameObject button)
        {
            PopUpGetBonusView offer = button.AddComponent<PopUpGetBonusView>();
            offer.TweenPosition = Slide(Tween(button.AddComponent<TweenPosition>()), new Vector3(0f, -500f, 0f), new Vector3(0f, -250f, 0f));
            Build(offer);
            button.AddComponent<UIButton>().onClick.Add(new EventDelegate(offer, "ActivateBonuses"));
            button.AddComponent<BoxCollider>();
            Caption(button, "Multi boost");
            button.SetActive(false);
        }

        static GameObject Pause()
        {
            return View<PauseView>(v =>
            {
                Under(v.btnSound, v.iconSound);
                Under(v.btnMusic, v.iconMusic);
                Toggle(v.iconSound, "Sound on", "Sound off");
                Toggle(v.iconMusic, "Music on", "Music off");
            }).gameObject;
        }

        /// <summary>A toggle's two faces say which state it shows.</summary>
        static void Toggle(UIToggleStateBtn toggle, string on, string off)
        {
            Caption(toggle.stateEnabled, on);
            Caption(toggle.stateDisabled, off);
        }

        /// <summary>The revive offer: its radial timer runs for 5 s (durationTime); the free
        /// button holds the invite face (child 0) and the video face (child 1); the hint for the next friend,
        /// own record or coin prize shows when the screen opens.</summary>
        static GameObject SaveMe()
        {
            return View<SaveMeView>(v =>
            {
                v.durationTime = 5f;
                Under(v.btnYes, v.btnYesLable);
                Caption(Child(v.btnNo, "Invite"), "Invite friends");
                Caption(Child(v.btnNo, "Video"), "Watch a video");
                Under(v.contFriends, v.labelFriendName, v.textureAvatar, v.labelDistanceToFriend);
                Under(v.contPlayer, v.labelDistanceToPlayer);
                Under(v.contCoinPrize, v.labelLeftToPrize);
                Hide(v.contFriends, v.contPlayer, v.contCoinPrize);
            }).gameObject;
        }

        /// <summary>Game over: the missions panel slides in with the top and bottom bars; Next slides it out
        /// and the friends panel in, and the bottom bar comes back with Home, Shop, Settings and Retry.</summary>
        static GameObject GameOver()
        {
            return View<GameOverView>(v =>
            {
                Under(v.screenMission, v.missionListView, v.labelCurrentMultipler, v.labelProgressMissionSet, v.progressBarMissionSet);
                v.tweenMissionsSprite = Slide(Tween(v.screenMission.gameObject.AddComponent<TweenPosition>()), new Vector3(Width, 14f, 0f), new Vector3(0f, 14f, 0f));
                Under(v.screenFriend, v.friendListView, v.btnShareFacebook);
                v.tweenFriendsSprite = Slide(Tween(v.screenFriend.gameObject.AddComponent<TweenPosition>()), new Vector3(Width, 18f, 0f), new Vector3(0f, 18f, 0f));
                Hide(v.screenFriend);
                GameObject top = Group(v.gameObject, "tweensTopMenu", new Vector3(0f, 500f, 0f), new Vector3(0f, 300f, 0f));
                v.tweensTopMenu = top.GetComponent<TweenPosition>();
                Under(top, v.labelCoins, v.btnCoins, v.labelKeys, v.btnKeys, v.labelTotalScore, v.labelCoinsCount);
                GameObject bottom = Group(v.gameObject, "tweensBottomMenu", new Vector3(0f, -500f, 0f), new Vector3(0f, -300f, 0f));
                v.tweensBottomMenu = bottom.GetComponent<TweenPosition>();
                Under(bottom, v.btnNext, v.btnHome, v.btnShop, v.btnSettings, v.btnRetry);
                Hide(v.btnHome, v.btnShop, v.btnSettings, v.btnRetry);
            }, "tweenMissionsSprite", "tweenFriendsSprite", "tweensTopMenu", "tweensBottomMenu").gameObject;
        }

        static GameObject NewRecord()
        {
            return View<NewRecordView>(null).gameObject;
        }

        /// <summary>The missions screen from the main menu; its panel slides up when it opens.</summary>
        static GameObject Missions()
        {
            return View<MissionsView>(v =>
            {
                Slide(v.tweenPanel, new Vector3(0f, -720f, 0f), Vector3.zero);
                Under(v.tweenPanel, v.btnHome, v.labelCoins, v.labelCurrentMultipler, v.labelProgressMissionSet, v.missionListView);
            }).gameObject;
        }

        /// <summary>A mission row: the skip button with its price, hidden with the price once the mission is
        /// done, when the done mark shows.</summary>
        static GameObject MissionRow()
        {
            return View<MissionItem>(v =>
            {
                v.objectsToHide.Add(v.labelPrice.gameObject);
                Hide(v.spriteDone);
            }).gameObject;
        }

        /// <summary>The daily mission: five day tabs (the fifth, "Day5", pays a box and shows no price), the
        /// rune panel, the slide-in panel and the fade.</summary>
        static GameObject DailyMissions()
        {
            return View<DailyMissionsView>(v =>
            {
                Slides(v.tweenSprite, 18f, Width);
                Play(v.alpha);
                for (int day = 1; day <= 5; day++)
                {
                    DayTabController tab = Item<DayTabController>(v, "Day" + day);
                    Under(tab.containerCoin, tab.labelCoinPrice);
                    Under(tab.containerKey, tab.labelKeyPrice);
                    Caption(tab.widgetDay.gameObject, "Day " + day);
                    Caption(tab.widgetToday.gameObject, "Day " + day + ": today");
                    Caption(tab.spriteDone.gameObject, "Done");
                    Hide(tab.widgetToday, tab.spriteDone, tab.containerKey);
                    v.dayTabControllerList.Add(tab);
                }
            }).gameObject;
        }

        static GameObject Friends()
        {
            return View<FriendView>(v => Play(v.tw_alpha_bg, v.tw_alpha, v.tw_scale)).gameObject;
        }

        /// <summary>A leaderboard row; the invite button (a direct child) shows for friends who don't play.</summary>
        static GameObject FriendRow()
        {
            return View<FriendItem>(v => Hide(v.btnInvite)).gameObject;
        }

        /// <summary>The log-in prompt of an empty friends list, stretched over the list's panel.</summary>
        static GameObject FacebookFriendsLogin()
        {
            return View<FacebookLoginController>(v =>
            {
                v.gameObject.AddComponent<UIStretch>();
                Under(v.loginWidjet, v.btnLogin);
                Hide(v.loadingWidjet);
            }).gameObject;
        }

        /// <summary>Settings: the settings panel and the hidden info panel with the version ("#" is replaced by
        /// it).</summary>
        static GameObject Settings()
        {
            return View<SettingsView>(v =>
            {
                Play(v.tw_alpha_bg, v.tw_alpha, v.tw_scale);
                Under(v.goSettings, v.btnInfo, v.btnRestore, v.btnFacebook, v.btnSound, v.btnMusic, v.sliderPush, v.btnClear);
                Under(v.btnSound, v.iconSound);
                Under(v.btnMusic, v.iconMusic);
                Toggle(v.iconSound, "Sound on", "Sound off");
                Toggle(v.iconMusic, "Music on", "Music off");
                v.btnFacebook.enabledText = "Log in";
                v.btnFacebook.disabledText = "Log out";
                v.sliderPush.backgroundWidget = Child(v.sliderPush, "background").AddComponent<UISprite>();
                Under(v.goInformation, v.btnCloseInfo, v.LabelVersion);
                v.LabelVersion.text = "Version #";
                Hide(v.goInformation);
            }).gameObject;
        }

        static GameObject PopUpMissionDone()
        {
            return View<PopUpMissionDoneView>(v => Slide(v.tweenPosition, new Vector3(0f, 400f, 0f), new Vector3(0f, 300f, 0f))).gameObject;
        }

        static GameObject FacebookPopUp()
        {
            return View<FacebookPopUpView>(v =>
            {
                Play(v.tw_alpha, v.tw_alpha_bg, v.tw_scale);
                Under(v.btnLogIn, v.buttonText, v.spriteInButton);
                v.buttonText.text = "Log In";
            }).gameObject;
        }

        /// <summary>The sale offer: the previews of the characters and bikes on sale (skin 1 onwards, hidden),
        /// the old price in its own box (hidden after a purchase), Done in place of Buy after it.</summary>
        static GameObject SalePopUp()
        {
            return View<SalePopUpView>(v =>
            {
                Play(v.tw_alpha, v.tw_bg_alpha, v.tw_scale);
                Under(v.btnBuy, v.BtnText);
                Under(Child(v, "OldPrice"), v.OldCost);
                Hide(v.btnDone);
                v.Characters = new[] { "Max", "Lily", "Carl", "Barry" }.Select(n => Preview(v, n)).ToArray();
                v.Bikes = new[] { "Cross", "Chopper", "Sport", "Rocket" }.Select(n => Preview(v, n)).ToArray();
            }).gameObject;
        }

        static GameObject Preview(Component parent, string name)
        {
            GameObject go = Child(parent, name);
            go.SetActive(false);
            return go;
        }

        static GameObject MagicBoxPopUp()
        {
            return View<MagicBoxPopUpView>(v =>
            {
                Play(v.tw_alpha, v.tw_bg_alpha, v.tw_scale);
                Under(v.btnVideo.gameObject, v.VideoBtnContent);
                Under(v.btnCoins, v.CoinsLabel, v.CoinsSprite, v.WrenchSprite);
            }).gameObject;
        }

        /// <summary>The magic box: the box (its appear animation ends in "Waiting", where it waits for a tap),
        /// the rewards named as MagicBox names them (hidden until one is won; each leaves through its tween),
        /// the light with its pulse and show tweens, the texts that fade, and the characters a full collection
        /// unlocks (their leave animation ends in "EndClose").</summary>
        static GameObject MagicBox()
        {
            return View<MagicBoxView>(v =>
            {
                v.RewardShowDelay = 0.3f;
                v.ShowRotationSpeed = 90;
                v.EndRotationSpeed = 90;
                v.ScaleSpeed = 200;
                v.boxController.Play("Waiting");
                v.AlphaForCommon = Tween(v.Common.gameObject.AddComponent<TweenAlpha>());
                v.Common.text = "Tap";
                foreach (UILabel label in new[] { v.ItemName, v.ItemDescription, v.CharacterName })
                {
                    Play(Tween(label.gameObject.AddComponent<TweenAlpha>()));
                    Hide(label);
                }
                Tween(v.RewardLight.gameObject.AddComponent<TweenScale>()).to = new Vector3(1.1f, 1.1f, 1f);
                Play(Tween(v.RewardLight.gameObject.AddComponent<TweenScale>()));
                Tween(v.CharacterLight.gameObject.AddComponent<TweenScale>()).to = new Vector3(1.1f, 1.1f, 1f);
                Hide(v.RewardLight, v.CharacterLight, v.Shadow);
                Hide(v.BackgroundForCharacter);
                v.RewardObjects = new[] { "Coins", "Bag Coins", "Wrench", "Bucket Wrench", "Jerrycan", "Police Badge", "Gamepad", "Score Booster", "Coins Booster" }
                    .Select(n =>
                    {
                        GameObject reward = Preview(v, n);
                        Slide(Tween(reward.AddComponent<TweenPosition>()), Vector3.zero, new Vector3(0f, 800f, 0f));
                        return reward;
                    }).ToArray();
                v.RewardCharacter = new[] { "Carl", "Barry" }.Select(n =>
                {
                    GameObject character = Preview(v, n);
                    character.AddComponent<Animator>().Play("EndClose");
                    return character;
                }).ToArray();
            }, "RewardObject", "charController", "Pulse", "ShowLight", "AlphaForCommon").gameObject;
        }
    }
}
