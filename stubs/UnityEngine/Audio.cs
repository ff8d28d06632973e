// Stand-in for the Unity engine: audio sources and clips (silent) and the mixer's exposed parameters.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            return clip;
        }
    }

    // Silent: a one-shot leaves no trace.
    public class AudioSource : Behaviour
    {
        private AudioClip _clip;

        public AudioClip clip { get { return _clip; } set { _clip = value; } }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _parameters;

        // Host API: the exposed parameters and their start values.
        public AudioMixer(IDictionary<string, float> exposedParameters)
        {
            _parameters = new Dictionary<string, float>(exposedParameters);
        }

        public bool SetFloat(string name, float value)
        {
            if (!_parameters.ContainsKey(name))
            {
                return false;
            }
            _parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return _parameters.TryGetValue(name, out value);
        }
    }
}
