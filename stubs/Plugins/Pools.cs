// Stands in for Smooth.Pools (Smooth.Foundations) in the customised form the game calls: a pool with
// a prewarm size and a name, which skips pooled UnityEngine.Objects that have been destroyed.
using System;
using System.Collections.Generic;

namespace Smooth.Pools
{
    public class Pool<T>
    {
        /// <summary>
        /// The name given at construction; callers look pools up by it.
        /// </summary>
        public readonly string name;

        private readonly Func<T> create;
        private readonly Action<T> reset;
        private readonly int prewarmSize;
        private readonly List<T> free = new List<T>();

        public Pool(Func<T> create, Action<T> reset, int prewarmSize, string name)
        {
            this.create = create;
            this.reset = reset;
            this.prewarmSize = prewarmSize;
            this.name = name;
        }

        /// <summary>
        /// Takes the last released item that still exists, or creates a new one when none is free.
        /// </summary>
        public T Borrow()
        {
            while (free.Count > 0)
            {
                T item = free[free.Count - 1];
                free.RemoveAt(free.Count - 1);
                if (!IsDestroyed(item))
                    return item;
            }
            return create();
        }

        /// <summary>
        /// Resets the item and holds it free for the next Borrow.
        /// </summary>
        public void Release(T item)
        {
            reset(item);
            free.Add(item);
        }

        /// <summary>
        /// Drops destroyed free items, then creates and resets items until prewarmSize are held free;
        /// never grows beyond that, so it may run on every level load.
        /// </summary>
        public void ForcePrewarm()
        {
            free.RemoveAll(IsDestroyed);
            while (free.Count < prewarmSize)
                Release(create());
        }

        private static bool IsDestroyed(T item)
        {
            object o = item;
            return o is UnityEngine.Object && (UnityEngine.Object)o == null;
        }
    }
}
