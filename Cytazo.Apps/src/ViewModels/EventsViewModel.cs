/*
 * Lists the current conference's places that have coordinates. When one is tapped, its title and
 * position go to the device's external maps app through the ExternalMaps plugin.
 */
using Cytazo.Apps.Models;
using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace Cytazo.Apps.ViewModels
{
    public class EventsViewModel : Helpers.ViewModelBase
    {
        public List<Place> EventsList { get; set; }
        public ICommand ItemSelectedCommand { get; set; }
        public string HeaderText { get; set; }

        public EventsViewModel()
        {
            this.HeaderText = "Show In Maps";
            this.OnPropertyChanged("HeaderText");
           
            ItemSelectedCommand = new Command(o =>
            {
                this.ItemSelected((Place)o);
            });

            fillEventsList();
        }

        private void fillEventsList()
        {
            // Places missing either Latitude or Longitude are dropped here, which is what lets the
            // (double) casts in ItemSelected always find a value.
            this.EventsList = App.Context.CurrentConference.Places.Where(x => x.Latitude != null && x.Longitude != null).ToList();
            this.OnPropertyChanged("EventsList");
        }

        private void ItemSelected(Place ev)
        {
            CrossExternalMaps.Current.NavigateTo(ev.Title, (double)ev.Latitude, (double)ev.Longitude, NavigationType.Default);
        }
    }
}
