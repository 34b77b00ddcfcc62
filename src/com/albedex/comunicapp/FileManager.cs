/*
 * Fetches a file from a URL into memory and hands its bytes, named after the URL's last path
 * segment, to the IAccessFile service from the main page's container. If the download or hand-off
 * throws, the URL is opened in the external browser instead.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace com.albedex.comunicapp
{
    public static class FileManager
    {
        public static async Task OpenBrowser(string url)
        {
            try
            {
                var fileData = DownloadFileFromUrl(url);
                // An empty body creates no file and opens no browser.
                if (fileData.Length != 0)
                {
                    var extension = Path.GetExtension(url);
                    var fileName = Path.GetFileName(url);
                    Application.Current.MainPage.Handler.MauiContext.Services.GetService<com.albedex.fendaria.Services.IAccessFile>().CreateFile(fileName, fileData);
                }

            }
            catch (Exception e)
            {
                await _OpenBrowser(new Uri(url));
            }

        }

        static byte[] DownloadFileFromUrl(string url)
        {
            // Runs synchronously, blocking the caller until the whole response is read.
            WebRequest myHttpWebRequest = WebRequest.Create(url);
            using WebResponse myHttpWebResponse = myHttpWebRequest.GetResponse();
            using Stream responseStream = myHttpWebResponse.GetResponseStream();

            return com.albedex.fendaria.Utils.ReadFully(responseStream, myHttpWebResponse.ContentLength);
        }

        static async Task _OpenBrowser(Uri uri)
        {
            try
            {

                // Failures to launch the browser are ignored here.
                await Browser.OpenAsync(uri, BrowserLaunchMode.External);

            }
            catch (Exception)
            {
            }
        }

    }
}
