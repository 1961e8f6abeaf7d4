/*
 * Lists sponsors from a SponsorsViewModel made with the page; a tapped row runs
 * ItemSelectedCommand with the tapped item, then its selection is cleared.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Cytazo.Apps.ViewModels;

namespace Cytazo.Apps.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SponsorsView : ContentPage
    {
        public SponsorsViewModel ViewModel => (SponsorsViewModel)BindingContext;

        public SponsorsView()
        {
            BindingContext = new SponsorsViewModel();
            InitializeComponent();
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A tap that carries no item runs no command.
            if (e.Item == null)
                return;

            ViewModel.ItemSelectedCommand.Execute(e.Item);
            ((ListView)sender).SelectedItem = null;
        }
    }
}
