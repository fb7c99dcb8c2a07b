// Stand-in for UnityEngine.Video (Unity engine): VideoPlayer as the tutorial menu drives it; holds url and play state, shows nothing.
namespace UnityEngine.Video
{
	public class VideoPlayer : Behaviour
	{
		public string url { get; set; }
		public bool isPrepared { get; private set; }
		public bool isPlaying { get; private set; }
		public double time { get; set; }

		/// <summary>Shown again: gets the current clip ready (as Prepare does).</summary>
		public void OnBecameVisible() { Prepare(); }
		public void Prepare() { isPrepared = !string.IsNullOrEmpty(url); }

		public void Play(string videoUrl)
		{
			url = videoUrl;
			time = 0;
			Play();
		}
		public void Play()
		{
			Prepare();
			isPlaying = isPrepared;
		}

		public void Stop()
		{
			isPlaying = false;
			isPrepared = false;
			time = 0;
		}
	}
}
