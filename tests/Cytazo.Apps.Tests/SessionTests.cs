// A session opened from the agenda; its comments, favourite, rating, files, calendar, the speaker's
// questions, and the live questions and event sync.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json.Nodes;
using Android.Content;
using AndroidHUD;
using Cytazo.Apps.Models;
using Cytazo.Apps.ViewModels;
using Cytazo.Apps.Views;
using Cytazo.Apps.Views.CustomViews;
using Microsoft.AspNet.SignalR.Client;
using Plugin.Calendars;
using Xamarin.Forms;
using Xunit;
using Platform = Xamarin.Forms.Platform.Android.Platform;

namespace Cytazo.Apps.Tests
{
	public class SessionTests : AppTest
	{
		public SessionTests()
		{
			// Toast looks for a matching entry anywhere in AndHUD.Shown, so a toast left over from
			// an earlier test could satisfy it; clearing here makes each test see only its own
			// toasts.
			AndHUD.Shown.Clear();
		}

		/// <summary>
		/// Comment routes for event 1, for example Comments(10) gives
		/// "api/events/1/activities/10/comments"; an id is appended for a single comment.
		/// </summary>
		static string Comments(int activity) => $"api/events/1/activities/{activity}/comments";

		// Another attendee, acting through the server's API from their own device: their token.
		static string Other(string name) => Named(name, Account()).AccessToken;

		// The Agenda entry shows the tabbed page's All tab.
		static SessionsTabbedPage Agenda() => (SessionsTabbedPage)Open<SessionsView>("Agenda").Parent;

		/// <summary>
		/// Opens the agenda again first, for tests that need nothing else from it.
		/// </summary>
		static SessionView OpenSession(int id) => OpenSession(Agenda(), id);

		// A tap on the session in the agenda's All tab.
		static SessionView OpenSession(SessionsTabbedPage agenda, int id)
		{
			// The All tab is the tabbed page's first child, and its view model holds the grouped
			// sessions.
			var all = ((SessionsView)agenda.Children[0]).ViewModel;
			// SortedActivities is null until the agenda has loaded, hence the ?.; the groups are
			// flattened so the session is found whatever group it sits in.
			var activity = Until(() => all.SortedActivities?.SelectMany(g => g).FirstOrDefault(a => a.ActivityId == id), "session " + id);
			Tap(all.ItemSelectedCommand, activity);
			// The wait only ends on a SessionView for this id, so a session page that was shown
			// earlier can't be returned by mistake.
			return Until(() => Shown is SessionView page && page.ViewModel.Activity.ActivityId == id ? page : null, "the page of session " + id);
		}

		/// <summary>
		/// Activating a toolbar item runs the app's handler, so it is done on the main thread.
		/// </summary>
		static void Activate(ToolbarItem item) => OnMain(() => ((IMenuItemController)item).Activate());

		/// <summary>
		/// Single throws unless exactly one toolbar item has the text "favorite".
		/// </summary>
		static ToolbarItem Star(Page page) => page.ToolbarItems.Single(t => t.Text == "favorite");

		static void Toast(string text) => Until(() => AndHUD.Shown.Any(s => s.IsToast && s.Status == text), "the toast " + text);

		static void Choose(string title, string button)
		{
			// TryDequeue removes the sheet, so a later check that ActionSheets is empty only sees
			// sheets that were raised after this one.
			var sheet = Until(() => Platform.ActionSheets.TryDequeue(out var s) ? s : null, "the action sheet " + title);
			Assert.Equal(title, sheet.Title);
			// Setting the result answers the sheet as if that button were tapped.
			sheet.SetResult(button);
		}

		// The arrow of a comment's row, as the list shows it.
		static FontLabel Arrow(SessionView page, string commentId) => Until(() =>
			((ITemplatedItemsView<Cell>)page.FindByName<ListView>("list")).TemplatedItems
				.Where(c => ((ActivityComment)c.BindingContext).Id == commentId)
				.Select(c => All(((ViewCell)c).View).OfType<FontLabel>().Single()).FirstOrDefault(), "the row of comment " + commentId);

		/// <summary>
		/// The command is taken from the arrow's gesture recognizer whether or not the arrow is
		/// visible, which lets a test tap a hidden arrow and check that nothing happens.
		/// </summary>
		static void TapArrow(SessionView page, string commentId)
		{
			// Single: the arrow is expected to carry exactly one gesture recognizer.
			var tap = (TapGestureRecognizer)Arrow(page, commentId).GestureRecognizers.Single();
			Tap(tap.Command, tap.CommandParameter);
		}

		/// <summary>
		/// Raises the list's row tap for the given index without passing a cell.
		/// </summary>
		static void TapRow(ListView list, int index) => OnMain(() => list.NotifyRowTapped(index, null));

		/// <summary>
		/// Server events only reach the app once its hub connection is up, so a test waits here
		/// before it changes anything through the API that it expects to see live.
		/// </summary>
		static void WaitForHub() => Until(() => App.Context._signalR.connection?.State == ConnectionState.Connected, "the hub connection");

		[Fact]
		public void Session_page_shows_its_details_and_posts_edits_and_deletes_own_comments()
		{
			// Bob's comment exists before the app logs in, so it can only reach the page through
			// the first load of comments.
			var bob = Other("Bob Other");
			// The server's reply carries the new comment's Id, which later checks match against
			// the page's list.
			var bobs = (string)Json(Call(HttpMethod.Post, Comments(10), bob, new { Comment = "Hello from Bob" }))["Id"];
			Enter();
			var page = OpenSession(10);
			var vm = page.ViewModel;
			// The session details sit in the list's header, which may not exist yet when the page
			// first shows.
			var header = Until(() => page.FindByName<ListView>("list").HeaderElement as SessionHeaderView, "the header");
			// Label texts are read on the main thread, where the view tree is built.
			var texts = OnMain(() => All(header).OfType<Label>().Select(l => l.Text).ToList());
			foreach (var text in new[] { "Keynote: Apps everywhere", vm.Activity.When, "Main Hall", "Anna Lind", "CTO, Northwind", "Where mobile is heading.", "Rate this session", "Add to calendar", "Post a comment" })
				Assert.Contains(text, texts);
			Until(() => vm.Comments.Any(c => c.Id == bobs && c.User.Name == "Bob Other"), "Bob's comment loaded");

			// An empty comment is refused by a toast, and the post page stays open for a second
			// try.
			Tap(vm.PostCommentCommand);
			var post = ViewModel<PostCommentViewModel>(Page<PostCommentView>());
			Tap(post.SendCommand);
			Toast("Comment is empty");
			OnMain(() => post.CommentText = "My first comment");
			Tap(post.SendCommand);
			// A successful send returns to the session page.
			Page<SessionView>();
			var mine = Until(() => vm.Comments.FirstOrDefault(c => c.Comment == "My first comment"), "my comment").Id;
			// The newest comment is listed first.
			Assert.Equal(mine, vm.Comments[0].Id);
			// The arrow for edit and delete shows on one's own comments.
			Assert.True(Arrow(page, mine).IsVisible);

			TapArrow(page, mine);
			Choose("Your comment", "Edit");
			var edit = ViewModel<EditCommentViewModel>(Page<EditCommentView>());
			Assert.Equal("My first comment", edit.CommentText);
			OnMain(() => edit.CommentText = "My edited comment");
			Tap(edit.SendCommand);
			Page<SessionView>();
			Until(() => vm.Comments.Any(c => c.Id == mine && c.Comment == "My edited comment"), "my edited comment");
			// Read back with Bob's token, to show that the edit reached the server and not only
			// the page.
			Assert.Equal("My edited comment", (string)Json(Call(HttpMethod.Get, Comments(10) + "/" + mine, bob))["Comment"]);

			// A delete that the server refuses (401) is said to have failed, and the comment stays.
			var token = App.Context.CurrentUser.Token;
			// The server answers the replaced token with 401; the real token is put back once the
			// failure has been checked.
			OnMain(() => App.Context.CurrentUser.Token = "expired");
			TapArrow(page, mine);
			Choose("Your comment", "Delete");
			Toast("Failed to delete");
			Assert.Contains(vm.Comments, c => c.Id == mine);
			OnMain(() => App.Context.CurrentUser.Token = token);
			TapArrow(page, mine);
			Choose("Your comment", "Delete");
			Until(() => vm.Comments.All(c => c.Id != mine), "my comment deleted");
			// The remaining comments are fetched without a token.
			var left = Json(Call(HttpMethod.Get, Comments(10))).AsArray().Select(c => (string)c["Id"]).ToList();
			Assert.DoesNotContain(mine, left);
			// Deleting one's own comment leaves Bob's in place.
			Assert.Contains(bobs, left);

			Tap(vm.SpeakerTappedCommand, vm.Speakers.Single());
			Assert.Equal("Anna Lind", ViewModel<SpeakerViewModel>(Page<SpeakerView>()).Speaker.FullName);
		}

		[Fact]
		public void Others_comments_arrive_over_the_hub_and_offer_no_edit()
		{
			// As in the first test, this comment is made before the app starts, so it comes from
			// the first load.
			var bob = Other("Bob Other");
			var first = (string)Json(Call(HttpMethod.Post, Comments(10), bob, new { Comment = "Before you came" }))["Id"];
			Enter();
			var page = OpenSession(10);
			var vm = page.ViewModel;
			Until(() => vm.Comments.Any(c => c.Id == first), "the comments loaded");
			// The live comments below are posted only after the hub is connected.
			WaitForHub();

			// Bob comments on session 11 before commenting on session 10, so by the time his
			// session 10 comment shows, the session 11 one has been sent as well, and it must not
			// be added to this page.
			var elsewhere = (string)Json(Call(HttpMethod.Post, Comments(11), bob, new { Comment = "On another session" }))["Id"];
			var id = (string)Json(Call(HttpMethod.Post, Comments(10), bob, new { Comment = "Live from Bob" }))["Id"];
			Until(() => vm.Comments.Any(c => c.Id == id && c.Comment == "Live from Bob"), "Bob's new comment");
			Assert.DoesNotContain(vm.Comments, c => c.Id == elsewhere);
			// A comment that arrives live also goes to the top.
			Assert.Equal(id, vm.Comments[0].Id);

			// Not one's own: no arrow, and tapping where it would be offers nothing.
			Assert.False(Arrow(page, id).IsVisible);
			TapArrow(page, id);
			// The hidden arrow's tap raised no action sheet.
			Assert.Empty(Platform.ActionSheets);

			Assert.True(Call(HttpMethod.Put, Comments(10) + "/" + id, bob, new { Comment = "Edited by Bob" }).IsSuccessStatusCode);
			Until(() => vm.Comments.Any(c => c.Id == id && c.Comment == "Edited by Bob"), "Bob's edit");
			// An edit sent over the hub replaces the comment in the list rather than adding a
			// second copy.
			Assert.Single(vm.Comments, c => c.Id == id);

			Assert.True(Call(HttpMethod.Delete, Comments(10) + "/" + id, bob).IsSuccessStatusCode);
			Until(() => vm.Comments.All(c => c.Id != id), "Bob's comment deleted");
			// A delete sent over the hub removes only that comment.
			Assert.Contains(vm.Comments, c => c.Id == first);
		}

		[Fact]
		public void Star_stores_the_favourite_and_the_background_service_hands_it_to_the_server()
		{
			Enter();
			var userId = App.Context.CurrentUser.UserId;
			var agenda = Agenda();
			// The Favorites tab is the tabbed page's second child.
			var favourites = ((FavouriteSessionsView)agenda.Children[1]).ViewModel;
			var page = OpenSession(agenda, 10);
			// The admin list of favourites is the server's record; the check needs both this user
			// and session 10.
			bool OnServer() => Json(Call(HttpMethod.Get, "admin/events/1/favorites")).AsArray().Any(f => (string)f["UserId"] == userId && (int)f["ActivityId"] == 10);
			// The comparison with true also covers a tab whose SortedActivities hasn't loaded yet
			// (null).
			bool InTab() => favourites.SortedActivities?.SelectMany(g => g).Any(a => a.ActivityId == 10) == true;

			Assert.Equal("Star.png", ((FileImageSource)Star(page).IconImageSource).File);
			// The star is tapped and the stored FavouriteItem is read in the same main-thread
			// call, so it is caught before the background service sends it and drops it.
			var waiting = OnMain(() =>
			{
				((IMenuItemController)Star(page)).Activate();
				return App.Context.Storage.GetItem<FavouriteItem>(10);
			});
			Assert.True(waiting.Favourite);
			Assert.Equal("StarFilled.png", ((FileImageSource)Star(page).IconImageSource).File);
			// The stored copy of the session is marked too, not only the pending item.
			Assert.True(App.Context.Storage.GetItems<ConferenceActivity>().Single(a => a.ActivityId == 10).IsFavourite);
			Until(InTab, "the session in the Favorites tab");
			// The background service may need a while to send it, hence the longer wait of 30.
			Until(OnServer, "the favourite on the server", 30);
			// Once the favourite is on the server, no pending FavouriteItem is left in storage.
			Until(() => !App.Context.Storage.GetItems<FavouriteItem>().Any(), "the sent favourite dropped");

			// A second tap undoes all three: icon, stored flag and tab, and then the server's
			// record as well.
			Activate(Star(page));
			Assert.Equal("Star.png", ((FileImageSource)Star(page).IconImageSource).File);
			Assert.False(App.Context.Storage.GetItems<ConferenceActivity>().Single(a => a.ActivityId == 10).IsFavourite);
			Until(() => !InTab(), "the Favorites tab without the session");
			Until(() => !OnServer(), "the favourite removed on the server", 30);
		}

		[Fact]
		public void Rating_refuses_no_star_and_submits_the_chosen_one()
		{
			Enter();
			var userId = App.Context.CurrentUser.UserId;
			var vm = OpenSession(10).ViewModel;
			Tap(vm.RateCommand);
			var rate = Page<RateActivityView>();
			var stars = ViewModel<RateActivityViewModel>(rate);
			// The rate page's only toolbar item submits the rating.
			var submit = rate.ToolbarItems.Single();
			// Submitting with no star chosen is refused with a toast.
			Activate(submit);
			Toast("Choose a rating");

			// The star is passed as the string "4".
			Tap(stars.RatingCommand, "4");
			Assert.Equal("Very good", stars.RatingText);
			// With rating 4, stars one to four show the same glyph and the fifth a different one.
			Assert.Equal(new[] { "\uE838", "\uE838", "\uE838", "\uE838", "\uE83A" }, new[] { stars.Star1, stars.Star2, stars.Star3, stars.Star4, stars.Star5 });
			Activate(submit);
			Page<SessionView>();
			// Read back from the server: exactly one rating for this user.
			var rating = Json(Call(HttpMethod.Get, "admin/events/1/ratings")).AsArray().Single(r => (string)r["UserId"] == userId);
			Assert.Equal((10, 4), ((int)rating["ActivityId"], (int)rating["Rating"]));
			Until(() => vm.RateText == "You have rated this session", "the session marked rated");
			// The stored session is marked as rated, so the mark doesn't depend on the open page
			// alone.
			Assert.True(App.Context.Storage.GetItems<ConferenceActivity>().Single(a => a.ActivityId == 10).HasRating);

			// A second attempt is refused by a toast, and no rate page opens.
			Tap(vm.RateCommand);
			Toast("You have already rated this session");
			Assert.IsType<SessionView>(OnMain(() => Shown));
		}

		[Fact]
		public void Files_item_lists_the_files_and_a_tap_downloads_once_and_opens()
		{
			Enter();
			var page = OpenSession(10);
			// The Files item is added once the session's files are known, some time after the page
			// shows.
			Until(() => page.ToolbarItems.Any(t => t.Text == "Files"), "the Files item");
			// After the star is toggled, the Files item still comes after the favourite item.
			Activate(Star(page));
			Assert.Equal(new[] { "favorite", "Files" }, page.ToolbarItems.Select(t => t.Text));

			Activate(page.ToolbarItems.Last());
			var list = Page<FilesView>().FindByName<ListView>("FileList");
			Assert.Equal("keynote-notes.txt", ((IEnumerable<ActivityFile>)list.ItemsSource).Single().Name);
			// The download is expected under the Personal folder, in sdcard, with the file's own
			// name.
			var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "sdcard", "keynote-notes.txt");
			// Only intents started after this count is taken are searched, so an earlier view
			// intent can't be taken for this one.
			var intents = Android.App.Application.StartedIntents.Count;
			Intent Opened(int skip) => Until(() => Android.App.Application.StartedIntents.Skip(skip).FirstOrDefault(i => i.Action == Intent.ActionView), "the file opened");

			TapRow(list, 0);
			var opened = Opened(intents);
			Assert.Equal(new Uri(path).AbsoluteUri, opened.Data.ToString());
			// The first tap downloads the file from the server.
			Assert.Equal("Apps everywhere: notes from the keynote.\n", File.ReadAllText(path));

			// The second tap opens the downloaded copy.
			File.WriteAllText(path, "the downloaded copy");
			intents = Android.App.Application.StartedIntents.Count;
			TapRow(list, 0);
			Assert.Equal(new Uri(path).AbsoluteUri, Opened(intents).Data.ToString());
			Assert.Equal("the downloaded copy", File.ReadAllText(path));
		}

		[Fact]
		public void Calendar_check_finds_the_session_once_it_is_added()
		{
			Enter();
			var agenda = Agenda();
			var vm = OpenSession(agenda, 12).ViewModel;
			// Session 12 starts out missing from the calendar.
			Assert.Equal(("Add to calendar", false), (vm.CalendarText, vm.InCalendar));
			// Events looks at the single calendar over the widest range of dates and keeps only
			// the events named after session 12.
			List<Plugin.Calendars.Abstractions.CalendarEvent> Events()
			{
				var calendar = CrossCalendars.Current.GetCalendarsAsync().Result.Single();
				return CrossCalendars.Current.GetEventsAsync(calendar, DateTime.MinValue, DateTime.MaxValue).Result.Where(e => e.Name == "Closing panel").ToList();
			}

			Tap(vm.AddToCalendarCommand);
			Until(() => vm.InCalendar && vm.CalendarText == "In your calendar", "the session in the calendar");
			Toast("Added to your calendar");
			var added = Events().Single();
			// The event's start and end are the session's times in local time, and its location is
			// the session's room.
			Assert.Equal((vm.Activity.StartTime.LocalDateTime, vm.Activity.EndTime.LocalDateTime, "Main Hall"), (added.Start, added.End, added.Location));
			// A second tap adds no second event.
			Tap(vm.AddToCalendarCommand);
			Assert.Single(Events());

			// Going back and opening the session again gives a new view model, which has to find
			// the event in the calendar on its own.
			OnMain(() => { App.Context.PopPage(); });
			Page<SessionsView>();
			var again = OpenSession(agenda, 12).ViewModel;
			Until(() => again.InCalendar && again.CalendarText == "In your calendar", "the check finding the session");
		}

		[Fact]
		public void Answering_sends_single_multiple_and_text_answers_and_refuses_none_and_a_second()
		{
			// The questions are added through the admin API with no token; the type is sent as a
			// number and the alternatives as objects.
			JsonNode Add(int type, params string[] alternatives) => Json(Call(HttpMethod.Post, "admin/events/1/activities/13/questions", null,
				new { Question = "Question of type " + type, Type = type, Alternatives = alternatives.Select(a => new { Alternative = a }) }));
			var single = Add(1, "Red", "Blue");
			var multi = Add(2, "Views", "Models", "Services");
			var text = Add(3);
			// The server's id for a question, used both in answer URLs and to find the question in
			// the app's list.
			int Id(JsonNode q) => (int)q["ActivityQuestionForAudienceId"];
			Enter();
			var token = App.Context.CurrentUser.Token;
			string Url(JsonNode q) => $"api/ActivityQuestionForAudience/1/{Id(q)}/answer";
			// A direct answer with no alternatives and a fixed comment, posted with the user's own
			// token.
			object Answer(JsonNode q) => new { ActivityQuestionForAudienceId = Id(q), ActivityQuestionForAudienceAlternativeIds = new int[0], Comment = "x" };
			// The single-choice question is answered before the app opens the session, so the
			// app's own answer to it is refused later.
			Assert.True(Call(HttpMethod.Post, Url(single), token, Answer(single)).IsSuccessStatusCode); // answered from another device

			var page = OpenSession(13);
			// A question is open here, so the floating button is expected to be visible.
			var fab = Fab(page);
			OnMain(() => fab.PerformClick());
			var available = Page<AvailableQuestionsView>();
			var questions = ViewModel<AvailableQuestionsViewModel>(available);
			var list = ((StackLayout)available.Content).Children.OfType<ListView>().Single();
			AnswerQuestionViewModel Open(JsonNode q)
			{
				// The list is searched again on each try until the question shows, and the tap
				// happens only on the try that finds it.
				Until(() =>
				{
					var index = ((List<SpeakerQuestion>)list.ItemsSource).FindIndex(x => x.ActivityQuestionForAudienceId == Id(q));
					if (index >= 0)
						list.NotifyRowTapped(index, null);
					return index >= 0;
				}, "the open question");
				return ViewModel<AnswerQuestionViewModel>(Page<AnswerQuestionView>());
			}
			// The alternatives list is looked up anew on each call, on whatever page is shown at
			// that moment.
			ListView Alternatives() => OnMain(() => ((Grid)((ContentPage)Shown).Content).Children.OfType<ListView>().Single());

			var vm = Open(single);
			Assert.Equal((true, false), (vm.AlternativesVisible, vm.TextAnswerVisible));
			// Two taps on the same row select it and then clear it again.
			TapRow(Alternatives(), 0);
			TapRow(Alternatives(), 0);
			Assert.All(vm.Alternatives, a => Assert.False(a.Selected));
			Tap(vm.SendAnswerCommand);
			// Sending with nothing picked is refused by an alert.
			Alert("You have to pick an answer");
			TapRow(Alternatives(), 0);
			TapRow(Alternatives(), 1);
			// On the single-choice question, picking row 1 clears row 0.
			Assert.Equal(new[] { false, true }, vm.Alternatives.Select(a => a.Selected));
			Tap(vm.SendAnswerCommand);
			// The server refuses the send because this user already answered, and the answer page
			// stays open.
			Alert("This question has already been answered");
			Assert.IsType<AnswerQuestionView>(OnMain(() => Shown));
			OnMain(() => { App.Context.PopPage(); });

			vm = Open(multi);
			TapRow(Alternatives(), 0);
			TapRow(Alternatives(), 2);
			// On the multiple-choice question, choices add up instead of replacing each other.
			Assert.Equal(new[] { true, false, true }, vm.Alternatives.Select(a => a.Selected));
			Tap(vm.SendAnswerCommand);
			Alert("The speaker has received your answer");
			Page<AvailableQuestionsView>();
			// A second answer from the same user fails with 500, which shows that the app's answer
			// was stored.
			Assert.Equal(HttpStatusCode.InternalServerError, Call(HttpMethod.Post, Url(multi), token, Answer(multi)).StatusCode);

			vm = Open(text);
			// The text question shows a text field instead of alternatives.
			Assert.Equal((false, true), (vm.AlternativesVisible, vm.TextAnswerVisible));
			OnMain(() => vm.TextAnswer = "More on testing");
			Tap(vm.SendAnswerCommand);
			Alert("The speaker has received your answer");
			Page<AvailableQuestionsView>();
			Assert.Equal(HttpStatusCode.InternalServerError, Call(HttpMethod.Post, Url(text), token, Answer(text)).StatusCode);

			// The open list keeps the unanswered one only.
			Until(() => questions.Questions != null && questions.Questions.All(q => q.ActivityQuestionForAudienceId != Id(multi) && q.ActivityQuestionForAudienceId != Id(text)), "the answered questions gone");
			// The single-choice question, whose send from the app was refused, stays listed.
			Assert.Contains(questions.Questions, q => q.ActivityQuestionForAudienceId == Id(single));
		}

		[Fact]
		public void Opened_questions_arrive_over_the_hub_and_the_event_sync_keeps_or_takes_the_event()
		{
			Enter();
			// The stored event as last downloaded, marked so that a sync taking the event would show.
			var stored = App.Context.Storage.GetItems<Conference>().Single();
			// The etag as the server gave it, quotes included.
			var etag = stored.Etag;
			// The stored etag loses its quotes and the title is replaced; if the sync took the
			// server's event, the title would change.
			stored.Etag = etag.Trim('"');
			stored.Title = "Kept from the last download";
			App.Context.Storage.Upsert(stored);
			// The hub is taken before the relaunch and disposed after it, so from then on hub
			// events go only to the relaunched app's connection.
			var hub = App.Context._signalR;
			Launch();
			hub.Dispose();
			// The current event carries the quoted etag again, while the title stays as it was
			// marked.
			Until(() => App.Context.CurrentConference.Etag == etag, "the sync answered 304", 30);
			Assert.Equal("Kept from the last download", App.Context.CurrentConference.Title);

			var page = OpenSession(11);
			// A favourite is set on session 11 before the event is synced again, so the sync below
			// can be checked to keep it.
			Activate(Star(page));
			// No question is open yet: the button is hidden, tapped here to watch the list open one.
			var fab = Fab(page, Android.Views.ViewStates.Gone);
			OnMain(() => fab.PerformClick());
			var questions = ViewModel<AvailableQuestionsViewModel>(Page<AvailableQuestionsView>());
			// Questions is null until it loads; no question is open when it first loads.
			Assert.Empty(Until(() => questions.Questions, "the open questions"));
			WaitForHub();

			// Opening question 101 reaches the open list through the hub.
			Json(Call(HttpMethod.Post, "admin/events/1/questions/101/open"));
			Until(() => questions.Questions.Any(q => q.ActivityQuestionForAudienceId == 101), "question 101 in the open list");
			// Only the question that was opened shows up.
			Assert.DoesNotContain(questions.Questions, q => q.ActivityQuestionForAudienceId == 102);

			// A question the app doesn't know: the event is synced, and the open list shows it.
			var added = (int)Json(Call(HttpMethod.Post, "admin/events/1/activities/11/questions", null, new { Question = "New?", Type = 3, Alternatives = new object[0] }))["ActivityQuestionForAudienceId"];
			Until(() => questions.Questions.Any(q => q.ActivityQuestionForAudienceId == added), "the new question in the open list");
			var synced = App.Context.CurrentConference;
			// The sync took the server's event, so the marked title is gone.
			Assert.Equal("Cytazo Dev Days", synced.Title);
			// The favourite set earlier on session 11 is still there after the sync.
			Assert.True(synced.Activities.Single(a => a.ActivityId == 11).IsFavourite);
		}
	}
}
