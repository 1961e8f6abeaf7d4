/*
 * Builds a day-grouped list of conference activities and opens a SpeakerSession page for the
 * selected one. UpdateList rebuilds SortedActivities from App.Context.CurrentConference. It runs
 * in the constructor, on each "ConferenceDownloaded" message from a ViewModelBase and on each
 * "FavouriteAdded" message from a SessionView.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cytazo.Apps.Helpers;
using Xamarin.Forms;
using Cytazo.Apps.Models;
using Cytazo.Apps.Views;

namespace Cytazo.Apps.ViewModels
{
    public class SpeakerSessionsViewModel : ViewModelBase
    {
        public ObservableCollection<GroupedActivities> SortedActivities { get; set; }

        /// <summary>
        /// The command parameter is cast to ConferenceActivity, so a parameter of any other type
        /// throws InvalidCastException.
        /// </summary>
        public Command ItemSelectedCommand;

        public Conference Conference { get; set; }

        public SpeakerSessionsViewModel()
        {
            SortedActivities = new ObservableCollection<GroupedActivities>();

            ItemSelectedCommand = new Command(o =>
            {
                ItemSelected((ConferenceActivity)o);
            });

            MessagingCenter.Subscribe<ViewModelBase>(this, "ConferenceDownloaded", sender => { UpdateList(); });
            UpdateList();

            MessagingCenter.Subscribe<SessionView>(this, "FavouriteAdded", s => {

                this.UpdateList();
            });
        }

        private void UpdateList()
        {
            this.Conference = App.Context.CurrentConference;
            // Nothing is rebuilt when no conference is loaded, so the previous list stays in
            // place.
            if (App.Context.CurrentConference != null && this.Conference != null)
            {
                // Groups are keyed by the local start date formatted as month name and day. They
                // appear in the order their first activity occurs in Activities, and each group is
                // sorted by start time.
                this.SortedActivities = new ObservableCollection<GroupedActivities>(
                                         from a in this.Conference.Activities
                                         group a by a.StartTime.LocalDateTime.ToString("MMMM dd") into g 
                                         select new GroupedActivities(from a in g orderby a.StartTime select a) { Title = g.Key }
                                        );

                this.OnPropertyChanged("SortedActivities");
            }
        }
        private async void ItemSelected(ConferenceActivity activity)
        {
            await App.Context.NavigateToPage(new SpeakerSession(activity));
        }


        /// <summary>
        /// An observable list of one group's activities that carries the group key in Title.
        /// </summary>
        public class GroupedActivities : ObservableCollection<ConferenceActivity> 
        {
            public string Title { get; set; }

            public GroupedActivities(IEnumerable<ConferenceActivity> collection) : base(collection) { }
        }
    }
}
