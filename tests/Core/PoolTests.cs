/*
 * Pool: New hands out items (growing past the capacity), the items in use are 0..ValidCount-1,
 * and CleanUp takes back the invalid ones so New hands them out again.
 */
using System.Collections.Generic;
using Core;
using Xunit;

namespace ZomTests.Core
{
    public class PoolTests
    {
        private class Item
        {
            public bool Alive = true;
        }

        [Fact]
        public void NewGrowsPastCapacity()
        {
            Pool<Item> pool = new Pool<Item>(1, item => item.Alive);
            Item a = pool.New(), b = pool.New(), c = pool.New();

            Assert.Equal(3, pool.ValidCount);
            Assert.Equal(3, new HashSet<Item> { a, b, c }.Count);
            Assert.Equal(new[] { a, b, c }, new[] { pool[0], pool[1], pool[2] });
        }

        [Fact]
        public void CleanUpFreesInvalidItemsForReuse()
        {
            int made = 0;
            Pool<Item> pool = new Pool<Item>(4, item => item.Alive, () => { made++; return new Item(); });
            Item a = pool.New(), b = pool.New(), c = pool.New();

            a.Alive = false;
            pool.CleanUp();
            Assert.Equal(2, pool.ValidCount);
            Assert.Equal(new HashSet<Item> { b, c }, new HashSet<Item> { pool[0], pool[1] });

            Item reused = pool.New();
            Assert.Same(a, reused);
            Assert.Equal(3, made);
        }
    }
}
