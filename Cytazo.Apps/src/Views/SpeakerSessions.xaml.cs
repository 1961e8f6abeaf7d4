/*
 * Lists the speaker's activities from the view model's sorted collection and passes each tapped
 * item to the view model's selection command.
 */
using Cytazo.Apps.Models;
using Cytazo.Apps.ViewModels;
using Xamarin.Forms;

namespace Cytazo.Apps.Views
{
    public partial class SpeakerSessions : ContentPage
    {
        public SpeakerSessionsViewModel ViewModel
        {
            get { return (SpeakerSessionsViewModel)BindingContext; }
        }

        public SpeakerSessions()
        {
            BindingContext = new SpeakerSessionsViewModel();
            InitializeComponent();

            // This runs after InitializeComponent because ActivitiesList exists only once the XAML
            // has been loaded.
            ActivitiesList.ItemsSource = ViewModel.SortedActivities;
        }

        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A tap that carries no item is ignored.
            if (e.Item == null)
                return;

            if (ViewModel.ItemSelectedCommand != null && ViewModel.ItemSelectedCommand.CanExecute(e))
            {
                 ViewModel.ItemSelectedCommand.Execute(e.Item);
                 ((ListView)sender).SelectedItem = null;
            }
                
        }
    }
}
