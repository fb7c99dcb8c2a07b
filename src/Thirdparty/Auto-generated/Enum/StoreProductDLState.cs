/// <summary>
/// Download states; None (0) is the default, Downloading is 2.
/// </summary>
public enum StoreProductDLState
{
	None,
	DownloadQueued,
	Downloading
}
