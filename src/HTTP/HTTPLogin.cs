/*
 * Sends the client credentials together with the username and password as JSON. On a result of 0
 * it stores the login data, sets the returned access token as the shared client's bearer header
 * and marks the app as logged in. It returns whether the result was 0.
 */
using System.Net.Http;
using Newtonsoft.Json.Linq;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;

namespace com.albedex.fendaria.HTTP
{
    public class HTTPLogin : HTTPBase<bool>
    {
        public string Username { get; set; }
        public string Password { get; set; }

        public override IHTTPRequest Prepare()
        {
            JSONRequest rv = new JSONRequest()
            {
                ShowLoader = true,
                URL = ServiceURL.Login
            };

            JObject payload = new JObject();
            payload["client_id"] = ServiceURL.ClientID;
            payload["client_secret"] = ServiceURL.ClientSecret;
            payload["username"] = Username;
            payload["password"] = Password;

            rv.Parameters = payload.ToString();

            return rv;
        }

        public override bool DecodeResponse(string Response)
        {
            JObject res = JObject.Parse(Response);

            bool ok = (int)res["result"] == 0;
            if (ok)
            {
                // These side effects happen only on success. Because RestService is a single
                // shared instance, the bearer token applies to every later request.
                LoginData.SetLoginData(ServiceURL.BaseURL, Username, Password);
                RestService.GetInstance().SetBearerToken(res["access_token"].ToString());
                APPWorkSpace.IsLogged = true;
            }

            return ok;
        }
    }
}
