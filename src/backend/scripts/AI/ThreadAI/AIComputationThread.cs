/*
 * Runs a computation on a new background thread and hands it a callback that forwards progress and
 * a message to onProgressEvent subscribers. When the computation returns, both events are
 * detached, and the handlers that were on onOverEvent are invoked once on that worker thread.
 * Start must be called to begin.
 */
using System.Threading;

public class AIComputationThread {
	private Thread pThread;
	
	private System.Action<System.Action<float, string>> computation;
	public event System.Action<float, string> onProgressEvent;
	public event System.Action onOverEvent;
	
	public AIComputationThread (System.Action<System.Action<float, string>> comp) {
		computation = comp;
	}
	
	public void Start () {
		pThread = new Thread (AIComputationWork);
		pThread.Start ();
	}
	
	private void AIComputationWork () {
		if (computation != null) {
			computation (onProgressCallback);
		}
		
		System.Action cpy = onOverEvent;
		onOverEvent = null;
		onProgressEvent = null;
		if (cpy != null) {
			cpy ();
		}
	}

	private void onProgressCallback (float progress, string msg) {
		if (onProgressEvent != null) {
			onProgressEvent (progress, msg);
		}
	}
}
