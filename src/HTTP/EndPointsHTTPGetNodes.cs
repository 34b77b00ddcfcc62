/*
 * Request that loads the accessible service endpoints as city items and shows a loader while it
 * runs.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using Microsoft.Maui.Controls;
using com.albedex.fendaria.Entities;

namespace com.albedex.fendaria.HTTP;

public class EndPointsHTTPGetNodes : HTTPBase<List<CityItem>>
{
    public override IHTTPRequest Prepare()
    {
        return new JSONRequest()
        {
            ShowLoader = true,
            URL = Core.ServiceURL.EndPoints_GetNodes
        };
    }

    /// <summary>
    /// Returns an empty list unless the JSON field result equals 0; in that case
    /// accessibleEndPoints is deserialized into CityItem objects.
    /// </summary>
    public override List<CityItem> DecodeResponse(string Response)
    {
        var mLista = new List<CityItem>();

        JObject o = JObject.Parse(Response);
        if ((int)o["result"] == 0)
        {
            var nodes = (JArray)o["accessibleEndPoints"];
            mLista.AddRange(JsonConvert.DeserializeObject<List<CityItem>>(nodes.ToString()));
        }

        return mLista;
    }
}
