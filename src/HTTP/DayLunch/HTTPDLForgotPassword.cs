/*
 * Sends an email address as a query parameter to the forgot-password endpoint and stores the
 * reply's Code and MessageToShow in properties. DecodeResponse returns true whatever the reply
 * says, so the outcome has to be read from those properties.
 */
using System.Net.Http;
using Newtonsoft.Json.Linq;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;
using System.Web;

namespace com.albedex.fendaria.HTTP.DayLunch
{
    public class HTTPDLForgotPassword : HTTPBase<bool>
    {
        public string Email { get; set; }
        public string MessageToShow { get; set; }
        public string Code { get; set; }

        /// <summary>
        /// A missing key leaves the matching property unchanged.
        /// </summary>
        public override bool DecodeResponse(string Response)
        {
            JObject res = JObject.Parse(Response);

            if (res["Code"] != null)
            {
                Code = res["Code"].ToString();
            }

            if (res["MessageToShow"] != null)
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
                URL = ServiceURL.DLForgotPassword + "?email=" + HttpUtility.UrlEncode(Email)
            };
            return rv;
        }
    }
}
