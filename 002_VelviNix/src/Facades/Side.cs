/*
 * Named sides for regular, corner and tower blocks, in numbered pairs plus side entries.
 */
namespace VelviNix.Facades
{
    public enum Side
    {
        Regular1,
        Regular2,
        RegularSide,
        CornerLong1,
        CornerLong2,
        CornerLat1,   
        CornerLat2,
        CornerSide,
        Tower1,
        Tower2,
        TowerSide1,
        TowerSide2,
    }
}
