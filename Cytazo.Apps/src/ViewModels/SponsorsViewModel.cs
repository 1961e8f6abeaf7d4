/*
 * Shows a fixed set of sponsors grouped under tier headings. When one is tapped, it asks for
 * confirmation before opening the sponsor's web page. RenderList hard-codes the sponsors, orders
 * them by SponsorType and appends each to the group whose Title matches its tier name, creating
 * that group the first time it is needed. Header colours come from the current conference style,
 * both on the view model and on each group.
 */
using Cytazo.Apps.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Cytazo.Apps.ViewModels
{
    public class SponsorsViewModel : Helpers.ViewModelBase
    {
        public List<Sponsor> Sponsors { get; set; }
        public List<GroupedSponsors> SortedSponsors { get; set; }
        public Command<Sponsor> ItemSelectedCommand { get; set; }

        public Color GroupedHeaderBgColor { get; set; }
        public Color GroupedHeaderTextColor { get; set; }

        public string PageTitle { get; set; }

       
        public SponsorsViewModel()
        {
            this.GroupedHeaderBgColor = Color.FromHex(App.Context.CurrentConference.Style.GroupedHeaderBackgroundColor);
            this.GroupedHeaderTextColor = Color.FromHex(App.Context.CurrentConference.Style.GroupedHeaderTextColor);

            PageTitle = "Sponsors";
            ItemSelectedCommand = new Command<Sponsor>(ItemTapped);
            this.SortedSponsors = new List<GroupedSponsors>();
            this.Sponsors = new List<Sponsor>();
            RenderList();
        }

        /// <summary>
        /// DisplayAlert returns true for the "Ok" button, and only then is the sponsor's Url parsed
        /// and opened. A Url that is not a valid absolute URI makes the Uri constructor throw.
        /// </summary>
        private async void ItemTapped(Sponsor sponsor)
        {
            
            var click = await Application.Current.MainPage.DisplayAlert("Visit Sponsor", "Continue to sponsors web page?", "Ok", "Cancel");
            if (click)
            {
                Device.OpenUri(new Uri(sponsor.Url));
            }
        }

        private void RenderList()
        {
            
            Sponsors.Add(new Sponsor() { Id = 1, SponsorImage = "stq.jpg", Url = "http://www.sponsor-one.example/", Type = SponsorType.Platinum });
            Sponsors.Add(new Sponsor() { Id = 2, SponsorImage = "Tretton.jpg", Url = "https://www.sponsor-two.example/", Type = SponsorType.Platinum });
            Sponsors.Add(new Sponsor() { Id = 2, SponsorImage = "sysver.png", Url = "http://www.sponsor-three.example/", Type = SponsorType.Platinum });


            // Ordering by Type makes groups appear in ascending SponsorType order, because each
            // group is created the first time its tier is seen. For example, the three Platinum
            // entries produce one group titled "Platinum" holding all three.
            foreach (var item in Sponsors.OrderBy(item => item.Type))
            {
                string title = string.Empty;
                switch (item.Type)
                {
                    case SponsorType.Undefined:
                        title = "";
                        break;
                    case SponsorType.Silver:
                        title = "Silver";
                        break;
                    case SponsorType.Gold:
                        title = "Gold";
                        break;
                    case SponsorType.Platinum:
                        title = "Platinum";
                        break;
                    default:
                        break;
                }
                // Groups are looked up by title string, so types that map to the same title share
                // a group. A type not listed in the switch keeps an empty title, just like
                // Undefined, and lands in the same group.
                GroupedSponsors itemInSortedGroup = SortedSponsors.FirstOrDefault(x => x.Title == title);
                if (itemInSortedGroup == null)
                {
                    this.SortedSponsors.Add(new GroupedSponsors { Title = title });
                    itemInSortedGroup = this.SortedSponsors.Last();
                }
                itemInSortedGroup.Add(item);
            }
            this.OnPropertyChanged("SortedSponsors");
        }

        /// <summary>
        /// A List&lt;Sponsor&gt; with a Title, so a grouped list can use each group both as the
        /// header source and as the item collection. The colour getters read the conference style
        /// on every access.
        /// </summary>
        public class GroupedSponsors : List<Sponsor>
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
