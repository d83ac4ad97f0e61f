// Stand-in for the Unity engine (UnityEngine): time, screen, application paths, logging, attributes and assets.
// Assets hold state only: no rendering, no sound.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;

        public static float deltaTime => Scene.frameTime * timeScale;
    }

    public enum ScreenOrientation
    {
        AutoRotation = 5
    }

    public static class Screen
    {
        /// <summary>
        /// The size is a fixed 1920 by 1080 that only the host changes by assigning these fields,
        /// unlike Unity, where they are read-only and report the real window or display.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
        public static ScreenOrientation orientation;
        public static bool autorotateToPortrait;
        public static bool autorotateToPortraitUpsideDown;
        public static bool autorotateToLandscapeLeft;
        public static bool autorotateToLandscapeRight;
    }

    public static class Application
    {
        public static string dataPath = "";
        public static string streamingAssetsPath = "";
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine("LOG: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("ERROR: " + message);
        }

        public static void LogException(Exception exception)
        {
            LogError(exception);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public readonly string menuItem;

        public ContextMenu(string itemName)
        {
            menuItem = itemName;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Reads a PNG's or a JPEG's size; false for other bytes.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            // Only the header is read for the size and no pixels are kept, unlike Unity, which
            // decodes the image into the texture's contents.
            if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = BigEndian(data, 16, 4);
                height = BigEndian(data, 20, 4);
                return true;
            }
            for (int i = 2; data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length; i += 2 + BigEndian(data, i + 2, 2))
            {
                byte marker = data[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = BigEndian(data, i + 5, 2);
                    width = BigEndian(data, i + 7, 2);
                    return true;
                }
            }
            return false;
        }

        private static int BigEndian(byte[] data, int start, int count)
        {
            int value = 0;
            for (int i = start; i < start + count; i++)
            {
                value = (value << 8) | data[i];
            }
            return value;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;

        /// <summary>
        /// This turns false only through Pause or Stop, never when the clip's length has passed,
        /// unlike Unity, where a clip that does not loop stops playing when it ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void PlayOneShot(AudioClip audioClip)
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
    }

    public class ParticleSystem : Component
    {
        private float speed = 1;

        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float simulationSpeed
            {
                get => system.speed;
                set => system.speed = value;
            }
        }
    }

    public class GUIStyle
    {
        public int fontSize;
        public float fixedHeight;
        public float fixedWidth;
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
        public GUIStyle button = new GUIStyle();
        public GUIStyle textArea = new GUIStyle();
        public GUIStyle textField = new GUIStyle();
        public GUIStyle toggle = new GUIStyle();
        public GUIStyle horizontalSlider = new GUIStyle();
        public GUIStyle horizontalSliderThumb = new GUIStyle();
        public GUIStyle verticalScrollbar = new GUIStyle();
        public GUIStyle verticalScrollbarThumb = new GUIStyle();
        public GUIStyle horizontalScrollbar = new GUIStyle();
        public GUIStyle horizontalScrollbarThumb = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
    }

    public static class GUILayout
    {
        /// <summary>
        /// The label of the button the user presses in this inspector pass (set by the host).
        /// </summary>
        public static string pressed;

        public static bool Button(string text)
        {
            return text == pressed;
        }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class FormerlySerializedAs : Attribute
    {
        /// <summary>
        /// The old name is discarded here, so data saved under it is not moved into the field,
        /// unlike Unity, where this attribute lets such data load into the renamed field.
        /// </summary>
        public FormerlySerializedAs(string oldName)
        {
        }
    }
}
