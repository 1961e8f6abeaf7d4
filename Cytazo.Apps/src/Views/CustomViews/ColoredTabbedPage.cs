using Xamarin.Forms;

namespace Cytazo.Apps.Views.CustomViews
{
    /// <summary>
    /// A tabbed page whose tab bar the platform renderer paints in the conference's colours.
    /// </summary>
    public class ColoredTabbedPage : TabbedPage
    {
    }
}
