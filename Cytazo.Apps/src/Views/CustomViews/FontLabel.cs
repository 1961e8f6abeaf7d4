using Xamarin.Forms;

namespace Cytazo.Apps.Views.CustomViews
{
    /// <summary>
    /// A label drawn with the icon font named by FontFamily; the platform renderer loads the font.
    /// </summary>
    public class FontLabel : Label
    {
    }
}
