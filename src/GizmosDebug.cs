/*
 * Draws the Path points as connected line segments in the Scene view. It keeps the most recently
 * awakened instance in a static field for other code to reach.
 */
using System;
using System.Collections.Generic;
using ETModel;
using UnityEngine;

namespace ETModel
{
  

    public class GizmosDebug : MonoBehaviour
    {
        public List<Vector3> Path;

        public static GizmosDebug Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDrawGizmos()
        {
            // Fewer than two points give no segment to draw.
            if (Path.Count < 2)
                return;

            for (int i = 0; i < Path.Count-1; i++)
            {
                Gizmos.DrawLine(Path[i], Path[i + 1]);
            }
        }
    }
}
