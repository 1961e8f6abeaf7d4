/*
 * Shows the conference information page, bound to a new InformationViewModel set before the XAML
 * is loaded.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Cytazo.Apps.ViewModels;

namespace Cytazo.Apps.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InformationView : ContentPage
    {
        public InformationView()
        {
            BindingContext = new InformationViewModel();
            InitializeComponent();
        }
    }
}
