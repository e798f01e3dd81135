/*
 * Window that lists the tasks the user has placed. When the window loads, it fetches them with
 * GarvevelAPI.GetMyTasks for the uid passed to the constructor and binds them to myLikesGrid.
 * Buttons in the rows carry a URL or a task id in their Tag.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;

namespace LikeMe
{
    /// <summary>
    /// Логика взаимодействия для MyTasks.xaml
    /// </summary>
    public partial class MyTasks : MahApps.Metro.Controls.MetroWindow
    {
        string uid;
        public MyTasks(string uid)
        {
            InitializeComponent();
            this.uid = uid;
        }

        ObservableCollection<UserTask> myTasks = new ObservableCollection<UserTask>();
        
        //in window xaml the task types are linking to this function
        private void ClickForLike(object sender, RoutedEventArgs e)
        {
            // Opens the Tag in the default browser only when it parses as an absolute http or
            // https URI; any other value does nothing.
            string cur_url = ((FrameworkElement)sender).Tag.ToString();
            Uri uri;
            if (Uri.TryCreate(cur_url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(uri.AbsoluteUri);
            }
        }

        private void Click_Details(object sender, RoutedEventArgs e)
        {
            // The Tag holds the task id, which is passed to TaskDetails shown as a modal dialog.
            string id = ((FrameworkElement)sender).Tag.ToString();
            TaskDetails task = new TaskDetails(id);
            task.ShowDialog();
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Replaces the field's initial collection with the fetched one, so the grid binds to
            // the fetched instance.
            myTasks = GarvevelAPI.GetMyTasks(uid);
            myLikesGrid.ItemsSource = myTasks;
        }
    }
}
