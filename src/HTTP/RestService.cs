/*
 * Wraps one shared HttpClient that every request goes through, so headers such as the bearer token
 * set at login apply to all later calls. ExecuteRequest chooses the transport from the request
 * type. A URLRequest goes to a form POST or a formatted GET according to its Method. A JSONRequest
 * goes to GET when it has no body and to a JSON POST otherwise. Each path returns a
 * RestServiceResponse holding a success flag and, where it is read, the body text.
 */
using Microsoft.Maui.Controls;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace com.albedex.fendaria.HTTP
{
    public class RestService
    {
        private static RestService pInstance;

        private HttpClient _client;

       

        /// <summary>
        /// Private, so instances can come only from GetInstance.
        /// </summary>
        private RestService()
        {
            _client = new HttpClient();
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same instance afterwards.
        /// </summary>
        public static RestService GetInstance()
        {
            if (pInstance == null)
                pInstance = new RestService();

            return pInstance;
        }

        /// <summary>
        /// Replaces any earlier Authorization header on the shared client.
        /// </summary>
        public void SetBearerToken(string token)
        {
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        public async Task<RestServiceResponse> ExecuteRequest(IHTTPRequest httpRequest)
        {
            if (httpRequest is URLRequest)
            {
                URLRequest req = (URLRequest)httpRequest;

                // For a URLRequest, Method chooses the verb, and its Parameters are a dictionary.
                if (httpRequest.Method == Method.Post)
                    return await PostAsync(req.URL, req.Parameters);
                else
                {
                    string theURL = req.URL;
                    // GET URLs are lowercased except in the DayLunch login mode, where the URL
                    // keeps its original case.
                    if (Core.APPWorkSpace.Login != App.DayLunch)
                    {
                        theURL = req.URL.ToLower();
                    }
                    return await GetAsync(theURL, req.Parameters);
                }
            }
            else if (httpRequest is JSONRequest)
            {
                JSONRequest req = (JSONRequest)httpRequest;

                // For a JSONRequest only the body decides the verb, and Method is ignored, so a
                // JSON request with parameters is always posted.
                if (string.IsNullOrEmpty(req.Parameters))
                    return await GetAsync(req.URL);
                else
                    return await PostAsync(req.URL, req.Parameters);
            }
            else
                return null;
        }

        private async Task<RestServiceResponse> GetAsync(string URL, System.Collections.Generic.Dictionary<string,string> Parameters)
        {
            RestServiceResponse response = new RestServiceResponse();

            // The dictionary values fill the {0}, {1} placeholders in order. For example,
            // a/{0}/{1} with the values x and y gives a/x/y. A URL with other literal braces makes
            // Format throw.
            Uri geturi = new Uri(string.Format(URL, Parameters.Values.ToArray()));

            HttpResponseMessage responseMessage = await _client.GetAsync(geturi);

            // On failure ContentString stays null, unlike the POST paths, which always read the
            // body.
            if (responseMessage.IsSuccessStatusCode)
            {
                response.Success = true;

                response.ContentString = await responseMessage.Content.ReadAsStringAsync();
            }
            else
            {
                response.Success = false;
            }

            return response;
        }

        private async Task<RestServiceResponse> GetAsync(string URL)
        {
            RestServiceResponse response = new RestServiceResponse();

            Uri geturi = new Uri(URL);

            HttpResponseMessage responseMessage = await _client.GetAsync(geturi);

            if (responseMessage.IsSuccessStatusCode)
            {
                response.Success = true;

                response.ContentString = await responseMessage.Content.ReadAsStringAsync();
            }
            else
            {
                response.Success = false;
            }

            return response;
        }

        private async Task<RestServiceResponse> PostAsync(string URL, System.Collections.Generic.Dictionary<string,string> parameters)
        {
            RestServiceResponse response = new RestServiceResponse();

            // Formatting with an empty string removes a {0} placeholder if the URL has one.
            Uri posturi = new Uri(string.Format(URL, String.Empty));

            // Parameters are sent as application/x-www-form-urlencoded key-value pairs.
            var items = new FormUrlEncodedContent(parameters);

            HttpResponseMessage responseMessage = await _client.PostAsync(posturi, items);

            if (responseMessage.IsSuccessStatusCode)
            {
                response.Success = true;
            }
            else
            {
                response.Success = false;
            }

            // The body is read even on an error status, so decoders can see the server's error
            // reply.
            response.ContentString = await responseMessage.Content.ReadAsStringAsync();

            return response;
        }

        private async Task<RestServiceResponse> PostAsync(string URL, string parameters)
        {
            RestServiceResponse response = new RestServiceResponse();

            Uri posturi = new Uri(string.Format(URL, String.Empty));

            // The body is sent as UTF-8 with the application/json content type.
            StringContent content = new StringContent(parameters, Encoding.UTF8, "application/json");

            HttpResponseMessage responseMessage = await _client.PostAsync(posturi, content);

            if (responseMessage.IsSuccessStatusCode)
            {
                response.Success = true;
            }
            else
            {
                response.Success = false;
            }

            response.ContentString = await responseMessage.Content.ReadAsStringAsync();

            return response;
        }

    }

    /// <summary>
    /// Success mirrors the HTTP status code, and ContentString holds the body text when it was
    /// read.
    /// </summary>
    public class RestServiceResponse
    {
        public bool Success { get; set; }

        public string ContentString { get; set; }
    }
}
