/*
 * Converts an AptContainerDb record into a stored apartment container whose four sides carry
 * arrays of step lengths. The constructor copies the plain fields, then GetSteps rebuilds the side
 * steps from the comma-separated horizontal and vertical step strings and a flag mask carried in
 * the record's Id. The location code decides which sides take full step lists, which keep only
 * flagged steps, and which stay empty. FlipModuleCode cuts the module code string into rows sized
 * by the horizontal step count and reverses their order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using VelviNix.Data;
using VelviNix.Data.MongoDb;

namespace VelviNix.Kvartirografiya
{
    public class DbAptContainer : IStoreableElement<string>
    {
        public string Id { get; set; }
        public double RoomCount { get; set; }
        public string AptLocationCode { get; set; }
        public bool Euro { get; set; }
        public string Class { get; set; }
        public double Area { get; set; }
        public double[] TopSteps { get; set; }
        public double[] BottomSteps { get; set; }
        public double[] LeftSteps { get; set; }
        public double[] RightSteps { get; set; }
        public string RevitFileName { get; set; }
        public int TopWindows { get; set; }
        public int BottomWindows { get; set; }

        public DbAptContainer()
        { }
       public DbAptContainer(AptContainerDb oldDbAptContainer)
        {
            
            RoomCount = oldDbAptContainer.RoomCount;
            AptLocationCode = oldDbAptContainer.AptLocationCode;
            Euro = oldDbAptContainer.Euro;
            Class = oldDbAptContainer.Class;
            Area = oldDbAptContainer.Area;
            RevitFileName = oldDbAptContainer.RevitFileName;
            TopWindows = oldDbAptContainer.TopSteps;
            BottomWindows =oldDbAptContainer.BottomSteps;

            // Fills all four step arrays from the source record. A location code outside the
            // switch leaves each array empty rather than null.
            GetSteps(oldDbAptContainer);
            FlipModuleCode(oldDbAptContainer);
            
        }
        /// <summary>
        /// A zero in a side array marks a step whose mask flag is clear, so filtered sides stay
        /// aligned with the full step list. For example, horizontal steps 3000,3300 and a mask row
        /// of true,false give 3000,0.
        /// </summary>
        private void GetSteps(AptContainerDb oldDbAptContainer)
        {
            List<double> horizontalBase = oldDbAptContainer.HorisontalStepsString.Split(',').Select(s => Convert.ToDouble(s)).ToList();

            // The mask is the fifth underscore-separated field of the Id, with its first and last
            // characters dropped. An Id with fewer than five fields throws
            // IndexOutOfRangeException.
            string maskPart = oldDbAptContainer.Id.Split('_')[4];
            string maskBody = maskPart.Substring(1, maskPart.Length - 2);
            // Matches each run of characters that is not a comma, '[' or a capital letter. Each
            // run is read as a number, and any nonzero value becomes true.
            Regex pattern = new Regex("[^,[A-Z]+");
            MatchCollection matches = pattern.Matches(maskBody);
            List<bool> horisontalStepsMatrix = matches.Cast<Match>().Select(m => m.Value).Select(m => Convert.ToBoolean(Convert.ToDouble(m, CultureInfo.InvariantCulture))).ToList();
            // The vertical steps are reversed, as are the mask rows below, so that verticalBase[i]
            // and HouseMask[i] are read together in the side loops.
            List<double> verticalBase = oldDbAptContainer.VerticalStepsString.Split(',').Select(m => Convert.ToDouble(m)).Reverse().ToList();
            // The chunk size is flag count divided by vertical step count; for example, 6 flags
            // and 2 vertical steps give a chunk size of 3. HouseMask[row][column] is then read
            // against horizontalBase[column].
            List<List<bool>> HouseMask = Util.SplitList(horisontalStepsMatrix, horisontalStepsMatrix.Count / verticalBase.Count).ToList();
            HouseMask.Reverse();
            List<double> top = new List<double>();
            List<double> bottom = new List<double>();
            List<double> left = new List<double>();
            List<double> right = new List<double>();
            string aptType = oldDbAptContainer.AptLocationCode;
            switch (aptType)
            {
                // Left takes every vertical step. Top is filtered by mask row 0 and bottom by the
                // last row, and right stays empty.
                case "CL":
                    left = verticalBase;
                    for (int i = 0; i < horizontalBase.Count; i++)
                    {
                        if (HouseMask[0][i])
                            top.Add(horizontalBase[i]);
                        else
                            top.Add(0);
                    }
                    for (int i = 0; i < horizontalBase.Count; i++)
                    {
                        if (HouseMask[verticalBase.Count - 1][i])
                            bottom.Add(horizontalBase[i]);
                        else
                            bottom.Add(0);
                    }
                    break;
                // Mirror of CL, with the full vertical steps on the right side.
                case "CR":
                    right = verticalBase;
                    for (int i = 0; i < horizontalBase.Count; i++)
                    {
                        if (HouseMask[0][i])
                            top.Add(horizontalBase[i]);
                        else
                            top.Add(0);
                    }
                    for (int i = 0; i < horizontalBase.Count; i++)
                    {
                        if (HouseMask[verticalBase.Count - 1][i])
                            bottom.Add(horizontalBase[i]);
                        else
                            bottom.Add(0);
                    }
                    break;
                // Left and bottom take full step lists; top and right stay empty.
                case "CLD":
                    left = verticalBase;
                    bottom = horizontalBase;
                    break;
                // MD and CRD share one branch: bottom and right are full, and top and left stay
                // empty.
                case "MD":
                case "CRD":
                    bottom = horizontalBase;
                    right = verticalBase;
                    break;
                // Left and top are full, only bottom is filtered by the last mask row, and right
                // stays empty.
                case "CLU":
                    left = verticalBase;
                    top = horizontalBase;
                    for (int i = 0; i < horizontalBase.Count; i++)
                    {
                        if (HouseMask[verticalBase.Count - 1][i])
                            bottom.Add(horizontalBase[i]);
                        else
                            bottom.Add(0);
                    }
                    break;
                // Mirror of CLU, with the full vertical steps on the right side.
                case "CRU":
                    right = verticalBase;
                    top = horizontalBase;
                    for (int i = 0; i < horizontalBase.Count; i++)
                    {
                        if (HouseMask[verticalBase.Count - 1][i])
                            bottom.Add(horizontalBase[i]);
                        else
                            bottom.Add(0);
                    }
                    break;
                // Same full sides as CRU, but bottom is left empty as well as left.
                case "MU":
                    right = verticalBase;
                    top = horizontalBase;
                    break;
                // The first two horizontal steps merge into one top entry, so steps 3000,3300,2700
                // give top 6300,2700. Bottom merges the same pair when both last-row flags are
                // set, writes 0 when both are clear, and then filters the remaining columns one by
                // one.
                case "TLW":
                    top.Add(horizontalBase.Take(2).Sum());
                    top.AddRange(horizontalBase.Skip(2));
                    if (HouseMask[verticalBase.Count - 1][0] && HouseMask[verticalBase.Count - 1][1])
                        bottom.Add(horizontalBase.Take(2).Sum());
                    else if(!HouseMask[verticalBase.Count - 1][0] && !HouseMask[verticalBase.Count - 1][1])
                        bottom.Add(0);
                    for (int i = 2; i < horizontalBase.Count; i++)
                    {
                        if (HouseMask[verticalBase.Count - 1][i])
                            bottom.Add(horizontalBase[i]);
                        else
                            bottom.Add(0);
                    }
                    // Left and right keep a vertical step only when that row's first or last mask
                    // column, respectively, is set.
                    for (int i = 0; i < verticalBase.Count; i++)
                    {
                        if (HouseMask[i][0])
                            left.Add(verticalBase[i]);
                        else
                            left.Add(0);
                    }
                    for (int i = 0; i < verticalBase.Count; i++)
                    {
                        if (HouseMask[i][horizontalBase.Count - 1]) 
                            right.Add(verticalBase[i]);
                        else
                            right.Add(0);
                    }
                    break;
                // Top keeps the first two steps and merges all later ones, so 3000,3300,2700,2700
                // give 3000,3300,5400. Bottom filters the columns before the last two, then
                // applies to the last two columns the same both-set or both-clear rule used in
                // TLW.
                case "TRW":
                    top.AddRange(horizontalBase.Take(2));
                    top.Add(horizontalBase.Skip(2).Sum());
                    for (int i = 0; i < horizontalBase.Count - 2; i++)
                    {
                        if (HouseMask[verticalBase.Count - 1][i])
                            bottom.Add(horizontalBase[i]);
                        else
                            bottom.Add(0);
                    }
                    if (HouseMask[verticalBase.Count - 1][horizontalBase.Count - 1] && HouseMask[verticalBase.Count - 1][horizontalBase.Count - 2])
                        bottom.Add(horizontalBase.Skip(horizontalBase.Count - 2).Sum());
                    else if (!HouseMask[verticalBase.Count - 1][horizontalBase.Count - 1] && !HouseMask[verticalBase.Count - 1][horizontalBase.Count - 2])
                        bottom.Add(0);
                    for (int i = 0; i < verticalBase.Count; i++)
                    {
                        if (HouseMask[i][horizontalBase.Count - 1])
                            right.Add(verticalBase[i]);
                        else
                            right.Add(0);
                    }
                    for (int i = 0; i < verticalBase.Count; i++)
                    {
                        if (HouseMask[i][0])
                            left.Add(verticalBase[i]);
                        else
                            left.Add(0);
                    }
                    break;
                // The first vertical step is split into 3300 plus the remainder, so 6000 becomes
                // 3300,2700, followed by the other vertical steps unfiltered. Bottom takes the
                // first two horizontal steps as they are and filters the middle columns by mask
                // row 0. The last two columns add nothing to top or bottom.
                case "BL":
                    left.Add(3300);
                    left.Add(verticalBase[0] - 3300);
                    left.AddRange(verticalBase.Skip(1));
                    bottom.AddRange(horizontalBase.Take(2));
                    for (int i = 2; i < horizontalBase.Count - 2; i++)
                    {
                        if (HouseMask[0][i])
                            bottom.Add(horizontalBase[i]);
                        else
                            bottom.Add(0);
                    }
                    // The merged first pair goes on top only when there are more than two vertical
                    // steps. The middle columns are then filtered by the last mask row.
                    if (verticalBase.Count > 2)
                        top.Add(horizontalBase.Take(2).Sum());
                    for (int i = 2; i < horizontalBase.Count- 2; i++)
                    {
                        if (HouseMask.Last()[i])
                            top.Add(horizontalBase[i]);
                        else
                            top.Add(0); 
                    }
                    for (int i = 0; i < verticalBase.Count; i++)
                    {
                        if (HouseMask[i][horizontalBase.Count - 1])
                            right.Add(verticalBase[i]);
                        else
                            right.Add(0);
                    }
                    break;
            }
            this.LeftSteps = left.ToArray();
            this.RightSteps = right.ToArray();
            this.TopSteps = top.ToArray();
            this.BottomSteps = bottom.ToArray();
        }

        /// <summary>
        /// Rows are as long as the horizontal step count, and their order is reversed to match the
        /// reversed mask rows in GetSteps. For example, six codes over three horizontal steps give
        /// two rows, with the last row first.
        /// </summary>
        private List<List<string>> FlipModuleCode(AptContainerDb oldDbAptContainer)
        { 
            List<string> moduleBase = oldDbAptContainer.ModuleCodeString.Split(',').ToList();
            List<List<string>> moduleRows = Util.SplitList(moduleBase, oldDbAptContainer.HorisontalStepsString.Split(',').Count()).ToList();
            moduleRows.Reverse();
            return moduleRows;
        }
    }
}
