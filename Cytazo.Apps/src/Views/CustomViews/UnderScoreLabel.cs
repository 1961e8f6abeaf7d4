using Xamarin.Forms;

namespace Cytazo.Apps.Views.CustomViews
{
    /// <summary>
    /// A label the platform renderer underlines.
    /// </summary>
    public class UnderScoreLabel : Label
    {
    }
}
