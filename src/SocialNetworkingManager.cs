/*
 * Manages the player's Facebook session and social data for a Unity scene. On start a single
 * instance opens the local database, reloads the cached player info, friends and avatars, and
 * initializes the SDK. It then fetches data in a fixed chain: player info, profile image, friends
 * list, invitable friends. Each step starts the next one when it succeeds. A failed step writes
 * itself into currentUserRequest, and a polling coroutine re-runs it every few seconds while
 * _isAanyOperationInProgress is false; these two fields are the shared state that keeps the calls
 * serialized. Avatars are downloaded over HTTP, cached as files and read back from the cache on
 * failure, while static events tell listeners about login, failure, refresh and a loaded friend
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Sources.Managers;
using Runner.Missions;
using Runner.UI;
using static Stats;
using Runner.Social.CalvevelFacebook;
using Ucss;
using Prime31;
using UnityEngine;

/// <summary>
/// Awake stores the instance in sharedInstance, and every static wrapper dereferences it, so any
/// static call made before Awake throws a null reference.
/// </summary>
public sealed class SocialNetworkingManager : MonoBehaviour
{
	/// <summary>
	/// These paths are relative and are resolved by FileLoader; an avatar file is avatarPath
	/// followed by the user's ImageName.
	/// </summary>
	public const string socialDataPath = "/socialData/";
	public const string avatarPath = "/socialData/avatar/";
	public const string playerInfoFileName = "/socialData/playerInfo.xml";
	/// <summary>
	/// Passed to DbHelper.InitDb in Awake before anything reads friends from the database.
	/// </summary>
	public TextAsset[] DBMigration = null;

	private static SocialNetworkingManager sharedInstance = null;

	/// <summary>
	/// Holds the step that the polling coroutine should start or retry; None means nothing is
	/// queued.
	/// </summary>
	private FacebookUserRequest currentUserRequest;
	/// <summary>
	/// Set while an SDK call or chain step is outstanding and cleared in its callback;
	/// UpdateUserRequest starts nothing while it is true.
	/// </summary>
	private bool _isAanyOperationInProgress = false;
	/// <summary>
	/// Seconds between polls, so a queued retry waits up to this long before it runs.
	/// </summary>
	private int socialUpdateDelay = 5;

	/// <summary>
	/// Inserted into the limit(...) part of the invitable-friends query.
	/// </summary>
	private int invitableFriendsCount = 500;

	/// <summary>
	/// Transaction ids of pending avatar downloads; each is added when started and removed by
	/// whichever success, error or timeout handler fires, and ClearAllSavedData cancels those still
	/// listed.
	/// </summary>
	private List<string> activeUCSSRequest;

	/// <summary>
	/// Set once friends are known, from the cache or after the invitable-friends request; cleared
	/// whenever a refresh or logout starts.
	/// </summary>
	public static bool isFriendListLoaded = false;
	/// <summary>
	/// Used both as the requested picture size and as the size of new avatar textures, 240 by 240.
	/// </summary>
	public static Vector2 avatarSize = new Vector2(240, 240);

	private string pictureSizeRequest;

	[HideInInspector]
	public PlayerInfo playerInfo;
	/// <summary>
	/// Static so the static getters can return them; both are null until Init creates them.
	/// </summary>
	private static List<UserInfo> friendsList = null;
	private static List<UserInfo> invitableFriendsList = null;

	/// <summary>
	/// Kept for the app-request callback, which removes this sender's user after a successful
	/// default invite.
	/// </summary>
	private FriendItem m_sender;
	private string[] _invitedIds;
	public enum FacebookUserRequest
	{
		None,
		ReqIDEqualsCheck,
		ReqPlayerInfo,
		ReqPlayerProfileImage,
		ReqPlayerFriendsList,
		ReqInvitableFriends,
		ReqShareResult
	}

	public delegate void SocialManagerEvents();
	public static event SocialManagerEvents OnFacebookLogin;
	public static event SocialManagerEvents OnFacebookLoginFail;
	public static event SocialManagerEvents OnFacebookFriendListLoaded;
	public static event SocialManagerEvents OnFaceBookSuccessSendInvite;
	public static event SocialManagerEvents OnFacebookUpdating;
	/// <summary>
	/// An event with no subscribers is null, so the check avoids invoking a null delegate.
	/// </summary>
	private void CallSocialManagerEvent(SocialManagerEvents calledEvent)
	{
		if (calledEvent != null)
		{
			calledEvent();
		}
	}
	
	/// <summary>
	/// For the ID check, player info and friends list, currentUserRequest stays set until that
	/// request clears it; the raised flag keeps them from being sent twice. Profile image,
	/// invitable friends and share clear it before the call, so they run again only if their own
	/// handler queues them.
	/// </summary>
	private IEnumerator UpdateUserRequest()
	{
		while(true)
		{
			if (!_isAanyOperationInProgress && currentUserRequest != FacebookUserRequest.None)
			{
				switch(currentUserRequest)
				{
				case FacebookUserRequest.ReqIDEqualsCheck :
					_isAanyOperationInProgress = true;
					RequestCheckIDEquals();
					break;
				case FacebookUserRequest.ReqPlayerInfo :
					_isAanyOperationInProgress = true;
					RequestPlayerInfo();
					break;
				case FacebookUserRequest.ReqPlayerProfileImage :
					currentUserRequest = FacebookUserRequest.None;
					_isAanyOperationInProgress = true;
					RequestPlayerProfileImage();
					break;
				case FacebookUserRequest.ReqPlayerFriendsList :
					_isAanyOperationInProgress = true;
					RequestPlayerFriendsList();
					break;
				case FacebookUserRequest.ReqInvitableFriends :
					currentUserRequest = FacebookUserRequest.None;
					_isAanyOperationInProgress = true;
					RequestInvatibleFriends();
					break;
				case FacebookUserRequest.ReqShareResult :
					currentUserRequest = FacebookUserRequest.None;
					_isAanyOperationInProgress = true;
					shareToFacebook();
					break;
				}
			}

			yield return new WaitForSeconds(socialUpdateDelay);
		}
	}

	/// <summary>
	/// Reads the shared instance's field directly, so it throws if no instance has woken yet.
	/// </summary>
	public static PlayerInfo GetPlayerInfo()
	{
		return sharedInstance.playerInfo;
	}

	public static bool everLogged { get { return UserFilePlayerPrefs.GetBool("wasEverLogged"); } set { UserFilePlayerPrefs.SetBool("wasEverLogged", value); } }
	/// <summary>
	/// Setting this to true also sets everLogged; setting it to false leaves everLogged unchanged.
	/// </summary>
	public static bool isLogged { get { return UserFilePlayerPrefs.GetBool("wasLogged"); } set { if (value) { everLogged = value; } UserFilePlayerPrefs.SetBool("wasLogged", value); } }

	private void Awake()
	{
		DbHelper.InitDb(DBMigration);
		sharedInstance = this;

		// Builds the Graph field fragment; with 240 by 240 it yields
		// "picture.height(240).width(240).type(normal)". The x value goes into height and y into
		// width.
		pictureSizeRequest = "picture.height(" + avatarSize.x.ToString() + ").width(" + avatarSize.y.ToString() + ").type(normal)";
	}

	private void Start()
	{
		StartCoroutine(Init());
	}
	/// <summary>
	/// Order matters: the lists and player info must exist before LoadLocalData fills them, and the
	/// poll loop starts before SDK init so queued retries can run. The main scene loads from the
	/// SDK init callback, whether or not an ID check is started.
	/// </summary>
	private IEnumerator Init()
	{
		// Подготовка системы кэширования
		FileLoader.CheckFilePathForWriting(avatarPath);

		// Подготовка системы запросов на сервер
		Ucss.UCSSconfig.requestDefaultTimeOut = 5;
		// Must exist before any avatar download adds a transaction id to it.
		activeUCSSRequest = new List<string>();

		friendsList = new List<UserInfo>();
		invitableFriendsList = new List<UserInfo>();
		playerInfo = (PlayerInfo)ScriptableObject.CreateInstance("PlayerInfo");

		// Подгрузка ранее запрошенных данных
		LoadLocalData();

		// Включение запущеннного во времени Update для запросов на сервер
		StartCoroutine(UpdateUserRequest());

		// Only a user recorded as logged in, outside the tutorial, gets an ID check; the main
		// scene loads in every case.
		FB.Init(() =>
		{
			// Проверка было ли меняе id пользователя
			if (isLogged && !TutorialManager.TutorialGame)
			{
				RequestCheckIDEquals();
			}

			PreLoad.shared.LoadMainScene();
		});
		yield return null;
	}

	/// <summary>
	/// Cached friends are read only when the player info file exists and parses; isFriendListLoaded
	/// becomes true only if at least one cached friend is found.
	/// </summary>
	private void LoadLocalData()
	{
		if (File.Exists(FileLoader.GetFullFilePath(playerInfoFileName)))
		{
			if (playerInfo.LoadPlayerInfo())
			{
				LoadImageFromCache(playerInfo);

				friendsList = DbHelper.LoadFriends();
				if (friendsList.Count > 0)
				{
					foreach(UserInfo info in friendsList)
					{
						LoadImageFromCache(info);
					}
					isFriendListLoaded = true;
				}
			}
		}
	}

	/// <summary>
	/// If the stored ID matches the SDK user, the method starts the chain at the first missing
	/// piece, in the order info, image, friends, invitable. When all four are present it does
	/// nothing. A mismatch logs out and logs in again, and with no connection it queues itself for
	/// the next poll.
	/// </summary>
	private void RequestCheckIDEquals()
	{
		if (HelpScripts.isInternetConnectionAvaible())
		{
			if (playerInfo.UserID.CompareTo(FB.UserId) == 0)
			{
				// Запрос проходит успешно
				_isAanyOperationInProgress = false;
				currentUserRequest = FacebookUserRequest.None;

				if (playerInfo.InfoState != UserInfo.UserInfoState.IS_READY)
				{
					isFriendListLoaded = false;
					CallSocialManagerEvent(OnFacebookUpdating);
					RequestPlayerInfo();
				}
				else if (playerInfo.ImageState != UserInfo.UserInfoState.IS_READY)
				{
					isFriendListLoaded = false;
					CallSocialManagerEvent(OnFacebookUpdating);
					RequestPlayerProfileImage();
				}
				else if (friendsList.Count == 0)
				{
					isFriendListLoaded = false;
					CallSocialManagerEvent(OnFacebookUpdating);
					RequestPlayerFriendsList();
				}
				else if (invitableFriendsList.Count == 0)
				{
					isFriendListLoaded = false;
					CallSocialManagerEvent(OnFacebookUpdating);
					RequestInvatibleFriends();
				}
			}
			else
			{
				// Не совпали ранее зарегестрированный id пользователя и текущий
				// Выходим из фейсбука и просим ввести логин с паролем вновь
				_isAanyOperationInProgress = false;
				currentUserRequest = FacebookUserRequest.None;
				isFriendListLoaded = false;
				CallSocialManagerEvent(OnFacebookUpdating);
				// Logging out first disposes the previous account's player info and lists and
				// clears the database, so login starts from empty data.
				logout();
				login();
			}
		}
		else
		{
			// Нет подключения к интернету, повторить запрос позже
			_isAanyOperationInProgress = false;
			currentUserRequest = FacebookUserRequest.ReqIDEqualsCheck;
		}
	}
	/// <summary>
	/// On error it marks the user logged out, queues itself for retry and fires
	/// OnFacebookLoginFail. On success it rebuilds playerInfo, marks the login, fires
	/// OnFacebookLogin and continues the chain with the profile image.
	/// </summary>
	private void RequestPlayerInfo()
	{
		// Запросить инфу пользователя
		_isAanyOperationInProgress = true;

		FB.API("me?fields=id,first_name," + pictureSizeRequest + ",last_name",
			Facebook.HttpMethod.GET,
			(FBResult initResult) =>
			{
				if (!string.IsNullOrEmpty(initResult.Error))
				{
					// Запрос инфы пользователя завершился с ошибкой
					// Возможно не был подключен к интернету

					// Отменить вход в социальную сеть
					isLogged = false;
					_isAanyOperationInProgress = false;
					currentUserRequest = FacebookUserRequest.ReqPlayerInfo;

					CallSocialManagerEvent(OnFacebookLoginFail);

				}
				else if (!string.IsNullOrEmpty(initResult.Text))
				{
					// Разбираем информацию о пользователе
					var dict = Prime31.Json.decode(initResult.Text) as Dictionary<string, object>;
					// The reply nests the avatar address as picture.data.url.
					var data = dict["picture"] as Dictionary<string, object>;
					var url = data["data"] as Dictionary<string, object>;

					// Releases the previous player data before Init fills the same object with the
					// new values.
					playerInfo.Dispose();
					playerInfo.Init(dict["first_name"].ToString(), dict["last_name"].ToString(), dict["id"].ToString(),
						url["url"].ToString());

					isLogged = true;
					_isAanyOperationInProgress = false;
					currentUserRequest = FacebookUserRequest.None;

					CallSocialManagerEvent(OnFacebookLogin);

					if (!NotificationManager.GetReward)
					{
						QueueManager.AsyncCallFacebookPopUp();
					}

					RequestPlayerProfileImage();
				}
			});
	}
	/// <summary>
	/// The download runs in the background with a cache fallback. The flag is cleared and the
	/// friends request starts at once, without waiting for the image.
	/// </summary>
	private void RequestPlayerProfileImage()
	{
		// Загрузить аватар пользователя
		LoadImageFromInternet(playerInfo, true, (bool isDownloaded) => {
			if (!isDownloaded)
			{
				LoadImageFromCache(playerInfo);
			}});

		_isAanyOperationInProgress = false;
		RequestPlayerFriendsList();
	}
	/// <summary>
	/// The braces in the field list are escaped for the URL. On error only the in-memory list is
	/// cleared and the request is queued again. On success the list is replaced when the reply has
	/// a non-empty "friends" array, and the chain then goes on to invitable friends whether or not
	/// that key is present.
	/// </summary>
	private void RequestPlayerFriendsList()
	{
		// Запросить информацию о друзьях
		_isAanyOperationInProgress = true;
		FB.API(
			Uri.EscapeUriString("me?fields=friends{id,first_name," + pictureSizeRequest + ",last_name}"),
			Facebook.HttpMethod.GET,
			(FBResult result) =>
			{
				if (!string.IsNullOrEmpty(result.Error))
				{
					// Запрос информации о друзьях закончился неудачей, удаляем старые данные
					// Не закончен вход в социальную сеть, повторить запрос

					ClearFriendsList( friendsList );
					_isAanyOperationInProgress = false;
					currentUserRequest = FacebookUserRequest.ReqPlayerFriendsList;

				}
				else if (!string.IsNullOrEmpty(result.Text))
				{
					// Помечаем, что в данный момент не происходит никаких запросов с сервера
					_isAanyOperationInProgress = false;
					currentUserRequest = FacebookUserRequest.None;

					// Разбираем информацию в пользователе
					var dict = Prime31.Json.decode(result.Text) as Dictionary<string, object>;

					object outList = null;
					if (dict.TryGetValue("friends", out outList))
					{
						// Friends arrive as friends.data, an array of objects, each with its own
						// picture.data.url.
						var list = (List<object>)((Dictionary<string, object>)outList)["data"];

						if (list.Count > 0)
						{
							// Удаляем устаревшую информацию
							ClearFriendsList( friendsList );
							DbHelper.ClearFriendListInDb();

							foreach (var item in list)
							{
								var data = item as Dictionary<string, object>;
								var picture = data["picture"] as Dictionary<string, object>;
								var url = picture["data"] as Dictionary<string, object>;

								UserInfo userInfo = (UserInfo)ScriptableObject.CreateInstance("UserInfo");
								userInfo.Init(data["first_name"].ToString(), data["last_name"].ToString(), data["id"].ToString(), 
									url["url"].ToString());
								friendsList.Add(userInfo);
							}
							// Hands the new friends' IDs to UpdateManager so their scores can be
							// refreshed.
							UpdateManager.sharedInstance.UpdateFriendScoreInList(friendsList.Select(x => x.UserID).ToList( ));

							RequestFriendsProfileImage();
						}
						else
						{
							// Удаляем устаревшую информацию
							ClearFriendsList( friendsList );
							DbHelper.ClearFriendListInDb();
						}
					}

					RequestInvatibleFriends();
				}
			});
	}
	/// <summary>
	/// Each friend is copied into its own local, so every download callback falls back to the cache
	/// for its own user.
	/// </summary>
	private void RequestFriendsProfileImage()
	{
		// Запроссить картинки всех друзей
		foreach (UserInfo info in friendsList)
		{
			UserInfo userInfo = info;
			LoadImageFromInternet(userInfo, true, (bool isDownloaded) => {
				if (!isDownloaded)
				{
					LoadImageFromCache(userInfo);
				}});
		}
	}
	/// <summary>
	/// The flag is cleared as soon as the reply arrives. On error the invitable list is emptied and
	/// the step is queued again. On success the list is replaced only when the reply holds entries,
	/// and the list is then marked loaded and OnFacebookFriendListLoaded fires even if it holds
	/// nothing.
	/// </summary>
	private void RequestInvatibleFriends()
	{
		// Запрос приглашаемых друзей не делает ошибок если есть незакончнные запросы при старой версии
		_isAanyOperationInProgress = true;
		FB.API("me?fields=invitable_friends.limit(" + invitableFriendsCount + "),first_name," + pictureSizeRequest, Facebook.HttpMethod.GET,
			(FBResult result) =>
			{
				_isAanyOperationInProgress = false;
				if (!string.IsNullOrEmpty(result.Error))
				{
					// Запрос информации о приглашаемых друзьях закончился неудачей, удаляем старые данные
					// Не закончен вход в социальную сеть, повторить запрос

					ClearFriendsList( invitableFriendsList );
					currentUserRequest = FacebookUserRequest.ReqInvitableFriends;

				}
				else if (!string.IsNullOrEmpty(result.Text))
				{
					// Разбираем информацию в пользователе
					var dict = Prime31.Json.decode(result.Text) as Dictionary<string, object>;
					object outList = null;
					if (dict.TryGetValue("invitable_friends", out outList))
					{
						var list = (List<object>)((Dictionary<string, object>)outList)["data"];
						if (list.Count > 0)
						{
							foreach( UserInfo user in invitableFriendsList )
							{
								user.Dispose( );
							}
							invitableFriendsList.Clear();

							foreach (var item in list)
							{
								var data = item as Dictionary<string, object>;
								var picture = data["picture"] as Dictionary<string, object>;
								var url = picture["data"] as Dictionary<string, object>;

								UserInfo userInfo = (UserInfo)ScriptableObject.CreateInstance("UserInfo");
								// The name is split on spaces and only the first two parts are
								// kept; "Ann Marie Lee" gives first name "Ann" and last name
								// "Marie", and a single word gives an empty last name.
								var names = data["name"].ToString().Split(' ');
								if (names.Length > 1)
								{
									userInfo.Init(names[0], names[1], data["id"].ToString(),
										url["url"].ToString());
								}
								else
								{
									userInfo.Init(names[0], string.Empty, data["id"].ToString(),
										url["url"].ToString());
								}

								// A score of -1 marks an invitable friend; LoadImageFromInternet
								// then uses the stored picture URL instead of the ID-based Graph
								// URL.
								userInfo.SetUserScore(-1);
								invitableFriendsList.Add(userInfo);
							}

							RequestInvitableFriendsProfileImage();
						}
					}

					_isAanyOperationInProgress = false;
					currentUserRequest = FacebookUserRequest.None;
					isFriendListLoaded = true;
					CallSocialManagerEvent(OnFacebookFriendListLoaded);
				}
			});
	}
	/// <summary>
	/// Passes false so these avatars are not written to the disk cache.
	/// </summary>
	private void RequestInvitableFriendsProfileImage()
	{
		// Запрос у приглашаемых друзей фотографий
		foreach (UserInfo info in invitableFriendsList)
		{
			UserInfo userInfo = info;
			LoadImageFromInternet(userInfo, false, (bool isDownloaded) => {
				if (!isDownloaded)
				{
					LoadImageFromCache(userInfo);
				}});
		}
	}
	public static void Login()
	{
		GUIManager.sharedInstance.ShowLoadingScreen();
		sharedInstance.login();			
	}
	/// <summary>
	/// Returns silently before SDK init. On success it fires the mission event, runs the optional
	/// callback and requests player info, which starts the whole data chain; any other reply goes
	/// to LoginFalse.
	/// </summary>
	private void login(SocialManagerEvents callback = null)
	{
		if (!FB.IsInitialized)
		{
			return;
		}

		_isAanyOperationInProgress = true;

		// https://developers.facebook.com/tools/debug/accesstoken
		FB.Login("publish_actions,user_friends,read_friendlists", (FBResult result) =>
			{
				if (result != null)
				{
					var dict = Prime31.Json.decode(result.Text) as Dictionary<string, object>;
					object outObj = 0;
					dict.TryGetValue("is_logged_in", out outObj);

					if (bool.Parse(outObj.ToString()))
					{
						_isAanyOperationInProgress = false;
						
						MissionManager.CallEvent(MissionManager.EventFaceBookLogin);

						if (callback != null)
						{
							callback();
						}
						
						RequestPlayerInfo();
						Statistics.CustomEvent(Events.SuccessLogin);
						
					}
					else
					{
						_isAanyOperationInProgress = false;
						LoginFalse();
					}
				}
				else
				{
					_isAanyOperationInProgress = false;
					LoginFalse();
				}
			});
	}

	public static void Logout()
	{
		sharedInstance.logout();
	}
	/// <summary>
	/// Resets the login state, cancels avatar downloads, disposes the cached data, clears the
	/// database table and drops the UpdateManager token.
	/// </summary>
	private void logout()
	{
		if (!FB.IsInitialized)
		{
			return;
		}

		FB.Logout();
		isLogged = false;
		isFriendListLoaded = false;
		_isAanyOperationInProgress = false;
		currentUserRequest = FacebookUserRequest.None;
		ClearAllSavedData( );
		UpdateManager.sharedInstance.ClearToken();
	}

	public static void SendInvitationToFriend(string friendId, FriendItem sender, string msg = null)
	{
		sharedInstance.sendInvitationToFriend(friendId, sender, msg);
	}
	/// <summary>
	/// Wraps the single ID in an array for the array overload.
	/// </summary>
	private void sendInvitationToFriend(string friendId, FriendItem sender, string msg)
	{
		_invitedIds = new[] { friendId };
		sendInvitationToFriend(_invitedIds, sender, msg);
	}

	/// <summary>
	/// A reply holding "cancelled" is ignored. A reply holding "request" fires
	/// OnFaceBookSuccessSendInvite, and only when the default message was used is the sender's user
	/// removed from the invitable list and the sender disposed.
	/// </summary>
	private void sendInvitationToFriend(string[] friendId, FriendItem sender = null, string msg = null)
	{
		if (!FB.IsInitialized)
		{
			return;
		}

		_invitedIds = friendId;

		m_sender = sender;

		_isAanyOperationInProgress = true;
		FB.AppRequest(
			msg == null ? "Come play my awesome game!" : msg, _invitedIds,
			null,null,null,
			"{\"challenge_score\":" + 2000 + "}",
			"Invite Friend to Bike Rush", 
			delegate(FBResult result)
			{
				_isAanyOperationInProgress = false;
				if (result != null)
				{
					var dict = Prime31.Json.decode(result.Text) as Dictionary<string, object>;
					object outObj = 0;
					if (dict.TryGetValue("cancelled", out outObj))
					{
					}
					else if (dict.TryGetValue("request", out outObj))
					{
						CallSocialManagerEvent(OnFaceBookSuccessSendInvite);
						if (msg == null)
						{
							invitableFriendsList.Remove(m_sender.userInfo);
							m_sender.Dispose();
						}
					}    
				}
			});
	}

	/// <summary>
	/// Send messages to facebook of our result game
	/// </summary>
	public static void ShareToFacebook()
	{
		sharedInstance.shareToFacebook();
	}
		
	/// <summary>
	/// The attempt is recorded before the init check. A logged-out user with nothing queued is sent
	/// to login with this method as the callback, so the share runs again after login succeeds.
	/// </summary>
	private void shareToFacebook( )
	{
		Statistics.CustomEvent( Events.TrySharedPostInFB );

		if (!FB.IsInitialized)
		{
			return;
		}

		if (!FB.IsLoggedIn && currentUserRequest == FacebookUserRequest.None)
		{
			login( shareToFacebook );
			return;
		}

		_isAanyOperationInProgress = true;

		// The cast drops the fraction, so a score of 1234.7 reads as 1234 points.
		string stubCaption = "I just earned " + (int)DataManager.playerState.CurrentScores + " points! Can you beat it?";

		Facebook.FacebookDelegate callback =
			(FBResult result) =>
			{
				_isAanyOperationInProgress = false;
				if (result != null)
				{
					var dict = Json.decode(result.Text) as Dictionary<string, object>;
					object outObj = 0;
					if (dict.TryGetValue("cancelled", out outObj))
					{
					}
					else if (dict.TryGetValue("request", out outObj))
					{
						Statistics.CustomEvent( Events.SuccessSharedPostInFB );
					}
				}
			};
		FB.Feed( string.Empty,
			"https://www.amazon.com/dp/B00UX3SGXM/", 
			"Checkout my biker skills in Bike Rush!", stubCaption, string.Empty, "http://assets.example/release/Pictures/Icon_500.png",
			string.Empty, string.Empty, string.Empty, string.Empty, null, callback );
	}

	/// <summary>
	/// The avatar becomes READY only if the file loads, is non-empty and decodes; every other path
	/// ends in ERROR. A texture is created only when none exists, and LoadImage resizes it to the
	/// decoded image.
	/// </summary>
	private void LoadImageFromCache(UserInfo userInfo)
	{
		if (userInfo == null && String.IsNullOrEmpty(userInfo.ImageName))
		{
			return;
		}

		byte[] cache = null;

		if (FileLoader.LoadTextureFile(avatarPath + userInfo.ImageName, out cache) == FileLoader.LoadingState.Loaded)
		{
			userInfo.ImageState = UserInfo.UserInfoState.IS_LOADING;

			if (cache != null && cache.Length > 0)
			{
				if (userInfo.avatarTexture == null)
				{
					userInfo.avatarTexture = new Texture2D((int)avatarSize.x, (int)avatarSize.y);
				}
				if (userInfo.avatarTexture.LoadImage(cache))
				{
					userInfo.ImageState = UserInfo.UserInfoState.IS_READY;
				}
				else
				{
					userInfo.ImageState = UserInfo.UserInfoState.IS_ERROR;
				}
			}
			else
			{
				userInfo.ImageState = UserInfo.UserInfoState.IS_ERROR;
			}
		}
		else
		{
			userInfo.ImageState = UserInfo.UserInfoState.IS_ERROR;
		}
	}

	private delegate void ImageDownload(bool isDownloaded);
	/// <summary>
	/// Without a connection, or when an invitable friend has no stored URL, the user is marked
	/// ERROR and the callback gets false at once. Otherwise the texture is fetched with a
	/// five-second timeout and the transaction id is tracked until one of the handlers removes it.
	/// </summary>
	private void LoadImageFromInternet(UserInfo userInfo, bool needSaveImg, ImageDownload OnDownloadFinish = null)
	{
		if (!HelpScripts.isInternetConnectionAvaible())
		{
			userInfo.ImageState = UserInfo.UserInfoState.IS_ERROR;

			if (OnDownloadFinish != null)
			{
				OnDownloadFinish(false);
			}
			return;
		}

		userInfo.ImageState = UserInfo.UserInfoState.IS_LOADING;

		// Кнопка использует одни кэш память и нужно синхронизировать закачку аватарок по граффу
		string url;

		// Users with a score of -1 or more get an ID-based Graph URL; -1 itself marks an invitable
		// friend, whose stored URL is used instead.
		if (userInfo.GetUserScore() > -1)
		{
			// Скачать картинку через граф
			url = "http://graph.facebook.com/" + userInfo.UserID + "/picture?type=normal&height=" + avatarSize.x + "&width=" + avatarSize.y;
		}
		else
		{
			// Скачать картинку ранее спаршенная через сервер
			if (String.IsNullOrEmpty(userInfo.UserAvatarURL))
			{
				// Боз аватарки, ставим картинку по умолчанию
				userInfo.InfoState = UserInfo.UserInfoState.IS_ERROR;
				userInfo.ImageState = UserInfo.UserInfoState.IS_ERROR;

				if (OnDownloadFinish != null)
				{
					OnDownloadFinish(false);
				}
				return;
			}

			// Картинка взятая и распаршенная с сервера
			url = userInfo.UserAvatarURL;
		}

		activeUCSSRequest.Add(UCSS.HTTP.GetTexture(url, new EventHandlerHTTPTexture((Texture2D texture, string transactionId) =>
		{
			if (texture != null)
			{
				userInfo.avatarTexture = texture;
				if (needSaveImg)
				{
					// Only downloads asked to be saved are written to the cache, encoded as JPG
					// under the user's ImageName.
					FileLoader.SaveTextureFile(avatarPath + userInfo.ImageName, userInfo.avatarTexture.EncodeToJPG());
				}
				userInfo.ImageState = UserInfo.UserInfoState.IS_READY;
			}
			else
			{
				userInfo.ImageState = UserInfo.UserInfoState.IS_ERROR;
			}

			if (OnDownloadFinish != null)
			{
				// Success is judged from the texture the user now holds. If the download returned
				// null but an older texture exists, the user is still set READY and the callback
				// gets true.
				if (userInfo.avatarTexture != null)
				{
					userInfo.ImageState = UserInfo.UserInfoState.IS_READY;
					OnDownloadFinish(true);
				}
				else
				{
					userInfo.ImageState = UserInfo.UserInfoState.IS_ERROR;
					OnDownloadFinish(false);
				}
			}

			activeUCSSRequest.Remove(transactionId);
		}),
			new EventHandlerServiceError((string error, string transactionId) =>
			{
				userInfo.ImageState = UserInfo.UserInfoState.IS_ERROR;
				if (OnDownloadFinish != null)
				{
					OnDownloadFinish(false);
				}
				activeUCSSRequest.Remove(transactionId);
			}),
			new EventHandlerServiceTimeOut((string transactionId) =>
			{
				userInfo.ImageState = UserInfo.UserInfoState.IS_ERROR;
				if (OnDownloadFinish != null)
				{
					OnDownloadFinish(false);
				}
				activeUCSSRequest.Remove(transactionId);
			}),
			5));
	}
		
	private void LoginFalse()
	{
		isLogged = false;
		CallSocialManagerEvent(OnFacebookLoginFail);
	}

	/// <summary>
	/// Cancels every tracked download, disposes the player info, empties both friend lists and
	/// clears the friend table in the database.
	/// </summary>
	void ClearAllSavedData()
	{
		foreach(string id in activeUCSSRequest)
		{
			UCSS.HTTP.RemoveTransaction(id);
		}

		if (playerInfo != null)
		{
			playerInfo.Dispose();
		}

		ClearFriendsList(friendsList);
		ClearFriendsList(invitableFriendsList);
		DbHelper.ClearFriendListInDb();
	}

	/// <summary>
	/// Disposes each user before clearing, so the list must already exist, as Init ensures.
	/// </summary>
	void ClearFriendsList(List<UserInfo> list)
	{
		foreach(UserInfo user in list)
		{
			user.Dispose();
		}
		list.Clear();
	}



	/// <summary>
	/// With withoutPlayer true the live static friends list is returned itself; otherwise a new
	/// list is built.
	/// </summary>
	public static List<UserInfo> GetFriendsList(bool withoutPlayer = false)
	{
		if (withoutPlayer)
		{
			return friendsList;
		}
		else
		{
			return sharedInstance.getFriendsList();
		}
	}
	public static List<UserInfo> GetOnlyInvitableFriends()
	{
		return invitableFriendsList;
	}

	/// <summary>
	/// The new list holds the player first, then friends, then invitable friends; the lists' own
	/// objects are added, not copies.
	/// </summary>
	List<UserInfo> getFriendsList()
	{
		List<UserInfo> totalList = new List<UserInfo>();
		totalList.Add(playerInfo);

		if (friendsList.Count > 0)
		{
			totalList.AddRange(friendsList);
		}

		if (invitableFriendsList.Count > 0)
		{
			totalList.AddRange(invitableFriendsList);
		}

		return totalList;
	}

	public static void UpdateUnloadedImage()
	{
		sharedInstance.updateUnloadedImage();
	}
	/// <summary>
	/// Retries every avatar that is in error or has no texture. No callback is passed, so there is
	/// no cache fallback, and invitable friends' images are again not saved.
	/// </summary>
	public void updateUnloadedImage()
	{
		if (playerInfo.ImageState == UserInfo.UserInfoState.IS_ERROR || playerInfo.avatarTexture == null)
		{ 
			LoadImageFromInternet(playerInfo, true);
		}

		foreach (UserInfo userInfo in friendsList)
		{
			if (userInfo.ImageState == UserInfo.UserInfoState.IS_ERROR || userInfo.avatarTexture == null)
			{
				LoadImageFromInternet(userInfo, true);
			}
		}

		foreach (UserInfo userInfo in invitableFriendsList)
		{
			if (userInfo.ImageState == UserInfo.UserInfoState.IS_ERROR || userInfo.avatarTexture == null)
			{
				LoadImageFromInternet(userInfo, false);
			}
		}
	}
}
