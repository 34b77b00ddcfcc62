/*
 * Fetches a merchant profile with a POST that carries no parameters and maps the reply's flat JSON
 * fields onto a MerchantItem. A result of 0 means success, and any other value yields null.
 */
using System.Net.Http;
using Newtonsoft.Json.Linq;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;

namespace com.albedex.fendaria.HTTP
{
	public class HTTPGetProfileEsercente : HTTPBase<MerchantItem>
    {
        public override IHTTPRequest Prepare()
        {
            // Because this is a URLRequest with Method.Post, RestService sends it through its
            // form-encoded POST path.
            return new URLRequest()
            {
                ShowLoader = true,
                Method = Method.Post,
                URL = ServiceURL.GetProfileEsercente
            };
        }

        public override MerchantItem DecodeResponse(string Response)
        {
            JObject res = JObject.Parse(Response);

            // The int cast throws if the result key is missing or is not numeric.
            int ok = (int)res["result"];
            if (ok == 0)
            {
                // Each string cast gives null for a missing key instead of throwing. The int cast
                // on id throws if that key is absent.
                return new MerchantItem
                {
                    ID = (int)res["id"],
                    EMail = (string)res["email"],
                    Nominativo = (string)res["nominativo"],
                    RagSociale = (string)res["ragioneSociale"],
                    PartitaIVA = (string)res["partitaIva"],
                    CodiceFiscale = (string)res["codiceFiscale"],
                    SedeLegaleIndirizzo = (string)res["indirizzoSedeLegale"],
                    SedeLegaleCitta = (string)res["cittaSedeLegale"],
                    SedeLegaleProv = (string)res["provinciaSedeLegale"],
                    SedeLegaleCAP = (string)res["capSedeLegale"],
                    FatturazioneIndirizzo = (string)res["indirizzoFatturazione"],
                    FatturazioneCitta = (string)res["cittaFatturazione"],
                    FatturazioneProv = (string)res["provinciaFatturazione"],
                    FatturazioneCAP = (string)res["capFatturazione"]
                };
            }
            else
                return null;

        }
    }
}
