/*
 * Builds and transforms the cell grid of an apartment plan. A container is made either by copying
 * another one or from an apartment code string. The constructor parses that string into a
 * location, window counts per side and a comma-separated list of cell tokens, taking defaults from
 * DefaultModuleCodeBase where needed. CreateCells turns the tokens into AptCell objects with grid
 * origins, size anchors and scale. GetModuleCodeString writes the cells back in the same token
 * form, and Flip mirrors the apartment by rewriting that string and rebuilding the cells through
 * CreateCells. The step counts, the simple id and equality are computed from the current state and
 * are not stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace VelviNix.Kvartirografiya
{
   /// <summary>
   /// Window counts appear in codes in the order left, top, right, bottom. For example, the digits
   /// 2103 mean left 2, top 1, right 0, bottom 3. The constructor, GetSimpleId and FlipAptCode all
   /// depend on this order.
   /// </summary>
   public class CellsContainer
	{
		public List<AptCell> Cells { get; set; } //ячейки квартиры

		public ApartmentLocation ApartmentLocation { get; set; }//тип квартиры, влияет на то как заполняются ячейки квартиры

		public int TopWindowsCount { get; set; }//Количество окон на верхней стороне квартиры
		public int BottomWindowsCount { get; set; }//Количество окон на нижней стороне квартиры
		public int RightWindowsCount { get; set; }//Количество окон на правой стороне квартиры
		public int LeftWindowsCount { get; set; }//Количество окон на левой стороне квартиры

		[Newtonsoft.Json.JsonIgnore]
		public int VerticalStepsCount
		{
			// Recomputed on every read as the number of distinct Y values among Cells. It is not
			// serialised, and it throws when Cells is null or empty.
			get { return CalculateVerticalStepsCount(); }
		}
		[Newtonsoft.Json.JsonIgnore]
		public int HorizontalStepsCount
		{
			// Recomputed on every read as the number of distinct X values among Cells, with the
			// same throwing rule as VerticalStepsCount.
			get { return CalculateHorizontalStepsCount(); }
		}
		
		[Newtonsoft.Json.JsonIgnore]
		public string ModuleCodeString { get { return GetModuleCodeString(); } }
		/// <summary>
		/// In this class it is set by the string constructor from the default area table, or copied
		/// by the copy constructor.
		/// </summary>
		public double AreaRatio { get; internal set; }//Отношение площади квартиры к стандартной 2х-комнатной квартире (для площадей с начала проекта)
		public int RoomCount { get; set; }//Кол-во комнат в квартире

		/// <summary>
		/// Сравниваем с квартирой с тем-же буквенным обозначением
		/// </summary>
		public override bool Equals(object obj)
		{
			var otherCell = obj as CellsContainer;
			if (otherCell == null)
				return false;
			// Two containers are equal when their serialised cells match and their location plus
			// window counts match; RoomCount and AreaRatio take no part.
			if (otherCell.ModuleCodeString != ModuleCodeString)
				return false;
			if (otherCell.GetSimpleId() != GetSimpleId())
				return false;
			return true;
		}

		private int CalculateHorizontalStepsCount()
		{
			if (Cells == null || !Cells.Any()) throw new Exception("В контейнере не записаны Cells");
			return Cells.Select(c => c.Origin.X).Distinct().Count();
		}

		private int CalculateVerticalStepsCount()
		{
			if (Cells == null || !Cells.Any()) throw new Exception("В контейнере не записаны Cells");
			return Cells.Select(c => c.Origin.Y).Distinct().Count();
		}

		/// <summary>
		/// Counts the cells in one outer row or column, chosen by location. For the CL group it
		/// uses the row with the smallest Y, because Last after a descending sort is the smallest
		/// key. For ML, TL and TLW it uses the column with the smallest X, and for MR, TR and TRW
		/// the column with the largest X. CLU, CRU, MU and LLU give 0, and Nothing or any other
		/// value gives -1.
		/// </summary>
		private int CalculateBottomSteps()
		{
			if (Cells == null || !Cells.Any()) throw new Exception("В контейнере не записаны Cells");
			switch (ApartmentLocation)
			{
				case ApartmentLocation.CLU:
				case ApartmentLocation.CRU:
				case ApartmentLocation.MU:
				case ApartmentLocation.LLU:
					return 0;
				case ApartmentLocation.CL:
				case ApartmentLocation.CLD:
				case ApartmentLocation.CR:
				case ApartmentLocation.CRD:
				case ApartmentLocation.MD:
				case ApartmentLocation.BL:
				case ApartmentLocation.BR:
					return Cells.GroupBy(c => c.Origin.Y).OrderByDescending(c => c.Key).Last().Count();
				case ApartmentLocation.ML:
				case ApartmentLocation.TL:
				case ApartmentLocation.TLW:
					return Cells.GroupBy(c => c.Origin.X).OrderByDescending(c => c.Key).Last().Count();
				case ApartmentLocation.MR:
				case ApartmentLocation.TR:
				case ApartmentLocation.TRW:
					return Cells.GroupBy(c => c.Origin.X).OrderByDescending(c => c.Key).First().Count();
				case ApartmentLocation.Nothing:
					return -1;
				default:
					return -1;
			}
		}

		/// <summary>
		/// The counterpart of CalculateBottomSteps. The row with the largest Y is used for the CL
		/// and upward group, the largest X for TL, BR and TLW, and the smallest X for BL, TR and
		/// TRW. CLD, CRD, MD and ML give 0, and anything else gives -1.
		/// </summary>
		private int CalculateTopSteps()
		{
			if (Cells == null || !Cells.Any()) throw new Exception("В контейнере не записаны Cells");
			switch (ApartmentLocation)
			{
				case ApartmentLocation.CL:
				case ApartmentLocation.CLU:
				case ApartmentLocation.CR:
				case ApartmentLocation.CRU:
				case ApartmentLocation.MU:
				case ApartmentLocation.LLU:
					return Cells.GroupBy(c => c.Origin.Y).OrderByDescending(c => c.Key).First().Count();
				case ApartmentLocation.TL:
				case ApartmentLocation.BR:
				case ApartmentLocation.TLW:
					return Cells.GroupBy(c => c.Origin.X).OrderByDescending(c => c.Key).First().Count();
				case ApartmentLocation.BL:
				case ApartmentLocation.TR:
				case ApartmentLocation.TRW:
					return Cells.GroupBy(c => c.Origin.X).OrderByDescending(c => c.Key).Last().Count();
				case ApartmentLocation.CLD:
				case ApartmentLocation.CRD:
				case ApartmentLocation.MD:
				case ApartmentLocation.ML:
					return 0;
				case ApartmentLocation.Nothing:
					return -1;
				default:
					return -1;
			}
		}


		/// <summary>
		/// Writes one token for each position in the bounding box of the cell origins: rows run
		/// from the smallest Y, and within a row positions run from the smallest X. Empty positions
		/// become 0. A cell becomes the first letters of its horizontal and vertical anchor names,
		/// then 1 when Scale is 1; otherwise it gets 1 plus Scale in invariant culture, followed by
		/// ScaleAnchor. Example: a Top/Left cell with Scale 0.75 and anchor D gives TL1.75D, which
		/// CreateCells reads back as 0.75 from the digits 75 before D.
		/// </summary>
		public string GetModuleCodeString()
		{
			List<String> cts = new List<String>();



			// With an empty Cells list the bounds stay inverted, so both loops are skipped and no
			// tokens are produced.
			int minx = Int32.MaxValue;
			int maxx = Int32.MinValue;
			int miny = Int32.MaxValue;
			int maxy = Int32.MinValue;
			foreach (var c in Cells)
			{
				var org = c.Origin;
				minx = org.X < minx ? org.X : minx;
				maxx = org.X > maxx ? org.X : maxx;
				miny = org.Y < miny ? org.Y : miny;
				maxy = org.Y > maxy ? org.Y : maxy;
			}

			for (int y = miny; y <= maxy; y++)
			{
				for (int x = minx; x <= maxx; x++)
				{
					var c = Cells.Where(c2 => c2.Origin.X == x && c2.Origin.Y == y).FirstOrDefault();
					if (c == null)
					{
						cts.Add("0");
						continue;
					}

					String ct = "1";
					if (c.Scale != 1d)
					{
						ct = $"{c.Origin.HorizontalSizeAnchor.ToString()[0]}{c.Origin.VerticalSizeAnchor.ToString()[0]}{(1+c.Scale).ToString(CultureInfo.InvariantCulture)}{c.ScaleAnchor}";
					}
					else
					{
						ct = $"{c.Origin.HorizontalSizeAnchor.ToString()[0]}{c.Origin.VerticalSizeAnchor.ToString()[0]}1";
					}
					cts.Add(ct);

				}
			}



			return String.Join(",", cts);
		}
		 
		public CellsContainer()
		{
		}

		public CellsContainer(CellsContainer other)
		{
			// The list is shared, not copied, so edits to cells through one container show in the
			// other. Flip on either container assigns a new list, which separates them.
			Cells = other.Cells;
			ApartmentLocation = other.ApartmentLocation;
			TopWindowsCount = other.TopWindowsCount;
			RightWindowsCount = other.RightWindowsCount;
			BottomWindowsCount = other.BottomWindowsCount;
			LeftWindowsCount = other.LeftWindowsCount;
			AreaRatio = other.AreaRatio;
			RoomCount = other.RoomCount;
		}

		public CellsContainer(string aptCode)
		{
			if (string.IsNullOrEmpty(aptCode))
				throw new ArgumentException("\"aptCode\" не может быть неопределенным или пустым.", nameof(aptCode));

			var modulCode = new List<String>();

			// Short code: an optional room-count digit, the location name, an underscore and four
			// window digits. For example, 2CL_2103 gives RoomCount 2, location CL and windows 2,
			// 1, 0, 3, and the defaults are looked up under CL_2103.
			if (Regex.IsMatch(aptCode, @"^\w+_\d{4}$")) // "полный" код квартиры 2Ю_1101
			{
				//если вначале есть цифра
				if (char.IsDigit(aptCode, 0))
				{
					RoomCount = int.Parse(aptCode[0].ToString());
					aptCode = aptCode.Substring(1);
				}

				string[] aptCodeParams = aptCode.Split('_');
				ApartmentLocation = (ApartmentLocation)Enum.Parse(typeof(ApartmentLocation), aptCodeParams[0]);
				SetWindowsCount(aptCodeParams[1]);


				String shortCode = DefaultModuleCodeBase.GetDefaultCode(aptCode);
				if (shortCode == null)
					throw new ArgumentException($"нет площади для квартиры {aptCode}", nameof(aptCode));
				string[] moduleCodes = shortCode.Split(',');
				AreaRatio = DefaultModuleCodeBase.GetDefaultAreaRatio(aptCode);
				if (AreaRatio < 0)
					throw new ArgumentException($"нет площади для квартиры {aptCode}", nameof(aptCode));

				//Добавляем в код модуля кода масштабирования ячейк 1  или 0
				foreach (String cc in moduleCodes)
				{
					if (cc == "0")
					{
						modulCode.Add("0");
						continue;
					}
					// Default tokens carry only the two anchor letters. Appending 1 gives tokens
					// like TL1, which CreateCells reads with scale 1 because no side letter
					// follows the digit.
					modulCode.Add(cc + "1");
				}
			}
			else if (Regex.IsMatch(aptCode, @"^\d[EK]_\w+_\d{4}_\w\(.*\)_+\(.*\)_\d+$")) //"полный" код квартиры 1K_2Ю_1101_0(HL1,TL1,BL1)_(HH1,TH1,BH1)_439 менять площадь кодом 
			{
				// Long code split on underscores: part 1 is the location, part 2 holds the four
				// window digits, and the second-to-last part holds the parenthesised cell list.
				// The other parts are not read here.
				String[] aptParts = aptCode.Split('_');
				ApartmentLocation = (ApartmentLocation)Enum.Parse(typeof(ApartmentLocation), aptParts[1]);
				LeftWindowsCount = Int32.Parse(aptParts[2][0].ToString());
				TopWindowsCount = Int32.Parse(aptParts[2][1].ToString());
				RightWindowsCount = Int32.Parse(aptParts[2][2].ToString());
				BottomWindowsCount = Int32.Parse(aptParts[2][3].ToString());

				String windowCodes = aptParts[aptParts.Length - 2];
				// Strips the surrounding parentheses.
				String windowCodesSimple = windowCodes.Substring(1, windowCodes.Length-2);

				// If the list contains an anchor letter followed by a digit, it is taken as
				// complete cell tokens. Otherwise each token is a suffix joined to the default
				// anchors: default TL,0,BR with the given 1,0,75U yields TL1, 0 and BR75U, and
				// CreateCells reads the last one as scale 0.75 anchored U.
				if (Regex.IsMatch(windowCodesSimple, @"[TBVHLR]+\d"))
				{
					modulCode = windowCodesSimple.Split(',').ToList();
				}
				else
				{
					String shortCode = DefaultModuleCodeBase.GetDefaultCode(aptParts[1] + "_" + aptParts[2]);
					if (shortCode == null)
						throw new Exception("Нет дефолтного кода для квартиры " + aptParts[1] + "_" + aptParts[2]);

					var def = shortCode.Split(',');
					var wind = windowCodesSimple.Split(',');

					// The given list must have exactly as many cells as the default, and its empty
					// cells must stand where the default has them, since the anchor letters come
					// from the default.
					if (def.Length != wind.Length)
						throw new ArgumentException("Количество ячеек заданного модуль-кода (" + windowCodesSimple + ") не совпадает с дефолтным (" + shortCode + ")");
					if (def.Where((d, i) => (d == "0") != (wind[i] == "0")).Any())
						throw new ArgumentException("Заданный модуль-код (" + windowCodesSimple + ") имеет конфигурацию отличную от дефолтного (" + shortCode + ")");

					for (int i = 0; i < def.Length; i++)
					{
						if (wind[i] == "0")
						{
							modulCode.Add("0");
							continue;
						}
						modulCode.Add(def[i] + wind[i]);
					}
				}
			}
			else
				throw new ArgumentException("Неправильный код квартиры " + aptCode);


			// Both formats arrive here with a token list and window counts, and the window counts
			// decide the grid shape.
			Cells = CreateCells(ApartmentLocation, modulCode, TopWindowsCount, BottomWindowsCount, LeftWindowsCount, RightWindowsCount);

		}


		
		/// <summary>
		/// Создает клетки квартиры
		/// </summary>
		private static List<AptCell> CreateCells(ApartmentLocation aptLocation, List<String> fullModuleCode, int topWindowsCount, int bottomWindowsCount, int leftWindowsCount, int rightWindowsCount)
		{
			// Tokens are read row-major, so token horizontalStepsCount*i+j is row i, column j, and
			// the column count is the token count divided by the row count. A 0 token leaves a gap
			// with no cell. The first two characters of a token pick the horizontal and vertical
			// size anchors; unmatched letters leave the AptCell defaults.
			int verticalStepsCount = GetVerticalStepsCount(leftWindowsCount, topWindowsCount, rightWindowsCount, bottomWindowsCount, fullModuleCode.Count);
			int horizontalStepsCount = fullModuleCode.Count / verticalStepsCount;

			List<AptCell> CellsOrigins = new List<AptCell>();

			for (int i = 0; i < verticalStepsCount; i++)
			{
				for (int j = 0; j < horizontalStepsCount; j++)
				{
					var ac = new AptCell() { Scale = 1, ScaleAnchor = ScaleSide.Unset, Origin = new ContainerOrigin() };

					String ct = fullModuleCode[horizontalStepsCount * i + j];
					if (ct == "0")
						continue;

					switch (ct[0])
					{
						case 'B':
							ac.Origin.HorizontalSizeAnchor = HorizontalSizeAnchor.Bottom;
							break;
						case 'T':
							ac.Origin.HorizontalSizeAnchor = HorizontalSizeAnchor.Top;
							break;
						case 'H':
							ac.Origin.HorizontalSizeAnchor = HorizontalSizeAnchor.HorizontalMiddle;
							break;
					}
					switch (ct[1])
					{
						case 'L':
							ac.Origin.VerticalSizeAnchor = VerticalSizeAnchor.Left;
							break;
						case 'R':
							ac.Origin.VerticalSizeAnchor = VerticalSizeAnchor.Right;
							break;
						case 'V':
							ac.Origin.VerticalSizeAnchor = VerticalSizeAnchor.VerticalMiddle;
							break;
					}

					int x = 0, y = 0;
					// The location decides where the grid origin lies. Left-side locations use
					// columns 0..w-1, right-side ones use -w..-1, and upward ones shift rows to
					// -v..-1. Example with 2 rows and 3 columns for CRU: cell i=0, j=0 gets X -3
					// and Y -2. Locations with no case keep 0,0.
					switch (aptLocation)
					{
						case ApartmentLocation.CL: //центральная слева
						case ApartmentLocation.CLD:
						case ApartmentLocation.MD:
						case ApartmentLocation.BL:
						case ApartmentLocation.ML: //средняя слева
							x = j;
							y = i;
							break;
						case ApartmentLocation.CLU:
						case ApartmentLocation.MU:
						case ApartmentLocation.TL:
						case ApartmentLocation.LLU:
						case ApartmentLocation.TLW:
							x = j;
							y = i - verticalStepsCount;
							break;
						case ApartmentLocation.CR:
						case ApartmentLocation.CRD:
						case ApartmentLocation.MR:
						case ApartmentLocation.BR:
							x = j - horizontalStepsCount;
							y = i;
							break;
						case ApartmentLocation.CRU:
						case ApartmentLocation.TR:
						case ApartmentLocation.TRW:
							x = j - horizontalStepsCount;
							y = i - verticalStepsCount;
							break;
						default:
							break;
					}


					//МАСШТАБИРОВАНИЕ
					var mt = Regex.Match(ct, @"(\d+)([LRUD])");
					if (mt.Success)
					{
						String dg = mt.Groups[1].Value;
						ac.Scale = Convert.ToDouble(dg) * Math.Pow(0.1, dg.Length);
						switch (mt.Groups[2].Value)
						{
							case "U":
								ac.ScaleAnchor = ScaleSide.U;
								break;
							case "D":
								ac.ScaleAnchor = ScaleSide.D;

								break;
							case "L":
								ac.ScaleAnchor = ScaleSide.L;

								break;
							case "R":
								ac.ScaleAnchor = ScaleSide.R;

								break;
						}
					}
					else
					{
						ac.Scale = 1;
					}

					ac.Origin.X = x;
					ac.Origin.Y = y;

					CellsOrigins.Add(ac);
				}
			}
			return CellsOrigins;
		}

		/// <summary>
		/// Reads the first four characters as single digits in left, top, right, bottom order. A
		/// shorter string or a non-digit character throws.
		/// </summary>
		private static List<int> GetWindowsCount(String windowCodeString)
		{
			return new List<int>
			{
				Convert.ToInt32(windowCodeString[0].ToString()),
				Convert.ToInt32(windowCodeString[1].ToString()),
				Convert.ToInt32(windowCodeString[2].ToString()),
				Convert.ToInt32(windowCodeString[3].ToString())
			};
		}
		private void SetWindowsCount(String windowCodeString)
		{
			var wi = GetWindowsCount(windowCodeString); 
			LeftWindowsCount = wi[0];
			TopWindowsCount = wi[1];
			RightWindowsCount = wi[2];
			BottomWindowsCount = wi[3];
		}

		/// <summary>
		/// The row count is the larger of the left and right window counts. With no side windows,
		/// it falls back to the token count divided by the larger of top and bottom: left 0, right
		/// 0, top 2, bottom 1 and 6 tokens give 3 rows.
		/// </summary>
		private static int GetVerticalStepsCount(int leftWindowsCount, int topWindowsCount, int rightWindowsCount, int bottomWindowsCount, int moduleCodeCount)
		{						
			int verticalStepsCount = Math.Max(leftWindowsCount, rightWindowsCount);
			int horizontalStepsCount = Math.Max(bottomWindowsCount, topWindowsCount);
			if (verticalStepsCount == 0)
				verticalStepsCount = moduleCodeCount / horizontalStepsCount;

			return verticalStepsCount;
		}

		/// <summary>
		/// Expects a code that ends in the four window digits. After Util.SwapChars with L and R,
		/// the left digit (fourth from the end) and the right digit (second from the end) are
		/// exchanged. Both digits are read from the input string, so 2103 becomes 0123.
		/// </summary>
		public static String FlipAptCode(String simpleAptCode)
		{
			var swapped = Util.SwapChars(simpleAptCode, 'L', 'R');

			int len = simpleAptCode.Length;

			return swapped.Remove(len - 2, 1).Insert(len - 2, simpleAptCode[len - 4].ToString()).
				Remove(len - 4, 1).Insert(len - 4, simpleAptCode[len - 2].ToString());
		}
		/// <summary>
		/// The tokens are cut by Util.SplitList into rows of count/rowCount tokens, using the row
		/// count derived from the window digits in part 1 of the apartment code. Each row is then
		/// reversed, so with 2 rows the tokens a,b,c,d become b,a,d,c.
		/// </summary>
		public static String FlipModuleCode(String simpleAptCode, String modulCode)
		{
			var codes = Util.SwapChars(modulCode, 'L', 'R').Split(',').ToList();
			var windowCounts = GetWindowsCount(simpleAptCode.Split('_')[1]);
			int rowCount = GetVerticalStepsCount(windowCounts[0], windowCounts[1], windowCounts[2], windowCounts[3], codes.Count());

			List<List<String>> rows = Util.SplitList(codes, codes.Count() / rowCount).ToList();
			List<String> flippedCodes = new List<String>();

			foreach (var row in rows)
			{
				row.Reverse();
				flippedCodes.AddRange(row);
			}


			return String.Join(",", flippedCodes);
		}
		/// <summary>
		/// Заполняем ячейки данными.
		/// </summary>
		public void CreateCellsFromHorizontalAndVerticalSteps(String moduleCodeString, ApartmentLocation aptLocation, int hoizontalSteps, int verticalSteps)
		{

			// Null or empty input returns without touching Cells or ApartmentLocation.
			if (String.IsNullOrEmpty(moduleCodeString))
				return;

			List<AptCell> cells = new List<AptCell>();
			var moduleParts = moduleCodeString.Split(',').ToList();
			// Tokens are read row-major at index v*hoizontalSteps+h, so the string needs at least
			// hoizontalSteps*verticalSteps tokens. Cells made here get only Scale and ScaleAnchor.
			for (int v = 0; v < verticalSteps; v++)
			{
				for (int h = 0; h < hoizontalSteps; h++)
				{
					double scale = 1;
					ScaleSide scaleAnchor = ScaleSide.Unset;

					int currentStepIndex = v * hoizontalSteps + h;

					String cellData = moduleParts[currentStepIndex];
					if (cellData == "0")
						continue;

					if (cellData != "1")
					{
						// The digits after the first character, divided by ten per digit, give the
						// scale, and the first run of capitals is parsed as ScaleSide. For
						// example, U75 gives 0.75 anchored U, while a token 1 keeps scale 1 and
						// Unset.
						var numb = new Regex(@"(?<=.)\d+").Match(cellData).Value;
						if (!String.IsNullOrEmpty(numb))
							scale = Convert.ToDouble(numb) / Math.Pow(10, numb.Length);

						var letter = (new Regex(@"[A-Z]+")).Match(cellData).Value;
						if (!String.IsNullOrEmpty(letter))
							scaleAnchor = (ScaleSide)Enum.Parse(typeof(ScaleSide), letter);
					}


					switch (aptLocation)
					{
						case ApartmentLocation.CL: //центральная слева
						case ApartmentLocation.CLD:
						case ApartmentLocation.CLU:
						case ApartmentLocation.CR:
						case ApartmentLocation.CRU:
						case ApartmentLocation.CRD:
						case ApartmentLocation.MD:
						case ApartmentLocation.MU:
						case ApartmentLocation.BL:
						case ApartmentLocation.ML:
						case ApartmentLocation.MR:
						case ApartmentLocation.TL:
						case ApartmentLocation.LLU:
						case ApartmentLocation.Nothing:
						case ApartmentLocation.BR:
						case ApartmentLocation.TR:
						case ApartmentLocation.TLW:
						case ApartmentLocation.TRW:
							break;
						default:
							break;
					}

					var cell = new AptCell
					{
						Scale = scale,
						ScaleAnchor = scaleAnchor
					};

					cells.Add(cell);
				}
			}

			// The location and cells are replaced only after every token has been parsed, so a
			// throwing token leaves both as they were.
			ApartmentLocation = aptLocation;
			Cells = cells;

		}

		public int GetNumberOfRooms()
		{
			// A positive RoomCount is returned as is. Otherwise the count is the total windows
			// minus 2 for locations whose name starts with B or T, or minus 1 for the others,
			// never below 0. Example: TL with windows 1,1,0,1 gives 3-2 = 1.
			if (RoomCount > 0)
				return RoomCount;

			if (ApartmentLocation.ToString().StartsWith("B") || ApartmentLocation.ToString().StartsWith("T"))
				return Math.Max(TopWindowsCount + RightWindowsCount + LeftWindowsCount + BottomWindowsCount - 2, 0);

			return Math.Max(TopWindowsCount + RightWindowsCount + LeftWindowsCount + BottomWindowsCount - 1, 0);
		}

		public string GetSimpleId()
		{
			// Produces the location name plus the four window digits in left, top, right, bottom
			// order, which is the same shape as the short code, for example CL_2103.
			return $"{ApartmentLocation}_{LeftWindowsCount}{TopWindowsCount}{RightWindowsCount}{BottomWindowsCount}";
		}

		public void Flip()
		{
			// Serialises the current cells, swaps L and R, and reverses each row, with
			// HorizontalStepsCount as the row length. That length equals the serialised row width
			// when the cells' X values are contiguous. Scaled tokens like TL1.75D survive because
			// CreateCells reads only the anchors and the digits before the side letter.
			String modCode = Util.SwapChars(ModuleCodeString, 'L', 'R');
			String dst = String.Join(",", modCode.Split(',').Select((x, i) => new { Index = i, Value = x })
				.GroupBy(x => x.Index / HorizontalStepsCount).Select(d => d.Reverse().Select(v => v.Value)).SelectMany(d => d));




			var flippedLocation = ApartmentLocation;
			// LLU keeps its location. Every other name has L and R swapped and must still parse as
			// an enum value.
			if (ApartmentLocation != ApartmentLocation.LLU)
			{
				flippedLocation = (ApartmentLocation)Enum.Parse(typeof(ApartmentLocation), Util.SwapChars(ApartmentLocation.ToString(), 'L', 'R'));
			}

			// The old side counts are saved before they are overwritten and passed swapped to
			// CreateCells, so rows come from the mirrored counts. State is replaced only after
			// CreateCells returns.
			int oldLeftWindows = LeftWindowsCount;
			int oldRightWindows = RightWindowsCount;
			List<AptCell> newCells = CreateCells(flippedLocation, dst.Split(',').ToList(), TopWindowsCount, BottomWindowsCount, oldRightWindows, oldLeftWindows);

			ApartmentLocation = flippedLocation;
			LeftWindowsCount = oldRightWindows;
			RightWindowsCount = oldLeftWindows;
			Cells = newCells;
		}
	}
}
