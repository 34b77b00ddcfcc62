/*
 * Fetches the list of supply points without showing the loader and decodes each entry of stores
 * with SupplyPointItem.FromJSON.
 */
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace com.albedex.fendaria.HTTP
{
    public class HTTPGetConfigSupplyPoints : HTTPBase<List<SupplyPointItem>>
    {
        public override IHTTPRequest Prepare()
        {
            JSONRequest vRequestInfo = new JSONRequest();
            // With ShowLoader false, the loader-open and loader-closed events are skipped on a
            // normal run.
            vRequestInfo.ShowLoader = false;
            vRequestInfo.URL = ServiceURL.GetConfigSupplyPoints;

            return vRequestInfo;
        }

        public override List<SupplyPointItem> DecodeResponse(string Response)
        {
            List<SupplyPointItem> retList = new List<SupplyPointItem>();

            JObject vResponseJson = JObject.Parse(Response);

            //Verifico che la chiamata sia andata a buon fine
            if ((int)vResponseJson["result"] == 0)
            {
                foreach (JObject spRecord in (JArray)vResponseJson["stores"])
                {
                    retList.Add(SupplyPointItem.FromJSON(spRecord));

                }
            }
            // A non-zero result yields an empty list and still goes to OnComplete, so an empty
            // list can mean failure or no stores.
            return retList;
        }
    }
}
