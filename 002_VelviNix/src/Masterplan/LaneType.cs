/*
 * Lane and strip kinds; Unset is value 0, the default for unassigned fields.
 */
namespace VelviNix.Masterplan
{
    public enum LaneType : int
    { 
        Unset,
        TravelLane,
        Parking_parallel,
        Parking_90,
        Parking_45,
        Grass,
        CycleLane,
        Pavement,
        Boulevard
    }
}
