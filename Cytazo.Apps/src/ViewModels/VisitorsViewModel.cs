/*
 * Downloads the conference's visitors, sorts them by name and groups them under the upper-cased
 * first letter of the name for a grouped list. A spinner and status text are shown while this
 * runs. The constructor only sets the loading state, so LoadVisitors must be called to fetch.
 * LoadVisitors runs the request on a background task, then switches to the main thread to either
 * show a status message or build the groups. A failed request is treated as an empty result but
 * gets a different message.
 */
using Cytazo.Apps.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Cytazo.Apps.Views;

namespace Cytazo.Apps.ViewModels
{
    public class VisitorsViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Counts visitors that RenderList skips because their name is null or empty.
        /// </summary>
        int _missingCount = 0;
        /// <summary>
        /// Set in LoadVisitors' catch block and read on the main thread to pick which empty-list
        /// message to show.
        /// </summary>
        bool _failed = false;
        List<User> _visitors;

        public bool LoadingVisitors { get; set; }
        public bool SpinnerLoading { get; set; }
        public ObservableCollection<GroupedVisitors> Visitors { get; set; }

        public Color GroupedHeaderBgColor { get; set; }
        public Color GroupedHeaderTextColor { get; set; }
        public Color SpinnerColor { get; set; }

        public string LoadingText { get; set; }


        public VisitorsViewModel()
        {
            Visitors = new ObservableCollection<GroupedVisitors>();
            SpinnerColor = Color.FromHex(App.Context.CurrentConference.Style.Accent1);
            LoadingVisitors = true;
            SpinnerLoading = true;
            LoadingText = "Loading Visitors...";
            this.OnPropertyChanged("LoadingText");
            this.OnPropertyChanged("LoadingVisitors");
            this.OnPropertyChanged("SpinnerLoading");

        }
        internal async void UserTapped(User user)
        {

        }

        internal async void LoadVisitors()
        {
            // Reset before each load so an earlier failure does not change the message shown for a
            // later empty result.
            _failed = false;
            await Task.Run(async () =>
            {
                try
                {
                    // Any exception from the API call is caught and replaced with an empty list,
                    // so a failure still leaves a list for the continuation to count.
                    _visitors = await App.Context.Api.GetUsers(App.Context.CurrentConference.EventId.ToString());
                }
                catch (Exception)
                {
                    _failed = true;
                    _visitors = new List<User>();
                }
                
            }).ContinueWith(s =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // In this branch LoadingVisitors stays true; only the spinner stops and the
                    // text changes.
                    if (_visitors.Count == 0)
                    {
                        this.SpinnerLoading = false;
                        this.LoadingText = _failed ? "Failed to download visitors..." : "No other visitor has updated their profile yet :(";
                        this.OnPropertyChanged("LoadingText");
                        this.OnPropertyChanged("SpinnerLoading");
                        return;
                    }
                    else
                    {
                        // Sorting by name before grouping means groups are added in first-seen
                        // order and each group keeps its members in name order. For example, "Bo",
                        // "anna" and "Al" sort to Al, anna, Bo, giving group "A" with Al and anna,
                        // then group "B" with Bo.
                        var orderedList = _visitors.OrderBy(item => item.Name);
                        RenderList(orderedList.ToList());
                        return;
                    }
                });
            });
        }


        /// <summary>
        /// Adds to the existing Visitors collection rather than replacing it, so loading again
        /// appends users into the groups already present.
        /// </summary>
        private void RenderList(List<User> users)
        {
            foreach (var user in users)
            {
                string title = "";
                if (!string.IsNullOrEmpty(user.Name))
                {
                    // Upper-casing the first character puts names like "anna" and "Anna" into the
                    // same "A" group.
                    title = user.Name[0].ToString().ToUpper();
                }
                else
                {
                    _missingCount++;
                    continue;
                }


                GroupedVisitors itemInSortedGroup = Visitors.FirstOrDefault(x => x.Title == title);
                if (itemInSortedGroup == null)
                {
                    this.Visitors.Add(new GroupedVisitors { Title = title });
                    itemInSortedGroup = this.Visitors.Last();
                }
                itemInSortedGroup.Add(user);
            }

            
            this.OnPropertyChanged("Visitors");
            this.LoadingVisitors = false;
            this.SpinnerLoading = false;
            this.OnPropertyChanged("LoadingVisitors");
            this.OnPropertyChanged("SpinnerLoading");
        }


        /// <summary>
        /// An ObservableCollection, so users added after the group is in Visitors raise their own
        /// collection change events. The colours read the conference style on each access.
        /// </summary>
        public class GroupedVisitors : ObservableCollection<User>
        {
            public string Title { get; set; }

            public Color GroupedHeaderBgColor
            {
                get
                {
                    return Color.FromHex(App.Context.CurrentConference.Style.GroupedHeaderBackgroundColor);
                }


            }

            public Color GroupedHeaderTextColor
            {
                get
                {
                    return Color.FromHex(App.Context.CurrentConference.Style.GroupedHeaderTextColor);
                }
            }
        }
    }
}
