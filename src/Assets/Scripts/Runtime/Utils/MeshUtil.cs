using UnityEngine;

/// <summary>
/// Geometry queries on the flat meshes of the map.
/// </summary>
public static class MeshUtil
{
	/// <summary>True if the point (x, y; z ignored) lies inside the polygon (even-odd rule).</summary>
	public static bool containsPoint(Vector3 point, Vector2[] polygon)
	{
		if (polygon == null || polygon.Length < 3)
		{
			return false;
		}
		bool inside = false;
		for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
		{
			Vector2 pi = polygon[i];
			Vector2 pj = polygon[j];
			if ((pi.y > point.y) != (pj.y > point.y)
				&& point.x < (pj.x - pi.x) * (point.y - pi.y) / (pj.y - pi.y) + pi.x)
			{
				inside = !inside;
			}
		}
		return inside;
	}
}
