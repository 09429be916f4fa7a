// Stand-in for Odin Inspector's attributes (namespaces Sirenix.OdinInspector, Sirenix.Utilities) (editor-only; see README): markers with no effect at run time.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class ShowInInspectorAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public sealed class TabGroupAttribute : Attribute
    {
        /// <summary>
        /// Odin's TabGroup also has overloads taking a group name and other optional settings; this
        /// stub accepts only the tab name.
        /// </summary>
        public TabGroupAttribute(string tab) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class PropertyTooltipAttribute : Attribute
    {
        public PropertyTooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class GUIColorAttribute : Attribute
    {
        public GUIColorAttribute(float r, float g, float b, float a = 1f) { }
    }
}

namespace Sirenix.Utilities
{
    internal static class NamespaceAnchor { }
}
