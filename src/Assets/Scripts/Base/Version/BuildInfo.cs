/// <summary>
/// Static build identification strings: a hash, a timestamp and a short version.
/// </summary>
public static class BuildInfo {
    public static string hash = "ca8ade29";
    public static string date = "7/21/2023 11:48:58 AM";
    public static string dateVers = "23.07.21";
}
