/*
 * Restyles the native editor of a CustomEditor: gray hint text, no background drawable, and the
 * element's Placeholder shown as the Android hint.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Util;
using Cytazo.Apps.Views.CustomViews;
using Android.Graphics.Drawables;
using Android.Views;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Cytazo.Apps.Views.CustomViews.CustomEditor), typeof(Cytazo.Apps.Droid.Renderers.CustomEditorRenderer))]
namespace Cytazo.Apps.Droid.Renderers
{
    public class CustomEditorRenderer : EditorRenderer
    {
        EditorEditText editor;

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
                return;

            var ctrl = (EditorEditText)this.Control;

            ctrl.SetHintTextColor(Color.Gray.ToAndroid());
            // A null background removes the default EditText underline.
            ctrl.SetBackgroundDrawable(null);

            // The cast relies on the export attribute registering this renderer for CustomEditor.
            if (Element != null)
                ctrl.Hint = ((CustomEditor)this.Element).Placeholder;
        }
    }
}
