/*
 * A reusable set of objects. New hands out a free item (making one when none is free); the items
 * in use are indices 0..ValidCount-1. CleanUp takes back every item in use that the validity test
 * no longer accepts, so it can be handed out again.
 */
using System;
using System.Collections.Generic;

namespace Core
{
    public class Pool<T>
    {
        private readonly List<T> items;
        private readonly Predicate<T> isValid;
        private readonly Func<T> allocate;

        public int ValidCount { get; private set; }

        public T this[int index]
        {
            get { return items[index]; }
        }

        /// <summary>
        /// Items are made with T's parameterless constructor.
        /// </summary>
        public Pool(int capacity, Predicate<T> isValid)
            : this(capacity, isValid, () => (T)Activator.CreateInstance(typeof(T), true))
        {
        }

        public Pool(int capacity, Predicate<T> isValid, Func<T> allocate)
        {
            this.items = new List<T>(capacity);
            this.isValid = isValid;
            this.allocate = allocate;
        }

        public T New()
        {
            if (ValidCount == items.Count)
                items.Add(allocate());
            return items[ValidCount++];
        }

        public void CleanUp()
        {
            int i = 0;
            while (i < ValidCount)
            {
                if (isValid(items[i]))
                {
                    i++;
                    continue;
                }

                // The invalid item swaps places with the last item in use and leaves the used range.
                ValidCount--;
                T freed = items[i];
                items[i] = items[ValidCount];
                items[ValidCount] = freed;
            }
        }
    }
}
