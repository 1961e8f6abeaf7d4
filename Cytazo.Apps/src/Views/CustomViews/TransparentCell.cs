using Xamarin.Forms;

namespace Cytazo.Apps.Views.CustomViews
{
    /// <summary>
    /// A cell the platform renderer draws without a background.
    /// </summary>
    public class TransparentCell : ViewCell
    {
    }
}
