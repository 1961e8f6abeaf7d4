using Xamarin.Forms.Maps;

namespace Cytazo.Apps.Views.CustomViews
{
    /// <summary>
    /// A map whose platform renderer releases the native map when the page goes away.
    /// </summary>
    public class CustomMap : Map
    {
    }
}
