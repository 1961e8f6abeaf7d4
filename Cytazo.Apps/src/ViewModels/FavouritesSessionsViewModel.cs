using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Models;
using Cytazo.Apps.Views;
using Xamarin.Forms;

namespace Cytazo.Apps.ViewModels
{
    /// <summary>
    /// Shows favourite sessions ordered by start time and grouped under one header per local
    /// calendar day; rebuilds whenever a "FavouriteAdded" message arrives.
    /// </summary>
    public class FavouritesSessionsViewModel : ViewModelBase
    {
        public Command ItemSelectedCommand;

        public Color GroupedHeaderBgColor { get; set; }

        public Color GroupedHeaderTextColor { get; set; }

        public FavouritesSessionsViewModel()
        {
            SortedActivities = new ObservableCollection<GroupedActivities>();
            ItemSelectedCommand = new Command(o => { ItemSelected((ConferenceActivity)o); });

            GroupedHeaderBgColor = Color.FromHex(App.Context.CurrentConference.Style.GroupedHeaderBackgroundColor);
            GroupedHeaderTextColor = Color.FromHex(App.Context.CurrentConference.Style.GroupedHeaderTextColor);

            Render();

            MessagingCenter.Subscribe<SessionView>(this, "FavouriteAdded", s => { Render(); });
        }

        public ObservableCollection<GroupedActivities> SortedActivities { get; set; }

        Task _rendering = Task.CompletedTask;

        private void Render()
        {
            // Each render builds its own collection off the UI thread, then hands it to the bound
            // property on the main thread so the view only sees a finished collection. With no
            // favourites it stays empty, so no stale groups are kept. Each render starts after the
            // one before it, so the last one asked for is the last one shown.
            var sortedActivities = new ObservableCollection<GroupedActivities>();
            _rendering = _rendering.ContinueWith(r => UpdateList(sortedActivities)).ContinueWith(s => Device.BeginInvokeOnMainThread(() => UpdateUI(sortedActivities)));
        }

        private void UpdateUI(ObservableCollection<GroupedActivities> sortedActivities)
        {
            SortedActivities = sortedActivities;
            OnPropertyChanged(nameof(SortedActivities));
        }

        private void UpdateList(ObservableCollection<GroupedActivities> sortedActivities)
        {
            if (App.Context.CurrentConference != null)
            {
                var activities = App.Context.CurrentConference.Activities.Where(x => x.IsFavourite);

                if (!activities.Any())
                {
                    return;
                }

                // Sorting before grouping keeps both the day headers and the sessions within each
                // day in start-time order.
                foreach (var g in activities.OrderBy(a => a.StartTime))
                {
                    // Built apart and set once, so names are not appended twice by repeated or
                    // overlapping renders; speaker ids with no matching speaker are skipped.
                    var bySpeakers = "";
                    foreach (var item in g.SpeakerIdsKey)
                    {
                        var speaker = App.Context.CurrentConference.Speakers.Where(c => c.SpeakerId == item.SpeakerId).FirstOrDefault();
                        if (speaker != null)
                        bySpeakers += speaker.FullName + ", ";
                    }
                    // Drops the trailing ", " separator, e.g. "Ann, Bob, " becomes "Ann, Bob".
                    if (bySpeakers.Length > 0)
                    bySpeakers = bySpeakers.Substring(0, bySpeakers.Length - 2);
                    g.BySpeakers = bySpeakers;

                    // Day headers use local time, so a session near midnight UTC can fall under a
                    // different day than its stored offset suggests.
                    string title = g.StartTime.LocalDateTime.ToString("MMMM dd");
                    var h = sortedActivities.FirstOrDefault(x => x.Title == title);
                    if (h == null)
                    {
                        sortedActivities.Add(new GroupedActivities { Title = title });
                        h = sortedActivities.Last();
                    }
                    h.Add(g);
                }

            }
        }

        private async void ItemSelected(ConferenceActivity activity)
        {
            await App.Context.NavigateToPage(new SessionView(activity));
        }

        /// <summary>
        /// Must be called to stop further renders for this instance after the page goes away.
        /// </summary>
        public void Dispose()
        {
            MessagingCenter.Unsubscribe<SessionView>(this, "FavouriteAdded");
        }

        public class GroupedActivities : ObservableCollection<ConferenceActivity>
        {

            public Color GroupedHeaderBgColor { get { return Color.FromHex(App.Context.CurrentConference.Style.GroupedHeaderBackgroundColor); } }

            public Color GroupedHeaderTextColor { get { return Color.FromHex(App.Context.CurrentConference.Style.GroupedHeaderTextColor); } }

            public string Title { get; set; }
        }
    }
}
