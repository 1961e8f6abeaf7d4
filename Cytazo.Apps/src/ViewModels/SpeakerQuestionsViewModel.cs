/*
 * Lists a speaker's prepared questions and opens a send page for the one tapped. The list is
 * stored as given and announced once in the constructor. QuestionTappedCommand passes the tapped
 * question to a new SpeakerSendQuestionView and navigates to it.
 */
using System;
using System.Collections.Generic;
using Cytazo.Apps.Models;
using Xamarin.Forms;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Views;

namespace Cytazo.Apps.ViewModels
{
    public class SpeakerQuestionsViewModel : ViewModelBase
    {
        public List<SpeakerQuestion> Questions { get; set; }

        public Command<SpeakerQuestion> QuestionTappedCommand { get; set; }

        public SpeakerQuestionsViewModel(List<SpeakerQuestion> questions)
        {
            this.Questions = questions;
            this.OnPropertyChanged("Questions");

            QuestionTappedCommand = new Command<SpeakerQuestion>(QuestionTapped);
        }

        private async void QuestionTapped(SpeakerQuestion question)
        {
            await App.Context.NavigateToPage(new SpeakerSendQuestionView(question));
        }
    }
}
