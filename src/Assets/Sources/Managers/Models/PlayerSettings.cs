/*
 * Row type for a SQLite4Unity3d key/value table; NotificationManager and GUIManager read keys such
 * as "AllowNotification" and "AllowAD" from it through DbHelper.
 */
using SQLite4Unity3d;

namespace Assets.Sources.Managers.Models
{
    public class PlayerSettings
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
