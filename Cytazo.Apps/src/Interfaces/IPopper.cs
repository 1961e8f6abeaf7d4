namespace Cytazo.Apps.Interfaces
{
	/// <summary>
	/// A page that is told when it is popped off a navigation stack.
	/// </summary>
	public interface IPopper
	{
		void Popped();
	}
}
