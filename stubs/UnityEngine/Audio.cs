// Stand-in for the Unity engine: audio as plain holders; a clip "plays" for its length in game time.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float m_fLength = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		AudioClip m_Playing;
		float m_fEnd;

		public bool isPlaying { get { return m_Playing != null && (loop || Time.time < m_fEnd); } }

		public void Play()
		{
			m_Playing = clip;
			m_fEnd = Time.time + (clip != null ? clip.m_fLength : 0f);
		}
		public void PlayOneShot(AudioClip clip) { }
	}
}
