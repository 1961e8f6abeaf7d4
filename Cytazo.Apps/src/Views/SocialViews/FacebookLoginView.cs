/*
 * Facebook sign-in page; SocialLoginView shows "Facebook" as its title and message.
 */
namespace Cytazo.Apps.Views.SocialViews
{
    public class FacebookLoginView : SocialLoginView
    {
        public FacebookLoginView() : base("Facebook")
        {
        }
    }
}
