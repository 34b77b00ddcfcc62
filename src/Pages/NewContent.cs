/*
 * Holds one HTML string in a plain read-write auto-property, without validation.
 */
namespace com.albedex.fendaria.Pages
{
    public class NewContent
    {
        public string Html { get; set; }
    }
}
