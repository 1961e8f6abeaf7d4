/*
 * Interface for playing a click sound and a notification sound.
 */
namespace Cytazo.Apps.Interfaces
{
	public interface IAudioPlayer
	{
		void PlayClick();

		void PlayNotification();
	}
}
