/*
 * Row type for a SQLite4Unity3d table of rewards, each with an icon id, an in-app id, a cost in
 * coins and keys, and a NoAds flag.
 */
using SQLite4Unity3d;

namespace Assets.Sources.Managers.Models
{
    internal class Reward
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int IconId { get; set; }
        public string InAppId { get; set; }
        public int CostInCoins { get; set; }
        public int CostInKeys { get; set; }
        public bool NoAds { get; set; }
    }
}
