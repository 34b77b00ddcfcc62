/*
 * Posts the username with the client credentials as JSON to request a password reset. The reply is
 * not inspected.
 */
using System.Net.Http;
using Newtonsoft.Json.Linq;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;

namespace com.albedex.fendaria.HTTP
{
    public class HTTPRequestForgotPassword : HTTPBase<bool>
    {
        public string Username { get; set; }

        public override IHTTPRequest Prepare()
        {
            JSONRequest rv = new JSONRequest()
            {
                ShowLoader = true,
                URL = ServiceURL.EndPoints_RequestForgotPasswordApp,
            };

            JObject payload = new JObject();
            payload["client_id"] = ServiceURL.ClientID;
            payload["client_secret"] = ServiceURL.ClientSecret;
            payload["username"] = Username;

            rv.Parameters = payload.ToString();

            return rv;
        }

        /// <summary>
        /// Always returns true, so the outcome of the request is not reported here.
        /// </summary>
        public override bool DecodeResponse(string Response)
        {
            return true;
        }
    }
}
