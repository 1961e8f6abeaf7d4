/*
 * Declares a private collection of question-and-answer items, which nothing in this class assigns.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Cytazo.Apps.Models;

namespace Cytazo.Apps.ViewModels
{
    public class QandAViewModel
    {
        ObservableCollection<QAItem> Questions { get; set; }

        public QandAViewModel ()
        {
        }
    }
}
