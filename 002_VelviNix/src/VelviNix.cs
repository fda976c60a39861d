/*
 * Shared enumerations for block types, line and window directions, window kinds and level uses,
 * plus a generic validation delegate.
 */
using Rhino.Geometry;
using System.Collections.Generic;

namespace VelviNix
{
    public enum HBlockType
    {
        /// <summary>
        /// Value 0, so an unassigned HBlockType reads as Undefined.
        /// </summary>
        Undefined,
        Regular,
        Corner,
        Tower,
        CornerTower,
    }

    public enum LineDirection
    {
        Up,
        Down,
        Right,
        Left
    }
    public enum WindowType 
    { 
        Window,
        Balcony,
    }

    public enum LevelType
    {
        Residential,
        Apartment,
        Retail,
        Office,
        Technical,
        Parking,
        Kindergarten,
        School,
        Sport,
        Hospital,
        Mixed,
        Other,
    }

    public enum WindowDirection
    {
        Forward,
        Backward
    }

    /// <summary>
    /// Returns a bool for a list and an untyped parameters object, so each target method has to
    /// cast parameters itself.
    /// </summary>
    public delegate bool ValidationWithParams<T>(List<T> items, object parameters);

}
