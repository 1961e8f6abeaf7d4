/*
 * Finds the AppCompat toolbar among the navigation renderer's children when the renderer is first
 * attached. Later, whenever ApplicationView.ShowShadowProperty changes, it gives that toolbar a 4
 * dp elevation shadow or none.
 */
using System.ComponentModel;
using Android.Support.V7.Widget;
using Android.Util;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using Cytazo.Apps.Views;
using NavigationPage = Xamarin.Forms.NavigationPage;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Cytazo.Apps.Views.ApplicationView), typeof(Cytazo.Apps.Droid.Renderers.NavigationPageRendererC))]
namespace Cytazo.Apps.Droid.Renderers
{
    public class NavigationPageRendererC : Xamarin.Forms.Platform.Android.AppCompat.NavigationPageRenderer
    {
        Toolbar toolbar;
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName != ApplicationView.ShowShadowProperty.PropertyName)
                return;

            // Elevation exists only from API 21, and nothing happens until the toolbar has been
            // found.
            if (toolbar == null || (int)Build.VERSION.SdkInt < 21)
                return;

            DisplayMetrics dm = Context.Resources.DisplayMetrics;
            // Elevation is in pixels, so 4 dp becomes 8 px at density 2.
            if ((bool)Element.GetValue(ApplicationView.ShowShadowProperty))
                toolbar.Elevation = 4 * dm.Density;
            else
                toolbar.Elevation = 0;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
                return;

            for (var i = 0; i < ChildCount; i++)
            {
                // Matches on the runtime type's simple name, and if several children match, the
                // last one is kept.
                if (GetChildAt(i).GetType().Name.Equals("Toolbar"))
                    toolbar = (Toolbar)GetChildAt(i);
            }
        }
    }
}
