using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Splits a simple polygon (no holes, either winding) into triangles by ear clipping.
/// </summary>
public class Triangulator
{
	protected readonly Vector2[] pPoints;

	public Triangulator(Vector2[] points)
	{
		pPoints = points ?? new Vector2[0];
	}

	/// <summary>Indices into the points, three per triangle, all triangles wound like the polygon.</summary>
	public int[] Triangulate()
	{
		List<int> indices = new List<int>();
		int n = pPoints.Length;
		if (n < 3)
		{
			return indices.ToArray();
		}

		// work on a counter-clockwise list of vertices
		int[] v = new int[n];
		bool ccw = area() > 0f;
		for (int i = 0; i < n; ++i)
		{
			v[i] = ccw ? i : (n - 1) - i;
		}

		int nv = n;
		int guard = 2 * nv;
		for (int b = nv - 1; nv > 2;)
		{
			if (guard-- <= 0)
			{
				break;	// not a simple polygon
			}
			int a = b;
			if (a >= nv) a = 0;
			b = a + 1;
			if (b >= nv) b = 0;
			int c = b + 1;
			if (c >= nv) c = 0;

			if (isEar(a, b, c, nv, v))
			{
				indices.Add(v[a]);
				indices.Add(v[b]);
				indices.Add(v[c]);
				for (int s = b, t = b + 1; t < nv; ++s, ++t)
				{
					v[s] = v[t];
				}
				--nv;
				guard = 2 * nv;
			}
		}

		if (!ccw)
		{
			indices.Reverse();
		}
		return indices.ToArray();
	}

	/// <summary>Signed area: positive when the points turn counter-clockwise.</summary>
	protected float area()
	{
		int n = pPoints.Length;
		float a = 0f;
		for (int p = n - 1, q = 0; q < n; p = q++)
		{
			a += pPoints[p].x * pPoints[q].y - pPoints[q].x * pPoints[p].y;
		}
		return a * 0.5f;
	}

	protected bool isEar(int u, int v, int w, int n, int[] idx)
	{
		Vector2 a = pPoints[idx[u]];
		Vector2 b = pPoints[idx[v]];
		Vector2 c = pPoints[idx[w]];
		if ((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x) <= float.Epsilon)
		{
			return false;	// reflex or flat corner
		}
		for (int p = 0; p < n; ++p)
		{
			if (p == u || p == v || p == w)
			{
				continue;
			}
			if (insideTriangle(a, b, c, pPoints[idx[p]]))
			{
				return false;
			}
		}
		return true;
	}

	protected static bool insideTriangle(Vector2 a, Vector2 b, Vector2 c, Vector2 p)
	{
		float c1 = (c.x - b.x) * (p.y - b.y) - (c.y - b.y) * (p.x - b.x);
		float c2 = (a.x - c.x) * (p.y - c.y) - (a.y - c.y) * (p.x - c.x);
		float c3 = (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
		return c1 >= 0f && c2 >= 0f && c3 >= 0f;
	}
}
