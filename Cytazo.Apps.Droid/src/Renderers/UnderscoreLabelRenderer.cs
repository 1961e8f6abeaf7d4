/*
 * Underlines the text of an UnderScoreLabel on Android.
 */
using Android.Graphics;
using Cytazo.Apps.Views.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Cytazo.Apps.Views.CustomViews.UnderScoreLabel), typeof(Cytazo.Apps.Droid.Renderers.UnderscoreLabelRenderer))]
namespace Cytazo.Apps.Droid.Renderers
{
    public class UnderscoreLabelRenderer : LabelRenderer
    {
        public UnderscoreLabelRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // This assignment replaces the whole flag set rather than adding to it, so the
            // underline flag is the only one left set.
            Control.PaintFlags = PaintFlags.UnderlineText;
        }
    }
}
