using UnityEngine;

/// <summary>
/// Two-colour gradient laid over the graphic of the same object, from startColor (bottom) to endColor (top).
/// </summary>
public class MeshGradient : MonoBehaviour
{
	[SerializeField] protected Color pStartColor = Color.white;
	[SerializeField] protected Color pEndColor = Color.white;

	public Color startColor
	{
		get { return pStartColor; }
		set { pStartColor = value; }
	}

	public Color endColor
	{
		get { return pEndColor; }
		set { pEndColor = value; }
	}
}
