namespace com.albedex.fendaria.Entities
{
    /// <summary>A node (EASY_LUNCH) the user can log in to: its name and its address.</summary>
    public class CityItem
    {
        public string Description { get; set; }
        public string BaseURL { get; set; }
    }
}
