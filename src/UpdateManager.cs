/*
 * Synchronises the player's saved progress with a remote server and fetches friends' high scores.
 * Every request goes through WaitForRequest, which passes the reply and an operation number to
 * HandleResponse: 1 takes the session token and then downloads, 3 merges downloaded user info, 4
 * downloads again, 5 updates one friend's score, and 2 is ignored. Uploads serialize local
 * database tables to XML and post them with the token. Downloads are reconciled through a
 * notSynchronized flag in GameSetting, which decides whether to upload pending data, merge server
 * data or do nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using System.Collections;
using static HelpScripts;
using System.Collections.Generic;
using Assets.Sources.Managers;
using Assets.Sources.Managers.Models;
using Runner.Missions.DailyMission;
using Runner.Missions;
using Runner;
using Runner.Social.CalvevelFacebook;
using System.Text.RegularExpressions;
using DailyMission = Assets.Sources.Managers.Models.DailyMission;

/// <summary>
/// Singleton component: sharedInstance is set in Awake, so it is null for callers that run before
/// that.
/// </summary>
public class UpdateManager : MonoBehaviour
{
	const string serverURL = "https://game.example/br1";
	private	string	urlPOST = "https://game.example/br1/set_public_user_info.json";
	private	string	urlGET = "https://game.example/br1/get_public_user_info.json";

	private string		urlGET_TOKEN = "https://game.example/br1/get_token.xml?fbid={0}&secret=APP_SECRET";
	private string		urlSET_LOGIN = "https://game.example/br1/set_login.xml?fbid={0}&fbtoken={1}";

	public	static UpdateManager sharedInstance;

	public delegate void Callback(string str, int Opearation);

	/// <summary>
	/// Raised with the reply text and the operation number given to WaitForRequest; HandleResponse
	/// is attached in Start.
	/// </summary>
	public static event Callback OnResponse;

	public	delegate	void	FriendUpdateCallback();
	/// <summary>
	/// Raised when a whole batch of friend score replies has been counted, and after a download for
	/// this device's application ID.
	/// </summary>
	public	static	event	FriendUpdateCallback	OnFriendScoreUpdate;

	public	delegate	void	EventHandler();
	/// <summary>
	/// Raised at the end of every processed download, including one without user info, so listeners
	/// learn the download finished.
	/// </summary>
	public	static	event	EventHandler			SetSyncState;


	/// <summary>
	/// Session token sent with uploads and downloads; it is empty until a token reply arrives and
	/// again after ClearToken.
	/// </summary>
	private string token = string.Empty;

	/// <summary>
	/// Downloaded PlayerSettings rows with these keys are skipped in the merge, so their local
	/// values stay.
	/// </summary>
	private List<string> FrobbidenPlayerSettingForUpdate = new List<string>() 
		{
			"SaleRevision",
			"SaleCounter",
			"AllowNotification",
			"ApplicationId",
			"AllowAD",
			"AllowRate",
			"PushDate",
			"notSynchronized",
			"DBVersion"
		};

	private List<string> ServerKeys = new List<string>()
		{	
			"token",
			"BikeSkins",
			"PlayerSkins",
			"k_PlayerCoins",
			"k_PlayerKeys",
			"k_highScore",
			"k_magnetBoostProgress",
			"k_highJumpBoostProgress",
			"k_doubleScoreBoostProgress",
			"ApplicationID"
		};

	/// <summary>
	/// Friend score replies still expected. Each reply or failed friend request takes one off, and
	/// reaching zero finishes the batch.
	/// </summary>
	private int	requestedFriendCount;

	void Awake()
	{
		sharedInstance = this;
	}

	void Start()
	{
		// A login requests a token, and the reply to that request leads to a download.
		SocialNetworkingManager.OnFacebookLogin += SynchWithServerDown;

		OnResponse += HandleResponse;

		// With an access token already present at start, the local state is uploaded first.
		if (!String.IsNullOrEmpty(FB.AccessToken))
		{
			SynchWithServerUp();
		}
	}

	public WWW GetToken (string facebook_id, string facebook_token = "")
	{
		// The reply is handled as operation 1 in HandleResponse.
		var url = String.Format(urlSET_LOGIN, facebook_id, facebook_token);

		WWW www = new WWW (url);
		StartCoroutine (WaitForRequest (www, 1));
		return www;
	}

	public void ClearToken()
	{
		token = String.Empty;
	}

	/// <summary>
	/// Posts this device's application ID with the token as operation 4, so the reply triggers a
	/// fresh download.
	/// </summary>
	public	void	SetThisApplicationIDLikeMain ()
	{
		Dictionary<string, string> post = new Dictionary<string, string>();
		post.Add ("token", token);
		post.Add ("ApplicationID", DbHelper.GetApplicationId ());
		POST (post, 4);
	}

	public	void ShowLoadSavePopUP ()
		{
			GUIManager.showSaveUpPopUp();
		}

	/// <summary>
	/// Sends every entry as a form field to the upload address; HandleResponse ignores the default
	/// operation 2.
	/// </summary>
	public WWW POST(Dictionary<string,string> post, int NumberOperation = 2)
	{
		WWWForm form = new WWWForm();
		foreach(KeyValuePair<string,string> post_arg in post)
		{
			form.AddField(post_arg.Key, post_arg.Value);
		}
		WWW www = new WWW(urlPOST, form);
		StartCoroutine(WaitForRequest(www, NumberOperation));
		return www;
	}

	/// <summary>
	/// The fields go as a form body, as in POST, but to the download address; the default operation
	/// is 3.
	/// </summary>
	public WWW GET(Dictionary<string,string> post,int NumberOperation = 3)
	{
		WWWForm form = new WWWForm();
		foreach(KeyValuePair<string,string> post_arg in post)
		{
			form.AddField(post_arg.Key, post_arg.Value);
		}
		WWW www = new WWW(urlGET, form);
		StartCoroutine(WaitForRequest(www, NumberOperation));
		return www;
	}

	/// <summary>
	/// Failed requests raise nothing, except that a failed friend score request counts as an
	/// empty reply, so the batch of friend requests still finishes.
	/// </summary>
	IEnumerator WaitForRequest(WWW www, int NumberOfOperation)
	{
		yield return www;

		// check for errors
		if (www.error == null)
		{
			Stats.Statistics.CustomEvent(Stats.Events.Send_Request);
			OnResponse(www.text, NumberOfOperation);
		} 
		else if (NumberOfOperation == 5)
		{
			// An empty JSON object has no user_info, so UpdateFriendScore only counts the request
			// down.
			UpdateFriendScore ("{}");
		}
	}


	private	void	SynchWithServerDown ()
	{
		GetToken (FB.UserId, FB.AccessToken);
	}

	/// <summary>
	/// Merges a downloaded user_info table into local storage. Skins are added, the DailyMissions
	/// and BonusSettings tables are replaced, and PlayerSettings rows are updated except for
	/// forbidden keys. Mission tables are replaced only when the stored level is higher than the
	/// current one. Coins and keys are then taken as stored, while the high score and boost
	/// progress keep the larger of the stored and current values. Parse or deserialization failures
	/// throw before the flag is cleared.
	/// </summary>
	private	void	UpDateInDB (Hashtable Result)
	{
		int counter = 0;

		foreach (var key in Result.Keys)
		{

			// Token fields and the application ID are not player data.
			if (key.ToString () == "token_expire"
				|| key.ToString () == "token" 
				|| key.ToString () == "ApplicationID")
			{
				continue;
			}

			if (key.ToString() == "BikeSkins")
			{
				// Each comma-separated entry contributes only its last character as a skin index:
				// an entry ending in 4 enables bike skin 4. An empty value splits into one empty
				// entry and enables nothing.
				List <string>	bikeSkins = Result [key].ToString().Split(',').ToList();

				if (bikeSkins.Count > 0 && bikeSkins[0] != string.Empty)
				{
					foreach (var bikeSkinSet in bikeSkins)
					{
						DataManager.playerState.SetBikeSkinAvailable (int.Parse(bikeSkinSet [bikeSkinSet.Length - 1].ToString ()), true);
					}
					continue;
				}
			}
			if (key.ToString() == "PlayerSkins")
			{
				List <string>	playerSkins = Result [key].ToString().Split(',').ToList();

				if (playerSkins.Count > 0 && playerSkins[0] != string.Empty)
				{
					foreach (var playerSkinSet in playerSkins)
					{
						// Same last-character rule as for bike skins.
						DataManager.playerState.SetPlayerSkinAvailable (int.Parse(playerSkinSet [playerSkinSet.Length - 1].ToString ()), true);
					}
					continue;
				}
			}
			if (key.ToString () == "DailyMissions")
			{
				// The whole local table is dropped and refilled with the server's list, so local
				// rows missing from that list are lost.
				System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(List<DailyMission>));
				using (System.IO.StringReader rs = new System.IO.StringReader (Result[key].ToString()))
				{
					List<DailyMission> dailyMissionSet = (List<DailyMission>)xs.Deserialize (rs);
					DbHelper.Connection.DropTable<DailyMission>();
					DbHelper.Connection.CreateTable<DailyMission>();
					DbHelper.Connection.InsertAll (dailyMissionSet);
				}
			}
			else if (key.ToString() == "BonusSettings")
			{
				System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(List<Bonuses>));
				using (System.IO.StringReader rs = new System.IO.StringReader (Result[key].ToString()))
				{
					List<Bonuses> bonusesSettingsSet = (List<Bonuses>)xs.Deserialize (rs);
					DbHelper.Connection.DropTable<Bonuses>();
					DbHelper.Connection.CreateTable<Bonuses>();
					DbHelper.Connection.InsertAll (bonusesSettingsSet);
				}
			}
			else if (key.ToString () == "PlayerSettings")
			{
				System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(List<PlayerSettings>));
				using (System.IO.StringReader rs = new System.IO.StringReader (Result[key].ToString()))
				{
					List<PlayerSettings> playerSetSet = (List<PlayerSettings>)xs .Deserialize (rs);
					// Locally owned skins are captured before the server rows overwrite the
					// settings and are re-enabled afterwards, so the merge adds to them rather
					// than removing them.
					List<string>	availableBikeSkins = DataManager.playerState.GetAvailableBikeSkin ();
					List<string>	availablePlayerSkins = DataManager.playerState.GetAvailablePlayerSkin ();

					foreach (var mergingPlayerSetting in playerSetSet)
					{
						if (FrobbidenPlayerSettingForUpdate.Contains(mergingPlayerSetting.Key))
						{
							continue;
						}
						DbHelper.Connection.Update (mergingPlayerSetting);
					}

					if (availableBikeSkins.Count > 0 && availableBikeSkins[0] != string.Empty)
					{
						foreach (var records in availableBikeSkins)
						{
							DataManager.playerState.SetBikeSkinAvailable (int.Parse(records[records.Length - 1].ToString ()), true);
						}
					}
					if (availablePlayerSkins.Count > 0 && availablePlayerSkins[0] != string.Empty)
					{
						foreach (var records in availablePlayerSkins)
						{
							DataManager.playerState.SetPlayerSkinAvailable (int.Parse(records[records.Length - 1].ToString ()), true);
						}
					}
					else
					{
						continue;
					}
				}
			}
		}

		// The stored level, read after the merge, is compared with the current multiplier. For
		// example, stored 5 against current 3 sets the multiplier to 5 and replaces both mission
		// tables, while stored 3 against current 5 keeps 5 and the local missions.
		counter = int.Parse (DbHelper.GetGameAndPlayerSettings (PlayerPrefKeys.playerLevel, DbHelper.Tables.PlayerSettings));

		if (counter > DataManager.playerState.PlayerMultiplier)
		{
			DataManager.playerState.PlayerMultiplier = int.Parse (DbHelper.GetGameAndPlayerSettings (PlayerPrefKeys.playerLevel, DbHelper.Tables.PlayerSettings));

			System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(List<MissionsState>));
			using (System.IO.StringReader rs = new System.IO.StringReader (Result["MissionState"].ToString()))
			{
				List<MissionsState> missionStateSet = (List<MissionsState>)xs .Deserialize (rs);
				DbHelper.Connection.DropTable<MissionsState>();
				DbHelper.Connection.CreateTable<MissionsState>();
				DbHelper.Connection.InsertAll (missionStateSet);
			}
			xs = new System.Xml.Serialization.XmlSerializer(typeof(List<MissionsStatistics>));
			using (System.IO.StringReader rs = new System.IO.StringReader (Result["MissionStatistics"].ToString()))
			{
				List<MissionsStatistics> missionStatisticsSet = (List<MissionsStatistics>)xs .Deserialize (rs);
				DbHelper.Connection.DropTable<MissionsStatistics>();
				DbHelper.Connection.CreateTable<MissionsStatistics>();
				DbHelper.Connection.InsertAll (missionStatisticsSet);
			}
		}
		else
		{
			DataManager.playerState.PlayerMultiplier =  DataManager.playerState.PlayerMultiplier;
		}

		// Coins and keys take the stored value outright, even when it is smaller than the current
		// one.
		counter = int.Parse (DbHelper.GetGameAndPlayerSettings ("k_PlayerCoins", DbHelper.Tables.PlayerSettings));
		DataManager.playerState.CoinCountTotal = counter; 
		counter = int.Parse (DbHelper.GetGameAndPlayerSettings ("k_PlayerKeys", DbHelper.Tables.PlayerSettings));
		DataManager.playerState.KeyCount = counter;
		counter = int.Parse (DbHelper.GetGameAndPlayerSettings ("k_highScore", DbHelper.Tables.PlayerSettings));
		// High score and each boost progress keep the larger value: stored 420 against current 500
		// leaves 500.
		DataManager.playerState.highScore = (counter > DataManager.playerState.highScore) ? counter : DataManager.playerState.highScore; // int
		counter = int.Parse (DbHelper.GetGameAndPlayerSettings ("k_magnetBoostProgress", DbHelper.Tables.PlayerSettings));
		DataManager.playerState.MagnetBoostProgress = (counter > DataManager.playerState.MagnetBoostProgress) ? counter : DataManager.playerState.MagnetBoostProgress;
		counter = int.Parse (DbHelper.GetGameAndPlayerSettings ("k_highJumpBoostProgress", DbHelper.Tables.PlayerSettings));
		DataManager.playerState.HighJumpBoostProgress = (counter >DataManager.playerState.HighJumpBoostProgress) ? counter : DataManager.playerState.HighJumpBoostProgress;
		counter = int.Parse (DbHelper.GetGameAndPlayerSettings ("k_doubleScoreBoostProgress", DbHelper.Tables.PlayerSettings));
		DataManager.playerState.DoubleScoreBoostProgress = (counter >DataManager.playerState.DoubleScoreBoostProgress) ? counter : DataManager.playerState.DoubleScoreBoostProgress;
		counter = int.Parse (DbHelper.GetGameAndPlayerSettings ("k_shieldBoostProgress", DbHelper.Tables.PlayerSettings));
		DataManager.playerState.ShieldBoostProgress = (counter >DataManager.playerState.ShieldBoostProgress) ? counter : DataManager.playerState.ShieldBoostProgress;

		float	counter2 = 0.0f;
		// The bike progress values are parsed as floats and merged by the same larger-value rule.
		counter2 = float.Parse (DbHelper.GetGameAndPlayerSettings ("k_doubleScoreBikeProgress", DbHelper.Tables.PlayerSettings));
		DataManager.playerState.LongDoubleScoreProgress = (counter2 > DataManager.playerState.LongDoubleScoreProgress) ? counter2 : DataManager.playerState.LongDoubleScoreProgress;
		counter2 = float.Parse (DbHelper.GetGameAndPlayerSettings ("k_highJumpBikeProgress", DbHelper.Tables.PlayerSettings));
		DataManager.playerState.LongHighJumpProgress = (counter2 > DataManager.playerState.LongHighJumpProgress) ? counter2 : DataManager.playerState.LongHighJumpProgress;
		counter2 = float.Parse (DbHelper.GetGameAndPlayerSettings ("k_magnetBikeProgress", DbHelper.Tables.PlayerSettings));
		DataManager.playerState.LongMagnetProgress = (counter2 > DataManager.playerState.LongMagnetProgress) ? counter2 : DataManager.playerState.LongMagnetProgress;
		counter2 = float.Parse (DbHelper.GetGameAndPlayerSettings ("k_addCoinsBikeProgress", DbHelper.Tables.PlayerSettings));
		DataManager.playerState.AdditionalCoinsProgress = (counter2 > DataManager.playerState.AdditionalCoinsProgress) ? counter2 : DataManager.playerState.AdditionalCoinsProgress;
		counter2 = float.Parse (DbHelper.GetGameAndPlayerSettings ("k_resurrectionChanceProgress", DbHelper.Tables.PlayerSettings));
		DataManager.playerState.ResurrectionChanceProgress = (counter2 > DataManager.playerState.ResurrectionChanceProgress) ? counter2 : DataManager.playerState.ResurrectionChanceProgress;

		DbHelper.SaveNow("notSynchronized", 0, DbHelper.Tables.GameSetting);

		// These managers reload from the updated tables so the game reflects the merged data.
		Runner.PersonController.PlayerModelController.UpdateModelWithPlaying();
		DailySettings.LoadSettings ();
		DailyMissionManager.sharedInstance.Init ();
		MissionManager.sharedInstance.ReloadMissions();
		NotificationManager.sharedInstance.UpdateSettings();
	}

	/// <summary>
	/// Handles a download reply (operation 3). Without user info it only raises SetSyncState. When
	/// the reply's ApplicationID matches this device, the notSynchronized flag picks the action: 1
	/// uploads local data and clears the flag, 2 merges server data, 0 does nothing. A different
	/// ApplicationID asks the load screen to show the settings popup and clears the flag without
	/// merging.
	/// </summary>
	private	void	ProcessPlayerData (string str)
	{
		Hashtable result = MiniJSON.jsonDecode(str) as Hashtable;
		Hashtable userInfo = result ["user_info"] as Hashtable;


		if (userInfo == null || userInfo.Count == 0)
		{
			if (SetSyncState != null)
			{
				SetSyncState ();
			}
			return ;
		}

		// The flag is read as text, so only "0", "1" and "2" select a case; any other value does
		// nothing.
		string notSynchedData = DbHelper.GetGameAndPlayerSettings ("notSynchronized", DbHelper.Tables.GameSetting);

		if (userInfo ["ApplicationID"].ToString () == DbHelper.GetApplicationId())	
		{
			switch (notSynchedData)
			{
				case "0":
				break;
				case "1":
					// Pending local changes take priority: they are uploaded and the downloaded
					// data is not merged.
					SavePlayerAchievement ();
					DbHelper.SaveNow("notSynchronized", 0, DbHelper.Tables.GameSetting);
					notSynchedData = DbHelper.GetGameAndPlayerSettings ("notSynchronized", DbHelper.Tables.GameSetting);
				break;
				case "2":
					try
					{
						// UpDateInDB clears the flag once the data is in, so a merge that fails before
						// that is tried again on the next download.
						UpDateInDB (userInfo);
					}
					catch (Exception)
					{			
					}
					notSynchedData = DbHelper.GetGameAndPlayerSettings ("notSynchronized", DbHelper.Tables.GameSetting);
				break;
			}

			if (OnFriendScoreUpdate != null)
			{
				OnFriendScoreUpdate ();
			}
		}
		else
		{
			LoadScreenLogic.ShowSettingsPopUp = true;
			DbHelper.SaveNow("notSynchronized", 0, DbHelper.Tables.GameSetting);
			notSynchedData = DbHelper.GetGameAndPlayerSettings ("notSynchronized", DbHelper.Tables.GameSetting);
		}
		if (SetSyncState != null)
		{
			SetSyncState ();
		}
	}

	private void HandleResponse(string str, int action)
	{
		switch (action) 
		{
			case 1:
				// Takes the text between token tags, trimmed of surrounding whitespace. With no
				// match the group is empty, so token becomes an empty string.
				var commandRegex = new Regex(@"<token>\s*(.+?)\s*</token>");
				var reMatch = commandRegex.Match(str);

				token = reMatch.Groups[1].ToString();
				// Transfer(false) downloads using the new token.
				StartCoroutine (Transfer (false));
				break;
			case 2:
			break;
			case 3:
				ProcessPlayerData (str);
				break;
			case 4:
				// After the application ID post, a fresh download follows.
				LoadPlayerAchievement ();
			break;
			case 5:
				UpdateFriendScore (str);
			break;
			default:
					break;
		}
	}

	/// <summary>
	/// Starts one request per friend ID, each answered as operation 5. Adding to a nonzero count
	/// lets a new batch join one still in flight, so the save and event fire once both are done: 3
	/// IDs, then 2 more before any reply, gives a count of 5.
	/// </summary>
	public	void	UpdateFriendScoreInList (List <string> Id)
	{
		if (requestedFriendCount == 0)
		{
			requestedFriendCount = Id.Count;
		}
		else
		{
			requestedFriendCount += Id.Count;
		}
		foreach (string id in Id)
		{
			Dictionary<string,string> post = new Dictionary<string, string>();
			post.Add("fbid", id);
			GET (post, 5);
		}
	}

	/// <summary>
	/// Applies one friend score reply and counts it down. When the count reaches zero, the friend
	/// list is saved to the database and OnFriendScoreUpdate is raised.
	/// </summary>
	private	void	UpdateFriendScore (string str)
	{
		Hashtable Result = MiniJSON.jsonDecode(str) as Hashtable;
		Hashtable userInfo = Result ["user_info"] as Hashtable;

		// A reply without user_info updates no score but still counts.
		if (userInfo != null && userInfo.Keys.Count != 0)
		{
			List<UserInfo> sourceFriendList = SocialNetworkingManager.GetFriendsList(true);
			if (sourceFriendList == null || sourceFriendList.Count == 0)
			{
				return ;
			}

			// The match uses the reply's top-level fbid, not one inside user_info, and succeeds
			// only when it is a string equal to UserID.
			UserInfo friend = sourceFriendList.FirstOrDefault<UserInfo>(x => x.UserID.Equals(Result["fbid"]));
			if (friend != null)
			{
				string scoreText = string.Empty;

				try
				{
					// A missing k_highScore leaves the text empty, so TryParse yields 0 and the
					// friend's score is set to 0.
					scoreText = userInfo ["k_highScore"].ToString ();
				}
				catch
				{
				}

				int counter = 0;
				int.TryParse(scoreText, out counter);
				friend.SetUserScore(counter);
			}
		}
		requestedFriendCount--;
		// Clamping to zero keeps extra replies from driving the count negative for the next batch.
		if (requestedFriendCount <= 0)
		{
			requestedFriendCount = 0;
			DbHelper.SaveFriendsInDb (SocialNetworkingManager.GetFriendsList(true));

			if (OnFriendScoreUpdate != null)
			{
				OnFriendScoreUpdate ();
			}
		}
	}

	public void SynchWithServerUp()
	{
		StartCoroutine (Transfer (true));
	}

	/// <summary>
	/// True uploads and false downloads. The work happens before the single yield, so the coroutine
	/// ends on the next frame.
	/// </summary>
	IEnumerator Transfer(bool direction)
	{
		if (direction)
		{
			SavePlayerAchievement ();	// make POST
		}
		else
		{
			LoadPlayerAchievement ();	// make GET
		}
		yield return null;
	}

	/// <summary>
	/// Uploads the full local state. Without a token the post still goes out with an empty token,
	/// but notSynchronized is set to 1, so the next download with a matching application ID uploads
	/// again.
	/// </summary>
	public void SavePlayerAchievement ()
	{
		if (!FB.IsLoggedIn)
		{
			return ;
		}

		if (String.IsNullOrEmpty(token))
		{
			DbHelper.SaveNow("notSynchronized", 1, DbHelper.Tables.GameSetting); // set to update db
		}

		Dictionary<string, string> post = new Dictionary<string, string>();

		post.Add("token", token);

		// PlayerPrefs values are copied into PlayerSettings and saved before serializing, so the
		// uploaded table includes them.
		DbHelper.SetGameAndPlayerSettings ("k_PlayerCoins", PlayerPrefs.GetInt (PlayerPrefKeys.coins), DbHelper.Tables.PlayerSettings);
		DbHelper.SetGameAndPlayerSettings ("k_PlayerKeys", PlayerPrefs.GetInt (PlayerPrefKeys.keys), DbHelper.Tables.PlayerSettings);
		DbHelper.SetGameAndPlayerSettings ("k_PlayerLevel", PlayerPrefs.GetInt (PlayerPrefKeys.playerLevel), DbHelper.Tables.PlayerSettings);
		DbHelper.SetGameAndPlayerSettings ("k_PlayerCoinsDoubled", PlayerPrefs.GetInt (PlayerPrefKeys.dblCoins), DbHelper.Tables.PlayerSettings);
		DbHelper.SetGameAndPlayerSettings ("k_MusicEnabled", PlayerPrefs.GetInt (PlayerPrefKeys.musicEnabled), DbHelper.Tables.PlayerSettings);
		DbHelper.SetGameAndPlayerSettings ("k_SoundEnabled", PlayerPrefs.GetInt (PlayerPrefKeys.soundEnabled), DbHelper.Tables.PlayerSettings);
		DbHelper.SetGameAndPlayerSettings ("k_highScore", PlayerPrefs.GetInt (PlayerPrefKeys.highScore), DbHelper.Tables.PlayerSettings);

		DbHelper.SaveInDb ();

		// Each table is serialized whole to XML; UpDateInDB reads the same keys back with matching
		// list types.
		XmlSerializer xs = new XmlSerializer (typeof (List<MissionsState>));
		StringWriter sw = new StringWriter ();
		xs.Serialize (sw, DbHelper.Connection.Table<MissionsState>().ToList ());
		string xsMissionState = sw.ToString ();

		xs = new XmlSerializer (typeof (List<MissionsStatistics>));
		sw = new StringWriter ();
		xs.Serialize (sw, DbHelper.Connection.Table<MissionsStatistics>().ToList ());
		string xsMissionStatistics = sw.ToString ();

		xs = new XmlSerializer (typeof (List<DailyMission>));
		sw = new StringWriter ();
		xs.Serialize (sw, DbHelper.Connection.Table<DailyMission>().ToList ());
		string xsDailyMissions = sw.ToString ();

		xs = new XmlSerializer (typeof (List<PlayerSettings>));
		sw = new StringWriter ();
		xs.Serialize (sw, DbHelper.Connection.Table<PlayerSettings>().ToList ());
		string xsPlayerSettings = sw.ToString ();

		xs = new XmlSerializer (typeof (List<Bonuses>));
		sw = new StringWriter ();
		xs.Serialize (sw, DbHelper.Connection.Table<Bonuses>().ToList ());
		string xsBonusSettings = sw.ToString ();

		post.Add("MissionState", xsMissionState);
		post.Add("MissionStatistics", xsMissionStatistics);
		post.Add("DailyMissions", xsDailyMissions);
		post.Add("PlayerSettings", xsPlayerSettings);
		post.Add("BonusSettings", xsBonusSettings);

		// The high score also goes as a plain field, alongside the copy inside PlayerSettings.
		post.Add("k_highScore", DataManager.playerState.highScore.ToString());
		post.Add("AppVersion", AppSettings.Version);

		post.Add("ApplicationID", DbHelper.GetApplicationId ());

		// Default operation 2, so HandleResponse ignores the reply.
		POST (post);
	}

	/// <summary>
	/// Downloads with the current token as operation 3, which ProcessPlayerData handles.
	/// </summary>
	public void LoadPlayerAchievement ()
	{
		Dictionary<string, string> post = new Dictionary<string, string>();
		post.Add("token", token);
		GET (post, 3);
	}
}
