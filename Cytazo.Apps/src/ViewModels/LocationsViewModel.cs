/*
 * Holds the current conference's places that have both coordinates, filled once when the view
 * model is built. It raises no change notifications, so bindings see only the list set during
 * construction.
 */
using Cytazo.Apps.Models;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Cytazo.Apps.ViewModels
{
    public class LocationsViewModel
    {
        public List<Place> EventsList { get; set; }

        public LocationsViewModel()
        {
            EventsList = new List<Place>();
            FillLocationList();
        }

        private void FillLocationList()
        {
            this.EventsList = App.Context.CurrentConference.Places.Where(x => x.Longitude != null && x.Latitude != null).ToList();
        }
    }
}
