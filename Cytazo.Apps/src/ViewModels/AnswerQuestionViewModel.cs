/*
 * Shows one audience question and sends the attendee's answer to it. The constructor copies the
 * question text and alternatives for binding, and the question type decides whether the
 * alternatives list or the text box is visible. AlternativeTapped flips the Selected flag on
 * alternatives, allowing only one choice for single-answer questions. SendAnswer reads those flags
 * and the text into an edit model and posts it through the API. On success it marks the question
 * answered, stores it and pops the page; on any other status it shows an alert and stays.
 */
using System;
using System.Collections.Generic;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Interfaces;
using Cytazo.Apps.Models;
using Cytazo.Apps.Views;
using Cytazo.Apps.Service.Contracts;
using Xamarin.Forms;

namespace Cytazo.Apps.ViewModels
{
    public class AnswerQuestionViewModel : ViewModelBase
    {
        ConferenceActivity _activity;
        SpeakerQuestion _question;
        public string Question { get; set; }
        public Command<SpeakerQuestionAlternative> AlternativeTappedCommand { get; set; }
        public Command SendAnswerCommand { get; set; }


        public List<SpeakerQuestionAlternative> Alternatives { get; set; }

        /// <summary>
        /// Ids of selected alternatives that SendAnswer gathers from the Selected flags. It is
        /// cleared after a rejected send so that a retry rebuilds it from the flags instead of
        /// adding the same ids again.
        /// </summary>
        List<int> _answers { get; set; }

        public Color Accent1Color { get; set; }
        public Color Accent1TextColor { get; set; }

        public bool AlternativesVisible { get; set; }
        public bool TextAnswerVisible { get; set; }
        public string TextAnswer { get; set; }

        public AnswerQuestionViewModel(SpeakerQuestion question)
        {
            _question = question;
            // Both colors are parsed from the current conference's style hex strings, so
            // App.Context.CurrentConference must be set before this view model is built.
            Accent1Color = Color.FromHex(App.Context.CurrentConference.Style.Accent1);
            Accent1TextColor = Color.FromHex(App.Context.CurrentConference.Style.NavBarTextColor);
            _answers = new List<int>();

            SendAnswerCommand = new Command(SendAnswer);
            AlternativeTappedCommand = new Command<SpeakerQuestionAlternative>(AlternativeTapped);
            Question = question.Question;
            Alternatives = question.Alternatives;

            // Only TextAnswer hides the alternatives and shows the text box. Undefined,
            // SingleAnswer and MultiAnswer all show the alternatives. Any other value leaves both
            // flags false.
            switch (question.Type)
            {
                case QuestionType.Undefined:
                    AlternativesVisible = true;
                    TextAnswerVisible = false;
                    OnPropertyChanged("AlternativesVisible");
                    OnPropertyChanged("TextAnswerVisible");
                    break;
                case QuestionType.SingleAnswer:
                    AlternativesVisible = true;
                    TextAnswerVisible = false;
                    OnPropertyChanged("AlternativesVisible");
                    OnPropertyChanged("TextAnswerVisible");
                    break;
                case QuestionType.MultiAnswer:
                    AlternativesVisible = true;
                    TextAnswerVisible = false;
                    OnPropertyChanged("AlternativesVisible");
                    OnPropertyChanged("TextAnswerVisible");
                    break;
                case QuestionType.TextAnswer:
                    AlternativesVisible = false;
                    TextAnswerVisible = true;
                    OnPropertyChanged("AlternativesVisible");
                    OnPropertyChanged("TextAnswerVisible");
                    break;
            }

        }

        async void SendAnswer()
        {
            // The early return below hides this indicator before its alert, and the path after the
            // API call hides it before checking the status.
            DependencyService.Get<IDialogService>().ShowLoading("Sending answer...");

            // Reads the flags set by AlternativeTapped. For example, if the alternatives with ids
            // 11 and 14 are selected, _answers becomes [11, 14].
            foreach (var item in _question.Alternatives)
            {
                if (item.Selected)
                {
                    _answers.Add(item.ActivityQuestionForAudienceAlternativeId);
                }
            }

            // Rejects the send only when no alternative is selected and the text is null or empty.
            // Either a selection alone or text alone is enough.
            if (_answers.Count == 0 && string.IsNullOrEmpty(TextAnswer))
            {
                DependencyService.Get<IDialogService>().HideLoading();
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Oops", "You have to pick an answer", "Ok");
                return;
            }

            var answer = new ActivityQuestionForAudienceAnswerEditModel();
            answer.Comment = TextAnswer;
            answer.ActivityQuestionForAudienceId = _question.ActivityQuestionForAudienceId;
            answer.ActivityQuestionForAudienceAlternativeIds = _answers;

            var response = await App.Context.Api.SendAnswer(answer);

            DependencyService.Get<IDialogService>().HideLoading();
            if (response.StatusCode == StatusCode.Ok)
            {
                // The Answered state is saved together with its children.
                // AvailableQuestionsViewModel.Render filters out questions whose Answered is true.
                _question.Answered = true;
                App.Context.Storage.UpsertWithChildren<SpeakerQuestion>(_question);
                await (Xamarin.Forms.Application.Current.MainPage as RootPage).DisplayAlert("Got it!", "The speaker has received your answer", "Ok");
                await App.Context.PopPage();
            }
            else if (response.StatusCode == StatusCode.AllreadyAnwered)
            {
                // Clearing the list lets the next send rebuild it from the Selected flags rather
                // than appending the same ids a second time.
                _answers.Clear();
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Oops", "This question has already been answered", "Ok");
            }
            else
            {
                _answers.Clear();
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Oops", "Something went wrong :(", "Ok");
            }

        }

        /// <summary>
        /// For SingleAnswer, every alternative is reset and the tapped one is then set to the
        /// inverse of its previous state, so tapping the current choice leaves nothing selected.
        /// For example, with A selected, tapping B gives only B, and tapping B again gives none.
        /// All other types, Undefined included, toggle only the tapped alternative.
        /// </summary>
        void AlternativeTapped(SpeakerQuestionAlternative obj)
        {
            if (_question.Type == QuestionType.SingleAnswer)
            {
                // The tapped item's state is captured here because the loop below resets it.
                bool wasSelected = obj.Selected;
                foreach (var item in _question.Alternatives)
                {
                    item.Selected = false;
                }
                obj.Selected = !wasSelected;

            }
            else
                obj.Selected = !obj.Selected;

        }




    }
}
