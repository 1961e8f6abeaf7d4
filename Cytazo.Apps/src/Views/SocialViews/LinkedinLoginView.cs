/*
 * LinkedIn sign-in page; SocialLoginView shows "LinkedIn" as its title and message.
 */
namespace Cytazo.Apps.Views.SocialViews
{
    public class LinkedinLoginView : SocialLoginView
    {
        public LinkedinLoginView() : base("LinkedIn")
        {
        }
    }
}
