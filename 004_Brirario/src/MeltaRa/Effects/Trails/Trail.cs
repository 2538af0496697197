using System.Collections.Generic;
using UnityEngine;

namespace MeltaRa.Effects.Trails
{
    /// <summary>
    /// Skidmark trail: while Emit is set it records the points the object passes (at least
    /// minVertexDistance apart); points older than lifeTime are dropped.
    /// </summary>
    public class Trail : MonoBehaviour
    {
        public bool Emit = false;
        public float lifeTime = 3f;
        public float minVertexDistance = 0.2f;

        private readonly List<Vector3> points = new List<Vector3>();
        private readonly List<float> times = new List<float>();

        void Update()
        {
            while (times.Count > 0 && Time.time - times[0] > lifeTime)
            {
                times.RemoveAt(0);
                points.RemoveAt(0);
            }

            if (!Emit)
                return;

            Vector3 p = transform.position;
            if (points.Count == 0 || (points[points.Count - 1] - p).sqrMagnitude >= minVertexDistance * minVertexDistance)
            {
                points.Add(p);
                times.Add(Time.time);
            }
        }
    }
}
