/*
 * Tracks, during a run, the next friend whose stored score is above the player's current score,
 * and shows that friend's avatar and the remaining gap in the gameplay view. StartBeat sorts the
 * friends ascending by score, keeps those with positive scores and picks the first one above the
 * current score. LateUpdate then refreshes the gap each frame and, once the player passes that
 * friend, moves to the next entry in the sorted list or stops. Friend changes run through a
 * reverse-then-forward alpha tween, and isChanging holds LateUpdate off meanwhile. All state is
 * static and reached through the instance stored in Awake, so Awake must run before any static
 * call.
 */
using System.Collections.Generic;
using Runner.Social.FriendsBeater;
using Runner.Social.CalvevelFacebook;
using Runner.UI;
using UnityEngine;

namespace Runner.Social.FriendsBeater
{
	public class FriendsScoreBeater : MonoBehaviour
	{
		[SerializeField]
		bool isEnabled = true;

		static bool isChanging = false;

		
		static int m_lastUserScores = 0;


		/// <summary>
		/// The getter reports 1 whenever the stored gap is zero or negative, so readers never see a
		/// gap below 1; for example, a friend at 500 with the player at 500 stores 0 and reads back
		/// 1.
		/// </summary>
		static int lastUserScores
		{
			get
			{
				if(m_lastUserScores <= 0)
				{
					return 1;
				}
				return m_lastUserScores;
			}
			set
			{
				m_lastUserScores = value;
			}
		}

		static int playerStartScores;
		
		public static bool isBeatWorking = false;

		static FriendsScoreBeater sharedInstance;
		static List<UserInfo> usersList;
		static UserInfo currentBeatingFriend;

		static GamePlayView gameView;
		static TweenAlpha tweenAlpha;
		
		void Awake()
		{
			usersList = new List<UserInfo>();
			sharedInstance = this;
		}
		
		/// <summary>
		/// Starts the beat.
		/// </summary>
		/// <param name="gamePlayView">Game play view instance.</param>
		public static void StartBeat(GamePlayView gamePlayView, bool withoutAnim = false)
		{
			// Reading isEnabled goes through sharedInstance, so this needs Awake to have run
			// first.
			if (!sharedInstance.isEnabled || isBeatWorking || TutorialManager.TutorialGame)
			{
				return;
			}

			if(!GameManager.isGamePlaying())
			{
				return;
			}

			if (gamePlayView == null) 
			{
				isBeatWorking = false;
				return;
			}
			gameView = gamePlayView;
			tweenAlpha = gameView.tweenAlphaFBFriends;

			usersList.Clear();
			currentBeatingFriend = null;
			isChanging = false;

			List<UserInfo> friendsList = SocialNetworkingManager.GetFriendsList(false);
			if (friendsList == null || friendsList.Count == 0) 
			{
				return;
			}

			// Ascending order makes list position match beat order, which FindNextFriend relies
			// on; scores 0, 300 and 800 leave usersList as 300 and 800 after the filter below.
			friendsList.Sort((us1, us2)=>
			                 {
				return us1.GetUserScore().CompareTo(us2.GetUserScore());
			});
			foreach (UserInfo info in friendsList) 
			{
				if (info.GetUserScore() > 0) 
				{
					usersList.Add(info);
				}
			}

			if (usersList.Count > 0) 
			{
				// If no friend is above the current score, isBeatWorking stays false and the
				// avatar is never activated.
				foreach(UserInfo currUserInfo in usersList)
				{
					if(currUserInfo.GetUserScore() > DataManager.playerState.CurrentScores)
					{
						gameView.SetFriendsAvatarActiveState(true);
						sharedInstance.SetNextFriendsInfo(currUserInfo, withoutAnim);
						isBeatWorking = true;
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Restart Beat
		/// </summary>
		public static void RestartBeat()
		{
			if (!sharedInstance.isEnabled)
			{
				return;
			}
			// Stopping without a tween and starting without animation swaps the shown friend
			// immediately.
			StopBeat(true);
			StartBeat(GamePlayView.sharedInstance, true);
		}


		public static void StopBeat(bool withoutTween = false)
		{
			if (!sharedInstance.isEnabled)
			{
				return;
			}
			isBeatWorking = false;
			currentBeatingFriend = null;

			if (gameView != null) 
			{
				if(withoutTween)
				{
					// Clearing the tween callbacks drops any friend swap still queued by
					// SetNextFriendsInfo, so it cannot fire after the stop.
					tweenAlpha.onFinished.Clear();
					if(gameView != null)
					{
						gameView.SetFriendsAvatarActiveState(false);
						gameView = null;
					}
				}
				else
				{
					// Here the avatar is hidden only once the fade-out has finished.
					tweenAlpha.onFinished.Add (new EventDelegate(()=> 
					                                             {
						tweenAlpha.onFinished.Clear();
						if(gameView != null)
						{
							gameView.SetFriendsAvatarActiveState(false);
							gameView = null;
						}
					}));
					tweenAlpha.PlayReverse();
				}
			}
	
		}

		void SetNextFriendsInfo(UserInfo info, bool withoutAnim = false)
		{
			// The friend is set at once here and the score label is left for LateUpdate to fill on
			// the next frame.
			if (withoutAnim) 
			{
				tweenAlpha.onFinished.Clear();
				tweenAlpha.PlayForward();

				currentBeatingFriend = info;
				UpdateCurrentPlayerAvatarInGameView(currentBeatingFriend);

				isChanging = false;
				return;
			}

			// The friend is swapped in the callback, while the view is fully faded out, and then
			// faded back in.
			tweenAlpha.onFinished.Add (new EventDelegate(()=> 
			                                             {
				tweenAlpha.onFinished.Clear();
				
				currentBeatingFriend = info;
				UpdateCurrentPlayerAvatarInGameView(currentBeatingFriend);
				SetFriendsScoreValue();
				
				tweenAlpha.PlayForward();
				
				isChanging = false;
			}));

			// While isChanging is true, LateUpdate skips its checks, so the old friend is not
			// compared again during the fade.
			isChanging = true;
			tweenAlpha.PlayReverse();
		}
		
		void UpdateCurrentPlayerAvatarInGameView(UserInfo info) 
		{
			if (info.avatarTexture != null) 
			{
				gameView.ShowLoadedAvatar(info.avatarTexture);
				return;
			}
			
			if (IsPlayer(info)) 
			{
				gameView.ShowDefaultPlayerAvatar();
			} 
			else 
			{
				gameView.ShowDefaultFriendAvatar();
			}
		}
		
		/// <summary>
		/// Checks if the specified info is a player.
		/// </summary>
		/// <returns><c>true</c>, if the info is the player, <c>false</c> otherwise.</returns>
		/// <param name="info">Info.</param>
		bool IsPlayer(UserInfo info) 
		{
			if (SocialNetworkingManager.GetPlayerInfo() == info)
			{
				return true;
			} 
			else 
			{
				return false;
			}
		}
		
		void LateUpdate()
		{
			if (!GameManager.isGamePlaying() || !isBeatWorking || isChanging) 
			{
				return;
			}
			
			// While the player is still below the friend, only the gap is refreshed; reaching or
			// passing the friend's score advances to the next one.
			if (DataManager.playerState.CurrentScores < currentBeatingFriend.GetUserScore()) 
			{
				SetFriendsScoreValue();
			}
			else 
			{
				StartBeatNextFriend();
			}
		}
		
		void StartBeatNextFriend()
		{
			UserInfo newInfo;
			if (FindNextFriend(out newInfo)) 
			{
				SetNextFriendsInfo(newInfo);
			} 
			else 
			{
				StopBeat();
			}
		}
		bool FindNextFriend(out UserInfo userInfo) 
		{
			userInfo = null;
			
			// The current friend is found by equality in the sorted list; if it is missing or is
			// the last entry, the method returns false and the caller stops the beat.
			int index = usersList.FindIndex((x) => 
			{ 
				return x == currentBeatingFriend;
			});
			
			if (index != -1) 
			{ 
				if (index + 1 < usersList.Count) 
				{
					userInfo = usersList[index + 1];
					return true;
				}
			} 
			
			return false;
			
		}

		void SetFriendsScoreValue()
		{
			// For example, a friend at 1200 with the player at 950 gives 250.
			lastUserScores = (int)(currentBeatingFriend.GetUserScore() - DataManager.playerState.CurrentScores);
			gameView.SetLabelFriendsScoreValue(lastUserScores);			
		}
		
		static int GetTimeToBeatNextFriend(int receivingScoreSpeed)
		{
			// Without a current friend (not yet faded in, or the beat stopped) there is no friend to
			// show.
			if (usersList.Count == 0 || currentBeatingFriend == null) 
			{
				return -1;
			}
			
			int currentPlayerScore = (int)DataManager.playerState.CurrentScores;
			PlayerInfo currentPlayerInfo = SocialNetworkingManager.GetPlayerInfo();
			List<UserInfo> nextFriends = usersList.FindAll((x) => 
			{ 
				return x != currentPlayerInfo && x.GetUserScore() > currentPlayerScore;
			});
			
			if(nextFriends.Count == 0)
			{
				return -1;
			}
			else 
			{
				return (nextFriends[0].GetUserScore() - currentPlayerScore) / receivingScoreSpeed;
			}
		}
		
		static int GetTimeToBeatPlayer(int receivingScoreSpeed)
		{
			PlayerInfo currentPlayerInfo = SocialNetworkingManager.GetPlayerInfo();
			// -1 means there is nothing to show: no player info, a non-positive speed, no positive
			// stored best, or a best already passed in this run.
			if (currentPlayerInfo == null || receivingScoreSpeed <= 0 || currentPlayerInfo.GetUserScore() <= 0 || currentPlayerInfo.GetUserScore() <= DataManager.playerState.CurrentScores)
			{
				return -1;
			}
			else 
			{
				return (int)((currentPlayerInfo.GetUserScore() - DataManager.playerState.CurrentScores) / receivingScoreSpeed);
			}
			
		}
		
		public static BeatInfo GetBeatInfo()
		{
			BeatInfo info = new BeatInfo();
			
			int receivingScoreSpeed = Stats.GetScorePerSecond();
			int timeToBeatFriend = GetTimeToBeatNextFriend(receivingScoreSpeed);
			int timeToBeatPlayer = GetTimeToBeatPlayer(receivingScoreSpeed);
			
			int timeToNextCoinPrize = Stats.GetTimeToNextPrizeCoins();
			
			// A beat entry is chosen when there is no coin prize time but either beat time exists,
			// or when either beat time comes strictly before the coin prize.
			if (timeToNextCoinPrize == -1 && (timeToBeatFriend != -1 || timeToBeatPlayer != -1) ||
			    (timeToBeatFriend != -1 && timeToBeatFriend < timeToNextCoinPrize) ||
			    (timeToBeatPlayer != -1 && timeToBeatPlayer < timeToNextCoinPrize)) 
			{
				
				// The player's own best wins only when it is the sole time available or is
				// strictly sooner; a tie goes to the friend.
				if ((timeToBeatPlayer != -1 && timeToBeatFriend == -1) ||
				    (timeToBeatPlayer != -1 && timeToBeatFriend != -1 && timeToBeatPlayer < timeToBeatFriend)) 
				{
					info.infoType = BeatInfo.InfoType.Player;
					info.Scores = GetLeftDistanceToScore((int)(SocialNetworkingManager.GetPlayerInfo().GetUserScore() - DataManager.playerState.CurrentScores));
				} 
				else 
				{
					info.infoType = BeatInfo.InfoType.Friend;
					// The name is the first name plus the last name's initial, for example "Ann
					// B.".
					info.Name = currentBeatingFriend.UserName + " " + (currentBeatingFriend.UserLastName.Length > 0 ? currentBeatingFriend.UserLastName.Substring(0, 1) + "." : string.Empty);
					info.Scores = GetLeftDistanceToScore(lastUserScores);
					
					if (currentBeatingFriend.ImageState == UserInfo.UserInfoState.IS_READY) 
					{
						info.isAvatarVisible = true;
						info.Avatar = currentBeatingFriend.avatarTexture;
					} 
					else 
					{
						info.isAvatarVisible = false;
					}
				}
				
			} 
			else 
			{
				info.infoType = BeatInfo.InfoType.CoinPrize;
				info.Scores = "You have " + Runner.PersonController.PrizeCoins.GetCompletePercent() + "% of ";
			}
			
			return info;
		}
		
		static string GetLeftDistanceToScore(int scores)
		{
			// The division is integer division, so whole seconds are multiplied by meters per
			// second; 250 points at 20 per second and 10 meters per second gives 12 × 10 = 120 m.
			// Under 5000 m the value is shown in whole meters (at least 1), and otherwise in
			// kilometers rounded to one decimal (at least 0.1).
			double metersInDistance = scores / Stats.GetScorePerSecond() * Stats.GetMetersPerSecond();
			if (metersInDistance < 5000) 
			{
				if (metersInDistance < 1) 
				{
					metersInDistance = 1;
				}				
				return (int)metersInDistance + " m left";
			} 
			else 
			{
				metersInDistance *= 0.001f;
				if(metersInDistance < 0.1d)
				{
					metersInDistance = 0.1;
				} 
				else 
				{
					metersInDistance = System.Math.Round(metersInDistance,1);
				}
				return metersInDistance + " km left";
			}
		}
	}
}
