/*
 * Hosts the Xamarin.Forms app on Android. OnCreate sets the toolbar and tab layouts, initialises
 * the libraries and wires two MessagingCenter subscriptions, then loads App. One subscription
 * tints the status bar. The other creates a push handler on first use and either subscribes it to
 * tags or unregisters it. A static flag records whether the activity is in the foreground.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using FFImageLoading;
using FFImageLoading.Forms.Droid;
using Cytazo.Apps.Droid.Providers;
using Plugin.Permissions;
using Refractored.XamForms.PullToRefresh.Droid;
using Xamarin.Forms.Platform.Android;
using Cytazo.Apps.Droid.Notifications;
using Cytazo.Apps.Models.Service;
using Android.Widget;
using Java.Net;
using Android.Views;
using Cytazo.Apps.Helpers;

namespace Cytazo.Apps.Droid
{
    /// <summary>
    /// Declaring orientation and screen-size changes lets the activity handle rotation itself
    /// instead of being recreated.
    /// </summary>
    [Activity(
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Static so other code can read it without an activity reference; OnCreate and OnResume
        /// set it to true, and OnPause sets it to false.
        /// </summary>
        public static bool IsForeground;
		private global::Android.Views.Window window;

		private PushHandlerService push;
		protected override void OnCreate(Bundle bundle)
		{
			// Set before LoadApplication builds the Forms pages that use these layouts.
			ToolbarResource =Resource.Layout.Toolbar;
			TabLayoutResource = Resource.Layout.Tabbar;
			base.OnCreate(bundle);
			IsForeground = true;
            PullToRefreshLayoutRenderer.Init();

            Xamarin.Insights.Initialize( "YOUR_INSIGHTS_API_KEY",this);
            Xamarin.Forms.Forms.Init(this, bundle);

            Xamarin.Forms.DependencyService.Register<NativeTimer>();
            Xamarin.FormsMaps.Init(this, bundle);

			CachedImageRenderer.Init();
            ImageService.Instance.Initialize(new FFImageLoading.Config.Configuration { FadeAnimationEnabled = true,
				LoadWithTransparencyChannel = false,
				FadeAnimationDuration = 250,
				FadeAnimationForCachedImages = true});

			// SetStatusBarColor needs API 21, so older devices never subscribe.
			if((int)Build.VERSION.SdkInt >= 21)
				Xamarin.Forms.MessagingCenter.Subscribe<ViewModelBase, string>(this, "ChangeAndroidcolor", (s, color) =>
				{
					window = this.Window;
					var c = Xamarin.Forms.Color.FromHex(color);
					// Each channel is scaled to 80%, so a component of 1.0 becomes 0.8 and the bar
					// is darker than the sent color.
					var stc = Xamarin.Forms.Color.FromRgb(c.R * 0.8, c.G * 0.8, c.B * 0.8);
					window.SetStatusBarColor(stc.ToAndroid());
				});

			//Xamarin.Forms.Color.Accent hack
			typeof(Xamarin.Forms.Color).GetProperty("Accent", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public).SetValue(null, Xamarin.Forms.Color.FromHex("#757575"));

			// The handler is created once and reused for later messages; an empty tag array
			// unregisters instead of subscribing.
			Xamarin.Forms.MessagingCenter.Subscribe<MessageItem, string[]>(this, "RegisterPush", (s, tags) => {
				if (push == null)
				{
					push = new PushHandlerService();
				}
				if (tags.Length > 0)
				{
					push.Subscribe(tags);
				} else
				{
					push.Unregister();
				}
			});

			// Runs last so the renderers, services and subscriptions above exist before the first
			// page loads.
			LoadApplication(new App());
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
		{
			// Passes results to the permissions plugin so its pending requests can complete.
			PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		}

		protected override void OnResume()
        {
            IsForeground = true;
            base.OnResume();
        }

        protected override void OnPause()
        {
            IsForeground = false;
            base.OnPause();
        }
    }
}
