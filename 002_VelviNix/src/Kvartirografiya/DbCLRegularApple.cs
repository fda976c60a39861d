/*
 * Empty DbCellLayout subtype that adds only a parameterless constructor.
 */
namespace VelviNix.Kvartirografiya
{
   public class DbCLRegularApple : DbCellLayout
    {
       public DbCLRegularApple()
        { }
    }
}
