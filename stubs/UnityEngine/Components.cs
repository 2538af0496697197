// Stands in for the Unity engine: physics bodies and colliders, animation, audio, particles (plain data, no simulation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }
    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2 }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public Vector3 centerOfMass { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public bool IsSleeping() { return sleeping; }
        bool sleeping;
        public void Sleep() { sleeping = true; velocity = Vector3.zero; angularVelocity = Vector3.zero; }
        public void WakeUp() { sleeping = false; }
        public void MovePosition(Vector3 p) { position = p; }
        public void MoveRotation(Quaternion r) { rotation = r; }
        Vector3 Delta(Vector3 f, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Impulse: return f / Math.Max(mass, 1e-6f);
                case ForceMode.VelocityChange: return f;
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                default: return f * Time.fixedDeltaTime / Math.Max(mass, 1e-6f);
            }
        }
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        /// <summary>
        /// Velocity changes at once here, whereas Unity applies added forces during the next
        /// physics step, so velocity read right after the call still shows the old value there.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) { if (!isKinematic) { velocity += Delta(force, mode); sleeping = false; } }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
        public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }
        public void AddRelativeForce(Vector3 force) { AddForce(transform.TransformDirection(force)); }
        public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.TransformDirection(force), mode); }
        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
        public void AddTorque(Vector3 torque, ForceMode mode) { if (!isKinematic) angularVelocity += Delta(torque, mode); }
        public void AddTorque(float x, float y, float z) { AddTorque(new Vector3(x, y, z)); }
        public void AddRelativeTorque(Vector3 torque) { AddTorque(transform.TransformDirection(torque)); }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode) { AddTorque(transform.TransformDirection(torque), mode); }
        /// <summary>
        /// The position is ignored, so no torque results, unlike Unity, which also spins the body
        /// when the force acts off its centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force); }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { AddForce(force, mode); }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force); }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force); }
        /// <summary>
        /// The upwardsModifier is ignored here. Unity uses it to lift the point the force pushes
        /// from. The falloff is linear from the body's position, for example full force at distance
        /// 0 and half at radius/2.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            var d = position - explosionPosition;
            float m = d.magnitude;
            if (explosionRadius > 0f && m > explosionRadius) return;
            AddForce((m > 0f ? d / m : Vector3.up) * explosionForce * (explosionRadius > 0f ? 1f - m / explosionRadius : 1f), mode);
        }
        /// <summary>
        /// Angular velocity is left out here, unlike Unity, where a point away from the centre of
        /// mass also moves with the body's spin.
        /// </summary>
        public Vector3 GetPointVelocity(Vector3 worldPoint) { return velocity; }
    }

    public class PhysicMaterial : Object
    {
        public float bounciness { get; set; }
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public PhysicMaterial material { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }
        /// <summary>
        /// SphereCollider, CapsuleCollider and MeshCollider keep this transform-sized box rather
        /// than bounds that fit their own shape as in Unity, and ClosestPoint below measures to
        /// this box instead of the collider surface.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
        public Vector3 ClosestPoint(Vector3 position) { return bounds.ClosestPoint(position); }
        /// <summary>
        /// Always a miss here, unlike Unity, which tests the ray against this collider.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default(RaycastHit); return false; }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
    }
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
    }
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
    }
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public bool OverlapPoint(Vector2 point) { return false; }
    }
    public class BoxCollider2D : Collider2D { public Vector2 size { get; set; } = Vector2.one; }
    public class CircleCollider2D : Collider2D { public float radius { get; set; } = 0.5f; }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public float breakForce { get; set; } = float.PositiveInfinity;
        public float breakTorque { get; set; } = float.PositiveInfinity;
        public Vector3 anchor { get; set; }
        public Vector3 axis { get; set; } = Vector3.right;
    }
    public class CharacterJoint : Joint { }
    public class FixedJoint : Joint { }
    public class HingeJoint : Joint { }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider thisCollider { get; set; }
        public Collider otherCollider { get; set; }
    }
    /// <summary>What the game is handed in OnCollision*; only code that builds one (a test) makes it.</summary>
    public class Collision
    {
        public Collider collider { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
        public Vector3 relativeVelocity { get; set; }
        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
    }

    // ---------------- animation ----------------

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
    }

    public class AnimationState
    {
        internal bool playing;
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; } = 1f;
        public bool enabled { get { return playing; } set { playing = value; } }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float length { get { return clip == null ? 0f : clip.length; } }
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
        public float normalizedSpeed { get { return length > 0f ? speed / length : 0f; } set { speed = value * length; } }
    }

    /// <summary>Legacy animation: clips are named entries that play for their length as time passes; nothing moves.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }
        public AnimationCullingType cullingType { get; set; }

        public AnimationState this[string name] { get { return State(name); } }
        AnimationState State(string name)
        {
            if (name == null) return null;
            AnimationState s;
            // An unknown name makes a blank state here, so the indexer, GetClip, Blend and Rewind
            // never give null. Unity returns null for a name with no clip.
            if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name, clip = new AnimationClip { name = name } };
            return s;
        }
        void Tick()
        {
            foreach (var s in states.Values)
            {
                if (!s.playing) continue;
                s.time += (Time.time - lastTick) * s.speed;
                if (s.wrapMode != WrapMode.Loop && s.wrapMode != WrapMode.PingPong && s.wrapMode != WrapMode.ClampForever && s.time >= s.length) { s.playing = false; s.time = 0f; }
            }
            lastTick = Time.time;
        }
        float lastTick;
        public bool isPlaying { get { Tick(); foreach (var s in states.Values) if (s.playing) return true; return false; } }
        public bool IsPlaying(string name) { Tick(); AnimationState s; return states.TryGetValue(name, out s) && s.playing; }
        public bool Play() { return Play(clip != null ? clip.name : null, PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode) { return Play(); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        /// <summary>
        /// The mode is ignored and every other state stops, whatever its layer. Unity only stops
        /// the same layer under StopSameLayer, and it returns false for a name that has no clip,
        /// where this returns true.
        /// </summary>
        public bool Play(string animation, PlayMode mode)
        {
            Tick();
            if (animation == null) return false;
            foreach (var o in states.Values) if (o.name != animation) o.playing = false;
            var s = State(animation);
            s.playing = true; s.time = 0f;
            return true;
        }
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
        public AnimationState CrossFadeQueued(string animation) { return CrossFadeQueued(animation, 0.3f); }
        public AnimationState CrossFadeQueued(string animation, float fadeLength) { return CrossFadeQueued(animation, fadeLength, QueueMode.CompleteOthers); }
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { Play(animation); return State(animation); }
        /// <summary>
        /// Starts the clip at once instead of after the others finish as Unity does. The CrossFade
        /// overloads above likewise switch with no fade.
        /// </summary>
        public AnimationState PlayQueued(string animation) { Play(animation); return State(animation); }
        public AnimationState PlayQueued(string animation, QueueMode queue) { return PlayQueued(animation); }
        public void Blend(string animation) { State(animation).playing = true; }
        public void Blend(string animation, float targetWeight) { State(animation).weight = targetWeight; State(animation).playing = true; }
        public void Blend(string animation, float targetWeight, float fadeLength) { Blend(animation, targetWeight); }
        public void Stop() { foreach (var s in states.Values) { s.playing = false; s.time = 0f; } }
        public void Stop(string name) { AnimationState s; if (states.TryGetValue(name, out s)) { s.playing = false; s.time = 0f; } }
        public void Rewind() { foreach (var s in states.Values) s.time = 0f; }
        public void Rewind(string name) { State(name).time = 0f; }
        public void Sample() { }
        // A clip the missing art would have held is a blank one, as the indexer gives.
        public AnimationClip GetClip(string name) { AnimationState s = State(name); return s != null ? s.clip : null; }
        public int GetClipCount() { return states.Count; }
        public void AddClip(AnimationClip c, string newName) { var s = State(newName); s.clip = c; }
        public void RemoveClip(string name) { states.Remove(name); }
        public IEnumerator GetEnumerator() { return new List<AnimationState>(states.Values).GetEnumerator(); }
    }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

    public class RuntimeAnimatorController : Object { }
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }
        /// <summary>
        /// The trigger stays set until ResetTrigger, unlike Unity, where a transition that consumes
        /// it clears it.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters.Remove(name); }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) && v is int ? (int)v : 0; }
        public void Play(string stateName) { }
        public void Play(string stateName, int layer) { }
        public void Play(string stateName, int layer, float normalizedTime) { }
        public void CrossFade(string stateName, float transitionDuration) { }
        public void Rebind() { }
    }

    // ---------------- audio ----------------

    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public int samples { get; set; }
        public int channels { get; set; } = 1;
        public int frequency { get; set; } = 44100;
    }
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
    public class AudioSource : Behaviour
    {
        float startedAt = -1f;
        bool paused;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying
        {
            get
            {
                if (startedAt < 0f || paused) return false;
                if (!loop && clip != null && Time.time - startedAt >= clip.length) startedAt = -1f;
                return startedAt >= 0f;
            }
        }
        public void Play() { startedAt = Time.time; paused = false; }
        public void Play(ulong delay) { Play(); }
        /// <summary>
        /// The delay is ignored and playback starts at once. The time property never advances here,
        /// unlike Unity's.
        /// </summary>
        public void PlayDelayed(float delay) { Play(); }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() { startedAt = -1f; paused = false; }
        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
    }

    // ---------------- particles ----------------

    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public AnimationCurve curve { get; set; }
            public MinMaxCurve(float constant) : this() { this.constant = constant; constantMax = constant; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { curveMultiplier = multiplier; this.curve = curve; }
            public MinMaxCurve(float min, float max) : this() { constantMin = min; constantMax = max; constant = max; }
            public float Evaluate(float time) { return curve != null ? curve.Evaluate(time) * curveMultiplier : constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public MinMaxGradient(Color color) : this() { this.color = color; colorMin = color; colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { colorMin = min; colorMax = max; color = max; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }
        public class MainModule
        {
            public float duration { get; set; } = 5f;
            public bool loop { get; set; } = true;
            public MinMaxGradient startColor { get; set; } = new MinMaxGradient(Color.white);
            public MinMaxCurve startSize { get; set; } = 1f;
            public MinMaxCurve startSpeed { get; set; } = 5f;
            public MinMaxCurve startLifetime { get; set; } = 5f;
            public MinMaxCurve startDelay { get; set; }
            public float simulationSpeed { get; set; } = 1f;
            public ParticleSystemSimulationSpace simulationSpace { get; set; }
            public int maxParticles { get; set; } = 1000;
            public bool playOnAwake { get; set; } = true;
            public bool useUnscaledTime { get; set; }
        }
        public class EmissionModule
        {
            public bool enabled { get; set; } = true;
            public MinMaxCurve rateOverTime { get; set; } = 10f;
            public MinMaxCurve rateOverDistance { get; set; }
        }
        public class CollisionModule
        {
            public bool enabled { get; set; }
            public bool enableDynamicColliders { get; set; } = true;
            public LayerMask collidesWith { get; set; } = -1;
        }
        public class VelocityOverLifetimeModule
        {
            public bool enabled { get; set; }
            public ParticleSystemSimulationSpace space { get; set; }
            public MinMaxCurve x { get; set; }
            public MinMaxCurve y { get; set; }
            public MinMaxCurve z { get; set; }
        }
        public class LimitVelocityOverLifetimeModule
        {
            public bool enabled { get; set; }
            public MinMaxCurve limit { get; set; } = 1f;
            public float dampen { get; set; }
        }
        public class TextureSheetAnimationModule
        {
            public bool enabled { get; set; }
            public MinMaxCurve frameOverTime { get; set; }
            public int numTilesX { get; set; } = 1;
            public int numTilesY { get; set; } = 1;
        }
        public class ShapeModule
        {
            public bool enabled { get; set; } = true;
            public float radius { get; set; } = 1f;
            public float angle { get; set; } = 25f;
        }

        readonly MainModule mainModule = new MainModule();
        readonly EmissionModule emissionModule = new EmissionModule();
        readonly CollisionModule collisionModule = new CollisionModule();
        readonly VelocityOverLifetimeModule velocityModule = new VelocityOverLifetimeModule();
        readonly LimitVelocityOverLifetimeModule limitModule = new LimitVelocityOverLifetimeModule();
        readonly TextureSheetAnimationModule sheetModule = new TextureSheetAnimationModule();
        readonly ShapeModule shapeModule = new ShapeModule();
        bool playing, paused;
        float startedAt;

        public MainModule main { get { return mainModule; } }
        public EmissionModule emission { get { return emissionModule; } }
        public CollisionModule collision { get { return collisionModule; } }
        public VelocityOverLifetimeModule velocityOverLifetime { get { return velocityModule; } }
        public LimitVelocityOverLifetimeModule limitVelocityOverLifetime { get { return limitModule; } }
        public TextureSheetAnimationModule textureSheetAnimation { get { return sheetModule; } }
        public ShapeModule shape { get { return shapeModule; } }
        public float startSize { get { return mainModule.startSize.constant; } set { mainModule.startSize = value; } }
        public float startSpeed { get { return mainModule.startSpeed.constant; } set { mainModule.startSpeed = value; } }
        public float startLifetime { get { return mainModule.startLifetime.constant; } set { mainModule.startLifetime = value; } }
        public Color startColor { get { return mainModule.startColor.color; } set { mainModule.startColor = value; } }
        public float duration { get { return mainModule.duration; } }
        public bool loop { get { return mainModule.loop; } set { mainModule.loop = value; } }
        public float playbackSpeed { get { return mainModule.simulationSpeed; } set { mainModule.simulationSpeed = value; } }
        public bool playOnAwake { get { return mainModule.playOnAwake; } set { mainModule.playOnAwake = value; } }
        public float emissionRate { get { return emissionModule.rateOverTime.constant; } set { emissionModule.rateOverTime = value; } }
        public bool enableEmission { get { return emissionModule.enabled; } set { emissionModule.enabled = value; } }
        public int particleCount { get { return 0; } }
        public float time { get { return playing ? Time.time - startedAt : 0f; } set { startedAt = Time.time - value; } }
        /// <summary>
        /// Play ends when the duration passes, while Unity keeps isPlaying true until the last
        /// particle's lifetime runs out. particleCount stays 0, and Clear and Emit do nothing.
        /// </summary>
        public bool isPlaying { get { if (playing && !paused && !mainModule.loop && Time.time - startedAt >= mainModule.duration) playing = false; return playing && !paused; } }
        public bool isPaused { get { return paused; } }
        public bool isStopped { get { return !playing; } }
        public bool isEmitting { get { return isPlaying; } }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { playing = true; paused = false; startedAt = Time.time; if (withChildren) foreach (var p in Children()) p.Play(false); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { playing = false; paused = false; if (withChildren) foreach (var p in Children()) p.Stop(false); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { Stop(withChildren); }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { paused = true; if (withChildren) foreach (var p in Children()) p.Pause(false); }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
        public void Simulate(float t, bool withChildren, bool restart) { playing = true; paused = true; startedAt = Time.time - t; }
        public bool IsAlive() { return isPlaying; }
        public bool IsAlive(bool withChildren) { return isPlaying; }
        IEnumerable<ParticleSystem> Children()
        {
            foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) yield return p;
        }
    }
    public class ParticleSystemRenderer : Renderer { }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }
        public void TransitionTo(float timeToReach) { if (audioMixer != null) audioMixer.current = this; }
    }
    public class AudioMixer : Object
    {
        readonly Dictionary<string, AudioMixerSnapshot> snapshots = new Dictionary<string, AudioMixerSnapshot>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        internal AudioMixerSnapshot current;
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            AudioMixerSnapshot s;
            // An unknown name makes a new snapshot here, whereas Unity returns null.
            if (!snapshots.TryGetValue(name, out s)) snapshots[name] = s = new AudioMixerSnapshot { name = name, audioMixer = this };
            return s;
        }
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            int best = -1;
            for (int i = 0; i < snapshots.Length; i++) if (best < 0 || weights[i] > weights[best]) best = i;
            if (best >= 0) current = snapshots[best];
        }
        /// <summary>
        /// Always true here. Unity returns false when the mixer exposes no parameter of that name.
        /// </summary>
        public bool SetFloat(string name, float value) { floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return floats.TryGetValue(name, out value); }
        public bool ClearFloat(string name) { return floats.Remove(name); }
    }
}
