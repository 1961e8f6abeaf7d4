/*
 * Builds a "Places" tab page with a locations tab and an info tab, removes both tabs when Popped
 * is called, and broadcasts a "SetNavShadow" message set to false each time it appears.
 */
using Cytazo.Apps.Interfaces;
using Cytazo.Apps.Views.CustomViews;
using Xamarin.Forms;
using Cytazo.Apps.Helpers;

namespace Cytazo.Apps.Views
{
    public class PlacesTabbedPage : ColoredTabbedPage, IPopper
    {
        public PlacesTabbedPage()
        {
            Title = "Places";

            // Only iOS tabs get icon images; other platforms get tabs with titles only.
            if (Device.OS == TargetPlatform.iOS)
            {
                Children.Add(new LocationsView()
                {
                    Title = "Locations",
                    Icon = new FileImageSource() { File = "Location.png" }
                });

                Children.Add(new EventsView()
                {
                    Title = "Info",
                    Icon = new FileImageSource() { File = "Events.png" }
                });
            }
            else
            {
                Children.Add(new LocationsView() { Title = "Locations" });

                Children.Add(new EventsView() { Title = "Info" });
            }
        }

        public void Popped()
        {
            Children?.Clear();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Only subscribers registered for "SetNavShadow" with ViewModelBase as the sender type
            // receive this message.
            MessagingCenter.Send(new ViewModelBase(), "SetNavShadow", false);
        }
    }
}
