/*
 * Loads the lunch supply points and shifts for one place and date. Prepare fills the {date} and
 * {id} placeholders of the endpoint URL. DecodeResponse stores the shifts in Turni and groups the
 * ListPoint rows by supply point ID into points, giving one entry per point with one menu per row.
 * The results live in those properties, because the return value is always true.
 */
using System;
using System.Collections.Generic;

using System.Net.Http;
using Newtonsoft.Json.Linq;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;
using System.Globalization;
using Newtonsoft.Json;
namespace com.albedex.fendaria.HTTP
{
    public class HTTPGetSypplyPointDayLunch : HTTPBase<bool>
    {
        public string id { get; set; }
        public DateTime date { get; set; }

        public List<Turni> Turni { get; set; } = new List<Turni>();
        public List<SupplyPointDayLunch> points { get; set; } =  new List<SupplyPointDayLunch>();
        public override bool DecodeResponse(string Response)
        {
            // pointDic finds supply point IDs that repeat, while pointList keeps the points in
            // output order.
            Dictionary<int, SupplyPointDayLunch> pointDic = new Dictionary<int, SupplyPointDayLunch>();
            List<SupplyPointDayLunch> pointList = new List<SupplyPointDayLunch>();
            // This row counter labels the menus. It counts every row across all points, so the
            // labels keep rising from one point to the next.
            var indice = 1;
            JObject res = JObject.Parse(Response);

            // Throws if Success is missing. Any value other than OK leaves Turni and points as
            // they were.
            if(res["Success"].ToString() == "OK")
            {

                if (res["Turni"] != null)
                {
                    JArray jsonTurni = (JArray)res["Turni"];
                    // An empty array leaves the current Turni list untouched.
                    if (jsonTurni.Count > 0)
                    {
                        Turni = JsonConvert.DeserializeObject<List<Turni>>(jsonTurni.ToString());
                    }
                }


                JArray jar = (JArray)res["ListPoint"];
                points = new List<SupplyPointDayLunch>();

                foreach (JObject job in jar)
                {
                    SupplyPointDayLunch supplyPoint = new SupplyPointDayLunch();
                    supplyPoint.ID = (int)job["idSupplyPoint"];
                    supplyPoint.IDMenu = (int)job["idmenu"];
                    supplyPoint.Description = job["description"].ToString();
                    var news = job["news"];
                    // newsToRead is read only when news is an array.
                    if (news != null && news.Type == JTokenType.Array)
                    {
                        supplyPoint.News = NewsItem.FromJArray((JArray)job["news"]);
                        var newsToRead = job["newsToRead"];
                        if (newsToRead != null && newsToRead.Type == JTokenType.Array)
                        {
                            supplyPoint.NewsToRead = JsonConvert.DeserializeObject<List<int>>(newsToRead.ToString());
                        }
                    }


                    IdMenu objMenu = new IdMenu();
                    // On the first row for an ID, the new point keeps its own single-menu list and
                    // is stored in both collections.
                    if (!pointDic.ContainsKey(supplyPoint.ID))
                    {
                        objMenu.IDMenu = supplyPoint.IDMenu;
                        objMenu.Description = "Menu " + indice.ToString();
                        supplyPoint.Menus.Add(objMenu);
                        if (job.ContainsKey("menuDescription"))
                        {
                            objMenu.MenuDescription = job["menuDescription"].ToString();
                        }
                            
                        pointDic.Add(supplyPoint.ID, supplyPoint);
                        pointList.Add(supplyPoint);
                    }
                    else
                    {
                        // On a repeated ID, the new point object is dropped and its menu is added
                        // to the stored point, which then moves to the end of pointList. For
                        // example, rows for points 5, 7 and 5 give points [7, 5], with point 5
                        // holding Menu 1 and Menu 3.
                        objMenu.IDMenu = supplyPoint.IDMenu;
                        objMenu.Description = "Menu " + indice.ToString();

                        if (job.ContainsKey("menuDescription"))
                            objMenu.MenuDescription = job["menuDescription"].ToString();


                        var existingPoint = pointDic[supplyPoint.ID];
                        SupplyPointDayLunch tmpPoint = pointList.Find(x => x.ID == existingPoint.ID);
                        pointList.Remove(tmpPoint);
                        tmpPoint.Menus.Add(objMenu);
                        pointList.Add(tmpPoint);
                    }

                    indice++;
                    // Assigned inside the loop. With an empty ListPoint, points keeps the empty
                    // list created above.
                    points = pointList;
                }
            }
            return true;
        }

        public override IHTTPRequest Prepare()
        {
            JSONRequest rv = new JSONRequest()
            {
                ShowLoader = true
            };
            // Produces the date as yyyyMMdd digits. The invariant culture makes the / separator
            // literal, so Replace can strip it.
            String toDate = date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture).Replace("/","");
            String toPlace = ServiceURL.GetSupplyPointDayLunch.Replace("{date}", toDate);
            // id is inserted into the URL without encoding.
            rv.URL = toPlace.Replace("{id}", id);
            return rv;
        }
    }
}
