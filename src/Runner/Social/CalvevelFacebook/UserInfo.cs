/*
 * Base record for a social user: name, last name, ID, avatar URL and texture, a score and two
 * state flags. Init fills the fields, derives ImageName and marks the info ready. Dispose destroys
 * the texture, returns every field to empty or zero, and sets both flags to IS_UNKNOWN. Subclasses
 * override Init, Dispose and the score accessors, as PlayerInfo does to persist its data.
 */
namespace Runner.Social.CalvevelFacebook
{
    #region Using Directives

    using UnityEngine;
    #endregion

    #region Class UserInfo
    /// <summary>
    /// Базовый класс пользователя
    /// </summary>
    public class UserInfo : ScriptableObject
    {
        /// <summary>
        /// Init ends at IS_READY and Dispose returns to IS_UNKNOWN. PlayerInfo uses IS_LOADING and
        /// IS_ERROR while saving or loading.
        /// </summary>
        public enum UserInfoState
        {
            IS_UNKNOWN,
            IS_LOADING,
            IS_ERROR,
            IS_READY
        };

        public UserInfoState InfoState;
        public UserInfoState ImageState;

        public string ImageName { get; set; }
        public string UserName { get; set; }
        public string UserLastName { get; set; }
        public string UserID { get; set; }
        /// <summary>
        /// Private, so subclasses reach it only through GetUserScore and SetUserScore.
        /// </summary>
        private int UserScore { get; set; }
        public string UserAvatarURL { get; set; }

        private Texture2D m_avatarTexture;
        public Texture2D avatarTexture
        {
            get { return m_avatarTexture; }
            set { m_avatarTexture = value; }
        }

        #region Methods

        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="name">Имя пользователя</param>
        /// <param name="lastName">Фамилия пользователя</param>
        /// <param name="id">ID пользователя</param>
        /// <param name="avatarURL">Адрес аватарки пользователя</param>
        public virtual void Init(string name, string lastName, string id, string avatarURL)
        {
            InfoState = UserInfoState.IS_UNKNOWN;
            ImageState = UserInfoState.IS_UNKNOWN;

            UserName = name;
            UserLastName = lastName;
            UserID = id;
            UserAvatarURL = avatarURL;
            // A null id yields just player_, since string concatenation treats null as empty.
            ImageName = "player_" + UserID;
            UserScore = 0;

            InfoState = UserInfoState.IS_READY;
        }

        /// <summary>
        /// Очистка объекта
        /// </summary>
        public virtual void Dispose()
        {
            if (avatarTexture != null)
            {
                // The true argument lets Unity destroy the texture even if it is an asset. Setting
                // the field to null makes a second Dispose skip this step.
                DestroyImmediate(avatarTexture, true);
                avatarTexture = null;
            }

            ImageName = string.Empty;
            UserName = string.Empty;
            UserLastName = string.Empty;
            UserID = string.Empty;
            UserScore = 0;
            UserAvatarURL = string.Empty;

            InfoState = UserInfoState.IS_UNKNOWN;
            ImageState = UserInfoState.IS_UNKNOWN;
        }

        /// <summary>
        /// Выдает набраное количество очков.
        /// </summary>
        /// <returns>Количество очков пользователя</returns>
        public virtual int GetUserScore()
        {
            return UserScore;
        }

        /// <summary>
        /// Задает набраное количество очков пользователя.
        /// </summary>
        /// <param name="userScore">Новое количество очков пользователя</param>
        public virtual void SetUserScore(int userScore)
        {
            UserScore = userScore;
        }
        #endregion
    }
    #endregion
}
