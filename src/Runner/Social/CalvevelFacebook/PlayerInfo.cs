/*
 * Keeps the local player's profile in an XML file under /socialData/ and removes it again. Init
 * fills the fields through the base class and then writes them with SavePlayerInfo. LoadPlayerInfo
 * later rebuilds the fields from that file, and Dispose deletes the file and directory before the
 * base class clears the fields. Save and load share the xmlDocument field and must agree on the
 * element names userName, userLastName, userID and userAvatarURL. The score is not in the file; it
 * is read and written through DataManager.playerState.highScore.
 */
namespace Runner.Social.CalvevelFacebook
{
    #region Using Directives

    using System.IO;
    using System.Xml;

    using UnityEngine;

    #endregion

    #region Class PlayerInfo
    /// <summary>
    /// Описание объекта игрока
    /// </summary>
    public class PlayerInfo : UserInfo
    {
		protected XmlDocument xmlDocument;

		#region Methods

        /// <summary>
        /// Создание
        /// </summary>
        public PlayerInfo()
        {
            ImageName = string.Empty;
            UserName = string.Empty;
            UserLastName = string.Empty;
            UserID = string.Empty;
            UserAvatarURL = string.Empty;

            InfoState = UserInfoState.IS_UNKNOWN;
            ImageState = UserInfoState.IS_UNKNOWN;
        }

        /// <summary>
        /// Инициализация
        /// </summary>
        public override void Init(string name, string lastName, string id, string avatarURL)
        {
            base.Init(name, lastName, id, avatarURL);
            SavePlayerInfo();
        }


		public bool LoadPlayerInfo()
		{
			InfoState = UserInfoState.IS_LOADING;

			xmlDocument = new XmlDocument();
			// A null resolver keeps the parser from fetching external entities or DTDs named in
			// the file.
			xmlDocument.XmlResolver = null;
			// Before any profile is saved there is no file; the document then stays empty and the
			// state becomes an error below.
			if (FileLoader.CheckFileForExisting(FileLoader.GetFullFilePath("/socialData/playerInfo.xml")))
			{
				xmlDocument.Load(FileLoader.GetFullFilePath("/socialData/playerInfo.xml"));
			}

			// OuterXml is empty only when nothing was loaded, so whether the file exists decides
			// between the two states.
			if (!string.IsNullOrEmpty(xmlDocument.OuterXml))
			{
				XmlElement xroot = xmlDocument.DocumentElement;

				UserID = xroot["userID"].InnerText;
				UserName = xroot["userName"].InnerText;
				UserLastName = xroot["userLastName"].InnerText;
				UserAvatarURL = xroot["userAvatarURL"].InnerText;
				// Rebuilt with the same rule as Init: for example, ID 42 gives player_42.
				ImageName = "player_" + UserID;

				InfoState = UserInfoState.IS_READY;
			}
			else
			{
				InfoState = UserInfoState.IS_ERROR;
			}

			// True only if name, ID and avatar URL are non-empty, and last name may be empty. A
			// file with an empty userID still leaves InfoState at IS_READY while this returns
			// false.
			return !string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(UserID) && !string.IsNullOrEmpty(UserAvatarURL);
		}

		/// <summary>
		/// Сохраняет информацию об игроке в локальное хранилище
		/// </summary>
		protected void SavePlayerInfo()
		{
			InfoState = UserInfoState.IS_LOADING;

			// A new document discards anything loaded, so the file holds just the four fields
			// below. ImageName is not stored because load derives it again.
			xmlDocument = new XmlDocument();

			XmlElement xroot = xmlDocument.CreateElement("root");

			XmlElement node = xmlDocument.CreateElement("userName");
			node.InnerText = UserName;
			xroot.AppendChild(node);

			node = xmlDocument.CreateElement("userLastName");
			node.InnerText = UserLastName;
			xroot.AppendChild(node);

			node = xmlDocument.CreateElement("userID");
			node.InnerText = UserID;
			xroot.AppendChild(node);

			node = xmlDocument.CreateElement("userAvatarURL");
			node.InnerText = UserAvatarURL;
			xroot.AppendChild(node);

			xmlDocument.AppendChild(xroot);
			xmlDocument.Save(FileLoader.GetFullFilePath("/socialData/playerInfo.xml"));

			InfoState = UserInfoState.IS_READY;
		}

        /// <summary>
        /// Выдает набраное количество очков игроком
        /// </summary>
        /// <returns>Количество очков игрока</returns>
        public override int GetUserScore()
        {
            return DataManager.playerState.highScore;
        }

        /// <summary>
        /// Задает набраное количество очков игрока
        /// </summary>
        /// <param name="userScore">Новое количество очков игрока</param>
        public override void SetUserScore(int userScore)
        {
            DataManager.playerState.highScore = userScore;
        }

        /// <summary>
        /// Очистка объекта
        /// </summary>
        public override void Dispose()
        {
			// The file is deleted first, then the directory. base.Dispose runs last to destroy the
			// avatar texture and reset the fields.
			if (FileLoader.CheckFileForExisting(FileLoader.GetFullFilePath("/socialData/playerInfo.xml")))
			{
				File.Delete(FileLoader.GetFullFilePath("/socialData/playerInfo.xml"));
			}

			if (FileLoader.CheckDirectoryForExisting("/socialData/"))
			{
				FileLoader.DeleteDirectory(FileLoader.GetFullApplicationPath() + "/socialData/");
				FileLoader.CheckFilePathForWriting("/socialData/avatar/");
			}

            base.Dispose();
        }

		#endregion
    }
    #endregion
}
