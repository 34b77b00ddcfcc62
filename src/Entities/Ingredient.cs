/*
 * An ingredient of a dish, with its quantity as free text.
 */
namespace com.albedex.fendaria.Entities
{
    public class Ingredient
    {
        public string Name { get; set; }
        public string Quantity { get; set; }
    }
}
