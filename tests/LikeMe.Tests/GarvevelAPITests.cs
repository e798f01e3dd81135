using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Web;
using Newtonsoft.Json.Linq;
using Server;
using Xunit;

namespace LikeMe.Tests
{
    /// <summary>
    /// The task service's transport, against the stand-in server started on a free loopback port.
    /// </summary>
    public class GarvevelAPITests : IDisposable
    {
        readonly StubServer server;

        public GarvevelAPITests()
        {
            int port = FreePort();
            server = new StubServer(port);
            server.Start();
            // The setting is changed in memory only; nothing here saves it.
            Properties.Settings.Default["apiUrl"] = "http://localhost:" + port + "/api.php";
        }

        public void Dispose()
        {
            server.Stop();
        }

        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void GetSendsMethodAndParameters()
        {
            JObject answer = JObject.Parse(GarvevelAPI.API_Response("get_all_tasks_likeme", "uid=101"));

            // 101 owns the seed tasks 1 and 3, so only task 2 is left for it.
            Assert.Equal(new[] { "2" }, answer["tasks"].Select(t => (string)t["id"]));
        }

        [Fact]
        public void PostCarriesAnOrderInATiedSession()
        {
            string session = (string)JObject.Parse(GarvevelAPI.API_Response("get_session", ""))["session_id"];
            // Reporting a task in this session ties the session to uid 103, which set_task_likeme
            // then requires among the sessions it is sent.
            GarvevelAPI.API_Response("action_report_likeme", "task_id=2&uid=103&session_id=" + session);

            // The unknown session "old" is passed over, and the tied one after the comma is enough
            // for access.
            string answer = GarvevelAPI.API_Response_Post("set_task_likeme", "type=likes&type2=photo&url=" + HttpUtility.UrlEncode("https://vk.com/photo103_7")
                + "&quantity=5&vk_id=103_7&uid=103&owner_id=103&item_id=7&domen=&sessions=old," + session);

            Assert.Equal("ok", (string)JObject.Parse(answer)["response"]);
            JToken order = JObject.Parse(GarvevelAPI.API_Response("get_my_tasks", "uid=103"))["tasks"].Single();
            Assert.Equal("https://vk.com/photo103_7", (string)order["url"]);
            // quant is stored as a number and read back as a string, so 5 compares equal to "5".
            Assert.Equal("5", (string)order["quant"]);
        }

        [Fact]
        public void UnreachableServiceGivesErrorText()
        {
            // Nothing listens on a port that was just freed, so the request fails and API_Response
            // gives this error text.
            Properties.Settings.Default["apiUrl"] = "http://localhost:" + FreePort() + "/api.php";

            Assert.Equal("Что-то пошло не так. Сервер недоступен или ошибка запроса.", GarvevelAPI.API_Response("get_balance_likeme", "uid=101"));
        }
    }
}
