/*
 * Moves the object along a CatmullRomSpline, each frame searching for a parameter step whose world
 * distance matches speed times frame time. StartMoving and PauseMoving toggle motion, and
 * StopMoving also returns the object to the start of the curve. Heading comes from the previous
 * frame's position.
 */
using UnityEngine;

public class CatmullRomMover : MonoBehaviour
{
    public float speed = 0.5f;
    public float threshold = 0.5f;
    public float maxStep = 0.5f;
    public float maxIterations = 100;
    public CatmullRomSpline spline;

    float t;
    Vector3 prevPos;
    bool isMoving;

    void Start()
    {
        Init();
    }

    void Init()
    {
        // With no road pattern (level content) there is no spline: the car stays where it stands.
        if (spline == null) return;
        t = 0;
        transform.position = spline.GetPoint(t);
        prevPos = transform.position;
    }

    public void StartMoving()
    {
        isMoving = true;
    }

    public void StopMoving()
    {
        isMoving = false;
        Init();
    }

    public void PauseMoving()
    {
        isMoving = false;
    }

    void Update()
    {
        if (!isMoving || spline == null) return;
        
        float desiredDistance = Time.deltaTime * speed;
        float step = maxStep;
        int iteractions = 0;
        // A candidate that lands too far (diff < 0) halves the step, and one that falls short
        // grows it by half (0.5 → 0.25 or 0.5 → 0.75). The candidate is accepted once its distance
        // is within threshold of desiredDistance.
        while (iteractions++ < maxIterations)
        {
            float tt = t + step;
            if (tt > spline.GetMaxT()) tt = spline.GetMaxT();
            Vector3 pos = spline.GetPoint(tt);
            float distance = Vector3.Distance(pos, transform.position);
            float diff = desiredDistance - distance;
            if (Mathf.Abs(diff) < threshold)
            {
                transform.position = pos;
                t = tt;
                break;
            }
            if (diff < 0)
            {
                step /= 2;
            }
            else
            {
                step += step / 2;
            }
        }
        // This is reached only when the loop ran out, since iteractions then ends at maxIterations
        // + 1.
        if (iteractions-1 == maxIterations)
        {
            t += threshold * Mathf.Sign(speed);
            transform.position = spline.GetPoint(t);
        }
        // Faces away from the previous position, which points the object along its direction of
        // travel.
        transform.LookAt(prevPos);
        transform.Rotate(0f, 180f, 0f);
        prevPos = transform.position;
    }
}
