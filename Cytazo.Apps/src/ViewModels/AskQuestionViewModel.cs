/*
 * Lets the current user write a question and submit it as a new Q&A item. The constructor fills in
 * the display name and avatar from the current user and falls back when either is empty.
 * SendQuestion builds the item, posts it with CreateFaq, and on success broadcasts it under
 * "NewQAItem" before closing the modal page.
 */
using System;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Interfaces;
using Cytazo.Apps.Models;
using Xamarin.Forms;

namespace Cytazo.Apps.ViewModels
{
    public class AskQuestionViewModel : ViewModelBase
    {

        public string Question { get; set; }
        public Command SendQuestionCommand { get; set; }

        public string ProfileImageSource { get; set; }
        public string Name { get; set; }

        public AskQuestionViewModel()
        {
            SendQuestionCommand = new Command(SendQuestion);
            ProfileImageSource = App.Context.CurrentUser.AvatarUrl;
            if (string.IsNullOrEmpty(ProfileImageSource))
            {
                // This is a bundled placeholder image used when the user has no avatar URL.
                ProfileImageSource = "Avatar.png";
            }
            Name = App.Context.CurrentUser.Name;
            if(string.IsNullOrEmpty(Name))
            {
                // When the user has no name, the email address is shown instead.
                Name = App.Context.CurrentUser.Email;
            }

        }

        async void SendQuestion()
        {
            // A null or empty question is rejected with a toast before any loading indicator
            // appears.
            if(string.IsNullOrEmpty(Question))
            {
                DependencyService.Get<IDialogService>().Toast("Question is empty");
                return;
            }
            DependencyService.Get<IDialogService>().ShowLoading("Sending Question...");
            var question = new QAItem();
            // Created uses the device's local time. The rating starts at zero with no rating
            // state, and MyQuestion marks the item as the user's own.
            question.Created = DateTime.Now;
            question.Question = Question;
            question.RatingState = QARating.None;
            question.Rating = 0;
            question.MyQuestion = true;

            var response = await App.Context.Api.CreateFaq(question);
            if (response)
            {
                // Subscribers to "NewQAItem" registered with sender type ViewModelBase receive
                // this same locally built object.
                MessagingCenter.Send<ViewModelBase, QAItem>(this, "NewQAItem", question);
                await App.Context.PopModalPage();
                // On success the loading indicator is hidden only after the modal page has popped.
                // On failure it is hidden before the error toast.
                DependencyService.Get<IDialogService>().HideLoading();
            }
            else
            {
                DependencyService.Get<IDialogService>().HideLoading();
                DependencyService.Get<IDialogService>().Toast("Error");
            }
        }
    }
}
