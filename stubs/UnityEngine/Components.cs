// Stand-in for Unity (UnityEngine): rendering, lighting, audio, physics, particles, animation, immediate
// GUI and gizmos only hold the values they are given; Android and Handheld calls do nothing but log.
// See README.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Depth = 3,
    }

    /// <summary>Camera.main is the first enabled camera active in the scene whose object is tagged
    /// "MainCamera" (as a scene sets it). The screen projection is a
    /// plain pinhole (or orthographic) projection of the camera's local space.</summary>
    public sealed class Camera : Behaviour
    {
        public float depth;
        public CameraClearFlags clearFlags;
        public bool orthographic;
        public float orthographicSize = 5;
        public float fieldOfView = 60;
        public bool useOcclusionCulling = true;
        public int cullingMask = -1;

        public static Camera main
        {
            get
            {
                foreach (Transform root in UnityHost.rootTransforms)
                {
                    foreach (Camera c in root.GetComponentsInChildren<Camera>())
                    {
                        if (c.enabled && c.gameObject.tag == "MainCamera")
                        {
                            return c;
                        }
                    }
                }
                return null;
            }
        }

        float PixelsPerUnit(float z)
        {
            return orthographic ? Screen.height / (2 * orthographicSize) : Screen.height / (2 * z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = transform.InverseTransformPoint(position);
            float k = PixelsPerUnit(v.z);
            return new Vector3(v.x * k + Screen.width / 2f, v.y * k + Screen.height / 2f, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float k = PixelsPerUnit(position.z);
            return transform.TransformPoint(new Vector3((position.x - Screen.width / 2f) / k, (position.y - Screen.height / 2f) / k, position.z));
        }
    }

    public enum LightShadows
    {
        None = 0,
        Hard = 1,
    }

    public sealed class Light : Behaviour
    {
        public LightShadows shadows;
    }

    public enum FogMode
    {
        Linear = 1,
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor;
        public static float fogDensity;
        public static FogMode fogMode;
    }

    public enum LightmapsMode
    {
        Single = 0,
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapFar;
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps = new LightmapData[0];
        public static LightmapsMode lightmapsMode;
    }

    public static class LayerMask
    {
        /// <summary>The built-in layers by name; other names are -1, as for an undefined layer.</summary>
        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(new[] { "Default", "TransparentFX", "Ignore Raycast", string.Empty, "Water", "UI" }, layerName);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        public int sortingOrder;
        public int lightmapIndex = -1;
        public Vector4 lightmapScaleOffset;
        /// <summary>
        /// isVisible is a writable field that stays false unless set, while Unity's is read-only
        /// and true only while some camera renders the object.
        /// </summary>
        public bool isVisible;
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class SkinnedMeshRenderer : Renderer
    {
    }

    public sealed class TrailRenderer : Renderer
    {
    }

    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;
    }

    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
    }

    public enum PlayMode
    {
        StopAll = 4,
    }

    public enum AnimationCullingType
    {
        AlwaysAnimate = 0,
    }

    public class AnimationClip : Object
    {
    }

    /// <summary>Plays nothing: Play marks it playing until Rewind or Stop is called.</summary>
    public sealed class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool isPlaying { get; private set; }

        public bool Play()
        {
            isPlaying = clip != null;
            return isPlaying;
        }

        /// <summary>
        /// The mode is ignored, while Unity's PlayMode.StopAll stops the object's other animations
        /// before playing.
        /// </summary>
        public bool Play(PlayMode mode)
        {
            return Play();
        }

        /// <summary>
        /// Rewind does nothing here, while Unity's moves every animation back to its start;
        /// isPlaying is left as it was.
        /// </summary>
        public void Rewind()
        {
        }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    public struct AnimatorTransitionInfo
    {
        public float normalizedTime;
    }

    public sealed class Animator : Behaviour
    {
        public float speed = 1;

        /// <summary>
        /// The layer index is ignored and normalizedTime is always 0, while Unity reports the real
        /// progress of the layer's current state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
        {
            return new AnimatorTransitionInfo();
        }
    }

    public enum ParticleSystemScalingMode
    {
        Hierarchy = 0,
        Local = 1,
    }

    /// <summary>Emits nothing: it holds its settings and whether it was told to play.</summary>
    public sealed class ParticleSystem : Component
    {
        public float duration = 5;
        public float startLifetime = 5;
        public ParticleSystemScalingMode scalingMode;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Clear()
        {
        }
    }

    public enum AudioRolloffMode
    {
        Linear = 1,
    }

    /// <summary>Sounds nothing: it holds its settings and whether it was told to play.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public float spatialBlend;
        public float minDistance = 1;
        public float maxDistance = 500;
        public AudioRolloffMode rolloffMode;
        /// <summary>
        /// isPlaying stays true until Pause or Stop, since no clip runs out here, while Unity
        /// clears it when a non-looping clip ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        /// <summary>Plays the clip over whatever plays: the source is playing.</summary>
        public void PlayOneShot(AudioClip clip)
        {
            isPlaying |= clip != null;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public sealed class Rigidbody : Component
    {
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public sealed class BoxCollider : Collider
    {
    }

    public sealed class MeshCollider : Collider
    {
    }

    /// <summary>Immediate-mode GUI: nothing is drawn; a toggle keeps the value it is given.</summary>
    public static class GUI
    {
        public static bool Toggle(Rect position, bool value, string text)
        {
            return value;
        }
    }

    /// <summary>Editor gizmos: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public enum FullScreenMovieControlMode
    {
        CancelOnInput = 2,
        Hidden = 3,
    }

    public static class Handheld
    {
        /// <summary>Plays nothing; the request is logged.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            Debug.Log("Handheld.PlayFullScreenMovie: " + path);
            return true;
        }
    }

    /// <summary>A Java object of the Android platform: there is none here, so calls log and return defaults
    /// (an object asked for is one more such stand-in, named after the call).</summary>
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaObject " + className + "." + methodName + " (no Android platform)");
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + methodName) : default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            Call<object>(methodName, args);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Call<object>(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Call<T>(methodName, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Call<T>(fieldName);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread()
        {
            return 0;
        }

        public static int DetachCurrentThread()
        {
            return 0;
        }
    }
}
