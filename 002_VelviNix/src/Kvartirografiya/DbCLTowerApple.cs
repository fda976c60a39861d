/*
 * Empty DbCellLayout subtype that adds only a parameterless constructor.
 */
using VelviNix.Kvartirografiya;

namespace VelviNix.Kvartirografiya
{
  public  class DbCLTowerApple : DbCellLayout
    {
        public DbCLTowerApple()
        { }
      
    }
}
