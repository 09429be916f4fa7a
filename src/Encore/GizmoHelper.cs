/*
 * Exposes itself through a static instance, assigned in both Awake and Start, and carries two
 * parameterless events that other code can subscribe to.
 */
using System;
using UnityEngine;

namespace ETModel.Encore
{
    [ScrptsOrder(EScriptsOrder.GizmoHelper, 0)]
    public class GizmoHelper : NeeMono
    {
        public static GizmoHelper instance;
        public event Action onDrawGizmos;
        public event Action onDrawGizmosSelected;

        protected void Awake()
        {
            instance = this;
        }

        void Start()
        {
            instance = this;
        }
    }
}
