/*
 * Orders RayCollisionData by ascending Fraction, so sorting with this comparer puts the smallest
 * Fraction first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ZomLib
{
    public class RayCollisionDataSorter : IComparer<RayCollisionData>
    {
        public int Compare(RayCollisionData x, RayCollisionData y)
        {
            return x.Fraction.CompareTo(y.Fraction);
        }
    }
}
