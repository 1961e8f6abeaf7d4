/*
 * Lists the questions of one activity that are open and not yet answered, and opens the answer
 * page for a tapped question. Render filters on a background task and then publishes the result on
 * the main thread. Register subscribes to "QuestionAvailable" so that each such message re-runs
 * Render, and Unregister removes that subscription, so the two calls belong together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Models;
using Xamarin.Forms;
using Cytazo.Apps.Views;

namespace Cytazo.Apps.ViewModels
{
    public class AvailableQuestionsViewModel : ViewModelBase
    {
        public ConferenceActivity _activity;
        public Command<SpeakerQuestion> QuestionTappedCommand { get; set; }

        public List<SpeakerQuestion> Questions { get; set; }
        public AvailableQuestionsViewModel(ConferenceActivity activity)
        {
            QuestionTappedCommand = new Command<SpeakerQuestion>(QuestionTapped);

            _activity = activity;
        }

        internal void Register()
        {
            // Every "QuestionAvailable" message sent with a ViewModelBase sender triggers a full
            // Render.
            MessagingCenter.Subscribe<ViewModelBase>(this, "QuestionAvailable", (s) => {
                Render();
            });
        }

        internal void Unregister()
        {
            MessagingCenter.Unsubscribe<ViewModelBase>(this, "QuestionAvailable");
        }

        async void QuestionTapped(SpeakerQuestion obj)
        {
            await App.Context.NavigateToPage(new AnswerQuestionView(obj));


        }

        public async void Render()
        {
            List<SpeakerQuestion> qs = null;
            await Task.Run(() =>
            {
                // The activity is looked up again by id in the current conference, so the filter
                // sees that conference's current question list. A question is kept only if
                // AvailableFrom is set, is at or before UTC now, and Answered is false. For
                // example, a question with a null AvailableFrom is always left out.
                qs = App.Context.CurrentConference.Activities.FirstOrDefault(x => x.ActivityId == _activity.ActivityId).Questions.Where(q => (q.AvailableFrom.HasValue && q.AvailableFrom.Value <= DateTime.UtcNow) && !q.Answered).ToList();
            }).ContinueWith((s) => {

                 // The continuation does not run on the UI thread, so the assignment and change
                 // notification are moved to the main thread for binding.
                 Device.BeginInvokeOnMainThread(() =>
                 {
                     Questions = qs;
                     OnPropertyChanged("Questions");
                 });

            });

        }



    }
}
