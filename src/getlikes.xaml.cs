/*
 * Lets the user order likes for a photo, wall post or video, with one tab of link box, quantity
 * box and button for each kind. A button handler calls GetVKObject with its kind, which reads that
 * tab's link box and pulls an owner id and an item id out of the link. A null result shows a
 * bad-link dialog and leaves the window open so the link can be corrected. Otherwise the handler
 * passes the kind, the raw link, the quantity, the parsed object and the stored uid to
 * GarvevelAPI.SetTask. Whatever it returns, the window shows a dialog and then closes.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using System.Text.RegularExpressions;

namespace LikeMe
{
    /// <summary>
    /// Логика взаимодействия для getlikes.xaml
    /// </summary>
    public partial class GetLikes : MetroWindow
    {
        /// <summary>
        /// Set once by the constructor and passed unchanged with every order this window sends.
        /// </summary>
        private String uid;
        public GetLikes(String uid)
        {
            InitializeComponent();
            this.uid = uid;
        }
		
		/// <summary>
		/// Returns null when the kind is not "photo", "post" or "video", when the link lacks a
		/// vk.com address, or when no pattern match is found. The three branches differ only in
		/// which text box they read and which word they look for: "photo", "wall" or "video".
		/// </summary>
		private VKObject GetVKObject(String type)
        {
            if (type == "photo")
            {
                string url = textBoxUrl.Text;
                // This is a substring test, not a prefix test, so the address may appear anywhere
                // in the pasted text.
                if (url.Contains("https://vk.com/") || url.Contains("http://vk.com/"))
                {
                    Regex photo = new Regex("photo(?<owner_id>-?[0-9]*)_(?<item_id>[0-9]*)", RegexOptions.Multiline | RegexOptions.Singleline);
                    if (photo.IsMatch(url))
                    {
                        // The loop body returns on its first pass, so only the first match in the
                        // link is used.
                        foreach (Match item in photo.Matches(url))
                        {
                            string owner_id = item.Groups["owner_id"].Value;
                            string item_id = item.Groups["item_id"].Value;
                            // Only the parsed ids are filled in here, and both are kept as
                            // strings. The other three arguments are null.
                            return new VKObject(null, owner_id, item_id, null, null);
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
                if (type == "post")
                {
                    string url = textBoxPostUrl.Text;
                    if (url.Contains("https://vk.com/") || url.Contains("http://vk.com/"))
                    {
                        Regex post = new Regex("wall(?<owner_id>-?[0-9]*)_(?<item_id>[0-9]*)", RegexOptions.Multiline | RegexOptions.Singleline);
                        if (post.IsMatch(url))
                        {
                            foreach (Match item in post.Matches(url))
                            {
                                string owner_id = item.Groups["owner_id"].Value;
                                string item_id = item.Groups["item_id"].Value;
                                return new VKObject(null, owner_id, item_id, null, null);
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
                    if (type == "video")
                    {
                        string url = textBoxVideoUrl.Text;
                        if (url.Contains("https://vk.com/") || url.Contains("http://vk.com/"))
                        {
                            // Same parsing again, keyed on "video" and read from the video tab's
                            // box.
                            Regex video = new Regex("video(?<owner_id>-?[0-9]*)_(?<item_id>[0-9]*)", RegexOptions.Multiline | RegexOptions.Singleline);
                            if (video.IsMatch(url))
                            {
                                foreach (Match item in video.Matches(url))
                                {
                                    string owner_id = item.Groups["owner_id"].Value;
                                    string item_id = item.Groups["item_id"].Value;
                                    return new VKObject(null, owner_id, item_id, null, null);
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
        /// Handles the photo tab's button. Validation must succeed before anything is sent, and a
        /// bad link returns early without closing the window.
        /// </summary>
        private async void button_Click(object sender, RoutedEventArgs e)
        {
            VKObject photo;
            if ((photo = GetVKObject("photo")) == null)
            {
                await DialogManager.ShowMessageAsync(this, "Неправильная ссылка на фото", "Для получения правильной ссылки на фото следуйте инструкциям в окне ввода ссылки.");
            }
            else
            {
                // The raw link text goes with the parsed object. The NumericUpDown value is a
                // nullable double, so .Value throws if the box is empty, and the int cast drops
                // any fraction. The XAML minimum of 1 keeps the quantity positive.
                bool status = GarvevelAPI.SetTask("likes", "photo", textBoxUrl.Text, (int)quantity.Value.Value, photo, uid);
                if (status)
                {
                    String message = "Ваша заявка на получение лайков успешно обработана.\n" +
                                     "Лайки будут прирастать по мере того, как люди будут лайкать вашу фотографию. " +
                                     "Узнать состояние вашего заказа или отменить его можно в разделе Активные заказы, под аватаркой.";
                    await DialogManager.ShowMessageAsync(this, "Ваша заявка принята", message);
                    // Close waits until the awaited dialog is dismissed, so the confirmation is
                    // read before the window goes away.
                    Close();
                }
                else
                {
                    // A failed order also closes the window, so the user must reopen it to try
                    // again.
                    await DialogManager.ShowMessageAsync(this, "Не удалось добавить задание", "В процессе добавления задания возникла ошибка");
                    Close();
                }
            }
        }
		
		/// <summary>
		/// Same flow as button_Click, but for a wall post, using the post tab's link box and
		/// quantity.
		/// </summary>
		private async void buttonPost_Click(object sender, RoutedEventArgs e)
        {
            VKObject post;
            if ((post = GetVKObject("post")) == null)
            {
                await DialogManager.ShowMessageAsync(this, "Неправильная ссылка на запись", "Для получения правильной ссылки на запись следуйте инструкциям в окне ввода ссылки.");
            }
            else
            {
                // The order kind "post" has to match the kind passed to GetVKObject above, so the
                // parsed ids agree with the type named in the order.
                bool status = GarvevelAPI.SetTask("likes", "post", textBoxPostUrl.Text, (int)quantityForPost.Value.Value, post, uid);
                if (status)
                {
                    String message = "Ваша заявка на получение лайков успешно обработана.\n" +
                                     "Лайки будут прирастать по мере того, как люди будут лайкать вашу запись. " +
                                     "Узнать состояние вашего заказа или отменить его можно в разделе Активные заказы, под аватаркой.";
                    await DialogManager.ShowMessageAsync(this, "Ваша заявка принята", message);
                    Close();
                }
                else
                {
                    await DialogManager.ShowMessageAsync(this, "Не удалось добавить задание", "В процессе добавления задания возникла ошибка");
                    Close();
                }
            }
        }

        /// <summary>
        /// Same flow again for the video tab.
        /// </summary>
        private async void buttonVideo_Click(object sender, RoutedEventArgs e)
        {
            VKObject video;
            if ((video = GetVKObject("video")) == null)
            {
                await DialogManager.ShowMessageAsync(this, "Неправильная ссылка на видео", "Для получения правильной ссылки на видео следуйте инструкциям в окне ввода ссылки.");
            }
            else
            {
                // Sends the video's link, quantity and parsed object, together with the uid given
                // to the constructor.
                bool status = GarvevelAPI.SetTask("likes", "video", textBoxVideoUrl.Text, (int)quantityForVideo.Value.Value, video, uid);
                if (status)
                {
                    String message = "Ваша заявка на получение лайков успешно обработана.\n" +
                                     "Лайки будут прирастать по мере того, как люди будут лайкать ваше видео. " +
                                     "Узнать состояние вашего заказа или отменить его можно в разделе Активные заказы, под аватаркой.";
                    await DialogManager.ShowMessageAsync(this, "Ваша заявка принята", message);
                    Close();
                }
                else
                {
                    await DialogManager.ShowMessageAsync(this, "Не удалось добавить задание", "В процессе добавления задания возникла ошибка");
                    Close();
                }
            }
        }
    }
}
