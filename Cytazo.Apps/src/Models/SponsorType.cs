/*
 * Sponsor tiers; Undefined is the zero default.
 */
namespace Cytazo.Apps.Models
{
	public enum SponsorType
	{
		Undefined,
		Silver,
		Gold,
		Platinum
	}
}
