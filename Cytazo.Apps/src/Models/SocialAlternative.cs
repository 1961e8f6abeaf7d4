/*
 * An option of the social page, naming its SocialTarget.
 */
namespace Cytazo.Apps.Models
{
	public class SocialAlternative
	{
		public SocialTarget TargetType { get; set; }
	}
}
