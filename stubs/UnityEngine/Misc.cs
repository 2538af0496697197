// Stands in for the Unity engine: immediate-mode GUI calls and Android bridge objects (no UI, no device).
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static int depth { get; set; }
        public static bool enabled { get; set; } = true;
        /// <summary>
        /// Never reports a click here, unlike Unity, where it returns true when the button is
        /// clicked; GUILayout.Button below does the same.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
        public static bool Button(Rect position, Texture image) { return false; }
        public static void Label(Rect position, string text) { }
        public static void Box(Rect position, string text) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) { return value; }
        /// <summary>
        /// The entered text never changes here, unlike Unity, which returns the text as edited; the
        /// sliders and Toggle likewise hand back the value they were given.
        /// </summary>
        public static string TextField(Rect position, string text) { return text; }
        public static bool Toggle(Rect position, bool value, string text) { return value; }
    }
    public static class GUILayout
    {
        public static void Space(float pixels) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static string TextField(string text, params GUILayoutOption[] options) { return text; }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
    }
    public sealed class GUILayoutOption { }

    /// <summary>No Java VM: calls return default values, and a Java object asked for is an empty one (whose calls do the same).</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        static T Empty<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("") : default(T); }
        public void Call(string methodName, params object[] args) { }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Empty<ReturnType>(); }
        public void CallStatic(string methodName, params object[] args) { }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Empty<ReturnType>(); }
        public FieldType Get<FieldType>(string fieldName) { return Empty<FieldType>(); }
        public FieldType GetStatic<FieldType>(string fieldName) { return Empty<FieldType>(); }
        public void Set<FieldType>(string fieldName, FieldType val) { }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Not used by the game (it talks HTTP through WWW); here so its using resolves.</summary>
    public static class UnityWebRequestStub { }
}
namespace UnityEngine.Advertisements
{
    /// <summary>Not used by the game; here so its using resolves.</summary>
    public static class AdvertisementStub { }
}
namespace UnityEngine.SocialPlatforms
{
    /// <summary>Not used by the game; here so its using resolves.</summary>
    public static class SocialStub { }
}
