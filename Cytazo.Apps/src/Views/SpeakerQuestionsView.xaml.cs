/*
 * Lists the given speaker questions through a SpeakerQuestionsViewModel built from them; a tapped
 * row goes to the view model's QuestionTappedCommand.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Cytazo.Apps.Models;
using Cytazo.Apps.ViewModels;

namespace Cytazo.Apps.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpeakerQuestionsView : ContentPage
    {
        public SpeakerQuestionsViewModel ViewModel => (SpeakerQuestionsViewModel)BindingContext;

        public SpeakerQuestionsView(List<SpeakerQuestion> questions)
        {
            BindingContext = new SpeakerQuestionsViewModel(questions);
            InitializeComponent();
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            // The selection is cleared after the command runs, so the tapped row is not left
            // highlighted.
            ViewModel.QuestionTappedCommand.Execute(e.Item);
            ((ListView)sender).SelectedItem = null;
        }
    }
}
