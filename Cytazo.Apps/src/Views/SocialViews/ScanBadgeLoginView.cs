/*
 * Badge sign-in page; SocialLoginView shows "Badge" as its title and message.
 */
namespace Cytazo.Apps.Views.SocialViews
{
    public class ScanBadgeLoginView : SocialLoginView
    {
        public ScanBadgeLoginView() : base("Badge")
        {
        }
    }
}
