/*
 * Searches supply points by text and returns them as SupplyPointItem objects built from the
 * reply's stores array. A non-zero result gives an empty list rather than null.
 */
using System.Collections.Generic;

using System.Net.Http;
using Newtonsoft.Json.Linq;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;

namespace com.albedex.fendaria.HTTP
{
    public class HTTPGetSupplyPoints : HTTPBase<List<SupplyPointItem>>
    {
        public string SearchText { get; set; }
        public bool OnlyLatLng { get; set; }

        public override IHTTPRequest Prepare()
        {
            JSONRequest rv = new JSONRequest()
            {
                ShowLoader = true,
                URL = ServiceURL.GetStores
            };

            JObject payload = new JObject();
            // from, to and id are sent as explicit JSON nulls, so the keys are present but carry
            // no value.
            payload["from"] = null;
            payload["to"] = null;
            payload["id"] = null;
            payload["searchText"] = SearchText;
            payload["onlyLatLng"] = OnlyLatLng;

            rv.Parameters = payload.ToString();

            return rv;
        }

        public override List<SupplyPointItem> DecodeResponse(string Response)
        {
            // Created up front so that every path returns a list.
            List<SupplyPointItem> rv = new List<SupplyPointItem>();

            JObject res = JObject.Parse(Response);

            int ok = (int)res["result"];
            if (ok == 0)
            {
                // On success the stores key has to hold an array, and each element has to be an
                // object for the foreach cast to work.
                JArray stores = (JArray)res["stores"];
                foreach (JObject job in stores)
                    rv.Add(SupplyPointItem.FromJSON(job));
            }

            return rv;
        }
    }
}
