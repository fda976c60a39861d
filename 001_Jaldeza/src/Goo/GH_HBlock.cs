/*
 * Wraps an HBlock so Grasshopper can pass, preview, copy and transform it. The bounding box starts
 * from the boundary. Its height comes either from the levels' placed floor layouts or, when the
 * first level has none, from an estimate built from TotalFloors and default heights. The wire
 * preview stacks floor outlines: it uses properties and DrawFloors when there are no levels, and
 * otherwise draws per level. Transform copies the block and sends levels, windows, facades and
 * elements through their own wrappers' Transform.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using VelviNix;

namespace Jaldeza.Goo
{
    /// <summary>
    /// Обертка для объекта класса HBlock для передачи между компонентами Grasshopper
    /// </summary>
    public class GH_HBlock : GH_GeometricGoo<VelviNix.HBlock>, IGH_PreviewData
    {
        /// <summary>
        /// Default heights are used only by the bounding-box estimate. With TotalFloors 10, the
        /// estimated height is (9 × 3300 + 5500) + 1700 = 36900 above the boundary's start point.
        /// </summary>
        private readonly int defaultTypicalFloorHeight = 3300;
        private readonly int defaultFirstFloorHeight = 5500;
        private readonly int defaultParapetHeight = 1700;
        /// <summary>
        /// Пустой конструктор
        /// </summary>
        public GH_HBlock() { }

        /// <summary>
        /// Конструктор со внешней логикой
        /// </summary>
        /// <param name="hblock"></param>
        public GH_HBlock(VelviNix.HBlock hblock)
        {
            this.Value = hblock;
        }

        /// <summary>
        /// Конструктор из другого объекта
        /// </summary>
        /// <param name="hblockGoo"></param>
        public GH_HBlock(GH_HBlock hblockGoo)
        {
            // A null goo, or a goo with a null Value, leaves this wrapper empty instead of
            // copying.
            if (hblockGoo?.Value != null)
                this.Value = new VelviNix.HBlock(hblockGoo.Value);
        }

        /// <summary>
        /// Запрос bounding box для плавного перключения видов отображения сцены
        /// </summary>
        public BoundingBox ClippingBox => Boundingbox;

        /// <summary>
        /// Запрос bounding box объекта обертки
        /// </summary>
        public override BoundingBox Boundingbox => CalulateBoundingBox();

        private BoundingBox CalulateBoundingBox()
        {
            // A missing or invalid boundary yields Unset even if levels or elements exist, so such a
            // block is left out of zoom and clipping.
            if (this.Value == null || this.Value.Boundary?.IsValid != true)
            {
                return BoundingBox.Unset;
            }

            var corners = new List<Point3d>();

            // The plane origin counts only when the plane is valid, so an unset plane does not
            // stretch the box.
            if (this.Value.Plane.IsValid)
            {
                corners.Add(this.Value.Plane.Origin);
            }

            // Measured on a duplicate of the boundary, using Rhino's fast estimate.
            BoundingBox bb = this.Value.Boundary.DuplicateCurve().GetBoundingBox(false);
            corners.AddRange(bb.GetCorners());

            // Only the first level is checked. Once it has a layout with a boundary, every level's
            // GH_Level box is added, including the 1-unit box around the origin of any level that
            // has no layout.
            if (this.Value.Levels != null && this.Value.Levels.Any() &&
                this.Value.Levels[0].FloorLayout != null && this.Value.Levels[0].FloorLayout.Boundary != null)
            {
                foreach (var level in this.Value.Levels)
                {
                    bb = new GH_Level(level).Boundingbox;
                    corners.AddRange(bb.GetCorners());
                }
            }
            else
            {
                // Otherwise one point is added above the boundary start at the estimated height,
                // giving the box its vertical extent. With TotalFloors 1, that point is (0 × 3300
                // + 5500) + 1700 = 7200 up.
                var modelHeight = ((this.Value.TotalFloors - 1) * this.defaultTypicalFloorHeight + this.defaultFirstFloorHeight) +
                                            this.defaultParapetHeight;
                Point3d startPoint = this.Value.Boundary.PointAtStart;
                var finalPoint = new Point3d(startPoint.X, startPoint.Y, startPoint.Z + modelHeight);
                corners.Add(finalPoint);
            }
            // Elements widen the box through the box each GH_Element reports.
            if(this.Value.Elements != null)
            {
                foreach(var e in this.Value.Elements)
                {
                    bb = new GH_Element(e).Boundingbox;
                    corners.AddRange(bb.GetCorners());
                }
            }
           

            if (corners.Count > 1)
            {
                return new BoundingBox(corners);
            }
            else
            {
                // This fallback returns a default-constructed box, not Unset.
                bb = new BoundingBox();
                return bb;
            }
        }

        /// <summary>
        /// Имя объекта
        /// </summary>
        public override string TypeName => "Hblock";

        /// <summary>
        /// Описание объекта
        /// </summary>
        public override string TypeDescription => "House Block";

        /// <summary>
        /// Отображение меща объекта
        /// </summary>
        /// <param name="args"></param>
        public void DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
        }

        /// <summary>
        /// Отображение линий объекта
        /// </summary>
        /// <param name="args"></param>
        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            // Floor outlines are drawn only when a boundary exists; the elements further down are
            // drawn either way.
            if (this.Value?.Boundary != null)
            {
                args.Pipeline.DrawCurve(this.Value.Boundary, args.Color);

                if (this.Value.Levels == null || this.Value.Levels.Count == 0)
                {
                    // These defaults apply for each key missing from Properties. With 3 floors and
                    // no properties, outlines sit at 0, 5000, 10000 and 15000, the technical step
                    // is skipped as 0, and the parapet lands at 20000.
                    double firstFloorHeight = 5000;
                    double typicalFloorHeight = 5000;
                    double technicalFloorHeight = 0;
                    double parapetHeight = 5000;

                    if(this.Value.Properties != null && this.Value.Properties.ContainsKey("TypicalFloorHeight"))
                    {
                        typicalFloorHeight = Convert.ToDouble(this.Value.Properties["TypicalFloorHeight"]);
                    }
                    if (this.Value.Properties != null && this.Value.Properties.ContainsKey("FirstFloorHeight"))
                    {
                        firstFloorHeight = Convert.ToDouble(this.Value.Properties["FirstFloorHeight"]);
                    }
                    if(this.Value.Properties != null && this.Value.Properties.ContainsKey("TechnicalFloorHeight"))
                    {
                        technicalFloorHeight = Convert.ToDouble(this.Value.Properties["TechnicalFloorHeight"]);
                    }
                    if (this.Value.Properties != null && this.Value.Properties.ContainsKey("ParapetHeight"))
                    {
                        parapetHeight = Convert.ToDouble(this.Value.Properties["ParapetHeight"]);
                    }
                    DrawFloors(args, this.Value.Boundary.DuplicateCurve(), this.Value.TotalFloors, firstFloorHeight, typicalFloorHeight, technicalFloorHeight, parapetHeight);
                }
                else
                {
                    // The stored boundary is never moved: each level without a layout draws its
                    // own shifted duplicate.
                    Curve crv = this.Value.Boundary;
                    double z = 0;
                    foreach (var level in this.Value.Levels)
                    {
                        // A level with a layout draws that layout placed on the level's plane, and
                        // its Height is not added to z.
                        if (level.FloorLayout != null)
                        {
                            var glvl = new GH_Level(level);
                            glvl.DrawViewportWires(args);
                        }
                        else
                        {
                            // Height is added before drawing. With two bare levels of 3000, copies
                            // appear 3000 and 6000 above the boundary, which was already drawn at
                            // its own height.
                            z += level.Height;
                            Transform xf = Rhino.Geometry.Transform.Translation(new Vector3d(0, 0, z));
                            Curve c = crv.DuplicateCurve();
                            c.Transform(xf);
                            args.Pipeline.DrawCurve(c, args.Color);
                        }
                    }
                    // The parapet outline goes at z plus the parsed ParapetHeight; a missing,
                    // empty or unparsable value draws nothing more.
                    if (this.Value.Properties?.TryGetValue(key: "ParapetHeight", out string height) == true)
                    {
                        if (!string.IsNullOrEmpty(height) && double.TryParse(height, out double parapet))
                        {
                            z += parapet;
                            Transform xf = Rhino.Geometry.Transform.Translation(new Vector3d(0, 0, z));
                            Curve c = crv.DuplicateCurve();
                            c.Transform(xf);
                            args.Pipeline.DrawCurve(c, args.Color);
                        }
                    }
                }
            }

            if (this.Value?.Elements != null)
            {
                foreach (var el in this.Value.Elements)
                {
                    GH_Element gel = new GH_Element(el);
                    gel.DrawViewportWires(args);
                }
            }
        }

        /// <summary>
        /// Moves crv in place and draws each step, so callers must pass a copy. With first 5500,
        /// typical 3300 and 2 floors, outlines are drawn at 0, 5500, 8800, then the parapet on
        /// top.
        /// </summary>
        static void DrawFloors(GH_PreviewWireArgs args, Curve crv, int totalFloors, double firstFl, double typeFl, double techFl, double parapet)
        {
            args.Pipeline.DrawCurve(crv, args.Color);

            // Zero floors draw only the base outline. A negative count still draws the first
            // floor, any technical floor and the parapet, because the loop simply does not run.
            if (totalFloors == 0)
            {
                return;
            }
            else
            {
                // The first floor takes firstFl, every floor above it typeFl.
                crv.Translate(0, 0, firstFl);
                args.Pipeline.DrawCurve(crv, args.Color);
                for (int i = 1; i < totalFloors; i++)
                {
                    crv.Translate(0, 0, typeFl);
                    args.Pipeline.DrawCurve(crv, args.Color);
                }

                // A technical height of 0 adds no outline, so the parapet sits directly on the
                // last floor drawn.
                if (techFl != 0)
                {
                    crv.Translate(0, 0, techFl);
                    args.Pipeline.DrawCurve(crv, args.Color);
                }

                crv.Translate(0, 0, parapet);
                args.Pipeline.DrawCurve(crv, args.Color);
            }
        }

        /// <summary>
        /// Дублирование геометрии и обертки
        /// </summary>
        /// <returns></returns>
        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_HBlock(this);
        }


        /// <summary>
        /// Запрос bounding box объекта
        /// </summary>
        /// <param name="xform"></param>
        /// <returns></returns>
        public override BoundingBox GetBoundingBox(Transform xform)
        {
            // A full copy is transformed, including levels, windows, facades and elements, only to
            // measure it; a null Value gives Unset.
            return Transform(xform)?.Boundingbox ?? BoundingBox.Unset;
        }

        /// <summary>
        /// Морфинг, необходим для работы компонентов, вызывающих всплывающее окно
        /// </summary>
        /// <param name="xmorph"></param>
        /// <returns></returns>
        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {

            return new GH_HBlock(this);
        }

        /// <summary>
        /// Запрос текстового представления объекта
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A null Value still yields the label, followed by an empty id.
            return $"Секция {this.Value?.Id}";
        }

        /// <summary>
        /// Трансформация объекта обертки
        /// </summary>
        /// <param name="xform"></param>
        /// <returns></returns>
        public override IGH_GeometricGoo Transform(Transform xform)
        {
            if (this.Value == null)
            {
                return null;
            }

            VelviNix.HBlock htransform = new VelviNix.HBlock(this.Value);

            // Plane is a struct, so it is transformed as a local and assigned back.
            Plane pl = htransform.Plane;
            pl.Transform(xform);
            htransform.Plane = pl;

            if (htransform.Boundary != null)
            {
                // The boundary is duplicated before transforming, so the curve held by this.Value
                // is not modified here.
                Curve c = htransform.Boundary.DuplicateCurve();
                c.Transform(xform);
                htransform.Boundary = c;
            }

            // Nested lists are read from the source block, and each item is transformed through
            // its own wrapper; GH_Level also carries each level's floor layout along. A null or
            // empty list keeps whatever the copy already holds.
            if (this.Value.Levels != null && this.Value.Levels.Any())
            {
                List<Level> levels = new List<Level>();
                foreach (var l in this.Value.Levels)
                {
                    var glvl = new GH_Level(l).Transform(xform) as GH_Level;
                    levels.Add(glvl.Value);
                }
                htransform.Levels = levels;
            }

            if (this.Value.Windows != null && this.Value.Windows.Any())
            {
                List<Window> windows = new List<Window>();
                foreach (var w in this.Value.Windows)
                {
                    var gw = new GH_Window(w).Transform(xform) as GH_Window;
                    windows.Add(gw.Value);
                }
                htransform.Windows = windows;
            }

            if (this.Value.Facades != null && this.Value.Facades.Any())
            {
                List<Facade> facades = new List<Facade>();
                foreach (var f in this.Value.Facades)
                {
                    var gf = new GH_Facade(f).Transform(xform) as GH_Facade;
                    facades.Add(gf.Value);
                }
                htransform.Facades = facades;
            }
            if(this.Value.Elements != null && this.Value.Elements.Any())
            {
                List<Element> elements = new List<Element>();
                foreach(var el in this.Value.Elements)
                {
                    var gel = new GH_Element(el).Transform(xform) as GH_Element;
                    elements.Add(gel.Value);
                }
                htransform.Elements = elements;
            }
            return new GH_HBlock(htransform);
        }
    }
}
