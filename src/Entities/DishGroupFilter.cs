/*
 * A course that a dishes list can be filtered by: its id and its description.
 */
namespace com.albedex.fendaria.Entities
{
    public class DishGroupFilter
    {
        public string Id { get; set; }
        public string Description { get; set; }
    }
}
