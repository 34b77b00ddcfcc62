/*
 * Marks a news item as read by putting the user and news IDs in the query string and storing the
 * reply's Success flag in NewsReaded.
 */
using System.Net.Http;
using Newtonsoft.Json.Linq;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;

namespace com.albedex.fendaria.HTTP
{
    public class HTTPSetReadNews : HTTPBase<bool>
    {
        public string UserID { get; set; }
        public string NewsID { get; set; }

        public bool NewsReaded { get; set; }

        public override IHTTPRequest Prepare()
        {
            
            // No Parameters are set, so RestService sends this as a GET. The IDs are added to the
            // URL without encoding.
            JSONRequest rv = new JSONRequest()
            {
                ShowLoader = true,
                URL = ServiceURL.SetReadNews + "?codeuser=" + this.UserID + "&newsid=" + this.NewsID,
               
            };


           
            return rv;
        }

        public override bool DecodeResponse(string Response)
        {
            JObject res = JObject.Parse(Response);

            this.NewsReaded = (bool)res["Success"];

            return true;
        }

    }
}
