using Android.OS;
using Android.Gms.Maps.Model;
using Cytazo.Apps;
using Cytazo.Apps.Droid;
using Cytazo.Apps.Droid.Renderers;
using Xamarin.Forms;
using Android.Gms.Maps;
using Xamarin.Forms.Maps.Android;


[assembly: ExportRenderer(typeof(Cytazo.Apps.Views.CustomViews.CustomMap), typeof(DisposeMapRenderer))]

namespace Cytazo.Apps.Droid.Renderers
{
    public class DisposeMapRenderer : MapRenderer
    {
        bool _disposed;

public DisposeMapRenderer()
{}

 /// <summary>
 /// Runs the MapView, if there is one, through its pause and destroy lifecycle calls before
 /// disposing it, once, and then disposes the base renderer.
 /// </summary>
 protected override void Dispose(bool disposing)
        {
            if (disposing && !_disposed && Control != null)
            {
                _disposed = true;
                Control.OnPause();
                Control.OnDestroy();
                Control.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
