/*
 * The settings that each request carries: its address, its verb and whether a loader is shown.
 */
namespace com.albedex.fendaria.HTTP
{
    public enum Method
    {
        Get,
        Post
    }

    public interface IHTTPRequest
    {
        bool ShowLoader { get; set; }
        string URL { get; set; }
        Method Method { get; set; }
    }
}
