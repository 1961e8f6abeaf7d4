namespace Cytazo.Apps.Models
{
	/// <summary>
	/// SignalR message: a comment of an activity was created, edited or deleted.
	/// </summary>
	public class Comment
	{
		public int EventId { get; set; }

		public int ActivityId { get; set; }

		public string CommentId { get; set; }
	}
}
