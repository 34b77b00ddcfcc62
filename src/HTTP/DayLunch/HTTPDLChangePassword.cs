/*
 * Builds a URL-only request that carries a password change as query-string parameters, using
 * either a reset code or the old password. It then reads the server's Code and MessageToShow into
 * properties. The result lives in those properties, because DecodeResponse itself always returns
 * true.
 */
using System.Net.Http;
using Newtonsoft.Json.Linq;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;
using System.Web;

namespace com.albedex.fendaria.HTTP.DayLunch
{
    public class HTTPDLChangePassword : HTTPBase<bool>
    {
        public string Email { get; set; }
        public string resetCode { get; set; }
        public string oldPassword { get; set; }
        public string newPassword { get; set; }
        public string confirmNewPassword { get; set; }

        public string Code { get; set; }
        public string MessageToShow { get; set; }
        /// <summary>
        /// Both keys are optional, and a missing key leaves the earlier value in place. The method
        /// always returns true, so success has to be judged from Code.
        /// </summary>
        public override bool DecodeResponse(string Response)
        {
            JObject res = JObject.Parse(Response);

            if (res["Code"] != null)
            {
                Code = res["Code"].ToString();
            }

            if(res["MessageToShow"] != null)
            {
                MessageToShow = res["MessageToShow"].ToString();
            }
            return true;
        }

        public override IHTTPRequest Prepare()
        {
            URLRequest rv = new URLRequest()
            {
                ShowLoader = true,
            };

            // Each value is URL-encoded. resetCode and oldPassword are added only when non-empty,
            // so the reset flow and the change flow can share this request.
            var uri = ServiceURL.DLChangePassword + "?email=" + HttpUtility.UrlEncode(Email);
            if (!string.IsNullOrEmpty(resetCode))
            {
                uri += "&resetCode=" + HttpUtility.UrlEncode(resetCode);
            }
            if (!string.IsNullOrEmpty(oldPassword))
            {
                uri += "&oldPassword=" + HttpUtility.UrlEncode(oldPassword);
            }

            uri += "&newPassword=" + HttpUtility.UrlEncode(newPassword) + "&confirmNewPassword=" + HttpUtility.UrlEncode(confirmNewPassword);
            rv.URL = uri;
            return rv;
        }
    }
}
