// Stand-in for the Unity engine: MonoBehaviour (coroutines).
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awakeCalled;
		internal bool m_startCalled;
		// OnEnable called and OnDisable not yet
		internal bool m_enabledState;

		#region Coroutines

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			return Coroutines.Start(this, routine);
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

		public void StopAllCoroutines() => Coroutines.StopAll(this);

		#endregion
	}
}
