/*
 * Draws a RoundCachedImage clipped to a circle with a white ring, and frees its bitmap when the
 * hosting page goes away. OnElementChanged finds the host. Inside a ViewCell, it hooks the page's
 * Disappearing event when that page sits directly in a TabbedPage, and otherwise the Popped event
 * of the enclosing NavigationPage. Outside a ViewCell, it hooks Disappearing on the nearest
 * TabbedPage ancestor. Each handler calls Dispose(true), which recycles the bitmap and clears the
 * element's Source, then unsubscribes itself.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Cytazo.Apps.Views.CustomViews.RoundCachedImage), typeof(Cytazo.Apps.Droid.Renderers.RoundImageRenderer))]
namespace Cytazo.Apps.Droid.Renderers
{
    using System;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.OS;
    using Android.Views;
    using Xamarin.Forms.Platform.Android;

    public class RoundImageRenderer : ImageRenderer
    {
        /// <summary>
        /// Set when the element is attached. The handlers read it to unsubscribe and to match the
        /// popped page.
        /// </summary>
        Page page;
        NavigationPage navigPage;
        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);

            // Hooks are made only on first attachment, when there is no old element.
            if (e.OldElement == null)
            {
                // Clipping to a path is not hardware accelerated below API 18, so the view falls
                // back to a software layer there.
                if ((int) Build.VERSION.SdkInt < 18)
                {
                    SetLayerType(LayerType.Software, null);
                }

                if (GetContainingViewCell(e.NewElement) != null)
                {
                    page = GetContainingPage(e.NewElement);

                    // Only a TabbedPage that is the page's direct parent counts here.
                    if (page.Parent is TabbedPage)
                    {
                        page.Disappearing += PageContainedInTabbedPageDisapearing;
                        return;
                    }

                    //Check if it's a child of a navigation page
                    navigPage = GetContainingNavigationPage(page);
                    // If neither host is found, nothing is subscribed and the bitmap is freed only
                    // through normal disposal.
                    if (navigPage != null)
                    {
                        navigPage.Popped += OnPagePopped;
                        return;
                    }
                }
                else
                {
                    // The field is assigned too, so the Disappearing handler can unsubscribe from
                    // the same page.
                    Page parentTabbedPage = page = GetContainingTabbedPage(e.NewElement);
                    if (parentTabbedPage != null)
                    {
                        page.Disappearing += PageContainedInTabbedPageDisapearing;
                    }
                }
            }
        }

        void PageContainedInTabbedPageDisapearing(object sender, EventArgs e)
        {
            Dispose(true);
            page.Disappearing -= PageContainedInTabbedPageDisapearing;
        }

        void OnPagePopped(object s, NavigationEventArgs e)
        {
            // Popped fires for every page leaving this navigation stack, so only the page holding
            // this image triggers disposal.
            if (e.Page == page)
            {
                Dispose(true);
                navigPage.Popped -= OnPagePopped;
            }
        }

        /// <summary>
        /// Walks up the parents recursively until it reaches a Page. The other three helpers below
        /// return null once they pass the root.
        /// </summary>
        Page GetContainingPage(Element element)
        {
            Element parent = element.Parent;
            if (typeof(Page).IsAssignableFrom(parent.GetType()))
            {
                return (Page) parent;
            }
            return GetContainingPage(parent);
        }

        ViewCell GetContainingViewCell(Element element)
        {

            Element parent = element.Parent;
            if (parent == null)
            {
                return null;
            }


            if (typeof(ViewCell).IsAssignableFrom(parent.GetType()))
            {
                return (ViewCell)parent;
            }

            return GetContainingViewCell(parent);
        }

        TabbedPage GetContainingTabbedPage(Element element)
        {
            Element parent = element.Parent;

            if (parent == null)
                return null;

            if (typeof (TabbedPage).IsAssignableFrom(parent.GetType()))
            {
                return (TabbedPage) parent;
            }
            return GetContainingTabbedPage(parent);
        }

        NavigationPage GetContainingNavigationPage(Element element)
        {
            Element parent = element.Parent;

            if (parent == null)
            {
                return null;
            }

            if (typeof (NavigationPage).IsAssignableFrom(parent.GetType()))
            {
                return (NavigationPage) parent;
            }

            return GetContainingNavigationPage(parent);
        }

        protected override bool DrawChild(Canvas canvas, global::Android.Views.View child, long drawingTime)
        {
            try
            {
                // For example, Width 200 and Height 150 give a radius of 75. Taking off half the
                // stroke width leaves 70, centred at (100, 75).
                var radius = Math.Min(Width, Height) / 2;
                var strokeWidth = 10;
                radius -= strokeWidth / 2;

                //Circle Effect
                Path path = new Path();
                path.AddCircle(Width / 2, Height / 2, radius, global::Android.Graphics.Path.Direction.Ccw);

                // Save and Restore limit the clip to the child's drawing. The ring is drawn after
                // Restore so it is not clipped away.
                canvas.Save();
                canvas.ClipPath(path);
                var result = base.DrawChild(canvas, child, drawingTime);
                canvas.Restore();

                //Circle Stroke
                path = new Path();
                path.AddCircle(Width / 2, Height / 2, radius, global::Android.Graphics.Path.Direction.Ccw);
                Paint paint = new Paint();
                paint.AntiAlias = true;
                // The ring is 5 pixels wide, centred on the clip edge.
                paint.StrokeWidth = 5;
                paint.SetStyle(Paint.Style.Stroke);
                paint.Color = global::Android.Graphics.Color.White;
                canvas.DrawPath(path, paint);
                paint.Dispose();
                path.Dispose();
                return result;
            }
            catch (Exception)
            {
            }

            // When the circle drawing throws, the child is drawn without clipping.
            return base.DrawChild(canvas, child, drawingTime);
        }

        /// <summary>
        /// Recycling the bitmap frees its pixel memory. Detaching the drawable and clearing the
        /// element's Source stop the view from holding the recycled bitmap.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // ON RECIVED FULL MEMORY, CALL UNLOAD THE IMAGE
                if (Control != null)
                {
                    var bitmapDrawable = Control.Drawable as BitmapDrawable;
                    if (bitmapDrawable != null)
                    {
                        var bitmap = bitmapDrawable.Bitmap;
                        if (bitmap != null)
                        {
                            bitmap.Recycle();
                            bitmap.Dispose();
                        }
                        bitmapDrawable.Dispose();
                        Control.SetImageDrawable(null);
                    }
                }

                if (Element != null)
                {
                    Element.Source = null;
                }
            }
            Console.WriteLine("Image Disposed!");
            base.Dispose(disposing);
        }

    }
}
