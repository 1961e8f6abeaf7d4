/*
 * Request body carrying a rating value.
 */
namespace Cytazo.Apps.Models.Service
{
	public class RatingObject
	{
		public int Rating { get; set; }
	}
}
