/*
 * Wraps a FloorLayout so it can travel between Grasshopper components and be previewed. The
 * bounding box comes from the layout boundary alone. Transform copies the layout and sends its
 * apartments, LLU, walls and elements through their own wrappers' Transform, so each nested part
 * is converted the same way it is converted on its own. The wire preview draws the boundary and
 * delegates to the apartment and LLU wrappers. GetBoundingBox measures a transformed copy.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;
using VelviNix;

namespace Jaldeza.Goo
{
    /// <summary>
    /// Обертка для объекта типового этажа
    /// </summary>
    public class GH_FloorLayout : GH_GeometricGoo<FloorLayout>, IGH_PreviewData
    {
        /// <summary>
        /// Пустой конструктор
        /// </summary>
        public GH_FloorLayout() { }

        /// <summary>
        /// Конструктор со внешней логикой
        /// </summary>
        /// <param name="fLayout"></param>
        public GH_FloorLayout(FloorLayout fLayout)
        {
            this.Value = fLayout;
        }

        /// <summary>
        /// Конструктор из другого объекта обертки
        /// </summary>
        /// <param name="fLayoutGoo"></param>
        public GH_FloorLayout(GH_FloorLayout fLayoutGoo)
        {
            // A null source goo leaves Value null and the wrapper empty.
            if(fLayoutGoo == null)
            {
                return;
            }
            // The layout is rebuilt through its copy constructor, so DuplicateGeometry and Morph
            // hand back a separate FloorLayout object.
            this.Value = new VelviNix.FloorLayout(fLayoutGoo.Value);
        }


        /// <summary>
        /// Запрос bounding box объекта
        /// </summary>
        public override BoundingBox Boundingbox => CalulateBoundingBox();

        /// <summary>
        /// Only the boundary sets the box; apartments, LLU, walls and elements inside it are not
        /// measured, and a missing boundary gives Unset.
        /// </summary>
        private BoundingBox CalulateBoundingBox()
        {
            if (this.Value == null)
            {
                return BoundingBox.Unset;
            }

            var corners = new List<Point3d>();
            if (this.Value == null || this.Value.Boundary == null)
            {
                return BoundingBox.Unset;
            }
            // The box is taken from a duplicate of the boundary, and false requests Rhino's fast
            // estimate rather than a tight fit.
            corners.AddRange(this.Value?.Boundary.DuplicateCurve().GetBoundingBox(false).GetCorners());
            if (corners.Count > 1)
            {
                return new BoundingBox(corners);
            }
            else
            {
                // Fallback case: the corners plus the plane origin, grown by 1 on every side. With
                // only an origin at (2,3,0), the box spans (1,2,-1) to (3,4,1).
                corners.Add(this.Value.Plane.Origin);
                var box = new BoundingBox(corners);
                box.Inflate(1);
                return box;
            }
        }

        /// <summary>
        /// Имя объекта
        /// </summary>
        public override string TypeName => "FloorLayout";

        /// <summary>
        /// Описание объекта
        /// </summary>
        public override string TypeDescription => "FloorLayout";

        /// <summary>
        /// Запрос bounding box для плавного перключения видов отображения сцены
        /// </summary>
        public BoundingBox ClippingBox => Boundingbox;


        /// <summary>
        /// Дублирование геометрии и обертки объекта
        /// </summary>
        /// <returns></returns>
        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_FloorLayout(this);
        }


        /// <summary>
        /// Запрос bounding box объекта
        /// </summary>
        /// <param name="xform"></param>
        /// <returns></returns>
        public override BoundingBox GetBoundingBox(Transform xform)
        {
            // Every nested part of the copy is transformed, even though only the boundary decides
            // the resulting box.
            return Transform(xform)?.Boundingbox ?? BoundingBox.Unset;
        }

        /// <summary>
        /// Морфинг, необходим для работы компонентов, вызывающих всплывающее окно
        /// </summary>
        /// <param name="xmorph"></param>
        /// <returns></returns>
        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return new GH_FloorLayout(this);
        }

        /// <summary>
        /// Запроса текстового представления объекта
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (this.Value != null)
            {
                return $"Геометрия этажа: {this.Value?.Id}";
            }
            return string.Empty;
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
                // A null Value returns null, which GetBoundingBox turns into Unset.
                return null;
            }

            FloorLayout flayoutTransform = new VelviNix.FloorLayout(this.Value);

            // Plane is a struct, so it is transformed as a local and written back to the copy.
            Plane plane = flayoutTransform.Plane;
            plane.Transform(xform);
            flayoutTransform.Plane = plane;

            // The copy's boundary curve is transformed in place; a null boundary is skipped.
            flayoutTransform.Boundary?.Transform(xform);

            // Apartments go one by one through GH_Apartment.Transform, and the new list replaces
            // the copy's list. A null or empty list is left untouched, and walls and elements
            // below follow the same pattern.
            if (flayoutTransform.Apartments != null && flayoutTransform.Apartments.Any())
            {
                List<Apartment> newApts = new List<Apartment>();
                foreach (var apt in flayoutTransform.Apartments)
                {
                    var gApt = new GH_Apartment(apt).Transform(xform) as GH_Apartment;
                    newApts.Add(gApt.Value);
                }
                flayoutTransform.Apartments = newApts;
            }

            if (flayoutTransform.LLU != null)
            {
                // The single LLU is transformed through its own wrapper and written back to the
                // copy.
                var gLLu = new GH_LLU(flayoutTransform.LLU).Transform(xform) as GH_LLU;
                flayoutTransform.LLU = gLLu.Value;
            }

            if (flayoutTransform.Walls != null && flayoutTransform.Walls.Any())
            {
                List<Wall> newWalls = new List<Wall>();
                foreach (var wall in flayoutTransform.Walls)
                {
                    var gWall = new GH_Wall(wall).Transform(xform) as GH_Wall;
                    newWalls.Add(gWall.Value);
                }
                flayoutTransform.Walls = newWalls;
            }

            if (flayoutTransform.Elements != null && flayoutTransform.Elements.Any())
            {
                List<Element> newElements = new List<Element>();
                foreach (var element in flayoutTransform.Elements)
                {
                    var gElement = new GH_Element(element).Transform(xform) as GH_Element;
                    newElements.Add(gElement.Value);
                }
                flayoutTransform.Elements = newElements;
            }

            return new GH_FloorLayout(flayoutTransform);
        }

        /// <summary>
        /// Отображение линий объекта
        /// </summary>
        /// <param name="args"></param>
        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            // Draws the boundary, then each apartment's and the LLU's own wire preview; walls and
            // elements are not drawn here.
            if (this.Value == null)
            {
                return;
            }

            if (this.Value.Boundary != null)
            {
                args.Pipeline.DrawCurve(this.Value.Boundary, args.Color);
            }

            if (this.Value.Apartments != null)
            {
                foreach (var a in this.Value.Apartments)
                {
                    GH_Apartment apt = new GH_Apartment(a);
                    apt.DrawViewportWires(args);
                }
            }

            if (this.Value.LLU != null)
            {
                GH_LLU llu = new GH_LLU(this.Value.LLU);
                llu.DrawViewportWires(args);
            }
        }

        /// <summary>
        /// Отображение меша объекта
        /// </summary>
        /// <param name="args"></param>
        void IGH_PreviewData.DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
        }
    }
}
