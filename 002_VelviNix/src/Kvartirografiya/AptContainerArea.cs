/*
 * Entity holding a minimum and maximum area plus a K value, keyed by the apartment location code.
 */
using System.ComponentModel.DataAnnotations;

namespace VelviNix.Kvartirografiya
{
    public class AptContainerArea
    {
        [Key]
        public string AptLocationCode { get; set; }
        public double MaxArea { get; set; }
        public double MinArea { get; set; }
        public double K { get; set; }
    }
}
