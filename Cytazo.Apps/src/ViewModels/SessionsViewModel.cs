/*
 * Builds the conference schedule as activities grouped by day for a grouped list. Render queues
 * UpdateList on a worker thread through a chain of continuations on _rendering, and then UpdateUI
 * on the main thread. UpdateUI publishes the new grouped collection together with two flat
 * activity lists. A render runs at construction and again on each "QuestionAvailable" or
 * "FilterPassed" message, reading the "ShowPassedActivities" application property each time.
 * Selecting an item opens a SessionView, and Dispose ends both message subscriptions.
 */
using System.Collections.Generic;
using Cytazo.Apps.Models;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using System.Linq;
using Cytazo.Apps.Views;
using Cytazo.Apps.Interfaces;
using Cytazo.Apps.Helpers;
using System;
using System.Windows.Input;
using System.Threading.Tasks;

namespace Cytazo.Apps.ViewModels
{


    public class SessionsViewModel : Helpers.ViewModelBase
    {

        /// <summary>
        /// One day's activities, with Title as the day label. The header colors are read from the
        /// current conference style on every get.
        /// </summary>
        public class GroupedActivities : ObservableCollection<ConferenceActivity>
        {
            public string Title { get; set; }

            public Color GroupedHeaderBgColor
            {
                get { return Color.FromHex(App.Context.CurrentConference.Style.GroupedHeaderBackgroundColor); }
            }

            public Color GroupedHeaderTextColor
            {
                get { return Color.FromHex(App.Context.CurrentConference.Style.GroupedHeaderTextColor); }
            }

        }



        public Conference Conference { get; set; }

        public List<Models.ConferenceActivity> Activities { get; set; }

        public List<Models.ConferenceActivity> ActivitiesWithSpeakers { get; set; }

        int _c;
        public Color GroupedHeaderBgColor { get; set; }

        public Color GroupedHeaderTextColor { get; set; }

        public ICommand ItemSelectedCommand;

        public int C
        {
            get
            {
                return _c;
            }
            set
            {
                _c = value;
                OnPropertyChanged("C");
            }
        }

        public ObservableCollection<GroupedActivities> SortedActivities { get; set; }
        public SessionsViewModel()
        {
            C = 0;

            // The "ShowPassedActivities" key must already exist in Properties, because the
            // dictionary indexer throws when the key is missing.
            Render(Convert.ToBoolean(Application.Current.Properties["ShowPassedActivities"]));

            // The command parameter is cast to ConferenceActivity, so any other type throws
            // InvalidCastException.
            ItemSelectedCommand = new Command(o => { ItemSelected((ConferenceActivity)o); });

            // These subscriptions keep delivering messages to this instance until Dispose removes
            // them.
            MessagingCenter.Subscribe<ViewModelBase>(this, "QuestionAvailable", (s) => {
                Render(Convert.ToBoolean(Application.Current.Properties["ShowPassedActivities"]));
            });


			MessagingCenter.Subscribe<SessionsView>(this, "FilterPassed", (s) => {
				Render(Convert.ToBoolean(Application.Current.Properties["ShowPassedActivities"]));
			});

        }

        Task _rendering = Task.CompletedTask;

        /// <summary>
        /// The list is built on a worker thread and UpdateUI then runs on the main thread. Each
        /// render hands its own collection from one step to the other, and starts after the one
        /// before it, so the last render asked for is the last one shown.
        /// </summary>
        void Render(bool showPassed)
        {
            // The collection is created before queuing, so that both continuations of this render
            // work on the same instance.
            var sortedActivities = new ObservableCollection<GroupedActivities>();
            // ContinueWith runs whether the previous task completed or faulted, so a failed render
            // does not stop later ones in the chain.
            _rendering = _rendering.ContinueWith((r) =>
            {
                UpdateList(showPassed, sortedActivities);
            }).ContinueWith((s) => {

                // UpdateUI raises bound property changes, so it is marshalled onto the main
                // thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    UpdateUI(sortedActivities);
                });
            });


        }

        private void UpdateList(bool showPassed, ObservableCollection<GroupedActivities> sortedActivities)
        {

            // When there is no current conference, the render's collection stays empty.
            if (App.Context.CurrentConference != null)
            {
                
                Conference = App.Context.CurrentConference;
                // Each render fills a new collection, so it replaces every group rather than
                // appending.
                var activities = Conference.Activities;

                if(!showPassed)
                {
                    // Activities whose end time, converted to local time, has already passed are
                    // dropped. Both branches sort by start time.
                    activities = Conference.Activities
                        .Where(x => x.EndTime.ToLocalTime() > DateTime.Now)
                        .OrderBy(a => a.StartTime).ToList();
                }
                else
                    activities = Conference.Activities.OrderBy(a => a.StartTime).ToList();
                
                foreach (var activity in activities)
                {

                    // Built apart and set once, so that repeated or overlapping renders do not add
                    // to the string.
                    var bySpeakers = "";

                    foreach (var item in activity.SpeakerIdsKey)
                    {
                        var speaker = App.Context.CurrentConference.Speakers
                        .Where(c => c.SpeakerId == item.SpeakerId)
                        .FirstOrDefault();
                        if (speaker != null)
                            bySpeakers += speaker.FullName + ", ";
                    }


                    if (bySpeakers.Length > 0)
                    {
                        // Removes the trailing ", ", so "Ann, Bob, " becomes "Ann, Bob". Speaker
                        // IDs with no matching speaker are skipped.
                        bySpeakers = bySpeakers.Substring(0, bySpeakers.Length - 2);
                    }
                    activity.BySpeakers = bySpeakers;

                    // Groups are keyed by local date text such as "March 05". Because activities
                    // arrive sorted by start time, groups are created in order of their first
                    // activity.
                    var title = activity.StartTime.LocalDateTime.ToString("MMMM dd");

                    var group = sortedActivities.Where(x => x.Title == title).FirstOrDefault();
                    if (group == null)
                    {
                        sortedActivities.Add(new GroupedActivities() { Title = title });
                        group = sortedActivities.Last();
                    }
                   group.Add(activity);



                }


            }

        }


        /// <summary>
        /// Publishes the collection that UpdateList built for the same render.
        /// </summary>
        private void UpdateUI(ObservableCollection<GroupedActivities> sortedActivities)
        {
            // Both flat lists are taken from all of the conference's activities, whatever the
            // showPassed filter says.
            ActivitiesWithSpeakers = App.Context.CurrentConference.Activities
                .Where(x => x.SpeakerIdsKey.Count > 0).ToList();
            Activities = App.Context.CurrentConference.Activities;
            OnPropertyChanged("Activities");
            OnPropertyChanged("ActivitiesWithSpeakers");

            SortedActivities = sortedActivities;
            OnPropertyChanged("SortedActivities");

            // The loading dialog is hidden at the end of every render.
            DependencyService.Get<IDialogService>().HideLoading();
        }

        /// <summary>
        /// The SessionView is built on a background task, and navigation waits for that to finish.
        /// </summary>
        private async void ItemSelected(ConferenceActivity activity)
        {
            SessionView view = null;
            await Task.Run(() =>
            {
                view = new SessionView(activity);
            });


            await App.Context.NavigateToPage(view);


        }

 
        /// <summary>
        /// Removing both subscriptions stops later messages from triggering renders on this
        /// instance.
        /// </summary>
        public void Dispose()
        {
            MessagingCenter.Unsubscribe<ViewModelBase>(this, "QuestionAvailable");
            MessagingCenter.Unsubscribe<SessionsView>(this, "FilterPassed");
        }

    }
}
