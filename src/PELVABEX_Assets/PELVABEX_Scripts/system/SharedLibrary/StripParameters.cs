/// <summary>
/// Plain strip settings: on or off, color, angle, width, transparency; printed as space-separated
/// text.
/// </summary>
public struct StripParameters{
	public bool active;
	public UnityEngine.Color color;
	public int angle;
	public float width;
	public float transparency;

    public override string ToString() {
        return string.Format("{0} {1} {2} {3} {4}"
                            , active, color, angle, width, transparency);
    }
}
