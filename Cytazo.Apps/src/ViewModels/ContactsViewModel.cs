/*
 * Builds the current conference's contact list from local storage and shows either that list or an
 * empty-state view. The list is loaded once when the view model is built. It is reloaded whenever
 * a "ContactAdded" message arrives from an ApplicationContext sender, so the page refreshes
 * without being recreated.
 */
using Cytazo.Apps.Models;
using Cytazo.Apps.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin;
namespace Cytazo.Apps.ViewModels
{
    public class ContactsViewModel : Helpers.ViewModelBase
    {


        public List<Contact> ContactsList { get; set; }

        public bool ContactsListVisible { get; set; }
        public bool NoContactsViewVisible { get; set; }
               
        public ContactsViewModel()
        {
            renderPage();
            Xamarin.Forms.MessagingCenter.Subscribe<ApplicationContext>(this, "ContactAdded", sender =>
            {
                renderPage();
            });
        }

        private void renderPage()
        {
            // Contacts are filtered by App.Context.ConferenceId, so contacts saved under another
            // conference never appear here. ToList always yields a list, so the Count check below
            // has something to read even when nothing matches.
            this.ContactsList = App.Context.Storage.GetItems<Contact>().Where(c => c.ConferenceId == App.Context.ConferenceId).ToList();
            OnPropertyChanged("ContactsList");
            // After this branch exactly one of the two visibility flags is true: zero contacts
            // shows the empty view, and one or more shows the list.
            if (ContactsList.Count < 1)
            {
                this.ContactsListVisible = false;
                this.NoContactsViewVisible = true;
                OnPropertyChanged("NoContactsViewVisible");
                OnPropertyChanged("ContactsListVisible");
            }
            else
            {
                this.ContactsListVisible = true;
                this.NoContactsViewVisible = false;
                OnPropertyChanged("NoContactsViewVisible");
                OnPropertyChanged("ContactsListVisible");
            }
        }
    }

}
