/*
 * Pairs a Type query with a Run call that takes an untyped object.
 */
using System;

namespace ETModel
{
    public interface IFixedUpdateSystem
    {
        Type Type();
        void Run(object o);
    }
}
