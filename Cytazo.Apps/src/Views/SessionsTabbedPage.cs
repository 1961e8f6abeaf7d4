/*
 * Builds the agenda page with three tabs for all sessions, favourites and current activities,
 * giving the tabs icons only on iOS. On Android, every appearance sends "SetNavShadow" with false
 * through MessagingCenter. When the page is popped, it passes Popped on to the sessions and
 * favourites tabs.
 */
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Interfaces;
using Cytazo.Apps.Views.CustomViews;
using System;
using Xamarin.Forms;

namespace Cytazo.Apps.Views {

	public class SessionsTabbedPage : ColoredTabbedPage, IPopper {
		private ToolbarItem _filter;
		private SessionsView _sessions;
		private FavouriteSessionsView _favs;
		private CurrentActivities _current;

		public SessionsTabbedPage() {
			Title = "Agenda";

			// Both branches add the tabs in the same order (All, Favorites, Current), which sets
			// their order on screen.
			if (Device.OS == TargetPlatform.iOS) {
				_sessions = new SessionsView() {
					Title = "All",
					Icon = "List.png"
				};
				Children.Add(_sessions);

				_favs = new FavouriteSessionsView() {
					Title = "Favorites",
					Icon = "Star.png"
				};
				Children.Add(_favs);

				_current = new CurrentActivities() {
					Title = "Current",
					Icon = "Current.png"
				};
				Children.Add(_current);
			} else {
				_sessions = new SessionsView() {
					Title = "All",
				};
				Children.Add(_sessions);

				_favs = new FavouriteSessionsView() {
					Title = "Favorites",
				};
				Children.Add(_favs);

				_current = new CurrentActivities() {
					Title = "Current",
				};
				Children.Add(_current);
			}
		}

		protected override void OnAppearing() {
			base.OnAppearing();

			if (Device.OS == TargetPlatform.Android)
				MessagingCenter.Send(new ViewModelBase(), "SetNavShadow", false);
		}

		public void Popped() {
			// If _sessions.Popped throws, _favs.Popped is skipped and the exception is discarded.
			try {
				_sessions.Popped();
				_favs.Popped();
			} catch (Exception) {
			}
		}
	}
}
