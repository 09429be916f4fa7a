using UnityEngine;

namespace ETModel
{
    public static class VectorHelper
    {
        /// <summary>
        /// Angle in degrees (0 to 360) from `from` to `to` in the XZ plane, clockwise seen from
        /// above, so Quaternion.Euler(0, angle, 0) turns `from` onto `to`.
        /// </summary>
        public static float ClockWiseAngleBetween(Vector3 from, Vector3 to)
        {
            float angle = Mathf.Atan2(from.z * to.x - from.x * to.z, from.x * to.x + from.z * to.z) * Mathf.Rad2Deg;
            return angle < 0 ? angle + 360f : angle;
        }

        /// <summary>
        /// Rotates v counter-clockwise in the XY plane by angleDegrees.
        /// </summary>
        public static Vector2 RotateXYAxis(Vector2 v, float angleDegrees)
        {
            float rad = angleDegrees * Mathf.Deg2Rad;
            float cos = Mathf.Cos(rad), sin = Mathf.Sin(rad);
            return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
        }
    }
}
