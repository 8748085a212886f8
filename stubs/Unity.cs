// Stand-in for UnityEngine, UnityEngine.UI and UnityEngine.Video: plain data holders for the
// members the mod's video playing touches. No renderer: VideoPlayer.Play() only records that it plays.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
    }

    public class Object { }

    public class GameObject : Object
    {
        public string name;
        public Transform transform;
        public readonly List<Component> components = new List<Component>();

        /// <summary>
        /// Adding a RectTransform later gives a second component here and leaves transform on the
        /// plain Transform, whereas in Unity the RectTransform replaces the Transform and transform
        /// returns it.
        /// </summary>
        public GameObject(string name) { this.name = name; transform = AddComponent<Transform>(); }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.Find(c => c is T) as T;
    }

    public class Component : Object
    {
        public GameObject gameObject;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Transform : Component
    {
        public Transform parent;
        public readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// worldPositionStays is ignored, the old parent keeps this child in its list, and a null
        /// parent throws here, whereas Unity unparents on null.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            this.parent = parent;
            parent.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 pivot;
        public Vector3 localPosition;
        public Vector2 sizeDelta;
    }

    public class Texture : Object { }

    public class RenderTexture : Texture
    {
        public int width, height, depth;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour { }

    public class RawImage : Behaviour
    {
        public Texture texture;
    }
}

namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
    public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }

    public class VideoPlayer : Behaviour
    {
        public bool isLooping;
        public string url;
        public VideoRenderMode renderMode;
        public RenderTexture targetTexture;
        public VideoAudioOutputMode audioOutputMode;
        public float directAudioVolume = 1;
        public AudioSource targetAudioSource;
        public bool isPlaying;

        /// <summary>
        /// The track index is ignored, so one volume or audio source stands for every track,
        /// whereas Unity keeps a separate one for each track.
        /// </summary>
        public void SetDirectAudioVolume(ushort trackIndex, float volume) { directAudioVolume = volume; }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { targetAudioSource = source; }
        public void Play() { isPlaying = true; }
    }
}
