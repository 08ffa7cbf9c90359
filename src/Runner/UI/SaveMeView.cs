/*
 * Runs the save-me countdown. A radial sprite drains from full to empty over durationTime seconds
 * while a heartbeat speeds up and a one-digit label counts down. When the sprite empties, the
 * popup is popped and the parent controller's OnSaveCancel runs. OnEnable also fills one of three
 * containers with the FriendsScoreBeater target. The countdown value lives in static fields shared
 * by every instance; StopUpdate pauses it, AllowProgressBarUP resumes it and ProgressBarUp cuts it
 * by a fifth.
 */
using UnityEngine;
using Runner.PersonController;
using Runner;
using Runner.Social.FriendsBeater;
using System;
using System.Collections;
using System.Diagnostics;
using Runner.Music;
using System.Collections.Generic;

namespace Runner.UI
{
    public class SaveMeView : MonoBehaviour
    {
        /// <summary>
        /// Static, so the last controller passed to setParentViewController receives OnSaveCancel;
        /// it must be set before the countdown ends.
        /// </summary>
        private static SaveMeViewController saveMeViewController;
        public UIButton btnYes;
        public UIButton btnNo;
        public UIButtonColor BgBtn;
        public UILabel btnYesLable;
        public UILabel labelCoins;
        public UILabel labelKeys;
        public UILabel labelSaveKeysCount;
        public UISprite timeProgressSprite;
        public float durationTime = 2.5f;

        public GameObject contFriends;
        public UILabel labelFriendName;
        public UITexture textureAvatar;
        public UILabel labelDistanceToFriend;

        public GameObject contPlayer;
        public UILabel labelDistanceToPlayer;

        public GameObject contCoinPrize;
        public UILabel labelLeftToPrize;

        /// <summary>
        /// While true, RadialProgress keeps looping but stops draining, and ProgressBarUp has no
        /// effect.
        /// </summary>
        [HideInInspector]
        public bool StopUpdate = false;

        private void OnEnable()
        {
            BgBtn.defaultColor = new Color(0f, 0f, 0f, 255f);
            timeProgressSprite.fillAmount = 1f;
            SoundsManager.StopAllSounds();
            StartCoroutine(HeartBeatCorutinue());

            // Only the container matching the info type is activated; a friend's avatar is shown
            // only when it is marked visible.
            var beatInfo = FriendsScoreBeater.GetBeatInfo();

            switch (beatInfo.infoType)
            {
                case BeatInfo.InfoType.Player:
                    contPlayer.SetActive(true);
                    labelDistanceToPlayer.text = beatInfo.Scores;
                    break;

                case BeatInfo.InfoType.Friend:
                    contFriends.SetActive(true);
                    labelFriendName.text = beatInfo.Name;
                    labelDistanceToFriend.text = beatInfo.Scores;

                    if (beatInfo.isAvatarVisible)
                    {
                        textureAvatar.mainTexture = beatInfo.Avatar;
                    }

                    break;

                case BeatInfo.InfoType.CoinPrize:
                    labelLeftToPrize.text = beatInfo.Scores;
                    contCoinPrize.SetActive(true);
                    break;
            }
        }

        private void OnDisable()
        {
            // This also stops RadialProgress, so disabling the view before the countdown ends
            // skips OnSaveCancel.
            StopAllCoroutines();
        }

        /// <summary>
        /// Shared across instances; Start resets it to 1 so each new view starts full.
        /// </summary>
        private static float Progress = 1f;
        void Start()
        {
            Progress = 1f;
            StartRadialProgress();
        }

        public void StartRadialProgress()
        {
            StartCoroutine(RadialProgress());
        }

        public void setParentViewController(SaveMeViewController parentViewController)
        {
            saveMeViewController = parentViewController;
        }

        IEnumerator HeartBeatCorutinue()
        {
            while (timeProgressSprite.fillAmount > 0f)
            {
                // The heartbeat quickens as the bar drains: at fill 0.5 the pitch is 1.5 and the
                // next beat comes after 0.835 - 0.25 = 0.585 seconds, down to 0.335 seconds near
                // empty.
                float pitch = (1f - timeProgressSprite.fillAmount);
                SoundsManager.PlaySoundHeartBeat(1f + pitch);
                yield return new WaitForSeconds(0.835f - pitch * 0.5f);
            }
        }

        IEnumerator RadialProgress()
        {
            string timerValue;

            while (Progress > 0f)
            {
                if (!StopUpdate)
                {
                    // Progress falls by deltaTime / durationTime each frame, so it empties in
                    // durationTime seconds of unpaused frames.
                    Progress -= Time.deltaTime / durationTime;
                    timeProgressSprite.fillAmount = Progress;
                    var value = timeProgressSprite.fillAmount.ToString();
                    // The label shows the first decimal digit of the fill, e.g. "0.73" gives 7; a
                    // full bar shows 9 and an empty one 0.
                    switch (value)
                    {
                        case "1":
                            {
                                timerValue = "9";
                                break;
                            }
                        case "0":
                            {
                                timerValue = "0";
                                break;
                            }
                        default:
                            {
                                timerValue = value[2].ToString();
                                break;
                            }
                    }
                    labelSaveKeysCount.text = "[b]" + int.Parse(timerValue);
                }
                yield return 0;
            }
            // Pops the popup only if GUIManager still tracks it, then notifies the controller
            // either way.
            if (GUIManager.activePopUp != null)
            {
                NavigationController.popView();
                GUIManager.activePopUp = null;
            }
            saveMeViewController.OnSaveCancel();
        }

        public void AllowProgressBarUP()
        {
            StartCoroutine(allowProgressBarUP());
        }

        IEnumerator allowProgressBarUP()
        {
            // Clears StopUpdate after 0.41 seconds, so the countdown resumes after that delay.
            yield return new WaitForSeconds(0.41f);
            StopUpdate = false;
            yield return null;
        }

        public void ProgressBarUp()
        {
            if (!StopUpdate)
            {
                // Removes a fifth of a full bar, clamped at zero, e.g. 0.15 becomes 0, and
                // RadialProgress then ends on its next frame.
                if ((Progress - 0.2f) >= 0f)
                {
                    Progress -= 0.2f;
                }else{
                    Progress = 0f;
                }
            }
        }

        public void SaveDataAfterObstacle()
        {
            // Copies the listed PlayerPrefs values into the PlayerSettings table on the calling
            // thread, then runs SaveInDb on a background thread so the caller does not wait for
            // it.
            saveDataAfterObstacle();
            new System.Threading.Thread(() => 
                {
                    System.Threading.Thread.CurrentThread.IsBackground = true;
                    SaveCriticalPrefs();
                }
                ).Start();
        }

        private void saveDataAfterObstacle()
        {
            DbHelper.SetGameAndPlayerSettings("k_PlayerCoins", PlayerPrefs.GetInt(PlayerPrefKeys.coins), DbHelper.Tables.PlayerSettings);
            DbHelper.SetGameAndPlayerSettings("k_PlayerKeys", PlayerPrefs.GetInt(PlayerPrefKeys.keys), DbHelper.Tables.PlayerSettings);
            DbHelper.SetGameAndPlayerSettings("k_PlayerLevel", PlayerPrefs.GetInt(PlayerPrefKeys.playerLevel), DbHelper.Tables.PlayerSettings);
            DbHelper.SetGameAndPlayerSettings("k_PlayerCoinsDoubled", PlayerPrefs.GetInt(PlayerPrefKeys.dblCoins), DbHelper.Tables.PlayerSettings);
            DbHelper.SetGameAndPlayerSettings("k_MusicEnabled", PlayerPrefs.GetInt(PlayerPrefKeys.musicEnabled), DbHelper.Tables.PlayerSettings);
            DbHelper.SetGameAndPlayerSettings("k_SoundEnabled", PlayerPrefs.GetInt(PlayerPrefKeys.soundEnabled), DbHelper.Tables.PlayerSettings);
            DbHelper.SetGameAndPlayerSettings("k_highScore", PlayerPrefs.GetInt(PlayerPrefKeys.highScore), DbHelper.Tables.PlayerSettings);
        }

        public void SaveCriticalPrefs()
        {
            DbHelper.SaveInDb();
        }
    }
}
