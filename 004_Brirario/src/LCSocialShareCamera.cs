/*
 * Renders one camera into a screen-sized render texture on request, then saves that image as a JPG
 * and passes the file path to LCSocialShareUtil. CaptureScreenshot must run before
 * CheckKeepScreenshot, which does nothing without a held texture. Once the file is written, both
 * textures are released, so each capture can be saved once. The file lives under
 * persistentDataPath on iOS and Android and is a bare relative name on other platforms. Awake sets
 * the static instance, so the component whose Awake runs last is the one Instance returns.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class LCSocialShareCamera : MonoBehaviour
{
	static LCSocialShareCamera instance = null;

	[SerializeField]
	Camera targetCamera;

	bool IsCameraComponent;

	bool TakeScreenshot;

	RenderTexture keepRenderTexture;

	Texture2D KeepScreenshot;

	[SerializeField]
	string screenshotName = "screenshot.png";

	float TextureScale = 1.0f;

	public static LCSocialShareCamera Instance {
		get {
			return instance;
		}
	}

	void Awake ()
	{
		instance = this;
	}

	public static string ScreenshotName {
		get {
			if (instance != null) {
				return instance.screenshotName;
			}
			// Without an instance, this falls back to the same name as the field default.
			return "screenshot.png";
		}
	}

	/// <summary>
	/// The kept screenshot as CheckKeepScreenshot wrote it; throws if no screenshot file is held.
	/// </summary>
	public byte[] GetScreenShot()
	{
		return File.ReadAllBytes(ScreenshotFilePath);
	}

	/// <summary>
	/// Frees any earlier texture, renders the camera once into a new texture the size of the screen
	/// with a 24-bit depth buffer, then restores the camera and active targets.
	/// </summary>
	public void CaptureScreenshot()
	{
		if (keepRenderTexture != null) {
			Destroy (keepRenderTexture);
		}
		keepRenderTexture = new RenderTexture(Screen.width, Screen.height, 24);
		RenderTexture.active = keepRenderTexture;
		targetCamera.targetTexture = keepRenderTexture;
		TakeScreenshot = true;
		targetCamera.Render();
		TakeScreenshot = false;
		targetCamera.targetTexture = null;
		RenderTexture.active = null;
	}

	void OnPostRender()
	{
	}

	IEnumerator WaitRenderTexture ()
	{
		yield return 0;
	}

	public string ScreenshotFilePath {
		get {
			string path = screenshotName;
			switch (Application.platform) {
			case RuntimePlatform.IPhonePlayer:
				path = Path.Combine(Application.persistentDataPath, path);
				break;
			case RuntimePlatform.Android:
				path = Path.Combine(Application.persistentDataPath, path);
				break;
			}
			return path;
		}
	}

	public void CheckKeepScreenshot()
	{
        if (keepRenderTexture == null)
        {
            return;
        }

        // The texture is sized by TextureScale. ReadPixels copies a rectangle the size of the
        // screen from the held render texture, and at scale 1.0 the two sizes match.
        int targetWidth = (int) (Screen.width * TextureScale);
        int targetHeight = (int) (Screen.height * TextureScale);

		RenderTexture oldActiveRenderTexture = RenderTexture.active;
		RenderTexture.active = keepRenderTexture;
        KeepScreenshot = new Texture2D(targetWidth, targetHeight, TextureFormat.RGB24, false);
        KeepScreenshot.ReadPixels (new Rect (0, 0, Screen.width, Screen.height), 0, 0);
		KeepScreenshot.Apply();
		RenderTexture.active = oldActiveRenderTexture;

		string path = ScreenshotFilePath;
		// Encoded at quality 85; GetScreenShot returns this file.
		File.WriteAllBytes(path, KeepScreenshot.EncodeToJPG(85));

        // Both textures are destroyed and set to null, so calling this again returns early until
        // the next capture.
        Destroy (KeepScreenshot);
        KeepScreenshot = null;
        Destroy (keepRenderTexture);
        keepRenderTexture = null;

        LCSocialShareUtil.CreateCaptureFromFile(path);
	}

	/// <summary>
	/// Clears the capture in LCSocialShareUtil first, then removes the file if it exists.
	/// </summary>
	public void DeleteScreenshot()
	{
		LCSocialShareUtil.CreateCaptureFromFile (null);
		string path = ScreenshotFilePath;
		if (File.Exists (path)) {
			File.Delete (path);
		}
	}

	public void SetScale(float s)
	{
		TextureScale = s;
	}

	// Use this for initialization
	void Start ()
	{
		if (targetCamera == null) {
			IsCameraComponent = GetComponent<Camera> () != null;
			if (IsCameraComponent) {
				targetCamera = GetComponent<Camera> ();
			} else {
				targetCamera = Camera.main;
			}
		}
		TextureScale = 1.0f;
	}

	void Update ()
	{
	}
}
