/*
 * A ProtoElement wall defined by a base curve and a height. The copy constructor duplicates the
 * curve, so the copy does not share it. The id and plane constructor keeps the curve reference it
 * is given.
 */
using Rhino.Geometry;
namespace VelviNix
{
    public class Wall : ProtoElement
    {
        public Curve BaseCurve { get; set; }
        public double Height { get; set; }

        public Wall()
        {
        }

        public Wall(Wall wall) : base(wall)
        {
            // The null-conditional operator leaves BaseCurve null when the source wall has none.
            BaseCurve = wall.BaseCurve?.DuplicateCurve();
            Height = wall.Height;
        }

        public Wall(string id, Plane plane, Curve baseCurve, double height) : base(id, plane)
        {
            BaseCurve = baseCurve;
            Height = height;
        }
    }
}
