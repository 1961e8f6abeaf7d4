/*
 * Shows a rating page for one conference activity, bound to a view model built from it; on iOS a
 * Cancel toolbar item closes the page by popping the modal stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Cytazo.Apps.ViewModels;
using Cytazo.Apps.Models;

namespace Cytazo.Apps.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RateActivityView : ContentPage
    {
        public RateActivityView(ConferenceActivity activity)
        {
            // The binding context is set before InitializeComponent, so the XAML bindings find the
            // view model as soon as they are created.
            this.BindingContext = new RateActivityViewModel(activity);
            InitializeComponent();

            if (Device.OS == TargetPlatform.iOS)
            {
                // PopModalAsync only closes this page if it was pushed modally.
                this.ToolbarItems.Add(new ToolbarItem("Cancel", "", async () => await this.Navigation.PopModalAsync()));
            }
        }
    }
}
