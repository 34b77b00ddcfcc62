namespace com.albedex.fendaria.Models
{
    /// <summary>An entry of the flyout menu: the action name, the text and the icon.</summary>
    public class HomeMenuItem
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public string IconName { get; set; }

        public static HomeMenuItem Create(string name, string title, string iconName)
        {
            return new HomeMenuItem { Name = name, Title = title, IconName = iconName };
        }
    }
}
