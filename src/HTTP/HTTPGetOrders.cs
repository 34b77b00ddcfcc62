/*
 * Requests the user's orders by posting a body with from, to and id all set to null, and decodes
 * each entry of orders with OrderItem.FromJSON.
 */
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace com.albedex.fendaria.HTTP
{
    public class HTTPGetOrders : HTTPBase<List<OrderItem>>
    {
        public override IHTTPRequest Prepare()
        {
            JSONRequest vRequestInfo = new JSONRequest();

            vRequestInfo.ShowLoader = true;
            vRequestInfo.URL = ServiceURL.GetOrders;

            JObject vJSONParams = new JObject();
            vJSONParams["from"] = null;
            vJSONParams["to"] = null;
            vJSONParams["id"] = null;

            vRequestInfo.Parameters = vJSONParams.ToString();

            return vRequestInfo;
        }

        public override List<OrderItem> DecodeResponse(string Response)
        {
            var retList = new List<OrderItem>();

            JObject vResponseJson = JObject.Parse(Response);

            //Verifico che la chiamata sia andata a buon fine
            if ((int)vResponseJson["result"] == 0)
            {
                // Only a result of 0 fills the list; any other code returns it empty and still
                // raises OnComplete, so an empty list does not prove there are no orders.
                foreach (JObject orRecord in (JArray)vResponseJson["orders"])
                {
                    retList.Add(OrderItem.FromJSON(orRecord));
                }
            }

            return retList;
        }
    }
}
