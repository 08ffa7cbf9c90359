/*
 * Global game-state machine made of static delegates. Each Trigger method saves the current state
 * in previousGameState, sets the new gameState, and calls the matching delegate if any handler is
 * attached. Other classes, such as GUIManager, subscribe to these delegates, and isGamePlaying is
 * how input and UI code check for active play. The MonoBehaviour part handles focus loss and
 * quitting: it pauses the run, saves achievements when there is a Facebook token, and fires
 * OnAppQuit once per instance.
 */
using System;
using UnityEngine;
using Runner.UI;
using Runner.PersonController;

public delegate void EventHandler();


    /// <summary>
    ///     Handles delegate and event system for game states.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        public enum GameStateEnum
        {
            None,
            OnSceneLoaded,
            OnPlay,
            OnPause,
            OnPlayerDead,
            OnGameFinished
        }

        public static EventHandler OnSceneLoaded;
        public static EventHandler OnPlay;
        public static EventHandler OnPause;
        public static EventHandler OnResume;
        public static EventHandler OnPlayerDead;
        public static EventHandler OnDiscardSave;
        public static EventHandler OnRespawn;
        public static EventHandler OnRestart;
        public static EventHandler OnGameFinished;
        public static EventHandler OnAppQuit;
        public static EventHandler OnAppPause;

        /// <summary>
        /// Written only by the Trigger methods; previousGameState holds the value it had before the
        /// last trigger.
        /// </summary>
        public static GameStateEnum gameState = GameStateEnum.None;
        public static GameStateEnum previousGameState = GameStateEnum.None;

        private int countF = 0;
        private int countT = 0;

        /// <summary>
        /// When true, losing focus during play does not pause the game or push the pause view.
        /// </summary>
        public static bool IgnorePauseView = false;
        

        private bool saved = false;

        void OnApplicationFocus(bool focusStatus)
        {
            // Runs on every focus change, gained or lost, so a paused time scale is reset to
            // normal speed.
            Time.timeScale = 1.0f;
            if (!focusStatus && !string.IsNullOrEmpty(FB.AccessToken) && UpdateManager.sharedInstance != null)
            {
                UpdateManager.sharedInstance.SavePlayerAchievement( );
            }
            //Do not display pause view when player is on Tutorial
            if (!focusStatus && GameManager.gameState == GameStateEnum.OnPlay && !TutorialManager.TutorialGame && !IgnorePauseView)
            {
                // The game state becomes OnPause before the pause view is pushed, so the view sees
                // the paused state.
                GameManager.TriggerGamePause();
                GUIManager.sharedInstance.navigationController.pushViewController(new Runner.UI.PauseViewController(GUIManager.sharedInstance.uiRoot));
            }

            var currentTime = DateTime.Now;
            DateTime fromTime  = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, 22, 0, 0);
            DateTime toTime   = new DateTime(currentTime.Year,   currentTime.Month, currentTime.Day, 22, 3, 0);
           
            // Both bounds are strict, so only opens strictly between 22:00:00 and 22:03:00 local
            // time are counted.
            if ( currentTime > fromTime && currentTime < toTime)
            {
                // app is running from notification
                Stats.Statistics.CustomEvent(Stats.Events.Open_game_from_notification);
                
            }
        }

        public static bool isGamePlaying()
        {
            return gameState == GameStateEnum.OnPlay ? true : false;
        }

        private static void GCCollect()
        {
            // Waiting for finalizers between two collections lets the second pass reclaim objects
            // released by those finalizers. This runs after a restart or when a game finishes, not
            // during play.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        public static void TriggerSceneLoaded()
        {
            // Fog is enabled and the frame rate capped at 60 before OnSceneLoaded handlers run, so
            // they see these settings.
            RenderSettings.fog = true;

            Application.targetFrameRate = 60;
            previousGameState = gameState;
            gameState = GameStateEnum.OnSceneLoaded;

            if (OnSceneLoaded != null)
            {
                OnSceneLoaded();
            }
        }

        public static void TriggerGamePlay()
        {
            previousGameState = gameState;
            gameState = GameStateEnum.OnPlay;
            if (OnPlay != null)
            {
                OnPlay();
            }
        }

        public static void TriggerGamePause()
        {
            previousGameState = gameState;
            gameState = GameStateEnum.OnPause;
            if (OnPause != null)
            {
                OnPause();
            }
        }

        public static void TriggerGamePlayerDead()
        {
            previousGameState = gameState;
            gameState = GameStateEnum.OnPlayerDead;
            if (OnPlayerDead != null)
            {
                OnPlayerDead();
            }
        }

        public static void TriggerGameRespawn()
        {
            previousGameState = gameState;
            // Handlers run before gameState becomes OnPlay, so during OnRespawn it still holds the
            // earlier state, such as OnPlayerDead.
            if (OnRespawn != null)
            {
                OnRespawn();
            }
            gameState = GameStateEnum.OnPlay;
        }

        public static void TriggerGameRespawnWithDelay()
        {
            previousGameState = gameState;
            if(OnRespawn != null)
            {
                OnRespawn();
            }
            gameState = GameStateEnum.OnPlay;
            IKFocus.IKActive = false;
            PlayerController.sharedInstance.ResetBeforePause();
            // Pausing last leaves previousGameState as OnPlay and gameState as OnPause. OnRespawn
            // handlers and then OnPause handlers both run in this single call.
            TriggerGamePause();
        }

        public static void TriggerGameDiscardSave()
        {
            previousGameState = gameState;
            // Keeps the OnPlayerDead state; only the OnDiscardSave handlers distinguish this from
            // a death.
            gameState = GameStateEnum.OnPlayerDead;
            if (OnDiscardSave != null)
            {
                OnDiscardSave();
            }
        }

        public static void TriggerGameRestart()
        {
            previousGameState = gameState;
            gameState = GameStateEnum.OnPlay;
            if (OnRestart != null)
            {
                OnRestart();
            }
            GCCollect();
        }

        public static void TriggerGameResume()
        {
            previousGameState = gameState;
            gameState = GameStateEnum.OnPlay;
            if (OnResume != null)
            {
                OnResume();
            }
        }

        public static void TriggerGameFinished()
        {
            previousGameState = gameState;
            gameState = GameStateEnum.OnGameFinished;
            if (OnGameFinished != null)
            {
                OnGameFinished();
            }
            GCCollect();
        }


        void OnApplicationQuit()
        {
            // The saved flag is per instance and shared with OnDestroy, so OnAppQuit fires at most
            // once per GameManager, whichever of the two runs first.
            if (!saved)
            {
                if (OnAppQuit != null)
                {
                    OnAppQuit();
                }
                saved = true;
            }
            // Unlike OnAppQuit, this achievement save is not guarded by saved and runs on every
            // quit that has a Facebook token.
            if (!string.IsNullOrEmpty(FB.AccessToken) && UpdateManager.sharedInstance != null)
            {
                UpdateManager.sharedInstance.SavePlayerAchievement();
            }
        }

        void OnDestroy()
        {
            if (!saved)
            {
                if (OnAppQuit != null)
                {
                    OnAppQuit();
                }
                saved = true;
            }
        }
    }
