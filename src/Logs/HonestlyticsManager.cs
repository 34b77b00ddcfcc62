/*
 * Collects usage events into a local session file and uploads log files to the analytics service.
 * InitializeData stores the device and app details once. The first RegisterEvent then opens a
 * session whose first line describes the visitor, and later events are appended to that session.
 * SendLog posts any given file as multipart form data.
 */
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Logs.Entities;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;

namespace com.albedex.fendaria.Logs;

public static class HonestlyticsManager
{
    static string _honestlyticsEndPoint => ServiceURL.HonestlyticsURL;
    /// <summary>
    /// Created lazily by the first RegisterEvent and kept for the rest of the process, so every
    /// event shares one session file.
    /// </summary>
    static LogUserSession _userSession;
    static string _osName;
    static string _osVersion;
    static string _browserName;
    static string _browserVersion;
    static string _browserLanguage;
    static string _screenResolution;
    static string _deviceType;
    static string _lastUserCode;
    static string _lastDBName;
    static string _appID;
    /// <summary>
    /// Must run before the first RegisterEvent, because the session writes these values into its
    /// visitor line when it opens.
    /// </summary>
    public static void InitializeData(string osName, string osVersion, string browserName, string browserVersion, string browserLanguage, string screenResolution, string deviceType, string appID)
    {
        _osName = osName;
        _osVersion = osVersion;
        _browserName = browserName;
        _browserVersion = browserVersion;
        _browserLanguage = browserLanguage;
        _screenResolution = screenResolution;
        _deviceType = deviceType;
        _appID = appID;
    }

    private static void InitializeNewSession()
    {
        _userSession = new LogUserSession();
        _userSession.SaveVisitor(_osName, _osVersion, _browserName,
        _browserVersion, _browserLanguage, _screenResolution, _deviceType, _appID);
    }

    /// <summary>
    /// dbName is stored only when the user code changes, so a new dbName passed with the same code
    /// leaves the earlier one in place.
    /// </summary>
    public static void SaveUserConfig(string userCode, string dbName)
    {
        if (_lastUserCode != userCode)
        {
            _lastUserCode = userCode;
            _lastDBName = dbName;
        }
    }

    public static void RegisterEvent(string idView, string idObject, UserEventType eventType)
    {
        if (_userSession == null)
            InitializeNewSession();

        var newEvent = new LogUserEvent();
        newEvent.IDView = idView;
        // Tags the view with the last user. For example, view "Home", code "U1" and dbName "D"
        // give "Home?userCode=U1&dbName=D".
        if (!string.IsNullOrEmpty(_lastUserCode))
            newEvent.IDView += "?userCode=" + _lastUserCode + "&dbName=" + _lastDBName;
        newEvent.IDObject = idObject;
        newEvent.EventType = eventType;
        newEvent.EventDateTime = DateTime.Now;
        _userSession.AddEvent(newEvent);
    }

    /// <summary>
    /// Sends the file under the form field "file" with its own name. Returns false if opening or
    /// sending throws or the server answers with an error status, and true once it has accepted the file.
    /// </summary>
    public static async Task<bool> SendLog(FileInfo fi)
    {
        var pack = APPWorkSpace.GetCurrentAppID();
        try
        {
            using var httpClient = new HttpClient();

            using var fileStream = File.OpenRead(fi.FullName);
            using var request = new HttpRequestMessage(HttpMethod.Post, _honestlyticsEndPoint + "File/HonestlyticsAdd");
            using var multipartContent = new MultipartFormDataContent
            {
                { new StreamContent(fileStream), "file", fi.Name }
            };

            request.Content = multipartContent;
            var response = await httpClient.SendAsync(request);
            var responseContent = await response.Content.ReadAsStringAsync();
            return response.IsSuccessStatusCode;
        }
        catch (Exception ex)
        {
            return false;
        }
    }



}
