/*
 * Code-behind for a feed page. The constructor builds the view model around the page's two list
 * controls and immediately runs its three load commands. Tap handlers clear list selection and
 * pass tapped activities to the view model's command.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Cytazo.Apps.ViewModels;
using Cytazo.Apps.Views.CustomViews;
using Cytazo.Apps.Helpers;

namespace Cytazo.Apps.Views
{
	using NControl.Controls;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SocialFeedView : ContentPage
	{
		/// <summary>
		/// Casts BindingContext on every read, so it works only after the constructor assigns it.
		/// </summary>
		private SocialFeedViewModel _vm { get { return (SocialFeedViewModel)BindingContext; } }

		public SocialFeedView()
		{
			InitializeComponent();
			BindingContext = new SocialFeedViewModel(tweetList, upcomingList);

			// These commands must follow the BindingContext assignment because _vm reads it.
			_vm.GetTweetsCommand.Execute(null);
			_vm.LoadUpcomingActivitiesCommand.Execute(null);
			_vm.LoadAnnouncementsCommand.Execute(null);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// On Android only, each reappearance broadcasts a request to turn the navigation
			// shadow on.
			if (Device.OS == TargetPlatform.Android)
				MessagingCenter.Send<ViewModelBase, bool>(new ViewModelBase(), "SetNavShadow", true);
		}

		void OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			((ListView)sender).SelectedItem = null; // don't highlight list item
		}

		void onSessionTapped(object sender, ItemTappedEventArgs e)
		{
			if (e.Item != null && _vm.ActivityTappedCommand != null && _vm.ActivityTappedCommand.CanExecute(e))
			{
				_vm.ActivityTappedCommand.Execute(e.Item);
				((ListView)sender).SelectedItem = null;
			}
		}
	}
}
