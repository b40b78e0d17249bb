// Stand-in for Unity's Animator and its controller types. There is no controller data here and
// every clip is empty: Play(state) enters that state at the given normalized time in the frame of
// the call, and each frame after that adds 1 (so it reaches 1 on the next frame). A trigger is
// stored, and the next frame it takes the animator into the state of the same name (the project's
// controllers name their trigger after the state it leads to). Bools, ints and floats are stored.
// The controller's default state (where an animator starts, and starts again when enabled or
// rebound) has no name here until the scripts ask about it: the first name IsName is asked about
// while the animator is there becomes the default state's name.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
	}

	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		public AnimatorOverrideController() { }
		public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;
		internal int m_Layer;
		internal float m_NormalizedTime;
		internal Animator m_UnnamedDefaultOf;

		public float normalizedTime { get { return m_NormalizedTime; } }
		/// <summary>Every clip is empty.</summary>
		public float length { get { return 0f; } }
		public float speed { get { return 1f; } }
		public float speedMultiplier { get { return 1f; } }

		/// <summary>True for the state's name, or its path ("Base Layer.Name" on the first layer).
		/// Asked first about a default state with no name yet, it gives the default state that name.</summary>
		public bool IsName(string name)
		{
			if (name == null) return false;
			if (m_Name == null && m_UnnamedDefaultOf != null)
			{
				m_Name = Animator.ShortName(name);
				m_UnnamedDefaultOf.NameDefaultState(m_Layer, m_Name);
				m_UnnamedDefaultOf = null;
			}
			if (string.IsNullOrEmpty(m_Name)) return false;
			if (name == m_Name) return true;
			int dot = name.LastIndexOf('.');
			return dot >= 0 && name.Substring(dot + 1) == m_Name && (m_Layer != 0 || name.Substring(0, dot) == "Base Layer");
		}
	}

	public class Animator : Behaviour
	{
		struct LayerState
		{
			public string name;
			public int enterFrame;
			public float startTime;
		}

		[SerializeField] RuntimeAnimatorController m_Controller;

		Dictionary<int, LayerState> m_layers;
		Dictionary<int, string> m_defaultNames;
		int m_defaultEnterFrame = -1;
		Dictionary<string, object> m_params;
		string m_trigger;
		int m_triggerFrame;

		Dictionary<int, LayerState> layers { get { return m_layers ?? (m_layers = new Dictionary<int, LayerState>()); } }
		Dictionary<int, string> defaultNames { get { return m_defaultNames ?? (m_defaultNames = new Dictionary<int, string>()); } }
		Dictionary<string, object> parameters { get { return m_params ?? (m_params = new Dictionary<string, object>()); } }

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set
			{
				m_Controller = value;
				defaultNames.Clear();
				EnterDefaultState();
			}
		}

		public bool isInitialized { get { return true; } }

		/// <summary>Back to the default state, parameters cleared.</summary>
		public void Rebind()
		{
			EnterDefaultState();
			parameters.Clear();
		}

		/// <summary>As in Unity, an animator that is enabled again starts over from its default state.
		/// </summary>
		void OnEnable()
		{
			Rebind();
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			if (layer < 0) layer = 0;
			ConsumeTrigger();
			string name = ShortName(stateName);
			if (float.IsNegativeInfinity(normalizedTime))
			{
				if (layers.TryGetValue(layer, out var current) && current.name == name) return;
				normalizedTime = 0f;
			}
			layers[layer] = new LayerState { name = name, enterFrame = Time.frameCount, startTime = normalizedTime };
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			ConsumeTrigger();
			if (layers.TryGetValue(layerIndex, out var state))
			{
				return new AnimatorStateInfo
				{
					m_Name = state.name,
					m_Layer = layerIndex,
					m_NormalizedTime = state.startTime + (Time.frameCount - state.enterFrame),
				};
			}
			if (m_defaultEnterFrame < 0) m_defaultEnterFrame = Time.frameCount;
			defaultNames.TryGetValue(layerIndex, out var defaultName);
			return new AnimatorStateInfo
			{
				m_Name = defaultName,
				m_Layer = layerIndex,
				m_NormalizedTime = Time.frameCount - m_defaultEnterFrame,
				m_UnnamedDefaultOf = defaultName == null ? this : null,
			};
		}

		public void SetTrigger(string name)
		{
			m_trigger = name;
			m_triggerFrame = Time.frameCount;
		}

		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }

		internal void NameDefaultState(int layer, string name)
		{
			if (!defaultNames.ContainsKey(layer)) defaultNames[layer] = name;
		}

		void EnterDefaultState()
		{
			layers.Clear();
			m_trigger = null;
			m_defaultEnterFrame = Time.frameCount;
		}

		/// <summary>A trigger set in an earlier frame enters the state of its name, from the frame after it was set.</summary>
		void ConsumeTrigger()
		{
			if (m_trigger == null || Time.frameCount <= m_triggerFrame) return;
			layers[0] = new LayerState { name = ShortName(m_trigger), enterFrame = m_triggerFrame + 1, startTime = 0f };
			m_trigger = null;
		}

		internal static string ShortName(string stateName)
		{
			if (stateName == null) return "";
			int dot = stateName.LastIndexOf('.');
			return dot >= 0 ? stateName.Substring(dot + 1) : stateName;
		}
	}

	public class AnimationEvent
	{
		public string stringParameter { get; set; } = "";
		public int intParameter { get; set; }
	}
}
