/*
 * Holds the app-wide session state: the API client, local storage, the SignalR service, the
 * current user and conference, and the root page that navigation and dialogs go through. The
 * constructor restores a saved user and their first conference from local storage, then sends a
 * push registration with user and event tags. An "EventResumed" message swaps in a fresh SignalR
 * service. Logout clears this state and local storage, then shows the login page. The dialog and
 * navigation helpers all use RootPage, so it must be set before they are called.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Interfaces;
using Cytazo.Apps.Models;
using Cytazo.Apps.Service;
using Cytazo.Apps.Views;
using Xamarin.Forms.Xaml;
using Cytazo.Apps.Models.Service;

namespace Cytazo.Apps
{
	public class ApplicationContext
	{
		public int ConferenceId
		{
			get; 
			set;
		}

		public List<SpeakerQuestion> SpeakerQuestions{ get; set; }

		public string BaseUrl {
			get;
			set;
		}

		public ConferenceApi Api {
			get;
			set;
		}

		public RootPage RootPage {
			get;
			set;
		}

		public Conference CurrentConference {
			get;
			set;
		}

		public CytazoUser CurrentUser
		{
			get;
			set;
		}

		public SignalRService _signalR {
			get; set; }

		public bool CameFromLogin
		{
			get;
			set;
		}

		public bool Slept { 
			get;
			set;
		}

		public IPushService pushService;

		public ILocalStorage Storage {
			get;
			set;
		}

		public bool IsTakingPhoto {
			get; internal set;
		}

		public ApplicationContext ()
		{
			pushService = DependencyService.Get<IPushService> ();

			CameFromLogin = false;

			_signalR = new SignalRService ();
			Storage = StorageHelper.Create ();

			// The API base URL comes from the EVENTS_API_URL environment variable, with a fixed
			// default when the variable is unset.
			Api = new ConferenceApi (System.Environment.GetEnvironmentVariable ("EVENTS_API_URL") ?? "https://events-api.example/");

			// Each "EventResumed" message from any ViewModelBase disposes the old hub connection
			// and opens a new one.
			MessagingCenter.Subscribe<ViewModelBase> (this, "EventResumed", (v) => {
				_signalR.Dispose();
				_signalR = new SignalRService();
			}, null);

			// Only the first stored user is used, and its full record is then reloaded by
			// UserDbId.
			var user = Storage.GetItems<CytazoUser>().FirstOrDefault();

			if (user != null) {
				var userDetails = Storage.GetItem<CytazoUser>(user.UserDbId);

				CurrentUser = userDetails;
				CurrentConference = userDetails.Conferences.FirstOrDefault ();

				if (CurrentConference != null) {
					ConferenceId = CurrentConference.EventId;
					// The push tags are "user:" plus the user id, and the event id as text; user
					// 42 in event 7 sends ["user:42", "7"].
					MessagingCenter.Send(new MessageItem(), "RegisterPush", new [] { "user:" + CurrentUser.UserId, CurrentConference.EventId.ToString()});
				} else {
					// A stored user with no conference counts as logged out and is deleted from
					// storage.
					CurrentUser = null;
					Storage.Delete<CytazoUser> (userDetails.UserDbId);
				}
			} 		

			SpeakerQuestions = new List<SpeakerQuestion>();
		}

		public void Logout() {
			// Sends RegisterPush with an empty tag array, in place of the user and event tags sent
			// at startup.
			MessagingCenter.Send (new MessageItem (), "RegisterPush", new string[0]);

			SpeakerQuestions.Clear ();

			ConferenceId = 0;
			CurrentConference = null;
			CurrentUser = null;
			// With RootPage null, the dialog and navigation helpers cannot be used until a new
			// root page is assigned.
			RootPage = null;

			Storage.ClearDb ();

			// The page swap runs on the main thread, so Logout can be called from a background
			// thread.
			Device.BeginInvokeOnMainThread (() => {
				var loginView = new LoginView ();
				NavigationPage.SetHasNavigationBar(loginView, false);
				Application.Current.MainPage = new ApplicationView (loginView);
			});
		}

		public async Task<string> DisplayActions(string title, string cancel, string[] alternatives)
		{
			var action = await this.RootPage.DisplayActionSheet (title, cancel, null, alternatives);			

			return action;
		}

		public async Task<bool> DisplayAlert(string title, string message, string ok, string cancel = null)
		{
			// With no cancel text, the alert shows a single button and the result is always true.
			if (string.IsNullOrEmpty (cancel)) {
				await this.RootPage.DisplayAlert (title, message, ok);
				return true;
			} 

			var action = await this.RootPage?.DisplayAlert (title, message, ok, cancel);

			return action;
		}

		/// <summary>
		/// Pushes onto the navigation stack of the root page's Detail page, not onto the root page
		/// itself.
		/// </summary>
		public async Task NavigateToPage(Page pageTo)
		{						
			await RootPage.Detail.Navigation.PushAsync(pageTo);			
		}

		public async Task NavigateToModalPage(Page pageTo)
		{						
			// On Android the bar text is white, while other platforms take the text colour from
			// the conference style. Both branches need CurrentConference and its Style to be set.
			if (Device.OS == TargetPlatform.Android) {
				await RootPage.Detail.Navigation.PushModalAsync (new ApplicationView (pageTo) {
					BarBackgroundColor = Color.FromHex(App.Context.CurrentConference.Style.NavBarColor),
					BarTextColor = Color.White
				});	
			} else {
				await RootPage.Detail.Navigation.PushModalAsync (new ApplicationView (pageTo) {
					BarBackgroundColor = Color.FromHex(App.Context.CurrentConference.Style.NavBarColor),
					BarTextColor =  Color.FromHex(App.Context.CurrentConference.Style.NavBarTextColor)
				});
			}
		}

		public async Task PopPage()
		{
			await RootPage.Detail.Navigation.PopAsync();
		}

		public async Task PopModalPage()
		{
			await RootPage.Detail.Navigation.PopModalAsync();
		}

		public void SetSocialConnected()
		{
			
		}
	}
}
