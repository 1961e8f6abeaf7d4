/*
 * Xamarin.Forms page that creates its own SpeakersViewModel, fills the speaker list from the
 * model's sorted speakers, passes each tapped item to the model's selection command, and sends a
 * "SetNavShadow" message each time it appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Cytazo.Apps.ViewModels;
using Cytazo.Apps.Helpers;

namespace Cytazo.Apps.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpeakersView : ContentPage
    {
        public SpeakersViewModel ViewModel => (SpeakersViewModel)BindingContext;

        public SpeakersView()
        {
            // The context is set before InitializeComponent so the XAML bindings resolve against
            // this model.
            BindingContext = new SpeakersViewModel();
            InitializeComponent();
            // SpeakersList exists only after InitializeComponent has run.
            SpeakersList.ItemsSource = ViewModel.SortedSpeakers; 
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            // check if there's a command
            if (ViewModel.ItemSelectedCommand == null || !ViewModel.ItemSelectedCommand.CanExecute(e))
                return;
            
            ViewModel.ItemSelectedCommand.Execute(e.Item);
            ((ListView)sender).SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Send(new ViewModelBase(), "SetNavShadow", true);
        }
    }
}
