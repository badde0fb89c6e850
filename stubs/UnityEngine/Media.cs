// Stands in for the engine's AudioClip, AudioSource, Animation, AnimationClip, Camera, Canvas and CanvasGroup (timed, nothing is drawn or heard).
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
        public float volume = 1f;
        public bool loop;
        AudioClip playing;
        float playStart;

        public bool isPlaying
        {
            get { return playing != null && (loop || Time.time < playStart + playing.length); }
        }

        public void Play()
        {
            playing = clip;
            playStart = Time.time;
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
            playing = oneShot;
            playStart = Time.time;
        }

        public void Stop()
        {
            playing = null;
        }
    }

    public sealed class AnimationClip : Object
    {
        public float length;
    }

    public sealed class Animation : Behaviour
    {
        public AnimationClip clip;
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        AnimationClip playing;
        float playStart;

        public void AddClip(AnimationClip clip, string newName)
        {
            clips[newName] = clip;
        }

        public AnimationClip GetClip(string name)
        {
            return clips.TryGetValue(name, out AnimationClip c) ? c : null;
        }

        // Plays the named clip; false when there is no clip of that name.
        public bool Play(string animation)
        {
            AnimationClip c = GetClip(animation);
            if (c == null)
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

        public bool IsPlaying(string name)
        {
            return isPlaying && playing == GetClip(name);
        }

        public void Stop()
        {
            playing = null;
        }
    }

    public sealed class Camera : Behaviour
    {
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

        public static Camera main
        {
            get
            {
                foreach (Object o in EngineHost.FindAll(typeof(Camera), false))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }
    }

    public sealed class Canvas : Behaviour
    {
        public int sortingOrder;
    }

    public sealed class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
