// Stands in for Xamarin.Forms.Maps on Android (Xamarin.FormsMaps.Init, the MapRenderer) and Google Play services' MapView.
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace Xamarin
{
	public static class FormsMaps
	{
		public static bool IsInitialized { get; private set; }

		public static void Init(Activity activity, Bundle bundle) => IsInitialized = true;
	}
}

namespace Android.Gms.Maps
{
	public class MapView : Android.Views.View
	{
		public MapView(Context context) : base(context)
		{
		}

		public bool IsDestroyed { get; private set; }

		public void OnPause()
		{
		}

		public void OnDestroy() => IsDestroyed = true;
	}
}

namespace Android.Gms.Maps.Model
{
	public class LatLng : Java.Lang.Object
	{
		public LatLng(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; }
		public double Longitude { get; }
	}
}

namespace Xamarin.Forms.Maps.Android
{
	public class MapRenderer : ViewRenderer<Map, global::Android.Gms.Maps.MapView>
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Map> e)
		{
			base.OnElementChanged(e);
			// Only creates an empty MapView here, so pins and regions are not drawn, unlike the
			// library's renderer.
			if (Control == null && e.NewElement != null)
				SetNativeControl(new global::Android.Gms.Maps.MapView(Context));
		}
	}
}
