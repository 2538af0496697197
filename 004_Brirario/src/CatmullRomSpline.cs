/*
 * Evaluates a uniform Catmull-Rom spline through 2D control points laid on the world XZ plane.
 * Each four consecutive points form one segment, so the global parameter runs from 0 to Count - 3.
 * GetPoint(float) splits that parameter into a segment index and a local parameter. In the editor,
 * OnDrawGizmos refreshes controlPoints from the go_controlPoints objects and draws the curve.
 */
using UnityEngine;
using System.Collections.Generic;

public class CatmullRomSpline : MonoBehaviour
{

    public List<GameObject> go_controlPoints;
    public List<Vector2> controlPoints;

    public float GetMaxT()
    {
        // n points give n - 3 segments; for example, 6 points allow t in [0, 3].
        return controlPoints.Count - 3;
    }

    public Vector3 GetPoint(float t)
    {
        int i = Mathf.FloorToInt(t);

        // With 6 points, t = 3 therefore maps to the end of segment 2 instead of asking for
        // segment 3, which would need points 3 to 6.
        if (t - i == 0 && i > 0)
        {//caso em que t está acima da borda de um segmento.
            return GetPoint(1f, i - 1);
        }
        return GetPoint(t - i, i);
    }

    public Vector3 GetPoint(float t, int segment)
    {
        // Segment s interpolates between points s+1 and s+2, and points s and s+3 shape the
        // tangents. Local t = 0 gives point s+1 and t = 1 gives point s+2.
        float x = 0.5f * (2f * controlPoints[segment + 1].x + (-controlPoints[segment].x + controlPoints[segment + 2].x) * t
            + (2f * controlPoints[segment].x - 5f * controlPoints[segment + 1].x + 4f * controlPoints[segment + 2].x - controlPoints[segment + 3].x) * (t * t)
            + (-controlPoints[segment].x + 3f * controlPoints[segment + 1].x - 3f * controlPoints[segment + 2].x + controlPoints[segment + 3].x) * (t * t * t));

        float y = 0.5f * (2f * controlPoints[segment + 1].y + (-controlPoints[segment].y + controlPoints[segment + 2].y) * t
            + (2f * controlPoints[segment].y - 5f * controlPoints[segment + 1].y + 4f * controlPoints[segment + 2].y - controlPoints[segment + 3].y) * (t * t)
            + (-controlPoints[segment].y + 3f * controlPoints[segment + 1].y - 3f * controlPoints[segment + 2].y + controlPoints[segment + 3].y) * (t * t * t));

        return new Vector3(x, 0, y);
    }

    private void OnDrawGizmos()
    {
        if (go_controlPoints.Count >= 4)
        {
            controlPoints = new List<Vector2>();
            for (int i = 0; i < go_controlPoints.Count; i++)
            {
                controlPoints.Add(new Vector2(go_controlPoints[i].transform.position.x, go_controlPoints[i].transform.position.z));
            }
        }

        if (controlPoints.Count < 4) return;

        Gizmos.color = Color.green;
        int res = 50;
        Vector3 prev;
        Vector3 next;

        //Curva.
        for (int j = 0; j < controlPoints.Count - 3; j++)
        {
            for (float i = 0; i < res; i++)
            {
                prev = GetPoint((i) / res, j);
                next = GetPoint((i + 1) / res, j);

                Gizmos.DrawLine(prev, next);
            }
        }

        //Controle.
        for (int i = 0; i < controlPoints.Count; i++)
        {
            Gizmos.DrawSphere(new Vector3(controlPoints[i].x, 0f, controlPoints[i].y), 0.05f);
        }
    }
}
