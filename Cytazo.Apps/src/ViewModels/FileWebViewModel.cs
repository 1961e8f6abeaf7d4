/*
 * Holds one file address, passed in at construction and settable afterwards; nothing checks or
 * changes the value.
 */
using Cytazo.Apps.Helpers;

namespace Cytazo.Apps.ViewModels
{
    public class FileWebViewModel : ViewModelBase
    {
        public string Url
        {
            get;
            set;
        }

        public FileWebViewModel(string url)
        {
            Url = url;
        }
    }
}
