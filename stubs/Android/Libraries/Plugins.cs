// Stands in for the Android start-up parts of FFImageLoading (ImageService, Config.Configuration, Forms.Droid.CachedImageRenderer),
// Refractored PullToRefresh.Droid, Plugin.Permissions' PermissionsImplementation and Xamarin.Insights.
using Android.Content;

namespace FFImageLoading.Config
{
	public class Configuration
	{
		public bool FadeAnimationEnabled { get; set; }
		public bool FadeAnimationForCachedImages { get; set; }
		public int FadeAnimationDuration { get; set; }
		public bool LoadWithTransparencyChannel { get; set; }
	}
}

namespace FFImageLoading
{
	public class ImageService
	{
		public static ImageService Instance { get; } = new ImageService();

		public Config.Configuration Config { get; private set; } = new Config.Configuration();

		public void Initialize(Config.Configuration configuration) => Config = configuration;
	}
}

namespace FFImageLoading.Forms.Droid
{
	public class CachedImageRenderer
	{
		// Keeps the renderer's assembly linked in; CachedImage needs nothing else here.
		public static void Init()
		{
		}
	}
}

namespace Refractored.XamForms.PullToRefresh.Droid
{
	public class PullToRefreshLayoutRenderer
	{
		// Keeps the renderer's assembly linked in; the layout needs nothing else here.
		public static void Init()
		{
		}
	}
}

namespace Plugin.Permissions
{
	public class PermissionsImplementation
	{
		public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

		// CrossPermissions grants every request at once, so no request waits for this answer.
		public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
		{
		}
	}
}

namespace Xamarin
{
	// Insights does nothing here: there is no crash-reporting service to send to.
	public static class Insights
	{
		public static void Initialize(string apiKey, Context appContext)
		{
		}
	}
}
