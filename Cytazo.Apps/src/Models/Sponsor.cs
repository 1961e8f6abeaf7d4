/*
 * A sponsor's image, link and tier.
 */
namespace Cytazo.Apps.Models
{
	public class Sponsor
	{
		public int Id { get; set; }

		public string SponsorImage { get; set; }

		public string Url { get; set; }

		public SponsorType Type { get; set; }
	}
}
