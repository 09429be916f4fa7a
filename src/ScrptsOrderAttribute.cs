using System;

namespace ETModel
{
    /// <summary>
    /// Execution order of a script: its group, then subOrder inside the group (lower runs first).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class ScrptsOrderAttribute : Attribute
    {
        public readonly EScriptsOrder order;
        public readonly int subOrder;

        public ScrptsOrderAttribute(EScriptsOrder order, int subOrder = 0)
        {
            this.order = order;
            this.subOrder = subOrder;
        }
    }
}
