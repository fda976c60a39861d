/*
 * Builds a unit mix comparison table in which each required apartment type becomes a row with its
 * fact share and apartment count, and fact types with no requirement are appended. Rows then
 * receive subtotals for their room count and are sorted by room count and by minimum size area.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelviNix.Kvartirografiya
{
    /// <summary>
    /// Класс описывает строку таблицы квартирографии: требуемую долю
    /// квартир одного типа, фактическую долю и количество
    /// таковых после расчётов
    /// </summary>
    public class UnitMixRow : AptPercentage
    {
        public UnitMixRow()
        {
        }

        public UnitMixRow(AptPercentage aptPercentage) : base(aptPercentage)
        {
        }

        public double PercentageFact { get; set; }
        /// <summary>
        /// Positive when the fact share falls short; for example, a required 20 and a fact 18 give
        /// 2.
        /// </summary>
        public double PercentageDifference => Percentage - PercentageFact;
        public double PercentageSubTotal { get; set; }
        public double PercentageSubTotalFact { get; set; }
    }

    public class UnitMixTable
    {
        public List<UnitMixRow> TableRows { get; set; }

        public UnitMixTable(Kvartirografiya kvartirografiyaRequired, Kvartirografiya kvartirografiyaFact)
        {
            var rows = new List<UnitMixRow>();


            var processedRows = new List<AptPercentage>();
            foreach (var aptPercentage in kvartirografiyaRequired.AptPercentages)
            {
                var newRow = new UnitMixRow(aptPercentage);
                // A fact row matches on both room count and Size.Id, and only the first match is
                // used.
                var factRow = kvartirografiyaFact.AptPercentages.
                    Where(r => r.NumberOfRooms == aptPercentage.NumberOfRooms && r.Size.Id == aptPercentage.Size.Id).
                    FirstOrDefault();
                if (factRow != null)
                {
                    newRow.PercentageFact = factRow.Percentage;
                    newRow.NumberOfApartments = factRow.NumberOfApartments;
                    processedRows.Add(factRow);
                }
                rows.Add(newRow);
            }

            // Fact rows that matched no requirement are added with fact values only, so their
            // required Percentage is not set here.
            var lostRows = kvartirografiyaFact.AptPercentages.Except(processedRows).ToList();
            foreach (var apt in lostRows)
            {
                if (!processedRows.Contains(apt))
                {
                    UnitMixRow newRow = new UnitMixRow()
                    {
                        NumberOfRooms = apt.NumberOfRooms,
                        Size = apt.Size,
                        PercentageFact = apt.Percentage,
                        NumberOfApartments = apt.NumberOfApartments,
                        Euro = apt.Euro
                    };
                    rows.Add(newRow);
                }
            }

            // Every row in a room-count group gets the same subtotals; for example, rows requiring
            // 10 and 15 both get 25.
            var grouppedRows = rows.GroupBy(g => g.NumberOfRooms);
            foreach (var g in grouppedRows)
            {
                var subTotal = g.Sum(perc => perc.Percentage);
                var subTotalFact = g.Sum(perc => perc.PercentageFact);
                foreach (var row in g)
                {
                    row.PercentageSubTotal = subTotal;
                    row.PercentageSubTotalFact = subTotalFact;
                }
            }

            // Size.MinArea orders the rows within each room count.
            TableRows = rows.OrderBy(room => room.NumberOfRooms).ThenBy(area => area.Size.MinArea).ToList();

        }
    }
}
