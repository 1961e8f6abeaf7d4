using Android.Media;
using Cytazo.Apps.Interfaces;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(Cytazo.Apps.Droid.Providers.AudioPlayer))]
namespace Cytazo.Apps.Droid.Providers
{
    internal class AudioPlayer : IAudioPlayer
    {
        /// <summary>
        /// Each call creates a new player, released once it has played, and plays the click sound;
        /// both methods use the same sound.
        /// </summary>
        public void PlayClick()
        {
            var player = MediaPlayer.Create(Forms.Context, Resource.Raw.Click_sound);
            player.Completion += (s, e) => player.Release();
            player.Start();
        }

        public void PlayNotification()
        {
            var player = MediaPlayer.Create(Forms.Context, Resource.Raw.Click_sound);
            player.Completion += (s, e) => player.Release();
            player.Start();
        }
    }
}
