/*
 * Twitter sign-in page; SocialLoginView shows "Twitter" as its title and message.
 */
namespace Cytazo.Apps.Views.SocialViews
{
    public class TwitterLoginView : SocialLoginView
    {
        public TwitterLoginView() : base("Twitter")
        {
        }
    }
}
