/*
 * A Q&A item's rating state: none, up or down.
 */
namespace Cytazo.Apps.Models
{
	public enum QARating
	{
		None,
		Up,
		Down
	}
}
