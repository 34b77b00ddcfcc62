/*
 * Loads the user's configuration from GetConfig and publishes it as APPWorkSpace.UserConfig
 * instead of returning it. It covers the role, ticket and supply point IDs, virtual badge, profile
 * with balance, and tickets. The decoder returns true either way, so callers inspect
 * APPWorkSpace.UserConfig to tell the outcomes apart.
 */
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;
using Newtonsoft.Json.Linq;
using System;

namespace com.albedex.fendaria.HTTP
{
    public class HTTPGetConfig : HTTPBase<Boolean>
    {
        public override IHTTPRequest Prepare()
        {
            URLRequest vRequestInfo = new URLRequest();
            vRequestInfo.ShowLoader = true;
            vRequestInfo.URL = ServiceURL.GetConfig;

            return vRequestInfo;
        }

        public override bool DecodeResponse(string Response)
        {
            JObject vData = JObject.Parse(Response);

            //Verifico che la chiamata sia andata a buon fine
            if ((int)vData["result"] == 0)
            {
                // virtualBadge, profile and tickets are all read without null checks, so a
                // successful reply must contain each of them.
                JObject vVB = (JObject)vData["virtualBadge"];
                JObject vProfile = (JObject)vData["profile"];

                //Costruisco la user config
                UserConfigItem vUserConfig = new UserConfigItem();

                vUserConfig.RoleName = (string)vData["role"];
                vUserConfig.TicketID = (string)vData["ticketId"];
                vUserConfig.SupplyPointID = (string)vData["supplyPointId"];

                vUserConfig.VirtualBadge.Active = (bool)vVB["isActive"];
                vUserConfig.VirtualBadge.Code = (string)vVB["badgeCode"];

                vUserConfig.Profile.Name = (string)vProfile["name"];
                vUserConfig.Profile.Surname = (string)vProfile["surname"];
                vUserConfig.Profile.NumeroMatricola = (string)vProfile["numeroMatricola"];
                vUserConfig.Profile.Division = (string)vProfile["division"];
                vUserConfig.Profile.Department = (string)vProfile["department"];
                vUserConfig.Profile.Balance = (double)vProfile["balance"];

                foreach (JObject oTicket in (JArray)vData["tickets"])
                {
                    vUserConfig.Tickets.Add(TicketItem.FromJSON(oTicket));
                }

                // The global is replaced only after every field is filled, so an exception
                // part-way leaves the previous config in place.
                APPWorkSpace.UserConfig = vUserConfig;

            }
            else
            {
                // A non-zero result clears any earlier config.
                APPWorkSpace.UserConfig = null;
            }
            return true;
        }
    }
}
