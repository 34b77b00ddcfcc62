/*
 * Fetches a JSON object whose Links array is deserialized straight into CityItem objects, with the
 * loader shown.
 */
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace com.albedex.fendaria.HTTP
{
    public class HTTPGetCities : HTTPBase<List<CityItem>>
    {
        public override IHTTPRequest Prepare()
        {
            URLRequest vRequestInfo = new URLRequest();
            vRequestInfo.ShowLoader = true;

            return vRequestInfo;
        }

        public override List<CityItem> DecodeResponse(string Response)
        {
            var result = new List<CityItem>();
            JObject vData = JObject.Parse(Response);
            JArray vLinks = (JArray)vData["Links"];
            // Links must be present: a missing array leaves vLinks null, ToString throws, and
            // Execute reports it through OnError.
            result.AddRange(JsonConvert.DeserializeObject<List<CityItem>>(vLinks.ToString()));
            return result;
        }
    }
}
