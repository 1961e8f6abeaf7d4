using System;
using System.Globalization;
using Cytazo.Apps.Models;
using Xamarin.Forms;

namespace Cytazo.Apps.Views.CustomViews
{
    /// <summary>
    /// Colours a question's up-vote arrow from its RatingState: the accent colour once voted up,
    /// grey otherwise. DownArrowConverter does the same for a down vote.
    /// </summary>
    public class UpArrowConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (QARating)value == Vote
                ? Color.FromHex(App.Context.CurrentConference.Style.Accent1 ?? "#000000")
                : Color.FromHex("#66000000");
        }

        protected virtual QARating Vote => QARating.Up;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
