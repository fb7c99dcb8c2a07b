// Stand-in for UnityEngine (Unity engine): Transform/RectTransform hierarchy and plain rect math (RectTransformUtility).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform pParent;
		readonly List<Transform> pChildren = new List<Transform>();
		Vector3 pLocalPosition;
		Quaternion pLocalRotation = Quaternion.identity;
		Vector3 pLocalScale = Vector3.one;

		#region Hierarchy
		public Transform parent { get { return pParent; } set { SetParent(value, true); } }
		public int childCount { get { return pChildren.Count; } }
		public Transform GetChild(int index) { return pChildren[index]; }
		/// <summary>
		/// Enumerates a snapshot of the children, so reparenting inside a foreach does not disturb
		/// it; Unity's enumerator reads the children by index as it goes.
		/// </summary>
		public IEnumerator GetEnumerator() { return pChildren.ToArray().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			for (Transform t = p; t != null; t = t.pParent)
				if (t == this)
				{
					Debug.LogError("Cannot set the parent of " + name + " to itself or one of its children");
					return;
				}
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			setParentRaw(p);
			if (p != null) gameObject.setScene(p.gameObject.sceneData);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = pParent == null ? Vector3.one : pParent.lossyScale;
				pLocalScale = new Vector3(div(scale.x, ps.x), div(scale.y, ps.y), div(scale.z, ps.z));
			}
			if (wasActive != gameObject.activeInHierarchy) gameObject.propagateActive(!wasActive);
		}
		internal void setParentRaw(Transform p)
		{
			pParent?.pChildren.Remove(this);
			pParent = p;
			p?.pChildren.Add(this);
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform parent = t;
				t = t.pChildren.Find(c => c.gameObject.name == part);
				if (t == null && parent.gameObject.pAutoAdd)
				{
					// a placeholder prefab's contents are not written: the named child is made on first asking, like its components
					var child = new GameObject(part) { pAutoAdd = true };
					child.transform.SetParent(parent, false);
					t = child.transform;
				}
				if (t == null) return null;
			}
			return t;
		}

		/// <summary>
		/// For a transform without a parent this gives 0, and SetSiblingIndex does nothing to it,
		/// whereas Unity orders root objects among the scene's roots.
		/// </summary>
		public int GetSiblingIndex() { return pParent == null ? 0 : pParent.pChildren.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			if (pParent == null) return;
			pParent.pChildren.Remove(this);
			pParent.pChildren.Insert(Math.Max(0, Math.Min(index, pParent.pChildren.Count)), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		#endregion

		#region Space
		static float div(float a, float b) { return b == 0f ? 0f : a / b; }

		public Vector3 localPosition { get { return pLocalPosition; } set { pLocalPosition = value; } }
		public Quaternion localRotation { get { return pLocalRotation; } set { pLocalRotation = value; } }
		public Vector3 localScale { get { return pLocalScale; } set { pLocalScale = value; } }
		public Vector3 localEulerAngles { get { return pLocalRotation.eulerAngles; } set { pLocalRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return pParent == null ? pLocalPosition : pParent.TransformPoint(pLocalPosition); }
			set { pLocalPosition = pParent == null ? value : pParent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return pParent == null ? pLocalRotation : pParent.rotation * pLocalRotation; }
			set { pLocalRotation = pParent == null ? value : Quaternion.Inverse(pParent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// This is a per-axis product that ignores rotation. Unity derives lossyScale from the
		/// world matrix, so the results differ under rotated parents with non-uniform scale.
		/// </summary>
		public Vector3 lossyScale { get { return pParent == null ? pLocalScale : Vector3.Scale(pParent.lossyScale, pLocalScale); } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
			return new Vector3(div(local.x, s.x), div(local.y, s.y), div(local.z, s.z));
		}
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir);
		}
		#endregion

		internal virtual void copyFrom(Transform t)
		{
			pLocalPosition = t.pLocalPosition;
			pLocalRotation = t.pLocalRotation;
			pLocalScale = t.pLocalScale;
		}
	}

	/// <summary>Every GameObject of the stand-in carries a RectTransform, so UI code's casts hold.</summary>
	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }

		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		Vector2 parentSize
		{
			get { return parent is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height); }
		}
		/// <summary>Where the anchors put the pivot, in the parent's local space.</summary>
		Vector2 anchorReference
		{
			get
			{
				if (!(parent is RectTransform p)) return Vector2.zero;
				Rect r = p.rect;
				return new Vector2(r.x + r.width * (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x),
					r.y + r.height * (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y));
			}
		}

		public Vector2 anchoredPosition
		{
			get { return (Vector2)localPosition - anchorReference; }
			set { Vector2 p = value + anchorReference; localPosition = new Vector3(p.x, p.y, localPosition.z); }
		}
		public Rect rect
		{
			get
			{
				Vector2 ps = parentSize;
				float w = ps.x * (anchorMax.x - anchorMin.x) + sizeDelta.x, h = ps.y * (anchorMax.y - anchorMin.y) + sizeDelta.y;
				return new Rect(-pivot.x * w, -pivot.y * h, w, h);
			}
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + sizeDelta * (Vector2.one - pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				sizeDelta += offset;
				anchoredPosition += offset * pivot;
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			Vector2 sd = sizeDelta, ps = parentSize;
			sd[i] = size - ps[i] * (anchorMax[i] - anchorMin[i]);
			sizeDelta = sd;
		}
		/// <summary>
		/// There is no length check, so an array of fewer than four elements throws here, where
		/// Unity logs an error and returns.
		/// </summary>
		public void GetWorldCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
			corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
			corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
			corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
		}
		/// <summary>Nothing is cached by the stand-in: rect and positions are always computed from the current values.</summary>
		public void ForceUpdateRectTransforms() { anchoredPosition = anchoredPosition; }

		internal override void copyFrom(Transform t)
		{
			base.copyFrom(t);
			if (!(t is RectTransform r)) return;
			anchorMin = r.anchorMin;
			anchorMax = r.anchorMax;
			pivot = r.pivot;
			sizeDelta = r.sizeDelta;
		}
	}

	/// <summary>Plain rect math: screen points are world points for an overlay canvas (no camera), else the camera maps them.</summary>
	public static class RectTransformUtility
	{
		static Vector3 toWorld(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			// With a camera, Unity casts the camera's screen ray onto the rect's plane; this stub
			// takes the point at depth 0 and keeps only its x and y.
			if (cam == null) return new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
			Vector3 world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
			return new Vector3(world.x, world.y, rect.position.z);
		}
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			// Always true, unlike Unity, which returns false when the ray misses the rect's plane.
			localPoint = rect.InverseTransformPoint(toWorld(rect, screenPoint, cam));
			return true;
		}
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local);
			return rect.rect.Contains(local);
		}	}
}
