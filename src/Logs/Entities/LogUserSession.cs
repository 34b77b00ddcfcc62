/*
 * Writes one usage session to a text file in the app's data folder (FileSystem.AppDataDirectory), with one
 * semicolon-separated line per record and the visitor line first.
 */
namespace com.albedex.fendaria.Logs.Entities;

public class LogUserSession : IDisposable
{
    static string _filePath = FileSystem.AppDataDirectory;
    StreamWriter _streamWriter;
    static string _deviceGUID;
    /// <summary>
    /// Names the file as the device GUID plus a minute timestamp (deviceGUID_yyyyMMddHHmm.txt).
    /// Append mode means a second session opened in the same minute adds to the same file.
    /// </summary>
    public LogUserSession()
    {
        _deviceGUID= Microsoft.Maui.Storage.Preferences.Get("DEVICE_GUID", String.Empty);
        string filePath = Path.Combine(_filePath, _deviceGUID + "_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".txt");
        _streamWriter = new StreamWriter(filePath, true);
    }

    public void SaveVisitor(string osName, string osVersion, string browserName,
        string browserVersion, string browserLanguage, string screenResolution, string deviceType,
        string appID)
    {
        AppendToFile($"{osName};{osVersion};{browserName};{browserVersion};{browserLanguage};{screenResolution};{deviceType};{_deviceGUID};packID={appID}");        
    }

    public static string GetFilePath() => _filePath;

    public void AddEvent(LogUserEvent newEvent)
    {
        AppendToFile($"{newEvent.IDView};{newEvent.IDObject};{newEvent.EventType};{newEvent.EventDateTime.ToString("yyyyMMddHHmm")};");
    }

    /// <summary>
    /// Flushes after every line so the file already holds each record while the session is still
    /// open.
    /// </summary>
    private void AppendToFile(string text)
    {
        _streamWriter.WriteLine(text);
        _streamWriter.Flush();
    }

    public void Dispose()
    {
        _streamWriter.Close();
    }
}
