using System;
using System.Globalization;
using Cytazo.Apps.Models;
using Xamarin.Forms;

namespace Cytazo.Apps.Views.CustomViews
{
    /// <summary>
    /// Colours a question's up-vote arrow from its RatingState: the accent colour once voted up,
    /// grey otherwise.
    /// </summary>
    public class UpArrowConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (QARating)value == QARating.Up
                ? Color.FromHex(App.Context.CurrentConference.Style.Accent1 ?? "#000000")
                : Color.FromHex("#66000000");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
