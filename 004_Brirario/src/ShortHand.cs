/*
 * Holds shared constant vectors, an identity quaternion and precomputed shader property IDs as
 * static fields, so callers reuse these values instead of building them each time. Part.Init uses
 * V3.zero, V3.one and V4.identity to reset the local transforms of instantiated children.
 */
using UnityEngine;

/// <summary>
/// The fields are static readonly structs, so they cannot be reassigned and reading one yields a
/// copy; changing that copy leaves the shared value intact.
/// </summary>
public class V2 {
    public static readonly Vector2 zero = new Vector2(0, 0);
    public static readonly Vector2 one = new Vector2(1, 1);
    public static readonly Vector2 up = new Vector2(0, 1);
    public static readonly Vector2 right = new Vector2(1, 0);
    public static readonly Vector2 down = new Vector2(0, -1);
    public static readonly Vector2 left = new Vector2(-1, 0);
}

public class V3 {
    public static readonly Vector3 zero = new Vector3(0, 0, 0);
    public static readonly Vector3 one = new Vector3(1, 1, 1);
    public static readonly Vector3 up = new Vector3(0, 1, 0);
    public static readonly Vector3 right = new Vector3(1, 0, 0);
    public static readonly Vector3 down = new Vector3(0, -1, 0);
    public static readonly Vector3 left = new Vector3(-1, 0, 0);
    public static readonly Vector3 forward = new Vector3(0, 0, 1);
    public static readonly Vector3 back = new Vector3(0, 0, -1);
}

public static class V4 {
    public static readonly Vector4 zero = new Vector4(0, 0, 0, 0);
    public static readonly Vector4 one = new Vector4(1, 1, 1, 1);
	/// <summary>
	/// The components are x, y, z, w, so (0, 0, 0, 1) is the no-rotation quaternion, the same as
	/// Quaternion.identity.
	/// </summary>
	public static readonly Quaternion identity = new Quaternion(0, 0, 0, 1);
}

/// <summary>
/// Shader.PropertyToID turns each name into an integer that stays fixed for the rest of the run, so
/// material calls can pass these IDs instead of strings. The IDs are computed once, when the class
/// is first used, and can differ between runs, so they should not be stored.
/// </summary>
public static class ShProperties {
    public static readonly int _Alpha = Shader.PropertyToID("_Alpha");
    public static readonly int _MainTex = Shader.PropertyToID("_MainTex");
    public static readonly int _AlphaTex = Shader.PropertyToID("_AlphaTex");
    public static readonly int _MainColor = Shader.PropertyToID("_MainColor");
    public static readonly int _Brightness = Shader.PropertyToID("_Brightness");
    public static readonly int _Saturation = Shader.PropertyToID("_Saturation");
    public static readonly int _Contrast = Shader.PropertyToID("_Contrast");
    public static readonly int _Fade = Shader.PropertyToID("_Fade");
    public static readonly int _Lightmap = Shader.PropertyToID("_Lightmap");
    public static readonly int _RoadLength = Shader.PropertyToID("_RoadLength");
    public static readonly int _RoadPos = Shader.PropertyToID("_RoadPos");
    public static readonly int _Color = Shader.PropertyToID("_Color");
    public static readonly int _Tint = Shader.PropertyToID("_Tint");
    public static readonly int _FakeLight = Shader.PropertyToID("_FakeLight");
    public static readonly int _FakeLightOn = Shader.PropertyToID("_FakeLightOn");
    public static readonly int _Whiteness = Shader.PropertyToID("_Whiteness");
    public static readonly int _BackgroundColor = Shader.PropertyToID("_BackgroundColor");
    public static readonly int _PatternTexture = Shader.PropertyToID("_PatternTexture");
    public static readonly int _BorderTexture = Shader.PropertyToID("_BorderTexture");
    public static readonly int _BorderColor = Shader.PropertyToID("_BorderColor");
    public static readonly int _LogoTexture = Shader.PropertyToID("_LogoTexture");
    public static readonly int _LogoColor = Shader.PropertyToID("_LogoColor");
    public static readonly int _Rotation = Shader.PropertyToID("_Rotation");
}
