/*
 * Starts the MAUI app and swaps its main page between login, dashboard and password-reset screens
 * for two modes, chosen by comparing APPWorkSpace.Login with EasyLunch. The constructor fixes a
 * per-device GUID, sets up HonestlyticsManager, links HTTP start and end events to a shared
 * loading page and page appear and disappear events to analytics, and uploads stored session logs
 * in the background. It then opens the dashboard when LoginData exists, or a login page otherwise.
 * The Open* methods rebuild a flyout root and keep it and its NavigationPage in static fields that
 * MenuIsPresented reads. Utils and DateUtilities add byte, stream and date helpers.
 */
using com.albedex.comunicapp;
using com.albedex.fendaria.Calendar;
using com.albedex.fendaria.Logs;
using com.albedex.fendaria.Logs.Entities;
using com.albedex.fendaria.Pages;
using com.albedex.fendaria.Pages.PasswordOptionsDayLunch;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using com.albedex.fendaria.Services;
using static Microsoft.Maui.Controls.VisualStateManager;
using com.albedex.fendaria.Core;

namespace com.albedex.fendaria
{
    public partial class App : Application
    {
        /// <summary>
        /// Set by OpenDashboard in EasyLunch mode; MenuIsPresented reads it only in that mode.
        /// </summary>
        public static Dashboard RootPage;
        /// <summary>
        /// Set by OpenDashboard and OpenDashboardWithNews for the other mode. It stays null until
        /// one of them runs, so MenuIsPresented needs that call first.
        /// </summary>
        public static DashboardDayLunch RootPageDayLunch;
        public static DLMasterPassword RootPagePassword;
        /// <summary>
        /// Every mode test in this class compares APPWorkSpace.Login with EasyLunch only, so any
        /// other Login value takes the DayLunch path.
        /// </summary>
        public const string EasyLunch = "EASY_LUNCH";
        public const string DayLunch = "DAY_LUNCH";
        /// <summary>
        /// Detail navigation stack of the latest root built by an Open* method; each of them
        /// replaces it and then styles its bar.
        /// </summary>
        public static NavigationPage NavigationPage { get; private set; }
        private static DBLocal database;
        /// <summary>
        /// Created on first access from APPWorkSpace.DBUrl; the same instance is returned
        /// afterwards.
        /// </summary>
        public static DBLocal Database
        {
            get
            {
                if (database == null)
                {
                    database = new DBLocal(APPWorkSpace.DBUrl);
                }
                return database;
            }
        }

        /// <summary>
        /// Opens or closes the flyout of whichever dashboard root matches the current mode.
        /// </summary>
        public static bool MenuIsPresented
        {
            get
            {
                if (APPWorkSpace.Login == App.EasyLunch)
                {
                    return RootPage.IsPresented;
                }
                else
                {
                    return RootPageDayLunch.IsPresented;
                }
            }
            set
            {
                if (APPWorkSpace.Login == App.EasyLunch)
                {
                    RootPage.IsPresented = value;
                }
                else
                {
                    RootPageDayLunch.IsPresented = value;
                }
            }
        }

        /// <summary>
        /// Stable id for this install: read from Preferences, and generated and stored only when
        /// missing, so it survives restarts. It is also the prefix CheckFileHonestlyticsToSend
        /// looks for in log file names.
        /// </summary>
        string _deviceGUID;
        public App()
        {
            InitializeComponent();
            Current.UserAppTheme = AppTheme.Light;
            _deviceGUID = Microsoft.Maui.Storage.Preferences.Get("DEVICE_GUID", "");

            if (string.IsNullOrEmpty(_deviceGUID))
            {
                // The assignment inside the call both stores the new GUID and keeps it in the
                // field for the rest of startup.
                Microsoft.Maui.Storage.Preferences.Set("DEVICE_GUID", _deviceGUID = Guid.NewGuid().ToString());
            }
            HonestlyticsManager.InitializeData(DeviceInfo.Current.Platform.ToString(), DeviceInfo.Current.VersionString, AppInfo.Current.Name, AppInfo.Current.VersionString,
                CultureInfo.CurrentCulture.Name, "", DeviceInfo.Current.Idiom.ToString(), APPWorkSpace.GetCurrentAppID());

            // These subscriptions pair each HTTP call's start and end with showing and hiding the
            // loading page.
            APPWorkSpace.EventsGetIntance().HttpBaseExecuted += App_HttpBaseExecuted;
            APPWorkSpace.EventsGetIntance().HttpBaseExecuting += App_HttpBaseExecuting;

            // lists the files before the first page opens this start's session file, so only earlier sessions are sent
            _ = CheckFileHonestlyticsToSend();
            // Every page shown or hidden is logged as a view or close event under its type name.
            Current.PageAppearing += current_PageAppearing;
            Current.PageDisappearing += current_PageDisappearing;
            // A stored login skips the login screen. Otherwise the login page for the current mode
            // is wrapped in a styled NavigationPage.
            if (LoginData.Exists)
            {
                OpenDashboard();
            }
            else
            {
                if (APPWorkSpace.Login == App.EasyLunch)
                {
                    var nav = new NavigationPage(new PageLogin());
                    nav.BarBackgroundColor = Color.FromHex("268A60");
                    nav.BarTextColor = Colors.White;
                    this.MainPage = nav;
                }
                else
                {
                    var nav = new NavigationPage(new PageLoginDayLunch(false));
                    nav.BarBackgroundColor = Color.FromHex("268A60");
                    nav.BarTextColor = Colors.White;
                    this.MainPage = nav;
                }
            }
        }

        private void current_PageDisappearing(object sender, Page e)
        {
            HonestlyticsManager.RegisterEvent(e.GetType().Name, null, com.albedex.fendaria.Logs.Entities.UserEventType.close_view);
        }

        private void current_PageAppearing(object sender, Page e)
        {
            HonestlyticsManager.RegisterEvent(e.GetType().Name, null, com.albedex.fendaria.Logs.Entities.UserEventType.pageView);
        }

        /// <summary>
        /// Only touched inside main-thread callbacks, so the show and hide handlers never race on
        /// it. It keeps overlapping requests from opening more than one loading page.
        /// </summary>
        bool loadingPagePresent;
        private void App_HttpBaseExecuting(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (!loadingPagePresent)
                {
                    loadingPagePresent = true;
                    // The service is resolved each time from the app handler's service container;
                    // if none is registered, nothing is shown.
                    var loadingPageService = App.Current.Handler.MauiContext.Services.GetService<ILodingPageService>();
                    if (loadingPageService != null)
                    {
                        loadingPageService.ShowLoadingPage();
                    }
                }
            });
        }

        private void App_HttpBaseExecuted(object sender, EventArgs e)
        {
            // Runs on the main thread like the show handler. It clears the flag before hiding so
            // the next request can show the page again; with overlapping requests, the first one
            // to finish hides it.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                var loadingPageService = App.Current.Handler.MauiContext.Services.GetService<ILodingPageService>();
                if (loadingPageService != null)
                {
                    loadingPagePresent = false;
                    loadingPageService.HideLoadingPage();
                }
            });
        }

        public void OpenResetPassword()
        {
            PageMenu menu = new PageMenu();

            // Only the DayLunch branch builds a root: DLForgotPassword in a NavigationPage as
            // detail, the menu as flyout, installed as MainPage.
            if (APPWorkSpace.Login == App.EasyLunch)
            {

            }
            else
            {
                NavigationPage = new NavigationPage(new DLForgotPassword());
                RootPagePassword = new DLMasterPassword();
                RootPagePassword.Flyout = menu;
                RootPagePassword.Detail = NavigationPage;
                MainPage = RootPagePassword;
            }

            NavigationPage.BarBackgroundColor = Color.FromHex("268A60");
            NavigationPage.BarTextColor = Colors.White;
        }

        /// <summary>
        /// Opens the DayLunch login page whatever the mode, as a plain NavigationPage without a
        /// flyout.
        /// </summary>
        public void OpenLogin()
        {
            var nav = new NavigationPage(new PageLoginDayLunch(false));
            nav.BarBackgroundColor = Color.FromHex("268A60");
            nav.BarTextColor = Colors.White;
            this.MainPage = nav;
        }
        public void OpenDashboardWithNews()
        {
            PageMenu menu = new PageMenu();

            // Static flag set on the page type; OpenDashboard never resets it, so it stays true
            // after this call.
            pageDashboardDayLunch.WithButtonBack = true;

            // Unlike OpenDashboard, this ignores APPWorkSpace.NewsOnApp and always uses
            // pageDashboardDayLunch as the first detail page.
            NavigationPage = new NavigationPage(new pageDashboardDayLunch());
            RootPageDayLunch = new DashboardDayLunch();
            RootPageDayLunch.Flyout = menu;
            RootPageDayLunch.Detail = NavigationPage;
            MainPage = RootPageDayLunch;

            NavigationPage.BarBackgroundColor = Color.FromHex("268A60");
            NavigationPage.BarTextColor = Colors.White;
        }

        public void OpenDashboard()
        {
            PageMenu menu = new PageMenu();

            // EasyLunch gets PageHome inside Dashboard. The other mode gets PageHomeDayLunch when
            // NewsOnApp is set, or pageDashboardDayLunch otherwise, inside DashboardDayLunch.
            if (APPWorkSpace.Login == App.EasyLunch)
            {
                NavigationPage = new NavigationPage(new PageHome());
                RootPage = new Dashboard();
                RootPage.Flyout = menu;
                RootPage.Detail = NavigationPage;
                MainPage = RootPage;
            }
            else
            {
                if (APPWorkSpace.NewsOnApp)
                {
                    NavigationPage = new NavigationPage(new PageHomeDayLunch());

                }
                else
                {
                    NavigationPage = new NavigationPage(new pageDashboardDayLunch());
                }
                RootPageDayLunch = new DashboardDayLunch();
                RootPageDayLunch.Flyout = menu;
                RootPageDayLunch.Detail = NavigationPage;
                MainPage = RootPageDayLunch;
            }

            // Styling comes after MainPage is set; both branches have assigned NavigationPage by
            // then.
            NavigationPage.BarBackgroundColor = Color.FromHex("268A60");
            NavigationPage.BarTextColor = Colors.White;
        }

        /// <summary>
        /// Clears the workspace session and stored login data before swapping MainPage back to the
        /// mode's login page.
        /// </summary>
        public async void Logout()
        {
            APPWorkSpace.Logout();
            LoginData.ClearLoginData();
            if (APPWorkSpace.Login == App.EasyLunch)
            {
                var nav = new NavigationPage(new PageLogin());
                nav.BarBackgroundColor = Color.FromHex("268A60");
                nav.BarTextColor = Colors.White;
                this.MainPage = nav;
            }
            else
            {
                // Only the DayLunch path deletes stored UserCredential rows, and it waits for that
                // before showing the login page.
                await Database.DeleteAllItems<Entities.UserCredential>();

                var nav = new NavigationPage(new PageLoginDayLunch(false));
                nav.BarBackgroundColor = Color.FromHex("268A60");
                nav.BarTextColor = Colors.White;
                this.MainPage = nav;
            }
            
        }

        protected override void OnStart()
        {
        }

        private async Task CheckFileHonestlyticsToSend()
        {
            string path = LogUserSession.GetFilePath();

            // Ensures the log folder exists before listing it, so the first run gets an empty list
            // instead of a DirectoryNotFoundException.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            string[] res = Directory.GetFiles(path);

            foreach (string file in res)
            {
                FileInfo fi = new FileInfo(file);
                // Only files named with this device's GUID and an underscore are uploaded; other
                // files in the folder are left alone.
                if (fi.Name.StartsWith(_deviceGUID + "_"))
                {
                    // Uploads run one at a time. A file is deleted only after SendLog reports
                    // success, so failed ones stay and are tried again at the next start.
                    if (await HonestlyticsManager.SendLog(fi))
                        File.Delete(fi.FullName);
                }
            }

        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }

    public static class Utils
    {
        public static string GetKeyFromUserPassword(string user, string password)
        {
            // Joins the values as user;password, shifts every UTF-8 byte up by one (255 wraps to 0
            // through the byte cast) and Base64-encodes the result. For user a and password b,
            // bytes 97,59,98 become 98,60,99, which encodes to Yjxj.
            string toConvert = user + ";" + password;

            byte[] encbuff = System.Text.Encoding.UTF8.GetBytes(toConvert);
            byte[] result = new byte[encbuff.Length];
            int i = 0;
            foreach (byte encb in encbuff)
            {
                result[i++] = (byte)(encb + 1);
            }

            return Convert.ToBase64String(result);
        }

        public static byte[] ReadFully(Stream input, long byteLenght)
        {
            // The buffer is one read chunk. A known positive length, such as a response's
            // ContentLength, sizes it; otherwise it is 16 * 1024 = 16384 bytes. Reading continues
            // until Read returns 0, so the whole stream is copied either way.
            byte[] buffer = new byte[byteLenght > 0 ? byteLenght : 16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
    }

    public static class DateUtilities
    {
        /// <summary>
        /// Read-only clone of the invariant culture whose date patterns use year-month-day with
        /// dash separators and 24-hour times, with Monday as first day and first-four-day weeks.
        /// </summary>
        private static CultureInfo CreateInvariantCultureWithIso8601()
        {
            var cultureInfo = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            cultureInfo.DateTimeFormat = new DateTimeFormatInfo
            {
                AMDesignator = "AM",
                DateSeparator = "-",
                FirstDayOfWeek = DayOfWeek.Monday,
                CalendarWeekRule = CalendarWeekRule.FirstFourDayWeek,
                FullDateTimePattern = "yyyy-MM-dd HH':'mm':'ss",
                LongDatePattern = "yyyy-MM-dd ddd",
                LongTimePattern = "HH':'mm':'ss",
                MonthDayPattern = "MMMM dd",
                PMDesignator = "PM",
                ShortDatePattern = "yyyy-MM-dd",
                ShortTimePattern = "HH:mm",
                TimeSeparator = ":",
                YearMonthPattern = "yyyy MMMM",
                Calendar = new GregorianCalendar()
            };
            return CultureInfo.ReadOnly(cultureInfo);
        }

        public static CultureInfo InvariantCultureWithIso8601 { get; } = CreateInvariantCultureWithIso8601();

        public static GregorianCalendar GregorianCalendar { get; } = new GregorianCalendar();

        public static DateTime ParseGregorianCalendar(string dateTime)
        {
            // Parsing with that culture makes the result independent of the device's regional
            // settings.
            return DateTime.Parse(dateTime, InvariantCultureWithIso8601);
        }

        public static DateTime ConvertToGregorianCalendar(DateTime date)
        {
            // Keeps only year, month and day read in the Gregorian calendar; the time of day is
            // dropped and the result is at midnight.
            return new DateTime(date.Year, date.Month, date.Day, GregorianCalendar);
        }

        public static DateTime LastDateInMonth(DateTime rifDate)
        {
            // DaysInMonth supplies the last day, such as 29 for February of a leap year; the time
            // of day is dropped.
            return new DateTime(rifDate.Year, rifDate.Month, DateTime.DaysInMonth(rifDate.Year, rifDate.Month));
        }

        public static DateTime BackTo(DayOfWeek dw, DateTime startDate)
        {
            // Steps back one day at a time and returns startDate unchanged when it already falls
            // on dw, so it moves at most six days. A Thursday going back to Monday lands three
            // days earlier and keeps its time of day.
            DateTime result = startDate;
            while (result.DayOfWeek != dw)
            {
                result = result.AddDays(-1);
            }
            ;
            return result;
        }

        public static DateTime ForwardTo(DayOfWeek dw, DateTime startDate)
        {
            // Same as BackTo but forward: a Thursday going to Monday lands four days later.
            DateTime result = startDate;
            while (result.DayOfWeek != dw)
            {
                result = result.AddDays(1);
            }
            ;
            return result;
        }

        //particolarità con anno scolastico che va da settembre ad agosto
        public static DateTime GetStartDateScholarYear(DateTime rifdate)
        {
            // Months before September belong to the year that began the previous September: March
            // of year Y gives 1 September of Y-1, while October of Y gives 1 September of Y.
            return new DateTime(rifdate.Month < 9 ? rifdate.Year - 1 : rifdate.Year, 9, 1);
        }

        public static DateTime GetLastDateScholarYear(DateTime rifdate)
        {
            // Pairs with GetStartDateScholarYear: March of Y ends on 31 August of Y, and September
            // of Y ends on 31 August of Y+1.
            if (rifdate.Month < 9)
            {
                return new DateTime(rifdate.Year, 8, 31);
            }
            else
            {
                return new DateTime(rifdate.Year + 1, 8, 31);
            }
        }

    }
}
