// Stand-in for the Unity engine: MonoBehaviour (coroutines, Invoke, print).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awakeCalled;
		internal bool m_startCalled;
		// OnEnable called and OnDisable not yet
		internal bool m_enabledState;

		public bool useGUILayout { get; set; } = true;

		public static void print(object message) => Debug.Log(message);

		#region Coroutines

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			return Coroutines.Start(this, routine);
		}

		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			Coroutine c = StartCoroutine(routine);
			if (c != null)
				c.m_methodName = methodName;
			return c;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
				Coroutines.Stop(this, routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			if (routine != null)
				Coroutines.Stop(this, routine);
		}

		public void StopCoroutine(string methodName) => Coroutines.Stop(this, methodName);

		public void StopAllCoroutines() => Coroutines.StopAll(this);

		#endregion

		#region Invoke

		public void Invoke(string methodName, float time) => Invokes.Add(this, methodName, time, -1f);

		public void InvokeRepeating(string methodName, float time, float repeatRate) => Invokes.Add(this, methodName, time, repeatRate);

		public void CancelInvoke() => Invokes.Cancel(this, null);

		public void CancelInvoke(string methodName) => Invokes.Cancel(this, methodName);

		public bool IsInvoking() => Invokes.IsInvoking(this, null);

		public bool IsInvoking(string methodName) => Invokes.IsInvoking(this, methodName);

		#endregion
	}
}
