// Stand-in for the Unity engine: time, input, settings, files, logging and the attributes the client uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Frame timing, advanced by PlayerLoop.Step.</summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }

        internal static float time;
        internal static int frameCount;
    }

    /// <summary>
    /// Input as the host sets it: buttons and keys pressed this frame (cleared after each Step),
    /// keys held, axes and the pointer position.
    /// </summary>
    public static class Input
    {
        public static readonly HashSet<string> ButtonsDown = new HashSet<string>();
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> KeysHeld = new HashSet<KeyCode>();
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        public static string[] JoystickNames = new string[0];

        public static Vector3 mousePosition { get; set; }

        public static bool GetButtonDown(string buttonName) => ButtonsDown.Contains(buttonName);

        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);

        public static bool GetKey(KeyCode key) => KeysHeld.Contains(key) || KeysDown.Contains(key);

        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out float value) ? value : 0;

        public static string[] GetJoystickNames() => JoystickNames;
    }

    public enum KeyCode
    {
        Tab,
        Escape,
        LeftShift,
        RightShift
    }

    /// <summary>The screen size in pixels, as the host sets it.</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1920;

        public static int height { get; set; } = 1080;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    /// <summary>Settings kept in a file in the persistent data folder.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, string> Values => values ??= File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out string value) ? value : defaultValue;

        public static int GetInt(string key, int defaultValue) => int.TryParse(GetString(key, null), out int value) ? value : defaultValue;

        public static int GetInt(string key) => GetInt(key, 0);

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        public static void SetInt(string key, int value) => SetString(key, value.ToString());
    }

    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        Android,
        LinuxPlayer,
        LinuxEditor
    }

    /// <summary>The running application: its data folder, platform and version, and quitting.</summary>
    public static class Application
    {
        private static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "garvoVo");

        /// <summary>A folder on this machine that keeps the client's files; the host may move it.</summary>
        public static string persistentDataPath
        {
            get { return Directory.CreateDirectory(dataPath).FullName; }
            set { dataPath = value; }
        }

        public static string version { get; set; } = "1.0";

        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer
            : RuntimePlatform.LinuxPlayer;

        /// <summary>Sends OnApplicationQuit to every script and asks the host to stop.</summary>
        public static void Quit()
        {
            PlayerLoop.Broadcast("OnApplicationQuit");
            PlayerLoop.QuitRequested = true;
        }

        /// <summary>No browser here: the address is written to the console.</summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    /// <summary>
    /// Assets loaded by name from a folder shipped with the client: a "Resources" folder beside the
    /// program unless the host sets another.
    /// </summary>
    public static class Resources
    {
        public static string Folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>The file whose path without extension is the given one, as a TextAsset or Texture2D; else null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault()
                : null;
            if (file == null)
            {
                return null;
            }
            Object asset = null;
            if (typeof(T) == typeof(TextAsset))
            {
                asset = new TextAsset(File.ReadAllText(file));
            }
            else if (typeof(T) == typeof(Texture2D))
            {
                var texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
                asset = texture.LoadImage(File.ReadAllBytes(file)) ? texture : null;
            }
            if (asset)
            {
                asset.name = Path.GetFileName(path);
            }
            return asset as T;
        }

        /// <summary>An engine asset: only fonts are asked for, and they are names here.</summary>
        public static T GetBuiltinResource<T>(string path) where T : Object, new() => new T { name = path };

        public static void UnloadUnusedAssets()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    /// <summary>AddComponent also adds the named component when the object lacks it.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}
