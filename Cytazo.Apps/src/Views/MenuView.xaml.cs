/*
 * Builds the menu page with a hamburger icon on iOS and a new MenuViewModel as binding context,
 * which ViewModel casts back.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cytazo.Apps.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuView : ContentPage
    {
        public MenuView()
        {
            if (Device.OS == TargetPlatform.iOS)
            {
                Icon = new FileImageSource
                {
                    File = "Hamburger.png",
                };
            }
            // Set before InitializeComponent, so the XAML bindings find this context as their
            // controls are built.
            BindingContext = new ViewModels.MenuViewModel();
            InitializeComponent();
        }

        public ViewModels.MenuViewModel ViewModel => (ViewModels.MenuViewModel)BindingContext;
    }
}
