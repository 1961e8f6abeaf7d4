/*
 * Shows a modal page for editing a comment: it binds a view model built from the constructor
 * arguments, adds a Cancel toolbar item on iOS that closes the modal, and focuses the edit control
 * shortly after appearing.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Cytazo.Apps.ViewModels;
using Cytazo.Apps.Views.CustomViews;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;

namespace Cytazo.Apps.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EditCommentView : ContentPage
	{
		public EditCommentView(int activityId, string sessionTitle, string comment, string commentId)
		{
			this.BindingContext = new EditCommentViewModel(activityId, sessionTitle, comment, commentId);

			InitializeComponent();

			if (Device.OS == TargetPlatform.iOS)
			{
				ToolbarItems.Add(new ToolbarItem("Cancel", "", async () =>
				{
					await this.Navigation.PopModalAsync();
				}));
			}
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// Focus is requested 400 ms after appearing, posted to the main thread.
			await Task.Delay(400);

			Device.BeginInvokeOnMainThread(() =>
			{
				edit.Focus();
			});
		}
	}
}
