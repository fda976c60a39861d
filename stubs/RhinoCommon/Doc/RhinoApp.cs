// Stand-in for RhinoCommon (the host CAD system's SDK): Rhino.RhinoApp. Scripts are recorded, not run;
// the host raises Idle itself.
using System;
using System.Collections.Generic;

namespace Rhino
{
    public static class RhinoApp
    {
        /// <summary>Command texts passed to RunScript, in call order (read by the host and tests).</summary>
        public static readonly List<string> RecordedScripts = new List<string>();

        public static event EventHandler Idle;

        /// <summary>Raises Idle, as Rhino does when it has nothing else to do.</summary>
        public static void RaiseIdle()
        {
            Idle?.Invoke(null, EventArgs.Empty);
        }

        public static bool RunScript(string script, bool echo)
        {
            lock (RecordedScripts)
                RecordedScripts.Add(script);
            return true;
        }

        public static void InvokeOnUiThread(Delegate method, params object[] args)
        {
            method.DynamicInvoke(args);
        }
    }
}
