using Xamarin.Forms;

namespace Cytazo.Apps.Views.CustomViews
{
    /// <summary>
    /// A borderless entry; the renderer centres its text unless CenterText is false.
    /// </summary>
    public class LoginEntry : Entry
    {
        public static readonly BindableProperty CenterTextProperty =
            BindableProperty.Create(nameof(CenterText), typeof(bool), typeof(LoginEntry), true);

        public bool CenterText
        {
            get { return (bool)GetValue(CenterTextProperty); }
            set { SetValue(CenterTextProperty, value); }
        }
    }
}
