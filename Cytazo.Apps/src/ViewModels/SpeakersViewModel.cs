/*
 * Builds the speaker index once, when constructed, from App.Context.CurrentConference. Speakers
 * are sorted by FullName, grouped by their first character upper-cased, and each group becomes a
 * GroupedSpeakers titled with that letter. Selecting a speaker opens its page. A group's header
 * colours are read from the conference style each time they are bound.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Models;
using Cytazo.Apps.Views;
using Xamarin.Forms;

namespace Cytazo.Apps.ViewModels
{
    /// <summary>
    /// The conference's speakers grouped by the upper-cased first letter of their name.
    /// </summary>
    public class SpeakersViewModel : ViewModelBase
    {
        public ObservableCollection<GroupedSpeakers> SortedSpeakers { get; set; }

        public Command ItemSelectedCommand { get; set; }

        public SpeakersViewModel()
        {
            ItemSelectedCommand = new Command(o => ItemSelected((Speaker)o));

            // Sorted by name first, so the groups and the speakers in each come in order.
            SortedSpeakers = new ObservableCollection<GroupedSpeakers>(
                from s in App.Context.CurrentConference.Speakers.OrderBy(s => s.FullName)
                group s by s.FullName.Substring(0, 1).ToUpper() into g
                select new GroupedSpeakers(g) { Title = g.Key });
        }

        private async void ItemSelected(Speaker speaker)
        {
            await App.Context.NavigateToPage(new SpeakerView(speaker));
        }

        /// <summary>
        /// One list group: its items are the speakers and Title is the header letter.
        /// </summary>
        public class GroupedSpeakers : ObservableCollection<Speaker>
        {
            public string Title { get; set; }

            public GroupedSpeakers(System.Collections.Generic.IEnumerable<Speaker> collection) : base(collection) { }

            /// <summary>
            /// Read from the current conference's style on each get rather than stored.
            /// </summary>
            public Color GroupedHeaderBgColor
            {
                get { return Color.FromHex(App.Context.CurrentConference.Style.GroupedHeaderBackgroundColor); }
            }

            public Color GroupedHeaderTextColor
            {
                get { return Color.FromHex(App.Context.CurrentConference.Style.GroupedHeaderTextColor); }
            }
        }
    }
}
