/*
 * Row type for a SQLite4Unity3d table with one friend per row: user id, names, score, image name
 * and avatar URL, under an auto-numbered Id.
 */
using SQLite4Unity3d;

namespace Assets.Sources.Managers.Models
{
    internal class Friends
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string UserLastName { get; set; }
        public int UserScore { get; set; }
        public string ImageName { get; set; }
        public string UserAvatarURL { get; set; }
    }
}
