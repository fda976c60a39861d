/*
 * Parses a level code string into a block type, a block size and a list of placed cell containers.
 * It then works out each container's origin around the block from the window counts of the
 * containers placed before it. Origins depend on the order of codes in the string, because running
 * counters move along the top, the left, the bottom and the right as each container is placed.
 * Corner blocks whose size ends with R are laid out mirrored on a copy and then mirrored back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelviNix.Kvartirografiya {
    public class SimpleLevelCode {
        public List<PlacedCellsContainer> PlacedCellsContainers { get; set; } = null;
        public string HBlockSize { get; set; }

        public HBlockType HBlockType { get; set; }

        enum HblockSide { None, Bottom, Left, Top, Right };

        public SimpleLevelCode() { }
        /// <summary>
        /// Expects the form type_size:code,code,... The part before the first underscore must be an
        /// exact HBlockType name, or an ArgumentException is thrown. A string with no colon throws
        /// IndexOutOfRangeException when the code list is read.
        /// </summary>
        public SimpleLevelCode(string simpleLevelCode) {
            var strAr1 = simpleLevelCode.Split(':');
            var startStr = strAr1[0].Split('_');
            var hblockType = startStr[0];
            this.HBlockSize = startStr[1];

            if (Enum.IsDefined(typeof(HBlockType), hblockType)) {
                this.HBlockType = (HBlockType)Enum.Parse(typeof(HBlockType), hblockType);
            } else {
                throw new ArgumentException("Неправильный LevelCode. Нет типа секции " + hblockType);
            }

            PlacedCellsContainers = strAr1[1].Split(',').Select(c => new PlacedCellsContainer(c)).ToList();

            SetAptCoordinates(this.PlacedCellsContainers.Select(a => a.CellsContainer).ToList(),
                                this.HBlockSize,
                                this.HBlockType);
        }

        /// <summary>
        /// Copies containers and their origins deeply; a null source leaves an empty instance with
        /// a null container list.
        /// </summary>
        public SimpleLevelCode(SimpleLevelCode other) {
            if (other == null)
                return;

            if(other.PlacedCellsContainers != null) {
                this.PlacedCellsContainers = other.PlacedCellsContainers.Select(pcc => new PlacedCellsContainer(pcc)).ToList();
            }
            this.HBlockSize = other.HBlockSize;
            this.HBlockType = other.HBlockType;
        }

        /// <summary>
        /// Sets Origin on each placed container of this instance. For a right-hand corner block it
        /// works on a flipped copy instead, and the copy's containers then replace this instance's
        /// list.
        /// </summary>
        public void SetAptCoordinates(List<CellsContainer> cellContainers, string hBlockSize, HBlockType hblockType) {

            var processedLvl = this;

            // For a right-hand corner block, the work happens on a deep copy with every container
            // flipped except LLU, so this instance's containers stay untouched until the final
            // assignment.
            if (hblockType == HBlockType.Corner && hBlockSize.EndsWith("R")) {
                var processedLvlCode = new SimpleLevelCode(this);
                foreach (var pcont in processedLvlCode.PlacedCellsContainers) {
                    if (pcont.CellsContainer.ApartmentLocation != ApartmentLocation.LLU) {
                        pcont.CellsContainer.Flip();
                    }
                }
                processedLvl = processedLvlCode;
            }

            // wy advances along the top and wx along the left. sumBottomWindowCountAll starts at
            // the full bottom width and shrinks as bottom containers are placed from the right,
            // and sumRightWindowsCount does the same on the right edge.
            var wy = 0;
            var sumBottomWindowCountAll = processedLvl.PlacedCellsContainers.Sum(c => c.CellsContainer.BottomWindowsCount);
            var wx = 0;
            var sumRightWindowsCount = processedLvl.PlacedCellsContainers.Sum(c => c.CellsContainer.RightWindowsCount);
            // Every block type except Tower gets 3 added to the right-hand count before placement
            // starts.
            if (hblockType != HBlockType.Tower) {
                sumRightWindowsCount += 3;
            }

            var copyHblockType = processedLvl.HBlockType;
            foreach (var placedCont in processedLvl.PlacedCellsContainers) {
                var cont = placedCont.CellsContainer;

                if (cont.ApartmentLocation == ApartmentLocation.CL) {
                    placedCont.Origin = new ContainerOrigin(0, 0, HorizontalSizeAnchor.Bottom, VerticalSizeAnchor.Left);
                    wy += cont.TopWindowsCount;
                } else if (cont.ApartmentLocation == ApartmentLocation.CLD) {
                    placedCont.Origin = new ContainerOrigin(0, 0, HorizontalSizeAnchor.Bottom, VerticalSizeAnchor.Left);
                } else if (cont.ApartmentLocation == ApartmentLocation.CLU) {
                    placedCont.Origin = new ContainerOrigin(0, 3, HorizontalSizeAnchor.Top, VerticalSizeAnchor.Left);
                    wy += cont.TopWindowsCount;
                } else if (cont.ApartmentLocation == ApartmentLocation.CR) {
                    placedCont.Origin = new ContainerOrigin(sumBottomWindowCountAll, 0, HorizontalSizeAnchor.Bottom, VerticalSizeAnchor.Right);
                    sumBottomWindowCountAll -= cont.BottomWindowsCount;
                } else if (cont.ApartmentLocation == ApartmentLocation.CRU) {
                    wy += cont.TopWindowsCount;
                    placedCont.Origin = new ContainerOrigin(wy, 3, HorizontalSizeAnchor.Top, VerticalSizeAnchor.Right);
                } else if (cont.ApartmentLocation == ApartmentLocation.CRD) {
                    placedCont.Origin = new ContainerOrigin(sumBottomWindowCountAll, 0, HorizontalSizeAnchor.Bottom, VerticalSizeAnchor.Right);
                    sumBottomWindowCountAll -= cont.BottomWindowsCount;
                } else if (cont.ApartmentLocation == ApartmentLocation.MD) {
                    sumBottomWindowCountAll -= cont.BottomWindowsCount;
                    placedCont.Origin = new ContainerOrigin(sumBottomWindowCountAll, 0, HorizontalSizeAnchor.Bottom, VerticalSizeAnchor.Right);
                } else if (cont.ApartmentLocation == ApartmentLocation.MU || cont.ApartmentLocation == ApartmentLocation.LLU) {
                    placedCont.Origin = new ContainerOrigin(wy, sumRightWindowsCount, HorizontalSizeAnchor.Top, VerticalSizeAnchor.Right);
                    wy += cont.TopWindowsCount;
                } else if (cont.ApartmentLocation == ApartmentLocation.BL || cont.ApartmentLocation == ApartmentLocation.ML) {
                    placedCont.Origin = new ContainerOrigin(0, wx, HorizontalSizeAnchor.Bottom, VerticalSizeAnchor.Left);
                    wx += cont.LeftWindowsCount;
                } else if (cont.ApartmentLocation == ApartmentLocation.MR) {
                    sumRightWindowsCount -= cont.RightWindowsCount;
                    placedCont.Origin = new ContainerOrigin(sumBottomWindowCountAll, sumRightWindowsCount, HorizontalSizeAnchor.Bottom, VerticalSizeAnchor.Right);
                } else if (cont.ApartmentLocation == ApartmentLocation.TL) {
                    wx += cont.LeftWindowsCount;
                    placedCont.Origin = new ContainerOrigin(wy, wx, HorizontalSizeAnchor.Top, VerticalSizeAnchor.Left);
                    wy += cont.TopWindowsCount;
                } else if (cont.ApartmentLocation == ApartmentLocation.BR) {
                    placedCont.Origin = new ContainerOrigin(sumBottomWindowCountAll, 0, HorizontalSizeAnchor.Bottom, VerticalSizeAnchor.Right);
                    sumBottomWindowCountAll -= cont.BottomWindowsCount;
                } else if (cont.ApartmentLocation == ApartmentLocation.TR) {
                    wy += cont.TopWindowsCount;
                    placedCont.Origin = new ContainerOrigin(wy, sumRightWindowsCount, HorizontalSizeAnchor.Top, VerticalSizeAnchor.Right);
                    sumRightWindowsCount -= cont.RightWindowsCount;
                } else if (cont.ApartmentLocation == ApartmentLocation.TLW) {
                    wx += cont.LeftWindowsCount;
                    placedCont.Origin = new ContainerOrigin(0, wx, HorizontalSizeAnchor.Top, VerticalSizeAnchor.Left);
                    sumRightWindowsCount -= cont.RightWindowsCount;
                    wy += 3;
                }
            }

            // Mirrors the computed layout back: each container is flipped and X is measured from
            // the opposite end of the total bottom or top window count. MD and MU also subtract
            // their own width, so in the example above MD goes from 0 to 5 - 0 - 3 = 2 and BR goes
            // from 5 to 0.
            if (copyHblockType == HBlockType.Corner && hBlockSize.EndsWith("R")) {
                var totalBottomWindows = processedLvl.PlacedCellsContainers.Sum(c => c.CellsContainer.BottomWindowsCount);
                var totalTopWindows = processedLvl.PlacedCellsContainers.Sum(c => c.CellsContainer.TopWindowsCount);

                for (var i = 0; i < processedLvl.PlacedCellsContainers.Count; i++) {
                    processedLvl.PlacedCellsContainers[i].CellsContainer.Flip();
                    var origin = processedLvl.PlacedCellsContainers[i].Origin;

                    if (origin.HorizontalSizeAnchor == HorizontalSizeAnchor.Bottom) {
                        origin.X = totalBottomWindows - origin.X;

                        if (processedLvl.PlacedCellsContainers[i].CellsContainer.ApartmentLocation == ApartmentLocation.MD) {
                            origin.X -= processedLvl.PlacedCellsContainers[i].CellsContainer.BottomWindowsCount;
                        }
                    } else if (origin.HorizontalSizeAnchor == HorizontalSizeAnchor.Top) {
                        origin.X = totalTopWindows - origin.X;

                        if (processedLvl.PlacedCellsContainers[i].CellsContainer.ApartmentLocation == ApartmentLocation.MU) {
                            origin.X -= processedLvl.PlacedCellsContainers[i].CellsContainer.TopWindowsCount;
                        }
                    }

                    // Left and Right vertical anchors swap as in PlacedAptContainer.Flip.
                    if (origin.VerticalSizeAnchor == VerticalSizeAnchor.Left) {
                        origin.VerticalSizeAnchor = VerticalSizeAnchor.Right;
                    } else if (origin.VerticalSizeAnchor == VerticalSizeAnchor.Right) {
                        origin.VerticalSizeAnchor = VerticalSizeAnchor.Left;
                    }
                }
                // Only at this point does this instance receive the copy's containers, with their
                // mirrored origins.
                this.PlacedCellsContainers = processedLvl.PlacedCellsContainers;
            }
        }
    }
}
