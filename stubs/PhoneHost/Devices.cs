// Stand-in for the phone platform that hosts the MAUI app: the device services (Essentials
// storage, device and app info, browser, launcher, maps, location, font sizes, brightness,
// file saving) that the platform build would give.
using System.Globalization;
using System.Text.Json;
using com.albedex.fendaria.Services;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices.Sensors;

namespace PhoneHost
{
    /// <summary>Preferences kept in one JSON file in the data folder.</summary>
    sealed class FilePreferences : IPreferences
    {
        readonly string file;
        readonly Dictionary<string, string> values;
        public FilePreferences(string file)
        {
            this.file = file;
            values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new();
        }
        static string K(string key, string sharedName) => string.IsNullOrEmpty(sharedName) ? key : sharedName + "/" + key;
        void Save() => File.WriteAllText(file, JsonSerializer.Serialize(values));
        public bool ContainsKey(string key, string sharedName = null) { lock (values) return values.ContainsKey(K(key, sharedName)); }
        public void Remove(string key, string sharedName = null) { lock (values) { values.Remove(K(key, sharedName)); Save(); } }
        public void Clear(string sharedName = null)
        {
            lock (values)
            {
                foreach (var k in values.Keys.Where(k => string.IsNullOrEmpty(sharedName) ? !k.Contains('/') : k.StartsWith(sharedName + "/")).ToList())
                    values.Remove(k);
                Save();
            }
        }
        public void Set<T>(string key, T value, string sharedName = null)
        {
            lock (values)
            {
                if (value == null) values.Remove(K(key, sharedName));
                else values[K(key, sharedName)] = value is DateTime d ? d.ToBinary().ToString(CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
                Save();
            }
        }
        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            lock (values)
            {
                if (!values.TryGetValue(K(key, sharedName), out var s)) return defaultValue;
                if (typeof(T) == typeof(DateTime)) return (T)(object)DateTime.FromBinary(long.Parse(s, CultureInfo.InvariantCulture));
                return (T)Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture);
            }
        }
    }

    sealed class HostFileSystem : IFileSystem
    {
        public HostFileSystem(string dataDir)
        {
            AppDataDirectory = Directory.CreateDirectory(Path.Combine(dataDir, "AppData")).FullName;
            CacheDirectory = Directory.CreateDirectory(Path.Combine(dataDir, "Cache")).FullName;
        }
        public string CacheDirectory { get; }
        public string AppDataDirectory { get; }
        /// <summary>
        /// Package files are read from the host program's own folder instead of from an installed
        /// app package.
        /// </summary>
        public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
    }

    sealed class HostDeviceInfo : IDeviceInfo
    {
        /// <summary>
        /// These are fixed values: the app always sees an Android 14 virtual phone named after the
        /// host machine, whatever machine runs it.
        /// </summary>
        public string Model => "PhoneHost";
        public string Manufacturer => "PhoneHost";
        public string Name => Environment.MachineName;
        public string VersionString => "14";
        public Version Version => new(14, 0);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Virtual;
    }

    sealed class HostAppInfo : IAppInfo
    {
        public string PackageName => "com.albedex.fendaria";
        public string Name => "Fendaria";
        public string VersionString => "1.0";
        public Version Version => new(1, 0);
        public string BuildString => "1";
        /// <summary>
        /// The body is empty, so no settings page opens, where a device would show the app's system
        /// settings.
        /// </summary>
        public void ShowSettingsUI() { }
        /// <summary>
        /// The theme is always light, whatever the host's theme is.
        /// </summary>
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    }

    /// <summary>Browser, Launcher and Map of the device: they record what the app asked to open.</summary>
    sealed class HostOpener : IBrowser, ILauncher, IMap
    {
        readonly Phone phone;
        public HostOpener(Phone phone) { this.phone = phone; }
        /// <summary>
        /// Nothing is launched: every request is added to Opened, logged and reported as a success,
        /// and CanOpenAsync accepts any URI.
        /// </summary>
        Task<bool> Open(string what) { phone.Opened.Add(what); Console.Error.WriteLine("OPEN " + what); return Task.FromResult(true); }
        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => Open(uri.ToString());
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
        public Task<bool> OpenAsync(Uri uri) => Open(uri.ToString());
        public Task<bool> OpenAsync(OpenFileRequest request) => Open(request.File?.FullPath);
        public Task<bool> TryOpenAsync(Uri uri) => Open(uri.ToString());
        static string Geo(double lat, double lon) => string.Create(CultureInfo.InvariantCulture, $"geo:{lat},{lon}");
        public Task OpenAsync(double latitude, double longitude, MapLaunchOptions options) => Open(Geo(latitude, longitude));
        public Task OpenAsync(Placemark placemark, MapLaunchOptions options) => Open(placemark.Location != null ? Geo(placemark.Location.Latitude, placemark.Location.Longitude) : "geo:" + placemark.Thoroughfare + " " + placemark.Locality);
        public Task<bool> TryOpenAsync(double latitude, double longitude, MapLaunchOptions options) => Open(Geo(latitude, longitude));
        public Task<bool> TryOpenAsync(Placemark placemark, MapLaunchOptions options) { OpenAsync(placemark, options); return Task.FromResult(true); }
    }

    /// <summary>A device without a position fix.</summary>
    sealed class HostGeolocation : IGeolocation
    {
        /// <summary>
        /// Every query gives null and listening never starts, where a device would ask for location
        /// permission and try to get a fix.
        /// </summary>
        public Task<Location> GetLastKnownLocationAsync() => Task.FromResult<Location>(null);
        public Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult<Location>(null);
        public bool IsListeningForeground => false;
        public bool IsEnabled => false;
        public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged { add { } remove { } }
        public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed { add { } remove { } }
        public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => Task.FromResult(false);
        public void StopListeningForeground() { }
    }

    sealed class HostFontSizes : IFontNamedSizeService
    {
        /// <summary>
        /// These are fixed sizes per name, and they ignore the element type and the old-sizes flag.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Header => 14, NamedSize.Title => 24, NamedSize.Subtitle => 16,
            _ => 14
        };
    }

    /// <summary>The screen brightness (0..1); the phone keeps the value the app set.</summary>
    public sealed class HostBrightness : IBrightnessService
    {
        public float Brightness { get; set; } = 0.5f;
        public float GetBrightness() => Brightness;
        public void SetBrightness(float brightness) => Brightness = brightness;
    }

    /// <summary>Saves a downloaded file under the data folder's Downloads and records it.</summary>
    sealed class HostAccessFile : IAccessFile
    {
        readonly Phone phone;
        public HostAccessFile(Phone phone) { this.phone = phone; }
        public void CreateFile(string fileName, byte[] data)
        {
            var dir = Directory.CreateDirectory(Path.Combine(phone.DataDir, "Downloads")).FullName;
            var path = Path.Combine(dir, Path.GetFileName(fileName));
            File.WriteAllBytes(path, data);
            phone.Opened.Add(path);
            Console.Error.WriteLine("SAVED " + path);
        }
    }
}
