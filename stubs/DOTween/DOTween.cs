// Stand-in for DOTween (Demigiant, DG.Tweening): tweens that run over the engine stand-in's frames and call their callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
	public struct NoOptions { }
}

namespace DG.Tweening
{
	using DG.Tweening.Core;

	public delegate void TweenCallback();
	public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuint, OutQuint, InExpo, OutExpo }
	public enum LoopType { Restart, Yoyo, Incremental }
	public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
	public enum PathType { Linear, CatmullRom }
	public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }
	public enum AxisConstraint { None = 0, X = 2, Y = 4, Z = 8, W = 16 }

	/// <summary>A running animation: advanced each frame by the DOTween driver; applies eased progress through an action.</summary>
	public abstract class Tween
	{
		public TweenCallback onComplete;
		public TweenCallback onUpdate;
		internal object target;
		internal float duration, delay, elapsed;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal Ease ease = DOTween.defaultEaseType;
		internal bool active = true, completed, playing = true, inSequence;

		/// <summary>Moves to time t (seconds from the start, delay excluded) and applies the value.</summary>
		internal abstract void applyAt(float t, int loop);

		internal void step(float dt)
		{
			if (!active || !playing) return;
			if (delay > 0f) { delay -= dt; if (delay > 0f) return; dt = -delay; delay = 0f; }
			elapsed += dt;
			goTo(elapsed);
		}

		internal void goTo(float time)
		{
			if (!active) return;
			elapsed = time;
			float d = duration <= 0f ? 0f : duration;
			bool done = loops >= 0 && (d == 0f || time >= d * loops);
			if (done)
			{
				int last = Math.Max(loops - 1, 0);
				applyAt(loopType == LoopType.Yoyo && last % 2 == 1 ? 0f : d, last);
				onUpdate?.Invoke();
				complete();
				return;
			}
			int loop = d == 0f ? 0 : (int)(time / d);
			float inLoop = d == 0f ? 0f : time - loop * d;
			applyAt(loopType == LoopType.Yoyo && loop % 2 == 1 ? d - inLoop : inLoop, loop);
			onUpdate?.Invoke();
		}

		internal void complete()
		{
			if (completed) return;
			completed = true;
			if (!inSequence) active = false;
			onComplete?.Invoke();
		}

		internal float eased(float t)
		{
			float x = duration <= 0f ? 1f : Mathf.Clamp01(t / duration);
			switch (ease)
			{
				case Ease.InSine: return 1f - Mathf.Cos(x * Mathf.PI / 2f);
				case Ease.OutSine: return Mathf.Sin(x * Mathf.PI / 2f);
				case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * x) - 1f) / 2f;
				case Ease.InQuad: return x * x;
				case Ease.OutQuad: return 1f - (1f - x) * (1f - x);
				case Ease.InOutQuad: return x < 0.5f ? 2f * x * x : 1f - Mathf.Pow(-2f * x + 2f, 2f) / 2f;
				case Ease.InCubic: return x * x * x;
				case Ease.OutCubic: return 1f - Mathf.Pow(1f - x, 3f);
				case Ease.InOutCubic: return x < 0.5f ? 4f * x * x * x : 1f - Mathf.Pow(-2f * x + 2f, 3f) / 2f;
				case Ease.InQuint: return Mathf.Pow(x, 5f);
				case Ease.OutQuint: return 1f - Mathf.Pow(1f - x, 5f);
				case Ease.InExpo: return x == 0f ? 0f : Mathf.Pow(2f, 10f * x - 10f);
				case Ease.OutExpo: return x == 1f ? 1f : 1f - Mathf.Pow(2f, -10f * x);
				default: return x;
			}
		}
	}

	/// <summary>A tween of one value between its start and end through a getter and a setter.</summary>
	public class Tweener : Tween
	{
		readonly Func<float, int, object> pAt;
		readonly Action<object> pSet;
		internal Tweener(object target, float duration, Action<object> set, Func<float, int, object> at)
		{
			this.target = target; this.duration = duration; pSet = set; pAt = at;
			DOTween.add(this);
		}
		internal override void applyAt(float t, int loop) { pSet(pAt(eased(t), loopType == LoopType.Incremental ? loop : 0)); }
	}

	/// <summary>Tweens placed on a time line: appended one after the other, joined or inserted at a time.</summary>
	public class Sequence : Tween
	{
		readonly List<(float start, Tween tween)> pItems = new List<(float, Tween)>();
		float pLastStart;
		internal Sequence() { DOTween.add(this); }

		internal Sequence place(float start, Tween t)
		{
			if (t == null) return this;
			t.inSequence = true;
			t.playing = false;
			DOTween.remove(t);
			pItems.Add((start, t));
			duration = Math.Max(duration, start + t.delay + t.duration * Math.Max(t.loops, 1));
			return this;
		}
		internal Sequence append(Tween t) { pLastStart = duration; return place(duration, t); }
		internal Sequence join(Tween t) { return place(pLastStart, t); }

		internal override void applyAt(float t, int loop)
		{
			foreach (var (start, tween) in pItems)
			{
				float local = t - start - tween.delay;
				if (local < 0f || tween.completed) continue;
				tween.goTo(local);
			}
		}
	}

	public static class DOTween
	{
		public static Ease defaultEaseType = Ease.OutQuad;
		static readonly List<Tween> pActive = new List<Tween>();
		static DOTweenDriver pDriver;

		internal static void add(Tween t)
		{
			pActive.Add(t);
			if (pDriver == null)
			{
				var go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				pDriver = go.AddComponent<DOTweenDriver>();
			}
		}
		internal static void remove(Tween t) { pActive.Remove(t); }
		internal static void update(float dt)
		{
			// Safe mode, as DOTween's: a tween whose target was destroyed, or that throws, is killed.
			foreach (var t in pActive.ToArray())
			{
				if (t.target is UnityEngine.Object o && o == null) { t.active = false; continue; }
				try { t.step(dt); }
				catch (Exception e) { t.active = false; Debug.LogWarning("DOTween: tween killed: " + e.Message); }
			}
			pActive.RemoveAll(t => !t.active);
		}
		internal static void kill(object target, bool complete)
		{
			foreach (var t in pActive.ToArray())
				if (t.target != null && (ReferenceEquals(t.target, target) || (target is Component c && ReferenceEquals(t.target, c.transform))))
					t.Kill(complete);
		}

		public static Sequence Sequence() { return new Sequence(); }

		static Tweener to<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, int, T> lerp)
		{
			T start = default(T);
			bool started = false;
			return new Tweener(null, duration, v => setter((T)v), (f, loop) =>
			{
				if (!started) { start = getter(); started = true; }
				return lerp(start, endValue, f, loop);
			});
		}
		public static Tweener To(DOGetter<float> g, DOSetter<float> s, float end, float d) { return to(g, s, end, d, (a, b, f, l) => a + (b - a) * (f + l)); }
		public static Tweener To(DOGetter<Vector2> g, DOSetter<Vector2> s, Vector2 end, float d) { return to(g, s, end, d, (a, b, f, l) => a + (b - a) * (f + l)); }
		public static Tweener To(DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float d) { return to(g, s, end, d, (a, b, f, l) => a + (b - a) * (f + l)); }
		public static Tweener To(DOGetter<Color> g, DOSetter<Color> s, Color end, float d) { return to(g, s, end, d, (a, b, f, l) => Color.LerpUnclamped(a, b, f)); }
	}

	/// <summary>The object that drives the tweens once a frame, as DOTween's own component does.</summary>
	public class DOTweenDriver : MonoBehaviour
	{
		void Update() { DOTween.update(Time.deltaTime); }
	}

	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || !t.active) return;
			if (complete) t.goTo(t.duration * Math.Max(t.loops, 1));
			t.active = false;
			DOTween.remove(t);
		}
		public static T Play<T>(this T t) where T : Tween { if (t != null) t.playing = true; return t; }
		public static bool IsActive(this Tween t) { return t != null && t.active; }
		public static bool IsPlaying(this Tween t) { return t != null && t.active && t.playing; }
	}

	public static class TweenSettingsExtensions
	{
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { if (t != null) { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; } return t; }
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null) t.delay = delay; return t; }
		public static Sequence Append(this Sequence s, Tween t) { return s.append(t); }
		public static Sequence Join(this Sequence s, Tween t) { return s.join(t); }
		public static Sequence Insert(this Sequence s, float atPosition, Tween t) { return s.place(atPosition, t); }
	}

	public static class ShortcutExtensions
	{
		static Tweener vec(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float d, bool relative = false)
		{
			Vector3 start = default(Vector3);
			bool started = false;
			return new Tweener(target, d, v => set((Vector3)v), (f, loop) =>
			{
				if (!started) { start = get(); started = true; if (relative) end += start; }
				return start + (end - start) * (f + loop);
			});
		}
		public static Tweener DOScale(this Transform t, Vector3 end, float d) { return vec(t, () => t.localScale, v => t.localScale = v, end, d); }
		public static Tweener DOScale(this Transform t, float end, float d) { return t.DOScale(new Vector3(end, end, end), d); }
		/// <summary>
		/// In this stub snapping is ignored, as it is in DOLocalMove and the punch shortcuts, while
		/// DOTween rounds the tweened values to whole numbers when snapping is true.
		/// </summary>
		public static Tweener DOMove(this Transform t, Vector3 end, float d, bool snapping = false) { return vec(t, () => t.position, v => t.position = v, end, d); }
		public static Tweener DOLocalMove(this Transform t, Vector3 end, float d, bool snapping = false) { return vec(t, () => t.localPosition, v => t.localPosition = v, end, d); }
		/// <summary>
		/// This stub tweens localEulerAngles and treats Fast like FastBeyond360, as a straight
		/// change of each angle, while DOTween's DORotate turns the world rotation and in Fast mode
		/// takes the shortest way round.
		/// </summary>
		public static Tweener DORotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast)
		{
			bool add = mode == RotateMode.LocalAxisAdd || mode == RotateMode.WorldAxisAdd;
			return vec(t, () => t.localEulerAngles, v => t.localEulerAngles = v, end, d, add);
		}
		public static Tweener DORotateQuaternion(this Transform t, Quaternion end, float d)
		{
			Quaternion start = t.rotation;
			bool started = false;
			return new Tweener(t, d, v => t.rotation = (Quaternion)v, (f, loop) => { if (!started) { start = t.rotation; started = true; } return Quaternion.Slerp(start, end, f); });
		}
		/// <summary>
		/// axisConstraint is ignored in this stub, while DOTween keeps the look-at rotation on the
		/// given axis.
		/// </summary>
		public static Tweener DOLookAt(this Transform t, Vector3 towards, float d, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null)
		{
			Vector3 dir = towards - t.position;
			return t.DORotateQuaternion(dir == Vector3.zero ? t.rotation : Quaternion.LookRotation(dir, up ?? Vector3.up), d);
		}
		/// <summary>
		/// pathType, pathMode, resolution and gizmoColor are ignored here. A CatmullRom path is
		/// followed as straight segments, each taking the same share of time, while DOTween follows
		/// CatmullRom paths as curves.
		/// </summary>
		public static Tweener DOPath(this Transform t, Vector3[] path, float d, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
		{
			Vector3 start = t.position;
			bool started = false;
			return new Tweener(t, d, v => t.position = (Vector3)v, (f, loop) =>
			{
				if (!started) { start = t.position; started = true; }
				if (path == null || path.Length == 0) return start;
				var pts = new List<Vector3> { start }; pts.AddRange(path);
				float pos = Mathf.Clamp01(f) * (pts.Count - 1);
				int i = Math.Min((int)pos, pts.Count - 2);
				return Vector3.Lerp(pts[i], pts[i + 1], pos - i);
			});
		}
		static Tweener shake(Transform t, Func<Vector3> get, Action<Vector3> set, Vector3 punch, float d, int vibrato)
		{
			Vector3 start = default(Vector3);
			bool started = false;
			return new Tweener(t, d, v => set((Vector3)v), (f, loop) =>
			{
				if (!started) { start = get(); started = true; }
				return f >= 1f ? start : start + punch * ((1f - f) * Mathf.Sin(f * Mathf.PI * Math.Max(vibrato, 1)));
			});
		}
		/// <summary>
		/// elasticity is ignored in this stub, while DOTween uses it for how far the punch swings
		/// back past the start.
		/// </summary>
		public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float d, int vibrato = 10, float elasticity = 1f, bool snapping = false) { return shake(t, () => t.localPosition, v => t.localPosition = v, punch, d, vibrato); }
		public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float d, int vibrato = 10, float elasticity = 1f) { return shake(t, () => t.localEulerAngles, v => t.localEulerAngles = v, punch, d, vibrato); }
		/// <summary>
		/// randomness and fadeOut are ignored here, and strength is applied on every axis as a
		/// fixed sine wave, while DOTween shakes in random directions.
		/// </summary>
		public static Tweener DOShakeScale(this Transform t, float d, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true) { return shake(t, () => t.localScale, v => t.localScale = v, Vector3.one * strength, d, vibrato); }
		public static Tweener DOColor(this Material m, Color end, string property, float d)
		{
			return DOTween.To(() => m.GetColor(property), c => m.SetColor(property, c), end, d);
		}
		/// <summary>
		/// This stub always returns 0, while DOTween returns the number of tweens killed.
		/// </summary>
		public static int DOKill(this Component c, bool complete = false) { DOTween.kill(c, complete); return 0; }
	}

	public static class DOTweenModuleUI
	{
		static Tweener target(Tweener t, object o) { t.target = o; return t; }
		public static Tweener DOFade(this CanvasGroup g, float end, float d) { return target(DOTween.To(() => g.alpha, a => g.alpha = a, end, d), g); }
		public static Tweener DOFade(this Graphic g, float end, float d) { return target(DOTween.To(() => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, end, d), g); }
		public static Tweener DOColor(this Graphic g, Color end, float d) { return target(DOTween.To(() => g.color, c => g.color = c, end, d), g); }
		public static Tweener DOSizeDelta(this RectTransform r, Vector2 end, float d, bool snapping = false) { return target(DOTween.To(() => r.sizeDelta, v => r.sizeDelta = v, end, d), r); }
	}

	public static class DOTweenModuleSprite
	{
		/// <summary>
		/// No target is set here, as in the Material DOColor above, so DOKill on the renderer
		/// leaves this fade running, while DOTween's modules set the renderer as the target.
		/// </summary>
		public static Tweener DOFade(this SpriteRenderer s, float end, float d) { return DOTween.To(() => s.color.a, a => { var c = s.color; c.a = a; s.color = c; }, end, d); }
	}
}
