/*
 * Page for asking a speaker a question, bound to a new SpeakerAskQuestionViewModel set before the
 * XAML is loaded.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Cytazo.Apps.ViewModels;

namespace Cytazo.Apps.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpeakerAddQuestionView : ContentPage
    {
        public SpeakerAddQuestionView()
        {
            BindingContext = new SpeakerAskQuestionViewModel();
            InitializeComponent();
        }
    }
}
