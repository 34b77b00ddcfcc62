/*
 * Map control that also holds a list of custom pins for its markers.
 */
using Microsoft.Maui.Controls.Maps;

namespace com.albedex.fendaria.MapRender;

public class CustomMap : Microsoft.Maui.Controls.Maps.Map
{
    public List<CustomPin> CustomPins = new();
}
