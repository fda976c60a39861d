/*
 * A window given by a plane, with its insolation check, window type, insolated minutes and a
 * living flag. Transform returns a moved copy and leaves the original window unchanged.
 */
using Rhino.Geometry;
namespace VelviNix
{
    public class Window
    {
        public Plane Plane { get; set; }
        public InsolationCheck Insol { get; set; }
        public WindowType WinType { get; set; }
        public int InsolatedMinutes { get; set; }
        #region helper properties
        public bool Living { get; set; }
        #endregion

        public Window()
        {
        }

        public Window(Window window)
        {
            if (window == null)
                return;

            Plane = window.Plane;
            Insol = window.Insol;
            WinType = window.WinType;
            Living = window.Living;
            InsolatedMinutes = window.InsolatedMinutes;
        }

        public Window(Plane plane)
        {
            Plane = plane;
        }

        public Window Transform(Transform xform)
        {
            var win = new Window(this);
            // Plane is a struct, so the transform is applied to a local copy and written back.
            // Calling Transform on the property directly would change only a temporary value.
            var pl = win.Plane;
            pl.Transform(xform);
            win.Plane = pl;
            return win;
        }
    }
}
