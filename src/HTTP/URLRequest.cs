/*
 * Request description whose Parameters is a name-to-value dictionary rather than a JSON body.
 */
using System.Collections.Generic;

namespace com.albedex.fendaria.HTTP
{
    public class URLRequest : IHTTPRequest
    {

        public URLRequest()
        {
            // Starts empty, so callers can add entries without a null check.
            Parameters = new Dictionary<string, string>();
        }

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

        public Dictionary<string, string> Parameters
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
