using UnityEngine;

/// <summary>
/// The intro camera of a run: InitNew puts the camera back to the start of the fly-in before a new
/// run; InitMissionCamera moves it to one of the story camera points for a while (tutorial story
/// lines), after which the normal camera takes over again.
/// </summary>
public class StartCinematic : MonoBehaviour
{
    private static StartCinematic instance;
    public static StartCinematic Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("StartCinematic").AddComponent<StartCinematic>();
            }
            return instance;
        }
    }

    public Transform[] missionCameraPoints;
    public float introDuration = 2f;

    public bool IsPlaying { get { return Time.time < endTime; } }
    public int ActualCameraIdx { get; private set; }

    private float endTime;

    void Awake()
    {
        instance = this;
        ActualCameraIdx = -1;
    }

    public void InitNew()
    {
        ActualCameraIdx = -1;
        endTime = Time.time + introDuration;
    }

    public void InitMissionCamera(int idx, float duration)
    {
        ActualCameraIdx = idx;
        endTime = Time.time + duration;

        if (missionCameraPoints != null && idx >= 0 && idx < missionCameraPoints.Length && missionCameraPoints[idx] != null
            && CameraLogic.Instance.mainCamera != null)
        {
            CameraLogic.Instance.mainCamera.transform.position = missionCameraPoints[idx].position;
            CameraLogic.Instance.mainCamera.transform.rotation = missionCameraPoints[idx].rotation;
        }
    }
}
