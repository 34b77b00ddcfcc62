using Microsoft.Maui.Controls;

namespace com.albedex.fendaria.Behaviors
{
    /// <summary>The behaviour that the dishes list of PageDishesDayLunchNew carries; it adds nothing to the list.</summary>
    public class ListViewScrollBehavior : Behavior<ListView>
    {
    }
}
