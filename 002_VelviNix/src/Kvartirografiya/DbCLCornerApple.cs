/*
 * Empty DbCellLayout subtype that adds only a parameterless constructor.
 */
namespace VelviNix.Kvartirografiya
{
   public class DbCLCornerApple : DbCellLayout
    {
       public DbCLCornerApple()
        { }
    }
}
