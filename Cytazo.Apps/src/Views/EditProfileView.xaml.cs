/*
 * Compiled XAML page that gives each new instance its own EditProfileViewModel to bind against.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Cytazo.Apps.ViewModels;
using Cytazo.Apps.Views.CustomViews;

namespace Cytazo.Apps.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditProfileView : ContentPage
    {
        public EditProfileView()
        {
            // Assigned before InitializeComponent so the XAML bindings already have this view
            // model when they are created.
            BindingContext = new EditProfileViewModel();
            InitializeComponent();
        }
    }
}
