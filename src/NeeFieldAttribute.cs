/*
 * Field-only Unity PropertyAttribute holding a label string, which the constructor stores
 * unchanged.
 */
using System;
using UnityEngine;


namespace ETModel
{
    [AttributeUsage(AttributeTargets.Field)]
    public class NeeFieldAttribute : PropertyAttribute
    {
        public string label;

        public NeeFieldAttribute(string label)
        {
            this.label = label;
        }
    }
}
