/*
 * Body of a new comment: the comment text alone.
 */
namespace Cytazo.Apps.Models
{
	public class PostComment
	{
		public string Comment { get; set; }
	}
}
