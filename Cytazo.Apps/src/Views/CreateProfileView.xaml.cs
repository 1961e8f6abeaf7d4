/*
 * Xamarin.Forms page that creates its own profile view model, passes it the page's navigation, and
 * shows a welcome alert whenever the page appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cytazo.Apps.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateProfileView : ContentPage
    {
        Cytazo.Apps.ViewModels.CreateProfileViewModel _vm => BindingContext as Cytazo.Apps.ViewModels.CreateProfileViewModel;
        public CreateProfileView()
        {
            BindingContext = new ViewModels.CreateProfileViewModel(this);
            // Reading _vm works only because BindingContext was set just above.
            _vm.Navigation = this.Navigation;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, including returns from pushed pages.
            DisplayAlert("Welcome new user!", "This is the first time you log in, We could appreciate if you updated your profile with atleast your name. Happy Conference!", "Ok");
        }
    }
}
