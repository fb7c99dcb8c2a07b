// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvent listener lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>Keeps the listeners added at run time, in order; Invoke calls a snapshot so listeners may add/remove while it runs.</summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] protected readonly List<Delegate> pListeners = new List<Delegate>();

		protected void addCall(Delegate call) { if (call != null) pListeners.Add(call); }
		protected void removeCall(Delegate call) { int i = pListeners.LastIndexOf(call); if (i >= 0) pListeners.RemoveAt(i); }
		protected Delegate[] calls() => pListeners.ToArray();

		public void RemoveAllListeners() { pListeners.Clear(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { addCall(call); }
		public void RemoveListener(UnityAction call) { removeCall(call); }
		public void Invoke() { foreach (UnityAction a in calls()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { addCall(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls()) a(arg0); }
	}
}
