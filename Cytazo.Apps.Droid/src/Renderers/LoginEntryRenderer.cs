/*
 * Strips the native background from LoginEntry fields and centres their text when CenterText is
 * set.
 */
using Android.Graphics.Drawables;
using Android.Views;
using Cytazo.Apps;
using Cytazo.Apps.Droid;
using Cytazo.Apps.Droid.Renderers;
using Cytazo.Apps.Views.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(LoginEntry), typeof(LoginEntryRenderer))]

namespace Cytazo.Apps.Droid.Renderers
{
    public class LoginEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Only a newly attached element is styled. The cast to LoginEntry holds because the
            // renderer is exported for LoginEntry.
            if (Control != null && e.NewElement != null)
            {
                var entry = (LoginEntry)Element;
                Control.SetBackgroundDrawable(null);
                if(entry.CenterText)
                    Control.Gravity = GravityFlags.Center;
            }
        }
    }
}
