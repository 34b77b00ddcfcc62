/*
 * An allergen of a dish: its id, its name and its URI.
 */
namespace com.albedex.fendaria.Entities
{
    public class Allergen
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string URI { get; set; }
    }
}
