/*
 * Base for every request type here: a subclass builds the request in Prepare and turns the body
 * into a T in DecodeResponse, while Execute sends it through the shared RestService and reports
 * back through events. Execute raises the loader-open event when ShowLoader is set, awaits the
 * call and closes the loader. On success it stores the DecodeResponse output in Result and raises
 * OnComplete; otherwise it records the server's resultDescription in ErrorDescription and raises
 * OnError.
 */
using System;
using Newtonsoft.Json.Linq;
using com.albedex.fendaria.Core;

namespace com.albedex.fendaria.HTTP
{
    public abstract class HTTPBase<T>
    {

        public event EventHandler OnError;
        public event EventHandler OnComplete;

        public T Result;
        RestService pRestService;
        private string pErrorDescription;

        public abstract IHTTPRequest Prepare();

        public abstract T DecodeResponse(string Response);

        public void SetError(string errorDescription)
        {
            this.pErrorDescription = errorDescription;
        }

        public string ErrorDescription
        {
            get { return pErrorDescription; }
        }

        internal HTTPBase()
        {
            pRestService = RestService.GetInstance();
        }

        /// <summary>
        /// async void: callers cannot await it and must wait for OnComplete or OnError. Exceptions
        /// from the request, from DecodeResponse or from an OnComplete handler all land in the
        /// catch and become OnError.
        /// </summary>
        public async void Execute()
        {
            IHTTPRequest httpRequest = Prepare();

            if (httpRequest.ShowLoader)
            {
                APPWorkSpace.EventsGetIntance().RaiseHttpBaseExecuting();
            }

            RestServiceResponse vResponse = null;
            try
            {
                vResponse = await pRestService.ExecuteRequest(httpRequest);
                if (httpRequest.ShowLoader)
                {
                    APPWorkSpace.EventsGetIntance().RaiseHttpBaseExecuted();
                }

                if (vResponse.Success)
                {
                    Result = DecodeResponse(vResponse.ContentString);

                    if (OnComplete != null) OnComplete(this, EventArgs.Empty);
                }
                else
                {
                    if (!String.IsNullOrEmpty(vResponse.ContentString))
                    {
                        JObject errorJson = JObject.Parse(vResponse.ContentString);
                        SetError((string)errorJson["resultDescription"]);
                    }

                    if (OnError != null) OnError(this, EventArgs.Empty);
                }
            }
            catch (System.Exception)
            {
                //Richiamo l'evento di chiusura del loader
                APPWorkSpace.EventsGetIntance().RaiseHttpBaseExecuted();
                if (OnError != null) OnError(this, EventArgs.Empty);
            }
        }
    }
}
