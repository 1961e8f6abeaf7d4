/*
 * Wraps one question item for display and lets the user vote on it. The constructor copies the
 * rating and vote state from the model and uses a fixed message when no answer exists. Each vote
 * command updates the model and this view model together, then notifies the view of both values.
 */
using Cytazo.Apps.Helpers;
using Xamarin.Forms;
using Cytazo.Apps.Models;
using Cytazo.Apps.Interfaces;

namespace Cytazo.Apps.ViewModels
{
    public class QuestionItemViewModel : ViewModelBase
    {
        public QAItem Model { get; set; }

        public Command UpVoteCommand { get; set; }
        public Command DownVoteCommand { get; set; }

        public string Answer { get; set; }

        public int Rating { get; set; }

        public QARating RatingState { get; set; }

        public QuestionItemViewModel(QAItem model)
        {
            Model = model;
            Rating = model.Rating;
            Answer = string.IsNullOrEmpty(model.Answer) ? "This question is yet to be aswered." : model.Answer;
            RatingState = model.RatingState;
            UpVoteCommand = new Command(UpVote);
            DownVoteCommand = new Command(DownVote);
        }

        private void DownVote()
        {
           // A down vote is refused when one is already recorded or the rating is zero, so this
           // path never takes the rating below zero. For example, a rating of 3 after an up vote
           // becomes 2.
           if(Model.RatingState != QARating.Down && Model.Rating > 0)
            {
                Model.RatingState = QARating.Down;
                RatingState = QARating.Down;
                Model.Rating--;
                Rating = Model.Rating;
                this.OnPropertyChanged("Rating");
                this.OnPropertyChanged("RatingState");
            }
        }

        private void UpVote()
        {
            if(Model.RatingState != QARating.Up)
            {
                Model.RatingState = QARating.Up;
                RatingState = QARating.Up;
                Model.Rating++;
                Rating = Model.Rating;
                this.OnPropertyChanged("Rating");
                this.OnPropertyChanged("RatingState");
            }
        }
    }
}
