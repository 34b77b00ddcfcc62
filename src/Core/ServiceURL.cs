/*
 * Each address is a property that is rebuilt on every read, so a change to BaseURL, CentralURL or
 * userId shows up in the next address built. Node and site paths go through Base, which adds a
 * missing trailing slash. Central paths join CentralURL exactly as stored, so it has to end in a
 * slash. Placeholders in braces such as {id}, {date} and {guid} stay literal, and callers replace
 * them.
 */
namespace com.albedex.fendaria.Core
{
    /// <summary>
    /// Every address the app calls. Site (DAY_LUNCH) and node (EASY_LUNCH) addresses are built on
    /// BaseURL, which the login flows set at run time; the central ones (site list, EASY_LUNCH
    /// login, nodes, password request) are built on CentralURL, a setting that the start points at
    /// the server it should use.
    /// </summary>
    public static class ServiceURL
    {
        public static string CentralURL { get; set; } = "https://central.example/";
        public static string HonestlyticsURL { get; set; } = "https://analytics.example/honestlytics.api/api/";

        public static string BaseURL { get; set; } = "";
        public static string userId { get; set; } = "";

        public static string ClientID { get; set; } = "fendaria-app";
        public static string ClientSecret { get; set; } = "fendaria-secret";

        // central
        public static string GetLink => CentralURL + "api/Links";
        public static string EndPoints_Login => CentralURL + "api/EndPoints/Login";
        public static string EndPoints_GetNodes => CentralURL + "api/EndPoints/Nodes";
        public static string EndPoints_RequestForgotPasswordApp => CentralURL + "api/EndPoints/RequestForgotPasswordApp";

        // EASY_LUNCH node
        public static string Login => Base + "api/Account/Login";
        public static string GetConfig => Base + "api/Config";
        public static string GetConfigSupplyPoints => Base + "api/Config/SupplyPoints";
        public static string GetStores => Base + "api/SupplyPoints";
        public static string GetOrders => Base + "api/Orders";
        public static string GetSupplyPointsOrders => Base + "api/SupplyPoints/Orders";
        public static string GetProfileEsercente => Base + "api/Merchant/Profile";
        public static string EditProfileEsercente => Base + "api/Merchant/Profile/Save";
        public static string ScanVirtualBadge => Base + "api/VirtualBadge/Scan";

        // DAY_LUNCH site
        public static string GetConfigDaylunch => Base + "api/DayLunch/Config?key={id}";
        /// <summary>
        /// The month stays a {date} placeholder, but the key is filled in now, from userId as it is
        /// at the moment of reading.
        /// </summary>
        public static string GetMonthDataDayLunch => Base + "api/DayLunch/Month/{date}?key=" + Key;
        public static string GetSupplyPointDayLunch => Base + "api/DayLunch/SupplyPoints/{id}/{date}?key=" + Key;
        public static string GetMenuDayLunch => Base + "api/DayLunch/Menu/{id}/{date}?key=" + Key;
        public static string GetDayMenuFull => Base + "api/DayLunch/MenuFull/{id}/{date}?key=" + Key;
        public static string SetBookingDaylunch => Base + "api/DayLunch/Booking";
        public static string CancelBookingDayLunch => Base + "api/DayLunch/Booking/Cancel/{guid}?key=" + Key;
        public static string SetReadNews => Base + "api/DayLunch/News/Read";
        public static string DLChangePassword => Base + "api/DayLunch/Password/Change";
        public static string DLForgotPassword => Base + "api/DayLunch/Password/Forgot";

        /// <summary>
        /// Escapes the user key for a query string, so a key "a b/c" becomes "a%20b%2Fc". A null
        /// userId gives an empty key.
        /// </summary>
        static string Key => Uri.EscapeDataString(userId ?? "");
        /// <summary>
        /// A BaseURL of "node" becomes "node/", one that is already "node/" is kept as is, and an
        /// empty BaseURL gives "/".
        /// </summary>
        static string Base => BaseURL.EndsWith("/") ? BaseURL : BaseURL + "/";
    }
}
