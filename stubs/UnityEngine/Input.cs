// Stands in for the Unity engine: Input (keys, mouse and touches a host or test sets; EngineHost.Tap), Physics queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Emulates Unity input from state a host or test feeds in. Keys from PressKey and ReleaseKey
    /// take effect at the next BeginFrame. A tap path names an object that gets a one-frame Mouse0
    /// press and a touch. 3D physics queries find nothing, and 2D queries return only the tapped
    /// object.
    /// </summary>
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Menu = 319
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> nextDown = new HashSet<KeyCode>(), nextUp = new HashSet<KeyCode>();
        static Touch[] touchList = new Touch[0];
        static GameObject pressed;

        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported { get { return true; } }
        public static Vector3 acceleration { get; set; }
        public static bool anyKey { get { return held.Count > 0; } }
        public static bool anyKeyDown { get { return down.Count > 0; } }
        public static string inputString { get; set; } = "";
        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
        public static int touchCount { get { return touchList.Length; } }
        public static Touch GetTouch(int index) { return touchList[index]; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        /// <summary>
        /// Parses enum member names case-insensitively and gives false for an unknown name, whereas
        /// Unity expects its own key names such as "left shift" and throws for an unknown one.
        /// </summary>
        public static bool GetKey(string name) { KeyCode k; return Enum.TryParse(name, true, out k) && GetKey(k); }
        public static bool GetKeyDown(string name) { KeyCode k; return Enum.TryParse(name, true, out k) && GetKeyDown(k); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        /// <summary>
        /// Always 0 and never throws, unlike Unity, which reads the configured axis and throws for
        /// an undefined axis name; GetButton and its variants below likewise always report false.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }

        /// <summary>Host/test input: the key goes down at the next frame (and stays held until ReleaseKey).</summary>
        public static void PressKey(KeyCode key) { nextDown.Add(key); }
        public static void ReleaseKey(KeyCode key) { nextUp.Add(key); }

        /// <summary>The object a tap (EngineHost.Tap) is on this frame, or null.</summary>
        public static GameObject tappedObject { get { return pressed; } }

        internal static void BeginFrame(string tapPath)
        {
            down.Clear(); up.Clear();
            foreach (var k in nextDown) { if (held.Add(k)) down.Add(k); }
            foreach (var k in nextUp) { if (held.Remove(k)) up.Add(k); }
            nextDown.Clear(); nextUp.Clear();

            if (pressed != null)
            {
                // the tap of the last frame lifts
                if (held.Remove(KeyCode.Mouse0)) up.Add(KeyCode.Mouse0);
                touchList = new[] { new Touch { position = mousePosition, phase = TouchPhase.Ended, tapCount = 1 } };
                if (tapPath == null) { EngineHost.tapped = pressed; pressed = null; return; }
            }
            else touchList = new Touch[0];
            EngineHost.tapped = null;
            if (tapPath == null) { pressed = null; return; }
            pressed = EngineHost.FindAny(tapPath);
            if (pressed == null) { Debug.LogWarning("Tap: no object at " + tapPath); return; }
            EngineHost.tapped = pressed;
            var p = pressed.transform.position;
            // Sets mousePosition to the tapped object's world position, whereas Unity reports
            // mousePosition in screen pixels.
            mousePosition = new Vector3(p.x, p.y, 0f);
            held.Add(KeyCode.Mouse0); down.Add(KeyCode.Mouse0); up.Remove(KeyCode.Mouse0);
            touchList = new[] { new Touch { position = mousePosition, phase = TouchPhase.Began, tapCount = 1 } };
        }
        internal static void ResetState()
        {
            held.Clear(); down.Clear(); up.Clear(); nextDown.Clear(); nextUp.Clear();
            touchList = new Touch[0]; pressed = null; mousePosition = Vector3.zero;
        }
    }

    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7, NintendoNetworkAccount = 8, Social = 9, Search = 10 }

    public class TouchScreenKeyboard
    {
        /// <summary>The keyboard the game opened last (a test types into it and closes it).</summary>
        public static TouchScreenKeyboard current { get; private set; }
        internal static void ResetState() { current = null; }
        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get; set; }
        public bool wasCanceled { get; set; }
        public static bool hideInput { get; set; }
        public static bool isSupported { get { return true; } }
        public static bool visible { get { return current != null && current.active; } }

        public static TouchScreenKeyboard Open(string text) { return Open(text, TouchScreenKeyboardType.Default); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type) { return Open(text, type, true, false); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection) { return Open(text, type, autocorrection, false); }
        /// <summary>
        /// Ignores the keyboard type, autocorrection and multiline flags and only records the text,
        /// unlike Unity, which opens a system keyboard shaped by them; the longer overloads below
        /// also drop secure, alert and placeholder.
        /// </summary>
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection, bool multiline)
        {
            return current = new TouchScreenKeyboard { text = text ?? "", active = true };
        }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection, bool multiline, bool secure) { return Open(text, type, autocorrection, multiline); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection, bool multiline, bool secure, bool alert, string placeholder) { return Open(text, type, autocorrection, multiline); }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.GetComponent<Rigidbody>(); } }
    }
    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public Collider2D collider { get; set; }
        public Transform transform { get; set; }
        public static implicit operator bool(RaycastHit2D hit) { return hit.transform != null; }
    }

    /// <summary>No physics world: ray and sphere casts hit nothing.</summary>
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        /// <summary>
        /// Always false with a default hit, whereas Unity casts against the scene's colliders;
        /// every other cast and overlap in this class likewise finds nothing, and IgnoreCollision
        /// does nothing.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit) { hit = default(RaycastHit); return false; }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { hit = default(RaycastHit); return false; }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) { hit = default(RaycastHit); return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) { hit = default(RaycastHit); return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) { hit = default(RaycastHit); return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction) { return false; }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) { return new RaycastHit[0]; }
        public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hit, float maxDistance, int layerMask) { hit = default(RaycastHit); return false; }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hit, float maxDistance) { hit = default(RaycastHit); return false; }
        public static Collider[] OverlapSphere(Vector3 position, float radius) { return new Collider[0]; }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) { return new Collider[0]; }
        public static void IgnoreCollision(Collider a, Collider b) { }
        public static void IgnoreCollision(Collider a, Collider b, bool ignore) { }
        public static void IgnoreLayerCollision(int a, int b, bool ignore) { }
    }

    /// <summary>2D hit tests report the object that EngineHost.Tap touched this frame, and nothing else.</summary>
    public static class Physics2D
    {
        static RaycastHit2D Tapped()
        {
            var g = EngineHost.tapped;
            if (g == null || g.destroyed) return default(RaycastHit2D);
            return new RaycastHit2D { transform = g.transform, collider = g.GetComponent<Collider2D>(), point = (Vector2)g.transform.position };
        }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Tapped(); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Tapped(); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return Tapped(); }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) { var h = Tapped(); return h ? new[] { h } : new RaycastHit2D[0]; }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) { return RaycastAll(origin, direction); }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask) { return RaycastAll(origin, direction); }
        public static Collider2D OverlapPoint(Vector2 point) { var h = Tapped(); return h.collider; }
    }
}
