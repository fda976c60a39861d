using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System.Collections.Generic;
using VelviNix;

namespace Jaldeza.Goo
{
    /// <summary>
    /// Обертка для объекта типового уровня здания
    /// </summary>
    public class GH_Level : GH_GeometricGoo<VelviNix.Level>, IGH_PreviewData
    {
        /// <summary>
        /// Пустой конструктор
        /// </summary>
        public GH_Level() { }

        /// <summary>
        /// Конструктор со внешней логикой
        /// </summary>
        /// <param name="lvl"></param>
        public GH_Level(VelviNix.Level lvl)
        {
            this.Value = lvl;
        }

        /// <summary>
        /// Конструктор из другого объекта
        /// </summary>
        /// <param name="lvlGoo"></param>
        public GH_Level(GH_Level lvlGoo)
        {
            if (lvlGoo == null)
            {
                return;
            }
            this.Value = new VelviNix.Level(lvlGoo.Value);
        }

        /// <summary>
        /// Запрос bounding box объекта
        /// </summary>
        public override BoundingBox Boundingbox => CalulateBoundingBox();

        private BoundingBox CalulateBoundingBox()
        {
            if (this.Value == null)
            {
                return BoundingBox.Unset;
            }
            if (this.Value.FloorLayout != null)
            {
                // The layout box is measured once placed on the level plane, as it is drawn.
                return PlaceFloorLayoutToLevelCoordinates().Boundingbox;
            }
            else
            {
                // With no layout, a 2-unit cube centred on the plane origin keeps the level
                // visible for zoom and clipping.
                BoundingBox bbox = new BoundingBox(this.Value.Plane.Origin, this.Value.Plane.Origin);
                bbox.Inflate(1);
                return bbox;
            }
        }

        /// <summary>
        /// Имя объекта
        /// </summary>
        public override string TypeName => "Level";

        /// <summary>
        /// Описание объекта
        /// </summary>
        public override string TypeDescription => "Level";


        /// <summary>
        /// Запрос bounding box для плавного перключения видов отображения сцены
        /// </summary>
        public BoundingBox ClippingBox => Boundingbox;

        /// <summary>
        /// Дублирование объекта и его обертки
        /// </summary>
        /// <returns></returns>
        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_Level(this);
        }


        /// <summary>
        /// Запрос bounding box объекта
        /// </summary>
        /// <param name="xform"></param>
        /// <returns></returns>
        public override BoundingBox GetBoundingBox(Transform xform)
        {
            return Transform(xform)?.Boundingbox ?? BoundingBox.Unset;
        }

        /// <summary>
        /// Морфинг, необходим для работы компонентов, вызывающих всплывающее окно
        /// </summary>
        /// <param name="xmorph"></param>
        /// <returns></returns>
        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            // The morph is ignored; a plain copy is returned.
            return new GH_Level(this);
        }

        /// <summary>
        /// Запрос текстового представления объекта
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (this.Value == null)
            {
                return string.Empty;
            }

            if (this.Value.Id == null)
            {
                return "Уровень";
            }

            return $"Уровень {this.Value.Id}";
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

            // Only the plane and the floor layout are transformed; other level data is copied as
            // it is.
            Level ltransform = new VelviNix.Level(this.Value);


            Plane plane = ltransform.Plane;
            plane.Transform(xform);
            ltransform.Plane = plane;

            if (ltransform.FloorLayout != null)
            {
                var ggeo = new GH_FloorLayout(ltransform.FloorLayout).Transform(xform) as GH_FloorLayout;
                ltransform.FloorLayout = ggeo.Value;
            }
            return new GH_Level(ltransform);
        }

        /// <summary>
        /// Отображение линий объекта
        /// </summary>
        /// <param name="args"></param>
        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            if (this.Value == null || this.Value.FloorLayout == null)
            {
                return;
            }

            GH_FloorLayout gfl = new GH_FloorLayout(this.Value.FloorLayout);
            // Maps the layout from its own plane onto the level plane, as
            // PlaceFloorLayoutToLevelCoordinates does.
            var tempXform = Rhino.Geometry.Transform.PlaneToPlane(this.Value.FloorLayout.Plane, this.Value.Plane);
            (gfl.Transform(tempXform) as GH_FloorLayout).DrawViewportWires(args);
        }

        /// <summary>
        /// Отображение меша объекта
        /// </summary>
        /// <param name="args"></param>
        void IGH_PreviewData.DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
        }

        /// <summary>
        /// Запрос геометрии блоков помещений в координатной системе уровня (перевод из МПУ в МСК)
        /// </summary>
        /// <returns></returns>
        public List<GH_AptGeometry> PlaceApartmentGeometryToLevelCoordinates()
        {
            // Returns null, not an empty list, when there is no layout or no apartments;
            // apartments without geometry are skipped.
            List<GH_AptGeometry> result = new List<GH_AptGeometry>();

            var gfl = PlaceFloorLayoutToLevelCoordinates();

            if(gfl == null || gfl.Value.Apartments == null)
            {
                return null;
            }

            foreach(var apt in gfl.Value.Apartments)
            {
                if(apt.AptGeometry != null)
                {
                    // Maps each apartment geometry from its own plane onto the apartment plane,
                    // after the layout has been placed on the level.
                    var fromMPU = Rhino.Geometry.Transform.PlaneToPlane(apt.AptGeometry.Plane, apt.Plane);
                    GH_AptGeometry placedAptGeometry =  new GH_AptGeometry(apt.AptGeometry).Transform(fromMPU) as GH_AptGeometry;
                    result.Add(placedAptGeometry);
                }
            }

            return result;
        }


        /// <summary>
        /// Запрос геометрии этажа в координатной системе уровня (из МПУ в МСК)
        /// </summary>
        /// <returns></returns>
        public GH_FloorLayout PlaceFloorLayoutToLevelCoordinates()
        {

            if (this.Value == null)
            {
                return null;
            }

            // The level's own layout is wrapped, not a copy; Transform works on a copy of it.
            var floorLayout = this.Value.FloorLayout;

            if (floorLayout == null)
            {
                return null;
            }
            // Maps the layout plane onto the level plane, so the result is in level coordinates.
            var flToLevelXform = Rhino.Geometry.Transform.PlaneToPlane(floorLayout.Plane, this.Value.Plane);
            return new GH_FloorLayout(floorLayout).Transform(flToLevelXform) as GH_FloorLayout;
        }
    }
}
