// Stand-in for Grasshopper (the host that loads the plug-in): the parameter kinds the
// GH_Component.Add*Parameter methods create, each holding its own goo type.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_GenericObject : GH_Param<IGH_Goo> { }
    public class Param_Number : GH_Param<GH_Number> { }
    public class Param_Integer : GH_Param<GH_Integer> { }
    public class Param_Boolean : GH_Param<GH_Boolean> { }
    public class Param_String : GH_Param<GH_String> { }
    public class Param_Colour : GH_Param<GH_Colour> { }
    public class Param_Interval : GH_Param<GH_Interval> { }
    public class Param_Point : GH_Param<GH_Point> { }
    public class Param_Vector : GH_Param<GH_Vector> { }
    public class Param_Plane : GH_Param<GH_Plane> { }
    public class Param_Curve : GH_Param<GH_Curve> { }
    public class Param_Mesh : GH_Param<GH_Mesh> { }
}
