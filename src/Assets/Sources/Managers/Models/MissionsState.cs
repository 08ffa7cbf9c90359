/*
 * Row type for a SQLite4Unity3d table of string key/value pairs; the library fills Id on insert.
 */
using SQLite4Unity3d;

namespace Assets.Sources.Managers.Models
{
    public class MissionsState
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
