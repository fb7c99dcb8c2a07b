// Stand-in for UnityEngine.Video (Unity engine): Unity's VideoPlayer members the tutorial menu calls; holds url and play state, shows nothing.
namespace UnityEngine.Video
{
	public class VideoPlayer : Behaviour
	{
		public string url { get; set; }
		public bool isPrepared { get; private set; }
		public bool isPlaying { get; private set; }
		public double time { get; set; }

		public void Prepare() { isPrepared = !string.IsNullOrEmpty(url); }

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
