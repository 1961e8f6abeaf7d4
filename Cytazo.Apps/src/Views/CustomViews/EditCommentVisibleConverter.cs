using System;
using System.Globalization;
using Xamarin.Forms;

namespace Cytazo.Apps.Views.CustomViews
{
    /// <summary>
    /// True when the comment's author id is the signed-in user's, so only one's own comments
    /// offer editing.
    /// </summary>
    public class EditCommentVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (string)value == App.Context.CurrentUser.UserId;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
