using Xamarin.Forms;

namespace Cytazo.Apps.Views.CustomViews
{
    /// <summary>
    /// A cell that leads on to a detail page; the platform renderer adds the arrow.
    /// </summary>
    public class ArrowViewCell : ViewCell
    {
    }
}
