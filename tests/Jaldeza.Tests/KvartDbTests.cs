/*
 * Each database test stores its records under a fresh Guid-suffixed name, so tests and earlier
 * runs sharing the same MongoDB or PostgreSQL do not see each other's data. It then either solves
 * a component alone through Gh.Solve or wires several into a GH_Document and runs one solution.
 * Components that need a standard read it from the "standart" string of the active headless Rhino
 * document, so Standard must run before them. PostgreSQL rows carry a unique id prefix and are
 * deleted in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Jaldeza.Goo;
using Jaldeza.Kvart;
using Jaldeza.Utility;
using MongoDB.Bson;
using Rhino;
using Rhino.Geometry;
using VelviNix;
using VelviNix.Data;
using VelviNix.Data.Models;
using VelviNix.Kvartirografiya;
using Xunit;

namespace Jaldeza.Tests
{
    /// <summary>
    /// Kvartirografiya components that read MongoDB (documents stored through MongoRepository) or
    /// PostgreSQL (rows stored with Npgsql), and the level-code rules they rest on. The floor used
    /// throughout is Regular_4:2CL_1102,LLU_0200,2CR_0112 (codes seeded in MongoFixture).
    /// </summary>
    [Collection(MongoFixture.Name)]
    public class KvartDbTests
    {
        /// <summary>
        /// The section type and size before the colon must match the layout's HblockType and
        /// HblockSize, as Sized_level_code_must_name_the_layouts_type_and_size checks.
        /// </summary>
        const string Floor = "Regular_4:2CL_1102,LLU_0200,2CR_0112";

        // Regular section of 4 steps, 15000 x 14400 mm.
        static DbCellLayout Layout(ushort[] verticalMiddle = null) => new DbCellLayout
        {
            HblockType = "Regular", HblockSize = "4", HorizontalLength = 15000, VerticalLength = 14400,
            BottomSteps = new ushort[] { 3300, 3600, 3900, 4200 }, TopSteps = new ushort[] { 3300, 3600, 3900, 4200 },
            HorizontalMiddle = new ushort[] { 3300, 3600, 3900, 4200 },
            LeftSteps = new ushort[] { 6000, 2100, 6300 }, RightSteps = new ushort[] { 6300, 2100, 6000 },
            VerticalMiddle = verticalMiddle ?? new ushort[] { 6000, 2100, 6300 },
        };

        /// <summary>Stores the layouts under a new standard and makes it the document's "standart".</summary>
        static string Standard(params DbCellLayout[] layouts)
        {
            // A new Guid name keeps this standard's layout collection apart from those of other
            // tests and runs.
            var std = "Std" + Guid.NewGuid().ToString("N");
            // With no layouts nothing is stored, which leaves a standard whose collection is
            // empty.
            if (layouts.Any()) MongoRepository<DbCellLayout, ObjectId>.CreateMany(layouts.ToList(), "DbCLRegular" + std);
            // The document is replaced before the string is set, so calling Standard twice leaves
            // only the second standard active.
            Gh.NewDoc();
            RhinoDoc.ActiveDoc.Strings.SetString("standart", std);
            return std;
        }

        /// <summary>
        /// The outline is 15000 by 14400, the same lengths as Layout, and the block is named "S"
        /// plus its size.
        /// </summary>
        static HBlock Block(string size, string idSection = null) =>
            new HBlock("S" + size, Plane.WorldXY, new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(0, 14400, 0), new Point3d(15000, 14400, 0), new Point3d(15000, 0, 0), new Point3d(0, 0, 0) }), 3)
            {
                // Twelve windows, all marked InsolationCheck.OK; idSection is added to Properties
                // only when it is given.
                Size = size, HBlockType = HBlockType.Regular, Windows = Enumerable.Range(0, 12).Select(i => new Window { Insol = InsolationCheck.OK }).ToList(),
                Levels = new List<Level> { new Level("L1", Plane.WorldXY, 3000), new Level("L2", Plane.WorldXY, 3000) },
                Properties = idSection == null ? new Dictionary<string, string>() : new Dictionary<string, string> { { "idSection", idSection } },
            };

        /// <summary>
        /// Each tuple becomes one AptPercentage row of the mix.
        /// </summary>
        static Kvartirografiya Mix(params (FlatSize rooms, string size, double min, double max, int count, double percent)[] rows) =>
            new Kvartirografiya(rows.Select(r => new AptPercentage { NumberOfRooms = r.rooms, Size = new AreaSize { Id = r.size, MinArea = r.min, MaxArea = r.max }, NumberOfApartments = r.count, Percentage = r.percent }).ToList());

        /// <summary>
        /// Every unwrapped value of output i is cast to T, so the cast fails if the output holds
        /// another type.
        /// </summary>
        static List<T> Outs<T>(GH_Component c, int i) => Gh.Out(c, i).Cast<T>().ToList();

        /// <summary>
        /// Passes when any error message contains the fragment.
        /// </summary>
        static void Errors(GH_Component c, string contains) => Assert.Contains(Gh.Messages(c, GH_RuntimeMessageLevel.Error), m => m.Contains(contains));

        [Fact]
        public void GetUnitMixNamesFromDB_lists_the_standards_mixes_and_returns_its_record()
        {
            var std = "Std" + Guid.NewGuid().ToString("N");
            // Mix C belongs to a different standard, so it must not be listed for std.
            MongoRepository<UnitMixDB, ObjectId>.CreateMany(new List<UnitMixDB>
            {
                new UnitMixDB("A", std, Mix((FlatSize.OneBedroom, "_S", 30, 40, 3, 60), (FlatSize.TwoBedrooms, "_M", 40, 60, 2, 40)), "t"),
                new UnitMixDB("B", std, Mix((FlatSize.Studio, "_XS", 20, 25, 1, 100)), "t"),
                new UnitMixDB("C", std + "x", Mix((FlatSize.Studio, "_XS", 20, 25, 1, 100)), "t"),
            });
            MongoRepository<VelviNix.Kvartirografiya.Standard, ObjectId>.Create(new VelviNix.Kvartirografiya.Standard { Name = std, AptCodes = new List<string> { "2CL_1102" } });

            var c = Gh.Solve<GetUnitMixNamesFromDB>(std);

            // Each name is the mix name, a dash, then its Id; the OneBedroom 60% row appears as
            // 1_S-60% and Studio appears as 0.
            Assert.Equal(new[] { "A-1_S-60%,2_M-40%", "B-0_XS-100%" }, Outs<string>(c, 0));
            Assert.Equal(new[] { "2CL_1102" }, Gh.Out1<VelviNix.Kvartirografiya.Standard>(c, 1).AptCodes);

            // A standard with no mixes and no record yields no names and a null record.
            var unknown = Gh.Solve<GetUnitMixNamesFromDB>(std + "y");
            Assert.Empty(Gh.Out(unknown, 0));
            Assert.Null(Gh.Out1<object>(unknown, 1));
        }

        [Fact]
        public void GetUnitMixFromName_outputs_the_mix_and_the_sections_of_its_project()
        {
            var name = "Mix" + Guid.NewGuid().ToString("N");
            var mix = Mix((FlatSize.OneBedroom, "_S", 30, 40, 3, 60), (FlatSize.TwoBedrooms, "_M", 40, 60, 2, 40));
            var project = new ProjectBlocks(mix, false, "Std")
            {
                BlockSectionDBs = new List<BlockSectionDB>
                {
                    new BlockSectionDB { Name = "S1", Size = "12", HBType = "Regular", Width = 14400, Length = 42000, Prop = new Dictionary<string, string> { { "floors", "9" } } },
                    new BlockSectionDB { Name = "S2", Size = "5x9R", HBType = "Corner", Width = 18000, Length = 30000, WidthCorner = 6000, SmallCornerSide = 12000, Prop = new Dictionary<string, string>() },
                }
            };
            // The project is stored first so that its generated Id exists for the mix to
            // reference.
            MongoRepository<ProjectBlocks, ObjectId>.Create(project);
            // The "-alone" mix has no IdProjectBlocks, so it has no project to draw sections from.
            MongoRepository<UnitMixDB, ObjectId>.CreateMany(new List<UnitMixDB>
            {
                new UnitMixDB(name, "Std", mix, "t") { IdProjectBlocks = project.Id.ToString() },
                new UnitMixDB(name + "-alone", "Std", mix, "t"),
            });

            var c = Gh.Solve<GetUnitMixFromName>(name);

            Assert.Equal(new[] { "S1", "S2" }, Outs<string>(c, 0));
            var boundaries = Outs<Curve>(c, 1);
            // S1 is Regular, so its boundary is a Length by Width rectangle: 2 × (42000 + 14400) =
            // 112800.
            Assert.Equal(2 * (42000 + 14400), boundaries[0].GetLength(), 6);
            Assert.True(boundaries[1].TryGetPolyline(out Polyline corner));   // an R corner is mirrored to the left of the origin
            // S2 spans x from -30000 to 0 and reaches y 18000, so its Length runs along -X and its
            // Width along Y.
            Assert.Equal((-30000.0, 0.0, 18000.0), (corner.Min(p => p.X), corner.Max(p => p.X), corner.Max(p => p.Y)));
            // Output 2 holds each section's Prop dictionary in section order.
            Assert.Equal("9", ((Dictionary<string, string>)Gh.Out(c, 2)[0])["floors"]);
            Assert.Equal(mix.Id, Gh.Out1<Kvartirografiya>(c, 3).Id);
            // One percentage per room count: 60 for the one-bedroom rows at position 1, 40 for the
            // two-bedroom rows at 2, and 0 for every other count.
            Assert.Equal(new[] { 0.0, 60, 40, 0, 0 }, Gh.Out(c, 4).Select(Convert.ToDouble));
            Assert.Equal(name, Gh.Out1<UnitMixDB>(c, 5).Name);

            var alone = Gh.Solve<GetUnitMixFromName>(name + "-alone");   // no project: no sections, the mix still comes out
            Assert.Empty(Gh.Out(alone, 0));
            Assert.Equal(mix.Id, Gh.Out1<Kvartirografiya>(alone, 3).Id);
            // A name with no stored mix gives no mix at all.
            Assert.Empty(Gh.Out(Gh.Solve<GetUnitMixFromName>(name + "-none"), 3));
        }

        [Fact]
        public void HBlockStepsGenerator_reads_the_collection_of_the_document_standard_and_mirrors_R_sections()
        {
            var other = Layout();
            // Only the bottom steps differ, so the output shows which standard's collection was
            // read.
            other.BottomSteps = new ushort[] { 3750, 3750, 3750, 3750 };
            Standard(other);
            // The second call makes this standard the active one, so the result must match
            // Layout() and not other.
            Standard(Layout());

            // The true input selects layouts from the database; false is refused, as the
            // missing-standard test shows.
            var c = Gh.Solve<HBlockStepsGenerator_Component>(new GH_HBlock(Block("4R")), true);

            var layout = Outs<CellLayout>(c, 0).Single();
            Assert.Equal("4R", layout.HblockSize);
            // The R size reverses the stored bottom steps, 3300..4200, into 4200..3300.
            Assert.Equal(new ushort[] { 4200, 3900, 3600, 3300 }, layout.HorizontalStepsDic[HorizontalSizeAnchor.Bottom]);
            // Left takes the stored RightSteps, so mirroring also swaps the two sides.
            Assert.Equal(new ushort[] { 6300, 2100, 6000 }, layout.VerticalStepsDic[VerticalSizeAnchor.Left]);
        }

        [Fact]
        public void HBlockStepsGenerator_with_idSection_also_matches_the_middle_vertical_steps()
        {
            // top 6000, corridor 2100, bottom 6300 in the description: VerticalMiddle bottom first
            Standard(Layout(new ushort[] { 6000, 2100, 6300 }), Layout(new ushort[] { 6300, 2100, 6000 }));

            // Both stored layouts match on every list except VerticalMiddle, so only the idSection
            // comparison can choose between them.
            var c = Gh.Solve<HBlockStepsGenerator_Component>(new GH_HBlock(Block("4", "P_Regular_4_6000_2100_6300_15000")), true);

            // The layout stored bottom first, 6300, 2100, 6000, is the one chosen.
            Assert.Equal(new ushort[] { 6300, 2100, 6000 }, Outs<CellLayout>(c, 0).Single().VerticalStepsDic[VerticalSizeAnchor.VerticalMiddle]);
        }

        [Fact]
        public void HBlockStepsGenerator_reports_a_missing_standard_an_empty_collection_and_no_database()
        {
            // A fresh document has no "standart" string, which gives the first error.
            Gh.NewDoc();
            Errors(Gh.Solve<HBlockStepsGenerator_Component>(new GH_HBlock(Block("4")), true), "В файле не записан стандарт");
            // The standard is now set but its collection is empty, which gives the second error.
            Standard();
            Errors(Gh.Solve<HBlockStepsGenerator_Component>(new GH_HBlock(Block("4")), true), "Нет размеров для секции");
            // Without the database the component refuses even though the standard is set.
            Errors(Gh.Solve<HBlockStepsGenerator_Component>(new GH_HBlock(Block("4")), false), "Only cellLayouts from database are supported");
        }

        [Fact]
        public void HBlockStepsGenerator_new_reads_the_standard_collection_and_refuses_without_database()
        {
            Standard(Layout());

            // The L size keeps the stored steps in their stored order, while the size string is
            // copied through.
            var layout = Outs<CellLayout>(Gh.Solve<HBlockStepsGenerator_Component_new>(new GH_HBlock(Block("4L")), true), 0).Single();

            Assert.Equal("4L", layout.HblockSize);
            Assert.Equal(new ushort[] { 3300, 3600, 3900, 4200 }, layout.HorizontalStepsDic[HorizontalSizeAnchor.Bottom]);
            var refused = Gh.Solve<HBlockStepsGenerator_Component_new>(new GH_HBlock(Block("4")), false);
            // The refusal leaves the output empty and raises an error.
            Assert.Empty(Gh.Out(refused, 0));
            Assert.NotEmpty(Gh.Messages(refused, GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void Steps_from_database_size_a_level_code_and_ApproximateArea_gives_areas_by_coefficient()
        {
            Standard(Layout());
            var steps = new HBlockStepsGenerator_Component_new();
            var codes = new LevelCodeOptionsGenerator_Component();
            var area = new ApproximateArea_Component();
            var areaNew = new ApproximateArea_Component_new();
            Gh.Set(steps, new GH_HBlock(Block("4")), true);
            Gh.Set(codes, Floor);
            // The level-code generator takes the sized layout on input 1 and the floor string on
            // input 0.
            codes.Params.Input[1].AddSource(steps.Params.Output[0]);
            area.Params.Input[0].AddSource(codes.Params.Output[0]);
            areaNew.Params.Input[0].AddSource(codes.Params.Output[0]);
            var doc = new GH_Document();
            // Wired components only pass data during a document solution, so all four are added
            // and solved together.
            foreach (var c in new GH_Component[] { steps, codes, area, areaNew }) doc.AddObject(c, false);
            doc.NewSolution(true);

            // CL: (3300+3600) x 6000 x K 0.9; LLU: top (3600+3900) x 6300, coefficient 1; CR, mirrored to CL_1102:
            // (3900+4200) x 6300 x 0.9
            var expected = new[] { 37.26, 47.25, 45.927 };
            // Both area components must give the same three areas.
            foreach (var c in new GH_Component[] { area, areaNew })
            {
                var level = Outs<LevelCode>(c, 0).Single();
                // Rounding to six places absorbs floating-point error in the step products.
                Assert.Equal(expected, level.PlacedAptContainers.Select(p => Math.Round(p.AptContainer.Area, 6)));
            }
            // Bottom lengths: CL 3300 + 3600 = 6900, LLU sits only on the top steps so 0, and CR
            // 3900 + 4200 = 8100.
            Assert.Equal(new[] { 6900.0, 0, 8100 }, Outs<LevelCode>(codes, 0).Single().PlacedAptContainers.Select(p => p.AptContainer.BottomLength));
        }

        [Fact]
        public void Area_coefficient_of_an_R_apartment_is_the_one_stored_for_its_mirror()
        {
            // A level holding the CR apartment alone, sized by Layout.
            var level = new List<List<LevelCode>> { new List<LevelCode> { new LevelCode("Regular_4:2CR_0112", new CellLayout(Layout())) } };
            AptContainerAreaMongo Area(string code, double k) => new AptContainerAreaMongo(new AptContainerArea { AptLocationCode = code, K = k });

            // CR alone sits on the first two bottom steps: (3300+3600) x 6300 = 43.47 m²
            Assert.Equal(86.94, new ApproximateArea(level, new List<AptContainerAreaMongo> { Area("CL_1102", 2) }).LevelCodesWithArea[0][0].PlacedAptContainers[0].AptContainer.Area, 6);
            // A coefficient stored only under CR's own code is not looked up, so the area fails
            // with a plain Exception that names the missing apartment.
            var error = Assert.Throws<Exception>(() => new ApproximateArea(level, new List<AptContainerAreaMongo> { Area("CR_0112", 2) }));
            Assert.Equal("В базе коэффициентов площадей отсутствует квартира CR_0112", error.Message);
        }

        [Fact]
        public void StringToLevelCodeGH_places_the_apartments_of_a_simple_code()
        {
            // No layout is given, so only the code itself is parsed and placed.
            var level = Gh.Out1<LevelCode>(Gh.Solve<StringToLevelCodeGH>(Floor), 0);

            // The simple code drops the leading 2 of each apartment code; that 2 comes back below
            // as RoomCount.
            Assert.Equal("Regular_4:CL_1102,LLU_0200,CR_0112", level.GetSimpleLevelCode());
            // CL at the left end, LLU after CL's one top window under the 0+0+1+3 right-side steps, CR after all 4 bottom windows
            Assert.Equal(new[] { (0, 0, VerticalSizeAnchor.Left), (1, 4, VerticalSizeAnchor.Right), (4, 0, VerticalSizeAnchor.Right) },
                level.PlacedAptContainers.Select(p => (p.Origin.X, p.Origin.Y, p.Origin.VerticalSizeAnchor)));
            Assert.Equal(new[] { 2, 2 }, new[] { level.PlacedAptContainers[0].AptContainer.RoomCount, level.PlacedAptContainers[2].AptContainer.RoomCount });
            Assert.False(Gh.Internal("GH_LevelCode", null).Duplicate().IsValid); // an empty wrapper copies as empty
        }

        /// <summary>
        /// Each bad code must leave output 0 empty and raise an error containing its message.
        /// </summary>
        [Theory]
        [InlineData("", "Null or empty string in SLC input")]
        [InlineData("Block_4:CL_1102", "Неправильный LevelCode. Нет типа секции Block")]
        [InlineData("Regular_4:CL_11", "Неправильный код квартиры CL_11")]
        [InlineData("Regular_3:3K_BL_2002_L(6000,2000)_B(3300,3600)_(1,1,0,1)_1", "имеет конфигурацию отличную от дефолтного (BL,BL,BL,0)")]
        public void StringToLevelCodeGH_reports_what_is_wrong_in_a_code(string code, string message)
        {
            var c = Gh.Solve<StringToLevelCodeGH>(code);

            Assert.Empty(Gh.Out(c, 0));
            Errors(c, message);
        }

        [Fact]
        public void Sized_level_code_must_name_the_layouts_type_and_size()
        {
            var layout = new CellLayout(Layout());

            // The size is compared first: 5 in the code against 4 in the layout.
            Assert.Equal("Размер секции в LevelCode 5 не совпадает с CellLayout 4.", Assert.Throws<ArgumentException>(() => new LevelCode("Regular_5:2CL_1102", layout)).Message);
            // The same layout with its type changed now matches on size, so the type check is what
            // throws.
            layout.HblockType = HBlockType.Tower;
            Assert.Equal("Тип секции в LevelCode Regular не совпадает с CellLayout Tower.", Assert.Throws<ArgumentException>(() => new LevelCode(Floor, layout)).Message);
        }

        [Fact]
        public void UnitMixManager_picks_floors_from_the_database_and_lays_them_out_on_every_level()
        {
            var std = Standard(Layout());
            var name = "Mix" + Guid.NewGuid().ToString("N");
            // The standard lists exactly the three apartment codes of Floor, with no LLU
            // configurations.
            MongoRepository<VelviNix.Kvartirografiya.Standard, ObjectId>.Create(new VelviNix.Kvartirografiya.Standard
            {
                Name = std, AptCodes = new List<string> { "2CL_1102", "LLU_0200", "2CR_0112" }, LLUConfigurations = new List<LLUConfiguration>()
            });
            MongoRepository<UnitMixDB, ObjectId>.Create(new UnitMixDB(name, std, Mix((FlatSize.TwoBedrooms, "_M", 30, 50, 1, 100)), "t"));
            var names = Gh.Solve<GetUnitMixNamesFromDB>(std);
            var mix = Gh.Solve<GetUnitMixFromName>(name);
            var manager = new UnitMixManager_Component();
            Gh.Set(manager, new GH_HBlock(Block("4")));
            // The manager takes the standard record from output 1 of the names component and the
            // UnitMixDB from output 5 of the mix component.
            manager.Params.Input[2].AddSource(names.Params.Output[1]);
            manager.Params.Input[3].AddSource(mix.Params.Output[5]);
            var doc = new GH_Document();
            foreach (var c in new GH_Component[] { names, mix, manager }) doc.AddObject(c, false);
            doc.NewSolution(true);

            var result = Gh.Out1<Kvartirografiya>(manager, 1);
            Assert.Equal("2_M-100%", result.Id);
            // The result is the mix that was laid out, not the input: its count is 2 where the
            // input row had 1.
            Assert.Equal(2, result.AptPercentages.Single().NumberOfApartments);
            var block = Outs<HBlock>(manager, 0).Single();
            var flats = new[] { ("2K_CL_1102_L(6000)_B(3300,3600)_(BL1,BL1)_0", 0.0), ("2K_CR_0112_R(6300)_B(3900,4200)_(BR1,BR1)_0", 15000.0) };
            // On every level, CL stands at x 0 and CR at x 15000, the far end of the block; the
            // LLU adds no apartment.
            Assert.All(block.Levels, l => Assert.Equal(flats, l.FloorLayout.Apartments.Select(a => (a.Id, a.Plane.Origin.X))));
        }

        [Fact]
        public void UnitMixManager_with_levels_given_keeps_the_input_order_of_sections()
        {
            // Object arrays make list inputs: two blocks, one level, an empty Standard and a mix.
            var manager = Gh.Solve<UnitMixManager_Component>(new object[] { new GH_HBlock(Block("12")), new GH_HBlock(Block("4")) },
                new object[] { new GH_Level(new Level("L1", Plane.WorldXY, 3000)) }, new VelviNix.Kvartirografiya.Standard(),
                new UnitMixDB("u", "s", Mix((FlatSize.TwoBedrooms, "_M", 30, 50, 1, 100)), "t"));

            // originalIndex records each block's position in the input list, which is the order
            // kept in the output.
            Assert.Equal(new[] { ("12", "0"), ("4", "1") }, Outs<HBlock>(manager, 0).Select(h => (h.Size, h.Properties["originalIndex"])));
            // With an empty standard the result mix has no rows.
            Assert.Empty(Gh.Out1<Kvartirografiya>(manager, 1).AptPercentages);
        }

        /// <summary>
        /// Only the id, location, horizontal steps and file name vary; every row has area 55.5 and
        /// vertical steps 6000,2100,6000.
        /// </summary>
        static void Row(string id, string location, string hor, string file) =>
            PostgresTests.Sql("INSERT INTO \"AptContainerDb\" VALUES (@p0, 2, @p1, false, 'B', 55.5, @p2, '6000,2100,6000', '1,1,1,1,1,1', 1, @p3, 1, 2)", id, location, hor, file);

        [Fact]
        public void DataBaseTestComponent_outputs_ids_of_containers_with_both_step_lists()
        {
            // The unique prefix lets the finally block delete exactly these rows.
            var id = "kvartdb-" + Guid.NewGuid().ToString("N");
            // A random second step makes it unlikely that rows left by other runs match the query.
            var step = new Random().Next(1000, 9999);
            try
            {
                Row(id + "a", "CL", "3300," + step, "a.rvt");
                Row(id + "b", "CR", "3300," + step, "b.rvt");
                Row(id + "c", "CL", "3600," + step, "c.rvt");

                // Row c differs in its first step and is left out; rows a and b differ only in
                // location, so both match.
                var c = Gh.Solve<DataBaseTestComponent>(new object[] { 3300.0, (double)step }, new object[] { 6000.0, 2100.0, 6000.0 });

                // The database gives no order, so the ids are sorted before comparing.
                Assert.Equal(new[] { id + "a", id + "b" }, Outs<string>(c, 0).OrderBy(s => s));
                // A vertical list of one value matches no stored row.
                Assert.Empty(Gh.Out(Gh.Solve<DataBaseTestComponent>(new object[] { 3300.0, (double)step }, new object[] { 6000.0 }), 0));
            }
            finally { PostgresTests.Sql("DELETE FROM \"AptContainerDb\" WHERE \"Id\" LIKE @p0", id + "%"); }
        }

        [Fact]
        public void LevelCodeFilter_keeps_level_codes_whose_apartments_are_all_stored_and_swaps_them_in()
        {
            var id = "kvartdb-" + Guid.NewGuid().ToString("N");
            double step = new Random().Next(1000, 9999);
            // level codes as the combinator sizes them: step lists per apartment, corridor section heights
            object Level(double crStep)
            {
                // The wrapper goo itself is returned, so the filter receives the same type an
                // upstream component would hand it.
                var goo = Gh.Solve<StringToLevelCodeGH>(Floor).Params.Output[0].VolatileData.AllData(false).Single();
                var level = (LevelCode)Gh.Unwrap(goo);
                level.PlacedAptContainers[0].AptContainer.HorizontalSteps = new List<double> { 3300, step };
                level.PlacedAptContainers[2].AptContainer.HorizontalSteps = new List<double> { crStep, step };
                foreach (var p in level.PlacedAptContainers) p.AptContainer.SetRegularVerticalSteps(6000, 2100, 6000);
                return goo;
            }
            try
            {
                Row(id + "cl", "CL", "3300," + step, "cl.rvt");
                Row(id + "cr", "CR", "3900," + step, "cr.rvt");

                // The cast to object keeps the array as one list input instead of spreading it
                // over the params array.
                var c = Gh.Solve<LevelCodeFilterComponent>((object)new[] { Level(3900), Level(4200) });

                // Only the level whose CR starts at 3900 matches the stored CR row; the 4200 level
                // has no match and is dropped.
                var kept = Outs<LevelCode>(c, 0).Single();
                // Stored apartments are swapped in with their file names, while the LLU keeps
                // null.
                Assert.Equal(new[] { "cl.rvt", null, "cr.rvt" }, kept.PlacedAptContainers.Select(p => p.AptContainer.RevitFileName));
                Assert.Equal(55.5, kept.PlacedAptContainers[2].AptContainer.Area);
                // The LLU is kept as it was and is not replaced.
                Assert.Equal(ApartmentLocation.LLU, kept.PlacedAptContainers[1].AptContainer.CellsContainer.ApartmentLocation);
                // the stored apartments have a code and copy like any other
                Assert.StartsWith("2K_CR_", kept.PlacedAptContainers[2].AptContainer.Id);
                Assert.Equal(kept.ToString(), new LevelCode(kept).ToString());
            }
            finally { PostgresTests.Sql("DELETE FROM \"AptContainerDb\" WHERE \"Id\" LIKE @p0", id + "%"); }
        }
    }
}
