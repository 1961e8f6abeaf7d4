using Cytazo.Apps.Models;

namespace Cytazo.Apps.Views.CustomViews
{
    /// <summary>
    /// Colours a question's down-vote arrow from its RatingState: the accent colour once voted
    /// down, grey otherwise.
    /// </summary>
    public class DownArrowConverter : UpArrowConverter
    {
        protected override QARating Vote => QARating.Down;
    }
}
