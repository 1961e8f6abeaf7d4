/*
 * Drives a feed screen with three areas: hashtag tweets, the user's next favourite activities and
 * announcements, each with its own loading and empty or error flags. The two ListViews handed in
 * are kept so that their HeightRequest can be set from the item count after each load.
 * RefreshCommand runs all three loads at once and holds IsBusy until they finish. Tapping an
 * activity builds its SessionView off the calling thread, then navigates to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Models;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Cytazo.Apps.Interfaces;
using Cytazo.Apps.Views;

namespace Cytazo.Apps.ViewModels
{
    public class SocialFeedViewModel : ViewModelBase
	{
        Interfaces.IDialogService _dialog;
        ListView _tweetList;
        ListView _upcomingList;

        public Command GetTweetsCommand { get; set; }

        public bool LoadingSocial { get; set; }

        public Color SpinnerColor { get; set; }

        public bool SocialError { get; set; }

        public string TweetHeader { get; set; }

        public ObservableCollection<TweetPCL> Tweets { get; set; }

        public bool IsBusy { get; set; }

        public bool LoadingUpcoming { get; set; }

        public bool NoUpcoming { get; set; }

        public bool LoadingAnnouncements { get; set; }

        public bool NoAnnouncements { get; set; }

        public Command<ConferenceActivity> ActivityTappedCommand { get; set; }

        public SocialFeedViewModel(ListView tweetlist, ListView upcomingList)
        {
            _upcomingList = upcomingList;
            _tweetList = tweetlist;

            // The header uses the hashtag as stored, while GetTweetsAsync falls back to "#Conf"
            // when it is null.
            TweetHeader = "Tweets - #" + App.Context.CurrentConference.Hashtag;
            SpinnerColor = Color.FromHex(App.Context.CurrentConference.Style.Accent1 ?? "#000000");
            GetTweetsCommand = new Command(async () => await GetTweetsAsync());
            Tweets = new ObservableCollection<TweetPCL>();
            UpcomingActivities = new ObservableCollection<ConferenceActivity>();
            _dialog = DependencyService.Get<Interfaces.IDialogService>();
            ActivityTappedCommand = new Command<ConferenceActivity>(ActivityTapped);
        }

        private async void ActivityTapped(ConferenceActivity activity)
        {
            SessionView view = null; 

            // The SessionView constructor runs on a thread-pool thread; navigation starts only
            // after it returns.
            await Task.Run(() =>
            {
                view = new SessionView(activity);
            });

            await App.Context.NavigateToPage(view);
        }

        #region Refresh

        private Command refreshCommand;

        /// <summary>
        /// Created on first access and then reused, so every binding gets the same Command
        /// instance; the two load commands below follow the same pattern.
        /// </summary>
        public System.Windows.Input.ICommand RefreshCommand
        {
            get
            {
                return refreshCommand ??
                       (refreshCommand = new Command(async () => await ExecuteRefreshCommandAsync()));
            }
        }

        private Command _loadAnnouncementsCommand;

        public System.Windows.Input.ICommand LoadAnnouncementsCommand
        {
            get
            {
                return _loadAnnouncementsCommand ??
                       (_loadAnnouncementsCommand = new Command(async () => await LoadAnnouncements()));
            }
        }

        private Command _loadUpcomingActivitiesCommand;

        public  System.Windows.Input.ICommand LoadUpcomingActivitiesCommand
        {
            get
            {
                return _loadUpcomingActivitiesCommand ??
                       (_loadUpcomingActivitiesCommand = new Command(async () => await LoadUpcomingActivities()));
            }
        }

        public ObservableCollection<ConferenceActivity> UpcomingActivities { get; set; }
        #endregion

        #region Tasks

        async Task ExecuteRefreshCommandAsync ()
		{
            this.IsBusy = true;
            OnPropertyChanged("IsBusy");

            // The three loads run concurrently, and IsBusy stays true until the slowest one
            // completes.
            await Task.WhenAll(
              GetTweetsAsync(),
              LoadUpcomingActivities(),
              LoadAnnouncements()
            );

            this.IsBusy = false;
            OnPropertyChanged("IsBusy");
        }

        async Task LoadAnnouncements()
        {
            NoAnnouncements = false;
            OnPropertyChanged("NoAnnouncements");
            LoadingAnnouncements = true;
            OnPropertyChanged("LoadingAnnouncements");

            // No announcements are fetched: after a fixed two-second wait the area always ends in
            // the no-announcements state.
            await Task.Delay(2000);

            LoadingAnnouncements = false;
            OnPropertyChanged("LoadingAnnouncements");
            NoAnnouncements = true;
            OnPropertyChanged("NoAnnouncements");
        }

        async Task LoadUpcomingActivities()
        {
            NoUpcoming = false;
            OnPropertyChanged("NoUpcoming");
            LoadingUpcoming = true;
            OnPropertyChanged("LoadingUpcoming");
            UpcomingActivities.Clear();
            // The list is collapsed while loading and is resized below at 100 units per row, so 3
            // activities give 300.
            _upcomingList.HeightRequest = 0;
            List<ConferenceActivity> activities = null;

            await Task.Run(() => {
                // Keeps favourites that start after the current local time, earliest first.
                activities = App.Context.CurrentConference.Activities.Where(x => x.StartTime > DateTime.Now && x.IsFavourite).OrderBy(x => x.StartTime).ToList();
            });

            // A new collection replaces the old one, so the property change below is what makes
            // the view rebind. At most ten activities are kept.
            UpcomingActivities = new ObservableCollection<ConferenceActivity>(activities.Take(10));
            _upcomingList.HeightRequest = UpcomingActivities.Count * 100;
            OnPropertyChanged("UpcomingActivities");
            LoadingUpcoming = false;
            OnPropertyChanged("LoadingUpcoming");

            if(UpcomingActivities.Count == 0)
            {
                this.NoUpcoming = true;
                OnPropertyChanged("NoUpcoming");
            }
        }

        async Task GetTweetsAsync()
        {
            try
            {
                SocialError = false;
                OnPropertyChanged("SocialError");
                // The old collection is emptied before being replaced, so the list shows nothing
                // while the request runs.
                Tweets.Clear();

                // HeightRequest changes are posted to the main thread; this one collapses the list
                // during loading.
                Device.BeginInvokeOnMainThread(() =>
                {
                    _tweetList.HeightRequest = 0;
                });

                LoadingSocial = true;
                OnPropertyChanged("LoadingSocial");

                var tweets = await DependencyService.Get<ITwitterService>().GetTweets(App.Context.CurrentConference.Hashtag ?? "#Conf");
                Tweets = new ObservableCollection<TweetPCL>(tweets);
                OnPropertyChanged("Tweets");
                LoadingSocial = false;
                OnPropertyChanged("LoadingSocial");

                Device.BeginInvokeOnMainThread(() =>
                {
                    // Each tweet row gets 145 units, so 4 tweets give 580.
                    _tweetList.HeightRequest = Tweets.Count * 145;
                });
            }
            catch(Exception)
            {
                // When the service call throws, the spinner stops and SocialError is raised, and
                // the list stays empty because it was cleared above.
                LoadingSocial = false;
                OnPropertyChanged("LoadingSocial");
                SocialError = true;
                OnPropertyChanged("SocialError");
            }
        }

        #endregion
	}
}
