/*
 * Logs in by posting the client credentials and the user's Username and Password as a JSON body. A
 * result of 0 counts as success. On success the credentials are saved through LoginData, and the
 * returned access_token becomes the bearer token on the shared RestService, so later requests
 * carry it.
 */
using com.albedex.fendaria.Core;
using Newtonsoft.Json.Linq;
namespace com.albedex.fendaria.HTTP
{
    public class EndPointsHTTPLogin : HTTPBase<bool>
    {

        public string Username { get; set; }
        public string Password { get; set; }

        public override IHTTPRequest Prepare()
        {
            JSONRequest vRequestInfo = new JSONRequest();

            vRequestInfo.ShowLoader = true;
            vRequestInfo.URL = ServiceURL.EndPoints_Login;

            JObject vJSONParams = new JObject();
            vJSONParams[@"client_id"] = ServiceURL.ClientID;
            vJSONParams[@"client_secret"] = ServiceURL.ClientSecret;
            vJSONParams[@"username"] = Username;
            vJSONParams[@"password"] = Password;

            vRequestInfo.Parameters = vJSONParams.ToString();

            return vRequestInfo;
        }

        public override bool DecodeResponse(string Response)
        {
            JObject vResponseJson = JObject.Parse(Response);

            // A refused login still reaches OnComplete, with Result false; OnError fires only for
            // an unsuccessful HTTP response or an exception.
            bool vLoginOk = (int)vResponseJson["result"] == 0;

            if (vLoginOk)
            {
                LoginData.SetLoginData(@"", Username, Password);

                //Setto il token di autorizzazione alla chiamata
                RestService.GetInstance().SetBearerToken(vResponseJson["access_token"].ToString());
            }

            return vLoginOk;
        }
    }
}
