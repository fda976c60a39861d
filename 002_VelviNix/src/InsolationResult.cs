/*
 * Carries the outcome of CalculateInsolationTime: the verdict, a hit flag per sun vector, total
 * minutes, and the start and end vector indices of each uninterrupted run.
 */
using System.Collections.Generic;

namespace VelviNix {
    public class InsolationResult {
        public InsolationCheck Result { get; set; }
        public bool[] VectorResults { get; set; }
        public int TotalMinutes { get; set; }
        public bool PartialInsolatioin { get; set; }
        public List<int> InsolationStartIndex { get; set; }
        public List<int> InsolationEndIndex { get; set; }
    }
}
