using System.Collections.Generic;

namespace com.albedex.fendaria.Entities
{
    /// <summary>The booked dishes of one course, a group of the booking detail's list.</summary>
    public class DishesGroup : List<ServiceDetail>
    {
        public string DescriptionGroup { get; set; }

        public DishesGroup(string descriptionGroup, List<ServiceDetail> dishes) : base(dishes)
        {
            DescriptionGroup = descriptionGroup;
        }
    }
}
