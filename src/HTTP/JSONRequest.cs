/*
 * Request description whose Parameters is a prebuilt JSON string, as produced by JObject.ToString
 * in the request classes.
 */
namespace com.albedex.fendaria.HTTP
{
    public class JSONRequest : IHTTPRequest
    {
        public bool ShowLoader
        {
            get;
            set;
        }

        public string URL
        {
            get;
            set;
        }

        public string Parameters
        {
            get;
            set;
        }

        public Method Method
        {
            get;
            set;
        }
    }
}
