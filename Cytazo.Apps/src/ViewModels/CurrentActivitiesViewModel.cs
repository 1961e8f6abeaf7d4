/*
 * Shows the conference activities that are running right now and opens a session page when one is
 * tapped. The list is computed when the view model is built and again by the refresh command. That
 * command raises IsRefreshing around the reload so a bound refresh indicator can show and then
 * clear. When App.Context.CurrentConference is null nothing is loaded, and Activities keeps its
 * previous value.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Cytazo.Apps.Models;
using Cytazo.Apps.Views;
using System.Windows.Input;
using System.Runtime.CompilerServices;

namespace Cytazo.Apps.ViewModels
{
    public class CurrentActivitiesViewModel : Helpers.ViewModelBase
    {
        bool isRefreshing = false;

        /// <summary>
        /// Wraps ItemSelected; the command parameter must be a ConferenceActivity, or the cast
        /// throws.
        /// </summary>
        public ICommand ItemSelectedCommand;

        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set
            {
                isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        public List<ConferenceActivity> Activities { get; set; }

        public ICommand RefreshList { get; set; }

        public CurrentActivitiesViewModel()
        {
            ItemSelectedCommand = new Command(o =>
            {
                this.ItemSelected((ConferenceActivity)o);
            });

            RefreshList = new Command(this.RefreshListCommand);

           UpdateList();

        }

        private void RefreshListCommand()
        {
            // The reload runs synchronously between the two assignments, so the flag stays true
            // only for as long as UpdateList takes.
            IsRefreshing = true;
            OnPropertyChanged("IsRefreshing");

            UpdateList();
            
            IsRefreshing = false;
            OnPropertyChanged("IsRefreshing");
        }



        private void UpdateList()
        {
            if (App.Context.CurrentConference != null)
            {
                this.Activities = GetCurrentActivities(App.Context.CurrentConference.Activities);
                this.OnPropertyChanged("Activities");
            }
        }

        /// <summary>
        /// An activity is kept when the current local time falls inside its start and end, both
        /// ends included. For example, an activity from 10:00 to 11:00 is kept at 10:00, 10:30 and
        /// 11:00 but not at 11:01. Both offsets are converted to local time before they are
        /// compared with DateTime.Now.
        /// </summary>
        private List<ConferenceActivity> GetCurrentActivities(List<ConferenceActivity> activities)
        {
            var currentActivities = new List<ConferenceActivity>();
            foreach (var item in activities)
            {
                if (item.StartTime.LocalDateTime <= DateTime.Now)
                {
                    if (item.EndTime.LocalDateTime >= DateTime.Now)
                    {
                        currentActivities.Add(item);
                    }

                }
            }

            return currentActivities;
        }
        
        private async void ItemSelected(ConferenceActivity activity)
        {
            // Pushes a SessionView for the tapped activity through App.Context's navigation.
            await App.Context.NavigateToPage(new SessionView(activity));
        }
    }
}
