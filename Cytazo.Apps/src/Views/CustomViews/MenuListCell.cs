using Xamarin.Forms;

namespace Cytazo.Apps.Views.CustomViews
{
    /// <summary>
    /// A cell of the side menu; the platform renderer draws it without a selection highlight.
    /// </summary>
    public class MenuListCell : ViewCell
    {
    }
}
