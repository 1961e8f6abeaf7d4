// Start and account.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using AndroidHUD;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Models;
using Cytazo.Apps.ViewModels;
using Cytazo.Apps.Views;
using WindowsAzure.Messaging;
using Xamarin.Forms;
using Xunit;
using Platform = Xamarin.Forms.Platform.Android.Platform;

namespace Cytazo.Apps.Tests
{
	public class StartAndAccountTests : AppTest
	{
		/// <summary>
		/// The login page's four panels, by the names of their StackLayouts.
		/// </summary>
		static readonly string[] Panels = { "loginLayout", "createLayout", "setConferenceLayout", "forgotPasswordLayout" };

		// The one panel of the login page that shows (none when more than one does).
		static string Panel() => OnMain(() => Panels.Single(n => Shown.FindByName<StackLayout>(n).IsVisible));

		/// <summary>
		/// Waits until the named panel is the only one showing.
		/// </summary>
		static void Shows(string panel) => Until(() => Panels.Single(n => Shown.FindByName<StackLayout>(n).IsVisible) == panel, panel);

		/// <summary>
		/// Launches the app again on each call, so the view model returned belongs to a new login
		/// page.
		/// </summary>
		static LoginViewModel LoginPage()
		{
			Launch();
			return ViewModel<LoginViewModel>(Page<LoginView>());
		}

		/// <summary>
		/// The tags must match in this order: the user's tag first, then "1".
		/// </summary>
		static Registration PushFor(string userId) => NotificationHub.Registrations.FirstOrDefault(r => r.Tags.SequenceEqual(new[] { "user:" + userId, "1" }));

		[Fact]
		public void Start_shows_login_and_then_restores_the_stored_attendee_and_event()
		{
			Launch();
			var login = Page<LoginView>();
			Assert.IsType<ApplicationView>(Application.Current.MainPage);
			// The login page shows no navigation bar.
			Assert.False(NavigationPage.GetHasNavigationBar(login));

			Enter();
			var userId = App.Context.CurrentUser.UserId;
			// The registration made at login is kept, so the one made at the next start can be
			// told apart from it.
			var registered = Until(() => PushFor(userId), "push tags at login");

			// Started again with a stored user and event, the app skips login and opens Home in
			// RootPage.
			Launch();
			Until(() => Shown is SocialFeedView, "Home");
			var root = Assert.IsType<RootPage>(Application.Current.MainPage);
			Assert.NotEmpty(Until(() => (root.Master.BindingContext as MenuViewModel)?.MenuItems, "the menu"));
			Assert.Equal(userId, App.Context.CurrentUser.UserId);
			Assert.Equal(1, App.Context.CurrentConference.EventId);
			// A different registration object appears: the tags are registered again at every
			// start.
			Until(() => PushFor(userId) is { } r && r != registered, "push tags registered again at start");
		}

		[Fact]
		public void Log_in_refuses_empty_fields_shows_the_servers_error_and_leads_on_to_the_conference()
		{
			var account = Account();
			var vm = LoginPage();
			OnMain(() => vm.Username = account.Email);
			Tap(vm.LoginCommand);
			// Only the password is empty here, and that is enough for the alert.
			Alert("Enter your email and password");

			OnMain(() => vm.Password = "Wrong123!");
			Tap(vm.LoginCommand);
			// The server's error text is shown as it came back, and no user is stored.
			Alert("The user name or password is incorrect.");
			Assert.Equal("loginLayout", Panel());
			Assert.Null(App.Context.CurrentUser);

			OnMain(() => vm.Password = account.Password);
			Tap(vm.LoginCommand);
			Shows("setConferenceLayout");
			// Token asks the server directly, so the stored user id is checked against the
			// server's.
			Assert.Equal(Token(account).UserId, App.Context.CurrentUser.UserId);
			Assert.Equal(account.Email, App.Context.CurrentUser.Email);
		}

		[Fact]
		public void Create_account_shows_the_servers_errors_then_returns_to_login_with_a_message()
		{
			var taken = Account();
			var vm = LoginPage();
			Tap(vm.CreateTapped);
			Shows("createLayout");
			// The email is taken and the confirmation differs, so the server returns two errors,
			// which are shown together with a line break between them.
			OnMain(() => { vm.CreateEmail = taken.Email; vm.CreatePassword = "Secret123!"; vm.CreateConfirmPassword = "Secret123?"; });
			Tap(vm.RegisterUserCommand);
			Alert($"Email '{taken.Email}' is already taken.\nThe password and confirmation password do not match.");
			Assert.Equal("createLayout", Panel());

			// A new Guid makes the email unique on each run.
			var email = $"new-{Guid.NewGuid():N}@example.com";
			// The password field keeps its earlier value, so only the confirmation needs setting.
			OnMain(() => { vm.CreateEmail = email; vm.CreateConfirmPassword = "Secret123!"; });
			Tap(vm.RegisterUserCommand);
			Alert("Your account has been created, you can now log in");
			Assert.Equal("loginLayout", Panel());
			// After sign-up, the new email is put into the login panel's email entry.
			Assert.Equal(email, OnMain(() => Shown.FindByName<Entry>("emailEntry").Text));
			// The new account can log in with its password.
			Assert.NotNull(Token((email, "Secret123!")).UserId);
		}

		[Fact]
		public void Forgot_password_tells_whether_the_email_was_accepted()
		{
			var account = Account();
			var vm = LoginPage();
			Tap(vm.ForgotPasswordTapped);
			Shows("forgotPasswordLayout");
			// An unknown email is refused, and the forgot-password panel stays open.
			OnMain(() => vm.ForgotEmail = $"nobody-{Guid.NewGuid():N}@example.com");
			Tap(vm.SendForgotEmailCommand);
			Alert("We could not reset the password for that email");
			Assert.Equal("forgotPasswordLayout", Panel());

			OnMain(() => vm.ForgotEmail = account.Email);
			Tap(vm.SendForgotEmailCommand);
			Alert("Check your inbox");
			// An accepted email returns to the login panel.
			Assert.Equal("loginLayout", Panel());
		}

		[Fact]
		public void Download_conference_refuses_an_empty_or_unknown_id_then_stores_the_event_and_opens_RootPage()
		{
			var account = Account();
			// The account is given a name before the app logs in, so the name can be checked in
			// storage.
			var token = Named("Dana Download", account);
			var vm = LogIn(account);
			var downloaded = 0;
			// Counts ConferenceDownloaded messages; unsubscribing in finally keeps the handler
			// from outliving this test.
			MessagingCenter.Subscribe<ViewModelBase>(this, "ConferenceDownloaded", _ => downloaded++);
			try
			{
				Tap(vm.DownloadConferenceCommand);
				// An empty id is refused before anything is sent.
				Alert("Enter the conference id");
				OnMain(() => vm.ConferenceId = "999");
				Tap(vm.DownloadConferenceCommand);
				Alert("Could not download the conference, check the id");
				Assert.Equal("setConferenceLayout", Panel());

				OnMain(() => vm.ConferenceId = "1");
				Tap(vm.DownloadConferenceCommand);
				Until(() => Shown is SocialFeedView, "Home");
				Assert.IsType<RootPage>(Application.Current.MainPage);
				// Exactly one message: the failed attempts sent none.
				Assert.Equal(1, downloaded);
				var storage = App.Context.Storage;
				// The user is read again by UserDbId to get the copy that holds its conferences.
				var stored = storage.GetItem<CytazoUser>(storage.GetItems<CytazoUser>().Single().UserDbId);
				Assert.Equal((token.UserId, "Dana Download"), (stored.UserId, stored.Name));
				Assert.Equal(1, stored.Conferences.Single().EventId);
				Assert.NotEmpty(stored.Conferences[0].Activities);
				Until(() => PushFor(token.UserId), "push tags");
			}
			finally
			{
				MessagingCenter.Unsubscribe<ViewModelBase>(this, "ConferenceDownloaded");
			}
		}

		[Fact]
		public void Create_profile_after_a_first_login_refuses_no_name_and_saves_photo_and_details_locally_and_on_the_server()
		{
			// A 2x2 PNG.
			var photo = Path.Combine(Directory.CreateTempSubdirectory("cytazo-photo").FullName, "me.png");
			File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR4nGP4z8AARAwQCgAf7gP9i18U1AAAAABJRU5ErkJggg=="));
			// The variable is cleared in finally, so other tests don't pick up this photo file.
			Environment.SetEnvironmentVariable("CYTAZO_PHOTO_FILE", photo);
			try
			{
				var vm = LogIn(Account());
				OnMain(() => vm.ConferenceId = "1");
				Tap(vm.DownloadConferenceCommand);
				// The first download of the event with no profile yet leads to CreateProfileView.
				var first = Page<CreateProfileView>();
				Alert("Welcome new user!");
				// Going back without saving doesn't count as a profile, so the next download opens
				// the profile page again.
				OnMain(() => first.Navigation.PopAsync()).Wait();
				Shows("setConferenceLayout");
				Tap(vm.DownloadConferenceCommand);
				var page = Page<CreateProfileView>();
				Alert("Welcome new user!");
				var profile = ViewModel<CreateProfileViewModel>(page);
				var userId = App.Context.CurrentUser.UserId;

				Tap(profile.ChangePhotoCommand);
				// The queued action sheet is answered with "Pick Photo".
				Until(() => Platform.ActionSheets.TryDequeue(out var sheet) ? sheet : null, "the photo choice").SetResult("Pick Photo");
				// The source turns into an http URL once the photo has been uploaded.
				var url = Until(() => profile.ProfileImageSource.StartsWith("http") ? profile.ProfileImageSource : null, "the uploaded avatar");
				Assert.True(Http.Send(new HttpRequestMessage(HttpMethod.Get, url)).IsSuccessStatusCode);

				Tap(profile.SaveProfileCommand);
				// Here the check is on the HUD now showing, not on the list of shown toasts.
				Until(() => AndHUD.Shared.Current is { IsToast: true, Status: "Name is missing" }, "the missing name toast");
				// A save without a name keeps the same profile page.
				Assert.Same(page, OnMain(() => Shown));

				OnMain(() => { profile.Name = "Robin Newcomer"; profile.Company = "Cytazo"; profile.Title = "Tester"; });
				Tap(profile.SaveProfileCommand);
				Until(() => Shown is SocialFeedView, "Home");
				var server = Profile(userId);
				// The server's profile holds the details and the uploaded avatar URL.
				Assert.Equal(("Robin Newcomer", "Cytazo", "Tester", url), ((string)server["Name"], (string)server["Company"], (string)server["Title"], (string)server["AvatarUrl"]));
				var stored = App.Context.Storage.GetItems<CytazoUser>().Single();
				Assert.Equal(("Robin Newcomer", "Cytazo", "Tester", url), (stored.Name, stored.Company, stored.Title, stored.AvatarUrl));
				// The You page lists exactly one conference.
				Assert.Single(Open<ProfileView>("You").FindByName<ListView>("confList").ItemsSource.Cast<Conference>());
			}
			finally
			{
				Environment.SetEnvironmentVariable("CYTAZO_PHOTO_FILE", null);
			}
		}

		[Fact]
		public void Log_out_from_the_conference_panel_and_from_You_clears_the_store_unregisters_push_and_shows_login()
		{
			var vm = LogIn(Account());
			// The panel is kept so that the logout must lead to a new login page, not just leave
			// this one.
			var panel = OnMain(() => Shown);
			Tap(vm.LogoutCommand);
			Until(() => Shown is LoginView page && page != panel, "a new login page");
			Assert.Equal("loginLayout", Panel());
			Assert.Null(App.Context.CurrentUser);

			Enter();
			var userId = App.Context.CurrentUser.UserId;
			Until(() => PushFor(userId), "push tags");
			var you = Open<ProfileView>("You");
			// The second way out: the Logout item on the You page.
			OnMain(() => ((IMenuItemController)you.ToolbarItems.Single(t => t.Text == "Logout")).Activate());
			Page<LoginView>();
			Assert.IsType<ApplicationView>(Application.Current.MainPage);
			Assert.Null(App.Context.CurrentConference);
			Assert.Empty(App.Context.Storage.GetItems<CytazoUser>());
			Assert.Empty(App.Context.Storage.GetItems<Conference>());
			// Logging out removes the push registration for this user.
			Until(() => PushFor(userId) == null, "push unregistered");

			// A new start with nothing stored stays on login.
			Launch();
			Page<LoginView>();
		}

		[Fact]
		public void Panels_switch_so_that_only_one_shows_at_a_time()
		{
			var vm = LoginPage();
			Assert.Equal("loginLayout", Panel());
			Tap(vm.CreateTapped);
			Shows("createLayout");
			Tap(vm.BackToLoginTapped);
			Shows("loginLayout");
			Tap(vm.ForgotPasswordTapped);
			Shows("forgotPasswordLayout");
			Tap(vm.BackToLoginFromForgotTapped);
			Shows("loginLayout");
		}

		[Fact]
		public void Sign_up_shows_every_field_error_and_both_forms_say_no_contact_when_the_server_is_down()
		{
			var vm = LoginPage();
			Tap(vm.CreateTapped);
			Tap(vm.RegisterUserCommand);
			// With both fields empty, both required-field errors are shown together.
			Alert("The Email field is required.\nThe Password field is required.");
			// The back link is enabled again after the failed request.
			Assert.True(OnMain(() => Shown.FindByName<Label>("backToLoginText").IsEnabled));

			// Port 0 lets the system pick a free port; once the listener stops, nothing listens
			// there, so connecting to it fails.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var down = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
			listener.Stop();
			Environment.SetEnvironmentVariable("EVENTS_API_URL", down);
			try
			{
				// The app is launched again after the variable is changed.
				vm = LoginPage();
				OnMain(() => { vm.Username = "someone@example.com"; vm.Password = "Secret123!"; });
				Tap(vm.LoginCommand);
				Alert("No contact with server");
				Assert.Equal("loginLayout", Panel());

				Tap(vm.CreateTapped);
				OnMain(() => { vm.CreateEmail = "someone@example.com"; vm.CreatePassword = vm.CreateConfirmPassword = "Secret123!"; });
				Tap(vm.RegisterUserCommand);
				Alert("No contact with server");
				// A failed sign-up also stays on the create panel.
				Assert.Equal("createLayout", Panel());
			}
			finally
			{
				// Url puts back the address that other tests use.
				Environment.SetEnvironmentVariable("EVENTS_API_URL", Url);
			}
		}
	}
}
