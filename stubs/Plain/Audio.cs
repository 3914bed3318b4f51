// Stand-in for UnityEngine.AudioSource, AudioListener and UnityEngine.Audio.AudioMixer(Group) (Unity engine): levels and play state are kept, nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		bool playing;
		public float volume = 1f, pitch = 1f, maxDistance = 500f;

		// a disabled source does not play, as in Unity
		public bool isPlaying { get { return playing && isActiveAndEnabled; } }
		public void Play() { playing = true; }
		public void Play(ulong delay) { playing = true; }
		void OnDisable() { playing = false; }
	}

	public class AudioListener : Behaviour { }
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		Dictionary<string, float> values = new Dictionary<string, float>();
		public bool SetFloat(string name, float value) { values[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer { get; private set; }
		// stand-in only: Unity makes groups in the editor; the host makes them here
		public AudioMixerGroup(AudioMixer mixer, string name) { audioMixer = mixer; this.name = name; }
	}
}
