/*
 * Requests orders for a supply point within an optional date range and turns the reply's orders
 * array into OrderItem objects. On a non-zero result the list comes back empty.
 */
using System;
using System.Collections.Generic;

using System.Net.Http;
using Newtonsoft.Json.Linq;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;

namespace com.albedex.fendaria.HTTP
{
    public class HTTPGetSupplyPointsOrders : HTTPBase<List<OrderItem>>
    {
        /// <summary>
        /// All three filters are nullable, and a null filter is sent as a JSON null.
        /// </summary>
        public DateTime? From;
        public DateTime? To;
        public int? SupplyPointId;

        public override IHTTPRequest Prepare()
        {
            JSONRequest rv = new JSONRequest()
            {
                ShowLoader = true,
                URL = ServiceURL.GetSupplyPointsOrders
            };

            JObject payload = new JObject();
            // A non-null DateTime is written by Json.NET in its default ISO 8601 form.
            payload["from"] = From;
            payload["to"] = To;
            payload["supplyPointId"] = SupplyPointId;

            rv.Parameters = payload.ToString();

            return rv;
        }

        public override List<OrderItem> DecodeResponse(string Response)
        {
            List<OrderItem> rv = new List<OrderItem>();

            JObject res = JObject.Parse(Response);

            int ok = (int)res["result"];
            if (ok == 0)
            {
                JArray orders = (JArray)res["orders"];
                foreach (JObject job in orders)
                    rv.Add(OrderItem.FromJSON(job));
            }

            return rv;
        }
    }
}
