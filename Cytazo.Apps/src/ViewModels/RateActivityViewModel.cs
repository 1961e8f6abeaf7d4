/*
 * Lets the user pick a one-to-five star rating for a conference activity and submit it.
 * RatingCommand receives the tapped star's number as a string and redraws the five star glyphs and
 * the caption. SubmitCommand sends the stored rating through App.Context.Api. On success it marks
 * the activity rated in local storage, broadcasts "ActivityRated" and closes the modal page.
 */
using System;
using Cytazo.Apps.Helpers;
using Xamarin.Forms;
using Cytazo.Apps.Models;
using Cytazo.Apps.Interfaces;

namespace Cytazo.Apps.ViewModels
{
    public class RateActivityViewModel : ViewModelBase
    {
        /// <summary>
        /// Zero means no star has been tapped yet; Submit refuses to send it.
        /// </summary>
        int _rating = 0;
        ConferenceActivity _activity; 


        public Command SubmitCommand { get; set; }
        public Command<string> RatingCommand { get; set; }

        private void UpdateStars(string ratingString)
        {
            _rating = Convert.ToInt32(ratingString);

            Star1 = _rating > 0 ? "\uE838" : "\uE83A";
            Star2 = _rating > 1 ? "\uE838" : "\uE83A";
            Star3 = _rating > 2 ? "\uE838" : "\uE83A";
            Star4 = _rating > 3 ? "\uE838" : "\uE83A";
            Star5 = _rating > 4 ? "\uE838" : "\uE83A";

            this.OnPropertyChanged("Star1");
            this.OnPropertyChanged("Star2");
            this.OnPropertyChanged("Star3");
            this.OnPropertyChanged("Star4");
            this.OnPropertyChanged("Star5");

            RatingText = _rateText[_rating - 1];
            this.OnPropertyChanged("RatingText");
        }

        public string ActivityTitle { get; set; }

        public Color RateColor { get; set; }

        public string Star1 { get; set; }

        public string Star2 { get; set; }

        public string Star3 { get; set; }

        public string Star4 { get; set; }

        public string Star5 { get; set; }

        public string RatingText { get; set; }

        string[] _rateText = { "Not so good", "It was ok", "I liked it", "Very good", "Amazing" };

        //Constructor
        public RateActivityViewModel(ConferenceActivity activity)
        {
            _activity = activity;
            RateColor = Color.FromHex(App.Context.CurrentConference.Style.NavBarColor);
            RatingText = "Tap on a star!";

            Star1 = "\uE83A";
            Star2 = "\uE83A";
            Star3 = "\uE83A";
            Star4 = "\uE83A";
            Star5 = "\uE83A";

            ActivityTitle = _activity.Title;
            SubmitCommand = new Command(Submit);
            RatingCommand = new Command<string>(UpdateStars);
        }

        async void Submit()
        {
            if(_rating == 0)
            {
                DependencyService.Get<IDialogService>().Toast("Choose a rating");
                return;
            }

            DependencyService.Get<IDialogService>().ShowLoading("Submitting...");

            var result = await App.Context.Api.RateActivity(_rating, _activity.ActivityId);

            // Storage is updated only when the API reports success; a false result leaves the
            // activity unchanged and just shows a toast.
            if(result)
            {
                _activity.HasRating = true;
                App.Context.Storage.Upsert<ConferenceActivity>(_activity);
                DependencyService.Get<IDialogService>().HideLoading();
                // Broadcast before the pop, with ViewModelBase as the sender type so that
                // ViewModelBase subscribers to "ActivityRated" are reached.
                MessagingCenter.Send(this as ViewModelBase, "ActivityRated");
                await App.Context.PopModalPage();

            }else
            {
                DependencyService.Get<IDialogService>().HideLoading();
                DependencyService.Get<IDialogService>().Toast("Error");
            }
        }
    }
}
