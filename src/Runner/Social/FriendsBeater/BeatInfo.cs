using UnityEngine;

namespace Runner.Social.FriendsBeater
{
    /// <summary>
    /// What the save-me screen shows as the next goal: the player's own record, a friend to beat,
    /// or the coin prize. FriendsScoreBeater.GetBeatInfo fills it.
    /// </summary>
    public class BeatInfo
    {
        public enum InfoType
        {
            Player,
            Friend,
            CoinPrize
        }

        public InfoType infoType;
        /// <summary>The text of the distance or prize progress left.</summary>
        public string Scores;
        /// <summary>The friend's name (Friend only).</summary>
        public string Name;
        public bool isAvatarVisible;
        public Texture2D Avatar;
    }
}
