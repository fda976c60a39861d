/*
 * Street lane record: id, width held as a string, lane type, parking spots group and an order
 * number.
 */
namespace VelviNix.Masterplan
{
    public class Lane
    {
        public string Id { get; set; }
        public string Width { get; set; }
        public LaneType Type { get; set; }
        public int ParkingSpotsGroup { get; set; }
        public int Order { get; set; }

        public Lane()
        {
        }
    }
}
