/*
 * Stores one 64-bit cell hash as an entity key; the caller sets the key, because the database does
 * not generate it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace VelviNix.Data
{
    public class CellLayoutHash
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long CellHash { get; set; }

        public CellLayoutHash() { }

        public CellLayoutHash(long cellHash)
        {
            CellHash = cellHash;
        }
    }
}
