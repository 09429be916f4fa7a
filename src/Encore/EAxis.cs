/*
 * Enumerates the six orderings of the X, Y and Z axes.
 */
using UnityEngine;

namespace ETModel.Encore
{
    public enum EAxis
    {
        XYZ,
        XZY,
        YXZ,
        YZX,
        ZXY,
        ZYX,
    }
}
