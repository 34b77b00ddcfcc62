/*
 * A menu of a supply point: its number and its two descriptions.
 */
namespace com.albedex.fendaria.Entities
{
    public class IdMenu
    {
        public int IDMenu { get; set; }
        public string Description { get; set; }
        public string MenuDescription { get; set; }
    }
}
