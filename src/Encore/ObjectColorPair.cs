/*
 * Bundles serializable head colors for the player, edible objects and enemies with the ground
 * color and a nested environment palette.
 */
using System;
using UnityEngine;

namespace ETModel.Encore
{
    [Serializable]
    public struct ObjectColorPair
    {
        /// <summary>角色头顶颜色</summary>
        public Color playerColor;
        /// <summary>可吃物体头顶颜色</summary>
        public Color canEatColor;
        /// <summary>敌人头顶颜色</summary>
        public Color enemyColor;
        /// <summary>地面及墙壁普通颜色</summary>
        public Color groundColor;
        
        public EnvColorPair envColor;
    }
}
