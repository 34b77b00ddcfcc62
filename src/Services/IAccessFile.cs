namespace com.albedex.fendaria.Services
{
    /// <summary>Saves a downloaded file on the device and opens it; the platform implements it.</summary>
    public interface IAccessFile
    {
        void CreateFile(string fileName, byte[] data);
    }
}
