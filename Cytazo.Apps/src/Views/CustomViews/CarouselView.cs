using System.Collections.Generic;
using Xamarin.Forms;

namespace Cytazo.Apps.Views.CustomViews
{
    /// <summary>
    /// A horizontal scroller of page-wide slides. The platform renderer snaps the scroll to a slide
    /// and keeps SelectedIndex on the slide shown.
    /// </summary>
    public class CarouselView : ScrollView
    {
        readonly StackLayout _slides;

        public int SelectedIndex { get; set; }

        public new IList<View> Children => _slides.Children;

        public CarouselView()
        {
            Orientation = ScrollOrientation.Horizontal;
            _slides = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
            Content = _slides;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Each slide is as wide as the carousel, so one scroll width moves one slide.
            foreach (var slide in _slides.Children)
                slide.WidthRequest = width;
        }
    }
}
