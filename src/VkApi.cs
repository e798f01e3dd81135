/*
 * Calls a VK API method by posting URL-encoded parameters to vkApiUrl + method + ".xml" through
 * Net.Resp_POST and parsing the reply as XML. Callers set method and qs, through the constructor
 * or the properties, and then call GetData, which runs the synchronous path and logs the response.
 * ExecuteCommand never throws on an empty or malformed reply; it returns a document with an error
 * element whose error_code is 701 or 700. The uid, f and v properties are not read by the methods
 * here.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace LikeMe
{
    class VKAPI
    {
        public string method { get; set; }
        public NameValueCollection qs { get; set; }
        public string uid { get; set; }
        
        public MainWindow f { get; set; }
        public string v { get; set; }

        public VKAPI() { }
        public VKAPI(string method, NameValueCollection qs)
        {
            this.method = method;
            this.qs = qs;
        }
        private XDocument ExecuteCommand(NameValueCollection qs)
        {
            XDocument doc_ = new XDocument();
            // Example: method "users.get" gives vkApiUrl + "users.get.xml".
            string uri = string.Format("{0}{1}.xml", Properties.Settings.Default.vkApiUrl, method); //api.vk.com/method/METHOD_NAME?PARAMETERS&access_token=ACCESS_TOKEN
            // Joins every key with its URL-encoded value, such as "a=1&b=x%20y". An empty
            // collection gives an empty string.
            string parameters = string.Join("&", qs.AllKeys.Select(item => item + "=" + HttpUtility.UrlEncode(qs[item])));
            L.LW(uri);
            string resp = Net.Resp_POST(uri, parameters);
            try
            {
                // A null reply becomes a synthetic error element, so callers can handle it the
                // same way as a VK error.
                if (resp == null)
                {
                    doc_.Add(new XElement("error", new XElement("error_code", "701"), new XElement("error_msg", "ВК не ответил, проверьте интернет соединение.")));
                }
                else
                    doc_ = XDocument.Parse(resp);
            }
            catch (XmlException ex)
            {
                L.LW(ex);
                // An unparsable reply is logged and becomes error code 700 instead of an
                // exception.
                doc_.Add(new XElement("error", new XElement("error_code", "700"), new XElement("error_msg", "Не удалось спарсить ответ сервера.")));
            }
            return doc_;
        }
        private async Task<XDocument> ExecuteCommandAsync(NameValueCollection qs)
        {
            XDocument doc_ = new XDocument();
            string uri = string.Format("{0}{1}.xml", Properties.Settings.Default.vkApiUrl, method); //api.vk.com/method/METHOD_NAME?PARAMETERS&access_token=ACCESS_TOKEN
            string parameters = string.Join("&", qs.AllKeys.Select(item => item + "=" + HttpUtility.UrlEncode(qs[item])));
            L.LW(uri);
            // Runs the same request on a worker thread, then parses the reply with no null or XML
            // error handling.
            string resp = await Task.Run(()=>Net.Resp_POST(uri, parameters));
            doc_ = XDocument.Parse(resp);
            return doc_;
        }
        /// <summary>
        /// Uses the qs stored on the instance, so it must be set before this call.
        /// </summary>
        public XDocument GetData()
        {
            XDocument result = ExecuteCommand(this.qs);
            Logging(result);
            return result;
        }
        public void Logging(XDocument doc)
        {
            L.LW("Ответ сервера Вконтакте:\r\n" + doc + "\r\n");
        }
    }
}
