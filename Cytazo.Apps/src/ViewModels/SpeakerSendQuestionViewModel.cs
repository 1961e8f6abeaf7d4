/*
 * Shows one speaker question with its alternatives and a result panel that can be hidden. The
 * constructor writes one numbered label per alternative into each of the two layouts passed in;
 * the result copy also carries a percentage. ShowResult toggles ResultsVisible, and
 * SendQuestionCommand shows a confirmation alert, then pops the page.
 */
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Models;
using System;
using System.Linq;
using Xamarin.Forms;

namespace Cytazo.Apps.ViewModels
{
    public class SpeakerSendQuestionViewModel : ViewModelBase
    {
        public SpeakerQuestion Question { get; set; }

        public Command SendQuestionCommand { get; set; }

        public bool ResultsVisible { get; set; }

        StackLayout _alternativesLayout;
        StackLayout _resultLayout;

        public SpeakerSendQuestionViewModel(SpeakerQuestion question,StackLayout alternativesLayout, StackLayout resultLayout)
        {
            _resultLayout = resultLayout;
            _alternativesLayout = alternativesLayout;
            SendQuestionCommand = new Command(SendQuestion);
            this.Question = question;
            RenderAlternatives();
        }

        private void RenderAlternatives()
        {
            var index = 1;

            foreach (var a in this.Question.Alternatives)
            {
                var label = new Label();

                var resultLabel = new Label();

                // Every alternative gets the same integer share of 100, so three alternatives each
                // read "33%". The loop runs only when there is at least one alternative, so the
                // division never sees zero.
                resultLabel.Text = index + ". " + a.Alternative + " : " + (100 / this.Question.Alternatives.Count) + "%";

                label.Text = index + ". " + a.Alternative;
                _resultLayout.Children.Add(resultLabel);
                _alternativesLayout.Children.Add(label);

                index++;
            }
        }

        private async void SendQuestion()
        {
            await ((Views.RootPage)Application.Current.MainPage).Detail.DisplayAlert("Question sent!", "Now the audience can see your question", "Ok");

            await App.Context.PopPage();
        }

        internal void ShowResult()
        {
            this.ResultsVisible = !this.ResultsVisible;
            this.OnPropertyChanged("ResultsVisible");
        }
    }
}
