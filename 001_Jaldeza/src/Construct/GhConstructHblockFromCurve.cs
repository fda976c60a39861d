/*
 * Turns closed outline curves, or block instances containing them, from the active Rhino document
 * into house blocks built with a given step and section configuration. A valid local token is
 * required first; it is checked once per solution and remembered in a field. Each GUID is resolved
 * to a document object. A curve is rebuilt as a polyline, while a block instance contributes its
 * longest curve, moved by the instance transform, together with its plane and merged user strings.
 * Closed outlines of length 10000 or more become house blocks tagged with their source GUID, and
 * the finished list is then classified by retail placement.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Jaldeza.Goo;
using VelviNix;
using Rhino.Geometry;
using Jaldeza.FormsWPF;
using VelviNix.HBlockConfigurator;
using Rhino.DocObjects;
using System.Collections.Specialized;

namespace Jaldeza.Construct
{
    public class GhConstructHblockFromCurve : GH_Component
    {
        /// <summary>
        /// Result of the token check made on the first iteration; later iterations of the same
        /// solution read it instead of checking again.
        /// </summary>
        private bool authCheck = false;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("98FEB8B8-9FFD-40C4-BA5D-C565EE82870B"); }
        }

        public GhConstructHblockFromCurve()
            : base("ConstructHblockFromCurve", "ConHblock", "Создает hblock из кривых", 
                  "Jaldeza-new", "Construct")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Curve or block guids", "G", "ID кривой или блока", GH_ParamAccess.list);
            pManager.AddNumberParameter("Step", "S", "Желаемый размер шага", GH_ParamAccess.item);
            pManager.AddGenericParameter("HbConfig", "C", "Конфигурация секции.", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Hblock", "HB", "House block", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // RunCount is 1 only on a solution's first iteration, so the token is checked once per
            // solution rather than once per data item.
            if (RunCount == 1)
            {
                string token = Authenticate.FindLocalToken();

                if (token == null || PmAuth.Authenticator.CheckToken(token) != PmAuth.Authenticator.TokenResult.ACTUAL)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "пользователь не авторизован");
                    authCheck = false;
                    return;
                }

                authCheck = true;
            }
            if (!authCheck) return;

            List<string> guidsOfCurvesOrBlocks = new List<string>();
            if (!DA.GetDataList(0, guidsOfCurvesOrBlocks)) return;

            var step = 0d;
            if (!DA.GetData(1, ref step)) return;

            // Zero or negative steps are rejected before any document object is read.
            if (step <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Шаг должен быть положительным числом.");
                return;
            }

            HBlockConfiguration hbc = null;
            if (!DA.GetData(2, ref hbc)) return;

            var hblist = new List<HBlock>();

            // Null strings are skipped; a string that is not a valid GUID makes the Guid
            // constructor throw.
            foreach (string guid in guidsOfCurvesOrBlocks.Where(g => g != null))
            {
                Curve crv = null;
                // Curves keep this default plane and an unrotated flag; only block instances
                // supply a real plane.
                Plane p = new Plane();
                var rhinoObj = Rhino.RhinoDoc.ActiveDoc.Objects.Find(new System.Guid(guid));
                NameValueCollection userStrings = null;
                bool isRotated = false;
                if (rhinoObj != null)
                {
                    var rhinoCurve = rhinoObj.Geometry as Curve;
                    if (rhinoCurve != null)
                    {

                        var outList = new List<Point3d>(); 
                        // Each segment gives its points without its end point, since the next
                        // segment starts there. A polyline segment adds just its start point; any
                        // other segment is approximated by a polyline whose last point is dropped.
                        foreach(var seg in rhinoCurve.DuplicateSegments())
                        {
                            Polyline pl;
                            if (seg.TryGetPolyline(out pl))
                            {
                                outList.Add(seg.PointAtStart);
                            }
                            else
                            {
                                // The arguments set tolerance 0, angle tolerance 0.5 radians and
                                // edge lengths between 500 and 10000.
                                var outlist2 = seg.ToPolyline(0, 0.5, 500, 10000).ToPolyline().ToList();
                                outList.AddRange(outlist2.Take(outlist2.Count - 1));
                            }
                        }
                        // Repeating the first point closes the polyline of a closed curve; an open
                        // one ends at its end point and stays open.
                        outList.Add(rhinoCurve.IsClosed ? outList[0] : rhinoCurve.PointAtEnd);
                     
                        crv = new Polyline(outList).ToNurbsCurve();
                        // For a plain curve only the curve object's own user strings are carried.
                        userStrings = rhinoObj.Attributes.GetUserStrings();
                    }
                    else
                    {
                        var rhinoBlock = rhinoObj as InstanceObject;
                        if(rhinoBlock != null)
                        {
                            // The longest curve in the definition is taken as the section outline.
                            var obj = rhinoBlock.InstanceDefinition.GetObjects().Where(o => o.Geometry is Curve).OrderByDescending(
                                o => ((Curve)o.Geometry).GetLength()).First();
                            var definitionUserStrings = obj.Attributes.GetUserStrings();
                            var instanceUserStrings = rhinoObj.Attributes.GetUserStrings();
                            crv = obj.Geometry as Curve;
                            crv.Transform(rhinoBlock.InstanceXform);
                            // Instance user strings take precedence over those of the definition
                            // curve.
                            userStrings = CombineUserStrings(instanceUserStrings, definitionUserStrings);
                            // World XY moved by the instance transform gives the block's plane,
                            // which is passed along with isRotated set.
                            p = Plane.WorldXY;
                            p.Transform(rhinoBlock.InstanceXform);
                            isRotated = true;
                        }
                    }

                }
                // Objects that are not found, and objects that are neither curves nor block
                // instances, are skipped without a message.
                if (crv == null)
                {
                    continue;
                }
                // An open curve or one shorter than 10000 is warned about and skipped. The open
                // check comes first, so an open short curve gets only the open warning. Example: a
                // closed outline of length 8000 is skipped with the length warning.
                if (!crv.IsClosed)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Кривая не замкнута.");
                }
                else if (crv.GetLength() < 10000)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Кривая менее 10м.");
                }
                else
                {
                    var hb = new HBlock("tempId", crv, userStrings, 9, step, hbc,p,  isRotated);
                    // Any Guid property from the user strings is replaced by the source object's
                    // GUID string, so each house block points back to its document object.
                    if (hb.Properties.ContainsKey("Guid"))
                    {
                        hb.Properties.Remove("Guid");
                    }
                    hb.Properties.Add("Guid", guid);
                    hblist.Add(hb);
                }
            }

            // Runs once all blocks exist, because classifying a retail block compares it with
            // every other block in the list.
            FindHblockPosition(hblist);
            var ghList = hblist.Select(hb => new GH_HBlock(hb)).ToList();
            DA.SetDataList(0, ghList);
        }

        /// <summary>
        /// Sets RetailType: "built-in" when a section mixes retail and other levels, "attached"
        /// when a retail-only section lies within 500 of another boundary, otherwise "detached".
        /// </summary>
        private void FindHblockPosition(List<HBlock> hBlocks)
        {
            for (int i = 0; i < hBlocks.Count; i++)
            {
                // Blocks with no retail level are left unchanged.
                var hasRetail = hBlocks[i].Levels.Where(l => l.LvlType == LevelType.Retail).Any();
                var hasNonRetail = hBlocks[i].Levels.Where(l => l.LvlType != LevelType.Retail).Any();
                // A mixed block keeps a RetailType already in its properties; only a missing one
                // is set.
                if (hasRetail && hasNonRetail)
                {
                    if (!hBlocks[i].Properties.ContainsKey("RetailType"))
                        hBlocks[i].Properties.Add("RetailType", "Встроенный");
                }
                else if (hasRetail)
                {
                    // Any other block's boundary closer than 500 counts. The first such neighbour
                    // overwrites an existing RetailType and ends the search. Example: a gap of 499
                    // makes the block attached, a gap of exactly 500 does not.
                    for (int j = 0; j < hBlocks.Count; j++)
                    {
                        if (j == i)
                            continue;

                        Point3d ptSource, ptTarget;
                        hBlocks[i].Boundary.ClosestPoints(hBlocks[j].Boundary, out ptSource, out ptTarget);

                        if (ptSource.DistanceTo(ptTarget) < 500)
                        {
                            if (hBlocks[i].Properties.ContainsKey("RetailType"))
                            {
                                hBlocks[i].Properties.Remove("RetailType");
                            }
                            hBlocks[i].Properties.Add("RetailType", "Пристроенный");
                            break;
                        }
                    }
                    // Set after the loop, so a section with no touching neighbour, or with no
                    // neighbours at all, is detached.
                    if (!hBlocks[i].Properties.ContainsKey("RetailType"))
                    {
                        hBlocks[i].Properties.Add("RetailType", "Отдельностоящий");
                    }
                }
            }
        }

        /// <summary>
        /// Copies the base collection, then adds each key of the additional one only when the copy
        /// has no value for it, so base values win. Example: base {Floors=9} and additional
        /// {Floors=5, Type=A} give {Floors=9, Type=A}.
        /// </summary>
        private NameValueCollection CombineUserStrings(NameValueCollection baseCollection, NameValueCollection additionalCollection)
        {
            var combinedAttributes = new NameValueCollection(baseCollection);
            foreach (var key in additionalCollection.AllKeys)
            {
                if (combinedAttributes.Get(key) == null)
                {
                    combinedAttributes.Add(key, additionalCollection.Get(key));
                }
            }
            return combinedAttributes;
        }
    }
}
