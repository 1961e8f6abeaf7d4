using Xamarin.Forms;

namespace Cytazo.Apps.Views.CustomViews
{
    /// <summary>
    /// A list placed inside a ScrollView: its view model sets HeightRequest to fit every row, and
    /// the platform renderer turns its own scrolling off.
    /// </summary>
    public class NonScrollableListView : ListView
    {
    }
}
