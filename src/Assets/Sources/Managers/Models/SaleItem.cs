/*
 * Row type for a SQLite4Unity3d table holding a sale entry's Item_Sale number, name and type.
 */
using SQLite4Unity3d;

namespace Assets.Sources.Managers.Models
{
    public class SaleItem
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int Item_Sale { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
