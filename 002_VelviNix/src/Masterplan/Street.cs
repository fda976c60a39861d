/*
 * Groups the left and right street profile geometries of one street.
 */
namespace VelviNix.Masterplan
{
    public class Street
    {
        public StreetProfileGeometry LeftProfile { get; set; }
        public StreetProfileGeometry RightProfile { get; set; }

        public Street()
        {
        }
    }
}
