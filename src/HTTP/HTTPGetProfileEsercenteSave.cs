/*
 * Posts the edited merchant profile as a JSON body to the edit endpoint and reports success when
 * the reply's result is 0. Each property is copied as-is into the payload, so any property left
 * unset goes out as a JSON null.
 */
using System.Net.Http;
using Newtonsoft.Json.Linq;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;

namespace com.albedex.fendaria.HTTP
{
    public class HTTPGetProfileEsercenteSave : HTTPBase<bool> 
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public string Nominativo { get; set; }
        public string RagioneSociale { get; set; }
        public string PartitaIva { get; set; }
        public string CodiceFiscale { get; set; }

        public string IndirizzoSedeLegale { get; set; }
        public string CapSedeLegale { get; set; }
        public string CittaSedeLegale { get; set; }
        public string ProvinciaSedeLegale { get; set; }

        public string IndirizzoFatturazione { get; set; }
        public string CapFatturazione { get; set; }
        public string CittaFatturazione { get; set; }
        public string ProvinciaFatturazione { get; set; }

        public override IHTTPRequest Prepare()
        {
            JSONRequest rv = new JSONRequest()
            {
                ShowLoader = true,
                Method = Method.Post,
                URL = ServiceURL.EditProfileEsercente
            };

            // Keys use PascalCase names, unlike the lowercase keys read back by
            // HTTPGetProfileEsercente.
            JObject payload = new JObject();
            payload["Id"] = Id;
            payload["Email"] = Email;
            payload["Nominativo"] = Nominativo;
            payload["PartitaIva"] = PartitaIva;
            payload["CodiceFiscale"] = CodiceFiscale;
            payload["RagioneSociale"] = RagioneSociale;
            payload["IndirizzoSedeLegale"] = IndirizzoSedeLegale;
            payload["CittaSedeLegale"] = CittaSedeLegale;
            payload["ProvinciaSedeLegale"] = ProvinciaSedeLegale;
            payload["CapSedeLegale"] = CapSedeLegale;
            payload["IndirizzoFatturazione"] = IndirizzoFatturazione;
            payload["CittaFatturazione"] = CittaFatturazione;
            payload["ProvinciaFatturazione"] = ProvinciaFatturazione;
            payload["CapFatturazione"] = CapFatturazione;

            // Parameters holds the serialized JSON text. A non-empty value makes RestService send
            // the request as a POST with an application/json body.
            rv.Parameters = payload.ToString();

            return rv;
        }

        public override bool DecodeResponse(string Response)
        {
            JObject res = JObject.Parse(Response);

            // Throws if result is missing. Any non-zero value, for example 1 or -1, yields false.
            int ok = (int)res["result"];
            if (ok == 0)
                return true;
            else
                return false;
        }
    }
}
