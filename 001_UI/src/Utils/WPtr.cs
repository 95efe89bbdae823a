/*
 * Weak reference typed as T: Obj casts Target, which becomes null once the object is collected,
 * and Cast rewraps the same object as a subtype.
 */
using System;

namespace Utils
{
    public class WPtr<T> : WeakReference
    {
        public WPtr(T obj)
            : base(obj)
        { }

        public T Obj { get { return (T)this.Target; } }

        public WPtr<NT> Cast<NT>() where NT : T
        {
            return new WPtr<NT>((NT)Obj);
        }
    }
}
