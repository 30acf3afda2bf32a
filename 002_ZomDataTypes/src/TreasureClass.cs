/*
 * Holds a weighted drop table: item names with integer weights plus a no-drop weight, with
 * TotalProbability kept as their sum.
 */
using System.Collections.Generic;

namespace ZomDataTypes
{
    public class TreasureClass
    {
        public string Name;
        public int NumPicks;
        public int ChanceNoDrop;
        public Dictionary<string, int> Items;

        public int TotalProbability;

        public TreasureClass()
        {
        }

        public TreasureClass(string name)
        {
            Name = name;
            NumPicks = 1;
            ChanceNoDrop = 0;
            Items = new Dictionary<string, int>();
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate name, which leaves the total unchanged.
        /// </summary>
        public void AddItem(string name, int probability)
        {
            Items.Add(name, probability);
            UpdateTotalProbability();
        }

        /// <summary>
        /// For example, ChanceNoDrop 10 and items weighted 30 and 60 give TotalProbability 100.
        /// Call this again after changing weights directly.
        /// </summary>
        public void UpdateTotalProbability()
        {
            TotalProbability = ChanceNoDrop;

            foreach (int prob in Items.Values)
            {
                TotalProbability += prob;
            }
        }
    }
}
