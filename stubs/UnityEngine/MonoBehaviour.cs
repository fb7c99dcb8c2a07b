// Stand-in for UnityEngine (Unity engine): MonoBehaviour messages (by reflection, as Unity calls them), coroutines, Invoke, yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<(Type, string), MethodInfo> sMessages = new Dictionary<(Type, string), MethodInfo>();
		internal bool pStarted;

		#region Messages
		/// <summary>The parameterless (or one-parameter) method of that name, of any visibility, declared by the game's class or its bases.</summary>
		static MethodInfo findMessage(Type type, string name, bool withArg)
		{
			if (sMessages.TryGetValue((type, name + withArg), out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == (withArg ? 1 : 0) && !mi.IsGenericMethodDefinition);
			return sMessages[(type, name + withArg)] = m;
		}
		internal object callMessage(string name, object arg = null, bool argGiven = false)
		{
			MethodInfo m = argGiven ? findMessage(GetType(), name, true) : null;
			if (m == null) { m = findMessage(GetType(), name, false); argGiven = false; }
			if (m == null) m = findMessage(GetType(), name, true);
			if (m == null) return null;
			try
			{
				object result = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (result is IEnumerator routine && name == "Start") StartCoroutine(routine);
				return result;
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, this); }
			return null;
		}
		internal bool hasMessage(string name) { return findMessage(GetType(), name, false) != null; }

		internal override void onAwake() { callMessage("Awake"); EngineLoop.queueStart(this); }
		internal override void onEnabled() { callMessage("OnEnable"); }
		internal override void onDisabled()
		{
			callMessage("OnDisable");
			if (pDestroyed || !pGameObject.activeInHierarchy) StopAllCoroutines();
		}
		internal override void onDestroyed()
		{
			if (pAwoken) callMessage("OnDestroy");
			StopAllCoroutines();
			CancelInvoke();
		}
		#endregion

		#region Coroutines
		public Coroutine StartCoroutine(IEnumerator routine) { return startCoroutine(routine, null); }
		Coroutine startCoroutine(IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (pDestroyed || !pGameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine, methodName);
			EngineLoop.coroutines.Add(c);
			c.step();
			return c;
		}
		public void StopCoroutine(IEnumerator routine) { stopWhere(c => c.root == routine); }
		public void StopCoroutine(Coroutine routine) { stopWhere(c => c == routine); }
		public void StopAllCoroutines() { stopWhere(c => true); }
		void stopWhere(Func<Coroutine, bool> match)
		{
			foreach (Coroutine c in EngineLoop.coroutines.ToArray())
				if (c.owner == (object)this && match(c)) c.finish();
		}
		#endregion

		#region Invoke
		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineLoop.invocations.Add(new EngineLoop.Invocation { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate });
		}
		public void CancelInvoke() { EngineLoop.invocations.RemoveAll(i => i.owner == (object)this); }
		public void CancelInvoke(string methodName) { EngineLoop.invocations.RemoveAll(i => i.owner == (object)this && i.method == methodName); }
		#endregion
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	/// <summary>A running coroutine: a stack of enumerators (nested IEnumerators run inside it) and what it waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		internal readonly string methodName;
		readonly Stack<IEnumerator> pStack = new Stack<IEnumerator>();
		object pWaitFor;
		float pResumeAt;
		internal int lastStepFrame = -1;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			root = routine;
			this.methodName = methodName;
			pStack.Push(routine);
		}

		internal bool waitsForEndOfFrame { get { return pWaitFor is WaitForEndOfFrame; } }

		internal bool ready()
		{
			switch (pWaitFor)
			{
				case WaitForSeconds _: return Time.time >= pResumeAt;
				case Coroutine c: return c.done;
				case AsyncOperation op: return op.isDone;
				case CustomYieldInstruction cy: return !cy.keepWaiting;
				case WaitForEndOfFrame _: return false;
				default: return true;
			}
		}

		internal void step()
		{
			lastStepFrame = Time.frameCount;
			while (!done)
			{
				IEnumerator top = pStack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e, owner); finish(); return; }
				if (!moved)
				{
					pStack.Pop();
					if (pStack.Count == 0) finish();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { pStack.Push(nested); continue; }
				pWaitFor = y;
				if (y is WaitForSeconds w) pResumeAt = Time.time + w.seconds;
				return;
			}
		}

		internal void finish()
		{
			done = true;
			EngineLoop.coroutines.Remove(this);
		}
	}

	/// <summary>An operation (scene load/unload, resource load) the frame loop completes.</summary>
	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Only isDone is kept: there is no progress, allowSceneActivation or completed event, all
		/// of which Unity's AsyncOperation has.
		/// </summary>
		public bool isDone { get; private set; }

		internal void complete()
		{
			isDone = true;
		}
	}
}
