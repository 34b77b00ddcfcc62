/*
 * Persists the EASY_LUNCH login as three values in the platform Preferences store and reads them
 * back, using an empty string for any missing key. Exists checks only the user name, so a stored
 * name with an empty address still counts as present. GetCurrentSupplyPoint reads the shared
 * config rather than Preferences.
 */
namespace com.albedex.fendaria.Core
{
    /// <summary>The EASY_LUNCH login kept between starts (node address, user name, password).</summary>
    public class LoginData
    {
        const string KeyBaseURL = "LOGIN_BASE_URL";
        const string KeyUsername = "LOGIN_USERNAME";
        const string KeyPassword = "LOGIN_PASSWORD";

        public string BaseURL { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        public static bool Exists => !string.IsNullOrEmpty(Preferences.Get(KeyUsername, ""));

        public static void SetLoginData(string baseURL, string username, string password)
        {
            Preferences.Set(KeyBaseURL, baseURL);
            Preferences.Set(KeyUsername, username);
            Preferences.Set(KeyPassword, password);
        }

        public static LoginData GetLoginData()
        {
            return new LoginData
            {
                BaseURL = Preferences.Get(KeyBaseURL, ""),
                Username = Preferences.Get(KeyUsername, ""),
                Password = Preferences.Get(KeyPassword, "")
            };
        }

        /// <summary>The merchant's own supply point (the config's supplyPointId), or null when the config has none.</summary>
        public static Entities.SupplyPointItem GetCurrentSupplyPoint()
        {
            string id = APPWorkSpace.UserConfig?.SupplyPointID;
            // Only ID is set: a SupplyPointID of "12" gives an item with ID 12 and every other
            // field null. A non-numeric id makes int.Parse throw.
            return string.IsNullOrEmpty(id) ? null : new Entities.SupplyPointItem { ID = int.Parse(id) };
        }

        public static void ClearLoginData()
        {
            Preferences.Remove(KeyBaseURL);
            Preferences.Remove(KeyUsername);
            Preferences.Remove(KeyPassword);
        }
    }
}
