/*
 * Pairs an apartment container with the origin where it sits on a block, fills the container's own
 * step sizes from a block cell layout, and mirrors the pair. SetAptContainerSizes needs Origin to
 * be set first, and Flip moves only an existing Origin; the constructor that takes only a
 * container leaves Origin null.
 */
namespace VelviNix.Kvartirografiya {
    public class PlacedAptContainer {

        public ContainerOrigin Origin { get; set; }

        public AptContainer AptContainer { get; set; }

        public PlacedAptContainer() { }
        /// <summary>
        /// A null source yields an empty instance with both properties null.
        /// </summary>
        public PlacedAptContainer(PlacedAptContainer other) {
            if (other != null) {
                // The origin is copied, not shared, so Flip on the copy leaves the source in place.
                Origin = other.Origin == null ? null : new ContainerOrigin(other.Origin);
                this.AptContainer = new AptContainer(other.AptContainer);
            }
        }

        public PlacedAptContainer(AptContainer aptContainer) {
            this.AptContainer = aptContainer;
        }

        public void ReplaceAptContainer(AptContainer containerToReplace) {
            this.AptContainer = containerToReplace;
        }

        public override string ToString() {
            return this.AptContainer.ToString();
        }


        /// <summary>
        /// For every cell, finds the block-level step index under the cell's own horizontal anchor
        /// and writes that step into the container's step list at the cell's X. When the cell and
        /// container anchors differ, the container's X is first converted between the two step
        /// arrays with Util.RemapIndex. Indices wrap with (i + len) % len, which covers values from
        /// -len upward: with 6 steps, startX 4 and cell X 3 give 7, and (7 + 6) % 6 = 1; an index
        /// of -2 gives 4.
        /// </summary>
        public void SetAptContainerSizes(CellLayout cellLayout) {
            foreach (var c in this.AptContainer.CellsContainer.Cells) {
                var hsa = c.Origin.HorizontalSizeAnchor;
                var startX = this.Origin.X;
                var steps = cellLayout.HorizontalStepsDic[hsa];

                if (c.Origin.HorizontalSizeAnchor != this.Origin.HorizontalSizeAnchor) {
                    var aptSteps = cellLayout.HorizontalStepsDic[this.Origin.HorizontalSizeAnchor];
                    startX = Util.RemapIndex(this.Origin.X, aptSteps, steps);
                }

                var xStep = startX + c.Origin.X;
                xStep = (xStep + steps.Length) % steps.Length;

                var len = this.AptContainer.HorizontalStepsDic[hsa].Count;
                var xUnitStep = (c.Origin.X + len) % len;

                this.AptContainer.HorizontalStepsDic[hsa][xUnitStep] = steps[xStep];

                // The vertical pass repeats this on the vertical step dictionaries and wraps the
                // container-side index the same way.
                var vsa = c.Origin.VerticalSizeAnchor;
                var startY = this.Origin.Y;
                var vSteps = cellLayout.VerticalStepsDic[vsa];

                if (c.Origin.VerticalSizeAnchor != this.Origin.VerticalSizeAnchor) {
                    var aptSteps = cellLayout.VerticalStepsDic[this.Origin.VerticalSizeAnchor];
                    startY = Util.RemapIndex(this.Origin.Y, aptSteps, vSteps);
                }

                var yStep = startY + c.Origin.Y;

                var yLen = this.AptContainer.VerticalStepsDic[vsa].Count;
                var yUnitStep = (c.Origin.Y + yLen) % yLen;
                this.AptContainer.VerticalStepsDic[vsa][yUnitStep] = vSteps[yStep];
            }
        }

        /// <summary>
        /// Mirrors in place: flips the container, swaps a Left or Right vertical anchor and negates
        /// X. MD and MU containers also shift by their horizontal step count, so X 2 with count 3
        /// becomes -5 instead of -2.
        /// </summary>
        public void Flip() {
            if (this.AptContainer != null) {
                this.AptContainer.Flip();
                if (this.Origin != null) {
                    if (this.Origin.VerticalSizeAnchor == VerticalSizeAnchor.Left) {
                        this.Origin.VerticalSizeAnchor = VerticalSizeAnchor.Right;
                    } else if (this.Origin.VerticalSizeAnchor == VerticalSizeAnchor.Right) {
                        this.Origin.VerticalSizeAnchor = VerticalSizeAnchor.Left;
                    }
                    if (AptContainer.CellsContainer.ApartmentLocation == ApartmentLocation.MD ||
                        AptContainer.CellsContainer.ApartmentLocation == ApartmentLocation.MU) {
                        var count = AptContainer.CellsContainer.HorizontalStepsCount;
                        this.Origin.X = (this.Origin.X + count) * -1;
                    } else {
                        this.Origin.X *= -1;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a mirrored copy and leaves the argument untouched. X is measured back from the
        /// column count of its anchor's step array, so 10 columns and X 3 give 7, and the vertical
        /// anchor swaps as in Flip.
        /// </summary>
        public static ContainerOrigin FlipOrigin(ContainerOrigin origin, CellLayout cellLayout) {
            var result = new ContainerOrigin(origin);

            var hsa = result.HorizontalSizeAnchor;
            var steps = cellLayout.HorizontalStepsDic[hsa];
            var cols = steps.Length;
            result.X = cols - origin.X;

            if (result.VerticalSizeAnchor == VerticalSizeAnchor.Left) {
                result.VerticalSizeAnchor = VerticalSizeAnchor.Right;
            } else if (result.VerticalSizeAnchor == VerticalSizeAnchor.Right) {
                result.VerticalSizeAnchor = VerticalSizeAnchor.Left;
            }

            return result;
        }
    }
}
