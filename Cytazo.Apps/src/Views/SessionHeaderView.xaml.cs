using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cytazo.Apps.Views
{
    /// <summary>
    /// The head of a session's comment list; its BindingContext is the SessionViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SessionHeaderView : ContentView
    {
        public SessionHeaderView()
        {
            InitializeComponent();
        }
    }
}
