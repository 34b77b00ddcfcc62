/*
 * Fetches the Links array and turns each entry into a Link with its description, URL and ResetPsw
 * flag.
 */
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace com.albedex.fendaria.HTTP
{
    public class HTTPGetLink : HTTPBase<Boolean>
    {
        /// <summary>
        /// This field hides the base bool Result. DecodeResponse fills it with the links, while
        /// Execute stores the returned true in the base field, so read it through an HTTPGetLink
        /// reference.
        /// </summary>
        public List<Link> Result;

        public override IHTTPRequest Prepare()
        {
            URLRequest vRequestInfo = new URLRequest();
            vRequestInfo.ShowLoader = true;
            vRequestInfo.URL = ServiceURL.GetLink;

            return vRequestInfo;
        }

        public override bool DecodeResponse(string Response)
        {
            JObject vData = JObject.Parse(Response);
            JArray vLinks = (JArray)vData["Links"];
            var linkList = new List<Link>();

            foreach(JObject vLink in vLinks)
            {
                Link link = new Link();
                link.Descrizione = vLink["Descrizione"].ToString();
                link.Url = vLink["Url"].ToString();
                // ResetPsw must be a boolean in every entry.
                link.ResetPassword = (bool)vLink["ResetPsw"];

                linkList.Add(link);
            }

            Result = linkList;

            return true;
        }
    }
}
