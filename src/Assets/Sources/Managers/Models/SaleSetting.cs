/*
 * Row type for a SQLite4Unity3d table of sale settings; discount, start time and end time are
 * stored as strings, and IsLocal is stored as an int.
 */
using SQLite4Unity3d;

namespace Assets.Sources.Managers.Models
{
    internal class SaleSetting
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string ItemName { get; set; }
        public string InApp { get; set; }
        public string DiscountPercentage { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public int IsLocal { get; set; }
        public string ItemDescription { get; set; }
    }
}
