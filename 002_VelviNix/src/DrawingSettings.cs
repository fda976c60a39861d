/*
 * Declares a settings class with no members.
 */
namespace VelviNix
{
    public class DrawingSettings
    {
    }
}
