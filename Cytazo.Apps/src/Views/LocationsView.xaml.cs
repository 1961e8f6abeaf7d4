using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using Cytazo.Apps.ViewModels;

namespace Cytazo.Apps.Views
{
    /// <summary>
    /// A map with a pin for each of the conference's places that has coordinates.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationsView : ContentPage
    {
        public LocationsViewModel ViewModel => (LocationsViewModel)BindingContext;

        public LocationsView()
        {
            BindingContext = new LocationsViewModel();
            InitializeComponent();

            // EventsList holds only places with both coordinates.
            foreach (var place in ViewModel.EventsList)
            {
                map.Pins.Add(new Pin
                {
                    Label = place.Title,
                    Address = place.Address,
                    Position = new Position(place.Latitude.Value, place.Longitude.Value)
                });
            }

            if (map.Pins.Count > 0)
                map.MoveToRegion(MapSpan.FromCenterAndRadius(map.Pins.First().Position, Distance.FromKilometers(1)));
        }
    }
}
