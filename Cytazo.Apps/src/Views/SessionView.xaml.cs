/*
 * Shows one conference activity, lets the user mark or unmark it as a favourite from the toolbar,
 * and opens its attached files. Two star toolbar items swap each other in; each toggle saves the
 * activity, updates a separate FavouriteItem record and sends "FavouriteAdded". The constructor
 * builds the toolbar before InitializeComponent, then binds a SessionViewModel, registers it,
 * checks the calendar and starts a background file lookup. Popped undoes the constructor's
 * Register call.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Cytazo.Apps.ViewModels;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Models;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.Threading.Tasks;
using Cytazo.Apps.Views.CustomViews;
using Humanizer;
using Cytazo.Apps.Interfaces;

namespace Cytazo.Apps.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SessionView : ContentPage, IPopper
    {
        /// <summary>
        /// Star is the outline icon and StarFav the filled one; only one is in the toolbar at a
        /// time, and each one's action replaces itself with the other.
        /// </summary>
        private ToolbarItem Star;
        private ToolbarItem StarFav;
        /// <summary>
        /// Stays null until CheckFiles finds at least one file, so the toggle handlers use it to
        /// decide whether to re-add the Files button.
        /// </summary>
        private List<ActivityFile> _files;
        private ConferenceActivity _activity;
        public SessionViewModel ViewModel => (SessionViewModel) BindingContext;


        public SessionView(ConferenceActivity activity)
        {
            _activity = activity;
            StarFav = new ToolbarItem("favorite", "StarFilled.png", () =>
            {
                activity.IsFavourite = false;
                App.Context.Storage.Upsert(activity);
                // Clearing also drops any Files button, which is why it is rebuilt below.
                ToolbarItems.Clear();
                ToolbarItems.Add(Star);
                if (_files != null)
                {
                    ToolbarItems.Add(new ToolbarItem("Files", "Attachment.png", async () =>
                    {
                        await App.Context.NavigateToModalPage(new FilesView(_files));
                    }));
                }
                StoreFav(false);
                MessagingCenter.Send(this, "FavouriteAdded");
            });

            Star = new ToolbarItem("favorite", "Star.png", () =>
            {
                activity.IsFavourite = true;
                App.Context.Storage.Upsert(activity);
                StoreFav(true);
                ToolbarItems.Clear();
                ToolbarItems.Add(StarFav);
                if (_files != null)
                {
                    ToolbarItems.Add(new ToolbarItem("Files", "Attachment.png", async () =>
                    {
                        await App.Context.NavigateToModalPage(new FilesView(_files));
                    }));
                }
                MessagingCenter.Send(this, "FavouriteAdded");
                // Only the favouring path sets this flag, and unfavouring never resets it.
                Application.Current.Properties["HasAddedFavourite"] = true;
            });
                    

            // The starting icon follows the activity's stored favourite state.
            if (activity.IsFavourite) {
                ToolbarItems.Add(StarFav);
            } else {
                ToolbarItems.Add(Star);
            }
            InitializeComponent();
            if (Device.OS == TargetPlatform.Android)
            {
                // fab is a XAML-named element, so it is usable only after InitializeComponent.
                fab.Clicked = (sender, e) =>
                {
                    ViewModel.AnswerQuestion();
                };
            }
            BindingContext = new SessionViewModel(activity, fab);
            ViewModel.Register();
            ViewModel.CheckCalendarCommand.Execute(null);
            // Runs the network lookup off the UI thread, so the constructor returns without
            // waiting for it.
            Task.Run(()=>
            {
                CheckFiles();
            });
        }

        /// <summary>
        /// Being async void, the caller cannot await it or see its errors, so any exception is
        /// caught here.
        /// </summary>
        private async void CheckFiles()
        {
            try
            {
                var files = await App.Context.Api.GeFilesForActivity(_activity.ActivityId.ToString());
                // A null or empty result leaves _files null, so no Files button is added.
                if (files != null && files.Count > 0)
                {
                    _files = files;
                    // The toolbar must be changed on the main thread because this code may be
                    // running on a worker thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ToolbarItems.Add(new ToolbarItem("Files", "Attachment.png", async () =>
                        {
                            await App.Context.NavigateToModalPage(new FilesView(_files));
                        }));
                    });
                }
            }
            catch (Exception e)
            {
            }
            
        }

        /// <summary>
        /// Creates the FavouriteItem on the first toggle and updates it afterwards; a storage error
        /// is caught, so the star toggle still completes.
        /// </summary>
        private void StoreFav(bool favourite)
        {
            try
            {
                var item = App.Context.Storage.GetItem<FavouriteItem>(_activity.ActivityId);
                if (item == null)
                {
                    item = new FavouriteItem
                    {
                        ActivityId = _activity.ActivityId,
                        Favourite = favourite
                    };
                    App.Context.Storage.Upsert(item);
                }
                else
                {
                    item.Favourite = favourite;
                    App.Context.Storage.Upsert(item);
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Clearing the selection stops the tapped row from staying highlighted and lets it be
        /// tapped again.
        /// </summary>
        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // iOS shows an answer button, while other platforms send the nav shadow message and
            // show the floating button instead.
            if (Device.OS == TargetPlatform.iOS)
            {
                ViewModel.RenderAnswerButton();
            }
            else
            {
                MessagingCenter.Send(new ViewModelBase(), "SetNavShadow", true);
                ViewModel.RenderFab();
            }
            // Comments are rendered again each time the page appears.
            ViewModel.RenderComments();
        }

        public void Popped()
        {
            ViewModel?.Unregister();
        }
    }
}
