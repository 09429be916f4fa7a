/*
 * Groups five serializable environment colors: two dark shades, two light shades and a building
 * color.
 */
using System;
using UnityEngine;

namespace ETModel.Encore
{
    [Serializable]
    public struct EnvColorPair
    {
        public Color darkEdge; // 暗面1
        public Color dark;// 暗面0
        public Color light; // 亮面0
        public Color lightEdge; // 亮面1
        public Color building; //建筑
    }
}
