// Stand-in for Unity's AudioSource and AudioSettings: nothing is heard. A source plays from Play
// (or from the time PlayScheduled names) for its clip's length; a placeholder clip lasts 0 seconds,
// so isPlaying is true in the frame of Play and false on the next one, unless the source loops.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_audioClip;
		[SerializeField] float m_Volume = 1f;
		[SerializeField] bool m_Loop;

		bool m_playing;
		int m_playFrame;
		double m_endTime;

		public AudioClip clip { get { return m_audioClip; } set { m_audioClip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }

		public bool isPlaying
		{
			get
			{
				if (!m_playing) return false;
				if (m_Loop || Time.frameCount == m_playFrame || AudioSettings.dspTime < m_endTime) return true;
				m_playing = false;
				return false;
			}
		}

		public void Play() { Begin(AudioSettings.dspTime, m_audioClip); }
		public void PlayScheduled(double time) { Begin(System.Math.Max(time, AudioSettings.dspTime), m_audioClip); }
		public void PlayOneShot(AudioClip clip) { if (clip != null && !isPlaying) Begin(AudioSettings.dspTime, clip); }
		public void Stop() { m_playing = false; }

		/// <summary>As in Unity, a disabled or inactive source does not play.</summary>
		void Begin(double at, AudioClip played)
		{
			if (!isActiveAndEnabled) return;
			m_playing = true;
			m_playFrame = Time.frameCount;
			m_endTime = at + (played != null ? played.length : 0f);
		}
	}

	public sealed class AudioSettings
	{
		/// <summary>The audio clock: the unscaled time the frame pump has run.</summary>
		public static double dspTime { get { return Time.unscaledTime; } }
	}
}
