/*
 * Storable cell layout keyed by a MongoDB ObjectId. It holds the block type and size, side and
 * middle step arrays, and the overall lengths. A layout can be built empty, as a copy of another
 * layout, or from a CellLayout whose horizontal and vertical step dictionaries are unpacked by
 * anchor.
 */
using System;
using System.Linq;
using VelviNix.Data;
using VelviNix.Data.MongoDb;
using MongoDB.Bson;
using VelviNix.Extensions;

namespace VelviNix.Kvartirografiya
{
    public class DbCellLayout : IStoreableElement<ObjectId>
    {
        public string HblockType { get; set; }
        public string HblockSize { get; set; }

        public ushort[] LeftSteps { get; set; }
        public ushort[] RightSteps { get; set; }
        public ushort[] TopSteps { get; set; }
        public ushort[] BottomSteps { get; set; }
        public ushort[] HorizontalMiddle { get; set; }
        public ushort[] VerticalMiddle { get; set; }
        public ushort VerticalLength { get; set; }
        public ushort HorizontalLength { get; set; }

        public ObjectId Id
        {
            get;
            set;
        }

        public DbCellLayout()
        { }

        /// <summary>
        /// Arrays are duplicated with ToArray, so the copy does not share them with the source, and
        /// null arrays stay null. Id is not copied, so the copy keeps a default ObjectId.
        /// </summary>
        public DbCellLayout(DbCellLayout other)
        {
            HblockType = other.HblockType;
            HblockSize = other.HblockSize;
            LeftSteps = other.LeftSteps?.ToArray();
            RightSteps = other.RightSteps?.ToArray();
            TopSteps = other.TopSteps?.ToArray();
            BottomSteps = other.BottomSteps?.ToArray();
            HorizontalMiddle = other.HorizontalMiddle?.ToArray();
            VerticalMiddle = other.VerticalMiddle?.ToArray();
            VerticalLength = other.VerticalLength;
            HorizontalLength = other.HorizontalLength;
        }

        /// <summary>
        /// A null argument throws ArgumentNullException. The step arrays here are taken as the
        /// dictionaries return them, without the ToArray copy used by the copy constructor.
        /// </summary>
        public DbCellLayout(CellLayout cellLayout)
        {
            if (cellLayout == null)
            {
                throw new ArgumentNullException("cellLayout");
            }

            HblockSize = cellLayout.HblockSize;
            HblockType = cellLayout.HblockType.ToString();

            // An empty dictionary leaves the three horizontal arrays null and HorizontalLength at
            // 0. A non-empty one is read at the Top, HorizontalMiddle and Bottom anchors.
            if (cellLayout.HorizontalStepsDic.Any())
            {
                TopSteps = cellLayout.HorizontalStepsDic[HorizontalSizeAnchor.Top];
                HorizontalMiddle = cellLayout.HorizontalStepsDic[HorizontalSizeAnchor.HorizontalMiddle];
                BottomSteps = cellLayout.HorizontalStepsDic[HorizontalSizeAnchor.Bottom];

                // The total is the sum of the bottom steps, so 3000,3300,2700 give 9000.
                // VerticalLength below likewise sums the left steps.
                HorizontalLength = cellLayout.HorizontalStepsDic[HorizontalSizeAnchor.Bottom].Sum();
            }

            if (cellLayout.VerticalStepsDic.Any())
            {
                LeftSteps = cellLayout.VerticalStepsDic[VerticalSizeAnchor.Left];
                VerticalMiddle = cellLayout.VerticalStepsDic[VerticalSizeAnchor.VerticalMiddle];
                RightSteps = cellLayout.VerticalStepsDic[VerticalSizeAnchor.Right];

                VerticalLength = cellLayout.VerticalStepsDic[VerticalSizeAnchor.Left].Sum();
            }
        }
    }
}
