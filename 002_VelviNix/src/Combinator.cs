using System.Collections.Generic;
using System.Linq;

namespace VelviNix
{
    /// <summary>
    /// Cartesian product of the choice lists: every combination takes one element from each list,
    /// in list order, and the last list varies fastest. For [[1,2],[3,4]] this gives [1,3], [1,4],
    /// [2,3], [2,4]. No lists, or an empty list among them, give no combinations.
    /// </summary>
    public class Combinator<T>
    {
        public List<List<T>> Combinations { get; }

        public Combinator(List<List<T>> choices)
        {
            Combinations = new List<List<T>>();
            if (choices.Count == 0)
                return;

            IEnumerable<List<T>> combinations = new[] { new List<T>() };
            foreach (var choice in choices)
            {
                var current = choice;
                combinations = combinations.SelectMany(c => current.Select(item => new List<T>(c) { item })).ToList();
            }
            Combinations = combinations.ToList();
        }
    }
}
