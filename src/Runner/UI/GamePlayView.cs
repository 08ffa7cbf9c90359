/*
 * Drives the in-run HUD. A coroutine polls player state about every 0.07 s to refresh the coin,
 * multiplier, score, coin-bag and daily-mission displays, while game and prize events start
 * tweens. When the coin-bag progress falls, a chain of tween-finished callbacks, gated by Reset
 * and PlayCoinPrizeBarForward, animates the bag away and back. Bonus timers stack in two columns
 * whose heights shift as bonuses start and end. When the view is enabled after OnPlay, it runs a
 * three-second countdown before resuming the game. Otherwise it closes the quick-boost offer five
 * seconds after ShowQuickBonus, and that timer is held during pause and death.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Runner.Missions;
using Runner.Missions.DailyMission;
using Runner.Music;
using Runner.PersonController;
using Runner.Social.FriendsBeater;
using UnityEngine;
using Runner.CollectedObjects;

namespace Runner.UI
{
    public class GamePlayView : MonoBehaviour
    {
        private GamePlayViewController gamePlayViewController;

        /// <summary>
        /// Countdown sprite names are this prefix followed by a digit, so LateUpdate asks for the
        /// names ending in 3, 2 and 1.
        /// </summary>
        private const string countingSpriteName = "Tutorial_";

        /// <summary>
        /// Set in Awake; DisableShieldTutorialTapping, AdditionalPointsBoostItem and
        /// GamePlayViewController reach the view through it.
        /// </summary>
        public static GamePlayView sharedInstance;

        public UIWidget bonusWidget;
        public UIButton btnPause;

        public UISprite spriteCounting;

        public GameObject spriteShieldTapping;

        public GameObject MultyBonusButton;

        public UIProgressBar coinsBagProgress;
        /// <summary>
        /// Static copies of the bag widgets, filled in Start and used by ResetAfterRestart and
        /// ResetBagCoinsProgressBarWithAnimation.
        /// </summary>
        private static UIProgressBar _coinsBagProgress;

        public UISprite coinsBag;
        private static UISprite _coinsBag;

        public UISprite coinsLight;

        public CircleProgressBar spriteDoubleScore;
        public CircleProgressBar spriteHighJump;
        public CircleProgressBar spriteMagnet;
        public CircleProgressBarDaily spriteDaily;
        public CircleProgressBarShield spriteShield;

        public UILabel labelCoins;
        public UILabel labelScore;
        public UILabel labelMultipler;

        public GameObject friendsAvatarElement;
        public UITexture loadedAvatar;
        public UITexture defaultPlayerAvatar;
        public UITexture defaultFriendAvatar;
        public UILabel labelFriendsScore;
        public TweenAlpha tweenAlphaFBFriends;

        public UILabel PrizeScore;
        public TweenPosition CoinsBagMoveToCenter;
        public TweenAlpha CoinsBagAlpha;

        /// <summary>
        /// True while the bag-emptying chain runs. UpdateCoinBagUIProgress sets it and the last leg
        /// of the chain clears it. The chain callbacks act only while it is true, and
        /// PlayBagCoinsScale skips the coin pulse in the meantime.
        /// </summary>
        public bool Reset;

        private static TweenScale BagCoinsScale;
        private static TweenScale CoinsMoveOut;
        private static TweenScale ProgressBarMove;

        private static TweenAlpha prTwa;
        private static TweenPosition prTwp;
        private static TweenRotation prTwr;

        /// <summary>
        /// Offset added to the bonus widget's drawing x to get the column x in
        /// UpdateBonusAlignment.
        /// </summary>
        private float localSize = 220;
        private Vector3 zeroPosition;
        /// <summary>
        /// Timer heights: an idle timer is parked at zeroHeight, the newest active one in a column
        /// sits at initialHeight, and each older one sits heightStep higher.
        /// </summary>
        private const float zeroHeight = -175f;
        private const float initialHeight = 200f;
        private const float heightStep = 340f;        
        private const float progressSpriteSize = 240f;
        private const float tweenTime = 0.5f;
        private float x;
        /// <summary>
        /// Tells which leg of the bag chain comes next: true for the outward leg, false once the
        /// bag has faded out and must come back.
        /// </summary>
        private bool PlayCoinPrizeBarForward = true;

        private float z;

        private CircleProgressBar[] bonuses;

        private int prizeSize;

        /// <summary>
        /// Last values written to the labels; the -1 start differs from any count of zero or more,
        /// so the first poll writes them.
        /// </summary>
        private int tempCoinCount = -1;
        private int tempMultipler = -1;
        private int oldScore = -1;
        private int newScore = -1;
        /// <summary>
        /// Realtime stamp of the countdown start; realtimeSinceStartup keeps counting even when the
        /// time scale is zero.
        /// </summary>
        private float _pauseTime;
        private bool _pauseCounterEnable;

        private List<string> _coinPrizeName;
        private int _coinPrizeCounter;
        /// <summary>
        /// Last bag progress seen by UpdateCoinBagUIProgress; a new value below it means the bag
        /// was emptied.
        /// </summary>
        private float tempValue = 0;
        private float completeProgress;
        /// <summary>
        /// Time.time when the quick-boost offer was shown; between OnPause and OnResume it holds
        /// the seconds left instead.
        /// </summary>
        private float quickBoostEnableTime;
        private float quickBoostShowingDelay = 5f;
        /// <summary>
        /// Set once the offer is closed so that LateUpdate closes it only once per ShowQuickBonus.
        /// </summary>
        public bool isAlreadyClosed;
        /// <summary>
        /// True between player death and respawn; LateUpdate does not close the offer while it is
        /// set.
        /// </summary>
        private bool isSaveMePopUp;
        public GameObject quickBoostWidget;
        /// <summary>
        /// Marks that OnPause stored the seconds left, so OnResume converts them back only once.
        /// </summary>
        private bool AfterPause;
        /// <summary>
        /// Scratch vector shared by the five position writes in UpdateBonusAlignment.
        /// </summary>
        private Vector3 tempAligmentVector;

        public void SetGamePlayViewController(GamePlayViewController controller)
        {
            gamePlayViewController = controller;
        }

        /// <summary>
        /// InitBonusTweens runs here so the bonuses array and zeroPosition exist before any
        /// SetActiveState call. x is still 0 at this point, so zeroPosition has x 0 until
        /// UpdateBonusAlignment runs.
        /// </summary>
        void Awake()
        {
            GamePlayView.sharedInstance = this;
            InitBonusTweens();
        }

        void Start()
        {

            // Screen size used below for the target of the bag's move to the center.
            DisplaySize dps = new DisplaySize();
            dps.CalculateSize();
            _coinPrizeCounter = 0;
            // Bag names, indexed by _coinPrizeCounter in ShowCoinDPS.
            _coinPrizeName = new List<string>(){"Tiny Bag", "Small Bag", "Regular Bag", "Big Bag", "Giant Bag", "Monstrous Bag","Tremendous Bag","Botomless Bag"};
            // These static copies and tween lookups must be assigned before ResetAfterRestart runs
            // at the end of Start, because it writes to all of them.
            _coinsBag = coinsBag;
            _coinsBagProgress = coinsBagProgress;
            // Component order decides the roles: the first TweenScale pulses on each coin and the
            // second plays in the emptying chain, so the bag needs at least two.
            var coinsBagScripts = coinsBag.GetComponents<TweenScale>();
            BagCoinsScale = coinsBagScripts[0];
            CoinsMoveOut = coinsBagScripts[1];
            ProgressBarMove = coinsBagProgress.GetComponent<TweenScale>();
            prTwp = PrizeScore.GetComponent<TweenPosition>();
            prTwa = PrizeScore.GetComponent<TweenAlpha>();
            prTwr = PrizeScore.GetComponent<TweenRotation>();
            // The bag flies from its current local position to x = height/12 and y = -width/2; a
            // height of 720 and a width of 1280 give (60, -640).
            CoinsBagMoveToCenter.from = coinsBag.cachedTransform.localPosition;
            CoinsBagMoveToCenter.to = new Vector3(dps.height/12f, dps.width/-2f);
            // Middle legs of the chain. When the forward fade ends, the bag's scale and position
            // are reset, it is pinned by fixed anchors, and it fades back in over 0.5 s. When that
            // reverse fade ends, the progress bar scales back.
            CoinsBagAlpha.AddOnFinished(() =>
            {
                if (Reset)
	            {

                    if (PlayCoinPrizeBarForward)
                    {
                        PlayCoinPrizeBarForward = false;
                        coinsBag.cachedTransform.localScale = new Vector3(1, 1, 1);
                        CoinsBagMoveToCenter.ResetToBeginning();
                        coinsBag.bottomAnchor.absolute = -242;
                        coinsBag.topAnchor.absolute = -64;
                        coinsBag.leftAnchor.absolute = 766;
                        coinsBag.rightAnchor.absolute = 944;
                        CoinsBagAlpha.duration = 0.5f;
                        CoinsBagAlpha.PlayReverse();
                    }
                    else
                    {
                        ProgressBarMove.PlayReverse();                        
                    }                   
	            }

            });
            CoinsBagMoveToCenter.AddOnFinished(() =>
            {
                if (Reset)
                {
                    
                }
            });
            // First and last legs. When the bar's forward scale ends, the bag moves, scales out
            // and fades over 1 s. When the bar's reverse scale ends, the move-out tween is rewound
            // and both flags return to their idle values, so coin pulses play again.
            ProgressBarMove.AddOnFinished(() =>
            {
                if (Reset)
                {
                    if (PlayCoinPrizeBarForward)
                    {
                        CoinsBagMoveToCenter.PlayForward();
                        CoinsMoveOut.PlayForward();
                        CoinsBagAlpha.duration = 1f;
                        CoinsBagAlpha.PlayForward();
                    }
                    else
                    {
                        CoinsMoveOut.ResetToBeginning();
                        PlayCoinPrizeBarForward = true;
                        Reset = false;
                    }
                    
                   
                }                             
            });
            // Each one-shot tween rewinds itself when it finishes, so the next Play starts from
            // the beginning.
            BagCoinsScale.AddOnFinished(() =>
            {
                BagCoinsScale.ResetToBeginning();
            });
            prTwp.AddOnFinished(() =>
            {
                prTwp.ResetToBeginning();
            });
            prTwr.AddOnFinished(() =>
            {
                prTwr.ResetToBeginning();
            });
            prTwa.AddOnFinished(() =>
            {
                prTwa.ResetToBeginning();               
                // Refreshed after the fade, so the next ShowCoinDPS shows the size PrizeCoins
                // reports at that point.
                prizeSize = PrizeCoins.GetCoinsPrizeSize();
                // The prize name index advances after the prize text fades. Past the last of the
                // eight names, ShowCoinDPS keeps showing the last one.
                _coinPrizeCounter++;
               
              
            });
            // Subscribed here and removed in OnDestroy, unlike the OnEnable subscriptions, so it
            // stays attached while the view is disabled.
            GameManager.OnRespawn += CountingAfterRespawn;
            ResetAfterRestart();
            prizeSize = PrizeCoins.GetCoinsPrizeSize();
            // Set after ResetAfterRestart zeroed it. tempValue stays 0, so the bar keeps this
            // value until PrizeCoins reports progress other than 0.
            coinsBagProgress.value = 0.01f;
			FriendsScoreBeater.StartBeat(this);
            
        }

        private void EnableShieldTutorialTapping()
        {
            // Shown only until the shield tutorial is completed, and checked again on every
            // restart through ResetAfterRestart.
            if (!TutorialManager.IsShieldTutorialCompleated)
            {
                spriteShieldTapping.SetActive(true);
            }
        }

        public static void DisableShieldTutorialTapping()
        {
            sharedInstance.spriteShieldTapping.SetActive(false);
        }

        /// <summary>
        /// The countdown runs only when the previous state was OnPlay and the player is not dead;
        /// the pause button stays off until HideCounting.
        /// </summary>
        private void OnEnable()
        {
            if (GameManager.previousGameState == GameManager.GameStateEnum.OnPlay && GameManager.gameState != GameManager.GameStateEnum.OnPlayerDead)
            {
                spriteCounting.gameObject.SetActive(true);
                _pauseTime = Time.realtimeSinceStartup;
                _pauseCounterEnable = true;
                btnPause.isEnabled = false;
            }
            else
            {
                spriteCounting.gameObject.SetActive(false);
                _pauseCounterEnable = false;
            }
            // Each subscription below is undone in OnDisable, so these handlers run only while the
            // view is enabled.
            bonusWidget.onChange += new UIWidget.OnDimensionsChanged(UpdateBonusAlignment);
            GameManager.OnRestart += ResetAfterRestart;
            GameManager.OnDiscardSave += ClearMultiplerColor;
            GameManager.OnGameFinished += ClearMultiplerColor;
            MissionManager.EventCollectCoin += PlayBagCoinsScale;
            // Delegates run in subscription order. A collected prize resets the bar and then
            // ShowCoinDPS shows the name and size; a lost prize resets the bar and advances the
            // name without showing it.
            PrizeCoins.CollectPrize += ResetBagCoinsProgressBarWithAnimation;
            PrizeCoins.LosePrize += ResetBagCoinsProgressBarWithAnimation;
            PrizeCoins.CollectPrize += ShowCoinDPS;
            PrizeCoins.LosePrize += UpdatePrizeCostIfNotTake;
            // Started by name so the matching StopCoroutine by name in OnDisable can stop it.
            StartCoroutine("UpdatePlayerResults");
        }

        /// <summary>
        /// Returns the bag, the progress bar and their tweens to the start pose, rewinds the prize
        /// naming and clears Reset and the chain flag. Any chain still in flight then does nothing
        /// when its callbacks fire.
        /// </summary>
        void ResetAfterRestart()
        {
            _coinsBag.cachedTransform.eulerAngles = Vector3.zero;
            _coinsBagProgress.value = 0;
            _coinsBagProgress.cachedTransform.localScale = Vector3.one;
            tempValue = 0;
            prizeSize = PrizeCoins.GetCoinsPrizeSize();
            _coinPrizeCounter = 0;
            completeProgress = 0;
            PlayCoinPrizeBarForward = true;
            CoinsBagAlpha.tweenFactor = 0;
            CoinsBagMoveToCenter.tweenFactor = 0;
            CoinsMoveOut.tweenFactor = 0;
            ProgressBarMove.tweenFactor = 0;
            coinsBag.alpha = 1;
            coinsBag.cachedTransform.localScale = UnityEngine.Vector3.one;
            coinsBagProgress.cachedTransform.localScale = UnityEngine.Vector3.one;
            Reset = false;
            EnableShieldTutorialTapping();
        }

        /// <summary>
        /// Only the angle and bar value reset here; the move-out chain starts separately when
        /// UpdateCoinBagUIProgress sees progress fall.
        /// </summary>
        void ResetBagCoinsProgressBarWithAnimation()
        {
            _coinsBag.cachedTransform.eulerAngles = Vector3.zero;
            _coinsBagProgress.value = 0;              
        }

        void UpdatePrizeCostIfNotTake()
        {
            prizeSize = PrizeCoins.GetCoinsPrizeSize();
            _coinPrizeCounter++;
        }

        /// <summary>
        /// The text is the bag name, a line break and the prize size. For example, counter 2 and
        /// prize 50 give "Regular Bag" followed by " + 50". The three tweens then play together.
        /// </summary>
        void ShowCoinDPS()
        {           
            // Bags after the eighth keep the last name.
            PrizeScore.text = _coinPrizeName[Math.Min(_coinPrizeCounter, _coinPrizeName.Count - 1)] + "\n + "+prizeSize;
            prTwa.Play();
            prTwp.Play();
            prTwr.Play();
        }

        void PlayBagCoinsScale()
        {
            if (!Reset)
            {
                BagCoinsScale.enabled = true;
            }
        }

        void OnDisable()
        {
            GameManager.OnRestart -= ResetAfterRestart;
            GameManager.OnDiscardSave -= ClearMultiplerColor;
            GameManager.OnGameFinished -= ClearMultiplerColor;
            MissionManager.EventCollectCoin -= PlayBagCoinsScale;
            PrizeCoins.CollectPrize -= ResetBagCoinsProgressBarWithAnimation;
            PrizeCoins.LosePrize -= ResetBagCoinsProgressBarWithAnimation;
            PrizeCoins.CollectPrize -= ShowCoinDPS;
            PrizeCoins.LosePrize -= UpdatePrizeCostIfNotTake;
                bonusWidget.onChange -= new UIWidget.OnDimensionsChanged(UpdateBonusAlignment);
            StopCoroutine("UpdatePlayerResults");
        }

        void CountingAfterRespawn()
        {
            
        }

        /// <summary>
        /// Also drops the quick-boost listeners, which ShowQuickBonus may have added and which
        /// OnDisable leaves in place.
        /// </summary>
        void OnDestroy()
        {
            GameManager.OnRespawn -= CountingAfterRespawn;
            FriendsScoreBeater.StopBeat();
            RemoveQuickBonusListeners();
        }

        public void SetLabelMultiplerColor(Color color)
        {
            labelMultipler.color = color;
        }

        private void ClearMultiplerColor()
        {
            SetLabelMultiplerColor(Color.white);
        }

        /// <summary>
        /// Each Update...UIValue method copies one bonus's progress from CollectedObjectsManager to
        /// its circle; callers decide when to refresh.
        /// </summary>
        public void UpdateShieldUIValue()
        {
            spriteShield.SetProgress(CollectedObjectsManager.sharedManager().GetBonusProgress(BonusType.Shield));            
        }

        public void UpdateMagnetUIValue()
        {
            spriteMagnet.SetProgress(CollectedObjectsManager.sharedManager().GetBonusProgress(BonusType.Magnet));
        }

        public void UpdateHighJumpUIValue()
        {
            spriteHighJump.SetProgress(CollectedObjectsManager.sharedManager().GetBonusProgress(BonusType.HighJump));
        }

        public void UpdateDoubleScoreUIValue()
        {
            spriteDoubleScore.SetProgress(CollectedObjectsManager.sharedManager().GetBonusProgress(BonusType.DoubleScore));
        }

        public void UpdateDailyMissionUIValue()
        {
            // Does nothing unless a daily mission is in progress. The circle then shows the
            // current value as text and current divided by complete as progress.
            if (DailyMissionManager.sharedInstance.IsAnyDailyMissionInProgress())
			{
                spriteDaily.setText(DailyMissionManager.sharedInstance.currentDailyMission.GetCurrentMissionValue());
                spriteDaily.SetProgress(DailyMissionManager.sharedInstance.currentDailyMission.GetCurrentMissionValue() /
                    DailyMissionManager.sharedInstance.currentDailyMission.GetCompleteMissionValue());
            }
        }

        /// <summary>
        /// Polls about every 0.07 s while the game is playing and checks again each frame
        /// otherwise; it never ends by itself and is stopped in OnDisable.
        /// </summary>
        private IEnumerator UpdatePlayerResults()
        {
            while (true)
            {
                if (GameManager.isGamePlaying())
                {
                    UpdateUserScoreUI();
                    UpdateCoinBagUIProgress();
                    UpdateDailyMissionUIValue();
                    yield return new WaitForSeconds(0.07f);
                }
                else
                {
                    yield return null;
                }
            }
        }

        private void UpdateUserScoreUI()
        {
            if (DataManager.playerState.CoinCount != tempCoinCount)
            {
                tempCoinCount = DataManager.playerState.CoinCount;
                labelCoins.text = tempCoinCount.ToString();
            }
            if (DataManager.playerState.PlayerMultiplier != tempMultipler)
            {
                tempMultipler = DataManager.playerState.PlayerMultiplier;
                labelMultipler.text = "x" + tempMultipler.ToString();
            }
            // The score is truncated to int before comparing, so fractional gains redraw the label
            // only when the whole part changes.
            newScore = (int)DataManager.playerState.CurrentScores;
            if (newScore != oldScore)
            {
                labelScore.text = newScore.ToString();
                oldScore = newScore;
            }
        }

        /// <summary>
        /// Progress falling below the last value marks an emptied bag: Reset becomes true and the
        /// bar's scale tween plays, which starts the callback chain set up in Start. For example,
        /// 0.9 then 0.1 triggers it, while 0.1 then 0.3 only moves the bar.
        /// </summary>
        private void UpdateCoinBagUIProgress()
        {
            completeProgress = PrizeCoins.GetCompleteProgress();
            if (completeProgress != tempValue)
            {
                if (tempValue > completeProgress)
                {
                    ProgressBarMove.enabled = true;
                    Reset = true;
                    ProgressBarMove.PlayForward();
                    
                }
                coinsBagProgress.value = completeProgress;
                tempValue = completeProgress;
            }
        }

        void LateUpdate()
        {
            if (_pauseCounterEnable)
            {
                // Seconds left, found by truncating the elapsed time: 0.4 s elapsed gives 3, 1.2 s
                // gives 2, and 3.0 s gives 0, which ends the countdown.
                Int32 counting = 3 - (Int32)(Time.realtimeSinceStartup - _pauseTime);

                if (counting < 1)
                {
                    HideCounting();
                }
                else
                {
                    spriteCounting.spriteName = countingSpriteName + counting;
                }
            }
            else
            {
                // Outside a countdown, the offer closes once 5 s of Time.time have passed since
                // quickBoostEnableTime, unless a payment is in progress or the save-me pop-up is
                // up.
                if (!isAlreadyClosed && Time.time > quickBoostShowingDelay + quickBoostEnableTime 
                    && !BonusManager.shared.PaymentProcess && !isSaveMePopUp)
                {
                    // Set first so later frames skip this branch.
                    isAlreadyClosed = true;
                    RemoveQuickBonusListeners();
                    gamePlayViewController.Close();
                }
            }                       
        }

        /// <summary>
        /// Also called from GamePlayViewController.viewWillBackAction when the game is not playing,
        /// which ends the countdown early and resumes at once.
        /// </summary>
        public void HideCounting()
        {
            _pauseCounterEnable = false;
            btnPause.isEnabled = true;
            spriteCounting.gameObject.SetActive(false);
            GameManager.TriggerGameResume();
        }

        /// <summary>
        /// Resets the close timer and flags on every call; the four game listeners are added only
        /// for a new game.
        /// </summary>
        public void ShowQuickBonus(Boolean isNewGame)
        {
            quickBoostWidget.SetActive(true);
            gamePlayViewController.InitQuickBoost();
            isAlreadyClosed = false;
            isSaveMePopUp = false;
            quickBoostEnableTime = Time.time;
            if (isNewGame)
            {
                AddQuickBonusListeners();
            }            
        }

        public void AddQuickBonusListeners()
        {
            GameManager.OnPause += OnPause;
            GameManager.OnResume += OnResume;
            GameManager.OnPlayerDead += OnPlayerDead;
            GameManager.OnRespawn += OnRespawn;
        }

        public void RemoveQuickBonusListeners()
        {
            GameManager.OnPause -= OnPause;
            GameManager.OnResume -= OnResume;
            GameManager.OnPlayerDead -= OnPlayerDead;
            GameManager.OnRespawn -= OnRespawn;
        }

        /// <summary>
        /// Turns the stored start time into seconds left: shown at 10 with a delay of 5 and paused
        /// at 12 gives 3.
        /// </summary>
        void OnPause()
        {
            AfterPause = true;
            quickBoostEnableTime = quickBoostEnableTime + quickBoostShowingDelay - Time.time;
        }

        /// <summary>
        /// Turns the seconds left back into a start time: resuming at 20 with 3 left gives 18, so
        /// the offer closes at 23.
        /// </summary>
        void OnResume()
        {
            if (AfterPause)
            {
                AfterPause = false;
                quickBoostEnableTime = Time.time - quickBoostShowingDelay +quickBoostEnableTime;
            }
        }

        /// <summary>
        /// Death refreshes the score labels, hides the offer and holds its timer as a pause does;
        /// OnRespawn clears the flag, shows the offer and resumes the timer.
        /// </summary>
        void OnPlayerDead()
        {
            UpdateUserScoreUI();
            isSaveMePopUp = true;
            quickBoostWidget.SetActive(false);
            OnPause();
        }

        void OnRespawn()
        {
            isSaveMePopUp = false;
            quickBoostWidget.SetActive(true);
            OnResume();
        }

        private void InitBonusTweens()
        {
            z = 0;
            // The order of this array sets the loop order in OnBonusCollected and OnBonusFinished.
            bonuses = new CircleProgressBar[] { spriteDoubleScore, spriteMagnet, spriteHighJump, spriteDaily, spriteShield };
            
            zeroPosition = new Vector3(x, zeroHeight, z);            
        }

        /// <summary>
        /// Runs on each size change of bonusWidget; timers keep their heights and only x moves. For
        /// example, a drawing x of -640 gives x = -420, so magnet, high jump and double score go to
        /// -420, and daily and shield go to 420.
        /// </summary>
        private void UpdateBonusAlignment()
        {
            x = bonusWidget.drawingDimensions.x + localSize;
            zeroPosition.x = x;
            zeroPosition.y = zeroHeight;
            zeroPosition.z = z;

            tempAligmentVector.x = x;
            tempAligmentVector.y = spriteMagnet.cachedTransform.localPosition.y;
            tempAligmentVector.z = z;
            spriteMagnet.cachedTransform.localPosition = tempAligmentVector;    

            tempAligmentVector.y = spriteHighJump.cachedTransform.localPosition.y;            
            spriteHighJump.cachedTransform.localPosition = tempAligmentVector;

            tempAligmentVector.y = spriteDoubleScore.cachedTransform.localPosition.y;
            spriteDoubleScore.cachedTransform.localPosition = tempAligmentVector;

            tempAligmentVector.x = -x;
            tempAligmentVector.y = spriteDaily.cachedTransform.localPosition.y;
            spriteDaily.cachedTransform.localPosition = tempAligmentVector;

            tempAligmentVector.y = spriteShield.cachedTransform.localPosition.y;
            spriteShield.cachedTransform.localPosition = tempAligmentVector;
        }

        public void SetActiveStateMagnetBonus(bool isActive)
        {
            SetBonusIsActive(isActive, spriteMagnet);
        }

         public void SetActiveStateDoubleScoreBonus(bool isActive)
        {
             SetBonusIsActive(isActive, spriteDoubleScore);
        }

        public void SetActiveStateHighJumpBonus(bool isActive)
        {
            SetBonusIsActive(isActive, spriteHighJump);
        }

        /// <summary>
        /// First throws if BoostList has no MotoFuel entry, so such an entry must exist when the
        /// shield turns on. The cooldown is reset to 0 whether the shield turns on or off.
        /// </summary>
        public void SetActiveStateShield(bool isActive)
        {
            SetBonusIsActive(isActive, spriteShield);
            if (isActive)
            {
                spriteShield.setText(BonusManager.shared.BoostList.First(x => x.BonusType == Bonus.TypeOfBonus.MotoFuel).Amount);
            }
            spriteShield.SetCoolDownProgress(0);
        }

        public void SetActiveStateDailyMission(bool isActive)
        {
            SetBonusIsActive(isActive, spriteDaily);
        }
        
        /// <summary>
        /// Outside play, switching off parks the timer at zero height and hides it at once. Unless
        /// the player is dead, nothing else happens in that case.
        /// </summary>
        private void SetBonusIsActive(bool isActive, CircleProgressBar bonus)
        {
            if (!GameManager.isGamePlaying())
            {
                if (!isActive)
                {
                    bonus.heightInQueue = zeroHeight;
                    SetFinishedBonusZeroPozition(bonus);
                    bonus.cachedGameObject.SetActive(isActive);
                }
                if (GameManager.gameState != GameManager.GameStateEnum.OnPlayerDead)
                {
                    return;
                }                
            }
            if (isActive)
            {
                bonus.BonusActive = true;
                bonus.cachedGameObject.SetActive(isActive);
                // Clearing the finished callbacks drops any hide queued by an earlier switch-off
                // whose reverse tween has not ended yet.
                bonus.circleShow.onFinished.Clear();
                bonus.circleShow.PlayForward();
                OnBonusCollected(bonus);                
            }
            else
            {
                bonus.BonusActive = false;
                // The callback checks BonusActive again because the bonus may be switched on
                // before the reverse ends, in which case the show tween plays forward again.
                // Callbacks added here build up until the next switch-on clears them.
                bonus.circleShow.AddOnFinished(() =>
                    {
                        if (!bonus.BonusActive)
                        {
                            // OnBonusFinished must run before SetActive(false), because
                            // IsNeedUpdateBonusHeight needs the finished timer still active to
                            // restack its column.
                            OnBonusFinished(bonus);
                            bonus.cachedGameObject.SetActive(false);
                        }
                        else
                        {
                            bonus.circleShow.PlayForward();
                        }
                    });
                bonus.circleShow.PlayReverse();
            }
        }

        /// <summary>
        /// Restacks the column of the new timer: it goes to initialHeight and every other timer in
        /// that column rises by heightStep. For example, with magnet at 200, collecting double
        /// score in the same column puts double score at 200 and magnet at 540.
        /// </summary>
        private void OnBonusCollected(CircleProgressBar collectedBonus)
        {
            for (Int32 i = 0; i < bonuses.Length; i++)
            {
                CircleProgressBar bonus = bonuses[i];
                if (IsNeedUpdateBonusHeight(collectedBonus, bonus))
                {
                    if (bonus == collectedBonus)
                    {
                        bonus.heightInQueue = initialHeight;   
                    }
                    else
                    {
                        bonus.heightInQueue += heightStep;
                    }
                    StartTweenForBonus(bonus, bonus.heightInQueue);                    
                }
            }
        }

        /// <summary>
        /// Timers in the same column that sit higher than the finished one drop by heightStep, and
        /// the finished one is parked at zeroHeight. For example, with timers at 200, 540 and 880,
        /// finishing the one at 540 leaves 200 and 540.
        /// </summary>
        private void OnBonusFinished(CircleProgressBar finishedBonus)
        {
            Int32 currentBonusIndex = 0;
            for (Int32 i = 0; i < bonuses.Length; i++)
            {
                CircleProgressBar bonus = bonuses[i];
                if (IsNeedUpdateBonusHeight(finishedBonus, bonus))
                {
                    if (bonus != finishedBonus && bonus.cachedTransform.localPosition.y > finishedBonus.cachedTransform.localPosition.y)
                    {
                        bonus.heightInQueue -= heightStep;
                        StartTweenForBonus(bonus, bonus.heightInQueue);
                    }
                    if (bonus == finishedBonus)
                    {
                        currentBonusIndex = i;
                    }
                }
            }
            bonuses[currentBonusIndex].heightInQueue = zeroHeight;
            SetFinishedBonusZeroPozition(finishedBonus);
        }

        /// <summary>
        /// Matches are made by column. activeBonus.activeSelf is not checked, so inactive timers
        /// in the same column also pass.
        /// </summary>
        private bool IsNeedUpdateBonusHeight(CircleProgressBar currentBonus, CircleProgressBar activeBonus)
        {
            if (currentBonus.cachedGameObject.activeSelf && activeBonus.inScreenAlign == currentBonus.inScreenAlign)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// LEFT timers use +x and the others use -x, matching UpdateBonusAlignment.
        /// </summary>
        private void StartTweenForBonus(CircleProgressBar bonus, float height)
        {
            if (bonus.inScreenAlign == CircleProgressBar.ScreenAlign.LEFT)
            {
                TweenPosition.Begin(bonus.cachedGameObject, tweenTime, new Vector3(x, height, z));
            }
            else
            {
                TweenPosition.Begin(bonus.cachedGameObject, tweenTime, new Vector3(-x, height, z));
            }
        }

        /// <summary>
        /// Snaps without a tween; timers that are not LEFT get the mirrored x.
        /// </summary>
        private void SetFinishedBonusZeroPozition(CircleProgressBar bonus)
        {
            if (bonus.inScreenAlign == CircleProgressBar.ScreenAlign.LEFT)
            {
                bonus.cachedTransform.localPosition = zeroPosition;
            }
            else
            {
                bonus.cachedTransform.localPosition = new Vector3(-zeroPosition.x, zeroPosition.y, zeroPosition.z);
            }
        }

        public void SetFriendsAvatarActiveState(bool isActive)
        {
            friendsAvatarElement.SetActive(isActive);
        }

		/// <summary>
		/// Each of the three avatar methods leaves exactly one of the three avatar textures
		/// visible.
		/// </summary>
		public void ShowLoadedAvatar(Texture texture)
		{
            loadedAvatar.mainTexture = texture;
            loadedAvatar.gameObject.SetActive(true);
            defaultFriendAvatar.gameObject.SetActive(false);
            defaultPlayerAvatar.gameObject.SetActive(false);
		}

		public void ShowDefaultFriendAvatar()
		{
			defaultFriendAvatar.gameObject.SetActive(true);
            defaultPlayerAvatar.gameObject.SetActive(false);
            loadedAvatar.gameObject.SetActive(false);
		}
        public void ShowDefaultPlayerAvatar()
        {
            defaultPlayerAvatar.gameObject.SetActive(true);
            defaultFriendAvatar.gameObject.SetActive(false);
            loadedAvatar.gameObject.SetActive(false);
        }

		public void SetLabelFriendsScoreValue(int distance)
		{
			labelFriendsScore.text = distance.ToString();
		}
    }
}
