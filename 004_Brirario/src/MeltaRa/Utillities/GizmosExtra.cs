namespace MeltaRa.Utillities
{
    using UnityEngine;

    //Show a few neat examples - circle and arrow
    public static class GizmosExtra
    {
        /// <summary>
        /// Each segment turns by 360/divisions degrees, so 4 divisions draw a square and 0 draws
        /// nothing.
        /// </summary>
        public static void GizmosDrawCircle(Vector3 position, Vector3 up, float size, int divisions)
        {
            Quaternion _tilt = (Mathf.Abs(up.x) > Mathf.Abs(up.y) && Mathf.Abs(up.x) > Mathf.Abs(up.z)) ? Quaternion.Euler(0, 0, 90) : Quaternion.Euler(90, 0, 0);
            Vector3 _perp = _tilt * (up * size); //know gizmos are 3D so this is valid since we're assuming up will be one of the 3 axis
            Vector3 _rot;
            for (int x = 0; x < divisions; x++)
            {
                _rot = Quaternion.AngleAxis(360f / divisions, up) * _perp;
                Gizmos.DrawLine(position + _perp, position + _rot);
                _perp = _rot;
            }
        }

        //draw forward arrow
        //jaggy definition due to its dependence on forward direction
        public static void GizmosDrawArrow(Vector3 from, Vector3 to, float arrowSize)
        {
            Gizmos.DrawLine(from, to);

            //draw arrow
            Vector3 _diff = to - from;
            // Head lines are always arrowSize long, whatever the shaft length; when from equals to
            // the head has zero length.
            _diff = _diff.normalized * arrowSize;
            // Turning about Z keeps both head lines in the XY plane.
            Gizmos.DrawLine(to, to - (Quaternion.Euler(0, 0, 45) * _diff));
            Gizmos.DrawLine(to, to - (Quaternion.Euler(0, 0, -45) * _diff));
        }
    }

    [System.Serializable]
    public class Range
    {
        public float Min;
        public float Max;

        /// <summary>
        /// Both ends count as inside; if Min is above Max nothing matches.
        /// </summary>
        public bool WithinRange(float value)
        {
            return Min <= value && Max >= value;
        }
    }
}
