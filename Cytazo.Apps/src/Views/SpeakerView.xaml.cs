/*
 * Shows one speaker's page: the speaker is wrapped in a SpeakerViewModel as binding context, a
 * grid row is sized to its activities, and list taps go to the view model's command.
 */
using System;
using System.Linq;
using Cytazo.Apps.Models;
using Cytazo.Apps.ViewModels;
using Cytazo.Apps.Views.CustomViews;
using Humanizer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cytazo.Apps.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SpeakerView : ContentPage
	{
		public SpeakerViewModel ViewModel => (SpeakerViewModel)BindingContext;

		public SpeakerView(Speaker s)
		{
            BindingContext = new SpeakerViewModel(s);
            InitializeComponent();
            // GridHeight exists only after InitializeComponent; three activities give a height of
            // 180.
            GridHeight.Height = 60 * ViewModel.SpeakerActivities.Count();
		}


        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            if (ViewModel.ItemSelectedCommand != null && ViewModel.ItemSelectedCommand.CanExecute(e))
            {
                ViewModel.ItemSelectedCommand.Execute(e.Item);
                ((ListView)sender).SelectedItem = null;
            }
        }
    }
}
