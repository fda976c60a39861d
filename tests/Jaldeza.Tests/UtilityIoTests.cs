/*
 * Runs the plugin's utility components against hand-checked results. JSON and YAML writers turn
 * domain objects into text, and the matching readers turn it back, picking the class from the
 * context menu or from a type-name input; the results are compared field by field. Three helpers
 * carry the flow. Choose clicks a menu item on a solved component, Reopened serialises a component
 * into a new instance to check its persisted state, and Block builds a rectangular HBlock with one
 * level per LevelType given. The remaining tests check the area table, sun vectors, grouping,
 * shadow outline, configuration merging, cell containers and module layout files against numbers
 * traced in their comments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Jaldeza.Goo;
using Jaldeza.Utility;
using Rhino;
using Rhino.Geometry;
using VelviNix;
using VelviNix.HBlockConfigurator;
using VelviNix.Kvartirografiya;
using Xunit;

namespace Jaldeza.Tests
{
    /// <summary>Utility components that write and read JSON/YAML, and the small utility solvers.</summary>
    public class UtilityIoTests
    {
        /// <summary>Clicks the context-menu item with this text, as a user picks a class.</summary>
        static void Choose(GH_Component component, string text)
        {
            // A detached drop-down is enough, because the component fills it through
            // AppendAdditionalMenuItems as it would the canvas menu. Single throws when no item,
            // or more than one, carries the text, so a renamed entry fails here instead of
            // clicking nothing.
            var menu = new ToolStripDropDown();
            component.AppendAdditionalMenuItems(menu);
            menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == text).PerformClick();
        }

        /// <summary>
        /// Write stores the component's persisted state, such as a menu choice, in a GH_Chunk, and
        /// Read loads it into a new parameterless instance. The copy then gets the same inputs and
        /// runs ComputeData, so its output shows whether the restored state alone drives the solve.
        /// </summary>
        static T Reopened<T>(T component, params object[] inputs) where T : GH_Component, new()
        {
            var chunk = new GH_Chunk();
            component.Write(chunk);
            var copy = new T();
            copy.Read(chunk);
            Gh.Set(copy, inputs);
            copy.ComputeData();
            return copy;
        }

        /// <summary>
        /// Gives null when the curve is not a polyline, so an equality check against real corners
        /// fails instead of throwing.
        /// </summary>
        static Polyline Corners(Curve c) => c.TryGetPolyline(out var pl) ? pl : null;

        /// <summary>
        /// Coordinates are in millimetres, and each level is 3000 high and named L0, L1 and so on.
        /// For example, Block("A", 0, 0, 18000, 12000) walks (0,0), (0,12000), (18000,12000),
        /// (18000,0) and closes back at (0,0), so the five points give four edges. The typeSection
        /// property is the one the area-table test filters sections on.
        /// </summary>
        static HBlock Block(string id, double x0, double y0, double dx, double dy, params LevelType[] levels)
        {
            var pts = new[] { new Point3d(x0, y0, 0), new Point3d(x0, y0 + dy, 0), new Point3d(x0 + dx, y0 + dy, 0), new Point3d(x0 + dx, y0, 0), new Point3d(x0, y0, 0) };
            return new HBlock(id, Plane.WorldXY, new PolylineCurve(pts), levels.Length)
            {
                HBlockType = HBlockType.Regular,
                Levels = levels.Select((t, i) => new Level("L" + i, Plane.WorldXY, 3000) { LvlType = t }).ToList(),
                Properties = new Dictionary<string, string> { { "typeSection", "Residential" } }
            };
        }

        [Fact]
        public void SaveJsonThenReadJsonByMenuChoiceGivesEqualBlocks()
        {
            var a = Block("A", 0, 0, 18000, 12000, LevelType.Retail, LevelType.Residential);
            var b = Block("B", 30000, 0, 12000, 12000, LevelType.Residential);
            // Without the cast, the array would be taken as the params array itself; with it, the
            // array arrives as one value holding both blocks.
            var json = Gh.Out1<string>(Gh.Solve<GhSaveJson>((object)new object[] { new GH_HBlock(a), new GH_HBlock(b) }), 0);
            // Several items are written as a JSON array; the single-level test checks that one
            // item is written as an object.
            Assert.StartsWith("[", json);

            var read = Gh.Solve<GhReadJson>(json);
            Assert.Empty(Gh.Out(read, 0)); // no type and no menu choice
            // The choice also sets the component's Message to the class name, which the next
            // assertion checks.
            Choose(read, "HBlock");
            Assert.Equal("HBlock", read.Message);
            var blocks = Gh.Out(read, 0).Cast<HBlock>().ToList();

            Assert.Equal(new[] { "A", "B" }, blocks.Select(h => h.Id));
            // 18000 × 12000 mm is 216 m², so FloorArea is in square metres while the coordinates
            // are in millimetres.
            Assert.Equal(216, blocks[0].FloorArea, 6);
            // The vertex sequences are compared, so the read boundary must keep the same start
            // point and winding, not just the same outline.
            Assert.Equal(Corners(a.Boundary), Corners(blocks[0].Boundary));
            Assert.Equal("Retail Residential", string.Join(" ", blocks[0].Levels.Select(l => l.LvlType)));
            Assert.Equal(a.Properties, blocks[0].Properties);
            // An equal Guid shows that the identifier is read back from the text rather than made
            // anew.
            Assert.Equal(a.Guid, blocks[0].Guid);
            Assert.Equal(HBlockType.Regular, blocks[1].HBlockType);

            // the choice is saved with the document and drives the reopened component
            Assert.Equal(new[] { "A", "B" }, Gh.Out(Reopened(read, json), 0).Cast<HBlock>().Select(h => h.Id));
        }

        [Fact]
        public void ReadJsonByTypeNameTakesTheSavedSingleObject()
        {
            var level = new Level("L3", new Plane(new Point3d(0, 0, 6000), Vector3d.ZAxis), 3300) { LvlType = LevelType.Office };
            var json = Gh.Out1<string>(Gh.Solve<GhSaveJson>(new GH_Level(level)), 0);
            Assert.StartsWith("{", json);

            // The second input is an assembly-qualified name (type, then assembly), which lets the
            // reader resolve the class without any menu choice.
            var read = Gh.Solve<GhReadJson>(json, "VelviNix.Level, VelviNix");
            var levels = Gh.Out(read, 0).Cast<Level>().ToList();
            // The origin Z of 6000 checks that the level's plane survives the round trip along
            // with its id, height and type.
            Assert.Equal(("L3", 3300.0, LevelType.Office, 6000.0), (levels[0].Id, levels[0].Height, levels[0].LvlType, levels[0].Plane.Origin.Z));
        }

        /// <summary>
        /// Builds a configuration with a single HBlockType entry; tests add further types to its
        /// dictionary afterwards.
        /// </summary>
        static HBlockConfiguration Config(HBlockType type, SortedDictionary<int, double> llu, Dictionary<string, string> props) =>
            new HBlockConfiguration { HBlockConfig = new Dictionary<HBlockType, HBlockTypeSettings> { { type, new HBlockTypeSettings { LluWidth = llu, Properties = props } } } };

        [Fact]
        public void WriteYamlThenReadYamlByMenuChoiceGivesEqualConfiguration()
        {
            // The widths are keyed by integers in a SortedDictionary, and 2850.5 checks that a
            // fractional value survives the YAML text.
            var config = Config(HBlockType.Corner, new SortedDictionary<int, double> { { 0, 2600 }, { 9, 2850.5 } }, new Dictionary<string, string> { { "ParapetHeight", "1200" } });
            var yaml = Gh.Out1<string>(Gh.Solve<GhWriteYaml>(config), 0);

            var read = Gh.Solve<GhReadYaml>(yaml);
            // As with the JSON reader, nothing comes out until a class is chosen.
            Assert.Empty(Gh.Out(read, 0));
            Choose(read, "HBlock");
            // Reopening checks that the YAML reader also keeps its menu choice with the document.
            var back = Gh.Out1<HBlockConfiguration>(Reopened(read, yaml), 0);

            var settings = Assert.Single(back.HBlockConfig);
            Assert.Equal(HBlockType.Corner, settings.Key);
            Assert.Equal(config.HBlockConfig[HBlockType.Corner].LluWidth, settings.Value.LluWidth);
            Assert.Equal(config.HBlockConfig[HBlockType.Corner].Properties, settings.Value.Properties);

            // A sheet configuration's colours are written in a form that reads back.
            var sheet = new VelviNix.SheetConfigurator.SheetConfiguration { DrawingElements = new List<VelviNix.SheetConfigurator.DrawingElement>
                { new VelviNix.SheetConfigurator.DrawingElement { BoundaryColor = System.Drawing.Color.FromArgb(128, 220, 10, 20) } } };
            var sheetRead = Gh.Solve<GhReadYaml>(Gh.Out1<string>(Gh.Solve<GhWriteYaml>(sheet), 0));
            Choose(sheetRead, "Sheet");
            var element = Assert.Single(Gh.Out1<VelviNix.SheetConfigurator.SheetConfiguration>(sheetRead, 0).DrawingElements);
            // Colours are compared through ToArgb because System.Drawing.Color equality also
            // compares name state, which a colour read from text need not share. The element comes
            // back with FillColor Gainsboro, although only BoundaryColor was set, and with alpha
            // 128 kept.
            Assert.Equal((System.Drawing.Color.Gainsboro, System.Drawing.Color.FromArgb(128, 220, 10, 20).ToArgb()), (element.FillColor, element.BoundaryColor.ToArgb()));
        }

        [Fact]
        public void WriteYamlWritesSeveralItemsAsASequence()
        {
            // A string and a double become a block sequence. Removing \r lets the check pass
            // whichever newline the writer emits.
            var yaml = Gh.Out1<string>(Gh.Solve<GhWriteYaml>((object)new object[] { "x", 2.5 }), 0);
            Assert.Equal("- x\n- 2.5\n", yaml.Replace("\r", ""));
        }

        /// <summary>
        /// Uses nested mappings, an inline list, flow mappings and quoted numbers, so the Apartment
        /// row exercises several YAML forms at once.
        /// </summary>
        const string AptYaml = "AptData:\n  AreaRatio:\n    Studio: 0.2\n    OneBedroom: 0.8\n  Contours:\n  - Id: C1\n    RoomCount: 1\n" +
            "    HBlockTypes: [Regular, Corner]\n    Lines:\n    - {LineDirection: Up, LineSize: '6', Windows: 2, WinDirection: Forward, DoorDistance: '1'}\nSettings:\n  K: V\n";
        const string ProfileYaml = "StreetProfiles:\n- Id: P1\n  TotalWidth: 20\n  MaxWidth: 25\n  StreetLanes:\n  - {Id: l1, Width: '3.5', Type: Parking_90, ParkingSpotsGroup: 4, Order: 1}\n";
        /// <summary>
        /// FillColor is given as a colour name and BoundaryColor as an "R, G, B" string; the sheet
        /// row checks that the latter gives 220, 10, 20.
        /// </summary>
        const string SheetYaml = "Scale: [100, 200]\nSheetFormat: [A1]\nDrawingElements:\n- Id: wall\n  FillColor: Gainsboro\n  BoundaryColor: '220, 10, 20'\n";

        [Theory]
        [InlineData("Apartment", AptYaml, "AptConfiguration")]
        [InlineData("Street Profile", ProfileYaml, "ProfileConfiguration")]
        [InlineData("Sheet", SheetYaml, "SheetConfiguration")]
        [InlineData("Ublock", ProfileYaml, null)] // listed in the menu, no case in the solve
        [InlineData("HBlock", ProfileYaml, null)] // keys of another class: a warning, nothing out
        public void ReadYamlMenuChoiceSelectsTheClass(string choice, string yaml, string typeName)
        {
            // Each row picks a class from the menu. A null typeName means nothing comes out for
            // that choice.
            var read = Gh.Solve<GhReadYaml>(yaml);
            Choose(read, choice);
            Assert.Equal(typeName, Gh.Out(read, 0).FirstOrDefault()?.GetType().Name);
            // Only the HBlock row should warn, and its warning names StreetProfiles, the top key
            // of the profile text that does not fit that class.
            Assert.Equal(choice == "HBlock", read.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Any(m => m.Contains("StreetProfiles")));
            // The pattern match succeeds only in the sheet row; other rows skip the colour check.
            if (Gh.Out1<object>(read, 0) is VelviNix.SheetConfigurator.SheetConfiguration sheet)
                Assert.Equal((220, 10, 20), (sheet.DrawingElements[0].BoundaryColor.R, sheet.DrawingElements[0].BoundaryColor.G, sheet.DrawingElements[0].BoundaryColor.B));
        }

        /// <summary>
        /// Coefficients are keyed by LevelType name and written as quoted strings; the remaining
        /// keys hold the per-person and per-thousand norms used by the population, places and
        /// apartment count checks.
        /// </summary>
        const string TepYaml = "Residential: '0.7'\nRetail: '0.5'\nЖилищная обесп-ть (кв.м/чел): '30'\nКол-во детей в ДОО (мест/тыс.чел): '60'\n" +
            "Кол-во детей в ОО (мест/тыс.чел): '120'\nОбесп-ть поликлинками (пос/тыс.чел): '20'\nСредняя площадь квартиры (кв.м): '50'\n";

        [Fact]
        public void TepCalculationReadsItsSettingsFromTheDocumentString()
        {
            Gh.NewDoc();
            // The component reads its settings from the active Rhino document's string table under
            // the TepSettings key, not from an input.
            RhinoDoc.ActiveDoc.Strings.SetString("TepSettings", TepYaml);
            // 10 x 20 m: 200 m2 a floor; one retail and five residential floors of 3 m
            var block = Block("T", 0, 0, 10000, 20000, LevelType.Retail, LevelType.Residential, LevelType.Residential,
                LevelType.Residential, LevelType.Residential, LevelType.Residential);

            // Inputs are the blocks, the level type to count, and the run flag.
            var tep = Gh.Out1<Dictionary<string, string>>(Gh.Solve<GhTepCalculation>(new GH_HBlock(block), "Residential", true), 0);

            // Five residential floors of 200 m² each give 1000.
            Assert.Equal("1000", tep["Суммарная поэтажная площадь квартир"]);
            Assert.Equal("700", tep["Продаваемая площадь квартир"]);       // 1000 * 0.7
            Assert.Equal("100", tep["Продаваемая площадь ритейла"]);       // 200 * 0.5, built-in
            Assert.Equal("800", tep["Общая продаваемая площадь жилья"]);
            // Population is sellable flat area over the 30 m² per person norm: 700 / 30 ≈ 23.33.
            Assert.Equal(700 / 30.0, double.Parse(tep["Планируемое население"]), 9);
            // The 60 places per thousand people become the factor 0.06 on that population.
            Assert.Equal(700 / 30.0 * 0.06, double.Parse(tep["Потребность в местах ДОО"]), 9);
            Assert.Equal("20", tep["Количество квартир"]);                 // 1000 / 50
            // One typical residential floor: 200 m² × 0.7 = 140.
            Assert.Equal("140", tep["Продаваемая площадь жилого типового этажа"]);
            Assert.Equal("1080", tep["Площадь фасадов"]);                  // 60 m perimeter * 3 m * 6 floors
            Assert.Equal(1.35, double.Parse(tep["Коэффициент фасадов"]));  // 1080 / (700 + 100)
            // One staircase and one lift, with six storeys counting the retail floor.
            Assert.Equal(("1", "1", "6"), (tep["Количество лестниц"], tep["Количество лифтов"], tep["Максимальная этажность"]));

            // A section of a type not asked for is left out.
            var office = Block("O", 20000, 0, 10000, 10000, LevelType.Office);
            office.Properties["typeSection"] = "Office";
            // The office block's typeSection is Office, so adding it leaves the table equal to the
            // single-block one.
            var residential = Gh.Out1<Dictionary<string, string>>(Gh.Solve<GhTepCalculation>(new object[] { new GH_HBlock(block), new GH_HBlock(office) }, "Residential", true), 0);
            Assert.Equal(tep, residential);
        }

        [Theory]
        [InlineData(false, "Residential", TepYaml, false)]
        [InlineData(true, "residential", TepYaml, true)] // not a LevelType name
        [InlineData(true, "Residential", null, true)]    // no TepSettings in the document
        public void TepCalculationStopsWithoutRunOrOnBadInput(bool run, string type, string settings, bool error)
        {
            // Every row sets its own document state, so the row without settings finds no
            // TepSettings string.
            Gh.NewDoc();
            if (settings != null) RhinoDoc.ActiveDoc.Strings.SetString("TepSettings", settings);
            var tep = Gh.Solve<GhTepCalculation>(new GH_HBlock(Block("T", 0, 0, 10000, 20000, LevelType.Residential)), type, run);
            // With run false nothing is produced and no error is raised; the other two rows give
            // no output and an error.
            Assert.Empty(Gh.Out(tep, 0));
            Assert.Equal(error, tep.RuntimeMessages(GH_RuntimeMessageLevel.Error).Any());
        }

        [Theory]
        [InlineData(55.0, 12.41)]  // north of 48: 22 April
        [InlineData(40.0, -10.33)] // 22 February
        public void SunVectorsCoverTheDaylightMinutesOfTheLatitude(double latitude, double declination)
        {
            // Latitude is the only input. The declination in each row is the value the expected
            // results are worked out with.
            var sun = Gh.Solve<GhSunVectorsGenerator>(latitude);
            var vectors = Gh.Out(sun, 0).Cast<Vector3d>().ToList();

            // H0 is the half-day hour angle, so daylight lasts 2·H0 out of 2π of the day, which is
            // H0/π·1440 minutes. For latitude 55° and declination 12.41°, cos H0 ≈ −0.340 and H0 ≈
            // 109.9°, giving about 879 minutes with a tolerance of one minute.
            double rad = Math.PI / 180, lat = latitude * rad, dec = declination * rad;
            // sunrise/sunset at -0.83 degrees: cos H0 = (sin h0 - sin lat sin dec) / (cos lat cos dec)
            double h0 = Math.Acos((Math.Sin(-0.83 * rad) - Math.Sin(lat) * Math.Sin(dec)) / (Math.Cos(lat) * Math.Cos(dec)));
            Assert.InRange(vectors.Count, h0 / Math.PI * 1440 - 1, h0 / Math.PI * 1440 + 1);
            // The second output is the vector count written as hours and minutes, one vector per
            // minute; 879 minutes reads 14ч 39мин.
            Assert.Equal($"{vectors.Count / 60}ч {vectors.Count % 60}мин", Gh.Out1<string>(sun, 1));
            var noon = vectors.OrderBy(v => v.Z).Last();
            // The highest vector gives the noon altitude through asin(Z/length); for 55° and
            // 12.41° that is 90 − 55 + 12.41 = 47.41°, checked to one decimal place.
            Assert.Equal(90 - latitude + declination, Math.Asin(noon.Z / noon.Length) / rad, 1);
            Assert.True(noon.Y < 0); // the noon sun stands south
            // Every vector has the same length of 200000, whatever its direction.
            Assert.All(vectors, v => Assert.Equal(200000, v.Length, 6));
        }

        [Fact]
        public void GroupHBlocksToHouseJoinsBlocksWithinOneMetre()
        {
            // Block A ends at x 10000 and B starts at 10500, a 500 mm gap within one metre, while
            // C stands apart at 50000. The input order A, C, B checks that grouping, not input
            // order, decides the branches.
            var blocks = new object[] { new GH_HBlock(Block("A", 0, 0, 10000, 10000)), new GH_HBlock(Block("C", 50000, 0, 10000, 10000)),
                new GH_HBlock(Block("B", 10500, 0, 10000, 10000)) };
            var group = Gh.Solve<GroupHBlocksToHouse>((object)blocks);
            var tree = group.Params.Output[0].VolatileData;
            // Grouped blocks go into one branch and each lone block into its own, so two paths
            // result.
            Assert.Equal("{0} {1}", string.Join(" ", tree.Paths));
            Assert.Equal(new[] { "A", "B" }, tree.get_Branch(0).Cast<GH_HBlock>().Select(g => g.Value.Id));
            Assert.Equal("C", ((GH_HBlock)tree.get_Branch(1)[0]).Value.Id);
        }

        [Fact]
        public void HBlockShadowTestBoundsTheRoofProjectedAlongTheSunVectors()
        {
            // 10 x 10 m, two floors of 3 m: the roof at 6 m, sun from east (x+) and from south (y-) at 45 degrees
            var block = new GH_HBlock(Block("S", 0, 0, 10000, 10000, LevelType.Residential, LevelType.Residential));
            // The roof at 6000 is projected away from each sun direction. Along (1,0,1) a roof
            // corner (x, y) lands at (x − 6000, y), and along (0,−1,1) at (x, y + 6000). Bounding
            // the roof and both projections gives x from −6000 to 10000 and y from 0 to 16000.
            var vectors = new object[] { new Vector3d(1, 0, 1), new Vector3d(0, -1, 1) };
            var shadow = Gh.Out1<Curve>(Gh.Solve<HBlockShadowTest>(block, vectors, 1), 0);
            Assert.Equal(new[] { new Point3d(-6000, 0, 0), new Point3d(10000, 0, 0), new Point3d(10000, 16000, 0), new Point3d(-6000, 16000, 0), new Point3d(-6000, 0, 0) },
                Corners(shadow));

            // A block with no levels has zero height, so no outline comes out and an error is
            // reported.
            var flat = Gh.Solve<HBlockShadowTest>(new GH_HBlock(Block("F", 0, 0, 10000, 10000)), vectors, 1);
            Assert.Empty(Gh.Out(flat, 0));
            Assert.Contains(flat.RuntimeMessages(GH_RuntimeMessageLevel.Error), m => m.Contains("Высота секции = 0"));
        }

        [Fact]
        public void CombineConfigsMergesTheCustomConfigurationIntoTheDefault()
        {
            // The four types cover four merge cases: both sides have Properties, the default has
            // none, the custom side has only a width, and a type exists only in the custom
            // configuration.
            var dflt = Config(HBlockType.Regular, new SortedDictionary<int, double> { { 0, 2000 } }, new Dictionary<string, string> { { "A", "1" }, { "B", "2" } });
            var custom = Config(HBlockType.Regular, new SortedDictionary<int, double> { { 5, 2500 } }, new Dictionary<string, string> { { "B", "5" }, { "C", "7" } });
            custom.HBlockConfig.Add(HBlockType.Tower, new HBlockTypeSettings { LluWidth = new SortedDictionary<int, double> { { 0, 3000 } }, Properties = new Dictionary<string, string>() });
            dflt.HBlockConfig.Add(HBlockType.Corner, new HBlockTypeSettings()); // a default type with no Properties
            custom.HBlockConfig.Add(HBlockType.Corner, new HBlockTypeSettings { Properties = new Dictionary<string, string> { { "D", "4" } } });
            dflt.HBlockConfig.Add(HBlockType.CornerTower, new HBlockTypeSettings { Properties = new Dictionary<string, string> { { "E", "3" } } });
            custom.HBlockConfig.Add(HBlockType.CornerTower, new HBlockTypeSettings { LluWidth = new SortedDictionary<int, double> { { 0, 1800 } } }); // a width only

            // The custom configuration is the first input and the default the second.
            var merged = Gh.Out1<HBlockConfiguration>(Gh.Solve<Jaldeza.Utility.SetConfigToHBlock.GhCombineConfigs>(custom, dflt), 0).HBlockConfig;
            // Keys from both sides are joined, and the custom value wins for the shared key B.
            Assert.Equal(new Dictionary<string, string> { { "A", "1" }, { "B", "5" }, { "C", "7" } }, merged[HBlockType.Regular].Properties);
            // Corner in the default has no Properties, so the custom ones are taken whole.
            Assert.Equal(new Dictionary<string, string> { { "D", "4" } }, merged[HBlockType.Corner].Properties);
            // CornerTower's custom entry sets only a width, so the default Properties stay.
            Assert.Equal(new Dictionary<string, string> { { "E", "3" } }, merged[HBlockType.CornerTower].Properties);
            // LluWidth is replaced rather than merged: the default's key 0 does not survive.
            Assert.Equal(new SortedDictionary<int, double> { { 5, 2500 } }, merged[HBlockType.Regular].LluWidth);
            // A type found only in the custom configuration is passed through as the same object.
            Assert.Same(custom.HBlockConfig[HBlockType.Tower], merged[HBlockType.Tower]);

            // the upstream default is left as it was, so the next solve without the custom input gives it unchanged
            var alone = Gh.Out1<HBlockConfiguration>(Gh.Solve<Jaldeza.Utility.SetConfigToHBlock.GhCombineConfigs>(null, dflt), 0).HBlockConfig;
            Assert.Equal("1 2", string.Join(" ", alone[HBlockType.Regular].Properties.Values));
            Assert.Equal(2000, alone[HBlockType.Regular].LluWidth[0]);

            // An empty default configuration yields no output and a single error.
            var noDefault = Gh.Solve<Jaldeza.Utility.SetConfigToHBlock.GhCombineConfigs>(custom, new HBlockConfiguration());
            Assert.Empty(Gh.Out(noDefault, 0));
            Assert.Equal(new[] { "Null in DC input" }, noDefault.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }

        [Theory]
        [InlineData(HBlockType.Regular, HBlockType.Regular, 2500.0, null)]                        // custom wins
        [InlineData(HBlockType.Tower, HBlockType.Regular, 2000.0, null)]                          // custom lacks the type: default
        [InlineData(null, HBlockType.Regular, 2000.0, "Null in HC input")]                        // no custom: reported, default applied
        [InlineData(HBlockType.Tower, HBlockType.Tower, 0.0, "Есть тип секции, не описанный в конфигураторе")]
        public void SetConfigToHBlockTakesTheSettingsOfTheBlockType(HBlockType? customType, HBlockType defaultType, double llu, string error)
        {
            var block = Block("H", 0, 0, 18000, 12000, LevelType.Residential);
            // A null customType leaves the custom input empty; otherwise it holds width 2500 and K
            // 0.8, against the default's 2000 and 0.7.
            var custom = customType == null ? null : Config(customType.Value, new SortedDictionary<int, double> { { 0, 2500 } }, new Dictionary<string, string> { { "K_Residential", "0.8" } });
            var dflt = Config(defaultType, new SortedDictionary<int, double> { { 0, 2000 } }, new Dictionary<string, string> { { "K_Residential", "0.7" } });

            var set = Gh.Solve<Jaldeza.Utility.SetConfigToHBlock.GhSetConfigToHBlock>(new GH_HBlock(block), custom, dflt);
            var result = Gh.Out1<HBlock>(set, 0);

            // When the block's type is found in neither configuration, LluWidthDict stays null and
            // the expected width is 0.
            Assert.Equal(llu, result.LluWidthDict?[0] ?? 0);
            // The expected width tells which side supplied the settings, and so which K value the
            // block should now carry.
            Assert.Equal(llu == 0 ? null : llu == 2500 ? "0.8" : "0.7", result.Properties.TryGetValue("K_Residential", out var k) ? k : null);
            Assert.Equal("Residential", result.Properties["typeSection"]); // the block's own keys stay
            Assert.Null(block.LluWidthDict);                                 // the input block is not changed
            // At most one error is expected; SingleOrDefault gives null for the rows that expect
            // none.
            Assert.Equal(error, set.RuntimeMessages(GH_RuntimeMessageLevel.Error).SingleOrDefault());
        }

        [Fact]
        public void PlacedCellsContainerSitsAtTheLevelCoordinateAnchoredBottomLeft()
        {
            // Inputs are the origin as x;y, comma-separated module codes, one local cell
            // coordinate per code, and the apartment location.
            var pcc = Gh.Out1<PlacedCellsContainer>(Gh.Solve<CreatePlacedCellsContainerComponent>("2;3", "BL1,TR1.85U", new object[] { "0;0", "1;0" }, "CL"), 0);

            Assert.Equal((2, 3, HorizontalSizeAnchor.Bottom, VerticalSizeAnchor.Left),
                (pcc.Origin.X, pcc.Origin.Y, pcc.Origin.HorizontalSizeAnchor, pcc.Origin.VerticalSizeAnchor));
            Assert.Equal(ApartmentLocation.CL, pcc.CellsContainer.ApartmentLocation);
            Assert.Equal("BL1,TR1.85U", pcc.CellsContainer.ModuleCodeString);

            // One code against two coordinates yields no output and a warning instead of an error.
            var mismatch = Gh.Solve<CreatePlacedCellsContainerComponent>("2;3", "BL1", new object[] { "0;0", "1;0" }, "CL");
            Assert.Empty(Gh.Out(mismatch, 0));
            Assert.Equal(new[] { "Cells module code count doesn't equal count of cells local coordinates" }, mismatch.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        }

        /// <summary>Needs MONO_IOMAP=all (test.runsettings sets it): the component joins its paths with '\'.</summary>
        [Fact]
        public void ModuleLayoutIsSavedAsJsonAndEveryLayoutFileBecomesTwoPreviewLevels()
        {
            // A unique temp folder keeps parallel or repeated runs apart; the finally block
            // deletes it.
            var root = Path.Combine(Path.GetTempPath(), "jaldeza-layouts-" + Guid.NewGuid().ToString("N"));
            var cells = new CreatePlacedCellsContainerComponent();
            Gh.Set(cells, "2;3", "BL1,BL1", new object[] { "0;0", "1;0" }, "CL");
            var layout = new CreateModuleLayoutComoponent();
            // Inputs are type, size, max width 7.2 and min width 3.6. Inputs 4 and 5 are left
            // empty here and wired to the cells output below, as the odd and even floor modules.
            Gh.Set(layout, "Regular", "12", 7.2, 3.6, null, null, true, root);
            layout.Params.Input[4].AddSource(cells.Params.Output[0]);
            layout.Params.Input[5].AddSource(cells.Params.Output[0]);
            // The components are placed in a real GH_Document, so the wired sources flow through
            // NewSolution.
            var doc = new GH_Document();
            doc.AddObject(cells, false);
            doc.AddObject(layout, false);
            try
            {
                doc.NewSolution(true);
                // The file name is built from type, size, min width and max width.
                var saved = Newtonsoft.Json.JsonConvert.DeserializeObject<ModuleLayout>(File.ReadAllText(Path.Combine(root, "modulesJson", "Regular_12_3.6_7.2.json")));
                Assert.Equal((HBlockType.Regular, "12", 3.6, 7.2), (saved.HblockType, saved.HblockSize, saved.MinHblockWidth, saved.MaxHblockWidth));
                Assert.Equal((2, 3, HorizontalSizeAnchor.Bottom), (saved.OddFloorModules[0].Origin.X, saved.OddFloorModules[0].Origin.Y, saved.EvenFloorModules[0].Origin.HorizontalSizeAnchor));
                Assert.Equal(2, saved.OddFloorModules[0].CellsContainer.Cells.Count);

                var levels = Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(Path.Combine(root, "levelsForPreview", "levels.json")));
                Assert.Equal(new[] { "Regular_12_odd_3.6_7.2", "Regular_12_even_3.6_7.2" }, levels.Select(l => (string)l["Id"]));
                var origin = levels[0]["FloorLayout"]["Apartments"][0]["Plane"]["Origin"];
                // The cell origin 2;3 shows up in the preview plane as 2000, 3000, scaled by 1000
                // into millimetres.
                Assert.Equal((2000.0, 3000.0), ((double)origin["X"], (double)origin["Y"]));

                // a second layout file: the preview is rebuilt from both
                layout.Params.Input[3].SetPersistentData(4.2);
                doc.NewSolution(true);
                Assert.Equal(2, Directory.GetFiles(Path.Combine(root, "modulesJson")).Length);
                Assert.Equal(4, Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(Path.Combine(root, "levelsForPreview", "levels.json"))).Count);
            }
            finally
            {
                // Deleting recursively removes both output folders, even when an assertion failed.
                if (Directory.Exists(root)) Directory.Delete(root, true);
            }
        }
    }
}
