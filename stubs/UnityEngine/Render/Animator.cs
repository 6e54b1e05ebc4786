// Stand-in for the Unity engine: Animator (parameters that are set are kept; no clips play and no animation events fire).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
		private Dictionary<int, string> m_ParameterNames = new Dictionary<int, string>();
		private int m_OwnerId;

		public Animator()
		{
			m_OwnerId = GetInstanceID();
		}

		// an Instantiate copy shares the parameters of its original until it sets one
		private void EnsureOwn()
		{
			if (m_OwnerId == GetInstanceID()) return;
			m_Parameters = new Dictionary<int, object>(m_Parameters);
			m_ParameterNames = new Dictionary<int, string>(m_ParameterNames);
			m_OwnerId = GetInstanceID();
		}

		// CRC-32 of the UTF-8 text, as Unity's hash of parameter and state names
		public static int StringToHash(string name)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(name ?? "");
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in bytes)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
				}
			}
			return unchecked((int)(crc ^ 0xFFFFFFFFu));
		}

		private void Set(string name, object value)
		{
			EnsureOwn();
			int id = StringToHash(name);
			m_Parameters[id] = value;
			m_ParameterNames[id] = name;
			if (value is Trigger)
				m_LastTrigger = name;
		}

		public void SetBool(string name, bool value) => Set(name, value);

		public void SetInteger(string name, int value) => Set(name, value);

		private sealed class Trigger { }
		private static readonly Trigger s_Trigger = new Trigger();

		public void SetTrigger(string name) => Set(name, s_Trigger);

		// `show`: the bool and integer parameters set (what the missing clips would show), the last trigger
		private string m_LastTrigger;

		internal override string DriverShow()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<int, object> p in m_Parameters)
				if (!(p.Value is Trigger))
					sb.Append(sb.Length == 0 ? "[" : " ").Append(m_ParameterNames[p.Key]).Append('=').Append(p.Value is bool b ? (b ? "on" : "off") : p.Value.ToString());
			if (m_LastTrigger != null)
				sb.Append(sb.Length == 0 ? "[" : " ").Append(m_LastTrigger);
			return sb.Length == 0 ? null : sb.Append(']').ToString();
		}
	}
}
