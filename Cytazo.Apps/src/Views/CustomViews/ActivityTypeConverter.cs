using System;
using System.Globalization;
using Xamarin.Forms;

namespace Cytazo.Apps.Views.CustomViews
{
    /// <summary>
    /// Gives the image shown beside a session. The event data carries no session type, so every
    /// session id gets the activity icon.
    /// </summary>
    public class ActivityTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ImageSource.FromFile("ActivityIcon.png");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
