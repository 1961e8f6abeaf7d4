using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Models.Service;
using Cytazo.Apps.Service;
using Cytazo.Apps.Service.Contracts;
using Cytazo.Apps.Views;
using Xamarin.Forms;

namespace Cytazo.Apps
{
	public class App : Application
	{
		public static ApplicationContext Context { get; private set; }

		/// <summary>
		/// Constructed by the platform after Forms.Init. A stored user with an event goes
		/// straight to the event; anyone else starts at login.
		/// </summary>
		public App()
		{
			// The agenda shows passed sessions until the attendee turns them off.
			if (!Properties.ContainsKey ("ShowPassedActivities")) {
				Properties ["ShowPassedActivities"] = true;
			}

			Context = new ApplicationContext ();
			new BackgroundService ();

			// A question the hub names that the event didn't hold is shown once the sync has taken the new event.
			MessagingCenter.Subscribe<SignalRService> (this, "SyncEvent", async (s) => {
				var conference = Context.CurrentConference;
				await SyncEvent ();
				if (Context.CurrentConference != conference) {
					MessagingCenter.Send (new ViewModelBase (), "QuestionAvailable");
				}
			});

			if (Context.CurrentUser != null && Context.CurrentConference != null) {
				MainPage = new RootPage ();
			} else {
				var loginView = new LoginView ();
				NavigationPage.SetHasNavigationBar (loginView, false);
				MainPage = new ApplicationView (loginView);
			}
		}

		protected override void OnResume()
		{
			// Coming back from the camera is not a resume of the event.
			if (Context.IsTakingPhoto) {
				return;
			}

			MessagingCenter.Send (new ViewModelBase (), "EventResumed");
		}

		/// <summary>
		/// Fetches the current event unless its ETag is unchanged. A new version keeps the
		/// attendee's favourites, ratings and answers, is stored with the user and replaces
		/// CurrentConference.
		/// </summary>
		public static async Task SyncEvent()
		{
			var conference = Context.CurrentConference;
			var result = await Context.Api.SyncEvent (conference.EventId.ToString ());

			if (result.StatusCode == StatusCode.NotModified) {
				conference.Etag = result.Event.Etag;
				Context.Storage.Upsert (conference);
			} else if (result.StatusCode == StatusCode.Ok) {
				var updated = Event.ToLocal (result.Event);

				foreach (var activity in updated.Activities) {
					var old = conference.Activities.FirstOrDefault (a => a.ActivityId == activity.ActivityId);
					if (old == null) {
						continue;
					}
					activity.IsFavourite = old.IsFavourite;
					activity.HasRating = old.HasRating;
					foreach (var question in activity.Questions) {
						question.Answered = old.Questions.Any (q => q.ActivityQuestionForAudienceId == question.ActivityQuestionForAudienceId && q.Answered);
					}
				}

				Context.CurrentUser.Conferences = new List<Models.Conference> { updated };
				Context.Storage.UpsertWithChildren (Context.CurrentUser);
				Context.CurrentConference = updated;

				MessagingCenter.Send (new ViewModelBase (), "ConferenceDownloaded");
			}
		}
	}
}
