/*
 * Collects a speaker's question text and up to four alternatives; sending stores the question in
 * the shared App.Context.SpeakerQuestions list and closes the page.
 */
using System.Linq;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Interfaces;
using Xamarin.Forms;
using Cytazo.Apps.Models;

namespace Cytazo.Apps.ViewModels
{
    /// <summary>
    /// Holds the fields a speaker fills in for a new question with four alternatives.
    /// </summary>
    public class SpeakerAskQuestionViewModel
    {
        public Command SendQuestionCommand { get; set; }

        public string QuestionText { get; set; }

        public string Alternative1 { get; set; }
        public string Alternative2 { get; set; }
        public string Alternative3 { get; set; }
        public string Alternative4 { get; set; }

        public SpeakerAskQuestionViewModel()
        {
            SendQuestionCommand = new Command(SendQuestion);
        }

        private async void SendQuestion()
        {
            // Blank or whitespace-only alternatives are dropped and the rest keep their order, so
            // filling alternatives 1, 2 and 4 gives a question with three alternatives.
            App.Context.SpeakerQuestions.Add(new SpeakerQuestion
            {
                Question = QuestionText,
                Alternatives = new[] { Alternative1, Alternative2, Alternative3, Alternative4 }
                    .Where(a => !string.IsNullOrWhiteSpace(a))
                    .Select(a => new SpeakerQuestionAlternative { Alternative = a }).ToList()
            });

            // The page is popped only after the question has been added.
            await App.Context.PopPage();
        }
    }
}
