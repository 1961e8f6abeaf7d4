/*
 * Copies the current conference's description, title and when text into three properties once, at
 * construction, so later changes to that conference do not show here.
 */
namespace Cytazo.Apps.ViewModels
{
    public class InformationViewModel 
    {
        public string Description { get; set; }
        public string EventTitle { get; set; }
        public string When { get; set; }

        /// <summary>
        /// The current conference must already be set, or the first read throws.
        /// </summary>
        public InformationViewModel()
        {
            Description = App.Context.CurrentConference.Description;
            EventTitle = App.Context.CurrentConference.Title;
            When = App.Context.CurrentConference.When;
        }
    }
}
