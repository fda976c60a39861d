using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using System.Linq;
using Rhino.Commands;

namespace Jaldeza.Utility
{
    /// <summary>
    /// Компонент реакции на события с объектами. 
    /// Позволяет обновлять связанные объекты при внесении изменений. 
    /// Например, при выделении, перемещении, удалении геометрии.
    /// </summary>
    public class SelectionListener_Component : GH_Component
    {
        /// <summary>
        /// Handlers reuse these fields between solves, so they hold the filters and the document
        /// from the latest run.
        /// </summary>
        GH_Document ghDocument;
        List<int> layerIndexes;
        List<ObjectType> types;
        RhinoDoc activeDoc;
        List<Guid> selectedGuids;
        /// <summary>
        /// Set only when a filtered selection is found, and cleared by deselect-all or delete;
        /// selection handlers recompute only while it is set.
        /// </summary>
        bool currentlySelected;

        /// <summary>
        /// Уникальный Id компонента.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("0FF8B788-E25D-4A63-AB36-D646F5BCFD0B"); }
        }

        /// <summary>
        /// Инициализация компонента.
        /// </summary>
        public SelectionListener_Component()
          : base("Selection Listener", "SelLis", "Подписывается на события выделения и трансформации объектов в райно", "Jaldeza-new", "Utility")
        { }

        /// <summary>
        /// Определение входов.
        /// </summary>
        /// <param name="pManager">IO менеджер компонента GH.</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Layers", "L", "Слои объектов. \"*\" или пустое поле означет, что будет реагировать на все слои",
                GH_ParamAccess.list, "*");
            pManager.AddTextParameter("Types", "T", "Типы объектов. \"*\" или пустое поле означет, что будет реагировать на все типы объектов",
                GH_ParamAccess.list, "*");
            pManager.AddBooleanParameter("Listen", "Go", "Подписаться на события.", GH_ParamAccess.item, false);

            //Параметры могут быть пустыми
            pManager[0].Optional = true;
            pManager[1].Optional = true;
        }

        /// <summary>
        /// Определение выходов.
        /// </summary>
        /// <param name="pManager">IO менеджер компонента GH.</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Guids", "G", "Guids объектов, которые сработали.", GH_ParamAccess.list);
        }

        /// <summary>
        /// Логика выполнения компонента.
        /// </summary>
        /// <param name="DA">DataAccess компонента GH.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<string> layers = new List<string>();
            List<string> typeStrings = new List<string>();
            bool go = false;

            // Optional lists may come in empty, which works the same as "*": no filter.
            DA.GetDataList(0, layers);
            DA.GetDataList(1, typeStrings);

            activeDoc = RhinoDoc.ActiveDoc;

            //Инициализируем список при первом запуске
            if (selectedGuids == null)
                selectedGuids = new List<Guid>();

            ghDocument = OnPingDocument();

            layerIndexes = new List<int>();
            foreach (string name in layers)
            {
                // "*" anywhere in the list drops all layers added so far and turns off the layer
                // filter.
                if (name == "*")
                {
                    layerIndexes = new List<int>();
                    break;
                }
                Layer layer = activeDoc.Layers.FindName(name);
                if (layer != null)
                    layerIndexes.Add(layer.Index);
                else
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Слой " + name + " не найден!");
            }

            types = new List<ObjectType>();
            foreach (string name in typeStrings)
            {
                if (name == "*")
                {
                    // As with layers, "*" clears the list and accepts every object type.
                    types = new List<ObjectType>();
                    break;
                }
                ObjectType type;
                // An unknown type name only gives a warning and is skipped.
                if (Enum.TryParse(name, out type))
                    types.Add(type);
                else
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Типа " + name + " не существует!");
            }

            DA.GetData(2, ref go);
            // Turning Listen off drops all handlers, so no further scheduled solves come from
            // Rhino events.
            if (!go)
            {
                //при выключении компонента, отписываемся от событий.
                UnsubscribeAll();
                return;
            }

            //Если флаг ок, подписываемся
            Subscribe();
            DA.SetDataList(0, selectedGuids.Select(g => g.ToString()));
        }

        /// <summary>
        /// Подписывается на события райно, которые нам нужны.
        /// </summary>
        void Subscribe()
        {
            // Removing first prevents double handlers on repeated solves, since each solve with
            // Listen on subscribes again.
            UnsubscribeAll();

            RhinoDoc.DeleteRhinoObject += OnDeleteObject;
            RhinoDoc.SelectObjects += OnSelectObjects;
            RhinoDoc.DeselectObjects += OnSelectObjects;
            RhinoDoc.BeforeTransformObjects += OnTransform;
            RhinoDoc.DeselectAllObjects += OnDeselectAllObjects;
            Command.UndoRedo += OnUndoRedo;
        }

        /// <summary>
        /// Отписываемся от всех событий райно.
        /// </summary>
        void UnsubscribeAll()
        {
            RhinoDoc.SelectObjects -= OnSelectObjects;
            RhinoDoc.DeselectObjects -= OnSelectObjects;
            RhinoDoc.BeforeTransformObjects -= OnTransform;
            RhinoDoc.DeselectAllObjects -= OnDeselectAllObjects;
            RhinoDoc.DeleteRhinoObject -= OnDeleteObject;
            Command.UndoRedo -= OnUndoRedo;
        }

        /// <summary>
        /// Срабатывает при выделении объектов.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры объекта, к которому применилось событие.</param>
        void OnSelectObjects(object sender, RhinoObjectSelectionEventArgs e)
        {
            selectedGuids = GetSelectedObjects();

            // A 5 ms scheduled solve is used instead of recomputing inside the Rhino event.
            if (currentlySelected)
                ghDocument.ScheduleSolution(5, UpdateComponent);
        }

        /// <summary>
        /// Срабатывает при снятии выделения со всех объектов.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры объекта, к которому применилось событие.</param>
        void OnDeselectAllObjects(object sender, RhinoDeselectAllObjectsEventArgs e)
        {
            selectedGuids.Clear();
            if (currentlySelected)
            {
                currentlySelected = false;
                ghDocument.ScheduleSolution(5, UpdateComponent);
            }
        }

        /// <summary>
        /// Срабатывает при удалении объекта.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры объекта, к которому применилось событие.</param>
        void OnDeleteObject(object sender, RhinoObjectEventArgs e)
        {
            // Handlers are dropped and selection is re-read on idle, after the delete has
            // finished.
            if (currentlySelected)
            {
                currentlySelected = false;
                UnsubscribeAll();
                RhinoApp.Idle += OnRhinoIdleRecompute;
            }

        }

        /// <summary>
        /// Срабатывает при перемещении объектов.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры объекта, к которому применилось событие.</param>
        void OnTransform(object sender, RhinoTransformObjectsEventArgs e)
        {
            // Handlers stay off while objects move and come back on idle, so the move does not
            // raise selection events that trigger solves.
            UnsubscribeAll();
            RhinoApp.Idle += OnRhinoIdle;
        }

        /// <summary>
        /// Срабатывает при срабатывании событий Undo/Redo.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры объекта, к которому применилось событие.</param>
        void OnUndoRedo(object sender, UndoRedoEventArgs e)
        {
            // Only the start of undo or redo drops handlers; the recompute waits until idle, after
            // the document has changed.
            if (e.IsBeginUndo || e.IsBeginRedo)
            {
                UnsubscribeAll();
                RhinoApp.Idle += OnRhinoIdleRecompute;
            }
        }

        /// <summary>
        /// На всякий случай переподписываемся на события во время простоя.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры объекта, к которому применилось событие.</param>
        void OnRhinoIdle(object sender, EventArgs e)
        {
            // Removes itself first so it runs once for each transform.
            RhinoApp.Idle -= OnRhinoIdle;
            Subscribe();
        }

        /// <summary>
        /// Во время простоя обновляем список выделенных объектов и пересчитываем решение.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры объекта, к которому применилось событие.</param>
        void OnRhinoIdleRecompute(object sender, EventArgs e)
        {
            // One-shot handler: removes itself, then refreshes the selection and schedules a
            // solve.
            RhinoApp.Idle -= OnRhinoIdleRecompute;
            selectedGuids = GetSelectedObjects();
            ghDocument.ScheduleSolution(5, UpdateComponent);
        }

        /// <summary>
        /// Пересчитывает текущее решение.
        /// </summary>
        /// <param name="doc">Ссылка на текущий документ Grasshopper</param>
        void UpdateComponent(GH_Document doc)
        {
            // Expiring with recompute reruns SolveInstance, which outputs selectedGuids.
            ExpireSolution(true);
        }

        /// <summary>
        /// Возвращает Guids выделенных объектов.
        /// </summary>
        List<Guid> GetSelectedObjects()
        {
            List<Guid> ids = new List<Guid>();

            // Selected objects are kept only when they pass both filters; an empty filter list
            // lets everything through.
            foreach (RhinoObject ob in activeDoc.Objects.GetSelectedObjects(false, false))
            {
                if (layerIndexes.Any() && !layerIndexes.Contains(ob.Attributes.LayerIndex))
                { continue; }
                if (types.Any() && !types.Contains(ob.ObjectType))
                { continue; }

                ids.Add(ob.Id);
            }

            // Finding nothing leaves currentlySelected unchanged rather than clearing it.
            if (ids.Any())
                currentlySelected = true;

            return ids;
        }
    }
}
