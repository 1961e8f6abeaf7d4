/*
 * Exposes one command that opens the social login view as a modal page through App.Context. The
 * OAuth settings are plain properties with no change notification.
 */
using System;
using Xamarin.Forms;
using Cytazo.Apps.Models;
using System.Net.Http;
using Newtonsoft.Json;
using Cytazo.Apps.Views.SocialViews;

namespace Cytazo.Apps.ViewModels
{
    public class TestOAuthViewModel : Helpers.ViewModelBase
    {
        public string ClientId { get; set; }
        public string Scope { get; set; }
        public string AuthorizeUrl { get; set; }
        public string RedirectUrl { get; set; }
        public string AccessTokenUrl { get; set; }
        public string ClientSecret { get; set; }
        public string ResponseJson { get; set; }

        public Command StartAuthCommand { get; set; }

        public TestOAuthViewModel()
        {

            // StartAuth is async void, so executing the command returns before the modal
            // navigation finishes.
            StartAuthCommand = new Command(StartAuth);
        }

        private async void StartAuth()
        {
            await App.Context.NavigateToModalPage(new FacebookLoginView());
        }
    }
}
