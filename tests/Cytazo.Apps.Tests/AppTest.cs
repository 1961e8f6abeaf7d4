// Runs the app as a user does: launched through SplashActivity on the Android stand-in, against the events
// server stand-in hosted in-process on a loopback port; a test finds the shown page, types by setting what an
// entry binds, taps by running what a button binds, answers dialogs and reads what the page and server show.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Android.Support.Design.Widget;
using Android.Views;
using Cytazo.Apps.Droid;
using Cytazo.Apps.Droid.Renderers;
using Cytazo.Apps.ViewModels;
using Cytazo.Apps.Views;
using Cytazo.Apps.Views.CustomViews;
using Microsoft.AspNet.SignalR.Client;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using Platform = Xamarin.Forms.Platform.Android.Platform;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cytazo.Apps.Tests
{
	public abstract class AppTest : IDisposable
	{
		protected static readonly string Url = StartServer();
		protected static HttpClient Http;
		static int _accounts;
		static DateTime _syncDone;

		protected AppTest()
		{
			Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("cytazo-home").FullName);
			PointAt(Url);
			Platform.Alerts.Clear();
			Platform.ActionSheets.Clear();
			Android.App.Application.Crashes.Clear();
		}

		// Event 1 of the server's sample, moved so that session 10 runs now, 11 is tomorrow and 12 the day after;
		// session 13, a copy of 12, ended yesterday.
		static string StartServer()
		{
			var events = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "events.json")));
			var conference = events[0];
			var shift = DateTimeOffset.Now.AddMinutes(-30) - (DateTimeOffset)conference["Activities"][0]["StartTime"];
			var passed = conference["Activities"][2].DeepClone();
			passed["ActivityId"] = 13;
			passed["Title"] = "Yesterday's workshop";
			passed["StartTime"] = ((DateTimeOffset)passed["StartTime"]).Add(shift).AddDays(-3).AddHours(-1);
			passed["EndTime"] = ((DateTimeOffset)passed["EndTime"]).Add(shift).AddDays(-3);
			foreach (var name in new[] { "StartDate", "EndDate" })
				conference[name] = ((DateTimeOffset)conference[name]).Add(shift);
			foreach (var activity in conference["Activities"].AsArray())
			{
				activity["StartTime"] = ((DateTimeOffset)activity["StartTime"]).Add(shift);
				activity["EndTime"] = ((DateTimeOffset)activity["EndTime"]).Add(shift);
				foreach (var question in activity["Questions"].AsArray().Where(q => q["AvailableFrom"] != null))
					question["AvailableFrom"] = DateTime.UtcNow.AddMinutes(-5);
			}
			conference["Activities"].AsArray().Add(passed);
			var file = Path.Combine(Directory.CreateTempSubdirectory("cytazo-server").FullName, "events.json");
			File.WriteAllText(file, events.ToJsonString());
			return StartServer(file);
		}

		/// <summary>A new events server from the file, which the app and Http then call; the next test returns to the shared one.</summary>
		protected static string StartServer(string file)
		{
			var server = EventsServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--events", file });
			server.StartAsync().Wait();
			var url = server.Urls.First() + "/";
			PointAt(url);
			return url;
		}

		static void PointAt(string url)
		{
			Environment.SetEnvironmentVariable("EVENTS_API_URL", url);
			Environment.SetEnvironmentVariable("EVENTS_NOTIFY_URL", url);
			Http = new HttpClient { BaseAddress = new Uri(url) };
		}

		/// <summary>Starts the app as Android does: its MainLauncher activity.</summary>
		protected static void Launch()
		{
			Stop();
			Android.App.Application.Launch(typeof(SplashActivity).Assembly);
			if (Application.Current.MainPage is RootPage)
				_syncDone = DateTime.Now.AddSeconds(7);
		}

		/// <summary>
		/// The app launched before stops as a closed app does, so that only one app hears the hub and the
		/// messages: its own event sync (six seconds after a start with a stored event) has run, its hub
		/// connection has connected and is stopped, and its activity, App and context unsubscribe.
		/// </summary>
		static void Stop()
		{
			var context = App.Context;
			if (context == null)
				return;
			var end = DateTime.Now.AddSeconds(10);
			while ((DateTime.Now < _syncDone || context._signalR.connection is { State: not ConnectionState.Connected }) && DateTime.Now < end)
				Thread.Sleep(100);
			foreach (var activity in Android.App.Application.Activities)
				MessagingCenter.Unsubscribe<Models.Service.MessageItem, string[]>(activity, "RegisterPush");
			MessagingCenter.Unsubscribe<Service.SignalRService>(Application.Current, "SyncEvent");
			MessagingCenter.Unsubscribe<Helpers.ViewModelBase>(context, "EventResumed");
			context._signalR.Dispose();
		}

		protected static T OnMain<T>(Func<T> func) => Device.InvokeOnMainThreadAsync(func).Result;

		protected static void OnMain(Action action) => Device.InvokeOnMainThreadAsync(action).Wait();

		/// <summary>Waits until the function gives a value (not null, not false) on the main thread.</summary>
		protected static T Until<T>(Func<T> func, string what, int seconds = 20)
		{
			var end = DateTime.Now.AddSeconds(seconds);
			while (true)
			{
				var value = OnMain(() => { try { return func(); } catch (Exception) { return default; } });
				if (value != null && !(value is bool b && !b))
					return value;
				if (DateTime.Now > end)
					throw new TimeoutException("Waited for " + what);
				Thread.Sleep(100);
			}
		}

		/// <summary>The page a user sees: the top modal page, or inside MainPage the current page of each container.</summary>
		protected static Page Shown
		{
			get
			{
				var main = Application.Current.MainPage;
				var page = main.Navigation.ModalStack.LastOrDefault() ?? main;
				while (page is IPageContainer<Page> || page is FlyoutPage)
					page = page is FlyoutPage flyout ? flyout.Detail : ((IPageContainer<Page>)page).CurrentPage;
				return page;
			}
		}

		protected static T Page<T>() where T : Page => Until(() => Shown as T, typeof(T).Name);

		protected static TViewModel ViewModel<TViewModel>(Page page) => Until(() => page.BindingContext is TViewModel vm ? vm : default, typeof(TViewModel).Name);

		/// <summary>Waits for the next dialog, checks that it says what is expected and answers it.</summary>
		protected static AlertArguments Alert(string expected, bool accept = true)
		{
			var alert = Until(() => Platform.Alerts.TryDequeue(out var a) ? a : null, "an alert saying " + expected);
			Assert.Contains(expected, alert.Title + " " + alert.Message);
			alert.SetResult(accept);
			return alert;
		}

		protected static void Tap(System.Windows.Input.ICommand command, object parameter = null) => OnMain(() => command.Execute(parameter));

		/// <summary>An account made through the server's register route; the app's own sign-up is tested in StartAndAccountTests.</summary>
		protected static (string Email, string Password) Account()
		{
			var email = $"attendee{Interlocked.Increment(ref _accounts)}-{Guid.NewGuid():N}@example.com";
			var response = Http.PostAsJsonAsync("api/Account/Register", new { Email = email, Password = "Secret123!", ConfirmPassword = "Secret123!" }).Result;
			Assert.True(response.IsSuccessStatusCode);
			return (email, "Secret123!");
		}

		/// <summary>Launches and logs in on the login page; the conference panel is then shown.</summary>
		protected static LoginViewModel LogIn((string Email, string Password) account)
		{
			Launch();
			var vm = ViewModel<LoginViewModel>(Page<LoginView>());
			OnMain(() => { vm.Username = account.Email; vm.Password = account.Password; });
			Tap(vm.LoginCommand);
			Until(() => Shown.FindByName<StackLayout>("setConferenceLayout").IsVisible, "the conference panel");
			return vm;
		}

		/// <summary>A named attendee logged in with event 1 downloaded: RootPage with Home.</summary>
		protected static RootPage Enter(string name = "Alex Attendee")
		{
			var account = Account();
			if (name != null)
				Named(name, account);
			var vm = LogIn(account);
			OnMain(() => vm.ConferenceId = "1");
			Tap(vm.DownloadConferenceCommand);
			return Until(() => Application.Current.MainPage as RootPage, "RootPage");
		}

		protected static (string UserId, string AccessToken) Token((string Email, string Password) account)
		{
			var response = Http.PostAsync("token", new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = account.Email, ["password"] = account.Password })).Result;
			var json = JsonNode.Parse(response.Content.ReadAsStringAsync().Result);
			return ((string)json["userId"], (string)json["access_token"]);
		}

		/// <summary>A request to the server, as the attendee whose token it is sends it.</summary>
		protected static HttpResponseMessage Call(HttpMethod method, string url, string token = null, object body = null)
		{
			var request = new HttpRequestMessage(method, url) { Content = body == null ? null : JsonContent.Create(body) };
			if (token != null)
				request.Headers.Add("Authorization", "Bearer " + token);
			return Http.Send(request);
		}

		protected static JsonNode Json(HttpResponseMessage response)
		{
			Assert.True(response.IsSuccessStatusCode, response.StatusCode.ToString());
			return JsonNode.Parse(response.Content.ReadAsStringAsync().Result);
		}

		/// <summary>The account's name set through the server, as the attendee's own device does.</summary>
		protected static (string UserId, string AccessToken) Named(string name, (string Email, string Password) account)
		{
			var token = Token(account);
			Json(Call(HttpMethod.Post, $"api/account/{token.UserId}/profile/", token.AccessToken, new { Name = name }));
			return token;
		}

		protected static JsonNode Profile(string userId) => JsonNode.Parse(Http.GetStringAsync($"api/account/{userId}/profile/").Result);

		protected static IEnumerable<Element> All(Element element) => new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));

		/// <summary>The native button that the renderer drew for the page's fab, once it is shown (or in the state asked).</summary>
		protected static FloatingActionButton Fab(Page page, ViewStates state = ViewStates.Visible) => Until(() =>
			((FloatingActionButtonViewRenderer)Platform.GetRenderer(page.FindByName<FloatingActionButtonView>("fab")))?.Control is { } fab && fab.Visibility == state ? fab : null, "the button " + state);

		/// <summary>Opens a menu entry as a tap on it does.</summary>
		protected static T Open<T>(string entry) where T : Page
		{
			var menu = (MenuViewModel)Until(() => ((RootPage)Application.Current.MainPage).Master.BindingContext as MenuViewModel, "the menu");
			var item = Until(() => menu.MenuItems?.FirstOrDefault(i => i.Title == entry), "the menu entry " + entry);
			Tap(menu.ItemSelected, item);
			return Page<T>();
		}

		public void Dispose()
		{
			Stop();
			Android.App.Application.PauseCurrent();
			// What reached the main thread unhandled would have closed the app.
			Assert.Empty(Android.App.Application.Crashes);
		}
	}
}
