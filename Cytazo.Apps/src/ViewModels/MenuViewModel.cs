/*
 * Drives the side drawer menu. It builds a fixed set of entries styled with the current
 * conference's drawer colours, marks the tapped entry as selected and navigates the root page to
 * the matching view. Entries are built off the UI thread into a private list, then handed to
 * MenuItems on the main thread along with the background colour and logo. Some pages are built
 * inside Task.Run before their navigation is awaited.
 */
using Cytazo.Apps.Models;
using Cytazo.Apps.Views;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin;
using Xamarin.Forms;

namespace Cytazo.Apps.ViewModels
{
    public class MenuViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Staging list that CreateMenuItems fills in the background. It is set to null once
        /// UpdateUI publishes it, so building the items can happen only once per instance.
        /// </summary>
        List<MasterMenuItem> _menuItems = new List<MasterMenuItem>();
        public List<MasterMenuItem> MenuItems { get; set; }
        public Command<MasterMenuItem> ItemSelected { get; set; }
        public Color BgColor { get; set; }
        public string LogoSource { get; set; }
        public MenuViewModel()
        {
            this.ItemSelected = new Command<MasterMenuItem>(ItemTapped);
            Render();
        }

        /// <summary>
        /// This is async void so the constructor can start it without waiting. The ContinueWith
        /// callback runs after the background task, even if CreateMenuItems throws, and moves
        /// UpdateUI onto the main thread. Until then MenuItems stays null.
        /// </summary>
        private async void Render()
        {
            await Task.Run(() =>
            {
                CreateMenuItems();
            }).ContinueWith(s =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    UpdateUI();
                });
            });
        }

        private void CreateMenuItems()
        {
            // Home starts bold with the selected text colour, the same style ItemTapped gives a
            // tapped entry. Every other entry starts plain with the normal drawer text colour.
            _menuItems.Add(new MasterMenuItem { Title = "Home", FontAttr = FontAttributes.Bold, TextColor = Color.FromHex(App.Context.CurrentConference.Style.DrawerTextSelectedColor), TargetType = PageType.Social, Icon = "\ue88a" });
            _menuItems.Add(new MasterMenuItem { Title = "Agenda", FontAttr = FontAttributes.None, TextColor = Color.FromHex(App.Context.CurrentConference.Style.DrawerTextColor), TargetType = PageType.Agenda, Icon = "\ue916" });
            _menuItems.Add(new MasterMenuItem { Title = "Speakers", FontAttr = FontAttributes.None, TextColor = Color.FromHex(App.Context.CurrentConference.Style.DrawerTextColor), TargetType = PageType.Speakers, Icon = "\ue91f" });
            _menuItems.Add(new MasterMenuItem { Title = "Places", FontAttr = FontAttributes.None, TextColor = Color.FromHex(App.Context.CurrentConference.Style.DrawerTextColor), TargetType = PageType.Places, Icon = "\ue55f" });
            _menuItems.Add(new MasterMenuItem { Title = "Visitors", FontAttr = FontAttributes.None, TextColor = Color.FromHex(App.Context.CurrentConference.Style.DrawerTextColor), TargetType = PageType.Visitors, Icon = "\ue8d3" });
            _menuItems.Add(new MasterMenuItem { Title = "Information", FontAttr = FontAttributes.None, TextColor = Color.FromHex(App.Context.CurrentConference.Style.DrawerTextColor), TargetType = PageType.Information, Icon = "\ue88f" });
            _menuItems.Add(new MasterMenuItem { Title = "Q & A", FontAttr = FontAttributes.None, TextColor = Color.FromHex(App.Context.CurrentConference.Style.DrawerTextColor), TargetType = PageType.Questions, Icon = "\ue8af" });
            _menuItems.Add(new MasterMenuItem { Title = "You", FontAttr = FontAttributes.None, TextColor = Color.FromHex(App.Context.CurrentConference.Style.DrawerTextColor), TargetType = PageType.You, Icon = "\ue85e" });

        }

        private void UpdateUI()
        {
            this.MenuItems = _menuItems;
            _menuItems = null;
            this.OnPropertyChanged("MenuItems");

            // A "#" is added in front of DrawerBackgroundColor before parsing, while the text
            // colour values go to FromHex unchanged.
            this.BgColor = Color.FromHex("#" + App.Context.CurrentConference.Style.DrawerBackgroundColor);

            this.OnPropertyChanged("BgColor");

            this.LogoSource = App.Context.CurrentConference.Style.Logo;
            this.OnPropertyChanged("LogoSource");
        }

        private async void ItemTapped(MasterMenuItem obj)
        {
            // Every entry is first reset to the unselected style and then the tapped one is
            // styled, so at most one entry is bold at a time. This needs MenuItems to be published
            // already, since it is null before UpdateUI runs.
            foreach (MasterMenuItem item in MenuItems)
            {
                item.TextColor = Color.FromHex(App.Context.CurrentConference.Style.DrawerTextColor);
                item.FontAttr = FontAttributes.None;
            }
            obj.FontAttr = FontAttributes.Bold;
            obj.TextColor = Color.FromHex(App.Context.CurrentConference.Style.DrawerTextSelectedColor);

            // Agenda, Speakers, Places and Questions build their page inside Task.Run, and
            // navigation is awaited only once the page exists. A TargetType with no matching case
            // changes only the highlight.
            switch (obj.TargetType)
            {
                case PageType.Agenda:
                    SessionsTabbedPage sView = null;
                    await Task.Run(() =>
                    {
                        sView = new SessionsTabbedPage();
                    });
                    await App.Context.RootPage.NavigateTo(sView);
                    break;
                case PageType.Speakers:
                    SpeakersView view = null;
                    await Task.Run(() =>
                    {
                        view = new SpeakersView();
                    });
                    await App.Context.RootPage.NavigateTo(view);
                    break;
                case PageType.Places:
                    PlacesTabbedPage pview = null;
                    await Task.Run(() =>
                    {
                        pview = new PlacesTabbedPage();
                    });
                    await App.Context.RootPage.NavigateTo(pview);
                    break;
                case PageType.Social:
                    await App.Context.RootPage.NavigateTo(new SocialFeedView());
                    break;
                case PageType.Sponsors:
                    await App.Context.RootPage.NavigateTo(new SponsorsView());
                    break;
                case PageType.Information:
                    await App.Context.RootPage.NavigateTo(new InformationView());
                    break;
                case PageType.You:
                    await App.Context.RootPage.NavigateTo(new ProfileView());
                    break;
                case PageType.Visitors:
                    await App.Context.RootPage.NavigateTo(new VisitorsView());
                    break;
                case PageType.Questions:
                    AllQuestionsView qaView = null;
                    await Task.Run(() =>
                    {
                        qaView = new AllQuestionsView();
                    });
                    await App.Context.RootPage.NavigateTo(qaView);
                    break;
            }

        }
    }
}
