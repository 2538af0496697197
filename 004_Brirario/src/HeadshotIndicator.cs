using UnityEngine;

/// <summary>
/// Headshot pop-up placed at a zombie's head; it hides itself after its show time.
/// </summary>
public class HeadshotIndicator : MonoBehaviour
{
    public float showTime = 1f;
    private float shownAt;

    void OnEnable()
    {
        shownAt = Time.time;
    }

    void Update()
    {
        if (Time.time - shownAt > showTime)
        {
            gameObject.SetActive(false);
        }
    }
}
