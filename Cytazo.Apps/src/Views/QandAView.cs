/*
 * Builds a tabbed "Q & A" page with an all-questions tab and a my-questions tab, and broadcasts a
 * "SetNavShadow" message with false each time it appears.
 */
using Xamarin.Forms;
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Views.CustomViews;

namespace Cytazo.Apps.Views
{
    public class QandAView : ColoredTabbedPage
    {
        public QandAView()
        {
            Title = "Q & A";

            if (Device.OS == TargetPlatform.Android)
            {
                Children.Add(new AllQuestionsView());
                Children.Add(new MyQuestionsView());
            }
            else
            {
                // Outside Android, each tab's Icon is explicitly set to an empty string; on
                // Android, the icons are left as the tab views set them.
                Children.Add(new AllQuestionsView { Icon = string.Empty });
                Children.Add(new MyQuestionsView { Icon = string.Empty });
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A fresh ViewModelBase acts as the sender, so only subscribers registered for
            // ViewModelBase senders with a bool argument receive false.
            MessagingCenter.Send(new ViewModelBase(), "SetNavShadow", false);
        }
    }
}
