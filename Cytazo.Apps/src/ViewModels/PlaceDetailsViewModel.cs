/*
 * Backs a place details page. The constructor reads accent colours from the current conference
 * style, wires two commands and copies the place's description, title and address into bindable
 * properties. One command opens a modal picture page; the other hands the place's title and
 * coordinates to the external maps plugin. The map option is visible only when both coordinates
 * are present.
 */
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Models;
using System;
using Xamarin.Forms;
using Cytazo.Apps.Views;

using Xamarin.Forms.Maps;
using Plugin.ExternalMaps.Abstractions;


namespace Cytazo.Apps.ViewModels
{
    public class PlaceDetailsViewModel : ViewModelBase
    {
        Place _place;

        public Command ShowPlacePictureCommand { get; set; }
        public Command ShowPlaceMapCommand { get; set; }

        public bool ShowMapVisible { get; set; } = false;
        public bool ShowImageVisible { get; set; } = false;

        public Color Accent1Color { get; set; } = Color.Black;

        public string PlaceDescription { get; set; }
        public string PlaceTitle { get; set; }
        public string PlaceAddress { get; set; }
        public Color Accent1TextColor { get; set; }
        public PlaceDetailsViewModel(Place place)
        {
            _place = place;
            ShowPlaceMapCommand = new Command(ShowMap);
            Accent1Color = Color.FromHex(App.Context.CurrentConference.Style.Accent1);
            Accent1TextColor = Color.FromHex(App.Context.CurrentConference.Style.NavBarTextColor);
           
            ShowPlacePictureCommand = new Command(showPicture);
          
            Render();
        }

        void Render()
        {
            PlaceDescription = _place.Description;
            PlaceTitle = _place.Title;
            PlaceAddress = _place.Address;
            // Of the values set here, only ShowMapVisible raises a change notification.
            ShowMapVisible = _place.Latitude.HasValue && _place.Longitude.HasValue;
            OnPropertyChanged("ShowMapVisible");
        }

        async void showPicture()
        {
            await App.Context.NavigateToModalPage(new PictureView());
        }


        void ShowMap()
        {
            // Both coordinates must be set, since Value throws InvalidOperationException on a null
            // nullable; ShowMapVisible is true exactly when both are set.
            Plugin.ExternalMaps.CrossExternalMaps.Current.NavigateTo(_place.Title ,_place.Latitude.Value, _place.Longitude.Value, NavigationType.Default);
        }

    }

    

}
