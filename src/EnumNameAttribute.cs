using System;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// 不要放入Unity文件夹 会报错 Unity序列化枚举值用的 自动运行
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field)]
    public class EnumNameAttribute : PropertyAttribute
    {
        // 定义自定义的参数用于反射（可能为不定参数，实现比较灵活）
        public string name;
        /// <summary>
        /// This starts as an empty array, so the single-argument constructor never leaves it null.
        /// </summary>
        public int[] order = new int[0];//置空 改也修改不了了

        //自定义构造函数 获取相关参数的初始化
        public EnumNameAttribute(string name)
        {
            this.name = name;       
        }

        /// <summary>
        /// 读取前缀
        /// </summary>
        /// <param name="label"></param>
        /// <param name="order"></param>
        public EnumNameAttribute(string label,params int[] order)
        {
            // Calling with a label only gives an empty params array.
            this.name = label;
            this.order = order;
        }

    }
}
