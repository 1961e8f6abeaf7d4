/*
 * A file's display name and its URL.
 */
namespace Cytazo.Apps.Models
{
	public class ActivityFile
	{
		public string Name { get; set; }

		public string Url { get; set; }
	}
}
