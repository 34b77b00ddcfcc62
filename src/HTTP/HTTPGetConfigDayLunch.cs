/*
 * Loads the school-meal configuration for one user and spreads it over APPWorkSpace: feature
 * flags, serviceIdDinner and serviceIdLuch, news, and a new UserConfig. That UserConfig holds
 * school and class, up to four services, dayRefezione, holidays, booked days, virtual badge,
 * balance and the note setting. Prepare also rewrites ServiceURL.BaseURL and userId globally
 * before building the URL from GetConfigDaylunch. A reply without name clears UserConfig, and the
 * decoder returns true in both cases.
 */
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace com.albedex.fendaria.HTTP
{
    class HTTPGetConfigDayLunch : HTTPBase<bool>
    {
        public string userID { get; set; }
        public string BaseUrl {  get; set; }
        /// <summary>
        /// Copied into the request, so false skips the loader-open event on a normal run.
        /// </summary>
        public bool ShowLoader { get; set; } = true;
        public override bool DecodeResponse(string Response)
        {
            JObject vData = JObject.Parse(Response);
            // name marks a usable reply; each flag below is set only when its key is present,
            // otherwise APPWorkSpace keeps its earlier value.
            if (vData["name"] != null)
            {
                if (vData["detailedMenuPage"] != null)
                {
                    APPWorkSpace.DetailedMenuPage = (bool)vData["detailedMenuPage"];
                }
                if (vData["newsOnApp"] != null)
                {
                    APPWorkSpace.NewsOnApp = (bool)vData["newsOnApp"];
                }
                if (vData["prenotaSabato"] != null)
                {
                    APPWorkSpace.prenotaSabato = (bool)vData["prenotaSabato"];
                }
                if (vData["prenotaDomenica"] != null)
                {
                    APPWorkSpace.prenotaDomenica = (bool)vData["prenotaDomenica"];
                }
                if (vData["disableBookingQRCode"] != null)
                {
                    APPWorkSpace.disableBookingQRCode = (bool)vData["disableBookingQRCode"];
                }

                if (vData["passwordRecovery"] != null)
                {
                    APPWorkSpace.CanResetPwd = (bool)vData["passwordRecovery"];
                    APPWorkSpace.WriteLog("POSSIBILITA' DI CAMBIARE PASSWORD", APPWorkSpace.CanResetPwd.ToString());
                }
                if (vData["isFirstPassword"] != null)
                {
                    APPWorkSpace.ForceChangePassword = (bool)vData["isFirstPassword"];
                    APPWorkSpace.WriteLog("CAMBIO PASSWORD OBBLIGATORIO", APPWorkSpace.ForceChangePassword.ToString());
                }



                // These three arrays may be absent and are checked before use. The scalar fields
                // read next with ToString are not checked, so name, surname, codice, codicescuola,
                // descrizionescuola, codiceclasse, descrizioneclasse and dayRefezione must be
                // present.
                JArray vServices = (JArray)vData["services"];
                JArray vDaysHoliday = (JArray)vData["dayHoliday"];
                JArray vDaysBooked = (JArray)vData["giorniPrenotati"];

                //Costruisco la user config
                UserConfigItem vUserConfig = new UserConfigItem();

                vUserConfig.Name = vData["name"].ToString();
                vUserConfig.Surname = vData["surname"].ToString();
                vUserConfig.Code = vData["codice"].ToString();
                vUserConfig.SchoolCode = vData["codicescuola"].ToString();
                vUserConfig.SchoolDescription = vData["descrizionescuola"].ToString();
                vUserConfig.ClassCode = vData["codiceclasse"].ToString();
                vUserConfig.ClassDescription = vData["descrizioneclasse"].ToString();
                List<ServiceItem> serviceList = new List<ServiceItem>();
                if (vServices != null && vServices.Count > 0)
                {
                    foreach (JObject vPdrecord in vServices)
                    {

                        ServiceItem vtempService = new ServiceItem();
                        // serviceid must be an integer, and servicedescription and hour must be
                        // present, or the cast or ToString throws and Execute turns it into
                        // OnError.
                        vtempService.ID = (int)vPdrecord["serviceid"];
                        vtempService.Description = (vPdrecord["servicedescription"]).ToString();
                        vtempService.MaxHour = (vPdrecord["hour"]).ToString();
                        // Exact, case-sensitive text match; if several services share a
                        // description, the last one's ID wins.
                        if (vtempService.Description == "Cena")
                        {
                            APPWorkSpace.serviceIdDinner = vtempService.ID.ToString();
                        }
                        else if (vtempService.Description == "Pranzo")
                        {
                            APPWorkSpace.serviceIdLuch = vtempService.ID.ToString();
                        }

                        serviceList.Add(vtempService);
                    }


                }
                vUserConfig.Services = serviceList;
                List<ServiceItem> firstServices = new List<ServiceItem>();
                // Keeps at most the first four services in order; for example, six services keep
                // indexes 0 to 3 and drop 4 and 5.
                for (int ix = 0; ix < vUserConfig.Services.Count; ix++)
                {
                    if (ix >= 4) break;
                    firstServices.Add(vUserConfig.Services[ix]);
                }
                // Clear empties serviceList itself, since Services still points at it;
                // firstServices holds its own references and is unaffected.
                vUserConfig.Services.Clear();
                vUserConfig.Services = firstServices;
                vUserConfig.DayRefezione = vData["dayRefezione"].ToString();

                List<string> holidayList = new List<string>();
                if (vDaysHoliday != null && vDaysHoliday.Count > 0)
                {
                    // Each holiday record contributes an empty string, so only the number of
                    // holidays is carried forward.
                    foreach (JObject vPdrecord in vDaysHoliday)
                    {

                        //ORA VA NASCOSTO
                        holidayList.Add("");
                    }
                }
                vUserConfig.DaysHoliday = holidayList;

                List<DayBookedConfig> bookedDayList = new List<DayBookedConfig>();
                if (vDaysBooked != null && vDaysBooked.Count > 0)
                {
                    foreach (JObject vPdrecord in vDaysBooked)
                    {

                        DayBookedConfig bookedDay = new DayBookedConfig();
                        bookedDay.Day = (vPdrecord["Day"]).ToString();
                        // Consumato is optional and stays false when the key is missing.
                        if (vPdrecord["Consumato"] != null)
                        {
                            bookedDay.Consumato = (bool)vPdrecord["Consumato"];
                        } 
                        bookedDayList.Add(bookedDay);
                    }
                }
                vUserConfig.DaysBooked = bookedDayList;
                VirtualBadgeItem vVB = new VirtualBadgeItem();

                // Without virtualBadge the badge is reported inactive with an empty Code; when it
                // is present, isActive must be a boolean.
                if (vData["virtualBadge"] != null)
                {
                    vVB.Active = (bool)vData["virtualBadge"]["isActive"];
                }
                else
                {
                    vVB.Active = false;
                }
                if (vData["virtualBadge"] != null)
                {
                    vVB.Code = (string)vData["virtualBadge"]["badgeCode"];
                }
                else
                {
                    vVB.Code = "";
                }
                vUserConfig.VirtualBadge = vVB;

                BalanceItem vB = new BalanceItem();

                // Same pattern for balance: when absent, it is inactive with a zero balance.
                if (vData["balance"] != null)
                {
                    vB.Active = (bool)vData["balance"]["isActive"];
                }
                else
                {
                    vB.Active = false;
                }
                if (vData["balance"] != null)
                {
                    vB.Balance = (double)vData["balance"]["balance"];
                }
                else
                {
                    vB.Balance = 0;
                }
                vUserConfig.Balance = vB;

                // isActiveNote is optional and defaults to false.
                if (vData["isActiveNote"] == null)
                {
                    vUserConfig.ActiveNote = false;
                }
                else
                {
                    vUserConfig.ActiveNote = (bool)vData["isActiveNote"];
                }


                var jsonNews = vData["news"];
                // The news lists are replaced only when the key holds a JSON array; otherwise the
                // previous APPWorkSpace values remain.
                if (jsonNews != null && jsonNews.Type == JTokenType.Array)
                {
                    APPWorkSpace.News = NewsItem.FromJArray((JArray)vData["news"]);
                }

                var jsonNewsToRead = vData["NewsToRead"];

                if (jsonNewsToRead != null && jsonNewsToRead.Type == JTokenType.Array)
                {
                    APPWorkSpace.NewsToRead = JsonConvert.DeserializeObject<List<int>>(jsonNewsToRead.ToString());
                }

                // Place is not in this reply, so it is carried over from the config being
                // replaced, or null when there was none.
                vUserConfig.Place = APPWorkSpace.UserConfig?.Place;
                // UserConfig is swapped in one assignment at the end, so an exception part-way
                // keeps the previous config, though flags and service IDs set earlier may already
                // have changed.
                APPWorkSpace.UserConfig = vUserConfig;
            }
            else
            {
                // Flags and news are left untouched here; only UserConfig is cleared.
                APPWorkSpace.UserConfig = null;
            }
            return true;
        }

        public override IHTTPRequest Prepare()
        {
            URLRequest vRequestInfo = new URLRequest();
            vRequestInfo.ShowLoader = ShowLoader;
            // These static assignments change ServiceURL for every later request, not just this
            // one; BaseUrl must be non-null or ToLower throws.
            ServiceURL.BaseURL = BaseUrl.ToLower();

            ServiceURL.userId = userID;
            vRequestInfo.URL = ServiceURL.GetConfigDaylunch.Replace("{id}", userID);

            return vRequestInfo;
        }
    }
}
