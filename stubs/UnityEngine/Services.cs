// Stand-in for Unity's engine services: application, log, resources, sound, animation, colours and video.
// Nothing is played or drawn: a sound that starts is shown as a line of text, the rest only keeps its state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { LinuxPlayer, OSXPlayer, IPhonePlayer }

    public static class Application
    {
        public static int targetFrameRate;
        public static string persistentDataPath;   // set by the host to an existing folder
        /// <summary>
        /// Always LinuxPlayer in this stub, where Unity reports the platform the player actually
        /// runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        /// <summary>
        /// Only prints the address, where Unity opens it in the browser or the app that handles it.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("open " + url); }
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard error, where Unity's goes to the editor console and the player log.
        /// </summary>
        public static void Log(object message) { Console.Error.WriteLine(message); }
    }

    // Reads the files under Resources beside the program; a blank file is a valid placeholder
    public static class Resources
    {
        static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            string folder = Path.GetDirectoryName(Path.Combine(root, path));
            if (!Directory.Exists(folder))
                return null;
            string file = Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault();
            return file == null ? null : LoadFile(file);
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Path.Combine(root, path);
            return Directory.Exists(folder) ? Directory.GetFiles(folder).Select(LoadFile).OfType<T>().ToArray() : new T[0];
        }

        static Object LoadFile(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file))
            {
                case ".wav": return new AudioClip { name = name };
                case ".ttf": return new Font { name = name };
                default: return new TextAsset { name = name, text = File.ReadAllText(file) };
            }
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Font : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop, isPlaying;
        bool paused;

        public void Play()
        {
            isPlaying = true;
            paused = false;
            Console.WriteLine("(sound: " + clip.name + ")");
        }

        public void PlayOneShot(AudioClip shot) { Console.WriteLine("(sound: " + shot.name + ")"); }

        public void Pause()
        {
            paused = paused || isPlaying;
            isPlaying = false;
        }

        public void UnPause()
        {
            isPlaying = isPlaying || paused;
            paused = false;
        }

        public void Stop() { isPlaying = paused = false; }
    }

    public class Animator : Component
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.ContainsKey(name) && bools[name]; }
        public void SetTrigger(string name) { }   // a trigger only starts an animation, which nothing draws here
    }

    public static class Canvas
    {
        /// <summary>
        /// Empty here, where Unity's recomputes the layout of every canvas at once.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public struct Color
    {
        public float r, g, b, a;
        public static Color black { get { return new Color(0, 0, 0, 1); } }

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public enum TextAnchor { UpperLeft, MiddleCenter }

    public class SerializeField : Attribute { }

    public class HideInInspector : Attribute { }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Component
    {
        public bool isPlaying;
        /// <summary>
        /// Only sets the flag, where Unity's starts preparing and playing the video.
        /// </summary>
        public void Play() { isPlaying = true; }
    }
}
