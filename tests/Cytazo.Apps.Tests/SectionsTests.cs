// The menu and its sections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using AndroidHUD;
using Cytazo.Apps.Models;
using Cytazo.Apps.ViewModels;
using Cytazo.Apps.Views;
using Cytazo.Apps.Views.CustomViews;
using Plugin.ExternalMaps;
using Refractored.XamForms.PullToRefresh;
using Xamarin.Forms;
using Xunit;
using Platform = Xamarin.Forms.Platform.Android.Platform;

namespace Cytazo.Apps.Tests
{
	/// <summary>
	/// Opens sections from the menu with Open and checks them against the test server's data; the
	/// private helpers at the end find views, tap list rows as the list would and read what a page
	/// shows.
	/// </summary>
	public class SectionsTests : AppTest
	{
		[Fact]
		public void Menu_entries_open_their_pages_and_the_tapped_one_is_selected()
		{
			Enter();
			// The menu view model is the binding context of the root page's master.
			var menu = (MenuViewModel)((RootPage)Application.Current.MainPage).Master.BindingContext;
			// Waits until the menu entries are loaded.
			Until(() => menu.MenuItems, "the menu entries");
			Assert.Equal(new[] { "Home", "Agenda", "Speakers", "Places", "Visitors", "Information", "Q & A", "You" }, menu.MenuItems.Select(i => i.Title));

			var pages = new[] { ("Agenda", typeof(SessionsView)), ("Speakers", typeof(SpeakersView)), ("Places", typeof(LocationsView)),
				("Visitors", typeof(VisitorsView)), ("Information", typeof(InformationView)), ("Q & A", typeof(AllQuestionsView)),
				("You", typeof(ProfileView)), ("Home", typeof(SocialFeedView)) };
			// Each entry is opened, then the wait needs both the right page type shown and the
			// drawer closed.
			foreach (var (entry, type) in pages)
			{
				Open<Page>(entry);
				Until(() => type.IsInstanceOfType(Shown) && !((RootPage)Application.Current.MainPage).IsPresented, entry + "'s page");
				// Read on the main thread; exactly one entry, the one just opened, is bold and
				// coloured #E91E63.
				var bold = OnMain(() => menu.MenuItems.Where(i => i.FontAttr == FontAttributes.Bold).ToList());
				Assert.Equal(entry, Assert.Single(bold).Title);
				Assert.Equal(Color.FromHex("#E91E63"), bold[0].TextColor);
			}
		}

		[Fact]
		public void Home_shows_upcoming_favourites_and_tweets_and_a_failed_search()
		{
			var now = DateTime.UtcNow;
			// Five statuses: a plain tweet, a newer one with a photo, a retweet of the first, a
			// possibly sensitive one and one on another hashtag. Only the first two are listed,
			// newest first, so retweets, sensitive ones and other hashtags are dropped, while the
			// hashtag matches whatever its case.
			var statuses = Temp("statuses.json", JsonSerializer.Serialize(new object[] {
				Tweet(1, "Keynote starts #cytazodev", now.AddHours(-2), "Ann"),
				new { StatusID = 2, Text = "Great panel #CytazoDev", CreatedAt = now.AddHours(-1), User = Who("Bob"),
					Entities = new { MediaEntities = new[] { new { MediaUrlHttps = "https://example.com/panel.jpg" } } } },
				new { StatusID = 3, Text = "RT Keynote starts #cytazodev", CreatedAt = now, User = Who("Cid"), RetweetedStatus = new { StatusID = 1, User = Who("Ann") } },
				new { StatusID = 4, Text = "Spoiler #cytazodev", CreatedAt = now, User = Who("Dan"), PossiblySensitive = true },
				Tweet(5, "Another event #otherconf", now, "Eve") }));
			// The app reads its tweets from this file; the finally clears the variable for the
			// other tests.
			Environment.SetEnvironmentVariable("CYTAZO_STATUSES_FILE", statuses);
			try
			{
				Enter();
				var home = Page<SocialFeedView>();
				var vm = ViewModel<SocialFeedViewModel>(home);
				// Waits until the list holds at least one tweet.
				var tweets = Until(() => home.FindByName<ListView>("tweetList").ItemsSource?.Cast<TweetPCL>().ToList() is { Count: > 0 } t ? t : null, "tweets");
				Assert.Equal(new[] { "Bob", "Ann" }, tweets.Select(t => t.Name));
				// SubtitleDisplay is @ plus the lower-case screen name; Image holds the profile
				// image URL, given as http and shown as https.
				Assert.Equal("@bob", tweets[0].SubtitleDisplay);
				Assert.True(tweets[0].HasImage);
				Assert.Equal("https://example.com/ann.png", tweets[1].Image);
				Assert.Equal("Tweets - #cytazodev", vm.TweetHeader);
				// Nothing is starred yet and there are no announcements, so the empty text shows.
				Until(() => vm.NoUpcoming && vm.NoAnnouncements, "no upcoming favourites and no announcements");
				Assert.Contains("No upcoming favourites...", Texts(home));

				Star(Open<SessionsView>("Agenda"), 10, 11);
				home = Open<SocialFeedView>("Home");
				vm = ViewModel<SocialFeedViewModel>(home);
				Until(() => !vm.LoadingUpcoming && vm.UpcomingActivities.Count > 0, "the upcoming favourites");
				// Both are favourites but only 11 is upcoming; 10 is the session the Current tab
				// lists as running.
				Assert.Equal(new[] { 11 }, home.FindByName<ListView>("upcomingList").ItemsSource.Cast<ConferenceActivity>().Select(a => a.ActivityId));

				// Broken JSON makes the pull to refresh fail: error state, no tweets and the
				// failure text.
				File.WriteAllText(statuses, "{ not statuses");
				Tap(Find<PullToRefreshLayout>(home).RefreshCommand);
				Until(() => vm.SocialError && !vm.IsBusy, "the tweets' error state");
				Assert.Empty(vm.Tweets);
				Assert.Contains("Failed to load tweets...", Texts(home));
			}
			finally
			{
				Environment.SetEnvironmentVariable("CYTAZO_STATUSES_FILE", null);
			}
		}

		// In a zone where session 10's local day is not its UTC day, so grouping by any other day shows.
		[Fact]
		public void Agenda_groups_sessions_by_local_day_and_the_filter_hides_ended_ones()
		{
			Enter();
			var zone = Environment.GetEnvironmentVariable("TZ");
			// Picks the zone furthest from UTC on the side that moves the local day: Etc/GMT-14 is
			// UTC+14 and Etc/GMT+12 is UTC-12, the POSIX sign being reversed. At UTC 15:00 the
			// hour read is 14, so UTC+14 gives 05:00 the next day; at UTC 05:00 the hour is 4, so
			// UTC-12 gives 17:00 the day before.
			Environment.SetEnvironmentVariable("TZ", DateTime.UtcNow.AddMinutes(-30).Hour >= 12 ? "Etc/GMT-14" : "Etc/GMT+12");
			// TimeZoneInfo caches the local zone; clearing it makes the new TZ take effect, and
			// the finally does the same after restoring it.
			TimeZoneInfo.ClearCachedData();
			try
			{
				var agenda = Open<SessionsView>("Agenda");
				var list = agenda.FindByName<ListView>("ActivitiesList");
				// Waits until the grouped list holds all four sessions.
				var groups = Groups<SessionsViewModel.GroupedActivities>(list, 4);
				Assert.Equal(new[] { 13, 10, 11, 12 }, groups.SelectMany(g => g).Select(a => a.ActivityId));
				// Distinct titles mean one group per day, and every session's local date must
				// equal its group's title.
				Assert.Equal(groups.Count, groups.Select(g => g.Title).Distinct().Count());
				foreach (var group in groups)
					Assert.All(group, a => Assert.Equal(a.StartTime.LocalDateTime.ToString("MMMM dd"), group.Title));
				// BySpeakers joins the session's speakers with a comma and a space.
				Assert.Equal("Erik Berg, Sara Holm", groups.SelectMany(g => g).Single(a => a.ActivityId == 11).BySpeakers);

				OnMain(() => ((IMenuItemController)agenda.ToolbarItems.Single(t => t.Text == "Filter")).Activate());
				// The filter opens a CardPage whose switch starts on.
				var toggle = Until(() => Shown is NControl.Controls.CardPage card ? Find<Switch>(card) : null, "the filter card");
				Assert.True(toggle.IsToggled);
				OnMain(() => toggle.IsToggled = false);
				// Switched off, session 13 is left out and three remain; on again brings back
				// four.
				Assert.Equal(new[] { 10, 11, 12 }, Groups<SessionsViewModel.GroupedActivities>(list, 3).SelectMany(g => g).Select(a => a.ActivityId));
				OnMain(() => toggle.IsToggled = true);
				Groups<SessionsViewModel.GroupedActivities>(list, 4);
				// Quick toggles overlap their renders; each render publishes its own whole list.
				var renders = 0;
				((SessionsViewModel)agenda.BindingContext).PropertyChanged += (s, e) => renders += e.PropertyName == "SortedActivities" ? 1 : 0;
				// Four flips in one main-thread pass end with the switch on again; each flip must
				// publish once, and the last list must still be complete, speakers included.
				OnMain(() => { for (var i = 0; i < 4; i++) toggle.IsToggled = !toggle.IsToggled; });
				Until(() => renders == 4, "four renders");
				Assert.Equal("Erik Berg, Sara Holm", Groups<SessionsViewModel.GroupedActivities>(list, 4).SelectMany(g => g).Single(a => a.ActivityId == 11).BySpeakers);
				// Closes the filter card and waits for the pop to finish.
				OnMain(() => Application.Current.MainPage.Navigation.PopModalAsync()).Wait();

				// Tapping session 11 opens its page.
				TapRow(list, o => ((ConferenceActivity)o).ActivityId == 11);
				Assert.Equal(11, ViewModel<SessionViewModel>(Page<SessionView>()).Activity.ActivityId);
			}
			finally
			{
				Environment.SetEnvironmentVariable("TZ", zone);
				TimeZoneInfo.ClearCachedData();
			}
		}

		[Fact]
		public void Favorites_are_grouped_by_day_and_Current_lists_the_running_session()
		{
			Enter();
			var agenda = Open<SessionsView>("Agenda");
			// 11 is starred before 10, yet the groups below put 10 first.
			Star(agenda, 11, 10);
			var tabs = (SessionsTabbedPage)agenda.Parent;
			// Quick taps on a star, off and on, overlap the favourites' renders; each publishes its own whole list.
			TapRow(agenda.FindByName<ListView>("ActivitiesList"), o => ((ConferenceActivity)o).ActivityId == 10);
			var session = Page<SessionView>();
			var renders = 0;
			((FavouriteSessionsView)tabs.Children[1]).ViewModel.PropertyChanged += (s, e) => renders++;
			// Four activations turn the star off, on, off and on, leaving 10 a favourite; each
			// must render once.
			OnMain(() => { for (var i = 0; i < 4; i++) ((IMenuItemController)session.ToolbarItems.Single(t => t.Text == "favorite")).Activate(); });
			Until(() => renders == 4, "four renders");
			OnMain(() => session.Navigation.PopAsync()).Wait();

			OnMain(() => tabs.CurrentPage = tabs.Children[1]);
			var favourites = Page<FavouriteSessionsView>();
			var groups = Groups<FavouritesSessionsViewModel.GroupedActivities>(favourites.FindByName<ListView>("ActivitiesList"), 2);
			// One group per day, 10's day first, each holding a single favourite.
			Assert.Equal(new[] { new[] { 10 }, new[] { 11 } }, groups.Select(g => g.Select(a => a.ActivityId).ToArray()));
			Assert.All(groups, g => Assert.Equal(g[0].StartTime.LocalDateTime.ToString("MMMM dd"), g.Title));

			OnMain(() => tabs.CurrentPage = tabs.Children[2]);
			var current = Page<CurrentActivities>();
			var list = Find<ListView>(current);
			// Refreshing the Current tab lists only the running session, 10.
			Tap(list.RefreshCommand);
			Assert.Equal(new[] { 10 }, list.ItemsSource.Cast<ConferenceActivity>().Select(a => a.ActivityId));
			// Taps the first row, whatever it holds.
			TapRow(list, o => true);
			Assert.Equal(10, ViewModel<SessionViewModel>(Page<SessionView>()).Activity.ActivityId);
		}

		[Fact]
		public void Speakers_are_grouped_and_a_speaker_page_opens_their_session()
		{
			Enter();
			var list = Open<SpeakersView>("Speakers").FindByName<ListView>("SpeakersList");
			var groups = OnMain(() => list.ItemsSource.Cast<SpeakersViewModel.GroupedSpeakers>().ToList());
			// Speakers are grouped by the first letter of their name, groups and names in
			// alphabetical order.
			Assert.Equal(new[] { "A", "E", "S" }, groups.Select(g => g.Title));
			Assert.Equal(new[] { "Anna Lind", "Erik Berg", "Sara Holm" }, groups.SelectMany(g => g).Select(s => s.FullName));

			TapRow(list, o => ((Speaker)o).FullName == "Erik Berg");
			var speaker = Page<SpeakerView>();
			// The page title is the speaker's full name, and the page shows title with company,
			// the handle, a heading in capitals and the bio.
			Assert.Equal("Erik Berg", speaker.Title);
			var texts = Texts(speaker);
			foreach (var text in new[] { "Developer, Contoso", "@erikberg", "SESSIONS BY ERIK BERG", "Writes shared code for a living." })
				Assert.Contains(text, texts);
			var sessions = Find<ListView>(speaker);
			// This speaker's three sessions, in this order.
			Assert.Equal(new[] { 13, 11, 12 }, sessions.ItemsSource.Cast<ConferenceActivity>().Select(a => a.ActivityId));
			TapRow(sessions, o => ((ConferenceActivity)o).ActivityId == 12);
			Assert.Equal(12, ViewModel<SessionViewModel>(Page<SessionView>()).Activity.ActivityId);
		}

		[Fact]
		public void Places_pin_the_located_places_and_a_tap_navigates_there()
		{
			Enter();
			var locations = Open<LocationsView>("Places");
			// Single requires exactly one pin, the located place, with its label and coordinates.
			var pin = Assert.Single(Find<CustomMap>(locations).Pins);
			Assert.Equal(("Main Hall", 59.3326, 18.0649), (pin.Label, pin.Position.Latitude, pin.Position.Longitude));

			var tabs = (PlacesTabbedPage)locations.Parent;
			OnMain(() => tabs.CurrentPage = tabs.Children[1]);
			var list = Find<ListView>(Page<EventsView>());
			Assert.Equal(new[] { "Main Hall" }, list.ItemsSource.Cast<Place>().Select(p => p.Title));
			int asked;
			// The requests list is read under its own lock both for the count before the tap and
			// in the wait after it.
			lock (ExternalMapsImplementation.Requests)
				asked = ExternalMapsImplementation.Requests.Count;
			TapRow(list, o => true);
			var request = Until(() => { lock (ExternalMapsImplementation.Requests) return ExternalMapsImplementation.Requests.Skip(asked).FirstOrDefault(); }, "a maps request");
			// The maps request carries the place's name and coordinates.
			Assert.Equal(("Main Hall", 59.3326, 18.0649), (request.Name, request.Latitude, request.Longitude));
		}

		[Fact]
		public void Visitors_are_grouped_by_letter_without_nameless_users_and_a_failure_is_said()
		{
			// A server of its own, where the attendee is at first the only one.
			StartServer(Path.Combine(AppContext.BaseDirectory, "events.json"));
			Enter();
			var alone = Open<VisitorsView>("Visitors");
			var vm = ViewModel<VisitorsViewModel>(alone);
			// Waits for the download to finish.
			Until(() => !vm.SpinnerLoading, "the visitors' download");
			// Alone on this server, the attendee sees the no-visitors text.
			Assert.Contains("No other visitor has updated their profile yet :(", Texts(alone));

			var bea = Named("bea Lowercase", Account()).UserId;
			var carl = Named("Carl Other", Account()).UserId;
			Account();
			var token = App.Context.CurrentUser.Token;
			// An expired token makes the download fail; another section is opened first so
			// Visitors loads afresh.
			OnMain(() => App.Context.CurrentUser.Token = "expired");
			Open<InformationView>("Information");
			var visitors = Open<VisitorsView>("Visitors");
			vm = ViewModel<VisitorsViewModel>(visitors);
			Until(() => !vm.SpinnerLoading, "the visitors' download");
			Assert.Contains("Failed to download visitors...", Texts(visitors));

			OnMain(() => App.Context.CurrentUser.Token = token);
			Open<InformationView>("Information");
			visitors = Open<VisitorsView>("Visitors");
			vm = ViewModel<VisitorsViewModel>(visitors);
			Until(() => !vm.LoadingVisitors, "the visitors");
			var groups = OnMain(() => Find<ListView>(visitors).ItemsSource.Cast<VisitorsViewModel.GroupedVisitors>().ToList());
			// The lower-case name is listed under B, the user made without a name is left out, and
			// the signed-in user is not listed; groups come in letter order.
			Assert.Equal(new[] { ("B", bea), ("C", carl) }, groups.SelectMany(g => g.Select(u => (g.Title, u.Id))));
		}

		[Fact]
		public void Information_shows_the_events_title_dates_and_description()
		{
			Enter();
			var texts = Texts(Open<InformationView>("Information"));
			var conference = JsonNode.Parse(Http.GetStringAsync("api/events/1").Result);
			// Dates show in local time as day and short month for the start, then day, short month
			// and year for the end.
			var when = ((DateTimeOffset)conference["StartDate"]).LocalDateTime.ToString("d MMM") + " - " + ((DateTimeOffset)conference["EndDate"]).LocalDateTime.ToString("d MMM yyyy");
			// The page's visible texts are exactly title, dates and description, in that order.
			Assert.Equal(new[] { "Cytazo Dev Days", when, "Three days of talks on mobile apps and the cloud." }, texts);
		}

		[Fact]
		public void QandA_lists_the_questions_and_asks_one()
		{
			Enter();
			var qa = Open<AllQuestionsView>("Q & A");
			var vm = ViewModel<AllQuestionsViewModel>(qa);
			Until(() => !vm.LoadingQuestions, "the questions");
			var stored = Faq().Count;
			// The server's count decides which of the empty text and the list show.
			Assert.Equal((stored == 0, stored > 0, stored), (vm.NoQuestions, vm.ShowList, vm.Questions.Count));

			var fab = Fab(qa);
			OnMain(() => fab.PerformClick());
			var ask = Page<AskQuestionView>();
			var send = ask.ToolbarItems.Single(t => t.Text == "Send").Command;
			var shown = AndHUD.Shown.Count;
			Tap(send);
			// An empty question is refused with a toast and nothing is sent.
			Until(() => AndHUD.Shown.Skip(shown).Any(h => h.IsToast && h.Status == "Question is empty"), "the empty question refused");

			// A question that the server refuses (401) is said to have failed, and the page stays.
			var (question, token) = ("Is there coffee? " + Guid.NewGuid(), App.Context.CurrentUser.Token);
			// The text and an expired token are set together, so the server refuses the send.
			OnMain(() => { ask.FindByName<Editor>("edit").Text = question; App.Context.CurrentUser.Token = "expired"; });
			Tap(send);
			Until(() => AndHUD.Shown.Skip(shown).Any(h => h.IsToast && h.Status == "Error"), "the refused question said");
			// After the failure the ask page is still the one shown.
			Assert.Same(ask, Shown);
			OnMain(() => App.Context.CurrentUser.Token = token);
			Tap(send);
			Page<AllQuestionsView>();
			// Sent again with a valid token, the page closes and the new question heads the list.
			Until(() => vm.ShowList && vm.Questions[0].Model.Question == question, "the new question on top");
			Assert.Contains(Faq(), q => (string)q["Question"] == question);
		}

		[Fact]
		public void QandA_failure_offers_Retry_and_votes_follow_their_rules()
		{
			Enter();
			var (question, other) = ("Where is lunch? " + Guid.NewGuid(), "Where is dinner? " + Guid.NewGuid());
			// Two questions are posted straight to the server before the section opens.
			Json(Call(HttpMethod.Post, "api/events/1/faq", App.Context.CurrentUser.Token, new { Question = question }));
			Json(Call(HttpMethod.Post, "api/events/1/faq", App.Context.CurrentUser.Token, new { Question = other }));
			var token = App.Context.CurrentUser.Token;
			OnMain(() => App.Context.CurrentUser.Token = "expired");
			var qa = Open<AllQuestionsView>("Q & A");
			var vm = ViewModel<AllQuestionsViewModel>(qa);
			// With the expired token the load fails and the failure text shows.
			Until(() => vm.Failed, "the failed state");
			Assert.Contains("Something went wrong..", Texts(qa));

			OnMain(() => App.Context.CurrentUser.Token = token);
			// The page's first button retries; with the token back the list loads.
			Tap(Find<Button>(qa).Command);
			var item = Until(() => vm.ShowList ? vm.Questions.FirstOrDefault(q => q.Model.Question == question) : null, "the questions after Retry");

			// The row's up arrow, rating and down arrow.
			var row = Row(qa, item);
			var votes = new List<(string, Color, Color)>();
			// Taps down, up, up, down, down, up. Traced: down at 0 does nothing; up gives 1 with
			// the up arrow in accent; a second up changes nothing; down gives 0 with the down
			// arrow in accent; another down stays at 0; up gives 1 again. The arrow of the vote
			// cast is accent, the other grey.
			foreach (var arrow in new[] { row[5], row[3], row[3], row[5], row[5], row[3] })
			{
				Tap(((TapGestureRecognizer)arrow.GestureRecognizers.Single()).Command);
				votes.Add(OnMain(() => (row[4].Text, row[3].TextColor, row[5].TextColor)));
			}
			var (accent, grey) = (Color.FromHex(App.Context.CurrentConference.Style.Accent1), Color.FromHex("#66000000"));
			Assert.Equal(new[] { ("0", grey, grey), ("1", accent, grey), ("1", accent, grey), ("0", grey, accent), ("0", grey, accent), ("1", accent, grey) }, votes);
			// The other question's rating stays untouched.
			Assert.Equal("0", Row(qa, vm.Questions.Single(q => q.Model.Question == other))[4].Text);
		}

		[Fact]
		public void You_edits_and_saves_the_profile_and_takes_a_new_photo()
		{
			var photo = Temp("photo.jpg", Jpeg);
			Enter("Pat Profile");
			var you = Open<ProfileView>("You");
			var vm = ViewModel<ProfileViewModel>(you);
			// At first the view shows the name Enter was given, the account's email and the
			// default avatar.
			Assert.Equal(("Pat Profile", App.Context.CurrentUser.Email, "Avatar.png"), (vm.Name, vm.Email, vm.ProfileImageSource));
			Assert.Equal(new[] { "Cytazo Dev Days" }, you.FindByName<ListView>("confList").ItemsSource.Cast<Conference>().Select(c => c.Title));

			var fab = Fab(you);
			// The floating button both enters and leaves edit mode, so one action serves for both.
			Action edit = () => OnMain(() => fab.PerformClick());
			edit();
			Until(() => vm.EditMode, "edit mode");
			// In edit mode the icon is the check; after saving it is the pencil again.
			Assert.Equal("Done_Check.png", you.FindByName<FloatingActionButtonView>("fab").ImageName);
			// Entries are keyed by placeholder; ToDictionary throws if two share one.
			var entries = All(you).OfType<Entry>().ToDictionary(e => e.Placeholder);
			OnMain(() => entries["Name"].Text = "");
			var shown = AndHUD.Shown.Count;
			edit();
			// An empty name is refused with a toast and edit mode stays on.
			Until(() => AndHUD.Shown.Skip(shown).Any(h => h.IsToast && h.Status == "Name is missing"), "the missing name refused");
			Assert.True(vm.EditMode);

			OnMain(() => { entries["Name"].Text = "Pat Renamed"; entries["Company"].Text = "Contoso"; entries["Title"].Text = "Developer"; });
			edit();
			Until(() => !vm.EditMode, "the profile saved");
			Assert.Equal("EditIcon.png", you.FindByName<FloatingActionButtonView>("fab").ImageName);
			var user = App.Context.CurrentUser.UserId;
			// Local storage is updated at once; the server profile is polled until the new title
			// arrives.
			Assert.Equal("Pat Renamed", App.Context.Storage.GetItem<CytazoUser>(App.Context.CurrentUser.UserDbId).Name);
			var profile = Until(() => Profile(user) is { } p && (string)p["Title"] == "Developer" ? p : null, "the profile on the server");
			Assert.Equal(("Pat Renamed", "Contoso"), ((string)profile["Name"], (string)profile["Company"]));
			// After a relaunch the profile shows the saved values.
			Launch();
			vm = ViewModel<ProfileViewModel>(you = Open<ProfileView>("You"));
			Assert.Equal(("Pat Renamed", "Contoso", "Developer"), (vm.Name, vm.Company, vm.Title));

			Environment.SetEnvironmentVariable("CYTAZO_PHOTO_FILE", photo);
			try
			{
				ChangePhoto(you, "Take Photo");
				// Taking a photo uploads it: the avatar becomes an http URL, the same on the
				// server and in storage, and that URL returns the very bytes written.
				var url = Until(() => vm.ProfileImageSource.StartsWith("http") ? vm.ProfileImageSource : null, "the new avatar");
				Assert.Equal(url, (string)Profile(user)["AvatarUrl"]);
				Assert.Equal(url, App.Context.Storage.GetItem<CytazoUser>(App.Context.CurrentUser.UserDbId).AvatarUrl);
				Assert.Equal(Jpeg, Http.GetByteArrayAsync(url).Result);
			}
			finally
			{
				Environment.SetEnvironmentVariable("CYTAZO_PHOTO_FILE", null);
			}
		}

		[Fact]
		public void You_picks_a_photo_and_a_file_that_is_no_image_is_refused()
		{
			var photo = Temp("photo.jpg", Jpeg);
			Enter();
			var you = Open<ProfileView>("You");
			var vm = ViewModel<ProfileViewModel>(you);
			Environment.SetEnvironmentVariable("CYTAZO_PHOTO_FILE", photo);
			try
			{
				ChangePhoto(you, "Pick Photo");
				var url = Until(() => vm.ProfileImageSource.StartsWith("http") ? vm.ProfileImageSource : null, "the picked avatar");
				Assert.Equal(url, (string)Profile(App.Context.CurrentUser.UserId)["AvatarUrl"]);

				// Overwriting the file with text makes the next pick fail: an alert, the avatar
				// unchanged and IsTakingPhoto false again.
				File.WriteAllText(photo, "not an image");
				ChangePhoto(you, "Pick Photo");
				Alert("Something went wrong, failed to change image");
				Assert.Equal(url, vm.ProfileImageSource);
				Assert.False(App.Context.IsTakingPhoto);
			}
			finally
			{
				Environment.SetEnvironmentVariable("CYTAZO_PHOTO_FILE", null);
			}
		}

		// A JPEG's start and frame header (8 by 6): what the image decoder reads.
		static readonly byte[] Jpeg = { 0xFF, 0xD8, 0xFF, 0xC0, 0x00, 0x11, 0x08, 0x00, 0x06, 0x00, 0x08, 0x03, 0x01, 0x22, 0x00, 0x02, 0x11, 0x01, 0x03, 0x11, 0x01, 0xFF, 0xD9 };

		/// <summary>
		/// A status author whose screen name is the lower-case name and whose profile image is an
		/// http URL built from it.
		/// </summary>
		static object Who(string name) => new { Name = name, ScreenNameResponse = name.ToLower(), ProfileImageUrl = $"http://example.com/{name.ToLower()}.png" };

		/// <summary>
		/// A status without media, retweet or sensitivity flag.
		/// </summary>
		static object Tweet(int id, string text, DateTime at, string name) => new { StatusID = id, Text = text, CreatedAt = at, User = Who(name) };

		static string Temp(string name, object content)
		{
			var file = Path.Combine(Directory.CreateTempSubdirectory("cytazo-sections").FullName, name);
			// Byte arrays are written as they are; anything else must be a string, or the cast
			// throws.
			if (content is byte[] bytes)
				File.WriteAllBytes(file, bytes);
			else
				File.WriteAllText(file, (string)content);
			return file;
		}

		/// <summary>The labels of the question's row, as the list shows it.</summary>
		static List<Label> Row(AllQuestionsView page, QuestionItemViewModel item) => Until(() =>
			((ITemplatedItemsView<Cell>)page.FindByName<ListView>("QuestionList")).TemplatedItems
				.Where(c => c.BindingContext == item).Select(c => All(((ViewCell)c).View).OfType<Label>().ToList()).FirstOrDefault(), "the row");

		/// <summary>
		/// The first element of the type in All's order; First throws when the page has none.
		/// </summary>
		static T Find<T>(Page page) where T : Element => All(page).OfType<T>().First();

		/// <summary>The texts of the labels shown on the page (the label and all around it visible).</summary>
		static List<string> Texts(Page page) => OnMain(() => All(page).OfType<Label>()
			.Where(l => { for (Element e = l; e != page; e = e.Parent) if (!((VisualElement)e).IsVisible) return false; return true; })
			.Select(l => l.Text).Where(t => !string.IsNullOrEmpty(t)).ToList());

		/// <summary>Taps the first row of the list whose item matches, as the list view does.</summary>
		static void TapRow(ListView list, Func<object, bool> match) => OnMain(() =>
		{
			// A grouped list's items are its groups; an ungrouped list counts as one group, index
			// 0. NotifyRowTapped takes the group and the row within it: in a day-grouped agenda,
			// the first session of the second day is (1, 0).
			var groups = list.IsGroupingEnabled ? list.ItemsSource.Cast<IEnumerable>().ToList() : new List<IEnumerable> { list.ItemsSource };
			for (var g = 0; g < groups.Count; g++)
			{
				var index = groups[g].Cast<object>().ToList().FindIndex(o => match(o));
				if (index >= 0)
				{
					list.NotifyRowTapped(g, index, null);
					return;
				}
			}
			// No matching row in any group is an error rather than a silent no-op.
			throw new InvalidOperationException("No such row");
		});

		/// <summary>The day groups of an agenda list once it holds this many sessions.</summary>
		static List<T> Groups<T>(ListView list, int sessions) where T : IList<ConferenceActivity> => Until(() =>
			list.ItemsSource?.Cast<T>().ToList() is { } groups && groups.Sum(g => g.Count) == sessions ? groups : null, sessions + " sessions in the list");

		/// <summary>Makes each session a favourite with its page's star, returning to the agenda.</summary>
		static void Star(SessionsView agenda, params int[] ids)
		{
			foreach (var id in ids)
			{
				// Each id is opened from the agenda, starred, confirmed as a favourite in the
				// conference, then its page is popped and the agenda awaited before the next.
				TapRow(agenda.FindByName<ListView>("ActivitiesList"), o => ((ConferenceActivity)o).ActivityId == id);
				var session = Page<SessionView>();
				OnMain(() => ((IMenuItemController)session.ToolbarItems.Single(t => t.Text == "favorite")).Activate());
				Until(() => App.Context.CurrentConference.Activities.Single(a => a.ActivityId == id).IsFavourite, "session " + id + " a favourite");
				OnMain(() => session.Navigation.PopAsync()).Wait();
				Page<SessionsView>();
			}
		}

		static void ChangePhoto(ProfileView you, string choice)
		{
			// The round image's tap opens the sheet; its title is checked and the choice given as
			// its answer.
			Tap(Find<RoundCachedImage>(you).GestureRecognizers.OfType<TapGestureRecognizer>().Single().Command);
			var sheet = Until(() => Platform.ActionSheets.TryDequeue(out var a) ? a : null, "the photo choices");
			Assert.Equal("Change Picture", sheet.Title);
			sheet.SetResult(choice);
		}

		/// <summary>
		/// The event's questions as the server returns them for the current token.
		/// </summary>
		static JsonArray Faq() => Json(Call(HttpMethod.Get, "api/events/1/faq", App.Context.CurrentUser.Token)).AsArray();
	}
}
