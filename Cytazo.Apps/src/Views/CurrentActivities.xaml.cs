/*
 * Page that creates its own view model as binding context and passes tapped list items to that
 * view model's selection command.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Cytazo.Apps.ViewModels;

namespace Cytazo.Apps.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CurrentActivities : ContentPage
	{
        public CurrentActivitiesViewModel ViewModel
        {
            // Casts BindingContext on every read, so a context of another type makes this throw
            // InvalidCastException.
            get { return (CurrentActivitiesViewModel)BindingContext; }
        }

		public CurrentActivities()
		{
            // Set before InitializeComponent so the XAML bindings resolve against this view model.
            BindingContext = new CurrentActivitiesViewModel();
			InitializeComponent();
		}
        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if ((e.Item != null) && (ViewModel.ItemSelectedCommand != null) && ViewModel.ItemSelectedCommand.CanExecute(e))
            {
                ViewModel.ItemSelectedCommand.Execute(e.Item);
                ((ListView)sender).SelectedItem = null;
            }
		}
	}
}
