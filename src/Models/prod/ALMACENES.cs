/*
 * Warehouse record pairing an integer idAlmacen with a nombreAlmacen text.
 */
namespace CaldaVel.Models.prod {
    public class ALMACENES
    {
        public int idAlmacen { get; set; }
        public string nombreAlmacen { get; set; }
    }
}
