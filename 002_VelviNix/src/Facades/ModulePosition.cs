/*
 * Placement modes for modules and rows, both starting with Repeat and Fix.
 */
using Rhino.Geometry;

namespace VelviNix.Facades
{
    public enum ModulePostion
    {
        Repeat, Fix, Left, Right
    }

    public enum RowPosition
    {
        Repeat, Fix, Top, Bottom
    }
}
