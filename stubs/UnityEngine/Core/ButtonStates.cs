// Stand-in for the Unity engine: press/hold/release bookkeeping of keys and buttons set by the driver between frames.
using System.Collections.Generic;

namespace UnityEngine
{
	internal sealed class ButtonStates<TKey>
	{
		readonly HashSet<TKey> m_held = new HashSet<TKey>();
		readonly HashSet<TKey> m_down = new HashSet<TKey>();
		readonly HashSet<TKey> m_up = new HashSet<TKey>();
		readonly List<TKey> m_pendingPress = new List<TKey>();
		readonly List<TKey> m_pendingRelease = new List<TKey>();
		readonly Dictionary<TKey, int> m_releaseIn = new Dictionary<TKey, int>();
		readonly Dictionary<TKey, int> m_clickPending = new Dictionary<TKey, int>();

		public ButtonStates() { }

		public ButtonStates(IEqualityComparer<TKey> comparer)
		{
			m_held = new HashSet<TKey>(comparer);
			m_down = new HashSet<TKey>(comparer);
			m_up = new HashSet<TKey>(comparer);
		}

		// pressed from the next frame on, until Release
		public void Press(TKey k) => m_pendingPress.Add(k);

		public void Release(TKey k) => m_pendingRelease.Add(k);

		// down during the next frame, held that many frames, then up
		public void Click(TKey k, int frames = 1)
		{
			m_pendingPress.Add(k);
			m_clickPending[k] = frames;
		}

		public bool Get(TKey k) => m_held.Contains(k);

		public bool GetDown(TKey k) => m_down.Contains(k);

		public bool GetUp(TKey k) => m_up.Contains(k);

		// called at the start of each frame
		public void BeginFrame()
		{
			m_down.Clear();
			m_up.Clear();
			foreach (TKey k in new List<TKey>(m_releaseIn.Keys))
				if (--m_releaseIn[k] <= 0)
				{
					m_releaseIn.Remove(k);
					if (m_held.Remove(k))
						m_up.Add(k);
				}
			foreach (TKey k in m_pendingPress)
				if (m_held.Add(k))
					m_down.Add(k);
			foreach (TKey k in m_pendingRelease)
				if (m_held.Remove(k))
					m_up.Add(k);
			foreach (KeyValuePair<TKey, int> click in m_clickPending)
				m_releaseIn[click.Key] = click.Value;
			m_pendingPress.Clear();
			m_pendingRelease.Clear();
			m_clickPending.Clear();
		}

		public void Clear()
		{
			m_held.Clear();
			m_down.Clear();
			m_up.Clear();
			m_pendingPress.Clear();
			m_pendingRelease.Clear();
			m_releaseIn.Clear();
			m_clickPending.Clear();
		}
	}
}
