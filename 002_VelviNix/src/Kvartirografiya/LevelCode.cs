/*
 * Parses and rebuilds level codes, which consist of a "Type_Size" header and a body of apartment
 * containers after a colon. A body containing '(' is read as ';'-separated serialized containers,
 * whose origins come from re-parsing their simple ids through SimpleLevelCode. Any other body is a
 * ','-separated simple code read directly by SimpleLevelCode. Right-hand corner codes are mirrored
 * into left-hand form before parsing and flipped back afterwards. The resulting
 * PlacedAptContainers and CellLayout feed anchor-point, level-cell and code-string output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using VelviNix.Extensions;

namespace VelviNix.Kvartirografiya
{
    public class LevelCode
    {
        public List<PlacedAptContainer> PlacedAptContainers { get; set; }

        public CellLayout CellLayout { get; set; }

        /// <summary>
        /// Создает экземпляр класса
        /// </summary>
        public LevelCode() { }

        /// <summary>
        /// Код строится по принципу: HBlockType_HblockSize:PlacedAptContainerCodes, где HBlockType секции A, B или C, HblockSize размер сеции, например Regular_05, и последоваи код 
        /// собственно квартир для конкретного этажа.
        /// </summary>
        /// <param name="levelCodeString"></param>
        public LevelCode(string levelCodeString)
        {
            if (string.IsNullOrEmpty(levelCodeString))
                throw new ArgumentException("\"levelCodeString\" не может быть неопределенным или пустым.", nameof(levelCodeString));

            // A '(' anywhere selects the full serialized format; any other string is treated as a
            // simple code.
            if (levelCodeString.Contains('('))
            {
                List<PlacedAptContainer> aptContainers = new List<PlacedAptContainer>();
                var halves = levelCodeString.Split(':');
                // Enum.Parse throws if the text before the first '_' is not an HBlockType name;
                // the second '_'-separated piece becomes the size string.
                var hblockType = (HBlockType)(Enum.Parse(typeof(HBlockType), halves[0].Split('_')[0]));

                var hblockSize = halves[0].Split('_')[1];

                foreach (var aptContainerSerializedString in halves[1].Split(';'))
                {
                    PlacedAptContainer aptContainer = new PlacedAptContainer { AptContainer = new AptContainer(aptContainerSerializedString)}; 
                    aptContainers.Add(aptContainer);
                }

                // Re-encodes the parsed containers as a simple code so SimpleLevelCode can lay
                // them out. Origins are copied back by position, so container order must be
                // preserved.
                string containersIdString = string.Join(",", aptContainers.Select(a => a.AptContainer.CellsContainer.GetSimpleId()));               

                var simleLevelCode = new SimpleLevelCode(halves[0] + ":" + containersIdString);

                for (int i = 0; i < aptContainers.Count; i++)
                {
                    aptContainers[i].Origin = simleLevelCode.PlacedCellsContainers[i].Origin;
                }

                PlacedAptContainers = aptContainers;
                CellLayout = new CellLayout(aptContainers, hblockType, hblockSize);
                return;
            }

            //примаем решение перевернуть, если найден самый правый угол в строке кода
            bool toFlip = false;
            // A header such as "Corner_3x4R" matches: the string is mirrored, parsed in that form,
            // and Flip() is applied to the parsed objects at the end.
            if (Regex.IsMatch(levelCodeString, @"Corner_\d+x\d+R"))
            {
                levelCodeString = FlipSimpleLevelCodeString(levelCodeString);
                toFlip = true;
            }

            var simpleLevelCode = new SimpleLevelCode(levelCodeString);

            List<PlacedAptContainer> apContainers = new List<PlacedAptContainer>();
            foreach (var placedCell in simpleLevelCode.PlacedCellsContainers)
            {
                PlacedAptContainer apt = new PlacedAptContainer { AptContainer = new AptContainer(placedCell.CellsContainer), Origin = placedCell.Origin };
                apContainers.Add(apt);
            }
            PlacedAptContainers = apContainers;

            // The simple path records only block type and size here; the constructor that takes a
            // CellLayout replaces this with a full copy of the given layout.
            CellLayout = new CellLayout { HblockType = simpleLevelCode.HBlockType, HblockSize = simpleLevelCode.HBlockSize };
            if (toFlip)
                Flip();
        }

        /// <summary>
        /// Mirrors every placed container together with the layout so both stay in the same
        /// orientation.
        /// </summary>
        public void Flip()
        {
            for (int i = 0; i < PlacedAptContainers.Count; i++)
            {
                PlacedAptContainers[i].Flip();
            }
            CellLayout.Flip();
        }

        /// <summary>
        /// Mirrors a simple code string. The header goes through Util.SwapChars with 'R' and 'L'.
        /// Each comma-separated entry is split at '_' into a cell code, swapped the same way unless
        /// it contains "LLU", and a window code reordered by SwapLeftAndRigthSteps.
        /// </summary>
        public static string FlipSimpleLevelCodeString(string levelCodeString)
        {
            var halves = levelCodeString.Split(':');
            var hblockCode = Util.SwapChars(halves[0], 'R', 'L');

            var codeStrings = new List<string>();

            foreach (var codeString in halves[1].Split(','))
            {
                var splittedString = codeString.Split('_');

                var cellCode = splittedString[0];
                if (!cellCode.Contains("LLU"))
                    cellCode = Util.SwapChars(splittedString[0], 'R', 'L');
                var windowCode = SwapLeftAndRigthSteps(splittedString[1]);

                codeStrings.Add(cellCode + "_" + windowCode);
            }

            return hblockCode + ":" + string.Join(",", codeStrings);
        }

        static string SwapLeftAndRigthSteps(string windowCode)
        {
            // Window codes need at least four characters: the first and third trade places and the
            // second and fourth stay, so "1203" becomes "0213".
            return string.Join("", windowCode[2], windowCode[1], windowCode[0], windowCode[3]);
        }

        public LevelCode(string simpleLevelCodeString, CellLayout cellLayout) : this(simpleLevelCodeString)
        {
            //проверим, что в levelCodeString и в сellLayout одинаковый тип блока и его размер
            if (CellLayout.HblockType != cellLayout.HblockType)
                throw new ArgumentException($"Тип секции в {nameof(LevelCode)} {CellLayout.HblockType} не совпадает с {nameof(CellLayout)} {cellLayout.HblockType}.");
            // The size also passes if it matches after R/L swapping through Util.SwapChars, so a
            // corner parsed in mirrored form still matches.
            if (CellLayout.HblockSize != cellLayout.HblockSize && Util.SwapChars(this.CellLayout.HblockSize, 'R', 'L') != cellLayout.HblockSize)
                throw new ArgumentException($"Размер секции в {nameof(LevelCode)} {CellLayout.HblockSize} не совпадает с {nameof(CellLayout)} {cellLayout.HblockSize}.");

            //подогнать в соотоветствии с размерами блока, чтобы размеры апп совпадали с тем, что передали в cellLayout
            this.CellLayout = new CellLayout(cellLayout);

            // For right-hand corners each container is mirrored, sized against a mirrored copy of
            // the layout, then mirrored back, so steps are matched in one orientation; the
            // caller's cellLayout itself is left unflipped.
            if (cellLayout.HblockType == HBlockType.Corner && cellLayout.HblockSize.Contains("R"))
            {
                CellLayout flippedLayout = new CellLayout(cellLayout);
                flippedLayout.Flip();

                foreach (var aptContainer in PlacedAptContainers)
                {
                    aptContainer.Flip();
                    aptContainer.SetAptContainerSizes(flippedLayout);
                    aptContainer.Flip();
                }
            }
            else
            {
                foreach (var aptContainer in PlacedAptContainers)
                {
                    aptContainer.SetAptContainerSizes(cellLayout);
                }
            }
        }

        /// <summary>
        /// Builds a new CellLayout and a new PlacedAptContainer per entry through their copy
        /// constructors; throws on null.
        /// </summary>
        public LevelCode(LevelCode levelCode)
        {
            if (levelCode == null)
                throw new ArgumentNullException(nameof(levelCode));

            this.CellLayout = new CellLayout(levelCode.CellLayout);

            PlacedAptContainers = levelCode.PlacedAptContainers.Select(ac => new PlacedAptContainer(ac)).ToList();
        }

        /// <summary>
        /// Uses the ':' and ';' separators that the parsing constructor splits on for the full
        /// format; returns an empty string when no containers are set.
        /// </summary>
        public string GetFullCode()
        {
            if (PlacedAptContainers == null)
                return string.Empty;

            var aptFullCodes = PlacedAptContainers.Select(ac => ac.ToString()).ToList();

            return $"{CellLayout.HblockType}_{CellLayout.HblockSize}:{(string.Join(";", (aptFullCodes)))}";
        }

        public override string ToString()
        {
            return GetFullCode();
        }

        /// <summary>
        /// Sums layout steps up to each container origin. X counts steps from the start of the
        /// list, while a negative X counts back from the end and gives a negative offset; Y sums
        /// the first Y vertical steps and Z is always 0. For example, with steps [3,3,4,4], X = 2
        /// gives 6, and X = -1 gives -4 because Skip(3) leaves [4].
        /// </summary>
        public List<Point3d> GetAptAnchorPoints()
        {
            List<Point3d> aptAnchorPoints = new List<Point3d>();

            foreach (var placedAptContainer in this.PlacedAptContainers)
            {
                HorizontalSizeAnchor horizontalSizeAnchor = placedAptContainer.Origin.HorizontalSizeAnchor;

                var x = placedAptContainer.Origin.X;

                double x1;

                if (x < 0)
                {
                    int importantOriginStep = (this.CellLayout.HorizontalStepsDic[horizontalSizeAnchor].Length + x);
                    x1 = -this.CellLayout.HorizontalStepsDic[horizontalSizeAnchor].Skip(importantOriginStep).Sum();
                    
                }
                else
                {
                    x1 = this.CellLayout.HorizontalStepsDic[horizontalSizeAnchor].Take(x).Sum();
                }

                var verticalSizeAnchor = placedAptContainer.Origin.VerticalSizeAnchor;
                var y = placedAptContainer.Origin.Y;
                var y1 = this.CellLayout.VerticalStepsDic[verticalSizeAnchor].Take(y).Sum();
                var anchorPoint = new Point3d(x1, y1, 0);
                aptAnchorPoints.Add(anchorPoint);
            }
            return aptAnchorPoints;
        }

        /// <summary>
        /// Recomputes origins by re-parsing the current simple code and assigning them to
        /// containers by position.
        /// </summary>
        internal void GenerateLevelCoordinates()
        {
            var simpleLevelCode = new SimpleLevelCode(this.GetSimpleLevelCode());
            for (var i = 0; i < simpleLevelCode.PlacedCellsContainers.Count; i++)
            {
                this.PlacedAptContainers[i].Origin = simpleLevelCode.PlacedCellsContainers[i].Origin;
            }
        }

        public string GetSimpleLevelCode()
        {
            var containerCodes = string.Join(",", this.PlacedAptContainers.Select(pc => pc.AptContainer.CellsContainer.GetSimpleId()));

            return $"{CellLayout.HblockType}_{CellLayout.HblockSize}:{containerCodes}";
        }

        /// <summary>
        /// Merges the cells of all containers into grid cells keyed by absolute coordinate, with
        /// the first cell at a coordinate fixing its step sizes. It then adds row-1 cells under
        /// each row-0 column that lacks one.
        /// </summary>
        [Obsolete("Нужно убрать или переделать")]
        public List<LevelCell> GetLevelCells()
        {
            List<LevelCell> levelCells = new List<LevelCell>();
         
            foreach (var placedAptContainer in PlacedAptContainers)
            {
                var aptContainer = placedAptContainer.AptContainer;
                var reversedVerticalSteps = new List<double>(aptContainer.VerticalSteps);
                reversedVerticalSteps.Reverse();               
                foreach (var aptCell in placedAptContainer.AptContainer.CellsContainer.Cells)
                {
                    //координаты в соответствии со смещением контейнера с квартирой.
                    var coordinates = new System.Drawing.Point(aptCell.Origin.X + placedAptContainer.Origin.X, placedAptContainer.Origin.Y + aptCell.Origin.Y);
                    var item = levelCells.Where(lc => lc.Coordinates == coordinates);
                    if (item.Any())
                    {
                        item.ToList()[0].AptCells.Add(aptCell);
                    }
                    else
                    {
                        // Indices wrap, so negative origins count from the end: with four
                        // horizontal steps, X = -1 reads index 3. Vertical steps were reversed, so
                        // Y = 0 reads the container's last vertical step.
                        var levelCell = new LevelCell { AptCells = new List<AptCell>() { aptCell }, Coordinates = coordinates, HorizontalSize = aptContainer.HorizontalSteps[(aptContainer.HorizontalSteps.Count + aptCell.Origin.X) % aptContainer.HorizontalSteps.Count], VerticalSize = reversedVerticalSteps[(reversedVerticalSteps.Count + aptCell.Origin.Y) % reversedVerticalSteps.Count] };
                        levelCells.Add(levelCell);
                    }
                }
            }

            var secondRowCells = levelCells.Where(lc => lc.Coordinates.Y == 1);

            var secondRowCellsX = secondRowCells.Select(lc => lc.Coordinates.X);

            // Filler cells get no AptCells and copy the vertical size of the first row-1 cell, so
            // at least one row-1 cell must exist whenever a row-0 column is missing from row 1.
            var firstRowNotContainingSecond = levelCells.Where(lc => lc.Coordinates.Y == 0).Where(lc => !secondRowCellsX.Contains(lc.Coordinates.X)).Select(lc => new LevelCell { Coordinates = new System.Drawing.Point(lc.Coordinates.X, 1), HorizontalSize = lc.HorizontalSize, VerticalSize = secondRowCells.FirstOrDefault().VerticalSize }).ToList();
            
            levelCells.AddRange(firstRowNotContainingSecond);


            return levelCells;
        }

        /// <summary>
        /// Swaps the list reference only; origins and CellLayout are left as they are.
        /// </summary>
        public void ReplacePlacedAptContainers(List<PlacedAptContainer> placedContainerToReplace)
        {
            PlacedAptContainers = placedContainerToReplace;
        }
    }
}
