using System.Collections.Generic;

namespace com.albedex.fendaria.Entities
{
    /// <summary>A course of the menu (portata) with its dishes.</summary>
    public class DishGroup
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public List<ServiceDetail> Dishes { get; set; } = new List<ServiceDetail>();
        public List<ServiceDetail> BookedDishes { get; set; } = new List<ServiceDetail>();
    }
}
