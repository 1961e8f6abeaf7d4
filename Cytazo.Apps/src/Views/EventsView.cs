/*
 * Shows an events page that passes each tapped list item to its view model's selection command.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Cytazo.Apps;
using Cytazo.Apps.ViewModels;
using Cytazo.Apps.Models;

namespace Cytazo.Apps.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventsView : ContentPage
    {
        public EventsView()
        {
            // Set before InitializeComponent so that XAML bindings resolve against this view model
            // when they are built.
            BindingContext = new EventsViewModel();
            InitializeComponent();
        }

        public EventsViewModel ViewModel
        {
            get { return (EventsViewModel)BindingContext; }
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A tap does nothing when there is no item, no command, or the command declines to
            // run.
            if (e.Item == null || ViewModel.ItemSelectedCommand == null || !ViewModel.ItemSelectedCommand.CanExecute(e))
                return;

            ViewModel.ItemSelectedCommand.Execute(e.Item);
            // De-select the row
            ((ListView)sender).SelectedItem = null;
        }
    }
}
