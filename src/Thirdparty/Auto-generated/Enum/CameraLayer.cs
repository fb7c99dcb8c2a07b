/// <summary>
/// Explicit values: Default is 0 and RegionAnchors is 8; no other numbers are named.
/// </summary>
public enum CameraLayer
{
	Default = 0,
	RegionAnchors = 8
}
