/// <summary>
/// Four file browser actions; SelectFile is 0, so it is the default.
/// </summary>
public enum FileBrowserAction
{
	SelectFile,
	SelectFolder,
	SaveFile,
	SaveFolder
}
