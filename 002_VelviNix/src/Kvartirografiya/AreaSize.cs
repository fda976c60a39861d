/*
 * Named area range. The copy constructor duplicates the id and both bounds, and a null source
 * leaves all three at their defaults.
 */
namespace VelviNix.Kvartirografiya
{
    public class AreaSize
    {
        public string Id { get; set; }
        public double MinArea { get; set; }
        public double MaxArea { get; set; }

        public AreaSize() { }

        public AreaSize(AreaSize size) {
            if (size == null) return;
            Id = size.Id;
            MinArea = size.MinArea;
            MaxArea = size.MaxArea;
        }
    }
}
