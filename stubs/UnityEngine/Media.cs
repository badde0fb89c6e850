// Stands in for the engine's AudioClip, AudioSource, Animation, AnimationClip, Camera and CanvasGroup (timed, nothing is drawn or heard).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        // Not engine API: clips come from the host, as the engine imports them from files.
        public static AudioClip CreateForHost(string name, float length)
        {
            return new AudioClip { name = name, length = length };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        AudioClip playing;
        float playStart;

        public bool isPlaying
        {
            get { return playing != null && Time.time < playStart + playing.length; }
        }

        public void Play()
        {
            playing = clip;
            playStart = Time.time;
        }
    }

    public sealed class AnimationClip : Object
    {
        public float length;
    }

    public sealed class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        AnimationClip playing;
        float playStart;

        public void AddClip(AnimationClip clip, string newName)
        {
            clips[newName] = clip;
        }

        // Plays the named clip; false when there is no clip of that name.
        public bool Play(string animation)
        {
            if (!clips.TryGetValue(animation, out AnimationClip c))
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            playing = c;
            playStart = Time.time;
            return true;
        }

        public bool isPlaying
        {
            get { return playing != null && Time.time < playStart + playing.length; }
        }

        public void Stop()
        {
            playing = null;
        }
    }

    // A scene's camera: nothing is rendered.
    public sealed class Camera : Behaviour
    {
    }

    public sealed class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
    }
}
