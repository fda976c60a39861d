/*
 * Facade is a ProtoElement with no data of its own; its constructors only forward to the base.
 */
using Rhino.Geometry;

namespace VelviNix
{
    public class Facade : ProtoElement
    {
        public Facade() 
        { }

        public Facade(Facade facade) : base(facade)
        { }
        
        public Facade(string id, Plane plane) : base(id, plane)
        { }
    }
}
