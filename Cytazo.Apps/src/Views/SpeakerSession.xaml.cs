/*
 * Shows one activity's session page and, each time the page appears, sets the question button's
 * visibility from that activity's current question list.
 */
using Cytazo.Apps.Models;
using Cytazo.Apps.ViewModels;
using Xamarin.Forms;

namespace Cytazo.Apps.Views
{
    public partial class SpeakerSession : ContentPage
    {
        private ConferenceActivity _activity;

        public SpeakerSession(ConferenceActivity activity)
        {
            _activity = activity;
            BindingContext = new SpeakerSessionViewModel(activity);

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A null list hides the button just as an empty one does, so Count is never read on
            // null.
            if (_activity.Questions != null)
            {
                questionButton.IsVisible = _activity.Questions.Count > 0;
            }
            else
            {
                questionButton.IsVisible = false;
            }
        }
    }
}
