using Xamarin.Forms;

namespace Cytazo.Apps.Views.SocialViews
{
    /// <summary>
    /// Stand-in for a social sign-in page: the sign-in services cannot be reached here, so the page
    /// only says which service it stands for. Back closes it.
    /// </summary>
    public class SocialLoginView : ContentPage
    {
        public SocialLoginView(string service)
        {
            Title = service;
            BackgroundColor = Color.White;
            Content = new StackLayout
            {
                Padding = 20,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    new Label { Text = "Sign in with " + service, FontSize = 22, TextColor = Color.Black, HorizontalTextAlignment = TextAlignment.Center },
                    new Label { Text = service + " sign-in is not available in this app.", TextColor = Color.Gray, HorizontalTextAlignment = TextAlignment.Center }
                }
            };
        }
    }
}
