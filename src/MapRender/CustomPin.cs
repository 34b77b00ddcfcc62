/*
 * Map pin extended with display name, link, offer text, colour and the supply point it represents.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Maps;

namespace com.albedex.fendaria.MapRender;

public class CustomPin : Pin
{
    public string Name { get; set; }
    public string Url { get; set; }
    public string Offer { get; set; }
    public string Color { get; set; }
    public Entities.SupplyPointItem SupplyPointItem { get; set; }   
}
