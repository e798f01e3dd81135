using System;
using System.Net;
using System.Text;

namespace LikeMe
{
    class Net
    {
        /// <summary>
        /// Posts the form-encoded parameters to uri and returns the reply as UTF-8 text, or null
        /// when the request fails.
        /// </summary>
        public static string Resp_POST(string uri, string parameters)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    return client.UploadString(uri, parameters);
                }
            }
            catch (Exception ex)
            {
                L.LW(ex);
                return null;
            }
        }
    }
}
