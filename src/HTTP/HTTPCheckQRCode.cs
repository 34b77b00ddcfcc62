/*
 * Sends a scanned badge code with the chosen ticket and supply point to the ScanVirtualBadge
 * endpoint. The reply is decoded into a CheckQRCodeResult holding the result code and description,
 * the holder's profile and balance, and any tickets offered. DontApplyTicket is sent as dontApply
 * and defaults to true.
 */
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;
using Newtonsoft.Json.Linq;
using System;

namespace com.albedex.fendaria.HTTP
{
    public class HTTPCheckQRCode : HTTPBase<CheckQRCodeResult>
    {
        public string QRCode { get; set; }
        public string TicketID { get; set; }
        public string SupplyPointID { get; set; }
        public bool DontApplyTicket { get; set; } = true;

        public override IHTTPRequest Prepare()
        {
            JSONRequest vRequestInfo = new JSONRequest();

            vRequestInfo.ShowLoader = true;
            vRequestInfo.URL = ServiceURL.ScanVirtualBadge;

            JObject vJSONParams = new JObject();
            vJSONParams["badge"] = this.QRCode;
            vJSONParams["matricola"] = null;
            vJSONParams["dateHour"] = null;

            // An empty or null TicketID is sent as JSON null rather than parsed; a non-empty one
            // must be an integer string or int.Parse throws.
            if (!String.IsNullOrEmpty(this.TicketID))
            {
                vJSONParams["ticketId"] = int.Parse(this.TicketID);
            }
            else
            {
                vJSONParams["ticketId"] = null;
            }
            // SupplyPointID is required: int.Parse throws on null or non-numeric text.
            vJSONParams["supplyPointId"] = int.Parse(this.SupplyPointID);
            vJSONParams["dontApply"] = DontApplyTicket;

            vRequestInfo.Parameters = vJSONParams.ToString();

            return vRequestInfo;
        }

        public override CheckQRCodeResult DecodeResponse(string Response)
        {
            CheckQRCodeResult vResult = new CheckQRCodeResult();

            JObject dRisposta = JObject.Parse(Response);

            vResult.ReturnCode = (int)dRisposta["result"];
            vResult.ReturnDescription = (string)dRisposta["resultDescription"];

            // The profile object is read unconditionally, so the reply must contain it; a missing
            // one makes the reads below throw.
            JObject vProfile = (JObject)dRisposta["profile"];


            vResult.Profile.Name = (string)vProfile["name"];
            vResult.Profile.Surname = (string)vProfile["surname"];
            vResult.Profile.NumeroMatricola = (string)vProfile["numeroMatricola"];
            vResult.Profile.Division = (string)vProfile["division"];
            vResult.Profile.Department = (string)vProfile["department"];
            vResult.Profile.Balance = (double)vProfile["balance"];


            // tickets is optional here; when it is absent nothing is added to AvailableTickets.
            if (dRisposta["tickets"] != null)
            {
                foreach (JObject oTicket in (JArray)dRisposta["tickets"])
                {
                    vResult.AvailableTickets.Add(TicketItem.FromJSON(oTicket));
                }
            }

            return vResult;
        }
        public HTTPCheckQRCode(){ }
    }
}
