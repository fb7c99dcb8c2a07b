/// <summary>
/// One queued download from a source path and bucket to a destination, with a completion callback.
/// cancel only sets a flag that other code must check, and only this class or a subclass can clear
/// that flag.
/// </summary>
public class DownloadQueueEntry
{
	public string fromPath;
	public string destPath;
	public string bucket;
	public CommonDelegates.StringBoolDelegate callback;
	public bool cancelled { get; protected set; }

	public DownloadQueueEntry(string fromPath, string destPath, string bucket, CommonDelegates.StringBoolDelegate callback)
	{
		this.fromPath = fromPath;
		this.destPath = destPath;
		this.callback = callback;
		this.bucket = bucket;
		this.cancelled = false;
	}

	public void cancel() {
		this.cancelled = true;
	}

	public override string ToString()
	{
		return string.Format("from={0} dest={1} bucket={2}", fromPath, destPath, bucket);
	}
}
