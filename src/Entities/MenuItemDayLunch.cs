/*
 * One service's menu: the service id, its description and its dishes.
 */
using System.Collections.Generic;

namespace com.albedex.fendaria.Entities
{
    public class MenuItemDayLunch
    {
        public string serviceID { get; set; }
        public string serviceDescription { get; set; }
        public List<ServiceDetail> servicesDetails { get; set; }
    }
}
