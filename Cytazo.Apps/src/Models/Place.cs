/*
 * A place of the event with an address and nullable coordinates.
 */
namespace Cytazo.Apps.Models
{
	public class Place
	{
		public int PlaceId { get; set; }

		public string Title { get; set; }

		public string Description { get; set; }

		public string Address { get; set; }

		public double? Latitude { get; set; }

		public double? Longitude { get; set; }
	}
}
