namespace com.albedex.fendaria.Entities
{
    /// <summary>A DAY_LUNCH site of the central list: its name, its address and whether it allows a password reset.</summary>
    public class Link
    {
        public string Descrizione { get; set; }
        public string Url { get; set; }
        public bool ResetPassword { get; set; }
    }
}
