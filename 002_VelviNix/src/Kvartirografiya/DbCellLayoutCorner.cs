/*
 * DbCellLayout subtype offering the base empty and CellLayout-based constructors.
 */
namespace VelviNix.Kvartirografiya
{
    public class DbCellLayoutCorner : DbCellLayout
    {
        public DbCellLayoutCorner()
        { }

        public DbCellLayoutCorner(CellLayout cellLayout) : base(cellLayout)
        { }
    }
}
