using Android.Content.Res;
using Android.Support.Design.Widget;
using Cytazo.Apps.Droid.Renderers;
using Cytazo.Apps.Views.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(FloatingActionButtonView), typeof(FloatingActionButtonViewRenderer))]

namespace Cytazo.Apps.Droid.Renderers
{
    /// <summary>
    /// Draws the view as a native floating action button, passes its taps to Clicked and gives the
    /// view a Show action that shows or hides the native button.
    /// </summary>
    public class FloatingActionButtonViewRenderer : ViewRenderer<FloatingActionButtonView, FloatingActionButton>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<FloatingActionButtonView> e)
        {
            base.OnElementChanged(e);
            if (Control != null || e.NewElement == null)
                return;

            var fab = new FloatingActionButton(Context);
            fab.BackgroundTintList = ColorStateList.ValueOf(Element.ColorNormal.ToAndroid());
            fab.RippleColor = Element.ColorRipple.ToAndroid();
            // Clicked is read at each tap, since a binding may replace it after the button is made.
            fab.Click += (sender, args) => Element.Clicked?.Invoke(sender, args);
            SetNativeControl(fab);

            Element.Show = show =>
            {
                if (show)
                    Control.Show();
                else
                    Control.Hide();
            };
        }
    }
}
