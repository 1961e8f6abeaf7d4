/*
 * Renders the app's root master-detail page with the standard AppCompat renderer, then turns off
 * system-window fitting each time an element is attached, so the drawer is not padded for system
 * bars.
 */
using Android.Content;
using Android.Support.V7.Widget;
using Android.Util;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Cytazo.Apps.Views.RootPage), typeof(Cytazo.Apps.Droid.Renderers.NavDrawerRenderer))]
namespace Cytazo.Apps.Droid.Renderers
{
    public class NavDrawerRenderer : Xamarin.Forms.Platform.Android.AppCompat.MasterDetailPageRenderer
    {
        /// <summary>
        /// Runs on every element change; the base call comes first, so the fitting setting is
        /// applied after the base renderer's own handling.
        /// </summary>
        protected override void OnElementChanged(Xamarin.Forms.VisualElement oldElement, Xamarin.Forms.VisualElement newElement)
        {
            base.OnElementChanged(oldElement, newElement);
            // With system-window fitting turned off, the drawer is not padded for system bars.
            SetFitsSystemWindows(false);
        }
    }
}
