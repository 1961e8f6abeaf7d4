/*
 * Replaces the standard renderer for every Label. When a label sets FontFamily, it loads a
 * typeface from the app's assets named after that family.
 */
using Android.Graphics;
using Android.Views;
using Cytazo.Apps;
using Cytazo.Apps.Droid;
using Cytazo.Apps.Droid.Renderers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;


[assembly: ExportRenderer(typeof(Label), typeof(CustomFontLabelRenderer))]
namespace Cytazo.Apps.Droid.Renderers
{
    public class CustomFontLabelRenderer : Xamarin.Forms.Platform.Android.LabelRenderer
    {

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (!string.IsNullOrEmpty(e.NewElement?.FontFamily))
            {
                try
                {
                    // FontFamily "Title" loads the asset "Title.ttf". A missing or unreadable file
                    // throws, and the empty catch leaves the label with its default typeface.
                    Typeface font = Typeface.CreateFromAsset(global::Xamarin.Forms.Forms.Context.ApplicationContext.Assets, e.NewElement.FontFamily + ".ttf");
                    Control.Typeface = font;
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
