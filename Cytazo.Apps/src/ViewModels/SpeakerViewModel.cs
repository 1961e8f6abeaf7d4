/*
 * Prepares one speaker's page from the Speaker given and App.Context.CurrentConference. The
 * constructor copies the display strings once. The speaker's sessions are those whose
 * SpeakerIdsKey lists the speaker's id, sorted by start time. Selecting one opens its session
 * page.
 */
using System.Collections.Generic;
using System.Linq;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Models;
using Cytazo.Apps.Views;
using Xamarin.Forms;

namespace Cytazo.Apps.ViewModels
{
    /// <summary>
    /// One speaker's page: byline, Twitter handle, bio and the sessions they speak at.
    /// </summary>
    public class SpeakerViewModel : ViewModelBase
    {
        public Speaker Speaker { get; set; }

        public string FullName { get; set; }

        public string Twitter { get; set; }

        public bool HasTwitter { get; set; }

        public string SessionsBy { get; set; }

        public List<ConferenceActivity> SpeakerActivities { get; set; }

        public Command ItemSelectedCommand { get; set; }

        public SpeakerViewModel(Speaker s)
        {
            Speaker = s;
            FullName = s.FullName;
            Twitter = s.Twitter;
            // False for both a null and an empty handle.
            HasTwitter = !string.IsNullOrEmpty(s.Twitter);
            // For example, FullName "Speaker One" gives "SESSIONS BY SPEAKER ONE"; ToUpper uses
            // the current culture.
            SessionsBy = "SESSIONS BY " + s.FullName.ToUpper();

            SpeakerActivities = App.Context.CurrentConference.Activities
                .Where(a => a.SpeakerIdsKey.Any(k => k.SpeakerId == s.SpeakerId))
                .OrderBy(a => a.StartTime).ToList();

            // The bound list passes the selected ConferenceActivity as the parameter.
            ItemSelectedCommand = new Command(o => ItemSelected((ConferenceActivity)o));
        }

        private async void ItemSelected(ConferenceActivity activity)
        {
            await App.Context.NavigateToPage(new SessionView(activity));
        }
    }
}
