/*
 * Profile page code-behind that creates its view model, adds a Logout toolbar item and wires one
 * edit toggle to the Android floating button or, elsewhere, to a tap on the editIos label. The
 * toggle flips between viewing and editing, fades the heading text and asks the view model to
 * switch mode. Leaving edit mode saves only when the view model allows it. On Android, appearing
 * sends a nav-shadow message and shows the floating button after a delay.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Cytazo.Apps.ViewModels;
using Cytazo.Apps.Helpers;
using System.Threading.Tasks;
using Cytazo.Apps.Views.CustomViews;

namespace Cytazo.Apps.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProfileView : ContentPage
	{
		ToolbarItem logout;
		private ToolbarItem _refresh;
		private Command EditProfileTappedCommand;

		private ProfileViewModel _vm => (ProfileViewModel)BindingContext;

		private bool _editProfile;
		private bool _working;

		public ProfileView()
		{
			InitializeComponent();

			BindingContext = new ProfileViewModel(confList);

			EditProfileTappedCommand = new Command(async () => await ToggleEditProfile());

			logout = new ToolbarItem();
			logout.Clicked += logout_Clicked;
			logout.Text = "Logout";
			ToolbarItems.Add(logout);

			// On Android the floating button toggles editing; elsewhere a tap on the editIos label
			// does.
			if (Device.OS == TargetPlatform.Android)
			{
				SetupFabClicked();
			}
			else
			{
				editIos.GestureRecognizers.Add(new TapGestureRecognizer
				{
					Command = new Command(async () => await ToggleEditProfile())
				});
			}
		}

		private void SetupFabClicked()
		{
			fab.Clicked = async (sender, e) =>
			{
				await ToggleEditProfile();
			};
		}

		private async Task ToggleEditProfile()
		{
			// _working stops a second tap from starting another toggle while the first one's fades
			// and save are still being awaited.
			if (_working)
			{
				return;
			}

			_working = true;

			_editProfile = !_editProfile;

			if (_editProfile)
			{
				if (Device.OS == TargetPlatform.Android)
				{
					fab.ImageName = "Done_Check.png";
				}

				await infoText.FadeTo(0, 150);
				infoText.Text = "Edit Information";
				await infoText.FadeTo(1, 150);

				_vm.ToggleEditMode();
			}
			else
			{
				// Edit mode is left only when the view model accepts the input, and the save
				// finishes before the mode switches back.
				if (_vm.IsOkToSave())
				{
					if (Device.OS == TargetPlatform.Android)
					{
						fab.ImageName = "EditIcon.png";
					}

					await infoText.FadeTo(0, 150);
					infoText.Text = "Information";
					await infoText.FadeTo(1, 150);

					await _vm.SaveChanges();

					_vm.ToggleEditMode();
				}
				else
				{
					// Validation failed, so the flag is restored and the page stays in edit mode;
					// the next tap tries to save again.
					_editProfile = true;
				}
			}

			_working = false;
		}

		void logout_Clicked(object sender, EventArgs e)
		{
			App.Context.Logout();
		}

		/// <summary>
		/// Clearing the selection keeps a tapped row from staying selected.
		/// </summary>
		void OnItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
		{
			((ListView)sender).SelectedItem = null;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			if (Device.OS == TargetPlatform.Android)
			{
				MessagingCenter.Send<ViewModelBase, bool>(new ViewModelBase(), "SetNavShadow", true);

				Device.BeginInvokeOnMainThread(async () =>
				{
					// The button is shown half a second after the page appears; if its Show
					// delegate is still unset, the page waits another half second before calling
					// it.
					await Task.Delay(500);
					if (fab.Show != null)
					{
						fab.Show(true);
					}
					else
					{
						await Task.Delay(500);

						try
						{
							fab.Show(true);
						}
						catch (Exception)
						{
							throw;
						}
					}
				});
			}
		}
	}
}
