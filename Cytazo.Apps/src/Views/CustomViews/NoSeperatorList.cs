using Xamarin.Forms;

namespace Cytazo.Apps.Views.CustomViews
{
    /// <summary>
    /// A list whose rows have no separator lines.
    /// </summary>
    public class NoSeperatorList : ListView
    {
        public NoSeperatorList()
        {
            SeparatorVisibility = SeparatorVisibility.None;
        }
    }
}
