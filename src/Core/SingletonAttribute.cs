/*
 * Marks a class, at most once and inherited by subclasses, with Persistent, Automatic and Name
 * settings plus Unity HideFlags, which start as None.
 */
using System;
using UnityEngine;

namespace ETModel.Core
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public sealed class SingletonAttribute : Attribute
    {
        public SingletonAttribute()
        {
            HideFlags = HideFlags.None;
        }

        public bool Persistent { get; set; }

        public bool Automatic { get; set; }

        public HideFlags HideFlags { get; set; }

        public string Name { get; set; }
    }
}
