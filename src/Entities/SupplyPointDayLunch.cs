/*
 * A DAY_LUNCH supply point with its menus, its own news and the ids in NewsToRead.
 */
using System.Collections.Generic;

namespace com.albedex.fendaria.Entities
{
    public class SupplyPointDayLunch
    {
        public int ID { get; set; }
        public int IDMenu { get; set; }
        public string Description { get; set; }
        public List<IdMenu> Menus { get; set; } = new List<IdMenu>();
        public List<NewsItem> News { get; set; }
        public List<int> NewsToRead { get; set; }
    }
}
