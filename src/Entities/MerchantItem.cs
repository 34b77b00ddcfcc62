/*
 * Carries the merchant's profile as flat properties. The identity and tax codes come first,
 * followed by the legal seat and the billing address, each a set of street, city, province and
 * postal code.
 */
namespace com.albedex.fendaria.Entities
{
    /// <summary>The profile of an EASY_LUNCH merchant ("Esercente"): company data, legal seat, billing address.</summary>
    public class MerchantItem
    {
        public int ID { get; set; }
        public string EMail { get; set; }
        public string Nominativo { get; set; }
        public string RagSociale { get; set; }
        public string PartitaIVA { get; set; }
        public string CodiceFiscale { get; set; }

        public string SedeLegaleIndirizzo { get; set; }
        public string SedeLegaleCitta { get; set; }
        public string SedeLegaleProv { get; set; }
        public string SedeLegaleCAP { get; set; }

        /// <summary>
        /// The same four fields as the legal seat, kept separately from it.
        /// </summary>
        public string FatturazioneIndirizzo { get; set; }
        public string FatturazioneCitta { get; set; }
        public string FatturazioneProv { get; set; }
        public string FatturazioneCAP { get; set; }
    }
}
