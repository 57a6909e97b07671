// Stand-in for the Unity engine's media components: Sprite (a named blank), AudioClip (a name and
// a length), AudioSource (writes a line naming each clip it starts) and Animator (keeps the
// parameters set, so they can be read back, and writes a line naming each trigger it is given; it
// plays no animation, so a trigger stays set and giving it again writes nothing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play() => PlayOneShot(clip);
        public void PlayOneShot(AudioClip clip) => Console.WriteLine("[sound] " + clip?.name);
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetTrigger(string name)
        {
            if (!GetBool(name))
            {
                parameters[name] = true;
                Console.WriteLine("[animation] " + this.name + " " + name);
            }
        }

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object value) && (bool)value;
    }
}
