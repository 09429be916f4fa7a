/*
 * Carries one serializable input sample: a two-dimensional direction vector.
 */
using System;
using UnityEngine;

namespace ETModel.Encore
{
    [Serializable]
    public struct PlayerInputData
    {
        public Vector2 direction;
    }
}
