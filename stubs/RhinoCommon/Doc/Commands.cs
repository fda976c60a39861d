// Stand-in for RhinoCommon (the host CAD system's SDK): Rhino.Commands. The host raises UndoRedo itself.
using System;

namespace Rhino.Commands
{
    public abstract class Command
    {
        public static event EventHandler<UndoRedoEventArgs> UndoRedo;

        /// <summary>Raises UndoRedo, as Rhino does around an undo or redo.</summary>
        public static void RaiseUndoRedo(bool isBeginUndo, bool isBeginRedo)
        {
            UndoRedo?.Invoke(null, new UndoRedoEventArgs(isBeginUndo, isBeginRedo));
        }
    }

    public class UndoRedoEventArgs : EventArgs
    {
        internal UndoRedoEventArgs(bool isBeginUndo, bool isBeginRedo)
        {
            IsBeginUndo = isBeginUndo;
            IsBeginRedo = isBeginRedo;
        }

        public bool IsBeginUndo { get; }
        public bool IsBeginRedo { get; }
    }
}
