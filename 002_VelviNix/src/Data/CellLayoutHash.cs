using System.ComponentModel.DataAnnotations;


namespace VelviNix.Data
{
    /// <summary>
    /// Entity keyed directly by the hash value, so two equal hashes collide on the key.
    /// </summary>
    public class CellLayoutHash
    {
        [Key]
        public long CellHash { get; set; }
        
        public CellLayoutHash(long cellHash)
        {
            CellHash = cellHash;
        }
    }
}
