/*
 * Tests for the unit-mix components: reading a mix from sheet rows, joining required and achieved
 * mixes into a table, drawing and baking mix diagrams, matching flats to size bands, checking and
 * filtering level-code variants, choosing a code per section, sorting sections and laying levels
 * onto them. Shared helpers build the inputs: a sized three-step floor with known flat areas, size
 * bands, a fixed required mix, sheets, rectangles and sections. Each test runs one component and
 * asserts on its outputs, runtime messages, the recorded display calls or the active Rhino
 * document. The filter tests share Mongo state: StoreAreaRanges replaces the area ranges stored
 * under the "KvartTests" standard before each run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Jaldeza.Goo;
using Jaldeza.Kvart;
using Jaldeza.Utility;
using MongoDB.Bson;
using MongoDB.Driver;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using VelviNix;
using VelviNix.Data;
using VelviNix.Kvartirografiya;
using Xunit;

namespace Jaldeza.Tests
{
    /// <summary>
    /// Unit mix (kvartirografiya) components. The Regular_3 floor parses through the area documents
    /// MongoFixture stores (CL_0001 K 2, MD_0001 K 1.5, MU_0100 K 2.5, LLU_0100), so the class sits
    /// in the Mongo collection.
    /// </summary>
    [Collection(MongoFixture.Name)]
    public class KvartTests
    {
        // Below the corridor: 1-room CL, 1-room MD, 2-room CR (right to left: CR, then MD); above it: LLU, 2-room MU.
        internal const string Code = "Regular_3:1CL_0001,0LLU_0100,2MU_0100,2CR_0001,1MD_0001";

        // Bottom steps CL, MD, CR; top steps LLU, MU, -; rows below 6000, corridor 2000, above 6000.
        // Areas = step x 6000 x K: CL 39.6, MD 32.4, CR 39.6 and MU 54 with the defaults.
        internal static LevelCode Sized(ushort cl = 3300, ushort md = 3600, ushort cr = 3300) => new LevelCode(Code, new CellLayout
        {
            HblockType = HBlockType.Regular, HblockSize = "3",
            HorizontalStepsDic = new Dictionary<HorizontalSizeAnchor, ushort[]>
            {
                { HorizontalSizeAnchor.Bottom, new[] { cl, md, cr } }, { HorizontalSizeAnchor.Top, new ushort[] { 2700, 3600, 3900 } },
                { HorizontalSizeAnchor.HorizontalMiddle, new ushort[0] },
            },
            VerticalStepsDic = new Dictionary<VerticalSizeAnchor, ushort[]>
            {
                { VerticalSizeAnchor.Left, new ushort[] { 6000 } }, { VerticalSizeAnchor.Right, new ushort[] { 6000, 2000, 6000 } },
                { VerticalSizeAnchor.VerticalMiddle, new ushort[0] },
            },
        });

        /// <summary>
        /// The flat count defaults to zero, so required bands carry only a share; achieved bands
        /// pass how many flats fall in them.
        /// </summary>
        internal static AptPercentage Band(FlatSize rooms, string id, double min, double max, double percent, int count = 0) =>
            new AptPercentage { NumberOfRooms = rooms, Size = new AreaSize { Id = id, MinArea = min, MaxArea = max }, Percentage = percent, NumberOfApartments = count };

        /// <summary>
        /// Shares sum to 100, with 50 for each room count; 35 to 36 m² is a gap between the
        /// one-room bands. No _XS or _XL bands are given, so flats outside 42-60 or 30-40 land in
        /// those.
        /// </summary>
        internal static Kvartirografiya Required() => new Kvartirografiya(new List<AptPercentage>
        {
            Band(FlatSize.OneBedroom, "S", 30, 35, 20), Band(FlatSize.OneBedroom, "M", 36, 40, 30),
            Band(FlatSize.TwoBedrooms, "M", 42, 50, 30), Band(FlatSize.TwoBedrooms, "L", 51, 60, 20),
        });

        /// <summary>
        /// Prints rooms, size id, bounds, count and share, e.g. "1M 36-40 2 25"; the room count is
        /// cast to int, so a studio prints 0 and an unknown room label prints -1.
        /// </summary>
        static string Describe(AptPercentage a) => $"{(int)a.NumberOfRooms}{a.Size.Id} {a.Size.MinArea}-{a.Size.MaxArea} {a.NumberOfApartments} {a.Percentage}";

        /// <summary>
        /// Returns (minX, minY, maxX, maxY) over the polyline's vertices; the assert makes a curve
        /// that is not a polyline fail the test instead of being measured.
        /// </summary>
        static (double, double, double, double) Box(Curve curve)
        {
            Assert.True(curve.TryGetPolyline(out var pl));
            return (pl.Min(p => p.X), pl.Min(p => p.Y), pl.Max(p => p.X), pl.Max(p => p.Y));
        }

        static GH_Structure<GH_String> Sheet(params string[][] rows)
        {
            var tree = new GH_Structure<GH_String>();
            // Row i becomes branch {0;i} with its cells as strings in order, so row 0 is the
            // header row.
            for (int i = 0; i < rows.Length; i++) tree.AppendRange(rows[i].Select(c => new GH_String(c)), new GH_Path(0, i));
            return tree;
        }

        [Fact]
        public void GetKvartirografiaReadsSheetRowsByHeaderNames()
        {
            var get = new GhGetKvartirografia();
            // Headers read share, room count, type, size, from, to; the rows cover a studio, euro
            // flags, "5+" and a room label that is not in the list.
            get.Params.Input[0].SetPersistentData(Sheet(
                new[] { "Доля", "Комнатность", "Тип", "Типоразмер", "От", "До" },
                new[] { "0.1", "С", "", "S", "22", "28" },
                new[] { "0.4", "1", "Е", "M", "36", "40" },
                new[] { "0.35", "2", "euro", "L", "51", "60" },
                new[] { "0.15", "5+", "к", "XL", "100", "120" },
                new[] { "0", "6", "", "X", "1", "2" }));
            // The column names come in another order than the sheet's header, so the columns can
            // only be found by name; the last array lists the room labels, studio first.
            Gh.Set(get, null, "Комнатность", "Тип", "Типоразмер", "От", "До", "Доля", new object[] { "С", "1", "2", "3", "4", "5+" });
            get.ComputeData();

            var mix = Gh.Out1<Kvartirografiya>(get, 1);
            // Each room count is the label's index in that list: studio 0, "5+" 5, and "6", absent
            // from it, -1; a share of 0.1 becomes 10 percent.
            Assert.Equal(new[] { "0S 22-28 0 10", "1M 36-40 0 40", "2L 51-60 0 35", "5XL 100-120 0 15", "-1X 1-2 0 0" },
                mix.AptPercentages.Select(Describe));
            // "Е" and "euro" mark a euro flat; an empty type and "к" do not.
            Assert.Equal(new[] { false, true, true, false, false }, mix.AptPercentages.Select(a => a.Euro));
            // Shares of studios to four-room flats; five rooms and the unknown cell stay out.
            Assert.Equal(new[] { 10, 40, 35, 0, 0.0 }, Gh.Out(get, 0).Select(p => Math.Round(double.Parse((string)p), 9)));
        }

        [Fact]
        public void GetKvartirografiaStopsOnAnEmptyHeading()
        {
            var get = new GhGetKvartirografia();
            get.Params.Input[0].SetPersistentData(Sheet(new[] { "Комнатность" }, new[] { "1" }));
            // The type column name is empty, so parsing stops before any row is read.
            Gh.Set(get, null, "Комнатность", "", "S", "От", "До", "Доля", new object[] { "С" });
            get.ComputeData();

            Assert.Equal(new[] { "Type is null or empty" }, Gh.Messages(get, GH_RuntimeMessageLevel.Error));
            Assert.Empty(Gh.Out(get, 1));
        }

        [Fact]
        public void UnitMixTableJoinsRequiredAndAchievedRows()
        {
            // Achieved mix of four flats: two 1M, one 2-room _XS at 39.6 and one 2L.
            var fact = new Kvartirografiya(new List<AptPercentage>
            {
                Band(FlatSize.OneBedroom, "M", 36, 40, 50, 2), Band(FlatSize.TwoBedrooms, "_XS", 39.6, 39.6, 25, 1), Band(FlatSize.TwoBedrooms, "L", 51, 60, 25, 1),
            });

            var table = Gh.Solve<UnitMixTable_Component>(Required(), fact);

            var data = table.Params.Output[0].VolatileData;
            // One header branch plus five rows; the last path is {0;5}, so row i sits in branch
            // {0;i}.
            Assert.Equal(6, data.Paths.Count);
            Assert.Equal(new[] { 0, 5 }, data.Paths[5].Indices);
            Assert.Equal("Комнатность", data.get_Branch(0).Cast<GH_String>().First().Value);
            // Each row's cells are joined with "|" so a whole row compares as one string.
            var rows = Enumerable.Range(1, 5).Select(i => string.Join("|", data.get_Branch(i).Cast<GH_String>().Select(s => s.Value))).ToList();
            // The _XS row, present only in the achieved mix, sorts before 2M with a required share
            // of 0; the difference is required minus achieved, e.g. 1M gives 30 - 50 = -20.
            Assert.Equal(new[]
            {
                // rooms|size|from|to|required|required per room count|achieved|flats|achieved per room count|required - achieved
                "1|S|30|35|20|50|0|0|50|20",
                "1|M|36|40|30|50|50|2|50|-20",
                "2|_XS|39.6|39.6|0|50|25|1|50|-25",
                "2|M|42|50|30|50|0|0|50|30",
                "2|L|51|60|20|50|25|1|50|-5",
            }, rows);
        }

        /// <summary>
        /// Five flats: three 1M at 60 percent and two 2-room _XS at 40 percent.
        /// </summary>
        static Kvartirografiya Achieved() => new Kvartirografiya(new List<AptPercentage>
        {
            Band(FlatSize.OneBedroom, "M", 36, 40, 60, 3), Band(FlatSize.TwoBedrooms, "_XS", 39.6, 39.6, 40, 2),
        });

        [Fact]
        public void KvartirografiyaVizDrawsRequiredAndAchievedDiagrams()
        {
            var viz = Gh.Solve<KvartirografiyaVizComonent>(Required(), Achieved(), null, 100.0);

            // Output 3 holds one branch per diagram: the required mix in branch 0, the achieved
            // mix in branch 1.
            var texts = viz.Params.Output[3].VolatileData;
            Assert.Equal(2, texts.Paths.Count);
            // First the share per room count 0 to 4, then one share label per band with its
            // bounds, then band codes; a room count with no band gets "(?)" and a "?" code.
            Assert.Equal(new[]
            {
                "0%", "50%", "50%", "0%", "0%",
                "0% (?)", "20% (30-35)", "30% (36-40)", "30% (42-50)", "20% (51-60)", "0% (?)", "0% (?)",
                "0?", "1S", "1M", "2M", "2L", "3?", "4?",
            }, texts.get_Branch(0).Cast<GH_String>().Select(s => s.Value));
            // The achieved 2-room _XS band shows its single-value bounds 39.6-39.6.
            Assert.Equal(new[]
            {
                "0%", "60%", "40%", "0%", "0%",
                "0% (?)", "60% (36-40)", "40% (39.6-39.6)", "0% (?)", "0% (?)",
                "0?", "1M", "2_XS", "3?", "4?",
            }, texts.get_Branch(1).Cast<GH_String>().Select(s => s.Value));
            // One colour per marker rectangle, in both diagrams.
            var rects = viz.Params.Output[0].VolatileData;
            var colors = viz.Params.Output[1].VolatileData;
            // Both diagrams must give exactly one colour per rectangle, branch by branch.
            Assert.Equal(Enumerable.Range(0, 2).Select(i => rects.get_Branch(i).Count), Enumerable.Range(0, 2).Select(i => colors.get_Branch(i).Count));
            // The 2-room sizes run _XS, M, L: 2M, in the middle, keeps the palette's base colour.
            Assert.Equal(ColorTranslator.FromHtml("#2F9869").ToArgb(), ((GH_Colour)colors.get_Branch(0)[3]).Value.ToArgb());

            // One band of 20% for each room count: the strips are all alike, and the size legends take the smallest height.
            var even = Gh.Solve<KvartirografiyaVizComonent>(new Kvartirografiya(Enumerable.Range(0, 5).Select(r => Band((FlatSize)r, "M", 30, 40, 20)).ToList()));
            Assert.Equal(Enumerable.Repeat(15.0, 5), Gh.Out(even, 4).Skip(10).Cast<double>());
        }

        [Fact]
        public void KvartirografiyaVizBakesEachDiagramAsOneGroup()
        {
            Gh.NewDoc();

            // The trailing true is the only input this differs in from the drawing test; the
            // assertions below then read groups and objects from the active document.
            var viz = Gh.Solve<KvartirografiyaVizComonent>(Required(), Achieved(), null, 100.0, null, null, null, true);

            var doc = RhinoDoc.ActiveDoc;
            // Group i is compared with output branch i, so group 0 holds the required diagram and
            // group 1 the achieved one.
            Assert.Equal(2, doc.Groups.Count);
            for (int i = 0; i < 2; i++)
            {
                var members = doc.Groups.GroupMembers(i);
                var texts = viz.Params.Output[3].VolatileData.get_Branch(i).Cast<GH_String>().Select(s => s.Value);
                var rects = viz.Params.Output[0].VolatileData.get_Branch(i).Cast<GH_Curve>().Select(c => c.Value).ToList();
                var colors = viz.Params.Output[1].VolatileData.get_Branch(i).Cast<GH_Colour>().Select(c => c.Value).ToList();
                // Text entities must appear in the group in the same order as the texts in output
                // 3.
                Assert.Equal(texts, members.Select(o => o.Geometry).OfType<TextEntity>().Select(t => t.PlainText));
                // Rectangles are baked as filled meshes, shorter polylines as curves, each in its marker colour.
                var shapes = members.Where(o => !(o.Geometry is TextEntity)).ToList();
                // A closed rectangle has four segments, so a polyline with more than three is
                // expected as a Mesh and anything shorter as a PolylineCurve, in output order.
                Assert.Equal(rects.Select(r => r.TryGetPolyline(out var pl) && pl.SegmentCount > 3 ? "Mesh" : "PolylineCurve"), shapes.Select(o => o.Geometry.GetType().Name));
                Assert.Equal(colors, shapes.Select(o => o.Attributes.ObjectColor));
                Assert.Contains(shapes, o => o.Geometry is Mesh);
            }
            // Every object in the document must belong to one of the two groups, so nothing else
            // is baked alongside them.
            Assert.Equal(doc.Groups.GroupMembers(0).Length + doc.Groups.GroupMembers(1).Length, doc.Objects.Count());
        }

        [Fact]
        public void KvartirografiyaVizNeedsFiveBaseColours()
        {
            // Only three base colours are given; the message says the base colour count must equal
            // 5, and output 0 stays empty.
            var three = Gh.Solve<KvartirografiyaVizComonent>(Required(), null, null, null, new object[] { Color.Red, Color.Green, Color.Blue });
            Assert.Equal(new[] { "Количество базовых цветов должно ровняться 5." }, Gh.Messages(three));
            Assert.Empty(Gh.Out(three, 0));
        }

        [Fact]
        public void CheckAptsMatchesFlatsToSizeBandsAndBuildsTheAchievedMix()
        {
            // The LLU has no rooms and is dropped, leaving CL 39.6, MU 54, CR 39.6 and MD 32.4 in
            // placement order.
            var flats = Sized().PlacedAptContainers.Where(p => p.AptContainer.RoomCount > 0).Select(p => new AptGeometry(p.AptContainer)).ToList();
            // Placed container 3 is CR (the LLU sits at 1); 5400 x 6000 x 2 gives 64.8 m².
            flats.Add(new AptGeometry(Sized(cr: 5400).PlacedAptContainers[3].AptContainer)); // two rooms, 64.8
            // 3000 x 6000 x 2 gives 36 m², below the 42 m² floor of 2M.
            flats.Add(new AptGeometry(Sized(cr: 3000).PlacedAptContainers[3].AptContainer)); // two rooms, 36
            Assert.Equal(new[] { 39.6, 54, 39.6, 32.4, 64.8, 36 }, flats.Select(f => Math.Round(f.Area, 6)));

            // One count per flat: 2, 3, 4, 5, 1 and 7, weighting the achieved mix.
            var check = Gh.Solve<CheckAptsFromReqKvart>(flats.Select(f => (object)new GH_AptGeometry(f)).ToArray(), new object[] { 2, 3, 4, 5, 1, 7 }, Required());

            // CL 39.6 lies in 1M and MU 54 in 2L; CR 39.6 and the 36 m² flat fall below 2M, 64.8
            // lies above 2L, so those three fail; MD 32.4 lies in 1S.
            Assert.Equal(new object[] { true, true, false, true, false, false }, Gh.Out(check, 0));
            // The counts sum to 22: 1S 5, 1M 2, _XS 4 + 7 = 11, 2L 3, _XL 1, giving 22.7, 9.1, 50,
            // 13.6 and 4.5 percent; CR 39.6 rounds to a 40 band, the 36 m² flat widens it to
            // 36-40, and 64.8 rounds to 65.
            Assert.Equal(new object[] { "M", "L", "_XS", "S", "_XL", "_XS" }, Gh.Out(check, 1));
            // Per room count: _XS, the bands in the order of the required mix, _XL; an unmatched flat
            // gets its rounded area as band, and a second _XS widens it to its own.
            Assert.Equal(new[] { "1S 30-35 5 22.7", "1M 36-40 2 9.1", "2_XS 36-40 11 50", "2L 51-60 3 13.6", "2_XL 65-65 1 4.5" },
                Gh.Out1<Kvartirografiya>(check, 2).AptPercentages.Select(Describe));
        }

        [Fact]
        public void CheckAptsNeedsACountForEveryFlat()
        {
            var flat = new GH_AptGeometry(new AptGeometry(Sized().PlacedAptContainers[0].AptContainer));

            // Two flats but a single count: the component reports an error instead of guessing the
            // missing count.
            var check = Gh.Solve<CheckAptsFromReqKvart>(new object[] { flat, flat }, new object[] { 1 }, Required());

            Assert.Equal(new[] { "Null in AGCount input" }, Gh.Messages(check, GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void CheckMatrixCountsVariantsWhoseFlatsAllLieInsideTheirBand()
        {
            // One band per room count; the LLU is not checked. The unsized code keeps the 1000 mm
            // placeholder steps, so its flats are a few square metres.
            var codes = Enumerable.Repeat(Gh.Internal("GH_LevelCode", Sized()), 10).Append(Gh.Internal("GH_LevelCode", new LevelCode(Code))).ToArray<object>();
            // Sized flats are 39.6 and 32.4 (one room) and 54 and 39.6 (two rooms), all strictly
            // inside these bands, so each of the ten sized variants passes and the unsized one
            // fails.
            var bands = new Kvartirografiya(new List<AptPercentage> { Band(FlatSize.OneBedroom, "1", 30, 40, 50), Band(FlatSize.TwoBedrooms, "2", 38, 55, 50) });

            var check = Gh.Solve<CheckMatrixComponent>(codes, bands);

            Assert.Equal("True", Gh.Out1<string>(check, 0));
            Assert.Equal(new object[] { "10" }, Gh.Out(check, 1));

            // The bounds are exclusive: a one-room flat of exactly 39.6 fails.
            bands.AptPercentages[0].Size.MaxArea = 39.6;
            // The same band object is changed and solved again, so the 39.6 m² CL now sits on the
            // upper bound and every variant fails.
            check = Gh.Solve<CheckMatrixComponent>(codes, bands);
            Assert.Equal("False", Gh.Out1<string>(check, 0));
            Assert.Equal(new object[] { "0" }, Gh.Out(check, 1));

            // A flat whose room count the table lacks fails its variant.
            check = Gh.Solve<CheckMatrixComponent>(codes, new Kvartirografiya(new List<AptPercentage> { Band(FlatSize.OneBedroom, "1", 30, 40, 100) }));
            // Only a one-room band remains, so the two-room flats find no band in any variant.
            Assert.Equal(("False", "0"), (Gh.Out1<string>(check, 0), Gh.Out1<string>(check, 1)));
        }

        [Fact]
        public void LevelAbstractPreviewDrawsFlatsByRoomCountWithTheLluLast()
        {
            // Two colours for indices 0 and 1, and black as the LLU colour.
            var preview = Gh.Solve<GhLevelAbstractPreview>(Code, new object[] { Color.Red, Color.Green }, Color.Black);

            // Preview steps are 3000 wide and 6000 deep; no flat covers the corridor row, so the
            // upper row starts at 6000. One-room CL and MD, then two-room MU and CR, then the LLU.
            var outlines = Gh.Out(preview, 0).Cast<Curve>().ToList();
            // Order is by room count: CL and MD, then MU and CR, then the LLU; the x and y bounds
            // follow the 3000 by 6000 preview cells.
            Assert.Equal(new[]
            {
                (0, 0, 3000, 6000), (3000, 0, 6000, 6000), (3000, 6000, 6000, 12000), (6000, 0, 9000, 6000), (0, 6000, 3000, 12000),
            }, outlines.Select(Box).Select(b => ((int)b.Item1, (int)b.Item2, (int)b.Item3, (int)b.Item4)));
            // Colour index = room count; two-room flats have no colour here and fall back to white.
            Assert.Equal(new object[] { Color.Green, Color.Green, Color.White, Color.White, Color.Black }, Gh.Out(preview, 1));

            // The recording pipeline lets the test compare the drawn curves, in order, with the
            // outlines, and check that each call's second argument is the preview colour, blue.
            var pipeline = new DisplayPipeline();
            preview.DrawViewportWires(new GH_PreviewArgs(pipeline, Color.Blue));
            Assert.Equal(outlines.Select(Box), pipeline.RecordedCalls.Where(c => c.Item1 == "DrawCurve").Select(c => Box((Curve)c.Item2[0])));
            Assert.All(pipeline.RecordedCalls, c => Assert.Equal(Color.Blue, c.Item2[1]));
        }

        /// <summary>
        /// Old ranges of the "KvartTests" standard are deleted first, so reruns do not pile up
        /// duplicates; MD_0002 is left out and MD_0100 is 80-90 m², both on purpose for the
        /// candidates below.
        /// </summary>
        static void StoreAreaRanges()
        {
            var ranges = new[] { ("CL_0001", 35, 42), ("CR_0001", 38, 45), ("MU_0100", 50, 58), ("MD_0001", 30, 34), ("MD_0100", 80, 90) };
            MongoRepository<AreaRange, ObjectId>.DeleteMany(new FilterDefinitionBuilder<AreaRange>().Eq(r => r.Standard, "KvartTests"));
            MongoRepository<AreaRange, ObjectId>.CreateMany(ranges.Select(r => new AreaRange { AptCode = r.Item1, HBlockType = "Regular", Standard = "KvartTests", MinArea = r.Item2, MaxArea = r.Item3 }).ToList());
        }

        /// <summary>
        /// Each candidate after the first differs from Code in one way, named in its trailing
        /// comment.
        /// </summary>
        static readonly object[] Candidates =
        {
            Code,
            "Regular_3:2CL_0001,2MU_0100,0LLU_0100,1CR_0001,1MD_0001", // the mirror of Code
            "Regular_3:1CL_0001,0LLU_0100,2MU_0100,1MD_0001,2CR_0001", // the flats of Code in another order
            "Regular_3:1CL_0001,0LLU_0100,2MU_0100,2CR_0001,1MD_0002", // no stored area range
            "Regular_3:3CL_0001,0LLU_0100,2MU_0100,2CR_0001,1MD_0001", // no three-room flats are required
            "Regular_3:1CL_0001,0LLU_0100,2MU_0100,2CR_0001,1MD_0100", // 80-90 m² against 30-40
        };

        [Fact]
        public void SimpleLevelCodeFilterDropsMirrorsUnfitCodesAndRepeatedFlatSets()
        {
            StoreAreaRanges();

            var filter = Gh.Solve<GhSimpleLevelCodeFilter>(Candidates, Required(), "KvartTests");

            // Only Code survives: the mirror goes to output 1, the three unfit codes to output 2.
            Assert.Equal(new object[] { Code }, Gh.Out(filter, 0));
            Assert.Equal(new[] { Candidates[1] }, Gh.Out(filter, 1));
            Assert.Equal(Candidates.Skip(3), Gh.Out(filter, 2));
            // Code and the reordered candidate have the same flat set, so output 3 lists both.
            Assert.Equal(new[] { Code, Candidates[2] }, Gh.Out(filter, 3));
            // The messages, one per unfit code, report a flat missing from the size database, a
            // room count absent from the mix table, and a flat whose stored area (80-90) misses
            // the table band (30-40).
            Assert.Equal(new[]
            {
                "Не найдена квартира в базе данных размеров: 1MD_0002 - " + Candidates[3],
                "Нет такойже комнатности в таблице квартирографии: 3CL_0001 - " + Candidates[4],
                "Нет подходящий площади для : 1MD_0100 (площадь из бд 80-90), (из таблицы 30-40): " + Candidates[5],
            }, Gh.Out1<string>(filter, 4).Split('\n'));

            // The LLU after the right flat stays one token in the mirror.
            var lluLast = new object[] { "Regular_3:1CL_0001,2MU_0100,2CR_0001,0LLU_0100,1MD_0001", "Regular_3:2CL_0001,2MU_0100,1CR_0001,1MD_0001,0LLU_0100" };
            // The second code is the mirror of the first with the LLU kept at the end.
            Assert.Equal(new[] { lluLast[1] }, Gh.Out(Gh.Solve<GhSimpleLevelCodeFilter>(lluLast, Required(), "KvartTests"), 1));
        }

        [Fact]
        public void SimpleLevelCodeFilterReadsTheAreaRangesOfTheGivenStandard()
        {
            StoreAreaRanges();

            // No ranges exist under this standard, so every candidate but the mirror is unfit:
            // five codes in output 2.
            var filter = Gh.Solve<GhSimpleLevelCodeFilter>(Candidates, Required(), "другой стандарт");

            Assert.Empty(Gh.Out(filter, 0));
            Assert.Equal(5, Gh.Out(filter, 2).Count);
            // With nothing kept, the last message line says no suitable variants were found.
            Assert.Equal("Нет подходящих вариантов", Gh.Out1<string>(filter, 4).Split('\n').Last());
        }

        [Fact]
        public void SelectionOfKvartirografiiPicksPerSectionTheCodeClosestToTheTableTogetherWithEarlierSections()
        {
            // a: 1M 39.6, 1S 32.4, 2_XS 39.6, 2L 54; b: 1_XL 43.2, 1S 29.7 (rounds to 30), 2M 43.2, 2L 54.
            LevelCode a = Sized(), b = Sized(3600, 3300, 3600), sameAsA = new LevelCode(a);
            var tree = new GH_Structure<IGH_Goo>();
            // Branch {0} offers b, a and the copy for the first section; branch {1} offers only b
            // for the second.
            tree.AppendRange(new[] { Gh.Internal("GH_LevelCode", b), Gh.Internal("GH_LevelCode", a), Gh.Internal("GH_LevelCode", sameAsA) }, new GH_Path(0));
            tree.AppendRange(new[] { Gh.Internal("GH_LevelCode", b) }, new GH_Path(1));
            var select = new GhSelectionOfKvartirografiiNew();
            select.Params.Input[0].SetPersistentData(tree);
            // 10 is the penalty weight used in the scores below, 9 the floor count.
            Gh.Set(select, null, Required(), 10, 9); // one floor count for both sections
            select.ComputeData();

            // Scores with penalty 10: a = 5 + 5 + (10 + 10 x 2.4/42) + 5 = 25.57, b = (10 + 10 x 8.2/35) + 5 + 5 + 5 = 27.34.
            Assert.Equal(new object[] { a, b }, Gh.Out(select, 0));
            var all = select.Params.Output[1].VolatileData;
            // a and its copy tie with the lowest score, so both are listed for the first section;
            // b alone stays for the second.
            Assert.Equal(new object[] { a, sameAsA }, all.get_Branch(0).Cast<IGH_Goo>().Select(Gh.Unwrap));
            Assert.Equal(new object[] { b }, all.get_Branch(1).Cast<IGH_Goo>().Select(Gh.Unwrap));
            // The mix sums a and b's flats: eight in all, 1S and 2L twice (25 percent each), the
            // rest once (12.5 percent).
            Assert.Equal(new[] { "1S 30-35 2 25", "1M 36-40 1 12.5", "1_XL 43.2-43.2 1 12.5", "2_XS 39.6-39.6 1 12.5", "2M 42-50 1 12.5", "2L 51-60 2 25" },
                Gh.Out1<Kvartirografiya>(select, 2).AptPercentages.Select(Describe));
            // The total against the table: 17.5 (1M) + 5 (1S) + 5 (2L) + 17.5 (2M) and both penalties.
            var expected = 17.5 + 5 + 5 + 17.5 + (10 + 10 * 2.4 / 42) + (10 + 10 * 8.2 / 35);
            Assert.Equal(expected, double.Parse(Gh.Out1<string>(select, 3)), 6);

            // With 2L from 53, a 2-room flat of 51 lies between 2M and 2L and counts as _XS; its penalty grows with the gap to 42.
            var gap = Required();
            gap.AptPercentages[3].Size.MinArea = 53;
            // 4250 x 6000 x 2 gives a 2-room CR of 51 m², above 2M's 50 and below 2L's new 53.
            var between = new Kvartirografiya(Sized(cr: 4250), gap);
            between.CalculateDifference(gap, 10);
            // Penalty 10 plus 10 x (51 - 42) / 42 for the _XS flat, plus 5 for each of the other
            // three bands.
            Assert.Equal(5 + 5 + 5 + (10 + 10 * 9 / 42.0), between.Difference, 6);

            // A floor count past the last branch has no section to go with.
            var extra = new GhSelectionOfKvartirografiiNew();
            extra.Params.Input[0].SetPersistentData(tree);
            // Three floor counts for two branches: the extra one changes nothing in the chosen
            // codes.
            Gh.Set(extra, null, Required(), 10, new object[] { 9, 9, 9 });
            extra.ComputeData();
            Assert.Equal(new object[] { a, b }, Gh.Out(extra, 0));
        }

        /// <summary>
        /// A closed rectangle from the origin, width along x and depth along y, as a NURBS curve.
        /// </summary>
        static Curve Rect(double width, double depth) =>
            new Polyline(new[] { new Point3d(0, 0, 0), new Point3d(0, depth, 0), new Point3d(width, depth, 0), new Point3d(width, 0, 0), new Point3d(0, 0, 0) }).ToNurbsCurve();

        /// <summary>
        /// Every section shares a 10200 by 14000 outline; level i gets id "{id}-{i}", number i + 1
        /// and no floor layout.
        /// </summary>
        static HBlock Section(string id, HBlockType type, string size, int floors, params LevelType[] levels) =>
            new HBlock(id, Plane.WorldXY, Rect(10200, 14000), floors)
            {
                HBlockType = type, Size = size, Properties = new Dictionary<string, string>(), Windows = new List<Window>(),
                Levels = levels.Select((t, i) => new Level($"{id}-{i}", Plane.WorldXY, 3000, i + 1, null, null, t)).ToList(),
            };

        [Fact]
        public void SortHBlocksPutsSmallRegularSectionsFirstAndUndefinedLast()
        {
            var sections = new[]
            {
                Section("A", HBlockType.Regular, "12", 9), Section("B", HBlockType.Regular, "6", 9), Section("C", HBlockType.Corner, "4x6L", 9),
                Section("D", HBlockType.Tower, "4x4", 9), Section("E", HBlockType.Undefined, "3", 9), Section("F", HBlockType.Regular, "6", 17),
            };

            // Casting the array to object passes it as one input instead of spreading it over the
            // params arguments.
            var sort = Gh.Solve<GhSortHBlocks>((object)sections.Select(s => (object)new GH_HBlock(s)).ToArray());

            // Regular up to 8 steps (the taller first), corner, tower, longer regular, undefined.
            Assert.Equal(new[] { "F", "B", "C", "D", "A", "E" }, Gh.Out(sort, 0).Cast<HBlock>().Select(h => h.Id));
            // Output 1 gives each sorted section's index in the input.
            Assert.Equal(new object[] { 5, 1, 2, 3, 0, 4 }, Gh.Out(sort, 1));
            Assert.Equal(new[] { "1 undefined hblocks were found" }, Gh.Messages(sort, GH_RuntimeMessageLevel.Error));
            // The input sections' properties stay empty after sorting.
            Assert.All(sections, s => Assert.Empty(s.Properties));
        }

        [Fact]
        public void UnitMixFromLevelsLaysTheSectionsLevelOnItsFlatFloorsAndSumsTheirMix()
        {
            // Only the two residential levels, indices 1 and 2, can take a flat layout.
            var section = Section("H1", HBlockType.Regular, "3", 4, LevelType.Retail, LevelType.Residential, LevelType.Residential, LevelType.Technical);
            var code = Sized();
            // The layout is built from the sized floor's flats: CL 39.6, MU 54, CR 39.6 and MD
            // 32.4.
            var layout = new LevelsCreator(code.PlacedAptContainers.Select(p => new AptGeometry(p.AptContainer)).ToList(), code).FloorLayout;
            var level = new Level("H1", Plane.WorldXY, 3000, 1, null, layout, LevelType.Residential); // same id: taken without checks

            var unitMix = Gh.Solve<UnitMixFromLevels>(new GH_HBlock(section), new GH_Level(level), Required());

            var placed = Gh.Out1<HBlock>(unitMix, 0);
            // The residential levels each get the four flats; the retail and technical ones stay
            // without a layout.
            Assert.Equal(new int?[] { null, 4, 4, null }, placed.Levels.Select(l => l.FloorLayout?.Apartments.Count));
            // The input section's levels are left untouched.
            Assert.All(section.Levels, l => Assert.Null(l.FloorLayout));
            // Two floors of four flats give eight: MD in 1S, CL in 1M, CR in 2_XS and MU in 2L,
            // two each, so 25 percent apiece.
            Assert.Equal(new[] { "1S 30-35 2 25", "1M 36-40 2 25", "2_XS 39.6-39.6 2 25", "2L 51-60 2 25" },
                Gh.Out1<Kvartirografiya>(unitMix, 1).AptPercentages.Select(Describe));

            // With no 2-room entries in the table the 2-room flats are _M, and they stay in the mix.
            var oneRoomOnly = new Kvartirografiya(Required().AptPercentages.Take(2).ToList());
            // The two 2-room flats on each of the two floors make four _M flats, half of the
            // eight.
            Assert.Equal(new[] { "1S 30-35 2 25", "1M 36-40 2 25", "2_M 0-0 4 50" },
                Gh.Out1<Kvartirografiya>(Gh.Solve<UnitMixFromLevels>(new GH_HBlock(section), new GH_Level(level), oneRoomOnly), 1).AptPercentages.Select(Describe));
        }

        /// <summary>
        /// One 2-room 54 m² flat, 3600 by 6000, with windows at the given x on the y = 0 edge,
        /// inside a layout boundary of the given width by 14000.
        /// </summary>
        static Level OneFlatLevel(string id, double width, params double[] windowsX)
        {
            var flat = new AptGeometry("flat", Plane.WorldXY, Rect(3600, 6000))
            {
                RoomsCount = 2, Area = 54, Windows = windowsX.Select(x => new Window(new Plane(new Point3d(x, 0, 0), Vector3d.YAxis))).ToList(),
            };
            var layout = new FloorLayout(id, Plane.WorldXY, new List<Apartment> { new Apartment { AptGeometry = flat, Plane = Plane.WorldXY } }, null) { Boundary = Rect(width, 14000) };
            return new Level(id, Plane.WorldXY, 3000, 1, null, layout, LevelType.Residential);
        }

        // A two-room flat needs one insolated window, or two semi-insolated ones by the reduced rule.
        [Theory]
        [InlineData(InsolationCheck.OK, 1, true)]
        [InlineData(InsolationCheck.Maybe, 2, true)]
        [InlineData(InsolationCheck.Maybe, 1, false)]
        [InlineData(InsolationCheck.False, 2, false)]
        public void UnitMixFromLevelsTakesOtherLevelsOfTheSamePerimeterWhoseFlatsGetSun(InsolationCheck sun, int flatWindows, bool taken)
        {
            // Two floors, one residential level; the window at 1000 is always insolated, the one
            // at 5000 takes the case's check.
            var section = Section("H2", HBlockType.Regular, "3", 2, LevelType.Residential);
            section.Windows = new List<Window>
            {
                new Window(new Plane(new Point3d(1000, 0, 0), Vector3d.YAxis)) { Insol = InsolationCheck.OK },
                new Window(new Plane(new Point3d(5000, 0, 0), Vector3d.YAxis)) { Insol = sun },
            };
            // Flat windows take the nearest section window; the short level has another perimeter.
            var levels = new[] { OneFlatLevel("short", 9000, 5000), OneFlatLevel("level", 10200, new[] { 4900, 5100.0 }.Take(flatWindows).ToArray()) };

            // The short level's 9000 boundary differs from the section's 10200, so only "level"
            // can be taken; its windows at 4900 and 5100 both take the section window at 5000.
            var unitMix = Gh.Solve<UnitMixFromLevels>(new GH_HBlock(section), levels.Select(l => (object)new GH_Level(l)).ToArray(), Required());

            // One OK window or two Maybe windows let the level in; one Maybe or any number of
            // False windows leave the single level without a layout.
            Assert.Equal(taken ? "level" : null, Gh.Out1<HBlock>(unitMix, 0).Levels.Single().FloorLayout?.Id);
            // When taken, the one 54 m² flat falls in 2L and makes the whole mix.
            Assert.Equal(taken ? new[] { "2L 51-60 1 100" } : new string[0], Gh.Out1<Kvartirografiya>(unitMix, 1).AptPercentages.Select(Describe));
        }
    }
}
