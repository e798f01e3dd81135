/*
 * Backs the order window, whose two tabs handle a personal page and a community. Each order button
 * turns the pasted link into a VKObject through GetVKObject. That method extracts the part after
 * vk.com/ and asks the social network's API, through IsValidUser or IsValidPublic, whether that
 * page or community exists. The order goes through GarvevelAPI.SetTask, with the quantity and the uid
 * given to the constructor, only when that check yields an object. The outcome is shown in a
 * dialog, after which the window closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.Controls;
using System.Xml.Linq;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace LikeMe
{
    /// <summary>
    /// Логика взаимодействия для GetFollowers.xaml
    /// </summary>
    public partial class GetFollowers : MetroWindow
    {
        /// <summary>
        /// Static, so it is shared by every GetFollowers window; each new window overwrites it with
        /// its own constructor argument.
        /// </summary>
        private static string uid;

        public GetFollowers(string uid)
        {
            InitializeComponent();
            GetFollowers.uid = uid;
        }

        private async void button_Click(object sender, RoutedEventArgs e)
        {
            // GetVKObject returns null both for a link it cannot parse and for one the API does
            // not recognise. In either case the window stays open so the link can be edited.
            VKObject obj = GetFollowers.GetVKObject("followers_profile", textBoxProfileUrl.Text);

            if (obj == null)
            {
                await DialogManager.ShowMessageAsync(this,
                            "Неправильная ссылка на страницу",
                            "Для получения правильной ссылки на страницу следуйте инструкциям в окне ввода ссылки.");

                return;
            }

            // Sends the raw link text along with the resolved object; the quantity control's value
            // is cast to int, dropping any fraction.
            bool ok = GarvevelAPI.SetTask("followers", "profile", textBoxProfileUrl.Text, (int)quantityForProfile.Value, obj, GetFollowers.uid);

            if(ok)
            {
                string msg = "Ваша заявка на получение подписчиков успешно обработана.\n" +
                    "Подписчики будут прирастать по мере того, как люди будут делать предложения в друзья. "
                    + "Узнать состояние вашего заказа или отменить его можно в разделе Активные заказы, под аватаркой.";


                await DialogManager.ShowMessageAsync(this, "Ваша заявка принята", msg);
                // Both outcomes close the window, but only after the awaited dialog has been
                // dismissed.
                this.Close();
            }
            else
            {
                await DialogManager.ShowMessageAsync(this,"Не удалось добавить задание","В процессе добавления задания возникла ошибка");

                this.Close();
            }



        }

        private async void buttonPublic_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as the profile tab, with "public" as the order kind and community wording
            // in the dialogs.
            VKObject obj = GetFollowers.GetVKObject("followers_public", textBoxPublicUrl.Text);

            if (obj == null)
            {
                await DialogManager.ShowMessageAsync(this,
                            "Неправильная ссылка на сообщество",
                            "Для получения правильной ссылки на сообщество следуйте инструкциям в окне ввода ссылки.");

                return;
            }

            bool ok = GarvevelAPI.SetTask("followers", "public", textBoxPublicUrl.Text, (int)quantityForPublic.Value, obj, GetFollowers.uid);

            if (ok)
            {
                string msg = "Ваша заявка на получение участников сообщества успешно обработана.\n" +
                    "Количество подписчиков будет прирастать по мере того, как люди будут вступать в сообщество. "
                    + "Узнать состояние вашего заказа или отменить его можно в разделе Активные заказы, под аватаркой.";


                await DialogManager.ShowMessageAsync(this, "Ваша заявка принята", msg);
                this.Close();
            }
            else
            {
                await DialogManager.ShowMessageAsync(this, "Не удалось добавить задание", "В процессе добавления задания возникла ошибка");

                this.Close();
            }
        }

        /// <summary>
        /// type selects profile or community handling. Any other type, or a link that lacks an http
        /// or https vk.com prefix, returns null. Only the first regex match is examined, since
        /// every branch inside the loop returns.
        /// </summary>
        public static VKObject GetVKObject(string type, string url)
        {
            if (type == "followers_profile")
            {
                if (url.Contains("https://vk.com/") || url.Contains("http://vk.com/"))
                {
                    // Captures the run of letters, digits, underscores and hyphens after vk.com/,
                    // so a link ending in /username?x=1 yields username; query strings and deeper
                    // path parts are dropped.
                    Regex regex = new Regex(@"(vk.com\/|https:\/\/vk.com\/|http:\/\/vk.com\/)(?<domen_or_id>[\w_-]*)", RegexOptions.Multiline | RegexOptions.Singleline);

                    if (regex.IsMatch(url))
                    {
                        foreach (Match match in regex.Matches(url))
                        {
                            string domen_or_id = match.Groups["domen_or_id"].Value;

                            // A segment such as id1 counts as a numeric id: "1" is checked, and
                            // the object carries no short name. Any other segment, such as
                            // username, is checked as a screen name and also passed as the fifth
                            // constructor argument.
                            Regex _regex = new Regex(@"^id(?<id>[0-9]*$)", RegexOptions.Multiline | RegexOptions.Singleline);
                            string result = "";
                            if (_regex.IsMatch(domen_or_id))
                            {
                                string id = _regex.Matches(domen_or_id)[0].Groups["id"].Value;
                                result = GetFollowers.IsValidUser(id);
                                if (result == null)
                                {
                                    return null;
                                }
                                return new VKObject(null, null, null, result, null);
                            }
                            result = GetFollowers.IsValidUser(domen_or_id);
                            if (result == null)
                            {
                                return null;
                            }

                            return new VKObject(null, null, null, result, domen_or_id);
                        }
                    }

                    return null;
                }
                else
                {
                    return null;
                }
            }
            else if (type == "followers_public")
            {
                if (url.Contains("https://vk.com/") || url.Contains("http://vk.com/"))
                {
                    Regex regex = new Regex(@"(vk.com\/|https:\/\/vk.com\/|http:\/\/vk.com\/)(?<domen_or_id>[\w_-]*)", RegexOptions.Multiline | RegexOptions.Singleline);

                    if (regex.IsMatch(url))
                    {
                        foreach (Match match in regex.Matches(url))
                        {
                            string domen_or_id = match.Groups["domen_or_id"].Value;

                            // Community segments of the form club1, public1 or event1 are reduced
                            // to their digits; any other segment is treated as a short name, as in
                            // the profile branch.
                            Regex _regex = new Regex(@"^(club|public|event)(?<id>[0-9]*$)", RegexOptions.Multiline | RegexOptions.Singleline);
                            string result = "";
                            if (_regex.IsMatch(domen_or_id))
                            {
                                string id = _regex.Matches(domen_or_id)[0].Groups["id"].Value;
                                result = GetFollowers.IsValidPublic(id);
                                if(result == null)
                                {
                                    return null;
                                }
                                return new VKObject(null, null, null, result, null);
                            }
                            result = GetFollowers.IsValidPublic(domen_or_id);
                            if (result == null)
                            {
                                return null;
                            }

                            return new VKObject(null, null, null, result, domen_or_id);
                        }
                    }

                    return null;
                }
                else
                {
                    return null;
                }
            }
            else
                return null;
        }
        /// <summary>
        /// Calls users.get with user_ids set to the given id or screen name. It returns the uid
        /// value of the first user element in the reply, or null when either element is absent,
        /// which is how unknown pages are rejected.
        /// </summary>
        public static string IsValidUser(string id)
        {
            NameValueCollection param = new NameValueCollection();
            param["user_ids"] = id;
            VKAPI api = new VKAPI("users.get", param);
            XDocument data = api.GetData();

            if (data.Root.Element("user") != null)
            {
                if (data.Root.Element("user").Element("uid") != null)
                    return data.Root.Element("user").Element("uid").Value;

            }
            return null;
        }
        /// <summary>
        /// Same check for communities, through groups.getById with group_id, returning the first
        /// group's gid or null.
        /// </summary>
        public static string IsValidPublic(string id)
        {
            NameValueCollection param = new NameValueCollection();
            param["group_id"] = id;
            VKAPI api = new VKAPI("groups.getById", param);
            XDocument data = api.GetData();

            if (data.Root.Element("group") != null)
            {
                if (data.Root.Element("group").Element("gid") != null)
                    return data.Root.Element("group").Element("gid").Value;

            }
            return null;
        }
    }
}
