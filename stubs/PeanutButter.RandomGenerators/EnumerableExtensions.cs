// Stand-in for PeanutButter.RandomGenerators (not served by any registry here): Randomize, which
// hands back the items of a sequence in random order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PeanutButter.RandomGenerators
{
    public static class EnumerableExtensions
    {
        private static readonly Random Random = new Random();

        /// <summary>The items of the sequence in a random order (a shuffled copy).</summary>
        public static IEnumerable<T> Randomize<T>(this IEnumerable<T> source)
        {
            var items = source.ToList();
            lock (Random)
            {
                for (var i = items.Count - 1; i > 0; i--)
                {
                    var j = Random.Next(i + 1);
                    (items[i], items[j]) = (items[j], items[i]);
                }
            }
            return items;
        }
    }
}
