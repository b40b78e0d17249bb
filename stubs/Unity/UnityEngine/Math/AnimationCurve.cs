// Stand-in for Unity's UnityEngine.AnimationCurve and Keyframe: a curve of keys, evaluated with
// Hermite interpolation between keys and held flat before the first and after the last key.
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace UnityEngine
{
	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public struct Keyframe
	{
		[JsonProperty("time")] private float m_Time;
		[JsonProperty("value")] private float m_Value;
		[JsonProperty("inTangent")] private float m_InTangent;
		[JsonProperty("outTangent")] private float m_OutTangent;

		public Keyframe(float time, float value)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = 0f;
			m_OutTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = inTangent;
			m_OutTangent = outTangent;
		}

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
		public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
	}

	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public class AnimationCurve
	{
		// Kept sorted by time.
		[SerializeField]
		[JsonProperty("keys")]
		private Keyframe[] m_Keys = new Keyframe[0];

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get { return m_Keys == null ? new Keyframe[0] : (Keyframe[])m_Keys.Clone(); }
			set { m_Keys = Sorted(value); }
		}

		public int length { get { return m_Keys == null ? 0 : m_Keys.Length; } }

		private static Keyframe[] Sorted(Keyframe[] keys)
		{
			Keyframe[] k = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
			Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
			return k;
		}

		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			m_Keys = Sorted(m_Keys);
		}

		// The curve's value at time: 0 with no keys, the end key's value outside the keys' range.
		public float Evaluate(float time)
		{
			Keyframe[] k = m_Keys;
			if (k == null || k.Length == 0)
			{
				return 0f;
			}
			if (k.Length == 1 || time <= k[0].time)
			{
				return k[0].value;
			}
			int last = k.Length - 1;
			if (time >= k[last].time)
			{
				return k[last].value;
			}
			int i = 0;
			while (i < last - 1 && time >= k[i + 1].time)
			{
				i++;
			}
			Keyframe k0 = k[i];
			Keyframe k1 = k[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
			{
				return k1.value;
			}
			// An infinite tangent makes a step: hold the left key's value.
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				return k0.value;
			}
			float t = (time - k0.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			float m0 = k0.outTangent * dt;
			float m1 = k1.inTangent * dt;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * k0.value + h10 * m0 + h01 * k1.value + h11 * m1;
		}
	}
}
