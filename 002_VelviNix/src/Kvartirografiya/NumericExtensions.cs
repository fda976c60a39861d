/*
 * Converts degrees to radians, so 180.0 becomes Math.PI.
 */
using System;

namespace VelviNix.Kvartirografiya {
    public static class NumericExtensions {
        public static double ToRadians(this double value) {
            return value * (Math.PI / 180.0);
        }
    }
}
