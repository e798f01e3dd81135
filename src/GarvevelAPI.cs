/*
 * Wraps a task-exchange HTTP API whose base address comes from the apiUrl setting. API_Response
 * and API_Response_Post send a method name plus a raw parameter string, try up to five times, and
 * return either the reply body or a fixed Russian error text. Each other method calls one of them
 * and parses the reply with JObject.Parse, mapping known keys to a return value and otherwise
 * showing a MessageBox or logging through L.LW. A non-JSON reply, such as that fixed error text,
 * makes JObject.Parse throw, so it lands in the method's catch, which returns the same default as
 * the other failure paths. SetTask and ActivatePin also read MainWindow.session_id and the saved
 * sessionCollection, and GetSession writes MainWindow.version.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Windows;
using Newtonsoft.Json.Linq;

namespace LikeMe
{
    class GarvevelAPI
    {
        /// <summary>
        /// Sends a GET with the method and parameters in the query string and returns the raw body.
        /// Parameters are appended exactly as given, so callers must URL-encode any values that
        /// need it.
        /// </summary>
        public static string API_Response(string method, string parameters)
        {
            string sResponse = String.Empty;
            // Up to five attempts. Any exception, including the WebException that GetResponse
            // raises for an HTTP error status, is logged and the next attempt starts at once, with
            // no delay.
            for (int li = 0; li < 5; ++li)
            {
                try
                {
                    // Example: method "get_balance_likeme" with parameters "uid=5" becomes apiUrl
                    // + "?method=get_balance_likeme&uid=5".
                    string url = Properties.Settings.Default.apiUrl + "?method=" + method + "&" + parameters;
                    var http = (HttpWebRequest)WebRequest.Create(url);
                    Console.WriteLine(url);
                    var httpResponse = (HttpWebResponse)http.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream(), System.Text.Encoding.UTF8))
                    {
                        sResponse = streamReader.ReadToEnd();
                    }
                    httpResponse.Close();
                    // The first attempt that reads a body returns it, whatever its HTTP content.
                    return sResponse;
                }
                catch (Exception ex)
                {
                    L.LW("Исключение при попытке доступа к tasks.example:\n" + ex.ToString());
                    continue;
                }
            }
            // Reached only after all five attempts have thrown. This text is not JSON, so the
            // caller's JObject.Parse throws and its catch path runs.
            return "Что-то пошло не так. Сервер недоступен или ошибка запроса.";
        }

        /// <summary>
        /// Same retry loop and fallback text as API_Response, but "method=...&amp;parameters" is
        /// sent as a form-encoded POST body instead of in the URL.
        /// </summary>
        public static string API_Response_Post(string method, string parameters)
        {
            string sResponse = String.Empty;
            for (int li = 0; li < 5; ++li)
            {
                try
                {
                    // The body is UTF-8 encoded first so that ContentLength can be set to its byte
                    // count before the request stream is written.
                    byte[] post_data = System.Text.Encoding.UTF8.GetBytes("method=" + method + "&" + parameters);

                    var http = (HttpWebRequest)WebRequest.Create(Properties.Settings.Default.apiUrl);

                    http.Method = "POST";
                    http.ContentType = "application/x-www-form-urlencoded";
                    http.ContentLength = post_data.Length;

                    http.GetRequestStream().Write(post_data, 0, post_data.Length);

                    // Prints the request in GET form only for console tracing; the request
                    // actually sent is the POST body above.
                    Console.WriteLine(Properties.Settings.Default.apiUrl + "?" + System.Text.Encoding.UTF8.GetString(post_data));

                    var httpResponse = (HttpWebResponse)http.GetResponse();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream(), System.Text.Encoding.UTF8))
                    {
                        sResponse = streamReader.ReadToEnd();
                    }
                    httpResponse.Close();
                    return sResponse;
                }
                catch (Exception ex)
                {
                    L.LW("Исключение при попытке доступа к tasks.example:\n" + ex.ToString());
                    continue;
                }
            }
            return "Что-то пошло не так. Сервер недоступен или ошибка запроса.";
        }

        /// <summary>
        /// Returns the balance as a string. Every failure path returns "0", so a failed request
        /// looks the same as a real zero balance to the caller.
        /// </summary>
        public static string GetBalance(string uid)
        {
            string result = "0";
            string parameters = "uid=" + uid;
            try
            {
                string resp = GarvevelAPI.API_Response("get_balance_likeme", parameters);
                JObject joRes = JObject.Parse(resp);
                Console.WriteLine(joRes);
                // A "balance" key counts as success. Failing that, a "message" key is treated as a
                // bad or denied key; any other reply is only logged.
                if (joRes["balance"] != null)
                {
                    return joRes["balance"].ToString();//OK
                }
                else if (joRes["message"] != null)
                { 
                    MessageBox.Show("Не удаётся получить баланс, нет доступа, не действительный ключ."); return result;//BAD session (2)
                }
                else
                { L.LW("Не удаётся получить баланс, неизвестная ошибка:\n" + joRes.ToString()); return result;/*SOMETHING WRONG*/ }
            }
            catch (Exception ex)
            {
                L.LW(ex); return result;//LOCAL EXEPT
            }
        }

        /// <summary>
        /// Fetches tasks offered for execution. Only id, type, type2 and url are filled in; the
        /// other fields stay null. It never returns null, only an empty or partly filled
        /// collection.
        /// </summary>
        internal static ObservableCollection<UserTask> GetAllTask(string uid)
        {
            ObservableCollection<UserTask> result = new ObservableCollection<UserTask>();
            try
            {
                string resp = GarvevelAPI.API_Response("get_all_tasks_likeme", "uid="+uid);
                JObject joRes = JObject.Parse(resp);

                if (joRes["tasks"] != null)
                {
                    foreach (JToken task in joRes["tasks"])
                    {
                        // A task that lacks one of these keys throws a NullReferenceException. The
                        // catch then returns the tasks already added before it, so the list can be
                        // partial.
                        result.Add(new UserTask(task["id"].ToString() ,task["type"].ToString(), task["type2"].ToString(), task["url"].ToString(), null, null, null,null));
                    }
                    return result;//OK
                }
                else if (joRes["state"] != null)
                { 
                    // Only state "2" is reported to the user. Any other state returns the empty
                    // collection without a message.
                    if(joRes["state"].ToString() == "2")
                        MessageBox.Show("Не удаётся получить задания, нет доступа."); 
                    return result;//BAD session (2)
                }
                else
                { L.LW("Не удаётся получить задания, скорее всего заданий нет:\n" + joRes.ToString()); return result;/*SOMETHING WRONG*/ }
            }
            catch (Exception ex)
            {
                L.LW(ex);
                MessageBox.Show("Исключение при попытке получить задания."); 
                return result;//LOCAL EXEPT
            }
        }

        /// <summary>
        /// Returns an ApiResult built with true only when state is "ok". Every other reply, and any
        /// exception, yields false after a message box.
        /// </summary>
        internal static ApiResult CheckTask(string id, string uid)
        {
            string parameters = "id=" + id +"&uid="+uid;
            try
            {
                string resp = GarvevelAPI.API_Response("check_task_likeme", parameters);
                JObject joRes = JObject.Parse(resp);
                Console.WriteLine(joRes);
                if (joRes["state"] != null)
                {
                    if (joRes["state"].ToString() == "ok")
                    {
                        return new ApiResult(null, null, true);//OK
                    }
                    else if (joRes["state"].ToString() == "bad")
                    {
                        MessageBox.Show("Задание не актуально");
                        return new ApiResult(null, null, false);//BAD session (2)
                    }
                    else { MessageBox.Show("Не удаётся проверить задание, неожиданный ответ сервера."); return new ApiResult(null, null, false); }
                }
                else
                { MessageBox.Show("Не удаётся проверить задание, нет доступа или не действительный ключ."); return new ApiResult(null, null, false);/*SOMETHING WRONG*/ }
            }
            catch (Exception ex)
            {
                L.LW(ex);
                MessageBox.Show("Сбой клиента при попытке проверить задание."); return new ApiResult(null, null, false);//LOCAL EXEPT
            }
        }

        /// <summary>
        /// Reports a task by id. The reply is only parsed and printed, and failures are only
        /// logged, so the caller gets no result.
        /// </summary>
        internal static void TaskErrorReport(string id)
        {
            string parameters = "id=" + id;
            try
            {
                string resp = GarvevelAPI.API_Response("task_error_report", parameters);
                JObject joRes = JObject.Parse(resp);
                Console.WriteLine(joRes);
                
            }
            catch (Exception ex)
            {
                L.LW(ex);
            }
        }

        /// <summary>
        /// Records an action for a task together with the current MainWindow.session_id. The reply
        /// is only printed, and errors are logged.
        /// </summary>
        public static void ActionReport(string task_id, string uid)
        {
            string parameters = "task_id=" + task_id + "&uid="+uid+"&session_id="+MainWindow.session_id;
            try
            {
                string resp = GarvevelAPI.API_Response("action_report_likeme", parameters);
                JObject joRes = JObject.Parse(resp);
                Console.WriteLine(joRes);
               
            }
            catch (Exception ex)
            {
                L.LW(ex);
            }
        }

        /// <summary>
        /// Loads the execution records for one task. It returns an empty collection on access
        /// denial, on an unknown reply or on an exception.
        /// </summary>
        public static ObservableCollection<UserAction> GetActions(string task_id)
        {
            ObservableCollection < UserAction> result = new ObservableCollection<UserAction>();
            try
            {
                string resp = GarvevelAPI.API_Response("get_actions", "task_id="+task_id);
                JObject joRes = JObject.Parse(resp);

                if (joRes["actions"] != null)
                {
                    foreach (JToken act in joRes["actions"])
                    {
                        Console.WriteLine(act);
                        // Each action must carry id, timestamp, executor, state and uid, or the
                        // loop throws. The catch then returns the actions added so far.
                        result.Add(new UserAction(act["id"].ToString(), act["timestamp"].ToString(), act["executor"].ToString(), act["state"].ToString(), act["uid"].ToString()));
                    }
                    return result;//OK
                }
                else if (joRes["state"] != null)
                {
                    if (joRes["state"].ToString() == "2")
                        MessageBox.Show("Не удаётся получить детали выполнения задания, нет доступа.");
                    return result;//BAD session (2)
                }
                else
                { L.LW("Не удаётся получить детали выполнения задания, скорее всего никто ещё не выполнил нет:\n" + joRes.ToString()); return result;/*SOMETHING WRONG*/ }
            }
            catch (Exception ex)
            {
                L.LW(ex);
                MessageBox.Show("Исключение при попытке получить детали выполнения задания.");
                return result;//LOCAL EXEPT
            }
        }

        /// <summary>
        /// Builds the order parameters for "likes", "followers" or "repost" and posts them. It
        /// returns true only for the reply "ok".
        /// </summary>
        public static bool SetTask(string type, string type2, string url, int quantity, VKObject vkObj, string uid)
        {
            string sessionsString = "";
            // Joins the saved session ids with the current one. Example: saved "a" and "b" with
            // current "c" gives "a,b,c". With nothing saved it is just "c".
            foreach (string ss in Properties.Settings.Default.sessionCollection)
                sessionsString += ss + ",";
            sessionsString += MainWindow.session_id;

            string parameters = "";
            // For any other type, parameters stays empty, so only "&sessions=..." is sent.
            if (type == "likes")
            {
                string vk_id = vkObj.owner_id + "_" + vkObj.item_id;
                // Likes use owner_id + "_" + item_id as vk_id, for example owner "1" and item "42"
                // give "1_42", and send an empty domen. Only url is URL-encoded.
                parameters = "type=" + type + "&type2=" + type2 + "&url=" + HttpUtility.UrlEncode(url) + "&quantity=" + quantity + "&vk_id="
                    + vk_id + "&uid=" + uid + "&owner_id=" + vkObj.owner_id + "&item_id=" + vkObj.item_id + "&domen=";
            }
            else if (type == "followers")
            {
                // Followers send the user's id as vk_id and fill domen from user_domen.
                parameters = "type=" + type + "&type2=" + type2 + "&url=" + HttpUtility.UrlEncode(url) + "&quantity=" + quantity + "&vk_id="
                    + vkObj.user_id + "&uid=" + uid + "&owner_id=" + vkObj.owner_id + "&item_id=" + vkObj.item_id + "&domen=" + vkObj.user_domen;
            }
            else if (type == "repost")
            {
                string vk_id = vkObj.owner_id + "_" + vkObj.item_id;
                parameters = "type=" + type + "&type2=" + type2 + "&url=" + HttpUtility.UrlEncode(url) + "&quantity=" + quantity + "&vk_id="
                    + vk_id + "&uid=" + uid + "&owner_id=" + vkObj.owner_id + "&item_id=" + vkObj.item_id + "&domen=" + vkObj.user_domen;
            }
            parameters += "&sessions="+sessionsString;
            try
            {
                string resp = GarvevelAPI.API_Response_Post("set_task_likeme", parameters);
                JObject joRes = JObject.Parse(resp);
                // Each known "response" value returns after its message. A missing key or any
                // other value falls through to the generic error below.
                if (joRes["response"] != null)
                {
                    if (joRes["response"].ToString() == "ok")
                    { return true; }//OK
                    else if (joRes["response"].ToString() == "access_denied") { MessageBox.Show("Не удаётся отправить задание, подтвердите, что вы я вляетесь владельцем аккаунта Вконтакте с помощью успешного выполнения любого задания."); return false; }
                    else if (joRes["response"].ToString() == "bad balance") { MessageBox.Show("Заказ не может быть принят, т.к. нельзя, чтобы значение баланса было меньше -50."); return false; }
                    else if (joRes["response"].ToString() == "double task") { MessageBox.Show("Задание такого же типа с таким же идентификатором объекта Вконтакте сейчас активно, чтобы добавить ваше задание нужно дождаться выполнения прошлого задания."); return false; }
                }
                MessageBox.Show("Не удаётся отправить задание, неизвестная ошибка.");
                L.LW("Не удаётся отправить задание, неизвестная ошибка:\n" + joRes.ToString());
                return false;/*SOMETHING WRONG*/
            }
            catch (Exception ex)
            {
                L.LW(ex); MessageBox.Show("Не удаётся отправить задание, неизвестная ошибка.");
                return false;//LOCAL EXEPT
            }
        }

        /// <summary>
        /// Asks the server for a new session id with no parameters and stores the returned version
        /// in MainWindow.version. When session_id is present but version is absent, the ToString
        /// call throws and the method returns null.
        /// </summary>
        internal static string GetSession(MainWindow f)
        {
            string parameters = "";
            try
            {
                string resp = GarvevelAPI.API_Response("get_session", parameters);
                JObject joRes = JObject.Parse(resp);
                Console.WriteLine(joRes);
                if (joRes["session_id"] != null)
                { MainWindow.version = joRes["version"].ToString(); return joRes["session_id"].ToString(); }//OK
                else { MessageBox.Show("Не удаётся установить сессию."); L.LW("Не удаётся отправить задание, неизвестная ошибка:\n" + joRes.ToString()); return null;/*SOMETHING WRONG*/ }
            }
            catch (Exception ex)
            {
                L.LW(ex); MessageBox.Show("Исключение при попытке установить сессию.");
                return null;//LOCAL EXEPT
            }
        }

        /// <summary>
        /// Like GetAllTask, but it loads the user's own tasks and fills every field, so each task
        /// must also carry quant, state, timestamp and executed.
        /// </summary>
        public static ObservableCollection<UserTask> GetMyTasks(string uid)
        {
            ObservableCollection<UserTask> result = new ObservableCollection<UserTask>();
            try
            {
                string resp = GarvevelAPI.API_Response("get_my_tasks", "uid=" + uid);
                JObject joRes = JObject.Parse(resp);

                if (joRes["tasks"] != null)
                {
                    foreach (JToken task in joRes["tasks"])
                    {
                        // The arguments follow the constructor's order: quantity, state,
                        // timestamp, then executed.
                        result.Add(new UserTask(task["id"].ToString(), task["type"].ToString(), task["type2"].ToString(), task["url"].ToString(), task["quant"].ToString(), task["state"].ToString(), task["timestamp"].ToString(), task["executed"].ToString()));
                    }
                    return result;//OK
                }
                else if (joRes["state"] != null)
                {
                    if (joRes["state"].ToString() == "2")
                        MessageBox.Show("Не удаётся получить задания, нет доступа.");
                    return result;//BAD session (2)
                }
                else
                { L.LW("Не удаётся получить задания, скорее всего заданий нет:\n" + joRes.ToString()); return result;/*SOMETHING WRONG*/ }
            }
            catch (Exception ex)
            {
                L.LW(ex);
                MessageBox.Show("Исключение при попытке получить задания.");
                return result;//LOCAL EXEPT
            }
        }

        /// <summary>
        /// Activates a pin code for the user together with the joined session list built as in
        /// SetTask. Success is signalled by the reply "777", while "1" and "2" are known refusals.
        /// </summary>
        internal static bool ActivatePin(string pin, string uid)
        {
            string sessionsString = "";
            foreach (string ss in Properties.Settings.Default.sessionCollection)
                sessionsString += ss + ",";
            sessionsString += MainWindow.session_id;

            string parameters = "uid=" + uid + "&pin=" + pin + "&sessions=" + sessionsString;

            try
            {
                string resp = GarvevelAPI.API_Response_Post("activate_pin_likeme", parameters);
                JObject joRes = JObject.Parse(resp);
                Console.WriteLine(joRes);
                if (joRes["response"] != null)
                {
                    if (joRes["response"].ToString() == "777")
                    { return true; }//OK
                    else if (joRes["response"].ToString() == "access_denied") { MessageBox.Show("Не удаётся активировать пин-код, подтвердите, что вы я вляетесь владельцем аккаунта Вконтакте с помощью успешного выполнения любого задания. Баланс привязывается к аккаунту Вконтакте."); return false; }
                    else if (joRes["response"].ToString() == "1") { MessageBox.Show("Пин уже кто-то активировал."); return false; }
                    else if (joRes["response"].ToString() == "2") { MessageBox.Show("Вышел срок действия пин-кода."); return false; }
                }
                MessageBox.Show("Не удаётся активировать пин-код, неизвестная ошибка.");
                L.LW("Не удаётся активировать пин-код, неизвестная ошибка:\n" + joRes.ToString());
                return false;/*SOMETHING WRONG*/
            }
            catch (Exception ex)
            {
                L.LW(ex); MessageBox.Show("Не удаётся активировать пин-код, неизвестная ошибка.");
                return false;//LOCAL EXEPT
            }
        }
    }
}
