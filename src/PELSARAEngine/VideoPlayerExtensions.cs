using UnityEngine.Video;

namespace PELSARAEngine
{
	/// <summary>
	/// The engine layer's calls on Unity's VideoPlayer: a clip played by its address, the player shown again.
	/// </summary>
	public static class VideoPlayerExtensions
	{
		/// <summary>Plays the clip at the given address from its start.</summary>
		public static void Play(this VideoPlayer player, string url)
		{
			player.url = url;
			// Rewinds to zero so the new clip always starts from its beginning.
			player.time = 0;
			player.Play();
		}

		/// <summary>Shown again: gets the current clip ready to play.</summary>
		public static void OnBecameVisible(this VideoPlayer player)
		{
			// Prepare loads the current url so playback can start without a delay.
			player.Prepare();
		}
	}
}
