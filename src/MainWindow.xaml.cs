/*
 * Main window of the client: on load it asks the task service for a session, and once a VK page
 * link is resolved to a user id it shows that user's balance and the tasks open to them. Each task
 * row keeps its link or task id in the clicked control's Tag, and opening, confirming and
 * reporting a task all read it from there. A confirmed task is reported, and then the balance and
 * task list are reloaded. The likes, followers and own-orders dialogs open modally for the same
 * uid, and the balance is read again after each one closes. When the window closes, the session is
 * kept in the user settings.
 */
using System;
using System.Diagnostics;
using System.Windows;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace LikeMe
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Static, so it is shared by every instance of the window; it is set on load and read
        /// again at close.
        /// </summary>
        public static string session_id;
        public static string version;

        /// <summary>
        /// The user's VK id, resolved from the page link; everything the window does is for it.
        /// </summary>
        string uid;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // If the session comes back null, the close handler below stores nothing.
            session_id = GarvevelAPI.GetSession(this);
        }

        // The service ties a session to the VK account once a task is done in it, so later orders
        // and PINs send every earlier session along.
        private void MetroWindow_Closed(object sender, EventArgs e)
        {
            if (session_id == null)
                return;
            // Each run that got a session adds one entry to the saved collection, and the entry
            // only reaches disk through the Save that follows.
            Properties.Settings.Default.sessionCollection.Add(session_id);
            Properties.Settings.Default.Save();
        }

        private async void buttonProfile_Click(object sender, RoutedEventArgs e)
        {
            // A link that cannot be resolved gives null, and the handler returns early, so uid
            // keeps any earlier value and the panel is left as it was.
            VKObject obj = GetFollowers.GetVKObject("followers_profile", textBoxProfileUrl.Text);
            if (obj == null)
            {
                await DialogManager.ShowMessageAsync(this,
                            "Неправильная ссылка на страницу",
                            "Откройте свою страницу в браузере и скопируйте ссылку из адресной строки, например https://vk.com/id1 или https://vk.com/username.");
                return;
            }
            // Balance and tasks are loaded for the new uid right away, so the screen does not keep
            // showing another account's data after the link changes.
            uid = obj.user_id;
            panel.IsEnabled = true;
            ShowBalance();
            ShowTasks();
        }

        private void ShowBalance()
        {
            labelBalance.Content = "Баланс: " + GarvevelAPI.GetBalance(uid);
        }

        private void ShowTasks()
        {
            tasksGrid.ItemsSource = GarvevelAPI.GetAllTask(uid);
        }

        private void ClickForLike(object sender, RoutedEventArgs e)
        {
            Uri uri;
            if (Uri.TryCreate(((FrameworkElement)sender).Tag.ToString(), UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                Process.Start(uri.AbsoluteUri);
        }

        private void Click_Check(object sender, RoutedEventArgs e)
        {
            string id = ((FrameworkElement)sender).Tag.ToString();
            // The task is reported and the views refreshed only when the check comes back ok; a
            // failed check leaves the screen unchanged.
            if (GarvevelAPI.CheckTask(id, uid).isOk)
            {
                GarvevelAPI.ActionReport(id, uid);
                ShowBalance();
                ShowTasks();
            }
        }

        private void Click_Error(object sender, RoutedEventArgs e)
        {
            GarvevelAPI.TaskErrorReport(((FrameworkElement)sender).Tag.ToString());
            // The list is reloaded after the report, whatever the service answered.
            ShowTasks();
        }

        private void buttonLikes_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the dialog closes, so the balance read next already includes
            // any order placed in it.
            new GetLikes(uid) { Owner = this }.ShowDialog();
            ShowBalance();
        }

        private void buttonFollowers_Click(object sender, RoutedEventArgs e)
        {
            new GetFollowers(uid) { Owner = this }.ShowDialog();
            ShowBalance();
        }

        private void buttonMyTasks_Click(object sender, RoutedEventArgs e)
        {
            new MyTasks(uid) { Owner = this }.ShowDialog();
            ShowBalance();
        }

        private async void buttonPin_Click(object sender, RoutedEventArgs e)
        {
            // A PIN that is not accepted shows no message and leaves the displayed balance as it
            // was.
            if (GarvevelAPI.ActivatePin(textBoxPin.Text, uid))
            {
                ShowBalance();
                await DialogManager.ShowMessageAsync(this, "Пин-код активирован", "Баланс пополнен.");
            }
        }
    }
}
