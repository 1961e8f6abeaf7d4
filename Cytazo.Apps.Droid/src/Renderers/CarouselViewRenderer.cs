/*
 * Runs a paged carousel over a native HorizontalScrollView, treating each page as exactly one view
 * width. A repeating timer advances CarouselView.SelectedIndex and scrolls to it. Touch pauses
 * that timer, tracks the drag direction, snaps to a whole page on release and recomputes the index
 * shortly after. Every scroll goes through ScrollToIndex, which posts it to the main thread.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;
using Timer = System.Timers.Timer;
using Cytazo.Apps.Views.CustomViews;
using Android.Views.Animations;
using CarouselView = Cytazo.Apps.Views.CustomViews.CarouselView;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Cytazo.Apps.Views.CustomViews.CarouselView), typeof(Cytazo.Apps.Droid.Renderers.CarouselViewRenderer))]
namespace Cytazo.Apps.Droid.Renderers
{
    public class CarouselViewRenderer : ViewRenderer<Xamarin.Forms.ScrollView, Android.Widget.HorizontalScrollView>
    {
        private int _prevScrollX;
        private bool _disposed;
        /// <summary>
        /// Signed change in ScrollX between the last two Move events. Its sign picks the snap
        /// direction, and it drops back to 0 when the drag pauses.
        /// </summary>
        private int _deltaX;
        private bool _motionDown;
        private Timer _deltaXResetTimer;
        private Timer _scrollStopTimer;
        private Timer _indexTimer;
        private Android.Widget.HorizontalScrollView _scrollView;

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ScrollView> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
                return;

            // Repeats every 4000 ms because AutoReset defaults to true, and its handler runs on a
            // thread-pool thread.
            _indexTimer = new Timer(4000);
            _indexTimer.Start();
            _indexTimer.Elapsed += _indexTimer_Elapsed;

            // Runs once per start, and each Move restarts it. So _deltaX is cleared only after 100
            // ms without movement, and a release after a pause snaps to the nearest page.
            _deltaXResetTimer = new Timer(100) { AutoReset = false };
            _deltaXResetTimer.Elapsed += (sender, args) => _deltaX = 0;

            // Runs once, 200 ms after release, so the snap scroll has time to move before
            // SelectedIndex is recomputed.
            _scrollStopTimer = new Timer(200) { AutoReset = false };
            _scrollStopTimer.Elapsed += (sender, args) => UpdateSelectedIndex();

            _scrollView = new Android.Widget.HorizontalScrollView(Forms.Context);
            _scrollView.HorizontalScrollBarEnabled = false;
            _scrollView.Touch += HScrollViewTouch;

            SetNativeControl(_scrollView);
        }

        protected override void Dispose(bool disposing)
        {
            // The timers are stopped with the renderer, so none fires on a disposed element.
            if (disposing && !_disposed)
            {
                _disposed = true;
                _indexTimer?.Dispose();
                _deltaXResetTimer?.Dispose();
                _scrollStopTimer?.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            Console.Write(((CarouselView)Element).Width);
        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);
        }

        private void HScrollViewTouch(object sender, View.TouchEventArgs e)
        {
            e.Handled = false; //let the event propagate up to the scrollView

            switch (e.Event.Action)
            {
                case MotionEventActions.Move:
                    _deltaXResetTimer.Stop();
                    _deltaX = _scrollView.ScrollX - _prevScrollX;
                    _prevScrollX = _scrollView.ScrollX;
                    UpdateSelectedIndex();
                    _deltaXResetTimer.Start();
                    return;

                case MotionEventActions.Down:
                    _motionDown = true;
                    // Both timers stop while the finger is down, so neither an auto-advance nor a
                    // pending index update competes with the drag.
                    _indexTimer.Stop();
                    _scrollStopTimer.Stop();
                    return;

                case MotionEventActions.Up:
                    _motionDown = false;
                    _indexTimer.Start();
                    // The snap uses the _deltaX of the last movement, and the index is refreshed
                    // when the 200 ms timer fires.
                    SnapScroll();
                    _scrollStopTimer.Start();
                    return;
            }
        }

        private void _indexTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            var count = ((CarouselView)Element).Children.Count;
            // With 3 children and index 2, the index wraps to 0; any other index advances by one.
            if(((CarouselView)Element).SelectedIndex == count - 1)
            {
                ((CarouselView)Element).SelectedIndex = 0;
                ScrollToIndex(((CarouselView)Element).SelectedIndex);
                return;
            }

            ((CarouselView)Element).SelectedIndex += 1;
            ScrollToIndex(((CarouselView)Element).SelectedIndex);
        }

        private void UpdateSelectedIndex()
        {
            // Adding half a width picks the page whose centre is nearest. With width 1000, ScrollX
            // 1400 gives 1900 / 1000 = 1 and ScrollX 1600 gives 2. The integer division needs a
            // nonzero, laid-out width.
            var deltaXOriented = _scrollView.ScrollX + (_scrollView.Width / 2);
            ((CarouselView)Element).SelectedIndex = deltaXOriented / _scrollView.Width;
        }

        private void SnapScroll()
        {
            float relativeXTruncated = (float)_scrollView.ScrollX / _scrollView.Width;
            // With ScrollX 1400 and width 1000 the ratio is 1.4. Scrolling back (_deltaX < 0)
            // floors to page 1, scrolling forward ceils to page 2, and with no recent movement it
            // rounds to 1. Math.Round sends an exact .5 to the even page.
            double targetIndex = _deltaX < 0 ? System.Math.Floor(relativeXTruncated) :
                _deltaX > 0 ? System.Math.Ceiling(relativeXTruncated) : System.Math.Round(relativeXTruncated);

            ScrollToIndex((int)targetIndex);
        }

        private void ScrollToIndex(int targetIndex)
        {
            var targetX = targetIndex * _scrollView.Width;
            // SmoothScrollTo must run on the UI thread, and this method is reached from timer
            // callbacks.
            Device.BeginInvokeOnMainThread(() => _scrollView.SmoothScrollTo(targetX, 0));
        }
    }

}
