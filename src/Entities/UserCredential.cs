using SQLite;

namespace com.albedex.fendaria.Entities
{
    /// <summary>The stored DAY_LUNCH login: one row, keyed by the user key.</summary>
    public class UserCredential
    {
        [PrimaryKey]
        public string UserId { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string TownUrl { get; set; }
        public string TownDescription { get; set; }
        public string eUSername { get; set; }
        public string ePassword { get; set; }
    }
}
