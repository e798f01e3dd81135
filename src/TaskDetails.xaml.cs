/*
 * Dialog that shows how one task was executed. It keeps the task id from its constructor, and on
 * Loaded it fetches the actions with GarvevelAPI.GetActions and binds them to actionsGrid.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace LikeMe
{
    /// <summary>
    /// Логика взаимодействия для TaskDetails.xaml
    /// </summary>
    public partial class TaskDetails : MahApps.Metro.Controls.MetroWindow
    {
        string id;
        public TaskDetails(string id)
        {
            InitializeComponent();
            this.id = id;
        }

        ObservableCollection<UserAction> actions = new ObservableCollection<UserAction>();

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            
            actions = GarvevelAPI.GetActions(id);
            actionsGrid.ItemsSource = actions;
            
        }
    }
}
