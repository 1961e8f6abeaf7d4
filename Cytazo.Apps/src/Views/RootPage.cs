/*
 * A master-detail shell that keeps a menu as its master and swaps the detail area when the user
 * picks a destination, starting on the social feed. The constructor registers the instance on
 * App.Context, so other code can call its navigation methods. NavigateTo replaces the detail's
 * root page. On Android it rearranges the existing navigation stack. Elsewhere it notifies each
 * page and builds a new ApplicationView colored from the current conference style. NavigateToRoot
 * also starts App.SyncEvent unless the user came from login.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Interfaces;
using Cytazo.Apps.Models;
using Cytazo.Apps.Views.SocialViews;
using Xamarin.Forms;

namespace Cytazo.Apps.Views
{
    public class RootPage : MasterDetailPage
    {
        public RootPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            Master = new MenuView();
            App.Context.RootPage = this;
            // NavigateToRoot is async void, so the constructor does not wait for the sync; only
            // the part before its first await, including setting Detail, runs before the
            // constructor returns.
            NavigateToRoot(new SocialFeedView());

			IsGestureEnabled = true;
        }

        public async Task NavigateTo(Page displayPage)
        {
            // Only the type of the current root page is compared, so choosing the page already
            // shown just closes the menu and the new instance is discarded.
            if (Detail.Navigation.NavigationStack.First().GetType() == displayPage.GetType())
            {
                IsPresented = false;
                return;
            }
            if (Device.OS == TargetPlatform.Android)
            {
                 
                // The stack is rebuilt so the new page becomes the only page, e.g. [Feed, Detail]
                // becomes [Feed], then [New, Feed], then [New].
                await Detail.Navigation.PopToRootAsync(false);
                Detail.Navigation.InsertPageBefore(displayPage, Detail.Navigation.NavigationStack.First());
                // The continuation may run off the UI thread, so closing the menu is marshalled
                // back to the main thread.
                await Detail.Navigation.PopAsync().ContinueWith(s =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsPresented = false;
                    });
                });
            }
            else
            {
                try
                {
                    // Pages that do not implement IPopper throw on the cast, and that exception is
                    // swallowed, so only IPopper pages get Popped.
                    foreach (var page in Detail.Navigation.NavigationStack)
                    {
                        try
                        {
                            ((IPopper)page).Popped();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }

                Detail = new ApplicationView(displayPage)
                {
                    BarBackgroundColor = Color.FromHex(App.Context.CurrentConference.Style.NavBarColor),
                    BarTextColor = Color.FromHex(App.Context.CurrentConference.Style.NavBarTextColor)
                };
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsPresented = false;
                });
            }
        }

        public async void NavigateToRoot(Page page)
        {
            if (Device.OS == TargetPlatform.Android)
            {
                // The Android bar text is fixed to white rather than taken from the conference
                // style.
                MessagingCenter.Send(new ViewModelBase(), "ChangeAndroidcolor", App.Context.CurrentConference.Style.NavBarColor);

                Detail = new ApplicationView(page)
                {
                         
                     BarBackgroundColor = Color.FromHex(App.Context.CurrentConference.Style.NavBarColor),
                     BarTextColor = Color.White
                };
            }
            else

            {

                Detail = new ApplicationView(page)
                {
                     
                    BarBackgroundColor = Color.FromHex(App.Context.CurrentConference.Style.NavBarColor),
                    BarTextColor = Color.FromHex(App.Context.CurrentConference.Style.NavBarTextColor)
                };
            }
             
              
            IsPresented = false;
            if (!App.Context.CameFromLogin)
            {

                if (Device.OS == TargetPlatform.Android)
                {
                    // The loaded text is discarded; the six-second delay then postpones the sync
                    // on Android.
                    var save = DependencyService.Get<ISaveAndLoad>();
                    save.LoadText("push.txt");
                    await Task.Delay(6000);
                }

                await App.SyncEvent();
            }
        }

        public async Task PushPageAsync(Page page)
        {
            await Detail.Navigation.PushModalAsync(page);
        }

        public async void PushSocialLoginPage(SocialAlternative sa)
        {
            // Each target opens a modal on this page's own navigation rather than the detail's;
            // any other target does nothing.
            switch (sa.TargetType)
            {
                case SocialTarget.Facebook:
                    await this.Navigation.PushModalAsync(new FacebookLoginView());
                    break;
                case SocialTarget.Twitter:
                    await this.Navigation.PushModalAsync(new TwitterLoginView());
                    break;
                case SocialTarget.Linkedin:
                    await this.Navigation.PushModalAsync(new LinkedinLoginView());
                    break;
                case SocialTarget.Scan:
                    await this.Navigation.PushModalAsync(new ScanBadgeLoginView());
                    break;
            }
        }
    }
}
