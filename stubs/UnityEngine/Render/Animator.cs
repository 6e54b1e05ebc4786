// Stand-in for the Unity engine: Animator and RuntimeAnimatorController (parameters are kept and read back;
// no clips play, so triggers stay set until reset and no animation events fire).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		internal RuntimeAnimatorController() { }
	}

	public struct AnimatorStateInfo
	{
		internal int m_FullPath;
		internal int m_Name;
		internal float m_NormalizedTime;
		internal float m_Speed;

		public int fullPathHash => m_FullPath;
		public int shortNameHash => m_Name;
		public int nameHash => m_FullPath;
		public float normalizedTime => m_NormalizedTime;
		public float length => 0f;
		public float speed => m_Speed;
		public float speedMultiplier => 1f;
		public bool loop => false;

		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return hash == m_FullPath || hash == m_Name;
		}
	}

	public class Animator : Behaviour
	{
		private Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
		private Dictionary<int, string> m_ParameterNames = new Dictionary<int, string>();
		private int m_StateHash;
		private int m_StateName;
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

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public bool keepAnimatorControllerStateOnDisable { get; set; }
		public bool isInitialized => gameObject != null && gameObject.activeInHierarchy;
		public int layerCount => 1;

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
		}

		private void Set(int id, object value)
		{
			EnsureOwn();
			m_Parameters[id] = value;
		}

		private T Get<T>(int id, T fallback) => m_Parameters.TryGetValue(id, out object v) && v is T t ? t : fallback;

		public void SetBool(string name, bool value) => Set(name, value);
		public void SetBool(int id, bool value) => Set(id, value);
		public bool GetBool(string name) => Get(StringToHash(name), false);
		public bool GetBool(int id) => Get(id, false);

		public void SetFloat(string name, float value) => Set(name, value);
		public void SetFloat(int id, float value) => Set(id, value);
		public void SetFloat(string name, float value, float dampTime, float deltaTime) => Set(name, value);
		public float GetFloat(string name) => Get(StringToHash(name), 0f);
		public float GetFloat(int id) => Get(id, 0f);

		public void SetInteger(string name, int value) => Set(name, value);
		public void SetInteger(int id, int value) => Set(id, value);
		public int GetInteger(string name) => Get(StringToHash(name), 0);
		public int GetInteger(int id) => Get(id, 0);

		private sealed class Trigger { }
		private static readonly Trigger s_Trigger = new Trigger();

		public void SetTrigger(string name) => Set(name, s_Trigger);
		public void SetTrigger(int id) => Set(id, s_Trigger);

		public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
		public void ResetTrigger(int id)
		{
			if (m_Parameters.TryGetValue(id, out object v) && v is Trigger)
			{
				EnsureOwn();
				m_Parameters.Remove(id);
			}
		}

		public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
		public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
		public void Play(string stateName, int layer, float normalizedTime)
		{
			m_StateHash = StringToHash(stateName);
			m_StateName = m_StateHash;
		}
		public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);
		public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, float.NegativeInfinity);
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			m_StateHash = stateNameHash;
			m_StateName = stateNameHash;
		}

		public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName);
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Play(stateName, layer);
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) => Play(stateName);

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { m_FullPath = m_StateHash, m_Name = m_StateName, m_NormalizedTime = 1f, m_Speed = speed };
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();

		public bool IsInTransition(int layerIndex) => false;

		public float GetLayerWeight(int layerIndex) => layerIndex == 0 ? 1f : 0f;
		public void SetLayerWeight(int layerIndex, float weight) { }

		public void Rebind() { }
		public void Update(float deltaTime) { }
	}
}
