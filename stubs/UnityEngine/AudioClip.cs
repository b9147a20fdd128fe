// Stands in for the engine's UnityEngine.AudioClip (no sound is played).
namespace UnityEngine
{
	/// <summary>A named sound asset with its sample layout.</summary>
	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }

		public float length
		{
			get { return frequency > 0 ? (float)samples / frequency : 0f; }
		}

		public static AudioClip Create(string p_name, int p_lengthSamples, int p_channels, int p_frequency, bool p_stream)
		{
			return new AudioClip { name = p_name, samples = p_lengthSamples, channels = p_channels, frequency = p_frequency };
		}
	}
}
