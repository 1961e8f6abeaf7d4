/*
 * Page that lists visitors: it makes its own view model its binding context, has it reload
 * visitors each time the page appears, and hands tapped users to it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Cytazo.Apps.Models;
using Cytazo.Apps.ViewModels;

namespace Cytazo.Apps.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class VisitorsView : ContentPage
	{
		/// <summary>
		/// This cast throws if BindingContext is later set to another type.
		/// </summary>
		VisitorsViewModel _vm { get { return (VisitorsViewModel)BindingContext; } }

		public VisitorsView ()
		{
			#region BindingContext
				BindingContext = new VisitorsViewModel ();
			#endregion

			InitializeComponent();
		}

		void OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			if (e.Item == null)
				return;

			_vm.UserTapped ((User)e.Item);
			((ListView)sender).SelectedItem = null;
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			_vm.LoadVisitors ();
		}
	}
}
