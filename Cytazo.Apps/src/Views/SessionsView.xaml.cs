/*
 * Code-behind for a sessions page that binds a SessionsViewModel and adds a "Filter" toolbar item.
 * The item opens a card popup whose switch flips the stored "ShowPassedActivities" application
 * property and sends a "FilterPassed" message through MessagingCenter. List taps go to the view
 * model's ItemSelectedCommand. Popped detaches the toolbar handler and disposes the view model.
 */
using System;
using System.Net.Http;
using Cytazo.Apps.Interfaces;
using Cytazo.Apps.Models;
using Cytazo.Apps.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Views.CustomViews;
using NControl.Controls;

namespace Cytazo.Apps.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SessionsView : IPopper
    {
        private ToolbarItem _filter;
        private bool _filterPassed, _working;
        /// <summary>
        /// This is a direct cast, so it throws InvalidCastException if BindingContext holds any
        /// other type, and it yields null when BindingContext is null.
        /// </summary>
        public SessionsViewModel ViewModel => (SessionsViewModel)BindingContext;
        public SessionsView()
        {
            // The view model is assigned before InitializeComponent so the XAML bindings resolve
            // against it as soon as they are created.
            BindingContext = new SessionsViewModel();
            InitializeComponent();

            _filter = new ToolbarItem
            {
                Text = "Filter",
                Icon = Device.OS == TargetPlatform.Android ? "FilterIcon.png" : "Filter.png"
            };

            _filter.Clicked += _filter_Clicked;

            ToolbarItems.Add(_filter);
        }

        private async void _filter_Clicked(object sender, EventArgs e)
        {
            // This guard ignores further taps while a popup is open; the flag is cleared only
            // after ShowAsync completes.
            if (_working)
                return;

            _working = true;

            var lbl = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Filter",
                FontSize = 22
            };

            var switcher = new Switch();

            var separator = new BoxView
            {
                HeightRequest = 0.7,
                BackgroundColor = Color.FromHex("#F5F5F5")
            };

            // The switch takes its initial state before Toggled is attached, so this assignment
            // does not flip the stored property.
            switcher.IsToggled = Convert.ToBoolean(Application.Current.Properties["ShowPassedActivities"]);
            switcher.Toggled += Switcher_Toggled;

            var filterByPassedEvents = new StackLayout { Orientation = StackOrientation.Horizontal };
            filterByPassedEvents.Children.Add(new Label
            {
                Text = "Show passed",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            });
            filterByPassedEvents.Children.Add(switcher);

            var cardPage = new CardPage
            {
                RequestedHeight = 130,
                RequestedWidth = 250,
                Content = new StackLayout
                {
                    Padding = 10,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        lbl,
                        separator,
                        filterByPassedEvents
                    }
                }
            };

            await cardPage.ShowAsync();
            _working = false;
        }

        private void Switcher_Toggled(object sender, ToggledEventArgs e)
        {
            try
            {
                // This inverts the stored value instead of reading e.Value; it stays in step
                // because the switch started from that same value. For example, stored true with
                // the switch on; switching it off stores false.
                Application.Current.Properties["ShowPassedActivities"] = !Convert.ToBoolean(Application.Current.Properties["ShowPassedActivities"]);
                // The message is sent with this view as the sender.
                MessagingCenter.Send(this, "FilterPassed");
            }
            catch (Exception)
            {
            }
        }
        ~SessionsView()
        {
        }
        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null && ViewModel.ItemSelectedCommand != null && ViewModel.ItemSelectedCommand.CanExecute(e))
            {
                // Clearing SelectedItem afterwards removes the row's highlight, so the same row
                // can be tapped again.
                ViewModel.ItemSelectedCommand.Execute(e.Item);
                ((ListView)sender).SelectedItem = null;
            }
        }

        public void OnMore(object sender, EventArgs e)
        {
            var item = (MenuItem)sender;
            DisplayAlert("More Context Action", item.CommandParameter + " more context action", "OK");
        }

        public void Popped()
        {
            // Unhooking the handler drops the toolbar item's reference to this page; the ?. skips
            // Dispose when there is no view model.
            _filter.Clicked -= _filter_Clicked;
            ViewModel?.Dispose();
        }
    }
}
