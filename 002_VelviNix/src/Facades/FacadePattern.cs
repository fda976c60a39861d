/*
 * Holds one facade's pattern: its type, side, rows and parapet rules. The data constructor builds
 * one row per inner list and leaves Parapets null, but FacadeLayout reads Parapets on the top
 * floor. The copy constructor rebuilds rows and parapets as copies.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelviNix.Facades
{
    public class FacadePattern
    {
        public string FacadeType { get; set; }

        public Side Side { get; set; }

        public List<FacadeRow> Rows { get; set; }

        public ICollection<Parapet> Parapets { get; set; }

        public FacadePattern()
        {
        }

        public FacadePattern(string facadeType, Side facadeSide, List<List<string>> googleData)
        {
            FacadeType = facadeType;
            Rows = new List<FacadeRow>();
            Side = facadeSide;
            // In each inner list the first cell is the floor range and the rest are module codes,
            // as FacadeRow expects.
            foreach (var rowData in googleData)
            {
                var row = new FacadeRow(rowData);
                Rows.Add(row);
            }
        }

        public FacadePattern(FacadePattern facadePattern)
        {
            FacadeType = facadePattern.FacadeType;
            Rows = facadePattern.Rows?.Select(r => new FacadeRow(r)).ToList();
            Side = facadePattern.Side;
            Parapets = facadePattern.Parapets?.Select(p => new Parapet(p)).ToList();
        }
    }
}
