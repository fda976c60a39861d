/*
 * Subscribes to the database's change event while Listen is true. On each solve it runs a
 * Grasshopper file through Rhino's -GrasshopperPlayer command, once for each database element that
 * is not created and has no matching 3dm file. A change event only expires the component; the next
 * solve re-reads the database in RunScript, sends the commands, marks the sent elements created
 * and outputs whether any were sent. Turning Listen off, deleting the component or closing its
 * document removes the handler, and a later listening solve adds it back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using DbConnector;
using DbConnector.Elements;
using Grasshopper.Kernel;
using Rhino;

namespace Jaldeza.Utility
{
    public class GhFacadeDatabaseListener : GH_Component
    {
       
        /// <summary>
        /// The data access of the current solve.
        /// </summary>
        private IGH_DataAccess dA;

        private string dbFilePath;
        private string rhinoFilesFolder;
        /// <summary>
        /// Filled from the second input and used only when formatting the command string in
        /// GetRhinoCommand.
        /// </summary>
        private object revitFamiliesFolder;
        /// <summary>
        /// Receives RhinoApp.RunScript's return value in RunScriptOnUI; the component's output
        /// comes from RunScript's return instead.
        /// </summary>
        private bool runScriptResult = false;

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Matches RunScriptOnUI so that method can be handed to InvokeOnUiThread together with its
        /// one string argument.
        /// </summary>
        public delegate void RhinoUIDelegate(string command);
        List<FamilyInstance> collection = new List<FamilyInstance>();
        string grasshopperFilePath= string.Empty;

        public GhFacadeDatabaseListener()
            : base("Facade DataBase", "FacDB",
                "Компонент реагирует на изменения в базе данных и выдает списки элементов, которые нужно создать.",
                "Jaldeza-new", "Utility")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("DataBase", "DB", "Database file", GH_ParamAccess.item);
            pManager.AddTextParameter("RevtiFilesFolder", "R", "Revit families folder", GH_ParamAccess.item);
            pManager.AddTextParameter("3dmFolder", "F", "3dm files folder", GH_ParamAccess.item);
            pManager.AddTextParameter("GhFile", "G", "Grasshopper file to run after event", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Listen", "L", "Listen to database changes", GH_ParamAccess.item,false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Result", "R", "Result of file execution", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            dA = da;

            dbFilePath = string.Empty;
            rhinoFilesFolder = string.Empty;
            var isListening = false;

            if (!dA.GetData(0, ref dbFilePath))
                return;

            if (!dA.GetData(1, ref revitFamiliesFolder))
            {
                return;
            }

            if (!dA.GetData(2, ref rhinoFilesFolder))
                return;

            if (!dA.GetData(3, ref grasshopperFilePath))
                return;

            dA.GetData(4, ref isListening);

            if (!isListening)
            {
                DataBase.DbChanged -= OnDbChange;
                return;
            }
                // Removing before adding keeps a single subscription, because every listening
                // solve passes here; without the removal each solve would add another handler and
                // one change would expire the component several times.
                DataBase.DbChanged -= OnDbChange;
                DataBase.DbChanged += OnDbChange;

                // The output is true only when at least one command was sent during this solve.
                dA.SetData(0,RunScript());

        }

        private bool RunScript()
        {
            var newElementsCollection = new List<FamilyInstance>();
            // Reloaded from the file on each call so Collection holds the state after the latest
            // change.
            DataBase.InitializeDataBase(new FileInfo(dbFilePath));

            collection = DataBase.Collection;
            var rhinoFileNames = Directory.GetFiles(rhinoFilesFolder)
                .Select(n => Path.GetFileName(n)).ToList();

            if (collection != null)
            {
                // ToList copies the filtered elements before the loop. Example: an element named A
                // with width 1200 and height 1500 is skipped when A_1200_1500.3dm is already in
                // the folder.
                foreach (var el in collection.Where(e =>
                    !e.IsCreated && !rhinoFileNames.Contains($"{e.Name}_{e.Width}_{e.Height}.3dm")).ToList())
                {
                    // A name with a double quote or a control character would break out of its
                    // quoted argument, so such elements are skipped and stay not created.
                    if (!IsCommandArgument(el.Name))
                        continue;
                    var command = GetRhinoCommand(el);
                    // RunScript has to run on the UI thread.
                    Rhino.RhinoApp.InvokeOnUiThread(new RhinoUIDelegate(RunScriptOnUI),command);
                    newElementsCollection.Add(el);
                    
                }

                if (newElementsCollection.Any())
                {
                    // Only elements whose command was sent are marked, so skipped ones are tried
                    // again on the next solve.
                    DataBase.MarkAsCreated(newElementsCollection);
                    return true;
                }
            }
            return false;
            
        }

        private void RunScriptOnUI(string command)
        {
            runScriptResult = RhinoApp.RunScript(command, false);
        }

        private string GetRhinoCommand(FamilyInstance element)
        {
           
            // Every value is followed by Enter to feed the command's prompts in this order: file,
            // name, width, height, families folder, 3dm folder; the paths and the name are quoted
            // so spaces in them survive.
            return string.Format("-GrasshopperPlayer \"{0}\" \"{1}\" Enter {2} Enter {3} Enter \"{4}\" Enter \"{5}\" Enter", 
                grasshopperFilePath,element.Name, element.Width, element.Height, revitFamiliesFolder , rhinoFilesFolder);
        }

        private static bool IsCommandArgument(string value)
        {
            // Null or empty passes; otherwise the value must contain no double quote and no
            // control character, so Door-1 passes and a name holding a tab fails.
            return string.IsNullOrEmpty(value) || (value.IndexOf('"') < 0 && !value.Any(char.IsControl));
        }

        protected override Bitmap Icon => null;

        public override Guid ComponentGuid => new Guid("8EF50042-95F1-4D47-B64A-3C22A0FC5C0E");

        private void OnDbChange(object sender, EventArgs e)
        {
            // The event comes outside any solve, on the watcher's thread: the component is expired
            // on the UI thread, and the new solve runs the check and sets the output.
            Rhino.RhinoApp.InvokeOnUiThread(new Action(() => ExpireSolution(true)));
        }

        public override void RemovedFromDocument(GH_Document document)
        {
            // A deleted component stops listening; put back (undo), its next solve subscribes again.
            DataBase.DbChanged -= OnDbChange;
            base.RemovedFromDocument(document);
        }

        public override void DocumentContextChanged(GH_Document document, GH_DocumentContext context)
        {
            // Only closing the document unsubscribes; other context changes leave the subscription
            // in place.
            if (context == GH_DocumentContext.Close)
                DataBase.DbChanged -= OnDbChange;
            base.DocumentContextChanged(document, context);
        }
    }
}
