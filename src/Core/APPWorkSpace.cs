/*
 * Holds app-wide session state in static members that any page reads and writes. Setting IsLogged
 * to true raises OnLoginMade, and setting UserConfig to a non-null value raises OnConfigLoaded, so
 * listeners can react to login and to the configuration arriving. Logout resets the login, the
 * configuration, the user and the news through the backing fields, so it raises neither event. It
 * also empties the user key that ServiceURL appends to site addresses. A single WorkSpaceEvents
 * instance carries the notices sent before and after each HTTP call.
 */
using System.Diagnostics;
using com.albedex.fendaria.Entities;

namespace com.albedex.fendaria.Core
{
    /// <summary>
    /// The state that the whole app shares: the mode (Login), the logged user, the configuration
    /// that the server sent for the user and the flags of the site.
    /// </summary>
    public static class APPWorkSpace
    {
        public static event EventHandler OnLoginMade;
        public static event EventHandler OnConfigLoaded;

        /// <summary>App.EasyLunch or App.DayLunch; set by the start.</summary>
        public static string Login { get; set; } = App.DayLunch;

        /// <summary>
        /// The SQLite file path, inside the app's private data directory.
        /// </summary>
        public static string DBUrl => Path.Combine(FileSystem.AppDataDirectory, "fendaria.db3");

        static bool isLogged;
        public static bool IsLogged
        {
            get { return isLogged; }
            // Every assignment of true raises OnLoginMade, even if the value was already true;
            // false is stored without raising anything.
            set
            {
                isLogged = value;
                if (value) OnLoginMade?.Invoke(null, EventArgs.Empty);
            }
        }

        static UserConfigItem userConfig;
        public static UserConfigItem UserConfig
        {
            get { return userConfig; }
            set
            {
                userConfig = value;
                // A null assignment clears the config without notifying listeners.
                if (value != null) OnConfigLoaded?.Invoke(null, EventArgs.Empty);
            }
        }

        public static UserLogged userLogged { get; set; }

        public static string serviceIdLuch { get; set; }
        public static string serviceIdDinner { get; set; }
        public static bool prenotaSabato { get; set; }
        public static bool prenotaDomenica { get; set; }
        public static bool NewsOnApp { get; set; }
        public static bool DetailedMenuPage { get; set; }
        public static bool disableBookingQRCode { get; set; }
        public static bool CanResetPwd { get; set; }
        public static bool ForceChangePassword { get; set; }
        public static List<NewsItem> News { get; set; } = new List<NewsItem>();
        public static List<int> NewsToRead { get; set; } = new List<int>();

        public static void Logout()
        {
            isLogged = false;
            userConfig = null;
            userLogged = null;
            // New lists rather than Clear, so a list a page already holds keeps its old contents.
            News = new List<NewsItem>();
            NewsToRead = new List<int>();
            // With an empty key, site addresses built after this end in "key=" with no value.
            ServiceURL.userId = "";
        }

        public static string GetCurrentAppID() => AppInfo.PackageName;

        /// <summary>
        /// Writes only to the debug output, as "title: value".
        /// </summary>
        public static void WriteLog(string title, string value)
        {
            Debug.WriteLine(title + ": " + value);
        }

        /// <summary>
        /// Created once with the class, and EventsGetIntance returns this same instance, so
        /// everything that raises or subscribes shares it.
        /// </summary>
        static readonly WorkSpaceEvents events = new WorkSpaceEvents();
        public static WorkSpaceEvents EventsGetIntance() => events;
    }

    public class WorkSpaceEvents
    {
        public event EventHandler HttpBaseExecuting;
        public event EventHandler HttpBaseExecuted;

        /// <summary>
        /// Passes this instance as the sender; with no subscribers nothing is called.
        /// </summary>
        public void RaiseHttpBaseExecuting() => HttpBaseExecuting?.Invoke(this, EventArgs.Empty);
        public void RaiseHttpBaseExecuted() => HttpBaseExecuted?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>The DAY_LUNCH user of this session: the user key and the site address.</summary>
    public class UserLogged
    {
        public string userID { get; set; }
        public string baseURL { get; set; }
    }
}
