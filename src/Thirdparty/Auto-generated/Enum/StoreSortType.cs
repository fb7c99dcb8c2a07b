/// <summary>
/// Store sort keys; None (0) is the default, New is 7.
/// </summary>
public enum StoreSortType
{
	None,
	Date,
	Price,
	Name,
	Owned,
	Installed,
	UpdateAvailable,
	New
}
