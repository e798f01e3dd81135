/*
 * Stand-in for the two servers LikeMe talks to and that cannot be reached here: the task service
 * (api.php, JSON replies) and the VK API (users.get and groups.getById, XML replies). Its state is
 * kept in memory, seeded from data.json beside it, and every answer is computed from that state.
 * Start: Server.exe [port] (mono Server.exe on Linux), 8080 by default; it listens on
 * http://localhost:PORT/ until it is stopped.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
    public class StubServer
    {
        const string Version = "1.0";

        readonly HttpListener listener = new HttpListener();
        readonly JArray users, groups, tasks, pins;
        readonly Dictionary<string, int> balances = new Dictionary<string, int>();
        // Every session given out, with the uid it is tied to once a task is reported in it.
        readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        // "task id:uid" of every task a user was paid for.
        readonly HashSet<string> done = new HashSet<string>();
        readonly HashSet<string> usedPins = new HashSet<string>();
        readonly List<JObject> actions = new List<JObject>();
        readonly List<string> errorReports = new List<string>();
        int lastTaskId;

        public StubServer(int port)
        {
            JObject seed = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")));
            users = (JArray)seed["users"];
            groups = (JArray)seed["groups"];
            tasks = (JArray)seed["tasks"];
            pins = (JArray)seed["pins"];
            lastTaskId = tasks.Max(t => (int)t["id"]);
            listener.Prefixes.Add("http://localhost:" + port + "/");
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            new StubServer(port).Start();
            Console.WriteLine("Listening on http://localhost:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Answers the requests one by one on a background thread.
        /// </summary>
        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    Handle(context);
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Handle(HttpListenerContext context)
        {
            NameValueCollection p = HttpUtility.ParseQueryString(context.Request.Url.Query);
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                p.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));

            string body;
            switch (context.Request.Url.AbsolutePath)
            {
                case "/api.php":
                    body = Api(p).ToString();
                    break;
                case "/method/users.get.xml":
                    body = VkObject(users, "user", "uid", p["user_ids"], 113).ToString();
                    break;
                case "/method/groups.getById.xml":
                    body = VkObject(groups, "group", "gid", p["group_id"], 100).ToString();
                    break;
                default:
                    context.Response.StatusCode = 404;
                    body = "";
                    break;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentEncoding = Encoding.UTF8;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// The user or community whose id or screen name is given, as the VK API's XML answers it.
        /// </summary>
        static XElement VkObject(JArray list, string element, string key, string id, int errorCode)
        {
            JObject found = list.Cast<JObject>().FirstOrDefault(o => (string)o[key] == id || (string)o["screen_name"] == id);
            if (found == null)
                return new XElement("error", new XElement("error_code", errorCode), new XElement("error_msg", "Invalid id: " + id));
            // Every stored property is returned and any fields parameter is ignored, unlike VK,
            // whose answer holds only its default fields plus those named in fields.
            return new XElement("response", new XElement(element, found.Properties().Select(pr => new XElement(pr.Name, (string)pr.Value))));
        }

        JObject Api(NameValueCollection p)
        {
            string uid = p["uid"];
            JObject task;
            switch (p["method"])
            {
                case "get_session":
                    string session_id = Guid.NewGuid().ToString("N");
                    sessions[session_id] = null;
                    return new JObject { ["session_id"] = session_id, ["version"] = Version };
                case "get_balance_likeme":
                    return new JObject { ["balance"] = Balance(uid) };
                case "get_all_tasks_likeme":
                    return new JObject { ["tasks"] = new JArray(tasks.Cast<JObject>().Where(t => IsOpen(t, uid)).Select(t => Fields(t, "id", "type", "type2", "url"))) };
                case "check_task_likeme":
                    task = FindTask(p["id"]);
                    if (task == null || !IsOpen(task, uid))
                        return new JObject { ["state"] = "bad" };
                    done.Add(p["id"] + ":" + uid);
                    task["executed"] = (int)task["executed"] + 1;
                    if ((int)task["executed"] >= (int)task["quant"])
                        task["state"] = "1";
                    balances[uid] = Balance(uid) + 1;
                    return new JObject { ["state"] = "ok" };
                case "action_report_likeme":
                    JObject user = users.Cast<JObject>().FirstOrDefault(u => (string)u["uid"] == uid);
                    actions.Add(new JObject
                    {
                        ["id"] = actions.Count + 1,
                        ["task_id"] = p["task_id"],
                        ["timestamp"] = Now(),
                        ["executor"] = user == null ? uid : user["first_name"] + " " + user["last_name"],
                        ["state"] = "1",
                        ["uid"] = uid
                    });
                    if (p["session_id"] != null && sessions.ContainsKey(p["session_id"]))
                        sessions[p["session_id"]] = uid;
                    return new JObject { ["state"] = "ok" };
                case "task_error_report":
                    errorReports.Add(p["id"]);
                    return new JObject { ["state"] = "ok" };
                case "get_actions":
                    return new JObject { ["actions"] = new JArray(actions.Where(a => (string)a["task_id"] == p["task_id"]).Select(a => Fields(a, "id", "timestamp", "executor", "state", "uid"))) };
                case "get_my_tasks":
                    return new JObject { ["tasks"] = new JArray(tasks.Cast<JObject>().Where(t => (string)t["owner"] == uid).Select(t => Fields(t, "id", "type", "type2", "url", "quant", "state", "timestamp", "executed"))) };
                case "set_task_likeme":
                    if (!IsTied(p["sessions"], uid))
                        return Response("access_denied");
                    int quantity = int.Parse(p["quantity"]);
                    if (Balance(uid) - quantity < -50)
                        return Response("bad balance");
                    if (tasks.Any(t => (string)t["state"] == "0" && (string)t["type"] == p["type"] && (string)t["vk_id"] == p["vk_id"]))
                        return Response("double task");
                    tasks.Add(new JObject
                    {
                        ["id"] = ++lastTaskId, ["owner"] = uid, ["type"] = p["type"], ["type2"] = p["type2"], ["url"] = p["url"],
                        ["vk_id"] = p["vk_id"], ["quant"] = quantity, ["executed"] = 0, ["state"] = "0", ["timestamp"] = Now()
                    });
                    balances[uid] = Balance(uid) - quantity;
                    return Response("ok");
                case "activate_pin_likeme":
                    if (!IsTied(p["sessions"], uid))
                        return Response("access_denied");
                    JObject pin = pins.Cast<JObject>().FirstOrDefault(x => (string)x["pin"] == p["pin"]);
                    if (pin == null)
                        return Response("0");
                    if (usedPins.Contains(p["pin"]))
                        return Response("1");
                    if (DateTime.Parse((string)pin["expires"]) < DateTime.Now)
                        return Response("2");
                    usedPins.Add(p["pin"]);
                    balances[uid] = Balance(uid) + (int)pin["amount"];
                    return Response("777");
                default:
                    return new JObject { ["message"] = "unknown method" };
            }
        }

        int Balance(string uid)
        {
            int balance;
            balances.TryGetValue(uid ?? "", out balance);
            return balance;
        }

        JObject FindTask(string id)
        {
            return tasks.Cast<JObject>().FirstOrDefault(t => (string)t["id"] == id);
        }

        /// <summary>
        /// Whether uid may perform the task: it is running, not uid's own, and uid was not paid for it yet.
        /// </summary>
        bool IsOpen(JObject task, string uid)
        {
            return (string)task["state"] == "0" && (string)task["owner"] != uid && !done.Contains(task["id"] + ":" + uid);
        }

        /// <summary>
        /// Whether one of the comma-separated sessions is tied to uid.
        /// </summary>
        bool IsTied(string sessionList, string uid)
        {
            string tied;
            return (sessionList ?? "").Split(',').Any(s => sessions.TryGetValue(s, out tied) && tied != null && tied == uid);
        }

        static JObject Fields(JObject o, params string[] names)
        {
            return new JObject(names.Select(n => new JProperty(n, o[n])));
        }

        static JObject Response(string response)
        {
            return new JObject { ["response"] = response };
        }

        static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
