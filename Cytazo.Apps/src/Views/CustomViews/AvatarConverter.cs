using System;
using System.Globalization;
using Xamarin.Forms;

namespace Cytazo.Apps.Views.CustomViews
{
    /// <summary>
    /// Turns an avatar URL into an image; no URL gives the bundled "Avatar.png", as the view
    /// models do.
    /// </summary>
    public class AvatarConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var url = value as string;
            return (ImageSource)(string.IsNullOrEmpty(url) ? "Avatar.png" : url);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
