using VelviNix.Kvartirografiya;

namespace VelviNix.Kvartirografiya
{
   /// <summary>
   /// Regular-block variant with no extra fields.
   /// </summary>
   public class DbCellLayoutRegular : DbCellLayout
    {
        public DbCellLayoutRegular()
        { }

        public DbCellLayoutRegular(CellLayout cellLayout) : base(cellLayout)
        { }
    }
}
