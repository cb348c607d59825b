// Stand-in for the Unity engine's runtime services: coroutines and yield instructions, Time, Input,
// Debug, Application, Resources, the attributes and ISerializationCallbackReceiver.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _Owner;
        internal readonly Stack<IEnumerator> _Stack = new Stack<IEnumerator>();
        internal object _Waiting;
        internal string _MethodName;
        internal bool _Stopped, _Done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { _Owner = owner; _Stack.Push(routine); }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _Seconds;
        internal float _Until;
        public WaitForSeconds(float seconds) { _Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static int frameCount { get; private set; }
        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            timeSinceLevelLoad += dt;
            frameCount++;
        }
    }

    public enum KeyCode
    {
        None = 0, Space = 32, Escape = 27,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> _Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _Up = new HashSet<KeyCode>();
        internal static void Press(KeyCode k) { if (_Held.Add(k)) _Down.Add(k); }
        internal static void Release(KeyCode k) { if (_Held.Remove(k)) _Up.Add(k); }
        internal static void EndFrame() { _Down.Clear(); _Up.Clear(); }
        internal static void Reset() { _Held.Clear(); EndFrame(); }
        public static bool GetKey(KeyCode k) => _Held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => _Down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => _Up.Contains(k);
        public static bool GetMouseButton(int b) => _Held.Contains(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonDown(int b) => _Down.Contains(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonUp(int b) => _Up.Contains(KeyCode.Mouse0 + b);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        /// <summary>
        /// Draws nothing; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() => new System.Diagnostics.StackTrace(1, true).ToString();
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = Hugarian
    }

    public static class Application
    {
        internal static bool _QuitRequested;

        public static string persistentDataPath
        {
            get
            {
                // The folder comes from the GAME_DATA_DIR variable or else a folder under the
                // user's home, and is created on each read; Unity derives the path from the
                // platform and the company and product names.
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".taco-truck");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                if (culture.Name.StartsWith("zh"))
                    return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                foreach (SystemLanguage lang in Enum.GetValues(typeof(SystemLanguage)))
                    if (lang.ToString() == culture.EnglishName.Split(' ')[0]) return lang;
                return culture == CultureInfo.InvariantCulture ? SystemLanguage.English : SystemLanguage.Unknown;
            }
        }

        /// <summary>
        /// Only sets a flag; Unity closes the player.
        /// </summary>
        public static void Quit() { _QuitRequested = true; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> _Assets = new Dictionary<string, Object>();
        internal static void AddAsset(string path, Object asset) => _Assets[path] = asset;
        internal static void Clear() => _Assets.Clear();

        public static Object Load(string path) => Load<Object>(path);
        public static T Load<T>(string path) where T : Object => (T)Find(path, typeof(T));

        static Object Find(string path, Type type)
        {
            if (_Assets.TryGetValue(path, out Object asset))
            {
                if (type.IsInstanceOfType(asset)) return asset;
                if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                return null;
            }
            // Anything not added in memory is looked up only as a text asset, read from any file
            // in the Resources folder beside the program whose name matches once its extension is
            // dropped; Unity loads every asset type from the Resources folders built into the
            // player.
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(folder)) return null;
            foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
                if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(path))
                    return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            return null;
        }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
}
