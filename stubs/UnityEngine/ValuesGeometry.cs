// Stand-in for UnityEngine (Unity engine): Rect, RectOffset, Bounds, Ray and Plane.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Rect : IEquatable<Rect>
	{
		private float pX, pY, pWidth, pHeight;

		public Rect(float x, float y, float width, float height) { pX = x; pY = y; pWidth = width; pHeight = height; }

		public static Rect zero => new Rect(0f, 0f, 0f, 0f);
		public float x { get => pX; set => pX = value; }
		public float y { get => pY; set => pY = value; }
		public float width { get => pWidth; set => pWidth = value; }
		public float height { get => pHeight; set => pHeight = value; }
		public Vector2 size { get => new Vector2(pWidth, pHeight); set { pWidth = value.x; pHeight = value.y; } }
		/// <summary>
		/// Orders the two ends, so Rect(10, 0, -4, 1) gives xMin 6 and xMax 10. Unity returns x and
		/// x + width as stored, 10 and 6, so min, max and Contains differ for negative sizes.
		/// </summary>
		public float xMin => Math.Min(pX, pX + pWidth);
		public float xMax => Math.Max(pX, pX + pWidth);
		public float yMin => Math.Min(pY, pY + pHeight);
		public float yMax => Math.Max(pY, pY + pHeight);
		public Vector2 min => new Vector2(xMin, yMin);
		public Vector2 max => new Vector2(xMax, yMax);

		public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;

		public static bool operator ==(Rect a, Rect b) => a.pX == b.pX && a.pY == b.pY && a.pWidth == b.pWidth && a.pHeight == b.pHeight;
		public static bool operator !=(Rect a, Rect b) => !(a == b);
		public bool Equals(Rect other) => this == other;
		public override bool Equals(object other) => other is Rect r && this == r;
		public override int GetHashCode() => HashCode.Combine(pX, pY, pWidth, pHeight);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", pX, pY, pWidth, pHeight);
	}

	[Serializable]
	public class RectOffset
	{
		public RectOffset() { }

		public int left { get; set; }
		public int right { get; set; }
	}

	public struct Bounds
	{
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

		public Vector3 center { get; set; }
		public Vector3 extents { get; set; }
		public Vector3 min { get => center - extents; set => SetMinMax(value, max); }
		public Vector3 max { get => center + extents; set => SetMinMax(min, value); }

		public void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) * 0.5f; center = min + extents; }
		public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
		public bool Contains(Vector3 point)
		{
			Vector3 lo = min, hi = max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
		}
		public override string ToString() => string.Format("Center: {0}, Extents: {1}", center, extents);
	}

	public struct Ray
	{
		private Vector3 pDirection;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; pDirection = direction.normalized; }

		public Vector3 origin { get; set; }
		public Vector3 direction { get => pDirection; set => pDirection = value.normalized; }
		public Vector3 GetPoint(float distance) => origin + pDirection * distance;
		public override string ToString() => string.Format("Origin: {0}, Dir: {1}", origin, pDirection);
	}

	public struct Plane
	{
		public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }

		public Vector3 normal { get; set; }
		public float distance { get; set; }

		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, normal), ndot = -Vector3.Dot(ray.origin, normal) - distance;
			if (Mathf.Approximately(vdot, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}
	}
}
