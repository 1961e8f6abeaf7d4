using Cytazo.Apps.Interfaces;
using Cytazo.Apps.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cytazo.Apps.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavouriteSessionsView : ContentPage, IPopper
    {
        /// <summary>
        /// Casts BindingContext on each read, so assigning a BindingContext of another type makes
        /// this getter throw.
        /// </summary>
        public FavouritesSessionsViewModel ViewModel
        {
            get { return (FavouritesSessionsViewModel)BindingContext; }
        }

        public FavouriteSessionsView()
        {
            // Set before InitializeComponent so the XAML bindings resolve against this view model
            // as they are created.
            BindingContext = new FavouritesSessionsViewModel();
            InitializeComponent();
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            if (ViewModel.ItemSelectedCommand != null && ViewModel.ItemSelectedCommand.CanExecute(e))
            {
                // Clearing SelectedItem after the command runs removes the row highlight, so the
                // same row can be tapped again.
                ViewModel.ItemSelectedCommand.Execute(e.Item);
                ((ListView)sender).SelectedItem = null; //de-select
            }
        }
    
        public void Popped()
        {
            // Disposes the view model when the page is popped, and does nothing if BindingContext
            // is null.
            ViewModel?.Dispose();
        }
    }
}
