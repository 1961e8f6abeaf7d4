using System;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Interfaces;
using Xamarin.Forms;
using Cytazo.Apps.Models;

namespace Cytazo.Apps.ViewModels
{
    /// <summary>
    /// Edits one of the user's own comments and hands the edited comment to the session page; the
    /// page shows the same writer and session as the post page.
    /// </summary>
    public class EditCommentViewModel : PostCommentViewModel
    {
        int _activityId;
        string _commentId;

        public EditCommentViewModel(int activityId, string sessionTitle, string comment, string commentId) : base(activityId, sessionTitle)
        {
            SendCommand = new Command(SendComment);
            _activityId = activityId;
            _commentId = commentId;
            CommentText = comment;
        }

        private async void SendComment()
        {
            if (string.IsNullOrEmpty(CommentText))
            {
                DependencyService.Get<IDialogService>().Toast("Comment is empty");
                return;
            }

            DependencyService.Get<IDialogService>().ShowLoading("Saving comment...");
            try
            {
                var comment = await App.Context.Api.EditComment(_activityId.ToString(), _commentId, CommentText);
                // The session page replaces the comment with the same id.
                MessagingCenter.Send<ViewModelBase, ActivityComment>(this, "NewComment", comment);
                await App.Context.PopModalPage();
                DependencyService.Get<IDialogService>().HideLoading();
            }
            catch (Exception)
            {
                DependencyService.Get<IDialogService>().HideLoading();
                DependencyService.Get<IDialogService>().Toast("Failed to save");
            }
        }
    }
}
