/*
 * Fetches the menu for one day and keeps only the service whose serviceid matches services,
 * regrouping its rows by course. Prepare picks the plain or full-detail URL template and fills
 * {date} and {id}. DecodeResponse sets pMenuServices to the matched service, servicesDetails to
 * the course groups in first-seen order, and DishesBooked to every booked row.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;

namespace com.albedex.fendaria.HTTP
{
    public class HTTPGetMenuDayLunch : HTTPBase<bool>
    {
        public String id { get; set; }
        public DateTime date { get; set; }
        public string services { get; set; }
        public bool FullDetail { get; set; }

        public List<DishGroup> servicesDetails { get; set; }
        public List<ServiceDetail> DishesBooked { get; set; }

        public MenuItemDayLunch pMenuServices { get; set; }


        public override bool DecodeResponse(string Response)
        {
            var groups = new Dictionary<string, DishGroup>();
            var retList = new List<DishGroup>();

            // DishesBooked is reset on every decode, but servicesDetails and pMenuServices are
            // assigned only on a match, so when no service matches they keep the values from an
            // earlier call.
            DishesBooked = new List<ServiceDetail>();
            // The reply is a top-level JSON array of services, not an object.
            foreach (JObject vPdrecord in JArray.Parse(Response))
            {

                MenuItemDayLunch vtempMenuServices = new MenuItemDayLunch();

                vtempMenuServices.serviceID = (vPdrecord["serviceid"]).ToString();
                

                // Compared as strings, so services must hold the ID in the exact text form the
                // server sends.
                if(vtempMenuServices.serviceID == this.services)
                {
                    vtempMenuServices.serviceDescription = (vPdrecord["servicedescription"]).ToString();


                    vtempMenuServices.servicesDetails = new List<ServiceDetail>();

                    pMenuServices = vtempMenuServices;

                    foreach (JObject vDetailsPD in (JArray)vPdrecord["servicesdetails"])
                    {
                        var vDetail = new ServiceDetail();

                        vDetail.ID = (vDetailsPD["portataid"]).ToString();
                        vDetail.Description = (vDetailsPD["portatadescrizione"]).ToString();
                        vDetail.Icon = (vDetailsPD["portataicon"]).ToString();

                        vDetail.piattoID = (vDetailsPD["piattoid"]).ToString();
                        vDetail.piattoDesc = (vDetailsPD["piattodescrizione"]).ToString();
                        vDetail.piattoImage = (vDetailsPD["piattoimmagine"]).ToString();
                        vDetail.piattoOrdinamento = (vDetailsPD["ordinamentoPiatto"]).ToString();
                        // prenotato, consumato and positionSelected are cast without checks and
                        // must be present in every row; the fields that follow are optional.
                        vDetail.piattoBooked = (bool)vDetailsPD["prenotato"];
                        vDetail.piattoCons = (bool)vDetailsPD["consumato"];

                        vDetail.positionSelected = (int)vDetailsPD["positionSelected"];

                        // ContainsAllergens keeps its default when missing, and Recipe becomes
                        // null. The lists below are filled only when the key exists and is not
                        // JSON null.
                        if (vDetailsPD["ContainsAllergens"] != null) vDetail.ContainsAllergens = (bool)vDetailsPD["ContainsAllergens"];
                        vDetail.Recipe = vDetailsPD["Recipe"] != null ? vDetailsPD["Recipe"].ToString() : null;
                        if (vDetailsPD["Allergens"] != null && vDetailsPD["Allergens"].Type != JTokenType.Null)
                        {
                            vDetail.Allergens = vDetailsPD["Allergens"].ToObject<List<Allergen>>();
                        }
                        if (vDetailsPD["CompositionPerPortion"] != null && vDetailsPD["CompositionPerPortion"].Type != JTokenType.Null)
                        {
                            vDetail.CompositionPerPortion = vDetailsPD["CompositionPerPortion"].ToObject<List<Composition>>();
                        }
                        if (vDetailsPD["CompositionPer100Grams"] != null && vDetailsPD["CompositionPer100Grams"].Type != JTokenType.Null)
                        {
                            vDetail.CompositionPer100Grams = vDetailsPD["CompositionPer100Grams"].ToObject<List<Composition>>();
                        }
                        if (vDetailsPD["Ingredients"] != null && vDetailsPD["Ingredients"].Type != JTokenType.Null)
                        {
                            vDetail.Ingredients = vDetailsPD["Ingredients"].ToObject<List<Ingredient>>();
                        }


                        // groups indexes the groups by portataid while retList keeps their order;
                        // for example, rows with portataid 1, 1, 2 give two groups, the first
                        // holding both dishes.
                        DishGroup group = null;

                        if (!groups.ContainsKey(vDetail.ID))
                        {
                            group = new DishGroup()
                            {
                                Id = vDetail.ID,
                                Description = vDetail.Description,
                                Icon = vDetail.Icon

                            };
                            groups.Add(group.Id, group);
                            retList.Add(group);
                        }
                        else
                        {
                            group = groups[vDetail.ID];
                        }

                        // A row with an empty piattodescrizione still creates its course group but
                        // adds no dish, so a group can end up with no Dishes.
                        if (!string.IsNullOrEmpty(vDetail.piattoDesc))
                        {
                            group.Dishes.Add(vDetail);
                            vtempMenuServices.servicesDetails.Add(vDetail);
                        }

                        // Booking is checked separately, so a booked row is listed in BookedDishes
                        // and DishesBooked even when it has no dish description.
                        if (vDetail.piattoBooked)
                        {
                            group.BookedDishes.Add(vDetail);
                            DishesBooked.Add(vDetail);
                        }

                    }

                    // groups and retList span the whole reply, so if two records matched, their
                    // courses would merge and pMenuServices would hold the last one.
                    this.servicesDetails = retList;

                }            
            }

            return true;
        }

        public override IHTTPRequest Prepare()
        {
            JSONRequest vRequestInfo = new JSONRequest();

            vRequestInfo.ShowLoader = true;


            // Formats the date with the invariant culture and drops the separators, giving eight
            // digits: four for the year, then two each for month and day.
            string day = date.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture).Replace("/", "");

            String url = ServiceURL.GetMenuDayLunch.Replace("{date}", day);
            // FullDetail switches to the GetDayMenuFull template; both templates receive the same
            // {date} and {id} values.
            if (FullDetail)
            {
                url = ServiceURL.GetDayMenuFull.Replace("{date}", day);
            }

            vRequestInfo.URL = url.Replace("{id}", id);

            return vRequestInfo;
        }
    }
}
