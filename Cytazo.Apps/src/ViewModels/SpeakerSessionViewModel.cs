/*
 * Backs a speaker's view of one activity with two navigation commands: one opens the activity's
 * question list and the other opens a page for adding a question. The activity is held both in a
 * private field and in the public Activity property. Neither navigation call is awaited, so each
 * method returns before navigation completes.
 */
using Xamarin.Forms;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Models;
using Cytazo.Apps.Views;

namespace Cytazo.Apps.ViewModels
{
    public class SpeakerSessionViewModel : ViewModelBase
    {
        private ConferenceActivity _activity;

        public ConferenceActivity Activity { get; set; }

        public Command AskQuestionCommand { get; set; }

        public Command ViewQuestionsCommand { get; set; }

        public SpeakerSessionViewModel(ConferenceActivity activity)
        {
            _activity = activity;

            AskQuestionCommand = new Command(AskQuestion);
            ViewQuestionsCommand = new Command(NavigateToQuestions);
            this.Activity = activity;
        }

        void NavigateToQuestions()
        {
            App.Context.NavigateToPage(new SpeakerQuestionsView(_activity.Questions));
        }

        void AskQuestion()
        {
            App.Context.NavigateToPage(new SpeakerAddQuestionView());
        }
    }
}
