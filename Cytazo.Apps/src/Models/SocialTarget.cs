/*
 * The targets a social option can point to.
 */
namespace Cytazo.Apps.Models
{
	public enum SocialTarget
	{
		Facebook,
		Twitter,
		Linkedin,
		Scan
	}
}
