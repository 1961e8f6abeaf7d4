using System;
using System.Globalization;
using Cytazo.Apps.Models;
using Xamarin.Forms;

namespace Cytazo.Apps.Views.CustomViews
{
    /// <summary>
    /// Colours a question's down-vote arrow from its RatingState: the accent colour once voted
    /// down, grey otherwise.
    /// </summary>
    public class DownArrowConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (QARating)value == QARating.Down
                ? Color.FromHex(App.Context.CurrentConference.Style.Accent1 ?? "#000000")
                : Color.FromHex("#66000000");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
