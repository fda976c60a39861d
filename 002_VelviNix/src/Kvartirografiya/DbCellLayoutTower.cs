namespace VelviNix.Kvartirografiya
{
   /// <summary>
   /// Tower variant with no extra fields.
   /// </summary>
   public class DbCellLayoutTower : DbCellLayout
    {
        public DbCellLayoutTower()
        { }
    }
}
