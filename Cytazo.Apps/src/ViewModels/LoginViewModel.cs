/*
 * Runs the sign-in flow on a page that hands in four StackLayout panels: log in, create an
 * account, reset a password and choose a conference. ShowLayout switches between the panels. Each
 * command handler shows the loading dialog around its API call, then either alerts on failure or
 * moves to the next panel. Login sets App.Context.CurrentUser and shows the conference panel.
 * DownloadConference reads that user, so it relies on a login having happened first. It then
 * stores the conference on the user, persists the user, announces the download through
 * MessagingCenter and leaves the login flow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Interfaces;
using Cytazo.Apps.Models;
using Cytazo.Apps.Models.Service;
using Cytazo.Apps.Service.Contracts;
using Cytazo.Apps.Views;

namespace Cytazo.Apps.ViewModels
{
    /// <summary>
    /// Drives the login page: log in, create an account, reset a password and download the
    /// conference. Only one of the four panels is visible at a time.
    /// </summary>
    public class LoginViewModel : ViewModelBase
    {
        /// <summary>
        /// The panels belong to the page; the view model only toggles their IsVisible through
        /// ShowLayout.
        /// </summary>
        StackLayout _loginLayout;
        StackLayout _createLayout;
        StackLayout _setConferenceLayout;
        StackLayout _forgotPasswordLayout;
        /// <summary>
        /// RegisterUser disables this while it awaits the server, so the user cannot leave the
        /// create panel in the middle of a request.
        /// </summary>
        Label _backToLoginText;

        /// <summary>
        /// The page sets this after construction; DownloadConference pushes the profile page
        /// through it, so it must be set before that command runs.
        /// </summary>
        public INavigation Navigation { get; set; }

        /// <summary>
        /// These are plain auto-properties with no change notification. The page's bindings write
        /// them, and only RegisterUser raises PropertyChanged, for Username.
        /// </summary>
        public string Username { get; set; }
        public string Password { get; set; }
        public string CreateEmail { get; set; }
        public string CreatePassword { get; set; }
        public string CreateConfirmPassword { get; set; }
        public string ConferenceId { get; set; }
        public string ForgotEmail { get; set; }

        public Command LoginCommand { get; set; }
        public Command RegisterUserCommand { get; set; }
        public Command SendForgotEmailCommand { get; set; }
        public Command DownloadConferenceCommand { get; set; }
        public Command LogoutCommand { get; set; }
        public Command ForgotPasswordTapped { get; set; }
        public Command CreateTapped { get; set; }
        public Command BackToLoginTapped { get; set; }
        public Command BackToLoginFromForgotTapped { get; set; }

        /// <summary>
        /// Keeps the page's panels so the commands can switch between them; both back commands
        /// return to the login panel.
        /// </summary>
        public LoginViewModel(StackLayout loginLayout, StackLayout createLayout, StackLayout setConferenceLayout, Label backToLoginText, StackLayout forgotPasswordLayout)
        {
            _loginLayout = loginLayout;
            _createLayout = createLayout;
            _setConferenceLayout = setConferenceLayout;
            _backToLoginText = backToLoginText;
            _forgotPasswordLayout = forgotPasswordLayout;

            LoginCommand = new Command(Login);
            RegisterUserCommand = new Command(RegisterUser);
            SendForgotEmailCommand = new Command(SendForgotEmail);
            DownloadConferenceCommand = new Command(DownloadConference);
            LogoutCommand = new Command(() => App.Context.Logout());
            ForgotPasswordTapped = new Command(() => ShowLayout(_forgotPasswordLayout));
            CreateTapped = new Command(() => ShowLayout(_createLayout));
            BackToLoginTapped = new Command(() => ShowLayout(_loginLayout));
            BackToLoginFromForgotTapped = new Command(() => ShowLayout(_loginLayout));
        }

        /// <summary>
        /// Makes exactly one panel visible, since each IsVisible is true only for the panel passed
        /// in. For example, ShowLayout(_createLayout) hides the login, conference and forgot
        /// panels.
        /// </summary>
        void ShowLayout(StackLayout layout)
        {
            _loginLayout.IsVisible = layout == _loginLayout;
            _createLayout.IsVisible = layout == _createLayout;
            _setConferenceLayout.IsVisible = layout == _setConferenceLayout;
            _forgotPasswordLayout.IsVisible = layout == _forgotPasswordLayout;
        }

        /// <summary>
        /// App.Context.RootPage does not exist yet, so alerts go through the main page.
        /// </summary>
        Task Alert(string title, string message)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, "Ok");
        }

        /// <summary>
        /// Checks the fields, logs in, builds CurrentUser from the token response, tries to add
        /// profile details and then moves to the conference panel.
        /// </summary>
        async void Login()
        {
            if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password))
            {
                await Alert("Login", "Enter your email and password");
                return;
            }

            DependencyService.Get<IDialogService>().ShowLoading("Logging in...");
            var response = await App.Context.Api.Login(Username, Password);
            // Any status other than Ok counts as failure. The loading dialog is closed before the
            // server's error_description is shown.
            if (response.StatusCode != StatusCode.Ok)
            {
                DependencyService.Get<IDialogService>().HideLoading();
                await Alert("Login failed", response.error_description);
                return;
            }

            // CurrentUser is replaced, not updated, so details of any earlier user are dropped.
            // Email is the username as typed.
            App.Context.CurrentUser = new CytazoUser
            {
                Email = Username,
                UserId = response.userId,
                Token = response.access_token
            };

            // The profile only fills in the optional details, so failing to get it does not stop
            // the login.
            try
            {
                var profile = await App.Context.Api.GetUserProfile(response.userId);
                if (profile != null)
                {
                    App.Context.CurrentUser.Name = profile.Name;
                    App.Context.CurrentUser.Company = profile.Company;
                    App.Context.CurrentUser.Title = profile.Title;
                    App.Context.CurrentUser.AvatarUrl = profile.AvatarUrl;
                }
            }
            catch (Exception)
            {
            }

            // This runs whether or not the profile request succeeded.
            DependencyService.Get<IDialogService>().HideLoading();
            ShowLayout(_setConferenceLayout);
        }

        /// <summary>
        /// Sends the three create fields as they are; the password and confirmation are checked by
        /// the server, whose per-field messages come back on the response.
        /// </summary>
        async void RegisterUser()
        {
            // Going back is blocked while the account is being created.
            _backToLoginText.IsEnabled = false;
            DependencyService.Get<IDialogService>().ShowLoading("Creating account...");
            var response = await App.Context.Api.RegisterAccount(new CytazoUser
            {
                Email = CreateEmail,
                Password = CreatePassword,
                ConfirmPassword = CreateConfirmPassword
            });
            DependencyService.Get<IDialogService>().HideLoading();
            _backToLoginText.IsEnabled = true;

            if (response.StatusCode == StatusCode.Ok)
            {
                // Prefills the login field with the new email. Username has no notifying setter,
                // so the change is raised by hand.
                Username = CreateEmail;
                OnPropertyChanged("Username");
                ShowLayout(_loginLayout);
                await Alert("Account created", "Your account has been created, you can now log in");
                return;
            }

            // Each field's messages come as an array; all of them are shown together.
            var errors = new[] { response.Email, response.Password, response.ConfirmPassword }
                .Where(e => e != null).SelectMany(e => e).ToList();
            // For example, with Email null, Password holding "Too short" and ConfirmPassword
            // holding "No match", the alert shows those two lines. If no field has messages, the
            // response's general Message is shown instead.
            await Alert("Sign up failed", errors.Count > 0 ? string.Join("\n", errors) : response.Message);
        }

        /// <summary>
        /// Any ForgotEmail, including an empty one, goes to the server; only a true result returns
        /// to the login panel.
        /// </summary>
        async void SendForgotEmail()
        {
            DependencyService.Get<IDialogService>().ShowLoading("Sending...");
            var sent = await App.Context.Api.ResetPassword(ForgotEmail);
            DependencyService.Get<IDialogService>().HideLoading();
            if (sent)
            {
                ShowLayout(_loginLayout);
                await Alert("Email sent", "Check your inbox for how to reset your password");
            }
            else
            {
                await Alert("Oops", "We could not reset the password for that email");
            }
        }

        async void DownloadConference()
        {
            if (string.IsNullOrEmpty(ConferenceId))
            {
                await Alert("Conference", "Enter the conference id");
                return;
            }

            DependencyService.Get<IDialogService>().ShowLoading("Downloading conference...");
            var conference = await App.Context.Api.Get(ConferenceId);
            DependencyService.Get<IDialogService>().HideLoading();
            // Only StatusCode.Error counts as a failure here; any other status is taken as a
            // downloaded conference.
            if (conference.StatusCode == StatusCode.Error)
            {
                await Alert("Error", "Could not download the conference, check the id");
                return;
            }

            var user = App.Context.CurrentUser;
            // The conference list is created on first use, so users saved without one still work.
            if (user.Conferences == null)
            {
                user.Conferences = new List<Conference>();
            }
            // A second download of the same event replaces its entry.
            user.Conferences.RemoveAll(c => c.EventId == conference.EventId);
            user.Conferences.Add(conference);
            App.Context.CurrentConference = conference;
            // The new event becomes the current one before the user is stored and the messages
            // below are sent.
            App.Context.ConferenceId = conference.EventId;
            // RootPage skips the event sync, the event was just downloaded.
            App.Context.CameFromLogin = true;
            // Persists the user after its conference list has changed.
            App.Context.Storage.UpsertWithChildren(user);

            // Sends two tags: "user:" followed by the user id, and the event id as text. For
            // example, user 42 at event 7 gives "user:42" and "7".
            MessagingCenter.Send(new MessageItem(), "RegisterPush", new[] { "user:" + user.UserId, conference.EventId.ToString() });
            // The sender's static type is ViewModelBase, so handlers subscribed for ViewModelBase
            // senders receive the message.
            MessagingCenter.Send(new ViewModelBase(), "ConferenceDownloaded");

            // A first login without a name goes through the profile page, which opens RootPage.
            if (string.IsNullOrEmpty(user.Name))
            {
                // This path needs Navigation to have been set by the page.
                await Navigation.PushAsync(new CreateProfileView());
            }
            else
            {
                // Replacing MainPage drops the whole login page stack.
                Application.Current.MainPage = new RootPage();
            }
        }
    }
}
