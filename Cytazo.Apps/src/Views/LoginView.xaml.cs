/*
 * Login page that builds its view model from layouts declared in its XAML, passes it the page's
 * navigation, and on Android sends a color message each time it appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cytazo.Apps.Views
{
	using Cytazo.Apps.Helpers;
	using Cytazo.Apps.ViewModels;
	using Cytazo.Apps.Models;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginView : ContentPage
	{
		#region Properties
		/// <summary>
		/// Casts on each read, so setting BindingContext to another type makes this throw.
		/// </summary>
		private LoginViewModel _vm
		{
			get { return (LoginViewModel)BindingContext; }
		}
		#endregion

		#region Constructors
		public LoginView()
		{
			NavigationPage.SetHasNavigationBar(this, false);
			InitializeComponent();

			// Must follow InitializeComponent, which creates the named layouts passed here.
			BindingContext = new LoginViewModel(loginLayout, createLayout, setConferenceLayout, backToLoginText, forgotPasswordLayout);
			_vm.Navigation = Navigation;
		}
		#endregion

		#region Override
		protected override void OnAppearing()
		{
			base.OnAppearing();
			if (Device.OS == TargetPlatform.Android)
			{
				MessagingCenter.Send(new ViewModelBase(), "ChangeAndroidcolor", "2A2D34");
			}
		}
		#endregion
	}
}
