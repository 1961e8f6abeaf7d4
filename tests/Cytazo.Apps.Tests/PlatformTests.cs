// The screens no other screen opens (opened here as the app opens pages), push, resume, and the
// Android providers and renderers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Support.V4.App;
using Cytazo.Apps.Droid;
using Cytazo.Apps.Droid.Notifications;
using Cytazo.Apps.Droid.Renderers;
using Cytazo.Apps.Interfaces;
using Cytazo.Apps.Models;
using Cytazo.Apps.ViewModels;
using Cytazo.Apps.Views;
using Cytazo.Apps.Views.CustomViews;
using Cytazo.Apps.Views.SocialViews;
using Xamarin.Forms;
using Xunit;
using AndHUD = AndroidHUD.AndHUD;
using Platform = Xamarin.Forms.Platform.Android.Platform;

namespace Cytazo.Apps.Tests
{
	/// <summary>
	/// Each test starts the app itself with Enter or Launch from AppTest, changes UI state only
	/// inside OnMain, and checks effects through lists such as Application.StartedIntents,
	/// NotificationManagerCompat.Posted and AlertDialog.Shown, counting them first so only new
	/// entries are looked at.
	/// </summary>
	public class PlatformTests : AppTest
	{
		// An image as the camera or gallery gives it (a PNG header of 64 x 48).
		static string Photo()
		{
			// CreateTempSubdirectory makes a fresh folder on every call, so each photo gets its
			// own path; this matters because MoveToUploadFolder further down takes the file away.
			var path = Path.Combine(Directory.CreateTempSubdirectory("cytazo-photo").FullName, "photo.png");
			// WriteAllBytes keeps the bytes exactly as given, with no text encoding in between.
			File.WriteAllBytes(path, new byte[] { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 64, 0, 0, 0, 48, 8, 2, 0, 0, 0, 0, 0, 0, 0 });
			return path;
		}

		/// <summary>
		/// Polls GetRenderer until a renderer of type T is attached: the as-cast yields null both
		/// before any renderer exists and while one of another type is there, so the wait goes on;
		/// the type's name is the label handed to Until. The cast to VisualElement throws for an
		/// element that is not visual.
		/// </summary>
		static T Renderer<T>(Element element) where T : class => Until(() => Platform.GetRenderer((VisualElement)element) as T, typeof(T).Name);

		/// <summary>
		/// Converts a Forms hex colour to the packed ARGB int Android uses, so style colours can be
		/// compared with native colours cast to int, as with the tab layout below.
		/// </summary>
		static int Argb(string hex) => Xamarin.Forms.Platform.Android.ColorExtensions.ToAndroid(Color.FromHex(hex));

		/// <summary>
		/// Starts the navigation on the main thread and drops its Task without waiting; callers
		/// then wait for the page itself with Page&lt;T&gt;().
		/// </summary>
		static void Show(Func<System.Threading.Tasks.Task> open) => OnMain(() => { open(); });

		[Fact]
		public void Edit_profile_takes_a_picked_photo_and_saves_name_company_and_title()
		{
			Enter();
			Show(() => App.Context.NavigateToModalPage(new EditProfileView()));
			var vm = ViewModel<EditProfileViewModel>(Page<EditProfileView>());
			Assert.Equal("Alex Attendee", vm.Name);

			var photo = Photo();
			// The picker takes its file from CYTAZO_PHOTO_FILE, as the wait on ProfileImageSource
			// equal to this path shows; the variable is cleared as soon as the photo is in, so no
			// later step picks it up.
			Environment.SetEnvironmentVariable("CYTAZO_PHOTO_FILE", photo);
			Tap(vm.ChangePhotoCommand);
			// The media choice is queued on Platform.ActionSheets; TryDequeue takes it off so no
			// later wait sees it again, and SetResult answers it as if the user chose Pick Photo.
			Until(() => Platform.ActionSheets.TryDequeue(out var sheet) ? sheet : null, "the media choice").SetResult("Pick Photo");
			Until(() => vm.ProfileImageSource == photo, "the picked photo");
			Environment.SetEnvironmentVariable("CYTAZO_PHOTO_FILE", null);

			// The fields are set on the main thread because they are bound to the page's entries.
			OnMain(() => { vm.Name = "Alex Edited"; vm.Company = "Contoso"; vm.Title = "Developer"; });
			Tap(vm.SaveProfileCommand);
			// Saving leaves for the social feed; waiting for that page means the save has run
			// before storage is read.
			Page<SocialFeedView>();
			// Single requires storage to hold exactly one user, and the avatar stored is the local
			// photo path itself, not an uploaded URL.
			var stored = App.Context.Storage.GetItems<CytazoUser>().Single();
			Assert.Equal(("Alex Edited", "Contoso", "Developer", photo), (stored.Name, stored.Company, stored.Title, stored.AvatarUrl));
		}

		[Fact]
		public void Speaker_pages_list_sessions_by_day_and_send_a_question()
		{
			Enter();
			Show(() => App.Context.NavigateToPage(new SpeakerSessions()));
			var sessions = ViewModel<SpeakerSessionsViewModel>(Page<SpeakerSessions>());
			// The day group is found by the session it holds, not by position. Its expected title
			// is now minus 30 minutes plus one day, formatted as month and day: at ten past
			// midnight the 30 minutes step back into the previous day, so the title comes out as
			// today's date.
			var tomorrow = sessions.SortedActivities.Single(g => g.Any(a => a.ActivityId == 11));
			Assert.Equal(DateTime.Now.AddMinutes(-30).AddDays(1).ToString("MMMM dd"), tomorrow.Title);
			Assert.Single(tomorrow);
			// Four sessions in all across the day groups, only one of them in that group.
			Assert.Equal(4, sessions.SortedActivities.Sum(g => g.Count));

			// The command gets the tapped session, activity 10, as its parameter.
			Tap(sessions.ItemSelectedCommand, sessions.SortedActivities.SelectMany(g => g).Single(a => a.ActivityId == 10));
			var sessionPage = Page<SpeakerSession>();
			var session = ViewModel<SpeakerSessionViewModel>(sessionPage);
			Assert.True(sessionPage.FindByName<Button>("questionButton").IsVisible);
			foreach (var question in new[] { "Coffee or tea?", "Lunch?" })
			{
				Tap(session.AskQuestionCommand);
				var add = Page<SpeakerAddQuestionView>();
				OnMain(() =>
				{
					All(add).OfType<Editor>().Single().Text = question;
					// Zip pairs the entries in order with four texts; the empty and
					// whitespace-only ones check that only filled alternatives are kept, so the
					// first question ends with two. Zip stops at the shorter side, so with fewer
					// entries fewer texts are set.
					foreach (var (entry, text) in All(add).OfType<Entry>().Zip(new[] { "Coffee", "", "Tea", " " }))
						entry.Text = text;
					((IMenuItemController)add.ToolbarItems.Single(t => t.Text == "Send")).Activate();
				});
				// Waiting for the session page again makes sure Send closed the add page before
				// the next round opens a new one.
				Page<SpeakerSession>();
			}
			Assert.Equal(new[] { "Coffee or tea?", "Lunch?" }, App.Context.SpeakerQuestions.Select(q => q.Question));
			Assert.Equal(new[] { "Coffee", "Tea" }, App.Context.SpeakerQuestions[0].Alternatives.Select(a => a.Alternative));

			Tap(session.ViewQuestionsCommand);
			var questions = ViewModel<SpeakerQuestionsViewModel>(Page<SpeakerQuestionsView>());
			// Single requires the list to hold exactly one question; the alternatives shown below
			// belong to it, not to the questions just asked.
			Tap(questions.QuestionTappedCommand, questions.Questions.Single());
			var send = Page<SpeakerSendQuestionView>();
			var vm = ViewModel<SpeakerSendQuestionViewModel>(send);
			Assert.Equal(new[] { "1. Android", "2. iOS" }, send.FindByName<StackLayout>("alternativesLayout").Children.Select(l => ((Label)l).Text));
			var results = send.FindByName<StackLayout>("resultLayout");
			// The results, one share per alternative, are built ahead but stay hidden until the
			// page's only toolbar item is activated.
			Assert.Equal(new[] { "Results", "1. Android : 50%", "2. iOS : 50%" }, results.Children.Select(l => ((Label)l).Text));
			Assert.False(results.IsVisible);
			OnMain(() => ((IMenuItemController)send.ToolbarItems.Single()).Activate());
			Assert.True(results.IsVisible);

			// Sending confirms with an alert and then returns to the questions list.
			Tap(vm.SendQuestionCommand);
			Alert("Question sent!");
			Page<SpeakerQuestionsView>();
		}

		[Fact]
		public void Sponsors_QandA_tabs_social_sign_in_and_contacts()
		{
			Enter();
			Show(() => App.Context.RootPage.NavigateTo(new SponsorsView()));
			var sponsors = ViewModel<SponsorsViewModel>(Page<SponsorsView>());
			// Single requires one sponsor group; it is titled Platinum and holds three sponsors.
			var platinum = sponsors.SortedSponsors.Single();
			Assert.Equal(("Platinum", 3), (platinum.Title, platinum.Count));
			// Intents started earlier are counted and skipped, so only those the tap causes are
			// searched.
			var intents = Android.App.Application.StartedIntents.Count;
			Tap(sponsors.ItemSelectedCommand, platinum[1]);
			// The tap first asks for confirmation; only after it does a started intent carry the
			// sponsor's Url as its data.
			Alert("Continue to sponsors web page?");
			Until(() => Android.App.Application.StartedIntents.Skip(intents).Any(i => i.Data?.ToString() == platinum[1].Url), "the sponsor's web page");

			Show(() => App.Context.RootPage.NavigateTo(new QandAView()));
			var all = Page<AllQuestionsView>();
			// AllQuestionsView sits inside the QandAView tabs; the second tab is the user's own
			// questions.
			var qanda = (QandAView)all.Parent;
			var mine = (MyQuestionsView)qanda.Children[1];
			// Before anything is asked, the own list is empty and its noQuestions label shows.
			Assert.True(mine.FindByName<Label>("noQuestions").IsVisible);
			var fab = Fab(all);
			OnMain(() => fab.PerformClick());
			var ask = ViewModel<AskQuestionViewModel>(Page<AskQuestionView>());
			// The Guid keeps the text unique, so the checks find this run's question among any
			// others on the server.
			var text = "Tabs? " + Guid.NewGuid();
			OnMain(() => ask.Question = text);
			Tap(ask.SendQuestionCommand);
			OnMain(() => qanda.CurrentPage = mine);
			Page<MyQuestionsView>();
			// After switching to its tab, the own list must hold exactly this question, read
			// through its ItemsSource.
			Until(() => ((IEnumerable<QuestionItemViewModel>)mine.FindByName<ListView>("QuestionList").ItemsSource).Single().Model.Question == text, "my question");
			Assert.False(mine.FindByName<Label>("noQuestions").IsVisible);
			// The all-questions tab shows the new question first.
			Assert.Equal(text, ViewModel<AllQuestionsViewModel>(all).Questions.First().Model.Question);

			// Each target maps to the title its sign-in page must carry; Scan gets Badge.
			var pages = new Dictionary<SocialTarget, string> { [SocialTarget.Facebook] = "Facebook", [SocialTarget.Twitter] = "Twitter", [SocialTarget.Linkedin] = "LinkedIn", [SocialTarget.Scan] = "Badge" };
			foreach (var page in pages)
			{
				OnMain(() => App.Context.RootPage.PushSocialLoginPage(new SocialAlternative { TargetType = page.Key }));
				Until(() => Shown is SocialLoginView shown && shown.Title == page.Value, page.Value + " sign-in");
				// Each sign-in page is popped again so the next push starts from the root page.
				Show(() => App.Context.RootPage.Navigation.PopModalAsync());
			}
			// A fresh TestOAuthViewModel's command is enough to open the Facebook sign-in page.
			Tap(new TestOAuthViewModel().StartAuthCommand);
			Page<FacebookLoginView>();

			// Built on the main thread; it first shows the empty view and hides the list.
			var contacts = OnMain(() => new ContactsViewModel());
			Assert.True(contacts.NoContactsViewVisible && !contacts.ContactsListVisible);
			OnMain(() =>
			{
				App.Context.Storage.Upsert(new Contact { ConferenceId = 1 });
				App.Context.Storage.Upsert(new Contact { ConferenceId = 2 });
				// The two contacts differ in ConferenceId; the ContactAdded message makes the view
				// model reload, after which the list holds exactly one of them.
				MessagingCenter.Send(App.Context, "ContactAdded");
			});
			// No wait comes before these checks, so they rely on the reload having finished within
			// the MessagingCenter send inside OnMain.
			Assert.Single(contacts.ContactsList);
			Assert.True(contacts.ContactsListVisible && !contacts.NoContactsViewVisible);
		}

		[Fact]
		public void Push_message_alerts_in_the_foreground_also_notifies_in_the_background_and_one_missed_at_login_shows_at_start()
		{
			// On the login page no alert can show: the message is saved and notified, and the next start shows it once.
			Launch();
			Page<LoginView>();
			// Notifications posted before are counted so only new ones are searched.
			var posted = NotificationManagerCompat.Posted.Count;
			// A broadcast with the GCM receive action and a message extra is how the push reaches
			// the app.
			Xamarin.Forms.Forms.Context.SendBroadcast(new Intent(Gcm.GcmClient.ActionReceive).PutExtra("message", "Missed: lunch at noon"));
			Until(() => NotificationManagerCompat.Posted.Skip(posted).Any(p => p.Notification.ContentText == "Missed: lunch at noon"), "the missed message notified");

			Enter();
			posted = NotificationManagerCompat.Posted.Count;
			Xamarin.Forms.Forms.Context.SendBroadcast(new Intent(Gcm.GcmClient.ActionReceive).PutExtra("message", "Doors open"));
			Alert("Doors open");
			// In the foreground the message is only alerted: the posted count is unchanged.
			Assert.Equal(posted, NotificationManagerCompat.Posted.Count);

			// While paused the app posts a notification whose content intent targets MainActivity,
			// and the alert still comes.
			Android.App.Application.PauseCurrent();
			Xamarin.Forms.Forms.Context.SendBroadcast(new Intent(Gcm.GcmClient.ActionReceive).PutExtra("message", "Keynote moved"));
			var notification = Until(() => NotificationManagerCompat.Posted.Skip(posted).Select(p => p.Notification).FirstOrDefault(), "a notification");
			Assert.Equal(("Keynote moved", typeof(MainActivity)), (notification.ContentText, notification.ContentIntent.Intent.ComponentType));
			Alert("Keynote moved");
			Android.App.Application.ResumeCurrent();

			// Dialogs shown so far are counted so only those after the relaunch are searched.
			var shown = AlertDialog.Shown.Count;
			Launch();
			Until(() => AlertDialog.Shown.Skip(shown).Any(d => d.Message == "Missed: lunch at noon"), "the saved message");
			// push.txt in the Personal folder holds the message missed at login; it must be
			// emptied once that message is shown.
			Until(() => File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "push.txt")) == "", "push.txt cleared");
		}

		[Fact]
		public void Resume_replaces_the_hub_connection()
		{
			Enter();
			// The current hub is kept to compare: after pause and resume the app holds a different
			// one, the old one's connection is dropped to null, and the new one reaches Connected.
			var hub = App.Context._signalR;
			Android.App.Application.PauseCurrent();
			Android.App.Application.ResumeCurrent();
			Until(() => App.Context._signalR != hub && hub.connection == null, "a new hub connection");
			Until(() => App.Context._signalR.connection?.State == Microsoft.AspNet.SignalR.Client.ConnectionState.Connected, "the new connection started");
		}

		[Fact]
		public void Android_providers_run_through_DependencyService()
		{
			Enter();
			var dialog = DependencyService.Get<IDialogService>();
			dialog.ShowLoading("Saving...");
			// ShowLoading puts up a status that is not a toast, Toast then makes the current one a
			// toast, and HideLoading leaves none.
			Assert.Equal(("Saving...", false), (AndHUD.Shared.Current.Status, AndHUD.Shared.Current.IsToast));
			dialog.Toast("Saved");
			Assert.True(AndHUD.Shared.Current.IsToast);
			dialog.HideLoading();
			Assert.Null(AndHUD.Shared.Current);

			// The click sound must be the last one played, and Held must be the same after the
			// click as before it.
			var held = MediaPlayer.Held;
			DependencyService.Get<IAudioPlayer>().PlayClick();
			Assert.Equal((Resource.Raw.Click_sound, held), (MediaPlayer.Played.Last(), MediaPlayer.Held));

			var ticks = 0;
			var timer = DependencyService.Get<INativeTimer>();
			// The handler may run off the test thread, so the count is raised with Interlocked and
			// read with Volatile.
			timer.TimerElapsed += (s, e) => Interlocked.Increment(ref ticks);
			timer.StartTimer(1);
			Until(() => Volatile.Read(ref ticks) > 0, "the timer");
			// Stopped so the timer does not keep firing once the check has passed.
			timer.StopTimer();

			// The first file of activity 10 as the server lists it; Result blocks until the call
			// returns.
			var file = Http.GetFromJsonAsync<JsonArray>("api/events/1/activities/10/files").Result[0];
			var intents = Android.App.Application.StartedIntents.Count;
			OnMain(() => DependencyService.Get<IFileManager>().DownloadFileAndOpenFile((string)file["Url"], (string)file["Name"]));
			var opened = Until(() => Android.App.Application.StartedIntents.Skip(intents).FirstOrDefault(i => i.Action == Intent.ActionView), "the file opened");
			var local = new Uri(opened.Data.ToString()).LocalPath;
			Assert.Equal(("keynote-notes.txt", "*/*"), (Path.GetFileName(local), opened.Type));
			Assert.Equal("Apps everywhere: notes from the keynote.\n", File.ReadAllText(local));

			var photo = Photo();
			var compressor = DependencyService.Get<IImageCompressor>();
			// Compressing the avatar must give a non-empty result.
			Assert.NotEmpty(compressor.CompressProfileAvatar(photo).Result);
			var moved = compressor.MoveToUploadFolder(photo, File.OpenRead(photo)).Result;
			// The upload folder gets the file and the original path no longer exists.
			Assert.True(File.Exists(moved) && !File.Exists(photo));

			var text = DependencyService.Get<ISaveAndLoad>();
			text.SaveText("note.txt", "Room A after lunch");
			// SaveText and LoadText round-trip the text under the same file name.
			Assert.Equal("Room A after lunch", text.LoadText("note.txt"));

			using (var db = DependencyService.Get<IDatabaseConnectionProvider>().GetConnection())
			{
				// The database lives in the Personal folder under a fixed name and holds exactly
				// one user, the signed-in one; using closes the connection afterwards.
				Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ixvoveldatabase.db3"), db.DatabasePath);
				Assert.Equal(App.Context.CurrentUser.UserId, db.Table<CytazoUser>().Single().UserId);
			}
		}

		[Fact]
		public void Registered_renderers_run_on_the_elements_shown()
		{
			Launch();
			var email = Page<LoginView>().FindByName<LoginEntry>("emailEntry");
			// On the login page the entry renderer centres its text.
			Assert.Equal(Android.Views.GravityFlags.Center, Renderer<LoginEntryRenderer>(email).Control.Gravity);

			var root = Enter();
			// Enter returns the root page; its drawer renderer does not fit system windows.
			Assert.False(Renderer<NavDrawerRenderer>(root).FitsSystemWindows);
			// The toolbar is the navigation renderer's first child; this same instance is watched
			// as Agenda opens, its shadow going from 8 over Home to 0 over the tabs.
			var toolbar = (Android.Support.V7.Widget.Toolbar)Renderer<NavigationPageRendererC>(root.Detail).GetChildAt(0);
			Until(() => toolbar.Elevation == 8, "the bar's shadow over Home");

			var profile = Open<ProfileView>("You");
			var entry = Renderer<LoginEntryRenderer>(All(profile).OfType<LoginEntry>().First()).Control;
			// The same renderer on the profile page leaves entries without a background and not
			// centred, unlike on the login page.
			Assert.True(entry.Background == null && entry.Gravity != Android.Views.GravityFlags.Center);
			Assert.NotNull(Renderer<CustomFontLabelRenderer>(All(profile).OfType<FontLabel>().First()).Control.Typeface);
			// Only that the round image renderer gets attached is checked.
			Renderer<RoundImageRenderer>(All(profile).OfType<RoundCachedImage>().Single());

			var agenda = Open<SessionsView>("Agenda").Parent;
			Until(() => toolbar.Elevation == 0, "no shadow over the tabs");
			var tabs = (Android.Support.Design.Widget.TabLayout)Renderer<TabRenderer>(agenda).GetChildAt(0);
			var style = App.Context.CurrentConference.Style;
			// The tab layout takes NavBarColor as background and DrawerBackgroundColor for the
			// selected indicator, compared as packed ints.
			Assert.Equal((Argb(style.NavBarColor), Argb(style.DrawerBackgroundColor)), ((int)tabs.BackgroundColor, (int)tabs.SelectedTabIndicatorColor));

			var places = Open<LocationsView>("Places");
			// The map's renderer must have created its native control.
			Assert.NotNull(Renderer<DisposeMapRenderer>(places.FindByName<CustomMap>("map")).Control);

			Show(() => App.Context.NavigateToModalPage(new AskQuestionView()));
			var editor = Renderer<CustomEditorRenderer>(Page<AskQuestionView>().FindByName<CustomEditor>("edit")).Control;
			// The editor's placeholder text shows as the native hint.
			Assert.Equal("What are you wondering about?", editor.Hint);
		}
	}
}
