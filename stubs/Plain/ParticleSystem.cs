// Stand-in for UnityEngine.ParticleSystem (Unity engine): play state and settings are kept, no particles are simulated.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool playing;
		public bool enableEmission = true;
		public Color startColor = Color.white;
		public float duration = 5f, startLifetime = 5f;

		public bool isPlaying { get { return playing; } }
		// nothing is simulated, so no particle is ever alive
		public int particleCount { get { return 0; } }

		public void Play() { playing = true; }
		public void Stop(bool withChildren) { playing = false; }
	}
}
