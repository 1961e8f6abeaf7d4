using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cytazo.Apps.Views
{
    /// <summary>
    /// Shows the venue picture bundled with the app full screen; a tap closes it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PictureView : ContentPage
    {
        public PictureView()
        {
            InitializeComponent();
        }

        async void OnTapped(object sender, EventArgs e)
        {
            await App.Context.PopModalPage();
        }
    }
}
