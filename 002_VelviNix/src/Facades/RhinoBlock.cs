using Rhino.Geometry;

namespace VelviNix.Facades
{
    /// <summary>
    /// Places one Rhino block instance. Its plane's origin is the facade plane's origin shifted by
    /// the block's Location along the facade's unit X and Y axes. The plane's X axis is the
    /// facade's X axis and its Y axis is the reversed facade normal.
    /// </summary>
    public class RhinoBlock
    {
        public Plane Plane { get; set; }

        public string BlockFullName { get; set; }

        public FacadeBlock FacadeBlock { get; set; }

        public RhinoBlock(FacadeBlock fBlock, string blockName, Plane facadePlane)
        {
            // A null block or an empty name leaves every property at its default.
            if (fBlock == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(blockName))
            {
                return;
            }

            FacadeBlock = fBlock;

            double x = fBlock.Location.X;
            double y = fBlock.Location.Y;
            Plane = GetBlockPlane(facadePlane, x, y);
            BlockFullName = blockName;
        }

        public RhinoBlock(RhinoBlock other)
        {
            if (other == null)
            {
                return;
            }

            Plane = other.Plane;
            BlockFullName = other.BlockFullName;
            // The FacadeBlock is copied, so changes to the copy do not affect the source
            // placement.
            FacadeBlock = new FacadeBlock(other.FacadeBlock);
        }

        /// <summary>
        /// Axes are unitized first, so Location is measured in model units whatever the axis
        /// lengths; a Location of (1.5, 3) moves the origin 1.5 along X and 3 along Y. Using the
        /// reversed normal as Y makes the new plane's Z axis follow the facade's Y direction.
        /// </summary>
        private Plane GetBlockPlane(Plane facadePlane, double x, double y)
        {
            Vector3d xAxis = facadePlane.XAxis;

            xAxis.Unitize();
            xAxis = xAxis * x;

            Vector3d yAxis = facadePlane.YAxis;
            yAxis.Unitize();
            yAxis = yAxis * y;

            Vector3d offset = xAxis + yAxis;

            Point3d origin = facadePlane.Origin;
            origin.Transform(Transform.Translation(offset));
            return new Plane(origin, facadePlane.XAxis, -facadePlane.ZAxis);
        }
    }
}
