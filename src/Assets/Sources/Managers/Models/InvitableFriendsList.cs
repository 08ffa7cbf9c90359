/*
 * Row type for a SQLite4Unity3d table whose string Key is the primary key, so each key can appear
 * only once.
 */
using SQLite4Unity3d;

namespace Assets.Sources.Managers.Models
{
    internal class InvitableFriendsList
    {
        [PrimaryKey]
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
